/*
 * Lists the user's units that are eligible for evolution, or for awakening when MenuManager's
 * IsAwaken flag is set, inside a shared unit list view. Awake builds the list view and attaches
 * callbacks to its delegate. BeforeInitialize rebuilds eligibleTable, a per-unit evolution model
 * keyed by Uid. OnCreateUnits adds one cell per unit that passes the active tab filter and the
 * eligibility check. The cells read eligibleTable back through IsEligible, so the table must be
 * built before the cells query it. Touching a cell records the unit's Uid and pushes the evolution
 * view.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class UnitEvolutionListViewController : UIViewController {
	const string TAG = "UnitEvolutionListViewController";
	[SerializeField]
	GameObject anchor;
	private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;

	// refs.
	UnitCommonListViewDelegate commonListViewDelegate;
	SortUtility.FilterTab filterTab;
	int unitCount;
	Dictionary<int, UnitEvolutionModel> eligibleTable = new Dictionary<int, UnitEvolutionModel>(UnityUtility.IntComparer);
	/// <summary>
	/// Reads the stored sort on every access, so a change made in the sort dialog applies on the
	/// next Sort call.
	/// </summary>
	SortUtility.SortType sortType
	{
		get
		{
			SortModel sortModel = MenuManager.Instance.GetSort(sortPlace);
			return sortModel.SortType;
		}
	}
	IComparer<UIScrollCellModel> Sorter
	{
		get
		{
			return MenuManager.Instance.GetEvolutionSorter(eligibleTable, sortPlace );
		}
	}

	void OnDestroy()
	{

	}

	protected override void Awake() {
		base.Awake();
		// コンテンツビューの作成
		GameObject view = MenuFactory.Instance.CreateUnitCommonListView(anchor);
		UnitCommonListViewController viewController = view.GetComponent<UnitCommonListViewController>();
		// デリゲート初期化処理
		commonListViewDelegate = UnitCommonListViewDelegate.Create(viewController, sortType, sortPlace, null, SortUtility.FilterTabSetNormal );
		commonListViewDelegate.beforeInitialize = BeforeInitialize;
		commonListViewDelegate.onCreateHeader = OnCreateHeader;
		commonListViewDelegate.onDestroyUnit = DestroyUnit;
		commonListViewDelegate.onCellTouch = OnCellTouch;
		commonListViewDelegate.onCreateUnits = OnCreateUnits;
		commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
		commonListViewDelegate.onFinishHideAnimation = FinishHideAnimation;
		// 並び替え
		commonListViewDelegate.onSort = OnSort;
		// カードデータ更新
		commonListViewDelegate.onModified = (UnitCellModel obj) =>
		{
			OnModified( obj );
			SortModel sortModel = MenuManager.Instance.GetSort(sortPlace);
			if( sortModel.NeedsReSortOnModify() == true )
			{
                commonListViewDelegate.ReSort();
			}
		};
		commonListViewDelegate.isAnimation = IsAnimation;
		commonListViewDelegate.canTruncate = (UnitCellModel obj) => {
			if( obj == null ) return false;
			return obj.CanTruncate();
		};
		commonListViewDelegate.onRemoved = (UnitCellModel obj) =>
		{
			if( obj == null ) return;
			obj.Remove();
		};
		commonListViewDelegate.onTabChanged = OnTabChanged;
	}

	void MakeEvolutionTable()
	{
		eligibleTable.Clear();
		// These dictionaries are created once per rebuild and passed to every
		// GetUnitEvolutionModel call in the loop. When the same Uid appears again, only the first
		// model is kept.
		var orgs = new Dictionary<int, UnitModel[]>(UnityUtility.IntComparer);
		var orgPositives = new Dictionary<int, bool>(UnityUtility.IntComparer);
		var orgAlreadyReinforced = new Dictionary<int, bool>(UnityUtility.IntComparer);
		var orgMine = new Dictionary<int, bool>(UnityUtility.IntComparer);
		bool dash = MenuManager.Instance.IsAwaken;
		var userUnits = UserManager.Instance.User.Units;
		foreach( UnitModel unit in userUnits )
		{
			if(!IsEligibleUnit(unit.Id, dash))continue;
			var model = MenuUtility.GetUnitEvolutionModel(unit.Uid, orgs, orgPositives, orgAlreadyReinforced, orgMine, true, dash);
			if (!eligibleTable.ContainsKey(unit.Uid))
			{
				eligibleTable.Add(unit.Uid, model);
			}
		}
	}

	private void BeforeInitialize(){
		MakeEvolutionTable();
		// ユニット一覧から作成直後の場合
		if( MenuManager.Instance.EvolutionResult != null ){
			// 再描画
			commonListViewDelegate.Recreate(false);
			// null化
			MenuManager.Instance.EvolutionResult = null;
		}
		else if( MenuManager.Instance.AwakenResult != null ){
			// 再描画
			commonListViewDelegate.Recreate(false);
			// null化
			MenuManager.Instance.AwakenResult = null;
		}

		// Sorting runs after any rebuild, and then every cell recomputes its displayed state.
		commonListViewDelegate.Sort(sortType, Sorter);
        commonListViewDelegate.ForEach((UnitCellModel obj) =>
		{
			OnModified(obj);
		});
    }

	protected override void Start () {
		base.Start();
	}

	private void OnCreateHeader(ContentsHeaderViewController headerView) {
		// The header title key changes with the mode.
		if( MenuManager.Instance.IsAwaken ) {
			headerView.SetTilte( "mmk_f_kkh", false );
		} else {
			headerView.SetTilte( "mmi_f_msk", false );
		}
	}

	private bool IsEligibleUnit( int mid, bool isAwaken ){
		if( isAwaken ){
			return MasterManager.Instance.IsUnitAwakenDashAncestor( mid );
		}
		return MasterManager.Instance.IsUnitEvolutable( mid );
	}

	private void OnCreateUnits() {
		// unitCount counts only the cells actually added. OnTabChanged later uses it as the
		// re-sort range.
		unitCount = 0;
		List<UnitModel> unitModels = UserManager.Instance.Units;
		if( unitModels == null ) return;

		var unitFilter = SortUtility.GetUnitListTabFilter(filterTab);
		var isAwaken = MenuManager.Instance.IsAwaken;
		for(var i = 0; i < unitModels.Count; i++ )
		{
			var unitModel = unitModels[i];
			if (unitFilter != null && !unitFilter(unitModel)) continue;
			if( IsEligibleUnit(unitModel.Id, isAwaken) == true){
				UnitCellModel model = BuildItem(unitModel);
				if( model != null ) {
					commonListViewDelegate.AddList(model);
					unitCount++;
				}
			}
		}
	}

	private UnitCellModel BuildItem(UnitModel model) {
		// The cell type depends on the mode. Both types get IsEligible so they can check the
		// shared table.
		if (MenuManager.Instance.IsAwaken)
		{
			var cell = new UnitAwakenCellModel();
			cell.Setup(model, IsEligible, sortPlace );
			return cell;
		}

	    var cell1 = new UnitEvolutionCellModel();
		cell1.Setup(model, IsEligible, sortPlace );
		return cell1;
	}

	private void DestroyUnit(UnitCellModel obj) {
		if( obj != null ){
			obj.Remove();
		}
	}

	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		commonListViewDelegate.Initialize(animated);
	}
	protected override void Finish(bool animated) {
		base.Finish(animated);
		commonListViewDelegate.Finish(animated);
	}

	private void CreateEvolutionView() {
		GameObject view = MenuFactory.Instance.GetUnitView("UnitEvolutionView");
		UnitEvolutionViewController viewController = view.GetComponent<UnitEvolutionViewController>();
		navigation.PushViewController( viewController, Vector3.zero, true, null );
	}
	// イベント
	public void OnCellTouch(GameObject obj){
		CommonUnitCellController selectedItem = obj.GetComponent<CommonUnitCellController>();
		// The cell blinks for 0.2 s and then deselects. The Uid is stored before the evolution
		// view is pushed, which lets that view find the chosen unit.
		selectedItem.Blink(0.2f, () =>
		                   {
			selectedItem.Selected = false;
		});
		MenuManager.Instance.evolutionSelectedUserUnitId = selectedItem.unitModel.Uid;
		SoundManager.Instance.PlayOK();
		CreateEvolutionView();
	}

	private void OnSort(){
		if( commonListViewDelegate != null ){
            MenuManager.Instance.ShowSortDialog(sortPlace, () => {
                commonListViewDelegate.Sort(sortType, Sorter);
                commonListViewDelegate.ForEach(OnModified);
            });
		}
	}

	private void OnModified(UnitCellModel obj){
		if( obj != null ){
			obj.OnModified();
		}
	}

    void OnTabChanged(SortUtility.FilterTab tab)
	{
		// The tab is stored before Recreate so any OnCreateUnits run during it filters with the
		// new tab.
		filterTab = tab;
		commonListViewDelegate.Recreate(true);
		commonListViewDelegate.ReSortRange(0, unitCount);
	}
	public override bool BackMessage( bool goToTop = false ) {
		return commonListViewDelegate.BackMessage();
	}
	private bool IsEligible( int baseUnitUid ){
		// The Dictionary indexer throws KeyNotFoundException if MakeEvolutionTable did not add
		// this Uid.
		return eligibleTable[baseUnitUid].evolutable;
	}
}
