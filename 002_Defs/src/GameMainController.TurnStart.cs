/*
 * Runs the battle's turn-start sequence and each side's skill phase as a chain of callbacks.
 * Queued first-attack units, then queued Hades first attacks, each act one at a time before
 * StartTurn checks for game end, refreshes field items, plays cut-ins and skip boosts, and sets
 * startTurnAction bits as each callback finishes. DoStartTurn and DoStartTurnAfterDelay start unit
 * turns, revive units, show tutorials and the notorious message, then branch into auto skills or
 * the enemy necromancer check. The skill phases go from awakening transformation to awakening
 * skills, normal skills, move and attack, and most steps hand over the next one by assigning
 * UnitWaitPlayAction instead of calling it directly. Shared fields such as the attack stacks,
 * nRev, deadunits, rebornUnits, bitSemapho, transUidList and the gameMainModel flags carry state
 * between these steps.
 */
using Firebase;
using Firebase.Messaging;
using SmoothMoves;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Diagnostics;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Ext;

public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{
    /// <summary>
    /// Handles one unit of firstAttackUnits per pass: after its attack, dead units are removed,
    /// UnitSkillUseWaitAction runs, and DoFirstAttack is scheduled again. When the stack is empty,
    /// the skill damage counter module runs and the chain moves on to the Hades first attacks.
    /// </summary>
    void DoFirstAttack()
    {
        if(firstAttackUnits.Count == 0)
        {
            GameMainModule module = GetModule(typeof(GameMainSkillDmgCounter));
            module.DoAction(delegate
            {
                // firstAttacking is set to true in every attack callback and is cleared only here,
                // once the stack has been drained.
                gameMainModel.firstAttacking = false;
                UnitWaitPlayAction = this.DoHadesFirstAttack;
            });
        }
        else
        {
            UnitController unit = firstAttackUnits.Pop();
            unit.PlayFirstAttack(delegate
            {
                gameMainModel.firstAttacking = true;
                RemoveDeadUnits();
                UnitSkillUseWaitAction(delegate
                {
                    UnitWaitPlayAction = DoFirstAttack;
                });
            });
        }
    }
    /// <summary>
    /// ハデス先行攻撃の準備
    /// </summary>
    /// <param name="doing">準備＆実行か</param>
    void SetupHadesFirstAttack(bool doing)
    {
        // Ability buffs are applied before the scan so the enemy units are in their current buffed
        // state when their Hades data is read.
        SetAbilityBuff();
        List<UnitController> enemyUnits = unitRoot.GetEnemyUnits(false, false);
        // A null enemy list is treated as empty, so the loop is skipped and only the optional
        // DoHadesFirstAttack call below remains.
        int nCntEUnit = (enemyUnits != null) ? enemyUnits.Count : 0;
        for (int i = 0; i < nCntEUnit; i++)
        {
            if (enemyUnits[i].Dead == false
                && enemyUnits[i].Grave == false
                && UnityUtility.isHades(enemyUnits[i].Model.NecroType)
                )
            {
                // Only large units add entries to hadesFirstAttackUnits. A small Hades unit adds
                // nothing, but the count check below still runs for it.
                if (UnityUtility.isLarge(enemyUnits[i].Size))
                {
                    ((LargeUnitController)enemyUnits[i]).GetOneTimeHadesData(hadesFirstAttackUnits);
                }
                if (hadesFirstAttackUnits.Count > 0)
                {
                    //現状はハデスは1体しかいないので１体ループしたら抜ける(2体以上はスプライト的に一度に大量に召喚できない)
                    break;
                }
            }
        }

        if (doing)
        {
            //準備をスキップしただけの場合は何もしない
            DoHadesFirstAttack();
        }
    }
    /// <summary>
    /// ハデス先行攻撃実行
    /// </summary>
    void DoHadesFirstAttack()
    {
        // Pops one queued Hades attack per pass and reschedules itself through UnitWaitPlayAction.
        // When the queue is empty, it clears IsHadesFirstAttacking, runs the damage counter module
        // and only then calls StartTurn.
        if (hadesFirstAttackUnits.Count == 0)
        {
            GamePlayManager.Instance.IsHadesFirstAttacking = false;

            GameMainModule module = GetModule(typeof(GameMainSkillDmgCounter));
            module.DoAction(delegate
            {
                StartTurn();
            });
        }
        else
        {
            HadesSkillQueueData hadesSkillQueueData = hadesFirstAttackUnits.Pop();
            UnitController unit = hadesSkillQueueData.unit;

            float playTime = 0f;
            // The message and the 0.8 s lead-in are only for the first entry of a run. For
            // example, with three queued entries the playTime values are 0.8, 0 and 0, because the
            // flag stays true until the queue is empty.
            if (false == GamePlayManager.Instance.IsHadesFirstAttacking)
            {
                unit.ShowMsg(StringUtility.HADES_FIRST_ATTACK_MESSAGE, UnitController.SHOW_MSG_TYPE.HadesFirstAttack, 0f);
                playTime = 0.8f;
                GamePlayManager.Instance.IsHadesFirstAttacking = true;
            }
            // This continuation is shared by both branches, so an entry with a null unit still
            // removes dead units and schedules the next pass, and the queue keeps draining.
            Action waitFirstAttackAction = delegate {
                RemoveDeadUnits();
                UnitSkillUseWaitAction(delegate
                {
                    UnitWaitPlayAction = DoHadesFirstAttack;
                });
            };
            if (unit != null)
            {
                unit.PlayHadesFirstAttack(waitFirstAttackAction, hadesSkillQueueData, playTime);
            }
            else
            {
                waitFirstAttackAction();
            }
        }
    }

    // ターン開始.
    void StartTurn()
    {
        // The body is wrapped in a delegate but is invoked right away at the end of the method, so
        // StartTurn runs synchronously up to its first callback.
        Action action = delegate {
            Chk();

            isDoubleTap = false;

            // On a game end, the end action is scheduled and the method returns before
            // startTurnAction is reset, so none of the turn-start bits are set for this turn.
            GameMainModel.GameEndType checkEnd = IsGameEnd(false);
            if (checkEnd != GameMainModel.GameEndType.Normal)
            {
                UnitWaitPlayAction = GetGameEndAction(checkEnd);
                return;
            }
            // This resets every bit to StartTurn alone. The cut-in callback later ORs in TurnAnim,
            // the buff callback ORs in TurnBuff, and a player out of turns gets TurnFailed.
            startTurnAction = StartTurnAction.StartTurn;

            gameMainModel.fieldObjDoubleStompStack.Clear();


            //スキップなら当然いつものターン開始処理
            if (IsSkipTurn)
            {
                // A skipped turn sets both completion bits at once and returns, so item refill,
                // cut-ins, boosts, leader skills and turn buffs are all bypassed.
                startTurnAction |= StartTurnAction.TurnAnim;
                startTurnAction |= StartTurnAction.TurnBuff;
                return;
            }

            
            //毎ターン生成時の、銅剣/銅盾の処理
            AwakenItemGenerate.SetAwakenFieldItemForTurnStart(fieldRoot, unitRoot, (int)CurrentTurn, false);
            AwakenItemGenerate.ShowAwakenFieldItems();

            // 最初の自ターンならアイテムの補充.
            if ((!IsResume && IsAreaStartTurn) || UnityUtility.isPlayer(CurrentTurn))
            {
                fieldRoot.SetFieldItem();
                fieldRoot.ShowFieldItem();
                if (!GamePlayManager.IsGVM && !GamePlayManager.IsBattle)
                {
                    GimmickCtl.UpdateStartTurn();
                }
            }
            HideSkillRange();
            // shakeAction is the common continuation after whichever cut-in (or none) is chosen
            // below. It always goes through CO_AwakenSkipBoost first.
            Action shakeAction = delegate ()
            {
                StartCoroutine(CO_AwakenSkipBoost(delegate () {

                    if (UnityUtility.isPlayer(CurrentTurn))
                    {
                        // ターンをカウント.
                        GamePlayManager.Instance.AddTurnCount();
                    }

                    if (!IsFirstTurn && UnityUtility.isPlayer(CurrentTurn))
                    {
                        // On a later player turn outside area start and battle, a remaining turn
                        // count below 1 schedules TurnFailed and returns. The leader skill,
                        // weakness lottery, MP action and turn cut-in are then skipped, so
                        // TurnAnim and TurnBuff are not set on this path.
                        if ((!IsAreaStartTurn && !IsBattle) && (GamePlayManager.Instance.ZanTurn < 1))
                        {
                            UnitWaitPlayAction = delegate
                            {
                                startTurnAction |= StartTurnAction.TurnFailed;
                            };

                            return;
                        }

                        // 自分のリーダースキル効果.
                        LeaderSkill.PlayerTurn();
                    }

                    // The enemy leader skill applies only in battle mode and not on the enemy's
                    // first turn.
                    if (!IsEnemyFirstTurn && UnityUtility.isEnemy(CurrentTurn) && IsBattle )
                    {
                        // 相手のリーダースキル効果.
                        LeaderSkill.EnemyTurn();
                    }

                    AwakenWeakPoint.StartTurnWeaknessLottery(unitRoot, CurrentTurn);

                    // act is reached through the callback given to MpStartPlayerTurnAction and
                    // then DropItemCheck. Its buff pass is what sets the TurnBuff bit.
                    Action act = delegate ()
                    {
                        DoTurnBuff(CurrentTurn, delegate ()
                        {
                            startTurnAction |= StartTurnAction.TurnBuff;
                        });
                    };

                    GamePlayManager.Instance.MpStartPlayerTurnAction(
                        unitRoot
                        , mpBattlerRoot
                        , CurrentTurn
                        , IsSkipTurn
                        , IsAreaStartTurn
                        , delegate () { DropItemCheck(act); }
                    );

                    // ShowTurnCutIn is called as soon as MpStartPlayerTurnAction returns, without
                    // waiting for its callback. TurnAnim and TurnBuff are therefore set by two
                    // separate callbacks.
                    ShowTurnCutIn();
                }));
            };


            //カットイン表示
            if (IsAreaStartTurn)
            {
                // Checks run in priority order: on area start the Assault side picks the assault
                // cut-in, otherwise a player turn skip comes before an enemy turn skip. With none
                // of these, shakeAction runs without a cut-in.
                switch (GamePlayManager.Instance.Assault)
                {
                    case GameUtility.UnitStand.Player:
                        cutIn.Show(GameCutInController.Type.PlayerAssault, shakeAction, null);
                        break;
                    case GameUtility.UnitStand.Enemy:
                        cutIn.Show(GameCutInController.Type.EnemyAssault, shakeAction, null);
                        break;
                    default:
                        shakeAction.Invoke();
                        break;
                }
            }
            else if(AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Player) )
            {
                cutIn.Show(GameCutInController.Type.PlayerTurnSkip, shakeAction, null);
            }
            else if (AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Enemy))
            {

                cutIn.Show(GameCutInController.Type.EnemyTurnSkip, shakeAction, null);
            }
            else
            {
                shakeAction.Invoke();
            }
        };

        action();
    }

    //覚醒ブースト
    IEnumerator CO_AwakenSkipBoost(Action whenEnd)
    {
        // Only the first matching condition is tried, in this order: player assault, enemy
        // assault, player turn skip, enemy turn skip. Unlike the cut-in choice in StartTurn,
        // Assault is checked here whether or not the area is starting.
        bool hasBoost = false;

        if (GamePlayManager.Instance.Assault == GameUtility.UnitStand.Player)
        {
            hasBoost = AwakenSkipBoost.SkipBoost(AwakenSkipBoost.SkipType.PlayerAssault, unitRoot);
        }
        else if (GamePlayManager.Instance.Assault == GameUtility.UnitStand.Enemy)
        {
            hasBoost = AwakenSkipBoost.SkipBoost(AwakenSkipBoost.SkipType.EnemyAssault, unitRoot);
        }
        else if (AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Player))
        {
            hasBoost = AwakenSkipBoost.SkipBoost(AwakenSkipBoost.SkipType.PlayerTurnSkip, unitRoot);
        }
        else if (AwakenWeakPoint.IsTurnSkip(GameUtility.UnitStand.Enemy))
        {
            hasBoost = AwakenSkipBoost.SkipBoost(AwakenSkipBoost.SkipType.EnemyTurnSkip, unitRoot);
        }

        //アニメーション待ち.
        if(hasBoost)
        {
            // The coroutine waits 1.2 s only when SkipBoost reported a boost; otherwise whenEnd
            // runs in the same frame the coroutine starts.
            yield return new WaitForSeconds(1.2f);
        }

        if(whenEnd != null)
        {
            whenEnd();
        }
    }

    /// <summary>
    /// Both branches set the same TurnAnim bit once the cut-in finishes; the side only chooses
    /// which cut-in type is shown.
    /// </summary>
    void ShowTurnCutIn()
    {
        if (UnityUtility.isPlayer(CurrentTurn))
        {
            cutIn.Show(GameCutInController.Type.PlayerTurn, delegate
            {
                startTurnAction |= StartTurnAction.TurnAnim;
            });
        }
        else
        {
            cutIn.Show(GameCutInController.Type.EnemyTurn, delegate
            {
                startTurnAction |= StartTurnAction.TurnAnim;
            });
        }
    }

    /// <summary>
    /// Every unit's ability buff on both sides is removed before SetAbilityBuff reapplies them. The
    /// reapplied set therefore starts from units with the previous ability buffs removed, and only
    /// then do the turn buffs for the given stand start.
    /// </summary>
    void DoTurnBuff(GameUtility.UnitStand _stand, Action action)
    {
        RemoveAllUnitsZocBuff();
        SetAbilityBuff();
        unitRoot.StartTurnBuffAction(_stand, action);
    }
    void RemoveAllUnitsZocBuff()
    {
        for (int i = 0; i < 2; i++)
        {
            // Pass 0 covers the player units and pass 1 covers the enemy units.
            List<UnitController> units = (i == 0) ? unitRoot.GetPlayerUnits(false, false) : unitRoot.GetEnemyUnits(false, false);
            for (int j = 0; j < units.Count; j++)
            {
                UnitController unitCtrl = units[j];
                unitCtrl.RemoveAbilityBuff();
            }
        }
    }

    // ターン開始.
    void DoStartTurn()
    {
        // On a skipped turn, unitRoot.StartTurn is not called and delayTime stays 0. Otherwise its
        // returned delay is later used as the Invoke delay for DoStartTurnAfterDelay, after
        // revival and the reserved yell step have run.
        Action turnBuffAction = delegate {
            // 全ユニットのターンを開始.
            float delayTime = 0f;

            // スキップではないなら
            if (!IsSkipTurn)
            {
                // isAssault is true only when the assaulting side is the side whose turn is
                // starting.
                bool isAssault = (GamePlayManager.Instance.Assault == CurrentTurn);
                delayTime = unitRoot.StartTurn(CurrentTurn, IsAreaStartTurn, isAssault);
            }

            // For example, a resumed game on a skipped turn gives false, while a fresh game on its
            // first turn gives true.
            canShowNotoriousMessage = (!IsResume && IsFirstTurn) || (IsResume && !IsSkipTurn);

            fieldRoot.StartTurn(CurrentTurn);

            GamePlayManager.Instance.CompliteResume();

            DoRevive(delegate () {

                ReservedYellGoAction(delegate () {

                    Invoke("DoStartTurnAfterDelay", delayTime);

                }, false);
            
            }, false);
        };


        // On enemy turns, the multi-HP reset coroutine runs first and receives both turnBuffAction
        // and a second callback that schedules StartDeadToChangeUnit. Player turns go straight to
        // turnBuffAction.
        if (UnityUtility.isEnemy(CurrentTurn))
        {
            StartCoroutine(unitRoot.MultiHpReset(turnBuffAction, delegate ()
            {
                UnitWaitPlayAction = StartDeadToChangeUnit;
            }));
        }
        else
        {
            turnBuffAction();
        }
    }
    /// <summary>
    /// Locks input, reapplies ability buffs, and then starts the player's auto chain at the
    /// awakening transformation step.
    /// </summary>
    public void OnAutoPlay()
    {
        input.OnLock();
        SetAbilityBuff();
        JudgePlayerAwakenTrans();
    }
    public static bool IsNecromancer(GameUnitModel unitmodel)
    {
        return UnityUtility.isNecromancer(unitmodel.NecroType);
    }
    public static int GetAreaReviveNum()
    {
        return GamePlayManager.Instance.Area.reviveCnt;
    }
    /// <summary>
    /// nRev is reset on every call. For each enemy that can act as a necromancer, the enemy dead
    /// list is rebuilt and filtered. If bodies remain, nRev takes the area's revive count, which
    /// decides whether revival starts. When no necromancer starts a revival, nextAction runs.
    /// </summary>
    void NecromancerActionCheck(Action nextAction)//生き返しフラグがたっている 死んでいる死体があるかないかを確かめる
    {
        List<UnitController> eunits = unitRoot.GetEnemyUnits(false, false);

        nRev = 0;
        for (int i = 0; i < eunits.Count; i++)
        {
            UnitController eUnit = eunits[i];
            if (IsNecromancerCanAction(eUnit))
            {
                deadunits.Clear();
                unitRoot.GetEnemyDeadUnits(deadunits);
                if (deadunits != null)
                {
                    CleanupDeadUnitsForEventRevive(deadunits);
                    if (deadunits.Count > 0)
                    {
                        nRev = GetAreaReviveNum();
                        //死体の数が0でない生き返し回数がエリアの生き返し回数制限より少ないかつ、生き返し回数が0以外
                        //死体の数が0でない生き返し回数がエリアの生き返し回数制限と同じ場合生き返り回数指定があったら生き返る。
                        //エリアの生き返し回数制限が0であれば1からの生き返し回数指定があったら。
                        rebornUnits.Clear();
                        // With an area limit of 0, a body qualifies only if its NecroRebornTimes
                        // is non-zero and its DeadTurn has reached its NecroTurn. For example,
                        // NecroRebornTimes -1, DeadTurn 3 and NecroTurn 2 adds the body.
                        if (nRev == 0)//エリアの生き返し回数制限が0であれば
                        {
                            for (int j = 0; j < deadunits.Count; j++)
                            {
                                if (deadunits[j].NecroRebornTimes > 0 || deadunits[j].NecroRebornTimes < 0)//生き返し回数が1からの設定
                                {
                                    if (deadunits[j].DeadTurn >= deadunits[j].NecroTurn)//指定ターン経過していたら
                                    {
                                        rebornUnits.Add(deadunits[j]);
                                    }
                                }
                            }
                        }


                        // Revival starts when the area limit is negative, when ReviveCount is
                        // still below a positive limit, or when the limit is 0 and some body
                        // qualified above. For example, a limit of 2 with ReviveCount 2 does not
                        // start a revival from here.
                        if (nRev < 0 || GamePlayManager.Instance.ReviveCount < nRev || (nRev == 0 && rebornUnits.Count > 0))
                        {
                            UnitWaitPlayAction = delegate
                            {
                                //生き返るタイミングで待ち時間を設けないと生き返るより。最上部に行くアクションが繰り上がってしまう
                                StartCoroutine(CO_WaitingStartReviveUnits(eunits));
                            };
                            NecromancersPlaySkillAnimation(eunits);
                            // Returning here skips nextAction. On this path the chain continues
                            // through the revive wait and SetReEnterNextAction into
                            // CommonStompCheck with StartAutoSkillModules.
                            return;
                        }
                    }
                }
            }
        }
        if (nextAction != null)
        {
            nextAction();
        }
    }
    void CleanupDeadUnitsForEventRevive(List<GameUnitModel> deadunits)
    {
        if (deadunits != null)
        {
            // The list is walked backwards so that RemoveAt does not shift unvisited elements.
            // Non-enemy models, large models and models whose NecroType passes isNotZombie are
            // dropped.
            for (int i = deadunits.Count - 1; i >= 0; i--)
            {
                if (!UnityUtility.isEnemy(deadunits[i].Stand) ||
                    UnityUtility.isLarge(deadunits[i].Size) ||
                    UnityUtility.isNotZombie(deadunits[i].NecroType)
                )
                {
                    deadunits.RemoveAt(i);
                }
            }
        }
    }
    bool IsNecromancerCanAction(UnitController eunit)
    {
        return eunit != null
            && IsNecromancer(eunit.Model)
            && eunit.Dead == false
            && eunit.Grave == false
            && !eunit.IsStun
            && !eunit.IsSleep
            ;
    }
    /// <summary>
    /// Every necromancer that can act plays its animation, not only the one whose check triggered
    /// the revival, and large units use the large animation.
    /// </summary>
    void NecromancersPlaySkillAnimation(List<UnitController> eunits)
    {
        for (int i = 0; i < eunits.Count; i++)
        {
            UnitController eunit = eunits[i];
            if (IsNecromancerCanAction(eunit))
            {
                if (UnityUtility.isLarge(eunit.Size))
                {
                    eunit.PlayLargeSkillAnimation(false);
                }
                else
                {
                    eunit.PlaySkillAnimation(false);
                }
            }
        }
    }
    IEnumerator CO_WaitingStartReviveUnits(List<UnitController> necroUnits)
    {
        yield return new WaitForSeconds(1.0f);
        SetWaitingReenterAction(necroUnits);
    }
    /// <summary>
    /// UnitWaitPlayAction is set to WaitingReenterUnits before ReviveEnemyTurnStart is called with
    /// the nRev value computed by NecromancerActionCheck.
    /// </summary>
    void SetWaitingReenterAction(List<UnitController> necroUnits)
    {
        UnitWaitPlayAction = WaitingReenterUnits;
        unitRoot.ReviveEnemyTurnStart(nRev, necroUnits);
    }
    /// <summary>
    /// The next step is invoked only when IsEnterAnimation is 0. Otherwise this call does nothing
    /// and schedules nothing itself.
    /// </summary>
    void WaitingReenterUnits()
    {
        //蘇生解除待ちへ
        if (this.IsEnterAnimation == 0)
        {
            Invoke("SetReEnterNextAction", 0.8f);//「0.8秒時間待ち出さないと生き返ったユニットのアニメーション途中で最上部動いてしまう」
        }
    }
    /// <summary>
    /// Schedules the stomp check, which then leads into StartAutoSkillModules to resume the enemy
    /// turn after revival.
    /// </summary>
    void SetReEnterNextAction()
    {
        UnitWaitPlayAction = delegate {
            CommonStompCheck(StartAutoSkillModules, true);
        };
    }

    void DoStartTurnAfterDelay()
    {
        // IsAreaStartTurn is cleared before ResumeSave(true), so the saved state no longer marks
        // the turn as an area start.
        IsAreaStartTurn = false;

        ResumeSave(true);

        Action action = delegate ()
        {
            // オート時用の選択位置リセット.
            gameMainModel.lastSelectedIndex = GameUtility.Number2.zero;

            // A player unit counts as able to act when it is not dead, not in grave, not stunned
            // and not asleep. With no such unit, the selection is set to (-1, -1) and auto skills
            // are skipped in favour of StartAttackAction.
            if (UnityUtility.isPlayer(CurrentTurn))
            {
                //ターン開始時点でアクションできる味方ユニット：命令だけとはね回っているユニットバレンタイン、デッドマンズペイン攻撃可能とか
                bool isActionableAllyExists = false;
                List<UnitController> units = unitRoot.GetPlayerUnits(false, false);
                for (int i = 0; i < units.Count; i++)
                {
                    UnitController unit = units[i];
                    if (!unit.Dead && !unit.Grave && !unit.IsStun && !unit.IsSleep)
                    {
                        isActionableAllyExists = true;
                    }
                }
                if (isActionableAllyExists)
                {
                    StartAutoSkillModules();
                }
                else
                {
                    gameMainModel.lastSelectedIndex = new GameUtility.Number2(-1, -1);
                    StartAttackAction();
                }
            }
            else
            {
                SetAbilityBuff();
                NecromancerActionCheck(delegate ()
                {
                    StartAutoSkillModules();
                });
            }
            // ClearTurnSkip runs as soon as the branch above returns, not after the chain it
            // starts has finished.
            AwakenWeakPoint.ClearTurnSkip();
        };

        // The delegate below reads this variable when it runs, so setting it to 0 before a
        // tutorial makes the notorious message show without the extra 0.5 s once the tutorial
        // closes.
        float showNotoriousMsgDelayTime = 0.5f;
        Action showNotoriousMsgAction = delegate () {
            if (canShowNotoriousMessage && GamePlayManager.Instance.FloorModel != null)
            {
                StartCoroutine(fieldRoot.ShowNotoriousMessage(
                    GamePlayManager.Instance.FloorModel.notoriousMessage, 
                    StaticSE.FieldMessage, 
                    action,
                    showNotoriousMsgDelayTime,
                    offlineRemoveBattlersTime));
            }
            else
            {
                action();
            }
        };

        // Only while an extended tutorial is playing outside the main tutorial, tutorial 1120 or
        // 1130 may show first, then 1390. The notorious message follows, and action runs last.
        if (!GameManager.Instance.IsPlayTutorial && GameManager.Instance.PlayExtTutorial)
        {
            Action showLargeTutorialAction = delegate () {
                if (!TutorialManager.Instance.IsExtTutorialClear(1390) && GamePlayManager.Instance.IsMpMode && IsFirstTurn
                    && !IsChallenge && !IsPromoDungeon)
                {
                    showNotoriousMsgDelayTime = 0;
                    ShowGameTutorial(1390, showNotoriousMsgAction);
                }
                else {
                    showNotoriousMsgAction();
                }
            };
            if (!TutorialManager.Instance.IsExtTutorialClear(1120) && IsDungeon && IsFirstTurn
                    && !IsLargeUnitArea && !IsChallenge && !IsPromoDungeon) // 大型降臨の後には出さない
            {
                showNotoriousMsgDelayTime = 0;
                ShowGameTutorial(1120, showLargeTutorialAction);
            }
            else if (!TutorialManager.Instance.IsExtTutorialClear(1130) && IsDungeon && IsPlayerFirstTurn
                && !IsTech && IsLargeUnitArea && !IsChallenge && !IsPromoDungeon) // エリア開始時の1ターン目のプレイヤーターンかつ大型降臨の後
            {
                showNotoriousMsgDelayTime = 0;
                ShowGameTutorial(1130, showLargeTutorialAction);
            }
            else
            {
                showLargeTutorialAction();
            }
        }
        else
        {
            showNotoriousMsgAction();
        }
    }

    void ShowGameTutorial(int tutorialId, Action whenEnd)
    {
        StartCoroutine(ShowGameTutorialWithWait(tutorialId, whenEnd));
    }

    /// <summary>
    /// Stamp and yell buttons are locked for the whole wait. The loop checks once per frame until
    /// no dialog is shown, and the buttons are unlocked right before whenEnd runs once the tutorial
    /// ends.
    /// </summary>
    IEnumerator ShowGameTutorialWithWait(int tutorialId, Action whenEnd)
    {
        LockStampAndYellButton(true);

        while (DialogManager.Instance.IsShowDialog)
        {
            yield return null;
        }

        TutorialManager.Instance.ShowTutorial(tutorialId,
            delegate ()
            {
                LockStampAndYellButton(false);
                whenEnd.SafeInvoke();
            });
    }
    /// <summary>
    /// Uses the same acting rule as the necromancer check, applied to the bit-operator type.
    /// </summary>
    bool IsBitOperatorCanAction(UnitController eunit)
    {
        return eunit != null
            && IsBitOperator(eunit.Model)
            && eunit.Dead == false
            && eunit.Grave == false
            && !eunit.IsStun
            && !eunit.IsSleep
            ;
    }
    public static bool IsBitOperator(GameUnitModel unitmodel)
    {
        return UnityUtility.isBitOperator(unitmodel.NecroType);
    }
    /// <summary>
    /// Only the first bit operator that can act decides the outcome. If movable bit units exist,
    /// the animations start and the method returns. If the filtered list is empty, the loop stops
    /// and nextAction gets a 0 delay. A null list lets the scan continue.
    /// </summary>
    void BitOperatorActionCheck(Action<float> nextAction)
    {
        List<UnitController> eunits = unitRoot.GetEnemyUnits(false, false);
        for (int i = 0; i < eunits.Count; i++)
        {
            UnitController eUnit = eunits[i];
            if (IsBitOperatorCanAction(eUnit))
            {
                List<UnitController> bitUnits = unitRoot.GetEnemyUnits(false, true);
                if (bitUnits != null)
                {
                    CleanupBitUnitsForEventOperation(bitUnits);
                    if (bitUnits.Count > 0)
                    {
                        BitOperatorsPlayAnimation(eunits, nextAction);
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        if (nextAction != null)
        {
            nextAction(0f);
        }
    }
    void CleanupBitUnitsForEventOperation(List<UnitController> bitUnits)
    {
        if (bitUnits != null)
        {
            for (int i = bitUnits.Count - 1; i >= 0; i--)
            {
                // Units are dropped if they are not enemies, are large, are bit operators
                // themselves, or are stunned or asleep. The list is walked backwards so removals
                // are safe for the indices not yet visited.
                if (!UnityUtility.isEnemy(bitUnits[i].Stand) ||
                    UnityUtility.isLarge(bitUnits[i].Size) ||
                    IsBitOperator(bitUnits[i].Model) ||
                    bitUnits[i].IsStun ||
                    bitUnits[i].IsSleep
                    )
                {
                    bitUnits.RemoveAt(i);
                }
            }
        }
    }
    void BitOperatorsPlayAnimation(List<UnitController> eunits, Action<float> nextAction)
    {
        // Every bit operator that can act plays its animation, but only the first one is tracked
        // to time the move start.
        UnitController firstAnimUnit = null;
        foreach (UnitController eunit in eunits)
        {
            if (IsBitOperatorCanAction(eunit))
            {
                if (UnityUtility.isLarge(eunit.Size))
                {
                    eunit.PlayLargeSkillAnimation(false);
                }
                else
                {
                    eunit.PlaySkillAnimation(false);
                }

                if (firstAnimUnit == null)
                {
                    firstAnimUnit = eunit;
                }
            }
        }
        if (firstAnimUnit != null)
        {
            StartCoroutine(CO_WaitingBitMoveStartTiming(firstAnimUnit, nextAction));
        }
        else
        {
            nextAction(0f);
        }
    }
    IEnumerator CO_WaitingBitMoveStartTiming(UnitController firstAnimUnit, Action<float> nextAction)
    {
        // The loop waits one m_waitEndFrame per pass until the unit raises IsBitMoveStartTiming.
        // The cap is targetFrameRate * 2 passes; for example, at 30 fps it breaks on the 61st
        // wait, and a non-positive targetFrameRate ends it after the first wait.
        for (int limitter = 0; firstAnimUnit != null && !firstAnimUnit.IsBitMoveStartTiming;)
        {
            yield return m_waitEndFrame;
            if (limitter++ >= Application.targetFrameRate * 2.0f)
            {
                break;
            }
        }
        // The flag is cleared so that a later wait starts from false.
        firstAnimUnit.IsBitMoveStartTiming = false;
        UnitWaitPlayAction = delegate
        {
            SetWaitingBitMoveAction(nextAction);
        };
    }
    void SetWaitingBitMoveAction(Action<float> nextAction)
    {
        bool noBitMove = true;
        bitUnits.Clear();
        // The bitUnits field is replaced with a fresh enemy list fetched with (false, false),
        // which differs from the (false, true) list used in BitOperatorActionCheck, and is then
        // filtered again.
        bitUnits = unitRoot.GetEnemyUnits(false, false);
        if (bitUnits != null)
        {
            CleanupBitUnitsForEventOperation(bitUnits);
            if (bitUnits.Count > 0)
            {
                // bitSemapho counts outstanding repositions. For example, with 3 units it goes 3,
                // 2, 1, 0, and nextAction fires once, after the third callback.
                this.bitSemapho = bitUnits.Count;
                for (int i = 0; i < bitUnits.Count; i++)
                {
                    CallBitMoveAction(bitUnits[i].Uid, nextAction);
                }
                noBitMove = false;
            }
        }
        if (noBitMove)
        {
            this.bitSemapho = 0;
            // With no unit to move, the counter is zeroed and nextAction gets a 0 delay instead of
            // singleTapTime.
            nextAction(0f);
        }
    }
    void CallBitMoveAction(int uid, Action<float> nextAction)
    {
        unitRoot.RepositionAction(uid, delegate
        {
            // The counter is decremented before the test, so only the callback that brings it
            // below 1 passes singleTapTime to nextAction.
            if (--this.bitSemapho < 1)
            {
                nextAction(singleTapTime);
            }
        }, true);
    }
    void PlayLargeTransform()
    {
        // Only the first queued uid is used, and the whole list is cleared. If that unit is gone,
        // dead or in grave, the method reschedules itself, and with the list now empty it takes
        // the other branch on the next pass.
        if (transUidList != null && transUidList.Count > 0)
        {
            int trans_uid = transUidList[0];
            transUidList.Clear();
            UnitController unit = unitRoot.GetUnitController(trans_uid);
            if(unit == null || unit.Dead || unit.Grave)
            {
                UnitWaitPlayAction = PlayLargeTransform;
            }
            else
            {
                gameMainModel.isAttacking = false;
                unit.StartLivingTransformAction();
                UnitWaitPlayAction = StartLivingToChangeUnit;
            }
        }
        else
        {
            gameMainModel.isAttacking = false;

            // In the PlayEnemy debug mode with any enemy able to act, input is unlocked and the
            // method returns with EnemyPlaying set, so the automatic enemy skill chain does not
            // start.
            if (DebugManager.Instance.IsActive(DebugManager.GameMode.PlayEnemy))
            {
                bool isActionableAllyExists = false;
                List<UnitController> units = unitRoot.GetEnemyUnits(false, false);
                for (int i = 0; i < units.Count; i++)
                {
                    UnitController unit = units[i];
                    if (!unit.Dead && !unit.Grave && !unit.IsStun && !unit.IsSleep)
                    {
                        isActionableAllyExists = true;
                    }
                }
                if (isActionableAllyExists)
                {
                    EnemyPlaying = true;
                    input.OffLock();
                    //とりあえず何もしない.
                    return;
                }
            }
            EnemyPlaying = false;

            // エネミーアクション開始.
            JudgeEnemyAwakenTrans();
        }
    }

    /// <summary>
    /// Duplicate uids are ignored, although PlayLargeTransform only ever uses the first entry.
    /// </summary>
    public void AddTransformUnit(int trans_uid)
    {
        if (!transUidList.Contains(trans_uid))
        {
            transUidList.Add(trans_uid);
        }
    }

    /// <summary>
    /// Clears pending transformations and sets up the large-unit AI before any large skill plays.
    /// </summary>
    public void PlayLargeEnemySkill()
    {
        transUidList.Clear();
        enemyAI.SetupLargeUnitAI();
        gameMainModel.isAttacking = true;
        // checkAction runs drop items, then the stomp and revive wait, then dead-unit removal,
        // another revive pass and the damage counter, before handing over to the given
        // continuation.
        Action<Action> checkAction = delegate (Action nextAction)
        {
            DropItemCheck(delegate ()
            {
                UnitSkillUseWaitAction(delegate ()
                {
                    RemoveDeadUnits();
                    DoRevive(delegate () {
                        GameMainModule module = GetModule(typeof(GameMainSkillDmgCounter));
                        module.DoAction(nextAction);
                    });
                });
            });
        };
        // The first callback lets the AI pass its own continuation through checkAction. The second
        // runs the same checks and then continues into PlayLargeTransform.
        enemyAI.PlayLargeSkill(delegate (Action next)
        {
            checkAction(next);
        },
        delegate ()
        {
            checkAction(PlayLargeTransform);
        });
    }

    void JudgePlayerAwakenTrans()
    {
        System.Action callback =  delegate ()
        {
            UnitWaitPlayAction = JudgePlayerUseAwakenSkill;
        };
        // When the transformation step reports back, the awakening-skill pass is scheduled.
        PlayerAI.PlayAwakenTrans(callback);
    }
    void JudgePlayerUseAwakenSkill()
    {
        JudgePlayerAISkill(true);
    }
    void JudgePlayerUseNormalSkill()
    {
        JudgePlayerAISkill(false);
    }
    /// <summary>
    /// Runs one skill pass for the player. The awakening pass hands over to the normal pass, and
    /// the normal pass hands over to StartMove. Each finished skill goes through the stomp wait,
    /// the damage counter and the skill-pillar loop before the AI's next queued skill is judged.
    /// </summary>
    void JudgePlayerAISkill(bool isAwakenSkill)
    {
        Action judgeTransOrSkillAction = delegate ()
        {
            RemoveDeadUnits();

            DoRevive(delegate () {

                UnitWaitPlayAction = delegate
                {
                    if (isAwakenSkill)
                    {
                        UnitSkillUseWaitAction(JudgePlayerUseNormalSkill);
                    }
                    else
                    {
                        //使えるスキルが無くなったので、移動へ
                        UnitSkillUseWaitAction(StartMove);
                    }
                };

            }, false);
        };

        //攻撃が行われたらトラップ線一掃のための要素
        gameMainModel.isAttacking = true;

        Action judgeNextSkill = delegate ()
        {
            // Scheduling is done in two steps: the outer delegate runs first and only then
            // schedules the AI's queue-judging method. This adds one hand-off before the next
            // skill is judged.
            UnitWaitPlayAction = delegate
            {
                if (isAwakenSkill)
                {
                    UnitWaitPlayAction = playerAI.DoJudgeQueuedAwakenSkillAndUse;
                }
                else
                {
                    //１体行動が終わって次の処理待ち.
                    UnitWaitPlayAction = playerAI.DoJudgeQueuedSkillAndUse;
                }
            };
        };

        // The variable is declared as null first so that the delegate can refer to itself and
        // repeat the pillar check after each revive.
        Action skillPillarAction = null;
        skillPillarAction = delegate ()
        {
            UnitWaitPlayAction = delegate
            {
                // The pillar action repeats, with dead-unit removal and a revive in between, for
                // as long as HasHitSkillPillar reports a hit. Only then is the next skill judged.
                if (AwakenSkillPillar.HasHitSkillPillar())
                {
                    AwakenSkillPillar.SkillPillarAction(delegate
                    {
                        RemoveDeadUnits();
                        DoRevive(skillPillarAction, false);
                    });
                }
                else
                {
                    judgeNextSkill();
                }
            };
        };


        Action reflectAction = delegate ()
        {
            UnitWaitPlayAction = delegate ()
            {
                GameMainModule module = GetModule(typeof(GameMainSkillDmgCounter));
                module.DoAction(skillPillarAction);
            };
        };

        //１体分のスキル発動終了待ち.
        playerAI.MakeQueueAndJudgeOfSkillUsableUnits(delegate ()
        {
            UnitSkillUseWaitAction(reflectAction);
        }, judgeTransOrSkillAction, isAwakenSkill);
    }

    void JudgeEnemyAwakenTrans()
    {
        System.Action callback =  delegate ()
        {
            UnitWaitPlayAction = JudgeEnemyUseAwakenSkill;
        };
        // When enemy awakening skills are disabled, the transformation is skipped and the
        // awakening pass is scheduled straight away.
        if (GamePlayManager.Instance.IsEnemyUseAwakenSkill)
        {
            enemyAI.PlayAwakenTrans(callback);
        }
        else
        {
            callback();
        }
    }
    void JudgeEnemyUseNormalSkill()
    {
        JudgeEnemyAISkill(false);
    }
    void JudgeEnemyUseAwakenSkill()
    {
        JudgeEnemyAISkill(true);
    }
    /// <summary>
    /// Same chain as the player pass, driven by enemyAI, except that the awakening or normal pass
    /// runs only when the matching enemy-skill flag allows it.
    /// </summary>
    void JudgeEnemyAISkill(bool isAwakenSkill)
    {
        Action judgeTransOrSkillAction = delegate ()
        {
            RemoveDeadUnits();
            DoRevive(delegate () {

                UnitWaitPlayAction = delegate
                {
                    if (isAwakenSkill)
                    {
                        UnitSkillUseWaitAction(JudgeEnemyUseNormalSkill);
                    }
                    else
                    {
                        //使えるスキルが無くなったので、移動へ
                        UnitSkillUseWaitAction(StartMove);
                    }
                };
            }, false);
        };

        //攻撃が行われたらトラップ線一掃のための要素
        gameMainModel.isAttacking = true;

        Action judgeNextSkill = delegate ()
        {
            UnitWaitPlayAction = delegate
            {
                if (isAwakenSkill)
                {
                    UnitWaitPlayAction = enemyAI.DoJudgeQueuedAwakenSkillAndUse;
                }
                else
                {
                    //１体行動が終わって次の処理待ち.
                    UnitWaitPlayAction = enemyAI.DoJudgeQueuedSkillAndUse;
                }
            };
        };

        Action skillPillarAction = null;
        skillPillarAction = delegate ()
        {
            UnitWaitPlayAction = delegate
            {
                if (AwakenSkillPillar.HasHitSkillPillar())
                {
                    AwakenSkillPillar.SkillPillarAction(delegate
                    {
                        RemoveDeadUnits();
                        DoRevive(skillPillarAction, false);
                    });
                }
                else
                {
                    judgeNextSkill();
                }
            };
        };


        Action reflectAction = delegate ()
        {
            UnitWaitPlayAction = delegate ()
            {
                GameMainModule module = GetModule(typeof(GameMainSkillDmgCounter));
                module.DoAction(skillPillarAction);
            };
        };

        // When the pass is disabled, judgeTransOrSkillAction runs directly, so the chain moves on
        // (awakening to normal, normal to move) without queuing any skill.
        if ((isAwakenSkill && GamePlayManager.Instance.IsEnemyUseAwakenSkill)
            || (!isAwakenSkill && GamePlayManager.Instance.IsEnemyUseSkill))
        {
            //１体分のスキル発動終了待ち.
            enemyAI.MakeQueueAndJudgeOfSkillUsableUnits(delegate ()
            {
                UnitSkillUseWaitAction(reflectAction);
            }, judgeTransOrSkillAction, isAwakenSkill);
        }
        else
        {
            judgeTransOrSkillAction();
        }
    }

    /// <summary>
    /// The game end is checked twice: once now, and again in waitAction after the stomp check,
    /// dead-unit removal and revive. At either point an end replaces doAction with the game-end
    /// action.
    /// </summary>
    public void UnitSkillUseWaitAction(Action doAction)
    {
        Action waitAction = delegate ()
        {
            Action nextAction = doAction;
            GameMainModel.GameEndType checkEnd = IsGameEnd(true);
            if (checkEnd != GameMainModel.GameEndType.Normal)
            {
                nextAction = GetGameEndAction(checkEnd);
            }
            UnitWaitPlayAction = nextAction;
        };
        Action gameEndAction = null;
        GameMainModel.GameEndType notEndOfStage = IsGameEnd(true);
        if (notEndOfStage == GameMainModel.GameEndType.Normal)
        {
            Action commonStompOrDeathAction = delegate ()
            {
                RemoveDeadUnits();

                DoRevive(delegate () {
                    waitAction();
                }, false);
            };
            CommonStompCheck(commonStompOrDeathAction, false);
        }
        else
        {
            gameEndAction = GetGameEndAction(notEndOfStage);
        }
        // In the normal case, gameEndAction is still null at this point, so UnitWaitPlayAction is
        // cleared after CommonStompCheck has been called. In the ending case, it is set to the
        // game-end action.
        UnitWaitPlayAction = gameEndAction;
    }

    /// <summary>
    /// Returns true as soon as one unit of the side is neither stunned nor asleep. Dead and grave
    /// units are not excluded here, and an empty list gives false.
    /// </summary>
    private bool CanAnyUnitAct(GameUtility.UnitStand stand)
    {
        List<UnitController> units = UnityUtility.isPlayer(stand)? unitRoot.GetPlayerUnits(false, false) : unitRoot.GetEnemyUnits(false, false);
        bool anyUnitIsNotConfuse = false;
        for (int i = 0; i < units.Count; i++)
        {
            UnitController unit = units[i];
            if (!unit.IsStun && !unit.IsSleep)
            {
                anyUnitIsNotConfuse = true;
                break;
            }
        }
        return anyUnitIsNotConfuse;
    }
    
    /// <summary>
    /// Attacking is turned off so units may move. The move-action module runs first, and then,
    /// after 0.1 s, the side's move method is invoked by its name string, which must match the
    /// method names below.
    /// </summary>
    void StartMove()
    {
        //攻撃が終わったら移動可能にする
        gameMainModel.isAttacking = false;

        // 全ユニット攻撃終了.
        Action action = delegate ()
        {
            // 一定時間後にプレイヤー/エネミーの移動アクションへ.
            Invoke(UnityUtility.isPlayer(CurrentTurn)? "PlayerMoveAction" : "EnemyMoveAction", 0.1f);
        };
        // トラップによるダメージの呼出の前に、ここまでに残っているトラップダメージ格納妖精キーを見てダメージをかける
        GameMainModule module = GetModule(typeof(GameMainMoveAction));
        module.DoAction(action, false);
    }

    // 横移動アクション.
    void PlayerMoveAction()
    {
        // After the AI moves, its target index is kept only if it actually moved, and then the
        // attack step is scheduled.
        playerAI.StartTurn(delegate ()
        {
            //移動先を保存. update処理が１回入るので、procの時に保存する
            if (playerAI.IsMoved)
            {
                gameMainModel.lastSelectedIndex = playerAI.GotoIndex;
            }

            UnitWaitPlayAction = StartAttackAction;
        });
    }

    // 横移動アクション.
    void EnemyMoveAction()
    {
        enemyAI.StartTurn(delegate () {

            //移動先を保存. update処理が１回入るので、procの時に保存する
            if (enemyAI.IsMoved)
            {
                gameMainModel.lastSelectedIndex = enemyAI.GotoIndex;
            }

            UnitWaitPlayAction = StartAttackAction;

        });
    }

    /// <summary>
    /// Forwards to unitRoot. forceRemove defaults to false for the many chain callers above.
    /// </summary>
    public void RemoveDeadUnits(bool forceRemove = false)
    {
        unitRoot.RemoveDeadUnits(forceRemove);
    }
    IEnumerator StartAwakenStun(Action whenEnd)
    {
        // The wait length is whatever StartAwakenStun returns, and whenEnd is null-checked after
        // that wait.
        float delayTime = AwakenItemGenerate.StartAwakenStun(unitRoot);
        yield return new WaitForSeconds(delayTime);
        if (whenEnd != null)
        {
            whenEnd();
        }
    }
}
