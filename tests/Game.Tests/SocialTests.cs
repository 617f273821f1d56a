using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Guild, guild battle, ranking battle, co-op, trade, explore and roulette/collaboration: the game's own managers
/// against the game server stand-in, then the rules they rest on.
/// </summary>
public class SocialTests : ServerTestBase
{
	/// <summary>The caller's side of a batch: passes each success on and records how the batch ended.</summary>
	private sealed class Batch : WWWOperationDelegate, WWWManagerDelegate
	{
		public WWW_RESULT? Result;
		public Action<WWWOperation> Success;
		public void WWWSuccess(WWWOperation op, Action whenEnd) { Success?.Invoke(op); whenEnd(); }
		public void WWWFailed(WWWOperation op) { }
		public void WWWCancel(WWWOperation op) { }
		public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) { Result = rCode; }
	}

	public SocialTests()
	{
		WWWManager.Instance.serverURL = server.BaseUrl;
	}

	/// <summary>Registers this device, logs in, skips the tutorial, loads the user, its guild and the masters, as the title does.</summary>
	internal static void Login()
	{
		var batch = new Batch();
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWRegisterOperation>(batch, batch));
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(3);
		WWWManager.Instance.StartLogin(batch);
		EngineLoop.Run(3);
		// A new player who skips the tutorial, as the title lets one.
		GameManager.Instance.FinishTutorial(GameUtility.TutorialStateNew.SkipTutorial);
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWSetUserInfoOperation>(batch, batch));
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(3);
		UserManager.Instance.SetOperation(batch);
		GuildManager.Instance.RequestGuildUser(null, null, null, false, batch, false);
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(3);
		MasterManager.Instance.SetMasterOperation(batch);
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(5);
		Assert.Equal(WWW_RESULT.Success, batch.Result);
		UserManager.Instance.SetUpUserModel();
	}

	// A guild is created, and the guild model filled from the server's answer makes the player its master.
	[Fact]
	public void GuildCreatedThroughGuildManagerMakesThePlayerItsMaster()
	{
		Login();
		GuildManager guilds = GuildManager.Instance;
		Assert.False(guilds.HasJoined);

		bool created = false;
		guilds.RequestGuildCreate("Lions", GameUtility.GuildStance.Active, new[] { 2 }, r => created = true, null, false);
		EngineLoop.Run(3);
		guilds.RequestGuildUser(null, null, null, true, null, false);
		EngineLoop.Run(3);

		Assert.True(created);
		Assert.Equal("Lions", guilds.Guild.name);
		Assert.Equal(GameUtility.GuildStance.Active, guilds.Guild.DismissSt);
		Assert.Equal(Defs.GuildRole.Master, guilds.GetRole());
		Assert.Equal(Defs.GuildRole.Master, SaveManager.Instance.LoadLastGuildRole());
	}

	/// <summary>Creates a guild through GuildManager and loads it back, as the guild tab does after creation.</summary>
	private static GuildManager JoinNewGuild()
	{
		GuildManager guilds = GuildManager.Instance;
		guilds.RequestGuildCreate("Lions", GameUtility.GuildStance.Active, new[] { 2 }, null, null, false);
		EngineLoop.Run(3);
		guilds.RequestGuildUser(null, null, null, true, null, false);
		EngineLoop.Run(3);
		return guilds;
	}

	/// <summary>The game scene's download step, as SceneManager.GoToGame starts it.</summary>
	internal static void DownloadGame()
	{
		var scene = new GameObject("Game").AddComponent<GameSceneController>();
		scene.Initialize();
		scene.DownLoadData(null, false);
		EngineLoop.Run(5);
	}

	// The guild battle is read with its boss, whose unit data is fetched; starting it spends the AP the server counts.
	[Fact]
	public void GuildBattleIsReadAndStartingItSpendsAp()
	{
		Login();
		GuildManager guilds = JoinNewGuild();
		Assert.Equal(3, guilds.GetAp());

		GvmGetBattleResultModel battle = null;
		guilds.RequestGvmGetBattle(r => battle = r, null, false);
		EngineLoop.Run(5);
		Assert.Equal(500000, battle.monHp);
		Assert.NotNull(MasterManager.Instance.GetUnit(battle.mid));

		Assert.True(GamePlayManager.Instance.BreakGVM(null, battle, 2));
		DownloadGame();
		// Two of three AP are spent: two recovery periods of an hour are left, and another 2 AP can't be spent.
		Assert.InRange(guilds.GetApRecoverTimeLeft().TotalMinutes, 119, 121);
		Assert.False(guilds.IsApConsumable(2));
	}

	// An opponent from the matching list is fought with the bet the menu keeps; the tickets go on the win.
	[Fact]
	public void RankingBattleStartsWithTheChosenBet()
	{
		Login();
		BattleGetUsersResultModel found = null;
		MenuManager.Instance.RequestBattleGetUsers(r => found = r, null, false);
		EngineLoop.Run(3);
		BattleUserModel foe = found.users[0];

		MenuManager.Instance.VsTicketBet = 2;
		Assert.True(GamePlayManager.Instance.BreakBattle(foe.id, foe.name, foe.lv));
		DownloadGame();

		Assert.Equal(1, UserManager.Instance.User.VsTicket);
		Assert.Equal(1, (int)server.State.Players[0].User["bTicket"]);
		Assert.Equal(2, SaveManager.Instance.LoadVsTicketBet());
	}

	/// <summary>After the login, a unit at level 1 (muid 5) goes on a one-hour expedition from the first slot.</summary>
	private static ExploreStateModel SendOnOneHourExpedition()
	{
		Login();
		MenuManager menu = MenuManager.Instance;
		menu.LoadExplore();
		ExploreStateModel slot = menu.Explore[0];
		slot.muid = UserManager.Instance.User.GetUnit(5).Uid;
		slot.hour = 1;
		menu.RequestExploreGo(slot, null, null, false);
		EngineLoop.Run(3);
		return slot;
	}

	// A unit is sent on a one-hour expedition; the slot is restored from the server into the save; once ended, it is acquired.
	[Fact]
	public void ExpeditionGoesIsRestoredAndIsAcquired()
	{
		MenuManager menu = MenuManager.Instance;
		ExploreStateModel slot = SendOnOneHourExpedition();
		Assert.True(slot.IsExploring);
		Assert.InRange(slot.GetTimeLeft().TotalMinutes, 59, 61);

		menu.RestoreExplore(null, null, false);
		EngineLoop.Run(3);
		Assert.Equal(slot.hash, SaveManager.Instance.LoadExplore(1).hash);
		Assert.False(SaveManager.Instance.LoadRestoreExplore());

		server.State.Players[0].Explores[0]["endAt"] = GameServer.State.Date(DateTime.Now.AddMinutes(-1));
		long coin = UserManager.Instance.User.Coin;
		ExploreAcquireResultModel got = null;
		int expGain = -1, lvGain = -1;
		menu.RequestExploreAcquire(slot, (r, exp, lv, mis) => { got = r; expGain = exp; lvGain = lv; }, null, false);
		EngineLoop.Run(3);
		Assert.True(slot.HasReceived);
		Assert.Equal(coin + 100, UserManager.Instance.User.Coin);
		// The view's own callback gets the result, the unit's experience gain and its level gain.
		Assert.Equal(coin + 100, got.coin);
		Assert.Equal(500, got.explore[0].Type);
		Assert.Equal(100, got.explore[0].Count);
		Assert.Equal(50, expGain);
		// 50 experience takes level 1 to 2 by the client's table (27 for level 2, 64 for level 3).
		Assert.Equal(1, lvGain);
		Assert.Equal(2, UserManager.Instance.User.GetUnit(5).Lv);
	}

	// The trade list in its period is read, a unit is exchanged, and the exchange makes the list be read again.
	[Fact]
	public void TradeExchangesAUnitAndRereadsTheList()
	{
		Login();
		TradeManager trade = TradeManager.Instance;
		trade.RequestGetList(false, null, null, null, false, false);
		EngineLoop.Run(3);
		TradeListModel list = trade.GetCurrentListItems(false, TradeManager.TradeListType.All, WWWManager.Instance.Now);
		Assert.Equal(2, list.eid);

		ExchangeTradeItemResultModel got = null;
		trade.RequestExchangeTradeItem(false, list.eid, list.items[1].id, r => got = r, null, null, false);
		EngineLoop.Run(3);
		Assert.Equal(3000005, got.unit[0].mid);

		trade.RequestGetList(false, null, null, null, false, false);
		EngineLoop.Run(3);
		Assert.Equal(1, trade.GetCurrentListItems(false, TradeManager.TradeListType.All, WWWManager.Instance.Now).items[1].exchanged);
	}

	// A co-op room is created with the three calls MenuManager.RequestMpRoomCreate sends, each answer going to
	// MenuManager's own handler (the request itself first shows a loading dialog, whose prefab the engine stand-in lacks);
	// MpManager enters the room, and the player is its master. In the menu, MpManager's poll tells it of a player who joins
	// (whose details it then fetches) and of one sent out, and the request queue goes on.
	[Fact]
	public void CoopRoomCreatedMakesThePlayerItsMasterAndTheMenuPollFollowsItsMembers()
	{
		Login();
		string code = null;
		var batch = new Batch { Success = op => MenuManager.Instance.MpRoomCreateComplete(op, c => code = c, null) };
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWMpRoomCreateOperation>(batch, batch));
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWMpStatusOperation>(batch, batch));
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWMpRoomStatusOperation>(batch, batch));
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(5);

		Assert.False(string.IsNullOrEmpty(code));
		Assert.Equal(code, MpManager.Instance.currentRoomCode);
		Assert.Equal(MpPlayStat.InRoom, MpManager.Instance.mp_status.status);
		Assert.True(MpUtility.IsRoomMaster());

		// The menu is the scene SceneManager holds, as after GoToMenu, which also clears MpManager's callbacks (an earlier
		// test's menu may have left its own there); another player joins the room by its code.
		typeof(SceneManager).GetField("activeScene", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(SceneManager.Instance, new GameObject("Menu").AddComponent<MenuSceneController>());
		MpManager.Instance.Callback.Clear();
		GameServer.Player guest = server.State.Register("guest-device");
		guest.Sid = "guest";
		server.Answer("mpRoomIn", new System.Collections.Generic.Dictionary<string, string> { ["uid"] = guest.Uid.ToString(), ["sid"] = "guest", ["event_id"] = MpManager.Instance.event_id.ToString(), ["room_code"] = code, ["netmode"] = "1" }, out _);
		int polls = 0;
		Assert.True(MpManager.Instance.StartConnect(true, op => polls++));
		EngineLoop.Run(5);
		Assert.Equal(1, polls);
		Assert.True(MpManager.Instance.GetMpUser(guest.Uid).isDetailLoaded);

		// The master sends the guest out; the next poll drops them.
		var sent = new Batch();
		var kick = WWWManager.GetOperation<WWWMpRoomKickMemberOperation>(sent, sent);
		kick.Setup(guest.Uid);
		WWWManager.Instance.SetAndStartOperation(kick, sent);
		EngineLoop.Run(3);
		Assert.Equal(WWW_RESULT.Success, sent.Result);
		Assert.True(MpManager.Instance.StartConnect(true, op => polls++));
		EngineLoop.Run(5);
		Assert.Equal(2, polls);
		Assert.Null(MpManager.Instance.GetMpUser(guest.Uid));
		Assert.False(WWWManager.Instance.IsLoading);
	}

	// The room status the room-create batch ends with need not list the player (here the player is pointed at a guest's
	// room without joining it): the menu's handler still enters the room and tells the caller its code.
	[Fact]
	public void CoopRoomStatusWithoutThePlayerAmongItsMembersStillReachesTheCaller()
	{
		Login();
		GameServer.Player guest = server.State.Register("guest-device");
		guest.Sid = "guest";
		string eventId = (string)server.State.Master["mpEvents"][0]["id"];
		server.Answer("mpRoomCreate", new System.Collections.Generic.Dictionary<string, string> { ["uid"] = guest.Uid.ToString(), ["sid"] = "guest", ["event_id"] = eventId, ["netmode"] = "1" }, out _);
		string room = (string)guest.Mp["room"];
		server.State.FindUser(WWWManager.Instance.Uid).Mp["room"] = room;
		MpManager.Instance.event_id = int.Parse(eventId);

		string code = null;
		var batch = new Batch { Success = op => MenuManager.Instance.MpRoomCreateComplete(op, c => code = c, null) };
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWMpStatusOperation>(batch, batch));
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWMpRoomStatusOperation>(batch, batch));
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(5);

		Assert.Equal(room, code);
		Assert.Equal(WWW_RESULT.Success, batch.Result);
	}

	// A collaboration period from the masters is held for today when the menu initializes, and marks its own type only.
	[Fact]
	public void CollaborationPeriodFromTheMastersMarksItsType()
	{
		server.State.Master["collabo"] = Newtonsoft.Json.Linq.JArray.FromObject(new[]
		{
			new { id = 1, type = (int)CollaboPeriodType.Gacha, beginAt = GameServer.State.Date(DateTime.Now.AddDays(-1)), endAt = GameServer.State.Date(DateTime.Now.AddDays(1)) },
		});
		Login();
		MenuManager.Instance.OnInitialize();

		Assert.True(MenuManager.Instance.HasCollaboEvent(CollaboPeriodType.Gacha, WWWManager.Instance.Now));
		Assert.False(MenuManager.Instance.HasCollaboEvent(CollaboPeriodType.Battle, WWWManager.Instance.Now));

		// A restart: the masters are unchanged, so the period comes back from the disk cache.
		EngineLoop.Reset();
		WWWManager.Instance.serverURL = server.BaseUrl;
		Login();
		MenuManager.Instance.OnInitialize();
		Assert.True(MenuManager.Instance.HasCollaboEvent(CollaboPeriodType.Gacha, WWWManager.Instance.Now));
	}

	// Guild roles: a member away longer than the stance's probation (Active: 3 days) may be dismissed, one seen since may
	// take the mastership; with no stance chosen neither.
	[Fact]
	public void GuildKickAndHandoverSplitMembersAtTheStanceProbation()
	{
		Login();
		GuildManager guilds = JoinNewGuild();
		DateTime now = WWWManager.Instance.Now;
		var away = new GuildMemberModel { accessedAt = GameServer.State.Date(now.AddDays(-3).AddMinutes(-1)) };
		var seen = new GuildMemberModel { accessedAt = GameServer.State.Date(now.AddDays(-3).AddMinutes(1)) };
		Assert.True(guilds.IsKickable(away));
		Assert.False(guilds.IsMasterChangable(away));
		Assert.False(guilds.IsKickable(seen));
		Assert.True(guilds.IsMasterChangable(seen));

		guilds.RequestGuildChangeDismissStRequest((int)GameUtility.GuildStance.None, new[] { 2 }, null, null, false);
		EngineLoop.Run(3);
		var gone = new GuildMemberModel { accessedAt = GameServer.State.Date(now.AddDays(-60)) };
		Assert.False(guilds.IsKickable(gone));
		Assert.False(guilds.IsMasterChangable(seen));
	}

	// Ranking battle: a stone bet sends no tickets and keeps the player's tickets; the server takes the stones.
	[Fact]
	public void RankingBattleBetWithStonesKeepsTheTickets()
	{
		Login();
		MenuManager.Instance.VsTicketBet = GameUtility.BetStoneTicketNum;
		Assert.True(GamePlayManager.Instance.BreakBattle(2001, "foe", 1));
		DownloadGame();

		Assert.Equal(3, UserManager.Instance.User.VsTicket);
		Assert.Equal(3, (int)server.State.Players[0].User["bTicket"]);
		Assert.Equal(20 - GameUtility.COST_RANKINGBATTLE_STONE, (int)server.State.Players[0].User["mstone"]);
	}

	// Explore: an expedition still under way can't be acquired; the failure asks for the slots to be restored from the server.
	[Fact]
	public void ExpeditionAcquiredBeforeItsEndFailsAndAsksForARestore()
	{
		MenuManager menu = MenuManager.Instance;
		ExploreStateModel slot = SendOnOneHourExpedition();

		WWW_ERROR_CODE? failed = null;
		menu.RequestExploreAcquire(slot, null, e => failed = e, false);
		EngineLoop.Run(3);
		Assert.Equal(WWW_ERROR_CODE.ExploreNowProcessing, failed);
		Assert.True(SaveManager.Instance.LoadRestoreExplore());
		Assert.False(slot.HasFinished);
		Assert.False(slot.HasReceived);
	}

	// Trade: the bonus list in its period comes before the normal one (its bounds excluded), and a list that began after
	// the last look is news until it is marked seen.
	[Fact]
	public void TradePrefersTheBonusListInItsPeriodAndMarksItNewUntilSeen()
	{
		var item = server.State.World["trades"]["item"];
		var bonus = (Newtonsoft.Json.Linq.JObject)item["normal"][0].DeepClone();
		bonus["eid"] = 3;
		bonus["beginAt"] = GameServer.State.Date(DateTime.Now.AddHours(-1));
		bonus["endAt"] = GameServer.State.Date(DateTime.Now.AddHours(1));
		item["bonus"] = new Newtonsoft.Json.Linq.JArray(bonus);
		Login();
		TradeManager trade = TradeManager.Instance;
		trade.RequestGetList(false, null, null, null, false, false);
		EngineLoop.Run(3);
		DateTime now = WWWManager.Instance.Now;

		TradeListModel current = trade.GetCurrentListItems(false, TradeManager.TradeListType.All, now);
		Assert.Equal(3, current.eid);
		Assert.Equal(2, trade.GetCurrentListItems(false, TradeManager.TradeListType.Normal, now).eid);
		Assert.Null(trade.GetCurrentListItems(false, TradeManager.TradeListType.Bonus, current.BeginAt));

		MenuManager menu = MenuManager.Instance;
		Assert.True(menu.HasTradeEvent(MenuManager.LastTradeEventType.TradeForTab, now));
		menu.SetLastTradeEventAt(MenuManager.LastTradeEventType.TradeForTab, current.BeginAt);
		Assert.False(menu.HasTradeEvent(MenuManager.LastTradeEventType.TradeForTab, now));
		Assert.Equal(current.BeginAt.Ticks, SaveManager.Instance.LoadLastTradeEventAt((int)MenuManager.LastTradeEventType.TradeForTab));
	}

	// Co-op map: a node's distance is the number of parents up to the start; the end node is the map's; a warp to the
	// node's own parent is an exit, any other warp an entrance.
	[Fact]
	public void MapNodesKnowTheirDistanceEndAndWarps()
	{
		var core = new FmMapCore(Vector3.zero);
		Assert.True(core.LoadNodeDataFromJson(@"{""m_stNodeIdx"":0,""m_edNodeIdx"":3,""m_header"":[{""m_ctrlId"":0,""m_rootIdx"":0,""m_node"":[
			{""m_index"":0,""m_parent"":-1,""m_next"":[1,2]},
			{""m_index"":1,""m_parent"":0,""m_next"":[3],""m_warp"":2},
			{""m_index"":2,""m_parent"":0,""m_warp"":0},
			{""m_index"":3,""m_parent"":1}]}]}"));

		Assert.Equal(new[] { 0, 1, 1, 2 }, new[] { 0, 1, 2, 3 }.Select(i => core.GetNode(i).GetDistance()));
		Assert.True(core.GetNode(0).IsStartNode());
		Assert.True(core.GetNode(3).IsEndNode());
		Assert.False(core.GetNode(2).IsEndNode());
		Assert.True(core.GetNode(1).IsWarpOrigin());
		Assert.True(core.GetNode(2).IsWarpDestination());
		Assert.False(core.GetNode(3).IsWarp());
	}
}
