/*
 * Carries a room and its members; construction and Dispose both set members to null and leave room
 * untouched.
 */
using System;

[Serializable]
public class MpRoomMemberGetModel : IDisposable
{
	public MpRoomStatusInfo room;
	public MpRoomStatusMemberInfo[] members;

	public MpRoomMemberGetModel()
	{
		members = null;
	}

	public void Dispose()
	{
		members = null;
	}
}
