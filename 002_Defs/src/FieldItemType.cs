/// <summary>
/// How a field item applies its value: multiplied, added, or taking over. Stored as an int in the
/// master cache and read by UnitController as FieldItemUseType (Mul is a percentage, Add a value).
/// </summary>
public enum FieldItemType
{
	Mul,
	Add,
	Over,
}
