/*
 * Holds the menu scene's shared state and helpers. Screens hand selections and server results to
 * each other through plain properties, such as the composition, evolution, awaken and gacha data.
 * Many other properties write through to SaveManager when set. Cognomen and emblem ownership is
 * kept in maps whose bool value is a "new" flag. Badge checks compare saved timestamps or levels
 * against current data from UserManager, TradeManager and MasterManager. OnInitialize resets
 * per-visit state on every call. It loads persisted values only on the first call, and does a
 * partial reset on later calls that arrive from the Title scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class MenuManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	private const string TAG = "MenuManager";

	/// <summary>
	/// Capacity is preset to 4096 so the int-keyed map does not have to grow while it fills. The
	/// awakened variant below is kept in a separate map with the same setup.
	/// </summary>
	private Dictionary<int, int> skillCountDictionary = new Dictionary<int, int>(4096, UnityUtility.IntComparer);

	private Dictionary<int, int> skillCountDictionaryAwaken = new Dictionary<int, int>(4096, UnityUtility.IntComparer);

	private HashSet<int> confirmedMissions = new HashSet<int>();

	/// <summary>
	/// OnInitialize resets this to DateTime.MinValue on every call, so any timestamp compared
	/// against it counts as newer.
	/// </summary>
	private System.DateTime unconfirmedMissionUpdateAt = System.DateTime.MinValue;

	private List<int> unconfirmedMission = new List<int>(1024);

	private FavoriteUnitModel favoriteUnitModel;

	private NewUnitModel newUnitModel;

	private int gachaSkipFlags;

	private Defs.PtAssistType ptAssist;

	private bool dailyPackageReceivedFlag;

	/// <summary>
	/// Slot 1 holds the tab result and slot 0 the button result, following sideIndex in
	/// HasNewReleaseDungeonAfterUserLvUp.
	/// </summary>
	private bool[] hasNewReleaseDungeonAfterUserLvUp = new bool[2];

	/// <summary>
	/// Memo flags for the array above. Once a slot is true, the cached answer is returned until
	/// OnInitialize clears both slots.
	/// </summary>
	private bool[] hasNewReleaseDungeonAfterUserLvUpChecked = new bool[2];

	private MarketItemModel[] marketListCache;

	private UITabController menuTab;

	/// <summary>
	/// Stays zero until GetMenuViewSize first reads the camera resolution.
	/// </summary>
	private Vector2 viewSize = Vector2.zero;

	private int bgmId;

	private bool isGvmDeckEdit;

	private List<DailyPackageHistoriesModel> dailyPackageHistories = new List<DailyPackageHistoriesModel>();

	private IList<UnitModel> compositionSelectedMaterials;

	private IList<JewelModel> compositionSelectedJewels;

	private GameUtility.GachaId _gachaSelectedId;

	private GameUtility.NurtureType _selectedNurtureType;

	private CompositeRequestParams compositeRequest;

	private UnitModel compositePrevUnitModel;

	private CompositeResultModel compositeResult;

	private EvolutionRequestParams evolutionRequest;

	private EvolutionResultModel evolutionResult;

	private UnitModel evolutionBaseUnit;

	private AwakenRequestParam awakenRequest;

	private AwakenResultModel awakenResult;

	private UnitModel awakenBaseUnit;

	private GachaRunResultModel gachaResult;

	private GvmMemberModel selectedGvmMember;

	private bool isShopScrollToBottom;

	private Dictionary<int, List<CollaboPeriodMasterModel>> collaboPeriodsOfToday = new Dictionary<int, List<CollaboPeriodMasterModel>>();

	/// <summary>
	/// These selection indices and ids start at -1, which is below any valid array index.
	/// </summary>
	private int _selectedDeckIndex = -1;

	private int _compositionSelectedUserUnitId = -1;

	private int _evolutionSelectedUserUnitId = -1;

	private int _selectedExploreIndex = -1;

	private int selectedDeckSlot = -1;

	/// <summary>
	/// None means no guerrilla attribute is active, which is what IsGuerrilla tests. OnInitialize
	/// resets it to None.
	/// </summary>
	private GameUtility.Attr guerrillaAttr = GameUtility.Attr.None;

	private int guerrilaUpdateTimer;

	private int howToVersion;

	private bool isAwaken;

	private bool deckViewSimple;

	private DateTime loginBonusStaminaTime = DateTime.MinValue;

	private DungeonFilterModel dungeonFilter = DungeonFilterModel.Zero;

	/// <summary>
	/// Holds one entry per SortUtility.SortPlace value, cast to indices 0 to 3. LoadSortType
	/// rebuilds all four.
	/// </summary>
	private SortModel[] sortModels = new SortModel[4];

	private DateTime newsViewedAt = new DateTime(0L);

	private int newsMessageHash;

	private int loginDays;

	private int lastInvitaionCheckDay;

	private int lastReceivableSlateReward;

	private bool slateRewardCheckLater;

	private bool needDungeonRefresh;

	private Dictionary<int, MailModel> mails = new Dictionary<int, MailModel>(UnityUtility.IntComparer);

	private List<int> readMails;

	private bool mailUpdated;

	/// <summary>
	/// Null until assigned. The Achievement getter substitutes an empty array in that case.
	/// </summary>
	private long[] acvs;

	private int exploreIndex = 0;

	private ExploreStateModel[] explore;

	private bool isBpFeverLast;

	private Dictionary<int, bool> cognomen = new Dictionary<int, bool>(UnityUtility.IntComparer);

	private Dictionary<int, bool> emblem = new Dictionary<int, bool>(UnityUtility.IntComparer);

	private bool checkMissionLater;

	private int lastMissionCount;

	/// <summary>
	/// VERY_OLD_DATE_TIME works as a floor, so the first comparison against any real server time
	/// treats that time as newer.
	/// </summary>
	private DateTime lastRTDataCheckedAt = GameUtility.VERY_OLD_DATE_TIME;

	/// <summary>
	/// Guards the one-time loading block in OnInitialize.
	/// </summary>
	private bool initialized = false;

	private int vsTicketBet = 1;

	private DateTime lastGachaEventAt = GameUtility.VERY_OLD_DATE_TIME;

	/// <summary>
	/// Holds one slot per LastTradeEventType index, 0 to 3. SetLastTradeEventAt and HasTradeEvent
	/// both reject indices outside that range.
	/// </summary>
	private DateTime[] lastTradeEventAt = new DateTime[4] { GameUtility.VERY_OLD_DATE_TIME, GameUtility.VERY_OLD_DATE_TIME, GameUtility.VERY_OLD_DATE_TIME, GameUtility.VERY_OLD_DATE_TIME };

	/// <summary>
	/// Both recorded levels start at 1, so before anything is saved every dungeon with an openLv
	/// above 1 can count as newly released.
	/// </summary>
	private int userLvWhenCheckReleaseDungeonForTab = 1;

	private int userLvWhenCheckReleaseDungeonForButton = 1;

	/// <summary>
	/// Holds one slot per LastPackageUpdateType. The accessors below do not range-check the index.
	/// </summary>
	private DateTime[] lastPackageUpdateAt = new DateTime[2] { GameUtility.VERY_OLD_DATE_TIME, GameUtility.VERY_OLD_DATE_TIME };

	private WWWCacheRecord<BattleRewardResultModel> cacheRequestBattleGetReward = new WWWCacheRecord<BattleRewardResultModel>();

	private WWWCacheRecord<ClassRewardResultModel> cacheRequestClassGetReward = new WWWCacheRecord<ClassRewardResultModel>();

	private WWWCacheRecord<BattleRewardResultModel> cacheRequestGuildGetReward = new WWWCacheRecord<BattleRewardResultModel>();

	private System.DateTime lastAchievementRequestTime = GameUtility.VERY_OLD_DATE_TIME;

	private WWWCacheRecord<UserAchievementModel> wwwRequestCacheUserAchievement = new WWWCacheRecord<UserAchievementModel>();

	private System.Action<WWWOperation> whenSuccess;

	private System.Action successCallback;

	private System.Action<WWW_ERROR_CODE> failedCallBack;

	private WWWCacheRecord<UserRTDataModel, string> wwwRequestCacheUserRTData = new WWWCacheRecord<UserRTDataModel, string>();

	private WWWCacheRecord<GachaGetRecommendUnitResultModel, GameUtility.GachaId> cacheRequestGachaGetRecommendUnit = new WWWCacheRecord<GachaGetRecommendUnitResultModel, GameUtility.GachaId>();

	private DateTime nextCheckUpdateTime = new DateTime(0L);

	private bool updateCogs;

	private bool updateEmbs;

	private Queue<PremiumGachaModel> premiumGachas = new Queue<PremiumGachaModel>();

	private int premiumGachaFlag;

	private List<int> packageGachas = new List<int>();

	private List<int> loginBonusGachas = new List<int>();

	private List<int> gachaMissionGachas = new List<int>();

	private DateTime nextCheckGvmNotificationTime = new DateTime(0L);

	private Dictionary<int, MpRtUserStampStructModel> showingStamps = new Dictionary<int, MpRtUserStampStructModel>();

	private System.Action<bool> attempt_rtdata;

	private System.Action<bool> attempt_mpSetup;

	private System.Action<bool> attempt_mpstat;

	private System.Action<bool> attempt_roomstat;

	private System.Action<bool> attempt_mpmap;

	private System.Action<bool> current_attempt;

	private WWWCacheRecord<MpRoomStatusModel> cacheRequestMpRoomStatus = new WWWCacheRecord<MpRoomStatusModel>();

	private System.Action<WWW_ERROR_CODE, bool> commonErrorCallback;

	private byte retryCountOnEventChanged;

	private bool isDoKickedAction;

	private GvmLogModel gvmLogModel;

	private bool isMpInitialized;

	private bool isCoopMenu;

	private int mapEnterSemaphore;

	private JumpState jumpState;

	private WWW_ERROR_CODE jumpStateError;

	private bool matchingPreparing;

	private bool matchingEntered;

	private List<MpRtMemberModel> latestMembers;

	private CoopFieldMapController fieldMap;

	private List<MpRtMapPointModel> savedMapPoints;

	private int lastRewardCp;

	private int lastEventId;

	private Dictionary<int, MpUserStampModel> lastStamps;

	private Dictionary<int, MpRtMapPointModel> mapPoints;

	private List<MpRtMapPointModel> sortedMapPoints;

	private const int TutorialUnitUid = 9999;

	private bool tutorialGachaDecided;

	private static MenuManager instance;

	/// <summary>
	/// Resolves the instance lazily through GetManager and caches it in the static field. OnDestroy
	/// clears the cache, so the next access looks the manager up again.
	/// </summary>
	public static MenuManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GetManager<MenuManager>(false);
			}
			return instance;
		}
	}

	/// <summary>
	/// Unity raises this both when the app pauses and when it resumes. The promo check flag is set
	/// in either case, because pauseStatus is not read.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		GameManager.Instance.ActivatePromoCheckFlag();
	}

	protected override void OnDestroy()
	{
		instance = null;
	}

	public bool IsGvmDeckEdit
	{
		get
		{
			return isGvmDeckEdit;
		}
		set
		{
			isGvmDeckEdit = value;
		}
	}

	public int selectedDeckIndex
	{
		get
		{
			return _selectedDeckIndex;
		}
		set
		{
			_selectedDeckIndex = value;
		}
	}

	public int compositionSelectedUserUnitId
	{
		get
		{
			return _compositionSelectedUserUnitId;
		}
		set
		{
			_compositionSelectedUserUnitId = value;
		}
	}

	public IList<UnitModel> CompositionSelectedMaterials
	{
		get
		{
			return compositionSelectedMaterials;
		}
		set
		{
			compositionSelectedMaterials = value;
		}
	}

	public IList<JewelModel> CompositionSelectedJewels
	{
		get
		{
			return compositionSelectedJewels;
		}
		set
		{
			compositionSelectedJewels = value;
		}
	}

	public int evolutionSelectedUserUnitId
	{
		get
		{
			return _evolutionSelectedUserUnitId;
		}
		set
		{
			_evolutionSelectedUserUnitId = value;
		}
	}

	/// <summary>
	/// Writes through SaveExploreIndex on every assignment, even an unchanged one. The value is
	/// stored in _selectedExploreIndex, not in exploreIndex.
	/// </summary>
	public int selectedExpoloreIndex
	{
		get
		{
			return _selectedExploreIndex;
		}
		set
		{
			_selectedExploreIndex = value;
			SaveManager.Instance.SaveExploreIndex(value);
		}
	}

	public int SelectedDeckSlot
	{
		get
		{
			return selectedDeckSlot;
		}
		set
		{
			selectedDeckSlot = value;
		}
	}

	public GameUtility.GachaId gachaSelectedId
	{
		get
		{
			return _gachaSelectedId;
		}
		set
		{
			_gachaSelectedId = value;
		}
	}

	public GameUtility.NurtureType selectedNurtureType
	{
		get
		{
			return _selectedNurtureType;
		}
		set
		{
			_selectedNurtureType = value;
		}
	}

	public CompositeRequestParams CompositeRequest
	{
		get
		{
			return compositeRequest;
		}
		set
		{
			compositeRequest = value;
		}
	}

	/// <summary>
	/// Stores the result of UnitModel.Clone rather than the reference passed in, unlike the other
	/// result properties here.
	/// </summary>
	public UnitModel CompositePrevUnitModel
	{
		get
		{
			return compositePrevUnitModel;
		}
		set
		{
			compositePrevUnitModel = UnitModel.Clone(value);
		}
	}

	public CompositeResultModel CompositeResult
	{
		get
		{
			return compositeResult;
		}
		set
		{
			compositeResult = value;
		}
	}

	public EvolutionRequestParams EvolutionRequest
	{
		get
		{
			return evolutionRequest;
		}
		set
		{
			evolutionRequest = value;
		}
	}

	public EvolutionResultModel EvolutionResult
	{
		get
		{
			return evolutionResult;
		}
		set
		{
			evolutionResult = value;
		}
	}

	public UnitModel EvolutionBaseUnit
	{
		get
		{
			return evolutionBaseUnit;
		}
		set
		{
			evolutionBaseUnit = value;
		}
	}

	public AwakenRequestParam AwakenRequest
	{
		get
		{
			return awakenRequest;
		}
		set
		{
			awakenRequest = value;
		}
	}

	public AwakenResultModel AwakenResult
	{
		get
		{
			return awakenResult;
		}
		set
		{
			awakenResult = value;
		}
	}

	public UnitModel AwakenBaseUnit
	{
		get
		{
			return awakenBaseUnit;
		}
		set
		{
			awakenBaseUnit = value;
		}
	}

	public GachaRunResultModel GachaResult
	{
		get
		{
			return gachaResult;
		}
		set
		{
			gachaResult = value;
		}
	}

	public GvmMemberModel SelectedGvmMember
	{
		get
		{
			return selectedGvmMember;
		}
		set
		{
			selectedGvmMember = value;
		}
	}

	public bool IsShopScrollToBottom
	{
		get
		{
			return isShopScrollToBottom;
		}
		set
		{
			isShopScrollToBottom = value;
		}
	}

	public GameUtility.Attr GuerrillaAttr => guerrillaAttr;

	public bool IsGuerrilla => GuerrillaAttr != GameUtility.Attr.None;

	public int HowToVersion
	{
		get
		{
			return howToVersion;
		}
		set
		{
			// Like most persisted properties here, this saves only when the value actually
			// changes, so assigning the same value repeatedly costs no SaveManager call.
			if (howToVersion != value)
			{
				howToVersion = value;
				SaveManager.Instance.SaveHowToVersion(howToVersion);
			}
		}
	}

	public bool IsAwaken
	{
		get
		{
			return isAwaken;
		}
		set
		{
			isAwaken = value;
		}
	}

	public bool DeckViewSimple
	{
		get
		{
			return deckViewSimple;
		}
		set
		{
			if (deckViewSimple != value)
			{
				deckViewSimple = value;
				SaveManager.Instance.SaveDeckView(deckViewSimple);
			}
		}
	}

	public DungeonFilterModel DungeonFilter
	{
		get
		{
			return dungeonFilter;
		}
		set
		{
			// Only Flag is compared and copied into the existing dungeonFilter. Other members of
			// the assigned value are ignored.
			if (dungeonFilter.Flag != value.Flag)
			{
				dungeonFilter.Flag = value.Flag;
				SaveDungeonFilter();
			}
		}
	}

	public Defs.PtAssistType PtAssist
	{
		get
		{
			return ptAssist;
		}
		set
		{
			if (ptAssist != value)
			{
				ptAssist = value;
				SavePtAssist();
			}
		}
	}

	public MarketItemModel[] MarketListCache => marketListCache;

	public List<DailyPackageHistoriesModel> DailyPackageHistories => dailyPackageHistories;

	/// <summary>
	/// Runs a loop over the sort dialogs. A non-negative selection opens the custom sort dialog at
	/// that depth, and closing that dialog reopens this one. For example, choosing 2 opens the
	/// depth-2 dialog, closing it returns here, and a later negative choice ends the loop and
	/// invokes whenEnd once.
	/// </summary>
	private void ShowSortSelectDialog(SortUtility.SortPlace place, System.Action whenEnd)
	{
		DialogManager.Instance.ShowSortSelectDialog(place, delegate(int selectedIndex)
		{
			if (selectedIndex >= 0)
			{
				ShowCustomSortDialog(selectedIndex, place, delegate
				{
					ShowSortSelectDialog(place, whenEnd);
				});
			}
			else
			{
				whenEnd?.Invoke();
			}
		}, true);
	}

	private void ShowCustomSortDialog(int depth, SortUtility.SortPlace place, System.Action whenEnd)
	{
		// The index chosen in the custom dialog is ignored. Closing it always continues with
		// whenEnd.
		DialogManager.Instance.ShowSortDialog(depth, place, delegate(int selectedIndex)
		{
			whenEnd?.Invoke();
		}, true);
	}

	private void ShowFilterDialog(SortUtility.SortPlace place, System.Action whenEnd, List<GvmMemberModel> gvmMemberList = null)
	{
		DialogManager.Instance.ShowFilterDialog(place, delegate
		{
			whenEnd?.Invoke();
		}, true, gvmMemberList);
	}

	private void ShowPriorityDialog(SortUtility.SortPlace place, System.Action whenEnd)
	{
		DialogManager.Instance.ShowPriorityDialog(place, whenEnd);
	}

	public void ShowSortDialog(SortUtility.SortPlace place, System.Action whenEnd, List<GvmMemberModel> gvmMemberList = null)
	{
		// Opens the root menu at depth -1. Choice 1 hands whenEnd to the sort-select loop and
		// choice 2 hands it to the filter dialog, so neither returns to this menu. Choice 4 opens
		// the priority dialog and then reopens this root menu with the same arguments. Zero or a
		// negative choice invokes whenEnd.
		DialogManager.Instance.ShowSortDialog(-1, place, delegate(int rootIndex)
		{
			if (rootIndex > 0)
			{
				if (rootIndex == 1)
				{
					ShowSortSelectDialog(place, whenEnd);
				}
				else if (rootIndex == 2)
				{
					ShowFilterDialog(place, whenEnd, gvmMemberList);
				}
				else if (rootIndex == 4)
				{
					ShowPriorityDialog(place, delegate
					{
						ShowSortDialog(place, whenEnd, gvmMemberList);
					});
				}
			}
			else
			{
				whenEnd?.Invoke();
			}
		}, true);
	}

	public SortModel GetSort(SortUtility.SortPlace place)
	{
		// Casts place to an index into the four-entry sortModels array.
		return sortModels[(int)place];
	}

	public void LoadSortType()
	{
		// Replaces the whole array, so SortModel instances held elsewhere are no longer the ones
		// returned by GetSort.
		sortModels = new SortModel[4];
		for (int i = 0; i < sortModels.Length; i++)
		{
			sortModels[i] = new SortModel((SortUtility.SortPlace)i);
			sortModels[i].LoadSortType();
		}
	}

	public DateTime NewsViewedAt
	{
		get
		{
			return newsViewedAt;
		}
		set
		{
			newsViewedAt = value;
			SaveManager.Instance.SaveNewsViewedAt(newsViewedAt.Ticks);
		}
	}

	public int NewsMessageHash
	{
		get
		{
			return newsMessageHash;
		}
		set
		{
			if (newsMessageHash != value)
			{
				newsMessageHash = value;
				SaveManager.Instance.SaveNewsMessageHash(newsMessageHash);
			}
		}
	}

	public int LoginDays
	{
		get
		{
			return loginDays;
		}
		set
		{
			loginDays = value;
			SaveManager.Instance.SaveLoginDays(loginDays);
		}
	}

	private int LastInvitaionCheckDay
	{
		get
		{
			return lastInvitaionCheckDay;
		}
		set
		{
			lastInvitaionCheckDay = value;
			SaveManager.Instance.SaveLastInvitationCheckDay(lastInvitaionCheckDay);
		}
	}

	public int LastReceivableSlateReward
	{
		get
		{
			return lastReceivableSlateReward;
		}
		set
		{
			if (lastReceivableSlateReward != value)
			{
				lastReceivableSlateReward = value;
				SaveManager.Instance.SaveLastReceivableSlateReward(lastReceivableSlateReward);
			}
		}
	}

	public bool SlateRewardCheckLater
	{
		get
		{
			return slateRewardCheckLater;
		}
		set
		{
			if (slateRewardCheckLater != value)
			{
				slateRewardCheckLater = value;
				SaveManager.Instance.SaveSlateRewardCheckLater(slateRewardCheckLater);
			}
		}
	}

	public bool NeedDungeonRefresh
	{
		get
		{
			return needDungeonRefresh;
		}
		set
		{
			needDungeonRefresh = value;
		}
	}

	public bool HasReviewed => true;

	public Dictionary<int, MailModel> Mails => mails;

	public long[] Achievement
	{
		get
		{
			if (acvs == null)
			{
				// Returns a fresh empty array rather than null, so callers can iterate without a
				// null check.
				return new long[0];
			}
			return acvs;
		}
	}

	public bool HasCognomen(int id)
	{
		// These two ids count as owned whether or not they are in the map. IsNewCognomen reports
		// them as never new.
		if (id == 101000 || id == 101001)
		{
			return true;
		}
		return cognomen.ContainsKey(id);
	}

	public bool IsNewCognomen(int id)
	{
		if (id == 101000 || id == 101001)
		{
			return false;
		}
		// Passes true as the default, so an id that is not in the map is reported as new.
		return UnityUtility.GetValue(cognomen, id, defaultValue: true);
	}

	public void NotNewCognomen(int id)
	{
		cognomen[id] = false;
	}

	public void SaveCognomen()
	{
		SaveManager.Instance.SaveUserCognomen(cognomen);
	}

	/// <summary>
	/// Copies every entry and overwrites the flag of any id already present.
	/// </summary>
	private void AddCognomen(Dictionary<int, bool> cogs)
	{
		if (cogs != null)
		{
			foreach (int key in cogs.Keys)
			{
				cognomen[key] = cogs[key];
			}
		}
	}

	/// <summary>
	/// Adds only ids that are not yet present, flagged with !ignoreNew, and leaves existing flags
	/// untouched. Returns true when at least one id was added and ignoreNew is false. For example,
	/// with the map {5:false} and cogs [5,7], 7 is added as true and the method returns true. With
	/// ignoreNew set, 7 is stored as false and the result is false.
	/// </summary>
	private bool AddCognomen(int[] cogs, bool ignoreNew = false)
	{
		bool result = false;
		if (cogs != null)
		{
			for (int i = 0; i < cogs.Length; i++)
			{
				int cognomenId = cogs[i];
				if (!cognomen.ContainsKey(cognomenId))
				{
					result = !ignoreNew;
					cognomen[cognomenId] = result;
				}
			}
		}
		return result;
	}

	public int[] Emblems => UnityUtility.ToKeyArray(emblem);

	public bool HasEmblem(int id)
	{
		return emblem.ContainsKey(id);
	}

	public bool IsNewEmblem(int id)
	{
		return UnityUtility.GetValue(emblem, id, defaultValue: true);
	}

	public void NotNewEmblem(int id)
	{
		emblem[id] = false;
	}

	public void SaveEmblem()
	{
		SaveManager.Instance.SaveUserEmblem(emblem);
	}

	/// <summary>
	/// Emblem counterpart of AddCognomen: each entry overwrites any existing flag.
	/// </summary>
	private void AddEmblems(Dictionary<int, bool> embs)
	{
		if (embs != null)
		{
			foreach (int key in embs.Keys)
			{
				emblem[key] = embs[key];
			}
		}
	}

	/// <summary>
	/// Same rule as the int[] AddCognomen. Only absent ids are added, and the result is true only
	/// if one was added while ignoreNew is false.
	/// </summary>
	private bool AddEmblems(int[] embs, bool ignoreNew = false)
	{
		bool result = false;
		if (embs != null)
		{
			for (int i = 0; i < embs.Length; i++)
			{
				int emblemId = embs[i];
				if (!emblem.ContainsKey(emblemId))
				{
					result = !ignoreNew;
					emblem[emblemId] = result;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Grants every master emblem that passes both the special check and the editable check and is
	/// not yet owned. The saved ignore-new setting decides whether those additions are flagged new
	/// and whether the method returns true.
	/// </summary>
	private bool AddSpecialEmblems()
	{
		bool result = false;
		bool ignoreNew = SaveManager.Instance.LoadIgnoreNewUserInfo();
		foreach (UserEmblemMasterModel userEmblem in MasterManager.Instance.UserEmblemList)
		{
			if (userEmblem != null && MenuUtility.IsSpecialEmblem(userEmblem) && MenuUtility.IsEmblemEditable(userEmblem) && !emblem.ContainsKey(userEmblem.id))
			{
				emblem[userEmblem.id] = !ignoreNew;
				if (!ignoreNew)
				{
					result = true;
				}
			}
		}
		return result;
	}

	public int ExploreIndex
	{
		get
		{
			return exploreIndex;
		}
		set
		{
			if (exploreIndex != value)
			{
				exploreIndex = value;
				SaveManager.Instance.SaveExploreIndex(exploreIndex);
			}
		}
	}

	public ExploreStateModel[] Explore
	{
		get
		{
			return explore;
		}
	}

	public bool IsBpFeverLast
	{
		get
		{
			return isBpFeverLast;
		}
		set
		{
			isBpFeverLast = value;
			SaveManager.Instance.SaveLastBpFeverFlag(value);
		}
	}

	public int VsTicketBet
	{
		get
		{
			return vsTicketBet;
		}
		set
		{
			if (vsTicketBet != value)
			{
				vsTicketBet = value;
				SaveManager.Instance.SaveVsTicketBet(value);
			}
		}
	}

	public DateTime LastGachaEventAt
	{
		get
		{
			return lastGachaEventAt;
		}
		set
		{
			if (lastGachaEventAt != value)
			{
				lastGachaEventAt = value;
				SaveManager.Instance.SaveLastGachaEventAt(lastGachaEventAt.Ticks);
			}
		}
	}

	/// <summary>
	/// Reports a gacha event only outside the tutorial and while an event is running, and only when
	/// the last recorded view predates the event's start. For example, if the event begins at 12:00
	/// and LastGachaEventAt is 11:00, the result is true. Once LastGachaEventAt is set to 12:00 or
	/// later, the result is false.
	/// </summary>
	public bool HasGachaEvent(DateTime now)
	{
		if (GameManager.Instance.IsPlayTutorial)
		{
			return false;
		}
		if (!UserManager.Instance.IsGachaEvent(now))
		{
			return false;
		}
		DateTime gachaEventBeginAt = UserManager.Instance.GetGachaEventBeginAt(now);
		DateTime dateTime = LastGachaEventAt;
		return dateTime < gachaEventBeginAt;
	}

	public void SetLastTradeEventAt(LastTradeEventType eventType, DateTime value)
	{
		int eventIndex = (int)eventType;
		// Out-of-range indices and unchanged values are ignored, so nothing is saved in those
		// cases.
		if (eventIndex < 4 && eventIndex >= 0 && lastTradeEventAt[eventIndex] != value)
		{
			lastTradeEventAt[eventIndex] = value;
			SaveManager.Instance.SaveLastTradeEventAt(eventIndex, lastTradeEventAt[eventIndex].Ticks);
		}
	}

	/// <summary>
	/// Reports an event when the current trade list began after the last recorded view.
	/// ReleaseDungeonForTab and ReleaseDungeonForButton read the release-dungeon list; TradeForTab and
	/// TradeForButton read the normal list. A null list reports no event.
	/// </summary>
	public bool HasTradeEvent(LastTradeEventType eventType, DateTime now)
	{
		int eventIndex = (int)eventType;
		if (eventIndex >= 4 || eventIndex < 0)
		{
			return false;
		}
		bool isReleaseDungeon = eventType == LastTradeEventType.ReleaseDungeonForTab || eventType == LastTradeEventType.ReleaseDungeonForButton;
		TradeListModel currentListItems = TradeManager.Instance.GetCurrentListItems(isReleaseDungeon, TradeManager.TradeListType.All, now);
		// The comparison is strict, so a view recorded exactly at BeginAt reports no event.
		if (currentListItems != null && lastTradeEventAt[eventIndex] < currentListItems.BeginAt)
		{
			return true;
		}
		return false;
	}

	public int UserLvWhenCheckReleaseDungeonForTab
	{
		get
		{
			return userLvWhenCheckReleaseDungeonForTab;
		}
		set
		{
			if (userLvWhenCheckReleaseDungeonForTab != value)
			{
				userLvWhenCheckReleaseDungeonForTab = value;
				SaveManager.Instance.SaveUserLvWhenCheckReleaseDungeon(isForTab: true, userLvWhenCheckReleaseDungeonForTab);
			}
		}
	}

	public int UserLvWhenCheckReleaseDungeonForButton
	{
		get
		{
			return userLvWhenCheckReleaseDungeonForButton;
		}
		set
		{
			if (userLvWhenCheckReleaseDungeonForButton != value)
			{
				userLvWhenCheckReleaseDungeonForButton = value;
				SaveManager.Instance.SaveUserLvWhenCheckReleaseDungeon(isForTab: false, userLvWhenCheckReleaseDungeonForButton);
			}
		}
	}

	/// <summary>
	/// Looks for a currently traded release dungeon whose openLv lies in the range (recordedLv,
	/// current Lv]. For example, with a recorded level of 10 and a current level of 15, a dungeon
	/// with openLv 12 returns true, while openLv 10 or 16 does not. The answer is memoized per side
	/// until OnInitialize clears the checked flags, so raising the recorded level does not change
	/// it before then.
	/// </summary>
	public bool HasNewReleaseDungeonAfterUserLvUp(bool isForTab, DateTime now)
	{
		int sideIndex = (isForTab ? 1 : 0);
		if (hasNewReleaseDungeonAfterUserLvUpChecked[sideIndex])
		{
			return hasNewReleaseDungeonAfterUserLvUp[sideIndex];
		}
		hasNewReleaseDungeonAfterUserLvUpChecked[sideIndex] = true;
		int recordedLv = (isForTab ? UserLvWhenCheckReleaseDungeonForTab : UserLvWhenCheckReleaseDungeonForButton);
		int lv = UserManager.Instance.User.Lv;
		TradeListModel currentListItems = TradeManager.Instance.GetCurrentListItems(true, TradeManager.TradeListType.All, now);
		if (currentListItems != null && currentListItems.items != null)
		{
			for (int i = 0; i < currentListItems.items.Length; i++)
			{
				TradeItemModel tradeItemModel = currentListItems.items[i];
				if (tradeItemModel.dungeon != null)
				{
					DungeonMasterModel dungeon = MasterManager.Instance.GetDungeon(tradeItemModel.dungeon.dungeon_id, false);
					if (dungeon.openLv > recordedLv && dungeon.openLv <= lv)
					{
						hasNewReleaseDungeonAfterUserLvUp[sideIndex] = true;
						return true;
					}
				}
			}
		}
		hasNewReleaseDungeonAfterUserLvUp[sideIndex] = false;
		return false;
	}

	public DateTime GetLastPackageUpdateAt(LastPackageUpdateType type)
	{
		return lastPackageUpdateAt[(int)type];
	}

	public void SetLastPackageUpdateAt(LastPackageUpdateType type, DateTime dateTime)
	{
		// The timestamp only moves forward. An older or equal value is neither stored nor saved.
		if (lastPackageUpdateAt[(int)type] < dateTime)
		{
			lastPackageUpdateAt[(int)type] = dateTime;
			SaveManager.Instance.SaveLastPackageUpdateAt((int)type, dateTime.Ticks);
		}
	}

	public bool HasPackageUpdated(LastPackageUpdateType type, DateTime now)
	{
		// Reports false during the tutorial or when no package exists at now. Otherwise it
		// compares the saved time with the latest package update.
		if (GameManager.Instance.IsPlayTutorial)
		{
			return false;
		}
		if (!MasterManager.Instance.PackageExists(now))
		{
			return false;
		}
		return GetLastPackageUpdateAt(type) < MasterManager.Instance.GetLastPackageUpdate(now);
	}

	public UITabController GetMenuTab()
	{
		return menuTab;
	}

	public Vector2 GetMenuViewSize()
	{
		// A zero in either axis counts as not yet read. The size comes from the forceResolution of
		// the tk2dCustomCamera on the menu tab's ContentsLayer2Camera, so menuTab must have been
		// found by OnInitialize first.
		if (viewSize.x == 0f || viewSize.y == 0f)
		{
			viewSize = GetMenuTab().ContentsLayer2Camera.GetComponent<tk2dCustomCamera>().forceResolution;
		}
		return viewSize;
	}

	private bool CheckMissionLater
	{
		get
		{
			return checkMissionLater;
		}
		set
		{
			if (checkMissionLater != value)
			{
				checkMissionLater = value;
				SaveManager.Instance.SaveCheckMissionLater(checkMissionLater);
			}
		}
	}

	private int LastMissionCount
	{
		get
		{
			return lastMissionCount;
		}
		set
		{
			if (lastMissionCount != value)
			{
				lastMissionCount = value;
				SaveManager.Instance.SaveLastMissionCount(lastMissionCount);
			}
		}
	}

	/// <summary>
	/// Steps before the branch run on every menu entry and reset per-visit caches and flags. The
	/// branch then either loads all persisted settings, which happens once while initialized is
	/// false, or does a lighter refresh when the previous scene was Title.
	/// </summary>
	public void OnInitialize()
	{
		// Restores normal time scale in case the previous scene left it changed.
		Time.timeScale = 1f;
		UnitModel.ClearSuid();
		MasterManager.Instance.ClearBossesDictionaries();
		LoadExplore();
		ResetNextCheckGvmNotificationTime();
		lastAchievementRequestTime = GameUtility.VERY_OLD_DATE_TIME;
		guerrillaAttr = GameUtility.Attr.None;
		howToVersion = SaveManager.Instance.LoadHowToVersion();
		ClearSkillCount();
		ClearGvmLog();
		unconfirmedMissionUpdateAt = DateTime.MinValue;
		UserManager.Instance.ClearMissionDatas();
		// Clears both memo flags so HasNewReleaseDungeonAfterUserLvUp recomputes on this visit.
		hasNewReleaseDungeonAfterUserLvUpChecked[0] = (hasNewReleaseDungeonAfterUserLvUpChecked[1] = false);
		marketListCache = null;
		bgmId = 0;
		GameObject menuTabObj = GameObject.FindGameObjectWithTag("MenuTab");
		// If no object carries the MenuTab tag, menuTab keeps its previous value.
		if (menuTabObj != null)
		{
			menuTab = menuTabObj.GetComponent<UITabController>();
		}
		// When a login bonus is receivable, the return-to-map flag and the last selected dungeon
		// id are cleared.
		if (UserManager.Instance.IsLoginBonusReceivable())
		{
			GameManager.Instance.needBackToMapUI = false;
			GameManager.Instance.LastSelectedDungId = 0;
		}
		// The EveryTime hooks run before the branch. The FirstTime and AfterTitle hooks run after
		// their own loads or resets.
		OnCoopInitialize(InitializeType.EveryTime);
		OnTutorialInitialize(InitializeType.EveryTime);
		bool firstInitialize = false;
		if (!initialized)
		{
			// Persisted values are loaded only on the first initialization. Later calls keep the
			// in-memory values, which the setters have already saved.
			LoadExploreIndex();
			LoadFavoriteUnit();
			LoadNewUnit();
			LoadSortType();
			LoadNewsViewedAt();
			LoadNewsMessageHash();
			LoadLoginDays();
			LoadLastInvitationCheckDay();
			LoadLastReceivableSlateReward();
			LoadSlateRewardCheckLater();
			LoadLastGachaEventAt();
			LoadLastTradeEventAt();
			LoadUserLvWhenCheckReleaseDungeon();
			LoadLastPackageUpdateAt();
			LoadUserRTData();
			LoadBpFever();
			LoadVsTicketBet();
			LoadMission();
			LoadDeckView();
			LoadDeckView();
			LoadLoginBonusStamina();
			LoadDungeonFilter();
			LoadPtAssist();
			InitializeCollaboPeriod();
			OnCoopInitialize(InitializeType.FirstTime);
			OnTutorialInitialize(InitializeType.FirstTime);
			initialized = true;
			firstInitialize = true;
		}
		else if (SceneManager.Instance.FromScene == SceneName.Title)
		{
			// After returning from Title, user RT data is flagged for refresh, gacha skip flags
			// are cleared and collabo periods are rebuilt, while other persisted values are left
			// as they are.
			GameManager.Instance.UpdateUserRTData = true;
			gachaSkipFlags = 0;
			InitializeCollaboPeriod();
			OnCoopInitialize(InitializeType.AfterTitle);
			OnTutorialInitialize(InitializeType.AfterTitle);
		}
	}
}
