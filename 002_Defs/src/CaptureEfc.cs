/*
 * Singleton camera helper that captures the game screen into a texture and builds a split mesh
 * from it. It also hosts a ScreenBlur effect, driven from its own Update. Awake publishes the
 * instance and reads the custom camera, and Start creates the blur. Capture requests go through
 * _startCapture, which retries with a smaller memory budget chosen by getTexMemSize.
 */
using UnityEngine;

public class CaptureEfc : MonoBehaviour {
    public  GameObject      m_mainCamObj ;          //< メインカメラオブジェクト
    private tk2dCustomCamera    m_customCam ;       //< カスタムカメラ
    private const int           CAP_RETRY_MAX = 1 ; //< キャプチャリトライ回数
    private ScreenBlur      m_blur = null;          //!< 画面ブラー演出

    public static CaptureEfc        Instance { get; private set; }


    //------------------------------------------------------------------------

    void Awake()
    {
        // インスタンスセット
        Instance        = this;
        m_customCam     = m_mainCamObj.GetComponent<tk2dCustomCamera>();
    }

    //------------------------------------------------------------------------
    // Use this for initialization
    void Start () {
        m_blur = new ScreenBlur(this.gameObject);
    }
	
	// Update is called once per frame
	void Update () {
        if (m_blur != null)
        {
            m_blur.Update(Time.deltaTime);
        }
	}

    //------------------------------------------------------------------------

    /// <summary>
    /// 画面ブラー開始
    /// </summary>
    /// <param name="_prm"></param>
    public void StartBlur(ScreenBlur.Param _prm)
    {
        // The blur exists only after Start has run, so a call before then does nothing.
        if (m_blur == null)
        {
            return;
        }

        m_blur.Start(_prm);
    }

    /// <summary>
    /// ブラー終了判定
    /// </summary>
    /// <returns></returns>
    public bool IsEndBlur()
    {
        if (m_blur.State == ScreenBlur.eState.END)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// スクリーンキャプチャ
    /// テクスチャに生成
    /// </summary>
    /// <param name="_divLine">分割線情報</param>
    /// <param name="_parent">親オブジェクト</param>
    /// <returns>DivMeshRoot</returns>
    public DivMeshRoot StartCapture(DivLine[] _divLine, GameObject _parent)
    {
        DivMeshRoot capMesh = null;
        // The first attempt uses retry count 0. A null texture means both attempts failed, and
        // null is returned.
        Texture2D tex = _startCapture(0);

        if (tex != null)
        {
            // 分割数をセット
            int width   = (int)m_customCam.ScaledResolution.x;
            int height  = (int)m_customCam.ScaledResolution.y;
            // aspect is the scaled height over the target height; for example, a scaled height of
            // 960 over a target of 640 gives 1.5.
            float aspect = m_customCam.ScaledResolution.y / m_customCam.TargetResolution.y;

            // スクリーンキャプチャに成功
            capMesh = DivMeshGenerator.Generate(width, height, aspect, tex, _divLine, _parent, "Game");

            if (capMesh != null)
            {
                capMesh.m_rootObj.transform.localPosition = new Vector3(0f, 0f, -10f);
            }
        }

        return capMesh;
    }

    /// <summary>
    /// スクリーンキャプチャ実行
    /// 失敗したら再実行を行う
    /// </summary>
    /// <param name="_reTryCnt">リトライカウント</param>
    /// <returns></returns>
    private Texture2D _startCapture( int _reTryCnt )
    {
        int texMemSize = getTexMemSize(_reTryCnt);

        // ゲーム画面をスクリーンキャプチャする
        Texture2D tex = ScreenCapture.Captuer(texMemSize);

        if (tex == null)
        {
            // スクリーンキャプチャに失敗
            if (_reTryCnt < CAP_RETRY_MAX)
            {
                tex = _startCapture(_reTryCnt + 1);
            }
        }

        return tex;
    }
    //------------------------------------------------------------------------

    /// <summary>
    /// テクスチャメモリサイズ取得
    /// </summary>
    /// <param name="_reTryCnt">リトライ回数</param>
    /// <returns></returns>
    private int getTexMemSize( int _reTryCnt = 0 )
    {
        // 画面の笑サイズを割り出す
        int width = (int)GameManager.Instance.GetScaledScreen().x;
        int height = (int)GameManager.Instance.GetScaledScreen().y;

        // The budget starts at width × height × 3. For 1136 × 640 that is 2,181,120, so normal
        // mode asks for 1,090,560 and the reduced case for 436,224.
        int pixcelCnt = width * height * 3;
        float pixcelCntByte = pixcelCnt * 1.0f;

        int texMemSize = 0;
        if (GamePlayManager.Instance.EnableSimpleEffect == true)
        {
            // 簡易演出時
            texMemSize = (int)(pixcelCntByte * 0.2f);
        }
        else
        {
            // 通常演出時
            texMemSize = (int)(pixcelCntByte * 0.5f);
            // Only normal mode shrinks on retry. Simple mode already uses the 0.2 factor, so its
            // retry asks for the same size.
            if (_reTryCnt > 0)
            {
                texMemSize = (int)(pixcelCntByte * 0.2f);
            }

        }

        return texMemSize;
    }
}
