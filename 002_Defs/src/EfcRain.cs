/*
 * Draws a fading, looping rain effect as one generated mesh on the attached object. Create sets up
 * the fields, adds a MeshRenderer and MeshFilter, and builds the mesh once; every drop becomes a
 * thin strip of four vertex rows placed by getInitRandomPos. Update does nothing until Create has
 * added the renderer. After that it sends length, offset, colour and alpha to the material each
 * frame and advances a timer that loops every m_move_time seconds. Destroy undoes Create and
 * clears m_init, so Create can run again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// メッシュを書く雨エフェクト作成
/// </summary>
public class EfcRain : MonoBehaviour {

    /// <summary>
    /// Set at the end of Create and cleared by Destroy; while set, further Create calls return at
    /// once.
    /// </summary>
    private bool m_init;  // 生成完了フラグ

    public int m_rain_num = 30;  // 雨粒数
    public float m_range_w = 4000f;  // 雨を降らせる範囲
    public float m_range_h = 4000f;  // 雨を降らせる範囲
    public float m_rain_speed = 1f;  // 雨の降下速度
    public float m_rain_len = 10f;  // 雨の長さ
    /// <summary>
    /// Minimum distance between the start points of any two drops, checked by getInitRandomPos.
    /// </summary>
    public float m_margin = 500f;  // 物体から雨までの距離
    /// <summary>
    /// Offset reached at the end of each loop; Update lerps m_move from 0 up to this value and
    /// sends it as _Move.
    /// </summary>
    public float m_move_len = 1000f;  // 動く量
    public Color m_rainCol = new Color(0.68f, 0.68f, 1f, 1f);  // 雨の色

    public float m_thickness = 4f;  // 雨の太さ
    public float m_move_time = 1f;  // 動かす時間（単位:秒）
    public float m_easeInTime = 0.1f;  // フェードインする時間
    public float m_easeOutTime = 0.1f;  // フェードアウトする時間

    /// <summary>
    /// Mesh source arrays, sized per drop in Create: 8 vertices, colours and UVs, and 18 indices.
    /// </summary>
    private Vector3[] m_vecBuf;  // 頂点情報
    private int[] m_idxBuf;  // インデックス情報
    private Color[] m_colBuf;  // 色情報
    private Vector2[] m_uvBuf;  // UV情報

    private MeshRenderer m_renderer;  // 描画情報
    private Mesh m_mesh;  // データ情報
    public Material m_mat;  // 使用マテリアル

    /// <summary>
    /// Start points already accepted in this Create call, used by getInitRandomPos for the spacing
    /// test.
    /// </summary>
    List<Vector2> m_initPosList = new List<Vector2>();  // 初期生成位置のリスト
    // シェーダ用の値
    float m_move;  // 移動量
    /// <summary>
    /// Fade factor from the ease-in and ease-out ramps in Update, sent as _RainAlpha apart from
    /// m_rainCol.
    /// </summary>
    float m_rain_alpha;  // 雨のアルファ値
    /// <summary>
    /// Seconds into the current loop, from 0 up to m_move_time, then reset to 0.
    /// </summary>
    float m_moveAnimTimer;  // アニメーションタイマー

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start() {
        
    }

    /// <summary>
    /// Arguments overwrite the inspector values before any buffer is sized. _size only sets
    /// localScale and is not stored.
    /// </summary>
    public void Create(float _width, float _height, int _rain_num, float _rain_speed, float _rain_len, float _margin, float _move_len, Vector3 _size, Color _color, float _thickness, float _move_time, float _ease_in_time, float _ease_out_time) {

        // A second call is ignored until Destroy clears the flag.
        if(m_init) {
            return;
        }

        // 雨の設定
        m_range_w = _width;
        m_range_h = _height;
        m_rain_num = _rain_num;
        m_rain_speed = _rain_speed;
        m_rain_len = _rain_len;
        m_margin = _margin;
        m_move_len = _move_len;
        m_rainCol = _color;

        // 雨のスケールの設定
        transform.localScale = new Vector3(
            _size.x,
            _size.y,
            _size.z
        );

        // 動きに関する値の設定
        m_thickness = _thickness;    // 厚さの設定
        m_move_time = _move_time;    // 移動時間の設定
        m_easeInTime = _ease_in_time;   // フェードインする時間
        m_easeOutTime = _ease_out_time;   // フェードアウトする時間
        // 初期化
        m_initPosList.Clear();


        // 必要な変数
        m_vecBuf = new Vector3[m_rain_num * 4 * 2];
        // Each drop has 4 rows of 2 vertices and 3 quads of 6 indices. With 30 drops that is 240
        // vertices and 540 indices.
        m_idxBuf = new int[m_rain_num * 6 * 3];
        m_colBuf = new Color[m_rain_num * 4 * 2];
        m_uvBuf = new Vector2[m_rain_num * 4 * 2];
        m_renderer = gameObject.AddComponent<MeshRenderer>();
        //レンダラーの設定
        m_renderer.material = m_mat;
        // Reading renderer.material gives this renderer its own copy of m_mat, so the per-frame
        // Set calls do not change the shared asset.
        m_renderer.material.color = Color.white;
        m_renderer.material.mainTexture = null;
        m_renderer.shadowCastingMode = ShadowCastingMode.Off;
        m_renderer.receiveShadows = false;
        m_renderer.useLightProbes = false;
        m_renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        // 基本的なメッシュの設定
        m_mesh = new Mesh();
        m_mesh.name = "rain";
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = m_mesh;
        // All 8 vertices of a drop share one y and differ only in x (x or x + thickness). The mesh
        // alone has no height, and the rows are told apart only by UV.y and colour.
        Vector3[] vertices = m_vecBuf;
        // 頂点の定義
        for (int i = 0; i < m_rain_num; i++) {
            Vector2 rand_pos = getInitRandomPos();
            float x = rand_pos.x;
            float y = rand_pos.y;
            int index = i * 8;
            vertices[index + 0] = new Vector3(x, y, 0f);
            vertices[index + 1] = new Vector3(x + m_thickness, y, 0f);
            vertices[index + 2] = new Vector3(x, y, 0f);
            vertices[index + 3] = new Vector3(x + m_thickness, y, 0f);
            vertices[index + 4] = new Vector3(x, y, 0f);
            vertices[index + 5] = new Vector3(x + m_thickness, y, 0f);
            vertices[index + 6] = new Vector3(x, y, 0f);
            vertices[index + 7] = new Vector3(x + m_thickness, y, 0f);
        }
        m_mesh.vertices = vertices;
        // インデックスの定義
        int[] triangles = m_idxBuf;
        // Index of the first vertex of the current drop. It steps by 8, so the triangles of each
        // drop use only that drop's own vertices.
        int vcnt = 0;
        for (int i = 0; i < m_rain_num; i++) {
            // Rows 0-1, 1-2 and 2-3 are each joined by two triangles, making one strip of three
            // quads.
            int index = i * 6 * 3;
            triangles[index + 0] = vcnt + 0;
            triangles[index + 1] = vcnt + 1;
            triangles[index + 2] = vcnt + 2;

            triangles[index + 3] = vcnt + 2;
            triangles[index + 4] = vcnt + 1;
            triangles[index + 5] = vcnt + 3;

            triangles[index + 6]  = vcnt + 2;
            triangles[index + 7]  = vcnt + 3;
            triangles[index + 8]  = vcnt + 4;

            triangles[index + 9]  = vcnt + 4;
            triangles[index + 10] = vcnt + 3;
            triangles[index + 11] = vcnt + 5;

            triangles[index + 12] = vcnt + 4;
            triangles[index + 13] = vcnt + 5;
            triangles[index + 14] = vcnt + 6;

            triangles[index + 15] = vcnt + 6;
            triangles[index + 16] = vcnt + 5;
            triangles[index + 17] = vcnt + 7;

            vcnt += 8;
        }
        m_mesh.triangles = triangles;
        // 色の定義
        Color[] colors = m_colBuf;
        // Alpha is 0 on the first row, 0.5 on the second and 1 on the last two, so each drop fades
        // from one end.
        for (int i = 0; i < m_rain_num; i++) {
            int index = i * 8;
            colors[index + 0] = new Color(1, 1, 1, 0.0f);
            colors[index + 1] = new Color(1, 1, 1, 0.0f);
            colors[index + 2] = new Color(1, 1, 1, 0.5f);
            colors[index + 3] = new Color(1, 1, 1, 0.5f);
            colors[index + 4] = new Color(1, 1, 1, 1.0f);
            colors[index + 5] = new Color(1, 1, 1, 1.0f);
            colors[index + 6] = new Color(1, 1, 1, 1.0f);
            colors[index + 7] = new Color(1, 1, 1, 1.0f);
        }
        m_mesh.colors = colors;
        // UVの定義
        Vector2[] uvs = m_uvBuf;
        // UV.y holds the row number 0 to 3 of each vertex pair; UV.x is always 0.
        for (int i = 0; i < m_rain_num; i++)
        {
            int index = i * 8;
            uvs[index + 0] = new Vector2(0, 0);
            uvs[index + 1] = new Vector2(0, 0); 
            uvs[index + 2] = new Vector2(0, 1); 
            uvs[index + 3] = new Vector2(0, 1);
            uvs[index + 4] = new Vector2(0, 2); 
            uvs[index + 5] = new Vector2(0, 2); 
            uvs[index + 6] = new Vector2(0, 3); 
            uvs[index + 7] = new Vector2(0, 3); 
        }
        m_mesh.uv = uvs;
        m_mesh.vertices = m_vecBuf;
        m_mesh.triangles = m_idxBuf;
        m_mesh.colors = m_colBuf;
        m_mesh.uv = m_uvBuf;
        // Bounds come from the coincident row positions, so they span the drop start points but
        // have no vertical size.
        m_mesh.RecalculateNormals();
        m_mesh.RecalculateBounds();
        // 以上。
        m_init = true;
    }

    /// <summary>
    /// Does nothing if Create has not run. The components are removed with the deferred Destroy,
    /// and m_init is cleared at once.
    /// </summary>
    public void Destroy() {
        if (m_init) {
            m_initPosList.Clear();
            m_mesh.Clear();
            // Frees the material copy made by reading renderer.material in Create.
            DestroyImmediate(m_renderer.material);
            Destroy(this.GetComponent<MeshRenderer>());
            Destroy(this.GetComponent<MeshFilter>());
            m_init = false;
        }
    }

    /// <summary>
    /// 初期位置設定
    /// </summary>
    /// <returns></returns>
    private Vector2 getInitRandomPos() {
        // Rejection sampling: picks uniform points in the w by h rectangle centred on the origin
        // until one is at least m_margin from every accepted point.
        int fail_count = 0;
        while (true) {
            Vector2 randPos = new Vector2(
                UnityEngine.Random.Range(-m_range_w / 2.0f, m_range_w / 2.0f),
                UnityEngine.Random.Range(-m_range_h / 2.0f, m_range_h / 2.0f)
            );
            bool isMakeSuccess = true;

            // 生成済みのものと近いか判定する
            for (int i = 0; i < m_initPosList.Count; ++i) {
                float dist = Vector2.Distance(randPos, m_initPosList[i]);
                // With the defaults (4000 by 4000 area, margin 500, 30 drops) most tries pass; a
                // larger margin or more drops makes rejections more common.
                if (dist < m_margin) {
                    isMakeSuccess = false;
                    break;
                }
            }

            // 見つけられた場合
            if (isMakeSuccess) {
                m_initPosList.Add(randPos);
                return randPos;
            }

            // 100回探して見つからなかった場合(0,0)を入れておく
            ++fail_count;
            // The check runs after the increment, so 101 rejected tries return (0,0). That point
            // is not added to the list, so several drops can share it.
            if (fail_count > 100) {
                return Vector2.zero;
            }
        }
    }
    
    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update() {
        // Still null until Create adds the renderer, so the effect does nothing before that.
        if (m_renderer == null) {
            return;
        }

        // シェーダ用の値セット
        m_renderer.material.SetFloat("_RainLen", m_rain_len);
        // Uses the m_move value from the previous frame, because the timer is advanced only after
        // the material is set.
        m_renderer.material.SetFloat("_Move", m_move);
        m_renderer.material.SetColor("_Color", m_rainCol);

        // 雨のFadeInOut
        if(m_moveAnimTimer < m_easeInTime) {
            // easeInTime期間FadeIn
            float rate = m_moveAnimTimer / m_easeInTime;
            // With the defaults (ease-in 0.1 s), timer 0.05 gives rate 0.5 and alpha 0.5.
            m_rain_alpha = Mathf.Lerp(0, 1, rate);
        }
        else if (m_moveAnimTimer > m_move_time - m_easeOutTime) {
            // easeOutTime期間FadeOut
            float rate = (m_moveAnimTimer - (m_move_time - m_easeOutTime)) / m_easeOutTime;
            // With move_time 1 and ease-out 0.1, the fade starts after 0.9 s; timer 0.95 gives
            // rate 0.5 and alpha 0.5. Mathf.Lerp clamps rate to 1.
            m_rain_alpha = Mathf.Lerp(1, 0, rate);
        }
        else {
            m_rain_alpha = 1;
        }
        m_renderer.material.SetFloat("_RainAlpha", m_rain_alpha);

        // 動かす用の値の生成
        m_moveAnimTimer += Time.deltaTime;
        // With the defaults (move_len 1000, move_time 1), timer 0.5 gives m_move 500.
        if (m_moveAnimTimer < m_move_time) {
            float rate = m_moveAnimTimer / m_move_time;
            m_move = Mathf.Lerp(0, m_move_len, rate);
        }
        else {
            // Offset and timer restart together, so each loop runs from 0 and starts with the
            // ease-in again.
            m_move = 0;
            m_moveAnimTimer = 0;
        }
    }
}
