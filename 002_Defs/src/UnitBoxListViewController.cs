/*
 * Shows the player's owned units as a scrollable box list, built on a common list view that
 * MenuFactory creates and UnitCommonListViewDelegate drives through callbacks wired in Awake.
 * OnCreateUnits adds a cell for each unit that passes the current tab filter, counts them in
 * unitCount, and then appends empty cells for free capacity. Every sort and resort in this class
 * covers only the range 0 to unitCount, which keeps the empty cells after the units. Sort type and
 * sorter are read from MenuManager on each access, so a choice made in the sort dialog reaches the
 * next sort.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitBoxListViewController : UIViewController
{
    private const string TAG = "UnitBoxListViewController";
    /// <summary>
    /// All sort lookups and cell setups use this one place key.
    /// </summary>
    private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;

    [SerializeField]
    private GameObject anchor;
    [SerializeField]
    private UIShadowTextController ownedCountLabel;
    [SerializeField]
    private UIShadowTextController ownedCountTitle;

    #region Private Property
    
    // ソート種別
    private SortUtility.SortType sortType
    {
        // Read from MenuManager on every access, so it reflects the latest choice from the sort
        // dialog.
        get
        {
            SortModel model = MenuManager.Instance.GetSort(sortPlace);
            return model.SortType;
        }
    }

    // ソータ
    private IComparer<UIScrollCellModel> Sorter
    {
        get
        {
            return MenuManager.Instance.GetUnitCellModelSorter(sortPlace);
        }
    }

    #endregion

    // アニメーション
    private AlphaAnimationController alphaAnimation;

    // コモンリスト生成に使用するデリゲートクラス
    private UnitCommonListViewDelegate commonListViewDelegate;

    // 選択されたユニット
    private CommonUnitCellController selectedItem;

    // ソートタブ
    private SortUtility.FilterTab filterTab = SortUtility.FilterTab.All;

    // ユニット（1ページ目）
    private int unitCount = 0;

    #region ライフサイクル

    protected override void Awake()
    {
        base.Awake();

        GameObject prefab = MenuFactory.Instance.CreateUnitCommonListView(anchor);
        UnitCommonListViewController ctrl = prefab.GetComponent<UnitCommonListViewController>();

        // Sort type and sorter are read once here for creation, and later sorts read them again
        // through the properties.
        commonListViewDelegate = UnitCommonListViewDelegate.Create(ctrl, sortType, sortPlace, Sorter, SortUtility.FilterTabSetNormal);
      
        commonListViewDelegate.beforeInitialize   = BeforeInitialize;
        commonListViewDelegate.onCreateHeader     = OnCreateHeader;
        // Touching a cell opens its detail view. When that view returns, the cell is refreshed
        // and, if the current sort model asks for it, the unit range is resorted.
        commonListViewDelegate.onCellTouch        = (GameObject obj) => ctrl.OpenUnitDetailView(obj, () => { OnModified(obj); 
        
            SortModel arg = MenuManager.Instance.GetSort(sortPlace);
            if (arg.NeedsReSortOnModify())
            {
                commonListViewDelegate.ReSortRange(0, unitCount);
            }

        });
        commonListViewDelegate.onCreateUnits       = OnCreateUnits;
        commonListViewDelegate.onDestroyUnit       = DestroyUnit;
        commonListViewDelegate.onFinishShowAnimation   = FinishShowAnimation;
        commonListViewDelegate.onFinishHideAnimation   = () => { FinishHideAnimation(); if (selectedItem != null) { selectedItem.Selected = false; } };
        commonListViewDelegate.onSort              = OnSort;
        commonListViewDelegate.onModified          = (UnitCellModel model) => { OnModified(model);

            SortModel arg = MenuManager.Instance.GetSort(sortPlace);
            if (arg.NeedsReSortOnModify())
            {
                commonListViewDelegate.ReSortRange(0, unitCount);
            }
        };
        commonListViewDelegate.isAnimation         = IsAnimation;
        commonListViewDelegate.onTabChanged        = OnTabChanged;
        // The same null-checked removal as DestroyUnit.
        commonListViewDelegate.onRemoved           = (UnitCellModel obj) => { if (obj != null) { obj.Remove(); } };

        alphaAnimation = GetComponent<AlphaAnimationController>();
    }

    // 事前に描画に必要な情報をソートしておく
    private void BeforeInitialize()
    {
        // Sorting only the first unitCount entries keeps the appended empty cells at the end, and
        // each cell is then refreshed.
        commonListViewDelegate.SortRange(0, unitCount, sortType, Sorter);
        commonListViewDelegate.ForEach((UnitCellModel obj) => { OnModified(obj); });
    }

    protected override void Start()
    {
        base.Start();

        ownedCountTitle.Text = StringUtility.ALL_NUM;
        // Starts fully transparent, and Initialize fades it in over 0.2 seconds.
        alphaAnimation.SetAlpha(0f);
    }

    #endregion

    #region リストビューの生成処理

    /// <summary>
    /// ヘッダー生成時のイベント処理
    /// </summary>
    /// <param name="headerView">ヘッダービュー</param>
    private void OnCreateHeader(ContentsHeaderViewController headerView)
    {
        headerView.SetTilte("mmb_f_mbx");
    }

    /// <summary>
    /// ユニット生成イベント
    /// </summary>
    private void OnCreateUnits()
    {
        // count comes from UnitCount, so the Units list must hold at least that many entries.
        int count = UserManager.Instance.UnitCount;
        Predicate<UnitModel> predicate = SortUtility.GetUnitListTabFilter(filterTab);
        List<UnitModel> units = UserManager.Instance.Units;

        // Reset because this runs on each rebuild, including after a tab change.
        unitCount = 0;
        for (int j = 0; j < count; ++j)
        {
            var unit = units[j];
            // A null predicate means the tab applies no filter, so every unit is added.
            if (predicate != null && predicate(unit) == false)
            {
                continue;
            }

            UnitBoxCellModel model = CreateUnit(unit);
            if (model != null)
            {
                commonListViewDelegate.AddList(model);
                ++unitCount;
            }
        }

        // Empty cells show the free box capacity, for example capacity 100 with 90 owned gives
        // 10 empty cells whatever the filter; when the count is negative, no cells are added.
        for (int j = 0, count2 = UserManager.Instance.GetMonMax() - count; j < count2; ++j)
        {
            UnitEmptyCellModel isEmpty = CreateEmpty();
            commonListViewDelegate.AddList(isEmpty);
        }
    }

    /// <summary>
    /// ユニットの削除処理
    /// </summary>
    private void DestroyUnit(UnitCellModel obj)
    {
        if (obj != null)
        {
            obj.Remove();
        }
    }

    /// <summary>
    /// ユニット生成イベント
    /// </summary>
    private UnitBoxCellModel CreateUnit(UnitModel model)
    {
        UnitBoxCellModel rt = new UnitBoxCellModel();
        rt.Setup(model, sortPlace);

        return rt;
    }

    /// <summary>
    /// ユニット生成イベント (空きの開放)
    /// </summary>
    private UnitEmptyCellModel CreateEmpty()
    {
        return new UnitEmptyCellModel();
    }

    #endregion

    #region 画面表示タイミング系処理

    /// <summary>
    /// 表示イベント
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        commonListViewDelegate.Initialize(animated);
        alphaAnimation.StartAppear(0.2f, null);

        UserManager manager = UserManager.Instance;

        // Shows owned units over capacity, so 90 owned out of 100 gives "90/100".
        ownedCountLabel.Text = string.Format("{0}/{1}", manager.User.UnitCount, UserManager.Instance.GetMonMax());
    }

    /// <summary>
    /// 非表示イベント
    /// </summary>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        commonListViewDelegate.Finish(animated);
        alphaAnimation.StartDisappear(null);
    }

    #endregion

    #region ソートイベント処理系

    /// <summary>
    /// ソートイベント処理
    /// </summary>
    private void OnSort()
    {
        // Returns without showing the dialog when there is no delegate.
        if (commonListViewDelegate == null)
        {
            return;
        }

        // ソートダイアログを表示
        MenuManager.Instance.ShowSortDialog
        (sortPlace, () =>
        {
            // ソート種別が変更された場合は再ソートする
            commonListViewDelegate.SortRange(0, unitCount, sortType, Sorter);
            // Runs after the dialog closes. The resort picks up the new type and sorter through
            // the properties.
            commonListViewDelegate.ForEach((UnitCellModel obj) => { OnModified(obj); });
        }); 
    }

    /// <summary>
    /// 変更検出イベント
    /// </summary>
    private void OnModified(UnitCellModel obj)
    {
        if (obj != null)
        {
            obj.OnModified();
        }
    }

    /// <summary>
    /// 変更検出イベント
    /// </summary>
    private void OnModified(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
        if (cell == null)
        {
            return;
        }

        // The as cast gives null for models that are not UnitCellModel, and the overload above
        // ignores null.
        OnModified(cell.Model as UnitCellModel);
    }

    #endregion

    #region その他リスナ

    /// <summary>
    /// タブ変更時のリスナー
    /// </summary>
    private void OnTabChanged(SortUtility.FilterTab tab)
    {
        filterTab = tab;
        // The list is rebuilt for the new filter, then the unit range is resorted using unitCount
        // as it stands after the rebuild.
        commonListViewDelegate.Recreate(false);
        commonListViewDelegate.ReSortRange(0, unitCount);
    }

    /// <summary>
    /// 戻るボタンイベント
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        // Back handling is left to the delegate, and goToTop is not used.
        return commonListViewDelegate.BackMessage();
    }
    #endregion
}
