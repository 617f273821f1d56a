using UnityEngine;

/// <summary>
/// GET response SellResult
/// </summary>
[System.Serializable]
public class WWWSellResultModel : WWWModel
{
	/// <summary>
	/// Sale payload, read from the response wrapper's vals field.
	/// </summary>
	public SellResultModel vals;
}

[System.Serializable]
public class SellResultModel
{
	//-- Fields --
	/// <summary>
	/// コイン (a gold)
	/// </summary>
	public long coin;
	/// <summary>
	/// シルバー (a silver)
	/// </summary>
	public long scoin;
}
