using System;

/// <summary>
/// One bonus given on a rank up: its kind and how much.
/// </summary>
[Serializable]
public class ResultBonus
{
	public RankUpBonusType bonusId;
	public int cnt;
}
