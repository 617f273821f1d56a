/*
 * Runs the fortress battle result screen. The panel slides down from one screen height above, then
 * plays these stages in turn: the damage count with the boss HP bar, gold gained, CP gained, and
 * experience with any rank-ups. At the end it shows a bonus dialog or enables the home button.
 * Update picks the handler for the current animState. Each stage's Stop method snaps to final
 * values and sets None, and an Invoke starts the next stage after a short delay. isStop freezes
 * the stages during rank-up effects and the dialog. Initialize, called from Show, must fill every
 * start and end value before the stages run.
 */
using UnityEngine;
using System;
using System.Text;
using System.Diagnostics;

public class MpFortressResultViewController : MonoBehaviour, IGameOverlayView
{
	private readonly string TAG = "ResultViewController";

	public GameObject bossNameObj; // ボス名
	private UIShadowTextController bossName;

	public GameObject bossLvObj; // ボスレベル
	private UIShadowTextController bossLv;

	public GameObject damageObj; // 与ダメージ
	private UIShadowTextController damageText;
	private long damage;
	/// <summary>
	/// Returns early when the value is unchanged, so the label is not rewritten every frame. A
	/// negative value is stored as 0 before it is shown.
	/// </summary>
	private long Damage {
		get { return damage; }
		set {
			if (damage == value) {
				return;
			}
			damage = value;
			if (damage < 0) {
				damage = 0;
			}
			damageText.Text = damage.ToString();
		}
	}

	public GameObject hpBarObj; // ボスHPバー
	private tk2dSlicedSprite hpBar;
	private Vector2 hpBarDim;
	private float hpBarRate;
	/// <summary>
	/// Scales the bar width from the width cached in Awake and keeps the height. For example, a
	/// rate of 0.5 on a 200-wide bar gives 100.
	/// </summary>
	private float HpBarRate {
		get {
			return hpBarRate;
		}
		set {
			hpBarRate = value;
			hpBar.dimensions = new Vector3(hpBarRate * hpBarDim.x, hpBarDim.y);
		}
	}

	public GameObject coinNum; // ゴールド増加数
	private tk2dTextMesh coinNumText;

	public GameObject coinTotal; // 総ゴールド
	private tk2dTextMesh coinTotalText;

	public GameObject coinArrow; // 矢印
	private tk2dCustomSprite coinArrowSprite;

	public GameObject cpNum; // CP増加数
	private tk2dTextMesh cpNumText;

	public GameObject cpTotal; // 総CP
	private tk2dTextMesh cpTotalText;

	public GameObject cpArrow; // 矢印
	private tk2dCustomSprite cpArrowSprite;

	public GameObject rankObj; // ランク
	private UIShadowTextController rankText;
	private Vector3 rankTextDefaultScale = Vector3.one;
	private float maxAnimTime = 3f;

	private int rank;
	/// <summary>
	/// Writes the label only when the value changes, so assigning the current value does nothing.
	/// </summary>
	private int Rank {
		get { return rank; }
		set {
			if (rank == value) {
				return;
			}
			rank = value;
			rankText.Text = rank.NumString();
		}
	}

	public GameObject expNumObj; // 現在の経験値
	private tk2dTextMesh expNumText;
	private long expNum;
	/// <summary>
	/// Clamps negatives to 0 and calls Commit, so the mesh shows the new text.
	/// </summary>
	private long ExpNum {
		get { return expNum; }
		set {
			if (expNum == value) {
				return;
			}
			expNum = value;
			if (expNum < 0) {
				expNum = 0;
			}
			expNumText.text = expNum.ToString();
			expNumText.Commit();
		}
	}

	[SerializeField]
	private GameObject expCrownObj; // クラウンオブジェクト

	[SerializeField]
	private GameObject expRankMaxObj; // ランクカンストオブジェクト

	public GameObject expTotalObj; // 次のランクまでの経験値
	private tk2dTextMesh expTotalText;
	private long expTotal;
	private long ExpTotal {
		get { return expTotal; }
		set {
			if (expTotal == value) {
				return;
			}
			expTotal = value;
			if (expTotal < 0) {
				expTotal = 0;
			}
			expTotalText.text = expTotal.ToString();
			expTotalText.Commit();
		}
	}

	public GameObject expArrow; // 矢印
	private tk2dCustomSprite expArrowSprite;
	private float normExpTime = 1;

	public GameObject progressBar; // EXPプログレスバー
	private tk2dSlicedSprite expProgressBar;
	private Vector2 expProgressDim;
	private float expProgRate;
	/// <summary>
	/// The rate is always stored, but the bar is resized only while it is active. In the rank-cap
	/// state it is hidden.
	/// </summary>
	private float ExpProgRate {
		get { return expProgRate; }
		set {
			expProgRate = value;
			if (expProgressBar.gameObject.activeSelf)
				expProgressBar.dimensions = new Vector3(expProgRate * expProgressDim.x, expProgressDim.y);
		}
	}

	public GameObject rankUpRoot;
	public GameObject rankUpPrefab;
	private AnimationController rankUpAnim;
	
	private bool isShowAnimation;
	private float showAnimationTimer;
	public float showAnimationTime = 0.3f;
	private float showAnimationLength;

	public GameObject HomeBtn;
	private tk2dUIButton homeBtn;
	
	private float rankTextAnimationTimer;
	private bool isRankTextAnimation;
	private float rankTextAnimationTime = 0.3f;

	/// <summary>
	/// The order of these values is the index into the handler arrays in Update, ArrowAnimation and
	/// ReceiveMessageFromUFrame. Each of those arrays has six entries, so a new state must be added
	/// to all three in the same position.
	/// </summary>
	private enum AnimState{ None, Damage, Coin, Cp, Exp }
	private AnimState animState = AnimState.None;
	private float damageAnimationTime = 1f;
	private float coinAnimationTime;
	private float cpAnimationTime;
	private long startCoin = 0;
	private long endCoin = 0;
	private int gainCoin = 0;
	private int startCp = 0;
	private int endCp = 0;
	private int gainCp = 0;
	private int lvUpCnt = 0;
	private delegate void AnimationHandler(float deltaTime);

	private float expAnimationTime = 0;
	private float expAnimationTimer = 0;
	private float animationTimer;
	private float arrowAnimationTimer;
	private bool isStop;
	private bool isEndExpAnimation;
	private string getSearchDeck;

	private float startExpRate;
	private float endExpRate;
	private long startExp = 0;
	private long endExp = 0;
	private long startTotalExp = 0;
	private long endTotalExp = 0;

	private long bossDamage = 0;
	private float startHpRate = 0;
	private float endHpRate = 0;

	private MpResultModel result;
	private bool cancelExp;
	private bool COLLABO_FLG = false;
	private IGameMain helper;

	/// <summary>
	/// A final upExp entry equal to this marks the rank-cap state that IsCountStopNow and
	/// Initialize test for.
	/// </summary>
	private const int COUNTSTOP_RES_VALUE = 0;
	private const int FINAL_TUTORIAL_ID = 1400;

	/// <summary>
	/// Keeps the helper that DoGoToHome uses to leave the screen. The cached flag is ignored.
	/// </summary>
	public void Build(IGameMain helper, bool cached)
	{
		this.helper = helper;
	}

	public bool AnimPlaying
	{
		get { return false; }
	}

	public bool Cached
	{
		get { return false; }
	}

	void OnDestroy()
	{
		helper = null;
	}

	/// <summary>
	/// Caches components and the full bar sizes. The HpBarRate and ExpProgRate setters scale from
	/// these sizes, so Awake must run before any rate is set. Arrows stay hidden until their stage
	/// starts.
	/// </summary>
	void Awake()
	{
		bossName = bossNameObj.GetComponent<UIShadowTextController>();
		bossLv = bossLvObj.GetComponent<UIShadowTextController>();
		damageText = damageObj.GetComponent<UIShadowTextController>();
		hpBar = hpBarObj.GetComponent<tk2dSlicedSprite>();
		hpBarDim = hpBar.dimensions;
		coinNumText = coinNum.GetComponent<tk2dTextMesh>();
		coinTotalText = coinTotal.GetComponent<tk2dTextMesh>();
		coinArrowSprite = coinArrow.GetComponent<tk2dCustomSprite>();
		coinArrow.SetActive(false);
		cpNumText = cpNum.GetComponent<tk2dTextMesh>();
		cpTotalText = cpTotal.GetComponent<tk2dTextMesh>();
		cpArrowSprite = cpArrow.GetComponent<tk2dCustomSprite>();
		cpArrow.SetActive(false);
		rankText = rankObj.GetComponent<UIShadowTextController>();
		rankTextDefaultScale = rankText.Scale;
		expNumText = expNumObj.GetComponent<tk2dTextMesh>();
		expTotalText = expTotalObj.GetComponent<tk2dTextMesh>();
		expArrowSprite = expArrow.GetComponent<tk2dCustomSprite>();
		expProgressBar = progressBar.GetComponent<tk2dSlicedSprite>();
		expArrow.SetActive(false);
		expProgressDim = expProgressBar.dimensions;
		homeBtn = HomeBtn.GetComponent<tk2dUIButton>();
	}

	void Start()
	{
		// Starts the panel one screen height up, the same distance ShowAnimation slides it back to
		// zero. Home stays disabled until the whole sequence ends.
		gameObject.transform.localPosition = new Vector3(0, GameManager.Instance.GetScreen().y, 0);
		homeBtn.Disable = true;
		SoundManager.Instance.PlayMusic(95);
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		// The slide-in and rank-text pulse keep running while isStop is set. Only the arrows and
		// the stage handlers pause.
		ShowAnimation(deltaTime);
		RankTextAnimation(deltaTime);
		if (isStop) {
			return;
		}
		ArrowAnimation(deltaTime);

		// None maps to null, so nothing runs during the Invoke delay between stages.
		AnimationHandler handler = new AnimationHandler[] {
			null,
			DamageAnimation,
			CoinAnimation,
			CpAnimation,
			ExpAnimation,
			null
		}[(int)animState];
		if (handler != null) handler(deltaTime);
	}

	void ArrowAnimation(float deltaTime)
	{
		tk2dCustomSprite[] arrowSprites = new tk2dCustomSprite[] {
			null,
			null,
			coinArrowSprite,
			cpArrowSprite,
			expArrowSprite,
			null
		};

		try {
			// Update calls this before the stage handler. So on the first Exp frame with zero
			// gained exp, the flag is already set and ExpAnimation goes straight to its finishing
			// branch.
			if ((IsCountStopNow() && animState == AnimState.Exp) || result.gainExp == 0) {
				isEndExpAnimation = true;
				return;
			}

			tk2dCustomSprite arrowSprite = arrowSprites[(int)animState];
			if (arrowSprite == null) {
				return;
			}

			if (arrowSprite.gameObject.activeSelf == false) {
				arrowSprite.gameObject.SetActive(true);
			}
			float cycle = 2;
			// Alpha swings between 0.6 and 1.0. With cycle 2 the arrow pulses twice per second.
			float alpha = Mathf.Cos(arrowAnimationTimer * Mathf.PI * 2f * cycle) * 0.2f + 0.8f;
			arrowSprite.color = new Color(1, 1, 1, alpha);

			arrowAnimationTimer += deltaTime;
		} catch(Exception e) {
			UnityEngine.Debug.LogException(e);
			StackTrace st = new StackTrace(e, true);
			StackFrame frame = st.GetFrame(0);
			int line = frame.GetFileLineNumber();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Exception line: {0}\n", line);

			if ((int)animState >= arrowSprites.Length) {
				sb.AppendFormat("animState is {0}!\n", (int)animState);
			}
			if (result == null) {
				sb.Append("result is NULL!\n");
			}
			UnityEngine.Debug.LogException( new Exception(sb.ToString()));
		}
	}

	void ShowAnimation(float deltaTime)
	{
		if ( isShowAnimation == false )	{ return; }

		showAnimationTimer += deltaTime;
		if (showAnimationTimer < showAnimationTime) {
			// Ease-out over a quarter sine. At the halfway time, t = sin 45° ≈ 0.707, so about 29%
			// of the screen height is still left to travel.
			float t = Mathf.Sin(90f * showAnimationTimer / showAnimationTime * Mathf.Deg2Rad);
			float pos = Mathf.Lerp(showAnimationLength, 0, t);
			gameObject.transform.localPosition = new Vector3(0, pos, 0);
		} else {
			gameObject.transform.localPosition = Vector3.zero;
			showAnimationTimer = 0f;
			isShowAnimation = false;
			// Invoke looks the method up by name, so renaming StartDamageAnimation needs this
			// string changed too.
			Invoke("StartDamageAnimation", 0.3f);
		}
	}

	void DamageAnimation( float deltaTime )
	{
		animationTimer += deltaTime;
		if (animationTimer < damageAnimationTime) {
			float rate = animationTimer / damageAnimationTime;
			// The number rises linearly while the bar eases with SmoothStep. The count-up sound is
			// requested on every frame of this stage.
			Damage = (long)(bossDamage * Mathf.Lerp(0f, 1f, rate));
			HpBarRate = Mathf.SmoothStep(startHpRate, endHpRate, rate);
			SoundManager.Instance.PlayCountUp(); // 数値変動SE

		} else {
			// Snaps to the final values and sets None, then the coin stage starts 0.2 s later.
			StopDamageAnimation();
			Invoke("StartCoinAnimation", 0.2f);
		}
	}

	void StartDamageAnimation()
	{
		animationTimer = 0f;

		animState = AnimState.Damage;
	}

	void StopDamageAnimation()
	{
		Damage = bossDamage;
		HpBarRate = endHpRate;
		animationTimer = 0f;

		animState = AnimState.None;
	}

	void CoinAnimation( float deltaTime )
	{
		animationTimer += deltaTime;
		if (animationTimer < coinAnimationTime) {
			float rate = animationTimer / coinAnimationTime;
			// The gain label counts down from gainCoin to 0 while the total counts up. The old
			// label is parsed, so the sound plays only when the shown number changes, which keeps
			// the label as plain integer text. Example: gainCoin 20 gives 2 s, and at rate 0.5 the
			// label shows 10. With a gain of 0 the time is 0, so the first frame stops the stage.
			int gain = (int)Mathf.Lerp(gainCoin, 0, rate);
			int total = (int)Mathf.Lerp(startCoin, endCoin, rate);
			bool isCountUpSe = (int.Parse(coinNumText.text) != gain);
			coinNumText.text = gain.ToString();
			coinNumText.Commit();
			coinTotalText.text = total.ToString();
			coinTotalText.Commit();
			if (isCountUpSe) {
				SoundManager.Instance.PlayCountUp(); // 数値変動SE
			}

		} else {
			StopCoinAnimation();
			Invoke("StartCpAnimation", 0.2f);
		}
	}
	
	void StartCoinAnimation()
	{
		animState = AnimState.Coin;
		animationTimer = 0f;
		arrowAnimationTimer = 0f;
	}

	void StopCoinAnimation()
	{
		coinNumText.text = "0";
		coinNumText.Commit();
		coinTotalText.text = endCoin.ToString();
		coinTotalText.Commit();
		coinArrow.SetActive(false);

		animState = AnimState.None;
	}

	void CpAnimation( float deltaTime )
	{
		animationTimer += deltaTime;
		if (animationTimer < cpAnimationTime) {
			float rate = animationTimer / cpAnimationTime;
			// Same countdown as the gold stage. A zero or negative gainCp gives a non-positive
			// time, so the stage stops on its first frame.
			int gain = (int)Mathf.Lerp(gainCp, 0, rate);
			int total = (int)Mathf.Lerp(startCp, endCp, rate);
			bool isStarts = (int.Parse(cpNumText.text) != gain);
			cpNumText.text = gain.ToString();
			cpNumText.Commit();
			cpTotalText.text = total.ToString();
			cpTotalText.Commit();

			if (isStarts) {
				SoundManager.Instance.PlayCountUp(); // 数値変動SE
			}

		} else {
			StopCpAnimation();
			Invoke("StartExpAnimation", 0.2f);
		}
	}

	void StartCpAnimation()
	{
		animState = AnimState.Cp;
		arrowAnimationTimer = 0f;
		animationTimer = 0f;
	}

	void StopCpAnimation()
	{
		cpNumText.text = "0";
		cpNumText.Commit();
		cpTotalText.text = endCp.ToString();
		cpTotalText.Commit();
		cpArrow.SetActive(false);

		animState = AnimState.None;
	}

	void ExpAnimation( float deltaTime )
	{
		// Finishing branch. It waits until no rank-up effect exists or the effect has stopped
		// playing, then either shows the bonus dialog or enables home. The return keeps the
		// counters from moving again.
		if (isEndExpAnimation) {
			if ((rankUpAnim == null || rankUpAnim.Playing == false)) {
				StopExpAnimation();
				isEndExpAnimation = false;
				if (result.bonuses != null && result.bonuses.Length > 0) {
					ShowRankUpDialog();
				} else {
					homeBtn.Disable = false;
				}
			}
			return;
		}

		// Pushes the timer past the end, so this frame completes only the current rank band. Later
		// bands gained by rank-ups still animate.
		if (cancelExp) {
			expAnimationTimer = 9999f;
			cancelExp = false;
		}

		expAnimationTimer += deltaTime;
		if (expAnimationTimer < expAnimationTime) {
			float rate = expAnimationTimer / expAnimationTime;
			ExpNum = (int)Mathf.SmoothStep( startExp, endExp, rate );
			ExpTotal = (int)Mathf.SmoothStep( startTotalExp, endTotalExp, rate );
			ExpProgRate = Mathf.SmoothStep(startExpRate, endExpRate, rate);
			SoundManager.Instance.PlayCountUp(); // 数値変動SE

		} else {
			ExpNum = endExp;
			ExpTotal = endTotalExp;
			ExpProgRate = endExpRate;
			// Each gained rank adds one band. lvUpCnt moves to the next upExp pair, and
			// StartRankUp sets isStop until the rank-up clip's callback runs. Because rankUpAnim
			// is created only when gainLv > 0, it exists whenever this branch runs.
			if (result.gainLv > lvUpCnt)
			{
				lvUpCnt++;
				SetExpAnimation(result.upExp[lvUpCnt]);
				StartRankUp();
			} else {
				isEndExpAnimation = true;
			}
		}
	}

	/// <summary>
	/// True once every rank-up band has played, the rank is above 1 and the last upExp entry is the
	/// cap marker.
	/// </summary>
	bool IsCountStopNow()
	{
		return Rank > 1 && result.upExp != null && result.upExp.Length > lvUpCnt && lvUpCnt >= result.gainLv && result.upExp[result.upExp.Length - 1] == COUNTSTOP_RES_VALUE;
	}

	/// <summary>
	/// In the cap state, hides both exp numbers and the progress bar and shows the max-rank object.
	/// Otherwise it reverses those. The crown shows from rank 1000.
	/// </summary>
	void UpdateCountStopObjects()
	{
		if (IsCountStopNow()) {
			expNumText.SetText(0); // 現在の経験値テキスト非表示
			expTotalText.SetText(0); // 次のランクまでの経験値テキスト非表示
			UnityUtility.Active(expRankMaxObj);
			UnityUtility.Deactive(expProgressBar.gameObject);
		} else {
			UnityUtility.Deactive(expRankMaxObj);
			UnityUtility.Active(expProgressBar.gameObject);
		}
		// ランク変更用
		Rank = Rank;
		rankTextDefaultScale = rankText.Scale;
		expCrownObj.SetActive( Rank >= 1000 );
	}

	/// <summary>
	/// Plays rankup_in, whose completion callback clears isStop, and queues rankup_out. Rank is
	/// bumped once per band, so starting from lv − gainLv it ends at result.lv.
	/// </summary>
	void StartRankUp()
	{
		rankUpAnim.PlayToDisable("rankup_in", RankUpAnimCallBack);
		rankUpAnim.PushAnim("rankup_out");
		SoundManager.Instance.PlayLvUp();
		
		Rank++;
		
		UpdateCountStopObjects();
		
		isStop = true;
		rankTextAnimationTimer = 0f;
		isRankTextAnimation = true;
	}

	void RankUpAnimCallBack()
	{
		isStop = false;
	}

	/// <summary>
	/// Sums bonus counts by type and ignores other ids. It then adds one message line per non-zero
	/// sum, plus a line for getSearchDeck. The dialog's button clears isStop and enables home.
	/// </summary>
	void ShowRankUpDialog()
	{
		isStop = true;
		
		int stamina = 0; // 獲得したスタミナ値
		int cost = 0; // 獲得したコスト値
		
		foreach ( ResultBonus bonus in result.bonuses ) {
			switch ( bonus.bonusId ) {
				case RankUpBonusType.Stamina:
					stamina += bonus.cnt;
					break;
				case RankUpBonusType.Cost:
					cost += bonus.cnt;
					break;
			}
		}
		
		// ランクアップ時のメッセージ生成
		string message = string.Empty;
		if ( stamina > 0 ) {
			message += string.Format( StringUtility.RESULT_RANK_UP_STAMINA_MESSAGE, stamina );
		}
		if ( cost > 0 ) {
			message += string.Format( StringUtility.RESULT_RANK_UP_COST_MESSAGE, cost );
		}
		if (!string.IsNullOrEmpty (getSearchDeck)) {
			message += string.Format( StringUtility.RESULT_RANK_UP_SEARCH_DECK_MESSAGE, getSearchDeck );
		}

		DialogManager.Instance.ShowDialog( StringUtility.RESULT_RANK_UP_TITLE, message, StringUtility.NEXT, () => { isStop = false; homeBtn.Disable = false; } );
	}

	void StartExpAnimation()
	{
		animState = AnimState.Exp;
		arrowAnimationTimer = 0f;
		isEndExpAnimation = false;
		animationTimer = 0f;
	}

	void StopExpAnimation()
	{
		expArrow.SetActive(false);
		animState = AnimState.None;
	}
	
	void RankTextAnimation(float deltaTime)
	{
		if (isRankTextAnimation == false) {
			return;
		}
		
		rankTextAnimationTimer += deltaTime;
		if (rankTextAnimationTimer < rankTextAnimationTime) {
			// The sine over 0–180° scales the text from 1 up to 1.2 at the midpoint and back to 1.
			// The end sets the scale to exactly one.
			float rate = Mathf.Sin(180 * rankTextAnimationTimer / rankTextAnimationTime * Mathf.Deg2Rad);
			float scale = Mathf.Lerp(1f, 1.2f, rate);
			rankText.gameObject.transform.localScale = Vector3.one * scale;
		} else {
			rankText.gameObject.transform.localScale = Vector3.one;
			rankTextAnimationTimer = 0f;
			isRankTextAnimation = false;
		}
	}

	/// <summary>
	/// Only the Initialize call and the slide-in happen here. The callback, animated and
	/// effectCallback arguments are not used, and repeat calls are ignored while the slide is
	/// running.
	/// </summary>
	public void Show(Action callback, bool animated, Action effectCallback)
	{
		if ( isShowAnimation == true ) { return; }

		Initialize();

		showAnimationLength = GameManager.Instance.GetScreen().y;
		isShowAnimation = true;
	}

	private void Initialize()
	{
		result = GamePlayManager.Instance.ResultData as MpResultModel;
		GameUnitModel boss = GamePlayManager.Instance.BossUnit;

		// ボス名設定
		bossName.Text = MasterManager.Instance.GetUnit(boss.Id).name;

		// ボスレベル設定
		bossLv.Text = string.Format("Lv.{0}", GamePlayManager.Instance.FortressBossLv);

		// 与ダメージ
		bossDamage = (long)GamePlayManager.Instance.FortressBossOrgHp - GamePlayManager.Instance.FortressBossHp;
		// Allows 0.1 s per damage point, capped at 3 s. For example, 12 damage gives 1.2 s and 500
		// gives 3 s. Capping at int.MaxValue first keeps the float product finite.
		damageAnimationTime = (bossDamage > int.MaxValue ? int.MaxValue : bossDamage) * 0.1f;
		if (damageAnimationTime > maxAnimTime) {
			damageAnimationTime = maxAnimTime;
		}

		// HPバー
		double hp = GamePlayManager.Instance.BossUnit.MaxHp;
		// Both rates are fractions of max HP, and remaining HP is clamped at 0. Example: max 1000,
		// original 800, remaining 300 gives a bar from 0.8 to 0.3 and a damage count of 500.
		startHpRate = (float)((long)GamePlayManager.Instance.FortressBossOrgHp / hp);
		long orgHp = GamePlayManager.Instance.FortressBossHp;
		if (orgHp < 0) { orgHp = 0; }
		endHpRate = (float)(orgHp / hp);

		Damage = 0;
		HpBarRate = startHpRate;

		// 総ゴールド
		endCoin = result.coin;

		// ゴールド獲得数
		gainCoin = result.gainCoin;
		// The gold total before the battle is worked out backwards from the result. The gain label
		// starts full and counts down.
		startCoin = endCoin - gainCoin;
		coinAnimationTime = gainCoin * 0.1f;
		if (coinAnimationTime > maxAnimTime) {
			coinAnimationTime = maxAnimTime;
		}
		
		coinNumText.text = gainCoin.ToString();
		coinNumText.Commit();
		coinTotalText.text = startCoin.ToString();
		coinTotalText.Commit();

		// CP before the battle comes from the user's stored value, not from the result. Its
		// difference from result.points is the gain shown.
		startCp = MpUtility.GetUserCP();
		endCp = result.points;
			
		gainCp = endCp - startCp;
		cpAnimationTime = gainCp * 0.1f;
		if (cpAnimationTime > maxAnimTime) {
			cpAnimationTime = maxAnimTime;
		}
		
		cpNumText.text = gainCp.ToString();
		cpNumText.Commit();
		cpTotalText.text = startCp.ToString();
		cpTotalText.Commit();
		
		// 現在の経験値
		lvUpCnt = 0;

		// 特殊処理: カンストモンスターを狩ると、経験値の増加表示をしない。
		bool isCountStop = result.lv > 1 && result.gainLv == 0 && result.upExp != null && result.upExp.Length > 1 && result.upExp[result.upExp.Length - 1] == COUNTSTOP_RES_VALUE;
		long beforeExp = 0; // 狩る前の経験値
		if (isCountStop) {
			Rank = result.lv;
			beforeExp = result.exp;
			ExpNum = 0;
			UpdateCountStopObjects();
			SetExpAnimation(0);
		} else {
			Rank = result.lv - result.gainLv;
			beforeExp = result.exp - result.gainExp;
			ExpNum = result.gainExp;
			UpdateCountStopObjects();
			SetExpAnimation(beforeExp);
		}
		
		// Only the first threshold crossed is recorded. Rank 28→31 gives "B", rank 55→65 gives
		// "C", and rank 25→65 gives "B".
		if ( Rank < 30 && result.lv > 29 )	{
			getSearchDeck = "B";
		} else if ( Rank < 60 && result.lv > 59 ) {
			getSearchDeck = "C";
		}
		
		// ランクアップ時はエフェクト用のアニメーションをインスタンス
		if ( result.gainLv > 0 ) {
			// The effect is created only when ranks were gained, under rankUpRoot and on this
			// object's layer. Otherwise rankUpAnim stays null, and ExpAnimation's null check
			// relies on that.
			GameObject roleUp = GameObject.Instantiate( rankUpPrefab ) as GameObject;
			roleUp.transform.parent = rankUpRoot.transform;
			roleUp.transform.localPosition = Vector3.zero;
			roleUp.layer = gameObject.layer;
			rankUpAnim = roleUp.GetComponent<AnimationController>();
		}
	}
	
	/// <summary>
	/// Sets up one rank band; upExp[lvUpCnt] and upExp[lvUpCnt + 1] are its bounds. For example,
	/// with upExp 0, 100, 250, before exp 80, gain 100 and one rank gained, band 0 counts 100→80
	/// and 20→0 to next with the bar at 0.8→1. Band 1 counts 80→0 and 150→70 with the bar at
	/// 0→0.53. The timer starts at startRate × normExpTime, so the bar always fills at one full bar
	/// per normExpTime.
	/// </summary>
	void SetExpAnimation(long beforeExp)
	{
		
		if (Rank > 1 && beforeExp == 0) {
			startExp = 0;
			endExp = 0;
			startTotalExp = 0;
			endTotalExp = 0;
			startExpRate = 0;
			endExpRate = 0;
			ExpNum = startExp;
			ExpTotal = startTotalExp;
			ExpProgRate = startExpRate;
			expAnimationTimer = normExpTime * ExpProgRate;
			expAnimationTime = endExpRate * normExpTime;
		} else {
			startExp = ExpNum;
			endExp = result.gainLv > lvUpCnt ? startExp - (result.upExp[lvUpCnt+1] - beforeExp) : 0;
			startTotalExp = result.upExp[lvUpCnt+1] - beforeExp;
			endTotalExp = result.gainLv > lvUpCnt ? 0 : result.upExp[lvUpCnt+1] - result.exp;
			
			startExpRate = (float)(beforeExp - result.upExp[lvUpCnt]) / (float)(result.upExp[lvUpCnt + 1] - result.upExp[lvUpCnt]);
			endExpRate = result.gainLv > lvUpCnt ? 1f : (float)(result.exp - result.upExp[lvUpCnt]) / (float)(result.upExp[lvUpCnt + 1] - result.upExp[lvUpCnt]);
			ExpNum = startExp;
			ExpTotal = startTotalExp;
			ExpProgRate = startExpRate;
			expAnimationTimer = normExpTime * ExpProgRate;
			expAnimationTime = result.gainLv > lvUpCnt ? normExpTime : endExpRate * normExpTime;
		}
	}

	public void Hide( Action callback )
	{
	}

	/// <summary>
	/// Skips the current stage. Under None nothing happens, so a tap during an inter-stage delay is
	/// ignored. Damage, coin and CP are stopped and the next stage starts at once. Exp is only
	/// flagged.
	/// </summary>
	private void ReceiveMessageFromUFrame()
	{
		CancelAction action = new CancelAction[]
		{
			null,
			CancelDamage,
			CancelCoin,
			CancelCp,
			CancelExp,
			null
		}[(int)animState];
		if (action != null) action();
	}

	private delegate void CancelAction();
	void CancelDamage()
	{
		StopDamageAnimation();
		StartCoinAnimation();
	}

	void CancelCoin()
	{
		StopCoinAnimation();
		StartCpAnimation();
	}

	void CancelCp()
	{
		StopCpAnimation();
		StartExpAnimation();
	}

	void CancelExp()
	{
		// Sets the flag that ExpAnimation reads and clears on its next frame.
		if (cancelExp == false) {
			cancelExp = true;
		}
	}
	
	void GoToHome()
	{
		// The first time, the tutorial runs with DoGoToHome as its callback; after it is cleared,
		// home is reached directly.
		if(TutorialManager.Instance.IsExtTutorialClear(FINAL_TUTORIAL_ID) == false){
			TutorialManager.Instance.ShowTutorial(FINAL_TUTORIAL_ID, DoGoToHome);
		}else{
			DoGoToHome();
		}
	}

	void DoGoToHome()
	{
		rankUpAnim = null;
		helper.GoToMenu();
	}
}
