/*
 * Lists guild member candidates from a server search in pages of at most 25; each row is a user
 * info panel that opens a recruit dialog when tapped. RefreshList fetches the whole result,
 * FillMembers shuffles it into membersPool, and RefreshMember moves the next page into members,
 * which CreateList sorts and turns into scroll cells. The header's first change button shows the
 * next page, fetching again only once the pool is empty, and the second toggles every panel
 * between points and achievements. When the search ends in whenFailed, the view leaves through
 * navigation.PopViewController.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//-----------------------------------------
//
// ѲľVC
//
//-----------------------------------------
public class GuildSearchMemberResultListViewController : UIViewController, IContentsHeaderView
{
	// Log Tag
	private const string TAG = "GuildSearchMemberResultListViewController";

	/// <summary>
	/// Page size for RefreshMember: a pool of 60 yields pages of 25, 25 and 10, and the next
	/// request after that fetches from the server again.
	/// </summary>
	private const int MEMBER_LIMIT_PER_VIEW = 25;

	// Header Prefab
	public GameObject headerPrefab;
	// Header VC
	private ContentsHeaderViewController headerView;

	// UN
	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;
	// Scroll VC
	private UIScrollViewController mScrollController;
	// Slide VC
	private UISlideAnimController mSlideAnimController;

	// ܥ륢˥᡼VC
	private AlphaAnimationController alphaAnimation;

	// Ƥ饹
	private List<GuildSimpleMemberListModel> members = new List<GuildSimpleMemberListModel>();
	/// <summary>
	/// Holds the shuffled search results not yet shown; members holds the current page taken from
	/// its front.
	/// </summary>
	private List<GuildSimpleMemberListModel> membersPool = new List<GuildSimpleMemberListModel>();

	// true: Info  false: Achievements
	private bool userInfoBp = true;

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
	}

	protected override void Start()
	{
		// إå
		CreateHeader();

		// ܥ륢˥᡼
		alphaAnimation.SetAlpha(0.0f);

		// β
		noticeLabelObj.SetActive(false);

		base.Start();
	}

	private void CreateHeader()
	{
		// إåPrefabȾ
		GameObject obj = GameObject.Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		// VC
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this, ContentsHeaderViewController.ChangeType.Static, ContentsHeaderViewController.ChangeType.Static);
		headerView.SetTilte("mbg_f_bir");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);

		headerView.SetChangeButtonSprite("mbg_b_koushin");
		// userInfoBp is forced to false here, overriding its true initializer, so panels start in
		// achievements mode and the second button sprite matches.
		userInfoBp = false;
		SetButton(userInfoBp);
	}

	private void CreateList()
	{
		MenuFactory factory = MenuFactory.Instance;

		mScrollController.Initialize(true);

		// ʤ򸫤䤹¤
		members.Sort((GuildSimpleMemberListModel x, GuildSimpleMemberListModel y) => 
		{
			// Sorts by accessedAt in descending order: with x at 100 and y at 200 the result is
			// 100, which places x after y, so the larger accessedAt comes first.
			return (int)(y.accessedAt - x.accessedAt);
		});

		// إ饳
		foreach(GuildSimpleMemberListModel model in members)
		{
			// Reward Row
			GameObject row = factory.CreateUserInfoPanel(true);
			// Each row receives its model through Setup, and the tap handler later reads it back
			// as SimpleModel.
			UserInfoPanelController ctrl = row.GetComponent<UserInfoPanelController>();
			ctrl.Setup(model);

			// 򥻥Ȥƥ
			UIScrollCellController cell = row.GetComponent<UIScrollCellController>();
			AddList(cell);
		}

		mSlideAnimController.SetCell(mScrollController.CellArray);

        // An empty page shows the notice. This happens when the pool has run out, or after every
        // member on the page has been invited.
        if (mScrollController.CellArray.Count == 0)
        {
            noticeLabelObj.SetActive(true);
            noticeLabel.Text = StringUtility.GUILD_INVITE_LIST_EMPTY;
        }

		// New panels get the current points or achievements mode applied right away.
		UpdateInfos();
	}
	
	private void AddList(UIScrollCellController cell)
	{
		cell.gameObject.transform.parent = this.gameObject.transform;
		cell.targetObject = this.gameObject;
		mScrollController.AddCell(cell);
	}

	protected override void Initialize (int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// Scrolling stays locked until the slide-in completes, in either branch.
		mScrollController.OnLock();
		if (animated)
		{
			this.RefreshList(() =>
			{
				mScrollController.OffLock();
				FinishShowAnimation();
			}, () =>
			{
				// This is whenFailed, called after a handled search error's message or passed to
				// the retry dialog. It unlocks and then leaves this view through
				// PopViewController(true, 2) instead of showing an empty list.
				mScrollController.OffLock();
				FinishShowAnimation();

	            // ʤʤΤ Ϸ˰ŹԤ 2️
	            navigation.PopViewController(true,2);
			});
		}
		else
		{
			// Non-animated shows reuse the existing cells and only replay the slide from the
			// current top index.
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
		// Scrolling is stopped and locked for the hide; hidedCallBack unlocks it and reports the
		// hide finished once the slides are gone.
		mScrollController.OnLock();
		if (this.headerView != null)
		{
			this.headerView.Hide(animated, null);
		}

		// ե륹 --- ƽ(ɽ)---
		alphaAnimation.StartDisappear(null); 

		// 㥭Ƥό¹Ի(乹¸)
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallBack); 
	}

	private void hidedCallBack()
	{
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	// Ļ
	public void RecievedCellMessage(GameObject obj)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}

		// Υɿ椬ޤAnimation椷 
		if (mSlideAnimController.Playing)
		{
			// Besides IsAnimation, taps are also ignored while the slide controller reports
			// Playing.
			return;
		}

		SoundManager.Instance.PlayOK();

		// The tapped cell must carry a UserInfoPanelController, as rows from CreateList do; its
		// SimpleModel is both shown in the dialog and used for the invite.
		UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();

		DialogManager.Instance.ShowGuildRecruitDialog(
			ctrl.SimpleModel,
			() =>
			{
				Action<bool> attempt = null;
				attempt = (retry) =>
				{
					DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

					GuildManager.Instance.RequestGuildInviteMember(
						ctrl.SimpleModel.id,
						() =>
						{
							DialogManager.Instance.Hide(() =>
							{
								DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_SUCCESS, StringUtility.YES, () =>
								{
									// After the success message is dismissed, the invited member
									// is removed from the current page and the list is rebuilt.
									// membersPool is untouched, so that member cannot reappear
									// before the next server fetch refills the pool.
									members.Remove(ctrl.SimpleModel);
									UpdateList();
								});
							});
						},
						(WWW_ERROR_CODE errorCode) => 
						{
							DialogManager.Instance.Hide(() =>
							{
								// GuildUserAlreadyRequested
								// ԤǤˤʻݤ
								if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRequested)
								{
									// Invite errors that have their own message leave the list as
									// it is; other codes reach the retry branch.
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_USER_ALREADY_REQUESTED, StringUtility.YES);
								}
								// GuildAlreadyJoined
                                // 롼˴󤹤ݤ
								else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
								{
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_JOINED, StringUtility.YES);
								}
								else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
								{
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES);
								}
								else if (errorCode == WWW_ERROR_CODE.GuildRecruiteLimitOver)
								{
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_RECRUIT_LIMIT_OVER, StringUtility.YES);
								}
								else if (errorCode == WWW_ERROR_CODE.GuildInviteLimitOver)
								{
									WWWManager.Instance.Clear();
									DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_LIMIT_OVER, StringUtility.YES);
								}
								else
								{
									// Retry repeats the invite for the same tapped member.
									DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
										{
											attempt(true);
										});
								}
							});
						},
						retry);
				};

				attempt(false);
			}, true);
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
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		// Index 0 shows the next page, or fetches anew when the pool is empty; any other index
		// toggles userInfoBp and reapplies it to all panels.
		if (index == 0)
		{
			noticeLabelObj.SetActive(false);

			if (membersPool.Count == 0)
			{
				mScrollController.OnLock();
				RefreshList(() =>
				{
					mScrollController.OffLock();
				}, () =>
				{
					// When the new fetch fails, the view leaves in the same way as in Initialize.
					mScrollController.OffLock();

                    // ʤ 2️
                    navigation.PopViewController(true, 2);
				});
			}
			else
			{
				// RefreshMember replaces members with the next page from the pool before
				// UpdateList rebuilds the cells.
				this.RefreshMember();
				this.UpdateList();
			}
		}
		else
		{
			userInfoBp = !userInfoBp;
			this.SetButton(userInfoBp);
			this.UpdateInfos();
		}
	}
	public void TopMessage(bool page)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}

		mScrollController.Top(page, true);
	}
	public void BottomMessage(bool page)
	{
		// ޥԤȤ̵
		if (this.IsAnimation())
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	//-----------------------------------------
	// ХǡŹ
	//-----------------------------------------

	private void RefreshList(Action whenEnd, Action whenFailed)
	{

		noticeLabelObj.SetActive(false);

		Action<bool> attempt = null;
		attempt = (retry) =>
		{
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

			// Requests with 2 and 0, unlike the single-user search, which passes an id.
			GuildManager.Instance.RequestGuildSearchMember(
				2,
				0,
				(GuildSearchMemberResultModel res) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// The full result is shuffled into membersPool and the first page is taken
						// before the cells are built.
						FillMembers(res.users);
						RefreshMember();

						CreateList(); 
						// CreateList does not hide its new cells itself, so they are hidden here
						// without animation before sliding in from index 0.
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
						mSlideAnimController.Show(0, true, () =>
						{
							if (whenEnd != null)
							{
								whenEnd();
							}
						});
					}); 
				},
				(WWW_ERROR_CODE errorCode) =>
				{
					DialogManager.Instance.Hide(() =>
					{
						// GuildUserAlreadyRecruited
						// ԤǤˤʤݤ
						if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRecruited)
						{
							// For these two codes, whenFailed runs only after the message is
							// dismissed, so the view leaves once the user has read it.
							WWWManager.Instance.Clear();

							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ALREADY_RECRUITED, StringUtility.YES, whenFailed);
						}
						else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
						{
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, whenFailed);
						}
						else
						{
							// Other codes offer a retry of the same search, and whenFailed goes to
							// the retry dialog as its second callback.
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

	private void UpdateList()
	{
		// Hides the current page from its top index and rebuilds inside the hide callback, then
		// hides the new cells at once and slides them in. Scrolling is unlocked only when that
		// final Show completes.
		mScrollController.Stop();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () =>
		{
			CreateList();
			mSlideAnimController.Hide(0, false, null);
			mSlideAnimController.Show(0, true, () => 
			{
				mScrollController.OffLock();
			});
		});
		mScrollController.OnLock();
	}

	private void FillMembers(GuildSimpleMemberListModel[] memberList)
	{
		// The response array is shuffled by UnityUtility.Shuffle and then copied into membersPool,
		// replacing any members left over from an earlier fetch.
		UnityUtility.Shuffle(memberList);
		membersPool.Clear();
		foreach(GuildSimpleMemberListModel model in memberList)
		{
			membersPool.Add(model);
		}
	}

	private void RefreshMember()
	{
		// Clears the page first, so an empty pool yields an empty page. Each member taken is
		// removed from index 0 of the pool, which keeps the shuffled order.
		members.Clear();
		for(int i=0; i<MEMBER_LIMIT_PER_VIEW; i++)
		{
			if(membersPool.Count == 0)
			{
				break;
			}
			members.Add(membersPool[0]);
			membersPool.RemoveAt(0);
		}
	}

	private void SetButton(bool onBp)
	{
		// The sprite name is chosen from the mode flag and set on the header's second change
		// button.
		string sprite = onBp ? "mbg_b_syogo" : "mbg_b_kakutoku";
		headerView.SetChange2ButtonSprite(sprite);
	}

	private void UpdateInfos()
	{
		// true shows points on every cell and false shows achievements; CreateList calls this so
		// new rows match the header button state.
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
		// Assumes every scroll cell carries a UserInfoPanelController, as all rows built by
		// CreateList do.
		List<GameObject> cells = mScrollController.CellArray;
		for(int i=0; i<cells.Count; i++)
		{
			GameObject obj = cells[i];
			UserInfoPanelController rewardController = obj.GetComponent<UserInfoPanelController>();
			rewardController.ShowPoints();
		}
	}
	private void ShowAhievements()
	{
		// Same walk as ShowPoints, switching every panel to achievements instead.
		List<GameObject> cells = mScrollController.CellArray;
		for(int i=0; i<cells.Count; i++)
		{
			GameObject obj = cells[i];
			UserInfoPanelController rewardController = obj.GetComponent<UserInfoPanelController>();
			rewardController.ShowAchievements();
		}
	}
}
