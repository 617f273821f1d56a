/*
 * Shows the owned units as a pick list for choosing one unit, with a leading remove entry, and
 * hands the choice to the WhenEnd callback before popping this view off the navigation stack. The
 * list lives in a common list view built in Awake; this class only supplies callbacks to its
 * delegate for building the header and cells and for taps, sorting and tab changes. Because the
 * remove entry sits at index 0, each sort covers only the range from 1 for unitCount units.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ext;

public class UnitSelectListViewController : UIViewController
{
	private const string TAG = "UnitSelectListViewController";
	private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;

	public GameObject commonListViewPrefab;
	UnitCommonListViewDelegate		commonListViewDelegate;

	public GameObject anchor;

	/// <summary>
	/// Receives the chosen unit, or null when the remove entry is tapped; skipped when unset.
	/// </summary>
	private Action<UnitModel> whenEnd = null;
	public Action<UnitModel> WhenEnd
	{
		set{
			whenEnd = value;
		}
	}

	private SortUtility.FilterTab filterTab;

	/// <summary>
	/// Number of unit cells added by the last OnCreateUnits, used as the length of every sort range
	/// starting at index 1.
	/// </summary>
	private int unitCount = 0;
	
	private SortUtility.SortType sortType {
		get {
			SortModel sort = MenuManager.Instance.GetSort (sortPlace);
			return sort.SortType;
		}
	}
	
	//Sorterもdelegateに渡してしまうからMenuManagerに要求する
	private IComparer<UIScrollCellModel> Sorter
	{
		get {
			return MenuManager.Instance.GetUnitCellModelSorter (sortPlace);
		}
	}
	
	private void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		headerView.SetTilte("mmt_f_tms", false);
	}
	
	/// <summary>
	/// Adds the remove entry first, then one cell per unit passing the current filter while
	/// counting them, and sorts just those units. If Units is null only the remove entry is added.
	/// </summary>
	private void OnCreateUnits()
	{
		UnitRemoveCellModel cell_remove = new UnitRemoveCellModel();
		cell_remove.Setup(null, null);
		commonListViewDelegate.AddList(cell_remove);

		var units = UserManager.Instance.Units;
		if(units == null) return;
		
		Predicate<UnitModel> filter = SortUtility.GetUnitListTabFilter(filterTab);

		unitCount = 0;
		for(int i = 0; i < units.Count; i++) {
			var model = units[i];
			
			if (filter != null && !filter(model)) continue;

			UnitSelectCellModel unit_cell = CreateUnit(model.Uid, model);
			
			if(unit_cell != null) {
				commonListViewDelegate.AddList(unit_cell);
				unitCount++;
			}
		}
		
		commonListViewDelegate.SortRange(1, unitCount, sortType, Sorter);
	}
	
	private void DestroyUnit(UnitCellModel obj)
	{
		if(obj != null) {
			obj.Remove ();
		}
	}
	
	private UnitSelectCellModel CreateUnit(int uid, UnitModel model)
	{
		UnitSelectCellModel cell = new UnitSelectCellModel();
		cell.Setup(uid, model, sortPlace);
		return cell;
	}

	protected override void Awake()
	{
		base.Awake();

		GameObject commonListViewObj = MenuFactory.Instance.CreateUnitCommonListView (anchor);
		UnitCommonListViewController commonListViewController = commonListViewObj.GetComponent<UnitCommonListViewController> ();
		
		commonListViewDelegate = UnitCommonListViewDelegate.Create (commonListViewController, sortType, sortPlace, Sorter, SortUtility.FilterTabSetNormal);

		commonListViewDelegate.beforeInitialize = BeforeInitialize;
		
		commonListViewDelegate.onCreateHeader = OnCreateHeader;
		// The remove entry reports null. A decked or exploring unit shakes and the view stays; any
		// other unit is reported, marked selected, and the view pops.
		commonListViewDelegate.onCellTouch = (GameObject obj) => {
			CommonUnitCellController cell = obj.GetComponent<CommonUnitCellController>();
			if(cell.IsRemoveItem) {
				SoundManager.Instance.PlayOK();
				if(whenEnd != null) {
					whenEnd(null);
				}
				navigation.PopViewController(true);
			}
			else {
				if(!Explorable(cell)) {
					cell.Shake ();
				}
				else {
					SoundManager.Instance.PlayOK();
					if(whenEnd != null) {
						whenEnd(cell.unitModel);
					}
					cell.SelectedMark = true;
					navigation.PopViewController(true);
				}
			}
		};
		commonListViewDelegate.onCreateUnits = OnCreateUnits;
		commonListViewDelegate.onDestroyUnit = DestroyUnit;
		commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
		commonListViewDelegate.onFinishHideAnimation = FinishHideAnimation;
		
		commonListViewDelegate.onSort = OnSort;
		// Re-sorts only when the current sort depends on data that can change.
		commonListViewDelegate.onModified = (UnitCellModel obj) => {
			OnModified (obj);
			
			SortModel sort = MenuManager.Instance.GetSort (sortPlace);
			if(sort.NeedsReSortOnModify()) {
				commonListViewDelegate.SortRange(1, unitCount, sortType, Sorter);
			}
		};
		commonListViewDelegate.isAnimation = IsAnimation;
		commonListViewDelegate.onRemoved = (UnitCellModel obj) => {
			if(obj != null) {
				obj.Remove ();
			}
		};
		commonListViewDelegate.onTabChanged = OnTabChanged;

	}

	/// <summary>
	/// Sorts the unit range with the current sort type before the delegate initializes.
	/// </summary>
	private void BeforeInitialize() {
		commonListViewDelegate.SortRange(1, unitCount, sortType, Sorter);
	}
	
	protected override void Start()
	{
		base.Start();
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		
		commonListViewDelegate.Initialize(animated);
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		
		commonListViewDelegate.Finish(animated);
	}
	
	private void OnSort()
	{
		if(commonListViewDelegate != null) {
			// In the sort dialog's callback the unit range is re-sorted and every cell refreshed.
			MenuManager.Instance.ShowSortDialog (sortPlace, () => {
				commonListViewDelegate.SortRange(1, unitCount, sortType, Sorter);
				commonListViewDelegate.ForEach(OnModified);
			});
		}
	}
	
	private void OnModified(UnitCellModel obj) {
		if(obj != null) {
			obj.OnModified();
		}
	}
	
	public override bool BackMessage (bool goToTop = false)
	{
		return commonListViewDelegate.BackMessage();
	}

	private bool Explorable(CommonUnitCellController unit_cell)
	{
		if(unit_cell.DeckedMark || unit_cell.ExploreMark) return false;
		return true;
	}
	
	/// <summary>
	/// Stores the tab, which OnCreateUnits reads as its filter, then has the delegate recreate the
	/// list.
	/// </summary>
	private void OnTabChanged(SortUtility.FilterTab tab)
	{
		filterTab = tab;
		commonListViewDelegate.Recreate(true);
	}
}
