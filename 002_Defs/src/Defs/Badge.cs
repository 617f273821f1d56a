/*
 * Holds fixed soul-slot limits for badges (5 slots, 20 ownable souls) and the display states a
 * soul slot can take.
 */
namespace Defs
{
	public static class Badge 
	{
		public static readonly int MAX_SOUL_SLOT = 5;
		public static readonly int OwnableSoulNumMax = 20;
		// 魂数字表示のタイプ
		[System.Serializable]
		public enum BadgeSlotType
		{
			Normal = 0,			// 設定してあるソウルアイコンを表示する
			Open = 1,			// 魂が挿せる状態
			Opening = 2,		// もう少しで魂が挿せる状態(ソケット拡張中)
			Close = 3,			// まだ魂を挿せない状態
			Empty = 4,			// 魂を挿せない状態
			Expansion = 5		// 拡張したスロット（魂が挿せる）
		}
	}
}
