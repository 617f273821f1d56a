/// <summary>
/// Where a badge's explanation is shown; BadgeUtility.GetExplain picks its lines by it.
/// </summary>
public enum BadgeExplainType
{
	Normal,
	AwakenOnly,
	UnitDetail,
	UnitDetailAwaken,
	JewelDetail
}
