/*
 * Runs a login-bonus roulette wheel. Create turns prize probabilities into slice widths, picks a
 * target angle inside the winning slice, and spawns the slice parts and a ring of linked lights.
 * Boot stores the finish callback and starts a state machine held in `action`, which FixedUpdate
 * calls before applying `angle` as the wheel rotation. The states run init, wait for start,
 * accelerate, spin, then decelerate onto the target. With an intruder bonus they replay an
 * animation and stop again on the new prize. Finally they show the result dialog and call finish.
 * Spin sounds and fireworks repeat through Invoke loops that stop when their flags are cleared.
 */
using System;
using UnityEngine;

public class RouletteController : MonoBehaviour
{
	static readonly string TAG = "RouletteInnerController";
	float bigHitWaitTimeAdd = 0;		//おまけだがこれが１以上有効になるため０にしておく

	public GameObject lightPrefab;
	public GameObject lightRoot;
	public GameObject partsPrefab;
	public GameObject[] fireworksPrefab;
	public AudioClip seSpin;
	public AudioClip seHit;
	public AudioClip seBigHit;
	public GameObject arrowObj;
	public GameObject startBtnObj;
	RouletteBtnController startBtnCtl;
	public GameObject stopBtnObj;
	RouletteBtnController stopBtnCtl;
	public GameObject line;
	private bool HasBonus { get { return UserManager.Instance.User.LoginBonus.HasIntruderBonus; } }
	public GameObject intruderObj;
	LoginBonusIntruderController intruder;
	
	System.Action action, finish;
	
	bool skipWantUser;
	
	/// <summary>
	/// Speeds are degrees added per fixed step.
	/// </summary>
	int minSpeed = 2;
	int maxSpeed = 24;
	int fireworksIndex;
	int hitindex2;
	int startAngle, stopAngle;
	float angle;
	float breakTimer, breakTime;
	int breakStartAngle, breakEndAngle;
	float nextSpinTiming = 0.5f;
	float toResultTimer;

	private	int[]	degTbl;
	private GameObject[] parts;
	private GameObject[] lights;
	public float speed;
	private bool pressedStart;
	private bool pressedStop;
	private bool repeatFireworks;
	private bool locked;
	private bool playSpinningSe;

	private int spdIndex;
	private int nBonuses;
	const int maxBonus = 2;
	
	
	
	void Awake ()
	{
		intruder = intruderObj.GetComponent<LoginBonusIntruderController> ();
		if (startBtnObj != null) {
			startBtnCtl = startBtnObj.GetComponent<RouletteBtnController> ();
		}
		if (stopBtnObj != null) {
			stopBtnCtl = stopBtnObj.GetComponent<RouletteBtnController> ();
		}
		UnityUtility.Deactive (line);
	}

	/// <summary>
	/// Each light is unlinked from its neighbours before it is destroyed. DestroyImmediate removes
	/// objects at once, so Create can rebuild the wheel in the same frame.
	/// </summary>
	void UnloadParts ()
	{
		if (parts != null) {
			for (int ix = 0; ix < parts.Length; ix++) {
				DestroyImmediate (parts [ix]);
				parts [ix] = null;
			}
		}

		if (lights != null) {
			for (int ix = 0; ix < lights.Length; ix++) {
				RouletteLightController lctl = lights [ix].GetComponent<RouletteLightController> ();
				lctl.Unlink ();
				DestroyImmediate (lights [ix]);
				lights [ix] = null;
			}
		}
	}
	
	
	void HideEffectOnParts ()
	{
		foreach (GameObject part in parts) {
			RouletteInnerPartsController partsController = part.GetComponent<RouletteInnerPartsController> ();
			partsController.HideStoneEffect ();
		}
	}
	
	void PressedStart ()
	{
	}
	
	/// <summary>
	/// Invoked one second after Boot. It raises the flag that SpinningWait polls, swaps the start
	/// button for the stop button and hides the part effects.
	/// </summary>
	void DoStart ()
	{
		pressedStart = true;
		startBtnCtl.FadeOut ();
		stopBtnCtl.FadeIn ();
		HideEffectOnParts ();
	}
	
	/// <summary>
	/// This is the stop button's callback and acts only at full spin. locked is only ever set here,
	/// so after the first stop a later press in Spinning just sets skipWantUser.
	/// </summary>
	void PressedStop ()
	{
		if (action == Spinning) {
			if (!locked) {
				locked = true;
				pressedStop = true;
				stopBtnCtl.FadeOutText (true);
				SoundManager.Instance.PlayOK ();
			}
			skipWantUser = true;
		}
	}
	
	int DegreeToRate (int degree)
	{
		return (int)(degree * 100.0f / 360.0f + 0.5f);
	}
	
	int RateToDegree (int rate)
	{
		// Rounds half up: a rate of 33 gives 118.8 + 0.5, truncated to 119 degrees.
		return (int)(rate * 360.0f / 100.0f + 0.5f);
	}
	
	int GetTotalRatio (int[] ratioTbl)
	{
		int total = 0;
		
		foreach (int ratio_1 in ratioTbl) {
			total += ratio_1;
		}
		return total;
	}
	
	bool ValidateRatio (int[] ratioTbl)
	{
		return GetTotalRatio (ratioTbl) == 100;
	}
	
	int GetTotalDegree (int[] degreeTbl)
	{
		int total = 0;
		
		foreach (int degree_1 in degreeTbl) {
			total += degree_1;
		}
		return total;
	}
	
	bool ValidateDegree (int[] degreeTbl)
	{
		return GetTotalDegree (degreeTbl) == 360;
	}
	
	float InitStartPos ()
	{
		return startAngle;
	}

	/// <summary>
	/// Picks the centre of the narrowest slice plus a random offset below a quarter of its width.
	/// minValue starts at 100, so a slice only counts as narrowest when it is under 100 degrees;
	/// otherwise minIx stays 0.
	/// </summary>
	int GetLowProbAngle ()
	{
		int minValue = 100;
		int minIx = 0;
		int degree = 0;
		int sign = UnityEngine.Random.Range (0, 1) == 1 ? 1 : -1;

		for (int ix = 0; ix < degTbl.Length; ix++) {
			if (degTbl [ix] < minValue) {
				minValue = degTbl [ix];
				minIx = ix;
			}
		}

		for (int ix = 0; ix < degTbl.Length; ix++) {
			if (ix == minIx) {
				return degree + degTbl [ix] / 2 + UnityEngine.Random.Range (0, degTbl [ix] / 4) * sign;
			}

			degree += degTbl [ix];
		}

		return 90;
	}
	
	/// <summary>
	/// Finds the slice's start by summing earlier widths, then adds half its width and a random
	/// offset below a third of it. For widths 180 and 180 with index 1, the base is 270 and the
	/// result falls in 211..329. A single slice allows any angle, and an out-of-range index is
	/// logged before falling back.
	/// </summary>
	int ChooseHitAngle (int index)
	{
		int degree = 0;
		int sign = UnityEngine.Random.Range (0, 100) % 2 == 0 ? 1 : -1;

		if (degTbl.Length == 1) {
			return UnityEngine.Random.Range (0, 360);
		}

		for (int ix = 0; ix < degTbl.Length; ix++) {
			if (ix == index) {
				return degree + degTbl [ix] / 2 + UnityEngine.Random.Range (0, degTbl [ix] / 3) * sign;
			}
			
			degree += degTbl [ix];
		}

		SaveManager.Instance.SaveErrorLog (TAG, "Roulette angle index exception:" + index, WWW_ERROR_CODE.RouletteIdException);

		return GetLowProbAngle ();
	}
	
	void Create ()
	{
		int[] probTbl = null;
		UserModel user = UserManager.Instance.User;
		RouletteBonusModel bonus = user.LoginBonus;
		int ix = 0;
		int rate, degree;
		// While an intruder bonus is pending, the first stop targets the prize from before the
		// intruder; ShowIntruder later retargets to PrizeIndex.
		int itemIndex = HasBonus ? bonus.BeforeIntruderBonusPrizeIndex : bonus.PrizeIndex;
		hitindex2 = itemIndex;

		nBonuses = UserManager.Instance.User.LoginBonus.GetActiveNum ();
		int totalTable = nBonuses == maxBonus ? nBonuses * 2 : nBonuses;

		// With two bonuses there are four alternating slices, and each prize's probability is
		// split in half. The odd remainders go to slices 0 and 3, so each prize keeps its total.
		// For example, probabilities 35 and 65 give 18, 32, 17 and 33.
		if (nBonuses == maxBonus) {
			probTbl = new int[4];
			probTbl [0] = bonus.currentList.Prob (0) / 2 + bonus.currentList.Prob (0) % 2;
			probTbl [1] = bonus.currentList.Prob (1) / 2;
			probTbl [2] = bonus.currentList.Prob (0) / 2;
			probTbl [3] = bonus.currentList.Prob (1) / 2 + bonus.currentList.Prob (1) % 2;
			hitindex2 = itemIndex + (UnityEngine.Random.Range (0, 1) * 2);
		} else {
			probTbl = new int[totalTable];
			for (int _ix = 0; _ix < totalTable; _ix++) {
				probTbl [_ix] = bonus.currentList.Prob (_ix);
			}
		}

		fireworksIndex = 0;
		repeatFireworks = false;
		transform.localRotation = Quaternion.Euler (Vector3.zero);
		UnloadParts ();
		
		degTbl = new int[totalTable];

		// The wheel starts between 45 and 314 degrees.
		angle = UnityEngine.Random.Range (45, 360 - 45);
		
		ix = 0;
		foreach (int ix1 in probTbl) {
			degTbl [ix++] = RateToDegree (ix1);
		}
		
		stopAngle = ChooseHitAngle (hitindex2);

		parts = new GameObject[totalTable];
		
		ix = 0;
		degree = 0;
		for (; ix < totalTable; ix++) {
			parts [ix] = Instantiate (partsPrefab) as GameObject;
			parts [ix].transform.parent = transform;

			// Slice ix shows reward ix % nBonuses, so in the four-slice layout slices 0 and 2
			// carry the first reward and slices 1 and 3 the second.
			int descriptionIndex = ix % nBonuses;

			RouletteInnerPartsController partsController = parts [ix].GetComponent<RouletteInnerPartsController> ();
			partsController.CreateParts (degree, degTbl [ix], ix, bonus.currentList.Reward (descriptionIndex), descriptionIndex);
			degree += degTbl [ix];
		}
		
		
		
		lights = new GameObject[RouletteLightController.LIGHTS_NUM];
		
		ix = 0;
		for (; ix < RouletteLightController.LIGHTS_NUM; ix++) {
			lights [ix] = Instantiate (lightPrefab) as GameObject;
			lights [ix].transform.parent = lightRoot.transform;

			RouletteLightController lctl = lights [ix].GetComponent<RouletteLightController> ();
			lctl.Setup (ix);
		}
		
		// Links each light to its previous and next neighbour in a ring, with index 0 wrapping to
		// the last light and the last wrapping to 0.
		ix = 0;
		for (; ix < RouletteLightController.LIGHTS_NUM; ix++) {
			RouletteLightController nctl = lights [ix < RouletteLightController.LIGHTS_NUM - 1 ? ix + 1 : 0].
				GetComponent<RouletteLightController> ();
			RouletteLightController bctl = lights [ix == 0 ? RouletteLightController.LIGHTS_NUM - 1 : ix - 1].
				GetComponent<RouletteLightController> ();

			RouletteLightController lctl = lights [ix].
				GetComponent<RouletteLightController> ();

			lctl.Link (bctl, nctl);
		}
	}

	public void Boot (System.Action whenEnd)
	{
		finish = whenEnd;
		action = SpinningInit;
		Invoke ("DoStart", 1.0f);
	}

	void Start ()
	{
		Create ();
	}
	
	void AngleToRotate ()
	{
		transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, angle));
	}
	
	/// <summary>
	/// The state runs first and the rotation is applied after it, so each fixed step shows the
	/// angle that state produced.
	/// </summary>
	void FixedUpdate ()
	{
		if (action != null) {
			action ();
		}

		AngleToRotate ();
	}
	
	void Update ()
	{
	}
	
	
	
	void ArrowSnap ()
	{
		if (arrowObj != null) {
			RouletteArrowController ctl = arrowObj.GetComponent<RouletteArrowController> ();
			ctl.Snap (speed * 0.2f);
		}
	}
	
	void AddRotate (float addv)
	{
		angle += addv;
		// The int cast drops any fraction before wrapping, so positive steps keep angle a whole
		// number in 0..359.
		angle = (int)angle % 360;
	}
	
	void FlashLight ()
	{
		if (lights != null) {
			// These fixed indices need at least 16 lights.
			RouletteLightController ctl = lights [3].GetComponent<RouletteLightController> ();
			ctl.Flash ();
			ctl = lights [15].GetComponent<RouletteLightController> ();
			ctl.Flash ();
		}
	}
	
	void LightAllClear ()
	{
		if (lights != null) {
			foreach (var light in lights) {
				RouletteLightController ctl = light.GetComponent<RouletteLightController> ();
				ctl.ResetFlash ();
			}
		}
	}
	
	/// <summary>
	/// speed grows by 0, 1, 2, 3 and so on, reaching 0, 1, 3, 6, 10, 15 and 21, then clamping from
	/// 28 to 24 on the eighth call.
	/// </summary>
	void SpeedUp ()
	{
		speed += spdIndex++;
		
		if (speed > maxSpeed) {
			speed = maxSpeed;
		}
	}
	
	void SpinningInit ()
	{
		action = SpinningWait;
		speed = 0;
		pressedStart = false;
		pressedStop = false;
		startBtnCtl.Setup (PressedStart, 1.0f, false);
		stopBtnCtl.Setup (PressedStop, 0, true);
	}
	
	void SpinningWait ()
	{
		if (pressedStart) {
			pressedStart = false;
			pressedStop = false;
			spdIndex = 0;
			action = SpinningStart;
			
			FlashLight ();
			playSpinningSe = true;
			nextSpinTiming = 0.06f;
			// The spin tick repeats every nextSpinTiming seconds. During deceleration the interval
			// grows by 0.08 per tick (0.06, 0.14, 0.22 and so on), so the ticks slow with the
			// wheel.
			Invoke ("PlaySpinningSe", 0.1f);
		}
	}
	
	const float kSpinningSeIndex = 0.08f;
	
	void PlaySpinningSe ()
	{
		if (playSpinningSe) {
			SoundManager.Instance.PlayOneShot (seSpin);
			Invoke ("PlaySpinningSe", nextSpinTiming);
			if (action == SpinningToStop) {
				nextSpinTiming += kSpinningSeIndex;
			}
		}
	}
	
	void SpinningStart ()
	{
		SpeedUp ();
		AddRotate (speed);
		
		// The clamp in SpeedUp makes speed land exactly on maxSpeed, so this equality is reached.
		if (maxSpeed == speed) {
			pressedStart = false;
			pressedStop = false;
			action = Spinning;
		}
	}
	
	void Spinning ()
	{
		AddRotate (speed);

		if (pressedStop) {
			pressedStart = false;
			pressedStop = false;
			// CalcErp must set the start, end and duration before SpinningToStop calls StopAction.
			CalcErp (false);
			action = SpinningToStop;
			speed /= 2;
			if (speed < minSpeed) {
				speed = minSpeed;
			}
		}
	}
	
	/// <summary>
	/// Once stopped, angle is snapped to the exact end. With an intruder bonus, the hit effects
	/// wait for the second stop.
	/// </summary>
	void SpinningToStop ()
	{
		if (StopAction ()) {

			toResultTimer = 0;
			angle = breakEndAngle;
			skipWantUser = false;
			playSpinningSe = false;
			
			bigHitWaitTimeAdd = 0;

			if (HasBonus) {
				action = ShowIntruder;
			} else {
				HitAction ();
				action = SpinningMoveFinished;
			}
		}
	}

	/// <summary>
	/// breakTimer/breakTime is eased by Mathfx.Sinerp, and the stop is reported once the eased
	/// value reaches 1. Inside FixedUpdate, Time.deltaTime is the fixed step.
	/// </summary>
	bool StopAction ()
	{
		breakTimer += Time.deltaTime;
		float ix = Mathfx.Sinerp (0, 1.0f, breakTimer / breakTime);
		angle = breakStartAngle + (breakEndAngle - breakStartAngle) * ix;
		
		return ix >= 1.0f;	//回転終了
	}
	
	//止まってボーナス表示などMAX待ち
	void SpinningMoveFinished ()
	{
		float pauseTime = 1.2f;

		toResultTimer += Time.deltaTime;
		// Waits 1.2 s plus bigHitWaitTimeAdd after the stop. On a big hit with skipWantUser set,
		// the wait ends after 1.2 s alone.
		if ((toResultTimer > pauseTime + bigHitWaitTimeAdd) || 
			(IsBigHit && (toResultTimer > pauseTime) && skipWantUser)) {
			if (IsBigHit && !repeatFireworks) {
				repeatFireworks = true;
				Invoke ("PlayFireWorks", 0.1f);
			}
			
			skipWantUser = false;
			// ShowingResult is empty, so the machine idles while the dialog runs. On needRetry it
			// returns to SpinningMoveFinished, and since toResultTimer is not reset, the dialog
			// reopens on the next step.
			action = ShowingResult;

			DialogManager.Instance.ShowRoletteResultDialog(() => {
				MenuManager.Instance.ReceiveRouletteBonus ( (needRetry) => {
					if (needRetry) {
						bigHitWaitTimeAdd = 0;
						action = SpinningMoveFinished;
					} else {
						UserManager.Instance.DidLoginBonus();
						repeatFireworks = false;
						if (finish != null) {
							finish();
						}
					}
				}, true, 8f);
			}, true);
		}
	}
	
	void HitAction ()
	{
		PumpItem ();
		
		if (lights != null) {
			for (int ix = 0; ix < lights.Length; ix++) {
				RouletteLightController ctl = lights [ix].GetComponent<RouletteLightController> ();
				ctl.Blink ();
			}
		}
	}
	
	void ShowIntruder ()
	{
		// Clearing action halts the machine during the intruder animation. Its callback finds the
		// part whose PrizeIndex matches the final prize (the last match wins), then retargets and
		// starts a one-second stop.
		action = null;
		intruder.Play (() => {
			UserModel user = UserManager.Instance.User;
			RouletteBonusModel bonus = user.LoginBonus;
			int prizeIndex = bonus.PrizeIndex;

			for (int ix = 0; ix < parts.Length; ix++) {
				RouletteInnerPartsController partsController = parts [ix].GetComponent<RouletteInnerPartsController> ();
				if (partsController.PrizeIndex == bonus.PrizeIndex) {
					hitindex2 = ix;
				}
			}

				stopAngle = ChooseHitAngle (hitindex2);
				CalcErp (true);
				speed = minSpeed;
				action = SpinningIntruderToStop;
		});
	}
	
	void SpinningIntruderToStop ()
	{
		if (StopAction ()) {
			angle = breakEndAngle;
			HitAction ();
			action = SpinningMoveFinished;
		}
	}
	
	void ShowingResult ()
	{
	}
	
	void CalcErp (bool replay)
	{
		breakTimer = 0;
		breakTime = replay ? 1.0f : UnityEngine.Random.Range (12, 18) / 10.0f;
		// With angle 100 and stopAngle 270, add is 170 + 360 = 530. A normal stop adds 1080 more
		// for 1610 degrees over 1.2–1.7 s, while a replay turns 530 degrees in 1 s.
		int add = (int)(stopAngle - (angle % 360)) + 360;
		if (!replay) {
			add += 360 * 3;
		}
		
		breakStartAngle = (int)angle;
		breakEndAngle = (int)angle + add;
	}

	void PumpItem ()
	{
		RouletteInnerPartsController pctl = parts [hitindex2].GetComponent<RouletteInnerPartsController> ();

		if (IsBigHit) {
			SoundManager.Instance.PlayOneShot (seBigHit);
		} else {
			SoundManager.Instance.PlayOneShot (seHit);
		}

		pctl.PumpItem ();
	}
	
	/// <summary>
	/// Plays the fireworks prefabs in turn, re-invoking every 0.18–0.25 s while repeatFireworks is
	/// set. The flag is cleared when the dialog finishes without a retry.
	/// </summary>
	void PlayFireWorks ()
	{
		EffectController ctl = fireworksPrefab [fireworksIndex].GetComponent<EffectController> ();
		FrontEffectManager.Instance.Play(ctl.gameObject, ctl.gameObject.transform.localPosition);
		fireworksIndex = (fireworksIndex + 1) % fireworksPrefab.Length;
		
		if (repeatFireworks) {
			Invoke ("PlayFireWorks", UnityEngine.Random.Range (0.18f, 0.25f));
		}
	}
	
	/// <summary>
	/// A big hit is a slice whose reward type is Stone. It selects the big-hit sound and starts the
	/// fireworks.
	/// </summary>
	bool IsBigHit { get {
			RouletteInnerPartsController pctl = parts [hitindex2].GetComponent<RouletteInnerPartsController> ();
			return pctl.Type == GameUtility.RewardType.Stone;
		} }
}
