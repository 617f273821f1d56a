/// <summary>
/// A recovery item's FieldItemType read as its use: Mul heals a percentage of max HP, Add a value.
/// </summary>
public enum FieldItemUseType
{
	Percent,
	Value,
}
