/*
 * Each public Receive method packs one incoming hit into a ReceiveAttackParam and passes it to
 * ReceiveAttackCore, returning that core's Dmg unchanged. The three methods differ only in which
 * few arguments are fixed and which come from the caller. All of them read the critical rate from
 * GameManager.Instance at call time, so that instance must exist before any hit is received. The
 * remaining members expose the attack-data dictionary and clear bonus-related flags.
 */
using UnityEngine;
using System.Collections.Generic;

// 敵と味方はこのスクリプトで統一
public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
	/// <summary>
	/// 被虐者呪詛ソウル獲得付き通常攻撃
	/// </summary>
	public Dmg ReceiveAttackCurse_AddSoul(Dmg _dmg,
										  GameUtility.DamageType dmgType,
										  int atkCnt,
										  GameUtility.AttackType attackType,
										  GameUtility.MoveDir atkDir,
										  GameUtility.Attr attr,
										  GameUtility.Attr sub1Attr = GameUtility.Attr.None,
										  int sub1AttrLv = 0,
										  GameUtility.Attr sub2Attr = GameUtility.Attr.None,
										  int sub2AttrLv = 0,
										  int index = 0,
										  ISkillHandler handler = null,
										  bool isIgnoreBuff = false,
										  bool isReliefPenetration = false)
	{
		// Unlike the other two entry points, this one hard-codes true where they forward
		// ignoreDodge and forwards isIgnoreBuff where they pass false. It also leaves the option
		// bits at 0 and awakenKillBonusJudge false.
		ReceiveAttackParam param = new ReceiveAttackParam
		(
			  _dmg
			, dmgType
			, atkCnt
			, 0
			, 0
			, 0
			, 0
			, attr
			, sub1Attr
			, sub1AttrLv
			, sub2Attr
			, sub2AttrLv
			, attackType
			, atkDir
			, false
			, false
			, GameManager.Instance.CriticalRate
			, 0
			, 0
			, index
			, true// 連続攻撃スキルの補正が一部で効いてしまわないように連続攻撃スキル由来でフラグが立たない
			, handler
			, isIgnoreBuff
			, true
			, 1
			, 1
			, false
			, false
			, null
			, false
			, false
			, false
			, 0
			, false
			, 0
			, ColSkill.None
			, false
			, isReliefPenetration
		);

		// No damage work happens here; ReceiveAttackCore decides the whole result.
		return ReceiveAttackCore(param);
	}

	/// <summary>
	/// 反射された怒るスキル
	/// </summary>
	public Dmg ReceiveAttackSkillReflection(Dmg _dmg,
											GameUtility.DamageType dmgType,
											int atkCnt,
											GameUtility.AttackType attackType,
											GameUtility.MoveDir atkDir,
											GameUtility.Attr attr,
											GameUtility.Attr sub1Attr,
											int sub1AttrLv,
											GameUtility.Attr sub2Attr,
											int sub2AttrLv,
											int index,
											ISkillHandler handler,
											bool ignoreDodge,
											bool awakenKillBonusJudge = false,
											bool isAwakenComboCounterBringerBonus = false,
											bool isReliefPenetration = false)
	{
		// 怒るスキルの追尾攻撃に特別ボーナスが付くので、スキル追い討ちによる特殊反射かどうかを判断する
		int optionVal = 0x00;
		// optionVal starts at 0 and gains a bit only when this flag is true. For example, false
		// leaves it at 0, which is the same value that ReceiveAttack passes.
		if(isAwakenComboCounterBringerBonus)
		{
			// A bitwise OR sets the bit without disturbing any other bits, although none are set
			// before this point.
			optionVal |= OPTVAL_IS_AWAKEN_SKILL_REFLECT;
		}

		// This packing matches ReceiveAttack's except that optionVal and isReliefPenetration come
		// from the caller.
		ReceiveAttackParam param = new ReceiveAttackParam
		(
			  _dmg
			, dmgType
			, atkCnt
			, 0
			, 0
			, 0
			, 0
			, attr
			, sub1Attr
			, sub1AttrLv
			, sub2Attr
			, sub2AttrLv
			, attackType
			, atkDir
			, false
			, false
			, GameManager.Instance.CriticalRate
			, 0
			, 0
			, index
			, ignoreDodge
			, handler
			, false
			, true
			, 1
			, 1
			, false
			, false
			, null
			, false
			, false
			, awakenKillBonusJudge
			, optionVal
			, false
			, 0
			, ColSkill.None
			, false
			, isReliefPenetration
		);

		// The core receives the option bits and can tell this reflected hit apart from an ordinary
		// one.
		return ReceiveAttackCore(param);
	}

	/// <summary>
	/// ダメージ受付処理
	/// 動作もみる
	/// </summary>
	/// <param name="dmg">ダメージ</param>
	/// <param name="attr">黒＞白＞赤＞紫＞青＞黒</param>
	/// <returns>ダメージ</returns>
	public Dmg ReceiveAttack(Dmg _dmg,
							 GameUtility.DamageType dmgType,
							 int atkCnt,
							 GameUtility.AttackType attackType,
							 GameUtility.MoveDir atkDir,
							 GameUtility.Attr attr,
							 GameUtility.Attr sub1Attr,
							 int sub1AttrLv,
							 GameUtility.Attr sub2Attr,
							 int sub2AttrLv,
							 int index,
							 ISkillHandler handler,
							 bool ignoreDodge,
							 bool awakenKillBonusJudge = false)
	{
		// This is the baseline packing: there are no option bits, and the final slot is a fixed
		// false that the other two entry points fill with isReliefPenetration.
		ReceiveAttackParam param = new ReceiveAttackParam(_dmg,
														  dmgType,
														  atkCnt,
														  0,
														  0,
														  0,
														  0,
														  attr,
														  sub1Attr,
														  sub1AttrLv,
														  sub2Attr,
														  sub2AttrLv,
														  attackType,
														  atkDir,
														  false,
														  false,
														  GameManager.Instance.CriticalRate,
														  0,
														  0,
														  index,
														  ignoreDodge,
														  handler,
														  false,
														  true,
														  1,
														  1,
														  false,
														  false,
														  null,
														  false,
														  false,
														  awakenKillBonusJudge,
														  0,
														  false,
														  0,
														  ColSkill.None,
														  false,
														  false);

		return ReceiveAttackCore(param);
	}

	/// <summary>
	/// The getter returns the field's reference, so any changes made through it alter
	/// giveToAddAtkData itself. There is no setter.
	/// </summary>
	Dictionary<int, StAttackFlowData> GiveToAddAtkData
	{
		get { return giveToAddAtkData; }
	}

	/// <summary>
	/// Both TP-related states are cleared together, so a later check starts from awakenBonusJudge's
	/// reset state with haveGotTPSoulBonus false.
	/// </summary>
	void ResetTPFlags()
	{
		awakenBonusJudge.Reset();
		haveGotTPSoulBonus = false;
	}

	public void ResetSkillKillFlag()
	{
		// Only this flag is cleared here; the TP flags are left to ResetTPFlags.
		alreadySkillKillBonusChk = false;
	}

}
