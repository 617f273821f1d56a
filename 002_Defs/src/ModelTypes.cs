/*
 * Holds interfaces for cached and JSON-backed models, plus enums for jewels, login bonuses,
 * missions, scenes, unit box limits and friend-apply errors.
 */
using System;
using System.Collections.Generic;

public interface ICacheModel
{
	void Save(List<IntPtr> bytePtrs);
}

public interface IJSONCache
{
	int FileFormatVer { get; }
	void SaveDisk(string fileName, int ver);
	void DeleteCacheFile(string fileName);
}

public interface IJSONFieldValue
{
	string Serialize();
}

public enum JewelCautionFlag
{
	/// <summary>
	/// The values are powers of two, so flags combine with |. For example, SoulUnit | SkillUnit is
	/// 9.
	/// </summary>
	SoulUnit = 1,
	SellUnit = 2,
	LeveledUnit = 4,
	SkillUnit = 8,
	SkillEggUnit = 16,
}

public enum JewelType
{
	None,
	Exp,
	SubAttr,
	Skill,
	Evolution,
	Awaken,
	SoulSlotOpen,
	Badge,
	Num,
	/// <summary>
	/// Num is 8. Unknown comes after it with 9, outside the counted range.
	/// </summary>
	Unknown,
}

public enum LanguageType
{
	ja,
	en,
}

public enum LoginBonusStaminaRecoverStatus
{
	Success,
	Done,
	Updated,
}

public enum LoginBonusType
{
	Undefined,
	Normal,
	StartDash,
	Event,
}

public enum MissionListType
{
	All,
	InProgress,
	Achieved,
	Received,
}

public enum RankUpBonusType
{
	/// <summary>
	/// These values start at 6001, so default(RankUpBonusType), which is 0, matches no member.
	/// </summary>
	Stamina = 6001,
	Cost = 6002,
}

public enum SceneName
{
	Menu,
	Game,
	Title,
	Tutorial,
	None,
}

public enum SceneResult
{
	Success,
	Failed,
	Retry,
}

public enum StampSendType
{
	CantSend,
	MenuOnly,
	BattleOnly,
	MenuAndBattle,
}

public enum TermStatus
{
	Termless,
	BeforeTerm,
	InTerm,
	AfterTerm,
	InvalidTerm,
}

public enum UnitBoxLimitType
{
	Dungeon,
	Gacha,
	Info,
	Search,
	Slate,
	Mission,
	Trade,
}

public enum eFriendApplyErrorCode
{
	/// <summary>
	/// The same applies here: 0, the enum default, names no code.
	/// </summary>
	AlreadyFriend = 20010001,
	SelectMe = 20010002,
	MessageType = 20020001,
	NotFound = 20020002,
	Failed = 20020003,
}
