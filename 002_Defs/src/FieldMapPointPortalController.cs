/*
 * Drives a looping portal effect. A shared counter wraps over a 2-second period, the anchor spins
 * one full turn per period, and each circle pulses in scale and alpha. Each circle's phase is
 * shifted by half a period per index. Awake caches each circle's tk2dBaseSprite so that Update can
 * change its alpha, which means circleObjs and circleSprites must share indices.
 */
using UnityEngine;

public class FieldMapPointPortalController : MonoBehaviour {
	[SerializeField] private GameObject anchorObj;
	[SerializeField] private GameObject[] circleObjs;

	private static readonly float Interval = 2.0f;

	private tk2dBaseSprite[] circleSprites;
	float counter = 0;

	private void Awake() {
		circleSprites = new tk2dBaseSprite[circleObjs.Length];
		for( int i = 0; i < circleSprites.Length; ++i ) {
			circleSprites[ i ] = circleObjs[ i ].GetComponent<tk2dBaseSprite>();
		}
	}

	private void Update() {
		counter += Time.deltaTime;
		// Subtracting instead of resetting keeps the leftover time, and looping also covers frames
		// longer than one period.
		while( Interval < counter ) {
			counter -= Interval;
		}
		float ratio = counter / Interval;

		float angle = ratio * 360.0f;
		anchorObj.transform.localRotation = Quaternion.Euler( 0, 0, angle );

		for( int i = 0; i < circleObjs.Length; ++i ) {
			// Phase example: at ratio 0.8, circle 1 gets 1.3, so wave is 1.3π, which folds to
			// 0.3π. Scale runs from 0.9 at wave 0 to 1.3 at wave π.
			float delayRatio = ratio + ( 0.5f ) * i;
			float wave = delayRatio * Mathf.PI;
			if( Mathf.PI < wave ) {
				wave -= Mathf.PI;
			}
			var scaleRatio = 1.3f - ( Mathf.Cos( wave ) + 1.0f ) * 0.2f;
			circleObjs[ i ].transform.localScale = new Vector3( scaleRatio, scaleRatio, 1.0f );

			var colorRatio = ratio + ( 0.5f ) * i;
			var wave2 = colorRatio * Mathf.PI;
			if( Mathf.PI < wave2 ) {
				wave2 -= Mathf.PI;
			}
			var color = circleSprites[ i ].color;
			// Sin over 0..π gives alpha 0 at both ends of the fold and 1 in its middle.
			color.a = Mathf.Sin( wave2 );

			circleSprites[ i ].color = color;
		}
	}
}
