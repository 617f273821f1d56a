/*
 * Plays a timed banner after StartAnimation. The background and text1 open vertically while text1
 * slides in from the right. They hold centred while a copy, text2, grows and fades over them, then
 * close and slide off to the left. Update advances timer each frame and picks the phase from it;
 * IsEnd and MaxTime let callers wait for the 0.833 s run.
 */
using UnityEngine;

public class MpMemberAttackTextController : MonoBehaviour {
	public bool IsEnd {
		get {
			// Once this is true Update stops, so the closing block at the end runs exactly once
			// per run.
			return timer >= slideOutTime;
		}
	}
	public float MaxTime {
		get {
			return slideOutTime;
		}
	}
	[SerializeField]
	tk2dSlicedSprite	bg		= null;
	[SerializeField]
	tk2dSprite	text1	= null;
	[SerializeField]
	tk2dSprite	text2	= null;

	const float slideInTime		= 0.2f;
	const float growTime		= 0.38333333f;
	const float stopTime		= 0.6666667f;
	const float slideOutTime	= 0.8333333f;
	const float textStartX		= 577.0f;
	const float textEndX		= -546.0f;
	const float textScale		= 1.4f;

	float timer;

	public void StartAnimation() {
		timer	= 0.0f;

		bg.transform.localScale	= new Vector3( 1.0f, 0.0f, 1.0f );
		bg.gameObject.SetActive( true );

		text1.transform.localScale	= new Vector3( 1.0f, 0.0f, 1.0f );
		text1.color					= Color.white;
		text1.gameObject.SetActive( true );

		text2.gameObject.SetActive( false );
	}

	void Update() {
		if ( IsEnd == true ) {
			return;
		}

		timer += Time.deltaTime;

		// スライドイン.
		if ( timer < slideInTime ) {
			float t	= timer / slideInTime;

			bg.transform.localScale		= new Vector3( 1.0f, t, 1.0f );
			text1.transform.localScale	= new Vector3( 1.0f, t, 1.0f );

			// Slide-in progress is t = timer / 0.2; at 0.1 s text1 is at x = 288.5 and half
			// height.
			float x	= Mathf.Lerp( textStartX, 0.0f, t );
			text1.transform.localPosition	= new Vector3( x, 0.0f, text1.transform.localPosition.z );
			return;
		}

		// 停止.
		if ( timer < stopTime ) {
			bg.transform.localScale		= new Vector3( 1.0f, 1.0f, 1.0f );
			text1.transform.localScale	= new Vector3( 1.0f, 1.0f, 1.0f );
			text1.transform.localPosition	= new Vector3( 0.0f, 0.0f, text1.transform.localPosition.z );

			// 文字の大きさ同期が終わるまで.
			if ( timer < growTime ) {
				text2.gameObject.SetActive( true );

				// Between 0.2 s and about 0.383 s, text2 goes from alpha 1 and scale 1 to alpha 0
				// and scale 1.4.
				float t	= ( timer - slideInTime ) / ( growTime - slideInTime );

				// アルファ.
				float a	= Mathf.Lerp( 1.0f, 0.0f, t );
				text2.color	= new Color( 1.0f, 1.0f, 1.0f, a );

				// スケール.
				float s	= Mathf.Lerp( 1.0f, textScale, t );
				text2.transform.localScale	= new Vector3( s, s, 1.0f );
				return;
			}

			// 文字の大きさ同期終了処理.
			if ( text2.gameObject.activeSelf == true ) {
				// Leaves text2 in its end state and hidden once the grow window has passed.
				text2.color					= new Color( 1.0f, 1.0f, 1.0f, 0.0f );
				text2.transform.localScale	= new Vector3( textScale, textScale, 1.0f );
				text2.gameObject.SetActive( false );
			}
			return;
		}

		// スライドアウト.
		if ( timer < slideOutTime ) {
			// 停止中に文字の大きさ同期が残っていたら改めて終了処理.
			if ( text2.gameObject.activeSelf == true ) {
				// If a long frame skipped the rest of the hold, text2 may still be active here.
				text2.gameObject.SetActive( false );
			}

			float t	= ( timer - stopTime ) / ( slideOutTime - stopTime );

			float a	= 1.0f - t;

			bg.transform.localScale		= new Vector3( 1.0f, a, 1.0f );
			text1.transform.localScale	= new Vector3( 1.0f, a, 1.0f );

			// At timer 0.75 s, t is about 0.5, giving x = −273 and half height.
			float x	= Mathf.Lerp( 0.0f, textEndX, t );
			text1.transform.localPosition	= new Vector3( x, 0.0f, text1.transform.localPosition.z );
			return;
		}

		// 終了.
		{
			bg.transform.localScale			= new Vector3( 1.0f, 0.0f, 1.0f );
			bg.gameObject.SetActive( false );

			text1.transform.localScale		= new Vector3( 1.0f, 0.0f, 1.0f );
			text1.transform.localPosition	= new Vector3( textEndX, 0.0f, text1.transform.localPosition.z );

			// 停止中に文字の大きさ同期が残っていたら改めて終了処理.
			if ( text2.gameObject.activeSelf == true ) {
				text2.gameObject.SetActive( false );
			}
		}
	}
}
