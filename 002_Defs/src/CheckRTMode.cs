/// <summary>
/// Which requests MenuManager.CheckRTData makes: the RT data, the multiplayer chain, or both.
/// </summary>
public enum CheckRTMode
{
	None,
	All,
	OnlyRt,
	OnlyMp,
	RtAll,
}
