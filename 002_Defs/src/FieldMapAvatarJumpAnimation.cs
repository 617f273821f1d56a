/*
 * Combines UIColorAnimation's alpha fade with a vertical jump of 100 units, driven by normalized
 * time as a UIAnimation. SetupJumpOut and SetupJumpIn choose the fade direction and position curve
 * and record the current local position as the base, so one of them must run before each playback.
 */
using UnityEngine;

[RequireComponent(typeof(UIColorAnimation))]
public class FieldMapAvatarJumpAnimation : MonoBehaviour, UIAnimation 
{
	private const float JumpHeight = 100f;

	private UIColorAnimation colorAnim;
	private AnimationFunc jumpLocator;

	private Vector3 originalPos = Vector3.zero;

	public void SetupJumpOut()
	{
		this.colorAnim.SetupAlphaOut();
		this.originalPos = this.transform.localPosition;
		this.jumpLocator = JumpOutLocator;
	}

	public void SetupJumpIn()
	{
		this.colorAnim.SetupAlphaIn();
		this.jumpLocator = JumpInLocator;
		this.originalPos = this.transform.localPosition;
	}

	public void ShowAnimation(float normalizedTime)
	{
		this.colorAnim.ShowAnimation(normalizedTime);
		if (this.jumpLocator != null) this.jumpLocator(normalizedTime);
	}

	public void HideAnimation(float normalizedTime)
	{
		this.colorAnim.HideAnimation(normalizedTime);
		if (this.jumpLocator != null) this.jumpLocator(normalizedTime);
	}

	private void Awake()
	{
		this.colorAnim = GetComponent<UIColorAnimation>();
	}

	private void JumpOutLocator(float normalizedTime)
	{
		// Eases from the base up to base + 100 as time goes from 0 to 1.
		this.transform.SetLocalPositionY(EasingUtility.EaseInSine(originalPos.y, originalPos.y + JumpHeight, normalizedTime));
	}

	private void JumpInLocator(float normalizedTime)
	{
		// Starts 100 above the recorded position and bounces down onto it, so the avatar appears
		// to drop in from above.
		this.transform.SetLocalPositionY(EasingUtility.EaseBounceDown(originalPos.y + JumpHeight, originalPos.y, normalizedTime));
	}
}
