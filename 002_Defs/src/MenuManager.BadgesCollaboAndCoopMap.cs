/*
 * Runs several menu-side features on the shared MenuManager: equipping unit badges, per-kind gacha
 * skip bits, a chain of premium login bonus dialogs, today's collaboration periods, and co-op (Mp)
 * map, stamp, lobby and room handling. Every server request here fills the class-wide whenSuccess,
 * successCallback and failedCallBack fields before it queues operations on WWWManager and starts
 * them. With retry set, a request installs the same handlers and calls Retry instead of building
 * new operations. A starting request therefore replaces the handlers of the one before it. Map
 * point changes are merged into savedMapPoints and written through SaveManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using Ext;

public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	#region 編成で選択しているユニットのユニークID
	/// <summary>
	/// Returns the badges of the unit picked in composition. If no unit matches
	/// compositionSelectedUserUnitId, it returns a fresh empty list, so callers can loop without a
	/// null check; changes to that list reach no unit.
	/// </summary>
	private List<BadgeModel> GetTargetBadges()
	{
		var unit = UserManager.Instance.User.GetUnit(this.compositionSelectedUserUnitId);
		if(unit != null)
		{
			return unit.Badges;
		}
		return new List<BadgeModel>();
	}
	#endregion

	#region ガチャ演出SKIPフラグ
	public bool HasGachaPutOff(Defs.GachaKind gacha)
	{
		// Each GachaKind owns one bit. For example, kind value 3 gives mask 1 << 3 = 8. Because 1
		// << n is an int shift, the count is taken modulo 32, so only kinds 0 to 31 get distinct
		// bits.
		return (gachaSkipFlags & (1 << (int)gacha)) != 0;
	}

	public void PutOffGacha(Defs.GachaKind gacha)
	{
		// Only sets the bit. Nothing in this file clears it.
		gachaSkipFlags |= 1 << (int)gacha;
	}
	#endregion

	/// <summary>
	/// The unit's EquipBadges changes only inside whenSuccess, after the server accepts the change.
	/// A failed request leaves the local unit as it was.
	/// </summary>
	public void RequestChangeEquipBadges(int muid, System.Collections.Generic.IList<int> equipBadgeIds, System.Action _whenSuccess, System.Action<WWW_ERROR_CODE> _whenFailed, bool retry)
	{
		WWWManager manager = WWWManager.Instance;
		this.whenSuccess = delegate (WWWOperation op) {
			var unit = UserManager.Instance.User.GetUnit(muid);
			// Copies into a new array, so later edits to the caller's list don't change the unit.
			var array = new int[equipBadgeIds.Count];
			equipBadgeIds.CopyTo(array, 0);
			unit.EquipBadges = array;
			
			if(_whenSuccess != null)
			{
				successCallback = delegate()
				{
					_whenSuccess();
				};
			}
		};

		if(_whenFailed != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
				_whenFailed(errCode);
			};
		}
		
		if(retry)
		{
			manager.Retry(this);
			return;
		}
		
		WWWChangeEquipBadgesOperation operation = WWWManager.GetOperation<WWWChangeEquipBadgesOperation>(this, this);
		operation.SetParams(muid, equipBadgeIds);
		manager.SetOperation(operation);
		manager.StartOperations(this);
	}

	/// <summary>
	/// Restores ptAssist from save data. SavePtAssist below writes it back.
	/// </summary>
	void LoadPtAssist()
	{
		this.ptAssist = SaveManager.Instance.LoadPtAssist();
		return;
	}

	void SavePtAssist()
	{
		SaveManager.Instance.SavePtAssist(this.ptAssist);
		return;
	}

	/// <summary>
	/// Linear search that returns the first cached item with this id, or null. marketListCache must
	/// be non-null before the call.
	/// </summary>
	private MarketItemModel GetMarketItem(int itemId)
	{
		for (var i = 0; i < this.marketListCache.Length; i++)
		{
			var model = this.marketListCache[i];
			if(model.id == itemId)
			{
				return model;
			}
		}
		return null;
	}

	/// <summary>
	/// Does nothing but call whenEnd unless a daily package was received. Otherwise it refreshes
	/// the market cache if needed and collects every cached item whose continuous bonus is
	/// receivable for its received-day count. It then hands that list to the dialog chain.
	/// </summary>
	private void CheckPremiumLoginBonus(bool retry, System.Action whenEnd)
	{
		if (!this.dailyPackageReceivedFlag)
		{
			ActionUtility.SafeInvoke(whenEnd);
			return;
		}

		this.UpdateMarketListCacheIfNeeded(false, false, () => {

			if (this.marketListCache != null)
			{
				// Allocated only when the first item qualifies. A null list at the end means there
				// is nothing to show, and the flag stays set.
				List<MarketItemModel> receivedBonuses = null;

				for (var i = 0; i < this.marketListCache.Length; i++)
				{
					var item = this.marketListCache[i];
					if(item.HasContinuousBonus)
					{
						var receivedDays = this.GetDailyPackageReceivedDays(item.id);
						if(item.IsContinuousBonusRecievable(receivedDays))
						{
							if(receivedBonuses == null)
							{
								receivedBonuses = new List<MarketItemModel>();
							}
							// Skips an id already collected, so the same item can't show two
							// dialogs.
							if(receivedBonuses.Find((MarketItemModel bonus) => {
								return bonus.id == item.id;
							}) == null)
							{
								receivedBonuses.Add(item);
							}
						}
					}
				}

				if (receivedBonuses == null)
				{
					ActionUtility.SafeInvoke(whenEnd);
					return;
				}

				this.ShowPremiumLoginBonus(receivedBonuses, whenEnd);
			}
			else
			{
				ActionUtility.SafeInvoke(whenEnd);
			}
		}, null);
	}
	
	/// <summary>
	/// Shows one dialog per call. It takes the first item, removes it from the list and recurses on
	/// YES. With two bonuses A and B, the path is dialog A, then dialog B, then an empty list,
	/// which clears dailyPackageReceivedFlag and calls whenEnd once. The caller's list is emptied
	/// in the process.
	/// </summary>
	private void ShowPremiumLoginBonus(List<MarketItemModel> receivedBonuses, System.Action whenEnd)
	{
		if (receivedBonuses.Count == 0)
		{
			this.dailyPackageReceivedFlag = false;
			ActionUtility.SafeInvoke(whenEnd);
			return;
		}

		var bonusData = receivedBonuses[0];
		receivedBonuses.RemoveAt(0);

		var days = this.GetDailyPackageReceivedDays(bonusData.id);
		var continueDays = bonusData.daily.days;
		// Stone text and mailbox text are joined by a newline when both apply. The description is
		// empty when neither does.
		var description = new StringBuilder();
		if(bonusData.ContinuousBonusContainsStone)
		{
			description.Append(StringUtility.Dialogs.PremiumLoginBonusDialog.Stone);
		}
		if(bonusData.ContinuousBonusContainsItem)
		{
			if(0 < description.Length)
			{
				description.Append("\n");
			}
			description.Append(StringUtility.Dialogs.PremiumLoginBonusDialog.MailBox);
		}

		// days fills two placeholders, followed by the package's total days and the description.
		// Their placement comes from the format string.
		var message = string.Format(StringUtility.Dialogs.PremiumLoginBonusDialog.ReceivedExplain, days, days, continueDays, description.ToString());
		DialogManager.Instance.ShowPremiumLoginBonusDialog(bonusData, StringUtility.Dialogs.PremiumLoginBonusDialog.Title, message, StringUtility.YES, () => {
			this.ShowPremiumLoginBonus(receivedBonuses, whenEnd);
		}, true);
	}

	/// <summary>
	/// An id of 0 means no bonus. Unlike CheckPremiumLoginBonus, this uses the market cache as it
	/// stands and does not refresh it. The single item goes through the same dialog chain, so the
	/// chain's end also clears dailyPackageReceivedFlag.
	/// </summary>
	public void ShowReceivedPremiumLoginBonus(int receivedBonusId, System.Action whenEnd)
	{
		if(receivedBonusId == 0)
		{
			ActionUtility.SafeInvoke(whenEnd);
			return;
		}
		if(this.marketListCache == null)
		{
			ActionUtility.SafeInvoke(whenEnd);
			return;
		}
		var bonusData = this.GetMarketItem(receivedBonusId);
		if(bonusData == null || !bonusData.HasContinuousBonus)
		{
			ActionUtility.SafeInvoke(whenEnd);
			return;
		}
		var list = new List<MarketItemModel>();
		list.Add(bonusData);

		this.ShowPremiumLoginBonus(list, whenEnd);
	}

	/// <summary>
	/// Rebuilds collaboPeriodsOfToday from master data, grouping by type only the periods that
	/// contain today. A type with no such period gets no key. This is a day-level filter;
	/// HasCollaboEvent checks the exact time.
	/// </summary>
	private void InitializeCollaboPeriod()
	{
		this.collaboPeriodsOfToday.Clear();
		var typeList = MasterManager.Instance.GetCollaboPeriodTypes();
		for (int i = 0; i < typeList.Count; i++)
		{
			var type = typeList[i];
			var list = MasterManager.Instance.GetCollaboPeriodList(type);
			if(list != null)
			{
				for (int j = 0; j < list.Count; j++)
				{
					var period = list[j];
					if(MenuUtility.PeriodContainsToday(period.BeginAt, period.EndAt))
					{
						List<CollaboPeriodMasterModel> todayPeriods;
						if(!this.collaboPeriodsOfToday.TryGetValue(type, out todayPeriods))
						{
							todayPeriods = new List<CollaboPeriodMasterModel>();
							this.collaboPeriodsOfToday.Add(type, todayPeriods);
						}
						todayPeriods.Add(period);
					}
				}
			}
		}
	}

	/// <summary>
	/// Always false during the tutorial. Otherwise it is true when any of today's periods for the
	/// type contains now. The dictionary is keyed by the int value of the type.
	/// </summary>
	public bool HasCollaboEvent(CollaboPeriodType type, DateTime now)
	{
		if(GameManager.Instance.IsPlayTutorial)
		{
			return false;
		}
		List<CollaboPeriodMasterModel> todayPeriodList = null;
		if(this.collaboPeriodsOfToday.TryGetValue((int)type, out todayPeriodList))
		{
			for (int i = 0; i < todayPeriodList.Count; i++)
			{
				var period = todayPeriodList[i];
				if(GameUtility.IsInPeriod(period.beginAt, period.endAt, now))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Conditional removes direct calls to this method from builds without DEBUG defined; the body
	/// is empty.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public void OnGUI()
	{
	}

	#region Mp
	// コールバック
	public event Action<List<MpRtMemberModel>> OnMemberUpdate;
	public event Action<MpRtMapPointModel> OnMapPointUpdate;

	// 現在協力プレイメニュー?
	public bool IsCoopMenu
	{
		get
		{
			return this.isCoopMenu;
		}
		private set
		{
			// The setter acts only on a real change. It mirrors the value into
			// MpManager.isLobbyCheckable, and leaving the co-op menu starts the menu BGM again.
			if (this.isCoopMenu != value)
			{
				this.isCoopMenu = value;
				MpManager.Instance.isLobbyCheckable = this.isCoopMenu;
				if (!this.isCoopMenu)
				{
					PlayMusic(Defs.Sound.Bgm.Menu);
				}
			}
		}
	}

	// 最後に見た人の足跡
	public Dictionary<int, MpUserStampModel> LastStamps
	{
		get
		{
			return this.lastStamps;
		}
	}

	// 最後に到達報酬を見たCP
	public int LastRewardCp
	{
		get 
		{
			return this.lastRewardCp; 
		}
		set 
		{
			// Writes to save data only when the value changes.
			if (this.lastRewardCp != value)
			{
				this.lastRewardCp = value;
				this.SaveLastRewardCp();
			}
		}
	}

	// マッチング中フラグ
	public bool MatchingPreparing
	{
		get
		{
			return this.matchingPreparing;
		}
	}

	// マッチング入室後フラグ
	public bool MatchingEntered
	{
		get
		{
			return this.matchingEntered;
		}
		set
		{
			// Persisted on change, so the flag survives a restart.
			if (this.matchingEntered != value) {
				this.matchingEntered = value;
				this.SaveMatchingEntered();
			}
		}
	}

	// 最後に参加したイベントのID
	public int LastEventId
	{
		get
		{
			return this.lastEventId;
		}
		set
		{
			// Saved as the last co-op event only when it differs.
			if (this.lastEventId != value) {
				this.lastEventId = value;
				SaveManager.Instance.SaveLastCoopEvent(this.lastEventId);
			}
		}
	}

	// マップ管理用データ
	public Dictionary<int, MpRtMapPointModel> MapPoints
	{
		get { return this.mapPoints; }
	}

	// 自分へのキラキラ
	public List<MpRtMapPointModel> SortedMapPoints
	{
		get { return this.sortedMapPoints; }
	}

	// 足跡管理用データ
	public Dictionary<int, MpRtUserStampStructModel> ShowingStamps
	{
		get {
			return this.showingStamps;
		}
	}
	#endregion

	// マッチング入室通知
	public void OnMatchingEntered()
	{
		// Goes through the property, so the entered state is saved.
		this.MatchingEntered = true;
	}

	// エラー警告
	public bool HandleCoopError(
					System.Action onBackToCoopRoot,
					System.Action onKicked
					)
	{
		// Returns true when jumpState is one of the three error states and a dialog chain was
		// started. It returns false when no error is pending, so the caller continues normally. In
		// the first case, the dialog closes, kick handling runs, and then either the title screen
		// or onBackToCoopRoot follows, depending on isMpNeedReturnToTitle for the stored error.
		switch(this.jumpState)
		{
			case JumpState.BackToCoopRootOrTitle:
			{
				DialogManager.Instance.ShowMpErrorDialog(this.jumpStateError, () => {
					MpUtility.ErrorHandling(WWW_ERROR_CODE.MpMatchingStatusIsKicked, () => {
						if(WWWManager.isMpNeedReturnToTitle(this.jumpStateError))
						{
							SceneManager.Instance.GoToTitle();
						}
						else
						{
							onBackToCoopRoot();
						}
					}, false);
				}, false);
				return true;
			}
			case JumpState.Kicked:
			{
				DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopErrorDialog.BodyKicked, StringUtility.YES, () => {
					MpUtility.ErrorHandling(WWW_ERROR_CODE.MpMatchingStatusIsKicked, onKicked, false);
				}, true, true);
				return true;
			}
			case JumpState.BackToTitle:
			{
				// Errors that don't lead back to the title get the fatal error dialog instead.
				if(WWWManager.isMpNeedReturnToTitle(this.jumpStateError))
				{
					DialogManager.Instance.ShowMpErrorDialog(this.jumpStateError, () => {
						SceneManager.Instance.GoToTitle();
					}, false);
				}
				else
				{
					DialogManager.Instance.ShowFatalErrorDialog(this.jumpStateError);
				}
				return true;
			}
		}
		return false;
	}
		
	// マップ保存
	public void SaveCoopMap()
	{
		// Writes the whole savedMapPoints list at once.
		SaveManager.Instance.SaveCoopMap(this.savedMapPoints);
		return;
	}
	
	/// <summary>
	/// Inserts or updates by map_path_id; a replaced entry keeps its place in the list. Pass
	/// saveImmediately false to batch several points and then call SaveCoopMap once.
	/// </summary>
	public void SaveCoopMapPoint(MpRtMapPointModel mapPoint, bool saveImmediately = true)
	{
		var existed = false;

		for(var i = 0; i < this.savedMapPoints.Count; i++)
		{
			if(mapPoint.map_path_id == this.savedMapPoints[i].map_path_id)
			{
				this.savedMapPoints[i] = mapPoint;
				existed = true;
				break;
			}
		}
		
		if(!existed)
		{
			this.savedMapPoints.Add(mapPoint);
		}

		if(saveImmediately)
		{
			this.SaveCoopMap();
		}
	}

	// 足跡読み込み
	public void LoadLastStamps()
	{
		// Reuses the existing dictionary when there is one. Dictionary.Add throws if the saved
		// array holds the same uid twice.
		var list = SaveManager.Instance.LoadUserStamps();

		if(this.lastStamps != null)
		{
			this.lastStamps.Clear();
		}
		else
		{
			this.lastStamps = new Dictionary<int, MpUserStampModel>();
		}

		if(list != null)
		{
			for(var i = 0; i < list.Length; i++)
			{
				this.lastStamps.Add(list[i].uid, list[i]);
			}
		}
	}

	// 各リストの更新処理
	public void SetUserMsg(int idx, int messageId, int mapPos, System.DateTime updateTime)
	{
		// Marks a one-time connection as allowed before changing the message, then saves the
		// messages. SetStamp below doesn't save.
		this.AllowOnceConnect();

		MpManager.Instance.Me.SetMsg(idx, messageId, mapPos, updateTime);
		this.SaveUserMsgs();
	}

	public void SetStamp(int stampId, System.DateTime updateTime)
	{
		this.AllowOnceConnect();

		MpManager.Instance.Me.SetStamp(stampId, updateTime);
	}

	// UI 中継
	/*	MpStatusModelに基づいて現在表示すべきViewを生成して返す
	 */
	public UIViewController CreateCoopTopView()
	{
		// null status, or any status other than Waiting or InRoom, gives the new-map view. Waiting
		// gives the lobby and InRoom gives the map. GetCoopTopViewType must keep the same mapping.
		UIViewController _ret = null;

		MpStatusModel stat = MpManager.Instance.mp_status;
		if (stat == null)
		{
			_ret = this.CreateCoopNewView();
		}
		else if(stat.status == MpPlayStat.Waiting)
		{
			_ret = this.CreateCoopLobbyView();
		}
		else if (stat.status == MpPlayStat.InRoom)
		{
			_ret = this.CreateCoopMapView();
		}
		else
		{
			_ret = this.CreateCoopNewView();
		}
		return _ret;
	}
	
	/// <summary>
	/// Type-only twin of CreateCoopTopView; keep both branch lists in step.
	/// </summary>
	public Type GetCoopTopViewType()
	{
		Type _ret = null;
		
		MpStatusModel stat = MpManager.Instance.mp_status;
		if (stat == null)
		{
			_ret = typeof(CoopNewViewController);
		}
		else if(stat.status == MpPlayStat.Waiting)
		{
			_ret = typeof(CoopLobbyViewController);
		}
		else if (stat.status == MpPlayStat.InRoom)
		{
			_ret = typeof(CoopMapViewController);
		}
		else
		{
			_ret = typeof(CoopNewViewController);
		}
		return _ret;
	}

	public MpRtMapPointModel GetRtMapPoint(int mapPathId)
	{
		// Returns null until mapPoints has been built.
		if (this.mapPoints == null)
		{
			return null;
		}
		return this.mapPoints.GetValue(mapPathId);
	}

	public CoopFieldMapController CreateFieldMap()
	{
		// Creates the field map once and reuses it afterwards. GetFieldMap returns null until this
		// has run.
		if (this.fieldMap != null)
		{
			return this.fieldMap;
		}
		var go = MenuFactory.Instance.CreateCoopFieldMap();
		this.fieldMap = go.GetComponent<CoopFieldMapController>();
		return this.fieldMap;
	}

	public CoopFieldMapController GetFieldMap()
	{
		return this.fieldMap;
	}

	// マップシーン遷移
	public void OnMapEnter()
	{
		// A counter rather than a bool, so nested enter/leave pairs work. For example, enter,
		// enter, leave leaves 1, and the stay flag and loading button stay on. A leave without an
		// enter drives the count negative.
		this.mapEnterSemaphore++;
		MpManager.Instance.isStayMap = (0 < this.mapEnterSemaphore);
		this.GetTab().SetLoadingButtonActive(0 < this.mapEnterSemaphore);
	}
	
	public void OnMapLeave()
	{
		this.mapEnterSemaphore--;
		MpManager.Instance.isStayMap = (0 < this.mapEnterSemaphore);
		this.GetTab().SetLoadingButtonActive(0 < this.mapEnterSemaphore);
	}

	// 協力メニュー入出
	public void OnCoopEnter()
	{
		// Set through the property so the lobby flag and BGM side effects fire only on a change.
		this.IsCoopMenu = true;
	}

	public void OnCoopLeave()
	{
		this.IsCoopMenu = false;
	}

	// 新しい地図開始
	public void OnNewMapStarted()
	{
		this.ClearCoopMap();
	}

	public void OnNewMapConfirmed()
	{
		// Records the event the confirmed map belongs to and persists it.
		this.LastEventId = MpManager.Instance.event_id;
	}

	// 強制退出
	public void OnKickedOut()
	{
		this.ClearCoopMap();
	}

	// 部屋から退出
	public void OnRoomLeft()
	{
		this.ClearCoopMap();
	}

	public void OnRequestClearCoopMap()
	{
		this.ClearCoopMap();
	}
	
	public void OnGoToGameError()
	{
		this.ResetMpCallbacks();
	}

	public void AllowOnceConnect()
	{
		// When MpRate is true, the one-time flag is left untouched.
		if (!GameManager.Instance.MpRate)
		{
			MpManager.Instance.isAllowOnceConnect = true;
		}
	}

	public void ForceUpdateMp()
	{
		this.AllowOnceConnect();
		// Allows a connection first, then restarts MpManager's time counts so an update follows.
		MpManager.Instance.RestartTimeCounts(false);
	}

	public void UpdateMapPoints()
	{
		// Updates each point in sorted order and passes it to the field map only when one exists.
		for (int i = 0; i < this.sortedMapPoints.Count; i++)
		{
			var mapPoint = this.sortedMapPoints[i];
			this.UpdateMapPoint(mapPoint);
			if (this.fieldMap != null)
			{
				this.fieldMap.OnUpdateMapPoint(mapPoint);
			}
		}
	}

	/// <summary>
	/// Assumes rewards are sorted by ascending point. The loop stops at the first reward above the
	/// user's CP. For example, with points 100, 300, 500 and CP 350, it picks 300. A dialog appears
	/// only if 300 differs from lastRewardCp; on YES, 300 is stored and saved. With CP below 100,
	/// nothing is shown.
	/// </summary>
	public void CheckCpRewardDialog(System.Action onCompleted)
	{
		var mpId = MasterManager.Instance.GetCurrentMpId(WWWManager.Instance.Now);
		var rewardMaster = MpUtility.GetMapRewards(mpId);
		if (rewardMaster == null)
		{
			ActionUtility.SafeInvoke(onCompleted);
			return;
		}

		var point = MpUtility.GetUserCP(mpId);

		MpEventMapMasterRewardModel lastReceivedReward = null;
		for (int i = 0; i < rewardMaster.Length; i++)
		{
			var reward = rewardMaster[i];
			if(reward.point <= point)
			{
				lastReceivedReward = reward;
			}
			else
			{
				break;
			}
		}

		if(lastReceivedReward != null && this.lastRewardCp != lastReceivedReward.point)
		{
			DialogManager.Instance.ShowSimpleDialog(StringUtility.Dialogs.CoopRewardDialog.Body, StringUtility.YES, () => {
				this.LastRewardCp = lastReceivedReward.point;
				ActionUtility.SafeInvoke(onCompleted);
			}, true, true);
		}
		else
		{
			ActionUtility.SafeInvoke(onCompleted);
		}
	}

	// マップポイントの様々なステータスを知らせる
	public void OpenCoopMapPoint(MpRtMapPointModel mapPoint)
	{
		if (mapPoint == null)
		{
			return;
		}
		// Sets and saves the flag on every call, even when it is already opened.
		mapPoint.SetStatusFlag(Defs.Coop.PointStatusFlag.Opened);
		this.SaveCoopMapPoint(mapPoint);
	}

	public void OpenCoopMapPoint(int mapPathId)
	{
		this.OpenCoopMapPoint(this.GetRtMapPoint(mapPathId));
	}

	// 宝箱を開ける
	public void OpenTreasureBox(int mapPathId)
	{
		var mapPoint = this.GetRtMapPoint(mapPathId);
		if (mapPoint == null)
		{
			return;
		}

		// Saves only the first time, so repeated taps don't rewrite save data.
		if(!mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.TreasureOpened))
		{
			mapPoint.SetStatusFlag(Defs.Coop.PointStatusFlag.TreasureOpened);
			this.SaveCoopMapPoint(mapPoint);
		}
	}

	// 鍵をあける
	public void UnlockKey(int mapPathId)
	{
		var mapPoint = this.GetRtMapPoint(mapPathId);
		if (mapPoint == null)
		{
			return;
		}

		if (!mapPoint.IsStatusFlagged(Defs.Coop.PointStatusFlag.KeyUnlocked))
		{
			mapPoint.SetStatusFlag(Defs.Coop.PointStatusFlag.KeyUnlocked);
			this.SaveCoopMapPoint(mapPoint);
		}
		// The field map is refreshed even when the key was already unlocked.
		if(this.fieldMap != null)
		{
			this.fieldMap.OnUpdateMapPoint(mapPoint);
		}
	}

	// ボスを倒した
	public void ClearCoopBoss(MpRtMapPointModel mapPoint)
	{
		if (mapPoint == null)
		{
			return;
		}

		mapPoint.SetStatusFlag(Defs.Coop.PointStatusFlag.BossCleared);
		this.SaveCoopMapPoint(mapPoint);
	}

	// 地図クリア
	public void ClearMap(MpRtMapPointModel mapPoint)
	{
		if (mapPoint == null)
		{
			return;
		}

		mapPoint.SetStatusFlag(Defs.Coop.PointStatusFlag.MapCleared);
		this.SaveCoopMapPoint(mapPoint);
	}

	public bool HasDefeatedLastBoss()
	{
		// Resolves the end node's index to its map path id. The result is false when that point is
		// missing or its boss isn't cleared.
		var endNodeIndex = MpUtility.GetEndNodeIndex();
		var endNodeId = MpManager.Instance.GetMapPathId(endNodeIndex);
		var node = this.GetRtMapPoint(endNodeId);
		return node != null && node.IsStatusFlagged(Defs.Coop.PointStatusFlag.BossCleared);
	}

	// 最新の足跡情報を保存しておく
	public void SaveLastStamps()
	{
		// Skips the write when no SaveManager instance exists.
		if (SaveManager.IsNull)
		{
			return;
		}
		
		SaveManager.Instance.SaveUserStamps(this.lastStamps.ToValueArray());
	}

	// 足跡を表示する必要があるか
	public bool IsNewStamp(int uid, MpRtUserStampStructModel stamp)
	{
		MpUserStampModel lastStamp = null;
		if (!this.lastStamps.TryGetValue(uid, out lastStamp))
		{
		}
		else if (lastStamp.time == stamp.time)
		{
			return false;
		}
		return true;
	}

	// 足跡を表示済みにする
	public bool SetStampShown(int uid, MpRtUserStampStructModel stamp, bool saveImmediately = true)
	{
		// 自分の足跡は表示しない
		if (uid == WWWManager.Instance.Uid)
		{
			return false;
		}
		// Removed from the showing set even when the stored record already matches.
		this.showingStamps.Remove(uid);

		var ret = false;
		MpUserStampModel lastStamp = null;
		if (this.lastStamps.TryGetValue(uid, out lastStamp))
		{
			if (lastStamp.time != stamp.time)
			{
				// Updates the stored model in place, so the dictionary entry keeps the same
				// object.
				lastStamp.time = stamp.time;
				ret = true;
			}
		}
		else
		{
			// はじめての足跡
			lastStamp = new MpUserStampModel();
			lastStamp.uid = uid;
			lastStamp.time = stamp.time;
			this.lastStamps.Add(uid, lastStamp);
			ret = true;
		}
		if (ret && saveImmediately)
		{
			this.SaveLastStamps();
		}
		return ret;
	}

	// 表示中の足跡を消す
	public void RemoveShowingStamp(int uid)
	{
		// showingStamps is null-checked here but not in SetStampShown.
		if(this.showingStamps != null)
		{
			this.showingStamps.Remove(uid);
		}
	}

	public void ShowCoopKeyDialog(FmNode node, System.Action onCompleted)
	{
		DialogManager.Instance.ShowCoopLockDialog(node, onCompleted);
	}

	// キャッシュクリア
	public void ClearMpRoomStatusCache()
	{
		this.cacheRequestMpRoomStatus.Clear();
	}

	#region 協力プレイ 戦略マップ情報
	// 協力プレイ 戦略マップ情報
	public void RequestMpMap(Action whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, Action whenStart_, float timeout, bool retry)
	{
		var manager = WWWManager.Instance;
		
		this.whenSuccess = delegate (WWWOperation op) {
			var unionFreqList = op.GetVals<MpEventMapMasterModel>();
			if (unionFreqList != null)
			{
				MasterManager.Instance.SetMpMapData(unionFreqList);
				if(MpManager.Instance.ReloadMap())
				{
					MpManager.Instance.FirstMapPathId = MpUtility.FixMapPathId(0);
				}
			}
			if(whenSuccess_ != null)
			{
				successCallback = delegate() {
					whenSuccess_();
				};
			}
		};

		if(whenFailed_ != null)
		{
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
				whenFailed_(errCode);
			};
		}

		// Runs before both the retry and the fresh path, so a loading dialog shown here covers
		// either.
		ActionUtility.SafeInvoke(whenStart_);

		if(retry)
		{
			manager.Retry(this);
			return;
		}
		
		WWWMpMapMasterOperation operation = WWWManager.GetOperation<WWWMpMapMasterOperation>(this, this);
		// A timeout of zero or less keeps the operation's own default.
		if(0 < timeout)
		{
			operation.Timeout = timeout;
		}
		manager.SetAndStartOperation(operation, this);
	}
	#endregion

	public void RequestMpRoomStatus(
		Action<MpRoomStatusModel> whenSuccess_,
		Action<WWW_ERROR_CODE> whenFailed_,
		bool retry
		)
	{
		// Wraps RequestMpRoomStat: the loading dialog opens at start and is hidden before either
		// callback runs, with WWWManager.TIMEOUT as the limit.
		this.RequestMpRoomStat((MpRoomStatusModel res) => {
			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenSuccess_, res);
			});
		}, (WWW_ERROR_CODE errorCode) => {
			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenFailed_, errorCode);
			});
		}, () => {
			DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);
		}, WWWManager.TIMEOUT, retry);
	}

	#region 協力プレイ ロビー取得
	// 協力プレイ ロビー取得
	public void RequestMpLobbyGet(Action<MpLobbyListModel[]> whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, bool retry)
	{
		var manager = WWWManager.Instance;
		
		// The lobby list is captured when the response arrives and handed over only after the
		// loading dialog is hidden.
		this.whenSuccess = delegate (WWWOperation op) {
			var listModels = op.GetVals<MpLobbyListModel[]>();
			this.successCallback = delegate () {
				DialogManager.Instance.Hide(() => {
					whenSuccess_(listModels);
				});
			};
		};
		
		this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenFailed_, errCode);
			});
		};

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		if(retry)
		{
			manager.Retry(this);
			return;
		}
		
		WWWMpLobbyGetOperation operation = WWWManager.GetOperation<WWWMpLobbyGetOperation>(this, this);
		manager.SetOperation(operation);
		manager.StartOperations(this);
	}
	#endregion
	

	#region 協力プレイ ロビーイン
	// 協力プレイ ロビーイン
	public void RequestMpLobbyIn(int lobbyType, Action whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, bool retry)
	{
		var manager = WWWManager.Instance;
		
		// The batch runs lobby-in and then status. The lobby-in branch swaps whenSuccess, so the
		// following status result is handled by the inner delegate. The state steps run in order:
		// clear room buffers, save the joined event id, OnLobbyIn, store the waiting count, then
		// EnterLobby.
		this.whenSuccess = delegate (WWWOperation op) {
			if(op.GetType() == typeof(WWWMpLobbyInOperation))
			{
				MpManager.Instance.ClearRoomBuffers();
				SaveManager.Instance.SaveMyJoinedEventId(MpManager.Instance.event_id);
				this.OnLobbyIn();

				var lobbyInInfo = op.GetVals<WWWMpLobbyInModel>();
				MpManager.Instance.nWaitingLobby = lobbyInInfo.waitings;
				
				MpManager.Instance.EnterLobby();

				this.whenSuccess = delegate (WWWOperation mpStat) {
					this.MpStatOkAction(mpStat.GetVals<MpStatusModel>());
					this.successCallback = delegate () {
						DialogManager.Instance.Hide(whenSuccess_);
					};
				};
			}
			else if( op.GetType() == typeof(WWWMpStatusOperation) )
			{
				this.MpStatOkAction(op.GetVals<MpStatusModel>());
				this.successCallback = delegate () {
					DialogManager.Instance.Hide(whenSuccess_);
				};
			}

		};
		
		this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenFailed_, errCode);
			});
		};

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		if(retry)
		{
			manager.Retry(this);
			return;
		}
		
		// Lobby-in must be queued before status, because the success handler expects it first.
		WWWMpLobbyInOperation lobbyOperation = WWWManager.GetOperation<WWWMpLobbyInOperation>(this, this);
		lobbyOperation.Setup(lobbyType);
		WWWManager.Instance.SetOperation(lobbyOperation);

		WWWMpStatusOperation statOperation = WWWManager.GetOperation<WWWMpStatusOperation>(this, this);
		WWWManager.Instance.SetOperation(statOperation);
		manager.StartOperations(this);
	}
	#endregion
	
	#region 協力プレイ ロビーアウト
	// 協力プレイ ロビーアウト
	public void RequestMpLobbyOut(Action whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, bool retry)
	{
		var manager = WWWManager.Instance;
		
		this.whenSuccess = delegate (WWWOperation op) {
			// Leaves the lobby locally only after the server confirms, before the dialog is
			// hidden.
			MpManager.Instance.LeaveLobby();
			this.successCallback = delegate() {
				DialogManager.Instance.Hide(whenSuccess_);
			};
		};
		
		this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenFailed_, errCode);
			});
		};

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		if(retry)
		{
			manager.Retry(this);
			return;
		}
		
		WWWMpLobbyOutOperation operation = WWWManager.GetOperation<WWWMpLobbyOutOperation>(this, this);
		manager.SetAndStartOperation(operation, this);
	}
	#endregion
	
	#region 協力プレイ ルーム作成
	/// <summary>
	/// Dispatches on the finished operation's type to follow the batch queued in
	/// RequestMpRoomCreate: create, then status, then room status. The first two steps reinstall
	/// this method as whenSuccess so the next result comes back here. The room-status step is last:
	/// it clears the old co-op map, enters the room by its code, hides the loading dialog and
	/// passes the code to whenSuccess_.
	/// </summary>
	public void MpRoomCreateComplete(WWWOperation op, Action<string> whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_)
	{
		if( op.GetType() == typeof(WWWMpRoomCreateOperation) )
		{
			MpManager.Instance.ClearRoomBuffers();
			SaveManager.Instance.SaveMyJoinedEventId(MpManager.Instance.event_id);
			this.OnRoomCreated();

			this.whenSuccess = (WWWOperation ope) => {
				this.MpRoomCreateComplete(ope,whenSuccess_,whenFailed_);
			};

			this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
				DialogManager.Instance.Hide(() => {
					ActionUtility.SafeInvoke(whenFailed_, errCode);
				});
			};
		}
		else if( op.GetType() == typeof(WWWMpStatusOperation) )
		{
			this.MpStatOkAction(op.GetVals<MpStatusModel>());

			this.whenSuccess = (WWWOperation ope) => {
				this.MpRoomCreateComplete(ope,whenSuccess_,whenFailed_);
			};
			
			this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
				DialogManager.Instance.Hide(() => {
					ActionUtility.SafeInvoke(whenFailed_, errCode);
				});
			};
		}
		else if( op.GetType() == typeof(WWWMpRoomStatusOperation) )
		{
			this.MpRoomStatOkAction(op);

			var model = op.GetVals<MpRoomStatusModel>();

			// Clears the previous map before entering the new room, so no points carry over.
			this.OnNewMapStarted();
			MpManager.Instance.EnterRoom(model.room.code);

			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenSuccess_, model.room.code);
			});
		}
	}
	
	// 協力プレイ ルーム作成
	public void RequestMpRoomCreate(Action<string> whenSuccess_, Action<WWW_ERROR_CODE> whenFailed_, bool retry)
	{
		var manager = WWWManager.Instance;
		
		this.whenSuccess = (WWWOperation op) => {
			this.MpRoomCreateComplete(op, whenSuccess_, whenFailed_);
		};
		
		this.failedCallBack = delegate (WWW_ERROR_CODE errCode){
			DialogManager.Instance.Hide(() => {
				ActionUtility.SafeInvoke(whenFailed_, errCode);
			});
		};

		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false, false);

		if(retry)
		{
			manager.Retry(this);
			return;
		}
		
		WWWMpRoomCreateOperation roomOperation = WWWManager.GetOperation<WWWMpRoomCreateOperation>(this, this);
		// The create, status and room-status requests run in order in one batch.
		manager.SetOperation(roomOperation);
		{
			WWWMpStatusOperation statOperation = WWWManager.GetOperation<WWWMpStatusOperation>(this, this);
			manager.SetOperation(statOperation);

			WWWMpRoomStatusOperation roomStatOperation = WWWManager.GetOperation<WWWMpRoomStatusOperation>(this, this);
			manager.SetOperation(roomStatOperation);

			// A single StartOperations call runs all three queued operations.
			manager.StartOperations(this);
		}
	}
	#endregion
}
