/*
 * Runs the battle field grid. It builds two panels of cell objects, the current one and a queued
 * next one, and slides them when play moves to the next area. It then reskins the old panel for
 * the area after that. On the current grid it places, restores and removes field objects, traps,
 * field items and the slate, rolls their random placement, merges skill-range and ability-range
 * highlights per cell, and pauses or resumes their animations. Update drives the trap-range blink,
 * whichever area-move animation is active, and the per-cell depth and alpha that depend on whether
 * a unit stands on the cell. Cell lookups go through fieldGameObjs and fields, which point at the
 * front panel of fieldPanelQue, so per-cell methods return null until BuildFields has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static GameUtility;

public class FieldRootController : GameMainSubController
{
    /// <summary>
    /// Phase of a skill that lets the player move units (SkillMoveExecController), kept as an int
    /// in GamePlayManager.SkillMovingPhase.
    /// </summary>
    public enum SkillMovePhase
    {
        None,
        Select,
        Move,
        Effect,
    }

    private static string TAG = "FieldRootController";
    
    [SerializeField] private Camera mainCameraObject;

    public Camera MainCamera { get { return mainCameraObject; } }

    /// <summary>
    /// Depth for every panel except the front one in FieldPanel.SetPosition. While either area-move
    /// animation runs, every queued panel is set to this depth, and the front panel only returns to
    /// 0 when MovedSetPanelPosition calls SetPosition again.
    /// </summary>
    private const float panelBehindPosZ = 600.0f;

    /// <summary>
    /// Cell objects of the front panel, indexed [col, row]. BuildFields and MovedSetPanelPosition
    /// point this at the front of fieldPanelQue; until BuildFields runs it is null and every lookup
    /// below returns null.
    /// </summary>
    private GameObject[,] fieldGameObjs;
    /// <summary>
    /// FieldController of each cell of fieldGameObjs, filled by ReloadFieldController. The array is
    /// allocated once in BuildFields and refilled in place after each area move, so a reference
    /// taken through GetFieldControllerArray keeps seeing the current area.
    /// </summary>
    private FieldController[,] fields;
    /// <summary>
    /// Panels in display order: the front is the grid being played and the second is the next area
    /// waiting off to the side. BuildFields enqueues exactly two and MovedSetPanelPosition rotates
    /// them, and GetNextField's index 1 relies on that count.
    /// </summary>
    private Queue<FieldRootController.FieldPanel> fieldPanelQue = new Queue<FieldRootController.FieldPanel>();
    private readonly float areaMoveAnimationTime = 0.3f;
    /// <summary>
    /// One cell plus its gap. A normal area move slides the panels by this amount F_ROW times in
    /// separate steps; the boss move slides F_ROW times this amount in one sweep.
    /// </summary>
    private readonly float areaMoveLength = GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET;
    private readonly float areaMoveIntervalTime = 0.1f;
    /// <summary>
    /// Length of the single sweep in BossAreaMoveAnimation; the background-change callback fires
    /// once the timer passes half of it, 1.1 seconds.
    /// </summary>
    private readonly float lastAreaMoveAnimationTime = 2.2f;
    /// <summary>
    /// Called by FinishAreaMove when either slide ends. GoNextArea sets it and nothing clears it
    /// afterwards, so it stays in place until the next GoNextArea replaces it.
    /// </summary>
    private Action finishNextAreaAnimation;
    /// <summary>
    /// One-shot callback that swaps the background partway through a move. Each animation clears it
    /// right after invoking it, so it runs at most once per GoNextArea.
    /// </summary>
    private Action whenChangeBg;

    /// <summary>
    /// Both offset tables are fetched lazily from AbilityRangeHelper on first access, the Large one
    /// with true, and are then cached for the life of this controller.
    /// </summary>
    private Dictionary<int, Number2[]> abilityAreaOffset;
    private Dictionary<int, Number2[]> abilityAreaOffsetLarge;
    /// <summary>
    /// Created on the first StartShake and captures the transform's local position at that moment;
    /// StopShake puts the transform back there.
    /// </summary>
    private FieldShake fieldShake;


    public Dictionary<int, Number2[]> AbilityAreaOffset
    {
        get
        {
            if (abilityAreaOffset == null)
            {
                abilityAreaOffset = AbilityRangeHelper.GetAreaOffsets(false);
            }
            return abilityAreaOffset;
        }
    }

    public Dictionary<int, Number2[]> AbilityAreaOffsetLarge
    {
        get
        {
            if (abilityAreaOffsetLarge == null)
            {
                abilityAreaOffsetLarge = AbilityRangeHelper.GetAreaOffsets(true);
            }
            return abilityAreaOffsetLarge;
        }
    }

    /// <summary>
    /// Starts a shake with the given duration and strength. The helper is only created here, so
    /// StopShake, IsShaking and UpdateShake do nothing until this has run once. UpdateShake is not
    /// called from this class's Update, so another caller must call it each frame for the grid to
    /// move.
    /// </summary>
    public void StartShake(float shakeTime = 0.5f, float pow = 2f)
    {
        if (fieldShake == null)
        {
            fieldShake = new FieldShake(gameObject.transform.localPosition);
        }
        if (fieldShake != null)
        {
            fieldShake.StartShake(shakeTime, pow);
        }
    }
    
    public void StopShake()
    {
        if(fieldShake != null)
        {
            fieldShake.Stop();
            // Restores the resting position captured when the helper was made, so the grid is not
            // left at whatever offset the last shake frame produced.
            transform.localPosition = fieldShake.InitPos;
        }
    }
    
    public bool IsShaking()
    {
        if (fieldShake != null)
        {
            return fieldShake.IsShake();
        }
        return false;
    }

    public void UpdateShake()
    {
        if(fieldShake != null && fieldShake.IsShake())
        {
            fieldShake.Update();
            // Copies the helper's newly computed position onto the transform. Once IsShake turns
            // false this method stops writing, so only StopShake moves the grid back to its
            // resting spot.
            transform.localPosition = fieldShake.newPos;
        }
    }

    /// <summary>
    /// Built on first access from the unit root and this controller. CanMove below uses it to read
    /// each unit's field map and to test whether a unit could still move.
    /// </summary>
    private MoveRangeHelper moveRange;
    public MoveRangeHelper MoveRange {
        get
        {
            if (moveRange == null)
            {
                moveRange = MoveRangeHelper.Build(gameMain.UnitRoot, this);
            }
            return moveRange;
        }
    }

    /// <summary>
    /// Built lazily in the same way as MoveRange and kept for the controller's life.
    /// </summary>
    private SkillRangeHelper skillRange;
    public SkillRangeHelper SkillRange {
        get
        {
            if (skillRange == null)
            {
                skillRange = SkillRangeHelper.Build(gameMain.UnitRoot, this);
            }
            return skillRange;
        }
    }

    [SerializeField] private GameObject objSkillCo011Pfb;
    private SkillThrowObjEmitter skillCo011;
    /// <summary>
    /// The emitter comes from the serialized object through UnityUtility.GetComponent. On success
    /// it is parented here, placed at local z -1000 and initialised with this controller. If no
    /// component is found, the getter returns null and tries again on the next access. The other
    /// serialized-object getters below follow the same pattern without Init, each with its own
    /// local position.
    /// </summary>
    public SkillThrowObjEmitter SkillCo011 {
        get
        {
            if (skillCo011 == null)
            {
                skillCo011 = UnityUtility.GetComponent<SkillThrowObjEmitter>(objSkillCo011Pfb);
                if (skillCo011 != null)
                {
                    skillCo011.transform.SetParent(this.transform);
                    skillCo011.transform.localPosition = new Vector3(0f, 0f, -1000f);
                    skillCo011.Init(this);
                }
            }
            return skillCo011;
        }
    }

    [SerializeField]
    private GameObject objSkillCo011sPfb;

    private SkillEffWaveEmitter skillCo011s;
    public SkillEffWaveEmitter SkillCo011s
    {
        get
        {
            if (skillCo011s == null)
            {
                // Placed at local z -1, unlike SkillCo011 at -1000, and not initialised.
                skillCo011s = UnityUtility.GetComponent<SkillEffWaveEmitter>(objSkillCo011sPfb);
                if (skillCo011s != null)
                {
                    skillCo011s.transform.SetParent(this.transform);
                    skillCo011s.transform.localPosition = new Vector3(0f, 0f, -1f);
                }
            }
            return skillCo011s;
        }
    }

    [SerializeField] private GameObject objSkillCo013mPfb;
    private SkillArrowEmitter skillCo013m;
    public SkillArrowEmitter SkillCo013m {
        get
        {
            if (skillCo013m == null)
            {
                skillCo013m = UnityUtility.GetComponent<SkillArrowEmitter>(objSkillCo013mPfb);
                if (skillCo013m != null)
                {
                    skillCo013m.transform.SetParent(this.transform);
                    skillCo013m.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo013m;
        }
    }

    /// <summary>
    /// エフェクトスキル013h演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo013hPfb;
    private SkillCo013H skillCo013H;
    private SkillCo013H SkillCo013H
    {
        get
        {
            if (skillCo013H == null)
            {
                skillCo013H = UnityUtility.GetComponent<SkillCo013H>(objSkillCo013hPfb);
                if (skillCo013H != null)
                {
                    skillCo013H.transform.SetParent(this.transform);
                    skillCo013H.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo013H;
        }
    }

    /// <summary>
    /// エフェクトスキル010演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo010Pfb;
    private SkillCo010 skillCo010;
    private SkillCo010 SkillCo010
    {
        get
        {
            if (skillCo010 == null)
            {
                skillCo010 = UnityUtility.GetComponent<SkillCo010>(objSkillCo010Pfb);
                if (skillCo010 != null)
                {
                    skillCo010.transform.SetParent(this.transform);
                    skillCo010.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo010;
        }
    }

    /// <summary>
    /// エフェクトスキル011s2演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo011s2Pfb;
    private SkillCo011s2 skillCo011s2;
    private SkillCo011s2 SkillCo011s2
    {
        get
        {
            if (skillCo011s2 == null)
            {
                skillCo011s2 = UnityUtility.GetComponent<SkillCo011s2>(objSkillCo011s2Pfb);
                if (skillCo011s2 != null)
                {
                    skillCo011s2.transform.SetParent(this.transform);
                    skillCo011s2.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo011s2;
        }
    }

    /// <summary>
    /// エフェクトスキル017k演出
    /// </summary>
    private SkillCo017k skillCo017k;
    /// <summary>
    /// This getter has no serialized object. It builds a new empty GameObject and adds the
    /// component at runtime; if AddComponent gives null, the new object is destroyed so no empty
    /// object is left behind.
    /// </summary>
    public SkillCo017k SkillCo017k
    {
        get
        {
            if (skillCo017k == null)
            {
                GameObject skillCo017kObj = new GameObject("SkillCo017k");
                if (skillCo017kObj != null)
                {
                    skillCo017k = skillCo017kObj.AddComponent<SkillCo017k>();
                    if (skillCo017k != null)
                    {
                        skillCo017k.transform.SetParent(this.transform);
                        skillCo017k.transform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(skillCo017kObj);
                    }
                }
            }
            return skillCo017k;
        }
    }

    /// <summary>
    /// エフェクトスキル012r演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo012rPfb;
    private SkillCo012r skillCo012r;
    public SkillCo012r SkillCo012r
    {
        get
        {
            if (skillCo012r == null)
            {
                skillCo012r = UnityUtility.GetComponent<SkillCo012r>(objSkillCo012rPfb);
                if (skillCo012r != null)
                {
                    skillCo012r.transform.SetParent(this.transform);
                    skillCo012r.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo012r;
        }
    }

    /// <summary>
    /// エフェクトスキル018r演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo018rPfb;
    private SkillCo018r skillCo018r;
    public SkillCo018r SkillCo018r
    {
        get
        {
            if (skillCo018r == null)
            {
                skillCo018r = UnityUtility.GetComponent<SkillCo018r>(objSkillCo018rPfb);
                if (skillCo018r != null)
                {
                    skillCo018r.transform.SetParent(this.transform);
                    skillCo018r.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo018r;
        }
    }

    /// <summary>
    /// エフェクトスキル015n2演出
    /// </summary>
    private SkillCo015n2 skillCo015n2;
    public SkillCo015n2 SkillCo015n2
    {
        get
        {
            // Built at runtime like SkillCo017k, with nameTag as the name of the created object.
            var nameTag = "SkillCo015n2";
            if (skillCo015n2 == null)
            {
                GameObject skillCo015n2Obj = new GameObject(nameTag);
                if (skillCo015n2Obj != null)
                {
                    skillCo015n2 = skillCo015n2Obj.AddComponent<SkillCo015n2>();
                    if (skillCo015n2 != null)
                    {
                        skillCo015n2.transform.SetParent(this.transform);
                        skillCo015n2.transform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(skillCo015n2Obj);
                    }
                }
            }
            return skillCo015n2;
        }
    }

    /// <summary>
    /// エフェクトスキル019j演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo019jPfb;
    private SkillCo019j skillCo019j;
    public SkillCo019j SkillCo019j
    {
        get
        {
            if (skillCo019j == null)
            {
                skillCo019j = UnityUtility.GetComponent<SkillCo019j>(objSkillCo019jPfb);
                if (skillCo019j != null)
                {
                    skillCo019j.transform.SetParent(this.transform);
                    skillCo019j.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo019j;
        }
    }

    /// <summary>
    /// エフェクトスキル020r演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo020rPfb;
    private SkillCo020r skillCo020r;
    public SkillCo020r SkillCo020r
    {
        get
        {
            if (skillCo020r == null)
            {
                skillCo020r = UnityUtility.GetComponent<SkillCo020r>(objSkillCo020rPfb);
                if (skillCo020r != null)
                {
                    skillCo020r.transform.SetParent(this.transform);
                    skillCo020r.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo020r;
        }
    }

    /// <summary>
    /// エフェクトスキル021k演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo021kPfb;
    private SkillCo021k skillCo021k;
    public SkillCo021k SkillCo021k
    {
        get
        {
            if (skillCo021k == null)
            {
                skillCo021k = UnityUtility.GetComponent<SkillCo021k>(objSkillCo021kPfb);
                if (skillCo021k != null)
                {
                    skillCo021k.transform.SetParent(this.transform);
                    skillCo021k.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo021k;
        }
    }

    /// <summary>
    /// エフェクトスキル013ｋh演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo013khPfb;
    private SkillCo013kh skillCo013kh;
    public SkillCo013kh SkillCo013kh
    {
        get
        {
            if (skillCo013kh == null)
            {
                skillCo013kh = UnityUtility.GetComponent<SkillCo013kh>(objSkillCo013khPfb);
                if (skillCo013kh != null)
                {
                    skillCo013kh.transform.SetParent(this.transform);
                    skillCo013kh.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo013kh;
        }
    }

    /// <summary>
    /// スキル演出013kh終了確認
    /// </summary>
    public bool IsSkillCo013khEnd()
    {
        // Reads the backing field rather than the property, so asking whether the effect ended
        // never creates it. An effect that was never created counts as ended, so a caller waiting
        // on it does not wait forever.
        if (skillCo013kh == null)
        {
            return true;
        }
        return skillCo013kh.IsEnd();
    }

    /// <summary>
    /// エフェクトスキル010e演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo010ePfb;
    private SkillCo010e skillCo010e;
    public SkillCo010e SkillCo010e
    {
        get
        {
            if (skillCo010e == null)
            {
                skillCo010e = UnityUtility.GetComponent<SkillCo010e>(objSkillCo010ePfb);
                if (skillCo010e != null)
                {
                    skillCo010e.transform.SetParent(this.transform);
                    skillCo010e.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo010e;
        }
    }

    [SerializeField] private GameObject objSkillMovePfb;
    private SkillMoveExecController skillMove;
    /// <summary>
    /// Init gets this controller and the unit root before the object is reparented. Apart from
    /// SkillCo011, this is the only lazily obtained component here that is initialised.
    /// </summary>
    public SkillMoveExecController SkillMove
    {
        get
        {
            if (skillMove == null)
            {
                skillMove = UnityUtility.GetComponent<SkillMoveExecController>(objSkillMovePfb);
                if (skillMove != null)
                {
                    skillMove.Init(this, this.gameMain.UnitRoot);
                    skillMove.transform.SetParent(this.transform);
                    skillMove.transform.localPosition = Vector3.zero;
                }
            }
            return skillMove;
        }
    }

    private bool isSkillMoveSelecting;
    public bool IsSkillMoveSelecting
    {
        get { return this.isSkillMoveSelecting; }
        set { this.isSkillMoveSelecting = value; }
    }

    public bool IsSkillMoveUidsEmpty
    {
        get
        {
            // Reads the backing field directly, so testing for emptiness does not allocate the
            // list the way SkillMoveUids does.
            return skillMoveUids == null || skillMoveUids.Count == 0;
        }
    }

    /// <summary>
    /// Created on first read with room for four uids. Callers fill and clear it through the
    /// returned reference.
    /// </summary>
    List<int> skillMoveUids = null;
    public List<int> SkillMoveUids
    {
        get
        {
            if (skillMoveUids == null)
            {
                skillMoveUids = new List<int>(4);
            }
            return skillMoveUids;
        }
    }

    /// <summary>
    /// エフェクトスキル022m演出
    /// </summary>
    [SerializeField]
    private GameObject objSkillCo022mPfb;
    private SkillCo022m skillCo022m;
    public SkillCo022m SkillCo022m
    {
        get
        {
            if (skillCo022m == null)
            {
                skillCo022m = UnityUtility.GetComponent<SkillCo022m>(objSkillCo022mPfb);
                if (skillCo022m != null)
                {
                    skillCo022m.transform.SetParent(this.transform);
                    skillCo022m.transform.localPosition = Vector3.zero;
                }
            }
            return skillCo022m;
        }
    }

    private static readonly float musicVolumeStep = 0.3f;

    private AnimationController weatherBg;
    public AnimationController WeatherBg { get { return weatherBg; } set { weatherBg = value; } }


    /// <summary>
    /// Starts two emissions on the same SkillCo011 emitter for the same asset, side and type: one
    /// at once with the hit effect, and one 0.375 seconds later without it.
    /// </summary>
    public void StartSkillThorowEmit(int assetId, UnitStand stand, bool typeA)
    {
        StartCoroutine(CoSkillThrowEmit(assetId, 0f, stand, typeA, true));
        // *fade outとの兼ね合いで
        StartCoroutine(CoSkillThrowEmit(assetId, 0.375f, stand, typeA, false));
    }

    private IEnumerator CoSkillThrowEmit(int assetId, float delay, UnitStand stand, bool typeA, bool withHitEff)
    {
        // The wait comes before SkillCo011 is touched, so the emitter is created lazily by
        // whichever emission fires first.
        yield return new WaitForSeconds(delay);
        SkillCo011.SetupPos(assetId, stand, typeA, withHitEff);
    }

    public void StartSkillArrowEmit(int assetId, UnitStand stand)
    {
        // Only Player and Enemy choose a target list. Any other stand leaves targetUnits null, and
        // that null is what StartEffect receives.
        List<UnitController> targetUnits = null;
        switch (stand)
        {
            case UnitStand.Player:
                targetUnits = gameMain.UnitRoot.GetPlayerUnits(false, false);
                break;
            case UnitStand.Enemy:
                targetUnits = gameMain.UnitRoot.GetEnemyUnits(false, false);
                break;
            default:
                break;
        }

        SkillCo013m.StartEffect(assetId, targetUnits, MainCamera.gameObject.GetComponent<tk2dCustomCamera>());
    }

    public void StopSkillArrowEmit()
    {
        SkillCo013m.StopEffect();
    }

    /// <summary>
    /// Goes through the property, so asking before any start creates the arrow emitter.
    /// </summary>
    public bool IsSkillArrowEnd()
    {
        return SkillCo013m.IsEnd;
    }
    
    public void StartSkillCo013H(int assetId)
    {
        this.SkillCo013H.StartEffect(assetId, MainCamera.gameObject.GetComponent<tk2dCustomCamera>());
    }

    /// <summary>
    /// エフェクトスキル010演出開始・停止
    /// </summary>
    public void StartSkillCo010(int assetId, UnitController unit)
    {
        this.SkillCo010.StartEffect(assetId, unit, MainCamera.gameObject.GetComponent<tk2dCustomCamera>());
    }
    /// <summary>
    /// Like IsSkillArrowEnd, this reads through the property and creates the effect if it does not
    /// exist yet.
    /// </summary>
    public bool IsSkillCo010End()
    {
        return this.SkillCo010.IsEnd;
    }
    public void StopSkillCo010()
    {
        this.SkillCo010.StopEffect();
    }

    /// <summary>
    /// エフェクトスキル011s2演出開始・停止
    /// </summary>
    public void StartSkillCo011s2(int assetId, UnitController unit)
    {
        this.SkillCo011s2.StartEffect(assetId, unit, MainCamera.gameObject.GetComponent<tk2dCustomCamera>());
    }
    public bool IsSkillCo011s2End()
    {
        return this.SkillCo011s2.IsEnd;
    }
    public void StopSkillCo011s2()
    {
        this.SkillCo011s2.StopEffect();
    }

    /// <summary>
    /// 凶悪クエスト通知用フキダシのPrefab
    /// </summary>
    [SerializeField]
    private GameObject notoriousMsgPfb;

    /// <summary>
    /// 凶悪クエストの通知を出す
    /// </summary>
    public IEnumerator ShowNotoriousMessage(string msg, StaticSE seType, Action m = null, float delayTime = 0, float showTime = 1.5f)
    {
        // Nothing is shown for a null or empty message or a missing prefab. In that case, and when
        // the instance has no UnitMsgController (it is destroyed first), control falls through to
        // the end and m runs at once.
        if (!(string.IsNullOrEmpty(msg)) && notoriousMsgPfb != null)
        {
            GameObject textObj = Instantiate(notoriousMsgPfb);
            if (textObj != null)
            {
                UnitMsgController msgCtl = textObj.GetComponent<UnitMsgController>();
                if (msgCtl != null)
                {
                    // The message object is instantiated before this wait but is only parented and
                    // positioned afterwards, at local z -20, while the burst effect is placed at
                    // -10.
                    yield return new WaitForSeconds(delayTime);
                    textObj.transform.SetParent(gameObject.transform);
                    textObj.transform.localPosition = new Vector3(0, 0, -20f);
                    msgCtl.Show(msg, UnitController.SHOW_MSG_TYPE.Notorious);
                    // The burst effect starts 0.17 seconds after the message in its own coroutine.
                    // The sound plays only if the factory returns a clip for seType.
                    StartCoroutine(ShowNotoriousMessageEffect(0.17f));
                    AudioClip clip = GameFactory.Instance.GetStaticSe(seType);
                    if (clip != null)
                    {
                        SoundManager.Instance.PlayOneShot(clip);
                    }
                    yield return new WaitForSeconds(showTime);
                    // After showTime the message hides with animation. The object is destroyed and
                    // m is called only from the hide callback, and yield break skips the fallback
                    // call below, so m runs once. The coroutine ends before the hide has finished.
                    msgCtl.Hide(true, () =>
                    {
                        DestroyObject(textObj);
                        if (m != null)
                        {
                            m();
                        }
                    });
                    yield break;
                }
                else
                {
                    DestroyObject(textObj);
                }
            }

        }
        if (m != null)
        {
            m();
        }
    }

    public IEnumerator ShowNotoriousMessageEffect(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // Created after the delay. An object without an EffectController goes back through
        // DestroyEffect without playing; a played effect is not destroyed here.
        GameObject effObj = GameFactory.Instance.CreateEffect(GameEffect.NotoriousMessage);
        if (effObj != null)
        {
            EffectController effect = effObj.GetComponent<EffectController>();
            if (effect != null)
            {
                effObj.transform.SetParent(gameObject.transform);
                effObj.transform.localPosition = new Vector3(0, 0, -10f);
                effect.Play();
            }
            else
            {
                GameFactory.Instance.DestroyEffect(effObj);
                effObj = null;
            }
        }
    }

    /// <summary>
    /// トラップを設置する時のSE再生
    /// </summary>
    public static void PlaySeSetTrap()
    {
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.SetTrap));
    }

    /// <summary>
    /// Static, so every FieldRootController shares one blink rate and flag, and each instance's
    /// Update advances the same animator.
    /// </summary>
    private static FieldRootController.TrapRangeAlphaAnimator trapRangeAnim = new FieldRootController.TrapRangeAlphaAnimator();

    /// <summary>
    /// Current blink value between 0 and 1 for trap-range display; TrapRangeAlphaAnimator.Update
    /// shows how it moves.
    /// </summary>
    public float GetTrapRangeAnimRate()
    {
        return trapRangeAnim.Rate;
    }

    public bool GetShowTrapRangeBlink()
    {
        return trapRangeAnim.ShowBlink;
    }

    public void SetShowTrapRangeBlink(bool flag)
    {
        trapRangeAnim.ShowBlink = flag;
    }

    /// <summary>
    /// Produces a value that swings between 0 and 1 from the game clock and holds a blink on/off
    /// flag. OnStaticCurrent and OffStaticCurrent toggle the flag.
    /// </summary>
    class TrapRangeAlphaAnimator
    {
        private float rate;
        public float Rate { get { return rate; } }
        
        private bool showBlink;
        public bool ShowBlink { get { return showBlink; } set { showBlink = value; } }

        public void Update()
        {
            float speed = 1.05f;
            // Rate is |cos(Time.time × 1.05)|. It is 1 at time 0, reaches 0 when time × 1.05 = π/2
            // (about 1.50 seconds) and repeats about every 2.99 seconds. It depends only on
            // Time.time, not on deltaTime or pause state.
            rate = Mathf.Abs(Mathf.Cos(Time.time * speed));
        }
    }

    /// <summary>
    /// One full grid of cell objects under its own parent object. Panels are created in BuildFields
    /// and then reused: Setup reskins their cells for another stage, and SetPosition moves the
    /// whole panel to match its place in the queue.
    /// </summary>
    private class FieldPanel
    {
        public GameObject panel;
        public GameObject[,] fields;

        public FieldPanel(int stageId, GameObject root, int index, Vector2[,] fieldPos)
        {
            // The parent object is created under root, and SetPosition places it for queue slot
            // index before any cells are added.
            panel = new GameObject("Panel");
            fields = new GameObject[GamePlayManager.F_COL, GamePlayManager.F_ROW];
            panel.transform.parent = root.transform;
            SetPosition(index);

            // spriteIndex counts up from 1 in column order, all rows of column 0 first, so on a
            // non-tiling stage each cell shows its own numbered sprite. On a 5 × 5 grid, cell [1,
            // 2] gets 1 + 5 + 2 = 8. Tiling stages keep whatever sprite the factory gave.
            int spriteIndex = 1;
            bool isTiling = GameUtility.IsTilingStage(stageId);
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    Vector2 pos = fieldPos[c, r];
                    GameObject field = GameFactory.Instance.CreateField(stageId);
                    if (!isTiling)
                    {
                        FieldController fieldController = field.GetComponent<FieldController>();
                        fieldController.SetSprite(spriteIndex);
                    }
                    field.transform.parent = panel.transform;
                    field.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
                    fields[c, r] = field;
                    ++spriteIndex;
                }
            }
        }

        /// <summary>
        /// Reskins an existing panel for another stage without recreating cells. Each
        /// FieldController gets the stage and its sprite data, and non-tiling stages get the same
        /// column-order sprite numbering as the constructor. The panel's position is not changed
        /// here.
        /// </summary>
        public void Setup(int stageId)
        {
            int spriteIndex = 1;
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    GameObject field = fields[c, r];
                    FieldController fieldController = field.GetComponent<FieldController>();
                    fieldController.Setup(stageId, GameFactory.Instance.StageSprite(stageId));
                    if (!GameUtility.IsTilingStage(stageId))
                    {
                        fieldController.SetSprite(spriteIndex);
                    }
                    ++spriteIndex;
                }
            }
        }

        public void SetPosition(int index)
        {
            if (panel == null)
            {
                return;
            }

            // The offset depends on the current area's nextDirec: 0 places later panels toward -x,
            // 1 toward +x, 2 toward +y and 3 toward -y, each one whole grid further than the slot
            // before. Slot 0 stays at the origin with z 0, and other slots go to panelBehindPosZ.
            // The slide animations move the other way, so the next panel arrives at the origin.
            Action[] setPositions = new Action[]
            {
                () =>
                {
                    // Horizontal directions use the cell pitch times F_ROW, and vertical ones the
                    // pitch times F_COL. For example, direction 0 with index 1 puts the panel at x
                    // = -(F_SIZE + F_OFFSET) × F_ROW.
                    float length = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * GamePlayManager.F_ROW;
                    panel.transform.localPosition = new Vector3(-length * index, 0f, index == 0 ? 0f : panelBehindPosZ);
                },
                () =>
                {
                    float length = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * GamePlayManager.F_ROW;
                    panel.transform.localPosition = new Vector3(length * index, 0f, index == 0 ? 0f : panelBehindPosZ);
                },
                () =>
                {
                    float length = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * GamePlayManager.F_COL;
                    panel.transform.localPosition = new Vector3(0f, length * index, index == 0 ? 0f : panelBehindPosZ);
                },
                () =>
                {
                    float length = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) * GamePlayManager.F_COL;
                    panel.transform.localPosition = new Vector3(0f, -length * index, index == 0 ? 0f : panelBehindPosZ);
                },
            };

            AreaMasterModel area = GamePlayManager.Instance.Area;
            // A missing area, or a direction of 4 or more, falls back to direction 0.
            if (area == null || area.nextDirec >= setPositions.Length)
            {
                setPositions[0]();
                return;
            }
            setPositions[area.nextDirec]();
        }

        /// <summary>
        /// Returns every cell to the factory, then the panel object, and drops both references, so
        /// the panel cannot be used afterwards.
        /// </summary>
        public void Remove()
        {
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    GameFactory.Instance.DestroyField(fields[c, r]);
                }
            }
            fields = null;
            GameFactory.Instance.DestroyObject(panel);
            panel = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void Start()
    {
        base.Start();
        // These clears go through static calls on AwakenItemGenerate and AwakenSkillPillar,
        // without animation, so the awaken items and pillar hits they hold start empty before play
        // begins.
        AwakenItemGenerate.ClearAwakenFieldItems(false);
        AwakenSkillPillar.ClearHitSkillPillar();
    }

    // TurnStart処理
    public void StartTurn(UnitStand turnStand)
    {
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                // Only active traps are synced to the side whose turn begins; inactive controllers
                // are left as they are.
                var fsidc = GetFieldSkillController(c, r);
                if (fsidc != null && fsidc.IsActive)
                {
                    fsidc.SyncStand(turnStand);
                }
            }
        }
    }

    public void BuildFields()
    {
        // The current panel uses the stage of AreaIndex in queue slot 0. The next panel uses
        // AreaIndex + 1, or the same stage again when the current area is the last. For example,
        // with AreaNum 3 and index 2, both panels use area 2's stage. The next panel stays
        // inactive until GoNextAreaMove activates every panel.
        int index = GamePlayManager.Instance.AreaIndex;
        FieldRootController.FieldPanel currentPanel = new FieldRootController.FieldPanel(GamePlayManager.Instance.GetAreaStageId(index), this.gameObject, 0, gameMain.FieldDefaultPos);
        fieldPanelQue.Enqueue(currentPanel);
        int nextIndex = 1;
        if ((index + 1) >= GamePlayManager.Instance.AreaNum)
        {
            nextIndex = 0;
        }
        FieldRootController.FieldPanel nextPanel = new FieldRootController.FieldPanel(GamePlayManager.Instance.GetAreaStageId(index + nextIndex), this.gameObject, 1, gameMain.FieldDefaultPos);
        fieldPanelQue.Enqueue(nextPanel);
        UnityUtility.Deactive(nextPanel.panel);

        // Lookups use the current panel's cells. fields is sized from that grid and filled, and
        // each trap controller is told its coordinates. Calling BuildFields again would enqueue
        // two more panels behind the existing ones.
        fieldGameObjs = currentPanel.fields;

        int cnum = fieldGameObjs.GetLength(0);
        int rnum = fieldGameObjs.GetLength(1);
        fields = new FieldController[cnum, rnum];
        ReloadFieldController();

        InitFieldSkillController();
    }

    private void ReloadFieldController()
    {
        // Refreshes every cell's FieldController from fieldGameObjs into the existing fields
        // array, so fields must already be allocated with the same size.
        var cnum = fieldGameObjs.GetLength(0);
        var rnum = fieldGameObjs.GetLength(1);
        for (int r = 0; r < rnum; r++)
        {
            for (int c = 0; c < cnum; c++)
            {
                fields[c, r] = fieldGameObjs[c, r].GetComponent<FieldController>();
            }
        }
    }

    private void InitFieldSkillController()
    {
        // 　スキルコンポーネント
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                // Each cell's trap controller learns its own column and row here, at build time.
                FieldSkillController fsc = GetFieldSkillController(c, r);
                if (fsc != null)
                {
                    fsc.SetPos(c, r);
                }
            }
        }
    }

    void Update()
    {
        // Order each frame: trap blink rate, then the stepped and boss slides, then depth and
        // alpha from unit positions. GoNextAreaMove sets only one slide flag, and both slides
        // share the same timer and length fields.
        float deltaTime = Time.deltaTime;

        trapRangeAnim.Update();

        AreaMoveAnimation(deltaTime);
        BossAreaMoveAnimation(deltaTime);

        UpdateObjZState();
    }

    //MainController.LateUpdateで一つ前の状態に基づいて表示順を決定するために、
    //Unitのアップデート後に決定する
    private void UpdateObjZState()
    {
        //覚醒時に発動する
        FieldItemController[,] visibleAwakenItems = AwakenItemGenerate.GetAwakenFieldItems(0);
        // Index 0 and 1 select the visible and invisible awaken item grids. Either may be null and
        // is then skipped.
        FieldItemController[,] invisibleAwakenItems = AwakenItemGenerate.GetAwakenFieldItems(1);

        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                // existUnit drives everything this cell shows about occupancy: the field object's
                // depth, the IsOnUnit flag in each item grid, and the slate's alpha, which drops
                // to 0.5 while a unit stands on it.
                bool existUnit = gameMain.UnitRoot.GetUnit(c, r) != null;

                FieldController fieldController = GetFieldController(c, r);
                if (fieldController != null)
                {
                    FieldController field = fieldController;
                    if (field != null)
                    {
                        if (field.FieldObj != null)
                        {
                            field.FieldObj.UpdateZ(existUnit);
                        }
                    }
                }
            
                if (VisibleFieldItems != null && VisibleFieldItems[c, r] != null)
                {
                    VisibleFieldItems[c, r].IsOnUnit = existUnit;
                }
            
                if (visibleAwakenItems != null && visibleAwakenItems[c, r] != null)
                {
                    visibleAwakenItems[c, r].IsOnUnit = existUnit;
                }

                if (invisibleAwakenItems != null && invisibleAwakenItems[c, r] != null)
                {
                    invisibleAwakenItems[c, r].IsOnUnit = existUnit;
                }
            
                if (ExistSlate(c, r))
                {
                    slateField.SetSlateAlpha((existUnit) ? 0.5f : 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// State shared by both slide animations. The timer counts the current step or pause, and
    /// beforeMoveLength is how far the current step has already moved, so each frame applies only
    /// the difference. areaMoveCounter tells a moving step from the pause between steps, and
    /// areaMoveCount counts finished steps.
    /// </summary>
    private bool isAreaMoveAnimation = false;
    private float areaMoveAnimationTimer = 0;
    private float beforeMoveLength = 0.0f;
    private bool areaMoveCounter = false;
    private int areaMoveCount = 0;
    /// <summary>
    /// Slides the panels one cell pitch at a time, F_ROW times. Each step lasts 0.3 seconds and is
    /// followed by a 0.1 second pause. The pause ends by playing the move sound and telling the
    /// unit root to start its own step. GoNextAreaMove starts the first step directly with
    /// areaMoveCounter already set.
    /// </summary>
    private void AreaMoveAnimation(float deltaTime)
    {
        if (!isAreaMoveAnimation)
        {
            return;
        }

        areaMoveAnimationTimer += deltaTime;
        if (areaMoveCounter)
        {
            //移動中
            if (areaMoveAnimationTimer < areaMoveAnimationTime)
            {
                // Sine easing over the step: length = sin(90° × t / 0.3) × pitch, so at t = 0.15
                // the panels are about 0.707 of a pitch along. Only the change since the previous
                // frame is added, and the frame that reaches 0.3 adds nothing. The small rest of
                // each step is left for MovedSetPanelPosition, which places the panels exactly.
                float length = Mathf.Sin(90.0f * areaMoveAnimationTimer / areaMoveAnimationTime * Mathf.Deg2Rad) * areaMoveLength;
                float dif = length - beforeMoveLength;
                beforeMoveLength = length;
                foreach (var fp in fieldPanelQue)
                {
                    Vector3 pos = fp.panel.transform.localPosition;
                    var area = GamePlayManager.Instance.Area;
                    var beforeArea = GamePlayManager.Instance.BeforeArea;
                    // The direction comes from the area being left (BeforeArea) when known, then
                    // from the current area, and otherwise defaults to 0. Each case moves opposite
                    // to the side on which SetPosition put the next panel, so that panel slides
                    // toward the origin.
                    int nextDir = 0;
                    if (beforeArea != null)
                    {
                        nextDir = beforeArea.nextDirec;
                    }
                    else if (area != null)
                    {
                        nextDir = area.nextDirec;
                    }
                    switch (nextDir)
                    {
                        default:
                            fp.panel.transform.localPosition = new Vector3(pos.x + dif, pos.y, FieldRootController.panelBehindPosZ);
                            break;
                        case 1:
                            fp.panel.transform.localPosition = new Vector3(pos.x - dif, pos.y, FieldRootController.panelBehindPosZ);
                            break;
                        case 2:
                            fp.panel.transform.localPosition = new Vector3(pos.x, pos.y - dif, FieldRootController.panelBehindPosZ);
                            break;
                        case 3:
                            fp.panel.transform.localPosition = new Vector3(pos.x, pos.y + dif, FieldRootController.panelBehindPosZ);
                            break;
                    }
                }
            }
            else
            {
                //カウントをインクリメント
                ++areaMoveCount;
                //移動終了
                if (areaMoveCount == GamePlayManager.F_ROW)
                {
                    // After the F_ROW-th step the old front panel is reused and the grid snapped
                    // into place before the finish callback runs, so the callback already sees the
                    // new area's cells.
                    MovedSetPanelPosition();
                    areaMoveAnimationTimer = 0;
                    isAreaMoveAnimation = false;
                    FinishAreaMove();
                }
                else
                {
                    // The background swaps once, when at least F_ROW / 2 steps have finished. This
                    // is integer division, so on 5 rows it happens after step 2.
                    if (whenChangeBg != null && areaMoveCount >= GamePlayManager.F_ROW / 2)
                    {
                        whenChangeBg();
                        whenChangeBg = null;
                    }
                    areaMoveAnimationTimer = 0;
                    areaMoveCounter = false;
                }
            }
        }
        else
        {   //次の移動までのインターバル
            if (areaMoveAnimationTimer > areaMoveIntervalTime)
            {
                SoundManager.Instance.PlayMove();
                gameMain.UnitRoot.StartAreaMove();
                areaMoveCounter = true;
                beforeMoveLength = 0.0f;
                areaMoveAnimationTimer = 0;
            }
        }
    }

    private bool isBossAreaMoveAnimation = false;
    /// <summary>
    /// Slides the full grid length, pitch × F_ROW, in one eased sweep of 2.2 seconds instead of
    /// separate steps. It swaps the background once past 1.1 seconds and finishes the same way as
    /// the stepped move.
    /// </summary>
    private void BossAreaMoveAnimation(float deltaTime)
    {
        if (!isBossAreaMoveAnimation)
        {
            return;
        }

        areaMoveAnimationTimer += deltaTime;
        if (whenChangeBg != null && areaMoveAnimationTimer > lastAreaMoveAnimationTime * 0.5f)
        {
            whenChangeBg();
            whenChangeBg = null;
        }
        if (areaMoveAnimationTimer < lastAreaMoveAnimationTime)
        {
            float length = Mathf.Sin(90.0f * areaMoveAnimationTimer / lastAreaMoveAnimationTime * Mathf.Deg2Rad) * (areaMoveLength * GamePlayManager.F_ROW);
            float dif = length - beforeMoveLength;
            beforeMoveLength = length;

            foreach (var fp in fieldPanelQue)
            {
                Vector3 pos = fp.panel.transform.localPosition;
                var area = GamePlayManager.Instance.Area;
                var beforeArea = GamePlayManager.Instance.BeforeArea;
                int nextDir = 0;
                if (beforeArea != null)
                {
                    nextDir = beforeArea.nextDirec;
                }
                else if (area != null)
                {
                    nextDir = area.nextDirec;
                }
                switch (nextDir)
                {
                    default:
                        fp.panel.transform.localPosition = new Vector3(pos.x + dif, pos.y, FieldRootController.panelBehindPosZ);
                        break;
                    case 1:
                        fp.panel.transform.localPosition = new Vector3(pos.x - dif, pos.y, FieldRootController.panelBehindPosZ);
                        break;
                    case 2:
                        fp.panel.transform.localPosition = new Vector3(pos.x, pos.y - dif, FieldRootController.panelBehindPosZ);
                        break;
                    case 3:
                        fp.panel.transform.localPosition = new Vector3(pos.x, pos.y + dif, FieldRootController.panelBehindPosZ);
                        break;
                }

            }
        }
        else
        {
            MovedSetPanelPosition();
            areaMoveAnimationTimer = 0;
            isBossAreaMoveAnimation = false;
            FinishAreaMove();
        }
    }

    private void FinishAreaMove()
    {
        // Both slides end here. The music goes back to volume 1, which undoes the 0.3 set by
        // GoNextAreaMove on the sweep path, and then the finish callback runs.
        SoundManager.Instance.SetMusicVolume(1, musicVolumeStep);
        if (finishNextAreaAnimation != null)
        {
            finishNextAreaAnimation();
        }
    }

    /// <summary>
    /// The front panel has finished leaving. It is reskinned for the area after the new current one
    /// (AreaIndex + 1), or for the current area when this is the last, then moved to the back and
    /// hidden. SetPosition lays the queue out again, and the new front panel becomes the lookup
    /// grid and refills fields.
    /// </summary>
    private void MovedSetPanelPosition()
    {
        //先頭は移行完了したので、次のエリアとして再利用する
        var removedPanel = fieldPanelQue.Dequeue();
        if (!GamePlayManager.Instance.IsLastArea)
        {
            removedPanel.Setup(GamePlayManager.Instance.GetAreaStageId(GamePlayManager.Instance.AreaIndex + 1));
        }
        else
        {
            removedPanel.Setup(GamePlayManager.Instance.GetAreaStageId(GamePlayManager.Instance.AreaIndex));
        }
        fieldPanelQue.Enqueue(removedPanel);
        UnityUtility.Deactive(removedPanel.panel);

        int index = 0;
        foreach (var fp in fieldPanelQue)
        {
            fp.SetPosition(index);
            if (index == 0)
            {
                fieldGameObjs = fp.fields;
                ReloadFieldController();
            }
            ++index;
        }
    }

    /// <summary>
    /// フィールドアイテムの復帰
    /// </summary>
    public void ResumeFieldItem()
    {
        //目に見えるもの
        int[,] fItemInfos = GamePlayManager.Instance.ResumeFieldItem; //[列][行]
        // The resume grids are indexed [col, row], and an id of 0 or less means an empty cell.
        // Visible and invisible items are created without showing; that records them for the
        // ShowFieldItem call at the end.
        if (fItemInfos != null)
        {
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    var fitemId = fItemInfos[c, r];
                    if (fitemId > 0)
                    {
                        CreateFieldItem(fitemId, c, r, true, false);
                    }
                }
            }
        }

        //目に見えないもの
        int[,] invisibleFitemInfos = GamePlayManager.Instance.ResumeInvisibleFieldItem; //[列][行]
        if (invisibleFitemInfos != null)
        {
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    var withoutVisibleitemId = invisibleFitemInfos[c, r];
                    if (withoutVisibleitemId > 0)
                    {
                        CreateFieldItem(withoutVisibleitemId, c, r, false, false);
                    }
                }
            }
        }

        //覚醒時に発動
        int[][,] awakenFitemInfos = GamePlayManager.Instance.ResumeAwakenFieldItem;
        int[,] awakenFitemUserUids = GamePlayManager.Instance.ResumeFieldItemUnitUid;
        int[,] awakenFitemVals = GamePlayManager.Instance.ResumeFieldItemVal;
        if (awakenFitemInfos != null)
        {
            // Awaken items come in two grids, type 0 and 1. The owner uid and value default to 0
            // when their grids are missing.
            for (int t = 0; t < 2; ++t)
            {
                int[,] visibleTypeInfo = awakenFitemInfos[t];
                for (int c = 0; c < GamePlayManager.F_COL; ++c)
                {
                    for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                    {
                        var awakenItemId = visibleTypeInfo[c, r];
                        if (awakenItemId > 0)
                        {
                            int uidUnit = 0;
                            if (awakenFitemUserUids != null)
                            {
                                uidUnit = awakenFitemUserUids[c, r];
                            }
                            int val = 0;
                            if (awakenFitemVals != null)
                            {
                                val = awakenFitemVals[c, r];
                            }
                            AwakenItemGenerate.CreateFieldAwakenItem(this, awakenItemId, c, r, t, uidUnit, val, true, false);
                        }
                    }
                }
            }
        }

        // NOTE: トラップ類のハマり防止
        this.ShowFieldItem();
    }

    /// <summary>
    /// フィールドスキルの復帰
    /// </summary>
    public void ResumeFieldSkill(UnitRootController unitRoot)
    {
        // dicSp caches the sprite collection for each skill object asset id, so a trap repeated on
        // several cells loads its object once. Cells whose saved UserId is 0 or less are skipped.
        Dictionary<int, tk2dSpriteCollectionData> dicSp = null;
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                var fieldSkillInfo = GamePlayManager.Instance.ResumeFieldSkill[c, r];
                FieldController field;
                if (fieldSkillInfo.UserId > 0 && GetFieldController(c, r, out field))
                {
                    FieldSkillController ctl = field.FieldTrap;

                    tk2dSpriteCollectionData outFieldSkillTexCol = null;
                    // An asset id of 0 or less builds the trap with no sprite collection. A loaded
                    // object without tk2dSpriteCollectionData is given back at once and not
                    // cached, so the next cell with that id loads it again.
                    if (0 < fieldSkillInfo.SkillObjAssetId)
                    {
                        if (dicSp == null)
                        {
                            dicSp = new Dictionary<int, tk2dSpriteCollectionData>();
                        }
                        if (dicSp.ContainsKey(fieldSkillInfo.SkillObjAssetId))
                        {
                            outFieldSkillTexCol = UnityUtility.GetValue<int, tk2dSpriteCollectionData>(dicSp, fieldSkillInfo.SkillObjAssetId, null);
                        }
                        else
                        {
                            GameObject spObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(fieldSkillInfo.SkillObjAssetId);
                            if (spObj != null)
                            {
                                outFieldSkillTexCol = spObj.GetComponent<tk2dSpriteCollectionData>();
                                if (outFieldSkillTexCol == null)
                                {
                                    UnitFactory.Instance.DestroySkillObject(fieldSkillInfo.SkillObjAssetId, spObj);
                                }
                                else
                                {
                                    dicSp.Add(fieldSkillInfo.SkillObjAssetId, outFieldSkillTexCol);
                                }
                            }
                        }
                    }
                    // Each restored trap is built with the current turn and the resume flag set to
                    // true, then shown without animation.
                    ctl.Build(fieldSkillInfo, GamePlayManager.Instance.CurrentTurn, true, fieldSkillInfo.Attr, this, outFieldSkillTexCol);
                    ctl.Show(false, GamePlayManager.Instance.CurrentTurn);
                }
            }
        }

        // After all traps are built, each cached object is handed back to
        // UnitFactory.DestroySkillObject and the cache is dropped.
        if (dicSp != null)
        {
            foreach (int key in dicSp.Keys)
            {
                tk2dSpriteCollectionData outFieldSkillTexCol = UnityUtility.GetValue<int, tk2dSpriteCollectionData>(dicSp, key, null);
                if (outFieldSkillTexCol != null)
                {
                    UnitFactory.Instance.DestroySkillObject(key, outFieldSkillTexCol.gameObject);
                }
            }
            dicSp.Clear();
            dicSp = null;
        }
    }

    /// <summary>
    /// フィールドオブジェクトの復帰
    /// </summary>
    public void ResumeFieldObject()
    {
        // The seven resume grids are parallel and indexed [col, row]. When the object grid exists,
        // the other grids are read at the same cell without null checks of their own. Cells
        // holding FieldObject.None are skipped.
        int[,] fieldObjs = GamePlayManager.Instance.ResumeFieldObject;
        int[,] fieldObjPrms = GamePlayManager.Instance.ResumeFieldObjectParams;
        int[,] fieldObjPrms2 = GamePlayManager.Instance.ResumeFieldObjectParams2;
        int[,] fieldObjPrms3 = GamePlayManager.Instance.ResumeFieldObjectParams3;
        int[,] fieldObjLavaDamageTimes = GamePlayManager.Instance.ResumeFieldObjectLavaDamageTimes;
        int[,] fieldObjLavaDamageUid = GamePlayManager.Instance.ResumeFieldObjectLavaDamageUid;
        int[,] fieldObjAttrs = GamePlayManager.Instance.ResumeFieldObjectAttr;

        if (fieldObjs != null)
        {
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    var objId = (FieldObject)fieldObjs[c, r];
                    if (objId == FieldObject.None)
                    {
                        continue;
                    }
                    int prm1 = fieldObjPrms[c, r];
                    int prm2 = fieldObjPrms2[c, r];
                    int prm3 = fieldObjPrms3[c, r];
                    SetFieldObject(objId, prm1, prm2, prm3, c, r, fieldObjLavaDamageTimes[c, r], fieldObjLavaDamageUid[c, r], fieldObjAttrs[c, r]);
                }
            }
        }

        // Shows the restored objects without animation. ShowFieldObject returns early outside
        // dungeons and in the tutorial.
        ShowFieldObject(false);
    }

    /// <summary>
    /// フィールドスロットの復帰
    /// </summary>
    public void ResumeSlate()
    {
        // An empty saved index means there was no slate. Otherwise the slate goes on the current
        // grid's cell in continue mode, and both slateField and slateIndex are set, since
        // ExistSlate(col, row) needs both.
        Number2 slateTemp = GamePlayManager.Instance.ResumeSlateIndex;
        if (slateTemp.IsEmpty)
        {
            return;
        }

        slateField = GetFieldController(slateTemp.col, slateTemp.row);
        slateField.SetSlate(true);
        slateIndex = slateTemp;
    }

    public void SetFieldObject(FieldObject _id, int val1, int val2, int val3, int col, int row, int lavaDamageTimes = 0, int lavaDamageUid = 0, int attr = 0)
    {
        FieldController field = GetFieldController(col, row);
        // Creates the object for the current area's stage through the factory and hands it to the
        // cell. Lava damage count, owner uid and attr default to 0.
        field.SetFieldObject(GameFactory.Instance.CreateFieldObj(GamePlayManager.Instance.AreaStageId, _id, val1, val2, val3, col, row, lavaDamageTimes, lavaDamageUid, attr));
    }

    /// <summary>
    /// 再配置
    /// </summary>
    public void SetSkillFieldObject(FieldObject id, int prm1, int prm2, int prm3, int col, int row)
    {
        // Clears whatever object the cell holds with a 0.2 second animation, then places the new
        // one with attr 1. SetSkillFieldObjectWhenContinue recognises such objects by the lowest
        // attr bit.
        RemoveFieldObj(col, row, false, 0.2f);
        SetFieldObject(id, prm1, prm2, prm3, col, row, 0, 0, 1);
    }

    /// <summary>
    /// そのマスが置ける位置か判定
    /// </summary>
    /// <returns></returns>
    public bool ForcePlaceable(FieldObject fObjType)
    {
        // These three types ignore units and the slate in GetFields and skip the reachability
        // check in SetFieldObj. Visible items may also go on cells that hold one of them.
        switch (fObjType)
        {
            case FieldObject.PoisonSwamp:
            case FieldObject.AroundAttack:
            case FieldObject.Lava:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// ユニットが通っても死なない場所か
    /// </summary>
    /// <returns></returns>
    private bool CanMove(List<UnitController> units, int fCol, int fRow, bool canMove)
    {
        // Returns false as soon as one unit that can move at all would be stuck. For each unit,
        // the nine entries of its 3 × 3 MvRge are summed, and a sum of 0 skips it. Otherwise the
        // candidate cell is marked CanNotMove in its MoveRange field map when canMove is false,
        // and MoveRange.CanMove tests from the unit's current cell. An empty list returns true.
        bool ret = true;
        for (int i = 0; i < units.Count; i++)
        {
            UnitController uc = units[i];
            int[,] mvRgn = uc.MvRge;
            int count = 
            mvRgn[0, 0] + mvRgn[0, 1] + mvRgn[0, 2] + 
            mvRgn[1, 0] + mvRgn[1, 1] + mvRgn[1, 2] + 
            mvRgn[2, 0] + mvRgn[2, 1] + mvRgn[2, 2];

            if (count == 0)
            {
                continue;
            }

            var map = MoveRange.GetFieldMap(uc.Uid, uc.Stand);
            if (!canMove)
            {
                map[fCol,fRow] = MoveRangeHelper.ObjType.CanNotMove;
            }
            // Walkableでなければならない
            Number2 uIndex = this.gameMain.UnitRoot.GetIndexFromUid(uc.Uid, false);
            if (!MoveRange.CanMove(uc, uIndex.col, uIndex.row, false, map))
            {
                // どこかで発見したら終了
                ret = false;
                break;
            }
        }

        return ret;
    }

    public static bool IsAbstructPos(int pos)
    {
        // Values at or above FIELDOBJ_POS_OFFSET name one specific cell; lower values pick one of
        // the placement maps built by GetMap.
        return pos >= GameUtility.FIELDOBJ_POS_OFFSET;
    }

    struct StFieldData
    {
        /// <summary>
        /// A candidate cell for a field object: its controller and its coordinates.
        /// </summary>
        public FieldController field;
        public int col;
        public int row;

        public StFieldData(FieldController _field, int _col, int _row)
        {
            field = _field;
            col = _col;
            row = _row;
        }
    }
    /// <summary>
    /// Shared result buffer of GetFields. Each call clears, refills and returns it, so a returned
    /// list is valid only until the next call.
    /// </summary>
    List<StFieldData> fieldsTempList = new List<StFieldData>();

    private List<StFieldData> GetFields(int pos, FieldObject fobjType)
    {
        FieldRootController.FieldPanel fp = this.fieldPanelQue.Peek();

        fieldsTempList.Clear();

        bool isAbs = IsAbstructPos(pos);

        if (isAbs)
        {
            // For a named cell, the offset is subtracted and the 1-based number n becomes col = (n
            // - 1) / F_COL, row = (n - 1) % F_COL; with 5 columns, n = 8 gives col 1, row 2. n of
            // 0 or less yields an empty list. The cell is offered only if it has no unit and no
            // slate, unless the type is force-placeable.
            pos -= GameUtility.FIELDOBJ_POS_OFFSET;

            // 抽象位置の計算
            if (0 < pos)
            {
                int col = (pos - 1) / GamePlayManager.F_COL;
                int row = (pos - 1) % GamePlayManager.F_COL;

                if (ForcePlaceable(fobjType) || (gameMain.UnitRoot.GetUnit(col, row) == null && !ExistSlate(col, row)))
                {
                    var field = fp.fields[col, row].GetComponent<FieldController>();
                    fieldsTempList.Add(new StFieldData(field, col, row));
                }
            }

            return fieldsTempList;
        }

        // Here pos is below the offset and indexes one of four maps, so it must be 0 to 3. All
        // four maps are built on every call, and each build draws from the FieldObject random key
        // even though only map[pos] is used. The flag passed reduces to ForcePlaceable(fobjType),
        // since isAbs is false on this path.
        bool[][,] fmap = new bool[][,] { 
            this.GetMap(0, isAbs || ForcePlaceable(fobjType)),
            this.GetMap(1, isAbs || ForcePlaceable(fobjType)),
            this.GetMap(2, isAbs || ForcePlaceable(fobjType)),
            this.GetMap(3, isAbs || ForcePlaceable(fobjType)),
        };
        bool[,] map = fmap[pos];

        // 座標位置
        for (int ci = 0; ci < GamePlayManager.F_COL; ++ci)
        {
            for (int ri = 0; ri < GamePlayManager.F_ROW; ++ri)
            {
                // A cell is a candidate when its map entry is set and, for a type that is not
                // force-placeable, it holds no unit and no slate.
                if (!map[ci,ri])
                {
                    continue;
                }
                if (!ForcePlaceable(fobjType) && gameMain.UnitRoot.GetUnit(ci, ri) != null)
                {
                    continue;
                }
                if (!ForcePlaceable(fobjType) && ExistSlate(ci, ri))
                {
                    continue;
                }

                var field = fp.fields[ci,ri].GetComponent<FieldController>();
                fieldsTempList.Add(new StFieldData(field, ci, ri));
            }
        }

        return fieldsTempList;
    }

    // 小さいマップを元に作成
    static readonly int[][] safe4x4_layoutsAll = new int[][]{
        new int[]{ 5, 6, 7, 13, 15, 16},
        new int[]{ 1, 3, 5, 7, 11, 13},
        new int[]{ 1, 2, 4, 10, 12, 16},
        new int[]{ 4, 6, 9, 12, 13, 16},
    };
    static readonly int[][] safe4x4_layoutsCenter = new int[][]{
        new int[]{ 6, 7, 10, 11},
    };
    static readonly int[][] safe4x4_layoutsCenterPlus = new int[][]{
        new int[]{ 3, 10, 11, 14},
        new int[]{ 3, 5, 10, 16},
        new int[]{ 6, 7, 11, 13},
        new int[]{ 1, 6, 8, 14},
    };
    static readonly int[][] safe4x4_layoutsCenter2Lines = new int[][]{
        new int[]{ 3, 6, 7, 14, 15},
        new int[]{ 7, 10, 11, 14, 15},
        new int[]{ 2, 3, 10, 14, 15},
        new int[]{ 2, 6, 7, 10, 11},
    };

    // 大きいマップを元に作成
    static readonly int[][] safe5x5_generatorALL = new int[][]{
        new int[]{ 7, 9, 17},
        new int[]{ 7, 9, 19},
        new int[]{ 7, 17, 19},
        new int[]{ 9, 17, 19},
    };
    static readonly int[][] safe5x5_layoutsCenter = new int[][]{
        new int[]{ 7, 9, 13, 17, 19},
        new int[]{ 7, 8, 9, 17, 18, 19},
        new int[]{ 7, 12, 17, 9, 14, 19},
    };
    static readonly int[][] safe5x5_layoutsCenterPlus = new int[][]{
        new int[]{ 3, 4, 7, 14, 17, 22, 23},
        new int[]{ 3, 4, 12, 13, 14, 22, 23},
        new int[]{ 2, 3, 7, 14, 18, 22, 23},
        new int[]{ 4, 7, 12, 13, 17, 18, 19},
    };
    static readonly int[][] safe5x5_layoutsCenter3Lines = new int[][]{
        new int[]{ 2, 3, 4, 8, 18, 22, 23},
        new int[]{ 3, 8, 9, 17, 18, 23},
        new int[]{ 2, 7, 8, 14, 17, 18},
        new int[]{ 2, 4, 12, 14, 22, 24},
    };

    /// <summary>
    /// Each table lists alternative layouts of 1-based cell numbers for one map index of GetMap:
    /// safe4x4 for 4 × 4 fields and safe5x5 for 5 × 5 fields. Cells are numbered down each column,
    /// so on 5 × 5, 7 is col 1, row 1 and 13 is col 2, row 2.
    /// </summary>
    static readonly int[][][] safe4x4 = new int[][][]{
        safe4x4_layoutsAll,
        safe4x4_layoutsCenter,
        safe4x4_layoutsCenterPlus,
        safe4x4_layoutsCenter2Lines,
    };
    /// <summary>
    /// For 5 × 5, map index 0 holds seed cells that GetMap extends with one random extra cell each;
    /// the other entries are used as listed.
    /// </summary>
    static readonly int[][][] safe5x5 = new int[][][]{
        safe5x5_generatorALL,
        safe5x5_layoutsCenter,
        safe5x5_layoutsCenterPlus,
        safe5x5_layoutsCenter3Lines,
    };

    /// <summary>
    /// Reused list of cell numbers for GetMap, cleared on every call.
    /// </summary>
    private List<int> getMap_tbl_list = new List<int>(25);

    /// <summary>
    /// Returns a [col, row] mask of cells where an object may go. When the flag is false, one
    /// layout is drawn at random from the table for the field size (MType 4 picks the 4 × 4 tables,
    /// anything else the 5 × 5 ones), and its cell numbers become true. When the flag is true,
    /// fixed border masks are used instead. A mapIndex past the table falls back to 0.
    /// </summary>
    private bool[,] GetMap(int mapIndex, bool isAbsPos)
    {
        bool[,] ret = new bool[GamePlayManager.F_COL, GamePlayManager.F_ROW];

        getMap_tbl_list.Clear();

        // 分岐パターン数（３マップで３）と、置いてよいパターン数（３マップで４）は異なる
        if (!isAbsPos)
        {
            if (GamePlayManager.MType == 4)
            {
                int mapIndex2 = mapIndex >= FieldRootController.safe4x4.Length ? 0 : mapIndex;

                int[][] layouts = FieldRootController.safe4x4[mapIndex2];
                int pttIndex = Mathfx.Range(Mathfx.Rkey.FieldObject, 0, layouts.Length - 1);
                foreach (int v in layouts[pttIndex])
                {
                    getMap_tbl_list.Add(v);
                }
            }
            else
            {
                int mapIndex2 = mapIndex >= FieldRootController.safe5x5.Length ? 0 : mapIndex;

                int[][] layouts = FieldRootController.safe5x5[mapIndex2];
                int pttIndex = Mathfx.Range(Mathfx.Rkey.FieldObject, 0, layouts.Length - 1);
                if (mapIndex == 0)
                {
                    // 中心から、ふたマス生成
                    for (int i = 0; i < layouts[pttIndex].Length; ++i)
                    {
                        int otherCell = 0;
                        getMap_tbl_list.Add(layouts[pttIndex][i]);
                        // Adds one more cell whose number differs from the seed by -1, +1, -5 or
                        // +5; for seed 7 that is 6, 8, 2 or 12. Only the range 0 to 24 is checked,
                        // and a result of 0 matches no cell because numbering starts at 1.
                        switch (Mathfx.Range(Mathfx.Rkey.FieldObject, 0, 3))
                        {
                            case 0:
                                otherCell = layouts[pttIndex][i] - 1;
                                break;
                            case 1:
                                otherCell = layouts[pttIndex][i] + 1;
                                break;
                            case 2:
                                otherCell = layouts[pttIndex][i] - 5;
                                break;
                            case 3:
                                otherCell = layouts[pttIndex][i] + 5;
                                break;
                            default:
                                break;
                        }
                        if ((0 <= otherCell) && (otherCell < 25))
                        {
                            getMap_tbl_list.Add(otherCell);
                        }
                    }
                    // 9, 19はスキルショップ・戦闘準備が来るため、どちらかを表示
                    if (getMap_tbl_list.Contains(9) && getMap_tbl_list.Contains(19))
                    {
                        // Only one copy is removed, chosen by whether the roll is even.
                        getMap_tbl_list.Remove(((Mathfx.Range(Mathfx.Rkey.FieldObject, 0, 100) % 2) == 0) ? 9 : 19);
                    }
                }
                else
                {
                    foreach (int v in layouts[pttIndex])
                    {
                        getMap_tbl_list.Add(v);
                    }
                }
            }

            if (getMap_tbl_list != null)
            {
                int createCellIndex = 1;
                for (int ci = 0; ci < GamePlayManager.F_COL; ++ci)
                {
                    for (int ri = 0; ri < GamePlayManager.F_ROW; ++ri)
                    {
                        // Walks cells in the same column order the tables use, so cell number n
                        // lands at [(n - 1) / F_ROW, (n - 1) % F_ROW].
                        ret[ci, ri] = getMap_tbl_list.Contains(createCellIndex);
                        ++createCellIndex;
                    }
                }
            }
        }
        else
        {
            for (int ci = 0; ci < GamePlayManager.F_COL; ++ci)
            {
                for (int ri = 0; ri < GamePlayManager.F_ROW; ++ri)
                {
                    if (mapIndex == 1)
                    {
                        // Masks for the true flag: index 1 keeps only the interior, index 2 drops
                        // the first and last row plus cells [0, 1] and [F_COL - 1, F_ROW - 2],
                        // index 3 drops the first and last row, and any other index allows every
                        // cell.
                        ret[ci, ri] = !((ci == 0 || ci == GamePlayManager.F_COL - 1) || (ri == 0 || ri == GamePlayManager.F_ROW - 1));
                    }
                    else if (mapIndex == 2)
                    {
                        if (ri == 0 || ri == GamePlayManager.F_ROW - 1)
                        {
                            ret[ci, ri] = false;
                        }
                        else if ((ci == 0 && ri == 1) || (ci == GamePlayManager.F_COL - 1 && ri == GamePlayManager.F_ROW - 2))
                        {
                            ret[ci, ri] = false;
                        }
                        else
                        {
                            ret[ci, ri] = true;
                        }
                    }
                    else if (mapIndex == 3)
                    {
                        ret[ci, ri] = !((ri == 0 || ri == GamePlayManager.F_ROW - 1));
                    }
                    else
                    {
                        ret[ci, ri] = true;
                    }
                }
            }
        }
        return ret;
    }

    public void SetFieldObj(bool isLargeUnitArea)
    {
        // Places the current area's field objects, only in dungeons and outside the tutorial. Each
        // model either names a cell (abstract position) or gives a map index for GetFields. A
        // named cell gets one attempt; a map index gets a count drawn with model.min and model.max
        // + 1.
        if (!GamePlayManager.IsDungeon || GameManager.Instance.IsPlayTutorial)
        {
            return;
        }

        AreaMasterModel area = GamePlayManager.Instance.Area;
        if (area == null)
        {
            return;
        }
        if (area.objects == null)
        {
            return;
        }
        
        int afpCount = 0;
        int fpCount = 0;
        for (int i = 0; i < area.objects.Length; i++)
        {
            FieldObjModel model = area.objects[i];
            if (model == null)
            {
                continue;
            }

            if (IsAbstructPos(model.pos))
            {
                ++afpCount;
            }
            else
            {
                ++fpCount;
            }
        }
        // When the area has entries of both kinds, each non-abstract entry causes a null to be
        // written into area.objects at index detObj. detObj advances once per non-null entry.
        if (afpCount > 0 && fpCount > 0)
        {
            int detObj = 0;
            for (int i = 0; i < area.objects.Length; i++)
            {
                FieldObjModel model = area.objects[i];
                if (model == null)
                {
                    continue;
                }
                if (!IsAbstructPos(model.pos))
                {
                    area.objects[detObj] = null;
                }

                ++detObj;
            }
        }

        for (int i = 0; i < area.objects.Length; i++)
        {
            FieldObjModel model = area.objects[i];
            if (model == null)
            {
                continue;
            }

            // 地形オブジェクトはマップ配置で統一されていなければならない
            if (isLargeUnitArea)
            {
                if (model.objId != FieldObject.PoisonSwamp && model.objId != FieldObject.Lava)
                {
                    // 毒沼と溶岩の二種のみ対象とする
                    continue;
                }
            }

            // fieldList is GetFields' shared buffer, refilled for each model, so it is used up
            // before the next model's call.
            List<StFieldData> fieldList = GetFields(model.pos, model.objId);

            if (fieldList != null)
            {
                bool isAbs = IsAbstructPos(model.pos);

                int attempts = isAbs ? 1 : Mathfx.Range(Mathfx.Rkey.FieldObject, model.min, model.max + 1);
                for (int j = 0; j < attempts && 0 < fieldList.Count;)
                {
                    // Each pick removes its candidate, so no cell is chosen twice. A rejected pick
                    // still uses up one of the attempts.
                    int index = isAbs ? 0 : Mathfx.Range(Mathfx.Rkey.FieldObject, 0, fieldList.Count);

                    FieldRootController.StFieldData fdata = fieldList[index];
                    fieldList.RemoveAt(index);

                    // 配置できるか
                    if (!ForcePlaceable(model.objId))
                    {
                        // プレイヤーが進めるか
                        var units = this.gameMain.UnitRoot.GetPlayerUnits(false, false);
                        // An object that is not force-placeable must leave every movable player
                        // unit, and then every movable enemy unit, able to move with the cell
                        // blocked. Either failure drops this candidate and still uses up one
                        // attempt.
                        bool canMove = this.CanMove(units, fdata.col, fdata.row, FieldObjController.ChkCanMove(model.objId));
                        if (!canMove)
                        {
                            // プレイヤーが進めないなら配置しない
                            j++;
                            continue;
                        }
                        // 敵が進めるか
                        units = this.gameMain.UnitRoot.GetEnemyUnits(false, false);
                        canMove = this.CanMove(units, fdata.col, fdata.row, FieldObjController.ChkCanMove(model.objId));
                        if (!canMove)
                        {
                            // 敵が進めないなら配置しない
                            j++;
                            continue;
                        }
                    }
                    // The object is created with lava damage, owner and attr all 0, so
                    // SetSkillFieldObjectWhenContinue's attr check does not pick it up.
                    GameObject field = GameFactory.Instance.CreateFieldObj(GamePlayManager.Instance.AreaStageId, model.objId, model.prm1, model.prm2, model.prm3, fdata.col, fdata.row, 0, 0, 0);
                    fdata.field.SetFieldObject(field);

                    j++;
                }
            }
        }
    }


    public void SetSkillFieldObjectWhenContinue(bool isLargeUnitArea)
    {
        // On continue, re-places only saved objects whose attr has its lowest bit set and whose id
        // is 1 to 6. Each one goes through SetSkillFieldObject, which clears the cell first and
        // keeps attr 1.
        GamePlayManager gpm = GamePlayManager.Instance;
        var fieldObjs = gpm.ResumeFieldObject;
        var fieldObjPrms = gpm.ResumeFieldObjectParams;
        var fieldObjPrms2 = gpm.ResumeFieldObjectParams2;
        var fieldObjPrms3 = gpm.ResumeFieldObjectParams3;
        var fieldObjAttrs = gpm.ResumeFieldObjectAttr;

        if (fieldObjs != null)
        {
            for (int c = 0; c < GamePlayManager.F_COL; ++c)
            {
                for (int r = 0; r < GamePlayManager.F_ROW; ++r)
                {
                    if ((fieldObjAttrs[c, r] & 1) == 0)
                    {
                        continue;
                    }
                    var objId = (FieldObject)fieldObjs[c, r];
                    if ((int)objId <= 0 || (int)objId >= 7)
                    {
                        continue;
                    }

                    // 地形オブジェクトはマップ配置で統一されていなければならない
                    if (isLargeUnitArea)
                    {
                        if (objId != FieldObject.PoisonSwamp && objId != FieldObject.Lava)
                        {
                            // 毒沼と溶岩の二種のみ対象とする
                            continue;
                        }
                    }

                    int prm1 = fieldObjPrms[c, r];
                    int prm2 = fieldObjPrms2[c, r];
                    int prm3 = fieldObjPrms3[c, r];
                    SetSkillFieldObject(objId, prm1, prm2, prm3, c, r);
                }
            }
        }
    }

    public void SetLavaDamageUidWhenContinue()
    {
        // Restores lava damage tracking only when the saved uid matches an enemy that is not dead
        // or a grave and still stands on a lava cell. Other lava cells keep the state they were
        // created with.
        int[,] lavaDamageTimes = GamePlayManager.Instance.ResumeFieldObjectLavaDamageTimes;
        int[,] lavaDamageUids = GamePlayManager.Instance.ResumeFieldObjectLavaDamageUid;
        if (lavaDamageTimes == null || lavaDamageUids == null)
        {
            return;
        }

        UnitRootController unitRoot = this.gameMain.UnitRoot;
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                FieldController field = this.GetFieldController(c, r);
                if (field != null && field.FieldObj != null && field.FieldObj.Id == FieldObject.Lava)
                {
                    UnitController unit = unitRoot.GetUnitController(c, r);
                    if (unit != null && UnityUtility.isEnemy(unit.Stand) && !unit.Dead && !unit.Grave && unit.Uid == lavaDamageUids[c, r])
                    {
                        field.FieldObj.UpdateLavaDamageUid(unit.Uid);
                        field.FieldObj.LavaDamageTimes = lavaDamageTimes[c, r];
                        field.FieldObj.LavaDamageUid = lavaDamageUids[c, r];
                    }
                }
            }
        }
    }

    public void UpdateLavaDamageUid()
    {
        // Tells every field object which unit stands on it. An empty cell, or a dead or grave
        // unit, passes 0.
        UnitRootController unitRoot = this.gameMain.UnitRoot;
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                FieldController field = this.GetFieldController(c, r);
                if (field != null && field.FieldObj != null)
                {
                    UnitController unit = unitRoot.GetUnitController(c, r);
                    field.FieldObj.UpdateLavaDamageUid((unit == null || unit.Dead || unit.Grave) ? 0 : unit.Uid);
                }
            }
        }
    }

    public void ResetLavaDamageUid(int col, int row)
    {
        // Clears both the tracked uid and the damage count of one cell's object.
        FieldController field = this.GetFieldController(col, row);
        if (field != null && field.FieldObj != null)
        {
            field.FieldObj.LavaDamageUid = 0;
            field.FieldObj.LavaDamageTimes = 0;
        }
    }

    /// <summary>
    /// フィールドオブジェクトの表示
    /// </summary>
    /// <param name="animated"></param>
    public void ShowFieldObject(bool animated)
    {
        if (!GamePlayManager.IsDungeon || GameManager.Instance.IsPlayTutorial)
        {
            return;
        }

        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                ShowFieldObject(c, r, animated);
            }
        }
    }

    public void ShowFieldObject(int col, int row, bool animated = true)
    {
        // Unlike the all-cell overload, this has no dungeon or tutorial check, and the cell must
        // exist.
        FieldController field = this.GetFieldController(col, row);
        field.ShowFieldObject(animated);
    }

    /// <summary>
    /// フィールド上にある物体全消去
    /// </summary>
    public bool RemoveFieldObj(bool animated)
    {
        if (!GamePlayManager.IsDungeon || GameManager.Instance.IsPlayTutorial)
        {
            return false;
        }

        // Works on the front panel's cells and returns true if any cell had an object; GoNextArea
        // uses that to choose its delay.
        var fp = fieldPanelQue.Peek();
        bool ret = false;
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                if (RemoveFieldObj(c, r, animated, fp))
                {
                    ret = true;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// フィールド上にある物体消去
    /// </summary>
    private bool RemoveFieldObj(int col, int row, bool animated, FieldRootController.FieldPanel panel, float animTime = 0.2f, bool playSe = false)
    {
        // Reads the cell from the given panel rather than from the cached fields grid. When the
        // cell has no object, it returns false and changes nothing.
        GameObject field = panel.fields[col, row];

        // 取り除くターゲットが無ければ処理しない
        FieldController fieldController = field.GetComponent<FieldController>();
        if (fieldController.FieldObj != null)
        {
            fieldController.RemoveFieldObj(animated, animTime, playSe);
            return true;
        }

        return false;
    }

    /// <summary>
    /// フィールド上にある物体消去
    /// </summary>
    public bool RemoveFieldObj(int col, int row, bool animated, float animTime = 0.2f, bool playSe = false)
    {
        var fp = fieldPanelQue.Peek();
        return RemoveFieldObj(col, row, animated, fp, animTime, playSe);
    }
    
    public void StartRemoveFieldObj(int col, int row, float delayTime, float objDelTime = 0.2f)
    {
        // After delayTime, the object is removed with animation and sound by a coroutine on this
        // component.
        StartCoroutine(RemoveFieldObjDelay(col, row, delayTime, objDelTime));
    }

    public IEnumerator RemoveFieldObjDelay(int col, int row, float delayTime, float objDelTime = 0.2f)
    {
        yield return new WaitForSeconds(delayTime);
        RemoveFieldObj(col, row, true, objDelTime, true);
    }

    /// <summary>
    /// このフィールドにあるスキルトラップを取り除く
    /// </summary>
    public bool RemoveFieldSkill(bool animated)
    {
        if (!GamePlayManager.IsDungeon || GameManager.Instance.IsPlayTutorial)
        {
            return false;
        }

        // Hides every cell's trap controller. ret becomes true when any cell has a controller,
        // whether or not a trap was showing there.
        bool ret = false;
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                var field = GetFieldSkillController(c, r);
                if (field != null)
                {
                    field.Hide(animated);
                    ret = true;
                }
            }
        }
        return ret;
    }

    public bool RemoveFieldSkill(int col, int row)
    {
        // Single-cell version: it skips the dungeon check and refuses only during the tutorial.
        if (GameManager.Instance.IsPlayTutorial)
        {
            return false;
        }

        FieldSkillController field = GetFieldSkillController(col, row);
        if (field != null)
        {
            field.Hide(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// GetFieldItemでは、フィールド上のアイテムをリストから外してしまう性質なので、あらかじめ確認する用途に使用。
    /// </summary>
    public FieldItemController[,] VisibleFieldItems
    {
        get
        {
            return visibleFieldItems;
        }
    }
    public FieldItemController[,] InvisibleFieldItems
    {
        get { return invisibleFieldItems; }
    }

    /// <summary>
    /// Visible and invisible item grids by [col, row], each created when the first item of its kind
    /// is made.
    /// </summary>
    private FieldItemController[,] visibleFieldItems;
    private FieldItemController[,] invisibleFieldItems;
    /// <summary>
    /// Items created but not yet shown: visibleFItem holds the last visible one and invisibleFItem
    /// the invisible ones. ShowFieldItem shows and clears both.
    /// </summary>
    private FieldItemController visibleFItem;
    /// <summary>
    /// Cap on visible items. Once it is reached, GetVisibleFieldItemPos offers no position.
    /// </summary>
    private readonly int fieldItemMaxNum = 1;
    private List<FieldItemController> invisibleFItem = new List<FieldItemController>(2);
	
    public void SetFieldItem()
    {
        // Nothing is rolled when IsGVM is set. Invisible items are rolled before the visible one,
        // so the visible search already skips cells that just got an invisible item.
        if (GamePlayManager.IsGVM)
        {
            return;
        }
        bool isBattle = GamePlayManager.IsBattle;
        this.SetInVisibleFItem(isBattle);
        this.SetVisibleFItem(isBattle);
    }
    
    /// <summary>
    /// フィールドアイテム抽選
    /// </summary>
    private void SetVisibleFItem(bool isBattle)
    {
        // In battle the chance is 100 whenever the battle lists items; otherwise it comes from the
        // area. A roll below the chance places one item. For example, an area chance of 30 plus
        // two living HeartUp units at a ProbRate of 10 gives 50, so rolls below 50 succeed.
        visibleFItem = null;
        FieldItemModel[] fItems = null;
        int prob = 0;
        if (isBattle)
        {
            BattleFightModel battle = GamePlayManager.Instance.BattleModel;
            fItems = battle.onFieldItems;
            prob = (fItems == null || fItems.Length == 0) ? 0 : 100;
        }
        else
        {
            AreaMasterModel area = GamePlayManager.Instance.Area;
            if (area != null)
            {
                fItems = area.onFieldItems;
                prob = area.onFItemProb;
            }
        }
        if (fItems == null)
        {
            return;
        }

        if (prob > 0)
        {
            int plus = this.LotCreateHeartByUpperAbility();
            prob += plus;
        }

        // 抽選
        // 配置アイテム判定
        int rand = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, 100);
        if (rand >= prob)
        {
            return;
        }

        // 配置座標抽選
        Number2 pindex = GetVisibleFieldItemPos();
        if (pindex.IsEmpty)
        {
            return;
        }

        // アイテム抽選
        int fItemId = GetFieldItemId(fItems);
        if (fItemId == 0)
        {
            return;
        }

        // エリアやバトルの性質を考慮して最終配置を調整
        FieldItemMasterModel fModel = MasterManager.Instance.GetFieldItem(fItemId);
        if (fModel == null)
        {
            return;
        }
        // Outside battle, only Recovery items may appear in the last or boss area. Items with
        // other aims are dropped here, after the position and item were already drawn.
        if (fModel.aim != FieldItemAim.Recovery)
        {
            if (GamePlayManager.Instance.IsLastArea || GamePlayManager.Instance.IsBossArea)
            {
                if (!isBattle)
                {
                    return;
                }
            }
        }

        // 実際に表示
        CreateFieldItem(fItemId, pindex.col, pindex.row, true, false);
    }

    private int LotCreateHeartByUpperAbility()
    {
        // Adds Ability.Config.HeartUp.ProbRate once for each player unit that is not dead or a
        // grave and has HeartUp, and only on the player's turn.
        int ret = 0;

        if (UnityUtility.isNotPlayer(GamePlayManager.Instance.CurrentTurn))
        {
            return 0;
        }

        var units = this.gameMain.UnitRoot.GetPlayerUnits(false, false);
        if (units == null)
        {
            return 0;
        }

        for (int i = 0; i < units.Count; i++)
        {
            UnitController uc = units[i];
            if (uc.Dead || uc.Grave)
            {
                continue;
            }

            int rate = Ability.Config.HeartUp.ProbRate;

            // 被り排除が必要か調べるのも面倒なので
            if (uc.HasAbility(Ability.HeartUp))
            {
                ret += rate;
            }
        }
     
        return ret;
    }

    /// <summary>
    /// フィールド外アイテム抽選
    /// </summary>
    public void SetInVisibleFItem(bool isBattle, bool onShow = false, bool alwaysCreate = false)
    {
        // Places invisible items up to fItemMaxNum, counting those already on the field.
        // alwaysCreate skips the chance roll. onShow shows each item as it is made instead of
        // leaving it for ShowFieldItem. In battle the cap is 1 on a 4 × 4 field and 2 otherwise.
        invisibleFItem.Clear();

        FieldItemModel[] fItems = null;
        int prob = 0;
        int fItemMaxNum = 0;
        if (isBattle)
        {
            BattleFightModel battle = GamePlayManager.Instance.BattleModel;
            fItems = battle.offFieldItems;
            prob = (fItems == null || fItems.Length == 0) ? 0 : 100;
            fItemMaxNum = (GamePlayManager.MType == 4 ? 1 : 2);
        }
        else
        {
            AreaMasterModel area = GamePlayManager.Instance.Area;
            if (area != null)
            {
                fItems = area.offFieldItems;
                prob = area.offFItemProb;
                fItemMaxNum = area.offFItemMax;
            }
        }
        if (fItems == null)
        {
            return;
        }

        int rand = 0;
        if (!alwaysCreate)
        {
            // 抽選
            // 配置アイテム判定
            rand = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, 100);
            if (rand >= prob)
            {
                return;
            }
        }

        // 配置数
        if (fItemMaxNum < 1)
        {
            return;
        }

        // 既に配置されている数を調査
        int cnt = 0;
        // pts is GetInvisibleFieldItemPos's shared buffer. When the cap is already reached or no
        // cell qualifies, it holds a single empty entry, which the loop skips.
        List<Number2> pts = GetInvisibleFieldItemPos(out cnt, fItemMaxNum);
        if (pts == null || pts.Count < 1)
        {
            return;
        }

        for (int i = 0; i < pts.Count && cnt < fItemMaxNum; ++i)
        {
            // 配置座標抽選
            rand = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, pts.Count);
            // A random candidate is used and then removed, so no cell gets two items. A candidate
            // whose item draw gives 0 stays in the list.
            Number2 pindex = pts[rand];

            if (pindex.IsEmpty)
            {
                continue;
            }

            // アイテム抽選
            int fItemId = GetFieldItemId(fItems);
            if (fItemId == 0)
            {
                continue;
            }

            // 実際に表示
            CreateFieldItem(fItemId, pindex.col, pindex.row, false, onShow);
            ++cnt;
            pts.RemoveAt(rand);
        }
    }

    public int GetFieldItemId(FieldItemModel[] fItems)
    {
        // Weighted pick: the weights are summed into running totals, and the first total above a
        // Mathfx.Range(0, 100) roll wins. With weights 50, 30 and 20 the totals are 50, 80 and
        // 100, so a roll of 65 picks the second item. A roll at or above every total returns the
        // last item. fItems must not be empty.
        int len = fItems.Length;
        int[] MaxProb = new int[len];
        int i = 0;
        int count = 0;

        for (int fi = 0; fi < fItems.Length; ++fi)
        {
            FieldItemModel model = fItems[fi];
            count += model.fItemProb;
            MaxProb[i] = count;
            ++i;
        }

        int rand = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, 100);
        i = 0;
        for (int mi = 0; mi < MaxProb.Length; ++mi)
        {
            int max = MaxProb[mi];
            if (rand < max)
            {
                return fItems[i].fItemId;
            }
            ++i;
        }

        return fItems[i - 1].fItemId;
    }

    public void ShowFieldItem()
    {
        // Shows pending items without animation and forgets them. The item grids still hold them.
        if (visibleFItem != null)
        {
            visibleFItem.Show(false);
            visibleFItem = null;
        }

        if (invisibleFItem.Count > 0)
        {
            for (int i = 0; i < invisibleFItem.Count; i++)
            {
                invisibleFItem[i].Show(false);
            }
            invisibleFItem.Clear();
        }
    }

    private List<Number2> temp_emptys = new List<Number2>();

    /// <summary>
    /// 目に見えるアイテム使用
    /// </summary>
    private Number2 GetVisibleFieldItemPos()
    {
        // Counts visible items already placed. A free cell has no item of either kind, no unit and
        // no awaken item, and has either no object and no slate or a force-placeable object.
        // Returns Number2.Empty when the cap is reached or nothing is free; otherwise returns a
        // random free cell.
        int cnt = 0;

        temp_emptys.Clear();
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                if (visibleFieldItems != null && visibleFieldItems[c, r] != null)
                {
                    ++cnt;
                    continue;
                }

                if (invisibleFieldItems != null && invisibleFieldItems[c, r] != null)
                {
                    continue;
                }

                // 移動できない場所にフィールドアイテムを設置しない
                if (gameMain.UnitRoot.GetUnit(c, r) != null)
                {
                    continue;
                }

                if (AwakenItemGenerate.ExistAwakenFieldItem(c, r))
                {
                    continue;
                }

                var field = this.GetFieldController(c, r);

                // フィールドオブジェクトがない場所
                if (field.FieldObj == null && field.Slate == null)
                {
                    temp_emptys.Add(new Number2(c, r));
                }
                else if (field.FieldObj != null && this.ForcePlaceable(field.FieldObj.Id))
                {
                    temp_emptys.Add(new Number2(c, r));
                }
            }
        }

        if (fieldItemMaxNum <= cnt || temp_emptys.Count < 1)
        {
            return Number2.Empty;
        }

        int rand = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, temp_emptys.Count);
        return temp_emptys[rand];
    }

    /// <summary>
    /// 目に見えないアイテム使用
    /// </summary>
    private List<Number2> GetInvisibleFieldItemPos(out int itemNum, int maxNum)
    {
        // Same scan for invisible items, except that slate cells are skipped up front and any
        // object other than AllStopper is accepted. The result is the shared temp_emptys list;
        // when the cap is reached or nothing qualifies, it holds a single Number2.Empty.
        itemNum = 0;
        temp_emptys.Clear();
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                if (invisibleFieldItems != null && invisibleFieldItems[c, r] != null)
                {
                    ++itemNum;
                    continue;
                }

                if (visibleFieldItems != null && visibleFieldItems[c, r] != null)
                {
                    continue;
                }

                // 移動できない場所にフィールドアイテムを設置しない
                if (gameMain.UnitRoot.GetUnit(c, r) != null)
                {
                    continue;
                }

                if(ExistSlate(c, r))
                {
                    continue;
                }

                if (AwakenItemGenerate.ExistAwakenFieldItem(c, r))
                {
                    continue;
                }

                var field = this.GetFieldController(c, r);

                // フィールドオブジェクりなし
                if(field.FieldObj == null)
                {
                    temp_emptys.Add(new Number2(c, r));
                }
                else if ((field.FieldObj != null && this.ForcePlaceable(field.FieldObj.Id)) || 
                         (field.FieldObj != null && field.FieldObj.Id != FieldObject.AllStopper))
                {
                    temp_emptys.Add(new Number2(c, r));
                }
            }
        }

        if (maxNum <= itemNum || temp_emptys.Count < 1)
        {
            temp_emptys.Clear();
            temp_emptys.Add(Number2.Empty);
            return temp_emptys;
        }

        return temp_emptys;
    }

    public void SetPosOnCell(GameObject gobj, int col, int row, float z)
    {
        // Parents the object to this controller, not to the cell, and places it at the cell's
        // default position with the given depth.
        if (gobj != null)
        {
            gobj.transform.parent = base.gameObject.transform;
            Vector2 fPos = FiledDefaultPos[col, row];
            gobj.transform.localPosition = new Vector3(fPos.x, fPos.y, z);
        }
    }

    public void CreateFieldItem(int id, int col, int row, bool visible, bool onShow = false)
    {
        // Attaches the new item to the current grid's cell at local z -12 and records it in the
        // grid for its kind. Without onShow it stays pending for ShowFieldItem, and a new visible
        // item replaces whatever visibleFItem held. Out-of-range cells and failed factory calls do
        // nothing.
        GameObject field = GetField(col, row);
        if (field != null)
        {
            GameObject pfb = GameFactory.Instance.CreateFieldItem(id, visible, 0, 0);
            if (pfb != null)
            {
                if (visible && visibleFieldItems == null)
                {
                    visibleFieldItems = new FieldItemController[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                }
                if (!visible && invisibleFieldItems == null)
                {
                    invisibleFieldItems = new FieldItemController[GamePlayManager.F_COL, GamePlayManager.F_ROW];
                }
                pfb.transform.SetParent(field.transform);
                pfb.transform.localPosition = new Vector3(0, 0, -12f);

                FieldItemController fItem = pfb.GetComponent<FieldItemController>();
                if (visible)
                {
                    visibleFieldItems[col, row] = fItem;
                    visibleFItem = fItem;
                }
                else
                {
                    invisibleFieldItems[col, row] = fItem;
                    if (!invisibleFItem.Contains(fItem))
                    {
                        invisibleFItem.Add(fItem);
                    }
                }
                if (onShow)
                {
                    fItem.Show(false);
                }
            }
        }
    }

    public bool ExistVisibleFieldItem(int col, int row)
    {
        if (visibleFieldItems == null)
            return false;

        FieldItemController visibleFieldItemCtr = visibleFieldItems[col, row];
        return visibleFieldItemCtr != null;
    }

    public bool ExistInvisibleFieldItem(int col, int row)
    {
        if (invisibleFieldItems == null)
            return false;

        FieldItemController itemCtr = invisibleFieldItems[col, row];
        return itemCtr != null;

    }

    public int GetVisibleFieldItem(int col, int row)
    {
        // Consumes the item: it returns the id, hides the item with animation and clears both the
        // grid cell and visibleFItem. Returns 0 when there is no item.
        if (visibleFieldItems == null)
            return 0;

        FieldItemController visibleFieldItemCtr = visibleFieldItems[col, row];
        if (visibleFieldItemCtr == null)
        {
            return 0;
        }
        int ret = visibleFieldItemCtr.Id;

        visibleFieldItemCtr.Hide(true);
        visibleFieldItems[col, row] = null;
        visibleFItem = null;

        return ret;
    }

    /// <summary>
    /// 消さないけど表示するIDは取得したいので
    /// </summary>
    public int GetVisibleFieldItemId(int col, int row)
    {
        if (visibleFieldItems == null)
            return 0;

        FieldItemController visibleFieldItemCtr = visibleFieldItems[col, row];
        if (visibleFieldItemCtr == null)
        {
            return 0;
        }
        return visibleFieldItemCtr.Id;
    }

    public int GetInvisibleFieldItem(int col, int row)
    {
        // Consumes an invisible item the same way; the pending invisibleFItem list is left as it
        // is.
        if (invisibleFieldItems == null)
            return 0;

        FieldItemController invisibleFieldItemCtr = invisibleFieldItems[col, row];
        if (invisibleFieldItemCtr == null)
        {
            return 0;
        }
        int ret = invisibleFieldItemCtr.Id;

        invisibleFieldItemCtr.Hide(true);
        invisibleFieldItems[col, row] = null;

        return ret;
    }

    private bool LostFieldItems(bool animated)
    {
        // Clears every item grid cell and the awaken items. The result is true when a visible item
        // or an awaken item was removed; invisible items alone do not make it true.
        bool ret = false;
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                if (this.ExistVisibleFieldItem(c, r))
                {
                    FieldItemController visibleFieldItemCtr = visibleFieldItems[c, r];
                    visibleFieldItemCtr.Hide(animated);
                    visibleFieldItems[c, r] = null;
                    ret = true;
                }
                if (this.ExistInvisibleFieldItem(c, r))
                {
                    FieldItemController itemCtr = invisibleFieldItems[c, r];
                    itemCtr.Hide(animated);
                    invisibleFieldItems[c, r] = null;
                }
            }
        }
        bool ret2 = AwakenItemGenerate.ClearAwakenFieldItems(animated);
        AwakenSkillPillar.ClearHitSkillPillar();
        return ret || ret2;
    }

    /// <summary>
    /// The slate's cell controller and position. They are set together, and GetSlate and LostSlate
    /// clear them together.
    /// </summary>
    private FieldController slateField;
    private Number2 slateIndex = Number2.Empty;
    public Number2 SlateIndex
    {
        get { return slateIndex; }
    }

    public void SetSlate()
    {
        SetSlateExec(false);
    }

    public void SetSlate4Continue()
    {
        // On continue, a slate is re-placed only if one was on the field; the old one is removed
        // first, without animation.
        bool lostStar = LostSlate(false);
        if (lostStar)
        {
            SetSlateExec(true);
        }
    }

    private void SetSlateExec(bool isContinue)
    {
        // Outside continue, no slate is placed in the last or boss area or when ShowSlate is
        // false. The cell is any cell without a unit. On the first area or on continue it goes on
        // the current grid; otherwise it goes on the next panel, and slateIndex holds the
        // coordinates that cell will have once that panel is in front.
        if(!isContinue)
        {
            if (GamePlayManager.Instance.IsLastArea || GamePlayManager.Instance.IsBossArea || !GamePlayManager.Instance.ShowSlate())
            {
                return;
            }
        }

        Number2 pointTemp = GetSlatePos();
        if (pointTemp.IsEmpty)
        {
            return;
        }

        GameObject field;
        if (GamePlayManager.Instance.IsFirstArea || isContinue)
        {
            field = GetField(pointTemp.col, pointTemp.row);
        }
        else
        {
            field = GetNextField(pointTemp.col, pointTemp.row);
        }
        slateField = field.GetComponent<FieldController>();
        slateField.SetSlate(isContinue);
        slateIndex = pointTemp;
    }

    private Number2 GetSlatePos()
    {
        List<Number2> emptys = new List<Number2>();
        for (int ci = 0; ci < GamePlayManager.F_COL; ++ci)
        {
            for (int ri = 0; ri < GamePlayManager.F_ROW; ++ri)
            {
                if (gameMain.UnitRoot.GetUnit(ci, ri) != null)
                {
                    continue;
                }
                emptys.Add(new Number2(ci, ri));
            }
        }

        if (emptys.Count < 1)
        {
            return Number2.Empty;
        }

        int rand = Mathfx.Range(Mathfx.Rkey.FieldItem, 0, emptys.Count);
        return emptys[rand];
    }

    public bool ExistSlate()
    {
        return slateField != null;
    }

    public bool ExistSlate(int col, int row)
    {
        if (slateIndex.IsEmpty)
        {
            return false;
        }

        if (slateField == null)
        {
            return false;
        }
        return (col == slateIndex.col && row == slateIndex.row);
    }

    public void ShowSlate(float delayTime = 0.0f)
    {
        // Invoke calls ShowSlateExec by name after the delay, so renaming that method breaks this
        // call without a compile error.
        Invoke("ShowSlateExec", delayTime);
    }

    private void ShowSlateExec()
    {
        slateField.ShowSlate();
    }

    public void GetSlate(UnitStand stand)
    {
        if (slateField == null)
        {
            return;
        }
        // GamePlayManager is told first, then the cell plays its pickup, and the slate state is
        // cleared so ExistSlate is false afterwards.
        GamePlayManager.Instance.GetSlate(stand);
        slateField.GetSlate(stand);
        slateField = null;
        slateIndex = Number2.Empty;
    }

    private bool LostSlate(bool animated)
    {
        // Returns true only when a slate was removed; GoNextArea uses that to lengthen its delay.
        if (slateField == null)
        {
            return false;
        }
        slateField.RemoveSlate(animated);
        slateField = null;
        slateIndex = Number2.Empty;
        return true;
    }

    public void ShowSkillRange(int col, int row, bool isHit, bool hasTrap, bool isThroughTrap, bool hasFieldObject, bool onUnit, SkillKind sKind, bool isHitSkillPillar = false)
    {
        // Merges one hit test into the mark already on the cell, so overlapping checks show the
        // strongest result. JudgeMarkType gives this pass's mark, and a kind of SkillKind.Num
        // means no hit. The chain below decides whether the mark changes and which kind it shows.
        // A hit wins over a miss, a trap or field object on a hit cell becomes TrapWithHit or
        // FieldObjWithHit, and two hits keep the higher-priority kind from kindPrio.
        if (col < 0 || col >= GamePlayManager.F_COL || row < 0 || row >= GamePlayManager.F_ROW)
        {
            return;
        }
        
        FieldController field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }

        SkillKind befKind = field.Kind;
        SkillKind hitKind = isHit ? sKind : SkillKind.Num;
        MarkType nowMark = field.Mark;
        MarkType hitMark = this.JudgeMarkType(onUnit, hitKind, hasTrap, isThroughTrap, hasFieldObject);
        // skillPillarは表示する
        if (isHitSkillPillar && sKind == SkillKind.Atk)
        {
            if (hitMark == MarkType.None || hitMark == MarkType.NoHit)
            {
                hitMark = MarkType.Target;
            }
        }

        bool change = false;

        // 記録済みでない所に新規に書き込む場合
        if (nowMark == MarkType.None)
        {
            // 何かを記録する必要のある場所の時のみ変更
            if (hitMark != MarkType.None)
            {
                change = true;
            }
        }
        // 記録済みで当たりが無い場合
        else if (nowMark == MarkType.NoHit)
        {
            // 当たりが存在するか何かを記録する必要のある場所の時のみ変更
            if (
                hitMark == MarkType.Target ||
                hitMark == MarkType.TrapOnly ||
                hitMark == MarkType.TrapWithHit ||
                hitMark == MarkType.FieldObjOnly ||
                hitMark == MarkType.FieldObjWithHit
            )
            {
                change = true;
            }
        }
        // 記録済みで当たりがある場合
        // 何かを記録する必要のある場所の時のみ変更
        else if (nowMark == MarkType.Target)
        {
            if (hitMark == MarkType.Target || hitMark == MarkType.TrapWithHit || hitMark == MarkType.FieldObjWithHit)
            {
                hitKind = ChoiceHighPriorityKind(befKind, hitKind);
                change = true;
            }
            // 当たりトラップが存在する場合、対象ユニットが居なくてもそれを記録する
            else if (hitMark == MarkType.TrapOnly)
            {
                // Example: the cell already shows an Atk Target and this pass finds only a trap,
                // so the cell becomes TrapWithHit and keeps Atk.
                hitMark = MarkType.TrapWithHit;
                hitKind = befKind;
                change = true;
            }
            else if (hitMark == MarkType.FieldObjOnly)
            {
                hitMark = MarkType.FieldObjWithHit;
                hitKind = befKind;
                change = true;
            }
        }
        // 記録済みで当たりトラップが存在する場合
        else if (nowMark == MarkType.TrapOnly)
        {
            if (hitMark == MarkType.Target || hitMark == MarkType.TrapWithHit || hitMark == MarkType.FieldObjWithHit)
            {
                hitMark = MarkType.TrapWithHit;
                hitKind = ChoiceHighPriorityKind(befKind, hitKind);
                change = true;
            }
        }
        // 記録済みで当たりトラップが存在するかつ当たり対象が居る場合
        // 何かを記録する必要のある場所の時のみ変更
        else if (nowMark == MarkType.TrapWithHit)
        {
            if (hitMark == MarkType.Target || hitMark == MarkType.TrapWithHit || hitMark == MarkType.FieldObjWithHit)
            {
                hitMark = MarkType.TrapWithHit;
                hitKind = ChoiceHighPriorityKind(befKind, hitKind);
                change = true;
            }
        }
        // 記録済みでフィールドオブジェが存在する場合
        else if (nowMark == MarkType.FieldObjOnly)
        {
            if (hitMark == MarkType.TrapOnly)
            {
                change = true;
            }
            else if (hitMark == MarkType.TrapWithHit)
            {
                change = true;
            }
            else if (hitMark == MarkType.Target || hitMark == MarkType.FieldObjWithHit)
            {
                hitMark = MarkType.FieldObjWithHit;
                hitKind = ChoiceHighPriorityKind(befKind, hitKind);
                change = true;
            }
        }
        else if (nowMark == MarkType.FieldObjWithHit)
        {
            if (hitMark == MarkType.TrapOnly)
            {
                hitMark = MarkType.TrapWithHit;
                hitKind = befKind;
                change = true;
            }
            else if (hitMark == MarkType.TrapWithHit)
            {
                hitMark = MarkType.TrapWithHit;
                hitKind = ChoiceHighPriorityKind(befKind, hitKind);
                change = true;
            }
            else if (hitMark == MarkType.Target || hitMark == MarkType.FieldObjWithHit)
            {
                hitMark = MarkType.FieldObjWithHit;
                hitKind = ChoiceHighPriorityKind(befKind, hitKind);
                change = true;
            }
        }
        // A skill-pillar hit forces a write even when no change was chosen. The cell's kind
        // becomes SkillPillar only for a hit mark, and once it is SkillPillar it is never replaced
        // here, though the mark still updates.
        if (change || isHitSkillPillar)
        {
            if (field.Kind != SkillKind.SkillPillar)
            {
                if (isHitSkillPillar)
                {
                    if (hitMark != MarkType.None && hitMark != MarkType.NoHit)
                    {
                        field.Kind = SkillKind.SkillPillar;
                    }
                }
                else
                {
                    field.Kind = hitKind;
                }
            }
            field.Mark = hitMark;
            field.UpdateByMark();
        }
    }

    /// <summary>
    /// Priority order for ChoiceHighPriorityKind; earlier entries win.
    /// </summary>
    private readonly SkillKind[] kindPrio = new SkillKind[]
    {
        SkillKind.Atk,
        SkillKind.Gravity,
        SkillKind.BuffDown,
        SkillKind.MoveOpposite,
        SkillKind.BindArrow,
        SkillKind.SkillCountDown,
        SkillKind.Recovery,
        SkillKind.RemakedDetach,
        SkillKind.BuffUp,
        SkillKind.MoveSelf,
        SkillKind.EnhanceAtk,
        SkillKind.Revive,
        SkillKind.CriticalUp,
        SkillKind.MovingAttack,
        SkillKind.SkillCountUp,
        SkillKind.HpReverse,
        SkillKind.CreateFieldObj,
    };
    private SkillKind ChoiceHighPriorityKind(SkillKind kind1, SkillKind kind2)
    {
        // Returns whichever kind sits earlier in kindPrio. A kind not listed, such as
        // SkillKind.Num, loses to the other; when neither is listed, kind2 is returned. Example:
        // Recovery against Atk gives Atk.
        int prio1 = Array.IndexOf(this.kindPrio, kind1);
        int prio2 = Array.IndexOf(this.kindPrio, kind2);
        
        // 配列に存在しなかったら相手が優先される
        if (prio1 < 0)
        {
            return kind2;
        }
        if (prio2 < 0)
        {
            return kind1;
        }

        if (prio1 < prio2)
        {
            return kind1;
        }

        return kind2;
    }

    public void HideSkillRange(int col, int row, bool isHit)
    {
        // Clears the cell's mark and refreshes its look, whatever isHit is.
        FieldController field = GetFieldController(col, row);
        if (field != null)
        {
            field.ClearMark();
            field.UpdateByMark();
        }
    }

    private MarkType JudgeMarkType(bool gridOnUnit, SkillKind hitKind, bool hasTrap, bool isThroughTrap, bool hasFieldObj)
    {
        // With a trap, a through-trap skill or a cell without a unit gives TrapWithHit or
        // TrapOnly, depending on whether it hits. A unit on the cell that is not hit gives NoHit,
        // and a hit unit falls through to the plain rules. Without a trap, an empty or unhit cell
        // gives FieldObjOnly or NoHit, and a hit gives FieldObjWithHit or Target, depending on
        // hasFieldObj.
        bool trapMark = false;
        bool isHit = (hitKind != SkillKind.Num);
        if (hasTrap)
        {
            if (isThroughTrap)
            {
                trapMark = true;
            }
            else if (!gridOnUnit)
            {
                trapMark = true;
            }
            else if (hitKind == SkillKind.Num)
            {
                return MarkType.NoHit;
            }
        }
        else
        {
            if (!gridOnUnit)
            {
                return (hasFieldObj ? MarkType.FieldObjOnly : MarkType.NoHit);
            }
            else if (hitKind == SkillKind.Num)
            {
                return (hasFieldObj ? MarkType.FieldObjOnly : MarkType.NoHit);
            }
        }

        if (trapMark)
        {
            if (isHit)
            {
                return MarkType.TrapWithHit;
            }
            else
            {
                return MarkType.TrapOnly;
            }
        }
        else
        {
            if (isHit)
            {
                return (hasFieldObj ? MarkType.FieldObjWithHit : MarkType.Target);
            }
        }

        return (hasFieldObj ? MarkType.FieldObjOnly : MarkType.NoHit);
    }
    /// <summary>
    /// Signature of the per-cell show and hide handlers held in the ability tables.
    /// </summary>
    private delegate void AbilityGuideAction(FieldController field);

    // アビリティアイコンの説明において、スキルでは不要なのでKindチェックは実施しない、的な処理にしておく
    private void OnDefUpperAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OnDefUpperAbilityRange();
        }
    }
    private void OnTrapReleaseAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OnTrapReleaseAbilityRange();
        }
    }
    private void OnMeteoInvalidAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OnMeteoInvalidAbilityRange();
        }
    }
    private void OnItemAbsorbAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OnItemAbsorbAbilityRange();
        }
    }
    private void OffDefUpperAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OffDefUpperAbilityRange();
        }
    }
    private void OffTrapReleaseAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OffTrapReleaseAbilityRange();
        }
    }
    private void OffMeteoInvalidAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OffMeteoInvalidAbilityRange();
        }
    }
    private void OffItemAbsorbAbilityRange(FieldController field)
    {
        if (field != null)
        {
            field.OffItemAbsorbAbilityRange();
        }
    }

    private Dictionary<int, AbilityGuideAction> dicFor_GetAbilityShowActions = new Dictionary<int, AbilityGuideAction>(UnityUtility.IntComparer);
    private Dictionary<int, AbilityGuideAction> GetAbilityShowActions()
    {
        // Built on first call, keyed by ability id, and then kept. Ids in one group share a
        // handler, and ids with no entry show nothing.
        if (dicFor_GetAbilityShowActions.Count == 0)
        {
            AbilityGuideAction action4 = new AbilityGuideAction(OnDefUpperAbilityRange);
            this.dicFor_GetAbilityShowActions[6] = action4;           //  6 * 溶岩の守り
            this.dicFor_GetAbilityShowActions[5] = action4;           //  5 * 毒沼の守り
            this.dicFor_GetAbilityShowActions[4] = action4;           //  4 * 瀑布の守り
            AbilityGuideAction action44 = new AbilityGuideAction(OnMeteoInvalidAbilityRange);
            this.dicFor_GetAbilityShowActions[46] = action44;         // 46 * 舞い降りる隕石無効
            this.dicFor_GetAbilityShowActions[45] = action44;         // 45 * 飛来する隕石無効
            this.dicFor_GetAbilityShowActions[44] = action44;         // 44 * 隕石無効の加護
            AbilityGuideAction action47 = new AbilityGuideAction(OnTrapReleaseAbilityRange);
            this.dicFor_GetAbilityShowActions[49] = action47;         // 49 * トラップ超破壊
            this.dicFor_GetAbilityShowActions[48] = action47;         // 48 * トラップ解除
            this.dicFor_GetAbilityShowActions[47] = action47;         // 47 * トラップ無効
            AbilityGuideAction action66 = new AbilityGuideAction(OnItemAbsorbAbilityRange);
            this.dicFor_GetAbilityShowActions[68] = action66;         // 68 * アイテム共有（ハート）
            this.dicFor_GetAbilityShowActions[67] = action66;         // 67 * アイテム共有（ハート以外）
            this.dicFor_GetAbilityShowActions[66] = action66;         // 66 * ハート増加
        }
        return dicFor_GetAbilityShowActions;
    }
    
    private Dictionary<int, AbilityGuideAction> ret_GetAbilityHideActions = new Dictionary<int, AbilityGuideAction>(32, UnityUtility.IntComparer);
    private Dictionary<int, AbilityGuideAction> GetAbilityHideActions()
    {
        // Hide counterpart of GetAbilityShowActions, with the same ids.
        if (ret_GetAbilityHideActions.Count == 0)
        {
            AbilityGuideAction action4 = new AbilityGuideAction(OffDefUpperAbilityRange);
            this.ret_GetAbilityHideActions[6] = action4;           //  6 * 溶岩の守り
            this.ret_GetAbilityHideActions[5] = action4;           //  5 * 毒沼の守り
            this.ret_GetAbilityHideActions[4] = action4;           //  4 * 瀑布の守り
            AbilityGuideAction action44 = new AbilityGuideAction(OffMeteoInvalidAbilityRange);
            this.ret_GetAbilityHideActions[46] = action44;         // 46 * 舞い降りる隕石無効
            this.ret_GetAbilityHideActions[45] = action44;         // 45 * 飛来する隕石無効
            this.ret_GetAbilityHideActions[44] = action44;         // 44 * 隕石無効の加護
            AbilityGuideAction action47 = new AbilityGuideAction(OffTrapReleaseAbilityRange);
            this.ret_GetAbilityHideActions[49] = action47;         // 49 * トラップ超破壊
            this.ret_GetAbilityHideActions[48] = action47;         // 48 * トラップ解除
            this.ret_GetAbilityHideActions[47] = action47;         // 47 * トラップ無効
            AbilityGuideAction action66 = new AbilityGuideAction(OffItemAbsorbAbilityRange);
            this.ret_GetAbilityHideActions[68] = action66;         // 68 * アイテム共有（ハート）
            this.ret_GetAbilityHideActions[67] = action66;         // 67 * アイテム共有（ハート以外）
            this.ret_GetAbilityHideActions[66] = action66;         // 66 * ハート増加
        }
        return ret_GetAbilityHideActions;
    }

    public void ShowAbillityRange(int col, int row, int abid)
    {
        // Lights one cell for one ability. Unknown ids and cells outside the grid do nothing.
        Dictionary<int, AbilityGuideAction> dic = GetAbilityShowActions();
        FieldController field = GetFieldController(col, row);
        if (field != null)
        {
            if (dic.ContainsKey(abid))
            {
                dic[abid](field);
            }
        }
    }

    public void HideAbilityRange(int abid)
    {
        // Clears an ability's highlight from every cell. With -1, it runs every registered hide
        // handler for ids 0 to Ability.Num - 1.
        Dictionary<int, AbilityGuideAction> dic = GetAbilityHideActions();
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                FieldController field = GetFieldController(c, r);
                if (field != null && dic != null)
                {
                    if (abid == -1)
                    {
                        for (var i = 0; i < Ability.Num; i ++)
                        {
                            if (dic.ContainsKey(i))
                            {
                                dic[i](field);
                            }
                        }
                    }
                    else if (dic.ContainsKey(abid))
                    {
                        dic[abid](field);
                    }
                }
            }
        }
    }

    public void ShowMoveRange(int col, int row, UnitStand stand)
    {
        // The move-range and current-cell helpers below forward to the cell and skip cells outside
        // the grid or any cell before BuildFields.
        FieldController field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        field.OnMoveRange(stand, true);
    }

    public void ShowNotMoveRange(int col, int row, UnitStand stand)
    {
        FieldController field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        field.OnMoveRange(stand, false);
    }

    public void HideMoveRange(int col, int row)
    {
        FieldController field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        field.OffMoveRange();
    }

    public void HideMoveRange()
    {
        // Turns off the move-range highlight on every cell of the current grid.
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                FieldController field = GetFieldController(c, r);
                if (field == null)
                {
                    continue;
                }
                field.OffMoveRange();
            }
        }
    }

    /// <summary>
    /// ユニット用カレント表示
    /// </summary>
    public void OnCurrent(int col, int row, bool animated)
    {
        FieldController field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        field.OnCurrent(animated);
    }

    /// <summary>
    /// ユニット用カレント解除
    /// </summary>
    public void OffCurrent(int col, int row)
    {
        FieldController field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        field.OffCurrent();
    }

    /// <summary>
    /// ユニット用カレント解除
    /// </summary>
    public void OffCurrent()
    {
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                FieldController field = GetFieldController(c, r);
                if (field == null)
                {
                    continue;
                }
                field.OffCurrent();
            }
        }
    }

    /// <summary>
    /// 静的な表示
    /// </summary>
    public void OnStaticCurrent(int col, int row)
    {
        var field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        // Also turns on the shared trap-range blink flag, which either OffStaticCurrent turns off
        // again.
        field.OnStaticCurrent();
        trapRangeAnim.ShowBlink = true;
    }

    /// <summary>
    /// ゲーム開始時の表示を消す
    /// </summary>
    public void OffStaticCurrent(int col, int row)
    {
        var field = GetFieldController(col, row);
        if (field == null)
        {
            return;
        }
        field.OffStaticCurrent();
        trapRangeAnim.ShowBlink = false;
    }

    /// <summary>
    /// ゲーム開始時の表示を消す
    /// </summary>
    public void OffStaticCurrent()
    {
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                FieldController field = GetFieldController(c, r);
                if (field == null)
                {
                    continue;
                }
                field.OffStaticCurrent();
            }
        }
        trapRangeAnim.ShowBlink = false;
    }

    public GameObject GetField(int col, int row)
    {
        // Returns null before BuildFields or outside the grid; otherwise returns the current
        // grid's cell object.
        if (fieldGameObjs == null)
        {
            return null;
        }
        if (col < 0 || col >= GamePlayManager.F_COL || row < 0 || row >= GamePlayManager.F_ROW)
        {
            return null;
        }
        return fieldGameObjs[col, row];
    }

    public FieldController GetFieldController(int col, int row)
    {
        if (fieldGameObjs == null || fields == null)
        {
            return null;
        }
        if (col < 0 || col >= GamePlayManager.F_COL || row < 0 || row >= GamePlayManager.F_ROW)
        {
            return null;
        }
        return fields[col, row];
    }

    public FieldController[,] GetFieldControllerArray()
    {
        // Returns the live array, whose contents change when the panels rotate.
        return fields;
    }

    public FieldObjController GetFieldObj(int col, int row)
    {
        FieldController field = null;
        FieldObjController fieldObj = null;
        // Reads the component from the cell object instead of the cached fields grid, so it needs
        // only fieldGameObjs to be set.
        if (fieldGameObjs == null)
        {
            return null;
        }
        if (col < 0 || col >= GamePlayManager.F_COL || row < 0 || row >= GamePlayManager.F_ROW)
        {
            return null;
        }
        if (fieldGameObjs[col, row] != null)
        {
            field = fieldGameObjs[col, row].GetComponent<FieldController>();
            if (field != null)
            {
                fieldObj = field.FieldObj;
            }
        }
        return fieldObj;
    }

    public GameObject GetFieldPanel(int index)
    {
        // Index 0 is the front panel. Other indexes come from a snapshot array of the queue, and
        // any index outside it returns null.
        if (index == 0)
        {
            return fieldPanelQue.Peek().panel;
        }
        FieldRootController.FieldPanel[] panels = fieldPanelQue.ToArray();
        if (index > 0 && index < panels.Length)
        {
            return panels[index].panel;
        }
        return null;
    }

    private GameObject GetNextField(int col, int row)
    {
        if (col < 0 || col >= GamePlayManager.F_COL || row < 0 || row >= GamePlayManager.F_ROW)
        {
            return null;
        }
        // Returns the cell in the second queued panel, the next area, so it needs both panels from
        // BuildFields.
        FieldRootController.FieldPanel nextPanel = fieldPanelQue.ToArray()[1];
        return nextPanel.fields[col, row];
    }

    public float GoNextArea(Action _whenChangeBg, Action callback)
    {
        // Clears the field with animation and returns the delay before the slide begins. The delay
        // is 0.3 seconds when only field objects were removed, 0.5 when the slate, items or traps
        // went, and 0 when nothing was removed. All four removals always run because each has its
        // own if, and later ones overwrite the delay.
        whenChangeBg = _whenChangeBg;
        finishNextAreaAnimation = callback;
        float delay = 0.0f;
        if (RemoveFieldObj(true))
        {
            delay = areaMoveAnimationTime;
        }
        if (LostSlate(true))
        {
            delay = 0.5f;
        }
        if (LostFieldItems(true))
        {
            delay = 0.5f;
        }
        if (RemoveFieldSkill(true))
        {
            delay = 0.5f;
        }
        StartCoroutine(GoNextAreaMove(delay));
        return delay;
    }

    private IEnumerator GoNextAreaMove(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // On the last or set-up area the escape flag is cleared before the test. Those areas, and
        // any other area whose flag was set, take the single sweep; all other areas use the
        // stepped slide, whose first step starts at once.
        if (GamePlayManager.Instance.IsLastArea || GamePlayManager.Instance.IsSetUpArea)
        {
            gameMain.UnitRoot.NeedToSetupPlayerAfterEscape = false;
        }
        if (GamePlayManager.Instance.IsLastArea || GamePlayManager.Instance.IsSetUpArea || gameMain.UnitRoot.NeedToSetupPlayerAfterEscape)
        {
            // Music drops to 0.3 during the sweep unless IsCleanArea is set, and FinishAreaMove
            // brings it back.
            if (!GamePlayManager.Instance.IsCleanArea)
            {
                SoundManager.Instance.SetMusicVolume(0.3f, musicVolumeStep);
            }
            // The sweep only begins when gameMain invokes this callback, which first resets the
            // shared timer and length.
            gameMain.StartSetUpAreaMove(GamePlayManager.Instance.IsBossArea, () =>
            {
                beforeMoveLength = 0.0f;
                areaMoveAnimationTimer = 0;
                isBossAreaMoveAnimation = true;
            });
        }
        else
        {
            gameMain.StartAreaMove();
            areaMoveCounter = true;
            areaMoveCount = 0;
            beforeMoveLength = 0.0f;
            areaMoveAnimationTimer = 0;
            isAreaMoveAnimation = true;
            SoundManager.Instance.PlayMove();
        }
        // Every panel, including the hidden next one, is activated as the move begins.
        foreach (var fp in fieldPanelQue)
        {
            UnityUtility.Active(fp.panel);
        }
    }

    public void DoContinue()
    {
        // Clears highlights, field objects, traps and items without animation; the slate is left
        // for SetSlate4Continue.
        OffCurrent();
        RemoveFieldObj(false);
        RemoveFieldSkill(false);
        LostFieldItems(false);
        HideMoveRange();
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                HideSkillRange(c, r, false);
            }
        }
    }

    private bool GetFieldController(int col, int row, out FieldController ctl)
    {
        // Out variant used by the trap helpers; it returns false where the public lookup would
        // return null.
        var fieldTemp = GetFieldController(col, row);
        ctl = fieldTemp;
        return ctl != null;
    }

    public FieldSkillController GetFieldSkillController(int col, int row)
    {
        FieldController field;
        if (GetFieldController(col, row, out field))
        {
            return field.FieldTrap;
        }

        return null;
    }

    public void CreateFieldSkill(UnitController unit, int fsid, int col, int row, int turn, UnitStand stand, bool isAnimation, Attr forceAttr, int skillObjAssetId = 0, tk2dSpriteCollectionData spData = null)
    {
        FieldController field;
        // Builds a resume model for a new trap and hands it to the cell's trap controller. The
        // model's Attr is set from the unit and then overwritten by forceAttr, while Build is
        // passed unit.Attr separately. Prm1 is computed only when the skill master is found; with
        // no master, Prm1 keeps its default and no set effect plays. Cells outside the grid do
        // nothing.
        if (GetFieldController(col, row, out field))
        {
            FieldSkillController ctl = field.FieldTrap;
            FieldSkillResumeModel fieldModel = new FieldSkillResumeModel();
            fieldModel.UserId = unit.Uid;
            fieldModel.LivingTurn = turn;
            fieldModel.Attr = unit.Attr;
            fieldModel.SubAttr = Attr.None;
            fieldModel.SubAttr2 = Attr.None;
            fieldModel.SubAttrLv = 0;
            fieldModel.SubAttrLv2 = 0;
            fieldModel.Sid = fsid;
            fieldModel.Col = col;
            fieldModel.Row = row;
            fieldModel.UserStand = (int)unit.Stand;
            fieldModel.Attr = forceAttr;
            fieldModel.IsAwakenPowerUp = false;
            fieldModel.SkillObjAssetId = skillObjAssetId;
            SkillMasterModel skillMaster = MasterManager.Instance.GetSkill(fsid);
            if (skillMaster != null)
            {
                int fid = FieldSkillController.GetFid(skillMaster, FieldSkillController.GetInitAttr(skillMaster, fieldModel.Attr, unit.Attr, false));
                // The enhance rate comes from the unit for the trap's field id, which is worked
                // out from the master and its initial attribute.
                double trapEnhanceRate = unit.GetTrapEnhanceRate(fid, true);

                fieldModel.Prm1 = 0;
                if (skillMaster.cid == 4)
                {
                    //TrapAtk
                    if (skillMaster.prm2 == 0)
                    {
                        fieldModel.Prm1 = (long)(new Dmg(skillMaster.prm1) * trapEnhanceRate).Val;
                    }
                    //MoveAtk
                    else if (skillMaster.prm2 == 1)
                    {
                        // Example: AtkWithLSkill 1000, prm1 150 and a rate of 1.2 give 1000 × 1.5
                        // × 1.2 = 1800.
                        fieldModel.Prm1 = (long)(unit.AtkWithLSkill * (skillMaster.prm1 / 100f) * trapEnhanceRate).Val;
                    }
                }
                //TrapHeal
                else if (skillMaster.cid == 1)
                {
                    // The heal rounds up when prm2 is 0 and truncates otherwise: prm1 33 at rate
                    // 1.1 gives 37 in the first case and 36 in the second.
                    if (skillMaster.prm2 == 0)
                    {
                        fieldModel.Prm1 = (long)Math.Ceiling(skillMaster.prm1 * trapEnhanceRate);
                    }
                    else
                    {
                        fieldModel.Prm1 = (long)(skillMaster.prm1 * trapEnhanceRate);
                    }
                }
                else if (skillMaster.cid == 2)
                {
                    if (skillMaster.prm1 == 8)
                    {
					    fieldModel.Prm1 = (long)(unit.AtkWithLSkill * (skillMaster.prm3 / 100f)).Val;
                    }
                }

                SkillController.PlayEffectTrapSet(this.gameMain.UnitRoot, col, row);
            }

            ctl.Build(fieldModel, GamePlayManager.Instance.CurrentTurn, false, unit.Attr, this, spData);
            ctl.Show(isAnimation, GamePlayManager.Instance.CurrentTurn);
        }
    }

    public void ReplaceUserUidForAwaken(int old_uid, int new_uid)
    {
        FieldController field;
        // Moves trap ownership from a unit's old uid to its new one on every cell.
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                if (GetFieldController(c, r, out field))
                {
                    FieldSkillController ctl = field.FieldTrap;
                    if (ctl.Uid == old_uid)
                    {
                        ctl.Uid = new_uid;
                    }
                }
            }
        }
    }

    public void PlaySkillHitEffect(Vector3 pos)
    {
        StartCoroutine(PlaySkillHitEffectExec(pos));
    }

    private IEnumerator PlaySkillHitEffectExec(Vector3 pos)
    {
        // Plays the sound and places the effect at pos under this controller, then destroys it
        // after one second. An effect without an EffectController is destroyed at once.
        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.MeleeSkill));
        GameObject effObj = GameFactory.Instance.CreateEffect(GameEffect.Co020r1Hit);
        if (effObj != null)
        {
            EffectController effect = effObj.GetComponent<EffectController>();
            if (effect != null)
            {
                effObj.transform.SetParent(gameObject.transform);
                effObj.transform.localPosition = pos;
                effect.Play();
                yield return new WaitForSeconds(1f);
            }
            GameFactory.Instance.DestroyEffect(effObj);
            effObj = null;
        }
    }
    
    public void PauseAnimation(bool isPause, SkillKind kind)
    {
        // Pauses or resumes visible items, both awaken item types, traps, cells and their objects,
        // background animations and the weather background. On pause, a MoveSelf skill syncs traps
        // to the current side and MoveOpposite to the opposite side; other kinds leave them alone.
        // On resume every trap syncs back to the current turn.
        FieldController field = null;
        FieldObjController fieldObj = null;
        FieldItemController fieldItem = null;
        for (int c = 0; c < GamePlayManager.F_COL; ++c)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; ++r)
            {
                // フィールドアイテム
                if (visibleFieldItems != null)
                {
                    fieldItem = visibleFieldItems[c, r];
                    if (fieldItem != null)
                    {
                        fieldItem.Pause(isPause);
                    }
                }

                for (int i = 0; i < 2; ++i)
                {
                    fieldItem = AwakenItemGenerate.GetAwakenFieldItem(c, r, i);
                    if (fieldItem != null)
                    {
                        fieldItem.Pause(isPause);
                    }
                }

                // スキル
                var fsc = this.GetFieldSkillController(c, r);
                if (fsc != null)
                {
                    if (isPause)
                    {
                        if (kind == SkillKind.MoveSelf)
                        {
                            fsc.SyncStand(GamePlayManager.Instance.CurrentTurn);
                        }
                        else if (kind == SkillKind.MoveOpposite)
                        {
                            fsc.SyncStand(UnityUtility.GetReverse(GamePlayManager.Instance.CurrentTurn));
                        }
                    }
                    else
                    {
                        fsc.SyncStand(GamePlayManager.Instance.CurrentTurn);
                    }
                }

                // フィールドオブジェクトおよびフィールド
                field = fields[c, r];
                if (field != null)
                {
                    field.Pause(isPause);
                    fieldObj = field.FieldObj;
                    if (fieldObj != null)
                    {
                        fieldObj.Pause(isPause);
                    }
                }
            }
        }

        GameMainController main = this.gameMain as GameMainController;
        if (main != null)
        {
            AnimationController[] bgs = main.BackgtoundView.GetComponentsInChildren<AnimationController>();
            if (bgs != null)
            {
                for (int i = 0; i < bgs.Length; i++)
                {
                    UnityUtility.PauseAnimation(bgs[i], isPause);
                }
            }
        }

        // フィールドの演出
        // ゲーム開始時
        if (weatherBg != null)
        {
            UnityUtility.PauseAnimation(weatherBg, isPause);
        }
    }
}
