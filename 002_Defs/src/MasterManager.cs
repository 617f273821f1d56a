/*
 * Holds the game's master data in memory as a singleton that is created on first use. The data
 * covers dungeons, units, skills, missions, abilities, purchases, multiplayer tables and asset
 * bundle versions. Network requests are queued on WWWManager with this object as their delegate;
 * WWWSuccess matches each finished operation's exact type against ok_types and runs the setter at
 * the same index in ok_actions. Most setters replace their collection, write it to the SaveManager
 * disk cache and record the server's version. When the server sends an empty list, a LoadCached
 * method reads the disk copy instead, but only if memory is still empty. Because the setters read
 * the version blocks in versions, each master handler copies those blocks from the response before
 * calling its setters, and lookup dictionaries over the lists are rebuilt on first access after a
 * setter clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Ext;

/// <summary>
/// The object is passed both as the operation owner and as the manager delegate. Batches it starts
/// itself (promo dungeons, asset downloads) therefore report their end through Complete, and every
/// finished operation passes through WWWSuccess.
/// </summary>
public class MasterManager : SingletonMonoBehaviour, WWWOperationDelegate, WWWManagerDelegate
{
	#region definitions
	/// <summary>
	/// Keeps the last version block received for each master request. Setters read the matching
	/// block when they record a cache version, and a null block makes them record 0.
	/// </summary>
	private class MasterVersion
    {
        public ALLMasterVersion all = new ALLMasterVersion();
        public MpNoneDateMasterVersion mpNoneDate = new MpNoneDateMasterVersion();
        public DungeonMasterVersion dungeon = new DungeonMasterVersion();
        public DungeonInfoMasterVersion dungeonInfo = new DungeonInfoMasterVersion();
        public UnitMasterVersion unit = new UnitMasterVersion();
        public MissionMasterVersion mission = new MissionMasterVersion();

        /// <summary>
        /// Zeroes every version block, so versions recorded afterwards start from nothing until the
        /// next server response copies fresh blocks in.
        /// </summary>
        public void SetZero() {
            all.SetZero();
            dungeon.SetZero();
            dungeonInfo.SetZero();
            unit.SetZero();
            mission.SetZero();
			mpNoneDate.SetZero();
        }
    }
	#endregion
	#region Fields


	/// <summary>
	/// Tag passed to SaveErrorLog and GameUtility.Assert so failures from this class can be told
	/// apart in logs.
	/// </summary>
	private const string TAG = "MasterManager";
	/// <summary>
	/// Backing field for the singleton. Instance fills it on demand, OnDestroy clears it, and
	/// InstanceAsIs reads it without creating anything.
	/// </summary>
	private static MasterManager instance = null;
	/// <summary>
	/// Version blocks copied from the latest master responses. The master handlers replace a block
	/// before running the setters that read it.
	/// </summary>
	private MasterManager.MasterVersion versions = new MasterManager.MasterVersion();

	/// <summary>
	/// Built on first access from UnitList and reset to null by SetUnitData, so null means "rebuild
	/// on next use" rather than "no units".
	/// </summary>
	private Dictionary<int, UnitMasterModel> unitAwakenDashDictionary;
	private Dictionary<int, UnitMasterModel> unitAwakenDictionary;
	/// <summary>
	/// Stays null until GetAllAbilityFlags first builds it. SetUnitData sets it back to null so the
	/// flags follow new unit data.
	/// </summary>
	private UnitAbilityHelper allAbilityHelper;
	/// <summary>
	/// Cached OR of every unit's mtype. The value 0 doubles as "not computed yet", so if every
	/// mtype is 0 the OR is recomputed on each call.
	/// </summary>
	private int allMTypeFlags;

	/// <summary>
	/// These three mission indexes are null until their property first builds them; SetMissionData
	/// nulls them again whenever the mission list is replaced.
	/// </summary>
	private Dictionary<int, MissionMasterModel> dailyMissionDictionary;
	private Dictionary<GameUtility.MissionType, List<MissionMasterModel>> missionDictionaryByType;
	private Dictionary<int, Dictionary<int, List<MissionMasterModel>>> eventMissionDictionaryByType;
	/// <summary>
	/// Assigned in the Unity inspector rather than from master data, and returned unchanged by
	/// AtkDrainSE.
	/// </summary>
	[SerializeField] private AudioClip atkDrainSE;

	#region JsonCache

	/// <summary>
	/// Multiplayer reward master currently in use. It comes either from the server or from its JSON
	/// file on disk, and null means neither has been loaded.
	/// </summary>
	private MpEventRewardMasterModel mpRewardJsonCache;

	/// <summary>
	/// In-memory copy of the per-event map masters. SetMpMapData upserts entries by event_id, and
	/// DeleteMpEventMapCache swaps in a fresh empty instance.
	/// </summary>
	private MpEventMapMasterCache mpMapCache = new MpEventMapMasterCache();
	#endregion
	#region ItemFrame
	/// <summary>
	/// Reusable buffers for SetLargeUnitMasterOperation: unit ids with no unit master and unit ids
	/// with no large-unit option data. Both are cleared at the start of every call.
	/// </summary>
	private List<int> list_SetLargeUnitMasterOperation = new List<int>(64);
	private List<int> optList_SetLargeUnitMasterOperation = new List<int>(64);
	/// <summary>
	/// Reusable, duplicate-free buffer of skill ids collected by UpdateLargeSkillData. It is
	/// cleared at the start of each call.
	/// </summary>
	private List<int> checkedSkill = new List<int>(64);
	/// <summary>
	/// Maps a rarity to a frame sprite id. SetUnitFrameSpriteId fills it and GetUnitFrameSpriteId
	/// returns -1 for a rarity never set.
	/// </summary>
	private Dictionary<int, int> unitFrameDic = new Dictionary<int, int>(8, UnityUtility.IntComparer);
	/// <summary>
	/// Memos of sprite ids resolved by name, keyed by jewel type or attribute value. Each name is
	/// resolved only on the first call for that key, and later calls just assign the stored id.
	/// </summary>
	private Dictionary<int, int> jewelFrameDic = new Dictionary<int, int>(8, UnityUtility.IntComparer);
	private Dictionary<int, int> jewelMaskDic = new Dictionary<int, int>(8, UnityUtility.IntComparer);
	private Dictionary<int, int> attrDic = new Dictionary<int, int>(5, UnityUtility.IntComparer);
	#endregion
	#region Dungeon
	/// <summary>
	/// Each dungeon category is kept as a seq-sorted list filled by the per-type handlers in
	/// SetDungeonData, plus a dictionary by id that its property builds from the list only while
	/// the dictionary is empty.
	/// </summary>
	private List<DungeonMasterModel> tutorialDungeonList = new List<DungeonMasterModel>(4);
	private Dictionary<int, DungeonMasterModel> tutorialDungeonDictionary = new Dictionary<int, DungeonMasterModel>(4, UnityUtility.IntComparer);
	private List<DungeonMasterModel> dungeonList = new List<DungeonMasterModel>(NORMAL_DUNGLIST_CAPACITY);
	private Dictionary<int, DungeonMasterModel> dungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			NORMAL_DUNGLIST_CAPACITY,  //クエスト数の想定値
			UnityUtility.IntComparer
		);
	private List<DungeonMasterModel> specialDungeonList = new List<DungeonMasterModel>(EVENT_DUNGLIST_CAPACITY);
	/// <summary>
	/// Public dictionaries like this one can be read directly. Doing so bypasses the lazy fill done
	/// by the matching property, so such a read sees an empty map until the property has run once.
	/// </summary>
	public Dictionary<int, DungeonMasterModel> specialDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			EVENT_DUNGLIST_CAPACITY,  //クエスト数の想定値
			UnityUtility.IntComparer
		);
	private List<DungeonMasterModel> guerrillaDungeonList = new List<DungeonMasterModel>(32);
	public Dictionary<int, DungeonMasterModel> guerrillaDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
		32,  //クエスト数の想定値
			UnityUtility.IntComparer
		);
	private List<DungeonMasterModel> technicalDungeonList = new List<DungeonMasterModel>(TECH_DUNGLIST_CAPACITY);
	public Dictionary<int, DungeonMasterModel> technicalDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			TECH_DUNGLIST_CAPACITY,  //クエスト数の想定値
			UnityUtility.IntComparer
		);
	private List<DungeonMasterModel> challengeDungeonList = new List<DungeonMasterModel>(128);
	public Dictionary<int, DungeonMasterModel> challengeDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			128,  //クエスト数の想定値
			UnityUtility.IntComparer
		);
	private List<DungeonMasterModel> extraDungeonList = new List<DungeonMasterModel>(128);
	public Dictionary<int, DungeonMasterModel> extraDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			128,
			UnityUtility.IntComparer
		);
	/// <summary>
	/// The promo list and dictionary are filled together by the WWWDungeonOperation handler and
	/// emptied by ClearPromoDungeons. Promo dungeons are never written to the disk cache.
	/// </summary>
	private List<DungeonMasterModel> promoDungeonList = new List<DungeonMasterModel>(4);
	public Dictionary<int, DungeonMasterModel> promoDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			4,
			UnityUtility.IntComparer
		);
	private List<DungeonMasterModel> rewardDungeonList = new List<DungeonMasterModel>(256);
	public Dictionary<int, DungeonMasterModel> rewardDungeonDictionary = new Dictionary<int, DungeonMasterModel>(
			256,
			UnityUtility.IntComparer
		);
	/// <summary>
	/// Holds the Mp dungeon type. Its handler keeps the delivered order and never sorts by seq.
	/// </summary>
	private List<DungeonMasterModel> mp1x1DungeonList = new List<DungeonMasterModel>(2048);
	public Dictionary<int, DungeonMasterModel> mp1x1DungeonDictionary = new Dictionary<int, DungeonMasterModel>(					  
			2048,
			UnityUtility.IntComparer
		);
	/// <summary>
	/// Floor limitations keyed by floor_id. They are replaced as a whole each time dungeon master
	/// data is applied.
	/// </summary>
	private Dictionary<int, FloorLimitation> floorLimitationDictionary = new Dictionary<int, FloorLimitation>();
	/// <summary>
	/// Starts true so the first read of AbilityBringHelper builds the flags. NeedRefreshAbiBringer
	/// and SetUnitData set it back to true.
	/// </summary>
	private bool requestAbiBringerUpdate = true;
	/// <summary>
	/// Abilities present among the player's owned units. Its contents are rebuilt by
	/// UpdateAbiBringer whenever requestAbiBringerUpdate is set.
	/// </summary>
	private UnitAbilityHelper abilityBringHelper = new UnitAbilityHelper(105);
	/// <summary>
	/// Abilities found on album units the user has unlocked. It is rebuilt whenever it is all zero,
	/// and ClearAlbumAbilityHolder empties it to force that.
	/// </summary>
	private UnitAbilityHelper albumAbilityHolder = new UnitAbilityHelper(105);
	#endregion
	#region Unit

	/// <summary>
	/// Regular unit masters sorted by seq. SetUnitData replaces the list as a whole.
	/// </summary>
	private List<UnitMasterModel> unitList = new List<UnitMasterModel>();
    /// <summary>
    /// Regular units by id. The initial capacity is passed because of the ArgumentException noted
    /// in the comment.
    /// </summary>
    private Dictionary<int, UnitMasterModel> unitDictionary = new Dictionary<int, UnitMasterModel>(
            4096, //キャラクター総数の想定値 引数で指定しないとMono環境でArgumentExceptionが起きます
            UnityUtility.IntComparer
        );
	/// <summary>
	/// Large-unit (boss) masters fetched on demand. SetLargeUnitData merges into it, and
	/// ClearBossesDictionaries empties it.
	/// </summary>
	private Dictionary<int, UnitMasterModel> largeUnitDictionary = new Dictionary<int, UnitMasterModel>(
			2048,
			UnityUtility.IntComparer
		);
	/// <summary>
	/// Merged view of unitDictionary and largeUnitDictionary that GetUnit reads. The UnitDictionary
	/// property resyncs it whenever its count differs from the two sources combined.
	/// </summary>
	private Dictionary<int, UnitMasterModel> cachedUnitDic = new Dictionary<int, UnitMasterModel>( //Dictionary<int, UnitMasterModel> unitDictionary, largeUnitDictionaryの参照dic
			4096, //キャラクター総数の想定値 引数で指定しないとMono環境でArgumentExceptionが起きます
			UnityUtility.IntComparer
		);
	/// <summary>
	/// Maps a unit's gupm value to the evolved unit, filled lazily from UnitList.
	/// </summary>
	private Dictionary<int, UnitMasterModel> unitEvolutionDictionary = new Dictionary<int, UnitMasterModel>(UnityUtility.IntComparer);
	/// <summary>
	/// Maps a unit id to its AtkComboCntMax. It is built while empty and cleared by SetUnitData.
	/// </summary>
	private Dictionary<int, int> unitComboDictionary = new Dictionary<int, int>(UnityUtility.IntComparer);
	/// <summary>
	/// Large-unit option data by unit id. It is merged by SetLUnitOptData and cleared with the boss
	/// dictionaries.
	/// </summary>
	private Dictionary<int, LUnitOptMasterModel> lUnitOptDictionary = new Dictionary<int, LUnitOptMasterModel>(UnityUtility.IntComparer);
	#endregion

	#region Backup

	/// <summary>
	/// Badges by id plus a seq-sorted list. SetBadgeData replaces both together.
	/// </summary>
	private Dictionary<int, BadgeMasterModel> badgeDictionary = new Dictionary<int, BadgeMasterModel>(UnityUtility.IntComparer);
    private List<BadgeMasterModel> badgeList = new List<BadgeMasterModel>(32);
    /// <summary>
    /// Regular skills are replaced as a whole from the skill master. Large skills are merged in on
    /// demand by SetLargeSkillData and cleared with the boss data.
    /// </summary>
    private Dictionary<int, SkillMasterModel> skillDictionary = new Dictionary<int, SkillMasterModel>(UnityUtility.IntComparer);
	private Dictionary<int, SkillMasterModel> largeSkillDictionary = new Dictionary<int, SkillMasterModel>(UnityUtility.IntComparer);

	private Dictionary<int, LeaderSkillMasterModel> leaderSkillDictionary = new Dictionary<int, LeaderSkillMasterModel>(UnityUtility.IntComparer);
    /// <summary>
    /// The normal gacha list is filled only by SetGachaData with fixed entries. The special list is
    /// emptied there, and its dictionary is built lazily from it.
    /// </summary>
    private List<GachaMasterModel> gachaList = new List<GachaMasterModel>();
    private Dictionary<int, GachaMasterModel> gachaDictionary = new Dictionary<int, GachaMasterModel>(UnityUtility.IntComparer);
    private List<GachaMasterModel> specialGachaList = new List<GachaMasterModel>();
    private Dictionary<int, GachaMasterModel> specialGachaDictionary = new Dictionary<int, GachaMasterModel>(UnityUtility.IntComparer);
    /// <summary>
    /// Missions in delivered order. The dictionary is built lazily and cleared by SetMissionData.
    /// </summary>
    private List<MissionMasterModel> missionList = new List<MissionMasterModel>();
    private Dictionary<int, MissionMasterModel> missionDictionary = new Dictionary<int, MissionMasterModel>(UnityUtility.IntComparer);
    /// <summary>
    /// Field items by id. GetFieldItem consults this dictionary only after AwakenItemGenerate
    /// returns null.
    /// </summary>
    private Dictionary<int, FieldItemMasterModel> fieldItemDictionary = new Dictionary<int, FieldItemMasterModel>(UnityUtility.IntComparer);
	private Dictionary<int, FieldGimmickMasterModel> fieldGimmickDictionary = new Dictionary<int, FieldGimmickMasterModel>(UnityUtility.IntComparer);

    /// <summary>
    /// Abilities keyed by their position in the delivered array. The sets in abilityGroupSet hold
    /// the same positions, so the two stay consistent only while both are filled from the same
    /// array.
    /// </summary>
    private Dictionary<int, AbilityMasterModel> abilityDictionary = new Dictionary<int, AbilityMasterModel>(UnityUtility.IntComparer);
	/// <summary>
	/// Memo of GetAbilityAssociated results by ability id. It is cleared whenever abilities are
	/// reloaded.
	/// </summary>
	private Dictionary<int, HashSet<int>> abilityAssociateSet = new Dictionary<int, HashSet<int>>(UnityUtility.IntComparer);
	/// <summary>
	/// Maps a group id (gid_1 or gid_2) to the ability keys belonging to that group.
	/// </summary>
	private Dictionary<int, HashSet<int>> abilityGroupSet = new Dictionary<int, HashSet<int>>(UnityUtility.IntComparer);

	/// <summary>
	/// Store purchase records and point rewards are both keyed by product id string. PurchaseList
	/// returns the keys of both.
	/// </summary>
	private Dictionary<string, PurchaseMasterModel> purchaseDictionary = new Dictionary<string, PurchaseMasterModel>();
	private Dictionary<string, PointRewardMasterModel> pointRewardDictionary = new Dictionary<string, PointRewardMasterModel>();

	//EXバトル情報

    [SerializeField] private int atkDrainProbLv1 = 100;     //威圧追加打撃発生率（レベル1）
    /// <summary>
    /// The default of 100 comes from the serialized field and can be changed in the inspector. No
    /// master data overwrites it.
    /// </summary>
    public int AtkDrainProbLv1 { get { return this.atkDrainProbLv1; } }
    public AudioClip AtkDrainSE { get { return this.atkDrainSE; } }
    /// <summary>
    /// Each per-level array holds levels 1 to 3 at indexes 0 to 2. The matching Set*AbilityData
    /// method rebuilds it from the all-master response.
    /// </summary>
    private int[] skillTurnStopAtkProb = new int[3]; //スキルターン停止攻撃発生率
    public int SkillTurnStopAtkProbLv1 { get { return this.skillTurnStopAtkProb[0]; } }
    public int SkillTurnStopAtkProbLv2 { get { return this.skillTurnStopAtkProb[1]; } }
    public int SkillTurnStopAtkProbLv3 { get { return this.skillTurnStopAtkProb[2]; } }
    private int[] skillTurnStopCntrProb = new int[3]; //スキルターン停止反撃発生率
    public int SkillTurnStopCntrProbLv1 { get { return this.skillTurnStopCntrProb[0]; } }
    public int SkillTurnStopCntrProbLv2 { get { return this.skillTurnStopCntrProb[1]; } }
    public int SkillTurnStopCntrProbLv3 { get { return this.skillTurnStopCntrProb[2]; } }
    /// <summary>
    /// Fixed table indexed by turn count. Entries run from 0 at turn 0 up to 100 at turn 5.
    /// </summary>
    private int[] skillTurnStopRcvProb = new int[] { 0, 30, 35, 40, 45, 100 }; //スキルターン停止回復達成発生率
    /// <summary>
    /// Turns outside the table give 0 rather than an error. For example, turn 3 gives 40, while
    /// turn 6 and turn -1 both give 0.
    /// </summary>
    public int SkillTurnStopRecoverProb(int turn) {
		if (turn < 0 || turn >= skillTurnStopRcvProb.Length) {
			return 0;
		}
        return skillTurnStopRcvProb[turn];
    }
    private int[] sleepAtkProb = new int[3];      //行動不能攻撃発生率
    public int SleepAtkProbLv1 { get { return this.sleepAtkProb[0]; } }
    public int SleepAtkProbLv2 { get { return this.sleepAtkProb[1]; } }
    public int SleepAtkProbLv3 { get { return this.sleepAtkProb[2]; } }
    private int[] sleepCntrProb = new int[3];     //行動不能反撃発生率
    public int SleepCntrProbLv1 { get { return this.sleepCntrProb[0]; } }
    public int SleepCntrProbLv2 { get { return this.sleepCntrProb[1]; } }
    public int SleepCntrProbLv3 { get { return this.sleepCntrProb[2]; } }
    /// <summary>
    /// Fixed table indexed by turn count. Unlike the skill-turn table, turns past its end are
    /// clamped to the last entry.
    /// </summary>
    private int[] sleepRcvProb = new int[] { 0, 10, 56, 75, 100};  //行動不能回復達成発生率
    /// <summary>
    /// For example, turn 2 gives 56, turn 7 is clamped to index 4 and gives 100, and a negative
    /// turn gives 0.
    /// </summary>
    public int SleepRecoverProb(int turn) {
        if (turn < 0)
        {
            return 0;
        }
        if(turn >= sleepRcvProb.Length)
        {
            turn = sleepRcvProb.Length - 1;
        }
        return sleepRcvProb[turn];
    }
    /// <summary>
    /// The HP recovery limit-down tables hold probability, turn count, type and value for levels 1
    /// to 3, with level n at index n-1. SetHpRcvLimitDownAbilityData fills all four tables for each
    /// level it finds.
    /// </summary>
    private int[] hpRcvLimitDownAtkProb = new int[3]; //HP回復LIMIT_DOWN攻撃発生率
    public int HpRcvLimitDownAtkProbLv1 { get { return this.hpRcvLimitDownAtkProb[0]; } }
    public int HpRcvLimitDownAtkProbLv2 { get { return this.hpRcvLimitDownAtkProb[1]; } }
    public int HpRcvLimitDownAtkProbLv3 { get { return this.hpRcvLimitDownAtkProb[2]; } }
    private int[] hpRcvLimitDownAtkTurn = new int[3]; //HP回復LIMIT_DOWN攻撃ターン数
    public int HpRcvLimitDownAtkTurnLv1 { get { return this.hpRcvLimitDownAtkTurn[0]; } }
    public int HpRcvLimitDownAtkTurnLv2 { get { return this.hpRcvLimitDownAtkTurn[1]; } }
    public int HpRcvLimitDownAtkTurnLv3 { get { return this.hpRcvLimitDownAtkTurn[2]; } }
    private int[] hpRcvLimitDownAtkType = new int[3]; //HP回復LIMIT_DOWN攻撃タイプ
    public int HpRcvLimitDownAtkTypeLv1 { get { return this.hpRcvLimitDownAtkType[0]; } }
    public int HpRcvLimitDownAtkTypeLv2 { get { return this.hpRcvLimitDownAtkType[1]; } }
    public int HpRcvLimitDownAtkTypeLv3 { get { return this.hpRcvLimitDownAtkType[2]; } }
    private int[] hpRcvLimitDownAtkVal = new int[3]; //HP回復LIMIT_DOWN攻撃効果量
    public int HpRcvLimitDownAtkValLv1 { get { return this.hpRcvLimitDownAtkVal[0]; } }
    public int HpRcvLimitDownAtkValLv2 { get { return this.hpRcvLimitDownAtkVal[1]; } }
    public int HpRcvLimitDownAtkValLv3 { get { return this.hpRcvLimitDownAtkVal[2]; } }
    private int[] hpRcvLimitDownCntrProb = new int[3]; //HP回復LIMIT_DOWN反撃発生率
    public int HpRcvLimitDownCntrProbLv1 { get { return this.hpRcvLimitDownCntrProb[0]; } }
    public int HpRcvLimitDownCntrProbLv2 { get { return this.hpRcvLimitDownCntrProb[1]; } }
    public int HpRcvLimitDownCntrProbLv3 { get { return this.hpRcvLimitDownCntrProb[2]; } }
    private int[] hpRcvLimitDownCntrTurn = new int[3]; //HP回復LIMIT_DOWN反撃ターン数
    public int HpRcvLimitDownCntrTurnLv1 { get { return this.hpRcvLimitDownCntrTurn[0]; } }
    public int HpRcvLimitDownCntrTurnLv2 { get { return this.hpRcvLimitDownCntrTurn[1]; } }
    public int HpRcvLimitDownCntrTurnLv3 { get { return this.hpRcvLimitDownCntrTurn[2]; } }
    private int[] hpRcvLimitDownCntrType = new int[3]; //HP回復LIMIT_DOWN反撃タイプ
    public int HpRcvLimitDownCntrTypeLv1 { get { return this.hpRcvLimitDownCntrType[0]; } }
    public int HpRcvLimitDownCntrTypeLv2 { get { return this.hpRcvLimitDownCntrType[1]; } }
    public int HpRcvLimitDownCntrTypeLv3 { get { return this.hpRcvLimitDownCntrType[2]; } }
    private int[] hpRcvLimitDownCntrVal = new int[3]; //HP回復LIMIT_DOWN反撃効果量
    public int HpRcvLimitDownCntrValLv1 { get { return this.hpRcvLimitDownCntrVal[0]; } }
    public int HpRcvLimitDownCntrValLv2 { get { return this.hpRcvLimitDownCntrVal[1]; } }
    public int HpRcvLimitDownCntrValLv3 { get { return this.hpRcvLimitDownCntrVal[2]; } }
    //ユーザ状態マスタ
    private List<UserCognomenMasterModel> userCognomenList = new List<UserCognomenMasterModel>();
    /// <summary>
    /// Filled on first request from StringUtility.UserInfo.Cognomen.CONJUNCTIONS rather than from
    /// server data.
    /// </summary>
    private List<UserCognomenMasterModel> userCognomenConjunctionList = new List<UserCognomenMasterModel>();
    private Dictionary<int, UserCognomenMasterModel> userCognomenDictionary = new Dictionary<int, UserCognomenMasterModel>(UnityUtility.IntComparer);
    private Dictionary<int, UserCognomenMasterModel> userCognomenConjunctionDictionary = new Dictionary<int, UserCognomenMasterModel>(UnityUtility.IntComparer);
    private List<UserEmblemMasterModel> userEmblemList = new List<UserEmblemMasterModel>();
    private Dictionary<int, UserEmblemMasterModel> userEmblemDictionary = new Dictionary<int, UserEmblemMasterModel>(UnityUtility.IntComparer);
    /// <summary>
    /// Slate rewards sorted by sCnt. The dictionary is built lazily from the list.
    /// </summary>
    private List<SlateRewardMasterModel> slateRewardList = new List<SlateRewardMasterModel>();
    private Dictionary<int, SlateRewardMasterModel> slateRewardDictionary = new Dictionary<int, SlateRewardMasterModel>(UnityUtility.IntComparer);
	//覚醒パワー
	private Dictionary<int, AwakenPowerMasterModel> awakenPowerDictionary = new Dictionary<int, AwakenPowerMasterModel>(UnityUtility.IntComparer);
	//スキル効果
	private Dictionary<int, SkillEffectMasterModel> skillEffectDictionary = new Dictionary<int, SkillEffectMasterModel>(UnityUtility.IntComparer);
	//コラボ開催期間
	private Dictionary<int, List<CollaboPeriodMasterModel>> collaboPeriodDictionary = new Dictionary<int, List<CollaboPeriodMasterModel>>(UnityUtility.IntComparer);
	
	//マップマスター
	private Dictionary<int, MpStampMasterModel> mpStampDic = new Dictionary<int, MpStampMasterModel>(
		64,							//mpの想定値
		UnityUtility.IntComparer
	);

	/// <summary>
	/// Each multiplayer dictionary in this block is filled by its SetMp*Data method, either from
	/// the server or from the disk cache when the server sends nothing.
	/// </summary>
	private Dictionary<int, MpTickerMasterModel> mpTickerDic = new Dictionary<int, MpTickerMasterModel>(
		128,  //マップ数の想定値
		UnityUtility.IntComparer
	);

    private Dictionary<int, MpMsgMasterModel> mpMsgDic = new Dictionary<int, MpMsgMasterModel>(
		128,	//msg数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, MpPlayerColorMasterModel> mpPlayerColorDic = new Dictionary<int, MpPlayerColorMasterModel>(
		64,  //イベント数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, MpDmyMasterModel> mpDmyDic = new Dictionary<int, MpDmyMasterModel>(
		256,							//ステージ数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, MpLockMasterModel> mpLockDic = new Dictionary<int, MpLockMasterModel>(
		64,  //位置数の想定値
		UnityUtility.IntComparer
	);

    private Dictionary<int, MpWeatherMasterModel> mpWeatherDic = new Dictionary<int, MpWeatherMasterModel>(
		128,							//ステージ数の想定値
		UnityUtility.IntComparer
	);

	/// <summary>
	/// AssetBundle系
	/// </summary>
	//ユニットAB
	private Dictionary<int, AssetBundleMasterModel> abUnitDic = new Dictionary<int, AssetBundleMasterModel>(
		4096, //キャラクター総数の想定値 引数で指定しないとMono環境でArgumentExceptionが起きます
		UnityUtility.IntComparer
	);

	/// <summary>
	/// Every ab*Dic maps an asset bundle id (aid) to its master record, which carries the version.
	/// GetAssetBundleDic chooses one by AssetBundleType, and SetAssetBundleData replaces a
	/// dictionary only when its category is present.
	/// </summary>
	private Dictionary<int, AssetBundleMasterModel> abUnitIconDic = new Dictionary<int, AssetBundleMasterModel>(
		4096, //キャラクター総数の想定値 引数で指定しないとMono環境でArgumentExceptionが起きます
		UnityUtility.IntComparer
	);

	//ステージAB
	private Dictionary<int, AssetBundleMasterModel> abStageDic = new Dictionary<int, AssetBundleMasterModel>(
		256,							//ステージ数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abStageIconDic = new Dictionary<int, AssetBundleMasterModel>(
		256,							 //ステージ数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abGachaDic = new Dictionary<int, AssetBundleMasterModel>(
		8,								//ガチャ種類の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abSoundDic = new Dictionary<int, AssetBundleMasterModel>(
		128,
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abFontDic = new Dictionary<int, AssetBundleMasterModel>(
		128,
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abCollaboDic = new Dictionary<int, AssetBundleMasterModel>(
		8,								//コラボ数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abSeDic = new Dictionary<int, AssetBundleMasterModel>(
		8,                              //特別SE数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abEmblemDic = new Dictionary<int, AssetBundleMasterModel>(
		128,                              //エンブレム数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abIntruderDic = new Dictionary<int, AssetBundleMasterModel>(
		8,
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abTutorialDic = new Dictionary<int, AssetBundleMasterModel>(
		128,
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abLoginStampDic = new Dictionary<int, AssetBundleMasterModel>(
		16,								//ログインスタンプイベント数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abGachaMissionDic = new Dictionary<int, AssetBundleMasterModel>(
		128,
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abMpMapDic = new Dictionary<int, AssetBundleMasterModel>(
		64,								//マルチイベント数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abMpStampDic = new Dictionary<int, AssetBundleMasterModel>(
		96,								//mp stampテーブルの数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abMpWeatherDic = new Dictionary<int, AssetBundleMasterModel>(
		96,								//mp weather数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abMpWeatherIconDic = new Dictionary<int, AssetBundleMasterModel>(
		2,								//mp weather icon数の想定値
		UnityUtility.IntComparer
	);

	private Dictionary<int, AssetBundleMasterModel> abSoulDic = new Dictionary<int, AssetBundleMasterModel>(
		64,                              //魂数の想定値
		UnityUtility.IntComparer
	);

	/// <summary>
	/// Asset bundle packages that each have a validity period. Package queries only consider
	/// entries in period at the given time, and an empty incoming array leaves the previous
	/// packages in place.
	/// </summary>
	private AssetBundleWithPeriodMasterModel[] assetBundlePackages = new AssetBundleWithPeriodMasterModel[0];

    /// <summary>
    /// フレンドバフ
    /// </summary>
    private List<FriendBuffModel> friendBuffArray = new List<FriendBuffModel>();

    /// <summary>
    /// ボーナス
	/// </summary>
    private List<BonusModel> bonusModelList = new List<BonusModel>();

    /// <summary>
    /// ボイス
    /// </summary>
    private Dictionary<int, MpYellMasterModel> yellDic = new Dictionary<int, MpYellMasterModel>(
		16,//エピソード総数の想定値
		UnityUtility.IntComparer
	);

    /// <summary>
    /// マルチイベント日程(今やってるイベントだけ)
    /// </summary>
    private Dictionary<int, MpEventDateMasterModel> mpEvtDateDic = new Dictionary<int, MpEventDateMasterModel>(
		4,//イベント総数の想定値
		UnityUtility.IntComparer
	);

    /// <summary>
    /// Operation types this class handles on success. The order must match ok_actions exactly,
    /// because WWWSuccess uses the index of a match in this array to pick the handler.
    /// </summary>
    private Type[] ok_types = new Type[]
	{
		typeof(WWWAssetBundleOperation),
		typeof(WWWLargeUnitOperation),
		typeof(WWWLUnitOptOperation),
		typeof(WWWLargeSkillOperation),
		typeof(WWWDungeonOperation),
		typeof(WWWDungeonMasterOperation),
		typeof(WWWUnitMasterOperation),
		typeof(WWWMissionMasterOperation),
		typeof(WWWDungeonInfoMasterOperation),
		typeof(WWWMpEventGetOperation),
		typeof(WWWAllMasterOperation),
		typeof(WWWMpMasterOperation),
		typeof(WWWMpEventRewardMasterOperation),
		typeof(WWWAssetBundleMasterOperation),
		typeof(WWWMpAssetBundleMasterOperation),
	};

    /// <summary>
    /// Handlers parallel to ok_types. WWWSuccess rebuilds this array on every call.
    /// </summary>
    private Action<WWWOperation>[] ok_actions;
	/// <summary>
	/// Callback for the batch currently started by this class. Complete invokes it on failure, and
	/// on success when no nextAction is pending.
	/// </summary>
	private Action<WWW_RESULT, WWW_ERROR_CODE> complited;
	/// <summary>
	/// A one-shot step that Complete runs instead of complited after a successful batch. It is
	/// cleared before it runs, so it never runs twice.
	/// </summary>
	private Action nextAction;

	#endregion
	#endregion

	#region Methods

	public void Dispose()
	{

	}

    /// <summary>
    /// Records the version of a disk-cached master table in SaveManager, so that later requests can
    /// report what is already cached.
    /// </summary>
    private void UpdateVersion(int version, MasterCache.Type _type) {
        SaveManager.Instance.SetCacheVersion(version, _type);
    }

    /// <summary>
    /// Records the cached version for one dungeon type. Callers open the dungeon writer first.
    /// </summary>
    private void UpdateDungVersion(GameUtility.DungeonType _type, int version) {
        SaveManager.Instance.SetDungMasterVersion(_type, version);
    }
    
    /// <summary>
    /// Drops all on-demand boss data. Clearing cachedUnitDic as well forces the next UnitDictionary
    /// read to rebuild the merged map from unitDictionary alone.
    /// </summary>
    public void ClearBossesDictionaries() {
        lUnitOptDictionary.Clear();
        largeSkillDictionary.Clear();
        largeUnitDictionary.Clear();
        cachedUnitDic.Clear();
    }

	/// <summary>
	/// Forces a full master refresh. It zeroes the in-memory versions and every saved cache
	/// version, drops promo and boss data and the map cache, then zeroes each dungeon type's
	/// version inside the dungeon writer.
	/// </summary>
	public void OnUpdateAllMaster()
	{		
		versions.SetZero();
        
        ClearPromoDungeons();
        ClearBossesDictionaries();

        // Resets the saved version for cache type values 0 through 24 in turn.
        for (int i = 0; i < 25; i++)
        {
            UpdateVersion(0, (MasterCache.Type)i);
        }
        
        DeleteMpEventMapCache();

		// The dungeon version writes share one writer session. Any exception deletes the dungeon
		// master data on disk, so a half-updated dungeon cache is never kept.
		try {
			SaveManager.Instance.OpenDungWriter();
			UpdateDungVersion(GameUtility.DungeonType.Tutorial, 0);
			UpdateDungVersion(GameUtility.DungeonType.Normal, 0);
			UpdateDungVersion(GameUtility.DungeonType.Technical, 0);
			UpdateDungVersion(GameUtility.DungeonType.Challenge, 0);
			UpdateDungVersion(GameUtility.DungeonType.Extra, 0);        
			UpdateDungVersion(GameUtility.DungeonType.Mp, 0);
			SaveManager.Instance.CloseDungWriter();
		} catch(Exception ex) {
			SaveManager.Instance.DeleteDungMasterData();
			SaveManager.Instance.SaveErrorLog(TAG, string.Format("UpdateMasterData \nStackTrace: {0}", ex.StackTrace), WWW_ERROR_CODE.DiskSaveErr);
			GameUtility.Assert(false, TAG, ex.ToString());

		}
    }

    /// <summary>
    /// Queues the master requests that run at startup. Each SetOperation call enqueues a new
    /// operation owned by this object, and WWWSuccess routes its result to the matching setter.
    /// </summary>
    public void SetMasterOperation(WWWManagerDelegate mgrTarget)
	{
		//Dungeon情報
		SetOperation<WWWDungeonMasterOperation>(mgrTarget);
		//Unit設定
		SetOperation<WWWUnitMasterOperation>(mgrTarget);
		//ミッション
		SetOperation<WWWMissionMasterOperation>(mgrTarget);
		// The all-master response carries skills, badges, abilities, purchases, asset bundle lists
		// and the battle parameters handled by SetAllMasterData.
		SetOperation<WWWAllMasterOperation>(mgrTarget);
		//マルチデータ
		SetOperation<WWWMpEventGetOperation>(mgrTarget);
		SetOperation<WWWMpMasterOperation>(mgrTarget);
		SetOperation<WWWMpEventRewardMasterOperation>(mgrTarget);
	}

	/// <summary>
	/// Queues the data needed to enter a game. Dungeon info is always requested, the friend buff
	/// request only when isGvm is true, and large units only for ids not already known.
	/// </summary>
	public void SetGameMasterOperation(List<int> ids, bool isGvm, WWWManagerDelegate mgrTarget)
	{
		
		//DungeonInfo設定
		SetOperation<WWWDungeonInfoMasterOperation>(mgrTarget);

		// WWWGvmFriendBuffOperation is absent from ok_types, so WWWSuccess runs no handler here
		// for its result.
		if(isGvm) {
			SetOperation<WWWGvmFriendBuffOperation>(mgrTarget);
		}

		//Unit情報設定
		SetLargeUnitMasterOperation(ids, isGvm, mgrTarget);
	}

	/// <summary>
	/// Splits the requested unit ids into those with no unit master and those with no large-unit
	/// option data, then queues one request for each non-empty group. isGvm is not read. Null or
	/// empty ids queue nothing.
	/// </summary>
	public void SetLargeUnitMasterOperation(List<int> ids, bool isGvm,  WWWManagerDelegate mgrTarget)
	{
		// 一覧にない

		list_SetLargeUnitMasterOperation.Clear();
		// Both buffers are instance fields reused on every call and handed to the operations'
		// Build calls.
		optList_SetLargeUnitMasterOperation.Clear();

		if (null != ids && ids.Count > 0)
		{
			for (int i = 0; i < ids.Count; i++)
			{
				var unitId = ids[i];
				// GetUnit checks both regular and large units, so only ids found in neither are
				// fetched.
				var unitMaster = GetUnit(unitId);
				if (null == unitMaster)
				{
					list_SetLargeUnitMasterOperation.Add(unitId);
				}
				// Checked independently of the unit master, so a unit whose master is cached but
				// whose option data is missing still gets its option request.
				var lopt = GetLUnitOpt(unitId);
				if(null == lopt) {
					//キャッシュに母艦のデータが ないなら値を入れておいて取得しに行く
					optList_SetLargeUnitMasterOperation.Add(unitId);
				}
			}
			if (0 < list_SetLargeUnitMasterOperation.Count)
			{
				SetLargeUnitOperation(mgrTarget, list_SetLargeUnitMasterOperation);
			}
			if(0 < optList_SetLargeUnitMasterOperation.Count) {
				SetLargeUnitOptOperation(mgrTarget, optList_SetLargeUnitMasterOperation);
			}
		}
	}
	/// <summary>
	/// Queues a large-unit request only for ids that have no unit master yet. It changes the
	/// caller's list in place: every already known id is removed from ids.
	/// </summary>
	public void UpdateLargeUnitData(List<int> ids, WWWManagerDelegate mgrTarget)
	{
		// 一覧にない

		if (null != ids && ids.Count > 0)
		{
			// Iterates from the end so that RemoveAt does not shift entries that have not been
			// visited yet.
			for (int i = ids.Count - 1; i >= 0; i--)
			{
				var unitId = ids[i];
				var unitMaster = GetUnit(unitId);
				if (null != unitMaster)
				{
					ids.RemoveAt(i);
				}
			}

			// When every id is already known, the emptied list is left with the caller and nothing
			// is queued.
			if(0 == ids.Count) {
				return;
			}

			SetLargeUnitOperation(mgrTarget, ids);
		}
	}

    /// <summary>
    /// Collects every skill referenced by the large-unit option data of the given units and queues
    /// a single large-skill request for them. Units without option data contribute nothing.
    /// </summary>
    public void UpdateLargeSkillData(List<int> units, WWWManagerDelegate mgrTarget) {
        if(null == units || units.Count < 1) {
            return;
        }

        // Ids from all units go into one shared list, and SetList keeps it free of duplicates.
        checkedSkill.Clear();

		for(int i=0; i <units.Count; i++) {
			var unitId = units[i];
			var masterModel = GetLUnitOpt(unitId);
			if(null != masterModel) {
				// KeySkill
				SetList(masterModel.fAtkSkill, checkedSkill);
				// A second skill id of 0 means none. SetList would drop it anyway, since ids below
				// 1 are skipped.
				if(0 != masterModel.fAtkSkill_2nd) {
					SetList(masterModel.fAtkSkill_2nd, checkedSkill);
				}

				// Each option model holds Count indexed entries, and both Skill(l) and Skill2(l)
				// of each entry are collected.
				var opts = masterModel.GetOptModels();
				if(null != opts && 0 < opts.Length) {
					for(int j=0; j < opts.Length; j++) {
						var opt = opts[j];
						for(int l=0; l < opt.Count; l++) {
							SetList(opt.Skill(l), checkedSkill);
							if(0 != opt.Skill2(l)) {
								SetList(opt.Skill2(l), checkedSkill);
							}
						}
					}
				}
                // One-time entries add their skill and, when present, their second skill.
                if(null != masterModel.oneTimes) {
                    for(int j=0; j < masterModel.oneTimes.Length; j++) {
                        var opt = masterModel.oneTimes[j];
                        SetList(opt.skill, checkedSkill);
                        if(0 != opt.skill_2nd) {
                            SetList(opt.skill_2nd, checkedSkill);
                        }
                    }
                }
			}
		}
        if(0 < checkedSkill.Count) {
            SetLargeSkillOperation(mgrTarget, checkedSkill);
        }
    }

    /// <summary>
    /// Adds id only when it is at least 1 and not already listed. For example, adding 5, 5 and 0 to
    /// an empty list leaves just [5]. Contains is a linear scan, which stays cheap for the small
    /// lists used here.
    /// </summary>
    private void SetList(int id, List<int> list) {
        if(id < 1 || null == list || list.Contains(id)) {
            return;
        }
        list.Add(id);
    }

    /// <summary>
    /// Returns -1 for a rarity that SetUnitFrameSpriteId never registered.
    /// </summary>
    public int GetUnitFrameSpriteId(int rarity) {
        return UnityUtility.GetValue(this.unitFrameDic, rarity, -1);
    }
    public void SetUnitFrameSpriteId(int rarity, int spriteId) {
        this.unitFrameDic[rarity] = spriteId;
    }

    /// <summary>
    /// Sets the frame sprite for a jewel type. The sprite id is looked up by name only the first
    /// time a jewel type is seen, through the sprite passed in on that call, and the stored id is
    /// reused afterwards.
    /// </summary>
    public void SetJewelFrameSprite(tk2dBaseSprite sprite, int jewelType) {
        int spriteId = -1;
        // On a cache miss, Exp, SubAttr and Badge each have their own frame name, and every other
        // jewel type shares the default frame.
        if(!this.jewelFrameDic.TryGetValue(jewelType, out spriteId)) {
            switch((JewelType)jewelType) {
            case JewelType.Exp:
                spriteId = sprite.GetSpriteIdByName("mmg_flame01");
                break;
            case JewelType.SubAttr:
                spriteId = sprite.GetSpriteIdByName("mmg_flame02");
                break;
            case JewelType.Badge:
                spriteId = sprite.GetSpriteIdByName("mmg_flame04");
                break;
            default:
                spriteId = sprite.GetSpriteIdByName("mmg_flame03");
                break;
            }
            // Add is only reached on a miss, so it cannot throw on a duplicate key.
            this.jewelFrameDic.Add(jewelType, spriteId);
        }
        sprite.spriteId = spriteId;
    }

    /// <summary>
    /// Same memo scheme as SetJewelFrameSprite, but for mask sprites, whose names carry a "_d"
    /// suffix.
    /// </summary>
    public void SetJewelMaskSprite(tk2dBaseSprite sprite, int jewelType) {
        int spriteId = -1;
        if(!this.jewelMaskDic.TryGetValue(jewelType, out spriteId)) {
            switch((JewelType)jewelType) {
            case JewelType.Exp:
                spriteId = sprite.GetSpriteIdByName("mmg_flame01_d");
                break;
            case JewelType.SubAttr:
                spriteId = sprite.GetSpriteIdByName("mmg_flame02_d");
                break;
            case JewelType.Badge:
                spriteId = sprite.GetSpriteIdByName("mmg_flame04_d");
                break;
            default:
                spriteId = sprite.GetSpriteIdByName("mmg_flame03_d");
                break;
            }
            this.jewelMaskDic.Add(jewelType, spriteId);
        }
        sprite.spriteId = spriteId;
    }

    /// <summary>
    /// Assigns the attribute icon. Attr.None leaves the sprite untouched.
    /// </summary>
    public void SetAttrSprite(tk2dBaseSprite sprite, GameUtility.Attr attr) {
        if(attr == GameUtility.Attr.None) {
            return;
        }
        int spriteId = -1;
        if(!this.attrDic.TryGetValue((int)attr, out spriteId)) {
            // The sprite number is the attribute value plus one, zero-padded to two digits. For
            // example, an attribute value of 2 gives "mg_izo_03".
            var name = string.Format("mg_izo_{0:D2}", (int)attr+1);
            spriteId = sprite.GetSpriteIdByName(name);
            this.attrDic.Add((int)attr, spriteId);
        }
        sprite.spriteId = spriteId;
    }

    private List<DungeonMasterModel> TutorialDungeonList
	{
		get { return tutorialDungeonList; }
	}

	/// <summary>
	/// Built from the list only while the dictionary is empty. An empty list therefore rescans on
	/// every read and stays empty, and a duplicate id in the list makes Add throw.
	/// </summary>
	private Dictionary<int, DungeonMasterModel> TutorialDungeonDictionary
	{
		get
		{
			if (tutorialDungeonDictionary.Count < 1)
			{
				foreach(DungeonMasterModel model in tutorialDungeonList)
				{
					tutorialDungeonDictionary.Add(model.id, model);
				}
			}
			return tutorialDungeonDictionary;
		}
	}

	private List<DungeonMasterModel> DungeonList
	{
		get { return dungeonList; }
	}

	/// <summary>
	/// The dungeon handlers clear this dictionary together with its list, which makes the next read
	/// rebuild it from the new list.
	/// </summary>
	private Dictionary<int, DungeonMasterModel> DungeonDictionary
	{
		get
		{
			if (dungeonDictionary.Count < 1)
			{
				for(int i = 0; i < dungeonList.Count; ++i)
				{
					DungeonMasterModel model = dungeonList[i];
					dungeonDictionary.Add(model.id, model);
				}
			}
			return dungeonDictionary;
		}
	}
	public List<DungeonMasterModel> SpecialDungeonList
	{
		get { return specialDungeonList; }
	}

	/// <summary>
	/// This property and its siblings follow the same empty-means-rebuild rule as
	/// DungeonDictionary.
	/// </summary>
	public Dictionary<int, DungeonMasterModel> SpecialDungeonDictionary
	{
		get
		{
			if (specialDungeonDictionary.Count < 1)
			{
				for(int i = 0; i < specialDungeonList.Count; ++i)
				{
					DungeonMasterModel model = specialDungeonList[i];
					specialDungeonDictionary.Add(model.id, model);
				}
			}
			return specialDungeonDictionary;
		}
	}

	public List<DungeonMasterModel> GuerrillaDungeonList
	{
		get { return guerrillaDungeonList; }
	}

	public Dictionary<int, DungeonMasterModel> GuerrillaDungeonDictionary
	{
		get
		{
			if (guerrillaDungeonDictionary.Count < 1)
			{
				for (int i = 0; i < guerrillaDungeonList.Count; ++i)
				{
					DungeonMasterModel model = guerrillaDungeonList[i];
					guerrillaDungeonDictionary.Add(model.id, model);
				}
			}
			return guerrillaDungeonDictionary;
		}
	}

	public List<DungeonMasterModel> TechnicalDungeonList
	{
		get { return technicalDungeonList; }
	}

	public Dictionary<int, DungeonMasterModel> TechnicalDungeonDictionary
	{
		get
		{
			if (technicalDungeonDictionary.Count < 1)
			{
				for(int i = 0; i < technicalDungeonList.Count; ++i)
				{
					DungeonMasterModel model = technicalDungeonList[i];
					technicalDungeonDictionary.Add(model.id, model);
				}
			}
			return technicalDungeonDictionary;
		}
	}

	/// <summary>
	/// True once at least one technical dungeon has been applied.
	/// </summary>
	public bool HasTechnical {
		get { return 0 < technicalDungeonList.Count; }
	}

	public List<DungeonMasterModel> ChallengeDungeonList
	{
		get { return challengeDungeonList; }
	}

	public Dictionary<int, DungeonMasterModel> ChallengeDungeonDictionary
	{
		get
		{
			if (challengeDungeonDictionary.Count < 1)
			{
				for(int i = 0; i < challengeDungeonList.Count; ++i)
				{
					DungeonMasterModel model = challengeDungeonList[i];
					challengeDungeonDictionary.Add(model.id, model);
				}
			}
			return challengeDungeonDictionary;
		}
	}

	public bool HasChallenge {
		get { return 0 < challengeDungeonList.Count; }
	}

	public List<DungeonMasterModel> ExtraDungeonList
	{
		get { return extraDungeonList; }
	}

	public Dictionary<int, DungeonMasterModel> ExtraDungeonDictionary {
		get
		{
			if (extraDungeonDictionary.Count < 1)
			{
				foreach (var extraDungeon in extraDungeonList)
				{
					extraDungeonDictionary.Add(extraDungeon.id, extraDungeon);
				}
			}
			return extraDungeonDictionary;
		}
	}

    /// <summary>
    /// Unlike the other categories, the promo dictionary is not built lazily; it is maintained
    /// together with the list when promo data arrives.
    /// </summary>
    public List<DungeonMasterModel> PromoDungeonList { get { return this.promoDungeonList; } }
    public Dictionary<int, DungeonMasterModel> PromoDungeonDictionary {
        get { return this.promoDungeonDictionary; }
    }
    public DungeonMasterModel GetPromoDungeon(int dungId) {
        return UnityUtility.GetValue(this.promoDungeonDictionary, dungId);
    }
    /// <summary>
    /// Reports whether every requested promo id is already held. A null or empty request counts as
    /// cached, and one missing id makes the result false.
    /// </summary>
    public bool CachedPromoDungeons(IList<int> dungs) {
        if(null == dungs || 0 == dungs.Count) {
            return true;
        }
        for(int i=0; i < dungs.Count; i++) {
            int id = dungs[i];
            if(!this.promoDungeonDictionary.ContainsKey(id)) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Only ever called from OnUpdateAllMaster in this class, so promo dungeons survive normal
    /// master refreshes.
    /// </summary>
    private void ClearPromoDungeons() {
        this.promoDungeonList.Clear();
        this.promoDungeonDictionary.Clear();
    }

    public List<DungeonMasterModel> RewardDungeonList { get { return this.rewardDungeonList; } }
    /// <summary>
    /// Built from the reward list while empty. The Reward handler clears both the list and the
    /// dictionary on every update.
    /// </summary>
    public Dictionary<int, DungeonMasterModel> RewardDungeonDictionary { 
        get {
            if(this.rewardDungeonDictionary.Count < 1) {
                for(int i=0; i < this.rewardDungeonList.Count; i++) {
                    var dung = this.rewardDungeonList[i];
                    this.rewardDungeonDictionary.Add(dung.id, dung);
                }
            }
            return this.rewardDungeonDictionary; 
        }
    }
    public DungeonMasterModel GetRewardDungeon(int dungId) {
        return UnityUtility.GetValue(this.RewardDungeonDictionary, dungId);
    }

	public List<DungeonMasterModel> Mp1x1DungeonList { get { return this.mp1x1DungeonList; } }
	public Dictionary<int, DungeonMasterModel> Mp1x1DungeonDictionary { 
		get {
			if(this.mp1x1DungeonDictionary.Count < 1) {
				for(int i=0; i < this.mp1x1DungeonList.Count; i++) {
					var dung = this.mp1x1DungeonList[i];
					this.mp1x1DungeonDictionary.Add(dung.id, dung);
				}
			}
			return this.mp1x1DungeonDictionary; 
		}
	}
	public DungeonMasterModel GetMp1x1Dungeon(int dungId) {
		return UnityUtility.GetValue(this.Mp1x1DungeonDictionary, dungId);
	}

	/// <summary>
	/// Returns the live list for a type, so callers see later updates. A type without a case gets a
	/// new empty list on each call.
	/// </summary>
	public List<DungeonMasterModel> GetDungeonList(GameUtility.DungeonType type)
	{
		switch(type)
		{
		case GameUtility.DungeonType.Normal:				return DungeonList;
		case GameUtility.DungeonType.Special:				return SpecialDungeonList;
		case GameUtility.DungeonType.Tutorial:				return TutorialDungeonList;
		case GameUtility.DungeonType.Guerrilla:				return GuerrillaDungeonList;
		case GameUtility.DungeonType.Technical:				return TechnicalDungeonList;
		case GameUtility.DungeonType.Challenge:				return ChallengeDungeonList;
		case GameUtility.DungeonType.Extra:					return ExtraDungeonList;
        case GameUtility.DungeonType.Promo:					return PromoDungeonList;
        case GameUtility.DungeonType.Reward:                return RewardDungeonList;
		case GameUtility.DungeonType.Mp:					return Mp1x1DungeonList;
		}
		// Fallback for types not listed above; the result is never null.
		return new List<DungeonMasterModel>();
	}

	/// <summary>
	/// Searches the categories in a fixed order and returns the first match, so an id present in
	/// two categories resolves to the earlier one (tutorial first, Mp last). Returns null when no
	/// category holds the id.
	/// </summary>
	public DungeonMasterModel GetDungeon(int dungeonId, bool isTrade = false)
	{
        if(TutorialDungeonDictionary.ContainsKey(dungeonId)) {
            return TutorialDungeonDictionary[dungeonId];
        }
        if(DungeonDictionary.ContainsKey(dungeonId)) {
			return DungeonDictionary[dungeonId];
		}
        if(SpecialDungeonDictionary.ContainsKey(dungeonId)) {
			return SpecialDungeonDictionary[dungeonId];
		}

		if (GuerrillaDungeonDictionary.ContainsKey(dungeonId))
		{
			return GuerrillaDungeonDictionary[dungeonId];
		}
		if (TechnicalDungeonDictionary.ContainsKey(dungeonId))
		{
			return TechnicalDungeonDictionary[dungeonId];
		}
		if(ChallengeDungeonDictionary.ContainsKey(dungeonId)) {
			return ChallengeDungeonDictionary[dungeonId];
		}
		if (ExtraDungeonDictionary.ContainsKey(dungeonId)) {
			return ExtraDungeonDictionary[dungeonId];
		}
        if (PromoDungeonDictionary.ContainsKey(dungeonId)) {
            return PromoDungeonDictionary[dungeonId];
        }
        if(RewardDungeonDictionary.ContainsKey(dungeonId)) {
            return RewardDungeonDictionary[dungeonId];
        }
		if(Mp1x1DungeonDictionary.ContainsKey(dungeonId)) {
			return Mp1x1DungeonDictionary[dungeonId];
		}
		return null;
	}

	/// <summary>
	/// Finds the dungeon that owns a floor by scanning every floor of every dungeon type. Ids below
	/// 1 return null immediately, and the first match in type order wins.
	/// </summary>
	public DungeonMasterModel GetDungeonFromFloor(int floorId)
	{
		if(floorId < 1) {
            return null;
		}
		// Walks the type values from Normal up to, but not including, Max, casting to int because
		// the loop variable is the enum.
		for (var type = GameUtility.DungeonType.Normal; (int)type < (int)GameUtility.DungeonType.Max; ++type)
		{
			var dungeonList = GetDungeonList(type);
			if(null == dungeonList) {continue;}

			for (int k = 0; k < dungeonList.Count; ++k)
			{
				var dungeonModel = dungeonList[k];
				if(null == dungeonModel.floors) {continue;}

				for (int l = 0; l < dungeonModel.floors.Length; ++l)
				{
					FloorMasterModel tmpFloorModel = dungeonModel.floors[l];
					if (tmpFloorModel.id == floorId)
					{
                        return dungeonModel;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Lists the distinct monsters on a dungeon's floors, capped at ten ids. Units with a master
	/// are ordered by CoinDungeonSorter reversed; ids with no master, taken as large bosses, follow
	/// in ascending order. An unknown dungeon gives an empty array.
	/// </summary>
	public int[] GetDungeonUnitIds(int dungeonId)
	{
		var dungeonModel = GetDungeon(dungeonId);
		if (null == dungeonModel)
		{
			return new int[0];
		}

		var unitIds = new List<int>();
		for (int l = 0; null != dungeonModel.floors && l < dungeonModel.floors.Length; ++l)
		{
			FloorMasterModel tmpFloorModel = dungeonModel.floors[l];
			if (null != tmpFloorModel.monsters)
			{
                for (int m = 0; m < tmpFloorModel.monsters.Length; ++m)
                {
                    int unitId = tmpFloorModel.monsters[m];
					// GameUtility.INVALID_UNIT_ID entries are skipped, so they never appear in the
					// result.
					if(GameUtility.INVALID_UNIT_ID == unitId) {//INVALID_UNIT_ID == 魔女
						continue;
					}
                    if(!unitIds.Contains(unitId))
					{
                        unitIds.Add(unitId);
                    }
                }
			}
		}

		List<int> resultList = new List<int>();
		List<UnitModel> unitList = new List<UnitModel>();
		for (int l = 0; l < unitIds.Count; ++l)
		{
			int unitId = unitIds[l];

			var unitMaster = GetUnit(unitId);
			// No master means the id is treated as a large boss. It is kept by id only and is
			// never dropped by the cap.
			if (null == unitMaster)
			{//リソースないってことは users にも ないので大型ボス
				resultList.Add(unitId);
				continue;
			}
			var model = UnitModel.GetUnitModel(unitMaster);
            unitList.Add(model);
		}

		// 統一ソートを使うので
		resultList.Sort();
		// Regular units are trimmed from the end of this sorted order, so the trimmed ones are
		// those that come last in CoinDungeonSorter's order.
		unitList.Sort(SortUtility.CoinDungeonSorter);
		// This counts how many regular units exceed the cap of ten. For example, 3 bosses and 9
		// regular units give restCount 2, so the range starting at index 7 is removed and 7
		// regular units plus 3 bosses remain.
		int restCount = Math.Max(resultList.Count + unitList.Count - 10, 0);
		if (0 < restCount)
		{
			unitList.RemoveRange(10 - resultList.Count, restCount);
		}

		// 前の人は 攻撃が弱い順でしたので 逆順にします
		unitList.Reverse();
		// The sorted list is reversed before the ids are copied out, so the first id is the unit
		// that was last in sort order.
		List<int> orderedIds = new List<int>();
		for (int  i = 0; i < unitList.Count; i++)
		{
			orderedIds.Add(unitList[i].id);
		}

		// Bosses go after the regular units, in ascending id order.
		orderedIds.AddRange(resultList);

		return orderedIds.ToArray();
	}

    /// <summary>
    /// Replaces the floor limitation map from the dungeon response. Add throws on a repeated
    /// floor_id, and since this runs inside SetDungeonData's try block, that throw makes the
    /// dungeon disk data be deleted.
    /// </summary>
    private void SetFloorLimitationData(DungeonsModel dungeonsModel) {
        floorLimitationDictionary.Clear();

        if(null != dungeonsModel.floor_limitations) {
            FloorLimitation[] floorLimitations = dungeonsModel.floor_limitations;
            for(int i = 0; i < floorLimitations.Length; ++i) {
                floorLimitationDictionary.Add(floorLimitations[i].floor_id, floorLimitations[i]);
            }
        }
    }

    /// <summary>
    /// Returns null for floors that have no limitation.
    /// </summary>
    public FloorLimitation GetFloorLimitation(int floorId) {
        if(floorLimitationDictionary.ContainsKey(floorId)) {
            return floorLimitationDictionary[floorId];
        } else {
            return null;
        }
    }

	/// <summary>
	/// Rebuilds the owned-unit ability flags only when a refresh was requested, and returns the
	/// same helper instance every time.
	/// </summary>
	private UnitAbilityHelper AbilityBringHelper {
		get {
			if(requestAbiBringerUpdate) {
				UpdateAbiBringer();
				requestAbiBringerUpdate = false;
			}
			return abilityBringHelper;
		}
	}
	/// <summary>
	/// Rebuilt whenever the helper is all zero. If the unlocked album units carry no abilities at
	/// all, the scan therefore repeats on every read.
	/// </summary>
	private UnitAbilityHelper AlbumAbilityHolder {
		get {
			if (albumAbilityHolder.IsAllZero()) {
				var user = UserManager.Instance.User;
				for(int i = 0, count = unitList.Count; i < count; i++) {
					var unit = unitList[i];
					if(!unit.IsAlbum) {continue;}

					// Only unlocked album units contribute. Each ability is looked at only when
					// the one before it is set, so an ability1 of -1 skips ability2 and ability3
					// as well.
					if(user.IsUnitUnlocked(unit.id)) {
						if(unit.ability1 != -1) {
							albumAbilityHolder.On(unit.ability1);
							if(unit.ability2 != -1) {
								albumAbilityHolder.On(unit.ability2);
								if(unit.ability3 != -1) {
									albumAbilityHolder.On(unit.ability3);
								}
							}
						}
						// For awaken-dash units, the abilities of the awakened form found through
						// GetAwakenUnit are added with the same chained rule.
						if(unit.IsAwakenDash) {
							unit = Instance.GetAwakenUnit(unit.id);
							if(null != unit && unit.ability1 != -1) {
								albumAbilityHolder.On(unit.ability1);
								if(unit.ability2 != -1) {
									albumAbilityHolder.On(unit.ability2);
									if(unit.ability3 != -1) {
										albumAbilityHolder.On(unit.ability3);
									}
								}
							}
						}
					}

				}
			}
			return albumAbilityHolder;					 
		}
	}

	/// <summary>
	/// Call after the player's unit box changes so that the next HasAbiBringerInMonsBox reflects
	/// it.
	/// </summary>
	public void NeedRefreshAbiBringer() {
		requestAbiBringerUpdate = true;
	}
	/// <summary>
	/// Collects abilities from the user's owned units, plus the awakened master's abilities for
	/// awaken-dash units. A null unit list leaves the helper cleared.
	/// </summary>
	private void UpdateAbiBringer() {
		abilityBringHelper.Clear();

		var models = UserManager.Instance.User.Units;
		if(null == models) {
			return;
		}

		for(int i = 0; i < models.Count; i++) {
			var model = models[i];
			if(model.Ability1 != -1) {
				abilityBringHelper.On(model.Ability1);
				if(model.Ability2 != -1) {
					abilityBringHelper.On(model.Ability2);
					if(model.Ability3 != -1) {
						abilityBringHelper.On(model.Ability3);
					} 
				}
			}
			// The unit master's abilities are used here, not the owned model's, because the
			// awakened form's abilities come from GetAwakenUnit.
			if(model.isAwakenDashUnit) {
				var unitMaster = GetAwakenUnit(model.id);
				if(null != unitMaster && unitMaster.ability1 != -1) {
					abilityBringHelper.On(unitMaster.ability1);
					if(unitMaster.ability2 != -1) {
						abilityBringHelper.On(unitMaster.ability2);
						if(unitMaster.ability3 != -1) {
							abilityBringHelper.On(unitMaster.ability3);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Checks whether any owned unit has an ability in the given group. GetAbilityGroup returns
	/// null for group 0 or an unknown group, and that null is passed straight to IsEnableOr.
	/// </summary>
	public bool HasAbiBringerInMonsBox(Defs.AbilityGroup abilityGroup) {
        return this.AbilityBringHelper.IsEnableOr(this.GetAbilityGroup((int)abilityGroup));
	}

	/// <summary>
	/// Same check as above, but against unlocked album units.
	/// </summary>
	public bool HasAbiHolderInAlbum(Defs.AbilityGroup abilityGroup) {
		return this.AlbumAbilityHolder.IsEnableOr(this.GetAbilityGroup((int)abilityGroup));
	}
	public void ClearAlbumAbilityHolder() {
		this.albumAbilityHolder.Clear();
	}

    #region ユニット
    /// <summary>
    /// Builds a new list on every call: the regular units in seq order followed by the large units
    /// in dictionary order. Loops over it allocate a copy each time.
    /// </summary>
    public List<UnitMasterModel> UnitList {
        get {
            var results = new List<UnitMasterModel>(this.unitList);
            results.AddRange(largeUnitDictionary.Values);
            return results;
        }
    }

	/// <summary>
	/// Returns the merged id map of regular and large units. It refills unitDictionary from
	/// unitList when empty, then rebuilds cachedUnitDic whenever its size differs from the combined
	/// size of the two sources.
	/// </summary>
	private Dictionary<int, UnitMasterModel> UnitDictionary
	{
		get
		{
			// Rebuilding unitDictionary also resets cachedUnitDic, so stale large-unit entries are
			// dropped along with it.
			if (unitDictionary.Count < 1)
			{
				cachedUnitDic.Clear();
				for (int i = 0; i < unitList.Count; ++i)
				{
					UnitMasterModel unitModel = unitList[i];
					unitDictionary.Add(unitModel.id, unitModel);
					cachedUnitDic[unitModel.id] = unitDictionary[unitModel.id];
				}
			}

            // For example, 100 regular units with 3 newly merged large units leaves cachedUnitDic
            // at 100 against an expected 103, so the large units are copied in. The size
            // comparison assumes that no id appears in both sources.
            if(cachedUnitDic.Count != (largeUnitDictionary.Count + unitDictionary.Count)) {
                // A size that differs from the regular dictionary alone means the cache is out of
                // step, so it is rebuilt from the regular units before the large units are added
                // back.
                if(cachedUnitDic.Count != unitDictionary.Count) {
                    cachedUnitDic.Clear();
                    foreach(var key in unitDictionary.Keys) {
                        cachedUnitDic[key] = unitDictionary[key];
                    }
                }
                foreach(var key in largeUnitDictionary.Keys) {
                    cachedUnitDic[key] = largeUnitDictionary[key];
                }
            }
			return cachedUnitDic;
		}
	}

	/// <summary>
	/// Looks in both regular and large units through the merged map, and returns null when neither
	/// holds the id.
	/// </summary>
	public UnitMasterModel GetUnit(int id)
	{
		return UnityUtility.GetValue(UnitDictionary, id);
	}
	/// <summary>
	/// Reads only the large-unit map and skips the merge logic.
	/// </summary>
	public UnitMasterModel GetLargeUnit(int id) {
		return UnityUtility.GetValue(largeUnitDictionary, id);
	}

	/// <summary>
	/// Maps a gupm value to the evolved unit, built from every unit while the map is empty.
	/// Awaken-type units are left out, and when two units share a gupm the later one wins.
	/// </summary>
	private Dictionary<int, UnitMasterModel> UnitEvolutionDictionary {
		get {
			if (unitEvolutionDictionary.Count < 1)
			{
				foreach (var unitModel in UnitList)
				{
                    // Awakened evolutions are indexed separately in UnitAwakenDictionary.
                    if(UnitUtility.IsEvolved(unitModel) && !UnitUtility.IsAwakenType(unitModel)) {
                        unitEvolutionDictionary[unitModel.gupm] = unitModel;
                    }
				}
			}
			return unitEvolutionDictionary;
		}
	}

	public UnitMasterModel GetEvolutionUnit(int id) {
		return UnityUtility.GetValue(UnitEvolutionDictionary, id);
	}

	public bool IsUnitEvolutable(int id) {
		return UnitEvolutionDictionary.ContainsKey(id);
	}

	/// <summary>
	/// Maps a gupm value to its evolved awaken-dash unit. It is built on first use and reset to
	/// null by SetUnitData.
	/// </summary>
	private Dictionary<int, UnitMasterModel> UnitAwakenDashDictionary {
		get {
			if(null == unitAwakenDashDictionary) {
				unitAwakenDashDictionary = new Dictionary<int, UnitMasterModel>(UnityUtility.IntComparer);
				foreach(var unitModel in UnitList) {
					if(UnitUtility.IsEvolved(unitModel) && UnitUtility.IsAwakenDash(unitModel)) {
						unitAwakenDashDictionary[unitModel.gupm] = unitModel;
					}
				}
			}
			return unitAwakenDashDictionary;
		}
	}

	public UnitMasterModel GetAwakenDashUnit(int id) {
		return UnityUtility.GetValue(UnitAwakenDashDictionary, id);
	}

	public bool IsUnitAwakenDashAncestor(int id) {
		return UnitAwakenDashDictionary.ContainsKey(id);
	}

    /// <summary>
    /// Maps a gupm value to its awakened unit. The awaken-dash helpers look up the awakened master
    /// here.
    /// </summary>
    private Dictionary<int, UnitMasterModel> UnitAwakenDictionary {
        get {
            if(null == unitAwakenDictionary) {
                unitAwakenDictionary = new Dictionary<int, UnitMasterModel>(UnityUtility.IntComparer);
                foreach(var unitModel in UnitList) {
                    if(UnitUtility.IsAwaken(unitModel)) {
                        unitAwakenDictionary[unitModel.gupm] = unitModel;
                    }
                }
            }
            return unitAwakenDictionary;
        }
    }

    public UnitMasterModel GetAwakenUnit(int id) {
        return UnityUtility.GetValue(UnitAwakenDictionary, id);
    }

    public bool IsUnitAwakenAncestor(int id) {
        return UnitAwakenDictionary.ContainsKey(id);
    }

	/// <summary>
	/// Flags every ability carried by any unit, regular or large, from the data present at first
	/// call. Unlike the owned-unit helper, each of the three abilities is checked on its own.
	/// </summary>
	public UnitAbilityHelper GetAllAbilityFlags() {
		if(null == allAbilityHelper) {
			allAbilityHelper = new UnitAbilityHelper(105);
			foreach(var unitModel in UnitList) {
				if(unitModel.ability1 != -1) {
					allAbilityHelper.On(unitModel.ability1);
				}
				if(unitModel.ability2 != -1) {
					allAbilityHelper.On(unitModel.ability2);
				}
				if(unitModel.ability3 != -1) {
					allAbilityHelper.On(unitModel.ability3);
				}
			}
		}
		return allAbilityHelper;
	}

	/// <summary>
	/// The result reflects the large units present at first computation; SetUnitData resets it to
	/// 0, but merging new large units does not.
	/// </summary>
	public int GetAllMTypeFlags() {
		// A cached value of 0 is indistinguishable from "not computed", so an all-zero result is
		// recomputed on every call.
		if (0 == allMTypeFlags)
		{
			foreach (var unitModel in UnitList)
			{
				allMTypeFlags |= unitModel.mtype;
			}
		}
		return allMTypeFlags;
	}

	/// <summary>
	/// Built from UnitList while empty, so large units loaded before the first read are included.
	/// </summary>
	private Dictionary<int, int> UnitComboDictionary {
		get {
			if (unitComboDictionary.Count == 0)
			{
				foreach (var unitModel in UnitList)
				{
					unitComboDictionary[unitModel.Id] = unitModel.AtkComboCntMax;
				}
			}
			return unitComboDictionary;
		}
	}

	/// <summary>
	/// Returns 0 for ids that have no entry.
	/// </summary>
	public int GetUnitCombo(int unitId) {
		return UnityUtility.GetValue(UnitComboDictionary, unitId, 0);
	}
    #endregion

    #region LargeUnitOpt
    /// <summary>
    /// Returns null for unit ids whose option data has not been fetched yet.
    /// </summary>
    public LUnitOptMasterModel GetLUnitOpt(int id) {
        return UnityUtility.GetValue(this.lUnitOptDictionary, id);
    }
    #endregion

    #region Badge

    public BadgeMasterModel GetBadge(int id)
    {
        return UnityUtility.GetValue(badgeDictionary, id);
    }

    public List<BadgeMasterModel> BadgeList {
        get { return this.badgeList; }
    }

    #endregion

    #region Skill

    /// <summary>
    /// Looks only in regular skills; GetLargeSkill reads the on-demand boss skills.
    /// </summary>
    public SkillMasterModel GetSkill(int id)
	{
		return UnityUtility.GetValue(skillDictionary, id);
	}

	public SkillMasterModel GetLargeSkill(int id) {
		return UnityUtility.GetValue(largeSkillDictionary, id);
	}	


	#endregion

	#region LeaderSkill

	public LeaderSkillMasterModel GetLeaderSkill(int id)
	{
        return UnityUtility.GetValue(leaderSkillDictionary, id);
	}

	#endregion

	#region Gacha

	public List<GachaMasterModel> GachaList { get { return gachaList; } }
	/// <summary>
	/// Built while empty from the fixed list created by SetGachaData.
	/// </summary>
	public Dictionary<int, GachaMasterModel> GachaDictionary
	{
		get
		{
			if (gachaDictionary.Count < 1)
			{
				foreach (GachaMasterModel model in gachaList)
				{
					gachaDictionary.Add(model.id, model);
				}
			}
			return gachaDictionary;
		}
	}

	public List<GachaMasterModel> SpecialGachaList { get { return specialGachaList; } }
	public Dictionary<int, GachaMasterModel> SpecialGachaDictionary
	{
		get
		{
			if (specialGachaDictionary.Count < 1)
			{
				foreach (GachaMasterModel model in specialGachaList)
				{
					specialGachaDictionary.Add(model.id, model);
				}
			}
			return specialGachaDictionary;
		}
	}

	/// <summary>
	/// Any type other than Normal maps to the special list.
	/// </summary>
	public List<GachaMasterModel> GetGachaList(GameUtility.GachaType type)
	{
		return (type == GameUtility.GachaType.Normal) ? GachaList : SpecialGachaList;
	}

    /// <summary>
    /// Tries the normal gacha dictionary first and falls back to the special one, returning null
    /// when neither has the id.
    /// </summary>
    public GachaMasterModel GetGacha(int gachaId)
    {
        return UnityUtility.GetValue(GachaDictionary, gachaId) ?? UnityUtility.GetValue(SpecialGachaDictionary, gachaId);
    }
    #endregion

    #region Mission

    public List<MissionMasterModel> MissionList
    {
        get { return missionList; }
    }

    /// <summary>
    /// Built while empty. The indexer assignment means a repeated mission id keeps the later entry
    /// instead of throwing.
    /// </summary>
    public Dictionary<int, MissionMasterModel> MissionDictionary
    {
        get
        {
            if (missionDictionary.Count == 0)
            {
                for (int i = 0; i < missionList.Count; ++i)
                {
                    MissionMasterModel missionMasterModel = missionList[i];
                    missionDictionary[missionMasterModel.id] = missionMasterModel;
                }
            }
            return missionDictionary;
        }
    }

    /// <summary>
    /// Holds only the missions whose IsDaily is true. It is built once and rebuilt after
    /// SetMissionData resets it to null.
    /// </summary>
    public Dictionary<int, MissionMasterModel> DailyMissionDictionary {
        get {
            if(null == dailyMissionDictionary) {
                dailyMissionDictionary = new Dictionary<int, MissionMasterModel>(UnityUtility.IntComparer);
                for (int i = 0; i < missionList.Count; ++i)
                {
                    MissionMasterModel missionMasterModel = missionList[i];
                    if(missionMasterModel.IsDaily) {
                        dailyMissionDictionary[missionMasterModel.id] = missionMasterModel;
                    }
                }
            }
            
            return dailyMissionDictionary;
        }
    }

	/// <summary>
	/// Groups the non-group missions by type, each group sorted ascending by seq. It is built once
	/// per mission list.
	/// </summary>
	public Dictionary<GameUtility.MissionType, List<MissionMasterModel>> MissionDictionaryByType {
		get {
			if(null == missionDictionaryByType) {
				missionDictionaryByType = new Dictionary<GameUtility.MissionType, List<MissionMasterModel>>();
				for(int i=0; i < missionList.Count; i++) {
					var mission = this.missionList[i];
                  	// Group-category missions belong to events and are indexed by
                  	// EventMissionDictionaryByType instead.
                  	if(MissionHelper.IsGroupCategory(mission.type)) {// 他のイベントも存在するので group系は ここはスルー
                      continue;
                  }

					List<MissionMasterModel> missions = null;
					if(!missionDictionaryByType.ContainsKey(mission.type)) {
						missions = new List<MissionMasterModel>();
						missionDictionaryByType.Add(mission.type, missions);
					} else {
						missions = missionDictionaryByType[mission.type];
					}
					missions.Add(mission);
				}
                // The seq comparison uses subtraction. For example, seq 3 against seq 7 returns
                // -4, which puts 3 first.
                foreach(var typeMissions in missionDictionaryByType.Values) {
                    typeMissions.Sort((x, y) => {return x.seq - y.seq;});
                }
			}
            return missionDictionaryByType;
		}
	}

	/// <summary>
	/// Indexes group-category missions first by groupId and then by cid, each innermost list sorted
	/// by seq. Other mission types are left out.
	/// </summary>
	public Dictionary<int, Dictionary<int, List<MissionMasterModel>>> EventMissionDictionaryByType {
		get {
			if(null == eventMissionDictionaryByType) {
				eventMissionDictionaryByType = new Dictionary<int, Dictionary<int, List<MissionMasterModel>>>(UnityUtility.IntComparer);
				foreach(var mission in this.missionList) {
					if(!MissionHelper.IsGroupCategory(mission.type)) {// group系は ここが対象
						continue;
					}

					Dictionary<int, List<MissionMasterModel>> groupMissions = null;
					if(eventMissionDictionaryByType.ContainsKey(mission.groupId)) {
						groupMissions = eventMissionDictionaryByType[mission.groupId];
					} else {
						groupMissions = new Dictionary<int, List<MissionMasterModel>>(UnityUtility.IntComparer);
						eventMissionDictionaryByType.Add(mission.groupId, groupMissions);
					}

					List<MissionMasterModel> missions = null;
					// The cid enum is used as an int key inside each group.
					if(groupMissions.ContainsKey((int)mission.cid)) {
						missions = groupMissions[(int)mission.cid];
					} else {
						missions = new List<MissionMasterModel>();
						groupMissions.Add((int)mission.cid, missions);
					}
					missions.Add(mission);
				}

				foreach(var missionsByCid in eventMissionDictionaryByType.Values) {
					foreach(var cidMissions in missionsByCid.Values) {
						cidMissions.Sort((x, y) => {return x.seq - y.seq;});
					}
				}
			}
			return eventMissionDictionaryByType;
		}
	}

    public MissionMasterModel GetMission(int missionId) {
        return UnityUtility.GetValue(MissionDictionary, missionId);
    }

    /// <summary>
    /// Linear scan that returns the first mission with the given cid, or null.
    /// </summary>
    public MissionMasterModel GetMissionByCid(GameUtility.MissionCtrlKey cid) {
		for(int i=0; i < missionList.Count; i++) {
			var model = missionList[i];
			if(model.cid == cid) { return model; }
		}
		return null;
    }

	/// <summary>
	/// Returns the first mission the predicate accepts, in list order, or null when nothing matches
	/// or the predicate itself is null.
	/// </summary>
	public MissionMasterModel FindMission(Predicate<MissionMasterModel> filter) {
		if(null == filter) {
			return null;
		}
		for(int i=0; i < missionList.Count; i++) {
			var model = missionList[i];
			if(filter(model)) { return model; }
		}
		return null;
	}
    #endregion

	#region Field

	/// <summary>
	/// Generated awaken items take priority; the master dictionary is consulted only when
	/// AwakenItemGenerate returns null.
	/// </summary>
	public FieldItemMasterModel GetFieldItem(int id)
	{
		FieldItemMasterModel fieldItem = AwakenItemGenerate.CreateAwakenFieldItemModel(id);
		if (fieldItem == null)
		{
			fieldItem = UnityUtility.GetValue(fieldItemDictionary, id);
		}
		return fieldItem;
	}

	public FieldGimmickMasterModel GetFieldGimmick(int id)
	{
		return UnityUtility.GetValue(fieldGimmickDictionary, id);
	}

	#endregion

	#region Ability

	public AbilityMasterModel GetAbilitiyData(int abid) {
		return UnityUtility.GetValue(this.abilityDictionary, abid);
	}

	/// <summary>
	/// Returns the ability itself plus every other ability that shares one of its group ids and is
	/// held by some album unit. Results are memoized per id until abilities are reloaded, and -1
	/// returns null.
	/// </summary>
	public HashSet<int> GetAbilityAssociated(int abilityId) {
		if(abilityId == -1) {// ない場合は null 返す
			return null;
		}

		// The memo is filled at first call, so later album changes do not alter a set that has
		// already been built.
		if(!abilityAssociateSet.ContainsKey(abilityId)) {
			var set = new HashSet<int>(UnityUtility.IntComparer);
			set.Add(abilityId);
			var model = GetAbilitiyData(abilityId);

			foreach(var pair in abilityDictionary) {
				var id = pair.Key;
				if(id == abilityId) {continue;}

				var m = pair.Value;
				// Only abilities found on album units, including their awakened forms, can be
				// associated.
				if(!AlbumUnitContainsAbility(id)) {
					continue;
				}
				// A match on the first group is enough, and continue avoids testing the second
				// group for the same ability.
				if(model.GroupId1 != Defs.AbilityGroup.Empty) {
					if(model.gid_1 == m.gid_1 || model.gid_1 == m.gid_2) {
						set.Add(id);
						continue;
					}
				}
				if(model.GroupId2 != Defs.AbilityGroup.Empty) {
					if(model.gid_2 == m.gid_1 || model.gid_2 == m.gid_2) {
						set.Add(id);
					}
				}
			}

			abilityAssociateSet.Add(abilityId, set);
		}
		return abilityAssociateSet[abilityId];
	}

	/// <summary>
	/// Returns the set of ability keys in a group, or null for group 0 or a group with no members.
	/// The stored set is returned itself, so callers share it.
	/// </summary>
	public HashSet<int> GetAbilityGroup(int abilityGroupId) {
		if(abilityGroupId == 0) {
			return null;
		}

		HashSet<int> set = null;
		if(abilityGroupSet.TryGetValue(abilityGroupId, out set)) {
			return set;
		}
		return null;
	}

	#endregion

	#region Purchase

	/// <summary>
	/// Concatenates the purchase ids and the point reward ids into a new array. An id present in
	/// both appears twice.
	/// </summary>
	public string[] PurchaseList {
		get {
			var list = new List<string>();
			foreach(var key in this.purchaseDictionary.Keys) {
				list.Add(key);
			}
			if(null != this.pointRewardDictionary) {
				foreach(var key in this.pointRewardDictionary.Keys) {
					list.Add(key);
				}
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// Unknown ids give false rather than an error.
	/// </summary>
	public bool IsPromoPurchase(string _id) {
		var model = UnityUtility.GetValue(this.purchaseDictionary, _id);
		if(null == model) {
			return false;
		}
		return (model.Type == PurchaseMasterModel.PurchaseType.Promos);
	}

	public bool IsPointRewardPurchase(string _id) {
		var model = UnityUtility.GetValue(this.pointRewardDictionary, _id);
		return (null != model);
	}

	public bool IsPackagePurchase(string _id) {
		var model = UnityUtility.GetValue(this.purchaseDictionary, _id);
		if(null == model) {
			return false;
		}
		return (model.Type == PurchaseMasterModel.PurchaseType.Packages);
	}

	/// <summary>
	/// Returns the version of the first package with this asset bundle id that is in period at now,
	/// or 0 when none qualifies.
	/// </summary>
	public int GetPackageAssetVersion(int assetBundleId, DateTime now) {
		if (null == this.assetBundlePackages) {
			return 0;
		}
		for(int i=0; i < this.assetBundlePackages.Length; i++) {
			var model = this.assetBundlePackages[i];
			if(model.aid != assetBundleId) {
				continue;
			}
			if(!GameUtility.IsInPeriod(model.beginAt, model.endAt, now)) {
				continue;
			}
			return model.ver;
		}
		return 0;
	}
	/// <summary>
	/// Uses the time from WWWManager as now.
	/// </summary>
	public int GetPackageAssetVersion(int assetBundleId) {
		return this.GetPackageAssetVersion(assetBundleId, WWWManager.Instance.Now);
	}

	/// <summary>
	/// True when at least one package is in period at now.
	/// </summary>
	public bool PackageExists(DateTime now) {
		if (null == this.assetBundlePackages) {
			return false;
		}
		for(int i=0; i < this.assetBundlePackages.Length; i++) {
			var model = this.assetBundlePackages[i];
			if(model.IsInPeriod(now)) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns the latest BeginAt among packages in period at now. With none in period, it returns
	/// GameUtility.VERY_OLD_DATE_TIME, which the caller can compare against.
	/// </summary>
	public DateTime GetLastPackageUpdate(DateTime now) {
		var lastUpdate = GameUtility.VERY_OLD_DATE_TIME;
		if (null == this.assetBundlePackages) {
			return lastUpdate;
		}

		foreach(var model in assetBundlePackages) {
			if(!model.IsInPeriod(now)) {
				continue;
			}

			var beginAt = model.BeginAt;
			if(lastUpdate < beginAt){
				lastUpdate = beginAt;
			}
		}
		return lastUpdate;
	}

	#endregion

    #region 上のつづき
    /// <summary>
    /// The conjunction list is copied from the constant table once, on first request; the plain
    /// list is the server-provided list sorted by seq.
    /// </summary>
    public List<UserCognomenMasterModel> GetUserCognomenList(bool conjunction = false) {
        if(conjunction) {
            if(this.userCognomenConjunctionList.Count == 0) {
                for(int i = 0; i < StringUtility.UserInfo.Cognomen.CONJUNCTIONS.Length; ++i) {
                    UserCognomenMasterModel m = null;
                    m = StringUtility.UserInfo.Cognomen.CONJUNCTIONS[i];
                    this.userCognomenConjunctionList.Add(m);
                }
            }
            return this.userCognomenConjunctionList;
        }
        else {
            return this.userCognomenList;
        }
    }

    /// <summary>
    /// Each variant builds its dictionary from the matching list while empty. A repeated id keeps
    /// the later model.
    /// </summary>
    public Dictionary<int, UserCognomenMasterModel> GetUserCognomenDictionary(bool conjunction = false) {
        if(conjunction) {
            if(this.userCognomenConjunctionDictionary.Count == 0) {
                var list = this.GetUserCognomenList(true);
                for(int i=0; i < list.Count; i++) {
                    var model = list[i];
                    this.userCognomenConjunctionDictionary[model.id] = model;
                }
            }
            return this.userCognomenConjunctionDictionary;
        } else {
            if(this.userCognomenDictionary.Count == 0) {
                var list = this.GetUserCognomenList(false);
                for(int i=0; i < list.Count; i++) {
                    var model = list[i];
                    this.userCognomenDictionary[model.id] = model;
                }
            }
            return this.userCognomenDictionary;
        }
    }

    public List<UserEmblemMasterModel> UserEmblemList {
        get { return this.userEmblemList; }
    }

    /// <summary>
    /// Built from the emblem list while empty. SetUserEmblemData clears it together with the list.
    /// </summary>
    public Dictionary<int, UserEmblemMasterModel> UserEmblemDictionary {
        get {
            if(this.userEmblemDictionary.Count == 0) {
                var list = this.UserEmblemList;
                for(int i=0; i < list.Count; i++) {
                    var model = list[i];
                    this.userEmblemDictionary[model.id] = model;
                }
            }
            return this.userEmblemDictionary;
        }
    }

    public List<SlateRewardMasterModel> SlateRewardList {
        get { return this.slateRewardList; }
    }
    /// <summary>
    /// Built with Add while empty, so a repeated slate id in the list throws.
    /// </summary>
    private Dictionary<int, SlateRewardMasterModel> SlateRewardDictionary {
        get {
            if(this.slateRewardDictionary.Count < 1) {
                foreach(var slate in this.slateRewardList) {
                    this.slateRewardDictionary.Add(slate.id, slate);
                }
            }
            return this.slateRewardDictionary;
        }
    }
    public SlateRewardMasterModel GetSlateReward(int id) {
        return UnityUtility.GetValue(this.SlateRewardDictionary, id);
    }
    #endregion
    #region 上のつづき

    public AwakenPowerMasterModel GetAwakenPowerModel(int id)
	{
		return UnityUtility.GetValue(awakenPowerDictionary, id);
	}

	public SkillEffectMasterModel GetSkillEffectModel(int id)
	{
		return UnityUtility.GetValue(skillEffectDictionary, id);
	}

	/// <summary>
	/// Returns a key list made from the collabo period types.
	/// </summary>
	public List<int> GetCollaboPeriodTypes()
	{
		return UnityUtility.ToKeyList(collaboPeriodDictionary);
	}

	public List<CollaboPeriodMasterModel> GetCollaboPeriodList(int type)
	{
		return UnityUtility.GetValue(collaboPeriodDictionary, type);
	}

	/// <summary>
	/// Returns the first period of this type, in stored order, that contains now. It returns null
	/// when none does or the type is unknown.
	/// </summary>
	public CollaboPeriodMasterModel GetCollaboPeriod(int type, DateTime now)
	{
		List<CollaboPeriodMasterModel> list = GetCollaboPeriodList(type);
		if (list == null)
		{
			return null;
		}

		for (int i = 0; i < list.Count; ++i)
		{
			CollaboPeriodMasterModel model = list[i];
			if(GameUtility.IsInPeriod(model.beginAt, model.endAt, now))
			{
				return model;
			}
		}

		return null;
	}
    #endregion
    #region マップマスター

    /// <summary>
    /// Linear search of the map cache by event_id. Returns null when the cache is empty or holds no
    /// such event.
    /// </summary>
    public MpEventMapMasterModel GetMapMaster(int event_id) {
		if(null == mpMapCache || UnityUtility.IsNullOrEmpty(mpMapCache.masterList)) {
            return null;
        }
		for(int i=0; i < this.mpMapCache.masterList.Count; i++) {
			if(mpMapCache.masterList[i].event_id == event_id) {
				return mpMapCache.masterList[i];
			}
		}
        return null;
    }

	/// <summary>
	/// マップマスターキャッシュ取得.
	/// </summary>
	public int GetMpEventMapMasterVer(int event_id) {
		// A missing map gives version 0, so the next map request can treat the map as absent.
		if(null == mpMapCache || UnityUtility.IsNullOrEmpty(mpMapCache.masterList)) {
			return 0;
		}
		for(int i=0; i < this.mpMapCache.masterList.Count; i++) {
			if(mpMapCache.masterList[i].event_id == event_id) {
				return mpMapCache.masterList[i].version;
			}
		}
		return 0;
	}

	/// <summary>
	/// Returns the reward array for the event, or null when no reward master is loaded or the event
	/// is not listed.
	/// </summary>
	public MpEventMapMasterRewardModel[] GetMpRewardMaster(int event_id) {
		if(null == this.mpRewardJsonCache || UnityUtility.IsNullOrEmpty(this.mpRewardJsonCache.rewards)) {
			return null;
		}
		for(int i=0; i < this.mpRewardJsonCache.rewards.Length; i++) {
			if(this.mpRewardJsonCache.rewards[i].event_id == event_id) {
				return this.mpRewardJsonCache.rewards[i].reward;
			}
		}
		return null;
	}
	/// <summary>
	/// マップ報酬マスターキャッシュ取得.
	/// </summary>
	public int GetMpEventRewardMasterVer() {
		// Returns 0 when no reward master has been loaded.
		if(null == this.mpRewardJsonCache) {
			return 0;
		}
		return this.mpRewardJsonCache.version;
	}
	#endregion

	#region マルチ stamp
    public MpStampMasterModel GetMpStampModel(int id)
	{
		return UnityUtility.GetValue(mpStampDic, id);
	}
	/// <summary>
	/// Returns a new list of all stamps sorted ascending by seq.
	/// </summary>
	public List<MpStampMasterModel> GetMpStampModelAll()
	{
		var results = new List<MpStampMasterModel>(mpStampDic.Count);
		results.AddRange(mpStampDic.Values);
		results.Sort((x, y) => {return x.seq - y.seq;});
		return results;
	}
	#endregion

	#region マルチ ticker
	public MpTickerMasterModel GetMpTickerModel(int id) {
		return UnityUtility.GetValue(mpTickerDic, id);
	}
    #endregion

    #region マルチ message
    public MpMsgMasterModel GetMpMsgModel(int id)
	{
		return UnityUtility.GetValue(mpMsgDic, id);
	}
    /// <summary>
    /// Sorted by priority ascending and then by id. For example, (priority 1, id 9) comes before
    /// (priority 2, id 3), and (1, 4) comes before (1, 9).
    /// </summary>
    public List<MpMsgMasterModel> GetMpMsgModelAll()
	{
		var results = new List<MpMsgMasterModel>(mpMsgDic.Count);
		results.AddRange(mpMsgDic.Values);
        results.Sort(
            (x, y) => { 
                var xp = x.priority;
                var yp = y.priority;
                if(xp != yp) {
                    return xp - yp;
                }
                return x.id - y.id;
            }
        );
        return results;
	}
    #endregion

    #region マルチ playerColor
    public MpPlayerColorMasterModel GetMpPlayerColorModel(int id)
	{
		return UnityUtility.GetValue(mpPlayerColorDic, id);
	}
	/// <summary>
	/// Returns the player colors as an array in dictionary order.
	/// </summary>
	public MpPlayerColorMasterModel[] CreatePlayerColorArray() {
		return UnityUtility.ToValueArray(mpPlayerColorDic);
	}
	#endregion

	#region マルチ dmy
	public Dictionary<int, MpDmyMasterModel> MpDmyDic { get { return mpDmyDic; } }
	public MpDmyMasterModel GetMpDmyModel(int id)
	{
		return UnityUtility.GetValue(mpDmyDic, id);
	}
	#endregion

	#region マルチ lock
	public MpLockMasterModel GetMpLockModel(int id)
	{
		return UnityUtility.GetValue(mpLockDic, id);
	}
	#endregion

	#region マルチ weather
	public Dictionary<int, MpWeatherMasterModel> MpWeatherDic { get { return mpWeatherDic; } }
	public MpWeatherMasterModel GetMpWeatherModel(int id)
	{
		return UnityUtility.GetValue(mpWeatherDic, id);
	}
	#endregion
	#region AssetBundle

	/// <summary>
	/// Maps a bundle type to its live dictionary. Types without a case, such as Dummy, return null,
	/// which the callers below handle.
	/// </summary>
	public Dictionary<int, AssetBundleMasterModel> GetAssetBundleDic(GameUtility.AssetBundleType type) {
		switch (type)
		{
		case GameUtility.AssetBundleType.Unit:
			return abUnitDic;
		case GameUtility.AssetBundleType.UnitIcon:
			return abUnitIconDic;
		case GameUtility.AssetBundleType.Stage:
			return abStageDic;
		case GameUtility.AssetBundleType.StageIcon:
			return abStageIconDic;
		case GameUtility.AssetBundleType.Gacha:
			return abGachaDic;
		case GameUtility.AssetBundleType.Sound:
			return abSoundDic;
		case GameUtility.AssetBundleType.FontData:
			return abFontDic;
		case GameUtility.AssetBundleType.Collabo:
			return abCollaboDic;
		case GameUtility.AssetBundleType.Se:
			return abSeDic;
		case GameUtility.AssetBundleType.Emblem:
			return abEmblemDic;
		case GameUtility.AssetBundleType.Intruder:
			return abIntruderDic;
		case GameUtility.AssetBundleType.Tutorial:
			return abTutorialDic;
		case GameUtility.AssetBundleType.LoginBonusItem:
			return abLoginStampDic;
		case GameUtility.AssetBundleType.GachaMission:
			return abGachaMissionDic;
		case GameUtility.AssetBundleType.MpMapTexture:
			return abMpMapDic;
		case GameUtility.AssetBundleType.MpStamp:
			return abMpStampDic;
		case GameUtility.AssetBundleType.MpWeather:
			return abMpWeatherDic;
		case GameUtility.AssetBundleType.MpWeatherIcon:
			return abMpWeatherIconDic;
		case GameUtility.AssetBundleType.Soul:
			return abSoulDic;
		default:
			return null;
		}
	}

	/// <summary>
	/// Dummy bundles always report version 1. A missing FontData entry also reports 1, while any
	/// other missing entry reports 0.
	/// </summary>
	public int GetAssetBundleVersion(GameUtility.AssetBundleType type, int id) {
		if(GameUtility.AssetBundleType.Dummy == type) {
			return 1;
		}

		var Dic = this.GetAssetBundleDic(type);
		if (null == Dic || !Dic.ContainsKey(id)) {
            // Returning 1 for FontData keeps it from being treated as unversioned, as the comment
            // notes.
            if(GameUtility.AssetBundleType.FontData == type) {
                // 固定でダウンロードさせたくない
                return 1;
            }
			return 0;
		}
		return Dic[id].ver;
	}

	/// <summary>
	/// Dummy and unmapped types count as 0.
	/// </summary>
	public int GetAssetBundleCount(GameUtility.AssetBundleType type) {
		if(GameUtility.AssetBundleType.Dummy == type) {
			return 0;
		}

		var Dic = this.GetAssetBundleDic(type);
		if (null == Dic) {
			return 0;
		}
		return Dic.Count;
	}

	/// <summary>
	/// Returns the live key collection, which changes when the dictionary is refilled, or null for
	/// an unmapped type.
	/// </summary>
	public Dictionary<int, AssetBundleMasterModel>.KeyCollection GetAssetBundleKeys(GameUtility.AssetBundleType type) {
		var Dic = this.GetAssetBundleDic(type);
		if(null == Dic) { 
			return null;
		}
		return Dic.Keys;
	}
	#endregion

	/// <summary>
	/// Returns every buff of this mType in stored order. The result is null, not an empty list,
	/// when there are none.
	/// </summary>
	public List<FriendBuffModel> GetFriendBuff(int mType) {
        List<FriendBuffModel> models = null;
        for(int i = 0; i < friendBuffArray.Count; i++) {
            FriendBuffModel data = friendBuffArray[i];
            if(mType == data.type) {
                if(null == models) {
                    models = new List<FriendBuffModel>();
                }
                models.Add(data);
            }
        }
        return models;
	}
	/// <summary>
	/// Stops at the first buff whose type matches.
	/// </summary>
	public bool HasFriendBuff(int mType) {
		for(int i = 0; i < friendBuffArray.Count; i++) {
			FriendBuffModel data = friendBuffArray[i];
			if(mType == data.type) {
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Returns the first ordinary bonus for the dungeon that is active at time. Notorious and soul
    /// bonuses are excluded here and have their own getters.
    /// </summary>
    public BonusModel GetBonus(int dungeonId, DateTime time) {
		long ticks = time.Ticks;

		foreach (var bonus in bonusModelList)
		{
            // Notorious and soul bonuses are served only by GetNotoriousBonus and GetSoulBonus.
            if(bonus.type == GameUtility.BonusType.Notorious || bonus.type == GameUtility.BonusType.Soul) {
			    continue;
            }

			if (bonus.dungId == dungeonId)
			{
				// The active window is half-open: a bonus ending at exactly time is already over,
				// while one beginning at time is active.
				if (bonus.BeginAt.Ticks <= ticks)
				{
					if (ticks < bonus.EndAt.Ticks)
					{
						return bonus;
					}
				}
			}
		}

		return null;
	}

    public Dictionary<int, MpYellMasterModel> YellDictionary { get { return yellDic; } }
    public MpYellMasterModel GetYell(int id) {
        return UnityUtility.GetValue(this.YellDictionary, id);
    }
    /// <summary>
    /// Returns a new list of all yells sorted ascending by seq.
    /// </summary>
    public List<MpYellMasterModel> GetYellAll()
	{
		var results = new List<MpYellMasterModel>(this.yellDic.Count);
		var ite = this.yellDic.GetEnumerator();
		while(ite.MoveNext()) {
			results.Add(ite.Current.Value);
		}
		results.Sort((x, y) => {return x.seq - y.seq;});
		return results;
	}

    public Dictionary<int, MpEventDateMasterModel> MpEventDateDic { get { return mpEvtDateDic; } }
    public MpEventDateMasterModel GetMp(int id) {
        return UnityUtility.GetValue(this.MpEventDateDic, id);
    }

    /// <summary>
    /// Returns the id of the first event, in dictionary order, whose period contains now, or 0 when
    /// none does.
    /// </summary>
    public int GetCurrentMpId(DateTime now) {
        foreach(var date in this.MpEventDateDic.Values) {
            if(GameUtility.IsInPeriod(date.beginAt, date.endAt, now)) {
                return date.id;
            }
        }
        return 0;
    }
    /// <summary>
    /// When no event is current, this looks up id 0, which normally gives null.
    /// </summary>
    public MpEventDateMasterModel GetCurrentMp(DateTime now) {
        return this.GetMp(this.GetCurrentMpId(now));
    }

    /// <summary>
    /// Among events that have already ended by now, picks the one with the latest end time and
    /// returns its id, or 0 when none has ended.
    /// </summary>
    public int GetLastMpId(DateTime now) {
		MpEventDateMasterModel lastMp = null;
        foreach(var date in this.MpEventDateDic.Values) {
			var endAt = date.EndAt;
			if(endAt <= now) {
				if(null == lastMp) {
					lastMp = date;
				} else if(lastMp.endAt.CompareTo(date.endAt) < 0) {
					lastMp = date;
				}
			}
        }
        return null != lastMp ? lastMp.id : 0;
    }
    public MpEventDateMasterModel GetLastMp(DateTime now) {
        return this.GetMp(this.GetLastMpId(now));
    }

    /// <summary>
    /// ネームドボーナス
    /// </summary>
    public BonusModel GetNotoriousBonus(int dungeonId, DateTime time)
    {
        // Same half-open window as GetBonus, restricted to notorious bonuses.
        long ticks = time.Ticks;

        for (int i = 0; i < bonusModelList.Count; i++)
        {
            BonusModel data = bonusModelList[i];
            if (data.type != GameUtility.BonusType.Notorious)
            {
                continue;
            }

            if (data.dungId == dungeonId)
            {
                if (data.BeginAt.Ticks <= ticks)
                {
                    if (ticks < data.EndAt.Ticks)
                    {
                        return data;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 魂ボーナス
    /// </summary>
    public BonusModel GetSoulBonus(int dungeonId, DateTime time)
    {
        // Same half-open window as GetBonus, restricted to soul bonuses.
        long ticks = time.Ticks;

        for (int i = 0; i < bonusModelList.Count; i++)
        {
            BonusModel data = bonusModelList[i];
            if (data.type != GameUtility.BonusType.Soul)
            {
                continue;
            }

            if (data.dungId == dungeonId)
            {
                if (data.BeginAt.Ticks <= ticks)
                {
                    if (ticks < data.EndAt.Ticks)
                    {
                        return data;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the static array itself, not a copy.
    /// </summary>
    public int[] SurpriseAtkRate { get { return surpriseAtkData; } }

    /// <summary>
    /// Set from recover_min in the all-master response.
    /// </summary>
    public int StaminaRecoverDuration { get{ return staminaRecoverDuration; } } // スタミナ回復時間(分)
    public int staminaRecoverDuration; // スタミナ回復時間(分)

	/// <summary>
	/// Creates the singleton on first access and runs Initialize once for it. Later reads return
	/// the same object until OnDestroy clears the field.
	/// </summary>
	public static MasterManager Instance
	{
		get
		{
			if (instance == null)
			{
				// GetManager is called with false, and Initialize then fills the fixed gacha list.
				instance = GetManager<MasterManager>(false);
				instance.Initialize();
			}
            return instance;
		}
	}

    // 参照しないとインスタンスを作らないように
    // ゲーム初期化処理で クリアする
    public static MasterManager InstanceAsIs
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Clearing the field lets the next Instance read create a new manager.
    /// </summary>
    protected override void OnDestroy()
	{
        instance = null;
	}

    /// <summary>
    /// Experience values per sub-attribute level, copied from attr_lv by SetAttrLv.
    /// </summary>
    int[] subAttrLvExp;
    public int[] SubAttrLvExp { get{ return this.subAttrLvExp; } }

    /// <summary>
    /// Set from maxExtSlot in the all-master response.
    /// </summary>
    int maxOpenBadgeSlot;
    public int MaxOpenBadgeSlot { get { return this.maxOpenBadgeSlot; } }

    private void Awake()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Queues one operation of the given type. This object receives its result and mgrTarget
	/// receives the manager callbacks.
	/// </summary>
	private void SetOperation<Type>(WWWManagerDelegate mgrTarget) where Type : WWWOperation
	{
		WWWManager wwwMgr = WWWManager.Instance;
		wwwMgr.SetOperation(WWWManager.GetOperation<Type>(this, mgrTarget));
	}

	/// <summary>
	/// The id list is passed to Build. Null or empty input queues nothing.
	/// </summary>
	private void SetLargeUnitOperation(WWWManagerDelegate mgrTarget, List<int> units)
	{
		if(null == units || 0 == units.Count) {
			return;
		}
		
		WWWManager wwwMgr = WWWManager.Instance;
		wwwMgr.SetOperation(WWWManager.GetOperation<WWWLargeUnitOperation>(this, mgrTarget).Build(units));
	}

    private void SetLargeUnitOptOperation(WWWManagerDelegate mgrTarget, List<int> units) {
        if(null == units || 0 == units.Count) {
            return;
        }
        
        WWWManager wwwMgr = WWWManager.Instance;
        wwwMgr.SetOperation(WWWManager.GetOperation<WWWLUnitOptOperation>(this, mgrTarget).Build(units));
    }

    private void SetLargeSkillOperation(WWWManagerDelegate mgrTarget, List<int> skills) {
		if(null == skills || 0 == skills.Count) {
			return;
		}

		WWWManager wwwMgr = WWWManager.Instance;
		wwwMgr.SetOperation(WWWManager.GetOperation<WWWLargeSkillOperation>(this, mgrTarget).Build(skills));
	}

    /// <summary>
    /// Fetches the requested promo dungeons. Empty input reports success at once without a request;
    /// otherwise it shows a loading dialog and starts the queue, and the result arrives through
    /// Complete and then whenEnd.
    /// </summary>
    public void GetPromoDungeonData(IList<int> dungs, Action<WWW_RESULT, WWW_ERROR_CODE> whenEnd) {
        if(null == dungs || 0 == dungs.Count) {
            if(null != whenEnd) {
                whenEnd(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
            }
            return;
        }
        // Stored so that Complete can report the outcome after the loading dialog is hidden.
        this.complited = whenEnd;
        var wwwMgr = WWWManager.Instance;
        wwwMgr.SetOperation(WWWManager.GetOperation<WWWDungeonOperation>(this, this).Build(GameUtility.DungeonType.Promo, dungs));
		DialogManager.Instance.ShowLoadingDialog(StringUtility.LOAD, true, false);
        // Passing this as the manager delegate makes the end of the batch come back to Complete.
        wwwMgr.StartOperations(this);
    }
    
    /// <summary>
    /// Dispatches a finished operation to its setter, then always invokes whenEnd, even when no
    /// handler matched.
    /// </summary>
    public void WWWSuccess(WWWOperation op, Action whenEnd)
    {
        Type opType = op.GetType();
        // Rebuilt on every call. Each entry must sit at the same index as its operation type in
        // ok_types.
        this.ok_actions = new Action<WWWOperation>[] {
            UnloadAssetBundle,
            SetLargeUnitData,
            SetLUnitOptData,
            SetLargeSkillData,
            SetDungeonData,
            SetDungeonMasterData,
            SetUnitMasterData,
            SetMissionMasterData,
            SetDungeonInfoMasterData,
            SetMpEventData,
            SetAllMasterData,
            SetMpMasterData,
            SetMpEventRewardData,
            SetAssetBundleData,
			SetMpAssetBundleData,
        };
        // The match requires the exact runtime type, so a subclass of a listed operation matches
        // nothing.
        for(int i=0; i < this.ok_types.Length; i++) {
            if(opType == this.ok_types[i]) {
                var action = this.ok_actions[i];
                if(null != action) {
                    action(op);
                }
                break;
            }
        }

        if(null != whenEnd) {
            whenEnd();
        }
    }

    /// <summary>
    /// Unloads the downloaded bundle with false, which in Unity keeps any objects already loaded
    /// from it.
    /// </summary>
    private void UnloadAssetBundle(WWWOperation op) {
        var bundle = op.GetVals<AssetBundle>();
        if(null != bundle) {
            bundle.Unload(false);
        }
    }

    /// <summary>
    /// Handles WWWDungeonOperation, which in this class is requested only for promo dungeons. It
    /// adds unseen promo dungeons and keeps existing entries.
    /// </summary>
    private void SetDungeonData(WWWOperation op)
    {
        var dungeonsModel = op.GetVals<DungeonsModel>();

		if (null != dungeonsModel.p_dungeon)
		{
			for (int i = 0; i < dungeonsModel.p_dungeon.Length; ++i)
			{
				var dungeonMasterModel = dungeonsModel.p_dungeon[i];
				// Existing ids are kept, so refetching a promo dungeon does not replace or
				// duplicate it.
				if (!promoDungeonDictionary.ContainsKey(dungeonMasterModel.id))
				{
					promoDungeonDictionary[dungeonMasterModel.id] = dungeonMasterModel;
					promoDungeonList.Add(dungeonMasterModel);
				}
			}
		}
	}
    /// <summary>
    /// Applies a dungeon master response in two passes. First, with the reader open, each type
    /// takes either the server's dungeons or, when the server sent none, the disk copy. Then, with
    /// the writer open, each type's handler runs and saves only server-provided data.
    /// </summary>
    private void SetDungeonData(DungeonsModel dungeonsModel) {
        try {
            // notCached[i] is true when type i was filled from disk. Despite its name, the flag is
            // passed on as the handler's cached argument so that disk data is not saved back.
            bool[] notCached = new bool[(int)GameUtility.DungeonType.Max];
            List<DungeonMasterModel[]> buffRoom = new List<DungeonMasterModel[]>((int)GameUtility.DungeonType.Max);

            SaveManager.Instance.OpenDungReader();
            for (int i = 0; i < (int)GameUtility.DungeonType.Max; i++)
            {
                GameUtility.DungeonType DType = (GameUtility.DungeonType)i;
                if(IsIgnoreCacheDungeonType(DType)) {
                    continue;
                }
                DungeonMasterModel[] dungeons = dungeonsModel.GetDungeons(DType);
                // No dungeons from the server for a type means the cached copy is valid, so it is
                // read from disk.
                if (null == dungeons || 0 == dungeons.Length) 
				{
                    bool disk = false;
					DungeonMasterModel[] cache = SaveManager.Instance.LoadDungMasterModel(DType, ref disk);
                    // The load reports disk trouble through the ref flag. Throwing moves control
                    // to the catch block, which deletes the dungeon cache.
                    if(disk) {
                        throw new Exception("SetDungeonData:" + i);
                    }
                    buffRoom.Add(cache);
                    notCached[i] = true;
                }
                else
                {
                    buffRoom.Add(dungeons);
                    notCached[i] = false;
                }
            }
            SaveManager.Instance.CloseDungReader();

            // buffRoom skips Promo, so a separate index walks it alongside the type loop. Both
            // loops must skip the same types.
            SaveManager.Instance.OpenDungWriter();
            int bufferIndex = 0;
            for(int i = 0; i < (int)GameUtility.DungeonType.Max; i++)
			{
                GameUtility.DungeonType DType = (GameUtility.DungeonType)i;
                if(IsIgnoreCacheDungeonType(DType)) {
                    continue;
                }
                bool isCached = notCached[i];
                // bufferIndex advances only for types that were read above, which keeps it aligned
                // with buffRoom.
                DungeonMasterModel[] cache = buffRoom[bufferIndex];
                SetDungeonData(DType, cache, isCached);
                ++bufferIndex;
            }
            SaveManager.Instance.CloseDungWriter();
            SetFloorLimitationData(dungeonsModel);
        } catch(Exception ex) {
			// Any failure deletes the saved dungeon masters and logs a disk error, so that the
			// next start refetches them.
			SaveManager.Instance.DeleteDungMasterData();
			SaveManager.Instance.SaveErrorLog(TAG, string.Format("SetDungeonData \nStackTrace: {0}", ex.StackTrace), WWW_ERROR_CODE.DiskSaveErr);
			GameUtility.Assert(false, TAG, ex.ToString());
        }
    }

    /// <summary>
    /// Promo dungeons are never read from or written to the dungeon disk cache.
    /// </summary>
    private bool IsIgnoreCacheDungeonType(GameUtility.DungeonType _type) {
        return (_type == GameUtility.DungeonType.Promo);
    }

	/// <summary>
	/// Runs the handler for one dungeon type. Null or empty input changes nothing, so the previous
	/// data for that type is kept.
	/// </summary>
	private void SetDungeonData(GameUtility.DungeonType _type, DungeonMasterModel[] dungeons, bool _cached = false)
	{
		if (dungeons == null || dungeons.Length == 0)
		{
			return;
		}
        

		// Handlers are indexed by the type's value, in the order Normal, Special, Tutorial,
		// Guerrilla, Technical, Challenge, Extra, Promo, Reward, Mp. The array length must equal
		// DungeonType.Max, so a new type needs a slot here.
		Action<DungeonMasterModel[], bool>[] functions = new Action<DungeonMasterModel[], bool>[(int)GameUtility.DungeonType.Max] {
            delegate (DungeonMasterModel[] dungs, bool cached) { // Normal
                // Cached data is ignored when the list already has content, so a disk copy never
                // overwrites dungeons that are already in memory.
                if(cached && 0 < dungeonList.Count) {
                    return;
                }

                dungeonList.Clear();
                dungeonDictionary.Clear();

                for(int i = 0; i < dungs.Length; ++i) {
                    DungeonMasterModel model = dungs[i];
                    dungeonList.Add(model);
                    if(!cached) {
                        SaveManager.Instance.SaveDungMaster(model);
                    }
                }
                if(!cached) {
                    SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Normal);
                }

                dungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

                if(!cached) {
                    UpdateDungVersion(GameUtility.DungeonType.Normal, (versions.dungeon != null) ? versions.dungeon.n_dungeon : 0);
                }
            },
            delegate (DungeonMasterModel[] dungs, bool cached) { // Special
				// Special dungeons are always replaced and sorted, but never saved to disk and
				// never versioned.
				specialDungeonList.Clear();
				specialDungeonDictionary.Clear();

				for (int i = 0; i < dungs.Length; ++i)
				{
					DungeonMasterModel model = dungs[i];
					specialDungeonList.Add(model);
				}
                specialDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });
			},
            delegate (DungeonMasterModel[] dungs, bool cached) { // Tutorial
                if (cached && 0 < tutorialDungeonList.Count) {
					return;
				}

				tutorialDungeonList.Clear();
				tutorialDungeonDictionary.Clear();

				for (int i = 0; i < dungs.Length; ++i)
				{
					DungeonMasterModel model = dungs[i];
					tutorialDungeonList.Add(model);
                    if(!cached) {
                        SaveManager.Instance.SaveDungMaster(model);
                    }
				}
                if(!cached) {
                    SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Tutorial);
                }

                tutorialDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });
                
                if(!cached) {
					UpdateDungVersion(GameUtility.DungeonType.Tutorial, (versions.dungeon != null) ? versions.dungeon.t_dungeon : 0);
				}
			},
            delegate (DungeonMasterModel[] dungs, bool cached) { // Guerrila
			    // Guerrilla dungeons follow the same rule as Special: replaced every time and kept
			    // in memory only.
			    guerrillaDungeonList.Clear();
			    guerrillaDungeonDictionary.Clear();


			    for (int i = 0; i < dungs.Length; ++i)
			    {
				    DungeonMasterModel model = dungs[i];
				    guerrillaDungeonList.Add(model);
			    }
                guerrillaDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });
            },
            delegate (DungeonMasterModel[] dungs, bool cached) { // 訓練所
                // キャッシュ済み＆起動時（状態原因）
                if(cached && 0 < technicalDungeonList.Count) {
                    // リザルトに帰ったときに 疲労度回復後（内容が変わる可能性がある == 状態変化）
                    return;
                }

                technicalDungeonList.Clear();
                technicalDungeonDictionary.Clear();

                for (int i = 0; i < dungs.Length; ++i) {
                    DungeonMasterModel model = dungs[i];
                    technicalDungeonList.Add(model);
                    if(!cached) {
                        SaveManager.Instance.SaveDungMaster(model);
                    }
                }

                if(!cached) {
                    SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Technical);
                }

                technicalDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

                if (!cached) {
                    UpdateDungVersion(GameUtility.DungeonType.Technical, (versions.dungeon != null) ? versions.dungeon.tech_dungeon : 0);
                }
            },
            delegate (DungeonMasterModel[] dungs, bool cached) { // 挑戦者募集
                if(cached && 0 < challengeDungeonList.Count) {
                    return;
                }

				challengeDungeonList.Clear();
				challengeDungeonDictionary.Clear();

				for (int i = 0; i < dungs.Length; ++i)
				{
					DungeonMasterModel model = dungs[i];
					challengeDungeonList.Add(model);
                    if(!cached) {
                        SaveManager.Instance.SaveDungMaster(model);
                    }
				}
                if(!cached) {
                    SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Challenge);
                }

                challengeDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

                if(!cached) {
					UpdateDungVersion(GameUtility.DungeonType.Challenge, (versions.dungeon != null) ? versions.dungeon.c_dungeon : 0);
				}
			},
            delegate (DungeonMasterModel[] dungs, bool cached) { // Extra
				if (cached && 0 < extraDungeonList.Count) {
					return;
				}

				extraDungeonList.Clear();
				extraDungeonDictionary.Clear();

				for (int i = 0; i < dungs.Length; ++i)
				{
					DungeonMasterModel model = dungs[i];
					extraDungeonList.Add(model);
                    if(!cached) {
                        SaveManager.Instance.SaveDungMaster(model);
                    }
				}
                if(!cached) {
                    SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Extra);
                }

                extraDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

                if(!cached) {
					UpdateDungVersion(GameUtility.DungeonType.Extra, (versions.dungeon != null) ? versions.dungeon.ex_dungeon : 0);
				}
			},
            null, // Promo はキャッシュしない
            delegate (DungeonMasterModel[] dungs, bool cached) { // Reward
                // Reward dungeons are replaced every time. They have no disk cache and no version.
                rewardDungeonList.Clear();
                rewardDungeonDictionary.Clear();

                for (int i = 0; i < dungs.Length; ++i)
                {
                    DungeonMasterModel model = dungs[i];
                    rewardDungeonList.Add(model);
                }

                rewardDungeonList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });
            },
		    delegate (DungeonMasterModel[] dungs, bool cached) { // MP
                if(cached && 0 < mp1x1DungeonList.Count) {
                    return;
                }

                // The Mp list is replaced but not sorted, so it keeps the delivered order.
                mp1x1DungeonList.Clear();
                mp1x1DungeonDictionary.Clear();

                for (int i = 0; i < dungs.Length; ++i) {
                    DungeonMasterModel model = dungs[i];
                    mp1x1DungeonList.Add(model);
                    if(!cached) {
                        SaveManager.Instance.SaveDungMaster(model);
                    }
                }
                if(!cached) {
                    SaveManager.Instance.FlushDungMaster(GameUtility.DungeonType.Mp);
                }

                if(!cached) {
                    UpdateDungVersion(GameUtility.DungeonType.Mp, (versions.dungeon != null) ? versions.dungeon.mp_dungeon : 0);
                }
            }
        };
        // The Promo slot is null, so applying promo data through this path does nothing.
        if(null != functions[(int)_type]) {
            functions[(int)_type](dungeons, _cached);
        }
    }

    /// <summary>
    /// キャラクター情報設定
    /// </summary>
    /// <param name="units">キャラクター情報</param>
    private void SetUnitData(WWWOperation op)
    {
        // Applies units as server data, which writes them to the disk cache.
        WWWUnitAdapter adapter = op.GetVals<WWWUnitAdapter>();
        SetUnitData(adapter.units, false);
    }
    /// <summary>
    /// Replaces all regular units and invalidates every index derived from them (evolution, awaken,
    /// ability, mtype and combo). Server data is written to the Unit cache and its version
    /// recorded.
    /// </summary>
    private void SetUnitData(UnitMasterModel[] units, bool cached = false) {
        if (null == units) {
            return;
        }

        unitList.Clear();
        unitDictionary.Clear();
        unitEvolutionDictionary.Clear();

		// The album holder is cleared and the ability bringer is flagged for a rebuild, so the
		// ability checks pick up the new units.
		ClearAlbumAbilityHolder();
        unitAwakenDashDictionary = null;
        unitAwakenDictionary = null;
        allAbilityHelper = null;
		allMTypeFlags = 0;

		requestAbiBringerUpdate = true;
        unitComboDictionary.Clear();

        // The write cache is opened only for server data. Each unit is saved inside the loop, and
        // the cache is closed afterwards.
        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.Unit);
        }
        for (int i = 0; i < units.Length; ++i)
        {
            UnitMasterModel unitModel = units[i];
 			// mc is run on every model before it is stored, whether the data came from the server
 			// or from disk.
 			unitModel.mc();
            unitList.Add(unitModel);
            unitDictionary.Add(unitModel.id, unitModel);
            if(!cached) {
                SaveManager.Instance.SaveCache<UnitMasterModel>(unitModel, MasterCache.Type.Unit);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.Unit);
        }

        // Units are stored in delivered order and then sorted by seq. unitDictionary is filled in
        // the same loop, so id lookups do not depend on the sort.
        unitList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

        // Units carry their own version block, taken from versions.unit.
        if(!cached) {
            UpdateVersion((versions.unit != null) ? versions.unit.units : 0, MasterCache.Type.Unit);
        }
    }


    private void SetLargeUnitData(WWWOperation op)
	{
		WWWUnitAdapter adapter = op.GetVals<WWWUnitAdapter>();
		SetLargeUnitData(adapter.units);
	}
    
    /// <summary>
    /// Merges the fetched large units into the boss map, so a repeated id replaces the earlier
    /// model. Nothing is cleared and nothing is saved to disk.
    /// </summary>
    private void SetLargeUnitData(UnitMasterModel[] units)
	{
		if (null == units) {
			return;
		}
		for (int i = 0; i < units.Length; ++i)
		{
			UnitMasterModel unitModel = units[i];

			unitModel.mc();

			largeUnitDictionary[unitModel.id] = unitModel;
		}
	}

    #region boss 制御
    private void SetLUnitOptData(WWWOperation op) {
        var adapter = op.GetVals<WWWLUnitOptAdapter>();
        this.SetLUnitOptData(adapter.units);
    }
    /// <summary>
    /// Initializes each option model and merges it by id. Existing entries for other ids are kept.
    /// </summary>
    private void SetLUnitOptData(LUnitOptMasterModel[] units) {
        if(null == units) {
            return;
        }
        for(int i=0; i < units.Length; i++) {
            var unitModel = units[i];
            unitModel.Initialize();
            this.lUnitOptDictionary[unitModel.id] = unitModel;
        }
    }
    #endregion


    private void SetSkillData(WWWOperation op)
    {
        WWWSkillAdapter adapter = op.GetVals<WWWSkillAdapter>();
        SetSkillData(adapter.skills, false);
    }
    /// <summary>
    /// Replaces all regular skills. Add throws on a repeated skill id, and the version recorded
    /// comes from the all-master block.
    /// </summary>
    private void SetSkillData(SkillMasterModel[] skills, bool cached = false) {
        if (null == skills) {
            return;
        }

        skillDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.Skill);
        }
        for (int i = 0; i < skills.Length; ++i)
        {
            SkillMasterModel skillModel = skills[i];

            skillDictionary.Add(skillModel.id, skillModel);
            if(!cached) {
                SaveManager.Instance.SaveCache<SkillMasterModel>(skillModel, MasterCache.Type.Skill);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.Skill);
        }

        if(!cached) {
            UpdateVersion((versions.all != null) ? versions.all.skills : 0, MasterCache.Type.Skill);
        }
    }

	private void SetLargeSkillData(WWWOperation op)
	{
		WWWSkillAdapter adapter = op.GetVals<WWWSkillAdapter>();
		SetLargeSkillData(adapter.skills);
	}
    
    /// <summary>
    /// Merges boss skills by id, overwriting repeats. They are kept in memory only.
    /// </summary>
    private void SetLargeSkillData(SkillMasterModel[] skills)
	{
		if (null == skills)
		{
			return;
		}

		for (int i = 0; i < skills.Length; ++i)
		{
			SkillMasterModel skillModel = skills[i];

			largeSkillDictionary[skillModel.id] = skillModel;
		}
	}


    private void SetLeaderSkillData(WWWOperation op)
    {
        WWWLeaderSkillAdapter adapter = op.GetVals<WWWLeaderSkillAdapter>();
        SetLeaderSkillData(adapter.skills, false);
    }
    /// <summary>
    /// Same write-through pattern as SetSkillData, applied to leader skills.
    /// </summary>
    private void SetLeaderSkillData(LeaderSkillMasterModel[] skills, bool cached = false) {
        if (null == skills) {
            return;
        }

        leaderSkillDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.LeaderSkill);
        }
        foreach(LeaderSkillMasterModel model in skills) {
            leaderSkillDictionary.Add(model.id, model);
            if(!cached) {
                SaveManager.Instance.SaveCache<LeaderSkillMasterModel>(model, MasterCache.Type.LeaderSkill);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.LeaderSkill);
        }

        if(!cached) {
            UpdateVersion((versions.all != null) ? versions.all.leaderSkills : 0, MasterCache.Type.LeaderSkill);
        }
    }

    private void SetFieldItemData(WWWOperation op)
    {
        WWWFieldItemAdapter adapter = op.GetVals<WWWFieldItemAdapter>();
        SetFieldItemData(adapter.fieldItems, false);
    }
    /// <summary>
    /// Field items and gimmicks take their versions from the dungeon-info block rather than the
    /// all-master block.
    /// </summary>
    private void SetFieldItemData(FieldItemMasterModel[] fieldItems, bool cached = false) {
        if(null == fieldItems) {
            return;
        }

        fieldItemDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.FieldItem);
        }
        foreach(FieldItemMasterModel model in fieldItems) {
            fieldItemDictionary.Add(model.id, model);
            if(!cached) {
                SaveManager.Instance.SaveCache<FieldItemMasterModel>(model, MasterCache.Type.FieldItem);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.FieldItem);
        }

        if(!cached) {
            UpdateVersion((versions.dungeonInfo != null) ? versions.dungeonInfo.fieldItems : 0, MasterCache.Type.FieldItem);
        }
    }

    private void SetFieldGimmickData(WWWOperation op)
	{
		WWWFieldGimmickAdapter adapter = op.GetVals<WWWFieldGimmickAdapter>();
		SetFieldGimmickData(adapter.fieldGimmicks, false);
	}
    /// <summary>
    /// Same pattern as SetFieldItemData, applied to field gimmicks.
    /// </summary>
    private void SetFieldGimmickData(FieldGimmickMasterModel[] fieldGimmicks, bool cached = false) {
        if(null == fieldGimmicks) {
            return;
        }

        fieldGimmickDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.FieldGimmick);
        }
        foreach(FieldGimmickMasterModel model in fieldGimmicks) {
            fieldGimmickDictionary.Add(model.id, model);
            if(!cached) {
                SaveManager.Instance.SaveCache<FieldGimmickMasterModel>(model, MasterCache.Type.FieldGimmick);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.FieldGimmick);
        }

        if(!cached) {
            UpdateVersion((versions.dungeonInfo != null) ? versions.dungeonInfo.fieldGimmicks : 0, MasterCache.Type.FieldGimmick);
        }
    }
	
    private void SetSlateReward(WWWOperation op)
    {
        var adapter = op.GetVals<WWWSlateRewardAdapter>();
        SetSlateRewardData(adapter.slateRewards, false);
    }
    /// <summary>
    /// Replaces slate rewards and sorts them by sCnt. The lazy dictionary is cleared together with
    /// the list, so it follows the new list.
    /// </summary>
    private void SetSlateRewardData(SlateRewardMasterModel[] items, bool cached = false) {
        if(null == items) {
            return;
        }

        this.slateRewardList.Clear();
        this.slateRewardDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.Slate);
        }
        foreach(SlateRewardMasterModel model in items) {
            this.slateRewardList.Add(model);
            if(!cached) {
                SaveManager.Instance.SaveCache<SlateRewardMasterModel>(model, MasterCache.Type.Slate);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.Slate);
        }

        // Sorting by sCnt (not seq) sets the order that SlateRewardList exposes.
        this.slateRewardList.Sort((m1, m2) => { return m1.sCnt.CompareTo(m2.sCnt); });

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? this.versions.all.slateRewards : 0, MasterCache.Type.Slate);
        }
    }

    /// <summary>
    /// Replaces the missions, resets every mission index and clears UserManager's mission data, so
    /// that nothing derived from the old list survives.
    /// </summary>
    private void SetMissionData(MissionMasterModel[] missions, bool cached = false) {
        if (null == missions)
        {
            return;
        }

        missionList.Clear();
        missionDictionary.Clear();
        dailyMissionDictionary = null;
		missionDictionaryByType = null;
		eventMissionDictionaryByType = null;
        // Clearing UserManager's mission data keeps it from pointing at mission definitions that
        // no longer exist.
        UserManager.Instance.ClearMissionDatas();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.mission);
        }
        foreach (MissionMasterModel model in missions)
        {
            missionList.Add(model);
            if(!cached) {
                SaveManager.Instance.SaveCache<MissionMasterModel>(model, MasterCache.Type.mission);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.mission);
        }

        if(!cached) {
            UpdateVersion((versions.mission != null) ? versions.mission.missions : 0, MasterCache.Type.mission);
        }
    }

    /// <summary>
    /// A null adapter leaves the current buffs unchanged.
    /// </summary>
    private void SetFriendBuffData(WWWOperation op) {
        var adapter = op.GetVals<FriendBuffAdapter>();
        if(null == adapter) {
            return;
        }
        this.SetFriendBuffData(adapter.buffs, false);
    }
    /// <summary>
    /// Replaces the friend buff list and writes the server copy through to disk.
    /// </summary>
    private void SetFriendBuffData(FriendBuffModel[] buffs, bool cached = false) {
        if(null == buffs) {
            return;
        }

        this.friendBuffArray.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.FriendBuff);
        }
        foreach(var data in buffs) {
            this.friendBuffArray.Add(data);
            if(!cached) {
                SaveManager.Instance.SaveCache<FriendBuffModel>(data, MasterCache.Type.FriendBuff);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.FriendBuff);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.buffs : 0, MasterCache.Type.FriendBuff);
        }
    }

	/// <summary>
	/// Replaces the ability master and rebuilds the group index from it. The associate memo is
	/// cleared because its sets depend on both the abilities and their groups.
	/// </summary>
	private void SetAbilities(AbilityMasterModel[] abilities, bool cached = false) {
		if(null == abilities) {return;}
		abilityDictionary.Clear();
		abilityAssociateSet.Clear();
		abilityGroupSet.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.Ability);
        }
		for(int i=0; i < abilities.Length; i++){
			var model = abilities[i];

            if(!cached) {
                SaveManager.Instance.SaveCache<AbilityMasterModel>(model, MasterCache.Type.Ability);
            }

            // The key is the array position i, not an id from the model. For example, the third
            // entry becomes key 2, and each group set records that same 2.
            abilityDictionary[i] = model;
			if(model.GroupId1 != Defs.AbilityGroup.Empty) {
				abilityGroupSet.GetOrCreate(model.gid_1).Add(i);
			}
			if(model.GroupId2 != Defs.AbilityGroup.Empty) {
				abilityGroupSet.GetOrCreate(model.gid_2).Add(i);
			}
		}

        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.Ability);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.ability : 0, MasterCache.Type.Ability);
        }
	}

	/// <summary>
	/// Checks whether any album unit, or the awakened form of an awaken-dash album unit, has the
	/// ability. Unlike the album holder, it does not check unlock state.
	/// </summary>
	private bool AlbumUnitContainsAbility(int abilityId) {
		if(abilityId == -1) {return false;}

		foreach(var unit in unitList) {
			if(!unit.IsAlbum) {
				continue;
			}
			if(unit.HasAbility(abilityId)) {
				return true;
			}
			if(unit.IsAwakenDash) {
				var unitData = Instance.GetAwakenUnit(unit.id);
				if(null != unitData && unitData.HasAbility(abilityId)) {
					return true;
				}
			}
		}
		return false;
	}

    /// <summary>
    /// Replaces the cognomen list, sorted by seq. Clearing the dictionary makes it rebuild from the
    /// new list.
    /// </summary>
    private void SetUserCognomenData(UserCognomenMasterModel[] cogs, bool cached = false) {
        if(null == cogs) {
            return;
        }

        this.userCognomenList.Clear();
        this.userCognomenDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.UserCognomen);
        }
        foreach(UserCognomenMasterModel model in cogs) {
            this.userCognomenList.Add(model);
            if(!cached) {
                SaveManager.Instance.SaveCache<UserCognomenMasterModel>(model, MasterCache.Type.UserCognomen);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.UserCognomen);
        }

        this.userCognomenList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? this.versions.all.cogs : 0, MasterCache.Type.UserCognomen);
        }
    }

    /// <summary>
    /// Replaces the emblem list, sorted by seq, with the same write-through rule as the other
    /// setters.
    /// </summary>
    private void SetUserEmblemData(UserEmblemMasterModel[] embs, bool cached = false) {
        if(null == embs) {
            return;
        }

        this.userEmblemList.Clear();
        this.userEmblemDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.UserEmblem);
        }
        foreach(UserEmblemMasterModel model in embs) {
            this.userEmblemList.Add(model);
            if(!cached) {
                SaveManager.Instance.SaveCache<UserEmblemMasterModel>(model, MasterCache.Type.UserEmblem);
            }
        }
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.UserEmblem);
        }

        this.userEmblemList.Sort((m1, m2) => { return m1.seq.CompareTo(m2.seq); });

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? this.versions.all.embs : 0, MasterCache.Type.UserEmblem);
        }
    }

    /// <summary>
    /// Rebuilds the skill-turn-stop tables with fresh zeroed arrays. Levels missing from the
    /// response end up at 0, and entries whose lv is outside 1 to 3 are ignored.
    /// </summary>
    private void SetSkillTurnStopAbilityData(AllMasterModel masterData) {
        this.skillTurnStopCntrProb = new int[3];
        if(null != masterData.skillTurnStopCntr) {
            for(int i = 0; i < masterData.skillTurnStopCntr.Length; ++i) {
                try {
                    // For example, an entry with lv 2 and prob 35 stores 35 at index 1. Any
                    // exception raised while reading an entry is swallowed, and the loop moves on
                    // to the next one.
                    var lv = masterData.skillTurnStopCntr[i].lv;
                    switch(lv) {
                    case 1:
                    case 2:
                    case 3:
                        this.skillTurnStopCntrProb[lv - 1] = masterData.skillTurnStopCntr[i].prob;
                        break;
                    default:
                        break;
                    }
                } catch(Exception) { }
            }
        }
        this.skillTurnStopAtkProb = new int[3];
        if(null != masterData.skillTurnStopAtk) {
            for(int i = 0; i < masterData.skillTurnStopAtk.Length; ++i) {
                try {
                    var lv = masterData.skillTurnStopAtk[i].lv;
                    switch(lv) {
                    case 1:
                    case 2:
                    case 3:
                        this.skillTurnStopAtkProb[lv - 1] = masterData.skillTurnStopAtk[i].prob;
                        break;
                    default:
                        break;
                    }
                } catch(Exception) { }
            }
        }
    }

    /// <summary>
    /// Same level mapping as SetSkillTurnStopAbilityData, applied to the sleep attack and counter
    /// tables.
    /// </summary>
    private void SetSleepAbilityData(AllMasterModel masterData) {
        this.sleepCntrProb = new int[3];
        if(null != masterData.sleepCntr) {
            for(int i = 0; i < masterData.sleepCntr.Length; ++i) {
                try {
                    var lv = masterData.sleepCntr[i].lv;
                    switch(lv) {
                    case 1:
                    case 2:
                    case 3:
                        this.sleepCntrProb[lv - 1] = masterData.sleepCntr[i].prob;
                        break;
                    default:
                        break;
                    }
                } catch(Exception) { }
            }
        }
        this.sleepAtkProb = new int[3];
        if(null != masterData.sleepAtk) {
            for(int i = 0; i < masterData.sleepAtk.Length; ++i) {
                try {
                    var lv = masterData.sleepAtk[i].lv;
                    switch(lv) {
                    case 1:
                    case 2:
                    case 3:
                        this.sleepAtkProb[lv - 1] = masterData.sleepAtk[i].prob;
                        break;
                    default:
                        break;
                    }
                } catch(Exception) { }
            }
        }
    }

    /// <summary>
    /// Levels 1 to 3 write probability, turn, type and value into index lv-1 of each matching
    /// table. Entries with other levels are ignored.
    /// </summary>
    private void SetHpRcvLimitDownAbilityData(AllMasterModel masterData) {
        this.hpRcvLimitDownCntrProb = new int[3];
        if(null != masterData.hpRcvLimitDownCntr) {
            for(int i = 0; i < masterData.hpRcvLimitDownCntr.Length; ++i) {
                try {
                    var lv = masterData.hpRcvLimitDownCntr[i].lv;
                    switch(lv) {
                    case 1:
                    case 2:
                    case 3:
                        this.hpRcvLimitDownCntrProb[lv - 1] = masterData.hpRcvLimitDownCntr[i].prob;
                        this.hpRcvLimitDownCntrTurn[lv - 1] = masterData.hpRcvLimitDownCntr[i].turn;
                        this.hpRcvLimitDownCntrType[lv - 1] = masterData.hpRcvLimitDownCntr[i].type;
                        this.hpRcvLimitDownCntrVal[lv - 1] = masterData.hpRcvLimitDownCntr[i].val;
                        break;
                    default:
                        break;
                    }
                } catch(Exception) { }
            }
        }
        this.hpRcvLimitDownAtkProb = new int[3];
        if(null != masterData.hpRcvLimitDownAtk) {
            for(int i = 0; i < masterData.hpRcvLimitDownAtk.Length; ++i) {
                try {
                    var lv = masterData.hpRcvLimitDownAtk[i].lv;
                    switch(lv) {
                    case 1:
                    case 2:
                    case 3:
                        this.hpRcvLimitDownAtkProb[lv - 1] = masterData.hpRcvLimitDownAtk[i].prob;
                        this.hpRcvLimitDownAtkTurn[lv - 1] = masterData.hpRcvLimitDownAtk[i].turn;
                        this.hpRcvLimitDownAtkType[lv - 1] = masterData.hpRcvLimitDownAtk[i].type;
                        this.hpRcvLimitDownAtkVal[lv - 1] = masterData.hpRcvLimitDownAtk[i].val;
                        break;
                    default:
                        break;
                    }
                } catch(Exception) { }
            }
        }
    }

    /// <summary>
    /// Copies each level's exp into a new array of the same length as attr_lv.
    /// </summary>
    private void SetAttrLv(AllMasterModel masterData) {
        this.subAttrLvExp = new int[masterData.attr_lv.Length];
        for(int i=0; i < this.subAttrLvExp.Length; i++) {
            this.subAttrLvExp[i] = masterData.attr_lv[i].exp;
        }
    }

    /// <summary>
    /// Handles the asset bundle master operation by applying its adapter.
    /// </summary>
    private void SetAssetBundleData(WWWOperation op) {
        var adapter = op.GetVals<WWWAssetBundleAdapter>();
        SetAssetBundleData(adapter);
    }


	private void SetMpAssetBundleData(WWWOperation op){
		WWWMpAssetBundleAdapter adapter = op.GetVals<WWWMpAssetBundleAdapter>();
		SetMpAssetBundleData(adapter);
	}

    /// <summary>
    /// Replaces each bundle category only when the response includes it, so an absent category
    /// keeps its previous entries. Dictionary.Add throws on a repeated aid within a category.
    /// </summary>
    private void SetAssetBundleData(WWWAssetBundleAdapter asset)
    {
        if (null != asset.units)
        {
            abUnitDic.Clear();
            for (int i = 0; i < asset.units.Length; ++i)
            {
                AssetBundleMasterModel unit = asset.units[i];
                abUnitDic.Add(unit.aid, unit);
            }
        }
        if (null != asset.unitsIcon)
        {
            abUnitIconDic.Clear();
            for (int i = 0; i < asset.unitsIcon.Length; ++i)
            {
                AssetBundleMasterModel unit = asset.unitsIcon[i];
                abUnitIconDic.Add(unit.aid, unit);
            }
        }
        if (null != asset.stages)
        {
            abStageDic.Clear();
            foreach (AssetBundleMasterModel stage in asset.stages)
            {
                abStageDic.Add(stage.aid, stage);
            }
        }        
        if (null != asset.stagesIcon) 
		{
			abStageIconDic.Clear();

			foreach (AssetBundleMasterModel stage in asset.stagesIcon)
			{
				abStageIconDic.Add(stage.aid, stage);
			}
		}
        if (null != asset.gachas)
        {
            abGachaDic.Clear();
            foreach (AssetBundleMasterModel gacha in asset.gachas)
            {
                abGachaDic.Add(gacha.aid, gacha);
            }
        }
        if (null != asset.sounds)
        {
            abSoundDic.Clear();
            foreach (AssetBundleMasterModel sound in asset.sounds)
            {
                abSoundDic.Add(sound.aid, sound);
            }
        }
		if (null != asset.fonts)
		{
			abFontDic.Clear();
			foreach (AssetBundleMasterModel sound in asset.fonts)
			{
				abFontDic.Add(sound.aid, sound);
			}
		}
        if (null != asset.collabos)
        {
            abCollaboDic.Clear();
            foreach (AssetBundleMasterModel model in asset.collabos)
            {
                abCollaboDic.Add(model.aid, model);
            }
        }
        if (null != asset.se)
        {
            abSeDic.Clear();
            foreach (AssetBundleMasterModel model in asset.se)
            {
                abSeDic.Add(model.aid, model);
            }
        }
        if (null != asset.embs)
        {
            abEmblemDic.Clear();
            foreach (var model in asset.embs)
            {
				abEmblemDic.Add(model.aid, model);
            }
        }
        if (null != asset.intruders)
        {
            abIntruderDic.Clear();
            foreach (AssetBundleMasterModel model in asset.intruders)
            {
                abIntruderDic.Add(model.aid, model);
            }
        }
		// Packages are replaced only by a non-empty array; null or empty keeps the earlier package
		// list.
		if (null != asset.packages && 0 < asset.packages.Length)
		{
			this.assetBundlePackages = asset.packages;
		}
        if(null != asset.tutorial) {
            abTutorialDic.Clear();
            for(int i = 0; i < asset.tutorial.Length; ++i) {
                AssetBundleMasterModel tutorial = asset.tutorial[i];
                abTutorialDic.Add(tutorial.aid, tutorial);
            }
        }
        if (null != asset.stamp) {
            abLoginStampDic.Clear();
            for (int i = 0; i < asset.stamp.Length; ++i) {
                AssetBundleMasterModel stamp = asset.stamp[i];
                abLoginStampDic.Add(stamp.aid, stamp);
            }
        }

        if(null != asset.gachaMissionGacha) {
            abGachaMissionDic.Clear();
            for(int i = 0; i < asset.gachaMissionGacha.Length; ++i) {
                AssetBundleMasterModel gacha = asset.gachaMissionGacha[i];
                abGachaMissionDic.Add(gacha.aid, gacha);
            }
        }

		// The badges array in the response fills the soul bundle dictionary, which
		// GetAssetBundleDic returns for AssetBundleType.Soul.
		if (null != asset.badges) {
			abSoulDic.Clear();
			for (int i = 0; i < asset.badges.Length; ++i)
			{
				AssetBundleMasterModel badge = asset.badges[i];
				abSoulDic.Add(badge.aid, badge);
			}
		}
    }


	/// <summary>
	/// Applies the multiplayer bundle lists. Stamps, weather and weather icons are each replaced
	/// when present.
	/// </summary>
	private void SetMpAssetBundleData(WWWMpAssetBundleAdapter asset){

		if (null != asset.stamps)
		{
			abMpStampDic.Clear();
			for (int i = 0; i < asset.stamps.Length; ++i)
			{
				AssetBundleMasterModel stamp = asset.stamps[i];
				abMpStampDic.Add(stamp.aid, stamp);
			}
		}

		if (null != asset.weather)
		{
			abMpWeatherDic.Clear();
			for (int i = 0; i < asset.weather.Length; ++i)
			{
				AssetBundleMasterModel weather = asset.weather[i];
				abMpWeatherDic.Add(weather.aid, weather);
			}
		}

		if (null != asset.weather_icon)
		{
			abMpWeatherIconDic.Clear();
			for (int i = 0; i < asset.weather_icon.Length; ++i)
			{
				AssetBundleMasterModel weather_icon = asset.weather_icon[i];
				abMpWeatherIconDic.Add(weather_icon.aid, weather_icon);
			}
		}

		// Map textures are applied only when the response includes them, so the map dictionary
		// keeps its entries otherwise.
		if (null != asset.maptex) {//ステージ毎の非同期ロードのため、無理なダウンロードを行わない.
			SetMpMapTexAssetBundleData(asset);
		}
	}

	//MP ステージ毎に設定を行うためのpublic.
	public void SetMpMapTexAssetBundleData(WWWMpAssetBundleAdapter asset){

		Dictionary<int, MpEventDateMasterModel> date = Instance.MpEventDateDic;

		//画像のダウンロードも特殊に行う.
		if (null != asset.maptex)
		{
			// The map dictionary is cleared and refilled as a whole, so a partial list drops the
			// entries it does not contain.
			abMpMapDic.Clear();
			for (int i = 0; i < asset.maptex.Length; ++i)
			{
				AssetBundleMasterModel map = asset.maptex[i];
				abMpMapDic.Add(map.aid, map);
			}
		}
	}

    #region ボーナス
    private void SetBonusData(WWWOperation op)
    {
        BonusModelList adapter = op.GetVals<BonusModelList>();
        if(null == adapter)
        {
            return;
        }
        SetBonusData(adapter.bonuses);
    }
    /// <summary>
    /// Replaces every bonus with the given array; null keeps the current bonuses. Bonuses are not
    /// written to disk.
    /// </summary>
    private void SetBonusData(BonusModel[] bonuses)
    {
        if (null == bonuses)
        {
            return;
        }

        bonusModelList.Clear();

        // リストに追加
        foreach (BonusModel data in bonuses)
        {
            bonusModelList.Add(data);
        }
    }
    #endregion
    #region Badge

	/// <summary>
	/// Replaces badges by id and as a list. A repeated id keeps the later model in the dictionary
	/// but appears twice in the list.
	/// </summary>
	private void SetBadgeData(BadgeMasterModel[] badges, bool cached = false) {
		if(null == badges) {
			return;
		}

		this.badgeDictionary.Clear();
        this.badgeList.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.Badge);
        }
		for(int i=0; i < badges.Length; i++) {
			var badge = badges[i];
			this.badgeDictionary[badge.id] = badge;
            this.badgeList.Add(badge);
            if(!cached) {
                SaveManager.Instance.SaveCache<BadgeMasterModel>(badge, MasterCache.Type.Badge);
            }
		}
        // The list is sorted by seq with subtraction. For example, seq 4 against seq 2 returns 2,
        // which puts seq 2 first.
        this.badgeList.Sort((x, y) => { return x.seq - y.seq; });
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.Badge);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.badges : 0, MasterCache.Type.Badge);
        }
	}


	#endregion

    #region Purchase

    /// <summary>
    /// Replaces purchases keyed by product id string, with a later repeat overwriting an earlier
    /// one, and records the version under the all-master purches block.
    /// </summary>
    private void SetPurchaseData(PurchaseMasterModel[] purchases, bool cached = false) {
        if(null == purchases) {
            return;
        }

		purchaseDictionary.Clear();

		if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.Purchase);
        }
		for(int i=0; i < purchases.Length; i++) {
			var purchase = purchases[i];
			this.purchaseDictionary[purchase.id] = purchase;
            if(!cached) {
                SaveManager.Instance.SaveCache<PurchaseMasterModel>(purchase, MasterCache.Type.Purchase);
            }
		}
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.Purchase);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.purches : 0, MasterCache.Type.Purchase);
        }
    }

	/// <summary>
	/// Same write-through pattern as SetPurchaseData, applied to point rewards under the
	/// GooglePointReward cache type.
	/// </summary>
	private void SetPointRewardData(PointRewardMasterModel[] pointRewards, bool cached = false) {
		if(null == pointRewards) {
			return;
		}

		pointRewardDictionary.Clear();

		if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.GooglePointReward);
        }
		for(int i=0; i < pointRewards.Length; i++) {
			var pointReward = pointRewards[i];
			this.pointRewardDictionary[pointReward.id] = pointReward;
            if(!cached) {
                SaveManager.Instance.SaveCache<PointRewardMasterModel>(pointReward, MasterCache.Type.GooglePointReward);
            }
		}
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.GooglePointReward);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.googlePointReward : 0, MasterCache.Type.GooglePointReward);
        }
    }
    #endregion

    #region MP
    /// <summary>
    /// After storing the event schedule, it restores the event the player joined from disk and has
    /// MpManager check the current event. Both steps run even when the schedule was empty and left
    /// unchanged.
    /// </summary>
    private void SetMpEventData(WWWOperation op) {
		var mpEvent = op.GetVals<MpEventDateMasterModel[]>();
        this.SetMpEventData(mpEvent);
        // MpManager's event_id is set from disk before CheckCurrentEventId runs, so the check sees
        // the saved event.
        MpManager.Instance.event_id = SaveManager.Instance.LoadMyJoinedEventId();
        MpManager.Instance.CheckCurrentEventId();
	}

    /// <summary>
    /// Null or empty input keeps the existing schedule. Otherwise the dictionary is replaced, with
    /// a repeated id keeping the later entry.
    /// </summary>
    public void SetMpEventData(MpEventDateMasterModel[] mpEvent) {
		if(UnityUtility.IsNullOrEmpty(mpEvent)) {
            return;
        }
        this.mpEvtDateDic.Clear();
        for(int i=0; i < mpEvent.Length; i++) {
            this.mpEvtDateDic[mpEvent[i].id] = mpEvent[i];
        }
	}
    #endregion
    #region Awaken

    /// <summary>
    /// Same write-through pattern as the other setters, with the version taken from the
    /// awakenAbility block.
    /// </summary>
    private void SetAwakenPowerData(AwakenPowerMasterModel[] awakens, bool cached = false)
	{
		if (null == awakens)
		{
			return;
		}

		awakenPowerDictionary.Clear();

		if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.AwakenPower);
        }
		for(int i=0; i < awakens.Length; i++) {
			var awaken = awakens[i];
			this.awakenPowerDictionary[awaken.id] = awaken;
            if(!cached) {
                SaveManager.Instance.SaveCache<AwakenPowerMasterModel>(awaken, MasterCache.Type.AwakenPower);
            }
		}
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.AwakenPower);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.awakenAbility : 0, MasterCache.Type.AwakenPower);
        }
	}

	#endregion

	#region SkillEffect

	/// <summary>
	/// Replaces skill effects by id with the write-through pattern, recording the version from the
	/// skillEffects block.
	/// </summary>
	private void SetSkillEffectData(SkillEffectMasterModel[] skillEffects, bool cached = false)
	{
		if (null == skillEffects)
		{
			return;
		}

		skillEffectDictionary.Clear();

        if(!cached) {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.SkillEffect);
        }
		for(int i=0; i < skillEffects.Length; i++) {
			var skillEffect = skillEffects[i];
			this.skillEffectDictionary[skillEffect.id] = skillEffect;
            if(!cached) {
                SaveManager.Instance.SaveCache<SkillEffectMasterModel>(skillEffect, MasterCache.Type.SkillEffect);
            }
		}
        if(!cached) {
            SaveManager.Instance.CloseCache(MasterCache.Type.SkillEffect);
        }

        if(!cached) {
            UpdateVersion((this.versions.all != null) ? versions.all.skillEffects : 0, MasterCache.Type.SkillEffect);
        }

        if(null == skillEffects) {
            return;
        }

        skillEffectDictionary.Clear();

        for(int i=0; i < skillEffects.Length; i++) {
            var skillEffect = skillEffects[i];
            this.skillEffectDictionary[skillEffect.id] = skillEffect;
        }
    }

	#endregion

    #region CollaboPeriod

    /// <summary>
    /// Groups collabo periods by type, keeping the delivered order within each type.
    /// GetCollaboPeriod relies on that order to pick the first match.
    /// </summary>
    private void SetCollaboPeriodData(CollaboPeriodMasterModel[] masters, bool cached = false)
    {
        if (null == masters)
        {
            return;
        }

        collaboPeriodDictionary.Clear();

        if (!cached)
        {
            SaveManager.Instance.OpenWriteCache(MasterCache.Type.CollaboPeriod);
        }

        for (int i = 0; i < masters.Length; ++i)
        {
            CollaboPeriodMasterModel master = masters[i];
            List<CollaboPeriodMasterModel> list = null;

            // The first period of a type creates that type's list, and later periods are appended
            // to it.
            if (!collaboPeriodDictionary.TryGetValue(master.type, out list))
            {
                list = new List<CollaboPeriodMasterModel>();
                collaboPeriodDictionary.Add(master.type, list);
            }
            list.Add(master);

            if (!cached)
            {
                SaveManager.Instance.SaveCache<CollaboPeriodMasterModel>(master, MasterCache.Type.CollaboPeriod);
            }
        }

        if (!cached)
        {
            SaveManager.Instance.CloseCache(MasterCache.Type.CollaboPeriod);
        }

        if (!cached)
        {
            UpdateVersion((this.versions.all != null) ? versions.all.collabo : 0, MasterCache.Type.CollaboPeriod);
        }
    }
    #endregion
    #region マスター取得
    /// <summary>
    /// The versions are copied before the setters run, because the dungeon handlers read
    /// versions.dungeon when recording their versions.
    /// </summary>
    private void SetDungeonMasterData(WWWOperation op)
    {
        var dungeons = op.GetVals<DungeonsModel>();
        this.versions.dungeon = dungeons.versions.Copy();
        SetDungeonData(dungeons);
    }
    /// <summary>
    /// An empty unit list from the server means the cached copy is current, so it is loaded from
    /// disk instead.
    /// </summary>
    private void SetUnitMasterData(WWWOperation op)
    {
        var adapter = op.GetVals<WWWUnitAdapter>();
        this.versions.unit = adapter.versions.Copy();
        if(null == adapter.units || 0 == adapter.units.Length) {
            LoadCachedUnitMasterData();
        } else {
            SetUnitData(adapter.units, false);
        }
    }
    /// <summary>
    /// The versions are copied first for the same reason as above; an empty mission list falls back
    /// to the disk cache.
    /// </summary>
    private void SetMissionMasterData(WWWOperation op)
    {
        var missions = op.GetVals<MissionsModel>();
        this.versions.mission = missions.versions.Copy();
        if(null == missions.missions || 0 == missions.missions.Length) {
            LoadCachedMissionMasterData();
        } else {
            SetMissionData(missions.missions, false);
        }
    }
    /// <summary>
    /// Items and gimmicks fall back to disk independently, so one can come from the server while
    /// the other comes from the cache.
    /// </summary>
    private void SetDungeonInfoMasterData(WWWOperation op)
    {
        var info = op.GetVals<DungeonInfoModel>();
        this.versions.dungeonInfo = info.versions.Copy();
        if(null == info.fieldItems || 0 == info.fieldItems.Length) {
            LoadCachedFieldItemMasterData();
        } else {
            SetFieldItemData(info.fieldItems, false);
        }
        if(null == info.fieldGimmicks  || 0 == info.fieldGimmicks.Length) {
            LoadCachedFieldGimmickMasterData();
        } else {
            SetFieldGimmickData(info.fieldGimmicks, false);
        }
    }
#endregion

	#region MP
	/// <summary>
	/// Loads stamps from disk only when none are in memory. A failed load deletes the stamp cache
	/// so that the next version check sees nothing cached. The other LoadCachedMp methods follow
	/// the same pattern.
	/// </summary>
	private void LoadCachedMpStampMasterData() {
		if(mpStampDic.Count > 0) {return;}

		var stamps = SaveManager.Instance.LoadCache<MpStampMasterModel>(MasterCache.Type.MpStamp);
		if(null != stamps){
			SetMpStampData(stamps, true);
		}else{
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpStamp);
		}
	}
    /// <summary>
    /// This setter and the multiplayer setters after it use the write-through pattern, recording
    /// versions from the mpNoneDate block, which can be null and then records 0.
    /// </summary>
    private void SetMpStampData(MpStampMasterModel[] stamps, bool cached = false){
		if(null == stamps) {
			return;
		}

		mpStampDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpStamp);
		}
		for(int i = 0 ; i < stamps.Length; ++i)
		{
			var model = stamps[i];
			mpStampDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpStampMasterModel>(model, MasterCache.Type.MpStamp);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpStamp);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.stamps : 0, MasterCache.Type.MpStamp);
		}
	}

	private void LoadCachedMpTickerMasterData() {
		if(mpTickerDic.Count > 0) {return;}

		var tickers = SaveManager.Instance.LoadCache<MpTickerMasterModel>(MasterCache.Type.MpTicker);
		if(null != tickers) {
			SetMpTickerData(tickers, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpTicker);
		}
	}
	private void SetMpTickerData(MpTickerMasterModel[] tickers, bool cached = false) {
		if(null == tickers) {
			return;
		}

		mpTickerDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpTicker);
		}
		for(int i = 0 ; i < tickers.Length; ++i)
		{
			var model = tickers[i];
			mpTickerDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpTickerMasterModel>(model, MasterCache.Type.MpTicker);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpTicker);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.tickers : 0, MasterCache.Type.MpTicker);
		}
	}

    private void LoadCachedMpMsgMasterData() {
		if(mpMsgDic.Count > 0) {return;}

		var msgs = SaveManager.Instance.LoadCache<MpMsgMasterModel>(MasterCache.Type.MpMsg);
		if(null != msgs){
			SetMpMsgData(msgs, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpMsg);
		}
	}
	private void SetMpMsgData(MpMsgMasterModel[] msgs, bool cached = false){
		if(null == msgs) {
			return;
		}

		mpMsgDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpMsg);
		}
		for(int i = 0 ; i < msgs.Length; ++i)
		{
			var model = msgs[i];
			mpMsgDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpMsgMasterModel>(model, MasterCache.Type.MpMsg);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpMsg);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.messages : 0, MasterCache.Type.MpMsg);
		}
	}

    private void LoadCachedMpPlayerColorMasterData() {
		if(mpPlayerColorDic.Count > 0) {return;}

		var pcolors = SaveManager.Instance.LoadCache<MpPlayerColorMasterModel>(MasterCache.Type.MpPlayerColor);
		if(null != pcolors){
			SetMpPlayerColorData(pcolors, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpPlayerColor);
		}
	}
	private void SetMpPlayerColorData(MpPlayerColorMasterModel[] pcolors, bool cached = false){
		if(null == pcolors) {
			return;
		}

		mpPlayerColorDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpPlayerColor);
		}
		for(int i = 0 ; i < pcolors.Length; ++i)
		{
			var model = pcolors[i];
			mpPlayerColorDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpPlayerColorMasterModel>(model, MasterCache.Type.MpPlayerColor);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpPlayerColor);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.pcolors : 0, MasterCache.Type.MpPlayerColor);
		}
	}

    private void LoadCachedMpDmyMasterData() {
		if(mpDmyDic.Count > 0) {return;}

		var dmys = SaveManager.Instance.LoadCache<MpDmyMasterModel>(MasterCache.Type.MpDmy);
		if(null != dmys){
			SetMpDmyData(dmys, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpDmy);
		}
	}
	private void SetMpDmyData(MpDmyMasterModel[] dmys, bool cached = false){
		if(null == dmys) {
			return;
		}

		mpDmyDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpDmy);
		}
		for(int i = 0 ; i < dmys.Length; ++i)
		{
			var model = dmys[i];
			mpDmyDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpDmyMasterModel>(model, MasterCache.Type.MpDmy);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpDmy);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.dmy : 0, MasterCache.Type.MpDmy);
		}
	}

    private void LoadCachedMpLockMasterData() {
		if(mpLockDic.Count > 0) {return;}

		var locks = SaveManager.Instance.LoadCache<MpLockMasterModel>(MasterCache.Type.MpLock);
		if(null != locks){
			SetMpLockData(locks, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpLock);
		}
	}
	private void SetMpLockData(MpLockMasterModel[] locks, bool cached = false){
		if(null == locks) {
			return;
		}

		mpLockDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpLock);
		}
		for(int i = 0 ; i < locks.Length; ++i)
		{
			var model = locks[i];
			mpLockDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpLockMasterModel>(model, MasterCache.Type.MpLock);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpLock);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.locks : 0, MasterCache.Type.MpLock);
		}
	}

    private void LoadCachedMpWeatherMasterData() {
		if(mpWeatherDic.Count > 0) {return;}

		var weathers = SaveManager.Instance.LoadCache<MpWeatherMasterModel>(MasterCache.Type.MpWeather);
		if(null != weathers){
			SetMpWeatherData(weathers, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpWeather);
		}
	}
	private void SetMpWeatherData(MpWeatherMasterModel[] weathers, bool cached = false){
		if(null == weathers) {
			return;
		}

		mpWeatherDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpWeather);
		}
		for(int i = 0 ; i < weathers.Length; ++i)
		{
			var model = weathers[i];
			mpWeatherDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpWeatherMasterModel>(model, MasterCache.Type.MpWeather);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpWeather);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.weather : 0, MasterCache.Type.MpWeather);
		}
	}

    private void LoadCachedMpYellMasterData() {
		if(yellDic.Count > 0) {return;}

		var yells = SaveManager.Instance.LoadCache<MpYellMasterModel>(MasterCache.Type.MpYell);
		if(null != yells){
			SetMpYellData(yells, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.MpYell);
		}
	}
	private void SetMpYellData(MpYellMasterModel[] yells, bool cached = false){
		if(null == yells) {
			return;
		}

		yellDic.Clear();

		if(!cached) {
			SaveManager.Instance.OpenWriteCache(MasterCache.Type.MpYell);
		}
		for(int i = 0 ; i < yells.Length; ++i)
		{
			var model = yells[i];
			yellDic[model.id] = model;
			if(!cached) {
				SaveManager.Instance.SaveCache<MpYellMasterModel>(model, MasterCache.Type.MpYell);
			}
		}
		if(!cached) {
			SaveManager.Instance.CloseCache(MasterCache.Type.MpYell);
		}

		if(!cached) {
			UpdateVersion((versions.mpNoneDate != null) ? versions.mpNoneDate.yells : 0, MasterCache.Type.MpYell);
		}
	}

	/// <summary>
	/// Reloads every saved map master into memory without saving it again. A missing JSON file
	/// resets the map cache.
	/// </summary>
	private void LoadCachedMpMapMasterData() {
		var maps = SaveManager.Instance.LoadJsonCache<MpEventMapMasterCache>(MpEventMapMasterCache.FileName);
		if(null != maps) {
			for(int i=0; i < maps.masterList.Count; i++) {
				this.SetMpMapData(maps.masterList[i], true);
			}
		} else {
			this.DeleteMpEventMapCache();
		}
	}
	/// <summary>
	/// Inserts or replaces the map for the given event_id, then saves the whole cache unless
	/// withoutSave is true. A null map, or one with no map_path, is ignored.
	/// </summary>
	public void SetMpMapData(MpEventMapMasterModel map, bool withoutSave = false) {
		if(null == map || null == map.map_path) {
			return;
		}

        if(null == this.mpMapCache.masterList) {
            this.mpMapCache.masterList = new List<MpEventMapMasterModel>(8);
        }

        bool found = false;

        // A map for an event already present replaces that entry in place, which keeps one entry
        // per event.
        for(int i=0; i < this.mpMapCache.masterList.Count; i++) {
            if(this.mpMapCache.masterList[i].event_id == map.event_id) {
                this.mpMapCache.masterList[i] = map;
                found = true;
                break;
            }
        }

        if(!found) {
            this.mpMapCache.masterList.Add(map);
        }

		// The whole cache is written each time, using its current version.
		if(!withoutSave) {
			this.mpMapCache.SaveDisk(MpEventMapMasterCache.FileName, this.mpMapCache.version);
		}
	}

	/// <summary>
	/// Deletes the JSON file and starts from an empty cache, so GetMpEventMapMasterVer reports 0
	/// for every event.
	/// </summary>
	public void DeleteMpEventMapCache() {
		SaveManager.Instance.DeleteJsonCache(MpEventMapMasterCache.FileName);
		this.mpMapCache = new MpEventMapMasterCache();
	}

    /// <summary>
    /// Applies the all-master response section by section. Each list either replaces the stored
    /// data or falls back to its disk cache when empty, and the scalar battle parameters are copied
    /// as they are.
    /// </summary>
    private void SetAllMasterData(WWWOperation op)
    {
        var result = op.GetVals<AllMasterModel>();

        // The version block is copied before any setter runs, because the setters read
        // versions.all.
        this.versions.all = result.versions.Copy();
        if(null == result.skills || 0 == result.skills.Length) {
            LoadCachedSkillMasterData();
        } else {
            SetSkillData(result.skills, false);
        }
        if(null == result.leaderSkills || 0 == result.leaderSkills.Length) {
            LoadCachedLeaderSkillMasterData();
        } else {
            SetLeaderSkillData(result.leaderSkills, false);
        }
        if(null == result.slateRewards || 0 == result.slateRewards.Length) {
            LoadCachedSlateMasterData();
        } else {
            SetSlateRewardData(result.slateRewards, false);
        }
        // Asset bundles, multiplayer bundles and bonuses are applied directly, with no disk
        // fallback.
        SetAssetBundleData(result.asset);
		SetMpAssetBundleData(result.mp_asset);
        SetBonusData(result.bonuses);
        if(null == result.badges || 0 == result.badges.Length) {
			LoadCachedBadgeMasterData();
		} else {
			SetBadgeData(result.badges, false);
		}
		if(null == result.abilities || 0 == result.abilities.Length) {
			LoadCachedAbilityMasterData();
		} else {
			SetAbilities(result.abilities, false);
		}
        if(null == result.buffs || 0 == result.buffs.Length) {
            LoadCachedFriendBuffMasterData();
        } else {
            SetFriendBuffData(result.buffs, false);
        }
        if(null == result.cogs || 0 == result.cogs.Length) {
            LoadCachedUserCognomenMasterData();
        } else {
            SetUserCognomenData(result.cogs, false);
        }
        if(null == result.embs || 0 == result.embs.Length) {
            LoadCachedUserEmblemMasterData();
        } else {
            SetUserEmblemData(result.embs, false);
        }
        if(null == result.awakenAbility || 0 == result.awakenAbility.Length) {
			LoadCachedAwakenPowerMasterData();
		} else {
			SetAwakenPowerData(result.awakenAbility, false);
		}
        // The server decides between network and cache from the shop list alone. An empty shop
        // list loads the cached purchases, even if promos or packages were sent.
        if(null == result.purches || null == result.purches.shops || 0 == result.purches.shops.Length) {
			LoadCachedPurchaseMasterData();
		} else {
			// Shops, promos and packages are merged into one array, each tagged with its own type
			// code, before a single write-through.
			var purchases = new List<PurchaseMasterModel>();
			if(null != result.purches.shops) {
                for(int i=0; i < result.purches.shops.Length; i++) {
                    purchases.Add(new PurchaseMasterModel(result.purches.shops[i], 0));
                }
            }
            if(null != result.purches.promos) {
                for(int i=0; i < result.purches.promos.Length; i++) {
                    purchases.Add(new PurchaseMasterModel(result.purches.promos[i], 1));
                }
            }
            if(null != result.purches.packages) {
                for(int i=0; i < result.purches.packages.Length; i++) {
                    purchases.Add(new PurchaseMasterModel(result.purches.packages[i], 2));
                }
            }
            SetPurchaseData(purchases.ToArray(), false);
        }
        if(null == result.collabo || 0 == result.collabo.Length) {
            LoadCachedCollaboPeriodMasterData();
        } else {
            SetCollaboPeriodData(result.collabo, false);
        }

        if(null == result.googlePointReward || null == result.googlePointReward.points || 0 == result.googlePointReward.points.Length) {
			LoadCachedPointRewardMasterData();
		} else {
			var pointRewards = new List<PointRewardMasterModel>();
			if(null != result.googlePointReward.points) {
                for(int i=0; i < result.googlePointReward.points.Length; i++) {
                    pointRewards.Add(new PointRewardMasterModel(result.googlePointReward.points[i]));
                }
            }
            SetPointRewardData(pointRewards.ToArray(), false);
        }
        // ABILITY PARAM
        SetSkillTurnStopAbilityData(result);
        SetSleepAbilityData(result);
        SetHpRcvLimitDownAbilityData(result);
        // Recovery duration and badge slot count are plain values; an absent value overwrites the
        // previous one with the response's default.
        this.staminaRecoverDuration = result.recover_min;
        SetAttrLv(result);

        this.maxOpenBadgeSlot = result.maxExtSlot;
        
        if(null == result.skillEffects || 0 == result.skillEffects.Length) {
            LoadCachedSkillEffectMasterData();
        } else {
            SetSkillEffectData(result.skillEffects, false);
        }
    }


	/// <summary>
	/// Applies the multiplayer master, section by section, in the same way as SetAllMasterData. The
	/// map masters always come from the JSON cache.
	/// </summary>
	private void SetMpMasterData(WWWOperation op)
	{
		var model = op.GetVals<MpMasterModel>();
		// A null version block is kept as null, which makes the multiplayer setters record version
		// 0.
		versions.mpNoneDate = (model.versions != null) ? model.versions.Copy() : null;

		if(UnityUtility.IsNullOrEmpty(model.stamps)) {
			LoadCachedMpStampMasterData();
		} else {
			SetMpStampData(model.stamps, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.tickers)) {
			LoadCachedMpTickerMasterData();
		} else {
			SetMpTickerData(model.tickers, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.messages)) {
			LoadCachedMpMsgMasterData();
		} else {
			SetMpMsgData(model.messages, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.pcolors)) {
			LoadCachedMpPlayerColorMasterData();
		} else {
			SetMpPlayerColorData(model.pcolors, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.dmy)) {
			LoadCachedMpDmyMasterData();
		} else {
			SetMpDmyData(model.dmy, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.locks)) {
			LoadCachedMpLockMasterData();
		} else {
			SetMpLockData(model.locks, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.weather)) {
			LoadCachedMpWeatherMasterData();
		} else {
			SetMpWeatherData(model.weather, false);
		}

		if(UnityUtility.IsNullOrEmpty(model.yells)) {
			LoadCachedMpYellMasterData();
		} else {
			SetMpYellData(model.yells, false);
		}

		// Map masters are restored from disk here; new ones arrive individually through
		// SetMpMapData.
		LoadCachedMpMapMasterData();
	}

    // マルチ 報酬マスター関連
    private void LoadCachedMpRewardMasterData() {
        // A null result means no usable reward file exists, so the file is deleted and the
        // in-memory copy cleared.
        this.mpRewardJsonCache = SaveManager.Instance.LoadJsonCache<MpEventRewardMasterModel>(MpEventRewardMasterModel.FileName);
        
        if(null != this.mpRewardJsonCache) {
            this.SetupMpEventRewardData(this.mpRewardJsonCache, true);
        } else {
            DeleteCachedMpRewardMasterData();
        }
    }
    /// <summary>
    /// Removes the reward file and forgets the in-memory copy, so GetMpEventRewardMasterVer returns
    /// 0.
    /// </summary>
    public void DeleteCachedMpRewardMasterData() {
        SaveManager.Instance.DeleteJsonCache(MpEventRewardMasterModel.FileName);
        this.mpRewardJsonCache = null;
    }
    /// <summary>
    /// Adopts a reward master that has rewards, saving it unless withoutSave is true. Null or empty
    /// input keeps the current one.
    /// </summary>
    public void SetupMpEventRewardData(MpEventRewardMasterModel m, bool withoutSave = false) {
        if(null == m || UnityUtility.IsNullOrEmpty(m.rewards)) {
            return;
        }

        this.mpRewardJsonCache = m;

        if(!withoutSave) {
            this.mpRewardJsonCache.SaveDisk(MpEventRewardMasterModel.FileName, this.mpRewardJsonCache.version);
        }
    }

    /// <summary>
    /// An empty reward response means the saved file is current, so it is loaded from disk.
    /// </summary>
    private void SetMpEventRewardData(WWWOperation op) {
        var model = op.GetVals<MpEventRewardMasterModel>();
        if(null == model || UnityUtility.IsNullOrEmpty(model.rewards)) {
            this.LoadCachedMpRewardMasterData();
        } else {
            this.SetupMpEventRewardData(model, false);
        }
    }

	//load when operation error
    private void LoadCachedUnitMasterData()
    {
        // Units already in memory make this a no-op. A failed disk load deletes the unit cache and
        // raises an assert, and the skill and mission loaders below do the same.
        if(unitList.Count > 0) {return;}

        var units = SaveManager.Instance.LoadCache<UnitMasterModel>(MasterCache.Type.Unit);
        if (null != units)
        {
            SetUnitData(units, true);
        }
        else
        {
            // Deleting the cache ensures the next request reports no cached units and receives the
            // full list.
            SaveManager.Instance.DeleteCache(MasterCache.Type.Unit);
			GameUtility.Assert(false, TAG, "LoadCachedUnitMasterData Error!!");
		}
    }

    private void LoadCachedSkillMasterData()
    {
        if(skillDictionary.Count > 0) {return;}

        var skills = SaveManager.Instance.LoadCache<SkillMasterModel>(MasterCache.Type.Skill);
        if (null != skills)
        {
            SetSkillData(skills, true);
        }
        else
        {
            SaveManager.Instance.DeleteCache(MasterCache.Type.Skill);
            GameUtility.Assert(false, TAG, "LoadCachedSkillMasterData Error!!");
        }
    }

    private void LoadCachedLeaderSkillMasterData()
    {
        if(leaderSkillDictionary.Count > 0) {return;}

        var skills = SaveManager.Instance.LoadCache<LeaderSkillMasterModel>(MasterCache.Type.LeaderSkill);
        if (null != skills)
        {
            SetLeaderSkillData(skills, true);
        }
        else
        {
            SaveManager.Instance.DeleteCache(MasterCache.Type.LeaderSkill);
			GameUtility.Assert(false, TAG, "LoadCachedLeaderSkillMasterData Error!!");
		}
    }

    private void LoadCachedSlateMasterData() {
        if(this.slateRewardList.Count > 0) {
            return;
        }
        var rewards = SaveManager.Instance.LoadCache<SlateRewardMasterModel>(MasterCache.Type.Slate);
        if(null != rewards) {
            this.SetSlateRewardData(rewards, true);
        } else {
            SaveManager.Instance.DeleteCache(MasterCache.Type.Slate);
            GameUtility.Assert(false, TAG, "LoadCachedSlateMasterData Error!!");
        }
    }

    private void LoadCachedFieldItemMasterData()
    {
        if(fieldItemDictionary.Count > 0) {return;}

        var fieldItems = SaveManager.Instance.LoadCache<FieldItemMasterModel>(MasterCache.Type.FieldItem);
        if (null != fieldItems)
        {
            SetFieldItemData(fieldItems, true);
        }
        else
        {
            SaveManager.Instance.DeleteCache(MasterCache.Type.FieldItem);
			GameUtility.Assert(false, TAG, "LoadCachedFieldItemMasterData Error!!");
		}
    }

    private void LoadCachedFieldGimmickMasterData()
    {
        if(fieldGimmickDictionary.Count > 0) {return;}

        var fieldGimmicks = SaveManager.Instance.LoadCache<FieldGimmickMasterModel>(MasterCache.Type.FieldGimmick);
        if (null != fieldGimmicks)
        {
            SetFieldGimmickData(fieldGimmicks, true);
        }
        else
        {
            SaveManager.Instance.DeleteCache(MasterCache.Type.FieldGimmick);
			GameUtility.Assert(false, TAG, "LoadCachedFieldGimmickMasterData Error!!");
		}
    }

	private void LoadCachedBadgeMasterData()
	{
		if(badgeDictionary.Count > 0) {return;}

		var badges = SaveManager.Instance.LoadCache<BadgeMasterModel>(MasterCache.Type.Badge);
		if(null != badges) {
			SetBadgeData(badges, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.Badge);
			GameUtility.Assert(false, TAG, "LoadCachedBadgeMasterData Error!!");
		}
	}

    private void LoadCachedFriendBuffMasterData() {
        if(this.friendBuffArray.Count > 0) {return;}

        var buffs = SaveManager.Instance.LoadCache<FriendBuffModel>(MasterCache.Type.FriendBuff);
        if(null != buffs) {
            this.SetFriendBuffData(buffs, true);
        } else {
            SaveManager.Instance.DeleteCache(MasterCache.Type.FriendBuff);
            GameUtility.Assert(false, TAG, "LoadCachedFriendBuffMasterData Error!!");
        }
    }

    private void LoadCachedMissionMasterData()
    {
        if(missionList.Count > 0) {return;}

        var missions = SaveManager.Instance.LoadCache<MissionMasterModel>(MasterCache.Type.mission);
        if (null != missions)
        {
            SetMissionData(missions, true);
        }
        else
        {
            SaveManager.Instance.DeleteCache(MasterCache.Type.mission);
            GameUtility.Assert(false, TAG, "LoadCachedMissionMasterData Error!!");
        }
    }

	private void LoadCachedAbilityMasterData() {
		if(abilityDictionary.Count > 0) {
			return;
		}
		
		var abilities = SaveManager.Instance.LoadCache<AbilityMasterModel>(MasterCache.Type.Ability);
		if (null != abilities) {
			SetAbilities(abilities, true);
		} else {
			SaveManager.Instance.DeleteCache(MasterCache.Type.Ability);
			GameUtility.Assert(false, TAG, "LoadCachedAbilityMasterData Error!!");
		}
	}
    private void LoadCachedUserCognomenMasterData() {
        if(this.userCognomenList.Count > 0) {return;}

        var cogs = SaveManager.Instance.LoadCache<UserCognomenMasterModel>(MasterCache.Type.UserCognomen);
        if(null != cogs) {
            this.SetUserCognomenData(cogs, true);
        } else {
            SaveManager.Instance.DeleteCache(MasterCache.Type.UserCognomen);
            GameUtility.Assert(false, TAG, "LoadCachedUserCognomenMasterData Error!!");
        }
    }

    private void LoadCachedUserEmblemMasterData() {
        if(this.userEmblemList.Count > 0) {return;}

        var embs = SaveManager.Instance.LoadCache<UserEmblemMasterModel>(MasterCache.Type.UserEmblem);
        if(null != embs) {
            this.SetUserEmblemData(embs, true);
        } else {
            SaveManager.Instance.DeleteCache(MasterCache.Type.UserEmblem);
            GameUtility.Assert(false, TAG, "LoadCachedUserEmblemMasterData Error!!");
        }
    }

	/// <summary>
	/// Unlike the unit and skill loaders, a failed purchase load deletes the cache without
	/// asserting. The point reward and collabo loaders behave the same way.
	/// </summary>
	private void LoadCachedPurchaseMasterData()
	{
        if(purchaseDictionary.Count > 0) {return;}

        var purchases = SaveManager.Instance.LoadCache<PurchaseMasterModel>(MasterCache.Type.Purchase);
		if (null != purchases)
		{
			SetPurchaseData(purchases, true);
		}
		else
		{
			SaveManager.Instance.DeleteCache(MasterCache.Type.Purchase);
		}
	}
	private void LoadCachedPointRewardMasterData()
	{
        if(pointRewardDictionary.Count > 0) {return;}

        var pointRewards = SaveManager.Instance.LoadCache<PointRewardMasterModel>(MasterCache.Type.GooglePointReward);
		if (null != pointRewards)
		{
			SetPointRewardData(pointRewards, true);
		}
		else
		{
			SaveManager.Instance.DeleteCache(MasterCache.Type.GooglePointReward);
		}
	}

	private void LoadCachedAwakenPowerMasterData()
	{
		if(awakenPowerDictionary.Count > 0) {return;}

		var AwakenPowers = SaveManager.Instance.LoadCache<AwakenPowerMasterModel>(MasterCache.Type.AwakenPower);
		if (null != AwakenPowers)
		{
			SetAwakenPowerData(AwakenPowers, true);
		}
		else
		{
			SaveManager.Instance.DeleteCache(MasterCache.Type.AwakenPower);
            GameUtility.Assert(false, TAG, "LoadCachedAwakenPowerMasterData Error!!");
        }
	}

	private void LoadCachedSkillEffectMasterData()
	{
		if(skillEffectDictionary.Count > 0) {return;}

		var skillEffects = SaveManager.Instance.LoadCache<SkillEffectMasterModel>(MasterCache.Type.SkillEffect);
		if (null != skillEffects)
		{
			SetSkillEffectData(skillEffects, true);
		}
		else
		{
			SaveManager.Instance.DeleteCache(MasterCache.Type.SkillEffect);
			GameUtility.Assert(false, TAG, "LoadCachedSkillEffectMasterData Error!!");
		}
	}

    private void LoadCachedCollaboPeriodMasterData()
    {
        if (collaboPeriodDictionary.Count > 0) { return; }

        var masters = SaveManager.Instance.LoadCache<CollaboPeriodMasterModel>(MasterCache.Type.CollaboPeriod);
        if (null != masters)
        {
            SetCollaboPeriodData(masters, true);
        }
        else
        {
            SaveManager.Instance.DeleteCache(MasterCache.Type.CollaboPeriod);
        }
    }
    #endregion

    public void WWWCancel(WWWOperation op)
    {

    }

    public void WWWFailed(WWWOperation op)
    {

    }

    /// <summary>
    /// Called once by Instance when the singleton is created. It fills the fixed gacha list.
    /// </summary>
    public void Initialize()
    {
        SetGachaData();
    }

    /// <summary>
    /// Maps a normal skill component id to the controller type that runs it, returning null for ids
    /// without a case.
    /// </summary>
    public Type GetSkillComponentType(int cid)
    {
        switch ((GameUtility.NormalSkillComponentID)cid)
        {
            case GameUtility.NormalSkillComponentID.Recovery:
                return typeof(SkillRecoveryController);
            case GameUtility.NormalSkillComponentID.Buff:
                return typeof(SkillBuffController);
            case GameUtility.NormalSkillComponentID.Attack:
                return typeof(SkillAttackController);
			case GameUtility.NormalSkillComponentID.BindArrow:
				return typeof(SkillBindArrowController);

            case GameUtility.NormalSkillComponentID.AttackDetach:
                return typeof(SkillDetachController);
            case GameUtility.NormalSkillComponentID.PartyAttack:
                return typeof(SkillPartyAttackController);
            case GameUtility.NormalSkillComponentID.AttackCharge:
                return typeof(SkillChargeController);
            case GameUtility.NormalSkillComponentID.MovingAttack:
                return typeof(SkillMovingAttackController);
            case GameUtility.NormalSkillComponentID.Gravity:
                return typeof(SkillGravityController);
            case GameUtility.NormalSkillComponentID.HpReversal:
                return typeof(SkillHpReverseController);
            case GameUtility.NormalSkillComponentID.TurnCount:
                return typeof(SkillTurnCountController);
            case GameUtility.NormalSkillComponentID.TripleBuff:
                return typeof(SkillTripleBuffController);
            case GameUtility.NormalSkillComponentID.SkillMove:
                return typeof(SkillMoveController);
        }

        return null;
    }

    /// <summary>
    /// Maps a large skill component id to its controller type. SkillMove shares the normal
    /// SkillMoveController, and unknown ids return null.
    /// </summary>
    public Type GetLargeSkillComponentType(int cid)
    {
        switch ((GameUtility.KS20150804.LargeSkillComponentID)cid)
        {
            case GameUtility.KS20150804.LargeSkillComponentID.Attack:
                return typeof(LargeSkillAttackController);
            case GameUtility.KS20150804.LargeSkillComponentID.Buff:
                return typeof(LargeSkillBuffController);
            case GameUtility.KS20150804.LargeSkillComponentID.Recovery:
                return typeof(LargeSkillRecoveryController);
			case GameUtility.KS20150804.LargeSkillComponentID.BindArrow:
				return typeof(LargeSkillBindArrowController);
            case GameUtility.KS20150804.LargeSkillComponentID.AttackDetach:
                return typeof(LargeSkillDetachController);
            case GameUtility.KS20150804.LargeSkillComponentID.PartyAttack:
                return typeof(LargeSkillPartyAttackController);
            case GameUtility.KS20150804.LargeSkillComponentID.AttackReposition:
                return typeof(LargeSkillRepositionController);
            case GameUtility.KS20150804.LargeSkillComponentID.Gravity:
                return typeof(LargeSkillGravityController);
            case GameUtility.KS20150804.LargeSkillComponentID.HpReversal:
                return typeof(LargeSkillHpReverseController);
            case GameUtility.KS20150804.LargeSkillComponentID.PresentTurnToPlayers:
                return typeof(LargeSkillPresentTurnToPlayersController);
            case GameUtility.KS20150804.LargeSkillComponentID.TurnCount:
                return typeof(LargeSkillTurnCountController);
            case GameUtility.KS20150804.LargeSkillComponentID.TripleBuff:
                return typeof(LargeSkillTripleBuffController);
            case GameUtility.KS20150804.LargeSkillComponentID.AttackRemakedDetach:
                return typeof(LargeSkillRemakedDetachController);
            case GameUtility.KS20150804.LargeSkillComponentID.CreateFieldObject:
                return typeof(LargeSkillCreateFieldObjController);
            case GameUtility.KS20150804.LargeSkillComponentID.SkillMove:
                return typeof(SkillMoveController);
        }

        return null;
    }

    /// <summary>
    /// Fills the normal gacha list with six fixed entries and empties the special list. Clearing
    /// the lists first keeps repeated calls from adding duplicates.
    /// </summary>
    private void SetGachaData()
    {
        gachaList.Clear();

		NormalGachaMasterModel normalGacha = new NormalGachaMasterModel();
        normalGacha.id = 12131024;
        gachaList.Add(normalGacha);

        NormalGachaMasterModel normalGacha2 = new NormalGachaMasterModel();
        normalGacha2.id = 22131024;
        normalGacha2.cost = 5;
        gachaList.Add(normalGacha2);

        NormalGachaMasterModel normalGacha3 = new NormalGachaMasterModel();
        normalGacha3.id = 32131024;
        normalGacha3.cost = 50;
        gachaList.Add(normalGacha3);

        NormalGachaMasterModel normalGacha4 = new NormalGachaMasterModel();
        normalGacha4.id = 42000000;
        normalGacha4.cost = 5;
        gachaList.Add(normalGacha4);

        NormalGachaMasterModel normalGacha5 = new NormalGachaMasterModel();
        normalGacha5.id = 82000000;
        normalGacha5.cost = 50;
        gachaList.Add(normalGacha5);

        NormalGachaMasterModel normalGacha6 = new NormalGachaMasterModel();
        normalGacha6.id = 142000000;
        normalGacha6.cost = 0; // リクルート結果で上書きするので 0でよい
        gachaList.Add(normalGacha6);

        specialGachaList.Clear();
    }

    /**
     * GameUtility.AssetBundleType を指定してダウンロード
     */
    private void SetAssetBundleOperation(GameUtility.AssetBundleType type) {
        // Indexed by the AssetBundleType value, so the position of each entry must follow the enum
        // order given in the comments. A null slot means that type is never bulk-downloaded here.
        var dics = new Dictionary<int, AssetBundleMasterModel>[] {
            abUnitDic,//GameUtility.AssetBundleType.Unit,
            abUnitIconDic,//GameUtility.AssetBundleType.UnitIcon,
            abStageDic,//GameUtility.AssetBundleType.Stage
            abStageIconDic,//GameUtility.AssetBundleType.StageIcon
            abGachaDic,//GameUtility.AssetBundleType.Gacha
            abSoundDic,//GameUtility.AssetBundleType.Sound
            abFontDic,//GameUtility.AssetBundleType.FontData
            null,//GameUtility.AssetBundleType.Collabo
            null,//GameUtility.AssetBundleType.Se
            abEmblemDic,//GameUtility.AssetBundleType.Emblem
            null,//GameUtility.AssetBundleType.Intruder
            null,//GameUtility.AssetBundleType.Dummy
            null,//GameUtility.AssetBundleType.ManyUse
            abTutorialDic,//GameUtility.AssetBundleType.Tutorial
            abLoginStampDic,//GameUtility.AssetBundleType.LoginStamp
            abGachaMissionDic,//GameUtility.AssetBundleType.GachaMission
            null,//GameUtility.AssetBundleType.MpMapTexture
            null,//GameUtility.AssetBundleType.MpStamp
            null,//GameUtility.AssetBundleType.MpWeather
            null,//GameUtility.AssetBundleType.MpWeatherIcon
            null,
			abSoulDic,//GameUtility.AssetBundleType.Soul
        };
        // A type value past the end of the array would throw, so every enum value needs a slot.
        var targetDic = dics[(int)type];
        if(null == targetDic) {
            return;
        }
        
        foreach(var key in targetDic.Keys) {
			//取り急ぎ、Unit_00 ~ 04 のユニットを特別対応.
			if(GameUtility.AssetBundleType.Unit == type ) {
				// Unit bundles whose id is greater than 3080000 are skipped.
				if(key > 3080000) {
					continue;
				}
			}
            var version = this.GetAssetBundleVersion(type, key);
            var op = WWWManager.GetOperation<WWWAssetBundleOperation>(this, this);
            op.Initialize(key, type, version, null);
            // An operation that reports its bundle as already cached is destroyed instead of
            // queued, so only missing or outdated bundles are downloaded.
            if(op.Cached) {
                UnityEngine.Object.Destroy(op.gameObject);
            } else {
                WWWManager.Instance.SetOperation(op);
            }
        }
    }

    /// <summary>
    /// Requests the asset bundle master first. Once that succeeds, nextAction queues the downloads
    /// for five bundle types and reports success, leaving AllAssetDownload to start them.
    /// </summary>
    public void SetAllAssetDownload(Action<WWW_RESULT, WWW_ERROR_CODE> whenEnd) {
        this.complited = whenEnd;
        var manager = WWWManager.Instance;

        // The step runs from Complete after the master request succeeds, so the bundle versions it
        // reads are already up to date.
        this.nextAction = () => {
            SetAssetBundleOperation(GameUtility.AssetBundleType.UnitIcon);
            SetAssetBundleOperation(GameUtility.AssetBundleType.Unit);
            SetAssetBundleOperation(GameUtility.AssetBundleType.StageIcon);
            SetAssetBundleOperation(GameUtility.AssetBundleType.Stage);
            SetAssetBundleOperation(GameUtility.AssetBundleType.Sound);
            this.complited(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
        };

        var op = WWWManager.GetOperation<WWWAssetBundleMasterOperation>(this, this);
        manager.SetOperation(op);

        DialogManager.Instance.ShowLoadingDialog(StringUtility.LOAD, true, false);
        manager.StartOperations(this);
    }

    /// <summary>
    /// Shows the download dialog with the number of queued bundles and starts the queue only when
    /// the dialog's callback runs. The outcome then arrives through Complete and whenEnd.
    /// </summary>
    public void AllAssetDownload(Action<WWW_RESULT, WWW_ERROR_CODE> whenEnd) {
        this.complited = whenEnd;
        var manager = WWWManager.Instance;
        DialogManager.Instance.ShowAssetDownloadDialog(manager.AssetBundleCount, () => {
            manager.StartOperations(this);
        });
    }

    /// <summary>
    /// Ends a batch started by this class once the loading dialog is hidden. On success a pending
    /// nextAction takes priority over complited; on failure complited is called and nextAction
    /// stays pending.
    /// </summary>
    public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode) {
        DialogManager.Instance.Hide(()=>{
            if(rCode == WWW_RESULT.Success) {
                if(null != this.nextAction) {
                    // The pending step is cleared before it runs, so a batch the step starts
                    // cannot run it again.
                    var action = this.nextAction;
                    this.nextAction = null;
                    action();
                } else if (null != this.complited) {
					this.complited(rCode, errorCode);
				}
			} else {
				if(null != this.complited) {
                    this.complited(rCode, errorCode);
                }
            }
        });
    }
    #endregion

	/// <summary>
	/// Initial capacities for the dungeon lists and dictionaries declared above. Because these
	/// fields are static, they are set before those instance fields are initialized.
	/// </summary>
	private static readonly int NORMAL_DUNGLIST_CAPACITY = 128;
	private static readonly int EVENT_DUNGLIST_CAPACITY = 1024;
    private static readonly int TECH_DUNGLIST_CAPACITY = 1024;
    /// <summary>
    /// The surprise attack rates exposed through SurpriseAtkRate.
    /// </summary>
    private static readonly int[] surpriseAtkData = new int[]{ 130, 200, 300 };

    #region MP
    /// <summary>
    /// The on-disk form of the map master cache, saved under the fixed FileName and holding one
    /// entry per event.
    /// </summary>
    public class MpEventMapMasterCache : JsonCacheModel
    {
        public System.Collections.Generic.List<MpEventMapMasterModel> masterList = new System.Collections.Generic.List<MpEventMapMasterModel>(8);
        /// <summary>
        /// The file format version declared for this cache, returned to JsonCacheModel through the
        /// override.
        /// </summary>
        public override int FileFormatVer { get { return 1; } }
        public static string FileName { get { return "mpMapMasterCache"; } }
    }
	#endregion
}
