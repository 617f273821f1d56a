/*
 * Three rank values, each 50 apart, kept as constants for the floor list.
 */
namespace Defs
{
	/// <summary>
	/// ダンジョンのフロア一覧の見出しが変わるランクの区切り
	/// </summary>
	public static class DungeonFloorListScene
	{
		public const int Rank50 = 50;
		public const int Rank100 = 100;
		public const int Rank150 = 150;
	}
}
