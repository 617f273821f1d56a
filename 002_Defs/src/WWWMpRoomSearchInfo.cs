/*
 * Models a room search result: the room's creation time and matching type, plus members that each
 * carry a master flag. It is used to count members and to find the room master.
 */
using System;

[Serializable]
public class MpRoomSearchModel
{
	public MpRoomSearchedInfo room;
	public MpRoomMembersInfo[] members;
	public int complete;

	public int MemberCount
	{
		get
		{
			if (UnityUtility.IsNullOrEmpty(members))
			{
				return 0;
			}
			return members.Length;
		}
	}

	/// <summary>
	/// Returns the first member whose master is non-zero, or null when members or room is null or
	/// no member is flagged; for example, masters {0, 1, 1} gives the second member.
	/// </summary>
	public MpRoomMembersInfo GetRoomMaster()
	{
		if (members == null || room == null)
		{
			return null;
		}
		for (int i = 0; i < members.Length; i++)
		{
			if (members[i].master != 0)
			{
				return members[i];
			}
		}
		return null;
	}

	public bool RoomMasterExists()
	{
		return GetRoomMaster() != null;
	}

}

[Serializable]
public class MpRoomSearchedInfo
{
	public string createdAt;                    // "2018-02-16T18:02:08.234Z"
	public int create_type;

	/// <summary>
	/// Parses createdAt on every read, with no cache.
	/// </summary>
	public DateTime CreatedAt
	{
		get
		{
			return GameUtility.ParseDate(createdAt);
		}
	}

	public bool isAutoMatching { get { return create_type == 0; } }
	public bool isRoomCodeMatching { get { return create_type == 1; } }
}

[Serializable]
public class MpRoomMembersInfo : UserInfoModel, IDisposable
{
	public int uid;
	public int master;
	public int lMid;

	/// <summary>
	/// Resets the fields to 0, Fire and an empty name. A call through IDisposable also reaches this
	/// method, because the class lists the interface itself.
	/// </summary>
	new public void Dispose()
	{
		uid = lv = master = 0;
		attr = GameUtility.Attr.Fire;
		name = string.Empty;
		lMid = 0;
	}
}
