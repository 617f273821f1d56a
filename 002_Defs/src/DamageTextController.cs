/*
 * Shows one damage number that counts up and flies off, then hands itself to GameFactory for
 * disposal. Setup stores the three damage stages and hides the object. Show resets the mesh, picks
 * timings and a random target vector, then starts either the critical pulse or the main animation.
 * Update runs CriticalAnim before Anim, so when the pulse ends and ShowExec sets isAnimation, the
 * main animation starts in that same frame. Anim sends add attacks to AddAttackAnim and other hits
 * through a table of phase methods chosen by aff and animationCount; each phase advances
 * animationCount, and the last one destroys the text.
 */
using System;
using UnityEngine;
using static GameUtility;

// GameText: ダメージテキスト
public class DamageTextController : GameTextController
{
    /// <summary>
    /// Child whose local position is animated; Awake reads its tk2dTextMesh, so it must be assigned
    /// before the component wakes.
    /// </summary>
    public GameObject textObject;

    private tk2dTextMesh textMesh;

    /// <summary>
    /// Gates Anim; set by ShowExec and cleared when the last phase finishes.
    /// </summary>
    private bool isAnimation;
    /// <summary>
    /// Column of animExecTable: 0, 1 or 2 for the three phases. Each phase method advances it, and
    /// the last resets it to 0.
    /// </summary>
    private int animationCount;
    /// <summary>
    /// Signature shared by every per-phase step, each taking the frame's delta time.
    /// </summary>
    private delegate void AnimExec(float deltaTime);
    /// <summary>
    /// Elapsed time of the current phase; each phase resets it to 0 when it ends, so the next phase
    /// times itself from zero.
    /// </summary>
    private float animationTimer;

    /// <summary>
    /// Mesh scale captured in Start; AddAttackAnim draws at 1.4 times this.
    /// </summary>
    private Vector3 defScale;

    /// <summary>
    /// Row of the phase table and index into moveW, moveH and scale, taken as (int)aff.
    /// </summary>
    private Affinity aff;
    private AttackType attackType;

    /// <summary>
    /// Damage stages the number counts through: dmg is shown first, dmgWithCritical is reached by
    /// the critical pulse, and dmgWithAttr is the final value.
    /// </summary>
    private long dmg;
    private long dmgWithCritical;
    private long dmgWithAttr;
    private Dir dir;

    /// <summary>
    /// Phase lengths in seconds; Show replaces them with 0.6, 0.45 and 0.3 before any
    /// non-add-attack animation reads them.
    /// </summary>
    private float animation01Time = 0.4f;
    private float animation02Time = 0.2f;
    private float animation03Time = 0.2f;

    /// <summary>
    /// When set at Show time, the text first runs CriticalAnim for criticalAnimationTime seconds
    /// before the main animation.
    /// </summary>
    private bool critical;
    private bool isCriticalAnimation;
    private float criticalAnimationTimer;
    private float criticalAnimationTime = 0.4f;

    /// <summary>
    /// +1 when dir is Right and -1 otherwise; it mirrors every horizontal offset in the phase
    /// methods.
    /// </summary>
    private float x_dir = 1.0f;
    /// <summary>
    /// End offset for the add-attack and Affinity.Normal paths, picked at random in Show.
    /// </summary>
    private Vector3 toVector = Vector3.one;
    /// <summary>
    /// Horizontal distance of phase 1 per row, indexed by (int)aff. Phases 2 and 3 add 0.6 and 0.3
    /// of it, so row 0 ends at 40 + 24 + 12 = 76 units, times x_dir and scaleToSize.
    /// </summary>
    private readonly float[] moveW = new float[]
        {
            40,
            14, // 等倍でのズレ具合
            50, // 半減でのズレ具合
        };
    /// <summary>
    /// Vertical amount per row: row 0 arcs up with peaks of 70, 42 and 21 over the three phases,
    /// while row 2 sinks to -30 and rises back by at most 15 and then 6.
    /// </summary>
    private readonly float[] moveH = new float[]
        {
            70,
            0,  // 等倍でのズレ具合
            30, // 半減でのズレ具合
        };
    /// <summary>
    /// Target scale of phase 1 per row, reached by SmoothStep from 1 and multiplied by showScale;
    /// row 0 grows to 1.4 and row 2 shrinks to 0.7.
    /// </summary>
    private readonly float[] scale = new float[]
        {
            1.4f,
            1.0f, // 等倍
            0.7f, // 半減
        };
    /// <summary>
    /// 1 normally and 1.5 after a critical pulse, so the phase scales stack on the enlarged size,
    /// e.g. 1.4 x 1.5 = 2.1 for row 0.
    /// </summary>
    private float showScale = 1.0f;
    /// <summary>
    /// 1.0 for normal size and 1.8 otherwise; it widens horizontal travel and raises the upper
    /// bound of the random toVector length.
    /// </summary>
    private float scaleToSize = 1.0f;
    /// <summary>
    /// Final opacity of every fade; the three-phase paths pass through (1 - 0.3) * 0.5 + 0.3 = 0.65
    /// between phases 2 and 3.
    /// </summary>
    private readonly float toAlpha = 0.3f;

    /// <summary>
    /// Picks the gradient row of AttrGradieTable from the attribute passed as an int: a none
    /// attribute falls back to row 5, and any other uses its own integer value. It writes through
    /// textMesh, so Awake must already have run.
    /// </summary>
    public override void Build (int prm)
    {
        Attr attr = (Attr)prm;
        if (UnityUtility.isNone(attr)) {
            // いちおう入れておく
            textMesh.textureGradientX = AttrGradieTable[5, 0];
            textMesh.textureGradientY = AttrGradieTable[5, 1];
        }
        else {
            textMesh.textureGradientX = AttrGradieTable[(int)attr, 0];			// 横位置
            textMesh.textureGradientY = AttrGradieTable[(int)attr, 1];			// 縦位置
        }
    }

    void Awake ()
    {
        textMesh = textObject.GetComponent<tk2dTextMesh>();
    }

    // Use this for initialization
    void Start ()
    {
        // Read after Awake, so it holds the mesh's authored scale; Show later sets the mesh scale
        // to Vector3.one without changing this value.
        defScale = textMesh.scale;
    }

    // Update is called once per frame
    void Update ()
    {
        float deltaTime = Time.deltaTime;

        // クリティカル
        CriticalAnim(deltaTime);

        // 移動アニメーション
        Anim(deltaTime);
    }

    /// <summary>
    /// Clears the main-animation state and releases the object through GameFactory, the same ending
    /// the last phase of each animation uses.
    /// </summary>
    public void Destroy ()
    {
        animationTimer = 0.0f;
        isAnimation = false;
        // 自分を破棄
        GameFactory.Instance.DestroyGameText(gameObject);
    }

    void Anim (float deltaTime)
    {
        if( !isAnimation ) {
            return;
        }

        // Add attacks ignore aff and use their own single-phase animation.
        if( UnityUtility.isAddAttack(attackType) ) {
            AddAttackAnim(deltaTime);
        }
        else {
            // Rows follow (int)aff and columns follow animationCount, and a null entry runs
            // nothing. The middle row's Anim01Normal never advances animationCount, so its null
            // columns are not reached.
            AnimExec[,] animExecTable = new AnimExec[,]
            {
                // 弱点
                {
                    new AnimExec(Anim01Weak),
                    new AnimExec(Anim02Weak),
                    new AnimExec(Anim03Weak),
                },
                // 等倍
                {
                    new AnimExec(Anim01Normal),
                    null,
                    null,
                },
                // 半減
                {
                    new AnimExec(Anim01Strong),
                    new AnimExec(Anim02Strong),
                    new AnimExec(Anim03Strong),
                },
            };


            AnimExec anim = animExecTable[(int)aff, animationCount];
            if (anim != null)
                anim(deltaTime);
        }
    }
    /// <summary>
    /// Over a fixed 0.8 s the text moves from the origin to toVector with a sine ease-out, counts
    /// from dmg to dmgWithAttr with SmoothStep, and fades from 1 to toAlpha. For example, at 0.4 s
    /// the position is sin 45°, about 71%, of the way and the count is halfway. Then the text
    /// destroys itself.
    /// </summary>
    void AddAttackAnim (float deltaTime)
    {
        float time = 0.8f;

        animationTimer += deltaTime;
        if( animationTimer < time ) {
            float alpha = Mathf.Sin(90.0f * animationTimer / time * Mathf.Deg2Rad);
            long val = dmgWithAttr;
            // When both stages are equal, the final value is shown throughout and the
            // interpolation is skipped.
            if( dmg != dmgWithAttr ) {
                long plus = dmgWithAttr - dmg;
                float timer = Mathf.SmoothStep(0.0f, 1.0f, animationTimer / time);
                val = dmg + (long)(plus * timer);
            }
            Vector3 pos = Vector3.Lerp(Vector3.zero, toVector, alpha);
            textObject.transform.localPosition = pos;
            textMesh.scale = defScale * 1.4f;
            textMesh.text = val.ToString();
            textMesh.color = new Color(1f, 1f, 1f, Mathf.Lerp(1.0f, toAlpha, alpha));
            textMesh.Commit();
        }
        else {
            animationTimer = 0.0f;
            isAnimation = false;
            // 自分を破棄
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }
    /// <summary>
    /// Critical pulse: over 0.4 s the scale eases from 1 to 1.5 while the number counts from dmg
    /// toward dmgWithCritical. At the end it snaps to scale 1.5 and the exact critical value,
    /// stores 1.5 in showScale for the later phases, and hands over to ShowExec.
    /// </summary>
    void CriticalAnim (float deltaTime)
    {
        if( !isCriticalAnimation ) { return; }

        float toScale = 1.5f;

        criticalAnimationTimer += deltaTime;
        if (criticalAnimationTimer < criticalAnimationTime) {
            float alpha = Mathf.Sin(90.0f * criticalAnimationTimer / criticalAnimationTime * Mathf.Deg2Rad);
            float scale = Mathf.Lerp(1.0f, toScale, alpha);
            long val = dmgWithCritical;
            if (dmg != dmgWithCritical) {
                long plus = dmgWithCritical - dmg;
                // SmoothStep on top of the sine ease makes the count trail the scale below halfway
                // and lead it above.
                float timer = Mathf.SmoothStep(0.0f, 1.0f, alpha);
                val = dmg + (long)(plus * timer);
            }
            textMesh.scale = Vector3.one * scale;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else {
            textMesh.scale = Vector3.one * toScale;
            textMesh.text = dmgWithCritical.ToString();
            textMesh.Commit();
            showScale = toScale;
            criticalAnimationTimer = 0.0f;
            isCriticalAnimation = false;
            ShowExec();
        }
    }
    /// <summary>
    /// Phase 1 for row 0: x moves linearly to 40 times x_dir and scaleToSize, while y follows a
    /// full sine arc up to 70 at mid-phase and back to 0. Scale eases from showScale to 1.4 x
    /// showScale, and the number counts from dmgWithCritical to dmgWithAttr. tx feeds the y
    /// coordinate and ty the x coordinate.
    /// </summary>
    void Anim01Weak (float deltaTime)
    {
        animationTimer += deltaTime;
        if( animationTimer < animation01Time ) {
            float alpha = Mathf.Sin(180.0f * animationTimer / animation01Time * Mathf.Deg2Rad);
            float tx = moveH[(int)aff] * alpha;
            float ty = (moveW[(int)aff] * (animationTimer / animation01Time)) * x_dir * scaleToSize;
            float scaleDelay = Mathf.SmoothStep(1.0f, scale[(int)aff], animationTimer / animation01Time);
            long val = dmgWithAttr;
            if( dmgWithCritical != dmgWithAttr ) {
                long plus = dmgWithAttr - dmgWithCritical;
                float timer = Mathf.SmoothStep(0.0f, 1.0f, animationTimer / animation01Time);
                val = dmgWithCritical + (long)(plus * timer);
            }
            textObject.transform.localPosition = new Vector3(ty, tx, 0.0f);
            textMesh.scale = Vector3.one * scaleDelay * showScale;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else {
            // Snaps to the exact end values, so phase 2 starts from a known position whatever the
            // frame timing, then advances animationCount.
            textObject.transform.localPosition = new Vector3(moveW[(int)aff] * x_dir * scaleToSize, 0.0f, 0.0f);
            textMesh.scale = Vector3.one * scale[(int)aff] * showScale;
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
            animationTimer = 0.0f;
            animationCount = 1;
        }
    }
    /// <summary>
    /// Phase 2: x continues from 40 by another 0.6 x 40 = 24, y makes a smaller arc peaking at 42,
    /// and opacity drops linearly from 1 to 0.65. Number and scale stay as phase 1 left them.
    /// </summary>
    void Anim02Weak (float deltaTime)
    {
        animationTimer += deltaTime;
        if( animationTimer < animation02Time ) {
            float alpha = Mathf.Sin(180.0f * animationTimer / animation02Time * Mathf.Deg2Rad);
            float tx = alpha * moveH[(int)aff] * 0.6f;
            float ty = (moveW[(int)aff] + (moveW[(int)aff] * (animationTimer / animation02Time)) * 0.6f) * x_dir * scaleToSize;
            textObject.transform.localPosition = new Vector3(ty, tx, 0.0f);
            textMesh.color = new Color(1f, 1f, 1f, Mathf.Lerp(1.0f, (1.0f - toAlpha) * 0.5f + toAlpha, animationTimer / animation02Time));
            textMesh.Commit();
        }
        else {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f) * x_dir * scaleToSize, 0.0f, 0.0f);
            animationTimer = 0.0f;
            animationCount = 2;
        }
    }
    /// <summary>
    /// Phase 3: x adds 0.3 x 40 = 12 for a final 76, the arc peaks at 21, and opacity falls from
    /// 0.65 to toAlpha before the text destroys itself.
    /// </summary>
    void Anim03Weak (float deltaTime)
    {
        animationTimer += deltaTime;
        if( animationTimer < animation03Time ) {
            float alpha = Mathf.Sin(180.0f * animationTimer / animation03Time * Mathf.Deg2Rad);
            float tx = alpha * moveH[(int)aff] * 0.3f;
            float ty = (moveW[(int)aff] + moveW[(int)aff] * 0.6f + (moveW[(int)aff] * (animationTimer / animation03Time)) * 0.3f) * x_dir * scaleToSize;
            textObject.transform.localPosition = new Vector3(ty, tx, 0.0f);
            textMesh.color = new Color(1f, 1f, 1f, Mathf.Lerp((1.0f - toAlpha) * 0.5f + toAlpha, toAlpha, animationTimer / animation03Time));
            textMesh.Commit();
        }
        else {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f + moveW[(int)aff] * 0.3f) * x_dir * scaleToSize, 0.0f, 0.0f);
            animationTimer = 0.0f;
            animationCount = 0;
            isAnimation = false;
            // 自分を破棄
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }
    /// <summary>
    /// Whole Affinity.Normal animation with two windows on one timer. The count from
    /// dmgWithCritical to dmgWithAttr finishes after animation01Time (0.6 s). The move toward
    /// toVector and the fade to toAlpha run over 0.6 + 0.45 + 0.3 = 1.35 s, after which the text is
    /// destroyed.
    /// </summary>
    void Anim01Normal (float deltaTime)
    {
        animationTimer += deltaTime;
        float time = animation01Time;
        if( animationTimer < time ) {
            float alpha = Mathf.Sin(90.0f * animationTimer / time * Mathf.Deg2Rad);
            long val = dmgWithAttr;
            if( dmgWithCritical != dmgWithAttr ) {
                long plus = dmgWithAttr - dmgWithCritical;
                float timer = Mathf.Lerp(0.0f, 1.0f, alpha);
                val = dmgWithCritical + (long)(plus * timer);
            }
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else {
            // After the count window, the final value is rewritten every frame until the move
            // ends.
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
        }

        time = animation01Time + animation02Time + animation03Time;
        if( animationTimer < time ) {
            float alpha = Mathf.Sin(90.0f * animationTimer / time * Mathf.Deg2Rad);
            Vector3 pos = Vector3.Lerp(Vector3.zero, toVector, alpha);
            textObject.transform.localPosition = pos;
            textMesh.color = new Color(1f, 1f, 1f, Mathf.Lerp(1.0f, toAlpha, alpha));
            textMesh.Commit();
        }
        else {
            animationTimer = 0.0f;
            animationCount = 0;
            isAnimation = false;
            // 自分を破棄
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }
    /// <summary>
    /// Phase 1 for row 2: since 1 - cos goes from 0 to 1 with an ease-in, y sinks to -30 while x
    /// moves linearly to 50. Scale eases to 0.7 x showScale, and the number counts as in the weak
    /// version.
    /// </summary>
    void Anim01Strong (float deltaTime)
    {
        animationTimer += deltaTime;
        if( animationTimer < animation01Time ) {
            float alpha = Mathf.Cos(90.0f * animationTimer / animation01Time * Mathf.Deg2Rad);
            float tx = (1.0f - alpha) * moveH[(int)aff] * -1;
            float ty = (moveW[(int)aff] * (animationTimer / animation01Time)) * x_dir * scaleToSize;
            float scaleDelay = Mathf.SmoothStep(1.0f, scale[(int)aff], animationTimer / animation01Time);
            long val = dmgWithAttr;
            if( dmgWithCritical != dmgWithAttr ) {
                long plus = dmgWithAttr - dmgWithCritical;
                float timer = Mathf.SmoothStep(0.0f, 1.0f, animationTimer / animation01Time);
                val = dmgWithCritical + (long)(plus * timer);
            }
            textObject.transform.localPosition = new Vector3(ty, tx, 0.0f);
            textMesh.scale = Vector3.one * scaleDelay * showScale;
            textMesh.text = val.ToString();
            textMesh.Commit();
        }
        else {
            textObject.transform.localPosition = new Vector3(moveW[(int)aff] * x_dir * scaleToSize, moveH[(int)aff] * -1, 0.0f);
            textMesh.scale = Vector3.one * scale[(int)aff] * showScale;
            textMesh.text = dmgWithAttr.ToString();
            textMesh.Commit();
            animationTimer = 0.0f;
            animationCount = 1;
        }
    }
    /// <summary>
    /// Phase 2: from the -30 baseline y rises by at most 15 and returns, x adds 0.6 x 50 = 30, and
    /// opacity goes from 1 to 0.65.
    /// </summary>
    void Anim02Strong (float deltaTime)
    {
        animationTimer += deltaTime;
        if( animationTimer < animation02Time ) {
            float alpha = Mathf.Sin(180.0f * animationTimer / animation02Time * Mathf.Deg2Rad);
            float tx = moveH[(int)aff] * -1 + alpha * moveH[(int)aff] * 0.5f;
            float ty = (moveW[(int)aff] + moveW[(int)aff] * (animationTimer / animation02Time) * 0.6f) * x_dir * scaleToSize;
            textObject.transform.localPosition = new Vector3(ty, tx, 0.0f);
            textMesh.color = new Color(1f, 1f, 1f, Mathf.Lerp(1.0f, (1.0f - toAlpha) * 0.5f + toAlpha, animationTimer / animation02Time));
            textMesh.Commit();
        }
        else {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f) * x_dir * scaleToSize, moveH[(int)aff] * -1, 0.0f);
            animationTimer = 0.0f;
            animationCount = 2;
        }
    }
    /// <summary>
    /// Phase 3: y rises by at most 6 above -30, x ends at 50 + 30 + 15 = 95 units times x_dir and
    /// scaleToSize, and opacity reaches toAlpha; then the text destroys itself.
    /// </summary>
    void Anim03Strong (float deltaTime)
    {
        animationTimer += deltaTime;
        if( animationTimer < animation03Time ) {
            float alpha = Mathf.Sin(180.0f * animationTimer / animation03Time * Mathf.Deg2Rad);
            float tx = moveH[(int)aff] * -1 + alpha * moveH[(int)aff] * 0.2f;
            float ty = (moveW[(int)aff] + moveW[(int)aff] * 0.6f + (moveW[(int)aff] * (animationTimer / animation03Time)) * toAlpha) * x_dir * scaleToSize;
            textObject.transform.localPosition = new Vector3(ty, tx, 0.0f);
            textMesh.color = new Color(1f, 1f, 1f, Mathf.Lerp((1.0f - toAlpha) * 0.5f + toAlpha, toAlpha, animationTimer / animation03Time));
            textMesh.Commit();
        }
        else {
            textObject.transform.localPosition = new Vector3((moveW[(int)aff] + moveW[(int)aff] * 0.6f + moveW[(int)aff] * 0.3f) * x_dir * scaleToSize, moveH[(int)aff] * -1, 0.0f);
            animationTimer = 0.0f;
            animationCount = 0;
            isAnimation = false;
            // 自分を破棄
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }

    /// <summary>
    /// Stores the values for a later Show and deactivates the object; nothing animates until Show()
    /// runs.
    /// </summary>
    public void Setup (long _dmg, long _dmgWithCritical, long _dmgWithAttr, Dir _dir, AttackType _type, Affinity _aff, bool _isCritical, Size _size)
    {
        _dmg = UnityUtility.CountStop(_dmg);
        _dmgWithCritical = UnityUtility.CountStop(_dmgWithCritical);
        _dmgWithAttr = UnityUtility.CountStop(_dmgWithAttr);
        dmg = _dmg;
        dmgWithCritical = _dmgWithCritical;
        dmgWithAttr = _dmgWithAttr;
        dir = _dir;
        attackType = _type;
        aff = _aff;
        critical = _isCritical;
        scaleToSize = UnityUtility.isNormal(_size)? 1.0f: 1.8f;

        UnityUtility.Deactive(gameObject);
    }

    public void Show (long _dmg, long _dmgWithCritical, long _dmgWithAttr, Dir _dir, AttackType _type, Affinity _aff, bool _isCritical, Size _size)
    {
        Setup (_dmg, _dmgWithCritical, _dmgWithAttr, _dir, _type, _aff, _isCritical, _size);

        Show ();
    }
    /// <summary>
    /// Resets the mesh to scale 1, white, showing dmg, and restarts phase 0 with showScale 1. It
    /// reads attackType, dir, aff, critical and scaleToSize, so Setup must come first.
    /// </summary>
    public void Show ()
    {
        UnityUtility.Active(gameObject);

        textMesh.scale = Vector3.one;
        textMesh.text = dmg.ToString();
        textMesh.color = Color.white;
        textMesh.Commit();
        animationTimer = 0.0f;
        animationCount = 0;
        showScale = 1.0f;

        if (UnityUtility.isAddAttack(attackType)) {
            // Add attacks pick a random direction: x between 0.5 and 3 (negated when dir is Right)
            // and y -1, normalized and scaled to a length between 40 and 60 x scaleToSize. An x of
            // 1 gives a 45° diagonal.
            float x = UnityEngine.Random.Range(0.5f, 3.0f);
            if (dir == Dir.Right) { x *= -1; }
            Vector3 vec = new Vector3(x, -1, 0.0f);
            toVector = vec.normalized * UnityEngine.Random.Range(40.0f, 60.0f * scaleToSize);
        }
        else {
            // Phases 2 and 3 derive from phase 1: 0.6 x 0.75 = 0.45 s and 0.6 x 0.5 = 0.3 s.
            animation01Time = 0.6f;
            animation02Time = animation01Time * 0.75f;
            animation03Time = animation01Time * 0.5f;
            x_dir = dir == Dir.Right ? 1.0f : -1.0f;
            // Only Affinity.Normal uses toVector on this path: it points mostly along x_dir with a
            // random y tilt between -0.1 and 0.3 before normalizing, and its length is 50 to 70 x
            // scaleToSize.
            if( aff == Affinity.Normal ) {
                float plus = UnityEngine.Random.Range(-0.1f, 0.3f);
                Vector3 vec = new Vector3(x_dir, plus, 0.0f);
                toVector = vec.normalized * UnityEngine.Random.Range(50.0f, 70.0f * scaleToSize);
            }
        }

        // Every show starts from the origin, and all phase offsets are relative to it.
        textObject.transform.localPosition = Vector3.zero;

        // クリティカルならクリティカル演出
        if( critical ) {
            ShowCritical();
        }
        else {
            ShowExec();
        }
    }
    /// <summary>
    /// Starts only the critical pulse; isAnimation stays false until CriticalAnim finishes and
    /// calls ShowExec.
    /// </summary>
    void ShowCritical ()
    {
        UnityUtility.Active(gameObject);
        criticalAnimationTimer = 0.0f;
        isCriticalAnimation = true;
    }
    void ShowExec ()
    {
        UnityUtility.Active(gameObject);
        isAnimation = true;
    }

}
