/*
 * Drives an on-screen yell gauge. A 0–100 value kept in m_nowPoint is shown by shrinking an
 * empty-mask sprite. Three small structs animate the fill level, a pulsing max color and a rainbow
 * tint shown while a yell is being received. Update runs the gauge, max, received-yell, button and
 * flight-effect steps in that order each frame, and skips all of them while paused. When the shown
 * gauge is full, touching the box collider either fires the special move through
 * GameMainController or marks it ready until YellGoAction is called. Build must run before the
 * firing or Send-effect paths, because they use the battlers and game main that Build stores.
 */
using System;
using System.Collections;
using Ext;
using UnityEngine;

// ゲージの表示回り
public class YellGaugeViewController : UITouchController, IGameGuiShowAnimation
{
	// ゲージのタイプ
	public enum eGaugeType
	{
		/// <summary>
		/// The values double as indices into m_gaugeObj and m_gaugeSpr, so their order must match
		/// the objects assigned in those arrays.
		/// </summary>
		EmptyMask = 0,						// 空
		EffectByAlly,						// 友軍が溜めた時
		Full,								// 満タン
		NotFull,							// 満タンじゃないけどある
		/// <summary>
		/// Num is not a gauge. It sizes the gauge arrays and bounds the loop in gaugeObjAllShow.
		/// </summary>
		Num,
	}

	// タグ名
	private const string TAG = "YellGauge";

	// ゲージのポイント
	public const int POINT_MIN = 0;
	/// <summary>
	/// SetPoint and AddPoint clamp to this value, and IsMax treats reaching it as full.
	/// </summary>
	public const int POINT_MAX = 100;

	// 遠吠えアイコンのカラー
	public static Color ColorPink = new Color(1.000f,0.3529412f,0.9450980f);

	// 送信エフェクト設定
	private const float SEND_EFFECT_MOVE_TIME	= 0.5f;
	/// <summary>
	/// This is an absolute time from the start of the effect, not a span after the move. The hold
	/// phase runs from 0.5 s to 3.5 s.
	/// </summary>
	private const float SEND_EFFECT_WAIT_TIME	= 3.5f;
	/// <summary>
	/// updateYellEffect subtracts the battler's base z from this, which places each spawned effect
	/// at this depth relative to the battler's parent.
	/// </summary>
	private const float SEND_EFFECT_POS_Z		= -600.0f;
	public const float SEND_EFFECT_UP_POS_Y		= 50f;

	// 受信エフェクト設定
	public const float RECV_EFFECT_MOVE_TIME	= 0.5f;
	public const float RECV_EFFECT_WAIT_TIME	= 3.5f;

	// ゲージ回復時の設定
	public const float UNIT_BLINK_TIME		= 2.0f;		// 点滅時間
	public const int   UNIT_BLINK_NUM		= 2;		// 点滅回数

	// ゲージが増えた時のエフェクト
	public const float LIGHT_EFFECT_TIME	= 0.5f;		// 時間
	public const float LIGHT_STRONG_ALPHA	= 1.0f;		// 強
	public const float LIGHT_WEAK_ALPHA		= 0.5f;		// 弱

	// ゲージがマックスを超えた時に出すエフェクトの時間
	public const float MAX_EFFECT_TIME		= 4.5f;

	// ゲージの移動に関する値
	public const float EFFECT_MOVE_Z 		= 100.0f;	
	/// <summary>
	/// stGaugeAnim multiplies this by 10, so the fill moves 50 points per second. A 0→100 change
	/// takes 2 seconds.
	/// </summary>
	public const float GAUGE_ANIM_SPEED 	= 5.0f;		// アニメーションスピード

	// MAXゲージの値
	public const float MAX_COL_ANIM_TIME	= 1.0f;		// 時間（何秒で赤からピンクかピンクから赤になるか）

	// 「遠吠えが届いたよ」のアニメーション値
	public const float YELL_COL_ANIM_SPEED = 1f;		// スピード

	// ゲージ制御クラス
	private struct stGaugeAnim
	{
		/// <summary>
		/// m_isAnim is cleared only by Reset or SetPoint. Finishing the motion only sets
		/// m_isEndAnim, and the owner must call Reset.
		/// </summary>
		private bool	m_isAnim;				// アニメーションしてるかどうか
		private bool	m_isStartAnim;			// アニメーションスタートしてるかどうか
		private bool	m_isEndAnim;			// アニメーション終了してるかどうか
		private int		m_stPoint;				// 開始ポイント
		private int		m_edPoint;				// 終了ポイント
		private float	m_nowPoint;				// 現在のポイント
		private float	m_elapsedTime;			// 経過時間
		private float	m_animSpeed;			// アニメーション速度

		// アニメーションセットアップ
		public void SetUp( int _stPoint, int _edPoint, float _animSpeed ) 
		{
			// If an animation is already running, the start point and elapsed time are kept and
			// only the target changes. Example: while animating 20→40 with 10 points elapsed
			// (shown 30), SetUp(40, 60) leaves start 20 and elapsed 10, so the bar continues from
			// 30 up to 60. The _stPoint argument is ignored in that case.
			if( !m_isAnim ) 
			{	// アニメーションジャなかったら、値をセット
				m_isAnim		= true;
				m_isStartAnim	= true;
				m_stPoint		= _stPoint;
				m_nowPoint		= 0;
				m_elapsedTime	= 0f;
			}
			m_isEndAnim		= false;
			m_edPoint		= _edPoint;
			
			m_animSpeed		= _animSpeed;

		}
		// ポイントをセットする
		public void SetPoint( int _point ) 
		{
			// SetPoint jumps straight to the value with no motion. Start, current and end all
			// become _point, so IsMax and GetPoint reflect it at once.
			m_isAnim		= false;
			m_isStartAnim	= false;
			m_stPoint		= _point;
			m_nowPoint		= _point;
			m_elapsedTime	= 0;
			m_isEndAnim		= false;
			m_edPoint		= _point;
		}
		// リセット
		public void Reset() 
		{
			// Reset keeps m_nowPoint and m_edPoint. IsMax and GetEndPoint therefore keep returning
			// the last reached value after the animation stops.
			m_isAnim = false;
		}
		// アップデート
		public void Update()
		{
			if( !m_isAnim )	{ return; }

			// Example: at 60 fps with speed 5, each frame adds about 0.0167 × 5 × 10 ≈ 0.83
			// points.
			m_elapsedTime += Time.deltaTime * m_animSpeed * 10f;
			// The direction is fixed by comparing start and end. Elapsed time is added to or
			// subtracted from the start point, and the value is clamped at the end, which also
			// ends the animation.
			if( m_stPoint < m_edPoint ) 
			{
				m_nowPoint = m_stPoint + m_elapsedTime;
				if( m_nowPoint >= m_edPoint ) 
				{
					m_nowPoint		= m_edPoint;
					m_isEndAnim 	= true;
				}
			}	
			else if( m_stPoint > m_edPoint ) 
			{
				m_nowPoint = m_stPoint - m_elapsedTime;
				if( m_nowPoint <= m_edPoint ) 
				{
					m_nowPoint		= m_edPoint;
					m_isEndAnim		= true;
				}
			}
			else 
			{
				// When start equals end there is nothing to move, so the animation ends on its
				// first update.
				m_nowPoint		= m_edPoint;
				m_isEndAnim		= true;
			}

			// The start flag is true only until the first Update. Callers must check IsStartAnim
			// before calling Update to see the first frame.
			m_isStartAnim		= false;

		}
		// アニメーション中かどうか
		public bool IsAnim() 
		{
			return m_isAnim;
		}
		// アニメーションをスタートしたかどうか
		public bool IsStartAnim() 
		{
			return m_isStartAnim;
		}
		// アニメーションを終了したかどうか
		public bool IsEndAnim() 
		{
			return m_isEndAnim;
		}
		// アニメーション中のポイントを取得
		public float GetPoint()
		{
			return m_nowPoint;
		}
		// アニメーションによって遷移するポイントを取得
		public int GetEndPoint() 
		{
			return m_edPoint;
		}
		// マイナスのアニメーション中かどうか
		public bool IsDec()
		{
			if( m_stPoint > m_edPoint ) 
			{
				return true;
			}
			return false;
		}
		// MAXを超えているかどうか
		public bool IsMax() 
		{
			// The current animated value is compared with EFFECT_MOVE_Z, which is 100. The check
			// therefore follows the displayed fill, not the stored m_nowPoint.
			if( m_nowPoint >= EFFECT_MOVE_Z ) {
				return true;
			}
			return false;
		}
	}

	// MAXカラーエフェクト用
	private struct stMaxColAnim
	{
		private bool   m_isAnim;			// アニメーションしてるかどうか
		private bool   m_isStartAnim;		// アニメーションスタートしてるかどうか
		private Color  m_stColor;			// 開始色
		private Color  m_edColor;			// 終色
		private Color  m_nowColor;			// 今の色
		private float  m_animTime;			// 時間
		private float  m_elapsedTime;		// 経過時間
		/// <summary>
		/// m_colChange picks the next direction. initColor sets the colors from it and then flips
		/// it.
		/// </summary>
		private bool   m_colChange;			// 色変更つフラグ

		// セットアップ
		public void SetUp( float _animTime ) 
		{
			m_isAnim		= true;
			m_isStartAnim	= true;
			m_nowColor		= Color.white;
			m_animTime		= _animTime;
			m_elapsedTime	= 0;
			// With the flag false, initColor sets pink→white and flips the flag to true, so every
			// cycle starts from pink.
			m_colChange		= false;	// とりあえず必ずピンクから始まるように
			initColor();
		}
		// リセット
		public void Reset() 
		{
			m_isAnim		= false;
			m_isStartAnim	= false;
			m_nowColor		= Color.white;
			m_animTime		= 0;
			m_elapsedTime	= 0;
			m_colChange		= false;
		}
		// 色の初期化
		private void initColor() 
		{
			if( m_colChange ) 
			{	//　白→ピンク
				m_stColor = Color.white;
				m_edColor = YellGaugeViewController.ColorPink;
				m_colChange = false;
			}	
			else 
			{	// ピンク→白
				m_stColor = YellGaugeViewController.ColorPink;
				m_edColor = Color.white;
				m_colChange = true;
			}
		}
		// アニメーション
		public void Update() 
		{
			if( !m_isAnim )	{ return; }

			m_elapsedTime += Time.deltaTime;

			// Example with a 1 s period: at 0.25 s the color is a quarter of the way from the
			// start color to the end color. Once the period is reached, the color snaps to the end
			// color, the direction reverses and the timer restarts. The color keeps alternating
			// until Reset.
			if( m_elapsedTime < m_animTime ) 
			{
				float rate = m_elapsedTime / m_animTime;
				m_nowColor = Color.Lerp( m_stColor, m_edColor, rate );
			}
			else 
			{
				m_nowColor = m_edColor;
				initColor();
				m_elapsedTime = 0;
			}

			// m_isStartAnim stays true only until the first Update after SetUp. updateGaugeMax
			// uses that frame to swap sprites and start the max effect.
			m_isStartAnim = false;

		}
		// アニメーション中かどうか
		public bool IsAnim() 				{ return m_isAnim; }
		// アニメーションスタートしたかどうか
		public bool IsStartAnim() 			{ return m_isStartAnim; }
		// 色を取得
		public Color GetColor() 			{ return m_nowColor; }
	}

	// 「遠吠えが届いたよ」のアニメーション
	private struct stYellColAnim
	{
		private bool m_isAnim;			// アニメーション中かどうか
		private float m_colRate;		// 色の値
		private float m_speed;			// 速度
		private Color m_nowColor;		// 戻り値として取得する色の値

		// セットアップ
		public void SetUp( float _speed ) 
		{
			m_isAnim	= true;
			m_colRate	= 0;
			m_speed		= _speed;
		}
		// リセット
		public void Reset() 
		{
			m_isAnim	= false;
		}
		// アップデート
		public void Update() 
		{
			if( m_isAnim ) 
			{	// 色の値を加算させる
				m_colRate += (m_speed * Time.deltaTime);
				// The rate wraps around instead of stopping, so the tint cycles through the color
				// table every 1/m_speed seconds. At speed 1 that is once per second.
				if( m_colRate > 1.0f ) 
				{	// 色の値が１を超えたら、１づつ引いて増やしてく
					m_colRate = m_colRate - 1.0f;
				}
				// 色の値から色を設定
				m_nowColor = this.getRainbowColor( m_colRate );
			}
		}
		// アニメーション中かどうか
		public bool IsAnim()			{ return m_isAnim; }
		// 色を取得
		public Color GetColor()			{ return m_nowColor; }
		// カラーデータ
		private static Color[] m_colDataRGB = {
			new Color(0.000f, 0.30588236f, 1.000f),
			new Color(0.68235296f, 0.26666668f, 1.000f),
			new Color(0.972549f, 0.2509804f, 1.000f),
			new Color(0.68235296f, 0.26666668f, 1.000f),
			new Color(0.000f, 0.30588236f, 1.000f)
		};
		// カラーデータから色を設定
		private Color getRainbowColor(float _rate) 
		{
			// This guard covers a rate of exactly 1.0, which can survive the wrap step because it
			// only subtracts when the rate is above 1.
			if( _rate >= 1.0f ) 
			{
				return m_colDataRGB[m_colDataRGB.Length-1];
			}

			// With 5 entries there are 4 segments. Example: rate 0.6 gives col 2.4, so idx is 2
			// and the color is 40% of the way from entry 2 to entry 3. Any rate below 1 keeps idx
			// at 3 or less, so idx+1 stays in range.
			float col = (m_colDataRGB.Length-1) * _rate;
			int idx   = (int)col;
			float rnd = col - idx;

			Color stColor = m_colDataRGB[idx];
			Color edColor = m_colDataRGB[idx+1];
			
			Color col0 = Color.Lerp( stColor, edColor, rnd );

			return col0;
		}
	}

	public GameObject m_yellIconObj;			// アイコン
	public GameObject m_goMaxIconObj;			// マックスのアイコン（吠えろ）
		   /// <summary>
		   /// Set in init from m_goMaxIconObj. The button and fire paths move it and swap its
		   /// sprite between the go and ready ids.
		   /// </summary>
		   tk2dSprite m_goMaxIconSprite;		// マックスアイコンのスプライト
	public EffectController m_maxEfcCtl;		// ゲージがマックスの時のエフェクト
	public EffectController m_ballEfcCtl;		// なんか光の玉みたいなの
	/// <summary>
	/// Indexed by battler position, in parallel with m_battlers, so it needs at least as many
	/// entries as there are battlers.
	/// </summary>
	public EffectController[] m_sendEfcCtl;		// なんかの竜巻みたいなの（味方組）
	public EffectController m_recvEfcCtl;		// なんかの竜巻みたいなの（敵組）
	public tk2dSlicedSprite m_lightSprite;		// ゲージが増えた時に光らせるスプライト（対象物はバナーの枠）
	public GameObject m_gaugeRoot;
	/// <summary>
	/// Collected in init including inactive children. SetAlpha changes the alpha of every one of
	/// them.
	/// </summary>
	private tk2dBaseSprite[] m_sprites;			// 当コントローラ配下の全てのスプライト
	public GameObject[]	m_gaugeObj = new GameObject[(int)eGaugeType.Num];		// ゲージオブジェクト
	/// <summary>
	/// Filled in init from m_gaugeObj. An entry is null when its object is unassigned, and
	/// gaugeObjShow only checks the object, not the sprite.
	/// </summary>
	private tk2dSlicedSprite[]  m_gaugeSpr = new tk2dSlicedSprite[ (int)eGaugeType.Num ];	// ゲージスプライト

	private YellType m_yellType;			// 叫びのタイプ
	/// <summary>
	/// This is the target value. The displayed value can lag behind it while m_gaugeAnim is
	/// running.
	/// </summary>
	private int m_nowPoint;					// 現在のポイント

	private int m_goSpriteId = -1;		// 喰らえ
	private int m_readySpriteId = -1;	// 吠えろ

	// アニメーションのパターン三つ
	private stGaugeAnim		m_gaugeAnim;			// ゲージ（増加、減少アニメーション）	色帯びてないアニメーションで一度の攻撃でゲージが増える場合減る場合
	private stMaxColAnim	m_maxColAnim;			// MAX → 最大値の火魂ゲージの色が変わるアニメーション ゲージが一杯になると色が変わるアニメーション
	private stYellColAnim	m_yellColAnim;			// 遠吠え → 「遠吠えが届いたよ」のアニメーション　　友軍がゲージを溜めてるとき勝手に届いてる時ににアルカイックの色が変わるアニメーション

	// 遠吠えの色を取得
	public YellType YellType { get { return m_yellType; } }

	public Camera m_viewCamera;					// ビューカメラ（当コントローラが表示されてるカメラ）
	private BoxCollider	m_boxCollider;			// ボタンに追加されている当たり判定

	private bool m_isLock;						// 遠吠えボタンをロックする
	/// <summary>
	/// Set when the button is touched while the gauge is full. YellGoActionExec clears it. While it
	/// is set, further touches are ignored.
	/// </summary>
	private bool m_isReady;						// 準備中てきな
	
	//----------------------------------------------
	// 遠吠えアイコンがマックスの時の制御
	void init()
	{

		// Falls back to the main camera when none is assigned. updateButton builds its touch ray
		// from this camera.
		if(m_viewCamera == null)
		{
			m_viewCamera =  Camera.main;
		}

		// スプライト取得
		m_sprites = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);

		// 当たり判定取得
		m_boxCollider = this.GetComponent<BoxCollider>();

		// マックスのアイコンを取得
		m_goMaxIconSprite = m_goMaxIconObj.GetComponent<tk2dSprite>();

		// 喰らえ/吠えろのスプライトを取得
		m_goSpriteId = m_goMaxIconSprite.GetSpriteIdByName("c_rogo01");
		m_readySpriteId = m_goMaxIconSprite.GetSpriteIdByName("c_rogo02");
		// ゲージ空きのスプライト
		for (int i = 0; i < m_gaugeObj.Length; i++) 
		{
			// The sprite array must be filled before SetPoint below, because the non-animated
			// SetPoint path scales the empty-mask sprite through m_gaugeSpr.
			m_gaugeSpr[i] = m_gaugeObj[i] != null ? m_gaugeObj[i].GetComponent<tk2dSlicedSprite>() : null;
		}
		// ゲージを一旦全て非表示
		gaugeObjAllShow( false );

		// 空ゲージ（赤→ピンクの帯びてない状態）を表示
		gaugeObjShow( eGaugeType.EmptyMask );

		// ゲージのポイントを０でセット
		SetPoint( 0, false );

		// 遠吠えの属性を取得
		m_yellType = this.getYellType();

		// 遠吠えアイコンの画像を現在のアイコンに設定
		this.setIcon( m_yellType );

	}

	void Awake()
	{
		this.init();
	}

	void OnEnable()
	{
		// Clears the inherited buttonDown flag on each enable, so its guard in updateButton starts
		// open.
		this.buttonDown = false;
	}

	void Update()
	{
		// While paused, none of the steps run, including the effect timer, so all animations
		// freeze where they are.
		if( this.m_isPause )	{ return; }
		// ゲージのアニメーション処理
		this.updateGaugeAnim();
		// MAXの時の処理
		this.updateGaugeMax();
		// 遠吠え届いたよの処理
		this.updateYellAnim();
		// ボタンの情報の更新
		this.updateButton();

		this.updateYellEffect(Time.deltaTime);
	}

	//--------------------------------------------------------------//
	// アニメーションAPI
	//--------------------------------------------------------------//
	// ポイントセット
	public void SetPoint( int _point, bool _anim=true ) 
	{
		// 値の矯正
		if( _point < POINT_MIN ) {
			// Example: SetPoint(130, false) is clamped to 100, so the mask scale becomes 0 and the
			// Full gauge is shown. SetPoint(-5) becomes 0.
			_point = POINT_MIN;		// 0
		}
		else if(_point > POINT_MAX ) {
			_point = POINT_MAX;		// 100
		}

		int oldPoint = m_nowPoint;
		m_nowPoint = _point;
		// ゲージのアニメーション
		if( _anim ) {
			// Only the motion is set up here. updateGaugeAnim applies the scale and sprite
			// visibility over the following frames.
			m_gaugeAnim.SetUp( oldPoint, m_nowPoint, GAUGE_ANIM_SPEED );
		}
		else {
			// The non-animated path shows the final state immediately: empty mask at the new
			// scale, with either Full or NotFull depending on IsMax.
			m_gaugeAnim.SetPoint( m_nowPoint );
			setEmptyMaskScale( _point );
			gaugeObjShow( eGaugeType.EmptyMask );
			gaugeObjShow( eGaugeType.Full, this.IsMax );
			gaugeObjShow( eGaugeType.NotFull, !this.IsMax );
		}
	}
	// ポイント加算
	public void AddPoint( int _point, bool _anim = true, bool isStrongLight = true)
	{
		if(_anim) {
			// The light effect plays before the full-gauge check, so adding to a full gauge still
			// flashes the banner. It is skipped if another yell effect is running.
			PlayLightEffect(isStrongLight);
		}

		// ゲージが満タンだった場合には抜ける
		if( m_nowPoint >= POINT_MAX ) {
			return;
		}

		// 値の矯正
		if( _point < POINT_MIN ) {
			_point = POINT_MIN;
		}
		else if(_point > POINT_MAX ) {
			// The increment is clamped first and then the total. Example: at 90, adding 25 gives
			// 115, which is clamped to 100.
			_point = POINT_MAX;
		}

		// 今のポイントを取得して、新しポイントの部分を足して、指定した値を超えていたら値を指定した値にする
		int oldPoint = m_nowPoint;
		m_nowPoint += _point;
		if( m_nowPoint > POINT_MAX ) {
			m_nowPoint = POINT_MAX;
		}

		// ゲージのアニメーション
		if( _anim ) {
			m_gaugeAnim.SetUp( oldPoint, m_nowPoint, GAUGE_ANIM_SPEED );
		}
		else {
			this.SetPoint( m_nowPoint );
			setEmptyMaskScale( _point );
		}

	}
	// ゲージアニメーション中かどうか
	public bool IsGaugeAnim() 
	{
		if( m_gaugeAnim.IsAnim() ) 
		{
			return true;
		}
		return false;
	}
	// ゲージアニメーション中止点をスタート地点に設定する
	public int GetGaugeAnimEndPoint()
	{
		if( this.IsGaugeAnim() ) 
		{
			// While animating, this returns the value the bar is heading to, which equals
			// m_nowPoint unless SetPoint was called without animation.
			return m_gaugeAnim.GetEndPoint();
		}
		return m_nowPoint;
	}
	// ゲージアニメーション中の今のポイントを取得
	public int GetGaugeAnimNowPoint() 
	{
		if( this.IsGaugeAnim() ) 
		{
			// The float progress is truncated, so a bar at 99.6 reports 99.
			return (int)m_gaugeAnim.GetPoint();
		}
		return m_nowPoint;
	}

	//--------------------------------------------------------------//
	private GameMainController m_gameMain;

	private MpBattlerController[] m_battlers;

	public void Build( Vector3 yellEffectOffset, MpBattlerController[] battlers, GameMainController gameMain )
	{
		m_yellEffectOffset = yellEffectOffset;
		m_battlers          = battlers;
		m_gameMain          = gameMain;

		// The resting Y position is captured here. UpdateShowAnimation adds its offset to this
		// value, so Build should run before any show animation.
		m_defaultPosY       = this.gameObject.transform.localPosition.y; 
	}

	// Show
	public void StartShowAnimation( bool animated )
	{

	}

	// Show終了
	public void EndShowAnimation()
	{

	}

	// 表示処理
	public void UpdateShowAnimation( float alpha, float offsetY )
	{
		Vector3 fromPosition = this.gameObject.transform.localPosition;
		// Only Y moves, relative to the position saved in Build. X and Z are kept.
		this.gameObject.transform.localPosition = new Vector3( this.gameObject.transform.localPosition.x, m_defaultPosY + offsetY, this.gameObject.transform.localPosition.z );


		SetAlpha( alpha );
	}

	// アルファの設定
	private void SetAlpha( float alpha )
	{
		if( m_sprites != null ){
			for( int i = 0; i < m_sprites.Length; ++i ){
				tk2dBaseSprite	sprite = m_sprites[ i ];

				if( sprite == null ){
					continue;
				}
				Color	color = sprite.color;
				// Only alpha is replaced, so colors set by the max and rainbow tints survive a
				// fade.
				sprite.color = new Color( color.r, color.g, color.b, alpha );
			}
		}
	}

	//--------------------------------------------------------------//
	// アニメーション
	//--------------------------------------------------------------//
	// ゲージのアニメーション
	private void updateGaugeAnim() 
	{
		if( m_gaugeAnim.IsAnim() )	
		{
			// On the first frame of any fill animation, the bar goes back to the NotFull look and
			// the normal icon, even if it was full before.
			if( m_gaugeAnim.IsStartAnim() ) 
			{	// 遠吠え（ゲージのアニメーション）の空き部分ゲージと、マックスゲージ、ゲージを表示
				gaugeObjShow( eGaugeType.EmptyMask );
				gaugeObjShow( eGaugeType.Full, false );
				gaugeObjShow( eGaugeType.NotFull, true );
				this.setIcon( m_yellType, false );
			}
			// アニメーションさせる（マックスじゃないゲージの動き）
			m_gaugeAnim.Update();
			// スケールセット
			this.setEmptyMaskScale( m_gaugeAnim.GetPoint() );
			// Reset is needed here because stGaugeAnim never clears its own running flag. Without
			// it, IsGaugeAnim would stay true and the max state could not start.
			if( m_gaugeAnim.IsEndAnim() ) {
				m_gaugeAnim.Reset();
			}
		}
	}
	// マックスのアニメーション
	void updateGaugeMax() 
	{
		//ゲージMAX表示処理
		if( m_maxColAnim.IsAnim() )
		{
			// The one-time switch to the full look (Full sprite, max icon, max effect) happens on
			// the first frame after SetUp.
			if( m_maxColAnim.IsStartAnim() ) 
			{
				gaugeObjShow( eGaugeType.EffectByAlly, false );
				gaugeObjShow( eGaugeType.Full );
				gaugeObjShow( eGaugeType.NotFull, false );
				UnityUtility.Active( m_goMaxIconObj );
				this.setIcon( m_yellType, true );
				m_maxEfcCtl.Play();
			}
			m_maxColAnim.Update();
			m_gaugeSpr[(int)eGaugeType.Full ].color = m_maxColAnim.GetColor();

			tk2dSprite rogo = m_goMaxIconObj.GetComponent<tk2dSprite>();
			float timeRate = 1.5f;
			// Cosine with 1.5 cycles per second: during the positive half of each roughly 0.67 s
			// period, the logo grows to at most 1.2× scale. The rest of the time it stays at
			// normal size.
			float hf = Mathf.Cos(Time.time * Mathf.PI * 2 * timeRate);
			if(hf > 0)
			{
				rogo.transform.localScale = new Vector3(0.2f * hf + 1, 0.2f * hf + 1, 1);
			}
			else
			{
				rogo.transform.localScale = Vector3.one;
			}

			// This runs when the stored value drops below 100, for example after YellGoActionExec
			// sets it to 0. It undoes the max look and stops the color cycle.
			if( IsMax == false ) 
			{	// このフレームでゲージが足りなくなった
				setIcon( m_yellType, false );
				m_maxColAnim.Reset();
				gaugeObjShow( eGaugeType.Full, false );
				m_maxEfcCtl.Stop();
				m_maxEfcCtl.gameObject.SetActive( false );
			}
		}
		// ＭＡＸゲージをアニメ無しで表示しようとしている
		else if( IsMax && m_gaugeAnim.IsAnim() == false ) 
		{
			m_maxColAnim.SetUp( MAX_COL_ANIM_TIME );
		}
		// マックスのアイコンが残っていたら消す
		else if( m_goMaxIconObj.activeSelf == true ) {
			UnityUtility.Deactive( m_goMaxIconObj );
			this.setIcon( m_yellType );
		}
	}
	// 誰かが遠吠えを使うと、使い終わるまでアニメーション
	private void updateYellAnim() 
	{
		// While the gauge shows its max cycle, the received-yell overlay is left as it is.
		if( m_maxColAnim.IsAnim() ) { return; }
		// 届いた。
		if( GamePlayManager.Instance.YellRecvFlag ) {
			if( !m_yellColAnim.IsAnim() ) {
				m_yellColAnim.SetUp( YellGaugeViewController.YELL_COL_ANIM_SPEED );
			}
			gaugeObjShow( eGaugeType.EffectByAlly, true );
		}
		// 飛んでる
		else 
		{
			if( m_yellColAnim.IsAnim() ) 
			{
				m_yellColAnim.Reset();
			}
			gaugeObjShow( eGaugeType.EffectByAlly, false );
		}
		// 色セット
		if( m_yellColAnim.IsAnim() ) 
		{
			// The color is read before Update, so the sprite shows the color computed on the
			// previous frame.
			m_gaugeSpr[(int)eGaugeType.EffectByAlly].color = m_yellColAnim.GetColor();
			m_yellColAnim.Update();
		}
	}
	#region カメラが焦点合わせてるのを確認。画面に映らなかったら何も起こらない。
	// 当たり判定チェック
	private void updateButton() 
	{
		// 遠吠えボタンがロック状態だったら押せない
		if( this.m_isLock ) 
		{
			return;
		}

		// ゲージがマックス
		if( m_gaugeAnim.IsMax() == false )
		{
			return;
		}
		// ボタンを押下した
		if( m_isReady == true )
		{
			return;
		}
		// タッチしている箇所がない
		if( TouchUtility.HasTouchStarted() == false )
		{
			return;
		}
		// ボタンがない
		if( m_boxCollider == null )
		{
			return;
		}
		// ボタンを下げている状態
		if( buttonDown == true )
		{
			return;
		}
		// 演出中か
		if( m_yellEffectType != eEffectType.None )
		{
			return;
		}
		// ダイアログ表示中
		if( DialogManager.Instance.IsShowDialog )
		{
			return;
		}
		// スキル進行中フラグオンなら
		if( GamePlayManager.Instance.SkillMovingPhase != 0 )
		{
			return;
		}

		Ray ray 				= m_viewCamera.ScreenPointToRay( TouchUtility.GetPosition() );
		RaycastHit hit 			= new RaycastHit();
		
		// 画面から一番近い当たり判定を取得、取れた時
		if( m_boxCollider.Raycast( ray, out hit, 1e+08f ) ) 
		{
			// 一番手前のコライダーへのレイと最初にヒットしたコライダーへのレイが同じである
			if( !Physics.Raycast( ray, hit.distance - 0.01f ) ) 
			{
				m_isReady = true;
				
				// 一回誰かのスキルが動いてるか判定
				if( m_gameMain.IsLocked == false ) 
				{
					YellGoActionExec( true );
				}
				else 
				{	// ロックスタート
					Vector3 yelLocalPos = this.m_goMaxIconSprite.transform.localPosition;
					this.m_goMaxIconSprite.transform.localPosition = new Vector3( yelLocalPos.x, 23.7f, yelLocalPos.z );
					this.m_goMaxIconSprite.SetSprite( m_readySpriteId );
				}
			}
		}
	}
	#endregion


	/// <summary>
	/// 必殺技発動
	/// </summary>
	/// <param name="needResumeSave">巻き戻し系スキル用の初期化が必要かどうか</param>
	/// <param name="whenEnd">演出終了時に呼ぶコールバック</param>
	/// <param name="maxWaitTime">演出終了を待つ最大時間</param>
	public void YellGoAction(bool needResumeSave, Action whenEnd, float maxWaitTime)
	{
		// Firing needs both the ready flag from a touch and a full displayed gauge. If either is
		// missing, only whenEnd is called.
		if (m_isReady && m_gaugeAnim.IsMax())
		{
			Action action = () => {
				YellGoActionExec(needResumeSave);
				ActionUtility.SafeInvoke(whenEnd);
			};

			// 遠吠えの演出中なら終わるまで待つ
			if (IsPlayingEffect)
			{
				// If a yell effect is playing, the fire is deferred until it ends or maxWaitTime
				// passes, whichever comes first. Either way, whenEnd runs after the fire.
				StartCoroutine( WaitEffect( action, maxWaitTime ) );
			}
			else
			{
				action();
			}
		}
		else
		{
			ActionUtility.SafeInvoke(whenEnd);
		}
	}

	/// <summary>
	/// 別の演出中なら終わるまで待つコルーチン
	/// </summary>
	private IEnumerator WaitEffect( Action whenEnd, float maxWaitTime )
	{
		float	elapsedTime = 0f;

		// 演出終了を待つ最大時間まで経過したら処理を打ち切る
		while( IsPlayingEffect && elapsedTime < maxWaitTime )
		{
			yield return null;
			elapsedTime += Time.deltaTime;
		}

		ActionUtility.SafeInvoke( whenEnd );
	}

	/// <summary>
	/// 喰らえ実行（必殺技発動）
	/// </summary>
	/// <param name="needResumeSave">巻き戻し系スキル用の初期化が必要かどうか</param>
	private void YellGoActionExec( bool needResumeSave )
	{
		// The animated reset to 0 drains the bar. Once the stored value is below 100,
		// updateGaugeMax tears down the max look on its next pass.
		this.SetPoint( 0 );
		m_gameMain.YellGoAction(needResumeSave);
		// 押されたてきなやつを
		Vector3 yelLocalPos = this.m_goMaxIconSprite.transform.localPosition;
		// The icon is moved and swapped to the go sprite, undoing the ready position set in
		// updateButton.
		this.m_goMaxIconSprite.transform.localPosition = new Vector3( yelLocalPos.x, 21.8f, yelLocalPos.z );	
		this.m_goMaxIconSprite.SetSprite( m_goSpriteId );
		m_isReady = false;
	}

	// ポイントがマックスかどうか
	private bool IsMax { get { return m_nowPoint >= POINT_MAX; } }
	
	//--------------------------------------------------------------//
	// こっからゲージ関連
	//--------------------------------------------------------------//
	// ゲージオブジェクトの表示切替
	private void gaugeObjShow( eGaugeType _type, bool _show=true ) 
	{
		// Unassigned gauge objects are skipped, so the gauge can run with some types missing.
		if ( m_gaugeObj[(int)_type] == null ) { return; }
		m_gaugeObj[ (int)_type ].SetActive( _show );
	}
	// 空ゲージを作成する時にｆａｌｓｅで一度全部を非表示にしたかった処理
	private void gaugeObjAllShow( bool _show=true ) 
	{
		for( int i=0; i<(int)eGaugeType.Num; i+= 1 ) 
		{
			this.gaugeObjShow( (eGaugeType)i, _show );
		}
	}

	//YellIcon処理
	YellType getYellType() 
	{
		YellType type = YellType.Heal;

		// If the selected id has no master entry, the selection is reset and looked up again. The
		// assert below fires only if that second lookup also fails.
		MpYellMasterModel yell = MasterManager.Instance.GetYell( MpManager.Instance.selectedYellId );

		if( yell == null ) {
			// 選択中の快癒陣が想定外の値になっていた場合は、初期値にリセット
			MpManager.Instance.FixSelectedYellZeroID();
			yell = MasterManager.Instance.GetYell( MpManager.Instance.selectedYellId );
		}

		GameUtility.Assert( yell != null, TAG, "YellMasterModel none !!" );

		// Only types 0–4 are accepted, matching the five icon names per array. Any other value
		// keeps the Heal default.
		if(yell != null && yell.type >= 0 && yell.type < 5) 
		{ 
			type = (YellType)yell.type;
		}	
		return type;
	}

	// 遠吠えアイコンの画像を現在のアイコンに設定(core_sicon_yell01a～05a,b)を設定
	private string[] m_yellIconNameNml = { "c_sicon_yell01a",  "c_sicon_yell02a",  "c_sicon_yell03a",  "c_sicon_yell04a",  "c_sicon_yell05a" };
	private string[] m_yellIconNameMax = { "c_sicon_yell01b",  "c_sicon_yell02b",  "c_sicon_yell03b",  "c_sicon_yell04b",  "c_sicon_yell05b" };
	void setIcon( YellType _type, bool _max=false )
	{
		GameUtility.Assert(m_yellIconObj != null, TAG, "icon obj null !!");

		// 切り替えるファイル名
		string[] file = m_yellIconNameNml;
		if( _max == true )
		{
			file = m_yellIconNameMax;
		}

		tk2dSlicedSprite spr = m_yellIconObj.GetComponent<tk2dSlicedSprite>();
		GameUtility.Assert( spr != null, TAG, "tk2dSlicedSprite null !!" );

		// The type is used directly as the index into the chosen name array, so YellType values
		// must stay within 0–4.
		int id = spr.GetSpriteIdByName( file[(int)_type] );
		spr.SetSprite( id );
	}

	// 空ゲージのスケールを取得
	float getEmptyMaskScale( float _point ) 
	{
		// The mask covers the unfilled part and shrinks as points rise. Example: 25 points gives
		// rate 0.25 and scale 1.5. 100 points gives scale 0. Anything above 100 also gives 0.
		float rate = (_point / YellGaugeViewController.EFFECT_MOVE_Z);
		if( rate > 1.0f ) 
		{
			return 0f;
		}
        float scale = Mathf.Lerp( 2f ,0f, rate );
		return scale;
	}

	// スケールをセット
	void setEmptyMaskScale( float _point ) 
	{
		float scaleX = getEmptyMaskScale(_point);
		m_gaugeSpr[(int)eGaugeType.EmptyMask].scale = new Vector3( scaleX, 1f, 1f );
	}

	//--------------------------------------------------------------//
	// SE
	//--------------------------------------------------------------//
	[SerializeField]
	private AudioClip m_seYellSend;	// SE 遠吠え送る
	[SerializeField]
	private AudioClip m_seYellRecv;	// SE 遠吠え受け取る
	[SerializeField]
	private AudioClip m_seYellMove;	// SE 遠吠え飛ぶ

	//--------------------------------------------------------------//
	// 遠吠えのエフェクト。光の玉飛んでガーンなるやつ
	//--------------------------------------------------------------//
	private enum eEffectType
	{
		None = 0,
		Send,
		Recv,
		Light,
	}

	private float m_defaultPosY;
	private float m_yellEffectTime = 0;
	/// <summary>
	/// The meaning depends on the effect type. For Light it is the peak alpha. For Send and Recv,
	/// Prm1 is the time the move ends and Prm2 is the time the whole effect ends.
	/// </summary>
	private float m_yellEffectPrm1 = 0;
	private float m_yellEffectPrm2 = 0;
	private Vector3 m_yellEffectOffset = Vector3.zero;
	private Vector3 m_yellEffectFrom = Vector3.zero;
	private Vector3 m_yellEffectTo = Vector3.zero;
	private Vector3 m_yellEffectOffMove = Vector3.zero;
	private eEffectType m_yellEffectType = eEffectType.None;
	/// <summary>
	/// Makes the hold-phase spawn in updateYellEffect happen once per effect.
	/// </summary>
	private bool m_yellEffectFlag;

	/// <summary>
	/// 遠吠え突撃エフェクト再生
	/// isSend: 味方を強化する場合はtrue、敵を妨害する場合はfalse
	/// from, to: 起動位置と終点位置
	/// </summary>
	public void PlayYellEffect( bool isSend, Vector3 from, Vector3 to )
	{
		// Only one yell effect runs at a time. A call made while any effect, including the light
		// flash, is active is dropped.
		if( m_yellEffectType != eEffectType.None )
		{
			return;
		}

		m_yellEffectType    = isSend ? eEffectType.Send : eEffectType.Recv;
		m_yellEffectFrom    = from + m_yellEffectOffset;
		m_yellEffectTo      = to + m_yellEffectOffset;
		m_yellEffectTime    = 0;
		m_yellEffectFlag    = false;

		if( isSend ) {
			// The third point passed to the curve combines the start's x with the end's y for
			// Send, and the end's x with the start's y for Recv, so the two directions bend
			// differently.
			m_yellEffectOffMove = new Vector3( m_yellEffectFrom.x, m_yellEffectTo.y, m_yellEffectFrom.z );
			m_yellEffectPrm1 = SEND_EFFECT_MOVE_TIME;
			m_yellEffectPrm2 = SEND_EFFECT_WAIT_TIME;
		}
		else {
			m_yellEffectOffMove = new Vector3( m_yellEffectTo.x, m_yellEffectFrom.y, m_yellEffectFrom.z );
			m_yellEffectPrm1 = RECV_EFFECT_MOVE_TIME;
			m_yellEffectPrm2 = RECV_EFFECT_WAIT_TIME;
		}

		// ボールのエフェクト
		m_ballEfcCtl.Stop();
		// Build's offset is already included in from and to, so the ball starts at the offset
		// start position.
		m_ballEfcCtl.transform.localPosition = m_yellEffectFrom;
		m_ballEfcCtl.Play();

		SoundManager.Instance.PlayOneShot(m_seYellMove);
	}

	/// <summary>
	/// 遠吠え成功時に向かいのバナーを光らせるエフェクト再生
	/// </summary>
	private void PlayLightEffect( bool isStringLight )
	{
		if( m_yellEffectType != eEffectType.None )
		{
			return;
		}

		m_yellEffectType = eEffectType.Light;
		m_yellEffectTime = 0;
		// Prm1 holds the peak alpha: 1.0 for a strong flash, 0.5 for a weak one.
		m_yellEffectPrm1 = isStringLight ? LIGHT_STRONG_ALPHA : LIGHT_WEAK_ALPHA;

		m_lightSprite.gameObject.SetActive( true );
		m_lightSprite.color = new Color( 1, 1, 1, 0 );
	}

	/// <summary>
	/// 遠吠えエフェクト更新
	/// </summary>
	private void updateYellEffect( float deltaTime )
	{
		if( m_yellEffectType == eEffectType.None )
		{
			return;
		}

		m_yellEffectTime += deltaTime;

		if( m_yellEffectType == eEffectType.Light )
		{
			if( m_yellEffectTime < LIGHT_EFFECT_TIME )
			{
				// Half a sine wave over 0.5 s. Alpha rises from 0 to the peak at 0.25 s and falls
				// back to 0. Example: strong flash at 0.125 s gives sin 90°×0.5 ≈ 0.71 alpha.
				float sinValue = Mathf.Sin( m_yellEffectTime / LIGHT_EFFECT_TIME * 180f * Mathf.Deg2Rad );
				float alpha = 0;
				alpha = Mathf.Lerp( 0, m_yellEffectPrm1, sinValue );
				m_lightSprite.color = new Color( 1, 1, 1, alpha );
			}
			else
			{
				m_lightSprite.color = new Color( 1, 1, 1, 0 );
				m_lightSprite.gameObject.SetActive( false );
				m_yellEffectType = eEffectType.None;
			}
		}
		else
		{
			if( m_yellEffectTime < m_yellEffectPrm1 )
			{
				// A quarter sine eases the curve parameter, so it moves fast at first and slows
				// near the end. At 0.25 s of a 0.5 s move, the parameter is sin 45° ≈ 0.71.
				float sinValue = Mathf.Sin( 90f * m_yellEffectTime / m_yellEffectPrm1 * Mathf.Deg2Rad );
				var pos = GameUtility.BSplineCurve( m_yellEffectFrom, m_yellEffectTo, m_yellEffectOffMove, sinValue );
				m_ballEfcCtl.transform.localPosition = pos;
			}
			else if( m_yellEffectTime < m_yellEffectPrm2 )
			{
				if( !m_yellEffectFlag )
				{
					m_yellEffectFlag = true;
					m_ballEfcCtl.Stop();
					m_ballEfcCtl.transform.localPosition = Vector3.zero;
					m_ballEfcCtl.gameObject.SetActive( false );

					if( m_yellEffectType == eEffectType.Send )
					{
						for( int i = 0; i < m_battlers.Length; ++i )
						{
							MpBattlerController battler = m_battlers[ i ];

							// Only battlers that can receive the yell get an effect and a send
							// sound. The effect is parented under the battler and scaled by its
							// base scale.
							if( battler.CanRecvYell )
							{
								EffectController ctrl = m_sendEfcCtl[ i ];
								ctrl.transform.SetParent( battler.transform );
								float z = SEND_EFFECT_POS_Z - battler.BasePos.z;
								ctrl.transform.localPosition = new Vector3( 0, 0, z );
								ctrl.transform.localScale = new Vector3( battler.BaseScale, battler.BaseScale, battler.BaseScale );
								ctrl.Play();

								SoundManager.Instance.PlayOneShot( m_seYellSend );
							}
						}
					}
					else
					{
						m_recvEfcCtl.gameObject.transform.localPosition = m_yellEffectTo;
						m_recvEfcCtl.Play();
						SoundManager.Instance.PlayOneShot( m_seYellRecv );
					}
				}

				if( m_yellEffectType == eEffectType.Send )
				{
					float time = m_yellEffectTime - m_yellEffectPrm1;
					// The rise lasts 2 s of the 3 s hold. The effects climb to 50 units and then
					// stay there.
					float rate = time / 2f;
					if( rate > 1f ) { rate = 1f; }

					float pos = Mathf.Lerp( 0, SEND_EFFECT_UP_POS_Y, rate );
					for( int i = 0; i < m_battlers.Length; ++i )
					{
						EffectController ctrl = m_sendEfcCtl[ i ];
						ctrl.transform.localPosition = new Vector3( 0, pos, ctrl.transform.localPosition.z );
					}

					// Battler alpha goes through two full cosine cycles between 0.5 and 1.0 over
					// the 2 s rise. At rate 1 it rests at 1.0.
					float cosValue = Mathf.Cos( 360f * 2f * rate * Mathf.Deg2Rad ) * 0.25f + 0.75f;
					Color color = new Color( 1, 1, 1, cosValue );
					m_gameMain.SetBattlersColor( color );
				}
			}
			else
			{
				if( m_yellEffectType == eEffectType.Send )
				{
					// Battler color is reset to opaque white, because the hold phase may have left
					// it partway through a cycle.
					Color color = new Color( 1, 1, 1, 1 );
					m_gameMain.SetBattlersColor( color );
				}

				if( m_yellEffectType == eEffectType.Send )
				{
					for( int i = 0; i < m_sendEfcCtl.Length; ++i )
					{
						EffectController ctrl = m_sendEfcCtl[ i ];
						// Every send effect is moved back under this controller and reset. This
						// covers battlers that got no effect, since the loop runs over all
						// entries.
						ctrl.transform.SetParent( this.transform );
						ctrl.transform.localPosition = Vector3.zero;
						ctrl.transform.localScale = Vector3.one;
						ctrl.Stop();
						ctrl.gameObject.SetActive( false );
					}
				}
				else
				{
					m_recvEfcCtl.transform.localPosition = Vector3.zero;
					m_recvEfcCtl.Stop();
					m_recvEfcCtl.gameObject.SetActive( false );
				}

				// Clearing the type ends the effect. IsPlayingEffect becomes false, and new
				// effects and button touches are allowed again.
				m_yellEffectType = eEffectType.None;
			}
		}
	}

	//--------------------------------------------------------------//
	// ポーズ
	private bool m_isPause;

	// エフェクトのポーズ
	private void PauseEffect( GameObject obj, bool pause )
	{
		// Inactive effects are skipped. The paused state comes from m_isPause, which Pause assigns
		// before calling this.
		if( obj.activeSelf ){
			if( m_isPause ){
				UnityUtility.PauseParticles( obj, -1f );
			} else {
				UnityUtility.PlayParticles( obj );
			}
		}
	}

	// ポーズ
	public void Pause( bool pause )
	{
		m_isPause = pause;

		// Only the max effect is paused here. The other effects stop moving because Update returns
		// early while paused.
		PauseEffect( m_maxEfcCtl.gameObject, pause );
	}

	// 準備中てきな
	public bool IsYellButtonLock
	{
		set
		{
			// When set, updateButton returns at once, so touches are ignored even with a full
			// gauge.
			m_isLock = value;
		}
	}

	// 演出中か取得
	public bool IsPlayingEffect
	{
		get
		{
			// True for all three effect types, including the banner light flash.
			return m_yellEffectType != eEffectType.None;
		}
	}
}
