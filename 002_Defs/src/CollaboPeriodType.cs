/// <summary>
/// The menu a collaboration period belongs to: CollaboPeriodMasterModel.type from the server.
/// NONE marks a notification that follows no period.
/// </summary>
public enum CollaboPeriodType
{
	NONE,
	Gacha,
	Battle,
	Gvm,
	Shop,
}
