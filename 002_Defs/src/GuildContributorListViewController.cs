/*
 * Shows up to four contribution entries fetched by GuildManager.RequestGvmGetCont, for either the
 * guild scope or the user's own scope as held in contType. Initialize requests the data when
 * animated; CreateList turns the result into cells and the slide controller animates them in.
 * Header button 0 switches the scope and refetches. The other button toggles userInfoBp between
 * points and achievements without a request. A not-found error shows a notice label instead of a
 * retry dialog. unitDetailView blocks the scope switch and the scroll messages while it is open,
 * and it handles the back button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuildContributorListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "GuildContributorListViewController";
	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	public GameObject noteLabelObj;
	private UIShadowTextController noteLabel;
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	private AlphaAnimationController alphaAnimation;
	private UIScrollViewController mScrollController;
	private UISlideAnimController mSlideAnimController;
	/// <summary>
	/// A non-null value means the header is already built, so CreateHeader, which runs on every
	/// Initialize, does its work only once.
	/// </summary>
	private GameObject headerObject;
	/// <summary>
	/// A detail view parented to this object. It is closed in Finish and consulted for input
	/// blocking and back handling.
	/// </summary>
	private UnitDetailViewDelegate unitDetailView;
	/// <summary>
	/// The scope of the list on screen. CreateHeader sets it to Guild. After that it changes only
	/// on a successful fetch or in the not-found handler of ChangeMessage.
	/// </summary>
	private GameUtility.GvmContType contType;
	/// <summary>
	/// The initial true is overwritten with false in CreateHeader before the first list is built.
	/// </summary>
	private bool userInfoBp = true;
	
	protected override void Awake()
	{
		base.Awake();
		mScrollController = base.GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = base.GetComponent<UISlideAnimController>();
		noteLabel = noteLabelObj.GetComponent<UIShadowTextController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = base.GetComponent<AlphaAnimationController>();
		unitDetailView = new UnitDetailViewDelegate(base.gameObject.transform);
	}
	
	protected override void Start()
	{
		base.Start();
		noticeLabelObj.SetActive(false);
		// Starts fully transparent; StartAppear in Initialize fades the view in.
		alphaAnimation.SetAlpha(0f);
	}
	
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		CreateHeader();
		mScrollController.OnLock();
		// An animated entry fetches the data and builds the list. A non-animated entry only slides
		// the existing cells back in from the current top index, with no request.
		if (animated)
		{
			RefreshList(contType, delegate(GvmContModel res)
			{
				CreateList(res);
				ShowAhievements();
				mSlideAnimController.Show(0, true, delegate
				{
					mScrollController.OffLock();
					FinishShowAnimation();
				});
			}, delegate(GameUtility.GvmContType newContType)
			{
				// If the first fetch finds nothing, the notice label is shown and the show
				// animation still completes.
				noticeLabelObj.SetActive(true);
				noticeLabel.Text = StringUtility.GUILD_CONTRIBUTION_NOT_FOUND;
				FinishShowAnimation();
			});
		}
		else
		{
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, delegate
			{
				mScrollController.OffLock();
				FinishShowAnimation();
			});
		}
		headerView.Show(animated, null);
		alphaAnimation.StartAppear(null);
	}
	
	protected override void Finish(bool animated)
	{
		base.Finish(animated);
		mScrollController.Stop();
		mScrollController.OnLock();
		if (headerView != null)
		{
			headerView.Hide(animated, null);
		}
		alphaAnimation.StartDisappear(null);
		unitDetailView.Close();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, new Action(hidedCallBack));
	}
	
	private void CreateHeader()
	{
		if (headerObject != null)
		{
			return;
		}
		headerObject = UnityEngine.Object.Instantiate(headerPrefab);
		headerObject.transform.parent = base.gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.None);
		UpdateHeaderTitle();
		contType = GameUtility.GvmContType.Guild;
		userInfoBp = false;
		SetButton(contType);
		SetButton(userInfoBp);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}
	
	private void CreateList(GvmContModel result)
	{
		MenuFactory factory = MenuFactory.Instance;
		noteLabelObj.SetActive(true);
		DateTime beginAt = result.BeginAt;
		DateTime endAt = result.EndAt;
		// The format receives month, day, hour and minute of the start time as arguments 0 to 3,
		// and the same fields of the end time as arguments 4 to 7.
		noteLabel.Text = string.Format(StringUtility.GUILD_CONTRIBUTION_TERM_FORMAT, new object[]
		{
			beginAt.Month,
			beginAt.Day,
			beginAt.Hour,
			beginAt.Minute,
			endAt.Month,
			endAt.Day,
			endAt.Hour,
			endAt.Minute
		});
		// Each of the four result entries adds a cell only when it is non-null. The list therefore
		// holds 0 to 4 cells, in the order max damage, total damage, challenge, helpful.
		mScrollController.Initialize(true);
		GvmMaxDamageUserModel mDamageUser = result.mDamageUser;
		if (mDamageUser != null)
		{
			GameObject maxDamageCell = factory.CreateGuildContributorListItem();
			GuildContributorListItemController maxDamageItem = maxDamageCell.GetComponent<GuildContributorListItemController>();
			maxDamageItem.SetupMaxDamage(mDamageUser);
			// The No1 flag is set for every scope except Self.
			maxDamageItem.No1 = (contType != GameUtility.GvmContType.Self);
			AddList(maxDamageCell);
		}
		GvmTotalDamageUserModel tDamageUser = result.tDamageUser;
		if (tDamageUser != null)
		{
			GameObject totalDamageCell = factory.CreateGuildContributorListItem();
			GuildContributorListItemController totalDamageItem = totalDamageCell.GetComponent<GuildContributorListItemController>();
			totalDamageItem.SetupTotalDamage(tDamageUser);
			totalDamageItem.No1 = (contType != GameUtility.GvmContType.Self);
			AddList(totalDamageCell);
		}
		GvmChallengeUserModel mChallengeUser = result.mChallengeUser;
		if (mChallengeUser != null)
		{
			GameObject challengeCell = factory.CreateGuildContributorListItem();
			GuildContributorListItemController challengeItem = challengeCell.GetComponent<GuildContributorListItemController>();
			challengeItem.SetupChallenge(mChallengeUser);
			challengeItem.No1 = (contType != GameUtility.GvmContType.Self);
			AddList(challengeCell);
		}
		GvmHelpfulUserModel mUsedUser = result.mUsedUser;
		if (mUsedUser != null)
		{
			GameObject helpfulCell = factory.CreateGuildContributorListItem();
			GuildContributorListItemController helpfulItem = helpfulCell.GetComponent<GuildContributorListItemController>();
			helpfulItem.SetupHelpful(mUsedUser);
			helpfulItem.No1 = (contType != GameUtility.GvmContType.Self);
			AddList(helpfulCell);
		}
		UpdateInfos();
		// The cells are registered with the slide controller and hidden at once, so a following
		// Show(0, ...) slides them in from the top.
		mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellList);
		mSlideAnimController.Hide(0, false, null);
	}
	
	private void AddList(GameObject cell)
	{
		// The cell is registered together with this view's object.
		mScrollController.AddCell(cell, base.gameObject);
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
	
	public void RecievedCellMessage(GameObject obj)
	{
		if (IsAnimation())
		{
			return;
		}
	}
	
	public void RecievedCellLongMessage(GameObject obj)
	{
		if (IsAnimation())
		{
			return;
		}
	}
	
	public void ChangeMessage(int index)
	{
		if (IsAnimation())
		{
			return;
		}
		if (unitDetailView.isOpen)
		{
			return;
		}
		SoundManager.Instance.PlayOK();
		if (index == 0)
		{
			// Flips the scope: Self becomes Guild, and any other value becomes Self. For example,
			// Guild becomes Self.
			GameUtility.GvmContType _contType = ((contType != GameUtility.GvmContType.Self) ? GameUtility.GvmContType.Self : GameUtility.GvmContType.Guild);
			RefreshList(_contType, delegate(GvmContModel res)
			{
				// RefreshList's success handler has already assigned the new scope to contType, so
				// the button shows the new scope.
				SetButton(contType);
				mScrollController.OnLock();
				mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate
				{
					CreateList(res);
					mSlideAnimController.Show(0, true, delegate
					{
						mScrollController.OffLock();
						FinishShowAnimation();
					});
				});
			}, delegate(GameUtility.GvmContType newContType)
			{
				mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, delegate
				{
					// On not-found, the requested scope is adopted anyway. Then the notice is
					// shown, the scroll controller is emptied, and the slide controller gets the
					// empty list.
					if (contType != newContType)
					{
						contType = newContType;
						SetButton(newContType);
					}
					noticeLabelObj.SetActive(true);
					noticeLabel.Text = StringUtility.GUILD_CONTRIBUTION_NOT_FOUND;
					mScrollController.Initialize(true);
					mSlideAnimController.SetCell<List<GameObject>>(mScrollController.CellList);
				});
			});
		}
		else
		{
			// Any index other than 0 toggles points or achievements on the existing cells without
			// a request.
			userInfoBp = !userInfoBp;
			SetButton(userInfoBp);
			UpdateInfos();
		}
	}
	
	private void UpdateInfos()
	{
		if (userInfoBp)
		{
			ShowPoints();
		}
		else
		{
			ShowAhievements();
		}
	}
	
	private void ShowPoints()
	{
		List<GameObject> cellList = mScrollController.CellList;
		int i = 0;
		int count = cellList.Count;
		while (i < count)
		{
			GameObject cell = cellList[i];
			GuildContributorListItemController item = cell.GetComponent<GuildContributorListItemController>();
			item.ShowPoints();
			i++;
		}
	}
	
	private void ShowAhievements()
	{
		List<GameObject> cellList = mScrollController.CellList;
		int i = 0;
		int count = cellList.Count;
		while (i < count)
		{
			GameObject cell = cellList[i];
			GuildContributorListItemController item = cell.GetComponent<GuildContributorListItemController>();
			item.ShowAchievements();
			i++;
		}
	}
	
	public void TopMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
		if (unitDetailView.isOpen)
		{
			return;
		}
		mScrollController.Top(page, true);
	}
	
	public void BottomMessage(bool page)
	{
		if (IsAnimation())
		{
			return;
		}
		if (unitDetailView.isOpen)
		{
			return;
		}
		mScrollController.Bottom(page, true);
	}
	
	public override bool BackMessage(bool goToTop = false)
	{
		// Back presses go to the unit detail view, and its result is returned unchanged.
		return unitDetailView.BackMessage();
	}
	
	private void RefreshList(GameUtility.GvmContType _contType, Action<GvmContModel> whenEnd, Action<GameUtility.GvmContType> whenFailed)
	{
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
			GuildManager.Instance.RequestGvmGetCont(_contType, delegate(GvmContModel res)
			{
				// contType is updated only when the request succeeds, before the loading dialog
				// hides.
				contType = _contType;
				DialogManager.Instance.Hide(delegate
				{
					noticeLabelObj.SetActive(false);
					if (whenEnd != null)
					{
						whenEnd(res);
					}
				});
			}, delegate(WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(delegate
				{
					// Both not-found codes clear WWWManager and report the requested scope. Other
					// errors offer a retry; cancelling reports the current contType, which is
					// still the old scope, so ChangeMessage's handler leaves it unchanged.
					if (errorCode == WWW_ERROR_CODE.GvmGuildContributionNotFound || errorCode == WWW_ERROR_CODE.GvmUserContributionNotFound)
					{
						WWWManager.Instance.Clear();
						if (whenFailed != null)
						{
							whenFailed(_contType);
						}
					}
					else
					{
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
						{
							attempt(true);
						}, delegate
						{
							whenFailed(contType);
						}, true);
					}
				});
			}, retry);
		};
		attempt(false);
	}
	
	private void SetButton(GameUtility.GvmContType _type)
	{
		string[] spriteNames = new string[]
		{
			"mbr_b_jibun",
			"mbr_b_guild"
		};
		// The enum's numeric value indexes this two-entry array, so it must be 0 or 1.
		headerView.SetChangeButtonSprite(spriteNames[(int)_type]);
	}
	
	private void SetButton(bool onBp)
	{
		string spriteName = (!onBp) ? "mbg_b_kakutoku" : "mbg_b_syogo";
		// This sets the second header button, not the scope button.
		headerView.SetChange2ButtonSprite(spriteName);
	}
	
	private void OpenUnitDetail(int mid, int slv)
	{
		// Looks up the unit's master data by mid and opens the detail view at level slv.
		UnitMasterModel unit = MasterManager.Instance.GetUnit(mid);
		unitDetailView.OpenMaster(unit, slv, null, true, false);
	}
	
	private void UpdateHeaderTitle()
	{
		headerView.SetTilte("mbg_f_gko", false, null, null, null);
	}
}
