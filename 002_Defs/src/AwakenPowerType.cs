/// <summary>
/// A unit's awaken power (AwakenPowerMasterModel.type). None has no power; the others are the
/// powers UnitAwakenController registers, in its order, with TrapSetAssist the highest.
/// </summary>
public enum AwakenPowerType
{
	None = 0,
	Unfined = 1,
	WeakPoint = 2,
	SkillPillar = 3,
	ItemGenerate = 4,
	ComboCounter = 5,
	TrapBootSelf = 6,
	ItemEffectUp = 7,
	RangedSkillPillar = 8,
	SkipBoost = 9,
	TrapSetAssist = 10
}
