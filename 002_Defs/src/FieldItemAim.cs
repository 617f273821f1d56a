/// <summary>
/// What a field item works on. The values are stored as ints in the master cache and index the
/// per-aim tables of FieldItemUnitController (Pattern), so keep their order; Num counts them.
/// </summary>
public enum FieldItemAim
{
	Atk,
	Def,
	Mov,
	Critical,
	Dodge,
	Recovery,
	SkillTurn,
	AwkAtk,
	AwkShield,
	AwkRecovery,
	AwkSkillTurn,
	AwkStun,
	AwkSkillPillar,
	Num,
}
