/*
 * Models room status: the room record, its members and a treasures array. Helpers find the creator
 * among the members and read the creation time through a parse cache. Dispose on the model clears
 * the room in place through SafeDispose and drops both arrays.
 */
using System;

[Serializable]
public class MpRoomStatusModel : IDisposable
{
	public MpRoomStatusInfo room;
	public MpRoomStatusMemberInfo[] members;
	public int[] treasures;

	public MpRoomStatusModel()
	{
		room = new MpRoomStatusInfo();
		members = null;
		treasures = null;
	}

	public void Dispose()
	{
		UnityUtility.SafeDispose(room);
		members = null;
		treasures = null;
	}

	/// <summary>
	/// Gives the index of the member whose uid equals room.created_by, otherwise -1. For example,
	/// created_by 5 with uids {3, 5} gives 1, and created_by 0 returns -1 at once.
	/// </summary>
	public int roomMasterIndex
	{
		get
		{
			if (UnityUtility.IsNullOrEmpty(members) || room == null || room.created_by <= 0)
			{
				return -1;
			}
			for (int i = 0; i < members.Length; i++)
			{
				if (members[i].uid == room.created_by)
				{
					return i;
				}
			}
			return -1;
		}
	}
}

[Serializable]
public class MpRoomStatusInfo : IDisposable
{
	public int created_by;
	public string code;										// 部屋コード
	public int points;												// 参加ポイント
	public int deny_joining;												// 参加許可状態(0/1)
	public string createdAt;                    // "2018-02-16T18:02:08.234Z"
	public int create_type;
	string lastParsedCreatedAt;

	/// <summary>
	/// Paired with lastParsedCreatedAt, so createdAt is reparsed only when its text changes.
	/// </summary>
	DateTime createdAtCache = DateTime.MinValue;

	public DateTime CreatedAt
	{
		get
		{
			if (createdAtCache == DateTime.MinValue || lastParsedCreatedAt != createdAt)
			{
				lastParsedCreatedAt = createdAt;
				// Null, empty or "0" yield DateTime.MinValue; since that equals the unset cache
				// value, such inputs are checked again on each read.
				if (UnityUtility.IsNullOrEmpty(createdAt) || createdAt == "0")
				{
					createdAtCache = DateTime.MinValue;
				}
				else
				{
					createdAtCache = GameUtility.ParseDate(createdAt);
				}
			}
			return createdAtCache;
		}
	}

	/// <summary>
	/// If CreatedAt is MinValue, this is seven days after MinValue.
	/// </summary>
	public DateTime EndAt { get { return CreatedAt.AddDays(7d); } }

	public bool isAutoMatching { get { return create_type == 0; } }
	public bool isRoomCodeMatching { get { return create_type == 1; } }

	public void ClearCache()
	{
		lastParsedCreatedAt = string.Empty;
		createdAtCache = DateTime.MinValue;
	}

	public bool DenyJoining
	{
		// Any non-zero value, such as 2, reads as true; the setter writes only 0 or 1.
		get { return !(deny_joining == 0); }
		set { deny_joining = value ? 1 : 0; }
	}

	public void Dispose()
	{
		created_by = 0;
		code = string.Empty;
		points = 0;
		deny_joining = 0;
		createdAt = string.Empty;
		create_type = 0;
		ClearCache();
	}
}

[Serializable]
public class MpRoomStatusMemberInfo : CommonPlayerModel
{
	public int complete;
	public int yell;
	public int cp;
}
