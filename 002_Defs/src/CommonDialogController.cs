/*
 * Generic dialog with a title, an explanatory text and three alternative button groups in
 * ButtonObjects: 0 single, 1 double, 2 triple. Each Setup method sets the texts, activates only
 * its own group through ActiveButtons, and labels the group's buttons through the
 * CommonDialogButtonController on each DialogButtonController.Buttons entry. Setting the explain
 * text also calls AdjustSize, which fits the UIElasticController to the text height with a minimum
 * of 150. The labels cached in Awake must exist before any Setup runs.
 */
using UnityEngine;

public class CommonDialogController : UIDialogViewController
{
	#region Label Configure

	[SerializeField]
	protected GameObject     titleLabelObj;
	protected UIShadowTextController titleLabel;

	[SerializeField]
	protected GameObject     explainLabelObj;
	protected tk2dTextMesh explainLabel;

	/// <summary>
	/// Reads and writes explainLabel directly, so explainLabelObj must be assigned.
	/// </summary>
	public int ExplainWordWrapWidth {
		get {
			return explainLabel.wordWrapWidth;
		}
		set {
			explainLabel.wordWrapWidth = value;
		}
	}

	#endregion

	[SerializeField]
	protected GameObject[]   ButtonObjects;

	#region Setup

	/// <summary>
	/// Returns without changing anything if group 0 is absent.
	/// </summary>
	public void SetupSingle(string title, string explain, string button1)
	{
		if( ButtonObjects[0] == null )
			return;

		SetTitleText(title);
		SetExplainText(explain);

		ActiveButtons(0);

		DialogButtonController script = ButtonObjects[0].GetComponent<DialogButtonController>();
		var buttonScript = script.Buttons[0].GetComponent<CommonDialogButtonController>();
		buttonScript.SetLabel(button1);
	}
	
	/// <summary>
	/// Like SetupSingle, but with a cancel sound, a swapped sprite, and the button placed in
	/// backKeys slot 0; an empty or null array is replaced by a one-element array.
	/// </summary>
	public void SetupSingleNo(string title, string explain, string button1)
	{
		if( ButtonObjects[0] == null )
			return;
		
		SetupSingle(title, explain, button1);

		DialogButtonController script = ButtonObjects[0].GetComponent<DialogButtonController>();
		var buttonScript = script.Buttons[0].GetComponent<CommonDialogButtonController>();
		buttonScript.SetButtonSe( UITouchController.TypeSE.Cancel );

		tk2dSprite sprite = script.Buttons[0].GetComponent<tk2dSprite>();
		sprite.SetSprite("dialog_b02");

		if (this.backKeys == null || this.backKeys.Length == 0) {
			this.backKeys = new UnityEngine.GameObject[] { script.Buttons[0] };
		}
		else {
			this.backKeys[0] = script.Buttons[0];
		}
	}

	/// <summary>
	/// Buttons[0] gets the No label and Buttons[1] gets the Yes label.
	/// </summary>
	public void SetupDouble(string title, string explain, string buttonYes, string buttonNo)
	{
		if( ButtonObjects[1] == null )
			return;

		SetTitleText(title);
		SetExplainText(explain);

		ActiveButtons(1);

		DialogButtonController script = ButtonObjects[1].GetComponent<DialogButtonController>();
		var buttonScript = script.Buttons[0].GetComponent<CommonDialogButtonController>();
		buttonScript.SetLabel(buttonNo);

		var buttonScript2 = script.Buttons[1].GetComponent<CommonDialogButtonController>();
		buttonScript2.SetLabel(buttonYes);
	}

	/// <summary>
	/// A button's tk2dUIButton is disabled when its flag is false.
	/// </summary>
	public void SetupTriple(string title, string explain, string button1, string button2, string button3, bool button1Enabled, bool button2Enabled, bool button3Enabled)
	{
		if( ButtonObjects[2] == null )
			return;

		SetTitleText(title);
		SetExplainText(explain);

		ActiveButtons(2);

		DialogButtonController script = ButtonObjects[2].GetComponent<DialogButtonController>();
		var buttonScript = script.Buttons[0].GetComponent<CommonDialogButtonController>();
		buttonScript.SetLabel(button1);
		script.Buttons[0].GetComponent<tk2dUIButton>().Disable = !button1Enabled;

		var buttonScript2 = script.Buttons[1].GetComponent<CommonDialogButtonController>();
		buttonScript2.SetLabel(button2);
		script.Buttons[1].GetComponent<tk2dUIButton>().Disable = !button2Enabled;

		var buttonScript3 = script.Buttons[2].GetComponent<CommonDialogButtonController>();
		buttonScript3.SetLabel(button3);
		script.Buttons[2].GetComponent<tk2dUIButton>().Disable = !button3Enabled;
	}

	/// <summary>
	/// All three buttons enabled.
	/// </summary>
	public void SetupTriple(string title, string explain, string button1, string button2, string button3)
	{
		this.SetupTriple(title, explain, button1, button2, button3, true, true, true);
	}

	#endregion

	#region Setter
	private UIElasticController elastic;

	protected virtual void Awake()
	{
		if( titleLabelObj != null ) {
			titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		}

		if( explainLabelObj != null ) {
			explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		}

		elastic = GetComponent<UIElasticController>();
	}

	protected override void Start () {
		base.Start ();
	}

	// UIElasticControllerはinitが走る前にサイズを変更して動くので明示的に設定する
	protected void AdjustSize()
	{
		if (this.elastic == null) {
			return;
		}

		// テキスト領域のサイズを調整
		var labelSize = explainLabel.GetCustomMeshDimensionsForString(explainLabel.text);
		var labelHeight = Mathf.Abs(labelSize.y);
		var offsetY = 150;	// とりあえず初期値
		if (offsetY < labelHeight) {
			this.elastic.SetOffsetY(labelHeight);
		}
		else {
			this.elastic.SetOffsetY(offsetY);
			explainLabel.transform.AddLocalPositionY(-(offsetY - labelHeight)/2);
		}
	}

	private void SetTitleText(string title) {
		if( titleLabel != null ) {
			titleLabel.Text = title;
		}
	}
	
	private void SetExplainText(string explain) {
		if( explainLabel != null ) {
			// Null is shown as empty text.
			explainLabel.text = (explain != null ? explain : string.Empty);
			explainLabel.Commit();
		}

		AdjustSize();
	}

	/// <summary>
	/// Activates the entry at index and deactivates every other non-null entry. Null entries are
	/// skipped.
	/// </summary>
	private void ActiveButtons(int index) {
		for( int i=0; i<ButtonObjects.Length; ++i) {
			if( ButtonObjects[i] != null ) {
				UnityUtility.Active( ButtonObjects[i], (i == index) );
			}
		}
	}

	#endregion
}
