/*
 * Describes one cycle of the marker's idle hop over normalized time 0..1, in four phases: squash
 * until 0.2, rise 20 units until 0.4, bounce back down until 0.65, then rest until 1.0. Each phase
 * sets body Y position, body Y scale and shadow scale, so the pose depends only on the time passed
 * in. Only ShowAnimation does anything, and the controller runs it as a loop.
 */
using UnityEngine;

public class FieldMapQmarkJumpAnimation : UIAnimation {
	const float ContractEndTime = 0.2f;
	const float ContractDuration = ContractEndTime;
	const float JumpStartTime = ContractEndTime;
	const float JumpEndTime = 0.4f;
	const float JumpDuration = JumpEndTime - JumpStartTime;
	const float FallStartTime = JumpEndTime;
	const float FallEndTime = 0.65f;
	const float FallDuration = FallEndTime - FallStartTime;
	const float WaitStartTime = FallEndTime;
	const float WaitEndTime = 1.0f;
	const float WaitDuration = WaitEndTime - WaitStartTime;

	const float ContractRatio = 0.7f;
	const float JumpHeight = 20.0f;

	const float ContractShadowRatio = 0.7f;
	const float JumpShadowRatio = 0.6f;

	GameObject bodyObj;
	GameObject shadowObj;

	public FieldMapQmarkJumpAnimation( GameObject bodyObj_, GameObject shadowObj_ ) {
		bodyObj = bodyObj_;
		shadowObj = shadowObj_;
	}

	/// <summary>
	/// normarizedTime = 0~1
	/// </summary>
	public void ShowAnimation( float normalizedTime ) {

		// 縮小
		if( normalizedTime < ContractEndTime ) {
			var ratio = normalizedTime / ContractEndTime;

			bodyObj.transform.SetLocalPositionY( 0.0f );

			var scale = Mathf.SmoothStep( 1.0f, ContractRatio, ratio );
			bodyObj.transform.SetLocalScaleY( scale );

			scale = Mathf.SmoothStep( 1.0f, ContractRatio, ratio );
			shadowObj.transform.localScale = new Vector3( scale, scale, 1.0f );
		} 
		// ジャンプ
		else if( normalizedTime < JumpEndTime ) {
			// JumpDuration is 0.2, so time 0.3 gives ratio 0.5. The body unsquashes from 0.7
			// toward 1.0 and the shadow shrinks from 0.7 toward 0.6 as it rises.
			var ratio = ( normalizedTime - ContractEndTime ) / JumpDuration;

			bodyObj.transform.SetLocalPositionY( EasingUtility.EaseInSine( 0.0f, JumpHeight, ratio ) );

			var scale = EasingUtility.EaseInSine( ContractRatio, 1.0f, ratio );
			bodyObj.transform.SetLocalScaleY( scale );
			scale = EasingUtility.EaseInSine( ContractRatio, JumpShadowRatio, ratio );
			shadowObj.transform.localScale = new Vector3( scale, scale );
		} 
		// 着地
		else if( normalizedTime < FallEndTime ) {
			var ratio = ( normalizedTime - FallStartTime ) / FallDuration;

			var posY = EasingUtility.EaseBounceDown( JumpHeight, 0.0f, ratio );

			bodyObj.transform.SetLocalPositionY( posY );
			bodyObj.transform.SetLocalScaleY( 1.0f );
			// Shadow scale follows the body's height rather than the time: 0.6 at height 20, 1.0
			// at height 0, and 0.8 at height 10.
			var scale = Mathf.Lerp( JumpShadowRatio, 1.0f, ( JumpHeight - posY ) / JumpHeight );
			shadowObj.transform.localScale = new Vector3( scale, scale, 1.0f );
		}
		// Wait 
		else {
			// Resetting to the rest pose here means the next cycle's squash starts from scale 1
			// and height 0.
			bodyObj.transform.SetLocalPositionY( 0.0f );
			bodyObj.transform.SetLocalScaleY( 1.0f );
			shadowObj.transform.localScale = Vector3.one;
		}
	}

	public void HideAnimation( float normalizedTime ) {}
}
