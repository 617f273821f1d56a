/*
 * Queues ticker messages by priority and plays each as text that either slides in from the right
 * and scrolls off to the left, or rises from below while fading in and then out. The static
 * Request filters a message by its master data and the current scene. It either forwards the
 * message to the menu info bar or adds a TickerReq to one of three priority lists on the
 * controller singleton. Each frame the controller ages and purges requests, then gives the head of
 * the first non-empty list to a free TickerInfo slot once every showing ticker is at least a
 * second old. It then steps each active slot's state machine (Init, In, Wait, Out, End, Remove)
 * and drops slots that reach Remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


/// <summary>
/// One reusable display slot: SetUp binds it to a request and master model, then the owner calls
/// Update every frame until IsRemove is true, after which the slot can be set up again.
/// </summary>
[Serializable]
public class TickerInfo
{
    /// <summary>
    /// Request uid; recorded as the last read ticker in StateEnd, and skipped there when 0.
    /// </summary>
    private ulong m_uid = 0;
	public MpTickerMasterModel m_mstMdl = null;

	public int m_prio = 0;
	public GameObject m_msgObj = null;	//メッセージオブジェクト

    private UIShadowTextController m_msgTxt = null;	//オブジェクトテキスト
	private tk2dTextMesh m_txt;	//テキスト
	private tk2dTextMesh m_shadow;	//テキスト(影)

    private eState m_state = eState.None;		//テロップ状態

	/// <summary>
	/// Screen width in pixels, read once in SetUp; the horizontal start offset and the scroll-out
	/// duration are both scaled by it.
	/// </summary>
	private float m_scrWidth;	//画面サイズ
	/// <summary>
	/// Shared by In, Wait and Out, so each phase resets it to 0 before handing over to the next
	/// one.
	/// </summary>
	private float m_counter = 0.0f;	//カウンタ

	/// <summary>
	/// Separate from m_counter; vertical tickers use it for both fades and reset it in Wait before
	/// the fade-out.
	/// </summary>
	private float m_alphaAnimCnt = 0.0f;	//α値アニメーション用

	private float m_upMoveDist = 0.0f;	//上方向移動距離
	/// <summary>
	/// Real time since SetUp, read by the controller to space new tickers at least 1 second apart;
	/// it keeps counting in every state.
	/// </summary>
	public float m_elapsedTime = 0.0f;	//経過時間のカウント

	// =================================
	// 項目別設定
	// =================================
	public float UPTXT_WAIT_TIME	= 0.5f;	// 上方向テロップ出している時間
	/// <summary>
	/// The same duration drives both the fade-in and fade-out of vertical tickers.
	/// </summary>
	public float UPTXT_ALPHA_TIME	= 0.5f;	// 上方向の消滅アニメ時間

	public float LTXT_WAIT_TIME	= 1.0f;		// 横方向テロップ出している時間
	/// <summary>
	/// Time to slide one screen width; scrolling off reuses this speed, so the exit time depends on
	/// the text width.
	/// </summary>
	public float LTXT_CUTIN_TIME	= 2.0f;		// 横方向のカットイン時間

	public UITickerController.eType m_type = UITickerController.eType.None;

    /// <summary>
    /// Text width and height measured in SetUp; StateOut uses the width to scroll the whole text
    /// off.
    /// </summary>
    private Vector2 m_textMeshDimensions = Vector2.zero;
    /// <summary>
    /// Reused buffer, cleared in each SetUp instead of being reallocated.
    /// </summary>
    private StringBuilder m_msg = new StringBuilder( 128 );
    /// <summary>
    /// Working position; horizontal states edit only its x and write it back to the transform.
    /// </summary>
    private Vector3 m_txtPos = Vector3.zero;

	// =================================
	// 関数
	// =================================
    private updateFunc[] m_updateFunc = new updateFunc[7];

	/// <summary>
	/// Fills the dispatch table by eState index; None and Remove have no handler, so Update does
	/// nothing in those states.
	/// </summary>
	public TickerInfo()
	{
        m_updateFunc[ (int)eState.None  ] = null;
        m_updateFunc[ (int)eState.Init  ] = StateInit;
        m_updateFunc[ (int)eState.In    ] = StateIn;
        m_updateFunc[ (int)eState.Wait  ] = StateWait;
        m_updateFunc[ (int)eState.Out   ] = StateOut;
        m_updateFunc[ (int)eState.End   ] = StateEnd;
        m_updateFunc[ (int)eState.Remove] = null;
	}

	public eState State
	{
		get { return m_state; }
	}

	/// <summary>
	/// Must run before Update; m_msgObj must already hold a shadow-text component with text and
	/// shadow meshes. It fills the text from the master format string and the four request
	/// parameters, places the text at its start spot for its direction and enters Init.
	/// </summary>
	public void SetUp( UITickerController.eType _type, Vector3 _pos, TickerReq _req, float _barWidth )
	{
		m_type = _type;
        m_uid = _req.m_uid;
		m_mstMdl = UITickerController.GetMdl( _type );
		m_prio = _req.m_priority;

		UnityUtility.Active( m_msgObj );

        m_msgTxt = m_msgObj.GetComponent<UIShadowTextController>();
		m_txt = m_msgTxt.textObject.GetComponent<tk2dTextMesh>();
		m_shadow = m_msgTxt.shadowObject.GetComponent<tk2dTextMesh>();
        
        // Setting Length to 0 clears text left over from the previous ticker shown in this slot.
        m_msg.Length = 0;
		m_msg.Append( string.Format( m_mstMdl.content, _req.m_prm0, _req.m_prm1, _req.m_prm2, _req.m_prm3) );

		Vector2 scrSize = GameManager.Instance.GetScreenPixels();	//スクリーン
		m_scrWidth = scrSize.x;

		m_counter = 0.0f;
		m_alphaAnimCnt = 0.0f;

		m_msgTxt.Text = m_msg.ToString();

		m_textMeshDimensions = m_txt.GetCustomMeshDimensionsForString( m_msgTxt.Text );	//メッセージ横幅

        //テロップに表示する文字列サイズ
        Vector2 bbSize = m_txt.GetCustomMeshDimensionsForString( m_txt.text );

        //テロップバーの横幅に対してテロップに表示する文字列の大きさが大きいときに
        //テロップに表示する文字列のサイズをテロップバーが内包できるように※制限をかけるために
        //テロップ文字列の横幅 / テロップバーの横幅
        float scale = _barWidth / bbSize.x;
        if( scale > 1.0f )
            scale = 1.0f;              //※１により倍率が１以上にならないように

		// Vertical tickers rise by exactly one line height into place, and then one more while
		// fading out.
		m_upMoveDist = bbSize.y;	//上方向移動量（テキストメッシュの高さ）

		m_elapsedTime = 0.0f;		//経過時間のカウント

		// Takes x from the controller position and z one unit less than it, keeping the text's own
		// y.
		m_msgTxt.transform.position = new Vector3(
                                        _pos.x,
										m_msgTxt.transform.position.y,
										_pos.z - 1.0f );

		m_txtPos = new Vector3(	m_msgTxt.transform.position.x,
								m_msgTxt.transform.position.y,
								m_msgTxt.transform.position.z );
	
        switch(m_mstMdl.dir)
        {
            case TickerDir.RtoL:
            {
                // Horizontal start is one screen width right of the stop x, fully opaque; e.g. a
                // 1280 px screen starts the text at x = 1280.
                m_stPos = m_msgTxt.transform.position;
                m_txtPos.x = getStopPosX() + m_scrWidth;
                m_msgTxt.transform.position = m_txtPos;

                m_msgTxt.color = new Color( m_msgTxt.color.r,
											m_msgTxt.color.g,
											m_msgTxt.color.b,
											1.0f );
            }   break;

            case TickerDir.BtoT:
            {
				m_edPos = m_msgTxt.transform.position;
				// Vertical start is one line height below the resting spot, and m_stPos stores
				// that lowered spot as the base for every later y.
				m_txtPos.y = m_txtPos.y - m_upMoveDist;
				m_msgTxt.transform.position = m_txtPos;

				m_stPos = m_txtPos;

                // Starts invisible so the fade-in in StateIn begins from alpha 0.
                m_msgTxt.color = new Color( m_msgTxt.color.r,
											m_msgTxt.color.g,
											m_msgTxt.color.b,
											0.0f );
            }   break;
        }

		m_state = eState.Init;
	}

	// テロップの更新
	public void Update()
	{
        // Calls the handler for the current state; a handler may change m_state, which takes
        // effect on the next call.
        if( m_updateFunc[ (int)m_state ] != null)
            m_updateFunc[ (int)m_state ]();

		// Dividing by timeScale undoes game slow-down; e.g. deltaTime 0.008 at timeScale 0.5 adds
		// 0.016. At timeScale 0 nothing advances.
		if( Time.timeScale > 0.0f )
			m_elapsedTime += Time.deltaTime / Time.timeScale;
	}

	public bool IsRemove()
	{
		if( m_state == eState.Remove )
			return true;

		return false;
	}

	/// <summary>
	/// Only toggles the message object's active flag; it leaves the state unchanged.
	/// </summary>
	public void Show( bool _show = true )
	{
		if( _show == true ) UnityUtility.Active( m_msgObj );
		else                UnityUtility.Deactive( m_msgObj );
	}

    public enum eMoveDir
	{
		None = -1,
		UP,    // 上方向
		LEFT,  // 左方向
		Num,
	}

	/// <summary>
	/// Values double as indices into m_updateFunc, whose seven entries match None through Remove.
	/// </summary>
	public enum eState
	{
		None = 0,
		Init,		// 初期セットアップ
		In,			// 流れて出る演出
		Wait,		// 待機状態
		Out,		// 消える演出
		End,		// 終了
		Remove,		// 削除
		Num,
	}

	private delegate void updateFunc();

	static private readonly float PI_HALF = 1.5707963268f;

	/// <summary>
	/// For vertical tickers this is the lowered start, and every y in In and Out is an offset from
	/// it.
	/// </summary>
	private Vector3 m_stPos = Vector3.zero;	//出だしの場所
	private Vector3 m_edPos = Vector3.zero;	//最終の場所

    /// <summary>
    /// Stop x for horizontal tickers; all horizontal positions are offsets from it.
    /// </summary>
    private float getStopPosX()
    {
        return 0.0f;
    }

	/// <summary>
	/// Sound effect name from the master model; the controller looks it up in m_seDic.
	/// </summary>
	public string GetSeName()
	{
		return m_mstMdl.se;
	}

    /// <summary>
    /// Passes straight to In on the first update; both direction cases do nothing here.
    /// </summary>
    private void StateInit()
    {
        switch(m_mstMdl.dir)
        {
            case TickerDir.RtoL:
                break;

            case TickerDir.BtoT:
                break;
        }

        m_state = eState.In;
    }

    /// <summary>
    /// For horizontal tickers, when the slide-in finishes the state goes straight to Out, without a
    /// Wait pause.
    /// </summary>
    private void StateIn()
    {
        switch(m_mstMdl.dir)
        {
            case TickerDir.RtoL:
            {
                if( Time.timeScale > 0.0f ) {
                    m_counter += Time.deltaTime / Time.timeScale;

                    // Once the cut-in time is reached, snaps to the stop x so the last frame lands
                    // exactly on it.
                    if( LTXT_CUTIN_TIME <= m_counter )
                    {
                        m_counter = 0.0f;
						m_txtPos.x = getStopPosX();
                        m_msgTxt.transform.position = m_txtPos;
                        m_state = eState.Out;
                    }
                    else
                    {
                        float dtm = m_counter / LTXT_CUTIN_TIME;
                        // Linear slide; e.g. screen 1280, cut-in 2 s, counter 0.5 gives dtm 0.25
                        // and x = 960.
                        m_txtPos.x = Mathf.Lerp(  getStopPosX() + m_scrWidth, getStopPosX(), dtm );
                        m_msgTxt.transform.position = m_txtPos;
                    }
                }
            }   break;

            case TickerDir.BtoT:
            {
				if( Time.timeScale > 0.0f ) {
                    // Alpha rises linearly while the rise is eased; e.g. time 0.5 s and count 0.25
                    // give dtm 0.5, smoothstep 0.5 and half the line height.
                    m_alphaAnimCnt += Time.deltaTime / Time.timeScale;
                    if( m_alphaAnimCnt < UPTXT_ALPHA_TIME )
                    {
						float dtm = m_alphaAnimCnt / UPTXT_ALPHA_TIME;

						m_msgTxt.color = new Color( m_msgTxt.color.r,
													m_msgTxt.color.g,
													m_msgTxt.color.b,
													dtm );

                        float py = 0.0f;
                        py = Mathf.Lerp( 0.0f,
										m_upMoveDist,
										Mathf.SmoothStep( 0.0f, 1.0f, dtm ) );

                        m_msgTxt.transform.position = new Vector3(  m_stPos.x,
                                                                    m_stPos.y + py,
                                                                    m_stPos.z );
                    }
                    else
                    {
						// Forces full alpha and the exact resting y, because the last eased frame
						// can stop short of them.
						m_msgTxt.color = new Color( m_msgTxt.color.r,
										m_msgTxt.color.g,
										m_msgTxt.color.b,
										1.0f );

						m_msgTxt.transform.position = new Vector3(  m_stPos.x,
                                                                    m_stPos.y + m_upMoveDist,
                                                                    m_stPos.z );

                        m_counter = 0.0f;
                        m_state = eState.Wait;
                    }
                }
            }   break;
        }
    }

    private void StateWait()
    {
        switch(m_mstMdl.dir)
        {
            case TickerDir.RtoL:
            {
                m_txtPos.x = getStopPosX();
                m_msgTxt.transform.position = m_txtPos;

                // The time check comes before the increment, so the hold lasts until the first
                // frame after the counter passes the wait time.
                if( m_counter > LTXT_WAIT_TIME )
                {
                    m_counter = 0.0f;
                    m_state = eState.Out;
                }
                else
                {
                    if( Time.timeScale > 0.0f ) {
                        m_counter += Time.deltaTime / Time.timeScale;
                    }
                }
            }   break;

            case TickerDir.BtoT:
            {
				if( m_counter > UPTXT_WAIT_TIME )
                {
                    m_counter = 0.0f;
                    // Resets the fade counter that StateIn left at or above the fade time, so the
                    // fade-out starts at full alpha.
                    m_alphaAnimCnt = 0.0f;
                    m_state = eState.Out;
                }
                else
                {
                    if( Time.timeScale > 0.0f ) {
						m_counter += Time.deltaTime / Time.timeScale;
                    }
                }
            }   break;
        }
    }

    private void StateOut()
    {
        switch(m_mstMdl.dir)
        {
            case TickerDir.RtoL:
                {
                    // Text width plus 10 px of padding, so the text moves fully past the stop x.
                    float txtSizeX = m_textMeshDimensions.x + 10;

                    // Keeps the scroll speed equal to the cut-in speed of one screen width per
                    // LTXT_CUTIN_TIME; e.g. width 630+10 on a 1280 screen with 2 s cut-in gives 1
                    // s.
                    float fulltime = (LTXT_CUTIN_TIME * txtSizeX / m_scrWidth);

                    if( Time.timeScale > 0.0f ) {
                        // テキストのサイズ分を足して、両脇に若干の調整
                        // (UITextやtk2dは<space>が挟むとベースラインがずれる)
                        // 残り時間
                        m_counter += Time.deltaTime / Time.timeScale;

                        if( fulltime <= m_counter )
                        {
                            m_counter = 0.0f;
                            m_state = eState.End;
                        }
                        else
                        {
                            float dtm = m_counter / fulltime;
                            m_txtPos.x = Mathf.Lerp( getStopPosX(),
                                                     getStopPosX() - txtSizeX,
                                                     dtm );
                            m_msgTxt.transform.position = m_txtPos;
                        }
                    }
                }   break;

            case TickerDir.BtoT:
                {
                    if( Time.timeScale > 0.0f ) {
                        m_alphaAnimCnt += Time.deltaTime / Time.timeScale;

                        if( m_alphaAnimCnt < UPTXT_ALPHA_TIME )
                        {
							// dtm runs from 1 to 0, so alpha fades out, and the rise py runs from
							// 0 up to one line height.
							float dtm = 1.0f - (m_alphaAnimCnt / UPTXT_ALPHA_TIME);

							m_msgTxt.color = new Color( m_msgTxt.color.r,
														m_msgTxt.color.g,
														m_msgTxt.color.b,
														dtm );

							float py = 0.0f;
                            // With dtm near 1 this gives py near 0, so y starts at the resting
                            // spot and climbs toward two line heights above m_stPos.
                            py = Mathf.Lerp(    m_upMoveDist,
                                                0.0f,
                                                Mathf.SmoothStep( 0.0f, 1.0f, dtm ) );

                            m_msgTxt.transform.position = new Vector3(  m_stPos.x,
                                                                        m_stPos.y + m_upMoveDist + py,
                                                                        m_stPos.z );
                        }
                        else
                        {
							// Forces alpha 0 and the final y two line heights above the start
							// before the state ends.
							m_msgTxt.color = new Color( m_msgTxt.color.r,
														m_msgTxt.color.g,
														m_msgTxt.color.b,
														0.0f );

							m_msgTxt.transform.position = new Vector3(  m_stPos.x,
                                                                        m_stPos.y + (m_upMoveDist * 2.0f),
                                                                        m_stPos.z );

                            m_counter = 0.0f;
                            m_state = eState.End;
                        }
                    }
                }   break;
        }
    }

    /// <summary>
    /// Records the uid only when MpManager exists and the uid is non-zero, hides the text and
    /// enters Remove so the controller drops the slot.
    /// </summary>
    private void StateEnd()
    {
        switch(m_mstMdl.dir)
        {
            case TickerDir.RtoL:
                break;

            case TickerDir.BtoT:
                break;
        }

        if( MpManager.Instance != null && m_uid != 0 ) MpManager.Instance.lastread_ticker_id = m_uid;
		Show( false );

        m_state = eState.Remove;
    }
}

/// <summary>
/// Queued ticker waiting for a free slot; priority picks its list and m_addOrder breaks ties
/// first-in first-out.
/// </summary>
public class TickerReq
{
    public ulong m_uid = 0;
	public UITickerController.eType m_type = UITickerController.eType.None;
	/// <summary>
	/// Set from the master battle priority, which is -1 when no model is found; that value falls in
	/// the catch-all list.
	/// </summary>
	public int m_priority = -1;
    /// <summary>
    /// Time spent in the queue; only requests with priority 100 to 199 expire on it.
    /// </summary>
    public float m_reqElapsedTime = 0.0f;               // リクエスト経過時間
    /// <summary>
    /// Set when the request has been shown; checkRequest deletes it on the next frame.
    /// </summary>
    public bool m_remove = false;
    /// <summary>
    /// Matches the four parameter slots passed to the master format string.
    /// </summary>
    public static int PARAM_MAX = 4;
    public StringBuilder m_prm0 = new StringBuilder( 64 );
    public StringBuilder m_prm1 = new StringBuilder( 64 );
    public StringBuilder m_prm2 = new StringBuilder( 64 );
    public StringBuilder m_prm3 = new StringBuilder( 64 );
    public int m_addOrder = int.MaxValue;

	public TickerReq( UITickerController.eType _type, ulong _uid,
                        int _priority, string _prm0, string _prm1, string _prm2, string _prm3 )
    {
		m_type = _type;
        m_uid = _uid;
		m_priority = _priority;
        m_reqElapsedTime = 0.0f;
        m_remove = false;
        

        // Clears each builder before appending the given string.
        m_prm0.Length = 0;
        m_prm0.Append( _prm0 );
        m_prm1.Length = 0;
        m_prm1.Append( _prm1 );
        m_prm2.Length = 0;
        m_prm2.Append( _prm2 );
        m_prm3.Length = 0;
        m_prm3.Append( _prm3 );
        // Reading AddOrder also advances the shared counter, so each request gets the next number.
        m_addOrder = UITickerController.AddOrder;
    }
}

/// <summary>
/// Singleton MonoBehaviour; Awake registers the instance, and static Request reaches it only while
/// the scene is Game.
/// </summary>
public class UITickerController : MonoBehaviour {
    private static UITickerController   instance = null;
    private static int                  addOrder = 0;

    public static UITickerController Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Getter with a side effect: it advances the counter before returning, so the first read
    /// returns 1, and after int.MaxValue it wraps to 0.
    /// </summary>
    public static int AddOrder
    {
        get {
            addOrder = (addOrder == int.MaxValue) ? 0 : addOrder + 1;
            return addOrder;
        }
    }

    /// <summary>
    /// Kinds of ticker message; m_data maps each one to its master id.
    /// </summary>
    public enum eType
    {
        None = -1,
        BTL_RETURN_TITLE,                           // BTL鯖メンテナンスでタイトルに戻されました（全鯖共通）
        BTL_MAINTENANCE,                            // BTL鯖がメンテナンス状態になりました（全鯖共通）
        BTL_START_BTL,                              // BTL鯖で戦闘が開始しました
        BTL_IN_MEMBER_FIGHT_START,                  // <1>が救助要請をだしたので、戦闘に参加しました
        BTL_ADD_MEMBER_FIGHT_START,                 // 誰かが<1>に救助要請をだしたので、戦闘に参加しました
        BTL_ADD_MEMBER_ATK_PREPARE,                 // 誰かが<1>に協力攻撃要請をだしたので、戦闘に参加しました
        BTL_ADD_MEMBER_ATK_FAILED,                  // 戦術の指揮がだれにもうけつけられなかった
        BTL_ADD_MEMBER_ATK_NONE,                    // <1>が攻撃の準備ができていなかった
        BTL_BATTLER_BONUS,                          // あなたを救助したトレーナー<1>から　救助成功ポイント<2> HP回復ポイント<3>を貰いました
        BTL_ENEMY_BOOST,                            // ドロップブーストさせたので、救助戦の獲得確率が上がりました
        BTL_MEMBER_YELL,                            // <1>ギアー<2>から　<3>の返答がありました
        BTL_MEMBER_AREA_CLEAR,                      // あなたが出撃した<1> <2>クリア！(Wave3 クリア時と同)
        BTL_MEMBER_GAME_OVER,                       // あなたが出撃した<1> <2>がゲームオーバーになりました(誰かがゲームオーバーになったときに全員に表示)
        BTL_MEMBER_GIVEUP,                          // あなたが出撃した<1> <2>から撤退しました
        BTL_MEMBER_DUNGEON_CLEAR,                   // あなたが出撃した<1> <2>が完全クリア！です
        BTL_MEMBER_LOST,                            // <1> <2>を失った
        BTL_MEMBER_FIGHT_END,                       // <1> <2>の戦闘から離れた
        BAM_MEMBER_ROOM_IN,                         // 【<1>】隊長が協力バトルへ参加しました
        BAM_MEMBER_ROOM_OUT,                        // 【<1>】隊長が協力バトルから離れました
        BTL_MEMBER_CHALLENGE_BOSS,                  // あなたが出撃した<1> <2>に<3>がボスと対決している
        BTL_MEMBER_CLEAR_BOSS,                      // あなたが出撃した<1> <2>に<3>がボスを撃破した
        BTL_MEMBER_OFFLINE_60SEC,                   // あなたが出撃した<1> <2>から撤退するまであと<3>60秒
        MAP_MEMBER_RESCUE,                          // <1> <2>より<3>が応援を要請
        MAP_MEMBER_START_BTL,                       // 【<1>】隊長が<2>に向かった
        MAP_MEMBER_GAME_OVER,                       // 【<1>】隊長が<2>から撤退した
        MAP_MEMBER_CLEAR_BOSS,                      // 【<1>】隊長<2>が<3>を撃破した
        MAP_MEMBER_WIN,                             // 【<1>】隊長が<2>を制圧した
        MAP_RANK50_EXP,                             // ラッキートレーナーが【<1>】ランク50<2>を<3>倍にしました！
        MAP_RANK100_EXP,                            // ラッキートレーナーが【<1>】ランク100<2>を<3>倍にしました！
        MAP_RANK150_EXP,                            // ラッキートレーナーが【<1>】ランク150<2>を<3>倍にしました！
        MAP_ROOM_TIME_LIMIT,                        // 【<1>】隊長の<2>が<3>終了します(先着順のアイテム報酬)
        HOME_MEMBER_RESCUE,                         // <1>が<2>で救助に失敗した(マスターだけのアイテム報酬)
        Num,
    }
    struct stTickerData
    {
        public int m_id;
        public UITickerController.eType m_type;
        public stTickerData( int _id, UITickerController.eType _type )
        {
            m_id = _id;
            m_type = _type;
        }
    }
    /// <summary>
    /// The master ids are not contiguous, and GetId and GetType search this table linearly both
    /// ways.
    /// </summary>
    static private stTickerData[] m_data =
    {
        new stTickerData(    1, eType.BTL_RETURN_TITLE				), 
		new stTickerData(    2, eType.BTL_MAINTENANCE				), 
		new stTickerData(    3, eType.BTL_START_BTL					), 
		new stTickerData(    4, eType.BTL_IN_MEMBER_FIGHT_START		), 
		new stTickerData(    5, eType.BTL_ADD_MEMBER_FIGHT_START	), 
		new stTickerData(    6, eType.BTL_ENEMY_BOOST				), 
		new stTickerData(    7, eType.BTL_MEMBER_YELL				), 
		new stTickerData(    8, eType.BTL_MEMBER_AREA_CLEAR			), 
		new stTickerData(    9, eType.BTL_MEMBER_GAME_OVER			), 
		new stTickerData(   10, eType.BTL_MEMBER_GIVEUP				), 
		new stTickerData(   11, eType.BTL_MEMBER_DUNGEON_CLEAR		), 
		new stTickerData(   12, eType.BTL_MEMBER_LOST				), 
		new stTickerData(   13, eType.BTL_MEMBER_FIGHT_END			), 
		new stTickerData(   15, eType.BAM_MEMBER_ROOM_IN			), 
		new stTickerData(   16, eType.BAM_MEMBER_ROOM_OUT			), 
		new stTickerData(   17, eType.BTL_MEMBER_CHALLENGE_BOSS		), 
		new stTickerData(   18, eType.BTL_MEMBER_CLEAR_BOSS			), 
		new stTickerData(   20, eType.BTL_MEMBER_OFFLINE_60SEC		), 
		new stTickerData(   21, eType.BTL_ADD_MEMBER_ATK_PREPARE	), 
		new stTickerData(   22, eType.BTL_ADD_MEMBER_ATK_FAILED		), 
		new stTickerData(   23, eType.BTL_ADD_MEMBER_ATK_NONE		),
        new stTickerData(   24, eType.BTL_BATTLER_BONUS             ),

		new stTickerData(   52, eType.MAP_MEMBER_RESCUE	),	//<1> <2>より<3>が応援を要請
		new stTickerData(   53, eType.MAP_MEMBER_START_BTL	),	//【<1階層>隊長が<2>に向かった
		new stTickerData(   54, eType.MAP_MEMBER_GAME_OVER	),	//【<1階層>隊長が<2>から撤退した
		new stTickerData(   55, eType.MAP_MEMBER_CLEAR_BOSS	),	//【<1階層>隊長<2>が<3>を撃破した
		new stTickerData(   56, eType.MAP_MEMBER_WIN	),	//【<1階層>隊長が<2>を制圧した

		new stTickerData(   57, eType.MAP_RANK50_EXP	),	//ラッキートレーナーが【<1階層>】ランク50<2>を<3>倍にしました！
		new stTickerData(   58, eType.MAP_RANK100_EXP	),	//ラッキートレーナーが【<1階層>】ランク100<2>を<3>倍にしました！
		new stTickerData(   59, eType.MAP_RANK150_EXP	),	//ラッキートレーナーが【<1階層>】ランク150<2>を<3>倍にしました！

		new stTickerData(   60, eType.MAP_ROOM_TIME_LIMIT	),	//【<1階層>】隊長の<2>が<3>終了します(先着順のアイテム報酬)

		new stTickerData(	150, eType.HOME_MEMBER_RESCUE ),	// <1>が<2>で救助に失敗した(マスターだけのアイテム報酬)
        
    };

    /// <summary>
    /// Priority bands: list 0 holds priorities 1 to 99, list 1 holds 100 to 199, and list 2 holds
    /// everything else, including -1, 0 and 200 up.
    /// </summary>
    static private int              REQ_LIST_MAX        = 3;            // 優先度リストの数
    static private int              REQ_LIST_ITEM_MAX   = 30;           // 優先度リストの中身数
    /// <summary>
    /// Size of the slot array, and so the most tickers that can show at once.
    /// </summary>
    static private int              INFO_LIST_ITEM_MAX  = 4;            // 表示数
    /// <summary>
    /// Expiry time in seconds, applied only to the 100 to 199 band.
    /// </summary>
    static private float            REQ_OVER_TIME       = 5;            // リクエスト（テロップ）有効時間 秒

    /// <summary>
    /// Each list stays sorted by priority and then add order, so index 0 is the next candidate.
    /// </summary>
    private List<TickerReq>[]       m_reqList           = new List<TickerReq>[REQ_LIST_MAX];
    /// <summary>
    /// Slots now animating; always a subset of m_infoBuf.
    /// </summary>
    private List<TickerInfo>        m_infoList          = new List<TickerInfo>( INFO_LIST_ITEM_MAX );

    /// <summary>
    /// Serialized slots, each needing its m_msgObj assigned; free slots are those in None or
    /// Remove.
    /// </summary>
    public TickerInfo[]             m_infoBuf           = new TickerInfo[INFO_LIST_ITEM_MAX];
    public GameObject m_barObj = null;
    private tk2dSlicedSprite m_barSpr;

    public AudioClip[] m_seData = new AudioClip[(int)eTickerSe.Num];

    /// <summary>
    /// Maps a master sound name to an index into m_seData.
    /// </summary>
    public static Dictionary<string, int> m_seDic = new Dictionary<string, int>()
    {
        {"mp_alert", (int)eTickerSe.Alarm},
    };

    private enum eTickerSe
    {
        Alarm = 0,

        Num
    }

	/// <summary>
	/// Sets the singleton and hides every slot's message, then creates the three request lists; 30
	/// is only their starting capacity, not a limit.
	/// </summary>
	void Awake()
    {
        instance = this;
        m_barSpr = m_barObj.GetComponent<tk2dSlicedSprite>();

        for (int i = 0; i < m_infoBuf.Length; i++)
        {
            m_infoBuf[i].Show( false );
        }

        for (int i = 0; i < m_reqList.Length; i++)
        {
            m_reqList[i] = new List<TickerReq>( REQ_LIST_ITEM_MAX );
        }
    }

	void Update()
    {
        // At most one new ticker starts per frame, before the existing ones are stepped.
        checkRequest();

        for (int i = 0; i < m_infoList.Count; i++)
        {
            m_infoList[i].Update();
        }

        // Removing finished slots here lets getEmptyInfo reuse them on a later frame.
        m_infoList.RemoveAll( checkInfoRemove );
    }

    /// <summary>
    /// Static entry point that drops None types and those whose master model is missing or newer
    /// than the client version. It rewrites map-position parameters for display and routes the
    /// message by scene.
    /// </summary>
    public static void Request( eType _type, ulong _uid = 0,
                                string _prm0 = "", string _prm1 = "", string _prm2 = "", string _prm3 = "" )
    {
        if( _type == eType.None ) return;

		MpTickerMasterModel mdl = GetMdl( _type );
        if (mdl == null) return;

        switch ( _type )
        {
            case UITickerController.eType.MAP_MEMBER_RESCUE:
            case UITickerController.eType.HOME_MEMBER_RESCUE:
            case UITickerController.eType.BTL_START_BTL:
            {
                // Turns the first parameter into a map position string, then replaces it with the
                // dungeon name when that node is a boss.
                _prm0 = MpUtility.GetMapPosStr( _prm0 );
                string bossDungeonName = getBossDungeonName( _prm0 );
                if( !UnityUtility.IsNullOrEmpty( bossDungeonName ) ) _prm0 = bossDungeonName;
            }   break;
            case UITickerController.eType.MAP_MEMBER_START_BTL:
            case UITickerController.eType.MAP_MEMBER_GAME_OVER:
            case UITickerController.eType.MAP_MEMBER_CLEAR_BOSS:
            case UITickerController.eType.MAP_MEMBER_WIN:
            {
                _prm1 = MpUtility.GetMapPosStr( _prm1 );
                string bossDungeonName = getBossDungeonName( _prm1 );
                if( !UnityUtility.IsNullOrEmpty( bossDungeonName ) ) _prm1 = bossDungeonName;
            }   break;
            
        }

        // Only the Menu and Game scenes show anything; Title, Tutorial and all other scenes drop
        // the request.
        switch (SceneManager.Instance.Scene)
        {
            case SceneName.Menu:
                if ((GameManager.Instance != null) && (mdl.type == (int)MpTickerMasterModel.eType.TITLE_GLOBAL ||
                                                        mdl.type == (int)MpTickerMasterModel.eType.HOME ||
                                                        mdl.type == (int)MpTickerMasterModel.eType.HOME_AND_MENU ) )
                {
					// On the map every home-type message goes to the info bar; off the map only
					// rescue messages pass, always sent as HOME_MEMBER_RESCUE.
					if( MpManager.Instance.isStayMap == true ) GameManager.Instance.InfoBar.ReqTicker( _type, _uid, _prm0, _prm1, _prm2, _prm3 );
					else
					{
						if( _type == eType.MAP_MEMBER_RESCUE || _type == eType.HOME_MEMBER_RESCUE )
						{
							DateTime now = WWWManager.Instance.Now;
							// Throttles rescue messages to one per 30 minutes of server time; the
							// MinValue start lets the first one through.
							if( UITickerController.lastHomeRescueTime.AddMinutes( 30 ) < now )
							{
								UITickerController.lastHomeRescueTime = now;
								GameManager.Instance.InfoBar.ReqTicker( eType.HOME_MEMBER_RESCUE, _uid, _prm0, _prm1, _prm2, _prm3 );
							}
						}
					}
				}
                break;

            case SceneName.Game:
                // In battle only battle-type messages are queued, and only once the controller
                // singleton exists.
                if ( (Instance != null) && (mdl.type == (int)MpTickerMasterModel.eType.BATTLE_GLOBAL ||
                                            mdl.type == (int)MpTickerMasterModel.eType.BATTLE) )
                {
                    Instance.request( _type, _uid, _prm0, _prm1, _prm2, _prm3 );
                }
                break;

            case SceneName.Title:
            case SceneName.Tutorial:
                break;
        }
	}

    /// <summary>
    /// Looks up the map node for a position string and returns its dungeon name when the node is a
    /// boss, or null in any other case.
    /// </summary>
    static private string getBossDungeonName( string _posStr )
    {
        FmMapCore mapCore = MpUtility.GetMapCore();

        if( mapCore != null )
        {
            int nodeIdx = mapCore.GetNodeIdxFromPosStr( _posStr );
            FmNode nodeData = mapCore.GetNode( nodeIdx );

            if( nodeData != null && nodeData.m_info.m_eType == FmNodeInfo.eNodeType.Boss )
            {
                FmMapData.NodeBoss nodeInfo = (FmMapData.NodeBoss)mapCore.GetNodeBase( nodeData.m_info.m_eType, nodeIdx );
                if( nodeInfo != null )
                {
                    DungeonMasterModel dmm = MasterManager.Instance.GetDungeon( nodeInfo.m_dung_id, false );
                    return dmm.name;
                }
            }
        }

        return null;
    }


	/// <summary>
	/// Area-clear tickers are hidden from the player whose uid matches the model, while game-over,
	/// give-up and full-clear tickers are shown only to that player; every other type returns true.
	/// </summary>
	public static bool TickerShowCheck(MpRtTickerModel tickerModel, eType type)
	{
		switch(type)
		{
		case eType.BTL_MEMBER_AREA_CLEAR:
			if(WWWManager.Instance.Uid == tickerModel.uid) return false;
			break;
		case eType.BTL_MEMBER_GAME_OVER:
		case eType.BTL_MEMBER_GIVEUP:
		case eType.BTL_MEMBER_DUNGEON_CLEAR:
			if(WWWManager.Instance.Uid != tickerModel.uid) return false;
			break;
		}
		return true;
	}

    /// <summary>
    /// Queues a request in the list for its battle priority and re-sorts that list, so equal
    /// priorities keep arrival order.
    /// </summary>
    public void request( eType _type, ulong _uid, string _prm0, string _prm1, string _prm2, string _prm3 )
    {
		int priority = UITickerController.GetPriorityBtl( _type );
        List<TickerReq> listItem = getReqList( priority );
        listItem.Add( new TickerReq( _type, _uid, priority, _prm0, _prm1, _prm2, _prm3 ) );

        listItem.Sort( SortTickerReq );
    }

    private int SortTickerReq( TickerReq a, TickerReq b )
    {
        int ret = a.m_priority - b.m_priority;
        if( ret != 0 ) return ret;
        // Add order is never negative, so this subtraction cannot overflow; after the counter
        // wraps, newer requests get lower numbers and sort first.
        ret = a.m_addOrder - b.m_addOrder;
        return ret;
    }

    private void checkRequest()
    {
        for (int i = 0; i < m_reqList.Length; i++)
        {
            List<TickerReq> listItem = m_reqList[i];

            // Ages every queued request with unscaled time, then purges shown and expired ones,
            // list by list.
            if( Time.timeScale > 0.0f ) {
                for (int j = 0; j < listItem.Count; j++)
                {
                    listItem[j].m_reqElapsedTime += Time.deltaTime / Time.timeScale;
                }
            }

            listItem.RemoveAll( checkReqRemove );
        }

        // Only the head of the first non-empty list is tried; if it cannot start, it stays queued
        // and is tried again next frame.
        TickerReq findReq = getReq();

        if( findReq != null )
            setUpTickerInfo( findReq );
    }

    static private bool checkReqRemove( TickerReq _req )
    {
        // Shown requests always go; a request in the 100 to 199 band also goes once it has waited
        // over 5 seconds, while the other bands wait with no limit.
        if( _req.m_remove ) return true;

        // 通信優先度の時
        if( ( _req.m_priority >= 100 && _req.m_priority <= 199 ) && 
            _req.m_reqElapsedTime > REQ_OVER_TIME ) return true;

        return false;
    }

    static private bool checkInfoRemove( TickerInfo _info )
    {
        if( _info.State == TickerInfo.eState.Remove ) return true;

        return false;
    }

    /// <summary>
    /// Maps a priority to its band list, with anything outside 1 to 199 falling into the last list.
    /// </summary>
    private List<TickerReq> getReqList( int _priority )
    {
        if( _priority >= 1 && _priority <= 99 )
        {
            return m_reqList[0];
        }
        else if( _priority >= 100 && _priority <= 199 )
        {
            return m_reqList[1];
        }
        else
        {
            return m_reqList[2];
        }
    }

    private TickerReq getReq()
    {
        for (int i = 0; i < m_reqList.Length; i++)
        {
            List<TickerReq> listItem = m_reqList[i];

            if( listItem.Count > 0 ) return listItem[0];
        }

        return null;
    }

    /// <summary>
    /// Fails, leaving the request queued, when no slot is free or a showing ticker is under a
    /// second old. Otherwise it sets up a slot, plays its sound and marks the request shown.
    /// </summary>
    private bool setUpTickerInfo( TickerReq _req )
    {
        TickerInfo info = getEmptyInfo();

        if( info == null ) return false;

        if( !isTickerReady( _req ) ) return false;

        // Uses the bar sprite width, and the controller position as the anchor.
        info.SetUp( _req.m_type, transform.position, _req, m_barSpr.dimensions.x );

        string seName = info.GetSeName();

        if (!UnityUtility.IsNullOrEmpty(seName) && m_seDic.ContainsKey(seName))
        {
            StartCoroutine(PlaySe(m_seDic[seName]));
        }

        m_infoList.Add( info );
        // The request is removed from its list on the next frame by checkReqRemove.
        _req.m_remove = true;

        return true;
    }

    public const float seWaitTime = 0.3f;

    /// <summary>
    /// Plays the clip once; the alarm (index 0) plays a second time 0.3 seconds later.
    /// </summary>
    IEnumerator PlaySe(int seIndex)
    {
        AudioClip audioClip = Instance.m_seData[seIndex];
        if (SoundManager.Instance != null) SoundManager.Instance.PlayOneShot(audioClip);

        if (seIndex == 0)
        {
            yield return new WaitForSeconds(seWaitTime);
            if (SoundManager.Instance != null) SoundManager.Instance.PlayOneShot(audioClip);
        }
    }

    /// <summary>
    /// Picks at random among free slots; e.g. with slots 0 and 2 free, Range(0, 2) returns 0 or 1
    /// into that list.
    /// </summary>
    private TickerInfo getEmptyInfo()
    {
        List<TickerInfo> initItem = new List<TickerInfo>();

        for (int i = 0; i < m_infoBuf.Length; i++ )
        {
            if( m_infoBuf[i].State == TickerInfo.eState.None ||
                m_infoBuf[i].State == TickerInfo.eState.Remove )
            {
                initItem.Add( m_infoBuf[i] );
            }
        }

        if( initItem.Count == 0 ) return null;

        int findIdx = UnityEngine.Random.Range( 0, initItem.Count );
        return initItem[ findIdx ];
    }

    /// <summary>
    /// Returns true only when no ticker is showing or every showing one has run at least 1 second;
    /// e.g. one at 0.6 s holds the new request back.
    /// </summary>
    private bool isTickerReady( TickerReq _req )
    {
        if( m_infoList.Count == 0 ) return true;

        for (int i = 0; i < m_infoList.Count; i++)
        {
            if( m_infoList[i].m_elapsedTime < 1.0f ) return false;
        }

        return true;
    }

	/// <summary>
	/// Returns null when the type has no id or model, which also trips the assert, or when the
	/// model's client version is above the running client's.
	/// </summary>
	public static MpTickerMasterModel GetMdl( UITickerController.eType _type )
	{
		int id = UITickerController.GetId( _type );
		MpTickerMasterModel mdl = MasterManager.Instance.GetMpTickerModel( id );
		GameUtility.Assert( mdl != null, "Ticker", "MpTickerMasterModel none !!" );
		if( mdl == null ) return null;
		if( BuildManager.Instance != null && BuildManager.Instance.ClientVersion < mdl.cli_ver )
		{
			return null; // サーバに有効期間前にアクセスしても無視するように
		}
		return mdl;
	}

	/// <summary>
	/// Returns None when the id is not in m_data.
	/// </summary>
	public static eType GetType( int _id )
	{
		for( int i = 0; i < m_data.Length; i++ )
		{
			if( m_data[i].m_id == _id )
			{
				return m_data[i].m_type;
			}
		}
		return UITickerController.eType.None;
	}

	/// <summary>
	/// Returns -1 when the type is not in m_data, and GetMdl then finds no model.
	/// </summary>
	public static int GetId( UITickerController.eType _type )
	{
		for( int i = 0; i < m_data.Length; i++ )
		{
			if( m_data[i].m_type == _type )
			{
				return m_data[i].m_id;
			}
		}
		return -1;
	}

	/// <summary>
	/// Priority used to place battle requests in their band; -1 when there is no model.
	/// </summary>
	public static int GetPriorityBtl( UITickerController.eType _type )
	{
		MpTickerMasterModel mdl = GetMdl( _type );
		if( mdl == null ) return -1;
		return mdl.prio_btl;
	}

	public static int GetPriorityMenu( UITickerController.eType _type )
	{
		MpTickerMasterModel mdl = GetMdl( _type );
		if( mdl == null ) return -1;
		return mdl.prio_menu;
	}

	/// <summary>
	/// Static, so the 30-minute throttle holds across controller instances and scenes.
	/// </summary>
	private static DateTime lastHomeRescueTime = DateTime.MinValue;
}
