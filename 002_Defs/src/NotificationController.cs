/*
 * Shows a count badge made of a sliced background sprite and a text label. The badge is hidden
 * when the number is zero or less, and otherwise shown with the background widened to fit the
 * digit count. Awake caches the components, and Start fixes the height and label position and then
 * hides the badge. Once SetUpdater has supplied a function, Update polls it about every 0.1
 * seconds and passes the result to Setup. Every change to Enable also sends enableMessage to
 * target with the new state.
 */
using System;
using UnityEngine;

public class NotificationController : MonoBehaviour {
	[SerializeField]
	GameObject labelObj;
	tk2dTextMesh label;
	Renderer labelRenderer;

	[SerializeField]
	GameObject bgObj;
	tk2dSlicedSprite bg;
	Renderer bgRenderer;

	[SerializeField]
	int maxnumber = 999;

	public GameObject target;
	public string enableMessage = string.Empty;
	public bool isLeft = false;

	Func<int> updater;
	float updateTimer = 0f;
	readonly float updateTime = 0.1f;

	void OnDisable() {
		// With the timer at 0, the first Update after re-enabling drives it below zero and polls
		// the updater at once.
		updateTimer = 0f;
	}

	public bool Enable {
		get {
			return bgRenderer.enabled;
		}
		set {
			bgRenderer.enabled = value;
			labelRenderer.enabled = value;
			// The message goes out on both show and hide, carrying the bool, but only when a
			// target and a message name are both set.
			if(target != null && !string.IsNullOrEmpty(enableMessage)) {
				target.SendMessage(enableMessage, value);
			}
		}
	}

	void Awake() {
		label = labelObj.GetComponent<tk2dTextMesh>();
		labelRenderer = labelObj.GetComponent<Renderer>();
		bg = bgObj.GetComponent<tk2dSlicedSprite>();
		bgRenderer = bgObj.GetComponent<Renderer>();
	}

	void Start() {
		Vector2 dimensions = bg.dimensions;
		dimensions.y = 31f;
		bg.dimensions = dimensions;

		Vector3 localPosition = labelObj.transform.localPosition;
		if(isLeft) {
			localPosition.x = 4.5f;
		}
		else {
			localPosition.x = -9.5f;
		}
		localPosition.y = 3f;
		labelObj.transform.localPosition = localPosition;

		// The badge starts hidden until Setup, directly or through the updater, gives it a
		// positive number.
		Enable = false;
	}

	void Update() {
		if(updater == null) {
			return;
		}
		updateTimer -= Time.deltaTime;
		if(updateTimer < 0f) {
			updateTimer = updateTime;
			Setup(updater());
		}
	}

	public void Setup(int number) {
		if(number <= 0) {
			Enable = false;
		}
		else {
			Enable = true;
			number = Math.Min(number, maxnumber);
			// Width grows by 12 per digit. For example, 7 gives 27, 42 gives 39 and 250 gives 51.
			// The 63 case needs maxnumber raised to 1000 or more.
			if(1000 <= number && 1000 <= maxnumber) {
				bg.dimensions = new Vector2(63f, bg.dimensions.y);
			}
			else if(100 <= number) {
				bg.dimensions = new Vector2(51f, bg.dimensions.y);
			}
			else if(10 <= number) {
				bg.dimensions = new Vector2(39f, bg.dimensions.y);
			}
			else {
				bg.dimensions = new Vector2(27f, bg.dimensions.y);
			}
			string str = UnityUtility.NumString(number);
			// Reassigning and committing only on a change avoids rebuilding the text mesh on every
			// 0.1-second poll.
			if(label.text != str) {
				label.text = str;
				label.Commit();
			}
		}
	}

	public void SetUpdater(Func<int> _updater) {
		updater = _updater;
	}
}
