using System;

/// <summary>
/// The user's state after a cleared dungeon, as the server sends it back. Totals (coin, mstone,
/// bTicket, slate, lv, exp) are after the clear; the gain* fields say how much the clear added.
/// </summary>
[Serializable]
public class ResultModel
{
	public int lv;
	public long exp;
	public int gainLv;
	public long gainExp;

	/// <summary>
	/// Total exp at the start of each rank from the old rank on; gainLv + 2 entries.
	/// </summary>
	public long[] upExp;

	public int staMax;
	public int costMax;

	public long coin;
	public int gainCoin;
	public int mstone;
	public int gainMstone;
	public int bTicket;
	public int gainBTicket;
	public int slate;
	public int gainSlate;

	/// <summary>
	/// Units won, rank-up bonuses (null when the rank did not change) and cleared missions.
	/// </summary>
	public AddUnitModel[] units;
	public ResultBonus[] bonuses;
	public int[] misClear;

	/// <summary>
	/// Emblems earned by the clear.
	/// </summary>
	public int[] emblems;

	/// <summary>
	/// 1 when the floor's reward was given.
	/// </summary>
	public int reward;

	/// <summary>
	/// The dungeon and floor opened next.
	/// </summary>
	public int nDungId;
	public int nFid;

	public UserFloorLimitation floorLimitation;

	/// <summary>
	/// Battle-period fever: flag and its end.
	/// </summary>
	public int bpBonusFlg;
	public string bpBonusEnd;

	public bool HasEmblem
	{
		get { return this.emblems != null && this.emblems.Length > 0; }
	}

	public bool HasReward
	{
		get { return this.reward > 0; }
	}
}
