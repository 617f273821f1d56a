// Stands in for 2D Toolkit's tk2dSpriteCollectionData: the sprites of a collection by name and id; a name a sprite is set to is added.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public Texture[] textures = new Texture[0];

	public Material[] materials = new Material[0];

	public int GetSpriteIdByName(string name)
	{
		return tk2dSpriteDefinition.IdOf(ref spriteDefinitions, name);
	}

	/// <summary>The id of the sprite of that name if the collection has one, else defaultValue.</summary>
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int id = System.Array.FindIndex(spriteDefinitions, def => def.name == name);
		return id < 0 ? defaultValue : id;
	}
}
