/*
 * One-button message dialog with an added sprite. Awake caches the explanation, the button label
 * and the image. Setup sets the texts and the anchor position, and SetImage switches the sprite by
 * name.
 */
using UnityEngine;

public class SimpleImageDialogController : UIDialogViewController
{
	public GameObject explainTextObj;

	private tk2dTextMesh explainText;

	public GameObject buttonLabelObj;

	private tk2dTextMesh buttonLabel;

	public GameObject anchorObj;

	public GameObject imageObj;

	private tk2dSprite image;

	private void Awake()
	{
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
		buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();
		image = imageObj.GetComponent<tk2dSprite>();
	}

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(string explain, string buttonLabel, Vector3 pos)
	{
		SetExplain(explain);
		SetButtonLabel(buttonLabel);
		anchorObj.transform.localPosition = pos;
	}

	/// <summary>
	/// Without a position, the anchor goes to the origin.
	/// </summary>
	public void Setup(string explain, string buttonLabel)
	{
		Setup(explain, buttonLabel, Vector3.zero);
	}

	public void SetExplain(string explain)
	{
		explainText.text = explain;
		explainText.Commit();
	}

	public void SetButtonLabel(string label)
	{
		buttonLabel.text = label;
		buttonLabel.Commit();
	}

	public void SetImage(string imageName)
	{
		// A null or empty name leaves the current sprite unchanged.
		if (!string.IsNullOrEmpty(imageName))
		{
			image.spriteId = image.GetSpriteIdByName(imageName);
		}
	}
}
