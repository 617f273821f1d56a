/// <summary>
/// Numbers master data kinds from zero; Num, worth 11, counts the entries before it.
/// </summary>
public enum MasterDataType
{
	NDungeon = 0,
	SDungeon,
	GDungeon,
	FItem,
	Unit,
	LUnitOpt,
	Skill,
	LeaderSkill,
	LargeSkill,
	SlateReward,
	Asset,
	Num
};
