/*
 * Computes the damage this unit takes, either as a percentage of its own HP or scaled by attribute
 * affinity. It also sets up instant moves, return moves, moving attacks and repositioning, and
 * starts skills with their visual and sound effects. The movement methods do not move the
 * transform. They record start and end positions, a duration and a finish callback, set a bit in
 * isAnimation, and clear readyMoveTo or readyReturnMoveTo. A skill flows from OnSkill to
 * FirstSkillPlay or FirstAwakenSkillPlay through Invoke, sometimes after a chain-plus animation.
 * OnSecondSkill then reaches SecondarySkillPlay, and every controller is played with
 * SkillCallBack. Effects come from GameFactory and are parented under this unit's sprite, parts or
 * center roots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// =========================================================================
//! ユニットコントローラー
// =========================================================================
public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    // -------------------------------------------------------------------------
    /**
     * ダメージの算出を行う
     */
    // -------------------------------------------------------------------------
    private Dmg GetDamageVal(Dmg val, GameUtility.DamageType type, GameUtility.Attr attr, GameUtility.Attr sub1Attr, int sub1AttrLv, GameUtility.Attr sub2Attr, int sub2AttrLv, bool needCeiling, bool logging = false)
    {
        // The damage is sized in one of three ways: a percentage of this unit's current HP, a
        // percentage of its max HP, or, for every other type, the incoming value scaled by
        // attribute affinity with this unit as defender. val.Val is cast to long before the
        // multiply, so any fraction in the percentage is dropped.
        if (type == GameUtility.DamageType.HpPercent)
        {
            // 自分のHPの1%
            if (needCeiling)
            {
                // Example: Hp 1234 and val 10 give 1234*10/100 = 123.4, which is rounded up here
                // to 124. Without needCeiling the value stays 123.4.
                return new Dmg(Math.Ceiling(Hp * (long)val.Val / 100d));
            }
            else
            {
                return new Dmg(Hp * (long)val.Val / 100d);
            }
        }
        else if (type == GameUtility.DamageType.MaxHpPercent)
        {
            // 本来なら合体要塞のHPは Model.MaxHp で求まるが、敵要塞のゲージが視認上大きな差異となるため、現状は補正したHPを参照する。
            long hp = GamePlayManager.Instance.IsCoopFortress
                && UnityUtility.isLarge(Size) && UnityUtility.isEnemy(Stand) ? (long)GamePlayManager.Instance.FortressBossOrgHp : MaxHp;

            // 自分の最大HPの1%
            if (needCeiling)
            {
                // hp is FortressBossOrgHp only when IsCoopFortress is true and this unit is both
                // large and on the enemy side; otherwise it is MaxHp. Example: hp 50000 and val 3
                // give 1500, which is already whole, so the ceiling changes nothing.
                return new Dmg(Math.Ceiling(hp * (long)val.Val / 100d));
            }
            else
            {
                return new Dmg(hp * (long)val.Val / 100d);
            }
        }
        else
        {

            // The caller's attributes are the attacker's. This unit's Attr, Sub1Attr/Sub1AttrLv
            // and Sub2Attr/Sub2AttrLv fill the defender side, so the result is the damage this
            // unit receives.
            return GetAttrDamage(val, attr, sub1Attr, sub1AttrLv, sub2Attr, sub2AttrLv, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv, logging);
        }
    }

    // -------------------------------------------------------------------------
    /**
		 * 属性ダメージの算出を行う
		 */
    // -------------------------------------------------------------------------
    private Dmg GetAttrDamage(Dmg dmg, GameUtility.Attr attr, GameUtility.Attr sub1Attr, int sub1AttrLv, GameUtility.Attr sub2Attr, int sub2AttrLv, GameUtility.Attr defAttr, GameUtility.Attr defSub1Attr, int defSub1AttrLv, GameUtility.Attr defSub2Attr, int defSub2AttrLv, bool logging = false)
    {
        long nDmg = (long)dmg.Val;

        // Up to five factors multiply the damage in turn. They are the attacker's main attribute
        // against the defender's main attribute, the attacker's main attribute against each
        // defender sub attribute, and each attacker sub attribute against the defender's main
        // attribute. A sub factor applies only when its level is above zero; otherwise its local
        // rate stays 1.0.
        GameUtility.Affinity aff = GetAffinity(attr, defAttr);
        double damageRate = GetAttrDmgRate(aff);

        // Example with made-up settings: base 100, a strong main rate of 1.5 and a defender sub1
        // at level 2 with a weak rate of 0.9 give 100*1.5*0.9 = 135. With all other levels at
        // zero, the result stays 135.
        dmg *= damageRate;
        double sub1DamageRate = 1.0f;
        if (defSub1AttrLv > 0)
        {
            // Passing true lets GetSubAttrDmgRate turn a weak holy/dark pairing into strong,
            // because this is a defender sub attribute.
            sub1DamageRate = GetSubAttrDmgRate(attr, defSub1Attr, true, defSub1AttrLv);
            dmg *= sub1DamageRate;
        }
        double sub2DamageRate = 1.0f;
        if (defSub2AttrLv > 0)
        {
            sub2DamageRate = GetSubAttrDmgRate(attr, defSub2Attr, true, defSub2AttrLv);
            dmg *= sub2DamageRate;
        }
        double atkSub1DamageRate = 1.0f;
        if (sub1AttrLv > 0)
        {
            // Here the attacker's sub attribute faces the defender's main attribute. Passing false
            // keeps the affinity exactly as computed.
            atkSub1DamageRate = GetSubAttrDmgRate(sub1Attr, defAttr, false, sub1AttrLv);
            dmg *= atkSub1DamageRate;
        }
        double atkSub2DamageRate = 1.0f;
        if (sub2AttrLv > 0)
        {
            atkSub2DamageRate = GetSubAttrDmgRate(sub2Attr, defAttr, false, sub2AttrLv);
            dmg *= atkSub2DamageRate;
        }
        return dmg;
    }

    // -------------------------------------------------------------------------
    /**
     * 属性有利無利のダメージ係数
     */
    // -------------------------------------------------------------------------
    protected double GetAttrDmgRate(GameUtility.Affinity aff)
    {
        // The table is built from GameManager settings on first use and reused after that, so
        // later changes to attrRateWeek or attrRateStrong are not picked up. The affinity's
        // integer value indexes it and must be 0 to 2: 0 reads attrRateWeek, 1 gives 1.0 and 2
        // reads attrRateStrong.
        if (UnityUtility.IsNullOrEmpty(mul_GetAttrDmgRate))
            mul_GetAttrDmgRate = new double[]
        {
            GameManager.Instance.attrRateWeek,
            1.0,
            GameManager.Instance.attrRateStrong
        };
        return mul_GetAttrDmgRate[(int)aff];
    }

    // -------------------------------------------------------------------------
    /**
     * 属性ランク用ダメージ係数
     */
    // -------------------------------------------------------------------------
    private double GetSubAttrDmgRate(GameUtility.Attr atkAttr, GameUtility.Attr defAttr, bool defAttrIsSub, int lv)
    {
        // The affinity comes from the same attack/defense pairing used for main attributes.
        GameUtility.Affinity aff = GetAffinity(atkAttr, defAttr);

        if (defAttrIsSub)
        {
            // This swap happens only for a defender sub attribute and only when both attributes
            // are holy or dark. Then a weak result counts as strong, while neutral and strong
            // results stay as they are.
            if ((UnityUtility.isHoly(atkAttr) || UnityUtility.isDark(atkAttr))
                && (UnityUtility.isHoly(defAttr) || UnityUtility.isDark(defAttr)))
            {
                // 攻撃側の属性ランク属性が不利となる場合は有利として扱う
                // ※対抗属性同士の場合のみ獲得するケース用
                if (aff == GameUtility.Affinity.Weak)
                    aff = GameUtility.Affinity.Strong;
            }
        }

        // Rows are rank levels 0 to 4, and columns follow the affinity order of GetAttrDmgRate.
        // Row 0 is all 1.0, and the middle column is always 1.0, so a neutral pairing is never
        // scaled. Like the main table, it is built once and cached.
        if (UnityUtility.IsNullOrEmpty(mul_GetSubAttrDmgRate))
            mul_GetSubAttrDmgRate = new float[,]
        {
            { 1.0f, 1.0f, 1.0f },
            { GameManager.Instance.subAttrLv1RateWeek, 1.0f, GameManager.Instance.subAttrLv1RateStrong },
            { GameManager.Instance.subAttrLv2RateWeek, 1.0f, GameManager.Instance.subAttrLv2RateStrong },
            { GameManager.Instance.subAttrLv3RateWeek, 1.0f, GameManager.Instance.subAttrLv3RateStrong },
            { GameManager.Instance.subAttrLv4RateWeek, 1.0f, GameManager.Instance.subAttrLv4RateStrong }
        };
        // lv must be 0 to 4 to stay inside the five rows. Example: lv 3 with a strong affinity
        // returns subAttrLv3RateStrong, and lv 0 always returns 1.0.
        return mul_GetSubAttrDmgRate[lv, (int)aff];
    }

    // -------------------------------------------------------------------------
    /**
     * 目的地へワープするかどうか
     */
    // -------------------------------------------------------------------------
    public bool ReadyMoveTo
    {
        // Cleared by MoveTo and DoReposition when their move starts. While it is set, ActionMoving
        // reports the unit as moving.
        get { return readyMoveTo; }
        set { readyMoveTo = value; }
    }

    // -------------------------------------------------------------------------
    /**
     * 指定した位置へ瞬間移動する
     */
    // -------------------------------------------------------------------------
    public void MoveTo(Vector3 movePos, Vector3 addPos, Action<UnitController> m, float moveTime = 0.0f, float jumpPower = 0.0f)
    {
        // Only records the move. The start is the current local position, the end is movePos plus
        // addPos, and moveReturnPos keeps movePos without the offset.
        startMovePos = gameObject.transform.localPosition;
        moveReturnPos = movePos;
        endMovePos = movePos + addPos;
        finishMove = m;

        // A zero or negative moveTime falls back to 0.3 seconds, so callers pass 0 to get the
        // default.
        if (moveTime <= 0.0f)
        {
            moveAnimationTime = 0.3f;
        }
        else
        {
            moveAnimationTime = moveTime;
        }
        moveJumpingPower = jumpPower;
        // The sprite animation is stopped and the timer zeroed before the move bit is set, so a
        // new call restarts the move from the beginning. finishMove is overwritten, so only the
        // latest callback is kept.
        unitSpriteAnimation.Stop();
        moveAnimationTimer = 0.0f;
        isAnimation |= isMoveAnimation;

        readyMoveTo = false;
    }

    // -------------------------------------------------------------------------
    /**
     * 元の位置に戻るかどうか
     */
    // -------------------------------------------------------------------------
    public bool ReadyReturnMoveTo
    {
        // MoveReturn animates only while this flag is true, and it clears the flag when the return
        // starts.
        get { return readyReturnMoveTo; }
        set { readyReturnMoveTo = value; }
    }

    // -------------------------------------------------------------------------
    /**
     * 元の位置へワープする
     */
    // -------------------------------------------------------------------------
    public void MoveReturn(Action<UnitController> m)
    {
        // When no return was requested, or a return is already running, m is called at once and
        // nothing else changes. The caller still gets its callback without a second return being
        // started.
        if (readyReturnMoveTo == false || (isAnimation & isMoveReturnAnimation) != 0)
        {
            m(this);
            return;
        }
        // The callback is kept in finishMoveReturn. Zeroing the timer before raising the
        // move-return bit makes the return start from its beginning.
        finishMoveReturn = m;
        unitSpriteAnimation.Stop();
        moveReturnAnimationTimer = 0.0f;
        isAnimation |= isMoveReturnAnimation;

        readyReturnMoveTo = false;
    }

    // -------------------------------------------------------------------------
    /**
		 * アクション中かどうか
		 */
    // -------------------------------------------------------------------------
    private bool ActionMoving
    {
        get
        {
            // True while a move or return is requested but not yet started, or while the move,
            // move-return or bit-move bit is set in isAnimation.
            return readyMoveTo || readyReturnMoveTo
              || (isAnimation & isMoveAnimation) != 0
              || (isAnimation & isMoveReturnAnimation) != 0
              || (isAnimation & isBitMoveAnimation) != 0;
        }
    }

    // -------------------------------------------------------------------------
    /**
     * 少しずつ前進しながら消えるスキルの処理を行う
     */
    // -------------------------------------------------------------------------
    public void MoveFadeOut(float moveSpeed, Action<UnitController> m)
    {
        // The parts are hidden at once and the speed and callback stored. isMoveFadeOuting starts
        // false, and the fade-out bit in isAnimation marks the effect as running.
        finishMoveFadeOut = m;
        HideParts();
        moveFadeOutSpeed = moveSpeed;
        moveFadeOutTimer = 0;
        isMoveFadeOuting = false;

        // 移動＆フェードアウト中フラグをたてる
        isAnimation |= isMoveFadeOutAnimation;
    }

    // -------------------------------------------------------------------------
    /**
     * 指定した位置へ移動し、その位置にて攻撃を行う。ユニットが相対する方向に向かう移動方向を計算する。
     */
    // -------------------------------------------------------------------------
    public void MovingAttack(MovingAtkInfo info, Action<UnitController> m)
    {
        // Grid cells become field positions. addPos is a 30-unit offset pointing from the start
        // cell toward the end cell, so the unit lands slightly past the end cell in its direction
        // of travel.
        Vector3 movePos = UnitRootController.PosToVec3(info.beginPos.col, info.beginPos.row);
        Vector3 end = UnitRootController.PosToVec3(info.endPos.col, info.endPos.row);
        var addPos = (end - movePos).normalized * 30.0f;
        // When start and end are the same cell the direction is zero, so a horizontal offset is
        // used instead. It is -30 for IsMoveL, +30 for IsMoveR, and no offset when neither is set.
        if(addPos == Vector3.zero)
        {
            float offsetX = 0.0f;
            if(info.IsMoveL)
            {
                offsetX = -30.0f;
            }
            else if(info.IsMoveR)
            {
                offsetX = 30.0f;
            }
            addPos = new Vector3(offsetX, 0.0f, 0.0f);
        }
        // Both positions get a depth of 0.9 times layer1, and end is what MoveTo receives.
        movePos = new Vector3(movePos.x, movePos.y, layer1 * 0.9f);
        end = new Vector3(end.x, end.y, layer1 * 0.9f);
        finishMove = m;
        // On arrival the lambda removes the moving-attack marker and starts MovingAtkLanding on
        // this unit with the original m. So m is reached only through the landing hop. The first
        // hop takes awakenOkDelayTime with jump power 7.2.
        MoveTo(end
             , addPos
             , unit =>
             {
                 HideMovingAttackingEff();
                 StartCoroutine(MovingAtkLanding(info, m));
             },
             awakenOkDelayTime,
             7.2f
        );

        // For every colId except 15, a marker sprite rotated to the travel direction is shown. For
        // 15 no marker appears, and the hit sound is taken from the skill object's audio sources
        // instead.
        if(info.colId != 15)
        {
            ShowMovingAttackingEff(SkillMovingAttackHelper.GetSpriteRot(info.move_dir, Stand));
        }
        else
        {
            // このスキルはヒット音が出ないのでここでスキルヒットSEを鳴らす
            if (info.colSkillObj != null)
            {
                AudioSource[] audios = info.colSkillObj.GetComponents<AudioSource>();
                if (audios != null)
                {
                    // Sources without a clip are skipped. Only the first clip whose name matches
                    // exactly is played, once, and nothing plays if none match.
                    for (int i = 0; i < audios.Length; ++i)
                    {
                        AudioSource audioSource = audios[i];
                        if (audioSource == null || audioSource.clip == null)
                        {
                            continue;
                        }
                        string audioSeName = audioSource.clip.name;
                        
                        if (audioSeName == "co015_eff_ss_se2")
                        {
                            SoundManager.Instance.PlayOneShot(audioSource.clip);
                            break;
                        }
                    }
                }
            }
        }
        unitSpriteAnimation.Stop();
    }

    // -------------------------------------------------------------------------
    /**
		 * 飛行斬撃用着弾モーション
		 */
    // -------------------------------------------------------------------------
    public IEnumerator MovingAtkLanding(MovingAtkInfo info, Action<UnitController> m)
    {
        // Waits on the shared waitMovingAtkLanding instruction before the second hop, from the end
        // cell to the last empty cell.
        yield return waitMovingAtkLanding;

        Vector3 fPos = UnitRootController.PosToVec3(info.endPos.col, info.endPos.row);
        Vector3 ePos = UnitRootController.PosToVec3(info.lastEmptyPos.col, info.lastEmptyPos.row);

        // norm has unit length, so the hop ends one unit past ePos along its direction. When the
        // two cells coincide the offset is zero.
        Vector3 norm = (ePos - fPos).normalized;

        int moveCellNum = 0;
        // The hop length in cells is counted along columns for move_dir 0x02 and 0x40, and along
        // rows for every other value.
        switch (info.move_dir)
        {
            case 0x02: moveCellNum = Mathf.Abs(info.lastEmptyPos.col - info.endPos.col); break;
            case 0x08: moveCellNum = Mathf.Abs(info.lastEmptyPos.row - info.endPos.row); break;
            case 0x10: moveCellNum = Mathf.Abs(info.lastEmptyPos.row - info.endPos.row); break;
            case 0x40: moveCellNum = Mathf.Abs(info.lastEmptyPos.col - info.endPos.col); break;
            default: moveCellNum = Mathf.Abs(info.lastEmptyPos.row - info.endPos.row); break;
        }
        // Capped at 3 cells, so the hop time 0.22*(n+1)/2 runs from 0.11 s for 0 cells to 0.44 s
        // for 3 or more; 2 cells give 0.33 s. Every value is above zero, so MoveTo's 0.3 s default
        // never applies. Jump power is 48, and m becomes the finish callback.
        if (3 < moveCellNum) moveCellNum = 3;

        MoveTo(ePos, norm, m, 0.22f * (moveCellNum + 1) / 2.0f, 48.0f);
    }

    // -------------------------------------------------------------------------
    /**
     * RESULT用に指定した位置へ瞬間移動する
     */
    // -------------------------------------------------------------------------
    public void Reposition(Vector3 movePos, Action<UnitController> m)
    {
        // The current local position is both the start and the new DefaultPosition, and it is
        // stored before anything moves.
        startMovePos = gameObject.transform.localPosition;
        endMovePos = movePos;
        // The bounce scales with horizontal travel. maxLength spans F_ROW-1 cell steps, and the
        // distance ratio lerps between a random minimum of 0–20 and a random maximum of 60–80.
        // Example: minR 10, maxR 70 and a move of half of maxLength give 40. Lerp clamps ratios
        // above 1.
        float maxLength = (GamePlayManager.F_ROW - 1) * (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET);
        float minR = UnityEngine.Random.Range(0f, 20f);
        float maxR = UnityEngine.Random.Range(60f, 80f);
        repositionBounceLength = Mathf.Lerp(minR, maxR, Mathf.Abs(endMovePos.x - startMovePos.x) / maxLength);
        // The sign follows the x direction: a move to the right stays positive, while a move to
        // the left or with no x change becomes negative.
        repositionBounceLength *= (endMovePos.x - startMovePos.x > 0 ? 1 : -1);

        DefaultPosition = startMovePos;

        finishReposition = m;
        HideParts();
        // The parts and HP display are hidden and the reposition effect plays. The move itself
        // starts 0.1 s later through Invoke by method name, so DoReposition must keep that exact
        // name.
        HideHp();
        unitSpriteAnimation.Stop();

        PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.RepositionSkill), Vector2.zero, 0, layer1);
        this.Invoke("DoReposition", 0.1f);
    }

    // -------------------------------------------------------------------------
    /**
     * REPOSITIONのあとMoveFromが・・・
     */
    // -------------------------------------------------------------------------
    private void DoReposition()
    {
        // Raises the reposition bit and zeroes moveAnimationTimer, which is the same timer MoveTo
        // uses. It also clears readyMoveTo like MoveTo does.
        SetStompChkFlg(true, false);

        moveAnimationTimer = 0.0f;
        isAnimation |= isRepositionAnimation;
        readyMoveTo = false;
    }


    // -------------------------------------------------------------------------
    /**
     * スキルを使ったかどうかのプロパティ
     */
    // -------------------------------------------------------------------------
    public bool UsedSkill
    {
        // Set true by OnSkill once its early-exit checks pass.
        get { return usedSkill; }
    }

    // -------------------------------------------------------------------------
    /**
     * 腕章スキルをもっているかどうか
     * 持っている場合PAUSE中のスキルリストに表示する
     */
    // -------------------------------------------------------------------------
    public virtual SkillPriority GetLargeSkillPriority()
    {
        // 尻尾が持ちます
        return SkillPriority.None;
    }

    // -------------------------------------------------------------------------
    /**
     * 一回こっきりスキルを持っている場合そのスキルのデータを返す
     * 返した値が GetLargeSkillPriority(> SkillPriority.None) == SkillPriority.OneTime  と同値の個所あり
     */
    // -------------------------------------------------------------------------
    public virtual LUnitOptOneTimeModel GetOneTimeData()
    {
        // The base class holds no one-time skill data and returns null.
        return null;
    }

    // -------------------------------------------------------------------------
    /**
     * スキルを使用する
     */
    // -------------------------------------------------------------------------
    public virtual void OnSkill(Action<UnitController> m)
    {
        // Each early exit calls m immediately so the caller's sequence goes on when no skill can
        // run. The exits are: a dead or grave unit, an awaken skill without awakenSkillCtl, an
        // auto skill while SkillCharging, and a normal skill without skillCtl.
        if (Dead || Grave)
        {
            m(this);
            return;
        }
        if (doingAwakenSkill)
        {
            if (awakenSkillCtl == null)
            {
                m(this);
                return;
            }
        }
        else if (doingAutoSkill)
        {
            if (SkillCharging)
            {
                m(this);
                return;
            }
        }
        else
        {
            if (skillCtl == null)
            {
                m(this);
                return;
            }
        }

        // needDetachCharge is raised only when a normal skill is fired while a charge is in
        // progress.
        if (!doingAwakenSkill && !doingAutoSkill && SkillCharging
           )
        {
            // 多重発動してしまう為チャージ終了
            needDetachCharge = true;
        }

        // From here the skill will run: usedSkill is set, m is kept as skillFinish and the ready
        // indicator is hidden.
        usedSkill = true;
        skillFinish = m;
        skillReadyObject.SetActive(false);

        // スキル使用中は被ダメ回復なし
        skillSemapho = 0;

        // skillSemapho becomes the number of non-null controllers of the chosen kind, from 0 to 2.
        // Each of those controllers is played with SkillCallBack, and a skipped chain-plus second
        // controller calls SkillCallBack(null) instead. So SkillCallBack is reached once per
        // counted controller.
        if (doingAutoSkill)
        {
            if (autoSkillCtl != null)
            {
                skillSemapho ++;
            }
            if(autoSkillCtl2 != null)
            {
                skillSemapho ++;
            }

            // Only the first auto controller starts here, and SecondarySkillPlay plays the second.
            if (autoSkillCtl != null)
            {
                PopAutoSkillBuffIcon();
                autoSkillCtl.Play(SkillCallBack);
            }
            //autoSkillCtl2は1stが終了してから発動
        }
        else
        {
            // The chain-plus state is captured once here. PlaySkillAnimation and
            // SecondarySkillPlay read it, and SecondarySkillPlay clears it.
            isChainPlusPlay = IsChainPlusReady;
            if (doingAwakenSkill)
            {
                // If this unit was awaken-ready, the loop looks for another same-side unit that is
                // also awaken-ready. It stops at the first match, so nAwakeCnt is 0 or 1, and
                // SetMsgToTpByAwakenChain(false) runs only when none is found.
                if (0 < SkillReady && SkillReadyIsAwaken)
                {
                    int nAwakeCnt = 0;
                    List<UnitController> units = UnityUtility.isPlayer(Stand)
                      ? UnitRoot.GetPlayerUnits(false, false) : UnitRoot.GetEnemyUnits(false, false);
                    for (int i = 0; i < units.Count; i++)
                    {
                        if (units[i].Uid != Uid && 0 < units[i].SkillReady && units[i].SkillReadyIsAwaken)
                        {
                            nAwakeCnt ++;
                            break;
                        }
                    }
                    if (nAwakeCnt == 0)
                    {
                        SetMsgToTpByAwakenChain(false);
                    }
                }
                // SkillReady is reset whether or not the chain check ran.
                SkillReady = 0;

                if (awakenSkillCtl != null)
                {
                    skillSemapho ++;
                }
                if (awakenSkillCtl2 != null)
                {
                    skillSemapho ++;
                }

                // With chain plus active, the chain-plus animation plays first and the skill start
                // is delayed 0.3 s. Otherwise the start still goes through Invoke with no delay.
                // Invoke looks the method up by its string name, so FirstAwakenSkillPlay must keep
                // that name.
                if (awakenSkillCtl != null)
                {
                    float delay = 0.0f;
                    if (isChainPlusPlay)
                    {
                        delay = 0.3f;
                        PlayChainPlusAnimation();
                    }
                    this.Invoke("FirstAwakenSkillPlay", delay);
                }
            }
            else
            {
                SkillReady = 0;
                // A normal skill also refills SkillPoint to SkillTurn; the awaken branch leaves
                // SkillPoint unchanged.
                SkillPoint = SkillTurn;

                if (skillCtl != null)
                {
                    skillSemapho ++;
                }
                if (skillCtl2 != null)
                { 
                    skillSemapho ++;
                }

                // Same delayed start as the awaken branch, reaching FirstSkillPlay by name.
                if (skillCtl != null)
                {
                    float delay = 0.0f;
                    if (isChainPlusPlay)
                    {
                        delay = 0.3f;
                        PlayChainPlusAnimation();
                    }
                    this.Invoke("FirstSkillPlay", delay);
                }
            }
        }
    }

    // -------------------------------------------------------------------------
    /**
     * スキルの2次効果を使用する
     */
    // -------------------------------------------------------------------------
    public void OnSecondSkill()
    {
        // Public entry that starts the second controller for whichever skill kind OnSkill chose.
        SecondarySkillPlay();
    }

    // -------------------------------------------------------------------------
    /**
     * アビリティスキルを使用する
     */
    // -------------------------------------------------------------------------
    private void FirstAwakenSkillPlay()
    {
        // Reports this side and skillCtl to GamePlayManager before the awaken controller plays.
        // OnSkill schedules this only when awakenSkillCtl is non-null.
        GamePlayManager.Instance.YellGainSkillUsePoint(Stand, skillCtl);
        awakenSkillCtl.Play(SkillCallBack);
    }

    // -------------------------------------------------------------------------
    /**
     * スキルを使用する
     */
    // -------------------------------------------------------------------------
    private void FirstSkillPlay()
    {
        // OnSkill schedules this only when skillCtl is non-null.
        GamePlayManager.Instance.YellGainSkillUsePoint(Stand, skillCtl);
        skillCtl.Play(SkillCallBack);
    }

    // -------------------------------------------------------------------------
    /**
 * スキル2次効果を使用する
 */
    // -------------------------------------------------------------------------
    private void SecondarySkillPlay()
    {
        // The branch depends on the same doingAutoSkill and doingAwakenSkill flags that OnSkill
        // read, so they must not change between the two calls. The auto branch has no chain-plus
        // check.
        if (doingAutoSkill)
        {
            if(autoSkillCtl2 != null)
            {
                PopAutoSkillBuffIcon();
                autoSkillCtl2.Play(SkillCallBack);
            }
        }
        else if (doingAwakenSkill)
        {
            if (awakenSkillCtl2 != null)
            {
                // A second controller marked IsChainPlus plays only when chain plus was active for
                // this use. Otherwise SkillCallBack(null) is called so that SkillCallBack is still
                // reached once for it.
                if (!awakenSkillCtl2.IsChainPlus ||
                  (awakenSkillCtl2.IsChainPlus && isChainPlusPlay) )
                {
                    awakenSkillCtl2.Play(SkillCallBack);
                }
                else
                {
                    SkillCallBack(null);
                }
                // The flag is cleared only when a second awaken controller exists; with none, it
                // keeps the value OnSkill set.
                isChainPlusPlay = false;
            }
        }
        else
        {
            if (skillCtl2 != null)
            {
                if (!skillCtl2.IsChainPlus ||
                  (skillCtl2.IsChainPlus && isChainPlusPlay) )
                {
                    skillCtl2.Play(SkillCallBack);
                }
                else
                {
                    SkillCallBack(null);
                }
                // Same rule as the awaken branch: the flag is cleared only after a second normal
                // controller was handled.
                isChainPlusPlay = false;
            }
        }
    }

    // -------------------------------------------------------------------------
    /**
     * スキルモーションを再生する
     */
    // -------------------------------------------------------------------------
    public void PlaySkillAnimation(bool onEffect)
    {
        // isBitMoveStartTiming is cleared, then the skill animation plays with the idle animation
        // queued after it.
        isBitMoveStartTiming = false;
        unitSpriteAnimation.Play(model.SkillAnimName);
        unitSpriteAnimation.PushAnim(model.IdleAnimName);
        // Effects are skipped when onEffect is false or bit value 2 of Model.Eff is set. Without
        // chain plus, the normal skill effect and SkillStandbySE play. With chain plus, only the
        // chain-plus effect plays, with no sound.
        if (onEffect && (Model.Eff & 2) == 0)
        {
            if (!isChainPlusPlay)
            {
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Skill), Vector2.zero, 0, layer1);
                SoundManager.Instance.PlayOneShot(SkillStandbySE);     // スキルを打つ時スタンバイ中は常にSE再生
            }
            else
            {
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.ChainPlus), Vector2.zero, 0, layer1);

            }
        }
    }

    /// <summary>
    /// No-argument overload so that Invoke by name in PlaySkillPreAnimation can start the animation
    /// with effects on.
    /// </summary>
    public void PlaySkillAnimation()
    {
        PlaySkillAnimation(true);
    }

    // -------------------------------------------------------------------------
    /**
     * スキルホーミングを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayHomingAnimation(int nShot, int assetId, GameUtility.Attr attr, int targetCol, int targetRow, UnitController targetUnit, bool isMeleeSkill, HomingController.AddInfo addInfo = null)
    {
        PlayHomingEffect(nShot, assetId, attr, targetUnit, isMeleeSkill, addInfo);
    }

    // -------------------------------------------------------------------------
    /**
     * チェインプラスアニメーションを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayChainPlusAnimation()
    {
        // The sprite effect sits at the origin of CenterEffectRoot. Its removal is passed to
        // SkillChainPlusEffectController as a callback; without that component the effect goes
        // back to the factory at once.
        GameObject effObj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.ChainPlus);
        if (effObj != null)
        {
            effObj.transform.SetParent(CenterEffectRoot.transform);
            effObj.transform.localPosition = Vector3.zero;

            Action act = new Action(() =>
            {
                GameFactory.Instance.DestroySpriteEffect(effObj, SpriteEffectType.ChainPlus);
            });

            SkillChainPlusEffectController ctrl = effObj.GetComponent<SkillChainPlusEffectController>();
            if (ctrl != null)
            {
                ctrl.StartEffect(act);
            }
            else
            {
                act();
            }
        }
    }

    // -------------------------------------------------------------------------
    /**
                 * スキルモーション前エフェクトを再生する
                 */
    // -------------------------------------------------------------------------
    public void PlaySkillPreAnimation(bool onEffect, int targetAttr, int targetType, int pairCond, int typeCond, bool withAnimation = true, bool isMovingAttack = false, int colId = 0)
    {
        // With onEffect on, the pre-effect is chosen first by colId and then by isMovingAttack.
        // The three colId cases play only their own effect and start no skill animation here.
        if (onEffect)
        {
            if (colId == 0x5) // 005yスキルは全体攻撃なので、自身の演出もパーティ攻撃と同じでよい
            {
                Play005yEffect();
            }
            else if (colId == 0xb) // 歪ゑるの演出
            {
                PlayWavePreEffect();
            }
            else if (colId == 0xc) // ロック＆シュートスキルのプレエフェクト再生
            {
                PlayRockPreEffect();
            }
            else if (isMovingAttack)
            {
                PlayMovingAttackPreEffect();
                SoundManager.Instance.PlayOneShot(sePartyAttackPreAura);
                // This unit's own animation is delayed by PARTYSKILL_USER_EFF_DELAY and started by
                // name. Large units use PlayLargeSkillAnimation, which has no chain-plus branch.
                if (withAnimation)
                {
                    if (UnityUtility.isLarge(Size))
                    {
                        // Cannonの場合は攻撃して自分にかえってくるタイミングでアニメーションを変更する
                        this.Invoke("PlayLargeSkillAnimation", GameUtility.PARTYSKILL_USER_EFF_DELAY);
                    }
                    else
                    {
                        this.Invoke("PlaySkillAnimation", GameUtility.PARTYSKILL_USER_EFF_DELAY);
                    }
                }
            }
            else
            {
                // 攻撃側のパーティーをまずグロー
                List<UnitController> unitList = UnityUtility.isPlayer(Stand)
                           ? unitRoot.GetPlayerUnits(false, false) : unitRoot.GetEnemyUnits(false, false);
                // Each same-side unit returned by the unit root whose model passes
                // IsTargetByTypeAttr shows the party pre-effect. The check uses the given type,
                // attribute and pair/type conditions.
                for (int i = 0; i < unitList.Count; i++)
                {
                    UnitController unit = unitList[i];
                    if (GameUtility.IsTargetByTypeAttr(unit.model, targetType, targetAttr, 0, (GameUtility.Condition)pairCond, (GameUtility.Condition)typeCond))
                    {
                        unit.PlayPartySkillPreEffect();
                    }
                }

                SoundManager.Instance.PlayOneShot(sePartyAttackPreAura);
                if (withAnimation)
                {
                    if (UnityUtility.isLarge(Size))
                    {
                        // Cannonの場合は攻撃して自分にかえってくるタイミングでアニメーションを変更する
                        this.Invoke("PlayLargeSkillAnimation", GameUtility.PARTYSKILL_USER_EFF_DELAY);
                    }
                    else
                    {
                        this.Invoke("PlaySkillAnimation", GameUtility.PARTYSKILL_USER_EFF_DELAY);
                    }
                }
            }
        }
        else
        {
            // Without effects the animation starts at once, and PlaySkillAnimation(false) plays no
            // effect.
            PlaySkillAnimation(onEffect);
        }
    }

    // -------------------------------------------------------------------------
    /**
     * パーティスキルのプレエフェクトを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayPartySkillPreEffect()
    {
        // Played immediately, 30 units above the sprite root's origin at depth layer1.
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.PartySkill);
        effect.transform.parent = SpriteRoot.transform;
        effect.transform.localPosition = new Vector3(0.0f, 30.0f, layer1);

        EffectController ctrl = effect.GetComponent<EffectController>();
        ctrl.Play();
    }

    // -------------------------------------------------------------------------
    /**
     * 攻撃指定時のスキルのプレエフェクトを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayMovingAttackPreEffect()
    {
        // Same pattern as the party pre-effect, placed at the sprite root's origin instead.
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.MovingAttackPreEff);
        effect.transform.parent = SpriteRoot.transform;
        effect.transform.localPosition = new Vector3(0.0f, 0.0f, layer1);

        EffectController ctrl = effect.GetComponent<EffectController>();
        ctrl.Play();
    }

    // -------------------------------------------------------------------------
    /**
     * 波のスキルを開始する
     */
    // -------------------------------------------------------------------------
    public void PlayWavePreEffect()
    {
        // The effect comes from the field's shared wave emitter, using this unit's asset id and
        // side. A null result adds nothing.
        SkillEffWaveEmitter emitter = fieldRoot.SkillCo011s;
        GameObject effectObject = emitter.CreateEffect(model.AssetId, Stand);
        if (effectObject != null)
        {
            effectObject.transform.parent = SpriteRoot.transform;
            effectObject.transform.localPosition = new Vector3(0.0f, 0.0f, layer1);
        }
    }

    // -------------------------------------------------------------------------
    // ロック＆シュートスキルの演出開始
    // -------------------------------------------------------------------------
    public void PlayRockPreEffect()
    {
        // Up to three target cells are used: columns Col-1, Col and Col+1, each one row ahead,
        // where ahead is +1 for enemies and -1 for players. Example: a player at Col 2, Row 3
        // targets (1,2), (2,2) and (3,2).
        GameObject[] skillEffRockEmitterObjAry = new GameObject[3];
        GameObject[] instEffObjAry = new GameObject[3];
        if ((skillEffRockEmitterObjAry != null) && (emitters != null) && (instEffObjAry != null))
        {
            int[] rockIgnoreRow = new int[] { -1, 0, 1 };
            int[] rockIgnoreDir = new int[] { 1, 1, 1 };

            // 現在撃途中の連射をクリア
            DisposeRockEmitters();

            for (int i = 0; i < 3; ++i)
            {
                int dir = UnityUtility.isEnemy(Stand) ? 1 : -1;     // Colの増減方向を敵味方で反対にするための係数
                int targetCol = Col + rockIgnoreRow[i];
                int targetRow = Row + rockIgnoreDir[i] * dir;
                // Cells outside the F_COL by F_ROW field are skipped, and their emitters slot
                // stays empty after the disposal above. emitters must hold at least three entries.
                if ((0 <= targetCol) && (targetCol < GamePlayManager.F_COL) && (0 <= targetRow) && (targetRow < GamePlayManager.F_ROW))
                {
                    // エミッターを作り置く
                    skillEffRockEmitterObjAry[i] = GameFactory.Instance.CreateSkillEmitter(GameFactory.SkillEmitterType.Co12);   //  最大３発撃つので３つ作り置き
                    UnityUtility.Active(skillEffRockEmitterObjAry[i]);
                    // The new emitter is activated and stored in the shared emitters array, which
                    // DisposeRockEmitters uses to return it.
                    emitters[i] = skillEffRockEmitterObjAry[i].GetComponent<SkillEffRockEmitter>();

                    // 集弾エフェクト作成
                    instEffObjAry[i] = emitters[i].CreateEffect(model.AssetId, Stand);
                    if (instEffObjAry[i] != null)
                    {
                        // Each effect sits on its cell at depth layer1 minus its index, so the
                        // three effects use different depths. The middle cell fires after 0.05 s
                        // and the side cells after 0.35 s.
                        fieldRoot.SetPosOnCell(instEffObjAry[i], targetCol, targetRow, layer1 - i);

                        // 進行方向側への連射と、反対側への連射の時間をずらす
                        emitters[i].PlayAfterDelay(i == 1 ? 0.05f : 0.35f);
                    }
                }
            }
        }
    }

    // -------------------------------------------------------------------------
    // 次弾エフェクト全部破棄
    // -------------------------------------------------------------------------
    public void DisposeRockEmitters()
    {
        // Disposes each live emitter, returns its object to the factory and empties its slot, so a
        // second call finds nothing to do.
        if (emitters == null)
        {
            return;
        }
        for (int i = 0; i < emitters.Length; ++i)
        {
            if (emitters[i] != null)
            {
                emitters[i].Dispose();
                GameFactory.Instance.DestroySkillEmitter(GameFactory.SkillEmitterType.Co12, emitters[i].gameObject);
                emitters[i] = null;
            }
        }
    }


    // -------------------------------------------------------------------------
    /**
     * 005yのスキルを開始する
     */
    // -------------------------------------------------------------------------
    public void Play005yEffect()
    {
        GameObject emitterObject = null;
        GameObject effectObject = null;

        // Diff is the x spacing between the first two default field positions and scales both
        // offsets below. Example with Diff 100 for a player (dir -1) at Row 2: the motion effect
        // sits at x -18.5, and firstRow is (int)(2 - 32.5) = -30, used as the gathering effect's x
        // position.
        int Diff = (int)(unitRoot.FiledDefaultPos[0, 1].x - unitRoot.FiledDefaultPos[0, 0].x);

        // 集弾エフェクト・着弾時エフェクト撃ち途中の連射停止
        Dispose005yEmitters();

        // Effect を先行生成
        int dir = UnityUtility.isEnemy(Stand) ? 1 : -1;

        // 演出上の、味方からの見栄え良い距離
        int firstRow = (int)(Row + Diff * dir * 0.325f);

        // The emitter is parented to this unit and kept in ysEmitter, which Dispose005yEmitters
        // stops on the next call.
        emitterObject = GameFactory.Instance.CreateSkillEmitter(GameFactory.SkillEmitterType.Co005y);
        if (emitterObject != null)
        {
            emitterObject.transform.parent = gameObject.transform;
            ysEmitter = emitterObject.GetComponent<SkillEffYsEmitter>();

            GameObject motionObject = GameFactory.Instance.CreateEffect(GameEffect.Co005yskill);
            if (motionObject != null)
            {
                bool isEnemy = UnityUtility.isEnemy(Stand);
                motionObject.transform.parent = SpriteRoot.transform;
                motionObject.transform.localPosition = new Vector3(Diff * dir * 0.185f, 0.0f, layer1 - 2);
                // Enemy units turn the motion effect 180 degrees around Y. Stopping it before Play
                // restarts it from the beginning.
                motionObject.transform.localRotation = Quaternion.Euler(0.0f, isEnemy ? 180 : 0, 0.0f);

                EffectController effController = motionObject.GetComponent<EffectController>();
                if (effController != null)
                {
                    effController.Stop();
                    effController.Play();
                }
            }
        }
        if(ysEmitter != null)
        {
            effectObject = ysEmitter.CreateEffect(model.AssetId, Stand);
            if (effectObject != null)
            {
                // The pre-sound plays only when the gathering effect was created. The emitter then
                // starts after 0.02 s using the field root.
                if (ysEmitter.PreSe != null)
                {
                    SoundManager.Instance.PlayOneShot(ysEmitter.PreSe);
                }
                effectObject.transform.parent = SpriteRoot.transform;
                effectObject.transform.localPosition = new Vector3(firstRow, 0.0f, layer1);
            }
            ysEmitter.PlayAfterDelay(fieldRoot, 0.02f);
        }
        
    }

    // -------------------------------------------------------------------------
    // 005yが集弾エフェクトを撃ち途中なら中止
    // -------------------------------------------------------------------------
    public void Dispose005yEmitters()
    {
        if (ysEmitter == null)
        {
            return;
        }
        // Stops the emitter before its object goes back to the factory.
        ysEmitter.Dispose();
        GameFactory.Instance.DestroySkillEmitter(GameFactory.SkillEmitterType.Co005y, ysEmitter.gameObject);
    }


    // -------------------------------------------------------------------------
    /**
		 * スキルホーミングを行う時に貯めたストックを削除する
		 */
    // -------------------------------------------------------------------------
    private void DisposeHomingStacks()
    {
        // The count is read once before the loop and one emitter is popped per step, so the stack
        // ends empty with every emitter disposed.
        if (homingSpriteAndSeAssetStack != null)
        {
            for (int i = homingSpriteAndSeAssetStack.Count - 1; i >= 0; i--)    // スタックの先頭は最新なので、先入れ後出しにする
            {
                homingSpriteAndSeAssetStack.Pop().Dispose();
            }
        }
    }

    // -------------------------------------------------------------------------
    /**
     * スキルホーミングを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayHomingEffect(int nShot, int assetId, GameUtility.Attr attr, UnitController targetUnit, bool isMeleeSkill, HomingController.AddInfo addInfo = null)
    {
        // Resetting the hit counter makes CB_HomingHit's delay steps start from zero for the new
        // volley.
        nHomingHit = 0;

        // 横移動(1.5カラム分)
        float reachX = Mathf.Abs(Vector3.Distance(
						  fieldRoot.FiledDefaultPos[0, 1], fieldRoot.FiledDefaultPos[0, 0])) * 1.5f;

        // 縦移動(フィールド対角の1.5倍)
        float reachY = Mathf.Abs(Vector3.Distance(
						  fieldRoot.FiledDefaultPos[GamePlayManager.F_COL - 1, GamePlayManager.F_ROW - 1], fieldRoot.FiledDefaultPos[0, 0])) * 1.5f;

        // reachX is 1.5 times the spacing of the first two field positions, and reachY is 1.5
        // times the distance from the first to the last field position. Both go to SetupAndGo with
        // the shot count, the attribute cast to HomingType, the asset id, the shooter, the target
        // and depth layer1 - 1.
        HomingEmitter he = new HomingEmitter();
        if (he != null)
        {
            if (addInfo != null)
            {
                addInfo.fieldRoot = fieldRoot;
            }
            GameObject effectObject = he.SetupAndGo(unitRoot, reachX, reachY, nShot, (HomingType)attr, assetId, this, targetUnit, layer1 - 1, isMeleeSkill, addInfo);
            if (effectObject != null)
            {
                // Only emitters that produced an effect object are stacked, so DisposeHomingStacks
                // disposes just those.
                homingSpriteAndSeAssetStack.Push(he);   // このスキルで発生させたホーミングはこの Stack に積んで管理する
            }
        }
    }

    // -------------------------------------------------------------------------
    /**
     * スキルホーミングがヒットしたとき爆発エフェクトを出す
     */
    // -------------------------------------------------------------------------
    public void CB_HomingHit(GameUtility.Attr attr)
    {
        // ２回以降のヒットエフェクトは数のほかにえっぐさを出す為0.05秒ディレイを入れる
        StartCoroutine(PlayHomingHitEffect(attr, 0.05f * (nHomingHit / 5), (nHomingHit % 2) == 0));
        // The counter rises per hit and PlayHomingHitEffect lowers it after its effect plays, so
        // it counts hits still waiting. The delay is 0.05 s per five waiting hits by integer
        // division: counts 0–4 play at once, 5 waits 0.05 s and 10 waits 0.1 s. The even/odd count
        // alternates the background flag.
        nHomingHit++;
    }
    private IEnumerator PlayHomingHitEffect(GameUtility.Attr attr, float delayTime, bool withBgEff = false)
    {
        yield return new WaitForSeconds(delayTime);
        // The attack effect faces left or right by atkEffectLeft. The background effect is created
        // only when withBgEff is false.
        GameObject obj = GameFactory.Instance.CreateAtkEffect(attr, atkEffectLeft ? GameUtility.Dir.Left : GameUtility.Dir.Right);
        GameObject objBg = (withBgEff ? null : GameFactory.Instance.CreateAtkBgEffect(attr));

        // Each hit lands at a random offset below 48 units from the unit's center, at a
        // whole-degree angle from 0 to 358. The hit sound plays once per call.
        int dir = UnityEngine.Random.Range(0, 359);
        int dist = UnityEngine.Random.Range(0, 48);
        Vector2 addPos = new Vector2(Mathf.Cos(Mathf.Deg2Rad * dir) * dist, Mathf.Sin(Mathf.Deg2Rad * dir) * dist);

        SoundManager.Instance.PlayOneShot(GameFactory.Instance.GetStaticSe(StaticSE.HomingHit));

        if (obj != null)
        {
            PlayEffect(obj, addPos, 0, layer1);
        }
        if (objBg != null)
        {
            PlayEffect(objBg, addPos, 0, layer1);
        }
        nHomingHit--;
    }

    // -------------------------------------------------------------------------
    /**
     * 移動＆攻撃中表示を表示する
     */
    // -------------------------------------------------------------------------
    public void ShowMovingAttackingEff(int rot)
    {
        // Any existing marker is removed first, so only one exists at a time.
        HideMovingAttackingEff();

        skillMovingAtkObject = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.MovingAttack);
        if (skillMovingAtkObject != null)
        {
            tk2dCustomSprite sprite = skillMovingAtkObject.GetComponent<tk2dCustomSprite>();
            if (sprite != null)
            {
                // The marker sits under Parts at depth -200, is turned rot degrees about Z, and is
                // scaled 2.5 for large units and 1.3 otherwise.
                skillMovingAtkObject.transform.parent = Parts.transform;
                skillMovingAtkObject.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
                skillMovingAtkObject.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rot));

                skillMovingAtkObject.SetActive(true);

                float scale = UnityUtility.isLarge(Size) ? 2.5f : 1.3f;       // 大型なら大きくする
                sprite.scale = new Vector3(scale, scale, scale);
            }
            else
            {
                // Without a tk2dCustomSprite, the marker is sent back to the factory right away.
                HideMovingAttackingEff();
            }
        }
    }

    // -------------------------------------------------------------------------
    /**
     * 移動＆攻撃中表示を非表示にする
     */
    // -------------------------------------------------------------------------
    public void HideMovingAttackingEff()
    {
        // Returns the marker to the factory and clears the field, so further calls do nothing.
        if (skillMovingAtkObject != null)
        {
            GameFactory.Instance.DestroySpriteEffect(skillMovingAtkObject, SpriteEffectType.MovingAttack);
            skillMovingAtkObject = null;
        }
    }

    // -------------------------------------------------------------------------
    /**
     * 無効バフスキルのプレエフェクトを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayIgnoreBuffSkillPreEffect()
    {
        // Same pattern as the party pre-effect, at the sprite root's origin.
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.IgnoreBuffCrash);
        effect.transform.parent = SpriteRoot.transform;
        effect.transform.localPosition = new Vector3(0.0f, 0.0f, layer1);

        EffectController ctrl = effect.GetComponent<EffectController>();
        ctrl.Play();
    }

    // -------------------------------------------------------------------------
    /**
     * 無効バフスキルのプレエフェクトを再生する
     */
    // -------------------------------------------------------------------------
    public IEnumerator PlayIgnoreBuffSkillPreEffectDelay(float delayTime)
    {
        // Runs only when started with StartCoroutine, and plays the effect after delayTime
        // seconds.
        yield return new WaitForSeconds(delayTime);
        PlayIgnoreBuffSkillPreEffect();
    }

    // -------------------------------------------------------------------------
    /**
     * 削除、無効エフェクトを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayReliefPenetrationEffect()
    {
        // Same creation and placement as the ignore-buff pre-effect, with the relief-penetration
        // effect.
        GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.ReliefPenetration);
        effect.transform.parent = SpriteRoot.transform;
        effect.transform.localPosition = new Vector3(0.0f, 0.0f, layer1);

        EffectController ctrl = effect.GetComponent<EffectController>();
        ctrl.Play();
    }

    // -------------------------------------------------------------------------
    /**
     * 削除、無効エフェクトを再生する
     */
    // -------------------------------------------------------------------------
    public IEnumerator PlayReliefPenetrationDelay(float delayTime)
    {
        // Runs only when started with StartCoroutine; the effect plays after delayTime seconds.
        yield return new WaitForSeconds(delayTime);
        PlayReliefPenetrationEffect();
    }


    // -------------------------------------------------------------------------
    /**
     * 大型スキルモーションを再生する
     */
    // -------------------------------------------------------------------------
    public void PlayLargeSkillAnimation()
    {
        // No-argument overload so Invoke by name can start the large animation with effects on.
        PlayLargeSkillAnimation(true);
    }
    public void PlayLargeSkillAnimation(bool onEffect)
    {
        // Same as PlaySkillAnimation, except that the plain skill effect always plays when
        // allowed, with no chain-plus choice and no standby sound.
        isBitMoveStartTiming = false;
        unitSpriteAnimation.Play(model.SkillAnimName);
        unitSpriteAnimation.PushAnim(model.IdleAnimName);
        if (onEffect && (Model.Eff & 2) == 0)
        {
            PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.Skill), Vector2.zero, 0, layer1);
        }
    }
}
