/// <summary>
/// How well a composition went; the result screen picks its light, animation and sound by this
/// value.
/// </summary>
public enum CompositeBonus
{
    Normal,
    BigBonus,
    SuperBonus,
}
