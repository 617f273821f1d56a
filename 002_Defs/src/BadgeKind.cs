/// <summary>
/// The kind of a badge's soul (WWWBadgeModel.kind). Kinds 1 to 3 have a soul and sprites named
/// by their number; None has none.
/// </summary>
public enum BadgeKind
{
	None = 0
}
