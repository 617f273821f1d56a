namespace Defs
{
	/// <summary>
	/// Ability group ids of the ability master (gid_1, gid_2). Groups are numbered from FlyingGroup
	/// (1) to SlowResist (30), the range the filters scan; 0 is an ability with no group, named
	/// None or Empty by its readers.
	/// </summary>
	public enum AbilityGroup
	{
		None = 0,
		Empty = 0,
		FlyingGroup = 1,
		AdditionalAttackGroup = 2,
		SlowResist = 30
	}
}
