/*
 * Draws a field of wind streaks as one mesh on this object, with the per-frame motion handed to
 * the material as shader values. Create builds the mesh once. For each streak it places 22
 * vertices at one random point in the square range, joins them with 20 triangles as a strip, and
 * steps the uvs' u from 0 to 1 across 11 columns. LateUpdate then calls update, which pushes
 * range, wave, size and accumulated movement to the material and advances that movement. It also
 * runs a small state machine: once the movement grows large, it shrinks the streak height to zero,
 * resets the movement and grows the height back.
 */
using UnityEngine;

public class EfcWind : MonoBehaviour
{
    /// <summary>
    /// Set by Create and cleared by Destroy; while it is set, Create returns at once.
    /// </summary>
    private bool m_init;
    public Material m_mat;
    /// <summary>
    /// CPU copies of the mesh data, sized in Create at 22 vertices and uvs and 60 indices per
    /// streak.
    /// </summary>
    private Vector3[] m_vtxBuf;
    private int[] m_idxBuf;
    private Vector2[] m_uvBuf;
    public int m_wind_num = 1;
    /// <summary>
    /// Create sets this to half the range it is given; streaks are placed within ±m_range on x and
    /// y.
    /// </summary>
    public float m_range = 1600;
    /// <summary>
    /// Reciprocal of m_range + m_clipOff, sent as _RangeR next to _Range. Example: a Create range
    /// of 1600 gives an m_range of 800 and an m_rangeR of 1/1800.
    /// </summary>
    private float m_rangeR;
    private float m_clipOff = 1000;
    private MeshRenderer m_renderer;
    private Mesh m_mesh;

    /// <summary>
    /// Total offset accumulated in update and sent as _MoveTotal; x changes by m_wave_mov per
    /// second.
    /// </summary>
    private Vector3 m_move = Vector3.zero;
    /// <summary>
    /// Period in seconds of the _WaveAnim ramp.
    /// </summary>
    public float m_waveTime = 1;
    
    public float m_wave_mov = -1000;
    public float m_wave_h = 3;
    public float m_shaking_w = 100;
    /// <summary>
    /// Sent as _Size; its y is animated down and back up during a refresh.
    /// </summary>
    public Vector3 m_size = new Vector3(160, 10, 1);
    public Vector3 m_scale = new Vector3(1, 1, 1);
    /// <summary>
    /// Holds m_size.y from before a refresh, so REFRESH_END can grow the height back to it.
    /// </summary>
    private Vector3 m_size_tmp = new Vector3(0, 0, 0);
    private float m_animTimer;

    /// <summary>
    /// EXE runs normally, REFRESH_START shrinks the height to zero, and REFRESH_END restores it.
    /// </summary>
    private enum eState
    {
        EXE = 0,
        REFRESH_START,
        REFRESH_END
    }
    private eState m_state;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /*
     * _range : 風がはみ出ないだけの範囲
     * _wind_num : 発生数
     * _waveTime : 押し出し　のタイミング
     * _wave_mov : 押し出し移動
     * _wave_h : うねる高さ
     * _wind_shaking : 揺れ　横方向
     * _wind_size : 大きさ
     * _wind_scale : スケール変換
     */
    public void Create(float _range, int _wind_num, float _waveTime, 
                        float _wave_mov, float _wave_h,
                        float _wind_shaking,
                        Vector3 _wind_size,
                        Vector3 _wind_scale)
    {
        // Create adds its own MeshRenderer and MeshFilter to this object rather than using any
        // existing ones.
        if (m_init)
        {
            return;
        }

        m_range = _range / 2;
        this.m_wind_num = _wind_num;
        this.m_waveTime = _waveTime;
        this.m_wave_mov = _wave_mov;
        this.m_wave_h = _wave_h;
        this.m_shaking_w = _wind_shaking;
        this.m_size = _wind_size;
        this.m_scale = _wind_scale;
        // The whole effect is scaled through this object's transform.
        transform.localScale = new Vector3(m_scale.x, m_scale.y, m_scale.z);
        m_rangeR = 1.0f / (m_range + m_clipOff);

        // Each streak uses 22 vertices and 10 quads of 2 triangles (60 indices). With the mesh's
        // default 16-bit index format, 22 × m_wind_num vertices must stay within 65536, which
        // allows at most 2978 streaks.
        m_vtxBuf = new Vector3[m_wind_num * 22];
        m_idxBuf = new int[m_wind_num * (10 * 6)];
        m_uvBuf = new Vector2[m_wind_num * 22];

        m_renderer = gameObject.AddComponent<MeshRenderer>();
        m_renderer.material = m_mat;
        // Reading .material here gives the renderer its own instance; update writes to that
        // instance and Destroy frees it.
        m_renderer.material.color = Color.white;
        m_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_renderer.receiveShadows = false;
        m_renderer.useLightProbes = false;
        m_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        //ランダムで基本パターンを設置
        for (int i = 0; i < m_wind_num; i++)
        {
            float xpos = Random.Range(-m_range, m_range);
            float ypos = Random.Range(-m_range, m_range);
            float zpos = 0;
            Vector3 modelPos = new Vector3(xpos, ypos, zpos);
            // All 22 vertices of a streak share one point, so the mesh alone has no visible
            // extent; how the streak appears depends on the material's shader, which receives
            // _Size and the other values in update.
            int idx = i * 22;
            m_vtxBuf[idx] = modelPos;
            m_vtxBuf[idx + 1] = modelPos;
            m_vtxBuf[idx + 2] = modelPos;
            m_vtxBuf[idx + 3] = modelPos;
            m_vtxBuf[idx + 4] = modelPos;
            m_vtxBuf[idx + 5] = modelPos;
            m_vtxBuf[idx + 6] = modelPos;
            m_vtxBuf[idx + 7] = modelPos;
            m_vtxBuf[idx + 8] = modelPos;
            m_vtxBuf[idx + 9] = modelPos;
            m_vtxBuf[idx + 10] = modelPos;
            m_vtxBuf[idx + 11] = modelPos;
            m_vtxBuf[idx + 12] = modelPos;
            m_vtxBuf[idx + 13] = modelPos;
            m_vtxBuf[idx + 14] = modelPos;
            m_vtxBuf[idx + 15] = modelPos;
            m_vtxBuf[idx + 16] = modelPos;
            m_vtxBuf[idx + 17] = modelPos;
            m_vtxBuf[idx + 18] = modelPos;
            m_vtxBuf[idx + 19] = modelPos;
            m_vtxBuf[idx + 20] = modelPos;
            m_vtxBuf[idx + 21] = modelPos;
        }

        //polygon id
        for (int i = 0; i < m_wind_num; i++)
        {
            // Vertices form 11 columns of top/bottom pairs: even indices get v 1 and odd indices v
            // 0 in the uv loop below. Quad k uses triangles (2k+1, 2k, 2k+2) and (2k+1, 2k+2,
            // 2k+3), for k from 0 to 9. Example: streak 1 starts at vertex 22 and index 60.
            int idx = i * (10 * 6);
            int idx2 = i * 22;
            m_idxBuf[idx + 0] = (idx2) + 1;
            m_idxBuf[idx + 1] = (idx2) + 0;
            m_idxBuf[idx + 2] = (idx2) + 2;

            m_idxBuf[idx + 3] = (idx2) + 1;
            m_idxBuf[idx + 4] = (idx2) + 2;
            m_idxBuf[idx + 5] = (idx2) + 3;

            m_idxBuf[idx + 6] = (idx2) + 3;
            m_idxBuf[idx + 7] = (idx2) + 2;
            m_idxBuf[idx + 8] = (idx2) + 4;

            m_idxBuf[idx + 9] = (idx2) + 3;
            m_idxBuf[idx + 10] = (idx2) + 4;
            m_idxBuf[idx + 11] = (idx2) + 5;

            m_idxBuf[idx + 12] = (idx2) + 5;
            m_idxBuf[idx + 13] = (idx2) + 4;
            m_idxBuf[idx + 14] = (idx2) + 6;

            m_idxBuf[idx + 15] = (idx2) + 5;
            m_idxBuf[idx + 16] = (idx2) + 6;
            m_idxBuf[idx + 17] = (idx2) + 7;

            m_idxBuf[idx + 18] = (idx2) + 7;
            m_idxBuf[idx + 19] = (idx2) + 6;
            m_idxBuf[idx + 20] = (idx2) + 8;

            m_idxBuf[idx + 21] = (idx2) + 7;
            m_idxBuf[idx + 22] = (idx2) + 8;
            m_idxBuf[idx + 23] = (idx2) + 9;

            m_idxBuf[idx + 24] = (idx2) + 9;
            m_idxBuf[idx + 25] = (idx2) + 8;
            m_idxBuf[idx + 26] = (idx2) + 10;

            m_idxBuf[idx + 27] = (idx2) + 9;
            m_idxBuf[idx + 28] = (idx2) + 10;
            m_idxBuf[idx + 29] = (idx2) + 11;

            m_idxBuf[idx + 30] = (idx2) + 11;
            m_idxBuf[idx + 31] = (idx2) + 10;
            m_idxBuf[idx + 32] = (idx2) + 12;

            m_idxBuf[idx + 33] = (idx2) + 11;
            m_idxBuf[idx + 34] = (idx2) + 12;
            m_idxBuf[idx + 35] = (idx2) + 13;

            m_idxBuf[idx + 36] = (idx2) + 13;
            m_idxBuf[idx + 37] = (idx2) + 12;
            m_idxBuf[idx + 38] = (idx2) + 14;

            m_idxBuf[idx + 39] = (idx2) + 13;
            m_idxBuf[idx + 40] = (idx2) + 14;
            m_idxBuf[idx + 41] = (idx2) + 15;

            m_idxBuf[idx + 42] = (idx2) + 15;
            m_idxBuf[idx + 43] = (idx2) + 14;
            m_idxBuf[idx + 44] = (idx2) + 16;

            m_idxBuf[idx + 45] = (idx2) + 15;
            m_idxBuf[idx + 46] = (idx2) + 16;
            m_idxBuf[idx + 47] = (idx2) + 17;

            m_idxBuf[idx + 48] = (idx2) + 17;
            m_idxBuf[idx + 49] = (idx2) + 16;
            m_idxBuf[idx + 50] = (idx2) + 18;

            m_idxBuf[idx + 51] = (idx2) + 17;
            m_idxBuf[idx + 52] = (idx2) + 18;
            m_idxBuf[idx + 53] = (idx2) + 19;

            m_idxBuf[idx + 54] = (idx2) + 19;
            m_idxBuf[idx + 55] = (idx2) + 18;
            m_idxBuf[idx + 56] = (idx2) + 20;

            m_idxBuf[idx + 57] = (idx2) + 19;
            m_idxBuf[idx + 58] = (idx2) + 20;
            m_idxBuf[idx + 59] = (idx2) + 21;
        }

        for (int i = 0; i < m_wind_num; i++)
        {
            int idx = i * 22;
            // u runs from 0 to 1 along the streak in steps of 0.1 per column.
            m_uvBuf[idx] = new Vector2(0.0f, 1.0f);
            m_uvBuf[idx + 1] = new Vector2(0.0f, 0.0f);
            m_uvBuf[idx + 2] = new Vector2(0.1f, 1.0f);
            m_uvBuf[idx + 3] = new Vector2(0.1f, 0.0f);
            m_uvBuf[idx + 4] = new Vector2(0.2f, 1.0f);
            m_uvBuf[idx + 5] = new Vector2(0.2f, 0.0f);
            m_uvBuf[idx + 6] = new Vector2(0.3f, 1.0f);
            m_uvBuf[idx + 7] = new Vector2(0.3f, 0.0f);
            m_uvBuf[idx + 8] = new Vector2(0.4f, 1.0f);
            m_uvBuf[idx + 9] = new Vector2(0.4f, 0.0f);
            m_uvBuf[idx + 10] = new Vector2(0.5f, 1.0f);
            m_uvBuf[idx + 11] = new Vector2(0.5f, 0.0f);
            m_uvBuf[idx + 12] = new Vector2(0.6f, 1.0f);
            m_uvBuf[idx + 13] = new Vector2(0.6f, 0.0f);
            m_uvBuf[idx + 14] = new Vector2(0.7f, 1.0f);
            m_uvBuf[idx + 15] = new Vector2(0.7f, 0.0f);
            m_uvBuf[idx + 16] = new Vector2(0.8f, 1.0f);
            m_uvBuf[idx + 17] = new Vector2(0.8f, 0.0f);
            m_uvBuf[idx + 18] = new Vector2(0.9f, 1.0f);
            m_uvBuf[idx + 19] = new Vector2(0.9f, 0.0f);
            m_uvBuf[idx + 20] = new Vector2(1.0f, 1.0f);
            m_uvBuf[idx + 21] = new Vector2(1.0f, 0.0f);
        }

        m_mesh = new Mesh();
        m_mesh.name = "wind";
        m_mesh.vertices = m_vtxBuf;
        m_mesh.triangles = m_idxBuf;
        m_mesh.uv = m_uvBuf;
        MeshFilter meshfilter = gameObject.AddComponent<MeshFilter>();
        meshfilter.sharedMesh = m_mesh;
        m_mesh.RecalculateNormals();
        m_mesh.RecalculateBounds();

        // Resetting the state, timer and movement makes a Create after Destroy start a fresh
        // cycle.
        m_init = true;
        m_state = eState.EXE;
        m_animTimer = 0;
        m_move = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Frees the mesh data, the renderer's material instance and both components, then clears
    /// m_init so Create can run again. m_renderer keeps referring to the destroyed component. That
    /// reference compares equal to null once Unity has destroyed it, and this is what stops
    /// LateUpdate.
    /// </summary>
    public void Destroy()
    {
        if (m_init)
        {
            //destroy
            m_mesh.Clear();
            DestroyImmediate(m_renderer.material);
            Destroy(GetComponent<MeshRenderer>());
            Destroy(GetComponent<MeshFilter>());

            m_init = false;
            m_state = eState.EXE;
        }
    }

    void LateUpdate()
    {
        // Null before Create and, after Destroy, once the component is gone; Unity's == reports
        // destroyed objects as null.
        if(m_renderer == null)
        {
            //destroyed
            return;
        }

        // update runs before the state check, so this frame's movement already counts toward the
        // threshold.
        update();

        switch (m_state)
        {
            case eState.EXE:
                {
                    // The movement only reaches this threshold when m_wave_mov is negative; with
                    // the default of -1000 per second it takes about 1000 seconds.
                    if (m_move.x < -1000000.0f) 
                    {
                        m_state = eState.REFRESH_START;
                        m_size_tmp.y = m_size.y;
                    }
                }
                break;

            case eState.REFRESH_START:
                {
                    if (m_size.y <= 0)
                    {
                        m_state = eState.REFRESH_END;
                        m_size.y = 0;
                        // The movement returns to zero only after the height has reached 0.
                        m_move = Vector3.zero;
                    }
                    else
                    {
                        // The steps are per frame, not per second, so the refresh takes a set
                        // number of frames. Example: a height of 10 takes about 100 frames to
                        // shrink and about 100 to grow back.
                        m_size.y -= 0.1f;
                    }
                }
                break;

            case eState.REFRESH_END:
                {
                    if (m_size.y >= m_size_tmp.y)
                    {
                        m_state = eState.EXE;
                        // Snaps to the saved height, because the last 0.1 step may pass it.
                        m_size.y = m_size_tmp.y;
                    }
                    else
                    {
                        m_size.y += 0.1f;
                    }
                }
                break;
        }
    }

    private void update()
    {
        // Every value is written each frame, so changes to the fields after Create reach the
        // shader; _TargetPosition is always the origin.
        m_renderer.material.SetFloat("_Range", m_range + m_clipOff);
        m_renderer.material.SetFloat("_RangeR", m_rangeR);
        m_renderer.material.SetFloat("_WaveH", m_wave_h);
        m_renderer.material.SetVector("_MoveTotal", m_move);
        m_renderer.material.SetVector("_TargetPosition", Vector3.zero);
        m_renderer.material.SetVector("_Size", m_size);

        // _WaveAnim ramps from 0 toward -1 over m_waveTime seconds; for example, an m_waveTime of
        // 1 and a timer of 0.25 give -0.25. On the frame the timer passes the period, the timer is
        // reset and _WaveAnim keeps its previous value.
        m_animTimer += Time.deltaTime;
        if (m_animTimer < m_waveTime)
        {
            float rate = m_animTimer / m_waveTime;
            m_renderer.material.SetFloat("_WaveAnim", -rate);
        }
        else
        {
            m_animTimer = 0;
        }

        float off_x1 = m_wave_mov;
        // Perlin noise is sampled slowly along time (0.1 per second) and centred by subtracting
        // 0.5. This gives a smooth y drift of about ±m_shaking_w/2 per second.
        float off_y1 = (Mathf.PerlinNoise(0.0f, Time.time * 0.1f) - 0.5f) * m_shaking_w;
        float off_z1 = 0.0f;
        // The offsets are rates per second, scaled by Time.deltaTime; for example, an m_wave_mov
        // of -1000 at 60 fps moves x by about -16.7 per frame.
        m_move = m_move + new Vector3(off_x1, off_y1, off_z1) * Time.deltaTime;
    }
}
