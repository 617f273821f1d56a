/*
 * Animates a point pickup in two phases that share one timer. BootMove scatters it outward from
 * where it spawned while its base scale grows from 0 to 1. StartMove then flies it to the
 * playerAwakenPt or enemyAwakenPt object chosen in BootMove, shrinking it back to 0, and invokes
 * the end callback on arrival. Update runs both phases, adds a sine pulse on top of the base scale
 * and pins z to Z_POS each frame. Pause stops Update and the particles, and BootMove must precede
 * StartMove because StartMove reads the target object and spawn point that BootMove stores.
 */
using UnityEngine;

public class DropAwakenPtController : MonoBehaviour
{
	//-------------------------------------- Consts ---------------------------------------
	const float TARGET_MOVE_TIME = 0.325f;

	const float TARGET_BOOT_TIME = 0.275f;

	const float POP_CYCLE_TIME = 0.8f;

	const float Z_POS = -101;
	//-------------------------------------- Consts ---------------------------------------

	public GameObject m_objNumberLabel;

	private float m_timer;

	private bool m_isMoveToTarget;

	private bool m_isBootAnimation;

	public Vector3 m_startPos;

	public Vector3 m_targetPos;

	public Vector3 m_offsetPos;

	private int m_pt;

	private System.Action m_endCallback;

	private float m_base_mul_scale = 1f;

	private float m_pop_scale = 1.0f;

	private float m_startScale;

	private float m_targetScale;

	private bool isPause;

	public void Pause(bool flag)
	{
		isPause = flag;
		if (flag)
		{
			UnityUtility.PauseParticles(this.gameObject, -1);
		}
		else
		{
			UnityUtility.PlayParticles(this.gameObject);
		}
	}

	void Awake()
	{
	}

	void OnEnable()
	{
		m_pt = 0;
		// Zeroing the base scale keeps a reused object at scale 0 until BootMove's animation grows
		// it.
		m_base_mul_scale = 0.0f;
	}

	public void BootMove(int addPt, float moveDist, bool isPlayer, bool isLarge)
	{
		UnityUtility.Active(this.gameObject);

		// Large drops scatter 0.9 to 1.85 times moveDist, the others 1.0 to 1.65 times.
		float initDist = (isLarge) ? moveDist * Random.Range(0.9f, 1.85f) : moveDist * Random.Range(1.0f, 1.65f);

		m_pt = addPt;

		m_objNumberLabel = (isPlayer) ?
			GamePlayManager.Instance.playerAwakenPt.gameObject :
			GamePlayManager.Instance.enemyAwakenPt.gameObject;

		m_timer = 0f;

		m_isBootAnimation = true;

		m_isMoveToTarget = false;

		m_startScale = 0;

		m_targetScale = 1;

		m_base_mul_scale = m_startScale;

		m_startPos = this.transform.position;

		// Rotating (d, d, d) about z leaves an xy offset of length d times the square root of 2,
		// so initDist 10 lands about 14.1 units away; the z part is overwritten just below.
		m_targetPos = this.transform.position + Quaternion.Euler(0, 0, Random.Range(0, 360)) * (Vector3.one * initDist);

		m_startPos = new Vector3(m_startPos.x, m_startPos.y, Z_POS);
		m_targetPos = new Vector3(m_targetPos.x, m_targetPos.y, Z_POS);
	}

	public void StartMove(System.Action endCallback)
	{
		m_timer = 0;

		m_isMoveToTarget = true;
		m_isBootAnimation = false;

		m_endCallback = endCallback;

		m_startScale = m_base_mul_scale;

		m_targetScale = 0;

		// From here on, positions are offsets from the spawn point, which m_offsetPos keeps;
		// MoveToTargetAnimation adds it back each frame. The label position is read only once,
		// here.
		Vector3 nstart_pos = this.transform.position - m_startPos;

		m_targetPos = m_objNumberLabel.transform.position - m_startPos;

		m_offsetPos = m_startPos;

		m_startPos = nstart_pos;

		m_targetPos = new Vector3(m_targetPos.x, m_targetPos.y, Z_POS);
		m_offsetPos = new Vector3(m_offsetPos.x, m_offsetPos.y, Z_POS);
		m_startPos = new Vector3(m_startPos.x, m_startPos.y, Z_POS);
	}

	void Update()
	{
		if (isPause)
		{
			return;
		}

		float deltaTime = Time.deltaTime;

		BootAnimation(deltaTime);

		MoveToTargetAnimation(deltaTime);

		PopScale();

		SyncLocalPosition();
	}

	private void PopScale()
	{
		// The pulse is ±12.5% with a 0.8 s period. It runs from Time.time, so it is not reset per
		// animation: at Time.time 0.2 the sine is 1 and the scale factor is 1.125.
		m_pop_scale = 1.0f + 0.125f * Mathf.Sin((Time.time / POP_CYCLE_TIME) * 360 * Mathf.Deg2Rad);

		this.transform.localScale = Vector3.one * m_base_mul_scale * m_pop_scale;
	}

	private void SyncLocalPosition()
	{
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, Z_POS);
	}

	private void BootAnimation(float deltaTime)
	{
		if (!m_isBootAnimation)
		{
			return;
		}

		m_timer += deltaTime;

		float nTimer = Mathf.Clamp(m_timer / TARGET_BOOT_TIME, 0f, 1);

		if (nTimer >= 1)
		{
			this.transform.position = m_targetPos;
			m_isBootAnimation = false;

			m_base_mul_scale = m_targetScale;
		}
		else
		{
			// This is a nested lerp that eases out. At t = 0.5 the inner point is 0.375 of the way
			// and the outer lerp halves the rest, giving 0.6875 of the way.
			this.transform.position = Vector3.Lerp(Vector3.Lerp(m_startPos, m_targetPos, nTimer * 0.75f), m_targetPos, nTimer);

			m_base_mul_scale = Mathf.Lerp(m_startScale, m_targetScale, nTimer);

			this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, Z_POS);
		}
	}

	private void MoveToTargetAnimation(float deltaTime)
	{
		if (!m_isMoveToTarget)
		{
			return;
		}

		m_timer += deltaTime;

		float nTimer = Mathf.Clamp(m_timer / TARGET_MOVE_TIME, 0f, 1);

		if (nTimer >= 1)
		{
			m_base_mul_scale = m_targetScale;

			this.transform.position = new Vector3(m_targetPos.x + m_offsetPos.x, m_targetPos.y + m_offsetPos.y, Z_POS);

			m_isMoveToTarget = false;

			if (m_endCallback != null)
			{
				m_endCallback();
			}
		}
		else
		{
			Vector3 move_pos_0 = Vector3.Lerp(m_startPos, m_targetPos, nTimer);
			// Slerp treats both points as directions from the spawn point, which bends the path
			// instead of keeping it straight.
			Vector3 move_pos_1 = Vector3.Slerp(move_pos_0, m_targetPos, nTimer);

			move_pos_1 = new Vector3(move_pos_1.x + m_offsetPos.x, move_pos_1.y + m_offsetPos.y, Z_POS);

			this.transform.position = move_pos_1;

			m_base_mul_scale = Mathf.Lerp(m_startScale, m_targetScale, nTimer);
		}
	}
}
