/*
 * Sets up a snow-storm effect: one snow object plus an optional tinted filter over the map area.
 * Create applies any Param overrides and sizes the snow field to the larger side of the area. It
 * enlarges that size by half when the snow object is rotated, so the field exceeds the map view.
 * It then stretches the filter to the area. Update keeps the filter colour applied, and Destroy
 * releases the snow and hides the filter.
 */
using UnityEngine;
using System;

//　雪吹雪制御
public class MapSnowStorm : MapEfcBase
{
	[Serializable]
	new public class Param : MapEfcParam
	{
		public int		m_snow_num		= 400;
		public float	m_snow_size		= 20.0f;
		public float	m_snow_shaking_w	= 800f;
		public float	m_snow_drop_mov	= -100f;
		public Vector3	m_snow_scale		= new Vector3( 1f, 1f, 1f );
		public Color	m_filterCol = new Color( 1f, 1f, 1f, 0.3f );

		public Param( int _snow_num, float _snow_size, float _snow_shaking_w, float _snow_drop_mov, Vector3 _snow_scale, Color _filterCol )
		{
			m_snow_num		= _snow_num;
			m_snow_size		= _snow_size;
			m_snow_shaking_w	= _snow_shaking_w;
			m_snow_drop_mov	= _snow_drop_mov;
			m_snow_scale		= _snow_scale;
			m_filterCol = _filterCol;
		}
	}

	public float	m_width		= 4000f;		//　範囲の幅
	public float	m_height	= 4000f;		//　範囲の高さ
	//　粒の数
	public int		m_snow_num			= 1000;
	public float	m_snow_size			= 20f;	//　1粒の大きさ
	public float	m_snow_shaking_w	= 800f;	//　左右に流される力
	public float	m_snow_drop_mov		= -100f;	//　落ちる速度
	public Vector3	m_snow_scale		= new Vector3( 1f, 1f, 1f );
	public EfcSnow	m_snow				= null;

	public GameObject	m_filter		= null;
	public Color	m_filterCol = new Color( 1f, 1f, 1f, 0.3f );
	private MeshRenderer	m_renderer	= null;

	public override void Start() {}

	//　生成
	override public void Create( float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null )
	{
		if( _param != null )
		{
			// Throws InvalidCastException unless a MapSnowStorm.Param is passed.
			var param			= (Param)_param;
			m_snow_num			= param.m_snow_num;
			m_snow_size			= param.m_snow_size;
			m_snow_shaking_w	= param.m_snow_shaking_w;
			m_snow_drop_mov		= param.m_snow_drop_mov;
			m_snow_scale		= param.m_snow_scale;
			m_filterCol = param.m_filterCol;
		}

		//　範囲
		m_width	= _width;
		m_height= _height;
		
		if( m_snow != null )
		{
			//　マップビューよりも、大きい範囲で生成。
			float	size = 0f;
			// The three branches amount to taking the larger side, and equal sides give either
			// one. For example, 4000 by 2400 gives 4000.
			if( m_width > m_height )
			{
				size = m_width;
			}
			else if( m_width < m_height )
			{
				size = m_height;
			}
			else
			{
				size = m_width;
			}
			//　回転するなら、あとはもう適当。
			if( m_snow.transform.rotation.z != 0f )
			{
				size += size/2f;
			}
			// Unlike the EfcDust layers, EfcSnow takes no trailing flag.
			m_snow.Create( size, m_snow_num, m_snow_size, m_snow_shaking_w, m_snow_drop_mov, m_snow_scale );

		}
		if( m_filter != null )
		{
			m_renderer = m_filter.GetComponent<MeshRenderer>();
			if( m_renderer != null )
			{
				m_renderer.material.SetColor( "_Color", m_filterCol );
			}
			m_filter.SetActive( true );
			m_filter.transform.localScale = new Vector3( m_width, m_height, 1f );
		}
	}

	//　ごみを消去
	override public void Destroy() 
	{
		if( m_snow != null )
		{
			m_snow.Destroy();
			// Clearing the reference makes a second Destroy skip the snow, and a later Create
			// skips it too.
			m_snow = null;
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
			// Keeps m_filterCol applied every frame. It does nothing without a filter renderer.
			m_renderer.material.SetColor( "_Color", m_filterCol );
		}
	}
}
