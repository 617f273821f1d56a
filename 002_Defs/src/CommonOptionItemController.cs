/*
 * Base for option items; SetLabel writes nothing when no label is assigned.
 */
using UnityEngine;

public class CommonOptionItemController : MonoBehaviour
{
	[SerializeField]
	private UIShadowTextController label;

	protected void SetLabel(string text)
	{
		if (label != null)
		{
			UnityUtility.SetText(label, text);
		}
	}
}
