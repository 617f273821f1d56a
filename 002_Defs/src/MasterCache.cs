/// <summary>
/// Kinds of master data kept on disk by SaveManager, one cache file for each.
/// </summary>
public class MasterCache
{
	/// <summary>
	/// Packed-record caches. The values index SaveManager.cacheFileNames and are the numbers
	/// MasterManager.OnUpdateAllMaster counts through (0 to 24), so keep the order.
	/// </summary>
	public enum Type
	{
		Unit,
		Skill,
		LeaderSkill,
		Slate,
		FieldItem,
		FieldGimmick,
		Badge,
		FriendBuff,
		mission,
		Ability,
		UserCognomen,
		UserEmblem,
		Purchase,
		AwakenPower,
		MpStamp,
		MpTicker,
		MpMsg,
		MpPlayerColor,
		MpDmy,
		MpYell,
		MpLock,
		MpWeather,
		SkillEffect,
		CollaboPeriod,
		GooglePointReward,
	}

	/// <summary>
	/// JSON caches. The values index SaveManager.cacheJsonFileNames.
	/// </summary>
	public enum JsonType
	{
		MpEventMap,
	}
}
