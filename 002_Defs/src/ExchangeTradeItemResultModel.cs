/*
 * Server response for an item exchange: vals carries coin and scoin amounts plus any item, units
 * or dungeon granted.
 */
using UnityEngine;

[System.Serializable]
public class WWWExchangeTradeItemResultModel : WWWModel
{
	public ExchangeTradeItemResultModel vals;
}

[System.Serializable]
public class ExchangeTradeItemResultModel
{
	public long coin;
	public long scoin;
	public TradeItemItemModel item;
	public AddUnitModel[] unit;
	public ReleasedDungeonModel dungeon;
}
