/*
 * Lists every slate reward in the master data as scroll cells. The user may claim those that
 * GameUtility.SlateReceivable allows for the current Slate count and SlateReHis history. Header,
 * labels and asset helper are set up on the first Initialize only; cells are created and the list
 * is scrolled to a chosen row on every Initialize. A tap runs RecievedCellMessage, which checks
 * limits on the client, requests the reward, shows the reward dialog and any new-unit cut-in, then
 * marks the cell received. Scrolling is locked while either slide animation plays.
 */
using UnityEngine;

public class EtcSlateListViewController : UIViewController, IContentsHeaderView
{
	const string TAG = "EtcSlateListViewController";

	ContentsHeaderViewController headerView;
	public GameObject noticeLabelObj;
	UIShadowTextController noticeLabel;
	public GameObject textBoxTitleObj;
	UIShadowTextController textBoxTitle;
	public GameObject textBoxNumberObj;
	UIShadowTextController textBoxNumber;
	public GameObject unitGetCutInViewPrefab;
	UnitGetCutinViewController unitGetCutInView;
	UISlideAnimController mSlideAnimController;
	UIScrollViewController mScrollController;
	AlphaAnimationController alphaAnimation;
	UnitDetailViewDelegate unitDetailView;
	AssetBundleHelper assetHelper;
	/// <summary>
	/// Ensures Init, and with it header creation and AssetBundleHelper.Create, runs only on the
	/// first Initialize.
	/// </summary>
	bool isInitialized = false;

	public EtcSlateListViewController()
	{
	}
	
	protected override void Awake()
	{
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		mScrollController = GetComponentInChildren<UIScrollViewController>();

		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		textBoxTitle = textBoxTitleObj.GetComponent<UIShadowTextController>();
		textBoxNumber = textBoxNumberObj.GetComponent<UIShadowTextController>();

		alphaAnimation = GetComponent<AlphaAnimationController>();
		unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
	}

	private void Init()
	{
		CreateHeader ();

		noticeLabelObj.SetActive (false);

		textBoxTitle.Text = StringUtility.OWNED_SLATE_TITLE;
		textBoxNumber.Text = UnityUtility.NumString( UserManager.Instance.User.Slate );

		assetHelper = AssetBundleHelper.Create (gameObject);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		if (isInitialized == false) {
			Init ();
			isInitialized = true;
		}
		// CreateItems must run before Show, because it hands the cells to the slide controller and
		// returns the row index the slide-in starts from.
		var cue = CreateItems();
		headerView.Show(true);
		// Scrolling stays locked until showedCallback runs at the end of the slide-in.
		mScrollController.OnLock();
		alphaAnimation.StartAppear(null);
		mSlideAnimController.Show(
			cue,
			true,
			showedCallback
		);
	}
	
	void showedCallback()
	{
		MenuManager.Instance.RenewalReceivableSlateRewardCount();
		MenuManager.Instance.CheckSlateListTutorial(null);
		mScrollController.OffLock();
		FinishShowAnimation();
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		if( headerView != null)
		{
			headerView.Hide (animated);
		}
		alphaAnimation.StartDisappear(null);
		// Any unit detail opened from a cell is closed before the list slides out.
		unitDetailView.Close();
		mScrollController.OnLock();
		// The slide-out starts from the row now at the top of the visible area, so it begins where
		// the user left the list; hidedCallBack unlocks scrolling.
		mSlideAnimController.Hide(
			mScrollController.GetShowTopIndex(),
			animated, 
			hidedCallBack
		);
	}

	void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	void CreateHeader()
	{
		var header = MenuFactory.Instance.CreateHeaderView();
		header.transform.parent = gameObject.transform;
		header.transform.localPosition = Vector3.zero;
		headerView = header.GetComponent<ContentsHeaderViewController>();
		headerView.Build(
			this,
			ContentsHeaderViewController.ChangeType.None,
			ContentsHeaderViewController.ChangeType.None
		);
		headerView.SetTilte("mes_f_skk");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	private int CreateItems()
	{
		int topIndex = 0;
		int slateNum = UserManager.Instance.User.Slate;
		int[] reHis = UserManager.Instance.User.SlateReHis;
		mScrollController.Initialize(true);
		// -1 means no match yet; each index is set only on its first match and then kept.
		int firstIndex = -1;
		int firstAlreadyReceivedIndex = -1;
		for (int i = 0; i < MasterManager.Instance.SlateRewardList.Count; ++i)
		{
			var item = MasterManager.Instance.SlateRewardList[i];
			var newObj = MenuFactory.Instance.CreateSlateListItem();
			var itemCtrl = newObj.GetComponent<SlateListItemController>();
			itemCtrl.Setup(item,slateNum,reHis,OpenUnitDetail);
			newObj.transform.parent = gameObject.transform;
			// 選択不可にするステート
			var cell = newObj.GetComponent<UIScrollCellController>();
			cell.targetObject = gameObject;
			// Cells that SlateReceivable rejects are disabled, whether already received or not yet
			// claimable.
			cell.Disabled = !GameUtility.SlateReceivable(item,slateNum,reHis);
			mScrollController.AddCell(cell);

			if (firstIndex < 0 && GameUtility.SlateReceivable(item, slateNum, reHis))
			{
				firstIndex = i;
			}

			// Records the first row that is neither receivable nor reported received by
			// HasSlateBeenReceived.
			if (firstAlreadyReceivedIndex < 0
				&& !GameUtility.SlateReceivable(item, slateNum, reHis) && !GameUtility.HasSlateBeenReceived(item, reHis))
			{
				firstAlreadyReceivedIndex = i;
			}
		}

		// Example: rows 0 and 1 received, row 2 receivable, rows 3 and 4 neither. The list jumps
		// to row 2. Had no row been receivable, it would jump to row 3. If every row was received,
		// the list stays put and topIndex stays 0.
		if( firstIndex >= 0 )
		{
			mScrollController.GoToIndex(firstIndex, false);
			topIndex = firstIndex;
		}
		// すでに受け取ったスレート以外がない場合、最後のlockスレートを見る
		else if (firstAlreadyReceivedIndex >= 0)
		{
			mScrollController.GoToIndex(firstAlreadyReceivedIndex, false);
			topIndex = firstAlreadyReceivedIndex;
		}
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// The cells are hidden instantly from the visible top row, so Initialize can slide them in
		// from the index this method returns.
		mSlideAnimController.Hide( 
			mScrollController.GetShowTopIndex(), 
			false,
			null
		);
		// An empty SlateRewardList yields no cells, and the empty notice is shown instead.
		if( mScrollController.CellArray.Count == 0)
		{
			noticeLabelObj.SetActive(true);
			noticeLabel.Text = StringUtility.SLATE_LIST_EMPTY;
		}
		return topIndex;
	}

	void RecievedCellMessage(GameObject obj)
	{
		// Taps are ignored while the view or a slide is animating or while the unit detail is
		// open.
		if( IsAnimation() )
		{
			return;
		}
		if( unitDetailView.isOpen )
		{
			return;
		}
		if( mSlideAnimController.Playing )
		{
			return;
		}
		var ctrl = obj.GetComponent<SlateListItemController>();
		// The checks below run on the client before any request; each refusal shows a dialog and
		// returns without contacting the server.
		var model = ctrl.slateRewardMasterModel;
	
		// モンスターゲット時とMaxチェック
		if (GameUtility.IsLoginBonusTypeUnit(model.reType))
		{
			int nowMonNum = UserManager.Instance.User.UnitCount;
			// 1つ減らすのは許容スペースに経験値倉庫が入っているため
			int monBoxSizeMax = UserManager.Instance.User.MonMax - 1;

			// MonMax minus one is the limit. Example: MonMax 100 gives 99, so with UnitCount 100
			// the claim is refused and the dialog reports an excess of 1. With UnitCount 99 it
			// proceeds.
			if (monBoxSizeMax < nowMonNum)
			{
				DialogManager.Instance.ShowUnitBoxLimitDialog((nowMonNum - monBoxSizeMax), UnitBoxLimitType.Slate);
				return;
			}
		}
		else if (model.reType == 901)
		{
			// For reType 901 the claim is refused when UserManager reports the box cannot be
			// expanded.
			if (UserManager.Instance.IsMonBoxExpandable == false)
			{
				//モンスターBox上限に達しました。
				DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_MONSTER_BOX_LIMIT, StringUtility.YES);
				return;
			}
		}
		else if (model.reType == 900)
		{
			// Example: with STA_DRUG_NUM_MAX 10, StaDrug 8 and reCnt 3, the sum 11 exceeds the
			// limit and the claim is refused; a sum of exactly 10 passes.
			if (GameUtility.STA_DRUG_NUM_MAX < UserManager.Instance.User.StaDrug + model.reCnt)
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
				return;
			}
		}
		else if (model.reType == 902)
		{
			// Same test as above, applied to ApDrug against AP_DRUG_NUM_MAX.
			if (GameUtility.AP_DRUG_NUM_MAX < UserManager.Instance.User.ApDrug + model.reCnt)
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.YES);
				return;
			}
		}
		var reid = model.id;
		// attempt is declared before it is assigned so the retry dialog inside it can call it
		// again; the retry flag is passed on to the request.
		System.Action<bool> attempt = null;
		attempt = (retry) => //リトライ処理は再帰にすること
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

			MenuManager.Instance.RequestReceiveSlateReward(reid,
			(res) =>
			{
				// On success the receivable count is refreshed, then the reward dialog is shown,
				// then any new-unit cut-in; only after that is the cell marked received by
				// ctrl.Receive.
				MenuManager.Instance.RenewalReceivableSlateRewardCount();
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowLoginBonusRewardDialog(
						model.reType,
						model.reCnt,
						StringUtility.SLATE_REWARD_ACHIEVED_TITLE,
						StringUtility.SLATE_REWARD_ACHIEVED_EXPLAIN,
						StringUtility.YES,
						() => {
							ShowNewUnit(res.unit, () => { 
								ctrl.Receive();
								MenuManager.Instance.CheckBattleTicketTutorial(null);
							});
						}, true);
				});
			},
			(errorCode) =>
			{
				DialogManager.Instance.Hide(() => {
						// When the server says the reward was already received, the cell is still
						// marked received, so it matches the server.
						if (errorCode == WWW_ERROR_CODE.SlateRewardAlreadyReceived) {
							WWWManager.Instance.Clear ();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.SLATE_ALREADY_RECEIVED, StringUtility.YES,
								() => {
									ctrl.Receive();
								});
						}
						else if (errorCode == WWW_ERROR_CODE.SlateLackError) {
							// A lack-of-slate error clears WWWManager state and only informs the
							// user; the cell is left unchanged.
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_LACK_OF_SLATE, StringUtility.YES);
						}
						else if (errorCode == WWW_ERROR_CODE.StaminaDrugLimitOver || errorCode == WWW_ERROR_CODE.ApDrugLimitOver) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_DRUG_LIMIT, StringUtility.OK);
						}
						else {
							// Any error not handled above offers a retry, which reruns attempt
							// with retry set to true.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY,
								errorCode,
								() => {
									attempt(true);
								}
							);
						}
				});
			}, retry);
		};
			
		// Unit rewards need a yes/no confirmation before the request; other rewards are requested
		// at once.
		if (GameUtility.IsLoginBonusTypeUnit(model.reType))
		{
			DialogManager.Instance.ShowYesNoDialog(StringUtility.SLATE_NAME, StringUtility.SLATE_RECEIVE_CONFIRM_EXPLAIN, StringUtility.YES, StringUtility.NO,
			() => {
				attempt (false);
			});
		}
		else
		{
			attempt(false);
		}
	}
	
	public void ChangeMessage(int index)
	{
	}

	public void TopMessage(bool page)
	{
		if( IsAnimation() )
		{
			return;
		}
		if( unitDetailView.isOpen )
		{
			return;
		}
		mScrollController.Top(page, true);
	}
	
	public void BottomMessage(bool page)
	{
		if( IsAnimation() )
		{
			return;
		}
		if( unitDetailView.isOpen )
		{
			return;
		}
		mScrollController.Bottom(page, true);
	}

	public override bool BackMessage(bool goToTop = false)
	{
		// Back input is handed entirely to the unit detail view, and its result is returned.
		return unitDetailView.BackMessage();
	}

	private void OpenUnitDetail(int mid)
	{
		UnitMasterModel master = MasterManager.Instance.GetUnit(mid);
		unitDetailView.OpenMaster(master, 1, null);
	}

	private GameObject CreateNewUnitInfo()
	{
		var newObj = Instantiate(unitGetCutInViewPrefab) as GameObject;
		// The cut-in controller is kept in a field so ShowNewUnit can call SetUp on it right after
		// creation.
		unitGetCutInView = newObj.GetComponent<UnitGetCutinViewController>();
		return newObj;
	}

	private void ShowNewUnit(AddUnitModel unit, System.Action whenEnd)
	{
		// Only a newly obtained unit gets the cut-in overlay; otherwise whenEnd runs at once, if
		// it is given.
		if (unit != null && unit.IsNew)
		{
			OverlayManager.Instance.ShowOverlay((start) => {
				// The unit's asset bundle is loaded first; the cut-in object is created and handed
				// to start only inside the load callback.
				assetHelper.LoadUnitAssetBundle(unit.mid, (mid) => {
					GameUtility.Assert(mid == unit.mid, TAG, "incorrect");
					GameObject obj = CreateNewUnitInfo();
					unitGetCutInView.SetUp(unit.muid);
					start.Invoke(obj);
				});
			},
			whenEnd);
		}
		else
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
		}
	}
}
