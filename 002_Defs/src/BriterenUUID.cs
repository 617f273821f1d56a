using System;

/// <summary>
/// 端末識別用 UUID の生成
/// </summary>
public static class BriterenUUID
{
	/// <summary>
	/// 新しい UUID (例: "0f8fad5b-d9cb-469f-a165-70867728950e")
	/// </summary>
	public static string CreateNewUUID()
	{
		return Guid.NewGuid().ToString();
	}
}
