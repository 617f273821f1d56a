/*
 * Reply for joining a room; the join counts as a success only when both limit values are 0.
 */
using System;

[Serializable]
public class WWWMpRoomInResponse : WWWModel
{
	public WWWMpRoomInResponseModel vals;
}

[Serializable]
public class WWWMpRoomInResponseModel
{
	public int limit_type;
	public int limit_number;

	public bool IsSuccess { get { return limit_type == 0 && limit_number == 0; } }
}
