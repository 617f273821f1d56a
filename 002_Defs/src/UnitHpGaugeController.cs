/*
 * Drives one unit's on-screen HP gauge. Setup chooses between two modes. In boss mode a separate
 * gauge component receives all damage, recovery and attribute changes. Otherwise InitBar builds a
 * three-segment bar set, and the clamped Hp and ShowHp setters turn HP values into pixel widths
 * (hpdim and effdim). Each frame, Update runs the blink, damage and recovery animations and then
 * has UpdateAllBars copy those widths into the bars. The reverse effect chains per-frame steps
 * through animAction and ends by settling the new HP. Stun, block, skill-counter and remaining-HP
 * gauges are passed through to their own controllers.
 */
using UnityEngine;

public class UnitHpGaugeController : MonoBehaviour
{
    public GameObject BarRoot;
    public GameObject BarEffectRoot;
    AnimationController barEffAnim;
    public GameObject GvmBossGauge;
    public GameObject AttrObj;
    public GameObject SubAttrObj1;
    public GameObject SubAttrObj2;
    public GameObject SubAttrIconObj1;
    public GameObject SubAttrIconObj2;
    public GameObject EmblemObj;
    public GameObject SkillCountObj;
    public GameObject StunGaugeObj;
    public GameObject BlockGaugeObj;
    public HpTextController HpTxtCtrl;

    StunGaugeController     stunGauge;
    UnitBlockHpGaugeController  blockGauge;
    UnitGvmHpGaugeController    gvmgauge;

    static string TAG = "UnitHpGaugeController";
    /// <summary>
    /// Full-bar sweep durations in seconds. An animation lasts this value times the fraction of the
    /// bar it covers, so a normal-size hit removing half the bar animates for about 0.165 s, after
    /// the 0.33 s AnimationDelayTime.
    /// </summary>
    public static readonly float NormalAnimationTime = 0.33f;
    public static readonly float LargeAnimationTime = 0.7f;
    public static readonly float AnimationDelayTime = 0.33f;

    /// <summary>
    /// Used as the blink alpha |sin(Time.time * 6)|, which peaks about every 0.52 seconds.
    /// </summary>
    public static readonly float blinkAnimationSpeed = 6f;  // 点滅速度

    public static readonly int GVM_ONE_GAUGE_HP = 10000000;
    /// <summary>
    /// Fixed HP text colour for Dark-attribute units; every other attribute copies the colour of
    /// the first bar instead.
    /// </summary>
    static readonly Color HP_PERCENT_DARK = new Color(0.7411765f, 0.36862746f, 1f);
    
    /// <summary>
    /// OnDamage finishes any running recovery, and OnRecovery finishes any running damage, before
    /// starting. The two animations can therefore share animationTimer, animationDelayTimer,
    /// startDimX, endDimX and animTime.
    /// </summary>
    bool isDamageAnimation = false;
    bool isRecoveryAnimation = false;
    float animationTimer = 0;
    /// <summary>
    /// While positive, this holds the damage or recovery animation still and counts down by frame
    /// time; at zero or below, the animation advances.
    /// </summary>
    float animationDelayTimer = -1;
    float startDimX = 0;
    float endDimX = 0;
    float animTime = 0;
    bool isBlinkAnimation = false;

    /// <summary>
    /// hpdim is the width of the current HP and effdim is the width of the trailing effect bar.
    /// allBarDim starts at one so that widths computed before InitBar do not divide by zero, and
    /// InitBar replaces it with the first bar's full size.
    /// </summary>
    private Vector2 hpdim = new Vector2(0, 0);
    private Vector2 effdim = new Vector2(0, 0);
    private Vector2 allBarDim = Vector2.one;

    /// <summary>
    /// All tk2d sprites under this object, inactive ones included, gathered once in Awake. SetAlpha
    /// fades them and GetAlpha reads the first.
    /// </summary>
    tk2dBaseSprite[] sprites;

    GameUtility.UnitStand stand;
    GameUtility.Attr attr;
    bool isActiveLeader = true;
    bool isActiveFriend = true;
    /// <summary>
    /// bars live under BarRoot and are drawn normally; rotbars live under BarEffectRoot and are
    /// only shown by the reverse effect.
    /// </summary>
    UnitHpGaugeBar[] bars;
    UnitHpGaugeBar[] rotbars;
    GameUnitModel unitmodel;
    /// <summary>
    /// Fractions of OveredHp for the base, first-boost and second-boost segments, set by InitBar.
    /// </summary>
    float srcw;
    float secondw;
    float thirdw;
    int nSubattr = 0;
    GameUtility.Attr[] subAttrs;

    /// <summary>
    /// True only when Setup asked for a boss gauge and GvmBossGauge is assigned. Most methods then
    /// return early or forward to gvmgauge.
    /// </summary>
    bool isGvmBossGauge = false;
    bool isPause = false;

    /// <summary>
    /// Normal-size units get the short sweep and any other size the long one.
    /// </summary>
    public static float AnimationTime(GameUtility.Size size)
    {
        if (UnityUtility.isNormal(size))
        {
            return NormalAnimationTime;
        }
        return LargeAnimationTime;
    }

    /// <summary>
    /// While paused, Update does nothing at all, so every animation freezes where it is.
    /// </summary>
    public void Pause(bool flag) { isPause = flag; }

    GameUnitModel UnitModel
    {
        get { return unitmodel; } 
        set { unitmodel = value; }
    }

    // サイズの大きい Gauge であるか？
    bool IsLargeGauge { get { return isGvmBossGauge || isBoss; } }

    /// <summary>
    /// 変化中か
    /// </summary>
    public bool IsDoing
    {
        // Reads blockGauge directly, so BlockGaugeObj must be assigned for this property to be
        // usable. Callers can poll it to wait until damage, recovery, boss-gauge or block-gauge
        // motion ends.
        get { return isRecoveryAnimation || isDamageAnimation || (isGvmBossGauge && gvmgauge.IsDamageAnimation) || blockGauge.IsDoing; }
    }

    #region ステータスアップ
    /// <summary>
    /// ステータスアップ発動倍率
    /// </summary>
    double upRate = 1.0;
    /// <summary>
    /// Clamped to at least 1.0, so 1.0 means no boost. OveredHp and InitBar only count the rate
    /// when it is above 1.0.
    /// </summary>
    double Rate
    {
        get { return upRate; }
        set
        {
            upRate = value;
            if (upRate < 1.0)
            {
                upRate = 1.0;
            }
        }
    }

    /// <summary>
    /// ステータスアップ（フレンド）発動倍率
    /// </summary>
    double upFriendRate = 1.0;
    /// <summary>
    /// Same clamp as Rate; a value of 1.0 leaves the friend segment empty.
    /// </summary>
    double FriendRate
    {
        get { return upFriendRate; }
        set
        {
            upFriendRate = value;
            if (upFriendRate < 1.0)
            {
                upFriendRate = 1.0;
            }
        }
    }

    /// <summary>
    /// ガチャバトル種族ボーナス発動倍率
    /// </summary>
    double upGvmRate = 1.0;
    /// <summary>
    /// Same clamp as Rate; it scales MaxHp before either boost is applied.
    /// </summary>
    double GvmRate
    {
        get { return upGvmRate; }
        set
        {
            upGvmRate = value;
            if (upGvmRate < 1.0)
            {
                upGvmRate = 1.0;
            }
        }
    }

    long maxHp = 0;
    /// <summary>
    /// Negative input is stored as zero.
    /// </summary>
    public long MaxHp
    {
        get { return maxHp; }
        set
        {
            maxHp = value;
            if (maxHp < 0)
            {
                maxHp = 0;
            }
        }
    }

    /// <summary>
    /// Truncated toward zero; for example, MaxHp 1000 with GvmRate 1.25 gives 1250.
    /// </summary>
    long MaxHpWithGvmBuff
    {
        get { return (long)(MaxHp * GvmRate); }
    }

    // ステータスアップ込みの最大HP
    long OveredHp
    {
        get
        {
            // Rates above 1.0 are added together, not multiplied. With MaxHpWithGvmBuff 1000, Rate
            // 1.5 and FriendRate 1.2, r is 2.7 and OveredHp is 2700; with only Rate 1.5 it is
            // 1500; with neither, r falls back to 1.0.
            double r = Rate > 1.0 ? Rate : 0;
            r += FriendRate > 1.0 ? FriendRate : 0;
            if (r < 1.0) r = 1.0;
            return (long)(MaxHpWithGvmBuff  * r);
        }
    }
    #endregion

    long hp = 0;
    long Hp
    {
        get { return hp; }
        set
        {
            // Clamped to the range 0 to OveredHp, so OveredHp must already reflect the current
            // rates. For example, hp 750 of OveredHp 1500 on a 200-wide bar gives an hpdim.x of
            // 100.
            hp = value;
            if (hp < 0)
            {
                hp = 0;
            }
            else if (hp > OveredHp)
            {
                hp = OveredHp;
            }
            Vector2 dim = new Vector2((float)(allBarDim.x * ((double)hp / OveredHp)), allBarDim.y);
            hpdim = dim;
        }
    }
    long showHp = 0;
    long ShowHp
    {
        get { return showHp; }
        set
        {
            // Mirrors Hp but drives effdim, the trailing bar that damage and recovery animate
            // toward.
            showHp = value;
            if (showHp < 0)
            {
                showHp = 0;
            }
            else if (showHp > OveredHp)
            {
                showHp = OveredHp;
            }
            Vector2 dim = new Vector2((float)(allBarDim.x * ((double)showHp / OveredHp)), allBarDim.y);
            effdim = dim;
        }
    }

    /// <summary>
    /// Must run after Awake, because InitSubAttr checks sprites and the later alpha calls use the
    /// stun and block gauges fetched there.
    /// </summary>
    public void Setup(GameUnitModel gumodel, long nowhp, long maxHp, double uprate, double friendRate, double gvmRate, GameUtility.UnitStand unitStand, GameUtility.Attr unitAttr, GameUtility.Attr[] subAttr, string emblemId, bool isAnimOnBoot, bool isGvmBoss = false)
    {
        isGvmBossGauge = isGvmBoss && (GvmBossGauge != null);
        // The remaining-HP display is shown only for the boss gauge here; InitMultiHp can turn it
        // on later.
        if (null != remainCtlr)
        {
            remainCtlr.gameObject.SetActive(isGvmBossGauge);
        }
        UnitModel = gumodel;

        if (isGvmBossGauge)
        {
            // InitBar returns at once in this branch because isGvmBossGauge is already set. Rates,
            // MaxHp and stand keep the values from any earlier Setup.
            InitAttr(unitAttr);
            InitSubAttr();
            InitEmblem(emblemId);
            InitBar(nowhp, GvmBossGauge, false, unitAttr);
            UnityUtility.Deactive(BarRoot);
            UnityUtility.Deactive(BarEffectRoot);
            SetAlpha(1.0f);
            GvmBossGauge.SetActive(true);

            gvmgauge = GvmBossGauge.GetComponent<UnitGvmHpGaugeController>();
            // Passes the attr field that InitAttr has just set.
            gvmgauge.Setup(maxHp, nowhp, GVM_ONE_GAUGE_HP, attr);
        }
        else
        {
            if (GvmBossGauge != null) { GvmBossGauge.SetActive(false); }

            // AttributeによるSubAttribute数の確認
            nSubattr = subAttr == null ? 0 : subAttr.Length;
            subAttrs = subAttr;

            isActiveLeader = true;
            isActiveFriend = true;
            // Order matters. The rates and MaxHp feed OveredHp, which InitBar and the Hp setters
            // divide by. stand must be set before InitEmblem picks the leader sprite. InitAttr
            // must set attr before InitBar hands it to each bar.
            Rate = uprate;
            FriendRate = friendRate;
            GvmRate = gvmRate;
            MaxHp = maxHp;
            stand = unitStand;
            InitAttr(unitAttr);
            InitSubAttr();
            InitEmblem(emblemId);
            // Both roots are built. BarEffectRoot is built last, so allBarDim ends up taken from
            // its first bar.
            InitBar(nowhp, BarRoot, false, unitAttr);
            InitBar(nowhp, BarEffectRoot, true, unitAttr);
            // Set after InitBar so the widths use the allBarDim just read.
            Hp = nowhp;
            ShowHp = nowhp;
            SetAlpha(1.0f);
            OffBlink(true);
            // Forced so the widths apply even if a reverse animation is pending.
            UpdateAllBars(true);
        }
        // Runs in both branches and uses the unit model's skill turn and skill point.
        InitSkillCounter(emblemId, gumodel.SkillTurn, gumodel.SkillPoint);
        // BarEffectRoot stays hidden until StartReverseAnimation shows it.
        HideEffBar();

        if (HpTxtCtrl != null)
        {
            HpTxtCtrl.Show(false);

            // 敵とガチャバトルボスの場合にHPテキストを表示しない
            if (isGvmBossGauge || unitStand == GameUtility.UnitStand.Enemy)
            {
                HpTxtCtrl.SetForceHide(true);
            }
        }
    }

    #region 追加ゲージ対応

    /// <summary>
    /// Builds the stun gauge with the fixed arguments 0 and 500; SetStunMax and SetStunValue adjust
    /// it later.
    /// </summary>
    void InitStunGauge()
    {
        if (StunGaugeObj == null)
        {
            return;
        }

        stunGauge = StunGaugeObj.GetComponent<StunGaugeController>();
        stunGauge.Build(0, 500);
    }

    /// <summary>
    /// The block gauge starts hidden, and ShowBlock activates it again.
    /// </summary>
    void InitBlockGauge()
    {
        if (BlockGaugeObj == null)
        {
            return;
        }
        blockGauge = BlockGaugeObj.GetComponent<UnitBlockHpGaugeController>();
        BlockGaugeObj.SetActive(false);
    }
    #endregion

    #region エンブレム  （呪い等はEffectControllerで行う）
    // エンブレム
    void InitEmblem(string emblemId)
    {
        // isBoss is reset on every call and only "B" sets it; it decides IsLargeGauge and so the
        // reverse rotation offset. Any other id leaves the emblem hidden. When EmblemObj is null,
        // isBoss keeps its previous value.
        if (EmblemObj != null)
        {
            isBoss = false;
            EmblemObj.SetActive(false);
            tk2dCustomSprite tcs = EmblemObj.GetComponent<tk2dCustomSprite>();
            if (tcs != null)
            {
                if (emblemId == "B")
                {
                    EmblemObj.SetActive(true);
                    tcs.spriteId = tcs.GetSpriteIdByName("gauge_boss");
                    isBoss = true;
                }
                else if (emblemId == "M")
                {
                    EmblemObj.SetActive(true);
                    tcs.spriteId = tcs.GetSpriteIdByName("gauge_member");
                }
                else if (emblemId == "L")
                {
                    EmblemObj.SetActive(true);
                    // Leaders pick their sprite by stand, so stand must already be set.
                    if (UnityUtility.isEnemy(stand))
                        tcs.spriteId = tcs.GetSpriteIdByName("gauge_leader_e");
                    else
                        tcs.spriteId = tcs.GetSpriteIdByName("gauge_leader");
                }
            }
        }
    }
    #endregion

    #region スキルカウンター
    bool IsTech { get { return GamePlayManager.Instance.IsTech; } }

    /// <summary>
    /// The counter is shown only for an enemy in tech mode with a positive skill turn and a counter
    /// view present; in every other case it is hidden. The count shown is the unit's skill point.
    /// </summary>
    void InitSkillCounter(string emblemId, int skillturn, int count)
    {
        if (UnityUtility.isEnemy(stand) && IsTech
            && SkillCountObj != null && skillturn > 0)
        {
            UnityUtility.Active(SkillCountObj);
            UnitSkillCounterView v = SkillCountObj.GetComponent<UnitSkillCounterView>();
            if (v != null)
            {
                v.Reset();
                v.SetCount(count);
                return;
            }
        }
        if (SkillCountObj != null)
            SkillCountObj.SetActive(false);
    }

    /// <summary>
    /// Only updates the number and does not make a hidden counter visible.
    /// </summary>
    public void SetSkillCount(int count)
    {
        if (SkillCountObj == null)
            return;
        UnitSkillCounterView v = SkillCountObj.GetComponent<UnitSkillCounterView>();
        if (v != null)
        {
            v.SetCount(count);
            return;
        }
    }

    public void SetSkillSeal(bool isSealed)
    {
        if (SkillCountObj == null)
            return;
        UnitSkillCounterView v = SkillCountObj.GetComponent<UnitSkillCounterView>();
        if (v != null)
        {
            v.IsSealed = isSealed;
            return;
        }
    }
    #endregion

    #region SubAttribute
    /// <summary>
    /// Both slots are hidden first, so a unit with fewer sub-attributes leaves no stale icon. Only
    /// the first two entries can be shown.
    /// </summary>
    void InitSubAttr()
    {
        // 事前に全体で隠しておく
        if (SubAttrObj1 != null)
            SubAttrObj1.SetActive(false);
        if (SubAttrObj2 != null)
            SubAttrObj2.SetActive(false);

        for (int i = 0; i < nSubattr; i++)
        {
            tk2dCustomSprite tcs = null;
            if (i == 0 && SubAttrObj1 != null)
            {
                SubAttrObj1.SetActive(true);
                tcs = SubAttrIconObj1.GetComponent<tk2dCustomSprite>();
            }
            else if (i == 1 && SubAttrObj2 != null)
            {
                SubAttrObj2.SetActive(true);
                tcs = SubAttrIconObj2.GetComponent<tk2dCustomSprite>();
            }

            if (sprites != null && tcs != null)
            {
                // スプライトの名称から目的のスプライトIDを取得
                tcs.spriteId = tcs.GetSpriteIdByName(string.Format("gauge_subizo{0:D2}", (int)subAttrs[i] + 1));
            }
        }
    }
    #endregion

    #region HPゲージの初期化
    /// <summary>
    /// Splits the bar into up to three segments laid side by side. With MaxHpWithGvmBuff 1000, Rate
    /// 1.5 and FriendRate 1.2, OveredHp is 2700, giving srcw 0.370, secondw 0.185 and thirdw 0.444.
    /// With only FriendRate 1.2, OveredHp is 1200, the friend share moves into the second segment
    /// (0.167), and thirdw becomes 0.
    /// </summary>
    void InitBar(long nowhp, GameObject gaugeRootObj, bool isRotBar = false, GameUtility.Attr _attr = GameUtility.Attr.None)
    {
        // ゲージの数は３
        int nGauge = 3;

        float currentx = 0.0f;
        float w = 0.0f;

        if (isGvmBossGauge)
        {
            return;
        }

        // 元の体力のゲージの幅
        srcw = (float)((double)MaxHpWithGvmBuff / OveredHp);
        // アドアップ倍率分の体力のゲージの幅
        secondw = (float)((MaxHpWithGvmBuff * Rate - MaxHpWithGvmBuff) / OveredHp);
        // フレンド倍率分の体力のゲージの幅
        thirdw = (float)((MaxHpWithGvmBuff * FriendRate) / OveredHp);
        if (Rate <= 1.0)
        {
            if (FriendRate <= 1.0)
            {
                secondw = 0;
            }
            else
            {
                secondw = (float)((MaxHpWithGvmBuff * (FriendRate) - MaxHpWithGvmBuff) / OveredHp);
                thirdw = 0;
            }
        }
        if (FriendRate <= 1.0)
        {
            thirdw = 0;
        }

        UnitHpGaugeBar[] bars = new UnitHpGaugeBar[nGauge];
        for (int i = 0; i < nGauge; i++)
        {
            // Child bars are found by the names "0", "1" and "2". A missing child leaves a null
            // entry and does not advance currentx.
            Transform childbar = gaugeRootObj.transform.Find("" + i);
            if (childbar != null)
            {
                bars[i] = childbar.gameObject.GetComponent<UnitHpGaugeBar>();
                if (bars[i] != null)
                {
                    if (i == 0)
                        w = bars[i].AllBarDim.x * srcw + 0.5f;
                    else if (i == 1)
                        w = bars[i].AllBarDim.x * secondw + 0.5f;
                    else if (i == 2)
                        w = bars[i].AllBarDim.x * thirdw + 0.5f;

                    bars[i].Setup(nowhp, OveredHp, currentx, w, attr, stand, isRotBar);
                    if (i == 0)
                        allBarDim = bars[i].AllBarDim;
                    if (isRotBar)
                    {
                        // rotbarの場合点滅バーとEffバーは不要
                        UnityUtility.Deactive(bars[i].BlinkBar.gameObject);
                        UnityUtility.Deactive(bars[i].EffBar.gameObject);
                    }
                    currentx += w;
                }
            }
        }
        // Non-rotating bars feed the visible gauge and the blink bar; rotating ones are only
        // touched by the reverse effect.
        if (isRotBar)
            this.rotbars = bars;
        else
            this.bars = bars;

        // HPラベルの色を合わせる
        if (HpTxtCtrl != null) {
            if(_attr == GameUtility.Attr.Dark) {
                HpTxtCtrl.SetColor( HP_PERCENT_DARK.r, HP_PERCENT_DARK.g, HP_PERCENT_DARK.b );
            } else {
                HpTxtCtrl.SetColor( bars[0].colorCurrent.r, bars[0].colorCurrent.g, bars[0].colorCurrent.b );
            }
        }
    }

    #endregion
    
    void Awake()
    {
        // Gathered before the gauge setup and before Setup, which checks this array in
        // InitSubAttr.
        sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
        InitStunGauge();
        InitBlockGauge();
    }

    void Start()
    {
    }

    /// <summary>
    /// Null until InitBar has built the first normal bar.
    /// </summary>
    tk2dSlicedSprite blinkBar { get { return (bars != null && bars[0]) ? bars[0].BlinkBar : null; } }

    bool IsBlinkActive()
    {
        if (isGvmBossGauge)
        {
            return false;
        }

        // Blinks when the blink bar covers less than GameUtility.DodgeUpHpRate of the full width,
        // and either no boost is active or the second segment is empty.
        if (blinkBar.dimensions.x / allBarDim.x < GameUtility.DodgeUpHpRate)
        {
            if (Rate == 1.0 && FriendRate == 1.0)    // ステータスアップ時は点滅中止
            {
                return true;
            }
            // ２本目のゲージが0のとき
            if (bars[1].CurrentBar.dimensions.x == 0)
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        // The order below matters. Blink state is decided first, then the damage and recovery
        // widths advance, then UpdateAllBars copies them, then the reverse step and the HP text
        // run.
        if (isPause) return;

        if (isGvmBossGauge)
        {
            // A boss gauge only runs the attribute pump; its bars are animated by gvmgauge.
            DoPump(Time.deltaTime);
            return;
        }

        // Blinkの判別
        if (blinkBar != null && IsBlinkActive())
        {
            // 点滅操作
            OnBlink();
        }
        else
        {
            OffBlink(true);
        }

        BlinkAnimation();

        float deltatime = Time.deltaTime;
        DamageAnimation(deltatime);
        RecoveryAnimation(deltatime);

        // ゲージの更新
        UpdateAllBars();
        DoPump(Time.deltaTime);

        // reverse
        if (animAction != null)
        {
            animAction();
        }

        // HPテキスト
        if (HpTxtCtrl != null && !isGvmBossGauge) {
            // Shows Hp rather than ShowHp, so during a recovery animation the number catches up
            // only when the animation ends.
            HpTxtCtrl.SetHp( Hp , OveredHp );
        }
    }

    #region 追加ゲージ対応
    public void OnStunDamage(int dmg, bool withAnimation = true)
    {
        // Stun calls assume StunGaugeObj was assigned; they do not check for null.
        stunGauge.OnStunDamage(dmg, withAnimation);
    }
    public void OnStunRecover(int heal, bool withAnimation = true)
    {
        stunGauge.OnStunRecover(heal, withAnimation);
    }

    public void OnBlockRecover(long heal, bool withAnimation = true)
    {
        // Block damage and recovery are ignored while the block gauge is hidden.
        if (blockGauge != null && blockGauge.gameObject.activeSelf)
        {
            blockGauge.OnRecover(heal, withAnimation);
        }
    }

    public void OnBlockDamage(long dmg, bool withAnimation = true)
    {
        if (blockGauge != null && blockGauge.gameObject.activeSelf)
        {
            blockGauge.OnDamage(dmg, withAnimation);
        }
    }

    public void SetHpValue(long value)
    {
        // Both setters receive the raw value and clamp it on their own, so the trailing bar jumps
        // with no animation.
        Hp = ShowHp = value;
        animationDelayTimer = 0;
        isRecoveryAnimation = false;
        OffBlink(true);
        // Not forced, so nothing is redrawn while a reverse animation runs; the next unforced
        // update after it draws the new widths.
        UpdateAllBars(false);
    }

    public void SetStunValue(int value)
    {
        stunGauge.SetValue(value);
    }

    public void SetStunMax(int max)
    {
        stunGauge.SetMax(max);
    }

    public void UpdateStunBlink()
    {
        stunGauge.UpdateBlink();
    }

    public void SetBlockValue(int value)
    {
        blockGauge.SetValue(value);
    }
    public void ShowBlock(long hp, long maxHp, System.Action<bool> whenHide = null)
    {
        // Reactivates the gauge that InitBlockGauge hid.
        if (!BlockGaugeObj.activeSelf) {
            BlockGaugeObj.SetActive(true);
        }
        blockGauge.Show(hp, maxHp, whenHide);
    }
    public void HideBlock(bool withAnimation = false)
    {
        blockGauge.Hide(withAnimation);
    }
    #endregion

    /// <summary>
    /// ゲージの再更新
    /// </summary>
    void UpdateAllBars(bool force = false)
    {
        // Skipped for boss gauges, and during a reverse animation unless forced, so that the
        // reverse effect controls what is shown.
        if (isGvmBossGauge || (animAction != null && !force)) return;

        // ゲージ横幅の更新
        if (bars != null)
        {
            for (int i = 0; i < bars.Length; i++)
            {
                UnitHpGaugeBar bar = bars[i];
                if (bar != null)
                {
                    // Pixel widths are truncated to whole numbers here.
                    bar.Current = (int)hpdim.x;
                    bar.EffValue = (int)effdim.x;
                    // Bars are hidden while the representative sprite's alpha is zero.
                    bar.gameObject.SetActive(GetAlpha() > 0.0f);
                }
            }
        }
    }

    /// <summary>
    /// 減ったぶんのゲージ用に現在のゲージの幅をコピーしておく
    /// </summary>
    void CopyCurrentToRotBar()
    {
        if (isGvmBossGauge)
        {
            return;
        }

        // ゲージ横幅の更新
        if (rotbars != null)
        {
            for (int i = 0; i < rotbars.Length; i++)
            {
                UnitHpGaugeBar bar = rotbars[i];
                if (bar != null)
                {
                    bar.Current = (int)hpdim.x;
                }
            }
        }
    }

    /// <summary>
    /// 減ったぶんのゲージ用にゲージの幅を再セットする
    /// </summary>
    void ResetRotBar(long diffHp)
    {
        if (isGvmBossGauge)
        {
            return;
        }

        // ゲージ横幅の更新
        if (rotbars != null)
        {
            // The rotating bars show diffHp as a width; StartReverseAnimation passes Hp, so the
            // rotating copy matches the current gauge.
            Vector2 dim = new Vector2((allBarDim.x * ((float)diffHp / OveredHp)), allBarDim.y);
            for (int i = 0; i < rotbars.Length; i++)
            {
                UnitHpGaugeBar bar = rotbars[i];
                if (bar != null)
                {
                    bar.Current = (int)dim.x;
                }
            }
        }

        // Clears the 180-degree angle and offset left by the previous reverse effect.
        RotBarRotation(0);
    }

    /// <summary>
    /// ゲージ回転アニメーション
    /// </summary>
    void RotBarRotation(float angle)
    {
        if (BarEffectRoot != null)
        {
            BarEffectRoot.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

            // Shifts the effect root sideways in proportion to the angle: 7 units at 180 degrees
            // and 3.5 at 90. It moves right for boss or large gauges and left otherwise.
            var scale = Mathf.Abs(angle) / 180.0f;
            var offset = (IsLargeGauge ? 7f : -7f) * scale;
            BarEffectRoot.transform.localPosition = new Vector3(offset, BarEffectRoot.transform.localPosition.y, BarEffectRoot.transform.localPosition.z);
        }
    }

    /// <summary>
    /// 回転用ゲージの表示
    /// </summary>
    void ShowRotBar()
    {
        if (BarEffectRoot != null)
        {
            UnityUtility.Active(BarEffectRoot);
        }
    }

    /// <summary>
    /// 回転用ゲージの非表示
    /// </summary>
    void HideRotBar()
    {
        if (BarEffectRoot != null)
        {
            UnityUtility.Deactive(BarEffectRoot);
        }
    }

    /// <summary>
    /// reverse用ゲージのカラーを透明に戻す
    /// </summary>
    void ClearAlphaRotBar()
    {
        SetAlphaRotBar(0);
    }

    void SetAlphaRotBar(float alpha)
    {
        if (isGvmBossGauge)
        {
            return;
        }

        // ゲージのアルファ
        if (rotbars != null)
        {
            for (int i = 0; i < rotbars.Length; i++)
            {
                UnitHpGaugeBar bar = rotbars[i];
                if (bar != null)
                {
                    bar.colorBg = new Color(bar.colorBg.r, bar.colorBg.g, bar.colorBg.b, alpha);
                    bar.colorCurrent = new Color(bar.colorCurrent.r, bar.colorCurrent.g, bar.colorCurrent.b, alpha);
                    bar.colorEff = new Color(bar.colorEff.r, bar.colorEff.g, bar.colorEff.b, alpha);
                }
            }
        }
    }

    void SetAlphaBarObjects(float alpha)
    {
        // ゲージのアルファ
        if (rotbars != null)
        {
            for (int i = 0; i < bars.Length; i++)
            {
                UnitHpGaugeBar bar = bars[i];
                if (bar != null)
                {
                    bar.colorBg = new Color(bar.colorBg.r, bar.colorBg.g, bar.colorBg.b, alpha);
                    bar.colorCurrent = new Color(bar.colorCurrent.r, bar.colorCurrent.g, bar.colorCurrent.b, alpha);
                    bar.colorEff = new Color(bar.colorEff.r, bar.colorEff.g, bar.colorEff.b, alpha);
                }
            }
        }
    }

    void HideEffBar()
    {
        if (BarEffectRoot != null)
        {
            UnityUtility.Deactive(BarEffectRoot);
        }
    }

    #region Animations
    /// <summary>
    /// ダメージ演出
    /// </summary>
    void DamageAnimation(float deltaTime)
    {
        // Waits while the block gauge is animating, then for the delay, then eases the trailing
        // bar from its old width toward the new HP width.
        if (isGvmBossGauge || isDamageAnimation == false || blockGauge.IsDoing) { return; }

        if (animationDelayTimer > 0)
        {
            animationDelayTimer -= deltaTime;
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < animTime)
        {
            // Eases twice: sine of progress, then SmoothStep. At half the time, sin 45° is 0.707,
            // and SmoothStep maps that to about 0.79 of the way.
            float time = Mathf.Sin((90 * animationTimer / animTime) * Mathf.Deg2Rad);
            effdim = new Vector2(Mathf.SmoothStep(startDimX, endDimX, time), allBarDim.y);
        }
        else
        {
            // Snapping ShowHp to Hp puts effdim at exactly the final width.
            ShowHp = Hp;
            animationTimer = 0;
            isDamageAnimation = false;
        }
    }

    /// <summary>
    /// 回復演出
    /// </summary>
    void RecoveryAnimation(float deltaTime)
    {
        // Here the trailing bar grows from the current HP width up to the healed width set by
        // ShowHp in OnRecovery, and Hp catches up at the end.
        if (isGvmBossGauge || isRecoveryAnimation == false || blockGauge.IsDoing) { return; }

        if (animationDelayTimer > 0)
        {
            animationDelayTimer -= deltaTime;
            return;
        }

        animationTimer += deltaTime;

        if (animationTimer < animTime)
        {
            float time = Mathf.Sin((90 * animationTimer / animTime) * Mathf.Deg2Rad);
            Vector2 dim = new Vector2(Mathf.SmoothStep(startDimX, endDimX, time), allBarDim.y);
            effdim = dim;
        }
        else
        {
            // The current bar jumps to the healed value only after the trailing bar has arrived.
            Hp = ShowHp;
            animationTimer = 0;
            isRecoveryAnimation = false;
        }
    }
    
    /// <summary>
    /// Hp減った時の黄色点滅演出
    /// </summary>
    void BlinkAnimation()
    {
        if (isGvmBossGauge)
        {
            return;
        }

        // Returns while blinking is off or no blink bar exists.
        if (isBlinkAnimation == false || blinkBar == null)
        {
            return;
        }

        // Only alpha varies; a white blink bar pulses between invisible and opaque.
        blinkBar.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(Time.time * blinkAnimationSpeed)));
    }

    // 減算をかける
    public void OnDamage(long dmg, bool animated = true)
    {
        // Boss gauges handle the whole hit themselves.
        if (isGvmBossGauge)
        {
            gvmgauge.OnDamage(dmg, animated);
            return;
        }

        // 回復演出中は先に反映する
        if(isRecoveryAnimation == true) {
            // Committing the heal first means the damage is taken from the healed value.
            Hp = ShowHp;
            animationTimer = 0;
            animationDelayTimer = 0;
            isRecoveryAnimation = false;
        }

        // Clamped at zero; effdim keeps its old width, so the lost part shows as a trailing bar.
        Hp -= dmg;

        if (animated == true)
        {
            SetAllEffBarColor(new Color(0.8627451f, 0.8627451f, 0.78431374f, 1)); // 220 220 200 => dcdcc8
            startDimX = effdim.x;
            endDimX = hpdim.x;
            // Duration scales with the fraction of bar lost. Losing 50 of a 200-wide bar on a
            // normal-size unit gives 0.25 × 0.33 ≈ 0.08 s.
            animTime = ((startDimX - endDimX) / allBarDim.x) * AnimationTime(UnitModel.Size);
            animationDelayTimer = AnimationDelayTime;
            animationTimer = 0;
            isDamageAnimation = true;
        }
        else
        {
            // Without animation, the trailing bar drops at once to the new HP.
            ShowHp = Hp;
            animationDelayTimer = 0;
            isDamageAnimation = false;
        }
    }

    // 回復をかける
    public void OnRecovery(long val, bool animated = true)
    {
        if (isGvmBossGauge)
        {
            gvmgauge.OnRecover(val, animated);
            return;
        }

        // EffHpだけでまわすので、即座に反映する
        if (isDamageAnimation == true)
        {
            ShowHp = Hp;
            animationTimer = 0;
            animationDelayTimer = 0;
            isDamageAnimation = false;
        }

        // Clamped at OveredHp. Only the trailing bar moves now; the current bar waits for the
        // animation.
        ShowHp += val;
        if (animated == true)
        {
            SetAllEffBarColor(new Color(0f, 1, 0.65882355f, 1)); // 0 255 168 => 00ffa8
            startDimX = hpdim.x;
            endDimX = effdim.x;
            // A heal covering 40 of a 200-wide bar on a large unit lasts 0.2 × 0.7 = 0.14 s after
            // the delay.
            animTime = ((endDimX - startDimX) / allBarDim.x) * AnimationTime(UnitModel.Size);
            animationDelayTimer = AnimationDelayTime;
            animationTimer = 0;
            isRecoveryAnimation = true;
        }
        else
        {
            // Without animation, the current bar jumps straight to the healed value.
            Hp = ShowHp;
            animationDelayTimer = 0;
            isRecoveryAnimation = false;
        }
    }

    void OnBlink ()
    {
        // Only sets the flag; BlinkAnimation drives the alpha each frame.
        isBlinkAnimation = true;
    }

    void OffBlink ( bool forcibly )
    {
        // Returns when there is no blink bar, or when not forced and not blinking. Otherwise the
        // blink bar is made fully transparent.
        if (!forcibly && !isBlinkAnimation || blinkBar == null)
        {
            return;
        }

        blinkBar.color = new Color(1, 1, 1, 0.0f);
        isBlinkAnimation = false;
    }

    /// <summary>
    /// effbarの色
    /// </summary>
    /// <param name="col"></param>
    void SetAllEffBarColor(Color col)
    {
        if (isGvmBossGauge)
        {
            return;
        }

        if (bars != null)
        {
            for (int i = 0; i < bars.Length; i++)
            {
                UnitHpGaugeBar bar = bars[i];
                bar.colorEff = col;
            }
        }
    }
    #endregion
    
    #region SetAlpha
    /// <summary>
    /// Sprites inactive in the hierarchy keep their old alpha, so objects activated later show
    /// their own alpha.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if (sprites == null) return;

        for (int i = 0, n = sprites.Length; i < n; ++i)
        {
            if (sprites[i].gameObject.activeInHierarchy)
            {
                Color color = sprites[i].color;
                sprites[i].color = new Color(color.r, color.g, color.b, alpha);
            }
        }

        if( HpTxtCtrl != null ) {
            HpTxtCtrl.SetAlpha( alpha );
        }
        if(stunGauge.gameObject.activeInHierarchy) {
            stunGauge.SetAlpha(alpha);
        }
        if(blockGauge.gameObject.activeInHierarchy) {
            blockGauge.SetAlpha(alpha);
        }
        if(SkillCountObj != null) {
            UnitSkillCounterView v = SkillCountObj.GetComponent<UnitSkillCounterView>();
            if( v != null ) {
                v.SetAlpha(alpha);
                return;
            }
        }
        if( remainCtlr != null && remainCtlr.gameObject.activeSelf ) {
            remainCtlr.SetAlpha(alpha);
        }
    }

    public float GetAlpha()
    {
        if (sprites != null && sprites.Length >= 1)
        {
            // The first gathered sprite stands for the whole gauge; a zero result makes
            // UpdateAllBars hide the bars.
            return sprites[0].color.a;
        }

        return 0.0f;
    }

    #endregion

    #region  Attribute
    void InitAttr(GameUtility.Attr _attr)
    {
        DoSetAttr(_attr);
    }
    /// <summary>
    /// Returns false and does nothing when the attribute is unchanged; otherwise it updates the
    /// gauge and returns true.
    /// </summary>
    public bool SetAttr(GameUtility.Attr _attr, bool isAnimation)
    {
        if (attr == _attr)
        {
            return false;
        }

        DoSetAttr(_attr);

        if (isAnimation)
        {
            var eff = GameFactory.Instance.CreateEffect(GameEffect.AttrChange);
            if (eff != null)
            {
                eff.transform.parent = transform;
                // The change effect is placed over the attribute icon at z -3.
                eff.transform.localPosition = new Vector3(AttrObj.transform.localPosition.x, AttrObj.transform.localPosition.y, -3.0f);
                eff.SetActive(true);
                EffectController effc = eff.GetComponent<EffectController>();
                if (effc != null)
                    effc.Play();
            }

            // Starts the icon pulse, which DoPump advances in Update.
            Pump();
        }

        if (isGvmBossGauge)
        {
            gvmgauge.SetAttr(_attr);
        }
        else
        {
            if (remainCtlr != null)
            {
                remainCtlr.SetAttr(_attr);
            }
        }


        return true;
    }

    /// <summary>
    /// Always updates the icon. Bar colours change only after InitBar has built the bars, and the
    /// HP text colour changes only when both bar sets exist. On the first Setup, InitAttr runs
    /// before InitBar, which applies attr through each bar's Setup instead.
    /// </summary>
    private void DoSetAttr(GameUtility.Attr _attr)
    {
        this.attr = _attr;

        tk2dCustomSprite tcs = AttrObj.GetComponent<tk2dCustomSprite>();
        CoreUnitModel.SetAttr(tcs, attr);

        if (bars == null)
        {
            return;
        }

        for (int i = 0; i < bars.Length; i++)
        {
            UnitHpGaugeBar bar = bars[i];
            bar.SetAttr(attr);
        }
        if (rotbars == null)
        {
            return;
        }
        for (int i = 0; i < rotbars.Length; i++)
        {
            UnitHpGaugeBar bar = rotbars[i];
            bar.SetAttr(attr);
        }

        if (HpTxtCtrl != null) {
            if(_attr == GameUtility.Attr.Dark) {
                HpTxtCtrl.SetColor( HP_PERCENT_DARK.r, HP_PERCENT_DARK.g, HP_PERCENT_DARK.b );
            } else {
                HpTxtCtrl.SetColor( bars[0].colorCurrent.r, bars[0].colorCurrent.g, bars[0].colorCurrent.b );
            }
        }
    }

#endregion

    #region Pump
    /// <summary>
    /// Pulse state for the attribute icon. A pulse lasts 0.6 seconds and restarts whenever Pump is
    /// called.
    /// </summary>
    bool isPump = false;
    float animationPumpTimer = 0;
    float animationPumpTime = 0.6f;

    void DoPump( float deltaTime )
    {
        if (!isPump)
        {
            return;
        }

        tk2dCustomSprite tcs = AttrObj.GetComponent<tk2dCustomSprite>();

        animationPumpTimer += deltaTime;

        if (animationPumpTimer < animationPumpTime)
        {
            // The scale goes 0.8, up to 1.55 at 0.3 s, then back toward 0.8, following sin over 0
            // to 180 degrees.
            float time = Mathf.Sin((180 * animationPumpTimer / animationPumpTime) * Mathf.Deg2Rad);
            float value = Mathf.Lerp(0.8f, 1.55f, time);
            // The icon sprite is re-applied on each pulse frame before scaling.
            CoreUnitModel.SetAttr(tcs, attr);
            tcs.scale = Vector3.one * value;
        }
        else
        {
            // The pulse ends at a scale of 0.8, the same as its starting value.
            tcs.scale = Vector3.one * 0.8f;
            animationPumpTimer = 0;
            isPump = false;
        }
    }
    
    public void Pump()
    {
        isPump = true;
        animationPumpTimer = 0;
    }
    #endregion

    /// <summary>
    /// Each phase length is its fraction times this base. Scale-up takes 0.25 s, the wait after it
    /// 0.25 s, rotation 0.25 s, the wait after rotation 0 s and scale-back 0.375 s.
    /// </summary>
    public static float ReverseAnimTime = 1.25f;
    float ReverseAnimTimeScaleUp = 0.2f;
    float ReverseAnimTimeScaleUpAfterWait = 0.2f;
    float ReverseAnimTimeRot = 0.2f;
    float ReverseAnimTimeRotAfterWait = 0;
    float ReverseAnimTimeScaleReturn = 0.3f;
    float ReverseScaleUpMax = 2.5f;
    float ReverseRotMax = 180f;
    float ReverseScaleReturnMax = 1f;
    float reverseAnimTimer;
    AnimationController reverseEff;
    float reverseEffAlpha;
    float rev_colrate;
    /// <summary>
    /// Set only by InitEmblem for the "B" emblem.
    /// </summary>
    bool isBoss;

    /// <summary>
    /// The current reverse step, or null when idle. While set, unforced bar updates are skipped.
    /// </summary>
    System.Action animAction;
    /// <summary>
    /// The HP the gauge settles to when the reverse effect ends.
    /// </summary>
    long revHp;
    System.Action<long> reverseFinishCallback;

    public void StartReverseAnimation(long newHp, System.Action<long> finishAction)
    {
        // Any earlier effect is stopped and destroyed first, so only one exists at a time. If no
        // effect can be created, the method returns before changing any bars.
        if (isGvmBossGauge)
        {
            return;
        }

        // 体力ゲージの演出（アイソレータ表現）
        // ゲージ状態を一度バトルスタート時まで戻す
        // ゲージを回して、ゲージが回り終わったら、新しい体力ゲージ状態を現出させる(開始時刻のresetは、processに含める)
        if (reverseEff)
        {
            reverseEff.Stop();
            GameFactory.Instance.DestroyEffect(reverseEff.gameObject);
            reverseEff = null;
        }

        GameObject eff = GameFactory.Instance.CreateEffect(UnityUtility.isNormal(UnitModel.Size) ? GameEffect.HpReverse1x1 : GameEffect.HpReverse2x2);
        if (!eff)
            return;

        eff.transform.parent = BarEffectRoot.transform;
        eff.transform.localPosition = Vector3.zero;

        reverseEff = eff.GetComponent<AnimationController>();
        if (reverseEff)
            reverseEff.Play();

        // Order matters: the rotating bars take the current Hp width and become opaque before
        // BarRoot is hidden, so the gauge does not blink out.
        ResetRotBar(Hp);
        revHp = newHp;
        ShowRotBar();
        SetAlphaRotBar(1.0f);
        UpdateAllBars(true);

        UnityUtility.Deactive(BarRoot);

        // The chain starts on the next Update that runs the reverse step.
        animAction = BootupReverse;

        this.reverseFinishCallback = finishAction;
    }

    void BootupReverse()
    {
        reverseAnimTimer = 0;
        reverseEffAlpha = 0;
        rev_colrate = 0;
        reverseEffAlpha = 0;

        animAction = ReverseScaleUpAnimation;
    }
    /// <summary>
    /// Scales BarEffectRoot from 1 to 2 over 0.25 s; at 0.125 s the scale is 1.5.
    /// </summary>
    void ReverseScaleUpAnimation()
    {
        float t = ReverseAnimTimeScaleUp * ReverseAnimTime;
        reverseAnimTimer += Time.deltaTime;
        float v = ReverseScaleUpMax;
        if (reverseAnimTimer < t)
        {
            v = reverseAnimTimer / t;
        }
        else
        {
            reverseAnimTimer = 0;
            v = 1.0f;
            animAction = ReverseScaleUpAfterWait;
        }
        BarEffectRoot.transform.localScale = Vector3.one + Vector3.one * v;
    }
    void ReverseScaleUpAfterWait()
    {
        float t = ReverseAnimTimeScaleUpAfterWait * ReverseAnimTime;
        reverseAnimTimer += Time.deltaTime;
        if (reverseAnimTimer >= t)
        {
            reverseAnimTimer = 0;
            animAction = ReverseRotAnimation;
        }
    }

    void ReverseRotAnimation()
    {
        // Rotates from 0 to 180 degrees over 0.25 s, shifting sideways as RotBarRotation
        // describes.
        float t = ReverseAnimTimeRot * ReverseAnimTime;
        reverseAnimTimer += Time.deltaTime;
        float v = ReverseRotMax;
        if (reverseAnimTimer < t)
        {
            v = reverseAnimTimer / t;
        }
        else
        {
            reverseAnimTimer = 0;
            animAction = ReverseRotAfterWait;
            v = 1.0f;
        }
        RotBarRotation(Mathf.Lerp(0, 180, v));
    }
    void ReverseRotAfterWait()
    {
        // With a fraction of 0 this wait is zero seconds, so it advances after one frame.
        float t = ReverseAnimTimeRotAfterWait * ReverseAnimTime;
        reverseAnimTimer += Time.deltaTime;
        if (reverseAnimTimer >= t)
        {
            reverseAnimTimer = 0;
            animAction = ReverseScaleReturnAnimation;
        }
    }
    void ReverseScaleReturnAnimation()
    {
        float t = ReverseAnimTimeScaleReturn * ReverseAnimTime;
        reverseAnimTimer += Time.deltaTime;
        float v = ReverseScaleReturnMax;
        if (reverseAnimTimer < t)
        {
            // Shrinks the scale back from 2 to 1.
            v = 1.0f - (reverseAnimTimer / t);
        }
        else
        {
            // 完了
            if (reverseEff)
            {
                reverseEff.Stop();
                GameFactory.Instance.DestroyEffect(reverseEff.gameObject);
                reverseEff = null;
            }
            reverseAnimTimer = 0;
            v = 0;
            // Cleared before the HP adjustment so that the bar updates resume.
            animAction = null;
            SetAlphaRotBar(0);
            UnityUtility.Active(BarRoot);
            // The effect root stays at 180 degrees while hidden; the next reverse effect resets it
            // through ResetRotBar.
            HideRotBar(); // rotbarはonly演出でしか使わない
            // 値を調整
            if (Hp < revHp)
            {
                OnRecovery(revHp - Hp, true);
            }
            else if (Hp > revHp)
            {
                OnDamage(Hp - revHp, true);
            }
            if (reverseFinishCallback != null)
            {
                // Called after the adjustment has started, not after it has finished animating.
                reverseFinishCallback(revHp);
            }
        }
        BarEffectRoot.transform.localScale = Vector3.one + Vector3.one * v;
    }

    #region MultiHp

    /// <summary>
    /// Optional remaining-HP display; every use of it checks for null.
    /// </summary>
    [SerializeField]
    private HpGaugeRemainController remainCtlr;

    public void InitMultiHp( GameUtility.Attr unitAttr , int hpNum , int maxHpNum , long maxHp ) {
        if( remainCtlr != null ) {
            remainCtlr.gameObject.SetActive( true );
            // Totals are counts times per-gauge HP. For example, hpNum 2, maxHpNum 3 and maxHp
            // 1000 build with 2000 and 3000.
            remainCtlr.Build( (int)unitAttr , hpNum * maxHp , maxHpNum * maxHp );
            remainCtlr.Change( hpNum , false , false );
            remainCtlr.SetAlpha( 1.0f );
        }
    }

    public void SetMultiHp( int multiHpNum ) {
        if( remainCtlr != null ) {
            // Passes one less than the given number, so 3 becomes 2.
            remainCtlr.Change( multiHpNum - 1 , true , true );
        }
    }

    public void SetShowHp( long hp ) {
        // Sets only the trailing bar, with no animation, and forces a redraw even during a reverse
        // animation.
        ShowHp = hp;
        SetAllEffBarColor(new Color(0.8627451f, 0.8627451f, 0.78431374f, 1)); // 220 220 200 => dcdcc8
        UpdateAllBars(true);
    }

    #endregion
}
