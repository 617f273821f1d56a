//***********************************************************
// ゲームユーティリティ：ガチャの支払い
//***********************************************************

public static partial class GameUtility
{
	/// <summary>
	/// ガチャを引くのに払うものの報酬の種類
	/// </summary>
	public static RewardType GachaPayTypeToRewardType(GachaPayType payType)
	{
		// Gp pays with RewardType.Point, the only kind whose name differs; None and any value not
		// listed give RewardType.None.
		switch (payType)
		{
		case GachaPayType.BTicket:
			return RewardType.BTicket;
		case GachaPayType.Gp:
			return RewardType.Point;
		case GachaPayType.Coin:
			return RewardType.Coin;
		case GachaPayType.Crystal:
			return RewardType.Crystal;
		case GachaPayType.Stone:
			return RewardType.Stone;
		}
		return RewardType.None;
	}
}
