/// <summary>
/// The kind of a large unit's one-time entry (LUnitOptOneTimeModel.flg, an int from the master
/// data). Up to MultiHpLastSkill the values index LargeUnitController's one-time action table, so
/// keep their numbers; the hades counts are checked as the range HadesCounts..HadesCountsDark.
/// MultiHp only holds the multi-HP setting and has no action.
/// </summary>
public enum SkillOneTimeKind
{
	None = 0,
	Random = 1,
	ZanHp = 2,
	TotalDmg = 3,
	UsedSkill = 4,
	MaxCombo = 5,
	PassTurn = 6,
	PlayerUnitNum = 7,
	PlayerOneUnitHp = 8,
	PlayerOneUnitHpPercent = 9,
	SelfPassTurn = 10,
	HadesCounts = 11,
	HadesCountsFire = 12,
	HadesCountsWater = 13,
	HadesCountsWood = 14,
	HadesCountsHoly = 15,
	HadesCountsDark = 16,
	PlayerHasMonsterId_100 = 17,
	PlayerHasMonsterId_50 = 18,
	PlayerHasMonsterId_30 = 19,
	PlayerHasMonsterId_1 = 20,
	PlayerHasMonsterId_Dead = 21,
	EnemyHasMonsterId_100 = 22,
	EnemyHasMonsterId_50 = 23,
	EnemyHasMonsterId_30 = 24,
	EnemyHasMonsterId_1 = 25,
	EnemyHasMonsterId_Dead = 26,
	TransformTakenDamage = 27,
	TransformPerfectRegistBroken = 28,
	MultiHpReset = 30,
	MultiHpLastSkill = 31,
	MultiHp = 32,
}
