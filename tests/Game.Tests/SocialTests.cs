using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Guild, guild battle, ranking battle, co-op, trade, explore and roulette/collaboration: the game's own managers
/// against the game server stand-in, then the rules they rest on.
/// </summary>
public class SocialTests : IDisposable
{
	private readonly GameServer.Server server = new GameServer.Server();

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
		EngineLoop.Reset();
		EngineLoop.DataPath = Path.Combine(Path.GetTempPath(), "social-tests-" + Guid.NewGuid().ToString("N"));
		server.Start(0);
		WWWManager.Instance.serverURL = server.BaseUrl;
	}

	public void Dispose()
	{
		server.Stop();
		EngineLoop.Reset();
	}

	/// <summary>Registers this device, logs in, loads the user, its guild and the masters, as the title does.</summary>
	private static void Login()
	{
		var batch = new Batch();
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWRegisterOperation>(batch, batch));
		WWWManager.Instance.StartOperations(batch);
		EngineLoop.Run(3);
		WWWManager.Instance.StartLogin(batch);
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

	// Job 38: a guild is created, and the guild model filled from the server's answer makes the player its master.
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
	private static void DownloadGame()
	{
		var scene = new GameObject("Game").AddComponent<GameSceneController>();
		scene.Initialize();
		scene.DownLoadData(null, false);
		EngineLoop.Run(5);
	}

	// Job 39: the guild battle is read with its boss, whose unit data is fetched; starting it spends the AP the server counts.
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

	// Job 40: an opponent from the matching list is fought with the bet the menu keeps; the tickets go on the win.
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

	// Job 25: a unit is sent on a one-hour expedition; the slot is restored from the server into the save; once ended, it is acquired.
	[Fact]
	public void ExpeditionGoesIsRestoredAndIsAcquired()
	{
		Login();
		MenuManager menu = MenuManager.Instance;
		menu.LoadExplore();
		ExploreStateModel slot = menu.Explore[0];
		slot.muid = UserManager.Instance.User.Units[0].Uid;
		slot.hour = 1;
		menu.RequestExploreGo(slot, null, null, false);
		EngineLoop.Run(3);
		Assert.True(slot.IsExploring);
		Assert.InRange(slot.GetTimeLeft().TotalMinutes, 59, 61);

		menu.RestoreExplore(null, null, false);
		EngineLoop.Run(3);
		Assert.Equal(slot.hash, SaveManager.Instance.LoadExplore(1).hash);
		Assert.False(SaveManager.Instance.LoadRestoreExplore());

		server.State.Players[0].Explores[0]["endAt"] = GameServer.State.Date(DateTime.Now.AddMinutes(-1));
		long coin = UserManager.Instance.User.Coin;
		menu.RequestExploreAcquire(slot, null, null, false);
		EngineLoop.Run(3);
		Assert.True(slot.HasReceived);
		Assert.Equal(coin + 100, UserManager.Instance.User.Coin);
	}

	// Job 30: the trade list in its period is read, a unit is exchanged, and the exchange makes the list be read again.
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

	// Job 41: a co-op room is created with the three calls MenuManager.RequestMpRoomCreate sends, each answer going to
	// MenuManager's own handler (the request itself first shows a loading dialog, whose prefab the engine stand-in lacks);
	// MpManager enters the room, and the player is its master.
	[Fact]
	public void CoopRoomCreatedMakesThePlayerItsMaster()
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
		Assert.True(MpUtility.IsRoomMaster(WWWManager.Instance.Uid));
	}
}
