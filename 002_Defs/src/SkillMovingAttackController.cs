/*
 * Runs a skill in which each collected unit dashes in a straight line and strikes what lies on its
 * path. The directional overrides pass board squares to DoAction, which collects the units that
 * will move. PlayAction then calls Prepare, which traces each path with CalcAttackPath and fills
 * actionQueue and queLayer. DoUnitAction then starts the dashes, and AttackAction schedules the
 * hits and the finish. Per-play state lives in fields that are reset in Play or AttackAction, and
 * when isCo015n is set a separate effect object, a screen fade and a different completion path are
 * used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillMovingAttackController : SkillController
{
    /// <summary>
    /// Base delay in seconds before hits start. Play sets it to 0 for a secondary skill and 0.3
    /// otherwise, and AttackAction adds it to every hit time and to the finish time.
    /// </summary>
    float delayTime = 0.3f;

    /// <summary>
    /// Uids already examined by DoAction, so a unit that covers several squares, or is reached by
    /// two directional scans, is considered only once.
    /// </summary>
    protected Hashtable userTable = new Hashtable();
    /// <summary>
    /// Uids chosen to dash in this play, kept in the order DoAction found them; Prepare turns each
    /// one into a path.
    /// </summary>
    protected List<int> movingList = new List<int>();
    /// <summary>
    /// Receives the last enterable square of each path from CalcAttackPath and is cleared in Play.
    /// </summary>
    protected List<GameUtility.Number2> landingPoses = new List<GameUtility.Number2>();
    /// <summary>
    /// Paths built by Prepare and drained by DoUnitAction, whose queue count seeds
    /// countingSemaphore.
    /// </summary>
    protected Queue<MovingAtkInfo> actionQueue = new Queue<MovingAtkInfo>();
    SkillMovingAttackHelper helper = null;
    /// <summary>
    /// Hits already dealt to each defender uid during this AttackAction, passed on as the running
    /// hit number to ReceiveAttackSkillMovingAttack.
    /// </summary>
    Dictionary<int, int> unitHitCounts;
    /// <summary>
    /// Remaining barrier charges per defender uid. AttackAction adds AbilityBarrier once for each
    /// queued entry naming that defender, and AttackExec spends one charge per hit.
    /// </summary>
    Dictionary<int, int> barrierCounts;
    /// <summary>
    /// Effect object used only on the isCo015n path. It is created in Co015nStartEffect, copied
    /// into each MovingAtkInfo, and destroyed in FinishAttackAction or before a new one is fetched.
    /// </summary>
    GameObject colSkillObj = null;
    private static string TAG = "SkillMovingAttackController";
    /// <summary>
    /// Wait in seconds between starting a unit's pre-animation and starting its dash.
    /// </summary>
    const float PreAnimDelay = 0.75f;
    /// <summary>
    /// Dashes not yet completed. DoUnitAction sets it and each dash callback decrements it; on the
    /// isCo015n path, reaching zero finishes the skill.
    /// </summary>
    int countingSemaphore = 0;

    /// <summary>
    /// 超グリズリーの攻撃 FadeOutに要する時間[sec]
    /// </summary>
    private readonly float Co015FadeTime = 0.4f;
    /// <summary>
    /// 超グリズリーの攻撃 FadeInを始めるまでに遅延させる時間[sec]
    /// </summary>
    private readonly float Co015FadeInDelayTime = 1.2f;
    /// <summary>
    /// 超グリズリーの攻撃 演出開始までに遅延させる時間[sec]
    /// </summary>
    private readonly float Co015DelayTime = 0.4f;
    /// <summary>
    /// 超グリズリーの攻撃 背景を赤くして演出する色設定
    /// </summary>
    private readonly Color Co015Color = new Color(1f, 0f, 0f, 0.3f);

    /// <summary>
    /// Maps a direction constant to a short label. Because of the Conditional attribute, calls to
    /// it are removed from builds where DEBUG is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void DBG_Dir(int dir)
    {
        string str = string.Empty;
        if (dir == SkillMovingAttackHelper.TL)
        {
            str = "TL";
        }
        else if (dir == SkillMovingAttackHelper.T)
        {
            str = "T";
        }
        else if (dir == SkillMovingAttackHelper.TR)
        {
            str = "TR";
        }
        else if (dir == SkillMovingAttackHelper.L)
        {
            str = "L";
        }
        else if (dir == SkillMovingAttackHelper.R)
        {
            str = "R";
        }
        else if (dir == SkillMovingAttackHelper.BL)
        {
            str = "BL";
        }
        else if (dir == SkillMovingAttackHelper.B)
        {
            str = "B";
        }
        else if (dir == SkillMovingAttackHelper.BR)
        {
            str = "BR";
        }
        else
        {
            str = "Unknown";
        }
    }

    /// <summary>
    /// Direction of every dash, read from the skill model; it is the same value that
    /// helper.GetMoveDir returns.
    /// </summary>
    int MoveDir { get { return model.prm3; } }

    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        // The helper is created on the first play and reused afterwards, so it keeps the unitRoot
        // and fieldRoot that were present at that time.
        if (helper == null)
        {
            helper = new SkillMovingAttackHelper(unitRoot, fieldRoot);
        }
        hitCountStacks.Clear();
        base.Play(m, param);
        // Resets the per-play collections so that targets and paths from an earlier play do not
        // carry over into this one.
        this.landingPoses.Clear();
        this.userTable.Clear();
        this.movingList.Clear();
        this.actionQueue.Clear();

        delayTime = secondary ? 0.0f : 0.3f;

        // A unit caster with a cut-in, when cut-ins are enabled and the skill is not secondary,
        // adds 0.5 s before both the Co015n effect and the dash setup.
        float cutinDelay = 0f;
        if (this.handler.IsUnit && !secondary)
        {
            UnitController unit = this.handler as UnitController;
            if (unit != null && unit.HasCutIn && GamePlayManager.Instance.EnableCutIn)
            {
                cutinDelay = 0.5f;
            }
        }

        // Co015n（グリズリー） 演出開始までの遅延
        float co015nDelay = 0f;

        // The isCo015n path skips the skill animation and starts its own effect once the cut-in
        // delay has passed, adding Co015DelayTime to the start.
        if (this.isCo015n)
        {
            base.Invoke("Co015nStartEffect", cutinDelay);
            co015nDelay = Co015DelayTime;
        }
        else if (!secondary)
        {
            this.handler.PlaySkillAnimation(true);
        }

        // Example of the total start delay for a non-secondary isCo015n skill with a cut-in: 0.3 +
        // 0.5 + 0.4 = 1.2 s before InitPlayAction runs.
        StartCoroutine(this.InitPlayAction(this.model.cid, this.delayTime + cutinDelay + co015nDelay, 0f));
    }

    /// <summary>
    /// Co015n（グリズリー）用 演出処理開始
    /// </summary>
    protected void Co015nStartEffect()
    {
        // 暗転演出開始
        this.fieldRoot.GameMain.FadeOut(null, this.Co015Color, this.Co015FadeTime, false);

        // スキルオブジェクト削除
        if (this.colSkillObj != null)
        {
            // An object left from an earlier play goes back to the factory before the field is
            // overwritten with a new one, so the old object is not lost track of.
            UnitFactory.Instance.DestroySkillObject(this.handler.AssetId, this.colSkillObj);
            this.colSkillObj = null;
        }

        // スキル発動者のスキルオブジェクトを取得する
        this.colSkillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(this.handler.AssetId);
            
        if (this.colSkillObj != null)
        {
            UnitController unitCtrl = this.handler as UnitController;
            // Attached to the caster's center effect root at zero offset, so the effect follows
            // the caster.
            this.colSkillObj.transform.SetParent(unitCtrl.GetCenterEffectRoot().transform);
            this.colSkillObj.transform.localPosition = Vector3.zero;
            // An enemy caster mirrors the effect horizontally with an x scale of -1. The same
            // scale is applied to the named child.
            Vector3 scale = new Vector3((this.handler.Stand == GameUtility.UnitStand.Enemy ? -1f : 1f), 1f, 1f);
            this.colSkillObj.transform.localScale = scale;

            Transform startEffectTrans = this.colSkillObj.transform.Find("co015_eff_fire_dragon");
            if (startEffectTrans != null)
            {
                startEffectTrans.transform.localScale = scale;
            }
            
            // エフェクト演出再生
            EffectController effect = this.colSkillObj.GetComponent<EffectController>();
            // An object without an EffectController gets one set for manual play and no automatic
            // removal, because this controller destroys the object itself.
            if (effect == null)
            {
                effect = this.colSkillObj.AddComponent<EffectController>();
                effect.autoRemove = false;
                effect.playAutomatically = false;
                effect.useFactory = false;
            }

            if (effect != null)
            {
                // Materials are replaced before activation and Play, so the first particles drawn
                // already use the common materials.
                Co015nSetMaterials(this.colSkillObj);

                // スキルオブジェクトをアクティブにしてから再生
                UnityUtility.Active(this.colSkillObj.gameObject);
                effect.Play();

                // 外部SEを再生
                AudioSource[] sources = this.colSkillObj.GetComponents<AudioSource>();
                // Only the first AudioSource whose clip has the expected name is played, as a
                // one-shot through SoundManager. Other sources on the object are not started here.
                if (sources != null)
                {
                    for (int i = 0; i < sources.Length; ++i)
                    {
                        AudioSource source = sources[i];
                        if (source == null || source.clip == null) continue;

                        string sourceName = source.clip.name;
                        if (sourceName == "co015_eff_ss_se1")
                        {
                            SoundManager.Instance.PlayOneShot(source.clip);
                            break;
                        }
                    }
                }
            }
        }
        
        // Fade-in begins Co015FadeInDelayTime, that is 1.2 s, after this effect starts; each fade
        // takes Co015FadeTime.
        this.Invoke("Co015nFadeIn", this.Co015FadeInDelayTime); // 暗転演出終了開始
    }

    /// <summary>
    /// Gives each child particle system a shared common material chosen by the system's name.
    /// Systems with other names keep their own material.
    /// </summary>
    protected void Co015nSetMaterials(GameObject skillObj)
    {
        foreach (ParticleSystem ps in skillObj.GetComponentsInChildren<ParticleSystem>())
        {
            switch (ps.name)
            {
                // 炎のエフェクト
                case "co015_eff_fire_fog":
                case "co015_eff_fire_fog (1)":
                case "co015_eff_fire01c":
                    ParticleSystemRenderer psr1 = ps.GetComponent<ParticleSystemRenderer>();
                    psr1.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire1);
                    break;

                // 線のエフェクト
                case "co015_eff_fire_start":
                case "co015_eff_fire_start (1)":
                case "co015_eff_fire01d":
                    ParticleSystemRenderer psr2 = ps.GetComponent<ParticleSystemRenderer>();
                    psr2.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffHit1Fire2Add);
                    break;

                // 炎の中心のエフェクト
                case "co015_eff_fire01b":
                    ParticleSystemRenderer psr3 = ps.GetComponent<ParticleSystemRenderer>();
                    psr3.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightIm01);
                    break;

                // 煙のエフェクト（ドラゴンみたいなアレ）
                case "co015_eff_fire_uzu":
                    ParticleSystemRenderer psr4 = ps.GetComponent<ParticleSystemRenderer>();
                    psr4.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.Co015D02);
                    break;
            }
        }
    }

    /// <summary>
    /// Co015n（グリズリー）の演出 段階的にフェードインさせる処理
    /// </summary>
    protected void Co015nFadeIn()
    {
        this.fieldRoot.GameMain.FadeIn(null, this.Co015Color, this.Co015FadeTime);
    }

    protected override void PlayAction(float _param)
    {
        // The order matters. Prepare fills actionQueue and queLayer, DoUnitAction drains
        // actionQueue, and AttackAction drains queLayer, so Prepare must run first.
        base.PlayAction(0f);
        Prepare();
        // addDelay is the extra wait before the first hit: the ignore-buff step's delay plus 0.475
        // s, then whatever ReliefPenetrationAction adds when it is started 0.1 s after that point.
        addDelay = this.IgnoreBuffAction(0f) + 0.475f;
        addDelay += ReliefPenetrationAction(addDelay + 0.1f);
        DoUnitAction();
        AttackAction();
    }
    /// <summary>
    /// Adds the unit on a square to movingList once it passes the checks below. Each square is
    /// examined at most once per play through checkFlg, and each uid at most once through
    /// userTable.
    /// </summary>
    private void DoAction(int col, int row)
    {
        // Squares outside the field are ignored, which lets the directional scans pass neighbours
        // here without their own bounds checks.
        if (col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW)
        {
            return;
        }
        if (checkFlg[col, row])
        {
            return;
        }
        checkFlg[col, row] = true;
        UnitController unit = unitRoot.GetUnitController(col, row);
        if (unit == null)
        {
            return;
        }
        // ターゲットになるユニットじゃない場合は除外
        bool dead = unit.Dead;
        if (dead ||
            !GameUtility.IsTargetByTypeAttr(unit.Model, this.model.targetType, this.model.target, 0, (GameUtility.Condition)this.model.pairCond, (GameUtility.Condition)this.model.typeCond, false))
        {
            return;
        }
        if (this.userTable.ContainsKey(unit.Uid))
        {
            return;
        }
        // The uid is marked before the stand check, so a unit rejected for its stand is not tested
        // again from another of its squares.
        this.userTable[unit.Uid] = true;
        if (IsNotTargetStand(unit.Stand))
        {
            return;
        }
        this.movingList.Add(unit.Uid);
    }
    /// <summary>
    /// True only when a unit stands on the square and the next square along the skill direction
    /// lies outside the field. Here y is the column and x is the row.
    /// </summary>
    public bool IsEdgeWithUnit(UnitController unit, int y, int x)
    {
        UnitController onUnit = unitRoot.GetUnitController(y, x);
        if (onUnit != null)
        {
            return helper.IsEdge(unit, x, y, helper.GetMoveDir(this.model, GameUtility.Size.Normal));
        }
        return false;
    }

    /// <summary>
    /// Walks from the square next to the unit along dir and records each square in a MovingAtkInfo.
    /// For every square that holds an opposing unit or is empty, it also queues a damage entry into
    /// queLayer[1].
    /// </summary>
    private MovingAtkInfo CalcAttackPath(UnitController unit, int dir)
    {
        int queLayerIndex = 1;
        int sqrCnt = 0;
        int beginCol = unit.Col;
        int beginRow = unit.Row;
        // workX and workY hold the previous square's row and column, starting at the unit itself,
        // so the attack direction into a defender is worked out from the square the dash arrives
        // from.
        int workX = beginRow;
        int workY = beginCol;

        MovingAtkInfo info = new MovingAtkInfo();
        info.Init(unit.Uid, unit.Col, unit.Row, dir);
        // colId 15 marks the path for the isCo015n branch in CallMovingAtkAction, which then skips
        // the movement sound.
        if (this.isCo015n)
        {
            info.colId = 15;
            info.colSkillObj = this.colSkillObj;
        }

        beginCol += helper.GetMoveDirY(unit.Stand, dir);
        beginRow += helper.GetMoveDirX(unit.Stand, dir);
        // The walk stops at the field edge or after 25 squares. For example, an ally at column 3
        // moving T visits columns 2, 1 and 0, then stops because column -1 is off the stage.
        for (; helper.InStage(beginCol, beginRow) && sqrCnt < 25; beginCol += helper.GetMoveDirY(unit.Stand, dir), beginRow += helper.GetMoveDirX(unit.Stand, dir), sqrCnt++)
        {
            // onMyStand marks an allied unit in the way. No damage entry is queued for that
            // square, and it cannot become lastEmptyPos.
            bool onMyStand = false;
            // A field object that blocks this unit ends the walk before the square is recorded. If
            // IsFieldObjBreak reports the object breakable, the dash continues through it.
            if (!IsFieldObjBreak(beginCol, beginRow) && helper.IsTerminal(unit, beginCol, beginRow, fieldRoot))
            {
                break;
            }
            UnitController target = helper.GetUnit(beginCol, beginRow, unitRoot);
            if (target != null)
            {
                if (target.Stand != unit.Stand)
                {
                    int index = unitRoot.GetUnitIndex(beginCol, beginRow);
                    // For a large unit, the square index from GetUnitIndex is raised by one before
                    // it goes into the damage entry.
                    if (UnityUtility.isLarge(target.Size))
                    {
                        index++;
                    }

                    // 防御側ユニットへの攻撃方向を求める
                    GameUtility.CmnDir dmgDir = AwakenWeakPoint.GetDefUnitDmgDir(
                        this.unitRoot,
                        unit,
                        workX,
                        workY,
                        dir,
                        target,
                        beginRow,
                        beginCol
                        );

                    StDefData ddata = new StDefData(target, GameUtility.MoveDir.None, beginCol, beginRow, index, false, sqrCnt, this.model, null, false, 0, dmgDir, false);
                    ddata.attacker = unit;
                    // Each entry carries its attacker, and AttackExec and SetTrapExec do nothing
                    // for an entry whose attacker is null.
                    queLayer[queLayerIndex].Enqueue(ddata);
                }
                else
                {
                    // 移動予定地点に味方ユニットが居る
                    onMyStand = true;
                }
            }
            else
            {
                // An empty square still gets an entry with no defender, which leads only to a hit
                // effect or a field object break in AttackExec.
                StDefData ddata = new StDefData(null, GameUtility.MoveDir.None, beginCol, beginRow, 0, false, sqrCnt, this.model, null, false, 0, GameUtility.CmnDir.None, false);
                ddata.attacker = unit;
                queLayer[queLayerIndex].Enqueue(ddata);
            }

            // 移動経路をデータへ格納する
            info.Add
            (
                    helper.GetOnUnitUid(unit, beginCol, beginRow, false),
                    helper.GetOnUnitIndex(unit, beginCol, beginRow),
                    beginCol,
                    beginRow,
                    this.IsEdgeWithUnit(unit, beginCol, beginRow),
                    onMyStand
            );

            // The value read back is the uid just stored by info.Add, so hitCountStacks counts,
            // per opposing uid, how many path squares that unit occupies. A value of 0 marks an
            // empty or ignored square and is not counted.
            if (info.targetsUid != null && 0 < info.targetsUid.Count)
            {
                int count = info.targetsUid[info.targetsUid.Count - 1];
                if (0 < count)
                {
                    if (this.hitCountStacks.ContainsKey(count))
                        ++this.hitCountStacks[count];
                    else
                        this.hitCountStacks[count] = 1;
                }
            }

            workY = beginCol;
            workX = beginRow;
        }
        // Only the last enterable square goes into landingPoses; the full path stays in info.
        landingPoses.Add(info.lastEmptyPos);
        return info;
    }

    /// <summary>
    /// Builds one path per collected unit that can still act. Uids that no longer resolve to a unit
    /// are skipped, as are dead, grave, charging, stunned, paralysed and sleeping units.
    /// </summary>
    private void Prepare()
    {
        for (int i = 0; i < this.movingList.Count; i++)
        {
            int uid = this.movingList[i];
            UnitController u = unitRoot.GetUnitController(uid);
            if (u != null && SkillMovingAttackHelper.CanMovingAttackState(u))
            {
                MovingAtkInfo info = CalcAttackPath(u, this.MoveDir);
                this.actionQueue.Enqueue(info);
            }
        }
    }
    /// <summary>
    /// Schedules a damage coroutine for every queued entry and then the finish. Times rise by 0.2 s
    /// per processed layer and per step of the entry's delayIndex.
    /// </summary>
    private void AttackAction()
    {
        int atkCnt = 0;
        int delayCnt = 0;

        // The counters are rebuilt on each call. Every defender in queLayer gets a barrierCounts
        // key here first, because AttackExec reads it with the indexer, which throws on a missing
        // key.
        unitHitCounts = new Dictionary<int, int>(UnityUtility.IntComparer);
        barrierCounts = new Dictionary<int, int>(UnityUtility.IntComparer);
        for (int i = 0; i < queLayer.Length; ++i)
        {
            // ToArray copies the queue, so counting does not dequeue anything. A defender on two
            // queued squares with AbilityBarrier 1 ends up with a count of 2.
            foreach (var ddata in queLayer[i].ToArray())
            {
                if (ddata.defender != null)
                {
                    barrierCounts[ddata.defender.Uid] = barrierCounts.GetValue(ddata.defender.Uid, 0) + ddata.defender.Model.AbilityBarrier;
                }
            }
        }

        for (int i = 0; i < queLayer.Length; i++)
        {
            if (queLayer[i].Count < 1)
                continue;

            while (queLayer[i].Count > 0)
            {
                var ddata = queLayer[i].Dequeue();
                // Example hit time with delayTime 0.3, addDelay 0.475, atkCnt 0 and delayIndex 2:
                // 0.3 + 0.475 + 0.4 = 1.175 s.
                StartCoroutine(AttackExec(ddata, delayTime + addDelay + (atkCnt + ddata.delayIndex) * 0.2f));
                if (CanPlaceTrapTarget(this.handler, ddata.defender, null) && HasTrapSkill(ddata.trapModel))
                {
                    bool doubleAccess = false;
                    if (!doubleAccess)
                    {
                        // Trap placement runs 0.02 s after the matching hit.
                        StartCoroutine(this.SetTrapExec(ddata, delayTime + addDelay + (atkCnt + ddata.delayIndex) * 0.2f + 0.02f));
                    }
                }
                if (delayCnt < ddata.delayIndex)
                    delayCnt = ddata.delayIndex;
            }
            // atkCnt counts only layers that had entries, so empty layers add no delay.
            atkCnt++;
        }
        // The finish waits for the furthest entry, so atkCnt is raised to the largest delayIndex
        // seen.
        if (atkCnt < delayCnt)
        {
            atkCnt = delayCnt;
        }
        // Example: atkCnt 3, delayTime 0.3 and addDelay 0.475 give 0.6 + 1.0 + 0.3 + 0.475 = 2.375
        // s.
        StartCoroutine(this.FinishAttackAction(atkCnt * 0.2f + 1.0f + delayTime + addDelay));
    }

    /// <summary>
    /// Waits delaySec, then finishes a normal skill. On the isCo015n path it only releases
    /// colSkillObj, because Finish is called from the last dash callback instead.
    /// </summary>
    protected System.Collections.IEnumerator FinishAttackAction(float delaySec)
    {
        yield return new WaitForSeconds(delaySec);

        // 超攻撃呪文かどうかで処理を分岐させる↓
        Action finish = () =>
        {
            this.Finish(true);
        };

        // 超攻撃呪文なら
        if (this.isCo015n)
        {
            // SkillObjectをクリアする
            if (this.colSkillObj != null)
            {
                UnitFactory.Instance.DestroySkillObject(this.handler.AssetId, this.colSkillObj);
                this.colSkillObj = null;
            }
        }
        else // 超攻撃呪文ではない
        {
            // 待機時間が終了したら発動
            finish();
        }
    }
    private void DoUnitAction()
    {
        // Counts the dashes still running. With none, the skill finishes after 1 s, Co015n at once.
        this.countingSemaphore = this.actionQueue.Count;
        if (this.countingSemaphore == 0)
        {
            StartCoroutine(this.FinishAttackAction(1f));
            if (this.isCo015n)
            {
                this.Finish(true);
            }
        }
        else
        {
            // Each dash runs as its own coroutine. Only the first dequeued path gets isFirstUnit,
            // so the movement sound is played for one unit only.
            int i = 0;
            while (this.actionQueue.Count > 0)
            {
                MovingAtkInfo m = this.actionQueue.Dequeue();
                this.StartCoroutine(this.CallMovingAtkAction(m, i == 0));
                i++;
            }
        }
    }
    /// <summary>
    /// Starts a unit's pre-animation, waits PreAnimDelay, then hands the path to
    /// unitRoot.MovingAttackAction, whose callback does the per-dash cleanup.
    /// </summary>
    private IEnumerator CallMovingAtkAction(MovingAtkInfo info, bool isFirstUnit)
    {
        UnitController unit = unitRoot.GetUnitController(info.attacker_uid);
        if (unit != null)
        {
            unit.SetStompChkFlg(true, false);
            // Co015n（グリズリー）のみ技の攻撃アニメーションの再生を行わない
            if (!this.isCo015n)
            {
                unit.PlaySkillPreAnimation(true, 0, 0, 0, 0, true, true, 0);
            }
        }

        yield return new WaitForSeconds(SkillMovingAttackController.PreAnimDelay);
        // colId 15 is set only on the isCo015n path, which plays its own sound in
        // Co015nStartEffect.
        if (isFirstUnit && unit != null && info.colId != 15)
        {
            unit.PlayMovingAttackSE();
        }
        
        unitRoot.MovingAttackAction(info, () =>
        {
            // 元の位置にいない場合は、開始位置へ戻したのと同様の処理を行う
            if ((info.beginPos != info.endPos) || (info.beginPos != info.lastEmptyPos))
            {
                // Lava damage tracking on the start square is reset whenever the end position or
                // the last empty position differs from where the unit began.
                fieldRoot.ResetLavaDamageUid(info.beginPos.col, info.beginPos.row);
            }

            // The decrement runs for every dash. Only on the isCo015n path, and only when the
            // count drops below 1, does the skill finish here.
            if (--this.countingSemaphore < 1 && this.isCo015n)
            {
                // Co015nの場合は待機を行わない
                this.Finish(true);
            }
        });
        yield break;
    }

    /// <summary>
    /// After delayTime, places the field skill given by trapModel.prm6 on the entry's square, using
    /// the attacker's current controller and stand.
    /// </summary>
    private IEnumerator SetTrapExec(StDefData defData, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (defData.attacker != null)
        {
            UnitController unit = unitRoot.GetUnitController(defData.attacker.Uid);
            if (unit != null)
            {
                fieldRoot.CreateFieldSkill(unit, defData.trapModel.prm6, defData.col, defData.row, 0, defData.attacker.Stand, true, GameUtility.Attr.Num, 0, null);
            }
        }
        yield break;
    }

    /// <summary>
    /// After delayTime, computes the damage for one path square and starts either the hit or, for
    /// an empty square, the effect. Defenders that died or became graves in the meantime are
    /// skipped.
    /// </summary>
    private IEnumerator AttackExec(StDefData defData, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (defData.attacker != null)
        {
            if (defData.defender == null || (defData.defender != null && !defData.defender.Dead && !defData.defender.Grave))
            {
                Dmg dmg = new Dmg(0);
                // Attribute order: the trap model's attribute if it has one, else the skill's,
                // else the attacker's. When a trap model is present, the skill's own attribute is
                // not checked.
                GameUtility.Attr attr = defData.attacker.Attr;
                if (defData.trapModel != null)
                {
                    if (HasSkillAttribute(defData.trapModel))
                    {
                        attr = GetSkillAttribute(defData.trapModel);
                    }
                }
                else if (HasSkillAttribute(this.model))
                {
                    attr = GetSkillAttribute(this.model);
                }

                bool isLSboot = false;
                bool isFSboot = false;

                // refLSFS is read before CalcDamage and, when positive, scales the result as a
                // percentage. For example, 150 turns 1000 damage into 1500.
                int refLSFS = handler.HasBadStatDmgUp ? handler.GetTargetAtkRefLSFS(defData, this.model) : 0;
                dmg = CalcDamage(defData, out isLSboot, out isFSboot, null, true);
                // A stun-type skill discards the computed damage and uses CalcStunDamage instead,
                // and the percentage scaling is then not applied.
                if (IsStunType)
                {
                    dmg = new Dmg(CalcStunDamage(ref defData));
                }
                else if (refLSFS > 0)
                {
                    dmg = dmg * (refLSFS / 100d);
                }

                int index = 1;
                int repeatCnt = 1;
                if (repeatCnt <= 0) repeatCnt = 1;

                for (int i = 0; i < repeatCnt; ++i)
                {
                    if (defData.defender == null)
                    {
                        // Empty squares show an effect only, and not on the isCo015n path. A
                        // stun-type skill passes -1, which PlayEffectAfterDelay shows as the stun
                        // effect with no target.
                        if (!this.isCo015n)
                            StartCoroutine(this.PlayEffectAfterDelay(defData.col, defData.row, attr, i * 0.2f, this.IsStunType ? -1 : 0, defData, index));
                    }
                    else
                    {
                        if (defData.index > 0)
                            index = defData.index;
                        // isBarrier stays true while this defender has barrier charges left, and
                        // one charge is spent per hit. For example, a count of 2 covers its first
                        // two hits, and the third hit passes false.
                        StartCoroutine(this.AttackExecAfterDelay(defData, attr, defData.dir, dmg, 1, index, i * 0.2f, i == (repeatCnt - 1), isLSboot, isFSboot, (barrierCounts[defData.defender.Uid] > 0)));
                        --barrierCounts[defData.defender.Uid];
                    }
                    if (IsFieldObjBreak(defData.col, defData.row))
                    {
                        // A breakable field object on this square is removed 0.4 s after this
                        // hit's offset.
                        this.fieldRoot.StartRemoveFieldObj(defData.col, defData.row, i * 0.2f + 0.4f, 1f);
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// stundmg selects the effect. 0 plays the attribute's skill-attack effect, a positive value
    /// stuns defData.defender by that amount, and a negative value plays only the stun effect at
    /// the square.
    /// </summary>
    private IEnumerator PlayEffectAfterDelay(int col, int row, GameUtility.Attr attr, float delayTime, int stundmg, StDefData defData, int index)
    {
        yield return new WaitForSeconds(delayTime);
        if (stundmg != 0)
        {
            if (stundmg > 0)
            {
                if (defData.defender != null)
                {
                    defData.defender.AddStunWithEffect(stundmg, index, true, false, false, attr, true);
                    if (handler.IsUnit)
                    {
                        UnitController unit = this.handler as UnitController;
                        if (unit != null)
                        {
                            // A positive stun also triggers the caster's stun damage-up when the
                            // handler is a unit.
                            unit.GetStunDmgUp(true);
                        }
                    }
                }
            }
            else
            {
                GameObject eff = GameFactory.Instance.CreateEffect(GameEffect.StunDmgSkill);
                // Effects are placed at the square's default field position, at layer1 depth.
                Vector2 pa = unitRoot.FiledDefaultPos[col, row];
                eff.transform.localPosition = new Vector3(pa.x, pa.y, UnitController.layer1);
                EffectController ecp = eff.GetComponent<EffectController>();
                ecp.Play();
            }
        }
        else
        {
            GameObject eff = GameFactory.Instance.CreateSkillAtkEffect(attr, GetEffectLv(this.model, GameUtility.Size.Normal, defData.isDerivation));
            Vector2 pa = unitRoot.FiledDefaultPos[col, row];
            eff.transform.localPosition = new Vector3(pa.x, pa.y, UnitController.layer1);
            EffectController ecp = eff.GetComponent<EffectController>();
            ecp.Play();
        }
        yield break;
    }

    /// <summary>
    /// Applies one hit after delayTime. Stun-type skills turn the damage into a stun amount; other
    /// skills damage the defender and update the running totals.
    /// </summary>
    private IEnumerator AttackExecAfterDelay(StDefData defData, GameUtility.Attr attr, GameUtility.MoveDir dir, Dmg dmg, int atkCnt, int index, float delayTime, bool isLastShot, bool isLSboot, bool isFSboot, bool isBarrier)
    {
        yield return new WaitForSeconds(delayTime);

        // Repeats AttackExec's fallback, so the attacker's attribute is used when neither a trap
        // model nor the skill supplies one.
        if (defData.trapModel == null && !HasSkillAttribute(this.model))
        {
            attr = defData.attacker.Attr;
        }

        if (defData.attacker != null)
        {
            if (this.IsStunType)
            {
                // StunUpValue is added before the total is passed on as the stun amount.
                dmg += (int)this.StunUpValue;
                StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, attr, 0, (int)dmg.Val, defData, index));
            }
            else if (defData.defender != null)
            {
                handler.FlashLsFsIcon(isLSboot, isFSboot);

                // Hit numbers per defender run 1, 2, 3 and so on across all entries in this play.
                // When IsBarrierBreak is set, -1 is sent instead.
                int _atkCnt = unitHitCounts.GetValue(defData.defender.Uid, 0) + 1;
                unitHitCounts[defData.defender.Uid] = _atkCnt;
                long hpBefore = defData.defender.Hp;
                // The block state is captured before the hit, so a hit that leaves HP unchanged
                // while blocking can be recognised afterwards.
                bool blocking = defData.defender.HasBuff(BuffType.Block) && defData.defender.BlockHp > 0L && hpBefore > 0L;
                Dmg receiveDmg = defData.defender.ReceiveAttackSkillMovingAttack(
                    dmg,
                    dir,
                    attr,
                    defData.attacker,
                    index,
                    IsIgnoreBuff,
                    IsBarrierBreak ? -1 : _atkCnt,
                    SkillController.GetEffectLv(model, GameUtility.Size.Normal, defData.isDerivation),
                    isBarrier,
                    isCo015n,
                    (model != null ? model.type == SkillType.Chain : false),
                    IsReliefPenetration
                );
                bool blocked = blocking && hpBefore == defData.defender.Hp;
                // A blocked hit is left out of the total damage, but soul damage is still updated
                // from the received value.
                if (!blocked)
                {
                    UpdateTotalDmg((long)receiveDmg.Val, defData.defender);
                }
                UpdateAddAttackSoulDmg((long)receiveDmg.Val, defData.defender);
            }
            if (isLastShot && !IsStunType)
            {
                AddAttackBySoulAndAwakenBonusChk(index, defData);
            }
        }
        yield break;
    }

    /// <summary>
    /// The directional overrides map a base square to a neighbour or a line of squares and pass
    /// each one to DoAction. T is col - 1, B is col + 1, L is row - 1 and R is row + 1.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        DoAction(col, row);
    }

    protected override void TLAction(int col, int row, int option = 0)
    {
        DoAction(col - 1, row - 1);
    }

    protected override void TAction(int col, int row, int option = 0)
    {
        DoAction(col - 1, row);
    }

    protected override void TRAction(int col, int row, int option = 0)
    {
        DoAction(col - 1, row + 1);
    }

    protected override void LAction(int col, int row, int option = 0)
    {
        DoAction(col, row - 1);
    }

    protected override void RAction(int col, int row, int option = 0)
    {
        DoAction(col, row + 1);
    }

    protected override void LBAction(int col, int row, int option = 0)
    {
        DoAction(col + 1, row - 1);
    }

    protected override void BAction(int col, int row, int option = 0)
    {
        DoAction(col + 1, row);
    }

    protected override void RBAction(int col, int row, int option = 0)
    {
        DoAction(col + 1, row + 1);
    }

    /// <summary>
    /// Scans outward along the column on both sides of the base square, one step per loop, until
    /// both sides leave the field; the base square itself is not visited. For example, col 1 visits
    /// 0 and 2, then only the higher side continues.
    /// </summary>
    protected override void VAction(int col, int row, int option = 0)
    {
        bool minOut = false;
        bool maxOut = false;
        int range = 1;
        while (!minOut || !maxOut)
        {
            int minCol = col - range;
            int maxCol = col + range;
            if (minCol < 0)
            {
                minOut = true;
            }
            else
            {
                DoAction(minCol, row);
            }
            if (maxCol > GamePlayManager.F_COL - 1)
            {
                maxOut = true;
            }
            else
            {
                DoAction(maxCol, row);
            }
            range++;
        }
    }

    /// <summary>
    /// Does the same outward scan along the row instead of the column.
    /// </summary>
    protected override void HAction(int col, int row, int option = 0)
    {
        bool minOut = false;
        bool maxOut = false;
        int range = 1;
        while (!minOut || !maxOut)
        {
            int minRow = row - range;
            int maxRow = row + range;
            if (minRow < 0)
            {
                minOut = true;
            }
            else
            {
                DoAction(col, minRow);
            }
            if (maxRow > GamePlayManager.F_ROW - 1)
            {
                maxOut = true;
            }
            else
            {
                DoAction(col, maxRow);
            }
            range++;
        }
    }

    /// <summary>
    /// Scans only toward lower rows, ending after row 0.
    /// </summary>
    protected override void HActionL1(int col, int row, int option = 0)
    {
        bool minOut = false;
        int range = 1;
        while (!minOut)
        {
            int minRow = row - range;
            if (minRow < 0)
            {
                minOut = true;
            }
            else
            {
                DoAction(col, minRow);
            }
            range++;
        }
    }

    /// <summary>
    /// Scans only toward higher rows, ending after F_ROW - 1.
    /// </summary>
    protected override void HActionR1(int col, int row, int option = 0)
    {
        bool maxOut = false;
        int range = 1;
        while (!maxOut)
        {
            int maxRow = row + range;
            if (maxRow > GamePlayManager.F_ROW - 1)
            {
                maxOut = true;
            }
            else
            {
                DoAction(col, maxRow);
            }
            range++;
        }
    }

    /// <summary>
    /// Visits the diagonal on which column and row change together, first toward lower indices and
    /// then toward higher ones. For example, base (2,3) visits (1,2) and (0,1), then (3,4) onward.
    /// </summary>
    protected override void CLAction(int col, int row, int option = 0)
    {
        int range = 1;
        while (true)
        {
            int checkCol = col - range;
            int checkRow = row - range;
            if (checkCol < 0 || checkRow < 0)
            {
                break;
            }
            DoAction(checkCol, checkRow);
            range++;
        }
        int forwardRange = 1;
        while (true)
        {
            int checkCol = col + forwardRange;
            int checkRow = row + forwardRange;
            if (checkCol >= GamePlayManager.F_COL || checkRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(checkCol, checkRow);
            forwardRange++;
        }
    }

    /// <summary>
    /// Visits the other diagonal: the column falls while the row rises, then the reverse.
    /// </summary>
    protected override void CRAction(int col, int row, int option = 0)
    {
        int range = 1;
        while (true)
        {
            int checkCol = col - range;
            int checkRow = row + range;
            if (checkCol < 0 || checkRow >= GamePlayManager.F_ROW)
            {
                break;
            }
            DoAction(checkCol, checkRow);
            range++;
        }
        int forwardRange = 1;
        while (true)
        {
            int checkCol = col + forwardRange;
            int checkRow = row - forwardRange;
            if (checkCol >= GamePlayManager.F_COL || checkRow < 0)
            {
                break;
            }
            DoAction(checkCol, checkRow);
            forwardRange++;
        }
    }

    protected override void AllAction(int col, int row, int option = 0)
    {
    }
}
