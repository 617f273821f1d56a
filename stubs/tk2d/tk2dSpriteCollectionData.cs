// Stands in for 2D Toolkit's tk2dSpriteCollectionData: the sprites of a collection by name and id; a name asked for is added.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public Texture[] textures = new Texture[0];

	public Material material;

	public Material[] materials = new Material[0];

	public int GetSpriteIdByName(string name)
	{
		return tk2dSpriteDefinition.IdOf(ref spriteDefinitions, name);
	}
}
