/*
 * Keeps the draw's presentation lottery: whether a notice plays, the middle-to-late animation
 * kind, and a map from unit index to dummy effect type. Lookups return None when that map is null
 * or lacks the index.
 */
using System.Collections.Generic;

public class GachaLotteryResultModel
{
	public bool isNotice;
	public Dictionary<int, DummyPawnType> dummyPawns;
	public GachaAnimationType middleLateResult;

	public bool IsThunder
	{
		get { return middleLateResult == GachaAnimationType.Thunder; }
	}

	public bool IsExplosion
	{
		get { return middleLateResult == GachaAnimationType.Explosion; }
	}

	public bool IsDummy(int idx)
	{
		if(dummyPawns == null)
		{
			return false;
		}
		return dummyPawns.ContainsKey(idx);
	}

	public DummyPawnType GetDummyPawnType(int idx)
	{
		if(dummyPawns == null)
		{
			return DummyPawnType.None;
		}

		var type = DummyPawnType.None;
		if(dummyPawns.TryGetValue(idx, out type))
		{
			return type;
		}
		return DummyPawnType.None;
	}
}
