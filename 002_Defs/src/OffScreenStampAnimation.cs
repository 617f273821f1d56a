/*
 * Animates the off-screen stamp anchor over normalized time 0..1. ShowAnimation sways the anchor
 * about Z with a cosine of shrinking amplitude: one eased cycle over the first 0.6, then 1.75
 * cycles over the rest. Meanwhile its X and Y scale are eased from 0 to 1 with EaseOutBack during
 * the first 0.6. HideAnimation runs one cosine cycle that dies down to no tilt while the scale
 * eases from full back toward 0.
 */
using UnityEngine;

public class OffScreenStampAnimation : UIAnimation {
	static readonly float RotationZ			= 15.0f;
	static readonly float RotationSpeed		= Mathf.PI * 2.0f;
	static readonly float RotationSpeed2		= RotationSpeed * 1.75f;
	static readonly float RotationEndTime	= 0.6f;

	static readonly float RotationStartTime2 	= RotationEndTime;
	static readonly float RotationDuration2 	= 1.0f - RotationStartTime2;
	static readonly float ScaleEndTime		= RotationEndTime;

	GameObject root;

	public OffScreenStampAnimation( GameObject root_ ) {
		root = root_;
	}

	/// <summary>
	/// normarizedTime = 0~1
	/// </summary>
	public void ShowAnimation( float normalizedTime ) {
		// 1～2回羽ばたく
		if( normalizedTime < RotationEndTime ) {
			// Peak tilt is 15 degrees at the start. Example: halfway through the eased ratio the
			// cosine is -1 and the amplitude is lerped to 0.835, giving about -12.5 degrees.
			var ratio = Mathf.SmoothStep( 0.0f, 1.0f, normalizedTime / RotationEndTime );
			var wave = Mathf.Cos( ratio * RotationSpeed );
			var scaleRatio = Mathf.Lerp( 1.0f, 0.67f, ratio );
			var angle = new Vector3( 0.0f, 0.0f, RotationZ * wave * scaleRatio );
			root.transform.localRotation = Quaternion.Euler( angle );
		} 
		else {
			// The second phase starts at 0.6 and RotationDuration2 is 0.4, so time 0.8 gives ratio
			// 0.5 and an amplitude of 0.65 times 15 degrees.
			var ratio = ( normalizedTime - RotationStartTime2 ) / RotationDuration2;
			var wave = Mathf.Cos( ratio * RotationSpeed2 );
			var scaleRatio = Mathf.Lerp( 1.0f, 0.3f, ratio );
			var angle = new Vector3( 0.0f, 0.0f, RotationZ * wave * scaleRatio );
			root.transform.localRotation = Quaternion.Euler( angle );
		}

		// アンカー

		if( normalizedTime < ScaleEndTime ) {
			var scaleRatio = normalizedTime / ScaleEndTime;

			var scale = root.transform.localScale;
			scale.x = scale.y = EasingUtility.EaseOutBack( 0.0f, 1.0f, scaleRatio );
			root.transform.localScale = scale;
		} else {
			// Past 0.6 the scale is pinned to one on every axis.
			root.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// normarizedTime = 0~1
	/// </summary>
	public void HideAnimation( float normalizedTime ) {
		var ratio = Mathf.Cos( normalizedTime * RotationSpeed );

		// 回転の度合い
		var scaleRatio = Mathf.Lerp( 1.0f, 0.0f, normalizedTime );

		// The amplitude falls linearly to zero, so the anchor ends with no tilt.
		var angle = new Vector3( 0.0f, 0.0f, RotationZ * ratio * scaleRatio );
		root.transform.localRotation = Quaternion.Euler( angle );
		
		// アンカー
		var scale = root.transform.localScale;
		scale.x = scale.y = EasingUtility.EaseOutBack( 0.0f, 1.0f, ( 1.0f - normalizedTime ) );
		root.transform.localScale = scale;
	}
}
