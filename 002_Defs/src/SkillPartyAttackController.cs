/*
 * Runs a party attack skill whose damage comes from the party's total HP, scaled by percentages in
 * the skill model. The range overrides (SelfAction through AllAction) turn the skill's shape into
 * target cells and hand each one to PushQueue, which sorts it into queLayer by distance.
 * AttackAction then drains those queues after PlayAction has added up its extra delays. It starts
 * one delayed AttackExec per entry, and each later layer starts 0.2 seconds after the one before.
 * checkFlg, queLayer and hitCountStacks are shared with the base class, and the queues must be
 * filled before PlayAction runs, because AttackAction only reads and empties them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillPartyAttackController : SkillController
{
    static string TAG = "SkillPartyAttackController";

    /// <summary>
    /// Counts hits per defender Uid for one AttackAction pass; it is rebuilt at the start of each
    /// pass and feeds the hit-count argument of every hit.
    /// </summary>
    private Dictionary<int, int> unitHitCounts;
    /// <summary>
    /// Holds the barrier charges left per defender Uid: the sum of AbilityBarrier over every queued
    /// entry for that unit.
    /// </summary>
    private Dictionary<int, int> barrierCounts;
    /// <summary>
    /// Base wait in seconds before the first layer hits and before the finish timer starts.
    /// </summary>
    private float delayTime = 0.3f;

    /// <summary>
    /// hitCountStacks is cleared before base.Play so that queue counts from an earlier play are not
    /// added to this one.
    /// </summary>
    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        hitCountStacks.Clear();
        base.Play(m, param);

        handler.PlaySkillPreAnimation(true, model.prm2, model.prm3, model.pairCond, model.typeCond, !secondary, false);
        StartCoroutine(InitPlayAction(model.cid, GameUtility.PARTYSKILL_EFF_DELAY));
    }

    /// <summary>
    /// addDelay adds up in order: the ignore-buff step starts at 0, the relief-penetration step
    /// starts 0.1s after it, and their returned delays push back every attack that AttackAction
    /// schedules, so AttackAction has to run last.
    /// </summary>
    protected override void PlayAction(float _param)
    {
        base.PlayAction(0);
        addDelay = IgnoreBuffAction(0);
        addDelay += ReliefPenetrationAction(addDelay + 0.1f);
        AttackAction();
    }

    private void AttackAction()
    {
        unitHitCounts = new Dictionary<int, int>(UnityUtility.IntComparer);

        barrierCounts = new Dictionary<int, int>(UnityUtility.IntComparer);
        // Walks a ToArray snapshot of each queue, so counting barriers does not dequeue the
        // entries that the loop below still needs.
        for (int ii = 0; ii < queLayer.Length; ii++)
        {
            foreach (StDefData data in queLayer[ii].ToArray())
            {
                if (data.defender != null)
                {
                    // A unit with AbilityBarrier 2 that is queued on two cells ends up with 4; an
                    // entry for an empty cell has no defender and adds nothing.
                    barrierCounts[data.defender.Uid] = UnityUtility.GetValue(barrierCounts, data.defender.Uid, 0) + data.defender.Model.AbilityBarrier;
                }
            }
        }

        // Counts only the layers that are not empty, so empty layers add no gap to the timeline.
        int delayCount = 0;
        for (int ii = 0; ii < queLayer.Length; ii++)
        {
            if (queLayer[ii].Count < 1)
            {
                continue;
            }

            while (queLayer[ii].Count > 0)
            {
                StDefData data = queLayer[ii].Dequeue();
                // With addDelay 0, the first non-empty layer hits at 0.3s and the second at 0.5s,
                // and every entry in a layer shares the same start time.
                StartCoroutine(AttackExec(data, this.delayTime + addDelay + delayCount * 0.2f));
            }
            ++delayCount;
        }

        // Unit and skill-pillar handlers wait one extra second before finishing. For example, two
        // non-empty layers with addDelay 0 finish at 1.7s, against 0.7s for other handlers.
        if(handler.IsUnit || handler.IsHandlerType(SkillHandlerType.SkillPillar))
            StartCoroutine(FinishAfterDelay(delayCount * 0.2f + 1f + this.delayTime + addDelay));
        else
            StartCoroutine(FinishAfterDelay(delayCount * 0.2f + this.delayTime + addDelay));
    }

    IEnumerator AttackExec(StDefData defData, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        Dmg dmg = new Dmg(0);
        int attr = (int)handler.Attr;
        if (HasSkillAttribute(model))
        {
            attr = (int)GetSkillAttribute(model);
        }

        // Base damage is the party total HP times prm1 percent. For example, a total of 10000 with
        // prm1 of 50 gives 5000.
        dmg = new Dmg(handler.GetPartyTotalHp((GameUtility.PartySkillType)model.prm5,handler.Stand, model.prm2, model.prm3,
                        model.pairCond, model.typeCond)) * (model.prm1 / 100f);

        // ----- パーティー最大HP与えるダメージ上昇LS・FS発動フラグ取得 -----
        bool isLSboot = false;
        bool isFSboot = false;

        // ----- クラフト最大HP与えるダメージ上昇ステータス取得 -----
        int rate = handler.GetPartyHpSkillDmgUpRate(out isLSboot, out isFSboot);

        // A rate of 120 raises 5000 to 6000. A rate of 0 or less leaves the damage as it is.
        if (rate > 0)
            dmg *= (rate / 100.0);

        // For skill pillars, the awaken damage rate is raised by the item effect rate when that
        // rate is positive. For example, 1.5 with 0.2 becomes 1.8, and the damage is then
        // multiplied by it.
        if(handler.IsHandlerType(SkillHandlerType.SkillPillar))
        {
            double awakenSkillPillarDmgRate = AwakenSkillPillar.GetDmgRate(handler, this);
            double effItemUpDmgRate = AwakenItemEffectUp.EffectUpRate(unitRoot, handler.Stand);
            if(effItemUpDmgRate>0)
            {
                awakenSkillPillarDmgRate *= (1+effItemUpDmgRate);
            }
            dmg *= awakenSkillPillarDmgRate;
        }

        // The hit index defaults to 1 and is replaced by the entry's index only when that index is
        // positive.
        int idx = 1;
        // 効果エリアで攻撃
        if (defData.defender == null)
        {
            // Cells with no unit only play the area effect at that cell and take no damage.
            StartCoroutine(PlayEffectAfterDelay(defData.col, defData.row, (GameUtility.Attr)attr, defData.isDerivation, 0));

            // The pillar field item is recoloured to the attack's attribute, timed with the field
            // item's action delay.
            if (defData.isSkillPillar)
            {
                AwakenSkillPillar.SetSkillPillarFieldItemColor(defData.col, defData.row, (int)handler.Stand, (GameUtility.Attr)attr, SkillPillarFieldItemController.st_actDelayTime);
            }
        }
        // ユニットに攻撃
        else
        {
            // 軽減
            if (model.prm4 < 1)
            {
                if(defData.index > 0)
                {
                    idx = defData.index;
                }

                // The reduction path hands the hit to AttackExecAfterDelay with no further delay.
                // It passes a barrier flag taken from the remaining charge count, and this path
                // does not use up a charge.
                StartCoroutine(AttackExecAfterDelay(defData, (GameUtility.Attr)attr, defData.defender, defData.dir, dmg, 1, idx, 0, handler, (barrierCounts[defData.defender.Uid] > 0), isLSboot, isFSboot));
            }
            // 貫通
            else
            {
                // The penetration path shows the LS/FS trigger icons itself before resolving the
                // hit.
                handler.FlashLsFsIcon(isLSboot, isFSboot);

                if(defData.index > 0)
                {
                    idx = defData.index;
                }

                // The Nth hit on the same unit in this pass passes N, unless barrier break is
                // active, in which case -1 is sent instead.
                int hitCount = UnityUtility.GetValue(unitHitCounts, defData.defender.Uid, 0) + 1;
                unitHitCounts[defData.defender.Uid] = hitCount;
                long hpBefore = defData.defender.Hp;
                // The block state and HP are captured before the hit so that a hit fully absorbed
                // by a block can be detected afterwards.
                bool hadBlock = defData.defender.HasBuff(BuffType.Block) && defData.defender.BlockHp > 0 && hpBefore > 0;

                // A prm4 of 1 selects knock-back type 0, and any larger prm4 selects type 1.
                long totalDmg = unitRoot.AttackKnockBackAction(
                    defData.defender.Uid, defData.dir, unitPos,
                    (GameUtility.KnockBackType)(model.prm4 == 1 ? 0 : 1),
                    dmg, handler.StunAtk,
                    GameUtility.DamageType.Val, 1,
                    0, 0, 0, 0,
                    (GameUtility.Attr)attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv,
                    GameUtility.AttackType.Skill, false,
                    GameManager.Instance.CriticalRate, idx, null, false, handler, false,
                    IsIgnoreBuff, IsBarrierBreak ? -1 : hitCount,
                    GetEffectLv(model, GameUtility.Size.Normal, defData.isDerivation),
                    barrierCounts[defData.defender.Uid] > 0, false, model != null && model.type == SkillType.Chain, isReliefPenetration:IsReliefPenetration
                );
                // Each penetrating hit uses up one barrier charge, so the barrier flag stays true
                // only while charges remain.
                barrierCounts[defData.defender.Uid] --;
                
                // A hit is left out of the total only when the unit had an active block and its HP
                // did not change.
                bool isFullBlocked = hadBlock && (hpBefore == defData.defender.Hp);
                if (!isFullBlocked)
                {
                    UpdateTotalDmg(totalDmg, defData.defender);
                }

                // The soul and awaken bonus check runs once per resolved hit, using the same hit
                // index.
                AddAttackBySoulAndAwakenBonusChk(idx, defData);
            }
        }
    }

    /// <summary>
    /// Creates the attribute's attack effect at the cell's default field position, at the
    /// UnitController.layer1 depth, and plays it.
    /// </summary>
    IEnumerator PlayEffectAfterDelay(int col, int row, GameUtility.Attr attr, bool isDerivation, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        GameObject effectObj = GameFactory.Instance.CreateSkillAtkEffect(attr, SkillController.GetEffectLv(model, GameUtility.Size.Normal, isDerivation));
        Vector2 pos = unitRoot.FiledDefaultPos[col, row];
        effectObj.transform.localPosition = new Vector3(pos.x, pos.y, UnitController.layer1);

        EffectController effect = effectObj.GetComponent<EffectController>();
        effect.Play();
    }

    /// <summary>
    /// Handles the reduction path with the same per-unit hit counting and full-block rule as the
    /// penetration branch. It resolves the hit through ReceiveAttackSkillPartyAttack and records
    /// the returned damage value.
    /// </summary>
    IEnumerator AttackExecAfterDelay(StDefData defData, GameUtility.Attr attr, UnitController defender, GameUtility.MoveDir dir, Dmg dmg, int atkCnt, int index, float delayTime, ISkillHandler handler, bool isBarrier, bool isLSboot, bool isFSboot)
    {
        yield return new WaitForSeconds(delayTime);

        if(defender != null)
            handler.FlashLsFsIcon(isLSboot, isFSboot);

        int hitCount = UnityUtility.GetValue(unitHitCounts, defender.Uid, 0) + 1;
        unitHitCounts[defender.Uid] = hitCount;
        long hpBefore = defData.defender.Hp;
        bool hadBlock = defData.defender.HasBuff(BuffType.Block) && defData.defender.BlockHp > 0 && hpBefore > 0;

        Dmg d = defender.ReceiveAttackSkillPartyAttack(dmg, dir, attr, handler, index, IsIgnoreBuff, IsBarrierBreak ? -1 : hitCount,
            SkillController.GetEffectLv(model, GameUtility.Size.Normal, defData.isDerivation),
            isBarrier, model != null && model.type == SkillType.Chain, isReliefPenetration:IsReliefPenetration);

        bool isFullBlocked = hadBlock && (hpBefore == defData.defender.Hp);
        if (!isFullBlocked)
        {
            UpdateTotalDmg((long)d.Val, defData.defender);
        }

        AddAttackBySoulAndAwakenBonusChk(index, defData);
    }

    /// <summary>
    /// Turns one board cell into queue entries on the given layer. Cells off the board or already
    /// visited are dropped.
    /// </summary>
    void PushQueue(int col, int row, int layer, GameUtility.MoveDir dir)
    {
        if (col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW)
        {
            return;
        }

        // A cell is marked before any filtering, so a rejected cell is not looked at again during
        // the same fill.
        if (checkFlg[col, row])
        {
            return;
        }

        checkFlg[col, row] = true;

        UnitController defender = unitRoot.GetUnitController(col, row);

        if(playUnit != null)
        {
            // Skill-pillar items are looked up only when there is a playing unit, and they are
            // matched by that unit's stand.
            FieldItemController skillPillarFieldItemController = AwakenItemGenerate.GetAwakenFieldItem(col, row,(int)playUnit.Stand, FieldItemAim.AwkSkillPillar);

            if (skillPillarFieldItemController != null && AwakenSkillPillar.IsTargetSkill(this.Model))
            {
                AwakenSkillPillar.AddHitSkillPillar(playUnit, this.Model, this.atkType, this.isAwakenSkill, col, row, layer, 0, skillPillarFieldItemController.Val);

                // The pillar cell gets its own entry with no defender, which drives its effect and
                // recolouring in AttackExec.
                queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0, false, 0, model, null, false, 0, GameUtility.CmnDir.None, isSkillPillar:true));

                // If no unit stands on the pillar cell, the method returns here, so the cell does
                // not also get a plain empty-cell entry.
                if(defender == null)
                {
                    return;
                }
            }
        }

        // Empty cells are still queued so that the area effect plays there.
        if (defender == null)
        {
            queLayer[layer].Enqueue(new StDefData(null, dir, col, row, 0, false, 0, model, null, false, 0, GameUtility.CmnDir.None, isSkillPillar:false));
            return;
        }

        // Both branches reject dead, grave or off-stand units and units that fail the type and
        // attribute condition. Only unit and skill-pillar handlers also exclude themselves when
        // the Handmade range bit is set.
        if(handler.IsUnit || handler.IsHandlerType(SkillHandlerType.SkillPillar))
        {
             if (defender.Dead || defender.Grave || IsNotTargetStand(defender.Stand)
            || !GameUtility.IsTargetByTypeAttr(defender.Model, model.targetType, model.target,
                0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false))
            {
                return;
            }  

            if ((Range & (int)GameUtility.SkillRange.Handmade) > 0 && defender == handler)
            {
                return;
            }
        }
        else
        {
            if (defender.Dead || defender.Grave || IsNotTargetStand(defender.Stand)
                || !GameUtility.IsTargetByTypeAttr(defender.Model, model.targetType, model.target,
                    0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false))
            {
                return;
            }
        }

        // The unit index is raised by one for large units before it is stored as the entry's hit
        // index.
        int idx = unitRoot.GetUnitIndex(col, row);
        if (UnityUtility.isLarge(defender.Size))
        {
            idx++;
        }
        queLayer[layer].Enqueue(new StDefData(defender, dir, col, row, idx, false, 0, model, null, false, 0, GameUtility.CmnDir.None,isSkillPillar:false));

        // Counts how many entries each unit received in this fill. For example, a unit queued on
        // two cells ends at 2.
        if (hitCountStacks.ContainsKey(defender.Uid))
        {
            hitCountStacks[defender.Uid]++;
        }
        else
        {
            hitCountStacks[defender.Uid] = 1;
        }
    }

    /// <summary>
    /// When ignoreUnit is true, the whole cell is skipped, including empty and pillar entries, not
    /// only the unit on it.
    /// </summary>
    void PreparePushQueue(int c, int r, int layer, GameUtility.MoveDir dir, bool ignoreUnit = false)
    {
        if (!ignoreUnit)
        {
            PushQueue(c, r, layer, dir);
        }
    }

    /// <summary>
    /// The caster's own cell is skipped unless the handler is a unit that passes CanForceTrap.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        var ignoreUnit = true;
        if (handler != null && handler.IsUnit && CanForceTrap(handler))
        {
            ignoreUnit = false;
        }
        PreparePushQueue(col, row, 1, GameUtility.MoveDir.None, ignoreUnit);
    }

    /// <summary>
    /// The first index moves up and down (T is col-1) and the second moves left and right (L is
    /// row-1). Every neighbour goes into layer 1.
    /// </summary>
    protected override void TLAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col - 1, row - 1, 1, GameUtility.MoveDir.TL);
    }

    protected override void TAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col - 1, row, 1, GameUtility.MoveDir.T);
    }

    protected override void TRAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col - 1, row + 1, 1, GameUtility.MoveDir.TR);
    }

    protected override void LAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col, row - 1, 1, GameUtility.MoveDir.L);
    }

    protected override void RAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col, row + 1, 1, GameUtility.MoveDir.R);
    }

    protected override void LBAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col + 1, row - 1, 1, GameUtility.MoveDir.BL);
    }

    protected override void BAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col + 1, row, 1, GameUtility.MoveDir.B);
    }

    protected override void RBAction(int col, int row, int option = 0)
    {
        PreparePushQueue(col + 1, row + 1, 1, GameUtility.MoveDir.BR);
    }

    /// <summary>
    /// Covers the three columns centred on col, on every row left of row. The layer is the smaller
    /// of the two distances. For example, a cell in the same column 3 rows left uses layer 0, and
    /// one a column away 2 rows left uses layer 1.
    /// </summary>
    protected override void HActionL3(int col, int row, int option = 0)
    {
        for (int ii = 0; ii < GamePlayManager.F_COL; ii++)
        {
            for (int jj = 0; jj < GamePlayManager.F_ROW; jj++)
            {
                int cLen = Mathf.Abs(col - ii);
                int rLen = Mathf.Abs(row - jj);

                if (jj < row && ii >= (col - 1) && ii <= (col + 1))
                {
                    PreparePushQueue(ii, jj, Mathf.Min(cLen, rLen), GameUtility.MoveDir.None);
                }
            }
        }
    }

    protected override void HActionR3(int col, int row, int option = 0)
    {
        for (int ii = 0; ii < GamePlayManager.F_COL; ii++)
        {
            for (int jj = 0; jj < GamePlayManager.F_ROW; jj++)
            {
                int cLen = Mathf.Abs(col - ii);
                int rLen = Mathf.Abs(row - jj);

                if (jj > row && ii >= (col - 1) && ii <= (col + 1))
                {
                    PreparePushQueue(ii, jj, Mathf.Min(cLen, rLen), GameUtility.MoveDir.None);
                }
            }
        }
    }

    /// <summary>
    /// Steps left one cell at a time, using the step as the layer, and stops after the first step
    /// that goes past the edge.
    /// </summary>
    protected override void HActionL1(int col, int row, int option = 0)
    {
        bool isHit = false;

        for (int ii = 1; ; ii++)
        {
            int r = row - ii;

            if (r < 0)
            {
                isHit = true;
            }
            else
            {
                int layer = Mathf.Abs(ii);
                // For a unit handler with isCo005y, every cell goes into layer 0, so the whole
                // line is hit at once.
                if (handler != null && handler.IsUnit && this.isCo005y)
                {
                    layer = 0;
                }
                PreparePushQueue(col, r, layer, GameUtility.MoveDir.L);
            }

            if (isHit)
            {
                break;
            }
        }
    }

    protected override void HActionR1(int col, int row, int option = 0)
    {
        bool isHit = false;

        for (int ii = 1; ; ii++)
        {
            int r = row + ii;

            if (r >= GamePlayManager.F_COL)
            {
                isHit = true;
            }
            else
            {
                int layer = Mathf.Abs(ii);
                if (handler != null && handler.IsUnit && this.isCo005y)
                {
                    layer = 0;
                }
                PreparePushQueue(col, r, layer, GameUtility.MoveDir.R);
            }

            if (isHit)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Expands up and down together, so cells the same distance away share a layer. It stops once
    /// both edges have been passed.
    /// </summary>
    protected override void VAction(int col, int row, int option = 0)
    {
        bool isHitTop = false;
        bool isHitBottom = false;

        for (int ii = 1; ; ii++)
        {
            int cTop = col - ii;
            int cBottom = col + ii;

            if (cTop < 0)
            {
                isHitTop = true;
            }
            else
            {
                PreparePushQueue(cTop, row, Mathf.Abs(ii), GameUtility.MoveDir.T);
            }

            if (cBottom > GamePlayManager.F_COL - 1)
            {
                isHitBottom = true;
            }
            else
            {
                PreparePushQueue(cBottom, row, Mathf.Abs(ii), GameUtility.MoveDir.B);
            }

            if (isHitTop && isHitBottom)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same expansion as VAction along the second index, with directions L and R.
    /// </summary>
    protected override void HAction(int col, int row, int option = 0)
    {
        bool isHitTop = false;
        bool isHitBottom = false;

        for (int ii = 1; ; ii++)
        {
            int rTop = row - ii;
            int rBottom = row + ii;

            if (rTop < 0)
            {
                isHitTop = true;
            }
            else
            {
                PreparePushQueue(col, rTop, Mathf.Abs(ii), GameUtility.MoveDir.L);
            }

            if (rBottom > GamePlayManager.F_ROW - 1)
            {
                isHitBottom = true;
            }
            else
            {
                PreparePushQueue(col, rBottom, Mathf.Abs(ii), GameUtility.MoveDir.R);
            }

            if (isHitTop && isHitBottom)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Walks the TL diagonal and then the BR diagonal, each until it leaves the board, with the
    /// layer equal to the step.
    /// </summary>
    protected override void CLAction(int col, int row, int option = 0)
    {
        for (int ii = 1; ; ii++)
        {
            int cTL = col - ii;
            int rTL = row - ii;
            if (cTL < 0 || rTL < 0)
            {
                break;
            }
            PreparePushQueue(cTL, rTL, ii, GameUtility.MoveDir.TL);
        }
        for (int ii = 1; ; ii++)
        {
            int cBR = col + ii;
            int rBR = row + ii;
            if (cBR >= GamePlayManager.F_COL || rBR >= GamePlayManager.F_ROW)
            {
                break;
            }
            PreparePushQueue(cBR, rBR, ii, GameUtility.MoveDir.BR);
        }
    }

    /// <summary>
    /// Walks the TR diagonal and then the BL diagonal in the same way, layered by step.
    /// </summary>
    protected override void CRAction(int col, int row, int option = 0)
    {
        for (int ii = 1; ; ii++)
        {
            int cTR = col - ii;
            int rTR = row + ii;
            if (cTR < 0 || rTR >= GamePlayManager.F_ROW)
            {
                break;
            }
            PreparePushQueue(cTR, rTR, ii, GameUtility.MoveDir.TR);
        }
        for (int ii = 1; ; ii++)
        {
            int cBL = col + ii;
            int rBL = row - ii;
            if (cBL >= GamePlayManager.F_COL || rBL < 0)
            {
                break;
            }
            PreparePushQueue(cBL, rBL, ii, GameUtility.MoveDir.BL);
        }
    }

    /// <summary>
    /// base.AllAction runs first. Then every cell that passes CheckRangeMask is queued, layered by
    /// the smaller of its column and row distances from the origin.
    /// </summary>
    protected override void AllAction(int col, int row, int option = 0)
    {
        base.AllAction(col, row, 0);
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                int cLen = Mathf.Abs(col - c);
                int rLen = Mathf.Abs(row - r);
                this.CheckRangeMask(c, r, () =>
                {
                    PreparePushQueue(c, r, Mathf.Min(cLen, rLen), GameUtility.MoveDir.None);
                });
            }
        }
    }
}
