// **********************************************************************
// ファイル名      : WWWBannerModel.cs
//
// バナーモデル
// **********************************************************************
using System;
using GameWebAPI;

/// <summary>
/// バナーモデル
/// </summary>
[Serializable]
public class WWWBannerModel
{
	/// <summary>
	/// The banner list sits in vals, and nothing here checks it for null or empty.
	/// </summary>
	public BannerModel[] vals;
}
