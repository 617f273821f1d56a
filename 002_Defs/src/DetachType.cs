/// <summary>
/// A state the battle explanation checks besides its buff types.
/// </summary>
public enum DetachType
{
	None,
	Charge,
}
