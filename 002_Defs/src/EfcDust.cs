/*
 * Builds one mesh of dust particles. Each particle is four vertices that all sit on a single
 * random point in the XY plane, with corner UVs and one random color per particle. Nothing happens
 * until Create is called once. Create adds a MeshRenderer and a MeshFilter. After that, each
 * LateUpdate sends range, size, drift and color values to the material and adds to a drift offset,
 * which combines Perlin-noise sway on x with a steady drop on y. When the offset passes ±1,000,000
 * on x or y, the size shrinks to zero, the offset is cleared, and the size grows back. Destroy
 * removes the components so that Create can run again.
 */
using UnityEngine;
using System;
/*
************************************
*
*	ダスト演出.
*
************************************
*/
public class EfcDust : MonoBehaviour {
    //================================================================
    // パブリック.
    //================================================================
    public int m_dust_num = 30;
    /// <summary>
    /// Inspector default only. Create overwrites it with half the range it is given, so afterwards
    /// it is the half-width of the scatter square. For example, passing 1600 stores 800.
    /// </summary>
    public float m_range = 1600;
    public float m_size = 100;
    public float m_shaking_w = 100;
    public float m_drop_mov = 40;
    public Color m_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Vector3 m_scale = new Vector3(1, 1, 1);
    /*************************************************
    * パブリック - インスペクタ.
    *************************************************/
    public Material m_mat;
    /// <summary>
    /// When true, Create gives about half of the particles an alpha of -1 instead of 1. The
    /// material decides what that sign does.
    /// </summary>
    public bool m_dirRand;//色をランダムに反転するか.

    //================================================================
    // プライベート.
    //================================================================
    private bool m_init;
    /// <summary>
    /// Per-particle mesh data: four entries per particle in vertices_, uvs_ and cols_, and six
    /// indices in triangles_. All are filled once in Create and handed to m_mesh.
    /// </summary>
    private Vector3[] vertices_;
    private int[] triangles_;
    private Vector2[] uvs_;
    private Color[] cols_;
    /// <summary>
    /// Reciprocal of m_range, sent as _RangeR so the material receives both the half-width and its
    /// inverse.
    /// </summary>
    private float rangeR_;
    private MeshRenderer m_renderer;
    private Mesh m_mesh;

    /// <summary>
    /// Total drift since the last refresh. It grows every frame in update and is sent as
    /// _MoveTotal. It is zeroed only once a refresh has shrunk m_size to 0.
    /// </summary>
    private Vector3 move_ = Vector3.zero;

    //リフレッシュ用.
    private enum eState
    {
        EXE             = 0,    //動かす.
        REFRESH_START   = 1,    //削除.
        REFRESH_END     = 2,    //登録.
    };
    /// <summary>
    /// Refresh phase stepped in LateUpdate: EXE while drifting, REFRESH_START while m_size shrinks,
    /// REFRESH_END while it grows back to m_size_tmp.
    /// </summary>
    eState m_state;
    /// <summary>
    /// Holds the size from before the refresh began, so REFRESH_END knows where to stop growing.
    /// </summary>
    private float m_size_tmp;//サイズをリフレッシュ時に退避するための物.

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
    * _range       :生成する範囲サイズ
    * _dust_num    :ダスト数
    * _size        :ダストサイズ
    ***********************************************************/
    public void Create(float _range,
        int _dust_num, float _size,
        float _shaking_w, float _drop_mov,
        Vector3 _scale,
        bool _dirRand = false)
    {
        // A second call does nothing until Destroy clears m_init, so the renderer and filter are
        // never added twice.
        if(m_init == true) return;

        m_range         = _range / 2.0f;
        m_dust_num      = _dust_num;
        m_size          = _size;
        m_shaking_w     = _shaking_w;
        m_drop_mov      = _drop_mov;
        m_scale         = _scale;
        m_dirRand       = _dirRand;

        gameObject.transform.localScale = (new Vector3(m_scale.x, m_scale.y, m_scale.z));
        // Example: _range 1600 gives m_range 800 and rangeR_ 0.00125.
        rangeR_ = 1.0f / m_range;

        // それぞれの値を格納．
        vertices_   = new Vector3[m_dust_num * 4];
        triangles_  = new int[m_dust_num * 6];
        uvs_        = new Vector2[m_dust_num * 4];
        cols_       = new Color[m_dust_num * 4];

        // MeshRendererコンポーネントの追加.
        m_renderer = gameObject.AddComponent<MeshRenderer>();
        m_renderer.material                      = m_mat;
        m_renderer.material.color                = Color.white;
        m_renderer.shadowCastingMode             = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_renderer.receiveShadows                = false;
        m_renderer.useLightProbes                = false;
        m_renderer.reflectionProbeUsage          = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        // それぞれにランダムな座標を追加していく．
        for(int d = 0; d < m_dust_num; d++) {
            // Each coordinate is drawn from [-m_range, m_range], so with m_range 800 every
            // particle starts within 800 units of the origin on x and y, at z 0.
            var _x = UnityEngine.Random.Range(-m_range, m_range);
            var _y = UnityEngine.Random.Range(-m_range, m_range);
            var _z = 0.0f;
            var pos = new Vector3(_x, _y, _z);
            // All four vertices of a particle take the same position. The mesh alone therefore has
            // no visible area, and the visible size comes from how the material uses _Size.
            int idx = d * 4;
            vertices_[idx]      = pos;
            vertices_[idx + 1]  = pos;
            vertices_[idx + 2]  = pos;
            vertices_[idx + 3]  = pos;
        }

        // それぞれの角丸を配置していく．
        for(int t = 0; t < m_dust_num; t++)
        {
            // Two triangles per particle share the edge between vertices 1 and 2. For particle t =
            // 1 the indices are 4,5,6 and 6,5,7.
            triangles_[t * 6]       = t * 4;
            triangles_[t * 6 + 1]   = t * 4 + 1;
            triangles_[t * 6 + 2]   = t * 4 + 2;
            triangles_[t * 6 + 3]   = t * 4 + 2;
            triangles_[t * 6 + 4]   = t * 4 + 1;
            triangles_[t * 6 + 5]   = t * 4 + 3;
        }

        // 各頂点にUV座標を割り当てる．
        for(int u = 0; u < m_dust_num; u++) {
            // The four vertices get the four corners of the unit UV square. This is the only data
            // that tells the vertices of a particle apart.
            uvs_[u * 4]         = new Vector2(0.0f, 0.0f);
            uvs_[u * 4 + 1]     = new Vector2(1.0f, 0.0f);
            uvs_[u * 4 + 2]     = new Vector2(0.0f, 1.0f);
            uvs_[u * 4 + 3]     = new Vector2(1.0f, 1.0f);
        }
        // それぞれの色情報
        for(int c = 0; c < m_dust_num; c++) {
            var _r = UnityEngine.Random.Range(0.0f, 1.0f);
            var _g = UnityEngine.Random.Range(0.0f, 1.0f);
            var _b = UnityEngine.Random.Range(0.0f, 1.0f);
            var _a = 1.0f;
            // Random.Range(0, 100) returns an int from 0 to 99, so values 50 to 99 flip the alpha:
            // half the cases on average.
            if(m_dirRand && UnityEngine.Random.Range(0, 100) >= 50) {
                _a *= -1.0f;
            }
            var col = new Color(_r, _g, _b, _a);
            cols_[c * 4]        = col;
            cols_[c * 4 + 1]    = col;
            cols_[c * 4 + 2]    = col;
            cols_[c * 4 + 3]    = col;
        }

        // メッシュ作成.
        m_mesh = new Mesh();
        m_mesh.name = "dust";
        m_mesh.vertices = vertices_;
        m_mesh.triangles = triangles_;
        m_mesh.uv = uvs_;
        m_mesh.colors = cols_;
        // The bounds are set to a huge box. The vertex positions do not show where particles end
        // up, so this keeps Unity's bounds-based culling from hiding the mesh.
        m_mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 100000000.0f);

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = m_mesh;

        m_init = true;
        m_state = eState.EXE;
    }
    /***********************************************************
    * 削除.
    ***********************************************************/
    public void Destroy() {
        // Inside this method, the one-argument Destroy calls resolve to
        // UnityEngine.Object.Destroy, not to this parameterless method.
        if(m_init == false) return;

        //メッシュをクリア.
        m_mesh.Clear();
        //main
        GameObject.DestroyImmediate(m_renderer.material);
        //MeshRenderer.
        Destroy(GetComponent<MeshRenderer>());
        //MeshFilter.
        Destroy(GetComponent<MeshFilter>());
        // Clearing m_init lets Create build the mesh again. Resetting the state drops any refresh
        // that was in progress.
        m_init = false;
        m_state = eState.EXE;
    }
    /***********************************************************
    * 更新.
    ***********************************************************/
    // 既定の関数 更新後.
    private void LateUpdate(){
        // m_renderer only exists after Create and compares as false once destroyed, so nothing
        // runs before Create or after Destroy.
        if(m_renderer == false) return;

        // Shader values and drift are updated before the state step, so this frame's drift is the
        // one checked for a refresh.
        update();

        //リフレッシュ.
        switch(m_state)
        {
            case eState.EXE:{
                // Example: with m_drop_mov 40, y drifts 40 per second and passes 1,000,000 after
                // about 25,000 seconds.
                if(isMoveRefresh() == true) {
                    m_state = eState.REFRESH_START;
                    m_size_tmp = m_size;
                }
            } break;
            case eState.REFRESH_START:{
                // Shrinks by 0.4 each frame. A size of 100 reaches zero after about 250 frames,
                // and growing back takes about as many.
                if(m_size <= 0) {
                    m_state = eState.REFRESH_END;
                    m_size = 0;//完全にレンダラーを非表示.
                    // The drift is cleared while the size is zero, so the jump in position happens
                    // while the particles are at size 0.
                    move_ = Vector3.zero;
                }else{
                    m_size -= 0.4f;
                }
            } break;
            case eState.REFRESH_END:{
                // Grows back until m_size reaches the saved size. It is then clamped to that exact
                // value, because the 0.4 steps can overshoot.
                if(m_size >= m_size_tmp) {
                    m_state = eState.EXE;
                    m_size = m_size_tmp;
                }else{
                    m_size += 0.4f;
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
        m_renderer.material.SetFloat("_RangeR", rangeR_);
        m_renderer.material.SetFloat("_Size", m_size);
        // The same material instance receives every property each frame, including m_color as
        // _Color. This lets inspector edits take effect while running.
        m_renderer.material.SetVector("_MoveTotal", move_);

        // カメラの方向をシェーダーへ転送
        m_renderer.material.SetVector("_CamUp", Vector3.up);
        // 配置される親オブジェクトの位置情報
        m_renderer.material.SetVector("_TargetPosition", Vector3.zero);

        //強制的に色情報を書き換えられるようにする.
        m_renderer.material.SetColor("_Color", m_color);

        // ダストの更新.
        var _x = (Mathf.PerlinNoise(0, Time.time * 0.1f) - 0.5f) * m_shaking_w;
        var _y = m_drop_mov;
        var _z = 0.0f;
        // Perlin noise returns about 0 to 1, so the x sway is about ±m_shaking_w/2 per second.
        // Both terms are scaled by frame time, which makes the drift rate independent of frame
        // rate.
        move_ += (new Vector3(_x, _y, _z) * Time.deltaTime);
        move_.z = 0;
    }

    //================================================================
    // プライベート - メソッド -
    //================================================================
    //一定以上まで値が大きくなったら全体を動かす
    private bool isMoveRefresh()
    {
        // Only x and y are tested. z is held at 0 in update.
        if( move_.x < -1000000.0f ||
            move_.y < -1000000.0f ||
            move_.x > 1000000.0f  ||
            move_.y > 1000000.0f
        ){
            return true;
        }
        return false;
    }
};
