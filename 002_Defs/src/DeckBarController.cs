/*
 * Slides the bar between local Y 0 (closed) and -160 (open) over 0.2 seconds with SmoothStep
 * easing each time TriggerDeck runs and the optional validator allows it. The button stays
 * disabled until the slide ends.
 */
using UnityEngine;
using System;

public class DeckBarController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIButton button;

	/// <summary>
	/// A negative value means idle. TriggerDeck sets it to 0, and Update counts it up to
	/// OpenDuration and then sets it back to -1.
	/// </summary>
	private float animationCounter = -1f;
	private bool isOpen;

	private static readonly float OpenHeight = 160f;
	private static readonly float OpenDuration = 0.2f;

	private Func<bool> validator;

	public bool IsAnimating { get { return 0f <= animationCounter; } }

	public void SetValidator(Func<bool> validator_)
	{
		validator = validator_;
	}

	void Update()
	{
		if (0f <= animationCounter)
		{
			var dest = isOpen ? -OpenHeight : 0f;

			this.animationCounter += Time.deltaTime;
			if (OpenDuration <= this.animationCounter)
			{
				transform.SetLocalPositionY(dest);
				this.animationCounter = -1f;
				this.button.Disable = false;
				return;
			}

			var src = isOpen ? 0f : -OpenHeight;
			// For example, halfway through (counter 0.1) t is 0.5, so an opening bar sits at
			// SmoothStep(0, -160, 0.5) = -80.
			var t = this.animationCounter / OpenDuration;
			transform.SetLocalPositionY(Mathf.SmoothStep(src, dest, t));
		}
	}

	void TriggerDeck()
	{
		if (!IsValid()) return;

		SoundManager.Instance.PlayOK();
		button.Disable = true;
		isOpen = !isOpen;
		animationCounter = 0f;
	}

	bool IsValid()
	{
		return null == validator || validator.Invoke();
	}
}
