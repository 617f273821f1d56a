/*
 * Holds soul (badge) levels keyed by model id and answers questions per effect type. Each id is
 * looked up in MasterManager's badge data, which has two effect slots (effType and effType2) whose
 * values come from GetEffectValue1 and GetEffectValue2 at a given level. The type queries scan
 * every stored id, skip ids with no badge data, and match on either slot. Setup fills the table;
 * the instance queries read it, and the static GetValueById overloads take the level directly
 * instead of reading the table.
 */
using System.Collections.Generic;

public class UnitSoulHelper
{
	private Dictionary<int, int> levels = new Dictionary<int, int>(5, UnityUtility.IntComparer);

	public enum SoulType
	{
		AttackUp,
		HpUp,
		DefUp,
		StunGuardUp,
		NoneAttrDefUp,
		FireAttrDefUp,
		WaterAttrDefUp,
		WoodAttrDefUp,
		HolyAttrDefUp,
		DarkAttrDefUp,
		HpRegen,
		SkillBoost,
		AtkEnhanceUp,
		DmgSkillUp,
		DefEnhanceUp,
		CriticalEnhanceUp,
		DodgeEnhanceUp,
		CounterAtkUp,
		FirstAttackIgnore,
		SealSkillIgnore,
		BindIgnore,
		AtkIgnore,
		DmgSkillIgnore,
		AtkDownIgnore,
		ParalyzeIgnore,
		PoisonIgnore,
		KnockbackIgnore,
		CriticalDownIgnore,
		ArrowReverseIgnore,
		TrapIgnore,
		FriendBuffUp,
		GuildCanonUp,
		GetTpUp,
		Length,
		None = -1
	}

	public bool IsEnable(SoulType stype)
	{
		int effType = (int)stype;
		// Returns true for the first stored soul that matches the type with a level above 0.
		foreach (int key in levels.Keys)
		{
			BadgeMasterModel badge = MasterManager.Instance.GetBadge(key);
			if (badge != null && (badge.effType == effType || badge.effType2 == effType) && levels[key] > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsEnable(int soulModelId)
	{
		return GetLevel(soulModelId) > 0;
	}

	public static int GetValueById(int soulModelId, int lv, int effIndex)
	{
		// Levels of 0 or below return 0 without a lookup. Any effIndex other than 1 or 2 also
		// returns 0.
		if (lv > 0)
		{
			BadgeMasterModel badge = MasterManager.Instance.GetBadge(soulModelId);
			if (badge != null)
			{
				if (effIndex == 1)
				{
					return badge.GetEffectValue1(lv);
				}
				if (effIndex == 2)
				{
					return badge.GetEffectValue2(lv);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Adds both slots when both match the type. For example, slot 1 giving 5 and slot 2 giving 3
	/// returns 8.
	/// </summary>
	public static int GetValueById(int soulModelId, int lv, SoulType stype)
	{
		int total = 0;
		if (lv > 0)
		{
			BadgeMasterModel badge = MasterManager.Instance.GetBadge(soulModelId);
			if (badge != null)
			{
				int effType = (int)stype;
				if (badge.effType == effType)
				{
					total += badge.GetEffectValue1(lv);
				}
				if (badge.effType2 == effType)
				{
					total += badge.GetEffectValue2(lv);
				}
			}
		}
		return total;
	}

	public int GetValueById(int soulModelId, int effIndex)
	{
		return GetValueById(soulModelId, GetLevel(soulModelId), effIndex);
	}

	public bool IsMaxLv(SoulType stype)
	{
		int effType = (int)stype;
		foreach (int key in levels.Keys)
		{
			BadgeMasterModel badge = MasterManager.Instance.GetBadge(key);
			// This needs an exact match with maxLv; a level above maxLv does not count as max.
			if (badge != null && (badge.effType == effType || badge.effType2 == effType) && levels[key] == badge.maxLv)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sums every matching slot across all stored souls. For example, one soul giving 10 through
	/// slot 1 and another giving 4 through slot 2 totals 14. Stored levels are passed on even when
	/// they are 0.
	/// </summary>
	public int GetValue(SoulType stype)
	{
		int effType = (int)stype;
		int total = 0;
		foreach (int key in levels.Keys)
		{
			BadgeMasterModel badge = MasterManager.Instance.GetBadge(key);
			if (badge != null)
			{
				if (badge.effType == effType)
				{
					total += badge.GetEffectValue1(levels[key]);
				}
				if (badge.effType2 == effType)
				{
					total += badge.GetEffectValue2(levels[key]);
				}
			}
		}
		return total;
	}

	/// <summary>
	/// Returns the highest level among the matching souls, or 0 if none match.
	/// </summary>
	public int GetLevelByType(SoulType stype)
	{
		int effType = (int)stype;
		int result = 0;
		foreach (int key in levels.Keys)
		{
			BadgeMasterModel badge = MasterManager.Instance.GetBadge(key);
			if (badge != null && (badge.effType == effType || badge.effType2 == effType) && levels[key] > result)
			{
				result = levels[key];
			}
		}
		return result;
	}

	public void Setup(int soulModelId, int lv)
	{
		// Overwrites any level already stored for the id.
		levels[soulModelId] = lv;
	}

	public int GetLevel(int soulModelId)
	{
		// Passes 0 as the default for an id that Setup has not stored.
		return UnityUtility.GetValue(levels, soulModelId, 0);
	}
}
