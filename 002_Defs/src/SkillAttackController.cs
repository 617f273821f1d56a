/*
 * The direction overrides (SelfAction through AllAction) pass cells to PreparePushQueue and
 * PushQueue, which fill queLayer with one StDefData per target cell and count the entries per
 * defender. Play resets the per-target state, chooses the rapid count and sets the lead-in delay.
 * PlayAction adds the ignore-buff and relief-penetration delays and then calls AttackAction.
 * AttackAction drains the queues and schedules coroutines: AttackExec for each cell, then
 * AttackExecAfterDelay or KnockBackAfterDelay for each shot, plus trap placement and a timed
 * finish. Homing skills follow a separate path in which homingSemaphore counts live entries and
 * Finish runs once it reaches zero and derivation timing has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Damage skill of a normal-size unit, a skill pillar or a field object (cid Attack). The cells
/// of the range are queued by layer (distance), each layer hits 0.2 s after the one before, and
/// prm3 gives the rapid-shot count. prm4 of 1 or more knocks the target back (1 normal, else
/// blow) unless the skill derives; a trap skill (prm6) is laid on the cells hit.
/// LargeSkillAttackController is the same for large units.
/// </summary>
public class SkillAttackController : SkillController
{
	private static string TAG = "SkillAttackController";
	//=========================================================================
	//	フィールド変数
	//=========================================================================
	private int nRapid;				// ラピット回数
	private float delayTime = 0.3f;	// スキル発動までのディレイタイム
	/// <summary>
	/// One hit-count map per rapid shot, keyed by defender Uid. AttackAction creates nRapid of
	/// them, so shot j counts only hits landed within that shot.
	/// </summary>
	private Dictionary<int, int>[] unitHitCounts;
	/// <summary>
	/// Barrier charges left per defender Uid for this play. Each shot that hits the defender
	/// consumes one, and a shot is flagged as a barrier hit while the count is still above zero.
	/// </summary>
	private Dictionary<int, int> barrierCounts;
	/// <summary>
	/// Dodge outcome per defender Uid, stored by IsMeleeSkillDodged and read when the melee hit
	/// lands. It is cleared on each Play.
	/// </summary>
	private Dictionary<int, DodgeType> meleeDodges = new Dictionary<int, DodgeType>(UnityUtility.IntComparer);

	//------------------------------------------------------
	//  ホーミング誘導関連
	//------------------------------------------------------
	private int homingSemaphore;				//誘導中の攻撃枚数
	private Dictionary<int, int> homingAttackCount;	//ホーミング誘導中に対象が受ける攻撃発生回数
	private bool isEndHomingDerivation;			//ホーミング誘導中の誘導処理が終わったか否か

	/// <summary>ラピットショット回数</summary>
	private int RapidShotCountPrm
	{
		get { return model.prm3; }
	}

	/// <summary>
	/// Rapid-shot count: above 11 the tens digit is the least and the ones digit the most shots
	/// (36 gives 3 to 6), else the value itself; at least one shot.
	/// </summary>
	private void ChoiceRapidShotCount()
	{
		// Values up to 11 are used as they are, and 0 or a negative value ends as one shot below.
		if (11 < RapidShotCountPrm)
		{
			int min = RapidShotCountPrm / 10 % 10;
			int max = RapidShotCountPrm % 10;
			if (min < max)
			{
				nRapid = Mathfx.Range(Mathfx.Rkey.Generic, min, max + 1);
			}
			else
			{
				// When the tens digit is not below the ones digit, as in 52 or 33, only the ones
				// digit counts, giving 2 or 3.
				nRapid = RapidShotCountPrm % 10;
			}
		}
		else
		{
			nRapid = RapidShotCountPrm;
		}

		// A value with only a tens digit, such as 20, gives 0 here and ends as a single shot.
		if (nRapid <= 0)
		{
			nRapid = 1;
		}
	}

	/// <summary>
	/// Overridden as empty so the base Update is not called. This class does its timing in
	/// coroutines instead.
	/// </summary>
	protected override void Update()
	{
	}

	/// <summary>プレイ開始</summary>
	public override void Play(System.Action<int[]> m, int[] param = null)
	{
		// Per-target state from a previous play is cleared first, because PushQueue adds to
		// hitCountStacks and the homing path multiplies those counts by nRapid.
		hitCountStacks.Clear();
		meleeDodges.Clear();
		// nRapid is chosen before AttackAction runs, because AttackAction sizes unitHitCounts from
		// it.
		ChoiceRapidShotCount();

		base.Play(m, param);

		// This is set after base.Play. A secondary play hits without the 0.3 s lead-in; an isCo011
		// primary play waits 0.3 + 0.5 = 0.8 s.
		delayTime = secondary ? 0f : 0.3f;

		if (isCo011)
		{
			delayTime += 0.5f; // カレン専用処理の場合はさらに+0.5秒
		}

		// Only a unit's primary play runs the caster animation or special caster effect. Secondary
		// plays and non-unit handlers skip it.
		if (!secondary && handler.IsUnit)
		{
			if (isCo005y)
			{
				StartCoroutine(PlayEffectAfterDelayCo005y(handler.AssetId, 0f));
			}
			else if (isCo012)
			{
				StartCoroutine(PlayEffectAfterDelayCo012(handler.AssetId, 0f));
			}
			else
			{
				handler.PlaySkillAnimation(true);
			}
		}

		StartCoroutine(InitPlayAction(model.cid, 0f, 0f));
	}

	/// <summary>アクション前処理</summary>
	protected override void PlayAction(float _param)
	{
		base.PlayAction(0f);
		// addDelay collects the lead time of the ignore-buff and relief-penetration effects, and
		// every hit time in AttackAction adds it. The relief-penetration effect starts 0.1 s after
		// the ignore-buff delay, and its own time is added on top.
		addDelay = IgnoreBuffAction(0f);
		addDelay += ReliefPenetrationAction(addDelay + 0.1f);
		if (isCo013h)
		{
			StartCoroutine(PlayEffectAfterDelayCo013h(handler.AssetId, addDelay));
		}
		AttackAction();
	}

	/// <summary>アタックアクション</summary>
	private void AttackAction()
	{
		// count sets the hit timing. In the homing path it counts every dequeued entry; in the
		// normal path it counts non-empty layers.
		int count = 0;
		int max_layer_count = 0;
		homingSemaphore = 0;
		isEndHomingDerivation = true;
		// homingAttackCount copies the per-target entry counts and multiplies them by nRapid,
		// giving the number of hits each target will take. For example, a target queued twice with
		// nRapid 3 expects 6 hits.
		if (isEnableHoming)
		{
			ReEnqueueForHoming(ref nRapid, model.prm4);
			homingAttackCount = new Dictionary<int, int>(hitCountStacks);
			foreach (int key in hitCountStacks.Keys)
			{
				homingAttackCount[key] *= nRapid;
			}
			addDelay = IgnoreBuffActionForHoming();
			if (HasDerivation)
			{
				// When the skill derives, finishing also waits for HomingDerivationEndWait to set
				// isEndHomingDerivation.
				isEndHomingDerivation = false;
			}
		}

		unitHitCounts = new Dictionary<int, int>[nRapid];
		for (int i = 0; i < unitHitCounts.Length; ++i)
		{
			unitHitCounts[i] = new Dictionary<int, int>(UnityUtility.IntComparer);
		}

		barrierCounts = new Dictionary<int, int>(UnityUtility.IntComparer);
		for (int i = 0; i < queLayer.Length; ++i)
		{
			// ToArray reads the queues without dequeuing them, so the same entries are still there
			// to be scheduled below.
			foreach (StDefData work in queLayer[i].ToArray())
			{
				if (work.defender != null)
				{
					if (!isEnableHoming)
					{
						// Without homing, a defender queued in several cells gets its barrier once
						// per entry; two entries with AbilityBarrier 1 give 2 charges.
						barrierCounts[work.defender.Uid] = UnityUtility.GetValue(barrierCounts, work.defender.Uid) + work.defender.Model.AbilityBarrier;
					}
					else
					{
						barrierCounts[work.defender.Uid] = work.defender.Model.AbilityBarrier;
					}
				}
			}
		}

		// Only a unit caster waits delayTime. Pillars and field objects hit without it.
		float unitDelay = (handler.IsUnit ? delayTime : 0f);
		if (isEnableHoming)
		{
			float late = 0f;
			for (int i = 0; i < queLayer.Length; ++i)
			{
				while (queLayer[i].Count > 0)
				{
					StDefData work = queLayer[i].Dequeue();
					int forceRapid = work.nForceRapid;
					if (forceRapid <= 0)
					{
						forceRapid = 1;
					}
					// Derived entries play no homing effect of their own. Their hit time comes
					// from the derivation formula below.
					if (!work.isDerivation)
					{
						StartCoroutine(PlayEffectAfterDelayHoming(forceRapid, handler.AssetId, unitDelay + addDelay + (count + work.delayIndex) * 0.2f, work));
					}
					// Only entries with a defender are counted. Each such entry's last shot in
					// AttackExecAfterDelay decrements homingSemaphore.
					if (work.defender != null)
					{
						++homingSemaphore;
					}
					// For example, unitDelay 0.3, addDelay 0, count 2 and delayIndex 0 give 0.3 +
					// 0.4 + HOMING_TIME.
					float limit_time = unitDelay + addDelay + (count + work.delayIndex) * 0.2f + HomingEmitter.HOMING_TIME;
					if (work.isDerivation)
					{
						// Derived entries are timed by delayIndex in 0.3 s steps plus 0.2 s per
						// layer, ignoring unitDelay and count. late keeps the latest such time.
						limit_time = addDelay + work.delayIndex * 0.3f + HomingEmitter.HOMING_TIME + i * 0.2f;
						if (limit_time > late)
						{
							late = limit_time;
						}
					}
					// The final flag is true for the last entry of each layer and reaches
					// AttackExecAfterDelay as the awaken-bonus check timing.
					StartCoroutine(AttackExec(work, limit_time, count, queLayer[i].Count == 0));
					if (max_layer_count < work.delayIndex)
					{
						max_layer_count = work.delayIndex;
					}
					++count;
				}
			}

			if (late > 0f)
			{
				// The derivation phase ends nRapid × 0.2 s after the latest derived hit.
				StartCoroutine(HomingDerivationEndWait(late + nRapid * 0.2f));
			}
			else
			{
				isEndHomingDerivation = true;
			}

			// With nothing queued, no shot will ever decrement homingSemaphore, so a timed finish
			// is started instead.
			if (count == 0)
			{
				StartCoroutine(FinishAfterDelay(unitDelay + addDelay + 2 * 0.2f + HomingEmitter.HOMING_TIME));
			}
			return;
		}

		// trapWait is the caster offset added before traps are laid, and isCo011 moves it 0.65 s
		// later.
		float trapWait = delayTime;
		if (isCo011)
		{
			StartCoroutine(PlayEffectAfterDelayCo011(handler.AssetId, unitDelay + addDelay, !IsActiveOptBit(GameUtility.SKILL_OPTBIT_SPECIAL_EFFECT_JUDGE)));
			trapWait = delayTime + 0.65f;
		}

		for (int i = 0; i < queLayer.Length; ++i)
		{
			if (queLayer[i].Count < 1)
			{
				continue;
			}
			while (queLayer[i].Count > 0)
			{
				StDefData work = queLayer[i].Dequeue();
				// Hit times grow by 0.2 s per non-empty layer. For example, unitDelay 0.3,
				// addDelay 0, third non-empty layer (count 2) and delayIndex 0 give 0.7 s.
				float hitTime = addDelay + unitDelay + (count + work.delayIndex) * 0.2f;
				// The layer index i, not count, goes to AttackExec, where each shot's attackLayer
				// becomes i × 10 + shot.
				StartCoroutine(AttackExec(work, hitTime, i));

				if (HasTrapSkill(work.trapModel))
				{
					// 罠は攻撃ヒットの 0.02 秒後に置く
					if (work.isForcePlaceTrap || CanPlaceTrapTarget(handler, work.defender))
					{
						StartCoroutine(SetTrapExec(work, (handler.IsUnit ? trapWait : 0f) + hitTime + 0.02f));
					}
				}

				if (max_layer_count < work.delayIndex)
				{
					max_layer_count = work.delayIndex;
				}
			}
			// count rises only after a non-empty layer, so empty layers add no wait.
			count++;
		}

		// The finish wait also covers the largest delayIndex when it is larger than the number of
		// non-empty layers.
		if (count < max_layer_count)
		{
			count = max_layer_count;
		}

		if (handler.IsUnit || handler.IsHandlerType(SkillHandlerType.SkillPillar))
		{
			bool hasSkill2 = (playUnit != null && playUnit.Skill2 != 0);
			// For example, count 3, nRapid 2, Skill2 set, delayTime 0.3 and addDelay 0 give 1.0 +
			// 1 + 0.3 = 2.3 s.
			float wait = ((count + nRapid) * 0.2f) + (hasSkill2 ? 1f : 0.6f) + delayTime + addDelay;
			if (isCo011)
			{
				// isCo011 always finishes after a fixed 2.2 s, whatever the counts.
				wait = 2.2f;
			}
			StartCoroutine(FinishAfterDelay(wait));
		}
		else
		{
			// Other handlers finish at the time of the last layer's last rapid shot: (count +
			// nRapid - 1) × 0.2 s plus addDelay.
			StartCoroutine(FinishAfterDelay(((count + nRapid - 1) * 0.2f) + addDelay));
		}
	}

	private IEnumerator SetTrapExec(StDefData defData, float delay)
	{
		yield return new WaitForSeconds(delay);

		// The trap is placed only if the caster and the field still exist when the delay ends.
		if (playUnit != null && fieldRoot != null)
		{
			if (IsTrapSetOnly)
			{
				FieldRootController.PlaySeSetTrap();
			}
			fieldRoot.CreateFieldSkill(playUnit, defData.trapModel.prm6, defData.col, defData.row, 0, handler.Stand, true, GameUtility.Attr.Num, 0, null);
		}
	}

	private int GetAttr(StDefData defData)
	{
		int attr = (int)handler.Attr;
		// If the entry has a trap model, only that model's attribute is checked; otherwise the
		// skill's attribute is checked. If the checked model has no attribute, the handler's own
		// attribute is used.
		SkillMasterModel attrModel = (defData.trapModel != null) ? defData.trapModel : model;
		if (HasSkillAttribute(attrModel))
		{
			attr = (int)GetSkillAttribute(attrModel);
		}
		return attr;
	}

	private IEnumerator AttackExec(StDefData defData, float delay, int layer, bool isHomingAwakenBonusChkTiming = false)
	{
		yield return new WaitForSeconds(delay);

		// 罠設置のみのスキルはダメージなし
		if (IsTrapSetOnly)
		{
			yield break;
		}

		int attr = GetAttr(defData);
		bool isLSboot;
		bool isFSboot;
		// Damage is computed once per cell and reused by every rapid shot on that cell.
		Dmg dmg = CalcDamage(defData, out isLSboot, out isFSboot, null, UnityUtility.isSkill(atkType));
		// Pillar damage is scaled by the pillar rate, raised by (1 + item rate) when the item rate
		// is positive. For example, rate 1.5 with item rate 0.2 gives 1.8.
		if (handler.IsHandlerType(SkillHandlerType.SkillPillar))
		{
			double pillarRate = AwakenSkillPillar.GetDmgRate(handler, this);
			double effItemUpRate = AwakenItemEffectUp.EffectUpRate(unitRoot, handler.Stand);
			if (effItemUpRate > 0)
			{
				pillarRate *= (1 + effItemUpRate);
			}
			dmg *= pillarRate;
		}
		if (IsStunType && UnityUtility.isSkill(atkType))
		{
			dmg = new Dmg(CalcStunDamage(ref defData));
		}

		if (defData.defender != null)
		{
			handler.FlashLsFsIcon(isLSboot, isFSboot);
		}

		// Pillar cells are only coloured. No hit or effect follows.
		if (defData.isSkillPillar)
		{
			AwakenSkillPillar.SetSkillPillarFieldItemColor(defData.col, defData.row, (int)handler.Stand, (GameUtility.Attr)attr, SkillPillarFieldItemController.st_actDelayTime);
			yield break;
		}

		int index = (defData.index > 0) ? defData.index : 1;
		UnitController defender = defData.defender;

		//------------------------------------------
		//   誘導しない場合の処理
		//------------------------------------------
		if (!isEnableHoming)
		{
			for (int j = 0; j < nRapid; j++)
			{
				// attackLayer combines layer and shot; for example, layer 2, shot 1 gives 21.
				int attackLayer = layer * 10 + j;
				if (defender == null)
				{
					// 罠強制配置の場合はポインタ処理を演出しない
					if (!defData.isForcePlaceTrap)
					{
						StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, j * 0.2f, attr, IsStunType ? -1 : 0, defData, index, attackLayer));
					}
				}
				else if (model.prm4 < 1 || HasDerivation)
				{
					// With no knock-back (prm4 below 1), or when the skill derives, the shot is a
					// plain hit. isLastShot is true for shot nRapid - 1.
					StartCoroutine(AttackExecAfterDelay(defData, dmg, index, j * 0.2f, j == nRapid - 1, unitHitCounts[j], barrierCounts[defender.Uid] > 0, false, attackLayer));
					// The count drops after every shot, so a defender with N charges has only its
					// first N shots flagged as barrier hits.
					barrierCounts[defender.Uid]--;
				}
				else
				{
					StartCoroutine(KnockBackAfterDelay(defData, dmg, attr, index, j * 0.2f, unitHitCounts[j], barrierCounts[defender.Uid] > 0));
					barrierCounts[defender.Uid]--;
				}
				// フィールドオブジェクト崩し
				if (IsFieldObjBreak(defData.col, defData.row))
				{
					// Field objects start breaking 0.4 s after each shot.
					fieldRoot.StartRemoveFieldObj(defData.col, defData.row, j * 0.2f + 0.4f, 1.0f);
				}
			}
		}
		//------------------------------------------
		//   ホーミング誘導を行う場合の処理
		//------------------------------------------
		else
		{
			if (defender == null)
			{
				if (!defData.isForcePlaceTrap)
				{
					StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, 0f, attr, IsStunType ? -1 : 0, defData, index, 0));
					if (IsFieldObjBreak(defData.col, defData.row))
					{
						fieldRoot.StartRemoveFieldObj(defData.col, defData.row, 0.4f, 1.0f);
					}
				}
			}
			else
			{
				// Homing makes one hit per entry, marked as the last shot so that it releases
				// homingSemaphore, and uses the first shot's hit-count map.
				StartCoroutine(AttackExecAfterDelay(defData, dmg, index, 0f, true, unitHitCounts[0], barrierCounts[defender.Uid] > 0, isHomingAwakenBonusChkTiming, 0));
				barrierCounts[defender.Uid]--;
			}
		}
	}

	/// <summary>
	/// A knock-back hit (prm4: 1 normal, else blow) through the unit root.
	/// </summary>
	private IEnumerator KnockBackAfterDelay(StDefData defData, Dmg dmg, int attr, int index, float delay, Dictionary<int, int> hitCounts, bool isBarrier)
	{
		yield return new WaitForSeconds(delay);

		UnitController defender = defData.defender;
		// hitCount is the defender's hit number within this shot. When IsBarrierBreak is set, -1
		// is passed instead.
		int hitCount = UnityUtility.GetValue(hitCounts, defender.Uid) + 1;
		hitCounts[defender.Uid] = hitCount;
		long hpBefore = defender.Hp;
		bool hadBlock = defender.HasBuff(BuffType.Block) && defender.BlockHp > 0 && hpBefore > 0;

		long totalDmg = unitRoot.AttackKnockBackAction(defender.Uid, defData.dir, unitPos,
			(model.prm4 == 1 ? GameUtility.KnockBackType.Normal : GameUtility.KnockBackType.Blow),
			dmg, handler.StunAtk, GameUtility.DamageType.Val, 1, 0, 0, 0, 0,
			(GameUtility.Attr)attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv,
			atkType, false, GameManager.Instance.CriticalRate, index, null, false, handler, IsStunType,
			IsIgnoreBuff, IsBarrierBreak ? -1 : hitCount, GetEffectLv(model, GameUtility.Size.Normal, defData.isDerivation),
			isBarrier, false, false, model.type == SkillType.Chain, IsReliefPenetration);

		// The damage is not added to the total when a Block buff absorbed the hit completely,
		// which shows as HP unchanged.
		if (!(hadBlock && hpBefore == defender.Hp))
		{
			UpdateTotalDmg(totalDmg, defender);
		}
		AddAttackBySoulAndAwakenBonusChk(index, defData);
	}

	private IEnumerator AttackExecAfterDelay(StDefData defData, Dmg dmg, int index, float delay, bool isLastShot, Dictionary<int, int> hitCounts, bool isBarrier, bool isHomingAwakenBonusChkTiming, int attackLayer)
	{
		yield return new WaitForSeconds(delay);

		int attr = GetAttr(defData);
		UnitController defender = defData.defender;

		if (IsStunType && UnityUtility.isSkill(atkType))
		{
			// スタンは PlayEffectAfterDelay でスタン値として与える
			dmg += (int)StunUpValue;
			// The stun value, raised by StunUpValue, is passed to PlayEffectAfterDelay in place of
			// damage. No damage is dealt on this path.
			StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, 0f, attr, dmg.Val, defData, index, 0));
		}
		else
		{
			int hitCount = UnityUtility.GetValue(hitCounts, defender.Uid) + 1;
			if (isEnableHoming)
			{
				// 誘導中は毎回初撃として数える
				hitCount = 1;
				if (defData.isDerivation)
				{
					StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, 0f, attr, 0, defData, index, attackLayer));
				}
			}
			hitCounts[defender.Uid] = hitCount;

			// With homing, a defender that still has more than one hit to come is marked as
			// receiving a homing attack, and its remaining count drops by one. With 3 expected
			// hits, the first two are marked.
			defender.ReceivingHomingAttack = (isEnableHoming && UnityUtility.GetValue(homingAttackCount, defender.Uid) > 1);
			if (defender.ReceivingHomingAttack)
			{
				--homingAttackCount[defender.Uid];
			}

			long hpBefore = defender.Hp;
			bool hadBlock = defender.HasBuff(BuffType.Block) && defender.BlockHp > 0 && hpBefore > 0;
			Dmg given;
			if (UnityUtility.isSkill(atkType))
			{
				given = defender.ReceiveAttackSkillAttack(dmg, 1, defData.dir, (GameUtility.Attr)attr, handler, index, IsIgnoreBuff, isLastShot,
					IsBarrierBreak ? -1 : hitCount, GetEffectLv(model, GameUtility.Size.Normal, defData.isDerivation), isBarrier,
					isCo011 || isEnableHoming, isEnableHoming, model.type == SkillType.Chain, isHomingAwakenBonusChkTiming, IsReliefPenetration);
			}
			else
			{
				// 近接スキルは回避判定を先に済ませていればその結果に従う
				ReceiveAttackParam prm = defender.ReceiveAttackMeleeSkill(dmg, 1, defData.dir, (GameUtility.Attr)attr, atkType, handler, index, IsIgnoreBuff, isLastShot,
					IsBarrierBreak ? -1 : hitCount, false, isEnableHoming, attackLayer, ColSkill.None, false,
					UnityUtility.GetValue(meleeDodges, defender.Uid, DodgeType.None), IsReliefPenetration);
				given = prm.finalDmg;
			}
			// This is the same Block check as for knock-back hits.
			if (!(hadBlock && hpBefore == defender.Hp))
			{
				UpdateTotalDmg((long)given.Val, defender);
			}
			AddAttackBySoulAndAwakenBonusChk(index, defData);
		}

		// Only a non-stun homing entry's last shot releases the semaphore, 0.2 s after it lands.
		// The skill finishes when none remain and derivation timing has ended.
		if (isLastShot && !IsStunType && isEnableHoming)
		{
			yield return new WaitForSeconds(0.2f);
			--homingSemaphore;
			if (homingSemaphore <= 0 && isEndHomingDerivation)
			{
				Finish(true);
			}
		}
	}

	/// <summary>
	/// Whether the target of a melee skill dodges it. The dodge is judged once per target and
	/// kept, so the hit that follows (ReceiveAttackMeleeSkill) has the same outcome.
	/// </summary>
	public bool IsMeleeSkillDodged(StDefData defData)
	{
		UnitController defender = defData.defender;
		// Non-melee skills (isSkill true) and empty cells never count as dodged.
		if (defender == null || UnityUtility.isSkill(atkType))
		{
			return false;
		}
		DodgeType dodge;
		if (!meleeDodges.TryGetValue(defender.Uid, out dodge))
		{
			// The call uses zero damage only to obtain the dodge result, which is stored so later
			// hits on this target reuse it.
			ReceiveAttackParam prm = defender.ReceiveAttackMeleeSkill(new Dmg(0), 1, defData.dir, (GameUtility.Attr)GetAttr(defData), atkType, handler, defData.index,
				IsIgnoreBuff, false, 1, true, false, 0, ColSkill.None, true);
			// Any result other than Dodge is stored as NotDodge.
			dodge = (prm.isDodged == DodgeType.Dodge) ? DodgeType.Dodge : DodgeType.NotDodge;
			meleeDodges[defender.Uid] = dodge;
		}
		return dodge == DodgeType.Dodge;
	}

	private IEnumerator PlayEffectAfterDelay(int col, int row, float delay, int attr, long stundmg, StDefData defData, int index, int attackLayer)
	{
		yield return new WaitForSeconds(delay);

		// Effects are placed at the cell's default field position.
		Vector2 targetPosition = unitRoot.FiledDefaultPos[col, row];
		// 近接スキルは近接エフェクトのみ
		if (!UnityUtility.isSkill(atkType))
		{
			StartCoroutine(PlayMeleeSkillEffect((GameUtility.Attr)attr, new Vector3(targetPosition.x, targetPosition.y, UnitController.layer1), attackLayer, true));
			yield break;
		}

		// stundmg が正ならスタン付与、負ならスタン表示のみ、0 は通常のポインタ
		GameObject obj = null;
		if (stundmg > 0)
		{
			if (defData.defender != null)
			{
				defData.defender.AddStunWithEffect((int)stundmg, index, true, false, false, (GameUtility.Attr)attr);
				if (playUnit != null)
				{
					playUnit.GetStunDmgUp(true);
				}
			}
		}
		else if (stundmg < 0)
		{
			obj = GameFactory.Instance.CreateEffect(GameEffect.StunDmgSkill);
		}
		else if (!isCo011)
		{
			// isCo011 draws no pointer effect here. Its effect comes from
			// PlayEffectAfterDelayCo011, which AttackAction starts.
			obj = GameFactory.Instance.CreateSkillAtkEffect((GameUtility.Attr)attr, GetEffectLv(model, GameUtility.Size.Normal, defData.isDerivation));
		}

		if (obj != null)
		{
			obj.transform.localPosition = new Vector3(targetPosition.x, targetPosition.y, UnitController.layer1);
			EffectController ec = obj.GetComponent<EffectController>();
			if (ec != null)
			{
				ec.Play();
			}
		}
	}

	private IEnumerator HomingDerivationEndWait(float delay)
	{
		yield return new WaitForSeconds(delay);

		// If every homing entry has already finished, nothing else will call Finish, so it is
		// called here.
		isEndHomingDerivation = true;
		if (homingSemaphore <= 0)
		{
			Finish(true);
		}
	}

	//=========================================================================
	//	選択
	//=========================================================================
	private void PushQueue(int col, int row, int layer, GameUtility.MoveDir dir, int delayIndex = 0, bool isDerivation = false)
	{
		// 派生は同じマスにもう一度当たる
		if (checkFlg[col, row] && !isDerivation)
		{
			return;
		}
		if (!isDerivation)
		{
			// Marking the cell stops a later range action that reaches it again from adding a
			// second entry.
			checkFlg[col, row] = true;
		}

		UnitController ctrl = unitRoot.GetUnitController(col, row);

		// 覚醒スキル柱のマスは柱に当てて色を付ける（ユニットがいればユニットにも当たる）
		if (playUnit != null && !isDerivation && AwakenSkillPillar.IsTargetSkill(model))
		{
			// The pillar entry is queued with its pillar flag set, so AttackExec only colours the
			// cell.
			FieldItemController pillarItem = AwakenItemGenerate.GetAwakenFieldItem(col, row, (int)playUnit.Stand, FieldItemAim.AwkSkillPillar);
			if (pillarItem != null)
			{
				AwakenSkillPillar.AddHitSkillPillar(playUnit, model, atkType, isAwakenSkill, col, row, layer, nRapid, pillarItem.Val);
				queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0, false, delayIndex, model, null, false, 0, GameUtility.CmnDir.None, true));
				if (ctrl == null)
				{
					return;
				}
			}
		}

		// Empty cells are still queued with no defender, so the pointer effect and traps can play
		// there.
		if (ctrl == null)
		{
			queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0, isDerivation, delayIndex, model, null, false, 0, GameUtility.CmnDir.None, false));
			return;
		}

		// A breakable field object adds an extra entry with no defender, so the cell gets the
		// effect and the break in addition to the unit hit.
		if (IsFieldObjBreak(col, row) && fieldRoot.GetFieldObj(col, row) != null)
		{
			queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0, isDerivation, delayIndex, model, null, false, 0, GameUtility.CmnDir.None, false));
		}

		if (handler.IsUnit || handler.IsHandlerType(SkillHandlerType.SkillPillar))
		{
			// Range の 0x40000000 は自分のマスを除く
			if ((Range & 0x40000000) > 0 && ctrl == handler)
			{
				return;
			}
			// Dead, grave, wrong-stand and non-matching units are not hit. If the handler can
			// force traps, an entry with no defender and the force-trap flag keeps the trap on
			// that cell.
			if (ctrl.Dead || ctrl.Grave || IsNotTargetStand(ctrl.Stand)
				|| !GameUtility.IsTargetByTypeAttr(ctrl.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false))
			{
				if (CanForceTrap(handler))
				{
					queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0, isDerivation, delayIndex, model, null, true, 0, GameUtility.CmnDir.None, false));
				}
				return;
			}
		}
		else
		{
			// Non-unit handlers skip such units without keeping a trap entry.
			if (ctrl.Dead || ctrl.Grave
				|| !GameUtility.IsTargetByTypeAttr(ctrl.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false))
			{
				return;
			}
		}

		int index = unitRoot.GetUnitIndex(col, row);
		if (UnityUtility.isLarge(ctrl.Size))
		{
			++index;
		}
		queLayer[layer].Enqueue(new StDefData(ctrl, dir, col, row, index, isDerivation, delayIndex, model, null, CanForceTrap(handler), 0, GameUtility.CmnDir.None, false));

		// hitCountStacks counts entries per defender Uid, which the homing path multiplies by
		// nRapid.
		if (hitCountStacks.ContainsKey(ctrl.Uid))
		{
			++hitCountStacks[ctrl.Uid];
		}
		else
		{
			hitCountStacks[ctrl.Uid] = 1;
		}

		DerivationExec(dir, isDerivation, col, row, layer, ctrl, model.prm4, 0);
	}

	/// <summary>
	/// option is the derivation delay index (0 for the skill's own cells).
	/// </summary>
	private void PreparePushQueue(int c, int r, int layer, GameUtility.MoveDir dir, int option)
	{
		if (!GamePlayManager.IsInArea(c, r))
		{
			return;
		}
		// 空を飛ぶ攻撃（ユニット以外）は当たるユニットのいるマスだけ
		if (handler != null && !handler.IsUnit && !handler.IsHandlerType(SkillHandlerType.SkillPillar))
		{
			UnitController ctrl = unitRoot.GetUnitController(c, r);
			if (ctrl == null || !handler.IsHit(ctrl.Stand, false))
			{
				return;
			}
		}
		// A non-zero option marks the entry as derived and also becomes its delayIndex.
		PushQueue(c, r, layer, dir, option, option != 0);
	}

	//-------------------------------------------------------------------------
	protected override void SelfAction(int col, int row, int option = 0)
	{
		// Single-cell actions queue in layer 1, one cell away. col is the vertical axis (T is col
		// - 1) and row is the horizontal axis (L is row - 1).
		PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, option);
	}
	protected override void TLAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row - 1, 1, GameUtility.MoveDir.TL, option);
	}
	protected override void TAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row, 1, GameUtility.MoveDir.T, option);
	}
	protected override void TRAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row + 1, 1, GameUtility.MoveDir.TR, option);
	}
	protected override void LAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col, row - 1, 1, GameUtility.MoveDir.L, option);
	}
	protected override void RAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col, row + 1, 1, GameUtility.MoveDir.R, option);
	}
	protected override void LBAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row - 1, 1, GameUtility.MoveDir.BL, option);
	}
	protected override void BAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row, 1, GameUtility.MoveDir.B, option);
	}
	protected override void RBAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row + 1, 1, GameUtility.MoveDir.BR, option);
	}
	/// <summary>縦: layer is the distance</summary>
	protected override void VAction(int col, int row, int option = 0)
	{
		// The loop runs while either side is still on the field, and PreparePushQueue drops
		// off-field cells. From col 1, distance 1 reaches cols 0 and 2, and distance 2 reaches
		// only col 3.
		for (int i = 1; col - i >= 0 || col + i < GamePlayManager.F_COL; ++i)
		{
			PreparePushQueue(col - i, row, i, GameUtility.MoveDir.T, option);
			PreparePushQueue(col + i, row, i, GameUtility.MoveDir.B, option);
		}
	}
	/// <summary>横</summary>
	protected override void HAction(int col, int row, int option = 0)
	{
		for (int i = 1; row - i >= 0 || row + i < GamePlayManager.F_ROW; ++i)
		{
			PreparePushQueue(col, row - i, i, GameUtility.MoveDir.L, option);
			PreparePushQueue(col, row + i, i, GameUtility.MoveDir.R, option);
		}
	}
	/// <summary>左三列</summary>
	protected override void HActionL3(int col, int row, int option = 0)
	{
		for (int i = 1; row - i >= 0; ++i)
		{
			PreparePushQueue(col - 1, row - i, i, GameUtility.MoveDir.L, option);
			PreparePushQueue(col, row - i, i, GameUtility.MoveDir.L, option);
			PreparePushQueue(col + 1, row - i, i, GameUtility.MoveDir.L, option);
		}
	}
	/// <summary>右三列</summary>
	protected override void HActionR3(int col, int row, int option = 0)
	{
		for (int i = 1; row + i < GamePlayManager.F_ROW; ++i)
		{
			PreparePushQueue(col - 1, row + i, i, GameUtility.MoveDir.R, option);
			PreparePushQueue(col, row + i, i, GameUtility.MoveDir.R, option);
			PreparePushQueue(col + 1, row + i, i, GameUtility.MoveDir.R, option);
		}
	}
	/// <summary>左一列</summary>
	protected override void HActionL1(int col, int row, int option = 0)
	{
		for (int i = 1; row - i >= 0; ++i)
		{
			// For a unit casting isCo005y, every cell of the row goes into layer 0, so all cells
			// are hit together.
			PreparePushQueue(col, row - i, (handler.IsUnit && isCo005y) ? 0 : i, GameUtility.MoveDir.L, option);
		}
	}
	/// <summary>右一列</summary>
	protected override void HActionR1(int col, int row, int option = 0)
	{
		for (int i = 1; row + i < GamePlayManager.F_ROW; ++i)
		{
			PreparePushQueue(col, row + i, (handler.IsUnit && isCo005y) ? 0 : i, GameUtility.MoveDir.R, option);
		}
	}
	/// <summary>左上／右下</summary>
	protected override void CLAction(int col, int row, int option = 0)
	{
		// Each diagonal loop stops at whichever edge it reaches first.
		for (int i = 1; col - i >= 0 && row - i >= 0; ++i)
		{
			PreparePushQueue(col - i, row - i, i, GameUtility.MoveDir.TL, option);
		}
		for (int i = 1; col + i < GamePlayManager.F_COL && row + i < GamePlayManager.F_ROW; ++i)
		{
			PreparePushQueue(col + i, row + i, i, GameUtility.MoveDir.BR, option);
		}
	}
	/// <summary>右上／左下</summary>
	protected override void CRAction(int col, int row, int option = 0)
	{
		for (int i = 1; col - i >= 0 && row + i < GamePlayManager.F_ROW; ++i)
		{
			PreparePushQueue(col - i, row + i, i, GameUtility.MoveDir.TR, option);
		}
		for (int i = 1; col + i < GamePlayManager.F_COL && row - i >= 0; ++i)
		{
			PreparePushQueue(col + i, row - i, i, GameUtility.MoveDir.BL, option);
		}
	}
	/// <summary>全体: every cell the range mask lets through</summary>
	protected override void AllAction(int col, int row, int option = 0)
	{
		// The base call gets option 0, while the queued cells keep the caller's option.
		base.AllAction(col, row, 0);
		for (int c = 0; c < GamePlayManager.F_COL; ++c)
		{
			for (int r = 0; r < GamePlayManager.F_ROW; ++r)
			{
				// The lambda captures these per-iteration copies rather than the shared for-loop
				// variables.
				int savec = c;
				int saver = r;
				CheckRangeMask(savec, saver, () => {
					PreparePushQueue(savec, saver, 1, GameUtility.MoveDir.None, option);
				});
			}
		}
	}
}
