// Stands in for SmoothMoves' BoneAnimation (bone animation for Unity): a plain holder of the clip played and the mesh colour; bone colours, swaps and trigger delegates are taken and dropped, as nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	/// <summary>Called with the trigger events that an animation's clips fire.</summary>
	public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

	public class BoneAnimation : MonoBehaviour
	{
		/// <summary>The materials of the animation's meshes, as its data gives them (none here).</summary>
		public Material[] mMaterialSource = new Material[0];

		public AnimationBone[] mBoneSource = new AnimationBone[0];

		public Color[] mColors = new Color[0];

		public Color[] mLastFinalColor = new Color[0];

		public BoneColor[] mLastBoneColor = new BoneColor[0];

		public Color mMeshColor = Color.white;

		public bool playAutomatically = true;

		public bool updateColors;

		/// <summary>The names of the clips played so far; a clip's index is its place here.</summary>
		private readonly List<string> clipNames = new List<string>();

		private string currentClip;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			if (currentClip != null)
			{
				isPlaying = true;
			}
		}

		public void Play(string animationName)
		{
			if (!clipNames.Contains(animationName))
			{
				clipNames.Add(animationName);
			}
			currentClip = animationName;
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public bool IsPlaying(string animationName)
		{
			return isPlaying && currentClip == animationName;
		}

		public bool IsPlaying(int animationClipIndex)
		{
			return animationClipIndex >= 0 && animationClipIndex < clipNames.Count && IsPlaying(clipNames[animationClipIndex]);
		}

		/// <summary>The index of the clip of that name, or -1 when it is not known.</summary>
		public int GetAnimationClipIndex(string animationName)
		{
			return clipNames.IndexOf(animationName);
		}

		public void SetMeshColor(Color color)
		{
			mMeshColor = color;
		}

		public void SetBoneColor(string boneName, Color color, float blendingWeight)
		{
		}

		public void SwapMaterial(Material fromMaterial, Material toMaterial)
		{
		}

		public void RestoreOriginalMaterials()
		{
		}

		/// <summary>Shows another texture (from another atlas) on a bone in place of the one it had.</summary>
		public void SwapBoneTexture(string boneName, string originalAtlasName, string originalTextureName, string newAtlasName, string newTextureName)
		{
		}

		/// <summary>No clip fires trigger events here, so the delegate is never called.</summary>
		public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate)
		{
		}
	}

	/// <summary>A bone of the animation, by name.</summary>
	public class AnimationBone
	{
		public string boneName;
	}

	/// <summary>The colour last blended into a bone.</summary>
	public class BoneColor
	{
		public Color color;

		public float blendingWeight;
	}
}
