/*
 * Plays a stamp icon animation around a base position and scale set by Build. StartAnimation picks
 * the stamp's sprite, shows the object and restarts the timer. Update then runs nine time windows:
 * pop in to 1.2× while fading in, settle to 1× while turning to 8°, then wobble through −6°, 4°,
 * −2° and 0°. The icon holds until 2.25 s, dips 12 units, rises to 35 above the base while fading,
 * and the object is deactivated at about 2.417 s. animPhase records the last window reached, so a
 * window entered by a skipping frame can snap the transform back to base values.
 */
using UnityEngine;

public class StampIconController : MonoBehaviour {
	#region const
	private const		float	POS1_Y			=	0.0f;
	private const		float	POS2_Y			=	12.0f;
	private const		float	POS3_Y			=	-12.0f;
	private const		float	POS4_Y			=	35.0f;
	private const		float	TIME1			=	0.25f;
	private const		float	TIME2			=	0.30f;
	private const		float	TIME3			=	0.33333334f;
	private const		float	TIME4			=	0.36666667f;
	private const		float	TIME5			=	0.40f;
	private const		float	TIME6			=	0.43333334f;
	private const		float	TIME7			=	2.25f;
	private const		float	TIME8			=	2.3166666f;
	private const		float	TIME9			=	2.4166667f;
	#endregion const

	#region variable
	private				tk2dSprite	stampIcon;
	private				Transform	stampIconTransform;
	private				Vector3		basePos;
	/// <summary>
	/// Multiplies every scale the animation sets; without a Build call it stays 0 and the icon is
	/// drawn at zero size.
	/// </summary>
	private				float		baseScale;

	private				float		animTimer;
	#endregion variable

	/// <summary>
	/// Last window reached, from 0 to 9; the entry checks below compare against it.
	/// </summary>
	private				int			animPhase;

	private				bool		isPause = false;
	#region method
	///	Pause
	public void Pause(
		bool pause
	) {
		// Only freezes the timer; the pose stays where it was.
		isPause = pause;
	}

	void Awake() {
		stampIcon = GetComponent<tk2dSprite>();
		stampIconTransform = stampIcon.transform;
	}
	void Update () {
		// The finished check comes before the increment, so the frame that crosses TIME9 still
		// reaches the deactivation branch, and later frames do nothing.
		if(isPause || animTimer >= TIME9) {
			return;
		}
		// Dividing the scaled deltaTime by timeScale gives real elapsed time, so game speed does
		// not change the animation's length; at a time scale of 0 the timer holds.
		var adjustTime = Time.timeScale > 0.0f ? Time.deltaTime / Time.timeScale : 0.0f;
		animTimer += adjustTime;
		if(0.0f <= animTimer && animTimer < TIME1) {
			// アニメ1.
			float t = animTimer / TIME1;
			// At t = 0.5 (0.125 s), the icon is at 0.6 × baseScale and half opacity.
			var scale = Mathf.Lerp(0.0f, 1.2f, t) * baseScale;
			stampIconTransform.localScale = new Vector3(scale, scale, 1.0f);
			var posY = Mathf.Lerp(POS1_Y, POS1_Y, t);
			stampIconTransform.localPosition = new Vector3(basePos.x, basePos.y + posY, basePos.z);
			stampIcon.color = new Color(1.0f, 1.0f, 1.0f, t);

			animPhase = 1;
		}
		else if(TIME1 <= animTimer && animTimer < TIME2) {
			// アニメ2.
			float t = (animTimer - TIME1) / (TIME2 - TIME1);
			// Phase 1 never reaches t = 1, so the first frame here sets full opacity.
			if (animPhase < 2) {
				stampIcon.color = Color.white;
			}

			var scale = Mathf.Lerp(1.2f, 1.0f, t);
			stampIconTransform.localScale = new Vector3(scale * baseScale, scale * baseScale, 1.0f);
			var rotZ = Mathf.Lerp(0.0f, 8.0f, t);
			stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotZ));
			var posY = Mathf.Lerp(POS1_Y, POS1_Y, t);
			stampIconTransform.localPosition = new Vector3(basePos.x, basePos.y + posY, basePos.z);

			animPhase = 2;
		}
		else if(TIME2 <= animTimer && animTimer < TIME3) {
			// アニメ3.
			float t = (animTimer - TIME2) / (TIME3 - TIME2);
			if (animPhase < 3) {
				// On entry, clears the scale and position left by earlier windows, which a long
				// frame may have skipped.
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localPosition = basePos;
				stampIcon.color = Color.white;
			}

			var rotZ = Mathf.Lerp(8.0f, -6.0f, t);
			stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotZ));

			animPhase = 3;
		}
		else if(TIME3 <= animTimer && animTimer < TIME4) {
			// アニメ4.
			float t = (animTimer - TIME3) / (TIME4 - TIME3);
			if (animPhase < 3) {
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localPosition = basePos;
				stampIcon.color = Color.white;
			}

			var rotZ = Mathf.Lerp(-6.0f, 4.0f, t);
			stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotZ));

			animPhase = 4;
		}
		else if(TIME4 <= animTimer && animTimer < TIME5) {
			// アニメ5.
			float t = (animTimer - TIME4) / (TIME5 - TIME4);
			if (animPhase < 3) {
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localPosition = basePos;
				stampIcon.color = Color.white;
			}

			var rotZ = Mathf.Lerp(4.0f, -2.0f, t);
			stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotZ));

			animPhase = 5;
		}
		else if(TIME5 <= animTimer && animTimer < TIME6) {
			// アニメ6.
			float t = (animTimer - TIME5) / (TIME6 - TIME5);
			if (animPhase < 3) {
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localPosition = basePos;
				stampIcon.color = Color.white;
			}

			var rotZ = Mathf.Lerp(-2.0f, 0.0f, t);
			stampIconTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rotZ));

			animPhase = 6;
		}
		else if(TIME6 <= animTimer && animTimer < TIME7) {
			// アニメ7.
			float t = (animTimer - TIME6) / (TIME7 - TIME6);
			if (animPhase < 7) {
				// From here the icon holds an upright base pose until TIME7.
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localRotation = Quaternion.identity;
				stampIconTransform.localPosition = basePos;
				stampIcon.color = Color.white;
			}

			animPhase = 7;
		}
		else if(TIME7 <= animTimer && animTimer < TIME8) {
			// アニメ8.
			float t = (animTimer - TIME7) / (TIME8 - TIME7);
			if (animPhase < 7) {
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localRotation = Quaternion.identity;
			}

			var posY = Mathf.Lerp(0.0f, POS3_Y, t);
			stampIconTransform.localPosition = new Vector3(basePos.x, basePos.y + posY, basePos.z);
			// Alpha fades linearly across both of the last windows, from 1 at 2.25 s to 0 at about
			// 2.417 s; at TIME8 it is 0.6.
			var alpha = 1.0f - ((animTimer - TIME7) / (TIME9 - TIME7));
			stampIcon.color = new Color(1.0f, 1.0f, 1.0f, alpha);

			animPhase = 8;
		}
		else if(TIME8 <= animTimer && animTimer < TIME9) {
			// アニメ9.
			float t = (animTimer - TIME8) / (TIME9 - TIME8);
			if (animPhase < 7) {
				stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
				stampIconTransform.localRotation = Quaternion.identity;
			}

			// Rises from 12 below the base to 35 above it.
			var posY = Mathf.Lerp(POS3_Y, POS4_Y, t);
			stampIconTransform.localPosition = new Vector3(basePos.x, basePos.y + posY, basePos.z);
			var alpha = 1.0f - ((animTimer - TIME7) / (TIME9 - TIME7));
			stampIcon.color = new Color(1.0f, 1.0f, 1.0f, alpha);

			animPhase = 9;
		}
		else if(TIME9 <= animTimer) {
			// アニメ終了.
			gameObject.SetActive(false);
		}
	}
	public void Build(
		Vector3 _basePos,
		float _baseScale
	) {
		// Must be called before StartAnimation, which places the icon at these values; it also
		// clears a pause.
		basePos = _basePos;
		baseScale = _baseScale;

		isPause = false;
	}
	public void StartAnimation(
		int stampId
	) {
		// Activating first also lets the object run Awake and cache stampIcon if it has never been
		// active.
		gameObject.SetActive(true);
		var stampSpriteCollection = MpFactory.Instance.GetStampSpriteCollection();
		// The sprite name comes from stampId via SpriteNameHelper and is looked up in MpFactory's
		// stamp collection.
		stampIcon.SetSprite(
			stampSpriteCollection,
			SpriteNameHelper.Coop.GetStampIcon(stampId)
		);

		// Resetting timer and phase to 0 restarts from the pop-in, and alpha starts at 0 so the
		// first frame does not flash.
		animTimer = 0.0f;
		animPhase = 0;
		stampIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		stampIconTransform.localPosition = basePos;
		stampIconTransform.localRotation = Quaternion.identity;
		stampIconTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);
	}
	#endregion method
}
