/// <summary>
/// What an enemy drops when it falls. Sent by the server as an int; None (0) means no drop.
/// </summary>
public enum AwardType
{
	None,
	Coin,
	Ticket,
	Pawn,
}
