// **********************************************************************
// ファイル名      : CurseAbiFixerModel.cs
//
// 呪い能力補正モデル
// **********************************************************************
using System;

/// <summary>
/// 呪い能力補正モデル
/// </summary>
[Serializable]
public class CurseAbiFixerModel
{
	/// <summary>
	/// Plain serializable data with no logic, so these five ints are carried as they are and their
	/// ranges are not checked.
	/// </summary>
	public int lv;
	public int prob;
	public int rate;
	public int turn;
	public int maxTurn;
}
