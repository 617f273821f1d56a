/*
 * Runs the home tab: a stack of list views on a navigation controller, with a shared dungeon map,
 * team view, header and view mask around it. Initialize builds the shared views once, starts a
 * chained sequence of startup checks, and pushes or re-initializes the category list. When that
 * sequence ends it sets checkedUpdate, and from then on Update runs per-frame checks whenever no
 * animation or dialog is active. The hierarchy field tracks the stack level. The category, dungeon
 * and floor lists change it as they are pushed, and BackMessage changes it as views are popped.
 * Coop entry and exit go through the view mask and the OnEnterCoop and OnLeaveCoop callbacks.
 */
using Ext;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuHomeViewController : UIViewController
{
	/// <summary>
	/// BackMessage steps back by subtracting one, so Category, Dungeon and Floor must stay in this
	/// order starting at zero. Coop is handled separately.
	/// </summary>
	private enum ViewHierarchy
	{
		Category,
		Dungeon,
		Floor,
		Coop
	}

	private const string TAG = "MenuHomeViewController";

	[SerializeField]
	private GameObject HeaderRoot;
	[SerializeField]
	private GameObject headerPrefab;
	private ContentsHeaderViewController headerView;
	[SerializeField]
	private GameObject TeamViewPrefab;
	[SerializeField]
	private GameObject TeamViewRoot;
	[SerializeField]
	private GameObject NavigationObject;
	[SerializeField]
	private GameObject DungeonMapPrefab;
	[SerializeField]
	private GameObject MapRoot;
	[SerializeField]
	private AudioClip matchSuccessSe;

	private DungeonMapViewController map;

	private TeamViewController teamViewController;
	private AlphaAnimationController teamViewAlphaAnimation;

	/// <summary>
	/// Level of the top navigation view. It is set when views are pushed and lowered as they are
	/// popped.
	/// </summary>
	private MenuHomeViewController.ViewHierarchy hierarchy;

	private UnitDetailViewDelegate unitDetailViewDelegate;

	/// <summary>
	/// False until the startup check chain finishes. Update does nothing while it is false.
	/// </summary>
	private bool checkedUpdate;

	/// <summary>
	/// Built once by CheckUpdate and reused on later calls. Each entry receives the continuation
	/// that runs the next entry.
	/// </summary>
	private Action<Action>[] checkUpdateActions;

	/// <summary>
	/// Index of the next entry in checkUpdateActions. It is post-incremented before each entry
	/// runs.
	/// </summary>
	private int ckeckIndex;

	private AssetBundleHelper assetHelper;

	private ViewMaskController viewMask;

	private bool requestCoop11Tutorial;

	private bool matchingCompletedChecked;

	/// <summary>
	/// Created on first use, so screens that never load bundles never create a helper.
	/// </summary>
	private AssetBundleHelper AssetHelper
	{
		get
		{
			if (this.assetHelper == null)
			{
				this.assetHelper = AssetBundleHelper.Create(base.gameObject);
			}
			return this.assetHelper;
		}
	}

	/// <summary>
	/// Returns true only if the view was already at Category before going back, and true when
	/// nothing is stacked. It returns false without changing anything if the top view or the unit
	/// detail delegate handles the back itself.
	/// </summary>
	public override bool BackMessage(bool goToTop)
	{
		UIViewController topView = this.navigation.PeekViewController();
		if (topView == null)
		{
			return true;
		}
		if (!topView.BackMessage(false))
		{
			return false;
		}
		if (!this.unitDetailViewDelegate.BackMessage())
		{
			return false;
		}
		// The floor list zoomed the map in, so leaving it must zoom back out.
		if (this.hierarchy == MenuHomeViewController.ViewHierarchy.Floor)
		{
			this.map.OffZoom(true);
		}
		bool result = this.hierarchy == MenuHomeViewController.ViewHierarchy.Category;
		if (goToTop)
		{
			if (this.hierarchy == MenuHomeViewController.ViewHierarchy.Coop)
			{
				this.ShowViewMask();
				this.navigation.PopToRootViewController(true, new Action(this.OnLeaveCoop));
			}
			else
			{
				// Going to the top resets hierarchy to Category whatever level it was at.
				this.navigation.PopToRootViewController(9, true, null);
			}
			this.hierarchy = MenuHomeViewController.ViewHierarchy.Category;
		}
		else
		{
			bool leavingCoop = false;
			if (this.hierarchy == MenuHomeViewController.ViewHierarchy.Coop)
			{
				// From Coop, only a stack of two (category plus coop top) goes back to Category.
				// Deeper coop screens pop one view and stay at Coop.
				if (this.navigation.Count == 2)
				{
					this.hierarchy = MenuHomeViewController.ViewHierarchy.Category;
					leavingCoop = true;
				}
			}
			else
			{
				// For example, Floor (2) becomes Dungeon (1). The clamp below keeps Category from
				// dropping to -1.
				this.hierarchy = this.hierarchy - 1;
			}
			if (this.hierarchy < MenuHomeViewController.ViewHierarchy.Category)
			{
				this.hierarchy = MenuHomeViewController.ViewHierarchy.Category;
			}
			// Leaving coop masks the view until OnLeaveCoop hides the mask and notifies the menu
			// manager.
			if (leavingCoop)
			{
				this.ShowViewMask();
				this.navigation.PopViewController(0, true, 1, new Action(this.OnLeaveCoop));
			}
			else
			{
				this.navigation.PopViewController(9, true, 1, null);
			}
		}
		return result;
	}

	public void RefreshTeamView()
	{
		if (this.teamViewController == null)
		{
			return;
		}
		this.teamViewController.RefreshDeck(0);
	}

	/// <summary>
	/// The teamViewController check also stands in for the map, because both are created together
	/// in Initialize.
	/// </summary>
	public void SetDungeonViewVisible(bool visible)
	{
		if (this.teamViewController == null)
		{
			return;
		}
		this.map.gameObject.SetActive(visible);
		this.HeaderRoot.SetActive(visible);
		this.teamViewController.gameObject.SetActive(visible);
		if (visible)
		{
			this.teamViewController.RefreshDeck(0);
		}
		// Finish fades the team view out, so showing it again restores full alpha.
		if (visible && this.teamViewAlphaAnimation != null)
		{
			this.teamViewAlphaAnimation.SetAlpha(1f);
		}
	}

	/// <summary>
	/// These checks run every frame once startup checks are done. Each inner check guards itself:
	/// the challenge tutorial by its conditions, user info by flags that it resets, and the
	/// matching check by matchingCompletedChecked.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (!this.checkedUpdate || this.IsAnimation() || DialogManager.Instance.IsShowDialog)
		{
			return;
		}
		this.CheckChallengeTutorial(delegate
		{
			this.CheckUserInfoUpdate(delegate (bool goToUserInfo)
			{
				if (goToUserInfo)
				{
					MenuManager.Instance.GoToUserInfo();
				}
				else if (!this.matchingCompletedChecked)
				{
					this.CheckMatchingCompleted(null);
				}
			});
		});
	}

    protected override void Awake()
    {
        // navigation is inherited. It must be set here before Initialize, BackMessage or Finish
        // use it.
        this.navigation = this.NavigationObject.GetComponent<UINavigationController>();
        this.unitDetailViewDelegate = new UnitDetailViewDelegate(base.gameObject.transform);
    }

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);
		// The mask is null on the very first Initialize, because CreateViewMask runs further down.
		this.HideViewMaskImmediately();
		// This must run before CheckUpdate, because entry 2 of the check chain reads and clears
		// requestCoop11Tutorial.
		this.InitTutorialCoop11();
		this.matchingCompletedChecked = false;
		this.CheckUpdate(delegate
		{
			this.checkedUpdate = true;
		});
		this.CheckTutorial();

		// The team view and map are created together only the first time. Later visits just
		// refresh the deck.
		if (this.teamViewController != null)
		{
			this.teamViewController.RefreshDeck(0);
		}
		else
		{
			this.CreateTeamView();
			this.CreateMap();
		}
		if (this.teamViewAlphaAnimation != null)
		{
			this.teamViewAlphaAnimation.StartAppear(0.2f, null);
		}
		this.CreateHeader();
		this.CreateViewMask();
		// A positive arg always shows the tab without animation.
		if (0 < arg)
		{
			animated = false;
		}
		// If views are already stacked from an earlier visit, they are re-initialized instead of
		// being rebuilt.
		if (0 < this.navigation.Count)
		{
			this.navigation.Initialize(arg, animated, delegate
			{
				// When arg is 7, the coop view is opened on top of the category list before the
				// show animation finishes.
				if (arg == 7)
				{
					CategoryListController categoryListController = (CategoryListController)this.navigation.PeekViewController();
					categoryListController.CreateCoopView(new Action(this.FinishShowAnimation));
				}
				else
				{
					this.FinishShowAnimation();
				}
			});
		}
		else
		{
			GameObject listView = MenuFactory.Instance.CreateCategoryListView();
			CategoryListController ctl = listView.GetComponent<CategoryListController>();
			ctl.SetUp(this.headerView, new Action<GameUtility.HomeDungeonType, int, bool>(this.CreateDungeonListView));
			this.hierarchy = MenuHomeViewController.ViewHierarchy.Category;
			// The view mask is shown at once in this case, before the category list is pushed.
			if (GameManager.Instance.needBackToMapUI)
			{
				this.viewMask.ShowImmediately();
			}
			this.navigation.PushViewController(ctl, arg, Vector3.zero, animated, delegate
			{
				if (arg == 7)
				{
					ctl.CreateCoopView(new Action(this.FinishShowAnimation));
				}
				else
				{
					this.FinishShowAnimation();
				}
			});
		}
	}

	protected override void Finish(bool animated)
	{
		this.map.OffZoom(animated);
		this.hierarchy = MenuHomeViewController.ViewHierarchy.Category;
		// Stops Update from running checks until the next Initialize finishes its chain again.
		this.checkedUpdate = false;
		if (this.teamViewController != null)
		{
			this.teamViewController.Finish();
			if (this.teamViewAlphaAnimation != null)
			{
				this.teamViewAlphaAnimation.StartDisappear(null);
			}
		}
		this.unitDetailViewDelegate.Close();
		if (this.navigation != null)
		{
			// OnHomeTabFinish runs after the navigation finishes, or at once if there is no
			// navigation.
			this.navigation.Finish(animated, new Action(this.OnHomeTabFinish));
		}
		else
		{
			this.OnHomeTabFinish();
		}
	}

	/// <summary>
	/// This is idempotent. The header is instantiated once and kept across visits.
	/// </summary>
	private void CreateHeader()
	{
		if (this.headerView != null)
		{
			return;
		}
		GameObject header = UnityEngine.Object.Instantiate<GameObject>(this.headerPrefab);
		header.transform.parent = this.HeaderRoot.transform;
		header.transform.localPosition = Vector3.zero;
		this.headerView = header.GetComponent<ContentsHeaderViewController>();
	}

	private void CreateViewMask()
	{
		if (this.viewMask != null)
		{
			return;
		}
		GameObject mask = MenuFactory.Instance.CreateViewMask();
		mask.transform.parent = this.NavigationObject.transform;
		// A z of -3 places the mask in front of the navigation views.
		mask.transform.localPosition = new Vector3(0f, 0f, -3f);
		mask.transform.localScale = Vector3.one;
		this.viewMask = mask.GetComponent<ViewMaskController>();
		this.viewMask.SetSize(MenuManager.Instance.GetMenuViewSize());
	}

	/// <summary>
	/// Passes true to whenEnd only when the user picks the second dialog option. No dialog, or the
	/// first option, passes false.
	/// </summary>
	private void CheckUserInfoUpdate(Action<bool> whenEnd)
	{
		bool hasNewCognomen = MenuManager.Instance.UpdateCogs && MenuUtility.HasNewCognomen;
		bool hasNewEmblem = MenuManager.Instance.UpdateEmbs && MenuUtility.HasNewEmblem;
		// Both flags are read before ResetUpdateUserInfo is called, so the dialog uses values
		// captured before the reset.
		MenuManager.Instance.ResetUpdateUserInfo();
		if (hasNewCognomen || hasNewEmblem)
		{
			DialogManager.Instance.ShowUpdateUserInfoDialog(hasNewCognomen, hasNewEmblem, delegate
			{
				whenEnd(false);
			}, delegate
			{
				whenEnd(true);
			}, false);
		}
		else
		{
			whenEnd(false);
		}
	}

	/// <summary>
	/// Runs three stages in turn: incomplete purchases (only when needCheckPromo is set), then a
	/// received promo code, then exchanged point rewards. If any of the last two showed a dialog,
	/// real-time data is refreshed before whenEnd runs. During the tutorial all of this is skipped.
	/// </summary>
	private void CheckPromocode(Action whenEnd)
	{
		if (GameManager.Instance.IsPlayTutorial)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		// The refresh happens only when a promo code or point reward dialog was shown.
		Action<bool> whenEndAfterCheckRtData = delegate (bool showedPromoOrPointDialog)
		{
			if (showedPromoOrPointDialog)
			{
				MenuManager.Instance.CheckRTDataNoMp(whenEnd, true, true, 0f, false);
			}
			else
			{
				ActionUtility.SafeInvoke(whenEnd);
			}
		};
		Action<bool> checkHasPointReward = delegate (bool showedPromoCodeDialog)
		{
			if (PurchaseManager.Instance.hasPointRewardExchanged)
			{
				PurchaseManager.Instance.ClearPointRewardExchanged();
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Mail.PromoPointReward, StringUtility.OK, delegate
				{
					whenEndAfterCheckRtData(true);
				}, false, true);
			}
			else
			{
				whenEndAfterCheckRtData(showedPromoCodeDialog);
			}
		};
		Action checkHasPromocode = delegate
		{
			GameManager.Instance.ClearPromoCheckFlag();
			if (PurchaseManager.Instance.HasPromocode)
			{
				// The flag is cleared before the dialog, so the same code is announced once.
				PurchaseManager.Instance.HasPromocode = false;
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Promo.RECEIVE_CODE, StringUtility.OK, delegate
				{
					checkHasPointReward(true);
				}, false, true);
			}
			else
			{
				checkHasPointReward(false);
			}
		};
		if (GameManager.Instance.needCheckPromo)
		{
			// Every path below hides this loading dialog before it continues to checkHasPromocode.
			DialogManager.Instance.ShowLoadingDialog(StringUtility.DIALOG_PURCHASE_CHECK_INCOMPLETE, false, false, false);
			PurchaseManager.Instance.CheckIncompletePurchase(delegate
			{
				if (PurchaseManager.Instance.HasIncompletePurchase)
				{
					PurchaseManager.Instance.ResumeIncompletePurchase(delegate (List<PurchaseMstoneResultModel> list)
					{
						GameManager.Instance.ClearPromoCheckFlag();
						GameManager.Instance.UpdateUserRTData = true;
						// Only ordinary purchases are counted. For example, 5 resumed items with 1
						// promo code and 1 promo-point item give 3.
						int incompletePurchaseCount = list.Count - list.Count(PurchaseManager.IsPromocode) - list.Count(PurchaseManager.IsPromoPoints);
						if (0 < incompletePurchaseCount)
						{
							DialogManager.Instance.Hide(delegate
							{
								DialogManager.Instance.ShowSimpleDialog(string.Format(StringUtility.DIALOG_PURCHASE_COMPLETE_PURCHASE, incompletePurchaseCount), StringUtility.YES, checkHasPromocode, false, true);
							});
						}
						else
						{
							DialogManager.Instance.Hide(checkHasPromocode);
						}
					}, delegate (WWW_ERROR_CODE errorCode)
					{
						Action showErrorDialog = delegate
						{
							DialogManager.Instance.ShowDialog(StringUtility.ERROR_PURCHASE_INVALID_CHECK_CAPTION, string.Format(StringUtility.ERROR_PURCHASE_INVALID_CHECK, (int)errorCode), StringUtility.OK, delegate
							{
								GameManager.Instance.ClearPromoCheckFlag();
								DialogManager.Instance.Hide(checkHasPromocode);
							}, true, 0);
						};
						// Point reward errors other than PurchasePointInvalidState show an error
						// dialog first. All other errors go straight on to the promo code check.
						if (NetworkUtility.IsPointRewardError(errorCode) && errorCode != WWW_ERROR_CODE.PurchasePointInvalidState)
						{
							DialogManager.Instance.Hide(showErrorDialog);
						}
						else
						{
							DialogManager.Instance.Hide(checkHasPromocode);
						}
					});
				}
				else
				{
					DialogManager.Instance.Hide(checkHasPromocode);
				}
			}, delegate (WWW_ERROR_CODE errorCode)
			{
				DialogManager.Instance.Hide(checkHasPromocode);
			}, delegate (string str)
			{
				DialogManager.Instance.Hide(checkHasPromocode);
			});
		}
		else
		{
			checkHasPromocode();
		}
	}

	/// <summary>
	/// Runs the cached check entries one after another, from index 0, and calls whenEnd after the
	/// last one. If an entry never calls its continuation, the chain stops there and whenEnd is not
	/// called.
	/// </summary>
	private void CheckUpdate(Action whenEnd)
	{
		this.checkedUpdate = false;

		if (this.checkUpdateActions == null)
		{
			MenuManager menu_manager = MenuManager.Instance;
			// The order matters: the server update check comes first, then tutorials, promo codes,
			// rewards, the unit box limit, gacha offers, then advertisements, missions and slates.
			// Each entry shows at most its own dialogs before handing over.
			Action<Action>[] actions = new Action<Action>[17];
			actions[0] = delegate (Action _whenEnd)
			{
				menu_manager.CheckUpdate(_whenEnd, true);
			};
			actions[1] = delegate (Action _whenEnd)
			{
				CheckChallengeTutorial(_whenEnd);
			};
			actions[2] = delegate (Action _whenEnd)
			{
				CheckCoop11Tutorial(_whenEnd);
			};
			actions[3] = delegate (Action _whenEnd)
			{
				menu_manager.CheckMailTutorial(_whenEnd);
			};
			actions[4] = delegate (Action _whenEnd)
			{
				menu_manager.CheckPremiumGachaTutorial(_whenEnd);
			};
			actions[5] = delegate (Action _whenEnd)
			{
				menu_manager.CheckBPFeverTutorial(_whenEnd);
			};
			actions[6] = delegate (Action _whenEnd)
			{
				CheckPromocode(_whenEnd);
			};
			actions[7] = delegate (Action _whenEnd)
			{
				menu_manager.CheckCpRewardDialog(_whenEnd);
			};
			actions[8] = delegate (Action _whenEnd)
			{
				menu_manager.CheckInvitation(_whenEnd);
			};
			actions[9] = delegate (Action _whenEnd)
			{
				CheckUnitBoxLimit(_whenEnd);
			};
			actions[10] = delegate (Action _whenEnd)
			{
				// The gacha checks get CheckUnitBoxLimit as a callback, so the box limit can be
				// checked again after units are granted.
				GachaUtility.CheckPackageGacha(AssetHelper, true, _whenEnd, CheckUnitBoxLimit);
			};
			actions[11] = delegate (Action _whenEnd)
			{
				GachaUtility.CheckLoginBonusGacha(AssetHelper, true, _whenEnd, CheckUnitBoxLimit);
			};
			actions[12] = delegate (Action _whenEnd)
			{
				GachaUtility.CheckGachaMissionGacha(AssetHelper, true, _whenEnd, CheckUnitBoxLimit);
			};
			actions[13] = delegate (Action _whenEnd)
			{
				GachaUtility.CheckPremiumGacha(AssetHelper, _whenEnd, false, CheckUnitBoxLimit);
			};
			actions[14] = delegate (Action _whenEnd)
			{
				menu_manager.CheckAdvertisementDialog(_whenEnd);
			};
			actions[15] = delegate (Action _whenEnd)
			{
				menu_manager.CheckMissionUpdated(_whenEnd);
			};
			actions[16] = delegate (Action _whenEnd)
			{
				menu_manager.CheckSlateReceivable(_whenEnd);
			};
			this.checkUpdateActions = actions;
		}

		this.ckeckIndex = 0;
		this.CheckUpdateAction(whenEnd);
	}

	private void CheckUpdateAction(Action _whenEnd)
	{
		// With 17 entries, the continuation after entry 16 sees ckeckIndex equal to 17 and calls
		// _whenEnd instead of recursing.
		var action = this.checkUpdateActions[this.ckeckIndex++];
		action(delegate
		{
			if (this.ckeckIndex >= this.checkUpdateActions.Length)
			{
				Ext.ActionUtility.SafeInvoke(_whenEnd);
			}
			else
			{
				this.CheckUpdateAction(_whenEnd);
			}
		});
	}

	private void CheckChallengeTutorial(Action whenEnd)
	{
		// Shown only on the category list, and not while returning to the map UI. The second step
		// runs only if the top view is exactly CategoryListController, not a subclass. Otherwise
		// whenEnd runs without marking the tutorial clear.
		if (UserManager.Instance.IsChallengeDungeonUnlocked() && !TutorialManager.Instance.IsExtTutorialClear(1250) && this.hierarchy == MenuHomeViewController.ViewHierarchy.Category && !GameManager.Instance.needBackToMapUI)
		{
			GameManager.Instance.LastSelectedDungId = 0;
			DialogManager.Instance.ShowShihandaiDialog(StringUtility.Tutorial.TUTORIAL_CHALLENGE_DUNGEON_01, GameUtility.DialogPosition.Middle, delegate
			{
				CategoryListController categoryListController = this.navigation.PeekViewController() as CategoryListController;
				if (categoryListController != null && categoryListController.GetType() == typeof(CategoryListController))
				{
					categoryListController.AttachArrowToChallenge();
					DialogManager.Instance.ShowShihandaiDialog(StringUtility.Tutorial.TUTORIAL_CHALLENGE_DUNGEON_02, GameUtility.DialogPosition.Middle, delegate
					{
						GameManager.Instance.DestroyTutorialArrow();
						TutorialManager.Instance.SetExtTutorialClear(1250, whenEnd);
					}, false);
				}
				else
				{
					ActionUtility.SafeInvoke(whenEnd);
				}
			}, false);
		}
		else
		{
			ActionUtility.SafeInvoke(whenEnd);
		}
	}

    private void CheckMatchingCompleted(Action whenEnd)
    {
        // Runs at most once per Initialize, because the flag is set before any dialog and is only
        // reset in Initialize.
        if (this.matchingCompletedChecked)
        {
            ActionUtility.SafeInvoke(whenEnd);
            return;
        }
        this.matchingCompletedChecked = true;
        MpStatusModel mp_status = MpManager.Instance.mp_status;
        // Nothing is shown when there is no status, when the player is out of matching, or when
        // matching is already being prepared or entered.
        if (mp_status == null || MpUtility.IsOutOfMatching(mp_status.status))
        {
            ActionUtility.SafeInvoke(whenEnd);
        }
        else if (MenuManager.Instance.MatchingPreparing || MenuManager.Instance.MatchingEntered)
        {
            ActionUtility.SafeInvoke(whenEnd);
        }
        else if (mp_status.status == MpPlayStat.InRoom)
        {
            SoundManager.Instance.PlayOneShot(this.matchSuccessSe);
            DialogManager.Instance.ShowYesNoDialog(StringUtility.Dialogs.CoopMatchingCompletedDialog.Title, StringUtility.Dialogs.CoopMatchingCompletedDialog.Body, StringUtility.YES, StringUtility.NO, delegate
            {
                // Yes opens the coop view. No only records that matching was entered, which stops
                // the prompt from showing again.
                this.CreateDungeonListView(GameUtility.HomeDungeonType.Coop, 0, true);
                ActionUtility.SafeInvoke(whenEnd);
            }, delegate
            {
                MenuManager.Instance.OnMatchingEntered();
                ActionUtility.SafeInvoke(whenEnd);
            }, true, 0);
        }
        else
        {
            ActionUtility.SafeInvoke(whenEnd);
        }
    }

    private void InitTutorialCoop11()
    {
		// Computed on each Initialize. CheckCoop11Tutorial later reads it and clears it.
		if (GameManager.Instance.needBackToMapUI && !TutorialManager.Instance.IsExtTutorialClear(1410))
		{
			this.requestCoop11Tutorial = true;
		}
		else
		{
			this.requestCoop11Tutorial = false;
		}
	}

	private void CheckCoop11Tutorial(Action whenEnd)
	{
		if (this.requestCoop11Tutorial)
		{
			// The flag is cleared before the images show, so the tutorial is requested once per
			// Initialize. It is marked clear only when the dialog reports true.
			this.requestCoop11Tutorial = false;
			int id = 1410;
			DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(id), false, GameUtility.DialogPosition.Middle, delegate (bool result)
			{
                if (result)
                {
                    TutorialManager.Instance.SetExtTutorialClear(id, whenEnd);
                }
                else {
                    ActionUtility.SafeInvoke(whenEnd);
                }
			}, false, true);
		} else {
			ActionUtility.SafeInvoke(whenEnd);
		}
	}

	/// <summary>
	/// Does something only during the tutorial. It locks every tab and the back action, then
	/// unlocks only what the current tutorial state allows.
	/// </summary>
	private void CheckTutorial()
	{
		if (!GameManager.Instance.IsPlayTutorial)
		{
			return;
		}
		GameManager gameMan = GameManager.Instance;
		gameMan.OnTabLockAll();
		gameMan.OnBackLock();
		if (gameMan.IsTutorialState(GameUtility.TutorialStateNew.RuleExplain))
		{
			int mStone = UserManager.Instance.MStone;
			int stoneReduction = 5;
			// The stone count is lowered by 5 for the explanation, with a floor of zero. For
			// example, 12 becomes 7 and 3 becomes 0. The captured value is restored after the
			// dialog.
			UserManager.Instance.SetStone((mStone <= stoneReduction) ? 0 : (mStone - stoneReduction));
			DialogManager.Instance.ShowTutorialImages(new int[]
			{
				10003,
				10004,
				10005,
				10006,
				10007,
				10008
			}, false, GameUtility.DialogPosition.Middle, delegate (bool result)
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Tutorial.TUTORIAL_GIVE_STONE_EXPLAIN, StringUtility.OK, delegate
				{
					UserManager.Instance.SetStone(mStone);
					gameMan.OffTabLock(GameUtility.TabType.Gacha);
				}, true, true);
			}, true, false);
		}
		else if (gameMan.IsTutorialState(GameUtility.TutorialStateNew.DeckEdit))
		{
			MenuManager.Instance.ShowAfterGachaTutorialDialog(delegate
			{
				gameMan.FinishTutorial(GameUtility.TutorialStateNew.DeckEdit);
				gameMan.OffTabLock(GameUtility.TabType.Monster);
			});
		}
		else if (gameMan.IsTutorialState(GameUtility.TutorialStateNew.DeckEditDone2))
		{
			gameMan.FinishTutorial(GameUtility.TutorialStateNew.StartToBreakDungeon);
			gameMan.DestroyTutorialArrow();
		}
		else if (gameMan.IsTutorialState(GameUtility.TutorialStateNew.Naming))
		{
			MenuManager.Instance.TutorialNameInput(delegate
			{
				this.FinishTutorial();
			});
		}
	}

	/// <summary>
	/// When the box is over the limit, the dialog is shown and whenEnd is not called. For example,
	/// 105 units with a maximum of 100 passes 5.
	/// </summary>
	private void CheckUnitBoxLimit(Action whenEnd)
	{
		int unitCount = UserManager.Instance.User.UnitCount;
		int monMax = UserManager.Instance.User.MonMax;
		if (unitCount > monMax)
		{
			DialogManager.Instance.ShowUnitBoxLimitDialog(unitCount - monMax, UnitBoxLimitType.Dungeon, true);
		}
		else if (whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// Loads bundles for every unit in the latest gacha result. On failure, the retry dialog calls
	/// this method again with the same whenEnd.
	/// </summary>
	private void LoadUnitAssetBundle(Action whenEnd)
	{
		GachaRunResultModel gachaResult = MenuManager.Instance.GachaResult;
		List<int> list = new List<int>();
		foreach (AddUnitModel addUnit in gachaResult.units)
		{
			list.Add(addUnit.mid);
		}
		this.AssetHelper.LoadUnitAssetBundleComplite(list, delegate (WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
		{
			DialogManager.Instance.Hide(delegate
			{
				if (rCode == WWW_RESULT.SUCCESS)
				{
					if (whenEnd != null)
					{
						whenEnd();
					}
				}
				else
				{
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, delegate
					{
						this.LoadUnitAssetBundle(whenEnd);
					}, false);
				}
			});
		});
	}

	private void CreateTeamView()
	{
		GameObject teamView = UnityEngine.Object.Instantiate<GameObject>(this.TeamViewPrefab);
		teamView.transform.parent = this.TeamViewRoot.transform;
		teamView.transform.localPosition = Vector3.zero;
		this.teamViewController = teamView.GetComponent<TeamViewController>();
		if (this.teamViewController != null)
		{
			this.teamViewController.SetUnitDetailViewDelegate(this.unitDetailViewDelegate);
			// The team view checks IsNotBusy, so it ignores actions while a navigation transition
			// animates.
			this.teamViewController.SetValidator(new Func<bool>(this.IsNotBusy));
		}
		this.teamViewAlphaAnimation = teamView.GetComponent<AlphaAnimationController>();
	}

	private void CreateMap()
	{
		GameObject mapObj = UnityEngine.Object.Instantiate<GameObject>(this.DungeonMapPrefab);
		mapObj.transform.parent = this.MapRoot.transform;
		mapObj.transform.localPosition = Vector3.zero;
		this.map = mapObj.GetComponent<DungeonMapViewController>();
	}

	/// <summary>
	/// Coop replaces the view above the category list, or is pushed if only one view is stacked.
	/// Other types push a dungeon list whose selection leads to CreateFloorListView.
	/// </summary>
	private void CreateDungeonListView(GameUtility.HomeDungeonType _type, int arg, bool animated)
	{
		if (_type == GameUtility.HomeDungeonType.Coop)
		{
			UIViewController coopTopView = MenuManager.Instance.CreateCoopTopView();
			this.hierarchy = MenuHomeViewController.ViewHierarchy.Coop;
			// When arg is 8, the mask is not shown, so the coop transition runs without it.
			if (arg == 8)
			{
				// NOP
			}
			else
			{
				this.ShowViewMask();
			}
			if (2 <= this.navigation.Count)
			{
				// Three or more views means a floor list may have zoomed the map, so zoom is reset
				// before it is replaced.
				if (3 <= this.navigation.Count)
				{
					this.map.OffZoom(animated);
				}
				// The index Count - 1 targets the top view, so the view count stays the same.
				this.navigation.ChangeViewController(coopTopView, Vector3.zero, animated, this.navigation.Count - 1, new Action(this.OnEnterCoop));
			}
			else
			{
				this.navigation.PushViewController(coopTopView, arg, Vector3.zero, animated, animated, null, new Action(this.OnEnterCoop));
			}
		}
		else
		{
			GameObject listView = MenuFactory.Instance.CreateDungeonListView();
			DungeonListController ctl = listView.GetComponent<DungeonListController>();
			ctl.SetUp(this.headerView, _type, new Action<int, bool>(this.CreateFloorListView));
			this.hierarchy = MenuHomeViewController.ViewHierarchy.Dungeon;
			this.navigation.PushViewController(ctl, Vector3.zero, animated, null);
		}
	}

	private void CreateFloorListView(int dungeonId, bool animated)
	{
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId, false);
		// Zooms the shared map to the dungeon's position. BackMessage and Finish undo this with
		// OffZoom.
		this.map.OnZoom(new Vector2((float)dungeon.posX, (float)dungeon.posY), animated);
		GameObject listView = MenuFactory.Instance.CreateFloorListView(dungeonId);
		FloorListController ctl = listView.GetComponent<FloorListController>();
		ctl.SetUp(this.headerView);
		this.hierarchy = MenuHomeViewController.ViewHierarchy.Floor;
		this.navigation.PushViewController(ctl, Vector3.zero, animated, null);
	}

	private void OnHomeTabFinish()
	{
		MenuManager.Instance.OnCoopLeave();
		this.FinishHideAnimation();
	}

	private void OnEnterCoop()
	{
		// Hides the map, header and team view under the coop screen.
		this.SetDungeonViewVisible(false);
		this.HideViewMask();
		MenuManager.Instance.OnCoopEnter();
	}

	private void OnLeaveCoop()
	{
		this.HideViewMask();
		MenuManager.Instance.OnCoopLeave();
	}

	private void ShowViewMask()
	{
		this.viewMask.Show(null);
	}

	private void HideViewMask()
	{
		this.viewMask.Hide(null);
	}

	private void HideViewMaskImmediately()
	{
		if (this.viewMask != null)
		{
			this.viewMask.HideImmediately();
		}
	}

	private bool IsNotBusy()
	{
		return !this.navigation.IsViewAnimPlaying();
	}

	private void FinishTutorial()
	{
		// Sends a tracking event, resets LastSelectedDungId, and returns to the home tab, which
		// runs Initialize again.
		Partytrack.sendEvent(24294);
		GameManager.Instance.LastSelectedDungId = 0;
		GameManager.Instance.GoToTab(GameUtility.TabType.Home);
	}
}
