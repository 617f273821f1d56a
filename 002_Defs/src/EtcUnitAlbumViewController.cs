/*
 * Builds the unit album screen by creating a shared unit list view under the anchor and wrapping
 * it in a UnitCommonListViewDelegate, which then drives the screen through callbacks set in Awake.
 * Awake must run before Initialize, Finish and BackMessage, because those only forward to the
 * delegate it creates. Unit cells come from OnCreateUnits, which filters the master unit list by
 * album flag, the exclude-unregistered sort setting and the current tab predicate, then sorts.
 * Sort type and comparer are read again from MenuManager on every use, so a change made in the
 * sort dialog applies to the next Sort call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using SortPlace = SortUtility.SortPlace;
using SortType = SortUtility.SortType;
using SortOrder = SortUtility.SortOrder;
using FilterTab = SortUtility.FilterTab;

public class EtcUnitAlbumViewController : UIViewController
{
	private const string TAG = "EtcUnitAlbumViewController";

	[SerializeField]
	private GameObject anchor;

	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;

	private UnitCommonListViewDelegate commonListViewDelegate;
	private CommonUnitCellController selectedItem;

	private FilterTab filterTab;

	public EtcUnitAlbumViewController()
	{
	}

	/// <summary>
	/// Album sort place used for every sort settings lookup and for the sort dialog in this class.
	/// </summary>
	private static readonly SortPlace SortPlace = SortUtility.SortPlace.Album;

	/// <summary>
	/// Read from MenuManager on each access rather than cached, so a new sort chosen in the dialog
	/// is picked up by the next Sort call.
	/// </summary>
	private SortType sortType
	{
		get
		{
			var sort = MenuManager.Instance.GetSort(SortPlace);
			return sort.SortType;
		}
	}

	private IComparer<UIScrollCellModel> Sorter
	{
		get
		{
			return MenuManager.Instance.GetAlbumSorter();
		}
	}

	#region override

	/// <summary>
	/// 端末のBackキー押下処理
	/// </summary>
	/// <param name="goToTop"> 前の画面に戻らずにタイトルに戻る場合に true を指定 </param>
	/// <returns>true : 前の画面に戻る、false :　戻らない </returns>
	public override bool BackMessage(bool goToTop = false)
	{
		// goToTop is ignored; the delegate alone decides whether the back key leaves the screen.
		return this.commonListViewDelegate.BackMessage();
	}

	/// <summary>
	/// Awakeの仮想関数
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		//  ユニット共通リストビューの作成
		GameObject commonListView = MenuFactory.Instance.CreateUnitCommonListView(this.anchor);
		// The list view prefab is expected to carry a UnitCommonListViewController; the delegate
		// and the cell-touch handler below both use this instance.
		UnitCommonListViewController ctrl = commonListView.GetComponent<UnitCommonListViewController>();

		//	ユニット共通リストビューをコントロールする
		this.commonListViewDelegate = UnitCommonListViewDelegate.Create(ctrl, sortType, SortPlace, Sorter, SortUtility.FilterTabSetAlbum);

		//  ユニット共通リストビューのコールバックを設定する
		this.commonListViewDelegate.beforeInitialize = this.BeforeInitialize;

		this.commonListViewDelegate.onCreateHeader = this.OnCreateHeader;                    // UIコンポーネントの作成を行う

		// Opens the detail view for the touched cell and hands it a callback that refreshes that
		// cell's model through OnModified(GameObject).
		this.commonListViewDelegate.onCellTouch = obj => ctrl.OpenUnitDetailView(obj, () => this.OnModified(obj));          // ユニットセルのタッチ時の処理

		this.commonListViewDelegate.onCreateUnits = this.OnCreateUnits;                      // ユニットの作成を行う
		this.commonListViewDelegate.onDestroyUnit = this.DestroyUnit;                        // ユニットの削除を行う
		this.commonListViewDelegate.onFinishShowAnimation = this.FinishShowAnimation; // ユニット共通リストビューを表示終了時の処理

		this.commonListViewDelegate.onFinishHideAnimation = () =>
		{
			this.FinishHideAnimation();
			if (this.selectedItem != null)
				this.selectedItem.Selected = false;
		}; // ユニット共通リストビューを非表示終了時の処理

		this.commonListViewDelegate.onSort = this.OnSort;                                    // ソートダイアログからの変更通知
		this.commonListViewDelegate.onModified = (UnitCellModel model) => this.OnModified(model);  // ユニット進化によるデータの再設定
		this.commonListViewDelegate.onRemoved = (UnitCellModel obj) =>
		{
			if (obj != null)
				obj.Remove();
		}; // ユニットセルの解除（スクロールビューからの削除）

		this.commonListViewDelegate.isAnimation = this.IsAnimation;                          // ユーザ操作禁止状態の確認
		this.commonListViewDelegate.onTabChanged = this.OnTabChanged;	// タブの変更
	}

	/// <summary>
	///  開始処理
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// ビューの表示の開始処理
	/// </summary>
	/// <param name="arg"> パラメータ </param>
	/// <param name="animated"> アニメーションフラグ </param>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// ユニット共通リストビューを表示する
		this.commonListViewDelegate.Initialize(animated);
	}

	/// <summary>
	/// ビューの非表示の開始処理
	/// </summary>
	/// <param name="animated"> アニメーションフラグ </param>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		this.commonListViewDelegate.Finish(animated);
	}

	#endregion

	#region private

	/// <summary>
	/// ビューの初期化前処理
	/// </summary>
	private void BeforeInitialize()
	{
		//	ソートをかける
		this.commonListViewDelegate.Sort(this.sortType, this.Sorter);

		// After sorting, each cell model gets OnModified so it refreshes from its current data.
		this.commonListViewDelegate.ForEach(this.OnModified);

	}

	private void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		headerView.SetTilte("mem_f_msz", false, null, null, null);
	}

	private void OnCreateUnits()
	{
		var sort = MenuManager.Instance.GetSort(SortPlace);
		var isExcludeUnregistered = sort.IsExcludeUnregistered;

		// The tab's integer value indexes unitListTabFilters; the default tab value 0 picks the
		// first entry, which keeps every unit.
		var tabFilter = unitListTabFilters[(int)this.filterTab];

		foreach (var masterUnit in MasterManager.Instance.UnitList)
		{
			if (!masterUnit.IsAlbum)
				continue;
			// When the sort settings exclude unregistered units, units for which
			// UnitUtility.IsUnitUnlocked is false are skipped.
			if (isExcludeUnregistered && !UnitUtility.IsUnitUnlocked(masterUnit))
				continue;
			if (!tabFilter(masterUnit))
				continue;

			var model = this.CreateUnit(masterUnit);
			this.commonListViewDelegate.AddList(model);
		}
		// Cells are added in master order, so one sort at the end orders the whole list.
		this.commonListViewDelegate.Sort(this.sortType, this.Sorter);
	}

	private void DestroyUnit(UnitCellModel obj)
	{
		if (obj != null)
			obj.Remove();
	}

	private UnitAlbumCellModel CreateUnit(UnitMasterModel model)
	{
		var cell = new UnitAlbumCellModel();
		cell.Setup(this.gameObject.transform, this.gameObject, "RecievedCellMessage", model);
		return cell;
	}

	private void OnSort()
	{
		if (this.commonListViewDelegate != null)
		{
			var sort = MenuManager.Instance.GetSort(SortPlace);
			// The exclude flag is saved before the dialog opens so the close callback can tell
			// whether it changed.
			var isExcludeUnregistered = sort.IsExcludeUnregistered;

			MenuManager.Instance.ShowSortDialog(SortPlace, () =>
			{
				// Reading the flag again from the same sort object detects a change made in the
				// dialog; only then is the list rebuilt, because including or excluding
				// unregistered units changes which cells exist, while a reorder only needs Sort.
				if (sort.IsExcludeUnregistered != isExcludeUnregistered)
				{
					this.commonListViewDelegate.Recreate(true);
				}

				this.commonListViewDelegate.Sort(this.sortType, this.Sorter);
				this.commonListViewDelegate.ForEach(this.OnModified);

			}, null);
		}
	}
	private void OnModified(UnitCellModel obj)
	{
		if (obj != null)
			obj.OnModified();
	}

	/// <summary>
	/// Resolves a cell GameObject to its UnitCellModel; a null object, a missing
	/// UIScrollCellController or a model of another type all end with no refresh, since the
	/// UnitCellModel overload skips null.
	/// </summary>
	private void OnModified(GameObject obj)
	{
		if (obj == null)
			return;

		var cell = obj.GetComponent<UIScrollCellController>();
		if (cell == null)
			return;

		var unitModel = cell.Model as UnitCellModel;
		this.OnModified(unitModel);
	}

	private void OnTabChanged(SortUtility.FilterTab tab)
	{
		// Stored before the rebuild, since OnCreateUnits reads filterTab to choose its predicate.
		this.filterTab = tab;

		this.commonListViewDelegate.Recreate(true);
	}

	private static bool UnitListTabFilterComposite(UnitMasterModel unitMaster)
	{
		// Combines the composition, attribute and two sub-attribute unit type flags into one mask
		// for IsMtype.
		return unitMaster.IsMtype(GameUtility.UnitType.Composition | GameUtility.UnitType.Attributes | GameUtility.UnitType.SubAttr1 | GameUtility.UnitType.SubAttr2);
	}

	private static bool UnitListTabFilterEvolution(UnitMasterModel unitMaster)
	{
		return unitMaster.IsMtype(GameUtility.UnitType.Evolution | GameUtility.UnitType.Awaken);
	}

	/// <summary>
	/// Indexed by the integer value of FilterTab, so the entry order must match that enum: keep
	/// all, composite types, evolution and awaken types, then an entry that rejects every unit.
	/// </summary>
	private static Predicate<UnitMasterModel>[] unitListTabFilters = new Predicate<UnitMasterModel>[]
	{
		model => true,
		UnitListTabFilterComposite,
		UnitListTabFilterEvolution,
		model => false,
	};
	#endregion

}
