/// <summary>
/// Large-unit handling of an area's AI. Alter moves only the large unit picked for the turn.
/// </summary>
public enum AI_MODE
{
	Normal,
	Alter,
}
