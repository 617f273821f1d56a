//***********************************************************
// ゲームユーティリティ：表示する文言
//***********************************************************
using System;
using System.Collections.Generic;
using System.Text;

public static partial class GameUtility
{
	/// <summary>
	/// 残り時間を大きい単位 1 つで表す（"3日"、"5時間"、"10分"、"30秒"）
	/// </summary>
	public static string GetTimeDiffSec(DateTime endAt, DateTime now)
	{
		// Returns the single-unit label from ToSpanString, whatever the size of the span.
		return ToSpanString(endAt - now);
	}

	/// <summary>
	/// Picks the largest nonzero component and drops the rest. 1 day 5 hours gives 1 day, 2 hours
	/// 59 minutes gives 2 hours, and 59 seconds gives 59 seconds. A negative span is clamped first,
	/// so an end that has passed shows 0 seconds.
	/// </summary>
	private static string ToSpanString(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		if (1 <= span.Days)
		{
			return string.Format(StringUtility.TIME_BETWEEN_DAY, span.Days);
		}
		if (1 <= span.Hours)
		{
			return string.Format(StringUtility.TIME_BETWEEN_HOUR, span.Hours);
		}
		if (1 <= span.Minutes)
		{
			return string.Format(StringUtility.TIME_BETWEEN_MINUTE, span.Minutes);
		}
		return string.Format(StringUtility.TIME_BETWEEN_SECOND, span.Seconds);
	}

	/// <summary>
	/// 残り時間を format の {0} に入れる
	/// </summary>
	public static string GetLimitTimeString(DateTime now, DateTime endAt, string format)
	{
		// now comes first here, the reverse of the argument order of GetTimeDiffSec.
		return string.Format(format, ToSpanString(endAt - now));
	}

	/// <summary>
	/// 残り時間を時間と分で（"5時間30分"）
	/// </summary>
	public static string ToTimeLeftHourString(DateTime endAt, DateTime now)
	{
		TimeSpan span = endAt - now;
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		// TotalHours is truncated, so days fold into the hour count: 1 day 2 hours 30 minutes
		// gives 26 hours 30 minutes, and seconds are dropped.
		return string.Format(StringUtility.TIME_BETWEEN_HOUR, (int)span.TotalHours) + string.Format(StringUtility.TIME_BETWEEN_MINUTE, span.Minutes);
	}

	/// <summary>
	/// 残り時間を分と秒で（"9分30秒"）
	/// </summary>
	public static string ToTimeLeftMinuteString(DateTime endAt, DateTime now)
	{
		TimeSpan span = endAt - now;
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		// TotalMinutes folds the hours in the same way: 1 hour 9 minutes 30 seconds gives 69
		// minutes 30 seconds.
		return string.Format(StringUtility.TIME_BETWEEN_MINUTE, (int)span.TotalMinutes) + string.Format(StringUtility.TIME_BETWEEN_SECOND, span.Seconds);
	}

	/// <summary>
	/// どれだけ前かを大きい単位 1 つで（"3日前"、"5時間前"、"10分前"、"今"）
	/// </summary>
	public static string ToAgoString(DateTime time, DateTime now)
	{
		// There is no clamp here. A time later than now gives a negative span whose components are
		// all below 1, so it shows TIME_NOW, as anything under a minute does. 1 day 23 hours ago
		// shows 1 day.
		TimeSpan span = now - time;
		if (1 <= span.Days)
		{
			return string.Format(StringUtility.TIME_WITHIN_DAY, span.Days);
		}
		if (1 <= span.Hours)
		{
			return string.Format(StringUtility.TIME_WITHIN_HOUR, span.Hours);
		}
		if (1 <= span.Minutes)
		{
			return string.Format(StringUtility.TIME_WITHIN_MINUTE, span.Minutes);
		}
		return StringUtility.TIME_NOW;
	}

	public static string GetAttrString(int attr)
	{
		// attr must lie in 0 to Markings.Num - 1, that is 0 to 4; anything else gives an empty
		// string.
		if (attr < 0 || Markings.Num <= attr)
		{
			return string.Empty;
		}
		return UnitUtility.GetSubAttrString(attr, 1) + StringUtility.ATTR;
	}

	/// <summary>
	/// mtype のビットのうち filter に合うものの位置（StringUtility.UNIT_TYPE_NAMES の添字）
	/// </summary>
	private static List<int> GetUnitTypeIndices(int mtype, UnitTypeFilter filter)
	{
		// Walks bit positions 0 to UNIT_TYPE_NAMES.Length - 1, so bits beyond the name table are
		// ignored. For example, mtype 34 has bits 1 and 5 set, so only positions 1 and 5 are
		// considered.
		var list = new List<int>();
		for (int i = 0; i < StringUtility.UNIT_TYPE_NAMES.Length; i++)
		{
			if ((mtype & (1 << i)) == 0)
			{
				continue;
			}
			// A position is a material type when it lies below Attacker's index or above Defense's
			// index, as GetUnitTypeIndex gives them; positions from Attacker through Defense are
			// the other types.
			bool isMaterial = i < GetUnitTypeIndex(UnitType.Attacker) || GetUnitTypeIndex(UnitType.Defense) < i;
			// OnlyMaterials keeps the material positions; NonMaterials, or any other filter value,
			// keeps the rest.
			if ((filter == UnitTypeFilter.OnlyMaterials) == isMaterial)
			{
				list.Add(i);
			}
		}
		return list;
	}

	public static string[] GetUnitTypeString(int mtype, UnitTypeFilter filter)
	{
		List<int> indices = GetUnitTypeIndices(mtype, filter);
		// Entries follow bit order, lowest first, so names and icon names for the same mtype and
		// filter line up index by index.
		string[] result = new string[indices.Count];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = StringUtility.UNIT_TYPE_NAMES[indices[i]];
		}
		return result;
	}

	public static string[] GetUnitTypeIconName(int mtype, UnitTypeFilter filter)
	{
		List<int> indices = GetUnitTypeIndices(mtype, filter);
		string[] result = new string[indices.Count];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = StringUtility.UNIT_TYPE_ICON_NAMES[indices[i]];
		}
		return result;
	}

	/// <summary>[n, 0] が名前、[n, 1] がアイコン</summary>
	public static string[,] GetUnitTypeStringAndIconName(int mtype, UnitTypeFilter filter)
	{
		List<int> indices = GetUnitTypeIndices(mtype, filter);
		// Each row holds the name and the icon name taken from the same position, so the two
		// columns always refer to the same type.
		string[,] result = new string[indices.Count, 2];
		for (int i = 0; i < indices.Count; i++)
		{
			result[i, 0] = StringUtility.UNIT_TYPE_NAMES[indices[i]];
			result[i, 1] = StringUtility.UNIT_TYPE_ICON_NAMES[indices[i]];
		}
		return result;
	}

	public static string GetRewardItemName(RewardType type)
	{
		return StringUtility.GetRewardName(type);
	}

	/// <summary>
	/// 数と単位（withComma なら 3 けたごとに区切る）
	/// </summary>
	public static string GetRewardItemNumber(RewardType type, int cnt, bool withComma = true)
	{
		// The value formatted is GetRewardCount's result, not cnt directly.
		int count = GetRewardCount((int)type, cnt);
		switch (type)
		{
		case RewardType.Coin:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_COIN_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_COIN_NUM_FORMAT, count);
		case RewardType.Point:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_POINT_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_POINT_NUM_FORMAT, count);
		case RewardType.BTicket:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_BTICKET_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_BTICKET_NUM_FORMAT, count);
		case RewardType.Stone:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_STONE_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_STONE_NUM_FORMAT, count);
		case RewardType.ApDrug:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_AP_DRUG_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_AP_DRUG_NUM_FORMAT, count);
		case RewardType.StaDrug:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_STA_DRUG_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_STA_DRUG_NUM_FORMAT, count);
		case RewardType.BoxExpander:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT, count);
		case RewardType.Crystal:
			return string.Format(withComma ? StringUtility.REWARD_TYPE_CRYSTAL_NUM_FORMAT_COMMA : StringUtility.REWARD_TYPE_CRYSTAL_NUM_FORMAT, count);
		// Bp, Monster and the three gacha kinds have a single format and ignore withComma. Every
		// other type, Dungeon and TresureBox among them, falls through to an empty string.
		case RewardType.Bp:
			return string.Format(StringUtility.REWARD_TYPE_BP_NUM_FORMAT, count);
		case RewardType.Monster:
			return string.Format(StringUtility.REWARD_TYPE_MONSTER_NUM_FORMAT, count);
		case RewardType.Gacha:
		case RewardType.MissionGacha:
		case RewardType.PremiumGacha:
			return string.Format(StringUtility.REWARD_TYPE_GACHA_NUM_FORMAT, count);
		}
		return string.Empty;
	}

	public static string GetLoginBonusItemName(LoginBonusType type)
	{
		// The cast keeps the meaning because each LoginBonusType member is defined as the
		// RewardType of the same name.
		return GetRewardItemName((RewardType)type);
	}

	public static string GetLoginBonusItemNumber(LoginBonusType type, int cnt)
	{
		return GetRewardItemNumber((RewardType)type, cnt);
	}

	/// <summary>
	/// 方針の言葉の page 番目の行
	/// </summary>
	public static string[] GetGuildMessages(int page)
	{
		// A page out of range gives an empty array rather than null.
		if (page < 0 || StringUtility.GUILD_MESSAGE_CANDIDATES.Length <= page)
		{
			return new string[0];
		}
		// The table's own array is returned, so writing into it changes the table for every
		// caller.
		return StringUtility.GUILD_MESSAGE_CANDIDATES[page];
	}

	/// <summary>
	/// 方針の言葉の番号（1 から、行を続けて数える）をつないだ文
	/// </summary>
	public static string MakeGuildMessage(IEnumerable<int> message)
	{
		var sb = new StringBuilder();
		if (message == null)
		{
			return string.Empty;
		}
		foreach (int id in message)
		{
			// Ids count from 1 across the pages in order. With pages of 3 and 4 words, id 5
			// becomes index 4, page 0 reduces it to 1, and page 1 supplies words[1]. An id of 0 or
			// less, or one past the last page, appends nothing.
			int index = id - 1;
			for (int page = 0; 0 <= index && page < StringUtility.GUILD_MESSAGE_CANDIDATES.Length; page++)
			{
				string[] words = StringUtility.GUILD_MESSAGE_CANDIDATES[page];
				if (index < words.Length)
				{
					sb.Append(words[index]);
					break;
				}
				index -= words.Length;
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// 技巧派ダンジョンの条件を満たさない理由の文。techType と prm は UserManager.GetDeckTechnicalNgReason
	/// に渡したフロアの条件（レアリティは prm1 が下限、prm2 が上限。数の条件は prm1 が対象、prm2 が数）。
	/// </summary>
	public static string GetTechnicalNgReasonLabel(TechnicalNgReason reason, int techType, int prm1, int prm2, int prm3, int prm4, int prm5)
	{
		switch (reason)
		{
		case TechnicalNgReason.CostError:
			return StringUtility.TECHNICAL_NG_REASON_COST;
		case TechnicalNgReason.MonCntError:
			return StringUtility.TECHNICAL_NG_REASON_MON_CNT;
		case TechnicalNgReason.RarityLowError:
			// Both cases cite the first rarity outside the allowed range: with bounds 3 to 5,
			// RarityLow shows 2 and RarityHigh shows 6.
			return string.Format(StringUtility.TECHNICAL_NG_REASON_RARITY_LOW, prm1 - 1);
		case TechnicalNgReason.RarityHighError:
			return string.Format(StringUtility.TECHNICAL_NG_REASON_RARITY_HIGH, prm2 + 1);
		case TechnicalNgReason.InhibitedAttrError:
			return StringUtility.TECHNICAL_NG_REASON_ATTR1;
		case TechnicalNgReason.NecessaryAttrError:
			return StringUtility.TECHNICAL_NG_REASON_ATTR2;
		case TechnicalNgReason.InhibitedTypeError:
			return StringUtility.TECHNICAL_NG_REASON_TYPE1;
		case TechnicalNgReason.NecessaryTypeError:
			return StringUtility.TECHNICAL_NG_REASON_TYPE2;
		case TechnicalNgReason.InhibitedAbilityError:
			return StringUtility.TECHNICAL_NG_REASON_ABILITY1;
		case TechnicalNgReason.NecessaryAbilityError:
			return StringUtility.TECHNICAL_NG_REASON_ABILITY2;
		case TechnicalNgReason.MonCntRarityError:
			return string.Format(StringUtility.TECHNICAL_NG_REASON_MON_CNT_RARITY, prm1);
		case TechnicalNgReason.MonCntCostError:
			return string.Format(StringUtility.TECHNICAL_NG_REASON_MON_CNT_COST, prm1);
		case TechnicalNgReason.MonCntTypeError:
			// prm1 is read as an mtype bit set here; its non-material type names are joined with
			// ・.
			return string.Format(StringUtility.TECHNICAL_NG_REASON_MON_CNT_TYPE, string.Join("・", GetUnitTypeString(prm1, UnitTypeFilter.NonMaterials)));
		case TechnicalNgReason.MonCntAbilityError:
			return StringUtility.TECHNICAL_NG_REASON_MON_CNT_ABILITY;
		}
		// None and any reason not listed give an empty string.
		return string.Empty;
	}
}
