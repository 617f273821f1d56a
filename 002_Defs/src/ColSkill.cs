/// <summary>
/// Collaboration skills whose hits are received in a special way.
/// </summary>
public enum ColSkill
{
	None,
	Co018r,
	Co020r,
	Co021k,
}
