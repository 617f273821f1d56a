/// <summary>
/// When a field item held by a unit runs down: once a turn, or once an attack.
/// </summary>
public enum FieldItemPattern
{
	Turn,
	Count,
}
