/*
 * Offsets that place the Contents header relative to the camera position.
 */
using UnityEngine;

namespace Defs
{
	public static class Menu
	{
		// Contentsヘッダーの
		// カメラのx座標からのオフセット
		public static readonly float ContentsHeaderCameraOffsetX = -51.0f;
		// カメラのy座標からのオフセット
		public static readonly float ContentsHeaderCameraOffsetY = 295.0f;
	}
}
