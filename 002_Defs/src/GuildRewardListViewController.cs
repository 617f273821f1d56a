/*
 * Shows a scrollable list of guild reward tiers fetched from the server, with a notice when there
 * are none. The header is not created here: SetUp must hand in an existing
 * ContentsHeaderViewController before Initialize, which configures and shows it. An animated
 * Initialize requests the rewards, builds one row per reward and slides the rows in, while a
 * non-animated one only replays the slide on rows already built. Finish stops and locks scrolling,
 * closes the unit detail view and hides the slides, then unlocks in hidedCallBack.
 */
using System;
using UnityEngine;


//-----------------------------------------
//
// ޥѲ VC
//
//-----------------------------------------
public class GuildRewardListViewController : UIViewController, IContentsHeaderView
{
	// Log Tag
	private const string TAG = "GuildRewardListViewController";

	// Header VC
	private ContentsHeaderViewController headerView;

	// UN
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	private AlphaAnimationController alphaAnimation;
	// Scroll VC
	private UIScrollViewController mScrollController;
	// Slide VC
	private UISlideAnimController mSlideAnimController;
	// å
	private UnitDetailViewDelegate unitDetailView;

	private void OnDestroy()
	{
	}

	//-----------------------------------------
	// UIViewController
	//-----------------------------------------

	protected override void Awake()
	{
		base.Awake();

		// Component 
		mScrollController = this.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = this.GetComponent<UISlideAnimController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = this.GetComponent<AlphaAnimationController>();
		// The unit detail view lives under this transform; row taps open it through
		// OpenUnitDetail, and while it is open the page-scroll and back messages defer to it.
		unitDetailView = new UnitDetailViewDelegate(this.gameObject.transform);
	}

	// убݤüѺ
	public void SetUp(ContentsHeaderViewController hView)
	{
		// Must be called before Initialize, because CreateHeader dereferences headerView without a
		// null check.
		headerView = hView;
	}

	protected override void Start()
	{
		base.Start();

		// Starts with the notice hidden and the view fully transparent, and StartAppear in
		// Initialize fades it in.
		noticeLabelObj.SetActive(false);
		alphaAnimation.SetAlpha(0.0f);
	}

	protected override void Initialize (int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// إå
		CreateHeader();

		// Scrolling stays locked until the slide-in finishes: RefreshList unlocks after whenEnd,
		// and the non-animated branch unlocks inside its Show callback.
		mScrollController.OnLock();
		if (animated)
		{
			this.RefreshList(() =>
			{
				FinishShowAnimation();
			}, () => 
			{
				// This is RefreshList's whenFailed: the empty notice is shown and the show is
				// still reported finished.
				noticeLabelObj.SetActive(true);
				noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
				FinishShowAnimation();
			});
		}
		else
		{
			// 㥭Ƥό¹Ի
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => 
			{
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		}

		// ȡ(ȯɽϤ)
		this.headerView.Show(animated);

		// ե륹 --- ƽ---
		alphaAnimation.StartAppear(null);
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// ٤ߤ---Ƥΰư򹹿
		mScrollController.Stop();
		// Stopping and locking freezes the list before the hide; hidedCallBack later unlocks it
		// and reports the hide finished.
		mScrollController.OnLock();
		if (this.headerView != null)
		{
			this.headerView.Hide(animated, null);
		}

		// ե륹 --- ƽ(ɽ)---
		alphaAnimation.StartDisappear(null);

		// åڥ
		unitDetailView.Close();

		// 㥭Ƥό¹Ի(乹¸)
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack);
	}

	//-----------------------------------------
	// إå
	//-----------------------------------------

	private void CreateHeader()
	{
		// Reuses the header handed to SetUp, registers this view with it, then sets the title and
		// camera offset.
		this.headerView.SetUp(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		this.UpdateHeaderTitle();

		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}
	private void CreateList(BattleRewardResultModel result)
	{
		// 󥹥󥹼
		MenuFactory factory = MenuFactory.Instance;
		
		// Scroll Controller
		mScrollController.Initialize(true);
		
		// Rewardʬ
		for (int i = 0; i < result.rewards.Length; i++)
		{
			// HEADERޤ̵Ͽ

			// Reward Row
			BattleRewardData reward = result.rewards[i];
			GameObject row = factory.CreateRewardListItem();
			RewardListItemController ctrl = row.GetComponent<RewardListItemController>();

			// The row title depends on the level bounds, and maxLv 0 is checked first. minLv 5
			// with maxLv 0 uses the two-value format with an empty second value, minLv 3 with
			// maxLv 3 uses the single-value format, and minLv 1 with maxLv 10 fills the two-value
			// format with both numbers. A tier with both bounds at 0 takes the first branch.
			if(reward.maxLv == 0)
			{
				ctrl.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK2, UnityUtility.NumString(reward.minLv), string.Empty) , reward, mScrollController.ListCamera, OpenUnitDetail);
			}
			else if(reward.minLv == reward.maxLv)
			{
				ctrl.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK, UnityUtility.NumString(reward.minLv)), reward, mScrollController.ListCamera, OpenUnitDetail);
			}
			else
			{
				ctrl.Setup(string.Format(StringUtility.REWARD_CONDITION_TITLE_RANK2, UnityUtility.NumString(reward.minLv), UnityUtility.NumString(reward.maxLv)), reward, mScrollController.ListCamera, OpenUnitDetail);
			}

			// Cell
			UIScrollCellController scrollCtrl = row.GetComponent<UIScrollCellController>();
			AddList(scrollCtrl);
		}

		// 㥭Ƥό¹Ի
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// Cells are hidden at once so that the Show in RefreshList animates them in from index 0.
		mSlideAnimController.Hide(0, false, null);

        // This also covers a successful response with an empty rewards array, not just the
        // GuildRewardNotFound path.
        if (mScrollController.CellArray.Count == 0)
        {
            noticeLabelObj.SetActive(true);
            noticeLabel.Text = StringUtility.REWARD_LIST_EMPTY;
        }
	}
	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = this.gameObject.transform;
		cell.targetObject = this.gameObject;
		mScrollController.AddCell(cell);
	}

	private void showedCallback()
	{
		mScrollController.OffLock();
		FinishShowAnimation();
	}
	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	//-----------------------------------------
	// µ
	//-----------------------------------------

	// Ļ
	public void RecievedCellMessage(GameObject obj)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}
	}
	// Ĺ
	public void RecievedCellLongMessage(GameObject obj)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}
	}

	// 򸽺ߤλɽ˥ܥܥå˸ƤФ
	public void ChangeMessage(int index)
	{
	}
	public void TopMessage(bool page)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}

		// ڥ⡼ιʤ
		if(unitDetailView.isOpen)
		{
			// While the unit detail view is open, page-scroll requests are ignored.
			return;
		}

		// 褤
		mScrollController.Top(page, true);
	}
	public void BottomMessage(bool page)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}

		// ڥ⡼ιʤ
		if(unitDetailView.isOpen)
		{
			return;
		}
	
		mScrollController.Bottom(page, true);
	}

	public override bool BackMessage(bool goToTop = false)
	{
		// Back handling is handed entirely to the unit detail view, and this returns whatever it
		// reports.
		return unitDetailView.BackMessage();
	}

	//-----------------------------------------
	// ХǡŹ
	//-----------------------------------------

	private void RefreshList(Action whenEnd, Action whenFailed)
	{

		// Clears any earlier empty notice before the new request.
		noticeLabelObj.SetActive(false);

		Action<bool> attempt = null;
		attempt = (retry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

			MenuManager.Instance.RequestGuildGetReward(
				(BattleRewardResultModel res) => 
				{
					DialogManager.Instance.Hide(()=>
					{
						CreateList(res);
						// whenEnd runs before the scroll is unlocked.
						mSlideAnimController.Show(0, true, () =>
						{
							if (whenEnd != null)
							{
								whenEnd();
							}
							mScrollController.OffLock();
						});
					});
				},
				(WWW_ERROR_CODE errorCode) => 
				{
					DialogManager.Instance.Hide(() =>
					{
						// GuildRewardNotFound
						// ޥۤˤʤݤ
						if (errorCode == WWW_ERROR_CODE.GuildRewardNotFound)
						{
							// GuildRewardNotFound is treated as an empty reward list rather than
							// an error: no retry is offered, and whenFailed shows the notice.
							WWWManager.Instance.Clear();
							if (whenFailed != null)
							{
								whenFailed();
							}
						}
						else
						{
							// Other codes offer a retry with retry set to true, and whenFailed is
							// handed to the retry dialog as its second callback.
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
							{
								attempt(true);
							}, whenFailed);
						}
					});
				},
				retry);
		};
		attempt(false);
	}

	// ڥ⡼
	private void OpenUnitDetail(UnitModel model)
	{
		unitDetailView.OpenWithMaxLv(model, null);
	}

	private void UpdateHeaderTitle()
	{
		// The title sprite differs depending on UserManager.Instance.IsBattlePeriod().
		if (UserManager.Instance.IsBattlePeriod())
		{
			headerView.SetTilte("mbh_f_hol");
		}
		else
		{
			headerView.SetTilte("mbh_f_hol2");
		}
	}
}
