/*
 * Sets up a god-ray effect for a map area, with an optional hotaru particle layer. Create copies
 * any Param values over the inspector defaults and takes the area height as the range. It then
 * builds the EfcGodRay object over half that range, creates a quad from the camera and screen size
 * under this object, and builds the hotaru layer if one is assigned. Destroy tears the same parts
 * down, while Start and Update do nothing, so all motion lives in the child effect objects.
 */
using UnityEngine;
using System;

//　ゴッドレイ制御
public class MapGodRay : MapEfcBase
{
	/// <summary>
	/// Per-map overrides: each field mirrors the outer field with the same name and replaces it in
	/// Create, so a passed Param also swaps m_wave_mov's -1000 default for its own value.
	/// </summary>
	[Serializable]
	public class Param : MapEfcParam
	{
		public int	m_ray_num		= 10;
		public float	m_wave_time		= 1.0f;
		public float	m_wave_mov		= -10f;		//　移動量
		public Vector3	m_ray_size		= new Vector3( 70f, 2000f, 1f );
		public Color	m_ray_col		= new Color( 255, 255, 200, 255 );
		public float	m_ray_alpha		= 1.0f;
		public int	m_hotaru_num	= 60;	//　数
		public float	m_hotaru_size	= 80f;	//　1粒の大きさ
		public float	m_hotaru_shaking_w	= 800f;	//　左右に流される力
		public float	m_hotaru_drop_mov	= 100f;	//　落ちる速度
		public Vector3	m_hotaru_scale	= new Vector3( 1f, 1f, 1f );


		public Param( int _ray_num, float _wave_time, float _wave_mov, Vector3 _ray_size, Color _ray_col, float _ray_alpha, int _hotaru_num, float _hotaru_size, float _hotaru_shaking_w, float _hotaru_drop_mov, Vector3 _hotaru_scale )
		{
			m_ray_num		= _ray_num;
			m_wave_time		= _wave_time;
			m_wave_mov		= _wave_mov;
			m_ray_size		= _ray_size;
			m_ray_col		= _ray_col;
			m_ray_alpha		= _ray_alpha;
			m_hotaru_num	= _hotaru_num;
			m_hotaru_size	= _hotaru_size;
			m_hotaru_shaking_w	= _hotaru_shaking_w;
			m_hotaru_drop_mov	= _hotaru_drop_mov;
			m_hotaru_scale	= _hotaru_scale;
		}
	}

	private float			m_range				= 1600f;
	public float			m_width				= 4000f;		//　範囲の幅
	public float			m_height			= 4000f;		//　範囲の高さ
	//　粒の数
	public int				m_ray_num			= 10;
	public float			m_wave_time			= 1.0f;
	//　移動量
	public float			m_wave_mov			= -1000f;
	public float			m_wave_h			= 3f;
	public float			m_wave_shaking		= 100f;
	//　大きさ
	public Vector3			m_ray_size			= new Vector3( 160f, 10f, 1f );
	public Color			m_ray_col			= new Color( 1f, 1f, 1f, 1f );
	public float			m_ray_alpha			= 1f;
	public EfcGodRay		m_godray					= null;
	public EfcQuad			m_quad				= null;
	//　ホタル
	public int				m_hotaru_num		= 60;	//　数
	public float			m_hotaru_size		= 80f;	//　1粒の大きさ
	public float			m_hotaru_shaking_w	= 800f;	//　左右に流される力
	public float			m_hotaru_drop_mov	= 100f;	//　落ちる速度
	public Vector3			m_hotaru_scale		= new Vector3( 1f, 1f, 1f );
	public EfcDust			m_hotaru			= null;

	public Camera			m_cam				= null;

	public override void Start() {}

	//　生成
	override public void Create( float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null )
	{
		if( _param != null )
		{
			// The cast throws InvalidCastException for any other MapEfcParam subtype. m_wave_h and
			// m_wave_shaking have no Param counterpart and keep their inspector values.
			var param			= (Param)_param;
			m_ray_num			= param.m_ray_num;
			m_wave_time			= param.m_wave_time;
			m_wave_mov			= param.m_wave_mov;
			m_ray_size			= param.m_ray_size;
			m_ray_col			= param.m_ray_col;
			m_ray_alpha			= param.m_ray_alpha;
			m_hotaru_num		= param.m_hotaru_num;
			m_hotaru_size		= param.m_hotaru_size;
			m_hotaru_shaking_w	= param.m_hotaru_shaking_w;
			m_hotaru_drop_mov	= param.m_hotaru_drop_mov;
			m_hotaru_scale		= param.m_hotaru_scale;
		}

		//　範囲
		m_width	= _width;
		m_height= _height;
		m_cam	= _cam;
		
		// The range follows the height alone. A 4000 by 2400 area gives a range of 2400, so the
		// rays get 1200 and the hotaru layer the full 2400.
		m_range = m_height;
		
		// m_godray and m_quad are called without null checks, so both must be assigned before
		// Create runs.
		m_godray.Create( m_range / 2f, m_ray_num, m_wave_time, m_wave_mov, m_ray_size, m_ray_col, m_ray_alpha );
		m_quad.Create( m_cam, _screen );
		// With zero offset and unit scale under this object, the quad moves with this effect's
		// transform.
		m_quad.transform.parent			= this.transform;
		m_quad.transform.localPosition	= Vector3.zero;
		m_quad.transform.localScale		= Vector3.one;
		
		//　ホタルはあったりなかったり
		if( m_hotaru != null )
		{
			m_hotaru.Create( m_range, m_hotaru_num, m_hotaru_size, m_hotaru_shaking_w, m_hotaru_drop_mov, m_hotaru_scale, false );
		}
	}

	//　ごみを消去
	override public void Destroy() 
	{
		// The references are kept, so a second Destroy calls each child's Destroy again.
		m_godray.Destroy();
		m_quad.Destroy();
		if( m_hotaru != null )
		{
			m_hotaru.Destroy();
		}
	}

	//　更新
	override public void Update() {}
}
