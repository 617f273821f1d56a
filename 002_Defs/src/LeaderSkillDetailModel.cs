/// <summary>
/// Plain data holder pairing a buff type with integer values and an interval.
/// </summary>
public class LeaderSkillDetailModel
{
	public BuffType type;
	public int[] val;
	public int interval;
}
