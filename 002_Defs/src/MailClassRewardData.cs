/*
 * Reward body parsed from mail text, holding five slots of type, id, count and option fields that
 * all start at 0.
 */
using System;

/// <summary>
/// ユニット報酬付きメールの本文情報
/// </summary>
[Serializable]
public class MailClassRewardData
{
	public int re1Type = 0;
	public int re1Id = 0;
	public int re1Cnt = 0;
	public int re1Opt = 0;

	public int re2Type = 0;
	public int re2Id = 0;
	public int re2Cnt = 0;
	public int re2Opt = 0;

	public int re3Type = 0;
	public int re3Id = 0;
	public int re3Cnt = 0;
	public int re3Opt = 0;

	public int re4Type = 0;
	public int re4Id = 0;
	public int re4Cnt = 0;
	public int re4Opt = 0;

	public int re5Type = 0;
	public int re5Id = 0;
	public int re5Cnt = 0;
	public int re5Opt = 0;

	static private bool IsUnit(int type) { return 1 == type; }

	/// <summary>ボーナスの設定の個数</summary>
	public int Count
	{
		get
		{
			// Returns the highest slot number with a non-zero count, not how many slots are
			// filled: re1Cnt 2, re2Cnt 0 and re3Cnt 1 give 3.
			if (re5Cnt != 0) return 5;
			if (re4Cnt != 0) return 4;
			if (re3Cnt != 0) return 3;
			if (re2Cnt != 0) return 2;
			if (re1Cnt != 0) return 1;
			return 0;
		}
	}

	/// <summary>ユニットボーナスを持つユニットの数</summary>
	public int BonusUnitCount
	{
		get
		{
			int n = 0;
			// Sums the counts of slots whose type is 1, so one unit slot with count 2 and another
			// with count 1 give 3.
			if (IsUnit(re1Type)) n += re1Cnt;
			if (IsUnit(re2Type)) n += re2Cnt;
			if (IsUnit(re3Type)) n += re3Cnt;
			if (IsUnit(re4Type)) n += re4Cnt;
			if (IsUnit(re5Type)) n += re5Cnt;

			return n;
		}
	}

	/// <summary>対象ボーナス数</summary>
	public int GetBonusCount(GameUtility.RewardType _type)
	{
		var n = 0;
		var type = (int)_type;

		// Each slot whose type matches adds its count; empty slots add 0 even when they match.
		if (re1Type == type) n += re1Cnt;
		if (re2Type == type) n += re2Cnt;
		if (re3Type == type) n += re3Cnt;
		if (re4Type == type) n += re4Cnt;
		if (re5Type == type) n += re5Cnt;

		return n;
	}
}
