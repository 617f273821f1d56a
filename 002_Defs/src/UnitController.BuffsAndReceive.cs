using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------
//! ユニット基底クラスコントローラ: buffs and seals, recovery, the receive / dodge / critical
//! animations, the on-hit ability judges, skill use counts and the skill callback.
//----------------------------------------------------------------------
public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
	/// <summary>Number of sides on the board (player and enemy); arrays kept per side use it.</summary>
	public const int STAND_NUM = 2;

	/// <summary>
	/// Clip of the soul boot animation; null plays the animation's default clip.
	/// </summary>
	private const string fAIRLY_SOUL_EFFECT_BOOT = null;

	/// <summary>Gap between status icons under the unit, in local units.</summary>
	private const float BUFF_ICON_SPACE = 22f;

	/// <summary>Status icons on one line before the next line starts.</summary>
	private const int BUFF_ICON_PER_LINE = 6;

	#region Buffs and seals

	/// <summary>
	/// True when the buff is on and its slot is not a seal. Dead units keep their flags, so the
	/// check does not look at life.
	/// </summary>
	public bool HasBuff(BuffType type)
	{
		return model.HasBuff(type);
	}

	/// <summary>
	/// Like HasBuff, but the kinds past End (only flags for detach lists, with no slot of their
	/// own) and out-of-range numbers read as absent instead of failing.
	/// </summary>
	public bool HasBuffFixed(BuffType type)
	{
		int index = (int)type;
		if (index < 0 || index >= (int)BuffType.End)
		{
			return false;
		}
		return model.HasBuff(type);
	}

	/// <summary>
	/// HasBuff, except that while an attack that ignores buffs is being received
	/// (buffHelper.IsBuffIgnore) every buff reads as absent.
	/// </summary>
	public bool HasBuffWithIgnoreCheck(BuffType type)
	{
		return HasBuff(type) && !buffHelper.IsBuffIgnore;
	}

	/// <summary>True when any of the buffs is on.</summary>
	public bool HasBuffOr(BuffType[] types)
	{
		if (types == null)
		{
			return false;
		}
		for (int i = 0; i < types.Length; i++)
		{
			if (HasBuffFixed(types[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>True when the seal slot this buff maps to is sealed.</summary>
	public bool HasSeal(BuffType type)
	{
		return model.HasSeal(type);
	}

	/// <summary>
	/// May the buff be given: not when everything is sealed (EffectSeal) or this buff's slot is
	/// sealed. A refusal pops the seal's icon and plays the seal effect; true lets it through.
	/// </summary>
	public bool CheckSeal(BuffType type)
	{
		if (HasSeal(BuffType.EffectSeal))
		{
			PlayEffectSeal(BuffType.EffectSeal);
			return false;
		}
		if (type != BuffType.EffectSeal && HasSeal(type))
		{
			PlayEffectSeal(type);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Gives a buff, a debuff or (isSeal) a seal. turn is in turns and is kept as half-turns, so
	/// addTurnOffset moves the end by half a turn; a result below 1 never runs out on its own.
	/// A debuff is refused by a matching seal and blocked by a live hyper regist (whose effect
	/// plays). A seal is refused only by the all-effects seal. Block gives block HP of val percent
	/// of the unit's max HP. Returns true when the buff was given.
	/// </summary>
	public bool AttachBuff(int unitId, int skillId, BuffType type, int val, int turn, int opt, int opt2, int addTurnOffset, bool isSeal = false)
	{
		int index = GameUtility.GetBuffTypeIndex(type);
		if (index <= 0 || Dead || Grave)
		{
			return false;
		}

		if (isSeal)
		{
			if (type != BuffType.EffectSeal && HasSeal(BuffType.EffectSeal))
			{
				PlayEffectSeal(BuffType.EffectSeal);
				return false;
			}
		}
		else
		{
			if (!CheckSeal(type))
			{
				return false;
			}
			if (IsDebuff(type) && BootHyperRegist(hpRecoveryAtkUpEffectTime))
			{
				return false;
			}
		}

		buffHelper.Attach(unitId, skillId, type, val, turn, opt, opt2, addTurnOffset, isSeal);

		if (!isSeal && type == BuffType.Block)
		{
			// The block gauge is filled to its new size at once.
			BlockMaxHp = StandMaxHpOf(val);
			BlockHp = BlockMaxHp;
			hpGauge.ShowBlock(BlockHp, BlockMaxHp);
			StartCoroutine(PlayBlockAnimation(BlockAnimationType.In));
		}
		if (!isSeal && type == BuffType.Sleep)
		{
			// A fresh sleep counts its turns from zero and waits for no extra wake-up roll.
			buffHelper.StatusOpt[index] = 0;
			buffHelper.StatusOpt2[index] = 0;
		}

		RefreshBuffIcon();
		SetAttackArrow(true);
		return true;
	}

	private long StandMaxHpOf(int percent)
	{
		long hp = (long)(MaxHp * (percent / 100.0));
		return hp < 1 ? 1 : hp;
	}

	private static bool IsDebuff(BuffType type)
	{
		return SkillController.GetDebuffList().Contains(type);
	}

	/// <summary>Plays the effect of giving this buff on the unit.</summary>
	public void AttachBuffEffect(BuffType type)
	{
		GameObject obj = GameFactory.Instance.CreateBuffEffect(type);
		if (obj == null)
		{
			return;
		}
		PlayEffect(obj, Vector2.zero, 0, layer1);
	}

	/// <summary>
	/// Takes buffs off as a detach skill asks. flags holds one bit per BuffType 0 to 31 (bit n is
	/// BuffType n), flags2 the types 32 to 63 (bit n is 32 + n). optFlags: bit 1 the sp-gauge
	/// keep, bit 2 the turn-start no-count (neither has state of its own in the unit, so they
	/// clear nothing), bit 4 (Constants.Skill.Cid6Prm4.NoneBind) every bind on the arrows, bit 8
	/// (NoneCharge) a charging skill. Only buffs really on are taken off; seals stay. When
	/// something was taken off and onEffect is set, the clear effect plays: the debuff-clear one
	/// when isHealEffect (an ally cleaned), otherwise the buff-clear one.
	/// </summary>
	public void ReceiveDetachBuff(int flags, int optFlags, int flags2, bool isHealEffect, bool onEffect = true)
	{
		if (Dead || Grave)
		{
			return;
		}

		targets_ReceiveDetachBuff.Clear();
		for (int i = 0; i < 32; i++)
		{
			if ((flags & (1 << i)) != 0)
			{
				targets_ReceiveDetachBuff.Add(i);
			}
			if ((flags2 & (1 << i)) != 0)
			{
				targets_ReceiveDetachBuff.Add(i + 32);
			}
		}

		bool detached = false;
		bool hadBlock = HasBuff(BuffType.Block);
		for (int i = 0; i < targets_ReceiveDetachBuff.Count; i++)
		{
			BuffType type = (BuffType)targets_ReceiveDetachBuff[i];
			if (HasBuffFixed(type))
			{
				buffHelper.Detach(type);
				detached = true;
			}
		}

		if ((optFlags & (int)Constants.Skill.Cid6Prm4.NoneBind) != 0 && HasBind)
		{
			Model.ResetBind();
			detached = true;
		}
		if ((optFlags & (int)Constants.Skill.Cid6Prm4.NoneCharge) != 0 && SkillCharging)
		{
			UnsetCharge(true);
			detached = true;
		}

		if (!detached)
		{
			return;
		}

		if (hadBlock)
		{
			CheckAndHideBlockGauge();
		}
		if (!IsSleep)
		{
			IsShowSleepEffect = false;
		}
		RefreshBuffIcon();
		SetAttackArrow(true);

		if (onEffect)
		{
			PlayEffect(GameFactory.Instance.CreateEffect(isHealEffect ? GameEffect.DebuffClear : GameEffect.BuffClear), Vector2.zero, 0, layer1);
		}
	}

	/// <summary>
	/// Rebuilds the status icons under the unit: one per buff or seal that is on (in BuffType
	/// order), the auto skill shown as its icon-only state, then the charge icon while a skill is
	/// charging. Each buff icon shows its turns left.
	/// </summary>
	public void RefreshBuffIcon()
	{
		for (int i = 0; i < buffIconArray.Count; i++)
		{
			GameFactory.Instance.DestroyUnitStatusIcon(buffIconArray[i]);
		}
		buffIconArray.Clear();

		if (Dead || Grave)
		{
			return;
		}

		for (int i = 1; i < (int)BuffType.End; i++)
		{
			BuffType type = (BuffType)i;
			if (type == BuffType.SkillClearForAutoSkills || !model.Status.IsEnable(type))
			{
				continue;
			}
			bool isSeal = model.StatusIsSeal[i];
			BuffTypeOnlyIcon onlyIcon = (!isSeal && (type == BuffType.AutoSkill_Dmg || type == BuffType.AutoSkill_MeleeDmg))
				? BuffTypeOnlyIcon.AutoSkill : BuffTypeOnlyIcon.None;
			AddBuffIcon(type, onlyIcon, isSeal);
		}
		if (SkillCharging)
		{
			AddBuffIcon(BuffType.None, BuffTypeOnlyIcon.Charge, false);
		}
	}

	private void AddBuffIcon(BuffType type, BuffTypeOnlyIcon onlyIcon, bool isSeal)
	{
		GameObject obj = GameFactory.Instance.CreateUnitStatusIcon(type, onlyIcon, isSeal);
		if (obj == null)
		{
			return;
		}
		int n = buffIconArray.Count;
		if (statusIcons != null)
		{
			obj.transform.parent = statusIcons.transform;
		}
		obj.transform.localPosition = new Vector3((n % BUFF_ICON_PER_LINE) * BUFF_ICON_SPACE, -(n / BUFF_ICON_PER_LINE) * BUFF_ICON_SPACE, 0f);
		UnitStatusIconController icon = obj.GetComponent<UnitStatusIconController>();
		if (icon != null)
		{
			icon.SetTurn(buffHelper.GetRefreshCount(type, onlyIcon));
		}
		buffIconArray.Add(obj);
	}

	/// <summary>Element of the unit that cursed this one (kept with the curse).</summary>
	private GameUtility.Attr GetCurseAttr()
	{
		return (GameUtility.Attr)buffHelper.GetOpt2<int>(BuffType.Curse);
	}

	#endregion

	#region Recovery

	/// <summary>
	/// Heals the unit. val is a value, or for HpPercent / MaxHpPercent a percent of the current /
	/// max HP (at least 1). With applyRecoveryLimit, a recovery-limit debuff caps how high HP can
	/// climb: to max HP less its value (opt 0) or less its value in percent of max HP (opt 1).
	/// The heal effect (withEffect), the number and the gauge follow; the healed amount also
	/// feeds the leader skills that raise attack after recovery. fieldItemAim is the field item's
	/// aim when a field item heals (-1 otherwise); a field item heal also flashes the item icon's
	/// side. Dead and buried units are not healed.
	/// </summary>
	public void ReceiveRecovery(Dmg val, GameUtility.DamageType dmgType, bool isFieldItem = false, bool withEffect = true, int fieldItemAim = -1, bool applyRecoveryLimit = true)
	{
		if (Dead || Grave || IsMultiHpDead)
		{
			return;
		}

		long heal = GetRecoveryValue(val, dmgType);
		if (applyRecoveryLimit && HasBuff(BuffType.HpRcvLimitDown))
		{
			long cap = RecoveryLimitHp;
			heal = Math.Min(heal, Math.Max(0L, cap - Hp));
		}

		long before = Hp;
		if (heal > 0)
		{
			Hp = before + heal;
		}
		long healed = Hp - before;

		if (withEffect)
		{
			PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Recovery), Vector2.zero, 0, layer1);
		}
		if (isFieldItem && fieldItemAim >= 0)
		{
			SoundManager.Instance.PlayOneShot(fieldItemGetSE);
		}

		// Several heals in one frame are staggered so their numbers do not overlap.
		float delay = 0.1f * sameFrameHealCount;
		sameFrameHealCount++;
		StartCoroutine(StartReceiveRecoveryAnimation(new Dmg(healed), delay, false));

		AddRecoveredHp(healed, hpRecoveryAtkUpEffectTime);
	}

	/// <summary>The heal in HP that a recovery of val of this kind gives (at least 1 for a share).</summary>
	public long GetRecoveryValue(Dmg val, GameUtility.DamageType dmgType)
	{
		long v = (long)val.Val;
		switch (dmgType)
		{
		case GameUtility.DamageType.HpPercent:
			return Math.Max(1L, (long)(Hp * (v / 100.0)));
		case GameUtility.DamageType.MaxHpPercent:
			return Math.Max(1L, (long)(MaxHp * (v / 100.0)));
		default:
			return v;
		}
	}

	/// <summary>
	/// How high HP may be healed while the recovery-limit debuff is on (MaxHp without it).
	/// </summary>
	public long RecoveryLimitHp
	{
		get
		{
			if (!HasBuff(BuffType.HpRcvLimitDown))
			{
				return MaxHp;
			}
			int value = buffHelper.GetValue<int>(BuffType.HpRcvLimitDown);
			int kind = buffHelper.GetOpt<int>(BuffType.HpRcvLimitDown);
			long down = kind == 0 ? value : (long)(MaxHp * (value / 100.0));
			return Math.Max(1L, MaxHp - down);
		}
	}

	/// <summary>
	/// Shows a heal already made to HP: after the delay the number rises and the gauge fills by
	/// the amount. On resume the gauge snaps instead of animating.
	/// </summary>
	public IEnumerator StartReceiveRecoveryAnimation(Dmg heal, float delayTime, bool isResume)
	{
		if (delayTime > 0f)
		{
			yield return new WaitForSeconds(delayTime);
		}

		long val = (long)heal.Val;
		if (val > 0 && !isResume)
		{
			GameObject obj = GameFactory.Instance.CreateGameText(GameText.Recovery);
			SetText(obj, Vector2.zero, 0, layer3);
			RecoveryTextController text = obj != null ? obj.GetComponent<RecoveryTextController>() : null;
			if (text != null)
			{
				text.Show(val);
			}
		}
		if (hpGauge != null)
		{
			if (isResume)
			{
				hpGauge.SetHpValue(Hp);
			}
			else
			{
				hpGauge.OnRecovery(val);
			}
		}
	}

	/// <summary>Resets what the unit has healed towards the attack-after-recovery leader skills.</summary>
	public void ResetParamHpRecoveryAtkUp()
	{
		model.ResetParamHpRecoveryAtkUp();
	}

	/// <summary>
	/// Counts a heal towards the attack-after-recovery leader skills: any heal while such a skill
	/// (leader or friend) is on starts its attack up for the turns in the skill's first value
	/// (GameUnitModel.HpRecoveryAtkUpLastTurn when none is given), and the skill icons flash after
	/// delayTime.
	/// </summary>
	public void AddRecoveredHp(long hp, float delayTime)
	{
		if (hp <= 0)
		{
			return;
		}
		long total = model.RecoveredHp + hp;
		model.RecoveredHp = total > int.MaxValue ? int.MaxValue : (int)total;

		bool ls = false;
		bool fs = false;
		if (leaderSkillHelper.IsEnable(BuffType.HpRecoveryAtkUp, UnitLeaderSkillHelper.Order.Leader))
		{
			int turn = leaderSkillHelper.GetValue(BuffType.HpRecoveryAtkUp, 0);
			model.HpRecoveryAtkUpTurnLS = turn > 0 ? turn : GameUnitModel.HpRecoveryAtkUpLastTurn;
			ls = true;
		}
		if (leaderSkillHelper.IsEnable(BuffType.HpRecoveryAtkUp, UnitLeaderSkillHelper.Order.Friend))
		{
			int turn = leaderSkillHelper.GetFValue(BuffType.HpRecoveryAtkUp, 0);
			model.HpRecoveryAtkUpTurnFS = turn > 0 ? turn : GameUnitModel.HpRecoveryAtkUpLastTurn;
			fs = true;
		}
		if (ls || fs)
		{
			StartCoroutine(FlashLsFsIconAfter(delayTime, ls, fs));
		}
	}

	private IEnumerator FlashLsFsIconAfter(float delayTime, bool ls, bool fs)
	{
		if (delayTime > 0f)
		{
			yield return new WaitForSeconds(delayTime);
		}
		FlashLsFsIcon(ls, fs);
	}

	#endregion

	#region Skill use counts

	/// <summary>True when the skill can only be used a limited number of times.</summary>
	public bool HasCountLimitSkill(SkillMasterModel skill)
	{
		return skill != null && skill.useLimit > 0;
	}

	/// <summary>
	/// True while a count-limited skill still has a use left (an unlimited skill always can);
	/// isAwakenSkill counts the awaken skill's uses instead of the normal skill's.
	/// </summary>
	public bool CanCountLimitSkill(SkillMasterModel skill, bool isAwakenSkill = false)
	{
		if (!HasCountLimitSkill(skill))
		{
			return true;
		}
		int used = isAwakenSkill ? model.AwakenSkillUseCount : model.SkillUseCount;
		return used < skill.useLimit;
	}

	/// <summary>Uses of the normal skill left; -1 when it has no limit (or no master).</summary>
	public int SkillRestUseCount
	{
		get
		{
			SkillMasterModel skill = UnityUtility.isNormal(model.Size) ? MasterManager.Instance.GetSkill(model.Skill) : MasterManager.Instance.GetLargeSkill(model.Skill);
			if (skill != null && skill.useLimit > 0)
			{
				int count = skill.useLimit - model.SkillUseCount;
				return count <= 0 ? 0 : count;
			}
			return -1;
		}
	}

	/// <summary>Uses of the awaken skill left; -1 when unlimited, and always for large units.</summary>
	public int AwakenSkillRestUseCount
	{
		get
		{
			if (UnityUtility.isNotNormal(model.Size))
			{
				return -1;
			}
			SkillMasterModel skill = MasterManager.Instance.GetSkill(model.AwakenSkill1);
			if (skill != null && skill.useLimit > 0)
			{
				int count = skill.useLimit - model.AwakenSkillUseCount;
				return count <= 0 ? 0 : count;
			}
			return -1;
		}
	}

	/// <summary>
	/// Shows on the side's awaken gauge whether an awaken skill waits in the chain (its points
	/// already taken).
	/// </summary>
	public void SetMsgToTpByAwakenChain(bool isReady)
	{
		AwakenPtController apt = UnityUtility.isPlayer(Stand) ? GamePlayManager.Instance.playerAwakenPt : GamePlayManager.Instance.enemyAwakenPt;
		if (apt != null)
		{
			apt.SetAwakenChainReadyState(isReady);
		}
	}

	/// <summary>
	/// Makes the skill ready at once (skill point 0), as a skill that starts charged does on the
	/// first turn or after an awakening. On resume the point is set without the effect.
	/// </summary>
	public void FirstSkillMaxBoost(bool isResume, bool withEffect)
	{
		if (!model.HasSkill() || SkillCharging || SkillPoint <= 0)
		{
			return;
		}
		if (isResume)
		{
			SkillPoint = 0;
			return;
		}
		AddSkillTurn(-SkillPoint, !withEffect);
	}

	/// <summary>
	/// Called by each skill controller when its part of the skill has played. While parts remain
	/// the next (secondary) part plays; after the last one a charge the skill replaced is let go,
	/// and the caller of OnSkill is told. (SkillController.Play counts the use.)
	/// </summary>
	public void SkillCallBack(int[] param)
	{
		if (skillSemapho > 0)
		{
			skillSemapho--;
		}
		if (skillSemapho > 0)
		{
			SecondarySkillPlay();
			return;
		}

		if (needDetachCharge)
		{
			needDetachCharge = false;
			UnsetCharge(false);
		}
		doingAwakenSkill = false;
		doingAutoSkill = false;
		usedSkill = false;

		if (skillFinish != null)
		{
			HideMsg();
			Action<UnitController> finished = skillFinish;
			skillFinish = null;
			finished(this);
		}
	}

	#endregion

	#region Binds

	/// <summary>
	/// Binds arrows for turn turns: shortMask and longMask hold one bit per arrow, bit y * 3 + x
	/// for the arrow at [y, x] (as the arrows are laid out), shortMask for arrows of one cell and
	/// longMask for longer ones. The mask is as seen from the player's side; an enemy's is
	/// mirrored. A seal, or a live hyper regist, refuses the bind.
	/// </summary>
	public void BindArrow(int shortMask, int longMask, int turn)
	{
		if (Dead || Grave || turn <= 0)
		{
			return;
		}
		if (BootHyperRegist(hpRecoveryAtkUpEffectTime))
		{
			return;
		}

		int[,] shortRge = new int[3, 3];
		int[,] longRge = new int[3, 3];
		bool any = false;
		for (int y = 0; y < 3; y++)
		{
			for (int x = 0; x < 3; x++)
			{
				int bit = 1 << (y * 3 + x);
				if ((shortMask & bit) != 0)
				{
					shortRge[y, x] = turn * 2;
					any = true;
				}
				if ((longMask & bit) != 0)
				{
					longRge[y, x] = turn * 2;
					any = true;
				}
			}
		}
		if (!any)
		{
			return;
		}
		Model.AddBindRge(shortRge);
		Model.AddLongBindRge(longRge);

		PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.BindArrow), Vector2.zero, 0, layer1);
		RefreshBuffIcon();
		SetAttackArrow(true);
	}

	/// <summary>Shortens every bind by halfTurns half-turns (two a turn); a bind reaching 0 is gone.</summary>
	public void DecBindArrow(int halfTurns)
	{
		if (halfTurns <= 0 || !HasBind)
		{
			return;
		}
		for (int y = 0; y < 3; y++)
		{
			for (int x = 0; x < 3; x++)
			{
				BindRge[y, x] = Math.Max(0, BindRge[y, x] - halfTurns);
				LongBindRge[y, x] = Math.Max(0, LongBindRge[y, x] - halfTurns);
			}
		}
		SetAttackArrow(true);
	}

	/// <summary>
	/// Puts the turn-down effect on every bound arrow and adds the effects to the list (the caller
	/// destroys them); it must run before DecBindArrow while the binds still show.
	/// </summary>
	public void ShowDecBindArrowEffect(List<EffectController> effects)
	{
		if (effects == null || Dead || Grave)
		{
			return;
		}
		for (int y = 0; y < 3; y++)
		{
			for (int x = 0; x < 3; x++)
			{
				AttackArrowController arrow = attackArrow[y, x];
				if (arrow == null || GetArrowBind(x, y) <= 0)
				{
					continue;
				}
				EffectController ec = CreateDecBuffEffect(arrow.gameObject);
				if (ec != null)
				{
					effects.Add(ec);
				}
			}
		}
	}

	#endregion

	#region Edge armour

	/// <summary>
	/// Marks the units the edge armour will strike back: each living target blinks red for
	/// time seconds.
	/// </summary>
	public void ShowEdgeArmorTarget(float time)
	{
		foreach (KeyValuePair<int, SkillCounterData> pair in EdgeArmorDic)
		{
			UnitController target = unitRoot.GetUnitController(pair.Key);
			if (target != null && !target.Dead && !target.Grave)
			{
				target.StartCoroutine(target.BlinkColor(new Color(1f, 0.4f, 0.4f), time));
			}
		}
	}

	private IEnumerator BlinkColor(Color color, float time)
	{
		SetColor(color);
		if (time > 0f)
		{
			yield return new WaitForSeconds(time);
		}
		SetColor(Color.white);
	}

	#endregion

	#region Hyper regist

	/// <summary>
	/// Plays the hyper regist wall on the unit, at most once a frame; the wall shows how much of
	/// it is left (three stages).
	/// </summary>
	protected void PlayEffectHyperRegist()
	{
		if (isPlayingHyperRegistEffect)
		{
			return;
		}
		isPlayingHyperRegistEffect = true;

		double rest = MaxHp > 0 ? (double)Model.HyperRegistAbilityHp / MaxHp : 0.0;
		GameEffect e = rest > 2.0 / 3.0 ? GameEffect.HyperRegist01 : (rest > 1.0 / 3.0 ? GameEffect.HyperRegist02 : GameEffect.HyperRegist03);
		GameObject obj = GameFactory.Instance.CreateEffect(e);
		if (obj != null)
		{
			obj.transform.localScale = Vector3.one * Ability.Config.HyperRegist.EmScale * (4.0f / GamePlayManager.F_ROW);
		}
		PlayEffect(obj, Vector2.zero, 0, layer1);
	}

	/// <summary>Plays the hyper regist wall breaking.</summary>
	protected void PlayEffectHyperRegistBroken()
	{
		GameObject obj = GameFactory.Instance.CreateEffect(GameEffect.HyperRegistBroken);
		if (obj != null)
		{
			obj.transform.localScale = Vector3.one * Ability.Config.HyperRegist.EmScale * (4.0f / GamePlayManager.F_ROW);
		}
		PlayEffect(obj, Vector2.zero, 0, layer1);
	}

	#endregion

	#region Receiving attacks

	/// <summary>
	/// Multiplies every damage track by rate (the same track may be passed more than once).
	/// </summary>
	private static void SetMulDamage(ref Dmg a, ref Dmg b, ref Dmg c, ref Dmg d, ref Dmg e, ref Dmg f, double rate)
	{
		a *= rate;
		b *= rate;
		c *= rate;
		d *= rate;
		e *= rate;
		f *= rate;
	}

	/// <summary>
	/// Chance in percent (0 to 100) that the unit dodges a hit: its dodge ability, dodge buffs and
	/// debuffs, the leader skills' dodge values and rate, a dodge field item, plus addRate.
	/// </summary>
	public int GetDodgePercent(int addRate)
	{
		int rate = DodgeUpRate + addRate;
		if (HasBuff(BuffType.DodgeUp))
		{
			rate += buffHelper.GetValue<int>(BuffType.DodgeUp);
		}
		if (HasBuff(BuffType.DodgeInc))
		{
			rate += buffHelper.GetValue<int>(BuffType.DodgeInc);
		}
		if (HasBuff(BuffType.DodgeDown))
		{
			rate -= buffHelper.GetValue<int>(BuffType.DodgeDown);
		}
		if (HasBuff(BuffType.DodgeDec))
		{
			rate -= buffHelper.GetValue<int>(BuffType.DodgeDec);
		}
		rate += leaderSkillHelper.GetDodgeIncValue(false) + leaderSkillHelper.GetDodgeIncValue(true);
		rate -= leaderSkillHelper.GetDodgeDecValue(false) + leaderSkillHelper.GetDodgeDecValue(true);
		if (FieldItem != null && FieldItem.Aim == FieldItemAim.Dodge)
		{
			rate += FieldItem.SubTarget ? FieldItem.Val / 3 : FieldItem.Val;
		}
		rate = (int)(rate * leaderSkillHelper.GetDodgeRate());
		return Mathf.Clamp(rate, 0, 100);
	}

	/// <summary>
	/// Rolls whether the unit dodges a hit of this damage. Nothing to dodge (no damage) and a
	/// unit that cannot act never dodge.
	/// </summary>
	public bool IsDodge(long dmg)
	{
		if (dmg <= 0 || Dead || Grave || IsStun || IsSleep || SkillCharging)
		{
			return false;
		}
		int percent = GetDodgePercent(0);
		if (percent <= 0)
		{
			return false;
		}
		return Mathfx.Range(Mathfx.Rkey.Attacks, 0, 100) < percent;
	}

	/// <summary>
	/// The dodge: the "dodge" text, the unit stepping aside (to the right, or as dir says) and
	/// back, and for a melee skill its hit effect without the hit.
	/// </summary>
	private void StartDodgeAnimation(GameUtility.MoveDir atkDir, UnitController attacker, bool isMeleeSkill, ISkillHandler handler, int attackLayer, int index, GameUtility.MoveDir dir)
	{
		isReadyAnimation = false;

		GameObject obj = GameFactory.Instance.CreateGameText(GameText.Dodge);
		SetText(obj, Vector2.zero, index, layer3);
		DodgeTextController text = obj != null ? obj.GetComponent<DodgeTextController>() : null;
		if (text != null)
		{
			text.Show();
		}

		if (isMeleeSkill && attacker != null)
		{
			PlayMeleeSkillEffect(attacker.Attr, index, attackLayer, false);
		}

		// The unit steps away from the attacker: across the attack's direction when it has one,
		// else to the given side.
		Vector3 v;
		switch (dir)
		{
		case GameUtility.MoveDir.L: v = Vector3.left; break;
		case GameUtility.MoveDir.T: v = Vector3.up; break;
		case GameUtility.MoveDir.B: v = Vector3.down; break;
		default: v = Vector3.right; break;
		}
		if (atkDir == GameUtility.MoveDir.T || atkDir == GameUtility.MoveDir.B)
		{
			v = (dir == GameUtility.MoveDir.L) ? Vector3.left : Vector3.right;
		}
		dodgeVector = v;
		dodgeAnimationTimer = 0f;
		unitSpriteAnimation.Stop();
		isAnimation |= isDodgeAnimation;
	}

	/// <summary>
	/// Shows one received hit after delayTime: the damage number (ready to pop when the hit effect
	/// plays), the combo count on a combo, the unit rocking back, and the hit effect queued with
	/// its sound. dmg, dmgWithCritical and dmgWithAttr are the raw, critical and final figures;
	/// isNoDamage (an invincible or blocked hit) shows no rock. A homing hit shows at the unit's
	/// own cell.
	/// </summary>
	public IEnumerator StartReceiveAnimation(long dmg, long dmgWithCritical, long dmgWithAttr, GameUtility.Attr attr, GameUtility.Affinity aff, Vector2 addPos, GameUtility.AttackType atkType, int comboNum, int plusComboNum, int buffComboNum, bool isComboEnd, bool isTrample, bool isCritical, float criticalRotAngle, int index, StAttackEffect effect, float delayTime, bool isNoDamage, bool isHoming)
	{
		if (delayTime > 0f)
		{
			yield return new WaitForSeconds(delayTime);
		}
		isReadyAnimation = false;
		int at = isHoming ? 0 : index;

		DamageTextController text = null;
		GameObject obj = GameFactory.Instance.CreateGameText(GameText.Damage);
		if (obj != null)
		{
			SetText(obj, addPos, at, layer3);
			text = obj.GetComponent<DamageTextController>();
			// Numbers drift to alternate sides, hit after hit.
			dmgTxtDir = (dmgTxtDir == GameUtility.Dir.Right) ? GameUtility.Dir.Left : GameUtility.Dir.Right;
			if (text != null)
			{
				text.Setup(dmg, dmgWithCritical, dmgWithAttr, dmgTxtDir, atkType, aff, isCritical, Size);
			}
		}

		if (UnityUtility.isCombo(atkType) && comboNum > 0)
		{
			comboDataList.Add(new StComboData
			{
				comboNum = comboNum,
				plusComboNum = plusComboNum > 0 ? plusComboNum : 0,
				buffCombo = buffComboNum,
				isLastCombo = isComboEnd,
				index = at,
			});
		}

		if (!isNoDamage && !isTrample)
		{
			// A critical rocks the unit further: the tilt angle doubles for a critical.
			receiveQue.Enqueue(new StReceiveData(receiveMoveLength * (criticalRotAngle / 10f)));
		}

		effect.dmgWithAttr = dmgWithAttr;
		effect.damageText = text;
		effect.isPlaySE = effect.atkEffect != null || !isNoDamage;
		attackEffectIndex = isCritical ? 1 : 0;
		atkEffectQueue.Enqueue(effect);
	}

	/// <summary>
	/// Pops the damage number of a hit whose effect plays now, and moves the gauges: the HP gauge
	/// by the damage taken and the block gauge by what the block took.
	/// </summary>
	private void ShowDamageText(long dmgWithAttr, DamageTextController damageText, long blockedDamage)
	{
		if (damageText != null)
		{
			damageText.Show();
		}
		if (hpGauge == null)
		{
			return;
		}
		if (blockedDamage > 0)
		{
			hpGauge.OnBlockDamage(blockedDamage);
		}
		if (dmgWithAttr > 0)
		{
			hpGauge.OnDamage(dmgWithAttr);
		}
	}

	/// <summary>The critical: its text over the unit and its flash effect.</summary>
	private void StartCriticalAnimation(ISkillHandler handler)
	{
		GameObject obj = GameFactory.Instance.CreateGameText(GameText.Critical);
		SetText(obj, Vector2.zero, 0, layer3);
		CriticalTextController text = obj != null ? obj.GetComponent<CriticalTextController>() : null;
		if (text != null)
		{
			text.Show();
		}
		PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Critical), Vector2.zero, 0, layer1);
	}

	/// <summary>
	/// Affinity of an attack of element atk on a defender of element def, from affTable (rows the
	/// attacker, columns the defender). No element on either side is neutral.
	/// </summary>
	public static GameUtility.Affinity GetAffinity(GameUtility.Attr atk, GameUtility.Attr def)
	{
		int a = (int)atk;
		int d = (int)def;
		if (a < 0 || d < 0 || a >= affTable.GetLength(0) || d >= affTable.GetLength(1))
		{
			return GameUtility.Affinity.Normal;
		}
		return affTable[a, d];
	}

	#endregion

	#region On-hit abilities of the attacker

	/// <summary>
	/// The attacker's curse-attack ability may curse this unit, with its curse-counter rate,
	/// turns, rate and element.
	/// </summary>
	private void JudgeCurseAttack(UnitController attacker)
	{
		if (attacker == null || Dead || Grave)
		{
			return;
		}
		if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < attacker.CurseCounterHitRate)
		{
			AttachCurse(attacker.Uid, 0, attacker.CurseCounterAbilityTurn, attacker.CurseCounterAbilityMaxRate, attacker.CurseCounterAbilityMaxTurn, attacker.CurseCounterAbilityLv, attacker.Attr);
		}
	}

	/// <summary>The attacker's skill-turn-stop attack may stop this unit's skill turns.</summary>
	private void JudgeSkillTurnStopAttack(UnitController attacker)
	{
		int prob = attacker.HasAbility(Ability.SkillTurnStopAttack3) ? MasterManager.Instance.SkillTurnStopAtkProbLv3
			: attacker.HasAbility(Ability.SkillTurnStopAttack2) ? MasterManager.Instance.SkillTurnStopAtkProbLv2
			: attacker.HasAbility(Ability.SkillTurnStopAttack1) ? MasterManager.Instance.SkillTurnStopAtkProbLv1 : 0;
		if (prob > 0 && Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < prob)
		{
			AttachBuff(attacker.Uid, 0, BuffType.SkillTurnStop, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>The attacker's sleep attack may put this unit to sleep.</summary>
	private void JudgeSleepAttack(UnitController attacker)
	{
		int prob = attacker.HasAbility(Ability.SleepAttack3) ? MasterManager.Instance.SleepAtkProbLv3
			: attacker.HasAbility(Ability.SleepAttack2) ? MasterManager.Instance.SleepAtkProbLv2
			: attacker.HasAbility(Ability.SleepAttack1) ? MasterManager.Instance.SleepAtkProbLv1 : 0;
		if (prob > 0 && !IsSleep && Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < prob)
		{
			AttachBuff(attacker.Uid, 0, BuffType.Sleep, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>The attacker's recovery-limit attack may lower how far this unit can heal.</summary>
	private void JudgeHpRcvLimitDownAttack(UnitController attacker)
	{
		MasterManager mm = MasterManager.Instance;
		int prob, turn, kind, val;
		if (attacker.HasAbility(Ability.HpRcvLimitDownAttack3))
		{
			prob = mm.HpRcvLimitDownAtkProbLv3; turn = mm.HpRcvLimitDownAtkTurnLv3; kind = mm.HpRcvLimitDownAtkTypeLv3; val = mm.HpRcvLimitDownAtkValLv3;
		}
		else if (attacker.HasAbility(Ability.HpRcvLimitDownAttack2))
		{
			prob = mm.HpRcvLimitDownAtkProbLv2; turn = mm.HpRcvLimitDownAtkTurnLv2; kind = mm.HpRcvLimitDownAtkTypeLv2; val = mm.HpRcvLimitDownAtkValLv2;
		}
		else if (attacker.HasAbility(Ability.HpRcvLimitDownAttack1))
		{
			prob = mm.HpRcvLimitDownAtkProbLv1; turn = mm.HpRcvLimitDownAtkTurnLv1; kind = mm.HpRcvLimitDownAtkTypeLv1; val = mm.HpRcvLimitDownAtkValLv1;
		}
		else
		{
			return;
		}
		if (prob > 0 && Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < prob)
		{
			AttachBuff(attacker.Uid, 0, BuffType.HpRcvLimitDown, val, turn, kind, 0, 0);
		}
	}

	/// <summary>
	/// The attacker's attack drain: for each of the cnt hits (rolled with the drain rate) one step
	/// of attack moves from this unit to the attacker, each side kept within
	/// Ability.Config.AtkDrain.CountMax steps; the drain flies over and sounds once.
	/// </summary>
	private void JudgeAtkDrain(UnitController attacker, int cnt)
	{
		if (attacker == null || attacker.Dead || attacker.Grave)
		{
			return;
		}
		int max = Ability.Config.AtkDrain.CountMax;
		int moved = 0;
		for (int i = 0; i < cnt; i++)
		{
			if (Model.AtkDrainCount <= -max || attacker.Model.AtkDrainCount >= max)
			{
				break;
			}
			if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) >= MasterManager.Instance.AtkDrainProbLv1)
			{
				continue;
			}
			Model.AtkDrainCount = Model.AtkDrainCount - 1;
			attacker.Model.AtkDrainCount = attacker.Model.AtkDrainCount + 1;
			moved++;
		}
		if (moved == 0)
		{
			return;
		}
		SoundManager.Instance.PlayOneShot(MasterManager.Instance.AtkDrainSE);
		Color c = UnityUtility.isPlayer(attacker.Stand) ? new Color(0.0f, 0.8f, 1.0f) : new Color(1.0f, 0.42352942f, 0.0f);
		atkDrainEff.Shoot(unitRoot.gameObject.transform, transform.localPosition, attacker.transform.localPosition, layer1, c, c, 4 * moved, SpriteEffectType.AtkDrainParticle, null);
	}

	#endregion
}
