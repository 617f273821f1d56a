/*
 * Server result for the trade list, split into normal and bonus lists. Each list carries its time
 * window and items, and each item reports whether the current user can afford it and how many
 * exchanges remain.
 */
using UnityEngine;
using System;

[System.Serializable]
public class WWWTradeGetListResultModel : WWWModel
{
	public TradeGetListResultModel vals;
}

[System.Serializable]
public class TradeGetListResultModel
{
	public TradeListModel[] normal;
	public TradeListModel[] bonus;
}

[System.Serializable]
public class TradeListModel
{
	public int eid;
	public string beginAt;
	public string endAt;
	public string description;
	public TradeItemModel[] items;

	public DateTime BeginAt {
		get {
			// A missing start counts as open from the earliest time.
			if (string.IsNullOrEmpty(beginAt)) {
				return DateTime.MinValue;
			}

			return GameUtility.ParseDate(beginAt);
		}
	}
	
	public DateTime EndAt { 
		get {
			// A missing end means the list never closes.
			if (string.IsNullOrEmpty(endAt)) {
				return DateTime.MaxValue;
			}
			return GameUtility.ParseDate(endAt);
		}
	}
}

[System.Serializable]
public class TradeItemModel
{
	public int id;
	public string name;
	public string comment;
	public int limit;
	public int exchanged;
	public int resource_type;
	public int resource;
	public int type;
	public int number;
	public TradeItemItemModel item;
	public AddUnitModel unit;
	public TradeItemDungeonModel dungeon;

	public bool IsTradeable 
	{
		get {
			var user = UserManager.Instance.User;
			// Compares the user's current balance with the price in resource; any resource_type
			// other than 0 or 1 is not tradeable.
			if (0 == this.resource_type) {/* コイン */
				return (user.Coin >= this.resource);
			}
			else if (1 == this.resource_type) {/* スカウトコイン */
				return (user.Scoin >= this.resource);
			}
			return false;
		}
	}

	public bool IsLimited 
	{
		// A limit of 0 or less means no cap.
		get { return 0 < this.limit; }
	}

	public int RemainCount 
	{
		// Not clamped and meaningful only when IsLimited; e.g. limit 5 and exchanged 2 give 3.
		get { return this.limit - this.exchanged; }
	}
}
