/*
 * Plays the marker's exit over normalized time 0..1. The body squashes during the first 0.2, then
 * rises 20 units while stretching tall as the shadow shrinks, and the UIColorAnimation is driven
 * through its HideAnimation. From 0.5 on, the body's X scale is also driven by a cosine wave. Only
 * HideAnimation does anything. The constructor calls SetupAlphaIn on the color animation, so the
 * object must be built before the hide runs.
 */
using UnityEngine;

public class FieldMapQmarkHideAnimation : UIAnimation {
	const float ContractEndTime = 0.2f;
	const float ContractDuration = ContractEndTime;
	const float JumpStartTime = ContractEndTime;
	const float JumpEndTime = 1.0f;
	const float JumpDuration = JumpEndTime - JumpStartTime;
	const float RotationStartTime = 0.5f;
	const float RotationEndTime = 1.0f;
	const float RotationDuration = RotationEndTime - RotationStartTime;

	const float ContractRatio = 0.7f;
	const float JumpRatioX = 1.3f;
	const float JumpRatioY = 3.0f;
	const float JumpHeight = 20.0f;

	const float ContractShadowRatio = 0.7f;
	const float JumpShadowRatio = 0.4f;

	GameObject bodyObj;
	GameObject shadowObj;
	UIColorAnimation colorAnim;

	public FieldMapQmarkHideAnimation( GameObject bodyObj_, GameObject shadowObj_, UIColorAnimation colorAnim_ ) {
		bodyObj = bodyObj_;
		shadowObj = shadowObj_;
		colorAnim = colorAnim_;
		colorAnim.SetupAlphaIn();
	}


	public void ShowAnimation( float normalizedTime ) {}

	public void HideAnimation( float normalizedTime ) {
		// 縮小
		if( normalizedTime < ContractEndTime ) {
			// Example: at time 0.1 the ratio is 0.5, so both body Y scale and shadow scale are
			// eased halfway from 1.0 toward 0.7.
			var ratio = normalizedTime / ContractEndTime;
			bodyObj.transform.SetLocalPositionY( 0.0f );
			var scale = Mathf.SmoothStep( 1.0f, ContractRatio, ratio );
			bodyObj.transform.SetLocalScaleY( scale );
			scale = Mathf.SmoothStep( 1.0f, ContractRatio, ratio );
			shadowObj.transform.localScale = new Vector3( scale, scale, 1.0f );
		} 
		// ジャンプ
		else {
			// JumpDuration is 0.8, so time 0.6 gives ratio 0.5. Body Y scale eases from 0.7 toward
			// 3.0 and the shadow from 0.7 toward 0.4.
			var ratio = ( normalizedTime - ContractEndTime ) / JumpDuration;

			bodyObj.transform.SetLocalPositionY( EasingUtility.EaseInSine( 0.0f, JumpHeight, ratio ) );

			var scale = EasingUtility.EaseInSine( ContractRatio, JumpRatioY, ratio );
			bodyObj.transform.SetLocalScaleY( scale );
			scale = EasingUtility.EaseInSine( ContractRatio, JumpShadowRatio, ratio );
			shadowObj.transform.localScale = new Vector3( scale, scale );

			colorAnim.HideAnimation( ratio );

		}

		// 回転
		if( RotationStartTime <= normalizedTime && normalizedTime < RotationEndTime ) {
			var ratio = normalizedTime / ContractEndTime;
			var wave = Mathf.Cos( ratio * Mathf.PI * 4.0f );
			var multX = EasingUtility.EaseInSine( ContractRatio, JumpRatioX, ratio );

			var scaleX = wave * multX;

			bodyObj.transform.SetLocalScaleX( scaleX );
		}

	}
}
