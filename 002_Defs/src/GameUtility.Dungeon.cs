//***********************************************************
// ゲームユーティリティ：開いているダンジョンとゲリラ
//***********************************************************
using System;
using System.Collections.Generic;

public static partial class GameUtility
{
	/// <summary>
	/// These buffers are shared by every call, so IsDungeonAvailable clears both before
	/// GetShowSpecialDungeons fills them.
	/// </summary>
	private static readonly List<int> availableDungeons = new List<int>();

	/// <summary>
	/// Holds positions in availableDungeons, not dungeon ids; the check below looks up the loop
	/// index i.
	/// </summary>
	private static readonly HashSet<int> releasedDungeonIndices = new HashSet<int>();

	/// <summary>
	/// now にイベントとして開いているダンジョンか（期間、曜日、ゲリラの時間帯、開放レベル）。
	/// 交換で開放したものは数えない。
	/// </summary>
	public static bool IsDungeonAvailable(int dungeonId, DateTime now)
	{
		availableDungeons.Clear();
		releasedDungeonIndices.Clear();
		DateTime nextUpdateAt;
		UserManager.Instance.GetShowSpecialDungeons(now, availableDungeons, releasedDungeonIndices, out nextUpdateAt);
		for (int i = 0; i < availableDungeons.Count; i++)
		{
			// An id may appear more than once. It counts as available if any of its entries is not
			// among the exchange-opened positions.
			if (availableDungeons[i] == dungeonId && !releasedDungeonIndices.Contains(i))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// dwDay のゲリラの特別ルール（ユーザー情報の gRules の曜日が dwDay のもの）
	/// </summary>
	public static GRuleModel GetGRule(int dwDay)
	{
		GRuleModel[] rules = UserManager.Instance.GRuleModels;
		if (rules == null)
		{
			return null;
		}
		for (int i = 0; i < rules.Length; i++)
		{
			// Null entries are skipped and the first rule whose gid equals dwDay is returned; no
			// list or no match gives null.
			if (rules[i] != null && (int)rules[i].gid == dwDay)
			{
				return rules[i];
			}
		}
		return null;
	}

	/// <summary>
	/// ユーザーのグループ（0 から 4）のゲリラの開始時刻（時）
	/// </summary>
	private static int[] GetGuerrillaSchedules(GRuleModel rule, int userGroup)
	{
		if (rule == null || rule.schedule == null)
		{
			return null;
		}
		// A group outside 0 to 4 gets null, which GetGuerrillaTimes treats as no windows at all.
		switch (userGroup)
		{
		case 0: return rule.schedule.S1;
		case 1: return rule.schedule.S2;
		case 2: return rule.schedule.S3;
		case 3: return rule.schedule.S4;
		case 4: return rule.schedule.S5;
		}
		return null;
	}

	public static int[] GetGuerrillaSchedules(int dwDay)
	{
		return GetGuerrillaSchedules(GetGRule(dwDay), UserManager.Instance.UserGroup);
	}

	/// <summary>
	/// now の日のゲリラの時間帯 [開始, 終了) の一覧。時間帯はルールの hours 時間（無ければ 1 時間）。
	/// </summary>
	public static List<DateTime[]> GetGuerrillaTimes(int dwDay, int userGroup, DateTime now)
	{
		var times = new List<DateTime[]>();
		GRuleModel rule = GetGRule(dwDay);
		int[] schedule = GetGuerrillaSchedules(rule, userGroup);
		if (schedule == null)
		{
			return times;
		}
		// An hours value of 0 or less falls back to a one-hour window.
		int hours = (0 < rule.hours) ? rule.hours : 1;
		for (int i = 0; i < schedule.Length; i++)
		{
			// Start hours are offsets from midnight of now's date. For example, schedule {12, 19}
			// with hours 2 gives [12:00, 14:00) and [19:00, 21:00) that day, and an hour of 24 or
			// more lands on a later day.
			DateTime beginAt = now.Date.AddHours(schedule[i]);
			times.Add(new DateTime[] { beginAt, beginAt.AddHours(hours) });
		}
		return times;
	}

	/// <summary>
	/// now がユーザーのグループのゲリラの時間帯に入っているか
	/// </summary>
	public static bool IsTargetGuerrilla(int dwDay, int userGroup, DateTime now)
	{
		List<DateTime[]> times = GetGuerrillaTimes(dwDay, userGroup, now);
		for (int i = 0; i < times.Count; i++)
		{
			// The start is inclusive and the end exclusive, so for a 12:00 to 13:00 window 13:00
			// itself is outside. Only windows built from now's own date are checked, so a window
			// from the previous day that runs past midnight does not count.
			if (times[i][0] <= now && now < times[i][1])
			{
				return true;
			}
		}
		return false;
	}
}
