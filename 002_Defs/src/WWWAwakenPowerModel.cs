/*
 * Response wrapper whose vals field holds the awaken power adapter.
 */
using UnityEngine;

[System.Serializable]
public class WWWAwakenPowerModel : WWWModel
{
	public WWWAwakenPowerAdapter vals;
}
