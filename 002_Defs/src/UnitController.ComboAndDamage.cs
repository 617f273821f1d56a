/*
 * Drives a battle unit's combo count-up, attack queuing and playback, critical-hit rolls and
 * incoming damage. OnCombo and CountUpCombo update the floating attack number from GetComboDmg;
 * OnAttack only enqueues attack stacks, and PlayAttack later stores one stack's fields and starts
 * the attack animation, delayed for counter and cross-counter attacks. Field, trap, gimmick and
 * counter damage are first converted to a flat value and then sent through the ReceiveAttack
 * overloads. Every ReceiveAttack* wrapper builds a ReceiveAttackParam and funnels it into
 * ReceiveAttackCore. The critical chance works on a 0..10000 scale throughout.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
	/// <summary>
	/// Only acts while isOnMove is set: it flattens Root's local z back to 0 and returns the sprite
	/// to its stored unitSpritePosition, so a second call does nothing.
	/// </summary>
	public void OffMove(bool isMoved)
	{
		if (isOnMove)
		{
			isOnMove = false;
			Vector3 localPosition = Root.transform.localPosition;
			Root.transform.localPosition = new Vector3(localPosition.x, localPosition.y, 0f);
			SpriteRoot.transform.localPosition = unitSpritePosition;
		}
	}

	public void OnIntervalAnimation()
	{
		// Interval pulses are skipped while the unit is moving; the field-item display and the 3x3
		// attack arrow grid only animate at rest.
		if (!moving)
		{
			if (fiuShowCtrl != null)
			{
				fiuShowCtrl.SwitchFieldItemUnit();
			}
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					// Arrow slots can be empty, so each null cell of the 3x3 grid is skipped.
					if (!(attackArrow[i, j] == null))
					{
						attackArrow[i, j].OnAnim();
					}
				}
			}
		}
	}

	public void OffAttackArrowAnimation()
	{
		// Unlike OnIntervalAnimation, this stops arrow animations whether or not the unit is
		// moving.
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				if (!(attackArrow[i, j] == null))
				{
					attackArrow[i, j].OffAnim();
				}
			}
		}
	}

	public bool FlashStunningDmgUpIcon(UnitController defender, AttackUnit atkUnit)
	{
		// Fires only for an attack on a stunned defender when the StunningDmgUp leader skill is
		// active in the leader or friend slot; the true result lets the caller know the icon
		// flashed.
		if (atkUnit.isDefenderStunning && (leaderSkillHelper.IsEnable(BuffType.StunningDmgUp, UnitLeaderSkillHelper.Order.Leader) || leaderSkillHelper.IsEnable(BuffType.StunningDmgUp, UnitLeaderSkillHelper.Order.Friend)))
		{
			CheckStunningAttack(true);
			return true;
		}
		return false;
	}

	private void PlayLeaderSkillActiveEffect()
	{
		GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.LeaderSkillActive);
		effectObj.transform.parent = SpriteRoot.transform;
		// Raised 30 units above the sprite and nudged to z -0.05 so the effect draws in front of
		// it.
		effectObj.transform.localPosition = new Vector3(0f, 30f, -0.05f);
		EffectController effect = effectObj.GetComponent<EffectController>();
		effect.Play();
	}

	public void OnCombo(int count, int totalCount, int totalPlusCount, int totalBuffComboCount, int attrs, bool isPlus, UnitHandler m, ushort hkey)
	{
		// Stores the combo handler and key plus the totals; CountUpCombo relies on
		// totalBuffComboNum being set here first.
		comboFinish = m;
		handlerKey = hkey;
		totalComboNum = totalCount;
		totalPlusComboNum = totalPlusCount;
		totalBuffComboNum = totalBuffComboCount;
		isComboAttack = true;
		attrCombo = attrs;
		if (unitAtkText != null)
		{
			// Buff combos are added to the live count, so count 3 with totalBuffComboNum 2 shows
			// the damage for a 5-combo.
			Dmg comboDmg = GetComboDmg(count + totalBuffComboNum, true);
			unitAtkText.CountUp((long)comboDmg.Val);
		}
		PlayComboEffect(isPlus);
		// Restarting the timer and setting the combo flag starts the combo animation, and the idle
		// sprite animation is stopped so the two don't overlap.
		comboAnimationTimer = 0f;
		isAnimation |= isComboAnimation;
		unitSpriteAnimation.Stop();
		AwakenComboCounter.SetComboNum(ComboNum);
	}

	public void CountUpCombo(int count, bool isPlus)
	{
		// Refreshes only the displayed number; unlike OnCombo it leaves combo state, effects and
		// animation untouched.
		if (unitAtkText != null)
		{
			Dmg comboDmg = GetComboDmg(count + totalBuffComboNum, true);
			unitAtkText.CountUp((long)comboDmg.Val);
		}
	}

	private void PlayComboEffect(bool isPlus)
	{
		// Large units get the large variant, and a plus combo swaps in the Plus variant of the
		// same size.
		GameEffect id = ((!UnityUtility.isLarge(Size)) ? GameEffect.Combo : GameEffect.LargeCombo);
		if (isPlus)
		{
			id = ((!UnityUtility.isLarge(Size)) ? GameEffect.ComboPlus : GameEffect.LargeComboPlus);
		}
		GameObject effectObj = GameFactory.Instance.CreateEffect(id);
		effectObj.transform.parent = SpriteRoot.transform;
		effectObj.transform.localPosition = new Vector3(0f, 0f, layer1);
		EffectController effect = effectObj.GetComponent<EffectController>();
		effect.Play();
	}

	public void PlaySkillDamageCounterEffect()
	{
		// Returns without any effect when the DamageSkillCounter buff is absent; otherwise the
		// buff value is converted to a guard value before the overload sees it.
		if (HasBuffWithIgnoreCheck(BuffType.DamageSkillCounter))
		{
			int buffValue = buffHelper.GetValue<int>(BuffType.DamageSkillCounter);
			PlaySkillDamageCounterEffect(UnitBuffHelper.SkillDamageCounterGuardVal(buffValue));
		}
	}

	public void PlayEdgeArmorEffect()
	{
		if (IsEdgeArmor)
		{
			// The armor effect plays only for IsEdgeArmor, while the LS and FS variants instead
			// light the model's leader and friend leader skill flags.
			PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.EdgeArmor), Vector2.zero, 0, layer1);
		}
		if (IsEdgeArmorLS)
		{
			model.IsLeaderSkillOn = true;
		}
		if (IsEdgeArmorFS)
		{
			model.IsFriendLeaderSkillOn = true;
		}
	}

	public void PlaySkillDamageCounterEffect(int val)
	{
		// Throttle: an effect plays only when reflectSkillEffectTimer is zero, and the timer is
		// then set to 0.05 so further hits wait until it is back at zero.
		if (Mathf.Approximately(reflectSkillEffectTimer, 0f))
		{
			reflectSkillEffectTimer = 0.05f;
			// A guard value of zero or less shows the imperfect-guard effect; any positive value
			// shows the perfect guard.
			if (UnitBuffHelper.SkillDamageCounterGuardVal(val) <= 0)
			{
				PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.UnPerfectGuardSkillDmgCounter), Vector2.zero, 0, layer1);
			}
			else
			{
				PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.PerfectGuardSkillDmgCounter), Vector2.zero, 0, layer1);
			}
		}
	}

	public void ShowAtkText(bool isCounter = false)
	{
		// A counter-driven call is ignored unless the unit root is in the combo-counter phase.
		if (isCounter && !AwakenComboCounter.IsComboCounterPhase(unitRoot))
		{
			return;
		}
		// The attack text object is created once under UnitAtkRoot and reused by later calls and
		// by the combo count-up.
		if (unitAtkText == null)
		{
			GameObject textObj = GameFactory.Instance.CreateGameText(GameText.UnitAtk);
			textObj.transform.parent = UnitAtkRoot.transform;
			textObj.transform.localPosition = Vector3.zero;
			unitAtkText = textObj.GetComponent<UnitAtkTextController>();
		}
		unitAtkText.Show((long)Atk.Val, Attr);
	}

	/// <summary>
	/// Queues a new one-item list, so each queued single-target attack keeps its own targets.
	/// </summary>
	public void OnAttack(List<StDefender> targets, GameUtility.MoveDir mDir, GameUtility.AttackType type, UnitHandler m, ushort hKey)
	{
		StAttackData attackData = default(StAttackData);
		attackData.targets = targets;
		attackData.dir = mDir;
		OnAttack(new List<StAttackData> { attackData }, type, m, hKey);
	}

	/// <summary>
	/// Nothing plays here; the stack waits in attackQue until it is taken off and passed to
	/// PlayAttack, so several attacks can be queued in order.
	/// </summary>
	public void OnAttack(List<StAttackData> datas, GameUtility.AttackType type, UnitHandler m, ushort hKey)
	{
		StAttackStack attackStack = default(StAttackStack);
		attackStack.datas = datas;
		attackStack.type = type;
		attackStack.m = m;
		attackStack.hKey = hKey;
		attackQue.Enqueue(attackStack);
	}

	private void PlayAttack(List<StAttackData> datas, GameUtility.AttackType type, UnitHandler m, ushort hKey)
	{
		attacking = true;
		attackDatas = datas;
		attacked = m;
		handlerKey = hKey;
		atkType = type;
		// Only a single-target attack lunges in a direction; with several targets the vector is
		// zero and the unit attacks in place.
		if (datas.Count == 1)
		{
			attackVector = GetAttackVector(datas[0].dir);
		}
		else
		{
			attackVector = Vector3.zero;
		}
		// The idle sprite animation is stopped before the attack animation starts.
		unitSpriteAnimation.Stop();
		if (UnityUtility.isCounter(atkType))
		{
			GameObject textObj = GameFactory.Instance.CreateGameText(GameText.Counter);
			SetText(textObj, Vector2.zero, 0, layer3);
			CounterTextController counterText = textObj.GetComponent<CounterTextController>();
			counterText.Show();
			counterTextStack.Push(counterText);
			// AttackExec is delayed by the counter text's animation time so the banner finishes
			// first; it is pushed on counterTextStack so it can be reached later.
			Invoke("AttackExec", (float)counterText.AnimationTime);
		}
		else if (UnityUtility.isCrossCounter(atkType))
		{
			PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CrossCounter), Vector2.zero, 0, layer1);
			// Cross counters wait a fixed 0.3 seconds after their effect before the attack
			// animation.
			Invoke("AttackExec", 0.3f);
		}
		else if (UnityUtility.isCombo(atkType))
		{
			// In the combo-counter phase the combo counter text animates, but the attack itself
			// still runs at once.
			if (unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter)
			{
				AwkCtrl.ComboCounter.PlayCounterTextAnim();
			}
			AttackExec();
		}
		else
		{
			AttackExec();
		}
	}

	public Vector3 GetAttackVector(GameUtility.MoveDir dir)
	{
		// None returns a zero vector before the table is indexed.
		if (dir == GameUtility.MoveDir.None)
		{
			return Vector3.zero;
		}
		// Both axes use the same pitch, so each diagonal normalizes to about (±0.707, ±0.707) and
		// each straight direction to a unit axis.
		float cellPitch = GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET;
		vec_GetAttackVector[0] = new Vector3(0f - cellPitch, cellPitch, 0f).normalized;
		vec_GetAttackVector[1] = new Vector3(0f, cellPitch, 0f).normalized;
		vec_GetAttackVector[2] = new Vector3(cellPitch, cellPitch, 0f).normalized;
		vec_GetAttackVector[3] = new Vector3(0f - cellPitch, 0f, 0f).normalized;
		vec_GetAttackVector[4] = new Vector3(cellPitch, 0f, 0f).normalized;
		vec_GetAttackVector[5] = new Vector3(0f - cellPitch, 0f - cellPitch, 0f).normalized;
		vec_GetAttackVector[6] = new Vector3(0f, 0f - cellPitch, 0f).normalized;
		vec_GetAttackVector[7] = new Vector3(cellPitch, 0f - cellPitch, 0f).normalized;
		// MoveDir is used directly as the index, so directions 0..7 must follow the table's order:
		// upper-left, up, upper-right, left, right, lower-left, down, lower-right, with positive y
		// as up.
		return vec_GetAttackVector[(int)dir];
	}

	/// <summary>
	/// Called through Invoke by its name string as well as directly, so renaming it breaks delayed
	/// counter attacks.
	/// </summary>
	private void AttackExec()
	{
		attackAnimationTimer = 0f;
		isAnimation |= isAttackAnimation;
	}

	private float GetCriticalRate(bool isCritical)
	{
		// The rate comes from the leader skill helper first; a friend CriticalAtk buff then adds
		// its value as a fraction.
		float criticalRate = leaderSkillHelper.GetCriticalRate(isCritical);
		if (friendBuff != null && friendBuff.HasBuff(FriendBuff.CriticalAtk))
		{
			int val = friendBuff.GetVal(FriendBuff.CriticalAtk);
			// When a leader rate already applies, the friend value is reduced by GameManager's
			// CriticalPercent and floored at 0: leader 0.5, friend 150, CriticalPercent 100 gives
			// 0.5 + 0.5 = 1.0.
			if (criticalRate > 0f)
			{
				val -= GameManager.Instance.CriticalPercent;
				if (val < 0)
				{
					val = 0;
				}
			}
			criticalRate += val / 100f;
		}
		// A result of zero or less falls back to the global CriticalRate.
		if (criticalRate > 0f)
		{
			return criticalRate;
		}
		return GameManager.Instance.CriticalRate;
	}

	private bool IsCritical(UnitController attackTarget)
	{
		// Forced criticals: a challenge floor with a positive criFlg, an AntiIronWall attacker
		// hitting an Invincible target (in battle or when this unit stands as a player), or a
		// knockback add-attack type.
		if (GamePlayManager.Instance.IsChallenge && GamePlayManager.Instance.FloorModel.c_data.criFlg > 0)
		{
			return true;
		}
		if (attackTarget.HasBuff(BuffType.Invincible) && HasAbility(Ability.AntiIronWall) && (GamePlayManager.IsBattle || UnityUtility.isPlayer(Stand)))
		{
			return true;
		}
		if (UnityUtility.isAddKnockback(atkType))
		{
			return true;
		}
		int criticalPercent = GetCriticalPercent();
		// A challenge floor with a negative criFlg skips the roll, so only a percent of 10000 or
		// more counts as critical.
		if (GamePlayManager.Instance.IsChallenge && GamePlayManager.Instance.FloorModel.c_data.criFlg < 0)
		{
			return criticalPercent >= 10000;
		}
		// Percent uses a 0..10000 scale: with 2500, a roll below 2500 is a critical.
		return Mathfx.Range(Mathfx.Rkey.Attacks, 0, 10000) < criticalPercent;
	}

	public int GetCriticalPercent()
	{
		// In a co-op fortress, a large enemy measures its HP against the boss's original HP
		// instead of MaxHp.
		long baseHp = ((!GamePlayManager.Instance.IsCoopFortress || !UnityUtility.isLarge(Size) || !UnityUtility.isEnemy(Stand)) ? MaxHp : GamePlayManager.Instance.FortressBossOrgHp);
		double hpRate = (double)Hp / baseHp;
		int critical = model.Critical;
		// The thresholds are the float values of 0.1, 0.3 and 0.7 widened to double; each HP band
		// adds its own bonus to the model's base critical.
		if (hpRate < 0.10000000149011612)
		{
			critical += criticalHp10to0Rate;
		}
		else if (hpRate < 0.30000001192092896)
		{
			critical += criticalHp30to10Rate;
		}
		else if (hpRate < 0.699999988079071)
		{
			critical += criticalHp70to30Rate;
		}
		else
		{
			critical += criticalHp100to70Rate;
		}
		// Up and down buffs multiply by their value as a percent, so 150 gives x1.5 and 50 halves
		// it; each step truncates to int.
		if (HasBuff(BuffType.CriticalUp))
		{
			critical = (int)(critical * (buffHelper.GetValue<float>(BuffType.CriticalUp) / 100f));
		}
		if (HasBuff(BuffType.CriticalDown))
		{
			critical = (int)(critical * (buffHelper.GetValue<float>(BuffType.CriticalDown) / 100f));
		}
		// The leader skill multiplier applies after the buffs, but before the flat field-item and
		// friend additions.
		critical = (int)(critical * leaderSkillHelper.GetCriticalUpRate());
		if (FieldItem != null && FieldItem.Aim == FieldItemAim.Critical)
		{
			// Item and friend values are whole percents scaled by 100 onto the same scale; a
			// sub-target item gets a third, so Val 3 adds 100, not 300.
			int itemCritical = FieldItem.Val * 100;
			if (FieldItem.SubTarget)
			{
				itemCritical /= 3;
			}
			critical += itemCritical;
		}
		if (friendBuff != null && friendBuff.HasBuff(FriendBuff.Critical))
		{
			int friendCritical = friendBuff.GetVal(FriendBuff.Critical) * 100;
			critical += friendCritical;
		}
		return critical;
	}

	public void ReceiveFieldDamage(FieldObjController ctrl)
	{
		GameUtility.FieldObject id = ctrl.Id;
		// Param1 holds the damage type and Param2 the base value; other field objects leave dmgVal
		// at 0 and play no effect.
		GameUtility.DamageType damageType = (GameUtility.DamageType)ctrl.Param1;
		int param = ctrl.Param2;
		int dmgVal = 0;
		GameObject effectObj = null;
		if (id == GameUtility.FieldObject.PoisonSwamp)
		{
			dmgVal = param;
			effectObj = GameFactory.Instance.CreateBuffTurnEffect(BuffType.Poison);
		}
		else if (id == GameUtility.FieldObject.Lava)
		{
			int param2 = ctrl.Param3;
			// This unit's Uid goes to the controller before LavaDamageTimes is read for the ramp.
			ctrl.UpdateLavaDamageUid(Uid);
			// Lava ramps from Param2 to Param3 over four counted hits; Lerp clamps t at 1.
			// Example: 100 to 500 after 2 hits gives t 0.5 and 300.
			float t = ctrl.LavaDamageTimes / 4f;
			dmgVal = (int)Mathf.Lerp(param, param2, t);
			effectObj = GameFactory.Instance.CreateSkillAtkEffect(GameUtility.Attr.Fire, 2);
		}
		if (effectObj != null)
		{
			EffectController effect = effectObj.GetComponent<EffectController>();
			// The effect is placed on the field object's cell, not on the unit, and only played if
			// it has an EffectController.
			if (effect != null)
			{
				fieldRoot.SetPosOnCell(effectObj, ctrl.Col, ctrl.Row, layer1);
				effect.Play();
			}
		}
		Dmg dmg = new Dmg(dmgVal);
		if (damageType == GameUtility.DamageType.HpPercent)
		{
			// Percent types turn the value into a share of current HP or of the base HP; 10 with
			// 8000 HP deals 800.
			dmg = new Dmg(Hp) * ((long)dmg.Val / 100.0);
		}
		else if (damageType == GameUtility.DamageType.MaxHpPercent)
		{
			long baseHp = ((!GamePlayManager.Instance.IsCoopFortress || !UnityUtility.isLarge(Size) || !UnityUtility.isEnemy(Stand)) ? MaxHp : GamePlayManager.Instance.FortressBossOrgHp);
			dmg = new Dmg(baseHp) * ((long)dmg.Val / 100.0);
		}
		// Zero or negative results are raised to 1, so field damage always lands at least 1.
		if (dmg <= 0)
		{
			dmg = new Dmg(1);
		}
		// PoisonIgnore soul: when its value beats a 0..100 roll, a zero-damage hit is still sent
		// and the soul flashes instead of taking damage.
		if ((id == GameUtility.FieldObject.PoisonSwamp || id == GameUtility.FieldObject.Lava) && soulHelper.IsEnable(UnitSoulHelper.SoulType.PoisonIgnore) && soulHelper.GetValue(UnitSoulHelper.SoulType.PoisonIgnore) > Mathfx.Range(Mathfx.Rkey.Soul, 0, 100))
		{
			ReceiveAttack(new Dmg(0), GameUtility.DamageType.Val, GameUtility.AttackType.DefThroughTrap, GameUtility.MoveDir.None, true);
			FlashSoul(UnitSoulHelper.SoulType.PoisonIgnore, false);
		}
		else
		{
			ReceiveAttackParam receiveAttackParam = ReceiveAttack(dmg, GameUtility.DamageType.Val, GameUtility.AttackType.DefThroughTrap, GameUtility.MoveDir.None, true);
			// The lava ramp advances only when ReceiveAttack reports lava damage was taken;
			// ignored hits leave the counter unchanged.
			if (id == GameUtility.FieldObject.Lava && receiveAttackParam.isReceiveLavaDamage)
			{
				ctrl.IncrementLavaDamageTimes();
			}
		}
	}

	public void ReceiveSkillDamageCounter(Dmg dmg, GameUtility.Attr attr, UnitController unit, GameUtility.Number2 pos, int effectLv, bool withSkillEffect = true, bool isAwakenDefBreak = false, GameUtility.Attr subattr1 = GameUtility.Attr.Fire, int subattrLv1 = 0, GameUtility.Attr subattr2 = GameUtility.Attr.Fire, int subattrLv2 = 0)
	{
		// A missing attribute defaults to Fire only when the skill effect is shown, because the
		// attack effect needs an attribute.
		if (withSkillEffect && UnityUtility.isNone(attr))
		{
			attr = GameUtility.Attr.Fire;
		}
		if (withSkillEffect)
		{
			PlayEffect(GameFactory.Instance.CreateSkillAtkEffect(attr, effectLv), Vector2.zero, 0, layer1);
		}
		int extendParam = 0;
		// Routed through ReceiveAttackSkillReflection as a SkillCounter attack with a single hit.
		ReceiveAttackSkillReflection(dmg, GameUtility.DamageType.Val, 1, GameUtility.AttackType.SkillCounter, GameUtility.MoveDir.None, attr, subattr1, subattrLv1, subattr2, subattrLv2, extendParam, null, true, false, isAwakenDefBreak);
	}

	public void EdgeArmorDamageCounter(Dmg dmg, GameUtility.Attr attr, UnitController unit, GameUtility.Number2 pos, bool withSkillEffect = true, GameUtility.Attr subattr1 = GameUtility.Attr.Fire, int subattrLv1 = 0, GameUtility.Attr subattr2 = GameUtility.Attr.Fire, int subattrLv2 = 0)
	{
		if (withSkillEffect && UnityUtility.isNone(attr))
		{
			attr = GameUtility.Attr.Fire;
		}
		// No effect is played here even when withSkillEffect is true; the flag only decides the
		// Fire default.
		int extendParam = 0;
		ReceiveAttack(dmg, GameUtility.DamageType.Val, 1, GameUtility.AttackType.EdgeArmor, GameUtility.MoveDir.None, attr, subattr1, subattrLv1, subattr2, subattrLv2, extendParam, (ISkillHandler)null, true, true);
	}

	public void ReceiveGimmickDamage(Dmg dmg)
	{
		// Dead and grave units take no gimmick damage, and non-positive damage is raised to 1.
		if (!Dead && !Grave)
		{
			if (dmg <= 0)
			{
				dmg.Val = 1L;
			}
			ReceiveAttack(dmg, GameUtility.DamageType.Val, GameUtility.AttackType.Gimmick, GameUtility.MoveDir.None, true);
		}
	}

	public void ReceiveTrapDamage(GameUtility.DamageType dmgType, Dmg dmg, int param1, UnitController unit, GameUtility.Number2 pos, GameUtility.MoveDir dir)
	{
		// Percent types use the same current-HP and base-HP rules as field damage before the
		// minimum of 1.
		if (dmgType == GameUtility.DamageType.HpPercent)
		{
			dmg = new Dmg(Hp) * ((long)dmg.Val / 100.0);
		}
		if (dmgType == GameUtility.DamageType.MaxHpPercent)
		{
			long baseHp = ((!GamePlayManager.Instance.IsCoopFortress || !UnityUtility.isLarge(Size) || !UnityUtility.isEnemy(Stand)) ? MaxHp : GamePlayManager.Instance.FortressBossOrgHp);
			dmg = new Dmg(baseHp) * ((long)dmg.Val / 100.0);
		}
		if (dmg <= 0)
		{
			dmg = new Dmg(1);
		}
		// Param1 below 3 is plain gimmick damage; 3 and above knock the unit back through the
		// attacker's unit root, as Blow when param1 / 3 is 2 (values 6..8) and Normal otherwise.
		if (param1 < 3)
		{
			ReceiveAttack(dmg, GameUtility.DamageType.Val, GameUtility.AttackType.Gimmick, GameUtility.MoveDir.None, true);
		}
		else
		{
			UnitRootController unitRootController = unit.UnitRoot;
			GameUtility.DamageType dmgType2 = GameUtility.DamageType.Val;
			GameUtility.KnockBackType knockBackType = GameUtility.KnockBackType.Normal;
			int extendParam = 0;
			if (param1 / 3 == 2)
			{
				knockBackType = GameUtility.KnockBackType.Blow;
			}
			unitRootController.AttackKnockBackAction(unit.Uid, dir, pos, knockBackType, dmg, 0, dmgType2, 1, 0, 0, 0, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, GameUtility.AttackType.Gimmick, false, 0f, extendParam, null, true);
		}
		// Runs on both paths, so a trap hit always calls RemoveSleep with the attacker.
		unitRoot.RemoveSleep(unit);
	}

	public void ReceiveFinish()
	{
		// Order matters: combo and total stun are cleared before CheckStun, and the necro
		// break-down runs last.
		ResetCombo();
		totalStun = 0;
		CheckStun();
		unitRoot.NecroBreakDown();
	}

	private void CheckStun()
	{
		// Dead or grave units return before the buff icons are refreshed.
		if (Dead || Grave)
		{
			return;
		}
		// On stun the listed detachable buffs are removed, any charge is cancelled and the skill
		// reset, and a pending targeted skill loses its range display.
		if (model.OnStun())
		{
			for (int i = 0; i < detachBuffs.Length; i++)
			{
				BuffType id = detachBuffs[i];
				if (HasBuff(id))
				{
					buffHelper.Detach(id);
				}
			}
			if (SkillCharging)
			{
				UnsetCharge(true);
				SetSkill();
			}
			if (unitRoot.GameMain.CancelSkill(Uid))
			{
				unitRoot.GameMain.HideTargetSkillRange(Uid);
			}
			SetAttackArrow(true);
			CheckAndHideBlockGauge();
			// Any size other than normal gets the large stun effect, placed under TopEffectRoot.
			GameObject stunEffect = GameFactory.Instance.CreateEffect((!UnityUtility.isNormal(Size)) ? GameEffect.LargeStun : GameEffect.Stun);
			stunEffect.transform.parent = TopEffectRoot.transform;
			stunEffect.transform.localPosition = Vector3.zero;
		}
		RefreshBuffIcon();
	}

	public Dmg ReceiveAttackSkillAttack(Dmg dmg, int atkCnt, GameUtility.MoveDir atkDir, GameUtility.Attr attr, ISkillHandler handler, int index, bool ignoreBuff, bool isLastShot, int skillHitCount, int effectLv, bool isBarrier, bool noHitEffect, bool isHomingDmg, bool isChainSkill, bool isHomingAwakenBonusChkTiming, bool isReliefPenetration)
	{
		// Chain and homing-timing flags are packed as bits into optionVal for ReceiveAttackCore.
		int optionVal = 0;
		if (isChainSkill)
		{
			optionVal |= OPTVAL_IS_CHAIN;
		}
		if (isHomingAwakenBonusChkTiming)
		{
			optionVal |= OPTVAL_IS_HOMING_CHK_TIMING;
		}
		// The constructor takes a long positional list; sub-attributes come from the handler and
		// the global CriticalRate is used, so keep argument order exact when editing.
		return ReceiveAttackCore(new ReceiveAttackParam(dmg, GameUtility.DamageType.Val, atkCnt, 0, 0, 0, 0, attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv, GameUtility.AttackType.Skill, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, index, true, handler, ignoreBuff, isLastShot, skillHitCount, effectLv, isBarrier, noHitEffect, null, false, isHomingDmg, true, optionVal, false, 0, ColSkill.None, false, isReliefPenetration));
	}

	public ReceiveAttackParam ReceiveAttackMeleeSkill(Dmg dmg, int atkCnt, GameUtility.MoveDir atkDir, GameUtility.Attr attr, GameUtility.AttackType _atkType, ISkillHandler handler, int index, bool ignoreBuff, bool isLastShot, int skillHitCount, bool noHitEffect, bool isHomingDmg = false, int attackLayer = 0, ColSkill colSkill = ColSkill.None, bool isCalcDodgeOnly = false, DodgeType _forceDodgeType = DodgeType.None, bool isReliefPenetration = false)
	{
		// Melee-specific fields are set after construction, and the param is returned so callers
		// can read finalDmg and the dodge outcome.
		ReceiveAttackParam receiveAttackParam = new ReceiveAttackParam(dmg, GameUtility.DamageType.Val, atkCnt, 0, 0, 0, 0, attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv, _atkType, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, index, false, handler, ignoreBuff, isLastShot, skillHitCount, 1, false, noHitEffect, null, false, isHomingDmg);
		receiveAttackParam.isMeleeSkill = true;
		receiveAttackParam.attackLayer = attackLayer;
		receiveAttackParam.colSkill = colSkill;
		receiveAttackParam.isCalcDodgeOnly = isCalcDodgeOnly;
		// A forced dodge type is stored in isDodged before ReceiveAttackCore runs.
		receiveAttackParam.isDodged = _forceDodgeType;
		receiveAttackParam.isReliefPenetration = isReliefPenetration;
		receiveAttackParam.finalDmg = ReceiveAttackCore(receiveAttackParam);
		return receiveAttackParam;
	}

	public Dmg ReceiveAttackSkillPartyAttack(Dmg dmg, GameUtility.MoveDir atkDir, GameUtility.Attr attr, ISkillHandler handler, int index, bool ignoreBuff, int skillHitCount, int effectLv, bool isBarrier, bool isChainSkill, bool isReliefPenetration)
	{
		int optionVal = 0;
		if (isChainSkill)
		{
			optionVal |= OPTVAL_IS_CHAIN;
		}
		// Party HP skills always set their bit, count one hit and pass isLastShot as true.
		optionVal |= OPTVAL_IS_PARTY_HP_SKILL;
		return ReceiveAttackCore(new ReceiveAttackParam(dmg, GameUtility.DamageType.Val, 1, 0, 0, 0, 0, attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv, GameUtility.AttackType.Skill, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, index, true, handler, ignoreBuff, true, skillHitCount, effectLv, isBarrier, false, null, false, false, false, optionVal, false, 0, ColSkill.None, false, isReliefPenetration));
	}

	public Dmg ReceiveAttackSkillMovingAttack(Dmg dmg, GameUtility.MoveDir atkDir, GameUtility.Attr attr, ISkillHandler handler, int index, bool ignoreBuff, int skillHitCount, int effectLv, bool isBarrier, bool noHitEffect, bool isChainSkill, bool isReliefPenetration)
	{
		int optionVal = 0;
		if (isChainSkill)
		{
			optionVal |= OPTVAL_IS_CHAIN;
		}
		return ReceiveAttackCore(new ReceiveAttackParam(dmg, GameUtility.DamageType.Val, 1, 0, 0, 0, 0, attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv, GameUtility.AttackType.Skill, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, index, true, handler, ignoreBuff, true, skillHitCount, effectLv, isBarrier, noHitEffect, null, false, false, true, optionVal, false, 0, ColSkill.None, false, isReliefPenetration));
	}

	public Dmg ReceiveAttackSkillGravity(Dmg dmg, GameUtility.MoveDir atkDir, GameUtility.Attr attr, ISkillHandler handler, int index, bool ignoreBuff, bool isReliefPenetration)
	{
		// Gravity attacks carry no sub-attributes and always count as one hit.
		return ReceiveAttackCore(new ReceiveAttackParam(dmg, GameUtility.DamageType.Val, 1, 0, 0, 0, 0, attr, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, GameUtility.AttackType.Gravity, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, index, true, handler, ignoreBuff, true, 1, 1, false, false, null, false, false, false, 0, false, 0, ColSkill.None, false, isReliefPenetration));
	}

	public Dmg ReceiveAttackAddAttack2(Dmg _dmg, GameUtility.DamageType dmgType, GameUtility.AttackType attackType, GameUtility.MoveDir atkDir, GameUtility.Attr attr, GameUtility.Attr sub1Attr, int sub1AttrLv, GameUtility.Attr sub2Attr, int sub2AttrLv, ISkillHandler handler, bool ignoreDodge = false)
	{
		// Unlike the skill wrappers, sub-attributes are passed in explicitly by the caller.
		return ReceiveAttackCore(new ReceiveAttackParam(_dmg, dmgType, 1, 0, 0, 0, 0, attr, sub1Attr, sub1AttrLv, sub2Attr, sub2AttrLv, attackType, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, 0, ignoreDodge, handler));
	}

	public ReceiveAttackParam ReceiveAttack(Dmg _dmg, GameUtility.DamageType dmgType, GameUtility.AttackType attackType, GameUtility.MoveDir atkDir, bool ignoreDodge = false)
	{
		ReceiveAttackParam receiveAttackParam = new ReceiveAttackParam(_dmg, dmgType, 1, 0, 0, 0, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, attackType, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, 0, ignoreDodge);
		// Buff attack types are marked for the awaken kill-bonus judgement.
		if (UnityUtility.isBuff(attackType))
		{
			receiveAttackParam.awakenKillBonusJudge = true;
		}
		// finalDmg is stored on the returned param, so callers such as ReceiveFieldDamage read the
		// result and flags from one object.
		receiveAttackParam.finalDmg = ReceiveAttackCore(receiveAttackParam);
		return receiveAttackParam;
	}

	public Dmg ReceiveAddAttack(Dmg _dmg, GameUtility.DamageType dmgType, GameUtility.AttackType attackType, GameUtility.MoveDir atkDir, ISkillHandler handler, bool ignoreDodge = false)
	{
		// Carries the handler but no attributes, unlike ReceiveAttack with its default handler.
		return ReceiveAttackCore(new ReceiveAttackParam(_dmg, dmgType, 1, 0, 0, 0, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, attackType, atkDir, false, false, GameManager.Instance.CriticalRate, 0, 0, 0, ignoreDodge, handler));
	}

	public Dmg ReceiveAttack(Dmg _dmg, GameUtility.DamageType dmgType, GameUtility.AttackType attackType, GameUtility.MoveDir atkDir, bool isTrample, int index, ISkillHandler handler, bool ignoreDodge = false)
	{
		// The only wrapper that passes isTrample, next to an explicit index and handler.
		return ReceiveAttackCore(new ReceiveAttackParam(_dmg, dmgType, 1, 0, 0, 0, 0, GameUtility.Attr.None, GameUtility.Attr.None, 0, GameUtility.Attr.None, 0, attackType, atkDir, isTrample, false, GameManager.Instance.CriticalRate, 0, 0, index, ignoreDodge, handler));
	}
}
