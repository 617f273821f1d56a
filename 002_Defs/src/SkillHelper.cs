/// <summary>
/// HP percent rules shared by skills, leader skills and the HP display, and the range data of a
/// unit's skills for the skill area panels.
/// </summary>
public static class SkillHelper
{
	/// <summary>
	/// HP as a whole percent of max HP, rounded down. A unit that still has HP never shows 0, and a
	/// unit missing any HP never shows 100. A max HP of 0 or less gives 0.
	/// </summary>
	public static int GetHpPercentWithFix(long hp, long maxHp)
	{
		if (maxHp <= 0)
		{
			return 0;
		}
		int percent = (int)(hp * 100L / maxHp);
		if (hp > 0 && percent <= 0)
		{
			percent = 1;
		}
		else if (hp < maxHp && percent >= 100)
		{
			percent = 99;
		}
		return percent;
	}

	/// <summary>
	/// The HP that percent of max HP makes, rounded down (30 percent of 1000 is 300).
	/// </summary>
	public static long GetHpFromPercent(int percent, long maxHp)
	{
		return maxHp * percent / 100L;
	}

	/// <summary>
	/// True while the HP percent (GetHpPercentWithFix) is at or below percent.
	/// </summary>
	public static bool IsHpAndUnder(long hp, long maxHp, int percent)
	{
		return GetHpPercentWithFix(hp, maxHp) <= percent;
	}

	/// <summary>
	/// True while the HP percent (GetHpPercentWithFix) is at or above percent.
	/// </summary>
	public static bool IsHpAndOver(long hp, long maxHp, int percent)
	{
		return GetHpPercentWithFix(hp, maxHp) >= percent;
	}

	/// <summary>
	/// Range mask (rge) of the unit's skill; second picks Skill2. 0 when the skill is missing.
	/// </summary>
	public static int GetSkillRange(UnitModel unit, bool awakenSkill = false)
	{
		SkillMasterModel skill = GetSkill(unit, awakenSkill);
		return skill != null ? skill.rge : 0;
	}

	public static int GetSkillOptionBit(UnitModel unit, bool awakenSkill = false)
	{
		SkillMasterModel skill = GetSkill(unit, awakenSkill);
		return skill != null ? skill.optionbit : 0;
	}

	public static bool IsAttackSkill(UnitModel unit, bool awakenSkill = false)
	{
		return IsAttackKind(GetSkill(unit, awakenSkill));
	}

	/// <summary>
	/// The same for the awakened skills; awakenSkill picks AwakenSkill2 over AwakenSkill1.
	/// </summary>
	public static int GetAwakenSkillRange(UnitModel unit, bool awakenSkill = false)
	{
		SkillMasterModel skill = GetAwakenSkill(unit, awakenSkill);
		return skill != null ? skill.rge : 0;
	}

	public static int GetAwakenSkillOptionBit(UnitModel unit, bool awakenSkill = false)
	{
		SkillMasterModel skill = GetAwakenSkill(unit, awakenSkill);
		return skill != null ? skill.optionbit : 0;
	}

	public static bool IsAttackAwakenSkill(UnitModel unit, bool awakenSkill = false)
	{
		return IsAttackKind(GetAwakenSkill(unit, awakenSkill));
	}

	private static SkillMasterModel GetSkill(UnitModel unit, bool second)
	{
		return MasterManager.Instance.GetSkill(second ? unit.Skill2 : unit.Skill);
	}

	private static SkillMasterModel GetAwakenSkill(UnitModel unit, bool second)
	{
		return MasterManager.Instance.GetSkill(second ? unit.AwakenSkill2 : unit.AwakenSkill1);
	}

	/// <summary>
	/// Skills aimed at the other side: their range is drawn in the attack colour.
	/// </summary>
	private static bool IsAttackKind(SkillMasterModel skill)
	{
		if (skill == null)
		{
			return false;
		}
		switch (skill.kind)
		{
			case SkillKind.Atk:
			case SkillKind.BuffDown:
			case SkillKind.BindArrow:
			case SkillKind.MovingAttack:
			case SkillKind.Gravity:
			case SkillKind.SkillCountDown:
			case SkillKind.MoveOpposite:
				return true;
			default:
				return false;
		}
	}
}
