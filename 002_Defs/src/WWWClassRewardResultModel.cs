// **********************************************************************
// ファイル名      : WWWClassRewardResultModel.cs
//
// 好敵手ランキング報酬(API：GetBattleClassRewards)モデル
// **********************************************************************
using System;

/// <summary>
/// 好敵手ランキング報酬(API：GetBattleClassRewards)モデル
/// </summary>
[Serializable]
public class WWWClassRewardResultModel : WWWModel
{
	/// <summary>
	/// The class reward list lives in vals.
	/// </summary>
	public ClassRewardResultModel vals;
}

/// <summary>
/// 好敵手ランキング報酬モデル
/// </summary>
[Serializable]
public class ClassRewardData
{
	/// <summary>
	/// Each row pairs cls and bPoint with up to five flat reward groups.
	/// </summary>
	public int cls;
	public int bPoint;
	/// <summary>
	/// Each reward is a group re1 to re5 of Type, Id, Cnt and Opt, with no array to loop over.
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
public class ClassRewardResultModel
{
	/// <summary>
	/// The array is used as deserialized, and nothing here checks it for null or empty.
	/// </summary>
	public ClassRewardData[] rewards;
}
