/// <summary>
/// States shown only as an icon, with no BuffType behind them.
/// </summary>
public enum BuffTypeOnlyIcon
{
	None,
	Charge,
	AutoSkill,
}
