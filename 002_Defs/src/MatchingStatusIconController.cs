/*
 * Shows a corner icon for multiplayer matching state. Each Update decides from game, menu, network
 * and match status whether the icon is active and which mode it shows. SetMode swaps sprites and
 * the label position when the mode changes, and a counter loops over a 1.5-second blink cycle.
 * CheckUpdate fades the whole icon over 0.2 seconds and reports whether drawing is needed, and
 * DrawUpdate applies the fade, the label blink and the staggered sprites. A static flag shared by
 * all instances lets the success sound play once per match.
 */
using UnityEngine;

public class MatchingStatusIconController : MonoBehaviour {
	private enum Mode {
		Invalid = -1,
		Offline,
		Matching,
		Completed,
	}

	static readonly float SwitchingTime = 0.2f;
	static readonly float BlinkTime = 1.5f;
	static readonly float DelayTime = 0.1f;
	static readonly float FadeInTime = 0.1f;
	static readonly float AppearTime = 0.8f;
	static readonly float FadeOutTime = 0.3f;
	static readonly float LabelOffsetX = 21.0f;
	static readonly float LabelOffsetXOffline = 58.5f;
	static readonly float LabelOffsetXMatching = 69.5f;
	static readonly float LabelOffsetXCompleted = 80.5f;

	[SerializeField] private bool isLeft;
	[SerializeField] private tk2dSprite baseSprite;
	[SerializeField] private tk2dSprite labelSprite;
	[SerializeField] private GameObject matchingRoot;
	[SerializeField] private tk2dSprite[] matchingSprites;
	[SerializeField] private GameObject completedRoot;
	[SerializeField] private tk2dSprite[] completedSprites;
	[SerializeField] private AudioClip matchSuccessSe;

	bool isActive = false;
	/// <summary>
	/// Fade level from 0 (hidden) to 1 (shown), moved toward isActive by CheckUpdate.
	/// </summary>
	float activeOnOff = 0.0f;
	float counter = 0.0f;
	Mode mode = Mode.Invalid;

	/// <summary>
	/// Static, so all instances share it. It starts true, so no sound plays until an offline or
	/// waiting state has been seen.
	/// </summary>
	static bool matchNotificated = true;

	public void SetActive( bool isActive_ ) {
		if( isActive == isActive_ ) {
			return;
		}
		isActive = isActive_;
	}

	void Awake() {
		activeOnOff = 0.0f;
		// Drawing once with activeOnOff at 0 makes the icon start fully transparent.
		DrawUpdate();
	}

	void Update() {
		float deltaTime = Time.deltaTime;

		// The blink counter advances only while active, so a hidden icon resumes where it left
		// off. SetMode resets it to 0 when the mode changes.
		if( isActive ) {
			counter += deltaTime;
			while( BlinkTime <= counter ) {
				counter -= BlinkTime;
			}
		}

		// ------------------------------------------

		var status = MpManager.Instance.mp_status;

		// ゲームプレイ中
		if( OverlayManager.Instance.Playing ) {
			// The branches below are tested in order and the first match wins. Here, during
			// gameplay, the icon is hidden.
			SetActive( false );

		// ホーム以外
		} else if( MenuUtility.IsHomeTabActive() == false ) {
			SetActive( false );

		// マッチング入室
		} else if( status == null || MpUtility.IsOutOfMatching( status.status ) ) {
			SetActive( false );

		} else if( MenuManager.Instance.MatchingPreparing || MenuManager.Instance.MatchingEntered ) {
			SetActive( false );

		// オフライン
		} else if( NetworkUtility.IsOffline() ) {
			if( !MenuManager.Instance.IsCoopMenu ) {
				//協力メニュー以外での通知を無効
				SetActive( false );
			} else {
				SetActive( true );
				SetMode( Mode.Offline );
				matchNotificated = false;
			}

		// マッチング中
		} else if( status.status == MpPlayStat.Waiting ) {
			if( !MenuManager.Instance.IsCoopMenu ) {
				//協力メニュー以外での通知を無効
				SetActive( false );
			} else {
				SetActive( true );
				SetMode( Mode.Matching );
				matchNotificated = false;
			}
		// マッチング完了
		} else {
			SetActive( true );
			SetMode( Mode.Completed );
			// Reaching Completed after an offline or waiting state plays the sound once; staying
			// in Completed does not replay it.
			if( !matchNotificated ) {
				SoundManager.Instance.PlayOneShot( matchSuccessSe );
				matchNotificated = true;
			}
		}

		if( CheckUpdate( deltaTime ) ) {
			DrawUpdate();
		}
	}

	bool CheckUpdate( float deltaTime ) {
		// When the icon is fully hidden and staying hidden, drawing is skipped entirely.
		if( ( isActive == false ) && ( activeOnOff == 0.0f ) ) {
			return false;
		}
		if( ( isActive == true ) && ( activeOnOff == 1.0f ) ) {
			// 何もしない
		} else if( isActive == true ) {
			// Example: with deltaTime 0.05 the fade rises by 0.25 per frame, so it reaches 1 after
			// 4 frames.
			activeOnOff = Mathf.Min( activeOnOff + ( deltaTime / SwitchingTime ), 1.0f );
		} else {
			activeOnOff = Mathf.Max( activeOnOff - ( deltaTime / SwitchingTime ), 0.0f );
		}

		return true;
	}

	void DrawUpdate() {
		var ratio = counter / BlinkTime;

		var preColor = baseSprite.color;
		preColor.a = activeOnOff;
		baseSprite.color = preColor;

		preColor = labelSprite.color;
		// Label alpha follows a cosine over the blink cycle: 1 at the start, 0 at the middle and 1
		// again at the end, then scaled by the fade.
		var alpha = ( Mathf.Cos( ratio * Mathf.PI * 2.0f ) * 0.5f + 0.5f );
		preColor.a = alpha * activeOnOff;
		labelSprite.color = preColor;

		switch( mode ) {
			case Mode.Matching: {
					for( int i = 0; i < matchingSprites.Length; ++i ) {
						preColor = matchingSprites[ i ].color;
						// Sprite i is timed in blink-ratio units. It starts at 0.1 * i, fades in
						// over 0.1, holds, then fades out over the last 0.3 of its 0.8 span.
						// Example: sprite 2 is invisible before 0.2, fully visible from 0.3 to
						// 0.7, and gone at 1.0.
						var startTime = i * DelayTime;
						var endTime = startTime + AppearTime;
						if( ratio < startTime ) {
							preColor.a = 0.0f;
						} else if( ratio < startTime + FadeInTime ) {
							preColor.a = ( ratio - startTime ) / FadeInTime * activeOnOff;
						} else if( ratio < endTime - FadeOutTime ) {
							preColor.a = activeOnOff;
						} else if( ratio < endTime ) {
							preColor.a = ( endTime - ratio ) / FadeOutTime * activeOnOff;
						} else {
							preColor.a = 0.0f;
						}
						matchingSprites[ i ].color = preColor;
					}
					break;
				}
			case Mode.Completed: {
					for( int i = 0; i < completedSprites.Length; ++i ) {
						preColor =  completedSprites[ i ].color;
						var startTime = i * DelayTime;
						var endTime = startTime + AppearTime;
						if( ratio < startTime ) {
							preColor.a = 0.0f;
						} else if( ratio < startTime + FadeInTime ) {
							preColor.a = ( ratio - startTime ) / FadeInTime * activeOnOff;
						} else if( ratio < endTime - FadeOutTime ) {
							preColor.a = activeOnOff;
						} else if( ratio < endTime ) {
							preColor.a = ( endTime - ratio ) / FadeOutTime * activeOnOff;
						} else {
							preColor.a = 0.0f;
						}
						completedSprites[ i ].color = preColor;
					}
					break;
				}
		}
	}

	void SetMode( Mode mode_ ) {
		if( mode != mode_ ) {
			mode = mode_;
			// Restarting the counter makes the new mode's sequence begin from its start.
			counter = 0.0f;

			Vector3 pos = labelSprite.gameObject.transform.localPosition;

			switch( mode ) {
				case Mode.Offline: {
						matchingRoot.SetActive( false );
						completedRoot.SetActive( false );
						baseSprite.SetSprite( "c_micon_off_p1" );
						labelSprite.SetSprite( "c_micon_off_logo" );
						pos.x = LabelOffsetX + LabelOffsetXOffline;
						break;
					}
				case Mode.Matching: {
						matchingRoot.SetActive( true );
						completedRoot.SetActive( false );
						baseSprite.SetSprite( "c_micon_mat_p1" );
						labelSprite.SetSprite( "c_micon_mat_logo" );
						pos.x = LabelOffsetX + LabelOffsetXMatching;
						break;
					}
				case Mode.Completed: {
						matchingRoot.SetActive( false );
						completedRoot.SetActive( true );
						baseSprite.SetSprite( "c_micon_mat_p1" );
						labelSprite.SetSprite( "c_micon_suc_logo" );
						pos.x = LabelOffsetX + LabelOffsetXCompleted;
						break;
					}
			}

			// For an icon placed on the left the label's X is mirrored; otherwise it is nudged 4
			// units left.
			if( isLeft ) {
				pos.x = -pos.x;
			} else {
				pos.x -= 4.0f;
			}

			labelSprite.gameObject.transform.localPosition = pos;
		}
		
	}
}
