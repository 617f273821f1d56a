/*
 * Plays a two-part summon effect: after a wait, a flying effect rises 960 units above the start
 * point and drops onto the landing point, then a hit effect plays there. Setup must be called
 * before Run, since Run's GotoTable reads the stage table that Setup builds. Each frame, Update
 * calls the current stage's action. Every timed stage goes through Update_CommonTbl, which loads
 * the next table entry when its time runs out. Callers get one callback when the ball lands and
 * another when the hit effect ends.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AwakenChangeAfterUnitBall : MonoBehaviour
{
	/**
	 * @breif  デバッグ用座標( m_dbg target->startも可)
	*/
	public GameObject m_dbg_target;
	public GameObject m_dbg_start;
	private float m_current_time;
	private Vector3 m_landing_pos;
	private Vector3 m_start_pos;

	private Vector3 m_target_pos;
	private float m_animation_total_time = 0.3f;
	private float RISE_UP_Y_POSITION = 960f;
	public GameObject m_obj_eff_flying;
	public GameObject m_obj_eff_hit;
	private EffectController m_eff_hit;
	private byte m_tbl_index;
	private float m_rate;

	private Vector3 m_fall_start_pos;

	/**
	 * @breif エフェクトの動き
	*/
	private AnimData[] m_tbl;
	private Vector3 zeroVector = new Vector3(0f, 0f, -10f);

	private const float Z_POS = -1f;

	private Action m_action;
	private Action m_callback;
	private Action m_callback_finished;

	private void Awake()
	{
		m_eff_hit = m_obj_eff_hit.GetComponent<EffectController>();
	}

	private void Start()
	{
	}

	public void Setup()
	{

		AnimData[] tbl = new AnimData[]
		{
			new AnimData{
				m_action = Update_Stay,
				m_animation_time = 1f,
			},
			new AnimData{
				m_action = Update_RiseUp,
				m_animation_time = 0.35f,
			},
			new AnimData{
				m_action = Update_FallDown,
				m_animation_time = 0.35f,
			},
			new AnimData{
				m_action = Update_HitToEnd,
				m_animation_time = 0.5f,
			},
			new AnimData{
				m_action = Update_DummyEnd,
				m_animation_time = 0.4f,
			},
		};
		m_tbl = tbl;
		m_current_time = 0f;
		m_action = null;
		m_tbl_index = 0;
	}


	/**
	 * @brief Unitユニット召喚演出
	*/
	public void Run(Vector3 startPos, Vector3 landingPos, Action callback_hit, Action callback_finished)
	{
		m_callback = callback_hit;
		m_callback_finished = callback_finished;
		if (m_obj_eff_flying != null)
		{
			UnityUtility.Active(m_obj_eff_flying);
			m_obj_eff_flying.transform.position = startPos;
		}
		if (m_obj_eff_hit != null)
		{
			UnityUtility.Deactive(m_obj_eff_hit);
		}

		m_start_pos = startPos;

		m_landing_pos = landingPos;
		// The peak is straight above the start, offset only along world up.
		m_target_pos = startPos + Vector3.up * RISE_UP_Y_POSITION;
		m_current_time = 0f;
		this.transform.localScale = Vector3.one;
		// Starts at the wait stage, which lasts 1 second before the rise begins.
		GotoTable(0);
	}

	private void Update()
	{
		if (m_action != null)
		{
			m_action();
		}
	}

	private void GotoTable(byte next_index)
	{
		m_tbl_index = next_index;
		// Past the table end, m_action keeps its previous stage, so nothing is loaded.
		if (m_tbl_index >= m_tbl.Length)
		{
			return;
		}
		AnimData data = m_tbl[m_tbl_index];
		m_action = data.m_action;
		m_current_time = 0f;
		m_animation_total_time = data.m_animation_time;
	}

	/// <summary>
	/// Returns true only on the frame the stage's time runs out; by then m_rate is 1 and the next
	/// stage is already loaded. Example: with 0.35 s total and 0.175 s elapsed, m_rate is 0.5.
	/// </summary>
	private bool Update_CommonTbl(float deltaTime)
	{
		m_current_time += deltaTime;
		if (m_current_time >=  m_animation_total_time)
		{
			m_rate = 1f;
			++m_tbl_index;
			GotoTable(m_tbl_index);
			return true;
		}
		m_rate = m_current_time / m_animation_total_time;
		return false;
	}

	//WAITアニ
	private void Update_Stay()
	{
		//活動時間が終わったら次の処理
		Update_CommonTbl(Time.deltaTime);
	}

	//上に飛んでいくアニ
	private void Update_RiseUp()
	{
		float deltaTime = Time.deltaTime;
		if (Update_CommonTbl(deltaTime))
		{
			// The fall begins at the landing point's x and z but at the height the rise reached.
			m_fall_start_pos = m_landing_pos;
			m_fall_start_pos.y = m_obj_eff_flying.transform.position.y;
		}
		// The easing maps rate 0 to 1/7, rate 0.5 to about 0.571 and rate 1 to 1, so motion starts
		// 1/7 along the path and slows toward the end.
		m_obj_eff_flying.transform.position = Vector3.Lerp(m_start_pos, m_target_pos, m_rate + (1f - m_rate) / 7f);
	}

	//落下直前
	private void Update_FallDown()
	{
		float deltaTime = Time.deltaTime;
		if (Update_CommonTbl(deltaTime))
		{
			// The hit callback runs once, on the frame the fall stage ends.
			if(m_callback != null) m_callback();

			UnityUtility.Deactive(m_obj_eff_flying);
			UnityUtility.Active(m_obj_eff_hit);
			// The hit effect bursts on the landing spot, where the ball ends its fall.
			m_obj_eff_hit.transform.position = m_landing_pos;
			m_obj_eff_flying.transform.position = m_landing_pos;
			m_eff_hit.Play();
		}

		m_obj_eff_flying.transform.position = Vector3.Lerp(m_fall_start_pos, m_landing_pos, m_rate + (1f - m_rate) / 7f);
	}

	//落下して終わり
	private void Update_HitToEnd()
	{
		float deltaTime = Time.deltaTime;
		if (Update_CommonTbl(deltaTime))
		{
			// The finished callback runs 0.5 s after the hit; the next stage's action is empty and
			// never advances.
			if(m_callback_finished != null) m_callback_finished();

			UnityUtility.Deactive(m_obj_eff_flying);
			m_eff_hit.Stop();
			UnityUtility.Deactive(m_obj_eff_hit);
		}
	}

	//ダミーで0時対策
	private void Update_DummyEnd()
	{
	}

	/// <summary>
	/// One stage: the per-frame action and its duration in seconds.
	/// </summary>
	public struct AnimData
	{
		public Action m_action;
		//再生時間
		public float m_animation_time;
	}
}
