/*
 * Shows or hides a frame object and an orb object together; both calls do nothing unless both
 * serialized references are assigned.
 */
using UnityEngine;

public class UnitViewAwakenFrameController : MonoBehaviour
{
	[SerializeField] GameObject m_obj_frame;
	[SerializeField] GameObject m_obj_orb;

	//フレームオーブを表示
	public void Activate()
	{
		if (m_obj_frame == null || m_obj_orb == null)
		{
			return;
		}
		UnityUtility.Active(m_obj_frame);
		UnityUtility.Active(m_obj_orb);
	}

	//フレームオーブを隠す
	public void Deactivate()
	{
		if (m_obj_frame == null || m_obj_orb == null)
		{
			return;
		}
		UnityUtility.Deactive(m_obj_orb);
		UnityUtility.Deactive(m_obj_frame);
	}
}
