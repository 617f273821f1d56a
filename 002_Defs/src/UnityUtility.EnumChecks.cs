/*
 * Boolean extension predicates over the GameUtility enums for side, size, attribute, attack type
 * and asset bundle type; most compare the value with one enum member or test that it differs from
 * it. GetReverse swaps Player and Enemy, and isAntiIronWallBarrierBreak accepts a set of four
 * attack types. A private enum names the integer necro types read from enemy data, and two numeric
 * helpers test a skill id range and clamp a damage value. Nothing here keeps state, so the methods
 * can be called in any order.
 */
using System;

/// <summary>
/// Unity 周りの共通処理: 陣営・サイズ・属性・攻撃種別・アセット種別の判定
/// Each predicate tests one value of the enum it takes, so callers read as sentences.
/// </summary>
public static partial class UnityUtility
{
	#region 陣営
	/// <summary>
	/// Being an extension method, this is called as stand.isPlayer(); isPlayer and isNotPlayer
	/// always return opposite results for the same stand.
	/// </summary>
	public static bool isPlayer(this GameUtility.UnitStand stand)
	{
		return stand == GameUtility.UnitStand.Player;
	}

	public static bool isEnemy(this GameUtility.UnitStand stand)
	{
		return stand == GameUtility.UnitStand.Enemy;
	}

	/// <summary>
	/// True for every stand other than Player, not only Enemy, so it can differ from isEnemy when
	/// UnitStand holds a third value, such as one GetReverse passes through unchanged.
	/// </summary>
	public static bool isNotPlayer(this GameUtility.UnitStand stand)
	{
		return stand != GameUtility.UnitStand.Player;
	}

	public static bool isNotEnemy(this GameUtility.UnitStand stand)
	{
		return stand != GameUtility.UnitStand.Enemy;
	}

	/// <summary>
	/// 相手側の陣営。プレイヤーと敵以外はそのまま返す
	/// </summary>
	public static GameUtility.UnitStand GetReverse(this GameUtility.UnitStand stand)
	{
		// Applying GetReverse twice gives back the value it started from for every stand: Player
		// goes to Enemy and back, and every other value is left alone both times.
		switch (stand)
		{
		case GameUtility.UnitStand.Player:
			return GameUtility.UnitStand.Enemy;
		case GameUtility.UnitStand.Enemy:
			return GameUtility.UnitStand.Player;
		}
		return stand;
	}
	#endregion

	#region サイズ
	public static bool isNormal(this GameUtility.Size size)
	{
		return size == GameUtility.Size.Normal;
	}

	public static bool isLarge(this GameUtility.Size size)
	{
		return size == GameUtility.Size.Large;
	}

	/// <summary>
	/// True for any size other than Normal; it matches isLarge only if Normal and Large are the
	/// sole sizes.
	/// </summary>
	public static bool isNotNormal(this GameUtility.Size size)
	{
		return size != GameUtility.Size.Normal;
	}

	public static bool isNotLarge(this GameUtility.Size size)
	{
		return size != GameUtility.Size.Large;
	}
	#endregion

	#region 属性
	public static bool isNone(this GameUtility.Attr attr)
	{
		return attr == GameUtility.Attr.None;
	}

	/// <summary>
	/// True for Fire, Water, Wood, Holy, Dark and any other attribute that is not None, alike.
	/// </summary>
	public static bool isNotNone(this GameUtility.Attr attr)
	{
		return attr != GameUtility.Attr.None;
	}

	public static bool isFire(this GameUtility.Attr attr)
	{
		return attr == GameUtility.Attr.Fire;
	}

	public static bool isWater(this GameUtility.Attr attr)
	{
		return attr == GameUtility.Attr.Water;
	}

	public static bool isWood(this GameUtility.Attr attr)
	{
		return attr == GameUtility.Attr.Wood;
	}

	public static bool isHoly(this GameUtility.Attr attr)
	{
		return attr == GameUtility.Attr.Holy;
	}

	public static bool isDark(this GameUtility.Attr attr)
	{
		return attr == GameUtility.Attr.Dark;
	}
	#endregion

	#region 攻撃種別
	/// <summary>
	/// Shares its name with the Size overload; the compiler picks between them by the receiver's
	/// enum type, so size.isNormal() and attackType.isNormal() run different methods.
	/// </summary>
	public static bool isNormal(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Normal;
	}

	public static bool isCombo(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Combo;
	}

	public static bool isSkill(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Skill;
	}

	public static bool isCounter(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Counter;
	}

	public static bool isCrossCounter(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.CrossCounter;
	}

	/// <summary>
	/// スキル反射: the reflected skill comes back as a skill counter.
	/// </summary>
	public static bool isSkillReflect(this GameUtility.AttackType type)
	{
		// The name speaks of reflection, but the test is against AttackType.SkillCounter, so a
		// search for that member finds this predicate.
		return type == GameUtility.AttackType.SkillCounter;
	}

	public static bool isSoulAddSkill(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.SoulAddSkill;
	}

	public static bool isAddAttack(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.AddAttack;
	}

	public static bool isAddAttack2(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.AddAttack2;
	}

	public static bool isAddKnockback(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.AddKnockBack;
	}

	public static bool isBuff(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Buff;
	}

	public static bool isCurse(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Curse;
	}

	public static bool isGimmick(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Gimmick;
	}

	public static bool isGun(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Gun;
	}

	public static bool isGravity(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.Gravity;
	}

	public static bool isEdgeArmor(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.EdgeArmor;
	}

	public static bool isForceZero(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.ForceZero;
	}

	public static bool isDefThroughTrap(this GameUtility.AttackType type)
	{
		return type == GameUtility.AttackType.DefThroughTrap;
	}

	/// <summary>
	/// 鉄壁破りでバリアを壊せる攻撃: the attacker's own blows (normal, combo and both counters).
	/// Knockback follow-ups are checked beside it by the caller.
	/// </summary>
	public static bool isAntiIronWallBarrierBreak(this GameUtility.AttackType type)
	{
		// Skill, buff, curse, gun, gravity and follow-up types such as AddAttack or AddKnockBack
		// all return false here; adding a type to this list widens what can break the barrier.
		return type == GameUtility.AttackType.Normal
			|| type == GameUtility.AttackType.Combo
			|| type == GameUtility.AttackType.Counter
			|| type == GameUtility.AttackType.CrossCounter;
	}
	#endregion

	#region アセット種別
	public static bool isUnit(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Unit;
	}

	public static bool isUnitIcon(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.UnitIcon;
	}

	public static bool isStage(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Stage;
	}

	public static bool isGacha(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Gacha;
	}

	public static bool isSound(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Sound;
	}

	public static bool isFontData(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.FontData;
	}

	public static bool isCollabo(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Collabo;
	}

	public static bool isIntruder(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Intruder;
	}

	public static bool isDialog(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Dialog;
	}

	public static bool isPackage(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Package;
	}

	public static bool isTutorial(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Tutorial;
	}

	public static bool isLoginBonusItem(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.LoginBonusItem;
	}

	public static bool isGachaMission(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.GachaMission;
	}

	public static bool isMpMapTexture(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.MpMapTexture;
	}

	public static bool isMpStamp(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.MpStamp;
	}

	/// <summary>
	/// 天候の背景セット
	/// </summary>
	public static bool isMpWeatherBgSet(this GameUtility.AssetBundleType type)
	{
		// Compares against AssetBundleType.MpWeather, whose name differs from the method's;
		// MpWeatherIcon is tested separately below.
		return type == GameUtility.AssetBundleType.MpWeather;
	}

	public static bool isMpWeatherIcon(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.MpWeatherIcon;
	}

	public static bool isDummy(this GameUtility.AssetBundleType type)
	{
		return type == GameUtility.AssetBundleType.Dummy;
	}
	#endregion

	#region 死霊系 (GameUnitModel.NecroType)
	/// <summary>
	/// The values of an enemy's necroType in the enemy data. 0 is an ordinary unit.
	/// </summary>
	private enum NecroKind
	{
		/// <summary>
		/// The members take their implicit numbers in order: None 0, Necromancer 1, Zombie 2, Hades
		/// 3, HadesFood 4, BitOperator 5. The predicates cast them to int and compare with the
		/// data's value, so inserting or reordering a member changes which units they match.
		/// </summary>
		None,
		/// <summary>倒れた死霊を蘇らせる</summary>
		Necromancer,
		/// <summary>死霊使いに蘇らされる</summary>
		Zombie,
		/// <summary>ハーデス: 属性ごとのカウントで強化される</summary>
		Hades,
		/// <summary>ハーデスの食材</summary>
		HadesFood,
		/// <summary>ビットを動かす</summary>
		BitOperator,
	}

	public static bool isNecromancer(int necroType)
	{
		return necroType == (int)NecroKind.Necromancer;
	}

	/// <summary>
	/// The only negated necro test: true for 0, for every other kind, and for any number with no
	/// member at all, such as -1 or 9.
	/// </summary>
	public static bool isNotZombie(int necroType)
	{
		return necroType != (int)NecroKind.Zombie;
	}

	public static bool isHades(int necroType)
	{
		return necroType == (int)NecroKind.Hades;
	}

	public static bool isHadesFood(int necroType)
	{
		return necroType == (int)NecroKind.HadesFood;
	}

	public static bool isBitOperator(int necroType)
	{
		return necroType == (int)NecroKind.BitOperator;
	}
	#endregion

	#region バトル
	/// <summary>
	/// Skills of the large (2x2) units are numbered apart from the others, in this range; the
	/// skill master holds none of them (MasterManager.GetLargeSkill does).
	/// </summary>
	private const int LargeSkillIdMin = 80000;
	private const int LargeSkillIdMax = 99999;

	/// <summary>
	/// Both ends are inclusive: 80000 and 99999 are large skill ids, 79999 and 100000 are not, and
	/// negative ids fall below the range.
	/// </summary>
	public static bool IsLargeSkillIdRange(int skillId)
	{
		return LargeSkillIdMin <= skillId && skillId <= LargeSkillIdMax;
	}

	/// <summary>
	/// カンスト: a damage shown is held within the counter's limit, as Dmg holds its value.
	/// </summary>
	public static long CountStop(long damage)
	{
		// With a limit M read from GameUtility.CountStopDamageValue, a damage above M becomes M
		// and one below -M becomes -M; values between pass through unchanged, sign included.
		long max = GameUtility.CountStopDamageValue;
		// Min caps the top first and Max then floors the result; e.g. with M of 100, a damage of
		// 250 gives Min 100 then Max 100, and -250 gives Min -250 then Max -100.
		return Math.Max(-max, Math.Min(max, damage));
	}
	#endregion
}
