using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class UIInfoBarController : MonoBehaviour
{
    private static readonly float PI_HALF = Mathf.PI / 2;
    private static readonly float AnimationTime = GameUtility.INFOMATION_BAR_CUTIN_TIME;
    private static readonly float ScrollSpeed = GameUtility.INFOMATION_BAR_SCROLL_SPEED;

#if !NG_MESH
    public GameObject Bar;
    tk2dSlicedSprite barSprite;

    public GameObject InfoMsg;
    tk2dTextMesh mInfoMsg;

    float screenWidth;        // スクリーン全体の幅

    float mCounter; // カウンタ

    /// <summary>
    /// アニメーションフェーズです
    /// </summary>
    enum eAnimationPhase
    { 
        None = 0,
        Idle,
        In,
        Wait,
        Out,
        OutScroll,
    }

    eAnimationPhase mAnimationPhase;

    private UnityEngine.Vector3                 mPosition;                  ///< スクロールテキストの位置

    Queue<IScrollInfo> mInfoQueue = new Queue<IScrollInfo>(32);         ///< テキストのキュー

    UnityEngine.Vector2 textMeshDimensions = UnityEngine.Vector2.zero;  ///< テキストの描画範囲


    IScrollInfo currentInfo;                                               ///< 現在表示しているテキスト

    private float MoveLength
    {
        get
        {
            return screenWidth * (1.0f - GameUtility.INFOMATION_BAR_LEFT_HAND_ASPECT);
        }
    }

    #region init and update

    void Start()
    {
        // アクション
        actions = new UIInfoBarAction[]
        {
            null,
            this.IdleAnimation,
            this.InAnimation,
            this.WaitAnimation,
            this.OutAnimation,
            this.OutScrollAnimation,
        };

        // Adjust Bar Position
        float StatusBarSizeY = GameManager.Instance.GetScaledMarginBottom();
        transform.AddLocalPositionY(StatusBarSizeY);

        var screenPixel = GameManager.Instance.GetScreenPixels();

        barSprite = Bar.GetComponent<tk2dSlicedSprite>();
        barSprite.dimensions = new Vector2(screenPixel.x, barSprite.dimensions.y);

        mInfoMsg = InfoMsg.GetComponent<tk2dTextMesh>();
        mPosition = InfoMsg.transform.position;
        screenWidth = screenPixel.x;

        OnUpdate();
        
        m_reqTickerActList.Clear(  );
        m_reqTickerBufList.Clear(  );
    }

    void Update()
    {
        UIInfoBarAction f = actions[(int)mAnimationPhase];
        if (f != null)
        {
            f();
        }
        
        updateTicker();
    }

    /// <summary>
    /// 表示情報を作り直してアニメーションを再開します
    /// </summary>
    public void OnUpdate()
    {
        UserModel user = UserManager.Instance.User;
        ClearInfo();

        if (GameManager.Instance.IsBpFever)
        {
            PushInfo(CreateBpFeverInfo());
        }
        if (MenuManager.Instance.HasGvmLog)
        {
            PushInfo(CreateGvmInfo());
        }
        if (TradeManager.Instance.HasReleasedDungeon())
        {
            PushInfo(CreateReleasedDungeonInfo());
        }
        if (user.Imsg.Length != 0)
        {
            for (int i = 0; i < user.Imsg.Length; i++)
            {
                ScrollInfoModel model = user.Imsg[i];
                UIScrollInfoController info = new UIScrollInfoController();
                info.Setup(model);
                PushInfo(info);
            }
        }

        ResumeAnimation();
    }
    #endregion

    #region Animation

    // 停止アニメーション

    void IdleAnimation()
    {
        mPosition.x = GetStopPosX();
        InfoMsg.transform.position = mPosition;
        UpdateText();

        if (this.MoveLength < textMeshDimensions.x)
        {
            mAnimationPhase = eAnimationPhase.OutScroll;
            return;
        }

        IScrollInfo info = this.PeekInfo();
        if (info == null)
        {
            info = this.CreateDefaultInfo();
        }

        if (info.GetMsg() == currentInfo.GetMsg() && info.GetUrl() == currentInfo.GetUrl())
        {
            this.PushInfo(this.PopInfo());
            return;
        }

        OutAnimation();
    }

    float GetStopPosX()
    {
        if(GameManager.Instance.isLeftHand)
        {
            return screenWidth * GameUtility.INFOMATION_BAR_LEFT_HAND_ASPECT;
        }else{
            return 0.0f;
        }
    }

    /// <summary>
    /// テキストのインアニメーション
    /// </summary>
    void InAnimation()
    {
        mCounter += Time.deltaTime;
        UpdateText();

        if (AnimationTime <= mCounter)
        {
            mCounter = 0.0f;
            mPosition.x = GetStopPosX();
            InfoMsg.transform.position = mPosition;
            mAnimationPhase = eAnimationPhase.Wait;
            currentInfo.OnAppear(MoveLength < textMeshDimensions.x);
        }
        else
        {
            mPosition.x = GetStopPosX() 
            		+ (1.0f - Mathf.Sin(mCounter * PI_HALF / AnimationTime)) * screenWidth;
            InfoMsg.transform.position = mPosition;
        }
    }

    /// <summary>
    /// 表示アニメーション
    /// </summary>
    void WaitAnimation()
    {
        mPosition.x = GetStopPosX();
        InfoMsg.transform.position = mPosition;
        UpdateText();

        if (currentInfo.IsEnd())
        {
            if (this.MoveLength < textMeshDimensions.x)
            {
                mAnimationPhase = eAnimationPhase.OutScroll;
            }
            else if (currentInfo == this.PeekInfo())
            {
                mAnimationPhase = eAnimationPhase.Idle;
            }
            else
            {
                mAnimationPhase = eAnimationPhase.Out;
            }
        }
        else
        {
            currentInfo.OnUpdate();
        }
    }

    /// <summary>
    /// テキストのアウトアニメーション
    /// </summary>
    void OutAnimation()
    {
        mCounter += Time.deltaTime;
        UpdateText();

        if (AnimationTime <= mCounter)
        {
            mCounter = 0.0f;
            this.StartAnimation();
        }
        else
        {
            mPosition.x = -Mathf.Sin(mCounter * PI_HALF / AnimationTime) * screenWidth;
            InfoMsg.transform.position = mPosition;
        }
    }

    /// <summary>
    /// スクロールアニメーション
    /// </summary>
    void OutScrollAnimation()
    {
        UpdateText();

        if (mPosition.x < -textMeshDimensions.x - 10.0f)
        {
            mCounter += Time.deltaTime;
            if (1.0f < mCounter)
            {
                currentInfo.OnDisappear();
                mCounter = 0.0f;
                this.StartAnimation();
            }
        }
        else
        {
            mPosition.x -= Time.deltaTime * ScrollSpeed * screenWidth;
            InfoMsg.transform.position = mPosition;
        }
    }

    void StartAnimation()
    {
        IScrollInfo info = this.PopInfo();
        if (info == null)
        {
            info = this.CreateDefaultInfo();
        }
        else
        {
            this.PushInfo(info);
        }
        currentInfo = info;
        currentInfo.OnInitialize();

        if (string.IsNullOrEmpty(info.GetMsg()))
        {
            mAnimationPhase = eAnimationPhase.Idle;
        }
        else
        {
            mCounter = 0.0f;
            mAnimationPhase = eAnimationPhase.In;
            UpdateText();
            this.InAnimation();
        }
    }

    /// <summary>
    /// アニメーションを再開します
    /// </summary>
    public void ResumeAnimation()
    {
        if (mAnimationPhase == eAnimationPhase.None)
        {
            this.StartAnimation();
        }
        else if (mAnimationPhase == eAnimationPhase.Idle)
        {
            this.OutAnimation();
        }
    }
    #endregion

    #region messages

    /// <summary>
    /// 表示情報をリセットします
    /// </summary>
    public void ClearInfo()
    {
        mInfoQueue.Clear();
    }

    /// <summary>
    /// 表示情報をセットします
    /// </summary>
    /// <param name="info">インフォメーション</param>
    public void PushInfo(IScrollInfo info, bool initTicker = false )
    {
        if (info == null)
        {
            return;
        }
        
        if(initTicker)
        {
            var list = new List<IScrollInfo>();
            for(int i = 0, max = mInfoQueue.Count; i < max; i++)
            {
                list.Add(mInfoQueue.Dequeue());
            }
            list.Add(info);
            list.Reverse();
            for(int i = 0; i < list.Count; i++)
            {
                mInfoQueue.Enqueue(list[i]);
            }
        }
        else
        {
            if(info.IsTicker())
                return;
            mInfoQueue.Enqueue(info);
        }
    }

    /// <summary>
    /// 表示情報をひとつ取り出します
    /// </summary>
    /// <returns>インフォメーション</returns>
    IScrollInfo PopInfo()
    {
        for (int i=0; i<mInfoQueue.Count; i++)
        {
            IScrollInfo info = mInfoQueue.Dequeue();
            if (info.IsValid())
            {
                return info;
            }
            mInfoQueue.Enqueue(info);
        }
        return null;
    }

    /// <summary>
    /// 表示情報を先頭を参照します
    /// </summary>
    /// <returns>インフォメーション</returns>
    IScrollInfo PeekInfo()
    {
        for (int i=0; i<mInfoQueue.Count; i++)
        {
            IScrollInfo info = mInfoQueue.Peek();
            if (info.IsValid())
            {
                return info;
            }
            mInfoQueue.Enqueue(mInfoQueue.Dequeue());
        }
        return null;
    }
    
    
    /// <summary>
    /// インフォ情報にティッカーが入っているか取得します。
    /// </summary>
    public bool IsTickerInQueue()
    {
        foreach(var mdl in mInfoQueue)
        {
            if(mdl.IsTicker())
                return true;
        }
        return false;
    }
    
    #endregion

    #region UIInfoBarController

    /// <summary>
    /// テキストを更新します。
    /// </summary>
    private void UpdateText()
    {
        string msg = currentInfo.GetMsg();

        if (mInfoMsg.text != msg)
        {
            mInfoMsg.text = msg;
            mInfoMsg.Commit();
            textMeshDimensions = (Vector2)mInfoMsg.GetEstimatedMeshBoundsForString(msg).size;
        }
    }

    /// <summary>
    /// テキストを押された際の処理です。
    /// </summary>
    /// <param name="obj"></param>
    void ReceiveMessage(GameObject obj)
    {
        if (GameManager.Instance.IsPlayTutorial)
        {
            return;
        }
        if (currentInfo != null && !string.IsNullOrEmpty(currentInfo.GetUrl()))
        {
            DialogManager.Instance.ShowWebView(currentInfo.GetUrl());
        }
    }

    /// <summary>
    /// デフォルトのインフォ
    /// </summary>
    /// <returns>インフォ</returns>
    IScrollInfo CreateDefaultInfo()
    {
        UIScrollInfoController info = new UIScrollInfoController();
        ScrollInfoModel model = new ScrollInfoModel();
        model.msg = StringUtility.INFOMATION_BAR_DEFAULT_MSG;
        model.url = StringUtility.INFOMATION_BAR_DEFAULT_URL;
        info.Setup(model);
        return info;
    }

    /// <summary>
    /// BPフィーバーアラート
    /// </summary>
    /// <returns>インフォ</returns>
    IScrollInfo CreateBpFeverInfo()
    {
        UIBpFeverScrollInfoController info = new UIBpFeverScrollInfoController();
        return info;
    }

    /// <summary>
    /// お互いのログイン状況を報せるメッセージ
    /// </summary>
    /// <returns>インフォ</returns>
    UIGvmLogScrollInfoController CreateGvmInfo()
    {
        UIGvmLogScrollInfoController info = new UIGvmLogScrollInfoController();
        return info;
    }

    /// <summary>
    /// ダンジョン解放
    /// </summary>
    /// <returns>インフォ</returns>
    UIReleasedDungeonScrollInfoController CreateReleasedDungeonInfo()
    {
        UIReleasedDungeonScrollInfoController info = new UIReleasedDungeonScrollInfoController();
        return info;
    }

    #endregion

    #region ティッカー表示関連 

    
    /// <summary>クープマップでのお知らせティッカー作成</summary>
    private UICoopMapTickerScrollInfoController CreateCoopMapTicker( TickerReqMdl _mdl )
    {
        var info = new UICoopMapTickerScrollInfoController(  );
        info.Setup( _mdl );
        return info;
    }
    
    
    /// <summary>ティッカー表示要求</summary>
    public void ReqTicker( UITickerController.eType _type,
                           ulong _uid = 0,
                           string _prm0 = "", string _prm1 = "",
                           string _prm2 = "", string _prm3 = "" )
    {
        var id = UITickerController.GetId( _type );
        var priority = UITickerController.GetPriorityMenu( _type );
        var mdl = getEmptyTickerReqMdl(  );
        mdl.SetUp( id, _uid, priority, _prm0, _prm1, _prm2, _prm3  );
        m_reqTickerActList.Add( mdl );
        m_reqTickerActList.Sort( SortTickerReq );
    }
    
    
    /// <summary>ティッカー優先順位ソート</summary>
    private int SortTickerReq( TickerReqMdl a, TickerReqMdl b )
    {
        var prio =  a.m_priority - b.m_priority;
        if( prio != 0 )
            return prio;
        return a.m_addOrder - b.m_addOrder;
    }
    
    
    /// <summary>空きTickerReqMdlの取得</summary>
    private TickerReqMdl getEmptyTickerReqMdl(  )
    {
        for( int i=0; i<m_reqTickerBufList.Count; i++ )
        {
            if( !m_reqTickerBufList[i].m_use )
                return m_reqTickerBufList[i];
        }
        var mdl = new TickerReqMdl();
        m_reqTickerBufList.Add( mdl );
        return mdl;
    }
    
    
    /// <summary>ティッカー表示の更新</summary>
    private void updateTicker(  )
    {
        // アクティブなティッカー情報が無い場合
        if( (m_actTicker == null || m_actTicker != null && m_actTicker.IsEnd() ) )
        {
            // 表示リクエスト情報が無い場合は、周期でお知らせを要求する
            if( m_reqTickerActList.Count == 0 )
            {
                m_nonTickerElapsedTime += Time.deltaTime;
                
                if( m_nonTickerElapsedTime > TICKER_LOOP_TIME )
                {
                    // Exp2倍セール
                    if(MpManager.Instance != null && MpManager.Instance.mp_status.status == MpPlayStat.InRoom)
                    {
                        if(UserManager.Instance != null)
                        {
                            int myRank = UserManager.Instance.User.Lv;
                            if(myRank <= 50)
                            {
                                ReqTicker(UITickerController.eType.MAP_RANK50_EXP);
                            }
                            else if(myRank > 50 && myRank <= 100)
                            {
                                ReqTicker(UITickerController.eType.MAP_RANK100_EXP);
                            }
                            else if(myRank > 100 && myRank <= 150)
                            {
                                ReqTicker(UITickerController.eType.MAP_RANK150_EXP);
                            }
                        }
                        if( MpUtility.IsRoomStatusValid(  ) )
                        {
                            var endEventData = MpManager.Instance.roomStat.room.EndAt;
                            var masterData = MasterManager.Instance.GetMp( MpManager.Instance.event_id );
                            if(masterData != null && masterData.EndAt < endEventData)
                            {
                                endEventData = masterData.EndAt;
                            }
                            ReqTicker( UITickerController.eType.MAP_ROOM_TIME_LIMIT, 0,
                                       endEventData.Month.ToString(),
                                       endEventData.Day.ToString(),
                                       endEventData.Hour.ToString(),
                                       endEventData.Minute.ToString( "D2" ) );
                        }
                    }
                    
                    
                    
                    m_nonTickerElapsedTime = 0;
                }
            }
            // 表示リクエスト情報がある場合はインフォに追加して次の表示情報にする
            else
            {
                var tickerReqMdl = m_reqTickerActList[0];
                m_actTicker = CreateCoopMapTicker( tickerReqMdl );
                if( m_actTicker != null )
                {
                    PushInfo( m_actTicker, true );
                    m_nonTickerElapsedTime = 0;
                }
                tickerReqMdl.m_use = false;
                
                m_reqTickerActList.RemoveAt(0);
            }

        }

    }
    
    
    
    
    /// <summary>ティッカー表示周期（秒）</summary>
    private static float TICKER_LOOP_TIME = 30;
    
    
    /// <summary>ティッカー表示用リクエストモデル</summary>
    public class TickerReqMdl
    {
        public bool m_use = false;                              ///< 使用中
        public int m_ticker_id = -1;                            ///< Id
        public ulong m_uid = 0;                                 ///< uid
        public int m_priority = -1;                             ///< 優先度
        public StringBuilder m_prm0 = new StringBuilder( 64 );  ///< prm0
        public StringBuilder m_prm1 = new StringBuilder( 64 );  ///< prm1
        public StringBuilder m_prm2 = new StringBuilder( 64 );  ///< prm2
        public StringBuilder m_prm3 = new StringBuilder( 64 );  ///< prm3
        public int m_addOrder = int.MaxValue;                   ///< 登録順番
        
        
        /// <summary>初期化</summary>
        public TickerReqMdl( int _ticer_id, ulong _uid, int _priority,
                             string _prm0, string _prm1, string _prm2, string _prm3 )
        {
            SetUp( _ticer_id, _uid, _priority, _prm0, _prm1, _prm2, _prm3 );
        }
        
        
        /// <summary>初期化</summary>
        public TickerReqMdl()
        {
            m_use = false;
            m_ticker_id = -1;
            m_uid = 0;
            m_priority = -1;
            m_prm0.Length = 0;
            m_prm1.Length = 0;
            m_prm2.Length = 0;
            m_prm3.Length = 0;
            m_addOrder = UITickerController.AddOrder;
        }
        
        
        /// <summary>セットアップ</summary>
        public void SetUp( int _ticer_id, ulong _uid, int _priority,
                           string _prm0, string _prm1, string _prm2, string _prm3 )
        {
            m_use = true;
            m_ticker_id = _ticer_id;
            m_uid = _uid;
            m_priority = _priority;
            m_prm0.Length = 0;
            m_prm0.Append( _prm0 );
            m_prm1.Length = 0;
            m_prm1.Append( _prm1 );
            m_prm2.Length = 0;
            m_prm2.Append( _prm2 );
            m_prm3.Length = 0;
            m_prm3.Append( _prm3 );
            m_addOrder = UITickerController.AddOrder;
        }
    }
    
    
    private System.Collections.Generic.List<TickerReqMdl> m_reqTickerActList = new System.Collections.Generic.List<TickerReqMdl>();                  ///< 表示要求リスト
    private System.Collections.Generic.List<TickerReqMdl> m_reqTickerBufList = new System.Collections.Generic.List<TickerReqMdl>( 10 ); ///< 表示要求バッファ
    
    private UICoopMapTickerScrollInfoController m_actTicker = null;         ///< アクティブティッカー
    private float m_nonTickerElapsedTime = 0;                               ///< 表示経過時間(ティッカー無し)
    #endregion /ティッカー表示関連 

    #region action
    delegate void UIInfoBarAction();
    UIInfoBarAction[] actions;
    #endregion /メッセージ/アクション
#endif
}
