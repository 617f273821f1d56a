/*
 * Holds shared enums, a delegate, a struct and flag constants used across the game code. Most
 * enums number their members implicitly from 0, so inserting or reordering a member shifts every
 * later value and changes the meaning of any stored integer. Several enums end with a count member
 * (Num, TOTAL or Max) equal to the number of members before it.
 */
using UnityEngine;

/// <summary>
/// Values run from 0 in declaration order. Appending new members at the end keeps existing values
/// stable.
/// </summary>
public enum GameEffect
{
	Recovery,
	Combo,
	LargeCombo,
	Critical,
	Skill,
	ShowUnit,
	ShowLargeUnit,
	CollectSkill,
	GetFieldItem,
	LeaderSkillActive,
	BindArrow,
	AttrChange,
	Stun,
	LargeStun,
	StartStun,
	StartLargeStun,
	DebuffClear,
	BuffClear,
	PartySkill,
	ComboPlus,
	LargeComboPlus,
	ComboCountUp,
	AroundTrap,
	PerfectGuardSkillDmgCounter,
	UnPerfectGuardSkillDmgCounter,
	Revive,
	Charging,
	IgnoreBuffCrash,
	StunDmgSkill,
	RepositionSkill,
	MovingAttackPreEff,
	EdgeArmor,
	Curse,
	Gravity,
	AbilityBarrier,
	LargeAbilityBarrier,
	AbilityBarrierBreak,
	LargeAbilityBarrierBreak,
	Co005AbilityBarrier,
	Co005LargeAbilityBarrier,
	Co005AbilityBarrierBreak,
	Co005LargeAbilityBarrierBreak,
	CurseAttachedDark,
	SkillTurnInc,
	SkillTurnDec,
	CurseAttachedFire,
	CurseAttachedWater,
	CurseAttachedWood,
	CurseAttachedHoly,
	CurseTurnFire,
	CurseTurnWater,
	CurseTurnWood,
	CurseTurnHoly,
	CurseTurnDark,
	SkillTurnStopTurn,
	SleepContinue,
	GimmikHit,
	CrossCounter,
	SkillTurnInc2,
	HpReverse1x1,
	HpReverse2x2,
	Co011SkillHit,
	Co011SkillHitB,
	Co011SEff_L,
	Co011SEff_R,
	Co013Smoke,
	Co013Smoke2,
	Co013ArrowHit,
	Co013ArrowFlame,
	Co013Light,
	Co013Feather,
	Co013Ripple,
	ChainPlus,
	Co005yskill,
	IronWall,
	IronWallCrash,
	Co010SkillSpark,
	AwakenOk,
	HadesSoulIn,
	AwakenCutInDeco01,
	AwakenCutInDeco02,
	AwakenCutInDeco03,
	AwakenTrans1,
	AwakenTrans2,
	BlackMist,
	AwakenWeakPoint,
	BossAuraStart,
	BossAuraLarge,
	BossAuraNormal,
	HadesAuraLarge,
	HadesAuraNormal,
	HadesFoodAuraLarge,
	HadesFoodAuraNormal,
	AwakenStun,
	SkillPillarCreatePlayer,
	SkillPillarCreateEnemy,
	SkillPillarHit,
	SkillPillarDestroyPlayer,
	SkillPillarDestroyEnemy,
	PowerUpTrap,
	BlockAnimation,
	HyperRegist01,
	HyperRegist02,
	HyperRegist03,
	HyperRegistBroken,
	NotoriousMessage,
	MeleeSkillFire,
	MeleeSkillWater,
	MeleeSkillWood,
	MeleeSkillHoly,
	MeleeSkillDark,
	PoisonMarsh,
	FieldObj,
	SweatSome,
	SweatAlot,
	Co020r1Hit,
	MeshDev,
	DebuffTurnDec,
	EffectSeal,
	SkillPillarLvUp,
	SkillMove,
	ReliefPenetration,
}

public enum GameInputType
{
	Main = 1,
	Gui = 2,
	/// <summary>
	/// All is 3, which equals Main | Gui (1 | 2). A bit test for either flag therefore succeeds on
	/// All, even though the enum has no [Flags] attribute.
	/// </summary>
	All = 3,
}

public enum GameMode
{
	Dungeon,
	Battle,
	GVM,
	/// <summary>
	/// Num is 3, the count of modes.
	/// </summary>
	Num,
}

public enum GameText
{
	Damage,
	PopDamage,
	Recovery,
	Counter,
	Dodge,
	Critical,
	CollectSkill,
	UnitAtk,
	Combo,
	GetFItem,
	Trample,
	AwakenOk,
	ComboCounter,
	AntiCross,
	CollectTSkill,
	/// <summary>
	/// Num is 15.
	/// </summary>
	Num,
}

public enum HomingType
{
	Fire,
	Water,
	Wood,
	Holy,
	Dark,
	Co05,
	/// <summary>
	/// TOTAL is 6, counting every member before it.
	/// </summary>
	TOTAL,
}

public enum LeaderSkillTarget
{
	/// <summary>
	/// All is 0 and carries no bit, so it can only be matched by equality. The attribute values are
	/// powers of two, so for example AttrFire | AttrWater is 3.
	/// </summary>
	All = 0,
	AttrFire = 1,
	AttrWater = 2,
	AttrWood = 4,
	AttrHoly = 8,
	AttrDark = 16,
}

public enum LeaderSkillType
{
	Dynamic,
	Static,
}

/// <summary>
/// A delegate that takes no arguments and returns a Dmg.
/// </summary>
public delegate Dmg OverflowCheckRambda();

public enum SkillHandlerType
{
	Unit,
	Field,
	SkillPillar,
	Num,
}

public enum SkillKind
{
	Atk,
	Recovery,
	BuffUp,
	BuffDown,
	BindArrow,
	EnhanceAtk,
	Revive,
	CriticalUp,
	MovingAttack,
	Gravity,
	HpReverse,
	SkillCountUp,
	SkillCountDown,
	RemakedDetach,
	CreateFieldObj,
	MoveOpposite,
	MoveSelf,
	/// <summary>
	/// Num is 17. SkillPillar follows it with value 18, so a loop from 0 up to Num never reaches
	/// SkillPillar.
	/// </summary>
	Num,
	/// <summary>A cell a skill pillar stands on; its marks are drawn in their own colour.</summary>
	SkillPillar,
}

public enum SkillType
{
	Chain,
	Soon,
	Num,
}

public enum SpriteEffectType
{
	GaugeCrashParticle,
	AtkDrainParticle,
	Co011SkillThrow,
	Co007SkillHead,
	Co007SkillMagicSquare,
	Co013SkillWitchWheel,
	Co013SkillArrow,
	ChainPlus,
	Co010LightBall,
	HadesSoulFire,
	HadesSoulWater,
	HadesSoulWood,
	HadesSoulHoly,
	HadesSoulDark,
	MovingAttack,
	SkillPillarLvUpEff,
	GameSprite,
	MoveableIcon,
}

/// <summary>
/// As a struct, assigning or passing it copies all four fields. handler is a delegate reference, so
/// every copy shares the same delegate object.
/// </summary>
public struct StSkillQueue
{
	public UnitController unit;
	public System.Action<UnitController> handler;
	public bool isAwaken;
	public bool isSecondSkill;
}

public enum StaticSE
{
	HomingHit = 0,
	WheelShot = 1,
	WheelHit = 2,
	AwakenForceStun = 3,
	HadesSoulOut = 4,
	HadesSoulIn = 5,
	SetTrap = 6,
	GameClear = 7,
	BlockIn = 8,
	BlockOut = 9,
	BlockDefense = 10,
	FieldMessage = 11,
	MeleeSkill = 12,
	Co015n2Hit = 13,
	FieldShake = 14,
	Bokosuka = 15,
	Cursor = 16,
	SkillMovePlaying = 17,
	SkillMoveEnd = 18,
	/// <summary>
	/// Num is 19 and counts the entries 0 to 18. None is -1, outside that range, so it cannot index
	/// an array sized by Num.
	/// </summary>
	Num = 19,
	None = -1,
}

public enum TransformVisualType
{
	/// <summary>
	/// Undefined is 0, which makes it the default value of an unset field.
	/// </summary>
	Undefined,
	Wave,
	FlashChange,
}

[System.Serializable]
public static class UNIT_MODEL_GFLAGS
{
	/// <summary>
	/// Each constant is a distinct bit, so they combine with | and are tested with &amp;. For
	/// example, USED_AWAKEN_SKILL_THIS_TURN | IS_MULTI_HP_LAST_SKILL is 5. As const fields, their
	/// values are compiled into every caller.
	/// </summary>
	public const int USED_AWAKEN_SKILL_THIS_TURN = 1;
	public const int IS_MULTI_HP_RESET = 2;
	public const int IS_MULTI_HP_LAST_SKILL = 4;
}

public enum YellType
{
	Heal,
	AttackUp,
	SkillBoost,
	DebuffTurnDec,
	TPBoost,
	/// <summary>
	/// Max is 5.
	/// </summary>
	Max,
}
