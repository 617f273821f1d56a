/*
 * Holds one limit record for a floor and exposes its raw date strings and type code as typed
 * values.
 */
using System;

[Serializable]
public sealed class FloorLimitation
{
	public long id;
	public int floor_id;
	public int type;
	public int times;
	public string beginAt;
	public string endAt;

	public DateTime BeginAt
	{
		// Parsed again on every read, while the stored string stays the serialized form.
		get { return GameUtility.ParseDate( beginAt ); }
	}
	
	public DateTime EndAt
	{
		get { return GameUtility.ParseDate( endAt ); }
	}
	
	public Defs.FloorLimitationType LimitationType
	{
		get { return (Defs.FloorLimitationType)type; }
	}
}
