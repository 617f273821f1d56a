/// <summary>
/// What an extra gacha costs: ExtraGachaModel.pay from the server.
/// </summary>
public enum GachaPayType
{
	None,
	BTicket,
	Gp,
	Coin,
	Crystal,
	Stone,
}
