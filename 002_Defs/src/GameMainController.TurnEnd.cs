/*
 * Ends turns and decides, after each action, whether the battle goes on, moves to the next area,
 * swaps in a transformed enemy, or finishes as a clear, game over, turn-limit loss or endurance
 * end. EndTurnNextAction flips CurrentTurn, may run a skipped side's turn in one pass, then
 * schedules PrepareStartTurn. IsGameEnd maps the board state to a GameEndType, and
 * GetGameEndAction maps that type to one of the Start* handlers. Those handlers chain callbacks
 * through modules, overlays, cut-ins and hint screens, and end in WebHelper requests that open the
 * result view or menu. Several steps are not called directly but stored in UnitWaitPlayAction, so
 * they run only when that action is later invoked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{
    private void EndTurnNextAction()
    {
        // The side that just acted is ended on the unit root first, before the awaken-stun
        // coroutine runs. Everything below happens only inside that coroutine's continuation.
        unitRoot.EndTurn(CurrentTurn);

        base.StartCoroutine(StartAwakenStun(delegate
        {
            // Every living enemy is asked to change form, with no early exit, so all of them get
            // the call. If any returns true, the next turn start waits 2.2 seconds instead of 0.
            float delayTime = 0f;
            if (UnityUtility.isEnemy(CurrentTurn))
            {
                List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(false, false);
                for (int i = 0; i < enemyUnits.Count; i++)
                {
                    UnitController unitController = enemyUnits[i];
                    if (unitController.ChangeForm())
                    {
                        delayTime = 2.2f;
                    }
                }
                // Only the side that just ended loses its first-turn flag. The shared IsFirstTurn
                // flag is cleared in both cases.
                this.IsEnemyFirstTurn = false;
            }
            else
            {
                this.IsPlayerFirstTurn = false;
            }
            this.IsFirstTurn = false;
            // CurrentTurn is reversed before the skip checks, so each skip branch below overwrites
            // this value with the side that should act after the skipped one.
            this.CurrentTurn = UnityUtility.GetReverse(this.CurrentTurn);
            // Shared tail for all three branches. It captures delayTime, so a form change above
            // also delays a turn that follows a skipped turn. PrepareStartTurn is invoked by name
            // through Unity's Invoke.
            Action prepareNextTurn = delegate
            {
                GamePlayManager.Instance.ResetAssault();
                DecZanTurn();
                ResumeSave(false);
                base.Invoke("PrepareStartTurn", delayTime);
            };
            // The enemy turn is run through at once when Assault is on the player side or the
            // enemy turn is judged skipped. Buffs apply, drops resolve, and the enemy side is
            // started and ended with no actions. Play then goes back to the player.
            if (UnityUtility.isPlayer(GamePlayManager.Instance.Assault) || (AwakenWeakPoint.JudgeTurnSkip(this.unitRoot, GameUtility.UnitStand.Enemy)))
            {
                DoTurnBuff(GameUtility.UnitStand.Enemy, delegate
                {
                    DropItemCheck(delegate
                    {
                        unitRoot.StartTurn(GameUtility.UnitStand.Enemy, false, false);
                        unitRoot.EndTurn(GameUtility.UnitStand.Enemy);
                        CurrentTurn = GameUtility.UnitStand.Player;
                        prepareNextTurn();
                    });
                });
                return;
            }
            else if (AwakenWeakPoint.JudgeTurnSkip(this.unitRoot, GameUtility.UnitStand.Player))
            {
                DoTurnBuff(GameUtility.UnitStand.Player, delegate
                {
                    DropItemCheck(delegate
                    {
                        this.unitRoot.StartTurn(GameUtility.UnitStand.Player, false, false);
                        this.unitRoot.EndTurn(GameUtility.UnitStand.Player);
                        this.CurrentTurn = GameUtility.UnitStand.Enemy;
                        prepareNextTurn();
                    });
                });
                return;
            }
            else
            {
                prepareNextTurn();
            }
        }));
    }

    /// <summary>
    /// Runs the drop-item module and passes m as its continuation. Callers place their next step
    /// inside m so it waits for the drops to finish.
    /// </summary>
    public void DropItemCheck(Action m)
    {
        GameMainModule module = this.GetModule(typeof(GameMainGetDropItem));
        module.DoAction(m, true);
    }

    /// <summary>
    /// With forcePlayer set, the forced player-revive module runs instead of the normal revive
    /// module. Area transitions and the endurance end use the forced one.
    /// </summary>
    public void DoRevive(Action m, bool forcePlayer = false)
    {
        GameMainModule module = forcePlayer ? this.GetModule(typeof(GameMainForcePlayerRevive)) : this.GetModule(typeof(GameMainRevive));
        module.DoAction(m, true);
    }

    /// <summary>
    /// The checks run in a fixed order, and the first match wins. Endurance comes first, so an
    /// endurance area whose turns ran out returns EnduranceOver even on the last area, where
    /// IsGameClear would also be true. Clear is tested before game over, so wiping both sides on
    /// the last area counts as a clear. Each result except Normal sets resetEnd, which triggers the
    /// cleanup in the finally block.
    /// </summary>
    public GameMainModel.GameEndType IsGameEnd(bool saved = true)
    {
        bool resetEnd = false;
        try
        {
            // The endurance end also ends the area on GamePlayManager and the unit root here. The
            // NextArea branch below does the same.
            if (this.isEnduranceAreaCleared)
            {
                resetEnd = true;
                this.gameMainModel.isObjectStompAfterSkillStomp = false;
                RemoveAutoSkillFlags(true);
                AwakenItemGenerate.RemoveAwakenStun(this.unitRoot);
                GamePlayManager.Instance.EndArea();
                this.unitRoot.EndArea();
                this.SetAwakenPtBlink(false);
                return GameMainModel.GameEndType.EnduranceOver;
            }
            if (this.IsGameClear())
            {
                resetEnd = true;
                this.SetAwakenPtBlink(false);
                this.gameMainModel.isObjectStompAfterSkillStomp = false;
                // A dead enemy that still has a transform target turns a clear into
                // DeadToChangeUnit. The replacement enemy must appear before the battle can end.
                if (this.HasNextDeadUnit())
                {
                    RemoveAutoSkillFlags(true);
                    return GameMainModel.GameEndType.DeadToChangeUnit;
                }
                return GameMainModel.GameEndType.GameClear;
            }
            else
            {
                if (this.IsGameOver())
                {
                    this.gameMainModel.isObjectStompAfterSkillStomp = false;
                    resetEnd = true;
                    this.SetAwakenPtBlink(false);
                    return GameMainModel.GameEndType.GameOver;
                }
                // For example, ZanTurn 0 outside an endurance area reaches this check, because
                // isEnduranceAreaCleared above was false.
                if (this.IsTurnLimitOver())
                {
                    this.gameMainModel.isObjectStompAfterSkillStomp = false;
                    resetEnd = true;
                    this.SetAwakenPtBlink(false);
                    return GameMainModel.GameEndType.TurnLimitOver;
                }
                // The stun removal and auto-skill cleanup run before the dead-unit test. A pending
                // transform therefore still clears them, but it skips EndArea and leaves the
                // first-turn flags unchanged.
                if (this.IsNextArea())
                {
                    resetEnd = true;
                    this.gameMainModel.isObjectStompAfterSkillStomp = false;
                    RemoveAutoSkillFlags(true);
                    this.SetAwakenPtBlink(false);
                    AwakenItemGenerate.RemoveAwakenStun(this.unitRoot);
                    if (this.HasNextDeadUnit())
                    {
                        return GameMainModel.GameEndType.DeadToChangeUnit;
                    }
                    GamePlayManager.Instance.EndArea();
                    this.unitRoot.EndArea();
                    this.IsFirstTurn = false;
                    this.IsPlayerFirstTurn = false;
                    this.IsEnemyFirstTurn = false;
                    return GameMainModel.GameEndType.NextArea;
                }
                return GameMainModel.GameEndType.Normal;
            }
        }
        finally
        {
            // The finally block runs after the return value is chosen, so this cleanup happens for
            // every non-Normal result. With saved set to false, the resume save is left to the
            // caller.
            if (resetEnd)
            {
                this.ResetInArea();
                this.HideSkillRange();
                this.HideAttackTargetMark(false);
                this.gameMainModel.isAttacking = false;
                if (saved)
                {
                    this.ResumeSave(false);
                }
            }
        }
    }

    /// <summary>
    /// Normal, and any value not listed, gives null. DoGameEndAction then does nothing.
    /// </summary>
    private Action GetGameEndAction(GameMainModel.GameEndType type)
    {
        switch (type)
        {
            case GameMainModel.GameEndType.GameClear:
                return new Action(this.StartGameClear);
            case GameMainModel.GameEndType.GameOver:
                return new Action(this.StartGameOver);
            case GameMainModel.GameEndType.TurnLimitOver:
                return new Action(this.StartTurnLimitOver);
            case GameMainModel.GameEndType.DeadToChangeUnit:
                return new Action(this.StartDeadToChangeUnit);
            case GameMainModel.GameEndType.NextArea:
                return new Action(this.StartNextArea);
            case GameMainModel.GameEndType.EnduranceOver:
                // An endurance end does not finish the battle here. It starts the escape sequence,
                // which later chooses between a clear and the next area.
                return new Action(this.PrepareEscapePlayersFromHadesShadows);
            default:
                return null;
        }
    }

    private void DoGameEndAction(GameMainModel.GameEndType type)
    {
        Action gameEndAction = this.GetGameEndAction(type);
        if (gameEndAction != null)
        {
            gameEndAction();
        }
    }

    /// <summary>
    /// A clear is possible only on the last area. In Gvm the result depends only on the enemy list
    /// being empty, and the necromancer and endurance rules are skipped.
    /// </summary>
    private bool IsGameClear()
    {
        if (!this.IsLastArea)
        {
            return false;
        }
        if (this.IsGvm)
        {
            List<UnitController> enemyUnits = this.unitRoot.GetEnemyUnits(true, false);
            return enemyUnits == null || enemyUnits.Count == 0;
        }
        if (this.IsNecroAreaCleared)
        {
            return true;
        }
        if (this.isEnduranceAreaCleared)
        {
            return true;
        }
        // Default rule: the area is clear when GetEnemyUnits(true, false) returns null or an empty
        // list.
        List<UnitController> enemyUnits2 = this.unitRoot.GetEnemyUnits(true, false);
        return enemyUnits2 == null || enemyUnits2.Count == 0;
    }

    /// <summary>
    /// The unit root fills the list with dead enemies. The method returns true at the first one
    /// that has a dead-transform target.
    /// </summary>
    private bool HasNextDeadUnit()
    {
        List<GameUnitModel> deadEnemyUnits = new List<GameUnitModel>();
        this.unitRoot.GetEnemyDeadUnits(deadEnemyUnits);
        if (deadEnemyUnits != null)
        {
            for (int i = 0; i < deadEnemyUnits.Count; i++)
            {
                GameUnitModel gameUnitModel = deadEnemyUnits[i];
                if (gameUnitModel.HasDeadTransformUid)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The area can count as cleared only when every necromancer is defeated and the area's
    /// necroFlg is 1. Otherwise the result is false. Remaining enemies are counted as those still
    /// alive or marked Grave.
    /// </summary>
    public bool IsNecroAreaCleared
    {
        get
        {
            int remainingCount = 0;
            if (this.unitRoot.IsAllNecromancersDefeated && GamePlayManager.Instance.Area.necroFlg == 1)
            {
                List<UnitController> enemyUnits = this.unitRoot.GetEnemyUnits(true, false);
                for (int i = 0; i < enemyUnits.Count; i++)
                {
                    UnitController unitController = enemyUnits[i];
                    // Example: three enemies, one dead, one alive, one dead but Grave. The count
                    // is 2, so the area is not cleared. Only plain dead units let the count reach
                    // 0.
                    if (!unitController.Dead || unitController.Grave)
                    {
                        remainingCount++;
                    }
                }
            }
            else
            {
                return false;
            }
            return remainingCount == 0;
        }
    }

    /// <summary>
    /// True only in an endurance area once ZanTurn drops below 1. In other areas, running out of
    /// turns goes to TurnLimitOver instead.
    /// </summary>
    public bool isEnduranceAreaCleared
    {
        get
        {
            if (GamePlayManager.Instance.IsEnduranceArea && this.IsTurnLimitOver())
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Mirrors IsGameClear for areas before the last one: an area cleared by necromancers, or no
    /// enemies left, moves play forward.
    /// </summary>
    private bool IsNextArea()
    {
        if (this.IsLastArea)
        {
            return false;
        }
        if (this.IsNecroAreaCleared)
        {
            return true;
        }
        List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(true, false);
        return enemyUnits == null || enemyUnits.Count == 0;
    }

    /// <summary>
    /// Each side's awaken-point display may be null and is checked on its own. The end checks call
    /// this with false to stop the chain-ready state.
    /// </summary>
    public void SetAwakenPtBlink(bool flag)
    {
        if (GamePlayManager.Instance.playerAwakenPt != null)
        {
            GamePlayManager.Instance.playerAwakenPt.SetAwakenChainReadyState(flag);
        }
        if (GamePlayManager.Instance.enemyAwakenPt != null)
        {
            GamePlayManager.Instance.enemyAwakenPt.SetAwakenChainReadyState(flag);
        }
    }

    private bool IsGameOver()
    {
        List<UnitController> playerUnits = unitRoot.GetPlayerUnits(true, false);
        return playerUnits == null || playerUnits.Count == 0;
    }

    /// <summary>
    /// ZanTurn counts remaining turns and is decremented in the prepareNextTurn step of
    /// EndTurnNextAction. Zero or any negative value means the limit is reached.
    /// </summary>
    private bool IsTurnLimitOver()
    {
        return GamePlayManager.Instance.ZanTurn < 1;
    }

    /// <summary>
    /// In multiplayer, time counts pause and the stamp and yell buttons lock. ConnectStatus keeps
    /// the value 2 and is otherwise set to 1.
    /// </summary>
    private void StartGameClear()
    {
        if (GamePlayManager.Instance.IsMpMode)
        {
            MpManager.Instance.PauseTimeCounts(true, true);
            if (MpManager.Instance.ConnectStatus != 2)
            {
                MpManager.Instance.ConnectStatus = 1;
            }
            if (this.mpBattlerRoot != null)
            {
                this.mpBattlerRoot.IsClear = true;
            }
            LockStampAndYellButton(true);
        }
        // gameEndType is set back to Normal before the resume data is completed and the unit lists
        // are cleared. The end handlers below do the same.
        this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;
        GamePlayManager.Instance.CompliteResume();
        this.transUidList.Clear();
        GamePlayManager.Instance.ClearVTransNoTurnResetUid();
        Chk();
        GamePlayManager.Instance.UpdateDisplayCountLog();
        RemoveDeadUnits(true);
        GamePlayManager.Instance.ResumeSaveDisk();
        SoundManager.Instance.StopMusic();
        // Cut-in precedence: coop fortress, then battle, then Gvm, with the plain GameClear cut-in
        // as the default. After it, the success hints run and then GoToResult.
        GameCutInController.Type cutInType = GameCutInController.Type.GameClear;
        if (this.IsCoopFortress)
        {
            cutInType = GameCutInController.Type.MpClear;
        }
        else if (this.IsBattle)
        {
            cutInType = GameCutInController.Type.BattleClear;
        }
        else if (this.IsGvm)
        {
            cutInType = GameCutInController.Type.GvmClear;
        }
        this.cutIn.Show(cutInType, delegate
        {
            ShowHints(false, new Action(GoToResult));
        }, null);
    }

    private void StartDeadToChangeUnit()
    {
        StartVisualTransformUnit(true);
    }

    private void StartLivingToChangeUnit()
    {
        StartVisualTransformUnit(false);
    }

    /// <summary>
    /// Stale pillar hits, turn skips and knock-back flags are cleared first. Field items and then
    /// item absorption run before the transform, each module starting the next from its
    /// continuation.
    /// </summary>
    private void StartVisualTransformUnit(bool isDeadTransform)
    {
        AwakenSkillPillar.ClearHitSkillPillar();
        AwakenWeakPoint.ClearTurnSkip();
        this.unitRoot.ClearKnockBackIgnoreFlagAll();
        GameMainModule fieldItemModule = this.GetModule(typeof(GameMainGetFieldItem));
        fieldItemModule.DoAction(delegate
        {
            GameMainModule absorbModule = this.GetModule(typeof(GameMainItemAbsorb));
            absorbModule.DoAction(delegate
            {
                this.DoVisualTransformUnit(isDeadTransform);
            }, false);
        }, false);
    }

    /// <summary>
    /// The replacement enemy is built either from a dead unit, when isDeadTransform is true, or
    /// from a living enemy that transforms. Player skill state is reset, and the unit is placed on
    /// the board behind the UnitChange overlay. The remaining steps go into UnitWaitPlayAction.
    /// </summary>
    private void DoVisualTransformUnit(bool isDeadTransform = true)
    {
        this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;
        GamePlayManager.Instance.CompliteResume();
        bool isChangeBgm = false;
        AreaMasterModel area = GamePlayManager.Instance.Area;
        if (area != null)
        {
            int bgm = area.GetBgm(GamePlayManager.Instance.AreaStateIndex);
            // The music changes only when the next area state has a positive BGM id that differs
            // from the current one. Example: current 5 and next 7 means a change; a next id of 0
            // means no change.
            isChangeBgm = (area.GetBgm(GamePlayManager.Instance.AreaStateIndex + 1) > 0 && area.GetBgm(GamePlayManager.Instance.AreaStateIndex + 1) != bgm);
        }
        if (isChangeBgm)
        {
            SoundManager.Instance.StopMusic(0.3f);
            // After a BGM change, AreaStateIndex is set to the literal 1, not incremented. The new
            // track starts later, inside UnitWaitPlayAction.
            GamePlayManager.Instance.AreaStateIndex = 1;
        }
        else if (isDeadTransform)
        {
            this.PlayMusic();
        }
        GamePlayManager.Instance.ResetLargeEnemyTurnCount();
        GamePlayManager.Instance.SyncUnitTransformTurn();
        GameUnitModel deadCharaTransformTarget = null;
        bool hasTransformTarget = false;
        TransformVisualType transformHideVisualType = TransformVisualType.Undefined;
        // Dead transforms keep this default, so the replacement starts at 100% of its max HP.
        int takeovered_hp_per = 100;
        if (isDeadTransform)
        {
            List<GameUnitModel> deadUnits = new List<GameUnitModel>();
            this.unitRoot.GetEnemyDeadUnits(deadUnits);
            // The loop stops at the first dead enemy with a transform target and marks it as
            // changed, so HasNextDeadUnit no longer finds it once it is handled.
            for (int i = 0; i < deadUnits.Count; i++)
            {
                deadCharaTransformTarget = deadUnits[i];
                if (deadCharaTransformTarget.HasDeadTransformUid)
                {
                    deadCharaTransformTarget.ChangedDeadNextUnit = true;
                    hasTransformTarget = true;
                    transformHideVisualType = deadCharaTransformTarget.transformHideVisualType;
                    break;
                }
            }
        }
        else
        {
            // The list holds enemy units despite the variable name. The first one with
            // HasLivingTransform becomes the source.
            List<UnitController> playerUnits = this.unitRoot.GetEnemyUnits(false, false);
            if (playerUnits != null)
            {
                for (int j = 0; j < playerUnits.Count; j++)
                {
                    if (playerUnits[j].Model.HasLivingTransform)
                    {
                        deadCharaTransformTarget = playerUnits[j].Model;
                        takeovered_hp_per = SkillHelper.GetHpPercentWithFix(deadCharaTransformTarget.Hp, deadCharaTransformTarget.MaxHp);
                        // The HP percent is clamped to 1..100. A source at 0 HP still gives the
                        // replacement 1%, and a value over 100 is capped.
                        if (takeovered_hp_per <= 0)
                        {
                            takeovered_hp_per = 1;
                        }
                        if (takeovered_hp_per > 100)
                        {
                            takeovered_hp_per = 100;
                        }
                        // The source's current column and row are stored, so the replacement below
                        // takes the same board cell.
                        deadCharaTransformTarget.SetLastIndex(playerUnits[j].Col, playerUnits[j].Row);
                        deadCharaTransformTarget.ChangedDeadNextUnit = true;
                        hasTransformTarget = true;
                        transformHideVisualType = playerUnits[j].transformHideVisualType;
                        break;
                    }
                }
            }
        }
        UnitController beforeCharaTransform = (deadCharaTransformTarget != null) ? this.unitRoot.GetUnitController(deadCharaTransformTarget.Uid) : null;
        // The replacement model comes from the enemy's DeadNextUnits, keyed by the source's
        // TransformUid. It inherits the source's hide visual type as its show type, and the
        // source's last position.
        GameUnitModel transforedCharacter = GamePlayManager.Instance.Enemy.DeadNextUnits[deadCharaTransformTarget.TransformUid];
        transforedCharacter.transformShowVisualType = transformHideVisualType;
        transforedCharacter.SetLastIndex(deadCharaTransformTarget.LastCol, deadCharaTransformTarget.LastRow);
        List<UnitController> playerUnits2 = this.unitRoot.GetPlayerUnits(false, false);
        // Every player unit drops its pending skill and ready state, and the chain-skill order is
        // emptied, so no queued action targets the old unit.
        for (int k = 0; k < playerUnits2.Count; k++)
        {
            UnitController playerUnit = playerUnits2[k];
            this.CancelSkill(playerUnit.Uid, false);
            playerUnit.SkillReady = 0;
            playerUnit.SkillReadyIsAwaken = false;
            playerUnit.ResetStompChkFlg();
        }
        this.gameMainModel.ClearChainSkillOrder();
        this.overlayController.Show(GameOverlayViewController.OverlayView.UnitChange, this, delegate
        {
            if (!isDeadTransform)
            {
                transforedCharacter.ReInitBuffValues();
            }
            GameObject charaTransformEnemy = GameFactory.Instance.CreateUnit(transforedCharacter);
            UnitController cPrefab = charaTransformEnemy.GetComponent<UnitController>();
            // The new unit is created and initialized at the default field position for the stored
            // column and row.
            cPrefab.Initialize(this.FieldDefaultPos[transforedCharacter.LastCol, transforedCharacter.LastRow], 0, false, false, 0);
            if (!isDeadTransform)
            {
                cPrefab.Model.TransformedHpPercent = takeovered_hp_per;
                LargeUnitController transformModelLargeUnit = beforeCharaTransform as LargeUnitController;
                LargeUnitController transformsModelLargeUnit = cPrefab as LargeUnitController;
                GamePlayManager.StVTransNoTurnReset transFormProgressInfo;
                if (GamePlayManager.Instance.HasVTransNoTurnResetUid(beforeCharaTransform.Uid, out transFormProgressInfo))
                {
                    transforedCharacter.FormIndex = transFormProgressInfo.form_idx;
                    transforedCharacter.ActionIndexByForm = transFormProgressInfo.act_idx;
                    if (transforedCharacter.FormIndex >= 0 && transforedCharacter.ActionIndexByForm < 0)
                    {
                        transforedCharacter.ActionIndexByForm = 0;
                    }
                    transformsModelLargeUnit.ClearCrazyDestroyFlags();
                    if (transforedCharacter.FormIndex < 0)
                    {
                        transformsModelLargeUnit.Model.RevertRge();
                        transformsModelLargeUnit.ReturnForm(false);
                    }
                    else
                    {
                        transformsModelLargeUnit.ChangeFormCommon(true);
                    }
                    transformsModelLargeUnit.BackupForm(true, true);
                }
                else
                {
                    transformsModelLargeUnit.ResetForContinue(true);
                }
                if (transformModelLargeUnit != null && transformModelLargeUnit.HasFixedFormByTurn)
                {
                    GamePlayManager.Instance.RegistVTransNoTurnResetUid(transforedCharacter.Uid, beforeCharaTransform.Model.FormIndexLast, beforeCharaTransform.Model.ActionIndexByFormLast);
                }
            }
            // The HP comes from the percent: max HP for a dead transform, or the source's clamped
            // percent for a living one.
            cPrefab.Hp = SkillHelper.GetHpFromPercent(takeovered_hp_per, cPrefab.MaxHp);
            cPrefab.SetAbilityHyperRegist(true);
            cPrefab.SetAbilityBarrier(true);
            // The drain count carries over from the source, or is 0 when no source controller was
            // found. The combo, damage, turn and used-skill counters below start fresh, and
            // IsFirstTurn is set.
            cPrefab.Model.AtkDrainCount = ((beforeCharaTransform == null) ? 0 : beforeCharaTransform.Model.AtkDrainCount);
            cPrefab.Model.TransformedHpPercent = takeovered_hp_per;
            cPrefab.Model.OptOneTimes = null;
            cPrefab.Model.ResetPlayerUsedSkill();
            cPrefab.Model.ResetPlayerTurnUsedSkill();
            cPrefab.Model.ReceiveTurnMaxCombo = 0;
            cPrefab.Model.ReceiveMaxCombo = 0;
            cPrefab.Model.TotalDmg = 0L;
            cPrefab.Model.PassTurn = 0;
            cPrefab.Model.IsFirstTurn = true;
            cPrefab.ResetMultiHpOptIndex();
            cPrefab.InitMultiHpNum();
            this.unitRoot.SetUnitObject(cPrefab, transforedCharacter.LastCol, transforedCharacter.LastRow, false);
            cPrefab.transformShowVisualType = transforedCharacter.transformShowVisualType;
            cPrefab.Show(false, this.IsContinue, true, false, false);
            // This is not the source model's flag, but the one on the replacement, cleared so it
            // is not treated as pending.
            if (transforedCharacter.ChangedDeadNextUnit)
            {
                transforedCharacter.ChangedDeadNextUnit = false;
            }
            if (deadCharaTransformTarget != null && beforeCharaTransform != null)
            {
                beforeCharaTransform.VisualTransformDelayHide();
            }
            // These steps wait until UnitWaitPlayAction is invoked. Then the overlay hides, field
            // items and absorption run again, and a further UnitWaitPlayAction gives the turn to
            // the player, powers up Hades and sets up the first attacks.
            this.UnitWaitPlayAction = delegate
            {
                if (isChangeBgm)
                {
                    PlayMusic();
                }
                this.overlayController.Hide(delegate
                {
                    GameMainModule fieldItemModule = this.GetModule(typeof(GameMainGetFieldItem));
                    fieldItemModule.DoAction(delegate
                    {
                        GameMainModule absorbModule = this.GetModule(typeof(GameMainItemAbsorb));
                        absorbModule.DoAction(delegate
                        {
                            this.UnitWaitPlayAction = delegate
                            {
                                this.CurrentTurn = GameUtility.UnitStand.Player;
                                this.DoPowerUpHades(cPrefab, delegate
                                {
                                    SetupHadesFirstAttack(false);
                                    SetupFirstAttack(true);
                                });
                            };
                        }, false);
                    }, false);
                });
            };
        }, true, null);
    }

    /// <summary>
    /// nextAction is stored before any checks, so it is queued even when the method returns early
    /// on a continue.
    /// </summary>
    private void DoPowerUpHades(UnitController hadesUnit, Action nextAction)
    {
        UnitWaitPlayAction = nextAction;
        if (IsContinue)
        {
            return;
        }
        // With no unit passed in, the first living enemy whose NecroType is Hades is used.
        if (hadesUnit == null)
        {
            List<UnitController> enemyUnits = UnitRoot.GetEnemyUnits(false, false);
            if (enemyUnits != null)
            {
                for (int j = 0; j < enemyUnits.Count; j++)
                {
                    UnitController unitController = enemyUnits[j];
                    if (UnityUtility.isHades(unitController.Model.NecroType))
                    {
                        hadesUnit = unitController;
                        break;
                    }
                }
            }
        }
        if (hadesUnit != null && UnityUtility.isHades(hadesUnit.Model.NecroType))
        {
            hadesUnit.Model.SetupHadesCount();
            // HP gauge refill, icon and drain effect apply only when SetupHadesCount gives a
            // positive total.
            if (hadesUnit.Model.HadesCountsTotal > 0)
            {
                hadesUnit.UpdateMaxHpGauge();
                hadesUnit.SetHP(hadesUnit.MaxHp);
                hadesUnit.ShowStrongIcon();
                hadesUnit.PlayHadesFoodDrain(GamePlayManager.Instance.HadesCountsTotal);
            }
        }
    }

    /// <summary>
    /// Same reset sequence as the other end handlers. A forced player revive then starts the escape
    /// sequence.
    /// </summary>
    private void PrepareEscapePlayersFromHadesShadows()
    {
        this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;
        GamePlayManager.Instance.CompliteResume();
        this.transUidList.Clear();
        GamePlayManager.Instance.ClearVTransNoTurnResetUid();
        GamePlayManager.Instance.UpdateDisplayCountLog();
        GamePlayManager.Instance.ResumeSaveDisk();
        this.StopTargetMoveIconComplete();
        this.DoRevive(new Action(this.StartEscapePlayersAction), true);
    }

    /// <summary>
    /// Each living enemy marked DeadToEscape has buff 29 detached and is killed. If any was killed,
    /// the escape coroutine waits 1.5 seconds.
    /// </summary>
    private void StartEscapePlayersAction()
    {
        float enemyDeadWaitTime = 0f;
        List<UnitController> enemyUnits = this.UnitRoot.GetEnemyUnits(false, false);
        for (int i = 0; i < enemyUnits.Count; i++)
        {
            UnitController unitController = enemyUnits[i];
            if (UnityUtility.isEnemy(unitController.Stand) && !unitController.Dead && unitController.Model.DeadToEscape)
            {
                unitController.DetachBuff(29);
                unitController.DoDead(false);
                enemyDeadWaitTime = 1.5f;
            }
        }
        // After the escape, the next step goes into UnitWaitPlayAction: the game-clear handler if
        // IsGameClear is true, otherwise the next-area setup.
        Action endAction = delegate
        {
            if (this.IsGameClear())
            {
                this.UnitWaitPlayAction = this.GetGameEndAction(GameMainModel.GameEndType.GameClear);
                return;
            }
            else
            {
                this.UnitWaitPlayAction = new Action(this.StartNextAreaExc);
                return;
            }
        };
        // When all enemies are already dead, the escape, mist warning and mist kill are skipped.
        if (this.unitRoot.IsAllUnitsDead(GameUtility.UnitStand.Enemy))
        {
            endAction();
        }
        else
        {
            // Callback order: players escape, the black-mist warning overlay shows, the mist kill
            // runs with a 1.5 second wait, drops resolve, the overlay hides, and then endAction
            // runs.
            base.StartCoroutine(this.unitRoot.CO_StartEscapePlayers(delegate
            {
                this.StartSetUpAreaEscapeFromMist(delegate
                {
                    float blackMistWaitTime = 1.5f;
                    this.unitRoot.StartBlackMistKill(blackMistWaitTime, delegate
                    {
                        this.DropItemCheck(delegate
                        {
                            this.overlayController.Hide(delegate
                            {
                                endAction();
                            });
                        });
                    });
                });
            }, -1, enemyDeadWaitTime));
        }
    }

    /// <summary>
    /// Per-area transform records are cleared and the resume save is written. A forced player
    /// revive then runs before StartNextAreaExc.
    /// </summary>
    private void StartNextArea()
    {
        this.transUidList.Clear();
        GamePlayManager.Instance.ClearVTransNoTurnResetUid();
        this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;
        GamePlayManager.Instance.UpdateDisplayCountLog();
        GamePlayManager.Instance.ResumeSaveDisk();
        this.StopTargetMoveIconComplete();
        this.DoRevive(new Action(this.StartNextAreaExc), true);
    }

    /// <summary>
    /// The turn warning is hidden only in endurance areas. Dead units, gimmicks, chain order,
    /// revive counts and pillar levels are reset before the area index advances.
    /// </summary>
    private void StartNextAreaExc()
    {
        GamePlayManager instance = GamePlayManager.Instance;
        if (instance.IsEnduranceArea && this.turnWarning != null)
        {
            UnityUtility.Active(this.turnWarning.gameObject, false);
        }
        instance.YellGainPoint(MpUtility.YellGainType.AreaClear);
        this.StopMusic();
        RemoveDeadUnits(true);
        this.GimmickCtl.Clear();
        this.unitRoot.StartNextArea();
        this.gameMainModel.ClearChainSkillOrder();
        instance.ResetReviveCounts();
        AwakenSkillPillar.ResetUnitSkillPillarLv(this.unitRoot, 0);
        CurrentTurn = GameUtility.UnitStand.Player;
        // AreaIndex is incremented before the multiplayer ticker and the gimmick build, so both
        // use the new area.
        instance.AreaIndex++;
        if (GamePlayManager.Instance.IsMpMode)
        {
            MpRtMemberModel me = MpManager.Instance.Me;
            // The area-clear ticker is added only when this member's recorded area differs from
            // the new index and the ticker id is found; an id of -1 skips it.
            if (me != null && me.area != instance.AreaIndex)
            {
                int id = UITickerController.GetId(UITickerController.eType.BTL_MEMBER_AREA_CLEAR);
                if (id != -1)
                {
                    me.AddTicker(id, UserManager.Instance.User.Name, instance.AreaIndex.ToString(), string.Empty, string.Empty, WWWManager.Instance.Now);
                }
            }
            GamePlayManager.Instance.UpdateEnemyBoost();
        }
        this.GimmickCtl.Build(this.fieldRoot, this.unitRoot);
        // GoNextArea returns how long the area transition takes. The first callback creates the
        // stage animation, and the second sets field objects, hides the overlay and resets the
        // area state.
        float showAreaWaitTime = this.fieldRoot.GoNextArea(delegate
        {
            CreateStageAnim(instance.AreaStageId);
        }, delegate
        {
            this.fieldRoot.SetFieldObj(this.IsLargeUnitArea);
            this.overlayController.Hide(null);
            instance.AreaReset();
            this.LeaderSkill.AreaReset();
            ShowArea();
        });
        // The area-move cut-in is shown only for middle areas that are not setup areas and need no
        // player setup after an escape. Example: a wait of 1.0 seconds schedules it at 1.2
        // seconds.
        if (!this.IsFirstArea && !this.IsLastArea && !this.IsSetUpArea && !this.UnitRoot.NeedToSetupPlayerAfterEscape)
        {
            base.Invoke("StartAreaMoveCutIn", showAreaWaitTime + 0.2f);
        }
    }

    /// <summary>
    /// Called by name through Invoke from StartNextAreaExc.
    /// </summary>
    private void StartAreaMoveCutIn()
    {
        this.cutIn.Show(GameCutInController.Type.AreaMove, null, null);
    }

    /// <summary>
    /// The unit root moves the units first. StartAreaMoved then places them for the new area and
    /// sets the slate.
    /// </summary>
    public void StartAreaMove()
    {
        this.unitRoot.StartAreaMove();
        this.StartAreaMoved();
    }

    public MoveRangeHelper.MoveAREA[,] GetMoveRange(int uid)
    {
        return this.MoveRange.GetMoveRange(uid);
    }

    /// <summary>
    /// whenEnd may be null. The wrapper runs it only when set, after the black-mist warning overlay
    /// finishes.
    /// </summary>
    public void StartSetUpAreaEscapeFromMist(Action whenEnd)
    {
        Action endAction = delegate
        {
            if (whenEnd != null)
            {
                whenEnd();
            }
        };
        this.overlayController.Show(GameOverlayViewController.OverlayView.BlackMistComingWarning, this, endAction, true, null);
    }

    /// <summary>
    /// Warning precedence: last area gives the last-boss warning, then a boss area, then the plain
    /// next-area warning. Every path runs the same boss area move and then whenEnd.
    /// </summary>
    public void StartSetUpAreaMove(bool boss, Action whenEnd)
    {
        Action action = delegate
        {
            this.unitRoot.StartBossAreaMove();
            this.StartAreaMoved();
            if (whenEnd != null)
            {
                whenEnd();
            }
        };
        if (this.IsLastArea)
        {
            this.overlayController.Show(GameOverlayViewController.OverlayView.LastBossWarning, this, action, true, null);
            return;
        }
        if (boss)
        {
            this.overlayController.Show(GameOverlayViewController.OverlayView.BossWarning, this, action, true, null);
            return;
        }
        this.overlayController.Show(GameOverlayViewController.OverlayView.NextAreaWarning, this, action, true, null);
    }

    private void StartAreaMoved()
    {
        this.unitRoot.SetAreaUnit(false, false);
        this.fieldRoot.SetSlate();
    }

    /// <summary>
    /// A turn-limit loss locks input the same way as a game over. In Gvm the enemy leader escapes
    /// instead, and the continue and game-over choices are skipped.
    /// </summary>
    private void StartTurnLimitOver()
    {
        if (GamePlayManager.Instance.IsMpMode)
        {
            MpManager.Instance.PauseTimeCounts(true, true);
            if (MpManager.Instance.ConnectStatus != 2)
            {
                MpManager.Instance.ConnectStatus = 1;
            }
            LockStampAndYellButton(true);
        }
        AutoPlayModule.Instance.OnLock();
        this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;
        GamePlayManager.Instance.CompliteResume();
        this.transUidList.Clear();
        if (this.IsGvm)
        {
            UnitController leaderUnit = null;
            List<UnitController> enemyUnits = this.unitRoot.GetEnemyUnits(false, false);
            // There is no break, so when several enemies have Leader set, the last one in the list
            // escapes.
            for (int i = 0; i < enemyUnits.Count; i++)
            {
                UnitController unitController = enemyUnits[i];
                if (unitController.Leader)
                {
                    leaderUnit = unitController;
                }
            }
            leaderUnit.Escape(delegate
            {
                SoundManager.Instance.StopMusic();
                SoundManager.Instance.PlayOneShot(this.LoseSE);
                this.cutIn.Show(GameCutInController.Type.GvmEscape, delegate
                {
                    this.ShowHints(true, new Action(this.WWWGvmFailedRequest));
                }, null);
            });
            return;
        }
        RemoveDeadUnits(false);
        // ContinueType is recorded before the save, so the resumed state knows this loss came from
        // the turn limit.
        GamePlayManager.Instance.ContinueType = GamePlayManager.CONTINUE_TYPE.turnover;
        GamePlayManager.Instance.ResumeSaveDisk();
        SoundManager.Instance.StopMusic();
        SoundManager.Instance.PlayOneShot(this.LoseSE);
        this.cutIn.Show(GameCutInController.Type.GameTurnLimitOver, delegate
        {
            // After the cut-in: coop fortress sends the failed request, challenge or no-continue
            // goes straight to GameOver, and every other case offers a continue.
            if (this.IsCoopFortress)
            {
                this.ShowHints(true, new Action(this.WWWFailedRequest));
                return;
            }
            else if (this.IsChallenge || GamePlayManager.Instance.IsNoContine)
            {
                this.GameOver();
                return;
            }
            else
            {
                this.IsDidContinue();
                return;
            }
        }, null);
    }

    /// <summary>
    /// Same locking and reset as the turn-limit loss, with ContinueType set to gameover. The cut-in
    /// depends on the mode: coop fortress, dungeon, or battle, and Gvm failure otherwise.
    /// </summary>
    private void StartGameOver()
    {
        if (GamePlayManager.Instance.IsMpMode)
        {
            MpManager.Instance.PauseTimeCounts(true, true);
            if (MpManager.Instance.ConnectStatus != 2)
            {
                MpManager.Instance.ConnectStatus = 1;
            }
            LockStampAndYellButton(true);
        }
        AutoPlayModule.Instance.OnLock();
        this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;
        GamePlayManager.Instance.CompliteResume();
        this.transUidList.Clear();
        RemoveDeadUnits(false);
        GamePlayManager.Instance.ContinueType = GamePlayManager.CONTINUE_TYPE.gameover;
        GamePlayManager.Instance.ResumeSaveDisk();
        SoundManager.Instance.StopMusic();
        SoundManager.Instance.PlayOneShot(this.LoseSE);
        this.StopTargetMoveIconComplete();
        this.unitRoot.StartGameOver();
        if (this.IsCoopFortress)
        {
            this.cutIn.Show(GameCutInController.Type.MpFailed, delegate
            {
                this.ShowHints(true, new Action(this.WWWFailedRequest));
            }, null);
            return;
        }
        else if (this.IsDungeon)
        {
            this.cutIn.Show(GameCutInController.Type.GameOver, delegate
            {
                if (this.IsChallenge || GamePlayManager.Instance.IsNoContine)
                {
                    this.GameOver();
                    return;
                }
                else
                {
                    this.IsDidContinue();
                    return;
                }
            }, null);
            return;
        }
        else if (this.IsBattle)
        {
            // In battle mode, drops are resolved before the failure cut-in and hints.
            this.DropItemCheck(delegate
            {
                this.cutIn.Show(GameCutInController.Type.BattleFailed, delegate
                {
                    this.ShowHints(true, delegate
                    {
                        this.WWWBattleFailedRequest();
                    });
                }, null);
            });
            return;
        }
        this.cutIn.Show(GameCutInController.Type.GvmFailed, delegate
        {
            this.ShowHints(true, new Action(this.WWWGvmFailedRequest));
        }, null);
    }

    /// <summary>
    /// In the request callback, the tutorial floor is marked clear and the result view opens 0.1
    /// seconds later through Invoke.
    /// </summary>
    private void WWWClearRequest()
    {
        this.WebHelper.ClearRequest(delegate
        {
            this.TutorialFloorClear();
            base.Invoke("ShowResultView", 0.1f);
        });
    }

    /// <summary>
    /// After the failed request, coop fortress goes to the result view and every other mode goes to
    /// the menu.
    /// </summary>
    private void WWWFailedRequest()
    {
        this.WebHelper.FailedRequest(delegate
        {
            if (this.IsCoopFortress)
            {
                base.Invoke("ShowResultView", 0.1f);
                return;
            }
            else
            {
                base.Invoke("GoToMenu", 0.1f);
                return;
            }
        });
    }

    /// <summary>
    /// The continue itself runs only inside the request callback.
    /// </summary>
    private void WWWContinueRequest()
    {
        this.WebHelper.ContinueRequest(delegate
        {
            DoContinue(true);
        });
    }

    private void WWWBattleFailedRequest()
    {
        this.WebHelper.BattleFailedRequest(delegate
        {
            base.Invoke("ShowResultView", 0.1f);
        });
    }

    private void WWWGvmFailedRequest()
    {
        this.WebHelper.GvmFailedRequest(delegate
        {
            base.Invoke("ShowResultView", 0.1f);
        });
    }

    /// <summary>
    /// The hints run as a coroutine, so whenEnd is called from ShowHintsWithWait, not before this
    /// method returns.
    /// </summary>
    private void ShowHints(bool failed, Action whenEnd)
    {
        this.StartCoroutine(this.ShowHintsWithWait(failed, whenEnd));
    }
}
