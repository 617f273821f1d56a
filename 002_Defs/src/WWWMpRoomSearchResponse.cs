/*
 * Reply for the room search, carrying an MpRoomSearchModel in vals.
 */
using System;

[Serializable]
public class WWWMpRoomSearchResponse : WWWModel
{
	public MpRoomSearchModel vals;
}
