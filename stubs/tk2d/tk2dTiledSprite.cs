// Stands in for 2D Toolkit's tk2dTiledSprite: a sprite repeated over its dimensions; a plain holder of them.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
	/// <summary>The size in pixels.</summary>
	public Vector2 dimensions = new Vector2(50.0f, 50.0f);
}
