/*
 * Reply for the join-mode change, carrying an MpRoomStatusModel in vals.
 */
using System;

[Serializable]
public class WWWMpRoomStatusChangeResponse : WWWModel
{
	public MpRoomStatusModel vals;
}
