/*
 * Touch-point panel part with three sprites: A follows the touch state, B is shown by StartAction,
 * and the optional C is a flash whose scale and alpha are set from outside. Awake hides all three
 * and caches C's sprite, and SetFlash does nothing when C is not assigned.
 */
using UnityEngine;

public class GachaPointController : MonoBehaviour, IGachaPanelParts {

	public GameObject spriteAObj;
	public GameObject spliteBObj;
	public GameObject spriteCObj;
	tk2dSprite spriteC;

	/// <summary>
	/// touch音效
	/// </summary>
	public AudioClip se;

	bool isTouch = false;

	// --------  Property ---------------------------------
	/// <summary>
	/// touch state
	/// </summary>
	public bool IsTouch {
		get { return isTouch; }
		// Setting the value it already has returns early, so the touch sound plays only when the
		// state changes from off to on.
		set {
			if (isTouch == value)
			{
				return;
			}

			if (value)
			{
				SoundManager.Instance.PlayOneShot(se);
			}

			isTouch = value;

			// spriteA touch
			spriteAObj.SetActive(value);
		}
	}

	// Use this for initialization
	void Awake () {
		// spriteAinitial
		spriteAObj.SetActive(false);
		// spriteBinitial
		spliteBObj.SetActive(false);
		// spriteCinitial
		if (spriteCObj != null) {
			spriteC = spriteCObj.GetComponent<tk2dSprite>();
			spriteCObj.SetActive (false);
		}
	}

	// Use this for initialization
	void Start () {}

	/// <summary>
	/// spriteB visible
	/// </summary>
	/// <param name="whenEnd"></param>
	public void StartAction(System.Action whenEnd) {
		// Shows B and runs the callback at once, within the same call.
		spliteBObj.SetActive(true);
		if (whenEnd != null) {
			whenEnd();
		}
	}

	public void SetFlash(float scale, float alpha) {
		if (spriteC == null)
		{
			return;
		}
		if (!spriteCObj.activeSelf)
		{
			spriteCObj.SetActive(true);
		}
		spriteC.scale = Vector3.one * scale;
		// Multiplying white by alpha scales all four channels, so an alpha of 0.5 gives mid grey
		// at half opacity.
		spriteC.color = Color.white * alpha;
	}

	public void Reset() {
		// Goes through the property, so a reset hides A without playing a sound.
		IsTouch = false;
	}

	/// <summary>
	/// Hides A and B without changing isTouch or sprite C.
	/// </summary>
	public void Off () {
		// spriteAinvisible
		spriteAObj.SetActive(false);
		// spliteBinvisible
		spliteBObj.SetActive(false);
	}
}
