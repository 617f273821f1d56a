/*
 * Builds a heat-haze look for a map area from an optional sparks particle layer and an optional
 * tinted filter mesh. Create applies any Param overrides, sizes the sparks by the area height and
 * stretches the filter to width by height. Update keeps pushing the filter colour to its material
 * each frame, and Destroy releases the sparks and hides the filter.
 */
using UnityEngine;
using System;

//　陽炎制御
public class MapHeatHaze : MapEfcBase
{
	[Serializable]
	new public class Param : MapEfcParam
	{
		public int	m_sparks_num		= 10;
		public float	m_sparks_size		= 100.0f;
		public float	m_sparks_shaking_w	= 800f;
		public float	m_sparks_drop_mov	= 300.0f;
		public Vector3	m_sparks_scale		= new Vector3( 1f, 1f, 1f );
		/// <summary>
		/// Channels are 0 to 1: full red, green and blue at 30/255 ≈ 0.12, alpha 80/255 ≈ 0.31.
		/// </summary>
		public Color	m_filterCol = new Color( 1f, 30f/255f, 30f/255f, 80f/255f );

		public Param( int _sparks_num, float _sparks_size, float _sparks_shaking_w, float _sparks_drop_mov, Vector3 _sparks_scale, Color _filterCol )
		{
			m_sparks_num		= _sparks_num;
			m_sparks_size		= _sparks_size;
			m_sparks_shaking_w	= _sparks_shaking_w;
			m_sparks_drop_mov	= _sparks_drop_mov;
			m_sparks_scale		= _sparks_scale;
			m_filterCol = _filterCol;
		}
	}

	private float	m_range				= 1600f;
	public float	m_width				= 4000f;		//　範囲の幅
	public float	m_height			= 4000f;		//　範囲の高さ
	//　粒の数
	public int	m_sparks_num		= 20;	//　数
	public float	m_sparks_size		= 100f;	//　1粒の大きさ
	public float	m_sparks_shaking_w	= 800f;	//　左右に流される力
	public float	m_sparks_drop_mov	= 300f;	//　落ちる速度
	public Vector3	m_sparks_scale		= new Vector3( 1f, 1f, 1f );
	public EfcDust	m_sparks			= null;
	public GameObject	m_filter		= null;
	public Color	m_filterCol = new Color( 1f, 30f/255f, 30f/255f, 80f/255f );
	private MeshRenderer	m_renderer	= null;

	public override void Start() {}

	//　生成
	override public void Create( float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null )
	{
		if( _param != null )
		{
			// Throws InvalidCastException unless the caller passes MapHeatHaze.Param.
			var param			= (Param)_param;
			m_sparks_num		= param.m_sparks_num;
			m_sparks_size		= param.m_sparks_size;
			m_sparks_shaking_w	= param.m_sparks_shaking_w;
			m_sparks_drop_mov	= param.m_sparks_drop_mov;
			m_sparks_scale		= param.m_sparks_scale;
			m_filterCol = param.m_filterCol;
		}

		//　範囲
		m_width	= _width;
		m_height= _height;
		
		m_range = m_height;

		if( m_sparks != null )
		{
			m_sparks.Create( m_range, m_sparks_num, m_sparks_size, m_sparks_shaking_w, m_sparks_drop_mov, m_sparks_scale, false );
		}
		if( m_filter != null )
		{
			// Cached so Update can re-apply the colour. Renderer.material gives this renderer its
			// own material instance, so the tint stays off other objects sharing the asset.
			m_renderer = m_filter.GetComponent<MeshRenderer>();
			if( m_renderer != null )
			{
				m_renderer.material.SetColor( "_Color", m_filterCol );
			}
			m_filter.SetActive( true );
			// Scaled to the raw area size, so a 4000 by 2400 map gives a 4000 by 2400 scale.
			m_filter.transform.localScale = new Vector3( m_width, m_height, 1f );
		}
	}

	//　ごみを消去
	override public void Destroy() 
	{
		if( m_sparks != null )
		{
			m_sparks.Destroy();
			// A later Create builds sparks only when m_sparks is set, so it skips them after this.
			// The filter is only deactivated and can be reused.
			m_sparks = null;
		}
		if( m_filter != null )
		{
			m_filter.SetActive( false );
		}
	}

	//　更新
	override public void Update()
	{
		if( m_renderer != null )
		{
			// Runs every frame so runtime edits to m_filterCol show. It does nothing when there is
			// no filter or the filter has no MeshRenderer.
			m_renderer.material.SetColor( "_Color", m_filterCol );
		}
	}
}
