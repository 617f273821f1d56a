/*
 * Supports the menu screen with several related jobs: it counts mail bonuses not yet received,
 * clears cached request results, runs the AP recovery dialogs and server calls, and restores saved
 * menu state through SaveManager into fields that the getters read later. It also works out badge
 * counts for exploration, unit box space and missions, and shows one-time ext tutorials that end
 * by calling a caller's whenEnd. It caches derived data and rebuilds it on demand: the unconfirmed
 * mission list is recomputed once its stored deadline passes, skill counts are rebuilt when their
 * dictionary is empty, and the guerrilla attribute is refreshed by a countdown timer. The Load*
 * methods must run before the members that read their fields.
 */
#pragma warning disable 0219

using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate {
	/// <summary>
	/// Adds up the ApDrug bonus counts of every mail that has a bonus not yet received; returns 0
	/// when mails is null or holds no such mail.
	/// </summary>
	public int GetReceivableApDrugCount() {
		var count = 0;
		if(this.mails != null) {
			var it = this.mails.GetEnumerator();
			while(it.MoveNext()) {
				if (it.Current.Value.HasBonus) {
					if (!it.Current.Value.HasReceived) {
						count += it.Current.Value.GetBonusCount(GameUtility.LoginBonusType.ApDrug);
					}
				}
			}
		}
		return count;
	}
	/// <summary>
	/// Uses the same filter as GetReceivableApDrugCount but adds up BoxExpander bonus counts.
	/// </summary>
	public int GetReceivableBoxCount() {
		var count = 0;
		foreach(var mail in mails.Values) {
			if (mail.HasBonus) {
				if (!mail.HasReceived) {
					count += mail.GetBonusCount(GameUtility.LoginBonusType.BoxExpander);
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Pushes each mail that has a bonus not yet received onto the caller's stack. The stack is not
	/// cleared here, so anything already in it stays below the pushed mails.
	/// </summary>
	public void GetReceivableBonusMails(Stack<MailModel> empty_stack) {
		if(this.mails != null) {
			var it = this.mails.GetEnumerator();
			while(it.MoveNext()) {
				if (it.Current.Value.HasBonus) {
					if (!it.Current.Value.HasReceived) {
						empty_stack.Push(it.Current.Value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewinds the last real-time data check stamp to GameUtility.VERY_OLD_DATE_TIME; ResetMail
	/// calls this right after emptying mails.
	/// </summary>
	private void ResetMailCheckTimer() {
		this.lastRTDataCheckedAt = GameUtility.VERY_OLD_DATE_TIME;
	}

	public void ClearWWWRequestRTDataCache() {
		wwwRequestCacheUserRTData.Clear();
	}

	/// <summary>
	/// Always clears the real-time data cache, the four reward and room-status request caches and
	/// the recommend-unit cache, then reloads the sort type. The mail dictionary and its check
	/// timer are reset only when onResetMail is true.
	/// </summary>
	public void ClearCache(bool onResetMail = false) {
		ClearWWWRequestRTDataCache();
		this.cacheRequestBattleGetReward.Clear();
		this.cacheRequestClassGetReward.Clear();
		this.cacheRequestGuildGetReward.Clear();
		this.cacheRequestMpRoomStatus.Clear();
		this.ClearCacheRecommendUnit();
		LoadSortType();
		if(onResetMail) {
			ResetMail();
		}
	}

	/// <summary>
	/// Empties mails and rewinds the check stamp together, so the cleared mail list and the timer
	/// stay in step.
	/// </summary>
	public void ResetMail() {
		this.mails.Clear();
		this.ResetMailCheckTimer();
	}

	public void ClearCacheRecommendUnit() {
		cacheRequestGachaGetRecommendUnit.Clear();
	}

	/// <summary>
	/// Shows the 1030 tutorial only while it is not cleared and at least one mail is unread;
	/// otherwise whenEnd runs at once. whenEnd may be null.
	/// </summary>
	public void CheckMailTutorial(Action whenEnd) {
		if(!TutorialManager.Instance.IsExtTutorialClear(1030) && 0 < GetUnreadMailCount()) {
			MailTutorial(whenEnd);
		} else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}

	private void MailTutorial(Action whenEnd) {
		// On a true result the tutorial is marked cleared and whenEnd is handed to
		// SetExtTutorialClear. On false, whenEnd runs directly and the tutorial stays uncleared,
		// so a later CheckMailTutorial can show it again.
		DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1030), false, GameUtility.DialogPosition.Middle, (result) => {
			if(result) {
				TutorialManager.Instance.SetExtTutorialClear(1030, whenEnd);
			} else {
				if(whenEnd != null) {
					whenEnd();
				}
			}
		}, false, true);
	}

	/// <summary>
	/// Chooses one of three paths. With AP at max, a GetApPur value of 3 or more only shows an
	/// informational dialog, while a lower value offers stone recovery alone. Outside the Gvm
	/// period an error is shown. Otherwise a three-button dialog offers back, drug and stone.
	/// </summary>
	public void ShowApRecoverDialog(Action whenLackOfStone) {
		var explain = string.Empty;
		if(GuildManager.Instance.IsApMax()) {
			if(GuildManager.Instance.GetApPur() >= 3) {
				var message = string.Format(StringUtility.AP_RECOVER_ERROR_FULL_WITH_NUM, UnityUtility.NumString(UserManager.Instance.GetApDrugInView()));
				DialogManager.Instance.ShowSimpleDialog(message, StringUtility.YES);
				return;
			}

			explain = string.Format(StringUtility.AP_RECOVER_EXPLAIN_ALREADY_3AP, GameUtility.COST_RECOVER_AP_STONE);
			DialogManager.Instance.ShowYesNoDialog(StringUtility.AP_RECOVER_TITLE, explain, StringUtility.YES, StringUtility.NO, () => {
				ApRecoverByStone(null, whenLackOfStone);
			});
			return;

		} else if(!UserManager.Instance.IsGvmPeriod()) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.AP_RECOVER_ERROR_OUT_OF_TERM, StringUtility.YES);
		} else {
			explain = string.Format(StringUtility.AP_RECOVER_EXPLAIN, GameUtility.COST_RECOVER_AP_STONE, UserManager.Instance.GetApDrugInView());
			// UserManager.Instance.ApDrugConsumable() is passed as one of the dialog flags. The
			// drug action goes straight to ApRecover(true, null), and the stone action asks for a
			// second confirmation before ApRecoverByStone.
			DialogManager.Instance.Show3ButtonDialog(StringUtility.AP_RECOVER_TITLE, explain, StringUtility.BACK, StringUtility.DRUG_NAME, StringUtility.STONE_NAME, true, UserManager.Instance.ApDrugConsumable(), true, null, (() => {
				ApRecover(true, null);
			}), (() => {
				var message = string.Format(StringUtility.Dialogs.StoneRecoverDialog.ConsumeStoneConfirmBody, GameUtility.COST_RECOVER_AP_STONE);
				DialogManager.Instance.ShowYesNoDialog(StringUtility.Dialogs.StoneRecoverDialog.ConsumeStoneConfirmTitle, message, StringUtility.YES, StringUtility.NO, () => {
					ApRecoverByStone(null, whenLackOfStone);
				});
			}), true);
		}
	}

	/// <summary>
	/// attempt is declared as null first so the lambda can call itself from the retry dialog. The
	/// first request passes retry = false and every retry passes true, and that flag is forwarded
	/// to RequestRecoverAp.
	/// </summary>
	public void ApRecover(bool useDrug, Action whenRecovered) {
		Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			GuildManager.Instance.RequestRecoverAp(useDrug, () => {
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowSimpleDialog(StringUtility.AP_RECOVER_SUCCESS, StringUtility.YES, whenRecovered);
				});
			}, (WWW_ERROR_CODE errorCode) => {
				DialogManager.Instance.Hide(() => {
					// These three error codes clear WWWManager, show a fatal error and send the
					// player back to the title. Any other code offers a retry that runs
					// attempt(true) again.
					if(errorCode == WWW_ERROR_CODE.GvmApFull || errorCode == WWW_ERROR_CODE.RecoverStaminaLackOfMstone || errorCode == WWW_ERROR_CODE.RecoverApLackOfDrug) {
						WWWManager.Instance.Clear();
						DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
							SceneManager.Instance.GoToTitle();
						});
					} else {
						DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
							attempt(true);
						});
					}
				});
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// Checks the stone balance before sending anything. When it is too low, only the purchase
	/// prompt appears, and its Yes button runs whenLackOfStone. Otherwise the request goes out with
	/// useDrug false.
	/// </summary>
	public void ApRecoverByStone(Action whenRecovered, Action whenLackOfStone) {
		if(!UserManager.Instance.StoneConsumable(GameUtility.COST_RECOVER_AP_STONE)) {
			DialogManager.Instance.ShowYesNoDialog(StringUtility.DIALOG_LACK_OF_MSTONE_TITLE, StringUtility.DIALOG_LACK_OF_MSTONE_EXPLAIN, StringUtility.PURCHASE_MSTONE_YES, StringUtility.NO, whenLackOfStone);
		} else {
			ApRecover(false, whenRecovered);
		}
	}

	public void LoadExploreIndex() {
		// The selected explore index is stored through SaveManager; SaveExploreIndex writes the
		// same field back.
		selectedExpoloreIndex = SaveManager.Instance.LoadExploreIndex();
	}
	private void SaveExploreIndex() {
		SaveManager.Instance.SaveExploreIndex(this.selectedExpoloreIndex);
	}
	public void LoadExplore() {
		// Allocates EXPLORE_NUM_MAX slots and fills slot i from saved number i + 1, so slot 0
		// comes from save 1. The null checks elsewhere skip slots that hold no state.
		explore = new ExploreStateModel[GameUtility.EXPLORE_NUM_MAX];
		for(int i = 0; i < explore.Length; ++i) {
			explore[i] = SaveManager.Instance.LoadExplore(i + 1);
		}
	}
	/// <summary>
	/// Takes a zero-based index and returns false when it is out of range. Otherwise it compares
	/// EXPLORE_UNLOCK_RANK[index] with the user's Lv: if that entry is 10, a level 9 user gets
	/// false and a level 10 user gets true.
	/// </summary>
	public bool IsExploreUnlocked(int index) {
		if(index < 0 || GameUtility.EXPLORE_NUM_MAX <= index) {
			return false;
		}
		var rank = UserManager.Instance.User.Lv;
		return GameUtility.EXPLORE_UNLOCK_RANK[index] <= rank;
	}
	/// <summary>
	/// Matches a slot's muid directly and returns false while explore has not been loaded.
	/// </summary>
	public bool IsExploring(int uid) {
		if(explore == null) {
			return false;
		}
		foreach(var item in explore) {
			if(item == null) {
				continue;
			}
			if(item.muid == uid) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Resolves each slot's muid through the user's units and matches on the unit's Id. Slots whose
	/// unit is not found are skipped.
	/// </summary>
	public bool IsExploringWithId(int id) {
		if(explore == null) {
			return false;
		}
		var user = UserManager.Instance.User;
		foreach(var item in explore) {
			if(item == null) {
				continue;
			}
			var unit = user.GetUnit(item.muid);
			if(unit == null) {
				continue;
			}
			if(unit.Id == id) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns 0 during the tutorial, before LoadExplore, or while ext tutorial 1010 is not
	/// cleared.
	/// </summary>
	public int GetUnitNotificationCount() {
		if(GameManager.Instance.IsPlayTutorial) {
			return 0;
		}
		if(explore == null) {
			return 0;
		}
		if(!TutorialManager.Instance.IsExtTutorialClear(1010)) {
			return 0;
		}
		var count = 0;
		for(int i = 0; i < explore.Length; i++) {
			var item = explore[i];
			if(item == null) {
				continue;
			}
			// A slot can add 0, 1 or 2: one when it has finished and one when its slot is unlocked
			// and idle.
			if(item.HasFinished) {
				count += 1;
			}
			// seq is 1-based and IsExploreUnlocked takes a 0-based index, hence seq - 1.
			if(IsExploreUnlocked(item.seq - 1) && !item.IsExploring) {
				count += 1;
			}
		}
		return count;
	}
	public int GetUnitBoxNotificationCount() {
		if(GameManager.Instance.IsPlayTutorial) {
			return 0;
		}
		var user = UserManager.Instance.User;
		// Gives the free unit box space, floored at 0: MonMax 100 with 103 units gives 0 instead
		// of -3.
		return Math.Max(user.MonMax - user.UnitCount, 0);
	}
	public void LoadNewsViewedAt() {
		// The time is saved as ticks and rebuilt into a DateTime here; SaveNewsViewedAt writes
		// Ticks back, so the two round-trip.
		this.newsViewedAt = new DateTime(SaveManager.Instance.LoadNewsViewedAt());
	}
	private void SaveNewsViewedAt() {
		SaveManager.Instance.SaveNewsViewedAt(this.newsViewedAt.Ticks);
	}
	public void LoadNewsMessageHash() {
		this.newsMessageHash = SaveManager.Instance.LoadNewsMessageHash();
	}
	private void SaveNewsMessageHash() {
		SaveManager.Instance.SaveNewsMessageHash(this.newsMessageHash);
	}
	private void LoadLoginDays() {
		this.loginDays = SaveManager.Instance.LoadLoginDays();
	}
	public void LoadLastInvitationCheckDay() {
		this.lastInvitaionCheckDay = SaveManager.Instance.LoadLastInvitationCheckDay();
	}
	private void LoadLastReceivableSlateReward() {
		this.lastReceivableSlateReward = SaveManager.Instance.LoadLastReceivableSlateReward();
	}
	private void LoadSlateRewardCheckLater() {
		this.slateRewardCheckLater = SaveManager.Instance.LoadSlateRewardCheckLater();
	}
	private void LoadLastGachaEventAt() {
		this.lastGachaEventAt = new DateTime(SaveManager.Instance.LoadLastGachaEventAt());
	}
	private void LoadLastTradeEventAt() {
		// Four trade event slots, indices 0 to 3, are each restored from stored ticks.
		for(int i=0; i<4; i++) {
			this.lastTradeEventAt[i] = new DateTime(SaveManager.Instance.LoadLastTradeEventAt(i));
		}
	}
	public void ClearLastInvitationCheckDay() {
		// Changes only the in-memory value; nothing is saved here.
		this.lastInvitaionCheckDay = 0;
	}
	private void LoadUserLvWhenCheckReleaseDungeon() {
		// Two separate levels are stored, one selected by true for the tab and one by false for
		// the button.
		userLvWhenCheckReleaseDungeonForTab = SaveManager.Instance.LoadUserLvWhenCheckReleaseDungeon(true);
		userLvWhenCheckReleaseDungeonForButton = SaveManager.Instance.LoadUserLvWhenCheckReleaseDungeon(false);
	}
	private void LoadLastPackageUpdateAt() {
        // Two package update slots are each restored from stored ticks.
        for (int i = 0; i < 2; i++) {
            this.lastPackageUpdateAt[i] = new DateTime(SaveManager.Instance.LoadLastPackageUpdateAt(i));
        }
	}
	private void LoadBpFever() {
        this.isBpFeverLast = SaveManager.Instance.LoadLastBpFeverFlag();
    }
    private void LoadVsTicketBet() {
        this.vsTicketBet = SaveManager.Instance.LoadVsTicketBet();
    }
	public void ResetNextCheckUpdateTime() {
		// DateTime(0) is the earliest DateTime, so any comparison with a current time sees the
		// next check as already due. The same holds for ResetNextCheckGvmNotificationTime.
		this.nextCheckUpdateTime = new DateTime(0);
	}
	public void ResetNextCheckGvmNotificationTime() {
		this.nextCheckGvmNotificationTime = new DateTime(0);
	}
	private void LoadDeckView() {
		deckViewSimple = SaveManager.Instance.LoadDeckView();
	}
	private void LoadLoginBonusStamina() {
		var deserialized = SaveManager.Instance.LoadLoginBonusStamina();
		// A null or empty saved string becomes DateTime.MinValue. Any real boundary from
		// GetPrevLoginBonusStaminaRecoverTime is later than that, so the bonus then counts as
		// recoverable unless stamina is at max.
		if(!string.IsNullOrEmpty(deserialized)) {
			this.loginBonusStaminaTime = GameUtility.ParseDate(deserialized);
		} else {
			this.loginBonusStaminaTime = DateTime.MinValue;
		}
	}
	private void LoadMission() {
		// Loads the three values that CheckMissionUpdated and UnconfirmedMission compare against.
		this.checkMissionLater = SaveManager.Instance.LoadCheckMissionLater();
		this.lastMissionCount = SaveManager.Instance.LoadLastMissionCount();
		this.confirmedMissions = SaveManager.Instance.LoadConfirmedMissions();
	}
	public int GetMissionCountInView() {
		if(GameManager.Instance.IsPlayTutorial) {
			return 0;
		}
		// The badge count is missions achieved but not received plus unconfirmed ones, and 0
		// during the tutorial.
		return UserManager.Instance.AchievedMissionWithoutReceivedCount + GetUnconfirmedMissionCount();
	}
	public int GetAchievedMissionWithoutReceivedCount() {
		if(GameManager.Instance.IsPlayTutorial) {
			return 0;
		}
		return UserManager.Instance.AchievedMissionWithoutReceivedCount;
	}
	public int GetUnconfirmedMissionCount() {
		if(GameManager.Instance.IsPlayTutorial) {
			return 0;
		}
		return this.UnconfirmedMission.Count;
	}
	/// <summary>
	/// Keeps a cached list and rebuilds it only once unconfirmedMissionUpdateAt has passed. While
	/// rebuilding, the deadline starts at MaxValue and drops to the earliest BeginAt of a mission
	/// that has not started and the earliest EndAt of a non-endless, in-term, unconfirmed mission.
	/// For example, at 9:00 with one mission starting at 10:00 and another ending at 12:00, the
	/// next rebuild happens at 10:00.
	/// </summary>
	List<int> UnconfirmedMission {
		get {
			var now = WWWManager.Instance.Now;
			if(this.unconfirmedMissionUpdateAt <= now) {
				this.unconfirmedMissionUpdateAt = DateTime.MaxValue;
				this.unconfirmedMission.Clear();
				var missionInProgress = UserManager.Instance.MissionInProgress;
				if(missionInProgress != null) {
					for(int i = 0; i < missionInProgress.Count; ++i) {
						var id = missionInProgress[i];
						var mission = MasterManager.Instance.GetMission(id);
						var status = MissionHelper.GetTermStatus(mission, now);
						// Missions outside a valid term stay out of the list, and only BeforeTerm
						// ones can move the deadline.
						if(!status.IsValid()) {
							if(status == TermStatus.BeforeTerm && mission.BeginAt < this.unconfirmedMissionUpdateAt) {
								this.unconfirmedMissionUpdateAt = mission.BeginAt;
							}
						} else if (!confirmedMissions.Contains(id)) {
							unconfirmedMission.Add(id);
							if(status == TermStatus.InTerm && ! mission.IsEndless && mission.EndAt < unconfirmedMissionUpdateAt) {
								unconfirmedMissionUpdateAt = mission.EndAt;
							}
						}
					}
				}
			}
			return this.unconfirmedMission;
		}
	}
	/// <summary>
	/// Stays silent when the player earlier chose later and the achieved count has not changed.
	/// Otherwise it prompts only when the count is above 0 and differs from LastMissionCount. No
	/// records that count and sets CheckMissionLater, so the same count is not asked about again.
	/// Yes opens the mission list without calling whenEnd.
	/// </summary>
	public void CheckMissionUpdated(Action whenEnd) {
		if(GameManager.Instance.IsPlayTutorial) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		var achieved_mission_count = UserManager.Instance.AchievedMissionWithoutReceivedCount;
		if(this.CheckMissionLater && this.LastMissionCount == achieved_mission_count) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		if(0 < achieved_mission_count && this.LastMissionCount != achieved_mission_count) {
			DialogManager.Instance.ShowYesNoDialog(StringUtility.MISSION_RECEIVABLE_TITLE, StringUtility.MISSION_RECEIVABLE_EXPLAIN, StringUtility.YES, StringUtility.NO, () => {
				GotoMissionList();
			}, () => {
				this.CheckMissionLater = true;
				this.LastMissionCount = achieved_mission_count;
				if(whenEnd != null) {
					whenEnd();
				}
			});
		} else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}
	public bool HasConfirmed(int missionId) {
		return confirmedMissions.Contains(missionId);
	}
	/// <summary>
	/// A rebuild is needed when any received mission is still in confirmedMissions, or when any
	/// achieved or in-progress id is missing from it. The three checks stop at the first hit, and a
	/// fetched list is reused in the rebuild below.
	/// </summary>
	public void UpdateConfirmedMissions() {
		var needUpdate = false;
		UserAchievedMisModel[] achievedMissions = null;
		List<int> progressMissions = null;

		foreach(var receivedMission in UserManager.Instance.ReceivedMission) {
			if(confirmedMissions.Contains(receivedMission.id)) {
				needUpdate = true;
				break;
			}
		}

		if(!needUpdate) {
			achievedMissions = UserManager.Instance.AchievedMission;
			foreach(var achievedMission in achievedMissions) {

				var isConfirmed = false;
				foreach(var confirmedMissionId in confirmedMissions) {
					if(confirmedMissionId == achievedMission.id) {
						isConfirmed = true;
						break;
					}
				}

				if(!isConfirmed) {
					needUpdate = true;
					break;
				}
			}
		}

		if(!needUpdate) {
			progressMissions = UserManager.Instance.MissionInProgress;
			foreach(var progressMission in progressMissions) {

				var isConfirmed = false;
				foreach(var confirmedMissionId in confirmedMissions) {
					if(confirmedMissionId == progressMission) {
						isConfirmed = true;
						break;
					}
				}

				if(!isConfirmed) {
					needUpdate = true;
					break;
				}
			}
		}

		// The rebuild refills confirmedMissions from the achieved ids followed by the in-progress
		// ids, then saves them.
		if(needUpdate) {
			confirmedMissions.Clear();

			if(achievedMissions == null) {
				achievedMissions = UserManager.Instance.AchievedMission;
			}

			foreach(var achievedMission in achievedMissions) {
				confirmedMissions.Add(achievedMission.id);
			}

			if(progressMissions == null) {
				progressMissions = UserManager.Instance.MissionInProgress;
			}

			foreach(var progressMissionId in progressMissions) {
				confirmedMissions.Add(progressMissionId);
			}

			SaveManager.Instance.SaveConfirmedMissions(confirmedMissions);
		}
	}
	public void RenewalMissionCount() {
		// Setting the stamp to now makes UnconfirmedMission rebuild on its next read.
		// GetMissionCountInView reads it on the next line, so this order is required for
		// LastMissionCount to use fresh data.
		this.unconfirmedMissionUpdateAt = WWWManager.Instance.Now;
		this.LastMissionCount = GetMissionCountInView();
		this.CheckMissionLater = false;
	}
	private void CheckMissionInProgress(bool skip, Action whenEnd) {
		// Returns at once when skip is set, when no mission is in progress, or when a request is
		// already loading.
		if(skip || UserManager.Instance.MissionInProgressCount == 0) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		if(WWWManager.Instance.IsLoading) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			// Every success path, including a null response or an empty sorted list, hides the
			// loading dialog and then calls whenEnd.
			this.RequestMissionUser(MissionListType.InProgress, (res) => {
				DialogManager.Instance.Hide(() => {
					if(res == null) {
						if(whenEnd != null) {
							whenEnd();
						}
						return;
					}
					var missions = MissionHelper.GetSortedMissionProgress(UserManager.Instance.MissionInProgress, true);
					if(missions == null || missions.Count == 0) {
						if(whenEnd != null) {
							whenEnd();
						}
						return;
					}
					if(whenEnd != null) {
						whenEnd();
					}
				});
			}, (WWW_ERROR_CODE errorCode) => {
				DialogManager.Instance.Hide(() => {
					// whenEnd is passed to the retry dialog as its other action, next to retrying
					// with attempt(true).
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						attempt(true);
					}, whenEnd);
				});
			}, retry);
		};
		attempt(false);
	}
	/// <summary>
	/// Uses the same retry pattern as CheckMissionInProgress but requests the All list. On success,
	/// whenEnd runs through Hide's callback.
	/// </summary>
	public void UpdateUserMission(Action whenEnd) {
		Action<bool> attempt = null;
		attempt = (retry) => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);
			this.RequestMissionUser(MissionListType.All, (res) => {
				DialogManager.Instance.Hide(whenEnd);
			}, (WWW_ERROR_CODE errorCode) => {
				DialogManager.Instance.Hide(() => {
					DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
						attempt(true);
					}, whenEnd);
				});
			}, retry);
		};
		attempt(false);
	}
	public void CheckDateChanged(Action whenEnd) {
		// Once NextReloadTime has passed and no request is loading, the player is sent to the
		// title, and whenEnd is not called on that path.
		if(!WWWManager.Instance.IsLoading && UserManager.Instance.NextReloadTime < WWWManager.Instance.Now) {
			DialogManager.Instance.ShowSimpleDialog(StringUtility.RELOAD_DATA_MESSAGE, StringUtility.OK, () => {
				SceneManager.Instance.GoToTitle();
			});
		} else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}
	/// <summary>
	/// Stores wrappers in the object's shared callback fields, so each call replaces what an
	/// earlier one stored. whenSuccess only assigns successCallback and does not run it. A null
	/// _whenSuccess or _whenFailed leaves the matching field untouched.
	/// </summary>
	public void RequestSubAttrSetting(SubAttrSettingRequestParams parameters, Action _whenSuccess, Action<WWW_ERROR_CODE> _whenFailed, bool retry) {
		var wwwManager = WWWManager.Instance;
		this.whenSuccess = (op) => {
			if(_whenSuccess != null) {
				this.successCallback = () => {
					_whenSuccess();
				};
			}
		};
		if(_whenFailed != null) {
			this.failedCallBack = (WWW_ERROR_CODE errCode) => {
				_whenFailed(errCode);
			};
		}
		if(retry) {
			// A retry hands this object back to WWWManager without building a new operation or
			// setting params again.
			wwwManager.Retry(this);
		} else {
			var op = WWWManager.GetOperation<WWWSubAttrSettingOperation>(this, this);
			op.SetParams(parameters);
			wwwManager.SetOperation(op);
			wwwManager.StartOperations(this);
		}
	}
	public void CheckTradeTutorial(Action whenEnd) {
		if(GameManager.Instance.IsPlayTutorial) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		// Shows the 1220 tutorial only while it is not cleared; the tutorial check is skipped
		// entirely while the main tutorial is playing.
		if(!TutorialManager.Instance.IsExtTutorialClear(1220)) {
			TradeTutorial(whenEnd);
		} else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}
	void TradeTutorial(Action whenEnd) {
		DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1220), false, GameUtility.DialogPosition.Middle, (result) => {
			if(result) {
				TutorialManager.Instance.SetExtTutorialClear(1220, whenEnd);
			} else {
				if(whenEnd != null) {
					whenEnd();
				}
			}
		}, false, true);
	}
	public void CheckPremiumGachaTutorial(Action whenEnd) {
		if(GameManager.Instance.IsPlayTutorial) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		// When 1210 is not cleared and PremiumGachaFlag is 1, it is marked cleared with no
		// callback and whenEnd runs right away. Otherwise the images are shown, and the return
		// keeps whenEnd from running twice.
		if(!TutorialManager.Instance.IsExtTutorialClear(1210)) {
			if(this.PremiumGachaFlag == 1) {
				TutorialManager.Instance.SetExtTutorialClear(1210, null);
			} else {
				PremiumGachaTutorial(whenEnd);
				return;
			}
		}
		if(whenEnd != null) {
			whenEnd();
		}
	}
	void PremiumGachaTutorial(Action whenEnd) {
		DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1210), false, GameUtility.DialogPosition.Middle, (result) => {
			if(result) {
				TutorialManager.Instance.SetExtTutorialClear(1210, whenEnd);
			} else {
				if(whenEnd != null) {
					whenEnd();
				}
			}
		}, false, true);
	}
	public void CheckAwakenTutorial(Action whenEnd) {
		if(GameManager.Instance.IsPlayTutorial) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		// Uses the same flow as CheckTradeTutorial but for ext tutorial 1280.
		if(!TutorialManager.Instance.IsExtTutorialClear(1280)) {
			AwakenTutorial(whenEnd);
		} else {
			if(whenEnd != null) {
				whenEnd();
			}
		}
	}
	void AwakenTutorial(Action whenEnd) {
		DialogManager.Instance.ShowTutorialImages(TutorialManager.GetExtTutorialAssetIds(1280), false, GameUtility.DialogPosition.Middle, (result) => {
			if(result) {
				TutorialManager.Instance.SetExtTutorialClear(1280, whenEnd);
			} else {
				if(whenEnd != null) {
					whenEnd();
				}
			}
		}, false, true);
	}
	public void CheckAdvertisementDialog(Action whenEnd) {
		if(GameManager.Instance.IsPlayTutorial) {
			if(whenEnd != null) {
				whenEnd();
			}
			return;
		}
		// Passes all current Advertisement dialogs together with whenEnd to ShowDialogModel.
		DialogManager.Instance.ShowDialogModel(DialogManager.Instance.GetCurrentDialogs(GameUtility.DialogType.Advertisement), whenEnd, false);
	}

	public void ShowAfterGachaTutorialDialog(Action whenEnd) {
		// Shows the fixed image id 10009 and calls whenEnd whatever the result.
		DialogManager.Instance.ShowTutorialImages(new int[]{10009}, false, GameUtility.DialogPosition.Middle, (result) => {
			if(whenEnd != null) {
				whenEnd();
			}
		}, true, true);
	}

	void UpdateGuerrilla() {
		if(GameManager.Instance.IsTutorial()) {
			return;
		}
		var um = UserManager.InstanceAsIs;
		if(um == null || um.User == null) {
			return;
		}
		// The countdown runs from 30 to 0, so the attribute is recomputed on one call in every 31.
		// Nothing runs during the tutorial or before user data exists.
		if(0 < this.guerrilaUpdateTimer) {
			--this.guerrilaUpdateTimer;
		} else {
			this.guerrilaUpdateTimer = 30;
			var now = WWWManager.Instance.Now;
			this.guerrillaAttr = GetGuerrillaAttr(now, um.User.Lv);
		}
	}

	GameUtility.Attr GetGuerrillaAttr(DateTime now, int userLv) {
		if(GameManager.Instance.IsTutorial()) {
			return GameUtility.Attr.None;
		}
		var mm = MasterManager.InstanceAsIs;
		var um = UserManager.InstanceAsIs;
		if(mm == null || um == null) {
			return GameUtility.Attr.None;
		}
		var userGroup = um.UserGroup;
		var list = mm.GetDungeonList(GameUtility.DungeonType.Guerrilla);
		// Takes the first Guerrilla dungeon in list order that is within its dates, matches the
		// weekday and user group, and is open at the user's level. When several qualify, list
		// order decides which one wins.
		foreach(var dungeon in list) {
			if(now < dungeon.BeginAt || dungeon.EndAt <= now) {
				continue;
			}
			if(!GameUtility.IsTargetWeek(dungeon.dwDay, now.DayOfWeek)) {
				continue;
			}
			if(!GameUtility.IsTargetGuerrilla(dungeon.dwDay, userGroup, now)) {
				continue;
			}
			if(userLv < dungeon.openLv) {
				continue;
			}
			const int Offset = 1200001;
			// The attribute is the dungeon id minus 1200001: id 1200003 gives (GameUtility.Attr)2.
			// Attr.None is returned when no dungeon qualifies.
			return (GameUtility.Attr)(dungeon.id - Offset);
		}
		return GameUtility.Attr.None;
	}
	public UITabController GetTab() {
		UITabController tab = null;
		// Returns null when no object carries the MenuTab tag.
		GameObject lobby = GameObject.FindGameObjectWithTag("MenuTab");
		if(lobby != null) {
			tab = lobby.GetComponent<UITabController>();
		}

		return tab;
	}

	public UITabBackButtonController GetTabBackButton() {
		GameObject backBtn = GameObject.FindGameObjectWithTag("MenuBackBtn");
		return backBtn.GetComponent<UITabBackButtonController>();
	}
	public GameObject GetMenuViews() {
		return GameObject.FindGameObjectWithTag("MenuViews");
	}
	public Dictionary<int, int> GetSkillCountDictionary(bool isAwaken) {
		// The counts are built lazily on the first request and again after ClearSkillCount.
		CheckSkillCountUpdate();
		return (isAwaken) ? skillCountDictionaryAwaken : skillCountDictionary;
	}
	public void ClearSkillCount() {
		skillCountDictionary.Clear();
		skillCountDictionaryAwaken.Clear();
	}
	void CheckSkillCountUpdate() {
		// Rebuilds only when the base dictionary is empty. Units that are not in the album and
		// units whose skill is 0 are skipped.
		if(skillCountDictionary.Count == 0) {
			var list = MasterManager.Instance.UnitList;
			for(int i = 0, cnt = list.Count; i < cnt; ++i) {
				var unitMaster = list[i];
				var skillId = unitMaster.skill;
				if(!unitMaster.IsAlbum || skillId == 0) {
					continue;
				}
				if(skillCountDictionary.ContainsKey(skillId)) {
					skillCountDictionary[skillId] += 1;
				} else {
					skillCountDictionary.Add(skillId, 1);
				}

				// The awaken dictionary counts the awakened skill for units with an unlocked
				// awaken dash, and the base skill otherwise. Example: two album units share skill
				// 5, and one has an unlocked dash with skill 9; the base dictionary is {5:2} and
				// the awaken dictionary is {5:1, 9:1}.
				var isAwakenDash = (unitMaster.IsAwakenDash && UnitUtility.IsAwakenUnitUnlocked(unitMaster.id));
				if(isAwakenDash) {
					var awakenUnit = MasterManager.Instance.GetAwakenUnit(unitMaster.id);
					var awakenSkillId = awakenUnit.skill;
					// An awakened skill of 0 adds nothing to either dictionary for that unit.
					if(awakenSkillId != 0) {
						if(skillCountDictionaryAwaken.ContainsKey(awakenSkillId)) {
							skillCountDictionaryAwaken[awakenSkillId] += 1;
						} else {
							skillCountDictionaryAwaken.Add(awakenSkillId, 1);
						}
					}
				} else {
					if(skillCountDictionaryAwaken.ContainsKey(skillId)) {
						skillCountDictionaryAwaken[skillId] += 1;
					} else {
						skillCountDictionaryAwaken.Add(skillId, 1);
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns true when the stored claim time is earlier than the latest 4/12/20 o'clock boundary.
	/// Being at max stamina blocks this unless ignoreStaminaMax is true, and the tutorial always
	/// blocks it.
	/// </summary>
	public bool LoginBonusStaminaRecoverable(bool ignoreStaminaMax = false) {
		if(GameManager.Instance.IsPlayTutorial) {
			return false;
		}
		if(!ignoreStaminaMax) {
			if(UserManager.Instance.IsStaminaMax) {
				return false;
			}
		}
		var now = WWWManager.Instance.Now;
		var prev = GetPrevLoginBonusStaminaRecoverTime(now);
		return this.loginBonusStaminaTime < prev;
	}
	/// <summary>
	/// Boundaries fall at 4, 12 and 20 o'clock. Before 4 it returns the previous day's 20:00
	/// through AddHours(-4), so 02:30 maps to yesterday 20:00 and 13:00 maps to 12:00 today.
	/// </summary>
	public DateTime GetPrevLoginBonusStaminaRecoverTime(DateTime now) {
		var h = now.Hour;
		var day = new DateTime(now.Year, now.Month, now.Day);
		var dt = default(DateTime);
		if(h < 4) {
			dt = day.AddHours(-4);
		} else if(h < 12) {
			dt = day.AddHours(4);
		} else if(h < 20) {
			dt = day.AddHours(12);
		} else {
			dt = day.AddHours(20);
		}
		return dt;
	}
	/// <summary>
	/// Returns the next boundary. After 20:00, AddHours(28) gives the next day's 04:00, so 21:15
	/// maps to tomorrow 04:00.
	/// </summary>
	public DateTime GetNextLoginBonusStaminaRecoverTime(DateTime now) {
		var h = now.Hour;
		var day = new DateTime(now.Year, now.Month, now.Day);
		var dt = default(DateTime);
		if(h < 4) {
			dt = day.AddHours(4);
		} else if(h < 12) {
			dt = day.AddHours(12);
		} else if(h < 20) {
			dt = day.AddHours(20);
		} else {
			dt = day.AddHours(28);
		}
		return dt;
	}
	public DateTime GetNextLoginBonusStaminaRecoverTime() {
		return GetNextLoginBonusStaminaRecoverTime(WWWManager.Instance.Now);
	}
	private void LoadDungeonFilter() {
		// The filter is rebuilt from its stored flag; SaveDungeonFilter writes Flag back.
		this.dungeonFilter = new DungeonFilterModel(SaveManager.Instance.LoadDungeonFilterFlag());
	}
	private void SaveDungeonFilter() {
		SaveManager.Instance.SaveDungeonFilterFlag(this.dungeonFilter.Flag);
	}
}
