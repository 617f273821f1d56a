/*
 * Builds a mesh of six horizontal strips that fill a width-by-height rectangle, given a camera and
 * a screen size. Vertex alpha is 1 only on the top edge and 0 everywhere else, so only the top
 * strip gets a gradient. Create must run before LateUpdate does anything. After Create, LateUpdate
 * keeps the object at the camera's x and y and cancels parent scaling, so the world scale stays at
 * m_defaultScale. Destroy removes the components so that Create can run again.
 */
using UnityEngine;

/*
 ************************************
 *
 *	フルスクリーン演出.
 *
 ************************************
 */
public class EfcQuad : MonoBehaviour {
	//================================================================
	// パブリック.
	//================================================================
	public Material m_mat;
	//================================================================
	// プライベート.
	//================================================================
    private bool m_init;
    private Vector3[] m_vtxBuf;
    private int[] m_idxBuf;
    private Color[] m_colBuf;
    private MeshRenderer m_renderer;
    private Mesh m_mesh;

    private Camera m_cam;
    /// <summary>
    /// Number of strips. The buffers hold four vertices and six indices per strip.
    /// </summary>
    private int m_polyNum = 6;//頂点数.
    public float m_range = 1600;
    public Color m_col = new Color(1,1,1,1);

    /// <summary>
    /// Screen size from the last Create. It stays (0,0) until then, so DebugCreate before any
    /// Create builds a zero-size mesh.
    /// </summary>
    private Vector2 m_screen = new Vector2(0,0);
    /// <summary>
    /// Starts at zero and is set to (1,1,1) in Start. Unity runs Start before the first LateUpdate.
    /// </summary>
    private Vector3 m_defaultScale = new Vector3(0, 0, 0);

	//================================================================
	// プライベート - メソッド.
	//================================================================
    /***********************************************************
    * 初期化.
    ***********************************************************/
    //既定の関数 開始前.
    private void Start(){
        m_defaultScale = new Vector3(1, 1, 1);
    }
    /***********************************************************
    * デバッグ生成.
    ***********************************************************/
    public Camera m_dbgCam;
    /// <summary>
    /// Lets Create be run from the inspector's context menu with m_dbgCam and the stored screen
    /// size.
    /// </summary>
    [ContextMenu("DebugCreate")]
    public void DebugCreate() {
        this.Create(m_dbgCam, m_screen);
    }
    /***********************************************************
    * 生成.
    *
    * _cam          :生成を行うカメラ.
    * _screen       :生成するスクリーンの幅.
    ***********************************************************/
    public void Create(Camera _cam, Vector2 _screen)
    {
        // Repeat calls are ignored until Destroy clears m_init.
        if(this.m_init == true) return;

        this.m_cam      = _cam;
        this.m_screen   = _screen;

        // それぞれの値を格納．
        m_vtxBuf    = new Vector3[m_polyNum*4];
        m_idxBuf    = new int[m_polyNum*6];
        m_colBuf    = new Color[m_polyNum*4];

        // MeshRendererコンポーネントの追加.
        m_renderer = gameObject.AddComponent<MeshRenderer>();
        m_renderer.material             = m_mat;
        m_renderer.material.color       = UnityEngine.Color.white;
        m_renderer.shadowCastingMode    = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_renderer.receiveShadows       = false;
        m_renderer.useLightProbes       = false;
        m_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        float width  = _screen.x;
        float height = _screen.y;
        float hWidth  = width/2;
        float hHeight = height/2;
        // Example: a height of 1080 gives strips 180 units tall.
        float polyH = height / m_polyNum;
        // Corners of the top strip: two on the left edge and two on the right, each pair at y =
        // height and height - polyH.
        Vector2[] lb = new Vector2[4]{
            new Vector2(0, height),
            new Vector2(0, height-polyH),
            new Vector2(width, height),
            new Vector2(width, height-polyH)
        };
        // それぞれの値を格納
        for(int d = 0; d < m_polyNum; d++) {
            int _p = d * 4;
            float _offH = polyH * d;
            // Each strip moves down by polyH times its index. With 1920x1080, strip 5 spans y 180
            // to 0, so the strips together cover 0 to height.
            m_vtxBuf[_p]        = new Vector3(lb[0].x, lb[0].y - (_offH), 0);
            m_vtxBuf[_p + 1]    = new Vector3(lb[1].x, lb[1].y - (_offH), 0);
            m_vtxBuf[_p + 2]    = new Vector3(lb[2].x, lb[2].y - (_offH), 0);
            m_vtxBuf[_p + 3]    = new Vector3(lb[3].x, lb[3].y - (_offH), 0);
        }

        for(int t = 0; t < m_polyNum; t++) {
            int _p = t * 6;
            int _c = t * 4;
            // Two triangles per strip, (c+1, c, c+2) and (c+1, c+2, c+3), which share the diagonal
            // from vertex 1 to vertex 2.
            m_idxBuf[_p]        = _c + 1;
            m_idxBuf[_p + 1]    = _c;
            m_idxBuf[_p + 2]    = _c + 2;
            m_idxBuf[_p + 3]    = _c + 1;
            m_idxBuf[_p + 4]    = _c + 2;
            m_idxBuf[_p + 5]    = _c + 3;
        }

        for(int c = 0; c < m_polyNum; c++) {
            int col = c * 4;
            // Every vertex starts fully transparent, keeping the rgb of m_col.
            m_colBuf[col    ]   = new Color(m_col.r, m_col.g, m_col.b, 0.0f);
            m_colBuf[col + 1]   = new Color(m_col.r, m_col.g, m_col.b, 0.0f);
            m_colBuf[col + 2]   = new Color(m_col.r, m_col.g, m_col.b, 0.0f);
            m_colBuf[col + 3]   = new Color(m_col.r, m_col.g, m_col.b, 0.0f);
        }
        // Only the top edge of the first strip is opaque, with doubled rgb. Its alpha falls from 1
        // at y = height to 0 polyH lower, and the remaining strips stay transparent.
        m_colBuf[0]             = new Color(m_col.r*2, m_col.g*2, m_col.b*2, 1.0f);
        m_colBuf[2]             = new Color(m_col.r*2, m_col.g*2, m_col.b*2, 1.0f);

        m_mesh          = new Mesh();
        m_mesh.name     = "quad";
        m_mesh.vertices = m_vtxBuf;
        m_mesh.triangles= m_idxBuf;
        m_mesh.colors   = m_colBuf;

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = m_mesh;

        m_mesh.RecalculateNormals();
        // Bounds come from the actual vertices here, because their positions in the mesh are
        // final.
        m_mesh.RecalculateBounds();

        m_init = true;

        // Stores the camera so a later DebugCreate reuses it.
        m_dbgCam = m_cam;
    }
	/***********************************************************
     * 更新.
     ***********************************************************/
	public void Update(){
    }

	/***********************************************************
	 * 更新 - 遅延更新.
	 ***********************************************************/
	public void LateUpdate(){
		// Does nothing until a camera has been given. Destroy leaves m_cam set, so following
		// continues after Destroy.
		if(m_cam == false) return;
		
		// Only x and y follow the camera, so local vertex (0,0) sits at the camera's x,y while z
		// stays unchanged.
		transform.position = new Vector3(m_cam.transform.position.x, m_cam.transform.position.y, transform.position.z);
		var _lossscale = transform.lossyScale;
		var _local = transform.localScale;
		// Dividing by the lossy scale cancels the parents' scale. Example: under a parent scaled 2
		// with local 1, the local scale becomes 0.5 and the world scale becomes 1.
		transform.localScale = new Vector3(_local.x / _lossscale.x * m_defaultScale.x,
                                           _local.y / _lossscale.y * m_defaultScale.y,
                                           _local.z / _lossscale.z * m_defaultScale.z);
	}

    /***********************************************************
     * 削除.
     ***********************************************************/
    public void Destroy()
    {
        if(m_init == false) return;

        m_mesh.Clear();

        GameObject.DestroyImmediate(m_renderer.material);

        Destroy(GetComponent<MeshRenderer>());

        Destroy(GetComponent<MeshFilter>());

        // Lets Create run again. The one-argument Destroy calls above resolve to
        // UnityEngine.Object.Destroy, not to this method.
        m_init = false;
    }
};
