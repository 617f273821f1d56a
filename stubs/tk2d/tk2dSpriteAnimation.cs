// Stands in for 2D Toolkit's tk2dSpriteAnimation and tk2dSpriteAnimationClip: a library of clips by name.
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The index of the clip of that name, or -1.</summary>
	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++)
		{
			if (clips[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}
}

public class tk2dSpriteAnimationClip
{
	public string name;
}
