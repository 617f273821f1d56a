/*
 * Plays the effect's SE through SoundManager as a one-shot.
 */
using UnityEngine;

public class HealEffectController : EffectController {
	protected override void PlaySE() {
		SoundManager.Instance.PlayOneShot( SE );
	}
}
