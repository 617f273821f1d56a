/*
 * Shows the count badge over a target: an attack number tinted by side when not in combo mode, or
 * a combo number with buff or guard text when it is. SetCombo feeds counts in; with a buff present
 * the combo number loops through a scale swing and alternates between the raw and buffed count.
 * StartComboAction, SetComboAction and EndComboAction bracket a multiplier popup, and while that
 * state or the hide fade runs, unforced SetCombo calls and SetScale are ignored. Update runs the
 * hide fade, the scale loop and the popup pulse in that order, each on its own timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetIconController : MonoBehaviour {
    /// <summary>
    /// 色改変用各ルート
    /// </summary>
    public GameObject attackRoot;

    public GameObject objComboBuffRoot;
    private tk2dCustomSprite attackSprite;
    private tk2dTextMesh attackNumText;

    private ComboBuffTextRootController ctlComboBuffRoot;

    public GameObject comboRoot;
    private tk2dCustomSprite comboSprite;
    private tk2dTextMesh comboNumText;

    /// <summary>
    /// 演出用pow
    /// </summary>
    public GameObject comboPowObject;

    private tk2dTextMesh comboPowText;

    /// <summary>
    /// コンボ時のアニメーション用定数
    /// </summary>
    private readonly float comboPowScale = 0.65f;

    /// <summary>
    /// Sprite-name suffixes indexed by (int)stand, in the same order as attackColors.
    /// </summary>
    private string[] prefix = new string[] {
        "_e",
        "_p"
    };

    /// <summary>
    /// 0:敵、1:味方
    /// </summary>
    private readonly Color[] attackColors = new Color[] {
        new Color (255 / 255f, 143 / 255f, 000 / 255f, 1),
        new Color (083 / 255f, 217 / 255f, 255 / 255f, 1)
    };

    private GameUtility.UnitStand stand;

    /// <summary>
    /// Scale loop state: animScale eases from startScale to endScale over scaleAnimTime, and
    /// SetScale applies it to the combo number.
    /// </summary>
    private bool isAnimScale;
    private bool isToSmall;
    private float startScale = 1.0f;
    private float endScale = 1.0f;
    private float scaleAnimTimer;
    private float scaleAnimTime = 0.45f;
    private float animScale = 1.0f;

    //boost演出用
    private bool isCombo = false;

    // 消滅アニメーション用
    private bool isHideAnimation = false;

    private readonly float hideAnimationTime = 0.20f;
    private float hideAnimationTimer = 0.0f;

    /// <summary>
    /// コンボ演出用のステート
    /// </summary>
    private bool isComboAction = false;

    private bool isComboAnimation = false;
    private float comboAnimationTimer = 0;
    private float comboAnimationTime = 0.26f;
    private bool isPlusComboAction = false;

    /// <summary>
    /// boost時からの変異をはかる
    /// </summary>
    private int combo = -1;

    /// <summary>
    /// Start values differ from the 0, 0 that Build passes, so Build's first SetCombo is not
    /// skipped as unchanged.
    /// </summary>
    private int buffcombo = -99;
    /// <summary>
    /// SetupBuffCombo and Build place things relative to these positions, captured in Awake.
    /// </summary>
    private Vector3 comboDefaultPos = Vector3.zero;
    private Vector3 defaultPosition = Vector3.zero;

    // combo値毎の、欠番しない文字列キャッシュ
    private Dictionary<int, string> comboPowTextCache = new Dictionary<int, string> (GameUtility.MaxCombo, UnityUtility.IntComparer);

    /// <summary>
    /// コンボ時のバフ表記
    /// </summary>
    public void SetupBuffCombo (int buffCombo, bool withUpOffsetCombo, bool isComboAnimation, bool withShake) {
        // A nonzero buffCombo shows the buff text and, when asked, lifts the combo root 24 units;
        // zero hides it and restores the position. A negative value boots the guard display and a
        // positive one the weak display, passing on the animation and shake flags.
        UnityUtility.Deactive (objComboBuffRoot);
        if (buffCombo != 0) {
            UnityUtility.Active (objComboBuffRoot);
            float offset = withUpOffsetCombo ? 24 : 0;
            comboRoot.transform.localPosition = comboDefaultPos + Vector3.up * offset;
        }
        else {
            UnityUtility.Deactive (objComboBuffRoot);
            comboRoot.transform.localPosition = comboDefaultPos;
        }
        if (buffCombo < 0) {
            ctlComboBuffRoot.BootGuard (isComboAnimation, withShake);
        }
        else if (buffCombo > 0) {
            ctlComboBuffRoot.BootWeak (isComboAnimation, withShake);
        }
    }

    /// <summary>
    /// The sign of buffcombo picks the direction: negative shrinks from 1.2 to 0.65, positive grows
    /// from 0.65 to 1.2, and zero keeps scale 1 with no loop.
    /// </summary>
    private void StartScaleAnimation () {
        // buffの得失も考慮する
        isToSmall = buffcombo < 0;
        isAnimScale = buffcombo != 0;
        scaleAnimTimer = 0;
        if (isAnimScale) {
            startScale = isToSmall ? 1.2f : 0.65f;
            endScale = isToSmall ? 0.65f : 1.2f;
        }
        else {
            startScale = 1.0f;
            endScale = 1.0f;
        }
    }

    /// <summary>
    /// Putting the timer at 1.0, past scaleAnimTime, makes DispComboCount report the buffed count
    /// right away.
    /// </summary>
    private void StopScaleAnimation () {
        animScale = 1;
        isAnimScale = false;
        scaleAnimTimer = 1.0f;
    }

    /// <summary>
    /// One cycle lasts 1.65 s: for 0.45 s the scale eases while the raw count shows, then the badge
    /// is redrawn each frame with the buffed count, and past 1.65 s the timer wraps to 0 and the
    /// cycle repeats. The loop pauses during the hide fade.
    /// </summary>
    private void UpdateScaleAnimation () {
        if (isAnimScale && isHideAnimation == false) {
            scaleAnimTimer += Time.deltaTime;
            if (scaleAnimTimer < scaleAnimTime) {
                float sin = scaleAnimTimer / scaleAnimTime;
                float current = Mathf.Lerp (startScale, endScale, sin);
                animScale = current;
            }
            else if (scaleAnimTimer > (scaleAnimTime + 1.2f)) {
                scaleAnimTimer = 0;
                SetComboOrAttack ();
            }
            else {
                SetComboOrAttack ();
            }
        }
    }

    /// <summary>
    /// combo values、0のとき非表示
    /// </summary>
    public void SetCombo (int combo, int buffCombo, bool isCombo, GameUtility.Size size, bool forceExec = false) {
        // Unless forced, identical input and calls during a combo action or hide fade are ignored.
        if (forceExec == false) {
            //すでに演出中ならスルーする
            if ((this.combo == combo && buffcombo == buffCombo && this.isCombo == isCombo) || isComboAction || isHideAnimation) {
                return;
            }
        }

        // Entering combo mode counts as a change on its own; leaving it on its own does not.
        if (this.combo != combo || buffcombo != buffCombo || (isCombo != this.isCombo && isCombo)) {
            // Buff text is lifted, animated only when a buff exists, and shaken.
            SetupBuffCombo (buffCombo, true, buffCombo != 0, true);
            buffcombo = buffCombo;
            if (isCombo != this.isCombo) {
                this.isCombo = isCombo;
            }
            if (isCombo) {
                StartScaleAnimation ();
            }
            else {
                StopScaleAnimation ();
            }
        }

        //アクション真っ只中なら
        if (comboPowObject.activeSelf) {
            comboPowObject.SetActive (false);
        }

        //カウント表示0ならroot全てをOFF
        if (combo < 1) {
            if (comboRoot.activeSelf) {
                comboRoot.SetActive (false);
            }
            if (attackRoot.activeSelf) {
                attackRoot.SetActive (false);
            }
            this.combo = 0;
            this.isCombo = false;
            return;
        }

        this.combo = combo;
        SetComboOrAttack ();
    }

    /// <summary>
    /// 反映対象になるcombo値
    /// </summary>
    private int BuffedCombo {
        get {
            // Buffed count clamped to 0..MaxCombo: combo 3 with buff -5 gives 0, with buff +2
            // gives 5.
            int count = combo + buffcombo;
            if (count < 0) {
                count = 0;
            }
            else if (count >= GameUtility.MaxCombo) {
                count = GameUtility.MaxCombo;
            }
            return count;
        }
    }

    private int Combo {
        get {
            int count = combo;
            if (count < 0) {
                count = 0;
            }
            else if (count >= GameUtility.MaxCombo) {
                count = GameUtility.MaxCombo;
            }
            return count;
        }
    }

    private int DispComboCount {
        get {
            int count = BuffedCombo;
            // The raw count shows during the first scaleAnimTime of each loop and the buffed count
            // afterwards, while the hide fade always shows the buffed one; combo 4 with buff 2
            // shows 4, then 6.
            if (scaleAnimTimer < scaleAnimTime && !isHideAnimation) {
                count = Combo;
            }

            return count;
        }
    }

    /// <summary>
    /// コンボ数値にアタック表記を合わせる
    /// </summary>
    private void SetComboOrAttack () {
        // Attack mode drops any buff and shows the unclamped combo in the side's colour; alpha
        // resets to 1 only when a root is newly switched on.
        if (isCombo == false) {
            HideBuffCombo ();
            buffcombo = 0;

            if (comboRoot.activeSelf) {
                comboRoot.SetActive (false);
            }
            if (attackRoot.activeSelf == false) {
                attackRoot.SetActive (true);
                SetAlpha (1.0f);
            }

            // (int)stand must index the two-entry prefix and colour arrays.
            attackSprite.spriteId = attackSprite.GetSpriteIdByName ("attack" + prefix[(int)stand]);
            attackNumText.text = UnityUtility.NumString (combo);
            attackNumText.color = attackColors[(int)stand];
            attackNumText.Commit ();
        }
        else {
            if (attackRoot.activeSelf) {
                attackRoot.SetActive (false);
            }
            if (comboRoot.activeSelf == false) {
                comboRoot.SetActive (true);
                SetAlpha (1.0f);
            }

            comboSprite.spriteId = comboSprite.GetSpriteIdByName ("combo" + prefix[(int)stand]);
            comboNumText.text = UnityUtility.NumString (DispComboCount);
            comboNumText.Commit ();
        }
    }

    private static string TAG = "TargetIconController";

    /// <summary>
    /// Components are found under each assigned root, and both default positions are recorded
    /// before anything moves them.
    /// </summary>
    void Awake () {
        attackSprite = attackRoot.GetComponentInChildren<tk2dCustomSprite> ();
        attackNumText = attackRoot.GetComponentInChildren<tk2dTextMesh> ();

        comboSprite = comboRoot.GetComponentInChildren<tk2dCustomSprite> ();
        comboNumText = comboRoot.GetComponentInChildren<tk2dTextMesh> ();

        defaultPosition = gameObject.transform.localPosition;

        comboPowText = comboPowObject.GetComponentInChildren<tk2dTextMesh> ();

        ctlComboBuffRoot = objComboBuffRoot.GetComponent<ComboBuffTextRootController> ();
        comboDefaultPos = comboRoot.transform.localPosition;
    }

    /// <summary>
    /// 初期化・すべってカーソルの目的地の座標
    /// </summary>
    public void Build (Vector3 moveToPos, GameUtility.UnitStand stand) {
        // Stand is stored for later redraws; SetCombo is then asked to reset to count 0, which
        // hides both badges.
        this.stand = stand;
        StopScaleAnimation ();
        comboPowText.scale = Vector3.one * comboPowScale;
        gameObject.transform.localPosition = defaultPosition;
        SetCombo (0, 0, false, GameUtility.Size.Normal);
    }

    /// <summary>
    /// The hide fade runs first, so when it finishes and clears isAnimScale, the scale loop is
    /// already skipped that same frame.
    /// </summary>
    void Update () {
        float deltaTime = Time.deltaTime;
        HideAnimation (deltaTime);
        UpdateScaleAnimation ();
        ComboAnimation (deltaTime);
    }

    /// <summary>
    /// 非表示アニメーションの完了時間ぶん待つために必要
    /// </summary>
    public float HideAnimtationTime {
        // Adds 0.1 s of slack to the 0.2 s fade, so callers that wait 0.3 s find it finished.
        get { return hideAnimationTime + 0.1f; }
    }

    private void HideAnimation (float deltaTime) {
        if (isHideAnimation == false) {
            return;
        }

        hideAnimationTimer += deltaTime;
        if (hideAnimationTimer < hideAnimationTime) {
            // Over 0.2 s alpha falls from 1 to 0 while scale grows from 1 to 2; at 0.1 s alpha is
            // 0.5 and scale 1.5. Completion restores scale 1, hides both roots and ends the scale
            // loop.
            float sin = hideAnimationTimer / hideAnimationTime;
            float current = Mathf.Lerp (1.0f, 2.0f, sin);
            SetAlpha (1.0f - sin);
            gameObject.transform.localScale = Vector3.one * current;
        }
        else {
            SetAlpha (0);
            gameObject.transform.localScale = Vector3.one;
            if (comboRoot.activeSelf) {
                comboRoot.SetActive (false);
            }
            if (attackRoot.activeSelf) {
                attackRoot.SetActive (false);
            }
            hideAnimationTimer = 0.0f;
            isHideAnimation = false;
            isAnimScale = false;
        }
    }

    private void ComboAnimation (float deltaTime) {
        if (isComboAnimation == false) {
            return;
        }
        comboAnimationTimer += deltaTime;
        if (comboAnimationTimer < comboAnimationTime) {
            // π 半周する動き
            float sin = Mathf.Sin (180f * comboAnimationTimer / comboAnimationTime * Mathf.Deg2Rad);
            float current = Mathf.Lerp (1, isPlusComboAction ? 1.6f : 1.2f, sin);
            comboPowText.scale = Vector3.one * current * comboPowScale;
        }
        else {
            comboPowText.scale = Vector3.one * comboPowScale;
            comboAnimationTimer = 0.0f;
            isComboAnimation = false;
        }
    }

    /// <summary>
    /// コンボアクション中の可視/不可視設定
    /// isComboActionがTrueのときに有効
    /// </summary>
    public void StartComboAction () {
        // Only sets the flag; while it is set, unforced SetCombo calls and SetScale are ignored
        // and SetComboAction is accepted.
        if (isComboAction) {
            return;
        }
        isComboAction = true;
    }

    /// <summary>
    /// Redrawing now shows the buffed count, since DispComboCount ignores the scale timer during
    /// the fade.
    /// </summary>
    public void StartHide () {
        if (isHideAnimation) {
            return;
        }
        StopShake ();
        isHideAnimation = true;
        SetComboOrAttack ();
    }

    private void StopShake () {
        ctlComboBuffRoot.StopShake ();
    }

    /// <summary>
    /// コンボ時のバフ表記
    /// </summary>
    public void HideBuffCombo () {
        SetupBuffCombo (0, false, false, false);
    }

    /// <summary>
    /// 演出終了時のリセット
    /// </summary>
    public void EndComboAction () {
        // Ignored unless StartComboAction ran; otherwise it clears combo, the buff text and the
        // action flags, and hides all three objects.
        if (isComboAction == false) {
            return;
        }

        combo = 0;
        HideBuffCombo ();

        isComboAction = false;
        isHideAnimation = false;
        isComboAnimation = false;

        if (comboRoot.activeSelf) {
            comboRoot.SetActive (false);
        }
        if (attackRoot.activeSelf) {
            attackRoot.SetActive (false);
        }
        if (comboPowObject.activeSelf) {
            comboPowObject.SetActive (false);
        }
    }

    /// <summary>
    /// comboの倍率を専用のGameObjectにセットして演出する
    /// </summary>
    public void SetComboAction (int count, int buffCombo, bool isPlus, GameUtility.Size size) {
        // Does nothing outside a combo action.
        if (isComboAction == false) {
            return;
        }

        if (comboPowObject.activeSelf == false) {
            comboPowObject.SetActive (true);
        }

        string powString = null;
        // Sums outside 1..MaxCombo are formatted anew on each call; sums inside are formatted once
        // and then reused from the cache. The text is POW followed by the multiplier to two
        // decimals.
        if (count + buffCombo > GameUtility.MaxCombo || count + buffCombo <= 0) {
            powString = StringUtility.POW + GameUtility.ComboPow (count + buffCombo).ToString ("F2");
        }
        else if (comboPowTextCache.ContainsKey (count + buffCombo)) {
            powString = comboPowTextCache[count + buffCombo];
        }
        else {
            comboPowTextCache[count + buffCombo] = StringUtility.POW + GameUtility.ComboPow (count + buffCombo).ToString ("F2");
            powString = comboPowTextCache[count + buffCombo];
        }
        comboPowText.text = powString;

        // Buff text appears animated, without lift or shake, and the popup pulse restarts from
        // zero.
        SetupBuffCombo (buffCombo, false, true, false);
        SetAlpha (1.0f);
        isPlusComboAction = isPlus;
        comboAnimationTimer = 0;
        isComboAnimation = true;
    }

    /// <summary>
    /// combo値に基づく色
    /// </summary>
    private Color GetComboColor (int count) {
        Color max = new Color (255 / 255f, 042 / 255f, 0 / 255f);
        Color min = new Color (255 / 255f, 246 / 255f, 0 / 255f);
        // Blends from min at count 0 to max at MaxCombo; Color.Lerp clamps its factor, so larger
        // counts give max and half of MaxCombo gives the midpoint.
        float sin = (float) count / GameUtility.MaxCombo;
        return Color.Lerp (min, max, sin);
    }

    /// <summary>
    /// The colour is made opaque whatever c's alpha, and Commit pushes the change to the mesh.
    /// </summary>
    private void SetComboColorAndScale (Color c, float scale) {
        comboNumText.scale = Vector3.one * scale;
        comboNumText.color = new Color (c.r, c.g, c.b, 1);
        comboNumText.Commit ();
    }

    /// <summary>
    /// Only active roots are faded; on the combo root the buff text follows through its controller.
    /// </summary>
    private void SetAlpha (float alpha) {
        if (comboRoot.activeSelf) {

            comboSprite.color = new Color (1, 1, 1, alpha);
            Color c = comboNumText.color;
            comboNumText.color = new Color (c.r, c.g, c.b, alpha);
            comboNumText.Commit ();

            ctlComboBuffRoot.SetAlpha (alpha);
        }

        if (attackRoot.activeSelf) {
            attackSprite.color = new Color (1, 1, 1, alpha);
            Color c = attackNumText.color;
            attackNumText.color = new Color (c.r, c.g, c.b, alpha);
            attackNumText.Commit ();
        }
    }

    /// <summary>
    /// combo components's scale change
    /// </summary>
    public void SetScale (float scale) {
        // Ignored during a combo action. The root takes the caller's scale only when there is no
        // buff, while the number always takes the loop's animScale; with no buff the number, which
        // lies under the root, ends up with the product of both.
        if (isComboAction) {
            return;
        }
        if (comboRoot.activeSelf) {
            if (buffcombo == 0) {
                comboRoot.transform.localScale = Vector3.one * scale;
            }
            if (comboNumText.gameObject.activeSelf) {
                comboNumText.gameObject.transform.localScale = Vector3.one * animScale;
            }
        }
    }
}
