/// <summary>
/// Abilities whose area is drawn on the field, by ability id (see Ability): the attack and
/// defence raise of the three DefInc sizes and the three trap releases.
/// </summary>
public enum CharAbilitySheet
{
	AtkDefUpNear = Ability.DefIncS,
	AtkDefUpFar = Ability.DefIncM,
	AtkDefUpStraight = Ability.DefIncL,
	TtapRelease = Ability.TrapRelease1,
	TtapReleaseStr = Ability.TrapRelease2,
	TtapReleaseAll = Ability.TrapRelease3,
}
