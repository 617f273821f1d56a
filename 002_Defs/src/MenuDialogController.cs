/*
 * Drives a simple two-choice confirmation dialog. Awake caches shadow-text controllers from the
 * assigned objects, and Setup or SetupOk writes the title, explanation and button labels through
 * the small setters. SetupOk turns it into a single-button dialog by moving the yes button's
 * parent to its local origin and hiding the no button's parent.
 */
using UnityEngine;

public class MenuDialogController : UIDialogViewController
{
	public GameObject titleTextObj;

	private UIShadowTextController titleText;

	public GameObject explainTextObj;

	private UIShadowTextController explainText;

	public GameObject yesLabelObj;

	private UIShadowTextController yesLabel;

	public GameObject noLabelObj;

	private UIShadowTextController noLabel;

	private void OnDisable()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Awake must run before any setter, since they all write through these cached controllers.
	/// </summary>
	private void Awake()
	{
		this.titleText = this.titleTextObj.GetComponent<UIShadowTextController>();
		this.explainText = this.explainTextObj.GetComponent<UIShadowTextController>();
		this.yesLabel = this.yesLabelObj.GetComponent<UIShadowTextController>();
		this.noLabel = this.noLabelObj.GetComponent<UIShadowTextController>();
	}

	protected override void Start()
	{
		base.Start();
	}

	public void Setup(string title, string explain, string yesLabel, string noLabel)
	{
		this.SetTitle(title);
		this.SetExplain(explain);
		this.SetYesLabel(yesLabel);
		this.SetNoLabel(noLabel);
	}

	public void SetupOk(string title, string explain, string _yesLabel)
	{
		this.SetTitle(title);
		this.SetExplain(explain);
		this.SetYesLabel(_yesLabel);
		this.yesLabel.gameObject.transform.parent.localPosition = Vector3.zero;
		this.noLabel.gameObject.transform.parent.gameObject.SetActive(false);
	}

	public void SetTitle(string title)
	{
		this.titleText.Text = title;
	}

	public void SetExplain(string explain)
	{
		this.explainText.Text = explain;
	}

	public void SetYesLabel(string label)
	{
		this.yesLabel.Text = label;
	}

	public void SetNoLabel(string label)
	{
		this.noLabel.Text = label;
	}
}
