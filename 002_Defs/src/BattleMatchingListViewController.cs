/*
 * Lists battle opponents fetched from the server and lets the player pick one, place a ticket bet
 * and start a battle. RefreshList requests the users, and FillUsers copies them into usersPool
 * after shuffling. RefreshMember then moves up to USER_LIMIT_PER_VIEW of them into users.
 * CreateList sorts that batch by point, builds one panel per user and applies the
 * points/achievements display. Header button 0 shows the next batch from the pool and fetches
 * again only once the pool is empty. The scroll controller is locked during every transition and
 * unlocked in the matching completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//=========================================================================================
public class BattleMatchingListViewController : UIViewController, IContentsHeaderView
{
	private const string TAG = "BattleMatchingListViewController";

	// ヘッダサンプル.
	ContentsHeaderViewController headerView;

	// リストサンプル
	public GameObject listViewObj;
	SimpleListViewController listView;

	public GameObject alphaAnimationObj;
	AlphaAnimationController alphaAnimation;

	UIScrollViewController mScrollController;
	UISlideAnimController mSlideAnimController;

	/// <summary>
	/// Maximum number of opponents shown at once, because RefreshMember moves at most this many
	/// from usersPool into users per batch.
	/// </summary>
	const int USER_LIMIT_PER_VIEW = 10;
	/// <summary>
	/// users is the batch on screen; usersPool holds fetched opponents not yet shown. Each user is
	/// removed from the pool when taken, so one fetch's users appear in at most one batch each.
	/// </summary>
	List<BattleUserModel> users = new List<BattleUserModel>();
	List<BattleUserModel> usersPool = new List<BattleUserModel>();

	/// <summary>
	/// True shows points and false shows achievements, as chosen in UpdateInfos. Initialize resets
	/// it to false.
	/// </summary>
	private bool userInfoBp = true;
	
	//
	//---------------------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
		// All components are looked up before Init runs, because Init uses listView.
		mScrollController = GetComponentInChildren<UIScrollViewController>();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		listView = listViewObj.GetComponent<SimpleListViewController>();
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();

		Init();
	}

	//
	//---------------------------------------------------------------------------------------
	void Init()
	{

		// Listの基礎データをセットアップ
		listView.SetupSimple();


	}

	//
	//---------------------------------------------------------------------------------------
	public void SetUp(ContentsHeaderViewController hView)
	{
		headerView = hView;
	}

	// 
	//---------------------------------------------------------------------------------------
	void CreateList()
	{
		// 初期化
		mScrollController.Initialize(true);

		MenuFactory menuFactory = MenuFactory.Instance;

		// 高い順にソートしてから表示
		users.Sort((BattleUserModel x, BattleUserModel y) => {
			// Returning y minus x puts higher points first. For example, points 50 and 80 are
			// ordered 80 then 50.
			return y.point - x.point;
		});

		foreach (BattleUserModel user in users)
		{
			var obj = menuFactory.CreateUserInfoPanel(true);
			var infoController = obj.GetComponent<UserInfoPanelController>();

			infoController.Setup(user);

			UIScrollCellController controller = obj.GetComponent<UIScrollCellController>();
			AddList(controller);
		}

		// The slide animator gets the cell array only after every cell is added, so its Show and
		// Hide cover the whole batch.
		mSlideAnimController.SetCell(mScrollController.CellArray);

		// Applies the current points/achievements mode to the newly built panels.
		UpdateInfos();
	}

	// 
	//---------------------------------------------------------------------------------------
	void AddList(UIScrollCellController cell)
	{
		// Parents the cell under this view and points its targetObject at this GameObject.
		cell.gameObject.transform.parent = gameObject.transform;
		cell.targetObject = gameObject;

		// リストに追加.
		mScrollController.AddCell(cell);
	}

	// 
	//---------------------------------------------------------------------------------------
	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// Input stays locked while the view appears. showedCallback unlocks it on both the success
		// path and the failure path.
		mScrollController.OnLock();

		// An animated open fetches a fresh list. A non-animated open only replays the slide-in on
		// the cells that already exist.
		if(animated)
		{
			RefreshList(() => {
				showedCallback();
			}, (WWW_ERROR_CODE errorCode) => {
				showedCallback();

				// Out of period: a message is shown and the view is popped after confirmation. Any
				// other failure reaches here only after the retry dialog was declined, and pops at
				// once.
				if(errorCode == WWW_ERROR_CODE.BattleOutOfPeriod) {
					DialogManager.Instance.ShowSimpleDialog(StringUtility.BATTLE_TERM_EMPTY, StringUtility.YES, () => {
						navigation.PopViewController(true);
					});
				}
				else {
					navigation.PopViewController(true);
				}
			});
		}
		else
		{
			mSlideAnimController.Show(mScrollController.GetShowTopIndex(), animated, () => {
				showedCallback();
			});
		}

		// ヘッダー更新.
		headerView.SetUp(this,
			ContentsHeaderViewController.ChangeType.Static,
			ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte("mbb_f_tir", false);
		headerView.SetChangeButtonSprite("mbg_b_koushin");

		// The second header button starts in the achievements state.
		userInfoBp = false;
		SetButton(userInfoBp);

		headerView.Show(animated);
		alphaAnimation.StartAppear(null);
	}

	// 
	//---------------------------------------------------------------------------------------
	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		mScrollController.Stop();
		// Scrolling is stopped and locked for the slide-out. hidedCallback unlocks it and reports
		// that the hide has finished.
		mScrollController.OnLock();

		if(headerView != null)
		{
			headerView.Hide(animated);
		}

		alphaAnimation.StartDisappear(null);

		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), animated, hidedCallback);
	}

	//
	//---------------------------------------------------------------------------------------
	void showedCallback()
	{
		mScrollController.OffLock();

		FinishShowAnimation();
	}

	//
	//---------------------------------------------------------------------------------------
	void hidedCallback()
	{
		mScrollController.OffLock();

		FinishHideAnimation();
	}

	//=========================================================================================
	// Windowメッセージ通知.
	//=========================================================================================

	//
	//---------------------------------------------------------------------------------------
	public void RecievedCellMessage(GameObject obj)
	{
		// Taps are ignored while the view or the slide animation is still moving.
		if(IsAnimation())
		{
			return;
		}

		if(mSlideAnimController.Playing)
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		var ctrl = obj.GetComponent<UserInfoPanelController>();

		// ダイアログを表示する関数.
		Action<bool> show_dialog = null;
		// show_dialog is first declared null so the lambda can call itself. After a ticket choice,
		// or after the shop prompt is declined, the user dialog reopens with need_reset_bet_stone
		// false. Only the first opening passes true.
		show_dialog = (need_reset_bet_stone) => {
			// コントローラとして OKボタンを渡します.
			DialogManager.Instance.ShowBattleUserDialog(ctrl.BattleModel, () => {
					GoToBattle(ctrl.Id, ctrl.BattleModel.name, ctrl.BattleModel.lv);	// OnOKボタン処理.
				},
				() => {
					DialogManager.Instance.ShowTicketSelectDialog(GameManager.Instance.IsBpFever, (bet_count) => {
						
						// If the chosen bet equals BetStoneTicketNum and the stone cost cannot be
						// consumed, the bet is not recorded. The player is offered the shop
						// instead, and declining returns to the user dialog with VsTicketBet
						// unchanged.
						if(bet_count == GameUtility.BetStoneTicketNum &&
							!UserManager.Instance.StoneConsumable(GameUtility.COST_RANKINGBATTLE_STONE)) {
								// 対戦かつ、増量かつ、石が足りない場合.
								DialogManager.Instance.ShowYesNoDialog(
									StringUtility.DIALOG_LACK_OF_MSTONE_TITLE,
									StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN,
									StringUtility.DIALOG_LACK_OF_MSTONE_YES,
									StringUtility.NO,
									() => {
										GameManager.Instance.GoToTab(GameUtility.TabType.Shop);	// OnOKボタン処理.
									},
									() => {
										show_dialog(false);
									},
									true);

								return;
						}
						// The bet is stored on MenuManager, then the user dialog is reopened so
						// its OK button starts the battle with it.
						MenuManager.Instance.VsTicketBet = bet_count;
						show_dialog(false);
					}, true);
				},
				true, need_reset_bet_stone);
		};

		show_dialog(true);
	}

	/// 敵を倒しに行く.
	void GoToBattle(int id, string name, int lv)
	{
		// If BreakBattle returns false, a file error dialog leads back to the title and the game
		// is not entered.
		if(!GamePlayManager.Instance.BreakBattle(id, name, lv))
		{
			DialogManager.Instance.ShowDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () => {
				SceneManager.Instance.GoToTitle();
			});
			return;
		}

		// The callback handles two error codes. SaveFileDamaged deletes the resume data and
		// returns to the title. MemoryCheatException also saves an error log with the play hash
		// before returning. Other codes have no branch here.
		SceneManager.Instance.GoToGame(false, false, (error) => {
			if(error == WWW_ERROR_CODE.SaveFileDamaged)
			{
				DialogManager.Instance.ShowWWWDialog(StringUtility.FILE_ACCESS_ERROR_TITLE, StringUtility.FILE_ACCESS_ERROR_MESSAGE, StringUtility.OK, () => {
					SaveManager.Instance.DeleteResume();
					SceneManager.Instance.GoToTitle();
				}, false, error);
			}
			else if(error == WWW_ERROR_CODE.MemoryCheatException)
			{
				DialogManager.Instance.ShowWWWDialog(StringUtility.MEMORY_CHEAT_TITLE, StringUtility.MEMORY_CHEAT_MESSAGE, StringUtility.OK, () => {
					SaveManager.Instance.DeleteResume();
					SaveManager.Instance.SaveErrorLog(this.GetType().Name, GamePlayManager.Instance.Hash, WWW_ERROR_CODE.MemoryCheatException);
					SceneManager.Instance.GoToTitle();
				}, false, error);
			}
		});
	}

	//
	//---------------------------------------------------------------------------------------
	public void RecievedCellLongMessage(GameObject obj)
	{
		// A long press does nothing beyond the animation guard.
		if(IsAnimation())
		{
			return;
		}
	}

	//
	//---------------------------------------------------------------------------------------
	public void ChangeMessage(int index)
	{
		if(IsAnimation())
		{
			return;
		}

		SoundManager.Instance.PlayOK();

		// Index 0 refreshes the list. Example with 25 fetched users: 10 are shown and 15 stay
		// pooled; one press shows 10 and leaves 5; the next shows 5 and leaves 0; only the press
		// after that fetches again.
		if(index == 0)
		{
			if (usersPool.Count == 0) {
				// The lock is released by the success callback. On failure the view is popped
				// instead.
				mScrollController.OnLock();
				RefreshList(() => {
					mScrollController.OffLock();
				}, (WWW_ERROR_CODE errorCode) => {
					if(errorCode == WWW_ERROR_CODE.BattleOutOfPeriod) {
						DialogManager.Instance.ShowSimpleDialog(StringUtility.BATTLE_TERM_EMPTY, StringUtility.YES, () => {
							navigation.PopViewController(true);
						});
					}
					else {
						navigation.PopViewController(true);
					}
				});
			}
			else {
				RefreshMember();
				UpdateList();
			}
		}
		else
		{
			// Any other index toggles points/achievements, then updates the button sprite and
			// every cell.
			userInfoBp = !userInfoBp;
			SetButton (userInfoBp);
			UpdateInfos ();
		}
	}

	#region top,bottom 機能.

	//
	//---------------------------------------------------------------------------------------
	public void TopMessage(bool page)
	{
		if(IsAnimation())
		{
			return;
		}

		mScrollController.Top(page, true);
	}

	//
	//---------------------------------------------------------------------------------------
	public void BottomMessage(bool page)
	{
		if(IsAnimation())
		{
			return;
		}

		mScrollController.Bottom(page, true);
	}

	#endregion

	#region リスト更新

	void RefreshList(Action whenEnd, Action<WWW_ERROR_CODE> whenFailed)
	{
		// attempt is declared first so the retry dialog can call it again with true. The first
		// call passes false, and the flag is forwarded to RequestBattleGetUsers.
		Action<bool> attempt = null;
		// ダイアログを表示する関数.
		attempt = (bool retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);

			MenuManager.Instance.RequestBattleGetUsers(
				(BattleGetUsersResultModel res) => {
					// The steps run only after the loading dialog hides. The pool is replaced, the
					// first batch is taken and cells are built, hidden instantly, then slid in
					// from index 0.
					DialogManager.Instance.Hide(() => {
						FillUsers(res.users);
						RefreshMember();
						CreateList();
						mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), false, null);
						mSlideAnimController.Show(0, true, () => {
							if(whenEnd != null) {
								whenEnd();
							}
						});
					});
				},
				(WWW_ERROR_CODE errorCode) => {
					DialogManager.Instance.Hide(() => {
						// BattleOutOfPeriod skips the retry dialog and clears WWWManager before
						// reporting failure. Other errors offer a retry, and cancelling reports
						// failure.
						if(errorCode == WWW_ERROR_CODE.BattleOutOfPeriod) {
							WWWManager.Instance.Clear();
							if(whenFailed != null) {
								whenFailed(errorCode);
							}
						}
						else {
							DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
								attempt(true);
							},
							() => {
								if(whenFailed != null) {
									whenFailed(errorCode);
								}
							});
						}
					});
				}, retry);
		};
		attempt(false);
	}

	void UpdateList()
	{
		// The old cells slide out, and the list is rebuilt inside the hide callback. The lock is
		// set after the hide starts and released when the slide-in ends.
		mScrollController.Stop();
		mSlideAnimController.Hide(mScrollController.GetShowTopIndex(), true, () => {
			CreateList();
			mSlideAnimController.Hide(0, false, null);
			mSlideAnimController.Show(0, true, () => {
				mScrollController.OffLock();
			});
		});
		mScrollController.OnLock();
	}

	#endregion


	#region ビューテーブルの処理.

	/// ランダムな順序で表示.
	void FillUsers(BattleUserModel[] userList)
	{
		// Shuffle is called on the fetched array before it is copied, so the pool follows the
		// resulting order. Point sorting happens only within each batch.
		UnityUtility.Shuffle(userList);

		usersPool.Clear();
		foreach (var user in userList)
		{
			usersPool.Add(user);
		}
	}

	void RefreshMember()
	{
		users.Clear();
		// Takes users from the front of the pool. A nearly empty pool yields a shorter batch, and
		// an empty pool leaves users empty.
		for (int i = 0; i < USER_LIMIT_PER_VIEW; i++)
		{
			if (usersPool.Count == 0)
				break;

			users.Add(usersPool[0]);
			usersPool.RemoveAt(0);
		}
	}
	#endregion


	#region UIの更新.

	void SetButton(bool onBp)
	{
		string[] spriteName = new string[2]
		{
			"mbg_b_syogo",
			"mbg_b_kakutoku"
		};
		// True selects the first sprite name and false the second.
		headerView.SetChange2ButtonSprite(onBp ? spriteName[0] : spriteName[1]);
	}

	void UpdateInfos()
	{
		// 獲得称号表示.
		if (userInfoBp)
		{
			ShowPoints();
		}
		else
		{
			ShowAhievements();
		}
	}

	// ポイント表示.
	void ShowPoints()
	{
		// Each cell in the scroll list is expected to carry a UserInfoPanelController.
		var list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; i++)
		{
			GameObject obj = list[i];
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.ShowPoints();
		}
	}

	// 獲得称号表示.
	void ShowAhievements()
	{
		var list = mScrollController.CellArray;
		for (int i = 0; i < list.Count; i++)
		{
			GameObject obj = list[i];
			UserInfoPanelController ctrl = obj.GetComponent<UserInfoPanelController>();
			ctrl.ShowAchievements();
		}
	}
	#endregion
}
