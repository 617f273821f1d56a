/*
 * Drives a two-layer rain effect plus an optional colour filter over a map area. Create copies any
 * Param overrides and builds layers 0 and 1 of m_rain. Each layer gets its own count, speed,
 * length, margin, travel, size, colour, thickness and timing values. It then stretches the filter
 * to the area. Unlike the particle effects, the rain layers receive the full width and height
 * rather than a single range. Update re-applies the filter colour every frame, and Destroy tears
 * down every rain layer and hides the filter.
 */
using UnityEngine;
using System;

//　雨制御
public class MapRain : MapEfcBase
{
	/// <summary>
	/// Holds one settings set per rain layer, rain0 for m_rain[0] and rain1 for m_rain[1], plus the
	/// filter tint. The constructor takes them in that same order, so a swapped argument moves a
	/// value to the other layer.
	/// </summary>
	[Serializable]
	new public class Param : MapEfcParam
	{
		public int		m_rain0_num = 50;
		public float	m_rain0_speed = 1400f;
		public float	m_rain0_len = 60f;
		public float	m_rain0_margin = 200f;
		public float	m_rain0_move_len = 1000f;
		public Vector3	m_rain0_size = new Vector3( 1f, 1f, 1f );
		public Color	m_rain0_color = new Color( 0.68f, 0.68f, 1f, 1f );
		public float	m_rain0_thickness = 4f;
		public float	m_rain0_move_time = 1f;
		public float	m_rain0_ease_in_time = 0.1f;
		public float	m_rain0_ease_out_time = 0.1f;
		
		public int		m_rain1_num = 50;
		public float	m_rain1_speed = 1600f;
		public float	m_rain1_len = 80f;
		public float	m_rain1_margin = 300f;
		public float	m_rain1_move_len = 1000f;
		public Vector3	m_rain1_size = new Vector3( 1f, 1f, 1f );
		public Color	m_rain1_color = new Color( 0.68f, 0.68f, 1f, 1f );
		public float	m_rain1_thickness = 4f;
		public float	m_rain1_move_time = 1f;
		public float	m_rain1_ease_in_time = 0.1f;
		public float	m_rain1_ease_out_time = 0.1f;
		/// <summary>
		/// Dark blue tint at 0.3 alpha, on the 0 to 1 channel scale.
		/// </summary>
		public Color	m_filterCol = new Color( 0f, 0f, 0.2f, 0.3f );

		public Param( int _rain0_num, float _rain0_speed, float _rain0_len, float _rain0_margin, float _rain0_move_len, Vector3 _rain0_size, Color _rain0_color, float _rain0_thickness, float _rain0_move_time, float _rain0_ease_in_time, float _rain0_ease_out_time, int _rain1_num, float _rain1_speed, float _rain1_len, float _rain1_margin, float _rain1_move_len, Vector3 _rain1_size, Color _rain1_color, float _rain1_thickness, float _rain1_move_time, float _rain1_ease_in_time, float _rain1_ease_out_time, Color _filterCol )
		{
			m_rain0_num			= _rain0_num;
			m_rain0_speed		= _rain0_speed;
			m_rain0_len			= _rain0_len;
			m_rain0_margin		= _rain0_margin;
			m_rain0_move_len	= _rain0_move_len;
			m_rain0_size		= _rain0_size;
			m_rain0_color		= _rain0_color;
			m_rain0_thickness	= _rain0_thickness;
			m_rain0_move_time	= _rain0_move_time;
			m_rain0_ease_in_time= _rain0_ease_in_time;
			m_rain0_ease_out_time= _rain0_ease_out_time;

			m_rain1_num			= _rain1_num;
			m_rain1_speed		= _rain1_speed;
			m_rain1_len			= _rain1_len;
			m_rain1_margin		= _rain1_margin;
			m_rain1_move_len	= _rain1_move_len;
			m_rain1_size		= _rain1_size;
			m_rain1_color		= _rain1_color;
			m_rain1_thickness	= _rain1_thickness;
			m_rain1_move_time	= _rain1_move_time;
			m_rain1_ease_in_time= _rain1_ease_in_time;
			m_rain1_ease_out_time= _rain1_ease_out_time;
			m_filterCol = _filterCol;
		}
	}

	public float	m_width		= 4000f;		//　範囲の幅
	public float	m_height	= 4000f;		//　範囲の高さ

	/// <summary>
	/// Layer 0 defaults, used when Create gets no Param. Layer 1 below differs only in speed (1600
	/// vs 1400), length (80 vs 60) and margin (300 vs 200).
	/// </summary>
	public int		m_rain0_num = 50;
	public float	m_rain0_speed = 1400f;
	public float	m_rain0_len = 60f;
	public float	m_rain0_margin = 200f;
	public float	m_rain0_move_len = 1000f;
	public Vector3	m_rain0_size = new Vector3( 1f, 1f, 1f );
	public Color	m_rain0_color = new Color( 0.68f, 0.68f, 1f, 1f );
	public float	m_rain0_thickness = 4f;
	public float	m_rain0_move_time = 1f;
	public float	m_rain0_ease_in_time = 0.1f;
	public float	m_rain0_ease_out_time = 0.1f;

	public int		m_rain1_num = 50;
	public float	m_rain1_speed = 1600f;
	public float	m_rain1_len = 80f;
	public float	m_rain1_margin = 300f;
	public float	m_rain1_move_len = 1000f;
	public Vector3	m_rain1_size = new Vector3( 1f, 1f, 1f );
	public Color	m_rain1_color = new Color( 0.68f, 0.68f, 1f, 1f );
	public float	m_rain1_thickness = 4f;
	public float	m_rain1_move_time = 1f;
	public float	m_rain1_ease_in_time = 0.1f;
	public float	m_rain1_ease_out_time = 0.1f;

	/// <summary>
	/// Create reads indices 0 and 1 directly, so a null or shorter array throws, while a null entry
	/// only skips that layer. Destroy walks every entry, so entries past index 1 are torn down but
	/// never built here.
	/// </summary>
	public EfcRain[]	m_rain		= null;

	public GameObject	m_filter		= null;
	public Color	m_filterCol = new Color( 0f, 0f, 0.2f, 0.3f );
	private MeshRenderer	m_renderer	= null;

	public override void Start() {}

	//　生成
	override public void Create( float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null )
	{
		if( _param != null )
		{
			// Throws InvalidCastException unless a MapRain.Param is passed.
			var param			= (Param)_param;
			m_rain0_num			= param.m_rain0_num;
			m_rain0_speed		= param.m_rain0_speed;
			m_rain0_len			= param.m_rain0_len;
			m_rain0_margin		= param.m_rain0_margin;
			m_rain0_move_len	= param.m_rain0_move_len;
			m_rain0_size		= param.m_rain0_size;
			m_rain0_color		= param.m_rain0_color;
			m_rain0_thickness	= param.m_rain0_thickness;
			m_rain0_move_time	= param.m_rain0_move_time;
			m_rain0_ease_in_time= param.m_rain0_ease_in_time;
			m_rain0_ease_out_time= param.m_rain0_ease_out_time;

			m_rain1_num			= param.m_rain1_num;
			m_rain1_speed		= param.m_rain1_speed;
			m_rain1_len			= param.m_rain1_len;
			m_rain1_margin		= param.m_rain1_margin;
			m_rain1_move_len	= param.m_rain1_move_len;
			m_rain1_size		= param.m_rain1_size;
			m_rain1_color		= param.m_rain1_color;
			m_rain1_thickness	= param.m_rain1_thickness;
			m_rain1_move_time	= param.m_rain1_move_time;
			m_rain1_ease_in_time= param.m_rain1_ease_in_time;
			m_rain1_ease_out_time= param.m_rain1_ease_out_time;
			m_filterCol = param.m_filterCol;
		}

		//　範囲
		m_width	= _width;
		m_height= _height;

		// Each layer is optional and built independently. Both are called with the same width and
		// height, e.g. 4000 by 2400.
		if( m_rain[ 0 ] != null )
		{
			m_rain[ 0 ].Create( m_width, m_height, m_rain0_num, m_rain0_speed, m_rain0_len, m_rain0_margin, m_rain0_move_len, m_rain0_size, m_rain0_color, m_rain0_thickness, m_rain0_move_time, m_rain0_ease_in_time, m_rain0_ease_out_time );
		}
		if( m_rain[ 1 ] != null )
		{
			m_rain[ 1 ].Create( m_width, m_height, m_rain1_num, m_rain1_speed, m_rain1_len, m_rain1_margin, m_rain1_move_len, m_rain1_size, m_rain1_color, m_rain1_thickness, m_rain1_move_time, m_rain1_ease_in_time, m_rain1_ease_out_time );
		}

		if( m_filter != null )
		{
			// Cached for Update. Renderer.material gives this renderer its own material copy, so
			// the tint does not reach other objects sharing the asset.
			m_renderer = m_filter.GetComponent<MeshRenderer>();
			if( m_renderer != null )
			{
				m_renderer.material.SetColor( "_Color", m_filterCol );
			}
			m_filter.SetActive( true );
			// The filter's scale is set to the area size itself, so 4000 by 2400 yields a 4000 by
			// 2400 scale.
			m_filter.transform.localScale = new Vector3( m_width, m_height, 1f );
		}
	}

	//　ごみを消去
	override public void Destroy() 
	{
		// The entries are destroyed but left in the array, so Create on the same object builds
		// them again.
		for( int i = 0; i < m_rain.Length; i++ )
		{
			if( m_rain[ i ] != null )
			{
				m_rain[ i ].Destroy();
			}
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
			// Re-applied each frame so runtime changes to m_filterCol appear. It is a no-op
			// without a filter renderer.
			m_renderer.material.SetColor( "_Color", m_filterCol );
		}
	}
}
