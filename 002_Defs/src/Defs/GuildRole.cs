namespace Defs
{
	/// <summary>
	/// The player's place in a guild; saved as its number.
	/// </summary>
	public enum GuildRole
	{
		None = 0,
		Member = 1,
		Master = 2,
	}
}
