/// <summary>
/// Enumerations for multiplayer connection rate, lobby matching state, play state and ticker event
/// kinds. Some members have explicit numbers.
/// </summary>
public enum MpConnectionRate
{
	Unknown = 0,
	High = 1,
	Low = 2,
	/// <summary>
	/// Default shares the value 1 with High, so the two compare equal and a stored 1 cannot show
	/// which name was meant.
	/// </summary>
	Default = 1,
}

[System.Serializable]
public enum MpMatchingLobbyStat
{
	Waiting,
	Matched,
}

[System.Serializable]
public enum MpPlayStat
{
	Disconnected,
	Default,
	Waiting,
	InRoom,
	Kicked,
}

public enum MpTickerEventType
{
	Undefined = 0,
	MaintenanceWorking = 1,
	DayUpdateTimeNear = 2,
	CombatBegan = 3,
	CombatMemberAdded = 4,
	GotoNewAreaSelf = 5,
	GotoNewAreaMembers = 6,
	LeaveByGameoverMembers = 7,
	LeaveByGaveupMembers = 8,
	ClearDungeonMembers = 9,
	DisconnectMember = 10,
	SomethingInToTheFortressForBtl = 11,
	SomethingClearTheFortressForBtl = 12,
	Over30secFromOutRange = 13,
	Over60secFromOutRange = 14,
	SomethingEnterTheRoom = 15,
	SomethingLeaveTheRoom = 16,
	SomethingInToTheDungeon = 17,
	SomethingFailedTheDungeon = 18,
	SomethingInToTheFortressForMenu = 19,
	SomethingClearTheDungeonForMenu = 20,
	EventCloseRemainder = 21,
	/// <summary>
	/// Its value jumps to 1000, leaving a gap after 21.
	/// </summary>
	CombatMemberAttacksEnemy = 1000,
}
