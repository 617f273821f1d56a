/*
 * Draws drifting particles as a single mesh with one quad per particle; the drift offset is sent
 * to the material. Create builds the mesh once. It gives each quad a random spot, a random colour
 * and an alpha of +1 or -1. Each LateUpdate sends the shader values, adds a noise-based sideways
 * drift and a steady vertical drift to move_, and then steps a small state machine. When move_
 * goes past ±1e6 on x or y, that machine shrinks m_size to zero, resets move_ and grows m_size
 * back.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

// 桜エフェクトの作成
public class EfcSakura : MonoBehaviour
{
	private bool m_init;  // 初期化フラグ
	private Vector3[] vertices_;  // 頂点情報
	private int[] triangles_;  // インデックス情報
	private Vector2[] uvs_;  // UV情報
	private Color[] cols_;  // 色情報

	/// <summary>
	/// Number of quads; Create sizes every buffer from it.
	/// </summary>
	public int m_dust_num = 30;  // 生産数
	/// <summary>
	/// After Create this holds half of the width passed in, not the full width.
	/// </summary>
	public float m_range = 1600f;  // 生産範囲
	public float m_size = 100f;  // 大きさ
	public float m_shaking_w = 100f;  // 左右振れ幅
	/// <summary>
	/// Added to move_.y every second. A positive value makes move_.y grow; at 40 per second it
	/// reaches 1e6 after 25000 seconds.
	/// </summary>
	public float m_drop_mov = 40f;  // 下に落ちて行く移動量
	public Color m_color = new Color(1f, 1f, 1f, 1f);  // 基礎色

	/// <summary>
	/// Holds 1 / m_range. For _range 1600, m_range is 800 and this is 0.00125.
	/// </summary>
	private float rangeR_;  // 逆数
	/// <summary>
	/// Total drift offset, sent as _MoveTotal each frame. It is reset to zero only when a refresh
	/// shrink reaches size 0.
	/// </summary>
	private Vector3 move_ = Vector3.zero;  // 移動量
    public Vector3 m_scale = new Vector3(1f, 1f, 1f);  // スケーリング

    private MeshRenderer m_renderer;  // 描画情報
	private Mesh m_mesh;  // データ情報
	public Material m_mat;  // 使用マテリアル

	/// <summary>
	/// EXE while drifting, REFRESH_START while shrinking, REFRESH_END while growing back.
	/// </summary>
	private eState m_state;  // 庭園桜の状態
	private enum eState
	{
		EXE,
		REFRESH_START,
		REFRESH_END,
	}

	/// <summary>
	/// Size saved when a refresh starts, so REFRESH_END knows what size to grow back to.
	/// </summary>
	private float m_size_tmp;

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Start()
	{
	}


	/// <summary>
	/// Runs only once until Destroy. m_color is not an argument and keeps its inspector value.
	/// </summary>
	public void Create(float _range, int _dust_num, float _size, float _shaking_w, float _drop_mov, Vector3 _scale) {
       
		// 初期化済みの場合には対象外とする
		if (m_init) {
			return;
		}
	
		// 桜の設定
		m_range = _range / 2;
		m_dust_num = _dust_num;
		m_size = _size;
		m_shaking_w = _shaking_w;
		m_drop_mov = _drop_mov;

		// スケーリングの設定
        m_scale = _scale;
        transform.localScale = new Vector3(m_scale.x, m_scale.y, m_scale.z);

        // 計算済み値
		rangeR_ = 1.0f / m_range;

		// 必要な変数
		vertices_ = new Vector3[m_dust_num * 4];
		// Each quad uses 4 vertices and 6 indices.
		triangles_ = new int[m_dust_num * 6];
		uvs_ = new Vector2[m_dust_num * 4];
		cols_ = new Color[m_dust_num * 4];
		// renderer.material is read again below; that creates a copy per renderer, so the Set
		// calls do not change m_mat.
		m_renderer = gameObject.AddComponent<MeshRenderer>();
		// レンダラーの設定
		m_renderer.material = m_mat;
		m_renderer.material.color = Color.white;
		m_renderer.shadowCastingMode = ShadowCastingMode.Off;
		m_renderer.receiveShadows = false;
		m_renderer.useLightProbes = false;
		m_renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		// 頂点の定義
		for (int i = 0; i < m_dust_num; i++) {
			// Uniform in [-m_range, m_range] on x and y, which is the full width passed to Create.
			float x = UnityEngine.Random.Range(-m_range, m_range);
			float y = UnityEngine.Random.Range(-m_range, m_range);
			float z = 0;
			Vector3 pos = new Vector3(x, y, z);
			// The 4 corners share one position and differ only by UV, so the mesh alone has no
			// area.
			vertices_[i * 4] = pos;
			vertices_[i * 4 + 1] = pos;
			vertices_[i * 4 + 2] = pos;
			vertices_[i * 4 + 3] = pos;
		}
		// インデックス情報の定義
		for (int i = 0; i < m_dust_num; i++) {
			triangles_[i * 6] = i * 4;
			triangles_[i * 6 + 1] = i * 4 + 1;
			triangles_[i * 6 + 2] = i * 4 + 2;
			triangles_[i * 6 + 3] = i * 4 + 2;
			triangles_[i * 6 + 4] = i * 4 + 1;
			triangles_[i * 6 + 5] = i * 4 + 3;
		}
		// UV情報の設定
		for (int i = 0; i < m_dust_num; i++) {
			uvs_[i * 4] = new Vector2(0, 0); // 左上
			uvs_[i * 4 + 1] = new Vector2(1, 0); // 右上
			uvs_[i * 4 + 2] = new Vector2(0, 1); // 左下
			uvs_[i * 4 + 3] = new Vector2(1, 1); // 右下
		}
		// ランダム値の設定
		for (int i = 0; i < m_dust_num; i++) {
			float r = UnityEngine.Random.Range(0.0f, 1.0f);
			float g = UnityEngine.Random.Range(0.0f, 1.0f);
			float b = UnityEngine.Random.Range(0.0f, 1.0f);
			float a = 1;
			// The integer Range gives 0 to 99, so the alpha is negated in 50 of the 100 cases.
			if (UnityEngine.Random.Range(0, 100) >= 50) { a *= (-1); }
			Color col = new Color(r, g, b, a);
			cols_[i * 4] = col;
			cols_[i * 4 + 1] = col;
			cols_[i * 4 + 2] = col;
			cols_[i * 4 + 3] = col;
		}
		m_mesh = new Mesh();
		m_mesh.name = "dust";
		m_mesh.vertices = vertices_;
		m_mesh.triangles = triangles_;
		m_mesh.uv = uvs_;
		m_mesh.colors = cols_;
		// The bounds are a fixed box 1e8 wide centred on the origin, so they do not depend on the
		// coincident vertex positions.
		m_mesh.bounds = new Bounds(Vector3.zero, Vector3.one * 1e8f);
		MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = m_mesh;
		m_init = true;
		m_state = eState.EXE;
	}

	public void Destroy() {
		if (m_init) {
			m_mesh.Clear();
			// Frees the material copy made by renderer.material.
			DestroyImmediate(m_renderer.material);
			Destroy(this.GetComponent<MeshRenderer>());
			Destroy(this.GetComponent<MeshFilter>());
			m_init = false;
			m_state = eState.EXE;
		}
	}

	/// <summary>
	/// レンダー後処理
	/// </summary>
	private void LateUpdate()
	{
		
		if(m_renderer == null)
		{
			return;
		}

		// Shader values and move_ are updated before the state test, so the test sees this frame's
		// drift.
		update();

		switch (m_state)
		{
			case eState.EXE:
				// Also true when move_ goes past -1e6, which a negative m_drop_mov or a steady
				// sideways drift can cause.
				if (isMoveRefresh())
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
					// Steps by frame, not by time. A size of 100 takes 250 frames to reach 0 and
					// 250 frames to grow back.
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
	/// 庭園桜の更新処理
	/// </summary>
	private void update()
	{
		m_renderer.material.SetFloat("_Range", m_range);
		m_renderer.material.SetFloat("_RangeR", rangeR_);
		m_renderer.material.SetFloat("_Size", m_size);
		m_renderer.material.SetVector("_MoveTotal", move_);
		m_renderer.material.SetVector("_CamUp", Vector3.up);
		m_renderer.material.SetVector("_TargetPosition", Vector3.zero);
		m_renderer.material.SetColor("_Color", m_color);

        // One noise sample is shared by every particle and moves slowly with time. Since
        // PerlinNoise is about 0 to 1, the sideways speed is about ±m_shaking_w / 2, so ±50 per
        // second with the default.
        float x = (Mathf.PerlinNoise(0, Time.time * 0.1f) - 0.5f) * m_shaking_w;
		float y = m_drop_mov;
		float z = 0;
		move_ += new Vector3(x, y, z) * Time.deltaTime;
		move_.z = 0;
	}

	/// <summary>
	/// 再生成が必要かの判定処理
	/// </summary>
	/// <returns></returns>
	private bool isMoveRefresh()
	{
		// The bounds are ±1e6 on x and y; z is kept at 0 by update.
		if( move_.x < -1000000 || move_.y < -1000000 ||
			move_.x > 1000000 || move_.y > 1000000 ) { return true; }
		return false;
	}
}
