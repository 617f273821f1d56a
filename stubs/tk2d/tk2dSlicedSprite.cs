// Stands in for 2D Toolkit's tk2dSlicedSprite: a sprite stretched to its dimensions with fixed borders; a plain holder of them.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	/// <summary>The size in pixels.</summary>
	public Vector2 dimensions = new Vector2(50.0f, 50.0f);

	public Anchor anchor = Anchor.LowerLeft;

	public float borderTop = 0.2f;

	public float borderBottom = 0.2f;

	public float borderLeft = 0.2f;

	public float borderRight = 0.2f;

	/// <summary>Its dimensions in texels of the current sprite, scaled.</summary>
	public override Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		Vector2 texel = def == null ? Vector2.one : def.texelSize;
		return new Bounds(Vector3.zero, Vector3.Scale(new Vector3(dimensions.x * texel.x, dimensions.y * texel.y, 0.0f), scale));
	}
}
