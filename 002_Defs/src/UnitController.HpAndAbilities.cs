/*
 * Derives a battle unit's HP, block, stun, combo and attack values, and which actions it may take,
 * from the state held on its model. Most figures are built by multiplying a base value by several
 * rates: leader and friend leader skills, Hades counts, friend buffs, field items and multiplayer
 * boosts. Some results are then capped to a per-side maximum. Setters clamp their input before
 * storing it on the model, and most HP, block and stun changes are mirrored to hpGauge. Ability
 * lookups go through HasAbility, which reports nothing once the unit is Dead or in Grave; the
 * WithoutDeadCheck variants skip that gate.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
	/// <summary>
	/// Sums two independent contributions, the leader's and the friend leader's, and each
	/// contribution has two tiers. Slot 3 holds the first-tier HP border and slot 2 its rate; only
	/// when that tier misses are slot 1 (border) and slot 0 (rate) tried. For example, leader
	/// values {10, 50, 30, 25}: if SkillHelper.IsHpAndUnder passes for border 25, the leader adds
	/// 30 and the border 50 is never checked. A border of 0 disables its tier. The out flags report
	/// which side contributed.
	/// </summary>
	public int GetSkillDmgUpRate(out bool isLSboot, out bool isFSboot)
	{
		int rate = 0;
		int hpBorder = 0;
		isLSboot = false;
		isFSboot = false;
		if (leaderSkillHelper.IsEnable(BuffType.SkillDmgType, UnitLeaderSkillHelper.Order.Leader))
		{
			bool lsFirstTierHit = false;
			hpBorder = leaderSkillHelper.GetValue(BuffType.SkillDmgType, 3);
			if (hpBorder > 0 && SkillHelper.IsHpAndUnder(Hp, MaxHp, hpBorder))
			{
				lsFirstTierHit = true;
				rate += leaderSkillHelper.GetValue(BuffType.SkillDmgType, 2);
				isLSboot = true;
			}
			if (!lsFirstTierHit)
			{
				hpBorder = leaderSkillHelper.GetValue(BuffType.SkillDmgType, 1);
				if (hpBorder > 0 && SkillHelper.IsHpAndUnder(Hp, MaxHp, hpBorder))
				{
					rate += leaderSkillHelper.GetValue(BuffType.SkillDmgType, 0);
					isLSboot = true;
				}
			}
		}
		if (leaderSkillHelper.IsEnable(BuffType.SkillDmgType, UnitLeaderSkillHelper.Order.Friend))
		{
			bool fsFirstTierHit = false;
			hpBorder = leaderSkillHelper.GetFValue(BuffType.SkillDmgType, 3);
			if (hpBorder > 0 && SkillHelper.IsHpAndUnder(Hp, MaxHp, hpBorder))
			{
				fsFirstTierHit = true;
				rate += leaderSkillHelper.GetFValue(BuffType.SkillDmgType, 2);
				isFSboot = true;
			}
			if (!fsFirstTierHit)
			{
				hpBorder = leaderSkillHelper.GetFValue(BuffType.SkillDmgType, 1);
				if (hpBorder > 0 && SkillHelper.IsHpAndUnder(Hp, MaxHp, hpBorder))
				{
					rate += leaderSkillHelper.GetFValue(BuffType.SkillDmgType, 0);
					isFSboot = true;
				}
			}
		}
		return rate;
	}

	/// <summary>
	/// Uses the same slot layout and two-tier fallback as GetSkillDmgUpRate for HpDmgSkillUp. Here
	/// Hp is compared against the threshold that SkillHelper.GetHpFromPercent derives from the
	/// border and MaxHp.
	/// </summary>
	public int GetPartyHpSkillDmgUpRate(out bool isLSboot, out bool isFSboot)
	{
		int rate = 0;
		int hpBorder = 0;
		isLSboot = false;
		isFSboot = false;
		if (leaderSkillHelper.IsEnable(BuffType.HpDmgSkillUp, UnitLeaderSkillHelper.Order.Leader))
		{
			bool lsFirstTierHit = false;
			hpBorder = leaderSkillHelper.GetValue(BuffType.HpDmgSkillUp, 3);
			if (hpBorder > 0 && Hp <= SkillHelper.GetHpFromPercent(hpBorder, MaxHp))
			{
				lsFirstTierHit = true;
				rate += leaderSkillHelper.GetValue(BuffType.HpDmgSkillUp, 2);
				isLSboot = true;
			}
			if (!lsFirstTierHit)
			{
				hpBorder = leaderSkillHelper.GetValue(BuffType.HpDmgSkillUp, 1);
				if (hpBorder > 0 && Hp <= SkillHelper.GetHpFromPercent(hpBorder, MaxHp))
				{
					rate += leaderSkillHelper.GetValue(BuffType.HpDmgSkillUp, 0);
					isLSboot = true;
				}
			}
		}
		if (leaderSkillHelper.IsEnable(BuffType.HpDmgSkillUp, UnitLeaderSkillHelper.Order.Friend))
		{
			bool fsFirstTierHit = false;
			hpBorder = leaderSkillHelper.GetFValue(BuffType.HpDmgSkillUp, 3);
			if (hpBorder > 0 && Hp <= SkillHelper.GetHpFromPercent(hpBorder, MaxHp))
			{
				fsFirstTierHit = true;
				rate += leaderSkillHelper.GetFValue(BuffType.HpDmgSkillUp, 2);
				isFSboot = true;
			}
			if (!fsFirstTierHit)
			{
				hpBorder = leaderSkillHelper.GetFValue(BuffType.HpDmgSkillUp, 1);
				if (hpBorder > 0 && Hp <= SkillHelper.GetHpFromPercent(hpBorder, MaxHp))
				{
					rate += leaderSkillHelper.GetFValue(BuffType.HpDmgSkillUp, 0);
					isFSboot = true;
				}
			}
		}
		return rate;
	}

	/// <summary>
	/// Leader and friend revivals have separate counters, and a counter already at zero stays at
	/// zero.
	/// </summary>
	public void RevivalCountDown(bool isFriend)
	{
		if (isFriend)
		{
			if (model.RevivalRemainF > 0)
			{
				model.RevivalRemainF--;
			}
		}
		else if (model.RevivalRemain > 0)
		{
			model.RevivalRemain--;
		}
	}

	/// <summary>
	/// A Revive buff wins and its value is returned as is, without the floor of 1 below. Otherwise
	/// the friend leader skill is checked before the leader's. When slot 0 is nonzero, slot 1 is a
	/// percentage of MaxHp rounded up; otherwise slot 1 is a flat HP amount. For example, MaxHp
	/// 12345 at 30 gives ceil(3703.5) = 3704. The getter also sets the matching leader-skill-on
	/// flag on the model, so each read has a side effect.
	/// </summary>
	public long GetRecoverHpByRevived
	{
		get
		{
			long recoverHp = 0L;
			if (HasReviveBuff)
			{
				return buffHelper.GetValue<int>(BuffType.Revive);
			}
			if (HasReviveFS)
			{
				recoverHp = (long)((leaderSkillHelper.GetFValue(BuffType.AutoRevive, 0) != 0) ? new Dmg(System.Math.Ceiling(MaxHp * (leaderSkillHelper.GetFValue(BuffType.AutoRevive, 1) / 100.0))).Val : ((ObscuredLong)(long)leaderSkillHelper.GetFValue(BuffType.AutoRevive, 1)));
				model.IsFriendLeaderSkillOn = true;
			}
			else if (HasReviveLS)
			{
				recoverHp = (long)((leaderSkillHelper.GetValue(BuffType.AutoRevive, 0) != 0) ? new Dmg(System.Math.Ceiling(MaxHp * (leaderSkillHelper.GetValue(BuffType.AutoRevive, 1) / 100.0))).Val : ((ObscuredLong)(long)leaderSkillHelper.GetValue(BuffType.AutoRevive, 1)));
				model.IsLeaderSkillOn = true;
			}
			if (recoverHp <= 0L)
			{
				recoverHp = 1L;
			}
			return recoverHp;
		}
	}

	/// <summary>
	/// Unlike SkillOK, a unit that is charging a skill may not attack.
	/// </summary>
	public bool AttackOK => !Dead && !Grave && !HasBuff(BuffType.Paralysis) && !IsSleep && !IsStun && !SkillCharging && !IsMultiHpDead;

	public bool SkillOK
	{
		get
		{
			if (Dead || Grave)
			{
				return false;
			}
			// Charging only blocks the skill while ChargeLv is 0 or below; a charged level lets
			// the skill fire.
			if (SkillCharging && Model.ChargeLv <= 0)
			{
				return false;
			}
			if (Model.IsChargeSealed || HasBuff(BuffType.Paralysis) || IsSleep || HasBuff(BuffType.SealSkill))
			{
				return false;
			}
			return !IsStun;
		}
	}

	public bool ChainAddAttackOK => !Dead && !Grave && !HasBuff(BuffType.Paralysis) && !IsSleep && !IsStun && !SkillCharging && !HasBuff(BuffType.SealSkill) && !IsMultiHpDead;

	public bool HasConsciousness => !Dead && !Grave && !IsSleep && !IsStun;

	public bool AwakenSkillOK => HasConsciousness;

	/// <summary>
	/// Besides being conscious and not charging, the unit must actually carry a Counter buff.
	/// </summary>
	public bool CounterOK => !Dead && !Grave && !HasBuff(BuffType.Paralysis) && !IsSleep && HasBuff(BuffType.Counter) && !IsStun && !SkillCharging && !IsMultiHpDead;

	/// <summary>
	/// This check does not look at Dead, Grave, Stun or Paralysis, only at the buff, Sleep and
	/// multi-HP death.
	/// </summary>
	public bool CrossCounterOK => HasBuff(BuffType.CrossCounter) && !IsSleep && !IsMultiHpDead;

	public bool IsEdgeArmor => IsEdgeArmorLS || IsEdgeArmorFS;

	public bool IsEdgeArmorLS => !Dead && !Grave && leaderSkillHelper.IsEnable(BuffType.EdgeArmor, UnitLeaderSkillHelper.Order.Leader);

	public bool IsEdgeArmorFS => !Dead && !Grave && leaderSkillHelper.IsEnable(BuffType.EdgeArmor, UnitLeaderSkillHelper.Order.Friend);

	public bool MoveOK => !Dead && !Grave && !IsStun && !SkillCharging && !IsSleep;

	/// <summary>
	/// Offsets run from -1 to 1, and adding 1 maps them onto indices 0 to 2 of ValidMvRge. A
	/// positive cell means the move is allowed.
	/// </summary>
	public bool CanValidNearMove(int offsetCol, int offsetRow)
	{
		return ValidMvRge[offsetCol + 1, offsetRow + 1] > 0;
	}

	public bool HasCutIn => model.HasCutIn;

	public int Cin => model.Cin;

	public bool IsUseLogoInCutIn(bool isAwakenSkill)
	{
		// These two model Ids skip the logo, but only for their awaken skill cut-in.
		if ((Model.Id == 3004289 || Model.Id == 3004616) && isAwakenSkill)
		{
			return false;
		}
		return true;
	}

	public bool IsSecondSkillCutIn(bool isAwakenSkill)
	{
		// The awaken flag selects the model's first awaken skill; otherwise the current Skill is
		// looked up. An unknown id yields false.
		int skillId = (!isAwakenSkill) ? Skill : Model.AwakenSkill1;
		SkillMasterModel skill = MasterManager.Instance.GetSkill(skillId);
		return skill != null && SkillController.IsCo020rSkill(skill, AssetId);
	}

	public bool IsChargeSkill(bool isAwakenSkill)
	{
		int skillId = (!isAwakenSkill) ? Skill : Model.AwakenSkill1;
		SkillMasterModel skill = MasterManager.Instance.GetSkill(skillId);
		return skill != null && SkillController.IsChargeSkill(skill);
	}

	/// <summary>
	/// Returns 0 for the prm2 values that exclude this bonus. For 3 and 34 the bonus is excluded on
	/// derived hits, for 5 and 36 on non-derived hits, and for 4, 35, 0 and the listed odd values
	/// it is always excluded. Any other prm2 falls through to the leader skill rate against the
	/// defender. The Unity null comparison also treats a destroyed defender as absent.
	/// </summary>
	public int GetTargetAtkRefLSFS(SkillController.StDefData defData, SkillMasterModel skillmodel)
	{
		switch (skillmodel.prm2)
		{
		case 3:
		case 34:
			if (defData.isDerivation)
			{
				return 0;
			}
			break;
		case 4:
		case 35:
			return 0;
		case 5:
		case 36:
			if (!defData.isDerivation)
			{
				return 0;
			}
			break;
		case 0:
		case 9:
		case 11:
		case 13:
		case 15:
		case 17:
		case 19:
		case 21:
		case 23:
		case 25:
		case 27:
		case 29:
		case 31:
			return 0;
		}
		UnitController defender = defData.defender;
		return (!(defender == null)) ? leaderSkillHelper.GetBadStatusTargetRate(defender, this, false) : 0;
	}

	public int GetTargetAtkRefLSFS(UnitController target)
	{
		return leaderSkillHelper.GetBadStatusTargetRate(target, this, false);
	}

	public bool HasUnitAbilityWithoutDeadCheck(int abid, UnitRootController unitRoot = null)
	{
		return HasAbilityWithoutDeadCheck(abid);
	}

	public bool HasUnitAbilityWithoutDeadCheck(ICollection<int> abids, UnitRootController unitRoot = null)
	{
		return HasAbilityWithoutDeadCheck(abids);
	}

	public GameUnitModel Model => model;

	public int Uid => model.Uid;

	public int Id => model.Id;

	public int Lv => model.Lv;

	/// <summary>
	/// The stored value is clamped to MaxHp. Any value of 0 or below calls DoDead on every
	/// assignment before 0 is stored.
	/// </summary>
	public long Hp
	{
		get
		{
			return model.Hp;
		}
		set
		{
			long hp = value;
			if (hp > MaxHp)
			{
				hp = MaxHp;
			}
			if (hp <= 0)
			{
				DoDead(false);
				hp = 0L;
			}
			model.Hp = (int)hp;
		}
	}

	/// <summary>
	/// The gauge is refilled to MaxHp and then damaged by the gap computed from the unclamped
	/// argument. For example, MaxHp 1000 and _hp 700 give a recovery to 1000 followed by 300
	/// damage.
	/// </summary>
	public void SetHP(long _hp)
	{
		long missingHp = MaxHp - _hp;
		Hp = _hp;
		hpGauge.OnRecovery(MaxHp);
		hpGauge.OnDamage(missingHp);
	}

	/// <summary>
	/// A Dead or Grave unit exposes Ability.Empty instead of its real helper.
	/// </summary>
	public UnitAbilityHelper AbilityHelper
	{
		get
		{
			if (Dead || Grave)
			{
				return Ability.Empty;
			}
			return abilityHelper;
		}
	}

	/// <summary>
	/// Reads false while a skill is charging, but the stored flag is kept, so it returns once
	/// charging ends.
	/// </summary>
	private bool DopeRge
	{
		get
		{
			return model.DopeRge && !SkillCharging;
		}
		set
		{
			model.DopeRge = value;
		}
	}

	/// <summary>
	/// Clears the points that drive AbDef, AbDefCutRate and AbStunDef.
	/// </summary>
	public void RemoveAbilityBuff()
	{
		abDefPoint = 0;
	}

	public bool SkillCharging => model.SkillCharging;

	/// <summary>
	/// The leader and friend HP rates only count when above 1.0, and they add rather than multiply.
	/// Hades adds HadesHpUpRate percent per count. Normal-size enemies in multiplayer also take
	/// EnemyBoostHp. For example, base 10000 with leader 1.5, friend 1.2 and 3 Hades counts at 10
	/// gives 10000 × 1.3 × 2.7 = 35100 before the side cap.
	/// </summary>
	public long MaxHp
	{
		get
		{
			double skillHpRate = 0.0;
			if (HpRate > 1.0)
			{
				skillHpRate = HpRate;
			}
			if (HpRateF > 1.0)
			{
				skillHpRate += HpRateF;
			}
			if (skillHpRate < 1.0)
			{
				skillHpRate = 1.0;
			}
			double hadesRate = 1.0;
			if (Model.HadesHpUpRate > 0 && model.HadesCountsTotal > 0)
			{
				hadesRate += (double)Model.HadesHpUpRate * model.HadesCountsTotal / 100.0;
			}
			double boostRate = 1.0;
			if (GamePlayManager.Instance.IsMpMode && UnityUtility.isEnemy(Stand) && UnityUtility.isNormal(Size))
			{
				boostRate = GamePlayManager.Instance.EnemyBoostHp;
			}
			long maxHp = (long)(model.MaxHp * hadesRate * boostRate * HpRateGvm * skillHpRate);
			// The per-side cap applies after every multiplier.
			return System.Math.Min(maxHp, StandMaxHp);
		}
	}

	public void UpdateMaxHpGauge()
	{
		hpGauge.MaxHp = MaxHp;
	}

	private long StandMaxHp => (!UnityUtility.isPlayer(Stand)) ? GameUtility.EnemyMaxHp : GameUtility.PlayerMaxHp;

	/// <summary>
	/// Slot 0 of the leader's HpUp value is a percentage; 150 becomes 1.5.
	/// </summary>
	public double HpRate
	{
		get
		{
			double result = 1.0;
			if (leaderSkillHelper.IsEnable(BuffType.HpUp, UnitLeaderSkillHelper.Order.Leader))
			{
				result = leaderSkillHelper.GetValue<double>(BuffType.HpUp, 0) / 100.0;
			}
			return result;
		}
	}

	/// <summary>
	/// Converts the rate back to an integer percentage, truncating.
	/// </summary>
	public int HpUpRate => (int)(HpRate * 100.0);

	public double HpRateF
	{
		get
		{
			double result = 1.0;
			if (leaderSkillHelper.IsEnable(BuffType.HpUp, UnitLeaderSkillHelper.Order.Friend))
			{
				result = leaderSkillHelper.GetFValue<double>(BuffType.HpUp, 0) / 100.0;
			}
			return result;
		}
	}

	public int HpUpRateF => (int)(HpRateF * 100.0);

	/// <summary>
	/// The friend buff value is a percentage. Without the buff the rate stays at 1.0.
	/// </summary>
	public double HpRateGvm
	{
		get
		{
			double result = 1.0;
			if (friendBuff != null && friendBuff.HasBuff(FriendBuff.Hp))
			{
				int val = friendBuff.GetVal(FriendBuff.Hp);
				result = val / 100.0;
			}
			return result;
		}
	}

	/// <summary>
	/// Multi-HP units keep their block even when Hp reads 0.
	/// </summary>
	public bool HasBlock => (Hp > 0 || IsMultiHp) && HasBuff(BuffType.Block) && BlockHp > 0 && BlockMaxHp > 0;

	public long BlockHp
	{
		get
		{
			return model.BlockHp;
		}
		// Clamps the value into the range from 0 to BlockMaxHp before storing it.
		set
		{
			long blockHp = value;
			if (blockHp > BlockMaxHp)
			{
				blockHp = BlockMaxHp;
			}
			if (blockHp <= 0)
			{
				blockHp = 0L;
			}
			model.BlockHp = (int)blockHp;
		}
	}

	/// <summary>
	/// Capped to the side maximum both when stored and when read.
	/// </summary>
	public long BlockMaxHp
	{
		get
		{
			return System.Math.Min(model.BlockMaxHp, StandMaxHp);
		}
		set
		{
			model.BlockMaxHp = (int)System.Math.Min(value, StandMaxHp);
		}
	}

	/// <summary>
	/// Mirrors SetHP: the block gauge is filled to its maximum, then damaged by the missing amount.
	/// </summary>
	public void SetBlockHP(long _blockHp)
	{
		long missingBlockHp = BlockMaxHp - _blockHp;
		BlockHp = _blockHp;
		hpGauge.OnBlockRecover(BlockMaxHp);
		hpGauge.OnBlockDamage(missingBlockHp);
	}

	/// <summary>
	/// Only clears the block when the buff is already gone, unlike RemoveBlockBuff, which detaches
	/// the buff itself.
	/// </summary>
	private void CheckAndHideBlockGauge()
	{
		if (!HasBuff(BuffType.Block))
		{
			BlockHp = 0L;
			BlockMaxHp = 0L;
			hpGauge.HideBlock(false);
		}
	}

	/// <summary>
	/// The icon refresh and the zeroing of the block values run even when no Block buff was
	/// attached.
	/// </summary>
	private void RemoveBlockBuff(bool withAnimation)
	{
		if (HasBuff(BuffType.Block))
		{
			buffHelper.Detach(BuffType.Block);
		}
		RefreshBuffIcon();
		BlockHp = 0L;
		BlockMaxHp = 0L;
		if (withAnimation)
		{
			StartCoroutine(PlayBlockAnimation(BlockAnimationType.Out));
		}
	}

	public long TotalDmg
	{
		get
		{
			return model.TotalDmg;
		}
		set
		{
			model.TotalDmg = value;
		}
	}

	/// <summary>
	/// The setter only raises the stored value, so it keeps the highest combo received until
	/// ResetMaxCombo.
	/// </summary>
	protected int ReceiveMaxCombo
	{
		get
		{
			return model.ReceiveMaxCombo;
		}
		private set
		{
			if (model.ReceiveMaxCombo <= value)
			{
				model.ReceiveMaxCombo = value;
			}
		}
	}

	protected int ReceiveOneTimeMaxCombo
	{
		get
		{
			return model.ReceiveTurnMaxCombo;
		}
		// Also only raises the value, and only while ChkFlgOnOK is set.
		private set
		{
			if (model.ChkFlgOnOK && model.ReceiveTurnMaxCombo <= value)
			{
				model.ReceiveTurnMaxCombo = value;
			}
		}
	}

	public void ReceiveCombo(int combo, int buffCombo)
	{
		targetIcon.StartComboAction();
		ReceiveMaxCombo = combo + buffCombo;
		ReceiveOneTimeMaxCombo = combo + buffCombo;
	}

	/// <summary>
	/// Passing true clears just the per-turn maximum.
	/// </summary>
	protected void ResetMaxCombo(bool oneTimeOnly = false)
	{
		if (!oneTimeOnly)
		{
			model.ReceiveMaxCombo = 0;
		}
		model.ReceiveTurnMaxCombo = 0;
	}

	/// <summary>
	/// The highest IronWall tier wins and indexes the config's CutCombo array. No tier, or an index
	/// outside the array, gives 0.
	/// </summary>
	private int DmgCutComboCountByIronWall
	{
		get
		{
			int cutIndex = -1;
			if (HasAbility(Ability.IronWall3))
			{
				cutIndex = 2;
			}
			else if (HasAbility(Ability.IronWall2))
			{
				cutIndex = 1;
			}
			else if (HasAbility(Ability.IronWall1))
			{
				cutIndex = 0;
			}
			if (cutIndex >= 0 && cutIndex < Ability.Config.IronWall.CutCombo.Length)
			{
				return Ability.Config.IronWall.CutCombo[cutIndex];
			}
			return 0;
		}
	}

	public void AddStunWithEffect(int val, int index, bool withStunCheck = false, bool forceStun = false, bool byStunBomb = false, GameUtility.Attr attr = GameUtility.Attr.None, bool isSkill = false)
	{
		AddStun(val, withStunCheck, forceStun, byStunBomb, attr, isSkill);
		PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.StunDmgSkill), Vector2.zero, index, layer1);
	}

	/// <summary>
	/// Grave units ignore stun, and forceStun skips Invincible and the soul guard. The soul guard's
	/// value is subtracted before its level is checked, and at max level the stun is dropped
	/// entirely. HyperRegist also drops it, unless it comes from a stun bomb, and instead plays its
	/// effect after 0.25 seconds. The value is floored at 0 before it reaches the model and gauge.
	/// </summary>
	public void AddStun(int val, bool withStunCheck = false, bool forceStun = false, bool byStunBomb = false, GameUtility.Attr attr = GameUtility.Attr.None, bool isSkill = false)
	{
		if (model.Grave)
		{
			return;
		}
		if (!forceStun)
		{
			if (HasBuffWithIgnoreCheck(BuffType.Invincible))
			{
				return;
			}
			val -= soulHelper.GetValue(UnitSoulHelper.SoulType.StunGuardUp);
			if (soulHelper.IsEnable(UnitSoulHelper.SoulType.StunGuardUp))
			{
				FlashSoul(UnitSoulHelper.SoulType.StunGuardUp, true);
			}
			if (soulHelper.IsMaxLv(UnitSoulHelper.SoulType.StunGuardUp))
			{
				return;
			}
		}
		if (!byStunBomb && HasAbility(Ability.HyperRegist))
		{
			BootHyperRegist(0.25f);
			return;
		}
		if (HasAbility(Ability.InvAttrSet) && !isSkill)
		{
			val = (int)calcAbilityInvAttr(this, attr, val);
		}
		if (val < 0)
		{
			val = 0;
		}
		model.Stun += val;
		hpGauge.OnStunDamage(val);
		if (withStunCheck)
		{
			CheckStun();
		}
	}

	/// <summary>
	/// No floor is applied here; the model and gauge receive the raw decrease.
	/// </summary>
	public void DecStun(int val)
	{
		model.Stun -= val;
		hpGauge.OnStunRecover(val);
	}

	/// <summary>
	/// Resets the gauge to the model's StunMax and shows the attack arrow again.
	/// </summary>
	public void FullRecoverStun(bool resetCount = false)
	{
		model.FullRecoverStun(resetCount);
		hpGauge.OnStunRecover(model.StunMax, false);
		hpGauge.SetStunMax(model.StunMax);
		SetAttackArrow(true);
	}

	public bool IsStun => model.IsStun;

	/// <summary>
	/// For example, model StunAtk 40 and AddStunDmg 10 give 50. With a tier-2 ability, StunAtk is
	/// 100, and GiantKiller multiplies that again by its DmgRate.
	/// </summary>
	public int StunAtkWithoutAbility => model.StunAtk + (int)AddStunDmg;

	public int StunAtk => (int)StunAtkImpl;

	public int StunAtkWithGiantKiller => (int)(StunAtkImpl * Ability.Config.GiantKiller.DmgRate);

	private double StunAtkImpl => StunAtkWithoutAbility * StunAtkRate;

	/// <summary>
	/// Either ability family of the same tier gives the same rate, and higher tiers are checked
	/// first.
	/// </summary>
	private double StunAtkRate
	{
		get
		{
			double result = 1.0;
			if (HasAbility(Ability.SurpriseAtk3) || HasAbility(Ability.SpeedMove3))
			{
				return 3.0;
			}
			if (HasAbility(Ability.SurpriseAtk2) || HasAbility(Ability.SpeedMove2))
			{
				return 2.0;
			}
			if (HasAbility(Ability.SurpriseAtk1) || HasAbility(Ability.SpeedMove1))
			{
				return 1.3;
			}
			return result;
		}
	}

	public bool IsLiveHyperRegist => UnityUtility.isLarge(Size) && HasAbility(Ability.HyperRegist) && Model.HyperRegistAbilityHp > 0;

	/// <summary>
	/// Unity's Invoke finds the parameterless overload by name. Because that overload re-checks the
	/// ability, a unit that dies or loses it before the delay ends shows no effect.
	/// </summary>
	public bool BootHyperRegist(float delayTime)
	{
		bool result = HasAbility(Ability.HyperRegist);
		if (result)
		{
			Invoke("BootHyperRegist", delayTime);
		}
		return result;
	}

	private void BootHyperRegist()
	{
		if (HasAbility(Ability.HyperRegist))
		{
			PlayEffectHyperRegist();
		}
	}

	/// <summary>
	/// Knock-back follow-ups never count as giant-killer attacks.
	/// </summary>
	private bool IsGiantKillerAtk(UnitController defender, GameUtility.AttackType atkType)
	{
		return UnityUtility.isLarge(defender.Size) && HasAbility(Ability.GiantKillerSet) && atkType != GameUtility.AttackType.AddKnockBack;
	}

	public bool IsSleep => HasBuff(BuffType.Sleep);

	private bool IsShowSleepEffect
	{
		get
		{
			return isShowSleepEffect;
		}
		// Turning the flag off also destroys any live sleep effect.
		set
		{
			isShowSleepEffect = value;
			if (!isShowSleepEffect && sleepEffect != null)
			{
				GameFactory.Instance.DestroyEffect(sleepEffect);
				sleepEffect = null;
			}
		}
	}

	/// <summary>
	/// Dead and Grave units report no abilities.
	/// </summary>
	public bool HasAbility(int abid)
	{
		return !Dead && !Grave && abilityHelper.IsEnable(abid);
	}

	public bool HasAbility(ICollection<int> abids)
	{
		return !Dead && !Grave && abilityHelper.IsEnableOr(abids);
	}

	public bool HasAbilityWithoutDeadCheck(int abid)
	{
		return abilityHelper.IsEnable(abid);
	}

	public bool HasAbilityWithoutDeadCheck(ICollection<int> abids)
	{
		return abilityHelper.IsEnableOr(abids);
	}

	public bool HasDodgeUpAbility => HasAbility(Ability.DodgeUpSet);

	public bool HasCurseCounterAbi => HasAbility(Ability.CurseCounterSet);

	public bool HasSkillTurnStopCounterAbi => HasAbility(Ability.SkillTurnStopCounterSet);

	public bool HasSleepCounterAbi => HasAbility(Ability.SleepCounterSet);

	public bool HasHpRcvLimitDownCounterAbi => HasAbility(Ability.HpRcvLimitDownCounterSet);

	/// <summary>
	/// The ability ids are checked from highest to lowest, and the first match gives the level. The
	/// check ignores death.
	/// </summary>
	public int KnockBackIgnoreAbilityLevel
	{
		get
		{
			if (HasAbilityWithoutDeadCheck(60))
			{
				return 3;
			}
			if (HasAbilityWithoutDeadCheck(59))
			{
				return 2;
			}
			if (HasAbilityWithoutDeadCheck(58))
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Plays the icon of the same ability that KnockBackIgnoreAbilityLevel would pick.
	/// </summary>
	public void PlayKnockBackIgnoreAnim()
	{
		if (HasAbilityWithoutDeadCheck(60))
		{
			playAnimAbilityIcon(60);
		}
		else if (HasAbilityWithoutDeadCheck(59))
		{
			playAnimAbilityIcon(59);
		}
		else if (HasAbilityWithoutDeadCheck(58))
		{
			playAnimAbilityIcon(58);
		}
	}

	public bool HasBadStateAssalt => leaderSkillHelper.IsEnable(BuffType.BadStatusAtkUp, UnitLeaderSkillHelper.Order.Leader);

	public bool HasBadStateAssaltF => leaderSkillHelper.IsEnable(BuffType.BadStatusAtkUp, UnitLeaderSkillHelper.Order.Friend);

	public int Mtype => model.Mtype;

	public GameUtility.Attr Attr => model.Attr;

	/// <summary>
	/// Large units take their attribute from master data and fall back to Attr when no master entry
	/// exists.
	/// </summary>
	public GameUtility.Attr MasterAttr
	{
		get
		{
			if (UnityUtility.isLarge(Size))
			{
				UnitMasterModel unit = MasterManager.Instance.GetUnit(model.Id);
				if (unit != null)
				{
					return unit.attr;
				}
			}
			return Attr;
		}
	}

	public GameUtility.Attr Sub1Attr => model.Sub1Attr;

	public int Sub1AttrLv => model.Sub1AttrLv;

	public GameUtility.Attr Sub2Attr => model.Sub2Attr;

	public int Sub2AttrLv => model.Sub2AttrLv;

	/// <summary>
	/// Returns one of two shared cached arrays, so each call overwrites what an earlier caller
	/// received. With both levels above 0 it returns the two-slot array; with only one above 0 it
	/// returns the one-slot array. When neither level is above 0 it returns null. The array that is
	/// not returned has its slots reset to None.
	/// </summary>
	public GameUtility.Attr[] SubAttrArray
	{
		get
		{
			if (model.Sub1AttrLv > 0 && model.Sub2AttrLv > 0)
			{
				subAttrAry1[0] = GameUtility.Attr.None;
				subAttrAry2[0] = model.Sub1Attr;
				subAttrAry2[1] = model.Sub2Attr;
				return subAttrAry2;
			}
			if (model.Sub1AttrLv > 0 && model.Sub2AttrLv <= 0)
			{
				subAttrAry1[0] = model.Sub1Attr;
				subAttrAry2[0] = GameUtility.Attr.None;
				subAttrAry2[1] = GameUtility.Attr.None;
				return subAttrAry1;
			}
			if (model.Sub1AttrLv <= 0 && model.Sub2AttrLv > 0)
			{
				subAttrAry1[0] = model.Sub2Attr;
				subAttrAry2[0] = GameUtility.Attr.None;
				subAttrAry2[1] = GameUtility.Attr.None;
				return subAttrAry1;
			}
			return null;
		}
	}

	/// <summary>
	/// Friend comes first, then a large enemy, then leader; anything else gets an empty id.
	/// </summary>
	private string EmblemStringId
	{
		get
		{
			if (Friend)
			{
				return "M";
			}
			if (UnityUtility.isEnemy(Stand) && UnityUtility.isLarge(Size))
			{
				return "B";
			}
			if (Leader)
			{
				return "L";
			}
			return string.Empty;
		}
	}

	public int Cost => model.Cost;

	public int DrainVal => model.AtkDrainCount * Ability.Config.AtkDrain.BaseVal;

	/// <summary>
	/// Attack plus the drain bonus, floored at 1.
	/// </summary>
	public int AtkWithDrained
	{
		get
		{
			int atk = BaseAtk + DrainVal;
			if (atk < 1)
			{
				atk = 1;
			}
			return atk;
		}
	}

	/// <summary>
	/// Hades scaling works as in MaxHp: HadesAtkUpRate percent per count.
	/// </summary>
	public int BaseAtk
	{
		get
		{
			double hadesRate = 1.0;
			if (Model.HadesAtkUpRate > 0 && model.HadesCountsTotal > 0)
			{
				hadesRate += (double)Model.HadesAtkUpRate * model.HadesCountsTotal / 100.0;
			}
			return (int)(model.Atk * hadesRate);
		}
	}

	/// <summary>
	/// When both buffs are present, AtkUp wins; each value is a percentage.
	/// </summary>
	public double AtkBuff
	{
		get
		{
			if (HasBuff(BuffType.AtkUp))
			{
				return buffHelper.GetValue<double>(BuffType.AtkUp) / 100.0;
			}
			if (HasBuff(BuffType.AtkDown))
			{
				return buffHelper.GetValue<double>(BuffType.AtkDown) / 100.0;
			}
			return 1.0;
		}
	}

	/// <summary>
	/// A sub-target receives a third of the bonus above 100 through integer division. For example,
	/// 160 becomes 100 + 60 / 3 = 120, a rate of 1.2. The awaken field item multiplies separately
	/// and applies the effect-up rate again.
	/// </summary>
	public double AtkFItem
	{
		get
		{
			double rate = 1.0;
			if (FieldItem != null && FieldItem.Aim == FieldItemAim.Atk)
			{
				int itemVal = FieldItem.Val;
				if (FieldItem.SubTarget)
				{
					int subBonus = (itemVal - 100) / 3;
					itemVal = 100 + subBonus;
				}
				rate *= itemVal / 100.0;
				double effectUp = AwakenItemEffectUp.EffectUpRate(unitRoot, Stand);
				if (effectUp > 0.0)
				{
					rate *= 1.0 + effectUp;
				}
			}
			if (AwkCtrl != null)
			{
				int awkItemVal = AwkCtrl.ItemGenerate.GetAwakenFieldItemUnitVal(FieldItemAim.AwkAtk);
				if (awkItemVal != 0)
				{
					rate *= awkItemVal / 100.0;
					double awkEffectUp = AwakenItemEffectUp.EffectUpRate(unitRoot, Stand);
					if (awkEffectUp > 0.0)
					{
						rate *= 1.0 + awkEffectUp;
					}
				}
			}
			return rate;
		}
	}

	public double AtkFriendBuff
	{
		get
		{
			if (friendBuff != null && friendBuff.HasBuff(FriendBuff.Atk))
			{
				int val = friendBuff.GetVal(FriendBuff.Atk);
				return val / 100.0;
			}
			return 1.0;
		}
	}

	public double AtkLSkill => leaderSkillHelper.GetAtkRate(this);

	/// <summary>
	/// The base attack is multiplied by the buff, field-item and friend rates. In multiplayer,
	/// players then take the yell and battler bonuses, and enemies take EnemyBoostAtk.
	/// </summary>
	public Dmg Atk
	{
		get
		{
			Dmg dmg = new Dmg(AtkWithDrained);
			dmg *= AtkBuff;
			dmg *= AtkFItem;
			dmg *= AtkFriendBuff;
			if (GamePlayManager.Instance.IsMpMode)
			{
				if (UnityUtility.isPlayer(Stand))
				{
					dmg *= GamePlayManager.Instance.YellAtkUpRate;
					dmg *= GamePlayManager.Instance.GetBattlerBonus(0);
				}
				else if (UnityUtility.isEnemy(Stand))
				{
					dmg *= GamePlayManager.Instance.EnemyBoostAtk;
				}
			}
			dmg.Minimize(1L);
			return dmg;
		}
	}

	public Dmg AtkWithLSkill => Atk * AtkLSkill;

	/// <summary>
	/// Applies the leader skill and the attribute match against the defender's attributes, then
	/// multiplies by the number of attacks.
	/// </summary>
	public Dmg GetExpectDmg(GameUtility.Attr defAttr, GameUtility.Attr defSub1Attr, int defSub1AttrLv, GameUtility.Attr defSub2Attr, int defSub2AttrLv)
	{
		Dmg dmg = AtkWithLSkill;
		dmg = GetAttrDamage(dmg, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv, defAttr, defSub1Attr, defSub1AttrLv, defSub2Attr, defSub2AttrLv);
		return dmg * AtkCnt;
	}

	public int AtkCnt => model.AtkCnt;

	/// <summary>
	/// Both buffs can apply at once: ComboGuard subtracts and ComboWeak adds.
	/// </summary>
	public int BuffComboCnt
	{
		get
		{
			int comboCnt = 0;
			if (HasBuff(BuffType.ComboGuard))
			{
				comboCnt -= buffHelper.GetValue<int>(BuffType.ComboGuard);
			}
			if (HasBuff(BuffType.ComboWeak))
			{
				comboCnt += buffHelper.GetValue<int>(BuffType.ComboWeak);
			}
			return comboCnt;
		}
	}

	/// <summary>
	/// Each rolled count is queued in call order on PlusAtkQue.
	/// </summary>
	public int PrePlusAtkCnt(bool isAwakenArrowAtk)
	{
		int plusAtkCount = GetPlusAtkCount(isAwakenArrowAtk);
		PlusAtkQue.Enqueue(plusAtkCount);
		return plusAtkCount;
	}

	private int GetPlusAtkCount(bool isAwakenArrowAtk)
	{
		// In challenge floors, a positive atk4Flg always grants the extra attacks and a negative
		// one never does; 0 falls through to the roll.
		if (GamePlayManager.Instance.IsChallenge)
		{
			if (GamePlayManager.Instance.FloorModel.c_data.atk4Flg > 0)
			{
				return model.PlusAtkCnt;
			}
			if (GamePlayManager.Instance.FloorModel.c_data.atk4Flg < 0)
			{
				return 0;
			}
		}
		// Awaken arrow attacks always succeed. Otherwise the roll must be below Acp; Acp 30
		// succeeds only for rolls under 30.
		int chance = isAwakenArrowAtk ? 100 : Acp;
		int roll = Mathfx.Range(Mathfx.Rkey.Attacks, 0, 100);
		if (roll >= chance)
		{
			return 0;
		}
		return model.PlusAtkCnt;
	}

	public int Acp
	{
		get
		{
			int acp = model.Acp;
			if (acp < 0)
			{
				acp = 0;
			}
			if (acp > 100)
			{
				acp = 100;
			}
			return acp;
		}
	}

	public int Stun => model.Stun;

	/// <summary>
	/// Each point adds 50 to AbDef and 3 to AbStunDef, and cuts damage by DefUp.DmgCutRate.
	/// </summary>
	private int AbDef => abDefPoint * 50;

	private double AbDefCutRate
	{
		get
		{
			if (abDefPoint == 0)
			{
				return 1.0;
			}
			// Enemies gain no cut from their points outside battle.
			if (UnityUtility.isEnemy(Stand) && !GamePlayManager.IsBattle)
			{
				return 1.0;
			}
			return 1.0 - Ability.Config.DefUp.DmgCutRate * (double)abDefPoint;
		}
	}

	private int AbStunDef => abDefPoint * 3;

	public void AddAbDefPoint(int point)
	{
		abDefPoint += point;
	}

	public TransformVisualType transformHideVisualType => Model.transformHideVisualType;

	public TransformVisualType transformShowVisualType
	{
		get
		{
			return Model.transformShowVisualType;
		}
		set
		{
			Model.transformShowVisualType = value;
		}
	}

	/// <summary>
	/// A sub-target gets a third of the value through integer division, before the effect-up
	/// scaling. For example, 90 becomes 30, and with an effect-up of 0.5 it becomes 45.
	/// </summary>
	public int DefFItem
	{
		get
		{
			int def = 0;
			if (FieldItem != null && FieldItem.Aim == FieldItemAim.Def)
			{
				def = FieldItem.Val;
				if (FieldItem.SubTarget)
				{
					def /= 3;
				}
				double effectUp = AwakenItemEffectUp.EffectUpRate(unitRoot, Stand);
				if (effectUp > 0.0)
				{
					def = (int)(def * (1.0 + effectUp));
				}
			}
			return def;
		}
	}
}
