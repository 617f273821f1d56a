/*
 * Plays the full-screen cut-ins of a game session: result banners loaded as prefabs, turn banners
 * and an area counter animated by hand in Update, and assault, turn-skip and bonus cut-ins run by
 * child or spawned controllers. Callers pass a Type and a completion action to Show, which stores
 * the action in a single slot and dispatches to a play method. That method builds its prefab on
 * first use through BuildAnim and later triggers FinishCallBack, either when the animation ends or
 * after a fixed Invoke delay. Cache prebuilds the banners the current mode needs at Start, Hide
 * tears down what is showing, and ReceiveMessage reacts to tags sent by animations that have this
 * object attached as receiver.
 */
using UnityEngine;

public class GameCutInController : MonoBehaviour, IAnimationReceiver
{
    /// <summary>
    /// Members must stay in the same order as the funcs array in Show, because Show indexes that
    /// array by the enum's integer value. Inserting a member here without inserting its handler at
    /// the same position shifts every later cut-in to the wrong handler.
    /// </summary>
    public enum Type
    {
        GameStart,
        GameOver,
        GameClear,
        GameTurnLimitOver,
        BattleStart,
        BattleClear,
        BattleFailed,
        BattleIntruder,
        GvmStart,
        GvmClear,
        GvmFailed,
        GvmEscape,
        PlayerTurn,
        EnemyTurn,
        PlayerTurnSkip,
        EnemyTurnSkip,
        PlayerAssault,
        EnemyAssault,
        AreaMove,
        FriendBuff,
        ComboBonus,
        OverKill,
        MpStart,
        MpClear,
        MpFailed
    }

    /// <summary>
    /// Resources folder prefix for prefabs loaded by name. BuildAnimExec and BuildExec append the
    /// name, so "GameOver" becomes "Prefabs/Game/Anim/GameOver".
    /// </summary>
    protected string path = "Prefabs/Game/Anim/";

    // ターン表示
    public GameObject turnRoot;
    public GameObject turnPlayerObj;
    public GameObject turnEnemyObj;
    /// <summary>
    /// Sprite of whichever turn banner is showing. PlayPlayerTurn or PlayEnemyTurn sets it, and it
    /// is null until one of them runs, which SetTurnSpriteAlpha guards against.
    /// </summary>
    private tk2dCustomSprite turnSprite;
    public GameObject[] turnBackMs0bj;
    /// <summary>
    /// Filled in Start from turnBackMs0bj, index for index, and null until then.
    /// </summary>
    private tk2dSprite[] turnBackMs;

    /// <summary>
    /// Durations in seconds of the three turn phases: slide and fade in, hold, slide and fade out.
    /// Phases 0 and 2 move for their entry plus turnAnimationDelay, so each takes 0.18 s, while the
    /// hold takes 0.13 s.
    /// </summary>
    private readonly float[] turnAnimTime = new float[] { 0.08f, 0.13f, 0.08f };
    /// <summary>
    /// Lag of the second vertex pair's fade behind the first. StartTurn and the phase 1 to 2 switch
    /// set turnAnimationTimer2 to minus this value, so that timer reaches zero 0.1 s after the
    /// others.
    /// </summary>
    private readonly float turnAnimationDelay = 0.1f;
    /// <summary>
    /// Local x distance the banner slides; the sign is flipped for the enemy turn.
    /// </summary>
    private readonly float turnAnimMoveLen = 100;

    /// <summary>
    /// Phase index into turnAnimTime, from 0 to 2. It never passes 2 because phase 2 ends by
    /// clearing isTurnAnimation.
    /// </summary>
    private int turnAnimState = 0;
    private bool isTurnAnimation = false;
    private float turnAnimationTimer1 = 0f;
    private float turnAnimationTimer2 = 0f;
    /// <summary>
    /// turnAnimationTimer drives position and phase changes. turnAnimationTimer1 and
    /// turnAnimationTimer2 drive the alphas of the two vertex pairs and can be negative while their
    /// pair waits to start.
    /// </summary>
    private float turnAnimationTimer = 0f;

    // エリア表示
    public GameObject areaObj;
    private tk2dTextMesh areaText;
    /// <summary>
    /// Area phase durations: 0.2 s to scale down and fade in, 1.2 s hold, 0.3 s to scale up and
    /// fade out.
    /// </summary>
    private readonly float[] areaAnimTime = new float[] { 0.2f, 1.2f, 0.3f };
    private int areaAnimState = 0;
    // エリア表示
    private bool isAreaAnimation = false;
    private float areaAnimationTimer = 0f;
    /// <summary>
    /// Scale the text mesh had in Start. Every phase multiplies this value by a factor instead of
    /// compounding the current scale.
    /// </summary>
    private Vector3 areaDefScale;
    /// <summary>
    /// Multipliers of areaDefScale: the text enters at 1.4 times and grows to 2 times while fading
    /// out.
    /// </summary>
    private float areaStartScale = 1.4f;
    private float areaEndScale = 2f;

    // ゲームアニメ
    private AnimationController gameStartAnim = null;
    private AnimationController gameOverAnim = null;
    private AnimationController gameClearAnim = null;
    /// <summary>
    /// Kept as a plain GameObject because it may carry an EffectController instead of an
    /// AnimationController; Hide and ReceiveMessage check for both.
    /// </summary>
    private GameObject gameClearLightAnim = null;
    private AnimationController gameTurnLimitOverAnim = null;
    private AnimationController battleStartAnim = null;
    private AnimationController battleClearAnim = null;
    private AnimationController battleFailedAnim = null;
    private AnimationController battleIntruderAnim = null;
    private AnimationController gvmStartAnim = null;
    private AnimationController gvmClearAnim = null;
    private AnimationController gvmFailedAnim = null;
    private AnimationController gvmEscapeAnim = null;

    private AnimationController mpStartAnim = null;
    private AnimationController mpFailedAnim = null;
    private AnimationController mpClearAnim = null;

    /// <summary>
    /// Bonus cut-ins are destroyed after each play and by Hide, so BuildAnim instantiates a fresh
    /// copy each time.
    /// </summary>
    private GameObject friendBuffCutIn = null;
    private GameObject comboBonusCutIn = null;
    private GameObject overKillCutIn = null;

    private AssaultCutInController assaultCuntin = null;
    private TurnSkipCutInController turnSkipCutin = null;

    /// <summary>
    /// Single completion slot shared by every cut-in. A new Show, GameOverHide or
    /// GameTurnLimitOverHide overwrites a pending action, and FinishCallBack empties the slot
    /// before calling it.
    /// </summary>
    private System.Action finish;
    /// <summary>
    /// Mid-animation callback used only by the friend buff, combo bonus and over kill cut-ins,
    /// which clear it after one call.
    /// </summary>
    private System.Action onEvent;
    /// <summary>
    /// Set by ShowIntruderCutIn and run when an attached animation sends the "setIntruder" tag.
    /// </summary>
    private System.Action setIntruder;

    /// <summary>
    /// Chooses the slide direction, which vertex pair fades first and the back sprite colour. The
    /// turn play methods set it before calling SetAlphaTurnMs.
    /// </summary>
    private bool isPlayerTurn = false;

    /// <summary>
    /// Prebuilds the banners the current mode can show, so the first show needn't load them.
    /// Fortress dungeons get the Mp clear and failed banners in place of GameOver and GameClear,
    /// and multiplayer dungeons skip GameStart. Anything not built here is still built on demand,
    /// because every banner play method calls BuildAnim first.
    /// </summary>
    private void Cache()
    {
        if (GamePlayManager.IsDungeon)
        {
            if (!GamePlayManager.Instance.IsMpMode)
            {
                BuildAnim(Type.GameStart);
            }

            if (GamePlayManager.Instance.IsFortress)
            {
                BuildAnim(Type.MpClear);
                BuildAnim(Type.MpFailed);
            }
            else
            {
                BuildAnim(Type.GameOver);
                BuildAnim(Type.GameClear);
            }

            if (GamePlayManager.Instance.IsTech)
            {
                BuildAnim(Type.GameTurnLimitOver);
            }
        }

        if (GamePlayManager.IsBattle)
        {
            BuildAnim(Type.BattleStart);
            BuildAnim(Type.BattleClear);
            BuildAnim(Type.BattleFailed);
        }

        if (GamePlayManager.IsGVM)
        {
            BuildAnim(Type.GvmStart);
            BuildAnim(Type.GvmClear);
            BuildAnim(Type.GvmFailed);
            BuildAnim(Type.GvmEscape);
        }
    }

    /// <summary>
    /// The child controllers are found once here. The assault and turn-skip cases call into them
    /// with no null check, so these controllers must exist below this object.
    /// </summary>
    private void Awake()
    {
        assaultCuntin = gameObject.GetComponentInChildren<AssaultCutInController>();
        turnSkipCutin = gameObject.GetComponentInChildren<TurnSkipCutInController>();
    }

    /// <summary>
    /// Cache runs before the area and turn setup. areaDefScale must be read before PlayAreaMove
    /// ever scales the text, and the turn objects start hidden until a turn cut-in enables them.
    /// </summary>
    private void Start()
    {
        Cache();

        areaText = areaObj.GetComponent<tk2dTextMesh>();
        areaDefScale = areaText.scale;
        areaObj.SetActive(false);
        turnBackMs = new tk2dSprite[turnBackMs0bj.Length];
        int i = 0;
        foreach (var sprite in turnBackMs0bj)
        {
            turnBackMs[i] = sprite.GetComponent<tk2dSprite>();
            ++i;
        }
        turnPlayerObj.SetActive(false);
        turnEnemyObj.SetActive(false);
        turnRoot.SetActive(false);
    }

    /// <summary>
    /// Both hand-driven animations advance each frame independently, so a turn banner and the area
    /// text can run at the same time.
    /// </summary>
    private void Update()
    {
        var deltaTime = Time.deltaTime;
        TurnAnimation(deltaTime);
        AreaAnimation(deltaTime);
    }

    /// <summary>
    /// Three-phase state machine for the turn banner. Phase 0 eases the position from
    /// turnAnimMoveLen to 0 with a sine over 0.18 s while the two vertex pairs fade in, the second
    /// 0.1 s behind the first. Phase 1 holds for 0.13 s. Phase 2 eases out with a cosine toward
    /// -turnAnimMoveLen and fades both pairs, then hides turnRoot and calls FinishCallBack.
    /// </summary>
    private void TurnAnimation(float deltaTime)
    {
        if (!isTurnAnimation)
        {
            return;
        }

        // The fade length per phase is 0.08 s in phases 0 and 2. Position uses timeLimit2 instead,
        // which adds the delay so the motion lasts until the lagging pair has finished fading.
        var timeLimit = turnAnimTime[turnAnimState];
        turnAnimationTimer1 += deltaTime;
        turnAnimationTimer2 += deltaTime;
        turnAnimationTimer += deltaTime;

        if (turnAnimState == 0)
        {
            float alpha1 = 0f;
            float alpha2 = 0f;
            var timeLimit2 = turnAnimTime[turnAnimState] + turnAnimationDelay;
            float back = 0f;

            if (turnAnimationTimer < timeLimit2)
            {
                // Quarter-sine ease from 0 to 1. At turnAnimationTimer 0.09 of 0.18, back is
                // sin(45°) ≈ 0.707, so pos = 100 − 100 × 0.707 ≈ 29.
                back = Mathf.Sin(90f * turnAnimationTimer / timeLimit2 * Mathf.Deg2Rad);
                var pos = Mathf.Lerp(turnAnimMoveLen, 0f, back);

                if (!isPlayerTurn)
                {
                    pos *= -1;
                }

                turnSprite.gameObject.transform.localPosition = new Vector3(pos, 0f, 0f);

                // A negative timer means this pair has not started yet. With timer2 starting at
                // −0.1, at 0.05 s alpha1 is sin(90 × 0.05 / 0.08)° ≈ 0.83 while alpha2 is still 0.
                if (turnAnimationTimer1 < 0f)
                {
                    alpha1 = 0f;
                }
                else
                {
                    alpha1 = (turnAnimationTimer1 < timeLimit) ? (Mathf.Sin(90f * turnAnimationTimer1 / timeLimit * Mathf.Deg2Rad)) : 1f;
                }

                if (turnAnimationTimer2 < 0f)
                {
                    alpha2 = 0f;
                }
                else
                {
                    alpha2 = (turnAnimationTimer2 < timeLimit) ? (Mathf.Sin(90f * turnAnimationTimer2 / timeLimit * Mathf.Deg2Rad)) : 1f;
                }
            }
            else
            {
                // The phase end snaps everything to its final values, so a large frame step can't
                // leave the banner short of zero or partly transparent. All three timers reset to
                // 0 for the hold.
                turnSprite.gameObject.transform.localPosition = Vector3.zero;
                turnAnimationTimer = 0f;
                turnAnimationTimer1 = 0f;
                turnAnimationTimer2 = 0f;
                ++turnAnimState;
                alpha1 = 1f;
                alpha2 = 1f;
                back = 1f;
            }

            // The enemy banner swaps which vertex pair leads, mirroring the fade to match its
            // mirrored slide.
            if (isPlayerTurn)
            {
                SetTurnSpriteAlpha(alpha1, alpha2);
            }
            else
            {
                SetTurnSpriteAlpha(alpha2, alpha1);
            }

            // The back sprites follow the position ease and reach at most 0.8 alpha.
            SetAlphaTurnMs(Mathf.Lerp(0f, 0.8f, back));
        }
        else if (turnAnimState == 1)
        {
            // Hold phase: only the timers advance. On leaving it, timer2 is set negative again so
            // the fade-out is staggered the same way as the fade-in.
            if (turnAnimationTimer > timeLimit)
            {
                turnAnimationTimer = 0f;
                turnAnimationTimer1 = 0f;
                turnAnimationTimer2 = -turnAnimationDelay;
                ++turnAnimState;
            }
        }
        else
        {
            float alpha1 = 0f;
            float alpha2 = 0f;
            bool finishAnim = false;
            var timeLimit2 = turnAnimTime[turnAnimState] + turnAnimationDelay;
            float back = 0f;

            if (turnAnimationTimer < timeLimit2)
            {
                // The cosine runs back from 1 to 0, so pos moves from 0 toward −100 for the player
                // or +100 for the enemy, the side opposite to where the banner entered.
                back = Mathf.Cos(90f * turnAnimationTimer / timeLimit2 * Mathf.Deg2Rad);
                var pos = Mathf.Lerp(-turnAnimMoveLen, 0f, back);

                if (!isPlayerTurn)
                {
                    pos *= -1;
                }

                turnSprite.gameObject.transform.localPosition = new Vector3(pos, 0f, 0f);

                // A pair that hasn't started fading out stays fully opaque.
                if (turnAnimationTimer1 < 0f)
                {
                    alpha1 = 1f;
                }
                else
                {
                    alpha1 = (turnAnimationTimer1 < timeLimit) ? (Mathf.Cos(90f * turnAnimationTimer1 / timeLimit * Mathf.Deg2Rad)) : 0f;
                }

                if (turnAnimationTimer2 < 0f)
                {
                    alpha2 = 1f;
                }
                else
                {
                    alpha2 = (turnAnimationTimer2 < timeLimit) ? (Mathf.Cos(90f * turnAnimationTimer2 / timeLimit * Mathf.Deg2Rad)) : 0f;
                }
            }
            else
            {
                // On completion the banner is left at zero position and fully transparent, and
                // clearing isTurnAnimation stops further updates. The finish callback runs after
                // turnRoot is hidden.
                turnSprite.gameObject.transform.localPosition = Vector3.zero;
                alpha1 = 0f;
                alpha2 = 0f;
                finishAnim = true;
                isTurnAnimation = false;
            }

            if (isPlayerTurn)
            {
                SetTurnSpriteAlpha(alpha1, alpha2);
            }
            else
            {
                SetTurnSpriteAlpha(alpha2, alpha1);
            }
            SetAlphaTurnMs(Mathf.Lerp(0f, 0.8f, back));

            if (finishAnim)
            {
                turnRoot.SetActive(false);
                FinishCallBack();
            }
        }
    }

    /// <summary>
    /// Vertices 0 and 2 take alpha1, and vertices 1 and 3 take alpha2. Color.white times a factor
    /// scales all four channels, so the colour darkens as well as fades. Commit pushes the new
    /// colours to the mesh.
    /// </summary>
    private void SetTurnSpriteAlpha(float alpha1, float alpha2)
    {
        if (turnSprite == null)
        {
            return;
        }
        var colors = new Color[]
        {
            Color.white * alpha1,
            Color.white * alpha2,
            Color.white * alpha1,
            Color.white * alpha2,
        };
        turnSprite.quadVertexColors = colors;
        turnSprite.Commit();
    }

    /// <summary>
    /// Three-phase state machine for the area text, advanced only while PlayAreaMove has set
    /// isAreaAnimation. Phase 0 shrinks the text from 1.4 to 1 times the base scale while alpha
    /// rises, phase 1 holds, and phase 2 grows it toward 2 times while alpha falls. The end leaves
    /// the text transparent at base scale, with areaObj still active.
    /// </summary>
    private void AreaAnimation(float deltaTime)
    {
        if (!isAreaAnimation)
        {
            return;
        }

        var timeLimit = areaAnimTime[areaAnimState];
        areaAnimationTimer += deltaTime;

        if (areaAnimState == 0)
        {
            if (areaAnimationTimer < timeLimit)
            {
                // Example at 0.1 s of 0.2: sin(45°) ≈ 0.707, so scale = 1.4 − 0.4 × 0.707 ≈ 1.12
                // and alpha ≈ 0.707.
                var sin = Mathf.Sin(90f * areaAnimationTimer / timeLimit * Mathf.Deg2Rad);
                var scale = Mathf.Lerp(areaStartScale, 1f, sin);
                areaText.color = new Color(1f, 1f, 1f, sin);
                areaText.scale = areaDefScale * scale;
                areaText.Commit();
            }
            else
            {
                areaText.color = Color.white;
                areaText.scale = areaDefScale;
                areaText.Commit();
                areaAnimationTimer = 0f;
                ++areaAnimState;
            }
        }
        else if (areaAnimState == 1)
        {
            if (areaAnimationTimer > timeLimit)
            {
                areaAnimationTimer = 0f;
                ++areaAnimState;
            }
        }
        else
        {
            if (areaAnimationTimer < timeLimit)
            {
                // Same ease as phase 0 but inverted: at 0.15 s of 0.3, scale is about 1.71 and
                // alpha about 0.29.
                var sin = Mathf.Sin(90f * areaAnimationTimer / timeLimit * Mathf.Deg2Rad);
                var scale = Mathf.Lerp(1f, areaEndScale, sin);
                areaText.color = new Color(1f, 1f, 1f, 1f - sin);
                areaText.scale = areaDefScale * scale;
                areaText.Commit();
            }
            else
            {
                areaText.color = new Color(1f, 1f, 1f, 0f);
                areaText.scale = areaDefScale;
                areaText.Commit();
                isAreaAnimation = false;
            }
        }
    }

    /// <summary>
    /// Stores the callbacks and dispatches by enum value to the matching play method. The finish
    /// action m runs once when that cut-in ends, and _onEvent is used only by the three bonus
    /// cut-ins. A value outside the enum range makes the array index throw.
    /// </summary>
    public void Show(Type type, System.Action m, System.Action _onEvent = null)
    {
        finish = m;
        onEvent = _onEvent;

        // This order must match Type, member for member.
        var funcs = new System.Action[]
        {
            PlayGameStart,
            PlayGameOver,
            PlayGameClear,
            PlayGameTurnLimitOver,
            PlayBattleStart,
            PlayBattleClear,
            PlayBattleFailed,
            PlayBattleIntruder,
            PlayGvmStart,
            PlayGvmClear,
            PlayGvmFailed,
            PlayGvmEscape,
            PlayPlayerTurn,
            PlayEnemyTurn,
            StartPlayerTurnSkip,
            StartEnemyTurnSkip,
            StartPlayerAssault,
            StartEnemyAssault,
            PlayAreaMove,
            PlayFriendBuff,
            PlayComboBonus,
            PlayStartOverKill,
            PlayMpStart,
            PlayMpClear,
            PlayMpFailed,
        };

        var func = funcs[(int)type];
        if (func != null)
        {
            func();
        }
    }

    /// <summary>
    /// Stops and disables every cached banner that the checks below name. The game clear light is
    /// stopped through whichever controller it carries. The bonus cut-ins are destroyed and their
    /// fields nulled, so the next show rebuilds them; the other banner objects stay cached.
    /// </summary>
    public void Hide()
    {
        if (gameStartAnim != null)
        {
            gameStartAnim.StopToDisable();
        }
        if (gameOverAnim != null)
        {
            gameOverAnim.StopToDisable();
        }
        if (gameClearAnim != null)
        {
            gameClearAnim.StopToDisable();
        }
        if (gameClearLightAnim != null)
        {
            var effectController = gameClearLightAnim.GetComponent<EffectController>();
            if (effectController != null)
            {
                effectController.Stop();
            }
            else
            {
                var animationController = gameClearLightAnim.GetComponent<AnimationController>();
                if (animationController != null)
                {
                    animationController.StopToDisable();
                }
            }
        }
        if (gameTurnLimitOverAnim != null)
        {
            gameTurnLimitOverAnim.StopToDisable();
        }
        if (battleStartAnim != null)
        {
            battleStartAnim.StopToDisable();
        }
        if (battleClearAnim != null)
        {
            battleClearAnim.StopToDisable();
        }
        if (battleFailedAnim != null)
        {
            battleFailedAnim.StopToDisable();
        }
        if (battleIntruderAnim != null)
        {
            battleIntruderAnim.StopToDisable();
        }
        if (gvmStartAnim != null)
        {
            gvmStartAnim.StopToDisable();
        }
        if (gvmClearAnim != null)
        {
            gvmClearAnim.StopToDisable();
        }
        if (gvmFailedAnim != null)
        {
            gvmFailedAnim.StopToDisable();
        }
        if (gvmEscapeAnim != null)
        {
            gvmEscapeAnim.StopToDisable();
        }
        if (friendBuffCutIn != null)
        {
            Destroy(friendBuffCutIn);
            friendBuffCutIn = null;
        }
        if (comboBonusCutIn != null)
        {
            Destroy(comboBonusCutIn);
            comboBonusCutIn = null;
        }
        if (overKillCutIn != null)
        {
            Destroy(overKillCutIn);
            overKillCutIn = null;
        }
    }

    /// <summary>
    /// Plays one of two exit clips on the game over banner and calls m when the clip finishes.
    /// gameOverAnim must already exist, built either by Cache or by PlayGameOver.
    /// </summary>
    public void GameOverHide(bool isContinue, System.Action m)
    {
        finish = m;
        if (isContinue)
        {
            gameOverAnim.PlayToDisable("gameover_out02", FinishCallBack);
        }
        else
        {
            gameOverAnim.PlayToDisable("gameover_out01", FinishCallBack);
        }
    }

    /// <summary>
    /// Same pattern for the turn limit banner, which must already have been built by Cache or
    /// PlayGameTurnLimitOver.
    /// </summary>
    public void GameTurnLimitOverHide(bool isContinue, System.Action m)
    {
        finish = m;
        if (isContinue)
        {
            gameTurnLimitOverAnim.PlayToDisable("turnover_out2", FinishCallBack);
        }
        else
        {
            gameTurnLimitOverAnim.PlayToDisable("turnover_out1", FinishCallBack);
        }
    }

    /// <summary>
    /// Spawns the given prefab as a one-off banner under this object. Attaching this object as
    /// receiver lets the banner's "setIntruder" tag call _setIntruder, and its sounds go through
    /// SoundManager. m is passed directly as the completion rather than through the finish slot.
    /// The instance isn't kept in a field, so Hide does not reach it.
    /// </summary>
    public void ShowIntruderCutIn(GameObject pfb, System.Action m, System.Action _setIntruder = null)
    {
        setIntruder = _setIntruder;
        var obj = GameObject.Instantiate(pfb);
        var animController = BuildAnimExec(obj, Vector3.zero);
        animController.AttachReceiver(this);
        animController.AttachSePlayer((se) => { SoundManager.Instance.PlayOneShot(se); });
        animController.PlayToDisable(string.Empty, m);
    }

    /// <summary>
    /// Shows only the player banner, caches its sprite for TurnAnimation and restarts the turn
    /// state machine. isPlayerTurn is set before SetAlphaTurnMs because that method picks the back
    /// colour from it.
    /// </summary>
    private void PlayPlayerTurn()
    {
        if (!turnRoot.activeSelf)
        {
            turnRoot.SetActive(true);
        }
        if (!turnPlayerObj.activeSelf)
        {
            turnPlayerObj.SetActive(true);
        }
        if (turnEnemyObj.activeSelf)
        {
            turnEnemyObj.SetActive(false);
        }
        isPlayerTurn = true;
        turnSprite = turnPlayerObj.GetComponent<tk2dCustomSprite>();
        SetAlphaTurnMs(0f);
        StartTurn();
    }

    /// <summary>
    /// Mirror of PlayPlayerTurn for the enemy banner.
    /// </summary>
    private void PlayEnemyTurn()
    {
        if (!turnRoot.activeSelf)
        {
            turnRoot.SetActive(true);
        }
        if (turnPlayerObj.activeSelf)
        {
            turnPlayerObj.SetActive(false);
        }
        if (!turnEnemyObj.activeSelf)
        {
            turnEnemyObj.SetActive(true);
        }
        isPlayerTurn = false;
        turnSprite = turnEnemyObj.GetComponent<tk2dCustomSprite>();
        SetAlphaTurnMs(0f);
        StartTurn();
    }

    /// <summary>
    /// Applies one alpha to every back sprite, keeping the RGB of entry 0 for the player turn or
    /// entry 1 for the enemy turn. It does nothing before Start has filled turnBackMs.
    /// </summary>
    private void SetAlphaTurnMs(float alpha)
    {
        if (turnBackMs == null)
        {
            return;
        }

        var colors = new Color[]
        {
            new Color(0f, 54f / 255f, 255f / 255f),
            new Color(244f / 255f, 46f / 255f, 0f),
        };

        var color = colors[isPlayerTurn ? 0 : 1];

        foreach (var sprite in turnBackMs)
        {
            sprite.color = new Color(color.r, color.g, color.b, alpha);
        }
    }

    /// <summary>
    /// The text shows the one-based area index over the area count: AreaIndex 2 with AreaNum 5
    /// gives "AREA 3/5" through UnityUtility.NumString. The text starts invisible at 1.4 times
    /// scale, matching the first frame of phase 0. Calling this mid-animation resets the state
    /// machine.
    /// </summary>
    private void PlayAreaMove()
    {
        if (!areaObj.activeSelf)
        {
            areaObj.SetActive(true);
        }
        areaText.text = string.Format("AREA {0}/{1}", UnityUtility.NumString(GamePlayManager.Instance.AreaIndex + 1), UnityUtility.NumString(GamePlayManager.Instance.AreaNum));
        areaText.color = new Color(1f, 1f, 1f, 0f);
        areaText.scale = areaDefScale * areaStartScale;
        areaText.Commit();
        areaAnimationTimer = 0f;
        areaAnimState = 0;
        isAreaAnimation = true;
    }

    /// <summary>
    /// Starting with both pairs transparent and timer2 at −0.1 gives the staggered fade. Calling
    /// this mid-animation jumps straight back to phase 0.
    /// </summary>
    private void StartTurn()
    {
        SetTurnSpriteAlpha(0f, 0f);
        turnAnimationTimer = 0f;
        turnAnimationTimer1 = 0f;
        turnAnimationTimer2 = -turnAnimationDelay;
        turnAnimState = 0;
        isTurnAnimation = true;
    }

    /// <summary>
    /// Assault and turn-skip cut-ins are handled by child controllers, which receive FinishCallBack
    /// as their completion action.
    /// </summary>
    private void StartPlayerAssault()
    {
        assaultCuntin.Show(GameUtility.UnitStand.Player, FinishCallBack);
    }

    private void StartEnemyAssault()
    {
        assaultCuntin.Show(GameUtility.UnitStand.Enemy, FinishCallBack);
    }

    private void StartPlayerTurnSkip()
    {
        turnSkipCutin.Show(GameUtility.UnitStand.Player, FinishCallBack);
    }

    private void StartEnemyTurnSkip()
    {
        turnSkipCutin.Show(GameUtility.UnitStand.Enemy, FinishCallBack);
    }

    /// <summary>
    /// PlayToDisable with a null clip name; FinishCallBack is passed as its completion.
    /// </summary>
    private void PlayGameStart()
    {
        BuildAnim(Type.GameStart);

        gameStartAnim.PlayToDisable(null, FinishCallBack);
    }

    /// <summary>
    /// Plays the entry clip and queues the idle loop, so the banner stays up. The finish callback
    /// fires on a fixed 1.2 s timer rather than at clip end, and the banner is taken down later by
    /// GameOverHide or Hide.
    /// </summary>
    private void PlayGameOver()
    {
        BuildAnim(Type.GameOver);

        gameOverAnim.Play("gameover_in", null);
        gameOverAnim.PushAnim("gameover_idle");

        Invoke("FinishCallBack", 1.2f);
    }

    /// <summary>
    /// Sound comes from the animation's own SE through SoundManager or, when it has none, from the
    /// static game clear SE played at once. With a "clear_in" clip the banner enters and idles;
    /// otherwise it plays once and disables itself. The finish callback always fires after 2 s,
    /// even if gameClearAnim is null.
    /// </summary>
    private void PlayGameClear()
    {
        BuildAnim(Type.GameClear);

        if (gameClearAnim != null)
        {
            if (gameClearAnim.SE != null)
            {
                gameClearAnim.AttachSePlayer((se) => { SoundManager.Instance.PlayOneShot(se); });
            }
            else
            {
                SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.GameClear));
            }


            if (gameClearAnim.HasAnimationClip("clear_in"))
            {
                gameClearAnim.Play("clear_in", null);
                gameClearAnim.PushAnim("clear_idle");
            }
            else
            {
                gameClearAnim.PlayToDisable(null, null);
            }
        }

        Invoke("FinishCallBack", 2f);
    }

    /// <summary>
    /// Plays the entry clip only; the banner stays until GameTurnLimitOverHide plays an exit clip.
    /// Finish fires on a 1.2 s timer.
    /// </summary>
    private void PlayGameTurnLimitOver()
    {
        BuildAnim(Type.GameTurnLimitOver);

        gameTurnLimitOverAnim.Play("turnover_in", null);

        Invoke("FinishCallBack", 1.2f);
    }

    private void PlayBattleStart()
    {
        BuildAnim(Type.BattleStart);
        battleStartAnim.PlayToDisable("battlestart", FinishCallBack);
    }

    /// <summary>
    /// The clear, failed and escape banners use Play without disabling, so they stay on screen
    /// until Hide. Finish fires after 2 s.
    /// </summary>
    private void PlayBattleClear()
    {
        BuildAnim(Type.BattleClear);

        battleClearAnim.Play("win");
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.GameClear));

        Invoke("FinishCallBack", 2f);
    }

    private void PlayBattleFailed()
    {
        BuildAnim(Type.BattleFailed);

        battleFailedAnim.Play("lose");

        Invoke("FinishCallBack", 2f);
    }

    /// <summary>
    /// Self-disabling clip whose end runs the finish callback.
    /// </summary>
    private void PlayBattleIntruder()
    {
        BuildAnim(Type.BattleIntruder);

        battleIntruderAnim.PlayToDisable("shinandai", FinishCallBack);
    }

    private void PlayGvmStart()
    {
        BuildAnim(Type.GvmStart);
        gvmStartAnim.PlayToDisable("gvmstart", FinishCallBack);
    }

    private void PlayGvmClear()
    {
        BuildAnim(Type.GvmClear);

        gvmClearAnim.Play("gvmsuccess");
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.GameClear));

        Invoke("FinishCallBack", 2f);
    }

    private void PlayGvmFailed()
    {
        BuildAnim(Type.GvmFailed);

        gvmFailedAnim.Play("gvmfail");

        Invoke("FinishCallBack", 2f);
    }

    private void PlayGvmEscape()
    {
        BuildAnim(Type.GvmEscape);

        gvmEscapeAnim.Play("gvmescape");

        Invoke("FinishCallBack", 2f);
    }

    /// <summary>
    /// The first callback runs the caller's onEvent at most once, at the cut-in's event point. The
    /// second destroys the instance, clears the field so BuildAnim makes a new one next time, and
    /// then completes through FinishCallBack.
    /// </summary>
    private void PlayFriendBuff()
    {
        BuildAnim(Type.FriendBuff);

        var controller = friendBuffCutIn.GetComponent<FriendBuffCutInController>();
        controller.Play(
            () => { if (onEvent != null) { onEvent(); onEvent = null; } },
            () => { Destroy(friendBuffCutIn); friendBuffCutIn = null; FinishCallBack(); }
        );
    }

    /// <summary>
    /// Same two-callback pattern as PlayFriendBuff.
    /// </summary>
    private void PlayComboBonus()
    {
        BuildAnim(Type.ComboBonus);

        var controller = comboBonusCutIn.GetComponent<ComboBonusCutInController>();
        controller.Play(
            () => { if (onEvent != null) { onEvent(); onEvent = null; } },
            () => { Destroy(comboBonusCutIn); comboBonusCutIn = null; FinishCallBack(); }
        );
    }

    private void PlayStartOverKill()
    {
        BuildAnim(Type.OverKill);

        var controller = overKillCutIn.GetComponent<OverKillCutInController>();
        controller.Play(
            () => { if (onEvent != null) { onEvent(); onEvent = null; } },
            () => { Destroy(overKillCutIn); overKillCutIn = null; FinishCallBack(); }
        );
    }

    /// <summary>
    /// Cache never prebuilds MpStart, so the first show loads it here.
    /// </summary>
    private void PlayMpStart()
    {
        BuildAnim(Type.MpStart);

        mpStartAnim.PlayToDisable(null, FinishCallBack);
    }

    /// <summary>
    /// Plays the default clip; finish fires on a 2 s timer.
    /// </summary>
    private void PlayMpFailed()
    {
        BuildAnim(Type.MpFailed);

        mpFailedAnim.Play();

        Invoke("FinishCallBack", 2f);
    }

    private void PlayMpClear()
    {
        BuildAnim(Type.MpClear);

        mpClearAnim.Play();
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.GameClear));

        Invoke("FinishCallBack", 2f);
    }

    /// <summary>
    /// Clears the slot before calling, so a timer and an animation end can't both run the same
    /// action. A Show issued from inside the callback also keeps its new action instead of having
    /// it wiped afterwards.
    /// </summary>
    private void FinishCallBack()
    {
        var func = finish;
        finish = null;
        if (func != null)
        {
            func();
        }
    }

    /// <summary>
    /// Each case builds its object only while the field is null, so play methods can call this
    /// every time. Types with no case (turns, turn skips, assaults and area move) do nothing here.
    /// </summary>
    private void BuildAnim(Type type)
    {
        switch (type)
        {
            case Type.GameStart:
                if (gameStartAnim == null)
                {
                    gameStartAnim = BuildAnimExec(GameFactory.Instance.CreateGameStart(), Vector3.zero);
                }
                break;

            case Type.GameOver:
                if (gameOverAnim == null)
                {
                    gameOverAnim = BuildAnimExec("GameOver", Vector3.zero);
                }
                break;

            // The clear banner gets this object as receiver so its "clearlight_in" tag can start
            // the light. The light is built alongside the banner and left inactive.
            case Type.GameClear:
                if (gameClearAnim == null)
                {
                    gameClearAnim = BuildAnimExec(GameFactory.Instance.CreateGameClear(), new Vector3(0f, 0f, -1f));
                    gameClearAnim.AttachReceiver(this);
                }
                if (gameClearLightAnim == null)
                {
                    gameClearLightAnim = BuildAnimExecObj(GameFactory.Instance.CreateGameClearLight(), Vector3.zero);
                    gameClearLightAnim.SetActive(false);
                }
                break;

            case Type.GameTurnLimitOver:
                if (gameTurnLimitOverAnim == null)
                {
                    gameTurnLimitOverAnim = BuildAnimExec("GameTurnLimitOver", Vector3.zero);
                }
                break;

            case Type.BattleStart:
                if (battleStartAnim == null)
                {
                    battleStartAnim = BuildAnimExec("BattleStart", Vector3.zero);
                }
                break;

            case Type.BattleClear:
                if (battleClearAnim == null)
                {
                    battleClearAnim = BuildAnimExec("BattleClear", Vector3.zero);
                }
                break;

            case Type.BattleFailed:
                if (battleFailedAnim == null)
                {
                    battleFailedAnim = BuildAnimExec("BattleFailed", Vector3.zero);
                }
                break;

            case Type.BattleIntruder:
                if (battleIntruderAnim == null)
                {
                    battleIntruderAnim = BuildAnimExec("BattleIntruder", Vector3.zero);
                }
                break;

            case Type.GvmStart:
                if (gvmStartAnim == null)
                {
                    gvmStartAnim = BuildAnimExec("GvmStart", Vector3.zero);
                }
                break;

            case Type.GvmClear:
                if (gvmClearAnim == null)
                {
                    gvmClearAnim = BuildAnimExec("GvmClear", Vector3.zero);
                }
                break;

            case Type.GvmFailed:
                if (gvmFailedAnim == null)
                {
                    gvmFailedAnim = BuildAnimExec("GvmFailed", Vector3.zero);
                }
                break;

            case Type.GvmEscape:
                if (gvmEscapeAnim == null)
                {
                    gvmEscapeAnim = BuildAnimExec("GvmEscape", Vector3.zero);
                }
                break;

            case Type.FriendBuff:
                if (friendBuffCutIn == null)
                {
                    friendBuffCutIn = BuildExec("FriendBuffCutIn", Vector3.zero);
                }
                break;

            case Type.ComboBonus:
                if (comboBonusCutIn == null)
                {
                    comboBonusCutIn = BuildExec("ComboBonusCutIn", Vector3.zero);
                }
                break;

            case Type.OverKill:
                if (overKillCutIn == null)
                {
                    overKillCutIn = BuildExec("OverKillCutIn", Vector3.zero);
                }
                break;

            case Type.MpStart:
                if (mpStartAnim == null)
                {
                    mpStartAnim = BuildAnimExec("MpStart", Vector3.zero);
                }
                break;

            case Type.MpFailed:
                if (mpFailedAnim == null)
                {
                    mpFailedAnim = BuildAnimExec("MpFailed", Vector3.zero);
                }
                break;

            case Type.MpClear:
                if (mpClearAnim == null)
                {
                    mpClearAnim = BuildAnimExec("MpClear", Vector3.zero);
                }
                break;
        }
    }

    /// <summary>
    /// Loads the named prefab from the path folder and hands it to the GameObject overload.
    /// </summary>
    private AnimationController BuildAnimExec(string pName, Vector3 pos)
    {
        var obj = Instantiate(Resources.Load(path + pName)) as GameObject;
        return BuildAnimExec(obj, pos);
    }

    /// <summary>
    /// Parents the object under this one at the given local position, copies this object's layer to
    /// the whole hierarchy, and guarantees an AnimationController by adding one if the prefab lacks
    /// it. The object is returned deactivated.
    /// </summary>
    private AnimationController BuildAnimExec(GameObject obj, Vector3 pos)
    {
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = pos;

        GameUtility.ChangeLayersRecursively(obj, gameObject.layer);

        var animController = obj.GetComponent<AnimationController>();
        if (animController == null)
        {
            animController = obj.AddComponent<AnimationController>();
        }
        UnityUtility.Deactive(obj);

        return animController;
    }

    /// <summary>
    /// Same setup as BuildAnimExec, but returns the GameObject and adds an AnimationController only
    /// when there is no EffectController, so one of the two is present for Hide and ReceiveMessage.
    /// </summary>
    private GameObject BuildAnimExecObj(GameObject obj, Vector3 pos)
    {
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = pos;

        GameUtility.ChangeLayersRecursively(obj, gameObject.layer);

        var effectController = obj.GetComponent<EffectController>();
        if (effectController == null)
        {
            var animController = obj.GetComponent<AnimationController>();
            if (animController == null)
            {
                animController = obj.AddComponent<AnimationController>();
            }
        }
        UnityUtility.Deactive(obj);

        return obj;
    }

    /// <summary>
    /// Only instantiates and parents the prefab: there is no layer change, no added controller and
    /// no deactivation. Callers fetch their own controller component from the result.
    /// </summary>
    private GameObject BuildExec(string pName, Vector3 pos)
    {
        var obj = Instantiate(Resources.Load(path + pName)) as GameObject;
        obj.transform.parent = gameObject.transform;
        obj.transform.localPosition = pos;

        return obj;
    }

    #region IAnimationReceiver

    /// <summary>
    /// Handles tags sent by animations that have this object attached as receiver: the game clear
    /// banner and intruder cut-ins. Tags other than the two checked below are ignored.
    /// </summary>
    public void ReceiveMessage(AnimationController subject, string tag)
    {
        if (tag == "clearlight_in")
        {
            if (gameClearLightAnim != null)
            {
                var effectController = gameClearLightAnim.GetComponent<EffectController>();
                if (effectController != null)
                {
                    // An effect-based light is activated, played and given a one-shot of its
                    // AudioSource clip through SoundManager. Otherwise the light's
                    // AnimationController plays once and disables itself.
                    UnityUtility.Active(gameClearLightAnim);
                    effectController.Play();
                    var source = gameClearLightAnim.GetComponent<AudioSource>();
                    if (source != null && source.clip != null)
                    {
                        SoundManager.Instance.PlayOneShot(source.clip);
                    }
                }
                else
                {
                    var animationController = gameClearLightAnim.GetComponent<AnimationController>();
                    if (animationController != null)
                    {
                        animationController.PlayToDisable(null, null);
                    }
                }
            }
        }

        // Runs the callback stored by ShowIntruderCutIn. The callback is not cleared, so repeated
        // tags run it again.
        if (tag == "setIntruder")
        {
            if (setIntruder != null)
            {
                setIntruder();
            }
        }
    }

    #endregion IAnimationReceiver
}
