/*
 * Reply for the room status poll, carrying an MpRoomStatusModel in vals.
 */
using System;

[Serializable]
public class WWWMpRoomStatusResponse : WWWModel
{
	public MpRoomStatusModel vals;
}
