using UnityEngine;

/// <summary>
/// GET response from jewelize
/// </summary>
[System.Serializable]
public class WWWJewelizeResultModel : WWWModel
{
	/// <summary>
	/// Jewelize payload, read from the response wrapper's vals field.
	/// </summary>
	public JewelizeResultModel vals;
}

[System.Serializable]
public class JewelizeResultModel
{
	public JewelModel[] jewels;
}
