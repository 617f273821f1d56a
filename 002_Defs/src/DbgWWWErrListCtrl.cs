/*
 * Builds a debug list of known server error codes. Start creates one row for each entry of the
 * static m_data table, and each row's two buttons append that code with an OK or NG flag to
 * m_pushErrList. Update then redraws that list as text every frame. PushErrList hands out the same
 * List instance, so outside readers see, and can change, exactly what the buttons queued. The
 * clear button empties that list. cErrApi is a separate countdown helper that its owner must tick
 * through Update until IsEnd turns true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

///////////////////////////////////////////////////////////
/// DbgWWWErrListCtrl
///////////////////////////////////////////////////////////
public class DbgWWWErrListCtrl : MonoBehaviour {
    /// <summary>
    /// Row of the lookup table: an error code paired with the label shown next to it. It is only
    /// read through getData.
    /// </summary>
    private class cErrData {
        public int      m_id;
        public string   m_desc;
        public cErrData( int _id, string _desc ) {
            m_id	= _id;
            m_desc	= _desc;
        }
    }

    /// <summary>
    /// One queued button press: the error code and whether the OK (true) or NG (false) button
    /// produced it. Entries keep press order, and duplicates are kept.
    /// </summary>
    public class cPushErr{
        public int	m_id;
        public bool	m_btn;
        public cPushErr( int _id, bool _btn ) {
            m_id    = _id;
            m_btn   = _btn;
        }
    }

    // htmlで時間が止まってるので
    public class cErrApi {
        /// <summary>
        /// Default lifetime in seconds, used when the constructor gets no third argument.
        /// </summary>
        public const float WAIT_TIME= 20.0f;

        private string  m_api   = string.Empty;
        private int     m_id    = 0;
        /// <summary>
        /// Seconds left before IsEnd turns true. Update counts it down, and it may go below zero.
        /// </summary>
        private float   m_wait  = 0.0f;
        private bool    m_end   = false;

        // API名、エラーID、切るまでの時間
        public cErrApi( string _api, int _id, float _wait = WAIT_TIME ) {
            m_api   = _api;
            m_id    = _id;
            m_wait  = _wait;
            m_end   = false;
        }
        //-----------------------------------------------

        /// <summary>アクセサ：API名</summary>
        public string API{ get{ return m_api; } }
        /// <summary>アクセサ：エラーID</summary>
        public int    ID { get{ return m_id;  } }
        /// <summary>アクセサ：終了フラグ</summary>
        public bool   IsEnd { get{ return m_end; } } 

        /// <summary>Update</summary>
        public void Update() {
            // The unscaled delta keeps the countdown running while Time.timeScale is 0, for
            // example while a debug window has paused the game.
            m_wait -= Time.unscaledDeltaTime;
            // Once set, m_end is never cleared, so IsEnd stays true even if Update keeps being
            // called. Example: with the default 20 seconds at 60 frames per second, it turns true
            // after about 1200 calls.
            if( m_wait <= 0.0f ) {
                m_end = true;
            }
        }
    }
    //-----------------------------------------------
    private static cErrData[]   m_data  = new cErrData[] {
        new cErrData( 20600005, "[P] signed_dataのjson_encodeしたデータが空" ),
        new cErrData( 20600006, "[P] レシートデータのproductIdに”.rew”がついていない" ),
        new cErrData( 20600007, "[P] レシートデータのproductIdに対応するマスターが存在しない" ),
        new cErrData( 20600008, "[P] マスターデータのcontentsカラムの値が空" ),
        new cErrData( 20600009, "[P] レシートデータのpurchaseStateが0以外" ),

        new cErrData( 20000000, "クライアントバージョン更新あり" ),
        new cErrData( 20000002, "強制タイトル戻し" ),
        new cErrData( 10000000, "メンテナンス中" ),
        new cErrData(   100000, "日付がかわった" ),
        new cErrData( 20010007, "ユーザー凍結中" ),
        new cErrData(-10000010, "タイムアウト" ),

        // 協力イベントAPI
        new cErrData( 70000000, "協力イベント：サーバエラー" ),
        new cErrData( 70000100, "協力イベント：サーバデータエラー" ),
        new cErrData( 70000101, "協力イベント：サーバがJSONデコードに失敗" ),
        new cErrData( 70000102, "協力イベント：サーバがJSONエンコードに失敗" ),
        new cErrData( 70000200, "協力イベント：サーバ：FW失敗" ),
        new cErrData( 70000900, "協力イベント：ダミーAPIに失敗" ),
        new cErrData( 70010000, "協力イベント：パラメータエラー" ),
        new cErrData( 70010100, "協力イベント：パラメータが不十分" ),
        new cErrData( 70010200, "協力イベント：データの不一致" ),
        new cErrData( 70020000, "協力イベント：不正なイベントID" ),
        new cErrData( 70020100, "協力イベント：期間外" ),
        new cErrData( 70100000, "協力イベント：マッチング状態が見つからない" ),
        new cErrData( 70100100, "協力イベント：マッチング状態エラー" ),
        new cErrData( 70100110, "協力イベント：マッチング状態が準備完了ではない" ),
        new cErrData( 70100120, "協力イベント：ルームに参加していない" ),
        new cErrData( 70100130, "協力イベント：待機中ではない" ),
        new cErrData( 70100140, "協力イベント：キックされたステータス" ),
        new cErrData( 70100200, "協力イベント：ユーザーが見つからない" ),
        new cErrData( 70200000, "協力イベント：ルームが見つからない" ),
        new cErrData( 70200100, "協力イベント：ルーム期限切れ" ),
        new cErrData( 70200200, "協力イベント：ルーム入室が許可されていない" ),
        new cErrData( 70200300, "協力イベント：ルームが解散可能な時間に達していない" ),
        new cErrData( 70200400, "協力イベント：砦が攻略済みである" ),
        new cErrData( 70200500, "協力イベント：部屋入室条件に適応しない" ),
        new cErrData( 70300000, "協力イベント：ルーム参加数が満員である" ),
        new cErrData( 70300100, "協力イベント：ルーム参加者が見つからない" ),
        new cErrData( 70300200, "協力イベント：既に宝箱受取済み" ),
        new cErrData( 70400100, "協力イベント：すでにダンジョン潜入中" ),
        new cErrData( 70400101, "協力イベント：すでにダンジョンクリア済み" ),
        new cErrData( 70400200, "協力イベント：クリア情報APIのパラメータイベントIDが異なる" ),
        new cErrData( 70400201, "協力イベント：クリア情報APIのパラメータハッシュが異なる" ),
        new cErrData( 70400400, "協力イベント：隠しマス未開放エラー(空きマス、砦共通)" ),
        new cErrData( 70400300, "協力イベント：その他のRecoverDataエラー" ),
        new cErrData( 70500100, "協力イベント：すでに砦ボスを撃破済み" ),
        new cErrData( 70600100, "協力イベント：スタミナが不十分である" ),
        new cErrData( 70700000, "協力イベント：進行可能なマスより先の潜入を試みた" ),

        // ガチャAPI
        new cErrData( 20070001, "ガチャ：ガチャ実行に失敗" ),
        new cErrData( 20070002, "ガチャ：ガチャ実行にポイントが足りない" ),
        new cErrData( 20070003, "ガチャ：ガチャ実行に必要なアイテムが足りない" ),
        new cErrData( 20070004, "ガチャ：ガチャ実行にモンスターボックスが満タン" ),
        new cErrData( 20070005, "ガチャ：ガチャ緊急停止エラー" ),
        new cErrData( 20070006, "ガチャ：ガチャ情報が存在しない" ),
        new cErrData( 20070007, "ガチャ：サーバとクライアントのユーザ所持アイテム数が一致しない" ),
        new cErrData( 20070008, "ガチャ：ガチャおすすめモンスター情報が存在しない" ),
        new cErrData( 20070009, "ガチャ：プレミアムガチャの解放条件がマッチしない" ),
        new cErrData( 20070010, "ガチャ：ガチャに対応したラインナップが存在しない" ),
        new cErrData( 20070011, "ガチャ：ベースのレアガチャのマスタが存在しない" ),
        new cErrData( 20070012, "ガチャ：リクエストのガチャID及びボーナスタイプが有効ではない" ),
        new cErrData( 20070013, "ガチャ：確定したモンスター(ソウル)がガチャの対象外の状態" ),
        new cErrData( 20070014, "ガチャ：ユーザのチュートリアル状態が不正(-1または1100以上）" ),
        new cErrData( 20070015, "ガチャ：ガチャの回数制限オーバー" ),

        new cErrData( 22100001, "モンスター：宝玉化失敗" ),

        new cErrData( 20040001, "モンスター：育成失敗" ),
        new cErrData( 20050001, "モンスター：進化/覚醒失敗" ),
    };
    //-----------------------------------------------
    public GameObject   m_itemObj   = null;
    /// <summary>
    /// These six fields only point at the parts of the most recently created row, because addBtn
    /// overwrites them for each row. The click listeners capture the id rather than these fields,
    /// so every row still reports its own code.
    /// </summary>
    private GameObject  m_playBtnObj= null;
    private GameObject  m_pushBtnObj= null;
    private GameObject  m_txtObj    = null;
    private Button      m_playBtn   = null;
    private Button      m_pushBtn   = null;
    private Text        m_txt       = null;
    
    /// <summary>
    /// Update writes to this Text every frame, so it must be assigned.
    /// </summary>
    public Text         m_reqListTxt    = null;
    /// <summary>
    /// Start reads a Button component from this object and from m_reqClearBtnObj, so both must be
    /// assigned and carry one.
    /// </summary>
    public GameObject   m_reqAllBtnObj  = null;
    private Button      m_reqAllBtn     = null;
    public GameObject   m_reqClearBtnObj= null;
    private Button      m_reqClearBtn   = null;

    private List<cPushErr>  m_pushErrList = new List<cPushErr>(); // リクエスト中のエラーIDリスト

    //-----------------------------------------------
    /// <summary>PushErrList</summary>
    public List<cPushErr> PushErrList{ get{ return m_pushErrList; } }

    //-----------------------------------------------
    /// <summary>Start</summary>
    private void Start() {
        // Rows are created in table order, so the on-screen order matches m_data.
        for( int i=0; i<m_data.Length; i++ ) {
            addBtn( m_data[i].m_id );
        }
        m_reqAllBtn = m_reqAllBtnObj.GetComponent<Button>();
        m_reqAllBtn.onClick.AddListener(()=>{ ReqSetButton(); });           

        m_reqClearBtn = m_reqClearBtnObj.GetComponent<Button>();
        m_reqClearBtn.onClick.AddListener(()=>{ ReqClearButton(); }); 
    }

    //-----------------------------------------------
	/// <summary>Update</summary>
	private void Update () {

        // The text is rebuilt from scratch each frame, so an empty list shows an empty label.
        // Example: entries (100000, OK) and (-10000010, NG) give "00100000(OK) → -10000010(NG) →
        // ", with an arrow after the last entry as well.
        string strTmp = string.Empty;
        for( int i=0; i<m_pushErrList.Count; i++ ) {

            string strBtn = string.Empty;
            if( m_pushErrList[i].m_btn ) {
                strBtn = "OK";
            }else {
                strBtn = "NG";
            }

            // D8 pads to eight digits with leading zeros, so 100000 prints as 00100000. Longer
            // codes and the minus sign print in full.
            strTmp += m_pushErrList[i].m_id.ToString("D8") + "(" 
                      + strBtn + ") → ";
        }
        m_reqListTxt.text = strTmp;
	}

    //-----------------------------------------------
    /// <summary>getData</summary>
    private cErrData getData( int _id ) {

        // Linear search that returns the first entry with a matching code, or null when none
        // matches.
        for( int i=0; i<m_data.Length; i++ ) {
            if( m_data[i].m_id == _id ) {
                return m_data[i];
            }
        }
        return null;
    }

    //-----------------------------------------------
    /// <summary>addBtn</summary>
    private void addBtn( int _id ) {

        cErrData data = getData( _id );
        // Start passes only codes taken from m_data, so each of its calls finds an entry here.
        if( data == null ) { return; }

        // m_itemObj is the row template and must contain children named PlayBtn, PushBtn and Text.
        // Otherwise Find returns null and the gameObject access below throws.
        GameObject obj = GameObject.Instantiate( m_itemObj );
        obj.transform.SetParent( transform );
        // Scale is reset to 1 after reparenting so the row keeps its template size under this
        // object.
        obj.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

        m_playBtnObj    = obj.transform.Find("PlayBtn").gameObject;
        m_pushBtnObj    = obj.transform.Find("PushBtn").gameObject;
        m_txtObj        = obj.transform.Find("Text").gameObject;

        m_playBtn   = m_playBtnObj.GetComponent<Button>();
        m_pushBtn   = m_pushBtnObj.GetComponent<Button>();
        m_txt       = m_txtObj.GetComponent<Text>();

        m_txt.text = "[" + _id.ToString("D8") + "]" + data.m_desc;

        // PlayBtn queues the code as OK, and PushBtn queues it as NG.
        m_playBtn.onClick.AddListener(()=>{ OKButton( _id ); });
        m_pushBtn.onClick.AddListener(()=>{ NGButton( _id ); });        
    }

    //-----------------------------------------------
    /// <summary>OKButton</summary>
    public void OKButton( int _id ) {

        // There is no duplicate check, so pressing the same row twice queues two entries.
        m_pushErrList.Add( new cPushErr( _id, true ) ); // 送信
    }

    //-----------------------------------------------
    /// <summary>NGButton</summary>
    public void NGButton( int _id ) {

        m_pushErrList.Add( new cPushErr( _id, false ) ); // 送信
    }

    //-----------------------------------------------
    /// <summary>ReqSetButton</summary>　
    public void ReqSetButton() {
    }

    //-----------------------------------------------
    /// <summary>ReqClearButton</summary>　
    public void ReqClearButton() {
        
        // The list is cleared in place, so anyone holding it through PushErrList sees it emptied
        // too.
        if( m_pushErrList != null ) {
            m_pushErrList.Clear();
        }

    }
}
