/*
 * Holds the state of one play session (a dungeon floor, a one-to-one battle or a GVM boss fight)
 * and drives it from start to result. A Break method records the mode and ids and calls InitBreak,
 * which clears counters and writes resume keys. Setting BreakModel, BattleModel or GvmModel then
 * either restores a saved session through ResumeLoadDisk or builds fresh player and enemy models.
 * During play, ResumeSave copies live fields into resume mirrors, and ResumeSaveDisk writes those
 * mirrors, not the live fields, to disk. Result requests run as WWWManager operations whose
 * callbacks come back here.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Ext;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// Implements WWWOperationDelegate because every operation below is created with GetOperation(this,
/// handler), so WWWManager reports success, failure and cancel back through WWWSuccess, WWWFailed
/// and WWWCancel. Most state is per instance. gameMode, mType and the instance reference are static
/// and keep their values after an instance is destroyed, until something reassigns them.
/// </summary>
public class GamePlayManager : SingletonMonoBehaviour, WWWOperationDelegate
{
    /// <summary>
    /// Passed as the tag of every SaveErrorLog call in this class, so disk, break and load failures
    /// logged here can be told apart from other entries.
    /// </summary>
    private readonly string TAG = "GamePlayManager";
    [HideInInspector]
    public bool isShortAwakenCutin = false;
    /// <summary>
    /// Starting dungeon and floor ids, kept until BreakDungeon, ReBreak or SetDungeonFloor assign
    /// new ones. ReBreak treats a 0 in either, or a mismatch with the saved keys, as a failed
    /// restore.
    /// </summary>
    private int dungeonId = 1000001;
    private int floorId = 2000001;
    private bool isMpMode = false;
    private bool isFortress = false;
    /// <summary>
    /// Static so that IsDungeon, IsBattle and IsGVM can be read without an instance. BreakDungeon,
    /// BreakBattle, BreakGVM and ReBreak are its only writers, and the value survives OnDestroy.
    /// </summary>
    private static GameMode gameMode = GameMode.Dungeon;
    private int clientVersion = 0;
    private int buid = 0;
    private int bRank = 0;
    private string bName = string.Empty;
    private GameUtility.BattleResult battleResult = GameUtility.BattleResult.Win;
    private DungeonMasterModel dungeon = null;
    private FloorMasterModel floorModel = null;
    private GameUtility.AgeType ageType = GameUtility.AgeType.Normal;
    private int areaIndex = 0;
    private int areaNum = 1;
    private bool isAreaStartTurn = false;
    private bool resumeIsAreaStartTurn = false;
    private int areaStateIndex = 0;
    private int resumeAreaStateIndex = 0;
    /// <summary>
    /// One turn count per area. Initialize fills AreaNum zeros and ResumeLoadDisk rebuilds the list
    /// from disk. TurnCount, AddTurnCount and SyncUnitTransformTurn index it by AreaIndex, so an
    /// AreaIndex past the end throws. The display list holds each area's remaining turns, or -1
    /// when there is no limit.
    /// </summary>
    private List<int> turnCount = new List<int>(10);
    private List<int> turnDispCount = new List<int>(10);
    /// <summary>
    /// Counts enemy turns separately from turnCount. AddTurnCount skips it while
    /// IsAwkWknTurnSkip[1] is set, and EndArea and ResetLargeEnemyTurnCount set it back to 0.
    /// </summary>
    private int largeEnemyTurnCount = 0;
    /// <summary>
    /// Remaining turns under a turn limit. SetZanTurn, DecZanTurn and ContinueZanTurn change it
    /// only while HasLimitTurn holds, and ZanTurn reports 1 instead of this value when there is no
    /// limit.
    /// </summary>
    private int zanTurn = 0;
    /// <summary>
    /// Entries keyed by unit uid and written as an upsert by RegistVTransNoTurnResetUid. ResumeSave
    /// copies the list to resumeFixedFormTurnNoResetList, and ResumeSaveDisk stores that copy as
    /// fftnr_ keys plus fftnrLen.
    /// </summary>
    private List<StVTransNoTurnReset> fixedFormTurnNoResetList = new List<StVTransNoTurnReset>(4);
    private StringBuilder sbSend = new StringBuilder();
    public AwakenPtController playerAwakenPt;
    public AwakenPtController enemyAwakenPt;
    /// <summary>
    /// Side that gets the opening assault in the current area, as chosen by SetAssault; None means
    /// neither side.
    /// </summary>
    private GameUtility.UnitStand assault = GameUtility.UnitStand.None;
    /// <summary>
    /// Each resume-prefixed field mirrors the live field of the same name. ResumeSave fills them,
    /// except the grids and gimmick values, which ResumeLoadDisk also fills directly.
    /// ResumeSaveDisk writes only these mirrors, so a change to a live field reaches disk only
    /// after the next ResumeSave.
    /// </summary>
    private GameUtility.UnitStand resumeAssault = GameUtility.UnitStand.None;
    private int beforeLargeUnit = 0;
    private int resumeBeforeLargeUnit = 0;
    private int resumeReviveCount = 0;
    private int reviveCount = 0;
    /// <summary>
    /// Non-empty while a saved session is being restored. ReBreak sets it and InitBreak clears it.
    /// The BreakModel, BattleModel and GvmModel setters call ResumeLoadDisk only when it is
    /// non-empty.
    /// </summary>
    private string resumeHash = null;
    private bool isContinue = false;
    private bool resumeIsContinue = false;
    /// <summary>
    /// Set once by CompliteResume and cleared by each model setter. IsResume stays true only until
    /// this is set, so resume-only branches such as IsSkipTurn switch off after the restore
    /// completes.
    /// </summary>
    private bool isCompliteResume = false;
    private GameUtility.UnitStand currentTurn = GameUtility.UnitStand.Player;
    private GameUtility.UnitStand resumeCurrentTurn = GameUtility.UnitStand.Player;
    private bool isFirstTurn = true;
    private bool isPlayerFirstTurn = true;
    private bool isEnemyFirstTurn = true;
    private bool resumeIsFirstTurn = true;
    private bool resumeIsPlayerFirstTurn = true;
    private bool resumeIsEnemyFirstTurn = true;
    private int chainSkillStackCount = 0;
    private int resumeChainSkillStackCount = 0;
    private bool isSkipTurn = false;
    /// <summary>
    /// Takes ResumeSave's isSkipTurn argument rather than the isSkipTurn field, and is written to
    /// disk under the isSkipTurn key.
    /// </summary>
    private bool resumeIsSkilTurn = false;
    /// <summary>
    /// Board-sized grids indexed [col, row], F_COL by F_ROW. ResetResumeFieldData allocates and
    /// zeroes them, ResumeSave fills them from the field controllers, and ResumeLoadDisk replaces
    /// them with loaded arrays. A 0 cell means nothing was recorded there.
    /// </summary>
    private int[,] resumeFieldItem = null;
    private int[,] resumeInvisibleFieldItem = null;
    /// <summary>
    /// One grid per stand: index 0 for the player and 1 for the enemy, as with the other two-slot
    /// arrays in this class.
    /// </summary>
    private int[][,] resumeAwakenFieldItem = null;
    private int[,] resumeFieldItemUnitUid = null;
    private int[,] resumeFieldItemVal = null;
    private int[,] resumeFieldObject = null;
    private int[,] resumeFieldObjectParams = null;
    private int[,] resumeFieldObjectParams2 = null;
    private int[,] resumeFieldObjectParams3 = null;
    private int[,] resumeFieldObjectLavaDamageTimes = null;
    private int[,] resumeFieldObjectLavaDamageUid = null;
    private int[,] resumeFieldObjectAttr = null;
    /// <summary>
    /// Per-cell field skill snapshots; a null cell has no skill. ResumeSaveDisk replaces null cells
    /// with empty models but writes nothing for them.
    /// </summary>
    private FieldSkillResumeModel[,] resumeFieldSkill = null;
    /// <summary>
    /// Empty means no slate position was recorded. ResumeSaveDisk stores this as slateIndex 0, and
    /// ResumeLoadDisk maps 0 back to Empty.
    /// </summary>
    private GameUtility.Number2 resumeSlateIndex = GameUtility.Number2.Empty;
    private int resumeAreaIndex = 0;
    private int resumeTotalCoin = 0;
    private int resumeTotalTicket = 0;
    private int resumeTotalExp = 0;
    private List<int> resumeTotalPawn = new List<int>(25);
    private List<int> resumeTotalPawnId = new List<int>(25);
    private List<int> resumeTurnCount = new List<int>(8);
    private List<int> resumeTurnDisplayCount = new List<int>(2);
    private List<StVTransNoTurnReset> resumeFixedFormTurnNoResetList = new List<StVTransNoTurnReset>(4);
    private int resumeLargeEnemyTurnCount = 0;
    private int resumeZanTurn = 0;
    /// <summary>
    /// Stored on disk as its int value under continueType, so the order of the CONTINUE_TYPE
    /// members defines what saved numbers mean.
    /// </summary>
    private CONTINUE_TYPE continueType = CONTINUE_TYPE.gameover;
    private int resumeGmkBits = 0;
    private int resumeGmkTurnCount = 0;
    private int resumeGmkState = 0;
    private bool resumeIsOptBtlSpeed = false;
    /// <summary>
    /// Five counters indexed by the int value of GameUtility.Attr. Slot 0 is fire, 1 water, 2 wood,
    /// 3 holy and 4 dark, which is how the HadesCounts properties read them.
    /// </summary>
    private int[] hadesCounts = new int[5];
    private int[] resumeHadesCounts = null;
    private bool isHadesFirstAttacking = false;
    private bool resumeIsHadesFirstAttacking = false;
    /// <summary>
    /// Null when AwakenItemGenerate had no lot data at the last ResumeSave. Otherwise it holds
    /// per-stand copies of the lot ids and their current indices.
    /// </summary>
    private int[][] resumeAwkFieldItemLotIds = null;
    private int[] resumeAwkFieldItemLotIndices = null;
    private int[] resumeAwkPoint = new int[2];
    private int[] resumeAwkWknTurnSkipCount = new int[2];
    private bool[] resumeIsAwkWknTurnSkip = new bool[2];
    private AwakeningSender[] resumeAwakenSender = new AwakeningSender[2];
    /// <summary>
    /// Bit set read through GetGenericFlags and SetGenericFlags; the yell properties use bits 1, 2
    /// and 4. ResumeSave copies it and ResumeSaveDisk saves it, so these flags survive a resume.
    /// </summary>
    private int generic_flags = 0;
    private int resume_generic_flags = 0;
    private bool isNotDecBuffAtTurnStart = false;
    private bool resumeIsNotDecBuffAtTurnStart = false;
    /// <summary>
    /// Static flags raised for the duration of ResumeSave and ResumeSaveDisk. ResumeSaveDisk clears
    /// its flag even after an exception, because its catch block swallows the error.
    /// </summary>
    private static bool isSaving = false;
    private static bool isSavingDisk = false;
    /// <summary>
    /// True only after ResumeLoadDisk found saved data and loaded it without an exception. The
    /// model setters build fresh player and enemy models while it is false.
    /// </summary>
    private bool isResumeLoadDisk = false;
    /// <summary>
    /// Obscured types from the anti-cheat library keep values masked in memory. The code converts
    /// them with (int), (long) or (bool) casts wherever a plain value is needed.
    /// </summary>
    private ObscuredInt fortressBossMid = 0;
    private ObscuredLong fortressBossOrgHp = 0;
    /// <summary>
    /// Its property setter saves it on every change, so the value is already on disk when a
    /// fortress session is restored.
    /// </summary>
    private long fortressBossHpBeforeMemberAttack = 0;
    private bool resumeIsMemberAttackDone = false;
    private ObscuredBool isMemberAttackDone = false;
    private ObscuredLong memberAttackDamage = 0;
    private bool isMemberAttackDamageSet = false;
    private bool isFortressBossDead = false;
    private bool resumeIsFortressBossDead = false;
    /// <summary>
    /// Supplies the live fortress boss HP. If the callback is missing or returns -1, FortressBossHp
    /// reads 0 for a dead boss and the original HP otherwise.
    /// </summary>
    public Func<long> GetFortressBossHpCallback;
    private int gvmBossId = 0;
    private int gvmBossCnt = 0;
    private int gvmBossSeq = 0;
    private int gvmFriendUnitId = 0;
    private int gvmFriendUnitLv = 0;
    private int gvmFriendUnitSLv = 0;
    private int gvmFriendSubAttr1 = 0;
    private int gvmFriendSubAttr2 = 0;
    private string gvmFriendBadgesInfo = null;
    private int gvmGunLv = 0;
    private int gvmBossHp = 0;
    private int gvmFriendId = 0;
    private int gvmConsumeAp = 0;
    private long gvmDamage = 0;
    private long resumeGvmDamage = 0;
    /// <summary>
    /// Built by the model setters and cleared by DeletePlayer and DeleteEnemy. Many members
    /// dereference them without a null check, so those members need a model setter to have run with
    /// a non-null value.
    /// </summary>
    private PlayerModel player = null;
    private PlayerModel enemy = null;
    /// <summary>
    /// Keys are ids passed to MemoryLS or received in BreakModel.memoryLS, and true means the id
    /// was recorded this session. Only true entries are saved to disk and returned by
    /// MemoryLSToString, while HasMemoryLS accepts any key present.
    /// </summary>
    private Dictionary<int, bool> memoryLS = new Dictionary<int, bool>(UnityUtility.IntComparer);
    private bool allMemoryLS = false;
    private int weather = 0;
    private BattleFightModel battleModel = null;
    private BattleGvmModel gvmModel = null;
    private FriendBuffHelper friendBuffHelper = null;
    /// <summary>
    /// Session hash from whichever of BreakModel, BattleModel or GvmModel was assigned last.
    /// </summary>
    private string hash = null;
    /// <summary>
    /// Dungeon bonus type and its percent argument. GetUnitCoin applies bArgs to coins when the
    /// type is Coin, and GetExp applies it to exp when the type is Exp.
    /// </summary>
    private DungeonBonusType bType = DungeonBonusType.Standard;
    private int bArgs = 0;
    /// <summary>
    /// Leader skill bonuses in percent, with 100 as neutral. The Add methods stack each bonus as
    /// its excess over 100, and InitBreak and Continue set them back to 100.
    /// </summary>
    private int leaderSkillCoinBonus = 100;
    private int leaderSkillExpBonus = 100;
    private int leaderSkillTicketBonus = 100;
    /// <summary>
    /// The total fields hold what was actually earned and are what gets saved. The showTotal fields
    /// hold what the UI has counted up so far and grow only through the Show methods. After a
    /// resume load, both start equal.
    /// </summary>
    private int totalCoin = 0;
    private int showTotalCoin = 0;
    private int totalTicket = 0;
    private int showTotalTicket = 0;
    private int totalExp = 0;
    private List<int> totalPawn = new List<int>();
    private List<int> totalPawnId = new List<int>();
    private List<int> showTotalPawn = new List<int>();
    /// <summary>
    /// Slates shown on this floor so far; ShowSlate stops once this reaches FloorModel.slateMax.
    /// </summary>
    private int showSlateCnt = 0;
    private int resumeShowSlateCnt = 0;
    private int totalSlate = 0;
    private int resumeTotalSlate = 0;
    private int showTotalSlate = 0;
    /// <summary>
    /// Two-slot arrays indexed by stand, 0 for the player and 1 for the enemy, matching the p_ and
    /// e_ prefixes AwakeningSender uses on disk.
    /// </summary>
    public int[] AwkPoint = new int[2];
    public int[] AwkWknTurnSkipCount = new int[2];
    public bool[] IsAwkWknTurnSkip = new bool[2];
    /// <summary>
    /// Public, and replaced wholesale by ResetAwakenSender and the disk loaders, so code holding an
    /// old element does not see later updates.
    /// </summary>
    public AwakeningSender[] awakenSender = new AwakeningSender[] { new AwakeningSender(), new AwakeningSender() };
    private ResultModel resultModel = null;
    private BattleResultModel battleResultModel = null;
    private GvmResultModel gvmResultModel = null;
    /// <summary>
    /// Result code of the last GVM request, settable by callers; InitBreak resets it to Normal.
    /// </summary>
    private WWW_ERROR_CODE gvmResuleCode = WWW_ERROR_CODE.Normal;
    private bool hasOverKill = false;
    private static GamePlayManager instance = null;
    /// <summary>
    /// Supplied by the multiplayer layer. UpdateMpPlayersHpPer reads the max-HP callback once and
    /// the current-HP callback on every read of MpPlayersHpPer.
    /// </summary>
    public Func<int> GetMpPlayersTotalHpCallback;
    public Func<int> GetMpPlayersTotalMapHpCallback;
    private int mpPlayersTotalMaxHp = 0;
    /// <summary>
    /// Party HP as a percent clamped to 1..100, saved with the resume data. It reads 100 until the
    /// first update.
    /// </summary>
    private int mpPlayersHpPer = 100;
    private int resumeMpPlayersHpPer = 100;
    /// <summary>
    /// Holds MaxValue until SetMpBattleStartTime stamps the server time.
    /// </summary>
    private DateTime mpBattleStartTime = DateTime.MaxValue;
    private YellGaugeViewController mpYellGauge = null;
    /// <summary>
    /// Created only by InitMp. While null, RecvYell neither collects nor applies received yells and
    /// only advances the read index.
    /// </summary>
    private Dictionary<int, int> dicRecvYellCount = null;
    private List<MpManager.GotYellData> listRecvYellData = null;
    private List<EffectController> listDebuffDecEffects = null;
    /// <summary>
    /// Time of the last yell not yet confirmed as sent, or MinValue after SucceedSentYell.
    /// IsYellSent compares it with the last success time kept in m_yell_date.
    /// </summary>
    private DateTime m_last_yell_time = DateTime.MinValue;
    private SendTimeManager m_yell_date = new SendTimeManager();
    /// <summary>
    /// Attack-up percent from received yells, with 100 meaning no boost. RecvYell resets it to 100
    /// on every call and changes it only when it applies an AttackUp yell.
    /// </summary>
    private int yellAtkUpRate = DEFAULT_YELL_ATK_RATE;
    /// <summary>
    /// Cached multiplier where 0 means not yet computed. YellFixedRate computes it on the first
    /// read after InitBreak clears it.
    /// </summary>
    private float yellFixedRate = 0;
    /// <summary>
    /// Despite the yell name, this 100 serves as the percent scale across the class: leader skill
    /// neutrals, assault chances, slate rolls, the awaken bonus cap and the HP percent clamp.
    /// </summary>
    private const int DEFAULT_YELL_ATK_RATE = 100;
    private List<int> yellSentIds = null;
    private List<int> yellRecvIds = null;
    private int resumeYellPoint = 0;
    private int resumeYellAtkUpRate = DEFAULT_YELL_ATK_RATE;
    /// <summary>
    /// Distinct positive battler mids collected by AddBattlerMids; null until the first one is
    /// added.
    /// </summary>
    private List<int> battlerMids = null;
    /// <summary>
    /// Difficulty rank starting at 1; rank minus 1 is the row index into the rank tables.
    /// </summary>
    private int dungeonRank = 1;
    /// <summary>
    /// -1 means the server sent no paths data. InitMpParameters turns -1 into 0 before using these
    /// in the rate formulas.
    /// </summary>
    private int dungeonSucceed = -1;
    private int dungeonFailed = -1;
    /// <summary>
    /// UpdateEnemyBoost multiplies the map-complete rate by the dungeon-play rate for each of HP,
    /// attack and damage taken. All start at 1, which leaves enemies unchanged.
    /// </summary>
    private double mapCompleteRateHp = 1d;
    private double mapCompleteRateAtk = 1d;
    private double mapCompleteRateDmg = 1d;
    private double dungeonPlayRateHp = 1d;
    private double dungeonPlayRateAtk = 1d;
    private double dungeonPlayRateDmg = 1d;
    private double enemyBoostHp = 1d;
    private double enemyBoostAtk = 1d;
    private double enemyBoostDmg = 1d;
    /// <summary>
    /// Set to true whenever the enemy boost values change; callers can clear it after reading to
    /// detect the next change.
    /// </summary>
    private bool isEnemyBoostUpdated = true;
    private string enemyBoostExplain = string.Empty;
    private const double DEFAULT_RATE_VALUE = 1d;
    private const int DEFAULT_PROB_VALUE = 0;
    private const int DEFAULT_DUNGEON_RESULE_COUNT = -1;
    /// <summary>
    /// 8 by 5 tables indexed by row dungeonRank - 1 and column AreaIndex, filled by
    /// InitMpParameters. UpdateEnemyBoost skips any lookup that falls outside them.
    /// </summary>
    private double[,] dungeonRankTableAtk;
    private double[,] dungeonRankTableDmg;
    /// <summary>
    /// Battler count that picks the bonus row, clamped to 1..20 in SetupBattlerBonus. battlerBonus
    /// holds the attack, damage and skill values at indices 0, 1 and 2, and is null outside
    /// multiplayer.
    /// </summary>
    private int battlerBonusCount = 1;
    private double[] battlerBonus = null;
    private bool isBattlerBonusUpdated = true;
    private string battlerBonusExplain = string.Empty;
    /// <summary>
    /// Shared builder for both explanation strings. InitMpParameters creates it, so
    /// EnemyBoostExplain and BattlerBonusExplain require InitMp to have run.
    /// </summary>
    private StringBuilder sbBonusExplain = null;
    private bool isShowingGameMenu = false;
    /// <summary>
    /// Holds a FieldRootController.SkillMovePhase as an int; InitBreak resets it to 0.
    /// </summary>
    private int skillMovingPhase = 0;
    /// <summary>
    /// Native functions from the bm library, used only by GvmEncodeDamage, GvmDecodeDamage and
    /// FortressEncodeDamage. The transform they apply is defined in the native code.
    /// </summary>
    [DllImport("bm")] static extern long _g_enc_dg(long d);
    [DllImport("bm")] static extern long _g_dec_dg(long d);

    public int DungeonId
    {
        get { return dungeonId; }
    }

    public int FloorId
    {
        get { return floorId; }
    }

    public bool IsMpMode
    {
        get { return isMpMode; }
    }

    public bool IsFortress
    {
        get { return isFortress; }
    }

    /// <summary>
    /// The three mode checks read the static gameMode, so they answer for the last Break or ReBreak
    /// call even when no instance exists.
    /// </summary>
    public static bool IsDungeon
    {
        get
        {
            return GameMode.Dungeon == _GameMode;
        }
    }

    public static bool IsBattle
    {
        get
        {
            return GameMode.Battle == _GameMode;
        }
    }

    public static bool IsGVM
    {
        get
        {
            return GameMode.GVM == _GameMode;
        }
    }

    private static GameMode _GameMode
    {
        get { return gameMode;}
    }

    /// <summary>
    /// True only for a dungeon whose model marks it as tech. Enemies then use skills
    /// (IsEnemyUseSkill), and a positive MaxTurn becomes a turn limit (HasLimitTurn).
    /// </summary>
    public bool IsTech
    {
        get
        {
            return IsDungeon && DungeonModel != null && DungeonModel.IsTech;
        }
    }

    public bool IsCoop
    {
        get
        {
            return IsCoop1x1 || IsCoopFortress;
        }
    }

    /// <summary>
    /// Reads the static instance field rather than this, so Instance must already be resolved. It
    /// is true for any multiplayer session in dungeon mode, fortress sessions included.
    /// </summary>
    public bool IsCoop1x1
    {
        get
        {
            return GameMode.Dungeon == _GameMode && instance.isMpMode;
        }
    }

    /// <summary>
    /// Checks only the two flags set by BreakDungeon or ReBreak and not the game mode; BreakBattle
    /// and BreakGVM clear both flags.
    /// </summary>
    public bool IsCoopFortress
    {
        get
        {
            return instance.isFortress && instance.isMpMode;
        }
    }

    /// <summary>
    /// False outside dungeons or while no floor is known; otherwise the floor's own no-continue
    /// flag decides.
    /// </summary>
    public bool IsNoContine
    {
        get
        {
            if (IsDungeon && FloorModel != null)
            {
                return FloorModel.IsNoContinue;
            }
            return false;
        }
    }

    public bool IsChallenge
    {
        get
        {
            if (IsDungeon && DungeonModel != null)
            {
                return GameUtility.IsChallengeDungeon(DungeonModel.id);
            }
            return false;
        }
    }

    public bool IsTrial
    {
        get
        {
            if (IsDungeon && DungeonModel != null && DungeonModel.trial == 1)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Tri-state cache: -1 not loaded, 0 false, 1 true. The getter loads from the resume save once.
    /// The setter writes to disk only when setting true, so setting false affects only this
    /// session's cache. InitBreak sets it back to -1.
    /// </summary>
    int readChallengeBegin = -1;
    public bool IsReadChallengeBegin
    {
        get
        {
            if (readChallengeBegin < 0)
            {
                readChallengeBegin = (SaveManager.Instance.LoadResume<bool>("readChallengeBegin")) ? 1 : 0;
            }
            return readChallengeBegin > 0;
        }
        set
        {
            readChallengeBegin = (value) ? 1 : 0;
            if (value)
            {
                SaveManager.Instance.SaveResume(value, "readChallengeBegin");
            }
        }
    }

    /// <summary>
    /// Reads the user's dungeon and floor records; if either record is missing, the floor counts as
    /// not cleared.
    /// </summary>
    public bool IsFloorCleard
    {
        get
        {
            UserDungeonModel dungeon = UserManager.Instance.GetDungeon(DungeonId);
            if (dungeon == null)
            {
                return false;
            }
            UserFloorModel floor = dungeon.GetFloor(FloorId);
            if (floor == null)
            {
                return false;
            }
            return floor.Cleared;
        }
    }

    /// <summary>
    /// Battle enemies always use skills and awaken skills. Dungeon enemies use normal skills only
    /// in tech dungeons.
    /// </summary>
    public bool IsEnemyUseSkill
    {
        get
        {
            return IsBattle || IsTech;
        }
    }

    public bool IsEnemyUseAwakenSkill
    {
        get
        {
            return IsBattle;
        }
    }

    /// <summary>
    /// Option caches, each -1 until its getter first loads the saved setting. The setters change
    /// only the cache and do not persist anything.
    /// </summary>
    int showAbilityIcon = -1;
    int showTypeIcon = -1;
    int enableFlashEffect = -1;
    int enableComboSkip = -1;
    int enableSimpleEffect = -1;
    int enableCutIn = -1;
    int enableAwakenCutIn = -1;
    int enableBtlSpeed = -1;
    /// <summary>
    /// Clears only the ability icon, type icon and flash effect caches, so those three reload from
    /// saved settings on their next read; the other caches keep their values.
    /// </summary>
    public void ResetOption()
    {
        showAbilityIcon = -1;
        showTypeIcon = -1;
        enableFlashEffect = -1;
    }

    /// <summary>
    /// Unlike the other options this is an int, and any negative value makes the next read reload
    /// it from SaveManager.
    /// </summary>
    public int ShowAbilityIcon
    {
        get
        {
            if (showAbilityIcon < 0)
            {
                showAbilityIcon = SaveManager.Instance.LoadAbilityIcon();
            }
            return showAbilityIcon;
        }
        set
        {
            showAbilityIcon = value;
        }
    }

    public int ShowTypeIcon
    {
        get
        {
            if (showTypeIcon < 0)
            {
                showTypeIcon = SaveManager.Instance.LoadTypeIcon();
            }
            return showTypeIcon;
        }
        set
        {
            showTypeIcon = value;
        }
    }

    public bool EnableFlashEffect
    {
        get
        {
            if (enableFlashEffect < 0)
            {
                enableFlashEffect = SaveManager.Instance.LoadFlashEffect() ? 1 : 0;
            }
            return enableFlashEffect > 0;
        }
        set
        {
            enableFlashEffect = value ? 1 : 0;
        }
    }

    public bool EnableComboSkip
    {
        get
        {
            if (enableComboSkip < 0)
            {
                enableComboSkip = SaveManager.Instance.LoadComboSkip() ? 1 : 0;
            }
            return enableComboSkip > 0;
        }
        set
        {
            enableComboSkip = value ? 1 : 0;
        }
    }

    public bool EnableSimpleEffect
    {
        get
        {
            if (enableSimpleEffect < 0)
            {
                enableSimpleEffect = SaveManager.Instance.LoadSimpleEffect() ? 1 : 0;
            }
            return enableSimpleEffect > 0;
        }
        set
        {
            enableSimpleEffect = value ? 1 : 0;
        }
    }

    public bool EnableCutIn
    {
        get
        {
            if (enableCutIn < 0)
            {
                enableCutIn = SaveManager.Instance.LoadCutIn() ? 1 : 0;
            }
            return enableCutIn > 0;
        }
        set
        {
            enableCutIn = value ? 1 : 0;
        }
    }

    public bool EnableAwakenCutIn
    {
        get
        {
            if (enableAwakenCutIn < 0)
            {
                enableAwakenCutIn = SaveManager.Instance.LoadAwakenCutIn() ? 1 : 0;
            }
            return enableAwakenCutIn > 0;
        }
        set
        {
            enableAwakenCutIn = value ? 1 : 0;
        }
    }

    /// <summary>
    /// When no battle speed setting has ever been saved, the option defaults to on.
    /// </summary>
    public bool EnableBtlSpeed
    {
        get
        {
            if (enableBtlSpeed < 0)
            {
                if (SaveManager.Instance.ExistsBtlSpeed())
                {
                    enableBtlSpeed = SaveManager.Instance.LoadBtlSpeed() ? 1 : 0;
                }
                else
                {
                    enableBtlSpeed = 1;
                }
            }
            return enableBtlSpeed > 0;
        }
        set
        {
            enableBtlSpeed = value ? 1 : 0;
        }
    }

    /// <summary>
    /// Board dimension used for both columns and rows; a stored 0 reads as 4.
    /// </summary>
    public static int MType
    {
        get { return mType == 0 ? 4 : mType; }
    }

    /// <summary>
    /// Cell size in pixels for a 4 by 4 board. F_SIZE and F_OFFSET scale it by 4 / F_COL, so the
    /// board keeps about the same overall width.
    /// </summary>
    public static readonly float DEFAULT_F_SIZE = 154f;
    public static int F_COL
    {
        get { return MType; }
    }
    public static int F_ROW
    {
        get { return MType; }
    }
    /// <summary>
    /// Truncated to int. A 4-column board gives 154, 5 columns give (int)123.2 = 123, and 3 columns
    /// give (int)205.3 = 205.
    /// </summary>
    public static int F_SIZE
    {
        get { return (int)(DEFAULT_F_SIZE * (4f / F_COL)); }
    }
    /// <summary>
    /// Gap between cells, scaled like F_SIZE and truncated: 5 for 4 columns, 4 for 5, 6 for 3.
    /// F_SIZE + F_OFFSET is the pitch from one cell centre to the next.
    /// </summary>
    public static int F_OFFSET
    {
        get { return (int)(5f * (4f / F_COL)); }
    }
    /// <summary>
    /// Largest move distance in cells across the board, for example 3 on a 4 by 4 board.
    /// </summary>
    public static int MOVE_RANGE_MAX { get { return Mathf.Max(F_COL, F_ROW) - 1; } }

    /// <summary>
    /// Bounds check in cell indices, with col checked against F_COL and row against F_ROW.
    /// </summary>
    public static bool IsInArea(int col, int row)
    {
        return (col >= 0 && col < F_COL && row >= 0 && row < F_ROW);
    }

    /// <summary>
    /// Screen-space bounds check for a board centred on the origin. The half extent is the pitch
    /// times half the count, plus half a cell when the count is odd. With pitch 159 on 4 by 4 that
    /// gives 318; with 5 cells it gives 127 * 2 + 61 = 315. The margin h is taken off each side,
    /// one and a half times at the top. On 4 by 4 a point is inside only for y from -306 to 300 and
    /// x from -306 to 306.
    /// </summary>
    public static bool IsInArea(Vector3 pos)
    {
        float areay = (F_COL % 2 > 0) ? ((F_SIZE + F_OFFSET) * (F_COL / 2) + (F_SIZE / 2)) : ((F_SIZE + F_OFFSET) * (F_COL / 2));
        float areax = (F_ROW % 2 > 0) ? ((F_SIZE + F_OFFSET) * (F_ROW / 2) + (F_SIZE / 2)) : ((F_SIZE + F_OFFSET) * (F_ROW / 2));

        float h = 12.0f; // カーソルがフレーム画像の端のピクセル単位で透明だから
        if (pos.y > areay - h * 1.5f || pos.y < -areay + h || pos.x > areax - h || pos.x < -areax + h)
            return false;
        return true;
    }

    /// <summary>
    /// The row index maps to X, centred on 0, with integer arithmetic before the float result. On 4
    /// by 4 with pitch 159, -318 + 79 + 159 * row gives -239 for row 0 and 238 for row 3. With an
    /// odd count such as 5, row 2 sits at 0 and each step is 127.
    /// </summary>
    public static float GetFieldPosX(int row)
    {
        float posX = (F_ROW % 2 > 0) ? -(F_SIZE + F_OFFSET) * (F_ROW / 2) + (F_SIZE + F_OFFSET) * row : -(F_SIZE + F_OFFSET) * (F_ROW / 2) + (F_SIZE + F_OFFSET) / 2 + (F_SIZE + F_OFFSET) * row;
        return posX;
    }

    /// <summary>
    /// The column index maps to Y, with column 0 at the top. On 4 by 4, column 0 sits at 318 - 79 =
    /// 239 and column 3 at 239 - 477 = -238.
    /// </summary>
    public static float GetFieldPosY(int col)
    {
        float posY = (F_COL % 2 > 0) ? (F_SIZE + F_OFFSET) * (F_COL / 2) - (F_SIZE + F_OFFSET) * col : (F_SIZE + F_OFFSET) * (F_COL / 2) - (F_SIZE + F_OFFSET) / 2 - (F_SIZE + F_OFFSET) * col;
        return posY;
    }

    public int ClientVersion
    {
        get { return clientVersion; }
    }
    public int Buid
    {
        get { return buid; }
    }
    public string Bname
    {
        get { return bName; }
    }
    public int Brank
    {
        get { return bRank; }
    }

    public GameUtility.BattleResult BattleResult
    {
        get { return battleResult;}
    }

    /// <summary>
    /// Assigning a dungeon drops the cached floor, so FloorModel then loads the floor of the new
    /// dungeon. The setter is private and called by BreakModel, BattleModel and GvmModel.
    /// </summary>
    public DungeonMasterModel DungeonModel
    {
        get { return dungeon;}
        private set
        {
            dungeon = value;
            floorModel = null;
        }
    }

    /// <summary>
    /// Looked up lazily by floorId in DungeonModel, after which c_data is copied from the
    /// master-data floor with the same ids. Neither lookup is null-checked, so floorId must exist
    /// in both. The cache lasts until DungeonModel is assigned again.
    /// </summary>
    public FloorMasterModel FloorModel
    {
        get
        {
            if (DungeonModel == null)
            {
                return null;
            }

            if (floorModel == null)
            {
                floorModel = DungeonModel.GetFloor(floorId);
                FloorMasterModel masterFloor = MasterManager.Instance.GetDungeon(DungeonModel.id).GetFloor(floorId);
                floorModel.c_data = masterFloor.c_data;
            }

            return floorModel;
        }
    }

    public GameUtility.AgeType AgeType
    {
        get { return ageType; }
        set { ageType = value; }
    }

    /// <summary>
    /// No bounds check. AreaIndex drives Area, TurnCount and the enemy unit list, so a value
    /// outside 0..AreaNum-1 makes those fail or return null.
    /// </summary>
    public int AreaIndex
    {
        get { return areaIndex;}
        set { areaIndex = value;}
    }

    public int AreaNum
    {
        get { return areaNum;}
    }

    public bool IsFirstArea
    {
        get
        {
            return AreaIndex == 0;
        }
    }

    /// <summary>
    /// AreaNum comes from the floor's area count, so index AreaNum - 1 is the last area. Battle and
    /// GVM use a single area, which is therefore also the last.
    /// </summary>
    public bool IsLastArea
    {
        get
        {
            return AreaIndex == AreaNum - 1;
        }
    }

    /// <summary>
    /// Area.boss holds the area kind: 1 is a boss area, 2 is a clean area, and IsSetUpArea covers
    /// any positive value.
    /// </summary>
    public bool IsBossArea
    {
        get
        {
            if (Area == null)
            {
                return false;
            }
            return Area.boss == 1;
        }
    }

    public bool IsCleanArea
    {
        get
        {
            if (Area == null)
            {
                return false;
            }
            return Area.boss == 2;
        }
    }

    public bool IsSetUpArea
    {
        get
        {
            if (Area == null)
            {
                return false;
            }
            return Area.boss > 0;
        }
    }

    public AreaMasterModel GetArea(int index)
    {
        if (FloorModel == null)
        {
            return null;
        }
        return FloorModel.GetArea(index);
    }

    public AreaMasterModel Area
    {
        get
        {
            if (FloorModel == null)
            {
                return null;
            }

            return FloorModel.GetArea(AreaIndex);
        }
    }

    /// <summary>
    /// Null on the last area. Otherwise FloorModel is used unchecked, so a dungeon floor must be
    /// loaded.
    /// </summary>
    public AreaMasterModel NextArea
    {
        get {
            if (IsLastArea)
            {
                return null;
            }
            return FloorModel.GetArea(AreaIndex + 1); }
    }

    /// <summary>
    /// Null on the first area; the extra AreaIndex &lt;= 0 test also covers a negative index.
    /// </summary>
    public AreaMasterModel BeforeArea
    {
        get {
            if (IsFirstArea || AreaIndex <= 0)
            {
                return null;

            }
            return FloorModel.GetArea(AreaIndex - 1); }
    }

    /// <summary>
    /// Collects the ids of every enemy placed in areas 0 through areaIndex inclusive, keeping
    /// duplicates. For areaIndex 1 it lists area 0's units, then area 1's. FloorModel is used
    /// unchecked.
    /// </summary>
    public List<int> GetShowedEnemyIds(int areaIndex)
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < areaIndex + 1; i++)
        {
            AreaMasterModel area = FloorModel.GetArea(i);
            for (int j = 0; j < area.units.Length; j++)
            {
                EnemyModel enemy = area.units[j];
                ids.Add(enemy.id);
            }
        }
        return ids;
    }

    public bool IsAreaStartTurn
    {
        get { return isAreaStartTurn;}
        set { isAreaStartTurn = value;}
    }

    public int AreaStageId
    {
        get { return GetAreaStageId(AreaIndex); }
    }

    /// <summary>
    /// Battle and GVM use their model's stage id, or a fixed default when it has none. Dungeons use
    /// the area's stage id when it has one, else the dungeon's. The dungeon fallback also applies
    /// while no floor is loaded.
    /// </summary>
    public int GetAreaStageId(int index)
    {
        if (IsBattle)
        {
            BattleFightModel module = Instance.BattleModel;
            return module.HasStageId ? module.StageId : GameUtility.BattleStageId;
        }
        if (IsGVM)
        {
            BattleGvmModel module = Instance.GvmModel;
            return module.HasStageId ? module.StageId : GameUtility.GVMStageId;
        }
        if (FloorModel == null)
        {
            return Instance.dungeon.StageId;
        }
        AreaMasterModel area = FloorModel.GetArea(index);
        if (area != null && area.HasStageId)
        {
            return area.StageId;
        }
        return Instance.dungeon.StageId;
    }

    public int AreaStateIndex
    {
        get { return areaStateIndex;}
        set { areaStateIndex = value;}
    }

    /// <summary>
    /// Both lists are returned as the live instances, so callers that edit them change the counts
    /// this manager saves.
    /// </summary>
    public List<int> TurnDisplayCounts
    {
        get { return turnDispCount;}
    }

    public List<int> TurnCounts
    {
        get { return turnCount;}
    }

    public int TurnCount
    {
        get { return turnCount[AreaIndex]; }
    }

    public int LargeEnemyTurnCount
    {
        get { return largeEnemyTurnCount;}
    }

    public void ResetLargeEnemyTurnCount()
    {
        largeEnemyTurnCount = 0;
    }
    
    /// <summary>
    /// Records the current area's remaining turns, or -1 when there is no turn limit. ResumeSave
    /// snapshots this list, and the disk readers treat -1 as a real stored value.
    /// </summary>
    public void UpdateDisplayCountLog()
    {
        turnDispCount[AreaIndex] = this.HasLimitTurn ? this.ZanTurn : -1;
    }

    /// <summary>
    /// Counts one turn for the current area and, unless the enemy side's weakness skip flag is set,
    /// one large-enemy turn. While the ATK_DAMAGE_TO2x2 awaken bonus is active, each large enemy's
    /// AwakenPtBonusProb grows by prm2, capped at 100. For example, 80 plus 30 becomes 100.
    /// </summary>
    public void AddTurnCount()
    {
        turnCount[AreaIndex]++;
        if (!IsAwkWknTurnSkip[1])
        {
            largeEnemyTurnCount++;
        }
        List<GameUnitModel> enemies = this.GetUnits(GameUtility.UnitStand.Enemy);
        if (enemies != null)
        {
            Awaken.ActionBonusType type = Awaken.ActionBonusType.ATK_DAMAGE_TO2x2;
            Awaken.Bonus awakenBonus = Awaken.GetAwakenBonus(type);
            if (awakenBonus.type == type)
            {
                for (int i = 0; i < enemies.Count; i++)
                {
                    if (UnityUtility.isLarge(enemies[i].Size))
                    {
                        enemies[i].AwakenPtBonusProb += awakenBonus.prm2;
                        if (enemies[i].AwakenPtBonusProb > DEFAULT_YELL_ATK_RATE)
                        {
                            enemies[i].AwakenPtBonusProb = DEFAULT_YELL_ATK_RATE;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Upsert by uid: a new uid is appended, and an existing uid has its entry replaced with the
    /// new indices. currentTurn is stored as form_idx and currentIndex as act_idx.
    /// </summary>
    public void RegistVTransNoTurnResetUid(int nextTransformUid, int currentTurn, int currentIndex)
    {
        if (fixedFormTurnNoResetList == null) fixedFormTurnNoResetList = new List<StVTransNoTurnReset>(4);

        int uidFindIndex = 0;
        if (!ContainUidInVTransNoTurnResetList(nextTransformUid, out uidFindIndex))
        {
            fixedFormTurnNoResetList.Add(new StVTransNoTurnReset()
            {
                uid = nextTransformUid,
                form_idx = currentTurn,
                act_idx = currentIndex,
            });
        }
        else
        {
            if (0 <= uidFindIndex && uidFindIndex < fixedFormTurnNoResetList.Count)
            {
                fixedFormTurnNoResetList[uidFindIndex] = new StVTransNoTurnReset()
                {
                    uid = nextTransformUid,
                    form_idx = currentTurn,
                    act_idx = currentIndex,
                };
            }
        }
    }

    /// <summary>
    /// Linear scan that returns the first matching position. It gives -1 and false when the uid is
    /// absent or the list is null.
    /// </summary>
    public bool ContainUidInVTransNoTurnResetList(int contain_check_uid, out int found_index)
    {
        found_index = -1;
        if (fixedFormTurnNoResetList == null) return false;
        for (int fi = 0; fi < fixedFormTurnNoResetList.Count; ++fi)
        {
            if (fixedFormTurnNoResetList[fi].uid == contain_check_uid)
            {
                found_index = fi;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a copy of the matching entry, since the struct is copied on assignment. When nothing
    /// matches, the out value is a default struct with uid 0, so its isEmpty is true.
    /// </summary>
    public bool HasVTransNoTurnResetUid(int beforeTransformUid, out StVTransNoTurnReset outSt)
    {
        outSt = new StVTransNoTurnReset();

        if (fixedFormTurnNoResetList == null) return false;
        for (int i = 0; i < fixedFormTurnNoResetList.Count; i++)
        {
            if (fixedFormTurnNoResetList[i].uid == beforeTransformUid)
            {
                outSt = fixedFormTurnNoResetList[i];
                return true;
            }
        }
        return false;
    }

    public void ClearVTransNoTurnResetUid()
    {
        fixedFormTurnNoResetList.Clear();
    }

    /// <summary>
    /// Takes one turn back from the current area's count, with no lower bound.
    /// </summary>
    public void SyncUnitTransformTurn()
    {
        turnCount[AreaIndex]--;
    }

    /// <summary>
    /// Formats the per-area counts as a bracketed, comma-separated list such as [3,0,0].
    /// </summary>
    public string GetTurns()
    {
        return UnityUtility.MkString(TurnCounts, "[", ",", "]");
    }

    public string GetDisplayTurns()
    {
        return UnityUtility.MkString(TurnDisplayCounts, "[", ",", "]");
    }

    /// <summary>
    /// Called at the end of an area. It resets the large-enemy turn counter and the area state
    /// index, and keeps the per-area turn counts.
    /// </summary>
    public void EndArea()
    {
        largeEnemyTurnCount = 0;
        areaStateIndex = 0;
    }

    /// <summary>
    /// Always false for GVM and battle. For dungeons Area is used unchecked, so a floor must be
    /// loaded.
    /// </summary>
    public bool IsEnduranceArea
    {
        get
        {
            if (IsGVM || IsBattle)
            {
                return false;
            }
            return Area.type == (int)AreaType.EnduranceArea;
        }
    }

    /// <summary>
    /// Whether the floor sets its turn limit per area; battle and GVM never do.
    /// </summary>
    public bool HasAreaTurn
    {
        get
        {
            if (IsGVM || IsBattle)
            {
                return false;
            }
            return FloorModel.HasAreaTurn;
        }
    }

    /// <summary>
    /// GVM always has a limit across the whole fight, battle never has one, and for dungeons the
    /// floor decides.
    /// </summary>
    public bool HasFloorTurn
    {
        get
        {
            if (IsGVM)
            {
                return true;
            }
            if (IsBattle)
            {
                return false;
            }
            return FloorModel.HasFloorTurn;
        }
    }

    /// <summary>
    /// Picks the limit in priority order: GVM monster turn, endurance area limit, floor limit, area
    /// limit, otherwise 0. A dungeon floor with both flags set therefore uses the floor limit.
    /// </summary>
    public int MaxTurn
    {
        get
        {
            if (IsGVM)
            {
                return GvmModel.gMonster.turn;
            }
            if (IsEnduranceArea)
            {
                return Area.maxTurn;
            }
            if (this.HasFloorTurn)
            {
                return FloorModel.maxTurn;
            }
            if (this.HasAreaTurn)
            {
                return Area.maxTurn;
            }
            return 0;
        }
    }

    /// <summary>
    /// GVM and endurance areas always have a limit. Other dungeons have one only when they are tech
    /// and MaxTurn is positive, and battle never has one. Every ZanTurn mutator returns early when
    /// this is false.
    /// </summary>
    public bool HasLimitTurn
    {
        get
        {
            if (IsGVM || IsEnduranceArea)
            {
                return true;
            }
            if (IsDungeon && DungeonModel.IsTech)
            {
                return MaxTurn > 0 ? true : false;
            }
            return false;
        }
    }

    /// <summary>
    /// Turn warnings apply to any turn limit except in GVM and challenge dungeons.
    /// </summary>
    public bool EnableTurnWarning
    {
        get
        {
            return HasLimitTurn && !IsGVM && !IsChallenge;
        }
    }

    /// <summary>
    /// Reports 1 when there is no limit, so callers that end play at zero remaining turns never
    /// trigger. The setter writes the field regardless.
    /// </summary>
    public int ZanTurn
    {
        get
        {
            if (!HasLimitTurn)
            {
                return 1;
            }
            return zanTurn;
        }
        set
        {
            zanTurn = value;
        }
    }

    /// <summary>
    /// Refills the remaining turns to MaxTurn. The model setters call it before any resume load,
    /// which then overwrites zanTurn with the saved value.
    /// </summary>
    public void SetZanTurn()
    {
        if (!HasLimitTurn)
        {
            return;
        }
        zanTurn = MaxTurn;
    }

    public void SetZanTurn(int _zanTurn)
    {
        if (!HasLimitTurn)
        {
            return;
        }
        zanTurn = _zanTurn;
    }

    public void DecZanTurn()
    {
        if (!HasLimitTurn)
        {
            return;
        }
        --zanTurn;
    }

    /// <summary>
    /// Endurance areas get nothing back. With a floor limit, half of the used turns come back,
    /// rounded up, at least 1, capped at MaxTurn. MaxTurn 20 with 5 left means 15 used, 8 back and
    /// 13 left; with 20 left, 1 comes back and the cap holds it at 20. With an area limit the turns
    /// are refilled, after the floor step when both flags apply.
    /// </summary>
    public void ContinueZanTurn()
    {
        if (!HasLimitTurn || IsEnduranceArea)
        {
            return;
        }
        if (this.HasFloorTurn)
        {
            int add = MaxTurn - ZanTurn;
            int add2 = add / 2;
            if (add % 2 > 0)
            {
                add2++;
            }
            if (add2 < 1)
            {
                add2 = 1;
            }
            zanTurn += add2;
            if (zanTurn > MaxTurn)
            {
                zanTurn = MaxTurn;
            }
        }
        if (this.HasAreaTurn)
        {
            SetZanTurn();
        }
    }

    /// <summary>
    /// Builds the awaken report string. In battle, or when the user has a BHash, it is a
    /// two-element array of player and enemy objects, with {} written for a null sender. Otherwise
    /// it is the player object alone. sbSend is reused and emptied between the two parts.
    /// </summary>
    public string SEND_ToString()
    {
        if (Instance.awakenSender == null)
        {
            return "{}";
        }
        string ret = string.Empty;
        this.sbSend.Length = 0;
        if (IsBattle || !string.IsNullOrEmpty(UserManager.Instance.BHash))
        {
            if (Instance.awakenSender[0] != null)
            {
                Instance.awakenSender[0].ToSendString(sbSend);
            }
            string p = sbSend.ToString();
            this.sbSend.Length = 0;
            if (Instance.awakenSender[1] != null)
            {
                Instance.awakenSender[1].ToSendString(sbSend);
            }
            string e = sbSend.ToString();
            if (string.IsNullOrEmpty(p))
            {
                p = "{}";
            }
            if (string.IsNullOrEmpty(e))
            {
                e = "{}";
            }
            ret = string.Format("[{0},{1}]", p, e);
        }
        else
        {
            if (Instance.awakenSender[0] != null)
            {
                Instance.awakenSender[0].ToSendString(sbSend);
            }
            string p2 = sbSend.ToString();
            ret = string.Format("{0}", p2);
        }
        return ret;
    }

    /// <summary>
    /// Rebuilds both senders and AwkPoint from the dictionary ResumeSaveDisk wrote, then formats
    /// them with SEND_ToString. Afterwards the resume senders are replaced by fresh ones and
    /// AwkPoint is zeroed, so only awakenSender keeps the loaded content. A load failure is logged
    /// and the method returns an empty string.
    /// </summary>
    public string SEND_ToStringFromResumeDisk()
    {
        string ret = string.Empty;
        try
        {
            SaveManager sm = SaveManager.Instance;
            var intDic = sm.LoadDictionaryResume<string, int>(GM_SND_INT_KEY);
            if (intDic != null)
            {
                resumeAwakenSender = new AwakeningSender[2];
                resumeAwakenSender[0] = new AwakeningSender();
                resumeAwakenSender[1] = new AwakeningSender();

                for (int s = 0; s < 2; ++s)
                {
                    AwkPoint[s] = UnityUtility.GetValue(intDic, "awkPoint" + s);
                    awakenSender[s] = new AwakeningSender();

                    resumeAwkPoint[s] = AwkPoint[s];
                    resumeAwakenSender[s].LoadDisk(intDic, s);
                    resumeAwakenSender[s].CopyTo(ref awakenSender[s]);
                }
            }
            ret = SEND_ToString();
        }
        catch (Exception e)
        {
            SaveManager.Instance.SaveErrorLog(TAG, "SEND_ToStringFromResumeDisk Exception:" + e.ToString() + "\nStackTrace: " + e.StackTrace, WWW_ERROR_CODE.DiskLoadErr);
        }

        resumeAwakenSender = new AwakeningSender[2];
        this.ResetAwkPoints();
        return ret;
    }

    /// <summary>
    /// Adds to the total awaken points of the given stand's sender. The stand's int value indexes
    /// the two-slot array, so only player and enemy are valid.
    /// </summary>
    public void SEND_AddAwkTotalPoint(GameUtility.UnitStand stand, int addPt)
    {
        awakenSender[(int)stand].total_points += addPt;
    }

    /// <summary>
    /// Records that a unit awakened, forcing its times to 1 whether or not it was already listed.
    /// </summary>
    public void SEND_RegistDidAwakenUnit(GameUnitModel model)
    {
        SEND_AddAwakenUnit(model, true);
    }

    /// <summary>
    /// Ignores null and non-awakened units. Each stand's sender keeps one entry per unit id and
    /// index: an existing entry is reused, otherwise a new one is appended. times is set to 1 only
    /// when isTimesSetOne. Returns true whenever the unit ends up listed.
    /// </summary>
    private bool SEND_AddAwakenUnit(GameUnitModel model, bool isTimesSetOne)
    {
        if (model == null || !model.IsAwaken)
        {
            return false;
        }
        int stand_num = (int)model.Stand;
        if (awakenSender[stand_num].monsters == null)
        {
            awakenSender[stand_num].monsters = new List<AwakeningSenderUnit>(4);
        }
        for (int i = 0; i < awakenSender[stand_num].monsters.Count; i++)
        {
            if (awakenSender[stand_num].monsters[i].id == model.Id && awakenSender[stand_num].monsters[i].index == model.Index)
            {
                if (isTimesSetOne)
                {
                    awakenSender[stand_num].monsters[i].times = 1;
                }
                return true;
            }
        }
        AwakeningSenderUnit aw = new AwakeningSenderUnit();
        aw.id = model.id;
        aw.index = model.Index;
        if (isTimesSetOne)
        {
            aw.times = 1;
        }
        awakenSender[stand_num].monsters.Add(aw);
        return true;
    }

    /// <summary>
    /// Counts one use of skillId by an awakened unit. Nothing is recorded while the stand's monster
    /// list is still null. Once it exists, a missing unit is appended at index Count - 1, and the
    /// skill's count starts at 1 and rises by one per call.
    /// </summary>
    public bool SEND_AddSkillCount(GameUnitModel model, int skillId)
    {
        if (model == null || !model.IsAwaken || skillId == 0)
        {
            return false;
        }
        int stand_num = (int)model.Stand;
        if (awakenSender[stand_num].monsters == null)
        {
            return false;
        }
        int unitIndex = -1;
        for (int i = 0; i < awakenSender[stand_num].monsters.Count; i++)
        {
            if (awakenSender[stand_num].monsters[i].id == model.Id && awakenSender[stand_num].monsters[i].index == model.Index)
            {
                unitIndex = i;
                break;
            }
        }
        if (unitIndex == -1)
        {
            SEND_AddAwakenUnit(model, true);
            unitIndex = awakenSender[stand_num].monsters.Count - 1;
        }
        if (unitIndex > -1)
        {
            if (awakenSender[stand_num].monsters[unitIndex].skillTimes == null)
            {
                awakenSender[stand_num].monsters[unitIndex].skillTimes = new Dictionary<int, int>(UnityUtility.IntComparer);
            }
            if (awakenSender[stand_num].monsters[unitIndex].skillTimes.ContainsKey(skillId))
            {
                awakenSender[stand_num].monsters[unitIndex].skillTimes[skillId]++;
            }
            else
            {
                awakenSender[stand_num].monsters[unitIndex].skillTimes[skillId] = 1;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces both senders with empty ones. InitBreak and each Break method rely on this to drop
    /// the previous session's report.
    /// </summary>
    public void ResetAwakenSender()
    {
        awakenSender = new GamePlayManager.AwakeningSender[2];
        awakenSender[0] = new GamePlayManager.AwakeningSender();
        awakenSender[1] = new GamePlayManager.AwakeningSender();
    }

    /// <summary>
    /// Clears awaken points, weakness skip state, hades counts and revive counts before a final
    /// save. ResumeSaveDisk writes the resume copies rather than these live fields, and only the
    /// revive count's copy is also cleared here. The stored revive count therefore becomes 0, while
    /// the other values come from the last ResumeSave.
    /// </summary>
    public void ResetGamePlayBuffers()
    {
        this.ResetAwkPoints();
        this.ResetAwkPower();
        this.ResetHadesCount();
        ResetReviveCounts();
    }

    /// <summary>
    /// Enemy awakening counts only in battle. Otherwise it scans the stand's current units and
    /// returns true on the first that is awakened or in the awaken dash state.
    /// </summary>
    public bool HasAwakenUnit(GameUtility.UnitStand stand)
    {
        if (UnityUtility.isEnemy(stand) && !IsBattle)
        {
            return false;
        }
        List<GameUnitModel> units = UnityUtility.isPlayer(stand) ? Instance.GetUnits(GameUtility.UnitStand.Player) : Instance.GetUnits(GameUtility.UnitStand.Enemy);
        for (int i = 0; i < units.Count; i++)
        {
            if (units[i].isAwakenDash)
            {
                return true;
            }
            if (units[i].IsAwaken)
            {
                return true;
            }
        }
        return false;
    }

    public GameUtility.UnitStand Assault
    {
        get { return assault; }
    }

    public void ResetAssault()
    {
        assault = GameUtility.UnitStand.None;
    }

    /// <summary>
    /// Only dungeons roll. Area.fProb 0 means no assault. Values 1..100 are the percent chance that
    /// the player attacks first, and -1..-100 the chance that the enemy does. Above 100, fProb -
    /// 100 (capped at 100) is the chance of an assault, and a second Mathfx roll over 0..2 then
    /// gives the enemy side on 0 or below. For 150 that is a 50 percent chance, then either side. A
    /// failed roll, or a value below -100, leaves None.
    /// </summary>
    public void SetAssault()
    {
        if (!IsDungeon)
        {
            return;
        }
        int fProb = Area.fProb;
        if (fProb == 0)
        {
            assault = GameUtility.UnitStand.None;
            return;
        }
        if (fProb > DEFAULT_YELL_ATK_RATE)
        {
            int overRate = fProb - DEFAULT_YELL_ATK_RATE;
            if (overRate > DEFAULT_YELL_ATK_RATE)
            {
                overRate = DEFAULT_YELL_ATK_RATE;
            }
            if (overRate < 0)
            {
                overRate = 0;
            }
            int roll = Mathfx.Range(Mathfx.Rkey.Assault, 0, DEFAULT_YELL_ATK_RATE);
            if (roll < overRate)
            {
                roll = Mathfx.Range(Mathfx.Rkey.Assault, 0, 2);
                if (roll <= 0)
                {
                    assault = GameUtility.UnitStand.Enemy;
                    return;
                }
                assault = GameUtility.UnitStand.Player;
                return;
            }
        }
        if (fProb > 0 && fProb <= DEFAULT_YELL_ATK_RATE)
        {
            int roll = Mathfx.Range(Mathfx.Rkey.Assault, 0, DEFAULT_YELL_ATK_RATE);
            if (roll < fProb)
            {
                assault = GameUtility.UnitStand.Player;
                return;
            }
        }
        if (fProb < 0 && fProb >= -100)
        {
            int roll = Mathfx.Range(Mathfx.Rkey.Assault, 0, DEFAULT_YELL_ATK_RATE);
            if (roll < Mathf.Abs(fProb))
            {
                assault = GameUtility.UnitStand.Enemy;
                return;
            }
        }
        assault = GameUtility.UnitStand.None;
    }

    public int BeforeLargeUnit
    {
        get { return beforeLargeUnit;}
        set { beforeLargeUnit = value;}
    }

    /// <summary>
    /// Does nothing when the array is missing or too short; only slots 0 and 1 are cleared.
    /// </summary>
    public void ResetAwkPoints()
    {
        if (AwkPoint == null || AwkPoint.Length <= 1)
        {
            return;
        }
        AwkPoint[0] = 0;
        AwkPoint[1] = 0;
    }

    /// <summary>
    /// Clears the weakness skip counters and flags for both stands. AddTurnCount resumes counting
    /// large-enemy turns once slot 1 is false.
    /// </summary>
    public void ResetAwkPower()
    {
        for (int i = 0; i < 2; i++)
        {
            AwkWknTurnSkipCount[i] = 0;
            IsAwkWknTurnSkip[i] = false;
        }
    }

    public int ReviveCount
    {
        get { return reviveCount;}
        set { reviveCount = value;}
    }

    /// <summary>
    /// Goes through the static instance, so it does nothing before Instance resolves. It clears
    /// both the live count and its resume copy.
    /// </summary>
    public void ResetReviveCounts()
    {
        if (instance != null)
        {
            instance.ReviveCount = 0;
            instance.resumeReviveCount = 0;
        }
    }

    public string ResumeHash
    {
        get { return resumeHash; }
    }

    /// <summary>
    /// True whenever a resume hash is held, even after the restore has finished or failed; IsResume
    /// adds those checks.
    /// </summary>
    public bool IsReBreak
    {
        get
        {
            return !string.IsNullOrEmpty(resumeHash);
        }
    }

    /// <summary>
    /// True only while a session loaded from disk has not yet been marked complete by
    /// CompliteResume.
    /// </summary>
    public bool IsResume
    {
        get
        {
            return !string.IsNullOrEmpty(resumeHash) && !isCompliteResume && isResumeLoadDisk;
        }
    }

    public bool IsContinue
    {
        get { return isContinue;}
        set { isContinue = value;}
    }

    /// <summary>
    /// One-way until a model setter runs again; repeated calls are ignored.
    /// </summary>
    public void CompliteResume()
    {
        if (isCompliteResume)
        {
            return;
        }
        isCompliteResume = true;
    }

    public GameUtility.UnitStand CurrentTurn
    {
        get { return currentTurn;}
        set { currentTurn = value;}
    }

    public bool IsFirstTurn
    {
        get { return isFirstTurn;}
        set { isFirstTurn = value;}
    }

    public bool IsPlayerFirstTurn
    {
        get { return isPlayerFirstTurn;}
        set { isPlayerFirstTurn = value;}
    }

    public bool IsEnemyFirstTurn
    {
        get { return isEnemyFirstTurn;}
        set { isEnemyFirstTurn = value;}
    }

    public int ChainSkillStackCount
    {
        get { return chainSkillStackCount;}
        set { chainSkillStackCount = value;}
    }

    /// <summary>
    /// The saved skip flag counts only while the restore is still in progress.
    /// </summary>
    public bool IsSkipTurn
    {
        get { return isSkipTurn && IsResume; }
    }

    /// <summary>
    /// The Resume grid getters return the arrays themselves, so writing into one changes what the
    /// next ResumeSaveDisk stores.
    /// </summary>
    public int[,] ResumeFieldItem
    {
        get { return resumeFieldItem;}
    }

    public int[,] ResumeInvisibleFieldItem
    {
        get { return resumeInvisibleFieldItem;}
    }

    public int[][,] ResumeAwakenFieldItem
    {
        get { return resumeAwakenFieldItem;}
    }

    public int[,] ResumeFieldItemUnitUid
    {
        get { return resumeFieldItemUnitUid;}
    }

    public int[,] ResumeFieldItemVal
    {
        get { return resumeFieldItemVal;}
    }

    public int[,] ResumeFieldObject
    {
        get { return resumeFieldObject;}
    }

    public int[,] ResumeFieldObjectParams
    {
        get { return resumeFieldObjectParams;}
    }

    public int[,] ResumeFieldObjectParams2
    {
        get { return resumeFieldObjectParams2;}
    }

    public int[,] ResumeFieldObjectParams3
    {
        get { return resumeFieldObjectParams3; }
    }

    public int[,] ResumeFieldObjectLavaDamageTimes
    {
        get { return resumeFieldObjectLavaDamageTimes; }
    }

    public int[,] ResumeFieldObjectLavaDamageUid
    {
        get { return resumeFieldObjectLavaDamageUid; }
    }

    public int[,] ResumeFieldObjectAttr
    {
        get { return resumeFieldObjectAttr; }
    }

    public FieldSkillResumeModel[,] ResumeFieldSkill
    {
        get { return resumeFieldSkill;}
    }

    public GameUtility.Number2 ResumeSlateIndex
    {
        get { return resumeSlateIndex; }
    }

    public CONTINUE_TYPE ContinueType
    {
        get { return continueType; }
        set { continueType = value; }
    }

    public int ResumeGmkBits
    {
        get { return resumeGmkBits; }
    }

    public int ResumeGmkTurnCount
    {
        get { return resumeGmkTurnCount; }
    }

    public int ResumeGmkState
    {
        get { return resumeGmkState; }
    }

    public bool ResumeIsOptBtlSpeed
    {
        get { return resumeIsOptBtlSpeed; }
        set { resumeIsOptBtlSpeed = value; }
    }

    /// <summary>
    /// Null until the first ResumeSave. After a disk load, ResumeLoadDisk fills the live counts and
    /// its closing ResumeSave copies them here.
    /// </summary>
    public int[] ResumeHadesCounts
    {
        get { return resumeHadesCounts; }
    }

    public bool IsHadesFirstAttacking
    {
        get { return isHadesFirstAttacking; }
        set { isHadesFirstAttacking = value; }
    }

    /// <summary>
    /// type is a bit mask: with flags at 6, asking for 4 returns true and asking for 1 returns
    /// false.
    /// </summary>
    public bool GetGenericFlags(int type)
    {
        return (generic_flags & type) != 0;
    }

    /// <summary>
    /// Sets or clears every bit in type and keeps the other bits.
    /// </summary>
    public void SetGenericFlags(int type, bool value)
    {
        if (value)
        {
            generic_flags |= type;
        }
        else
        {
            generic_flags &= ~type;
        }
    }

    public bool IsNotDecBuffAtTurnStart
    {
        get { return isNotDecBuffAtTurnStart; }
        set { isNotDecBuffAtTurnStart = value; }
    }

    /// <summary>
    /// Sum of all five attribute counters.
    /// </summary>
    public int HadesCountsTotal
    {
        get
        {
            int total = 0;
            for (int i = 0; i < hadesCounts.Length; i++)
            {
                total += hadesCounts[i];
            }
            return total;
        }
    }

    public int HadesCountsFire
    {
        get { return hadesCounts[0]; }
    }

    public int HadesCountsWater
    {
        get { return hadesCounts[1]; }
    }

    public int HadesCountsWood
    {
        get { return hadesCounts[2]; }
    }

    public int HadesCountsHoly
    {
        get { return hadesCounts[3]; }
    }

    public int HadesCountsDark
    {
        get { return hadesCounts[4]; }
    }

    /// <summary>
    /// Ignores non-positive increments and attributes outside the five counters.
    /// </summary>
    public void AddHadesCount(GameUtility.Attr attr, int upCount = 1)
    {
        if (upCount <= 0 || (int)attr < 0 || (int)attr >= 5)
        {
            return;
        }
        hadesCounts[(int)attr] += upCount;
    }

    public void ResetHadesCount()
    {
        for (int i = 0; i < hadesCounts.Length; i++)
        {
            hadesCounts[i] = 0;
        }
    }

    /// <summary>
    /// Reallocates every resume grid only when the board size no longer matches F_COL by F_ROW, for
    /// example after mType changes; otherwise clears them in place. All int cells become 0 and all
    /// field skill cells null.
    /// </summary>
    private void ResetResumeFieldData()
    {
        if (resumeFieldItem == null || resumeFieldItem.GetLength(0) != GamePlayManager.F_COL || resumeFieldItem.GetLength(1) != GamePlayManager.F_ROW)
        {
            resumeFieldItem = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeInvisibleFieldItem = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeAwakenFieldItem = new int[2][,];
            for (int i = 0; i < 2; i++)
            {
                resumeAwakenFieldItem[i] = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            }
            resumeFieldItemUnitUid = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldItemVal = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObject = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObjectParams = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObjectParams2 = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObjectParams3 = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObjectLavaDamageTimes = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObjectLavaDamageUid = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldObjectAttr = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            resumeFieldSkill = new FieldSkillResumeModel[GamePlayManager.F_COL, GamePlayManager.F_ROW];
        }
        for (int j = 0; j < GamePlayManager.F_COL; j++)
        {
            for (int k = 0; k < GamePlayManager.F_ROW; k++)
            {
                resumeFieldItem[j, k] = 0;
                resumeInvisibleFieldItem[j, k] = 0;
                for (int a = 0; a < 2; a++)
                {
                    resumeAwakenFieldItem[a][j, k] = 0;
                }
                resumeFieldItemUnitUid[j, k] = 0;
                resumeFieldItemVal[j, k] = 0;
                resumeFieldObject[j, k] = 0;
                resumeFieldObjectParams[j, k] = 0;
                resumeFieldObjectParams2[j, k] = 0;
                resumeFieldObjectParams3[j, k] = 0;
                resumeFieldObjectLavaDamageTimes[j, k] = 0;
                resumeFieldObjectLavaDamageUid[j, k] = 0;
                resumeFieldObjectAttr[j, k] = 0;
                resumeFieldSkill[j, k] = null;
            }
        }
    }

    /// <summary>
    /// Copies live session state into the in-memory resume mirrors; nothing reaches disk until
    /// ResumeSaveDisk. Lists are copied element by element, so later play does not change the
    /// snapshot. A null controller skips its part, which lets ResumeLoadDisk reuse this method to
    /// mirror what it just loaded while keeping the loaded grids.
    /// </summary>
    public void ResumeSave(UnitRootController unitRoot, FieldRootController fieldRoot, GimmickController gimmick = null, bool isSkipTurn = false)
    {
        // The multiplayer time counters are paused during the copy and restarted at the end, so
        // they do not advance while the snapshot is taken.
        if (this.IsMpMode && !MpManager.IsNullInstance)
        {
            MpManager.Instance.PauseTimeCounts(false, true);
        }
        isSaving = true;
        resumeCurrentTurn = currentTurn;
        resumeIsPlayerFirstTurn = isPlayerFirstTurn;
        resumeIsEnemyFirstTurn = isEnemyFirstTurn;
        resumeIsFirstTurn = isFirstTurn;
        resumeChainSkillStackCount = chainSkillStackCount;
        resumeIsSkilTurn = isSkipTurn;
        resumeIsAreaStartTurn = isAreaStartTurn;
        resumeAreaStateIndex = areaStateIndex;
        resumeIsContinue = isContinue;
        resumeBeforeLargeUnit = beforeLargeUnit;
        resumeAreaIndex = areaIndex;
        resumeTotalCoin = totalCoin;
        resumeTotalTicket = totalTicket;
        resumeTotalExp = totalExp;
        if (resumeTotalPawn != null)
        {
            resumeTotalPawn.Clear();
        }
        else
        {
            resumeTotalPawn = new List<int>();
        }
        for (int i = 0; i < totalPawn.Count; i++)
        {
            resumeTotalPawn.Add(totalPawn[i]);
        }
        if (resumeTotalPawnId != null)
        {
            resumeTotalPawnId.Clear();
        }
        else
        {
            resumeTotalPawnId = new List<int>();
        }
        for (int i = 0; i < totalPawnId.Count; i++)
        {
            resumeTotalPawnId.Add(totalPawnId[i]);
        }
        resumeTotalSlate = totalSlate;
        resumeShowSlateCnt = showSlateCnt;
        if (resumeTurnCount != null)
        {
            resumeTurnCount.Clear();
        }
        else
        {
            resumeTurnCount = new List<int>(8);
        }
        for (int i = 0; i < turnCount.Count; i++)
        {
            resumeTurnCount.Add(turnCount[i]);
        }
        if (resumeTurnDisplayCount != null)
        {
            resumeTurnDisplayCount.Clear();
        }
        else
        {
            resumeTurnDisplayCount = new List<int>(turnDispCount);
        }
        for (int i = 0; i < turnDispCount.Count; i++)
        {
            resumeTurnDisplayCount.Add(turnDispCount[i]);
        }
        resumeLargeEnemyTurnCount = largeEnemyTurnCount;
        resumeZanTurn = zanTurn;
        resumeReviveCount = reviveCount;
        resumeGvmDamage = this.GvmDamage;
        resumeAssault = assault;
        // The grids are cleared first so that cells emptied since the last save read as 0. When
        // both stands hold an awaken item on the same cell, stand 1's unit uid and value are kept,
        // because the loop writes stand 0 first.
        if (fieldRoot != null)
        {
            ResetResumeFieldData();
            FieldItemController[][,] awakenFieldItems = AwakenItemGenerate.AwakenFieldItems;
            for (int j = 0; j < GamePlayManager.F_COL; j++)
            {
                for (int k = 0; k < GamePlayManager.F_ROW; k++)
                {
                    FieldSkillController fieldSkillController = fieldRoot.GetFieldSkillController(j, k);
                    if (fieldSkillController != null)
                    {
                        // The field skill model is stamped with its cell before saving, so the
                        // snapshot carries its own position.
                        fieldSkillController.model.Col = j;
                        fieldSkillController.model.Row = k;
                        if (resumeFieldSkill[j, k] == null)
                        {
                            resumeFieldSkill[j, k] = new FieldSkillResumeModel();
                        }
                        resumeFieldSkill[j, k].Save(fieldSkillController.model);
                    }
                    if (fieldRoot.VisibleFieldItems != null)
                    {
                        FieldItemController visibleItem = fieldRoot.VisibleFieldItems[j, k];
                        if (visibleItem != null)
                        {
                            resumeFieldItem[j, k] = visibleItem.Id;
                        }
                    }
                    if (fieldRoot.InvisibleFieldItems != null)
                    {
                        FieldItemController invisibleItem = fieldRoot.InvisibleFieldItems[j, k];
                        if (invisibleItem != null)
                        {
                            resumeInvisibleFieldItem[j, k] = invisibleItem.Id;
                        }
                    }
                    if (awakenFieldItems != null)
                    {
                        for (int l = 0; l < 2; l++)
                        {
                            FieldItemController awakenItem = awakenFieldItems[l][j, k];
                            if (awakenItem != null)
                            {
                                resumeAwakenFieldItem[l][j, k] = awakenItem.Id;
                                resumeFieldItemUnitUid[j, k] = awakenItem.UnitUid;
                                resumeFieldItemVal[j, k] = awakenItem.Val;
                            }
                        }
                    }
                    FieldController fieldController = fieldRoot.GetFieldController(j, k);
                    if (fieldController != null && fieldController.FieldObj != null)
                    {
                        resumeFieldObject[j, k] = (int)fieldController.FieldObj.Id;
                        resumeFieldObjectParams[j, k] = fieldController.FieldObj.Param1;
                        resumeFieldObjectParams2[j, k] = fieldController.FieldObj.Param2;
                        resumeFieldObjectParams3[j, k] = fieldController.FieldObj.Param3;
                        resumeFieldObjectLavaDamageTimes[j, k] = fieldController.FieldObj.LavaDamageTimes;
                        resumeFieldObjectLavaDamageUid[j, k] = fieldController.FieldObj.LavaDamageUid;
                        resumeFieldObjectAttr[j, k] = fieldController.FieldObj.Attr;
                    }
                }
            }
            resumeSlateIndex = fieldRoot.SlateIndex;
        }
        // The unit root saves itself first, then the player and enemy models save using it.
        if (unitRoot != null)
        {
            unitRoot.ResumeSave();
            player.ResumeSave(unitRoot);
            enemy.ResumeSave(unitRoot);
        }
        if (gimmick != null)
        {
            resumeGmkBits = gimmick.WarnBits;
            resumeGmkTurnCount = gimmick.TurnCount;
            resumeGmkState = gimmick.State;
        }
        // A new array is made each time, so the previous snapshot never shares storage with the
        // live counters.
        resumeHadesCounts = new int[5];
        for (int j = 0; j < 5; j++)
        {
            resumeHadesCounts[j] = this.hadesCounts[j];
        }
        resumeIsHadesFirstAttacking = isHadesFirstAttacking;
        resumeAwkPoint = new int[2];
        resumeAwkWknTurnSkipCount = new int[2];
        resumeIsAwkWknTurnSkip = new bool[2];
        // Lot ids are cloned so that later draws in AwakenItemGenerate do not change the snapshot.
        // When there is no lot data, both resume arrays are null, and ResumeSaveDisk then writes
        // no lot keys.
        if (AwakenItemGenerate.AwakenFieldItemLotIds == null)
        {
            resumeAwkFieldItemLotIds = null;
            resumeAwkFieldItemLotIndices = null;
        }
        else
        {
            resumeAwkFieldItemLotIds = new int[2][];
            resumeAwkFieldItemLotIndices = new int[2];
        }
        resumeAwakenSender = new AwakeningSender[2];
        resumeAwakenSender[0] = new AwakeningSender();
        resumeAwakenSender[1] = new AwakeningSender();
        for (int j = 0; j < 2; j++)
        {
            resumeAwkPoint[j] = AwkPoint[j];
            resumeAwkWknTurnSkipCount[j] = AwkWknTurnSkipCount[j];
            resumeIsAwkWknTurnSkip[j] = IsAwkWknTurnSkip[j];
            if (AwakenItemGenerate.AwakenFieldItemLotIds != null)
            {
                resumeAwkFieldItemLotIds[j] = (int[])AwakenItemGenerate.AwakenFieldItemLotIds[j].Clone();
                resumeAwkFieldItemLotIndices[j] = AwakenItemGenerate.AwakenFieldItemLotIndices[j];
            }
            if (this.awakenSender != null && this.awakenSender[j] != null)
            {
                awakenSender[j].CopyTo(ref resumeAwakenSender[j]);
            }
        }
        resumeIsNotDecBuffAtTurnStart = IsNotDecBuffAtTurnStart;

        if (resumeFixedFormTurnNoResetList != null)
        {
            resumeFixedFormTurnNoResetList.Clear();
        }
        else
        {
            resumeFixedFormTurnNoResetList = new List<GamePlayManager.StVTransNoTurnReset>(4);
        }
        for (int j = 0; j < fixedFormTurnNoResetList.Count; j++)
        {
            resumeFixedFormTurnNoResetList.Add(fixedFormTurnNoResetList[j]);
        }

        // Yell and fortress values are captured only in multiplayer. The yell point is taken from
        // the gauge's animation end point.
        if (IsMpMode)
        {
            if (YellGauge)
            {
                resumeYellPoint = YellGauge.GetGaugeAnimEndPoint();
                resumeYellAtkUpRate = yellAtkUpRate;
            }
            if (this.IsFortress)
            {
                resumeIsFortressBossDead = isFortressBossDead;
                resumeIsMemberAttackDone = (bool)isMemberAttackDone;
            }
            resumeMpPlayersHpPer = MpPlayersHpPer;
        }
        resume_generic_flags = generic_flags;
        // Mathfx.SaveSd runs while isSaving is still true, after all other state has been copied.
        Mathfx.SaveSd();
        isSaving = false;

        if (IsMpMode && !MpManager.IsNullInstance)
        {
            MpManager.Instance.RestartTimeCounts(false);
        }

        // The auto-play module, when present, is notified of each save.
        if (!AutoPlayModule.isNull)
        {
            AutoPlayModule.Instance.OnSave();
        }
    }

    /// <summary>
    /// GM_SND_INT_KEY names the same dictionary as GM_INT_KEY, so SEND_ToStringFromResumeDisk reads
    /// the sender values that ResumeSaveDisk wrote.
    /// </summary>
    static readonly string GM_INT_KEY = "intDic_gm";
    static readonly string GM_LONG_KEY = "longDic_gm";
    static readonly string GM_SND_INT_KEY = "intDic_gm";
    /// <summary>
    /// Reused buffers, cleared at the start of each ResumeSaveDisk; the capacities only pre-size
    /// them.
    /// </summary>
    private Dictionary<string, int> intDic_sd = new Dictionary<string, int>(2048, UnityUtility.StringComparer);
    private Dictionary<string, long> longDic_sd = new Dictionary<string, long>(32, UnityUtility.StringComparer);
    /// <summary>
    /// Writes the resume mirrors, not the live fields, into one int and one long dictionary, and
    /// stores both at the end, so ResumeSave must run first. Some values, such as yell id lists and
    /// the HP percent, go to separate resume keys. An exception is logged and swallowed; the two
    /// dictionaries are then not stored, though separate keys saved earlier in the call remain.
    /// </summary>
    public void ResumeSaveDisk()
    {
        if (IsMpMode && !MpManager.IsNullInstance)
        {
            MpManager.Instance.PauseTimeCounts(false, true);
        }

        isSavingDisk = true;
        try
        {
            SaveManager sm = SaveManager.Instance;

            intDic_sd.Clear();
            longDic_sd.Clear();
            UnityUtility.AddValue(intDic_sd, "currentTurn", (int)resumeCurrentTurn);
            UnityUtility.AddValue(intDic_sd, "isPlayerFirstTurn", resumeIsPlayerFirstTurn ? 1 : 0);
            UnityUtility.AddValue(intDic_sd, "isEnemyFirstTurn", resumeIsEnemyFirstTurn ? 1 : 0);
            UnityUtility.AddValue(intDic_sd, "isFirstTurn", resumeIsFirstTurn ? 1 : 0);
            UnityUtility.AddValue(intDic_sd, "chainSkillStackCount", resumeChainSkillStackCount);
            UnityUtility.AddValue(intDic_sd, "isSkipTurn", resumeIsSkilTurn ? 1 : 0);
            UnityUtility.AddValue(intDic_sd, "isAreaStartTurn", resumeIsAreaStartTurn ? 1 : 0);
            UnityUtility.AddValue(intDic_sd, "areaStateIndex", resumeAreaStateIndex);
            UnityUtility.AddValue(intDic_sd, "isContinue", resumeIsContinue ? 1 : 0);
            UnityUtility.AddValue(intDic_sd, "beforeLargeUnit", resumeBeforeLargeUnit);
            UnityUtility.AddValue(intDic_sd, "areaIndex", resumeAreaIndex);
            UnityUtility.AddValue(intDic_sd, "totalCoin", resumeTotalCoin);
            UnityUtility.AddValue(intDic_sd, "totalTicket", resumeTotalTicket);
            UnityUtility.AddValue(intDic_sd, "totalExp", resumeTotalExp);
            UnityUtility.AddValue(intDic_sd, "totalSlate", resumeTotalSlate);
            UnityUtility.AddValue(intDic_sd, "showSlateCnt", resumeShowSlateCnt);
            UnityUtility.AddValue(intDic_sd, "slateIndex", resumeSlateIndex.IsEmpty ? 0 : 1);
            UnityUtility.AddValue(intDic_sd, "slateIndexCol", resumeSlateIndex.col);
            UnityUtility.AddValue(intDic_sd, "slateIndexRow", resumeSlateIndex.row);
            UnityUtility.AddValue(intDic_sd, "zanTurn", resumeZanTurn);
            UnityUtility.AddValue(intDic_sd, "ReviveCount", resumeReviveCount);
            UnityUtility.AddValue(intDic_sd, "continueType", (int)continueType);
            UnityUtility.AddValue(longDic_sd, "gvmDamage", resumeGvmDamage);
            // The 3 passed here is the same value ResumeLoadDisk uses as the fallback when reading
            // assault.
            UnityUtility.AddValue(intDic_sd, "assault", (int)resumeAssault, 3);
            // Only ids marked true are saved, under consecutive keys memoryLS_0, memoryLS_1 and so
            // on, with their number written as memoryLS_Cnt. The counter advances only when
            // AddValue reports a write.
            int add_mscnt = 0;
            foreach (int ls in memoryLS.Keys)
            {
                if (memoryLS[ls] && UnityUtility.AddValue(intDic_sd, string.Format("memoryLS_{0}", add_mscnt), ls))
                {
                    add_mscnt++;
                }
            }
            UnityUtility.AddValue(intDic_sd, "memoryLS_Cnt", add_mscnt);
            // Field item keys join the column and row numbers to the key prefix. Field object keys
            // are written only for cells with a non-zero object id, so absent cells load back with
            // GetValue's default.
            for (int i = 0; i < GamePlayManager.F_COL; i++)
            {
                for (int j = 0; j < GamePlayManager.F_ROW; j++)
                {
                    UnityUtility.AddValue(intDic_sd, string.Format("fieldItems{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldItem[i, j]);
                    UnityUtility.AddValue(intDic_sd, string.Format("invisibleFieldItems{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeInvisibleFieldItem[i, j]);
                    if (resumeFieldObject[i, j] != 0)
                    {
                        UnityUtility.AddValue(intDic_sd, string.Format("fieldObjects{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldObject[i, j]);
                        UnityUtility.AddValue(intDic_sd, string.Format("fieldObjectsParams{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldObjectParams[i, j]);
                        UnityUtility.AddValue(intDic_sd, string.Format("fieldObjectsParams2{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldObjectParams2[i, j]);
                        UnityUtility.AddValue(intDic_sd, string.Format("fieldObjectsParams3{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldObjectParams3[i, j]);
                        UnityUtility.AddValue(intDic_sd, string.Format("fieldObjectsLavaDamageTimes{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldObjectLavaDamageTimes[i, j]);
                        UnityUtility.AddValue(intDic_sd, string.Format("fieldObjectsLavaDamageUid{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldObjectLavaDamageUid[i, j]);
                        UnityUtility.AddValue(intDic_sd, "fieldObjectsAttr" + i.ToString() + j.ToString(), resumeFieldObjectAttr[i, j]);
                    }
                    for (int a = 0; a < 2; a++)
                    {
                        UnityUtility.AddValue(intDic_sd, string.Format("awkFieldItems{0}_{1}{2}", a, i, j), resumeAwakenFieldItem[a][i, j]);
                    }
                    UnityUtility.AddValue(intDic_sd, string.Format("fieldItemUnitUids{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldItemUnitUid[i, j]);
                    UnityUtility.AddValue(intDic_sd, string.Format("fieldItemVals{0}{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeFieldItemVal[i, j]);
                    // A cell without a saved skill gets an empty model and nothing is written for
                    // it this time; cells that have a model write their own keys.
                    if (resumeFieldSkill[i, j] == null)
                    {
                        resumeFieldSkill[i, j] = new FieldSkillResumeModel();
                    }
                    else
                    {
                        resumeFieldSkill[i, j].SaveDisk(intDic_sd, longDic_sd, i, j);
                    }
                }
            }
            // Turn counts go under turnCount keys in list order, and GetTurnsFromResumeDisk reads
            // them back until the first missing key.
            if (resumeTurnCount != null)
            {
                int written = 0;
                for (int i = 0; i < resumeTurnCount.Count; i++)
                {
                    int turns = resumeTurnCount[i];
                    UnityUtility.AddValue(intDic_sd, string.Format("turnCount{0}", UnityUtility.NumString(written)), turns);
                    written++;
                }
            }
            if (resumeTurnDisplayCount != null)
            {
                for (int i = 0; i < resumeTurnDisplayCount.Count; i++)
                {
                    UnityUtility.AddValue(intDic_sd, string.Format("turnDispCount_{0}", i), resumeTurnDisplayCount[i]);
                }
            }
            // Uses Add rather than AddValue; the dictionary was cleared above, so this key cannot
            // already be present.
            intDic_sd.Add("largeEnemyTurnCount", resumeLargeEnemyTurnCount);
            // At most 8 pawns and 8 pawn ids are written, and ResumeLoadDisk likewise stops at 8
            // or at the first missing key.
            if (resumeTotalPawn != null)
            {
                int written = 0;
                for (int j = 0; j < resumeTotalPawn.Count; j++)
                {
                    int pawn = resumeTotalPawn[j];
                    if (written < 8)
                    {
                        intDic_sd.Add(string.Format("totalPawn{0}", UnityUtility.NumString(written)), pawn);
                        written++;
                    }
                }
            }
            if (resumeTotalPawnId != null)
            {
                int written = 0;
                for (int j = 0; j < resumeTotalPawnId.Count; j++)
                {
                    int pawnId = resumeTotalPawnId[j];
                    if (written < 8)
                    {
                        intDic_sd.Add(string.Format("totalPawnId{0}", UnityUtility.NumString(written)), pawnId);
                        written++;
                    }
                }
            }
            UnityUtility.AddValue(intDic_sd, "GmkBits", resumeGmkBits);
            UnityUtility.AddValue(intDic_sd, "GmkState", resumeGmkState);
            UnityUtility.AddValue(intDic_sd, "GmkTurnCount", resumeGmkTurnCount);
            UnityUtility.AddValue(intDic_sd, "isOptBtlSpeed", resumeIsOptBtlSpeed ? 1 : 0);
            for (int i = 0; i < 5; i++)
            {
                UnityUtility.AddValue(intDic_sd, string.Format("HadesCounts_{0}", UnityUtility.NumString(i)), resumeHadesCounts[i]);
            }
            UnityUtility.AddValue(intDic_sd, "isHadesFirstAttacking", resumeIsHadesFirstAttacking ? 1 : 0);
            for (int i = 0; i < 2; i++)
            {
                UnityUtility.AddValue(intDic_sd, string.Format("awkPoint{0}", UnityUtility.NumString(i)), resumeAwkPoint[i]);
                UnityUtility.AddValue(intDic_sd, string.Format("awkWknTurnSkipCount{0}", UnityUtility.NumString(i)), resumeAwkWknTurnSkipCount[i]);
                UnityUtility.AddValue(intDic_sd, string.Format("awkIsWknTurnSkip{0}", UnityUtility.NumString(i)), resumeIsAwkWknTurnSkip[i] ? 1 : 0);
                // Lot keys exist only when the snapshot held lot data. ResumeLoadDisk checks the
                // first lot id key to decide whether to restore them.
                if (resumeAwkFieldItemLotIds != null)
                {
                    UnityUtility.AddValue(intDic_sd, string.Format("awkFieldItemLotIndices{0}", UnityUtility.NumString(i)), resumeAwkFieldItemLotIndices[i]);
                    for (int j = 0; j < AwakenItemGenerate.AwakenFieldItemTypeNum; j++)
                    {
                        UnityUtility.AddValue(intDic_sd, string.Format("awkFieldItemLotIndices{0}_{1}", UnityUtility.NumString(i), UnityUtility.NumString(j)), resumeAwkFieldItemLotIds[i][j]);
                    }
                }
                resumeAwakenSender[i].SaveDisk(intDic_sd, i);
            }
            UnityUtility.AddValue(intDic_sd, "isNotDecBuffAtTurnStart", resumeIsNotDecBuffAtTurnStart ? 1 : 0);
            // Each entry writes its uid, form and action under fftnr_ keys, with -1 passed for the
            // two indices, and fftnrLen records how many entries to read back.
            if (resumeFixedFormTurnNoResetList != null)
            {
                for (int j = 0; j < resumeFixedFormTurnNoResetList.Count; j++)
                {
                    UnityUtility.AddValue(intDic_sd, string.Format("fftnr_{0}_uid", UnityUtility.NumString(j)), resumeFixedFormTurnNoResetList[j].uid);
                    UnityUtility.AddValue(intDic_sd, string.Format("fftnr_{0}_frm", UnityUtility.NumString(j)), resumeFixedFormTurnNoResetList[j].form_idx, -1);
                    UnityUtility.AddValue(intDic_sd, string.Format("fftnr_{0}_act", UnityUtility.NumString(j)), resumeFixedFormTurnNoResetList[j].act_idx, -1);
                }
                UnityUtility.AddValue(intDic_sd, "fftnrLen", resumeFixedFormTurnNoResetList == null ? 0 : resumeFixedFormTurnNoResetList.Count);
            }
            if (IsMpMode)
            {
                UnityUtility.AddValue(intDic_sd, "yellPoint", resumeYellPoint);
                UnityUtility.AddValue(intDic_sd, "yellAtkUpRate", resumeYellAtkUpRate);
                // The last yell time is kept only while that yell is unconfirmed, so a restored
                // session still holds the pending yell time.
                if (!IsYellSent)
                {
                    UnityUtility.AddValue(longDic_sd, "lastYellTime", m_last_yell_time.Ticks, 0L);
                }

                if (yellSentIds != null && yellSentIds.Count > 0)
                {
                    sm.SaveListResume<int>(yellSentIds, "yellSentIds");
                }

                if (yellRecvIds != null && yellRecvIds.Count > 0)
                {
                    sm.SaveListResume<int>(yellRecvIds, "yellRecvIds");
                }

                if (battlerMids != null && battlerMids.Count > 0)
                {
                    sm.SaveListResume<int>(battlerMids, "battlerMids");
                }
                UnityUtility.AddValue(intDic_sd, "weather", weather);
                UnityUtility.AddValue(intDic_sd, "dungeonSucceed", dungeonSucceed, -1);
                UnityUtility.AddValue(intDic_sd, "dungeonFailed", dungeonFailed, -1);
                if (IsFortress)
                {
                    UnityUtility.AddValue(intDic_sd, "isFortressBossDead", resumeIsFortressBossDead ? 1 : 0, 0);
                    UnityUtility.AddValue(intDic_sd, "isMemberAttackDone", resumeIsMemberAttackDone ? 1 : 0, 0);
                }

                sm.SaveResume(resumeMpPlayersHpPer, "mpPlayersHpPer");
            }
            
            UnityUtility.AddValue(intDic_sd, "generic_flags", resume_generic_flags, 0);

            // The player and enemy models and Mathfx write their own resume data before the two
            // dictionaries are stored.
            player.ResumeSaveDisk();
            enemy.ResumeSaveDisk();
            Mathfx.SaveDiskSd();

            sm.SaveDictionaryResume<string, int>(intDic_sd, GM_INT_KEY);
            sm.SaveDictionaryResume<string, long>(longDic_sd, GM_LONG_KEY);
        }
        catch (Exception e)
        {
            try
            {
                string errlog = "ResumeSaveDisk Exception:" + e.ToString() + "\nStackTrace: " + e.StackTrace;
                SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.DiskSaveErr);
            }
            catch (Exception)
            {
            }
        }

        isSavingDisk = false;

        if (IsMpMode && !MpManager.IsNullInstance)
        {
            MpManager.Instance.RestartTimeCounts(false);
        }
    }

    /// <summary>
    /// Restores a session from the dictionaries ResumeSaveDisk wrote. Without the int dictionary it
    /// returns at once and isResumeLoadDisk stays false, so the caller builds a fresh session. On
    /// an exception the error is logged, isResumeLoadDisk is cleared and Debug.Break pauses the
    /// editor; fields already loaded stay loaded. After a success or a caught exception, the
    /// closing ResumeSave mirrors the live state into the resume fields.
    /// </summary>
    private void ResumeLoadDisk()
    {
        try
        {
            SaveManager sm = SaveManager.Instance;

            var intDic = sm.LoadDictionaryResume<string, int>(GM_INT_KEY);
            var longDic = sm.LoadDictionaryResume<string, long>(GM_LONG_KEY);
            if (intDic == null)
            {
                return;
            }
            if (longDic == null)
            {
                longDic = new Dictionary<string, long>(UnityUtility.StringComparer);
            }
            {
                // A missing long dictionary is replaced by an empty one, so only the long values
                // such as gvmDamage fall back to defaults.
                this.GvmDamage = UnityUtility.GetValue<string, long>(longDic, "gvmDamage");
            }
            // Set before the remaining reads; an exception further down clears it again.
            isResumeLoadDisk = true;

            currentTurn = (GameUtility.UnitStand)UnityUtility.GetValue<string, int>(intDic, "currentTurn");
            isPlayerFirstTurn = UnityUtility.GetValue<string, int>(intDic, "isPlayerFirstTurn") > 0;
            isEnemyFirstTurn = UnityUtility.GetValue<string, int>(intDic, "isEnemyFirstTurn") > 0;
            isFirstTurn = UnityUtility.GetValue<string, int>(intDic, "isFirstTurn") > 0;
            chainSkillStackCount = UnityUtility.GetValue<string, int>(intDic, "chainSkillStackCount");
            isSkipTurn = UnityUtility.GetValue<string, int>(intDic, "isSkipTurn") > 0;
            isAreaStartTurn = UnityUtility.GetValue<string, int>(intDic, "isAreaStartTurn") > 0;
            areaStateIndex = UnityUtility.GetValue<string, int>(intDic, "areaStateIndex");
            isContinue = UnityUtility.GetValue<string, int>(intDic, "isContinue") > 0;
            beforeLargeUnit = UnityUtility.GetValue<string, int>(intDic, "beforeLargeUnit");
            zanTurn = UnityUtility.GetValue<string, int>(intDic, "zanTurn");
            areaIndex = UnityUtility.GetValue<string, int>(intDic, "areaIndex");
            reviveCount = UnityUtility.GetValue<string, int>(intDic, "ReviveCount");
            assault = (GameUtility.UnitStand)UnityUtility.GetValue<string, int>(intDic, "assault", 3);
            // The shown totals are set equal to the saved totals, since the UI count-up is not
            // saved.
            totalCoin = showTotalCoin = UnityUtility.GetValue<string, int>(intDic, "totalCoin");
            totalTicket = showTotalTicket = UnityUtility.GetValue<string, int>(intDic, "totalTicket");
            totalExp = UnityUtility.GetValue<string, int>(intDic, "totalExp");
            totalSlate = showTotalSlate = UnityUtility.GetValue<string, int>(intDic, "totalSlate");
            showSlateCnt = UnityUtility.GetValue<string, int>(intDic, "showSlateCnt");
            if (UnityUtility.GetValue<string, int>(intDic, "slateIndex") > 0)
            {
                resumeSlateIndex = new GameUtility.Number2(UnityUtility.GetValue<string, int>(intDic, "slateIndexCol"), UnityUtility.GetValue<string, int>(intDic, "slateIndexRow"));
            }
            else
            {
                resumeSlateIndex = GameUtility.Number2.Empty;
            }
            continueType = (CONTINUE_TYPE)UnityUtility.GetValue<string, int>(intDic, "continueType");
            // Saved ids are merged into memoryLS as true, keeping the entries BreakModel already
            // seeded.
            int lsCount = UnityUtility.GetValue<string, int>(intDic, "memoryLS_Cnt");
            for (int i = 0; i < lsCount; i++)
            {
                int ls = UnityUtility.GetValue<string, int>(intDic, "memoryLS_" + UnityUtility.NumString(i));
                memoryLS[ls] = true;
            }
            resumeFieldSkill = new FieldSkillResumeModel[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            if (resumeFieldSkill != null)
            {
                for (int j = 0; j < GamePlayManager.F_COL; j++)
                {
                    for (int k = 0; k < GamePlayManager.F_ROW; k++)
                    {
                        resumeFieldSkill[j, k] = FieldSkillResumeModel.LoadDisk(intDic, longDic, j, k, true);
                        if (resumeFieldSkill[j, k] == null)
                        {
                            resumeFieldSkill[j, k] = new FieldSkillResumeModel();
                        }
                    }
                }
            }
            // Each grid first tries a separately saved 2D array. If none is stored, or its first
            // cell is negative, the per-cell dictionary keys are used instead. After a stored
            // array is read, it is overwritten with a one-row array of -1, so the next load takes
            // the dictionary path.
            resumeFieldItem = sm.Load2DArrayResume<int>("fieldItems");
            if (resumeFieldItem == null || resumeFieldItem[0, 0] < 0)
            {
                resumeFieldItem = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int l = 0; l < GamePlayManager.F_COL; l++)
                {
                    for (int m = 0; m < GamePlayManager.F_ROW; m++)
                    {
                        string key = "fieldItems" + UnityUtility.NumString(l) + UnityUtility.NumString(m);
                        resumeFieldItem[l, m] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldItems");
            }
            resumeInvisibleFieldItem = sm.Load2DArrayResume<int>("invisibleFieldItem");
            if (resumeInvisibleFieldItem == null || resumeInvisibleFieldItem[0, 0] < 0)
            {
                resumeInvisibleFieldItem = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int n = 0; n < GamePlayManager.F_COL; n++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "invisibleFieldItems" + UnityUtility.NumString(n) + UnityUtility.NumString(row);
                        resumeInvisibleFieldItem[n, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "invisibleFieldItem");
            }
            // Awaken items, their unit uids and their values are always read from the per-cell
            // dictionary keys.
            resumeAwakenFieldItem = new int[2][,];
            for (int standIndex = 0; standIndex < 2; standIndex++)
            {
                int[,] awakenFieldItem = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "awkFieldItems" + UnityUtility.NumString(standIndex) + "_" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        awakenFieldItem[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
                resumeAwakenFieldItem[standIndex] = awakenFieldItem;
            }
            resumeFieldItemUnitUid = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            for (int col = 0; col < GamePlayManager.F_COL; col++)
            {
                for (int row = 0; row < GamePlayManager.F_ROW; row++)
                {
                    string key = "fieldItemUnitUids" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                    resumeFieldItemUnitUid[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                }
            }
            resumeFieldItemVal = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            for (int col = 0; col < GamePlayManager.F_COL; col++)
            {
                for (int row = 0; row < GamePlayManager.F_ROW; row++)
                {
                    string key = "fieldItemVals" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                    resumeFieldItemVal[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                }
            }
            resumeFieldObject = sm.Load2DArrayResume<int>("fieldObjects");
            if (resumeFieldObject == null || resumeFieldObject[0, 0] < 0)
            {
                resumeFieldObject = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjects" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        resumeFieldObject[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjects");
            }
            // The parameter, lava and attribute grids below fall back to the dictionary only when
            // no array is stored at all.
            resumeFieldObjectParams = sm.Load2DArrayResume<int>("fieldObjectsParams");
            if (resumeFieldObjectParams == null)
            {
                resumeFieldObjectParams = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjectsParams" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        resumeFieldObjectParams[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjectsParams");
            }
            resumeFieldObjectParams2 = sm.Load2DArrayResume<int>("fieldObjectsParams2");
            if (resumeFieldObjectParams2 == null)
            {
                resumeFieldObjectParams2 = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjectsParams2" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        resumeFieldObjectParams2[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjectsParams2");
            }
            resumeFieldObjectParams3 = sm.Load2DArrayResume<int>("fieldObjectsParams3");
            if (resumeFieldObjectParams3 == null)
            {
                resumeFieldObjectParams3 = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjectsParams3" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        resumeFieldObjectParams3[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjectsParams3");
            }
            resumeFieldObjectLavaDamageTimes = sm.Load2DArrayResume<int>("fieldObjectsLavaDamageTimes");
            if (resumeFieldObjectLavaDamageTimes == null)
            {
                resumeFieldObjectLavaDamageTimes = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjectsLavaDamageTimes" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        resumeFieldObjectLavaDamageTimes[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjectsLavaDamageTimes");
            }
            resumeFieldObjectLavaDamageUid = sm.Load2DArrayResume<int>("fieldObjectsLavaDamageUid");
            if (resumeFieldObjectLavaDamageUid == null)
            {
                resumeFieldObjectLavaDamageUid = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int col = 0; col < GamePlayManager.F_COL; col++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjectsLavaDamageUid" + UnityUtility.NumString(col) + UnityUtility.NumString(row);
                        resumeFieldObjectLavaDamageUid[col, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjectsLavaDamageUid");
            }

            resumeFieldObjectAttr = sm.Load2DArrayResume<int>("fieldObjectsAttr");
            if (resumeFieldObjectAttr == null)
            {
                resumeFieldObjectAttr = new int[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                for (int n = 0; n < GamePlayManager.F_COL; n++)
                {
                    for (int row = 0; row < GamePlayManager.F_ROW; row++)
                    {
                        string key = "fieldObjectsAttr" + n.ToString() + row.ToString();
                        resumeFieldObjectAttr[n, row] = UnityUtility.GetValue<string, int>(intDic, key);
                    }
                }
            }
            else
            {
                int[,] save_value = new int[,] { { -1, -1 } };
                sm.SaveResume(save_value, "fieldObjectsAttr");
            }

            // Both lists are rebuilt with AreaNum entries, using the area count the model setter
            // set before calling this. A missing display count reads as -1, meaning no limit.
            turnCount = new List<int>(AreaNum);
            turnDispCount = new List<int>(AreaNum);
            for (int areaNo = 0; areaNo < AreaNum; areaNo++)
            {
                string key = "turnCount" + UnityUtility.NumString(areaNo);
                turnCount.Add(UnityUtility.GetValue<string, int>(intDic, key));
                key = "turnDispCount_" + UnityUtility.NumString(areaNo);
                turnDispCount.Add(UnityUtility.GetValue<string, int>(intDic, key, -1));
            }
            // Falls back to the current area's turn count, which reads turnCount at the AreaIndex
            // loaded above.
            largeEnemyTurnCount = UnityUtility.GetValue<string, int>(intDic, "largeEnemyTurnCount", TurnCount);
            // Pawns follow the same path as the grids. If the stored list is missing or starts
            // with a negative marker, keys totalPawn0 onward are read until a key is missing or 8
            // entries are read. A stored list is used once and then replaced by a [-1] marker.
            List<int> savedPawns = sm.LoadListResume<int>("totalPawn");
            if (savedPawns == null || (savedPawns.Count > 0 && savedPawns[0] < 0))
            {
                int pawnIndex = 0;
                if (totalPawn != null)
                {
                    totalPawn.Clear();
                }
                else
                {
                    totalPawn = new List<int>(8);
                }
                if (showTotalPawn != null)
                {
                    showTotalPawn.Clear();
                }
                else
                {
                    showTotalPawn = new List<int>(8);
                }
                while (true)
                {
                    string key = "totalPawn" + UnityUtility.NumString(pawnIndex);
                    int pawn = UnityUtility.GetValue<string, int>(intDic, key, -1);
                    if (pawn >= 0 && pawnIndex < 8)
                    {
                        totalPawn.Add(pawn);
                        showTotalPawn.Add(pawn);
                    }
                    else
                    {
                        break;
                    }
                    pawnIndex++;
                }
            }
            else
            {
                this.totalPawn = sm.LoadListResume<int>("totalPawn");
                this.showTotalPawn = sm.LoadListResume<int>("totalPawn");
                List<int> usedMarker = new List<int>(1);
                usedMarker.Add(-1);
                sm.SaveListResume<int>(usedMarker, "totalPawn");
            }
            List<int> savedPawnIds = sm.LoadListResume<int>("totalPawnId");
            if (savedPawnIds == null || (savedPawnIds.Count > 0 && savedPawnIds[0] < 0))
            {
                int pawnIndex = 0;
                if (totalPawnId != null)
                {
                    totalPawnId.Clear();
                }
                else
                {
                    totalPawnId = new List<int>(8);
                }
                while (true)
                {
                    string key = "totalPawnId" + UnityUtility.NumString(pawnIndex);
                    int pawnId = UnityUtility.GetValue<string, int>(intDic, key, -1);
                    if (pawnId >= 0 && pawnIndex < 8)
                    {
                        totalPawnId.Add(pawnId);
                    }
                    else
                    {
                        break;
                    }
                    pawnIndex++;
                }
            }
            else
            {
                this.totalPawnId = sm.LoadListResume<int>("totalPawnId");
                List<int> usedMarker = new List<int>(1);
                usedMarker.Add(-1);
                sm.SaveListResume<int>(usedMarker, "totalPawnId");
            }
            resumeGmkBits = UnityUtility.GetValue<string, int>(intDic, "GmkBits");
            resumeGmkState = UnityUtility.GetValue<string, int>(intDic, "GmkState");
            resumeGmkTurnCount = UnityUtility.GetValue<string, int>(intDic, "GmkTurnCount");
            resumeIsOptBtlSpeed = UnityUtility.GetValue<string, int>(intDic, "isOptBtlSpeed") > 0;
            hadesCounts = new int[5];
            for (int hadesIndex = 0; hadesIndex < 5; hadesIndex++)
            {
                string key = "HadesCounts_" + hadesIndex;
                hadesCounts[hadesIndex] = UnityUtility.GetValue<string, int>(intDic, key);
            }
            isHadesFirstAttacking = UnityUtility.GetValue<string, int>(intDic, "isHadesFirstAttacking") > 0;
            // Each stand's sender is loaded into a resume copy and deep-copied into awakenSender,
            // so the two share no lists.
            resumeAwakenSender = new AwakeningSender[2];
            resumeAwakenSender[0] = new AwakeningSender();
            resumeAwakenSender[1] = new AwakeningSender();
            for (int standIndex = 0; standIndex < 2; standIndex++)
            {
                AwkPoint[standIndex] = UnityUtility.GetValue<string, int>(intDic, "awkPoint" + standIndex);
                AwkWknTurnSkipCount[standIndex] = UnityUtility.GetValue<string, int>(intDic, "awkWknTurnSkipCount" + standIndex);
                IsAwkWknTurnSkip[standIndex] = (UnityUtility.GetValue<string, int>(intDic, "awkIsWknTurnSkip" + standIndex) > 0);
                awakenSender[standIndex] = new AwakeningSender();
                resumeAwakenSender[standIndex].LoadDisk(intDic, standIndex);
                resumeAwakenSender[standIndex].CopyTo(ref awakenSender[standIndex]);
            }
            // A non-zero first lot id means lot data was saved. The loaded arrays are then handed
            // to AwakenItemGenerate directly, so they are shared with the resume fields.
            if (UnityUtility.GetValue<string, int>(intDic, "awkFieldItemLotIndices0_0") != 0)
            {
                resumeAwkFieldItemLotIds = new int[2][];
                resumeAwkFieldItemLotIndices = new int[2];
                for (int standIndex = 0; standIndex < 2; standIndex++)
                {
                    resumeAwkFieldItemLotIds[standIndex] = new int[AwakenItemGenerate.AwakenFieldItemTypeNum];
                    for (int lotIndex = 0; lotIndex < AwakenItemGenerate.AwakenFieldItemTypeNum; lotIndex++)
                    {
                        resumeAwkFieldItemLotIds[standIndex][lotIndex] = UnityUtility.GetValue<string, int>(intDic, "awkFieldItemLotIndices" + UnityUtility.NumString(standIndex) + "_" + UnityUtility.NumString(lotIndex));
                    }
                    resumeAwkFieldItemLotIndices[standIndex] = UnityUtility.GetValue<string, int>(intDic, "awkFieldItemLotIndices" + standIndex);
                }
                AwakenItemGenerate.AwakenFieldItemLotIds = resumeAwkFieldItemLotIds;
                AwakenItemGenerate.AwakenFieldItemLotIndices = resumeAwkFieldItemLotIndices;
            }
            IsNotDecBuffAtTurnStart = (UnityUtility.GetValue<string, int>(intDic, "isNotDecBuffAtTurnStart") > 0);

            {
                // Rebuilds the uid list from fftnrLen entries, with -1 as the fallback for a
                // missing index.
                int fftnr_cnt = UnityUtility.GetValue<string, int>(intDic, "fftnrLen");
                if (fixedFormTurnNoResetList != null) fixedFormTurnNoResetList.Clear();
                else fixedFormTurnNoResetList = new List<GamePlayManager.StVTransNoTurnReset>();
                for (int i = 0; i < fftnr_cnt; ++i)
                {
                    StVTransNoTurnReset tmpVal = new StVTransNoTurnReset() {
                        uid = UnityUtility.GetValue<string, int>(intDic, string.Format("fftnr_{0}_uid", i)),
                        form_idx = UnityUtility.GetValue<string, int>(intDic, string.Format("fftnr_{0}_frm", i), -1),
                        act_idx = UnityUtility.GetValue<string, int>(intDic, string.Format("fftnr_{0}_act", i), -1)
                    };
                    fixedFormTurnNoResetList.Add(tmpVal);
                }
            }

            // Multiplayer values are read only when the current session is multiplayer. A zero
            // tick count leaves the last yell time unchanged.
            if (IsMpMode)
            {
                resumeYellPoint = UnityUtility.GetValue<string, int>(intDic, "yellPoint");
                yellAtkUpRate = UnityUtility.GetValue<string, int>(intDic, "yellAtkUpRate", DEFAULT_YELL_ATK_RATE);
                long lastYellTimeTick = UnityUtility.GetValue<string, long>(longDic, "lastYellTime", 0L);
                if (lastYellTimeTick != 0L)
                {
                    m_last_yell_time = new DateTime(lastYellTimeTick);
                }

                yellSentIds = sm.LoadListResume<int>("yellSentIds");
                yellRecvIds = sm.LoadListResume<int>("yellRecvIds");
                battlerMids = sm.LoadListResume<int>("battlerMids");

                weather = UnityUtility.GetValue<string, int>(intDic, "weather");
                dungeonSucceed = UnityUtility.GetValue<string, int>(intDic, "dungeonSucceed", -1);
                dungeonFailed = UnityUtility.GetValue<string, int>(intDic, "dungeonFailed", -1);

                if (this.IsFortress)
                {
                    isFortressBossDead = (UnityUtility.GetValue<string, int>(intDic, "isFortressBossDead") > 0);
                    resumeIsFortressBossDead = this.isFortressBossDead;
                    isMemberAttackDone = (UnityUtility.GetValue<string, int>(intDic, "isMemberAttackDone") > 0);
                    resumeIsMemberAttackDone = (bool)isMemberAttackDone;
                }
            }
            
            generic_flags = UnityUtility.GetValue<string, int>(intDic, "generic_flags");
            // Mathfx, then the player and enemy models, restore their own resume data.
            Mathfx.LoadSd();

            this.player = PlayerModel.ResumeLoadDisk(GameUtility.UnitStand.Player);
            this.enemy = PlayerModel.ResumeLoadDisk(GameUtility.UnitStand.Enemy);
        }
        catch (Exception ex)
        {
            SaveManager.Instance.SaveErrorLog(TAG, "ResumeLoadDisk Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace, WWW_ERROR_CODE.DiskLoadErr);
            isResumeLoadDisk = false;
            UnityEngine.Debug.Break();

        }
        // Runs after success and after a caught exception. It copies the restored live values into
        // the resume mirrors, so an immediate ResumeSaveDisk writes the loaded session back
        // unchanged. The null controllers keep the grids read above.
        ResumeSave(null, null, null, isSkipTurn);
    }

    /// <summary>
    /// Reads turnDispCount_0, _1 and so on until a key is missing. -2 marks a missing key because
    /// -1 is a stored value meaning no limit. Failures are logged, and an empty result prints as
    /// [].
    /// </summary>
    public string GetDisplayTurnsFromResumeDisk()
    {
        List<int> list = new List<int>();

        try
        {
            SaveManager sm = SaveManager.Instance;

            var intDic = sm.LoadDictionaryResume<string, int>(GM_INT_KEY);
            if (intDic != null)
            {
                int count = 0;
                while (true)
                {
                    string key = string.Format("turnDispCount_{0}", count++);
                    int value = UnityUtility.GetValue(intDic, key, -2);
                    if (value > -2){ list.Add(value); }
                    else{ break;}
                }
            }
        }
        catch (Exception ex)
        {
            SaveManager.Instance.SaveErrorLog(TAG, "GetDisplayTurnsFromResumeDisk Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace, WWW_ERROR_CODE.DiskLoadErr);
        }

        if (list.Count == 0)
        {
            return "[]";
        }
        return UnityUtility.MkString(list, "[", ",", "]");
    }

    /// <summary>
    /// Reads the turnCount keys in order and stops at the first missing one, using -1 as the
    /// missing marker. Prints [] when none were found or loading failed.
    /// </summary>
    public string GetTurnsFromResumeDisk()
    {
        List<int> list = new List<int>();

        try
        {
            SaveManager sm = SaveManager.Instance;

            var intDic = sm.LoadDictionaryResume<string, int>(GM_INT_KEY);
            if (intDic != null)
            {
                int count = 0;
                while (true)
                {
                    string key = "turnCount" + UnityUtility.NumString(count);
                    int value = UnityUtility.GetValue(intDic, key, -1);
                    if (value != -1){ list.Add(value); }
                    else{ break;}
                    count++;
                }
            }
        }
        catch (Exception ex)
        {
            SaveManager.Instance.SaveErrorLog(TAG, "GetTurnsFromResumeDisk Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace, WWW_ERROR_CODE.DiskLoadErr);
        }

        if (list.Count == 0)
        {
            return "[]";
        }

        return UnityUtility.MkString(list, "[", ",", "]");
    }

    /// <summary>
    /// Has no try block, so load errors reach the caller; a missing dictionary reads as false.
    /// </summary>
    public bool GetIsOptBtlSpeedFromResumeDisk()
    {
        SaveManager sm = SaveManager.Instance;

        var intDic = sm.LoadDictionaryResume<string, int>(GM_INT_KEY);
        if (intDic == null)
        {
            return false;
        }

        return UnityUtility.GetValue<string, int>(intDic, "isOptBtlSpeed") > 0;
    }

    /// <summary>
    /// Sets dungeon mode and the multiplayer flags before InitBreak, because InitBreak and
    /// BreakSave read isMpMode to pick the battler bonus and which keys to save. Returns false when
    /// BreakSave fails.
    /// </summary>
    public bool BreakDungeon(int dungeonId, int floorId, bool isMpDungeon = false, bool isMpFortress = false, int _battlerBonusCount = 1)
    {
        gameMode = GameMode.Dungeon;
        this.dungeonId = dungeonId;
        this.floorId = floorId;
        this.isMpMode = isMpDungeon;
        this.isFortress = isMpFortress;

        ResetAwakenSender();
        return InitBreak(0, _battlerBonusCount);
    }

    public ObscuredInt FortressBossMid
    {
        get { return this.fortressBossMid; }
    }

    public ObscuredLong FortressBossOrgHp
    {
        get { return this.fortressBossOrgHp; }
    }

    public long FortressBossHpBeforeMemberAttack
    {
        get { return this.fortressBossHpBeforeMemberAttack; }
        // Saved on every assignment, so a fortress restore reads the latest value from disk.
        set
        {
            this.fortressBossHpBeforeMemberAttack = value;
            SaveManager.Instance.SaveResume(this.fortressBossHpBeforeMemberAttack, "fortressBossHpBeforeMemberAttack");
        }
    }

    public ObscuredBool IsMemberAttackDone
    {
        get { return this.isMemberAttackDone; }
        set
        {
            this.isMemberAttackDone = value;
        }
    }

    public ObscuredLong MemberAttackDamage
    {
        get { return this.memberAttackDamage; }
    }

    /// <summary>
    /// Only damage beyond what the boss had already lost before this session counts as member
    /// attack damage. With MaxHp 1000 and original HP 800, the prior loss is 200: an input of 500
    /// records 300, 150 records 0, and a negative input records 0. The value and its set flag are
    /// saved immediately.
    /// </summary>
    public void SetMemberAttackDamage(long fortressBossHpDamage)
    {
        if (0 <= fortressBossHpDamage)
        {
            long dmg = Instance.BossUnit.MaxHp - (long)this.fortressBossOrgHp;
            if (fortressBossHpDamage >= dmg)
            {
                this.memberAttackDamage = fortressBossHpDamage - dmg;
            }
            else
            {
                this.memberAttackDamage = 0L;
            }
        }
        else
        {
            this.memberAttackDamage = 0L;
        }

        this.isMemberAttackDamageSet = true;

        SaveManager.Instance.SaveResume((long)this.memberAttackDamage, "memberAttackDamage");
        SaveManager.Instance.SaveResume(this.isMemberAttackDamageSet, "isMemberAttackDamageSet");
    }

    public bool IsMemberAttackDamageSet
    {
        get { return this.isMemberAttackDamageSet; }
    }

    public bool IsFortressBossDead
    {
        get { return this.isFortressBossDead; }
        set
        {
            this.isFortressBossDead = value;
        }
    }

    /// <summary>
    /// The callback's value is used unless it is -1 or the callback is absent; then a dead boss
    /// reads 0 and a live one its original HP.
    /// </summary>
    public long FortressBossHp
    {
        get
        {
            long hp = -1;
            if (this.GetFortressBossHpCallback != null)
            {
                hp = this.GetFortressBossHpCallback();
            }
            if (hp == -1)
            {
                if (this.isFortressBossDead)
                {
                    hp = 0L;
                }
                else
                {
                    hp = (long)this.fortressBossOrgHp;
                }
            }
            return hp;
        }
    }

    /// <summary>
    /// Damage this session dealt to the fortress boss. When member damage covers all of the
    /// pre-member HP, the case in the existing comment applies and the pre-member loss is returned.
    /// Otherwise it returns the loss from the original HP minus member damage, floored at 0. With
    /// original 800, pre-member 600, member damage 100 and current HP 300, that is 800 - 300 - 100
    /// = 400. With member damage 650 it is 800 - 600 = 200.
    /// </summary>
    public long FortressDamage
    {
        get
        {
            long hd = (long)this.fortressBossOrgHp - this.fortressBossHpBeforeMemberAttack;
            long dmg = this.fortressBossHpBeforeMemberAttack - (this.isMemberAttackDamageSet ? this.memberAttackDamage : 0L);

            if (dmg <= 0)
            {
                // 最終活殺でoverkillを超え死亡した場合は、死亡時のHPに戻されるため、このリソースを返し続ける必要がある
                return (hd > 0) ? hd : 0L;
            }

            hd = (long)this.fortressBossOrgHp - this.FortressBossHp;
            if (this.isMemberAttackDamageSet)
            {
                hd -= (long)this.memberAttackDamage;
            }
            return (0 < hd) ? hd : 0L;
        }
    }

    /// <summary>
    /// One more than the success count, or 1 when no count was recorded.
    /// </summary>
    public int FortressBossLv
    {
        get { return (0 <= dungeonSucceed) ? (dungeonSucceed + 1) : 1; }
    }

    /// <summary>
    /// Battle mode is never multiplayer or fortress and always uses a battler bonus count of 1.
    /// </summary>
    public bool BreakBattle(int buid, string bName, int bRank)
    {
        gameMode = GameMode.Battle;
        this.buid = buid;
        this.bName = bName;
        this.bRank = bRank;
        this.isMpMode = false;
        this.isFortress = false;

        ResetAwakenSender();
        return InitBreak(0, 1);
    }

    public int GvmGunLv
    {
        get
        {
            return this.gvmGunLv;
        }
    }

    public int GvmBossHp
    {
        get
        {
            return this.gvmBossHp;
        }
    }

    public int GvmFriendId
    {
        get
        {
            return this.gvmFriendId;
        }
    }

    public int GvmConsumeAp
    {
        get
        {
            return this.gvmConsumeAp;
        }
    }

    /// <summary>
    /// Neutral 1 outside GVM; in GVM both buffs come from the model according to the AP spent.
    /// </summary>
    public float ApBuff
    {
        get
        {
            if (GvmModel == null || !IsGVM)
            {
                return 1f;
            }
            return GvmModel.ApBuff(gvmConsumeAp);
        }
    }

    public float GunBuff
    {
        get
        {
            if (GvmModel == null || !IsGVM)
            {
                return 1f;
            }
            return GvmModel.GunBuff(gvmConsumeAp);
        }
    }

    private const string Separator = ",";
    /// <summary>
    /// Parses gvmFriendBadgesInfo as id and level pairs. The stored text ends with a comma, so
    /// "10,2,11,3," splits into five parts, and the pair loop reads (10,2) and (11,3) while
    /// dropping the empty tail. Returns null for empty text or for a number that fails to parse.
    /// </summary>
    public List<BadgeModel> GvmFriendBadgeStringToModels(string strBadgesData)
    {
        string[] arr = gvmFriendBadgesInfo == null || gvmFriendBadgesInfo.Length <= 0 ? null : gvmFriendBadgesInfo.Split(Separator.ToCharArray()[0]);
        var list = new List<BadgeModel>(10);
        if (arr == null)
        {
            return null;
        }
        try
        {
            if (arr != null && arr.Length > 0 && 0 < arr[0].Length)
            {
                for (int i = 0; (i + 1) < arr.Length; i += 2)
                {
                    var model = new BadgeModel(int.Parse(arr[i]), int.Parse(arr[i + 1]));
                    list.Add(model);
                }
            }
        }
        catch (Exception)
        {
            return null;
        }
        return list;
    }

    private StringBuilder sb_GetGvmFriendData = new StringBuilder(256);
    private int[] data_GetGvmFriendData = new int[5];
    /// <summary>
    /// Produces the five friend values followed by a badges object in one bracketed list, for
    /// example [501,60,3,1,2,{"Badges":[{"id":10,"lv":2}]}]. The badge object is passed as the
    /// closing part of MkString. The builder and array are fields reused on every call.
    /// </summary>
    public string GetGvmFriendData()
    {
        sb_GetGvmFriendData.Length = 0;
        data_GetGvmFriendData[0] = this.gvmFriendUnitId;
        data_GetGvmFriendData[1] = this.gvmFriendUnitLv;
        data_GetGvmFriendData[2] = this.gvmFriendUnitSLv;
        data_GetGvmFriendData[3] = this.gvmFriendSubAttr1;
        data_GetGvmFriendData[4] = this.gvmFriendSubAttr2;
        sb_GetGvmFriendData.Append("{\"Badges\":[");
        string[] arrayBadges = this.gvmFriendBadgesInfo == null || 0 >= this.gvmFriendBadgesInfo.Length ? null : this.gvmFriendBadgesInfo.Split(Separator.ToCharArray()[0]);
        if (arrayBadges != null && arrayBadges.Length > 0 && 0 < arrayBadges[0].Length)
        {
            for (int i = 0; (i + 1) < arrayBadges.Length; i += 2)
            {
                if (i != 0)
                {
                    sb_GetGvmFriendData.Append(Separator);
                }
                sb_GetGvmFriendData.Append("{");
                sb_GetGvmFriendData.Append("\"id\":");
                sb_GetGvmFriendData.Append(arrayBadges[i]);
                sb_GetGvmFriendData.Append(",\"lv\":");
                sb_GetGvmFriendData.Append(arrayBadges[i + 1]);
                sb_GetGvmFriendData.Append("}");
            }
        }
        sb_GetGvmFriendData.Append("]}");
        return UnityUtility.MkString(this.data_GetGvmFriendData, "[", Separator, Separator + sb_GetGvmFriendData + "]");
    }

    /// <summary>
    /// Boss id, HP, count and sequence as one bracketed list, such as [7,50000,1,2].
    /// </summary>
    public string GetGvmBossData()
    {
        int[] dat = new int[4];
        dat[0] = this.gvmBossId;
        dat[1] = this.gvmBossHp;
        dat[2] = this.gvmBossCnt;
        dat[3] = this.gvmBossSeq;
        return UnityUtility.MkString(dat, "[", Separator, "]");
    }

    public long GvmDamage
    {
        get { return gvmDamage; }
        set { gvmDamage = value; }
    }

    public int GvmStun
    {
        get
        {
            return BossUnit.Stun;
        }
    }

    /// <summary>
    /// Returns the last leader among area 0's enemy units, or null when none is a leader. GvmStun
    /// reads it without a null check.
    /// </summary>
    public GameUnitModel BossUnit
    {
        get
        {
            List<GameUnitModel> enemy = Enemy.Units(0, true);
            GameUnitModel ret = null;
            for (int i = 0; i < enemy.Count; i++)
            {
                var un = enemy[i];
                if (un.Leader)
                {
                    ret = un;
                }
            }
            return ret;
        }
    }

    #region badges
    private StringBuilder sb_MakeBadgesInfo = new StringBuilder(128);
    /// <summary>
    /// For each equipped badge id, appends the id and level of every owned badge with that id, each
    /// followed by a comma, for example "10,2,11,3,". Missing lists give an empty string.
    /// </summary>
    private string MakeBadgesInfo(GvmMemberModel m)
    {
        sb_MakeBadgesInfo.Length = 0;
        if (m.lMonBadges != null && m.lMonEquipBadges != null)
        {
            for (int i = 0; i < m.lMonEquipBadges.Length; i++)
            {
                int equipBadge = m.lMonEquipBadges[i];
                for (int j = 0; j < m.lMonBadges.Length; j++)
                {
                    if (m.lMonBadges[j].id == equipBadge)
                    {
                        sb_MakeBadgesInfo.Append(equipBadge);
                        sb_MakeBadgesInfo.Append(",");
                        sb_MakeBadgesInfo.Append(m.lMonBadges[j].lv);
                        sb_MakeBadgesInfo.Append(",");
                    }
                }
            }
        }
        return sb_MakeBadgesInfo.ToString();
    }
    #endregion

    /// <summary>
    /// Copies boss and friend data from the server models; without a friend, every friend value is
    /// 0 and the badge text is empty. The AP spent is passed on to InitBreak.
    /// </summary>
    public bool BreakGVM(GvmMemberModel _gvmFriend, GvmGetBattleResultModel _battle, int _consumeAp)
    {
        gameMode = GameMode.GVM;
        this.isMpMode = false;
        this.isFortress = false;

        GvmMonsterModel monData = _battle.GetCurrentMonster();
        gvmBossId = monData.id;
        gvmBossHp = _battle.monHp;
        gvmBossCnt = _battle.monCnt;
        gvmBossSeq = monData.seq;
        gvmGunLv = _battle.GunLevel;
        if (_gvmFriend != null)
        {
            gvmFriendId = _gvmFriend.uid;
            gvmFriendUnitId = _gvmFriend.lMid;
            gvmFriendUnitLv = _gvmFriend.lMonLv;
            gvmFriendUnitSLv = _gvmFriend.lMonSlv;
            gvmFriendSubAttr1 = _gvmFriend.lMonAttr == null || 0 >= _gvmFriend.lMonAttr.Length ? 0 : _gvmFriend.lMonAttr[0];
            gvmFriendSubAttr2 = _gvmFriend.lMonAttr == null || 1 >= _gvmFriend.lMonAttr.Length ? 0 : _gvmFriend.lMonAttr[1];
            gvmFriendBadgesInfo = MakeBadgesInfo(_gvmFriend);
        }
        else
        {
            gvmFriendId = 0;
            gvmFriendUnitId = 0;
            gvmFriendUnitLv = 0;
            gvmFriendUnitSLv = 0;
            gvmFriendSubAttr1 = 0;
            gvmFriendSubAttr2 = 0;
            gvmFriendBadgesInfo = string.Empty;
        }
        ResetAwakenSender();
        return InitBreak(_consumeAp, 1);
    }
    
    /// <summary>
    /// Resets the session before a new start. Assigning null to the three model setters deletes the
    /// player and enemy models and clears the dungeon, so both stay null until a model setter runs
    /// with data. It resets the resume hash, rewards, turns, yell and multiplayer values, rebuilds
    /// or clears the battler bonus according to isMpMode, and returns BreakSave's result.
    /// </summary>
    private bool InitBreak(int consumeAp = 0, int _battlerBonusCount = 1)
    {
        BreakModel = null;
        BattleModel = null;
        GvmModel = null;
        areaIndex = 0;
        areaStateIndex = 0;
        totalCoin = showTotalCoin = 0;
        totalExp = 0;
        if (totalPawn == null)
        {
            totalPawn = new List<int>(32);
        }
        totalPawn.Clear();
        if (totalPawnId == null)
        {
            totalPawnId = new List<int>(32);
        }
        totalPawnId.Clear();
        if (showTotalPawn == null)
        {
            showTotalPawn = new List<int>(32);
        }
        showTotalPawn.Clear();
        totalTicket = showTotalTicket = 0;
        totalSlate = showTotalSlate = 0;
        leaderSkillCoinBonus = DEFAULT_YELL_ATK_RATE;
        leaderSkillExpBonus = DEFAULT_YELL_ATK_RATE;
        leaderSkillTicketBonus = DEFAULT_YELL_ATK_RATE;
        chainSkillStackCount = 0;
        showSlateCnt = 0;
        resumeHash = null;
        this.resumeReviveCount = 0;
        gvmConsumeAp = consumeAp;
        gvmDamage = 0L;
        currentTurn = GameUtility.UnitStand.Player; // 先攻後攻はプレイヤー
        isPlayerFirstTurn = true;
        isEnemyFirstTurn = true;
        isFirstTurn = true; // 最初でフラグを折る
        isAreaStartTurn = false;
        isContinue = false;
        isSkipTurn = false;
        zanTurn = 0;
        readChallengeBegin = -1;
        friendBuffHelper = null;
        resultModel = null;
        battleResultModel = null;
        gvmResultModel = null;
        gvmResuleCode = WWW_ERROR_CODE.Normal;
        hasOverKill = false;
        allMemoryLS = false;
        memoryLS.Clear();
        list_MemoryLSToString.Clear();
        ResetLargeEnemyTurnCount();
        ResetAwakenSender();
        AwakenItemGenerate.RemoveAwakenFieldItemLotData();
        this.MakeCroppedFaceIcon();
        this.YellRecvFlag = false;
        this.yellFixedRate = 0;
        this.yellAtkUpRate = DEFAULT_YELL_ATK_RATE;
        this.yellSentIds = null;
        this.yellRecvIds = null;
        this.resumeYellPoint = 0;
        this.resumeYellAtkUpRate = DEFAULT_YELL_ATK_RATE;
        this.battlerMids = null;
        this.dungeonSucceed = -1;
        this.dungeonFailed = -1;
        this.isEnemyBoostUpdated = true;
        this.mpPlayersHpPer = DEFAULT_YELL_ATK_RATE;
        this.mpPlayersTotalMaxHp = 0;
        this.GetMpPlayersTotalHpCallback = null;
        this.isMemberAttackDone = false;
        if (this.isMpMode)
        {
            this.battlerBonusCount = _battlerBonusCount;
            SetupBattlerBonus();
        }
        else
        {
            ClearBattlerBonus();
        }
        ResetAssault();

        isShowingGameMenu = false;
        skillMovingPhase = 0;

        return this.BreakSave();
    }

    private void MakeCroppedFaceIcon()
    {
    }

    /// <summary>
    /// Calls DeleteResume first, then writes the client version, the multiplayer values and the ids
    /// that ReBreak later checks. The last branch covers GVM. Any exception is logged and the
    /// method returns false.
    /// </summary>
    private bool BreakSave()
    {
        try
        {
            SaveManager sm = SaveManager.Instance;

            sm.DeleteResume();

            clientVersion = BuildManager.Instance.ClientVersion;
            sm.SaveResumeVersion(ClientVersion);

            if (instance.IsMpMode)
            {
                sm.SaveResume(MpManager.Instance.selectedYellId, "selectedYellId");

                sm.SaveResume(mpPlayersHpPer, "mpPlayersHpPer");
                sm.SaveResume(this.mpPlayersTotalMaxHp, "mpPlayersTotalMaxHp");

                sm.SaveResume(this.battlerBonusCount, "battlerBonusCount");
            }

            if (IsDungeon)
            {
                sm.SaveResume(dungeonId, "dungeonId");
                sm.SaveResume(floorId, "floorId");
            }
            else if (IsBattle)
            {
                sm.SaveResume(buid, "buid");
                sm.SaveResume(bName, "bName");
                sm.SaveResume(bRank, "bRank");
            }
            else
            {
                sm.SaveResume(gvmBossId, "gvmBossId");
                sm.SaveResume(gvmBossHp, "gvmBossHp");
                sm.SaveResume(gvmFriendUnitId, "gvmFriendUnitId");
                sm.SaveResume(gvmFriendUnitLv, "gvmFriendUnitLv");
                sm.SaveResume(gvmFriendUnitSLv, "gvmFriendUnitSLv");
                sm.SaveResume(gvmFriendSubAttr1, "gvmFriendUnitSubAttr1");
                sm.SaveResume(gvmFriendSubAttr2, "gvmFriendUnitSubAttr2");
                sm.SaveResume(gvmFriendBadgesInfo, "gvmFriendUnitBadgesInfo");
                sm.SaveResume(gvmConsumeAp, "gvmConsumeAp");
            }
            return true;
        }
        catch (Exception ex)
        {
            {
                string errlog = "BreakSave:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace;
                SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.SystemException);
            }
            return false;
        }
    }

	/// <summary>
	/// Restores the mode and ids of a saved session and checks them against the resume keys
	/// BreakSave wrote. Multiplayer also needs a non-zero event id and reloads the yell id, HP
	/// values and battler bonus. Any mismatch or load error is logged and returns false. The field
	/// state itself is loaded later, by a model setter, while resumeHash is set.
	/// </summary>
	public bool ReBreak(string hash, int dId, int fId, GameMode mode, bool isMpMode, bool isMpFortress)
    {
        resumeHash = hash;
        dungeonId = dId;
        floorId = fId;
        this.isMpMode = isMpMode;
        this.isFortress = isMpFortress;
        gameMode = mode;

        // リジューム確認
        SaveManager sm = SaveManager.Instance;

        if (this.isMpMode)
        {
            if (MpManager.Instance.event_id == 0)
            {
                {
                    string errlog = "ReBreak Exception (Lost EventID):\n";
                    SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.SystemException);
                }
				return false;
            }
            MpManager.Instance.selectedYellId = sm.LoadResume<int>("selectedYellId");
            MpManager.Instance.FixSelectedYellZeroID();

            this.mpPlayersTotalMaxHp = SaveManager.Instance.LoadResume<int>("mpPlayersTotalMaxHp");
            this.mpPlayersHpPer = SaveManager.Instance.LoadResume<int>("mpPlayersHpPer");

            this.battlerBonusCount = sm.LoadResume<int>("battlerBonusCount");
            SetupBattlerBonus();
        }

        if (IsDungeon)
        {
            try
            {
                int checkDId = sm.LoadResume<int>("dungeonId");
                int checkFId = sm.LoadResume<int>("floorId");

                // A zero id on either side, or a saved id that differs from the requested one,
                // counts as a failed restore.
                if (dungeonId == 0 || floorId == 0 || checkDId == 0 || checkFId == 0
                    || checkDId != dungeonId || checkFId != floorId)
                {
                    throw new ArgumentException("\tGameMode:" + gameMode + "\n\tdungId:" + dungeonId + "\n\tfloorId:" + floorId + "\n\tdid:" + checkDId + "\n\tfid:" + checkFId);
                }
            }
            catch (Exception ex)
            {
                {
                    string errlog = "ReBreak Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace;
                    SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.SystemException);
                }
                return false;
            }
        }
        else if (IsBattle)
        {
            try
            {
                buid = sm.LoadResume<int>("buid");
                bName = sm.LoadResume<string>("bName");
                bRank = sm.LoadResume<int>("bRank");
                if (buid == 0)
                {
                    throw new ArgumentException("\tGameMode:" + gameMode + "\n\tbuid:" + buid);
                }
            }
            catch (Exception ex)
            {
                {
                    string errlog = "ReBreak Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace;
                    SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.SystemException);
                }
                return false;
            }
        }
        else if (IsGVM)
        {
            try
            {
                gvmBossId = sm.LoadResume<int>("gvmBossId");
                gvmBossHp = sm.LoadResume<int>("gvmBossHp");
                gvmFriendUnitId = sm.LoadResume<int>("gvmFriendUnitId");
                gvmFriendUnitLv = sm.LoadResume<int>("gvmFriendUnitLv");
                gvmFriendUnitSLv = sm.LoadResume<int>("gvmFriendUnitSLv");
                gvmFriendSubAttr1 = sm.LoadResume<int>("gvmFriendUnitSubAttr1");
                gvmFriendSubAttr2 = sm.LoadResume<int>("gvmFriendUnitSubAttr2");
                gvmFriendBadgesInfo = sm.LoadResume<string>("gvmFriendUnitBadgesInfo");
                gvmConsumeAp = sm.LoadResume<int>("gvmConsumeAp");
                if (gvmBossId == 0)
                {
                    throw new ArgumentException("\tGameMode:" + gameMode + "\n\tgvmBossId:" + gvmBossId);
                }
            }
            catch (Exception ex)
            {
                {
                    string errlog = "ReBreak Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace;
                    SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.SystemException);
                }
                return false;
            }
        }

        try
        {
            clientVersion = sm.LoadResumeVersion();
        }
        catch (Exception ex)
        {
            {
                string errlog = "ReBreak Exception:" + ex.ToString() + "\nStackTrace: " + ex.StackTrace;
                SaveManager.Instance.SaveErrorLog(TAG, errlog, WWW_ERROR_CODE.SystemException);
            }
            return false;
        }

        return true;
    }

    public PlayerModel Player
    {
        get
        {
            return this.player;
        }
    }

    public PlayerModel Enemy
    {
        get
        {
            return this.enemy;
        }
    }

    /// <summary>
    /// Enemy units of the last area.
    /// </summary>
    public List<GameUnitModel> GetLastAreaEnemyUnits()
    {
        return this.Enemy.Units(this.AreaNum - 1, true);
    }

    /// <summary>
    /// True when any current enemy is alive, is not a grave, and has a necromancer type.
    /// </summary>
    public bool IsNecromancerArea
    {
        get
        {
            List<GameUnitModel> enemys = GetUnits(GameUtility.UnitStand.Enemy);
            if (enemys != null)
            {
                for (int i = 0; i < enemys.Count; ++i)
                {
                    GameUnitModel enemy = enemys[i];
                    if (!enemy.Dead && !enemy.Grave && UnityUtility.isNecromancer(enemy.NecroType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// First current enemy that is alive, is not a grave, and for which
    /// GameMainController.IsBitOperator returns true; null otherwise.
    /// </summary>
    public GameUnitModel GetLivingBitBossUnitModel()
    {
        List<GameUnitModel> enemys = GetUnits(GameUtility.UnitStand.Enemy);
        if (enemys != null)
        {
            for (int i = 0; i < enemys.Count; ++i)
            {
                if (!enemys[i].Dead && !enemys[i].Grave && GameMainController.IsBitOperator(enemys[i])) return enemys[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Player units always come from area 0 and enemy units from the current area; any other stand
    /// gives null.
    /// </summary>
    public List<GameUnitModel> GetUnits(GameUtility.UnitStand stand)
    {
        if (UnityUtility.isPlayer(stand))
        {
            return this.Player.Units(0, true);
        }
        if (UnityUtility.isEnemy(stand))
        {
            return this.Enemy.Units(this.AreaIndex, true);
        }
        return null;
    }

    private List<GameUnitModel> list_GetUnitsPE = new List<GameUnitModel>(32);
    /// <summary>
    /// Returns one shared list, refilled on every call with players first and then current-area
    /// enemies, so a caller that keeps it sees it change on the next call.
    /// </summary>
    public List<GameUnitModel> GetUnits()
    {
        List<GameUnitModel> pList = this.Player.Units(0, true);
        List<GameUnitModel> eList = this.Enemy.Units(this.AreaIndex, true);

        list_GetUnitsPE.Clear();
        for (int i = 0; i < pList.Count; i++)
        {
            list_GetUnitsPE.Add(pList[i]);
        }
        for (int i = 0; i < eList.Count; i++)
        {
            list_GetUnitsPE.Add(eList[i]);
        }

        return list_GetUnitsPE;
    }

    /// <summary>
    /// Tells every current-area enemy which skill kind the player used.
    /// </summary>
    public void PlayerUsedSkill(SkillKind kind)
    {
        List<GameUnitModel> e = this.enemy.Units(this.AreaIndex, true);
        for (int i = 0; i < e.Count; i++)
        {
            GameUnitModel model = e[i];
            model.SetPlayerUsedSkill(kind);
        }
    }

    public void EnemyTurnEnd()
    {
        this.enemy.TurnEnd();
    }

    public int Weather
    {
        get { return weather;}
    }

    /// <summary>
    /// Write-only. Null clears the player and enemy. Otherwise it copies the hash, bonus and
    /// weather; seeds memoryLS, where an entry equal to the user's uid sets allMemoryLS and stops;
    /// sets the area count and board size; refills the turn limit; and restores from disk when
    /// resumeHash is set. If nothing was restored, fortress boss values are reset and saved, enemy
    /// lists are expanded along the nuid chain, and fresh player and enemy models are built.
    /// </summary>
    public BreakDungeonModel BreakModel
    {
        set
        {
            if (value == null)
            {
                DeletePlayer();
                DeleteEnemy();
                return;
            }
            hash = value.hash;
            bType = value.bType;
            bArgs = value.bArgs;
            DungeonModel = value.dungeon;

            allMemoryLS = false;
            if (value.memoryLS != null)
            {
                for (int s = 0; s < value.memoryLS.Length; ++s)
                {
                    int memLS = value.memoryLS[s];
                    if (memLS == WWWManager.Instance.Uid)
                    {
                        allMemoryLS = true;
                        break;
                    }
                    else if (!memoryLS.ContainsKey(memLS))
                    {
                        memoryLS.Add(memLS, false);
                    }
                }
            }
            weather = value.weather;
            if (value.paths != null)
            {                
                this.dungeonSucceed = value.paths.succeeded;
                this.dungeonFailed = value.paths.failed;
            }
            // mType comes from the floor, so the ResetResumeFieldData call that follows sizes the
            // grids for this board.
            areaNum = FloorModel.areas.Length;
            mType = FloorModel.mType;

            ResetResumeFieldData();
            this.isResumeLoadDisk = false;
            this.isCompliteResume = false;

            SetZanTurn();

            if (!string.IsNullOrEmpty(resumeHash))
            {
                // Saved fortress values use 0 for missing, and each one then falls back to the
                // server's boss data.
                if (this.IsFortress)
                {
                    this.fortressBossMid = SaveManager.Instance.LoadResume<int>("fortressBossMid");
                    if (0 == (int)this.fortressBossMid)
                    {
                        this.fortressBossMid = value.boss.mid;
                    }

                    this.fortressBossOrgHp = SaveManager.Instance.LoadResume<long>("fortressBossOrgHp");
                    if (0 == (long)this.fortressBossOrgHp)
                    {
                        this.fortressBossOrgHp = value.boss.hp;
                    }

                    this.fortressBossHpBeforeMemberAttack = SaveManager.Instance.LoadResume<long>("fortressBossHpBeforeMemberAttack");
                    if (0L == this.fortressBossHpBeforeMemberAttack)
                    {
                        this.fortressBossHpBeforeMemberAttack = value.boss.hp;
                    }

                    this.memberAttackDamage = SaveManager.Instance.LoadResume<long>("memberAttackDamage");
                    this.isMemberAttackDamageSet = SaveManager.Instance.LoadResume<bool>("isMemberAttackDamageSet");
                }
                ResumeLoadDisk();
            }

            if (!this.isResumeLoadDisk)
            {
                if (this.IsFortress)
                {
                    var boss = value.boss;
                    this.fortressBossMid = boss.mid;
                    SaveManager.Instance.SaveResume((int)this.fortressBossMid, "fortressBossMid");
                    this.fortressBossOrgHp = boss.hp;
                    SaveManager.Instance.SaveResume((long)this.fortressBossOrgHp, "fortressBossOrgHp");
                    this.fortressBossHpBeforeMemberAttack = boss.hp;
                    SaveManager.Instance.SaveResume(this.fortressBossHpBeforeMemberAttack, "fortressBossHpBeforeMemberAttack");
                    this.memberAttackDamage = 0L;
                    this.isMemberAttackDamageSet = false;
                    this.isFortressBossDead = false;
                    this.resumeIsFortressBossDead = false;
                }

                // For each enemy, follows its master data's nuid chain and inserts a copy of each
                // linked unit ahead of the enemy itself; the buffer stops the walk when an id
                // repeats. With A linked to B and B to C, the area gets copies of B and C, then A
                // with nuid B. Enemies whose master unit is missing are left out of the rebuilt
                // area.
                List<int> addUnitIdBuffer = new List<int>(8);
                List<EnemyModel> tmpUnitTestArray = new List<EnemyModel>();
                for (int floor = 0; floor < DungeonModel.floors.Length; floor++)
                {
                    for (int area = 0; area < DungeonModel.floors[floor].areas.Length; area++)
                    {
                        tmpUnitTestArray.Clear();
                        for (int unit_count = 0; unit_count < DungeonModel.floors[floor].areas[area].units.Length; unit_count++)
                        {
                            EnemyModel enemyModel = DungeonModel.floors[floor].areas[area].units[unit_count];

                            var cur_unit_data = MasterManager.Instance.GetUnit(enemyModel.id);
                            if (cur_unit_data != null)
                            {
                                var child_id = cur_unit_data.nuid;
                                addUnitIdBuffer.Clear();
                                while (0 < child_id && !addUnitIdBuffer.Contains(child_id))
                                {
                                    var child_unit_data = MasterManager.Instance.GetUnit(child_id);
                                    tmpUnitTestArray.Add(enemyModel.CopyFromNuid(child_id, ((child_unit_data.nuid == 0) ? -1 : child_unit_data.nuid)));
                                    addUnitIdBuffer.Add(child_id);
                                    child_id = child_unit_data.nuid;
                                }
                                if (0 < cur_unit_data.nuid) enemyModel.nuid = cur_unit_data.nuid;
                                tmpUnitTestArray.Add(enemyModel);
                            }
                        }
                        DungeonModel.floors[floor].areas[area].units = tmpUnitTestArray.ToArray();
                    }
                }

                Initialize();
                CreatePlayer();
                CreateEnemy(this.FloorModel.areas, value.boss);
            }
        }
    }

    /// <summary>
    /// Always true when allMemoryLS is set or in GVM. Otherwise any key present counts, including
    /// seeded ids not yet marked true.
    /// </summary>
    public bool HasMemoryLS(int ls)
    {
        return (allMemoryLS || IsGVM) || memoryLS.ContainsKey(ls);
    }

    /// <summary>
    /// Marks an id as used this session; skipped when all ids are already known or in GVM.
    /// </summary>
    public void MemoryLS(int ls)
    {
        if (!allMemoryLS && !IsGVM)
        {
            memoryLS[ls] = true;
        }
    }

    private List<int> list_MemoryLSToString = new List<int>(64);
    /// <summary>
    /// Appends each true id to list_MemoryLSToString, which only InitBreak clears, and prints the
    /// list in brackets, or [] when empty.
    /// </summary>
    public string MemoryLSToString()
    {
        foreach (int ls in memoryLS.Keys)
        {
            if (memoryLS[ls])
            {
                list_MemoryLSToString.Add(ls);
            }
        }
        if (list_MemoryLSToString.Count > 0)
        {
            return UnityUtility.MkString(list_MemoryLSToString, "[", ",", "]");
        }
        return "[]";
    }

    /// <summary>
    /// Null also clears the dungeon and both sides. A battle uses one area on a 4 by 4 board.
    /// Without a restored session, it builds the player and then the battle enemies from the target
    /// and intruder.
    /// </summary>
    public BattleFightModel BattleModel
    {
        set
        {
            this.battleModel = value;
            if (value == null)
            {
                DungeonModel = null;
                DeletePlayer();
                DeleteEnemy();
                return;
            }
            hash = value.hash;
            areaNum = 1;
            mType = 4;

            this.ResetResumeFieldData();
            this.isResumeLoadDisk = false;
            this.isCompliteResume = false;

            if (!string.IsNullOrEmpty(this.resumeHash))
            {
                this.ResumeLoadDisk();
            }
            
            if (!this.isResumeLoadDisk)
            {
                Initialize();
                CreatePlayer();

                CreateBattleEnemy(value.target, value.intruder);
            }
        }

        get
        {
            return this.battleModel;
        }
    }

    /// <summary>
    /// Works like BattleModel but also refills the turn limit before any restore. A fresh GVM takes
    /// the boss HP from the model and saves it, then builds the friend-based player and the
    /// monster.
    /// </summary>
    public BattleGvmModel GvmModel
    {
        set
        {
            this.gvmModel = value;
            if (value == null)
            {
                DungeonModel = null;
                DeletePlayer();
                DeleteEnemy();
                return;
            }
            hash = gvmModel.hash;
            areaNum = 1;
            mType = 4;

            this.ResetResumeFieldData();
            this.isResumeLoadDisk = false;
            this.isCompliteResume = false;

            SetZanTurn();
            if (!string.IsNullOrEmpty(this.resumeHash))
            {
                this.ResumeLoadDisk();
            }
            
            if (!this.isResumeLoadDisk)
            {
                this.gvmBossHp = this.gvmModel.gMonster.hp;
                SaveManager.Instance.SaveResume(this.gvmBossHp, "gvmBossHp");

                Initialize();
                CreateGvmPlayer();

                CreateGvmEnemy(gvmModel.gMonster);
            }
        }

        get
        {
            return this.gvmModel;
        }
    }

    /// <summary>
    /// Gives every area a turn count of 0 and a display count of -1.
    /// </summary>
    private void Initialize()
    {
        turnCount = new List<int>(AreaNum);
        turnDispCount = new List<int>(AreaNum);
        for (int i = 0; i < AreaNum; ++i)
        {
            turnCount.Add(0);
            turnDispCount.Add(-1);
        }
    }

    /// <summary>
    /// Combo count exists only in GVM with a model; otherwise 0.
    /// </summary>
    public int ComboCount
    {
        get
        {
            if (!IsGVM || GvmModel == null)
            {
                return 0;
            }
            return GvmModel.comboCnt;
        }
    }

    /// <summary>
    /// Starts at 1 and adds comboMinUp percent per combo, capped at comboMaxUp percent. With 10 and
    /// 150, three combos give 1.3, and eight give 1.8, which is capped to 1.5.
    /// </summary>
    public float ComboBuff
    {
        get
        {
            if (!IsGVM || GvmModel == null)
            {
                return 1f;
            }
            float minRate = (int)GvmModel.comboMinUp / 100f;
            float maxRate = (int)GvmModel.comboMaxUp / 100f;
            float buff = 1f + (minRate * ComboCount);
            if (buff > maxRate)
            {
                buff = maxRate;
            }
            return buff;
        }
    }

    /// <summary>
    /// Built once from the friend's master unit type and then cached. While it is still null, the
    /// checks run again on every call.
    /// </summary>
    public FriendBuffHelper GetFriBuffHelper()
    {
        if (friendBuffHelper == null)
        {
            if (!HasFriendBuff)
            {
                return null;
            }
            UnitMasterModel masterModel = MasterManager.Instance.GetUnit(gvmModel.bChgeMid);
            if (masterModel == null)
            {
                return null;
            }
            friendBuffHelper = FriendBuffHelper.Build(masterModel.mtype);
        }
        return friendBuffHelper;
    }

    /// <summary>
    /// True only in GVM with a friend mid whose master unit exists and whose type has a friend
    /// buff.
    /// </summary>
    public bool HasFriendBuff
    {
        get
        {
            if (!IsGVM)
            {
                return false;
            }
            if (gvmModel == null || gvmModel.bChgeMid == 0)
            {
                return false;
            }
            UnitMasterModel masterModel = MasterManager.Instance.GetUnit(gvmModel.bChgeMid);
            if (masterModel == null)
            {
                return false;
            }
            return MasterManager.Instance.HasFriendBuff(masterModel.mtype);
        }
    }

    public string Hash
    {
        get { return hash;}
    }

    /// <summary>
    /// Each bonus adds its excess over 100, so 150 and 130 together give 100 + 50 + 30 = 180
    /// percent.
    /// </summary>
    public void AddLeaderSkillCoinBonus(int bonus)
    {
        leaderSkillCoinBonus += bonus - DEFAULT_YELL_ATK_RATE;
    }

    public void AddLeaderSkillExpBonus(int bonus)
    {
        leaderSkillExpBonus += bonus - DEFAULT_YELL_ATK_RATE;
    }

    public void AddLeaderSkillTicketBonus(int bonus)
    {
        leaderSkillTicketBonus += bonus - DEFAULT_YELL_ATK_RATE;
    }

    public int TotalCoin
    {
        get { return totalCoin;}
    }

    public int ShowTotalCoin
    {
        get { return showTotalCoin;}
    }

    /// <summary>
    /// The total methods add the earned amount. The Show methods add to the UI tally and can flash
    /// the leader skill icon.
    /// </summary>
    public void AddUnitCoin(int coin)
    {
        totalCoin += GetUnitCoin(coin, false);
    }

    public void AddUnitShowCoin(int coin)
    {
        showTotalCoin += GetUnitCoin(coin, true);
    }

    /// <summary>
    /// Applies the dungeon coin bonus, then the leader bonus when it is above 100, truncating after
    /// each step. 15 coins with bArgs 150 become 22, and with leader 180 then become 39.
    /// </summary>
    private int GetUnitCoin(int _coin, bool isShow = false)
    {
        int coin = _coin;
        if (bType == DungeonBonusType.Coin)
        {
            coin = (int)(coin * (bArgs / 100f));
        }
        if (leaderSkillCoinBonus > DEFAULT_YELL_ATK_RATE)
        {
            coin = (int)(coin * (leaderSkillCoinBonus / 100f));
            if (isShow)
            {
                Player.FlashStaticLeaderSkillIcon(AreaIndex);
            }
        }
        return coin;
    }

    public void AddTreasureCoin(int coin)
    {
        totalCoin += GetTreasureCoin(coin, false);
    }

    public void AddTreasureShowCoin(int coin)
    {
        showTotalCoin += GetTreasureCoin(coin, true);
    }

    /// <summary>
    /// Treasure coins get only the leader bonus, never the dungeon bonus type.
    /// </summary>
    public int GetTreasureCoin(int _coin, bool isShow = false)
    {
        int coin = _coin;
        if (leaderSkillCoinBonus > DEFAULT_YELL_ATK_RATE)
        {
            coin = (int)(coin * (leaderSkillCoinBonus / 100f));
            if (isShow)
            {
                Player.FlashStaticLeaderSkillIcon(AreaIndex);
            }
        }
        return coin;
    }

    public int TotalTicket
    {
        get { return totalTicket;}
    }

    public void AddTotalTicket(int num)
    {
        totalTicket += GetTicket(num, false);
    }

    public int ShowTotalTicket
    {
        get { return showTotalTicket;}
    }

    public void AddShowTotalTicket(int num)
    {
        showTotalTicket += GetTicket(num, true);
    }

    /// <summary>
    /// Tickets get only the leader bonus.
    /// </summary>
    private int GetTicket(int _ticket, bool isShow = false)
    {
        int ticket = _ticket;
        if (leaderSkillTicketBonus > DEFAULT_YELL_ATK_RATE)
        {
            ticket = (int)(ticket * (leaderSkillTicketBonus / 100f));
            if (isShow)
            {
                Player.FlashStaticLeaderSkillIcon(AreaIndex);
            }
        }
        return ticket;
    }

    public int TotalExp
    {
        get { return totalExp;}
    }

    public void AddTotalExp(int exp)
    {
        totalExp += GetExp(exp);
    }

    /// <summary>
    /// Applies the dungeon exp bonus, then the leader bonus. Unlike coins, the icon flashes
    /// whenever the leader bonus applies, not only on the show path.
    /// </summary>
    private int GetExp(int _exp)
    {
        int exp = _exp;
        if (bType == DungeonBonusType.Exp)
        {
            exp = (int)(exp * (bArgs / 100f));
        }
        if (leaderSkillExpBonus > DEFAULT_YELL_ATK_RATE)
        {
            exp = (int)(exp * (leaderSkillExpBonus / 100f));
            Player.FlashStaticLeaderSkillIcon(AreaIndex);
        }
        return exp;
    }

    public List<int> TotalPawn
    {
        get { return totalPawn;}
    }

    public List<int> TotalPawnId
    {
        get
        {
            return totalPawnId;
        }
    }

    /// <summary>
    /// Clears both parallel pawn lists; SetResultData calls this after storing a dungeon result.
    /// </summary>
    public void ClearPawn()
    {
        if (totalPawn != null)
        {
            totalPawn.Clear();
        }
        if (TotalPawnId != null)
        {
            totalPawnId.Clear();
        }
    }

    /// <summary>
    /// Keeps totalPawn and totalPawnId parallel, with one entry in each per pawn.
    /// </summary>
    public void AddPawn(int index, int badgeId)
    {
        totalPawn.Add(index);
        totalPawnId.Add(badgeId);
    }

    public List<int> ShowTotalPawn
    {
        get { return showTotalPawn;}
    }

    public void AddShowPawn(int index)
    {
        showTotalPawn.Add(index);
    }

    public int SlateCnt
    {
        get
        {
            return FloorModel.slateCnt;
        }
    }

    public int TotalSlate
    {
        get
        {
            return totalSlate;
        }
    }

    /// <summary>
    /// Only the player side earns slates, by the floor's slate count.
    /// </summary>
    public void GetSlate(GameUtility.UnitStand stand)
    {
        if (UnityUtility.isPlayer(stand))
        {
            totalSlate += SlateCnt;
        }
    }

    public int ShowTotalSlate
    {
        get
        {
            return showTotalSlate;
        }
    }

    public void AddShowTotalSlate()
    {
        showTotalSlate += SlateCnt;
    }

    /// <summary>
    /// Stops at the floor's maximum number of shown slates. Otherwise a UnityEngine.Random roll
    /// from 0 to 99 that is below slateProb shows a slate and counts it.
    /// </summary>
    public bool ShowSlate()
    {
        if (showSlateCnt >= FloorModel.slateMax)
        {
            return false;
        }
        float roll = UnityEngine.Random.Range(0, DEFAULT_YELL_ATK_RATE);
        if (roll >= FloorModel.slateProb)
        {
            return false;
        }
        showSlateCnt++;
        return true;
    }

    public ResultModel ResultData
    {
        get { return resultModel;}
    }

    public BattleResultModel BattleResultData
    {
        get { return battleResultModel;}
    }

    public WWW_ERROR_CODE GvmResuleCode
    {
        get { return gvmResuleCode; }
        set { gvmResuleCode = value; }
    }

    public bool HasOverKill
    {
        get { return hasOverKill; }
        set { hasOverKill = value; }
    }

    /// <summary>
    /// Resolved lazily through SingletonMonoBehaviour.GetManager and cached in the static field.
    /// </summary>
    public static GamePlayManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = SingletonMonoBehaviour.GetManager<GamePlayManager>();
            }
            return instance;
        }
    }

    public static bool IsNullInstance
    {
        get
        {
            return instance == null;
        }
    }

    /// <summary>
    /// Clears only the instance reference; the static gameMode and mType keep their values.
    /// </summary>
    protected override void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Challenge dungeons outside trials build the player from the floor's c_data instead of the
    /// user's own party.
    /// </summary>
    private void CreatePlayer()
    {
        if (IsChallenge && !IsTrial)
        {
            player = PlayerModel.Build(FloorModel.c_data);
        }
        else
        {
            player = PlayerModel.Build();
        }
    }

    /// <summary>
    /// The GVM player is built from the friend's unit, level, attributes and badges.
    /// </summary>
    private void CreateGvmPlayer()
    {
        List<BadgeModel> badgeList = GvmFriendBadgeStringToModels(gvmFriendBadgesInfo);
        int[] eqb = BadgeUtility.CreateEquipBadges(badgeList);

        UnitModel model = UnitModel.GetUnitModel(gvmFriendUnitId, 0, gvmFriendUnitLv, gvmFriendUnitSLv, 0, gvmFriendSubAttr1, gvmFriendSubAttr2, badgeList, eqb, 0);

        player = PlayerModel.Build(model);
    }

    /// <summary>
    /// Passes one unit array per area; the boss is passed only for cooperative fortresses.
    /// </summary>
    private void CreateEnemy(AreaMasterModel[] areas, MpFortressBossModel boss)
    {
        List<EnemyModel[]> areaUnits = new List<EnemyModel[]>();
        for (int i = 0; i < areas.Length; i++)
        {
            AreaMasterModel areaMasterModel = areas[i];
            areaUnits.Add(areaMasterModel.units);
        }
        this.enemy = PlayerModel.Build(areaUnits, (this.IsCoopFortress) ? boss : null, isMpMode);
    }

    private void CreateBattleEnemy(EnemyModel[] target, EnemyModel intruder)
    {
        enemy = PlayerModel.Build(target, intruder);
    }

    private void CreateGvmEnemy(GvmEnemyModel enemys)
    {
        enemy = PlayerModel.Build(enemys);
    }

    private void DeletePlayer()
    {
        player = null;
    }

    private void DeleteEnemy()
    {
        enemy = null;
    }

    /// <summary>
    /// Restores both sides for the current area, resets the leader bonuses to 100, and gives turns
    /// back through ContinueZanTurn.
    /// </summary>
    public void Continue()
    {
        player.Continue(AreaIndex);
        enemy.Continue(AreaIndex);
        leaderSkillCoinBonus = DEFAULT_YELL_ATK_RATE;
        leaderSkillExpBonus = DEFAULT_YELL_ATK_RATE;
        leaderSkillTicketBonus = DEFAULT_YELL_ATK_RATE;
        ContinueZanTurn();
    }

    /// <summary>
    /// Resets both sides for a new area and makes each side's next turn its first again.
    /// </summary>
    public void AreaReset()
    {
        player.AreaReset();
        enemy.AreaReset();
        isPlayerFirstTurn = true;
        isEnemyFirstTurn = true;
    }

    /// <summary>
    /// search_id 0 counts every unit. The player side counts area 0 units; the enemy side counts
    /// current-area units, with IsBattle as the second argument.
    /// </summary>
    public int GetIdUnitCount(int search_id, GameUtility.UnitStand stand)
    {
        List<GameUnitModel> model_list = (UnityUtility.isPlayer(stand) ? Instance.Player.Units(0, true) : Instance.Enemy.Units(Instance.AreaIndex, GamePlayManager.IsBattle));

        int cnt = 0;
        if (model_list != null)
        {
            for (int i = 0; i < model_list.Count; i++)
            {
                if (search_id == 0 || model_list[i].Id == search_id) cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Saves to disk first, so the stored session matches the state at the time of the continue
    /// request.
    /// </summary>
    public void StartContinue(WWWManagerDelegate handler)
    {
        ResumeSaveDisk();

        WWWManager wwwManager = WWWManager.Instance;
        if (IsMpMode)
        {
            wwwManager.SetOperation(WWWManager.GetOperation<WWWMpDungeonContinueOperation>(this, handler));
        }
        else
        {
            wwwManager.SetOperation(WWWManager.GetOperation<WWWContinueOperation>(this, handler));
        }
        wwwManager.StartOperations(handler);
    }

    /// <summary>
    /// Resets buffers and saves, then queues the mode's clear operation. Multiplayer dungeons
    /// cancel pending operations first and use the fortress or dungeon variant; battle and GVM
    /// record a win. needBackToMapUI is set from IsMpMode.
    /// </summary>
    public void ClearRequest(WWWManagerDelegate handler)
    {
        ResetGamePlayBuffers();
        ResumeSaveDisk();


        WWWManager wwwManager = WWWManager.Instance;
        GameManager.Instance.needBackToMapUI = (GamePlayManager.Instance.IsMpMode);
        if (IsDungeon)
        {
            if (GamePlayManager.Instance.IsMpMode)
            {
                WWWManager.Instance.CancelOperations();
                if (GamePlayManager.Instance.IsFortress)
                {
                    wwwManager.SetOperation(WWWManager.GetOperation<WWWMpFinishFortressOperation>(this, handler));
                }
                else
                {
                    wwwManager.SetOperation(WWWManager.GetOperation<WWWMpClearDungeonOperation>(this, handler));
                }
            }
            else
            {
                wwwManager.SetOperation(WWWManager.GetOperation<WWWClearDungeonOperation>(this, handler));
            }
        }

        if (IsBattle)
        {
            battleResult = GameUtility.BattleResult.Win;
            wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishFightOperation>(this, handler));
        }
        if (IsGVM)
        {
            battleResult = GameUtility.BattleResult.Win;
            wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishGvmOperation>(this, handler));
        }
        wwwManager.StartOperations(handler);
    }

    /// <summary>
    /// The isMpMode argument, not the field, chooses between the multiplayer and single-player
    /// quit; the fortress check still reads the field.
    /// </summary>
    public void QuitRequest(WWWManagerDelegate handler, bool isMpMode)
    {
        ResetGamePlayBuffers();
        ResumeSaveDisk();


        GameManager.Instance.needBackToMapUI = (GamePlayManager.Instance.IsMpMode);
        WWWManager wwwManager = WWWManager.Instance;
        if (isMpMode)
        {
            WWWManager.Instance.CancelOperations();
            if (GamePlayManager.Instance.IsFortress)
            {
                wwwManager.SetOperation(WWWManager.GetOperation<WWWMpFinishFortressOperation>(this, handler));
            }
            else
            {
                wwwManager.SetOperation(WWWManager.GetOperation<WWWMpQuitDungeonOperation>(this, handler));
            }
        }
        else
        {
            wwwManager.SetOperation(WWWManager.GetOperation<WWWQuitDungeonOperation>(this, handler));
        }
        wwwManager.StartOperations(handler);
    }

    public void MpRecoverDataRequest(WWWManagerDelegate handler)
    {
        WWWManager wwwManager = WWWManager.Instance;
        GameManager.Instance.needBackToMapUI = false;
        wwwManager.SetOperation(WWWManager.GetOperation<WWWMpRecoverDataOperation>(this, handler));
        wwwManager.StartOperations(handler);
    }

    /// <summary>
    /// Battle loss and give-up use the same finish-fight operation and differ only in the recorded
    /// result.
    /// </summary>
    public void BattleFailedRequest(WWWManagerDelegate handler)
    {
        ResetGamePlayBuffers();
        ResumeSaveDisk();
        WWWManager wwwManager = WWWManager.Instance;
        GameManager.Instance.needBackToMapUI = false;
        battleResult = GameUtility.BattleResult.Lose;
        wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishFightOperation>(this, handler));
        wwwManager.StartOperations(handler);
    }

    public void BattleGiveUpRequest(WWWManagerDelegate handler)
    {
        ResetGamePlayBuffers();
        ResumeSaveDisk();
        WWWManager wwwManager = WWWManager.Instance;
        GameManager.Instance.needBackToMapUI = false;
        battleResult = GameUtility.BattleResult.GiveUp;
        wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishFightOperation>(this, handler));
        wwwManager.StartOperations(handler);
    }

    public void GvmFailedRequest(WWWManagerDelegate handler)
    {
        ResetGamePlayBuffers();
        ResumeSaveDisk();
        WWWManager wwwManager = WWWManager.Instance;
        GameManager.Instance.needBackToMapUI = false;
        battleResult = GameUtility.BattleResult.Lose;
        wwwManager.SetOperation(WWWManager.GetOperation<WWWFinishGvmOperation>(this, handler));
        wwwManager.StartOperations(handler);
    }

    public void StartMpRecoverData(WWWManagerDelegate handler)
    {
        WWWManager wwwManager = WWWManager.Instance;
        wwwManager.SetOperation(WWWManager.GetOperation<WWWMpRecoverDataOperation>(this, handler));
        wwwManager.StartOperations(handler);
    }

    /// <summary>
    /// Picks the handler by exact operation type, so subclasses do not match, and runs it. whenEnd
    /// runs whenever one is given, whether or not a handler matched.
    /// </summary>
    public void WWWSuccess(WWWOperation op, Action whenEnd)
    {
        Type opType = op.GetType();
        Type[] opTypes = {
            typeof(WWWClearDungeonOperation),
            typeof(WWWMpClearDungeonOperation),
            typeof(WWWMpFinishFortressOperation),
            typeof(WWWFinishFightOperation),
            typeof(WWWFinishGvmOperation),
            typeof(WWWMpQuitDungeonOperation),
        };
        SetDataHandler[] handlers = {
            new SetDataHandler(SetResultData),
            new SetDataHandler(SetResultDataMp),
            new SetDataHandler(SetResultDataMpFortress),
            new SetDataHandler(SetBattleResultData),
            new SetDataHandler(SetGvmResultData),
            new SetDataHandler(SetQuitResultData),
        };

        bool postError = true;
        for (int i = 0; i < opTypes.Length; ++i)
        {
            if (opType == opTypes[i])
            {
                SetDataHandler handler = handlers[i];
                if (handler != null)
                {
                    handler(op);
                }
                break;
            }
        }
        if (postError && whenEnd != null)
        {
            whenEnd();
        }
    }

    /// <summary>
    /// Signature shared by the result setters below, which the success and failure callbacks select
    /// by operation type.
    /// </summary>
    delegate void SetDataHandler(WWWOperation op);
    /// <summary>
    /// Stores the dungeon result and applies it to the user. Each new unit's book status is read
    /// before the unit is marked as obtained, so IsNew is true only for units not already in the
    /// book. Missions, emblems, promo dungeons and floor clear times are updated too, and pawns are
    /// cleared.
    /// </summary>
    void SetResultData(WWWOperation op)
    {
        resultModel = op.GetVals<ResultModel>();
        if (resultModel.units != null)
        {
            for (int i = 0; i < resultModel.units.Length; ++i)
            {
                AddUnitModel model = resultModel.units[i];
                GameUtility.BookStatus currentStatus = UserManager.Instance.GetBookStatus(model.mid);
                UserManager.Instance.UpdateBook(model.mid, GameUtility.BookStatus.Geted);
                model.IsNew = (currentStatus != GameUtility.BookStatus.Geted);
                UserManager.Instance.User.AddUnit(model);
                MenuManager.Instance.NewUnitAdd(model.muid);
            }
        }
        if (resultModel.misClear != null)
        {
            UserAchievedMisModel[] models = new UserAchievedMisModel[resultModel.misClear.Length];
            for (int i = 0; i < models.Length; ++i)
            {
                models[i] = new UserAchievedMisModel(resultModel.misClear[i], GameUtility.ParseDate(WWWManager.Instance.Now));
            }
            UserManager.Instance.AchieveMission(models);
        }
        if (resultModel.HasEmblem)
        {
            GameManager.Instance.UpdateUserRTData = true;
        }
        if (GameUtility.IsPromoDungeon(DungeonId))
        {
            UserManager.Instance.RemovePromoDungeon(DungeonId);
        }
        Instance.ClearPawn();

        UserManager.Instance.UpdateFloorClearTimes(resultModel.floorLimitation);
    }

    /// <summary>
    /// Both multiplayer variants flag real-time user data for refresh, then run SetResultData,
    /// which parses the result again.
    /// </summary>
    void SetResultDataMp(WWWOperation op)
    {
        resultModel = op.GetVals<ResultModel>();
        GameManager.Instance.UpdateUserRTData = true;
        SetResultData(op);
    }

    void SetResultDataMpFortress(WWWOperation op)
    {
        resultModel = op.GetVals<ResultModel>();
        GameManager.Instance.UpdateUserRTData = true;
        SetResultData(op);
    }

    /// <summary>
    /// Applies a stored dungeon result to the user. upExp is read at gainLv and gainLv + 1, so it
    /// needs at least gainLv + 2 entries. The tracking event for a specific dungeon and floor is
    /// checked before ClearFloor, so it fires only while that dungeon is uncleared. A fever end
    /// time is set when the result flags a bonus during a battle period. A Google Play Games
    /// achievement unlocks once the dungeon counts as cleared.
    /// </summary>
    public void SaveResult()
    {
        if (resultModel == null)
        {
            return;
        }
        UserManager um = UserManager.Instance;
        if (resultModel.gainLv > 0)
        {
            GameManager.Instance.UpdateUserRTData = true;
        }
        if (!um.IsClearDungeon(1000008) && DungeonId == 1000008 && FloorId == 2000023)
        {
            Partytrack.sendEvent(24295);
        }
        um.SetCoin(resultModel.coin);
        um.SetStone(resultModel.mstone);
        um.SetVsTicket(resultModel.bTicket);
        um.SetSlate(resultModel.slate);
        um.LevelUp(resultModel.lv, resultModel.exp, resultModel.staMax, resultModel.costMax, resultModel.upExp[resultModel.gainLv], resultModel.upExp[resultModel.gainLv + 1]);
        um.ClearFloor(DungeonId, FloorId, resultModel.nDungId, resultModel.nFid);

        if (resultModel.bpBonusFlg != 0 && UserManager.Instance.IsBattlePeriod())
        {
            var endDateTime = (GameUtility.ParseDate(resultModel.bpBonusEnd));
            GameManager.Instance.SetBpFeverTime(endDateTime, UserManager.Instance.BattleEndAt);
        }
        if (um.IsClearDungeon(DungeonId) && GooglePlayGamesManager.Instance.Authenticated)
        {
            string arch = GooglePlayGamesManager.Instance.GetAchievementID(DungeonId);
            if (!string.IsNullOrEmpty(arch))
            {
                GooglePlayGamesManager.Instance.UnlockAchievement(arch);
            }
        }
    }

    /// <summary>
    /// Bit 1 of bonusFlg, or a class-up, marks a battle bonus, and bit 2 ends the fever. The bet
    /// outcome comes from useStone and the recorded battle result.
    /// </summary>
    void SetBattleResultData(WWWOperation op)
    {
        battleResultModel = op.GetVals<BattleResultModel>();
        if ((battleResultModel.bonusFlg & 1) != 0)
        {
            GameManager.Instance.HasBattleBonus = true;
        }
        if (IsClassUp())
        {
            GameManager.Instance.HasBattleBonus = true;
        }
        if ((battleResultModel.bonusFlg & 2) != 0)
        {
            GameManager.Instance.FinishBpFever();
        }
        if (battleResultModel.useStone == 0)
        {
            GameManager.Instance.BetStoneBattleResult = GameManager.BetStoneResultType.NoBet;
        }
        else if (battleResult == GameUtility.BattleResult.Win)
        {
            GameManager.Instance.BetStoneBattleResult = GameManager.BetStoneResultType.WonWithBet;
        }
        else
        {
            GameManager.Instance.BetStoneBattleResult = GameManager.BetStoneResultType.LoseWithBet;
        }
    }

    /// <summary>
    /// IsNewUnit is checked before UpdateBook for each unit, so a unit counts as new only if it was
    /// unknown before this result.
    /// </summary>
    public void AddUnitBattleResult()
    {
        if (battleResultModel == null)
        {
            return;
        }
        UserManager um = UserManager.Instance;
        UserModel user = um.User;
        if (battleResultModel.units != null)
        {
            for (int i = 0, num = battleResultModel.units.Length; i < num; i++)
            {
                battleResultModel.units[i].IsNew = um.IsNewUnit(battleResultModel.units[i].mid);
                um.UpdateBook(battleResultModel.units[i].mid, GameUtility.BookStatus.Geted);
                user.AddUnit(battleResultModel.units[i]);
                MenuManager.Instance.NewUnitAdd(battleResultModel.units[i].muid);
            }
        }
    }

    /// <summary>
    /// Applies battle points, currencies and drugs, then the guild battle class and points. The
    /// ranking points are posted to a Google Play Games leaderboard when the user is signed in.
    /// </summary>
    public void SaveBattleResult()
    {
        if (battleResultModel == null)
        {
            return;
        }
        UserManager um = UserManager.Instance;
        um.SetPoint(battleResultModel.point);
        um.SetCoin(battleResultModel.coin);
        um.SetVsTicket(battleResultModel.bTicket);
        um.SetStaDrug(battleResultModel.staDrug);
        um.SetApDrug(battleResultModel.apDrug);
        GuildUserModel gum = GuildManager.Instance.User;
        gum.SetBattleResult(battleResultModel.bClass, battleResultModel.avblBPoint, battleResultModel.rgeBPoint);
        if (GooglePlayGamesManager.Instance.Authenticated)
        {
            GooglePlayGamesManager.Instance.PostLeaderboard("LEADERBOARD_ID_PLACEHOLDER", battleResultModel.rgeBPoint);
        }
    }

    /// <summary>
    /// Also reached from WWWFailed, so a failed GVM finish still applies missions when a result
    /// came back.
    /// </summary>
    void SetGvmResultData(WWWOperation op)
    {
        this.gvmResultModel = op.GetVals<GvmResultModel>();
        if (this.gvmResultModel == null)
        {
            return;
        }

        if (this.gvmResultModel.misClear != null)
        {
            UserAchievedMisModel[] models = new UserAchievedMisModel[gvmResultModel.misClear.Length];
            for (int i = 0; i < models.Length; ++i)
            {
                models[i] = new UserAchievedMisModel(gvmResultModel.misClear[i], GameUtility.ParseDate(WWWManager.Instance.Now));
            }
            UserManager.Instance.AchieveMission(models);
        }
    }

    /// <summary>
    /// Applies missions from a multiplayer quit result, with one date string shared by all of them.
    /// </summary>
    void SetQuitResultData(WWWOperation op)
    {
        MpQuitDungeonResultModel model = op.GetVals<MpQuitDungeonResultModel>();
        if (model == null)
        {
            return;
        }
        if (model.misClear != null)
        {
			string dateStr = GameUtility.ParseDate(WWWManager.Instance.Now);
            UserAchievedMisModel[] models = new UserAchievedMisModel[model.misClear.Length];
            for (int i = 0; i < models.Length; ++i)
            {
                models[i] = new UserAchievedMisModel(model.misClear[i], dateStr);
            }
            UserManager.Instance.AchieveMission(models);
        }
    }

    /// <summary>
    /// Updates the guild AP purchase, AP recovery time and monster HP from the GVM result.
    /// </summary>
    public void SaveGvmResult()
    {
        if (this.gvmResultModel == null)
        {
            return;
        }
        GuildManager.Instance.SetApPur(this.gvmResultModel.apPur);
        GuildManager.Instance.UpdateAp(this.gvmResultModel.apRecTime);
        GuildManager.Instance.SetGvmMonsterHp(this.gvmResultModel.hp);
    }

    public bool HasBpFeverStarted()
    {
        if (resultModel == null)
        {
            return false;
        }
        if (resultModel.bpBonusFlg != 0)
        {
            return true;
        }
        return false;
    }

    public bool IsClassUp()
    {
        if (battleResultModel == null)
        {
            return false;
        }
        return 0 < battleResultModel.upClv;
    }

    /// <summary>
    /// Only the ids change; a FloorModel that is already cached stays until DungeonModel is
    /// assigned again.
    /// </summary>
    public void SetDungeonFloor(int dungeonId, int floorId)
    {
        this.dungeonId = dungeonId;
        this.floorId = floorId;
    }

    /// <summary>
    /// Cancellation leaves all state unchanged.
    /// </summary>
    public void WWWCancel(WWWOperation op)
    {
    }

    /// <summary>
    /// Only the finish-fight and finish-GVM operations have failure handling; other operations are
    /// ignored.
    /// </summary>
    public void WWWFailed(WWWOperation op)
    {
        Type opType = op.GetType();
        Type[] opTypes = {
            typeof(WWWFinishFightOperation),
            typeof(WWWFinishGvmOperation),
        };
        SetDataHandler[] handlers = {
            new SetDataHandler(this.SetFightExpectData),
            new SetDataHandler(this.SetGvmResultData),
        };

        for (int i = 0; i < opTypes.Length; ++i)
        {
            if (opType == opTypes[i])
            {
                SetDataHandler handler = handlers[i];
                if (handler != null)
                {
                    handler(op);
                }
                break;
            }
        }
    }

    /// <summary>
    /// A failed finish-fight request records the bet outcome as ExceptWithBet.
    /// </summary>
    public void SetFightExpectData(WWWOperation op)
    {
        GameManager.Instance.BetStoneBattleResult = GameManager.BetStoneResultType.ExceptWithBet;
    }

    /// <summary>
    /// ターン開始時に、GamePlayManager内のデータからセンドデータを生成
    /// </summary>
    /// <returns>センドデータのjsonの文字列</returns>
    public string ToSendString()
    {
        // Unlike SEND_ToString, the player part always comes first, and the enemy part is appended
        // only when the enemy sender has monsters. Results look like [{"total_points":3}] or
        // [{"total_points":3},{"total_points":0,"monsters":[...]}].
        var sndSkl = new StringBuilder(2048);
        var aw_char = new StringBuilder(2048);

        awakenSender[0].ToSendString(sndSkl);
        if (awakenSender[1].ToSendString(aw_char))
        {
            sndSkl.AppendFormat(",{0}", aw_char.ToString());
        }
        aw_char.Length = 0;
        aw_char.AppendFormat("[{0}]", sndSkl.ToString());

        return aw_char.ToString();
    }

    /// <summary>
    /// Every read first refreshes the value from the callbacks.
    /// </summary>
    public int MpPlayersHpPer
    {
        get
        {
            this.UpdateMpPlayersHpPer();
            return this.mpPlayersHpPer;
        }
    }

    /// <summary>
    /// The max HP is captured and saved once, the first time it is zero and a callback exists. The
    /// percent is hp * 100 / max, truncated and clamped to 1..100: 350 of 1200 gives 29, and 0
    /// gives 1.
    /// </summary>
    public void UpdateMpPlayersHpPer()
    {
        if (this.mpPlayersTotalMaxHp == 0 && this.GetMpPlayersTotalMapHpCallback != null)
        {
            this.mpPlayersTotalMaxHp = this.GetMpPlayersTotalMapHpCallback();
            SaveManager.Instance.SaveResume(this.mpPlayersTotalMaxHp, "mpPlayersTotalMaxHp");
        }
        if (this.mpPlayersTotalMaxHp != 0 && this.GetMpPlayersTotalHpCallback != null)
        {
            int hp = this.GetMpPlayersTotalHpCallback();
            this.mpPlayersHpPer = (int)((float)(hp * DEFAULT_YELL_ATK_RATE) / this.mpPlayersTotalMaxHp);
            this.mpPlayersHpPer = (this.mpPlayersHpPer <= 0) ? 1 : (this.mpPlayersHpPer > DEFAULT_YELL_ATK_RATE) ? DEFAULT_YELL_ATK_RATE : this.mpPlayersHpPer;
        }
    }

    public DateTime MpBattleStartTime
    {
        get { return this.mpBattleStartTime; }
    }

    /// <summary>
    /// Stamps the server time and passes it to MpManager's ticker when MpManager exists.
    /// </summary>
    public void SetMpBattleStartTime()
    {
        this.mpBattleStartTime = WWWManager.Instance.Now;

        if (!MpManager.IsNullInstance)
        {
            MpManager.Instance.SetTickerCheckTime(this.mpBattleStartTime);
        }
    }

    /// <summary>
    /// Assigning a gauge immediately applies the saved yell point to it.
    /// </summary>
    public YellGaugeViewController YellGauge
    {
        get { return this.mpYellGauge; }
        set
        {
            this.mpYellGauge = value;
            this.mpYellGauge.SetPoint(this.resumeYellPoint, false);
        }
    }

    /// <summary>
    /// Records the send time so that yellString reports it until confirmed, and clears the received
    /// flag. If the master data lacks the selected yell id, the id is repaired. The id is then
    /// added to yellSentIds.
    /// </summary>
    public void SendYell(MpBattlerController[] battlers)
    {
        this.m_last_yell_time = WWWManager.Instance.Now;
        this.YellRecvFlag = false;

        MpYellMasterModel model = MasterManager.Instance.GetYell(MpManager.Instance.selectedYellId);
        if (model == null)
        {
            MpManager.Instance.FixSelectedYellZeroID();
        }
        this.AddYellSentId(MpManager.Instance.selectedYellId);
    }

    /// <summary>
    /// A pending time no later than the last confirmed send counts as sent; MinValue, set by
    /// SucceedSentYell, always counts.
    /// </summary>
    private bool IsYellSent
    {
        get { return this.m_last_yell_time <= this.m_yell_date.m_last_succeed; }
    }

    /// <summary>
    /// Reading this marks the pending time as reserved in m_yell_date and returns it formatted; it
    /// is empty when nothing is pending.
    /// </summary>
    public string yellString
    {
        get
        {
            if (this.IsYellSent)
            {
                return string.Empty;
            }
            this.m_yell_date.m_last_reserved = this.m_last_yell_time;
            return GameUtility.DateTimeToYYMMDDhhmmss(this.m_last_yell_time);
        }
    }

    /// <summary>
    /// Confirms the reserved send time and clears the pending time.
    /// </summary>
    public void SucceedSentYell()
    {
        this.m_yell_date.FlushSucceedTime();
        this.m_last_yell_time = DateTime.MinValue;
    }

    /// <summary>
    /// Coroutine run at the start of a player turn in multiplayer. It collects yells received since
    /// the last read index, keeps the latest per sender and counts them by yell id. It then plays
    /// the gauge effect, applies each yell type to the player units, clears the counts and calls
    /// whenEnd. Attack-up is reset to 100 first, so it lasts only until the next call.
    /// </summary>
    public IEnumerator RecvYell(UnitRootController unitRoot, MpBattlerRootController battlerRoot, Action whenEnd)
    {
        yellAtkUpRate = DEFAULT_YELL_ATK_RATE;

        List<MpManager.GotYellData> yellList = MpManager.Instance.YellList;
        if (yellList.Count > 0)
        {
            int readIndex = MpManager.Instance.YellListReadIndex;
            for (int i = readIndex, num = yellList.Count; i < num; i++)
            {
                MpManager.GotYellData data = yellList[i];
                // Yells from users who are not current battlers are skipped but still count as
                // read.
                if (!battlerRoot.HasBattler(data.uid))
                {
                    continue;
                }
                if (this.listRecvYellData != null)
                {
                    bool foundData = false;
                    for (int j = 0; j < this.listRecvYellData.Count; j++)
                    {
                        if (this.listRecvYellData[j].uid == data.uid)
                        {
                            this.listRecvYellData[j] = data;
                            foundData = true;
                            break;
                        }
                    }
                    if (!foundData)
                    {
                        this.listRecvYellData.Add(data);
                    }
                }
                this.YellRecvFlag = true;
            }

            if (this.listRecvYellData != null && this.dicRecvYellCount != null)
            {
                for (int i = 0; i < this.listRecvYellData.Count; i++)
                {
                    MpManager.GotYellData data = this.listRecvYellData[i];
                    if (this.dicRecvYellCount.ContainsKey(data.yell_id))
                    {
                        this.dicRecvYellCount[data.yell_id]++;
                    }
                    else
                    {
                        this.dicRecvYellCount.Add(data.yell_id, 1);
                    }
                    battlerRoot.AddYellData(data);
                }
                this.listRecvYellData.Clear();
            }
            // Advancing the read index to the end of the list makes each received yell handled
            // only once.
            MpManager.Instance.YellListReadIndex = yellList.Count;
        }

        if (this.dicRecvYellCount != null && 0 < this.dicRecvYellCount.Count)
        {
            // Waits up to half a second for a running gauge effect, so the two effects do not
            // overlap.
            if (YellGauge.IsPlayingEffect)
            {
                float elapsedTime = 0f;
                float maxWaitTime = 0.5f;
                while (YellGauge.IsPlayingEffect && elapsedTime < maxWaitTime)
                {
                    yield return null;
                    elapsedTime += Time.deltaTime;
                }
            }
            Vector3 from = new Vector3(180, 400, 100);
            Vector3 to = new Vector3(0, 0, from.z);
            YellGauge.PlayYellEffect(false, from, to);
            yield return new WaitForSeconds(0.5f);

            List<UnitController> units = unitRoot.GetPlayerUnits(false, false);
            foreach (int yellId in dicRecvYellCount.Keys)
            {
                MpYellMasterModel model = MasterManager.Instance.GetYell(yellId);
                if (model == null)
                {
                    continue;
                }
                // The count picks the effect step, capped at the last step: three heals with a
                // two-step table use effects[1].
                int yellCount = dicRecvYellCount[yellId];
                if (yellCount > model.effects.Length)
                {
                    yellCount = model.effects.Length;
                }
                int effect = model.effects[yellCount - 1];
                switch ((YellType)model.type)
                {
                case YellType.Heal:
                    for (int i = 0; i < units.Count; i++)
                    {
                        units[i].ReceiveRecovery(new Dmg(effect), GameUtility.DamageType.MaxHpPercent, false, true, -1, true);
                    }
                    yield return new WaitForSeconds(1f);
                    break;
                case YellType.AttackUp:
                    yellAtkUpRate = effect;
                    for (int i = 0; i < units.Count; i++)
                    {
                        units[i].PlayEffect(GameFactory.Instance.CreateBuffEffect(BuffType.AtkUp), Vector3.zero, 0, UnitController.layer1);
                    }
                    yield return new WaitForSeconds(1f);
                    break;
                case YellType.SkillBoost:
                    for (int i = 0; i < units.Count; i++)
                    {
                        units[i].AddSkillTurn(-effect, false);
                    }
                    yield return new WaitForSeconds(1f);
                    break;
                case YellType.DebuffTurnDec:
                    if (effect > 0)
                    {
                        // エフェクトを作る前にステータスを更新すると、ターン数が0になっていることでエフェクトが出なくなってしまう
                        var listDebuff = SkillController.GetDebuffList();
                        if (this.listDebuffDecEffects == null)
                        {
                            this.listDebuffDecEffects = new List<EffectController>();
                        }
                        if (this.listDebuffDecEffects != null)
                        {
                            this.listDebuffDecEffects.Clear();
                            for (int i = 0; i < units.Count; i++)
                            {
                                units[i].ShowDecBindArrowEffect(this.listDebuffDecEffects);
                                units[i].ShowDecDebuffEffect(listDebuff, this.listDebuffDecEffects);
                            }
                            if (0 < this.listDebuffDecEffects.Count)
                            {
                                yield return new WaitForSeconds(1.5f);
                                
                                for (int i = 0; i < this.listDebuffDecEffects.Count; i++)
                                {
                                    GameFactory.Instance.DestroyEffect(this.listDebuffDecEffects[i].gameObject);
                                }
                                this.listDebuffDecEffects.Clear();
                            }
                        }
                        for (int i = 0; i < units.Count; i++)
                        {
                            units[i].DecBindArrow(effect * 2); // 天罰はターンが2ずつ減る
                            units[i].DecDebuff(listDebuff, effect);
                        }
                    }
                    break;
                case YellType.TPBoost:
                    if (GamePlayManager.Instance.HasAwakenUnit(GameUtility.UnitStand.Player))
                    {
                        // Applies only when the player side has an awakened unit. TP gained is
                        // four times the yell effect plus the party's soul TP, for example (5 + 3)
                        // * 4 = 32, dropped at the unit root's position.
                        int partySoulTp = unitRoot.GetPartySoulTP(GameUtility.UnitStand.Player);
                        int tp = (effect + partySoulTp) * 4;
                        Vector3 pos = unitRoot.gameObject.transform.position;
                        unitRoot.DropAwakenPtAction(GameUtility.UnitStand.Player, tp, pos.x, pos.y);
                        yield return new WaitForSeconds(1f);
                    }
                    break;
                default:
                    break;
                }
            }
            dicRecvYellCount.Clear();
        }
        whenEnd.SafeInvoke();
    }
        
    /// <summary>
    /// Computed once and cached. Each factor is at least 1, so the product is too, and it stays
    /// cached until InitBreak sets it to 0. Example: level 80 gives 1.5, deck cost 120 gives 1.5
    /// and two areas give 2, so 1.5 * 1.5 * 2 = 4.5.
    /// </summary>
    public float YellFixedRate
    {
        get
        {
            if (this.yellFixedRate <= 0f)
            {
                // LV      RATE
                // 0-50    2.0
                // 51-100  1.5
                // 101-    1.0

                float Lv;
                int intLv = UserManager.Instance.User.Lv;
                if (intLv <= 50) {
                    Lv = 2.0f;
                } else if (intLv <= 100) {
                    Lv = 1.5f;
                } else {
                    Lv = 1.0f;
                }


                // キャラのCOST   RATE
                // 0-50   2.0
                // 51-100  1.75
                // 101-150  1.5
                // 151-200  1.25
                // 200-     1.0
                
                float totalCost = 0.0f;
                int TotalCost = 0;
                
                // キャラに割り当てられたCOSTの集計
                var units = UserManager.Instance.User.Deck.ActiveDeck;
                for (int idx = 0; idx < units.Length; ++idx)
                {
                    var user_unit = UserManager.Instance.User.GetUnit(units[idx]);
                    if (user_unit != null) {
                        TotalCost += user_unit.Cost;
                    }
                }
                    
                // COSTによる係数の決定
                if (TotalCost > 200) {
                    totalCost = 1.0f;
                } else if (TotalCost > 150) {
                    totalCost = 1.25f;
                } else if (TotalCost > 100) {
                    totalCost = 1.5f;
                } else if (TotalCost >  50) {
                    totalCost = 1.75f;
                } else if (TotalCost >  0) {
                    totalCost = 2.0f;
                } else {
                    totalCost = 1.0f;   // パーティを設定していない場合は適用なし
                }


                // フィールドの層による係数の決定
                //  1層:4
                // 2層:2
                // 3層:1.5
                // 4層以上:1
                float areaNumFix = 1.0f;
                switch(this.AreaNum){
                    case 1:
                        areaNumFix = 4.0f;
                        break;
                    case 2:
                        areaNumFix = 2.0f;
                        break;
                    case 3:
                        areaNumFix = 1.5f;
                        break;
                    default:
                        areaNumFix = 1.0f;
                        break;
                }

                this.yellFixedRate = Lv * totalCost * areaNumFix;

            }

            return this.yellFixedRate;
        }
    }

    // エールの吸い過ぎをさせないためのフラグ
    private bool YellAttackHitFlag
    {
        get { return GetGenericFlags(1); }
        set { SetGenericFlags(1, value); }
    }
    /// <summary>
    /// These flags are bits 1, 2 and 4 of generic_flags. Because generic_flags is saved with the
    /// resume data, the once-per-turn limits hold across a resume.
    /// </summary>
    private bool YellSkillFlag
    {
        get { return GetGenericFlags(2); }
        set { SetGenericFlags(2, value); }
    }
    public bool YellRecvFlag
    {
        get { return GetGenericFlags(4); }
        set { SetGenericFlags(4, value); }
    }

    /// <summary>
    /// Each player turn allows one attack-hit gain and one skill-use gain again.
    /// </summary>
    public void YellStartTurnAction()
    {
        this.YellAttackHitFlag = false;
        this.YellSkillFlag = false;
    }

    /// <summary>
    /// Player skills count unless their exact type is SkillChargeController.
    /// </summary>
    public void YellGainSkillUsePoint(GameUtility.UnitStand stand, SkillController skillCtl)
    {
        if (UnityUtility.isPlayer(stand) && skillCtl.GetType() != typeof(SkillChargeController))
        {
            this.YellGainPoint(MpUtility.YellGainType.SkillUse);
        }
    }

    /// <summary>
    /// Gives no points outside multiplayer or without a gauge. Each event has base points, boosted
    /// by 1.5 when the gauge's yell type matches it. Attack hits and skill use count only once per
    /// turn.
    /// </summary>
    public void YellGainPoint(MpUtility.YellGainType type)
    {
        if (!this.IsMpMode || this.YellGauge == null)
        {
            return;
        }

        int pt = 0;
        float rate = 1.0f;
        switch (type)
        {
        case MpUtility.YellGainType.AreaClear:
            pt = 20;
            break;
        case MpUtility.YellGainType.EnemyKill:
            pt = 6;
            break;
        case MpUtility.YellGainType.TurnPassed:
            if (YellGauge.YellType == YellType.Heal)
            {
                rate = 1.5f;
            }
            pt = 2;
            break;
        case MpUtility.YellGainType.AttackHit:
            // エールの吸い過ぎをさせないためのフラグで処理
            if (this.YellAttackHitFlag)
            {
                return;
            }
            this.YellAttackHitFlag = true;
            if (YellGauge.YellType == YellType.AttackUp)
            {
                rate = 1.5f;
            }
            pt = 2;
            break;
        case MpUtility.YellGainType.SkillUse:
            // エールの吸い過ぎをさせないためのフラグで処理
            if (this.YellSkillFlag)
            {
                return;
            }
            this.YellSkillFlag = true;
            if (YellGauge.YellType == YellType.SkillBoost)
            {
                rate = 1.5f;
            }
            pt = 4;
            break;
        case MpUtility.YellGainType.ItemGet:
            pt = 4;
            break;
        default:
            return;
        }

        // 回収されたら回収した人数分だけ加算
        int adjustPoint = (int)(pt * rate * this.YellFixedRate * (this.YellRecvFlag ? 1.25f : 1f));
        this.YellGauge.AddPoint(adjustPoint, true, rate > 1f);
    }

    /// <summary>
    /// Attack-up as a multiplier, 1.0 when there is no boost.
    /// </summary>
    public double YellAtkUpRate
    {
        get { return this.yellAtkUpRate / 100d; }
    }

    public List<int> YellSentIds
    {
        get { return this.yellSentIds; }
    }

    /// <summary>
    /// Duplicates are kept, one entry per sent yell.
    /// </summary>
    private void AddYellSentId(int id)
    {
        if (this.yellSentIds == null)
        {
            this.yellSentIds = new List<int>(8);
        }
        this.yellSentIds.Add(id);
    }

    public List<int> YellRecvIds
    {
        get { return this.yellRecvIds; }
    }

    public void AddYellRecvId(int id)
    {
        if (this.yellRecvIds == null)
        {
            this.yellRecvIds = new List<int>(8);
        }
        this.yellRecvIds.Add(id);
    }

    public List<int> BattlerMids
    {
        get { return this.battlerMids; }
    }

    /// <summary>
    /// Ignores non-positive mids and mids already listed.
    /// </summary>
    public void AddBattlerMids(int mid)
    {
        if (mid <= 0 || (this.battlerMids != null && this.battlerMids.Contains(mid)))
        {
            return;
        }
        if (this.battlerMids == null)
        {
            this.battlerMids = new List<int>(8);
        }
        this.battlerMids.Add(mid);
    }

    /// <summary>
    /// A dungeon with an empty name counts as generated; DungeonModel is read without a null check.
    /// </summary>
    private bool IsAutoGenerateDungeon
    {
        get { return string.IsNullOrEmpty(this.DungeonModel.name); }
    }

    public double EnemyBoostHp
    {
        get { return this.enemyBoostHp; }
    }

    public double EnemyBoostAtk
    {
        get { return this.enemyBoostAtk; }
    }

    public double EnemyBoostDmg
    {
        get { return this.enemyBoostDmg; }
    }

    public bool IsEnemyBoostUpdated
    {
        get { return this.isEnemyBoostUpdated; }
        set { this.isEnemyBoostUpdated = value; }
    }

    /// <summary>
    /// Multiplies the map-complete and play rates. Outside fortresses, a generated dungeon also
    /// scales HP by AreaIndex + 1, and attack and damage by the rank table cell. Example: rank 3,
    /// area index 2, HP rates 1.5 and 1.2 give 1.8 * 3 = 5.4 HP, and attack is multiplied by 1.7
    /// from the table. The cached explanation is cleared.
    /// </summary>
    public void UpdateEnemyBoost()
    {
        this.enemyBoostHp = this.mapCompleteRateHp * this.dungeonPlayRateHp;
        this.enemyBoostAtk = this.mapCompleteRateAtk * this.dungeonPlayRateAtk;
        this.enemyBoostDmg = this.mapCompleteRateDmg * this.dungeonPlayRateDmg;

        if (!this.isFortress && this.IsAutoGenerateDungeon)
        {
            this.enemyBoostHp *= (this.AreaIndex + 1);
            int rankIndex = this.dungeonRank - 1;
            int areaIndex = this.AreaIndex;
            if (this.dungeonRankTableAtk != null && rankIndex < this.dungeonRankTableAtk.GetLength(0) && areaIndex < this.dungeonRankTableAtk.GetLength(1))
            {
                this.enemyBoostAtk *= this.dungeonRankTableAtk[rankIndex, areaIndex];
            }
            if (this.dungeonRankTableDmg != null && rankIndex < this.dungeonRankTableDmg.GetLength(0) && areaIndex < this.dungeonRankTableDmg.GetLength(1))
            {
                this.enemyBoostDmg *= this.dungeonRankTableDmg[rankIndex, areaIndex];
            }

        }

        this.enemyBoostExplain = string.Empty;
        this.isEnemyBoostUpdated = true;
    }

    /// <summary>
    /// Built on demand in the shared builder and cached until UpdateEnemyBoost clears it. Each line
    /// picks a prefix by whether its value is above or below 1; the damage line uses the two
    /// prefixes the other way round from the attack and HP lines.
    /// </summary>
    public string EnemyBoostExplain
    {
        get
        {
            if (UnityUtility.IsNullOrEmpty(this.enemyBoostExplain))
            {
                this.sbBonusExplain.Length = 0;
                string incStr = (1d < enemyBoostAtk) ? "^39" : (enemyBoostAtk < 1d) ? "^20" : string.Empty;
                sbBonusExplain.AppendFormat("^15{0}{1}の攻撃力が{2}{3:0.###}倍", "敵", "モンスター", incStr, enemyBoostAtk);
                sbBonusExplain.Append("\n");
                incStr = (1d < enemyBoostHp) ? "^39" : (enemyBoostHp < 1d) ? "^20" : string.Empty;
                sbBonusExplain.AppendFormat("^15{0}{1}のHPが{2}{3:0.###}倍", "敵", "モンスター", incStr, enemyBoostHp);
                sbBonusExplain.Append("\n");
                incStr = (1d < enemyBoostDmg) ? "^20" : (enemyBoostDmg < 1d) ? "^39" : string.Empty;
                sbBonusExplain.AppendFormat("^15{0}{1}が受けるダメージ{2}{3:0.###}倍", "敵", "モンスター", incStr, enemyBoostDmg);

                enemyBoostExplain = sbBonusExplain.ToString();
            }
            return this.enemyBoostExplain;
        }
    }

    public int BattlerBonusCount
    {
        get { return this.battlerBonusCount; }
    }

    /// <summary>
    /// When the index is out of range or there is no bonus data, attack and damage read 1 and the
    /// skill chance reads 0.
    /// </summary>
    public double GetBattlerBonus(int effType)
    {
        if (this.battlerBonus != null && 0 <= effType && effType < this.battlerBonus.Length)
        {
            return this.battlerBonus[effType];
        }
        return (2 == effType) ? 0d : 1d;
    }

    /// <summary>
    /// Multiplayer only. The count, clamped to 1..20, picks row count - 1 of three tables: five
    /// battlers give attack 3.0, damage taken 0.70 and a 30 percent skill chance. The explanation
    /// is cleared so it is rebuilt.
    /// </summary>
    private void SetupBattlerBonus()
    {
        if (!this.isMpMode)
        {
            return;
        }

        this.IsBattlerBonusUpdated = true;
        this.battlerBonusExplain = string.Empty;

        if (this.battlerBonus == null)
        {
            this.battlerBonus = new double[3];
        }
        if (this.battlerBonus == null)
        {
            return;
        }

        int key = battlerBonusCount;
        key = (key <= 0) ? 1 : (key <= 20) ? key : 20;
        double[] attackRate = { 1d, 1.5d, 2d, 2.5d, 3d, 3.5d, 4d, 4.5d, 4.7d, 4.9d, 5.1d, 5.2d, 5.3d, 5.4d, 5.5d, 5.6d, 5.7d, 5.8d, 5.9d, 6d, };
        this.battlerBonus[0] = attackRate[key - 1];
        double[] damageRate = { 1d, 0.85d, 0.80d, 0.75d, 0.70d, 0.65d, 0.60d, 0.55d, 0.53d, 0.51d, 0.49d, 0.48d, 0.47d, 0.46d, 0.45d, 0.44d, 0.43d, 0.42d, 0.41d, 0.40d, };
        this.battlerBonus[1] = damageRate[key - 1];
        double[] skillRate = { 0d, 15d, 20d, 25d, 30d, 35d, 40d, 45d, 47d, 49d, 51d, 52d, 53d, 54d, 55d, 56d, 57d, 58d, 59d, 60d, };
        this.battlerBonus[2] = skillRate[key - 1];
    }

    /// <summary>
    /// Outside multiplayer the count goes back to 1 and the bonus array is dropped, so
    /// GetBattlerBonus returns neutral values.
    /// </summary>
    private void ClearBattlerBonus()
    {
        this.battlerBonusCount = 1;
        this.battlerBonus = null;
    }

    public bool IsBattlerBonusUpdated
    {
        get { return this.isBattlerBonusUpdated; }
        set { this.isBattlerBonusUpdated = value; }
    }

    /// <summary>
    /// Lists only the non-neutral bonuses, one per line, and falls back to a fixed no-bonus
    /// message. Cached until SetupBattlerBonus or InitMpParameters clears it.
    /// </summary>
    public string BattlerBonusExplain
    {
        get
        {
            if (UnityUtility.IsNullOrEmpty(this.battlerBonusExplain))
            {
                bool addLine = false;
                this.sbBonusExplain.Length = 0;
                double bonusValue = GetBattlerBonus(0);
                if (bonusValue != 1d)
                {
                    sbBonusExplain.AppendFormat("^15{0}{1}の攻撃力が{2}{3:0.###}倍", "味方", "モンスター",  "^39", bonusValue);
                    addLine = true;
                }
                bonusValue = GetBattlerBonus(1);
                if (bonusValue != 1d)
                {
                    if (addLine)
                    {
                        sbBonusExplain.Append("\n");
                    }
                    string incStr = (1d < bonusValue) ? "^20" : (bonusValue < 1d) ? "^39" : string.Empty;
                    sbBonusExplain.AppendFormat("^15{0}{1}が受けるダメージ{2}{3:0.###}倍", "味方", "モンスター", incStr, bonusValue);
                    addLine = true;
                }
                bonusValue = GetBattlerBonus(2);
                if (bonusValue != 0d)
                {
                    if (addLine)
                    {
                        sbBonusExplain.Append("\n");
                    }
                    sbBonusExplain.AppendFormat("^15ターン開始時、^39{0}%^15の確率でスキルターン短縮", Mathf.RoundToInt((float)bonusValue));
                    addLine = true;
                }

                battlerBonusExplain = sbBonusExplain.ToString();

                if (UnityUtility.IsNullOrEmpty(this.battlerBonusExplain))
                {
                    this.battlerBonusExplain = "現在協力者ボーナスはありません。";
                }
            }
            return this.battlerBonusExplain;
        }
    }

    /// <summary>
    /// Sets up the multiplayer difficulty inputs. For non-fortress maps the rank comes from the map
    /// node numbered MapPathId modulo 1000, so 12034 gives node 34. The play count comes from
    /// MpManager's status, floored at 0. Missing success and failure counts become 0, then the rank
    /// tables and the map-complete and play rates are computed.
    /// </summary>
    private void InitMpParameters()
    {
        int playCount = 0;
        this.dungeonRank = 1;
        MpManager mpm = MpManager.Instance;
        if (mpm != null)
        {
            if (!this.isFortress && mpm.fmmap != null)
            {
                int nodeId = GameManager.Instance.MapPathId % 1000;
                FmMapData.NodeEmpty node = (FmMapData.NodeEmpty)mpm.fmmap.GetNodeBase(FmNodeInfo.eNodeType.Empty, nodeId);
                if (node != null)
                {
                    this.dungeonRank = node.m_rank;
                }
            }

            if (mpm.mp_status != null)
            {
                playCount = mpm.mp_status.complete;
            }
            if (playCount < 0)
            {
                playCount = 0;
            }
        }

        if (this.dungeonSucceed == -1)
        {
            this.dungeonSucceed = 0;
        }
        if (this.dungeonFailed == -1)
        {
            this.dungeonFailed = 0;
        }

        // Rows are ranks 1 to 8 and columns are areas 1 to 5; attack rises with both.
        this.dungeonRankTableAtk = new double[8, 5]
        {
            {
                1d,
                1.25d,
                1.5d,
                1.75d,
                2d
            },
            {
                1d,
                1.3d,
                1.6d,
                1.9d,
                2.2d
            },
            {
                1d,
                1.35d,
                1.7d,
                2.05d,
                2.4d
            },
            {
                1d,
                1.4d,
                1.8d,
                2.2d,
                2.6d
            },
            {
                1d,
                1.45d,
                1.9d,
                2.35d,
                2.8d
            },
            {
                1d,
                1.5d,
                2d,
                2.5d,
                3d
            },
            {
                1d,
                1.55d,
                2.1d,
                2.65d,
                3.2d
            },
            {
                1d,
                1.6d,
                2.2d,
                2.8d,
                3.4d
            }
        };

        // Damage taken is unchanged for ranks 1 to 4, and from rank 5 on it falls with the area.
        this.dungeonRankTableDmg = new double[8, 5]
        {
            {
                1d,
                1d,
                1d,
                1d,
                1d
            },
            {
                1d,
                1d,
                1d,
                1d,
                1d
            },
            {
                1d,
                1d,
                1d,
                1d,
                1d
            },
            {
                1d,
                1d,
                1d,
                1d,
                1d
            },
            {
                0.9d,
                0.8d,
                0.7d,
                0.6d,
                0.5d
            },
            {
                0.8d,
                0.7d,
                0.6d,
                0.5d,
                0.4d
            },
            {
                0.7d,
                0.6d,
                0.5d,
                0.4d,
                0.3d
            },
            {
                0.6d,
                0.5d,
                0.4d,
                0.3d,
                0.2d
            }
        };

        // Map-complete HP on non-fortress maps is 1.4 after one play plus 0.1 per further play,
        // for example 1.9 at six, and 2 from seven plays on; fortresses stay at 1.
        this.mapCompleteRateHp = 1d;
        if (!this.isFortress)
        {
            if (playCount >= 7)
            {
                this.mapCompleteRateHp = 2d;
            }
            else if (0 < playCount)
            {
                this.mapCompleteRateHp = 1.4 + ((playCount - 1) * 0.1);
            }
        }

        // Attack starts at 1.5 and rises by 0.25 per play, giving 2.75 at six and 3 from seven on,
        // on fortress and non-fortress maps alike.
        this.mapCompleteRateAtk = 1d;
        if (playCount >= 7)
        {
            this.mapCompleteRateAtk = 3d;
        }
        else if (0 < playCount)
        {
            this.mapCompleteRateAtk = 1.5 + ((playCount - 1) * 0.25);
        }

        // Damage taken falls by 0.05 per play. Fortresses go from 0.5 to 0.25 at six plays and 0.2
        // from seven; other maps go from 0.8 to 0.55 and then 0.5.
        this.mapCompleteRateDmg = 1d;
        if (this.isFortress)
        {
            if (playCount >= 7)
            {
                this.mapCompleteRateDmg = 0.2d;
            }
            else if (0 < playCount)
            {
                this.mapCompleteRateDmg = 0.5 - ((playCount - 1) * 0.05);
            }
        }
        else if (playCount >= 7)
        {
            this.mapCompleteRateDmg = 0.5d;
        }
        else if (0 < playCount)
        {
            this.mapCompleteRateDmg = 0.8 - ((playCount - 1) * 0.05);
        }

        this.dungeonPlayRateHp = 1d;
        this.dungeonPlayRateAtk = 1d;
        this.dungeonPlayRateDmg = 1d;

        // Fortress HP doubles with each success. Other maps add 10 percent HP and 5 percent attack
        // per success, and take 5 percent less damage. While there is no success yet, each failure
        // eases a non-fortress map by 5 percent: three failures give HP 0.85, attack 0.85 and
        // damage 1.15.
        this.dungeonPlayRateHp = this.isFortress ? Mathf.Pow(2, this.dungeonSucceed) : 1d + (this.dungeonSucceed * 0.1);
        this.dungeonPlayRateAtk = 1d + (this.dungeonSucceed * 0.05);
        this.dungeonPlayRateDmg = 1d - (this.dungeonSucceed * 0.05);

        if (!this.isFortress && this.dungeonSucceed < 1)
        {
            this.dungeonPlayRateHp -= this.dungeonFailed * 0.05;
            this.dungeonPlayRateAtk -= this.dungeonFailed * 0.05;
            this.dungeonPlayRateDmg += this.dungeonFailed * 0.05;
        }

        // Fortress HP is capped at 128, reached at seven successes, and has no lower bound. Other
        // maps clamp HP to 0.65..1.7, and attack and damage to 0.65..1.35 everywhere.
        if (this.isFortress)
        {
            if (this.dungeonPlayRateHp > 128.0)
            {
                this.dungeonPlayRateHp = 128.0;
            }
        }
        else if (this.dungeonPlayRateHp > 1.7)
        {
            this.dungeonPlayRateHp = 1.7;
        }
        else if (this.dungeonPlayRateHp < 0.65)
        {
            this.dungeonPlayRateHp = 0.65;
        }
        if (this.dungeonPlayRateAtk > 1.35)
        {
            this.dungeonPlayRateAtk = 1.35;
        }
        else if (this.dungeonPlayRateAtk < 0.65)
        {
            this.dungeonPlayRateAtk = 0.65;
        }
        if (this.dungeonPlayRateDmg > 1.35)
        {
            this.dungeonPlayRateDmg = 1.35;
        }
        else if (this.dungeonPlayRateDmg < 0.65)
        {
            this.dungeonPlayRateDmg = 0.65;
        }

        this.battlerBonusExplain = string.Empty;
        this.enemyBoostExplain = string.Empty;
        this.sbBonusExplain = new StringBuilder();
    }

    /// <summary>
    /// The yell containers must exist before RecvYell can apply yells, and the parameters must be
    /// computed before UpdateEnemyBoost reads them.
    /// </summary>
    public void InitMp()
    {
        this.dicRecvYellCount = new Dictionary<int, int>(UnityUtility.IntComparer);
        this.listRecvYellData = new List<MpManager.GotYellData>(3);
        InitMpParameters();
        UpdateEnemyBoost();
        this.IsBattlerLoadCanceled = false;
    }

    /// <summary>
    /// Acts only on the player's turn in multiplayer; otherwise whenEnd is called at once. When the
    /// turn is not a resumed skill turn, it resets the per-turn yell limits and adds turn points,
    /// except on an area's first turn. It then hands control to RecvYell, which calls whenEnd.
    /// </summary>
    public void MpStartPlayerTurnAction(UnitRootController unitRoot, MpBattlerRootController mpBattlerRoot, GameUtility.UnitStand currentTurn,
        bool isSkipTurn, bool isAreaStartTurn, Action whenEnd)
    {
        if (!IsMpMode || UnityUtility.isNotPlayer(currentTurn))
        {
            whenEnd.SafeInvoke();
            return;
        }
        
        // スキル発動時は再開関係のタイミングが違うため、スキル発動から再開した場合は、エールに関係する演出を全部省略する
        if (!IsSkipTurn)
        {
            this.YellStartTurnAction();

            if (!IsAreaStartTurn)
            {
                this.YellGainPoint(MpUtility.YellGainType.TurnPassed);
            }
        }
        StartCoroutine(RecvYell(unitRoot, mpBattlerRoot, whenEnd));
    }

    /// <summary>
    /// InitMp resets this to false.
    /// </summary>
    public bool IsBattlerLoadCanceled { get; set; }

    public bool IsShowingGameMenu
    {
        get { return this.isShowingGameMenu; }
        set { this.isShowingGameMenu = value; }
    }

    /// <summary>
    /// SkillMovingPhase (kept as an int) when no skill move runs: FieldRootController.SkillMovePhase.None.
    /// </summary>
    public static class SkillMoving
    {
        public const int NONE = (int)FieldRootController.SkillMovePhase.None;
    }

    public int SkillMovingPhase
    {
        get { return this.skillMovingPhase; }
        set { this.skillMovingPhase = value; }
    }

    /// <summary>
    /// Set from the floor for dungeons and to 4 for battle and GVM; MType reads 0 as 4.
    /// </summary>
    private static int mType = 4;

    /// <summary>
    /// Passes the GVM damage through the native encoder; GvmDecodeDamage calls the matching native
    /// decoder.
    /// </summary>
    public long GvmEncodeDamage
    {
        get
        {
            return _g_enc_dg(this.gvmDamage);
        }
    }

    public long GvmDecodeDamage(long encodeDamage)
    {
        return _g_dec_dg(encodeDamage);
    }

    /// <summary>
    /// Applies the same native encoder to FortressDamage.
    /// </summary>
    public long FortressEncodeDamage
    {
        get
        {
            return _g_enc_dg(FortressDamage);
        }
    }

    /// <summary>
    /// uid 0 marks an empty entry; HasVTransNoTurnResetUid returns such a default when nothing
    /// matches.
    /// </summary>
    public struct StVTransNoTurnReset
    {
        public int uid;
        public int form_idx;
        public int act_idx;

        public bool isEmpty { get { return 0 == this.uid; } }
    }
    /// <summary>
    /// Awaken report for one stand: total points plus the awakened units and their skill uses.
    /// CopyTo makes deep copies, SaveDisk and LoadDisk use p_ or e_ keys, and ToSendString writes
    /// the JSON object.
    /// </summary>
    public class AwakeningSender
    {
        /// <summary>
        /// 今現在保持する総覚醒値
        /// </summary>
        public int total_points;

        /// <summary>
        /// 一回のバトルで倒した覚醒ユニットの情報を保存する
        /// </summary>
        public List<AwakeningSenderUnit> monsters;

        public AwakeningSender() { }
        /// <summary>
        /// Deep copy: units are cloned, so the two senders share no lists. dest must already exist;
        /// only its fields are replaced.
        /// </summary>
        public void CopyTo(ref AwakeningSender dest)
        {
            dest.total_points = this.total_points;
            if (this.monsters == null) dest.monsters = null;
            else
            {
                dest.monsters = new List<AwakeningSenderUnit>();
                for (int i = 0; i < this.monsters.Count; ++i)
                {
                    dest.monsters.Add(this.monsters[i].GetClone());
                }
            }
        }

        /// <summary>
        /// For stand 0 the keys are p_asend_total_points and p_asend_mcnts, and each unit writes
        /// under p_asend_mcnts_0_, p_asend_mcnts_1_ and so on. A null unit list writes no count.
        /// </summary>
        public void SaveDisk(Dictionary<string, int> intDic, int stand)
        {
            string pre = ((stand == 0) ? "p_" : "e_");
            string disp = pre + "asend_total_points";
            UnityUtility.AddValue(intDic, disp, this.total_points);
            if (this.monsters != null)
            {
                disp = pre + "asend_mcnts";
                UnityUtility.AddValue(intDic, disp, this.monsters.Count);
                for (int i = 0; i < this.monsters.Count; ++i)
                {
                    this.monsters[i].SaveDisk(intDic, disp, i);
                }
            }
        }

        /// <summary>
        /// Always ends with a non-null unit list, which is empty when no count was saved.
        /// </summary>
        public void LoadDisk(Dictionary<string, int> intDic, int stand)
        {
            string pre = ((stand == 0) ? "p_" : "e_");
            string disp = pre + "asend_total_points";
            this.total_points = UnityUtility.GetValue(intDic, disp);
            disp = pre + "asend_mcnts";
            int arr_cnt = UnityUtility.GetValue(intDic, disp);
            this.monsters = new List<AwakeningSenderUnit>();
            for (int i = 0; i < arr_cnt; ++i)
            {
                AwakeningSenderUnit tmp = new AwakeningSenderUnit();
                tmp.LoadDisk(intDic, disp, i);
                this.monsters.Add(tmp);
            }
        }

        /// <summary>
        /// 初ターン開始時に生成されるセーブデータのフォーマット 実際はLoadsを返すのでjoinが必要
        /// </summary>
        public bool ToSendString(StringBuilder sb)
        {
            // Example output:
            // {"total_points":5,"monsters":[{"id":101,"index":2,"times":1,"skills":[]}]}. Returns
            // true only when there are monsters; ToSendString above uses this to decide whether to
            // append the enemy part.
            sb.AppendFormat("{{\"total_points\":{0}", this.total_points);
            if (this.monsters != null && 0 < this.monsters.Count)
            {
                sb.AppendFormat(",\"monsters\":[");
                for (int i = 0; i < this.monsters.Count; ++i)
                {
                    string r = this.monsters[i].ToSendString();
                    if (!string.IsNullOrEmpty(r))
                    {
                        if (0 < i) sb.Append(",");
                        sb.AppendFormat("{{{0}}}", r);
                    }
                }
                sb.Append("]");
            }
            sb.Append("}");

            return (this.monsters != null && 0 < this.monsters.Count);
        }
    }
    /// <summary>
    /// One awakened unit in the report, matched by id and index, with a use count per skill.
    /// </summary>
    public class AwakeningSenderUnit
    {
        public int id;
        public int index;
        public int times;
        public Dictionary<int, int> skillTimes = null;
        public AwakeningSenderUnit() { }
        /// <summary>
        /// Copies the skill counts into a new dictionary, so the clone and the original can change
        /// independently.
        /// </summary>
        public AwakeningSenderUnit GetClone()
        {
            AwakeningSenderUnit tmp = new AwakeningSenderUnit();
            tmp.id = this.id;
            tmp.index = this.index;
            tmp.times = this.times;
            if (this.skillTimes != null)
            {
                tmp.skillTimes = new Dictionary<int, int>(UnityUtility.IntComparer);
                Dictionary<int, int>.KeyCollection keys = new Dictionary<int, int>.KeyCollection(this.skillTimes);
                int[] keys_arr = new int[keys.Count];
                keys.CopyTo(keys_arr, 0);
                for (int i = 0; i < keys_arr.Length; ++i)
                {
                    if(this.skillTimes.ContainsKey(keys_arr[i]))
                    {
                        tmp.skillTimes[keys_arr[i]] = this.skillTimes[keys_arr[i]];
                    }
                }
            }

            return tmp;
        }

        /// <summary>
        /// With key p_asend_mcnts and position 0, writes p_asend_mcnts_0_id, _idx and _times, then
        /// sid_ and stimes_ pairs numbered from 0, and the pair count as skl_arycnt.
        /// </summary>
        public void SaveDisk(Dictionary<string, int> intDic, string _key, int i)
        {
            string pre = string.Format("{0}_{1}_", _key, i);
            string disp = pre + "id";
            UnityUtility.AddValue(intDic, disp, this.id);
            disp = pre + "idx";
            UnityUtility.AddValue(intDic, disp, this.index);
            disp = pre + "times";
            UnityUtility.AddValue(intDic, disp, this.times);
            if (this.skillTimes != null)
            {
                Dictionary<int, int>.KeyCollection keys = new Dictionary<int, int>.KeyCollection(this.skillTimes);
                int[] keys_arr = new int[keys.Count];
                int t_cnt = 0;
                keys.CopyTo(keys_arr, 0);
                for (int j = 0; j < keys_arr.Length; ++j)
                {
                    if (this.skillTimes.ContainsKey(keys_arr[j]))
                    {
                        disp = pre + "sid_" + j;
                        UnityUtility.AddValue(intDic, disp, keys_arr[j]);
                        disp = pre + "stimes_" + j;
                        UnityUtility.AddValue(intDic, disp, this.skillTimes[keys_arr[j]]);
                        
                        ++t_cnt;
                    }
                }
                disp = pre + "skl_arycnt";
                UnityUtility.AddValue(intDic, disp, t_cnt);
            }
        }
        
        /// <summary>
        /// Reads the same keys back, skipping skill ids of 0 or below.
        /// </summary>
        public void LoadDisk(Dictionary<string, int> intDic, string _key, int i)
        {
            string pre = string.Format("{0}_{1}_", _key, i);
            string disp = pre + "id";
            this.id = UnityUtility.GetValue(intDic, disp);
            disp = pre + "idx";
            this.index = UnityUtility.GetValue(intDic, disp);
            disp = pre + "times";
            this.times = UnityUtility.GetValue(intDic, disp);
            disp = pre + "skl_arycnt";
            int arr_cnt = UnityUtility.GetValue(intDic, disp);
            int tmp_id = 0;
            int tmp_times = 0;
            this.skillTimes = new Dictionary<int, int>(UnityUtility.IntComparer);
            for (int j = 0; j < arr_cnt; ++j)
            {
                disp = pre + "sid_" + j;
                tmp_id = UnityUtility.GetValue(intDic, disp);
                disp = pre + "stimes_" + j;
                tmp_times = UnityUtility.GetValue(intDic, disp);
                if (0 < tmp_id)
                {
                    this.skillTimes[tmp_id] = tmp_times;
                }
            }
        }

        ///<summary>
        ///初ターン開始時に生成されるセーブデータのフォーマット joinが必要
        ///</summary>
        public string ToSendString()
        {
            // Writes the unit's fields without outer braces, which AwakeningSender.ToSendString
            // adds: "id":101,"index":2,"times":1,"skills":[{"id":5,"times":2}].
            StringBuilder sb_main = new StringBuilder(2048);
            StringBuilder sb_sub = new StringBuilder(1024);

            sb_sub.Append("[");
            if (this.skillTimes != null)
            {
                Dictionary<int, int>.KeyCollection keys = new Dictionary<int, int>.KeyCollection(this.skillTimes);
                int[] keys_arr = new int[keys.Count];
                keys.CopyTo(keys_arr, 0);
                for (int i = 0; i < keys_arr.Length; ++i)
                {
                    if (0 < i) sb_sub.Append(",");
                    sb_sub.AppendFormat("{{\"id\":{0},\"times\":{1}}}", keys_arr[i], this.skillTimes[keys_arr[i]]);
                }
            }
            sb_sub.Append("]");
            sb_main.AppendFormat("\"id\":{0},\"index\":{1},\"times\":{2},\"skills\":{3}", this.id, this.index, this.times, sb_sub.ToString());

            return sb_main.ToString();
        }
    }


    /// <summary>
    /// Saved by int value under continueType, so reordering the members changes how existing saved
    /// sessions read.
    /// </summary>
    public enum CONTINUE_TYPE
    {
        gameover,
        turnover
    }
}
