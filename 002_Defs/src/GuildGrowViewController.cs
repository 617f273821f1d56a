/*
 * Drives the guild nurture screen for the nurture type selected in MenuManager. It shows that
 * type's level, an experience gauge, the user's available BP and up to three crystal animations,
 * and it spends BP on the server when a button is pressed. Awake caches components, and Start
 * builds the header, crystals and effects and hides them. Initialize then fills in the status and
 * slides the panel in. A button press goes through ButtonMessage to RequestGuildNurture, which
 * confirms, sends the request with retry and animates the gauge level by level, while the
 * animating flag blocks further presses.
 */
using System.Text;
using UnityEngine;

public class GuildGrowViewController : UIViewController, IAnimationReceiver
{
    private const string TAG = "GuildGrowViewController";
    /// <summary>
    /// Level thresholds in pairs, one pair per crystal. Crystal i moves to stage "b" at entry 2i
    /// and to stage "c" at entry 2i+1, so crystal 0 uses 15 and 30, crystal 1 uses 45 and 60, and
    /// crystal 2 uses 75 and 90.
    /// </summary>
    private static readonly int[] GROW_UP_THRESHELDS = { 15, 30, 45, 60, 75, 90 };
    /// <summary>
    /// Local offsets of the three crystals under animRoot, indexed the same way as
    /// bringupAnimations.
    /// </summary>
    private static readonly Vector3[] CRYSTAL_POSITIONS = { new Vector3(0, 0, 0), new Vector3(107, -19, 0), new Vector3(-107, -19, 0) };
    /// <summary>
    /// Button Index values with special meaning. -1 spends exactly the experience left to the next
    /// level and -2 spends all available BP; any other Index is taken as a literal BP amount.
    /// </summary>
    private const int ToNextLvBpIndex = -1;
    private const int AllBpIndex = -2;
    /// <summary>
    /// Size of bringupAnimations and CRYSTAL_POSITIONS; GetCrystalCount never returns more than
    /// this.
    /// </summary>
    private const int CRYSTAL_NUM_MAX = 3;

    public GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

    public GameObject[] buttonObjs;
    public GameObject[] slideObjs;

    public GameObject availableBpLabelObj;
    private UIShadowTextController availableBpLabel;

    public GameObject growLevelObj;
    private tk2dTextMesh growLevel;

    public GameObject cornerTriangleObj;
    private tk2dSprite cornerTriangle;

    public GameObject expLabelObj;
    private UIShadowTextController expLabel;

    public GameObject expGaugeObj;
    private MenuGaugeController expGauge;

    public GameObject normalRoot;
    public GameObject limitBreakRoot;
    public GameObject limitBreakExpTitleRoot;
    public GameObject animRoot;
    public GameObject effRoot;
    public GameObject bringupAnimationPrefab;
    /// <summary>
    /// One crystal animation per position, created in CreateAnim. Its index matches
    /// CRYSTAL_POSITIONS and the crystal index used by GetAnimString and IsGrowUp.
    /// </summary>
    private AnimationController[] bringupAnimations;

    /// <summary>
    /// Grow effects created in Start. effectA is turned on and played once the panel has slid in,
    /// and effectB is played when a nurture request succeeds.
    /// </summary>
    private GameObject effectA;
    private GameObject effectB;

    /// <summary>
    /// Serialized group of fixed title labels; Setup fills them with menu strings once, from Start.
    /// </summary>
    [System.SerializableAttribute]
    private class TextLabel
    {
        [SerializeField]
        public UIShadowTextController availableBpTitle;
        [SerializeField]
        public UIShadowTextController expTitle;
        [SerializeField]
        public UIShadowTextController limitBreakExpTitle;
        [SerializeField]
        public tk2dTextMesh enhanceLabel;

        public void Setup()
        {
            UnityUtility.SetText(availableBpTitle, StringUtility.Menu.Guild.GuildGrowView.AVAILABLE_BP_TITLE);
            UnityUtility.SetText(expTitle, StringUtility.Menu.Guild.GuildGrowView.ToNextLv);
            UnityUtility.SetText(limitBreakExpTitle, StringUtility.Menu.Guild.GuildGrowView.ToLimitBreak);
            UnityUtility.SetText(enhanceLabel, StringUtility.Menu.Guild.GuildGrowView.ProgressTitle);
        }
    }

    [SerializeField]
    private TextLabel textLabel;

    /// <summary>
    /// Set when the post-nurture animation begins and cleared when the gauge progress ends, or
    /// after the mode-change dialog and refresh. ButtonMessage ignores presses while it is set.
    /// </summary>
    private bool animating;

    /// <summary>
    /// Level currently shown. RequestGuildNurture compares it with the model's new level to work
    /// out how many level-ups to animate, then stores the new level here.
    /// </summary>
    private int guildLevel;
    private GameUtility.NurtureType ntype;

    private UISlideAnimController mSlideAnimController;

    /// <summary>
    /// Cached balance that UpdateButton and ButtonMessage compare against; it is replaced from the
    /// response after each nurture.
    /// </summary>
    private int avblBPoint;

    protected override void Awake()
    {
        base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
        availableBpLabel = availableBpLabelObj.GetComponent<UIShadowTextController>();
        growLevel = growLevelObj.GetComponent<tk2dTextMesh>();
        cornerTriangle = cornerTriangleObj.GetComponent<tk2dSprite>();
        expLabel = expLabelObj.GetComponent<UIShadowTextController>();
        expGauge = expGaugeObj.GetComponent<MenuGaugeController>();
    }

    protected override void Start()
    {
        CreateHeader();
        textLabel.Setup();

        // Cells are registered and hidden instantly so that Initialize can slide them in.
        mSlideAnimController.SetCell(slideObjs);
		mSlideAnimController.Hide(0, false, null);

        // Crystals are built now, but animRoot stays inactive until Initialize shows the screen;
        // Finish hides it again.
        CreateAnim();
        animRoot.SetActive(false);

        GameUtility.NurtureType type = MenuManager.Instance.selectedNurtureType;
        // The corner decoration sprite is chosen by appending the nurture type's integer value to
        // a fixed sprite-name prefix.
        cornerTriangle.spriteId = cornerTriangle.GetSpriteIdByName("mbg_fdeco0" + (int)type);

        expLabel.color = GameUtility.GetNutureColor(type);
        expGauge.color = GameUtility.GetNutureColor(type);

        // Two effect instances for the same type that differ only in the boolean passed to the
        // factory; both start inactive under effRoot.
        effectA = MenuFactory.Instance.CreateGuildGrowEffect((int)type, true);
        effectA.transform.parent = effRoot.transform;
        effectA.transform.localPosition = Vector3.zero;
        effectA.SetActive(false);
        effectB = MenuFactory.Instance.CreateGuildGrowEffect((int)type, false);
        effectB.transform.parent = effRoot.transform;
        effectB.transform.localPosition = Vector3.zero;
        effectB.SetActive(false);

        // base.Start runs last, after every object that Initialize touches has been created.
        base.Start();
    }

    private void CreateHeader()
    {
        var obj = GameObject.Instantiate(headerPrefab) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = Vector3.zero;
        headerView = obj.GetComponent<ContentsHeaderViewController>();
        headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetTilte("mbg_f_gld", false, null, null, null);
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
    }

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        headerView.Show(animated);
        animRoot.SetActive(true);
        animating = false;

        // The nurture type is read again on each Initialize, while Start used it only for colours,
        // the sprite and the effects.
        ntype = MenuManager.Instance.selectedNurtureType;
        if (ntype == GameUtility.NurtureType.HP)
        {
            headerView.SetTilte("mbg_f_hp", false, null, null, null);
        }
        else if (ntype == GameUtility.NurtureType.Atk)
        {
            headerView.SetTilte("mbg_f_kgk", false, null, null, null);
        }
        else
        {
            headerView.SetTilte("mbg_f_crk", false, null, null, null);
        }

        // Status is filled in before the slide-in so the panel appears with current values.
        UpdateStatus();

        // The show completion runs FinishShowAnimation and only then turns on and plays effectA.
        mSlideAnimController.Show(0, animated, () => {
            FinishShowAnimation();
            effectA.SetActive(true);
            effectA.GetComponent<EffectController>().Play();
        });
    }

    private void UpdateStatus()
    {
		int type = (int)ntype;

        GuildModel guild = GuildManager.Instance.Guild;
        // guildLevel is later used as the "before" level when a nurture response arrives.
        guildLevel = guild.GetLv(ntype);
        bool limitBreak = guild.IsLimitBreak(ntype);

        // For example, level 40 without limit break gives two crystals. Crystal 0 idles in stage
        // "c" (30 <= 40), crystal 1 idles in stage "a" (40 < 45), and crystal 2 is hidden.
        int crystalNum = GetCrystalCount(guildLevel,limitBreak);
        // Only crystals up to the current count are shown with an idle animation; the others are
        // hidden.
        for(int i=0; i<CRYSTAL_NUM_MAX; ++i)
        {
            if(i < crystalNum)
            {
                bringupAnimations[i].gameObject.SetActive(true);
                bringupAnimations[i].Play(GetAnimString(i,type,guildLevel,"_idle"),null);
            }
            else
            {
                bringupAnimations[i].gameObject.SetActive(false);
            }
        }


        avblBPoint = GuildManager.Instance.User.avblBPoint;
        // BP values are shown with thousands separators followed by the BP unit string.
        availableBpLabel.Text = MenuUtility.Commalize(avblBPoint) + StringUtility.BP_NAME;

        // Buttons are refreshed only after avblBPoint has been reloaded, because their enabled
        // state depends on it.
        UpdateButton();

        growLevel.text = string.Format(StringUtility.GUILD_NURTURE_LEVEL_TITLE, UnityUtility.NumString(GuildManager.Instance.Guild.GetLv(ntype)));
        growLevel.Commit();

        // The gauge shows the model's remainder ratio, and the label shows the absolute points
        // still needed.
        expGauge.SetValue(guild.GetExpRemainderRatio(ntype));
        expLabel.Text = MenuUtility.Commalize(guild.GetExpLeft(ntype)) + StringUtility.BP_NAME;

        // Limit-break mode swaps the normal root for the limit-break root and its own experience
        // title.
        if(limitBreak)
        {
            normalRoot        .SetActive(false);
            limitBreakRoot    .SetActive(true);
            limitBreakExpTitleRoot.SetActive(true);
        }
        else
        {
            normalRoot        .SetActive(true);
            limitBreakRoot    .SetActive(false);
            limitBreakExpTitleRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Each button is enabled first and then disabled here when points run short.
    /// </summary>
    private void UpdateButton()
    {
        // At max level every button is disabled, whatever the balance.
        bool isNurtureMax = GuildManager.Instance.Guild.IsLvMax(ntype);
        foreach(GameObject button in buttonObjs)
        {
            tk2dUIButton uiButton = button.GetComponent<tk2dUIButton>();
            uiButton.Disable = false;
            if(isNurtureMax)
            {
                uiButton.Disable = true;
            }
            else
            {
                // Example with 500 BP available: a button with literal Index 1000 is disabled, and
                // the -2 button stays enabled. The -1 button is disabled only if more than 500
                // points are left to the next level.
                if(uiButton.Index == ToNextLvBpIndex)
                {
                    int remainder = GuildManager.Instance.Guild.GetExpLeft(ntype);
                    if(avblBPoint < remainder)
                    {
                        uiButton.Disable = true;
                    }
                }
                else if(uiButton.Index == AllBpIndex)
                {
                    if(avblBPoint == 0)
                    {
                        uiButton.Disable = true;
                    }
                }
                else if(avblBPoint < uiButton.Index)
                {
                    uiButton.Disable = true;
                }
            }

            // Labels follow the same Index rules. The two special indices get fixed strings, and
            // any other Index is shown as its commalized value plus "BP".
            tk2dTextMesh label = button.GetComponentInChildren<tk2dTextMesh>();
            if(uiButton.Index == ToNextLvBpIndex)
            {
                label.text = StringUtility.Menu.Guild.GuildGrowView.ToNextLv;
            }
            else if(uiButton.Index == AllBpIndex)
            {
                label.text = StringUtility.Menu.Guild.GuildGrowView.All;
            }
            else
            {
                label.text = MenuUtility.Commalize(uiButton.Index) + "BP";
            }
            label.Commit();
        }
    }

    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        if(headerView != null)
        {
            headerView.Hide(animated);
        }
        // animRoot is hidden together with the header before the slide-out; FinishHideAnimation
        // runs when the slide completes.
        animRoot.SetActive(false);

		mSlideAnimController.Hide(0, animated, FinishHideAnimation);
    }

    /// <summary>
    /// Receives the pressed button's Index. Presses are ignored during the view's own transition
    /// and while a nurture animation runs.
    /// </summary>
    private void ButtonMessage(int bp)
    {
        if(IsAnimation())
        {
            return;
        }
        if(animating)
        {
            return;
        }

        // Special indices become real amounts: -1 becomes the experience left to the next level,
        // and -2 becomes every available point.
        if(bp == ToNextLvBpIndex)
        {
            bp = GuildManager.Instance.Guild.GetExpLeft(ntype);
        }
        else if(bp == AllBpIndex)
        {
            bp = avblBPoint;
        }

        if(avblBPoint < bp)
        {
            return;
        }

        RequestGuildNurture(bp);
    }

    /// <summary>
    /// Confirms, sends and animates a nurture of bp points. The request parameters and the
    /// limit-break state before the request are captured first, so the success handler can tell
    /// whether the request changed the mode.
    /// </summary>
    private void RequestGuildNurture(int bp)
    {
        GuildNurtureRequestParams quest = new GuildNurtureRequestParams();
        GuildManager guild = GuildManager.Instance;
        quest.gid   = guild.GuildId;
        quest.type  = (int)ntype;
        quest.point = bp;

        bool limit_break_prev = guild.Guild.IsLimitBreak(ntype); 

        string _title, _explain, _labelYes;
        // Dialog wording depends only on the mode before the request; the type name is looked up
        // with the enum value minus one.
        if (limit_break_prev)
        {
            _title   = StringUtility.GUILD_LIMIT_BREAK_DIALOG_TITLE;
            _explain = string.Format(StringUtility.GUILD_LIMIT_BREAK_DIALOG_EXPLAIN, StringUtility.GUILD_NURTURE_TYPE[(int)ntype - 1], MenuUtility.Commalize(bp));
            _labelYes = StringUtility.GUILD_LIMIT_BREAK_DIALOG_YES;
        }
        else
        {
            _title    = StringUtility.GUILD_GROW_DIALOG_TITLE;
            _explain  = string.Format(StringUtility.GUILD_GROW_DIALOG_EXPLAIN , StringUtility.GUILD_NURTURE_TYPE[(int)ntype - 1], MenuUtility.Commalize(bp));
            _labelYes = StringUtility.GUILD_GROW_DIALOG_YES;
        }


        DialogManager.Instance.ShowMenuDialog(_title, _explain, _labelYes, StringUtility.BACK, () => {

            int type = (int)ntype;
            // attempt is declared as null first so the lambda can call itself from the retry
            // dialog; the retry flag is passed on to RequestGuildNurture.
            System.Action<bool> attempt = null;
            attempt = (retry) => {
                DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING);
                guild.RequestGuildNurture(quest, (res) => {
                    DialogManager.Instance.Hide(() => {
                        string _progressExplain;
                        if (limit_break_prev)
                        {
                            _progressExplain = string.Format(StringUtility.GUILD_LIMIT_BREAK_PROGRESSED, StringUtility.GUILD_NURTURE_TYPE[(int)ntype - 1]);
                        }
                        else
                        {
                            _progressExplain = StringUtility.GUILD_NURTURE_SUCCESS;
                        }
                        // The animation starts only after the user closes the result dialog.
                        DialogManager.Instance.ShowSimpleDialog(_progressExplain, StringUtility.YES, () => {
                            animating = true;

                            GuildModel model = guild.Guild;

                            effectB.GetComponent<EffectController>().Play();

                            // level holds the level before the request and is advanced once in
                            // each progress callback below, while guildLevel takes the model's new
                            // level.
                            int level = guildLevel;
                            guildLevel = model.GetLv(ntype);
                            bool limit_break = model.IsLimitBreak(ntype);

							// The crystal count uses the old level with the new mode. The index of
							// the last shown crystal is where crystals added during the animation
							// start from.
							int crystalNum = GetCrystalCount(level, limit_break);
							bool mode_changed = (limit_break_prev != limit_break);

                            int level_dif;
                            float max;
                            // Works out the level-ups and final gauge ratio to animate. Without a
                            // mode change, level 10 to 12 gives level_dif 2, and the gauge stops
                            // at the new remainder ratio. Leaving limit break gives level_dif 0;
                            // entering it from 97 to 99 gives 1. In both cases the gauge ends full
                            // at 1.0.
                            if (mode_changed)
                            {
                                if (limit_break_prev)
                                {
                                    level_dif = 0;
                                }
                                else
                                {
                                    level_dif = guildLevel - level - 1;
                                }
                                max = 1.0f;
                            }
                            else
                            {
                                level_dif = guildLevel - level;
                                max = model.GetExpRemainderRatio(ntype);
                            }
							int target_crystal_index = crystalNum-1;
                            
                            expGauge.StartProgress(max, level_dif, 1.0f, null, () => {
                                ++level;

								// Reaching level 33 or 66 reveals the next crystal with its idle
								// animation. This is skipped when the mode changed and this step
								// reaches the final level.
								if(level == 33 || level == 66)
								{
									if(!mode_changed || (guildLevel != level))
									{
										++target_crystal_index;
										bringupAnimations[target_crystal_index].gameObject.SetActive(true);
										bringupAnimations[target_crystal_index].Play(GetAnimString(target_crystal_index,type,level,"_idle"),null);
									}
								}

								// When the step crosses one of the current crystal's thresholds,
								// its "_next" animation for the previous stage is played. For
								// example, 29 to 30 on crystal 0 plays the stage "b" name.
								if(IsGrowUp(target_crystal_index, level -1, level))
								{
									// 消失アニメーション再生中にステータスで　Crystal_idle_inを再生しないように
									bringupAnimations[target_crystal_index].Play(GetAnimString(target_crystal_index,type,level-1,"_next"),null);
								}

                                // The level label follows the animated level, not the final one.
                                growLevel.text = string.Format(StringUtility.GUILD_NURTURE_LEVEL_TITLE, UnityUtility.NumString(level));
                                growLevel.Commit();
                            }, () => {
                                if (mode_changed) // モード変移時はダイアログを挟む
                                {
                                    string _resultExplain;
                                    if (limit_break_prev)
                                    {
                                        _resultExplain = string.Format(StringUtility.GUILD_LIMIT_BREAK_SUCCESS, StringUtility.GUILD_NURTURE_TYPE[(int)ntype - 1]);
                                    }
                                    else
                                    {
                                        _resultExplain = string.Format(StringUtility.GUILD_LIMIT_BREAKED, StringUtility.GUILD_NURTURE_TYPE[(int)ntype - 1]);
                                    }
                                    DialogManager.Instance.ShowSimpleDialog(_resultExplain, StringUtility.YES, () => {
                                        Refresh(() => {
                                            animating = false;
                                        });
                                    }, true, true);
                                }
                                else
                                {
                                    animating = false;
                                }
                            });

                            // Labels, balance and buttons update as soon as the gauge animation
                            // starts, without waiting for it to end; the balance comes from the
                            // response.
                            expLabel.Text = MenuUtility.Commalize(model.GetExpLeft(ntype)) + StringUtility.BP_NAME;

							avblBPoint = res.avblBPoint;
                            availableBpLabel.Text = MenuUtility.Commalize(avblBPoint) + StringUtility.BP_NAME;

                            UpdateButton();
                        }, true, true);
                    });
                }, (errorCode) => {
                    DialogManager.Instance.Hide(() => {
                        // GuildHasGone, GuildOutsideTerm and GuildConflictPowerUp call
                        // WWWManager.Clear, show a message and pop to the navigation root. The two
                        // nurture failure codes show a fatal error and go to the title, and any
                        // other code offers a retry.
                        if (errorCode == WWW_ERROR_CODE.GuildHasGone)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_HAS_GONE, StringUtility.YES, () => {
                                navigation.PopToRootViewController(true);
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildOutsideTerm)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_NURTURE_OUTSIDE_TERM, StringUtility.YES, () => {
                                navigation.PopToRootViewController(true);
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildNurtureFailed)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
                                SceneManager.Instance.GoToTitle();
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildNurturePointFailed)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_FATAL_ERROR, StringUtility.YES, () => {
                                SceneManager.Instance.GoToTitle();
                            }, true, true);
                        }
                        else if(errorCode == WWW_ERROR_CODE.GuildConflictPowerUp)
                        {
                            WWWManager.Instance.Clear();
                            DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_CONFLICT_POWERUP, StringUtility.YES, () => {
                                navigation.PopToRootViewController(true);
                            }, true, true);
                        }
                        else
                        {
                            DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () => {
                                attempt(true);
                            });
                        }
                    });
                }, retry);
            };
            // The first attempt is sent with retry false.
            attempt(false);
        }, true);
    }

    private void CreateAnim()
    {
        // Each crystal instance gets an AnimationEventHandler and reports animation events back to
        // this view through ReceiveMessage.
        bringupAnimations = new AnimationController[CRYSTAL_NUM_MAX];

        for(int i=0; i<CRYSTAL_NUM_MAX; ++i)
        {
            GameObject bringupAnimation = GameObject.Instantiate(bringupAnimationPrefab) as GameObject;
            bringupAnimation.transform.parent = animRoot.transform;
            bringupAnimation.transform.localPosition = CRYSTAL_POSITIONS[i];
            bringupAnimation.AddComponent<AnimationEventHandler>();
            
            bringupAnimations[i] = bringupAnimation.GetComponent<AnimationController>();
            bringupAnimations[i].AttachReceiver(this);

            // Only the first crystal is left active; UpdateStatus decides whether the others are
            // shown.
            if(i != 0)
            {
                bringupAnimation.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Slides the panel out, reloads every status value while it is hidden, slides it back in and
    /// then calls whenEnd. It is used after a mode-change dialog.
    /// </summary>
    private void Refresh(System.Action whenEnd)
    {
        mSlideAnimController.Hide(0, true, () => {
            UpdateStatus();
            mSlideAnimController.Show(0, true, () => {
                if(whenEnd != null)
                {
                    whenEnd();
                }
            });
        });
    }

    /// <summary>
    /// Animation event callback from a crystal. When the tag is crystal 0's "_idle_in" name for
    /// stage "b" (level 15) or "c" (level 30), the matching "_idle" loop starts on the same
    /// controller. Every other tag goes to the object's AnimationEventHandler; the type comes from
    /// MenuManager's current selection.
    /// </summary>
    public void ReceiveMessage(AnimationController ctrl, string tag) 
    {
        AnimationEventHandler handler = ctrl.gameObject.GetComponent<AnimationEventHandler>();
		int type = (int)MenuManager.Instance.selectedNurtureType;

        if(handler != null)
        {
            if(tag == GetAnimString(0,type,GROW_UP_THRESHELDS[0],"_idle_in"))
            {
                ctrl.Play(GetAnimString(0,type,GROW_UP_THRESHELDS[0],"_idle"),null);
            }
            else if(tag == GetAnimString(0,type,GROW_UP_THRESHELDS[1],"_idle_in"))
            {
                ctrl.Play(GetAnimString(0,type,GROW_UP_THRESHELDS[1],"_idle"),null);
            }
            else
            {
                handler.Dispatch(tag);
            }
        }
    }

    /// <summary>
    /// Joins "bringup0", the type number, a stage letter and the suffix. The stage is "c" from
    /// threshold 2i+1, "b" from threshold 2i and "a" below that. For example, index 1, type 2,
    /// level 50 and "_idle" give "bringup02b_idle", since 45 &lt;= 50 &lt; 60.
    /// </summary>
    private string GetAnimString(int index,int type,int level,string surfix)
    {
        StringBuilder animString = new StringBuilder();
        animString.Append("bringup0");
        animString.Append(type);
        if(GROW_UP_THRESHELDS[1 + (index*2)] <= level)
        {
            animString.Append("c");
        }
        else if(GROW_UP_THRESHELDS[index*2] <= level)
        {
            animString.Append("b");
        }
        else
        {
            animString.Append("a");
        }

        animString.Append(surfix);

        return animString.ToString();
    }

    /// <summary>
    /// True when going from prevLevel to nextLevel reaches the crystal's next threshold. Below
    /// entry 2i it checks entry 2i, between the pair it checks entry 2i+1, and a crystal already in
    /// stage "c" never grows. For crystal 0, 14→15 and 29→30 are true, while 15→16 is false.
    /// </summary>
    private static bool IsGrowUp(int index, int prevLevel, int nextLevel)
    {
        if(prevLevel < GROW_UP_THRESHELDS[index * 2])
        {
            return GROW_UP_THRESHELDS[index * 2] <= nextLevel;
        }
        else if(prevLevel < GROW_UP_THRESHELDS[1 + (index * 2)])
        {
            return GROW_UP_THRESHELDS[1 + (index * 2)] <= nextLevel;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Without limit break, levels below 33 show one crystal, 33 to 65 show two, and 66 or more
    /// show three. In limit-break mode, 66 or more shows two and anything lower shows one.
    /// </summary>
    private static int GetCrystalCount(int level , bool isLimitBreak)
    {
        if(isLimitBreak)
        {
            if(66 <= level)
            {
                return 2;
            }
            else
            {
                return 1 ;
            }
        }
        else
        {
            if(66 <= level)
            {
                return 3;
            }
            else if(33 <= level)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
    }

}
