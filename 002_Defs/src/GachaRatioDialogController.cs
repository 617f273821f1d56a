/*
 * Shows gacha rate tables in a scroll view and stretches the dialog to use any screen height
 * beyond a 960-unit baseline. Setup stores the unit list and an auto-close time. OnShown, attached
 * in Start, builds one table cell from that list, so Setup must come first. Status bar and
 * screen-size changes only raise requestSetFit, and Update applies it when no animation is running
 * and the dialog is not auto-closing. Hide destroys the created cells and clears the scroll view.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GachaRatioDialogController : UIDialogViewController {
	/// <summary>
	/// The content height the layout fits without stretching; only space above this value is added.
	/// </summary>
	const float DefaultHeight = 960f;

	[SerializeField]
	GameObject titleTextObj;
	tk2dTextMesh titleText;
	[SerializeField]
	GameObject buttonLabelObj;
	tk2dTextMesh buttonLabel;
	GameObject gachaRatioTablesObj;
	[SerializeField]
	GameObject scrollViewObj;
	GachaRatioTablesController gachaRatioTables;
	UIScrollCellController scrollCell;
	UIScrollViewController mScrollController;
	IList<GachaProbUnitModel> units;
	DateTime autoCloseAt;
	UIElasticController elasticCtl;
	UIAnchorFitController anchorCtl;
	/// <summary>
	/// Extra height already applied to elasticCtl, so SetFit can add just the change.
	/// </summary>
	float prevDiff;
	bool requestSetFit;

	public bool IsBottom
	{
		get { return mScrollController.IsBottom; }
	}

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

	public void Setup(IList<GachaProbUnitModel> units_, DateTime autoCloseAt_)
	{
		units = units_;
		autoCloseAt = autoCloseAt_;
	}

	protected override void Start() {
		base.Start();

		titleText.text = StringUtility.Dialogs.CommonGachaDialog.NoticeTitle;
		titleText.Commit();

		buttonLabel.text = StringUtility.BACK;
		buttonLabel.Commit();

		SetFit();
		ShowedEvent += OnShown;
	}

	protected override void Update() {
		base.Update();

		if (IsAnimating) {
			return;
		}

		if (autoCloseAt != DateTime.MinValue && autoCloseAt <= WWWManager.Instance.Now) {
			Hide();
		}
		else if (requestSetFit) {
			requestSetFit = false;
			SetFit();
		}
	}


	void Awake() {
		titleText         = titleTextObj.GetComponent<tk2dTextMesh>();
		buttonLabel       = buttonLabelObj.GetComponent<tk2dTextMesh>();
		mScrollController = scrollViewObj.GetComponent<UIScrollViewController>();
		elasticCtl        = GetComponent<UIElasticController>();
		anchorCtl         = transform.Find("Anchor").GetComponent<UIAnchorFitController>();
	}

	void OnEnable() {
		DeviceUtility.OnStatusBarChanged += RequestSetFit;
		// The screen-size hook is added only when a GameManager exists, while the status bar hook
		// is added in every case.
		if (!GameManager.IsNullInstance) {
			GameManager.Instance.OnScreenSizeChanged += RequestSetFit;
		}
	}

	void OnDisable() {
		// Nothing is unsubscribed while the application is quitting.
		if (UnityUtility.IsQuitting) {
			return;
		}
		DeviceUtility.OnStatusBarChanged -= RequestSetFit;
		GameManager.Instance.OnScreenSizeChanged -= RequestSetFit;
	}

	private void CreateTables()
	{
		mScrollController.Initialize(true);

		gachaRatioTablesObj = MenuFactory.Instance.CreateGachaRatioTables();
		
		gachaRatioTables = gachaRatioTablesObj.GetComponent<GachaRatioTablesController>();
		scrollCell = gachaRatioTablesObj.GetComponent<UIScrollCellController>();
		
		gachaRatioTables.Setup(units);

		// The scroll cell takes the tables' own height, so the whole set scrolls as one cell.
		var height = gachaRatioTables.GetHeight();

		mScrollController.cellSize = new Vector2(mScrollController.cellSize.x, height);
		mScrollController.AddCell(scrollCell);

		gachaRatioTablesObj.transform.localScale = Vector3.one;
	}

	void TopMessage(GameObject arg) {
		mScrollController.Top(true, true);
	}

	void TopLongMessage(GameObject arg)
	{
		mScrollController.Top(false, true);
	}

	void BottomMessage(GameObject arg)
	{
		mScrollController.Bottom(true, true);
	}

	void BottomLongMessage(GameObject arg)
	{
		mScrollController.Bottom(false, true);
	}

	void OnShown(UIDialogViewController dialog)
	{
		CreateTables();
	}

	void RequestSetFit() {
		requestSetFit = true;
	}

	void SetFit() {
		var screenH = GameManager.Instance.GetScaledScreen().y;
		var topH    = GameManager.Instance.GetScaledMarginTop();
		var bottomH = GameManager.Instance.GetScaledMarginBottom();
		// Free vertical space beyond the baseline. When it is zero or negative, nothing changes,
		// prevDiff included.
		var diff    = screenH - topH - bottomH - DefaultHeight;
		if (Mathf.Approximately(diff, 0) || (diff < 0)) {
			return;
		}

		// Only the difference from the last applied diff is added; for example, diffs of 136 and
		// then 176 add 136 and then 40. The anchors are then reset to follow the new size.
		var px = diff - prevDiff;
		prevDiff = diff;
		elasticCtl.AddY(px);
		anchorCtl.Reset();
	}
}
