// **********************************************************************
// ファイル名      : DialogPageButtonModel.cs
//
// ダイアログボタンモデル
// **********************************************************************
using System;

/// <summary>
/// ダイアログボタンモデル
/// </summary>
[Serializable]
public class DialogPageButtonModel
{
	public string label;//!< ボタンのラベル
	public int color;	//!< ボタンの色
	/// <summary>
	/// -1 ends the visible button list in DialogPageModel.ButtonCount.
	/// </summary>
	public int action;	//!< ボタンに紐づくアクション
}
