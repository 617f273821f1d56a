/*
 * Builds one mesh of light rays. Each ray is 15 vertices stacked on one random point under the
 * range square. UVs give the vertices a 3-by-5 grid, with 8 quads per ray and an alpha that fades
 * from 0.8 to 0 across the grid. Create raises the object by m_clipOff and widens the range by the
 * same amount; Destroy lowers it again. Each LateUpdate sends size, range, alpha and a looping
 * wave value to the material, and adds a steady x drift plus Perlin y sway. When x drift passes
 * -1,000,000, the ray height shrinks to zero, the drift is cleared, and the height grows back.
 */
using UnityEngine;

/*
 ************************************
 *
 *	ゴッドレイ演出.
 *
 ************************************
 */
public class EfcGodRay : MonoBehaviour {
    //================================================================
    // パブリック.
    //================================================================
    public int m_ray_num = 10;
	/// <summary>
	/// Inspector default only. Create replaces it with the given range plus m_clipOff, e.g. 1600
	/// becomes 2600.
	/// </summary>
	public float m_range = 1600;

    //速度.
    public float m_waveTime = 1;
    //移動量.
    public float m_wave_mov = -1000;
    //高さ.
    public float m_wave_h = 3;

    //光射出長さ.
    public Vector3 m_size = new Vector3(160, 10, 1);
    public Color m_col = new Color(1, 1, 1, 1);
    /// <summary>
    /// Sent to the material as _Alpha on every frame, separately from the per-vertex alpha set in
    /// Create.
    /// </summary>
    public float m_alpha = 1.0f;

	/*************************************************
	* パブリック - インスペクタ.
	*************************************************/
	public Material m_mat;

    //================================================================
    // プライベート.
    //================================================================
    private bool m_init;
    /// <summary>
    /// Per-ray mesh data: 15 entries per ray in the vertex, UV and color buffers, and 48 indices
    /// (16 triangles) in m_idxBuf.
    /// </summary>
    private Vector3[] m_vtxBuf;
    private int[] m_idxBuf;
    private Vector2[] m_uvBuf;
    private Color[] m_colBuf;
    /// <summary>
    /// Reciprocal of m_range, sent as _RangeR. With m_range 2600 it is about 0.000385.
    /// </summary>
    private float m_rangeR;
    private MeshRenderer m_renderer;
    private Mesh m_mesh;

    /// <summary>
    /// Wave progress in seconds scaled by 0.08. It runs from 0 up to m_waveTime and then restarts.
    /// </summary>
    private float m_animTimer; 
    /// <summary>
    /// Create does not set this. With its default of 0 the y sway in update is zero.
    /// </summary>
    public float m_shaking_w;
    /// <summary>
    /// Offset added to m_range and to the object's y in Create, and subtracted from y in Destroy.
    /// The two stay balanced because both methods are guarded by m_init.
    /// </summary>
    private float m_clipOff = 1000;//外には出さない相対座標.
    /// <summary>
    /// Total drift since the last refresh, sent as _MoveTotal. Only its x value is checked to start
    /// a refresh.
    /// </summary>
    Vector3 m_move = Vector3.zero;

    //リフレッシュ用.
    private enum eState
    {
        EXE             = 0,    //動かす.
        REFRESH_START   = 1,    //削除.
        REFRESH_END     = 2,    //登録.
    };

    /// <summary>
    /// Refresh phase stepped in LateUpdate: EXE while drifting, REFRESH_START while m_size.y
    /// shrinks, REFRESH_END while it grows back.
    /// </summary>
    eState m_state;
    /// <summary>
    /// Only y is used: it saves m_size.y when a refresh starts.
    /// </summary>
    Vector3 m_size_tmp = new Vector3(0, 0, 0);//サイズをリフレッシュ時に退避するための物.

    //================================================================
    // プライベート - メソッド.
    //================================================================
    /***********************************************************
    * 初期化.
    ***********************************************************/
    //既定の関数 開始前.
    private void Start(){
    }
    /***********************************************************
    * 生成.
    *
    * _range        :生成する範囲サイズ.
    * _ray_num      :光の線数.
    * _wave_time    :光の縮退時間.
    * _wave_mov     :光の移動.
    * _ray_size     :光のサイズ.
    * _ray_col      :光の色.
    * _ray_alpha    :光のアルファ値.
    ***********************************************************/
    public void Create(float _range,
        int _ray_num, float _wave_time,
        float _wave_mov, Vector3 _ray_size, Color _ray_col, float _ray_alpha)
    {
        // Repeat calls are ignored until Destroy clears m_init, so components are added only once
        // and the m_clipOff shift is not applied twice.
        if(m_init == true) return;

        m_ray_num   = _ray_num;
        m_waveTime  = _wave_time;
        m_wave_mov  = _wave_mov;
        m_size      = _ray_size;
        m_col       = _ray_col;
        m_alpha     = _ray_alpha;

        //画面外に生成。
        m_range     = _range + m_clipOff;
        // Moves the object up by m_clipOff so it matches the widened m_range.
        transform.position = (new Vector3(transform.position.x, transform.position.y + m_clipOff, transform.position.z));
        m_rangeR    = 1.0f / m_range;

        // それぞれの値を格納．
        m_vtxBuf    = new Vector3[m_ray_num * 15];
        // Eight quads of two triangles each make 48 indices per ray.
        m_idxBuf    = new int[m_ray_num * 48];
        m_uvBuf     = new Vector2[m_ray_num * 15];
        m_colBuf    = new Color[m_ray_num * 15];

        // MeshRendererコンポーネントの追加.
        m_renderer                      = gameObject.AddComponent<MeshRenderer>();
        m_renderer.material             = m_mat;
        m_renderer.material.color       = Color.white;
        m_renderer.shadowCastingMode    = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_renderer.receiveShadows       = false;
        m_renderer.useLightProbes       = false;
        m_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;


        // それぞれにランダムな座標を追加していく．
        for(int d = 0; d < m_ray_num; d++) {
            var _x = UnityEngine.Random.Range(-m_range, m_range);
            // The y bounds are -m_range and -m_range - m_range/4. With m_range 2600 these are
            // -2600 and -3250, the band below the square.
            var _y = UnityEngine.Random.Range(-m_range, -m_range - (m_range/4));
            var _z = 0.0f;
            var pos = new Vector3(_x, _y, _z);
            // All 15 vertices of a ray share one position. Only their UVs and colors tell them
            // apart.
            int idx = d * 15;
            m_vtxBuf[idx]       = pos;
            m_vtxBuf[idx + 1]   = pos;
            m_vtxBuf[idx + 2]   = pos;
            m_vtxBuf[idx + 3]   = pos;
            m_vtxBuf[idx + 4]   = pos;
            m_vtxBuf[idx + 5]   = pos;
            m_vtxBuf[idx + 6]   = pos;
            m_vtxBuf[idx + 7]   = pos;
            m_vtxBuf[idx + 8]   = pos;
            m_vtxBuf[idx + 9]   = pos;
            m_vtxBuf[idx + 10]  = pos;
            m_vtxBuf[idx + 11]  = pos;
            m_vtxBuf[idx + 12]  = pos;
            m_vtxBuf[idx + 13]  = pos;
            m_vtxBuf[idx + 14]  = pos;
        }

        // それぞれの角丸を配置していく．
        for(int t = 0; t < m_ray_num; t++)
        {
            // _i is the index base and _p the vertex base, e.g. 96 and 30 for ray 2. Each group of
            // six indices is one quad split along its diagonal. Using the UV grid below, the quads
            // are the cells of two columns (u 0-1 and 1-2) by four rows (v 0-1 up to 3-4).
            var _i = t * 48;
            var _p = t * 15;
            m_idxBuf[_i     ]   = _p + 1;
            m_idxBuf[_i + 1 ]   = _p;
            m_idxBuf[_i + 2 ]   = _p + 2;
            m_idxBuf[_i + 3 ]   = _p + 1;
            m_idxBuf[_i + 4 ]   = _p + 2;
            m_idxBuf[_i + 5 ]   = _p + 3;

            m_idxBuf[_i + 6 ]   = _p + 3;
            m_idxBuf[_i + 7 ]   = _p + 2;
            m_idxBuf[_i + 8 ]   = _p + 4;
            m_idxBuf[_i + 9 ]   = _p + 3;
            m_idxBuf[_i + 10]   = _p + 4;
            m_idxBuf[_i + 11]   = _p + 5;

            // This group and the next one cover row v 1-2, joining vertices 1,3,5 of the first row
            // to the new row 6,7,8.
            m_idxBuf[_i + 12]   = _p + 6;
            m_idxBuf[_i + 13]   = _p + 1;
            m_idxBuf[_i + 14]   = _p + 3;
            m_idxBuf[_i + 15]   = _p + 6;
            m_idxBuf[_i + 16]   = _p + 3;
            m_idxBuf[_i + 17]   = _p + 7;

            m_idxBuf[_i + 18]   = _p + 7;
            m_idxBuf[_i + 19]   = _p + 3;
            m_idxBuf[_i + 20]   = _p + 5;
            m_idxBuf[_i + 21]   = _p + 7;
            m_idxBuf[_i + 22]   = _p + 5;
            m_idxBuf[_i + 23]   = _p + 8;

            m_idxBuf[_i + 24]   = _p + 9;
            m_idxBuf[_i + 25]   = _p + 6;
            m_idxBuf[_i + 26]   = _p + 7;
            m_idxBuf[_i + 27]   = _p + 9;
            m_idxBuf[_i + 28]   = _p + 7;
            m_idxBuf[_i + 29]   = _p + 10;

            m_idxBuf[_i + 30]   = _p + 10;
            m_idxBuf[_i + 31]   = _p + 7;
            m_idxBuf[_i + 32]   = _p + 8;
            m_idxBuf[_i + 33]   = _p + 10;
            m_idxBuf[_i + 34]   = _p + 8;
            m_idxBuf[_i + 35]   = _p + 11;

            // The last two quads reach row v 4, whose vertices 12-14 are fully transparent.
            m_idxBuf[_i + 36]   = _p + 12;
            m_idxBuf[_i + 37]   = _p + 9;
            m_idxBuf[_i + 38]   = _p + 10;
            m_idxBuf[_i + 39]   = _p + 12;
            m_idxBuf[_i + 40]   = _p + 10;
            m_idxBuf[_i + 41]   = _p + 13;

            m_idxBuf[_i + 42]   = _p + 13;
            m_idxBuf[_i + 43]   = _p + 10;
            m_idxBuf[_i + 44]   = _p + 11;
            m_idxBuf[_i + 45]   = _p + 13;
            m_idxBuf[_i + 46]   = _p + 11;
            m_idxBuf[_i + 47]   = _p + 14;
        }

        // 各頂点にUV座標を割り当てる．
        for(int u = 0; u < m_ray_num; u++) {
            // u runs 0 to 2 across three vertex columns and v runs 0 to 4 along five rows. Vertex
            // 0 is (0,0), 1 is (0,1) and 6 is (0,2), so the order is not row by row.
            var _p = u * 15;
            m_uvBuf[_p]         = new Vector2(0f, 0f);
            m_uvBuf[_p +   1]   = new Vector2(0f, 1f);
            m_uvBuf[_p +   2]   = new Vector2(1f, 0f);
            m_uvBuf[_p +   3]   = new Vector2(1f, 1f);
            m_uvBuf[_p +   4]   = new Vector2(2f, 0f);
            m_uvBuf[_p +   5]   = new Vector2(2f, 1f);
            m_uvBuf[_p +   6]   = new Vector2(0f, 2f);
            m_uvBuf[_p +   7]   = new Vector2(1f, 2f);
            m_uvBuf[_p +   8]   = new Vector2(2f, 2f);
            m_uvBuf[_p +   9]   = new Vector2(0f, 3f);
            m_uvBuf[_p +  10]   = new Vector2(1f, 3f);
            m_uvBuf[_p +  11]   = new Vector2(2f, 3f);
            m_uvBuf[_p +  12]   = new Vector2(0f, 4f);
            m_uvBuf[_p +  13]   = new Vector2(1f, 4f);
            m_uvBuf[_p +  14]   = new Vector2(2f, 4f);
        }

        // それぞれの色情報.
        for(int c = 0; c < m_ray_num; c++) {
            var _p = c * 15;
            // Alpha falls from 0.8 at u 0 to 0.5 at u 1 and 0 at u 2 on rows v 0 to 2. On row v 3
            // the middle value is 0.3 instead.
            m_colBuf[_p]        = new Color(m_col.r, m_col.g, m_col.b, 0.8f);
            m_colBuf[_p +  1]   = new Color(m_col.r, m_col.g, m_col.b, 0.8f);
            m_colBuf[_p +  2]   = new Color(m_col.r, m_col.g, m_col.b, 0.5f);
            m_colBuf[_p +  3]   = new Color(m_col.r, m_col.g, m_col.b, 0.5f);
            m_colBuf[_p +  4]   = new Color(m_col.r, m_col.g, m_col.b, 0f);
            m_colBuf[_p +  5]   = new Color(m_col.r, m_col.g, m_col.b, 0f);

            m_colBuf[_p +  6]   = new Color(m_col.r, m_col.g, m_col.b, 0.8f);
            m_colBuf[_p +  7]   = new Color(m_col.r, m_col.g, m_col.b, 0.5f);
            m_colBuf[_p +  8]   = new Color(m_col.r, m_col.g, m_col.b, 0f);

            m_colBuf[_p +  9]   = new Color(m_col.r, m_col.g, m_col.b, 0.8f);
            m_colBuf[_p + 10]   = new Color(m_col.r, m_col.g, m_col.b, 0.3f);
            m_colBuf[_p + 11]   = new Color(m_col.r, m_col.g, m_col.b, 0f);

            // The whole v 4 row is transparent, so each ray fades out at its far end.
            m_colBuf[_p + 12]   = new Color(m_col.r, m_col.g, m_col.b, 0f);
            m_colBuf[_p + 13]   = new Color(m_col.r, m_col.g, m_col.b, 0f);
            m_colBuf[_p + 14]   = new Color(m_col.r, m_col.g, m_col.b, 0f);
        }

        // メッシュ作成.
        m_mesh          = new Mesh();
        m_mesh.name     = "godray";
        m_mesh.vertices = m_vtxBuf;
        m_mesh.triangles= m_idxBuf;
        m_mesh.uv       = m_uvBuf;
        m_mesh.colors   = m_colBuf;
        // A huge box keeps bounds-based culling from hiding the rays, since the stacked vertex
        // positions do not show where they are drawn.
        m_mesh.bounds   = new Bounds(Vector3.zero, Vector3.one*100000000.0f);

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = m_mesh;
        m_mesh.RecalculateNormals();
        m_init = true;
        m_state = eState.EXE;

        //アニメーション.
        m_animTimer= 0;
        // The wave and drift restart from zero each time the mesh is built.
        m_move = Vector3.zero;
    }

    /***********************************************************
    * 更新.
    ***********************************************************/
    private void Update(){
    }

        /***********************************************************
    * 削除.
    ***********************************************************/
	public void Destroy()
	{
		// The one-argument Destroy calls below resolve to UnityEngine.Object.Destroy, not to this
		// method.
		if(m_init == false) return;

		//メッシュをクリア.
		m_mesh.Clear();
		//main
		GameObject.DestroyImmediate(m_renderer.material);
        //MeshRenderer.
        Destroy(GetComponent<MeshRenderer>());
        //MeshFilter.
		Destroy(GetComponent<MeshFilter>());
		// Undoes the upward shift by m_clipOff made in Create.
		transform.position = (new Vector3(transform.position.x, transform.position.y - m_clipOff, transform.position.z));
		m_init = false;
        m_state = eState.EXE;
	}
    /***********************************************************
    * 更新.
    ***********************************************************/
    // 既定の関数 更新後.
    private void LateUpdate(){
        // Does nothing before Create, or once the renderer has been destroyed.
        if(m_renderer == false) return;

        update();

        //リフレッシュ.
        switch(m_state)
        {
            case eState.EXE:{
                // Only a large negative x drift starts a refresh. Example: with m_wave_mov -1000,
                // x drops 1000 per second and passes -1,000,000 after about 1000 seconds. A
                // positive m_wave_mov never triggers it.
                if(m_move.x < -1000000.0f) {
                    m_state = eState.REFRESH_START;
                    // Only the height is saved and animated; m_size.x and m_size.z stay as they
                    // are.
                    m_size_tmp.y = m_size.y;
                }
            } break;
            case eState.REFRESH_START:{
                // Shrinks by 0.1 per frame. A height of 10 takes about 100 frames to reach zero.
                if(m_size.y <= 0) {
                    m_state = eState.REFRESH_END;
                    m_size.y = 0;//完全にレンダラーを非表示.
                    // The drift is cleared while the rays have zero height, hiding the jump back.
                    m_move = Vector3.zero;
                }else{
                    m_size.y -= 0.1f;
                }
            } break;
            case eState.REFRESH_END:{
                // Grows back by 0.1 per frame and is then clamped to the saved height, because the
                // steps can overshoot.
                if(m_size.y >= m_size_tmp.y) {
                    m_state = eState.EXE;
                    m_size.y = m_size_tmp.y;
                }else{
                    m_size.y += 0.1f;
                }
            } break;
            default: break;
        }
    }
    /***********************************************************
    * 更新 - 内部.
    ***********************************************************/
    void update()
    {
        //シェーダープロパティセット.
        m_renderer.material.SetFloat("_Range", m_range);
        // Range, size and alpha are sent again every frame, so changes to these fields take effect
        // while running.
        m_renderer.material.SetFloat("_RangeR", m_rangeR);
        m_renderer.material.SetFloat("_WaveH", m_wave_h);

        m_renderer.material.SetVector("_MoveTotal", m_move);
        m_renderer.material.SetVector("_TargetPosition", Vector3.zero);

        m_renderer.material.SetVector("_Size", m_size);
        m_renderer.material.SetFloat("_Alpha", m_alpha);

        //アニメーション.
        m_animTimer += Time.deltaTime * 0.08f;
        // Example: with m_waveTime 1, the timer reaches 1 after 12.5 seconds, and _WaveAnim goes
        // from 0 toward -1.
        if(m_animTimer < m_waveTime) {
            float _wave = m_animTimer / m_waveTime;
            m_renderer.material.SetFloat("_WaveAnim", -_wave);
        }else{
            // On the reset frame _WaveAnim is not written, so the material keeps its last value
            // for that frame. An m_waveTime of 0 or less resets the timer every frame and never
            // divides.
            m_animTimer = 0;
        }

        // ダストの更新.
        var _x = m_wave_mov;
        // Perlin noise returns about 0 to 1, so the y sway is about ±m_shaking_w/2 per second.
        var _y = (Mathf.PerlinNoise(0, Time.time * 0.1f) - 0.5f) * m_shaking_w;
        var _z = 0.0f;
        // Scaled by frame time, so the drift rate does not depend on frame rate. Unlike the x
        // drift, this y drift is never checked or clamped.
        m_move += (new Vector3(_x, _y, _z) * Time.deltaTime);
    }
};
