/// <summary>
/// How well one unit fits the leader skills of the deck being edited (PtAssistUtility.Evaluate).
/// The first column is the normal deck's leader, the second the guild battle (GVM) deck's leader;
/// slot i of a column is the leader skill's type i+1.
/// </summary>
public class PtAssistResult
{
	public int lsCount;
	public bool[] lsMatches = new bool[GameUtility.LeaderSkillNumMax];
	public bool ls2Exists;
	public int gvmLsCount;
	public bool[] gvmLsMatches = new bool[GameUtility.LeaderSkillNumMax];

	/// <summary>
	/// A leader skill stands in either column.
	/// </summary>
	public bool LsExists
	{
		get { return 0 < lsCount || 0 < gvmLsCount; }
	}

	/// <summary>
	/// Matched skills over all skills of both columns: 1 is a perfect fit, 0 no fit (or no skill).
	/// </summary>
	public float MatchRatio
	{
		get
		{
			int all = lsCount + gvmLsCount;
			if (all == 0)
			{
				return 0.0f;
			}
			return (float)(CountMatches(lsMatches, lsCount) + CountMatches(gvmLsMatches, gvmLsCount)) / all;
		}
	}

	/// <summary>
	/// The first column has skills and the unit matches none of them.
	/// </summary>
	public bool LsCompletelyUnmatched
	{
		get { return 0 < lsCount && CountMatches(lsMatches, lsCount) == 0; }
	}

	/// <summary>
	/// The second column has no matched skill (an empty column counts as unmatched).
	/// </summary>
	public bool GvmLsCompletelyUnmatched
	{
		get { return CountMatches(gvmLsMatches, gvmLsCount) == 0; }
	}

	public void Clear()
	{
		lsCount = 0;
		gvmLsCount = 0;
		ls2Exists = false;
		for (int i = 0; i < GameUtility.LeaderSkillNumMax; ++i)
		{
			lsMatches[i] = false;
			gvmLsMatches[i] = false;
		}
	}

	private static int CountMatches(bool[] matches, int count)
	{
		int matched = 0;
		for (int i = 0; i < count; ++i)
		{
			if (matches[i])
			{
				matched += 1;
			}
		}
		return matched;
	}
}
