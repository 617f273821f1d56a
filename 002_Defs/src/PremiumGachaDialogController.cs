/*
 * Shows a premium gacha notice for either a day count or a rank value. Setup fills the texts and
 * registers a ShowedEvent handler that resets the timer and turns on a pulse of the title sprite.
 * Update drives the pulse and Hide turns it off.
 */
using System;
using UnityEngine;

public class PremiumGachaDialogController : UIDialogViewController
{
	[SerializeField]
	private tk2dSprite title;

	[SerializeField]
	private tk2dTextMesh explain1;

	[SerializeField]
	private tk2dTextMesh explain2;

	[SerializeField]
	private tk2dTextMesh explain3;

	[SerializeField]
	private tk2dTextMesh caution;

	[SerializeField]
	private tk2dTextMesh numText;

	[SerializeField]
	private tk2dTextMesh button;

	private float scaleTimer;

	private bool onScaleAnim;

	private readonly float scaleTime = 0.6f;

	protected override void Update()
	{
		base.Update();
		if (!onScaleAnim)
		{
			return;
		}
		scaleTimer += Time.deltaTime;
		// Within one pulse t = sin(pi * timer / 0.6), so the scale goes from 1 to 1.3 and back. At
		// 0.15 s t is about 0.71 and the scale about 1.21; at 0.3 s the scale is 1.3.
		if (0f < scaleTimer && scaleTimer < scaleTime)
		{
			float t = Mathf.Sin(180f * scaleTimer / scaleTime * ((float)Math.PI / 180f));
			title.scale = Vector3.one * Mathf.Lerp(1f, 1.3f, t);
		}
		else if (scaleTimer > scaleTime)
		{
			// Resetting to -1 makes the timer spend one second below zero, doing nothing, before
			// the next 0.6 s pulse starts.
			scaleTimer = -1f;
		}
	}

	public void Setup(GameUtility.PremiumGachaType type, int number)
	{
		string text = ((type == GameUtility.PremiumGachaType.Day) ? string.Format("{0}日", number) : number.ToString());
		UnityUtility.SetText(numText, text);
		UnityUtility.SetText(caution, StringUtility.Dialogs.PremiumGachaDialog.Caution);
		UnityUtility.SetText(button, StringUtility.Dialogs.PremiumGachaDialog.Button);
		// A type that is neither Day nor Rank leaves explain1 and explain2 untouched.
		if (type == GameUtility.PremiumGachaType.Day)
		{
			UnityUtility.SetText(explain1, StringUtility.Dialogs.PremiumGachaDialog.DayExplain[0]);
			UnityUtility.SetText(explain2, StringUtility.Dialogs.PremiumGachaDialog.DayExplain[1]);
		}
		if (type == GameUtility.PremiumGachaType.Rank)
		{
			UnityUtility.SetText(explain1, StringUtility.Dialogs.PremiumGachaDialog.RankExplain[0]);
			UnityUtility.SetText(explain2, StringUtility.Dialogs.PremiumGachaDialog.RankExplain[1]);
		}
		UnityUtility.SetText(explain3, StringUtility.Dialogs.PremiumGachaDialog.Explain);
		ShowedEvent += delegate
		{
			scaleTimer = 0f;
			onScaleAnim = true;
		};
	}

	public override void Hide(bool animated = true)
	{
		base.Hide(animated);
		onScaleAnim = false;
	}
}
