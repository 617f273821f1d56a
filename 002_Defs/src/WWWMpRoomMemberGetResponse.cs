/*
 * Reply for the member lookup, carrying an MpRoomMemberGetModel in vals.
 */
using System;

[Serializable]
public class WWWMpRoomMemberGetResponse : WWWModel
{
	public MpRoomMemberGetModel vals;
}
