//***********************************************************
// ゲームユーティリティ：アイコンだけの状態
//***********************************************************

public static partial class GameUtility
{
	/// <summary>
	/// UnitStatusIconController.UnitEtcIconName の添字
	/// </summary>
	public static int GetBuffTypeIndexOnlyIcon(BuffTypeOnlyIcon type)
	{
		// The enum value is used as the index as is, so the order of BuffTypeOnlyIcon has to match
		// the entries of UnitEtcIconName.
		return (int)type;
	}
}
