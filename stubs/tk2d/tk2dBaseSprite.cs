// Stands in for 2D Toolkit's tk2dBaseSprite: a plain holder of the sprite's collection, id (and so its name), colour and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft,
		LowerCenter,
		LowerRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		UpperLeft,
		UpperCenter,
		UpperRight
	}

	[SerializeField]
	private tk2dSpriteCollectionData collection;

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private Vector3 _scale = Vector3.one;

	[SerializeField]
	private int _spriteId;

	/// <summary>The sprites named on a sprite that has no collection.</summary>
	private tk2dSpriteDefinition[] ownDefinitions = new tk2dSpriteDefinition[0];

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		if (collection != null)
		{
			return collection.GetSpriteIdByName(name);
		}
		return tk2dSpriteDefinition.IdOf(ref ownDefinitions, name);
	}

	public bool SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
		return GetCurrentSpriteDef() != null;
	}

	public bool SetSprite(string spriteName)
	{
		return SetSprite(GetSpriteIdByName(spriteName));
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		return SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		return SetSprite(spriteName);
	}

	/// <summary>The definition of the current sprite (its name), or null when the id names none.</summary>
	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		tk2dSpriteDefinition[] definitions = collection != null ? collection.spriteDefinitions : ownDefinitions;
		return _spriteId >= 0 && _spriteId < definitions.Length ? definitions[_spriteId] : null;
	}

	/// <summary>The bounds of the sprite in local space, scaled.</summary>
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		return def == null ? new Bounds() : new Bounds(Vector3.Scale(def.boundsData[0], _scale), Vector3.Scale(def.boundsData[1], _scale));
	}

	public Bounds GetUntrimmedBounds()
	{
		return GetBounds();
	}
}
