// **********************************************************************
// ファイル名      : WWWBattleRewardResultModel.cs
//
// 好敵手ランキング等級別報酬(API：GetBattleRankingRewards)モデル
// **********************************************************************
using System;

/// <summary>
/// 好敵手ランキング等級別報酬(API：GetBattleRankingRewards)モデル
/// </summary>
[Serializable]
public class WWWBattleRewardResultModel : WWWModel
{
	/// <summary>
	/// The tier reward list lives in vals.
	/// </summary>
	public BattleRewardResultModel vals;
}

/// <summary>
/// 好敵手ランキング等級別報酬モデル
/// </summary>
[Serializable]
public class BattleRewardData
{
	/// <summary>
	/// minLv and maxLv mark the range for this row, but no code here compares anything against
	/// them.
	/// </summary>
	public int minLv;
	public int maxLv;
	/// <summary>
	/// Up to five rewards are stored as flat groups re1 to re5, each with Type, Id, Cnt and Opt, so
	/// readers must name each group because there is no array.
	/// </summary>
	public int re1Type;
	public int re1Id;
	public int re1Cnt;
	public int re1Opt;
	public int re2Type;
	public int re2Id;
	public int re2Cnt;
	public int re2Opt;
	public int re3Type;
	public int re3Id;
	public int re3Cnt;
	public int re3Opt;
	public int re4Type;
	public int re4Id;
	public int re4Cnt;
	public int re4Opt;
	public int re5Type;
	public int re5Id;
	public int re5Cnt;
	public int re5Opt;
}

[Serializable]
public class BattleRewardResultModel
{
	/// <summary>
	/// The array is used as deserialized, and nothing here checks it for null or empty.
	/// </summary>
	public BattleRewardData[] rewards;
}
