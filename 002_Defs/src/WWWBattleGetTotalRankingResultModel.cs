// **********************************************************************
// ファイル名      : WWWBattleGetTotalRankingResultModel.cs
//
// バトルランキングモデル
// **********************************************************************
using System;


/// <summary>
/// バトルランキングモデル
/// </summary>
[Serializable]
public class WWWBattleGetRankingResultModel : WWWModel
{
	/// <summary>
	/// The ranking payload lives in vals, following the wrapper pattern used by the other
	/// responses.
	/// </summary>
	public BattleGetRankingResultModel vals;
}

[Serializable]
public class BattleGetRankingResultModel
{
	public int totFlg;          // 総合ランキング受け取り済みフラグ
	public RankingUserModel[] ranking;     // バトルランキング
	public int per;             // パーセント
	public int total;           // トータル人数
	public int sPage;           // ページ

	/// <summary>
	/// HasData is false both when ranking is null and when it is empty, so callers can check it
	/// once before indexing.
	/// </summary>
	public bool HasData
	{
		get
		{
			return ranking != null && 0 < ranking.Length;
		}
	}
}

/// <summary>
/// バトルランキングユーザーモデル
/// </summary>
[Serializable]
public class RankingUserModel : UserInfoModel
{
	public int id;                         //!< バトルID
	public int rank;                       //!< 順位
	public int lMid;                       //!< ユーザーが最後に平定した依頼ID
	/// <summary>
	/// This field has the same name as rgeBPoint in BattleResultModel.
	/// </summary>
	public int rgeBPoint;                   //!< ユーザーの武功値
	public int dPoint;						//!< 武功値増加値
	public int[] vCogs;                    //!< カタチ
	public int[] vEmbs;                    //!< アクセサリー
}
