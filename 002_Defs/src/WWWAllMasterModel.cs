/*
 * Response wrapper whose vals field carries the whole AllMasterModel payload.
 */
using UnityEngine;

[System.Serializable]
public sealed class WWWAllMasterModel : WWWModel
{
	public AllMasterModel vals;
}
