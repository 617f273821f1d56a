/*
 * Lists the guild's members, except the local player, so one can be picked for removal. The first
 * Initialize builds the header and list; each Initialize then locks scrolling, fetches all members
 * from the server and rebuilds the list, unlocking once the slide-in ends. A tapped cell opens a
 * kick confirmation whose request retries through a self-referencing closure, and a long press
 * pushes a player detail view. The header change button toggles all cells between points and
 * achievements.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildKickViewController : UIViewController, IContentsHeaderView {

	private const string TAG = "GuildKickViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject listViewObj;
	private SimpleListViewController listView;
	private AlphaAnimationController alphaAnimation;

	public GameObject noticeLabelObj;
	private UIShadowTextController noticeLabel;

	private UIScrollViewController mScrollController = null;
	private UISlideAnimController mSlideAnimController = null;

	/// <summary>
	/// Guards Init so the header and list are built only on the first Initialize; later appearances
	/// reuse them.
	/// </summary>
	private bool isInitialized = false;
	/// <summary>
	/// True shows points in every cell and false shows achievements; SetButton also picks the
	/// header change button sprite from it.
	/// </summary>
	private bool userInfoBp = false;

	protected override void Awake() {
		base.Awake();
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		noticeLabel = noticeLabelObj.GetComponent<UIShadowTextController>();
		alphaAnimation = GetComponent<AlphaAnimationController>();
	}

	private void Init() {
		CreateHeader();
		CreateList();
		mSlideAnimController.Hide(0, false, null);
		listView.SetupSimple();
		// Setting the notice text and hiding it after CreateList overrides the visibility
		// CreateList just chose, so the empty-list notice stays hidden until the list is rebuilt.
		noticeLabel.Text = StringUtility.GUILD_MEMBER_LIST_EMPTY;
		noticeLabelObj.SetActive(false);
	}

	private void CreateHeader() {
		var obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(this,
			ContentsHeaderViewController.ChangeType.Static,
			ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_mjm");
		headerView.SetOffset(
			Defs.Menu.ContentsHeaderCameraOffsetX,
			Defs.Menu.ContentsHeaderCameraOffsetY);

		userInfoBp = false;
		SetButton(userInfoBp);
	}

	private void CreateList() {
		mScrollController.Initialize(true);

		MenuFactory menu = MenuFactory.Instance;
		GuildManager guildManager = GuildManager.Instance;
		List<GuildMemberModel> members = guildManager.Members.MemberList;
		if(members != null) {
			// Sorts ascending by LastLoginTime, so the longest-inactive member is listed first;
			// for times 300, 100, 200 the order becomes 100, 200, 300. The sort reorders the list
			// object itself.
			members.Sort((GuildMemberModel a, GuildMemberModel b)=> {
				return a.LastLoginTime > b.LastLoginTime ? 1 : (a.LastLoginTime < b.LastLoginTime ? -1 : 0); });
			foreach(GuildMemberModel model in members) {
				// The local player is skipped, so they never appear as a kick target.
				if(model.uid == WWWManager.Instance.Uid) {
					continue;
				}

				GameObject infoObj = menu.CreateUserInfoPanel();
				UserInfoPanelController infoCon
					= infoObj.GetComponent<UserInfoPanelController>();
				infoCon.Setup(model);
				// Members GuildManager reports as not kickable are shown disabled, on both the
				// panel and its scroll cell.
				bool bip = !guildManager.IsKickable(model);

				infoCon.Disabled = bip;
				UIScrollCellController cell = infoObj.GetComponent<UIScrollCellController>();
				cell.Disabled = bip;
				AddList(cell);
			}
		}
		mSlideAnimController.SetCell(mScrollController.CellArray);
		// The empty notice shows only when no cell was added, such as when the member list is null
		// or holds only the local player.
		noticeLabelObj.SetActive(mScrollController.CellArray.Count == 0);
		UpdateInfos();
	}

	private void AddList(UIScrollCellController cell) {
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;
		mScrollController.AddCell(cell);
	}

	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);

		if(!isInitialized) {
			Init();
			isInitialized = true;
		}

		headerView.Show(animated);
		alphaAnimation.StartAppear(null);
		// Scrolling stays locked during the fetch; showedCallback unlocks it on success, and on
		// failure it is unlocked before this view is popped.
		mScrollController.OnLock();
		GetMembers(()=> {
			RefreshList(showedCallback);
		},()=> {
			showedCallback();
			navigation.PopViewController(true);
		});
	}

	protected override void Finish(bool animated) {
		base.Finish(animated);
		mScrollController.Stop();
		mScrollController.OnLock();
		if(headerView != null) {
			headerView.Hide(animated);
		}
		alphaAnimation.StartDisappear(null);
		// Hides from the first visible cell index so the slide-out starts from what is on screen;
		// hidedCallBack then unlocks scrolling and completes the hide.
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated,
			hidedCallBack);
	}

	private void showedCallback() {
		mScrollController.OffLock();
		FinishShowAnimation();
	}

	private void hidedCallBack() {
		mScrollController.OffLock();
		FinishHideAnimation();
	}

	public void RecievedCellMessage(GameObject obj) {
		if(IsAnimation()) {
			return;
		}
		if(mSlideAnimController.Playing) {
			return;
		}

		SoundManager.Instance.PlayOK();
		UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
		DialogManager.Instance.ShowGuildMemberDialog(ctrl.Model,
			StringUtility.GUILD_KICK_TITLE,
			StringUtility.GUILD_KICK_EXPLAIN,
			StringUtility.YES,
			StringUtility.NO,
			()=> {
			System.Action<bool> attempt = null;
			// The closure refers to itself so the retry dialog can resend the same kick request;
			// the first call passes false and each retry passes true.
			attempt = (bool retry)=> {
				DialogManager.Instance.ShowLoadingDialog(
					StringUtility.COMMUNICATING,false,false,false);
				GuildManager.Instance.RequestGuildDismissMember(ctrl.Model.uid,()=> {
					DialogManager.Instance.Hide(()=> {
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.GUILD_KICK_SUCCESS,
							StringUtility.YES,
							()=> {
							UpdateList();
						}, true, true);
					});
				},(WWW_ERROR_CODE errorCode)=> {
					DialogManager.Instance.Hide(()=> {
						// GuildMasterKickFailed and GuildDismissFailed clear the WWWManager state
						// and show a failure message instead of a retry; after GuildDismissFailed
						// the members are fetched again before the list is rebuilt, and a failed
						// fetch pops this view.
						if(errorCode == WWW_ERROR_CODE.GuildMasterKickFailed) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_KICK_FAILURE,
								StringUtility.YES,
								UpdateList, true, true);
						} else if(errorCode == WWW_ERROR_CODE.GuildDismissFailed) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_KICK_FAILURE,
								StringUtility.YES,
								()=> {
								GetMembers(()=> {
									UpdateList();
								},()=> {
									navigation.PopViewController(true);
								});
							}, true, true);
						} else {
							// Any other error offers a retry, passing null as the cancel action.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY, errorCode,
								()=> { attempt(true); }, null,
								true);
						}
					});
				},retry);
			};
			attempt(false);
		}, true);
	}

	public void RecievedCellLongMessage(GameObject obj) {
		if(IsAnimation()) {
			return;
		}
		UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
		GameObject detailObj = MenuFactory.Instance.CreatePlayerDetailView(ctrl.Model);
		UIViewController detailCtrl = detailObj.GetComponent<UIViewController>();
		navigation.PushViewController(detailCtrl, Vector3.zero, true);
	}

	public void ChangeMessage(int index) {
		if(IsAnimation()) {
			return;
		}

		SoundManager.Instance.PlayOK();
		userInfoBp = !userInfoBp;
		SetButton(userInfoBp);
		UpdateInfos();
	}

	public void TopMessage(bool page) {
		if(IsAnimation()) {
			return;
		}
		mScrollController.Top(page, true);
	}

	public void BottomMessage(bool page) {
		if(IsAnimation()) {
			return;
		}
		mScrollController.Bottom(page, true);
	}

	/// <summary>
	/// Slides the current cells out, then rebuilds and slides the new list in; scrolling is locked
	/// here and RefreshList unlocks it once the slide-in ends.
	/// </summary>
	private void UpdateList() {
		mScrollController.Stop();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true,()=> {
			RefreshList(null);
		});
		mScrollController.OnLock();
	}

	private void RefreshList(System.Action whenEnd) {
		CreateList();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
		mSlideAnimController.Show(0, true,()=> {
			if(whenEnd != null) {
				whenEnd();
			}
			mScrollController.OffLock();
		});
	}

	/// <summary>
	/// Fetches the full member list behind a loading dialog; whenSuccess runs after that dialog
	/// hides. On error a retry dialog resends with retry set to true, and its cancel runs
	/// whenFailed.
	/// </summary>
	private void GetMembers(System.Action whenSuccess, System.Action whenFailed) {
		System.Action<bool> attempt = null;
		attempt = (bool retry)=> {
			DialogManager.Instance.ShowLoadingDialog(
				StringUtility.COMMUNICATING,false,false,false);
			GuildManager.Instance.RequestGuildGetMembersAll((GuildGetMembersResultModel res)=> {
					DialogManager.Instance.Hide(whenSuccess);
				},
				(WWW_ERROR_CODE errorCode)=> {
					DialogManager.Instance.Hide(()=> {
						DialogManager.Instance.ShowRetryDialog(
							StringUtility.ERROR_COMMUNICATION_TITLE,
							StringUtility.COMMUNICATION_RETRY, errorCode,
							()=> { attempt(true); }, whenFailed,
							true);
					});
				},retry);
		};
		attempt(false);
	}

	private void SetButton(bool onBp) {
		string spName = onBp ? "mbg_b_syogo" : "mbg_b_kakutoku";
		headerView.SetChangeButtonSprite(spName);
	}

	private void UpdateInfos() {
		if(userInfoBp) {
			ShowPoints();
		} else {
			ShowAhievements();
		}
	}

	private void ShowPoints() {
		List<GameObject> cells = mScrollController.CellArray;
		for(int i = 0; i < cells.Count; i++) {
			GameObject cell = cells[i];
			UserInfoPanelController info = cell.GetComponent<UserInfoPanelController>();
			info.ShowPoints();
		}
	}

	private void ShowAhievements() {
		List<GameObject> cells = mScrollController.CellArray;
		for(int i = 0; i < cells.Count; i++) {
			GameObject cell = cells[i];
			UserInfoPanelController info = cell.GetComponent<UserInfoPanelController>();
			info.ShowAchievements();
		}
	}

}
