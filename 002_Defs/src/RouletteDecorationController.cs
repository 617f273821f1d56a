/*
 * Slides a decoration piece into its resting position over 0.75 s, then shakes it briefly when it
 * lands. type sets the entry offset: 320 above for Top, 320 below for Bottom and 480 right for
 * Roulette; None leaves startPos at zero. Update drives two independent delegates, one for the
 * piece's position and one for an optional limited-bonus banner. The banner drops in from 200
 * units above once the piece lands, but only when the current bonus list has a limit bonus.
 */
using System;
using UnityEngine;

public class RouletteDecorationController : MonoBehaviour
{
	public enum Type
	{
		Top,
		Bottom,
		Roulette,
		None
	}
	public Type type = Type.None;

	public AudioClip seStopParts;
	public float seDelay;

	public GameObject bonusObj;
	public GameObject bonusTitle;
	public GameObject bonusLimit;
	readonly float bonusOffsetLength = 200.0f;
	float bonusTimer;
	Vector3 defPos, startPos;
	Action action;
	Action bonusAction;
	float timer;
	int shakeIndex;
	
	void Awake ()
	{
		defPos = transform.localPosition;

		if (type == Type.Top) {
			startPos = defPos + new Vector3 (0, 320, 0);
		} else if (type == Type.Bottom) {
			startPos = defPos + new Vector3 (0, -320, 0);
		}
		
		if (type == Type.Roulette) {
			startPos = defPos + new Vector3 (480, 0, 0);
		}

		transform.localPosition = startPos;
		action = UpdateStart;
		timer = 0;
	}
	
	void Start ()
	{
		if (bonusObj != null) {
			RouletteBonusContentModel currentList = UserManager.Instance.User.LoginBonus.currentList;
			if (currentList.HasLimitBonus) {
				UnityUtility.Active (bonusObj);
				UIShadowTextController tc1 = bonusTitle.GetComponent<UIShadowTextController> ();
				tc1.Text = (currentList.comment);

				UIShadowTextController tc2 = bonusLimit.GetComponent<UIShadowTextController> ();
				DateTime dt = GameUtility.ParseDate (currentList.endAt);
				// The end date is parsed and passed to the format string, which decides how it is
				// shown.
				tc2.Text = string.Format (StringUtility.LOGIN_LIMIT_BONUS, dt);

				bonusObj.transform.localPosition = new Vector3 (0, bonusOffsetLength, 0);
			} else {
				UnityUtility.Deactive (bonusObj);
			}
		}
	}
	
	void Update ()
	{
		if (action != null) {
			action ();
		}

		if (bonusAction != null) {
			bonusAction ();
		}
	}
	
	void UpdateStart ()
	{
		float period = 0.75f;

		timer += Time.deltaTime;

		// After 0.75 s the piece snaps to defPos, the shake starts, the banner drop starts if the
		// banner is active, and the stop sound is scheduled after seDelay.
		if (period < timer) {
			timer = 0;
			shakeIndex = 0;
			action = UpdateShake;
			transform.localPosition = defPos;
			if (bonusObj != null && bonusObj.activeSelf) {
				bonusAction = BonusAction;
			}
			if (seStopParts != null) {
				Invoke ("PlayAnimStopSe", seDelay);
			}
		} else {
			transform.localPosition = Vector3.Lerp (startPos, defPos, (timer / period));
		}
	}
	
	void PlayAnimStopSe ()
	{
		SoundManager.Instance.PlayOneShot (seStopParts);
	}
	
	void UpdateShake ()
	{
		// One offset is applied per frame and the amplitude shrinks from 8 to 4 to 2; the check
		// ends the shake once shakeIndex reaches 10.
		int[] tbl = new int[]{8, -8, 8, -8, 8, -8, 4, -4, 4, -4, 2, -2};
		
		if (type == Type.Top || type == Type.Bottom) {
			transform.localPosition = defPos + new Vector3 (0, tbl [shakeIndex], 0);
		} else {
			transform.localPosition = defPos + new Vector3 (tbl [shakeIndex], 0, 0);
		}
		
		if (shakeIndex + 1 >= tbl.Length - 1) {
			action = UpdateWait;
		} else {
			shakeIndex++;
		}
	}

	void BonusAction ()
	{
		float duration = 0.4f;
		bonusTimer += Time.deltaTime;
		if (bonusTimer < duration) {
			// Eases the banner from 200 down to 0 over 0.4 s. The timer is then reset and the
			// action cleared so the banner rests at zero.
			float ix = Mathfx.Berp (bonusOffsetLength, 0, bonusTimer / duration);
			bonusObj.transform.localPosition = new Vector3 (0, ix, 0);
		} else {
			bonusObj.transform.localPosition = Vector3.zero;
			bonusTimer = 0;
			bonusAction = null;
		}
	}
	
	//何もしない
	void UpdateWait ()
	{
	}
}
