/*
 * Sets a caption and places two icons symmetrically on either side of it.
 */
using UnityEngine;

public class CautionLabel : MonoBehaviour
{
	[SerializeField]
	private GameObject labelObj;

	private UIShadowTextController label;

	[SerializeField]
	private GameObject leftIconObj;

	[SerializeField]
	private GameObject rightIconObj;

	void Awake()
	{
		this.label = labelObj.GetComponent<UIShadowTextController>();
	}

	public void SetLable(string text)
	{
		UnityUtility.SetText(this.label, text);

		Vector2 size = this.label.GetMeshDimensions;
		// Icons sit 12 units beyond each edge of the text: text 100 wide puts them at x -62 and
		// 62.
		float x = size.x / 2 + 12 /* padding.x */;

		Vector3 pos = this.leftIconObj.transform.localPosition;
		pos.x = -x;
		this.leftIconObj.transform.localPosition = pos;

		pos = this.rightIconObj.transform.localPosition;
		pos.x = x;
		this.rightIconObj.transform.localPosition = pos;
	}
}
