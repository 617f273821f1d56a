using System;

/// <summary>
/// 全受け取りAPI結果
/// </summary>
[Serializable]
public class WWWReceiveGiftResultModel : WWWModel
{
	/// <summary>
	/// Result of claiming every gift; vals holds the moon stones granted.
	/// </summary>
	public ReceiveGiftResultModel vals;
}

/// <summary>
/// 全受け取りAPI結果 結果値
/// </summary>
[Serializable]
public class ReceiveGiftResultModel
{
	/// <summary>ムーンストーン</summary>
	public int mstone;
}
