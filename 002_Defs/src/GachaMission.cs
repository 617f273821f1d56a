/*
 * One gacha mission, holding up to four gacha ids, a display flag and a reward list.
 */
using System;

/// <summary>
/// ガチャミッション
/// </summary>
[Serializable]
public sealed class GachaMission
{
	public long id;
	public int gid_1;
	public int gid_2;
	public int gid_3;
	public int gid_4;
	public int seq;
	public int times;
	public int display;
	public string title;
	public AdminDetailPresentData[] reward;

	public bool Display { get { return (this.display != 0); } }

	public bool ContainsGid(int gid)
	{
		// A gid of 0 never matches, so unused slots left at 0 cannot make ContainsGid true.
		if (gid == 0) return false;

		return (this.gid_1 == gid || this.gid_2 == gid || this.gid_3 == gid || this.gid_4 == gid);
	}

	public int GetRewardCount()
	{
		if (this.reward == null) return 0;

		int cnt = 0;
		// Counts the entries whose type is not Invalid, not the sum of their cnt values.
		for (int i = 0, iMax = this.reward.Length; i < iMax; ++i)
		{
			if (this.reward[i].RewardType != GameUtility.RewardType.Invalid) ++cnt;
		}
		return cnt;
	}
}
