/*
 * Response wrapper whose vals field carries one set of asset bundle category lists.
 */
using UnityEngine;

[System.Serializable]
public class WWWAssetBundleModel : WWWModel
{
	public WWWAssetBundleAdapter vals;
}
