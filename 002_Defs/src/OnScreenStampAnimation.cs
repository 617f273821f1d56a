/*
 * Animates a stamp on a GameObject from a caller-supplied normalized time of 0 to 1: a decaying
 * rock around Z, plus a scale-in with a small hop during the first 60 percent.
 */
using System;
using UnityEngine;

public class OnScreenStampAnimation : UIAnimation
{
	private static readonly float RotationZ = 15f;
	private static readonly float RotationSpeed = (float)Math.PI * 2f;
	private static readonly float RotationSpeed2 = (float)Math.PI * 3.5f;
	private static readonly float RotationEndTime = 0.6f;
	private static readonly float RotationStartTime2 = RotationEndTime;
	private static readonly float RotationDuration2 = 1f - RotationStartTime2;
	private static readonly float ScaleEndTime = 0.6f;
	private static readonly float StampJumpHeight = 12f;

	private GameObject root;

	public OnScreenStampAnimation(GameObject root_)
	{
		root = root_;
	}

	public void ShowAnimation(float normalizedTime)
	{
		// The first 60 percent swings one full cosine with its amplitude falling from 15° to about
		// 10°. The rest swings 1.75 cycles down to 4.5°, and cos(3.5π) = 0 leaves the stamp level
		// at time 1.
		if(normalizedTime < RotationEndTime)
		{
			float rotationTime = Mathf.SmoothStep(0f, 1f, normalizedTime / RotationEndTime);
			
			float cos = Mathf.Cos(rotationTime * RotationSpeed);
			float scale = Mathf.Lerp(1f, 0.67f, rotationTime);
			Vector3 euler = new Vector3(0, 0, RotationZ * cos * scale);
			
			root.transform.localRotation = Quaternion.Euler(euler);
		}
		else
		{
			float rotationTime = (normalizedTime - RotationStartTime2) / RotationDuration2;
			
			float cos = Mathf.Cos(rotationTime * RotationSpeed2);
			float scale = Mathf.Lerp(1f, 0.3f, rotationTime);
			Vector3 euler = new Vector3(0, 0, RotationZ * cos * scale);
			
			root.transform.localRotation = Quaternion.Euler(euler);
		}
		
		if(normalizedTime < ScaleEndTime)
		{
			float scaleTime = normalizedTime / ScaleEndTime;
			Vector3 scale = root.transform.localScale;
			scale.x = scale.y = EasingUtility.EaseOutBack(0f, 1f, scaleTime);
			root.transform.localScale = scale;
			
			// The hop peaks at 12 units when scaleTime is 0.5, which is normalizedTime 0.3.
			root.transform.SetLocalPositionY(Mathf.Sin(scaleTime * Mathf.PI) * StampJumpHeight);
		}
		else
		{
			root.transform.localScale = Vector3.one;
			root.transform.SetLocalPositionY(0f);
		}
	}
	
	/// <summary>
	/// Shrinks x and y only, from 1 at time 0 to 0 at time 1.
	/// </summary>
	public void HideAnimation(float normalizedTime)
	{
		Vector3 scale = root.transform.localScale;
		scale.x = scale.y = EasingUtility.EaseOutBack(0f, 1f, 1 - normalizedTime);
		root.transform.localScale = scale;
	}
}
