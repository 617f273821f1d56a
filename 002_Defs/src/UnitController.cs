using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using SmoothMoves;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    public GameObject Root;
    public GameObject SpriteRoot;
    public GameObject Parts;
    private int sameFrameHealCount = 0;

    #region サウンド
    // スキルスタンバイ
    public AudioClip SkillStandbySE;
    // 必殺スキルスタンバイ
    public AudioClip seAwakenReady;
    // 離脱
    public AudioClip DeadSE;
    public AudioClip sePartyAttackPreAura;
    // 移動攻撃滞空
    public AudioClip seMovingAttack;
    // 移動攻撃着地
    public AudioClip seMovingAttackLanding;
    #endregion


    #region Shader 参照
    /// <summary>
    /// 現在のシェーダー
    /// </summary>
    [SerializeField]
    Shader currentShader = null;
    /// <summary>
    /// 全滅スキルのシェーダー
    /// </summary>
    [SerializeField]
    Shader waveShader = null;
    /// <summary>
    /// 登場スキルの通常時のシェーダー
    /// </summary>
    [SerializeField]
    Shader vtHideShader = null;
    /// <summary>
    /// 登場スキルシェーダー（上下のみ表示）
    /// </summary>
    [SerializeField]
    Shader vtShowShader = null;

    #endregion

    /// <summary>
    /// BOSSバリア時の見えないキャラのスプライト
    /// </summary>
    protected GameObject unitSprite;
    /// <summary>
    /// 攻撃矢印などのエフェクトのルート（フィールド相対的な座標系）
    /// </summary>
    public GameObject UnitAtkRoot;
    /// <summary>
    /// 前面エフェクトのルート
    /// </summary>
    [SerializeField]
    protected GameObject TopEffectRoot = null;
    /// <summary>
    /// 中間エフェクトのルート
    /// </summary>
    [SerializeField]
    protected GameObject CenterEffectRoot = null;
    /// <summary>
    /// 背面エフェクトのルート
    /// </summary>
    [SerializeField]
    protected GameObject BottomEffectRoot = null;
    /// <summary>
    /// 前面エフェクトのルート（スプライト相対的な座標系）
    /// </summary>
    [SerializeField]
    protected GameObject TopEffectInSprite = null;
    /// <summary>
    /// 中間エフェクトのルート（スプライト相対的な座標系）
    /// </summary>
    [SerializeField]
    protected GameObject CenterEffectInSprite = null;
    /// <summary>
    /// 背面エフェクトのルート（スプライト相対的な座標系）
    /// </summary>
    [SerializeField]
    protected GameObject BottomEffectInSprite = null;

    /// <summary>
    /// スプライト相対のエフェクトコントローラー
    /// </summary>
    protected EffectController spriteHaveEffect = null;

    #region Obj Data参照
    // 鉄壁オーラ
    [SerializeField]
    protected GameObject objIronWallTop1;
    [SerializeField]
    protected GameObject objIronWallTop2;
    [SerializeField]
    protected GameObject objIronWallLeft1;
    [SerializeField]
    protected GameObject objIronWallLeft2;
    [SerializeField]
    protected GameObject objIronWallRight1;
    [SerializeField]
    protected GameObject objIronWallRight2;
    [SerializeField]
    protected GameObject objIronWallBottom1;
    [SerializeField]
    protected GameObject objIronWallBottom2;
    [SerializeField]
    protected GameObject objIronWallLT;
    [SerializeField]
    protected GameObject objIronWallRT;
    [SerializeField]
    protected GameObject objIronWallLB;
    [SerializeField]
    protected GameObject objIronWallRB;
    // 鉄壁コントローラー
    protected IronWallController ironWallTop1 = null;
    protected IronWallController ironWallTop2 = null;
    protected IronWallController ironWallLeft1 = null;
    protected IronWallController ironWallLeft2 = null;
    protected IronWallController ironWallRight1 = null;
    protected IronWallController ironWallRight2 = null;
    protected IronWallController ironWallBottom1 = null;
    protected IronWallController ironWallBottom2 = null;
    protected IronWallController ironWallLT = null;
    protected IronWallController ironWallRT = null;
    protected IronWallController ironWallLB = null;
    protected IronWallController ironWallRB = null;
    #endregion

#if NDEBUG

#else

    // 行動履歴 デバッグ
    [SerializeField]
    private tk2dTextMesh dbgText = null;
#endif

    /// <summary>
    /// HPゲージ表示領域。Unit内の特定位置に表示できるように切り分けた
    /// </summary>
    public GameObject HpRoot = null;

    /// <summary>
    /// HPゲージ共通Objectたち。どうやら生成されていないことある（仕様上は生成されるハズだが）
    /// </summary>
    private GameObject HpObject = null;

    /// <summary>
    /// HPゲージ。HPロードが遅くなったため必要に応じて生成する。それに伴いた諸々の都合上Unitに持つことになる
    /// </summary>
    private UnitHpGaugeController hpGauge = null;

    private bool isLoadedHp = false;

    /// <summary>
    /// チャージ必殺技をつけているかどうか
    /// </summary>
    ///<remarks>必殺DOS:時間指定スキルキャンセル判定チェック：スキル開始時にのみチェックされる必覚スキルにチャージ必殺技が含まれなくなった為に追加</remarks>
    private bool needDetachCharge = false;

    /// <summary>
    /// チャージ必殺技が必覚に含まれているかどうか
    /// </summary>
    private bool attachedChargeSkill = false;

    /// <summary>
    /// 再生中のHyryERegistエフェクト
    /// </summary>
    private bool isPlayingHyperRegistEffect = false;

    /// <summary>
    /// スキル発動可能演出のobj
    /// </summary>
    public GameObject skillReadyObject;
    /// <summary>
    /// スキル発動可能演出のsprite
    /// </summary>
    private tk2dCustomSprite skillReadySprite;

    private TypeIconController typeIcon;

    // チェインの＋にあたるボックス
    public GameObject chainPlusObject;

    // 移動攻撃アイコン
    public GameObject skillMovingAtkObject;

    // 必殺スキル出撃済みアイコン Timming方式になる前は非必殺スキルはTurn 1 行動に行く際に出ていたがTiming方式に変えたことで動いた瞬間出る
    public GameObject StrongObject;
    private AnimationController strongIcon;

    // 強撃ターン数を表示するオブジェクト
    public GameObject targetIconObject;
    // インスタンス
    private TargetIconController targetIcon;

    #region 状態異常表示アイコン
    // 状態異常表示アイコンのルート
    public GameObject statusIcons;
    private List<GameObject> buffIconArray = new List<GameObject>(12);
    #endregion

    #region 追加攻撃回数表示系
    protected UnitRootController unitRoot = null;
    protected FieldRootController fieldRoot = null;
    private UnitAtkTextController unitAtkText = null;
    #endregion 追加攻撃回数表示系

    #region フィールドアイテム表示系
    // field item表示ルート
    public GameObject fieldItemRoot;
    private FieldItemUnitShowController fiuShowCtrl;
    #endregion フィールドアイテム表示系

    #region 特殊ステータス表示系
    public GameObject abilityObj;
    private UnitAbilityController abilityIcons;
    public float abilityMeteoInvalidEfcTimer = 0f;
    #endregion

    /// <summary>
    /// スキル発動中フラグ。OnSkillStart ～OnSkillEnd 間ではTRUE
    ///※必殺中かReadyActionをまたいだ中
    /// </summary>
    protected int skillSemapho = 0;

    /// <summary>
    /// OnSkillStartに渡された方向の値を記憶する領域。SkillEventControllerにも同じ物を持つことになるが扱いたいところで扱う
    /// </summary>
    private int indir;

    // エッジアーマー 攻撃対象 敵ユニット 自身
    private IEnumerator showEdgeArmorTargetEnumerator;

    // 墓石オブジェクト
    public GameObject graveObject;
    private UnitGraveController graveController;

    public tk2dSprite edgeArmorTargetSprite;
    private bool tskillok_effect_bootable;
    // ドロップ中の生存を示す変数 StartMove終了後に不死身状態を解除するために使用する
    private bool doItemAbsorbFlg = false;
    // 着地ダメージ処理中か否かの判定フラグ true なら AND ユニットが倒れている場合に着地ダメージ処理を解除に入る
    private bool needStompFlg = false;
    // 吹き飛ばしを受けた時にのけぞりを行わないようにするためのフラグ
    private bool knockBackIgnoreFlg = false;

    private bool isHitMove;

    protected GameUnitModel model;
    private UnitLeaderSkillHelper leaderSkillHelper;
    private UnitSoulHelper soulHelper;

    private bool isSoulBootAnimation;

    public const float hpRecoveryAtkUpEffectTime = 0.25f;

    private const float awakenOkDelayTime = 0.285f;

    private GameObject stunEffect = null;
    private bool isShowSleepEffect = false;
    private GameObject sleepEffect = null;

    #region ダメージ処理計算を簡略化するために、UnitHpGaugeから戻された値　特性バフ・特性に応じて途中で書き換わるためにUnitHpGaugeの値は使われず、こちらを使うようになる

    // 回復できないかどうか 特性・ギミック（Amsentfの悪だくみ方式で処理されてしまうらしいので t_ability_def を使う）
    private int abDefPoint;

    #endregion

    private GameUtility.Attr[] subAttrAry1 = new GameUtility.Attr[1];
    private GameUtility.Attr[] subAttrAry2 = new GameUtility.Attr[2];

    /// <summary>
    /// 特殊能力処理クラス。実際はLSの処理なども再現としようとしているっぽい
    /// </summary>
    protected UnitAbilityHelper abilityHelper;

    /// <summary>
    /// ユーザーに付加された特性を管理するクラス
    /// </summary>
    protected UnitBuffHelper buffHelper;

    /// <summary>
    /// スキルコントローラー
    /// </summary>
    protected SkillController skillCtl = null;
    protected SkillController skillCtl2 = null;

    /// <summary>
    /// 必殺演出なら
    /// </summary>
    protected bool doingAwakenSkill = false;

    /// <summary>
    /// 必殺スキルコントローラー
    /// </summary>
    protected SkillController awakenSkillCtl = null;
    protected SkillController awakenSkillCtl2 = null;

    protected bool doingAutoSkill = false;
    protected SkillController autoSkillCtl = null;
    protected SkillController autoSkillCtl2 = null;

    // スキル開始した時間を見ている
    private float tskillok_delaytime = 0;

    // チェイン＋演出中かどうか
    private bool isChainPlusPlay = false;

    // ドロップアイテムを取得したかどうか
    private bool isDropItem = false;

    // アニメ処理中に死亡状態を検知した時。true: デスアニメを再生する false: 倒れているだけ
    private bool readyDeadAction = false;

    // チェイン中を数値化
    private int comboCount = 0;

    // チェイン中フラグ
    private bool isCombo = false;

    private int buffComboCount = 0;

    // 移動中フラグ
    private bool moving = false;
    // ユニットスプライトアニメ用オブジェクト
    protected AnimationController unitSpriteAnimation;
    protected Vector3 unitSpritePosition;

    #region ユニット行動開始ガイド
    // 移動可能かどうか
    private bool isOnMove = false;
    // 攻撃可能方向矢印 0上1右2下
    public GameObject[] attackArrows;
    private int[,] temp_GetAtkRange = new int[3, 3];
    private Vector3 defaultPosition = Vector3.zero;
    private AttackArrowController[,] attackArrow = new AttackArrowController[3, 3];
    #endregion

    #region Handler
    /// <summary>
    /// 攻撃される側の最後に追加された攻撃が終わった際に呼ばれるコールバック
    /// </summary>
    private UnitHandler attacked;

    /// <summary>
    /// 1ターンの中でのチェイン処理すべてが終わった時に呼ばれるコールバック
    /// </summary>
    private UnitHandler comboFinish;

    /// <summary>
    /// スキルやアビリティなどすべての演出が終わった時に呼ばれるコールバック
    /// </summary>
    protected Action<UnitController> skillFinish;

    /// <summary>
    /// Eventレベルの MessageHandler における AddListener 時のキーにあたる
    /// </summary>
    private UInt16 handlerKey;

    private Action<UnitController> finishMove;
    private Action<UnitController> finishMoveReturn;
    private Action<UnitController> finishReposition;
    #endregion Handler

    /// <summary>
    /// 現状の偶数プラスチェイン数、攻撃モーション分とEnergy関連など直接の計算には影響ない値は引いてある
    /// </summary>
    private int totalPlusComboNum = 0;

    /// <summary>
    /// 現状の偶数バチェイン数
    /// </summary>
    private int totalBuffComboNum = 0;

    private int totalComboNum = 1;
    private Queue<int> PlusAtkQue = new Queue<int>();
    private Queue<StAttackStack> attackQue = new Queue<StAttackStack>();

    //現在攻撃中フラグ
    private bool isComboAttack;

    //現在適用中の相性属性
    private int attrCombo = 0;

    //最終攻撃
    private bool isLastAttack;

    // 攻撃の種類　初期値は Same
    private GameUtility.AttackType atkType = GameUtility.AttackType.Same;
    // 攻撃を行っているかどうかを見るフラグ
    private bool attacking = false;

    // ホーミングを受けている最中かどうか
    private bool receivingHomingAttack = false;

    // CO017K攻撃を受けている最中かどうか
    private int receivingCo017kAttack = 0;

    // CO015N2攻撃を受けている最中かどうか
    private bool receivingCo015n2Attack = false;

    // CO0020R1攻撃を受けている最中かどうか
    private bool receivingCo0020r1Attack = false;

    /// <summary>
    /// 現在のアニメ状態を control要素として持っている
    /// </summary>
    protected int isAnimation = 0;

    #region 登場
    protected bool isReadyAnimation;
    protected float showAnimationTimer = 0;
    protected readonly int isShowAnimation = (1 << 0);

    protected float showAnimationTime = 0.3f;
    private float areaMoveAnimationTimer = 0;
    protected readonly int isAreaMoveAnimation = (1 << 1);
    private readonly float areaMoveAnimationTime = 0.3f;
    private Vector3 startPosition = Vector3.zero;
    private int showState = -1;
    #endregion

    #region 強X技出玉
    protected readonly int isLSkillPopAnimation = (1 << 2);
    private float lSkillPopAnimationTimer;
    private readonly float lSkillPopAnimScale = 1.4f;
    #endregion

    #region チェイン
    protected readonly int isComboAnimation = (1 << 3);
    private float comboAnimationTimer;
    private readonly float comboMoveLength = 50f;
    private List<StComboData> comboDataList = new List<StComboData>();
    #endregion

    #region 攻撃
    protected readonly int isAttackAnimation = (1 << 5);
    private float attackWaitAnimationTimer = 0;
    private float attackAnimationTimer = 0;
    // false: OutCurve true: BackCurve
    private bool attackAnimationCounter = false;
    private Vector3 attackVector;
    private bool attackMoveAnim = false;
    private readonly float attackWaitAnimationTime = 0.2f;
    private readonly float attackWaitMoveLength = 25f;
    private List<StAttackData> attackDatas = new List<StAttackData>();
    private readonly float trampleDelayTime = 0.15f;
    private readonly float _atkDelayTime = 0.13f;
    private AttackAnimationState attackAnimationState = AttackAnimationState.None;
    private WaitForSeconds waitFinishAttack = new WaitForSeconds(0.1f);
    private Vector3[] vec_GetAttackVector = new Vector3[8];
    #endregion

    #region 回避移動
    protected readonly int isDodgeAnimation = (1 << 6);

    private float dodgeAnimationTimer = 0;
    private Vector3 dodgeVector;
    private readonly float dodgeAnimationTime = 0.2f;
    private readonly float dodgeMoveLength = 50f;
    #endregion

    #region Dmg
    protected readonly int isReceiveAnimation = (1 << 7);
    private float receiveAnimationTimer;
    private float receiveAnimationRad;
    private float startReceiveRad;
    private Vector2 startReceiveOffset = Vector2.zero;
    private readonly float receiveAnimationTime = 0.1f;
    private float receiveMoveLength = 10f;
    private Queue<StReceiveData> receiveQue = new Queue<StReceiveData>();
    private List<int> targets_ReceiveDetachBuff = new List<int>(128);
    #endregion

    #region 死亡
    protected readonly int isDeadAnimation = (1 << 8);
    private float deadAnimationTimer = 0;
    #endregion

    #region 敵の強化攻撃直後、即DisappearでHideアニメが消えてしまうためHideアニメを遅延させる
    // infinity-storyf 例：リゲルサンライズ 虹の福音 リゲル
    protected readonly int isDelayTransformHideAnimation = (1 << 19);
    private float delayTransformHideAnimationTimer;
    private float delayedHideAnimationTime = 1f;
    #endregion

    #region 蘇生
    protected readonly int isReviveAnimation = (1 << 13);
    private float reviveAnimationTimer;
    #endregion

    #region 移動
    protected readonly int isMoveAnimation = (1 << 9);
    protected readonly int isMovingAttackAnimation = (1 << 15);
    // 移動座標(開始式発動時の座標)
    private Vector3 startMovePos;
    // 移動攻撃座標(ユニットを攻撃する側がターゲットにもっとも近い移動可能マスまで移動してから攻撃を行うためだけに使われる演出上座標)
    private Vector3 endMovePos;
    // 移動攻撃演出上座標
    private Vector3 startMovingAttackPos;
    // 移動攻撃演出上座標
    private Vector3 endMovingAttackPos;
    // 移動攻撃演出上着地座標
    private Vector3 landingMovingAttackPos;
    // 移動復帰座標
    private Vector3 moveReturnPos;
    // 吹っ飛ばし最終座標 演出には関わらない
    private Vector3 finishMovePos;
    // 移動時に Vector3.down で加算されるパワー Vector3.downは g のような物
    private float moveJumpingPower;
    private float moveAnimationTimer = 0;
    private float movingAttackAnimationTimer = 0;
    private float moveReturnAnimationTimer = 0;
    // 移動攻撃時の演出時間
    private float movingAttackAnimationTime;
    // デフォルト通常移動アニメ時間
    private const float moveAnimationTimeDefault = 0.3f;

    private readonly float moveReturnAnimationTime = 0.1f;

    private WaitForSeconds waitMovingAtkLanding = new WaitForSeconds(0.185f);

    // 移動先オーバーライド 撃破をしない移動 多分吹っ飛ばし系列
    protected readonly int isMoveReturnAnimation = (1 << 10);
    private float moveAnimationTime = .3f;
    #endregion

    #region 移動フェードアウト
    // 4回行動可能ゲージが溜まっているユニットを倒し追加4回行動可能になった場合、既に倒れているユニットの追加行動可能判定が新たに必要になった場合に使用する
    protected readonly int isMoveFadeOutAnimation = (1 << 11);
    private float moveFadeOutTimer = 0;
    private float moveFadeOutSpeed = 1;
    private readonly float moveFadeOutTime = 0.2f;
    private bool isMoveFadeOuting = false;
    #endregion 移動フェードアウト

    #region イベントリジェクト
    protected readonly int iSEscapeAnimation = (1 << 12);
    #endregion

    #region 強X技ボタン点灯アニメーション
    // 強X技ボタン点灯アニメーション中かどうか
    private bool isSkillReadyIconAnimation = false;
    // 強X技ボタンアニメーション用タイマー
    private float skillReadyIconAnimationTimer = 0.0f;
    // 強X技ボタンアニメーション時間
    private float skillReadyIconAnimationTime = 0.2f;
    #endregion

    #region 除去時の後処理
    private Action<int> whenRemove;
    #endregion

    #region 敵機能用
    private int comboNum;
    private int comboNumWithAvoided;
    private int totalStun;
    #endregion

    #region エフェクト
    // 溜め中エフェクト
    private GameObject effCharging;
    private WaitForSeconds waitAbiBarrierGuardEff = new WaitForSeconds(0.3f);
    #endregion

    #region Bit
    private bool isBitMoveStartTiming = false;
    #endregion

    public const float BarrierBreakWaitTime = 0.3f;

    #region Awaken後処理
    public AwakenAfterData awakenAfterData;
    private AwakenBonusJudgeData awakenBonusJudge = default(AwakenBonusJudgeData);
    private bool doNotPlayEffectAwakenOkYet = true;
    #endregion

    #region 乱入
    // 乱入ユニットかどうか
    private bool showIntruder = false;
    #endregion

    protected bool isVisualTransforming = false;

    // 表示終了フラグ
    private bool showed = false;

    #region DMG Bonus
    private bool isShowStrongIcon = false;

    private readonly float playerShowMoveLength = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * 8;

    private readonly float intruderShowMoveLength = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * 3;

    private Vector3 intruderShowOffPosition = Vector3.zero;

    private Vector3 intruderShowStartPosition = Vector3.zero;

    private Vector3 areaMoveStartPosition = Vector3.zero;

    protected int[] killPt = new int[2];
    protected int[] get2x2dmgBonusPt = new int[2];
    protected int[] killActionBonusPt = new int[2];
    protected int[] get2x2actionBonusPt = new int[2];
    #endregion

    #region EndTurn
    // ターン経過後の 瞬き数値表示演出の処理待ちに使われている値
    private bool showedTypeIcon;
    // ターン経過後の 瞬き数値表示演出の処理待ちに使われている値
    private bool showedAbilityIcon;
    #endregion

    #region BitBoss
    private int bitBossUid;
    #endregion

    // チェインをロックして順次変えていくために使われている
    private bool lockComboText;
    // チェインをロックして順次変えていくために使われている
    private int beforeComboText;

    private Stack counterTextStack = new Stack();
    private Stack comboCounterTextStack = new Stack();
    private GameUtility.Dir dmgTxtDir = GameUtility.Dir.Right;

    // チェインエフェクト用
    private bool lockAttackEffect;
    private int attackEffectIndex;
    private Queue<StAttackEffect> atkEffectQueue = new Queue<StAttackEffect>();

    // 反射用マナブースト発動タイマー
    private float reflectSkillEffectTimer;

    #region 登場スキル脱出
    protected readonly int isEscapeToOutAnimation = (1 << 17);
    // 登場スキルに存在するタイマー、長くみえるかどうかの司る値
    protected float escapeOutAnimationTimer;
    // 登場スキルを使ったユニットを隠すためのアニメーションタイマー
    protected float escapeOutAnimationTime = 1f;
    // 脱出演出開始座標
    protected Vector3 escapeStartPos = Vector3.zero;
    // 脱出演出終了座標
    protected Vector3 escapeTargetPos = Vector3.zero;
    // CO3052c
    private Action<UnitController> cbEnduranceEscape;
    #endregion

    protected readonly int isHadesFoodDrainAnimation = (1 << 18);

    #region MultipleMoveAttack
    // マルチムーブ用の追加演出を行うタイミングを司る
    private float addAttackAnimationTimer = 0;
    // マルチムーブ用の追加演出を行うタイミングを司る
    private bool isAddAttackAnimation = false;
    // 演出を開始したユニットだけが本当に追加演出を行うかどうかを判定するために使用する
    private bool isStartAddAttackAnimation;
    // マルチムーブ用の追加演出を行うタイミングを司る finishedAttackAnimation と同じ
    private bool finishUnitAttackAnimation;
    private Dictionary<int, StAttackFlowData> giveToAddAtkData = new Dictionary<int, StAttackFlowData>(32, UnityUtility.IntComparer);
    #endregion

    private bool doTrampleAttack;

    #region bit移動用
    protected readonly int isBitMoveAnimation = (1 << 16);
    private LinerMoveController bitMoveHelper = new LinerMoveController(1f);
    // targetとなるGameObjectに座標を合わせてから移動を開始する
    private System.Action<UnitController> finishBitMove;
    #endregion

    #region Unitリポジション
    protected readonly int isRepositionAnimation = (1 << 14);
    private int repositionState = 0;
    private float repositionZ = layer2;
    private Action[] RepositionActions = new Action[3];
    #endregion

    // AreaZoom時に攻撃矢印がまだ表示が必要かどうか
    protected bool showAttackArrow;

    // コンボエフェクトのオブジェクト
    private GameObject finishComboEffect;

    private bool atkEffectLeft;
    // スキルによる獲得ソウル付与カウンターが処理中かどうか
    private bool haveGotTPSoulBonus;

    // フラグメントスキルを使った時に乗る特性Killボーナスが処理中かどうか
    private bool alreadySkillKillBonusChk;

    // 条件付きブーストスキルが付与されたかどうか
    // 必殺が発動条件として入ってない場合に、途中でオーラが存在しスキルがマナ最大表示になっている時に適用を行わせないために扱っている
    public bool isAfterAwakenToMaxBoostSkill;
    // ComboUI
    private ComboTextController comboText;


    #region 移動のベースを  Update 毎回行うのをやめる
    private bool readyMoveTo = false;
    private bool readyReturnMoveTo = false;
    #endregion

    /// <summary>
    /// 退避できる側のUnitに対して特に用いられる castしてfinish仮装メソッドを走らせ終わったら(Unit個別の部分は記載しない用にした) バトル終了処理へ流すモードを追加
    /// </summary>
    private Action<UnitController> finishMoveFadeOut;

    private float repositionBounceLength;

    /// <summary>
    /// 必殺スキルを使用したかどうか
    /// </summary>
    protected bool usedSkill;

    /// <summary>
    /// リング0No出力用発生源
    /// </summary>
    private SkillEffYsEmitter ysEmitter;

    private SkillEffRockEmitter[] emitters = new SkillEffRockEmitter[3];

    private int nHomingHit;

    private Stack<HomingEmitter> homingSpriteAndSeAssetStack = new Stack<HomingEmitter>(81);

    /// <summary>
    /// スキルコモンキルド敵に反応するエフェクト再生中フラグ
    /// </summary>
    GameObject eff_hyperregist_playing = null;

    public AudioClip fieldItemGetSE = null;

    private UnitFriendBuffController friendBuff = null;
    private System.Action<int> friendBuffDeadCallback = null;

    protected UnitMsgController msgCtl = null;
    /// <summary>
    /// 死亡処理をさせないフラグ
    /// </summary>
    private bool isStopDeadAnimation = false;

    private Action<UnitController> whenDead;

    // ウィッチワールド UIのオブジェクト
    public GameObject awkUiObj;

    private WaitForSeconds waitLeaderBuffTurnAct = new WaitForSeconds(0.1f);

    private List<UnitController> targets_ShowEdgeArmorTarget = new List<UnitController>(25);

    #region property
    public Vector3 SpritePosition
    {
        get
        {
            return this.gameObject.transform.localPosition + this.Root.transform.localPosition + this.SpriteRoot.transform.localPosition;
        }
    }

    #region エフェクトを保持しておくルート
    public GameObject GetCenterEffectRoot() {
        return this.CenterEffectRoot;
    }
    public GameObject GetBottomEffectRoot() {
        return this.BottomEffectRoot;
    }
    #endregion

    /// <summary>
    /// チャージ必殺技が解除されるかどうか
    /// </summary>
    public bool NeedDetachCharge
    {
        get
        {
            return this.needDetachCharge;
        }
    }
    /// <summary>
    /// 行動可能マス数を返す
    /// </summary>
    public int CanMovPos
    {
        get
        {
            return this.model.Mov;
        }
    }

    /// <summary>
    /// AssetId 取得 おそらく isSummonBuff で判定する契約状態のことを指したい
    /// </summary>
    public int AssetId
    {
        get
        {
            return this.model.AssetId;
        }
    }

    /// <summary>
    /// SK_COUNTERのID 特(敵が被Dmgした時に反応)
    /// </summary>
    private Dictionary<int, SkillCounterData> skillCounterDic = new Dictionary<int, SkillCounterData>(25, UnityUtility.IntComparer);
    private Dictionary<int, SkillCounterData> SkillCounterDic
    {
        get { return this.skillCounterDic; }
    }

    /// <summary>
    /// CR_SK_COUNTERのID
    /// </summary>
    private Dictionary<int, SkillCounterData> crossCounterDic = new Dictionary<int, SkillCounterData>(25, UnityUtility.IntComparer);
    private Dictionary<int, SkillCounterData> CrossCounterDic
    {
        get { return this.crossCounterDic; }
    }

    /// <summary>
    /// EDGE_ARMOR スキルのID
    /// </summary>
    private Dictionary<int, SkillCounterData> edgeArmorDic = new Dictionary<int, SkillCounterData>(25, UnityUtility.IntComparer);
    private Dictionary<int, SkillCounterData> EdgeArmorDic
    {
        get { return this.edgeArmorDic; }
    }
    /// <summary>
    /// HPドレイン特性
    /// </summary>
    private Dictionary<int, SkillCounterData> HpDrainDic
    {
        get { return this.unitRoot.HpDrainDic; }
    }

    private AtkDrainEmitter atkDrainEff = new AtkDrainEmitter();

    public bool IsUnit //UnitController
    {
        get { return true; }
    }

    public UnitRootController UnitRoot {
        get {
            return this.unitRoot;
        }
    }

    public void AddPassTurn() {
        ++model.PassTurn;
    }

    /// <summary>
    /// ウィッチワールド対応失敗パターン
    /// </summary>
    public int Col {
        get {
            return this.unitRoot.GetIndexFromUid(Uid, false).col;
        }
    }

    /// <summary>
    /// ウィッチワールド対応失敗パターン
    /// </summary>
    public int Row {
        get {
            return this.unitRoot.GetIndexFromUid(Uid, false).row;
        }
    }

    #endregion

    /// <summary>
    /// パーティ効果の計算をするメソッド
    /// </summary>
    public long GetPartyTotalHp(GameUtility.PartySkillType skillType, GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond) {
        Dmg resultHp = new Dmg(0);
        switch ((int)skillType) {
            case ((int)GameUtility.PartySkillType.MaxHp):
                resultHp += this.GetPartyMaxHp((stand), targetAttr, targetType, pairCond, typeCond);
                break;
            case ((int)GameUtility.PartySkillType.Hp):
                resultHp += this.GetPartyHp((stand), targetAttr, targetType, pairCond, typeCond);
                break;
            case ((int)GameUtility.PartySkillType.HpDmg):
                resultHp += this.GetPartyHpDmg((stand), targetAttr, targetType, pairCond, typeCond);
                break;
        }
        return (long)resultHp.Val;
    }

    public bool IsHandlerType(SkillHandlerType type) {
        return type == SkillHandlerType.Unit;
    }

    public int GetSoulValue(UnitSoulHelper.SoulType stype) {
        return soulHelper.GetValue(stype);
    }

    public bool HasBadStatDmgUp {
        get {
            return HasBadStateAssalt || HasBadStateAssaltF;
        }
    }

    //=============================================================
    //ドロップアイテム取得中（共通デストラクタに行く前から消えているのでドロップアイテム確認中　と こちらが取った　なら残る）
    //=============================================================
    /// <summary>
    /// ドロップ処理で待機状態に当たっているかどうかを判定している C++ 参考
    /// </summary>
    public bool DoItemAbsorbFlg {
        get {
            return this.doItemAbsorbFlg;
        }
        set {
            doItemAbsorbFlg = value;
        }
    }
    //=============================================================
    //着地ダメージ必要フラグ
    //=============================================================
    /// <summary>
    /// 着地ダメージ処理中かどうかを判定するフラグ(C++参考)
    /// </summary>
    public bool NeedStomp {
        get {
            return needStompFlg;
        }
    }
    /// <summary>
    /// 着地ダメージをskipするかどうか
    /// </summary>
    public bool SkipCheckStompFieldSkill {
        get {
            //needStompFlgがfalseのときは詠唱、移動してたらスキップ
            return this.Dead || this.Grave || (!this.NeedStomp) || this.KnockBackIgnoreFlg;
        }
    }
    /// <summary>
    /// 着地ダメージをskipするかどうか
    /// </summary>
    public bool SkipCheckStompFieldObj {
        get {
            //needStompFlgがfalseの場合PPS20にいる場合の実行が可能
            return this.Dead || this.Grave || this.KnockBackIgnoreFlg;
        }
    }
    /// <summary>
    /// 着地ダメージ判定をするフラグをセットする
    /// </summary>
    public void SetStompChkFlg(bool setFlg, bool forceSet = false) {
        if (this.Dead || this.Grave) {
            needStompFlg = false;
            return;
        }
        //スキル関連は強制セットしてスキル設置優先
        if (forceSet || (!forceSet && !needStompFlg)) {
            needStompFlg = setFlg;
        }
    }
    /// <summary>
    /// 着地ダメージ判定をするフラグを削除する リセット
    /// </summary>
    public void ResetStompChkFlg() {
        needStompFlg = false;
    }
    //=============================================================
    //ステップなどでノーダメを貫通させるフラグ
    //=============================================================
    /// <summary>
    /// ノーマルダメージを無視するかどうかを判定するフラグ C++参考
    /// </summary>
    public bool KnockBackIgnoreFlg {
        get {
            return this.knockBackIgnoreFlg;
        }
        set {
            this.knockBackIgnoreFlg = value;
        }
    }
    /// <summary>
    /// 味方もしくは敵のパーティ全員の最大HPを取得
    /// </summary>
    public long GetPartyMaxHp(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond) {
        return this.unitRoot.GetPartyMaxHp(stand, targetAttr, targetType, pairCond, typeCond);
    }
    /// <summary>
    /// 味方もしくは敵のパーティ全員のHPを取得
    /// </summary>
    public long GetPartyHp(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond) {
        return this.unitRoot.GetPartyHp(stand, targetAttr, targetType, pairCond, typeCond);
    }
    /// <summary>
    /// 味方もしくは敵のパーティ全員の減少HP量を取得　必殺のデクリスチャンなどに使われるが使われていない
    /// </summary>
    public long GetPartyHpDmg(GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond) {
        return this.unitRoot.GetPartyHpDmg(stand, targetAttr, targetType, pairCond, typeCond);
    }
    //=============================================================
    //能力値再計算
    //=============================================================
    /// <summary>
    /// 必中ゲージ用の処理 特性にもたせる
    /// </summary>
    private int TrampleLv {
        get {
            if (this.HasAbility(Ability.Trample3))
                return 3;
            if (this.HasAbility(Ability.Trample2) || this.HasAbility(Ability.Trample2AndGiantKiller))
                return 2;
            if (this.HasAbility(Ability.Trample1))
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// 特性 回避強化 取得値があるなら透明が濃い分1,2,3段階の igenHP を変える
    /// </summary>
    private int DodgeUpLv {
        get {
            if (this.HasAbility(Ability.DodgeUp3) || this.HasAbility(Ability.SpeedMove3))
                return 3;
            if (this.HasAbility(Ability.DodgeUp2) || this.HasAbility(Ability.SpeedMove2) || this.HasAbility(Ability.PursuitDodge))
                return 2;
            if (this.HasAbility(Ability.DodgeUp1) || this.HasAbility(Ability.SpeedMove1))
                return 1;
            return 0;
        }
    }

    public void FlashLsFsIcon(bool isLSboot, bool isFSboot) {
        if (isLSboot) {
            this.model.IsLeaderSkillOn = true;
        }
        if (isFSboot) {
            this.model.IsFriendLeaderSkillOn = true;
        }
    }


    public bool IsHit(GameUtility.UnitStand stomperStand, bool isAwaken=false){
        return false;
    }

    /// <summary>
    /// スキル制限フィールド用ゲージ消費関数。
    ///  IsSkillRestrictField(0, 3) の場合に点灯させないために0に引き戻しそのとおりに解釈させてもらった 自信ない
    /// </summary>
    public void SkillOk() {
        SkillPoint = 0;
    }

    #region 見た目のスケール調整用の sprite walk 時の隙間反映させる変数
    public bool IsHitMove
    {
        get
        {
            return isHitMove;
        }

        set
        {
            isHitMove = value;
        }
    }
    #endregion

    public int CounterUpRate { // 特殊ダメージArmor処理で反射ダメージを上げるかどうか
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.CounterDmgUp,UnitLeaderSkillHelper.Order.Leader) ? this.leaderSkillHelper.GetValue<int>(BuffType.CounterDmgUp, 0) : 0;
        }
    }

    public int CounterUpRateF {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.CounterDmgUp,UnitLeaderSkillHelper.Order.Friend) ? this.leaderSkillHelper.GetFValue<int>(BuffType.CounterDmgUp, 0) : 0;
        }
    }


    /// <summary>
    /// 特性　KILLER_FULLの敵対象処理　詳しくはC++　メソッド削ってほかのフラグを見てもいいがわけわからなくなるので直接処理についてるとコメントを書いておく
    /// </summary>
    public bool IsFKillerDmgUpEnemy {
        get {
            return UnityUtility.isEnemy(this.Stand) && !GamePlayManager.IsBattle;
        }
    }
    #region ダメージ乗算系補正
    public virtual float ShowDelayTime
    {
        get { return 0.2f; }
    }
    /// <summary>
    /// インフラに ファストタップを作って貰うまでのつなぎ
    /// </summary>
    public virtual bool HasFirstAttack
    {
        get { return false; }
    }
    /// <summary>
    /// hasFirst とは違う使用確認用 これはなんか存在して持っていたならユニットが消えるまで true 表示上の個数削りの制御を行うので必ずユニットが消える方に使用すること
    /// </summary>
    public virtual bool UsedFirstAttack
    {
        get { return false; }
    }

    /// <summary>
    /// Used とは違う 存在して持っていたならユニットが消えるまで true
    /// </summary>
    public virtual bool UsedHadesFirstAttack
    {
        get { return false; }
    }



    public virtual void PlayFirstAttack(Action m)
    {
        m();

    }

    public virtual void PlayHadesFirstAttack(Action m, GameMainController.HadesSkillQueueData data, float delayTime)
    {
        m();

    }
    #endregion

    public bool HasDrain {
        get {
            return this.HasDrainL | this.HasDrainF;
        }
    }

    public bool HasDrainL {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.DrainByCombo, UnitLeaderSkillHelper.Order.Leader);
        }
    }

    public bool HasDrainF {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.DrainByCombo, UnitLeaderSkillHelper.Order.Friend);
        }
    }
    public int DrainRate {
        get { return leaderSkillHelper.GetDrainRate(false); }
    }
    public int DrainRateF {
        get { return leaderSkillHelper.GetDrainRate(true); }
    }

    public bool HasCounterDmgUpLS {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.CounterDmgUp, UnitLeaderSkillHelper.Order.Leader);
        }
    }

    public bool HasCounterDmgUpFS {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.CounterDmgUp, UnitLeaderSkillHelper.Order.Friend);
        }
    }

    public bool HasCounterLS {
        get { return this.leaderSkillHelper.IsEnable(BuffType.Counter, UnitLeaderSkillHelper.Order.Leader) && this.leaderSkillHelper.GetValue<int>(BuffType.Counter, 0) > 0 && this.leaderSkillHelper.GetValue<int>(BuffType.Counter, 1) == 0; } //反射が発動のパターン
    }

    public bool HasCounterFS {
        get { return this.leaderSkillHelper.IsEnable(BuffType.Counter, UnitLeaderSkillHelper.Order.Friend) && this.leaderSkillHelper.GetFValue<int>(BuffType.Counter, 0) > 0 && this.leaderSkillHelper.GetFValue<int>(BuffType.Counter, 1) == 0; }
    }

    public bool HasReviveBuff {
        get {
            return this.HasBuff(BuffType.Revive);
        }
    }

    public bool HasReviveLS {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.AutoRevive, UnitLeaderSkillHelper.Order.Leader) && model.RevivalRemain > 0;
        }
    }
    public bool HasReviveFS {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.AutoRevive, UnitLeaderSkillHelper.Order.Friend) && model.RevivalRemainF > 0;
        }
    }

    public bool HasRevive {
        get {
            return this.HasReviveBuff || this.HasReviveLS || this.HasReviveFS;
        }
    }
    public bool HasAddAttackL {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.AddAtk, UnitLeaderSkillHelper.Order.Leader);
        }
    }

    public bool HasAddAttackF {
        get {
            return this.leaderSkillHelper.IsEnable(BuffType.AddAtk, UnitLeaderSkillHelper.Order.Friend);
        }
    }



    public bool IsComboWeak {
        get { return this.HasBuff(BuffType.ComboWeak); }
    }

    public int WeakCombo {
        get { return this.IsComboWeak ? this.buffHelper.GetValue<int>(BuffType.ComboWeak) : 0; }
    }



    public bool IsComboGuard {
        get { return this.HasBuff(BuffType.ComboGuard); }
    }

    public int GuardCombo {
        get { return this.IsComboGuard ? this.buffHelper.GetValue<int>(BuffType.ComboGuard) : 0; }
    }

    /// <summary>
    /// 自動ALLが発動するかどうか 業務Lと先敵スキルによる多重付与で条件はキルなしで発動可能
    /// </summary>
    public bool CanFireAutoSkill {
        get {
            //自動スキルが付与され、未発動で、スタンしておらず、ゲージが貯まっていない、マヒ封印スリープされていないかつ　ボスバリアされていないユニット(PPS20が別件のためネガティブで扱わない)
            return this.HasBuff(BuffType.AutoSkill_Dmg) && this.buffHelper.StatusCnt[GameUtility.GetBuffTypeIndex(BuffType.AutoSkill_Dmg)] == 0 && !this.IsStun && !this.SkillCharging && !this.HasBuff(BuffType.Paralysis) && !this.HasBuff(BuffType.SealSkill) && !this.HasBuff(BuffType.Sleep);
        }
    }

    public bool HasForceSetTrapLSFS {
        get { return this.leaderSkillHelper.GetValue(BuffType.TrapEnhance, 2) == 1 || this.leaderSkillHelper.GetFValue(BuffType.TrapEnhance, 2) == 1; }
    }

    /// <summary>
    /// 小デマの火力UPの計算を行う  今後、BossBirdの責務を見て高くて罠設置系のクラス等に移設する可能性もゼロではない
    /// </summary>
    public double GetTrapEnhanceRate(int fsid, bool onAnim) {
        int sum = 0;

        if (this.leaderSkillHelper.IsEnable(BuffType.TrapEnhance, UnitLeaderSkillHelper.Order.Leader)) {
            int foIds = this.leaderSkillHelper.GetValue(BuffType.TrapEnhance, 1);
            if (foIds == 0 || (foIds & (1 << fsid)) > 0) {
                sum += this.leaderSkillHelper.GetValue(BuffType.TrapEnhance, 0);
                if (onAnim) {
                    if (foIds == 0) {
                        if (FieldSkillController.EnableTrapEnhanceIconFlash(fsid)) {
                            this.FlashLsFsIcon(true, false);
                        }
                    }
                    else {
                        this.FlashLsFsIcon(true, false);
                    }
                }
            }
        }
        if (this.leaderSkillHelper.IsEnable(BuffType.TrapEnhance, UnitLeaderSkillHelper.Order.Friend)) {
            int foIds = this.leaderSkillHelper.GetFValue(BuffType.TrapEnhance, 1);
            if (foIds == 0 || (foIds & (1 << fsid)) > 0) {
                sum += this.leaderSkillHelper.GetFValue(BuffType.TrapEnhance, 0);
                if (onAnim) {
                    if (foIds == 0) {
                        if (FieldSkillController.EnableTrapEnhanceIconFlash(fsid)) {
                            this.FlashLsFsIcon(false, true);
                        }
                    }
                    else {
                        this.FlashLsFsIcon(false, true);
                    }
                }
            }
        }

        if (sum <= 0) sum = 100;
        return sum / 100.0;
    }
}
