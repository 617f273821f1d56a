// Stands in for 2D Toolkit's tk2dTextMesh (with the gradient rows this game adds): a plain holder of the text, font, colours, scale and layout settings; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	/// <summary>The size of one character and one line in local units, before scale: there are no glyphs to measure.</summary>
	private const float CharSize = 1.0f;

	[SerializeField]
	private string _text = string.Empty;

	public tk2dFontData font;

	public Color color = Color.white;

	public Color color2 = Color.white;

	public bool useGradient;

	public Vector3 scale = Vector3.one;

	public TextAnchor anchor = TextAnchor.LowerLeft;

	public int textureGradientX;

	public int textureGradientY;

	public int wordWrapWidth;

	public bool inlineStyling;

	public int maxChars = 16;

	/// <summary>Extra space between characters.</summary>
	public float Spacing;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	/// <summary>The lines of the text as written.</summary>
	public int BaseLineCount
	{
		get { return (_text ?? string.Empty).Split('\n').Length; }
	}

	/// <summary>The lines of the text once each written line is wrapped at wordWrapWidth (at the current scale).</summary>
	public int lineCount
	{
		get
		{
			if (wordWrapWidth <= 0)
			{
				return BaseLineCount;
			}
			int count = 0;
			foreach (string line in (_text ?? string.Empty).Split('\n'))
			{
				float width = line.Length * CharSize * Mathf.Max(scale.x, 0.0f);
				count += Mathf.Max(1, Mathf.CeilToInt(width / wordWrapWidth));
			}
			return count;
		}
	}

	public void Commit()
	{
	}

	public void ForceBuild()
	{
	}

	public string FormatText(string unformattedString)
	{
		return unformattedString;
	}

	/// <summary>Width and (negative, downwards) height of the string: its longest line and its line count, scaled.</summary>
	public Vector2 GetCustomMeshDimensionsForString(string str)
	{
		string[] lines = (str ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * CharSize * scale.x, -lines.Length * CharSize * scale.y);
	}

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		Vector2 dims = GetCustomMeshDimensionsForString(str);
		return new Bounds(new Vector3(dims.x / 2.0f, dims.y / 2.0f, 0.0f), new Vector3(Mathf.Abs(dims.x), Mathf.Abs(dims.y), 0.0f));
	}
}
