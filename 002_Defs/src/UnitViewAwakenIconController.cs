/*
 * Animates an awaken icon and its aura sprite every frame by mode: None hides both, while any
 * other mode shows both and, unless isStop is set, pulses the icon and aura. Pause freezes all
 * updates.
 */
using UnityEngine;

public class UnitViewAwakenIconController : MonoBehaviour
{
	public enum Mode
	{
		None,
		ReadyTrans,
		Awaken,
	}

	private const float ANIM_TIME = 6.6f;
	[SerializeField]
	GameObject m_obj_icon;
	tk2dCustomSprite m_sp_icon;
	[SerializeField]
	GameObject m_obj_aura;
	tk2dCustomSprite m_sp_aura;
	Mode mode;
	[HideInInspector]
	public bool isStop;
	private bool isPause = false;
	public void Pause(bool flag) {
		isPause = flag;
	}


	public void SetMode(Mode newMode) {
		mode = newMode;
	}

	void Awake() {
		m_sp_aura = m_obj_aura.GetComponent<tk2dCustomSprite>();
		m_sp_icon = m_obj_icon.GetComponent<tk2dCustomSprite>();
	}

	void Update()
	{
		if(isPause) {
			return;
		}
		if (m_sp_aura == null || m_sp_icon == null)
		{
			return;
		}

		//何も無い
		if (mode == Mode.None)
		{
			UnityUtility.Deactive(m_obj_aura);
			UnityUtility.Deactive(m_obj_icon);
			return;
		}
		UnityUtility.Active(m_obj_aura);
		UnityUtility.Active(m_obj_icon);

		//toneが使ってるので止める
		if (isStop)
		{
			return;
		}

		// |sin(time)| gives a 0 to 1 pulse that repeats every pi seconds, e.g. near 1 at time
		// 1.57; Lerp(0, 1, t1) equals t1.
		float t1 = Mathf.Abs(Mathf.Sin(Time.time));
		float aura_r = Mathf.Lerp(0, 1, t1);

		//覚醒済み
		if (mode == Mode.Awaken)
		{
			m_sp_icon.color = new Color(1, 1, 1, 1);
		}
		//覚醒可能
		else if (mode == Mode.ReadyTrans)
		{
			m_sp_icon.color = new Color(1, 1, 1, t1);
			// Zeroing t1 after tinting the icon gives the aura alpha 0 in this mode, while its
			// scale still pulses with aura_r.
			t1 = 0;
		}

		m_sp_aura.scale = Vector3.one * aura_r;
		m_sp_aura.color = new Color(1, 1, 1, t1);
	}
}
