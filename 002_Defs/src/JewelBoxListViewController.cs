/*
 * Shows the user's jewels in a shared unit list screen. Awake creates the common list view under
 * the anchor and plugs this controller's callbacks into a UnitCommonListViewDelegate, and
 * Initialize and Finish pass straight through to that delegate. When the delegate asks for cells,
 * OnCreateUnits makes a JewelCellModel for each jewel that passes the current tab filter. A tab
 * change stores the new tab, then rebuilds and re-sorts the list. OnCreateUnits sets jewelCount,
 * which later bounds the range that BeforeInitialize sorts.
 */
using System.Collections.Generic;
using UnityEngine;

public class JewelBoxListViewController : UIViewController {
	
	private const string TAG = "JewelBoxListViewController";
	
		[SerializeField]
		private GameObject anchor;
	
		private UnitCommonListViewDelegate commonListViewDelegate;
	
		/// <summary>
		/// Handed to the delegate at creation.
		/// </summary>
		private static readonly SortUtility.SortPlace SortPlace = SortUtility.SortPlace.None;
	
		private CommonUnitCellController selectedItem;
	
		private SortUtility.FilterTab filterTab;
	
		private int jewelCount;
	

		/// <summary>
		/// Returns the same jewelSorter on every read, so the sort given at creation and the one
		/// used in BeforeInitialize always match.
		/// </summary>
		private IComparer<UIScrollCellModel> Sorter {
			get {
				return SortUtility.jewelSorter;
			}
		}
	
		/// <summary>
		/// Back handling is left entirely to the delegate.
		/// </summary>
		public override bool BackMessage(bool goToTop = false) {
			return commonListViewDelegate.BackMessage();
		}
	
		protected override void Awake() {
			base.Awake();
	
			var main = MenuFactory.Instance.CreateUnitCommonListView(anchor);
			var commonMain = main.GetComponent<UnitCommonListViewController>();
			commonListViewDelegate = UnitCommonListViewDelegate.Create(
			commonMain,
			SortUtility.SortType.None,
			SortPlace,
			Sorter,
			SortUtility.FilterTabSetNormal
			);
			commonListViewDelegate.beforeInitialize = BeforeInitialize;
			commonListViewDelegate.onCreateHeader = OnCreateHeader;
			commonListViewDelegate.onCreateUnits = OnCreateUnits;
			commonListViewDelegate.onDestroyUnit = DestroyUnit;
			commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
			// After the list hides, any highlighted cell is unselected so it does not stay marked
			// the next time the list is shown.
			commonListViewDelegate.onFinishHideAnimation = delegate() {
				FinishHideAnimation();
				if(selectedItem != null) {
					selectedItem.Selected = false;
				}
			};
			commonListViewDelegate.onModified = OnModified;
			commonListViewDelegate.isAnimation = IsAnimation;
			commonListViewDelegate.onTabChanged = OnTabChanged;
			// Behaves the same as DestroyUnit: a null model is ignored, any other is removed.
			commonListViewDelegate.onRemoved = delegate(UnitCellModel obj) {
				if(obj != null) {
					obj.Remove();
				}
			};
		}
	
		protected override void Initialize(int arg, bool animated) {
			base.Initialize(arg, animated);
			commonListViewDelegate.Initialize(animated);
		}
	
		protected override void Finish(bool animated) {
			base.Finish(animated);
			commonListViewDelegate.Finish(animated);
		}
	
		private void BeforeInitialize() {
			// Sorts positions 0 to jewelCount with the jewel sorter, then refreshes every cell
			// through OnModified.
			commonListViewDelegate.SortRange(0, jewelCount, SortUtility.SortType.None, Sorter);
			commonListViewDelegate.ForEach(delegate(UnitCellModel obj) {
				OnModified(obj);
			});
		}
	
		private void OnCreateHeader(ContentsHeaderViewController headerView) {
			headerView.SetTilte("mmg_f_hob", true);
			headerView.SetChangeButtonActive(false);
		}
	
		private void OnCreateUnits() {
			var tabFilter = SortUtility.GetJewelListTabFilter(filterTab);
			var jewels = UserManager.Instance.Jewels;
			// Counts every jewel before filtering: with 10 jewels of which 4 pass the tab filter,
			// jewelCount is 10 but only 4 cells are added.
			jewelCount = jewels.Count;
			for(var i = 0; i < jewels.Count; i++) {
				var unit = jewels[i];
				// A null filter keeps every jewel.
				if(tabFilter != null && !tabFilter(unit)) {
					continue;
				}
				var cell = CreateJewel(unit);
	
				if(cell != null) {
					commonListViewDelegate.AddList(cell);
				}
			}
		}
		private void DestroyUnit(UnitCellModel obj) {
			if(obj != null) {
				obj.Remove();
			}
		}
	
		private JewelCellModel CreateJewel(JewelModel model) {
			var cell = new JewelCellModel();
			cell.Setup(model);
			return cell;
		}
	
		private void OnModified(UnitCellModel obj) {
			if(obj != null) {
				obj.OnModified();
			}
		}
	
		/// <summary>
		/// Gets the model from the object's cell controller. It returns without acting on a null
		/// object or a missing controller, and a model that is not a UnitCellModel becomes null,
		/// which the other overload ignores.
		/// </summary>
		private void OnModified(GameObject obj) {
			if(obj == null){
				return;
			}
			var cellController = obj.GetComponent<UIScrollCellController>();
			if(cellController == null) {
				return;
			}
			OnModified(cellController.Model as UnitCellModel);
		}
	
		/// <summary>
		/// Recreate runs before ReSort so the sort covers the cells rebuilt for the new tab.
		/// </summary>
		private void OnTabChanged(SortUtility.FilterTab tab) {
			filterTab = tab;
			commonListViewDelegate.Recreate(true);
			commonListViewDelegate.ReSort();
		}
}
