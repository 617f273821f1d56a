/*
 * Shows the map as a raster mesh, runs poison and miasma dust effects and tints the view with a
 * coloured filter object. Create copies any Param values and builds the raster mesh through
 * FmRasterMesh, parenting it here. It then starts both dust effects with the map height as their
 * range, and colours and scales the filter. Update pushes m_filterCol into the filter material
 * every frame. Destroy releases the dust, hides the filter and destroys the mesh.
 */
using UnityEngine;

//=====================================================
/*!
	@brief	エフェクト	焔
*/
//=====================================================
public class	MapBrazen	:	MapEfcBase
{
	// 煙
	public	EfcDust		m_poison		= null;		// 毒の煙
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
	public	int			m_poison_num		= 30;
	public	float		m_poison_size		= 80;
	public	float		m_poison_shaking_w	= 800;
	public	float		m_poison_drop_mov	= 100;
	public	Vector3		m_poison_scale		= new Vector3(1,1,1);
	
	public	int			m_miasma_num		= 30;
	public	float		m_miasma_size		= 1000;
	public	float		m_miasma_shaking_w	= 800;
	public	float		m_miasma_drop_mov	= 100;
	public	Vector3		m_miasma_scale		= new Vector3(1,1,1);
	
	/// <summary>
	/// Public, so Unity serializes it with the component and its m_mat can be set in the inspector.
	/// </summary>
	public	FmRasterMesh	m_rasMesh		= new FmRasterMesh();

	//! Use this for initialization
	public override void		Start()
	{
	}
	/*! @brief		エフェクトの作成	*/
	public override void		Create(float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param=null)
	{
		if(_param != null)
		{
			// The cast throws if another MapEfcParam subtype is passed; with a null _param the
			// field defaults stay in use.
			MapBrazen.Param p	= (MapBrazen.Param)_param;
			// 最大値を設定
			m_poison_num		= p.m_poison_num;
			m_poison_size		= p.m_poison_size;
			m_poison_shaking_w	= p.m_poison_shaking_w;
			m_poison_drop_mov	= p.m_poison_drop_mov;
			m_poison_scale		= p.m_poison_scale;
			
			m_miasma_num		= p.m_miasma_num;
			m_miasma_size		= p.m_miasma_size;
			m_miasma_shaking_w	= p.m_miasma_shaking_w;
			m_miasma_drop_mov	= p.m_miasma_drop_mov;
			m_miasma_scale		= p.m_miasma_scale;
			
			m_filterCol			= p.m_filterCol;
		}
		m_width		= _width;
		m_height	= _height;
		if(_tex != null)
		{
			if(_tex.Length>1 && _tex[1] != null)
			{	// 処理が分かれたら分かれたマップを表示する
				// The order is swapped, so the caller's second texture goes to piece 0, the 4096
				// left or lower part, and the first texture goes to the remainder.
				Texture2D[]		texes	= new Texture2D[2];
				texes[0]			  	= _tex[1];
				texes[1]				= _tex[0];
				m_rasMesh.CreateMesh(_width, _height, texes, _mapScale);
			}else{
				// 通常
				m_rasMesh.CreateMesh(_width, _height, _tex, _mapScale);
			}
			// CreateMesh always creates the root before its size checks, so RootObj is set here
			// even when it returned null.
			m_rasMesh.RootObj.transform.parent			= this.transform;
			m_rasMesh.RootObj.transform.localPosition	= Vector3.zero;
			m_rasMesh.RootObj.transform.localScale		= Vector3.one;
		}
		// スクリーンに対し移動距離
		m_range		= _height;
		// エフェクト
		if(m_poison != null)
			m_poison.Create( m_range, m_poison_num, m_poison_size, m_poison_shaking_w, m_poison_drop_mov, m_poison_scale, false );
		
		if(m_miasma != null)
			m_miasma.Create( m_range, m_miasma_num, m_miasma_size, m_miasma_shaking_w, m_miasma_drop_mov, m_miasma_scale, false );
		//スクリーン
		if(m_filter != null)
		{
			// Reading material gives the filter's renderer its own copy, which Update keeps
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
		if (m_poison != null)
		{
			m_poison.Destroy();
			// Clearing the references makes a repeated Destroy skip them, and a later Create
			// starts no dust.
			m_poison = null;
		}
		if (m_miasma != null)
		{
			m_miasma.Destroy();
			m_miasma = null;
		}
		if(m_filter != null)
		{
			// The filter is only hidden, so a later Create can show it again.
			m_filter.SetActive( false );
		}
		if(m_rasMesh != null)
		{
			m_rasMesh.Destroy();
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
	public	override bool	IsRaster()	{	return	true;	}	// 天気用

	[System.Serializable]
	//=====================================================
	/*! @brief	焔パラメータ	*/
	//=====================================================
	public	new class	Param	:	MapEfcParam
	{
		/// <summary>
		/// These defaults match the component's own field defaults; the constructor overwrites
		/// every field.
		/// </summary>
		public	int			m_poison_num		= 30;
		public	float		m_poison_size		= 80;
		public	float		m_poison_shaking_w	= 800;
		public	float		m_poison_drop_mov	= 100;
		public	Vector3		m_poison_scale		= new Vector3(1,1,1);
		
		public	int			m_miasma_num		= 30;
		public	float		m_miasma_size		= 1000;
		public	float		m_miasma_shaking_w	= 800;
		public	float		m_miasma_drop_mov	= 100;
		public	Vector3		m_miasma_scale		= new Vector3(1,1,1);
		
		public	Color		m_filterCol			= new Color( 182/255.0f, 3/255.0f, 0.15f, 114/255.0f );
		
		public	Param(	int _poison_num, float _poison_size, float _poison_shaking_w, float _poison_drop_mov, Vector3 _poison_scale,
						int _miasma_num, float _miasma_size, float _miasma_shaking_w, float _miasma_drop_mov, Vector3 _miasma_scale,	Color	_filterCol )
		{
			m_poison_num		= _poison_num;
			m_poison_size		= _poison_size;
			m_poison_shaking_w	= _poison_shaking_w;
			m_poison_drop_mov	= _poison_drop_mov;
			m_poison_scale		= _poison_scale;
			
			m_miasma_num		= _miasma_num;
			m_miasma_size		= _miasma_size;
			m_miasma_shaking_w	= _miasma_shaking_w;
			m_miasma_drop_mov	= _miasma_drop_mov;
			m_miasma_scale		= _miasma_scale;
			
			m_filterCol			= _filterCol;
		}
	}

}
