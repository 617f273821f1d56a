/*
 * Serializable exploration-acquire response, including rewards that each report one type code and
 * one count.
 */
using UnityEngine;

/// <summary>
/// GET response from exploration acquire
/// </summary>
[System.Serializable]
public class WWWExploreAcquireResultModel : WWWModel
{
	public ExploreAcquireResultModel vals;
}

[System.Serializable]
public class ExploreRewardModel
{
	public int coin;
	public int point;
	public int ticket;
	public AddUnitModel unit;
	
	public int Type {
		get {
			// The first positive amount among coin, point and ticket decides the code; otherwise
			// the unit's mid is used. Example: coin 0 and point 30 give 400.
			if (0 < this.coin) {
				return 500;
			}
			else if (0 < this.point) {
				return 400;
			}
			else if (0 < this.ticket) {
				return 700;
			}
			else {
				return this.unit.mid;
			}
		}
	}
	public int Count {
		get {
			// Follows the same order as Type, so a point reward of 30 gives 30 and a unit reward
			// gives its muid.
			if (0 < this.coin) {
				return this.coin;
			}
			else if (0 < this.point) {
				return this.point;
			}
			else if (0 < this.ticket) {
				return this.ticket;
			}
			else {
				return this.unit.muid;
			}
		}
	}
}

[System.Serializable]
public class ExploreAcquireResultModel
{
	//-- Fields --
	public long coin;
	public int point;
	public int bTicket;
	public int muid;
	public int lv;
	public int exp;
	
	public ExploreRewardModel[] explore;
	
	// 優しい報酬完遂したindex。7が含まれていたらメインストーリー解放
	public int[] misClear;
}
