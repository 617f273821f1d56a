/*
 * Runs a recovery skill that restores HP on units within the skill's shape and can also clear
 * sleep. Play runs the base setup, plays the animation unless the play is secondary, shows HP, and
 * then either runs one of three effect coroutines or calls InitPlayAction directly. Each effect
 * coroutine calls InitPlayAction itself once its effect ends. The range overrides work out target
 * cells and pass each one, with the caster's cell, to RecoveryAction. RecoveryAction filters by
 * board bounds, the shared checkFlg, unit state, target conditions and the prm5 side rule, and
 * RecoveryExec applies the heal. PlayAction then schedules Finished one second later, which hides
 * HP and completes the skill.
 */
using UnityEngine;
using System.Collections;

public class SkillRecoveryController : SkillController
{
    static string TAG = "SkillRecoveryController";

    /// <summary>
    /// Play resets this to 0 for secondary plays and to 0.3 otherwise, before any effect starts.
    /// </summary>
    private float delayTime = 0.3f;

    // ==================== interface ====================
    public bool IsUnit { get { return false; } }

    /// <summary>
    /// Always reports the Atk kind, whatever the model says.
    /// </summary>
    public SkillKind SKind
    {
        get { return SkillKind.Atk; }
    }

    /// <summary>
    /// The handler wrappers fall back to fixed defaults when no handler is set: Player stand, Uid
    /// 0, zero damage, Attr None, Normal sub attributes and level 0.
    /// </summary>
    public GameUtility.UnitStand Stand
    {
        get { return (handler == null) ? GameUtility.UnitStand.Player : handler.Stand; }
    }

    public int Uid
    {
        get { return (handler == null) ? 0 : handler.Uid; }
    }

    public Dmg AtkWithLSkill
    {
        get { return (handler == null) ? new Dmg(0) : handler.AtkWithLSkill; }
    }

    public GameUtility.Attr Attr
    {
        get { return (handler == null) ? GameUtility.Attr.None : handler.Attr; }
    }

    public GameUtility.Attr Sub1Attr
    {
        get { return (handler == null) ? GameUtility.Attr.Normal : handler.Sub1Attr; }
    }
    public int Sub1AttrLv
    {
        get { return (handler == null) ? 0 : handler.Sub1AttrLv; }
    }
    public GameUtility.Attr Sub2Attr
    {
        get { return (handler == null) ? GameUtility.Attr.Normal : handler.Sub2Attr; }
    }
    public int Sub2AttrLv
    {
        get { return (handler == null) ? 0 : handler.Sub2AttrLv; }
    }

    /// <summary>
    /// Skill animations are skipped for secondary plays and when there is no handler. The HP show
    /// and hide wrappers only check the handler.
    /// </summary>
    public void PlaySkillAnimation(bool onEffect)
    {
        if (handler != null && !secondary)
        {
            handler.PlaySkillAnimation(onEffect);
        }
    }

    public void PlayLargeSkillAnimation(bool onEffect)
    {
        if (handler != null && !secondary)
        {
            handler.PlayLargeSkillAnimation(onEffect);
        }
    }

    public void ShowHp()
    {
        if (handler != null)
        {
            handler.ShowHp();
        }
    }

    public void HideHp()
    {
        if (handler != null)
        {
            handler.HideHp();
        }
    }

    /// <summary>
    /// base.Play runs first. The effect branches are checked in order, so when more than one flag
    /// is set, the first set flag is the one that runs.
    /// </summary>
    public override void Play(System.Action<int[]> m, int[] param = null)
    {
        base.Play(m, param);

        if(!secondary)
        {
            handler.PlaySkillAnimation(false);
        }
        handler.ShowHp();

        delayTime = secondary ? 0f : 0.3f;

        if(isCo013m)
        {
            StartCoroutine(PlayEffectAfterDelayCo013m(handler.AssetId, delayTime));
        }
        else if(isCo010r)
        {
            StartCoroutine(PlayEffectAfterDelayCo010(handler.AssetId, delayTime));

        }
        else if(isCo011s2)
        {
            StartCoroutine(PlayEffectAfterDelayCo011s2(handler.AssetId, delayTime));
        }
        else
        {
            StartCoroutine(InitPlayAction(model.cid, delayTime));
        }
    }

    protected override void PlayAction(float _param)
    {
        base.PlayAction(0);

        // Invoke finds Finished by its method name, so the one-second finish timer depends on that
        // name staying the same.
        Invoke("Finished", 1.0f);
    }

    /// <summary>
    /// Hides the HP display that Play showed, then completes the skill.
    /// </summary>
    void Finished()
    {
        handler.HideHp();
        Finish();
    }

    // ==================== inner function ====================
    void RecoveryExec(UnitController defender)
    {
        // A prm2 of 1, 2, 4 or 6 makes the amount a percentage of max HP. Any other value, such as
        // 3, treats it as a flat value.
        var damageType = GameUtility.DamageType.Val;
        switch (model.prm2)
        {
            case 1:
            case 2:
            case 4:
            case 6:
                damageType = GameUtility.DamageType.MaxHpPercent;
                break;
            default:
                damageType = GameUtility.DamageType.Val;
                break;
        }

        // Unit handlers heal by prm1. Other handlers heal by their own AtkWithLSkill value.
        if (handler.IsUnit)
        {
            defender.ReceiveRecovery(new Dmg(model.prm1), damageType, false, true, -1, true);
        }
        else
        {
            defender.ReceiveRecovery(new Dmg((long)handler.AtkWithLSkill.Val), damageType, false, true, -1, true);
        }

        // A prm3 of 1 also removes the Sleep buff after the recovery.
        if (model.prm3 == 1)
        {
            defender.DetachBuff((int)BuffType.Sleep);
        }
    }

    private void RecoveryAction(int col, int row, int selfCol, int selfRow)
    {
        if (col < 0 || row < 0 || col >= GamePlayManager.F_COL || row >= GamePlayManager.F_ROW)
        {
            return;
        }

        // The cell is marked as soon as it is in bounds, so it is handled at most once per pass
        // even if it is later rejected.
        if (checkFlg[col, row])
        {
            return;
        }

        checkFlg[col, row] = true;

        UnitController defender = unitRoot.GetUnitController(col, row);
        if (defender == null)
        {
            return;
        }

        int idx = unitRoot.GetUnitIndex(col, row);
        // For unit handlers, cells whose unit index is not 0 are skipped.
        if(handler.IsUnit && idx != 0)
        {
            return;
        }

        if (defender.Dead || defender.Grave || IsNotTargetStand(defender.Stand)
            || !GameUtility.IsTargetByTypeAttr(defender.Model, model.targetType, model.target,
                0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false))
        {
            return;
        }

        // When the Handmade range bit is set, the handler never heals itself.
        if ((Range & (int)GameUtility.SkillRange.Handmade) > 0 && defender == handler)
        {
            return;
        }

        // For non-unit handlers, prm5 picks the side. Self matches the stand of the unit on the
        // caster's cell and gives up if that cell is empty. Friendly matches the handler's stand,
        // Enemy matches any other stand, and any other value heals no one. Unit handlers skip this
        // check.
        bool isMatch = false;
        if (!handler.IsUnit)
        {
            if (model.prm5 == (int)GameUtility.SkillTarget.Self)
            {
                UnitController target = unitRoot.GetUnitController(selfCol,selfRow);
                if(target == null)
                {
                    return;
                }

                isMatch = (target != null && target.Stand == defender.Stand);
            }

            if (model.prm5 == (int)GameUtility.SkillTarget.Friendly)
            {
                isMatch = (handler.Stand == defender.Stand);
            }

            if (model.prm5 == (int)GameUtility.SkillTarget.Enemy)
            {
                isMatch = (handler.Stand != defender.Stand);
            }
        }
        else
        {
            isMatch = true;
        }

        if (isMatch)
        {
            RecoveryExec(defender);
        }
    }

    /// <summary>
    /// The caster's own cell is the target.
    /// </summary>
    protected override void SelfAction(int col, int row, int option = 0)
    {
        RecoveryAction(col, row, col, row);
    }

    /// <summary>
    /// The first index is vertical (T is col-1) and the second is horizontal (L is row-1). The
    /// origin is always passed as the caster's cell.
    /// </summary>
    protected override void TLAction(int col, int row, int option = 0)
    {
        RecoveryAction(col - 1, row - 1, col, row);
    }

    protected override void TAction(int col, int row, int option = 0)
    {
        RecoveryAction(col - 1, row, col, row);
    }

    protected override void TRAction(int col, int row, int option = 0)
    {
        RecoveryAction(col - 1, row + 1, col, row);
    }

    protected override void LAction(int col, int row, int option = 0)
    {
        RecoveryAction(col, row - 1, col, row);
    }

    protected override void RAction(int col, int row, int option = 0)
    {
        RecoveryAction(col, row + 1, col, row);
    }

    protected override void LBAction(int col, int row, int option = 0)
    {
        RecoveryAction(col + 1, row - 1, col, row);
    }

    protected override void BAction(int col, int row, int option = 0)
    {
        RecoveryAction(col + 1, row, col, row);
    }

    protected override void RBAction(int col, int row, int option = 0)
    {
        RecoveryAction(col + 1, row + 1, col, row);
    }

    /// <summary>
    /// Expands up and down from the caster one step at a time until both edges have been passed.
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
                RecoveryAction(cTop, row, col, row);
            }

            if (cBottom > GamePlayManager.F_COL - 1)
            {
                isHitBottom = true;
            }
            else
            {
                RecoveryAction(cBottom, row, col, row);
            }

            if (isHitTop && isHitBottom)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Expands left and right along the second index in the same way.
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
                RecoveryAction(col, rTop, col, row);
            }

            if (rBottom > GamePlayManager.F_ROW - 1)
            {
                isHitBottom = true;
            }
            else
            {
                RecoveryAction(col, rBottom, col, row);
            }

            if (isHitTop && isHitBottom)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Covers the three columns centred on col, on every row left of row. There is no layering, so
    /// every cell is handled right away.
    /// </summary>
    protected override void HActionL3(int col, int row, int option = 0)
    {
        for (int ii = 0; ii < GamePlayManager.F_COL; ii++)
        {
            for (int jj = 0; jj < GamePlayManager.F_ROW; jj++)
            {
                if (jj < row && ii >= (col - 1) && ii <= (col + 1))
                {
                    RecoveryAction(ii, jj, col, row);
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
                if (jj > row && ii >= (col - 1) && ii <= (col + 1))
                {
                    RecoveryAction(ii, jj, col, row);
                }
            }
        }
    }

    /// <summary>
    /// Covers only the caster's column, on the cells left of row.
    /// </summary>
    protected override void HActionL1(int col, int row, int option = 0)
    {
        for (int ii = 0; ii < GamePlayManager.F_COL; ii++)
        {
            for (int jj = 0; jj < GamePlayManager.F_ROW; jj++)
            {
                if (jj < row && ii == col)
                {
                    RecoveryAction(ii, jj, col, row);
                }
            }
        }
    }

    /// <summary>
    /// Covers only the caster's column, on the cells right of row.
    /// </summary>
    protected override void HActionR1(int col, int row, int option = 0)
    {
        for (int ii = 0; ii < GamePlayManager.F_COL; ii++)
        {
            for (int jj = 0; jj < GamePlayManager.F_ROW; jj++)
            {
                if (jj > row && ii == col)
                {
                    RecoveryAction(ii, jj, col, row);
                }
            }
        }
    }

    /// <summary>
    /// Walks the TL diagonal and then the BR diagonal until each leaves the board.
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
            RecoveryAction(cTL, rTL, col, row);
        }
        for (int ii = 1; ; ii++)
        {
            int cBR = col + ii;
            int rBR = row + ii;
            if (cBR >= GamePlayManager.F_COL || rBR >= GamePlayManager.F_ROW)
            {
                break;
            }
            RecoveryAction(cBR, rBR, col, row);
        }
    }

    /// <summary>
    /// Walks the TR diagonal and then the BL diagonal until each leaves the board.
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
            RecoveryAction(cTR, rTR, col, row);
        }
        for (int ii = 1; ; ii++)
        {
            int cBL = col + ii;
            int rBL = row - ii;
            if (cBL >= GamePlayManager.F_COL || rBL < 0)
            {
                break;
            }
            RecoveryAction(cBL, rBL, col, row);
        }
    }

    /// <summary>
    /// Checks every board cell through CheckRangeMask, with no base.AllAction call first.
    /// </summary>
    protected override void AllAction(int col, int row, int option = 0)
    {
        for (int c = 0; c < GamePlayManager.F_COL; c++)
        {
            for (int r = 0; r < GamePlayManager.F_ROW; r++)
            {
                this.CheckRangeMask(c, r, () => RecoveryAction(c, r, col, row));
            }
        }
    }

    /// <summary>
    /// 阿麻テラスの蹄攻撃用エフェクトの遅延再生
    /// </summary>
    /// <param name="assetId"></param>
    /// <param name="delayTime"></param>
    /// <returns></returns>
    protected IEnumerator PlayEffectAfterDelayCo013m(int assetId, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The arrow emission starts only after the play delay.
        fieldRoot.StartSkillArrowEmit(assetId,handler.Stand);

        // Polls every 0.1s, up to 50 times, for the effect to report its end.
        var period = new WaitForSeconds(0.1f);
        for (var i = 0; i < 50; i++)
        {
            // 最大5秒待っても終わらなかったらエラーなので(エフェクトを見ていると思われるので)
            // とりあえず倒れたユニットのHPを割合で回復する
            yield return period;
            if(fieldRoot.IsSkillArrowEnd())
            {
                break;
            }
        }    
        // Emission is stopped whether the effect ended or the polling ran out, so the recovery
        // always goes ahead afterwards.
        fieldRoot.StopSkillArrowEmit();

        // 初期化処理を含む
        // エフェクト終了後に非同期でPlaySkillActionを行う必要がある為
        // Playからだとインターバル処理が動かないので
        StartCoroutine(InitPlayAction(model.cid, 0));
    }

    /// <summary>
    /// びゅあのすつら用蹄攻撃用エフェクトの遅延再生
    /// </summary>
    /// <param name="assetId"></param>
    /// <param name="delayTime"></param>
    /// <returns></returns>
    protected IEnumerator PlayEffectAfterDelayCo010(int assetId, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The handler is passed through an as-cast, so a handler that is not a UnitController
        // reaches the effect as null.
        fieldRoot.StartSkillCo010(assetId, handler as UnitController);

        // Uses the same 0.1s polling with a cap of 50 steps as the Co013m effect.
        var period = new WaitForSeconds(0.1f);
        for (var i = 0; i < 50; i++)
        {
            // 最大5秒待っても終わらなかったらエラーなので(エフェクトを見ていると思われるので)
            // とりあえず倒れたユニットのHPを割合で回復する
            yield return period;
            if (fieldRoot.IsSkillCo010End())
            {
                break;
            }
        }
        // Stops the effect even after a timeout, so InitPlayAction still runs.
        fieldRoot.StopSkillCo010();

        // 初期化処理を含む
        // エフェクト終了後に非同期でPlaySkillActionを行う必要がある為
        // Playからだとインターバル処理が動かないので
        StartCoroutine(InitPlayAction(model.cid, 0));
    }

    /// <summary>
    /// べりるの挑発エフェクトの遅延再生
    /// </summary>
    /// <param name="assetId"></param>
    /// <param name="delayTime"></param>
    /// <returns></returns>
    protected IEnumerator PlayEffectAfterDelayCo011s2(int assetId, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // As in the Co010 path, the handler is passed through an as-cast to UnitController.
        fieldRoot.StartSkillCo011s2(assetId, handler as UnitController);

        // Polls for the end of the effect with the same capped 0.1s loop.
        var period = new WaitForSeconds(0.1f);
        for (var i = 0; i < 50; i++)
        {
            // 最大5秒待っても終わらなかったらエラーなので(エフェクトを見ていると思われるので)
            // とりあえず倒れたユニットのHPを割合で回復する
            yield return period;
            if (fieldRoot.IsSkillCo011s2End())
            {
                break;
            }
        }
        // Stops the effect regardless, then starts the recovery action with no further delay.
        fieldRoot.StopSkillCo011s2();

        // 初期化処理を含む
        // エフェクト終了後に非同期でPlaySkillActionを行う必要がある為
        // Playからだとインターバル処理が動かないので
        StartCoroutine(InitPlayAction(model.cid, 0));
    }
}
