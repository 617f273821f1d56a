using UnityEngine;

/// <summary>
/// Keeps at most one hawk animation as a child of this object, matching the attribute given to
/// Setup. The hawk is rebuilt only when the attribute changes. SetPosition and SetReverse move or
/// flip the current hawk and do nothing while there is none.
/// </summary>
public class HawkController : MonoBehaviour
{
	private GameObject hawkObj;

	/// <summary>
	/// Starts at None so the first Setup with a valid attribute always creates a hawk.
	/// </summary>
	private GameUtility.Attr hawkAttr = GameUtility.Attr.None;

	public void Setup(GameUtility.Attr attr)
	{
		if (hawkObj != null)
		{
			// Calling Setup again with the same attribute keeps the existing hawk and its position
			// and rotation.
			if (attr == hawkAttr)
			{
				return;
			}
			Object.Destroy(hawkObj);
		}
		hawkAttr = attr;
		// Attributes outside None to Dark leave no hawk; the old one is already destroyed.
		if (hawkAttr < GameUtility.Attr.None || GameUtility.Attr.Dark < hawkAttr)
		{
			return;
		}
		hawkObj = MenuFactory.Instance.CreateHawkAnimation(hawkAttr);
		// The new hawk is reset to this object's origin, unit scale and no rotation, and moved
		// onto this object's layer.
		hawkObj.transform.parent = base.transform;
		hawkObj.transform.localPosition = Vector3.zero;
		hawkObj.transform.localScale = Vector3.one;
		hawkObj.transform.localRotation = Quaternion.identity;
		GameUtility.ChangeLayersRecursively(hawkObj, base.gameObject.layer);
	}

	public void SetPosition(Vector3 pos)
	{
		if (hawkObj != null)
		{
			hawkObj.transform.localPosition = pos;
		}
	}

	public void SetReverse(bool isReverse)
	{
		if (hawkObj != null)
		{
			// Reverse turns the hawk 180 degrees around the vertical axis, which mirrors it left
			// to right.
			hawkObj.transform.localRotation = (isReverse ? Quaternion.AngleAxis(180f, Vector3.up) : Quaternion.identity);
		}
	}
}
