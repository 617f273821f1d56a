/// <summary>
/// アセットバンドル読み込み完了時のコールバック
/// </summary>
/// <param name="id">読み込んだアセットの ID</param>
/// <param name="type">アセットの種類</param>
public delegate void AssetBundleLoadCallBack(int id, GameUtility.AssetBundleType type);
