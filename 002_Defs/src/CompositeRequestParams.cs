using UnityEngine;

/// <summary>
/// POST composition request
/// </summary>
[System.Serializable]
public class CompositeRequestParams
{
	//-- Fields --
	/// <summary>
	/// base ユニットのuid
	/// </summary>
	public int baseUid;
	/// <summary>
	/// 素材ユニットのuid配列
	/// </summary>
	public int[] materialUids;
	/// <summary>
	/// 素材エキスパートオーブとソウルオーブ
	/// </summary>
	public CompositeJewelModel[] materialJewels;
	/// <summary>
	/// バッジの id 配列（中身は同じ場合もある）
	/// </summary>
	public int[] badgeIds;
}
