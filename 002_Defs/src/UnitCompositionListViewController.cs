/*
 * Shows the player's units in a shared common list view and, on a touch, opens the composition
 * screen for the chosen unit. Awake builds the list view under the anchor and hands every list
 * event back to this class through callbacks on a UnitCommonListViewDelegate. Cells come from the
 * user's unit list, filtered by the current tab and ordered by the sort settings MenuManager holds
 * for the default sort place. A touch stores the unit's Uid in MenuManager before the composition
 * view is pushed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// ユニット合成一覧.
/// </summary>
public class UnitCompositionListViewController : UIViewController
{
	/** tag. */
	private const string TAG = "UnitCompositionListViewController";

	/** ソートプレイス. */
	private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;
	
	/** アンカー. */
	public GameObject anchor = null;
	
	/** ユニット合成プレハブ. */
	public GameObject UnitCompositionPrefab = null;
	
	/** オーナー数タイトルテキスト */
	[SerializeField]
	private UIShadowTextController ownedCountTitle = null;

	/** オーナー数テキスト */
	[SerializeField]
	private UIShadowTextController ownedCountLabel = null;
	
	/* フェードアニメーション. */
	private AlphaAnimationController alphaAnimation = null;

	/* UnitCommonListViewDelagate. */
	private UnitCommonListViewDelegate commonListViewDelegate = null;
	
	/* CommonUnitCellController. */
	private CommonUnitCellController selectedItem = null;

	/* フィルタリングのタブ. */
	private SortUtility.FilterTab filterTab = SortUtility.FilterTab.All;

	/// <summary>
	/// ソートタイプを返す.
	/// </summary>
	private SortUtility.SortType sortType
	{
		// Read from MenuManager on every access, so choices made in the sort dialog take effect
		// the next time the list sorts.
		get
		{
			SortModel sort = MenuManager.Instance.GetSort(sortPlace);
			return sort.SortType;
		}
	}

	/// <summary>
	/// ソータを返す.
	/// </summary>
	private IComparer<UIScrollCellModel> Sorter
	{
		// Also fetched on every access, so it always matches the current sort settings.
		get { return MenuManager.Instance.GetUnitCellModelSorter(sortPlace); }
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		GameObject unitCommonListObj = MenuFactory.Instance.CreateUnitCommonListView(anchor);
		UnitCommonListViewController unitCommonListCtrl = unitCommonListObj.GetComponent<UnitCommonListViewController>();
		// The delegate takes the sort type and sorter as they stand now, plus the normal filter
		// tab set.
		commonListViewDelegate = UnitCommonListViewDelegate.Create(unitCommonListCtrl, sortType, sortPlace, Sorter, SortUtility.FilterTabSetNormal);

		// Every callback is assigned here in Awake, so all of them are in place before Initialize
		// passes control to the delegate.
		commonListViewDelegate.beforeInitialize = BeforeInitialize;
		commonListViewDelegate.onCreateHeader = OnCreateHeader;
		commonListViewDelegate.onCellTouch = OnCellTouch;
		commonListViewDelegate.onCreateUnits = OnCreateUnits;
		commonListViewDelegate.onDestroyUnit = DestroyCell;
		commonListViewDelegate.onFinishShowAnimation = FinishShowAnimation;
		// Besides the shared hide handling, the last touched cell loses its Selected flag so it
		// does not come back highlighted.
		commonListViewDelegate.onFinishHideAnimation = ()=>
		{
			FinishHideAnimation();
			if ( selectedItem != null )
			{
				selectedItem.Selected = false;
			}
		};
		commonListViewDelegate.onSort = OnSort;
		// The changed cell is refreshed first; the whole list is re-sorted only when the sort
		// settings say edits can change the order.
		commonListViewDelegate.onModified = delegate(UnitCellModel obj)
		{
			OnModified(obj);
			SortModel sort = MenuManager.Instance.GetSort(sortPlace);

			if ( sort.NeedsReSortOnModify() )
			{
				commonListViewDelegate.ReSort();
			}
		};
		// A null model is never truncatable.
		commonListViewDelegate.canTruncate = delegate(UnitCellModel obj)
		{
			if ( obj != null )
			{
				return obj.CanTruncate();
			}
			return(false);
		};
		commonListViewDelegate.onRemoved = delegate(UnitCellModel obj)
		{
			if ( obj != null )
			{
				obj.Remove();
			}
		};
		commonListViewDelegate.isAnimation = IsAnimation;
		commonListViewDelegate.onTabChanged = OnTabChanged;
		
		// Start, Initialize and Finish all use this component, so it must sit on the same
		// GameObject.
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}

	/// <summary>
	/// 初期化前処理.
	/// </summary>
	private void BeforeInitialize()
	{
		CompositeResultModel compositeResult = MenuManager.Instance.CompositeResult;
		// A stored composition result makes the delegate truncate first, which goes through
		// canTruncate and onRemoved, before sorting and refreshing every cell.
		if(compositeResult != null)
		{
			commonListViewDelegate.Truncate();
		}
		commonListViewDelegate.Sort(sortType, Sorter);
		commonListViewDelegate.ForEach(OnModified);
	}

	/// <summary>
	/// 開始.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// The view starts transparent; Initialize fades it in over 0.2.
		alphaAnimation.SetAlpha(0f);
	}

	/// <summary>
	/// ヘッダー生成時の処理.
	/// </summary>
	/// <param name="headerView">ヘッダ用コントローラ</param>
	private void OnCreateHeader(ContentsHeaderViewController headerView)
	{
		headerView.SetTilte("mmk_f_mkk");
	}
	
	/// <summary>
	/// ユニット生成が行われた時の処理.
	/// </summary>
	private void OnCreateUnits()
	{
		List<UnitModel> units = UserManager.Instance.Units;
		// A null unit list leaves the list empty and skips the sort.
		if (units == null)
		{
			return;
		}
		// A null filter lets every unit through.
		Predicate<UnitModel> tabFilter = SortUtility.GetUnitListTabFilter(filterTab);
		for (int i = 0; i < units.Count; ++i)
		{
			UnitModel model = units[i];
			if (tabFilter != null && !tabFilter(model))
			{
				continue;
			}
			
			UnitCompositionListCellModel cellmodel = CreateCell(model);
			if (cellmodel != null)
			{
				commonListViewDelegate.AddList(cellmodel);
			}
		}
		// Sorted once, after all cells have been added.
		commonListViewDelegate.Sort(sortType, Sorter);
	}
	
	/// <summary>
	/// セルを生成する.
	/// </summary>
	/// <param name="model">ユニットモデル.</param>
	/// <returns>セル.</returns>
	private UnitCompositionListCellModel CreateCell(UnitModel model)
	{
		UnitCompositionListCellModel cellModel = new UnitCompositionListCellModel();
		cellModel.Setup(model, sortPlace);
		return(cellModel);
	}
	
	/// <summary>
	/// セルを破棄する.
	/// </summary>
	/// <param name="obj">モデル</param>
	private void DestroyCell(UnitCellModel obj)
	{
		if (obj != null)
		{
			obj.Remove();
		}
	}
	
	/// <summary>
	/// Initialize the specified arg and animated.
	/// </summary>
	/// <param name='arg'>
	/// Argument.
	/// </param>
	/// <param name='animated'>
	/// If set to <c>true</c> animated.
	/// </param>
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		UserManager userManager = UserManager.Instance;
		ownedCountTitle.Text = StringUtility.ALL_NUM;
		// Shows the owned unit count over the maximum, for example "12/100".
		ownedCountLabel.Text = string.Format("{0}/{1}", userManager.User.UnitCount, userManager.GetMonMax());
		alphaAnimation.StartAppear(0.2f, null);
		commonListViewDelegate.Initialize(animated);
	}

	/// <summary>
	/// ビューを終了する.
	/// </summary>
	/// <param name="animated">アニメーションするかどうか.</param>
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		alphaAnimation.StartDisappear(null);
		commonListViewDelegate.Finish(animated);
	}

	/// <summary>
	/// 合成ビューを生成する
	/// </summary>
	private void CreateConpositionView()
	{
		GameObject obj = Instantiate(UnitCompositionPrefab) as GameObject;
		UnitCompositionViewController compositionView = obj.GetComponent<UnitCompositionViewController>();
		obj.SetActive(false);
		// Pushed at a zero offset with animation.
		navigation.PushViewController(compositionView, Vector3.zero, true);
	}
	
	/// <summary>
	/// セルタッチ時の処理.
	/// </summary>
	/// <param name='obj'>セルのオブジェクト.</param>
	private void OnCellTouch(GameObject obj)
	{
		// Kept in a field so that both the blink callback and the hide-finish callback can clear
		// its selection.
		selectedItem = obj.GetComponent<CommonUnitCellController>();
		if(selectedItem != null)
		{
			//クリックアニメーション
			selectedItem.Blink(
				0.2f,
				()=>
				{
					selectedItem.Selected = false;
				}
			);

			// The Uid is stored before the composition view is created.
			MenuManager.Instance.compositionSelectedUserUnitId = selectedItem.unitModel.Uid;
			CreateConpositionView();
			SoundManager.Instance.PlayOK();

		}
		else
		{
			Debug.LogError("UnitCommonListViewController not found");
		}
	}
	
	/// <summary>
	/// ソートを行う処理.
	/// </summary>
	private void OnSort()
	{
		if (commonListViewDelegate != null)
		{
			// When the dialog confirms, the list is re-sorted with the newly read settings and
			// each cell is refreshed; the second callback is null.
			MenuManager.Instance.ShowSortDialog(
				sortPlace,
				()=>
				{
					commonListViewDelegate.Sort(sortType, Sorter);
					commonListViewDelegate.ForEach(OnModified);
				},
				null
			);
		}
	}
	
	/// <summary>
	/// モデル変更時の処理.
	/// </summary>
	/// <param name='obj'>
	/// 対象オブジェクト.
	/// </param>
	private void OnModified(UnitCellModel obj)
	{
		if (obj == null)
			return;
		obj.OnModified();
	}
	
	/// <summary>
	/// フィルタリングのタブが切り替わった時の処理.
	/// </summary>
	/// <param name="tab">フィルタリングのタブ.</param>
	void OnTabChanged(SortUtility.FilterTab tab)
	{
		// The tab must be stored before Recreate, because OnCreateUnits reads it while building
		// the cells.
		filterTab = tab;
		commonListViewDelegate.Recreate(true);
	}

	/// <summary>
	/// 前へ戻る処理を行うための関数です.
	/// </summary>
	/// <param name="goToTop">
	/// ViewStackをすべて破棄し、トップのViewに戻るかどうか.
	/// </param>
	/// <returns>
	/// 処理出来なかった場合はnull、出来た場合はtrue を返します.
	/// </returns>
	public override bool BackMessage(bool goToTop = false)
	{
		// Back handling is left entirely to the delegate; goToTop is not passed on.
		return commonListViewDelegate.BackMessage();
	}
}
