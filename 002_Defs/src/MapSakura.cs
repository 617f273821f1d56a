/*
 * Sets up a single falling-leaf layer for a map area through EfcDust. Create applies any Param
 * overrides, sizes the layer by the area height and builds it, passing along the Param's extra
 * flag. Destroy releases it, while Start and Update do nothing.
 */
using UnityEngine;
using System;

//　落ち葉制御
public class MapSakura : MapEfcBase
{
	[Serializable]
	new public class Param : MapEfcParam
	{
		public int		m_leaf_num = 20;
		public float	m_leaf_size = 100;
		public float	m_leaf_shaking_w = 800f;
		public float	m_leaf_drop_mov = 800f;
		public Vector3	m_leaf_scale = new Vector3( 1f, 1f, 1f );

		/// <summary>
		/// Handed to EfcDust.Create as its last argument. It is false unless set, the same value
		/// the other effects pass there.
		/// </summary>
		public bool 	m_leaf_randdir = false;

		public Param( int _leaf_num, float _leaf_size, float _leaf_shaking_w, float _leaf_drop_mov, Vector3 _leaf_scale, bool _leaf_randdir = false )
		{
			m_leaf_num			= _leaf_num;
			m_leaf_size			= _leaf_size;
			m_leaf_shaking_w	= _leaf_shaking_w;
			m_leaf_drop_mov		= _leaf_drop_mov;
			m_leaf_scale		= _leaf_scale;
			m_leaf_randdir 		= _leaf_randdir;
		}
	}

	private float			m_range			= 1600f;
	public float			m_width			= 4000f;		//　範囲の幅
	public float			m_height		= 4000f;		//　範囲の高さ
	//　粒の数
	public int				m_leaf_num		= 40;	//　数
	public float			m_leaf_size		= 100f;	//　1粒の大きさ
	public float			m_leaf_shaking_w= 800f;	//　左右に流される力
	public float			m_leaf_drop_mov	= 800f;	//　落ちる速度
	public Vector3			m_leaf_scale	= new Vector3( 1f, 1f, 1f );
	public EfcDust			m_leaf			= null;
	/// <summary>
	/// Set from Param.m_leaf_randdir in Create and passed straight to EfcDust.
	/// </summary>
	public bool 			m_leaf_randir 	= false;

	public override void Start() {}

	//　生成
	override public void Create( float _width, float _height, Camera _cam, Vector2 _screen, Vector2 _mapScale, Texture2D[] _tex, MapEfcParam _param = null )
	{
		if( _param != null )
		{
			var param			= (Param)_param;
			m_leaf_num			= param.m_leaf_num;
			m_leaf_size			= param.m_leaf_size;
			m_leaf_shaking_w	= param.m_leaf_shaking_w;
			m_leaf_drop_mov		= param.m_leaf_drop_mov;
			m_leaf_scale		= param.m_leaf_scale;
			m_leaf_randir 		= param.m_leaf_randdir;
		}

		//　範囲
		m_width	= _width;
		m_height= _height;
		
		// A 4000 by 2400 area gives the leaf layer a range of 2400. Width plays no part.
		m_range = m_height;

		if( m_leaf != null )
		{
			//指定のランダムのできを設定
			m_leaf.Create( m_range, m_leaf_num, m_leaf_size, m_leaf_shaking_w, m_leaf_drop_mov, m_leaf_scale, m_leaf_randir );
		}
	}

	//　ごみを消去
	override public void Destroy() 
	{
		if( m_leaf != null )
		{
			m_leaf.Destroy();
			// With the reference cleared, a second Destroy does nothing, and a later Create skips
			// the leaves.
			m_leaf = null;
		}
	}

	//　更新
	override public void Update() {}
}
