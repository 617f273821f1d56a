/*
 * Keeps a snapshot of the deck being formed, a leader plus sub units. It caches what the leader
 * skill needs: skill counts, the unit count, the deck's combo total, the smallest non-leader combo
 * and an attribute bitmask. SetupLeader must run first, because it resolves the leader skill and
 * decides which caches SetupSub and ClearSub keep refreshed afterwards. GetMatches checks a
 * candidate unit against each leader skill slot through IsLeaderSkillMatch, which combines these
 * caches with deck-wide totals and the focus unit from PtAssistUtility.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 編成中ユニットの状況を確保するだけのクラス.
/// </summary>
public class PtAssistLeaderModel
{
	public UnitModel leaderModel = null;
	/// <summary>
	/// Holds one entry per non-leader slot, so subModels index i stands for deck slot i + 1; this
	/// is why the GVM friend slot is addressed as GVM_FRIEND_SLOT_INDEX - 1.
	/// </summary>
	public UnitModel[] subModels = new UnitModel[DeckModel.DECK_SLOT_NUM_MAX - 1];
	private LeaderSkillMasterModel leaderSkillModel = null;
	private int leaderSkillCount = 0;
	private int bonusUpLeaderSkillCount = 0;
	private int unitCount = 0;

	private bool containsComboLs = false;	// LSにコンボ条件のスキルが含まれるか？
	private int comboCount = 0;				// 編成中ユニットのコンボ条件カウント
	private int minimumComboCountWithoutLeader = 0; // リーダー以外で最小のコンボ条件カウント
	private bool containsBonusUpLs = false;	// LSにボーナスアップが含まれるか？

	private bool containsAttrComboLs = false;	// LSに属性コンボ条件のスキルが含まれるか？
	private int deckAttr = 0;					// 編成中ユニットの属性

	/// <summary>
	/// リーダーをセットアップ.
	/// </summary>
	public void SetupLeader(UnitModel leaderModel_)
	{
		leaderModel = leaderModel_;

		if (leaderModel != null)
		{
			leaderSkillModel = MasterManager.Instance.GetLeaderSkill(leaderModel.LSkill);
		}
		else
		{
			leaderSkillModel = null;
		}
		// Counts are recomputed and the combo, bonus-up and attribute-combo flags are cleared
		// before being set again, so a previous leader's skill leaves no flag behind. The combo
		// and attribute caches are filled here only when the new skill needs them.
		leaderSkillCount = GetLeaderSkillCount(leaderSkillModel);
		bonusUpLeaderSkillCount = GetBonusUpLeaderSkillCount(leaderSkillModel);
		containsComboLs = false;
		comboCount = 0;
		minimumComboCountWithoutLeader = 0;
		containsBonusUpLs = false;
		containsAttrComboLs = false;
		if (leaderSkillModel != null)
		{
			if (leaderSkillModel.ContainsType(BuffType.Combo) ||
				leaderSkillModel.ContainsType(BuffType.OverCombo) ||
				leaderSkillModel.ContainsType(BuffType.DrainByCombo))
			{
				containsComboLs = true;
				UpdateComboCount();
			}

			if (leaderSkillModel.ContainsType(BuffType.BonusUp))
			{
				containsBonusUpLs = true;
			}

			if (leaderSkillModel.ContainsType(BuffType.AttrCombo))
			{
				containsAttrComboLs = true;
				UpdateDeckAttr();
			}
		}

		UpdateDeckUnitCount();
	}

	/// <summary>
	/// サポートユニットをセットアップ.
	/// </summary>
	public void SetupSub(int idx, UnitModel subModel)
	{
		subModels[idx] = subModel;
		// Only the caches the current leader skill uses are refreshed, which is why SetupLeader
		// has to run before subs are placed. The unit count is refreshed in every case. idx must
		// lie within subModels.
		if (containsComboLs)
		{
			UpdateComboCount();
		}
		if (containsAttrComboLs)
		{
			UpdateDeckAttr();
		}
		UpdateDeckUnitCount();
	}

	/// <summary>
	/// サポートユニットクリア.
	/// </summary>
	public void ClearSub(int idx)
	{
		subModels[idx] = null;
		if (containsComboLs)
		{
			UpdateComboCount();
		}
		if (containsAttrComboLs)
		{
			UpdateDeckAttr();
		}
		UpdateDeckUnitCount();
	}

	/// <summary>
	/// サポートユニット全クリア.
	/// </summary>
	public void ClearSubAll()
	{
		for (int i = 0; i < subModels.Length; ++i)
		{
			ClearSub(i);
		}
	}

	/// <summary>
	/// サポートユニット取得.
	/// </summary>
	public UnitModel GetSub(int idx)
	{
		return subModels[idx];
	}

	/// <summary>
	/// リーダースキル数を取得.
	/// </summary>
	public int GetSkillCount(bool exceptBonusUp = false)
	{
		// With exceptBonusUp the BonusUp slots are subtracted: for types Combo, BonusUp, None the
		// count is 2, or 1 without BonusUp.
		if (exceptBonusUp)
		{
			return leaderSkillCount - bonusUpLeaderSkillCount;
		}
		return leaderSkillCount;
	}

	/// <summary>
	/// リーダースキルを所持していますか？
	/// </summary>
	public bool HasLeaderSkill()
	{
		return 0 < GetSkillCount(false);
	}

	/// <summary>
	/// 編成ユニット数を更新.
	/// </summary>
	private void UpdateDeckUnitCount()
	{
		// Without a leader the count is 0 even if sub slots are filled. Otherwise the leader
		// counts as 1 and each non-null sub adds 1, so a leader with two subs gives 3.
		if (leaderModel == null)
		{
			unitCount = 0;
			return;
		}

		unitCount = 1;
		for (int i = 0; i < subModels.Length; ++i)
		{
			if (subModels[i] != null)
			{
				unitCount += 1;
			}
		}
	}

	/// <summary>
	/// 編成ユニット数を取得.
	/// </summary>
	public int GetDeckUnitCount()
	{
		return unitCount;
	}

	/// <summary>
	/// uidは編成中ですか？
	/// </summary>
	public bool IsDecked(int uid)
	{
		// The invalid uid and a deck without a leader never count as decked, so a missing focus
		// unit passed as INVALID_UID reads as not decked.
		if (uid == GameUtility.INVALID_UID)
		{
			return false;
		}

		if (leaderModel == null)
		{
			return false;
		}

		if (leaderModel.Uid == uid)
		{
			return true;
		}

		for (int j = 0; j < subModels.Length; ++j)
		{
			if (subModels[j] != null)
			{
				if (subModels[j].Uid == uid)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 編成中ユニットのコンボ条件カウントを取得.
	/// </summary>
	public int GetComboCount()
	{
		return comboCount;
	}

	/// <summary>
	/// 編成中のリーダー以外で最小のコンボ条件カウントを取得.
	/// </summary>
	public int GetMinimumComboCountWithoutLeader()
	{
		return minimumComboCountWithoutLeader;
	}

	/// <summary>
	/// uidはGetMinimumComboCountWithoutLeaderに対する最小のコンボ条件カウントユニットか？
	/// </summary>
	public bool IsMinimumComboCountUnitWithoutLeader(int uid)
	{
		// Returns true only when exactly one sub has the minimum combo count and that sub has this
		// uid; the GVM friend slot is skipped in GVM mode. With minimum 3 and sub combos 3 and 5,
		// the first sub's uid gives true. With combos 3 and 3, the tie returns false at once.
		int minCount = GetMinimumComboCountWithoutLeader();

		int minCountUnitNum = 0;
		bool result = false;
		for (int i = 0; i < subModels.Length; ++i)
		{
			if (i == (DeckModel.GVM_FRIEND_SLOT_INDEX - 1) && PtAssistUtility.IsGvm())
			{
				continue;
			}

			UnitModel testUnit = subModels[i];
			if (testUnit != null)
			{
				if (MasterManager.Instance.GetUnitCombo(testUnit.Id) == minCount)
				{
					minCountUnitNum += 1;
					if (2 <= minCountUnitNum)
					{
						return false;
					}

					if (testUnit.Uid == uid)
					{
						result = true;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// 編成の空きはありますか?
	/// </summary>
	private bool EmptySlotExists()
	{
		int nowDeckNum = GetDeckUnitCount();
		// In GVM mode an empty friend slot is kept free, so one fewer unit fits before the deck
		// counts as full; otherwise the limit is DECK_SLOT_NUM_MAX.
		if (PtAssistUtility.IsGvm() && subModels[DeckModel.GVM_FRIEND_SLOT_INDEX - 1] == null)
		{
			return nowDeckNum < (DeckModel.DECK_SLOT_NUM_MAX - 1);
		}
		else
		{
			return nowDeckNum < DeckModel.DECK_SLOT_NUM_MAX;
		}
	}

	/// <summary>
	/// 編成中の属性はattrにマッチしていますか?
	/// </summary>
	public bool IsAttrMatch(int attr)
	{
		// Every bit requested in attr must be present in deckAttr. With deckAttr 0b0111, attr
		// 0b0110 matches and 0b1000 does not; attr 0 always matches.
		return (attr & deckAttr) == attr;
	}

	/// <summary>
	/// LSにボーナスアップ効果が含まれているか？
	/// </summary>
	public bool ContainsBonusUpLeaderSkill()
	{
		return containsBonusUpLs;
	}

	/// <summary>
	/// リーダースキルslot番号にunitModelはマッチしていますか？
	/// </summary>
	public void GetMatches(UnitModel unitModel, bool isGvm, ref bool[] matches)
	{
		// matches must hold at least GameUtility.LeaderSkillNumMax entries, and slots past the
		// skill count are set false. leaderSkillModel is read only when skillNum is above 0, which
		// requires it to be non-null.
		int skillNum = GetSkillCount(false);
		int matchCount = 0;
		for (int i = 0; i < GameUtility.LeaderSkillNumMax; ++i)
		{
			if (i < skillNum)
			{
				if (IsLeaderSkillMatch(unitModel, isGvm, leaderSkillModel.GetBuffType(i), leaderSkillModel.GetTarget(i), leaderSkillModel.GetTargetType(i), leaderSkillModel.GetTargetRarity(i), leaderSkillModel.GetPairCond(i), leaderSkillModel.GetTypeCond(i), leaderSkillModel.GetVal2(i)))
				{
					matches[i] = true;
					matchCount += 1;
				}
				else
				{
					matches[i] = false;
				}
			}
			else
			{
				matches[i] = false;
			}
		}

		// When the skill's cond is 1, the slots are all-or-nothing: with three skills and two
		// matches, all three are cleared to false.
		if (0 < skillNum && leaderSkillModel.cond == 1 && skillNum != matchCount)
		{
			// 全てのLSにマッチが必要
			for (int i = 0; i < skillNum; ++i)
			{
				matches[i] = false;
			}
		}
	}

	/// <summary>
	/// Counts filled type slots from the first one up to the first None, so type1 AtkUp, type2
	/// None, type3 HpUp gives 1.
	/// </summary>
	private int GetLeaderSkillCount(LeaderSkillMasterModel ls)
	{
		if (ls == null)
		{
			return 0;
		}

		if (ls.type1 == BuffType.None)
		{
			return 0;
		}
		else if (ls.type2 == BuffType.None)
		{
			return 1;
		}
		else if (ls.type3 == BuffType.None)
		{
			return 2;
		}
		return 3;
	}

	/// <summary>
	/// Unlike GetLeaderSkillCount, this checks all three slots regardless of None gaps.
	/// </summary>
	private int GetBonusUpLeaderSkillCount(LeaderSkillMasterModel ls)
	{
		if (ls == null)
		{
			return 0;
		}

		int count = 0;

		if (ls.type1 == BuffType.BonusUp)
		{
			count += 1;
		}
		if (ls.type2 == BuffType.BonusUp)
		{
			count += 1;
		}
		if (ls.type3 == BuffType.BonusUp)
		{
			count += 1;
		}

		return count;
	}

	/// <summary>
	/// リーダースキルslot番号にtargetUnitはマッチしていますか？
	/// </summary>
	private bool IsLeaderSkillMatch(UnitModel targetUnit, bool isGvm, BuffType type, int targetAttr, int targetType, int targetRarity, int pairCond, int typeCond, int val2)
	{
		if (targetUnit == null)
		{
			return false;
		}

		// A unit outside the skill's type, attribute and rarity filter still passes this step when
		// the skill targets rare units only and the unit is the leader itself; every other miss
		// returns false.
		if (!GameUtility.IsTargetByTypeAttr(targetUnit.Master.mtype, targetUnit.Master.attr, targetUnit.Master.rarity, targetType, targetAttr, targetRarity, (GameUtility.Condition)pairCond, (GameUtility.Condition)typeCond))
		{
			// 対象外
			// 希少ユニットをdeckしてれば、リーダーVisionは発動する

            if (leaderModel != null && GameUtility.IsTargetRareOnly(targetType, targetAttr))
            {
				if (leaderModel.Uid != targetUnit.Uid)
				{
					return false;
				}
            }
            else
            {
                return false;
            }
		}

		switch (type)
		{
			case BuffType.Combo:
			case BuffType.OverCombo:
			case BuffType.DrainByCombo:
				{
					// This local comboCount shadows the field and holds the candidate's own combo
					// count; a unit with none never satisfies a combo skill.
					int comboCount = MasterManager.Instance.GetUnitCombo(targetUnit.Id);
					if (comboCount == 0) return false;

					int uoComboCount = val2; // 条件となっているコンボ数
					bool targetIsDecked = IsDecked(targetUnit.Uid);
					UnitModel focusUnit = PtAssistUtility.GetFocusUnit();
					int focusUid = (focusUnit != null) ? focusUnit.Uid : GameUtility.INVALID_UID;
					bool focusIsDecked = IsDecked(focusUid);

					int deckComboCount = (isGvm) ? PtAssistUtility.GetGvmDeckComboCount() : PtAssistUtility.GetDeckComboCount();

					int deckMinComboCount = (isGvm) ? PtAssistUtility.GetGvmDeckMinimumComboCountWithoutLeader() : PtAssistUtility.GetDeckMinimumComboCountWithoutLeader();

					// Each branch estimates the deck's combo total with the candidate placed and
					// compares it with val2. With an empty slot, an undecked candidate adds to the
					// current total: total 10, candidate 3, val2 12 gives 13 and passes, while
					// candidate 1 gives 11 and fails.
					if (EmptySlotExists())
					{
						if (targetIsDecked)
						{
							if (deckComboCount < uoComboCount)
							{
								return false;
							}
						}
						else
						{
							if ((deckComboCount + comboCount) < uoComboCount)
							{
								return false;
							}
						}
					}
					else if (focusIsDecked)
					{
						// The deck is full and holds the focus unit, so an undecked candidate is
						// taken to replace the focus: total 10, focus 4, candidate 3 gives 9.
						if (targetIsDecked)
						{
							if (deckComboCount < uoComboCount)
							{
								return false;
							}
						}
						else
						{
							int focusCombo = MasterManager.Instance.GetUnitCombo(focusUnit.Id);
							int rel = deckComboCount - focusCombo + comboCount;
							if (rel < uoComboCount)
							{
								return false;
							}
						}
					}
					else
					{
						// The deck is full without the focus unit. An outside focus is taken to
						// replace the smallest non-leader unit, so a decked candidate that is
						// itself the single minimum unit fails. With no focus, an undecked
						// candidate replaces that minimum instead.
						if (focusUnit != null)
						{
							if (targetIsDecked)
							{
								int focusCombo = MasterManager.Instance.GetUnitCombo(focusUnit.Id);
								int rel = deckComboCount - deckMinComboCount + focusCombo;
								if (rel < uoComboCount)
								{
									return false;
								}

								// バルの変更は現在の最小コンボ数に影響を及ぼすようであれば
								// LS発動ユニットも編成できなくする
								bool isMin = (isGvm) ? PtAssistUtility.IsGvmDeckMinimumComboCountUnitWithoutLeader(targetUnit.Uid) : PtAssistUtility.IsDeckMinimumComboCountUnitWithoutLeader(targetUnit.Uid);
								if (isMin)
								{
									return false;
								}
							}
							else
							{
								int rel = deckComboCount - deckMinComboCount + comboCount;
								if (rel < uoComboCount)
								{
									return false;
								}
							}
						}
						else
						{
							if (targetIsDecked)
							{
								if (deckComboCount < uoComboCount)
								{
									return false;
								}
							}
							else
							{
								int rel = deckComboCount - deckMinComboCount + comboCount;
								if (rel < uoComboCount)
								{
									return false;
								}
							}
						}
					}
				}
				break;

			case BuffType.AttrCombo:
				{
					int comboCount =  MasterManager.Instance.GetUnitCombo(targetUnit.Id);
					if (comboCount == 0) return false;

					// Bit positions follow the attribute enum, so attribute 2 is 0b100. Removing
					// the candidate's own bit from val2 leaves only the attributes the rest of the
					// deck must supply.
					int targetAttrBit = 1 << (int)targetUnit.Attr;

					int uoAttrBit = val2 & ~targetAttrBit; // 条件となっている属性(ユニットの属性を除外)

					// これを調べる場合は、ユニットの属性もチェックしちゃだめ

					if (isGvm && !PtAssistUtility.IsGvmAttrMatch(uoAttrBit))
					{
						return false;
					}
					else if (!isGvm && !PtAssistUtility.IsAttrMatch(uoAttrBit))
					{
						return false;
					}
				}
				break;

			// These buff types have no condition beyond the target filter above, so they pass.
			case BuffType.CriticalVal:
			case BuffType.BonusUp:
			case BuffType.HpUp:
			case BuffType.DefInc:
			case BuffType.DefDec:
			case BuffType.DodgeInc:
			case BuffType.DodgeDec:
			case BuffType.StunUp:
			case BuffType.StunningDmgUp:
			case BuffType.HpRemainDmgUp:
			case BuffType.StatusAtkUp:
			case BuffType.EdgeArmor:
			case BuffType.AutoRevive:
			case BuffType.HpRemainLowDmgUp:
			case BuffType.BadStatusAtkUp:
			case BuffType.SkillDmgType:
			case BuffType.CounterDmgUp:
			case BuffType.HpRecoveryAtkUp:
			case BuffType.TrapCountPower:
			case BuffType.DmgDownMelee:
			case BuffType.DmgUpMelee:
			case BuffType.DmgDownSkill:
			case BuffType.DmgUpSkill:
			case BuffType.DefIncMelee:
			case BuffType.DefDecMelee:
			case BuffType.DefIncSkill:
			case BuffType.DefDecSkill:
			case BuffType.AtkUp:
			case BuffType.DmgDown:
			case BuffType.DmgUp:
			case BuffType.CriticalUp:
			case BuffType.RegeneA:
			case BuffType.RegeneB:
			case BuffType.DmgAttr:
			case BuffType.AddAtk:
			{
				// 無視
				break;
			}

			case BuffType.TrapEnhance:
			{
				// val2 carries a bitmask of field ids, or 0 for any damage or recovery trap, as
				// DoesUnitHaveTrapSkill reads it.
				int trapType = val2;
				if (!DoesUnitHaveTrapSkill(targetUnit.Master, trapType))
				{
					// 条件を満たすトラップがない
					return false;
				}
				break;
			}
			case BuffType.HpDmgSkillUp:
			{
				if (!DoesUnitHaveHpDmgSkill(targetUnit.Master))
				{
					return false;
				}
				break;
			}
			default:
				break;
		}

		return true;
	}

	/// <summary>
	/// 編成中ユニットのコンボ条件カウントを更新.
	/// </summary>
	private void UpdateComboCount()
	{
		comboCount = 0;
		// int.MaxValue marks that no sub has been seen yet and becomes 0 below when no sub
		// counted. The total includes the leader and every sub, while the minimum skips the leader
		// and, in GVM mode, the friend slot. Subs with combos 4 and 2 give a minimum of 2.
		minimumComboCountWithoutLeader = int.MaxValue;

		if (leaderModel != null)
		{
			int leaderCombo = MasterManager.Instance.GetUnitCombo(leaderModel.Id);
			comboCount += leaderCombo;
		}

		for (int i = 0; i < subModels.Length; ++i)
		{
			UnitModel subModel = subModels[i];
			if (subModel != null)
			{
				int subCombo = MasterManager.Instance.GetUnitCombo(subModel.Id);
				comboCount += subCombo;

				if (i == (DeckModel.GVM_FRIEND_SLOT_INDEX - 1) && PtAssistUtility.IsGvm())
				{
					continue;
				}

				minimumComboCountWithoutLeader = Math.Min(subCombo, minimumComboCountWithoutLeader);
			}
		}

		if (minimumComboCountWithoutLeader == int.MaxValue)
		{
			minimumComboCountWithoutLeader = 0;
		}
	}

	/// <summary>
	/// 編成中の属性を更新.
	/// </summary>
	private void UpdateDeckAttr()
	{
		deckAttr = 0;

		if (leaderModel != null)
		{
			// Only units with a combo count above 0 add their attribute bit, so the mask holds the
			// attributes of units that have a combo count.
			if (0 < MasterManager.Instance.GetUnitCombo(leaderModel.Id))
			{
				deckAttr |= (1 << (int)leaderModel.Attr);
			}
		}

		for (int i = 0; i < subModels.Length; ++i)
		{
			UnitModel subModel = subModels[i];
			if (subModel != null)
			{
				if (0 < MasterManager.Instance.GetUnitCombo(subModel.Id))
				{
					deckAttr |= (1 << (int)subModel.Attr);
				}
			}
		}
	}

	/// <summary>
	/// ユニットが条件を満たすトラップを持っているか
	/// </summary>
	/// <param name="attr">条件を満たすトラップ属性。0なら任意。</param>
	private bool DoesUnitHaveTrapSkill(UnitMasterModel targetUnit, int attr)
	{

		for (int j = 0; j < GameUtility.UnitAllSkillNumMax; ++j)
		{
			SkillMasterModel skill = MasterManager.Instance.GetSkill(targetUnit.GetAllSkill(j));
			if (skill == null) continue;

			// attr 0 accepts any damage or recovery trap. Otherwise a trap passes only if bit fid
			// is set in attr, where fid is the field id its initial attribute yields for this
			// unit's attribute; attr 0b100 accepts only fid 2.
			if (attr == 0)
			{
				SkillMasterModel trapSkill = SkillController.GetTrapSkill(skill, SkillController.IsDamageOrRecoveryTrapSkill);
				if (trapSkill != null)
				{
					return true;
				}
			}
			else
			{
				var result = SkillController.GetTrapSkill(skill, trapSkillModel =>
				{
					var fid = FieldSkillController.GetFid(trapSkillModel, FieldSkillController.GetInitAttr(trapSkillModel, GameUtility.Attr.None, targetUnit.attr, false));
					if (((1 << fid) & attr) == 0) return false;
					return true;
				});

				if (result != null)
				{
					return true;
				}
			}
		}

		// If no skill qualifies and the unit is flagged IsAwakenDash, the awakened form's master
		// is searched the same way, recursively; DoesUnitHaveHpDmgSkill uses the same fallback.
		if (targetUnit.IsAwakenDash)
		{
			UnitMasterModel aUnitMaster = MasterManager.Instance.GetAwakenUnit(targetUnit.id);
			if (DoesUnitHaveTrapSkill(aUnitMaster, attr))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ユニットがHP消費ダメージアップ効果を与えるスキルを保有しているか
	/// </summary>
	private bool DoesUnitHaveHpDmgSkill(UnitMasterModel targetUnit)
	{

		for (int j = 0; j < GameUtility.UnitAllSkillNumMax; ++j)
		{
			SkillMasterModel skill = MasterManager.Instance.GetSkill(targetUnit.GetAllSkill(j));
			if (skill == null) continue;

			if (SkillController.ContainsHpDmgSkill(skill))
			{
				return true;
			}
		}

		if (targetUnit.IsAwakenDash)
		{
			UnitMasterModel aUnitMaster = MasterManager.Instance.GetAwakenUnit(targetUnit.id);
			if (DoesUnitHaveHpDmgSkill(aUnitMaster))
			{
				return true;
			}
		}

		return false;
	}
}
