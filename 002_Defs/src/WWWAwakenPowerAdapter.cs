/*
 * Serializable holder for an array of AwakenPowerMasterModel entries.
 */
using UnityEngine;

[System.Serializable]
public class WWWAwakenPowerAdapter
{
	public AwakenPowerMasterModel[] awakens;
}
