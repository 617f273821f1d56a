// **********************************************************************
// ファイル名      : BannerModel.cs
//
// バナーモデル
// **********************************************************************
using System;
using UnityEngine;

/// <summary>
/// One title-screen banner from the banner URL. TitleController shows it between BeginAt and EndAt
/// on the days dwDay allows, for time seconds, then moves on to the next.
/// </summary>
[Serializable]
public class BannerModel : IDisposable
{
	public string img;				//!< 画像のURL
	public string url;				//!< タップ時に開くURL
	public float time;				//!< 表示秒数 (0以下は切り替えない)
	public string beginAt;
	public string endAt;
	public GameUtility.Week dwDay;	//!< 表示する曜日

	/// <summary>
	/// Seconds shown so far in the current round.
	/// </summary>
	[NonSerialized]
	public float timer;

	/// <summary>
	/// The loaded image, kept until Dispose.
	/// </summary>
	[NonSerialized]
	public WWW www;

	public DateTime BeginAt { get { return GameUtility.ParseDate(this.beginAt); } }
	public DateTime EndAt { get { return GameUtility.ParseDate(this.endAt); } }

	/// <summary>
	/// Draws the loaded image into the texture shared by all banners.
	/// </summary>
	public void SetTexture(Texture2D texture)
	{
		if (www != null && texture != null)
		{
			www.LoadImageIntoTexture(texture);
		}
	}

	public void Dispose()
	{
		if (www != null)
		{
			www.Dispose();
			www = null;
		}
	}
}
