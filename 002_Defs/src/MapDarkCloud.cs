/*
 * Runs a miasma dust effect and tints the view with a coloured filter object, without building a
 * raster mesh. Create ignores the textures, camera, screen and map scale, and IsRaster keeps the
 * base value false. Update re-sends m_filterCol to the filter material every frame, and Destroy
 * releases the dust and hides the filter.
 */
using UnityEngine;

//=====================================================
/*! @brief	常闇	*/
//=====================================================
public	class	MapDarkCloud	:	MapEfcBase
{
	// 煙
	public	EfcDust		m_miasma		= null;		// 無いなら瘴気に使う
	//スクリーン
	public	GameObject	m_filter		= null;		// 置き換えで使用

	private	MeshRenderer	m_renderer	= null;
	public	Color			m_filterCol	= new Color( 182/255.0f, 3/255.0f, 0.15f, 114/255.0f );

	private	float		m_range			= 1600;		// スクリーンの距離

	// map
	public	float		m_width			= 4000;
	public	float		m_height		= 4000;
	//煙
	public	int			m_miasma_num		= 30;
	public	float		m_miasma_size		= 1000;
	public	float		m_miasma_shaking_w	= 800;
	public	float		m_miasma_drop_mov	= 100;
	public	Vector3		m_miasma_scale		= new Vector3(1,1,1);

	//! Use this for initialization
	public	override void		Start()
	{
	}
	/*! @brief	エフェクトの作成	*/
	public override void		Create(float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param=null)
	{
		if(_param != null)
		{
			// The cast throws if another MapEfcParam subtype is passed; with a null _param the
			// field defaults stay in use.
			MapDarkCloud.Param p	= (MapDarkCloud.Param)_param;
			// 最大値を設定
			m_miasma_num		= p.m_miasma_num;
			m_miasma_size		= p.m_miasma_size;
			m_miasma_shaking_w	= p.m_miasma_shaking_w;
			m_miasma_drop_mov	= p.m_miasma_drop_mov;
			m_miasma_scale		= p.m_miasma_scale;
			
			m_filterCol			= p.m_filterCol;
		}
		// The stored map size is used below to scale the filter.
		m_width		= _width;
		m_height	= _height;
		// スクリーンに対し移動距離
		m_range		= _height;//スクリーン全体が収まるように横幅を使うとスクリーンの外に灰が出ることがある
		// エフェクト
		if(m_miasma != null)
			m_miasma.Create( m_range, m_miasma_num, m_miasma_size, m_miasma_shaking_w, m_miasma_drop_mov, m_miasma_scale, false );
		
		//スクリーン
		if(m_filter != null)
		{
			// Reading material gives the filter its own material copy, which Update keeps
			// recolouring.
			m_renderer	= m_filter.GetComponent<MeshRenderer>();
			if(m_renderer != null)
			{
				m_renderer.material.SetColor("_Color", m_filterCol);
			}
			// マップサイズ変更
			m_filter.SetActive( true );
			// The filter is scaled to the map size in x and y.
			m_filter.transform.localScale	= new Vector3(m_width, m_height, 1);
		}
	}
	/*! @brief	エフェクトの開放	*/
	public	override void		Destroy()
	{
		if (m_miasma != null)
		{
			m_miasma.Destroy();
			// Clearing the reference makes a later Create start no miasma.
			m_miasma = null;
		}
		if(m_filter != null)
		{
			// The filter is only hidden, so a later Create can show it again.
			m_filter.SetActive( false );
		}
	}
	//! Update is called once per frame
	public	override void Update()
	{
		if(m_renderer != null)
		{
			// Reapplied every frame so that runtime changes to m_filterCol show up.
			m_renderer.material.SetColor("_Color", m_filterCol);
		}
	}
	[System.Serializable]
	//=====================================================
	/*! @brief	常闇パラメータ	*/
	//=====================================================
	public	new class	Param	:	MapEfcParam
	{
		/// <summary>
		/// These defaults match the component's own field defaults; the constructor overwrites
		/// every field.
		/// </summary>
		public	int			m_miasma_num		= 30;
		public	float		m_miasma_size		= 1000;
		public	float		m_miasma_shaking_w	= 800;
		public	float		m_miasma_drop_mov	= 100;
		public	Vector3		m_miasma_scale		= new Vector3(1,1,1);
		
		public	Color		m_filterCol			= new Color( 182/255.0f, 3/255.0f, 0.15f, 114/255.0f );
		
		public	Param(	int _miasma_num, float _miasma_size, float _miasma_shaking_w, float _miasma_drop_mov, Vector3 _miasma_scale,	Color	_filterCol )
		{
			m_miasma_num		= _miasma_num;
			m_miasma_size		= _miasma_size;
			m_miasma_shaking_w	= _miasma_shaking_w;
			m_miasma_drop_mov	= _miasma_drop_mov;
			m_miasma_scale		= _miasma_scale;
			
			m_filterCol			= _filterCol;
		}
	}

}
