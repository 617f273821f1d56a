/*
 * Dims or brightens every tk2d sprite and text mesh under this object. Awake records their colors
 * once, so SetBrightness always scales from those originals and repeated calls do not compound.
 */
using UnityEngine;

public class MenuColorController : MonoBehaviour
{
	private tk2dBaseSprite[] sprites;
	private tk2dTextMesh[] texts;

	private Color[] spritesOriginal;
	private Color[] textsOriginal;
	
	void Awake()
	{
		this.sprites = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		this.spritesOriginal = new Color[sprites.Length];
		for (int cnt = 0; cnt < this.sprites.Length; ++cnt)
		{
			this.spritesOriginal[cnt] = this.sprites[cnt].color;
		}

		this.texts = this.gameObject.GetComponentsInChildren<tk2dTextMesh>();
		this.textsOriginal = new Color[this.texts.Length];
		for (int cnt = 0; cnt < this.texts.Length; ++cnt)
		{
			this.textsOriginal[cnt] = this.texts[cnt].color;
		}
	}
	
	public void SetBrightness(float brightness)
	{
		for (int cnt = 0; cnt < this.sprites.Length; ++cnt)
		{
			tk2dBaseSprite sprite = this.sprites[cnt];
			Color oriColor = this.spritesOriginal[cnt];
			// Only RGB is scaled and alpha is kept; an original (1, 0.5, 0.2, 0.8) at brightness
			// 0.5 becomes (0.5, 0.25, 0.1, 0.8).
			sprite.color = new Color(oriColor.r * brightness, oriColor.g * brightness, oriColor.b * brightness, oriColor.a);
		}
		
		for (int cnt = 0; cnt < this.texts.Length; ++cnt)
		{
			tk2dTextMesh text = this.texts[cnt];
			Color oriColor = this.textsOriginal[cnt];
			text.color = new Color(oriColor.r * brightness, oriColor.g * brightness, oriColor.b * brightness, oriColor.a);
			// Text meshes need Commit before the new color shows.
			text.Commit();
		}
	}
}
