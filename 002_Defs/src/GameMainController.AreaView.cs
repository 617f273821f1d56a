/*
 * Runs the on-screen start of an area and the per-frame loop of the game main controller. ShowArea
 * picks the music and which side moves first, then uses Invoke and coroutines to bring units in a
 * few at a time. That leads to ShowUnitView and StartArea, where the AI is built, the opening
 * cut-ins play and either the first turn or a game-end action is chosen. ShowResumeArea is the
 * instant path: it shows every unit at once and restores field state. Update drives turn counters,
 * auto-play, the escape-key menu and battle speed. It also drains a queue where startTurnAction
 * flags become one pending unitWaitPlayAction, run only once units and GunEmitter are idle. In
 * multiplayer mode Update also polls an offline timer and a long-press info board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameMainController : MonoBehaviour,
    IGameMain,
    IGameMainModuleHandler {

    /// <summary>
    /// On continue only the players are re-shown, and ShowPlayers chains into ShowEnemys itself.
    /// Otherwise the assault side sets CurrentTurn, the turn displays are primed and a delayed
    /// reveal is scheduled. ResumeSave(false) runs in both branches before any delayed reveal
    /// fires.
    /// </summary>
    void ShowArea() {
        PlayMusic();

        if(IsContinue) {
            ShowPlayers();
        }
        else {
            IsAreaStartTurn = true;

            // SetAssault decides which side acts first; if Assault is neither player nor enemy,
            // CurrentTurn keeps its previous value.
            GamePlayManager.Instance.SetAssault();
            if(UnityUtility.isPlayer(GamePlayManager.Instance.Assault)) {
                CurrentTurn = GameUtility.UnitStand.Player;
            }
            else if(UnityUtility.isEnemy(GamePlayManager.Instance.Assault)) {
                CurrentTurn = GameUtility.UnitStand.Enemy;
            }

            // The remaining-turn display is primed only when the area has a turn limit; here it
            // gets true as the second argument, while Update passes false every frame.
            if(GamePlayManager.Instance.HasAreaTurn) {
                GamePlayManager.Instance.SetZanTurn();

                if(zanTurn != null) {
                    zanTurn.SetZanTurn(GamePlayManager.Instance.ZanTurn, true);
                }
            }

            if(turnWarning != null) {
                UnityUtility.Active(turnWarning.gameObject, true);
            }

            {
                // Delay trace: with no slate, units appear after 0.2 s. With a slate, the slate
                // shows at 0.6 s and units follow at 1.2 s.
                float delay = 0.2f;

                if(fieldRoot.ExistSlate()) {
                    delay = 0.6f;
                    fieldRoot.ShowSlate(delay);
                    delay += 0.6f;
                }
                // First, last and set-up areas, and the area after an escape, re-show players
                // before enemies; all other areas go straight to ShowEnemys. Invoke finds these
                // methods by name string, so renaming them breaks the call without a compile
                // error.
                if(IsFirstArea || IsLastArea || IsSetUpArea || UnitRoot.NeedToSetupPlayerAfterEscape) {
                    Invoke("ShowPlayers", delay);
                }
                else {
                    Invoke("ShowEnemys", delay);
                }
            }
        }

        ResumeSave(false);
    }

    /// <summary>
    /// Hands the unit, field and gimmick controllers to GamePlayManager in one call; isSkipTurn
    /// defaults to false.
    /// </summary>
    public void ResumeSave(bool isSkipTurn = false) {
        GamePlayManager.Instance.ResumeSave(unitRoot, fieldRoot, GimmickCtl, isSkipTurn);
    }

    public void CloseMenu() {
        // These unlock steps run as the overlay's hide callback, so input stays locked until the
        // hide completes. Clearing stackPos drops any touch stored while the menu was open, which
        // the controller's own OffLock would otherwise replay.
        Action DoCloseMenu = delegate() {
            stackPos = Vector2_.Empty;
            input.OffLock();

            GamePlayManager.Instance.IsShowingGameMenu = false;
            LockStampAndYellButton(false);

            // Pairs with PauseTimeCounts in ShowMenu so multiplayer timers resume only after the
            // menu is gone.
            if(GamePlayManager.Instance.IsMpMode) {
                MpManager.Instance.RestartTimeCounts(false);
            }
        };

        overlayController.Hide(DoCloseMenu);
    }

    public LeaderSkillDialogViewController LsDialog { get { return guiController.lsinfo; } }

    public void HideSkillInfo() {
        if(guiController != null) {
            guiController.HideSkillInfo();
        }
    }

    /// <summary>
    /// Refuses to open while any of these holds: a lock, a dialog, the tutorial, auto-play, a scene
    /// other than Playing, a touch in progress, or a visible multiplayer info board. The overlay is
    /// picked in order: multiplayer (fortress or plain), then dungeon, then battle, else GvmMenu.
    /// The last Show argument is true only for the default index 0.
    /// </summary>
    void ShowMenu(int index = 0) {
        if(isLock || guiController.IsLocked || DialogManager.Instance.IsShowDialog
        || GameManager.Instance.IsPlayTutorial || AutoPlayModule.Instance.isAutoPlaying
        || scene != GameScene.Playing || isTouching
        || (mpParamRateBoard != null && mpParamRateBoard.gameObject.activeSelf)) {
            return;
        }

        if(guiController != null) {
            guiController.HideSkillInfo();
        }

        // Input lock, the menu flag and the stamp/yell button lock are set before the overlay
        // opens; CloseMenu undoes the same three in its hide callback.
        input.OnLock();
        GamePlayManager.Instance.IsShowingGameMenu = true;
        LockStampAndYellButton(true);

        if(GamePlayManager.Instance.IsMpMode) {
            MpManager.Instance.PauseTimeCounts(true, true);
            overlayController.Show(IsCoopFortress ? GameOverlayViewController.OverlayView.MpFortressMenu : GameOverlayViewController.OverlayView.MpMenu, this, null, index==0);
        }
        else if(IsDungeon) {
            overlayController.Show(GameOverlayViewController.OverlayView.Menu, this, null, index==0);
        }
        else if(IsBattle) {
            overlayController.Show(GameOverlayViewController.OverlayView.BattleMenu, this, null, index==0);
        }
        else {
            overlayController.Show(GameOverlayViewController.OverlayView.GvmMenu, this, null, index==0);
        }
    }

    /// <summary>
    /// Returns early while any track is playing, so calling it again from ShowUnitView does not
    /// restart the music. Battle and Gvm use their model's first BGM or a fixed default. Areas use
    /// the BGM for the current AreaStateIndex. A null area, or a BGM id of 0 or less, plays
    /// nothing.
    /// </summary>
    void PlayMusic() {
        SoundManager sm = SoundManager.Instance;

        if(sm.isPlaying) {
            return;
        }
        int BGMID = 0;
        if(IsBattle) {
            BattleFightModel model = GamePlayManager.Instance.BattleModel;
            BGMID = model.HasBgm(0) ? model.GetBgm(0) : GameUtility.BATTLE_MUSIC_ID;
        }
        else if(IsGvm) {
            BattleGvmModel model = GamePlayManager.Instance.GvmModel;
            BGMID = model.HasBgm(0) ? model.GetBgm(0) : GameUtility.GVM_MUSIC_ID;
        }
        else {
            AreaMasterModel model = GamePlayManager.Instance.Area;
            if(model != null) {
                BGMID = model.GetBgm(GamePlayManager.Instance.AreaStateIndex);
            }
        }
        if(BGMID > 0) sm.PlayMusic(BGMID);
    }

    /// <summary>
    /// Fades out only when a next area exists and its first BGM differs from the current area's, so
    /// a shared track carries across areas; the stop call is given 1.4.
    /// </summary>
    void StopMusic() {
        AreaMasterModel nextModel = GamePlayManager.Instance.NextArea;
        if(nextModel == null) return;

        AreaMasterModel model = GamePlayManager.Instance.Area;
        if(model == null || model.GetBgm(0) == nextModel.GetBgm(0)) return;

        // BGMが変わる場合
        SoundManager sm = SoundManager.Instance;
        sm.StopMusic(0 + 1.4f);
    }

    /// <summary>
    /// Clears auto-skill flags on the side whose turn it is, or on players when forcePlayer is set;
    /// null entries in the unit list are skipped.
    /// </summary>
    void RemoveAutoSkillFlags(bool forcePlayer= false)
    {
        List<UnitController> units = (forcePlayer || UnityUtility.isPlayer(CurrentTurn)) ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
        for(int i=0;i<units.Count;++i)
        {
            UnitController unit = units[i];
            if(unit != null) { unit.ClearAutoSkillFlags(); }
        }
    }

    /// <summary>
    /// Each player gets its own reveal coroutine. The leader waits 0.7 s; the others wait 0.3, 0.35
    /// or 0.4 s at random (0.1–0.2 picked by an integer Random.Range with exclusive max, plus 0.2).
    /// ShowEnemys is invoked 0.2 s after the longest wait, so with a leader present enemies start
    /// at 0.9 s. With no players they start at 0.2 s.
    /// </summary>
    void ShowPlayers() {

        List<UnitController> players = unitRoot.GetPlayerUnits();
        float maxShowTime = 0;
        for(int i = 0; i < players.Count; i++) {
            UnitController mc = players[i];
            float[] delayTime = new float[]{0.1f, 0.15f, 0.2f};
            float showTime = mc.Leader ? 0.5f : delayTime[UnityEngine.Random.Range(0, delayTime.Length)];

            showTime += 0.2f;

            maxShowTime = Mathf.Max(maxShowTime, showTime);
            StartCoroutine(ShowPlayer(mc, showTime));
        }
        Invoke("ShowEnemys", maxShowTime+0.2f);
    }

    /// <summary>
    /// IsContinue is read when the coroutine resumes after the wait, not when it was started.
    /// </summary>
    IEnumerator ShowPlayer(UnitController player, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        player.Show(false, IsContinue);
    }

    /// <summary>
    /// Enemies are sorted by descending Index and then revealed in a chain, each delay adding the
    /// previous unit's ShowDelayTime. In Gvm, non-leaders go first and leaders last; otherwise
    /// large units go first, then the rest.
    /// </summary>
    void ShowEnemys() {
        float delayTime = 0.2f;

        List<UnitController> enemys = unitRoot.GetEnemyUnits();
        enemys.Sort(delegate(UnitController m1, UnitController m2) {
            return m2.Index.CompareTo(m1.Index);
        });

        if(IsGvm) {
            for(int i = 0; i < enemys.Count; i++) {
                UnitController ec = enemys[i];
                if(ec.Leader) continue;
                StartCoroutine(ShowEnemy(ec, delayTime));
                delayTime += ec.ShowDelayTime;
            }

            for(int i = 0; i < enemys.Count; i++) {
                UnitController ec = enemys[i];
                if(!ec.Leader) continue;
                StartCoroutine(ShowEnemy(ec, delayTime));
                delayTime += ec.ShowDelayTime;
            }
            
        }
        else {
            // Every large enemy starts at a fixed 0.2 s, and delayTime is overwritten rather than
            // added. The chain for the other units therefore starts from the last large unit: a
            // large unit with ShowDelayTime 0.5 puts the first small unit at 0.7 s.
            for(int i = 0; i < enemys.Count; i++) {
                UnitController ec = enemys[i];

                if(UnityUtility.isNotLarge(ec.Size)) continue;

                StartCoroutine(ShowEnemy(ec, 0.2f));
                delayTime = 0.2f + ec.ShowDelayTime;
            }

            for(int i = 0; i < enemys.Count; i++) {
                UnitController ec = enemys[i];

                if(UnityUtility.isLarge(ec.Size)) continue;

                StartCoroutine(ShowEnemy(ec, delayTime));
                delayTime += ec.ShowDelayTime;
            }

            // By operator precedence this reads as (dungeon and no tutorial) or (tech and continue
            // and no tutorial). Field objects appear after the last enemy and push the chain by
            // 0.2 s.
            if(IsDungeon && !GameManager.Instance.IsPlayTutorial ||
               IsTech && IsContinue && !GameManager.Instance.IsPlayTutorial) {
                StartCoroutine(ShowFieldObjects(delayTime));
                delayTime += 0.2f;
            }
        }

        PlayerModel em = GamePlayManager.Instance.Enemy;
        // The intruder branch runs only in battle when the enemy has an intruder not yet shown.
        // With a dedicated cut-in prefab, the cut-in is given both ShowUnitView and the intruder
        // display as its two callbacks. Without one, the intruder is shown after the enemy chain
        // plus singleTapTime.
        bool isBattleIntruder = IsBattle && em.HasIntruder && !em.ShowedIntruder;
        if(isBattleIntruder) {
            GameObject prefab = UnitFactory.Instance.GetIntruderCutIn(em.Intruder.Category);
            if(prefab != null) {
                cutIn.ShowIntruderCutIn(prefab, delegate() { ShowUnitView(); }, delegate() {
                    unitRoot.ShowIntruder(false, false, delegate() { LeaderSkill.DoSetEnemy(IsResume); });
                });
            }
            else {
                // These coroutines are started by name string, so their method names must not
                // change; by-name starts can also be stopped by the same name.
                StartCoroutine("ShowIntruder", delayTime + singleTapTime);
            }
        }
        else {
            StartCoroutine("ShowUnitViewAfterDelay", delayTime + singleTapTime);
        }
    }

    /// <summary>
    /// Here the intruder display gets true as its second argument. Its single callback both sets up
    /// the enemy leader skill and opens the unit view, whereas the cut-in path gives these to
    /// separate callbacks.
    /// </summary>
    IEnumerator ShowIntruder(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        unitRoot.ShowIntruder(false, true, delegate() {
            LeaderSkill.DoSetEnemy(IsResume);
            ShowUnitView();
        });
    }

    IEnumerator ShowEnemy(UnitController enemy, float delayTime) {
        yield return new WaitForSeconds(delayTime);
        enemy.Show(false, IsContinue);
    }

    IEnumerator ShowFieldObjects(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        fieldRoot.ShowFieldObject(true);
    }

    /// <summary>
    /// Resume path with no delays. Every unit is shown at once (true as Show's first argument), any
    /// pending intruder is shown and friend buffs are reattached. Then gimmicks and field items,
    /// objects, skills and slates are restored before the unit view opens, and skill ranges are
    /// drawn one fixed update later.
    /// </summary>
    void ShowResumeArea() {
        List<UnitController> players = unitRoot.GetPlayerUnits();
        for(int i = 0; i < players.Count; i++) {
            UnitController mc = players[i];
            mc.Show(true, this.IsContinue, false);
        }

        List<UnitController> enemys = unitRoot.GetEnemyUnits();
        for(int i = 0; i < enemys.Count; i++) {
            UnitController ec = enemys[i];
            ec.Show(true, this.IsContinue, false);
        }

        PlayerModel em = GamePlayManager.Instance.Enemy;
        if(em.HasIntruder && !em.ShowedIntruder) {
            unitRoot.ShowIntruder(true, false, delegate() { LeaderSkill.DoSetEnemy(IsResume); });
        }

        // 退避していたフレンドのバフを再配置する
        if(GamePlayManager.Instance.HasFriendBuff) {
            FriendBuffHelper fbh = GamePlayManager.Instance.GetFriBuffHelper();
            if(fbh != null) {
                // Only units flagged HasFriendBuff get their buff reattached through the helper,
                // keyed by the unit's Uid.
                List<UnitController> friends = unitRoot.GetPlayerUnits(true);
                for(int i = 0; i < friends.Count; i++) {
                    UnitController uc = friends[i];

                    if(uc.HasFriendBuff) fbh.Attach(uc.Uid, uc, true);
                }
            }
        }

        GimmickCtl.Resume();
        fieldRoot.ResumeFieldItem();
        fieldRoot.ResumeFieldObject();
        fieldRoot.ResumeFieldSkill(unitRoot);
        fieldRoot.ResumeSlate();

        ShowUnitView();
        ShowSkillRangeLastUpdate();
    }

    IEnumerator ShowUnitViewAfterDelay(float delayTime) {
        yield return new WaitForSeconds(delayTime);
        ShowUnitView();
    }

    public void CallbackHideLS() {
        HideAllUnitMsg();
    }

    /// <summary>
    /// The unit GUI, yell gauge and stamp button are built only while scene is not yet Playing.
    /// That also needs either a first or resumed area that is not a continue, or a continue that is
    /// also a resume. Setting scene to Playing at the end stops them being built again on later
    /// areas. Past that block it always checks for game end and hands control to StartArea.
    /// </summary>
    void ShowUnitView() {
        if(scene != GameScene.Playing) {
            if((IsFirstArea || IsResume) && !IsContinue || IsContinue && IsResume) {
                // Bottom panels animate in on a normal start and appear without animation on
                // resume.
                bool withAnimation = !IsResume;

                guiController.CreateUnitView(CallbackHideLS, this);

                if(IsBattle) {
                    guiController.CreateEnemyUnitView(CallbackHideLS, this);
                }

                if(GamePlayManager.Instance.IsMpMode) {
                    YellGaugeViewController yellGauge = guiController.CreateYellGauge();
                    Vector3 pos1 = fieldRoot.gameObject.transform.position;
                    Vector3 pos2 = yellGauge.gameObject.gameObject.transform.position;
                    // The gauge's build offset is the field root position minus the gauge position
                    // in x and y, with z fixed at 100.
                    Vector3 fixedPos = new Vector3(pos1.x - pos2.x, pos1.y - pos2.y, 100f);
                    yellGauge.Build(fixedPos, mpBattlerRoot.Users, this);
                    GamePlayManager.Instance.YellGauge = yellGauge;
                    stampBtn = guiController.CreateStampBtn();
                    mpBattlerRoot.InitBattlerEnter();


                    // Shown only when BattlerBonusCount is above 1. It reads bonus entries 0, 1
                    // and 2, and the middle one is displayed as (1 - value) * 100.
                    if(GamePlayManager.Instance.BattlerBonusCount > 1) {
                        UITickerController.Request(
                            UITickerController.eType.BTL_BATTLER_BONUS,
                            0UL,
                            MpUtility.GetMpBonusString(GamePlayManager.Instance.GetBattlerBonus(0)),
                            MpUtility.GetMpBonusString((1 - GamePlayManager.Instance.GetBattlerBonus(1)) * 100),
                            MpUtility.GetMpBonusString(GamePlayManager.Instance.GetBattlerBonus(2)),
                            string.Empty
                        );
                    }
                }

                // エリア開始時に出る情報パネル一式の表示開始処理
                guiController.StartBottomShowAnimation( withAnimation );

                scene = GameScene.Playing;
            }
        }

        if(!IsBattle) {
            unitRoot.ShowStrongIcon();
        }

        // Music is started for a normal or endurance-over state; PlayMusic itself does nothing if
        // a track is already playing.
        GameMainModel.GameEndType gameEnd = IsGameEnd(false);
        if(gameEnd == GameMainModel.GameEndType.Normal || gameEnd == GameMainModel.GameEndType.EnduranceOver) {
            PlayMusic();
        }

        // StartArea is told whether the game already ended so it can skip the start cut-in. Its
        // completion callback either starts the turn cycle or, for any end type, clears IsContinue
        // and runs the end action.
        StartArea(gameEnd != GameMainModel.GameEndType.Normal, delegate() {
            if(gameEnd == GameMainModel.GameEndType.Normal) {
                PrepareStartTurn();
            }
            else {
                IsContinue = false;
                DoGameEndAction(gameEnd);
            }
        });

        // Reset on every unit view so the post-escape player set-up applies to one area start
        // only.
        UnitRoot.NeedToSetupPlayerAfterEscape = false;
    }

    /// <summary>
    /// The player AI always gets the same fire-skill callback. Enemy AI is fixed at VeryHard for
    /// battle and Normal for Gvm. Otherwise it comes from the area master's ai and aiMode, so Area
    /// must be non-null on that path.
    /// </summary>
    void SetAI() {
        playerAI.BuildPlayer(OnPlayerFireSkillSoon);

        if(IsBattle) {
            enemyAI.Build(AI_TYPE.VeryHard, AI_MODE.Normal);
        }
        else if(IsGvm) {
            enemyAI.Build(AI_TYPE.Normal, AI_MODE.Normal);
        }
        else {
            AreaMasterModel area = GamePlayManager.Instance.Area;
            enemyAI.Build(area.ai, area.aiMode);
        }
    }

    void StartArea(bool isGameEnd, Action whenEnd) {
        // The enemy-boost ticker is requested in multiplayer on a fresh start or a resume, not on
        // a plain continue.
        if( !IsContinue || IsResume )
        {
            if(GamePlayManager.Instance.IsMpMode) {
                UITickerController.Request(
                    UITickerController.eType.BTL_ENEMY_BOOST,
                    0UL,
                    MpUtility.GetMpBonusString(GamePlayManager.Instance.EnemyBoostHp),
                    MpUtility.GetMpBonusString(GamePlayManager.Instance.EnemyBoostAtk),
                    MpUtility.GetMpBonusString(GamePlayManager.Instance.EnemyBoostDmg),
                    string.Empty
                );
            }
        }

        SetAI();

        // Players make their area entrance under the same conditions ShowArea used to re-show
        // them, plus continue and resume; enemies always do. Only the first area of a fresh,
        // not-ended game plays a start cut-in. Its type is chosen by priority: multiplayer
        // battler, then battle, then Gvm, else normal game start.
        Action doAfterOpenning = delegate() {
            if(IsContinue || IsResume || IsFirstArea || IsLastArea || IsSetUpArea || UnitRoot.NeedToSetupPlayerAfterEscape ) {
                unitRoot.AppearArea4Players();
            }
            unitRoot.AppearArea4Enemys();

            if(IsFirstArea && !IsContinue && !IsResume && !isGameEnd) {
                GameCutInController.Type cutInType = GameCutInController.Type.GameStart;
                if(HasBattler) cutInType = GameCutInController.Type.MpStart;
                else if(IsBattle) cutInType = GameCutInController.Type.BattleStart;
                else if(IsGvm) cutInType = GameCutInController.Type.GvmStart;
                cutIn.Show(cutInType, delegate() { whenEnd(); });
            }
            else {
                whenEnd();
            }
        };

        PlayerModel em = GamePlayManager.Instance.Enemy;
        // This requires ShowedIntruder to be true, the opposite of the check in ShowEnemys.
        // Without a prefab, a generic intruder cut-in with its sound at volume 0.35 plays before
        // the opening; with one, the opening runs at once.
        bool isBattleIntruder = IsBattle && !IsResume && em.HasIntruder && em.ShowedIntruder && !isGameEnd;
        if(isBattleIntruder) {
            GameObject prefab = UnitFactory.Instance.GetIntruderCutIn(em.Intruder.Category);
            if(prefab == null) {
                SoundManager.Instance.PlayOneShot(intruderSE, 0.35f);
                cutIn.Show(GameCutInController.Type.BattleIntruder, delegate() { doAfterOpenning(); });
            }
            else {
                doAfterOpenning();
            }
        }
        else {
            doAfterOpenning();
        }
    }

    /// <summary>
    /// One overload draws the board-wide range, optionally forced to a given column and row or
    /// limited to enemies; the other draws a single unit's normal or awakened skill range.
    /// </summary>
    public void ShowSkillRange(bool isForce = false, int forcecol = 0, int forcerow = 0, bool enemyOnly = false)
    {
        SkillRange.ShowSkillRange(isForce, forcecol, forcerow, enemyOnly);
    }
    public void ShowSkillRange(int uid, bool isAwakenSkill)
    {
        SkillRange.ShowUnitSkillRange(uid, isAwakenSkill);
    }
    public void HideSkillRange() {
        if(SkillRange != null) {
            SkillRange.HideSkillRange();
        }
    }
    /// <summary>
    /// Hides first, then redraws after a fixed-update wait so the range is rebuilt from current
    /// state.
    /// </summary>
    void ReShowSkillRange() {
        HideSkillRange();
        ShowSkillRangeLastUpdate();
    }
    void ShowSkillRangeLastUpdate() {
        StartCoroutine("DoShowSkillRangeLastUpdate");
    }
    /// <summary>
    /// Waits on m_waitFixedUpdate before drawing with default arguments; started by name, so it can
    /// be stopped by that name.
    /// </summary>
    IEnumerator DoShowSkillRangeLastUpdate() {
        yield return m_waitFixedUpdate;
        ShowSkillRange();
    }

    public static bool IsPickupUnit { get { return pickupUnit != null; } }

    /// <summary>
    /// True while a touch is in progress, touch is fully locked, a dialog shows or the GUI shows
    /// touch info; the next property checks the same conditions except the last one.
    /// </summary>
    public bool isUntouchableTime { get { return isTouching || UITouchController.FullLock || DialogManager.Instance.IsShowDialog || guiController.IsShowingSomeTouchInfo; } }
      public bool IsUntouchableTimeWithoutIsShowingSomeTouchInfo { get { return isTouching || UITouchController.FullLock || DialogManager.Instance.IsShowDialog; } }

    /// <summary>
    /// Blocks the escape-key menu for unlockTime seconds; Update passes singleTapTime after each
    /// menu open.
    /// </summary>
    void LockAndroidReturnKey(float unlockTime= 0.3f)
    {
        this.isAndroidReturnKeyLock = true;
        Invoke("UnLockAndroidReturnKey", unlockTime);
    }

    void UnLockAndroidReturnKey() { this.isAndroidReturnKeyLock = false; }

    /// <summary>
    /// The setter ignores null, so a queued action can only be dropped through the field directly,
    /// as Update does just before running it.
    /// </summary>
    Action UnitWaitPlayAction { get { return unitWaitPlayAction; } set { if(value==null){return;} unitWaitPlayAction = value; } }

    public void OnLock() {
        isLock = true;
    }

    /// <summary>
    /// A touch stored in stackPos while locked is replayed as a touch-down once unlocked, but only
    /// when the scene is Playing; either way the stored position is then discarded.
    /// </summary>
    public void OffLock() {
        isLock = false;

        if(stackPos.IsEmpty) return;

        if(scene == GameScene.Playing) {
            inputTouchDownEvent(new Vector2(stackPos.x,stackPos.y));
        }

        stackPos = Vector2_.Empty;
    }

    /// <summary>
    /// Requests the return-to-title ticker when WWWManager's current time is within the 3:59
    /// minute; hasDateChangeTickerShown keeps it to one request per controller.
    /// </summary>
    void RequestDateChangeTicker() {
        if(hasDateChangeTickerShown) return;
        DateTime t = WWWManager.Instance.Now;

        if(t.Hour == 3 && t.Minute == 59) {
            UITickerController.Request(UITickerController.eType.BTL_RETURN_TITLE, 0UL, string.Empty, string.Empty, string.Empty, string.Empty);
            hasDateChangeTickerShown = true;
        }
    }

    public int OfflineLv { get { return offlineLv; } }
    /// <summary>
    /// Polling is skipped while a dialog or the multiplayer menu is up, or while the connection
    /// status is anything but Disconnected. Every 2 s it compares the current time with MpManager's
    /// last update date. A gap of 60 s or more raises offlineLv to 1 once; if battler 0 exists, it
    /// also resets the wait time, shows the offline ticker and removes all users. A shorter gap
    /// drops offlineLv to 0, so a later long gap triggers again.
    /// </summary>
    void UpdateOfflineTimer(float deltaTime) {
        if(DialogManager.Instance.IsShowDialog
        || overlayController.IsMpMenu 
        || MpManager.Instance.ConnectStatus != WWWManager.ConnectStatus.Disconnected) {
            return;
        }

        // Timer trace: at 0.5 with a frame delta of 0.6 it reaches -0.1, runs the check and
        // restarts at 2.
        offlineCheckTimer -= deltaTime;
        if(offlineCheckTimer <= 0f) {
            offlineCheckTimer = 2f;
            DateTime myAwait = WWWManager.Instance.Now;
            DateTime myUpdate = MpManager.Instance.MyUpdateDate;
            TimeSpan span = myAwait.Subtract(myUpdate);
            double seconds = span.TotalSeconds;
            if(seconds >= 60f) {
                if(offlineLv < 1) {
                    if(mpBattlerRoot.HasBattler(0)){
                        MpManager.Instance.ResetWaitTime(false);
                        UITickerController.Request(UITickerController.eType.BTL_MEMBER_OFFLINE_60SEC, 0UL,  string.Empty, string.Empty, string.Empty, string.Empty);
                        StartCoroutine(mpBattlerRoot.RemoveAllUsers(offlineRemoveBattlersTime));
                    }
                    offlineLv = 1;
                }
            }
            else {
                offlineLv = 0;
            }

        }
    }

    /// <summary>
    /// While touching, a ray from the main camera tests the enemy-boost collider first, then the
    /// battler-bonus collider. A hit counts only if nothing else lies in front, checked by a
    /// physics ray that stops 0.01 short of the hit distance. The two Updated flags swap on each
    /// hit, so the board text is rewritten only when switching panels. The board is active exactly
    /// while one of them is hit.
    /// </summary>
    void UpdateParamRateBoard() {
        if(CanLongPress && mpParamRateBoard != null) {
            bool isHit = false;

            if(TouchUtility.IsTouching()) {
                Ray ray = Camera.main.ScreenPointToRay (TouchUtility.GetPosition ());
                RaycastHit hit;

                if(mpEnemyBoostCollider != null && mpEnemyBoostCollider.Raycast(ray, out hit, 100000000.0f)
                    && !Physics.Raycast(ray, hit.distance - 0.01f)
                ) {
                    isHit = true;

                    if(GamePlayManager.Instance.IsEnemyBoostUpdated) {
                        GamePlayManager.Instance.IsEnemyBoostUpdated = false;
                        GamePlayManager.Instance.IsBattlerBonusUpdated = true;

                        mpParamRateBoard.SetText("エネミーブースト", GamePlayManager.Instance.EnemyBoostExplain);
                    }
                }

                if(!isHit && mpBattlerBonusCollider != null && mpBattlerBonusCollider.Raycast(ray, out hit, 100000000.0f)
                    && !Physics.Raycast(ray, hit.distance - 0.01f)
                ) {
                    isHit = true;

                    if(GamePlayManager.Instance.IsBattlerBonusUpdated) {
                        GamePlayManager.Instance.IsBattlerBonusUpdated = false;
                        GamePlayManager.Instance.IsEnemyBoostUpdated = true;

                        mpParamRateBoard.SetText("協力者ボーナス", GamePlayManager.Instance.BattlerBonusExplain);
                    }
                }
            }

            if(isHit != mpParamRateBoard.gameObject.activeSelf) {
                mpParamRateBoard.gameObject.SetActive(isHit);
            }
        }
    }

    /// <summary>
    /// Order matters each frame: counters and auto-play come before the escape key, and start-turn
    /// flags become a queued action before that queue is drained. Multiplayer polling runs last.
    /// </summary>
    void Update() {
        // Counts down by one per frame and stops at 0.
        if(touchEndAfterFrame >0) {
            --touchEndAfterFrame;
            if(touchEndAfterFrame < 0) touchEndAfterFrame = 0;
        }
        if(zanTurn != null) {
            zanTurn.SetZanTurn(GamePlayManager.Instance.ZanTurn, false);
        }
        if(turnWarning != null) {
            turnWarning.SetZanTurn(GamePlayManager.Instance.ZanTurn);
        }

        float deltaTime = UnityEngine.Time.deltaTime;

        // Auto-play flags sync only while input is unlocked, and auto-play acts only on the
        // player's turn.
        if(!input.IsLocked()) {
            AutoPlayModule.Instance.OnSyncFlags();
            if(UnityUtility.isPlayer(CurrentTurn) && AutoPlayModule.Instance.isAutoPlaying) {
                OnAutoPlay();
            }
        }

        // Escape opens the menu once per press. isTouchAndroidReturnKey stays true while the key
        // is held and resets on release, and isAndroidReturnKeyLock blocks another open for
        // singleTapTime afterwards.
        if(!AutoPlayModule.Instance.isAutoPlaying && Input.GetKey(KeyCode.Escape) && !TouchUtility.IsTouching())
        {
            if (this.isTouchAndroidReturnKey){ return; } this.isTouchAndroidReturnKey = true;
            if (!this.isAndroidReturnKeyLock) { this.ShowMenu(); LockAndroidReturnKey(singleTapTime); }
        }
        else
        {
            this.isTouchAndroidReturnKey = false;
        }

        TargetMoveIconAnimation(deltaTime);

        // Turn-start steps are gathered as flags, and the queue starts only when the full set for
        // this turn is present. On the player turn, TurnBuff is needed when in a battle or when
        // turns remain, and otherwise TurnFailed; on the enemy turn, both TurnBuff and TurnAnim are
        // needed.
        if((startTurnAction & StartTurnAction.StartTurn) > 0) {
            bool isStarted = false;
            if(UnityUtility.isPlayer(CurrentTurn)) {
                if(IsBattle || GamePlayManager.Instance.ZanTurn > 0) {
                    if((startTurnAction & StartTurnAction.TurnBuff) > 0) {
                        isStarted = true;
                    }
                }
                else if((startTurnAction & StartTurnAction.TurnFailed) > 0) {
                    isStarted = true;
                }
            }
            else if((startTurnAction & StartTurnAction.TurnBuff) > 0 && (startTurnAction & StartTurnAction.TurnAnim) > 0) {
                isStarted = true;
            }

            // All flags are cleared together, and the turn start goes through the same wait queue
            // as other unit actions.
            if(isStarted) {
                startTurnAction   = 0;
                this.UnitWaitPlayAction = DoStartTurnAction;
            }
        }

        if(unitWaitPlayAction != null) {
            // A queued action waits while units are playing or GunEmitter is shooting, then runs
            // via ActionAfterDelay.
            if(!unitRoot.UnitPlayingOld && !GunEmitter.Shooting) {
                Action action = this.unitWaitPlayAction;

                // ユニットの行動終了を処理し終わるまで、新たな行動の要求を受け付けない
                // ※ DoStartTurnAction()の初回要求で、フィールド上の奈落を崩して、
                //   直後にユニットが奈落へ落下する場合、二重に要求を処理して
                //   プレイヤーターンが複数回実行されるとゲーム進行不能のバグなる
                unitWaitPlayAction = null;

                StartCoroutine (ActionAfterDelay(action));
            }
        }

        UnitStatusIconController.UpdateTimer( deltaTime );

        updateBtlSpeed();

        // MpManager is updated only in the Game scene, while the ticker, offline and info-board
        // polls need multiplayer mode.
        if(SceneManager.Instance.Scene == SceneName.Game) {
            MpManager.Instance.Update(Time.deltaTime);
        }

        if(GamePlayManager.Instance.IsMpMode) {
            RequestDateChangeTicker();

            UpdateOfflineTimer(Time.deltaTime);
            UpdateParamRateBoard();
        }
    }

    /// <summary>
    /// ResumeIsOptBtlSpeed latches true the first frame EnableBtlSpeed is on and is not cleared
    /// here. The time scale is 2 with battle speed on and 1 otherwise. WaitForSeconds and Invoke
    /// follow the scaled time, so every delay in this file halves: a 0.2 s reveal takes 0.1 s of
    /// real time.
    /// </summary>
    void updateBtlSpeed(){
        if(!GamePlayManager.Instance.ResumeIsOptBtlSpeed){
            GamePlayManager.Instance.ResumeIsOptBtlSpeed = GamePlayManager.Instance.EnableBtlSpeed;
        }
        if (GamePlayManager.Instance.EnableBtlSpeed) { Time.timeScale = 2f; }
        else { Time.timeScale = 1f; }
    }

    IEnumerator ActionAfterDelay (Action action)
    {
        yield return m_waitEndFrame;//Frameの値を考慮してWaitを入れないと戦カード対象の銅の射程が即時に消されてしまう

        action ();
    }

    /// <summary>
    /// Builds a chain of queued steps. Outside battle and Gvm it first runs the board break-down.
    /// Once units are idle, dead units are removed. Once idle again, the game-end state picks
    /// DoStartTurn or the end action, which DropItemCheck receives as its continuation.
    /// </summary>
    void DoStartTurnAction()
    {
        // A continue counts only until the first turn starts, so later reveals and set-ups treat
        // the game as fresh.
        IsContinue = false;

        Action DoCheckDeath = delegate() {
            RemoveDeadUnits();

            Action DoPrepare = delegate() {
                Action next = DoStartTurn;
                GameMainModel.GameEndType gameEnd = IsGameEnd(false);
                if(gameEnd != GameMainModel.GameEndType.Normal) {
                    next = GetGameEndAction(gameEnd);
                }

                // プレイヤーアイテムのドロップ開始処理を呼ぶ
                DropItemCheck(next);
            };

            // Queuing DoPrepare instead of calling it makes the end check wait until units moved
            // by the removal of dead ones are idle.
            UnitWaitPlayAction = DoPrepare;
        };


        // ここで連鎖ボード崩壊処理を行う
        {
            bool isNecro = false;
            if(!GamePlayManager.IsBattle &&
                !GamePlayManager.IsGVM ) {
                isNecro = unitRoot.NecroBreakDown();
            }
            if(isNecro) {
                UnitWaitPlayAction = DoCheckDeath;
            }
            else {
                UnitWaitPlayAction = DoCheckDeath;
            }
        }
    }

    /// <summary>
    /// Drives each targeted icon's ratio from 0 toward 1 over targetMoveIconAnimationTime, then
    /// snaps it to 0 and stops. Example: with a time of 0.5, a timer of 0.2 gives ratio 0.4. Once
    /// the timer reaches 0.5, the ratio is 0, the timer resets and the flag clears, so the last
    /// frame writes 0.
    /// </summary>
    void TargetMoveIconAnimation(float deltaTime) {
        if(!isTargetMoveIconAnimation) return;

        float lerp = 0f;
        targetMoveIconAnimationTimer += deltaTime;
        if(targetMoveIconAnimationTimer < targetMoveIconAnimationTime) {
            lerp = targetMoveIconAnimationTimer / targetMoveIconAnimationTime;
        }
        else {
            lerp = 0f;
            targetMoveIconAnimationTimer = 0f;
            isTargetMoveIconAnimation = false;
        }

        for(int ii = 0; ii < targetMoveIconArray.Count; ii++) {
            StTargetIcon st = targetMoveIconArray[ii];

            st.attacker.SetRatio(st.atkCol, st.atkRow, lerp);
        }
    }

    /// <summary>
    /// Paired with OnDisable so a disabled controller receives no touch events and re-enabling does
    /// not add the handlers twice.
    /// </summary>
    void OnEnable() {
        BriterenInputManager.inputTouchDownEvent += inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent    += inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent    += inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent    += inputTouchCancelEvent;
    }

    void OnDisable() {
        BriterenInputManager.inputTouchDownEvent -= inputTouchDownEvent;
        BriterenInputManager.inputTouchMoveEvent    -= inputTouchMoveEvent;
        BriterenInputManager.inputTouchUpEvent    -= inputTouchUpEvent;
        BriterenInputManager.inputTouchCancelEvent    -= inputTouchCancelEvent;
    }

    /// <summary>
    /// Offsets a position by the game view's local position in x and y, keeping z unchanged.
    /// </summary>
    Vector3 convertPanelWorldPosition(Vector3 pos) {
        Vector3 basePos = gameView.transform.localPosition;
        return new Vector3(pos.x - basePos.x, pos.y - basePos.y, pos.z);
    }

    /// <summary>
    /// Acts on pause only. It passes the pause event to an active skill-move selection and cancels
    /// a move in progress. It finishes touch handling and clears isTouching so no touch is left
    /// half-handled, and has auto-play save when its instance exists.
    /// </summary>
    void OnApplicationPause (bool pause) {
        if (pause) {
            if (this.fieldRoot != null && this.fieldRoot.IsSkillMoveSelecting && this.fieldRoot.SkillMove != null) {
                this.fieldRoot.SkillMove.ApplicationPauseEvent (this.guiController, this.AbilityRange);
            }
            if (this.moving) this.CancelMove ();
            this.FinishTouchEnd ();
            isTouching = false;

            if(!AutoPlayModule.isNull) AutoPlayModule.Instance.OnSave();
        }
    }
}
