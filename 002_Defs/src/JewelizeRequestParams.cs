using UnityEngine;

/// <summary>
/// POST jewelize request
/// </summary>
[System.Serializable]
public class JewelizeRequestParams
{
	//-- Fields --
	public int[] uids;
}
