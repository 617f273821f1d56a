/*
 * Shows gacha probability notes as one scrollable block of text with a back button. Setup stores
 * the notes and an auto-close time. Start subscribes OnShown, which builds the text from the notes
 * and adds a single cell sized to it, so Setup must be called before the dialog is shown. Update
 * closes the dialog once the server clock reaches the auto-close time. Hide destroys the created
 * cell and clears the scroll view, so a later show starts empty.
 */
using System;
using System.Text;

using UnityEngine;

public class GachaMsgDialogController : UIDialogViewController {
	[SerializeField]
	GameObject titleTextObj;
	tk2dTextMesh titleText;
	[SerializeField]
	GameObject buttonLabelObj;
	tk2dTextMesh buttonLabel;
	GameObject scrollTextObj;
	[SerializeField]
	GameObject scrollViewObj;
	ScrollTextController scrollText;
	UIScrollCellController scrollCell;
	UIScrollViewController mScrollController;

	GachaProbNotesModel notes;
	/// <summary>
	/// DateTime.MinValue turns auto-close off; any other value is compared against WWWManager's
	/// Now.
	/// </summary>
	DateTime autoCloseAt;

	public override void Hide (bool animated = true)
	{
		base.Hide (animated);
		
		// 作成したゲーム内アイテムを削除
		foreach (GameObject cell in mScrollController.CellArray)
		{
			UnityEngine.Object.Destroy(cell);
		}
		
		mScrollController.Clear ();
	}

	public void Setup(GachaProbNotesModel notes_, DateTime autoCloseAt_)
	{
		notes = notes_;
		autoCloseAt = autoCloseAt_;
	}

	protected override void Start() {
		base.Start();
		buttonLabel.text = StringUtility.BACK;
		buttonLabel.Commit();

		ShowedEvent += OnShown;
	}

	protected override void Update ()
	{
		base.Update ();
		// The auto-close time is not checked while a show or hide animation is running.
		if(IsAnimating) {
			return;
		}

		if(autoCloseAt != DateTime.MinValue && autoCloseAt <= WWWManager.Instance.Now) {
			Hide();
		}
	}

	void Awake() {
		titleText   = titleTextObj.GetComponent<tk2dTextMesh>();
		buttonLabel = buttonLabelObj.GetComponent<tk2dTextMesh>();

		mScrollController = scrollViewObj.GetComponent<UIScrollViewController>();
	}

	private void CreateScrollText(string text)
	{
		mScrollController.Initialize(true);

		scrollTextObj = MenuFactory.Instance.CreateGvmScrollText();
		
		scrollText = scrollTextObj.GetComponent<ScrollTextController>();
		scrollCell = scrollTextObj.GetComponent<UIScrollCellController>();
		
		scrollText.Setup(text);
		Vector2 msgSize = scrollText.Label.GetCustomMeshDimensionsForString(text);
		// The cell height is the absolute measured height of the text, and the label is then
		// raised by half that height.
		mScrollController.cellSize = new Vector2(mScrollController.cellSize.x, Mathf.Abs(msgSize.y));
		Vector3 pos = scrollText.Label.transform.localPosition;
		pos.y = mScrollController.cellSize.y / 2;
		scrollText.Label.transform.localPosition = pos;
		
		mScrollController.AddCell(scrollCell);
		scrollTextObj.transform.localScale = Vector3.one;
	}

	void TopMessage(GameObject arg) {
		mScrollController.Top(false, true);
	}

	void OnShown(UIDialogViewController dialog)
	{
		titleText.text = notes.title;
		titleText.Commit();

		var sb = new StringBuilder();
		// Each non-empty part gets the inline prefix, and the separator goes only before parts 2
		// and 3. For example, prm1 A, an empty prm2 and prm3 C give prefix, A, separator, prefix,
		// C.
		if (!UnityUtility.IsNullOrEmpty(notes.prm1))
		{
			sb.Append(StringUtility.Dialogs.CommonGachaDialog.NoticeDefaultInline);
			sb.Append(notes.prm1);
		}
		if (!UnityUtility.IsNullOrEmpty(notes.prm2))
		{
			sb.Append(StringUtility.Dialogs.CommonGachaDialog.NoticeSeparator);
			sb.Append(StringUtility.Dialogs.CommonGachaDialog.NoticeDefaultInline);
			sb.Append(notes.prm2);
		}
		if (!UnityUtility.IsNullOrEmpty(notes.prm3))
		{
			sb.Append(StringUtility.Dialogs.CommonGachaDialog.NoticeSeparator);
			sb.Append(StringUtility.Dialogs.CommonGachaDialog.NoticeDefaultInline);
			sb.Append(notes.prm3);
		}

		CreateScrollText(sb.ToString());
	}
}
