/// <summary>
/// What a friend buff raises (FriendBuffModel.aim, a number from the master data). The values index
/// StringUtility.FRIEND_BUFF_NAMES and FRIEND_BUFF_SHADOW_NAMES, so they keep that order.
/// </summary>
public enum FriendBuff
{
	None = 0,
	Atk = 1,
	Reduce = 2,
	Critical = 3,
	Dodge = 4,
	SkillTurn = 5,
	CriticalAtk = 6,
	Hp = 7
}
