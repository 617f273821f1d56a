using UnityEngine;

/// <summary>
/// A sliced sprite drawn inside out: the borders are filled and the middle is left open, so it
/// masks everything but a window. Growing the borders to half the dimensions closes the window.
/// </summary>
public class tk2dReverseSlicedSprite : tk2dSlicedSprite
{
	/// <summary>
	/// Sets the width of each border in pixels.
	/// </summary>
	public void SetBorderSize(float left, float bottom, float right, float top)
	{
		borderLeft = left;
		borderBottom = bottom;
		borderRight = right;
		borderTop = top;
	}
}
