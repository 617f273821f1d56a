/*
 * Two-button prompt with a title, explanation and button labels supplied by the caller. Awake
 * caches the title and explanation components, so Setup must come after Awake.
 */
using UnityEngine;

public class ReviewDialogController : UIDialogViewController
{
	public GameObject titleLabelObj;

	private UIShadowTextController titleLabel;

	public GameObject explainLabelObj;

	private tk2dTextMesh explainLabel;

	public GameObject buttonObject;

	protected virtual void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(string title, string explain, string buttonYes, string buttonNo)
	{
		SetTitleText(title);
		SetExplainText(explain);
		buttonObject.SetActive(true);
		DialogButtonController buttonRow = buttonObject.GetComponent<DialogButtonController>();
		// Button 0 of the row gets buttonNo and button 1 gets buttonYes, so the row's order
		// decides which button is which.
		CommonDialogButtonController noButton = buttonRow.Buttons[0].GetComponent<CommonDialogButtonController>();
		noButton.SetLabel(buttonNo);
		CommonDialogButtonController yesButton = buttonRow.Buttons[1].GetComponent<CommonDialogButtonController>();
		yesButton.SetLabel(buttonYes);
	}

	private void SetTitleText(string title)
	{
		titleLabel.Text = title;
	}

	private void SetExplainText(string explain)
	{
		explainLabel.text = explain;
		explainLabel.Commit();
	}
}
