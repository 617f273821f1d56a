using UnityEngine;

/// <summary>
/// GET response from exploration
/// </summary>
[System.Serializable]
public class WWWExploreGoResultModel : WWWModel
{
	public ExploreGoResultModel vals;
}

[System.Serializable]
public class ExploreGoResultModel
{
	/// <summary>
	/// Store this hash; acquiring the reward later needs it.
	/// </summary>
	public string hash;
	public string endAt;
}
