/*
 * Works out and applies the damage one incoming attack does to this unit, and returns the damage
 * summed over its hits. The base damage goes through several steps in order: stun doubling for
 * skills, the critical rate, attribute multipliers, attribute resistance, and then (when defence
 * applies) defence subtraction followed by buff, shield, multiplayer and friend multipliers. The
 * method then settles dodge, counter phase, barrier and invincibility. Unless prm.isCalcDodgeOnly
 * is set, it loops once per attack to apply block, HP loss, stun, effects and counter bookkeeping.
 * Results are written back into prm (isDodged, isReceiveLavaDamage, tarmpleTarget) so later calls
 * for the same attack can reuse them.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

//----------------------------------------------------------------------
//! ユニット基底クラスコントローラ.
//----------------------------------------------------------------------
public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{
	//==============================================================
	//! 更新関数.
	//==============================================================
	//--------------------------------------------------------------
	//! 攻撃側、受けた時に呼ばれる関数.
	//--------------------------------------------------------------
	public Dmg ReceiveAttackCore(ReceiveAttackParam prm)
	{
		// Grave can change once Hp is reduced in the hit loop, so later checks test this snapshot.
		// For example, dodge is only forced off for a corpse when the unit was dead before the hit
		// and still is.
		bool grave_save = Grave;			// ダメージ処理実行前に死亡フラグ保存.
		// Set by attribute invalidation, invincibility or the barrier branch below. It suppresses
		// stun, skips block and drain handling, and marks the receive animation as a no-damage
		// hit.
		bool isNoDamage = false;			// ダメージ無効フラグ.
		// Set inside the hit loop when a HyperRegist unit takes the hit, so that
		// PlayEffectHyperRegist runs for that hit.
		bool isHyperRegist = false;			// ハイパー状態中か.
		// Read once here and used only to gate the multiplayer bonus block inside the defence
		// branch.
		bool isMpMode = GamePlayManager.Instance.IsMpMode;

		// Stays null unless the attacker is a unit. Awaken checks, cross counter, the trample
		// adjacency test and the sleep-attack check all depend on it.
		UnitController handlerUnitCont = null;
		if (prm.handler != null)
		{
			// A handler that reports IsUnit is cast, so handlerUnitCont is null only when there is
			// no handler or the handler is not a unit.
			if (prm.handler.IsUnit) { handlerUnitCont = prm.handler as UnitController; }
		}
		// The flag stays set for the whole call and is cleared just before the return, which is
		// the method's only exit. Block handling and buff lookups read it in the meantime, so an
		// added early return would leave it set.
		buffHelper.IsBuffIgnore = prm.ignoreBuff;			// バフ無視フラグ.

		// Example: a skill dealing 500 to a stunned unit continues as 1000, before the critical
		// and attribute steps.
		if(UnityUtility.isSkill(prm.attackType) || prm.isMeleeSkill)
		{
			//スタン(行動停止)時にスキルを受けた時の
			//受けるダメージ量UP
			if(this.IsStun){prm.dmg*=2;}
		}

		//攻撃回数とプラス攻撃回数
		int cnt = prm.atkCnt + prm.plusAtkCnt;

		// Several damage tracks start from this copy. diffusionDmg and criticalDmg are passed to
		// StartReceiveAnimation, while diffusionDmgWithAttr is the value that is actually applied
		// per hit.
		Dmg diffusionDmg = new Dmg((long)prm.dmg.Val);	//Diffusion:拡散
		//クリティカルか
		bool isCritical = prm.isCritical;
		// Passed to StartReceiveAnimation. It is 10 by default and becomes 20 only when a critical
		// hit is accepted below.
		float criticalRotAngle = 10f;

        //クリティカル発生していたらダメージをクリティカル値で計算し直す
        Dmg criticalDmg = new Dmg(diffusionDmg.Val);
        // A critical hit counts only when unitRoot allows both the attack type and the damage
        // type. Otherwise isCritical is cleared, so no critical animation plays later and
        // criticalDmg stays equal to the base value.
        if (isCritical)
        {
            if( unitRoot.AtkTypeOK[(int)prm.attackType] == true &&
                unitRoot.DmgTypeOK[(int)prm.dmgType] == true )
            {
                // Only this track is scaled by the critical rate. diffusionDmg keeps the
                // non-critical value alongside it.
                criticalDmg = diffusionDmg * prm.criticalRate;
                criticalRotAngle = 20f;
            }
            else
            {
                // Clearing the local flag matters because prm.isCritical is not read again after
                // this point.
                isCritical = false;
            }
        }

		//ダメージに属性倍率を反映
		Dmg diffusionDmgWithAttr = GetDamageVal(criticalDmg, prm.dmgType, 
			prm.attr, prm.sub1Attr, prm.sub1AttrLv,
			prm.sub2Attr, prm.sub2AttrLv, 
			false, prm.logging );

        // Marks complete nullification by resistance. It is checked later in the branch chain that
        // sets isNoDamage.
        bool isInvalidAttrDmg = false;
        // Resistance runs after the attribute multipliers, so it scales values that already
        // include them.
        if (isInvalidAttr(prm, handlerUnitCont) == true)
        {
			// getAbilityInvAttrRate fills this by ref. It selects which icon animation
			// playAnimAbilityIcon shows.
			int seType = -1;
			// ダメージ無効化しようと試みる
			float invAttrRate = getAbilityInvAttrRate(this, prm.attr, ref seType );
			// 耐性及び覚醒による耐性による0以下か
			if (Mathf.Approximately(invAttrRate, 0f) == true)
            {
                // A rate of approximately 0 nullifies the hit instead of scaling it, so the three
                // tracks are left untouched here.
                isInvalidAttrDmg = true;
            }
            else
            {
                // ダメージ減少
                diffusionDmg.Val   = (long)((long)diffusionDmg.Val * (double)(invAttrRate * 100f) / 100d);
                // Each track is scaled by the rate as a percentage. Example: a rate of 0.25 turns
                // 1000 into 1000 × 25 / 100 = 250, truncated to long.
                criticalDmg.Val    = (long)((long)criticalDmg.Val  * (double)(invAttrRate * 100f) / 100d);
                // defDmg, counterDmg and edgeArmorDmg are created after this line, so they inherit
                // the reduced value.
                diffusionDmgWithAttr.Val = (long)((long)diffusionDmgWithAttr.Val * (double)(invAttrRate * 100f) / 100d);
            }

			//耐性,覚醒獲得属性によるダメージ再生のアニメ
			playAnimAbilityIcon(seType); 
        }

        // Holds the attribute value after resistance but before defence subtraction. Only the
        // multipliers that pass it explicitly scale it afterwards. It is the amount added to
        // SkillCounterData totals in the hit loop.
        Dmg defDmg = new Dmg(diffusionDmgWithAttr.Val);

        // If either flag is false, the whole defence branch below is skipped. Every track then
        // keeps the attribute value unchanged, with no floor and no multipliers applied.
        bool isAtkTypeDefOk = unitRoot.AtkTypeDefOK[(int)prm.attackType];
        // These flags are indexed by enum value, so attackType and dmgType must stay within the
        // bounds of unitRoot's arrays.
        bool isDmgTypeDefOk = unitRoot.DmgTypeDefOK[(int)prm.dmgType];

        // Only attacks that are not melee skills can have defence cancelled by the counter logic
        // that follows.
        if( prm.isMeleeSkill == false )
        {
			//カウンターと倒された時の攻撃
   			if( UnityUtility.isCounter(prm.attackType) || UnityUtility.isCrossCounter(prm.attackType) ||
				UnityUtility.isSkillReflect(prm.attackType) || (UnityUtility.isCombo(prm.attackType) &&
				unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter) ||
				((UnityUtility.isAddAttack2(prm.attackType) || prm.isTrample)) )
			{
				// When this ends up true, defence is skipped for this attack.
				bool isCounterAwaken = false;
   				// Skill reflect does not look at the attacker. It only checks the awaken bit
   				// carried in prm.optionVal.
   				if( UnityUtility.isSkillReflect(prm.attackType) )
   				{
           			//覚醒スキル反射は覚醒判定を行うフラグがあれば有効
           			isCounterAwaken = ( 0 != (prm.optionVal & OPTVAL_IS_AWAKEN_SKILL_REFLECT) );
   				}
				else if (prm.isTrample || UnityUtility.isAddAttack2(prm.attackType))
				{
					// 拘束攻撃
					if(unitRoot.CounterPhase != UnitRootController.CounterPhaseType.None)
					{
						// Trample and second-type add attacks bypass defence only during a counter
						// phase, and only when the attacker is an awakened unit of the
						// ComboCounter type.
						isCounterAwaken |= (handlerUnitCont != null && handlerUnitCont.isAwaken && handlerUnitCont.AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter));
					}
				}
				else
				{
					// The remaining counter-style attacks use the same attacker test, but with no
					// counter-phase requirement.
					isCounterAwaken |= (handlerUnitCont != null && handlerUnitCont.isAwaken && handlerUnitCont.AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter));
				}

    			if( isCounterAwaken == true )
    			{
					// Only the attack-type flag is cleared. That is enough to make the defence
					// branch condition false.
					isAtkTypeDefOk = false;
				}
			}
        }

        // counterDmg gets its own defence value (finalDefforCC) with no AbDefCutRate applied. It
        // is accumulated once per hit for cross counter.
        Dmg counterDmg = new Dmg(diffusionDmgWithAttr.Val);	//カウンターで使用するダメージ
        // No defence or multiplier step touches edgeArmorDmg. Inside the defence branch it only
        // goes through ValidateMax and Minimize.
        Dmg edgeArmorDmg = new Dmg(diffusionDmgWithAttr.Val);	//エッジアーマーで使用するダメージ

		// GetFinalDef and GetBufDef fill these by ref. They are copied onto the model only for a
		// hit that lands on a living unit outside the dodge-only pass.
		bool isLeaderSkill = false;
		// This flag is handled the same way, but is copied to model.IsFriendLeaderSkillOn.
		bool isFriendLeaderSkill = false;

        // 防御
        if (isAtkTypeDefOk == true && isDmgTypeDefOk == true)
        {
            //--------設定置き場
			Dmg nodmg = new Dmg(0);

            // 防御
            int finalDef = GetFinalDef(prm.attackType, prm.attr, ref isLeaderSkill, ref isFriendLeaderSkill);
            // カウンター攻撃の場合
            int finalDefforCC = GetFinalDefForCounter(prm.attackType, prm.attr);

            // The formula is (damage − defence) × cut rate, truncated. Example: 1000 damage,
            // defence 300 and a rate of 0.8 give 560. A result at or below zero is possible here
            // before Minimize runs.
            diffusionDmg.Val = (long)(((long)diffusionDmg.Val - finalDef) * AbDefCutRate);
            criticalDmg.Val = (long)(((long)criticalDmg.Val - finalDef) * AbDefCutRate);
            diffusionDmgWithAttr.Val = (long)(((long)diffusionDmgWithAttr.Val - finalDef) * AbDefCutRate);
            // Unlike the other tracks, the counter track does not use AbDefCutRate.
            counterDmg.Val = (long)counterDmg.Val - finalDefforCC;

            // Shows the defence-up soul whenever defence actually applied to this hit.
            if (soulHelper.IsEnable(UnitSoulHelper.SoulType.DefUp))
            {
                // Passes false as the second argument. This only plays the soul flash and does not
                // change any damage value.
                FlashSoul(UnitSoulHelper.SoulType.DefUp, false);
            }

            // Each out value is a percentage where 100 means unchanged.
            int buffDmgUp, buffDmgUpPower, buffDmgUpPowerOnTurn;
            // The damage-down set yields three values in the same shape as the damage-up set.
            int buffDmgDown, buffDmgDownPower, buffDmgDownPowerOnTurn;
            // The attribute-damage set also yields three values in the same shape.
            int buffDmgAttr, buffDmgAttrPower, buffDmgAttrPowerOnTurn;

			// Each multiplier below is applied only when it differs from 100, and then as value ×
			// 0.01. Example: 130 multiplies the tracks by 1.3.
			int normalRate = 100;

            // The three calls differ only in the buff set. Every call uses the same ref
            // leader-skill flags, so any of them can set those flags.
            GetBufDef(prm.attackType, prm.attr, GameUtility.BuffTypeDmgUpSet, out buffDmgUp, out buffDmgUpPower, out buffDmgUpPowerOnTurn, normalRate, true, ref isLeaderSkill, ref isFriendLeaderSkill, prm.isReliefPenetration);
            // Queries the damage-down buff set with the same arguments.
            GetBufDef(prm.attackType, prm.attr, GameUtility.BuffTypeDmgDownSet, out buffDmgDown, out buffDmgDownPower, out buffDmgDownPowerOnTurn, normalRate, true, ref isLeaderSkill, ref isFriendLeaderSkill, prm.isReliefPenetration);
            // Queries the attribute-damage buff set with the same arguments.
            GetBufDef(prm.attackType, prm.attr, GameUtility.BuffTypeDmgAttrSet, out buffDmgAttr, out buffDmgAttrPower, out buffDmgAttrPowerOnTurn, normalRate, true, ref isLeaderSkill, ref isFriendLeaderSkill, prm.isReliefPenetration);

            // The OnTurn multipliers pass nodmg into the last three slots. They therefore scale
            // only the first three tracks and never defDmg or counterDmg.
            if (buffDmgUpPowerOnTurn != normalRate)
            {
                // Scales the first three tracks by the damage-up OnTurn percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref nodmg, ref nodmg, ref nodmg, buffDmgUpPowerOnTurn * 0.01);
            }

            // The damage-down OnTurn percentage gets the same treatment.
            if (buffDmgDownPowerOnTurn != normalRate)
            {
                // Scales the first three tracks by the damage-down OnTurn percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref nodmg, ref nodmg, ref nodmg, buffDmgDownPowerOnTurn * 0.01);
            }

            // The attribute OnTurn percentage also scales only the first three tracks.
            if (buffDmgAttrPowerOnTurn != normalRate)
            {
                // Scales the first three tracks by the attribute OnTurn percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref nodmg, ref nodmg, ref nodmg, buffDmgAttrPowerOnTurn * 0.01);
            }

            // From here on, the multipliers also scale defDmg and counterDmg. They are applied one
            // after another in the order written.
            if (buffDmgUp != normalRate)
            {
                // Scales five tracks by the damage-up percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, buffDmgUp * 0.01);
            }

            // The damage-up power percentage scales the same five tracks.
            if (buffDmgUpPower != normalRate)
            {
                // Scales five tracks by the damage-up power percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, buffDmgUpPower * 0.01);
            }

            // The damage-down percentage scales the same five tracks.
            if (buffDmgDown != normalRate)
            {
                // Scales five tracks by the damage-down percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, buffDmgDown * 0.01);
            }

            // The damage-down power percentage scales the same five tracks.
            if (buffDmgDownPower != normalRate)
            {
                // Scales five tracks by the damage-down power percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, buffDmgDownPower * 0.01);
            }

            // The attribute percentage scales the same five tracks.
            if (buffDmgAttr != normalRate)
            {
                // Scales five tracks by the attribute percentage.
                SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, buffDmgAttr * 0.01);
            }

            // The attribute power percentage is the last buff multiplier applied.
            if (buffDmgAttrPower != normalRate)
            {
				// Scales five tracks by the attribute power percentage.
				SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, buffDmgAttrPower * 0.01);
            }


            //覚醒時アクションによる防御
            double shieldDmgRate = AwkActShield;
            //防がれない時
            if( prm.isReliefPenetration == true ){ shieldDmgRate = 0d; }
            //シールドが残ってたら防ぐ.
            if(shieldDmgRate > 0d)
            {
	            // The shield value is a percentage that is blocked. Example: 30 leaves 1 − 0.3 =
	            // 0.7 of the damage.
	            shieldDmgRate = 1d - shieldDmgRate*0.01;
	            // A shield of more than 100 would give a negative factor, so it is held at 0,
	            // which zeroes the tracks ahead of Minimize.
	            if(shieldDmgRate < 0d) { shieldDmgRate = 0d; }

	            // Applies the shield factor to five tracks.
	            SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, shieldDmgRate);
            }

            // All multiplayer factors are gathered into mpBonusDef first and applied in a single
            // multiplication at the end.
            if(isMpMode)
            {
                //MP時各種ボーナス
                double mpBonusDef 	= 1d;

		        // The player side uses the leader bonus, while the other side uses the enemy boost
		        // value.
		        if( UnityUtility.isPlayer(Stand) == true)
		        {
			        // A value of 1 means no leader bonus.
			        double mpLeaderBonusDef = GamePlayManager.Instance.GetBattlerBonus(1);
			        // Folds the leader bonus into mpBonusDef.
			        if( mpLeaderBonusDef != 1d ) { mpBonusDef *= mpLeaderBonusDef; }     // リーダーボーナス.
		        }
                else
                {
			        // A value of 1 means no enemy boost.
			        double unionRaid = GamePlayManager.Instance.EnemyBoostDmg;
			        // Folds the enemy boost into mpBonusDef.
			        if( unionRaid != 1d ) { mpBonusDef *= unionRaid; } // ユニオンレイド敵補正値.
                }

		        // Skill reflect and cross counter skip both the weather and the dungeon
		        // adjustments.
		        if( UnityUtility.isSkillReflect(prm.attackType) == false			// スキル反射.
			    && UnityUtility.isCrossCounter(prm.attackType) == false )	// クロスカウンター.
		        {
			        // A missing weather model skips the weather ratios, but the dungeon check
			        // below still runs.
			        MpWeatherMasterModel weatherModel = MasterManager.Instance.GetMpWeatherModel(GamePlayManager.Instance.Weather);
			        // Weather ratios apply only when a weather model was found.
			        if( weatherModel != null )
			        {
				        // 集団戦のターゲット属性、ターゲット属性2.
				        int attr = ((int)prm.attr >= (int)GameUtility.Attr.Fire && (int)prm.attr <= (int)GameUtility.Attr.Dark)? SkillController.AttrToForceAttrId(prm.attr) : 0;
				        // Attributes outside Fire..Dark map to 0, so they can match a weather
				        // target only if that target is 0. Only the first matching target applies.
				        // Example: damage_ratio_1 of 120 gives × 1.2.
				        if( attr == weatherModel.target_1 )
					        mpBonusDef *= weatherModel.damage_ratio_1 * 0.01;
				        else if( attr == weatherModel.target_2 )
					        mpBonusDef *= weatherModel.damage_ratio_2 * 0.01;
    
				        // The attacker's weather ability rates do not apply to soul add skills.
				        if( UnityUtility.isSoulAddSkill(prm.attackType) == false ) // 魂魄 X属性キャラスキル追撃.
				        {
  					        // 維持スキル.
  					        double rate = MpUtility.GetWeatherAbilityRate( prm.handler, MenuUtility.AttrFlagToAttr(weatherModel.target_1), weatherModel.damage_ratio_1, UnitRoot );
					        // Folds the first weather target's ability rate into mpBonusDef when
					        // it is not 1.
					        if( rate != 1d ) { mpBonusDef *= rate; }
  					        // Repeats the ability-rate lookup for the second weather target.
  					        rate = MpUtility.GetWeatherAbilityRate( prm.handler, MenuUtility.AttrFlagToAttr(weatherModel.target_2), weatherModel.damage_ratio_2, UnitRoot );
					        // Folds the second weather target's ability rate into mpBonusDef when
					        // it is not 1.
					        if( rate != 1d ) { mpBonusDef *= rate; }
				        }
			        }
    
			        // 共鳴ダンジョン属性優遇.
			        if( (int)prm.attr == GamePlayManager.Instance.DungeonModel.attr )
			        {
				        // The dungeon's attribute level feeds MpUtility.GetDungeonAttrRate.
				        int attrLv = GamePlayManager.Instance.DungeonModel.attr_lv;
				        // A rate of 1 means no dungeon adjustment.
				        double rate = MpUtility.GetDungeonAttrRate( attrLv );
				        // Folds the dungeon rate into mpBonusDef when it is not 1.
				        if( rate != 1d ) { mpBonusDef *= rate; }
			        }
				}

		        // Skipped when every factor was 1.
		        if( mpBonusDef != 1d ) { SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, mpBonusDef); }
            }

	        // Defaults to 1 and is only used when a friend Reduce buff is present.
	        double frToDmg = 1d;
	        // friendBuff may be null, and the Reduce scaling then does not run.
	        if(friendBuff != null && friendBuff.HasBuff(FriendBuff.Reduce))
	        {
		        // The Reduce value is a percentage of the damage that remains. Example: 80 gives ×
		        // 0.8.
		        frToDmg = friendBuff.GetVal(FriendBuff.Reduce) / 100d;
		        // Applies the friend Reduce factor to five tracks.
		        SetMulDamage(ref diffusionDmg, ref criticalDmg, ref diffusionDmgWithAttr, ref defDmg, ref counterDmg, ref nodmg, frToDmg);
	        }

	        // ValidateMax runs only for soul add skill attacks, and only within the defence
	        // branch.
	        if(UnityUtility.isSoulAddSkill(prm.attackType))
	        {
				// Same ValidateMax step on diffusionDmg.
				diffusionDmg.ValidateMax();
				// Same ValidateMax step on criticalDmg.
				criticalDmg.ValidateMax();
				// Same ValidateMax step on diffusionDmgWithAttr.
				diffusionDmgWithAttr.ValidateMax();
				// Same ValidateMax step on defDmg.
				defDmg.ValidateMax();
				// Same ValidateMax step on counterDmg.
				counterDmg.ValidateMax();
				// edgeArmorDmg receives no other adjustment apart from this one and Minimize.
				edgeArmorDmg.ValidateMax();
	        }

            // Minimize(1L) is the last step of the defence branch and is applied to all six
            // tracks. Tracks skipped by the branch never reach it.
            diffusionDmg.Minimize(1L);
            // Same Minimize step on criticalDmg.
            criticalDmg.Minimize(1L);
            // Same Minimize step on diffusionDmgWithAttr.
            diffusionDmgWithAttr.Minimize(1L);
            // Same Minimize step on defDmg.
            defDmg.Minimize(1L);
            // Same Minimize step on counterDmg.
            counterDmg.Minimize(1L);
            // Same Minimize step on edgeArmorDmg.
            edgeArmorDmg.Minimize(1L);
        }

#region Dodge回避
        // 回避
		bool isDodge = IsDodge( (long)(diffusionDmgWithAttr * cnt).Val );
    	// IsDodge is given the whole attack's damage. Example: 200 per hit with cnt 3 passes 600.
    	// Dodging cancels the critical hit.
    	if(isDodge == true){ isCritical = false; }// クリティカル無効

		// Set only in the final else of the chain below, and cleared again for HyperRegist. When
		// true, it stops the sprite animation.
		bool isReactMotion = false;// 被弾のけぞりモーションを行うか.

		// 速度無視攻撃か.
		if(UnityUtility.isForceZero(prm.attackType))
		{
			// Applied damage becomes zero, but isNoDamage stays false, so the hit still counts as
			// landing and can stun.
			diffusionDmgWithAttr = new Dmg(0);
			// This attack type can never be dodged.
			isDodge = false;
        }
        else if (UnityUtility.isGravity(prm.attackType))    // 重力だったら
        {
            // Gravity keeps its damage and cannot crit or be dodged. The hit loop later stops it
            // from killing.
            isCritical = false;
            // Gravity cannot be dodged at this point in the chain.
            isDodge = false;
        }
        else if ( isInvalidAttrDmg )// 属性によるダメージ無効化
		{
			// Full resistance from the earlier step lands here.
			isNoDamage = true;
			// Full resistance zeroes the applied damage.
			diffusionDmgWithAttr = new Dmg(0);

			// A fully resisted hit cannot crit.
			isCritical = false;
			// A fully resisted hit cannot be dodged.
			isDodge = false;
		}
        else if( HasBuffWithIgnoreCheck(BuffType.Invincible) == true )
        {
            // Invincibility zeroes the hit in the same way as full resistance.
            isNoDamage = true;
			// Invincibility zeroes the applied damage.
			diffusionDmgWithAttr = new Dmg(0);

			// An invincible target takes no critical hit.
			isCritical = false;
			// An invincible target does not dodge.
			isDodge = false;
        }
		else if( prm.isBarrier && prm.skillHitCount >= 0 )
		{
			// A non-negative skillHitCount with prm.isBarrier blocks every hit, but the barrier
			// count drops only on hit 1. A count of −1 is instead handled further down by removing
			// the barrier entirely.
			isNoDamage = true;
			// A barrier-blocked hit deals zero applied damage.
			diffusionDmgWithAttr = new Dmg(0);

			// A barrier-blocked hit cannot crit.
			isCritical = false;
			// A barrier-blocked hit cannot be dodged.
			isDodge = false;

			//バリアを持ってて攻撃
			if(!grave_save && 
				(prm.isCalcDodgeOnly == false) &&
				( prm.skillHitCount == 1 ) )
			{
				// The count drops only for a living unit outside the dodge-only pass.
				if(model.AbilityBarrier > 0)
				{
					// Example: a count of 2 becomes 1 and plays the guard effect. A count of 1
					// becomes 0 and plays the break animation.
					model.AbilityBarrier--;
					// A remaining count above zero means the barrier held.
					if(model.AbilityBarrier > 0)
					{
						//防御したとこを演出する用
						StartCoroutine(this.StartAbilityBarrierGuardEffect( prm.index) );
					}
					else
					{
						//防御が壊れたアニメ
						AbiBarrierBreak(0.3f);
					}
				}
			}
		}
		else
		{
			// Add attacks, add knockback and gun attacks cannot be dodged. That can still be
			// overridden later by the cross counter, isDodged or the trample checks.
			if(    UnityUtility.isAddAttack(prm.attackType)
				|| UnityUtility.isAddAttack2(prm.attackType)
				|| UnityUtility.isAddKnockback(prm.attackType)
				|| UnityUtility.isGun(prm.attackType) )
			{
				// Forces these attack types to hit at this stage.
				isDodge = false;
			}
			
			// Hit recoil plays only when the target is not blocking, or when buffs are being
			// ignored.
			if(prm.ignoreBuff == false)
			{
				// Recoil also plays when buffs are ignored, even if the target is blocking.
				if(HasBlock == false || buffHelper.IsBuffIgnore == true )	// ブロック解除か.
				{
					// The recoil decision is cleared again later for HyperRegist units.
					isReactMotion = true;
				}
			}
		}
		//カウンター,逆境カウンター,overchain中
		bool isAllowCrossCounter =
		   	unitRoot.CounterPhase == UnitRootController.CounterPhaseType.Counter
		|| 	unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter
		|| 	unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ChainAddAttack
		;

		// Requires a counter phase, CrossCounterOK, a unit alive before this hit, and a unit
		// attacker. The attacker requirement is waived only in the ChainAddAttack phase.
		bool isCrossCounter =
			isAllowCrossCounter &&
			CrossCounterOK &&
			grave_save == false &&
		    (handlerUnitCont != null || unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ChainAddAttack);// over chainの場合だけprm.handlerがnullでもくる。


		// A trample hit keeps cross counter only when the attacker is adjacent.
		if( isCrossCounter && prm.isTrample && prm.handler != null && handlerUnitCont != null)
		{
			// 拘束攻撃クロスカウンターの場合は、隣接対象の攻撃のみ有効
			isCrossCounter = IsAdjacentUnit(handlerUnitCont);
		}

		// Cross counter overrides the dodge and critical results worked out above.
		if(isCrossCounter == true)
		{
			// Any other counter phase leaves the dodge and critical results unchanged.
			switch( unitRoot.CounterPhase )
			{
				// Shares its handling with ChainAddAttack.
				case UnitRootController.CounterPhaseType.Counter:
				// Both phases force a dodge and remove the critical hit.
				case UnitRootController.CounterPhaseType.ChainAddAttack:
				// In these phases the hit is treated as dodged by default.
				isDodge = true;
				// A forced dodge carries no critical hit.
				isCritical = false;

				// After the forced dodge, the cross counter itself is kept only for counter
				// attacks or trample. It is dropped for melee skills and in the ChainAddAttack
				// phase.
				if ((UnityUtility.isCounter(prm.attackType) == false && prm.isTrample == false) ||
					prm.isMeleeSkill || unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ChainAddAttack)
				{
					//近接スキルでの反撃ではクロスカウンターはでないように
					isCrossCounter = false;
				}

				//見切りで回避
				if(handlerUnitCont != null && handlerUnitCont.IsAwakenType(AwakenPowerType.ComboCounter) == true)
				{
					// An attacker with the ComboCounter awaken cancels the forced dodge, except on
					// a melee skill.
					if( prm.isMeleeSkill == false){ isDodge = false; }
				}

				// Ends the handling for the Counter and ChainAddAttack phases.
				break;
				// In the ComboCounter phase the hit always lands and never crits.
				case UnitRootController.CounterPhaseType.ComboCounter:
				// In this phase the hit is never dodged.
				isDodge = false;
				// In this phase the hit never crits.
				isCritical = false;
				// Ends the handling for the ComboCounter phase.
				break;
			}
		}

		// A dodge result already stored in prm overrides everything decided above. This lets
		// repeated calls for the same attack agree on the outcome.
		if(prm.isDodged != DodgeType.None)
		{
			// Only DodgeType.Dodge counts as a dodge.
			isDodge = (prm.isDodged == DodgeType.Dodge);
		}
		else if(prm.ignoreDodge == true || IsStun == true || ( grave_save == true && Grave == true) || IsSleep == true )
		{
			// Stun, sleep, ignoreDodge, or being dead both before and after the hit rule out a
			// dodge.
			isDodge = false;
		}

		// The attack that is not a trample records its outcome in tarmpleTarget. A later trample
		// hit on the same defender uid copies the dodge from there, so the original call must come
		// first.
		if(prm.tarmpleTarget != null)
		{
			//余剰攻撃ターゲット
			if(prm.isTrample)
			{
				// The recorded dodge is copied only for the defender whose uid matches.
				if(this.Uid == prm.tarmpleTarget.defenderUid)
				{
					// Takes the recorded dodge result for that defender.
					isDodge = prm.tarmpleTarget.isDodge;
				}
			}
			else
			{
				// The dodge-only pass does not write the record.
				if(prm.isCalcDodgeOnly == false)
				{
					// Records the extra attack count for the later trample.
					prm.tarmpleTarget.plusAtkCnt	= prm.plusAtkCnt;
					// Records whether this hit was critical.
					prm.tarmpleTarget.isCritical	= isCritical;
					// Records whether this hit was dodged.
					prm.tarmpleTarget.isDodge		= isDodge;
				}
			}
		}

		// A skillHitCount of −1 removes any remaining barrier at once, without a delay.
		// Invincibility prevents this.
		if ( HasBuffWithIgnoreCheck(BuffType.Invincible) == false && prm.skillHitCount == -1 )
		{
			// The barrier is only removed outside the dodge-only pass.
			if(model.AbilityBarrier > 0 && prm.isCalcDodgeOnly == false)
			{
				// Zeroing the count removes the barrier in one step.
				model.AbilityBarrier = 0;
				//バリアが壊れたアニメ
				AbiBarrierBreak(0f);	// アビリティバリア消失.
			}
		}

		// Stores the full combo count, including buffs, for the later trample.
		if(prm.isTrample == false && prm.tarmpleTarget != null && prm.isCalcDodgeOnly == false)
		{
			// The total combines the attack's combo counts with BuffComboCount.
			prm.tarmpleTarget.nAllCombos = prm.totalCombo + prm.plusTotalCombo + BuffComboCount;
			// Records the attack type for the later trample.
			prm.tarmpleTarget.attackType = prm.attackType;
		}

		//回避
		if(!grave_save && isDodge == true && 
			UnityUtility.isEdgeArmor(prm.attackType) == false &&
			UnityUtility.isSkill(prm.attackType) == false &&
			UnityUtility.isSoulAddSkill(prm.attackType) == false &&
			UnityUtility.isBuff(prm.attackType) == false &&
			UnityUtility.isCurse(prm.attackType) == false )
		{
			// Edge armor, skills, soul add skills, buffs and curses never record a dodge here,
			// even if isDodge is true. In the hit loop those types still take damage, while stun
			// and edge armor stay gated on isDodge.
			prm.isDodged = DodgeType.Dodge;

			// The dodge-only pass records the result but plays no animation.
			if(prm.isCalcDodgeOnly == false)
			{
				// Marks the unit as busy with an animation for the dodge.
				isReadyAnimation = true;
				// Co021k dodges to the left, and every other attack dodges to the right.
				GameUtility.MoveDir dir = (prm.colSkill == ColSkill.Co021k ? GameUtility.MoveDir.L : GameUtility.MoveDir.R);
				StartDodgeAnimation(
					prm.atkDir,
					handlerUnitCont,
					prm.isMeleeSkill,
					prm.handler,
					prm.attackLayer,
					prm.isHoming ? 0 : prm.index,
					dir);
			}
		}
		else
		{
			// The hit is recorded as not dodged.
			prm.isDodged = DodgeType.NotDodge;

			// Leader-skill flags reach the model only for a living unit outside the dodge-only
			// pass.
			if(!grave_save && prm.isCalcDodgeOnly == false)
			{
				// Copies the leader-skill flag onto the model.
				if(isLeaderSkill == true){ model.IsLeaderSkillOn = true; }
				// Copies the friend leader-skill flag onto the model.
				if(isFriendLeaderSkill == true){ model.IsFriendLeaderSkillOn = true; }
			}
		}

		// Co018r plays a hit effect on both outcomes and passes whether the hit landed.
		if(prm.colSkill == ColSkill.Co018r)
		{
			// The argument is true when the hit was not dodged.
			fieldRoot.SkillCo018r.PlayHitEffect(isDodge == false);
		}
		//ここまで回避の判定
        #endregion


		//-----------------------------------------


		if(HasAbility(Ability.HyperRegist))	//ハイパー登録中はモーションも切らない.
		{
			// HyperRegist keeps its current motion, so recoil is cancelled even after the branch
			// chain allowed it.
			isReactMotion = false;
		}
		
		// 被弾のけぞりモーション.
		if( isReactMotion == true && prm.isCalcDodgeOnly == false )
		{
			// Skipped in the dodge-only pass.
			unitSpriteAnimation.Stop();
		}

        //----------------
		//睡眠処理
		if(IsSleep == true && grave_save == false && 
			prm.isCalcDodgeOnly == false &&
			IsTargetTypeOfAttackType(prm.attackType, GameUtility.AttackMajorType.Melee) == true)
		{
			// A melee hit wakes a sleeping unit unless the attacker has SleepAttackSet. An
			// add-knockback hit with no direction ignores that ability and always wakes the unit.
			bool isIgnoreSleep = false;
			// Only a unit attacker can keep the target asleep.
			if(prm.handler != null)
			{
				// The SleepAttackSet check needs a unit controller.
				if(handlerUnitCont != null)
				{
					// Directionless add knockback skips the ability check, so isIgnoreSleep stays
					// false.
					if(	UnityUtility.isAddKnockback(prm.attackType) == false ||
						prm.atkDir != GameUtility.MoveDir.None ){
						// The attacker's SleepAttackSet keeps this unit asleep.
						isIgnoreSleep = handlerUnitCont.HasAbility(Ability.SleepAttackSet);
					}
				}
			}
			// The unit is woken unless the attacker's ability applies.
			if(isIgnoreSleep == false)
			{
				// Trample and knockback wake the unit immediately. Other melee hits only set a
				// flag so that sleep is removed later.
				if(prm.isTrample || UnityUtility.isAddKnockback(prm.attackType))
				{
					// Removes sleep immediately.
					RemoveSleep(false);
				}
				else
				{
					// Flags sleep for later removal.
					SetSleepRemoveFlag(true);
				}
			}
		}


		//-----------------

		if( isDodge == false && grave_save == false &&
			prm.isCalcDodgeOnly == false &&
			isNoDamage == false &&
			unitRoot.CounterPhase != UnitRootController.CounterPhaseType.ChainAddAttack )
		{
			// A unit attacker with AntiIronWall breaks this unit's barrier on a damaging hit. This
			// needs the BarrierSet ability, a barrier count above zero and a landed hit outside
			// the ChainAddAttack phase.
			if(UnityUtility.isAntiIronWallBarrierBreak(prm.attackType) ||
				(UnityUtility.isAddKnockback(prm.attackType) && prm.atkDir != GameUtility.MoveDir.None))
			{
				// Needs applied damage above zero and a unit attacker.
				if((long)diffusionDmgWithAttr.Val > 0 &&
					(prm.handler != null) && prm.handler.IsUnit)
				{
					// The attacker is looked up by uid, and the result may be null.
					UnitController uc = UnitRoot.GetUnitController(prm.handler.Uid);
					// The barrier count is read through Model for this check.
					if(uc != null && uc.HasAbility(Ability.AntiIronWall) && HasAbility(Ability.BarrierSet) && Model.AbilityBarrier > 0)
					{
						// Plays the barrier break with no delay.
						AbiBarrierBreak(0f);
					}
				}
			}
		}


		//------------------------

		Dmg totalDamage = new Dmg(0);
		// The dodge-only pass stops here and returns a total of zero.
		if(prm.isCalcDodgeOnly == false)
		{
			// 発生ダメージ攻撃回数分発生.
			for(int i = 0; i < cnt; i++)
			{
				//ダメージ処理
				Dmg damage = new Dmg((long)diffusionDmgWithAttr.Val);
				// comboNum is a field kept across calls. Example: totalCombo 5, plusTotalCombo 0
				// and comboNum 4 mark this as the last hit.
				bool isComboEnd = (comboNum + 1 == prm.totalCombo + prm.plusTotalCombo);

				// noHitEffect suppresses only the attribute and skill effects below.
				if(prm.noHitEffect == false)
				{
					// A dead unit still shows these effects while a Co017k attack is being
					// received.
					if(!grave_save || ReceivingCo017kAttack > 0)
					{
						// An attribute is required for the skill and melee-skill effects.
						if( UnityUtility.isNotNone(prm.attr) ){
							//スキルに関わる場合
							if(UnityUtility.isSkill(prm.attackType))
							{
								// Skills use the skill attack effect.
								PlayEffect( GameFactory.Instance.CreateSkillAtkEffect(prm.attr,prm.effectLv) ,UnityEngine.Vector2.zero, prm.index, layer1, null);
							}
							else if(prm.isMeleeSkill == true)
							{
								// Melee skills pass whether the hit landed. Homing melee skills
								// use index 0.
								PlayMeleeSkillEffect(prm.attr, prm.isHoming?0:prm.index, prm.attackLayer, isDodge == false);
							}
						}
					}
				}

				// Co020r plays its field hit effect only on a landed hit.
				if(prm.colSkill == ColSkill.Co020r)
				{
					// Plays only when the hit was not dodged.
					if(isDodge == false)
					{
						// The effect position comes from local position 0.
						UnityEngine.Vector3 pos = GetLocalPosition(0);
						// The z value is set to layer1 for the effect.
						Vector3 p = new Vector3(pos.x, pos.y, layer1);
						// Plays the field hit effect at that position.
						fieldRoot.PlaySkillHitEffect(p);
					}
				}

				// Skills and soul add skills delay the receive animation by 0.2, except homing
				// attacks, which use 0.
				float effectPos = (UnityUtility.isSkill(prm.attackType) || UnityUtility.isSoulAddSkill(prm.attackType) ? 0.2f : 0f);

				//クロスカウンター.
				if(isCrossCounter == true && prm.isCalcDodgeOnly == false)
				{
					// Adds counterDmg once per hit, including hits that were dodged.
					SumCrossCounterDmg(prm.handler, counterDmg, prm.attr);
				}
				//回避がでたら
				if(isDodge == true && 
					UnityUtility.isEdgeArmor(prm.attackType) == false &&
					UnityUtility.isSkill(prm.attackType) == false &&
					UnityUtility.isSoulAddSkill(prm.attackType) == false &&
					UnityUtility.isBuff(prm.attackType) == false &&
					UnityUtility.isCurse(prm.attackType) == false
					)
				{					
					// Dodged combo hits still advance comboNumWithAvoided. After the loop it is
					// compared with the full combo count to judge the normal kill bonus.
					if(UnityUtility.isCombo(prm.attackType))
					{
						// 攻撃側の表示上のコンボ数に上げる処理のみ実行
						comboNumWithAvoided++;
					}
				}
				// 攻撃ヒットのエフェクト
				else
				{
					// Random offset for the hit effect: ±30 horizontally and −30 to 10 vertically
					// for normal size or index > 0, and wider ranges otherwise.
					Vector2 addPos = new Vector2(
						(UnityUtility.isNormal(this.Size) || prm.index > 0)		//スキルでサイズの種類が無いのはindex>0で判別
						? UnityEngine.Random.Range(-30f, 30f) : UnityEngine.Random.Range(-60f, 60f),
						(UnityUtility.isNormal(this.Size) || prm.index > 0)
						? UnityEngine.Random.Range(-30f, 10f) : UnityEngine.Random.Range(-60f, 40f));

					// Non-combo hits replace this with AtkDelayTime(i).
					float delayTime = 0f;


					// エフェクト生成.
					StAttackEffect effect = new StAttackEffect();
						

					// The basic hit effect, combo counting and stun accumulation apply only to
					// attribute hits that are not a skill, soul add skill, reflect, curse or melee
					// skill.
					if(UnityUtility.isNotNone( prm.attr ) &&
						!UnityUtility.isSkill(prm.attackType) &&
						!UnityUtility.isSoulAddSkill(prm.attackType) &&
						!UnityUtility.isSkillReflect(prm.attackType) &&
						!UnityUtility.isCurse(prm.attackType) &&
						!prm.isMeleeSkill){
						
						//コンボ終了時に演出
						if(isComboEnd && UnityUtility.isCombo(prm.attackType))
						{
							// comboNum + cnt is passed as the combo count for the finishing
							// effect.
							finishComboEffect = GameFactory.Instance.CreateAtkComboEffect( prm.attr,comboNum+cnt );
						} 
						
						//ヒット演出
						GameObject atkBgEffect = null;
						// The background effect is created only on the first hit of a living unit.
						if(!grave_save && i == 0)
						{
							//攻撃BG
							atkBgEffect = GameFactory.Instance.CreateAtkBgEffect( prm.attr );
						}


						// Combo hits play with no delay and advance both combo counters. Other
						// hits are staggered by index.
						if(UnityUtility.isCombo(prm.attackType))
						{
							// Combo hits play immediately.
							delayTime = 0f;
							// Advances the combo counter for this hit.
							++comboNum;
							// Also advances the counter that includes avoided hits.
							++comboNumWithAvoided;
						}
						else
						{
							// The delay grows with the hit index i.
							delayTime = AtkDelayTime(i);
						}

						//スタン値計算
						totalStun += prm.stun;
						
						// Flipping the field alternates left and right effects across hits and
						// calls.
						atkEffectLeft = !atkEffectLeft;
						// The direction follows the flipped flag.
						effect.atkEffect		= GameFactory.Instance.CreateAtkEffect( prm.attr, (atkEffectLeft ?  GameUtility.Dir.Left : GameUtility.Dir.Right) );
						// Attaches the background effect, which is set only on the first hit.
						effect.atkBgEffect		= atkBgEffect;
						// Uses the random offset chosen above.
						effect.addPos			= addPos;
						// The effect is placed on layer1.
						effect.layer			= layer1;
						// Carries the critical flag into the effect.
						effect.isCritical		= isCritical;
						// Carries the hit index into the effect.
						effect.index			= prm.index;
					}
					// スタン発生.
					if( isDodge == false && grave_save == false && isNoDamage == false && prm.stun > 0 )
					{
						// A critical hit adds a fixed 4. Otherwise Mathfx.Range draws from −2..5
						// using the Attacks key.
						int ran = isCritical ? 4 : Mathfx.Range(Mathfx.Rkey.Attacks, -2, 5);

						// Example: stun 10, a critical hit (4) and AbStunDef 20 give −6, which is
						// then raised to 1.
						int stun		= prm.stun + ran - AbStunDef;
						// Stun is at least 1 whenever it applies.
						if(stun < 1){ stun = 1; }

						// Adds the computed stun to this unit.
						AddStun(stun, false, false, false, prm.attr, false);
					}


					// The skill damage counter applies only to a unit that was alive before the
					// hit.
					if(!grave_save)
					{
						//スキルに関わる場合
						if(UnityUtility.isSkill(prm.attackType) || UnityUtility.isSoulAddSkill(prm.attackType))
						{
							// スキルダメージカウンター発生中の場合.
							if( HasBuffWithIgnoreCheck( BuffType.DamageSkillCounter ) == true && IsMultiHpDead == false && prm.handler != null )
							{
								// ユニットか、地走.
								if( prm.handler.IsUnit || prm.handler.IsHandlerType( SkillHandlerType.SkillPillar ) )
								{
									// Only unit attackers are recorded. A SkillPillar still has
									// its damage reduced below.
									if(prm.handler.IsUnit)
									{
										// Looks up the existing entry for this attacker.
										SkillCounterData	data = UnityUtility.GetValue(SkillCounterDic,prm.handler.Uid, null);

										// An existing entry accumulates defDmg for each hit.
										if(data != null)
										{
											// defDmg is the pre-defence amount, so the counter
											// builds on it.
											data.totaldmg = (long)(data.totaldmg + defDmg).Val;
										}
										else
										{
											// Creates an entry for an attacker seen for the first
											// time.
											data = new SkillCounterData();
											// Starts the total with this hit's defDmg.
											data.totaldmg			= (long)defDmg.Val;
											// Stores the effect level.
											data.effectLv			= prm.effectLv;
											// Records this unit's own ComboCounter awaken, not the
											// attacker's.
											data.isAwakenReflect	= (isAwaken && AwkCtrl.IsAwakenType(AwakenPowerType.ComboCounter));
											// Stores the new entry for the attacker.
											SkillCounterDic[prm.handler.Uid] = data;
										}

										// Soul add skills leave the stored attribute unchanged.
										if(UnityUtility.isSoulAddSkill(prm.attackType) == false)
								        {
											// Updates the stored attribute.
											SkillCounterDic[prm.handler.Uid].attr = prm.attr;
								        }

										// Each unit is listed only once.
										if(unitRoot.SkillDmgCounterList.Contains(this) == false)
										{
											// Registers this unit.
											unitRoot.SkillDmgCounterList.Add(this);
										}
									}
									
									// ダメージカウンターをされるときは、攻撃側のダメージが減る.
									int cntVal = buffHelper.GetValue<int>(BuffType.DamageSkillCounter);
									// Reduces the damage by the guard percentage. Example: a guard
									// of 30 turns 1000 into 700.
									damage *= (100 - UnitBuffHelper.SkillDamageCounterGuardVal(cntVal)) / 100d;

									// A counter never reduces a damaging hit below 1.
									if(isNoDamage == false && damage <= 0)
									{
										// Floors the damage at 1.
										damage.Val = 1L;
									}

									// ダメージカウンターエフェクト.
									PlaySkillDamageCounterEffect();
								}
							}
						}
					}
					
					// Edge armor needs a landed hit and a positive edge-armor track. Trample hits,
					// melee skills and dead units are excluded.
					if(IsEdgeArmor == true && isDodge == false && edgeArmorDmg > 0)
					{
						if( grave_save == false && prm.isTrample == false && prm.isMeleeSkill == false )
						{
							//ダメージを受けたのでエッジアーマー処理
							SumEdgeArmorDmg(prm.attackType, prm.handler, edgeArmorDmg, prm.attr);
						}
					}

					// Defaults to the full damage, and block handling below may lower it.
					long damageValue = (long)damage.Val; 

					// Set when the block absorbs the whole hit. It marks the receive animation the
					// same way as no damage.
					bool block = false;
					// HP, block, awaken and kill handling run only while the unit is alive.
					if(model.Grave == false && grave_save == false)
					{
						// Taken before HP changes, so the checks below can tell that this hit
						// caused a death.
						bool nowAlive = (Hp > 0);

						// Gravity cannot kill. HyperRegist units are skipped, and others are left
						// at 1 HP.
						if(UnityUtility.isGravity(prm.attackType))
						{
							// HyperRegist units are not killed by gravity.
							if(HasAbility(Ability.HyperRegist))
							{
								//ハイパー登録中なら死なない
								isHyperRegist = true;
							}
							else
							{
								//重力判定,殺せるならダメージを-1する
								if(Hp - (long)damage.Val <= 0)
								{
									// Example: Hp 50 and damage 80 give 49, which leaves 1 HP.
									damage = new Dmg(Hp - 1);
									// Copies the capped damage into the display tracks.
									diffusionDmg = criticalDmg = damage;
								}
							}
						}
						//ブロック中
                        if (isNoDamage == false && (long)damage.Val > 0 && HasAbility(Ability.HyperRegist) == false &&
							HasBlock == true && buffHelper.IsBuffIgnore == false )
						{
							// The block absorbs the hit completely while BlockHp covers it.
							if((long)damage.Val <= BlockHp)
							{
								// Takes the hit out of the block.
								BlockHp -= (long)damage.Val;
								// Nothing reaches HP.
								damageValue = 0;
								// Records the amount the block took.
								effect.blockedDamage = (long)damage.Val;
								// Marks the hit as fully blocked.
								block = true;
							}
							else
							{
								// Example: BlockHp 300 and damage 500 let 200 through, record 300
								// as blocked, empty the block and stop the sprite animation.
								damageValue			= (long)damage.Val - BlockHp;
								// Records what the block absorbed before it broke.
								effect.blockedDamage = BlockHp;
								// Empties the block.
								BlockHp				= 0;
								// Stops the sprite animation when the block breaks.
								unitSpriteAnimation.Stop();
							}
							// The block animation plays whether the block held or broke.
							StartCoroutine( PlayBlockAnimation( BlockAnimationType.Defense, 0.3f ) );
						}
						else
						{
							// With no block, the full damage applies.
							damageValue = (long)damage.Val;
						}

						// HyperRegist takes damage from its own pool, floored at 0, and Hp is left
						// untouched.
						if( HasAbility(Ability.HyperRegist) )
						{
							// Subtracts from the HyperRegist pool instead of HP.
							Model.HyperRegistAbilityHp -= damageValue;
							// The pool cannot go below zero.
							if(Model.HyperRegistAbilityHp < 0)
							{
								// Floors the pool at zero.
								Model.HyperRegistAbilityHp = 0;
							}
							// Triggers PlayEffectHyperRegist later for this hit.
							isHyperRegist = true;
						}
						else
						{
							// HP takes the damage left after block.
							Hp -= damageValue;

							// Written back to prm as a record of whether any damage reached HP.
							prm.isReceiveLavaDamage = damageValue > 0;
						}

						//GVMボスにのみ有効
						if(GamePlayManager.IsGVM && UnityUtility.isEnemy(Stand) && UnityUtility.isLarge(Size) && ( HasAbility(Ability.HyperRegist) == false ))
						{
							// Adds to the GVM total. In C#'s default unchecked arithmetic an
							// overflow wraps to negative, so the total is clamped to
							// long.MaxValue.
							GamePlayManager.Instance.GvmDamage += damageValue;
							// Clamps an overflowed total.
							if( GamePlayManager.Instance.GvmDamage < 0 ){ GamePlayManager.Instance.GvmDamage = long.MaxValue; }
						}
							
						//覚醒ゲージ獲得演算
						if( HasAbility(Ability.HyperRegist) == false && nowAlive == true && GamePlayManager.Instance.HasAwakenUnit( UnityUtility.GetReverse(this.Stand) ) )
						{
							// Runs only if the unit was alive before this hit and the other side
							// has an awakened unit.
							AwakenBonusJudgeForDead(prm.handler, handlerUnitCont,
								prm.attackType,
								prm.isTrample,
								prm.isMeleeSkill,
								prm.awakenKillBonusJudge,
								prm.totalCombo,
								prm.plusTotalCombo,
								prm.buffCombo,
								(prm.optionVal & OPTVAL_IS_LOW_HP) != 0);
						}

						// MP.ボス有効チェック.
						if( UnityUtility.isEnemy(Stand) && HasAbility(Ability.HyperRegist) == false && nowAlive && !Grave && Dead && Model.DeadCount == 1 )
							GamePlayManager.Instance.YellGainPoint(MpUtility.YellGainType.EnemyKill);	// 敵を一体倒した.
					}

					//totaldmg
					if(HasAbility(Ability.HyperRegist) == false)
					{
						// Adds damage.Val from before block, so blocked amounts are still counted.
						// Overflow is clamped in the same way as GvmDamage.
						TotalDmg = TotalDmg + (long)damage.Val;
						// Clamps an overflowed total.
						if(TotalDmg < 0){ TotalDmg = long.MaxValue; }

						// The return value adds up the same pre-block amounts. HyperRegist hits
						// add nothing.
						totalDamage.RawVal = (long)totalDamage.RawVal + (long)damage.Val;
						// Clamps an overflowed sum.
						if((long)totalDamage.RawVal < 0){ totalDamage.RawVal = long.MaxValue; }
					}

					//ハイパー登録演出
					if(isHyperRegist)
					{
						// Plays the HyperRegist effect for this hit.
						PlayEffectHyperRegist();
					}

					// アニメーションによる被ダメ表現.
					isReadyAnimation = true;
					// Gets the display tracks, the damage actually dealt after block, and a
					// no-damage flag that also covers fully blocked hits. Homing attacks play with
					// no delay.
					StartCoroutine( StartReceiveAnimation(
										(long)diffusionDmg.Val,
										(long)criticalDmg.Val,
										damageValue,
										prm.attr,
										GetAffinity(prm.attr, this.Attr),
										addPos,
										(prm.isMeleeSkill ? GameUtility.AttackType.Skill : prm.attackType),
										comboNum,
										comboNum - prm.totalCombo,
										totalBuffComboNum,
										isComboEnd,       //コンボ終了チェック
										prm.isTrample,
										isCritical,
										criticalRotAngle,
										prm.index,
										effect,
										prm.isHoming ? 0f : effectPos + delayTime,
										(isNoDamage || block),
										prm.isHoming));
				}
			}

			// Runs once per call with the summed damage and totalStun. Melee skills and
			// HyperRegist are excluded.
			if (!HasAbility(Ability.HyperRegist) && prm.isMeleeSkill == false)
			{
				AwakenBonusJudgeForTotalDamage(prm, prm.handler, handlerUnitCont, prm.attackType,
					prm.isTrample,
					totalDamage,
					totalStun,
					prm.optionVal);
			}

			///通常攻撃覚醒ゲージ獲得
			bool isKillUpBonus = false;
			// The normal kill bonus depends on the attack type. A combo qualifies only when
			// comboNumWithAvoided reaches the full combo count, and a trample qualifies only after
			// a death.
			bool isNormalKill =
				prm.isMeleeSkill == false &&
				(prm.isTrample == false || Model.DeadCount > 0) &&
				(UnityUtility.isNormal(prm.attackType) ||
				(UnityUtility.isCombo(prm.attackType) && comboNumWithAvoided == prm.totalCombo + prm.plusTotalCombo) ||
				UnityUtility.isCounter(prm.attackType) || UnityUtility.isCrossCounter(prm.attackType) ||
				UnityUtility.isAddKnockback(prm.attackType));

			// Normal attacks earn the kill bonus.
			if(isNormalKill)
			{
				//通常攻撃で倒せばボーナス.
				isKillUpBonus = true;
			}
			else if(UnityUtility.isSkill(prm.attackType) || UnityUtility.isSoulAddSkill(prm.attackType) || prm.isMeleeSkill)
			{
				//スキルで倒した時
				if(!alreadySkillKillBonusChk && Model.DeadCount > 0 && !ReceivingHomingAttack && ReceivingCo017kAttack != 1 && !receivingCo015n2Attack && !ReceivingCo0020r1Attack)
				{
					// alreadySkillKillBonusChk lets only the first qualifying skill hit set the
					// bonus. Homing, Co017k (count 1), Co015n2 and Co0020r1 receptions are
					// excluded.
					isKillUpBonus = true;

					//複数ヒットするのでガードが必要
					alreadySkillKillBonusChk = true;
				}
			}
			else if(UnityUtility.isCurse(prm.attackType) ||
				UnityUtility.isBuff(prm.attackType) && prm.awakenKillBonusJudge == true )
			{
				//呪い
				isKillUpBonus = true;
			}
			else if(UnityUtility.isDefThroughTrap(prm.attackType) || UnityUtility.isGimmick(prm.attackType))
			{
				//防御無視トラップ、ギミックダメージで倒した時
				isKillUpBonus = true;
			}
			else if(UnityUtility.isEdgeArmor(prm.attackType) || UnityUtility.isSkillReflect(prm.attackType))
			{
				// エッジアーマーダメージまたはスキル反射で倒したとき
				isKillUpBonus = true;
			}
			else if(UnityUtility.isAddAttack(prm.attackType) || UnityUtility.isAddAttack2(prm.attackType))
			{
				// An add attack earns the bonus only when DeadCount is exactly 1.
				if(Model.DeadCount == 1)
				{
					//余剰物理、余剰魔法
					isKillUpBonus = true;
				}
			}

			//--------------------------------------
			//覚醒ゲージ獲得演算
			if(HasAbility(Ability.HyperRegist) == false && GamePlayManager.Instance.HasAwakenUnit( UnityUtility.GetReverse(this.Stand) ) )
			{
				// True only for a normal or combo attack outside any counter phase that is not a
				// melee skill or trample.
				bool isNormalWithCJ = unitRoot.CounterPhase == UnitRootController.CounterPhaseType.None &&
				 ( 	(UnityUtility.isNormal(prm.attackType)) ||
				 	(UnityUtility.isCombo(prm.attackType))) &&
			 		prm.isMeleeSkill == false &&
			 		prm.isTrample == false;

				// Passes the kill bonus, the normal-attack flag and the trample flag.
				GetAwakenPointAction( isKillUpBonus,
									isNormalWithCJ,
									prm.isTrample
									);
			}

			//通常攻撃を受けた時の追加効果判定
			if(!prm.isMeleeSkill)
			{
				// These are on-hit effects from the attacker's abilities. Add knockback needs a
				// direction.
				if(UnityUtility.isNormal(prm.attackType) ||
					UnityUtility.isCounter(prm.attackType) ||
					UnityUtility.isCrossCounter(prm.attackType) ||
					UnityUtility.isCombo(prm.attackType) ||
					(UnityUtility.isAddKnockback(prm.attackType) && prm.atkDir != GameUtility.MoveDir.None) ||
					(UnityUtility.isCombo(prm.attackType) && unitRoot.CounterPhase == UnitRootController.CounterPhaseType.ComboCounter) ||
					prm.isTrample)
				{
					// A large unit hit by trample is skipped.
					if(UnityUtility.isLarge(Size) && prm.isTrample){	//拘束攻撃の対象であるボスサイズは無視
					}
					else if(isDodge == false && prm.handler != null && prm.handler.IsUnit)
					{
						// The controller belongs to the attacker and is looked up by uid.
						UnitController defenctController = UnitRoot.GetUnitController( prm.handler.Uid );
						// Curse, skill-turn stop, sleep and HP recovery limit effects apply only
						// to a unit alive before the hit.
						if(!grave_save)
						{
							// Applies the attacker's curse attack.
							if(defenctController.HasAbility(Ability.CurseAttackSet))
							{
								// Runs the curse judgement.
								JudgeCurseAttack( defenctController );
							}
							// Applies the attacker's skill-turn stop attack.
							if(defenctController.HasAbility(Ability.SkillTurnStopAttackSet))
							{
								// Runs the skill-turn stop judgement.
								JudgeSkillTurnStopAttack( defenctController );
							}
							// Applies the attacker's sleep attack.
							if(defenctController.HasAbility(Ability.SleepAttackSet))
							{
								// Runs the sleep judgement.
								JudgeSleepAttack( defenctController );
							}
							// Applies the attacker's HP recovery limit down attack.
							if(defenctController.HasAbility(Ability.HpRcvLimitDownAttackSet))
							{
								// Runs the HP recovery limit down judgement.
								JudgeHpRcvLimitDownAttack( defenctController );
							}
						}

						// Drain does not check grave_save and gets cnt. It is skipped for add
						// knockback and no-damage hits.
						if(UnityUtility.isAddKnockback(prm.attackType) == false && defenctController.HasAbility(Ability.AtkDrain) && isNoDamage == false )
						{
							// Runs the drain judgement with the attack count.
							JudgeAtkDrain( defenctController, cnt );
						}
					}
				}
			}

			// 敵の与ダメージ計算.
			if(grave_save == false)
			{
				// An enemy taking a landed normal or combo hit grants a yell point. Melee skills
				// and the ComboCounter phase are excluded.
				if(UnityUtility.isEnemy(Stand))
				{
					// Only landed hits count.
					if(isDodge == false)
					{
						// Only normal and combo attacks count.
						if(UnityUtility.isNormal(prm.attackType) ||
								UnityUtility.isCombo(prm.attackType))
						{
							// Melee skills and the ComboCounter phase are excluded.
							if(	(prm.isMeleeSkill == false)  &&
								unitRoot.CounterPhase != UnitRootController.CounterPhaseType.ComboCounter)
							{
								// Grants the yell point for the hit.
								GamePlayManager.Instance.YellGainPoint(MpUtility.YellGainType.AttackHit);
							}
						}
					}
				}
			}

			// クリティカル制御.
			if(grave_save == false && isCritical == true )
			{
				// Plays the critical animation when the hit crit and the unit was alive before it.
				StartCriticalAnimation( prm.handler );
			}
		}

        // ダメージを返す.
		buffHelper.IsBuffIgnore = false;

		// This is the only exit, reached just after IsBuffIgnore is cleared. The total is zero in
		// the dodge-only pass.
		return totalDamage;
    }
}//class UnitController
