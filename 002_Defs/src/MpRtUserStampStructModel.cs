/*
 * Stamp id and time pair in which id 0 marks empty; default(MpRtUserStampStructModel) leaves time
 * null rather than "0", so use the constructor or SetEmpty.
 */
using System;

[Serializable]
public struct MpRtUserStampStructModel {
	public const int EMPTY_ID = 0;
	public const string EMPTY_TIME = "0";

	public int id;
	public string time;

	public MpRtUserStampStructModel(bool dummy = false)
	{
		this.id = EMPTY_ID;
		this.time = EMPTY_TIME;
	}
	public bool IsValid {
		get { return this.id != EMPTY_ID; }
	}
	public void SetEmpty()
	{
		this.id = EMPTY_ID;
		this.time = EMPTY_TIME;
	}
}
