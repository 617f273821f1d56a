//***********************************************************
// ゲームユーティリティ：ダンジョン
//***********************************************************
using System;
using System.Collections.Generic;

public static partial class GameUtility
{
	#region ダンジョン ID

	/// <summary>
	/// ダンジョン ID の 100000 の位から上は種類を表す：100 通常（最初のチュートリアルを含む）、
	/// 110 スペシャル、120 ゲリラ、130 技巧派、140 チャレンジ、150 エクストラ、160 プロモ、
	/// 170 報酬、180 協力（1 対 1）。下の 2 つは getDungeonData の種類の番号と同じ並び。
	/// </summary>
	private const int DUNGEON_ID_KIND_UNIT = 100000;
	private const int DUNGEON_ID_KIND_BASE = 10;

	private enum DungeonIdKind
	{
		Normal,
		Special,
		Guerrilla,
		Technical,
		Challenge,
		Extra,
		Promo,
		Reward,
		Mp1x1,
	}

	private static bool IsDungeonIdKind(int dungeonId, DungeonIdKind kind)
	{
		return 0 < dungeonId && dungeonId / DUNGEON_ID_KIND_UNIT - DUNGEON_ID_KIND_BASE == (int)kind;
	}

	public static bool IsNormalDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Normal);
	}

	public static bool IsSpecialDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Special);
	}

	public static bool IsGuerrillaDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Guerrilla);
	}

	public static bool IsTechnicalDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Technical);
	}

	public static bool IsChallengeDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Challenge);
	}

	public static bool IsExtraDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Extra);
	}

	public static bool IsPromoDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Promo);
	}

	public static bool IsRewardDungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Reward);
	}

	public static bool IsMp1x1Dungeon(int dungeonId)
	{
		return IsDungeonIdKind(dungeonId, DungeonIdKind.Mp1x1);
	}

	/// <summary>期間で開くダンジョン（スペシャル、ゲリラ、エクストラ、プロモ、報酬）</summary>
	public static bool IsEventDungeon(int dungeonId)
	{
		return IsSpecialDungeon(dungeonId) || IsGuerrillaDungeon(dungeonId) || IsExtraDungeon(dungeonId)
			|| IsPromoDungeon(dungeonId) || IsRewardDungeon(dungeonId);
	}

	/// <summary>フロアを順に開いていくダンジョン（通常、技巧派）</summary>
	public static bool IsSequentialDungeon(int dungeonId)
	{
		return IsNormalDungeon(dungeonId) || IsTechnicalDungeon(dungeonId);
	}

	private static readonly List<int> availableDungeons = new List<int>();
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
			if (availableDungeons[i] == dungeonId && !releasedDungeonIndices.Contains(i))
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	#region 曜日・ゲリラ

	/// <summary>
	/// dwDay（曜日のビット、DayOfWeek の値の位置。0 は毎日）に dayOfWeek が入っているか
	/// </summary>
	public static bool IsTargetWeek(int dwDay, DayOfWeek dayOfWeek)
	{
		return dwDay == (int)Week.None || (dwDay & (1 << (int)dayOfWeek)) != 0;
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
		int hours = (0 < rule.hours) ? rule.hours : 1;
		for (int i = 0; i < schedule.Length; i++)
		{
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
			if (times[i][0] <= now && now < times[i][1])
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}
