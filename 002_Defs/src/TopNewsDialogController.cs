/*
 * Shows a news text in a scrolling dialog. Awake caches the title, the back-button label and the
 * child scroll view, and Setup writes the default title and back label. ShowText resets the scroll
 * view, gets a text object from MenuFactory, sizes one cell to the text's height, adds it and
 * unlocks scrolling. HideText hands that same object back to MenuFactory, so ShowText must have
 * run first.
 */
using UnityEngine;

public class TopNewsDialogController : UIDialogViewController
{
	public GameObject titleTextObj;

	private UIShadowTextController titleText;

	public GameObject buttonLabelObj;

	private tk2dTextMesh buttonLabel;

	private UIScrollViewController mScrollController;

	private GameObject textObj;

	private void OnDisable()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDestroy()
	{
	}

	private void Awake()
	{
		this.titleText = this.titleTextObj.GetComponent<UIShadowTextController>();
		this.buttonLabel = this.buttonLabelObj.GetComponent<tk2dTextMesh>();
		this.mScrollController = base.GetComponentInChildren<UIScrollViewController>();
	}

	protected override void Start()
	{
		base.Start();
	}

	public void Setup()
	{
		this.SetTitle(StringUtility.NEWS_TITLE);
		this.SetBackLabel(StringUtility.BACK);
	}

	public void ShowText(string text)
	{
		this.mScrollController.Initialize(true);
		this.textObj = MenuFactory.Instance.CreateTopNewsText();
		ScrollTextController scrollText = this.textObj.GetComponent<ScrollTextController>();
		scrollText.Setup(text);
		Vector2 size = scrollText.Label.GetEstimatedMeshBoundsForString(text).size;
		// Keeps the cell width and takes its height from the text as the label lays it out.
		this.mScrollController.cellSize = new Vector2(this.mScrollController.cellSize.x, size.y);
		Vector3 localPosition = scrollText.Label.transform.localPosition;
		// Puts the label at the cell's upper-left corner; a 600 by 900 cell gives (-300, 450).
		localPosition.x = this.mScrollController.cellSize.x / -2f;
		localPosition.y = this.mScrollController.cellSize.y / 2f;
		scrollText.Label.transform.localPosition = localPosition;
		UIScrollCellController cell = this.textObj.GetComponent<UIScrollCellController>();
		this.mScrollController.ResetCellSize(cell, 0);
		this.mScrollController.AddCell(cell);
		this.mScrollController.OffLock();
	}

	public void HideText()
	{
		MenuFactory.Instance.DestroyTopNewsText(this.textObj);
	}

	public void SetTitle(string title)
	{
		this.titleText.Text = title;
	}

	public void SetBackLabel(string label)
	{
		this.buttonLabel.text = label;
		// Commit makes the tk2d mesh show the new text.
		this.buttonLabel.Commit();
	}
}
