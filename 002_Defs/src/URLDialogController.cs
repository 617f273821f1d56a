/*
 * Fills a URL dialog with a title, an explanation, a link label and one of three button groups,
 * and opens the stored address in a web view when ReceivedUrlMessage runs. Awake caches the text
 * and sprite components, so it must run before any Setup method. Each Setup method fills the
 * shared text through the same three private setters, then activates and labels only its own group
 * from ButtonObjects.
 */
using UnityEngine;

public class URLDialogController : UIDialogViewController
{
	/** タイトルテキスト */
	public GameObject titleLabelObj;
	private UIShadowTextController titleLabel;

	public GameObject explainLabelObj;
	private tk2dTextMesh explainLabel;
	public GameObject[] ButtonObjects;

	public GameObject urlObj;
	private tk2dSlicedSprite urlSprite;
	private tk2dTextMesh urlText;

	private string url;

	protected virtual void Awake()
	{
		this.titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		this.explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		this.urlText = urlObj.GetComponentInChildren<tk2dTextMesh>();
		this.urlSprite = urlObj.GetComponentInChildren<tk2dSlicedSprite>();
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// Uses button group 0; a null slot makes the whole call do nothing, leaving title, text and
	/// URL unchanged.
	/// </summary>
	public void SetupSingle(string title, string explain, string _urlText, string _url, string button1)
	{
		if(ButtonObjects[0] == null)
		{
			return;
		}

		SetTitleText(title);
		SetExplainText(explain);
		SetURL(_urlText, _url);

		ButtonObjects[0].SetActive(true);
		var btnsCtrl = this.ButtonObjects[0].GetComponent<DialogButtonController>();
		var button1Ctrl = btnsCtrl.Buttons[0].GetComponent<CommonDialogButtonController>();
		button1Ctrl.SetLabel(button1);
	}

	/// <summary>
	/// Group 1 puts the No label on the first button and the Yes label on the second, so the
	/// parameter order differs from the button order.
	/// </summary>
	public void SetupDouble(string title, string explain, string _urlText, string _url, string buttonYes, string buttonNo)
	{
		if(ButtonObjects[1] == null)
		{
			return;
		}

		SetTitleText(title);
		SetExplainText(explain);
		SetURL(_urlText, _url);

		ButtonObjects[1].SetActive(true);
		var btnsCtrl = this.ButtonObjects[1].GetComponent<DialogButtonController>();
		var button1Ctrl = btnsCtrl.Buttons[0].GetComponent<CommonDialogButtonController>();
		button1Ctrl.SetLabel(buttonNo);
		var button2Ctrl = btnsCtrl.Buttons[1].GetComponent<CommonDialogButtonController>();
		button2Ctrl.SetLabel(buttonYes);
	}

	/// <summary>
	/// Each enabled flag is inverted into tk2dUIButton.Disable, so passing false leaves that button
	/// shown but disabled.
	/// </summary>
	public void SetupTriple(string title, string explain, string _urlText, string _url, string button1, string button2, string button3, bool button1Enabled, bool button2Enabled, bool button3Enabled)
	{
		if(ButtonObjects[2] == null)
		{
			return;
		}

		SetTitleText(title);
		SetExplainText(explain);
		SetURL(_urlText, _url);

		ButtonObjects[2].SetActive(true);
		var btnsCtrl = this.ButtonObjects[2].GetComponent<DialogButtonController>();

		var button1Ctrl = btnsCtrl.Buttons[0].GetComponent<CommonDialogButtonController>();
		button1Ctrl.SetLabel(button1);
		btnsCtrl.Buttons[0].GetComponent<tk2dUIButton>().Disable = !button1Enabled;
		
		var button2Ctrl = btnsCtrl.Buttons[1].GetComponent<CommonDialogButtonController>();
		button2Ctrl.SetLabel(button2);
		btnsCtrl.Buttons[1].GetComponent<tk2dUIButton>().Disable = !button2Enabled;

		var button3Ctrl = btnsCtrl.Buttons[2].GetComponent<CommonDialogButtonController>();
		button3Ctrl.SetLabel(button3);
		btnsCtrl.Buttons[2].GetComponent<tk2dUIButton>().Disable = !button3Enabled;
	}

	public void SetupTriple(string title, string explain, string _urlText, string _url, string button1, string button2, string button3)
	{
		SetupTriple(title, explain, _urlText, _url, button1, button2, button3, true, true, true);
	}

	private void SetTitleText(string title)
	{
		this.titleLabel.Text = title;
	}

	private void SetExplainText(string explain)
	{
		this.explainLabel.text = explain;
		this.explainLabel.Commit();
	}

	/// <summary>
	/// Widens the frame sprite to the measured label width plus 100 and keeps its height; a label
	/// measuring 240 wide gives a 340-wide frame. The address kept in url is separate from the
	/// displayed text.
	/// </summary>
	private void SetURL(string _urlText, string _url)
	{
		Vector2 size = this.urlText.GetCustomMeshDimensionsForString(_urlText);
		Vector2 dimen = this.urlSprite.dimensions;
		this.urlSprite.dimensions = new Vector2 (size.x + 100, dimen.y);

		this.urlText.text = _urlText;
		this.urlText.Commit();

		this.url = _url;
	}
	/// <summary>
	/// Opens the address saved by the last SetURL call; url is null until a Setup method has run.
	/// </summary>
	void ReceivedUrlMessage()
	{
		BriterenWebViewHelper.Show (url);
	}
}
