// Stands in for 2D Toolkit's tk2dFontData: a font's gradient settings and material; there are no glyphs.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	public bool textureGradients;

	public Texture2D gradientTexture;

	public Material material;
}
