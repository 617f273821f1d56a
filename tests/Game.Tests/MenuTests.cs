using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu, units, quests and Etc pages: each job through MenuManager, UserManager and the models, with the
/// game server stand-in answering; then the rules those jobs rest on.
/// </summary>
public class MenuTests : ServerTestBase
{
	/// <summary>The caller's side of a batch of operations: it only records how the batch ended.</summary>
	private sealed class Recorder : WWWOperationDelegate, WWWManagerDelegate
	{
		/// <summary>
		/// Set only by Complete, which ends the batch; Batch and Login step frames until it turns
		/// true.
		/// </summary>
		public bool Done;
		/// <summary>
		/// The error code of the whole batch as Complete reports it; callers compare it with
		/// WWW_ERROR_CODE.Normal.
		/// </summary>
		public WWW_ERROR_CODE Error;
		public object Vals;
		/// <summary>
		/// Hands control back through whenEnd straight away; the recorder does nothing else with a
		/// success.
		/// </summary>
		public void WWWSuccess(WWWOperation op, Action whenEnd) { Vals = op; whenEnd(); }
		/// <summary>
		/// Failures and cancels are not recorded here: the batch's outcome reaches the test only
		/// through Complete's errorCode.
		/// </summary>
		public void WWWFailed(WWWOperation op) { }
		public void WWWCancel(WWWOperation op) { }
		public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) { Done = true; Error = errorCode; }
	}

	/// <summary>
	/// Read again on each use, so after Restart or ReloadUser it gives the newly built user model
	/// rather than the one from before.
	/// </summary>
	private static UserModel User
	{
		get { return UserManager.Instance.User; }
	}

	/// <summary>
	/// Lets queue add operations with the new recorder as their delegate, starts them, and steps
	/// frames until the recorder's Complete runs; the recorder is returned so the caller can check
	/// Error.
	/// </summary>
	private static Recorder Batch(Action<Recorder> queue)
	{
		var rec = new Recorder();
		// The operations must be queued before StartOperations, which is handed the same recorder
		// as the manager delegate.
		queue(rec);
		WWWManager.Instance.StartOperations(rec);
		TitleShopTests.RunUntil(() => rec.Done);
		return rec;
	}

	/// <summary>
	/// What the title does before the menu (register the device once, log in, load the user and the masters), then
	/// the menu scene's own start.
	/// </summary>
	private void Login(bool enterMenu = true)
	{
		WWWManager m = WWWManager.Instance;
		m.serverURL = server.BaseUrl;
		// Registering the device is its own batch; Clear runs between it and the login that
		// follows.
		Batch(rec => m.SetOperation(WWWManager.GetOperation<WWWRegisterOperation>(rec, rec)));
		m.Clear();
		// A player past the tutorial.
		Player.Tutorial = (int)GameUtility.TutorialStateNew.Finish;
		// The login reports through its own recorder rather than through Batch, since StartLogin
		// is started directly and not through StartOperations.
		var login = new Recorder();
		m.StartLogin(login);
		TitleShopTests.RunUntil(() => login.Done);
		// The user and the guild user are fetched in one batch and the masters in a second;
		// SetUpUserModel runs only after both batches have answered Normal.
		Assert.Equal(WWW_ERROR_CODE.Normal, Batch(rec =>
		{
			UserManager.Instance.SetOperation(rec);
			GuildManager.Instance.RequestGuildUser(null, null, null, false, rec, false, false);
		}).Error);
		Assert.Equal(WWW_ERROR_CODE.Normal, Batch(rec => MasterManager.Instance.SetMasterOperation(rec)).Error);
		UserManager.Instance.SetUpUserModel();
		// Restart passes false: it only rebuilds the loaded user and leaves the menu scene's start
		// undone.
		if (enterMenu)
		{
			MenuManager.Instance.OnInitialize();
		}
	}

	/// <summary>The game started again on the same device, up to the loaded user: a new world, the same files.</summary>
	private void Restart()
	{
		// Reset throws the world away, so DataPath must be set again to the same folder for the
		// saved files to be found.
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
		Login(false);
	}

	/// <summary>The user data fetched again, as after a change on the server.</summary>
	private static void ReloadUser()
	{
		// Only the user operation is run again; the guild and master batches of Login are not
		// repeated.
		Assert.Equal(WWW_ERROR_CODE.Normal, Batch(rec => UserManager.Instance.SetOperation(rec)).Error);
		UserManager.Instance.SetUpUserModel();
	}

	/// <summary>Runs a request of MenuManager and steps frames until it answers; fails on an error.</summary>
	private static T Await<T>(Action<Action<T>, Action<WWW_ERROR_CODE>> request)
	{
		// Either callback sets done, so RunUntil stops on an answer of either kind; an error then
		// fails the assertion before result, still default(T), would be returned.
		bool done = false;
		T result = default(T);
		WWW_ERROR_CODE error = WWW_ERROR_CODE.Normal;
		request(r => { result = r; done = true; }, e => { error = e; done = true; });
		TitleShopTests.RunUntil(() => done);
		Assert.Equal(WWW_ERROR_CODE.Normal, error);
		return result;
	}

	/// <summary>As Await, for requests that answer without a result; returns the error (Normal on success).</summary>
	private static WWW_ERROR_CODE Await(Action<Action, Action<WWW_ERROR_CODE>> request)
	{
		// Unlike the generic Await it asserts nothing, so tests that expect a refusal compare the
		// returned code themselves.
		bool done = false;
		WWW_ERROR_CODE error = WWW_ERROR_CODE.Normal;
		request(() => done = true, e => { error = e; done = true; });
		TitleShopTests.RunUntil(() => done);
		return error;
	}

	/// <summary>
	/// Tests edit this player's User and Own tables directly to set up a case; the client sees such
	/// edits only after ReloadUser or a new request.
	/// </summary>
	private GameServer.Player Player
	{
		get { return server.State.Players[0]; }
	}

	// ---- the jobs ----

	[Fact]
	public void HomeUpdateCheckBringsTheMailsTitlesAndTheCoopMap()
	{
		Login();
		bool done = false;
		// As CheckUpdate calls it: the RT data, then the co-op event's map and status.
		MenuManager.Instance.CheckRTData(() => done = true, false, true, GameUtility.CHECK_UPDATE_TIMEOUT);
		TitleShopTests.RunUntil(() => done);

		// Both mails arrive unread, so the unread count equals the total.
		Assert.Equal(2, MenuManager.Instance.Mails.Count);
		Assert.Equal(2, MenuManager.Instance.GetUnreadMailCount());
		Assert.True(MenuManager.Instance.HasCognomen(1));
		Assert.True(MenuManager.Instance.IsNewCognomen(1));
		// The map's end node is two steps from the start and is the map's last path.
		int end = MpUtility.GetEndNodeIndex();
		Assert.Equal(2, MpUtility.GetMapCore().GetNode(end).GetDistance());
		Assert.Equal(3, MpManager.Instance.GetMapPathId(end));
	}

	[Fact]
	public void LoginBonusAndTheLoginStaminaRefillAreReceivedOnce()
	{
		Login();
		Assert.True(UserManager.Instance.IsLoginBonusReceivable(LoginBonusType.Normal));
		long coin = User.Coin;

		// The request must answer Normal; after it the bonus is no longer receivable and its
		// received number steps from 0 to 1.
		Assert.Equal(WWW_ERROR_CODE.Normal, Await((ok, ng) => MenuManager.Instance.RequestReceiveLoginBonus(LoginBonusType.Normal, ok, ng, null, false)));

		Assert.False(UserManager.Instance.IsLoginBonusReceivable(LoginBonusType.Normal));
		Assert.Equal(1, UserManager.Instance.GetLoginBonusUserData(LoginBonusType.Normal).ReceivedNo);
		// The coin is checked on the server's side: the bonus adds 1000 to the coin read before
		// the request.
		Assert.Equal(coin + 1000, (long)Player.User["coin"]);

		// The login stamina refill: once in the current window, then no more.
		Player.User["sta"] = 1;
		// A staRecTime twenty minutes ahead means stamina is not yet full; the refill then sets
		// the client's stamina to its maximum.
		Player.User["staRecTime"] = GameServer.State.Date(DateTime.Now.AddMinutes(20));
		ReloadUser();
		Assert.True(MenuManager.Instance.LoginBonusStaminaRecoverable());
		Await<LoginBonusStaminaRecoverModel>((ok, ng) => MenuManager.Instance.RequestLoginBonusStaminaRecover(ok, ng, false));
		Assert.Equal(UserManager.Instance.GetStaminaMax(), UserManager.Instance.GetStamina());
		Assert.False(MenuManager.Instance.LoginBonusStaminaRecoverable(true));

		// Asked again in the same window (stamina spent since): refused, and the client's stamina stays the server's.
		Player.User["sta"] = 5;
		Player.User["staRecTime"] = GameServer.State.Date(DateTime.Now.AddMinutes(20));
		ReloadUser();
		int sta = UserManager.Instance.GetStamina();
		// The second request still answers through the success callback, with Status Done instead
		// of an error, and the stamina read before it stays unchanged.
		var again = Await<LoginBonusStaminaRecoverModel>((ok, ng) => MenuManager.Instance.RequestLoginBonusStaminaRecover(ok, ng, false));
		Assert.Equal(LoginBonusStaminaRecoverStatus.Done, again.Status);
		Assert.Equal(sta, UserManager.Instance.GetStamina());
	}

	[Fact]
	public void QuestSelectListsTheOpenDungeonAndItsFirstFloor()
	{
		Login();
		var dungeons = new List<int>();
		var released = new HashSet<int>();
		DateTime next;
		// Fills dungeons and released for the home's normal list at the client's clock and gives
		// the next change time in next, which this test does not check.
		DungeonListController.GetShowDungeons(GameUtility.HomeDungeonType.Normal, WWWManager.Instance.Now, dungeons, released, out next);

		Assert.Equal(new[] { 1000001 }, dungeons);
		Assert.Equal(new[] { 2000001 }, UserManager.Instance.GetShowFloors(1000001));
		Assert.Equal(Defs.FloorType.Normal, DungeonUtility.GetDungeonFloorType(1000001));
		// The floor costs 3; below rank 30 the novice bonus halves it (floored, at least 1).
		Assert.Equal(3, MasterManager.Instance.GetDungeon(1000001).GetFloor(2000001).sta);
		Assert.True(UserManager.Instance.HasNoviceBonus);
		// Worked: 3 halved is 1.5, floored to 1, which also meets the minimum of 1.
		Assert.Equal(1, MenuUtility.GetStaminaCost(1000001, 2000001));
	}

	[Fact]
	public void BreakingAFloorSpendsItsStamina()
	{
		Login();
		// Read before the break so the spent amount can be checked against the server's own count.
		int sta = (int)Player.User["sta"];
		// The break is recorded on GamePlayManager first, then WWWBreakDungeonOperation is built
		// and sent in a batch of its own.
		Assert.True(GamePlayManager.Instance.BreakDungeon(1000001, 2000001, false));

		Recorder rec = Batch(r => WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWBreakDungeonOperation>(r, r).Build()));

		Assert.Equal(WWW_ERROR_CODE.Normal, rec.Error);
		// The server takes what the floor list shows (the novice bonus halves it).
		Assert.Equal(sta - MenuUtility.GetStaminaCost(1000001, 2000001), (int)Player.User["sta"]);
	}

	[Fact]
	public void UnitBoxFiltersByAttributeAndKeepsFavourites()
	{
		Login();
		SortModel sort = MenuManager.Instance.GetSort(SortUtility.SortPlace.Default);
		sort.AttrFilter = 1 << (int)GameUtility.Attr.Water;

		Assert.True(SortUtility.IsFiltered(User.GetUnit(2), SortUtility.SortPlace.Default));
		Assert.False(SortUtility.IsFiltered(User.GetUnit(1), SortUtility.SortPlace.Default));

		// The favourite is added on the device and read back after Restart, so the list has to be
		// saved under dataPath and not only held in memory.
		MenuManager.Instance.FavoriteUnitAdd(4);
		Restart();
		Assert.True(MenuManager.Instance.FavoriteUnitContains(4));
		Assert.False(MenuManager.Instance.FavoriteUnitContains(3));
	}

	[Fact]
	public void AnAbilityFilterOfTheOldFormatIsKeptAfterItMovesToTheNewOne()
	{
		// Saved in the old format as a single bit mask holding ability 3, with no login needed.
		SaveManager.Instance.SaveFilter(SortUtility.FilterType.Ability, 1 << 3, SortUtility.SortPlace.Default);

		// Loaded twice: the first load moves the filter to the new format and the second reads the
		// moved copy, so the bit must survive both.
		for (int i = 0; i < 2; i++)
		{
			var sort = new SortModel(SortUtility.SortPlace.Default);
			sort.LoadSortType();
			Assert.True(sort.NewAbilityFilter.IsEnable(3));
		}
	}

	[Fact]
	public void DeckAndFormationEditsAreKeptOnTheDevice()
	{
		Login();
		DeckModel deck = User.Deck;
		// SetDeck takes the deck, the slot and the uid: deck 2 gets uid 4 in slot 0 and uid 3 in
		// slot 1.
		deck.SetDeck(2, 0, 4);
		deck.SetDeck(2, 1, 3);
		deck.SetDeckName(2, "Raid");
		deck.ActiveDeckIndex = 2;
		// Swaps display positions 0 and 1 of the active formation; after the restart the leader is
		// read at position 1.
		deck.SetActiveFormation(GameUtility.SwapFormation(0, 1, deck.ActiveDeckFormation));

		Restart();
		deck = User.Deck;
		Assert.Equal(2, deck.ActiveDeckIndex);
		Assert.Equal(new[] { 4, 3, 0, 0 }, deck.ActiveDeck);
		Assert.Equal("Raid", deck.DeckNames[2]);
		Assert.Equal(1, deck.GetActiveDeckLeaderPosition());
		Assert.True(User.IsDecked(3, false));
	}

	[Fact]
	public void CompositionFeedsAMaterialToTheBaseUnit()
	{
		Login();
		long coin = User.Coin;
		UnitModel material = User.GetUnit(5);
		// The gain is worked out first from the base's and the material's attributes, so the new
		// experience can be checked as the old plus exactly this.
		int gain = CompositeCalculator.CalcMaterialExp(User.GetUnit(1).Attr, material.Attr, material.MaterialExp);
		// Level and experience are read before the request changes them; the expected coin cost
		// uses the old level with one material.
		int lv = User.GetUnit(1).Lv;
		int exp = User.GetUnit(1).Exp;

		Await<CompositeResultModel>((ok, ng) => MenuManager.Instance.RequestComposite(
			new CompositeRequestParams { baseUid = 1, materialUids = new[] { 5 } }, ok, ng, false));

		Assert.Null(User.GetUnit(5));
		Assert.Equal(coin - CompositeCalculator.CalcCost(lv, 1), User.Coin);
		Assert.Equal(exp + gain, User.GetUnit(1).Exp);
	}

	[Fact]
	public void EvolutionReplacesTheBaseUnitInTheDecks()
	{
		Login();
		User.Deck.SetDeck(0, 0, 1);
		// The target id is looked up in the masters from the base's id; the assertions below then
		// expect the evolved unit's id to be 3000002.
		var param = new EvolutionRequestParam(1, MasterManager.Instance.GetEvolutionUnit(User.GetUnit(1).Id).id, new int[5]);
		param.materialUids.Add(5);

		var res = Await<EvolutionResultModel>((ok, ng) => MenuManager.Instance.RequestEvolution(
			new EvolutionRequestParams(new List<EvolutionRequestParam> { param }), ok, ng, false));

		// The evolved unit gets a new uid from the server, so the deck is checked against that uid
		// and not against the old 1.
		int muid = res.units[0].muid;
		Assert.Null(User.GetUnit(1));
		Assert.Null(User.GetUnit(5));
		Assert.Equal(3000002, User.GetUnit(muid).Id);
		Assert.Equal(muid, User.Deck.Decks[0, 0]);
	}

	[Fact]
	public void SellingAUnitPaysAndRemovesIt()
	{
		Login();
		long coin = User.Coin;

		// The reply's coin is the new total: the client's coin must equal it after unit 6 is sold.
		var res = Await<SellResultModel>((ok, ng) => MenuManager.Instance.RequestSell(new SellRequestParams { uids = new[] { 6 } }, ok, ng, false));

		Assert.Null(User.GetUnit(6));
		Assert.True(User.Coin > coin);
		Assert.Equal(res.coin, User.Coin);
		Assert.Equal(5, User.UnitCount);
	}

	[Fact]
	public void JewelizingTurnsUnitsIntoTheJewelsTheClientForetells()
	{
		Login();
		// A unit with a badge: the badge is foretold as a jewel of its id, as many as its level.
		Player.User["units"][4]["badges"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"id\":1001,\"lv\":2}]");
		ReloadUser();
		// Foretold while units 5 and 6 still exist; the held count of each foretold jewel is kept
		// so that each can be checked to grow by exactly its foretold count.
		List<JewelModel> foretold = UnitUtility.JewelizeUnits(new[] { User.GetUnit(5), User.GetUnit(6) });
		Assert.Contains(foretold, j => j.id == 1001 && j.cnt == 2);
		var before = new Dictionary<int, int>();
		foreach (JewelModel jewel in foretold)
		{
			JewelModel held = User.GetJewel(jewel.id);
			// A jewel not yet held counts from 0.
			before[jewel.id] = held == null ? 0 : held.cnt;
		}

		Await<JewelizeResultModel>((ok, ng) => MenuManager.Instance.RequestJewelize(new JewelizeRequestParams { uids = new[] { 5, 6 } }, ok, ng, false));

		Assert.Null(User.GetUnit(5));
		Assert.Null(User.GetUnit(6));
		foreach (JewelModel jewel in foretold)
		{
			Assert.Equal(before[jewel.id] + jewel.cnt, User.GetJewel(jewel.id).cnt);
		}
	}

	[Fact]
	public void ABadgeJewelComposedIsHeldAndEquippedAndOthersRefused()
	{
		Login();
		((Newtonsoft.Json.Linq.JArray)Player.User["jewels"]).Add(Newtonsoft.Json.Linq.JObject.Parse("{\"id\":1001,\"cnt\":3}"));
		ReloadUser();

		// The composition dialog sends two levels of the badge jewel, with the badge in badgeIds.
		var badgeJewel = CompositeJewelModel.Create(JewelModel.Create(1001, 2), User.GetJewelCount(1001));
		Await<CompositeResultModel>((ok, ng) => MenuManager.Instance.RequestComposite(
			new CompositeRequestParams { baseUid = 1, materialJewels = new[] { badgeJewel }, badgeIds = new[] { 1001 } }, ok, ng, false));
		Assert.Equal(1, User.GetJewelCount(1001));
		Assert.Equal(2, User.GetUnit(1).Badges.Find(b => b.id == 1001).lv);
		// The base's five sub-attribute experience values stay all zero after the badge jewel is
		// fed.
		Assert.Equal(new int[5], User.GetUnit(1).SubAttrExp);

		Assert.Equal(WWW_ERROR_CODE.Normal, Await((ok, ng) => MenuManager.Instance.RequestChangeEquipBadges(1, new[] { 1001, 0 }, ok, ng, false)));
		Assert.Equal(new[] { 1001, 0 }, User.GetUnit(1).EquipBadges);
		// Checked on the server too, where unit 1 is the first entry of its units.
		Assert.Equal(1001, (int)Player.User["units"][0]["equipBadges"][0]);

		// A badge the unit does not hold: the server refuses and the unit keeps its badges.
		Assert.NotEqual(WWW_ERROR_CODE.Normal, Await((ok, ng) => MenuManager.Instance.RequestChangeEquipBadges(1, new[] { 99, 0 }, ok, ng, false)));
		Assert.Equal(new[] { 1001, 0 }, User.GetUnit(1).EquipBadges);
	}

	[Fact]
	public void AUnitWithAnEmptyBadgeSlotCountsItsBadgesHp()
	{
		Login();
		// Two slots, the badge in the first: the second slot's 0 matches no badge the unit holds.
		Player.User["units"][0]["badges"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"id\":1001,\"lv\":3}]");
		Player.User["units"][0]["equipBadges"] = Newtonsoft.Json.Linq.JArray.Parse("[1001,0]");
		ReloadUser();

		UnitModel unit = User.GetUnit(1);
		// The Power Soul at level 3 of 5: 1 + (5 - 1) * (3 - 1) / (5 - 1) = 3 HP.
		Assert.Equal(unit.Hp + 3, unit.HpTotal);
	}

	[Fact]
	public void ABadgeOfOneLevelGivesItsEffect()
	{
		// The master's first badge is changed before Login so the client loads it with one level
		// and equal minimum and maximum effects, which leaves 4 as the only possible effect.
		var badge = (Newtonsoft.Json.Linq.JObject)server.State.Master["badges"][0];
		badge["maxLv"] = 1;
		badge["minEff"] = 4;
		badge["maxEff"] = 4;
		badge["com"] = "HP +{0}";
		Login();
		Player.User["units"][0]["badges"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"id\":1001,\"lv\":1}]");
		ReloadUser();

		Assert.Equal("HP +4", User.GetUnit(1).Badges[0].Explain);
	}

	[Fact]
	public void SubAttributesAreChanged()
	{
		Login();
		// Sets sub-attribute 1 to 3 and sub-attribute 2 to 0 for unit 1; only the first is checked
		// on the server.
		var param = new SubAttrSettingRequestParams { muid = 1, sub1AttrValue = 3, sub2AttrValue = 0 };

		Assert.Equal(WWW_ERROR_CODE.Normal, Await((ok, ng) => MenuManager.Instance.RequestSubAttrSetting(param, ok, ng, false)));

		Assert.Equal(3, (int)Player.User["units"][0]["sub1Attr"]);
	}

	[Fact]
	public void ShopRefillsStaminaWithADrugAndWidensTheBox()
	{
		Login();
		// No stamina and a full refill five hours away, so the drug can be used.
		Player.User["sta"] = 0;
		// staRecTime is when stamina is full again.
		Player.User["staRecTime"] = GameServer.State.Date(DateTime.Now.AddHours(5));
		ReloadUser();
		int monMax = UserManager.Instance.GetMonMax();

		Assert.Equal(WWW_ERROR_CODE.Normal, Await((ok, ng) => MenuManager.Instance.RequestRecoverStamina(true, ok, ng, false)));
		Assert.Equal(UserManager.Instance.GetStaminaMax(), UserManager.Instance.GetStamina());
		Assert.Equal(0, (int)Player.User["staDrug"]);
		// Full stamina cannot be refilled again.
		Assert.Equal(WWW_ERROR_CODE.RecoverStaminaFull, Await((ok, ng) => MenuManager.Instance.RequestRecoverStamina(true, ok, ng, false)));

		// Widening the box must raise the unit maximum above the one read before the drug.
		Await<ExtMonsterBoxResultModel>((ok, ng) => MenuManager.Instance.RequestExtMonsterBox(ok, ng, false));
		Assert.True(UserManager.Instance.GetMonMax() > monMax);
	}

	[Fact]
	public void AMailBonusIsReceivedAndMarkedOnTheDevice()
	{
		Login();
		bool done = false;
		MenuManager.Instance.CheckRTDataNoMp(() => done = true, false, true);
		TitleShopTests.RunUntil(() => done);
		// The stone count is read from the server before mail 1 is received; that mail holds 5
		// stones.
		long stone = (long)Player.User["mstone"];
		// Both gift mails (stones, a unit) count as receivable.
		Assert.Equal(2, MenuManager.Instance.GetReceivableMailCount());

		Await<BonusReceiveResultModel>((ok, ng) => MenuManager.Instance.RequestBonusReceive(1, ok, ng, false));

		Assert.Equal(stone + 5, (long)Player.User["mstone"]);
		// Mail 1 is then marked received in the menu's store, so only one gift mail stays
		// receivable.
		Assert.True(MenuManager.Instance.Mails[1].mail.HasReceived);
		Assert.Equal(1, MenuManager.Instance.GetReceivableMailCount());
	}

	[Fact]
	public void AnAchievedMissionsRewardIsReceivedAndOneTakenElsewhereIsMarked()
	{
		Login();
		// The first achieved mission of the reply is received; its reward is one stone.
		var res = Await<MissionUserResultModel>((ok, ng) => MenuManager.Instance.RequestMissionUser(MissionListType.All, ok, ng, false));
		UserAchievedMisModel achieved = res.mission.achieved[0];
		Assert.Contains(User.Mission.AchievedWithoutReceived, m => m.id == achieved.id);
		int stone = User.Mstone;

		Await<MissionReceiveRewardResultModel>((ok, ng) => MenuManager.Instance.RequestReceiveMissionReward(achieved.id, achieved.achieved, false, ok, ng, false));
		Assert.Equal(stone + 1, User.Mstone);
		Assert.DoesNotContain(User.Mission.AchievedWithoutReceived, m => m.id == achieved.id);

		// Mission 2 achieved and received on another device: the refusal marks it received here too.
		Player.Own["mission"]["achieved"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"id\":1,\"achieved\":\"20240101000000\"},{\"id\":2,\"achieved\":\"20240102000000\"}]");
		// Fetched again so the client sees mission 2 as achieved and not received.
		Await<MissionUserResultModel>((ok, ng) => MenuManager.Instance.RequestMissionUser(MissionListType.All, ok, ng, false));
		((Newtonsoft.Json.Linq.JArray)Player.Own["mission"]["received"]).Add(Newtonsoft.Json.Linq.JObject.Parse("{\"id\":2,\"received\":\"20240103000000\",\"achieved\":\"20240102000000\"}"));
		bool done = false;
		WWW_ERROR_CODE error = WWW_ERROR_CODE.Normal;
		// Called directly rather than through the generic Await, because a refusal is expected;
		// the error MissionAlreadyReceived must still clear mission 2 from the client's list.
		MenuManager.Instance.RequestReceiveMissionReward(2, "20240102000000", false, r => done = true, e => { error = e; done = true; }, false);
		TitleShopTests.RunUntil(() => done);
		Assert.Equal(WWW_ERROR_CODE.MissionAlreadyReceived, error);
		Assert.Empty(User.Mission.AchievedWithoutReceived);
	}

	[Fact]
	public void ASlateRewardIsReceivedOnce()
	{
		Login();
		// With slate at 3 there is one receivable reward, worth 1000 coins; after it is received
		// the count falls to 0.
		Player.User["slate"] = 3;
		ReloadUser();
		MenuManager.Instance.SlateRewardCheckLater = true;
		Assert.Equal(1, MenuManager.Instance.GetReceivableSlateRewardCount());
		long coin = User.Coin;

		Await<ReceiveSlateRewardResultModel>((ok, ng) => MenuManager.Instance.RequestReceiveSlateReward(1, ok, ng, false));

		Assert.Equal(coin + 1000, User.Coin);
		Assert.Equal(0, MenuManager.Instance.GetReceivableSlateRewardCount());
	}

	[Fact]
	public void TheNameAndTheEmblemsAreChanged()
	{
		Login();
		// The new name is checked on both sides: the client's User and the server's record.
		Assert.Equal(WWW_ERROR_CODE.Normal, Await((ok, ng) => MenuManager.Instance.RequestChangeName("Ayame", ok, ng, false)));
		Assert.Equal("Ayame", User.Name);
		Assert.Equal("Ayame", (string)Player.User["name"]);

		// The emblem screen reads six slots and saves all six, as EtcUserEmblemViewController does.
		Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, UserManager.Instance.GetVEmbs());
		Assert.Equal(WWW_ERROR_CODE.Normal, Batch(r =>
		{
			// The emblem change goes through Batch rather than MenuManager; Setup takes all six
			// slots, here moving emblem 1 from slot 0 to slot 1.
			var op = WWWManager.GetOperation<WWWChangeEmblemOperation>(r, r);
			op.Setup(0, 1, 0, 0, 0, 0);
			WWWManager.Instance.SetOperation(op);
		}).Error);
		// Reloaded so GetVEmbs reads the slots as the server now has them.
		ReloadUser();
		Assert.Equal(new[] { 0, 1, 0, 0, 0, 0 }, UserManager.Instance.GetVEmbs());
	}

	[Fact]
	public void SupportGetsAnInquiryCode()
	{
		Login();
		var res = Await<SecretCodeResultModel>((ok, ng) => MenuManager.Instance.RequestGetSecretCode(ok, ng, false));
		Assert.False(string.IsNullOrEmpty(res.sCode));
	}

	[Fact]
	public void OptionsAreKeptInTheSaveFile()
	{
		// Needs no login: the option is kept on the device only.
		var item = new GameObject("ArrowAlpha").AddComponent<OptionArrowAlphaController>();
		EngineLoop.Step();
		// Each tap steps the arrow alpha 0, 1, 2, 3 (off) and round again.
		for (int tap = 0; tap < 6; tap++)
		{
			// Six taps from 0 go 1, 2, 3, 0, 1, 2, so the saved alpha is 2.
			item.gameObject.SendMessage("ReceiveMessage", 0);
		}
		item.Save();

		// A new world on the same folder reads back what Save wrote.
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
		Assert.Equal(2, SaveManager.Instance.LoadArrowAlpha());
	}

	[Fact]
	public void CompositionCostsAndTheSameAttributeBonus()
	{
		// Worked figures: level 10 with 3 materials costs 3000 and a badge at 4 costs 4000; the
		// same attribute adds a fifth, so 100 becomes 120 and 7 becomes 8.4, truncated to 8, while
		// different attributes leave 100 as is.
		Assert.Equal(3000, CompositeCalculator.CalcCost(10, 3));
		Assert.Equal(4000, CompositeCalculator.CalcBadgeCost(4));
		Assert.Equal(120, CompositeCalculator.CalcMaterialExp(GameUtility.Attr.Fire, GameUtility.Attr.Fire, 100));
		Assert.Equal(8, CompositeCalculator.CalcMaterialExp(GameUtility.Attr.Fire, GameUtility.Attr.Fire, 7));
		Assert.Equal(100, CompositeCalculator.CalcMaterialExp(GameUtility.Attr.Fire, GameUtility.Attr.Water, 100));
	}

	[Fact]
	public void LoginBonusCycleCompletesEveryItemCountDays()
	{
		// Seven item slots make a cycle of seven days.
		var bonuses = new LoginBonusMasterModel.Bonuses { items = new LoginBonusMasterModel.Bonuses.Item[7] };
		var data = new LoginBonusUserModel.UserData();
		for (int day = 1; day <= 14; day++)
		{
			// Receiving twice on one day counts once; clearing isReceivedToday starts the next
			// day, so fourteen days give ReceivedNo 14 and two completed cycles.
			data.ReceiveToday(bonuses);
			data.ReceiveToday(bonuses);
			data.isReceivedToday = 0;
		}
		Assert.Equal(14, data.ReceivedNo);
		Assert.Equal(2, data.ReceivedCompNo);
	}

	[Fact]
	public void LoginStaminaRecoveryWindowsOpenAtFourTwelveAndTwenty()
	{
		MenuManager menu = MenuManager.Instance;
		// Windows open at 4, 12 and 20 o'clock: 13:30 goes back to 12:00 that day, 2:10 back to
		// 20:00 the day before, 21:15 on to 4:00 the next day, and 4:00 exactly on to 12:00, so
		// the next window is strictly after the time given.
		Assert.Equal(new DateTime(2024, 3, 5, 12, 0, 0), menu.GetPrevLoginBonusStaminaRecoverTime(new DateTime(2024, 3, 5, 13, 30, 0)));
		Assert.Equal(new DateTime(2024, 3, 4, 20, 0, 0), menu.GetPrevLoginBonusStaminaRecoverTime(new DateTime(2024, 3, 5, 2, 10, 0)));
		Assert.Equal(new DateTime(2024, 3, 6, 4, 0, 0), menu.GetNextLoginBonusStaminaRecoverTime(new DateTime(2024, 3, 5, 21, 15, 0)));
		Assert.Equal(new DateTime(2024, 3, 5, 12, 0, 0), menu.GetNextLoginBonusStaminaRecoverTime(new DateTime(2024, 3, 5, 4, 0, 0)));
	}

	[Fact]
	public void DeckRulesPositionsAndUnitReplacement()
	{
		Login();
		DeckModel deck = User.Deck;
		deck.SetDeck(0, 0, 1);
		deck.SetDeck(0, 1, 2);
		deck.SetGvmDeck(1, 1);
		// 0x3201: display slot 0 holds deck slot 1 and slot 1 holds the leader.
		deck.SetFormation(0, 0x3201);

		// GetPosition takes the deck and a deck slot and gives its display position: the leader at
		// position 1, deck slot 1 at position 0.
		Assert.Equal(1, deck.GetPosition(0, DeckModel.LEADER_SLOT_INDEX));
		Assert.Equal(0, deck.GetPosition(0, 1));
		Assert.True(deck.Constains(1, true));
		Assert.False(deck.Constains(6, true));

		// The replacement reaches both the normal deck and the GvM deck, which both held uid 1.
		deck.ReplaceUnit(1, 6);
		Assert.Equal(6, deck.Decks[0, 0]);
		Assert.Equal(6, deck.GvmDeck[1]);
		Assert.False(deck.Constains(1, true));
	}

	[Fact]
	public void TechnicalConditionsJudgeTheActiveDeck()
	{
		Login();
		DeckModel deck = User.Deck;
		deck.ActiveDeckIndex = 0;
		deck.SetDeck(0, 0, 1);
		deck.SetDeck(0, 1, 2);
		deck.SetDeck(0, 2, 0);
		deck.SetDeck(0, 3, 0);
		// Attribute masks hold one bit per attribute.
		int water = 1 << (int)GameUtility.Attr.Water;
		int fireOrWater = water | 1 << (int)GameUtility.Attr.Fire;

		// With no conditions the deck passes; with the first condition set and water as the mask,
		// the second argument decides between the inhibited and the necessary attribute error, and
		// adding fire to the mask clears the latter.
		Assert.Equal(GameUtility.TechnicalNgReason.None, UserManager.Instance.GetDeckTechnicalNgReason(0, 0, 0, 0, 0, 0));
		Assert.Equal(GameUtility.TechnicalNgReason.InhibitedAttrError, UserManager.Instance.GetDeckTechnicalNgReason(1, GameUtility.TECHNICAL_CONDITION_DISABLE, water, 0, 0, 0));
		Assert.Equal(GameUtility.TechnicalNgReason.NecessaryAttrError, UserManager.Instance.GetDeckTechnicalNgReason(1, 0, water, 0, 0, 0));
		Assert.Equal(GameUtility.TechnicalNgReason.None, UserManager.Instance.GetDeckTechnicalNgReason(1, 0, fireOrWater, 0, 0, 0));
	}

	[Fact]
	public void TheMailStoreKeepsTheNewestAndTheirReadState()
	{
		Login();
		var mails = (Newtonsoft.Json.Linq.JArray)Player.Own["mails"];
		// Clones mail 0 with ids 3 up to one over MAIL_NUM_MAX, so together with the two mails
		// already there the store gets one more than it keeps.
		for (int id = 3; id <= GameUtility.MAIL_NUM_MAX + 1; id++)
		{
			var mail = (Newtonsoft.Json.Linq.JObject)mails[0].DeepClone();
			mail["id"] = id;
			mails.Add(mail);
		}
		bool done = false;
		MenuManager.Instance.CheckRTDataNoMp(() => done = true, false, true);
		TitleShopTests.RunUntil(() => done);

		// One over the limit: the oldest (smallest id) goes.
		Assert.Equal(GameUtility.MAIL_NUM_MAX, MenuManager.Instance.Mails.Count);
		Assert.False(MenuManager.Instance.Mails.ContainsKey(1));
		// Mail 2's read state is set and saved with SaveMails before the restart; mail 3 was never
		// read.
		MenuManager.Instance.Mails[2].hasRead = true;
		MenuManager.Instance.SaveMails(true);

		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
		Dictionary<int, MailModel> saved = SaveManager.Instance.LoadMails();
		Assert.Equal(GameUtility.MAIL_NUM_MAX, saved.Count);
		Assert.True(saved[2].HasRead);
		Assert.False(saved[3].HasRead);
	}

	[Fact]
	public void SavedDecksWithUnitsNoLongerOwnedAreRebuilt()
	{
		Login();
		// A saved deck holding uid 99, which the user does not own; LoadDecks then rebuilds the
		// decks.
		SaveManager.Instance.SaveDecks(new[] { 99, 0, 0, 0 });
		UserManager.Instance.LoadDecks();
		// The default first deck starts from the lowest uid.
		Assert.Equal(1, User.Deck.Decks[0, 0]);
	}

	[Fact]
	public void AttributeFilterIsOrAndTypeFilterFollowsItsMode()
	{
		var sort = new SortModel(SortUtility.SortPlace.Default);
		// With no filter set every attribute passes; mask 0b00101 keeps attributes 0 and 2 and
		// drops 1.
		Assert.True(SortUtility.IsAttrFiltered(sort, 4));
		sort.AttrFilter = 0b00101;
		Assert.True(SortUtility.IsAttrFiltered(sort, 0));
		Assert.True(SortUtility.IsAttrFiltered(sort, 2));
		Assert.False(SortUtility.IsAttrFiltered(sort, 1));

		int attacker = (int)GameUtility.UnitType.Attacker;
		int counter = (int)GameUtility.UnitType.Counter;
		// Type bits 0 and 5: in AND mode Attacker alone fails while Attacker with Counter passes,
		// and in OR mode Attacker alone passes.
		sort.TypeFilter = (1 << 0) | (1 << 5);
		sort.IsTypeFilterAnd = true;
		Assert.False(SortUtility.IsTypeFiltered(sort, attacker));
		Assert.True(SortUtility.IsTypeFiltered(sort, attacker | counter));
		sort.IsTypeFilterAnd = false;
		Assert.True(SortUtility.IsTypeFiltered(sort, attacker));

		// Rarity bit 4 matches rarity 5 and not 4, so the bit index is the rarity less one.
		sort.RarityFilter = 1 << 4;
		Assert.True(SortUtility.IsRarityFiltered(sort, 5));
		Assert.False(SortUtility.IsRarityFiltered(sort, 4));
	}

	[Fact]
	public void TheDungeonCacheKeepsChallengeFloorsWithTheirDeckAndRules()
	{
		// Built in memory rather than taken from the server, so no login is needed.
		var floor = new FloorMasterModel
		{
			id = 2900001,
			name = "Dojo 1",
			monsters = new[] { 3000001 },
			c_data = new ChallengeModel
			{
				txtCon = "Win in 3 turns",
				criFlg = 1,
				atk4Flg = -1,
				decks = new[] { new GameUnitMasterModel { id = 3000002, lv = 10, pos = 2 } },
				rewards = new[] { new RewardModel { type = GameUtility.RewardType.Coin, cnt = 100 } },
			},
		};
		var dungeon = new DungeonMasterModel { id = 1500001, name = "Dojo", tech = 1, floors = new[] { floor } };
		// The dungeon cache as MasterManager writes it, read back after a restart.
		SaveManager.Instance.OpenDungWriter();
		SaveManager.Instance.SaveDungMaster(dungeon);
		SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Challenge);
		SaveManager.Instance.CloseDungWriter();
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
		bool error = false;
		// The flag passed by ref is checked below to be false after the read; the first entry read
		// back is the dungeon written.
		DungeonMasterModel loaded = SaveManager.Instance.LoadDungMasterModel(GameUtility.DungeonType.Challenge, ref error)[0];

		Assert.False(error);
		Assert.Equal("Dojo", loaded.name);
		Assert.True(loaded.IsTech);
		ChallengeModel c = loaded.GetFloor(2900001).c_data;
		Assert.Equal("Win in 3 turns", c.txtCon);
		Assert.Equal(3000002, c.decks[0].id);
		Assert.Equal(2, c.decks[0].pos);
		Assert.Equal(100, c.rewards[0].cnt);
		// criFlg 1 and atk4Flg -1 give two rule lines, critical allowed and four attacks
		// forbidden, joined by a newline.
		Assert.Equal(StringUtility.CHALLENGE_RULE_CRITICAL_OK + "\n" + StringUtility.CHALLENGE_RULE_4ATK_NG, c.GetRuleString());
	}
}
