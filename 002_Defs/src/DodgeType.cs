/// <summary>
/// Dodge result of one hit: not decided yet, dodged, or decided as not dodged.
/// </summary>
public enum DodgeType
{
	None,
	Dodge,
	NotDodge,
}
