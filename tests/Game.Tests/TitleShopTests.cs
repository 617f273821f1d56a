/*
 * Exercises the title area's jobs through the game's own managers, stepping EngineLoop frame by
 * frame, against the GameServer.Server that ServerTestBase starts for each test. The constructor
 * hangs the /ManagerCollection on a fresh world and points WWWManager at the server before any
 * manager is touched. Requests go out through a Caller that records every Complete code, and Send,
 * Start, Request and Refused step the loop with RunUntil until a new code or callback arrives,
 * failing after 600 frames. Restart drops every object but keeps the data folder, so a second
 * Login shows what survives on disk. Tests change server.State between steps to change what the
 * server answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// Title, tutorial, master data, gacha and shop: each job of the area through the managers, models and
/// operations its screens call, under the engine's player loop, against the game server stand-in.
/// </summary>
public class TitleShopTests : ServerTestBase
{
	/// <summary>
	/// The base constructor runs first, so the engine has been reset, the data folder set and the
	/// server started on its port before Managers reads server.BaseUrl.
	/// </summary>
	public TitleShopTests()
	{
		Managers();
	}

	/// <summary>
	/// base.Dispose resets the world, so the purchase manager has to be reached and disabled before
	/// that call, while it is still findable.
	/// </summary>
	public override void Dispose()
	{
		// The billing plugin's events are static: the purchase manager leaves them as it goes, which a reset skips.
		GameObject managers = GameObject.Find("/ManagerCollection");
		// Either step can come back null, for example after the transfer test, whose finally block
		// resets the world and leaves no /ManagerCollection; the null checks skip the disabling
		// then.
		PurchaseManager purchases = managers != null ? managers.GetComponent<PurchaseManager>() : null;
		if (purchases != null)
		{
			purchases.enabled = false;
		}
		base.Dispose();
		// These notification lists are cleared after the reset, so the next test's Assert.Single
		// and Assert.Empty on them start from nothing.
		ELANManager.Scheduled.Clear();
		ELANManager.Cancelled.Clear();
	}

	#region The scene and the server

	/// <summary>The caller's side of a request, as the title implements it.</summary>
	private sealed class Caller : WWWOperationDelegate, WWWManagerDelegate
	{
		/// <summary>
		/// Holds one entry per Complete call, in arrival order; Start and Login read the entry at
		/// the count taken before a start, so an older result cannot satisfy a new wait.
		/// </summary>
		public readonly List<WWW_ERROR_CODE> Completed = new List<WWW_ERROR_CODE>();

		/// <summary>
		/// Success runs the continuation at once so a chained operation goes on; failure and cancel
		/// do nothing here, so an outcome is only seen through the code that Complete records.
		/// </summary>
		public void WWWSuccess(WWWOperation op, Action whenEnd) { whenEnd?.Invoke(); }
		public void WWWFailed(WWWOperation op) { }
		public void WWWCancel(WWWOperation op) { }
		public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) { Completed.Add(errorCode); }
	}

	/// <summary>What the scene's /ManagerCollection holds beside the managers (the sound source), and the server's address.</summary>
	private void Managers()
	{
		// A root object with this name is what GameObject.Find("/ManagerCollection") returns
		// later, and the managers' instances sit on it.
		new GameObject("ManagerCollection", typeof(AudioSource));
		// Set again on every Restart, because a reset drops the manager that held the address.
		WWWManager.Instance.serverURL = server.BaseUrl;
	}

	/// <summary>The game restarted on the same device: the objects go, the files stay.</summary>
	private void Restart()
	{
		// Objects go, but the folder path is given again right after, so saves, masters and device
		// id written before the restart are read back.
		EngineLoop.Reset();
		EngineLoop.DataPath = dataPath;
		Managers();
	}

	/// <summary>
	/// The condition is checked before each step, so an already true condition costs no frame; with
	/// the default 600 the loop makes at most 600 steps, and the final check fails with "timed
	/// out".
	/// </summary>
	internal static void RunUntil(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			EngineLoop.Step();
		}
		Assert.True(done(), "timed out");
	}

	/// <summary>
	/// The caller serves as both delegates, and build configures the operation before SetOperation
	/// queues it, since Start begins the run right after.
	/// </summary>
	private static WWW_ERROR_CODE Send<T>(Caller caller, Action<T> build = null) where T : WWWOperation
	{
		T op = WWWManager.GetOperation<T>(caller, caller);
		build?.Invoke(op);
		WWWManager.Instance.SetOperation(op);
		return Start(caller);
	}

	private static WWW_ERROR_CODE Start(Caller caller)
	{
		// If Completed already holds 2 codes, the wait is for a third and Completed[2] is
		// returned.
		int n = caller.Completed.Count;
		WWWManager.Instance.StartOperations(caller);
		RunUntil(() => caller.Completed.Count > n);
		return caller.Completed[n];
	}

	/// <summary>
	/// The title's chain (TitleController.Register ... LoadMasterDataComplite): register, login, the user data, the
	/// masters; a device registered before gets AddedUserData and logs in all the same.
	/// </summary>
	private WWW_ERROR_CODE Login()
	{
		// Registration's code is handed back unchecked: Normal for a new device, AddedUserData for
		// one registered before, as the tests assert.
		var caller = new Caller();
		WWW_ERROR_CODE registered = Send<WWWRegisterOperation>(caller);
		WWWManager.Instance.Clear();
		int n = caller.Completed.Count;
		// Login is counted like Start: the code at the index taken just before is the one awaited,
		// and it has to be Normal.
		WWWManager.Instance.StartLogin(caller);
		RunUntil(() => caller.Completed.Count > n);
		Assert.Equal(WWW_ERROR_CODE.Normal, caller.Completed[n]);
		UserManager.Instance.SetOperation(caller);
		Assert.Equal(WWW_ERROR_CODE.Normal, Start(caller));
		MasterManager.Instance.SetMasterOperation(caller);
		Assert.Equal(WWW_ERROR_CODE.Normal, Start(caller));
		// Runs only after the user data and the masters have both answered Normal.
		UserManager.Instance.SetUpUserModel();
		return registered;
	}

	/// <summary>Runs a manager's request (its callbacks come through Complete) until one of them is called.</summary>
	private static T Request<T>(Action<Action<T>, Action<WWW_ERROR_CODE>> request) where T : class
	{
		// Success and failure both end the wait; a failure leaves result null, so the assert fails
		// with the server's code in its message.
		T result = null;
		WWW_ERROR_CODE error = WWW_ERROR_CODE.Normal;
		bool done = false;
		request(r => { result = r; done = true; }, e => { error = e; done = true; });
		RunUntil(() => done);
		Assert.True(result != null, "failed: " + error);
		return result;
	}

	private static WWW_ERROR_CODE Refused<T>(Action<Action<T>, Action<WWW_ERROR_CODE>> request)
	{
		// Nullable, so any code that arrives counts, including the enum's default value; a success
		// call makes Assert.False fail instead.
		WWW_ERROR_CODE? error = null;
		bool succeeded = false;
		request(r => succeeded = true, e => error = e);
		RunUntil(() => succeeded || error != null);
		Assert.False(succeeded);
		return error.Value;
	}

	private static string ServerDate(DateTime at)
	{
		// Dates for the server's JSON go through the server state's own formatter, so the banner
		// windows below are written as it writes them.
		return GameServer.State.Date(at);
	}

	/// <summary>
	/// The scene's dialog manager, set up before the managers start; the simple and common dialogs as Resources
	/// would give them (the asset data dialog has the common dialog's layout).
	/// </summary>
	private static DialogManager Dialogs()
	{
		DialogManager dialogs = UiTests.AddDialogManager(GameObject.Find("/ManagerCollection"));
		// An inactive shelf keeps the prefab templates from waking; they only serve as the sources
		// for the dialogs the manager shows.
		var shelf = new GameObject("Prefabs");
		shelf.SetActive(false);
		GameObject common = UiTests.Child(shelf, "CommonDialog", typeof(CommonDialogController));
		// Shown reads the explanation at Base/Explain, so this path has to stay as built here.
		GameObject explain = UiTests.Child(UiTests.Child(common, "Base"), "Explain", typeof(tk2dTextMesh));
		UiTests.Child(UiTests.Child(explain.transform.parent.gameObject, "Title"), "Text", typeof(tk2dTextMesh));
		// The two-button row; its No and Yes share one button here.
		GameObject row = UiTests.Child(common, "TwoButtons", typeof(DialogButtonController));
		GameObject button = UiTests.Child(row, "Button", typeof(CommonDialogButtonController), typeof(tk2dUIButton));
		UiTests.SetSerialized(button.GetComponent<CommonDialogButtonController>(), "buttonLabelObj", UiTests.Child(button, "Label", typeof(tk2dTextMesh)));
		row.GetComponent<DialogButtonController>().Buttons = new[] { button, button };
		UiTests.SetSerialized(common.GetComponent<CommonDialogController>(), "explainLabelObj", explain);
		// Three slots with only the middle one filled: the two-button row is the one layout these
		// dialogs can show.
		UiTests.SetSerialized(common.GetComponent<CommonDialogController>(), "ButtonObjects", new GameObject[] { null, row, null });
		UiTests.SetCachedPrefab(dialogs, "Common", common);
		// The asset data dialog is given the same object as the common one, which is why Shown
		// finds it as a CommonDialogController too.
		UiTests.SetCachedPrefab(dialogs, "RecoveryAssetData", common);
		UiTests.SetCachedPrefab(dialogs, "Simple", UiTests.MakeSimpleDialogPrefab());
		return dialogs;
	}

	/// <summary>The common dialog up now and its explanation.</summary>
	private static CommonDialogController Shown(DialogManager dialogs, out string explain)
	{
		// Null when no common dialog sits under the anchor; the explanation is then null as well,
		// which RunUntil waits past.
		CommonDialogController dialog = dialogs.Anchor.GetComponentInChildren<CommonDialogController>();
		explain = dialog != null ? dialog.transform.Find("Base/Explain").GetComponent<tk2dTextMesh>().text : null;
		return dialog;
	}

	/// <summary>A handler of the title's buttons or chain, on a title that sleeps (it needs none of its own objects).</summary>
	private static void TitleDoes(string method)
	{
		// The root is inactive before the controller is added, so the title's own start-up does
		// not run and only the chosen handler does.
		var root = new GameObject("TitleContents");
		root.SetActive(false);
		// The handler is private, hence the reflection; a wrong name makes GetMethod return null
		// and the call throw.
		typeof(TitleController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(root.AddComponent<TitleController>(), null);
	}

	#endregion

	#region 1. Boot, terms and agreement

	/// <summary>What the title's contents hold: the controller and the objects its fields name.</summary>
	private static TitleController Title()
	{
		// Built inactive so every field the controller reads is assigned before it wakes at
		// SetActive(true) at the end.
		var root = new GameObject("TitleContents");
		root.SetActive(false);
		TitleController title = root.AddComponent<TitleController>();
		title.BundleVersion = UiTests.Child(root, "BundleVersion", typeof(tk2dTextMesh));
		title.startBtnObj = UiTests.Child(root, "StartButton", typeof(tk2dSprite), typeof(TitleStartBtnController));
		title.GoogleSignIn = UiTests.Child(root, "GoogleSignIn");
		title.GoogleSignOut = UiTests.Child(root, "GoogleSignOut");
		title.transferBtnObj = UiTests.Child(root, "TransferButton", typeof(tk2dSprite));
		title.bannerRoot = UiTests.Child(root, "BannerRoot");
		title.bannerObj = UiTests.Child(title.bannerRoot, "Banner", typeof(MeshRenderer));
		// The banner's renderer gets a material object rather than none.
		title.bannerObj.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		title.InstructionView = UiTests.Child(root, "Instruction", typeof(InstructionViewController));
		var instruction = title.InstructionView.GetComponent<InstructionViewController>();
		instruction.backgroundObj = UiTests.Child(title.InstructionView, "Background", typeof(tk2dSlicedSprite));
		instruction.textObj = UiTests.Child(title.InstructionView, "Text", typeof(tk2dTextMesh));
		root.SetActive(true);
		return title;
	}

	/// <summary>The game's start: the scene's Initializer wakes.</summary>
	private static void Boot()
	{
		new GameObject("Initializer", typeof(Initializer));
		// One frame runs the Initializer; the migration test reads its results right after this
		// single step.
		EngineLoop.Step();
	}

	/// <summary>A first run where the player accepted the terms and the policy.</summary>
	private void Agreed()
	{
		// Booting first lets the first-boot migration run, which clears the agreement, so the
		// flags saved afterwards survive; the restart makes the test's own Boot a second one.
		Boot();
		SaveManager.Instance.SaveAgreement(true);
		SaveManager.Instance.SavePolicy(true);
		Restart();
	}

	[Fact]
	public void ABootAfterTheTermsWereAgreedShowsTheTitleWithTheServersBannerAndSendFlag()
	{
		Agreed();
		// The wait below ends only when the banner is active and Od.sendFlag reads 1, within 600
		// frames.
		server.State.World["ralnebex"] = 1;

		Boot();
		TitleController title = Title();
		RunUntil(() => title.bannerObj.activeSelf && Od.sendFlag == 1);

		Assert.False(title.InstructionView.activeSelf);
		Assert.True(SaveManager.Instance.LoadAgreement());
	}

	[Fact]
	public void TheTitleShowsABannerOnlyInsideItsTimeWindowAndOnItsDaysOfTheWeek()
	{
		Agreed();
		DateTime now = DateTime.Now;
		// The bit of the day after today: on a Saturday (6), (6 + 1) % 7 is 0 and the mask is 1 <<
		// 0 = 1, so the third banner is in its window but off today.
		int otherDay = 1 << (((int)WWWManager.Instance.Now.DayOfWeek + 1) % 7);
		// One banner ended yesterday, one starts tomorrow and one is current on another day, so no
		// banner may show.
		server.State.World["banners"] = JArray.FromObject(new[]
		{
			new { img = "res/banner/b1.png", url = "https://example.invalid/a", time = 5, beginAt = ServerDate(now.AddDays(-2)), endAt = ServerDate(now.AddDays(-1)), dwDay = 0 },
			new { img = "res/banner/b2.png", url = "https://example.invalid/b", time = 5, beginAt = ServerDate(now.AddDays(1)), endAt = ServerDate(now.AddDays(2)), dwDay = 0 },
			new { img = "res/banner/b3.png", url = "https://example.invalid/c", time = 5, beginAt = ServerDate(now.AddDays(-1)), endAt = ServerDate(now.AddDays(1)), dwDay = otherDay },
		});

		Boot();
		TitleController title = Title();
		// A fixed run of 120 frames, since the test waits for something not to happen.
		EngineLoop.Run(120);

		Assert.False(title.InstructionView.activeSelf);
		Assert.False(title.bannerObj.activeSelf);
		// With no banner shown, the banner root is expected at y = -128.
		Assert.Equal(new Vector3(0f, -128f, 0f), title.bannerRoot.transform.localPosition);
	}

	[Fact]
	public void AFirstBootMigratesTheOldSaveDataOnceAndAsksForTheTermsAgain()
	{
		// Values a former version would have left, written before any boot so the first Boot finds
		// them unmigrated.
		SaveManager save = SaveManager.Instance;
		save.SaveExtTutorialFlag(2048);
		save.SaveArrowAlpha(2);
		save.SaveAgreement(true);
		save.SetCacheVersion(3, MasterCache.Type.Unit);
		Restart();

		Boot();

		save = SaveManager.Instance;
		// The old "character set" hint bit also marks the lap hint as seen.
		Assert.Equal(2048 | 0x20000, save.LoadExtTutorialFlag());
		// Arrow alpha 2 becomes 3, the agreement is cleared and the unit cache version 3 drops to
		// 0, which forces the masters to be fetched again.
		Assert.Equal(3, save.LoadArrowAlpha());
		Assert.False(save.LoadAgreement());
		Assert.Equal(0, save.GetCacheVersion(MasterCache.Type.Unit));

		save.SaveAgreement(true);
		// The same old value written after the migration stays 2 on the next boot, showing the
		// migration runs once per data folder.
		save.SaveArrowAlpha(2);
		Restart();
		Boot();

		Assert.True(SaveManager.Instance.LoadAgreement());
		Assert.Equal(2, SaveManager.Instance.LoadArrowAlpha());
	}

	#endregion

	#region 2. Register and login

	[Fact]
	public void ANewDeviceRegistersLogsInAndGetsItsUserAndTheMasters()
	{
		// A fresh folder registers as a new device, so the code is Normal.
		Assert.Equal(WWW_ERROR_CODE.Normal, Login());

		// The uid handed out at login is the one saved on disk, which later logins and the
		// transfer compare against.
		Assert.True(WWWManager.Instance.Uid > 0);
		Assert.Equal(WWWManager.Instance.Uid, SaveManager.Instance.LoadUid());
		Assert.Equal("Player", UserManager.Instance.User.Name);
		Assert.Equal(500, UserManager.Instance.User.Point);
		Assert.Equal("Fire Pup", MasterManager.Instance.GetUnit(3000001).name);
		// Version 1 is the server's units version, recorded once the masters are written to the
		// disk cache.
		Assert.Equal(1, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));
		Assert.Equal("Swift", MasterManager.Instance.GetAbilitiyData(0).name);
	}

	[Fact]
	public void MastersTheServerCallsUnchangedComeFromTheDiskCacheUntilTheirVersionOrTheClientCodeChanges()
	{
		Login();
		int uid = WWWManager.Instance.Uid;
		// Renamed only on the server; the next login is expected to keep the cached names while
		// the versions are unchanged.
		server.State.Master["units"][0]["name"] = "Blaze Pup";
		server.State.Master["abilities"][0]["name"] = "Swifter";

		Restart();
		Assert.Equal(WWW_ERROR_CODE.AddedUserData, Login());
		Assert.Equal(uid, WWWManager.Instance.Uid);
		Assert.Equal("Fire Pup", MasterManager.Instance.GetUnit(3000001).name);
		Assert.Equal("Swift", MasterManager.Instance.GetAbilitiyData(0).name);

		// Only units move to version 2: units are fetched again ("Blaze Pup") while abilities stay
		// cached ("Swift").
		server.State.Master["versions"]["units"] = 2;
		Restart();
		Login();
		Assert.Equal("Blaze Pup", MasterManager.Instance.GetUnit(3000001).name);
		Assert.Equal("Swift", MasterManager.Instance.GetAbilitiyData(0).name);

		// A newer client code (cc) at register drops every cached version.
		server.State.World["cc"] = 2;
		Restart();
		Login();
		Assert.Equal("Swifter", MasterManager.Instance.GetAbilitiyData(0).name);
	}

	/// <summary>
	/// The end of the title's chain (GoToNextScene) with several interrupted battles in the user data and a resume
	/// file: the one of highest priority (dungeon, battle, guild battle, co-op dungeon, co-op fortress) is offered,
	/// and the player's yes resumes it with its own hash and mode.
	/// </summary>
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void TheTitleResumesTheInterruptedBattleOfHighestPriority(int first)
	{
		// Both arrays are in priority order; Skip(first) sets only the hashes from index first on,
		// so kinds[first] is the highest present. With first = 2: gHash, mpDHash and mpFHash are
		// set and the GVM message is offered.
		string[] kinds = { "dHash", "bHash", "gHash", "mpDHash", "mpFHash" };
		string[] messages = { StringUtility.RESUME_DUNGEON_MESSAGE, StringUtility.RESUME_BATTLE_MESSAGE, StringUtility.RESUME_GVM_MESSAGE, StringUtility.RESUME_COOP1x1_MESSAGE, StringUtility.RESUME_COOP_FORTRESS_MESSAGE };
		Login();
		GameServer.Player player = server.State.Players.Single();
		// The tutorial is marked finished on the server before the restart, so the next login
		// carries it.
		player.Tutorial = (int)GameUtility.TutorialStateNew.Finish;
		foreach (string kind in kinds.Skip(first))
		{
			player.User[kind] = "hash-" + kind;
		}
		Restart();
		// The dialog manager is built after the restart and before Login, so it exists when
		// GoToNextScene asks for the dialog.
		DialogManager dialogs = Dialogs();
		Login();
		SaveManager.Instance.SaveResumeVersion(1);

		TitleDoes("GoToNextScene");
		string explain = null;
		RunUntil(() => Shown(dialogs, out explain) != null);
		Assert.Equal(messages[first], explain);
		// Message 1 is taken as the player's yes.
		Shown(dialogs, out explain).ReceivedMessage(1);
		RunUntil(() => GamePlayManager.Instance.ResumeHash != null);

		Assert.Equal("hash-" + kinds[first], GamePlayManager.Instance.ResumeHash);
		// Multiplayer mode holds for indexes 3 and 4, the co-op entries; the fortress flag for 4
		// only.
		Assert.Equal(first >= 3, GamePlayManager.Instance.IsMpMode);
		Assert.Equal(first == 4, GamePlayManager.Instance.IsFortress);
	}

	#endregion

	#region 3. Account transfer

	[Fact]
	public void ATransferCodeMovesTheAccountAndItsDeviceDataToANewDevice()
	{
		Login();
		int uid = WWWManager.Instance.Uid;
		// The server's device id of the account, which must differ after the move.
		string oldDevice = server.State.FindUser(uid).Duid;
		// What only the device keeps, every field of TransferBackupModelVer1: the first deck led by unit 2, with its first
		// two slots swapped (the default formation is 0x3210) and renamed; favourites, new units, read mails, tutorial flags.
		SaveManager save = SaveManager.Instance;
		int[] decks = save.LoadDecks(), formations = save.LoadFormations();
		string[] deckNames = save.LoadDeckNames();
		decks[0] = 2;
		formations[0] = 0x3201;
		deckNames[0] = "Front";
		save.SaveDecks(decks);
		save.SaveFormations(formations);
		save.SaveDeckNames(deckNames);
		save.SaveFavoriteUnit(new[] { 1, 2 });
		save.SaveNewUnit(new[] { 5 });
		save.SaveReadMail(new List<int> { 7, 8 });
		save.SaveExtTutorialFlag(0x20000);
		// The code is bound to the exported backup, so everything saved above travels with it.
		string code = Request<MdCodeGetResultModel>((ok, ng) =>
			MenuManager.Instance.RequestGetMdCode(GameUtility.ExportTransferBackup(), ok, ng, false)).mCode;
		// The id the player would read off the old device; the new device decodes it back to the
		// uid.
		int shownId = GameUtility.UserIdEncode(uid);

		// The new device: another data folder, so another device id, in a new process, which has not read one yet.
		EngineLoop.Reset();
		// The device id is cached in a static field, which a world reset does not clear; nulling
		// it makes the new device read its own id from the new folder.
		typeof(WWWSessionOperation).GetField("uuid", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		EngineLoop.DataPath = dataPath + "-new";
		Managers();
		// The second data folder lies outside ServerTestBase's cleanup, so the finally block
		// removes it whatever fails.
		try
		{
			int userId = GameUtility.UserIdDecode(shownId);
			CertifyMdCodeResultModel owner = Request<CertifyMdCodeResultModel>((ok, ng) =>
				MenuManager.Instance.RequestCertifyMdCode(userId, code, ok, ng, false));
			Assert.Equal("Player", owner.name);
			MoveDeviceResultModel moved = Request<MoveDeviceResultModel>((ok, ng) =>
				MenuManager.Instance.RequestMoveDevice(userId, code, owner.hash, ok, ng, false));
			// The backup returned by the move is written into the new folder before the first
			// login there.
			GameUtility.ImportTransferBackup(moved);
			Assert.NotEqual(oldDevice, server.State.FindUser(uid).Duid);

			Restart();
			// Restart points the world back at the first folder, so the second folder is set again
			// after it.
			EngineLoop.DataPath = dataPath + "-new";
			// The device now belongs to a registered account, so registration answers
			// AddedUserData and the uid is the old one.
			Assert.Equal(WWW_ERROR_CODE.AddedUserData, Login());
			Assert.Equal(uid, WWWManager.Instance.Uid);
			save = SaveManager.Instance;
			// Assert.Equal compares these arrays element by element, so each deck, formation and
			// name must come back in place.
			Assert.Equal(decks, save.LoadDecks());
			Assert.Equal(formations, save.LoadFormations());
			Assert.Equal(deckNames, save.LoadDeckNames());
			Assert.Equal(new[] { 1, 2 }, save.LoadFavoriteUnit());
			Assert.Equal(new[] { 5 }, save.LoadNewUnit());
			Assert.Equal(new[] { 7, 8 }, save.LoadReadMails());
			Assert.Equal(0x20000, save.LoadExtTutorialFlag());

			// A code moves an account once.
			Assert.Equal(WWW_ERROR_CODE.MdCodeNotFound, Refused<CertifyMdCodeResultModel>((ok, ng) =>
				MenuManager.Instance.RequestCertifyMdCode(userId, code, ok, ng, false)));
		}
		finally
		{
			EngineLoop.Reset();
			if (Directory.Exists(dataPath + "-new"))
			{
				Directory.Delete(dataPath + "-new", true);
			}
		}
	}

	#endregion

	#region 4. Local data recovery and asset cache

	[Fact]
	public void RecoveryDropsTheLocalDataButKeepsTheAccountAndTheMastersComeBackAtLogin()
	{
		// A logged-in account with master caches at version 1, a favourite and a changed arrow
		// alpha.
		Login();
		int uid = WWWManager.Instance.Uid;
		string uuid = SaveManager.Instance.LoadUUID();
		SaveManager.Instance.SaveFavoriteUnit(new[] { 2 });
		SaveManager.Instance.SaveArrowAlpha(1);

		Assert.True(SaveManager.Instance.RecoveryData());

		// Recovery resets the master cache versions and settings, but the device id and favourites
		// stay.
		Assert.Equal(0, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));
		Assert.Equal(0, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Ability));
		Assert.NotEqual(1, SaveManager.Instance.LoadArrowAlpha());
		Assert.Equal(uuid, SaveManager.Instance.LoadUUID());
		Assert.Equal(new[] { 2 }, SaveManager.Instance.LoadFavoriteUnit());

		Restart();
		// The kept device id logs in to the same account, and the masters are fetched again to
		// version 1.
		Login();
		Assert.Equal(uid, WWWManager.Instance.Uid);
		Assert.Equal(1, SaveManager.Instance.GetCacheVersion(MasterCache.Type.Unit));
		Assert.NotNull(MasterManager.Instance.GetUnit(3000001));
	}

	/// <summary>
	/// The title's full asset download (AllAssetDownload, its Download button) asks with the number of batches of 120
	/// bundles, rounded up: 121 bundles not cached make 2.
	/// </summary>
	[Fact]
	public void TheTitlesFullDownloadCountsTheBundlesInBatchesOf120()
	{
		// 117 unit bundles, and one each of unit icons, stages, stage icons and sounds.
		server.State.Master["asset"]["units"] = new JArray(Enumerable.Range(3000001, 117).Select(aid => new JObject { ["aid"] = aid, ["ver"] = 1, ["size"] = 0 }));
		// Dialogs are built before Login so the manager exists when the download handler asks for
		// its choice.
		DialogManager dialogs = Dialogs();
		Login();

		TitleDoes("AllAssetDownload");
		string explain;
		CommonDialogController choice = Shown(dialogs, out explain);
		// The choice is answered with message 2, and the wait ends when another dialog replaces
		// it.
		choice.ReceivedMessage(2);
		RunUntil(() => Shown(dialogs, out explain) != choice);

		// 117 units plus one each of four other kinds make 121; 121 / 120 rounded up gives 2
		// batches, which the message shows.
		Assert.Equal(121, WWWManager.Instance.AssetBundleCount);
		Assert.Equal(string.Format(StringUtility.Title.AssetBundle.DO_DOWNLOAD_MESSAGE, 2), explain);
	}

	#endregion

	#region 5. Google Play Games

	[Fact]
	public void WithoutASignedInPlayGamesAccountTheTitleOffersSignIn()
	{
		Agreed();

		Boot();
		TitleController title = Title();
		// The instruction view closing marks the title's start-up as done; one more frame passes
		// before the buttons are read.
		RunUntil(() => !title.InstructionView.activeSelf);
		EngineLoop.Step();

		Assert.True(title.GoogleSignIn.activeSelf);

		Assert.False(title.GoogleSignOut.activeSelf);
		// With no authenticated account, only the sign-in button shows.
		Assert.False(GooglePlayGamesManager.Instance.Authenticated);
	}

	#endregion

	#region 6. Tutorial

	[Fact]
	public void ANewPlayerStartsTheTutorialAndItsStateOnlyMovesForward()
	{
		Login();
		GameManager game = GameManager.Instance;
		// A new account starts with the tutorial to play.
		Assert.True(game.IsPlayTutorial);

		var caller = new Caller();
		// The first-unit screen offers fire, water and wood; another attribute is refused and sets nothing.
		Assert.Equal(WWW_ERROR_CODE.RequestParamErr, Send<WWWSetUserInfoOperation>(caller, op => op.Build(GameUtility.Attr.Holy)));
		// The failed operation is cleared before the next Send.
		WWWManager.Instance.Clear();
		Assert.Equal(WWW_ERROR_CODE.Normal, Send<WWWSetUserInfoOperation>(caller, op => op.Build(GameUtility.Attr.Water)));
		Restart();
		Login();
		// The water unit the screen showed is in the box and leads the server's deck.
		UnitModel first = UserManager.Instance.User.Units.Find(u => u.Id == 3000006);
		Assert.NotNull(first);
		Assert.Equal(first.Uid, (int)server.State.Players[0].User["bDeck"][0]);
		game = GameManager.Instance;
		Assert.Equal(GameUtility.TutorialStateNew.Begin, game.TutorialStateNew);
		Assert.False(game.IsFinishTutorial(GameUtility.TutorialStateNew.RuleExplain));

		// Finishing DeckEdit and then RuleExplain leaves the state at DeckEdit: the later call
		// does not move it back, yet RuleExplain still counts as finished.
		game.FinishTutorial(GameUtility.TutorialStateNew.DeckEdit);
		game.FinishTutorial(GameUtility.TutorialStateNew.RuleExplain);
		Assert.Equal(GameUtility.TutorialStateNew.DeckEdit, game.TutorialStateNew);
		Assert.True(game.IsFinishTutorial(GameUtility.TutorialStateNew.RuleExplain));

		// Setting the user info a second time is refused; the title goes on as for a user set before.
		Assert.Equal(WWW_ERROR_CODE.AddedUserData, Send<WWWSetUserInfoOperation>(caller, op => op.Build(GameUtility.Attr.Fire)));
	}

	/// <summary>The naming step's dialog, which shows only its yes button, hands the entered name on when yes is pressed.</summary>
	[Fact]
	public void TheNamingDialogHandsTheNameOnWithItsYesButton()
	{
		DialogManager dialogs = Dialogs();
		// The name dialog's prefab is built on its own inactive shelf and cached under "UserName"
		// before the frame steps.
		var shelf = new GameObject("NamePrefabs");
		shelf.SetActive(false);
		GameObject prefab = UiTests.Child(shelf, "UserNameDialog", typeof(UserNameDialogController));
		var dialog = prefab.GetComponent<UserNameDialogController>();
		dialog.titleLabelObj = UiTests.Child(prefab, "Title", typeof(UIShadowTextController));
		dialog.explainLabelObj = UiTests.Child(prefab, "Explain", typeof(tk2dTextMesh));
		dialog.explainLabel2Obj = UiTests.Child(prefab, "Explain2", typeof(tk2dTextMesh));
		dialog.yesButtonObj = UiTests.Child(prefab, "Yes", typeof(tk2dUIButton));
		dialog.yesLabelObj = UiTests.Child(dialog.yesButtonObj, "Label", typeof(tk2dTextMesh));
		dialog.noButtonObj = UiTests.Child(prefab, "No");
		dialog.noLabelObj = UiTests.Child(dialog.noButtonObj, "Label", typeof(tk2dTextMesh));
		dialog.inputLabelObj = UiTests.Child(prefab, "Input", typeof(UITextLabel));
		UiTests.SetCachedPrefab(dialogs, "UserName", prefab);
		EngineLoop.Step();

		string named = null;
		// The callback only records the name handed on.
		dialogs.ShowRegistUserNameDialog(name => named = name);
		EngineLoop.Run(10);
		UserNameDialogController shown = dialogs.Anchor.GetComponentInChildren<UserNameDialogController>();
		// OnSubmit is private; calling it puts the entered text into the dialog as a typed submit
		// would.
		typeof(UserNameDialogController).GetMethod("OnSubmit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shown, new object[] { "Ayame" });
		// Message 0 is the yes button here, the one the naming dialog shows.
		shown.ReceivedMessage(0);
		EngineLoop.Run(10);
		Assert.Equal("Ayame", named);
	}

	[Fact]
	public void OldTutorialStatesAreMovedToTheNewStepsAndASkipOnlyEndsInFinish()
	{
		GameManager game = GameManager.Instance;

		// Raw values outside the named steps are mapped to current ones; 150 goes to Begin with
		// false returned.
		game.TutorialStateNew = (GameUtility.TutorialStateNew)150;
		Assert.False(game.FixTutorialState());
		Assert.Equal(GameUtility.TutorialStateNew.Begin, game.TutorialStateNew);

		game.TutorialStateNew = (GameUtility.TutorialStateNew)450;
		// True is returned in this case only: 450 becomes RuleExplain.
		Assert.True(game.FixTutorialState());
		Assert.Equal(GameUtility.TutorialStateNew.RuleExplain, game.TutorialStateNew);

		game.TutorialStateNew = (GameUtility.TutorialStateNew)800;
		Assert.False(game.FixTutorialState());
		Assert.Equal(GameUtility.TutorialStateNew.Naming, game.TutorialStateNew);

		// A current named step is left as it is, with false.
		game.TutorialStateNew = GameUtility.TutorialStateNew.DeckEdit;
		Assert.False(game.FixTutorialState());
		Assert.Equal(GameUtility.TutorialStateNew.DeckEdit, game.TutorialStateNew);

		game.TutorialStateNew = GameUtility.TutorialStateNew.SkipTutorial;
		// A skipped tutorial is not played.
		Assert.False(game.IsPlayTutorial);
		// A skip ignores Naming, accepts Finish, and Begin after Finish changes nothing.
		game.FinishTutorial(GameUtility.TutorialStateNew.Naming);
		Assert.Equal(GameUtility.TutorialStateNew.SkipTutorial, game.TutorialStateNew);
		game.FinishTutorial(GameUtility.TutorialStateNew.Finish);
		Assert.Equal(GameUtility.TutorialStateNew.Finish, game.TutorialStateNew);
		game.FinishTutorial(GameUtility.TutorialStateNew.Begin);
		Assert.Equal(GameUtility.TutorialStateNew.Finish, game.TutorialStateNew);
	}

	#endregion

	#region 7. Extended tutorials and hints

	[Fact]
	public void HintsSeenOnTheServerCountAsClearedAfterLogin()
	{
		Login();
		// Hint ids the server holds for the player, read at the next login.
		server.State.Players.Single().User["tutorials"] = new JArray(1010, 1020);
		Restart();
		Login();
		TutorialManager tutorials = TutorialManager.Instance;

		Assert.True(tutorials.IsExtTutorialClear(1010));
		// An id the server does not list stays uncleared.
		Assert.False(tutorials.IsExtTutorialClear(1040));
	}

	[Fact]
	public void TheOldHintFlagBitsBecomeTheHintIdsTheServerKeeps()
	{
		TutorialManager tutorials = TutorialManager.Instance;

		// Assert.Equal compares order too: 2048, 131072 and 524288 give 1240, 1040 and 1210, in
		// that order.
		Assert.Empty(tutorials.FixExtTutorialFlag(0));
		Assert.Equal(new[] { 1070, 1090 }, tutorials.FixExtTutorialFlag(2 | 4));
		Assert.Equal(new[] { 1240, 1040, 1210 }, tutorials.FixExtTutorialFlag(2048 | 131072 | 524288));
		// Bits no hint owns (1 and 16) add nothing.
		Assert.Equal(new[] { 1100 }, tutorials.FixExtTutorialFlag(1 | 8 | 16));

		SaveManager save = SaveManager.Instance;
		// A fresh data folder has no old flag; saving 4 creates it and DeleteAllExtTutorial
		// removes it again.
		Assert.False(save.IsExtTutorialFlagExist());
		save.SaveExtTutorialFlag(4);
		Assert.True(save.IsExtTutorialFlagExist());
		save.DeleteAllExtTutorial();
		Assert.False(save.IsExtTutorialFlagExist());
	}

	#endregion

	#region 26. Gacha

	[Fact]
	public void APointGachaSpendsThePointsAndPutsTheUnitInTheBox()
	{
		Login();
		int units = UserManager.Instance.UnitCount;
		// The run's parameters are stored before the request is made.
		var parameters = new GachaRunRequestParams { osType = (int)GachaUtility.GetOsType(), gachaType = 12131024, gCnt = 1 };
		GachaUtility.SetGachaRunRequestParams(parameters);

		GachaRunResultModel result = Request<GachaRunResultModel>((ok, ng) => MenuManager.Instance.RequestGachaRun(parameters, ok, ng, false));

		Assert.Single(result.units);
		// The user had 500 points, so this run cost 200 and added exactly one unit.
		Assert.Equal(300, UserManager.Instance.User.Point);
		Assert.Equal(units + 1, UserManager.Instance.UnitCount);
		// The drawn unit's master id has to be one of these three.
		Assert.Contains(result.units[0].mid, new[] { 3000001, 3000004, 3000007 });
	}

	[Fact]
	public void AGachaRunWithCountsOtherThanTheServersIsRefusedAsFatalAndNothingIsDrawn()
	{
		Login();
		int units = UserManager.Instance.UnitCount;
		var parameters = new GachaRunRequestParams { osType = (int)GachaUtility.GetOsType(), gachaType = 12131024, gCnt = 1 };
		GachaUtility.SetGachaRunRequestParams(parameters);
		// The server now holds 450 points while the client still has the 500 from login, so the
		// counts sent differ from the server's.
		server.State.Players.Single().User["point"] = 450;

		WWW_ERROR_CODE error = Refused<GachaRunResultModel>((ok, ng) => MenuManager.Instance.RequestGachaRun(parameters, ok, ng, false));

		Assert.True(GachaUtility.IsFatalError(error));
		Assert.Equal(units, UserManager.Instance.UnitCount);
		// Nothing changes on the client: no unit, still 500 points.
		Assert.Equal(500, UserManager.Instance.User.Point);
	}

	#endregion

	#region 27. Shop: magic stones

	[Fact]
	public void BillingAnswersUnpaidSoTheStonePurchaseIsRefusedAndNothingIsCredited()
	{
		Login();
		int stones = UserManager.Instance.User.Mstone;
		PurchaseManager purchases = PurchaseManager.Instance;
		// One frame after the manager is first reached, before any purchase.
		EngineLoop.Step();

		string failed = null;
		bool credited = false;
		// The callbacks are API error, store error, cancel and success; only the store error
		// writes its text without a prefix.
		purchases.PurchaseMstone("stone.10", res => credited = true, error => failed = "api " + error, error => failed = error, error => failed = "cancel " + error, false);
		RunUntil(() => failed != null || credited);

		Assert.False(credited);
		// "User canceled" with no prefix shows the unpaid answer came through the store error
		// callback.
		Assert.StartsWith("User canceled", failed);
		Assert.Equal(stones, UserManager.Instance.User.Mstone);
		// The server's stones stay at 20, so nothing was credited there either.
		Assert.Equal(20, (int)server.State.Players.Single().User["mstone"]);
		Assert.False(purchases.HasIncompletePurchase);
	}

	[Fact]
	public void AStonePurchasePaidInTheStoreIsCreditedOnlyAfterTheServerTakesTheReceipt()
	{
		Login();
		PurchaseManager purchases = PurchaseManager.Instance;
		EngineLoop.Step();
		// The next purchase is answered as paid.
		GoogleIAB.PayNextPurchaseForTest();

		PurchaseMstoneResultModel result = null;
		string failed = null;
		purchases.PurchaseMstone("stone.10", res => result = res, error => failed = "api " + error, error => failed = error, error => failed = "cancel " + error, false);
		RunUntil(() => result != null || failed != null);
		Assert.Null(failed);

		// 20 stones plus 10 bought makes 30, in both the result and the user model.
		Assert.Equal(30, result.mstone);
		Assert.Equal(30, UserManager.Instance.User.Mstone);
		// The store's copy is consumed, so nothing is left to resume at the next start.
		string left = null;
		// A left-over purchase would take another path; "checked" means the success callback ran.
		purchases.CheckIncompletePurchase(() => left = "checked", e => left = e.ToString(), e => left = e);
		RunUntil(() => left != null);
		Assert.Equal("checked", left);
		Assert.False(purchases.HasIncompletePurchase);
	}

	[Fact]
	public void TheStoneListHidesProductsOverTheMonthlyCapOfTheAgeAndIsCachedForAMinutePerAge()
	{
		Login();
		server.State.World["purchases"] = JArray.FromObject(new[]
		{
			new { key = "stone.10", type = 0, name = "10 stones", mstone = 10, price = 1000, status = 0, bnsLimitCnt = 0, bonuses = new object[0], bnsEndAt = "" },
			new { key = "stone.100", type = 0, name = "100 stones", mstone = 100, price = 8000, status = 0, bnsLimitCnt = 0, bonuses = new object[0], bnsEndAt = "" },
		});
		PurchaseManager purchases = PurchaseManager.Instance;
		Func<GameUtility.AgeType, string[]> list = age => Request<PurchaseGetListResultModel>((ok, ng) =>
			purchases.RequestPurchaseGetList(age, ok, ng, null, false, false)).purchases.Select(p => p.key).ToArray();

		// Under 16 the list holds the 1000 product only; Under20 and Over20 get both.
		Assert.Equal(new[] { "stone.10" }, list(GameUtility.AgeType.Under16));
		Assert.Equal(new[] { "stone.10", "stone.100" }, list(GameUtility.AgeType.Under20));
		Assert.Equal(new[] { "stone.10", "stone.100" }, list(GameUtility.AgeType.Over20));

		// Within the minute the list of the same age comes from the cache, not from the server.
		server.State.World["purchases"] = new JArray();
		Assert.Equal(new[] { "stone.10", "stone.100" }, list(GameUtility.AgeType.Over20));
		// Under16 was asked before Over20 yet now comes back empty from the server, so only the
		// most recently asked age is served from the cache.
		Assert.Empty(list(GameUtility.AgeType.Under16));
	}

	#endregion

	#region 28. Shop: packages

	[Fact]
	public void APackagePurchaseTheStoreLeavesUnpaidCreditsNothing()
	{
		// The package is listed in the masters before login, so the client knows it.
		server.State.Master["purches"]["packages"] = new JArray("package.1");
		Login();
		int stones = UserManager.Instance.User.Mstone;
		PurchaseManager purchases = PurchaseManager.Instance;
		EngineLoop.Step();

		string failed = null;
		bool credited = false;
		purchases.PurchasePackage("package.1", 1, res => credited = true, error => failed = "api " + error, error => failed = error, error => failed = "cancel " + error, false);
		RunUntil(() => failed != null || credited);

		Assert.False(credited);
		Assert.StartsWith("User canceled", failed);
		Assert.Equal(stones, UserManager.Instance.User.Mstone);
		// An unpaid package leaves no received days.
		Assert.Equal(0, MenuManager.Instance.GetDailyPackageReceivedDays(1));
	}

	[Fact]
	public void DailyPackageDaysAreKeptOncePerPackage()
	{
		MenuManager menu = MenuManager.Instance;

		menu.SetDailyPackageReceivedDays(7, 1);
		menu.SetDailyPackageReceivedDays(8, 3);
		// Setting package 7 again replaces its value: one entry per package, and 9, never set,
		// reads 0.
		menu.SetDailyPackageReceivedDays(7, 2);

		Assert.Equal(2, menu.GetDailyPackageReceivedDays(7));
		Assert.Equal(3, menu.GetDailyPackageReceivedDays(8));
		Assert.Equal(0, menu.GetDailyPackageReceivedDays(9));
	}

	#endregion

	#region 37. Push and local notifications

	[Fact]
	public void AnExploreSchedulesOneLocalNotificationForItsEnd()
	{
		Login();
		PushNotificationManager push = PushNotificationManager.Instance;
		// Cancelled first, so notifications set at login do not count.
		push.CancelLocalNotification();

		push.ScheduleExplore(0, 2);
		push.ScheduleExplore(1, 2);

		ELANNotification alert = Assert.Single(ELANManager.Scheduled);
		// A duration of 2 is taken as hours: 2 × 3600 = 7200 seconds, with 7199 allowed for time
		// passing.
		Assert.InRange(alert.delay, 7199, 7200);
		Assert.Equal(string.Format(StringUtility.EXPLORE_PUSH_MESSAGE, 'A'), alert.message);
	}

	[Fact]
	public void NotificationsAreRescheduledFromScratchAndNoneAreSetWhenPushIsOff()
	{
		Login();
		PushNotificationManager push = PushNotificationManager.Instance;
		push.CancelLocalNotification();
		// Cleared after the cancel, so the single entry checked below comes from the reschedule.
		ELANManager.Cancelled.Clear();
		push.ScheduleExplore(0, 1);

		push.ReScheduleLocalNotification();

		Assert.Single(ELANManager.Cancelled);
		Assert.NotEmpty(ELANManager.Scheduled);
		// Only login bonus reminders remain, so the earlier explore notification is dropped, and
		// no reminder falls at 4 o'clock.
		Assert.All(ELANManager.Scheduled, n => Assert.Equal(StringUtility.LoginBonusPushMessage, n.message));
		Assert.All(ELANManager.Scheduled, n => Assert.NotEqual(4, WWWManager.Instance.Now.AddSeconds(n.delay).Hour));
		// Every 8 hours for a week: 21 reminders, or 14 when one of the three hours is 4 o'clock.
		Assert.Contains(ELANManager.Scheduled.Count, new[] { 14, 21 });

		SaveManager.Instance.SavePushNotification(false);
		// With push off, Scheduled ends empty: the reschedule drops the earlier reminders and the
		// explore adds none.
		push.ReScheduleLocalNotification();
		push.ScheduleExplore(0, 1);
		Assert.Empty(ELANManager.Scheduled);
	}

	#endregion
}
