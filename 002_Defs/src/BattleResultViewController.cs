/*
 * Shows the post-battle result screen. It slides in from above, then animates the points gained in
 * the battle into the class progress bar and the running total, and plays a class-up effect each
 * time a class threshold is crossed. Show calls Initialize, which reads GamePlayManager's
 * BattleResultData and sets the starting values. When the slide ends, ShowAnimation either shows
 * the reward dialog and new-unit cut-ins first or goes straight to the point animation. Update
 * drives the animations each frame from animState, and the home button stays disabled until the
 * point animation and any class-up effect have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleResultViewController : MonoBehaviour, IGameOverlayView
{
	/// <summary>
	/// Each value's integer is used as an index into the handler arrays built in Update,
	/// ArrowAnimation and ReceiveMessageFromUFrame, so a new value needs a matching entry in all
	/// three.
	/// </summary>
	private enum AnimState : int
	{
		None,
		Bp,
	}

	private readonly string TAG = "BattleResultViewController";

	private delegate void AnimationHandler(float deltaTime);
	private delegate void CancelAction();

	public GameObject unitGetCutInViewPrefab;
	private UnitGetCutinViewController unitGetCutInView;
	public float showAnimationTime = 0.3f;
	[SerializeField]
	public GameObject rankObj;
	private tk2dSprite rankSprite;
	private int rank;
	/// <summary>
	/// Current battle class shown by rankSprite. Values below 1 are stored as 1, and the sprite is
	/// refreshed only when the assigned value differs from the stored one.
	/// </summary>
	private int Rank
	{
		get
		{
			return rank;
		}
		set
		{
			if (rank == value) return;

			rank = value;
			if (rank < 1)
			{
				rank = 1;
			}
			rankSprite.spriteId = rankSprite.GetSpriteIdByName(SpriteNameHelper.GetBattleClass(rank));
		}
	}

	[SerializeField]
	public GameObject bpNumObj;
	private tk2dTextMesh bpNumText;
	private int bpNum;
	/// <summary>
	/// Gained points not yet moved into the bar or the total; negatives are stored and shown as 0.
	/// </summary>
	private int BpNum
	{
		get
		{
			return bpNum;
		}
		set
		{
			if (bpNum == value) return;

			bpNum = value;
			if (bpNum < 0)
			{
				bpNum = 0;
			}
			bpNumText.text = bpNum.ToString();
			bpNumText.Commit();
		}
	}

	[SerializeField]
	public GameObject bpZanObj;
	private tk2dTextMesh bpZanText;
	private int bpZan;
	/// <summary>
	/// Points still needed to reach the next class, clamped at 0 like BpNum.
	/// </summary>
	private int BpZan
	{
		get
		{
			return bpZan;
		}
		set
		{
			if (bpZan == value) return;

			bpZan = value;
			if (bpZan < 0)
			{
				bpZan = 0;
			}
			bpZanText.text = bpZan.ToString();
			bpZanText.Commit();
		}
	}

	[SerializeField]
	public GameObject allBpObj;
	private UIShadowTextController allBpText;
	private int allBP;
	/// <summary>
	/// Running point total; unlike the two counters above it is not clamped.
	/// </summary>
	private int AllBP
	{
		get
		{
			return allBP;
		}
		set
		{
			if (allBP == value) return;

			allBP = value;
			allBpText.Text = value.ToString();
		}
	}

	[SerializeField]
	public GameObject bpArrow;
	private tk2dCustomSprite bpArrowSprite;

	[SerializeField]
	public GameObject progressBar;
	private tk2dSlicedSprite bpProgressBar;
	private Vector2 bpProgressDim;
	private float bpProgRate;

	/// <summary>
	/// Fraction of the current class band that is filled. A negative rate draws a zero-width bar
	/// but is still stored as given; only the width scales, against the full size captured in
	/// Awake.
	/// </summary>
	private float BpProgRate
	{
		get
		{
			return bpProgRate;
		}
		set
		{
			bpProgRate = value;
			bpProgressBar.dimensions = new Vector3((bpProgRate < 0 ? 0 : bpProgRate) * bpProgressDim.x, bpProgressDim.y);
		}
	}

	public GameObject rankUpRoot;
	public GameObject rankUpPrefab;

	private AnimationController rankUpAnim;

	private bool isShowAnimation = false;
	private float showAnimationTimer = 0.0f;
	private float showAnimationLength;

	[SerializeField]
	public GameObject HomeBtn;
	private tk2dUIButton homeBtn;

	/// <summary>
	/// Caches every component the property setters use, so Awake must run before Initialize assigns
	/// any of them; bpProgressDim keeps the bar's full scene size before any rate shrinks it.
	/// </summary>
	void Awake()
	{
		rankSprite = rankObj.GetComponent<tk2dSprite>();
		bpNumText = bpNumObj.GetComponent<tk2dTextMesh>();
		bpZanText = bpZanObj.GetComponent<tk2dTextMesh>();
		bpArrowSprite = bpArrow.GetComponent<tk2dCustomSprite>();
		bpProgressBar = progressBar.GetComponent<tk2dSlicedSprite>();
		allBpText = allBpObj.GetComponent<UIShadowTextController>();
		bpArrow.SetActive(false);

		// The class-up effect is created once under rankUpRoot, centred on it and moved to this
		// view's layer so it renders with the result screen.
		GameObject prefab = Instantiate(rankUpPrefab);
		prefab.transform.parent = rankUpRoot.transform;
		prefab.transform.localPosition = Vector3.zero;
		prefab.layer = this.gameObject.layer;
		rankUpAnim = prefab.GetComponent<AnimationController>();

		homeBtn = HomeBtn.GetComponent<tk2dUIButton>();

		bpProgressDim = bpProgressBar.dimensions;
	}

	/// <summary>
	/// Starts one screen height above its rest position so ShowAnimation can slide it down.
	/// </summary>
	void Start()
	{
		this.gameObject.transform.localPosition = new Vector3(0, GameManager.Instance.GetScreen().y, 0);
		homeBtn.Disable = true;
		SoundManager.Instance.PlayMusic(95); // BGM

	}

	private AnimState animState = AnimState.None;
	private Action callBack;

	/// <summary>
	/// Number of class-ups already shown; result.upBP[lvUpCnt] and result.upBP[lvUpCnt + 1] are
	/// used as the lower and upper thresholds of the band being animated.
	/// </summary>
	private int lvUpCnt;
	private float bpAnimationTime;
	private float bpAnimationTimer;
	private float startBpRate;
	private float endBpRate;
	private int startBp;
	private int endBp;
	private int startZanBp;
	private int endZanBp;
	private int firstAllBP;
	private int startAllBP;
	private int endAllBP;
	private float allBpAnimationTimer;
	private float arrowAnimationTimer;
	private bool isStop = false;
	private bool isEndBpAnimation = false;
	private bool isEndAllBpAnimation = false;

	void Update()
	{
		var deltaTime = Time.deltaTime;
		ShowAnimation(deltaTime);
		RankTextAnimation(deltaTime);

		// While a class-up effect has set isStop, the arrow and the state handler pause but the
		// slide and class-sprite effects keep running.
		if (isStop)
		{
			return;
		}
		ArrowAnimation(deltaTime);

		AnimationHandler[] animations = new AnimationHandler[]
		{
			null,
			BpAnimation,
		};

		// None maps to null, so nothing runs until StartBpAnimation switches the state.
		AnimationHandler executer = animations[(int)animState];
		if (executer != null)
		{
			executer(deltaTime);
		}
	}

	private void ArrowAnimation(float deltaTime)
	{
		tk2dCustomSprite[] targets = new tk2dCustomSprite[] {
			null,
			bpArrowSprite,
		};
		tk2dCustomSprite target = targets[(int)animState];
		if (target == null) return;

		if (!target.gameObject.activeSelf)
		{
			target.gameObject.SetActive(true);
		}

		var watchSpeed = 2.0f;
		// The cosine swings the arrow's alpha between 0.6 and 1.0 twice per second.
		var alpha = Mathf.Cos(arrowAnimationTimer * Mathf.PI * 2 * watchSpeed) * 0.2f + 0.8f;
		target.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		arrowAnimationTimer += deltaTime;
	}

	private void ShowAnimation(float deltaTime)
	{
		if (!isShowAnimation) return;

		showAnimationTimer += deltaTime;
		if (showAnimationTimer < showAnimationTime)
		{
			// A quarter sine eases the motion out: halfway through, t is sin 45° ≈ 0.71, so y is
			// about 29% of the start height.
			var t = (float)Math.Sin((90f * showAnimationTimer / showAnimationTime) * Mathf.Deg2Rad);
			var y = Mathf.Lerp(showAnimationLength, 0, t);
			this.gameObject.transform.localPosition = new Vector3(0, y, 0);
		}
		else
		{
			this.gameObject.transform.localPosition = Vector3.zero;
			showAnimationTimer = 0.0f;
			isShowAnimation = false;

			// Both coroutines are started by method name, so renaming either method fails only at
			// runtime.
			if (HasBonuses()) StartCoroutine("ShowBattleIntruderRewardDialog");
			else StartCoroutine("StartBpAnimationAfterDelay", 0.3f);
		}
	}

	/// <summary>
	/// Waits 0.3 seconds, shows the reward dialog, and when it closes plays any new-unit cut-ins
	/// before starting the point animation 0.2 seconds later.
	/// </summary>
	private IEnumerator ShowBattleIntruderRewardDialog()
	{
		yield return new WaitForSeconds(0.3f);
		Action afterAction = () =>
		{
			StartCoroutine("StartBpAnimationAfterDelay", 0.2f);
		};
		DialogManager.Instance.ShowBattleIntruderRewardDialog(result.inBonuses, result.units, () =>
		{
			// The close handler reads BattleResultData again instead of the cached result, and
			// calls AddUnitBattleResult only when it has units.
			var resultData = GamePlayManager.Instance.BattleResultData;
			if (resultData.units != null)
			{
				GamePlayManager.Instance.AddUnitBattleResult();
				ShowNewUnit(resultData.units, afterAction);
			}
			else {
				afterAction();
			}
		},
		false);
	}

	/// <summary>
	/// Shows one cut-in overlay per new unit in sequence: each overlay's close handler advances cnt
	/// and calls attempt again, so whenEnd runs once after the last unit. A null or empty array
	/// calls whenEnd at once.
	/// </summary>
	private void ShowNewUnit(AddUnitModel[] units, Action whenEnd)
	{
		if (units == null || units.Length == 0)
		{
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}

		int cnt = 0;
		Action attempt = null;
		attempt = () =>
		{
			if (cnt == units.Length)
			{
				if (whenEnd != null)
				{
					whenEnd();
				}
				return;
			}

			AddUnitModel unit = units[cnt];
			// Null entries and units that are not new are skipped without an overlay.
			if (unit != null && unit.IsNew)
			{
				OverlayManager.Instance.ShowOverlay((start) =>
				{
					assetHelper.LoadUnitAssetBundle(unit.mid, (mid) =>
					{
						DialogManager.Instance.Hide(() =>
						{
							GameUtility.Assert(mid == unit.mid, TAG, "incorrect");
							var obj = CreateNewUnitInfo();
							unitGetCutInView.SetUp(unit.muid, false, false, false, false, false);
							start(obj);
						});
					},
					false);
				},
				() =>
				{
					cnt++;
					attempt();
				});
			}
			else
			{
				cnt++;
				attempt();
			}
		};

		attempt();
	}

	/// <summary>
	/// Creates a fresh cut-in view on each call and keeps only the latest controller in
	/// unitGetCutInView, which the caller sets up right after.
	/// </summary>
	private GameObject CreateNewUnitInfo()
	{
		var obj = GameObject.Instantiate(unitGetCutInViewPrefab) as GameObject;
		unitGetCutInView = obj.GetComponent<UnitGetCutinViewController>();
		return obj;
	}

	private IEnumerator StartBpAnimationAfterDelay(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		StartBpAnimation();
	}

	/// <summary>
	/// Runs in two phases. The first fills the class bar band by band, moving points from BpNum
	/// into AllBP and starting a class-up at each full band; the second counts leftover BpNum down
	/// to 0 while AllBP rises to result.rgeBPoint. After both, and once the class-up effect stops,
	/// it leaves the Bp state and enables the home button.
	/// </summary>
	private void BpAnimation(float deltaTime)
	{
		if (isEndBpAnimation && isEndAllBpAnimation)
		{
			if (rankUpAnim != null && rankUpAnim.Playing)
			{
				// 動画再生中
				return;
			}
			StopBpAnimation();
			isEndBpAnimation = false;
			isEndAllBpAnimation = false;

			homeBtn.Disable = false;
			return;
		}

		if (cancelBp)
		{
			// Pushes both timers past any duration so the running phase jumps to its end values
			// this frame; a band or phase started afterwards resets its timer and animates
			// normally.
			bpAnimationTimer = 9999;
			allBpAnimationTimer = 9999;
			cancelBp = false;
		}

		// BPのアニメーションのシーケンス
		if (!isEndBpAnimation && Rank < GameUtility.MaxBattleClass)
		{
			bpAnimationTimer += deltaTime;
			if (bpAnimationTimer < bpAnimationTime)
			{
				var animTime = bpAnimationTimer / bpAnimationTime;

				BpNum = (int)Mathf.SmoothStep(startBp, endBp, animTime);
				BpZan = (int)Mathf.SmoothStep(startZanBp, endZanBp, animTime);

				// Each point taken from BpNum is added to the total: firstAllBP 40, upBPoint 30
				// and BpNum 10 show AllBP 60.
				AllBP = firstAllBP + result.upBPoint - BpNum;

				BpProgRate = Mathf.SmoothStep(startBpRate, endBpRate, animTime);

				SoundManager.Instance.PlayCountUp();
			}
			else
			{
				BpNum = endBp;
				BpZan = endZanBp;

				BpProgRate = endBpRate;

				AllBP = firstAllBP + result.upBPoint - BpNum;

				// When class-ups remain, the next band starts from the threshold just reached, so
				// its bar begins empty; if the new class is the maximum, SetBpAnimation returns
				// true and the leftover points go to the total phase.
				if (result.upClv > lvUpCnt)
				{
					lvUpCnt++;
					StartRankUp();
					if(SetBpAnimation(result.upBP[lvUpCnt]))
					{
						StartAllBPAnimation();
					}
				}
				else
				{
					StartAllBPAnimation();
				}
			}
		}

		if (isEndBpAnimation && !isEndAllBpAnimation)
		{
			allBpAnimationTimer += deltaTime;
			if (allBpAnimationTimer < allBpAnimationTime)
			{
				BpNum = (int)Mathf.SmoothStep(startBp, endBp, allBpAnimationTimer / allBpAnimationTime);
				AllBP = (int)Mathf.SmoothStep(startAllBP, endAllBP, allBpAnimationTimer / allBpAnimationTime);
			}
			else
			{
				AllBP = endAllBP;
				BpNum = 0;

				isEndAllBpAnimation = true;
			}
		}
	}

	/// <summary>
	/// Sets the second phase to 0.01 second per leftover point, capped at 3: 150 points take 1.5
	/// seconds and 500 take 3. With no leftover points the length is 0 and the phase ends on its
	/// first frame.
	/// </summary>
	private void StartAllBPAnimation()
	{
		// アニメーション
		allBpAnimationTime = BpNum * 0.01f;
		if (allBpAnimationTime > 3.0f)
		{
			allBpAnimationTime = 3.0f;
		}

		startBp = BpNum;
		endBp = 0;
		startAllBP = AllBP;
		endAllBP = result.rgeBPoint;
		allBpAnimationTimer = 0.0f;
		isEndBpAnimation = true;
	}

	/// <summary>
	/// Sets isStop, which pauses the arrow and BpAnimation until RankUpAnimCallBack clears it.
	/// </summary>
	private void StartRankUp()
	{
		rankUpAnim.PlayToDisable("classup_in", new Action(RankUpAnimCallBack));
		rankUpAnim.PushAnim("classup_out");
		SoundManager.Instance.PlayLvUp();
		RankUp();

		isStop = true;
	}

	private void RankUpAnimCallBack()
	{
		isStop = false;
	}

	private void StartBpAnimation()
	{
		animState = AnimState.Bp;
		arrowAnimationTimer = 0.0f;
	}

	private void StopBpAnimation()
	{
		bpArrow.SetActive(false);
		animState = AnimState.None;
	}

	private float rankTextAnimationTimer = 0.0f;
	private readonly float rankTextAnimationTime = 0.3f;
	private bool isRankTextAnimation = false;

	private void RankUp()
	{
		Rank++;
		// ランク上がりの文字を拡大させる
		rankTextAnimationTimer = 0.0f;
		isRankTextAnimation = true;
	}

	private void RankTextAnimation(float deltaTime)
	{
		if (!isRankTextAnimation)
		{
			return;
		}

		rankTextAnimationTimer += deltaTime;
		if (rankTextAnimationTimer < rankTextAnimationTime)
		{
			// Scale eases from 2 down to 1 with the same quarter-sine curve as the slide-in.
			var t = (float)Math.Sin((90f * rankTextAnimationTimer / rankTextAnimationTime) * Mathf.Deg2Rad);
			var scale = Mathf.Lerp(2.0f, 1.0f, t);
			rankSprite.scale = Vector3.one * scale;
		}
		else
		{
			rankSprite.scale = Vector3.one;
			rankTextAnimationTimer = 0.0f;
			isRankTextAnimation = false;
		}
	}

	/// <summary>
	/// Seconds needed to fill one whole class band.
	/// </summary>
	private readonly float normBpTime = 1f;
	private float allBpAnimationTime = 0.3f;

	/// <summary>
	/// Build and Hide do nothing here, and AnimPlaying always reports false.
	/// </summary>
	public void Build(IGameMain helper, bool _cached)
	{
	}

	public bool AnimPlaying
	{
		get
		{
			return false;
		}
	}

	private bool cached = false;
	public bool Cached
	{
		get
		{
			return cached;
		}
	}

	/// <summary>
	/// Stores the callback for GoToHome even when a slide is already running; otherwise loads the
	/// result and starts the slide.
	/// </summary>
	public void Show(Action _callback, bool animated, Action effectCallback)
	{
		callBack = _callback;
		if (isShowAnimation)
		{
			return;
		}

		Initialize();

		showAnimationLength = GameManager.Instance.GetScreen().y;
		isShowAnimation = true;
	}

	
	/// <summary>
	/// True when any bonus entry is positive or any unit has a positive mid; false when no result
	/// is loaded.
	/// </summary>
	private Boolean HasBonuses()
	{
		if (result == null) return false;
		if (result.inBonuses != null && result.inBonuses.Length > 0)
		{
			foreach (var bonu in result.inBonuses)
			{
				if (bonu > 0)
				{
					return true;
				}
			}
		}

		if (result.units != null && result.units.Length > 0)
		{
			foreach (var unit in result.units)
			{
				if (unit.mid > 0)
				{
					return true;
				}
			}
		}

		return false;
	}

	private BattleResultModel result;
	private AssetBundleHelper assetHelper;

	/// <summary>
	/// Sets the screen to its state before the battle's gains: with rgeBPoint 70 and upBPoint 30,
	/// the total starts at 40, BpNum at 30, and the class starts upClv below bClass.
	/// </summary>
	private void Initialize()
	{
		result = GamePlayManager.Instance.BattleResultData;
		Rank = result.bClass - result.upClv;

		lvUpCnt = 0;

		int zanBP = result.rgeBPoint - result.upBPoint;
		startZanBp = zanBP;

		BpNum = result.upBPoint;

		AllBP = zanBP;
		firstAllBP = zanBP;

		isEndBpAnimation = false;

		if (SetBpAnimation(zanBP))
		{
			StartAllBPAnimation();
		}
		assetHelper = AssetBundleHelper.Create(this.gameObject);
	}

	/// <summary>
	/// Prepares one band from beforeBp, the total at its start. At the maximum class it shows a
	/// full bar with 0 remaining and returns true. Example with no class-up left, thresholds 0 and
	/// 100, beforeBp 40, rgeBPoint 70, BpNum 30: BpNum runs 30 to 0, remaining 60 to 30, bar 0.4 to
	/// 0.7. With a class-up left, the band ends at the threshold instead, with a full bar and 0
	/// remaining.
	/// </summary>
	private bool SetBpAnimation(int beforeBp)
	{
		if (Rank == GameUtility.MaxBattleClass)
		{
			BpZan = 0;
			BpProgRate = 1.0f;
			return true;
		}

		startBp = BpNum;
		endBp = result.upClv > lvUpCnt ? startBp - (result.upBP[lvUpCnt + 1] - beforeBp) : 0;

		startZanBp = result.upBP[lvUpCnt + 1] - beforeBp;
		endZanBp = result.upClv > lvUpCnt ? 0 : result.upBP[lvUpCnt + 1] - result.rgeBPoint;

		startBpRate = (float)(beforeBp - result.upBP[lvUpCnt]) / (float)(result.upBP[lvUpCnt + 1] - result.upBP[lvUpCnt]);
		endBpRate = result.upClv > lvUpCnt ? 1.0f : (float)(result.rgeBPoint - result.upBP[lvUpCnt]) / (float)(result.upBP[lvUpCnt + 1] - result.upBP[lvUpCnt]);

		BpZan = startZanBp;
		BpProgRate = startBpRate;

		// The timer starts at the starting fraction of normBpTime and the band ends at 1 or
		// endBpRate of it, so a band from 0.4 to 0.7 takes 0.3 seconds.
		bpAnimationTimer = normBpTime * BpProgRate;
		bpAnimationTime = result.upClv > lvUpCnt ? normBpTime : endBpRate * normBpTime;
		return false;
	}

	public void Hide(Action callback)
	{
	}

	private bool cancelBp = false;

	/// <summary>
	/// Maps a received message to the cancel action for the current state through an array indexed
	/// like Update's; in None it does nothing.
	/// </summary>
	private void ReceiveMessageFromUFrame()
	{
		CancelAction[] methods = new CancelAction[]
		{
			null,
			CancelBp,
		};

		CancelAction executer = methods[(int)animState];
		if (executer != null)
		{
			executer();
		}
	}

	/// <summary>
	/// Only raises the flag; BpAnimation consumes and clears it on its next run.
	/// </summary>
	private void CancelBp()
	{
		if (!cancelBp)
		{
			cancelBp = true;
		}
	}

	/// <summary>
	/// Relies on Show having stored callBack, which is called without a null check.
	/// </summary>
	private void GoToHome()
	{
		// 終了してメイン画面に戻る
		callBack();
	}
}
