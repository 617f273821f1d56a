//==============================
//〜スキル〜こころ蓮玉射
//------------------------------
// 凶星：陰陽師[102432](Lv:75)
//==============================
using UnityEngine;

/// <summary>
/// Plays a skill effect as a frame-driven state machine. SetupEffect loads the effect asset, its
/// sounds and three effect controllers. AddTarget records the defender and schedules Start. Update
/// then walks Start, SunUp, SunWait, SunDownStart, SunDown, SunHit and End, each with optional init
/// and exec handlers. The End state calls StopEffect, which returns the asset to UnitFactory and
/// puts every state back to None.
/// </summary>
public class SkillCo010e : MonoBehaviour {
	/// <summary>
	/// Only used by cState.Frame to turn seconds into frames; 0.5 s in a state reads as 15 frames.
	/// </summary>
	const float FPS = 30.0f;

	public GameObject			m_spritePfb;	// スプライトプレハブ

	//================================
	// 基本管理用ステータス系
	private int					m_assetId;		// スキルエフェクトアセットID

	/// <summary>
	/// Instance obtained from UnitFactory by asset id; the three effect controllers are its
	/// children, and dispose hands it back through DestroySkillObject.
	/// </summary>
	private GameObject			m_skillObj;		// 本体

	//================================
	// 攻撃キャラクター
	private UnitController		m_unit;

	/// <summary>
	/// Defender recorded by AddTarget; its cell picks where the sun lands, and its size shifts the
	/// landing point and enlarges the explosion.
	/// </summary>
	private UnitController		m_tgtUnit;

	//================================
	// フィールド
	private FieldRootController	m_fieldRoot;

	//================================
	// ユニットルート
	private UnitRootController	m_unitRoot;

	/// <summary>
	/// Serves both as the shake power at SunWait and as the peak sun scale multiplier (1.6 times
	/// m_scale.x), reached in SunDownStart and eased away in SunDown.
	/// </summary>
	const float	m_shakePower = 1.6f;

	const float m_skillZOffSet = -150;

	//================================
	// 内部パラメータ
	const float		m_efcDelayTime = 0.0f;		// エフェクト開始までのディレイ時間

	/// <summary>
	/// Seconds, compared with the SunUp state timer; also reused in stateFunc_InitSunHit as the
	/// extra explosion scale for large targets.
	/// </summary>
	const float		m_sunUpTime = 0.4f;			// 太陽の準備〜上に上がり待機位置まで上がる時間

	/// <summary>
	/// Seconds the sun takes to ease from its wait position onto the target in SunDown.
	/// </summary>
	const float		m_sunDownTime = 0.3f;		// 太陽の待機位置〜敵に向かって落ちていく時間

	/// <summary>
	/// Values index m_state, so Num is the array length; None (-1) means idle and is kept out of
	/// indexing.
	/// </summary>
	enum eState
	{
		None = -1,
		Start,				// 開始
		SunUp,				// 太陽上
		SunWait,			// 太陽待機
		SunDownStart,		// 太陽ダウン開始
		SunDown,			// 太陽ダウン
		SunHit,				// 太陽ヒット
		End,				// 終了
		Num,
	}

	private eState	m_ePreState = eState.None;
	private eState	m_eNowState = eState.None;
	/// <summary>
	/// changeState only writes m_eNxtState; Update applies it at the start of the next frame, so a
	/// switch never interrupts the handler that requested it.
	/// </summary>
	private eState	m_eNxtState = eState.None;

	/// <summary>
	/// Set to 4/F_COL on every axis in SetupEffect: a 4-column field gives 1 and a 5-column field
	/// gives 0.8; effect scales are multiples of it.
	/// </summary>
	private Vector3	m_scale = Vector3.zero;

	//================================
	// 浮遊回数
	int			m_FloatingCnt;

	//================================
	float		m_swingAng;

	//================================
	// 移動系
	float		m_oneMasDist = 0.0f;			// 1マスのワールドで換算した距離

	//================================
	// ヒット開始可能フラグ
	private bool	m_isStartHit;

	private Vector3	m_sunInitPos = Vector3.zero;
	/// <summary>
	/// Reached at the end of SunUp; overwritten in InitSunDown with the sun's last bobbing
	/// position, so the descent starts where the float left off.
	/// </summary>
	private Vector3 m_sunWaitPos = Vector3.zero;	// 待機位置

	private Vector3 m_sunTgtPos = Vector3.zero;
	//================================
	// エフェクトコントローラ
	private EffectController m_efcSun;
	private EffectController m_efcHadou;
	private EffectController m_efcExp;


	const float m_efcSunOffZ = -302.0f;
	const float m_efcHadoOffZ = -800.0f;

	//================================
	// 攻撃ヒット用SE
	private AudioClip m_seSunUp;
	private AudioClip m_seSunWait;
	private AudioClip m_seSunHit;

	//================================
	// 状態遷移関数ポインタ
	//--------------------------------
	private delegate void stateFunc( cState _st );

	//================================
	// 各状態のステート
	class cState
	{
		public stateFunc	m_init;			//!< 初期化処理
		public stateFunc	m_exec;			//!< 実行処理

		/// <summary>
		/// Seconds since the state was entered: zeroed on entry, then increased after exec, so the
		/// first exec call sees 0.
		/// </summary>
		public float		m_animTimer;	//!< 状態カウンタ

		/// コンストラクタ
		public cState( stateFunc _init, stateFunc _exe ) {
			m_init = _init;
			m_exec = _exe;

			m_animTimer = 0.0f;
		}
		/// フレーム値を得る
		public float Frame { get { return m_animTimer * SkillCo010e.FPS; } }
	};

	/// <summary>
	/// Filled in Start with one cState per eState from Start to End; None has no slot.
	/// </summary>
	cState[]	m_state = new cState[(int)eState.Num];

	//================================
	// 状態遷移設定
	void changeState( eState _state ) { m_eNxtState = _state; }

	//================================
	// 準備
	void Start () {
		//--------------------------------
		// 状態初期化
		m_state[(int)eState.Start]			= new cState( null, stateFunc_ExecStart );			// 開始
		m_state[(int)eState.SunUp]			= new cState( stateFunc_InitSunUp,			stateFunc_ExecSunUp );				// 太陽上昇
		m_state[(int)eState.SunWait]		= new cState( stateFunc_InitSunWait,		stateFunc_ExecSunWait );			// 太陽待機
		m_state[(int)eState.SunDownStart]	= new cState( stateFunc_InitSunDownStart,	stateFunc_ExecSunDownStart );		// 太陽ダウン開始
		m_state[(int)eState.SunDown]		= new cState( stateFunc_InitSunDown,		stateFunc_ExecSunDown );			// 太陽ダウン
		m_state[(int)eState.SunHit]			= new cState( stateFunc_InitSunHit,			stateFunc_ExecSunHit );				// 太陽ヒット
		m_state[(int)eState.End]			= new cState( stateFunc_InitEnd,			stateFunc_ExecEnd );				// 終了
	}

	//================================
	// 毎フレーム
	void Update () {
		//--------------------------------
		// 状態遷移
		if( m_eNxtState != eState.None && m_eNxtState != m_eNowState ) {
			m_ePreState = m_eNowState;

			m_eNowState = m_eNxtState;
			m_state[(int)m_eNowState].m_animTimer = 0f;

			if( m_state[(int)m_eNowState].m_init != null )
				m_state[(int)m_eNowState].m_init( m_state[(int)m_eNowState] );
		}

		//--------------------------------
		// ステータス実行
		if( m_eNowState != eState.None ) {

			if( m_state[(int)m_eNowState].m_exec != null )
				m_state[(int)m_eNowState].m_exec( m_state[(int)m_eNowState] );

			// An exec handler may call StopEffect, which resets the state to None; this range
			// check keeps the timer update from indexing -1 in that frame.
			if( m_eNowState >= 0 && m_eNowState < eState.Num ) {
				m_state[(int)m_eNowState].m_animTimer += Time.deltaTime;
			}
		}
	}

	//================================
	// エフェクトのセットアップ
	public void SetupEffect( FieldRootController _fieldRoot, UnitRootController _unitRoot,
		int _assetId, UnitController _atkUnit ) {
		gameObject.SetActive(true);

		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, m_skillZOffSet);

		// スケール
		m_scale = Vector3.one * (4.0f/GamePlayManager.F_COL);

		// 初期化処理
		StopEffect();

		// 外部から渡されてくる変数が変わっている可能性があるため、初期化以外で実装
		m_unit 				= _atkUnit;

		m_assetId			= _assetId;

		m_fieldRoot = _fieldRoot;
		m_unitRoot = _unitRoot;

		// World distance between two neighbouring default cells, used as the cell unit for the
		// wait height and the large-target offsets.
		m_oneMasDist = Mathf.Abs(Vector3.Distance((Vector3)m_fieldRoot.FiledDefaultPos[0, 0], (Vector3)m_fieldRoot.FiledDefaultPos[1, 0]));
		//================================
		// エフェクトで使用するアセットデータを取得する
		if(m_skillObj == null) {
			// dispose above has released any earlier object, so a fresh instance is fetched for
			// this asset id.
			m_skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(m_assetId);
		}
		//================================
		// セットしていると記載があったので念のためもう一回セット
		if(m_skillObj != null) {
			// Common materials are applied before the object is parented and scaled under this
			// effect root.
			setCommonMaterials(m_skillObj);
			m_skillObj.transform.SetParent (gameObject.transform, false);
			m_skillObj.transform.localPosition = Vector3.zero;
			m_skillObj.transform.localScale = m_scale;

			// Sound clips are picked from the root's AudioSources by clip name. Unmatched clips
			// are ignored, and a field whose clip is not found keeps its old value; while it is
			// null the matching play call is skipped.
			AudioSource[] ases = m_skillObj.GetComponents<AudioSource>();
			if(ases != null) {
				for(int i=0;i<ases.Length;i++) {
					AudioSource aso = ases[i];
					if(aso == null || aso.clip == null)
						continue;

					string nm = aso.clip.name;
					if(nm == "se_seven3_skill_01") {
						m_seSunUp = aso.clip;
					}else if(nm == "se_seven3_skill_02") {
						m_seSunWait = aso.clip;
					}else if(nm == "se_seven3_skill_03") {
						m_seSunHit = aso.clip;
					}
				}
			}
		}

		// Looks up the sun, wave and explosion children; each result is null when the child is
		// missing.
		m_efcSun = getEffectCtrl(m_skillObj, "co010_eff_sun01", false);
		m_efcHadou = getEffectCtrl(m_skillObj, "co010_eff_sun02", false);
		m_efcExp = getEffectCtrl(m_skillObj, "co010_eff_sun03", false);
	}

	//================================
	/// エフェクトの削除
	public void StopEffect()
	{
		dispose();
	}

	//================================
	// スキル付加
	public float AddTarget( SkillController.StDefData _defData, int _attackNum, float _baseDelayTime, int _cnt ) {
		// Only the first target (_cnt 0) starts the effect; later calls are ignored, and every
		// call reports no extra delay.
		if(_cnt != 0)
			return 0f;

		m_tgtUnit = _defData.defender;

		changeState(eState.Start);

		return 0f;
	}

	//================================
	/// 終了してるかどうか
	public bool IsEnd() {
		// Because the state change is deferred to Update, this still returns true between
		// AddTarget and the next frame.
		if( m_eNowState == eState.None )
			return true;
		return false;
	}

	//================================
	/// ヒッターが途中で実行可能かどうか
	public bool IsStartHit( ) {
		// Turns true once the sun and wave are hidden in stateFunc_ExecSunHit, and back to false
		// in dispose.
		return m_isStartHit;
	}
	//================================
	public float PlaySkillHitEffect( SkillController.StDefData _defData ) {
		return 0f;
	}

	//================================
	// 削除処理
	void dispose() {
		// Each effect is stopped, moved back under the skill object, reset and hidden before that
		// object is handed to the factory, so it is returned together with it.
		if (m_efcSun != null) {
			m_efcSun.Stop();
			m_efcSun.transform.SetParent(m_skillObj.transform);
			m_efcSun.transform.localPosition = Vector3.zero;
			m_efcSun.transform.localScale = Vector3.one;
			m_efcSun.gameObject.SetActive(false);
			m_efcSun = null;
		}

		if (m_efcHadou != null) {
			m_efcHadou.Stop();
			m_efcHadou.transform.SetParent(m_skillObj.transform);
			m_efcHadou.transform.localPosition = Vector3.zero;
			m_efcHadou.transform.localScale = Vector3.one;
			m_efcHadou.gameObject.SetActive(false);
			m_efcHadou = null;
		}

		if (m_efcExp != null) {
			m_efcExp.Stop();
			m_efcExp.transform.SetParent(m_skillObj.transform);
			m_efcExp.transform.localPosition = Vector3.zero;
			m_efcExp.transform.localScale = Vector3.one;
			m_efcExp.gameObject.SetActive(false);
			m_efcExp = null;
		}

		if( m_skillObj != null ) {
			// 作ったら常時削除する！(エフェクトはスクリプトだけ動かして置いておくイメージ)
			UnitFactory.Instance.DestroySkillObject(m_assetId, m_skillObj);
			m_skillObj = null;
		}

		// With every state at None, Update runs no handlers until AddTarget schedules Start again.
		m_ePreState			= eState.None;
		m_eNowState			= eState.None;
		m_eNxtState			= eState.None;

		m_unit				= null;
		m_isStartHit		= false;

		//fieldRootのローカルポジションをアニメーションで動かしているので、ここでStopShake()するように変更
		if(m_fieldRoot != null) {
			m_fieldRoot.StopShake();
			m_fieldRoot	= null;
		}
	}

	//================================
	// スキル実行
	//================
	void stateFunc_ExecStart( cState _st ) {
		// Waits one second after entering Start before the sun rises.
		if( _st.m_animTimer < 1.0f )
			return;

		changeState(eState.SunUp);
	}

	//================
	void stateFunc_InitSunUp( cState _st ) {
		// The sun starts at the attacker's default cell position at half the base scale.
		Vector2 pos = m_unitRoot.FiledDefaultPos[m_unit.Col, m_unit.Row];
		m_efcSun.transform.SetParent(gameObject.transform);
		m_efcSun.transform.localPosition = new Vector3(pos.x, pos.y, m_efcSunOffZ);
		m_efcSun.transform.localScale = new Vector3(0.5f*m_scale.x, 0.5f*m_scale.y, 0.5f*m_scale.z);
		m_efcSun.Play();

		//告知初期位置
		m_sunInitPos = new Vector3(m_efcSun.transform.localPosition.x, m_efcSun.transform.localPosition.y, m_efcSunOffZ);

		//待機フィールド
		//フィールドY軸
		float waitFieldY = m_fieldRoot.transform.localPosition.y + m_oneMasDist * 2;
		// The wait height is the field's y plus two cells, plus a third on a 5-column field. With
		// a 100-unit cell and field y 0 that is 200, or 300 with F_COL 5.
		switch(GamePlayManager.F_COL) {
		case 4:
			break;
		case 5:
			waitFieldY += m_oneMasDist;
			break;
		default:
			break;
		}

		//待機
		m_sunWaitPos = new Vector3(m_efcSun.transform.localPosition.x, waitFieldY, m_efcSunOffZ);

		if(m_seSunUp != null) {
			SoundManager.Instance.PlayOneShot(m_seSunUp);
		}
	}

	//================
	void stateFunc_ExecSunUp( cState _st ) {
		// 太陽の移動＆拡大
		if (_st.m_animTimer < m_sunUpTime) {
			//0〜1までの補間
			float t = _st.m_animTimer / m_sunUpTime;

			//位置
			//太陽の移動

			m_efcSun.transform.localPosition = Vector3.Lerp(m_sunInitPos, m_sunWaitPos, t);

			// Scale grows from 0.5 to 1 times m_scale.x and is applied on all three axes; at 0.2
			// s, t is 0.5 and the scale is 0.75 times m_scale.x.
			float s = Mathf.Lerp(0.5f * m_scale.x, 1.0f * m_scale.x, t);
			m_efcSun.transform.localScale = new Vector3(s, s, s);
			return;
		}

		//補正
		m_efcSun.transform.localPosition = new Vector3(m_sunWaitPos.x, m_sunWaitPos.y, m_sunWaitPos.z);
		// Snaps exactly onto the wait position, because the last lerp frame stops short of t = 1.
		changeState(eState.SunWait);
	}

	//================
	void stateFunc_InitSunWait( cState _st ) {
		// Shake power 1.6 for a duration of 10, in playFieldShake's (power, time) order.
		playFieldShake(m_shakePower, 10);

		m_FloatingCnt = 0;
		m_swingAng = 0;
	}

	//================
	void stateFunc_ExecSunWait( cState _st ) {

		// 太陽浮遊
		float pow = Mathf.Sin(m_swingAng * Mathf.Deg2Rad)*5;

		Vector3 sunPos = m_efcSun.transform.localPosition;
		// Bobs the sun up to 5 units around the wait position. At 400 degrees per second one cycle
		// takes 0.9 s, so two cycles end SunWait after about 1.8 s.
		m_efcSun.transform.localPosition = new Vector3(m_sunWaitPos.x, m_sunWaitPos.y + pow, m_sunWaitPos.z);
		m_swingAng += Time.deltaTime*400;

		// Wrapping resets to 0 rather than subtracting 360, so any overshoot in that frame is
		// dropped.
		if (m_swingAng >= 360) {
			m_FloatingCnt++;
			m_swingAng = 0;
		}

		if (m_FloatingCnt >= 2) {			// 2周ぐらい回ったら次へ
			changeState(eState.SunDownStart);
		}
	}

	//================
	void stateFunc_InitSunDownStart( cState _st ) {
		m_swingAng = 0;

		if(m_seSunWait != null) {
			SoundManager.Instance.PlayOneShot(m_seSunWait);
		}
	}

	//================
	void stateFunc_ExecSunDownStart( cState _st ) {
		// 太陽浮遊
		float pow = Mathf.Sin(m_swingAng * Mathf.Deg2Rad)*7;

		Vector3 sunPos = m_efcSun.transform.localPosition;
		// A larger 7-unit bob at 600 degrees per second; 90 degrees is reached in 0.15 s.
		m_efcSun.transform.localPosition = new Vector3(m_sunWaitPos.x, m_sunWaitPos.y + pow, m_sunWaitPos.z);
		m_swingAng += Time.deltaTime*600;

		//太陽 拡大
		float t = m_swingAng/90f;
		// Scale grows from 1 to 1.6 times m_scale.x as the angle goes from 0 to 90; Lerp clamps t,
		// so an overshoot past 90 still yields 1.6.
		float s = Mathf.Lerp(1.0f * m_scale.x, m_shakePower * m_scale.x, t);
		m_efcSun.transform.localScale = new Vector3(s, s, s);

		if (m_swingAng >= 90) {			// 90度ぐらい回ったら次へ
			changeState(eState.SunDown);
		}
	}

	//================
	void stateFunc_InitSunDown( cState _st ) {
		// The landing point is the defender's default cell position, at the sun's z.
		Vector2 posTgt = m_unitRoot.FiledDefaultPos[m_tgtUnit.Col, m_tgtUnit.Row];
		m_sunTgtPos = new Vector3(posTgt.x, posTgt.y, m_efcSunOffZ);

		//攻撃対象が大型の場合移動位置を補正する
		if(UnityUtility.isLarge(m_tgtUnit.Size)) {
			// Large targets shift the landing point half a cell in +x and -y.
			m_sunTgtPos.x += m_oneMasDist/2;
			m_sunTgtPos.y -= m_oneMasDist/2;
		}

		//フェーズ1 終了時点の太陽位置を待機位置にしよう
		m_sunWaitPos = new Vector3(m_efcSun.transform.localPosition.x, m_efcSun.transform.localPosition.y, m_efcSun.transform.localPosition.z);

		//太陽波動セットアップ
		m_efcHadou.transform.SetParent(gameObject.transform);
		// The wave starts on the sun, at its own z and at base scale.
		m_efcHadou.transform.localPosition = new Vector3(m_efcSun.transform.localPosition.x, m_efcSun.transform.localPosition.y, m_efcHadoOffZ);
		m_efcHadou.transform.localScale = new Vector3(1f * m_scale.x, 1f * m_scale.y, 1f * m_scale.z);
		m_efcHadou.Play();

		// getAim gives the angle of the sun-to-target direction and 90 is added, so a target
		// straight below (angle -90) gives rotation 0.
		float rotZ = getAim(m_sunWaitPos, m_sunTgtPos) + 90f;
		m_efcHadou.transform.rotation = Quaternion.Euler(0,0,rotZ);
	}

	//================
	void stateFunc_ExecSunDown( cState _st ) {
		//縮小
		if( _st.m_animTimer < m_sunDownTime ) {
			// 0 ~ 1にクランプ
			float t = _st.m_animTimer / m_sunDownTime;

			//位置
			m_efcSun.transform.localPosition = moveEaseIn(t, m_sunWaitPos, m_sunTgtPos-m_sunWaitPos);


			// Position eases in by t squared and scale by t to the fourth, from 1.6 to 1.0 times
			// m_scale.x. At t 0.5 the sun has covered 25% of the way and its scale is 1.6 -
			// 0.6*0.0625 = 1.5625 times m_scale.x.
			float s = moveEaseIn2(t, m_shakePower * m_scale.x, -0.6f * m_scale.x);
			m_efcSun.transform.localScale = new Vector3(s, s, s);
			// The wave follows the sun each frame with the same scale but keeps its own z.
			m_efcHadou.transform.localPosition = new Vector3(m_efcSun.transform.localPosition.x, m_efcSun.transform.localPosition.y, m_efcHadoOffZ);
			m_efcHadou.transform.localScale = new Vector3(s, s, s);

			return;
		}

		//補正
		m_efcSun.transform.localPosition = new Vector3(m_sunTgtPos.x, m_sunTgtPos.y, m_sunTgtPos.z);
		// The position is snapped onto the target first, because the final eased frame stops short
		// of it.
		changeState(eState.SunHit);
	}

	//================
	void stateFunc_InitSunHit( cState _st ) {
		// 攻撃可能にした時点で、画面を振動させよう
		playFieldShake(5.6f, 0.6f);

		// 大型の場合攻撃エフェクトを補正する
		m_efcExp.transform.SetParent(gameObject.transform);
		// The explosion is placed at the sun's landing position.
		m_efcExp.transform.localPosition = m_efcSun.transform.localPosition;

		float scaleOfs = 0f;
		if(UnityUtility.isLarge(m_tgtUnit.Size)) {
			// For a large target m_sunUpTime (0.4) is added on each axis: with m_scale.x at 1, the
			// explosion scale becomes 1.4.
			scaleOfs = m_sunUpTime;
		}

		m_efcExp.transform.localScale = new Vector3(1f * m_scale.x + scaleOfs, 1f * m_scale.x + scaleOfs, 1f * m_scale.x + scaleOfs);
		m_efcExp.Play();

		if(m_seSunHit != null) {
			SoundManager.Instance.PlayOneShot(m_seSunHit);
		}
	}
	//================
	void stateFunc_ExecSunHit( cState _st ) {
		// 攻撃が本格的に当たる手前の時点で、どんどん進めて行こう
		if( _st.m_animTimer < 0.1f )
			return;

		// 太陽消す
		m_efcSun.Stop();
		m_efcSun.gameObject.SetActive(false);

		// 波動消す
		m_efcHadou.Stop();
		m_efcHadou.gameObject.SetActive(false);

		// Raised while the explosion is still playing, so IsStartHit turns true about 0.1 s after
		// the sun lands.
		m_isStartHit = true;

		changeState(eState.End);
	}

	//================
	void stateFunc_InitEnd( cState _st ) {
	}
	//================
	void stateFunc_ExecEnd( cState _st ) {
		// End idles for 3 seconds before StopEffect releases everything; IsEnd stays false until
		// then.
		if( _st.m_animTimer < 3.0f )
			return;

		StopEffect();
	}

	//================================
	// フィールドの揺れ開始
	void playFieldShake( float pow, float shakeTime ) {
		// Does nothing once dispose has cleared m_fieldRoot; StartShake takes the time first and
		// the power second.
		if( m_fieldRoot != null ) {

			// 敵味方フィールドをふるぇさせる
			m_fieldRoot.StartShake(shakeTime, pow);
		}
	}

	//================================
	//================
	public static GameObject createSprite( string sprName, GameObject _spritePfb ) {
		tk2dSprite sprite = null;
		GameObject spriteObj = null;

		// Clones the prefab, renames it and hides it, then moves it and its children to the Game
		// layer.
		spriteObj = GameObject.Instantiate( _spritePfb );
		if (spriteObj != null) {
			sprite = spriteObj.GetComponent<tk2dSprite>();
			spriteObj.name = sprName;

			spriteObj.SetActive(false);
		}

		GameUtility.ChangeLayersRecursively(spriteObj, "Game");
		return spriteObj;
	}

	//================
	private EffectController getEffectCtrl(GameObject obj, string name, bool autoRemove)
	{
		// Transform.Find matches a direct child name (or a path), so the effect must sit directly
		// under obj.
		Transform tra = obj.transform.Find(name);
		if (tra == null)
		{
			return null;
		}

		GameObject effObj = tra.gameObject;
		EffectController ctrl = effObj.GetComponent<EffectController>();
		if (ctrl == null)
		{
			// A controller added here gets the given autoRemove, no automatic play and no factory
			// use; an existing controller keeps its own settings.
			ctrl = effObj.AddComponent<EffectController>();
			ctrl.autoRemove = autoRemove;
			ctrl.playAutomatically = false;
			ctrl.useFactory = false;
		}

		return ctrl;
	}

	//================
	private Vector3 moveEaseIn( float _t, Vector3 _stPos, Vector3 _sabun, float _tw = 1.0f )
	{
		// Returns start + delta * (t/tw)²; with t 0.5 and tw 1, a quarter of delta is added.
		_t /= _tw;
		_sabun *= (_t) * (_t);

		return _sabun + _stPos;
	}

	//================
	private float moveEaseIn( float _t, float _st, float _sabun, float _tw = 1.0f )
	{
		_t /= _tw;
		_sabun *= (_t) * (_t);

		return _sabun + _st;
	}

	//================
	private float moveEaseIn2( float _t, float _st, float _sabun, float _tw = 1.0f )
	{
		_t /= _tw;
		// Quartic ease-in: start + delta * (t/tw)^4.
		_sabun *= (_t) * (_t)*(_t) * (_t);

		return _sabun + _st;
	}

	//================
	private float scaleEaseOut( float _t, float _st, float _sabun, float _tw = 1.0f )
	{
		_t /= _tw;
		_t--;
		// Ease-out: start + delta * (1 - (t/tw - 1)^4), so t 0 yields start and t equal to tw
		// yields start + delta.
		_sabun *= (_t * _t * _t * _t - 1);

		return -_sabun + _st;
	}

	//================
	float getAim(Vector3 p1, Vector3 p2)
	{
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		// Angle of the vector from p1 to p2 in degrees, from -180 to 180, ignoring z.
		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}

	//================
	void setCommonMaterials(GameObject _skillObj)
	{
		// Includes inactive children; a particle system whose name is not listed keeps its own
		// material.
		var parSys = _skillObj.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var particleSystem in parSys)
		{
			switch (particleSystem.name)
			{
			case "co010_eff_sun_bomb":
				ParticleSystemRenderer prSystemRenderer1 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer1.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
				break;

			case "co010_eff_sun_ciecle01":
				ParticleSystemRenderer prSystemRenderer2 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer2.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffCrystal02);
				break;

			case "co010_eff_sun_ciecle02":
				ParticleSystemRenderer prSystemRenderer3 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer3.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
				break;

			case "co010_eff_sun_ciecle03":
				ParticleSystemRenderer prSystemRenderer4 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer4.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillReady01);
				break;

			case "co010_eff_sun_fog":
				ParticleSystemRenderer prSystemRenderer5 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer5.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
				break;

			case "co010_eff_sun_dome":
				ParticleSystemRenderer prSystemRenderer6 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer6.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.CO015EffFire02);
				break;

			case "co010_eff_sun_mask":
				ParticleSystemRenderer prSystemRenderer7 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer7.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffNmlBase02);
				break;

			case "co010_eff_sun_hado":
				ParticleSystemRenderer prSystemRenderer8 = particleSystem.GetComponent<ParticleSystemRenderer>();
				// The wave particles get a shared mesh as well as a material.
				prSystemRenderer8.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.P01NormalAttack);
				prSystemRenderer8.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHitParam4);
				break;

			case "co010_eff_bomb_fog":
				ParticleSystemRenderer prSystemRenderer9 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer9.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
				break;

			case "co010_eff_bomb":
				ParticleSystemRenderer prSystemRenderer10 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer10.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
				break;

			case "co010_eff_flash":
				ParticleSystemRenderer prSystemRenderer11 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer11.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightline);
				break;

			case "co010_eff_bomb_Circle":
				ParticleSystemRenderer prSystemRenderer12 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer12.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffFingerLight);
				break;

			case "co010_eff_sun_bomb_fog01":
				ParticleSystemRenderer prSystemRenderer13 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer13.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
				break;

			case "co010_eff_sun_bomb_light":
				ParticleSystemRenderer prSystemRenderer14 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer14.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
				break;

			case "co010_eff_sun_bomb_dome":
				ParticleSystemRenderer prSystemRenderer15 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer15.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.CO015EffFire02);
				break;

			case "co010_eff_sun_bomb_fog02":
				ParticleSystemRenderer prSystemRenderer16 = particleSystem.GetComponent<ParticleSystemRenderer>();
				prSystemRenderer16.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
				break;
			}
		}
	}
}
