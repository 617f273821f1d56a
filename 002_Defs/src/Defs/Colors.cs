/*
 * Shared opaque colours, written as 0–255 RGBA bytes with Color32 and converted to Color by
 * dividing each channel by 255; menu colours sit in a nested class.
 */
using UnityEngine;

namespace Defs
{
	public static class Colors
	{
		public static readonly Color SummonsWhite = new Color32 (253, 249, 211, 255);
		public static readonly Color ShadowBlack = new Color32 (29, 17, 5, 255);

		public static class Menu
		{
			public static readonly Color RedButton = new Color32(255, 123, 100, 255);
			public static readonly Color CoopAvatarInvalidHead = new Color32(128, 128, 128, 255);
			public static readonly Color CoopAvatarInvalidBody = new Color32(155, 155, 155, 255);
		}
	}
}
