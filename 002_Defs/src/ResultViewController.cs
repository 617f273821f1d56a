/*
 * Runs the result screen shown after a dungeon run. The panel slides down from one screen height
 * above, then counts the coin, Vs and slate gains down into their totals one after another, then
 * animates experience and any rank-ups, then reveals the units gained, and only then enables the
 * home button. Update drives the slide and the rank-label pulse every frame. Unless isStop is set,
 * it also calls the handler for the current animState. Each Stop method sets animState back to
 * None, and an Invoke starts the next stage after a short delay. Show must be called before any of
 * this: it loads ResultData through Initialize and starts the slide.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ResultViewController : MonoBehaviour, IGameOverlayView
{
	private readonly string TAG = "ResultViewController";
	public GameObject dungeonName;
	public GameObject floorName;
	public GameObject coinNum;
	private tk2dTextMesh coinNumText;
	public GameObject coinTotal;
	private tk2dTextMesh coinTotalText;
	public GameObject coinArrow;
	private tk2dCustomSprite coinArrowSprite;
	public GameObject vsNum;
	private tk2dTextMesh vsNumText;
	public GameObject vsTotal;
	private tk2dTextMesh vsTotalText;
	public GameObject vsArrow;
	private tk2dCustomSprite vsArrowSprite;
	public GameObject slateNum;
	private tk2dTextMesh slateNumText;
	public GameObject slateTotal;
	private tk2dTextMesh slateTotalText;
	public GameObject slateArrow;
	private tk2dCustomSprite slateArrowSprite;
	public GameObject unitGetCutInViewPrefab;
	public GameObject unitGetCutInViewAnchor;
	private UnitGetCutinViewController unitGetCutInView;
	public GameObject getUnitEffectPrefab;
	private EffectController getUnitEffect;
	public GameObject getUnitEffectAnchor;
	public GameObject rankObj;
	private UIShadowTextController rankText;
	/// <summary>
	/// Backing field for Rank; assign through the property so the label text stays in step.
	/// </summary>
	private int rank;
	public GameObject expNumObj;
	private tk2dTextMesh expNumText;
	private long expNum;
	[SerializeField]
	private GameObject expCrownObj;
	[SerializeField]
	private GameObject expRankMaxObj;
	public GameObject expTotalObj;
	private tk2dTextMesh expTotalText;
	private long expTotal;
	public GameObject expArrow;
	private tk2dCustomSprite expArrowSprite;
	public GameObject progressBar;
	private tk2dSlicedSprite expProgressBar;
	/// <summary>
	/// Full-size bar dimensions captured in Awake; the shown bar width is ExpProgRate times this x,
	/// so a rate of 0.5 with x 200 gives width 100.
	/// </summary>
	private Vector2 expProgressDim;
	private float expProgRate;
	public GameObject rankUpRoot;
	public GameObject rankUpPrefab;
	private AnimationController rankUpAnim;
	public GameObject firstClearPrefab;
	private AnimationController firstClearAnim;
	public AudioClip firstClearSE;
	/// <summary>
	/// Caps every counter's duration; each counter runs 0.1 s per unit gained, so 45 coins would
	/// take 4.5 s but are cut to 3 s.
	/// </summary>
	private float maxAnimTime = 3f;

	public GameObject unitPrefab;
	public GameObject[] unitRoots;
	/// <summary>
	/// Serves two roles: a countdown of pending Show or Open callbacks, and, during the one-by-one
	/// reveal, the index of the next unit to open.
	/// </summary>
	private int unitShowCnt;
	public GameObject HomeBtn;
	private tk2dUIButton homeBtn;
	private AnimState animState;
	private long startCoin;
	private long endCoin;
	private int gainCoin;
	private int startVs;
	private int endVs;
	private int gainVs;
	private int startSlate;
	private int showedSlate;
	private int endSlate;
	private int gainSlate;
	/// <summary>
	/// Number of rank-ups already animated; it indexes result.upExp, whose entry at lvUpCnt is the
	/// threshold of the rank currently shown.
	/// </summary>
	private int lvUpCnt;
	private float coinAnimationTime;
	private float vsAnimationTime;
	private float slateAnimationTime;
	/// <summary>
	/// Set when the experience stage has nothing left to count; ExpAnimation then waits for the
	/// rank-up animation before leaving the stage.
	/// </summary>
	private bool isEndExpAnimation;
	private bool cancelExp;
	private List<ResultUnitController> unitArray = new List<ResultUnitController> ();

	/// <summary>
	/// The member order must match the three handler arrays in Update, ArrowAnimation and
	/// ReceiveMessageFromUFrame, which are indexed by (int)animState. A new member needs an entry
	/// in each array.
	/// </summary>
	private enum AnimState
	{
		None,
		Coin,
		Vs,
		Slate,
		Exp,
		Unit,
	}

	private delegate void AnimationHandler (float deltaTime);

	/// <summary>
	/// The setter returns early when the value is unchanged, so the label is rewritten only on a
	/// real change.
	/// </summary>
	private int Rank {
		get { return rank; }
		set {
			if (rank == value)
				return;
			rank = value;
			rankText.Text = UnityUtility.NumString(rank);
		}
	}

	private long ExpNum {
		get { return expNum; }
		set {
			if (expNum == value)
				return;
			expNum = value;
			// The equality check runs before the clamp, so a negative value is stored as 0 and the
			// label shows 0.
			if (expNum < 0)
				expNum = 0;
			expNumText.text = expNum.ToString ();
			expNumText.Commit ();
		}
	}

	private long ExpTotal {
		get { return expTotal; }
		set {
			if (expTotal == value)
				return;
			expTotal = value;
			if (expTotal < 0)
				expTotal = 0;
			expTotalText.text = expTotal.ToString ();
			expTotalText.Commit ();
		}
	}

	/// <summary>
	/// The rate is always stored, but the bar is resized only while it is active, since count-stop
	/// mode hides it.
	/// </summary>
	private float ExpProgRate {
		get { return expProgRate; }
		set {
			expProgRate = value;
			if (expProgressBar.gameObject.activeSelf) {
				expProgressBar.dimensions = new Vector3 (expProgRate * expProgressDim.x, expProgressDim.y);
			}
		}
	}

	public bool AnimPlaying {
		get { return false; }
	}

	public bool Cached {
		get { return false; }
	}

	void OnDestroy () {
		helper = null;
	}

	void Awake ()
	{
		// Caches the components and hides every arrow; ArrowAnimation reactivates the arrow of
		// whichever stage is running.
		coinNumText = coinNum.GetComponent<tk2dTextMesh> ();
		coinTotalText = coinTotal.GetComponent<tk2dTextMesh> ();
		coinArrowSprite = coinArrow.GetComponent<tk2dCustomSprite> ();
		coinArrow.SetActive (false);
		vsNumText = vsNum.GetComponent<tk2dTextMesh> ();
		vsTotalText = vsTotal.GetComponent<tk2dTextMesh> ();
		vsArrowSprite = vsArrow.GetComponent<tk2dCustomSprite> ();
		vsArrow.SetActive (false);
		slateNumText = slateNum.GetComponent<tk2dTextMesh> ();
		slateTotalText = slateTotal.GetComponent<tk2dTextMesh> ();
		slateArrowSprite = slateArrow.GetComponent<tk2dCustomSprite> ();
		slateArrow.SetActive (false);
		rankText = rankObj.GetComponent<UIShadowTextController> ();
		rankTextDefaultScale = rankText.Scale;
		expNumText = expNumObj.GetComponent<tk2dTextMesh> ();
		expTotalText = expTotalObj.GetComponent<tk2dTextMesh> ();
		expArrowSprite = expArrow.GetComponent<tk2dCustomSprite> ();
		expProgressBar = progressBar.GetComponent<tk2dSlicedSprite> ();
		expArrow.SetActive (false);
		homeBtn = HomeBtn.GetComponent<tk2dUIButton> ();
		// Must be read before any ExpProgRate write resizes the bar.
		expProgressDim = expProgressBar.dimensions;
	}

	void Start ()
	{
		// ダンジョン名/フロア名を更新
		tk2dTextMesh dungeonName_mes = dungeonName.GetComponent<tk2dTextMesh> ();
		dungeonName_mes.text = GamePlayManager.Instance.DungeonModel.name;
		dungeonName_mes.Commit ();
		tk2dTextMesh floorName_mes = floorName.GetComponent<tk2dTextMesh> ();
		floorName_mes.text = "- " + GamePlayManager.Instance.FloorModel.name + " -";
		floorName_mes.Commit ();

		// Starts the panel one screen height up; ShowAnimation slides it to y 0 once Show is
		// called.
		gameObject.transform.localPosition = new Vector3 (0, GameManager.Instance.GetScreen ().y, 0);

		// Stays disabled until the unit reveal ends, in ShowUnit with no units, in OpendUnit, or
		// when OpenUnit runs past the last unit.
		homeBtn.Disable = true;

		SoundManager.Instance.PlayMusic (95);
	}

	public float showAnimationTime = 0.3f;
	void Update ()
	{
		float deltaTime = Time.deltaTime;

		ShowAnimation (deltaTime);
		RankTextAnimation (deltaTime);

		// The one-by-one reveal moves on only when the previous unit has finished opening
		// (nextOpen) and no cut-in is open. This runs before the isStop check, so the reveal is
		// never frozen by it.
		if (!isCutInOpend && nextOpen) {
			nextOpen = false;
			OpenUnit ();
		}

		// isStop is set by StartRankUp, and cleared by the rank-up animation callback. It is also
		// set by ShowRankUpDialog and cleared by the dialog button. While set, arrows and counters
		// freeze.
		if (isStop)
			return;

		ArrowAnimation (deltaTime);

		AnimationHandler[] handlers = new AnimationHandler[] {
			null,
			CoinAnimation,
			VsAnimation,
			SlateAnimation,
			ExpAnimation,
			null,
		};

		AnimationHandler callback = handlers [(int)animState];
		if (callback != null)
			callback (deltaTime);
	}

	void ArrowAnimation (float deltaTime)
	{
		tk2dCustomSprite[] sprites = new tk2dCustomSprite[] {
			null,
			coinArrowSprite,
			vsArrowSprite,
			slateArrowSprite,
			expArrowSprite,
			null,
		};
		// 経験値の数値アニメーションをスキップしている最中なら矢印は表示しない
		if (IsCountStopNow () && animState == AnimState.Exp
		    || result.gainExp == 0) {
			isEndExpAnimation = true;
			return;
		}

		tk2dCustomSprite sprite = sprites [(int)animState];
		if (sprite == null) {
			return;
		}
		if (sprite.gameObject.activeSelf == false) {
			sprite.gameObject.SetActive (true);
		}

		float speed = 2f;
		// Used as alpha, not scale: it swings between 0.6 and 1.0 twice per second. Each Start
		// method zeroes the timer so the pulse restarts bright.
		float scale = Mathf.Cos (arrowAnimationTimer * Mathf.PI * 2 * speed) * 0.2f + 0.8f;
		sprite.color = new Color (1f, 1f, 1f, scale);
		arrowAnimationTimer += deltaTime;
	}

	private float showAnimationTimer = 0f;
	private float showAnimationLength;
	private bool isShowAnimation = false;
	/// <summary>
	/// Eases with a quarter sine over showAnimationTime. With the default 0.3 s, at 0.15 s sin 45°
	/// is about 0.707, so y is about 0.293 of the screen height. On landing it waits 0.3 s, then
	/// starts the coin stage.
	/// </summary>
	void ShowAnimation (float deltaTime)
	{
		if (!isShowAnimation) {
			return;
		}

		showAnimationTimer += deltaTime;
		if (showAnimationTimer < showAnimationTime) {
			float radianScale = Mathf.Sin (90 * showAnimationTimer / showAnimationTime * Mathf.Deg2Rad);
			float yPos = Mathf.Lerp (showAnimationLength, 0.0f, radianScale);
			gameObject.transform.localPosition = new Vector3 (0, yPos, 0);
		} else {
			gameObject.transform.localPosition = new Vector3 (0, 0, 0);
			showAnimationTimer = 0f;
			isShowAnimation = false;
			Invoke ("StartCoinAnimation", 0.3f);
		}
	}

	/// <summary>
	/// Lerps the gain down to 0 and the total up from startCoin to endCoin. For a gain of 20 over 2
	/// s, at 0.5 s the ratio is 0.25, so the gain shows 15 and the total shows startCoin + 5. The
	/// tick sound plays only when the shown gain changes, found by parsing the current label.
	/// </summary>
	void CoinAnimation (float deltaTime)
	{
		animationTimer += deltaTime;
		// A zero gain gives a zero duration, so the first frame goes straight to Stop and on to
		// the next stage.
		if (animationTimer < coinAnimationTime) {
			float ratio = animationTimer / coinAnimationTime;
			int numValue = (int)Mathf.Lerp (gainCoin, 0, ratio);
			int totalValue = (int)Mathf.Lerp (startCoin, endCoin, ratio);
			bool isCountUp = !(int.Parse (coinNumText.text) == numValue);
			coinNumText.text = numValue.ToString ();
			coinNumText.Commit ();
			coinTotalText.text = totalValue.ToString ();
			coinTotalText.Commit ();
			if (isCountUp)
				SoundManager.Instance.PlayCountUp ();
		} else {
			StopCoinAnimation ();
			Invoke ("StartVsAnimation", 0.2f);
		}
	}

	void StartCoinAnimation ()
	{
		animState = AnimState.Coin;
		animationTimer = 0f;
		arrowAnimationTimer = 0f;
	}

	/// <summary>
	/// Writes the exact end values so a finished or skipped counter shows the true totals. Setting
	/// None stops Update dispatching during the Invoke delay.
	/// </summary>
	void StopCoinAnimation ()
	{
		coinNumText.text = "0";
		coinNumText.Commit ();
		coinTotalText.text = endCoin.ToString ();
		coinTotalText.Commit ();
		coinArrow.SetActive (false);
		animState = AnimState.None;
	}

	void VsAnimation (float deltaTime)
	{
		animationTimer += deltaTime;
		if (animationTimer < vsAnimationTime) {
			float ratio = animationTimer / vsAnimationTime;
			int numValue = (int)Mathf.Lerp (gainVs, 0, ratio);
			int totalValue = (int)Mathf.Lerp (startVs, endVs, ratio);
			bool isCountUp = !(int.Parse (vsNumText.text) == numValue);
			vsNumText.text = numValue.ToString ();
			vsNumText.Commit ();
			vsTotalText.text = totalValue.ToString ();
			vsTotalText.Commit ();
			if (isCountUp)
				SoundManager.Instance.PlayCountUp ();
		} else {
			StopVsAnimation ();
			Invoke ("StartSlateAnimation", 0.2f);
		}
	}

	void StartVsAnimation ()
	{
		animState = AnimState.Vs;
		arrowAnimationTimer = 0f;
		animationTimer = 0f;
	}

	void StopVsAnimation ()
	{
		vsNumText.text = "0";
		vsNumText.Commit ();
		vsTotalText.text = endVs.ToString ();
		vsTotalText.Commit ();
		vsArrow.SetActive (false);
		animState = AnimState.None;
	}

	void SlateAnimation (float deltaTime)
	{
		animationTimer += deltaTime;
		if (animationTimer < slateAnimationTime) {
			float ratio = animationTimer / slateAnimationTime;
			int numValue = (int)Mathf.Lerp (gainSlate, 0, ratio);
			int totalValue = (int)Mathf.Lerp (startSlate, endSlate, ratio);
			bool isCountUp = !(int.Parse (slateNumText.text) == numValue);
			slateNumText.text = numValue.ToString ();
			slateNumText.Commit ();
			slateTotalText.text = totalValue.ToString ();
			slateTotalText.Commit ();
			if (isCountUp)
				SoundManager.Instance.PlayCountUp ();
		} else {
			StopSlateAnimation ();
			Invoke ("StartExpAnimation", 0.2f);
		}
	}

	void StartSlateAnimation ()
	{
		animState = AnimState.Slate;
		arrowAnimationTimer = 0f;
		animationTimer = 0f;
	}

	void StopSlateAnimation ()
	{
		slateNumText.text = "0";
		slateNumText.Commit ();
		slateTotalText.text = UnityUtility.NumString(endSlate);
		slateTotalText.Commit ();
		slateArrow.SetActive (false);
		animState = AnimState.None;
	}

	private readonly float normExpTime = 1f;
	/// <summary>
	/// Plays one experience segment at a time, one per rank crossed, each eased by SmoothStep and
	/// ending either at a rank-up or at the final value.
	/// </summary>
	void ExpAnimation (float deltaTime)
	{
		// インターバル
		if (isEndExpAnimation) {
			// Reads as rankUpAnim == null; this holds when no rank was gained, because Initialize
			// creates rankUpAnim only then.
			if (rankUpAnim != null == false || !rankUpAnim.Playing) {
				StopExpAnimation ();
				isEndExpAnimation = false;
				// Bonuses route through the rank-up dialog, whose button starts the unit reveal.
				// Otherwise the reveal starts after 0.2 s on a first clear or 0.8 s if not.
				if(result.bonuses != null){
					ShowRankUpDialog();
				} else {
					float timeToShow = isFirstClear ? 0.2f : 0.8f;
					Invoke ("StartShowUnit", timeToShow);
				}
			}
			return;
		}
		// キャンセル指示があれば早送りに
		if (cancelExp) {
			// Pushing the timer past any duration sends this frame to the else branch, which snaps
			// to the segment's end values. Each cancel skips only one segment; the next segment
			// after a rank-up plays normally.
			expAnimationTimer = 9999f;
			cancelExp = false;
		}

		expAnimationTimer += deltaTime;
		if (expAnimationTimer < expAnimationTime) {
			float ratio = expAnimationTimer / expAnimationTime;
			ExpNum = (int)Mathf.SmoothStep (startExp, endExp, ratio);
			ExpTotal = (int)Mathf.SmoothStep (startTotalExp, endTotalExp, ratio);
			ExpProgRate = Mathf.SmoothStep (startExpRate, endExpRate, ratio);
			// Unlike the currency counters, this ticks on every frame of the segment.
			SoundManager.Instance.PlayCountUp ();
		} else {
			ExpNum = endExp;
			ExpTotal = endTotalExp;
			ExpProgRate = endExpRate;
			// Another rank was crossed: prepare the next segment from the threshold of the new
			// rank, then play the rank-up, which pauses via isStop.
			if (result.gainLv > lvUpCnt) {
				lvUpCnt++;
				// カンストガチャレベルアップ対応
				SetExpAnimation(result.upExp[lvUpCnt]);
				
				StartRankUp ();
			} else {
				isEndExpAnimation = true;
			}
		}
	}
	/// <summary>
	/// カウントストップが必要かどうかの判定
	/// Rank1のカンスト経験値から、カンストガチャレベルアップその前まで
	/// </summary>
	/// <returns><c>true</c>, if count stop now was ised, <c>false</c> otherwise.</returns>
	private bool IsCountStopNow(){
		// lvUpCnt >= gainLv means no rank-up is still pending, and the final upExp entry of 0
		// marks the table's last rank.
		return Rank > 1
			&& result.upExp != null
			&& result.upExp.Length > lvUpCnt
			&& lvUpCnt >= result.gainLv
			&& result.upExp[result.upExp.Length - 1] == 0;
	}

	/// <summary>
	/// 経験値アニメーション用表示の更新
	/// カウントストップ中はEXP?で表示
	/// </summary>
	private void UpdateCountStopObjects()
	{
		// In count-stop mode both numbers read 0, the rank-max marker shows and the bar is hidden;
		// otherwise the marker hides and the bar returns.
		if (IsCountStopNow())
		{
			UnityUtility.SetText(expNumText, 0);
			UnityUtility.SetText(expTotalText, 0);
			UnityUtility.Active(expRankMaxObj);
			UnityUtility.Deactive(expProgressBar.gameObject);
		} else {
			UnityUtility.Deactive(expRankMaxObj);
			UnityUtility.Active(expProgressBar.gameObject);
		}
		// レベル表示も更新
		Rank = Rank;
		rankTextDefaultScale = rankText.Scale;
		// The crown marker shows from rank 1000 up.
		expCrownObj.SetActive(Rank >= 1000);
	}

	/// <summary>
	/// Queues rankup_out after rankup_in, and the callback clears isStop, so the next segment waits
	/// for both. Rank is raised before UpdateCountStopObjects so the count-stop check sees the new
	/// rank.
	/// </summary>
	void StartRankUp ()
	{
		rankUpAnim.PlayToDisable ("rankup_in", RankUpAnimCallBack);
		rankUpAnim.PushAnim ("rankup_out");
		SoundManager.Instance.PlayLvUp();
		Rank += 1;
		UpdateCountStopObjects();
		isStop = true;
		rankTextAnimationTimer = 0f;
		isRankTextAnimation = true;
	}

	void RankUpAnimCallBack ()
	{
		isStop = false;
	}

	/// <summary>
	/// Sums the bonus counts by type and appends a message line only for non-zero sums, plus the
	/// search-deck line when Initialize set getSearchDeck. Progress waits on the dialog button.
	/// </summary>
	void ShowRankUpDialog(){
		isStop = true;

		int staminaBonus = 0;
		int commandBonus = 0;
		foreach(ResultBonus bonus in result.bonuses){
			switch(bonus.bonusId){
				case RankUpBonusType.Stamina:
					staminaBonus += bonus.cnt;
					break;
				case RankUpBonusType.Cost:
					commandBonus += bonus.cnt;
					break;
			}
		}
		
		string message = string.Empty;
		if(staminaBonus > 0) {
			message += string.Format(StringUtility.RESULT_RANK_UP_STAMINA_MESSAGE, staminaBonus);
		}
		if(commandBonus > 0) {
			message += string.Format(StringUtility.RESULT_RANK_UP_COST_MESSAGE, commandBonus);
		}
		// ここに探索ガチャのボーナス情報を足す。
		if (!string.IsNullOrEmpty(getSearchDeck)) {
			message += string.Format(StringUtility.RESULT_RANK_UP_SEARCH_DECK_MESSAGE, getSearchDeck);
		}
		DialogManager.Instance.ShowDialog(StringUtility.RESULT_RANK_UP_TITLE, message, StringUtility.NEXT, ()=>{
			isStop=false;
			StartShowUnit();
		}, false);
	}

	private float expAnimationTime;
	private float expAnimationTimer;

	void StartExpAnimation ()
	{
		animState = AnimState.Exp;
		arrowAnimationTimer = 0f;
		isEndExpAnimation = false;
		animationTimer = 0f;
	}

	void StopExpAnimation ()
	{
		expArrow.SetActive (false);
		animState = AnimState.None;
	}

	string getSearchDeck;

#region Animation
	private float rankTextAnimationTimer;
	private bool isRankTextAnimation = false;
	private readonly float rankTextAnimationTime = 0.3f;
	private Vector3 rankTextDefaultScale = Vector3.one;
	/// <summary>
	/// Scales the rank label up to 1.2 at the halfway mark and back over 0.3 s with a half sine; at
	/// 0.075 s sin 45° is about 0.707, giving about 1.141. It ends at Vector3.one.
	/// </summary>
	void RankTextAnimation (float deltaTime)
	{
		if (!isRankTextAnimation)
			return;
			
		rankTextAnimationTimer += deltaTime;
		if (rankTextAnimationTimer < rankTextAnimationTime) {
			float radianScale = Mathf.Sin (180 * rankTextAnimationTimer / rankTextAnimationTime * Mathf.Deg2Rad);
			float scale = Mathf.Lerp (1f, 1.2f, radianScale);
			rankText.gameObject.transform.localScale = Vector3.one * scale;
		} else {
			rankText.gameObject.transform.localScale = Vector3.one;
			rankTextAnimationTimer = 0f;
			isRankTextAnimation = false;
		}
	}

	/// <summary>
	/// Start and end values for the current experience segment, filled by SetExpAnimation.
	/// </summary>
	private float startExpRate;
	private float endExpRate;
	private long startExp;
	private long endExp;
	private long startTotalExp;
	private long endTotalExp;
#endregion Amnimation

	private float animationTimer = 0f;
	private float arrowAnimationTimer = 0f;
	private bool isStop = false;
	private bool isFirstClear = false;
	private ResultModel result;
	private const int COUNTSTOP_RES_VALUE = 0;
	private bool COLLABO_FLG = false;
	private IGameMain helper;

	/// <summary>
	/// Shown after the first-clear animation, then moves on to the unit reveal.
	/// </summary>
	void ShowFirstDungeonClearDialog ()
	{
		DialogManager.Instance.ShowClearBonusDialog (GameUtility.RewardType.Stone, result.gainMstone, false, () => {
			ShowUnit ();
		}, false);
	}

	/// <summary>
	/// With no reward it calls whenEnd at once so the chain continues. Several rewards get one
	/// shared message, and a single reward gets its own bonus dialog.
	/// </summary>
	void ShowDungeonClearRewardDialog (Action whenEnd)
	{
		// 獲得報酬が無ければ何もせず戻る
		if (!result.HasReward || GamePlayManager.Instance.FloorModel.rewards == null) {
			whenEnd ();
			return;
		}
		GameManager.Instance.UpdateUserRTData = true;
		RewardModel[] rewards = GamePlayManager.Instance.FloorModel.rewards;
		if (rewards.Length > 1) {
			DialogManager.Instance.ShowDialog (StringUtility.Game.Result.REWARD_MUL_TITLE, StringUtility.Game.Result.REWARD_MUL_MESSAGE, StringUtility.OK, whenEnd, false);
		} else {
			DialogManager.Instance.ShowClearBonusDialog (rewards [0], true, whenEnd, false);
		}
	}

	/// <summary>
	/// Resets the counter, then chains: reward dialog, then the first-clear animation and dialog if
	/// needed, then ShowUnit.
	/// </summary>
	void StartShowUnit ()
	{
		unitShowCnt = 0;

		ShowDungeonClearRewardDialog (() => {
			if (isFirstClear) {
				SoundManager.Instance.PlayOneShot (firstClearSE);
				firstClearAnim.PlayToDisable ("fclear", ShowFirstDungeonClearDialog);
			} else {
				ShowUnit ();
			}
		});
	}

	/// <summary>
	/// Shows all units at once; unitShowCnt counts the pending Show callbacks down to 0.
	/// </summary>
	void ShowUnit ()
	{
		if (unitArray.Count < 1) {
			homeBtn.Disable = false;
			return;
		}
		unitShowCnt = unitArray.Count;
		foreach (ResultUnitController ctrl in unitArray) {
			ctrl.Show (() => {
				ShowedUnit ();
			});
		}
	}

	void ShowedUnit ()
	{
		unitShowCnt--;
		if (unitShowCnt == 0) {
			unitShowCnt = 0;
			// Reaching 0 here also leaves unitShowCnt as the starting index for the one-by-one
			// reveal.
			Invoke ("StartOpenUnit",0.1f);
		}
	}

	/// <summary>
	/// If no unit is new or carries an untutored soul, all units open together and OpendUnit counts
	/// them down. Otherwise OpenUnit reveals them in order, one per Update handoff.
	/// </summary>
	void StartOpenUnit ()
	{
		bool isNewFlg = false;
		foreach(ResultUnitController ctrl in unitArray){
			if(ctrl.IsNew || (ctrl.HasSoul && !TutorialManager.Instance.IsExtTutorialClear (1050))){
				isNewFlg = true;
				break;
			}
		}
		if (!isNewFlg) {
			unitShowCnt = unitArray.Count;
			foreach(ResultUnitController ctrl in unitArray){
				ctrl.Open(()=>{
					OpendUnit();
				});
			}
			return;
		}
		OpenUnit();
	}

	void OpendUnit ()
	{
		unitShowCnt--;
		if (unitShowCnt == 0) {
			//全開封終了
			homeBtn.Disable = false;
		}
	}

	/// <summary>
	/// Opens the unit at index unitShowCnt. The first callback advances the index and sets nextOpen
	/// for Update. The second marks a cut-in open and plays it after 0.3 s. The effect object is
	/// created once and moved to each flagged unit's slot.
	/// </summary>
	void OpenUnit ()
	{
		if (unitShowCnt < unitArray.Count) {
			ResultUnitController ctrl = unitArray [unitShowCnt];
			// 初めて手に入れたであるかNEWの印がついていればスタンプが開封できるかのエフェクトを出す
			if (ctrl.IsNew || (ctrl.HasSoul && !TutorialManager.Instance.IsExtTutorialClear (1050))) {
				if (getUnitEffect == null) {
					GameObject obj = GameObject.Instantiate (getUnitEffectPrefab);
					obj.transform.parent = getUnitEffectAnchor.transform;
							GameUtility.ChangeLayersRecursively (obj, "GUI");
					getUnitEffect = obj.GetComponent<EffectController> ();
				}
				Vector3 pos = ctrl.gameObject.transform.parent.localPosition;
				getUnitEffect.gameObject.transform.localPosition = new Vector3 (pos.x, pos.y, 0);
				getUnitEffect.Play ();
			}
			ctrl.Open (() => {
				unitShowCnt++;
				nextOpen = true;
			}, () => {
				isCutInOpend = true;
				StartCoroutine(ShowUnitGetCutInView(ctrl, 0.3f));
			});
		} else {
			homeBtn.Disable = false;
		}
	}


	/// <summary>
	/// unitGetCutInView exists only when Initialize found a flagged unit. The Play callback hides
	/// the view and clears isCutInOpend, letting Update open the next unit.
	/// </summary>
	IEnumerator ShowUnitGetCutInView(ResultUnitController ctrl, float delayTime)
	{
		yield return new WaitForSeconds (delayTime);
		unitGetCutInView.Play (ctrl.Uid, false, () => {
			unitGetCutInView.gameObject.SetActive (false);
			isCutInOpend = false;
		});
	}

#region IGameOverlayView
	private bool nextOpen = false;
	private bool isCutInOpend = false;
	/// <summary>
	/// Stores helper, which DoGoToHome uses to return to the menu; cached is not read.
	/// </summary>
	public void Build (IGameMain helper, bool cached)
	{
		this.helper = helper;
	}

	/// <summary>
	/// Only the first call during a slide takes effect; callback, animated and effectCallback are
	/// not used.
	/// </summary>
	public void Show (Action callback, bool animated, Action effectCallback)
	{
		if (isShowAnimation) {
			return;
		}
		Initialize ();
		showAnimationLength = GameManager.Instance.GetScreen ().y; 
		isShowAnimation = true;
	}
	
	/// <summary>
	/// For each counter, start = end − gain. For example, coin 500 with gainCoin 12 starts at 488
	/// and runs 1.2 s.
	/// </summary>
	void Initialize ()
	{
		result = GamePlayManager.Instance.ResultData;
		//コインインデックス初期化
		endCoin = result.coin;
		gainCoin = result.gainCoin;
		startCoin = endCoin - gainCoin;
		coinAnimationTime = gainCoin * 0.1f;
		if (coinAnimationTime > maxAnimTime) {
			coinAnimationTime = maxAnimTime;
		}
		coinNumText.text = gainCoin.ToString ();
		coinNumText.Commit ();
		coinTotalText.text = startCoin.ToString ();
		coinTotalText.Commit ();
		//ゲーム内チケットインデックス初期化
		endVs = result.bTicket;
		gainVs = result.gainBTicket;
		startVs = endVs - gainVs;
		vsAnimationTime = gainVs * 0.1f;
		if (vsAnimationTime > maxAnimTime) {
			vsAnimationTime = maxAnimTime;
		}
		vsNumText.text = gainVs.ToString ();
		vsNumText.Commit ();
		vsTotalText.text = startVs.ToString ();
		vsTotalText.Commit ();

		//ストーンインデックス初期化
		endSlate = result.slate;
		gainSlate = result.gainSlate;
		startSlate = endSlate - gainSlate;
		slateAnimationTime = gainSlate * 0.1f;
		if (slateAnimationTime > maxAnimTime) {
			slateAnimationTime = maxAnimTime;
		}
		slateNumText.text = UnityUtility.NumString (gainSlate);
		slateNumText.Commit ();
		slateTotalText.text = UnityUtility.NumString (startSlate);
		slateTotalText.Commit ();
		
		// A positive gainMstone marks a first clear; its animation is built here but played only
		// after the reward dialog.
		isFirstClear = result.gainMstone > 0;
		if (isFirstClear) {
			GameObject obj = GameObject.Instantiate (firstClearPrefab);
			obj.transform.parent = rankUpRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.layer = gameObject.layer;
			firstClearAnim = obj.GetComponent<AnimationController> ();
		}

		//経験値初期化
		lvUpCnt = 0;

		/**
		 * カンスト時の経験値表示対応
		 * カンスト時に獲得して、さらに経験値を獲得した場合の表示スキップ
		 * おおよそこの条件、且つ手持ち0だとレベルアップ演出がスキップされている感じ
		 * 
		 * ・経験値がカンスト経験値以上＝ランク１以上
		 * ・経験値獲得時にも関わらずランクアップしていない＝レベルアップ獲得ゼロ
		 * ・経験値獲得表の最終列が「０」開始＝経験値テーブルにはカンスト経験値＋０の部分
		 */
		bool isCountStopBefore = result.lv > 1
			&& result.gainLv == 0
			&& result.upExp != null
			&& result.upExp.Length > 1
			&& result.upExp[result.upExp.Length -1] == 0;

		// Both branches set the starting rank and ExpNum before SetExpAnimation, which reads Rank
		// and ExpNum.
		long beforeExp = 0;

		if (isCountStopBefore) {
			// カンスト時の経験値獲得表示対応
			Rank = result.lv;
			beforeExp = result.exp;
			ExpNum = 0;
			
			UpdateCountStopObjects();
			
			SetExpAnimation (0);
		} else {
			// Starts from the rank before this run, so lv 12 with gainLv 2 shows 10 and counts up;
			// ExpNum starts at gainExp and counts down to what is left.
			Rank = result.lv - result.gainLv;
			beforeExp = result.exp - result.gainExp;
			ExpNum = result.gainExp;
			
			UpdateCountStopObjects();
			
			SetExpAnimation (beforeExp);
		}

		// 1000未満のガチャデッキ。
		if (Rank < 30 && result.lv > 29) {
			getSearchDeck = "B";
		}
		else if (Rank < 60 && result.lv > 59) {
			getSearchDeck = "C";
		}
		
		// 限界突破確認！
		if (result.gainLv > 0) {
			// rankUpAnim stays null when no rank was gained, and ExpAnimation's wait relies on
			// that.
			GameObject obj = GameObject.Instantiate (rankUpPrefab);
			obj.transform.parent = rankUpRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.layer = gameObject.layer;
			rankUpAnim = obj.GetComponent<AnimationController> ();
		}
		
		//手持ちのユニット情報表示
		if (result.units != null) {
			int cnt = 0;
			bool isNewFlg = false;
			foreach (AddUnitModel model in result.units) {
				GameObject obj = GameObject.Instantiate (unitPrefab);
				GameUtility.ChangeLayersRecursively (obj, "GUI");
				// Units fill unitRoots in order, so there must be at least as many roots as units.
				obj.transform.parent = unitRoots [cnt].transform;
				obj.transform.localPosition = Vector3.zero;
				ResultUnitController ctrl = obj.GetComponent<ResultUnitController> ();
				ctrl.Build (UnitModel.GetUnitModel (model, false), model.IsNew);
				unitArray.Add (ctrl);	//Uid管理用
				if(ctrl.IsNew || (model.HasBadge && !TutorialManager.Instance.IsExtTutorialClear (1050))){
					isNewFlg = true;
				}
				cnt++;
			}
			// 初めて手にしたスタンプはユニットに表示情報で確認するか。
			if(isNewFlg){
				CreateNewUnitInfo();
			}
		}
		// The reveal counter starts at 0 for ShowUnit.
		unitShowCnt = 0;
	}

	/// <summary>
	/// 新しいスタンプをゲットしたことを統合する情報の作成
	/// </summary>
	void CreateNewUnitInfo ()
	{
		GameObject obj = GameObject.Instantiate (unitGetCutInViewPrefab);
		obj.transform.parent = unitGetCutInViewAnchor.transform;
		obj.transform.localPosition = Vector3.zero;
		GameUtility.ChangeLayersRecursively (obj, "GUI");
		unitGetCutInView = obj.GetComponent<UnitGetCutinViewController> ();
	}

	/// <summary>
	/// 経験値獲得演出の準備
	/// </summary>
	/// <param name="beforeExp">Before exp.</param>
	void SetExpAnimation (long beforeExp)
	{
		// カンストから経験値追加で演出を待たないようにする
		if (Rank > 1 && beforeExp == 0) {
			startExp = 0;
			endExp = 0;
			startTotalExp = 0;
			endTotalExp = 0;
			startExpRate = 0.0f;
			endExpRate = 0.0f;
			
			ExpNum = startExp;
			ExpTotal = startTotalExp;
			ExpProgRate = startExpRate;
			
			expAnimationTimer = normExpTime * ExpProgRate;
			expAnimationTime = endExpRate * normExpTime;
			return;
		}

		startExp = ExpNum;
		endExp = result.gainLv > lvUpCnt ? startExp - (result.upExp [lvUpCnt + 1] - beforeExp) : 0;
		startTotalExp = result.upExp [lvUpCnt + 1] - beforeExp;
		endTotalExp = result.gainLv > lvUpCnt ? 0 : result.upExp [lvUpCnt + 1] - result.exp;
		startExpRate = (beforeExp - result.upExp [lvUpCnt]) * 1.0f / (result.upExp [lvUpCnt + 1] - result.upExp [lvUpCnt]);
		endExpRate = result.gainLv > lvUpCnt ? 1 : (result.exp - result.upExp [lvUpCnt]) * 1.0f / (result.upExp [lvUpCnt + 1] - result.upExp [lvUpCnt]);
		
		ExpNum = startExp;
		ExpTotal = startTotalExp;
		ExpProgRate = startExpRate;
		
		expAnimationTimer = normExpTime * ExpProgRate;
		expAnimationTime = result.gainLv > lvUpCnt ? normExpTime : endExpRate * normExpTime;
	}

	public void Hide (Action callback)
	{
	}

	delegate void CancelAction ();
	/// <summary>
	/// Skips the running stage. The currency stages stop and start the next stage at once, without
	/// the usual Invoke delay; the experience stage only raises a flag that ExpAnimation acts on.
	/// </summary>
	void ReceiveMessageFromUFrame ()
	{
		CancelAction[] handlers = new CancelAction[] {
			null,
			CancelCoin,
			CancelVs,
			CancelSlate,
			CancelExp,
			null,
		};

		CancelAction callback = handlers [(int)animState];
		if (callback != null)
			callback ();
	}

	void CancelCoin ()
	{
		StopCoinAnimation ();
		StartVsAnimation ();
	}

	void CancelVs ()
	{
		StopVsAnimation ();
		StartSlateAnimation ();
	}

	void CancelSlate ()
	{
		StopSlateAnimation ();
		StartExpAnimation ();
	}

	void CancelExp ()
	{
		if (!cancelExp)
			cancelExp = true; //経験値アニメーションはここで指示を受け取り次の経験値フレームで早送りにする
	}
#endregion

	/// <summary>
	/// Drops the animation references, then hands control to helper to return to the menu.
	/// </summary>
	void GoToHome ()
	{
		rankUpAnim = null;
		firstClearAnim = null;
		DoGoToHome ();
	}

	void DoGoToHome ()
	{
		helper.GoToMenu ();
	}
}
