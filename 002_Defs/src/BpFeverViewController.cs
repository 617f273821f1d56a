/*
 * Plays the "bpfever" animation on this object, calls finish when it ends, and meanwhile plays the
 * sound clip after se_delay seconds.
 */
using System;
using UnityEngine;

public class BpFeverViewController : MonoBehaviour, IOverlayView
{
	public AudioClip se;

	public float se_delay = 0.15f;

	public void Play(Action finish)
	{
		AnimationController anim = base.gameObject.GetComponent<AnimationController>();
		anim.Play("bpfever", delegate
		{
			if (finish != null)
			{
				finish();
			}
		});
		SoundManager.Instance.PlayOneShot(this.se, this.se_delay);
	}

	public void Hided()
	{
	}
}
