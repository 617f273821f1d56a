/*
 * Response wrapper whose vals field carries the Mp asset bundle lists.
 */
using UnityEngine;

[System.Serializable]
public class WWWMpAssetBundleModel : WWWModel
{
	public WWWMpAssetBundleAdapter vals;
}
