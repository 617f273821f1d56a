/// <summary>
/// Animation effects of GameFactory; the value indexes its prefab and pool arrays.
/// </summary>
public enum AnimationEffectType
{
	TrapRelease,
	MeleeSkill,
}
