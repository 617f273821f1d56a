/*
 * Extends the asset bundle record with optional begin and end date strings. Each access re-parses
 * them through GameUtility.ParseDate.
 */
using System;

[System.Serializable]
public class AssetBundleWithPeriodMasterModel : AssetBundleMasterModel
{
	public string beginAt;
	public string endAt;

	public DateTime BeginAt {
		get{ return GameUtility.ParseDate (beginAt); }
	}

	public DateTime EndAt
	{
		get{ return GameUtility.ParseDate (endAt); }
	}

	/// <summary>
	/// The window is half-open: now equal to begin is inside, and now equal to end is outside. A
	/// null or empty bound leaves that side open, so with both empty the result is always true.
	/// </summary>
	public bool IsInPeriod(DateTime now)
	{
		if (false == string.IsNullOrEmpty (beginAt)) {
			if (now < GameUtility.ParseDate (beginAt)) {
				return false;
			}
		}

		if (false == string.IsNullOrEmpty (endAt)) {
			if (GameUtility.ParseDate (endAt) <= now) {
				return false;
			}
		}

		return true;
	}
}
