/// <summary>
/// The effect played in the middle of a gacha, before the pawns open.
/// </summary>
public enum GachaAnimationType
{
	None,
	Thunder,
	Explosion,
}
