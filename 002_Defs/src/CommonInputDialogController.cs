/*
 * Dialog asking for one line of text. Setup stores the texts and callbacks, disables Yes, and
 * opens the input field once the dialog is shown. Each time the field opens, Yes is disabled again
 * through onOpen, and OnSubmit re-enables it only for acceptable text. ReceivedMessage attaches
 * the cancel or submit callback to HidEvent so it fires after the dialog hides. Start inserts the
 * optional body texts and grows the window before base.Start.
 */
using System;
using UnityEngine;

public class CommonInputDialogController : UIDialogViewController
{
	[SerializeField]
	private tk2dTextMesh titleLabel;

	[SerializeField]
	private tk2dTextMesh bodyLabel;

	[SerializeField]
	private tk2dTextMesh bodyLabel2;

	[SerializeField]
	private GameObject yesButtonObj;
	private tk2dUIButton yesButton;
	private tk2dTextMesh yesLabel;

	[SerializeField]
	private GameObject noButtonObj;
	private tk2dTextMesh noLabel;


	[SerializeField]
	private GameObject inputLabelObj;
	private UITextLabel inputLabel;

	private string inputText = string.Empty;
	private string bodyText;
	private string bodyText2;

	private Action<string>	whenSubmit;
	private Action      	whenCanceled;
	private Predicate<string> textValidator;

	private UIElasticController elasticCtr;

	private void Awake() {
		this.inputLabel = inputLabelObj.GetComponent<UITextLabel>();

		this.yesLabel = yesButtonObj.GetComponentInChildren<tk2dTextMesh>();
		this.yesButton = yesButtonObj.GetComponent<tk2dUIButton>();

		this.noLabel = noButtonObj.GetComponentInChildren<tk2dTextMesh>();

		this.elasticCtr = GetComponent<UIElasticController>();
	}

	/// <summary>
	/// Index 0 cancels and closes the input label, and index 1 submits the stored inputText. Any
	/// other index only goes to the base class. A handler is added on every call.
	/// </summary>
	public override void ReceivedMessage(int index)
	{
		if( index == 0 )
		{
			HidEvent += delegate(UIDialogViewController source)
			{
				if( whenCanceled != null ){
					whenCanceled();
				}
			};
			this.inputLabel.Close();
		}
		else if( index == 1 )
		{
			HidEvent += delegate(UIDialogViewController source)
			{
				if( whenSubmit != null ){
					whenSubmit(this.inputText);
				}
			};
		}

		base.ReceivedMessage(index);
	}
	
	public void Setup(string title, string bodyText_, string bodyText2_, string yesLabel_, string noLabel_, Camera viewCamera, Action<string> whenSubmit_, Action whenCanceled_, Predicate<string> textValidator_, int maxChars = -1) {
		UnityUtility.SetText(titleLabel, title);
		this.bodyText = bodyText_;
		this.bodyText2 = bodyText2_;
		UnityUtility.SetText(yesLabel, yesLabel_);
		UnityUtility.SetText(noLabel, noLabel_);

		inputLabel.viewCamera = viewCamera;

		whenSubmit = whenSubmit_;
		whenCanceled = whenCanceled_;
		textValidator = textValidator_;

		// Stays disabled until OnSubmit accepts some text.
		this.yesButton.Disable = true;

		// Opens the input field when the dialog is shown, not during Setup.
		this.ShowedEvent += this.OpenInputLabel;
		this.inputLabel.onOpen = this.DisableYesButton;
	}

	public void SetMaxChars(int maxChars) {
		this.inputLabel.maxChars = maxChars;
	}

	/// <summary>
	/// Each non-empty body text grows the window by its measured height. Only the first body text
	/// also moves the input field down, by its own height.
	/// </summary>
	protected override void Start()
	{
		if (! string.IsNullOrEmpty(bodyText)) {
			UnityUtility.SetText(bodyLabel, bodyText);
			var labelHeight = Mathf.Abs(this.bodyLabel.GetCustomMeshDimensionsForString(bodyLabel.text).y);
			elasticCtr.AddY(labelHeight);
			inputLabelObj.transform.AddLocalPositionY(-labelHeight);
		}

		if (! string.IsNullOrEmpty(bodyText2)) {
			UnityUtility.SetText(bodyLabel2, bodyText2);
			var labelHeight = Mathf.Abs(this.bodyLabel2.GetCustomMeshDimensionsForString(bodyLabel2.text).y);
			elasticCtr.AddY(labelHeight);
		}
		
		base.Start();
	}

	/// <summary>
	/// 入力欄が押下された時の処理.
	/// </summary>
	/// <param name="index">Index.</param>
	private void TextBoxMessage(int index)
	{
	}

	/// <summary>
	/// 入力が変更された時の処理
	/// </summary>
	/// <param name="text">Text.</param>
	private void OnSubmit(string text)
	{
		// Trims the input and writes it back to the field, so the label and the submitted value
		// match.
		this.inputText = GameUtility.TrimString(text);
		this.inputLabel.Text = this.inputText;
		// A validator, when given, decides alone. Without one, any non-empty trimmed text enables
		// Yes.
		if( this.textValidator != null ){
			this.yesButton.Disable = !this.textValidator(this.inputText);
		}
		else if( string.IsNullOrEmpty(this.inputText) ){
			yesButton.Disable = true;
		}
		else {
			yesButton.Disable = false;
		}
	}

	private void OpenInputLabel(UIDialogViewController source)
	{
		this.inputLabel.Open();
	}

	private void DisableYesButton() {
		this.yesButton.Disable = true;
	}
}
