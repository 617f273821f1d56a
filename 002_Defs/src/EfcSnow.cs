/*
 * Draws a snow field as one mesh of zero-area quads; the fall and a shared sideways drift come
 * from an offset sent to the material. Create places each quad at a random x, y and a small
 * negative z, and builds a fixed index and UV layout. LateUpdate calls update to send the shader
 * values and add to move_, then steps a state machine. Once move_.y falls below -1e6, it shrinks
 * m_size to zero, resets move_ and grows the size back.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

// 吹雪作成
public class EfcSnow : MonoBehaviour
{
	private bool m_init;  // 初期化フラグ
	private Vector3[] vertices_;  // 頂点情報
	private int[] triangles_;  // 面情報
	private Vector2[] uvs_;  // UV情報

	/// <summary>
	/// Quad count; the buffers hold 4 vertices and 6 indices for each quad.
	/// </summary>
	public int m_snow_num = 1000;  // 生成数
	/// <summary>
	/// Full width of the field. Unlike EfcSakura, it is halved when used, not when stored.
	/// </summary>
	public float m_range = 1600;  // 生成範囲
	public float m_size = 20;  // 大きさ
	public float m_shaking_w = 100;  // 左右振れ幅
	/// <summary>
	/// Negative by default, so move_.y falls. At -40 per second it passes -1e6 after 25000 seconds.
	/// </summary>
	public float m_drop_mov = -40;  // 下に落ちて行く移動量

	/// <summary>
	/// Holds 1 / (m_range / 2). For 1600 that is 0.00125, matching the _Range of 800 sent in
	/// update.
	/// </summary>
	private float rangeR_;  // 逆数
	private Vector3 move_ = Vector3.zero;  // 移動量
    public Vector3 m_scale = new Vector3(1f, 1f, 1f);  // スケーリング


    private MeshRenderer m_renderer;  // 描画情報
	private Mesh m_mesh;  // データ情報
	public Material m_mat;  // 使用マテリアル

	/// <summary>
	/// EXE while falling, REFRESH_START while shrinking, REFRESH_END while growing back.
	/// </summary>
	private eState m_state;  // 吹雪の状態
	private enum eState
	{
		EXE,
		REFRESH_START,
		REFRESH_END,
	}

	private float m_size_tmp;

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Start()
	{
		
	}

	/// <summary>
	/// 外部からのメッシュの作成処理
	/// </summary>
	public void Create(float _range, int _snow_num, float _snow_size, float _snow_shaking_w, float _snow_drop_mov, Vector3 _snow_scale) {
	
		// 初期化済みの場合には対象外とする
		if (m_init) {
			return;
		}
	
		// 値の設定
		m_range = _range;
		// Create is skipped once m_init is set, until Destroy clears it.
		m_snow_num = _snow_num;
		m_size = _snow_size;
		m_shaking_w = _snow_shaking_w;
		m_drop_mov = _snow_drop_mov;

		// スケーリングの設定
        m_scale = _snow_scale;
        transform.localScale = new Vector3(m_scale.x, m_scale.y, m_scale.z);

        // 計算済み値
        rangeR_ = 1.0f / (m_range / 2.0f);

		// 必要な変数
		vertices_ = new Vector3[m_snow_num * 4];
		// Index and UV buffers follow the same quad layout as EfcSakura; no colour buffer is made.
		triangles_ = new int[m_snow_num * 6];
		uvs_ = new Vector2[m_snow_num * 4];
		m_renderer = gameObject.AddComponent<MeshRenderer>();
		//レンダラーの設定
		m_renderer.material = m_mat;
		m_renderer.material.color = Color.white;
		m_renderer.shadowCastingMode = ShadowCastingMode.Off;
		m_renderer.receiveShadows = false;
		m_renderer.useLightProbes = false;
		m_renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		// 頂点の定義
		for (int i = 0; i < m_snow_num; i++) {
			// Uniform in ±m_range/2 on x and y.
			float x = UnityEngine.Random.Range(-m_range/2.0f, m_range/2.0f);
			float y = UnityEngine.Random.Range(-m_range/2.0f, m_range/2.0f);
			// Both bounds are ints, so the integer Range is used: z is a whole number from -60 to
			// -11.
			float z = UnityEngine.Random.Range(-60, -10);
			Vector3 pos = new Vector3(x, y, z);
			// All 4 corners share one position and are told apart only by UV.
			vertices_[i * 4] = pos;
			vertices_[i * 4 + 1] = pos;
			vertices_[i * 4 + 2] = pos;
			vertices_[i * 4 + 3] = pos;
		}
		// インデックスの定義
		for (int i = 0; i < m_snow_num; i++) {
			triangles_[i * 6] = i * 4;
			triangles_[i * 6 + 1] = i * 4 + 1;
			triangles_[i * 6 + 2] = i * 4 + 2;
			triangles_[i * 6 + 3] = i * 4 + 2;
			triangles_[i * 6 + 4] = i * 4 + 1;
			triangles_[i * 6 + 5] = i * 4 + 3;
		}
		// UVの定義
		for (int i = 0; i < m_snow_num; i++) {
			uvs_[i * 4] = new Vector2(0, 0); // top left
			uvs_[i * 4 + 1] = new Vector2(1, 0); // top right
			uvs_[i * 4 + 2] = new Vector2(0, 1); // bottom left
			uvs_[i * 4 + 3] = new Vector2(1, 1); // bottom right
		}
		// 基本情報の設定
		m_mesh = new Mesh();
		m_mesh.name = "snow";
		m_mesh.vertices = vertices_;
		m_mesh.triangles = triangles_;
		m_mesh.uv = uvs_;
		// Fixed bounds, 1e8 wide on each axis, replacing those of the coincident vertices.
		m_mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 1e8f);
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = m_mesh;
		m_init = true;
		m_state = eState.EXE;
	}

	/// <summary>
	/// メッシュの削除
	/// </summary>
	public void Destroy() {
		// Removes the components with the deferred Destroy; the material copy made by
		// renderer.material is freed at once.
		if (m_init) {
			m_mesh.Clear();
			DestroyImmediate(m_renderer.material);
			Destroy(this.GetComponent<MeshRenderer>());
			Destroy(this.GetComponent<MeshFilter>());
			m_init = false;
			m_state = eState.EXE;
		}
	}

	private void LateUpdate()
	{
		if(m_renderer == null)
		{
			return;
		}

		update();

		switch (m_state)
		{
			case eState.EXE:
				// Only a fall below -1e6 starts a refresh; a positive m_drop_mov or sideways drift
				// never triggers one.
				if (move_.y < -1000000)
				{
					m_state = eState.REFRESH_START;
					m_size_tmp = m_size;
				}
				break;
			case eState.REFRESH_START:
				if (m_size <= 0)
				{
					m_state = eState.REFRESH_END;
					m_size = 0;
					move_ = Vector3.zero;
				}
				else
				{
					// Shrinks by 0.4 each frame whatever the frame time, so size 20 takes 50
					// frames to reach 0.
					m_size -= 0.4f;
				}
				break;
			case eState.REFRESH_END:
				if (m_size >= m_size_tmp)
				{
					m_state = eState.EXE;
					m_size = m_size_tmp;
				}
				else
				{
					m_size += 0.4f;
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// 吹雪の更新処理
	/// </summary>
	private void update()
	{
		// The material gets half of the stored m_range, matching rangeR_.
		m_renderer.material.SetFloat("_Range", m_range/2.0f);
		m_renderer.material.SetFloat("_RangeR", rangeR_);
		m_renderer.material.SetFloat("_Size", m_size);
		m_renderer.material.SetVector("_MoveTotal", move_);
		m_renderer.material.SetVector("_CamUp", Vector3.up);
		m_renderer.material.SetVector("_TargetPosition", Vector3.zero);

        // One noise value for the whole field, about ±m_shaking_w / 2 per second. It is scaled by
        // deltaTime with the fall speed before being added to move_.
        float x = (Mathf.PerlinNoise(0, Time.time * 0.1f) - 0.5f) * m_shaking_w;
		float y = m_drop_mov;
		float z = 0;
		move_ += new Vector3(x, y, z) * Time.deltaTime;
		move_.z = 0;
	}
}
