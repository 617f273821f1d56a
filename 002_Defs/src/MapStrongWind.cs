/*
 * Combines two optional layers for a strong-wind look. One is an EfcWind object driven by count,
 * wave time, wave movement, wave height, shaking and size settings; the other is an EfcDust leaf
 * layer. Create applies any Param overrides and hands both layers a range equal to the area
 * height. Destroy releases and clears both. There is no filter mesh, and Start and Update do
 * nothing.
 */
using UnityEngine;
using System;

//　強風制御
public class MapStrongWind : MapEfcBase
{
	/// <summary>
	/// Fields map one-to-one onto the outer fields of the same name, including m_waveTime.
	/// </summary>
	[Serializable]
	new public class Param : MapEfcParam
	{
		public int	m_wind_num		= 30;
		public float	m_waveTime		= 1.0f;
		public float	m_wave_mov		= -500f;	//　移動量
		public float	m_wave_h		= 3f;
		public float	m_wind_shaking_w	= 100f;
		public Vector3	m_wind_size		= new Vector3( 160f, 10f, 1f );
		public Vector3	m_wind_scale	= new Vector3( 1f, 1f, 1f );
			
		public int		m_leaf_num		= 20;
		public float	m_leaf_size		= 100;
		public float	m_leaf_shaking_w= 800f;
		public float	m_leaf_drop_mov	= 800f;
		public Vector3	m_leaf_scale	= new Vector3( 1f, 1f, 1f );

		public Param( int _wind_num, float _waveTime, float _wave_mov, float _wave_h, float _wind_shaking_w, Vector3 _wind_size, Vector3 _wind_scale, int _leaf_num, float _leaf_size, float _leaf_shaking_w, float _leaf_drop_mov, Vector3 _leaf_scale )
		{
			m_wind_num			= _wind_num;
			m_waveTime			= _waveTime;
			m_wave_mov			= _wave_mov;
			m_wave_h			= _wave_h;
			m_wind_shaking_w	= _wind_shaking_w;
			m_wind_size			= _wind_size;
			m_wind_scale		= _wind_scale;

			m_leaf_num			= _leaf_num;
			m_leaf_size			= _leaf_size;
			m_leaf_shaking_w	= _leaf_shaking_w;
			m_leaf_drop_mov		= _leaf_drop_mov;
			m_leaf_scale		= _leaf_scale;
		}
	}

	/// <summary>
	/// Replaced by the area height in Create, so the 1600 default only holds before then.
	/// </summary>
	private float			m_range				= 1600f;
	public float			m_width				= 4000f;		//　範囲の幅
	public float			m_height			= 4000f;		//　範囲の高さ
	//　粒の数
	public int				m_wind_num			= 30;
	public float			m_waveTime			= 1.0f;
	//　移動量
	public float			m_wave_mov			= -500f;
	public float			m_wave_h			= 3f;
	public float			m_wind_shaking_w	= 100f;
	//　大きさ
	public Vector3			m_wind_size			= new Vector3( 160f, 10f, 1f );
	public Vector3			m_wind_scale		= new Vector3( 1f, 1f, 1f );
	public EfcWind			m_wind				= null;
	public int				m_leaf_num			= 20;	//　数
	public float			m_leaf_size			= 100f;	//　1粒の大きさ
	public float			m_leaf_shaking_w	= 800f;	//　左右に流される力
	public float			m_leaf_drop_mov		= 800f;	//　落ちる速度
	public Vector3			m_leaf_scale		= new Vector3( 1f, 1f, 1f );
	public EfcDust			m_leaf				= null;
	
	public override void Start() {}

	//　生成
	override public void Create( float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null )
	{
		if( _param != null )
		{
			// Throws InvalidCastException unless a MapStrongWind.Param is passed.
			var param			= (Param)_param;
			m_wind_num			= param.m_wind_num;
			m_waveTime			= param.m_waveTime;
			m_wave_mov			= param.m_wave_mov;
			m_wave_h			= param.m_wave_h;
			m_wind_shaking_w	= param.m_wind_shaking_w;
			m_wind_size			= param.m_wind_size;
			m_wind_scale		= param.m_wind_scale;

			m_leaf_num			= param.m_leaf_num;
			m_leaf_size			= param.m_leaf_size;
			m_leaf_shaking_w	= param.m_leaf_shaking_w;
			m_leaf_drop_mov		= param.m_leaf_drop_mov;
			m_leaf_scale		= param.m_leaf_scale;
		}

		//　範囲
		m_width	= _width;
		m_height= _height;
		
		// Both layers share this range, and width is stored but not passed on. A 4000 by 2400 area
		// gives each layer 2400.
		m_range = m_height;
		
		if( m_wind != null )
		{
			m_wind.Create( m_range, m_wind_num, m_waveTime, m_wave_mov, m_wave_h, m_wind_shaking_w, m_wind_size, m_wind_scale );
		}
		if( m_leaf != null )
		{
			// The trailing flag is fixed to false here, whereas MapSakura takes it from its Param.
			m_leaf.Create( m_range, m_leaf_num, m_leaf_size, m_leaf_shaking_w, m_leaf_drop_mov, m_leaf_scale, false );
		}
	}

	//　ごみを消去
	override public void Destroy() 
	{
		if( m_wind != null )
		{
			m_wind.Destroy();
			// Both references are cleared, so Destroy can run twice. A later Create on this object
			// would then build neither layer.
			m_wind = null;
		}
		if( m_leaf != null )
		{
			m_leaf.Destroy();
			m_leaf = null;
		}
	}

	//　更新
	override public void Update() {}
}
