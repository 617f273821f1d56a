/*
 * Released dungeon entries from the server; BeginAt and EndAt parse the raw begin and end strings
 * through GameUtility.ParseDate on every read.
 */
using System;

[Serializable]
public class WWWGetReleasedDungeonsResultModel : WWWModel
{
	public ReleasedDungeonModel[] vals;
}

[Serializable]
public class ReleasedDungeonModel
{
	public int id;
	public string beginAt;
	public string endAt;
	
	public DateTime BeginAt { get {
		return GameUtility.ParseDate(beginAt);
	}}
	public DateTime EndAt { get {
		return GameUtility.ParseDate(endAt);
	}}
}
