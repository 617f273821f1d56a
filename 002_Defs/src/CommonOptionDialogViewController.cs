/*
 * Shows an options dialog whose title and button text come from the caller. It saves the
 * OptionController found under it whenever any button message arrives, before the base class
 * handles the message.
 */
using UnityEngine;

public class CommonOptionDialogViewController : UIDialogViewController
{
	[SerializeField]
	private tk2dTextMesh titleLabel;

	[SerializeField]
	private tk2dTextMesh buttonLabel;

	private OptionController option;

	public override void ReceivedMessage(int index)
	{
		option.Save();
		base.ReceivedMessage(index);
	}

	public void Setup(string titleText, string buttonText)
	{
		UnityUtility.SetText(titleLabel, titleText);
		UnityUtility.SetText(buttonLabel, buttonText);
	}

	private void Awake()
	{
		option = base.gameObject.GetComponentInChildren<OptionController>();
	}
}
