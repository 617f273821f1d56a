using UnityEngine;

/// <summary>
/// A skill effect sprite drawn with additive blending. As with an additive tint, the colour is
/// scaled by a rate (0.5 is the neutral tint) and the alpha fades the whole sprite.
/// </summary>
public class AdditiveController : MonoBehaviour
{
	private tk2dSprite sprite;
	private Color baseColor = Color.white;
	private float colorRate = 0.5f;
	private float baseAlpha = 1.0f;

	private tk2dSprite Sprite
	{
		get
		{
			if (sprite == null)
			{
				sprite = GetComponentInChildren<tk2dSprite>();
			}
			return sprite;
		}
	}

	/// <summary>
	/// Sets the sprite spriteName of collection (a null collection keeps the current one), its
	/// colour, the colour rate and the full alpha.
	/// </summary>
	public void Setup(tk2dSpriteCollectionData collection, string spriteName, Color color, float rate, float alpha)
	{
		baseColor = color;
		colorRate = rate;
		baseAlpha = alpha;
		if (Sprite != null && !string.IsNullOrEmpty(spriteName))
		{
			if (collection != null)
			{
				Sprite.SetSprite(collection, spriteName);
			}
			else
			{
				Sprite.SetSprite(spriteName);
			}
		}
		SetAlpha(1.0f);
	}

	/// <summary>
	/// alpha runs from 0 (hidden) to 1 (the alpha given to Setup).
	/// </summary>
	public void SetAlpha(float alpha)
	{
		if (Sprite == null)
		{
			return;
		}
		Sprite.color = new Color(baseColor.r * colorRate, baseColor.g * colorRate, baseColor.b * colorRate, baseAlpha * alpha);
	}
}
