/*
 * Reward body that MailModel parses from type 10 mail text. It holds ten slots of type, id, count
 * and option fields that all start at 0, and the helpers read the slots in a fixed order without
 * arrays.
 */
using System;

/// <summary>
/// GvMボーナス受取りメールの本文情報
/// </summary>
[Serializable]
public class MailGvmRewardData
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

	public int re6Type = 0;
	public int re6Id = 0;
	public int re6Cnt = 0;
	public int re6Opt = 0;

	public int re7Type = 0;
	public int re7Id = 0;
	public int re7Cnt = 0;
	public int re7Opt = 0;

	public int re8Type = 0;
	public int re8Id = 0;
	public int re8Cnt = 0;
	public int re8Opt = 0;

	public int re9Type = 0;
	public int re9Id = 0;
	public int re9Cnt = 0;
	public int re9Opt = 0;

	public int re10Type = 0;
	public int re10Id = 0;
	public int re10Cnt = 0;
	public int re10Opt = 0;

	/// <summary>
	/// Only type 1 counts as a unit for BonusUnitCount.
	/// </summary>
	static private bool IsUnit(int type) { return 1 == type; }

	/// <summary>ボーナスの設定の個数</summary>
	public int Count
	{
		get
		{
			// Scans from slot 10 down and returns the first slot number whose count is non-zero. A
			// lone re7Cnt of 1 gives 7 even though slots 1 to 6 are empty, and all counts at 0
			// give 0.
			if (re10Cnt != 0) return 10;
			if (re9Cnt != 0) return 9;
			if (re8Cnt != 0) return 8;
			if (re7Cnt != 0) return 7;
			if (re6Cnt != 0) return 6;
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
			// Adds the count of every slot whose type is 1: re2 with type 1 and count 4 plus re9
			// with type 1 and count 1 give 5.
			if (IsUnit(re1Type)) n += re1Cnt;
			if (IsUnit(re2Type)) n += re2Cnt;
			if (IsUnit(re3Type)) n += re3Cnt;
			if (IsUnit(re4Type)) n += re4Cnt;
			if (IsUnit(re5Type)) n += re5Cnt;
			if (IsUnit(re6Type)) n += re6Cnt;
			if (IsUnit(re7Type)) n += re7Cnt;
			if (IsUnit(re8Type)) n += re8Cnt;
			if (IsUnit(re9Type)) n += re9Cnt;
			if (IsUnit(re10Type)) n += re10Cnt;

			return n;
		}
	}

	/// <summary>対象ボーナス数</summary>
	public int GetBonusCount(GameUtility.RewardType _type)
	{
		var n = 0;
		var type = (int)_type;

		// Sums counts over all ten slots whose type equals the cast reward type, so repeated types
		// add up.
		if (re1Type == type) n += re1Cnt;
		if (re2Type == type) n += re2Cnt;
		if (re3Type == type) n += re3Cnt;
		if (re4Type == type) n += re4Cnt;
		if (re5Type == type) n += re5Cnt;
		if (re6Type == type) n += re6Cnt;
		if (re7Type == type) n += re7Cnt;
		if (re8Type == type) n += re8Cnt;
		if (re9Type == type) n += re9Cnt;
		if (re10Type == type) n += re10Cnt;

		return n;
	}
}
