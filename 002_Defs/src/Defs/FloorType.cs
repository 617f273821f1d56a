namespace Defs
{
	/// <summary>
	/// The kind of a dungeon's floor list (DungeonUtility.GetDungeonFloorType): it picks the floor
	/// cell and its size.
	/// </summary>
	public enum FloorType
	{
		Normal,
		Limited,
		Technical,
		LimitedTechnical,
		Extra
	}
}
