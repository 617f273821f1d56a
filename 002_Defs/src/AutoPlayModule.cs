/*
 * Drives the on-screen auto-play toggle. A tap, gated by canTouch, plays a short scale pop and a
 * sound, then flips between two displays: a looping two-mark sweep when auto-play is on, and a
 * still indicator when it is off. Awake registers the shared Instance, caches the mark sprites and
 * calls Initialize. Initialize disables the whole control during a tutorial or challenge, and
 * otherwise restores the saved on/off state. isPlayAnim is the live toggle, but isAutoPlaying only
 * follows it when OnSyncFlags copies it across; OnSave writes the toggle back to SaveManager.
 * Pause freezes the animations, and OnLock and the skill-window calls block taps, all without
 * changing the toggle.
 */
using UnityEngine;

public class AutoPlayModule : MonoBehaviour {
    [System.Serializable]
    public static class Settings {
        /// <summary>
        /// Length in seconds of the tap pop; UpdatePop runs one half sine of extra scale across it.
        /// </summary>
        public const float POP_SEC = 0.3f;
        /// <summary>
        /// Period of the sweep loop; currentTime wraps back to 0 at this value.
        /// </summary>
        public const float LOOP_SEC = 1.0f;
        /// <summary>
        /// During each loop mark 0 slides from START_X to 0 and mark 1 from 0 to END_X, so together
        /// they cover -20 to 20 in local x.
        /// </summary>
        public const float START_X = -20.0f;
        public const float END_X = 20.0f;
        public const float MARK_Y = 23.0f;
        public const float MARK_Z = 0.0f;
        /// <summary>
        /// Peak extra scale of the pop: at its midpoint the control is drawn at 1 + 1 = 2 times its
        /// size.
        /// </summary>
        public const float POP_ADDED_SCALE = 1.0f;
        /// <summary>
        /// Alpha 0, so a mark that OnReset sets to this colour is invisible until UpdatePlay
        /// overwrites its alpha.
        /// </summary>
        public static readonly Color32 START_COLOR = new Color32(255, 246, 000, 000);
        public static readonly Color32 CENTER_COLOR = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Colour of the still mark and the label while auto-play is off; OnPlay replaces the label
        /// colour with CENTER_COLOR.
        /// </summary>
        public static readonly Color32 PAUSE_COLOR = new Color32(183, 144, 033, 255);
    }
    //  ============================================================================
    public       static   AutoPlayModule  Instance { get { return m_instance; } }
    //  ============================================================================
    public       static       bool        isNull { get { return (m_instance == null); } }
    //  ============================================================================
    private      static   AutoPlayModule  m_instance = null;
    //  ============================================================================
                          bool            isAutoForGmcLogic;
                          /// <summary>
                          /// Position within the current sweep loop, kept in [0, LOOP_SEC) by
                          /// Mathf.Repeat and zeroed by OnReset.
                          /// </summary>
                          float           currentTime;
                          /// <summary>
                          /// Elapsed pop time, clamped to [0, POP_SEC].
                          /// </summary>
                          float           popTimer;
                          /// <summary>
                          /// isPlayAnim doubles as the auto-play toggle itself: it is what OnSave
                          /// stores and what OnSyncFlags hands to game logic.
                          /// </summary>
                          bool            isPlayAnim, isPopAnim;
                          /// <summary>
                          /// Set by OnLock and cleared by OnUnlock; while it is set, canTouch
                          /// rejects taps.
                          /// </summary>
                          bool            isLock;
                          bool            isActiveButton;
                          /// <summary>
                          /// Set between OnShowSkillWindow and OnHideSkillWindow; while it is set,
                          /// canTouch rejects taps.
                          /// </summary>
                          bool            isShowingSkillWindow;

                 [SerializeField]
                          GameObject[]    gobjMarks = null;
                 [SerializeField]
                          GameObject      gobjAutoTxt = null;
                          /// <summary>
                          /// Parallel to gobjMarks: spMarks[i] is the sprite on gobjMarks[i].
                          /// </summary>
                          tk2dSprite[]    spMarks = null;
                          tk2dSprite      spAutoTxt = null;
    //  ============================================================================
                          bool            isPause = false;
    //  ============================================================================
    public       void Pause(bool flag) {
        // Only Update reads this, so pausing halts both the sweep and the pop where they are,
        // without touching the toggle or the timers.
        isPause = flag;
    }
    //  ============================================================================
    void Initialize() {
        // The control is inert during a tutorial or a challenge. With isActiveButton false,
        // canUpdate and canTouch both fail and nothing is loaded, so auto-play reports off.
        isActiveButton      = !(GameManager.Instance.IsPlayTutorial || GamePlayManager.Instance.IsChallenge);

        isPlayAnim          = false;
        currentTime         = 0.0f;

        isPopAnim           = false;
        popTimer            = 0.0f;

        isLock              = false;

        // Returns the control's scale to 1 in case a pop was in progress.
        OnClearPop();

        if( isActiveButton ) {
            // OnLoad sets isPlayAnim from the save, so the branch below shows either the running
            // sweep or the off indicator for the restored state.
            OnLoad();

            if( isPlayAnim ) {
                OnPlay();
            }else {
                OnPause();
            }
        }
    }
    //  ============================================================================
    void Awake() {
        // The last Awake to run takes the shared Instance; OnDestroy clears it.
        m_instance  = this;

        if( gobjMarks != null ) {
            spMarks     = new tk2dSprite[gobjMarks.Length];
        }

        if( spMarks != null ){
            for( int i = 0; i < gobjMarks.Length; i++ ) {
                spMarks[i]  = gobjMarks[i].GetComponent<tk2dSprite>();
                // Marks start hidden; OnReset and UpdatePlay turn them on again when the control
                // is active.
                UnityUtility.Deactive(gobjMarks[i]);
            }
        }

        if( gobjAutoTxt != null ) {
            spAutoTxt   = gobjAutoTxt.GetComponent<tk2dSprite>();
        }

        // Initialize must run after the sprite lookups above, because OnPlay, OnPause and OnReset
        // write to spMarks and spAutoTxt.
        Initialize();

        if( spAutoTxt ) {
            // The label is hidden entirely when the control is disabled for tutorial or challenge
            // play.
            spAutoTxt.gameObject.SetActive(isActiveButton);
        }
    }
    //  ============================================================================
    void Update () {
        if (isPause) return;

        if( isPlayAnim )    { UpdatePlay(); }
        if( isPopAnim )     { UpdatePop(); }
    }
    //  ============================================================================
    void UpdatePlay() {
        // Guards the [0] and [1] indexing below; with fewer than two marks, or any missing sprite,
        // the sweep does nothing.
        if( !canUpdate ) {
            return;
        }

        // Time.deltaTime is already multiplied by Time.timeScale, so dividing by it again yields
        // real elapsed time and the sweep keeps its pace when game speed changes. At a time scale
        // of 0 the divisor falls back to 1 and deltaTime is 0, so the sweep holds still.
        var tExternalTimeScale = Mathf.Approximately(0.0f, Time.timeScale) ? 1.0f : Time.timeScale;
        currentTime = Mathf.Repeat(currentTime + Time.deltaTime / tExternalTimeScale, AutoPlayModule.Settings.LOOP_SEC);

        UnityUtility.Active(gobjMarks[0]);
        UnityUtility.Active(gobjMarks[1]);

        // Normalised loop progress from 0 to 1; at t = 0.5, mark 0 sits at x = -10 and mark 1 at x
        // = 10.
        var t       = (currentTime / AutoPlayModule.Settings.LOOP_SEC);

        //  ポジション
        spMarks[0].gameObject.transform.localPosition = new Vector3(
        Mathf.Lerp( AutoPlayModule.Settings.START_X, 0.0f, t ),
        AutoPlayModule.Settings.MARK_Y,
        0.0f
        );

        spMarks[1].gameObject.transform.localPosition = new Vector3(
        Mathf.Lerp( 0.0f, AutoPlayModule.Settings.END_X, t ),
        AutoPlayModule.Settings.MARK_Y,
        0.0f
        );

        //  カラー
        float upper     = t * 180.0f;
        // upper is sin(t·180°), rising from 0 to 1 at mid-loop and back to 0. Squared, it moves
        // the colour from START_COLOR at the ends of the loop to CENTER_COLOR in the middle.
        upper           = Mathf.Sin( Mathf.Deg2Rad * upper );
        spMarks[0].color = Color.Lerp( AutoPlayModule.Settings.START_COLOR, AutoPlayModule.Settings.CENTER_COLOR, upper * upper );
        spMarks[1].color = Color.Lerp( AutoPlayModule.Settings.START_COLOR, AutoPlayModule.Settings.CENTER_COLOR, upper * upper );
        spAutoTxt.color = Color.Lerp ( AutoPlayModule.Settings.START_COLOR, AutoPlayModule.Settings.CENTER_COLOR, upper * upper );


        // Alpha is then replaced: mark 0 fades in as t·2.75, passing 1 near t = 0.36, while mark 1
        // fades out as (1 − t)·2.75. The label is forced fully opaque.
        spMarks[0].color = new Color(spMarks[0].color.r,spMarks[0].color.g,spMarks[0].color.b,t * 2.75f);
        spMarks[1].color = new Color(spMarks[1].color.r,spMarks[1].color.g,spMarks[1].color.b,(1-t) * 2.75f) ;
        spAutoTxt.color = new Color(spAutoTxt.color.r,spAutoTxt.color.g,spAutoTxt.color.b,1) ;
    }
    //  ============================================================================
    void UpdatePop() {
        var tExternalTimeScale = Mathf.Approximately(0.0f, Time.timeScale) ? 1.0f : Time.timeScale;
        // Uses the same real-time correction as UpdatePlay; the clamp keeps popTimer from passing
        // POP_SEC, so t never exceeds 1.
        popTimer            = Mathf.Clamp( popTimer + Time.deltaTime / tExternalTimeScale, 0.0f, AutoPlayModule.Settings.POP_SEC );

        var t = (popTimer / AutoPlayModule.Settings.POP_SEC);

        var upper           = Mathf.PI * t;
        upper               = Mathf.Sin( upper );

        // Scale is 1 + sin(πt): 1 at the start, 2 at popTimer = 0.15 s, and back to 1 at 0.3 s.
        gameObject.transform.localScale = Vector3.one * (1.0f + upper * Settings.POP_ADDED_SCALE);

        if( t >= AutoPlayModule.Settings.POP_SEC ) {
            OnClearPop();
        }
    }
    //  ============================================================================
    public void OnSyncFlags() {
        // Game logic only sees a tap's new toggle once this runs. A disabled or incomplete control
        // keeps the previous value.
        if( canUpdate && isActiveButton ) {
            isAutoForGmcLogic   = isPlayAnim;
        }
    }
    //  ============================================================================
    void OnClearPop() {
        isPopAnim   = false;
        popTimer    = 0.0f;

        gameObject.transform.localScale = Vector3.one;
    }
    //  ============================================================================
    void OnPlayPauseSwap() {
        // Chooses from the current toggle, so each accepted tap flips auto-play between on and
        // off.
        if( isPlayAnim ) {
            OnPause();
        }else {
            OnPlay();
        }
    }
    //  ============================================================================
    public void OnPause() {
        if( !canUpdate ) {
            return;
        }

        // OnReset reactivates both marks and places mark 1 at x = 0 in PAUSE_COLOR; hiding mark 0
        // afterwards leaves that single still mark as the off indicator.
        OnReset();

        UnityUtility.Deactive(gobjMarks[0]);

        UnityUtility.Active(gobjMarks[1]);

        isPlayAnim                  = false;
    }
    //  ============================================================================
    public void OnPlay() {
        // OnReset puts the label in PAUSE_COLOR, so the label colour has to be set after it.
        OnReset();

        spAutoTxt.color = Settings.CENTER_COLOR;

        isPlayAnim                  = true;
    }
    //  ============================================================================
    //  ============================================================================
    public void OnPressedButton(int index) {
        // The toggle only flips when OnPop accepts the tap, so a blocked tap neither animates nor
        // changes state.
        if( OnPop() ) {
            OnPlayPauseSwap();
        }
    }
    //  ============================================================================
    //  ============================================================================
    public bool OnPop() {
        // Returning false here leaves the pop, the sound and the toggle untouched.
        if( !canTouch ) {
            return false;
        }

        // Restarting from scale 1 and time 0 lets a fresh tap replay the full pop even if the
        // previous one had not finished.
        OnClearPop();

        isPopAnim   = true;

        SoundManager.Instance.PlayOK();

        return true;
    }
    //  ============================================================================
    void OnReset() {
        if( !canUpdate ) {
            return;
        }

        // Returns both marks and the sweep to their loop-start state: mark 0 at START_X in the
        // transparent START_COLOR, and mark 1 at x = 0 in PAUSE_COLOR.
        UnityUtility.Active(gobjMarks[0]);
        UnityUtility.Active(gobjMarks[1]);

        spMarks[0].color            = AutoPlayModule.Settings.START_COLOR;
        spMarks[1].color            = AutoPlayModule.Settings.PAUSE_COLOR;

        gobjMarks[0].transform.localPosition = new Vector3(
            AutoPlayModule.Settings.START_X,
            AutoPlayModule.Settings.MARK_Y,
            AutoPlayModule.Settings.MARK_Z
        );

        gobjMarks[1].transform.localPosition = new Vector3(
            0.0f,
            AutoPlayModule.Settings.MARK_Y,
            AutoPlayModule.Settings.MARK_Z
        );

        currentTime                 = 0.0f;

        UnityUtility.Active(gobjAutoTxt);
        spAutoTxt.color = Settings.PAUSE_COLOR;
    }
    //  ============================================================================
    //  ============================================================================
    public void OnSave() {
        // Stores true only when the control is active and the toggle is on; a disabled control
        // always saves off.
        SaveManager.Instance.SaveAutoPlay((isActiveButton && isPlayAnim));
    }
    //  ============================================================================
    void OnLoad() {
        isPlayAnim          = SaveManager.Instance.LoadAutoPlay ();
        // The loaded value goes straight to game logic here, without waiting for OnSyncFlags.
        isAutoForGmcLogic   = isPlayAnim;
    }
    //  ============================================================================
    public void OnChangeParentObj(GameObject parentObj, bool isLeft) {
        if( parentObj != null ) {
            // A null parent is ignored and the control keeps its place.
            gameObject.transform.SetParent        (parentObj.transform);
            // Places the control under the new parent at x = −18 when isLeft, else 18, with y =
            // −14 and z = −1.
            gameObject.transform.localPosition    = new Vector3( 18*(isLeft?-1:1),-14f,-1.0f );
        }
    }
    //  ============================================================================
    public void OnShowSkillWindow() { isShowingSkillWindow = true;  }
    public void OnHideSkillWindow() { isShowingSkillWindow = false; }
    //  ============================================================================
    public void OnLock() {
        isLock  = true;
    }
    //  ============================================================================
    public void OnUnlock() {
        isLock  = false;
    }
    //  ============================================================================
    void OnDestroy() {
        // isNull reads true after this, so callers can check it before using Instance.
        m_instance  = null;
    }
    //  ============================================================================
    bool canUpdate {
        get {
            // True only for an active control that has both mark arrays with at least two entries
            // each, plus the label object and its sprite.
            if( !isActiveButton ||
                spMarks == null ||
                gobjMarks == null ||
                gobjAutoTxt == null ||
                spAutoTxt == null ||
                gobjMarks.Length < 2 ||
                spMarks.Length < 2 )
            {
                return false;
            }

            return true;
        }
    }
    //  ============================================================================
    public bool canTouch {
        get {
            // A tap counts only with at most one finger down, no lock, no skill window, game menu
            // or dialog open, and SkillMovingPhase at 0.
            if( isActiveButton &&
                Input.touchCount <= 1 &&
                !isLock &&
                !isShowingSkillWindow &&
                !GamePlayManager.Instance.IsShowingGameMenu &&
                !DialogManager.Instance.IsShowDialog &&
                GamePlayManager.Instance.SkillMovingPhase == 0 &&
                true)
            {
                return true;
            }

            return false;
        }
    }
    //  ============================================================================
    public bool isAutoPlaying {
        get {
            // Follows the value last copied by OnSyncFlags or OnLoad, not the live toggle.
            if(     isActiveButton &&
                    isAutoForGmcLogic
            ) {
                return true;
            }

            return false;
        }
    }
    //  ============================================================================
    public bool isAnimating {
        get {
            // Follows the live toggle, which a tap changes at once.
            if(     isActiveButton &&
                    isPlayAnim
            ) {
                return true;
            }

            return false;
        }
    }
    //  ============================================================================
    [System.Diagnostics.Conditional("DEBUG")]
    void DBG_Log( string msg, bool isWarningColor = false ) {
    }
}
