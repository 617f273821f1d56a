/// <summary>
/// How a gacha pawn pretends before it opens: a silver pawn turning gold, or a thunder or
/// explosion, the super forms for the rarest units.
/// </summary>
public enum DummyPawnType
{
	None,
	SilverToGold,
	Thunder,
	SuperThunder,
	Explosion,
	SuperExplosion,
}
