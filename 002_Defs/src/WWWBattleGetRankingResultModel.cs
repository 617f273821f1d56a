// **********************************************************************
// ファイル名      : WWWBattleGetRankingResultModel.cs
//
// バトルランキングモデル
// **********************************************************************
using System;

/// <summary>
/// バトルランキングモデル
/// </summary>
[Serializable]
public sealed class WWWBattleGetUsersResultModel : WWWModel
{
	/// <summary>
	/// The payload lives in vals, following the same wrapper pattern as the other WWWModel
	/// responses.
	/// </summary>
	public BattleGetUsersResultModel vals;
}

[Serializable]
public sealed class BattleGetUsersResultModel
{
	/// <summary>
	/// The array is used as deserialized, and nothing here guards against null.
	/// </summary>
	public BattleUserModel[] users;
}

/// <summary>
/// バトルランキングユーザーモデル
/// </summary>
[Serializable]
public sealed class BattleUserModel : UserInfoModel
{
	public int id;                         //!< バトルID
	public int lMid;                       //!< ユーザーが最後に平定したクエストID
	public int point;                       //!< ユーザーの総平定数
	public int bPoint;                      //!< ユーザーの武功値
	/// <summary>
	/// vCogs and vEmbs are int arrays, and no length is fixed for them here.
	/// </summary>
	public int[] vCogs;                    //!< カタチ
	public int[] vEmbs;                    //!< アクセサリー
}
