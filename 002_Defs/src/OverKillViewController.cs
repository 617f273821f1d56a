/*
 * Plays the "overkill" animation together with its sound effect, which starts se_delay seconds
 * later; finish runs when the animation ends, if given.
 */
using UnityEngine;

public class OverKillViewController : MonoBehaviour, IOverlayView
{
	public AudioClip se;
	public float se_delay = 0.15f;

	public void Play(System.Action finish)
	{
		AnimationController animationController = this.gameObject.GetComponent<AnimationController>();
		animationController.Play("overkill", () =>
		{
			if(finish != null)
			{
				finish();
			}
		});
		SoundManager.Instance.PlayOneShot(se, se_delay);
	}

	public void Hided(){}
}
