// **********************************************************************
// ファイル名      : WWWBattleFightModel.cs
//
// バトル開始モデル
// **********************************************************************
using System;

/// <summary>
/// バトル開始モデル
/// </summary>
[Serializable]
public class WWWBattleFightModel : WWWModel
{
	/// <summary>
	/// This class adds only this payload field to what it inherits from WWWModel.
	/// </summary>
	public BattleFightModel vals;
}
