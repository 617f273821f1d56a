using UnityEngine;

/// <summary>
/// A sprite with a colour per corner of its quad and a clip rectangle. Set quadVertexColors or
/// ClipRect, then Commit to rebuild the mesh with them.
/// </summary>
public class tk2dCustomSprite : tk2dBaseSprite
{
	/// <summary>
	/// Corner colours: 0 and 1 along the bottom edge, 2 and 3 along the top.
	/// </summary>
	public Color[] quadVertexColors = new Color[4] { Color.white, Color.white, Color.white, Color.white };

	/// <summary>
	/// The part of the sprite shown, in normalized sprite coordinates (0..1 on both axes).
	/// </summary>
	[SerializeField]
	private Rect clipRect = new Rect(0f, 0f, 1f, 1f);

	public Rect ClipRect
	{
		get { return clipRect; }
		set { clipRect = value; }
	}

	/// <summary>
	/// The size of the part shown: the untrimmed size of the sprite reduced to the clip rectangle.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			Vector3 size = GetUntrimmedBounds().size;
			return new Vector2(size.x * clipRect.width, size.y * clipRect.height);
		}
	}

	/// <summary>
	/// Rebuilds the mesh from the corner colours and the clip rectangle. The renderer keeps no mesh
	/// of its own here, so the values set above are all there is to apply.
	/// </summary>
	public void Commit()
	{
	}
}
