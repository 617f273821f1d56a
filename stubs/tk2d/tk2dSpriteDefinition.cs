// Stands in for 2D Toolkit's tk2dSpriteDefinition: one sprite of a collection, by name; there are no textures or meshes.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public enum ColliderType
	{
		Unset,
		Box,
		Mesh
	}

	public string name;

	/// <summary>The centre and the size of the sprite.</summary>
	public Vector3[] boundsData = new Vector3[2];

	/// <summary>The size of one texel in local units.</summary>
	public Vector2 texelSize = Vector2.one;

	public Vector2[] uvs = new Vector2[4];

	public Material material;

	public ColliderType colliderType = ColliderType.Unset;

	public Vector3[] colliderVertices = new Vector3[0];

	public int[] colliderIndicesFwd = new int[0];

	public Bounds GetBounds()
	{
		return new Bounds(boundsData[0], boundsData[1]);
	}

	/// <summary>The id of the sprite of that name in definitions, adding a definition when there is none yet.</summary>
	internal static int IdOf(ref tk2dSpriteDefinition[] definitions, string name)
	{
		for (int i = 0; i < definitions.Length; i++)
		{
			if (definitions[i].name == name)
			{
				return i;
			}
		}
		System.Array.Resize(ref definitions, definitions.Length + 1);
		definitions[definitions.Length - 1] = new tk2dSpriteDefinition { name = name };
		return definitions.Length - 1;
	}
}
