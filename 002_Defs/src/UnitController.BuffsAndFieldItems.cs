/*
 * Applies and ticks a unit's status effects, manages the single field item a unit may hold,
 * positions effects and texts over the unit, and handles friend buffs, awakening adjacency and the
 * counter damage multiplier. Buff state lives in buffHelper, where the value, turn count and two
 * spare option slots per type drive the curse, sleep and skill-stop logic. On the unit's own turn,
 * UpdateBuff raises the elapsed counters that GetCurseDmg and RemoveSkillTurnStop read, and
 * DecBuff counts turns down and then rolls sleep and skill-stop recovery. Field items flow from
 * GetFieldItem to each recipient through AttachFieldItem or a skill-turn method, and
 * FieldItemFinish later tears them down through RemoveFieldItem.
 */
using Firebase.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット
/// </summary>
public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    #region [【状態異常】呪]
    /// <summary>
    /// Curse damage grows linearly from the stored base value toward base times CurseMaxRate/100 as
    /// the elapsed turn count rises to CurseMaxTurn-1. For example, base 1000, rate 2000 and max
    /// turn 3 give maxTurn 2 and a top of 20000, so turn 0 deals 1000, turn 1 deals 10500, and turn
    /// 2 or later deals 20000. Without a curse the result is 0.
    /// </summary>
    private Dmg GetCurseDmg()
    {
        Dmg dmg = new Dmg(0);
        if (HasBuff(BuffType.Curse))
        {
            // The option slot holds the elapsed turn count, which UpdateBuff raises on each of the
            // unit's own turns.
            int turn = buffHelper.GetOpt<int>(BuffType.Curse);
            // The base value is the one stored by AttachCurse, which is this unit's AtkWithLSkill
            // cast to int.
            int curseNormalAttack = buffHelper.GetValue<int>(BuffType.Curse);
            // CurseMaxRate is a percentage multiplier on the base, and the cast truncates toward
            // zero.
            int curseReturnAttack = (int)(curseNormalAttack * (Model.CurseMaxRate / 100f));
            int maxTurn = Model.CurseMaxTurn - 1;
            // The floor of 1 keeps the division below from dividing by zero when CurseMaxTurn is 2
            // or less.
            if (maxTurn <= 1)
            {
                maxTurn = 1;
            }
            // Clamping keeps the damage from going past the top value once the curse outlasts the
            // ramp.
            if (turn > maxTurn)
            {
                turn = maxTurn;
            }
            // This is linear interpolation between the base and the top value, by the fraction
            // turn/maxTurn.
            dmg = new Dmg(((double)turn / maxTurn) * (curseReturnAttack - curseNormalAttack) + curseNormalAttack);
        }
        return dmg;
    }

    /// <summary>
    /// Steps run in order: seal check, attach effect by the caster's attribute, resist check, then
    /// either a turn extension or a fresh attach that also resets the model's curse rate and ramp
    /// length.
    /// </summary>
    public void AttachCurse(int unitId, int skillId, int turn, int maxRate, int maxTurn, int abilityCurseLv, GameUtility.Attr curseUserAttr)
    {
        // When CheckSeal fails, nothing happens at all, not even the visual effect.
        if (!CheckSeal(BuffType.Curse))
        {
            return;
        }

        bool isSetCurse = false;
        // Only the five listed attributes have an attach effect, and any other attribute plays
        // none.
        switch (curseUserAttr)
        {
            case GameUtility.Attr.Fire:
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CurseAttachedFire), Vector2.zero, 0, layer1);
                break;
            case GameUtility.Attr.Water:
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CurseAttachedWater), Vector2.zero, 0, layer1);
                break;
            case GameUtility.Attr.Wood:
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CurseAttachedWood), Vector2.zero, 0, layer1);
                break;
            case GameUtility.Attr.Holy:
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CurseAttachedHoly), Vector2.zero, 0, layer1);
                break;
            case GameUtility.Attr.Dark:
                PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.CurseAttachedDark), Vector2.zero, 0, layer1);
                break;
        }

        // The resist check comes after the effect, so a resisted curse still shows its attach
        // visual.
        if (BootHyperRegist(hpRecoveryAtkUpEffectTime))
        {
            return;
        }

        if (HasBuff(BuffType.Curse))
        {
            // A caster with a curse ability level only lengthens an existing curse. The stored
            // rate, ramp length and elapsed count stay as they are, so the damage ramp keeps
            // going.
            if (0 < abilityCurseLv)
            {
                buffHelper.AddCurseTurn(turn);
                RefreshBuffIcon();
                return;
            }
            else
            {
                isSetCurse = true;
            }
        }
        else
        {
            isSetCurse = true;
        }

        // setting curse model
        if (isSetCurse)
        {
            // These model fields are shared by every curse on this unit and are read by
            // GetCurseDmg on each tick.
            Model.CurseMaxRate = maxRate;
            Model.CurseMaxTurn = maxTurn;
        }

        buffHelper.Attach(unitId, skillId, BuffType.Curse, (int)AtkWithLSkill.Val, turn, 0, (int)curseUserAttr);
        RefreshBuffIcon();
    }

    /// <summary>
    /// Levels 1 to 3 each give 2 turns, and any other level, including 0 for no ability, gives 0.
    /// </summary>
    private int GetCurseCounterAbilityTurn(int curseLv)
    {
        switch (curseLv)
        {
            case 1:
            case 2:
            case 3:
                return 2;
            default:
                return 0;
        }

    }

    public int CurseCounterAbilityTurn
    {
        get
        {
            return GetCurseCounterAbilityTurn(CurseCounterAbilityLv);
        }
    }

    /// <summary>
    /// The levels are checked from highest to lowest. Every enabled level gives 2000, and 0 means
    /// the ability is absent.
    /// </summary>
    public int CurseCounterAbilityMaxRate
    {
        get
        {
            if (abilityHelper.IsEnable(Ability.CurseAttack3))
            {
                return 2000;
            }
            else if (abilityHelper.IsEnable(Ability.CurseAttack2))
            {
                return 2000;
            }
            else if (abilityHelper.IsEnable(Ability.CurseAttack1))
            {
                return 2000;
            }
            return 0;
        }
    }

    /// <summary>
    /// Every enabled curse ability level gives a ramp of 3 turns, and no ability gives 0.
    /// </summary>
    public int CurseCounterAbilityMaxTurn
    {
        get
        {
            if (abilityHelper.IsEnable(Ability.CurseAttack3))
            {
                return 3;
            }
            else if (abilityHelper.IsEnable(Ability.CurseAttack2))
            {
                return 3;
            }
            else if (abilityHelper.IsEnable(Ability.CurseAttack1))
            {
                return 3;
            }
            return 0;
        }
    }

    /// <summary>
    /// The highest enabled level wins when more than one is enabled.
    /// </summary>
    public int CurseCounterAbilityLv
    {
        get
        {
            if (abilityHelper.IsEnable(Ability.CurseAttack3)) // LV3
            {
                return 3;
            }
            else if (abilityHelper.IsEnable(Ability.CurseAttack2)) // LV2
            {
                return 2;
            }
            else if (abilityHelper.IsEnable(Ability.CurseAttack1)) // LV1
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Each level reads its turn count from master data, the highest enabled level takes priority,
    /// and 0 means no ability.
    /// </summary>
    public int HpRcvLimitDownCounterAbilityTurn
    {
        get
        {
            if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter3)) // LV3
            {
                return MasterManager.Instance.HpRcvLimitDownCntrTurnLv3;
            }
            else if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter2)) // LV2
            {
                return MasterManager.Instance.HpRcvLimitDownCntrTurnLv2;
            }
            else if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter1)) // LV1
            {
                return MasterManager.Instance.HpRcvLimitDownCntrTurnLv1;
            }
            return 0;
        }
    }

    /// <summary>
    /// This has the same level priority as the turn getter, but reads the type from master data.
    /// </summary>
    public int HpRcvLimitDownCounterAbilityType
    {
        get
        {
            if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter3)) // LV3
            {
                return MasterManager.Instance.HpRcvLimitDownCntrTypeLv3;
            }
            else if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter2)) // LV2
            {
                return MasterManager.Instance.HpRcvLimitDownCntrTypeLv2;
            }
            else if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter1)) // LV1
            {
                return MasterManager.Instance.HpRcvLimitDownCntrTypeLv1;
            }
            return 0;
        }
    }

    /// <summary>
    /// This has the same level priority as the turn getter, but reads the value from master data.
    /// </summary>
    public int HpRcvLimitDownCounterAbilityVal
    {
        get
        {
            if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter3)) // LV3
            {
                return MasterManager.Instance.HpRcvLimitDownCntrValLv3;
            }
            else if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter2)) // LV2
            {
                return MasterManager.Instance.HpRcvLimitDownCntrValLv2;
            }
            else if (abilityHelper.IsEnable(Ability.HpRcvLimitDownCounter1)) // LV1
            {
                return MasterManager.Instance.HpRcvLimitDownCntrValLv1;
            }
            return 0;
        }
    }
    #endregion


    /// <summary>
    /// 時間差で実行
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    IEnumerator BuffTurnAction(BuffType type, float delayTime)
    {
        // The tick waits first, so a curse's damage is worked out when it fires, from the elapsed
        // count at that moment. Any other buff type yields nothing.
        yield return new WaitForSeconds(delayTime);

        if (type == BuffType.Curse)
        {
            // The curse tick goes through the soul-adding receive path with the curse attribute.
            ReceiveAttackCurse_AddSoul(GetCurseDmg(), GameUtility.DamageType.Val, 1, GameUtility.AttackType.Curse, GameUtility.MoveDir.None, GetCurseAttr());
        }
        else if (type == BuffType.Poison) // 毒
        {
            // Poison deals its stored value as flat damage.
            ReceiveAttack(new Dmg(buffHelper.GetValue<int>(type)), GameUtility.DamageType.Val, GameUtility.AttackType.Buff, GameUtility.MoveDir.None, false);
        }
        else if (type == BuffType.RegeneA) // 再生
        {
            // RegeneA heals its stored value as flat HP.
            ReceiveRecovery(new Dmg(buffHelper.GetValue<int>(type)), GameUtility.DamageType.Val, false, true, -1, true);
        }
        else if (type == BuffType.RegeneB) // 再生(hp%)
        {
            // RegeneB heals its stored value as a percentage of max HP.
            ReceiveRecovery(new Dmg(buffHelper.GetValue<int>(type)), GameUtility.DamageType.MaxHpPercent, false, true, -1, true);
        }
    }

    void DecBuff()
    {
        // The block state is read before decrementing, because Dec can end the block, and the
        // gauge must then be hidden.
        var isBlocking = HasBuff(BuffType.Block);

        buffHelper.Dec();
        // This only does anything on this unit's own side's turn.
        DecSpecialBuff();
        RefreshBuffIcon();
        SetAttackArrow(true);

        if(isBlocking)
        {
            CheckAndHideBlockGauge();
        }
    }

    /// <summary>
    /// Each buff type with a nonzero count is shortened by the given turns when it is sealed, or
    /// when it is active and named in the list.
    /// </summary>
    public void DecDebuff(List<BuffType> listBuff, int turn)
    {
        for (int i = 0; i < (int)BuffType.End; i++)
        {
            BuffType type = (BuffType)i;
            // A type with no count is skipped, so it is never decremented below what it holds.
            if (0 >= buffHelper.StatusCnt[i])
            {
                continue;
            }

            if (HasSeal(type) || (HasBuff(type) && listBuff.Contains(type)))
            {
                buffHelper.Dec(type, turn);
            }
        }

        RefreshBuffIcon();
        SetAttackArrow(true);
        // The block gauge is checked on every call, because a listed Block may have just expired.
        CheckAndHideBlockGauge();
    }

    /// <summary>
    /// This uses the same test as DecDebuff, but per shown icon, and gathers the turn-decrease
    /// effects it spawns. It reads StatusCnt as it stands, so calling it before or after DecDebuff
    /// changes which icons still qualify.
    /// </summary>
    public void ShowDecDebuffEffect(List<BuffType> listBuff, List<EffectController> listDebuffDecEffects)
    {
        for (int i = 0; i < buffIconArray.Count; ++i)
        {
            var unitStatusIconController = buffIconArray[i].GetComponent<UnitStatusIconController>();
            if (unitStatusIconController == null)
            {
                continue;
            }

            var type = unitStatusIconController.Type;
            if (0 >= buffHelper.StatusCnt[(int)type])
            {
                continue;
            }

            if (HasSeal(type) || (HasBuff(type) && listBuff.Contains(type)))
            {
                var effect = CreateDecBuffEffect(buffIconArray[i]);
                if (effect != null)
                {
                    listDebuffDecEffects.Add(effect);
                }
            }
        }
    }

    /// <summary>
    /// The effect is parented to the icon, nudged forward on z and scaled against the row count;
    /// when F_ROW is 4, the scale is 1. An object without an EffectController is destroyed, and
    /// null is returned.
    /// </summary>
    EffectController CreateDecBuffEffect(GameObject parent)
    {
        GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.DebuffTurnDec);
        if (effectObj != null)
        {
            EffectController ec = effectObj.GetComponent<EffectController>();
            if (ec != null)
            {
                effectObj.transform.SetParent(parent.transform);
                effectObj.transform.localPosition = new Vector3(0, 0, -10);

                float buffScale = 4.0f / GamePlayManager.F_ROW;
                effectObj.transform.localScale = new Vector3(buffScale, buffScale, buffScale);

                ec.Play();

                return ec;
            }

            GameFactory.Instance.DestroyEffect(effectObj);
            effectObj = null;
        }

        return null;
    }


    /// <summary>
    /// The recovery chance comes from master data, keyed by the elapsed counter that UpdateBuff
    /// raises, and a roll below that chance removes the stop.
    /// </summary>
    void RemoveSkillTurnStop()
    {
        if(HasBuff(BuffType.SkillTurnStop))
        {
            var initTurn = buffHelper.GetOpt<int>(BuffType.SkillTurnStop);
            var prob = MasterManager.Instance.SkillTurnStopRecoverProb(initTurn);

            if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < prob)
            {
                buffHelper.Detach(BuffType.SkillTurnStop);
            }
        }
    }

    /// <summary>
    /// With needCheckRemoveFlag set, the roll only happens when the removal flag in option slot 2
    /// is on. The flag is then cleared whether or not the unit wakes. Units that are dead or in the
    /// grave are left alone.
    /// </summary>
    public void RemoveSleep(bool needCheckRemoveFlag)
    {
        if (!IsSleep || Dead || Grave)
        {
            return;
        }

        if (needCheckRemoveFlag && buffHelper.GetOpt2<int>(BuffType.Sleep) == 0)
        {
            return;
        }

        // スリープ継続復帰確率
        var turn = buffHelper.GetOpt<int>(BuffType.Sleep);
        // The chance is keyed by the count that DecSpecialBuff raises just before calling this
        // with false.
        var prob = MasterManager.Instance.SleepRecoverProb(turn);
        if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < prob)
        {
            buffHelper.Detach(BuffType.Sleep);   // スリープ復帰
            RefreshBuffIcon();
            SetAttackArrow(true);
        }

        // スリープ解除フラグは復帰確率演算に関係なく必ず0にする
        if (needCheckRemoveFlag)
        {
            SetSleepRemoveFlag(false);
        }
    }

    /// <summary>
    /// This wakes the unit with no roll and clears the removal flag, but it does not refresh icons
    /// or arrows.
    /// </summary>
    private void ForceRemoveSleep()
    {
        if (IsSleep && !Dead && !Grave)
        {
            // 確率なしでのスリープ復帰
            buffHelper.Detach(BuffType.Sleep);
            // スリープ解除フラグを0にする
            SetSleepRemoveFlag(false);
        }
    }

    public void SetSleepRemoveFlag(bool flag)
    {
        // Option slot 2 holds 1 or 0. Setting the flag also registers this unit's Uid with
        // unitRoot, and clearing it does not unregister it.
        buffHelper.SetOpt2(BuffType.Sleep, flag ? 1 : 0);
        if (flag)
        {
            unitRoot.AddRemoveSleepUid(Uid);
        }
    }

    /// <summary>
    /// This only runs on this unit's own side's turn. The skill stop rolls first, then the sleep
    /// count is raised before the sleep roll, so the roll sees the updated count.
    /// </summary>
    void DecSpecialBuff()
    {
        if (GamePlayManager.Instance.CurrentTurn != Stand)
        {
            return;
        }

        RemoveSkillTurnStop();

        buffHelper.IncOpt(BuffType.Sleep);
        RemoveSleep(false);
    }

    /// <summary>
    /// On the unit's own side's turn, this raises the elapsed counters that drive the curse damage
    /// ramp and the skill-stop recovery chance.
    /// </summary>
    void UpdateBuff()
    {
        if (GamePlayManager.Instance.CurrentTurn != Stand)
        {
            return;
        }

        if (HasBuff(BuffType.Curse))
        {
            buffHelper.IncOpt(BuffType.Curse);
        }

        if (HasBuff(BuffType.SkillTurnStop))
        {
            buffHelper.IncOpt(BuffType.SkillTurnStop);
        }
    }


    /// <summary>
    /// Only Count-pattern items are spent here, and a missing item or one of another pattern is
    /// ignored.
    /// </summary>
    public void DecCountFieldItem()
    {
        if (FieldItem == null || FieldItem.Pattern != FieldItemPattern.Count)
        {
            return;
        }

        FieldItem.DecTerm();
    }

    /// <summary>
    /// This is the turn-based counterpart, and it spends only Turn-pattern items.
    /// </summary>
    void DecTurnFieldItem()
    {
        if (FieldItem == null || FieldItem.Pattern != FieldItemPattern.Turn)
        {
            return;
        }

        FieldItem.DecTerm();
    }


    /// <summary>
    /// The result is the unit's position plus its Root offset, scaled by the unit's scale. For a
    /// large unit, indexes 1 to 4 give the centres of its top-left, top-right, bottom-left and
    /// bottom-right cells, half a cell-plus-gap away from the middle.
    /// </summary>
    public Vector3 GetLocalPosition(int index = 0)
    {
        var pos = gameObject.transform.localPosition + Vector3.Scale(Root.transform.localPosition, gameObject.transform.localScale);
        // Normal-size units and index 0 always use the centre, and an index outside 1 to 4 also
        // falls back to the centre.
        if (UnityUtility.isNormal(Size) || index == 0)
        {
            return pos;
        }

        var len = (GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET) / 2;
        switch (index)
        {
            case 1: return new Vector3(pos.x - len, pos.y + len, pos.z);
            case 2: return new Vector3(pos.x + len, pos.y + len, pos.z);
            case 3: return new Vector3(pos.x - len, pos.y - len, pos.z);
            case 4: return new Vector3(pos.x + len, pos.y - len, pos.z);
        }
        return pos;
    }


    /// <summary>
    /// Without root, the effect is placed at the index cell plus addPos, with z set to layer. With
    /// root, it is parented and its z is offset so that root z plus local z equals layer. A null
    /// object is ignored.
    /// </summary>
    public void PlayEffect(GameObject obj, Vector2 addPos, int index, float layer, GameObject root = null)
    {
        if (obj == null)
        {
            return;
        }
        if (root == null)
        {
            var p = GetLocalPosition(index);
            obj.transform.localPosition = new Vector3(p.x + addPos.x, p.y + addPos.y, layer);
        }
        else
        {
            obj.transform.parent = root.transform;
            obj.transform.localPosition = new Vector3(addPos.x, addPos.y, layer - root.transform.localPosition.z);
        }
        EffectController ec = obj.GetComponent<EffectController>();
        ec.Play();
    }

    /// <summary>
    /// This creates the effect only after the delay, so nothing exists while waiting.
    /// </summary>
    IEnumerator PlayEffectAfterDelay(float delayTime, GameEffect effectType, Vector2 addPos, int index, float layer, GameObject root = null)
    {
        yield return new WaitForSeconds(delayTime);
        PlayEffect(GameFactory.Instance.CreateEffect(effectType), addPos, index, layer, root);
        yield break;
    }

    /// <summary>
    /// The placement matches PlayEffect, but NaN offsets become 0 first and nothing is played.
    /// </summary>
    public void SetText(GameObject obj, Vector2 addPos, int index, float layer, GameObject root = null)
    {
        if (obj == null)
        {
            return;
        }

        if (float.IsNaN(addPos.x))
        {
            addPos.x = 0f;
        }

        if (float.IsNaN(addPos.y))
        {
            addPos.y = 0f;
        }

        if (root == null)
        {
            var p = GetLocalPosition(index);
            obj.transform.localPosition = new Vector3(p.x + addPos.x, p.y + addPos.y, layer);
        }
        else
        {
            obj.transform.parent = root.transform;
            obj.transform.localPosition = new Vector3(addPos.x, addPos.y, layer - root.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Only the first callback is kept, and while one is stored, later calls are ignored.
    /// </summary>
    public void Remove(Action<int> cb)
    {
        if (whenRemove != null)
        {
            return;
        }

        whenRemove = cb;
    }

    #region [効果]移動before
    public bool HasFieldItem()
    {
        return FieldItem != null;
    }

    /// <summary>
    /// A saved id below 1 means there is no item to restore. The item comes back with its remaining
    /// term and its movement state right away, with no pickup effect or text.
    /// </summary>
    public void ResumeFieldItem()
    {
        var resumeFieldItemId = Model.resumeFieldItemId;
        if (resumeFieldItemId < 1)
        {
            return;
        }
        SetFieldItem(resumeFieldItemId, Model.resumeFieldItemSubTarget);
        FieldItem.SetTurn(Model.resumeFieldItemRestTerm);
        ShowFieldItem();
    }
    /// <summary>
    /// An id of 0 is ignored. Recovery items heal each recipient, skill-turn items speed up each
    /// recipient's skill, and all other items are attached. Yell points go only to the player side.
    /// </summary>
    public void GetFieldItem(int id)
    {
        if (id == 0)
        {
            return;
        }

        var fieldItem = MasterManager.Instance.GetFieldItem(id);

        //距離条件対応を考慮した第一の対象ユニットリスト
        List<UnitController> recipients = null;

        if (HasAbility(Ability.FItemALL))
        {
            // With FItemALL, every unit on the picker's side receives the item, and otherwise only
            // the picker does.
            recipients = (UnityUtility.isPlayer(Stand)) ? this.unitRoot.GetPlayerUnits(false, false) : this.unitRoot.GetEnemyUnits(false, false);
        }
        else
        {
            recipients = new List<UnitController>(1);
            recipients.Add(this);
        }

        if (fieldItem.aim == FieldItemAim.Recovery)
        {
            var type = GameUtility.DamageType.Val;
            // Value items heal flat HP, and Percent and any unknown type heal by max HP
            // percentage.
            switch ((FieldItemUseType)fieldItem.type)
            {
                case FieldItemUseType.Value:
                    type = GameUtility.DamageType.Val;
                    break;
                case FieldItemUseType.Percent:
                default:
                    type = GameUtility.DamageType.MaxHpPercent;
                    break;
            }

            for (int i = 0; i < recipients.Count; i++)
            {
                var unit = recipients[i];

                var val = fieldItem.val;
                var reciveType = type;
                // Large units always heal a flat amount with val 1, whatever the item's own value
                // and type.
                if (UnityUtility.isLarge(unit.Size))
                {
                    // サイズが大のとき、割合回復はすっごい値になるので強制的に値回復にする
                    reciveType = GameUtility.DamageType.Val;
                    // サイズが大のとき、値回復100%は１のパネル数分の回復になるので、ここで数を揃える。
                    val = 1;
                }
                // The heal amount is worked out by unitRoot from the value and the picker's side,
                // once per recipient.
                var pt = unitRoot.GetHeartRecoveryPoint(val, Stand);

                unit.ReceiveRecovery(pt, reciveType, true, true, (int)fieldItem.aim, true);
            }
        }
        else if (fieldItem.aim == FieldItemAim.SkillTurn)
        {
            SoundManager.Instance.PlayOneShot(fieldItemGetSE);

            for (int i = 0; i < recipients.Count; i++)
            {
                var unit = recipients[i];

                var val = fieldItem.val;
                // Any recipient other than the picker counts as a sub target and gets a third of
                // the percentage.
                unit.GetFieldItem4SkillTurnPercent(id, Uid != unit.Uid, val);
            }
        }
        else
        {
            SoundManager.Instance.PlayOneShot(fieldItemGetSE);

            for (int i = 0; i < recipients.Count; i++)
            {
                var unit = recipients[i];
                // A recipient already holding an item skips it inside AttachFieldItem.
                unit.AttachFieldItem(id, Uid != unit.Uid);
            }
        }

        if (UnityUtility.isPlayer(Stand))
        {
            GamePlayManager.Instance.YellGainPoint(MpUtility.YellGainType.ItemGet);
        }
    }

    /// <summary>
    /// 効果アイコンを表示する
    /// </summary>
    public void ShowGetFieldItemText(int id, bool subTarget = false, int val1 = 0, int val2 = 0)
    {
        // The text is placed at the centre of TopEffectRoot. val1 and val2 carry the skill points
        // before and after for the skill-turn items.
        GameObject go = GameFactory.Instance.CreateGameText(GameText.GetFItem, 0);
        go.transform.parent = TopEffectRoot.transform;
        go.transform.localPosition = Vector3.zero;
        GetFieldItemTextController gftc = go.GetComponent<GetFieldItemTextController>();
        gftc.Show(id, subTarget, val1, val2);
    }

    /// <summary>
    /// A unit holds at most one item, so a second attach is ignored. The movement effect is applied
    /// 0.2 seconds later through Invoke by method name, so renaming ShowFieldItem breaks it
    /// silently.
    /// </summary>
    public void AttachFieldItem(int id, bool subTarget)
    {
        if (FieldItem != null)
        {
            return;
        }

        ShowGetFieldItemText(id, subTarget, 0, 0);

        SetFieldItem(id, subTarget);

        PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.GetFieldItem), Vector2.zero, 0, layer1);
        Invoke("ShowFieldItem", .2f);
    }

    /// <summary>
    /// The item object goes under fieldItemRoot and reports its end through FieldItemFinish. It is
    /// also registered with the display controller.
    /// </summary>
    void SetFieldItem(int id, bool subTarget)
    {
        if (FieldItem != null)
        {
            return;
        }

        GameObject fieldItemObj = GameFactory.Instance.CreateFieldItem4Unit(id, subTarget, 0);
        fieldItemObj.transform.parent = fieldItemRoot.transform;
        fieldItemObj.transform.localPosition = Vector3.zero;
        FieldItemUnitController fieldItem = fieldItemObj.GetComponent<FieldItemUnitController>();
        fieldItem.AttachReceiver(FieldItemFinish);
        FieldItem = fieldItem;
        RegisterFieldItemUnitShow(fieldItem);
    }

    void ShowFieldItem()
    {
        // Mov items turn on DopeRge, and the arrows are redrawn only when they are currently
        // shown.
        if (FieldItem.Aim == FieldItemAim.Mov)
        {
            DopeRge = true;
            if (showAttackArrow)
            {
                SetAttackArrow(true);
            }
        }
    }

    public void FieldItemFinish(FieldItemUnitController item)
    {
        RemoveFieldItem();
    }

    /// <summary>
    /// This reverses ShowFieldItem's movement flag, unregisters the display and destroys the
    /// object. Clearing FieldItem lets a new item attach.
    /// </summary>
    void RemoveFieldItem()
    {
        if (FieldItem == null)
        {
            return;
        }

        if (FieldItem.Aim == FieldItemAim.Mov)
        {
            DopeRge = false;
            if (showAttackArrow)
            {
                SetAttackArrow(true);
            }
        }

        UnregisterFieldItemUnitShow(FieldItem);

        GameFactory.Instance.DestroyFieldItem4Unit(FieldItem.gameObject);
        FieldItem = null;
    }

    public void RegisterFieldItemUnitShow(FieldItemUnitController item)
    {
        // Without a display controller, registering, unregistering and showing do nothing.
        if (fiuShowCtrl != null)
        {
            fiuShowCtrl.RegisterFieldItemUnit(item);
        }
    }

    public void UnregisterFieldItemUnitShow(FieldItemUnitController item)
    {
        if (fiuShowCtrl != null)
        {
            fiuShowCtrl.UnregisterFieldItemUnit(item);
        }
    }

    public void ShowFieldItemUnit(bool showFlag)
    {
        if (fiuShowCtrl != null)
        {
            fiuShowCtrl.Show(showFlag);
        }
    }

    // フィールドアイテム取得
    public void GetFieldItem4SkillTurnPercent(int id, bool subTarget, int percent)
    {
        PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.GetFieldItem), Vector2.zero, 0, layer1);

        if (subTarget)
        {
            percent = percent / 3;
        }
        float subPer = (float)percent / 100;
        int dP = (int)(SkillTurn * subPer);

        if (dP < 1)
        {
            dP = 1;
        }

        // The floor at 0 only affects the displayed after value, and the real subtraction happens
        // later in PlayEffectSkillTurn.
        int subMax = SkillPoint - dP;

        if (subMax < 0)
        {
            subMax = 0;
        }

        ShowGetFieldItemText(id, subTarget, SkillPoint, subMax);

        // The skill points drop 0.2 seconds later, after the pickup effect has started.
        StartCoroutine(PlayEffectSkillTurn(dP, .2f));
    }

    /// <summary>
    /// Sub targets scale the flat value by subTargetRate and round to the nearest int; for example,
    /// 3 at 0.5 rounds 1.5 to 2. The cut is at least 1.
    /// </summary>
    public void GetFieldItem4SkillTurnVal(int id, bool subTarget, int val, float subTargetRate = 1f)
    {
        PlayEffect(GameFactory.Instance.CreateEffect(GameEffect.GetFieldItem), Vector2.zero, 0, layer1);

        if (subTarget)
        {
            val = Mathf.RoundToInt(val * subTargetRate);
        }
        int dP = val;

        if (dP < 1)
        {
            dP = 1;
        }

        int subMax = SkillPoint - dP;

        if (subMax < 0)
        {
            subMax = 0;
        }

        ShowGetFieldItemText(id, subTarget, SkillPoint, subMax);

        StartCoroutine(PlayEffectSkillTurn(dP, .2f));
    }

    /// <summary>
    /// This is the only place these pickup methods change SkillPoint, and it runs after the delay.
    /// </summary>
    IEnumerator PlayEffectSkillTurn(int dP, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        SkillPoint -= dP;
    }
    #endregion

    #region 攻撃矢印
    /// <summary>
    /// 攻撃矢印移動割合を設定
    /// </summary>
    /// <param name="col"></param>
    /// <param name="row"></param>
    /// <param name="t"></param>
    public void SetRatio(int col, int row, float t)
    {
        // Arrow slots are indexed [col, row] on a 3 by 3 grid, and an empty slot has no arrow to
        // update.
        if (attackArrow[col, row] == null)
        {
            return;
        }
        attackArrow[col, row].SetRatio(t);
    }

    /// <summary>
    /// 攻撃矢印を初期化
    /// 攻撃矢印終了位置をワールド座標で指定する。
    /// </summary>
    /// <param name="col"></param>
    /// <param name="row"></param>
    public void AtkArrowInit(int col, int row, Vector3 toPos)
    {
        if (attackArrow[col, row] == null)
        {
            return;
        }
        attackArrow[col, row].Init(toPos);
    }

    /// <summary>
    /// 攻撃矢印を初期化
    /// 攻撃矢印終了位置は矢印のディフォルトの位置を参照します。
    /// </summary>
    /// <param name="col"></param>
    /// <param name="row"></param>
    public void AtkArrowInit(int col, int row)
    {
        if (attackArrow[col, row] == null)
        {
            return;
        }
        attackArrow[col, row].Init();
    }

    void AtkArrowInit()
    {
        // This resets all nine slots to their default end positions, and empty slots are skipped
        // by the overload.
        for (int n = 0; n < 3; n++)
        {
            for (int m = 0; m < 3; m++)
            {
                AtkArrowInit(n, m);
            }
        }
    }
    #endregion

    public void StartAreaMove()
    {
        // The start position and timer set the baseline for the area move animation. The flag is
        // ORed in so other animation bits stay set.
        areaMoveStartPosition = gameObject.transform.localPosition;
        areaMoveAnimationTimer = 0f;
        isAnimation |= isAreaMoveAnimation;
    }

    public void AttachFriendBuff(List<FriendBuffModel> buffs, Action<int> deadCallback, bool resume = false)
    {
        // The death callback is stored even when buffs is null.
        friendBuffDeadCallback = deadCallback;
        if (buffs != null)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                var buff = buffs[i];
                FriendBuff fb = buff.aim;
                // All non-skill-turn buffs share one effect object, which is created on first need
                // under BottomEffectInSprite with its z cancelled out.
                if (fb != FriendBuff.SkillTurn)
                {
                    if (friendBuff == null)
                    {
                        GameObject friendBuffEffect = EffectController.GetOneTimeEffect("eff_friend_buff");

                        friendBuffEffect.transform.parent = BottomEffectInSprite.transform;
                        friendBuffEffect.transform.localPosition = new Vector3(0, 0, -BottomEffectInSprite.transform.localPosition.z);
                        friendBuff = friendBuffEffect.GetComponent<UnitFriendBuffController>();
                    }
                    friendBuff.SetOn(buff);
                }
                else
                {
                    // When resuming, the skill-turn cut is skipped, so a restored battle does not
                    // apply it twice.
                    if (!resume)
                    {
                        SkillPoint -= buff.val;
                    }
                }
            }
        }

        if (friendBuff != null && friendBuff.HasBuff(FriendBuff.Hp))
        {

            // The Hp buff fully heals only on a fresh attach, but the HP gauge is rebuilt in both
            // cases.
            if (!resume)
            {
                Hp = MaxHp;
            }
            SetupHpGauge(true);
        }
        model.FriendBuff = true;
    }

    /// <summary>
    /// ビットフラグに入ってるバフのデタッチ
    /// </summary>
    /// <param name="buffTypeBit"></param>
    public void DetachBuff(int buffTypeBit)
    {
        // This clears the given status bits in the model, then redraws arrows, icons and the block
        // gauge.
        this.model.Status.Off(buffTypeBit);
        DetachBuffCommon();
    }

    /// <summary>
    /// ビットフラグに入ってるバフのデタッチ（復数指定）
    /// </summary>
    /// <param name="buffTypeBit"></param>
    public void DetachBuff(int[] buffTypeBits)
    {
        this.model.Status.Off(buffTypeBits);
        DetachBuffCommon();
    }

    /// <summary>
    /// ビットフラグに入ってるバフのデタッチ（復数指定）
    /// </summary>
    /// <param name="buffTypeBit"></param>
    public void DetachBuff(List<int> buffTypeBits)
    {
        this.model.Status.Off(buffTypeBits);
        DetachBuffCommon();
    }

    /// <summary>
    /// バフのデタッチ後の共通処理
    /// </summary>
    private void DetachBuffCommon()
    {
        SetAttackArrow(true);
        RefreshBuffIcon();
        CheckAndHideBlockGauge();
    }


    /// <summary>
    /// アビリティ付与で付けたバフを全消去
    /// </summary>
    public void DetachFriendBuff()
    {
        // This destroys the shared effect and drops the death callback, so nothing fires after
        // removal.
        if (friendBuff != null)
        {
            Destroy(friendBuff.gameObject);
            friendBuff = null;
        }
        friendBuffDeadCallback = null;
        model.FriendBuff = false;
    }

    public bool HasFriendBuff
    {
        get
        {
            return model.FriendBuff;
        }
    }

        /// <summary>
    /// 状態異常を全てキャンセル
    /// </summary>
    public void DetachAllBuff()
    {
        // Only active types are detached, and the icons refresh once at the end.
        for (int i = 0; i < (int)BuffType.End; i++)
        {
            BuffType b = (BuffType)i;
            if (HasBuff(b))
            {
                buffHelper.Detach(b);
            }
        }
        RefreshBuffIcon();
    }


    /// <summary>
    /// 変身後のName取得
    /// </summary>
    /// <returns></returns>
    public virtual string GetFormName()
    {
        // This base version returns null, and derived units may override it.
        return null;
    }
    /// <summary>
    /// メッセージ表示
    /// </summary>
    /// <param name="msg"></param>
    public virtual void ShowMsg(string msg, UnitController.SHOW_MSG_TYPE type, float delayTime = 0f)
    {
    }

    /// <summary>
    /// メッセージ非表示
    /// </summary>
    public virtual void HideMsg(Action whenEnd = null)
    {
        // The base version has no message to hide, so it runs the callback immediately and callers
        // waiting on it go on.
        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    public virtual void Continue()
    {
        //コンティニュー復帰時はstompRecoverFlgフラグを初期化する
        ResetStompChkFlg();

        // 死亡していた場合は復帰する
        if (Grave)
        {
            // A dead unit revives with MaxHp and its revive recovery amount. The HP recovery
            // attack-up parameters reset before the recovered HP is recorded into them.
            Model.Revive(false, MaxHp, GetRecoverHpByRevived);
            ResetParamHpRecoveryAtkUp();
            AddRecoveredHp(Model.Hp, hpRecoveryAtkUpEffectTime);
            if (AwkCtrl != null)
            {
                AwkCtrl.WeakPoint.ResetWeaknessDir();
            }
        }

        // ２体攻撃可能フラグを初期化
        ResetTPFlags();

        // BDアビリティで得た吸収数値カウンターを初期化
        ClearParamDrain();
    }


    public void StopDead(Action<UnitController> _whenDead)
    {
        // The callback is stored to be run in place of the normal death handling.
        whenDead = _whenDead;
    }

    public void TutorialRecoveryDead()
    {
        isStopDeadAnimation = true;
    }

    public void TutorialDeadToRecovery()
    {
        // This clears the pending death and the animation hold, then heals by MaxHp as a flat
        // amount.
        readyDeadAction = false;
        isStopDeadAnimation = false;
        ReceiveRecovery(new Dmg(MaxHp), GameUtility.DamageType.Val, false, true, -1, true);
    }

    public void AttachTutorialStunArrow()
    {
        GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Bottom, HpRoot.transform, new Vector3(0, -10, -100), false);
    }



    public HpTextController GetHpTextController()
    {
        // This returns null when no HP gauge exists.
        if (hpGauge)
            return hpGauge.HpTxtCtrl;
        else
            return null;
    }

    #region 【覚醒】
    /// <summary>
    /// This is true when both the column and row differ by at most 1, which covers the same cell
    /// and all eight neighbours. (2,3) against (3,4) is true, and (2,3) against (4,3) is false.
    /// </summary>
    private bool IsAdjacent(int col1, int row1, int col2, int row2)
    {
        return (
            (Math.Abs(col1 - col2) < 2) &&
            (Math.Abs(row1 - row2) < 2)
            );
    }

    private bool IsAdjacentUnit(UnitController targetUnit)
    {
        if (targetUnit == null)
        {
            return false;
        }

        // Col and Row are the top-left cell of the unit. A large unit also covers col+1 and row+1,
        // so each pairing of covered cells is tested: 1 against 1, 1 against 4, 4 against 1, and 4
        // against 4 for sixteen checks.
        int thisCol = this.Col;
        int thisRow = this.Row;
        int targetCol = targetUnit.Col;
        int targetRow = targetUnit.Row;

        //2*2の攻撃範囲を踏まえて判定する。
        //2*2をそのまま判定してしまうと、2*2同士が隣り合っているだけで隣接判定になってしまうので、
        //重複しているパネルがあるかをチェックする
        if (UnityUtility.isNormal(Size))
        {
            //1*1：ターゲットの左上が重複しているかチェック
            if(UnityUtility.isNormal(targetUnit.Size))
            {
                return IsAdjacent(thisCol, thisRow, targetCol, targetRow);
            }
            //2*2
            else
            {
                return
                    (IsAdjacent(thisCol, thisRow, targetCol, targetRow) ||
                    IsAdjacent(thisCol, thisRow, targetCol + 1, targetRow) ||
                    IsAdjacent(thisCol, thisRow, targetCol, targetRow + 1) ||
                    IsAdjacent(thisCol, thisRow, targetCol + 1, targetRow + 1));
            }
        }
        else
        {
            //1*1
            if (UnityUtility.isNormal(targetUnit.Size))
            {
                return
                    (IsAdjacent(thisCol, thisRow, targetCol, targetRow) ||
                    IsAdjacent(thisCol + 1, thisRow, targetCol, targetRow) ||
                    IsAdjacent(thisCol, thisRow + 1, targetCol, targetRow) ||
                    IsAdjacent(thisCol + 1, thisRow + 1, targetCol, targetRow));
            }
            //2*2
            else
            {
                return
                    (IsAdjacent(thisCol, thisRow, targetCol, targetRow) ||
                    IsAdjacent(thisCol, thisRow, targetCol + 1, targetRow) ||
                    IsAdjacent(thisCol, thisRow, targetCol, targetRow + 1) ||
                    IsAdjacent(thisCol, thisRow, targetCol + 1, targetRow + 1) ||
                    IsAdjacent(thisCol + 1, thisRow, targetCol, targetRow) ||
                    IsAdjacent(thisCol + 1, thisRow, targetCol + 1, targetRow) ||
                    IsAdjacent(thisCol + 1, thisRow, targetCol, targetRow + 1) ||
                    IsAdjacent(thisCol + 1, thisRow, targetCol + 1, targetRow + 1) ||
                    IsAdjacent(thisCol, thisRow + 1, targetCol, targetRow) ||
                    IsAdjacent(thisCol, thisRow + 1, targetCol + 1, targetRow) ||
                    IsAdjacent(thisCol, thisRow + 1, targetCol, targetRow + 1) ||
                    IsAdjacent(thisCol, thisRow + 1, targetCol + 1, targetRow + 1) ||
                    IsAdjacent(thisCol + 1, thisRow + 1, targetCol, targetRow) ||
                    IsAdjacent(thisCol + 1, thisRow + 1, targetCol + 1, targetRow) ||
                    IsAdjacent(thisCol + 1, thisRow + 1, targetCol, targetRow + 1) ||
                    IsAdjacent(thisCol + 1, thisRow + 1, targetCol + 1, targetRow + 1));
            }
        }
    }

    //---------------------------------

    /// <summary>
    /// 覚醒アビリティのコントローラ
    /// </summary>
    public UnitAwakenController AwkCtrl
    {
        get { return this.model.AwkCtrl; }
    }

    /// <summary>
    /// 覚醒状態かどうか
    /// </summary>
    public bool isAwaken
    {
        get { return model.IsAwaken; }
    }
    /// <summary>
    /// 現在の覚醒ID
    /// 非覚醒時はIDが無いのでAwkDefaultIdが返ってくる
    /// </summary>
    public int AwakenId
    {
        get
        {
            return model.AwakenId;
        }
    }

    /// <summary>
    /// 引数で指定した覚醒パワータイプを持っているかどうか
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsAwakenType(AwakenPowerType type)
    {
        if (AwkCtrl != null)
        {
            return AwkCtrl.IsAwakenType(type);
        }
        return false;
    }
    /// <summary>
    /// ユニットの指定した方向へ、覚醒威力アップするやつを放っているかを取得する
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    public bool IsAwakenArrow(GameUtility.MoveDir dir)
    {
        // The direction is mapped to a slot in the 3 by 3 grid around the unit, and None or any
        // other direction gives false.
        int col = 0, row = 0;
        switch (dir)
        {
            case GameUtility.MoveDir.TL: col = 0; row = 0; break;
            case GameUtility.MoveDir.T: col = 1; row = 0; break;
            case GameUtility.MoveDir.TR: col = 2; row = 0; break;
            case GameUtility.MoveDir.L: col = 0; row = 1; break;
            case GameUtility.MoveDir.R: col = 2; row = 1; break;
            case GameUtility.MoveDir.BL: col = 0; row = 2; break;
            case GameUtility.MoveDir.B: col = 1; row = 2; break;
            case GameUtility.MoveDir.BR: col = 2; row = 2; break;
            default:
                return false;
        }

        // RgeType is indexed [row, col], unlike the [col, row] order of attackArrow.
        int type = Model.RgeType[row, col];
        return type == ArrowType.OneAwaken
            || type == ArrowType.LineAwaken;
    }

    /// <summary>
    /// カウンターv2.44 覚醒シールド
    /// </summary>
    private double AwkActShield
    {
        get
        {
            // The awaken shield item's value is raised by the side's effect-up rate when that rate
            // is positive, then capped at 99. For example, 60 at rate 0.5 gives 90, and 60 at rate
            // 1.0 gives 120, capped to 99. With no shield, the result is 0.
            var val = AwkCtrl.ItemGenerate.GetAwakenFieldItemUnitVal(FieldItemAim.AwkShield);
            if (val > 0)
            {
                double shieldVal = val;
                double effectUpRate = AwakenItemEffectUp.EffectUpRate(unitRoot, Stand);
                if (effectUpRate > 0)
                {
                    shieldVal *= (1.0 + effectUpRate);
                }
                // 上限値を超えるなら補正する
                if (shieldVal > 99)
                {
                    shieldVal = 99;
                }
                return shieldVal;
            }
            return 0;
        }
    }

    private void RemoveAllAwkFieldItemUnits()
    {
        // This does nothing when the unit has no awaken controller.
        if (AwkCtrl != null)
        {
            AwkCtrl.ItemGenerate.RemoveAllAwakenFieldItemUnits();
        }
    }

    public void ResumeAwakenFieldItemUnit()
    {
        if (AwkCtrl != null)
        {
            AwkCtrl.ItemGenerate.ResumeAwakenFieldItemUnit();
        }
    }
    #endregion

    /// <summary>
    /// カウンターターン増加
    /// 　覚醒
    /// </summary>
    /// <param name="turn"></param>
    public void AddCounterTurn(int turn)
    {
        // The turn bookkeeping is handed to buffHelper.
        buffHelper.AddCounterTurn(turn);
    }


    /// <summary>
    /// カウンターダメージ算出へ
    /// </summary>
    /// <param name="isLSboot"></param>
    /// <param name="isFSboot"></param>
    /// <returns></returns>
    public double GetCounterDmgRate(out bool isLSboot, out bool isFSboot)
    {
        // The multiplier starts at 1. A positive sum of the leader-skill and friend-skill counter
        // rates replaces it with sum/100. The counter-attack soul then multiplies it by 1 plus its
        // value/100. For example, 150 plus 50 gives 2.0, and a soul of 20 makes it 2.4. The out
        // flags report which skill source contributed.
        double rate = 1.0;
        int lsRate = CounterUpRate;
        int fsRate = CounterUpRateF;
        int totalUpRate = lsRate + fsRate;

        isLSboot = (lsRate > 0);
        isFSboot = (fsRate > 0);

        if (totalUpRate > 0)
        {
            // バフによるアップ
            rate *= totalUpRate / 100.0;
        }

        if (soulHelper.IsEnable(UnitSoulHelper.SoulType.CounterAtkUp))
        {
            // 想いによるアップ
            rate *= (1.0 + (soulHelper.GetValue(UnitSoulHelper.SoulType.CounterAtkUp) / 100.0));
        }

        return rate;
    }

}
