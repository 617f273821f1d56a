//***********************************************************
// ゲームユーティリティ：サーバー時刻を使うもの
//***********************************************************
using System;

public static partial class GameUtility
{
	/// <summary>
	/// サーバーの今日が dwDay の曜日に入っているか
	/// </summary>
	public static bool IsTargetWeek(int dwDay)
	{
		// Passes the DayOfWeek of the server's current time, not the device clock's, to the
		// two-argument overload.
		return IsTargetWeek(dwDay, WWWManager.Instance.Now.DayOfWeek);
	}

	public static bool IsTargetWeek(Week dwDay)
	{
		return IsTargetWeek((int)dwDay);
	}

	/// <summary>
	/// サーバーの今から endAt までの残り時間
	/// </summary>
	public static string GetTimeLeft(DateTime endAt)
	{
		// A past endAt shows zero seconds, because ToSpanString clamps a negative span to zero.
		return GetTimeDiffSec(endAt, WWWManager.Instance.Now);
	}

	/// <summary>
	/// 最後にアクセスした日時（サーバーの書式）がどれだけ前か
	/// </summary>
	public static string GetAccessedAtLabel(string accessedAt)
	{
		if (string.IsNullOrEmpty(accessedAt))
		{
			return string.Empty;
		}
		// ParseDate reads the server's string format; a null or empty string gives an empty label
		// instead of being parsed.
		return ToAgoString(ParseDate(accessedAt), WWWManager.Instance.Now);
	}

	/// <summary>
	/// 最後にアクセスした日時（1970 年からのミリ秒）がどれだけ前か
	/// </summary>
	public static string GetAccessedAtLabel(long accessedAt)
	{
		// Zero or negative milliseconds give an empty label and skip the conversion.
		if (accessedAt <= 0)
		{
			return string.Empty;
		}
		return ToAgoString(FromUnixMilliseconds(accessedAt), WWWManager.Instance.Now);
	}

	/// <summary>
	/// 入会申請中のギルドを一覧の形にする
	/// </summary>
	public static GuildListModel ToGuildListModel(GuildModel guild)
	{
		// Copies only the fields a list row shows; every other field of GuildListModel keeps its
		// default. The guild's m-prefixed fields fill the row's u-prefixed fields.
		if (guild == null)
		{
			return null;
		}
		GuildListModel model = new GuildListModel();
		model.gid = guild.id;
		model.gName = guild.name;
		model.gLv = guild.lv;
		model.uName = guild.mName;
		model.uLMid = guild.mLMid;
		model.gCnt = guild.mCnt;
		model.gMaxCnt = guild.maxMCnt;
		model.gCreatedAt = guild.createdAt;
		model.gPolicy = guild.policy;
		model.gDismissSt = guild.dismissSt;
		model.gAutoFlg = guild.auto;
		model.hp = guild.hp;
		model.atk = guild.atk;
		model.critical = guild.critical;
		return model;
	}
}
