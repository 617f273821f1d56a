/*
 * Builds and runs a scrolling market list. Setup first settles any incomplete store purchase, then
 * requests the package list for the age type. It then loads a sprite collection from cache or by
 * download, filters the items into scroll cells and slides them in. Tapping a cell confirms and
 * buys the item, shows a completion dialog, refreshes menu data when in the menu scene and reloads
 * the list. Each step is chained through dialog-hide callbacks, so it starts only after the
 * previous dialog has closed. The scroll view is locked while this work runs, and Dispose clears
 * the callbacks stored by SetUp.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using static GameUtility;

public class MarketListMenuController : MonoBehaviour, WWWManagerDelegate {
    private static readonly string TAG = "MarketListMenuController";

    /// <summary>
    /// Found in Awake among the children; every list operation goes through it, and it is locked
    /// while loading or purchasing so taps are ignored.
    /// </summary>
    private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	/// <summary>
	/// Created in SetUp and set to null in Dispose; the null check in BackMessage, OpenUnitDetail
	/// and RecievedCellMessage relies on this.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;

    /// <summary>
    /// Sent with every list request in RefreshList.
    /// </summary>
    private GameUtility.AgeType ageType;
    /// <summary>
    /// Set to false in SetUp and to true only when the list's show animation ends, so cell taps
    /// before then are ignored.
    /// </summary>
    private bool enable = false;

    /// <summary>
    /// Stored by SetUp; it runs after a successful purchase once the list has been reloaded with at
    /// least one item.
    /// </summary>
    private System.Action successCallback;
    /// <summary>
    /// Runs when the list ends up empty or a reload fails; Dispose nulls it, and every call uses
    /// ?.Invoke so a late async result does nothing.
    /// </summary>
    private System.Action errorCallback;
    /// <summary>
    /// Lets the owner report its own running animation; cell taps are ignored while it returns
    /// true.
    /// </summary>
    private System.Func<bool> animPlaying;

    public bool Enable {
        get { return this.enable; }
        set { this.enable = value; }
    }

    private AssetBundleHelper assetHelper;
    /// <summary>
    /// Created lazily on the first read, which only happens in SuccessAction on the menu-scene
    /// path.
    /// </summary>
    private AssetBundleHelper AssetHelper {
        get {
            if (this.assetHelper == null) {
                this.assetHelper = AssetBundleHelper.Create(gameObject);
            }
            return this.assetHelper;
        }
    }

    void Awake() {
        this.mScrollController = GetComponentInChildren<UIScrollViewController>();
        this.mSlideAnimController = GetComponent<UISlideAnimController>();
    }

    void Start() {
    }

    void Update() {
    }

    public void Top(bool page) {
        this.mScrollController.Top(page, true);
    }

    public void Bottom(bool page) {
        this.mScrollController.Bottom(page, true);
    }

    #region SetUp
    /// <summary>
    /// SetUp must run before any other list call, because it creates the detail view and stores the
    /// callbacks. setUpSuccess and setUpError report the initial load, while success and error are
    /// kept for later purchases. The list stays locked until loading succeeds; on either failure
    /// setUpError runs and the lock is left on.
    /// </summary>
    public void SetUp(
        AgeType _ageType, System.Action setUpSuccess, System.Action setUpError,
        System.Action success, System.Action error, System.Func<bool> _animPlaying) {
        this.unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
        this.ageType = _ageType;
        this.successCallback = success;
        this.errorCallback = error;
        this.animPlaying = _animPlaying;
        this.Enable = false;

        this.mScrollController.OnLock();

        // The incomplete-purchase check runs before the list request, so stones from a previously
        // interrupted purchase are granted before anything new can be bought.
        CheckIncompletePurchase(() => {
            this.RefreshList(() => {
                this.mScrollController.OffLock();
                setUpSuccess?.Invoke();

                // After a successful load with no cells, the user is told there are no items, and
                // the stored error callback runs when they confirm.
                if (this.mScrollController.CellArray.Count == 0) {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES, () => {
                        this.errorCallback?.Invoke();
                    }, true, true);
                }
            }, () => {
                setUpError?.Invoke();
            }, false);
        }, () => {
            setUpError?.Invoke();
        });
    }

    /// <summary>
    /// Tears the list down before the view closes. The callbacks are nulled first, so a request
    /// still in flight cannot call back into the closing view. The scroll view stays locked during
    /// the hide animation and is unlocked just before whenEnd runs.
    /// </summary>
    public void Dispose(System.Action whenEnd, bool animated) {
        this.successCallback = null;
        this.errorCallback = null;
        this.animPlaying = null;

        this.mScrollController.Stop();
        this.mScrollController.OnLock();

        if (this.unitDetailView != null) {
            this.unitDetailView.Close();
            this.unitDetailView = null;
        }

        this.mSlideAnimController.Hide(this.mScrollController.GetShowTopIndex(), animated, () => {
            this.mScrollController.OffLock();
            if (whenEnd != null) {
                whenEnd();
            }
        });
    }

    /// <summary>
    /// Returns true when no detail view exists; otherwise the detail view decides, such as by
    /// closing itself first.
    /// </summary>
    public bool BackMessage() { 
        if(this.unitDetailView == null){
            return true;
        }
        return this.unitDetailView.BackMessage();
    }

    private bool IsAnimation() {
        if (this.animPlaying == null) {
            return false;
        }
        return this.animPlaying();
    }

    /// <summary>
    /// Gets the sprite collection for a package asset version. A negative version completes with
    /// null and nothing is loaded. A cached version completes right away, or calls onFailed without
    /// any dialog if the cached data is null. Otherwise the version is downloaded behind a loading
    /// dialog. After that dialog hides, a null result shows an error dialog whose button calls
    /// onFailed; if onFailed is null, nothing is shown and neither callback runs.
    /// </summary>
    private void DownloadAssetBundle(int assetVersion, 
            System.Action<tk2dSpriteCollectionData> onCompleted, System.Action onFailed) {
        if (assetVersion < 0) {
            if (onCompleted != null) {
                onCompleted(null);
            }
            return;
        }

        // キャッシュからロード
        if (CommonFactory.Instance.CachedPackageAssetData(assetVersion)) {
            if (onCompleted != null) {
                var data = CommonFactory.Instance.GetPackageAssetData(assetVersion);
                if (data != null) {
                    if (onCompleted != null) {
                        onCompleted(data);
                    }
                }
                else {
                    if (onFailed != null) {
                        onFailed();
                    }
                }
            }
            return;
        }

        // ダウンロード
        DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
        CommonFactory.Instance.AssetBundlePackageDownload(assetVersion, this, (id, type) => {
            DialogManager.Instance.Hide(() => {
                var data = CommonFactory.Instance.GetPackageAssetData(assetVersion);
                if (data != null) {
                    if (onCompleted != null) {
                        onCompleted(data);
                    }
                }
                else {
                    if (onFailed != null) {
                        DialogManager.Instance.ShowSimpleDialog(
                            StringUtility.Dialogs.MarketDialog.AssetBundleError,
                            StringUtility.YES, onFailed, true, true);
                    }
                }
            });
        });
        // The download call must have queued at least one operation before StartOperations is
        // called with this object as the delegate.
        GameUtility.Assert(0 < WWWManager.Instance.Count, TAG, "WWWManager.Instance.Count == 0");
        WWWManager.Instance.StartOperations(this);
    }

    /// <summary>
    /// Fills the scroll view from the server result. Items are skipped when the product is invalid,
    /// when the user has reached the purchase limit, or when a time-limited item is outside its
    /// begin/end period at the server's current time. A null result or item list gives an empty
    /// list.
    /// </summary>
    private void CreateList(PackageGetListResultModel listResult, tk2dSpriteCollectionData spColData) {
        mScrollController.Initialize(true);

        PurchaseManager purchaseMan = PurchaseManager.Instance;
        if (listResult != null && listResult.items != null) {
            foreach (var item in listResult.items) {
                // 製品ID無効
                if (purchaseMan.IsValidProduct(item.productId) == false) {
                    continue;
                }
                // 購入上限ユーザーはリストに不要
                if (item.IsLimitOver) {
                    continue;
                }
                // 期間限定
                if (item.HasLimitTime == true &&
                    GameUtility.IsInPeriod(item.beginAt, item.endAt, WWWManager.Instance.Now) == false) {
                    continue;
                }

                GameObject itemObj = this.CreateMarketListItem();
                MarketListItemController itemCtrl = itemObj.GetComponent<MarketListItemController>();
                itemCtrl.Setup(item, spColData, this.OpenUnitDetail);
                UIScrollCellController cellCtrl = itemObj.GetComponent<UIScrollCellController>();
                AddList(cellCtrl);
            }
        }

        // The cells are handed to the slide animator and hidden at once without animation, so the
        // later Show call can slide them in from index 0.
        this.mSlideAnimController.SetCell(this.mScrollController.CellArray);
        this.mSlideAnimController.Hide(0, false, null);
    }

    private void AddList(UIScrollCellController cell) {
        // Each cell is parented to this object, and its targetObject points back here.
        cell.gameObject.transform.parent = this.gameObject.transform;
        cell.targetObject = this.gameObject;       
        mScrollController.AddCell(cell);
    }

    /// <summary>
    /// Shows a loading dialog while the store checks for unfinished purchases. If one exists,
    /// ResumeIncompletePurchase takes over and will hide the dialog itself. Otherwise the dialog is
    /// hidden before whenEnd runs. Both failure callbacks hide the dialog and then call whenFailed.
    /// </summary>
    private void CheckIncompletePurchase(System.Action whenEnd, System.Action whenFailed) {
        PurchaseManager purchaseMan = PurchaseManager.Instance;
        DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false, false, false);
        purchaseMan.CheckIncompletePurchase(() => {
            if (purchaseMan.HasIncompletePurchase) {
                ResumeIncompletePurchase(whenEnd, whenFailed);
            }
            else {
                DialogManager.Instance.Hide(() => {
                    if (whenEnd != null) { 
                        whenEnd();
                    }
                });
            }
        }, (errorCode) => {
            DialogManager.Instance.Hide(whenFailed);
        }, (errorMsg) => {
            DialogManager.Instance.Hide(whenFailed);
        });
    }

    /// <summary>
    /// Asks the server to settle pending purchases and shows one completion dialog per result, in
    /// order. The amount shown is the difference from the previous stone total. For example, if the
    /// user had 100, a first result of 150 shows 50 and a second result of 180 shows 30.
    /// </summary>
    private void ResumeIncompletePurchase(System.Action whenEnd, System.Action whenFailed) {
        PurchaseManager purchaseMan = PurchaseManager.Instance;
        // Read before any result is applied, so the first dialog's difference starts from the
        // pre-resume total.
        int current_mstone = UserManager.Instance.User.Mstone;
        // Declared first and assigned afterwards, so the lambda can call itself for retries.
        System.Action attempt = null;
        attempt = () => {
            DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false, false, false);
            purchaseMan.ResumeIncompletePurchase((List<PurchaseMstoneResultModel> list) => {
                DialogManager.Instance.Hide(() => {
                    // A null or empty result counts as nothing to resume and goes straight to
                    // whenEnd.
                    if ((list == null) || (list.Count == 0)) {
                        if (whenEnd != null) {
                            whenEnd();
                        }
                    }
                    else {
                        System.Action show_dialog = null;
                        show_dialog = () => {
                            PurchaseMstoneResultModel model = list[0];
                            PurchaseUtility.ShowCompletionDialog((model.mstone - current_mstone), model, () => {
                                // More than one entry left means another dialog follows; the shown
                                // entry is removed, so list[0] always refers to the next result.
                                if (0 < (list.Count - 1)) {
                                    current_mstone = model.mstone;
                                    list.RemoveAt(0);
                                    show_dialog();
                                }
                                else {
                                    if (whenEnd != null) {
                                        whenEnd();
                                    }
                                }
                            });
                        };
                        show_dialog();
                    }
                });
            }, (errorCode) => {
                DialogManager.Instance.Hide(() => {
                    // The server already handled it or rejected the state: the check is tried
                    // again while the store still reports an incomplete purchase; otherwise setup
                    // continues.
                    if ((errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone) ||
                        (errorCode == WWW_ERROR_CODE.PurchasePointInvalidState)) {
                        if (purchaseMan.HasIncompletePurchase) {
                            attempt();
                        }
                        else {
                            if (whenEnd != null) {
                                whenEnd();
                            }
                        }
                    }
                    else if (errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt) {
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
                            SceneManager.Instance.GoToTitle(null);
                        }, true, true);
                    }
                    else if (NetworkUtility.IsPointRewardError(errorCode)) {
                        DialogManager.Instance.ShowDialog(
                            StringUtility.ERROR_PURCHASE_INVALID_CHECK_CAPTION,
                            string.Format(StringUtility.ERROR_PURCHASE_INVALID_CHECK, (int)(errorCode)),
                            StringUtility.OK, () => {
                                if (whenEnd != null) {
                                    whenEnd();
                                }
                            }, true, 0);
                    }
                    else if (PurchaseUtility.ErrorCode.IsPurchaseLimitOver(errorCode)) {
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_PURCHASE_LIMIT_OVER, StringUtility.YES, () => {
                            SceneManager.Instance.GoToTitle(null);
                        }, true, true);
                    }
                    else {
                        // Any other error offers a retry; declining calls whenFailed.
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY,
                            errorCode, () => {
                                attempt();
                            }, () => {
                                if (whenFailed != null) {
                                    whenFailed();
                                }
                            }, true);
                    }
                });
            });
        };
        attempt();
    }

    /// <summary>
    /// Requests the market list, loads its assets, rebuilds the cells and shows them; whenEnd runs
    /// only after the show animation finishes and Enable has been set to true. A failed asset load
    /// calls whenFailed. A failed request offers a retry, and declining calls whenFailed.
    /// </summary>
    private void RefreshList(System.Action whenEnd, System.Action whenFailed, bool ignoreCache) {
        System.Action<bool> attempt = null;
        // The flag is false for the first request and true for each request started from the retry
        // dialog.
        attempt = (retry) => {
            MenuManager.Instance.RequestMarketGetList(ageType, (res) => {
                // 製品情報取得ここまで
                DialogManager.Instance.Hide(() => {
                    // If either controller is gone by the time the dialog hides, the chain stops
                    // here, and neither whenEnd nor whenFailed runs.
                    if ((this.mScrollController == null) || (this.mSlideAnimController == null)) {
                        return;
                    }
                    DownloadAssetBundle(res.aVer, (spColData) => {
						CreateList(res, spColData);
						// リストを表示させる
						this.mSlideAnimController.Show(0, true, () => {
							this.Enable = true;
							if (whenEnd != null) {
								whenEnd();
							}
						});
					}, whenFailed);
                });
            }, (errorCode) => {
                DialogManager.Instance.Hide(() => {
                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE,
                        StringUtility.COMMUNICATION_RETRY, errorCode, () => {
                            attempt(true);
                        }, whenFailed, true);
                });
            }, retry);
        };

        // Any open dialog is hidden before the first request is sent.
        DialogManager.Instance.Hide(() => {
            attempt(false);
        });
    }

    /// <summary>
    /// Handles a tap on a list cell. Taps are dropped while the list is disabled, while the owner
    /// is animating, or while the unit detail view is open. A device that cannot make purchases
    /// gets a dialog. Otherwise a confirm dialog offers buying the item or opening the item's URL
    /// in a web view.
    /// </summary>
    private void RecievedCellMessage(GameObject obj) {
        if (this.Enable == false) {
                return;
            }

            if (this.IsAnimation()) {
                return;
            }

            if (this.unitDetailView != null && this.unitDetailView.isOpen){
                return;
            }

        // リストにあるので、すでに検証済み
        MarketListItemController ctrl = obj.GetComponent<MarketListItemController>();

        PurchaseManager purchaseMan = PurchaseManager.Instance;
        if (purchaseMan.CanMakePurchases() == false) {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_CANT_MAKE_PURCHASE, StringUtility.YES, null, true, true);
            return;
        }

        DialogManager.Instance.ShowMarketConfirmDialog(ctrl.Model, () => {
            this.Purchase(ctrl.Model);
        }, () => {
            DialogManager.Instance.ShowWebView(ctrl.Model.url);
        }, false);
    }

    /// <summary>
    /// Buys one market item after first settling any incomplete purchase. A failed check only shows
    /// a failure dialog.
    /// </summary>
    private void Purchase(MarketItemModel model) {
        PurchaseManager purchaseMan = PurchaseManager.Instance;
        // Set only after the incomplete-purchase check, so stones granted by a resumed purchase
        // are not counted in this purchase's dialog.
        int current_mstone = 0;
        System.Action<bool> attempt = null;
        attempt = (isRetry) => {
            // 有効期限切れチェック
            if (model.HasExpired(WWWManager.Instance.Now)) {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_LIST_EXPIRED, StringUtility.YES, () => {
                    this.mScrollController.OnLock();
                    this.mSlideAnimController.Hide(0, true, () => {
                        RefreshList(() => {
                            if (this.mScrollController.CellArray.Count == 0) {
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES, () => {
                                    this.errorCallback?.Invoke();
                                }, true, true);
                            }
                            else {
                                this.mScrollController.OffLock();
                            }
                        }, () => {
                            this.errorCallback?.Invoke();
                        }, true);
                    });
                }, true, true);
                return;
            }

            DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_PROCESSING,
                false, false, false);
            // 購入
            purchaseMan.PurchasePackage(model.productId, model.id, (PurchaseMstoneResultModel res) => {
                Partytrack.sendPayment(model.name + "_a", 1, "JPY", model.price);
                //デイリー1000ボーナスのお知らせが必要かをサーバから貰った時点で加算しておく
                if (model.HasContinuousBonus == true) {
                    MenuManager.Instance.SetDailyPackageReceivedDays(model.id, 1);
                }

                DialogManager.Instance.Hide(() => {
                    // The stone difference is the new total minus the total read before buying.
                    // For example, 100 before and 160 in the result shows 60.
                    this.ShowPuchaseDoneDialog(res.mstone - current_mstone, res, () => {
                        //ここで毎日1000のお知らせ
                        MenuManager.Instance.ShowReceivedPremiumLoginBonus(res.dailyPackageReceived, () => {
                            // Runs only after the completion dialog and the bonus notice have
                            // closed; the list stays locked until the reload finishes.
                            this.mScrollController.OnLock();
                            this.mSlideAnimController.Hide(0, true, () => {
                                this.SuccessAction(res.HasBonus, res.IsPromoPointsMailReceived);
                            });
                        });
                    });
                });
            }, (errorCode) => {
                DialogManager.Instance.Hide(() => {
                    // These purchase-state errors, and a reached purchase limit, send the user
                    // back to the title screen.
                    if ((errorCode == WWW_ERROR_CODE.PurchaseAlreadyDone) ||
                        (errorCode == WWW_ERROR_CODE.PurchaseInvalidReceipt) ||
                        (errorCode == WWW_ERROR_CODE.PurchaseAlreadyExpiredItem)) {
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
                            SceneManager.Instance.GoToTitle(null);
                        }, true, true);
                    }
                    else if (PurchaseUtility.ErrorCode.IsPurchaseLimitOver(errorCode)) {
                        DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_PURCHASE_LIMIT_OVER, StringUtility.YES, () => {
                            SceneManager.Instance.GoToTitle(null);
                        }, true, true);
                    }
                    else {
                        // This retry dialog has no decline handler, so only a retry continues the
                        // purchase.
                        DialogManager.Instance.ShowRetryDialog(
                            StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY,
                            errorCode, () => {
                                attempt(true);
                            }, true);
                    }
                });
            }, (errorStr) => {
                DialogManager.Instance.Hide(() => {
                    string msg = string.Format(StringUtility.DIALOG_PURCHASE_ERROR_EXPLAIN, errorStr);
                    DialogManager.Instance.ShowSimpleDialog(msg, StringUtility.YES, null, true, true);
                });
            }, (errorStr) => {
                DialogManager.Instance.Hide(() => {
                    string msg = string.Format(StringUtility.DIALOG_PURCHASE_CANCELED, errorStr);
                    DialogManager.Instance.ShowSimpleDialog(msg, StringUtility.YES, null, true, true);
                });
            }, isRetry);
        };

        CheckIncompletePurchase(() => {
            current_mstone = UserManager.Instance.User.Mstone;
            attempt(false);
        }, () => {
            DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_FAILED, StringUtility.YES, null, true, true);
        });
    }

    /// <summary>
    /// The extra line about stones is added only when the difference is positive. If the result
    /// says a gacha mail was received, a second dialog is shown and whenEnd runs from its OK button
    /// instead.
    /// </summary>
    private void ShowPuchaseDoneDialog(int mstone, PurchaseMstoneResultModel resultModel, System.Action whenEnd) {
        StringBuilder sb = new StringBuilder();
        sb.Append(StringUtility.DIALOG_MARKET_DONE_EXPLAIN);
        if (0 < mstone) {
            sb.Append(StringUtility.DIALOG_MARKET_DONE_EXPLAIN_WITH_STONE);
        }

        DialogManager.Instance.ShowOkDialog(
            StringUtility.DIALOG_MARKET_DONE_TITLE, sb.ToString(), StringUtility.YES,
            () => {
                if (resultModel.GachaMailReceived) {
                    DialogManager.Instance.ShowOkDialog(
                        StringUtility.Dialogs.MarketDialog.GachaErrorTitle,
                        StringUtility.Dialogs.MarketDialog.GachaErrorExplain,
                        StringUtility.OK, whenEnd, true);
                }
                else if (whenEnd != null) {
                    whenEnd();
                }
            }, true);
    }

    /// <summary>
    /// Outside the menu scene, the cached RT data is cleared only when a bonus or point exchange
    /// came with the purchase, and then the list is reloaded. In the menu scene, RT data is
    /// checked, then the package gacha, and only then is the list reloaded.
    /// </summary>
    private void SuccessAction(bool bonus, bool hadPointExchange) {        
        // メニュー画面からでないプレゼント表示がないので、プレゼント一覧を再取得しない
        if (SceneManager.Instance.Scene != SceneName.Menu) {

            if (bonus || hadPointExchange) {
                MenuManager.Instance.ClearWWWRequestRTDataCache();
            }
            RefreshOnSuccessAction();
            return;
        }
        // ドロップダウンやタブはRTデータ再取得で更新されるが、Expandの期間限定は更新されないため差分チェック
        MenuManager.Instance.CheckRTDataNoMp(() => {
            GachaUtility.CheckPackageGacha(this.AssetHelper, false, this.RefreshOnSuccessAction);
        }, true, bonus || hadPointExchange, 0f);
    }

    /// <summary>
    /// Reloads the list after a purchase. An empty list shows the no-items dialog and leaves the
    /// scroll view locked before errorCallback runs. Otherwise the list is unlocked and
    /// successCallback runs. A failed reload only calls errorCallback.
    /// </summary>
    private void RefreshOnSuccessAction() {
        RefreshList(() => {
            if (this.mScrollController.CellArray.Count == 0) {
                DialogManager.Instance.ShowSimpleDialog(StringUtility.DIALOG_PURCHASE_NO_ITEMS, StringUtility.YES, () => {
                    this.errorCallback?.Invoke();
                }, true, true);
            }
            else {
                this.mScrollController.OffLock();
                this.successCallback?.Invoke();
            }
        }, () => {
            this.errorCallback?.Invoke();
        }, true);
    }

    /// <summary>
    /// Passed to each item in CreateList; it does nothing after Dispose, because the detail view is
    /// then null.
    /// </summary>
    public void OpenUnitDetail(UnitModel bonusUnit) {
        if (this.unitDetailView == null) {
            return;
        }
        this.unitDetailView.OpenWithoutOwendCount(bonusUnit, null, true);
    }

    #endregion

    #region implement WWWManagerDelegate
    /// <summary>
    /// The download results are read in the callback given to AssetBundlePackageDownload, so
    /// nothing is done here.
    /// </summary>
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {}
    #endregion

    #region Factory
    private GameObject itemPfb;

    /// <summary>
    /// The prefab is loaded from Resources on first use and cached; each call then makes a new
    /// instance of it.
    /// </summary>
    private GameObject CreateMarketListItem() {
        if (itemPfb == null) {
            itemPfb = Resources.Load("Prefabs/Menu/Parts/MarketListItem") as GameObject;
        }

        return GameObject.Instantiate(itemPfb) as GameObject;
    }
    #endregion
}
