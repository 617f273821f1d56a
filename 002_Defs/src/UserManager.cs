/*
 * Keeps the signed-in player's state after a server load and answers the game screens' questions
 * about it. SetOperation queues a WWWUserOperation whose success path hands a LoadUserModel to
 * WWWSuccess. That payload is cached, and stamina, promo and reward dungeon lists, gacha mission
 * order and the next daily reload time are derived from it. SetUpUserModel then rebuilds the
 * per-type dungeon histories and the UserModel, and restores decks, deck names, formations and the
 * guild-battle deck from SaveManager, replacing invalid saved data with defaults. Later calls
 * change this state locally, and the currency, name, level and box setters notify listeners
 * registered through SetStatusUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UserManager : SingletonMonoBehaviour, WWWOperationDelegate
{
	private delegate void SetDataHandler(WWWOperation op);

	private static UserManager instance = null;

	private const string TAG = "UserManager";

	private UserModel user;

	/// <summary>
	/// Stamina is kept as a snapshot rather than ticked: sta is the value when the snapshot was
	/// taken, staMaxTime is the moment stamina is full again, and GetStamina derives the current
	/// value from the time still remaining.
	/// </summary>
	private int staMax;

	private int sta;

	private DateTime staMaxTime;

	/// <summary>
	/// Raw payload from the last successful load. The hash, mission-point and gacha mission
	/// properties read straight from it, and UpdateGachaMissionHistory, UpdateFloorClearTimes and
	/// the MpEventId setter write back into it.
	/// </summary>
	private LoadUserModel loadUserModel;

	/// <summary>
	/// Set in SetLoadUserModel to the next daily boundary at GameUtility.DATE_LINE o'clock after
	/// the load time.
	/// </summary>
	private DateTime nextReloadTime;

	/// <summary>
	/// One dictionary per dungeon type, keyed by dungeon id, built by BuildDungeons and extended by
	/// BreakFloor and ClearFloor. A null dictionary means no floor of that type has been recorded
	/// yet.
	/// </summary>
	private Dictionary<int, UserDungeonModel> nDungHistory;

	private Dictionary<int, UserDungeonModel> sDungHistory;

	private Dictionary<int, UserDungeonModel> gDungHistory;

	private Dictionary<int, UserDungeonModel> tDungHistory;

	private Dictionary<int, UserDungeonModel> cDungHistory;

	private Dictionary<int, UserDungeonModel> exDungHistory;

	private Dictionary<int, UserDungeonModel> promoDungHistory;

	private Dictionary<int, UserDungeonModel> rDungHistory;

	private Dictionary<int, UserDungeonModel> mp1x1DungHistory;

	/// <summary>
	/// Set-like list of positive promo dungeon ids. SetLoadUserModel only adds to it, so ids from
	/// an earlier load stay until RemovePromoDungeon drops them.
	/// </summary>
	private List<int> promoDungs = new List<int>();

	/// <summary>
	/// Filled by TradeManager on each GetShowSpecialDungeons call; kept as a field so the same list
	/// is reused across calls.
	/// </summary>
	private List<ReleasedDungeonModel> releasedDungeonList = new List<ReleasedDungeonModel>(1);

	/// <summary>
	/// Cleared on every load, then holds at most one entry, MpEventId mapped to MpLastCP, and only
	/// when MpEventId is positive.
	/// </summary>
	private Dictionary<int, int> dicLastMpCp = new Dictionary<int, int>(8);

	/// <summary>
	/// Starts true, so the first read of OwnedBadges builds the set; UpdateFilter sets it again to
	/// force a rebuild on the next read.
	/// </summary>
	private bool requestOwnedBadgeUpdate = true;

	private HashSet<int> ownedBadges = new HashSet<int>(UnityUtility.IntComparer);

	/// <summary>
	/// Replaced wholesale from loadUserModel.rDungs on each load, or emptied when the payload has
	/// none.
	/// </summary>
	private List<int> rewardDungs = new List<int>();

	/// <summary>
	/// Cache of missions sharing one id, filled by the two-argument GetGachaMissionsByMissionId and
	/// cleared on each load. The key is the mission id alone, without the tab type.
	/// </summary>
	private Dictionary<long, List<GachaMission>> gachaMissionDic = new Dictionary<long, List<GachaMission>>();

	/// <summary>
	/// One callback per caller instance id; registering again with the same id replaces the
	/// previous callback.
	/// </summary>
	private Dictionary<int, Action> onStatusUpdated = new Dictionary<int, Action>(UnityUtility.IntComparer);

	/// <summary>
	/// Extra dungeon id mapped to the floor id that dungeon currently shows. It is filled from
	/// loadUserModel.exHis and from ClearFloor.
	/// </summary>
	private Dictionary<int, int> exHistory = new Dictionary<int, int>(UnityUtility.IntComparer);

	/// <summary>
	/// Shared empty results returned instead of null. The list is cleared before each return, so
	/// callers must not keep items in it.
	/// </summary>
	private List<UserAchievedMisModel> emptyAchievedMissionList = new List<UserAchievedMisModel>();

	private UserReceivedMisModel[] emptyReceivedMissionArray = new UserReceivedMisModel[0];

	/// <summary>
	/// Lazily built mission caches; null means stale. ClearMissionDatas nulls both, and the
	/// MissionInProgress and AvailableMissionFloors getters rebuild them.
	/// </summary>
	private List<int> missionInProgress;

	private List<int> availableMissionFloors;

	public Dictionary<int, int> MpGotCpDic => dicLastMpCp;

	/// <summary>
	/// Reads the point cached for an event id; after a load only the payload's current MpEventId
	/// has an entry.
	/// </summary>
	public int GetLastCp(int event_id)
	{
		return UnityUtility.GetValue(dicLastMpCp, event_id);
	}

	public UserModel User => user;

	/// <summary>
	/// When the user has no unit list, a fresh empty list is returned, so anything added to it is
	/// not kept.
	/// </summary>
	public List<UnitModel> Units
	{
		get
		{
			if (User.Units != null)
			{
				return User.Units;
			}
			return new List<UnitModel>();
		}
	}

	public bool HasUnit(int uid)
	{
		return User.HasUnit(uid);
	}

	public List<JewelModel> Jewels
	{
		get
		{
			if (User.Jewels != null)
			{
				return User.Jewels;
			}
			return new List<JewelModel>();
		}
	}

	public int UnitCount => User.UnitCount;

	public DateTime NextReloadTime => nextReloadTime;

	public string DHash => loadUserModel.dHash;

	public int DDungId => loadUserModel.dDungId;

	public int DFid => loadUserModel.dFid;

	public string BHash => loadUserModel.bHash;

	public string CDHash => loadUserModel.cDHash;

	public string GHash => loadUserModel.gHash;

	public string MpdHash => loadUserModel.mpDHash;

	public string MpCDHash => loadUserModel.mpCDHash;

	public string MpfHash => loadUserModel.mpFHash;

	public int MpEventId
	{
		get
		{
			return loadUserModel.mpEventId;
		}
		set
		{
			loadUserModel.mpEventId = value;
		}
	}

	public int MpLastCP => loadUserModel.mpPoint;

	/// <summary>
	/// Rebuilds the badge set on the first read after requestOwnedBadgeUpdate was raised, then
	/// returns the cached set until the flag is raised again.
	/// </summary>
	public HashSet<int> OwnedBadges
	{
		get
		{
			if (requestOwnedBadgeUpdate)
			{
				UpdateOwnedBadge();
				requestOwnedBadgeUpdate = false;
			}
			return ownedBadges;
		}
	}

	public List<int> PromoDungs => promoDungs;

	/// <summary>
	/// Ids of zero or below and ids already present are ignored, so promoDungs never holds
	/// duplicates.
	/// </summary>
	public void AddPromoDungeon(int _id)
	{
		if (_id > 0 && !promoDungs.Contains(_id))
		{
			promoDungs.Add(_id);
		}
	}

	public void RemovePromoDungeon(int _id)
	{
		if (_id > 0 && promoDungs.Contains(_id))
		{
			promoDungs.Remove(_id);
		}
	}

	public List<int> RewardDungs => rewardDungs;

	/// <summary>
	/// Same rules as AddPromoDungeon: non-positive and duplicate ids are skipped.
	/// </summary>
	public void AddRewardDungeon(int _id)
	{
		if (_id > 0 && !rewardDungs.Contains(_id))
		{
			rewardDungs.Add(_id);
		}
	}

	public void RemoveRewardDungeon(int _id)
	{
		if (_id > 0 && rewardDungs.Contains(_id))
		{
			rewardDungs.Remove(_id);
		}
	}

	/// <summary>
	/// Orders by gid_1, then by seq within equal gid_1. For example, (gid 3, seq 2), (gid 1, seq 5)
	/// and (gid 3, seq 1) become (1,5), (3,1), (3,2).
	/// </summary>
	private void SortGachaMissions(List<GachaMission> gachaMissions)
	{
		if (gachaMissions != null)
		{
			gachaMissions.Sort((GachaMission a, GachaMission b) => {
				int gidDiff = a.gid_1 - b.gid_1;
				return (gidDiff == 0) ? (a.seq - b.seq) : gidDiff;
			});
		}
	}

	/// <summary>
	/// Linear search of the tab's list. Since the lists are sorted on load, when several entries
	/// share an id the one with the lowest gid_1 and seq is returned.
	/// </summary>
	public GachaMission GetGachaMissionByMissionId(GameUtility.GachaTabType gachaType, long missionId)
	{
		List<GachaMission> gachaMissions = GetGachaMissions(gachaType);
		if (gachaMissions != null)
		{
			for (int i = 0; i < gachaMissions.Count; i++)
			{
				if (gachaMissions[i].id == missionId)
				{
					return gachaMissions[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Maps a tab to its list in the payload; the Extra tab and any other value give null.
	/// </summary>
	public List<GachaMission> GetGachaMissions(GameUtility.GachaTabType gachaType)
	{
		if (gachaType == GameUtility.GachaTabType.Rare)
		{
			return loadUserModel.rGachaMissions;
		}
		if (gachaType == GameUtility.GachaTabType.Event)
		{
			return loadUserModel.eGachaMissions;
		}
		if (gachaType == GameUtility.GachaTabType.Gp)
		{
			return loadUserModel.fGachaMissions;
		}
		return null;
	}

	/// <summary>
	/// Uses the dictionary indexer directly, so it throws KeyNotFoundException unless the
	/// two-argument overload has cached this id since the last load.
	/// </summary>
	public List<GachaMission> GetGachaMissionsByMissionId(long gachaMissionId)
	{
		return gachaMissionDic[gachaMissionId];
	}

	/// <summary>
	/// On the first request for an id, collects every entry of the tab's list with that id, sorted
	/// by seq, and caches the result. An empty list is cached when none match or the tab has no
	/// list. Because the key ignores the tab, a later call with another tab returns the list cached
	/// first.
	/// </summary>
	public List<GachaMission> GetGachaMissionsByMissionId(GameUtility.GachaTabType gachaType, long gachaMissionId)
	{
		if (!gachaMissionDic.ContainsKey(gachaMissionId))
		{
			List<GachaMission> missions = new List<GachaMission>();
			gachaMissionDic.Add(gachaMissionId, missions);
			List<GachaMission> gachaMissions = GetGachaMissions(gachaType);
			if (gachaMissions != null)
			{
				foreach (GachaMission item in gachaMissions)
				{
					if (item.id == gachaMissionId)
					{
						missions.Add(item);
					}
				}
				missions.Sort((GachaMission x, GachaMission y) => x.seq - y.seq);
			}
		}
		return gachaMissionDic[gachaMissionId];
	}

	/// <summary>
	/// Returns play_times from the tab's history for the mission id. An id of 0, a tab without
	/// history or an id that is not found all give 0.
	/// </summary>
	public int GetGachaRunTimesByMissionId(GameUtility.GachaTabType gachaType, long missionId)
	{
		if (missionId == 0)
		{
			return 0;
		}
		List<GachaMissionHistory> histories = null;
		if (gachaType == GameUtility.GachaTabType.Rare)
		{
			histories = loadUserModel.rGachaMissionHistories;
		}
		else if (gachaType == GameUtility.GachaTabType.Event)
		{
			histories = loadUserModel.eGachaMissionHistories;
		}
		else if (gachaType == GameUtility.GachaTabType.Gp)
		{
			histories = loadUserModel.fGachaMissionHistories;
		}
		if (histories != null)
		{
			for (int i = 0; i < histories.Count; i++)
			{
				if (histories[i].mission_id == missionId)
				{
					return histories[i].play_times;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Resolves which gacha mission is current at the given time through GetGachaMissionId, then
	/// reads its play count.
	/// </summary>
	public int GetGachaRunTimesByDate(GameUtility.GachaTabType gachaType, DateTime now)
	{
		long gachaMissionId = GetGachaMissionId(gachaType, now);
		return GetGachaRunTimesByMissionId(gachaType, gachaMissionId);
	}

	public int GetGachaRunTimes(GameUtility.GachaTabType gachaType)
	{
		return GetGachaRunTimesByDate(gachaType, WWWManager.Instance.Now);
	}

	/// <summary>
	/// Works out which tab the mission belongs to by checking the Rare, Event and Gp mission lists
	/// in that order. It creates that tab's history list if it is missing. Results that are null,
	/// have id 0 or match no list are ignored.
	/// </summary>
	public void UpdateGachaMissionHistory(GachaMissionResult result)
	{
		if (result == null || result.id == 0)
		{
			return;
		}
		long id = result.id;
		int timesAfter = result.timesAfter;
		if (GetGachaMissionByMissionId(GameUtility.GachaTabType.Rare, id) != null)
		{
			if (loadUserModel.rGachaMissionHistories == null)
			{
				loadUserModel.rGachaMissionHistories = new List<GachaMissionHistory>();
			}
			UpdateGachaMissionHistorySub(loadUserModel.rGachaMissionHistories, id, timesAfter);
		}
		else if (GetGachaMissionByMissionId(GameUtility.GachaTabType.Event, id) != null)
		{
			if (loadUserModel.eGachaMissionHistories == null)
			{
				loadUserModel.eGachaMissionHistories = new List<GachaMissionHistory>();
			}
			UpdateGachaMissionHistorySub(loadUserModel.eGachaMissionHistories, id, timesAfter);
		}
		else if (GetGachaMissionByMissionId(GameUtility.GachaTabType.Gp, id) != null)
		{
			if (loadUserModel.fGachaMissionHistories == null)
			{
				loadUserModel.fGachaMissionHistories = new List<GachaMissionHistory>();
			}
			UpdateGachaMissionHistorySub(loadUserModel.fGachaMissionHistories, id, timesAfter);
		}
	}

	/// <summary>
	/// Overwrites play_times on the existing entry for the id, or appends a new entry when none
	/// exists, so each mission id has at most one history entry.
	/// </summary>
	private void UpdateGachaMissionHistorySub(List<GachaMissionHistory> gachaMissionHistories, long id, int times)
	{
		if (gachaMissionHistories != null)
		{
			for (int i = 0; i < gachaMissionHistories.Count; i++)
			{
				if (gachaMissionHistories[i].mission_id == id)
				{
					gachaMissionHistories[i].play_times = times;
					return;
				}
			}
			GachaMissionHistory gachaMissionHistory = new GachaMissionHistory();
			gachaMissionHistory.mission_id = id;
			gachaMissionHistory.play_times = times;
			gachaMissionHistories.Add(gachaMissionHistory);
		}
	}

	/// <summary>
	/// Groups players by the last decimal digit of their uid, with digits 5 to 9 reusing groups 0
	/// to 4. For example, uid 1237 has digit 7 and gets group 2; uid 40 has digit 0 and gets group
	/// 0.
	/// </summary>
	public int UserGroup
	{
		get
		{
			int uidDigit = WWWManager.Instance.Uid % 10;
			int[] groupByDigit = new int[10]
			{
				0,
				1,
				2,
				3,
				4,
				0,
				1,
				2,
				3,
				4
			};
			return groupByDigit[uidDigit];
		}
	}

	public GRuleModel[] GRuleModels
	{
		get
		{
			if (loadUserModel == null)
			{
				return null;
			}
			return loadUserModel.gRules;
		}
	}

	/// <summary>
	/// Registers or replaces the callback that StatusUpdate invokes for this instance id.
	/// </summary>
	public void SetStatusUpdate(int insId, Action _action)
	{
		onStatusUpdated[insId] = _action;
	}

	public void RemoveStatusUpdate(int insId)
	{
		onStatusUpdated.Remove(insId);
	}

	/// <summary>
	/// Falls back to the id of the dungeon's first master floor when no extra history was recorded
	/// for it.
	/// </summary>
	private int GetExDungHistoryFloorId(int dungId)
	{
		if (!exHistory.ContainsKey(dungId))
		{
			return MasterManager.Instance.GetDungeon(dungId).GetFloors(useCopy: true)[0].id;
		}
		return exHistory[dungId];
	}

	private void SetExDungHistory(int dungId, int floorId)
	{
		exHistory[dungId] = floorId;
	}

	/// <summary>
	/// Looks up the component through GetManager only while the cached reference is null; OnDestroy
	/// resets it so the next access looks it up again.
	/// </summary>
	public static UserManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GetManager<UserManager>();
			}
			return instance;
		}
	}

	public static bool IsNullInstance => instance == null;

	protected override void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Returns the cached reference without any lookup, so it can be null.
	/// </summary>
	public static UserManager InstanceAsIs => instance;

	/// <summary>
	/// Queues a user load whose callbacks come back to this object's WWWSuccess, WWWCancel and
	/// WWWFailed, with mgrTarget passed on to the operation.
	/// </summary>
	public void SetOperation(WWWManagerDelegate mgrTarget)
	{
		WWWManager.Instance.SetOperation(WWWManager.GetOperation<WWWUserOperation>(this, mgrTarget));
	}

	/// <summary>
	/// Restores user.Deck.Decks from the saved flat uid array. Each slot must be empty
	/// (INVALID_UID) or hold an owned uid, and each deck's leader must be non-zero. Any exception,
	/// including the ArgumentExceptions thrown here on bad data, rebuilds every deck through
	/// CreateDefaultDecks, which overwrites whatever this method had already written.
	/// </summary>
	public void LoadDecks()
	{
		try
		{
			int[] savedUids = SaveManager.Instance.LoadDecks();
			if (savedUids.Length < 1)
			{
				throw new ArgumentException();
			}
			int savedCount = savedUids.Length;
			// Integer division drops a trailing partial deck. With 4 slots and 10 saved uids,
			// deckCount is 2 and the last two uids are ignored.
			int deckCount = savedCount / DeckModel.DECK_SLOT_NUM_MAX;
			for (int i = 0; i < deckCount; i++)
			{
				for (int j = 0; j < DeckModel.DECK_SLOT_NUM_MAX; j++)
				{
					int slotUid = savedUids[i * DeckModel.DECK_SLOT_NUM_MAX + j];
					// Flat index i * DECK_SLOT_NUM_MAX + j. For example, deck 1 slot 2 with 4
					// slots reads index 6.
					if (slotUid == GameUtility.INVALID_UID || HasUnit(slotUid))
					{
						user.Deck.Decks[i, j] = slotUid;
						continue;
					}
					SaveManager.Instance.SaveErrorLog("UserManager", "Decks not found (not uid)", WWW_ERROR_CODE.SystemException);
					throw new ArgumentException();
				}
			}
			for (int k = 0; k < deckCount; k++)
			{
				if (user.Deck.Decks[k, 0] == 0)
				{
					SaveManager.Instance.SaveErrorLog("UserManager", "Decks not found (leader invalid)", WWW_ERROR_CODE.SystemException);
					throw new ArgumentException();
				}
			}
			// Fewer or more saved uids than DECK_NUM_MAX full decks means only the first deckCount
			// decks were loaded. The rest, from index deckCount on, are reset to a leader-only
			// default.
			if (savedCount != DeckModel.DECK_NUM_MAX * DeckModel.DECK_SLOT_NUM_MAX)
			{
				AddDefaultDecks(deckCount);
			}
		}
		catch (Exception)
		{
			CreateDefaultDecks();
		}
	}

	/// <summary>
	/// Builds the first deck greedily from units in ascending uid order. Units that MenuManager
	/// reports as exploring are skipped, as is any unit that would push the total cost above
	/// user.CostMax. For example, with CostMax 30 and units uid 1 (cost 10), uid 2 (cost 25) and
	/// uid 3 (cost 15), it takes 1, skips 2 (10 + 25 is 35) and takes 3, for a total of 25.
	/// </summary>
	private void CreateDefaultDecks()
	{
		SortUtility.UidAscSorter sortInstance = new SortUtility.UidAscSorter();
		List<UnitModel> sortedUnits = new List<UnitModel>(Units);
		sortedUnits.Sort(sortInstance);
		int[] firstDeck = new int[DeckModel.DECK_SLOT_NUM_MAX];
		int slotLimit = Mathf.Min(DeckModel.DECK_SLOT_NUM_MAX, sortedUnits.Count);
		int filledCount = 0;
		int totalCost = 0;
		int unitIndex = 0;
		int costMax = user.CostMax;
		// Runs until the first deck has slotLimit units or the sorted list runs out; slots not
		// filled stay 0.
		do
		{
			if (unitIndex >= sortedUnits.Count)
			{
				break;
			}
			UnitModel unitModel = sortedUnits[unitIndex];
			unitIndex++;
			if (MenuManager.Instance.IsExploring(unitModel.Uid))
			{
				continue;
			}
			if (unitModel.Cost + totalCost > costMax)
			{
				continue;
			}
			firstDeck[filledCount] = unitModel.Uid;
			totalCost += unitModel.Cost;
			filledCount++;
		}
		while (filledCount < slotLimit);
		// Every other deck gets only the first deck's leader, with its remaining slots set to 0.
		for (int i = 0; i < DeckModel.DECK_NUM_MAX; i++)
		{
			if (i == 0)
			{
				// Reads firstDeck[1] to firstDeck[3] directly, so this expects DECK_SLOT_NUM_MAX to be at
				// least 4.
				user.Deck.Decks[0, 0] = firstDeck[0];
				user.Deck.Decks[0, 1] = firstDeck[1];
				user.Deck.Decks[0, 2] = firstDeck[2];
				user.Deck.Decks[0, 3] = firstDeck[3];
			}
			else
			{
				user.Deck.Decks[i, 0] = firstDeck[0];
				user.Deck.Decks[i, 1] = 0;
				user.Deck.Decks[i, 2] = 0;
				user.Deck.Decks[i, 3] = 0;
			}
		}
		// The stored decks are deleted before the rebuilt ones are saved, and the active index is
		// reset and saved so it cannot point past a valid deck.
		user.Deck.ActiveDeckIndex = 0;
		SaveManager.Instance.DeleteDecks();
		SaveDecks();
		SaveActiveDeckIndex();
	}

	/// <summary>
	/// Uses the unit with the lowest uid as the leader of every deck from indexOf on, without
	/// checking cost or exploring state. It reads sortedUnits[0], so it needs at least one unit.
	/// </summary>
	private void AddDefaultDecks(int indexOf)
	{
		SortUtility.UidAscSorter sortInstance = new SortUtility.UidAscSorter();
		List<UnitModel> sortedUnits = new List<UnitModel>(Units);
		sortedUnits.Sort(sortInstance);
		int uid = sortedUnits[0].Uid;
		for (int i = indexOf; i < DeckModel.DECK_NUM_MAX; i++)
		{
			user.Deck.Decks[i, 0] = uid;
			user.Deck.Decks[i, 1] = 0;
			user.Deck.Decks[i, 2] = 0;
			user.Deck.Decks[i, 3] = 0;
		}
		SaveDecks();
	}

	/// <summary>
	/// Flattens the 2-D deck table row by row in the same layout LoadDecks reads, so deck i slot j
	/// lands at i * DECK_SLOT_NUM_MAX + j. It also saves the guild-battle deck.
	/// </summary>
	public void SaveDecks()
	{
		int[] flatDecks = new int[DeckModel.DECK_NUM_MAX * DeckModel.DECK_SLOT_NUM_MAX];
		for (int i = 0; i < DeckModel.DECK_NUM_MAX; i++)
		{
			for (int j = 0; j < DeckModel.DECK_SLOT_NUM_MAX; j++)
			{
				flatDecks[i * DeckModel.DECK_SLOT_NUM_MAX + j] = user.Deck.Decks[i, j];
			}
		}
		SaveManager.Instance.SaveDecks(flatDecks);
		SaveManager.Instance.SaveGvmDeck(user.Deck.GvmDeck);
	}

	/// <summary>
	/// Copies the saved names and replaces empty entries with the numbered template, numbered from
	/// 1. Decks past the saved count get the template too. It writes back to SaveManager only when
	/// something was replaced, so a complete set of saved names causes no write.
	/// </summary>
	public void LoadDeckNames()
	{
		bool needsSave = false;
		string[] savedNames = SaveManager.Instance.LoadDeckNames();
		int savedCount = 0;
		// A null array counts as zero names, and names beyond DECK_NUM_MAX are ignored.
		savedCount = ((savedNames != null) ? Math.Min(savedNames.Length, DeckModel.DECK_NUM_MAX) : 0);
		for (int i = 0; i < savedCount; i++)
		{
			if (string.IsNullOrEmpty(savedNames[i]))
			{
				user.Deck.DeckNames[i] = string.Format(StringUtility.Menu.Units.UnitDeckListView.DeckNameTemplate, i + 1);
				needsSave = true;
			}
			else
			{
				user.Deck.DeckNames[i] = savedNames[i];
			}
		}
		if (savedCount < DeckModel.DECK_NUM_MAX)
		{
			for (int j = savedCount; j < DeckModel.DECK_NUM_MAX; j++)
			{
				user.Deck.DeckNames[j] = string.Format(StringUtility.Menu.Units.UnitDeckListView.DeckNameTemplate, j + 1);
			}
			needsSave = true;
		}
		if (needsSave)
		{
			SaveManager.Instance.SaveDeckNames(user.Deck.DeckNames);
		}
	}

	/// <summary>
	/// Takes the stored index as is; no range check is made against DECK_NUM_MAX here.
	/// </summary>
	public void LoadActiveDeckIndex()
	{
		user.Deck.ActiveDeckIndex = SaveManager.Instance.LoadActiveDeckIndex();
	}

	public void SaveActiveDeckIndex()
	{
		SaveManager.Instance.SaveActiveDeckIndex(user.Deck.ActiveDeckIndex);
	}

	/// <summary>
	/// Restores packed formation values. For each value, GameUtility.GetUnitPosition unpacks a
	/// position per slot, and every position must be below DECK_SLOT_NUM_MAX and differ from the
	/// earlier ones, so each value is a permutation of the slots. Any failure, including a saved
	/// array longer than Formations, resets all formations through CreateDefaultFormations.
	/// </summary>
	public void LoadFormations()
	{
		try
		{
			int[] savedFormations = SaveManager.Instance.LoadFormations();
			if (savedFormations.Length < 1)
			{
				throw new ArgumentException();
			}
			for (int i = 0; i < savedFormations.Length; i++)
			{
				int[] positions = new int[DeckModel.DECK_SLOT_NUM_MAX];
				for (int j = 0; j < positions.Length; j++)
				{
					int unitPosition = GameUtility.GetUnitPosition(j, savedFormations[i]);
					if (DeckModel.DECK_SLOT_NUM_MAX <= unitPosition)
					{
						SaveManager.Instance.SaveErrorLog("UserManager", "Formation unbounds exception", WWW_ERROR_CODE.SystemException);
						throw new ArgumentException();
					}
					for (int k = 0; k < j; k++)
					{
						if (unitPosition == positions[k])
						{
							SaveManager.Instance.SaveErrorLog("UserManager", "Duplicated formation found", WWW_ERROR_CODE.SystemException);
							throw new ArgumentException();
						}
					}
					positions[j] = unitPosition;
				}
				// A formation is stored only after all of its slot positions pass the bounds and
				// duplicate checks.
				user.Deck.Formations[i] = savedFormations[i];
			}
			int savedCount = savedFormations.Length;
			if (savedCount < User.Deck.Formations.Length)
			{
				// Starts refilling at savedCount - 1, so the last formation that was loaded is also
				// overwritten with the default.
				AddDefaultFormations(savedCount - 1);
			}
		}
		catch (Exception)
		{
			CreateDefaultFormations();
		}
	}

	/// <summary>
	/// Sets every formation to the same packed default value and saves the whole array.
	/// </summary>
	private void CreateDefaultFormations()
	{
		for (int i = 0; i < User.Deck.Formations.Length; i++)
		{
			User.Deck.SetFormation(i, 12816);
		}
		SaveManager.Instance.SaveFormations(User.Deck.Formations);
	}

	/// <summary>
	/// Resets formations from indexOf to the end to the packed default and saves the whole array.
	/// </summary>
	private void AddDefaultFormations(int indexOf)
	{
		for (int i = indexOf; i < User.Deck.Formations.Length; i++)
		{
			User.Deck.SetFormation(i, 12816);
		}
		SaveManager.Instance.SaveFormations(User.Deck.Formations);
	}

	/// <summary>
	/// Requires exactly GVM_DECK_SLOT_NUM_MAX saved uids; any other length, or any exception,
	/// empties the guild-battle deck.
	/// </summary>
	public void LoadGvmDeck()
	{
		try
		{
			int[] savedUids = SaveManager.Instance.LoadGvmDeck();
			if (savedUids.Length != DeckModel.GVM_DECK_SLOT_NUM_MAX)
			{
				throw new ArgumentException();
			}
			for (int i = 0; i < DeckModel.GVM_DECK_SLOT_NUM_MAX; i++)
			{
				int slotUid = savedUids[i];
				// Uids the user no longer owns are not copied, so those slots keep whatever
				// GvmDeck already held; ValidateGvmDeck is what clears stale slots.
				if (HasUnit(slotUid))
				{
					user.Deck.GvmDeck[i] = slotUid;
				}
			}
		}
		catch (Exception)
		{
			CreateDefaultGvmDeck();
		}
	}

	/// <summary>
	/// Returns the lowest uid among units that are not exploring, skipping null entries;
	/// int.MaxValue is the starting value that remains when none qualify.
	/// </summary>
	private int FindAlternativeUid()
	{
		int lowestUid = int.MaxValue;
		MenuManager instance = MenuManager.Instance;
		foreach (UnitModel unit in User.Units)
		{
			if (unit == null)
			{
				continue;
			}
			if (unit.Uid < lowestUid && !instance.IsExploring(unit.Uid))
			{
				lowestUid = unit.Uid;
			}
		}
		return lowestUid;
	}

	/// <summary>
	/// The default guild-battle deck is an empty one, saved immediately through ClearGvmDeck.
	/// </summary>
	private void CreateDefaultGvmDeck()
	{
		ClearGvmDeck();
	}

	/// <summary>
	/// True as soon as any slot holds a uid other than INVALID_UID.
	/// </summary>
	public bool GvmDeckExists()
	{
		for (int i = 0; i < user.Deck.GvmDeck.Length; i++)
		{
			if (user.Deck.GvmDeck[i] != GameUtility.INVALID_UID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets every slot to INVALID_UID, then saves both the normal decks and the guild-battle deck
	/// through SaveDecks.
	/// </summary>
	private void ClearGvmDeck()
	{
		for (int i = 0; i < user.Deck.GvmDeck.Length; i++)
		{
			user.Deck.GvmDeck[i] = GameUtility.INVALID_UID;
		}
		SaveDecks();
	}

	/// <summary>
	/// Repairs the guild-battle deck against current ownership. An empty or unowned leader is
	/// replaced with FindAlternativeUid, and any other slot holding that same uid is cleared so the
	/// leader is not listed twice. Non-leader slots with unowned uids are cleared. The deck is
	/// saved only if something changed.
	/// </summary>
	public void ValidateGvmDeck()
	{
		bool changed = false;
		for (int i = 0; i < DeckModel.GVM_DECK_SLOT_NUM_MAX; i++)
		{
			int slotUid = User.Deck.GvmDeck[i];
			if (i == 0)
			{
				if (slotUid == GameUtility.INVALID_UID || !HasUnit(slotUid))
				{
					changed = true;
					int leaderUid = FindAlternativeUid();
					user.Deck.GvmDeck[i] = leaderUid;
					for (int j = 1; j < DeckModel.GVM_DECK_SLOT_NUM_MAX; j++)
					{
						if (user.Deck.GvmDeck[j] == leaderUid)
						{
							user.Deck.GvmDeck[j] = GameUtility.INVALID_UID;
						}
					}
				}
			}
			else if (slotUid != GameUtility.INVALID_UID && !HasUnit(slotUid))
			{
				changed = true;
				user.Deck.GvmDeck[i] = GameUtility.INVALID_UID;
			}
		}
		if (changed)
		{
			SaveManager.Instance.SaveGvmDeck(user.Deck.GvmDeck);
		}
	}

	/// <summary>
	/// Validates the single saved guild-battle formation with the same bounds and duplicate checks
	/// as LoadFormations, and falls back to the packed default on any failure.
	/// </summary>
	public void LoadGvmFormation()
	{
		try
		{
			int formation = SaveManager.Instance.LoadGvmFormation();
			int[] positions = new int[DeckModel.DECK_SLOT_NUM_MAX];
			for (int i = 0; i < positions.Length; i++)
			{
				int unitPosition = GameUtility.GetUnitPosition(i, formation);
				if (DeckModel.DECK_SLOT_NUM_MAX <= unitPosition)
				{
					SaveManager.Instance.SaveErrorLog("UserManager", "Formation unbounds exception", WWW_ERROR_CODE.SystemException);
					throw new ArgumentException();
				}
				for (int j = 0; j < i; j++)
				{
					if (unitPosition == positions[j])
					{
						SaveManager.Instance.SaveErrorLog("UserManager", "Duplicated formation found", WWW_ERROR_CODE.SystemException);
						throw new ArgumentException();
					}
				}
				positions[i] = unitPosition;
			}
			user.Deck.GvmDeckFormation = formation;
		}
		catch (Exception)
		{
			CreateDefaultGvmFormation();
		}
	}

	private void CreateDefaultGvmFormation()
	{
		User.Deck.SetGvmFormation(12816);
	}

	/// <summary>
	/// The guild-battle deck counts only while the player has joined a guild and the guild-battle
	/// period is running.
	/// </summary>
	public bool IsDecked(int uid)
	{
		bool withinGvm = GuildManager.Instance.HasJoined && IsGvmPeriod();
		return IsDecked(uid, withinGvm);
	}

	public bool IsDecked(int uid, bool withinGvm)
	{
		return User.IsDecked(uid, withinGvm);
	}

	/// <summary>
	/// Only stores the payload and derived values; the UserModel and decks are rebuilt separately
	/// by SetUpUserModel, and UpdateUser calls both.
	/// </summary>
	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		LoadUserModel vals = op.GetVals<LoadUserModel>();
		SetLoadUserModel(vals);
		if (whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// Applies a freshly loaded payload to the derived state in a fixed order. A null payload
	/// leaves everything unchanged.
	/// </summary>
	private void SetLoadUserModel(LoadUserModel loadModel)
	{
		if (loadModel == null)
		{
			return;
		}
		loadUserModel = loadModel;
		// An empty recovery time means stamina is already full, so the full moment is set to now.
		if (string.IsNullOrEmpty(loadUserModel.staRecTime))
		{
			UpdateStamina(loadUserModel.staMax, loadUserModel.sta, WWWManager.Instance.Now);
		}
		else
		{
			DateTime staRecAt = GameUtility.ParseDate(loadUserModel.staRecTime);
			UpdateStamina(loadUserModel.staMax, loadUserModel.sta, staRecAt);
		}
		// No fever end time stops any running fever; otherwise the fever runs until the parsed
		// end, paired with the battle end from rewardRge (DateTime ticks 0 when absent).
		if (string.IsNullOrEmpty(loadUserModel.bpBonusEnd))
		{
			GameManager.Instance.FinishBpFever();
		}
		else
		{
			DateTime bpBonusEndAt = GameUtility.ParseDate(loadUserModel.bpBonusEnd);
			GameManager.Instance.SetBpFeverTime(bpBonusEndAt, CalcBattleEndAt(loadUserModel.rewardRge));
		}
		if (loadUserModel.exHis != null)
		{
			for (int i = 0; i < loadUserModel.exHis.Length; i++)
			{
				SetExDungHistory(loadUserModel.exHis[i].did, loadUserModel.exHis[i].fid);
			}
		}
		if (loadUserModel.pDungs != null)
		{
			for (int j = 0; j < loadUserModel.pDungs.Length; j++)
			{
				int id = loadUserModel.pDungs[j];
				AddPromoDungeon(id);
			}
		}
		if (loadUserModel.dialogs != null)
		{
			DialogManager.Instance.SetDialogList(loadUserModel.dialogs);
		}
		if (loadUserModel.tutorials != null)
		{
			TutorialManager.Instance.SetExtTutorialHistory(loadUserModel.tutorials);
		}
		if (loadUserModel.rDungs != null)
		{
			rewardDungs = new List<int>(loadUserModel.rDungs);
		}
		else
		{
			rewardDungs.Clear();
		}
		// The cached per-id mission lists point into the previous payload, so the cache is dropped
		// before the new lists are sorted.
		gachaMissionDic.Clear();
		SortGachaMissions(loadUserModel.fGachaMissions);
		SortGachaMissions(loadUserModel.rGachaMissions);
		SortGachaMissions(loadUserModel.eGachaMissions);
		// Shifts now back by DATE_LINE hours, moves one day forward, and takes that date at
		// DATE_LINE o'clock. For example, with DATE_LINE 4: 02:00 on the 10th becomes 22:00 on the
		// 9th, then the 10th, giving 04:00 on the 10th. Instead, 05:00 on the 10th gives 04:00 on
		// the 11th.
		int dATE_LINE = GameUtility.DATE_LINE;
		DateTime dateTime3 = WWWManager.Instance.Now.AddHours(-dATE_LINE);
		dateTime3 = dateTime3.AddDays(1.0);
		nextReloadTime = new DateTime(dateTime3.Year, dateTime3.Month, dateTime3.Day, dATE_LINE, 0, 0);
		dicLastMpCp.Clear();
		if (MpEventId > 0)
		{
			dicLastMpCp[MpEventId] = MpLastCP;
		}
	}

	/// <summary>
	/// Order matters here. Dungeon histories are rebuilt first. UserModel is created before the
	/// deck loaders because they write into user.Deck and use HasUnit. LoadDecks reads the save
	/// before deck names, the active index and formations. Notifications are rescheduled last, from
	/// the new state.
	/// </summary>
	public void SetUpUserModel()
	{
		BuildDungeons(loadUserModel.dHis);
		user = new UserModel(loadUserModel);
		LoadDecks();
		LoadDeckNames();
		LoadActiveDeckIndex();
		LoadFormations();
		LoadGvmDeck();
		LoadGvmFormation();
		PushNotificationManager.Instance.ReScheduleLocalNotification();
	}

	/// <summary>
	/// Cancellation and failure leave the previously loaded state untouched.
	/// </summary>
	public void WWWCancel(WWWOperation op)
	{
	}

	public void WWWFailed(WWWOperation op)
	{
	}

	/// <summary>
	/// Unknown ids, and a missing user or book map, read as BookStatus.None.
	/// </summary>
	public GameUtility.BookStatus GetBookStatus(int id)
	{
		if (User == null || User.Books == null)
		{
			return GameUtility.BookStatus.None;
		}
		if (!User.Books.ContainsKey(id))
		{
			return GameUtility.BookStatus.None;
		}
		return User.Books[id].status;
	}

	/// <summary>
	/// An existing entry's status only moves upward by enum order, so a lower status never
	/// downgrades a book. Unknown ids get a new entry with the given status.
	/// </summary>
	public void UpdateBook(int id, GameUtility.BookStatus status)
	{
		if (User == null || User.Books == null)
		{
			return;
		}
		if (User.Books.ContainsKey(id))
		{
			UserBookModel userBookModel = User.Books[id];
			if (status > userBookModel.status)
			{
				userBookModel.status = status;
			}
			return;
		}
		UserBookModel value = new UserBookModel(id, status);
		User.Books.Add(id, value);
	}

	/// <summary>
	/// Any status other than Geted, including None for an unseen unit, counts as new.
	/// </summary>
	public bool IsNewUnit(int mid)
	{
		return GetBookStatus(mid) != GameUtility.BookStatus.Geted;
	}

	/// <summary>
	/// Replaces the whole snapshot. The overload below changes only the maximum and the full time
	/// and keeps sta.
	/// </summary>
	private void UpdateStamina(int _staMax, int _sta, DateTime finishTime)
	{
		staMax = _staMax;
		sta = _sta;
		staMaxTime = finishTime;
	}

	private void UpdateStamina(int _staMax, DateTime finishTime)
	{
		staMax = _staMax;
		staMaxTime = finishTime;
	}

	public int GetStaminaMax()
	{
		return staMax;
	}

	/// <summary>
	/// While not full, the value is staMax minus the minutes left divided by the recovery interval,
	/// rounded up. For example, with staMax 50, a 5-minute interval and 23 minutes left: 23 / 5 =
	/// 4.6, rounded up to 5, gives 45. Once full it reports staMax, or sta when a stored value
	/// above the maximum exists.
	/// </summary>
	public int GetStamina()
	{
		if (IsStaminaMax)
		{
			if (IsStaminaOver)
			{
				return sta;
			}
			return staMax;
		}
		TimeSpan timeSpan = staMaxTime.Subtract(WWWManager.Instance.Now);
		return staMax - Mathf.CeilToInt((float)(timeSpan.TotalMinutes / MasterManager.Instance.staminaRecoverDuration));
	}

	/// <summary>
	/// Zero once the full moment has passed; otherwise the span until staMaxTime.
	/// </summary>
	public TimeSpan GetStaminaRecoverTimeLeft()
	{
		if (IsStaminaMax)
		{
			return new TimeSpan(0L);
		}
		return staMaxTime.Subtract(WWWManager.Instance.Now);
	}

	/// <summary>
	/// Stores the new value and marks stamina as full from now, so GetStamina reports staMax, or
	/// _sta when it exceeds the maximum.
	/// </summary>
	public void RecoverStamina(int _sta)
	{
		UpdateStamina(staMax, _sta, WWWManager.Instance.Now);
	}

	/// <summary>
	/// Takes the remaining value and the full-recovery time string parsed by GameUtility.ParseDate;
	/// the maximum is kept.
	/// </summary>
	public void ConsumeStamina(int _sta, string recTime)
	{
		DateTime finishTime = GameUtility.ParseDate(recTime);
		UpdateStamina(staMax, _sta, finishTime);
	}

	/// <summary>
	/// Only meaningful once the full time has passed: the stored value above staMax is the overflow
	/// that GetStamina then reports.
	/// </summary>
	public bool IsStaminaOver
	{
		get
		{
			if (IsStaminaMax && sta > staMax)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Full when staMaxTime is at or before WWWManager's current time.
	/// </summary>
	public bool IsStaminaMax
	{
		get
		{
			DateTime now = WWWManager.Instance.Now;
			return staMaxTime.CompareTo(now) <= 0;
		}
	}

	/// <summary>
	/// Each type predicate is tried in turn, and a history dictionary is consulted only when its
	/// predicate matches the id. Null means no recorded floor for that dungeon.
	/// </summary>
	public UserDungeonModel GetDungeon(int id)
	{
		if (GameUtility.IsNormalDungeon(id) && nDungHistory != null && nDungHistory.ContainsKey(id))
		{
			return nDungHistory[id];
		}
		if (GameUtility.IsSpecialDungeon(id) && sDungHistory != null && sDungHistory.ContainsKey(id))
		{
			return sDungHistory[id];
		}
		if (GameUtility.IsGuerrillaDungeon(id) && gDungHistory != null && gDungHistory.ContainsKey(id))
		{
			return gDungHistory[id];
		}
		if (GameUtility.IsTechnicalDungeon(id) && tDungHistory != null && tDungHistory.ContainsKey(id))
		{
			return tDungHistory[id];
		}
		if (GameUtility.IsChallengeDungeon(id) && cDungHistory != null && cDungHistory.ContainsKey(id))
		{
			return cDungHistory[id];
		}
		if (GameUtility.IsExtraDungeon(id) && exDungHistory != null && exDungHistory.ContainsKey(id))
		{
			return exDungHistory[id];
		}
		if (GameUtility.IsPromoDungeon(id) && promoDungHistory != null && promoDungHistory.ContainsKey(id))
		{
			return promoDungHistory[id];
		}
		if (GameUtility.IsRewardDungeon(id) && rDungHistory != null && rDungHistory.ContainsKey(id))
		{
			return rDungHistory[id];
		}
		if (GameUtility.IsMp1x1Dungeon(id) && mp1x1DungHistory != null && mp1x1DungHistory.ContainsKey(id))
		{
			return mp1x1DungHistory[id];
		}
		return null;
	}

	/// <summary>
	/// All histories are reset to null first, so a null payload leaves no history at all. Each
	/// floor record is then grouped under its dungeon id in every type dictionary whose predicate
	/// matches. These are separate ifs, so an id matching two predicates is stored in both. A
	/// dictionary is created only when its first record appears.
	/// </summary>
	private void BuildDungeons(LoadUserFloorModel[] dHis)
	{
		nDungHistory = null;
		sDungHistory = null;
		gDungHistory = null;
		tDungHistory = null;
		cDungHistory = null;
		exDungHistory = null;
		promoDungHistory = null;
		rDungHistory = null;
		mp1x1DungHistory = null;
		if (dHis == null)
		{
			return;
		}
		// The first record of a dungeon creates its UserDungeonModel; later records for the same
		// id are added as floors to that model.
		Action<int, LoadUserFloorModel, Dictionary<int, UserDungeonModel>> action = delegate(int id, LoadUserFloorModel his, Dictionary<int, UserDungeonModel> dic)
		{
			UserDungeonModel dungeon = null;
			if (dic.ContainsKey(id))
			{
				dungeon = dic[id];
				dungeon.AddFloor(his);
			}
			else
			{
				dungeon = new UserDungeonModel(his);
				dic.Add(id, dungeon);
			}
		};
		foreach (LoadUserFloorModel loadUserFloorModel in dHis)
		{
			int dungId = loadUserFloorModel.DungId;
			if (GameUtility.IsNormalDungeon(dungId))
			{
				if (nDungHistory == null)
				{
					nDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, nDungHistory);
			}
			if (GameUtility.IsSpecialDungeon(dungId))
			{
				if (sDungHistory == null)
				{
					sDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, sDungHistory);
			}
			if (GameUtility.IsGuerrillaDungeon(dungId))
			{
				if (gDungHistory == null)
				{
					gDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, gDungHistory);
			}
			if (GameUtility.IsTechnicalDungeon(dungId))
			{
				if (tDungHistory == null)
				{
					tDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, tDungHistory);
			}
			if (GameUtility.IsChallengeDungeon(dungId))
			{
				if (cDungHistory == null)
				{
					cDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, cDungHistory);
			}
			if (GameUtility.IsExtraDungeon(dungId))
			{
				if (exDungHistory == null)
				{
					exDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, exDungHistory);
			}
			if (GameUtility.IsPromoDungeon(dungId))
			{
				if (promoDungHistory == null)
				{
					promoDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, promoDungHistory);
			}
			if (GameUtility.IsRewardDungeon(dungId))
			{
				if (rDungHistory == null)
				{
					rDungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, rDungHistory);
			}
			if (GameUtility.IsMp1x1Dungeon(dungId))
			{
				if (mp1x1DungHistory == null)
				{
					mp1x1DungHistory = new Dictionary<int, UserDungeonModel>(UnityUtility.IntComparer);
				}
				action(dungId, loadUserFloorModel, mp1x1DungHistory);
			}
		}
	}

	/// <summary>
	/// Tutorial dungeons are always listed in master order, with no history check.
	/// </summary>
	public void GetShowTutorialDungeons(List<int> outDungeonList)
	{
		outDungeonList.Clear();
		List<DungeonMasterModel> dungeonList = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Tutorial);
		for (int i = 0; i < dungeonList.Count; i++)
		{
			outDungeonList.Add(dungeonList[i].id);
		}
	}

	/// <summary>
	/// Walks the normal dungeons in master order and lists each one reached, together with its
	/// floors, up to and including the first floor not yet cleared. The walk stops at the first
	/// dungeon missing from history or not fully cleared, so the output ends at the player's
	/// current frontier. Either output list may be null, and listClear false lets callers append to
	/// earlier results.
	/// </summary>
	private void GetShowNormalDungeons(List<int> outDungeonList, List<int> outFloorList, bool listClear)
	{
		if (listClear)
		{
			if (outDungeonList != null)
			{
				outDungeonList.Clear();
			}
			if (outFloorList != null)
			{
				outFloorList.Clear();
			}
		}
		List<DungeonMasterModel> dungeonList = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Normal);
		// With no normal history at all, only the first master dungeon is listed and no floors are
		// added.
		if (nDungHistory == null)
		{
			if (outDungeonList != null)
			{
				outDungeonList.Add(dungeonList[0].id);
			}
		}
		else
		{
			for (int i = 0; i < dungeonList.Count; i++)
			{
				DungeonMasterModel dungeonMasterModel = dungeonList[i];
				int floorCount = 0;
				bool allCleared = true;
				// A dungeon missing from history ends the walk before it is added, so only
				// dungeons already reached appear.
				if (!nDungHistory.ContainsKey(dungeonMasterModel.id))
				{
					break;
				}
				UserDungeonModel userDungeonModel = nDungHistory[dungeonMasterModel.id];
				for (int j = 0; j < dungeonMasterModel.floors.Length; j++)
				{
					FloorMasterModel floorMasterModel = dungeonMasterModel.floors[j];
					// floorCount is 0 only on the first floor, so each dungeon id is added once.
					if (floorCount == 0 && outDungeonList != null)
					{
						outDungeonList.Add(dungeonMasterModel.id);
					}
					if (outFloorList != null)
					{
						outFloorList.Add(floorMasterModel.id);
					}
					UserFloorModel floor = userDungeonModel.GetFloor(floorMasterModel.id);
					if (floor == null || !floor.Cleared)
					{
						allCleared = false;
						break;
					}
					floorCount++;
				}
				if (!allCleared)
				{
					break;
				}
			}
		}
	}

	public void GetShowNormalDungeons(List<int> outDungeonList)
	{
		GetShowNormalDungeons(outDungeonList, null, listClear: true);
	}

	/// <summary>
	/// Builds the list of time-limited dungeons open at now, taking special, extra, guerrilla,
	/// promo, trade-released and reward dungeons in that order. nextUpdateAt ends as the earliest
	/// moment this list can change: the soonest end of anything listed or the soonest start of
	/// anything pending. It stays DateTime.MaxValue when nothing is scheduled. Indexes of released
	/// entries in outDungeonList go into outReleasedDungeonIndexSet when one is given.
	/// </summary>
	public void GetShowSpecialDungeons(DateTime now, List<int> outDungeonList, HashSet<int> outReleasedDungeonIndexSet, out DateTime nextUpdateAt)
	{
		outDungeonList.Clear();
		if (outReleasedDungeonIndexSet != null)
		{
			outReleasedDungeonIndexSet.Clear();
		}
		nextUpdateAt = DateTime.MaxValue;
		List<DungeonMasterModel> dungeonList = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Special);
		for (int i = 0; i < dungeonList.Count; i++)
		{
			DungeonMasterModel dungeonMasterModel = dungeonList[i];
			// A dungeon that has not started is not listed, but its start can bring nextUpdateAt
			// forward.
			if (now < dungeonMasterModel.BeginAt)
			{
				if (dungeonMasterModel.BeginAt < nextUpdateAt)
				{
					nextUpdateAt = dungeonMasterModel.BeginAt;
				}
				continue;
			}
			if (dungeonMasterModel.EndAt < now)
			{
				continue;
			}
			if (!GameUtility.IsTargetWeek(dungeonMasterModel.dwDay))
			{
				continue;
			}
			// Limited dungeons disappear once every floor is cleared; dungeons whose openLv is
			// above the user's level stay hidden.
			if (dungeonMasterModel.IsLimited && IsClearDungeon(dungeonMasterModel.id))
			{
				continue;
			}
			if (dungeonMasterModel.openLv > User.Lv)
			{
				continue;
			}
			outDungeonList.Add(dungeonMasterModel.id);
			if (dungeonMasterModel.EndAt < nextUpdateAt)
			{
				nextUpdateAt = dungeonMasterModel.EndAt;
			}
		}
		List<DungeonMasterModel> extraDungeons = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Extra);
		for (int j = 0; j < extraDungeons.Count; j++)
		{
			DungeonMasterModel extraDungeon = extraDungeons[j];
			if (now < extraDungeon.BeginAt)
			{
				if (extraDungeon.BeginAt < nextUpdateAt)
				{
					nextUpdateAt = extraDungeon.BeginAt;
				}
				continue;
			}
			if (extraDungeon.EndAt < now)
			{
				continue;
			}
			if (!GameUtility.IsTargetWeek(extraDungeon.dwDay))
			{
				continue;
			}
			if (extraDungeon.IsLimited && IsClearDungeon(extraDungeon.id))
			{
				continue;
			}
			if (extraDungeon.openLv > User.Lv)
			{
				continue;
			}
			outDungeonList.Add(extraDungeon.id);
			if (extraDungeon.EndAt < nextUpdateAt)
			{
				nextUpdateAt = extraDungeon.EndAt;
			}
		}
		List<DungeonMasterModel> guerrillaDungeons = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Guerrilla);
		for (int k = 0; k < guerrillaDungeons.Count; k++)
		{
			DungeonMasterModel guerrillaDungeon = guerrillaDungeons[k];
			if (now < guerrillaDungeon.BeginAt)
			{
				if (guerrillaDungeon.BeginAt < nextUpdateAt)
				{
					nextUpdateAt = guerrillaDungeon.BeginAt;
				}
				continue;
			}
			if (guerrillaDungeon.EndAt < now)
			{
				continue;
			}
			if (!GameUtility.IsTargetWeek(guerrillaDungeon.dwDay))
			{
				continue;
			}
			if (guerrillaDungeon.openLv > User.Lv)
			{
				continue;
			}
			// Guerrilla dungeons also need one of the user group's time windows, each a
			// two-element array of begin and end, to contain now, using a half-open range. A
			// window that is in progress adds the dungeon and offers its end to nextUpdateAt; a
			// future window offers its begin. A dungeon is added once per open window.
			List<DateTime[]> guerrillaTimes = GameUtility.GetGuerrillaTimes(guerrillaDungeon.dwDay, instance.UserGroup, now);
			for (int l = 0; l < guerrillaTimes.Count; l++)
			{
				DateTime windowBegin = guerrillaTimes[l][0];
				DateTime windowEnd = guerrillaTimes[l][1];
				if (windowBegin <= now && now < windowEnd)
				{
					outDungeonList.Add(guerrillaDungeon.id);
					if (windowEnd < nextUpdateAt)
					{
						nextUpdateAt = windowEnd;
					}
				}
				else if (now < windowBegin && windowBegin < nextUpdateAt)
				{
					nextUpdateAt = windowBegin;
				}
			}
		}
		// Promo dungeons are checked only against their begin and end times; ids with no master
		// entry are skipped.
		List<int> promoDungs = PromoDungs;
		if (promoDungs != null && promoDungs.Count > 0)
		{
			for (int m = 0; m < promoDungs.Count; m++)
			{
				int id = promoDungs[m];
				DungeonMasterModel promoDungeon = MasterManager.Instance.GetPromoDungeon(id);
				if (promoDungeon != null)
				{
					if (now < promoDungeon.BeginAt)
					{
						if (promoDungeon.BeginAt < nextUpdateAt)
						{
							nextUpdateAt = promoDungeon.BeginAt;
						}
					}
					else if (!(promoDungeon.EndAt < now))
					{
						outDungeonList.Add(id);
						if (promoDungeon.EndAt < nextUpdateAt)
						{
							nextUpdateAt = promoDungeon.EndAt;
						}
					}
				}
			}
		}
		// Released dungeons are listed without any time or level filter, and only their end times
		// feed nextUpdateAt.
		TradeManager.Instance.GetBeginAtAscentSortedReleasedDungeons(releasedDungeonList);
		for (int n = 0; n < releasedDungeonList.Count; n++)
		{
			ReleasedDungeonModel releasedDungeonModel = releasedDungeonList[n];
			outDungeonList.Add(releasedDungeonModel.id);
			if (releasedDungeonModel.EndAt < nextUpdateAt)
			{
				nextUpdateAt = releasedDungeonModel.EndAt;
			}
			if (outReleasedDungeonIndexSet != null)
			{
				// Records the position just added, so callers can tell these entries apart within
				// the combined list.
				outReleasedDungeonIndexSet.Add(outDungeonList.Count - 1);
			}
		}
		List<int> rewardDungs = RewardDungs;
		if (rewardDungs == null || 0 >= rewardDungs.Count)
		{
			return;
		}
		// Reward dungeons follow the promo rules, plus limited ones are skipped once cleared; ids
		// with no master entry are skipped.
		int dungIndex = 0;
		int count = rewardDungs.Count;
		while (dungIndex < count)
		{
			int dungId = rewardDungs[dungIndex];
			DungeonMasterModel rewardDungeon = MasterManager.Instance.GetRewardDungeon(dungId);
			if (rewardDungeon != null)
			{
				if (rewardDungeon.IsLimited && IsClearDungeon(rewardDungeon.id))
				{
					dungIndex++;
					continue;
				}
				if (now < rewardDungeon.BeginAt)
				{
					if (rewardDungeon.BeginAt < nextUpdateAt)
					{
						nextUpdateAt = rewardDungeon.BeginAt;
					}
				}
				else if (!(rewardDungeon.EndAt < now))
				{
					outDungeonList.Add(dungId);
					if (rewardDungeon.EndAt < nextUpdateAt)
					{
						nextUpdateAt = rewardDungeon.EndAt;
					}
				}
			}
			dungIndex++;
		}
	}

	/// <summary>
	/// Same frontier walk as GetShowNormalDungeons for technical dungeons. It adds two gates: the
	/// technical mode must be unlocked, and a dungeon whose unlock pair is not satisfied ends the
	/// walk.
	/// </summary>
	private void GetShowTechnicalDungeons(List<int> outDungeonList, List<int> outFloorList, bool listClear)
	{
		if (listClear)
		{
			if (outDungeonList != null)
			{
				outDungeonList.Clear();
			}
			if (outFloorList != null)
			{
				outFloorList.Clear();
			}
		}
		List<DungeonMasterModel> dungeonList = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Technical);
		// TECHNICAL_DUNGEON_UNLOCK_IDS is read as pairs of required and unlocked ids. A dungeon
		// appearing as the second element of a pair needs the first cleared, and a dungeon in no
		// pair is always allowed.
		bool CheckUnlockCondition(int techDungId)
		{
			for (int k = 0; k < GameUtility.TECHNICAL_DUNGEON_UNLOCK_IDS.Length; k += 2)
			{
				if (techDungId == GameUtility.TECHNICAL_DUNGEON_UNLOCK_IDS[k + 1])
				{
					return IsClearDungeon(GameUtility.TECHNICAL_DUNGEON_UNLOCK_IDS[k]);
				}
			}
			return true;
		}
		if (!IsTechDungeonUnlocked())
		{
			return;
		}
		// With no technical history, only the first master dungeon and its first floor are
		// offered; an empty or null master list gives nothing.
		if (tDungHistory == null)
		{
			if (dungeonList == null || dungeonList.Count == 0)
			{
				return;
			}
			if (outDungeonList != null)
			{
				outDungeonList.Add(dungeonList[0].id);
			}
			if (outFloorList != null)
			{
				outFloorList.Add(dungeonList[0].floors[0].id);
			}
			return;
		}
		for (int i = 0; i < dungeonList.Count; i++)
		{
			DungeonMasterModel dungeonMasterModel = dungeonList[i];
			int floorCount = 0;
			bool allCleared = true;
			if (!tDungHistory.ContainsKey(dungeonMasterModel.id))
			{
				break;
			}
			if (!CheckUnlockCondition(dungeonMasterModel.id))
			{
				break;
			}
			UserDungeonModel userDungeonModel = tDungHistory[dungeonMasterModel.id];
			for (int j = 0; j < dungeonMasterModel.floors.Length; j++)
			{
				FloorMasterModel floorMasterModel = dungeonMasterModel.floors[j];
				if (floorCount == 0 && outDungeonList != null)
				{
					outDungeonList.Add(dungeonMasterModel.id);
				}
				if (outFloorList != null)
				{
					outFloorList.Add(floorMasterModel.id);
				}
				UserFloorModel floor = userDungeonModel.GetFloor(floorMasterModel.id);
				if (floor == null || !floor.Cleared)
				{
					allCleared = false;
					break;
				}
				floorCount++;
			}
			if (!allCleared)
			{
				break;
			}
		}
	}

	public void GetShowTechnicalDungeons(List<int> outDungeonList)
	{
		GetShowTechnicalDungeons(outDungeonList, null, listClear: true);
	}

	/// <summary>
	/// When challenge dungeons are unlocked every master challenge dungeon is listed; otherwise the
	/// list is left empty.
	/// </summary>
	public void GetShowChallengeDungeons(List<int> outDungeonList)
	{
		outDungeonList.Clear();
		if (IsChallengeDungeonUnlocked())
		{
			List<DungeonMasterModel> dungeonList = MasterManager.Instance.GetDungeonList(GameUtility.DungeonType.Challenge);
			for (int i = 0; i < dungeonList.Count; i++)
			{
				outDungeonList.Add(dungeonList[i].id);
			}
		}
	}

	/// <summary>
	/// Picks the floor rule by dungeon type. Normal and technical dungeons show floors up to the
	/// first uncleared one. Special, guerrilla, challenge, promo and reward dungeons use the event
	/// rule. Extra dungeons show the single floor recorded in exHistory. Other types give null.
	/// </summary>
	public int[] GetShowFloors(int dungeonId)
	{
		if (GameUtility.IsNormalDungeon(dungeonId))
		{
			return GetShowUnlockedFloors(dungeonId, nDungHistory);
		}
		if (GameUtility.IsSpecialDungeon(dungeonId))
		{
			return GetShowEventFloors(dungeonId, sDungHistory);
		}
		if (GameUtility.IsGuerrillaDungeon(dungeonId))
		{
			return GetShowEventFloors(dungeonId, gDungHistory);
		}
		if (GameUtility.IsTechnicalDungeon(dungeonId))
		{
			return GetShowUnlockedFloors(dungeonId, tDungHistory);
		}
		if (GameUtility.IsChallengeDungeon(dungeonId))
		{
			return GetShowEventFloors(dungeonId, cDungHistory);
		}
		if (GameUtility.IsExtraDungeon(dungeonId))
		{
			return new int[1]
			{
				GetExDungHistoryFloorId(dungeonId)
			};
		}
		if (GameUtility.IsPromoDungeon(dungeonId))
		{
			return GetShowEventFloors(dungeonId, promoDungHistory);
		}
		if (GameUtility.IsRewardDungeon(dungeonId))
		{
			return GetShowEventFloors(dungeonId, rDungHistory);
		}
		return null;
	}

	/// <summary>
	/// Pushes floors in master order up to and including the first floor that is not cleared, or
	/// only the first floor when the dungeon has no history. Stack.ToArray returns pop order, so
	/// the newest reachable floor comes first; for floors A, B, C with A and B cleared, the result
	/// is C, B, A. onlyPeek returns just that newest floor.
	/// </summary>
	private int[] GetShowUnlockedFloors(int dungeonId, Dictionary<int, UserDungeonModel> uDic, bool onlyPeek = false)
	{
		Stack<int> stack = new Stack<int>();
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		FloorMasterModel[] floors = dungeon.GetFloors(useCopy: true);
		if (uDic == null || !uDic.ContainsKey(dungeonId))
		{
			stack.Push(floors[0].id);
		}
		else
		{
			UserDungeonModel userDungeonModel = uDic[dungeonId];
			for (int i = 0; i < floors.Length; i++)
			{
				FloorMasterModel floorMasterModel = floors[i];
				stack.Push(floorMasterModel.id);
				UserFloorModel floor = userDungeonModel.GetFloor(floorMasterModel.id);
				if (floor == null || !floor.Cleared)
				{
					break;
				}
			}
		}
		if (onlyPeek)
		{
			if (stack.Count > 0)
			{
				return new int[1]
				{
					stack.Peek()
				};
			}
			return new int[0];
		}
		return stack.ToArray();
	}

	/// <summary>
	/// Non-sequential floors are always listed. A sequential floor is listed, but floors after it
	/// are reached only if it is cleared, and with no history for the dungeon the walk stops at the
	/// first sequential floor. The result is in reverse master order, as with
	/// GetShowUnlockedFloors.
	/// </summary>
	private int[] GetShowEventFloors(int dungeonId, Dictionary<int, UserDungeonModel> uDic)
	{
		Stack<int> stack = new Stack<int>();
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		FloorMasterModel[] floors = dungeon.GetFloors(useCopy: true);
		UserDungeonModel userDungeon = null;
		if (uDic != null)
		{
			uDic.TryGetValue(dungeonId, out userDungeon);
		}
		for (int i = 0; i < floors.Length; i++)
		{
			FloorMasterModel floorMasterModel = floors[i];
			stack.Push(floorMasterModel.id);
			if (!floorMasterModel.IsSequential)
			{
				continue;
			}
			if (userDungeon == null)
			{
				break;
			}
			UserFloorModel floor = userDungeon.GetFloor(floorMasterModel.id);
			if (floor == null || !floor.Cleared)
			{
				break;
			}
		}
		return stack.ToArray();
	}

	/// <summary>
	/// A dungeon with no history is new. For an extra dungeon, the floor recorded in exHistory
	/// decides: new unless that floor is broken.
	/// </summary>
	public bool IsNewDungeon(int dungeonId)
	{
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		UserDungeonModel userDungeon = GetDungeon(dungeonId);
		if (userDungeon == null)
		{
			return true;
		}
		if (GameUtility.IsExtraDungeon(dungeon.id))
		{
			int exDungHistoryFloorId = GetExDungHistoryFloorId(dungeonId);
			UserFloorModel floor = userDungeon.GetFloor(exDungHistoryFloorId);
			return floor == null || !floor.Breaked;
		}
		FloorMasterModel[] floors = dungeon.GetFloors();
		bool isSequential = GameUtility.IsSequentialDungeon(dungeonId);
		// Floors are checked in master order, and the first one that decides ends the check. A
		// sequential floor not yet broken makes the dungeon new, and one broken but not cleared
		// makes it not new. In a sequential dungeon, a broken non-sequential floor makes it not
		// new. In a non-sequential dungeon, an unbroken floor makes it new. When no floor decides,
		// a sequential dungeon counts as new and any other does not.
		for (int i = 0; i < floors.Length; i++)
		{
			FloorMasterModel floorMasterModel = floors[i];
			UserFloorModel userFloor = userDungeon.GetFloor(floorMasterModel.id);
			if (floorMasterModel.IsSequential)
			{
				if (userFloor == null || !userFloor.Breaked)
				{
					return true;
				}
				if (!userFloor.Cleared)
				{
					return false;
				}
			}
			else if (isSequential)
			{
				if (userFloor != null && userFloor.Breaked)
				{
					return false;
				}
			}
			else if (userFloor == null || !userFloor.Breaked)
			{
				return true;
			}
		}
		return isSequential;
	}

	/// <summary>
	/// True only when history exists and every master floor of the dungeon is cleared.
	/// </summary>
	public bool IsClearDungeon(int dungeonId)
	{
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		FloorMasterModel[] floors = dungeon.GetFloors();
		UserDungeonModel userDungeon = GetDungeon(dungeonId);
		if (userDungeon == null)
		{
			return false;
		}
		for (int i = 0; i < floors.Length; i++)
		{
			FloorMasterModel floorMasterModel = floors[i];
			UserFloorModel floor = userDungeon.GetFloor(floorMasterModel.id);
			if (floor == null || !floor.Cleared)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Availability of a normal dungeon is checked along the master nid chain from a fixed starting
	/// dungeon id; that start itself is always available.
	/// </summary>
	private bool IsNormalDungeonAvailable(int dungeonId)
	{
		int startDungeonId = 1000002;
		if (startDungeonId == dungeonId)
		{
			return true;
		}
		return IsDungeonUnlockedInternal(startDungeonId, dungeonId);
	}

	/// <summary>
	/// Technical dungeons must first be unlocked as a mode, then follow the same nid chain from
	/// their own fixed starting id.
	/// </summary>
	private bool IsTechDungeonAvailable(int dungeonId)
	{
		if (!IsTechDungeonUnlocked())
		{
			return false;
		}
		int startDungeonId = 1300001;
		if (startDungeonId == dungeonId)
		{
			return true;
		}
		return IsDungeonUnlockedInternal(startDungeonId, dungeonId);
	}

	/// <summary>
	/// Follows nid links recursively from dungeonId until it finds the dungeon whose next id is the
	/// target. It then returns whether that predecessor is cleared. For example, with a chain of
	/// ids 1 → 2 → 3 and target 3, it steps from 1 to 2 and returns IsClearDungeon(2). A missing
	/// master entry ends the walk with false.
	/// </summary>
	private bool IsDungeonUnlockedInternal(int dungeonId, int targetDungeonId)
	{
		DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(dungeonId);
		if (dungeon == null)
		{
			return false;
		}
		if (dungeon.nid != targetDungeonId)
		{
			return IsDungeonUnlockedInternal(dungeon.nid, targetDungeonId);
		}
		return IsClearDungeon(dungeonId);
	}

	/// <summary>
	/// Makes sure the type's history dictionary and an entry for the dungeon exist before marking
	/// the floor broken. Ids that match none of the listed types are filed under the normal
	/// history.
	/// </summary>
	public void BreakFloor(int dungeonId, int floorId)
	{
		if (GameUtility.IsTechnicalDungeon(dungeonId))
		{
			if (tDungHistory == null)
			{
				tDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!tDungHistory.ContainsKey(dungeonId))
			{
				tDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsGuerrillaDungeon(dungeonId))
		{
			if (gDungHistory == null)
			{
				gDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!gDungHistory.ContainsKey(dungeonId))
			{
				gDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsSpecialDungeon(dungeonId))
		{
			if (sDungHistory == null)
			{
				sDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!sDungHistory.ContainsKey(dungeonId))
			{
				sDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsMp1x1Dungeon(dungeonId))
		{
			if (mp1x1DungHistory == null)
			{
				mp1x1DungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!mp1x1DungHistory.ContainsKey(dungeonId))
			{
				mp1x1DungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsChallengeDungeon(dungeonId))
		{
			if (cDungHistory == null)
			{
				cDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!cDungHistory.ContainsKey(dungeonId))
			{
				cDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsExtraDungeon(dungeonId))
		{
			if (exDungHistory == null)
			{
				exDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!exDungHistory.ContainsKey(dungeonId))
			{
				exDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsPromoDungeon(dungeonId))
		{
			if (promoDungHistory == null)
			{
				promoDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!promoDungHistory.ContainsKey(dungeonId))
			{
				promoDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else if (GameUtility.IsRewardDungeon(dungeonId))
		{
			if (rDungHistory == null)
			{
				rDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!rDungHistory.ContainsKey(dungeonId))
			{
				rDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		else
		{
			if (nDungHistory == null)
			{
				nDungHistory = new Dictionary<int, UserDungeonModel>(1, UnityUtility.IntComparer);
			}
			if (!nDungHistory.ContainsKey(dungeonId))
			{
				nDungHistory.Add(dungeonId, new UserDungeonModel(dungeonId));
			}
		}
		// Re-read through GetDungeon so the same type dispatch as lookups is used.
		UserDungeonModel dungeon = GetDungeon(dungeonId);
		dungeon.BreakFloor(floorId);
	}

	/// <summary>
	/// Expects the dungeon to already have history, since a floor is broken before it is cleared.
	/// For normal, technical and extra dungeons, clearing also opens what comes next. A different
	/// positive nextDungeonId gets a new history entry starting at nextFloorId; otherwise
	/// nextFloorId is added to this dungeon if it is missing.
	/// </summary>
	public void ClearFloor(int dungeonId, int floorId, int nextDungeonId, int nextFloorId)
	{
		UserDungeonModel dungeon = GetDungeon(dungeonId);
		dungeon.ClearFloor(floorId);
		if (GameUtility.IsNormalDungeon(dungeonId))
		{
			if (nextDungeonId > 0 && dungeonId != nextDungeonId)
			{
				if (!nDungHistory.ContainsKey(nextDungeonId))
				{
					nDungHistory.Add(nextDungeonId, new UserDungeonModel(nextDungeonId, nextFloorId));
				}
			}
			else if (dungeon.GetFloor(nextFloorId) == null)
			{
				dungeon.AddFloor(nextFloorId);
			}
		}
		if (GameUtility.IsTechnicalDungeon(dungeonId))
		{
			if (nextDungeonId > 0 && dungeonId != nextDungeonId)
			{
				if (!tDungHistory.ContainsKey(nextDungeonId))
				{
					tDungHistory.Add(nextDungeonId, new UserDungeonModel(nextDungeonId, nextFloorId));
				}
			}
			else if (dungeon.GetFloor(nextFloorId) == null)
			{
				dungeon.AddFloor(nextFloorId);
			}
		}
		if (GameUtility.IsExtraDungeon(dungeonId))
		{
			if (nextDungeonId > 0 && dungeonId != nextDungeonId)
			{
				if (!exDungHistory.ContainsKey(nextDungeonId))
				{
					exDungHistory.Add(nextDungeonId, new UserDungeonModel(nextDungeonId, nextFloorId));
				}
			}
			else if (dungeon.GetFloor(nextFloorId) == null)
			{
				dungeon.AddFloor(nextFloorId);
			}
			// The extra dungeon's shown floor moves to the next floor reported by the server.
			SetExDungHistory(nextDungeonId, nextFloorId);
		}
	}

	/// <summary>
	/// Requires the master data to contain technical dungeons and the first id of
	/// TECHNICAL_DUNGEON_UNLOCK_IDS to be fully cleared.
	/// </summary>
	public bool IsTechDungeonUnlocked()
	{
		return MasterManager.Instance.HasTechnical && IsClearDungeon(GameUtility.TECHNICAL_DUNGEON_UNLOCK_IDS[0]);
	}

	/// <summary>
	/// Requires challenge master data and a user level of at least 10.
	/// </summary>
	public bool IsChallengeDungeonUnlocked()
	{
		if (!MasterManager.Instance.HasChallenge)
		{
			return false;
		}
		if (user.Lv < 10)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// For each deck holding oldUid, checks that swapping it for a unit of newUnitCost keeps that
	/// deck's total within CostMax. For example, with CostMax 100, a deck cost of 90, an old unit
	/// cost of 20 and a new cost of 35: 90 - 20 + 35 = 105, which exceeds 100, so the result is
	/// false. Decks without the uid are not limited.
	/// </summary>
	public bool CanReplaceUnit(int oldUid, int newUnitCost)
	{
		int costMax = user.CostMax;
		int deckIndex;
		for (deckIndex = 0; deckIndex < DeckModel.DECK_NUM_MAX; deckIndex++)
		{
			int cost = user.GetCost(deckIndex);
			for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++)
			{
				int slotUid = user.Deck.Decks[deckIndex, i];
				if (slotUid == oldUid)
				{
					if (costMax < cost - user.GetUnit(slotUid).Cost + newUnitCost)
					{
						return false;
					}
					break;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Checks the active deck against one technical dungeon rule and returns the first violation
	/// found, or None. The type selects the rule, and prm1 to prm5 are its parameters. Empty slots
	/// are skipped in every rule, and unknown types give None.
	/// </summary>
	public GameUtility.TechnicalNgReason GetDeckTechnicalNgReason(int type, int prm1, int prm2, int prm3, int prm4, int prm5)
	{
		DeckModel deck = User.Deck;
		int[] decks = deck.ActiveDeck;
		switch (type)
		{
		case 0:
			return GameUtility.TechnicalNgReason.None;
		// Attribute rule with prm2 as a bitmask over 1 << Attr. For example, Attr 2 gives bit 4,
		// which is inside prm2 = 6. When prm1 is TECHNICAL_CONDITION_DISABLE, any matching unit
		// breaks the rule; otherwise every unit must match.
		case 1:
			if (prm1 == GameUtility.TECHNICAL_CONDITION_DISABLE)
			{
				foreach (int uid in decks)
				{
					if (uid != GameUtility.INVALID_UID)
					{
						UnitModel unit = User.GetUnit(uid);
						if ((1 << (int)unit.Attr & prm2) != 0)
						{
							return GameUtility.TechnicalNgReason.InhibitedAttrError;
						}
					}
				}
			}
			else
			{
				foreach (int uid in decks)
				{
					if (uid != GameUtility.INVALID_UID)
					{
						UnitModel unit = User.GetUnit(uid);
						if ((1 << (int)unit.Attr & prm2) == 0)
						{
							return GameUtility.TechnicalNgReason.NecessaryAttrError;
						}
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		// Every unit's rarity must be at least prm1, and at most prm2 when prm2 is not 0.
		case 2:
			foreach (int uid in decks)
			{
				if (uid != GameUtility.INVALID_UID)
				{
					UnitModel unit = User.GetUnit(uid);
					if (unit.Rarity < prm1)
					{
						return GameUtility.TechnicalNgReason.RarityLowError;
					}
					if (prm2 != 0 && prm2 < unit.Rarity)
					{
						return GameUtility.TechnicalNgReason.RarityHighError;
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		// Running total of unit costs must not exceed prm1. For example, with prm1 20 and costs 8,
		// 7 and 6, the third unit brings the total to 21 and CostError is returned.
		case 4:
		{
			int totalCost = 0;
			foreach (int uid in decks)
			{
				if (uid != GameUtility.INVALID_UID)
				{
					UnitModel unit = User.GetUnit(uid);
					totalCost += unit.Cost;
					if (prm1 < totalCost)
					{
						return GameUtility.TechnicalNgReason.CostError;
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		}
		// Type rule like the attribute rule, testing the master unit's mtype bits against prm2.
		case 8:
			if (prm1 == GameUtility.TECHNICAL_CONDITION_DISABLE)
			{
				foreach (int uid in decks)
				{
					if (uid != GameUtility.INVALID_UID)
					{
						UnitModel unit = User.GetUnit(uid);
						UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(unit.Id);
						if ((unitMaster.mtype & prm2) != 0)
						{
							return GameUtility.TechnicalNgReason.InhibitedTypeError;
						}
					}
				}
			}
			else
			{
				foreach (int uid in decks)
				{
					if (uid != GameUtility.INVALID_UID)
					{
						UnitModel unit = User.GetUnit(uid);
						UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(unit.Id);
						if ((unitMaster.mtype & prm2) == 0)
						{
							return GameUtility.TechnicalNgReason.NecessaryTypeError;
						}
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		// Ability rule over prm2 to prm5. With prm1 as TECHNICAL_CONDITION_DISABLE, a unit having
		// any of these abilities breaks it; otherwise every unit needs at least one.
		case 16:
			if (prm1 == GameUtility.TECHNICAL_CONDITION_DISABLE)
			{
				foreach (int uid in decks)
				{
					if (uid != GameUtility.INVALID_UID)
					{
						UnitModel unit = User.GetUnit(uid);
						UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(unit.Id);
						if (UnitUtility.HasAbilityAssociated(unitMaster, prm2, true) || UnitUtility.HasAbilityAssociated(unitMaster, prm3, true) || UnitUtility.HasAbilityAssociated(unitMaster, prm4, true) || UnitUtility.HasAbilityAssociated(unitMaster, prm5, true))
						{
							return GameUtility.TechnicalNgReason.InhibitedAbilityError;
						}
					}
				}
			}
			else
			{
				foreach (int uid in decks)
				{
					if (uid != GameUtility.INVALID_UID)
					{
						UnitModel unit = User.GetUnit(uid);
						UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(unit.Id);
						if (!UnitUtility.HasAbilityAssociated(unitMaster, prm2, true) && !UnitUtility.HasAbilityAssociated(unitMaster, prm3, true) && !UnitUtility.HasAbilityAssociated(unitMaster, prm4, true) && !UnitUtility.HasAbilityAssociated(unitMaster, prm5, true))
						{
							return GameUtility.TechnicalNgReason.NecessaryAbilityError;
						}
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		// Number of units, as counted by GameUtility.GetMonCnt, must not exceed prm1.
		case 32:
			if (prm1 < GameUtility.GetMonCnt(decks))
			{
				return GameUtility.TechnicalNgReason.MonCntError;
			}
			return GameUtility.TechnicalNgReason.None;
		// Counts units with rarity at least prm1 and fails as soon as the count exceeds prm2. For
		// example, with prm1 5 and prm2 1, a second unit of rarity 5 or more fails.
		case 34:
		{
			int matchCount = 0;
			foreach (int uid in decks)
			{
				if (uid != GameUtility.INVALID_UID)
				{
					UnitModel unit = User.GetUnit(uid);
					if (prm1 <= unit.Rarity)
					{
						matchCount++;
					}
					if (prm2 < matchCount)
					{
						return GameUtility.TechnicalNgReason.MonCntRarityError;
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		}
		// Same counting as the rarity rule, using unit cost at least prm1.
		case 36:
		{
			int matchCount = 0;
			foreach (int uid in decks)
			{
				if (uid != GameUtility.INVALID_UID)
				{
					UnitModel unit = User.GetUnit(uid);
					if (prm1 <= unit.Cost)
					{
						matchCount++;
					}
					if (prm2 < matchCount)
					{
						return GameUtility.TechnicalNgReason.MonCntCostError;
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		}
		// Same counting, for units whose master mtype shares a bit with prm1.
		case 40:
		{
			int matchCount = 0;
			foreach (int uid in decks)
			{
				if (uid != GameUtility.INVALID_UID)
				{
					UnitModel unit = User.GetUnit(uid);
					if ((MasterManager.Instance.GetUnit(unit.Id).mtype & prm1) != 0)
					{
						matchCount++;
					}
					if (prm2 < matchCount)
					{
						return GameUtility.TechnicalNgReason.MonCntTypeError;
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		}
		// Same counting for units with any of the abilities in prm1, prm3, prm4 or prm5; prm2 is
		// the allowed count here.
		case 48:
		{
			int matchCount = 0;
			foreach (int uid in decks)
			{
				if (uid != GameUtility.INVALID_UID)
				{
					UnitModel unit = User.GetUnit(uid);
					UnitMasterModel unitMaster = MasterManager.Instance.GetUnit(unit.Id);
					if (UnitUtility.HasAbilityAssociated(unitMaster, prm1, true) || UnitUtility.HasAbilityAssociated(unitMaster, prm3, true) || UnitUtility.HasAbilityAssociated(unitMaster, prm4, true) || UnitUtility.HasAbilityAssociated(unitMaster, prm5, true))
					{
						matchCount++;
					}
					if (prm2 < matchCount)
					{
						return GameUtility.TechnicalNgReason.MonCntAbilityError;
					}
				}
			}
			return GameUtility.TechnicalNgReason.None;
		}
		default:
			return GameUtility.TechnicalNgReason.None;
		}
	}

	/// <summary>
	/// Calls every registered non-null callback; it runs after each currency, name, level or box
	/// change made through this class.
	/// </summary>
	private void StatusUpdate()
	{
		if (onStatusUpdated == null)
		{
			return;
		}
		foreach (int key in onStatusUpdated.Keys)
		{
			Action action = onStatusUpdated[key];
			if (action != null)
			{
				action();
			}
		}
	}

	public int MStone
	{
		get
		{
			if (User == null)
			{
				return 0;
			}
			return User.Mstone;
		}
	}

	/// <summary>
	/// Decrements without checking the count; StaDrugConsumable is the separate check for a
	/// positive count.
	/// </summary>
	public void ConsumeStaDrug()
	{
		User.StaDrug--;
	}

	public bool StaDrugConsumable()
	{
		return 0 < User.StaDrug;
	}

	/// <summary>
	/// Display value capped at STA_DRUG_NUM_MAX_IN_VIEW; the stored count can be higher.
	/// </summary>
	public int GetStaDrugInView()
	{
		return Math.Min(User.StaDrug, GameUtility.STA_DRUG_NUM_MAX_IN_VIEW);
	}

	public void ConsumeApDrug()
	{
		User.ApDrug--;
	}

	public bool ApDrugConsumable()
	{
		return 0 < User.ApDrug;
	}

	public int GetApDrugInView()
	{
		return Math.Min(User.ApDrug, GameUtility.AP_DRUG_NUM_MAX_IN_VIEW);
	}

	/// <summary>
	/// Every coin change goes through here, so listeners are notified once per change.
	/// </summary>
	public void SetCoin(long coin)
	{
		User.Coin = coin;
		StatusUpdate();
	}

	/// <summary>
	/// Add and Consume only compute the new total; no lower bound is applied, so CoinConsumable is
	/// the check for a sufficient balance.
	/// </summary>
	public void AddCoin(long coin)
	{
		SetCoin(User.Coin + coin);
	}

	public void ConsumeCoin(long coin)
	{
		SetCoin(User.Coin - coin);
	}

	public bool CoinConsumable(long coin)
	{
		return coin <= User.Coin;
	}

	public void SetScoin(long scoin)
	{
		User.Scoin = scoin;
		StatusUpdate();
	}

	public void AddScoin(long scoin)
	{
		SetScoin(User.Scoin + scoin);
	}

	public void ConsumeScoin(long scoin)
	{
		SetScoin(User.Scoin - scoin);
	}

	public bool ScoinConsumable(long scoin)
	{
		return scoin <= User.Scoin;
	}

	public void SetPoint(int point)
	{
		User.Point = point;
		StatusUpdate();
	}

	public void AddPoint(int point)
	{
		SetPoint(User.Point + point);
	}

	public void ConsumePoint(int point)
	{
		SetPoint(User.Point - point);
	}

	public bool PointConsumable(int point)
	{
		return point <= User.Point;
	}

	public void SetStone(int stone)
	{
		User.Mstone = stone;
		StatusUpdate();
	}

	public void AddStone(int stone)
	{
		SetStone(User.Mstone + stone);
	}

	public void ConsumeStone(int stone)
	{
		SetStone(User.Mstone - stone);
	}

	public bool StoneConsumable(int stone)
	{
		return stone <= User.Mstone;
	}

	public void SetVsTicket(int ticket)
	{
		User.VsTicket = ticket;
		StatusUpdate();
	}

	public void AddVsTicket(int ticket)
	{
		SetVsTicket(User.VsTicket + ticket);
	}

	public void ConsumeVsTicket(int ticket)
	{
		SetVsTicket(User.VsTicket - ticket);
	}

	public bool VsTicketConsumable(int ticket)
	{
		return ticket <= User.VsTicket;
	}

	/// <summary>
	/// Unlike the currency setters, the drug setters do not notify listeners.
	/// </summary>
	public void SetStaDrug(int staDrug)
	{
		User.StaDrug = staDrug;
	}

	public void SetApDrug(int ApDrug)
	{
		User.ApDrug = ApDrug;
	}

	public int GetMonMax()
	{
		return User.MonMax;
	}

	public void SetMonMax(int monMax)
	{
		User.MonMax = monMax;
		StatusUpdate();
	}

	/// <summary>
	/// The box can still grow while its size is below EXT_MONSTER_BOX_LIMIT.
	/// </summary>
	public bool IsMonBoxExpandable => GetMonMax() < GameUtility.EXT_MONSTER_BOX_LIMIT;

	/// <summary>
	/// Applies the server's level-up values and notifies listeners. Only when the level actually
	/// rises are the stamina maximum raised and the full moment set to now, so stamina reads as
	/// full at the new maximum.
	/// </summary>
	public void LevelUp(int lv, long exp, int maxSta, int maxCost, long nowExp, long nextExp)
	{
		bool leveledUp = lv > User.Lv;
		User.Lv = lv;
		User.Exp = exp;
		User.CostMax = maxCost;
		User.NowLvExp = nowExp;
		User.NextLvExp = nextExp;
		StatusUpdate();
		if (leveledUp)
		{
			UpdateStamina(maxSta, WWWManager.Instance.Now);
		}
	}

	public void SetName(string name)
	{
		User.Name = name;
		StatusUpdate();
	}

	/// <summary>
	/// Slate setters and AddSlateReHis do not notify listeners.
	/// </summary>
	public void SetSlate(int slate)
	{
		user.Slate = slate;
	}

	public void AddSlate(int slate)
	{
		user.Slate += slate;
	}

	/// <summary>
	/// Arrays cannot grow, so each call copies the history into an array one element longer with
	/// reId at the end; a null history starts as a single-element array.
	/// </summary>
	public void AddSlateReHis(int reId)
	{
		if (user.SlateReHis == null)
		{
			user.SlateReHis = new int[1];
			user.SlateReHis[0] = reId;
		}
		else
		{
			int[] history = new int[user.SlateReHis.Length + 1];
			for (int i = 0; i < user.SlateReHis.Length; i++)
			{
				history[i] = user.SlateReHis[i];
			}
			history[user.SlateReHis.Length] = reId;
			user.SlateReHis = history;
		}
	}

	public string Cognomen => MenuUtility.GetCognomen(user.VCogs);

	/// <summary>
	/// Returns a copy of the first three entries, so callers can change it without touching the
	/// user model; SetVCogs replaces the array rather than writing into it.
	/// </summary>
	public int[] GetVCogs()
	{
		int[] copy = new int[3];
		copy[0] = user.VCogs[0];
		copy[1] = user.VCogs[1];
		copy[2] = user.VCogs[2];
		return copy;
	}

	public void SetVCogs(int val1, int val2, int val3)
	{
		int[] vCogs = new int[3]
		{
			val1,
			val2,
			val3
		};
		user.VCogs = vCogs;
	}

	/// <summary>
	/// Same pattern as GetVCogs, with six entries.
	/// </summary>
	public int[] GetVEmbs()
	{
		int[] copy = new int[6];
		copy[0] = user.VEmbs[0];
		copy[1] = user.VEmbs[1];
		copy[2] = user.VEmbs[2];
		copy[3] = user.VEmbs[3];
		copy[4] = user.VEmbs[4];
		copy[5] = user.VEmbs[5];
		return copy;
	}

	public void SetVEmbs(int val1, int val2, int val3, int val4, int val5, int val6)
	{
		int[] vEmbs = new int[6]
		{
			val1,
			val2,
			val3,
			val4,
			val5,
			val6
		};
		user.VEmbs = vEmbs;
	}

	/// <summary>
	/// Indexes outside 0 to EXPLORE_NUM_MAX - 1 are never unlocked; otherwise the user level must
	/// reach that slot's EXPLORE_UNLOCK_RANK.
	/// </summary>
	public bool IsExploreUnlocked(int index)
	{
		if (index < 0 || GameUtility.EXPLORE_NUM_MAX <= index)
		{
			return false;
		}
		return GameUtility.EXPLORE_UNLOCK_RANK[index] <= User.Lv;
	}

	/// <summary>
	/// Half-open range: inside from BeginAt up to but not including EndAt; no range means no battle
	/// period.
	/// </summary>
	public bool IsBattlePeriod()
	{
		if (user.RewardRge == null)
		{
			return false;
		}
		long ticks = WWWManager.Instance.Now.Ticks;
		return user.RewardRge.BeginAt.Ticks <= ticks && ticks < user.RewardRge.EndAt.Ticks;
	}

	/// <summary>
	/// A missing range yields DateTime at ticks 0 rather than null.
	/// </summary>
	private static DateTime CalcBattleEndAt(RgeModel rewardRge)
	{
		if (rewardRge == null)
		{
			return new DateTime(0L);
		}
		return rewardRge.EndAt;
	}

	public DateTime BattleEndAt => CalcBattleEndAt(user.RewardRge);

	public bool IsGvmPeriod()
	{
		if (user.GvmRge == null)
		{
			return false;
		}
		long ticks = WWWManager.Instance.Now.Ticks;
		return user.GvmRge.BeginAt.Ticks <= ticks && ticks < user.GvmRge.EndAt.Ticks;
	}

	public DateTime GvmEndAt
	{
		get
		{
			if (user.GvmRge == null)
			{
				return new DateTime(0L);
			}
			return user.GvmRge.EndAt;
		}
	}

	/// <summary>
	/// A bonus applies only when the user's point gacha has one specific id. The first bonus whose
	/// parsed begin and end contain now, in a half-open range, is returned.
	/// </summary>
	public GachaBonusModel GetGpGachaBonus(DateTime now)
	{
		GpGachaModel fGacha = User.FGacha;
		if (fGacha == null)
		{
			return null;
		}
		int bonusGachaId = 12131024;
		if (fGacha.id != bonusGachaId)
		{
			return null;
		}
		long ticks = now.Ticks;
		foreach (GachaBonusModel bonuse in fGacha.bonuses)
		{
			DateTime time = GameUtility.ParseDate(bonuse.beginAt);
			DateTime time2 = GameUtility.ParseDate(bonuse.endAt);
			if (time.Ticks <= ticks && ticks < time2.Ticks)
			{
				return bonuse;
			}
		}
		return null;
	}

	public string GetGpGachaBonusBeginAt(DateTime now)
	{
		GachaBonusModel gpGachaBonus = GetGpGachaBonus(now);
		if (gpGachaBonus == null)
		{
			return string.Empty;
		}
		return gpGachaBonus.beginAt;
	}

	public string GetGpGachaBonusBeginAt()
	{
		return GetGpGachaBonusBeginAt(WWWManager.Instance.Now);
	}

	public int GetGpGachaBonusAVer(DateTime now)
	{
		GachaBonusModel gpGachaBonus = GetGpGachaBonus(now);
		if (gpGachaBonus == null)
		{
			return 0;
		}
		return gpGachaBonus.aVer;
	}

	public int GetGpGachaBonusAVer()
	{
		return GetGpGachaBonusAVer(WWWManager.Instance.Now);
	}

	public int GetGpGachaCost(DateTime now)
	{
		GachaBonusModel gpGachaBonus = GetGpGachaBonus(now);
		if (gpGachaBonus == null)
		{
			return GameUtility.COST_POINT_GACHA;
		}
		return gpGachaBonus.price;
	}

	public int GetGpGachaCost()
	{
		return GetGpGachaCost(WWWManager.Instance.Now);
	}

	public int GetGpGachaBonusId(DateTime now)
	{
		GachaBonusModel gpGachaBonus = GetGpGachaBonus(now);
		if (gpGachaBonus == null)
		{
			return 0;
		}
		return gpGachaBonus.gType;
	}

	public int GetGpGachaBonusId()
	{
		return GetGpGachaBonusId(WWWManager.Instance.Now);
	}

	/// <summary>
	/// isSingle picks the single-pull or the multi-pull rare gacha. The first bonus window
	/// containing now is returned.
	/// </summary>
	public GachaBonusModel GetRareGachaBonus(DateTime now, bool isSingle = true)
	{
		RareGachaModel rareGachaModel = isSingle ? User.RGacha : User.REGacha;
		if (rareGachaModel == null)
		{
			return null;
		}
		long ticks = now.Ticks;
		foreach (GachaBonusModel bonuse in rareGachaModel.bonuses)
		{
			DateTime time = GameUtility.ParseDate(bonuse.beginAt);
			DateTime time2 = GameUtility.ParseDate(bonuse.endAt);
			if (time.Ticks <= ticks && ticks < time2.Ticks)
			{
				return bonuse;
			}
		}
		return null;
	}

	public string GetRareGachaBonusBeginAt(DateTime now)
	{
		GachaBonusModel rareGachaBonus = GetRareGachaBonus(now);
		if (rareGachaBonus == null)
		{
			return string.Empty;
		}
		return rareGachaBonus.beginAt;
	}

	public string GetRareGachaBonusBeginAt()
	{
		return GetRareGachaBonusBeginAt(WWWManager.Instance.Now);
	}

	public int GetRareGachaBonusAVer(DateTime now)
	{
		GachaBonusModel rareGachaBonus = GetRareGachaBonus(now);
		if (rareGachaBonus == null)
		{
			return 0;
		}
		return rareGachaBonus.aVer;
	}

	public int GetRareGachaBonusAVer()
	{
		return GetRareGachaBonusAVer(WWWManager.Instance.Now);
	}

	/// <summary>
	/// A missing bonus, or a bonus priced 0, falls back to the cost of a fixed master gacha.
	/// </summary>
	public int GetRareGachaCost(DateTime now)
	{
		GachaBonusModel rareGachaBonus = GetRareGachaBonus(now);
		if (rareGachaBonus == null || rareGachaBonus.price == 0)
		{
			GachaMasterModel gacha = MasterManager.Instance.GetGacha(22131024);
			return gacha.cost;
		}
		return rareGachaBonus.price;
	}

	public int GetRareGachaCost()
	{
		return GetRareGachaCost(WWWManager.Instance.Now);
	}

	public int GetRareGachaBonusId(DateTime now, bool isSingle)
	{
		GachaBonusModel rareGachaBonus = GetRareGachaBonus(now, isSingle);
		if (rareGachaBonus == null)
		{
			return 0;
		}
		return rareGachaBonus.gType;
	}

	/// <summary>
	/// Same lookup as GetRareGachaBonus with isSingle false.
	/// </summary>
	public GachaBonusModel GetRare11GachaBonus(DateTime now)
	{
		RareGachaModel rEGacha = User.REGacha;
		if (rEGacha == null)
		{
			return null;
		}
		long ticks = now.Ticks;
		foreach (GachaBonusModel bonuse in rEGacha.bonuses)
		{
			DateTime beginAt = GameUtility.ParseDate(bonuse.beginAt);
			DateTime endAt = GameUtility.ParseDate(bonuse.endAt);
			if (beginAt.Ticks <= ticks && ticks < endAt.Ticks)
			{
				return bonuse;
			}
		}
		return null;
	}

	public int GetRare11GachaBonusAVer(DateTime now)
	{
		GachaBonusModel rare11GachaBonus = GetRare11GachaBonus(now);
		if (rare11GachaBonus == null)
		{
			return 0;
		}
		return rare11GachaBonus.aVer;
	}

	public int GetRare11GachaBonusAVer()
	{
		return GetRare11GachaBonusAVer(WWWManager.Instance.Now);
	}

	public int GetRare11GachaCost(DateTime now)
	{
		GachaBonusModel rare11GachaBonus = GetRare11GachaBonus(now);
		if (rare11GachaBonus == null || rare11GachaBonus.price == 0)
		{
			GachaMasterModel gacha = MasterManager.Instance.GetGacha(32131024);
			return gacha.cost;
		}
		return rare11GachaBonus.price;
	}

	public int GetRare11GachaCost()
	{
		return GetRare11GachaCost(WWWManager.Instance.Now);
	}

	/// <summary>
	/// Returns the first model whose period contains now according to GameUtility.IsInPeriod, or
	/// null when the array is null or none matches.
	/// </summary>
	private static T ValidateEventGacha<T>(T[] models, DateTime now) where T : EventGachaModel
	{
		if (models == null)
		{
			return default(T);
		}
		for (int i = 0; i < models.Length; i++)
		{
			T result = models[i];
			if (GameUtility.IsInPeriod(result.beginAt, result.endAt, now))
			{
				return result;
			}
		}
		return default(T);
	}

	public EventGachaModel GetEventGacha(DateTime now)
	{
		return ValidateEventGacha(User.EGacha, now);
	}

	/// <summary>
	/// Without an active event gacha, the id of a fixed master gacha is returned instead.
	/// </summary>
	public int GetEventGachaId(DateTime now)
	{
		EventGachaModel eventGacha = GetEventGacha(now);
		if (eventGacha == null)
		{
			return MasterManager.Instance.GetGacha(42000000).id;
		}
		return eventGacha.id;
	}

	public int GetEventGachaId()
	{
		return GetEventGachaId(WWWManager.Instance.Now);
	}

	public string GetEventGachaBeginAt(DateTime now)
	{
		EventGachaModel eventGacha = GetEventGacha(now);
		if (eventGacha == null)
		{
			return string.Empty;
		}
		return eventGacha.beginAt;
	}

	public string GetEventGachaBeginAt()
	{
		return GetEventGachaBeginAt(WWWManager.Instance.Now);
	}

	public int GetEventGachaAVer(DateTime now)
	{
		EventGachaModel eventGacha = GetEventGacha(now);
		if (eventGacha == null)
		{
			return 0;
		}
		return eventGacha.aVer;
	}

	public int GetEventGachaAVer()
	{
		return GetEventGachaAVer(WWWManager.Instance.Now);
	}

	public int GetEventGachaCost(DateTime now)
	{
		EventGachaModel eventGacha = GetEventGacha(now);
		if (eventGacha == null || eventGacha.price == 0)
		{
			GachaMasterModel gacha = MasterManager.Instance.GetGacha(42000000);
			return gacha.cost;
		}
		return eventGacha.price;
	}

	public int GetEventGachaCost()
	{
		return GetEventGachaCost(WWWManager.Instance.Now);
	}

	public EventGachaModel GetEvent11Gacha(DateTime now)
	{
		return ValidateEventGacha(User.EEGacha, now);
	}

	public int GetEvent11GachaId(DateTime now)
	{
		EventGachaModel event11Gacha = GetEvent11Gacha(now);
		if (event11Gacha == null)
		{
			return MasterManager.Instance.GetGacha(82000000).id;
		}
		return event11Gacha.id;
	}

	public int GetEvent11GachaId()
	{
		return GetEvent11GachaId(WWWManager.Instance.Now);
	}

	public int GetEvent11GachaCost(DateTime now)
	{
		EventGachaModel event11Gacha = GetEvent11Gacha(now);
		if (event11Gacha == null || event11Gacha.price == 0)
		{
			GachaMasterModel gacha = MasterManager.Instance.GetGacha(82000000);
			return gacha.cost;
		}
		return event11Gacha.price;
	}

	public int GetEvent11GachaCost()
	{
		return GetEvent11GachaCost(WWWManager.Instance.Now);
	}

	public ExtraGachaModel GetExtraGacha(DateTime now)
	{
		return ValidateEventGacha(User.SpGacha, now);
	}

	public int GetExtraGachaId(DateTime now)
	{
		ExtraGachaModel extraGacha = GetExtraGacha(now);
		if (extraGacha == null)
		{
			return MasterManager.Instance.GetGacha(142000000).id;
		}
		return extraGacha.id;
	}

	public int GetExtraGachaId()
	{
		return GetExtraGachaId(WWWManager.Instance.Now);
	}

	public string GetExtraGachaBeginAt(DateTime now)
	{
		ExtraGachaModel extraGacha = GetExtraGacha(now);
		if (extraGacha == null)
		{
			return string.Empty;
		}
		return extraGacha.beginAt;
	}

	public string GetExtraGachaBeginAt()
	{
		return GetExtraGachaBeginAt(WWWManager.Instance.Now);
	}

	public int GetExtraGachaAVer(DateTime now)
	{
		ExtraGachaModel extraGacha = GetExtraGacha(now);
		if (extraGacha == null)
		{
			return 0;
		}
		return extraGacha.aVer;
	}

	public int GetExtraGachaAVer()
	{
		return GetExtraGachaAVer(WWWManager.Instance.Now);
	}

	public int GetExtraGachaCost(DateTime now)
	{
		ExtraGachaModel extraGacha = GetExtraGacha(now);
		if (extraGacha == null || extraGacha.price == 0)
		{
			GachaMasterModel gacha = MasterManager.Instance.GetGacha(142000000);
			return gacha.cost;
		}
		return extraGacha.price;
	}

	public int GetExtraGachaCost()
	{
		return GetExtraGachaCost(WWWManager.Instance.Now);
	}

	/// <summary>
	/// Asset version of whatever is active on the tab now; 0 when nothing is active or the tab is
	/// unknown.
	/// </summary>
	public int GetGachaAVer(GameUtility.GachaTabType tabType, DateTime now)
	{
		switch (tabType)
		{
		case GameUtility.GachaTabType.Gp:
			return GetGpGachaBonusAVer(now);
		case GameUtility.GachaTabType.Rare:
			return GetRareGachaBonusAVer(now);
		case GameUtility.GachaTabType.Event:
			return GetEventGachaAVer(now);
		case GameUtility.GachaTabType.Extra:
			return GetExtraGachaAVer(now);
		default:
			return 0;
		}
	}

	public int GetGachaAVer(GameUtility.GachaTabType tabType)
	{
		return GetGachaAVer(tabType, WWWManager.Instance.Now);
	}

	/// <summary>
	/// Finds the gid active on the tab now, then returns the id of the first mission in the sorted
	/// list that contains it, or 0. That 0 makes GetGachaRunTimesByMissionId return 0.
	/// </summary>
	public long GetGachaMissionId(GameUtility.GachaTabType tabType, DateTime now)
	{
		int gid = GetGachaMissionGid(tabType, now);
		List<GachaMission> gachaMissions = GetGachaMissions(tabType);
		if (gachaMissions != null)
		{
			for (int i = 0; i < gachaMissions.Count; i++)
			{
				if (gachaMissions[i].ContainsGid(gid))
				{
					return gachaMissions[i].id;
				}
			}
		}
		return 0L;
	}

	/// <summary>
	/// The Gp and Rare tabs use the active bonus's gType, and the Event and Extra tabs use the
	/// active gacha id, including its fallback id.
	/// </summary>
	public int GetGachaMissionGid(GameUtility.GachaTabType tabType, DateTime now)
	{
		switch (tabType)
		{
		case GameUtility.GachaTabType.Gp:
			return GetGpGachaBonusId(now);
		case GameUtility.GachaTabType.Rare:
			return GetRareGachaBonusId(now, isSingle: true);
		case GameUtility.GachaTabType.Event:
			return GetEventGachaId(now);
		case GameUtility.GachaTabType.Extra:
			return GetExtraGachaId(now);
		default:
			return 0;
		}
	}

	public GachaBonusBaseModel GetGachaBonus(GameUtility.GachaTabType tabType, DateTime now)
	{
		switch (tabType)
		{
		case GameUtility.GachaTabType.Gp:
			return GetGpGachaBonus(now);
		case GameUtility.GachaTabType.Rare:
			return GetRareGachaBonus(now);
		case GameUtility.GachaTabType.Event:
			return GetEventGacha(now);
		case GameUtility.GachaTabType.Extra:
			return GetExtraGacha(now);
		default:
			return null;
		}
	}

	/// <summary>
	/// True if any rare, rare multi, event, event multi or extra gacha is active at now.
	/// </summary>
	public bool IsGachaEvent(DateTime now)
	{
		if (GetRareGachaBonus(now) != null)
		{
			return true;
		}
		if (GetRare11GachaBonus(now) != null)
		{
			return true;
		}
		if (GetEventGacha(now) != null)
		{
			return true;
		}
		if (GetEvent11Gacha(now) != null)
		{
			return true;
		}
		if (GetExtraGacha(now) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Latest begin time among the gachas active at now; VERY_OLD_DATE_TIME when none is.
	/// </summary>
	public DateTime GetGachaEventBeginAt(DateTime now)
	{
		DateTime result = GameUtility.VERY_OLD_DATE_TIME;
		GachaBonusModel rareGachaBonus = GetRareGachaBonus(now);
		if (rareGachaBonus != null && rareGachaBonus.BeginAt <= now && now < rareGachaBonus.EndAt && result < rareGachaBonus.BeginAt)
		{
			result = rareGachaBonus.BeginAt;
		}
		GachaBonusModel rare11GachaBonus = GetRare11GachaBonus(now);
		if (rare11GachaBonus != null && rare11GachaBonus.BeginAt <= now && now < rare11GachaBonus.EndAt && result < rare11GachaBonus.BeginAt)
		{
			result = rare11GachaBonus.BeginAt;
		}
		EventGachaModel eventGacha = GetEventGacha(now);
		if (eventGacha != null && eventGacha.BeginAt <= now && now < eventGacha.EndAt && result < eventGacha.BeginAt)
		{
			result = eventGacha.BeginAt;
		}
		EventGachaModel event11Gacha = GetEvent11Gacha(now);
		if (event11Gacha != null && event11Gacha.BeginAt <= now && now < event11Gacha.EndAt && result < event11Gacha.BeginAt)
		{
			result = event11Gacha.BeginAt;
		}
		ExtraGachaModel extraGacha = GetExtraGacha(now);
		if (extraGacha != null && extraGacha.BeginAt <= now && now < extraGacha.EndAt && result < extraGacha.BeginAt)
		{
			result = extraGacha.BeginAt;
		}
		return result;
	}

	/// <summary>
	/// Collects distinct positive asset versions; the event and extra variants below use
	/// IsValidAssetVer instead of the positive check.
	/// </summary>
	private void AddGachaAssetVersions(List<int> list, GachaBonusModel[] bonuses)
	{
		if (bonuses == null)
		{
			return;
		}
		foreach (GachaBonusModel gachaBonusModel in bonuses)
		{
			if (gachaBonusModel.aVer > 0 && !list.Contains(gachaBonusModel.aVer))
			{
				list.Add(gachaBonusModel.aVer);
			}
		}
	}

	private void AddEventGachaAssetVersions(List<int> list, EventGachaModel[] eventGachas)
	{
		if (eventGachas == null)
		{
			return;
		}
		foreach (EventGachaModel eventGachaModel in eventGachas)
		{
			if (eventGachaModel.IsValidAssetVer && !list.Contains(eventGachaModel.aVer))
			{
				list.Add(eventGachaModel.aVer);
			}
		}
	}

	private void AddExtraGachaAssetVersions(List<int> list, ExtraGachaModel[] extraGachas)
	{
		if (extraGachas == null)
		{
			return;
		}
		foreach (ExtraGachaModel extraGachaModel in extraGachas)
		{
			if (extraGachaModel.IsValidAssetVer && !list.Contains(extraGachaModel.aVer))
			{
				list.Add(extraGachaModel.aVer);
			}
		}
	}

	/// <summary>
	/// Unknown gacha ids are reported through GameUtility.FatalError, and an empty list is still
	/// returned.
	/// </summary>
	public List<int> GetGachaAssetVersions(GameUtility.GachaId gId)
	{
		List<int> versions = new List<int>();
		if (gId == GameUtility.GachaId.NormalAndroid)
		{
			GpGachaModel fGacha = User.FGacha;
			if (fGacha != null)
			{
				AddGachaAssetVersions(versions, fGacha.bonuses);
			}
		}
		else if (gId == GameUtility.GachaId.RareAndroid)
		{
			RareGachaModel rareGachaModel = User.RGacha;
			if (rareGachaModel != null)
			{
				AddGachaAssetVersions(versions, rareGachaModel.bonuses);
			}
			RareGachaModel rGacha = User.REGacha;
			if (rGacha != null)
			{
				AddGachaAssetVersions(versions, rGacha.bonuses);
			}
		}
		else if (gId == GameUtility.GachaId.SpecialAndroid)
		{
			EventGachaModel[] eGacha = User.EGacha;
			if (eGacha != null)
			{
				AddEventGachaAssetVersions(versions, eGacha);
			}
			EventGachaModel[] eEGacha = User.EEGacha;
			if (eEGacha != null)
			{
				AddEventGachaAssetVersions(versions, eEGacha);
			}
		}
		else if (gId == GameUtility.GachaId.ExtraAndroid)
		{
			ExtraGachaModel[] spGacha = User.SpGacha;
			if (spGacha != null)
			{
				AddExtraGachaAssetVersions(versions, spGacha);
			}
		}
		else
		{
			GameUtility.FatalError(TAG, "GachaId mismatch:" + gId);
		}
		return versions;
	}

	/// <summary>
	/// Never during the tutorial; otherwise while the level is at most NOVICE_BOOST_LV.
	/// </summary>
	public bool HasNoviceBonus
	{
		get
		{
			if (GameManager.Instance.IsTutorial())
			{
				return false;
			}
			return user.Lv <= GameUtility.NOVICE_BOOST_LV;
		}
	}

	/// <summary>
	/// Full refresh: apply the payload, rebuild the user model and decks, then notify listeners.
	/// Passing null keeps the current payload and only rebuilds from it.
	/// </summary>
	public void UpdateUser(LoadUserModel loadUserModel = null)
	{
		SetLoadUserModel(loadUserModel);
		SetUpUserModel();
		StatusUpdate();
	}

	public bool HasAchieved(int missionId)
	{
		return User.HasMissionFinished(missionId);
	}

	public bool HasRedeemed(int missionId)
	{
		foreach (UserReceivedMisModel userReceivedMisModel in ReceivedMission)
		{
			if (userReceivedMisModel.id == missionId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Any mission change invalidates the cached in-progress list and floor list.
	/// </summary>
	public void UpdateMission(UserMissionModel mission, bool partialUpdate = false)
	{
		User.UpdateMission(mission, partialUpdate);
		ClearMissionDatas();
	}

	/// <summary>
	/// Builds a full mission model with the current achieved list and the received list plus the
	/// new entry, then applies it as a full update.
	/// </summary>
	public void ReceiveMissionReward(UserReceivedMisModel missionId)
	{
		List<UserReceivedMisModel> received = new List<UserReceivedMisModel>(ReceivedMission);
		received.Add(missionId);
		UserMissionModel userMissionModel = new UserMissionModel();
		userMissionModel.Achieved = AchievedMission;
		userMissionModel.Received = received.ToArray();
		UpdateMission(userMissionModel);
	}

	/// <summary>
	/// Appends missions not already in the achieved list, as judged by List.Contains on the model,
	/// and applies the result as a partial update.
	/// </summary>
	public void AchieveMission(UserAchievedMisModel[] misClear)
	{
		if (misClear != null && misClear.Length != 0)
		{
			List<UserAchievedMisModel> achieved = new List<UserAchievedMisModel>(AchievedMission);
			foreach (UserAchievedMisModel item in misClear)
			{
				if (!achieved.Contains(item))
				{
					achieved.Add(item);
				}
			}
			UserMissionModel userMissionModel = new UserMissionModel();
			userMissionModel.Achieved = achieved.ToArray();
			userMissionModel.Received = ReceivedMission;
			UpdateMission(userMissionModel, partialUpdate: true);
		}
	}

	public void ClearMissionDatas()
	{
		missionInProgress = null;
		availableMissionFloors = null;
	}

	/// <summary>
	/// Built lazily and kept until ClearMissionDatas. Challenge and technical missions are skipped
	/// until those modes unlock. For group categories, the first valid mission of each event list
	/// is taken. For other types, the first valid mission in master order is taken, except Etc,
	/// which takes every valid one.
	/// </summary>
	public List<int> MissionInProgress
	{
		get
		{
			if (missionInProgress == null)
			{
				missionInProgress = new List<int>(1024);
				GameUtility.MissionType[] missionTypes = (GameUtility.MissionType[])Enum.GetValues(typeof(GameUtility.MissionType));
				foreach (GameUtility.MissionType missionType in missionTypes)
				{
					if (missionType == GameUtility.MissionType.Challenge && !IsChallengeDungeonUnlocked())
					{
						continue;
					}
					if (missionType == GameUtility.MissionType.TechnicalMission && !IsTechDungeonUnlocked())
					{
						continue;
					}
					if (MissionHelper.IsGroupCategory(missionType))
					{
						Dictionary<int, Dictionary<int, List<MissionMasterModel>>> eventMissionDictionaryByType = MasterManager.Instance.EventMissionDictionaryByType;
						if (eventMissionDictionaryByType == null)
						{
							continue;
						}
						foreach (Dictionary<int, List<MissionMasterModel>> missionsByCtrlKey in eventMissionDictionaryByType.Values)
						{
							if (missionsByCtrlKey == null)
							{
								continue;
							}
							foreach (List<MissionMasterModel> missions in missionsByCtrlKey.Values)
							{
								if (missions == null)
								{
									continue;
								}
								foreach (MissionMasterModel item in missions)
								{
									if (item != null && item.type == missionType && IsValidMission(missionType, item))
									{
										missionInProgress.Add(item.id);
										break;
									}
								}
							}
						}
					}
					else
					{
						if (!MasterManager.Instance.MissionDictionaryByType.ContainsKey(missionType))
						{
							continue;
						}
						List<MissionMasterModel> missions = MasterManager.Instance.MissionDictionaryByType[missionType];
						if (missions == null)
						{
							continue;
						}
						for (int j = 0; j < missions.Count; j++)
						{
							MissionMasterModel missionMasterModel = missions[j];
							if (IsValidMission(missionType, missionMasterModel))
							{
								missionInProgress.Add(missionMasterModel.id);
								if (missionType != GameUtility.MissionType.Etc)
								{
									break;
								}
							}
						}
					}
				}
			}
			return missionInProgress;
		}
	}

	public int MissionInProgressCount => MissionInProgress.Count;

	/// <summary>
	/// Cached floor ids reachable in normal and technical dungeons, appended without clearing; used
	/// by IsMissionDungeonAvailable.
	/// </summary>
	private List<int> AvailableMissionFloors
	{
		get
		{
			if (availableMissionFloors == null)
			{
				availableMissionFloors = new List<int>(64);
				GetShowNormalDungeons(null, availableMissionFloors, listClear: false);
				GetShowTechnicalDungeons(null, availableMissionFloors, listClear: false);
			}
			return availableMissionFloors;
		}
	}

	/// <summary>
	/// Looks only at the listed dungeon-clear, kill and condition control keys. From each key's
	/// missions still valid for the floor, it returns the one with the highest seq.
	/// </summary>
	public List<MissionMasterModel> GetLastEventMissionInProgressFromFloor(int floorId)
	{
		Dictionary<int, Dictionary<int, List<MissionMasterModel>>> eventMissionDictionaryByType = MasterManager.Instance.EventMissionDictionaryByType;
		List<MissionMasterModel> lastMissions = new List<MissionMasterModel>(16);
		if (eventMissionDictionaryByType == null || eventMissionDictionaryByType.Count == 0)
		{
			return lastMissions;
		}
		foreach (Dictionary<int, List<MissionMasterModel>> missionsByCtrlKey in eventMissionDictionaryByType.Values)
		{
			foreach (int key in missionsByCtrlKey.Keys)
			{
				GameUtility.MissionCtrlKey missionCtrlKey = (GameUtility.MissionCtrlKey)key;
				if (missionCtrlKey != GameUtility.MissionCtrlKey.EventDungeonClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventDungeonNoContinueClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventUnitKill && missionCtrlKey != GameUtility.MissionCtrlKey.EventAttrClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventNoAttrClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventTypeClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventNoTypeClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventLeaderClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventUnitClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventNoUnitClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventLesserUnitClear && missionCtrlKey != GameUtility.MissionCtrlKey.EventTurnClear && missionCtrlKey != GameUtility.MissionCtrlKey.NormalDungeonClear && missionCtrlKey != GameUtility.MissionCtrlKey.NormalDungeonTypeClear && missionCtrlKey != GameUtility.MissionCtrlKey.NormalDungeonAttrClear && missionCtrlKey != GameUtility.MissionCtrlKey.NormalDungeonUnitKill && missionCtrlKey != GameUtility.MissionCtrlKey.TechnicalDungeonClear && missionCtrlKey != GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear && missionCtrlKey != GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear && missionCtrlKey != GameUtility.MissionCtrlKey.TechnicalDungeonUnitKill)
				{
					continue;
				}
				List<MissionMasterModel> matched = new List<MissionMasterModel>();
				List<MissionMasterModel> missions = missionsByCtrlKey[key];
				for (int i = 0; i < missions.Count; i++)
				{
					MissionMasterModel missionMasterModel = missions[i];
					if (ValidateLastEventMissionInProgressFromFloor(floorId, missionMasterModel))
					{
						matched.Add(missionMasterModel);
					}
				}
				if (matched.Count > 0)
				{
					// Descending seq order, so index 0 is the furthest mission in the chain.
					matched.Sort((MissionMasterModel x, MissionMasterModel y) => y.seq - x.seq);
					lastMissions.Add(matched[0]);
				}
			}
		}
		return lastMissions;
	}

	/// <summary>
	/// Achieved missions never match. Event missions need their dungeon (prm2) to be open at the
	/// user's level, to be the dungeon of this floor, and the floor to be open. The floor id must
	/// then appear among the parameters that the control key uses.
	/// </summary>
	private bool ValidateLastEventMissionInProgressFromFloor(int floorId, MissionMasterModel m)
	{
		if (HasAchieved(m.id))
		{
			return false;
		}
		if (m.type == GameUtility.MissionType.Evt)
		{
			DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon((int)m.prm2);
			if (dungeon == null || User.Lv < dungeon.openLv)
			{
				return false;
			}
			DungeonMasterModel dungeonFromFloor = MasterManager.Instance.GetDungeonFromFloor(floorId);
			if (dungeon.id != dungeonFromFloor.id)
			{
				return false;
			}
			FloorMasterModel floor = dungeon.GetFloor(floorId);
			if (!IsFloorOpen(dungeon, floor))
			{
				return false;
			}
			// For control keys in this numeric range only parameters 2 to 5 are compared with the
			// floor id; other keys except unit kill compare 2 to 7.
			if (9041 <= (int)m.cid && (int)m.cid <= 9090)
			{
				for (int i = 2; i <= 5; i++)
				{
					int prmFloorId = (int)m.GetPrm(i);
					if (prmFloorId == floorId)
					{
						return true;
					}
				}
				return false;
			}
			if (m.cid != GameUtility.MissionCtrlKey.EventUnitKill)
			{
				for (int j = 2; j < 8; j++)
				{
					int prmFloorId = (int)m.GetPrm(j);
					if (prmFloorId == floorId)
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
		// Normal and technical missions also wait for the previous mission in their chain to be
		// achieved.
		if (m.type == GameUtility.MissionType.NormalMission || m.type == GameUtility.MissionType.TechnicalMission)
		{
			if (0 < m.seq)
			{
				MissionMasterModel prevMission = GetPrevMission(m);
				if (prevMission != null && GetMissionStatus(prevMission.id) == GameUtility.MissionStatus.InProgress)
				{
					return false;
				}
			}
			DungeonMasterModel dungeon2 = MasterManager.Instance.GetDungeon((int)m.prm2);
			if (dungeon2 == null)
			{
				return false;
			}
			DungeonMasterModel dungeonFromFloor2 = MasterManager.Instance.GetDungeonFromFloor(floorId);
			if (dungeon2.id != dungeonFromFloor2.id)
			{
				return false;
			}
			if (m.cid == GameUtility.MissionCtrlKey.NormalDungeonTypeClear || m.cid == GameUtility.MissionCtrlKey.NormalDungeonAttrClear || m.cid == GameUtility.MissionCtrlKey.TechnicalDungeonTypeClear || m.cid == GameUtility.MissionCtrlKey.TechnicalDungeonAttrClear)
			{
				for (int k = 2; k <= 5; k++)
				{
					int prmFloorId = (int)m.GetPrm(k);
					if (prmFloorId == floorId)
					{
						return true;
					}
				}
				return false;
			}
			if (m.cid == GameUtility.MissionCtrlKey.NormalDungeonClear || m.cid == GameUtility.MissionCtrlKey.TechnicalDungeonClear)
			{
				for (int l = 2; l < 8; l++)
				{
					int prmFloorId = (int)m.GetPrm(l);
					if (prmFloorId == floorId)
					{
						return true;
					}
				}
				return false;
			}
			if (m.cid == GameUtility.MissionCtrlKey.NormalDungeonUnitKill || m.cid == GameUtility.MissionCtrlKey.TechnicalDungeonUnitKill)
			{
				return m.prm3 == floorId;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Walks master floors in order. Reaching the target floor means it is open. Meeting a
	/// non-sequential floor first also counts as open. A sequential floor that is not cleared, or a
	/// dungeon without history, closes everything after it.
	/// </summary>
	private bool IsFloorOpen(DungeonMasterModel dungeon, FloorMasterModel floor)
	{
		if (dungeon == null || floor == null)
		{
			return false;
		}
		UserDungeonModel userDungeonModel = null;
		FloorMasterModel[] floors = dungeon.GetFloors(useCopy: true);
		foreach (FloorMasterModel floorMasterModel in floors)
		{
			if (floorMasterModel.id == floor.id)
			{
				return true;
			}
			if (!floorMasterModel.IsSequential)
			{
				return true;
			}
			if (userDungeonModel == null)
			{
				userDungeonModel = GetDungeon(dungeon.id);
				if (userDungeonModel == null)
				{
					break;
				}
			}
			UserFloorModel floor2 = userDungeonModel.GetFloor(floorMasterModel.id);
			if (floor2 == null || !floor2.Cleared)
			{
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// Lists unachieved missions tied to this dungeon. Event missions need the open level and, for
	/// floor missions, an open floor. Normal and technical missions need their chain predecessor
	/// achieved and their dungeon or floor available.
	/// </summary>
	public List<MissionMasterModel> GetEventMissionInProgressOfDungeon(int dungeonId)
	{
		List<MissionMasterModel> missionList = MasterManager.Instance.MissionList;
		List<MissionMasterModel> missions = new List<MissionMasterModel>();
		for (int i = 0; i < missionList.Count; i++)
		{
			MissionMasterModel missionMasterModel = missionList[i];
			if (HasAchieved(missionMasterModel.id))
			{
				continue;
			}
			if (missionMasterModel.type == GameUtility.MissionType.Evt)
			{
				DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon((int)missionMasterModel.prm2);
				if (dungeon != null && User.Lv >= dungeon.openLv && dungeon.id == dungeonId)
				{
					if (MissionHelper.IsDungeonFloorMission(missionMasterModel))
					{
						int dungeonFloorId = MissionHelper.GetDungeonFloorId(missionMasterModel);
						FloorMasterModel floor = dungeon.GetFloor(dungeonFloorId);
						if (IsFloorOpen(dungeon, floor))
						{
							missions.Add(missionMasterModel);
						}
					}
					else
					{
						missions.Add(missionMasterModel);
					}
				}
			}
			else if (missionMasterModel.type == GameUtility.MissionType.NormalMission || missionMasterModel.type == GameUtility.MissionType.TechnicalMission)
			{
				DungeonMasterModel dungeon2 = MasterManager.Instance.GetDungeon((int)missionMasterModel.prm2);
				if (dungeon2 != null && dungeon2.id == dungeonId)
				{
					if (0 < missionMasterModel.seq)
					{
						MissionMasterModel prevMission = GetPrevMission(missionMasterModel);
						if (prevMission != null && GetMissionStatus(prevMission.id) == GameUtility.MissionStatus.InProgress)
						{
							continue;
						}
					}
					if (!IsMissionDungeonAvailable(missionMasterModel))
					{
						continue;
					}
					missions.Add(missionMasterModel);
				}
			}
		}
		return missions;
	}

	/// <summary>
	/// Co-op event missions match on prm2 alone, without floor or level checks.
	/// </summary>
	public List<MissionMasterModel> GetCoopMissionInProgressOfDungeon(int dungeonId)
	{
		List<MissionMasterModel> missions = new List<MissionMasterModel>();
		List<MissionMasterModel> missionList = MasterManager.Instance.MissionList;
		for (int i = 0; i < missionList.Count; i++)
		{
			MissionMasterModel missionMasterModel = missionList[i];
			if (missionMasterModel.type == GameUtility.MissionType.CoopEvt && !HasAchieved(missionMasterModel.id) && (int)missionMasterModel.prm2 == dungeonId)
			{
				missions.Add(missionMasterModel);
			}
		}
		return missions;
	}

	/// <summary>
	/// A missing mission model or list gives a new empty array.
	/// </summary>
	public UserAchievedMisModel[] AchievedMission
	{
		get
		{
			if (User.Mission == null)
			{
				return new UserAchievedMisModel[0];
			}
			if (User.Mission.Achieved == null)
			{
				return new UserAchievedMisModel[0];
			}
			return User.Mission.Achieved;
		}
	}

	public int AchievedMissionCount => AchievedMission.Length;

	public List<UserAchievedMisModel> AchievedMissionWithoutReceived
	{
		get
		{
			if (User.Mission == null || User.Mission.Achieved == null)
			{
				emptyAchievedMissionList.Clear();
				return emptyAchievedMissionList;
			}
			return User.Mission.AchievedWithoutReceived;
		}
	}

	public int AchievedMissionWithoutReceivedCount => User.UnreceivedMissionCount;

	public UserReceivedMisModel[] ReceivedMission
	{
		get
		{
			if (User.Mission == null || User.Mission.Received == null)
			{
				return emptyReceivedMissionArray;
			}
			return User.Mission.Received;
		}
	}

	public int ReceivedMissionCount => ReceivedMission.Length;

	/// <summary>
	/// Received takes precedence over Achieved, and anything else is InProgress.
	/// </summary>
	public GameUtility.MissionStatus GetMissionStatus(int missionId)
	{
		if (HasRedeemed(missionId))
		{
			return GameUtility.MissionStatus.Received;
		}
		if (HasAchieved(missionId))
		{
			return GameUtility.MissionStatus.Achieved;
		}
		return GameUtility.MissionStatus.InProgress;
	}

	/// <summary>
	/// Shared by the in-progress list: achieved missions never qualify, normal and technical
	/// missions need their floor reachable and the previous mission done, and event missions need
	/// their dungeon open at the user's level and, for floor missions, the floor open.
	/// </summary>
	private bool IsValidMission(GameUtility.MissionType type, MissionMasterModel mission)
	{
		if (mission == null || HasAchieved(mission.id))
		{
			return false;
		}
		if (type == GameUtility.MissionType.NormalMission || type == GameUtility.MissionType.TechnicalMission)
		{
			if (!IsMissionDungeonAvailable(mission))
			{
				return false;
			}
			if (0 < mission.seq)
			{
				MissionMasterModel prevMission = GetPrevMission(mission);
				if (prevMission != null && GetMissionStatus(prevMission.id) == GameUtility.MissionStatus.InProgress)
				{
					return false;
				}
			}
		}
		else if (type == GameUtility.MissionType.Evt)
		{
			DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon((int)mission.prm2);
			if (dungeon == null)
			{
				return false;
			}
			if (dungeon.openLv > User.Lv)
			{
				return false;
			}
			if (MissionHelper.IsDungeonFloorMission(mission))
			{
				int dungeonFloorId = MissionHelper.GetDungeonFloorId(mission);
				FloorMasterModel floor = dungeon.GetFloor(dungeonFloorId);
				if (!IsFloorOpen(dungeon, floor))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// The predecessor has the same type, control key and group and a seq exactly one lower; seq 0
	/// has none.
	/// </summary>
	private MissionMasterModel GetPrevMission(MissionMasterModel mission)
	{
		if (mission.seq == 0)
		{
			return null;
		}
		return MasterManager.Instance.FindMission((MissionMasterModel m) => mission.type == m.type && mission.cid == m.cid && mission.groupId == m.groupId && mission.seq == m.seq + 1);
	}

	/// <summary>
	/// Multi-clear missions are always available. Unit-kill missions without a floor (prm3 of 0)
	/// check their dungeon through the nid chain. All others need prm3 among the reachable floor
	/// ids.
	/// </summary>
	private bool IsMissionDungeonAvailable(MissionMasterModel mission)
	{
		if (mission.cid == GameUtility.MissionCtrlKey.NormalDungeonMultiClear || mission.cid == GameUtility.MissionCtrlKey.TechnicalDungeonMultiClear)
		{
			return true;
		}
		if (mission.cid == GameUtility.MissionCtrlKey.NormalDungeonUnitKill || mission.cid == GameUtility.MissionCtrlKey.TechnicalDungeonUnitKill)
		{
			if (mission.prm3 == 0L)
			{
				int dungeonId = (int)mission.prm2;
				if (GameUtility.IsNormalDungeon(dungeonId))
				{
					return IsNormalDungeonAvailable(dungeonId);
				}
				return IsTechDungeonAvailable(dungeonId);
			}
		}
		return AvailableMissionFloors.Contains((int)mission.prm3);
	}

	public bool IsLoginBonusReceivable()
	{
		return IsLoginBonusReceivable(LoginBonusType.Event) || IsLoginBonusReceivable(LoginBonusType.StartDash) || IsLoginBonusReceivable(LoginBonusType.Normal);
	}

	public LoginBonusUserModel.UserData GetLoginBonusUserData(LoginBonusType loginBonusType)
	{
		if (user == null || user.LoginBonus == null || user.LoginBonus.user == null)
		{
			return null;
		}
		return user.LoginBonus.user.GetUserData(loginBonusType);
	}

	private LoginBonusMasterModel.Bonuses GetLoginBonuses(LoginBonusType loginBonusType)
	{
		if (user == null || user.LoginBonus == null || user.LoginBonus.master == null)
		{
			return null;
		}
		return user.LoginBonus.master.GetBonuses(loginBonusType);
	}

	/// <summary>
	/// Not receivable without user data. Start-dash and event bonuses stop once every step is
	/// completed; otherwise it is receivable while not yet received today.
	/// </summary>
	public bool IsLoginBonusReceivable(LoginBonusType loginBonusType)
	{
		LoginBonusUserModel.UserData loginBonusUserData = GetLoginBonusUserData(loginBonusType);
		if (loginBonusUserData == null)
		{
			return false;
		}
		if (loginBonusType == LoginBonusType.StartDash || loginBonusType == LoginBonusType.Event)
		{
			LoginBonusMasterModel.Bonuses loginBonuses = GetLoginBonuses(loginBonusType);
			if (loginBonuses.HasAllCompleted(loginBonusUserData.ReceivedCompNo))
			{
				return false;
			}
		}
		return !loginBonusUserData.HasReceivedToday;
	}

	/// <summary>
	/// Marks today's bonus received locally, only when both the user and master login bonus data
	/// are present.
	/// </summary>
	public void RecieveLoginBonusToday(LoginBonusType loginBonusType)
	{
		if (user != null && user.LoginBonus != null && user.LoginBonus.user != null && user.LoginBonus.master != null)
		{
			LoginBonusUserModel.UserData userData = user.LoginBonus.user.GetUserData(loginBonusType);
			if (userData != null)
			{
				LoginBonusMasterModel.Bonuses bonuses = user.LoginBonus.master.GetBonuses(loginBonusType);
				userData.ReceiveToday(bonuses);
			}
		}
	}

	public bool IsEventLoginBonusCompleted()
	{
		LoginBonusUserModel.UserData loginBonusUserData = GetLoginBonusUserData(LoginBonusType.Event);
		if (loginBonusUserData == null)
		{
			return false;
		}
		LoginBonusMasterModel.Bonuses loginBonuses = GetLoginBonuses(LoginBonusType.Event);
		return loginBonuses.HasAllCompleted(loginBonusUserData.ReceivedCompNo);
	}

	/// <summary>
	/// Returns the recorded clear count for the floor's limitation. Daily limits reset at 04:00:
	/// before 04:00 the boundary is yesterday's 04:00, so a clear at 23:00 still counts at 02:00
	/// but not after 04:00.
	/// </summary>
	public int GetFloorClearTimes(int floorId)
	{
		if (loadUserModel.lHis != null)
		{
			FloorLimitation floorLimitation = MasterManager.Instance.GetFloorLimitation(floorId);
			if (floorLimitation != null)
			{
				long id = floorLimitation.id;
				bool flag = floorLimitation.LimitationType == Defs.FloorLimitationType.Daily;
				foreach (UserFloorLimitation item in loadUserModel.lHis)
				{
					if (item.limitation_id == id)
					{
						if (flag)
						{
							DateTime now = WWWManager.Instance.Now;
							DateTime dateTime = new DateTime(now.Year, now.Month, now.Day, 4, 0, 0);
							if (now.Hour < 4)
							{
								dateTime = dateTime.Subtract(TimeSpan.FromDays(1.0));
							}
							if (item.ClearedAt < dateTime)
							{
								return 0;
							}
						}
						return item.times;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Replaces the record with the same limitation_id, or appends a new one, so each limitation
	/// keeps a single record.
	/// </summary>
	public void UpdateFloorClearTimes(UserFloorLimitation userFloorLimitation)
	{
		if (userFloorLimitation == null)
		{
			return;
		}
		long limitation_id = userFloorLimitation.limitation_id;
		if (loadUserModel.lHis == null)
		{
			loadUserModel.lHis = new List<UserFloorLimitation>();
		}
		if (loadUserModel.lHis != null)
		{
			foreach (UserFloorLimitation item in loadUserModel.lHis)
			{
				if (item.limitation_id == limitation_id)
				{
					loadUserModel.lHis[loadUserModel.lHis.IndexOf(item)] = userFloorLimitation;
					return;
				}
			}
			loadUserModel.lHis.Add(userFloorLimitation);
		}
	}

	/// <summary>
	/// Marks ability and album caches stale and flags the badge set for rebuild. On the menu scene
	/// it also switches ability and badge filters off, unless checkAbilityDecrement is false.
	/// </summary>
	public void UpdateFilter(bool checkAbilityDecrement = true)
	{
		MasterManager.Instance.NeedRefreshAbiBringer();
		MasterManager.Instance.ClearAlbumAbilityHolder();
		requestOwnedBadgeUpdate = true;
		if (checkAbilityDecrement && SceneManager.Instance.Scene == SceneName.Menu)
		{
			MenuManager.Instance.ForceOffAbility();
			MenuManager.Instance.ForceOffBadge();
		}
	}

	public bool HasOwnedBadgeInMonsBox(int badgeId)
	{
		return OwnedBadges.Contains(badgeId);
	}

	/// <summary>
	/// Rebuilds the set as the union of badge ids across all owned units; with no unit list it
	/// stays empty.
	/// </summary>
	private void UpdateOwnedBadge()
	{
		ownedBadges.Clear();
		List<UnitModel> units = Instance.User.Units;
		if (units == null)
		{
			return;
		}
		for (int i = 0; i < units.Count; i++)
		{
			UnitModel unitModel = units[i];
			for (int j = 0; j < unitModel.Badges.Count; j++)
			{
				ownedBadges.Add(unitModel.Badges[j].id);
			}
		}
	}
}
