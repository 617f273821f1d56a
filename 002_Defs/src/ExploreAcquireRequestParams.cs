using UnityEngine;

/// <summary>
/// POST exploration acquire
/// </summary>
[System.Serializable]
public class ExploreAcquireRequestParams
{
	//-- Fields --
	public int seq;
	/// <summary>
	/// Must echo the hash that the state or go response returned for this seq.
	/// </summary>
	public string hash;
}
