/*
 * Lets the player pick up to ten owned units from a scrollable list and turn them into jewels
 * through a server request. Awake caches components and builds the detail-view delegate and filter
 * tab, Start wires the tab and labels, and the first Initialize runs Init, which builds the header
 * and fills the list; later Initialize calls only replay the show animations. RecievedCellMessage
 * toggles selection and keeps selectedUnits, selectedCount and the jewelize button in step,
 * RecievedCellLongMessage opens the unit detail view, and a confirmed request removes the chosen
 * cells and resets the selection. Sort order and filtering come from MenuManager's shared sort
 * state for the default place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ext;

public class UnitJewelizeViewController : UIViewController
{
	private const string TAG = "UnitJewelizeViewController";
	/// <summary>
	/// Every sort lookup, sorter, filter check and cell setup in this view uses this one place, so
	/// the sort dialog, the sorter and the cell labels share one sort state in MenuManager.
	/// </summary>
	private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;
	
	[SerializeField] private GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	
	[SerializeField] private GameObject sortButtonObj;
	private tk2dSprite sortButton;
	
	[SerializeField] private GameObject jewelizeButtonObj;
	private tk2dUIButton jewelizeButton;
	
	[SerializeField] private GameObject ownedNumObj;
	private UIShadowTextController ownedNum;
	
	[SerializeField] private GameObject selectedNumObj;
	private UIShadowTextController selectedNum;
	
	[SerializeField] private GameObject listTabRoot;
	private CommonUnitListTabController listTab;
	
	/// <summary>
	/// Serialized group of label references, filled with fixed menu strings once in Start.
	/// </summary>
	[Serializable]
	private class TextLabel {
		[SerializeField] public UIShadowTextController noticeTitle;
		[SerializeField] public UIShadowTextController totalTitle;
		[SerializeField] public UIShadowTextController selectedTitle;
		
		public void Setup()
		{
			noticeTitle.Text	= StringUtility.Menu.Units.UnitJewelizeView.Body;
			totalTitle.Text		= StringUtility.Menu.Units.UnitSellListView.Title.OwnedTotal;
			selectedTitle.Text	= StringUtility.Menu.Units.UnitSellListView.Title.SelectedTotal;
		}
	}
	[SerializeField] private TextLabel textLabel;
	
	private AlphaAnimationController alphaAnimation;
	private UnitDetailViewDelegate unitDetailView;
	
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	
	/// <summary>
	/// Checked cell controllers in tap order; TriggerJewelize sends their unit uids in this order
	/// and Refresh removes their cells after a successful request.
	/// </summary>
	private List<CommonUnitCellController> selectedUnits = new List<CommonUnitCellController>();
	/// <summary>
	/// Kept equal to selectedUnits.Count by OnSelected and ClearSelectedUnits; it drives the "n/10"
	/// label, the ten-unit cap and the button state.
	/// </summary>
	private int selectedCount;
	/// <summary>
	/// Set from UserManager when the list is built and lowered locally by Refresh after jewelizing
	/// rather than read again.
	/// </summary>
	private int ownedCount;
	
	/// <summary>
	/// Set by Init on the first Initialize; SetOwnedCount skips the label update until then.
	/// </summary>
	private bool isInitialized;
	/// <summary>
	/// Holds its default value until a tab is picked; CreateUnits uses it to choose which units get
	/// cells.
	/// </summary>
	private SortUtility.FilterTab filterTab;
	
	/// <summary>
	/// Write-only; true enables the jewelize button by clearing its Disable flag.
	/// </summary>
	public bool ButtonEnable
	{
		set
		{
			jewelizeButton.Disable = !value;
		}
	}
	
	/// <summary>
	/// Back handling is left to the unit detail view delegate and its result is returned as is.
	/// </summary>
	public override bool BackMessage (bool goToTop = false)
	{
		return unitDetailView.BackMessage();
	}

	/// <summary>
	/// Read from MenuManager on each access so a change made in the sort dialog is seen by the next
	/// Sort call.
	/// </summary>
	private SortUtility.SortType sortType
	{
		get {
			SortModel sort = MenuManager.Instance.GetSort(sortPlace);
			return sort.SortType;
		}
	}
	
	private IComparer<UIScrollCellModel> Sorter
	{
		get {
			return MenuManager.Instance.GetUnitCellModelSorter (sortPlace);
		}
	}

	/// <summary>
	/// Caches components and creates the detail-view delegate and tab before Start and Initialize
	/// use them; the header is made later, in Init.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		
		sortButton = sortButtonObj.GetComponent<tk2dSprite>();
		jewelizeButton = jewelizeButtonObj.GetComponent<tk2dUIButton>();
		ownedNum = ownedNumObj.GetComponent<UIShadowTextController>();
		selectedNum = selectedNumObj.GetComponent<UIShadowTextController>();
		
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
		
		listTab = MenuFactory.Instance.CreateCommonUnitListTab (listTabRoot.transform);
		
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}
	
	protected override void Start()
	{
		base.Start();
		
		listTab.SetupTab (SortUtility.FilterTabSetNormal);
		listTab.OnTabSelected += OnTabSelected;
		
		textLabel.Setup();
	}
	
	/// <summary>
	/// Init runs only on the first call; scrolling stays locked from here until AfterShown runs at
	/// the end of the slide-in.
	/// </summary>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		if (!isInitialized) {
			Init();
		}

		mScrollController.OnLock();
		headerView.Show(animated, null);
		mSlideAnimController.Show(animated, AfterShown);
		alphaAnimation.StartAppear(null);
	}

	/// <summary>
	/// Detail view, scrolling and lock are settled before the hide animations start; headerView is
	/// null if Finish comes before any Initialize, hence the check. AfterHidden unlocks scrolling
	/// and reports the end.
	/// </summary>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		unitDetailView.Close();
		mScrollController.Stop();
		mScrollController.OnLock();
		
		if(headerView != null) {
		headerView.Hide(animated, null);
		}
		alphaAnimation.StartDisappear(null);
		mSlideAnimController.Hide(animated, AfterHidden);
	}
	
	private void Init()
	{
		// Set first so the SetOwnedCount calls inside CreateUnits and below write the owned label.
		isInitialized = true;
		CreateHeader();
		
		CreateUnits ();
		
		//Show/Hideで最終的に勝手に_ShowFinの値ならSkipForwardにして元の位置に戻してくれる
		//その挙動を利用してここで初期表示を整える
		mSlideAnimController.Hide(false, null);
		
		SetSelectedNum(0);
		SetOwnedCount(ownedCount);

		// Nothing is selected yet, so the button starts disabled.
		jewelizeButton.Disable = true;
	}
	
	private void OnDestroy()
	{
		// Restores full alpha and calls Remove on every cell model still held by the scroll view.
		mSlideAnimController.SetAlpha(1.0f);
	
		foreach (UIScrollCellModel model in mScrollController.ModelArray) {
			model.Remove ();
		}
	}

	/// <summary>
	/// Instantiates the header prefab under this object at the local origin, with no change buttons
	/// and the top and bottom buttons off.
	/// </summary>
	private void CreateHeader()
	{
		GameObject obj = (GameObject)Instantiate(headerPrefab);
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte("mmg_f_mho", true);
		headerView.TopButtonEnable = false;
		headerView.BottomButtonEnable = false;
	}
	
	/// <summary>
	/// Rebuilds the list: the scroll view is reinitialized, the owned count is read from
	/// UserManager, each unit passing the current tab filter gets a cell (every unit when the
	/// filter is null), and the list is sorted once at the end. If Units is null the list stays
	/// empty and is not sorted.
	/// </summary>
	private void CreateUnits()
	{
		mScrollController.Initialize(false);
		
		SetOwnedCount(UserManager.Instance.UnitCount);

		var units = UserManager.Instance.Units;
		if(units == null) return;
		
		Predicate<UnitModel> filter = SortUtility.GetUnitListTabFilter(filterTab);

		for(int i = 0; i < units.Count; i++) {
			var model = units[i];
			
			if (filter != null && !filter(model)) continue;
			
			UnitSellCellModel cell = CreateCell(model);
			
			mScrollController.AddCell(cell);
		}
		
		Sort ();
	}

	/// <summary>
	/// Unlocks scrolling, then shows the tutorial if needed before reporting the show as finished.
	/// </summary>
	private void AfterShown()
	{
		mScrollController.OffLock();
		
		CheckTutorial(FinishShowAnimation);
	}
	
	private void AfterHidden()
	{		
		mScrollController.OffLock();
		
		FinishHideAnimation();
	}
	
	/// <summary>
	/// Ignored while an animation runs or the detail view is open. Decked, exploring and favorite
	/// cells can't be selected and shake instead; an unchecked cell also shakes once ten are
	/// selected, e.g. with selectedCount 10 a tap on a new cell shakes while a tap on a checked
	/// cell still unchecks it.
	/// </summary>
	private void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation() || unitDetailView.isOpen || mSlideAnimController.Playing) return;
		
		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if(ctrl != null) {
			bool willSelect = !ctrl.Checked;
		
			if(ctrl.DeckedMark || ctrl.ExploreMark || ctrl.Favorite || willSelect && 10 <= selectedCount) {
				ShakeController shake = obj.GetComponent<ShakeController>();
				if(shake != null) {
					shake.Shake();
				}
			}
			else {
				OnSelected(ctrl, willSelect);
			}
		}
	}
	
	//表示更新処理
	private void OnSelected(CommonUnitCellController ctrl, bool selected)
	{
		// selected is the opposite of ctrl.Checked in both callers, so the list and selectedCount
		// move together by one.
		if (selected) {
			SoundManager.Instance.PlayOK();
			selectedUnits.Add(ctrl);
		}
		else {
			SoundManager.Instance.PlayCancel();
			selectedUnits.Remove(ctrl);
		}
		
		ctrl.Checked = selected;

		// A checked cell is shown disabled too, as are favorite, decked and exploring cells and
		// units that fail the sort place filter.
		ctrl.Disabled = selected || ctrl.Favorite || ctrl.DeckedMark || ctrl.ExploreMark || !SortUtility.IsFiltered(ctrl.unitModel, sortPlace);
		
		int diff = selected ? 1 : -1;
		selectedCount += diff;
		
		SetSelectedNum(selectedCount);
		
		// E.g. unchecking the last selected unit takes selectedCount from 1 to 0 and disables the
		// button.
		ButtonEnable = selectedCount != 0;
	}
	
	private void SetSelectedNum(int num)
	{
		selectedNum.Text = string.Format ("{0}/10", num);
	}
	
	/// <summary>
	/// Stores the count even before Init so Init's later call can show it; the label reads owned
	/// over UserManager's maximum.
	/// </summary>
	private void SetOwnedCount(int ownedCount_)
	{
		ownedCount = ownedCount_;
		
		if (isInitialized) {
			ownedNum.Text = string.Format("{0}/{1}", this.ownedCount, UserManager.Instance.GetMonMax());
		}
	}
	
	/// <summary>
	/// Opens the unit details unless an animation or dialog is showing. The callback given to Open
	/// first deselects the unit if it is now a favorite while checked, since favorites can't stay
	/// selected, then refreshes the cell's flags, its sort position when the sort depends on
	/// modifiable data, its label and its badges.
	/// </summary>
	private void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation() || DialogManager.Instance.IsShowDialog || mSlideAnimController.Playing) return;
		
		CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
		if(ctrl != null) {
			unitDetailView.Open(ctrl.unitModel, () => {
				var favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
				if (favorite && ctrl.Checked)
				{
					// お気に入りに設定され選択中だった場合は解除する
					OnSelected(ctrl, false);
				}
				ctrl.Favorite = favorite;
				ctrl.Disabled = ctrl.Checked || ctrl.Favorite || ctrl.DeckedMark || ctrl.ExploreMark || !SortUtility.IsFiltered(ctrl.unitModel, sortPlace);

				SortModel sort = MenuManager.Instance.GetSort (sortPlace);
				if(sort.NeedsReSortOnModify()) {
					Sort ();
				}
				GameUtility.SetUnitLabel(ctrl.Label, sort.SortTypes, ctrl.unitModel);

				ctrl.UpdateBadges();
			});
		}
	}
	
	/// <summary>
	/// The four scroll handlers differ only in direction and in the first argument to Top or
	/// Bottom, which is true for the page variants.
	/// </summary>
	private void TopMessage(GameObject obj)
	{
		if (IsAnimation() || unitDetailView.isOpen) return;
		
		mScrollController.Top(false, true);
	}

	private void BottomMessage(GameObject obj)
	{
		if (IsAnimation() || unitDetailView.isOpen) return;
		
		mScrollController.Bottom(false, true);
	}

	private void TopPageMessage(GameObject obj)
	{
		if (IsAnimation() || unitDetailView.isOpen) return;
		
		mScrollController.Top(true, true);
	}

	private void BottomPageMessage(GameObject obj)
	{
		if (IsAnimation() || unitDetailView.isOpen) return;
		
		mScrollController.Bottom(true, true);
	}
	
	/// <summary>
	/// Opens the shared sort dialog with Sort as its callback.
	/// </summary>
	private void SortMessage()
	{
		if (IsAnimation() || unitDetailView.isOpen) return;
		
		MenuManager.Instance.ShowSortDialog (sortPlace, Sort);
	}

	/// <summary>
	/// Updates the sort button sprite for the current sort type, reorders cells with the shared
	/// sorter, then calls Modify so each cell refreshes for the new order.
	/// </summary>
	private void Sort()
	{		
		sortButton.spriteId = sortButton.GetSpriteIdByName(SortUtility.GetSortSpriteName (sortType));
		
		mScrollController.Sort(Sorter);
		
		Modify();
	}
	
	/// <summary>
	/// Models that are not UnitCellModel are skipped.
	/// </summary>
	private void Modify() {
		foreach (UIScrollCellModel cellModel in mScrollController.ModelArray) {
			UnitCellModel model = cellModel as UnitCellModel;
			if(model != null) {
				model.OnModified();
			}
		}
	}
	
	/// <summary>
	/// Builds the uid list and model array in selection order and asks for confirmation; the
	/// request goes out only from the dialog's confirm callback.
	/// </summary>
	private void TriggerJewelize()
	{
		if (IsAnimation() || unitDetailView.isOpen) return;

		if(selectedCount == 0) return;
		
		SoundManager.Instance.PlayOK();
		
		JewelizeRequestParams requestParams = new JewelizeRequestParams();
		requestParams.uids = new int[selectedUnits.Count];
		UnitModel[] models = new UnitModel[selectedUnits.Count];
		
		for(int i = 0; i < selectedUnits.Count; ++i) {
			requestParams.uids[i] = selectedUnits[i].unitModel.Uid;
			models[i] = selectedUnits[i].unitModel;
		}
		
		DialogManager.Instance.ShowJewelizeConfirmDialog (models, () => {
			DoJewelize(requestParams);
		} );
	}
	
	private void DoJewelize(JewelizeRequestParams requestParams) {
		// Declared before assignment so the retry callback can call attempt again with retry true.
		Action<bool> attempt = null;
		
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog (StringUtility.COMMUNICATING, true, false, false);
			
			MenuManager.Instance.RequestJewelize(
				requestParams,
				(JewelizeResultModel res) => {
					// The loading dialog closes before the list is refreshed and the done message
					// shown.
					DialogManager.Instance.Hide(() => {
						Refresh ();
						Modify ();
						DialogManager.Instance.ShowSimpleDialog (StringUtility.Dialogs.JewelizeConfirmDialog.Done, StringUtility.YES);
					});
				},
				(WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						// This error clears pending web work and returns to the title after a
						// fatal-error dialog; other errors offer a retry, and declining it leads
						// to the same return.
						if(errorCode == WWW_ERROR_CODE.MakeJewelItemFailed) {
							WWWManager.Instance.Clear ();
							DialogManager.Instance.ShowSimpleDialog (
								StringUtility.ERROR_FATAL_ERROR,
								StringUtility.YES,
								() => {
									SceneManager.Instance.GoToTitle ();
								}
							);
						}
						else {
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode,
								() => {
									attempt(true);
								},
								() => {
									WWWManager.Instance.Clear ();
									DialogManager.Instance.ShowSimpleDialog (
										StringUtility.ERROR_FATAL_ERROR,
										StringUtility.YES,
										() => {
											SceneManager.Instance.GoToTitle ();
										}
									);
								}, 
							true);
						}
					});
				}, retry);
		};

		attempt(false);
	}
	
	/// <summary>
	/// Must run before ClearSelectedUnits, which empties the list it reads. E.g. 50 owned with 3
	/// selected leaves 47, then the three cells are removed and the rest re-sorted.
	/// </summary>
	private void Refresh()
	{
		SetOwnedCount(ownedCount - selectedUnits.Count);
		
		foreach (CommonUnitCellController unitCell in selectedUnits) {
			UIScrollCellController ctrl = unitCell.GetComponent<UIScrollCellController>();
			if(ctrl != null) {
				mScrollController.Remove (ctrl.Model);
			}
		}
		
		mScrollController.Sort (Sorter);
		
		ClearSelectedUnits();
	}

	/// <summary>
	/// Resets selection state and its UI without unchecking cells; callers use it once those cells
	/// are removed or rebuilt.
	/// </summary>
	private void ClearSelectedUnits()
	{
		selectedUnits.Clear();
		selectedCount = 0;
		ButtonEnable = false;
		SetSelectedNum(0);
	}
	
	private UnitSellCellModel CreateCell(UnitModel model)
	{
		UnitSellCellModel cell = new UnitSellCellModel();
		// Each cell gets this object and the shared sort place.
		cell.Setup(model, gameObject, sortPlace);
		return cell;
	}
	
	/// <summary>
	/// Ignored while busy. Stores the new filter, clears the selection, reinitializes the scroll
	/// view calling Remove on each old unit cell model, then rebuilds the list.
	/// </summary>
	private void OnTabSelected(int tab)
	{
		if (IsAnimation() || unitDetailView.isOpen || mSlideAnimController.Playing) return;

		filterTab = listTab.SetActiveTab(tab);
		
		ClearSelectedUnits();
		mScrollController.Initialize (true, (cell)=>{
			UnitCellModel unitCellModel = cell as UnitCellModel;
			if(unitCellModel != null) {unitCellModel.Remove ();}
		});
		CreateUnits();
	}
	
	/// <summary>
	/// onCompleted goes to SetExtTutorialClear when the tutorial images are accepted, and is
	/// invoked directly when they are declined or the tutorial is already cleared.
	/// </summary>
	private void CheckTutorial(System.Action onCompleted)
	{
		int tutorialId = 1450;
		if (!TutorialManager.Instance.IsExtTutorialClear (tutorialId))
		{
			DialogManager.Instance.ShowTutorialImages(
				TutorialManager.GetExtTutorialAssetIds(tutorialId),
				false,
				GameUtility.DialogPosition.Middle,
				(result) =>
				{
					// OKダイアログ
					if (result)
					{
						TutorialManager.Instance.SetExtTutorialClear(tutorialId, onCompleted);
					}
					else
					{
						ActionUtility.SafeInvoke(onCompleted);
					}
				});
		}
		else
		{
			ActionUtility.SafeInvoke(onCompleted);
		}
	}
	
}
