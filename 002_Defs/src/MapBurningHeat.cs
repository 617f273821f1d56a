/*
 * Shows the map as a raster mesh, runs ash and spark dust effects and tints the view with a
 * coloured filter object. Create copies any Param values and builds the raster mesh through
 * FmRasterMesh under this object. It then starts both dust effects with the map height as their
 * range and scales and colours the filter. It also parents the dust, sparks and filter to this
 * transform, so they move with the effect. Update re-sends the filter colour each frame, and
 * Destroy releases the dust, hides the filter and destroys the mesh.
 */
using UnityEngine;

//=====================================================
/*!
	@brief	エフェクト	焔
*/
//=====================================================
public	class	MapBurningHeat	:	MapEfcBase
{
	// 煙
	public	EfcDust		m_dust			= null;//灰
	public	EfcDust		m_sparks		= null;//火花
	//スクリーン
	public	GameObject	m_filter		= null;		// 置き換えで使用

	private	MeshRenderer	m_renderer	= null;
	public	Color			m_filterCol	= new Color(255/255.0f, 30/255.0f, 30/255.0f, 80/255.0f);

	private	float		m_range			= 1600;		// スクリーンの距離

	// map
	public	float		m_width			= 4000;
	public	float		m_height		= 4000;
	//火花
	public	int			m_sparks_num		= 30;
	public	float		m_sparks_size		= 100;
	public	float		m_sparks_shaking_w	= 800;
	public	float		m_sparks_drop_mov	= 800;
	public	Vector3		m_sparks_scale		= new Vector3(1,1,1);
	//灰
	public	int			m_dust_num		 = 40;
	public	float		m_dust_size		 = 800;
	public	float		m_dust_shaking_w = 800;
	public	float		m_dust_drop_mov	 = 1400;
	public	Vector3		m_dust_scale	 = new Vector3(1,1,1);
	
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
			MapBurningHeat.Param p	= (MapBurningHeat.Param)_param;
			// 最大値を設定
			m_sparks_num		= p.m_sparks_num;
			m_sparks_size		= p.m_sparks_size;
			m_sparks_shaking_w	= p.m_sparks_shaking_w;
			m_sparks_drop_mov	= p.m_sparks_drop_mov;
			m_sparks_scale		= p.m_sparks_scale;
			
			m_dust_num			= p.m_dust_num;
			m_dust_size			= p.m_dust_size;
			m_dust_shaking_w	= p.m_dust_shaking_w;
			m_dust_drop_mov		= p.m_dust_drop_mov;
			m_dust_scale		= p.m_dust_scale;
			
			m_filterCol			= p.m_filterCol;
		}
		m_width		= _width;
		m_height	= _height;
		if(_tex != null)
		{
			if(_tex.Length>1 && _tex[1] != null)
			{	// 処理が分かれたら分かれたマップを表示する
				Texture2D[]		texes	= new Texture2D[2];
				// The swap sends the caller's second texture to piece 0, the 4096 left or lower
				// part, and the first texture to the remainder.
				texes[0]			  	= _tex[1];
				texes[1]				= _tex[0];
				m_rasMesh.CreateMesh(_width, _height, texes, _mapScale);
			}else{
				// 通常
				m_rasMesh.CreateMesh(_width, _height, _tex, _mapScale);
			}
			// CreateMesh always creates its root before any size check, so this reparenting works
			// even when it returned null.
			m_rasMesh.RootObj.transform.parent			= this.transform;
			m_rasMesh.RootObj.transform.localPosition	= Vector3.zero;
			m_rasMesh.RootObj.transform.localScale		= Vector3.one;
		}
		// スクリーンに対し移動距離
		m_range		= _height;//スクリーン全体が収まるように横幅を使うとスクリーンの外に灰が出ることがある
		// エフェクト
		if(m_dust != null)
		{
			m_dust.Create( m_range, m_dust_num, m_dust_size, m_dust_shaking_w, m_dust_drop_mov, m_dust_scale, false );
			// Parenting after Create keeps the ash under this effect's transform.
			m_dust.transform.parent	= this.transform;
		}
		if(m_sparks != null)
		{
			m_sparks.Create( m_range, m_sparks_num, m_sparks_size, m_sparks_shaking_w, m_sparks_drop_mov, m_sparks_scale, false );
			m_sparks.transform.parent	= this.transform;
		}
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
			m_filter.transform.localScale	= new Vector3(m_width, m_height, 1);
			// The filter is scaled to the map size before being parented here.
			m_filter.transform.parent		= this.transform;
		}
	}
	/*! @brief	エフェクトの開放	*/
	public	override void		Destroy()
	{
		if (m_dust != null)
		{
			m_dust.Destroy();
			// Clearing the references makes a repeated Destroy skip them, and a later Create
			// starts no ash or sparks.
			m_dust = null;
		}
		if (m_sparks != null)
		{
			m_sparks.Destroy();
			m_sparks = null;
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
	/// <summary>
	/// Reports that this effect draws the map as a raster mesh.
	/// </summary>
	public	override bool	IsRaster()	{	return	true;	}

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
		public	int			m_sparks_num		= 30;
		public	float		m_sparks_size		= 100;
		public	float		m_sparks_shaking_w	= 800;
		public	float		m_sparks_drop_mov	= 800;
		public	Vector3		m_sparks_scale		= new Vector3(1,1,1);

		public  int			m_dust_num			= 40;
		public  float		m_dust_size			= 800;
		public  float		m_dust_shaking_w	= 800;
		public  float		m_dust_drop_mov		= 1400;
		public  Vector3		m_dust_scale		= new Vector3(1,1,1);
		
		public	Color		m_filterCol			= new Color( 255/255.0f, 30/255.0f, 30/255.0f, 80/255.0f );
		
		public	Param(	int _sparks_num, float _sparks_size, float _sparks_shaking_w, float _sparks_drop_mov, Vector3 _sparks_scale,
						int _dust_num, float _dust_size, float _dust_shaking_w, float _dust_drop_mov, Vector3 _dust_scale, Color	_filterCol )
		{
			m_sparks_num		= _sparks_num;
			m_sparks_size		= _sparks_size;
			m_sparks_shaking_w	= _sparks_shaking_w;
			m_sparks_drop_mov	= _sparks_drop_mov;
			m_sparks_scale		= _sparks_scale;
			
			m_dust_num			= _dust_num;
			m_dust_size			= _dust_size;
			m_dust_shaking_w	= _dust_shaking_w;
			m_dust_drop_mov		= _dust_drop_mov;
			m_dust_scale		= _dust_scale;
			
			m_filterCol			= _filterCol;
		}
	}
}
