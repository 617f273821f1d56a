/*
 * Serializable sell request carrying an array of uids to sell.
 */
using UnityEngine;

[System.Serializable]
public class SellRequestParams
{
	//-- Fields --
	public int[] uids;
}
