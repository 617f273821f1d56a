/*
 * Drives the multiplayer result overlay. It slides the panel down from the top of the screen, then
 * counts the gained coins, then CP, then experience into their totals, one phase at a time. Show
 * loads the result model through Initialize and works out each phase's start and end values.
 * Update advances the slide and the rank-text pulse every frame, and the blinking arrow and the
 * handler for the current animState only while isStop is clear. Each phase ends by returning to
 * None and scheduling the next start with Invoke. Experience can span several rank-ups, each of
 * which pauses the sequence for an animation, and the home button is enabled only after the last
 * phase and any bonus dialog close.
 */
using System;
using System.Text;
using UnityEngine;

public class MpResultViewController : MonoBehaviour, IGameOverlayView {
	//---------------------------------------------------------------
	//var
	//---------------------------------------------------------------
	//画面アニメーション
	//タッチするとアニメーションカットする
	//コイン情報
	public GameObject dungeonName;
	public GameObject floorName;
    public GameObject coinNum;
    tk2dTextMesh coinNumText;
    public GameObject coinTotal;
    tk2dTextMesh coinTotalText;
    public GameObject coinArrow;
    tk2dCustomSprite coinArrowSprite;
    public GameObject cpNum;
    tk2dTextMesh cpNumText;
    public GameObject cpTotal;
    tk2dTextMesh cpTotalText;
    public GameObject cpArrow;
    tk2dCustomSprite cpArrowSprite;
    //経験値とランク情報
    public GameObject rankObj;
    UIShadowTextController rankText;
    int rank;
    /// <summary>
    /// The rank label is rewritten only when the value changes, so assigning the current rank
    /// leaves the text as it is.
    /// </summary>
    int Rank {
        get { return rank; }
        set {
            if (rank == value) {
                return;
            }
            rank = value;
            rankText.Text = UnityUtility.NumString(rank);
        }
    }
    public GameObject expNumObj;
    tk2dTextMesh expNumText;
    long expNum;
    /// <summary>
    /// A negative value is clamped to 0 before display, so an assigned -20 shows "0". Commit
    /// rebuilds the text mesh.
    /// </summary>
    long ExpNum {
        get { return expNum; }
        set {
            if(expNum == value) { return; }
            expNum = value;
            if(expNum < 0) {
                expNum = 0;
            }
            expNumText.text = expNum.ToString();
            expNumText.Commit();
        }
    }
	[SerializeField]
	private GameObject expCrownObj;

    [SerializeField]
    private GameObject expRankMaxObj;

    public  GameObject expTotalObj;
    tk2dTextMesh expTotalText;
    long expTotal;
    long ExpTotal {
        get { return expTotal; }
        set {
            if(expTotal == value) { return; }
            expTotal = value;
            if(expTotal < 0) {
                expTotal = 0;
            }
            expTotalText.text = expTotal.ToString();
            expTotalText.Commit();
        }
    }
    public GameObject expArrow;
    tk2dCustomSprite expArrowSprite;
    public GameObject progressBar;
    tk2dSlicedSprite expProgressBar;
    Vector2 expProgressDim;
    float expProgRate;
    /// <summary>
    /// The bar width is the rate times the width captured in Awake, so a rate of 0.5 on a 400-wide
    /// bar gives 200. While the bar is inactive only the rate is stored, and the sprite keeps its
    /// old size.
    /// </summary>
    float ExpProgRate {
        get { return expProgRate; }
        set {
            expProgRate = value;
            if(expProgressBar.gameObject.activeSelf) {
                expProgressBar.dimensions = new Vector3(expProgRate * expProgressDim.x, expProgressDim.y);
            }
        }
    }
    public GameObject rankUpRoot;
    public GameObject rankUpPrefab;
    AnimationController rankUpAnim;
    //表示アニメーション
    bool isShowAnimation;
    float showAnimationTimer;
    float showAnimationLength;
    public float showAnimationTime = 0.3f;
    //ホームボタン
    public GameObject HomeBtn;
    tk2dUIButton homeBtn;
    //ヘルパー
    IGameMain helper;
    //アニメーションシーケンス
    private enum AnimState {
        None,
        Coin,
        Cp,
        Exp,
    }
    /// <summary>
    /// Update and ArrowAnimation index their tables by the integer value of this field, so their
    /// entries must stay in the order None, Coin, Cp, Exp.
    /// </summary>
    AnimState animState;
    delegate void AnimationHandler(float deltaTime);
    long startCoin;
    long endCoin;
    int gainCoin;
    int startCp;
    int endCp;
    int gainCp;
    int lvUpCnt;
    float coinAnimationTime;
    float cpAnimationTime;
    float expAnimationTime;
    float expAnimationTimer;
    string getSearchDeck;
    /// <summary>
    /// Seconds the gauge takes to go from empty to full; a partial fill scales its duration by the
    /// fill it reaches.
    /// </summary>
    readonly float normExpTime = 1.0f;
    // ランクアニメーション
    float rankTextAnimationTimer;
    readonly float rankTextAnimationTime = 0.3f;
    bool isRankTextAnimation;
    Vector3 rankTextDefaultScale = Vector3.one;
    //マックス時間
    float maxAnimTime = 3.0f;
    // ゲージ関係
    float startExpRate;
    float endExpRate;
    long startExp;
    long endExp;
    long startTotalExp;
    long endTotalExp;
    float animationTimer;
    float arrowAnimationTimer;
    /// <summary>
    /// While set, Update skips the arrow and the phase handlers. It is set during a rank-up
    /// animation and while the rank-up dialog is open.
    /// </summary>
    bool isStop;
    MpResultModel result;
    /// <summary>コラボバトルであるか</summary>
    bool COLLABO_FLG;
    /// <summary>
    /// When the last upExp entry equals this value, the result is in the count-stop case and the
    /// gauge stays at zero.
    /// </summary>
    private const int COUNTSTOP_RES_VALUE = 0;
    //---------------------------------------------------------------
	private readonly string TAG = "ResultViewController";

    //---------------------------------------------------------------
    //function
    //---------------------------------------------------------------
    public void Build(IGameMain helper, bool cached) {
        this.helper = helper;
    }
    public bool AnimPlaying { get { return false; } }
	public bool Cached { get { return false; } }

    void OnDestroy() {
        helper = null;
    }
    //---------------------------------------------------------------
    //initialize
    //---------------------------------------------------------------
    void Awake () {
        //コインオブジェクト情報更新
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
        // The bar's full-size dimensions, which ExpProgRate treats as the width for a rate of 1.
        expProgressDim = expProgressBar.dimensions;
        //ボタン登録
        homeBtn = HomeBtn.GetComponent<tk2dUIButton>();
	}

    /// <summary>
    /// Writes the header and floor labels, parks the panel one screen height up, and disables the
    /// home button until the sequence ends.
    /// </summary>
    void Start () {
        tk2dTextMesh dongeonNameText = dungeonName.GetComponent<tk2dTextMesh>();
        dongeonNameText.text = StringUtility.Game.OverlayView.MpGameMenu.TOP;
        dongeonNameText.Commit();

        tk2dTextMesh floorNameText = floorName.GetComponent<tk2dTextMesh>();
        string mapPosName; 
        if (GamePlayManager.Instance.IsMpMode) {
            if (UnityUtility.IsNullOrEmpty(GamePlayManager.Instance.DungeonModel.name)) {
                // In multiplayer mode with no dungeon name, the floor is the map path id modulo
                // 1000, so 12034 gives 34.
                int floor = GameManager.Instance.MapPathId % 1000;
                mapPosName = MpUtility.GetMapPosStr(floor);
            } else {
                mapPosName = GamePlayManager.Instance.DungeonModel.name;
            }
        } else {
            mapPosName = GamePlayManager.Instance.FloorModel.name;
        }
        floorNameText.text = String.Format("ー {0} ー", mapPosName);
        floorNameText.Commit();

        // Puts the panel above the visible area, which is where the slide in ShowAnimation starts.
        this.gameObject.transform.localPosition = new Vector3(0,GameManager.Instance.GetScreen().y,0);
        homeBtn.Disable = true;

        //リザルト音楽再生1
        SoundManager.Instance.PlayMusic (95);
    }
    
    void Update () {
        float deltaTime = Time.deltaTime;
        ShowAnimation(deltaTime);
        RankTextAnimation(deltaTime);
        if(isStop) {
            return;
        }
        // This runs before the phase handler, so an isEndExpAnimation flag set here is seen by
        // ExpAnimation in the same frame.
        ArrowAnimation(deltaTime);
        AnimationHandler[] actions = new AnimationHandler[] {
            null,
            CoinAnimation,
            CpAnimation,
            ExpAnimation,
            null,
        };
        AnimationHandler action = actions[(int)animState];
        if(action != null) {
            action(deltaTime);
        }
    }

    /// <summary>
    /// Pulses the alpha of the current phase's arrow. It also ends the experience phase early when
    /// experience is already at its limit or none was gained.
    /// </summary>
    void ArrowAnimation(float deltaTime) {
        tk2dCustomSprite[] arrowArray = new tk2dCustomSprite[] {
            null,
            coinArrowSprite,
            cpArrowSprite,
            expArrowSprite,
            null,
        };
        try {
            // This check runs every frame in every phase. With gainExp 0 the flag is set again
            // right after StartExpAnimation clears it, so ExpAnimation goes straight to its end
            // branch.
            if ((IsCountStopNow() && animState == AnimState.Exp) || result.gainExp == 0) {
                isEndExpAnimation = true;
                return;
            }
            tk2dCustomSprite sprite = arrowArray[(int)animState];
            if (sprite == null) {
                return;
            }
            if (!sprite.gameObject.activeSelf) {
                sprite.gameObject.SetActive(true);
            }
            //サインカーブで上下する動きの計算
            float cycle = 2.0f;
            // Alpha is cos(t·4π)·0.2+0.8, which swings between 0.6 and 1.0 with a 0.5 s period:
            // 1.0 at t=0 and 0.6 at t=0.25.
            float destAlpha = (Mathf.Cos(arrowAnimationTimer * Mathf.PI * 2.0f * cycle) * 0.2f + 0.8f);
            sprite.color = new Color(1.0f, 1.0f, 1.0f, destAlpha);
            arrowAnimationTimer += deltaTime;
        } catch (Exception e) {
            // Logs the exception, then logs a second one with the top frame's line number and
            // notes whether animState is out of range or result is null.
            Debug.LogException(e);
            var trace2 = new System.Diagnostics.StackTrace(e, true);
            var frame = trace2.GetFrame(0);
            int lineNumber = frame.GetFileLineNumber();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Exception line: {0}\n", lineNumber);
            if ((int)animState >= arrowArray.Length) {
                sb.AppendFormat("animState is {0}!\n", (int)animState);
            }
            if (result == null) {
                sb.Append("result is NULL!\n");
            }
            Debug.LogException(new Exception(sb.ToString()));
        }
    }

    /// <summary>
    /// Eases the panel from one screen height down to 0 over showAnimationTime, then starts the
    /// coin phase 0.3 s later.
    /// </summary>
    void ShowAnimation(float deltaTime) {
        if(!isShowAnimation) {
            //ここは表示アニメーションの処理
            return;
        }
        showAnimationTimer += deltaTime;
        if(showAnimationTimer < showAnimationTime) {
            //y軸移動
            float param = Mathf.Sin((90.0f * showAnimationTimer / showAnimationTime) * Mathf.Deg2Rad);
            float destY = Mathf.Lerp(showAnimationLength, 0, param);
            gameObject.transform.localPosition = new Vector3(0,destY,0);
        } else {
            gameObject.transform.localPosition = Vector3.zero;
            showAnimationTimer = 0;
            isShowAnimation   = false;
            Invoke("StartCoinAnimation", 0.3f);
        }
    }

    /// <summary>
    /// Counts the shown gain down to 0 while the total rises from startCoin to endCoin, both
    /// linearly in time.
    /// </summary>
    void CoinAnimation(float deltaTime) {
        animationTimer += deltaTime;
        
        if (animationTimer < coinAnimationTime) {
            float param = animationTimer / coinAnimationTime;            
            int shownGain = (int)Mathf.Lerp(gainCoin, 0, param);
            int total = (int)Mathf.Lerp(startCoin, endCoin, param);
            // The count-up sound plays only on frames where the shown integer changes, which is
            // found by reading the label back.
            bool count = int.Parse(coinNumText.text) != shownGain;
            coinNumText.text = shownGain.ToString();
            coinNumText.Commit();
            // 
            coinTotalText.text = total.ToString();
            coinTotalText.Commit();
            // SE
            if (count) {
                SoundManager.Instance.PlayCountUp();
            }
        } else {
            // This branch also runs on the first frame when no coins were gained, because the
            // duration is then 0 s.
            StopCoinAnimation();
            Invoke("StartCpAnimation", 0.2f);
        }
    }

    void StartCoinAnimation() {
        animState = AnimState.Coin;
        animationTimer = 0;
        arrowAnimationTimer = 0;
    }

    /// <summary>
    /// Writes the exact final values, since the last interpolated frame stops short of them. It
    /// then returns to None, so Update runs no phase handler until the next start.
    /// </summary>
    void StopCoinAnimation() {
        coinNumText.text = "0";
        coinNumText.Commit();
        coinTotalText.text = endCoin.ToString();
        coinTotalText.Commit();
        coinArrow.SetActive(false);
        animState = AnimState.None;
    }

    /// <summary>
    /// Works like CoinAnimation. A CP gain of zero or less gives a duration of zero or less, so the
    /// first frame goes straight to the end.
    /// </summary>
    void CpAnimation(float deltaTime) {
        animationTimer += deltaTime;

        if (animationTimer < cpAnimationTime) {
            float param = animationTimer / cpAnimationTime;
            int shownGain = (int)Mathf.Lerp(gainCp, 0, param);
            int total = (int)Mathf.Lerp(startCp, endCp, param);
            bool count = int.Parse(cpNumText.text) != shownGain;
            cpNumText.text = shownGain.ToString();
            cpNumText.Commit();
            // 
            cpTotalText.text = total.ToString();
            cpTotalText.Commit();
            // SE
            if (count) {
                SoundManager.Instance.PlayCountUp();
            }
        } else {
            StopCpAnimation();
            Invoke("StartExpAnimation", 0.2f);
        }
    }

    void StartCpAnimation() {
        animState = AnimState.Cp;
        arrowAnimationTimer = 0;
        animationTimer = 0;
    }

    void StopCpAnimation() {
        cpNumText.text = "0";
        cpNumText.Commit();
        cpTotalText.text = endCp.ToString();
        cpTotalText.Commit();
        cpArrow.SetActive(false);
        animState = AnimState.None;
    }

    void ExpAnimation(float deltaTime) {
        // The end branch waits until any rank-up animation has finished. It then shows the bonus
        // dialog, or enables the home button when there are no bonuses.
        if(isEndExpAnimation) {
            if(rankUpAnim == null || !rankUpAnim.Playing) {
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
        // A cancel pushes the timer past any duration, so this frame takes the end branch. Later
        // segments still play in full unless they are cancelled too.
        if(cancelExp) {
            expAnimationTimer = 9999.0f;
            cancelExp = false;
        }
        expAnimationTimer += deltaTime;

        if (expAnimationTimer < expAnimationTime) {
            float param = expAnimationTimer / expAnimationTime;
            // SmoothStep eases both ends; going from 100 to 50, param 0.5 shows 75.
            ExpNum = (int)Mathf.SmoothStep(startExp, endExp, param);
            ExpTotal = (int)Mathf.SmoothStep(startTotalExp, endTotalExp, param);
            ExpProgRate = Mathf.SmoothStep(startExpRate, endExpRate, param);
            SoundManager.Instance.PlayCountUp();
        } else {//End
            ExpNum = endExp;
            ExpTotal = endTotalExp;
            ExpProgRate = endExpRate;
            // Each remaining rank-up restarts the gauge from that rank's threshold in upExp and
            // pauses for the rank-up animation.
            if (result.gainLv > lvUpCnt) {
                lvUpCnt++;
                SetExpAnimation(result.upExp[lvUpCnt]);
                StartRankUp();
            } else {
                isEndExpAnimation = true;
            }
        }
    }

    /// <summary>
    /// True once every gained rank has been shown, the rank is above 1, and the last upExp entry is
    /// 0.
    /// </summary>
    bool IsCountStopNow() {
        return Rank > 1
            && result.upExp != null && result.upExp.Length > lvUpCnt
            && lvUpCnt >= result.gainLv
            && result.upExp[result.upExp.Length - 1] == 0;
    }

    /// <summary>
    /// In the count-stop case, swaps the gauge for the rank-max object. The crown is shown from
    /// rank 1000 up, and the default scale is read again after the rank text changes.
    /// </summary>
    void UpdateCountStopObjects() {
        if (IsCountStopNow()) {
            UnityUtility.SetText(expNumText, 0);
            UnityUtility.SetText(expTotalText, 0);
            UnityUtility.Active(expRankMaxObj);
            UnityUtility.Deactive(expProgressBar.gameObject);
        } else {
            UnityUtility.Deactive(expRankMaxObj);
            UnityUtility.Active(expProgressBar.gameObject);
        }
        Rank = Rank;
        rankTextDefaultScale = rankText.Scale;
		expCrownObj.SetActive (Rank >= 1000);
	}

    /// <summary>
    /// The rank-up clip's completion callback clears isStop, so the next gauge segment waits for
    /// it. rankUpAnim exists here because Initialize creates it whenever gainLv &gt; 0, which this
    /// path requires.
    /// </summary>
    void StartRankUp() {
        rankUpAnim.PlayToDisable("rankup_in", RankUpAnimCallBack);
        rankUpAnim.PushAnim("rankup_out");
        SoundManager.Instance.PlayLvUp();

        //ランクアップ　描画
        Rank++;
        // Checked again after the increment, because reaching the last rank can switch to the
        // rank-max display.
        UpdateCountStopObjects();

        isStop = true;
        rankTextAnimationTimer = 0;
        isRankTextAnimation = true;
    }

    void RankUpAnimCallBack() {
        isStop = false;
    }

    /// <summary>
    /// Sums the stamina and cost bonus counts and adds a search deck line when a threshold was
    /// crossed. The sequence stays paused until the dialog button clears isStop and enables the
    /// home button.
    /// </summary>
    void ShowRankUpDialog() {
        isStop = true;
        int apCnt = 0;
        int costCnt = 0;
        foreach (var bonus in result.bonuses) {
            switch (bonus.bonusId) {
            case RankUpBonusType.Stamina:
                apCnt += bonus.cnt;
                break;
            case RankUpBonusType.Cost:
                costCnt += bonus.cnt;
                break;
            }
        }

        String message = string.Empty;
        if (apCnt > 0) {
            message += string.Format(StringUtility.RESULT_RANK_UP_STAMINA_MESSAGE, apCnt);
        }
        if (costCnt > 0) {
            message += string.Format(StringUtility.RESULT_RANK_UP_COST_MESSAGE, costCnt);
        }
        if (!string.IsNullOrEmpty(getSearchDeck)) {
            message += string.Format(StringUtility.RESULT_RANK_UP_SEARCH_DECK_MESSAGE, getSearchDeck);
        }

        DialogManager.Instance.ShowDialog(
            StringUtility.RESULT_RANK_UP_TITLE,
            message,
            StringUtility.NEXT,
            () => {
                isStop = false;
                homeBtn.Disable = false;
            }, false);
    }

    /// <summary>
    /// Clears the end flag left over from earlier phases. The gauge itself runs on
    /// expAnimationTimer, which SetExpAnimation sets.
    /// </summary>
    void StartExpAnimation() {
        animState = AnimState.Exp;
        arrowAnimationTimer = 0;
        isEndExpAnimation = false;
        animationTimer = 0;
    }
    
    void StopExpAnimation() {
        expArrow.SetActive(false);
        animState = AnimState.None;
    }

    /// <summary>
    /// Scales the rank label from 1 up to 1.2 and back over 0.3 s, following a sine over 0–180°, so
    /// it peaks at 0.15 s.
    /// </summary>
    void RankTextAnimation(float deltaTime) {
        if(!isRankTextAnimation) {
            return;
        }
        rankTextAnimationTimer += deltaTime;
        if(rankTextAnimationTimer < rankTextAnimationTime) {
            float param = Mathf.Sin((180.0f * rankTextAnimationTimer / rankTextAnimationTime) * Mathf.Deg2Rad);
            float desXScale = Mathf.Lerp(1.0f, 1.2f, param);
            rankText.gameObject.transform.localScale = Vector3.one * desXScale;
        } else {
            rankText.gameObject.transform.localScale = Vector3.one;
            rankTextAnimationTimer = 0;
            isRankTextAnimation = false;
        }
    }

    /// <summary>
    /// Ignored while the slide is already running; otherwise reloads the result and restarts the
    /// slide from one screen height.
    /// </summary>
    public void Show(Action callback, bool animated, Action effectCallback) {
        if (isShowAnimation) {
            return;
        }
        Initialize();
        showAnimationLength = GameManager.Instance.GetScreen().y;
        isShowAnimation = true;
    }

    void Initialize() {
        result = GamePlayManager.Instance.ResultData as MpResultModel;

        //コイン
        endCoin = result.coin;
        gainCoin = result.gainCoin;
        // The starting total is the final total minus the gain. For example, coin 500 with
        // gainCoin 12 starts at 488 and counts for 1.2 s.
        startCoin = endCoin - gainCoin;
        coinAnimationTime = gainCoin * 0.1f;
        if (coinAnimationTime > maxAnimTime) {
            coinAnimationTime = maxAnimTime;
        }
        coinNumText.text = gainCoin.ToString();
        coinNumText.Commit();
        coinTotalText.text = startCoin.ToString();
        coinTotalText.Commit();

        //CP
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

        //経験値
        lvUpCnt = 0;
        // The count-stop case needs no gained rank, a rank above 1, and a last upExp entry equal
        // to 0. In that case the gauge starts at zero and stays there.
        bool isCountStop = result.lv > 1
            && result.gainLv == 0
            && result.upExp != null && result.upExp.Length > 1
            && result.upExp[result.upExp.Length - 1] == COUNTSTOP_RES_VALUE;
        long beforeExp = 0;
        if (isCountStop) {
            Rank = result.lv;
            beforeExp = result.exp;
            ExpNum = 0;
            UpdateCountStopObjects();
            SetExpAnimation(0);
        } else {
            // Otherwise the display starts at the pre-battle rank and experience, with the whole
            // gain shown as the amount left to count down.
            Rank = result.lv - result.gainLv;
            beforeExp = result.exp - result.gainExp;
            ExpNum = result.gainExp;
            UpdateCountStopObjects();
            SetExpAnimation(beforeExp);
        }

        //サーチデッキ解放
        if (Rank < 30 && result.lv > 29) {
            getSearchDeck = "B";
        } else if (Rank < 60 && result.lv > 59) {
            getSearchDeck = "C";
        }

        //ランクアップ演出
        if (result.gainLv > 0) {
            // Created only when a rank was gained, and placed under rankUpRoot on this panel's
            // layer so it renders with the panel.
            GameObject rankUpObj = Instantiate<GameObject>(rankUpPrefab);
            rankUpObj.transform.parent = rankUpRoot.transform;
            rankUpObj.transform.localPosition = Vector3.zero;
            rankUpObj.layer = gameObject.layer;
            rankUpAnim = rankUpObj.GetComponent<AnimationController>();
        }
    }

    /// <summary>
    /// Sets the start and end values of one gauge segment from the thresholds upExp[lvUpCnt] and
    /// upExp[lvUpCnt+1]. Example with upExp {100,200,350}, beforeExp 150, exp 250, gainLv 1: the
    /// first segment counts 100 down to 50, the remaining total 50 down to 0, and the bar from 0.5
    /// to 1 in 1 s. The next segment starts at 200 and counts the remaining total 150 down to 100,
    /// with the bar from 0 to 0.333 in 0.333 s.
    /// </summary>
    void SetExpAnimation(long beforeExp) {
        // Above rank 1, a starting experience of 0 freezes the gauge at zero with no duration.
        // This includes a rank-up whose threshold entry is 0.
        if (Rank > 1 && beforeExp == COUNTSTOP_RES_VALUE) {
            //カンスト時はゲージを動かさない
            startExp = 0;
            endExp = 0;
            startTotalExp = 0;
            endTotalExp = 0;
            startExpRate = 0;
            endExpRate = 0;
            expAnimationTime = endExpRate * normExpTime;
        } else {
            bool isRankUp = result.gainLv > lvUpCnt;
            long currentRankExp = result.upExp[lvUpCnt];
            long nextRankExp = result.upExp[lvUpCnt + 1];
            float rankExpRange = nextRankExp - currentRankExp;
            startExp = ExpNum;
            endExp = isRankUp ? startExp - (nextRankExp - beforeExp) : 0;
            startTotalExp = nextRankExp - beforeExp;
            endTotalExp = isRankUp ? 0 : nextRankExp - result.exp;
            startExpRate = (beforeExp - currentRankExp) / rankExpRange;
            endExpRate = isRankUp ? 1.0f : (result.exp - currentRankExp) / rankExpRange;
            expAnimationTime = isRankUp ? normExpTime : endExpRate * normExpTime;
        }
        ExpNum = startExp;
        ExpTotal = startTotalExp;
        ExpProgRate = startExpRate;
        // The segment timer starts at the current fill times normExpTime, for example 0.5 s for a
        // half-full bar.
        expAnimationTimer = normExpTime * ExpProgRate;
    }

    public void Hide(Action callback) {
    }

    /// <summary>
    /// Set by CancelExp and consumed by the next ExpAnimation frame.
    /// </summary>
    bool cancelExp = false;
	/// <summary>
	/// Marks the gauge as finished; ExpAnimation then waits for the rank-up animation before ending
	/// the phase.
	/// </summary>
	private bool isEndExpAnimation;

    //---------------------------------------------------------------
    void ReceiveMessageFromUFrame() {
        // Skips ahead in the current phase. Coin and CP jump to their final values and start the
        // next phase at once, without the Invoke delay, while experience only asks its current
        // segment to end.
        CancelAction[] cancels = new CancelAction[] {
            null,
            CancelCoin,
            CancelCp,
            CancelExp,
            null,
        };
        CancelAction cancel = cancels[(int)animState];
        if(cancel != null) {
            cancel();
        }
    }
    delegate void CancelAction();

    void CancelCoin() {
        StopCoinAnimation();
        StartCpAnimation();
    }

    void CancelCp() {
        StopCpAnimation();
        StartExpAnimation();
    }
 
    void CancelExp() {
        if(!cancelExp) {
            cancelExp = true;
        }
    }
   
    /// <summary>
    /// When tutorial 1400 is not cleared, shows it first and goes to the menu from its callback;
    /// otherwise goes to the menu at once.
    /// </summary>
    void GoToHome() {
        if(!TutorialManager.Instance.IsExtTutorialClear(1400)) {
            TutorialManager.Instance.ShowTutorial(1400, DoGoToHome);
        } else {
            DoGoToHome();
        }
    }
    
    void DoGoToHome() {
        rankUpAnim = null;
        helper.GoToMenu();
    }
};
