//***********************************************************
// ゲームユーティリティ：最初に読むアセット
//***********************************************************

public static partial class GameUtility
{
	/// <summary>
	/// 場所の決まったアセット（ゲームのフォント）のダウンロードを WWWManager に積む。
	/// 読み込み済みなら積まない。
	/// </summary>
	public static void SetAbsoluteAssetOperation(WWWManagerDelegate target, AssetBundleLoadCallBack callback)
	{
		// The cache check means a call after the font is loaded queues nothing, and callback is
		// not invoked by this method in that case.
		if (!CommonFactory.Instance.CachedFontData(FontDataType.Game))
		{
			CommonFactory.Instance.AssetBundleFontDownload(FontDataType.Game, target, callback);
		}
	}
}
