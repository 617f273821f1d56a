/// <summary>
/// ExtraGachaModel.limit from the server: 2 is a total limit and 3 a daily one (see
/// ExtraGachaModel.IsTotalLimit and IsDailyLimit).
/// </summary>
public enum GachaLimitType
{
	Unlimited = 0,
}
