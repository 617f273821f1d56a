/// <summary>
/// Bonus of a dungeon run, sent by the server as an int.
/// </summary>
public enum DungeonBonusType
{
	Standard,
	Coin,
	Exp,
}
