/*
 * State machine that blurs the screen. It captures the screen into a texture and draws it on a
 * split mesh that is scaled up and made translucent. It recaptures a set number of times, then
 * fades the mesh out and destroys it. Start moves it to INIT with a parameter set, the owner calls
 * Update each frame with the elapsed time, and callers poll State for END. After each state step,
 * updateAnim rotates and grows the mesh by fixed amounts.
 */
using System ;
using UnityEngine;

/// <summary>
/// 画面ブラー演出クラス
/// </summary>
[System.Serializable]
public class ScreenBlur
{
    private GameObject      m_rootObj = null;       //!< ブラー演出の親となるオブジェクト

    public eState           State { get { return m_state; } }   //!<状態取得
    private eState          m_state = eState.WAIT ; //!< 内部状態
    /// <summary>
    /// Counts completed waits since the first capture; it is compared with Param.m_capNum.
    /// </summary>
    private int             m_capCnt = 0 ;          //!< キャプチャ回数

    private DivMeshRoot     m_divMeshRoot = null ;  //!< 分割メッシュルート

    private Texture2D       m_tex = null;           //!< 画面テクスチャ

    /// <summary>
    /// BLUR_WAIT uses this as its interval timer and OUT as its fade timer; each transition into
    /// those states resets it.
    /// </summary>
    private float           m_wait = 0f;            //!< 汎用待ち

    /// <summary>
    /// 演出パラメータクラス
    /// </summary>
    [System.Serializable]
    public class Param
    {
        public int m_capNum = 10;           //!< キャプチャ回数
        public float m_interval = 0.01f;    //!< ブラー演出間隔
        public float m_addScale = 0.04f;    //!< ブラー演出大きさ倍率
        public float m_fadeOutTime = 4f;    //!< フェードアウト時間
        public float m_blurAlpha = 0.7f;    //!< ブラー演出透明度
        /// <summary>
        /// Fraction of 1024 × 1024 passed to the capture call; 0.2 gives 209,715.
        /// </summary>
        public float m_texMemSize = 0.2f;   //!< テクスチャメモリの使用量

        public float m_rotAnim = 0f;        //!< 回転アニメ
        public float m_sclAnim = 0f;        //!< 拡大アニメ

        public Param() { }
        public Param( int _capNum, float _interval, float _addScale, float _fadeOutTime,
                      float _blurAlpha, float _texMemSize, 
                      float _rotAnim, float _sclAnim )
        {
            m_capNum        = _capNum;
            m_interval      = _interval;
            m_addScale      = _addScale;
            m_fadeOutTime   = _fadeOutTime;
            m_blurAlpha     = _blurAlpha;
            m_texMemSize    = _texMemSize;
            m_rotAnim       = _rotAnim;
            m_sclAnim       = _sclAnim;
        }
    }
    private Param m_prm = null ;

    // state
    public enum eState
    {
        WAIT = 0,           //!< 待機状態
        INIT,               //!< 初期化
        BLUR_INIT,          //!< ブラー初期化
        BLUR_WAIT,          //!< ブラー演出
        OUT,                //!< フェードアウト 
        END,                //!< 終了
    };

    //------------------------------------------------------------------------
    /*!
     *  @brief      コンストラクタ
     *  @param[in]  GameObject _rootObj ;   ブラー演出の親となるオブジェクト
     *  @retval     None
     */
    public ScreenBlur(GameObject _rootObj)
    {
        m_rootObj = _rootObj;
    }

    //------------------------------------------------------------------------
    /*!
     *  @brief      待機状態→開始状態に遷移
     *  @param[in]  _prm 演出パラメータ
     *  @retval     None
     */
    public void Start(Param _prm)
    {
        // A null parameter set leaves the state unchanged.
        if (_prm == null)
        {
            return;
        }
        m_prm = _prm;

        // Works from any state: after END it runs a new blur, and mid-run it restarts at INIT,
        // which replaces the existing mesh.
        m_state = eState.INIT;
    }

    //------------------------------------------------------------------------
    /*!
     *  @brief      更新
     *  @param[in]  float _deltaTime ;   経過時間
     *  @retval     None
     */
    public void Update(float _deltaTime)
    {
        switch (m_state)
        {
            case eState.WAIT:
                {
                    // 特に処理なし
                }
                break ;
            case eState.INIT:
                {
                    // スクリーンキャプチャ
                    m_tex = ScreenCapture.Captuer( (int)(1024f * 1024f * m_prm.m_texMemSize) );
                    // A failed capture leaves the state at INIT, so the next Update tries again.
                    if ( m_tex != null )
                    {
                        // 分割数をセット
                        int width = (int)GameManager.Instance.GetScaledScreen().x;
                        int height = (int)GameManager.Instance.GetScaledScreen().y;
                        // Unlike CaptureEfc, the aspect here compares the scaled height with the
                        // screen height from GameManager.
                        float aspect = GameManager.Instance.GetScaledScreen().y / GameManager.Instance.GetScreen().y;

                        // 既存メッシュがあったら破棄
                        if (m_divMeshRoot != null)
                        {
                            m_divMeshRoot.Destroy();
                        }
                        
                        // スクリーンキャプチャに成功
                        m_divMeshRoot       = DivMeshGenerator.Generate( width, height, aspect, m_tex, null, m_rootObj, "Game" );
                        m_divMeshRoot.m_rootObj.transform.localPosition = new Vector3(0f, 0f, -10f);

                        // 拡大演出
                        Vector3 vec = m_divMeshRoot.m_rootObj.transform.localScale;
                        // Adds m_addScale to the current scale, so a scale of 1 becomes 1.04 with
                        // the default; z is kept at 1.
                        m_divMeshRoot.m_rootObj.transform.localScale = new Vector3(
                                                                                   vec.x + m_prm.m_addScale,
                                                                                   vec.y + m_prm.m_addScale,
                                                                                   1f );
                        m_divMeshRoot.SetColor(new Color(1f, 1f, 1f, m_prm.m_blurAlpha));

                        m_wait      = 0f;
                        // With the default m_capNum of 10 this gives 10 captures in all: this one
                        // and nine in BLUR_INIT before OUT.
                        m_capCnt    = 0 ;

                        // ブラー待機状態へ遷移する
                        m_state = eState.BLUR_WAIT;
                    }
                }
                break;
            case eState.BLUR_INIT:
                {
                    // スクリーンキャプチャ
                    if (m_tex != null)
                    {
                        // 古いテクスチャ削除
                        GameObject.Destroy(m_tex);
                        m_tex = null;
                    }
                    m_tex = ScreenCapture.Captuer((int)(1024f * 1024f * m_prm.m_texMemSize));
                    // The new capture replaces the mesh texture without rebuilding the mesh, so
                    // its scale and alpha carry over.
                    m_divMeshRoot.SetTexture(m_tex);

                    m_wait = 0f;

                    // ブラー待機状態へ遷移する
                    m_state = eState.BLUR_WAIT;
                }
                break;
            case eState.BLUR_WAIT:
                {
                    m_wait += _deltaTime;
                    // With the default 0.01 s interval, a 60 fps frame of about 0.0167 s passes
                    // this check in one call.
                    if (m_wait < m_prm.m_interval)
                    {
                        break;
                    }

                    // カウントアップ
                    m_capCnt++;

                    // キャプチャ回数終了判定
                    if (m_capCnt >= m_prm.m_capNum)
                    {
                        // The fade timer restarts here. BLUR_WAIT does not reset m_wait on its way
                        // to BLUR_INIT, because BLUR_INIT does.
                        m_state = eState.OUT;
                        m_wait = 0f;
                    }
                    else
                    {
                        m_state = eState.BLUR_INIT;
                    }

                }
                break ;
            case eState.OUT:
                {
                    m_wait += _deltaTime;
                    if (m_wait < m_prm.m_fadeOutTime)
                    {
                        // 透明度計算
                        float t = m_wait / m_prm.m_fadeOutTime;
                        // Alpha falls linearly from m_blurAlpha: with the defaults of 0.7 and 4 s,
                        // it is 0.525 after 1 s.
                        float alpha = Mathf.Lerp(m_prm.m_blurAlpha, 0.0f, t);
                        m_divMeshRoot.SetColor(new Color(1f, 1f, 1f, alpha));
                    }
                    else
                    {
                        // 各種後始末処理
                        // 透明度処理
                        m_divMeshRoot.SetColor(new Color(1f, 1f, 1f, 0f));
                        if (m_tex != null)
                        {
                            // 古いテクスチャ削除
                            GameObject.Destroy(m_tex);
                            m_tex = null;
                        }
                        // Once the mesh is gone, updateAnim stops, and State stays END until Start
                        // is called.
                        m_divMeshRoot.Destroy();
                        m_divMeshRoot = null;
                        m_state = eState.END;
                    }

                }
                break;
            case eState.END:
                {

                }
                break ;
            default:
                break ;
        }

        // 演出自体のアニメーション処理
        updateAnim();
    }

    /// <summary>
    /// 演出自体のアニメーション処理
    /// </summary>
    private void updateAnim()
    {
        // Runs only while a mesh exists, which also means Start has supplied m_prm.
        if (m_divMeshRoot != null && m_divMeshRoot.m_rootObj != null)
        {
            // 回転
            m_divMeshRoot.m_rootObj.transform.Rotate( new Vector3( 0f, 0f, m_prm.m_rotAnim ) );
            
            // 拡大アニメ
            Vector3 vec = m_divMeshRoot.m_rootObj.transform.localScale;
            m_divMeshRoot.m_rootObj.transform.localScale = new Vector3(vec.x + m_prm.m_sclAnim,
                                                                       vec.y + m_prm.m_sclAnim,
                                                                       1f);
        }
    }

}
