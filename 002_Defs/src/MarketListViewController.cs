/*
 * Screen that hosts the market list inside navigation. Awake creates the list menu from a prefab
 * as a child. Initialize builds the header, fades in and starts the menu's setup with the AgeType
 * set beforehand. A successful load saves the package update time and ends the show animation,
 * while a failed load or a later empty list pops this view. Finish hides the header, fades out and
 * ends the hide animation only after the menu has been disposed.
 */
using UnityEngine;

using static GameUtility;

public class MarketListViewController : UIViewController, IContentsHeaderView {
    private const string TAG = "MarketListViewController";

    [SerializeField]
    private GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

    [SerializeField]
    private GameObject listViewObj;
    private SimpleListViewController listView;

    [SerializeField]
    private GameObject alphaAnimationObj;
    private AlphaAnimationController alphaAnimation;

    [SerializeField]
    private GameObject marketListMenuPrefab;
    private MarketListMenuController marketListMenu;

    private GameUtility.AgeType ageType;

    public GameUtility.AgeType AgeType {
        set { this.ageType = value; }
    }

    protected override void Awake() {
        base.Awake();

        // The menu is created only once, placed at this view's origin, and kept for the life of
        // the view.
        if (this.marketListMenu == null) {
            GameObject menuObj = GameObject.Instantiate(this.marketListMenuPrefab) as GameObject;
            menuObj.transform.parent = this.gameObject.transform;
            menuObj.transform.localPosition = Vector3.zero;
            this.marketListMenu = menuObj.GetComponent<MarketListMenuController>();
        }

        this.listView = this.listViewObj.GetComponent<SimpleListViewController>();

        this.alphaAnimation = this.alphaAnimationObj.GetComponent<AlphaAnimationController>();
    }

    /// <summary>
    /// The setup-success callback saves the update time before ending the show animation. Setup
    /// failure ends the animation and then pops one level. No success callback is given for later
    /// purchases, and the error callback also pops.
    /// </summary>
    public void SetUp(GameUtility.AgeType ageType) {
        // サーバからのlistを要求
        this.marketListMenu.SetUp(ageType, () => {
            // ボタン用の期間限定リスト更新日を保管する。
            SaveLastPackageUpdateForButton();
            this.FinishShowAnimation();
        }, () => {
            this.FinishShowAnimation();
            this.navigation.PopViewController(true, 1);
        }, null, () => {
            this.navigation.PopViewController(true, 1);
        }, this.IsAnimation);
    }

    protected override void Start() {
        base.Start();
    }

    #region Header
    private void CreateHeader() {
        GameObject headerObj = GameObject.Instantiate(this.headerPrefab) as GameObject;
        headerObj.transform.parent = this.gameObject.transform;
        headerObj.transform.localPosition = Vector3.zero;
        this.headerView = headerObj.GetComponent<ContentsHeaderViewController>();
        this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
        this.headerView.SetTilte("msp_f_phb", true);
    }
    #endregion

    #region View Message

    /// <summary>
    /// The header must exist before Show is called on it, and SetUp runs last, so ageType has to be
    /// set before this view is initialized.
    /// </summary>
    protected override void Initialize(int arg, bool animated) {
        base.Initialize(arg, animated);

        this.listView.SetupSimple();
        CreateHeader();
        this.headerView.Show(animated);
        this.alphaAnimation.StartAppear(null);
        this.SetUp(this.ageType);
    }

    protected override void Finish(bool animated) {
        base.Finish(animated);
        if (this.headerView != null) {
            this.headerView.Hide(animated);
        }
        this.alphaAnimation.StartDisappear(null);
        // FinishHideAnimation waits until the menu's slide-out has completed.
        this.marketListMenu.Dispose(() => {
            this.FinishHideAnimation();
        }, animated);
    }

    private void SaveLastPackageUpdateForButton() {
        // The last package update time is taken relative to the server's current time and saved
        // for the button type.
        System.DateTime lastUpdate = MasterManager.Instance.GetLastPackageUpdate(WWWManager.Instance.Now);
        MenuManager.Instance.SetLastPackageUpdateAt(MenuManager.LastPackageUpdateType.ForButton, lastUpdate);
    }

    /// <summary>
    /// goToTop is ignored; the menu decides, and it returns true when no detail view is open.
    /// </summary>
    public override bool BackMessage(bool goToTop = false) {
        return this.marketListMenu.BackMessage();
    }

    public void ChangeMessage(int index) {
    }

    public void TopMessage(bool page) {
        if (this.IsAnimation()) {
            return;
        }

        if (this.marketListMenu != null) {
            this.marketListMenu.Top(page);
        }
    }

    public void BottomMessage(bool page) {
        // Unlike TopMessage, this also does nothing while the view's own show animation is
        // running.
        if (this.IsAnimation() || this.isShowAnimation) {
            return;
        }

        if (this.marketListMenu != null) {
            this.marketListMenu.Bottom(page);
        }
    }

    #endregion
}
