namespace Defs
{
	/// <summary>
	/// Where a gacha is run from. Each kind is one bit of MenuManager's gacha skip flags, so the
	/// values stay below 32.
	/// </summary>
	public enum GachaKind
	{
		Premium,
		Market,
		Mail,
		LoginBonus,
		GachaMission,
	}
}
