//***********************************************************
// ゲームユーティリティ：ユニット・ミッション・ギルドのモデルを使うもの
//***********************************************************
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static partial class GameUtility
{
	/// <summary>
	/// スキルレベル lv の発動ターン。Lv1 で rqPoint、1 上がるごとに 1 ターン短く、1 より短くならない。
	/// スキルがなければ 0。
	/// </summary>
	public static int CalcSkillTurn(SkillMasterModel skill, int lv)
	{
		if (skill == null)
		{
			return 0;
		}
		// Levels below 1 count as 1. With rqPoint 5, lv 1 gives 5 and lv 3 gives 5 - 2 = 3. lv 10
		// gives 5 - 9 = -4, which is raised to the floor of 1.
		return Mathf.Max(1, skill.rqPoint - (Mathf.Max(lv, 1) - 1));
	}

	public static int CalcSkillTurn(int skillId, int lv)
	{
		// Looks the skill up in the master data and passes it to the model overload, so an id with
		// no master entry yields 0.
		return CalcSkillTurn(MasterManager.Instance.GetSkill(skillId), lv);
	}

	public static bool IsSkillMax(UnitModel model)
	{
		SkillMasterModel skill = MasterManager.Instance.GetSkill(model.Skill);
		// True only when a master entry exists and SLv has reached or passed its maxLv. A unit
		// whose Skill id has no entry is never reported as maxed.
		return skill != null && skill.maxLv <= model.SLv;
	}

	/// <summary>
	/// useCurrentAttr が偽ならバトル中に変わった属性でなくもとの属性で見る
	/// </summary>
	public static bool IsTargetByTypeAttr(GameUnitModel model, int targetType, int targetAttr, int targetRarity = 0, Condition pairCond = Condition.And, Condition typeCond = Condition.Or, bool useCurrentAttr = true)
	{
		if (model == null)
		{
			return false;
		}
		// Reads type, attribute (current or default, as useCurrentAttr picks) and rarity from the
		// unit, then defers to the int-based overload. There the unit's own values come before the
		// target filters in the argument list.
		return IsTargetByTypeAttr(model.Mtype, useCurrentAttr ? model.Attr : model.DefAttr, model.Rarity, targetType, targetAttr, targetRarity, pairCond, typeCond);
	}

	/// <summary>
	/// 副属性のレベルが上がった属性を 1 行ずつ sb に書き、その数を返す
	/// </summary>
	public static int GetNewSubAttrString(UnitModel prev, UnitModel current, StringBuilder sb)
	{
		int count = 0;
		// Index i is both the slot into SubAttrExp and the attribute index for the display
		// helpers, so SubAttrExp on both units must hold at least Markings.Num entries.
		for (int i = 0; i < Markings.Num; i++)
		{
			int prevLevel = MenuUtility.GetSubAttrLevel(prev.SubAttrExp[i]);
			int level = MenuUtility.GetSubAttrLevel(current.SubAttrExp[i]);
			// Levels are derived from stored experience. Only a strict rise counts, so an
			// unchanged or lower level writes nothing for that attribute.
			if (level <= prevLevel)
			{
				continue;
			}
			// The separator depends on count, not on sb.Length, so text already in sb before the
			// call gets no newline in front of the first entry.
			if (0 < count)
			{
				sb.Append("\n");
			}
			// A rise from level 0 uses the format that shows only the new level. Any other rise
			// uses the format that shows the old level and then the new one.
			if (prevLevel == 0)
			{
				sb.AppendFormat(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUpNewFormat,
					StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, level),
					UnitUtility.GetSubAttrString(i, level));
			}
			else
			{
				sb.AppendFormat(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUpFormat,
					StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, prevLevel),
					UnitUtility.GetSubAttrString(i, prevLevel),
					StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, level),
					UnitUtility.GetSubAttrString(i, level));
			}
			++count;
		}
		// Zero tells the caller that nothing was appended.
		return count;
	}

	/// <summary>
	/// ユニットについている副属性の説明（1 行に 1 つ、名前と強さ）
	/// </summary>
	public static string BuildSubAttrExplain(UnitModel unit)
	{
		var sb = new StringBuilder();
		// Sub1 is described before Sub2. A slot with level 0 or below is skipped, so the result
		// can be an empty string.
		AppendSubAttrExplain(sb, unit.Sub1Attr, unit.Sub1AttrLv);
		AppendSubAttrExplain(sb, unit.Sub2Attr, unit.Sub2AttrLv);
		return sb.ToString();
	}

	private static void AppendSubAttrExplain(StringBuilder sb, Attr attr, int lv)
	{
		if (lv <= 0)
		{
			return;
		}
		// Here the separator is based on sb.Length, so the second entry gets a newline only if the
		// first one was written.
		if (0 < sb.Length)
		{
			sb.Append("\n");
		}
		sb.Append(UnitUtility.GetSubAttrInline((int)attr, lv, false));
		sb.Append(UnitUtility.GetSubAttrString((int)attr, lv));
		sb.Append("^15 ");
		sb.Append(StringUtility.ATTR);
		// The strength text is picked by the level clamped to the table. Level 1 reads entry 0,
		// and a level past the table's length reads its last entry.
		sb.Append(StringUtility.SUB_ATTR_UPS[Mathf.Clamp(lv, 1, StringUtility.SUB_ATTR_UPS.Length) - 1]);
	}

	/// <summary>詳細（マスター）のあるユニットか。ないものは大型ボスなどの例外ユニット。</summary>
	public static bool HasUnitDetail(int unitId)
	{
		return MasterManager.Instance.GetUnit(unitId) != null;
	}

	public static int GetExceptUnitRarity(ExceptUnit exceptUnit)
	{
		// The ExceptUnit value is used directly as an id for the large-unit master. With no entry,
		// the rarity falls back to 1.
		UnitMasterModel unit = MasterManager.Instance.GetLargeUnit((int)exceptUnit);
		return unit != null ? unit.rarity : 1;
	}

	/// <summary>
	/// 並べ替えの種類で出すユニットのラベル
	/// </summary>
	public static string GetUnitLabel(SortUtility.SortType type, UnitModel unit)
	{
		// A sort type without a case yields an empty string, which SetUnitLabel treats as having
		// no label and skips.
		switch (type)
		{
		case SortUtility.SortType.Rar:
			// Rarity is appended as a plain number after the star mark, without NumString
			// formatting.
			return StringUtility.RARITY_STAR + unit.Rarity;
		case SortUtility.SortType.Lv:
			return UnityUtility.NumString(unit.Lv);
		case SortUtility.SortType.Hp:
			return UnityUtility.NumString(unit.HpTotal);
		case SortUtility.SortType.Atk:
			return UnityUtility.NumString(unit.AtkTotal);
		case SortUtility.SortType.Cos:
			return UnityUtility.NumString(unit.Cost);
		case SortUtility.SortType.Number:
			return string.Format("No.{0}", unit.Number);
		}
		return string.Empty;
	}

	/// <summary>
	/// 並べ替えの種類のうちラベルのある最初のもので、ユニットのラベルを書く
	/// </summary>
	public static void SetUnitLabel(tk2dTextMesh label, SortUtility.SortType[] sortTypes, UnitModel unit)
	{
		string text = string.Empty;
		if (sortTypes != null && unit != null)
		{
			// Types are tried in array order and the first non-empty label wins. If none gives
			// text, text stays empty.
			for (int i = 0; i < sortTypes.Length; i++)
			{
				text = GetUnitLabel(sortTypes[i], unit);
				if (!string.IsNullOrEmpty(text))
				{
					break;
				}
			}
		}
		// The label is always overwritten, so with null input it is cleared rather than keeping
		// earlier text.
		label.text = text;
		label.Commit();
	}

	/// <summary>
	/// 宝石の数のラベル
	/// </summary>
	public static void SetJewelLabel(tk2dTextMesh label, JewelModel jewel)
	{
		// The shown count is capped at JewelModel.CountMaxInView, so a larger cnt shows the cap,
		// not the real number.
		label.text = "×" + UnityUtility.NumString(Math.Min(jewel.cnt, JewelModel.CountMaxInView));
		label.Commit();
	}

	/// <summary>ギルドバトルの助っ人のリーダーモンスター</summary>
	public static UnitModel GvmFriendToUnitModel(GvmMemberModel member)
	{
		if (member == null)
		{
			return null;
		}
		// A missing or short lMonAttr array gives 0 for each absent entry.
		int attr1 = (member.lMonAttr != null && member.lMonAttr.Length > 0) ? member.lMonAttr[0] : 0;
		int attr2 = (member.lMonAttr != null && member.lMonAttr.Length > 1) ? member.lMonAttr[1] : 0;
		// The badge list is a new list built from the member's array, so adding to or removing
		// from it leaves member.lMonBadges unchanged. A null array gives an empty list.
		List<BadgeModel> badges = member.lMonBadges != null ? new List<BadgeModel>(member.lMonBadges) : new List<BadgeModel>();
		// The extra slot count is recomputed from the leader id and its equipped badges. The
		// remaining arguments are fixed values.
		return UnitModel.GetUnitModel(member.lMid, member.uid, member.lMonLv, member.lMonSlv, 0, attr1, attr2,
			badges, member.lMonEquipBadges, BadgeUtility.GetExtSlotNum(member.lMid, member.lMonEquipBadges), null, false);
	}

	/// <summary>
	/// 床が 1 枚の絵の繰り返しのステージか（ステージの絵に番号のない "st000_p" がある）
	/// </summary>
	public static bool IsTilingStage(int stageId)
	{
		// A stage with no sprite collection, or with no definitions, is treated as not tiling.
		tk2dSpriteCollectionData data = GameFactory.Instance.StageSprite(stageId);
		if (data == null || data.spriteDefinitions == null)
		{
			return false;
		}
		// D3 pads to three digits: stage 7 looks for st007_p and stage 123 for st123_p. Ids of
		// four digits or more are written in full.
		string name = string.Format("st{0:D3}_p", stageId);
		return Array.Exists(data.spriteDefinitions, definition => definition != null && definition.name == name);
	}

	/// <summary>石版の報酬を受け取り済みか</summary>
	public static bool HasSlateBeenReceived(SlateRewardMasterModel model, int[] receivedSlates)
	{
		// A null list means nothing has been received.
		return receivedSlates != null && Array.IndexOf(receivedSlates, model.id) >= 0;
	}

	/// <summary>石版の数が足りていて、まだ受け取っていないか</summary>
	public static bool SlateReceivable(SlateRewardMasterModel model, int ownedSlate, int[] receivedSlates)
	{
		// sCnt is the required count. With sCnt 10, owning 10 or more slates is enough, as long as
		// model.id is not already in receivedSlates.
		return model.sCnt <= ownedSlate && !HasSlateBeenReceived(model, receivedSlates);
	}

	/// <summary>期間のあるミッションか（開始か終了の日時がある）</summary>
	public static bool IsTimeLimitedMission(MissionMasterModel mission)
	{
		return !string.IsNullOrEmpty(mission.beginAt) || !string.IsNullOrEmpty(mission.endAt);
	}

	/// <summary>
	/// ギルドバトルの助っ人に選べるか（助っ人に出ている間は選べない）
	/// </summary>
	public static bool IsGvmMemberSelectable(GvmMemberModel member, DateTime now)
	{
		// The member becomes selectable once now reaches gvmAt. A gvmAt that none of ParseDate's
		// formats can read falls through to DateTime.Parse, which throws FormatException.
		return string.IsNullOrEmpty(member.gvmAt) || ParseDate(member.gvmAt) <= now;
	}

	public static string ToGvmLogTimeString(DateTime createdAt, DateTime now)
	{
		return ToAgoString(createdAt, now);
	}

	public static string ToGvmLogDetailString(GvmLogDetailModel log)
	{
		return ToGvmLogDetailString(log, false);
	}

	public static string ToGvmLogDetailStringForInfoBar(GvmLogDetailModel log)
	{
		return ToGvmLogDetailString(log, true);
	}

	/// <summary>
	/// 討伐ログの 1 行。prm1 はプレイヤー名、討伐系では prm2 が相手のモンスター、prm3 がそのレベル、
	/// prm4 がダメージ。攻撃では prm2 がダメージ。
	/// </summary>
	private static string ToGvmLogDetailString(GvmLogDetailModel log, bool forInfoBar)
	{
		// An unknown type gives an empty string. Each branch passes the same arguments to both
		// format variants, so a format that refers to a missing argument index throws
		// FormatException.
		switch (log.type)
		{
		case GvmLogDetailType.Attacked:
			// Zero or negative damage selects the format that takes only the player name.
			if (log.prm2 <= 0)
			{
				return string.Format(forInfoBar ? StringUtility.GVM_LOG_NO_DAMAGED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_NO_DAMAGED_FORMAT, log.prm1);
			}
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_DAMAGED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_DAMAGED_FORMAT, log.prm1, log.prm2);
		case GvmLogDetailType.Defeated:
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_DEFEATED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_DEFEATED_FORMAT, log.prm1, GvmLogMonsterName(log));
		case GvmLogDetailType.FirstAttacked:
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_FIRST_ATTACKED_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_FIRST_ATTACKED_FORMAT, log.prm1, GvmLogMonsterName(log));
		case GvmLogDetailType.Overkill:
			return string.Format(forInfoBar ? StringUtility.GVM_LOG_OVER_KILL_FORMAT_FOR_INFO_BAR : StringUtility.GVM_LOG_OVER_KILL_FORMAT, log.prm1, GvmLogMonsterName(log), log.prm4);
		case GvmLogDetailType.Rewarded:
			// Rewarded returns a fixed string and reads none of the prm fields.
			return forInfoBar ? StringUtility.GVM_LOG_REWARDED_FOR_INFO_BAR : StringUtility.GVM_LOG_REWARDED;
		}
		return string.Empty;
	}

	private static string GvmLogMonsterName(GvmLogDetailModel log)
	{
		// prm2 is cast to int and looked up in the large-unit master. With no entry, the name is
		// empty but the level prm3 is still formatted.
		UnitMasterModel unit = MasterManager.Instance.GetLargeUnit((int)log.prm2);
		return string.Format(StringUtility.GVM_LOG_MONSTER_FORMAT, unit != null ? unit.name : string.Empty, log.prm3);
	}

	/// <summary>
	/// 並べ替えのセル（UnitCellModel か CommonUnitCellController の GameObject）のユニット
	/// </summary>
	public static UnitModel ObjectToUnitModel(object obj)
	{
		// Null and unsupported inputs throw ArgumentException naming obj. The message is "null
		// error" for null or for a GameObject without the controller, and "type error" for any
		// other type.
		if (obj == null)
		{
			throw new ArgumentException("null error", "obj");
		}
		if (obj is GameObject)
		{
			// A GameObject is handled before the UnitCellModel cast, and only its
			// CommonUnitCellController is consulted.
			CommonUnitCellController controller = ((GameObject)obj).GetComponent<CommonUnitCellController>();
			if (controller == null)
			{
				throw new ArgumentException("null error", "obj");
			}
			return controller.unitModel;
		}
		UnitCellModel cellModel = obj as UnitCellModel;
		if (cellModel == null)
		{
			throw new ArgumentException("type error", "obj");
		}
		return cellModel.UnitModel;
	}
}
