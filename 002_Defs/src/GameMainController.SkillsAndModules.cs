/*
 * Runs unit skills, awakening and the turn's module sequence for the battle controller. An instant
 * skill goes from ReadyUnitSkill through OnPlayerFireSkillSoon and UnitSkillAction.
 * UnitSkillAction either queues a cut-in in skillQue, which PlayUnitSkillAction fires later, or
 * fires the skill directly. After the skill come the knockback counter, dead removal, revive,
 * game-end check, drop items and UnitSkillUseNextAction. Other skills are stacked with a
 * SkillReady order number that CancelSkill keeps contiguous. Turn steps run as queued module
 * types, one after another, in RunModulesWithDeadCheck, each taken from a per-type pool by
 * GetModule. gameMainModel fields (ChainSkillStackCount, isAttacking, gameEndType) and the input
 * lock tie these flows together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameUtility;

/// <summary>
/// ゲーム全体の管理を行う
/// </summary>
public partial class GameMainController : MonoBehaviour, IGameMain, IGameMainModuleHandler
{
	//========================================
	/// <summary>
	/// 攻撃ターゲットアイコンの非表示（完了コールバック）
	/// </summary>
	public void StopTargetMoveIconComplete()
	{
		this.StopTargetMoveIcon();
		this.ClearTargetMoveIconArray();
	}
	//========================================
	public bool HasAttackTarget { get { return this.attackTargetStab.Count > 0; } }  // ターゲットユニット表示のある時
	//========================================
	/// <summary>
	/// カーソル移動音
	/// </summary>
	private void CursorSEPlay()
	{
		SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.Cursor));
	}

	/// <summary>
	/// ユニット移動終了停止音
	/// </summary>
	public void UnitStopSEPlay()
	{
		SoundManager.Instance.PlayOneShot(this.unitStopSE);
	}

	//========================================
	/// <summary>
	/// ユニットスキル発動準備
	/// </summary>
	/// <param name="uid"></param>
	public void ReadyUnitSkill(int uid, bool isAwakenSkill = false)
	{
		var unit = this.unitRoot.GetUnitController(uid);
		// An awaken request reads the skill id from the model's AwakenSkill1, any other request
		// from unit.Skill; a missing master entry ends the call with nothing changed.
		var skill = MasterManager.Instance.GetSkill(
			isAwakenSkill
			? unit.Model.AwakenSkill1
			: unit.Skill);

		if (skill == null) { return; }

		// An awaken skill needs AwakenSkillOK and a consume cost no higher than rqPoint, e.g. cost
		// 5 with rqPoint 3 returns here; a normal skill needs SkillOK and a SkillPoint of exactly
		// 0, so SkillPoint 2 returns.
		if ((isAwakenSkill && (!unit.AwakenSkillOK || unit.Model.AwakenSkillConsumePt > skill.rqPoint))
			|| (!isAwakenSkill && (!unit.SkillOK || unit.SkillPoint > 0)))
		{
			return;
		}
		// Takes its own awaken flag because the debug enemy dialogs may call it with true or
		// false, but the TP step still tests the outer isAwakenSkill; it uses the captured skill
		// variable, which the awaken dialog reassigns before calling.
		Action<bool> _DoSkill = (bool is_awaken_skill) =>
		{
			// Buffs are recomputed before either branch so the skill sees current ability values.
			this.SetAbilityBuff();

			/// 準備完了
			if (skill.type == SkillType.Soon)
			{
				/// オート処理をここで触らなくていいように
				/// 敵AIの時に画面操作できないロック
				this.gameMainModel.isAttacking = true;
				// The lock stays on until UnitSkillUseNextAction either releases it for manual
				// play or keeps it while the attack phase starts.
				this.input.OnLock();

				/// 即時ならユニットを動かならに演出入れてもらう
				this.OnPlayerFireSkillSoon(unit, is_awaken_skill, null);
			}
			else
			{
				if (isAwakenSkill)
				{
					// The TP taken here is handed back by ReturnTempConsumeTP when CancelSkill
					// removes the stacked skill.
					unit.Model.TakeTempConsumeTP();
					if (is_awaken_skill)
					{
						unit.SetMsgToTpByAwakenChain(true);
					}
				}
				unit.SkillReadyIsAwaken = is_awaken_skill;//使用可能になるスキルが覚醒スキルかを記憶
				// Pre-increment gives the first stacked skill 1, the next 2 and so on; 0 means not
				// stacked, which CancelSkill and the sort rely on.
				unit.SkillReady = ++this.gameMainModel.ChainSkillStackCount;
				this.ResumeSave();
				// Saves the resume state first, then frees input after 0.2 seconds so the next
				// unit can be picked.
				this.input.OffLock(0.2f);
			}
		};

		// Player units act at once; enemy units reach a skill here only in the PlayEnemy debug
		// mode, where yes/no dialogs decide, and otherwise nothing happens.
		if (UnityUtility.isPlayer(unit.Stand))
		{
			_DoSkill(isAwakenSkill);
		}
		else if (DebugManager.Instance.IsActive(DebugManager.GameMode.PlayEnemy))
		{
			// 覚醒スキルダイアログ
			var enemyDbgAskill = new Action(() =>
			{
				DialogManager.Instance.ShowYesNoDialog(StringUtility.Debug.Game.EnemySkillTitle, StringUtility.Debug.Game.EnemyAwakenSkillMessage, StringUtility.OK, StringUtility.NO,
					() =>
					{
						// Reassigning skill makes _DoSkill's Soon test use the awaken skill's type
						// rather than the normal skill's.
						skill = MasterManager.Instance.GetSkill(unit.Model.AwakenSkill1);
						if (skill != null)
						{
							_DoSkill(true);
						}
					},
					null, false
				);
			});
			// 通常スキルダイアログ
			var enemyDbg = new Action(() =>
			{
				DialogManager.Instance.ShowYesNoDialog(StringUtility.Debug.Game.EnemySkillTitle, StringUtility.Debug.Game.EnemySkillMessage, StringUtility.OK, StringUtility.NO
					, () =>
					{
						// Yes fires the normal skill; No falls through to the awaken dialog only
						// when the unit also has an awaken skill.
						_DoSkill(false);
					}
					, () =>
					{
						// No ともう一つ覚醒スキルがあれば
						if (unit.Model.HasAwakenSkill1())
						{
							enemyDbgAskill.Invoke();
						}
					}, false);
			});

			// スキル or スキル2
			if (unit.Model.HasSkill())
			{
				// The normal skill dialog is offered first, and the awaken dialog directly only
				// when there is no normal skill.
				enemyDbg.Invoke();
			}
			else if (unit.Model.HasAwakenSkill1())
			{
				enemyDbgAskill.Invoke();
			}
		}
	}

	/// <summary>
	/// プレイヤー側スキル放つ　ばあ
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="is_awaken_skill"></param>
	/// <param name="nextActionForPlayerAI">プレイヤー側でのスキル後行動次アクション</param>
	public void OnPlayerFireSkillSoon(UnitController unit, bool is_awaken_skill, Action<UnitController> nextActionForPlayerAI)
	{
		// After the skill, the knockback counter, dead removal and revive run; then either the
		// game-end action or UnitSkillUseNextAction follows, always behind the drop-item check.
		this.UnitSkillAction(unit, (useSkillUnit) =>     //スキル発動
		{
			// GetModule pops a pooled instance of this type or builds a new one.
			var model = GetModule(typeof(GameMainAbilityCounterAfterKnockback));
			model.DoAction(() =>
			{
				this.RemoveDeadUnits();
				this.DoRevive(() =>
				{
					Action nextAction = () =>
					{
						this.UnitSkillUseNextAction(nextActionForPlayerAI);
					};

					GameMainModel.GameEndType gameEnd = this.IsGameEnd();
					// Any result other than Normal replaces the follow-up, so stomp checks and
					// next-unit handling are skipped once the battle ends.
					if (gameEnd != GameMainModel.GameEndType.Normal)
					{
						nextAction = this.GetGameEndAction(gameEnd);
					}
					this.DropItemCheck(nextAction);

				}, false);
			});
		}, is_awaken_skill);
	}

	/// <summary>
	/// Waits startDelayTime, plays the first effect, waits delayTime1, plays the second, waits
	/// delayTime2, then stops and destroys only the first effect and calls endCallback; with
	/// DoAwaken's 0, 0.75 and 0.45 the callback comes about 1.2 seconds after the start.
	/// </summary>
	private IEnumerator PlayAwakenTransEffect(UnitController unit, float startDelayTime, float delayTime1, float delayTime2, bool isSkipCutin, Action endCallback)
	{
		// Read once before any wait, so both effects appear where the unit stood when the
		// coroutine began.
		var pos = unit.transform.position;

		yield return new WaitForSeconds(startDelayTime);

		var trans1Obj = GameFactory.Instance.CreateEffect(GameEffect.AwakenTrans1);
		trans1Obj.transform.position = new Vector3(pos.x, pos.y, -5);
		var trans1Effect = trans1Obj.GetComponent<EffectController>();
		trans1Effect.Play();

		yield return new WaitForSeconds(delayTime1);

		// The extra sound plays only when the cut-in was skipped and a clip is assigned.
		if (isSkipCutin && this.unitRoot.seAwakenWithSkip != null)
		{
			SoundManager.Instance.PlayOneShot(this.unitRoot.seAwakenWithSkip);
		}

		var trans2Obj = GameFactory.Instance.CreateEffect(GameEffect.AwakenTrans2);
		trans2Obj.transform.position = new Vector3(pos.x, pos.y, -10);
		var trans2Effect = trans2Obj.GetComponent<EffectController>();
		trans2Effect.Play();

		yield return new WaitForSeconds(delayTime2);

		trans1Effect.Stop();
		GameFactory.Instance.DestroyEffect(trans1Obj);

		endCallback();
	}

	public void DoAwaken(int uid, Action endCallback)
	{
		var unit = this.unitRoot.GetUnitController(uid);
		// When the side lacks the awaken points, nothing changes and endCallback is not called.
		if (GamePlayManager.Instance.AwkPoint[(int)unit.Stand] < unit.Model.AwakenCost)
		{
			return;
		}

		unit.Model.Awakened = true;

		GameUnitModel awakenUnit = null;
		var units = GamePlayManager.Instance.GetUnits(unit.Stand);
		for (int i = 0; i < units.Count; i++)
		{
			// The replacement model is the side's unit whose Uid matches AwakenAfterUid; it takes
			// over the original's last column and row.
			if (units[i].Uid == unit.Model.AwakenAfterUid)
			{
				awakenUnit = units[i];
				awakenUnit.SetLastIndex(unit.Model.LastCol, unit.Model.LastRow);
				break;
			}
		}

		// 覚醒パワーマスター
		var awakenPower = MasterManager.Instance.GetAwakenPowerModel(awakenUnit.AwakenId);

		if (this.unitRoot != null && this.unitRoot.GameMain != null)
		{
			// A stacked skill of the awakening unit is cancelled without saving, so the other
			// SkillReady numbers and the stack count are compacted before the unit is replaced.
			this.unitRoot.GameMain.CancelSkill(unit.Uid, false);
		}
		this.unitRoot.GameMain.HideSkillRange();

		// Does the actual replacement once the effects finish; isForceCutinOff is true when no
		// cut-in overlay is up.
		Action<bool> awakenAction = (isForceCutinOff) =>
		{
			var awakenObj = GameFactory.Instance.CreateUnit(awakenUnit);
			var unitAfterAwaken = awakenObj.GetComponent<UnitController>();
			unitAfterAwaken.Initialize(this.FieldDefaultPos[unit.Col, unit.Row]);

			UnitViewRootController unitViewRoot = null;
			if (UnityUtility.isPlayer(unit.Stand))
			{
				GamePlayManager.Instance.playerAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[(int)unit.Stand] - unit.Model.AwakenCost, true);
				unitViewRoot = this.guiController.GetActiveUnitView();
			}
			else
			{
				GamePlayManager.Instance.enemyAwakenPt.SetCount(GamePlayManager.Instance.AwkPoint[(int)unit.Stand] - unit.Model.AwakenCost, true);
				unitViewRoot = this.guiController.GetEnemyUnitView();
			}

			GamePlayManager.Instance.AwkPoint[(int)unit.Stand] -= unit.Model.AwakenCost;
			unitViewRoot.ReplaceAwaken(unit.Uid, awakenUnit.Uid);

			// 覚醒リプレイス関数に変更してもらった
			unitAfterAwaken.ReplaceAwaken(unit, unitAfterAwaken);

			// From here unitRoot holds the new controller under the old uid's slot.
			this.unitRoot.SetAwaken(unit.Uid, unitAfterAwaken);

			unitAfterAwaken.Show(false, this.IsContinue);	
			unitAfterAwaken.ShowPartsAfterAwaken();

			// 覚醒パワーエフェクト
			unitAfterAwaken.AwkCtrl.Start(awakenPower.type);
			// Buffs and the side's leader skill are recomputed because the new unit may bring
			// different values.
			this.SetAbilityBuff();

			if (UnityUtility.isPlayer(unitAfterAwaken.Stand))
			{
				this.LeaderSkill.DoSetPlayer(this.IsResume, true);
			}
			else
			{
				this.LeaderSkill.DoSetEnemy(this.IsResume, true);
			}

			// Revival counters carry over so awakening does not reset them.
			unitAfterAwaken.Model.RevivalRemain = unit.Model.RevivalRemain;
			unitAfterAwaken.Model.RevivalRemainF = unit.Model.RevivalRemainF;

			// フレンド同行
			if (GamePlayManager.Instance.HasFriendBuff)
			{
				var friBuff = GamePlayManager.Instance.GetFriBuffHelper();
				if (friBuff != null && unit.HasFriendBuff)
				{
					// The friend buff moves to the new uid only when the original unit carried it.
					friBuff.Attach(unitAfterAwaken.Uid, unitAfterAwaken, true);
				}
			}

			// Final steps: reserved routine, send registration, the yell gauge step, then resume
			// save, endCallback and music back to full volume over 0.8 seconds.
			Action doAction = () =>
			{
				unitAfterAwaken.AwakenReservedRutin();

				//****************************** SEND_POINT
				// 覚醒したフレンドユニットを送信リストに登録
				GamePlayManager.Instance.SEND_RegistDidAwakenUnit(unitAfterAwaken.Model);

				this.ReservedYellGoAction(() =>
				{
					GamePlayManager.Instance.ResumeSave(this.unitRoot, this.fieldRoot);
					if (endCallback != null)
					{
						endCallback.Invoke();
					}
					SoundManager.Instance.SetMusicVolume(1f, 0.8f);
				});
			};

			// 表示が終わった時点で制御が戻ってくるのでここで表示を消す
			if (!isForceCutinOff && GamePlayManager.Instance.EnableAwakenCutIn)
			{
				// After a cut-in the overlay is still showing; Hide runs doAction once it is
				// hidden, otherwise doAction runs straight away.
				this.overlayController.Hide(doAction);
			}
			else
			{
				doAction.Invoke();
			}
		};

		Action<bool> awakenEffAction = (isSkipCutin) =>
		{
			// Its isSkipCutin flag is passed on as isForceCutinOff, so a skipped cut-in also skips
			// hiding the overlay.
			this.StartCoroutine(this.PlayAwakenTransEffect(unit, 0f, 0.75f, 0.45f, isSkipCutin,
				() =>
				{
					awakenAction.Invoke(isSkipCutin);
				}
			));
		};

		// A cut-in plays only for the player side with awaken cut-ins enabled and a successful
		// setup; every other case plays the effect with the skip flag set.
		if (GamePlayManager.Instance.EnableAwakenCutIn && UnityUtility.isPlayer(unit.Stand))
		{
			if (this.overlayController.SetupAwakenUnitCutIn(unit.Id, awakenUnit.Id, false))
			{
				// Music drops to 0.2 and the cut-in starts after singleTapTime; doAction later
				// restores the volume.
				SoundManager.Instance.SetMusicVolume(0.2f, GameMainController.singleTapTime);
				this.StartCoroutine(this.PlayAwakenCutin(() =>
				{
					awakenEffAction.Invoke(false);
				}, GameMainController.singleTapTime));
			}
			else
			{
				awakenEffAction.Invoke(true);
			}
		}
		else
		{
			awakenEffAction.Invoke(true);
		}
	}

	private IEnumerator PlayAwakenCutin(Action afterAction, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		// isShortAwakenCutin picks the short overlay; afterAction is handed to the overlay to run
		// when it ends.
		this.overlayController.Show(
			GamePlayManager.Instance.isShortAwakenCutin ? GameOverlayViewController.OverlayView.AwakenShort : GameOverlayViewController.OverlayView.Awaken,
			this, null, true, afterAction);
	}

	/// <summary>
	/// ユニットスキルの発射
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="callback"></param>
	public void UnitSkillAction(UnitController unit, Action<UnitController> callback, bool isAwakenSkill)
	{
		// A cut-in needs a unit with one, cut-ins enabled, and neither a charge skill nor a
		// second-skill cut-in; otherwise the skill fires immediately with the callback.
		if (unit.HasCutIn && GamePlayManager.Instance.EnableCutIn && !unit.IsChargeSkill(isAwakenSkill) && !unit.IsSecondSkillCutIn(isAwakenSkill))
		{
			this.ShowUnitCutIn(unit, callback, isAwakenSkill, false);
		}
		else
		{
			if (isAwakenSkill)
				unit.OnAwakenSkill(callback);
			else
				unit.OnSkill(callback);
		}
	}

	/// <summary>
	/// The skill does not fire here: the request waits in skillQue until PlayUnitSkillAction
	/// dequeues it, first in first out.
	/// </summary>
	public void ShowUnitCutIn(UnitController unit, Action<UnitController> callback, bool isAwakenSkill, bool isSecondSkill)
	{
		this.overlayController.SetupUnitCutIn(unit.Id, unit.Cin, unit.IsUseLogoInCutIn(isAwakenSkill));
		this.overlayController.Show(GameOverlayViewController.OverlayView.UnitCutIn, this, null);
		var state = new StSkillQueue();
		state.unit = unit;
		state.handler = callback;
		state.isAwaken = isAwakenSkill;
		state.isSecondSkill = isSecondSkill;
		this.skillQue.Enqueue(state);
	}

	/// <summary>
	/// Sort用比較関数
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	private static int CompareBySkillReady(UnitController a, UnitController b)
	{
		// Nulls sort ahead of units; units sort by ascending SkillReady, which is the stacking
		// order.
		if (a == null && b == null)
		{
			return 0;
		}

		if (a == null)
		{
			return -1;
		}

		if (b == null)
		{
			return 1;
		}

		return a.SkillReady - b.SkillReady;
	}

	/// <summary>
	/// Returns true only when the unit had a stacked skill. E.g. stack A=1, B=2, C=3: cancelling B
	/// sets it to 0, C drops from 3 to 2, and ChainSkillStackCount becomes 2.
	/// </summary>
	public bool CancelSkill(int uid, bool withSave = false)
	{
		var unit = this.unitRoot.GetUnitController(uid);
		if (unit == null) { return false; }

		var ret = false;
		if (unit.SkillReady > 0)
		{
			var isAwakenSkill = false;
			ret = true;
			var preVal = unit.SkillReady;
			unit.SkillReady = 0;

			if (unit.Model.SkillReadyIsAwaken)
			{
				// Gives back the TP taken when the awaken skill was stacked.
				unit.Model.ReturnTempConsumeTP();
				isAwakenSkill = true;
			}
			unit.Model.SkillReadyIsAwaken = false;

			// cancel_list is a shared field reused on every call, so it is cleared before
			// refilling.
			this.cancel_list.Clear();
			int awakenSkillCount = 0; // チェインスキルが残っているか
			var sideUnits = UnityUtility.isPlayer(unit.Stand) ? unitRoot.GetPlayerUnits() : unitRoot.GetEnemyUnits();
			for (int i = 0; i < sideUnits.Count; i++)
			{
				var attacker = sideUnits[i];
				if (attacker.SkillReady > 0)
				{
					this.cancel_list.Add(attacker);
					if (attacker.SkillReadyIsAwaken)
					{
						awakenSkillCount++;
					}
				}
			}

			// SkillReadyがそのまま順序値になっている前提
			this.cancel_list.Sort(CompareBySkillReady);

			// The awaken-chain message is turned off only when the cancelled skill was an awaken
			// one and no other awaken skill is still stacked.
			if (isAwakenSkill && awakenSkillCount == 0)
			{
				unit.SetMsgToTpByAwakenChain(false);
			}

			var listCnt = this.cancel_list.Count;
			for (int i = 0; i < listCnt; i++)
			{
				var attacker = this.cancel_list[i];
				// Only entries stacked after the cancelled one move down by one, closing the gap.
				if (attacker.SkillReady > preVal)
				{
					attacker.SkillReady--;
				}
			}

			// Matches the remaining stacked count, so the next ReadyUnitSkill hands out count plus
			// one.
			this.gameMainModel.ChainSkillStackCount = listCnt;
		}

		if (withSave)
		{
			this.ResumeSave();
			this.input.OffLock(0.2f);
		}

		return ret;
	}

	////////////////////////////////////////////////////////////////////////////////
	public void CommonStompCheck(Action noEndNextAction, bool isSkipStompOnFieldObj = false)	//通常踏みつけ判定……移動終了時、段差落下の直後
	{
		// Stages run nested, each started from the previous DoAction callback: skill damage
		// counter, trap release, field item, absorb, field skill, the optional field object stomp,
		// and flag reset. A game end cancels noEndNextAction and sets UnitWaitPlayAction after
		// drop items.
		this.SetAbilityBuff();

		var module_skD = GetModule(typeof(GameMainSkillDmgCounter));
		module_skD.DoAction(() =>
		{
			var module_Tp = GetModule(typeof(GameMainTrapRelease));
			module_Tp.DoAction(() =>
			{
				var module_Gtn = GetModule(typeof(GameMainGetFieldItem));
				module_Gtn.DoAction(() =>
				{
					var module_Abs = GetModule(typeof(GameMainItemAbsorb));
					module_Abs.DoAction(() =>
					{
						var module_Stn = GetModule(typeof(GameMainStompOnFieldSkill));
						// The second argument is the same flag that StModule carries as
						// unitWaitToRun.
						module_Stn.DoAction(() =>
						{
							GameMainModel.GameEndType gameEnd = this.IsGameEnd();
							if (gameEnd == GameMainModel.GameEndType.Normal)
							{
								Action nextMethod = () =>
								{
									var module_Smr = GetModule(typeof(GameMainStompMoveFlagReset));
									module_Smr.DoAction(() =>
									{
										// Checked again because the field object and flag reset
										// stages can also end the battle.
										gameEnd = IsGameEnd();
										if (gameEnd == GameMainModel.GameEndType.Normal)
										{
											this.DropItemCheck(() => { noEndNextAction(); });
										}
										else
										{
											this.DropItemCheck(() => { this.UnitWaitPlayAction = this.GetGameEndAction(gameEnd); });
										}
									});
								};

								// True skips the GameMainStompOnFieldObj stage only; the flag
								// reset still runs.
								if (isSkipStompOnFieldObj)
								{
									nextMethod();
								}
								else
								{
									var module_Soo = GetModule(typeof(GameMainStompOnFieldObj));
									module_Soo.DoAction(nextMethod, true);
								}
							}
							else
							{
								this.DropItemCheck(() => { this.UnitWaitPlayAction = this.GetGameEndAction(gameEnd); });
							}
						}, true);
					});
				});
			});
		});
	}

	public void UnitSkillUseNextAction(Action<UnitController> endActionForPlayerAI)
	{
		Action endAction = () =>
		{
			// スタックが存在してなれば
			if (this.gameMainModel.ChainSkillStackCount > 0)
			{
				// While stacked skills remain, the skill range stays shown.
				this.ShowSkillRange(false, 0, 0);
			}
			this.ResumeSave();

			// 次に動けるキャラがいなければ攻撃開始
			if (this.CanAnyUnitAct(this.CurrentTurn))
			{
				if (AutoPlayModule.Instance.isAutoPlaying)
				{
					if (endActionForPlayerAI != null)
					{
						endActionForPlayerAI(null);
					}
				}
				else
				{
					this.gameMainModel.isAttacking = false;
					this.input.OffLock(0.2f);
				}
			}
			else
			{
				this.input.OnLock();
				this.gameMainModel.lastSelectedIndex = new GameUtility.Number2(-1, -1);
				this.StartAttackAction();
			}
		};

		// Declared before assignment so the lambda can pass itself to CommonStompCheck, repeating
		// the pillar cycle until no pillar is hit.
		Action nextAction = null;
		nextAction = () =>
		{
			if (AwakenSkillPillar.HasHitSkillPillar())
			{
				this.SetAbilityBuff();
				AwakenSkillPillar.SkillPillarAction(() =>
				{
					var reU = GetModule(typeof(GameMainAbilityCounterAfterKnockback));
					reU.DoAction(() =>
					{
						this.RemoveDeadUnits();
						this.DoRevive(() =>
						{
							Action nnAction = null;

							// ゲーム終了チェック
							GameMainModel.GameEndType gameEnd = this.IsGameEnd();
							// Any end result ends the loop; otherwise another stomp check runs and
							// comes back to nextAction.
							if (gameEnd != GameMainModel.GameEndType.Normal)
							{
								nnAction = this.GetGameEndAction(gameEnd);
							}
							else
							{
								nnAction = () =>
								{
									this.CommonStompCheck(nextAction);
								};
							}

							this.DropItemCheck(nnAction);

						}, false);
					});
				});
			}
			else
			{
				this.ReservedYellGoAction(endAction);
			}
		};

		this.CommonStompCheck(nextAction);
	}

	public void PlayUnitSkillAction()
	{
		if (this.skillQue.Count > 0)
		{
			// An empty queue does nothing; a second skill calls OnSecondSkill without the stored
			// handler.
			var state = this.skillQue.Dequeue();
			if (state.isSecondSkill)
			{
				state.unit.OnSecondSkill();
			}
			else if (state.isAwaken)
			{
				state.unit.OnAwakenSkill(state.handler);
			}
			else
			{
				state.unit.OnSkill(state.handler);
			}
		}
	}

	/// <summary>
	/// オーバーレイの非表示
	/// </summary>
	public void HideOverlay()
	{
		this.overlayController.Hide(null);
	}

	private void TutorialFloorClear()
	{
		// Outside tutorial play this does nothing.
		if (!GameManager.Instance.IsPlayTutorial)
		{
			return;
		}
		GameManager.Instance.FinishTutorial(TutorialStateNew.Naming);
	}

	/// <summary>
	/// 移動範囲を描く
	/// </summary>
	/// <param name="col"></param>
	/// <param name="row"></param>
	/// <param name="stand"></param>
	public void ShowMoveRange(int col, int row, GameUtility.UnitStand stand)
	{
		this.fieldRoot.ShowMoveRange(col, row, stand);
	}

	public void HideMoveRange()
	{
		if (this.fieldRoot != null)
		{
			this.fieldRoot.HideMoveRange();
		}
	}

	/// <summary>
	/// チュートリアル用のダイアログ表示
	/// </summary>
	private void ShowTutorialNotMoveUnitDialog()
	{
		DialogManager.Instance.ShowTutorialDialog(StringUtility.Tutorial.TUTORIAL_SELECT_NOT_MOVE_UNIT,
			DialogPosition.GameLower, null);
	}

	public void DoFlash(Color color)
	{
		this.fadeMask.DoFlash(color);
	}

	public void FadeIn(Action whenEnd, Color fadeColor, float fadeTime)
	{
		this.fadeMask.FadeIn(whenEnd, fadeColor, fadeTime);
	}

	public void FadeOut(Action whenEnd, Color fadeColor, float fadeTime, bool stopMusic)
	{
		this.fadeMask.FadeOut(whenEnd, fadeColor, fadeTime, stopMusic);
	}

	private void Chk()
	{
		// Skipped when the running build's client version is newer than the one GamePlayManager
		// holds.
		if (BuildManager.Instance.ClientVersion > GamePlayManager.Instance.ClientVersion)
		{
			return;
		}

		try
		{
			var units = GamePlayManager.Instance.GetUnits();
			for (var i = 0; i < units.Count; i++)
			{
				var model = units[i];
				model.vc();
			}
		}
		catch (UnitModelException)
		{
			// On UnitModelException from any model's vc, OK deletes the resume data, logs the
			// error with the play hash and returns to the title.
			DialogManager.Instance.ShowDialog(StringUtility.MEMORY_CHEAT_TITLE, StringUtility.MEMORY_CHEAT_MESSAGE, StringUtility.OK,
				() =>
				{
					SaveManager.Instance.DeleteResume();
					SaveManager.Instance.SaveErrorLog(this.GetType().Name, GamePlayManager.Instance.Hash, WWW_ERROR_CODE.MemoryCheatException);
					SceneManager.Instance.GoToTitle();
				}, false
				);
		}
	}
	//========================================
	/// <summary>
	/// 通常階層リセット
	/// </summary>
	private void ResetInArea()
	{
		gameMainModel.ResetInArea();
	}
	//========================================
	public GameMainModule GetModule(Type type)
	{
		// Reuses a pooled instance of the type when its stack is non-empty; pooled instances are
		// not set up again.
		if (moduleIns.ContainsKey(type))
		{
			var stk = moduleIns[type];
			if (stk.Count > 0)
			{
				return stk.Pop();
			}
		}
		return CreateModule(type);
	}

	public void CacheModule(GameMainModule module)
	{
		var type = module.GetType();
		// Creates the type's stack on first return, so later GetModule calls can reuse the
		// instance.
		var stk = moduleIns.GetValue(type, null);
		if (stk == null)
		{
			stk = new Stack<GameMainModule>();
			moduleIns[type] = stk;
		}
		stk.Push(module);
	}

	private GameMainModule CreateModule(Type type)
	{
		// The type needs a parameterless constructor; each new instance is bound to this
		// controller and gameMainModel.
		var module = (GameMainModule)Activator.CreateInstance(type);
		module.Setup(this, gameMainModel);
		return module;
	}

	////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 現在チェイン中のスキルストック数
	/// </summary>
	public int ChainSkillStackCount
	{
		get
		{
			return this.gameMainModel.ChainSkillStackCount;
		}
	}

	/// <summary>
	/// ターン最初のアタックモジュール群実行
	/// </summary>
	private void StartAttackModules()
	{
		// 常に一定順序を取りたい、のでQueueに詰めていく
		this.SetUpAttackModules();
		this.RunModulesWithDeadCheck(attackModules);
	}

	/// <summary>
	/// ターン最初のアタックモジュールキュー設定
	/// </summary>
	private void SetUpAttackModules()
	{
		// Trap release, field item, absorb and field skill appear twice, before and after the
		// field object stomp; only GameMainTurnEnd carries the unitWaitToRun flag.
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainTurnStart)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainSkillDmgCounter)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainTrapRelease)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainGetFieldItem)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainItemAbsorb)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainStompOnFieldSkill)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainStompOnFieldObj)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainTrapRelease)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainGetFieldItem)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainItemAbsorb)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainStompOnFieldSkill)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainStompMoveFlagReset)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainReadyAttack)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainChainSkill)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainJudge)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainAttackCombo)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainAttackLarge)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainAttack)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainAttackReflector)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainCounterCombo)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainAttackCrossCounter)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainChainAddAttack)));	
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainGimmick)));
		attackModules.Enqueue(new GameMainModule.StModule(typeof(GameMainTurnEnd), true));
	}

	private void LockAutoSkillFlags()
	{
		// Uses the side whose turn it is and skips null entries.
		var sideUnits = UnityUtility.isPlayer(this.CurrentTurn) ? this.UnitRoot.GetPlayerUnits() : this.UnitRoot.GetEnemyUnits();
		for (var i = 0; i < sideUnits.Count; i++)
		{
			var model = sideUnits[i];
			if (model != null)
			{
				model.LockAutoSkillFlags();
			}
		}
	}

	private void StartAutoSkillModules()
	{
		// 完全無駄コードだけどAutoSkillは特殊なので仕方ない
		runModuleEndAction = () => 
		{
			// キャラクター全部志望時を見に行きフラグを固定する
			this.LockAutoSkillFlags();

			if (UnityUtility.isPlayer(this.CurrentTurn))
			{
				this.DropItemCheck(() =>
				{
					this.GimmickCtl.ShowRangeAll(true);

					this.ReservedYellGoAction(() =>
					{
						AutoPlayModule.Instance.OnSyncFlags();

						if (AutoPlayModule.Instance.isAutoPlaying)
						{
							OnAutoPlay();
						}
						else
						{
							this.OffInputLock();
						}
					}, true);
				});
			}
			else
			{
				this.DropItemCheck(() =>
				{
					// 敵のオートスキル終了
					BitOperatorActionCheck((delay) =>
					{
						this.CommonStompCheck(() =>
						{
							// Invoke by name needs a PlayLargeEnemySkill method on this component;
							// delay comes from BitOperatorActionCheck.
							this.Invoke("PlayLargeEnemySkill", delay);
						});
					});
				});
			}
		};
		
		autoSkillModules.Enqueue(new GameMainModule.StModule(typeof(GameMainAutoSkill), true));

		this.RunModulesWithDeadCheck(autoSkillModules);
	}

	private void RunModulesWithDeadCheck(Queue<GameMainModule.StModule> modQueue)
	{
		// With the queue empty, a stored end action is cleared before it runs, so it runs once;
		// without one, auto-skill flags are removed and the turn-end action is set.
		if (modQueue.Count == 0)
		{
			if (runModuleEndAction != null)
			{
				var action = runModuleEndAction;

				runModuleEndAction = null;

				DropItemCheck(() =>
				{
					action();
				});
			}
			else
			{
				// オートスキルフラグ除去
				this.RemoveAutoSkillFlags();

				this.UnitWaitPlayAction = this.EndTurnNextAction;
			}
			return;
		}
		// One module per call; the next call is made from that module's completion callback.
		var data = modQueue.Dequeue(); // 1つ取り出す

		var module = GetModule(data.type);
		module.DoAction(() =>
		{
			// 0以外 = 優先させたいシチュエーションを記録
			if (this.gameMainModel.gameEndType != GameMainModel.GameEndType.Normal)
			{
				// A module reporting a game end stores the end action, resets the flag, drops the
				// rest of the queue, then waits for units before running drain, revive and drop
				// items.
				this.runModuleEndAction = this.GetGameEndAction(this.gameMainModel.gameEndType);
				this.gameMainModel.gameEndType = GameMainModel.GameEndType.Normal;

				// 残り攻撃モジュール群は破棄
				modQueue.Clear();

				// リバイブチェックで待つのはどちらにせよ確定
				this.UnitWaitToRun(()=>
				{
					// ターン終了時キャラ死亡リバイブ計算処理
					this.RemoveDeadUnits();

					// 【災厄＆ドレイン】（スキルで死亡したキャラ分のドレイン計算）
					modQueue.Enqueue(new GameMainModule.StModule(typeof(GameMainDrain)));

					// どのゲームエンドでもリバイブ計算が挟まる
					// ｘ階リザルトの場合もうリバイブ計算必要ないのでは問題
					if (this.runModuleEndAction == new Action(this.StartNextArea) || this.runModuleEndAction == new Action(this.StartGameClear))
					{
						modQueue.Enqueue(new GameMainModule.StModule(typeof(GameMainForcePlayerRevive)));
					}
					else
					{
						modQueue.Enqueue(new GameMainModule.StModule(typeof(GameMainRevive)));
					}

					// ドロップアイテム処理を必ずリストの一番最後で行う
					modQueue.Enqueue(new GameMainModule.StModule(typeof(GameMainGetDropItem), true));

					RunModulesWithDeadCheck(modQueue);
				});
				return;
			}

			RunModulesWithDeadCheck(modQueue);

		}, data.unitWaitToRun);
	}
	//========================================
	// 関数参照に値を戻すモジュールを同期するコルーチンRouterメソッド
	public void RunCoroutine(IEnumerator routine)
	{
		StartCoroutine(routine);
	}

	public void UnitWaitToRun(Action runAction, bool useNewUnitPlayingCheck = false)
	{
		// A null action is ignored and no coroutine starts.
		if (runAction == null)
		{
			return;
		}
		StartCoroutine(this.DoUnitWaitToRun(runAction, useNewUnitPlayingCheck));
	}

	private IEnumerator DoUnitWaitToRun(Action action, bool useNewUnitPlayingCheck = false)
	{
		while (true)
		{
			// Polls once per frame until the chosen unit-playing flag is false and no gun is
			// shooting, then runs the action once at the end of that frame.
			if ((!useNewUnitPlayingCheck && !this.UnitRoot.UnitPlayingOld) || (useNewUnitPlayingCheck && !this.UnitRoot.UnitPlayingNew))
			{
				if (!GunEmitter.Shooting)
				{
					yield return new WaitForEndOfFrame();
					action();
					yield break;
				}
			}
			yield return null;
		}
	}

	//========================================
	// デバッグ
	//========================================
	private UIGameDebugController Debugger
	{
		get
		{
			// Looked up once on first access and kept afterwards.
			if (debugger == null)
			{
				debugger = UIGameDebugController.FindObjectOfType<UIGameDebugController>();
			}
			return debugger;
		}
	}

	public void DecSkillTurn(int decTurn, GameUtility.UnitStand stand)
	{
	}

	public void ForceClear()
	{
	}

	public void ForceAreaClear()
	{
	}

	//======================================== 
	private void DebugTouchDown(int col, int row)
	{
	}

	/// <summary>
	/// フィールドにアイテムをセットする
	/// </summary>
	/// <param name="id"></param>
	/// <param name="visible"></param>
	/// <param name="col"></param>
	/// <param name="row"></param>
	public void SetFieldItem(int id, bool visible, int col, int row)
	{
		// Switches the debug display to invisible before creating the item at the given cell.
		DebugManager.Instance.OnActive(DebugManager.GameDisp.Invisible);
		FieldRoot.CreateFieldItem(id, col, row, visible);
	}

	private void DebugTouchMove(Vector3 worldPosition)
	{
		UnitController unit = DebugManager.Instance.PickupUnit;

		if (unit == null)
		{
			return;
		}

		unit.gameObject.transform.localPosition = worldPosition;
	}

	private void DebugTouchEnd(int col, int row)
	{
	}

	private void DebugCancelMove()
	{
	}

	//======================================== 
	public AssetBundleHelper AbHelper
	{
		get
		{
			if (abHelper == null)
			{
				// Created on first access and attached to this GameObject.
				abHelper = AssetBundleHelper.Create(gameObject);
			}
			return this.abHelper;
		}
	}
	//======================================== 

	public void StartAssetBundleDL(List<int> download_id_list, System.Action success_callback, System.Action error_callback)
	{
		// A null or empty list returns without calling either callback.
		if (download_id_list == null || download_id_list.Count == 0)
		{
			return;
		}

		AbHelper.LoadUnitAssetBundleComplite(
			download_id_list, (result, code) =>
			{
				// Only WWW_RESULT.SUCCESS counts as success; any other result calls error_callback
				// when one is given.
				if (result == WWW_RESULT.SUCCESS)
				{
					if (success_callback != null)
					{
						success_callback.Invoke();
					}
				}
				else
				{
					if (error_callback != null)
					{
						error_callback.Invoke();
					}
				}
			}
		);
	}

	private void ReservedYellGoAction(System.Action whenEnd, bool needResumeSave = false)
	{
		// 対戦の場合のみ応援ゲージによって動作変更
		if (GamePlayManager.Instance.IsMpMode && GamePlayManager.Instance.YellGauge != null && this.CurrentTurn == UnitStand.Player)
		{
			GamePlayManager.Instance.YellGauge.YellGoAction(needResumeSave, whenEnd, YellGaugeViewController.MAX_EFFECT_TIME);
		}
		else
		{
			Ext.ActionUtility.SafeInvoke(whenEnd);
		}
	}
}
