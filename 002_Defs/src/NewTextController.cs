/*
 * Pulses "new" badges: it darkens and shrinks over 0.6 s, pops to 1.2 and eases back over 0.1 s,
 * then holds for 0.3 s. The animation state is static, so every instance shows the same pulse. flg
 * makes only the first Update each frame advance the shared timer, and LateUpdate clears it again.
 */
using UnityEngine;

public class NewTextController : MonoBehaviour {

	/// <summary>
	/// Indexed by State: None waits, Down shrinks, End eases back.
	/// </summary>
	static readonly float[] stateTime = new float[] {
		0.30f,
		0.60f,
		0.10f
	};
	static float animationTimer = 0.0f;
	static bool flg = false;

	enum State {
		None,
		Down,
		End
	}
	static State state = State.Down;

	static float color = 1.0f;
	static float scale = 1.0f;
	static readonly float scaleMax = 1.2f;
	static readonly float scaleMin = 0.7f;
	tk2dSprite sprite;
	private Vector3 defScale = Vector3.one;

	void Awake() {
		sprite = this.gameObject.GetComponentInChildren<tk2dSprite>();
	}
	void Start() {
		defScale = sprite.scale;
	}
	void OnEnable() {
		// Enabling any instance restarts the shared timer for all badges.
		animationTimer = 0.0f;
	}

	void Update () {
		if (flg == false) {
			animationTimer += Time.deltaTime;

			var stime = stateTime[(int)state];

			if (state == State.None && animationTimer > stime) {
				animationTimer = 0.0f;

				state = State.Down;
				// On the frame a state changes, this instance returns before updating its sprite.
				return;
			}

			if (state == State.Down) {
				if (animationTimer < stime) {
					// Sine easing: at half of stime the value is sin(45°) ≈ 0.707, giving a colour
					// of about 0.58.
					var value = (Mathf.Sin((90*(animationTimer/stime)) * Mathf.Deg2Rad));

					color = Mathf.Lerp(1.0f, 0.4f, value);
					scale = Mathf.Lerp(1.0f, scaleMin, value);
				} else {
					animationTimer = 0.0f;

					color = 1.0f;
					scale = scaleMax;

					state = State.End;
					return;
				}
			}
			if (state == State.End) {
				if (animationTimer < stime) {
					var value = (Mathf.Sin((90*(animationTimer/stime)) * Mathf.Deg2Rad));

					scale = Mathf.Lerp(scaleMax, 1.0f, value);
				} else {
					animationTimer = 0.0f;

					scale = 1.0f;

					state = State.None;
					return;
				}
			}

			flg = true;
		}

		sprite.color = new Color(color, color, color);
		sprite.scale = defScale * scale;
	}

	void LateUpdate () {
		flg = false;
	}
}
