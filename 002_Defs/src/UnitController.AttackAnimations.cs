/*
 * Plays a unit's frame-by-frame visuals (entry, death, escape, hops, pops, combo bobs and attack
 * lunges) and turns its attacks into damage on targets. Each animation is one bit in isAnimation.
 * A start method sets the bit and resets that animation's timer. The per-frame method returns
 * early while the bit is clear; otherwise it adds deltaTime, writes position, scale, colour or
 * shader values, and on reaching its duration restores the resting state and clears the bit with
 * XOR. The attack animations call AttackProc at the lunge peak, which sends a ReceiveAttackParam
 * to each target's ReceiveAttackCore and then schedules delayed trample hits through coroutines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
    /// <summary>
    /// Runs the death sequence only when OkDoDeading is true. Units flagged DeadToEscape leave
    /// through a delayed escape; all other units start the dead animation bit. readyDeadAction is
    /// cleared on both paths.
    /// </summary>
    public void StartDeadAction()
    {
        if (OkDoDeading) {
            DeadActionInit();
            bool dropche = false;
            // Coins and the drop flag need all five conditions at once. For example, an enemy
            // holding a Revive buff, or one that will turn into another form, shows no coins and
            // sets no drop.
            if (UnityUtility.isEnemy(Stand) == true && HasBuff(BuffType.Revive) == false && Grave == false && GamePlayManager.IsDungeon == true && model.HasDeadTransformUid == false) {
                GamePlayManager.Instance.AddUnitShowCoin(UnitCoin);
                dropche = true;
            }
            if (model.DeadToEscape) {
                isReadyAnimation = true;
                // isReadyAnimation stays true for the 0.6 s wait and is cleared by
                // EscapeAfterDelay only after Escape has been called.
                StartCoroutine(EscapeAfterDelay(null, 0.6f));
            } else {
                this.isDropItem = dropche;
                // add boss dead transform
                if (model.HasDeadTransformUid) {
                    // A unit that transforms on death plays the hide visual instead. That visual
                    // plays DeadSE itself only for the wave type, so the flash-change type plays
                    // no death sound here.
                    StartHideTransformVisual();
                } else {
                    SoundManager.Instance.PlayOneShot(DeadSE);
                }

                // The timer is zeroed before the bit is ORed in, so the dead animation always
                // starts from its first frame while other running animation bits are kept.
                this.deadAnimationTimer = 0F;
                isAnimation |= isDeadAnimation;
            }
            readyDeadAction = false;
            unitRoot.NecroBreakDown();
        }
    }

    /// <summary>
    /// Runs the shared dead routine and then swaps the sprite's shader according to
    /// transformHideVisualType. The wave type also stops the sprite animation so that the shader
    /// alone drives the look. Any other type leaves the shader unchanged.
    /// </summary>
    public void StartHideTransformVisual()
    {
        DoDeadSharedRutin();

        if (UnityUtility.isWave(transformHideVisualType)) {
            unitSpriteAnimation.Stop();
            unitSprite.GetComponent<Renderer>().material.shader = waveShader;
            SoundManager.Instance.PlayOneShot(DeadSE);
        } else if (UnityUtility.isFlashChange(transformHideVisualType)) {
            unitSprite.GetComponent<Renderer>().material.shader = vtHideShader;
        }
    }

    /// <summary>
    /// Coroutine that waits delayTime seconds, calls Escape with the given callback (null from
    /// StartDeadAction), and then lowers isReadyAnimation.
    /// </summary>
    System.Collections.IEnumerator EscapeAfterDelay(Action _whenEnd, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        Escape(_whenEnd);
        isReadyAnimation = false;
    }

    public void PlayMovingAttackSE()
    {
        SoundManager.Instance.PlayOneShot(seMovingAttack);
    }

    public void PlayLandingSE()
    {
        SoundManager.Instance.PlayOneShot(seMovingAttackLanding);
    }

    /// <summary>
    /// Entry animation. It ends when showAnimationTimer reaches showAnimationTime, except for indir
    /// 5, where the end is decided by bitMoveHelper.isEnd instead. The easing sin(90°·t/T) rises
    /// from 0 to 1, so the offset (1 − sin)·playerShowMoveLength shrinks to 0. For example, at half
    /// time sin(45°) ≈ 0.707, leaving about 29% of the length. Alpha uses the same eased value, so
    /// the unit fades in as it arrives.
    /// </summary>
    protected virtual void ShowAnimation(float deltaTime)
    {
        // A result below 1 means the show bit is clear, so nothing runs.
        if ((isAnimation & isShowAnimation) < 1) return;
        showAnimationTimer += deltaTime;
        if ((indir != 5 && showAnimationTimer < showAnimationTime) ||
            (indir == 5 && !bitMoveHelper.isEnd)) {
            if (showIntruder) {
                // An intruder follows a B-spline through its three stored positions, evaluated at
                // the eased time, with z set 1 lower than the curve point.
                float timeCorrect = Mathf.Sin(90f * showAnimationTimer / showAnimationTime * (Mathf.PI / 180));
                Vector3 position = GameUtility.BSplineCurve(intruderShowStartPosition, startPosition,
                intruderShowOffPosition, timeCorrect);
                DefaultPosition = new Vector3(position.x, position.y, position.z - 1f);
            } else if (isVisualTransforming == true)	// Visual Transform
            {
                VisualTransformShowAnimation();
            } else {
                float timeCorrect = Mathf.Sin(90f * showAnimationTimer / showAnimationTime * (Mathf.PI / 180));
                float move = (1f - timeCorrect) * playerShowMoveLength;

                // A player being set up again after an escape returns to escapeStartPos, the
                // position StartEscapeForEnduranceArea recorded. Every other unit settles on
                // startPosition.
                Vector3 target = UnityUtility.isPlayer(Stand) && unitRoot.NeedToSetupPlayerAfterEscape ? escapeStartPos : startPosition;
                // indir picks the side the unit slides in from. In the default branch only players
                // are moved (from +x); other units keep their position but still get the alpha
                // fade.
                switch (indir) {
                    default:
                        if (UnityUtility.isPlayer(Stand))
                            DefaultPosition = new Vector3(target.x + move, target.y, target.z);
                        break;
                    case 1:
                        DefaultPosition = new Vector3(target.x - move, target.y, target.z);
                        break;
                    case 2:
                        DefaultPosition = new Vector3(target.x, target.y + move, target.z);
                        break;
                    case 3:
                        DefaultPosition = new Vector3(target.x, target.y - move, target.z);
                        break;
                    case 4:
                        DefaultPosition = new Vector3(target.x + move, target.y, target.z);
                        break;
                    // Position comes from bitMoveHelper, and its RunRate replaces the eased time
                    // so that alpha follows the bit move's progress.
                    case 5:
                        // Bit move
                        DefaultPosition = bitMoveHelper.UpdateMove(deltaTime);
                        timeCorrect = bitMoveHelper.RunRate;
                        break;
                }
                SetColor(new Color(1.0f, 1.0f, 1.0f, timeCorrect));
            }
        } else {
            // On completion the intruder effect is attached at the centre of CenterEffectRoot, the
            // aura is set up, the timer is zeroed and the show bit is cleared.
            ShowFinish();
            if (showIntruder) {
                var effect = EffectController.GetOneTimeEffect("eff_intruder");
                effect.transform.parent = CenterEffectRoot.transform;
                effect.transform.localPosition = Vector3.zero;
            }
            SetupAura(false);
            this.showAnimationTimer = 0F;
            isAnimation ^= isShowAnimation;
        }
    }


    /// <summary>
    /// 突入して重複箇所を見えなくしてから脱出する用のエスケープモーション
    /// </summary>
    public void StartEscapeForEnduranceArea(int nextAreaDir, Action<UnitController> finishCallback)
    {
        if ((isAnimation & isEscapeToOutAnimation) != 0)
            return;

        isAnimation |= isEscapeToOutAnimation;
        cbEnduranceEscape = finishCallback;

        // 分散脱出の方向.. 
        if (nextAreaDir < 0 || nextAreaDir >= 4) nextAreaDir = 0;

        // The distance between two adjacent field positions is used as one cell length. The target
        // lies (F_ROW or F_COL + 5) cells away, so the unit ends fully off the field. For example,
        // with a cell length of 1.2 and F_ROW of 6, leaving left travels 1.2 × 11 = 13.2 units.
        float offsetRate = Mathf.Abs(Vector3.Distance((Vector3)fieldRoot.FiledDefaultPos[0,1], (Vector3)fieldRoot.FiledDefaultPos[0,0]));
        escapeStartPos = this.DefaultPosition;

        HideParts();	// 突入して重複部分を見えなくする

        int addLength = 5;
        switch (nextAreaDir) {
            default:
            case 0:
                escapeTargetPos = new Vector3(-offsetRate * (GamePlayManager.F_ROW + addLength), 0f, 0f) + this.DefaultPosition;
                break;
            case 1:		// right
                escapeTargetPos = new Vector3(offsetRate * (GamePlayManager.F_ROW + addLength), 0f, 0f) + this.DefaultPosition;
                break;
            case 2:		// up
                escapeTargetPos = new Vector3(0, offsetRate * (GamePlayManager.F_COL + addLength), 0f) + this.DefaultPosition;
                break;
            case 3:		// down
                escapeTargetPos = new Vector3(0, -offsetRate * (GamePlayManager.F_COL + addLength), 0f) + this.DefaultPosition;
                break;
        }

        // Both timers restart so that the movement and the fade begin from zero on the next frame.
        escapeOutAnimationTimer = 0f;
        moveFadeOutTimer = 0f;
    }

    /// <summary>
    /// Moves the unit linearly from escapeStartPos to escapeTargetPos over escapeOutAnimationTime.
    /// isMoveFadeOuting is set at the end of the first unfinished frame, so the fade starts one
    /// frame after the movement.
    /// </summary>
    void EscapeOutAnimation(float deltaTime)
    {
        if ((isAnimation & isEscapeToOutAnimation) == 0) return;

        escapeOutAnimationTimer += deltaTime;

        float t = 0f;
        float animTime = escapeOutAnimationTime;
        if (escapeOutAnimationTimer > animTime) {
            t = 1f;
        } else {
            t = escapeOutAnimationTimer / animTime;
            this.DefaultPosition = Vector3.Lerp(escapeStartPos, escapeTargetPos, t);
        }

        // Alpha falls as 1 − sin(90°·f/1.2) over 1.2 s. For example, at 0.6 s it is 1 − 0.707 ≈
        // 0.29. After 1.2 s alpha keeps its last value until the move finishes.
        if (isMoveFadeOuting) {
            float fadeTime = 1.2f;
            moveFadeOutTimer += deltaTime;
            if (moveFadeOutTimer < fadeTime) {
                float timeCorrect = Mathf.Sin(90f * moveFadeOutTimer / fadeTime * (Mathf.PI / 180));
                SetColor(new Color(1f, 1f, 1f, 1 - timeCorrect));
            }
        }

        // On completion the unit is made fully opaque, its parts are shown, and its position is
        // snapped to the target. The callback fires once and is then cleared. The escape bit is
        // still set while the callback runs, so a new StartEscapeForEnduranceArea called from
        // inside it is ignored.
        if (t >= 1f) {
            SetColor(new Color(1f, 1f, 1f, 1f));
            ShowParts();            // パーツを見えるようにする
            MoveFadeOutEnd(true);   // moveパーツのフェードアウトを即終了するフラグ
            isMoveFadeOuting = false;
            DefaultPosition = escapeTargetPos;  // 移動位置を確定
            if (cbEnduranceEscape != null) cbEnduranceEscape(this);
            cbEnduranceEscape = null;
            isAnimation ^= isEscapeToOutAnimation;
        } else {
            isMoveFadeOuting = true;
        }
    }

    /// <summary>
    /// Show-animation step used while a visual transform runs. For the wave type, cos(90°·t/T)
    /// falls from 1 to 0, so the shader distance drops from 40 to 0, the amplitude from 0.1 to 0,
    /// and alpha rises from 0 to 1.
    /// </summary>
    protected void VisualTransformShowAnimation()
    {
        if (UnityUtility.isWave(transformShowVisualType)) {
            float timeCorrect = Mathf.Cos(90f * showAnimationTimer / showAnimationTime * (UnityEngine.Mathf.PI / 180));
            float distance = Mathf.Lerp(0f, 40f, timeCorrect);
            float amplitude = Mathf.Lerp(0f, 0.1f, timeCorrect);
            float alpha = 1 - timeCorrect;
            unitSprite.GetComponent<Renderer>().material.SetFloat("_Distance", distance);
            unitSprite.GetComponent<Renderer>().material.SetFloat("_Amplitude", amplitude);
            unitSprite.GetComponent<Renderer>().material.SetFloat("_Alpha", alpha);
        } else if (UnityUtility.isFlashChange(transformShowVisualType)) {
            // For the flash-change type, scale and alpha grow from 0.65 to 1 over the first 0.35 s
            // (at 0.175 s both are 0.825) and are then held at 1.
            if (showAnimationTimer <= 0.35f) {
                float _remain = showAnimationTimer / 0.35f;
                unitSprite.transform.localScale = Vector3.one * (0.65f + (_remain * 0.35f));
                unitSprite.GetComponent<Renderer>().material.SetFloat("_Alpha", 0.65f + (_remain * 0.35f));
            } else {
                unitSprite.transform.localScale = Vector3.one;
                unitSprite.GetComponent<Renderer>().material.SetFloat("_Alpha", 1f);
                // After 0.835 s the fill colour falls from 1 by 1/0.3 per second, reaching 0 at
                // about 1.135 s.
                if (showAnimationTimer > 0.83500004f) {
                    float _remainGet = showAnimationTimer - 0.83500004f;
                    float _fillRate = _remainGet / 0.3f;
                    unitSprite.GetComponent<Renderer>().material.SetFloat("_FillColor", 1 - _fillRate);
                }
            }
        }
    }

    /// <summary>
    /// Empty virtual hook; it does nothing in this class.
    /// </summary>
    protected virtual void EscapeAnimation(float deltaTime)
    {
    }

    /// <summary>
    /// Vertical hop during an area move. The offset is sin(180°·t/T)·20, which is 0 at the start,
    /// 20 at the midpoint and 0 again at the end. The position is then snapped back to
    /// areaMoveStartPosition exactly.
    /// </summary>
    private void AreaMoveAnimation(float deltaTime)
    {
        if ((isAnimation & isAreaMoveAnimation) < 1) return;
        areaMoveAnimationTimer += deltaTime;
        if (areaMoveAnimationTimer < areaMoveAnimationTime) {
            float move = Mathf.Sin(180f * areaMoveAnimationTimer / areaMoveAnimationTime * (Mathf.PI / 180)) * 20f;
            DefaultPosition = new Vector3(areaMoveStartPosition.x, areaMoveStartPosition.y + move, areaMoveStartPosition.z);
        } else {
            DefaultPosition = areaMoveStartPosition;

            this.areaMoveAnimationTimer = 0F;
            isAnimation ^= isAreaMoveAnimation;
        }
    }

    /// <summary>
    /// Starts the leader-skill pop only when it is not already running, so the active effect is not
    /// played twice for overlapping requests.
    /// </summary>
    public void ReserveLeaderSkillAnimation()
    {
        if ((isAnimation & isLSkillPopAnimation) > 0) return;
        PlayLeaderSkillActiveEffect();
        this.lSkillPopAnimationTimer = 0F;
        isAnimation |= isLSkillPopAnimation;
    }

    /// <summary>
    /// Scales the sprite from 1 up to lSkillPopAnimScale and back. The peak comes at the midpoint,
    /// where sin(90°) = 1. On completion the scale is reset to exactly 1.
    /// </summary>
    private void LSkillPopAnimation(float deltaTime)
    {
        if ((isAnimation & isLSkillPopAnimation) < 1) return;

        lSkillPopAnimationTimer += deltaTime;
        if (lSkillPopAnimationTimer < lSkillPopAnimationTime) {
            float timeCorrect = Mathf.Sin(180f * lSkillPopAnimationTimer / lSkillPopAnimationTime * (Mathf.PI / 180));
            float scale = Mathf.Lerp(1f, lSkillPopAnimScale, timeCorrect);
            unitSprite.transform.localScale = Vector3.one * scale;
        } else {
            unitSprite.transform.localScale = Vector3.one;

            this.lSkillPopAnimationTimer = 0F;
            isAnimation ^= isLSkillPopAnimation;
        }
    }

    /// <summary>
    /// Bobs SpriteRoot up by up to comboMoveLength and back over comboAnimationTime, then restores
    /// the resting sprite position.
    /// </summary>
    private void ComboAnimation(float deltaTime)
    {
        if ((isAnimation & isComboAnimation) < 1) return;
        comboAnimationTimer += deltaTime;
        if (comboAnimationTimer < comboAnimationTime) {
            float rotate = 180f * comboAnimationTimer / comboAnimationTime * (Mathf.PI / 180);
            float move = Mathf.Sin(rotate) * comboMoveLength;
            SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x, unitSpritePosition.y + move, unitSpritePosition.z);
        } else {
            SpriteRoot.transform.localPosition = new Vector3(unitSpritePosition.x, unitSpritePosition.y, unitSpritePosition.z);

            this.comboAnimationTimer = 0F;
            isAnimation ^= isComboAnimation;
            // comboFinish is called after the bit is cleared and is not reset here, so it fires on
            // every combo animation that completes.
            if (comboFinish != null) comboFinish(this, this.handlerKey);
        }
    }

    /// <summary>
    /// Large units use the timed lunge of AttackAnimationL. All other sizes use the state machine
    /// of AttackAnimationS, which is driven by the sprite animation.
    /// </summary>
    private void AttackAnimation(float deltaTime)
    {
        if (UnityUtility.isLarge(Size)) AttackAnimationL(deltaTime);
        else AttackAnimationS(deltaTime);
    }

    /// <summary>
    /// Attack in two halves, each AttackAnimationTime/2 long. The first lunges toward attackVector,
    /// and at its end AttackProc resolves the hits. The second is the return leg, after which an
    /// additional attack may be chained before FinishAttack is started.
    /// </summary>
    protected virtual void AttackAnimationL(float deltaTime)
    {
        if ((isAnimation & isAttackAnimation) < 1) return;
        if (isAddAttackAnimation) {
            AddAttackAnimation(deltaTime);
            return;
        }
        this.attackAnimationTimer += deltaTime;
        float timeBase = AttackAnimationTime * 0.5F;
        if (attackAnimationTimer < timeBase) {
            float timeCorrect = 90f * attackAnimationTimer / timeBase * (UnityEngine.Mathf.PI / 180);
            if (attackAnimationCounter) {
                timeCorrect = 1f - timeCorrect;
            }
            // The offset is sin(timeCorrect)·AttackMoveLength along attackVector, added to the
            // resting sprite position. timeCorrect is already in radians, so the forward leg goes
            // from 0 to π/2.
            Vector3 add = UnityEngine.Mathf.Sin(timeCorrect) * AttackMoveLength * attackVector;
            SpriteRoot.transform.localPosition = unitSpritePosition + add;
        } else {
            if (attackAnimationCounter == false) {
                AttackProc();

                this.attackAnimationTimer = 0F;
                this.attackAnimationCounter = true;
            } else {
                // hide attack atk text
                if (unitAtkText != null) {
                    // The attack power text is hidden once the return leg completes.
                    unitAtkText.Hide(false);
                    unitAtkText = null;
                }
                // An additional attack is chained at most once per attack, guarded by
                // isStartAddAttackAnimation. It requires any one of: the AddAtk leader skill,
                // PursuitBarrier with barrier remaining, or AddAttackGroup. The early return keeps
                // the attack bit set, so the following frames run AddAttackAnimation.
                if (!isStartAddAttackAnimation) {
                    if (leaderSkillHelper.IsEnable(BuffType.AddAtk, UnitLeaderSkillHelper.Order.All)
                      || ((HasAbility(Ability.PursuitBarrier) && model.AbilityBarrier > 0) || HasAbility(Ability.AddAttackGroup))) {
                        this.addAttackAnimationTimer = 0F;
                        isAddAttackAnimation = true;
                        isStartAddAttackAnimation = true;
                        return;
                    }
                }
                SpriteRoot.transform.localPosition = unitSpritePosition;

                this.attackAnimationCounter = false;
                this.attackAnimationTimer = 0F;
                isAnimation ^= isAttackAnimation;
                StartCoroutine("FinishAttack");
            }
        }
    }

    /// <summary>
    /// Clears finishUnitAttackAnimation, hides the power text and the attack arrow, then plays the
    /// model's attack clip. The clip's completion callback sets the flag that the Finish state
    /// waits on.
    /// </summary>
    private void PlayAttackS()
    {
        finishUnitAttackAnimation = false;

        // hide attack atk text
        if (unitAtkText != null) {
            unitAtkText.Hide(false);
            unitAtkText = null;
        }

        RemoveAttackArrow(true);

        string animName = model.AttackAnimName;
        unitSpriteAnimation.Play(animName, () => {
            finishUnitAttackAnimation = true;
        });
    }

    /// <summary>
    /// State machine for attacks driven by the sprite animation. None plays the clip and moves to
    /// Wait. Atk1 runs the same timed lunge-and-return as the large version, while Atk2 resolves
    /// the hits at once without moving. Finish ends the attack only after the clip has completed
    /// and no additional attack is pending.
    /// </summary>
    private void AttackAnimationS(float deltaTime)
    {
        if ((isAnimation & isAttackAnimation) < 1) return;
        if (isAddAttackAnimation) {
            AddAttackAnimation(deltaTime);
            return;
        }

        // Same additional-attack test as the large version, but it does not return. The Finish
        // state then waits while isAddAttackAnimation is true, and the early branch above runs
        // AddAttackAnimation instead.
        System.Action finish = () => {
            if (!isStartAddAttackAnimation) {
                if (leaderSkillHelper.IsEnable(BuffType.AddAtk, UnitLeaderSkillHelper.Order.All)
                  || ((HasAbility(Ability.PursuitBarrier) && model.AbilityBarrier > 0) || HasAbility(Ability.AddAttackGroup))) {
                    this.addAttackAnimationTimer = 0F;
                    isAddAttackAnimation = true;
                    isStartAddAttackAnimation = true;
                }
            }
        };

        // While in Wait no branch below matches, so only the timer advances until the state
        // becomes Atk1 or Atk2.
        if (attackAnimationState == AttackAnimationState.None) {
            PlayAttackS();
            attackAnimationState = AttackAnimationState.Wait;
            return;
        }

        this.attackAnimationTimer += deltaTime;
        if (attackAnimationState == AttackAnimationState.Atk1) {
            float timeBase = AttackAnimationTime * 0.5F;
            if (attackAnimationTimer < timeBase) {
                float timeCorrect = 90f * attackAnimationTimer / timeBase * (UnityEngine.Mathf.PI / 180);
                if (attackAnimationCounter) {
                    timeCorrect = 1f - timeCorrect;
                }
                Vector3 add = UnityEngine.Mathf.Sin(timeCorrect) * AttackMoveLength * attackVector;
                SpriteRoot.transform.localPosition = unitSpritePosition + add;
            } else {
                if (attackAnimationCounter == false) {
                    AttackProc();

                    this.attackAnimationTimer = 0F;
                    this.attackAnimationCounter = true;
                } else {
                    SpriteRoot.transform.localPosition = unitSpritePosition;

                    finish();
                    attackAnimationState = AttackAnimationState.Finish;
                }
            }
        }
        // Atk2 snaps the sprite back and moves straight to Finish, so the Finish check below can
        // end the attack in the same frame.
        if (attackAnimationState == AttackAnimationState.Atk2) {
            AttackProc();
            SpriteRoot.transform.localPosition = unitSpritePosition;

            finish();
            attackAnimationState = AttackAnimationState.Finish;
        }
        if (attackAnimationState == AttackAnimationState.Finish) {
            if (finishUnitAttackAnimation && !isAddAttackAnimation) {
                this.attackAnimationCounter = false;
                this.attackAnimationTimer = 0F;
                isAnimation ^= isAttackAnimation;
                attackAnimationState = AttackAnimationState.None;
                StartCoroutine("FinishAttack");
            }
        }
    }

    /// <summary>
    /// Resolves the hits for every attack data entry. Base damage comes once per entry from
    /// GetAtkDamage. Each target then gets its own critical roll, attributes, damage adjustments,
    /// plus-attack count and ReceiveAttackCore call. Afterward the summed damage is reported, and
    /// trample hits are scheduled using the damage value of the last target processed.
    /// </summary>
    private void AttackProc()
    {
        bool isAtkTarget = false;

        for (int i = 0; i < attackDatas.Count; i++) {
            StAttackData data = attackDatas[i];

            // 自体のダメージ算出
            Dmg srcdmg = GetAtkDamage(isAtkTarget);
            // Only a placeholder. It is replaced for every target, so trample damage reflects the
            // final target's damage, including any stun bonus but not the awaken-arrow rate.
            Dmg defdmg = new Dmg((long)(srcdmg.Val));

            GameUtility.Attr atkAttr = Attr;
            GameUtility.Attr atkSub1Attr = Sub1Attr;
            int atkSub1AttrLv = Sub1AttrLv;
            GameUtility.Attr atkSub2Attr = Sub2Attr;
            int atkSub2AttrLv = Sub2AttrLv;

            Dmg attackerTotalDmg = new Dmg(0);

            // Attributes are reset from the unit for each target, so nothing changed for one
            // target carries over to the next.
            for (int t = 0; t < data.targets.Count; t++) {
                bool isAwakenArrow = false;
                bool isLowHpAttack = false;
                StDefender target = data.targets[t];
                bool isCritical = IsCritical(target.unit);
                float criticalRate = GetCriticalRate(isCritical);
                atkAttr = Attr;
                atkSub1Attr = Sub1Attr;
                atkSub1AttrLv = Sub1AttrLv;
                atkSub2Attr = Sub2Attr;
                atkSub2AttrLv = Sub2AttrLv;
                // Awaken-arrow and low-HP flags are honoured only for normal, combo, counter,
                // cross-counter and add-knockback attacks. For other attack types both stay false.
                if (UnityUtility.isNormal(atkType) || UnityUtility.isCombo(atkType) || UnityUtility.isCounter(atkType) || UnityUtility.isCrossCounter(atkType) || UnityUtility.isAddKnockback(atkType)) {
                    isAwakenArrow = target.isAwakenArrow;
                    isLowHpAttack = target.isLowHpAttackers;
                }

                float awakenArrowRate = GetAwakenArrowRate(atkType, isAwakenArrow, true);
                // Cross-counter damage is the damage recorded from that target × the CrossCounter
                // buff percentage / 100 × the anti-air rate. For example, 1000 recorded with a 150
                // buff gives 1500. A target with no record yields 0 before Minimize(1L).
                if (UnityUtility.isCrossCounter(atkType)) {
                    double crossCounterRate = (HasBuff(BuffType.CrossCounter) ? buffHelper.GetValue<int>(BuffType.CrossCounter) : 0) / 100.0;
                    SkillCounterData ccdata = UnityUtility.GetValue<int, SkillCounterData>(CrossCounterDic, target.unit.Uid, null);
                    long baseDmg = ccdata != null ? ccdata.totaldmg : 0L;
                    double antiAirRate = 1.0;
                    if (IsFKillerDmgUpEnemy && target.unit.HasAbility(Ability.Flying) && HasAbility(Ability.FlyingKiller)) {
                        antiAirRate = Ability.Config.AntiAir.DmgRate;
                    }
                    defdmg = new Dmg(baseDmg * crossCounterRate * antiAirRate);
                    defdmg.Minimize(1L);
                } else defdmg = GetNormalAtkOrCounterDmg(srcdmg, target.unit, UnityUtility.isCounter(atkType) || (UnityUtility.isCombo(atkType) && unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter));

                int plusCount = 0;
                // Queued plus-attack counts are consumed one per target in queue order. Once the
                // queue is empty, each target's count is computed instead.
                if (PlusAtkQue.Count > 0) {
                    plusCount = PlusAtkQue.Dequeue();
                } else {
                    plusCount = GetPlusAtkCount(isAwakenArrow);
                }

                // Against a stunned target, damage is multiplied by the summed stun rate, but only
                // when that rate is above 0.
                if (target.unit.IsStun) {
                    double rate = GetStunningDmgUpRate();
                    if (rate > 0) {
                        defdmg *= rate;
                    }
                }
                int paralyzeDmg = 0;
                // A giant-killer hit takes precedence over a surprise hit. If neither applies, no
                // stun value is sent.
                int stunValue = IsGiantKillerAtk(target.unit, atkType) ? StunAtkWithGiantKiller : target.isSurprise ? StunAtk : 0;

                ReceiveAttackParam param = new ReceiveAttackParam(
                  defdmg * awakenArrowRate, GameUtility.DamageType.Val,
                  this.AtkCnt, plusCount, this.totalComboNum, this.totalPlusComboNum, this.totalBuffComboNum,
                  atkAttr, atkSub1Attr, atkSub1AttrLv, atkSub2Attr, atkSub2AttrLv,
                  atkType, data.dir, false,
                  isCritical, criticalRate, stunValue, paralyzeDmg, 0, false, this, false, true, 1, 1, false, false, target.trampleTarget,
                  isAtkTarget, false, false, isLowHpAttack ? OPTVAL_IS_LOW_HP : 0, false, 0, ColSkill.None, false, false);

                Dmg atkDamage = target.unit.ReceiveAttackCore(param);
                attackerTotalDmg += atkDamage;

                // Ability counters are checked only for attacks that are not counters themselves,
                // skipping combo hits during the ComboCounter phase, and only against targets
                // still alive and not graves.
                if (!UnityUtility.isCounter(atkType) && !UnityUtility.isCrossCounter(atkType)) {
                    // ComboCounterSendDamage以外でカウンター対象スキルとなるitemAbility属性が存在しないので、下記処理で問題無い
                    if (UnityUtility.isCombo(param.attackType) == false ||
                      unitRoot.CounterPhase != UnitRootController.CounterPhaseType.ComboCounter) {
                        if (!target.unit.Dead && !target.unit.Grave) JudgeAbilityCounter(target.unit, Uid);
                    }
                }

                // Weak-point judgement receives the damage accumulated over this entry's targets
                // so far, not this hit alone.
                if (target.unit.AwkCtrl != null) {
                    target.unit.AwkCtrl.WeakPoint.WeaknessJudgeDamage(target.dmgDir, atkType, (long)attackerTotalDmg.Val, ref data, this);
                }
            }
            // Reported once per attack data entry, after all of its targets have been hit.
            UpdateAttackerTotalDmg(attackerTotalDmg, ComboNum, UnityUtility.isCombo(atkType));

            TrampleAttack(data.trample1s, data.dir, defdmg, atkAttr, atkSub1Attr, atkSub1AttrLv, atkSub2Attr, atkSub2AttrLv);
        }

        this.attackAnimationTimer = 0F;
        this.attackAnimationCounter = true;
    }

    /// <summary>
    /// Gives the struck unit (srcUnit) a chance to counter the attacker with id dstUnitId. Each of
    /// the four counter abilities rolls independently against its hit rate out of 100. For example,
    /// a rate of 30 triggers on rolls below 30. One hit can register several counters.
    /// </summary>
    private void JudgeAbilityCounter(UnitController srcUnit, int dstUnitId)
    {
        if (srcUnit.HasCurseCounterAbi) {
            if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < srcUnit.CurseCounterHitRate) {
                unitRoot.SetAbilityCounter(dstUnitId, srcUnit.Uid, BuffType.Curse);
            }
        }
        if (srcUnit.HasSkillTurnStopCounterAbi) {
            if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < srcUnit.SkillTurnStopCounterHitRate) {
                unitRoot.SetAbilityCounter(dstUnitId, srcUnit.Uid, BuffType.SkillTurnStop);
            }
        }
        if (srcUnit.HasSleepCounterAbi) {
            if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < srcUnit.SleepCounterHitRate) {
                unitRoot.SetAbilityCounter(dstUnitId, srcUnit.Uid, BuffType.Sleep);
            }
        }
        if (srcUnit.HasHpRcvLimitDownCounterAbi) {
            if (Mathfx.Range(Mathfx.Rkey.Ability, 0, 100) < srcUnit.HpRcvLimitDownCounterHitRate) {
                unitRoot.SetAbilityCounter(dstUnitId, srcUnit.Uid, BuffType.HpRcvLimitDown);
            }
        }
    }

    /// <summary>
    /// Adds the unit's own StunningDmgUp buff (skipped when onlyLeaderSkill is set), its leader's
    /// value and its friend leader's value, each converted from a percentage. For example, buff 20
    /// and leader 30 give 0.5. The result is 0 when none apply.
    /// </summary>
    private float GetStunningDmgUpRate(bool onlyLeaderSkill = false)
    {
        float rate = 0;
        if (!onlyLeaderSkill && HasBuff(BuffType.StunningDmgUp)) {
            rate = buffHelper.GetValue<float>(BuffType.StunningDmgUp) / 100f;
        }
        if (leaderSkillHelper.IsEnable(BuffType.StunningDmgUp, UnitLeaderSkillHelper.Order.Leader)) {
            rate += leaderSkillHelper.GetValue<float>(BuffType.StunningDmgUp, 0) / 100f;
        }
        if (leaderSkillHelper.IsEnable(BuffType.StunningDmgUp, UnitLeaderSkillHelper.Order.Friend)) {
            rate += leaderSkillHelper.GetFValue<float>(BuffType.StunningDmgUp, 0) / 100f;
        }

        return rate;
    }

    /// <summary>
    /// Shows the trample text toward each living trample target and, if at least one is alive,
    /// starts the delayed damage coroutine. doTrampleAttack records whether any target qualified.
    /// </summary>
    private void TrampleAttack(List<TrampleTarget> trample1s, GameUtility.MoveDir dir, Dmg dmg,
      GameUtility.Attr _attr, GameUtility.Attr _sub1Attr, int _sub1AttrLv, GameUtility.Attr _sub2Attr, int _sub2AttrLv)
    {
        if (trample1s.Count <= 0) return;
        doTrampleAttack = false;
        for (int k = 0; k < trample1s.Count; k++) {
            TrampleTarget target = trample1s[k];
            if (target.unit.Dead || target.unit.Grave) continue;
            doTrampleAttack = true;
            // The text sits 75% (normal-size attacker) or 80% (other sizes) of the way from this
            // unit to the cell after the target's index, rotated to face along that line.
            Vector3 prevPos = GetLocalPosition(0);
            Vector3 nextPos = target.unit.GetLocalPosition(target.index + 1);
            float rate = (UnityUtility.isNormal(this.Size)) ? 0.75f : 0.8f;
            Vector3 pos = prevPos + (nextPos - prevPos) * rate;
            float angle = GameUtility.GetAngle(prevPos, nextPos);
            GameObject textObj = GameFactory.Instance.CreateGameText(GameText.Trample);
            textObj.transform.localPosition = new Vector3(pos.x, pos.y, layer3);
            TrampleTextController trampleText = textObj.GetComponent<TrampleTextController>();
            trampleText.Play(angle, TrampleLv);

            // Extra delayed texts appear for trample levels 2 and 3 only. Level 1 adds none, level
            // 2 adds one at 0.12 s, and level 3 or higher adds two, at 0.12 s and 0.24 s.
            for (int i = 2; TrampleLv >= i && 4 > i; i++) {
                StartCoroutine(TrampleEffPlay(pos, angle, 0.12f * (i - 1)));
            }
        }

        if (!doTrampleAttack) return;

        StartCoroutine(DoTrampleAttack(trample1s, dir, dmg, _attr, _sub1Attr, _sub1AttrLv, _sub2Attr, _sub2AttrLv));
    }

    /// <summary>
    /// Damage for normal and counter hits. It is scaled by the bad-status target rate, raised by
    /// the counter soul bonus when it is a counter hit, multiplied by the anti-air rate against
    /// flying targets, and finally given a minimum of 1.
    /// </summary>
    private Dmg GetNormalAtkOrCounterDmg(Dmg dmg, UnitController defenderUnit, bool isCounter)
    {
        dmg = ReGetAtkDamage(dmg, defenderUnit, this);

        // counter and skill
        if (isCounter) {
            // The soul bonus is additive. For example, 1000 damage with a soul value of 20 becomes
            // 1000 + 200 = 1200.
            dmg += dmg * (soulHelper.GetValue(UnitSoulHelper.SoulType.CounterAtkUp) / 100.0);
            // trigger soul checking
            if (soulHelper.IsEnable(UnitSoulHelper.SoulType.CounterAtkUp)) FlashSoul(UnitSoulHelper.SoulType.CounterAtkUp, false);
        }
        // ability check. ai no sentou
        if (IsFKillerDmgUpEnemy && defenderUnit.HasAbility(Ability.Flying) && HasAbility(Ability.FlyingKiller)) {
            dmg *= Ability.Config.AntiAir.DmgRate;
        }

        //条件判定装甲持ちには1ダメージなので最低ダメージを1に
        dmg.Minimize(1);

        return dmg;
    }

    /// <summary>
    /// Delayed extra trample text. An overrideLv above 0 replaces TrampleLv for this text.
    /// </summary>
    private IEnumerator TrampleEffPlay(Vector3 pos, float angle, float delayTime, int overrideLv = 0)
    {
        yield return new WaitForSeconds(delayTime);
        GameObject textObj = GameFactory.Instance.CreateGameText(GameText.Trample);
        textObj.transform.localPosition = new Vector3(pos.x, pos.y, layer3);
        TrampleTextController trampleText = textObj.GetComponent<TrampleTextController>();
        trampleText.Play(angle, ((overrideLv > 0) ? overrideLv : TrampleLv));
    }

    /// <summary>
    /// Applies the trample damage after trampleDelayTime. Each target is checked again for death or
    /// grave state, because either can change during the delay.
    /// </summary>
    private IEnumerator DoTrampleAttack(List<TrampleTarget> targets, GameUtility.MoveDir attackDir, Dmg dmg,
      GameUtility.Attr _attr, GameUtility.Attr _sub1Attr, int _sub1AttrLv, GameUtility.Attr _sub2Attr, int _sub2AttrLv)
    {
        yield return new WaitForSeconds(trampleDelayTime);

        int maxTotalComboNum = 0;
        int maxAtkCount = 0;

        for (int k = 0; k < targets.Count; k++) {
            TrampleTarget target = targets[k];

            if (target.unit.Dead || target.unit.Grave) continue;

            bool isCritical = target.isCritical;
            float criticalRate = GetCriticalRate(isCritical);
            int plusAtkCount = target.plusAtkCnt;

            // Trample damage is the passed damage × TrampleRate, truncated to a whole value.
            Dmg AtkDmg = new Dmg((long)(dmg * TrampleRate).Val); ///< 踏みつけダメージ

            float awakenArrowRate = GetAwakenArrowRate(atkType, target.isAwakenArrow, true);
            // Add-knockback, counter and cross-counter keep their attack type on trample hits.
            // Every other attack lands as Normal.
            GameUtility.AttackType attackType = UnityUtility.isAddKnockback(this.atkType) || UnityUtility.isCounter(this.atkType) || UnityUtility.isCrossCounter(this.atkType) ? this.atkType : GameUtility.AttackType.Normal;
            ReceiveAttackParam param = new ReceiveAttackParam(
              AtkDmg * awakenArrowRate, GameUtility.DamageType.Val,
              this.AtkCnt, plusAtkCount,
              this.totalComboNum, this.totalPlusComboNum, this.totalBuffComboNum,
              _attr, _sub1Attr, _sub1AttrLv, _sub2Attr, _sub2AttrLv,
              attackType, attackDir, true,
              isCritical, criticalRate, 0, 0, UnityUtility.isNormal(target.unit.Size) ? 0 : target.index + 1, false, this, false, true, 1, 1, false, false, target,
              false, false, false, 0, false, 0, ColSkill.None, false, false);

            Dmg atkDamage = target.unit.ReceiveAttackCore(param);

            if (!UnityUtility.isCounter(atkType) && !UnityUtility.isCrossCounter(atkType)) {
                if (!UnityUtility.isCombo(param.attackType) || unitRoot.CounterPhase != UnitRootController.CounterPhaseType.ComboCounter) {
                    // Unlike the main hits, large targets are never given an ability-counter
                    // chance from a trample hit.
                    if (target.unit.Size != GameUtility.Size.Large && !target.unit.Dead && !target.unit.Grave) JudgeAbilityCounter(target.unit, Uid);
                }
            }

            if (maxAtkCount < plusAtkCount + AtkCnt) maxAtkCount = plusAtkCount + AtkCnt;
            if (maxTotalComboNum < ComboNum) maxTotalComboNum = ComboNum;

            // With drain, each trample hit is reported separately, and it counts as combo damage
            // if either the trample's attack type or the current attack is a combo.
            if (HasDrain) UpdateAttackerTotalDmg(atkDamage, ComboNum, UnityUtility.isCombo(attackType) || isComboAttack);
        }

        doTrampleAttack = false;
    }

    /// <summary>
    /// Scales damage by the leader skill's bad-status target rate, given as a percentage. For
    /// example, 150 multiplies the damage by 1.5.
    /// </summary>
    private Dmg ReGetAtkDamage(Dmg dmg, UnitController defender, UnitController attacker)
    {
        int demRate = leaderSkillHelper.GetBadStatusTargetRate(defender, attacker, false);
        return dmg * (demRate / 100.0);
    }

    /// <summary>
    /// Starts from combo damage and multiplies it by the leader attack, combo and attribute-combo
    /// rates. When a combo counter is active with an applicable Counter buff, the counter factors
    /// are applied first. A counter attack with an applicable Counter buff discards all of this and
    /// uses AtkWithLSkill × the counter factors instead.
    /// </summary>
    private Dmg GetAtkDamage(bool logging = false)
    {
        Dmg dmg = GetComboDmg(ComboNum, isComboAttack);
        double rate1 = leaderSkillHelper.GetAtkRate(this, false);
        double rate2 = leaderSkillHelper.GetComboRate(ComboNum, isComboAttack, false);
        double rate3 = leaderSkillHelper.GetAttrComboRate(attrCombo, isComboAttack, false);
        // カウンター系の破壊率のためここは乗算とする
        double counterRate = ((CounterUpRate + CounterUpRateF) > 0 ? (CounterUpRate + CounterUpRateF) : 100) / 100.0;
        // counterRate is (CounterUpRate + CounterUpRateF)/100 when that sum is positive, otherwise
        // 1. For example, 30 + 20 gives 0.5. counterBuff is the Counter buff percentage / 100.
        double counterBuff = buffHelper.GetValue<float>(BuffType.Counter) / 100.0;

        bool isComboCounter = AwkCtrl != null && AwkCtrl.ComboCounter.IsComboCounter();

        // 強化型永続コンボカウンターが付与されていない場合は、コンボ数は無視する
        if (AwkCtrl != null && !AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter) && isComboCounter) {
            // Without the enhanced combo counter awakening, an active combo counter recomputes
            // damage with isComboAttack set to false.
            dmg = GetComboDmg(ComboNum, false);
        }
        if (isComboCounter && HasBuff(BuffType.Counter) && !UnitBuffHelper.IsTargetAtkRefCounter(buffHelper.GetValue<int>(BuffType.Counter))) {
            dmg = dmg * counterRate * counterBuff;
        }
        dmg = dmg * rate1 * rate2 * rate3;

        // For example, AtkWithLSkill 2000 with no counter-up rates (1.0) and a Counter buff of 150
        // yields 3000, with no combo or leader rates applied.
        if (UnityUtility.isCounter(atkType) && HasBuff(BuffType.Counter) && !UnitBuffHelper.IsTargetAtkRefCounter(buffHelper.GetValue<int>(BuffType.Counter))) {
            dmg = AtkWithLSkill * counterRate * counterBuff;
        }

        return dmg;
    }
}
