/*
 * One reward entry from a mail or mission; RewardType casts the raw type integer to the enum so
 * callers can compare it against Invalid.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 報酬データ
/// </summary>
[Serializable]
public class AdminDetailPresentData
{
	public int type;
	public int cnt;
	public int id;
	public string aid;
	public int monLv;
	public int monSlv;
	public int sub1Attr;
	public int sub2Attr;
	public List<BadgeModel> badges;

	/// <summary>通信データを報酬として使いやすい形式に変換</summary>
	public GameUtility.RewardType RewardType
	{
		get { return (GameUtility.RewardType)type; }
	}
}
