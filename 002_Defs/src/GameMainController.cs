/*
 * Sets up and holds the state of the battle screen. Awake caches the child controllers and
 * precomputes the default position of every field cell. Start locks input and builds the stage:
 * background, awaken gauges, turn limit and turn warning. It then places units, applies leader
 * skills, fades in and, in multiplayer mode, builds the multiplayer views, before a coroutine
 * shows either a resumed area or a fresh one. Turn and mode flags are pass-through properties on
 * the GamePlayManager singleton. Several helpers are created lazily on first access and depend on
 * fieldRoot and unitRoot, which Awake sets. DoOrderAction applies queued ability attachments group
 * by group, waiting between groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SmoothMoves;

#region GameMainController.cs

public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{

    // 基本配列

    /// <summary>
    /// 現在のユニットのIndex.
    /// </summary>
    private GameUtility.Number2 cIndex = GameUtility.Number2.Empty;

    /// <summary>
    /// 移動先候補のユニットのIndex.
    /// </summary>
    private GameUtility.Number2 bIndex = GameUtility.Number2.Empty;

    /// <summary>
    /// 最後にstartしたユニットのIndex.
    /// </summary>
    private GameUtility.Number2 lastIndex = GameUtility.Number2.Empty;

    /// <summary>
    /// ゲーム開始時の位置（リザルト画面で使う）
    /// </summary>
    private Vector2[,] fieldDefaultPos = new Vector2[GamePlayManager.F_COL, GamePlayManager.F_ROW];

    /// <summary>
    /// Returns the array instance itself, so a caller's writes change the stored positions. It is
    /// indexed [col, row] and filled once in Awake.
    /// </summary>
    public Vector2[,] FieldDefaultPos { get { return fieldDefaultPos; } }

    /// <summary>
    /// 入力制御.
    /// </summary>
    private GameInputController input;

    private GameScene scene;

    /// <summary>
    /// Stage objects made in CreateStageAnim are parented under this view and take its layer.
    /// </summary>
    public GameObject BackgtoundView { get { return this.backgroundView; } }

    /// <summary>
    /// 入力をロックする.
    /// </summary>
    public void OnInputLock()
    {
        // input comes from GetComponent in Awake. If there is no GameInputController on this
        // object, or Awake has not run yet, locking does nothing.
        if (this.input != null)
        {
            this.input.OnLock();
        }
    }

    /// <summary>
    /// 入力のロックを解除する.
    /// </summary>
    public void OffInputLock()
    {
        if (this.input != null)
        {
            this.input.OffLock();
        }
    }

    /// <summary>
    /// 長押し可能かを返す
    /// </summary>
    public bool CanLongPress
    {
        // Long press is refused if any of these holds: input is locked, the untouchable period is
        // active, a touch ended within the recent frame count (TouchEndAfterFrame above zero), or
        // a unit is currently picked up.
        get { return !(IsLocked || isUntouchableTime || TouchEndAfterFrame > 0f || IsPickupUnit); }
    }

    /// <summary>
    /// Written by the EnemyPlaying setter.
    /// </summary>
    private bool enemyPlaying;

    private bool EnemyPlaying
    {
        get { return false; }
        set { this.enemyPlaying = value; }
    }

    /// <summary>
    /// Field情報.
    /// </summary>
    private FieldRootController fieldRoot;

    /// <summary>
    /// Set in Awake from the children. GimmickCtl, TrapRelCtl and AbilityRange pass it into their
    /// Build calls.
    /// </summary>
    public FieldRootController FieldRoot { get { return this.fieldRoot; } }

    /// <summary>
    /// Unit情報.
    /// </summary>
    private UnitRootController unitRoot;

    /// <summary>
    /// Set in Awake from the children. It is null before Awake, and IsEnterAnimation then counts
    /// zero.
    /// </summary>
    public UnitRootController UnitRoot { get { return this.unitRoot; } }

    /// <summary>
    /// Gimmick情報.
    /// </summary>
    private GimmickController gimmickCtl;

    /// <summary>
    /// 罠条件コントローラー
    /// </summary>
    private AbilityTrapReleaseController trapRelCtl;

    /// <summary>
    /// The first access finds the GimmickController among the children and builds it with fieldRoot
    /// and unitRoot, so it must come after Awake. Later accesses return the cached instance. If
    /// there is no such child, the lookup gives null and the Build call throws a
    /// NullReferenceException.
    /// </summary>
    public GimmickController GimmickCtl
    {
        get
        {
            if (this.gimmickCtl == null)
            {
                gimmickCtl = this.gameObject.GetComponentInChildren<GimmickController>();
                this.gimmickCtl.Build(this.fieldRoot, this.unitRoot);
            }
            return this.gimmickCtl;
        }
    }

    /// <summary>
    /// 罠条件コントローラー
    /// </summary>
    public AbilityTrapReleaseController TrapRelCtl
    {
        // Lazily found and built with fieldRoot alone, on the same first-access rule as
        // GimmickCtl.
        get
        {
            if (this.trapRelCtl == null)
            {
                this.trapRelCtl = this.gameObject.GetComponentInChildren<AbilityTrapReleaseController>();
                this.trapRelCtl.Build(this.fieldRoot);
            }
            return this.trapRelCtl;
        }
    }

    /// <summary>
    /// Both are filled in Awake by scanning every GameAIController on this object by its stand. If
    /// more than one matches a side, the last one found is kept.
    /// </summary>
    private GameAIController playerAI;
    private GameAIController enemyAI;

    public GameAIController PlayerAI { get { return this.playerAI; } }
    public GameAIController EnemyAI { get { return this.enemyAI; } }

    /// <summary>
    /// Drop情報.
    /// </summary>
    private DropItemRootController dropItemRoot;
    public DropItemRootController DropItemRoot { get { return this.dropItemRoot; } }

    /// <summary>
    /// リーダースキル情報.
    /// </summary>
    private LeaderSkillHelper leaderSkill;

    /// <summary>
    /// Built by the static Build on first access. Start's DoSetPlayer call is usually that first
    /// access.
    /// </summary>
    public LeaderSkillHelper LeaderSkill
    {
        get
        {
            if (this.leaderSkill == null)
            {
                this.leaderSkill = LeaderSkillHelper.Build();
            }
            return this.leaderSkill;
        }
    }

    /// <summary>
    /// 移動範囲情報.
    /// </summary>
    public MoveRangeHelper MoveRange { get { return this.fieldRoot.MoveRange; } }

    // モードによって、表示する移動範囲が変わる
    public MoveRangeHelper.MoveAREA[,] CurrentMoveRange { get { return this.MoveRange.CurrentMoveRange; } }

    /// <summary>
    /// スキル範囲情報.
    /// </summary>
    public SkillRangeHelper SkillRange { get { return this.fieldRoot.SkillRange; } }

    /// <summary>
    /// スキル範囲を表示.
    /// </summary>
    public void ShowTargetSkillRange( int uid, bool isAwakenSkill )
    {
        // Read through fieldRoot on every call rather than cached here, so it needs fieldRoot from
        // Awake.
        this.SkillRange.ShowTargetSkillRange( uid, isAwakenSkill );
    }

    /// <summary>
    /// スキル範囲を非表示.
    /// </summary>
    public void HideTargetSkillRange( int uid )
    {
        // Hides the range shown for the same uid by ShowTargetSkillRange.
        this.SkillRange.HideTargetSkillRange( uid );
    }
    /// <summary>
    /// アビリティ情報.
    /// </summary>
    private AbilityRangeHelper abilityRange;

    /// <summary>
    /// Built lazily from unitRoot and fieldRoot. Start first uses it to hide the field guide after
    /// BuildFields.
    /// </summary>
    public AbilityRangeHelper AbilityRange
    {
        get
        {
            if (this.abilityRange == null)
            {
                this.abilityRange = AbilityRangeHelper.Build(this.unitRoot, this.fieldRoot);
            }
            return this.abilityRange;
        }
    }

    // Web情報.
    private GameWebHelper webHelper;

    /// <summary>
    /// On first access it captures the current input reference and the GoToTitle and GoToMenu
    /// methods. Later changes to input are not seen by the built helper.
    /// </summary>
    public GameWebHelper WebHelper
    {
        get
        {
            if (this.webHelper == null)
            {
                this.webHelper = GameWebHelper.Build(this.input, this.GoToTitle, this.GoToMenu);
            }
            return this.webHelper;
        }
    }

    /// <summary>
    /// 移動先に並ぶアイコンの時間
    /// </summary>
    private float targetMoveIconAnimationTime = 0.3f;

    /// <summary>
    /// Works with targetMoveIconAnimationTimer and targetMoveIconAnimationTime (0.3 s) to time the
    /// icons shown at move targets.
    /// </summary>
    private bool isTargetMoveIconAnimation = false;

    /// <summary>
    /// 移動先に並ぶアイコンのアニメーション用タイマー.
    /// </summary>
    private float targetMoveIconAnimationTimer = 0.0f;

    /// <summary>
    /// 範囲指示矢印管理(客) .
    /// </summary>
    private GvmGunEmitter gvmGunEmitter;

    // 範囲指示矢印管理(客) .
    private GvmGunEmitter GunEmitter
    {
        // Searched in the children on access. If none exists it stays null, and the search is
        // repeated on every later access.
        get
        {
            if( this.gvmGunEmitter == null )
            {
                this.gvmGunEmitter = this.gameObject.GetComponentInChildren<GvmGunEmitter>();
            }
            return this.gvmGunEmitter;
        }
    }

    // GUI情報.
    private GameGuiController guiController;
    /// <summary>
    /// Set in Awake. CreateStage reads its awaken-gauge anchors, so Awake must have run before
    /// Start.
    /// </summary>
    public GameGuiController GuiController { get { return this.guiController; } }

    private GameOverlayViewController overlayController;

    private GameCutInController cutIn;


    /// <summary>
    /// Assigned in the inspector. Awake reads its FadeMaskController, and Start fades in through
    /// it.
    /// </summary>
    public GameObject fadeObject = null;   // フェード処理に使う
    private FadeMaskController fadeMask;   // フェード処理に使う

    /// <summary>
    /// ダブルタップと判定するのに使う
    /// </summary>
    public const float singleTapTime = 0.3f;

    /// <summary>
    /// ダブルタップ判定に使うやつ 期待値 0.3
    /// </summary>
    public float SingleTapTime
    {
        // Scales the 0.3 s window by the time scale: at timeScale 2 it is 0.6 s, at 0.5 it is 0.15
        // s, and at 0 it is 0.
        get { return singleTapTime * Time.timeScale; }
    }

    public float shortLockTime = 0.2f;

    public float touchOffset;

    /// <summary>
    /// Starts true and is exposed read-only through IsDoubleTap.
    /// </summary>
    private bool isDoubleTap = true;

    private bool isLock;

    private bool isTouching;

    /// <summary>
    /// 入力ロック中かを返す
    /// </summary>
    public bool IsLocked { get { return isLock; } }

    /// <summary>
    /// ダブルタップ有効かを返す
    /// </summary>
    public bool IsDoubleTap { get { return isDoubleTap; } }

    /// <summary>
    /// ハデスの小賢者用のユニットフィールドスキルスタック
    /// </summary>
    private Stack fieldSkillStompStack = new Stack();

    /// <summary>
    /// Cleared to Vector2_.Empty by ResetStackPos.
    /// </summary>
    private Vector2_ stackPos;

    /// <summary>
    /// スタック位置をリセット
    /// </summary>
    public void ResetStackPos()
    {
        this.stackPos = Vector2_.Empty;
    }

    /// <summary>
    /// 一本指でタッチ開始している中で、ダブルタップされた時に、
    /// singletapのみを有効にしたいときtrue もちろん、一回限りの効果
    /// </summary>
    private bool isSingleTapReady = false;

    /// <summary>
    /// ダブルタップとして判定するのに使う
    /// </summary>
    private Vector2 tapPos = Vector2.zero;

    /// <summary>
    /// タッチ開始座標.
    /// </summary>
    private Vector2 touchDownScreenPosition;
    /// <summary>
    /// World-space counterpart of touchDownScreenPosition, kept for the same touch.
    /// </summary>
    private Vector3 touchDownWorldosition;

    /// <summary>
    /// 外部から飛んでくるシングルタップ状態の時、スキル範囲を表示するかどうかを決めるフラグ
    /// </summary>
    private bool reShowSkillRange = false;

    /// <summary>
    /// アニメーション再生中のユニット数.
    /// </summary>
    private int IsEnterAnimation
    {
        // Unitのenter animをカウント
        get
        {
            // Returns a count of units, not a flag, so callers compare it with zero.
            int count = 0;
            // With no unitRoot the count is 0.
            if (this.unitRoot != null)
            {
                List<UnitController> units = this.unitRoot.GetUnits();
                for (int i = 0; i < units.Count; i++)
                {
                    UnitController unit = units[i];

                    // Each unit whose Playing is true adds one. For example, four units with two
                    // playing give 2.
                    if (unit.Playing == true)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }
    }

    /// <summary>
    /// 行動順.
    /// </summary>
    private GameUtility.UnitStand CurrentTurn
    {
        // Stored on the GamePlayManager singleton, so the value outlives this controller and is
        // shared with other users of the manager.
        get { return GamePlayManager.Instance.CurrentTurn; }
        set { GamePlayManager.Instance.CurrentTurn = value; }
    }

    /// <summary>
    /// プレイヤーの１ターン目か.
    /// </summary>
    public bool IsPlayerFirstTurn
    {
        // Like the other turn flags, reads and writes go straight to the singleton.
        get { return GamePlayManager.Instance.IsPlayerFirstTurn; }
        set { GamePlayManager.Instance.IsPlayerFirstTurn = value; }
    }

    /// <summary>
    /// 敵の１ターン目か.
    /// </summary>
    public bool IsEnemyFirstTurn
    {
        get { return GamePlayManager.Instance.IsEnemyFirstTurn; }
        // Written on the singleton alongside IsPlayerFirstTurn.
        set { GamePlayManager.Instance.IsEnemyFirstTurn = value; }
    }

    /// <summary>
    /// IsPlayerFirstTurnもIsEnemyFirstTurnもtrueの時、開始直後のターン.
    /// </summary>
    public bool IsFirstTurn
    {
        get { return GamePlayManager.Instance.IsFirstTurn; }
        // Read and written on the singleton, as the summary above describes.
        set { GamePlayManager.Instance.IsFirstTurn = value; }
    }

    /// <summary> ターンスキップ中か </summary>
    public bool IsSkipTurn
    {
        // Read-only view of the singleton's skip state.
        get { return GamePlayManager.Instance.IsSkipTurn; }
    }

    /// <summary>
    /// 戦闘画面の復帰状態か.
    /// </summary>
    public bool IsResume
    {
        // Start, CreateStage, InitMp and StartShowArea branch on this to restore a battle rather
        // than begin one.
        get { return GamePlayManager.Instance.IsResume; }
    }

    /// <summary>
    /// 通常ダンジョンか.
    /// </summary>
    public bool IsDungeon
    {
        // Reads a static member of GamePlayManager, unlike IsChallenge, which reads the instance.
        get { return GamePlayManager.IsDungeon; }
    }

    /// <summary>
    /// 賢者の塔か.
    /// </summary>
    public bool IsChallenge
    {
        get { return GamePlayManager.Instance.IsChallenge; }
    }

    /// <summary>
    /// 特殊ダンジョンか.
    /// </summary>
    public bool IsPromoDungeon
    {
        // Derived from the current DungeonId on every read.
        get { return GameUtility.IsPromoDungeon(GamePlayManager.Instance.DungeonId); }
    }

    public bool IsBattle
    {
        // Also decides where the player awaken gauge is anchored and whether the enemy leader
        // skill is applied in Start.
        get { return GamePlayManager.IsBattle; }
    }

    public bool IsGvm
    {
        // Static member of GamePlayManager, read on every access.
        get { return GamePlayManager.IsGVM; }
    }

    public bool IsTech
    {
        get { return GamePlayManager.Instance.IsTech; }
    }

    public bool IsCoop
    {
        // Instance flag on the singleton, read on every access.
        get { return GamePlayManager.Instance.IsCoop; }
    }

    public bool IsCoop1x1
    {
        get { return GamePlayManager.Instance.IsCoop1x1; }
    }

    public bool IsCoopFortress
    {
        get { return GamePlayManager.Instance.IsCoopFortress; }
    }

    private bool IsFirstArea
    {
        // Area-position flags are kept on the singleton and only read here.
        get { return GamePlayManager.Instance.IsFirstArea; }
    }

    private bool IsLastArea
    {
        get { return GamePlayManager.Instance.IsLastArea; }
    }

    private bool IsSetUpArea
    {
        get { return GamePlayManager.Instance.IsSetUpArea; }
    }

    private bool IsAreaStartTurn
    {
        // Readable and writable, both through the singleton.
        get { return GamePlayManager.Instance.IsAreaStartTurn; }
        set { GamePlayManager.Instance.IsAreaStartTurn = value; }
    }

    private bool IsContinue
    {
        // Readable and writable, both through the singleton.
        get { return GamePlayManager.Instance.IsContinue; }
        set { GamePlayManager.Instance.IsContinue = value; }
    }

    private bool IsLargeUnitArea
    {
        get
        {
            // Scans the enemy models on every read and returns true at the first large one. An
            // empty enemy list gives false. Start passes the result to SetFieldObj.
            List<GameUnitModel> enemyUnits = GamePlayManager.Instance.GetUnits(GameUtility.UnitStand.Enemy);
            for (int i = 0; i < enemyUnits.Count; i++)
            {
                GameUnitModel m = enemyUnits[i];

                if (UnityUtility.isLarge(m.Size))
                {
                    return true;
                }
            }

            return false;
        }
    }

    // マイナー関数

    private IEnumerator DoOrderAction(System.Action nextAction, UnitRootController unitRoot)
    {
        // The array holds ordered groups of attach actions, and each group is applied before the
        // next.
        List<UnitRootController.AttachActionData>[] attachOrderList = unitRoot.AttachOrderList;

        // With no list at all, the steps go straight to clearing the list and running nextAction.
        if (attachOrderList != null)
        {
            int nAttached = 0;
            bool isAttached = false;

            for (int i = 0; i < attachOrderList.Length; ++i)
            {
                isAttached = false;

                // Null groups are skipped. A group counts as attached if any of its actions
                // attached.
                if (attachOrderList[i] != null && this.AttachBuffToUnits(attachOrderList[i], unitRoot))
                {
                    ++nAttached;
                    isAttached = true;
                }

                // GroupSepWait separates only groups that did attach. For groups [A attached,
                // null, B none, C attached], it waits after A and after C, nAttached ends at 2,
                // and AttachAfterWait follows once.
                if (isAttached)
                {
                    yield return GroupSepWait;
                }

                isAttached = false;
            }

            if (nAttached > 0)
            {
                yield return AttachAfterWait;
            }
        }

        // Cleared before nextAction so the next step starts with an empty attach list.
        unitRoot.ClearAttachList();
        nextAction();
    }

    /// <summary>
    /// ユニットにアビリティ付与アクション処理
    /// </summary>
    private bool AttachBuffToUnits(List<UnitRootController.AttachActionData> data, UnitRootController unitRoot)
    {
        bool res = false;

        // Every entry runs DoAttach even after one has succeeded, so all attachments are applied.
        for (int i = 0; i < data.Count; ++i)
        {
            if (data[i].DoAttach(unitRoot))
            {
                res = true;
            }
        }

        return res;
    }

    /// <summary>
    /// サーバー攻撃時の特殊処理（ハデスアビリティ持ちとパズの同時攻撃）
    /// </summary>
    private void DoAttachAttackAction(UnitRootController unitRoot, System.Action nextAction)
    {
        // Returns at once. nextAction runs later, when the coroutine ends.
        StartCoroutine(this.DoOrderAction(nextAction, unitRoot));
    }

    /// <summary>
    /// 対戦相手がいるか.
    /// </summary>
    public bool HasBattler
    {
        // Needs multiplayer mode, an mpBattlerRoot (created only in InitMp) and a battler at index
        // 0.
        get { return GamePlayManager.Instance.IsMpMode && this.mpBattlerRoot != null && this.mpBattlerRoot.HasBattler(0); }
    }

    /// <summary>
    /// スタンプとエールボタンのロック.
    /// </summary>
    public void LockStampAndYellButton(bool isLock)
    {
        // Sets only the lock flags. PauseStampAndYellButton sets the same flags and also pauses
        // both controls.
        if (this.stampBtn != null)
        {
            this.stampBtn.IsLock = isLock;
        }
        // The yell gauge is taken from the singleton on each call and skipped when absent.
        YellGaugeViewController yellGauge = GamePlayManager.Instance.YellGauge;
        if (yellGauge != null)
        {
            yellGauge.IsYellButtonLock = isLock;
        }
    }

    /// <summary>
    /// スタンプとエールボタンの一時停止.
    /// </summary>
    public void PauseStampAndYellButton(bool isPause)
    {
        if (this.stampBtn != null)
        {
            this.stampBtn.IsLock = isPause;
            this.stampBtn.Pause(isPause);
        }
        YellGaugeViewController yellGauge = GamePlayManager.Instance.YellGauge;
        if (yellGauge != null)
        {
            yellGauge.IsYellButtonLock = isPause;
            yellGauge.Pause(isPause);
        }
    }

    /// <summary>
    /// Holds tutorial units recovered from death until the recovery dialog closes.
    /// </summary>
    private Queue<UnitController> tutorialPlayerUnits = new Queue<UnitController>();

    /// <summary>
    /// 移動先に並ぶアイコンの情報.
    /// </summary>
    private List<StTargetIcon> targetMoveIconArray = new List<StTargetIcon>(25);

    /// <summary>
    /// アイコンを表示する時間（秒）
    /// </summary>
    private readonly float ShowAttackTargetTime = 0.3f;

    /// <summary>
    /// アタックターゲット.
    /// </summary>
    private Dictionary<int, StAttackTarget> attackTargetStab = new Dictionary<int, StAttackTarget>(UnityUtility.IntComparer);


    /// <summary>
    /// スキルキューのスタック.
    /// </summary>
    private Queue<StSkillQueue> skillQue = new Queue<StSkillQueue>();

    /// <summary>
    /// アビリティ用のスキルキューのスタック
    /// </summary>
    private Stack<UnitController> firstAttackUnits = new Stack<UnitController>();

    /// <summary>
    /// ハデス用のスキルキュー
    /// </summary>
    private Stack<HadesSkillQueueData> hadesFirstAttackUnits = new Stack<HadesSkillQueueData>();

    /// <summary>
    ///  キャンセルされたユニットを記録する.
    /// </summary>
    private List<UnitController> cancel_list = new List<UnitController>(21);

    /// <summary>
    /// 死亡ユニット
    /// </summary>
    private List<GameUnitModel> deadunits = new List<GameUnitModel>(25);

    /// <summary>
    /// 蟲変身して死亡ユニット
    /// </summary>
    private List<GameUnitModel> rebornUnits = new List<GameUnitModel>(25);

    /// <summary>
    /// ビットユニット
    /// </summary>
    private List<UnitController> bitUnits = new List<UnitController>(21);

    /// <summary>
    /// Sized for eight entries and grows as needed.
    /// </summary>
    private List<int> transUidList = new List<int>( 8 ); // どの程度になるか分からない

    /// <summary>
    /// Five FixedTips entries, all with the same did, each with its own fid and a one-string
    /// msg_tbl.
    /// </summary>
    private FixedTips[] fixedTbl = new FixedTips[]
    {
            new FixedTips
            {
                did 		= 1500004,
                fid 		= 2500053,
                msg_tbl 	= new string[]
                {
                    "^15厳正なる選考の結果、貴殿は新装姫オーディ\nションの^021次審査に合格^15いたしました。\n引き続き2次審査にお進みください。",
                },
            },
            new FixedTips
            {
                did 		= 1500004,
                fid 		= 2500054,
                msg_tbl 	= new string[]
                {
                    "^15厳正なる選考の結果、貴殿は新装姫オーディ\nションの^022次審査に合格^15いたしました。\n引き続き3次審査にお進みください。",
                },
            },
            new FixedTips
            {
                did 		= 1500004,
                fid 		= 2500055,
                msg_tbl 	= new string[]
                {
                    "^15厳正なる選考の結果、貴殿は新装姫オーディ\nションの^023次審査に合格^15いたしました。\n引き続き4次審査にお進みください。",
                },
            },
            new FixedTips
            {
                did 		= 1500004,
                fid 		= 2500056,
                msg_tbl 	= new string[]
                {
                    "^15厳正なる選考の結果、貴殿は新装姫オーディ\nションの^024次審査に合格^15いたしました。\n引き続き最終審査にお進みください。",
                },
            },
            new FixedTips
            {
                did 		= 1500004,
                fid 		= 2500057,
                msg_tbl 	= new string[]
                {
                    "^02エイプリルフールダンジョン^15は\nお楽しみいただけましたでしょうか？\n(装姫のメンバーは変わりません！)",
                },
            },
    };

    private GameMainModel gameMainModel = new GameMainModel();
    /// <summary>
    /// Maps each module Type to its own Stack of GameMainModule instances.
    /// </summary>
    private Dictionary<Type, Stack<GameMainModule>> moduleIns = new Dictionary<Type, Stack<GameMainModule>>();
    /// <summary>
    /// Attack and auto-skill modules are kept in separate first-in, first-out queues.
    /// </summary>
    private Queue<GameMainModule.StModule> attackModules = new Queue<GameMainModule.StModule>();
    private Queue<GameMainModule.StModule> autoSkillModules = new Queue<GameMainModule.StModule>();
    private List<int> ab_download_id_list = new List<int>(32);
    private AssetBundleHelper abHelper;

    /// <summary>
    /// Initialised to Time.time in Awake.
    /// </summary>
    private float touchDownTime;

    private int touchEndAfterFrame = 0;

    private System.Action endGameAction;

    private bool moving;
    private bool opponentTouching;

    private StartTurnAction startTurnAction;

    private bool canShowNotoriousMessage;

    // Unity track it

    [SerializeField]
    private Camera mainCameraObject;

    [SerializeField]
    private GameObject gameView;

    [SerializeField]
    private GameObject backgroundView;

    /// <summary>
    /// Indices used by CreateStage: 0 when the turn counter is on the left, 1 otherwise, 2 in
    /// multiplayer. At least three entries are needed when a turn limit is present.
    /// </summary>
    [SerializeField]
    private GameObject[] zanTurnRoots;

    /// <summary>
    /// Indices used by CreateStage: 0 for the solo player gauge, 1 for the enemy gauge, 2 for the
    /// multiplayer player gauge.
    /// </summary>
    [SerializeField]
    private GameObject[] awakenPtRoots;

    /// <summary>
    /// Parent of the turn-warning prefab, which sits at local z 170.
    /// </summary>
    [SerializeField]
    private GameObject turnWarningRoot;

    /// <summary>
    /// Optional. InitMp activates it only when it is assigned, and shows the start ticker only on a
    /// fresh start.
    /// </summary>
    public GameObject tickerObj;

    /// <summary>
    /// Moved to local (4, 12, 0) in multiplayer mode.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject menuBtnObj;

    /// <summary>
    /// Each entry is deactivated in InitMp, so entries must not be null.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject[] mpDisableObjs;

    /// <summary>
    /// Created by the GUI controller in InitMp.
    /// </summary>
    private NoteBoardController mpParamRateBoard;

    public const float offlineRemoveBattlersTime = 1.5f;

    /// <summary>
    /// オフライン状態のチェックタイマー、1分おきにチェックする
    /// </summary>
    private float offlineCheckTimer;

    /// <summary>
    /// オフラインになったときの人数
    /// </summary>
    private int offlineLv;

    /// <summary>
    /// Activated only in multiplayer mode, when assigned.
    /// </summary>
    [SerializeField]
    private UnityEngine.BoxCollider mpEnemyBoostCollider;

    [SerializeField]
    private UnityEngine.BoxCollider mpBattlerBonusCollider;

    /// <summary>
    /// Instantiated under fieldRoot in InitMp to become mpBattlerRoot.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject mpBattlerRootPfb;

    /// <summary>
    /// Null outside multiplayer mode, which HasBattler checks.
    /// </summary>
    private MpBattlerRootController mpBattlerRoot;

    private StampButtonController stampBtn;
    /// <summary>
    /// Set only when the area has a turn limit, otherwise null.
    /// </summary>
    private IZanTurn zanTurn;
    /// <summary>
    /// Set only when turn warnings are enabled, otherwise null.
    /// </summary>
    private TurnWarningBaseController turnWarning;

    /// <summary>
    /// Public so it can be preset. Start builds one from unitRoot only when it is still null.
    /// </summary>
    public GameJudgeHelper judgeHelper;

    /// <summary>
    /// Androidの戻るボタンタッチフラグ
    /// </summary>
    private bool isTouchAndroidReturnKey = false;

    /// <summary>
    /// Androidの戻るボタンロック（previewExtensionを開いているときだけtrueにする等）
    /// </summary>
    private bool isAndroidReturnKeyLock = false;

    /// <summary>
    /// カットイン再生後に動かすユニットアクション
    /// </summary>
    private System.Action unitWaitPlayAction;

    private bool hasDateChangeTickerShown;

    private bool isCurrentUnitOutOfRange = false;

    // Unity biltin

    private void OnDestroy()
    {
        // pickupUnit is static, so without this it would keep referring to a unit after this
        // controller is destroyed.
        if( GameMainController.pickupUnit != null )
        {
            GameMainController.pickupUnit = null;
        }

        // Skipped when the manager singleton no longer exists, such as during shutdown.
        if ( !GamePlayManager.IsNullInstance )
        {
            GamePlayManager.Instance.IsShowingGameMenu = false;
            // Multiplayer teardown runs only in multiplayer mode, matching InitMp in Start.
            if (GamePlayManager.Instance.IsMpMode)
            {
                this.UninitMp();
            }
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Awake()
    {
        // マス位置
        this.CreateFiledDefaultPos();

        // These references must be set before Start and before any lazy helper is read, since
        // those Build calls take fieldRoot and unitRoot.
        input = this.gameObject.GetComponent<GameInputController>();
        fieldRoot = this.gameObject.GetComponentInChildren<FieldRootController>();
        unitRoot = this.gameObject.GetComponentInChildren<UnitRootController>();

        touchDownTime = Time.time;

        // The stand of each AI decides which slot it fills.
        foreach (GameAIController ai in this.gameObject.GetComponents<GameAIController>())
        {
            if (UnityUtility.isPlayer(ai.stand)) this.playerAI = ai;
            if (UnityUtility.isEnemy(ai.stand)) this.enemyAI = ai;
        }

        this.guiController = this.gameObject.GetComponentInChildren<GameGuiController>();
        this.overlayController = this.gameObject.GetComponentInChildren<GameOverlayViewController>();
        this.cutIn = this.gameObject.GetComponentInChildren<GameCutInController>();
        this.dropItemRoot = this.gameObject.GetComponentInChildren<DropItemRootController>();
        // fadeObject must be assigned in the inspector, or this line throws.
        this.fadeMask = this.fadeObject.GetComponent<FadeMaskController>();
    }

    /// <summary>
    /// フィールドの場所情報更新.
    /// </summary>
    private void CreateFiledDefaultPos()
    {
        // The array is [col, row], but x comes from the row and y from the column: cell [1, 2]
        // holds (GetFieldPosX(2), GetFieldPosY(1)).
        for (int col = 0; col < GamePlayManager.F_COL; col++)
        {
            for (int row = 0; row < GamePlayManager.F_ROW; row++)
            {
                float x = GamePlayManager.GetFieldPosX(row);
                float y = GamePlayManager.GetFieldPosY(col);
                this.fieldDefaultPos[col, row] = new Vector2(x, y);
            }
        }
    }

    private void CreateStageAnim(int stageId)
    {
        // The back stage sits at local z 500 and the fore stage at z 100. Each takes the
        // background layer, and either is skipped when the factory returns null.
        GameObject fullStageObject = GameFactory.Instance.CreateStage(stageId);
        if (fullStageObject != null)
        {
            fullStageObject.transform.parent = this.backgroundView.transform;
            fullStageObject.transform.localPosition = new Vector3(0, 0, 500);
            fullStageObject.layer = this.backgroundView.layer;
        }
        GameObject foreStageObject = GameFactory.Instance.CreateStageFore(stageId);
        if (foreStageObject != null)
        {
            foreStageObject.transform.parent = this.backgroundView.transform;
            foreStageObject.transform.localPosition = new Vector3(0, 0, 100);
            foreStageObject.layer = this.backgroundView.layer;
        }
    }

    /// <summary>
    /// 残りターン表示.
    /// </summary>
    public IZanTurn ZanTurn { get { return this.zanTurn; } }

    /// <summary>
    /// 残りターン警告.
    /// </summary>
    public TurnWarningBaseController TurnWarning { get { return this.turnWarning; } }

    /// <summary>
    /// ステージ状態作成.
    /// </summary>
    private void CreateStage(bool isMpMode)
    {
        // ===== 背景.
        this.CreateStageAnim(GamePlayManager.Instance.AreaStageId);

        // ===== 覚醒ゲージ.
        GamePlayManager.Instance.playerAwakenPt = null;
        // Both gauges are cleared before they are recreated, so no reference from an earlier area
        // remains.
        GamePlayManager.Instance.enemyAwakenPt = null;

        // Shared local position for both awaken gauges.
        Vector3 localPosition = new Vector3(0, 0, -20);

        GameObject awkptObj = GameFactory.Instance.CreateAwakenPt();
        GamePlayManager.Instance.playerAwakenPt = awkptObj.GetComponent(typeof(AwakenPtController)) as AwakenPtController;
        GamePlayManager.Instance.playerAwakenPt.m_isPlayer = true;
        // The player gauge's setup uses whether the player side has an awaken unit.
        GamePlayManager.Instance.playerAwakenPt.Setup(GamePlayManager.Instance.HasAwakenUnit(GameUtility.UnitStand.Player), false, isMpMode);
        // Multiplayer uses root 2. In solo play root 0 is moved to the battle or non-battle anchor
        // from the GUI controller.
        if (isMpMode)
        {
            awkptObj.transform.parent = this.awakenPtRoots[2].transform;
        }
        else
        {
            awkptObj.transform.parent = this.awakenPtRoots[0].transform;
            this.awakenPtRoots[0].transform.localPosition = this.IsBattle ? GuiController.obj_pl_awkpt_anchor_battle.transform.localPosition : GuiController.obj_pl_awkpt_anchor_nobattle.transform.localPosition;
        }
        awkptObj.transform.localPosition = localPosition;

        // 敵
        awkptObj = GameFactory.Instance.CreateAwakenPt();
        GamePlayManager.Instance.enemyAwakenPt = awkptObj.GetComponent(typeof(AwakenPtController)) as AwakenPtController;
        GamePlayManager.Instance.enemyAwakenPt.m_isPlayer = false;
        GamePlayManager.Instance.enemyAwakenPt.Setup(false, GamePlayManager.Instance.HasAwakenUnit(GameUtility.UnitStand.Enemy), isMpMode);

        // The enemy gauge always goes under root 1.
        awkptObj.transform.parent = this.awakenPtRoots[1].transform;
        awkptObj.transform.localPosition = localPosition;

        // ユニット覚醒
        if (GamePlayManager.Instance.playerAwakenPt != null)
        {
            // Gauge counts are restored from AwkPoint, with [0] for the player and [1] for the
            // enemy.
            GamePlayManager.Instance.playerAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[0], false);
            if (GamePlayManager.Instance.IsChallenge == true)
            {
                // In challenge mode with awkFlg above zero, a fresh start fills the player gauge
                // to Awaken.Config.PtMax in both the stored points and the display. A resume keeps
                // the saved points.
                if (GamePlayManager.Instance.FloorModel.c_data.awkFlg > 0 && this.IsResume == false)
                {
                    int MAX_AWK_POINT = ( int )Awaken.Config.PtMax;
                    GamePlayManager.Instance.AwkPoint[ 0 ] = MAX_AWK_POINT;
                    GamePlayManager.Instance.playerAwakenPt.SetCount( MAX_AWK_POINT, false );
                }
            }
        }

        if (GamePlayManager.Instance.enemyAwakenPt != null)
            GamePlayManager.Instance.enemyAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[1], false);

        // ===== ターン制限.
        if (GamePlayManager.Instance.HasLimitTurn)
        {
            // The factory is asked for the multiplayer or solo variant, and zanTurn.Left then
            // picks the solo root.
            awkptObj = GameFactory.Instance.CreateStageZanTurn(GamePlayManager.Instance.IsMpMode);
            this.zanTurn = awkptObj.GetComponent(typeof(IZanTurn)) as IZanTurn;
            if (isMpMode)
            {
                awkptObj.transform.parent = this.zanTurnRoots[2].transform;
            }
            else if (zanTurn.Left)
            {
                awkptObj.transform.parent = this.zanTurnRoots[0].transform;
            }
            else
            {
                awkptObj.transform.parent = this.zanTurnRoots[1].transform;
            }
            awkptObj.transform.localPosition = new Vector3(0, 0, -20);
            this.zanTurn.Setup(GameUtility.WarningZanTurn);

        }

        // 残りターン警告追加
        if (GamePlayManager.Instance.EnableTurnWarning)
        {
            // Creates the warning under its root and passes in three callbacks that each place a
            // given anchor, null-checked.
            var prefab = GameFactory.Instance.CreateStageTurnWarning();
            var mainCam = this.mainCameraObject.GetComponent<tk2dCustomCamera>();

            prefab.transform.parent = this.turnWarningRoot.transform;
            prefab.transform.localPosition = new Vector3(0, 0, 170); // unitmodelのz座標が100なのでその上に

            this.turnWarning = prefab.GetComponent<TurnWarningBaseController>();
            this.turnWarning.Setup(
                    GameUtility.WarningZanTurn,

                    //--------------
                    (anchor) =>
                    {
                        if (anchor != null)
                        {
                            Vector2 p = GameManager.Instance.GetAnchorPos(mainCam, tk2dCustomCameraAnchor.Anchor.MiddleCenterOffset);
                            // Top placement: y is the scaled height minus the middle-anchor y. A
                            // height of 1136 with p.y 568 gives 568, which is raised to 680.
                            float y = mainCam.ScaledResolution.y - p.y;
                            float topLimit = 680f;
                            // The top position is kept at 680 or above.
                            if (y < topLimit) y = topLimit;
                            anchor.transform.localPosition = new Vector3(0, y, anchor.transform.localPosition.z);
                        }
                    },

                    //--------------
                    (anchor) =>
                    {
                        if (anchor != null)
                        {
                            Vector2 p = GameManager.Instance.GetAnchorPos(mainCam, tk2dCustomCameraAnchor.Anchor.MiddleCenterOffset);
                            // Bottom placement: y is minus the middle-anchor y. With p.y 568 that
                            // is -568, which is lowered to -670.
                            float y = -p.y;
                            float bottomLimit = -670f;
                            // The bottom position is kept at -670 or below.
                            if (y > bottomLimit) y = bottomLimit;
                            anchor.transform.localPosition = new Vector3(0, y, anchor.transform.localPosition.z);
                        }
                    },

                    //--------------
                    (anchor) =>
                    {
                        if (anchor != null)
                        {
                            // Centre placement keeps the anchor's z and zeroes x and y.
                            anchor.transform.localPosition = new Vector3(0, 0, anchor.transform.localPosition.z);
                        }
                    }
            );
        }
    }

    /// <summary>
    /// 天運カード計算ヘルパー
    /// </summary>
    public GameJudgeHelper JudgeHelper
    {
        get { return judgeHelper; }
    }

    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
        // Input stays locked until something calls OffInputLock or input.OffLock.
        this.input.OnLock();

        GamePlayManager.Instance.IsShowingGameMenu = false;

        bool isMpMode = GamePlayManager.Instance.IsMpMode;

        if (this.judgeHelper == null)
        {
            this.judgeHelper = GameJudgeHelper.Build(this.unitRoot);
        }

        // フィールド
        this.fieldRoot.OffCurrent();
        // The move range is hidden before units are placed.
        this.MoveRange.HideMoveRange(false);

        // 戦場エリア
        this.CreateStage(isMpMode);
        // Units are placed before BuildFields, and the ability field guide is hidden after it.
        this.unitRoot.SetAreaUnit(this.IsResume, false);
        this.fieldRoot.BuildFields();
        this.AbilityRange.HideFieldGuide();

        // チュートリアルなら
        if (GameManager.Instance.IsPlayTutorial)
        {
            // Each player unit gets a death callback. A dying unit is recovered and queued, and
            // when the dialog closes every queued unit is restored.
            this.tutorialPlayerUnits.Clear();
            List<UnitController> units = this.unitRoot.GetPlayerUnits( false, false );
            for (int i = 0; i < units.Count; ++i)
            {
                UnitController unit = units[i];
                unit.StopDead(unitController =>
                {
                    // A unit already queued is ignored, so it does not get a second dialog before
                    // the first one closes.
                    if (this.tutorialPlayerUnits.Contains(unitController))
                    {
                        return;
                    }
                    unitController.TutorialRecoveryDead();
                    this.tutorialPlayerUnits.Enqueue(unitController);
                    DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_RECOVERY_DEAD, GameUtility.DialogPosition.Middle, () =>
                    {
                        while (this.tutorialPlayerUnits.Count > 0)
                        {
                            UnitController enqueueUnit = this.tutorialPlayerUnits.Dequeue();
                            enqueueUnit.TutorialDeadToRecovery();
                        }
                    }, false);
                });
            }
        }

        // リーダースキル
        this.LeaderSkill.DoSetPlayer(this.IsResume, false);
        // The enemy leader skill applies only in a battle whose enemy has no intruder.
        if (this.IsBattle && GamePlayManager.Instance.Enemy.HasIntruder == false)
        {
            // 侵入者の時はリーダースキル使えない
            this.LeaderSkill.DoSetEnemy(this.IsResume, false);
        }
        // Fades in from black over 1.0 s while the area starts.
        this.fadeMask.FadeIn(null, Color.black, 1.0f);    // フェード

        // On a fresh start the slates are dropped and field objects are placed using the
        // large-enemy check. A resume skips both.
        if (!this.IsResume)
        {
            this.fieldRoot.SetSlate();   // マスを落とす

            this.fieldRoot.SetFieldObj(this.IsLargeUnitArea);
        }

        // 再戦トグル初期化
        if (!this.IsResume)
        {
            // The saved battle-speed option is reset only on a fresh start.
            GamePlayManager.Instance.ResumeIsOptBtlSpeed = false;
        }

        if (isMpMode)
        {
            this.InitMp();
        }

        // Started by method name, so renaming StartShowArea breaks this call.
        this.StartCoroutine("StartShowArea");
    }

    private void InitMp()
    {
        // Sets up the manager's multiplayer state before the time counts restart and the views are
        // built.
        GamePlayManager.Instance.InitMp();

        MpManager.Instance.RestartTimeCounts(this.IsResume);

        if (this.tickerObj != null)
        {
            UnityUtility.Active(this.tickerObj);

            if (this.IsResume == false)
            {
                // 対人戦スタートチッカー
                UITickerController.Request(
                    UITickerController.eType.BTL_START_BTL,
                    0,
                    GameManager.Instance.MapPathId.ToString(),
                    string.Empty,
                    string.Empty,
                    string.Empty);
            }
        }

        // The battler root is parented under the field at its origin, then initialised with this
        // controller.
        GameObject mpBattlerRootObj = UnityEngine.Object.Instantiate(this.mpBattlerRootPfb);
        mpBattlerRootObj.transform.SetParent(this.fieldRoot.gameObject.transform);
        mpBattlerRootObj.transform.localPosition = Vector3.zero;

        mpBattlerRoot = mpBattlerRootObj.GetComponent<MpBattlerRootController>();
        mpBattlerRoot.Init(this, GamePlayManager.Instance.IsFortress);

        if (this.menuBtnObj != null)
        {
            this.menuBtnObj.transform.localPosition = new Vector3(4, 12, 0);
        }

        if (this.mpDisableObjs != null)
        {
            for (int i = 0; i < this.mpDisableObjs.Length; ++i)
            {
                this.mpDisableObjs[i].SetActive(false);
            }
        }

        if (this.mpEnemyBoostCollider != null)
        {
            this.mpEnemyBoostCollider.gameObject.SetActive(true);
        }

        if (this.mpBattlerBonusCollider != null)
        {
            this.mpBattlerBonusCollider.gameObject.SetActive(true);
        }

        // 天候エフェクト生成
        this.CreateWeatherBg(GamePlayManager.Instance.Weather);

        // ボード作成
        this.mpParamRateBoard = this.guiController.CreateParamRateBoard();

        // オフライン関係初期化
        this.offlineCheckTimer = 60f;
        this.offlineLv = 0;

        this.InitMpPlayersHpPer();

        // 魔城討伐戦のボスのHP取得コールバックをセット
        GamePlayManager.Instance.GetFortressBossHpCallback = this.GetFortressBossHp;
    }

    private void UninitMp()
    {
        // Undoes what InitMp did for player HP and the fortress boss HP callback.
        this.UninitMpPlayersHpPer();

        GamePlayManager.Instance.GetFortressBossHpCallback = null;
    }

    /// <summary>
    /// エリアを開始.
    /// </summary>
    private IEnumerator StartShowArea()
    {
        // Waits until the end of the current frame, so everything made in Start exists before the
        // area is shown.
        yield return m_waitEndFrame;
        if (this.IsResume)
        {
            // A resumed battle restores its area. Otherwise a new area is shown.
            this.ShowResumeArea();
        }
        else
        {
            this.ShowArea();
        }

    }

    /// <summary>
    /// Yield instructions are created once and reused rather than allocated on every wait.
    /// </summary>
    private WaitForEndOfFrame m_waitEndFrame = new WaitForEndOfFrame();

    private WaitForFixedUpdate m_waitFixedUpdate = new WaitForFixedUpdate();

    private int bitSemapho;

    /// <summary>
    /// Sound clips assigned in the inspector.
    /// </summary>
    public AudioClip LoseSE;

    public AudioClip unitStopSE;

    public AudioClip intruderSE;

    GameObject m_obj_eff_awaken_trans;

    private System.Action runModuleEndAction;

    /// <summary>
    /// デバッガー
    /// </summary>
    private UIGameDebugController debugger;
}

#endregion
