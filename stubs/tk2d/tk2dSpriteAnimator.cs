// Stands in for 2D Toolkit's tk2dSpriteAnimator: a plain holder of the library and whether a clip plays; no frames are shown.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;

	public int DefaultClipId;

	public bool Playing { get; private set; }

	public void Play()
	{
		if (Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
		{
			Play(Library.clips[DefaultClipId]);
		}
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		Playing = clip != null;
	}

	public void Stop()
	{
		Playing = false;
	}
}
