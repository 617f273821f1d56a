/*
 * Reply for room creation; vals.code is separate from the response's own code, which Decode
 * returns.
 */
using System;

[Serializable]
public class WWWMpRoomCreateResponse : WWWModel
{
	public MpRoomCreateModel vals;
}

[Serializable]
public class MpRoomCreateModel
{
	public string code;
}
