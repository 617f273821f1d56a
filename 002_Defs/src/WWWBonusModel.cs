// **********************************************************************
// ファイル名      : WWWBonusModel.cs
//
// 全てのボーナスモデル
// **********************************************************************
using System;

/// <summary>
/// ボーナスモデル
/// </summary>
[Serializable]
public class WWWBonusModel : WWWModel
{
	/// <summary>
	/// The bonus list lives in vals, inside BonusModelList.
	/// </summary>
	public BonusModelList vals;
}

[Serializable]
public class BonusModelList
{
	public BonusModel[] bonuses;
}

/// <summary>
/// ボーナスモデル
/// </summary>
[Serializable]
public sealed class BonusModel
{
	/// <summary>
	/// beginAt and endAt stay raw strings, and the BeginAt and EndAt properties parse them.
	/// </summary>
	public string beginAt;
	public GameUtility.Week dwDay;
	public string endAt;
	public int dungId;
	public GameUtility.BonusType type;
	public int arg;

	/// <summary>
	/// GameUtility.ParseDate runs again on every access, because the result is not cached.
	/// </summary>
	public DateTime BeginAt
	{
		get { return GameUtility.ParseDate(beginAt); }
	}

	public DateTime EndAt
	{
		get { return GameUtility.ParseDate(endAt); }
	}
}
