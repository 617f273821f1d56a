/*
 * Shows a stamp icon that follows an avatar on the map and then removes itself. Setup picks the
 * sprite, rescue flag and balloon color, sizes the clip rectangle from the camera's forced
 * resolution, places the icon, and starts a show, stay and hide state machine. Each Update
 * projects the avatar into viewport space and clamps the icon inside the clip rectangle. Crossing
 * its edge swaps between an on-screen layout with a balloon and an off-screen layout with its own
 * animation. The object destroys itself when the hide ends or the avatar is gone.
 */
using UnityEngine;

public class MapStampIconController : MonoBehaviour {
	[SerializeField] private GameObject anchor;
	[SerializeField] private tk2dSprite iconSprite;
	[SerializeField] private GameObject balloonObj;

	static readonly float AppearTime = 0.34f;
	static readonly float DisappearTime = 0.2f;
	/// <summary>
	/// Stay time is what remains of the total after appearing and disappearing: 5.0 - 0.54 = 4.46
	/// seconds for rescue stamps, and 3.0 - 0.54 = 2.46 for others.
	/// </summary>
	static readonly float RescueStayTime = 5.0f - ( AppearTime + DisappearTime );
	static readonly float StayTime = 3.0f - ( AppearTime + DisappearTime );
	static readonly Color BalloonColorDefault = new Color32( 255, 255, 226, 255 );
	static readonly Color BalloonColorRescue = new Color32( 255, 73, 10, 255 );

	static readonly float StampSize = 96.0f;
	static readonly float ClipPointBottomMargine = 70.0f;
	static readonly float AttachedStampPosY = 95.0f;

	tk2dSprite balloonSprite;

	UnityEngine.Camera listCamera;

	FieldMapAvatarController avatar;

	/// <summary>
	/// Screen size in units, taken from the camera's forced resolution. The clip rectangle is kept
	/// in viewport fractions derived from it.
	/// </summary>
	private Vector2 resolution = Vector2.zero;
	private Rect clipPoint = Rect.zero;

	float counter = 0.0f;
	float duration = 0.0f;

	/// <summary>
	/// Points at whichever of the two animations matches the current layout, so the state handlers
	/// play the right one.
	/// </summary>
	UIAnimation anim;

	Fsm.SimpleStateMachine state = new Fsm.SimpleStateMachine();

	//Resource
	bool isRescue;

	bool isOnScreen;
	UIAnimation onScreenAnimation;
	//フィールドのアイコンは回す
	UIAnimation offScreenAnimation;

	/// <summary>
	/// Order matters here. Both animations must exist before SetResolution picks one, and the clip
	/// point and position must be set before the transition to StateShow, whose Enter plays anim.
	/// </summary>
	public void Setup( int stampId, tk2dSpriteCollectionData spriteCollectionData, UnityEngine.Camera listCamera_, FieldMapAvatarController avatar_ ) {
		//画面情報
		listCamera = listCamera_;

		avatar = avatar_;

		onScreenAnimation = new OnScreenStampAnimation( anchor );
		offScreenAnimation = new OffScreenStampAnimation( anchor );

		//リソース設定
		iconSprite.SetSprite( spriteCollectionData, SpriteNameHelper.Coop.GetStampIcon( stampId ) );
		{
			var model = MasterManager.Instance.GetMpStampModel( stampId );
			// A missing master model counts as not rescue.
			isRescue = ( model != null ) && ( model.IsRescue == true );
		}

		var cam = listCamera.GetComponent<tk2dCustomCamera>();
		SetResolution( cam.forceResolution );

		var screenLocalPoint = listCamera.WorldToViewportPoint( avatar.GetStampWorldPosition() );
		SetClipPoint( screenLocalPoint );
		SetStampPos( screenLocalPoint );

		balloonSprite.color = ( isRescue == true ) ? BalloonColorRescue : BalloonColorDefault;

		state.Transition( StateShow );
	}

	private void Awake() {
		balloonSprite = balloonObj.GetComponent<tk2dSprite>();
	}

	private void Update() {
		// Once the avatar is gone the icon destroys itself and skips the lookups below.
		if( avatar == null ) {
			Destroy( gameObject );
			return;
		}

		// SetStampPos clamps and places the icon. If the result disagrees with the current layout,
		// the layout is switched and the icon is placed again using the new rectangle.
		var screenLocalPoint = listCamera.WorldToViewportPoint( avatar.GetStampWorldPosition() );
		var isOutOfScreen = SetStampPos( screenLocalPoint );

		if( isOutOfScreen == true ) {
			if( isOnScreen == true ) {
				// Leaving the on-screen rectangle switches to the off-screen layout, which has no
				// balloon offset and a different vertical range.
				SetOffScreenClipPoint();
				SetStampPos( screenLocalPoint );
			}
		} else {
			if( isOnScreen == false ) {
				// SetClipPoint tests against the on-screen rectangle first, so the balloon layout
				// returns only when the avatar fits inside that rectangle.
				SetClipPoint( screenLocalPoint );
				SetStampPos( screenLocalPoint );
			}
		}

		state.Update();
	}

	/// <summary>
	/// Each state resets counter and duration on Enter and advances counter by frame time on
	/// Execute.
	/// </summary>
	void StateShow( Fsm.Signal signal ) {
		switch( signal ) {
			case Fsm.Signal.Enter: {
					counter = 0.0f;
					duration = AppearTime;
					anim.ShowAnimation( counter );

					break;
				}

			case Fsm.Signal.Execute: {
					counter += Time.deltaTime;

					// Once counter reaches duration the state moves on without drawing, and
					// StateStay's Enter then draws the final pose at time 1.0.
					if( duration <= counter ) {
						state.Transition( StateStay );
						break;
					}

					anim.ShowAnimation( counter / duration );

					break;
				}
		}
	}

	void StateStay( Fsm.Signal signal ) {
		switch( signal ) {
			case Fsm.Signal.Enter: {
					counter = 0.0f;
					duration = ( isRescue == true ) ? RescueStayTime : StayTime;
					anim.ShowAnimation( 1.0f );

					break;
				}

			case Fsm.Signal.Execute: {
					counter += Time.deltaTime;

					if( duration <= counter ) {
						state.Transition( StateHide );
						break;
					}

					break;
				}
		}
	}

	void StateHide( Fsm.Signal signal ) {
		switch( signal ) {
			case Fsm.Signal.Enter: {
					counter = 0.0f;
					duration = DisappearTime;
					anim.HideAnimation( counter );

					break;
				}

			case Fsm.Signal.Execute: {
					counter += Time.deltaTime;

					// When the hide ends the object destroys itself; no later state exists.
					if( duration <= counter ) {
						Destroy( gameObject );
						break;
					}

					anim.HideAnimation( counter / duration );

					break;
				}
		}
	}


//画面外制御
	/// <summary>
	/// 背景アイコンの画面内座標制限に引っかかったらTrueを返します。
	/// </summary>
	bool SetStampPos( Vector3 avatarPoint ) {
		// Clamps the viewport point to clipPoint on each axis and converts it to local units
		// centred on the screen middle. Example: with a resolution width of 1280, x 0.75 becomes
		// (0.75 - 0.5) * 1280 = 320.
		var iconPoint = transform.localPosition;

		bool isOutOfScreen = false;

		if( avatarPoint.x < clipPoint.xMin ) {
			avatarPoint.x = clipPoint.xMin;
			isOutOfScreen = true;
		} else if( clipPoint.xMax < avatarPoint.x ) {
			avatarPoint.x = clipPoint.xMax;
			isOutOfScreen = true;
		}

		iconPoint.x = ( avatarPoint.x - 0.5f ) * resolution.x;

		if( avatarPoint.y < clipPoint.yMin ) {
			avatarPoint.y = clipPoint.yMin;
			isOutOfScreen = true;
		} else if( clipPoint.yMax < avatarPoint.y ) {
			avatarPoint.y = clipPoint.yMax;
			isOutOfScreen = true;
		}

		iconPoint.y = ( avatarPoint.y - 0.5f ) * resolution.y;

		transform.localPosition = iconPoint;

		return isOutOfScreen;
	}

	/// <summary>
	/// 背景アイコンの画面内座標制限に引っかかったらTrueを返します。
	/// </summary>
	bool SetStampPos() {
		var avatarPoint = listCamera.WorldToViewportPoint( avatar.GetStampWorldPosition() );
		return SetStampPos( avatarPoint );
	}

	void SetResolution( Vector2 resolution_ ) {
		resolution = resolution_;

		SetOnScreenClipPoint();
	}

	void SetOnScreenClipPoint() {
		isOnScreen = true;

		anim = onScreenAnimation;
		iconSprite.gameObject.transform.SetLocalPositionY( AttachedStampPosY );
		balloonObj.SetActive( true );

		// Example with a 960x640 resolution: x runs from 48/960 = 0.05 to 0.95, and y runs from
		// 70/640 to 1 - 143/640. This leaves room for the bottom margin and for the stamp raised
		// 95 units above its anchor.
		clipPoint.xMin = ( StampSize / 2.0f ) / resolution.x;
		clipPoint.xMax = 1.0f - ( StampSize / 2.0f ) / resolution.x;
		clipPoint.yMin = ClipPointBottomMargine / resolution.y;
		clipPoint.yMax = 1.0f - ( ( StampSize / 2.0f ) + AttachedStampPosY ) / resolution.y;
	}

	void SetOffScreenClipPoint() {
		isOnScreen = false;

		anim = offScreenAnimation;
		// Off screen the icon sits at the anchor's origin without a balloon, so the top limit only
		// needs half the stamp size.
		iconSprite.gameObject.transform.localPosition = Vector3.zero;
		balloonObj.SetActive( false );

		clipPoint.xMin = ( StampSize / 2.0f ) / resolution.x;
		clipPoint.xMax = 1.0f - ( StampSize / 2.0f ) / resolution.x;
		clipPoint.yMin = ( ( StampSize / 2.0f ) + ClipPointBottomMargine ) / resolution.y;
		clipPoint.yMax = 1.0f - ( StampSize / 2.0f ) / resolution.y;
	}

	bool IsOnScreen( Vector3 avatarPoint ) {
		return ( clipPoint.xMin <= avatarPoint.x && avatarPoint.x <= clipPoint.xMax &&
		         clipPoint.yMin <= avatarPoint.y && avatarPoint.y <= clipPoint.yMax );
	}

	bool IsOnScreen() {
		var avatarPoint = listCamera.WorldToViewportPoint( avatar.GetStampWorldPosition() );
		return IsOnScreen( avatarPoint );
	}

	void SetClipPoint( Vector3 avatarPoint ) {
		SetOnScreenClipPoint();

		// A point outside the on-screen rectangle falls back to the off-screen layout, so the
		// rectangle in use matches the chosen animation.
		if( IsOnScreen( avatarPoint ) == false ) {
			SetOffScreenClipPoint();
		}
	}

	void SetClipPoint() {
		var avatarPoint = listCamera.WorldToViewportPoint( avatar.GetStampWorldPosition() );
		SetClipPoint( avatarPoint );
	}
}
