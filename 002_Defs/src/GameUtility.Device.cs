//***********************************************************
// ゲームユーティリティ：端末
//***********************************************************
using UnityEngine;

public static partial class GameUtility
{
	/// <summary>
	/// 文字列を端末のクリップボードに写す
	/// </summary>
	public static void CopyToClipBoard(string text)
	{
		// Setting Unity's GUIUtility.systemCopyBuffer replaces the device clipboard contents with
		// text.
		GUIUtility.systemCopyBuffer = text;
	}
}
