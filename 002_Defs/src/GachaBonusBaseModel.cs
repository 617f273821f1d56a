/*
 * Shared gacha fields: BeginAt and EndAt parse their strings again through GameUtility.ParseDate
 * on each read, and IsValidAssetVer requires aVer above 0.
 */
using System;

/// <summary>
/// ユーザー情報に含まれるガチャ基底クラス
/// </summary>
[Serializable]
public class GachaBonusBaseModel
{
	public string beginAt;
	public string endAt;
	public int price;
	public int aVer;

	public DateTime BeginAt { get { return GameUtility.ParseDate(this.beginAt); } }
	public DateTime EndAt { get { return GameUtility.ParseDate(this.endAt); } }
	public bool IsValidAssetVer { get { return 0 < this.aVer; } }
}
