using UnityEngine;

/// <summary>
/// POST exploration request
/// </summary>
[System.Serializable]
public class ExploreGoRequestParams
{
	//-- Fields --
	public int seq;
	/// <summary>
	/// Trip length in hours; it also sets the bonus window length.
	/// </summary>
	public int hour;
	public int muid;
}
