/*
 * Top screen of the unit menu: nine scrolling buttons, each pushing a sub-view onto the navigation
 * stack, plus notification badges and a banner for composition bonuses. Awake caches components,
 * and Init runs once, from whichever of Update or Initialize comes first, to build the header,
 * register the cells, set the labels and load the bonuses. Initialize and Finish run the fade and
 * slide animations, and the scroll view stays locked until each animation ends. Update reloads the
 * bonus list once synBonusesRefreshTime has passed and rebuilds the banner labels every frame.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MenuUnitTopViewController : UIViewController, IContentsHeaderView
{
    private const string TAG = "MenuUnitTopViewController";
    /// <summary>
    /// Index of the jewel box entry in buttonObjs, scrollCells and textLabel.buttons; the code
    /// below indexes these with the literal 8.
    /// </summary>
    private const int JewelBoxIndex = 8;

    [SerializeField]
    private GameObject headerPrefab;
    private ContentsHeaderViewController headerView;

    /// <summary>
    /// The order of buttonObjs is shared with scrollCells, the label order in TextLabel.Setup and
    /// the funcs array in RecievedMessage.
    /// </summary>
    [SerializeField]
    private GameObject[] buttonObjs;
    private UIScrollCellController[] scrollCells;
    private tk2dUIButton[] buttons;

    [SerializeField]
    private GameObject notificationObj;

    [SerializeField]
    private GameObject boxNotificationObj;

    [SerializeField]
    private GameObject evolutionNotificationObj;

    [SerializeField]
    private GameObject awakenNotificationObj;

    [SerializeField]
    private GameObject synBonusesBaseObj;
    private tk2dBaseSprite synBonusesSprite;
    [SerializeField]
    private GameObject synBonusesLabelObj;
    private RotationAnimController rotationAnim;
    private UIShadowTextController synBonusesLabel;
    [SerializeField]
    private GameObject synBonusesEndAtLabelObj;
    private UIShadowTextController synBonusesEndAtLabel;

    /// <summary>
    /// Bonuses whose period contains the current time, sorted by descending Priority;
    /// synBonusesIndex selects the one on screen.
    /// </summary>
    private List<SynBonusModel> synBonuses = new List<SynBonusModel>();
    /// <summary>
    /// Earliest time at which the set of active bonuses changes, either an active bonus ending or a
    /// pending one beginning. MaxValue means no reload is scheduled.
    /// </summary>
    private DateTime synBonusesRefreshTime = DateTime.MaxValue;

    /// <summary>
    /// The builders are reused because both banner strings are rebuilt on every Update.
    /// </summary>
    private StringBuilder sb_MakeSynBonusesText = new StringBuilder(64);
    private StringBuilder sb_MakeSynBonusesEndAtText = new StringBuilder(32);

    private UIScrollViewController mScrollController = null;
    private UISlideAnimController mSlideAnimController = null;
    private AlphaAnimationController alphaAnimation = null;

    /// <summary>
    /// Set in Initialize outside the tutorial and read by the badge updater lambdas registered in
    /// Awake.
    /// </summary>
    private int evolutionUnitCount = 0;
    private int awakenUnitCount = 0;

    private bool isInitialized = false;

    /// <summary>
    /// Index into synBonuses: set to 0 when there is one bonus, otherwise updated by the rotation
    /// callback.
    /// </summary>
    private int synBonusesIndex = 0;

    //==============================
    //追加ボタン
    private tk2dBaseSprite jewelBoxButtonSprite;

    //==============================
    // テキスト
    [Serializable]
    private class TextLabel
    {
        [SerializeField]
        public tk2dTextMesh[] buttons;

        /// <summary>
        /// Writes the nine labels in the fixed button order, so buttons needs at least nine
        /// entries.
        /// </summary>
        public void Setup()
        {
            int index = 0;
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Organize);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Composition);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Evolution);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Awaken);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Jewelize);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Explore);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Sell);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.Box);
            UnityUtility.SetText(this.buttons[index++], StringUtility.Menu.Tops.Unit.Button.JewelBox);
        }
    }
    [SerializeField]
    private TextLabel textLabel;

    /// <summary>
    /// Chenges the message.
    /// </summary>
    public void ChangeMessage(int index)
    {
    }

    /// <summary>
    /// Tops the message.
    /// </summary>
    /// <param name="page">If set to <c>true</c> page.</param>
    public void TopMessage(bool page)
    {
        // Scroll requests are ignored while a show or hide animation is running.
        if(IsAnimation()) return;

        mScrollController.Top(page, true);
    }

    /// <summary>
    /// Bottoms the message.
    /// </summary>
    /// <param name="page">If set to <c>true</c> page.</param>
    public void BottomMessage(bool page)
    {
        if(IsAnimation()) return;

        mScrollController.Bottom(page, true);
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
        this.mScrollController    = this.GetComponentInChildren<UIScrollViewController>();
        this.alphaAnimation       = this.GetComponent<AlphaAnimationController>();

        //==============================
        // 未設定ユニット通知
        NotificationController notification = this.notificationObj.GetComponent<NotificationController>();
        // The first two badges pull their counts from MenuManager. The evolution and awaken badges
        // read this view's fields, so they show whatever Initialize last computed.
        notification.SetUpdater(MenuManager.Instance.GetUnitNotificationCount);

        //==============================
        // 宝箱通知
        NotificationController boxNotification = this.boxNotificationObj.GetComponent<NotificationController>();
        boxNotification.SetUpdater(MenuManager.Instance.GetUnitBoxNotificationCount);

        //==============================
        // 進化通知
        NotificationController evolutionNotification = this.evolutionNotificationObj.GetComponent<NotificationController>();
        evolutionNotification.SetUpdater(() => this.evolutionUnitCount);

        //==============================
        // 覚醒通知
        NotificationController awakenNotification = this.awakenNotificationObj.GetComponent<NotificationController>();
        awakenNotification.SetUpdater(() => this.awakenUnitCount);

        //==============================
        this.scrollCells = new UIScrollCellController[this.buttonObjs.Length];
        for(int i=0, max=this.buttonObjs.Length; i<max; i++) {
            this.scrollCells[i] = this.buttonObjs[i].GetComponent<UIScrollCellController>();
        }

        this.buttons = new tk2dUIButton[this.buttonObjs.Length];
        for(int i=0; i<this.buttonObjs.Length; i++) {
            this.buttons[i] = this.buttonObjs[i].GetComponentInChildren<tk2dUIButton>();
            // The jewel box button's own sprite is kept so Initialize can gray it out when the
            // user has no jewels.
            if (i == 8)//追加分：宝箱のテキストの白黒制御用
            {
                this.jewelBoxButtonSprite = this.buttonObjs[i].GetComponent<tk2dBaseSprite>();
            }
        }

        synBonusesSprite = synBonusesBaseObj.GetComponent<tk2dBaseSprite>();
        synBonusesLabel = synBonusesLabelObj.GetComponent<UIShadowTextController>();
        synBonusesEndAtLabel = synBonusesEndAtLabelObj.GetComponent<UIShadowTextController>();
        rotationAnim = synBonusesBaseObj.GetComponent<RotationAnimController>();
        // Rotation stays off until SetupSynBonuses finds more than one active bonus.
        rotationAnim.enabled = false;
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    private void Init()
    {
        // Init is called from both Update and Initialize; the flag makes sure only the first call
        // builds anything.
        if(isInitialized) return;
        isInitialized = true;

        this.CreateHeader();
        this.RegistItems();

        this.textLabel.Setup();

        this.synBonusesBaseObj.SetActive(false);

        // Hides the cells at once, with no animation, and sets alpha to 0 so that the first
        // Initialize can animate them in.
        this.mSlideAnimController.Hide(0, false, null);

        this.alphaAnimation.SetAlpha(0f);

        // Bonus periods are compared against WWWManager's clock, both here and in Update.
        var now = WWWManager.Instance.Now;
        SetupSynBonuses(now);
    }

    protected override void Update()
    {
        base.Update();

        // Init runs before the label null checks, so the one-time setup happens even if the labels
        // are missing.
        Init();

        if (synBonusesLabel == null) return;
        if (synBonusesEndAtLabel == null) return;

        var now = WWWManager.Instance.Now;
        // Example: an active bonus ends at 12:00 and nothing else changes sooner. At 12:00 the
        // list is rebuilt without that bonus and a new refresh time is chosen.
        if (synBonusesRefreshTime <= now) {
            SetupSynBonuses(now);
        }
        // Rebuilt every frame because the remaining-time label counts down.
        UpdateSynBonusesText();
    }

    /// <summary>
    /// Creates the header.
    /// </summary>
    private void CreateHeader()
    {
        GameObject header = GameObject.Instantiate(this.headerPrefab) as GameObject;
        // The header is parented to this view at its origin, then built with this view as its
        // IContentsHeaderView.
        header.transform.parent = base.gameObject.transform;
        header.transform.localPosition = Vector3.zero;

        this.headerView = header.GetComponent<ContentsHeaderViewController>();
        this.headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);

        this.headerView.SetTilte("mm_f_ms");
    }

    /// <summary>
    /// Regists the items.
    /// </summary>
    private void RegistItems()
    {
        // Each cell is given this view's GameObject as its targetObject and is added in buttonObjs
        // order. The slide animation then takes the scroll view's resulting CellArray.
        this.mScrollController.Initialize(true);

        for(int i=0, max=this.scrollCells.Length; i<max; i++) {
            this.scrollCells[i].targetObject = base.gameObject;
            this.mScrollController.AddCell(scrollCells[i]);
        }

        this.mSlideAnimController.SetCell<List<GameObject>>(this.mScrollController.CellArray);
    }

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    /// <param name="arg">Argument.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        this.Init();

        this.headerView.Show(animated);

        var gameMan = GameManager.Instance;
        // In the tutorial, tabs and back are locked and only cell 0 (deck edit) stays enabled.
        if (gameMan.IsPlayTutorial) {
            gameMan.OnTabLockAll();
            gameMan.OnBackLock();

            for(int i=0; i<this.scrollCells.Length; ++i)
            {
                this.scrollCells[i].enabled = i == 0;
            }
        }
        else
        {
            for(int i=0; i<this.scrollCells.Length; ++i)
            {
                this.scrollCells[i].enabled = true;
            }

            // The badge counts are recomputed only outside the tutorial. During the tutorial the
            // fields keep their previous values, which start at 0.
            this.evolutionUnitCount = this.CountEvolutableUnit();
            this.awakenUnitCount = this.CountAwakableUnit();
        }

        //追加ボタンの制御

        //宝箱は押せない状態にして
        if (UserManager.Instance.User.JewelCount == 0)
        {
            // With no jewels, the jewel box cell is disabled and both its sprite and its label are
            // grayed. The else branch only restores the colours and leaves the enabled state set
            // above.
            this.scrollCells[8].enabled = false;
            this.jewelBoxButtonSprite.color = Color.gray;
            this.textLabel.buttons[8].color = Color.gray;
        }
        else
        {
            this.jewelBoxButtonSprite.color = Color.white;
            this.textLabel.buttons[8].color = Color.white;
        }


        this.alphaAnimation.StartAppear(null);
        // Locked until the slide-in callback below unlocks it and calls FinishShowAnimation.
        this.mScrollController.OnLock();

        this.mSlideAnimController.Show(0, animated, delegate() {
            // During the deck edit tutorial step, the tutorial arrow is recreated pointing at the
            // first button.
            if(gameMan.IsPlayTutorial) {
                if (gameMan.IsTutorialState(GameUtility.TutorialStateNew.DeckEdit)) {
                    gameMan.DestroyTutorialArrow();
                    gameMan.CreateTutorialArrow(GameUtility.Dir.Bottom, this.buttonObjs[0].transform, false);
                }
            }

            this.mScrollController.OffLock();
            this.FinishShowAnimation();
        });
    }

    /// <summary>
    /// Finish this instance.
    /// </summary>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        if(this.headerView != null) {
            this.headerView.Hide(animated);
        }

        // Mirror of Initialize: fade out, lock the scroll view, then slide out and call
        // FinishHideAnimation.
        this.alphaAnimation.StartDisappear(null);
        this.mScrollController.OnLock();

        this.mSlideAnimController.Hide(0, animated, this.FinishHideAnimation);
    }

    /// <summary>
    /// Recieveds the message.
    /// </summary>
    /// <param name="obj">Object.</param>
    public void RecievedMessage(GameObject obj)
    {
        // Maps the tapped object to its position in scrollCells by reference. Objects that are not
        // one of the cells are ignored.
        if(IsAnimation()) return;

        var controller = obj.GetComponent<UIScrollCellController>();
        if(controller == null) return;

        int index = -1;
        for(int i=0, max=this.scrollCells.Length; i<max; i++) {
            if(controller == this.scrollCells[i]) {
                index = i;
                break;
            }
        }

        if(index < 0) return;

        // funcs[i] handles buttonObjs[i]; for example, tapping the third button (index 2) opens
        // the evolution list, and index 8 opens the jewel box.
        var funcs = new MenuUnitTopViewHandler[] {
            this.CreateUnitDeckView,
            this.CreateUnitCompositionView,
            this.CreateUnitEvolutionView,
            this.CreateUnitAwakenView,
            this.CreateUnitJewelizeView,
            this.CreateUnitExporeView,
            this.CreateUnitSellView,
            this.CreateUnitBoxView,
            this.CreateJewelBoxView,
        };

        if(GameManager.Instance.IsPlayTutorial) {
            // During the tutorial, only index 0 goes through, and only in the DeckEdit state.
            if(!(GameManager.Instance.IsTutorialState(GameUtility.TutorialStateNew.DeckEdit) && index == 0)) return;
        }

        var func = funcs[index];
        if(func != null) func();
    }

    // ユニット編成
    private delegate void MenuUnitTopViewHandler();
    /// <summary>
    /// Public overload with an animation flag and a completion callback, used by
    /// MenuUnitViewController to open the deck list directly. Any exception is written to the error
    /// log and the application quits.
    /// </summary>
    public void CreateUnitDeckView(bool animated, Action whenEnd)
    {
        try
        {
            // The selected deck is set to the user's active deck, and IsGvmDeckEdit is cleared,
            // before the deck list is pushed.
            MenuManager.Instance.selectedDeckIndex = UserManager.Instance.User.Deck.ActiveDeckIndex;
            MenuManager.Instance.IsGvmDeckEdit = false;

            var go = MenuFactory.Instance.GetUnitView("UnitDeckListView");
            var view = go.GetComponent<UnitDeckListViewController>();
            // Like every Create* method here, the view object is deactivated before it is pushed.
            go.SetActive(false);
            this.navigation.PushViewController(view, Vector3.zero, animated, whenEnd);
        }catch(Exception e)
        {
            SaveManager.Instance.SaveErrorLog(TAG, "CreateUnitDeckView Exception:" + e.ToString() + "\nStackTrace: " + e.StackTrace, WWW_ERROR_CODE.SystemException);
            Application.Quit();
        }
    }
    /// <summary>
    /// Parameterless overload matching MenuUnitTopViewHandler; it pushes with animation and no
    /// callback.
    /// </summary>
    void CreateUnitDeckView()
    {
        CreateUnitDeckView(true, null);
    }

    // ユニット合成
    private void CreateUnitCompositionView()
    {
        var go   = MenuFactory.Instance.GetUnitView("UnitCompositionListView");
        var view = go.GetComponent<UnitCompositionListViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    // ユニット進化
    private void CreateUnitEvolutionViewInternal(bool isAwaken)
    {
        // Evolution and awaken both push UnitEvolutionListView; the only difference between them
        // is the value set on MenuManager.IsAwaken.
        MenuManager.Instance.IsAwaken = isAwaken;

        var go   = MenuFactory.Instance.GetUnitView("UnitEvolutionListView");
        var view = go.GetComponent<UnitEvolutionListViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    void CreateUnitEvolutionView()
    {
        CreateUnitEvolutionViewInternal(false);
    }

    // ユニット覚醒
    void CreateUnitAwakenView()
    {
        CreateUnitEvolutionViewInternal(true);
    }

    // ユニット探索
    private void CreateUnitExporeView()
    {
        var go   = MenuFactory.Instance.GetUnitView("UnitExploreView");
        var view = go.GetComponent<UIViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    // ユニット宝箱
    void CreateUnitBoxView()
    {
        var go   = MenuFactory.Instance.GetUnitView("UnitBoxListView");
        var view = go.GetComponent<UnitBoxListViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    // ユニット売却
    void CreateUnitSellView()
    {
        var go   = MenuFactory.Instance.GetUnitView("UnitSellListView");
        var view = go.GetComponent<UnitSellListViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    // ユニットインテンシファイ
    void CreateUnitJewelizeView()
    {
        var go   = MenuFactory.Instance.GetUnitView("UnitJewelizeView");
        var view = go.GetComponent<UIViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    //宝箱画面
    private void CreateJewelBoxView()
    {
        var go = MenuFactory.Instance.GetUnitView("JewelBoxListView");
        var view = go.GetComponent<UIViewController>();
        go.SetActive(false);
        this.navigation.PushViewController(view, Vector3.zero, true);
    }

    /// <summary>
    /// 時間の追加
    /// </summary>
    /// <param name="sb"></param>
    /// <param name="span"></param>
    private void AddTime(StringBuilder sb, TimeSpan span)
    {
        // Appends only the largest fitting unit. Example: 90 minutes gives TotalMinutes 90 > 60
        // and TotalHours 1.5 ≤ 24, so it appends Hours = 1 with the hour suffix. Two days and
        // three hours appends Days = 2.
        if (span.TotalSeconds <= 60.0) {
            sb.Append(span.Seconds);
            sb.Append(StringUtility.TIME_SEC);

        } else if (span.TotalMinutes <= 60.0) {
            sb.Append(span.Minutes);
            sb.Append(StringUtility.TIME_MINUTE);

        } else if (span.TotalHours <= 24.0) {
            sb.Append(span.Hours);
            sb.Append(StringUtility.TIME_HOUR);

        } else {
            sb.Append(span.Days);
            sb.Append(StringUtility.TIME_DAY);

        }
    }

    /// <summary>
    /// 実行可能な進化ユニットの数を返す
    /// </summary>
    private int CountEvolutableUnit()
    {
        // Counts units that the master data marks as evolvable, that are at max level and that
        // GetUnitEvolutionModel reports as evolvable. The same four fresh dictionaries are passed
        // to every call in the loop.
        int rval = 0;
        var units = UserManager.Instance.Units;
        var masterMan = MasterManager.Instance;

        // 作業用変数
        // ベースユニットID：EvolutionMaterial
        var materialMap = new Dictionary<int, UnitModel[]>(UnityUtility.IntComparer);
        // ユニットUid：IsMater
        var isMaterMapItem    = new Dictionary<int, bool>(UnityUtility.IntComparer);
        var isMaterMapMax     = new Dictionary<int, bool>(UnityUtility.IntComparer);
        var evoMapNecessities = new Dictionary<int, bool>(UnityUtility.IntComparer);

        for(int i = 0; i < units.Count; i++) {
            var d = units[i];

            // 進化設定ユニット以外は除外
            // それ以外はLv判定も行う
            if(masterMan.IsUnitEvolutable(d.Id) &&
               d.IsMaxLv &&
               MenuUtility.GetUnitEvolutionModel(d.Uid, materialMap, isMaterMapItem, isMaterMapMax, evoMapNecessities, true, false).evolutable
              )
            {
                rval++;
            }
        }

        return rval;
    }

    /// <summary>
    /// 実行可能な覚醒ユニットの数を返す
    /// </summary>
    private int CountAwakableUnit()
    {
        // Same as CountEvolutableUnit, but filters with IsUnitAwakenDashAncestor and passes true
        // as the last argument to GetUnitEvolutionModel.
        int rval = 0;
        var units = UserManager.Instance.Units;
        var masterMan = MasterManager.Instance;

        // 作業用変数
        // ベースユニットID：EvolutionMaterial
        var materialMap = new Dictionary<int, UnitModel[]>(UnityUtility.IntComparer);
        // ユニットUid：IsMater
        var isMaterMapItem = new Dictionary<int, bool>(UnityUtility.IntComparer);
        var isMaterMapMax = new Dictionary<int, bool>(UnityUtility.IntComparer);
        var evoMapNecessities = new Dictionary<int, bool>(UnityUtility.IntComparer);

        for(int i = 0; i < units.Count; i++)
        {
            var d = units[i];

            // 覚醒設定ユニット以外は除外
            // それ以外はLv判定も行う
            if(masterMan.IsUnitAwakenDashAncestor(d.Id) &&
               d.IsMaxLv &&
               MenuUtility.GetUnitEvolutionModel(d.Uid, materialMap, isMaterMapItem, isMaterMapMax, evoMapNecessities, true, true).evolutable
              )
            {
                rval++;
            }
        }

        return rval;
    }

    private void SetupSynBonuses(DateTime now)
    {
        // Starts at MaxValue and is lowered to the earliest end of an active bonus or the earliest
        // begin of a pending one.
        this.synBonusesRefreshTime = DateTime.MaxValue;

        var synBonusesArray = UserManager.Instance.User.SynBonuses;
        // With no bonuses, the banner is hidden and no refresh is scheduled.
        if (synBonusesArray == null || synBonusesArray.Length == 0) {
            this.synBonusesBaseObj.SetActive(false);
            return;
        }

        this.synBonuses.Clear();
        for (int i=0, max= synBonusesArray.Length; i<max; i++) {
            var bonus = synBonusesArray[i];
            if (bonus == null) continue;

            var begin = bonus.BeginAt;
            var end = bonus.EndAt;
            // Example: now is 10:00, bonus A is active until 12:00 and bonus B begins at 11:00. A
            // is added, and the refresh time becomes 11:00.
            if (GameUtility.IsInPeriod(bonus.beginAt, bonus.endAt, now)) {
                synBonuses.Add(bonus);
                if (end < this.synBonusesRefreshTime) this.synBonusesRefreshTime = end;

            } else if (now < begin && begin < synBonusesRefreshTime) {
                this.synBonusesRefreshTime = begin;
            }
        }
        // Highest Priority first, so index 0 is the most important active bonus.
        synBonuses.Sort(SynBonusSort);

        if (synBonuses.Count==0) {
            this.synBonusesBaseObj.SetActive(false);
            return;
        }

        this.synBonusesBaseObj.SetActive(true);
        // A single bonus stops the rotation and shows index 0. More than one enables the rotation
        // over all of them, which reports each change through OnRotationChanged.
        if (this.synBonuses.Count == 1) {
            if (this.rotationAnim.enabled) {
                this.rotationAnim.Reset();
                this.rotationAnim.enabled = false;
            }
            this.synBonusesIndex = 0;

        } else {
            this.rotationAnim.enabled = true;
            this.rotationAnim.Setup(synBonuses.Count, OnRotationChanged);
            this.rotationAnim.Reset();
        }

        UpdateSynBonusesSprite();
    }

    private void OnRotationChanged(int index)
    {
        synBonusesIndex = index;
        UpdateSynBonusesSprite();
    }

    private string MakeSynBonusesText(SynBonusModel bonus)
    {
        sb_MakeSynBonusesText.Length = 0;
        if (bonus.IsType(GameUtility.SynBonusType.SkillUp)) {
            sb_MakeSynBonusesText.Append(StringUtility.UNIT_COMPOSITION_BONUS_SKILL_UP);
            // args is read as hundredths; for example, args 150 appends 1.5 followed by the
            // multiplier sign. Types other than these three get only the suffix.
            var ratio = bonus.args / 100f;
            sb_MakeSynBonusesText.Append(ratio);
            sb_MakeSynBonusesText.Append(StringUtility.MULTIPLE);

        } else if (bonus.IsType(GameUtility.SynBonusType.BigSuccess)) {
            sb_MakeSynBonusesText.Append(StringUtility.UNIT_COMPOSITION_BONUS_BIG_BONUS);
            var ratio = bonus.args / 100f;
            sb_MakeSynBonusesText.Append(ratio);
            sb_MakeSynBonusesText.Append(StringUtility.MULTIPLE);

        } else if (bonus.IsType(GameUtility.SynBonusType.SuperSuccess)) {
            sb_MakeSynBonusesText.Append(StringUtility.UNIT_COMPOSITION_BONUS_SUPER_BONUS);
            var ratio = bonus.args / 100f;
            sb_MakeSynBonusesText.Append(ratio);
            sb_MakeSynBonusesText.Append(StringUtility.MULTIPLE);

        }
        sb_MakeSynBonusesText.Append(StringUtility.UNIT_COMPOSITION_BONUS_SURFIX);
        return sb_MakeSynBonusesText.ToString();
    }

    private string MakeSynBonusesEndAtText(SynBonusModel bonus, DateTime now)
    {
        sb_MakeSynBonusesEndAtText.Length = 0;
        sb_MakeSynBonusesEndAtText.Append(StringUtility.TIME_REMAIN);
        // Appends the time remaining from now until the bonus's EndAt, as formatted by
        // GetTimeDiffSec.
        sb_MakeSynBonusesEndAtText.Append(GameUtility.GetTimeDiffSec(bonus.EndAt, now));
        return sb_MakeSynBonusesEndAtText.ToString();
    }

    private int SynBonusSort(SynBonusModel x, SynBonusModel y)
    {
        // Descending order: for priorities 1 and 3, y - x is positive when x is 1, so 3 sorts
        // first.
        return y.Priority - x.Priority;
    }

    private void UpdateSynBonusesText()
    {
        if (0 < synBonuses.Count) {
            var bonus = synBonuses[synBonusesIndex];
            synBonusesLabel.Text = MakeSynBonusesText(bonus);
            synBonusesEndAtLabel.Text = MakeSynBonusesEndAtText(bonus, WWWManager.Instance.Now);
        }
    }

    private void UpdateSynBonusesSprite()
    {
        if (0 < synBonuses.Count) {
            var bonus = synBonuses[synBonusesIndex];
            // Any type other than SkillUp or BigSuccess, including SuperSuccess, uses mm_base04.
            if (bonus.IsType(GameUtility.SynBonusType.SkillUp)) {
                this.synBonusesSprite.SetSprite("mm_base02");

            } else if (bonus.IsType(GameUtility.SynBonusType.BigSuccess)) {
                this.synBonusesSprite.SetSprite("mm_base03");

            } else {
                this.synBonusesSprite.SetSprite("mm_base04");

            }
        }
    }
}
