/*
 * Drives a screen where the player picks up to ten owned units to sell for two currencies. Awake
 * caches components and Start wires the filter tab. The first Initialize call builds the header
 * and a scroll list of cells, filtered by the active tab and sorted by the shared setting for
 * sortPlace. Taps toggle selection and keep the count and both price totals in step with
 * selectedUnits, while long presses open a detail view. SellMessage sends the selected uids to the
 * server, and on success Refresh removes the sold cells and resets the selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UnitSellListViewController : UIViewController
{
	/// <summary>
	/// Key for the sort and filter settings held by MenuManager. The sort icon, the sorter, cell
	/// setup and the Disabled checks all read this same place.
	/// </summary>
	static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;

	const string TAG = "UnitBoxListViewController";
#pragma warning disable 0649
	[SerializeField]
	GameObject headerPrefab;
#pragma warning restore 0649
	ContentsHeaderViewController headerView;
#pragma warning disable 0649
	[SerializeField]
	GameObject sortButtonObj;
#pragma warning restore 0649
	tk2dSprite sortButton;

#pragma warning disable 0649
	[SerializeField]
	GameObject sellButtonObj;
#pragma warning restore 0649
	tk2dUIButton sellButton;
	/// <summary>
	/// Write-only; true enables the sell button. OnSelected turns it on whenever at least one unit
	/// is selected.
	/// </summary>
	public bool ButtonEnable {
		set {
			sellButton.Disable = !value;
		}
	}

#pragma warning disable 0649
	[SerializeField]
	GameObject ownedNumObj;
#pragma warning restore 0649
	UIShadowTextController ownedNum;
#pragma warning disable 0649
	[SerializeField]
	GameObject selectedNumObj;
#pragma warning restore 0649
	UIShadowTextController selectedNum;
#pragma warning disable 0649
	[SerializeField]
	GameObject coinSellPriceObj;
#pragma warning restore 0649
	UIShadowTextController coinSellPrice;
#pragma warning disable 0649
	[SerializeField]
	GameObject scoinSellPriceObj;
#pragma warning restore 0649
	UIShadowTextController scoinSellPrice;


	/// <summary>
	/// Title labels assigned in the inspector. Setup fills them from StringUtility once, called
	/// from Start.
	/// </summary>
	[Serializable] 
	class TextLabel
	{
#pragma warning disable 0649
		public UIShadowTextController noticeTitle;
		public UIShadowTextController totalTitle;
		public UIShadowTextController selectedTitle;
		public UIShadowTextController coinSellPriceTitle;
		public UIShadowTextController scoinSellPriceTitle;
#pragma warning restore 0649
		
		public void Setup () 
		{
			noticeTitle.Text = StringUtility.Menu.Units.UnitSellListView.Title.Notice;
			totalTitle.Text = StringUtility.Menu.Units.UnitSellListView.Title.OwnedTotal;
			selectedTitle.Text = StringUtility.Menu.Units.UnitSellListView.Title.SelectedTotal;
			coinSellPriceTitle.Text = StringUtility.Menu.Units.UnitSellListView.Title.SellPriceTotal;
			scoinSellPriceTitle.Text = StringUtility.Menu.Units.UnitSellListView.Title.SellPriceTotal;
		}
	}
#pragma warning disable 0649
	[SerializeField]
	GameObject alphaAnimationObj;
#pragma warning restore 0649
	AlphaAnimationController alphaAnimation;

	/// <summary>
	/// Set at the start of Init so the header and list are built only on the first Initialize.
	/// SetOwnedCount writes its label only once this is true.
	/// </summary>
	bool isInitialized = false;
	[SerializeField]
	TextLabel textLabel;

	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;
	UnitDetailViewDelegate unitDetailView;

	// リストタブ
	SortUtility.FilterTab filterTab = SortUtility.FilterTab.All;
#pragma warning disable 0649
	[SerializeField]
	GameObject listTabRoot;
#pragma warning restore 0649
	CommonUnitListTabController listTab;

	// ソート条件
	SortUtility.SortType sortType {
		// Read on each use, so a change saved by the sort dialog is picked up by the next Sort.
		get {
			var sort = MenuManager.Instance.GetSort (sortPlace);
			return sort.SortType;
		}
	}

	System.Collections.Generic.IComparer<UIScrollCellModel> Sorter {
		get {
			return MenuManager.Instance.GetUnitCellModelSorter(sortPlace);
		}
	}

	// 選択しているユーット
	List<CommonUnitCellController> selectedUnits = new List<CommonUnitCellController>();
	/// <summary>
	/// selectedCount tracks selectedUnits.Count. The two totals are running sums that OnSelected
	/// moves by each unit's sell values.
	/// </summary>
	int selectedCount = 0;
	int totalCoinSellPrice = 0;
	int totalScoinSellPrice = 0;
	int ownedCount = 0;

	protected override void Awake ()
	{
		base.Awake ();

		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();

		// ソートボタン
		sortButton = sortButtonObj.GetComponent<tk2dSprite>();

		// 売却ボタン
		sellButton = sellButtonObj.GetComponent<tk2dUIButton>();

		ownedNum = ownedNumObj.GetComponent<UIShadowTextController>();
		selectedNum = selectedNumObj.GetComponent<UIShadowTextController>();
		coinSellPrice = coinSellPriceObj.GetComponent<UIShadowTextController>();
		scoinSellPrice = scoinSellPriceObj.GetComponent<UIShadowTextController>();

		// 詳細画面
		unitDetailView = new UnitDetailViewDelegate (gameObject.transform);

		// リストタブ
		listTab = MenuFactory.Instance.CreateCommonUnitListTab( listTabRoot.transform );

		// シーン遷移時のアルファ変化
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
	}

	/// <summary>
	/// Runs after Awake, so listTab already exists when the tab handler is attached.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
		listTab.SetupTab (SortUtility.FilterTabSetNormal);
		listTab.OnTabSelected += OnTabSelected;
		textLabel.Setup ();
	}

	// 初期化処理
	void Init ()
	{
		isInitialized = true;

		CreateHeader ();
		CreateUnits ();
		// 初期は隠す
		mSlideAnimController.Hide (false, null);

		// Counters start at zero, and the sell button stays disabled until a unit is picked.
		SetSelectedNum (0);
		SetCoinSellPrice (0);
		SetScoinSellPrice (0);

		SetOwnedCount (ownedCount);
		sellButton.Disable = true;
	}

	void OnDestroy ()
	{
		// On destruction, restores full opacity and removes every cell model held by the scroll
		// list.
		mSlideAnimController.SetAlpha (1f);
		foreach( var model in mScrollController.ModelArray )
		{
			model.Remove ();
		}
	}

	void CreateHeader ()
	{ 
		GameObject obj = (GameObject)Instantiate(headerPrefab);
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build (null,
			ContentsHeaderViewController.ChangeType.None,
			ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset (Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte ("mmh_f_mhr");
		headerView.TopButtonEnable = false;
		headerView.BottomButtonEnable = false;
	}

	void CreateUnits ()
	{
		mScrollController.Initialize (false);
		SetOwnedCount (UserManager.Instance.UnitCount);

		var units = UserManager.Instance.Units;
		if (units == null) {
			return;
		}

		// A null filter lets every unit through; otherwise, units the filter rejects get no cell.
		var filter = SortUtility.GetUnitListTabFilter (filterTab);

		for (int index = 0; index < units.Count; ++index) {
			var unit = units [index];
			if (filter != null && !filter (unit)) {
				continue;
			}

			var model = CreateCell (unit);
			mScrollController.AddCell (model);
		}

		// Cells are sorted once, after all are added. Sort also updates the sort icon and notifies
		// each cell through Modify.
		Sort ();
	}

	protected override void Initialize (int arg, bool animated)
	{
		base.Initialize (arg, animated);
		if (!isInitialized) {
			Init ();
		}
		
		// The scroll list stays locked until the slide-in ends, when showedCallback unlocks it.
		// Finish does the same for the slide-out through hidedCallBack.
		mScrollController.OnLock();
		headerView.Show (animated);
		mSlideAnimController.Show (animated, showedCallback);
		alphaAnimation.StartAppear( null );
	}

	protected override void Finish (bool animated)
	{
		base.Finish (animated);
		unitDetailView.Close ();
		mScrollController.Stop();
		mScrollController.OnLock();
		if (headerView != null)
			headerView.Hide (animated);
		alphaAnimation.StartDisappear( null );
		mSlideAnimController.Hide (animated, hidedCallBack);
	}

	void showedCallback ()
	{
		mScrollController.OffLock();
		// 表示完了
		FinishShowAnimation ();
	}

	void hidedCallBack ()
	{
		mScrollController.OffLock();
		FinishHideAnimation ();
	}

	public void RecievedCellMessage (GameObject obj)
	{
		// Taps are dropped during a transition, while the detail view is open, or while the slide
		// animation plays.
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (mSlideAnimController.Playing) {
			return;
		}

		var ctrl = obj.GetComponent<CommonUnitCellController> ();
		if (ctrl != null) {
			// 選択/選択解除
			var selected = !ctrl.Checked;

			// お気に入りならブルブル
			if (ctrl.DeckedMark || ctrl.ExploreMark || ctrl.Favorite || selected && (10 <= selectedCount)) {
				var shake = obj.GetComponent<ShakeController> ();
				if (shake != null) {
					shake.Shake ();
				}
			} else {
				OnSelected (ctrl, selected);
			}
		}
	}

	void OnSelected (CommonUnitCellController ctrl, bool selected)
	{
		if (selected) {
			SoundManager.Instance.PlayOK ();
			selectedUnits.Add (ctrl);
		} else {
			SoundManager.Instance.PlayCancel ();
			selectedUnits.Remove (ctrl);
		}
		ctrl.Checked = selected;
		// A selected cell is marked disabled, just like protected or filtered-out units.
		ctrl.Disabled = selected || ctrl.Favorite || ctrl.DeckedMark || ctrl.ExploreMark || !SortUtility.IsFiltered( ctrl.unitModel, sortPlace );
		// i is +1 or -1, so the same lines add or subtract. For example, a total of 1200 and a
		// unit with Sell 300 gives 1500 on select and 1200 again on deselect.
		var i = selected ? 1 : -1;
		selectedCount += i;
		SetSelectedNum (selectedCount);
		ButtonEnable = !(selectedCount == 0);
		SetCoinSellPrice (totalCoinSellPrice + i * ctrl.unitModel.Sell);
		SetScoinSellPrice (totalScoinSellPrice + i * ctrl.unitModel.Sellsc);
	}

	void SetSelectedNum (int num)
	{
		// Shown against the fixed cap of ten that RecievedCellMessage enforces.
		selectedNum.Text = string.Format ("{0}/10", num);
	}

	void SetCoinSellPrice (int price)
	{
		totalCoinSellPrice = price;
		coinSellPrice.Text = MenuUtility.Commalize (price);
	}

	void SetScoinSellPrice (int price)
	{
		totalScoinSellPrice = price;
		scoinSellPrice.Text = MenuUtility.Commalize (price);
	}

    void SetOwnedCount(int ownedCount_)
    {
        ownedCount = ownedCount_;

        // Before Init the value is only stored; Init writes it out once the flag is set.
        if (isInitialized)
            ownedNum.Text = string.Format("{0}/{1}", ownedCount, UserManager.Instance.GetMonMax());
    }

	public void RecievedCellLongMessage (GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
		if (DialogManager.Instance.IsShowDialog) {
			return;
		}
		if (mSlideAnimController.Playing) {
			return;
		}

		var ctrl = obj.GetComponent<CommonUnitCellController> ();
		if (ctrl != null) {
			unitDetailView.Open (ctrl.unitModel, 
				delegate {
					// Runs when the detail view closes, since the favorite state may have changed
					// there. A unit that became a favorite while selected is deselected through
					// OnSelected first, so the count and totals drop before Disabled is
					// recomputed.
					var favorite = MenuManager.Instance.FavoriteUnitContains (ctrl.unitModel.Uid);
					if (favorite && ctrl.Checked) {
						OnSelected (ctrl, false);
					}
					ctrl.Favorite = favorite;
					ctrl.Disabled = ctrl.Checked || ctrl.Favorite || ctrl.DeckedMark || ctrl.ExploreMark || !SortUtility.IsFiltered( ctrl.unitModel, sortPlace );

					var sort = MenuManager.Instance.GetSort(sortPlace);
					// Re-sorts only when the current sort needs it after a modification. The label
					// and badges are refreshed either way.
					if(sort.NeedsReSortOnModify()) {
						Sort ();
					}

					GameUtility.SetUnitLabel( ctrl.Label, sort.SortTypes, ctrl.unitModel );
					ctrl.UpdateBadges();
				});
		}
	}

	public void TopMessage (GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		mScrollController.Top (false, true);
	}

	public void BottomMessage (GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		mScrollController.Bottom (false, true);
	}

	public void TopPageMessage (GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		mScrollController.Top (true, true);
	}

	public void BottomPageMessage (GameObject obj)
	{
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		mScrollController.Bottom (true, true);
	}

	public void SortMessage ()
	{
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
			
		// The callback re-sorts using whatever the dialog saved under sortPlace.
		MenuManager.Instance.ShowSortDialog(sortPlace, delegate {
			Sort ();
		});
	}

	void Sort ()
	{
		// The sort icon is set to match the current sort type before the cells are reordered.
		sortButton.spriteId = sortButton.GetSpriteIdByName( SortUtility.GetSortSpriteName(sortType) );
		mScrollController.Sort (Sorter);
		Modify ();
	}

	void Modify ()
	{
		// Notifies every UnitCellModel so its cell can update after a sort or sale. Other model
		// types are skipped.
		foreach (var model in mScrollController.ModelArray) {
			var unitModel = model as UnitCellModel;
			if (unitModel != null) {
				unitModel.OnModified ();
			}
		}
	}

	public void SellMessage ()
	{
		if (IsAnimation ()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		// An empty selection sends no request.
		if (selectedCount == 0) {
			return;
		}

		SoundManager.Instance.PlayOK ();

		// 売却リクエストパラメータ
		var requestParams = new SellRequestParams();
		// uids and units are filled in the same order as selectedUnits, one entry per selected
		// cell.
		requestParams.uids = new int[selectedUnits.Count];
		var units = new UnitModel[selectedUnits.Count];

		for( int i=0; i<selectedUnits.Count; i++ ){
			requestParams.uids[i] = selectedUnits[i].unitModel.Uid;
			units[i] = selectedUnits[i].unitModel;
		}

		DialogManager.Instance.ShowUnitSellDialog (StringUtility.UNIT_SELL_DIALOG_TITLE, string.Format (StringUtility.UNIT_SELL_DIALOG_EXPLAIN, 
			MenuUtility.Commalize (totalCoinSellPrice), StringUtility.COIN_NAME, MenuUtility.Commalize (totalScoinSellPrice), StringUtility.SCOIN_NAME),
			StringUtility.UNIT_SELL_DIALOG_YES, units, delegate {
				
				// Declared as null first so the delegate can call itself again from the retry
				// handler.
				Action<bool> attempt = null;
				attempt = delegate (bool retry) {
					
					DialogManager.Instance.ShowLoadingDialog( StringUtility.COMMUNICATING );
					
					MenuManager.Instance.RequestSell( requestParams,
					delegate (SellResultModel res) {
						// 売却成功
						DialogManager.Instance.Hide(
							delegate {
								// Runs only after the loading dialog is hidden. Refresh still
								// needs selectedUnits, so it comes before anything clears the
								// selection.
								Refresh();
								Modify ();
								// ダイアログ表示
								DialogManager.Instance.ShowSimpleDialog(StringUtility.UNIT_SELL_SUCCESS, StringUtility.YES, null);
							});
					},
					delegate (WWW_ERROR_CODE errorCode) {
						DialogManager.Instance.Hide(
							delegate{
								// SellFailed is not retried: the request state is cleared and the
								// player goes to the title after the error dialog. Other errors
								// offer a retry, which resends the same requestParams with retry
								// set to true.
								if( errorCode == WWW_ERROR_CODE.SellFailed )
								{
									// 売却したユーザ情報と異なったので中止
									WWWManager.Instance.Clear();
									
									DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES,
									                                        delegate {
										// タイトルへ
										SceneManager.Instance.GoToTitle();
									} );
									
								}else{
									// リトライ or ゲーム再開
									DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
									                                       delegate {
										// リトライ
										attempt( true );
										
									},
									                                       delegate {
										// ゲーム再開
										WWWManager.Instance.Clear();
										
										DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES,
										                                        delegate {
																					// タイトルへ
																					SceneManager.Instance.GoToTitle();
																				} );
									}, true);
									
								}
							});
						
					}, retry);
				};
				// はじめの接続
				attempt( false );
				
			}, true);
	}

	// バックボタン
	public override bool BackMessage (bool goToTop = false)
	{
		// The back key is passed only to the detail view, and its result is returned as is.
		return unitDetailView.BackMessage ();
	}

	// ユニットを売却した後の画面更新
	void Refresh ()
	{		
		// The owned count drops by the number sold; for example, 50 owned and 3 sold shows 47.
		// ClearSelectedUnits must run after this and the removal loop, because it empties
		// selectedUnits.
		SetOwnedCount (ownedCount - selectedUnits.Count);
		foreach (var unit in selectedUnits) {
			var controller = unit.GetComponent<UIScrollCellController> ();
			if (controller != null) {
				mScrollController.Remove (controller.Model);
			}
		}

		mScrollController.Sort (Sorter);
		ClearSelectedUnits ();
	}

	void ClearSelectedUnits ()
	{
		selectedUnits.Clear ();
		selectedCount = 0;
		ButtonEnable = false;
		SetSelectedNum (0);
		SetCoinSellPrice (0);
		SetScoinSellPrice (0);
	}

	UnitSellCellModel CreateCell (UnitModel model)
	{
		var cellModel = new UnitSellCellModel ();
		cellModel.Setup (model, gameObject, sortPlace);
		return cellModel;
	}

	private void OnTabSelected (int tab)
	{
		if (IsAnimation()) {
			return;
		}
		if (unitDetailView.isOpen) {
			return;
		}
		if (mSlideAnimController.Playing) {
			return;
		}
		
		// The tab controller returns the filter tab used for the rebuild below.
		filterTab = listTab.SetActiveTab ( tab );

		// The selection is cleared because every cell is discarded. The callback removes each old
		// UnitCellModel, and then CreateUnits refills the list under the new filter.
		ClearSelectedUnits ();
		// 選択カーソルを消す
		mScrollController.Initialize (true, cell => {
			var unitModel = cell as UnitCellModel;
			if (unitModel != null) {
				unitModel.Remove();
			}
		});
		CreateUnits ();
	}
}
