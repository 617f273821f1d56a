/*
 * Runs a skill attack for a unit whose range starts from the 2×2 block (col, row) to (col + 1, row
 * + 1). The direction handlers fill the inherited queLayer queues through PreparePushQueue and
 * PushQueue, with one queue per timing layer. PlayAction then calls AttackAction, which drains
 * those queues and starts timed coroutines for damage, pointer effects, traps and the final
 * Finish. nRapid, chosen from model.prm3 on each play, repeats every hit as rapid shots 0.2 s
 * apart. In homing mode, homingSemaphore and isEndHomingDerivation control when Finish runs: it
 * happens after the last pending hit and after any derived attacks have ended, whichever comes
 * last. The Derivation_ handlers repeat the same range shapes from a single cell for derived
 * attacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LargeSkillAttackController : SkillController
{
	private	static	string	TAG = "LSkillAttackController";
	//=========================================================================
	//	フィールド変数
	//=========================================================================
	private	int		nRapid;				// ラピット回数
	/// <summary>
	/// Seconds added before a unit's hits land. Play resets it every time: 0 for a secondary play
	/// and 0.3 otherwise, plus 0.5 when isCo011 is set.
	/// </summary>
	private	float	delayTime = 0.3f;	// スキル発動までのディレイタイム
	/// <summary>
	/// One dictionary per rapid shot, mapping a defender Uid to its hit count within that shot.
	/// AttackExec indexes it by shot number, so its length must equal nRapid. The homing hit path
	/// only uses index 0.
	/// </summary>
	private	Dictionary<int, int>[]	unitHitCounts;
	/// <summary>
	/// Barrier charges left per defender Uid, filled before any hit is scheduled. Each hit reads a
	/// value above 0 as its barrier flag and then decrements it, so AbilityBarrier 2 flags only the
	/// first two hits.
	/// </summary>
	private Dictionary<int, int> barrierCounts;

    //------------------------------------------------------
    //  ホーミング誘導関連
    //------------------------------------------------------
    private int                 homingSemaphore;       //誘導中の攻撃枚数
    /// <summary>
    /// hitCountStacks copied and multiplied by nRapid, giving the number of hits each Uid still
    /// expects during homing. AttackExecAfterDelay counts it down to set ReceivingHomingAttack.
    /// </summary>
    private Dictionary<int, int> homingAttackCount;     //ホーミング誘導中に対象が受ける攻撃発生回数
    /// <summary>
    /// AttackAction sets this false when a homing attack has derivations, and
    /// homingDerivationEndWait sets it true again. Finish on the homing path only runs while it is
    /// true and homingSemaphore has dropped to zero.
    /// </summary>
    private bool                isEndHomingDerivation;  //ホーミング誘導中の誘導処理が終わったか否か


	//=========================================================================
	//	メソッド
	//=========================================================================
	/// <summary>ラピット回数選択</summary>
	private	void ChoiceRapidShotCount()
	{
		//-------------------------------------------------------------------
		if(11 < RapidShotCountPrm)
		{
			// Values above 11 hold a range as two digits: the tens digit is the minimum and the
			// ones digit is the maximum. For example, prm3 = 25 gives min 2 and max 5.
			int min = RapidShotCountPrm / 10 % 10;
			int max = RapidShotCountPrm % 10;
			if( min < max )
			{
				// A real range draws through Mathfx.Range with max + 1 as the upper argument, e.g.
				// Range(Generic, 2, 6). This path returns before the clamp below.
				nRapid = Mathfx.Range( Mathfx.Rkey.Generic, min, max +1 );
				return;
			}
			else
			{
				// If the digits are equal or reversed, the ones digit is used: 31 gives 1 and 55
				// gives 5. A value such as 30 gives 0 here, which the clamp below turns into 1.
				nRapid = RapidShotCountPrm % 10;
			}
		}
		else
		{
			// Values up to 11 are used as they are, so 11 means eleven shots, not a range.
			nRapid = RapidShotCountPrm;
		}

		// Zero or negative counts become one shot, so at least one rapid shot is always scheduled
		// on these paths.
		if( nRapid <= 0 )
		{
			nRapid = 1;
		}
	}

	/// <summary>ラピットショット回数</summary>
	private	int		RapidShotCountPrm
	{
		get
		{
			return model.prm3;
		}
	}

    /// <summary>
    /// This empty override means the base Update never runs for this controller. All timing comes
    /// from the coroutines started in Play and AttackAction.
    /// </summary>
    protected override void Update()
    {
        
    }
	/// <summary>プレイ開始</summary>
	public override void Play( System.Action<int[]> m, int[] param = null )
	{
        // Clears counts left from an earlier play. PushQueue increments hitCountStacks, and homing
        // multiplies those counts, so stale entries would inflate homingAttackCount.
        hitCountStacks.Clear();
        ChoiceRapidShotCount();

		base.Play( m, param );

		// Example: a primary play gets 0.3 s, or 0.8 s with isCo011. A secondary play gets 0 s, or
		// 0.5 s with isCo011.
		delayTime = secondary ? 0f : 0.3f;

		if( isCo011 )
		{
			delayTime += 0.5f; // カレン専用処理の場合はさらに+0.5秒
		}

		if( !secondary )
		{
			handler.PlayLargeSkillAnimation( true );
		}


		StartCoroutine( InitPlayAction( model.cid, 0f, 0f ) );
	}
	/// <summary>アクション前処理</summary>
	protected	override void PlayAction( float _param )
	{
		base.PlayAction( 0f );
		// addDelay is built up here before AttackAction reads it. It starts with the
		// IgnoreBuffAction delay, then adds the value ReliefPenetrationAction returns when given
		// addDelay + 0.1.
		addDelay = IgnoreBuffAction( 0f );
        addDelay += ReliefPenetrationAction(addDelay + 0.1f);
        // AttackAction must run last, because every hit, trap and finish delay it schedules
        // includes addDelay.
        AttackAction();
	}


	/// <summary>アタックアクション</summary>
	private	void AttackAction()
	{
		//-------------------------------------------------------------------
		int		count = 0;
		int		max_layer_count = 0;
        // Both are reset for each attack. isEndHomingDerivation starts true, so an attack without
        // derivations can finish as soon as the semaphore reaches zero.
        homingSemaphore = 0;
        isEndHomingDerivation = true;
        if (isEnableHoming)
        {
            // nRapid is passed by reference, so the homing re-queue can change the shot count.
            // Everything below uses the updated value, including the multiplication into
            // homingAttackCount.
            ReEnqueueForHoming( ref nRapid, model.prm4);
            //対象ＵＩＤ毎の誘導時に発生する攻撃回数も求める
            homingAttackCount = new Dictionary<int, int>(hitCountStacks);
            // Example: a unit queued twice with nRapid 3 expects 6 hits. The loop reads keys from
            // hitCountStacks and writes only to the copy.
            foreach (int key in hitCountStacks.Keys)
            {
                homingAttackCount[key] *= nRapid;
            }


            // On the homing path this replaces addDelay instead of adding to it, so the delays
            // built in PlayAction are dropped.
            addDelay = IgnoreBuffActionForHoming();

            if (HasDerivation)
            {
                //派生処理が終えるのを待たなければならない
                isEndHomingDerivation = false;
            }
        }

		// Allocated only after nRapid is final, so there is exactly one dictionary per rapid shot.
		unitHitCounts = new Dictionary<int, int>[ nRapid ];
		for( int i=0; i<unitHitCounts.Length; ++i )
		{
			unitHitCounts[ i ] = new Dictionary<int, int>( UnityUtility.IntComparer );
		}

		barrierCounts = new Dictionary<int, int>( UnityUtility.IntComparer );
		// Uses a ToArray snapshot, which leaves the queues intact. Every defender's charges are
		// therefore known before the loops below drain the queues and schedule the first hit.
		for( int i = 0; i < queLayer.Length; ++i )
		{
			SkillController.StDefData[]	editorData = queLayer[ i ].ToArray();
			foreach( SkillController.StDefData work in editorData )
			{
				if( work.defender != null )
				{
                    // Without homing, the barrier is added once per queued entry: a defender
                    // queued in two layers with AbilityBarrier 1 gets 2 charges. With homing, it
                    // is set to AbilityBarrier once.
                    if(!isEnableHoming) 
					barrierCounts[ work.defender.Uid ] = UnityUtility.GetValue( barrierCounts, work.defender.Uid ) + work.defender.Model.AbilityBarrier;
                    else //ホーミング誘導時はこちら
                        barrierCounts[work.defender.Uid] = work.defender.Model.AbilityBarrier;
                }
			}
		}
        //ホーミング誘導ならば

        if (isEnableHoming)
        {
            // late holds the latest landing time of any derived homing entry, and it sets how long
            // homingDerivationEndWait waits.
            float late = 0f; //誘導処理が終わるまで時間
            for( int i = 0; i < queLayer.Length; ++i )
            {
                if (queLayer[i].Count < 1)
                    continue;

                // count rises once per entry here, not once per layer as in the non-homing loop,
                // so each successive target is staggered by a further 0.2 s.
                while(queLayer[i].Count > 0)
                {
                    
                    StDefData work = queLayer[i].Dequeue();

				    int forceRapid = work.nForceRapid;
				    if( forceRapid <= 0 )
				    {
					    forceRapid = 1;
				    }

					//派生攻撃はエフェクト再生しない
					if( work.isDerivation == false )
					{
						// Example for a unit attacker with delayTime 0.3, addDelay 0, count 2 and
						// delayIndex 1: the effect starts at 0.3 + (2 + 1) × 0.2 = 0.9 s.
						StartCoroutine( PlayEffectAfterDelayHoming( forceRapid, handler.AssetId,
						(handler.IsUnit ? delayTime : 0f) + addDelay + (count + work.delayIndex) * 0.2f
						, work) );
					}

					//誘導先がユニットなら誘導中カウンターをプラス
					if( work.defender != null )
					{
						// Only entries with a defender are counted. This matches the decrement,
						// which happens only in AttackExecAfterDelay, and that method only runs
						// for a defender.
						++homingSemaphore;
					}


                    // The hit lands HomingEmitter.HOMING_TIME after the effect starts.
                    float limit_time =
                        (handler.IsUnit ? delayTime : 0f) + addDelay + (count + work.delayIndex) * 0.2f + HomingEmitter.HOMING_TIME;

					//派生攻撃なら、Delay + 内部処理 + 誘導時間分 "だけ" 遅延する
					if( work.isDerivation )
					{
        					// Derived entries ignore delayTime and count. Example: addDelay 0.1,
        					// delayIndex 1 and layer 2 give 0.1 + 0.3 + 0.4 + HOMING_TIME, and the
        					// largest such time is kept in late.
        					limit_time =
							addDelay + work.delayIndex * 0.3f + HomingEmitter.HOMING_TIME
							+ i * 0.2f; //同時着弾するよりも順番に着弾したほうがなめらかに見えるので時間差をつける
					if( limit_time > late )
					{
						late = limit_time;
					}
					}


                    // The last argument is true only for the entry that empties its layer, so one
                    // hit per layer receives isHomingAwakenBonusChkTiming = true.
                    StartCoroutine( AttackExec( work,
                        work.dir,
                        work.col,
                        work.row,
                        work.index,
                        //スキル発動・誘導するまでの時間
                        limit_time,
                        count,
                        queLayer[i].Count == 0 ) );

                    if( max_layer_count < work.delayIndex )
                    {
                        max_layer_count = work.delayIndex;
                    }
                    ++count;
                }
            }

			//派生がなければ誘導終了

            if (late > 0f)
            {
                // Example: late 1.5 with nRapid 3 waits 2.1 s before the derivations count as
                // ended.
                StartCoroutine(homingDerivationEndWait(late + nRapid * 0.2f));
            }
            else
            {
                // With no derived landings there is nothing else to wait for, so the last homing
                // shot may call Finish.
                isEndHomingDerivation = true;
            }

            float final = 0f;
			//攻撃対象なし
			if (count == 0)
            {
               // With no entries, no hit will ever call Finish, so a timer is used instead. Since
               // count is 0, it waits delayTime (units only) + addDelay + 0.4 + HOMING_TIME.
               final =
                    (handler.IsUnit ? delayTime : 0f) + addDelay + (count + 2) * 0.2f  + HomingEmitter.HOMING_TIME;

                StartCoroutine(FinishAfterDelay(final));
            }
        }
        else
        {
       

		// For units, a trap waits this extra time on top of its hit time; isCo011 lengthens the
		// wait by a further 0.65 s.
		float trapWait = delayTime;

		if( isCo011 )
		{
			//カレン専用処理中のスキルダメージは長く溜める
			StartCoroutine( PlayEffectAfterDelayCo011( handler.AssetId,
				(handler.IsUnit ? delayTime : 0f) + addDelay
				, !IsActiveOptBit( GameUtility.SKILL_OPTBIT_SPECIAL_EFFECT_JUDGE ) ) );

			trapWait = delayTime + 0.65f;
		}

		// count rises once per non-empty layer, because empty layers continue before the
		// increment. All entries in a layer share a start time, shifted only by their delayIndex,
		// and the next layer comes 0.2 s later.
		for( int i=0; i<queLayer.Length; ++i )
		{
			if( queLayer[ i ].Count < 1 )
			{
				continue;
			}

			while( queLayer[ i ].Count > 0 )
			{
				StDefData work = queLayer[ i ].Dequeue();

				// Example for a unit attacker: addDelay 0, delayTime 0.3, count 1 and delayIndex 0
				// give 0.5 s. The layer index i is passed on and later used to build attackLayer.
				StartCoroutine( AttackExec(
					work, 
					work.dir, 
					work.col, 
					work.row,
					work.index,
						addDelay +
						(handler.IsUnit ? delayTime : 0f) +
						(count + work.delayIndex) * 0.2f, //プレイヤーでは、0.2秒刻みで上から順にダメージ計算実行
					i ) );

				if( HasTrapSkill( work.trapModel ) )
				{
					// 罠は重複配置関係をトラップスキルの重複の方式で判定
					if( work.isForcePlaceTrap
					 || CanPlaceTrapTarget( handler, work.defender ) )
					{
						// Using the same example, the trap waits 0.3 + 0 + 0.3 + 0.2 + 0.02 = 0.82
						// s. For non-units it lands exactly 0.02 s after the matching hit.
						StartCoroutine( SetTrapExec(
							work,
							(handler.IsUnit ? trapWait : 0f) +
							addDelay +
							(handler.IsUnit ? delayTime : 0f) +
							(count + work.delayIndex) * 0.2f +
							0.02f ) ); // 慣例的に攻撃をした後に
							// 罠を一致時間できた場合に備えて
							// 攻撃したユニットが生存しやすいように
							// 攻撃ヒット時間に 0.02 秒足した時間を
							// 罠のディレイとする
					}
				}

				if( max_layer_count < work.delayIndex )
				{
					max_layer_count = work.delayIndex;
				}
			}
			count++;
		}

		// count は選んだレイヤー数（後で参照される）
		// max_layer_count は最も遅い発動レイヤー番号
		// どちらかの大きい方に置いておく
		if( count < max_layer_count )
		{
			count = max_layer_count;
		}

		if( handler.IsUnit )
		{
			// uid holds a bool. It is true when playUnit has a nonzero Skill2, which raises the
			// tail wait from 0.6 s to 1 s.
			bool	uid = false;
			if( playUnit != null )
			{
				uid = ( playUnit.Skill2 != 0 );
			}
			// Example: count 2, nRapid 3, Skill2 set, delayTime 0.3 and addDelay 0 give (2 + 3) ×
			// 0.2 + 1 + 0.3 = 2.3 s.
			float	wait = ( ( count + nRapid ) * 0.2f ) +  ( uid ? 1f : 0.6f ) + delayTime + addDelay;

			if( isCo011 )
			{
				// With isCo011, the computed value is ignored and the attack always finishes after
				// 2.2 s.
				wait = 2.2f;
			}
			StartCoroutine( FinishAfterDelay( wait ) );
		}
		else
		{
			// Non-unit handlers finish at the last rapid shot of the last layer: count 2, nRapid 3
			// and addDelay 0 give (2 + 3 − 1) × 0.2 = 0.8 s.
			StartCoroutine( FinishAfterDelay( ((count + nRapid - 1) * 0.2f) + addDelay ) );
		}

    }
}


	/// <summary>
	/// Creates the trap after delayTime from defData.trapModel.prm6, at the queued cell and on the
	/// handler's stand. Nothing is created when playUnit is null.
	/// </summary>
	private	IEnumerator SetTrapExec(
		StDefData	defData,
		float		delayTime
		)
	{
		//-------------------------------------------------------------------
		yield return new WaitForSeconds( delayTime );

		if( playUnit != null )
		{
			// The set-trap sound is played only for trap-only skills.
			if( IsTrapSetOnly && fieldRoot != null )
			{
				FieldRootController.PlaySeSetTrap();
			}

			fieldRoot.CreateFieldSkill(
				playUnit,
				defData.trapModel.prm6,
				defData.col,
				defData.row,
				0,
				handler.Stand,
				true,
				GameUtility.Attr.Num,
				0,
				null );
		}
	}


	/// <summary>
	/// Handles one queued entry after delayTime. It picks the attribute and computes the damage
	/// once. It then either spreads that damage over nRapid delayed shots through
	/// AttackExecAfterDelay, or on the homing path applies a single knock-back hit at once. layer
	/// is the queue index without homing and the running count with homing.
	/// </summary>
	private	IEnumerator AttackExec(
		StDefData	defData, 
		GameUtility.MoveDir 	dir,
		int 	col,
		int		row,
		int		index,
		float	delayTime,
		int		layer,
        bool isHomingAwakenBonusChkTiming = false)
	{
		//-------------------------------------------------------------------
		yield return new WaitForSeconds( delayTime );

		// Trap-only skills deal no damage here; SetTrapExec places their trap.
		if( IsTrapSetOnly )
		{
			yield break;
		}


		Dmg		dmg = new Dmg( 0 );
		// Attribute order: the trap model's attribute when the entry has a trap model that has
		// one, otherwise the skill model's, otherwise the handler's. A trap model without an
		// attribute falls back to the handler, not to the model.
		int		attr = (int)handler.Attr;
		if( defData.trapModel != null )
		{
			if( HasSkillAttribute( defData.trapModel ) )
			{
				attr = (int)GetSkillAttribute( defData.trapModel );
			}
		}
		else
		{
			if( HasSkillAttribute( model ) )
			{
				attr = (int)GetSkillAttribute( model );
			}
		}


		bool	dmyIsLSBoot;
		bool	dmyIsFSBoot;
		// The two out flags are thrown away. This single damage value is reused for every rapid
		// shot.
		dmg = CalcDamage( defData, out dmyIsLSBoot, out dmyIsFSBoot, null, UnityUtility.isSkill( atkType ) );
		// Stun types replace the damage with CalcStunDamage, except for a unit's non-skill attack,
		// which keeps the CalcDamage value.
		if( !UnityUtility.isSkill( atkType ) && handler.IsUnit )
		{
			// ノーマルアタック中はダメージ表示しない
		}
		else if( IsStunType )
		{
			dmg = new Dmg( CalcStunDamage( ref defData ) );
		}


		UnitController	defender = defData.defender;

        //------------------------------------------
        //   誘導しない場合の処理
        //------------------------------------------
        if (model.prm4 < 1 || HasDerivation )
        {
            // This non-homing path is also taken whenever derivations exist. It schedules one shot
            // per rapid count, each 0.2 s after the previous one.
            for (int j = 0; j < nRapid; j++)
            {
                // attackLayer packs the layer and the shot number: layer 2, shot 1 gives 21.
                int attackLayer = layer * 10 + j;

                if (defender == null)
                {
                    // 罠無し、罠強制配置の場合はポインタ処理を演出しない
                    if (defData.isForcePlaceTrap == false)
                    {
                        // Stun types pass −1, so PlayEffectAfterDelay shows the stun-damage effect
                        // instead of the attack pointer.
                        StartCoroutine(
                            PlayEffectAfterDelay(col, row, j * 0.2f, attr, IsStunType ? -1 : 0, defData, index, attackLayer));
                    }
                }
                else
                {
                    // The barrier flag is read before the decrement, and the decrement happens
                    // when the shot is scheduled, not when it lands. isLastShot marks shot nRapid
                    // − 1, and only that shot drives the homing finish.
                    StartCoroutine(
                        AttackExecAfterDelay(defData, dir, dmg, 1, index, j * 0.2f, j == nRapid - 1, unitHitCounts[j], (barrierCounts[defData.defender.Uid] > 0), 
                            isHomingAwakenBonusChkTiming
                            , attackLayer));
                    barrierCounts[defData.defender.Uid]--;
                }
                // フィールドオブジェクト崩しが働いていたら
                // フィールドオブジェクト壊しパーティクルで削除
                if (IsFieldObjBreak(defData.col, defData.row))
                {
                    fieldRoot.StartRemoveFieldObj(defData.col, defData.row, j * 0.2f + 0.4f, 1.0f);
                }
            }
        }
        else //ホーミング誘導を行う場合の処理
        {
           
            // Homing path: one hit per entry with no shot loop. The travel time is already part of
            // delayTime.
            if (defender == null)
            {
                // 罠無し、罠強制配置の場合はポインタ処理を演出しない
                if (defData.isForcePlaceTrap == false)
                {
                        StartCoroutine(
                            PlayEffectAfterDelay(col, row, 0f, attr, IsStunType ? -1 : 0, defData, index, 0));

                    // フィールドオブジェクト崩しが働いていたら
                    // フィールドオブジェクト壊しパーティクルで削除
                    if (IsFieldObjBreak(defData.col, defData.row))
                    {
                        // Here the field-object removal is only scheduled for empty cells that are
                        // not forced trap placements.
                        fieldRoot.StartRemoveFieldObj(defData.col, defData.row, 0.4f, 1.0f);
                    }
                }
                }
                else
                {
                    // Homing hits count only in the first dictionary, so repeated entries on one
                    // Uid get hit numbers 1, 2, 3 and so on.
                    int hitCount = UnityUtility.GetValue(unitHitCounts[0], defData.defender.Uid) + 1;
                    unitHitCounts[0][defData.defender.Uid] = hitCount;

                    // prm4 == 1 gives a normal knock-back and larger values give a blow. The hit
                    // number becomes −1 with IsBarrierBreak, and the barrier flag is read before
                    // the decrement below.
                    unitRoot.AttackKnockBackAction(defender.Uid,
                         dir,
                         unitPos, (model.prm4 == 1 ? GameUtility.KnockBackType.Normal : GameUtility.KnockBackType.Blow),
                         dmg,
                         handler.StunAtk, GameUtility.DamageType.Val, 1, 0, 0, 0, 0,
                         (GameUtility.Attr)attr, handler.Sub1Attr, handler.Sub1AttrLv, handler.Sub2Attr, handler.Sub2AttrLv,
                         atkType, false, GameManager.Instance.CriticalRate,
                         index,
                         null,
                         false,
                         handler,
                         IsStunType,
                         IsIgnoreBuff,
                         IsBarrierBreak ? -1 : hitCount,
                         GetEffectLv(model, GameUtility.Size.Large, defData.isDerivation),
                         (barrierCounts[defData.defender.Uid] > 0)
						,false, false, false //hasDrain, hasPenetration, isActionBreak
						, IsReliefPenetration
				);
					barrierCounts[defData.defender.Uid]--;
                    if (IsStunType)
                    {
                        // Stun-type homing hits add StunUpValue and apply the total as stun on the
                        // defender.
                        dmg += (int)StunUpValue;
                        defData.defender.AddStunWithEffect((int)dmg.Val, index, true, false, false, (GameUtility.Attr)attr);
                    }
                }
        }
	}


	/// <summary>
	/// Delivers one rapid shot after delayTime. Stun types only pass stun on through
	/// PlayEffectAfterDelay. Other types update the shot's hit count and call the defender's skill
	/// or melee receive method. On the last non-stun shot of a homing attack, it also releases one
	/// homingSemaphore slot.
	/// </summary>
	private	IEnumerator AttackExecAfterDelay(
		StDefData	defData,
		GameUtility.MoveDir	dir,
		Dmg			dmg,
		int			atkCnt,
		int			index,
		float		delayTime,
		bool		isLastShot,
		Dictionary<int, int> hitCounts,
		bool		isBarrier,
        bool isHomingAwakenBonusChkTiming = false,
        int attackLayer = 0)
	{
		//-------------------------------------------------------------------
		yield return new WaitForSeconds( delayTime );


		// Uses the same attribute order as AttackExec, evaluated again after the wait.
		int		attr = (int)handler.Attr;
		if( defData.trapModel != null )
		{
			if( HasSkillAttribute( defData.trapModel ) )
			{
				attr = (int)GetSkillAttribute( defData.trapModel );
			}
		}
		else
		{
			if( HasSkillAttribute( model ) )
			{
				attr = (int)GetSkillAttribute( model );
			}
		}

		if( IsStunType )
		{
			// The raised stun value goes to PlayEffectAfterDelay, where a positive value adds stun
			// and calls playUnit's GetStunDmgUp. Stun types make no receive call.
			dmg += (int)StunUpValue;

			StartCoroutine( PlayEffectAfterDelay( defData.col, defData.row, 0f, attr, dmg.Val, defData, index, 0 ) );
		}
		else
		{
			// Example: a defender hit by two entries in the same shot gets hit numbers 1 and then
			// 2.
			int		hitCount = UnityUtility.GetValue( hitCounts, defData.defender.Uid ) + 1;

			if(isEnableHoming)
            {
                // With homing, every hit is number 1. Derived entries also show their pointer
                // effect, delayed once more by delayTime.
                hitCount = 1;

                if (defData.isDerivation)
                {
                    StartCoroutine(
                        PlayEffectAfterDelay(defData.col, defData.row, delayTime, attr, IsStunType ? -1 : 0, defData, index, attackLayer));
                }
            }

			hitCounts[ defData.defender.Uid ] = hitCount;





		//---------------------------------------------------------------------
		//スキル誘導中であるかの有無
        defData.defender.ReceivingHomingAttack = (isEnableHoming && UnityUtility.GetValue(homingAttackCount, defData.defender.Uid) > 1);
        // The flag stays true while more than one expected hit remains. With 3 expected hits, the
        // first two see 3 and 2 and set it, and the third sees 1 and clears it.
        if (defData.defender.ReceivingHomingAttack)
        {
            --homingAttackCount[defData.defender.Uid];
        }

		if( UnityUtility.isSkill( atkType ) )
		{
			//-----------------------------------------------------------------
				defData.defender.ReceiveAttackSkillAttack(
				dmg, atkCnt, dir, (GameUtility.Attr)attr, handler, index, IsIgnoreBuff, isLastShot,
				 IsBarrierBreak ? -1 : hitCount,
				GetEffectLv( model, GameUtility.Size.Large, defData.isDerivation ),
				isBarrier,
                isCo011 || isEnableHoming,      //ヒットエフェクトを再生しないか
                isEnableHoming,  //誘導中ならTrue
				false,
                isHomingAwakenBonusChkTiming,
				IsReliefPenetration
			);
		}
		else
		{
				// Non-skill attacks use hit number 1, or −1 with IsBarrierBreak, instead of the
				// running hitCount, and also pass attackLayer.
				defData.defender.ReceiveAttackMeleeSkill(
				dmg, atkCnt, dir, (GameUtility.Attr)attr, atkType, handler, index, IsIgnoreBuff, isLastShot,
				IsBarrierBreak ? -1 : 1,
				false,
                isEnableHoming,
                attackLayer,
				ColSkill.None,
				false,
				DodgeType.None,
				IsReliefPenetration
				);
		}
		
		}

		// Only the last shot of a non-stun hit can end the skill. Homing waits a further 0.2 s
		// before touching the semaphore.
		if(isLastShot && !IsStunType )
		{
            if (isEnableHoming)
            {
                yield return new WaitForSeconds(0.2f);
            }

			if (isEnableHoming)
			{
				--homingSemaphore;

                // If derivations are still running at this point, homingDerivationEndWait calls
                // Finish later instead.
                if ( homingSemaphore == 0 && isEndHomingDerivation)
				{
					Finish(true);
				}
                else if (homingSemaphore < 0 && isEndHomingDerivation)
                {   
                    //ここに来たら想定外
					Finish(true);
                }
			}
		}
	}


	/// <summary>
	/// stundmg selects the effect. A positive value adds that much stun to the defender, a negative
	/// value shows the stun-damage effect on the cell, and zero shows the skill pointer, which
	/// isCo011 suppresses. Non-skill attacks skip all of this and play the melee effect for
	/// attackLayer.
	/// </summary>
	private	IEnumerator PlayEffectAfterDelay( int col, int row, float delayTime, int attr, long stundmg, StDefData defData, int index, int attackLayer )
	{
		//-------------------------------------------------------------------
		yield return new WaitForSeconds( delayTime );

        if (!UnityUtility.isSkill(atkType))
        {
            var   targetPosition  = unitRoot.FiledDefaultPos[ col, row ];
            var   targetArrow = new Vector3(targetPosition.x, targetPosition.y, UnitController.layer1);
            StartCoroutine(PlayMeleeSkillEffect((GameUtility.Attr)attr, targetArrow, attackLayer, true));
            yield break;
        }

		if( stundmg != 0 )
		{
			if( stundmg > 0 )
			{
				if( defData.defender != null )
				{
					// Stun needs a defender; playUnit's GetStunDmgUp(true) follows it.
					defData.defender.AddStunWithEffect( (int)stundmg, index, true, false, false, (GameUtility.Attr)attr );

					if( playUnit != null )
					{
						playUnit.GetStunDmgUp( true );
					}
				}
			}
			else
			{
				GameObject	effectObj = GameFactory.Instance.CreateEffect( GameEffect.StunDmgSkill );
				Vector2 targetPosition = unitRoot.FiledDefaultPos[ col, row ];
				effectObj.transform.localPosition = new Vector3( targetPosition.x, targetPosition.y, UnitController.layer1 );

				EffectController	ec = effectObj.GetComponent< EffectController >();
				ec.Play();
			}
		}
		else
        {
			// カレン専用処理中のスキルダメージは
			// ポインタエフェクトは未表示
			//---------------------------------------------------------------
			if( !isCo011 )
			{
				GameObject	effectObj = GameFactory.Instance.CreateSkillAtkEffect( (GameUtility.Attr)attr, GetEffectLv( model, GameUtility.Size.Large, defData.isDerivation ) );
				Vector2 targetPosition = unitRoot.FiledDefaultPos[ col, row ];
				effectObj.transform.localPosition = new Vector3( targetPosition.x, targetPosition.y, UnitController.layer1 );

				EffectController	ec = effectObj.GetComponent< EffectController >();
				ec.Play();
            }
        }
	}

	//=========================================================================
	//	選択
	//=========================================================================
	private	void PushQueue( int col, int row, int layer, GameUtility.MoveDir dir, int delayIndex = 0, bool isDerivation = false )
	{
		//-------------------------------------------------------------------
		if( col < 0 || GamePlayManager.F_COL <= col )
		{
			// Cells outside F_COL × F_ROW are dropped before checkFlg is read or written.
			return;
		}
		if( row < 0 || GamePlayManager.F_ROW <= row )
		{
			return;
		}

		// 派生の場合は未使用フィールドでも
		// ヘビーストリーム射法が地面を壊す（荒野）にて
		// 壊れた我魔人マスが再度使用される必要がある
		if(  checkFlg[ col, row ]
		 && !isDerivation )
		{
			// checkFlg stops normal range actions from queuing a cell twice. Derived pushes
			// neither check nor set it, so a derivation can revisit a cell that was already
			// queued.
			return;
		}

		if( !isDerivation )
		{
			checkFlg[ col, row ] = true;
		}

		UnitController ctrl = unitRoot.GetUnitController( col, row );
		if( ctrl == null ) //ユニットが存在しないはいけない
		{
			// An empty cell is queued with no defender, so only the pointer effect plays there. It
			// is not counted in hitCountStacks and does not start a derivation.
			queLayer[ layer ].Enqueue( new StDefData( null, dir, col, row, 0, isDerivation, delayIndex, model, null, false, 0, GameUtility.CmnDir.None, false ) );
			return;
		}

		if( IsFieldObjBreak( col, row ) )
		{
			FieldObjController	foc = fieldRoot.GetFieldObj( col, row );
			if( foc != null )
			{
				// This adds an extra defender-less entry for the field-object removal. The unit on
				// the cell is still checked and may be queued as well.
				queLayer[ layer ].Enqueue( new StDefData( null, dir, col, row, 0, isDerivation, delayIndex, model, null, false, 0, GameUtility.CmnDir.None, false ) );
			}
		}

		if( handler.IsUnit )
		{

			// When bit 0x40000000 of Range is set, a unit attacker skips its own cell.
			if(  ( ( Range & 0x40000000 ) > 0 ) 
			  && ( ctrl == handler ) )
			{
				return;
			}

			if(   ctrl.Dead
			  ||  ctrl.Grave
			  ||  IsNotTargetStand( ctrl.Stand )
			  || !GameUtility.IsTargetByTypeAttr( ctrl.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false ) )
			{
				// For a unit attacker, an invalid target still queues a defender-less forced-trap
				// entry when CanForceTrap allows it. Non-unit attackers simply drop the cell.
				if( CanForceTrap( handler ) )
				{
					queLayer[ layer ].Enqueue( new StDefData( null, dir, col, row, 0, isDerivation, delayIndex, model, null, true, 0, GameUtility.CmnDir.None, false ) );
				}

				return;
			}
		}
		else
		{
			if(  ctrl.Dead
			  ||  ctrl.Grave
			  || !GameUtility.IsTargetByTypeAttr( ctrl.Model, model.targetType, model.target, 0, (GameUtility.Condition)model.pairCond, (GameUtility.Condition)model.typeCond, false ) )
			{
				return;
			}
		}


		// Large units get 1 added to the GetUnitIndex value; the index is passed to the damage and
		// effect calls.
		int		index = unitRoot.GetUnitIndex( col, row );

		if( UnityUtility.isLarge( ctrl.Size ) )
		{
			++index;
		}

		queLayer[ layer ].Enqueue( new StDefData( ctrl, dir, col, row, index, isDerivation, delayIndex, model, null, CanForceTrap( handler ), 0, GameUtility.CmnDir.None, false ) );


//ホーミングでもここでヒットさせて
//誘導時の誘導AF索敵可能な(？)数を出す
		if( hitCountStacks.ContainsKey( ctrl.Uid ) )
		{
			// Counts how often each Uid was queued, derivations included. Homing multiplies this
			// count by nRapid.
			++hitCountStacks[ ctrl.Uid ];
		}
		else
		{
			hitCountStacks[ ctrl.Uid ] = 1;
		}

        //ホーミングの有無を判定
		DerivationExec( dir, isDerivation, col, row, layer, ctrl, model.prm4, 0 );
	}


	/// <summary>
	/// Filter in front of PushQueue. Non-unit handlers push only cells holding a unit they can hit,
	/// and ignoreUnit has no effect for them. Unit handlers push every cell unless ignoreUnit is
	/// true.
	/// </summary>
	private	void PreparePushQueue( int c, int r, int layer, GameUtility.MoveDir dir, bool ignoreUnit = false, int delayIndex = 0, bool isDerivation = false )
	{
		//空を飛ぶ攻撃かどうか
		if( handler != null && !handler.IsUnit )
		{
			// 地味だけど高速化
			UnitController ctrl = unitRoot.GetUnitController( c, r );
			if( ctrl != null && handler.IsHit( ctrl.Stand, false ) )
			{
				PushQueue( c, r, layer, dir, delayIndex, isDerivation );
			}
		}
		else
		{
			if( false == ignoreUnit )
			{
				PushQueue( c, r, layer, dir, delayIndex, isDerivation );
			}
		}
	}


	//-------------------------------------------------------------------------
	/// <summary>自分の上下左右</summary>
	protected	override	void	SelfAction( int col, int row, int option = 0 )
	{
		// vFlag is passed as ignoreUnit. While it stays true, a unit attacker pushes nothing and a
		// non-unit attacker pushes only (col, row). It turns false with a possible forced trap or
		// field-object breaking on any of the four cells, and then all four cells are pushed.
		bool	vFlag = true;
		if( handler != null && handler.IsUnit )
		{
			if( CanForceTrap( handler ) )
			{
				vFlag = false;
			}
		}

		// フィールドオブジェクト壊しが働いていたら
		// (2014/06/20 現在予定なし）
		// 効果範囲が大きいので1マス分を壊れなくするのはやめる
		if( IsFieldObjBreak( col + 0, row + 0 )
		 || IsFieldObjBreak( col + 1, row + 0 )
		 || IsFieldObjBreak( col + 0, row + 1 )
		 || IsFieldObjBreak( col + 1, row + 1 ) )
		{
			vFlag = false;
		}

		if( vFlag )
		{
			PreparePushQueue( col + 0, row + 0, 1, GameUtility.MoveDir.None, vFlag, option, (option == 0) ? false : true );
		}
		else
		{
			PreparePushQueue( col + 0, row + 0, 1, GameUtility.MoveDir.None, vFlag, option, (option == 0) ? false : true );
			PreparePushQueue( col + 1, row + 0, 1, GameUtility.MoveDir.None, vFlag, option, (option == 0) ? false : true ); 
			PreparePushQueue( col + 0, row + 1, 1, GameUtility.MoveDir.None, vFlag, option, (option == 0) ? false : true );
			PreparePushQueue( col + 1, row + 1, 1, GameUtility.MoveDir.None, vFlag, option, (option == 0) ? false : true );
		}
	}
	/// <summary>左上</summary>
	protected	override	void	TLAction( int col, int row, int option = 0 )
	{
		// Offsets are measured from the 2×2 origin: up is col − 1, down is col + 2, left is row −
		// 1 and right is row + 2. A nonzero option becomes the delayIndex and marks the push as a
		// derivation.
		PreparePushQueue( col - 1, row - 1, 1, GameUtility.MoveDir.TL, false, option, (option == 0) ? false : true );
	}
	/// <summary>上</summary>
	protected	override	void	TAction( int col, int row, int option = 0 )
	{
		PreparePushQueue( col - 1, row + 0, 1, GameUtility.MoveDir.T, false, option, (option == 0) ? false : true );
		// With option 0, both cells along the block's edge are pushed; derived pushes take only
		// the first.
		if( option == 0 )
		{
			PreparePushQueue( col - 1, row + 1, 1, GameUtility.MoveDir.T, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>右上</summary>
	protected	override	void	TRAction( int col, int row, int option = 0 )
	{
		PreparePushQueue( col - 1, row + 2, 1, GameUtility.MoveDir.TR, false, option, (option == 0) ? false : true );
	}
	/// <summary>左</summary>
	protected	override	void	LAction( int col, int row, int option = 0 )
	{
		PreparePushQueue( col + 0, row - 1, 1, GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
		if( option == 0 )
		{
			PreparePushQueue( col + 1, row - 1, 1, GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>右</summary>
	protected	override	void	RAction( int col, int row, int option = 0 )
	{
		PreparePushQueue( col + 0, row + 2, 1, GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
		if( option == 0 )
		{
			PreparePushQueue( col + 1, row + 2, 1, GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>左下</summary>
	protected	override	void	LBAction( int col, int row, int option = 0 )
	{
		PreparePushQueue( col + 2, row - 1, 1, GameUtility.MoveDir.BL, false, option, (option == 0) ? false : true );
	}
	/// <summary>下</summary>
	protected	override	void	BAction( int col, int row, int option = 0 )
	{
		// Unlike T, L and R, this pushes both cells whatever option is.
		PreparePushQueue( col + 2, row + 0, 1, GameUtility.MoveDir.B, false, option, (option == 0) ? false : true );
		PreparePushQueue( col + 2, row + 1, 1, GameUtility.MoveDir.B, false, option, (option == 0) ? false : true );
	}
	/// <summary>右下</summary>
	protected	override	void	RBAction( int col, int row, int option = 0 )
	{
		PreparePushQueue( col + 2, row + 2, 1, GameUtility.MoveDir.BR, false, option, (option == 0) ? false : true );
	}
	/// <summary>縦</summary>
	protected	override	void	VAction( int col, int row, int option = 0 )
	{
		// Walks outward in both directions, one column per step, until both sides leave the field;
		// the step i is the layer. Upward starts at col − 1. Downward starts at col + 2 for option
		// 0 and at col + 1 otherwise, and covers row + 1 only for option 0.
		bool		zeroMinus = false;
		bool		zeroPlus = false;
		for( int i=1; ; ++i )
		{
			if( ( col - i ) < 0 )
			{
				zeroMinus = true;
			}
			else
			{
				PreparePushQueue( col - i, row + 0, Mathf.Abs( i ), GameUtility.MoveDir.T, false, option, (option == 0) ? false : true );
				if( option == 0 )
				{
					PreparePushQueue( col - i, row + 1, Mathf.Abs( i ), GameUtility.MoveDir.T, false, option, (option == 0) ? false : true );
				}
			}
			if( ( option == 0 ? col + 1 + i : col + i ) > GamePlayManager.F_COL - 1 )
			{
				zeroPlus = true;
			}
			else
			{
				PreparePushQueue( option == 0 ? col + 1 + i : col + i, row + 0, Mathf.Abs( i ), GameUtility.MoveDir.B, false, option, (option == 0) ? false : true );
				if( option == 0 )
				{
					PreparePushQueue( option == 0 ? col + 1 + i : col + i, row + 1, Mathf.Abs( i ), GameUtility.MoveDir.B, false, option, (option == 0) ? false : true );
				}
			}

			if( zeroMinus && zeroPlus )
			{
				break;
			}
		}
	}
	/// <summary>横</summary>
	protected	override	void	HAction( int col, int row, int option = 0 )
	{
		// The same walk along rows: left from row − 1, and right from row + 2 (option 0) or row +
		// 1. Column col + 1 is added only for option 0.
		bool		zeroMinus = false;
		bool		zeroPlus = false;
		for( int i=1; ; ++i )
		{
			if( ( row - i ) < 0 )
			{
				zeroMinus = true;
			}
			else
			{
				PreparePushQueue( col + 0, row - i, Mathf.Abs( i ), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
				if( option == 0 )
				{
					PreparePushQueue( col + 1, row - i, Mathf.Abs( i ), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
				}
			}
			if( ( option == 0 ? row + 1 + i : row + i ) > GamePlayManager.F_ROW - 1 )
			{
				zeroPlus = true;
			}
			else
			{
				PreparePushQueue( col + 0, option == 0 ? row + 1 + i : row + i, Mathf.Abs( i ), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
				if( option == 0 )
				{
					PreparePushQueue( col + 1, option == 0 ? row + 1 + i : row + i, Mathf.Abs( i ), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
				}
			}

			if( zeroMinus && zeroPlus )
			{
				break;
			}
		}
	}
	/// <summary>左一列</summary>
	protected	override	void	HActionL1( int col, int row, int option = 0 )
	{
		// Only the leftward half of HAction.
		bool		zeroMinus = false;

		for( int i=1; ; ++i )
		{
			if( ( row - i ) < 0 )
			{
				zeroMinus = true;
			}
			else
			{
				PreparePushQueue( col + 0, row - i, Mathf.Abs( i ), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
				if( option == 0 )
				{
					PreparePushQueue( col + 1, row - i, Mathf.Abs( i ), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
				}
			}

			if( zeroMinus )
			{
				break;
			}
		}
	}
	/// <summary>右一列</summary>
	protected	override	void	HActionR1( int col, int row, int option = 0 )
	{
		// Only the rightward half of HAction.
		bool		zeroPlus = false;

		for( int i=1; ; ++i )
		{
			if( ( option == 0 ? row + 1 + i : row + i ) > ( GamePlayManager.F_ROW - 1 ) )
			{
				zeroPlus = true;
			}
			else
			{
				PreparePushQueue( col + 0, option == 0 ? row + 1 + i : row + i, Mathf.Abs( i ), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
				if( option == 0 )
				{
					PreparePushQueue( col + 1, option == 0 ? row + 1 + i : row + i, Mathf.Abs( i ), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
				}
			}

			if( zeroPlus )
			{
				break;
			}
		}
	}
	/// <summary>左上／右下</summary>
	protected	override	void	CLAction( int col, int row, int option = 0 )
	{
		// Two diagonals, each stopping at its first cell outside the field: up-left from (col − 1,
		// row − 1) and down-right from (col + 2, row + 2). The distance i is the layer.
		for( int i=1; ; ++i )
		{
			int	wc = col - i;
			int	wr = row - i;

			if( wc < 0 || wr < 0 )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.TL, false, option, (option == 0) ? false : true );
		}
		for( int i=1; ; ++i )
		{
			int	wc = col + 1 + i;
			int	wr = row + 1 + i;

			if( wc >= GamePlayManager.F_COL || wr >= GamePlayManager.F_ROW )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.BR, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>右上／左下</summary>
	protected	override	void	CRAction( int col, int row, int option = 0 )
	{
		// Up-right from (col − 1, row + 2) and down-left from (col + 2, row − 1).
		for( int i=1; ; ++i )
		{
			int	wc = col - i;
			int	wr = row + 1 + i;

			if( wc < 0 || wr >= GamePlayManager.F_ROW )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.TR, false, option, (option == 0) ? false : true );
		}
		for( int i=1; ; ++i )
		{
			int	wc = col + 1 + i;
			int	wr = row - i;

			if( wc >= GamePlayManager.F_COL || wr < 0 )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.BL, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>全体</summary>
	protected	override	void	AllAction( int col, int row, int option = 0 )
	{
		// Every cell that passes CheckRangeMask is pushed into layer 1. savec and saver copy the
		// loop variables because a C# for-loop variable is shared between iterations, so a
		// callback run later would otherwise see the final values.
		base.AllAction( col, row, 0 );

		for( int c=0; c<GamePlayManager.F_COL; ++c )
		{
			for( int r=0; r<GamePlayManager.F_ROW; ++r )
			{
				int savec = c;
				int saver = r;

				CheckRangeMask( savec, saver, () => {
					PreparePushQueue( savec, saver, 1, GameUtility.MoveDir.None, false, option, (option == 0) ? false : true );
				});
			}
		}
	}


    /// <summary>
    /// Marks derivations as ended after delayTime. If no homing hit is still pending, it finishes
    /// the skill; otherwise the last shot does.
    /// </summary>
    private System.Collections.IEnumerator homingDerivationEndWait(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        isEndHomingDerivation = true;

        if (homingSemaphore <= 0)
        {
            Finish(true);
        }
    }


	/// <summary>自分の上下左右</summary>
	protected override void Derivation_SelfAction(int col, int row, int option = 0)
	{
		// Works from the single cell (col, row) and pushes only that cell. While vFlag stays true,
		// a unit attacker pushes nothing.
		bool vFlag = true;

		if (handler != null && handler.IsUnit)
		{
			if (CanForceTrap(handler))
			{
				vFlag = false;
			}
		}

		// フィールドオブジェクト壊しが働いていたら
		if (IsFieldObjBreak(col + 0, row + 0))
		{
			vFlag = false;
		}

		PreparePushQueue(col + 0, row + 0, 1, GameUtility.MoveDir.None, vFlag, option, (option == 0) ? false : true);
	}
	/// <summary>左上</summary>
	protected override void Derivation_TLAction(int col, int row, int option = 0)
	{
		// Derived neighbours are one step from a single origin cell, unlike the 2×2 offsets of the
		// normal actions.
		PreparePushQueue(col - 1, row - 1, 1, GameUtility.MoveDir.TL, false, option, (option == 0) ? false : true);
	}
	/// <summary>上</summary>
	protected override void Derivation_TAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col - 1, row + 0, 1, GameUtility.MoveDir.T, false, option, (option == 0) ? false : true);
	}
	/// <summary>右上</summary>
	protected override void Derivation_TRAction(int col, int row, int option = 0)
	{
        PreparePushQueue(col - 1, row + 1, 1, GameUtility.MoveDir.TR, false, option, (option == 0) ? false : true);
    }
	/// <summary>左</summary>
	protected override void Derivation_LAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 0, row - 1, 1, GameUtility.MoveDir.L, false, option, (option == 0) ? false : true);
    }
	/// <summary>右</summary>
	protected override void Derivation_RAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 0, row + 1, 1, GameUtility.MoveDir.R, false, option, (option == 0) ? false : true);
    }
	/// <summary>左下</summary>
	protected override void Derivation_LBAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row - 1, 1, GameUtility.MoveDir.BL, false, option, (option == 0) ? false : true);
    }
	/// <summary>下</summary>
	protected override void Derivation_BAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row + 0, 1, GameUtility.MoveDir.B, false, option, (option == 0) ? false : true);
    }
	/// <summary>右下</summary>
	protected override void Derivation_RBAction(int col, int row, int option = 0)
	{
		PreparePushQueue(col + 1, row + 1, 1, GameUtility.MoveDir.BR, false, option, (option == 0) ? false : true);
    }

    /// <summary>左三列</summary>
    protected override void Derivation_HActionL3(int col, int row, int option = 0)
    {
        // Three-line sweep to the left. Column col moves from row − 1, while col − 1 and col + 1
        // follow one step behind, skipping row itself. Example with row 2: (col,1); then (col,0)
        // and (col±1,1); then (col±1,0); then the loop stops.
        bool zeroMinus = false;

        for (int i = 1; ; ++i)
        {
            int sitei = row - i;
            int pari = row - i + 1;

            if (sitei < 0)
            {
                zeroMinus = true;
            }
            else
            {
                PreparePushQueue(col, sitei, Mathf.Abs(i), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true);
            }

            if (pari < 0)
            {
                break;
            }

            if (col - 1 >= 0 && col - 1 < GamePlayManager.F_COL && pari != row)
            {
                PreparePushQueue(col - 1, pari, Mathf.Abs(i), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true);
            }
            if (col + 1 >= 0 && col + 1 < GamePlayManager.F_COL && pari != row)
            {
                PreparePushQueue(col + 1, pari, Mathf.Abs(i), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true);
            }
        }
    }
    /// <summary>右三列</summary>
    protected override void Derivation_HActionR3(int col, int row, int option = 0)
    {
        // Mirror of L3 to the right. The limits are checked against F_COL, and PushQueue drops any
        // row outside F_ROW.
        bool zeroPlus = false;

        for (int i = 1; ; ++i)
        {
            int sitei = row + i;
            int pari = row + i - 1;

            if (sitei >= GamePlayManager.F_COL)
            {
                zeroPlus = true;
            }
            else
            {
                PreparePushQueue(col, sitei, Mathf.Abs(i), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true);
            }

            if (pari >= GamePlayManager.F_COL)
            {
                break;
            }

            if (col - 1 >= 0 && col - 1 < GamePlayManager.F_COL && pari != row)
            {
                PreparePushQueue(col - 1, pari, Mathf.Abs(i), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true);
            }
            if (col + 1 >= 0 && col + 1 < GamePlayManager.F_COL && pari != row)
            {
                PreparePushQueue(col + 1, pari, Mathf.Abs(i), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true);
            }
        }
    }
    /// <summary>左一列</summary>
    protected override void Derivation_HActionL1(int col, int row, int option = 0)
	{
		// Like HActionL1 but for a single column. With a unit attacker and isCo005y, every cell
		// goes into layer 0 and all are hit together.
		bool		zeroMinus = false;

		for( int i=1; ; ++i )
		{
			if( ( row - i ) < 0 )
			{
				zeroMinus = true;
			}
			else
			{
				int	length = Mathf.Abs(i);

				if( ( handler != null )
				 && ( handler.IsUnit == true )
				 && ( isCo005y == true ) )
				{
					length = 0;
				}

				PreparePushQueue( col + 0, row - i, length, GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
            }

			if( zeroMinus )
			{
				break;
			}
		}
	}
	/// <summary>右一列</summary>
	protected override void Derivation_HActionR1(int col, int row, int option = 0)
	{
		// Mirror of Derivation_HActionL1; the loop ends once row + i reaches F_COL.
		bool		zeroPlus = false;

		for( int i=1; ; ++i )
		{
			if( ( row + i ) >= GamePlayManager.F_COL )
			{
				zeroPlus = true;
			}
			else
			{
				int	length = Mathf.Abs(i);
				if( ( handler != null )
				 && ( handler.IsUnit == true )
				 && ( isCo005y == true ) )
				{
					length = 0;
				}

				PreparePushQueue( col + 0, row + i, length, GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
            }

			if( zeroPlus )
			{
				break;
			}
		}
	}

    /// <summary>縦</summary>
    protected override void Derivation_VAction(int col, int row, int option = 0)
	{
		// Vertical walk from the single origin. for_window_c goes up and for_window_r goes down,
		// and both hold column indices.
		bool		zeroMinus = false;
		bool		zeroPlus = false;
		for( int i=1; ; ++i )
		{
			int for_window_c = col - i;
			int for_window_r = col + i;

			if( for_window_c < 0 )
			{
				zeroMinus = true;
			}
			else
			{
				PreparePushQueue( for_window_c, row, Mathf.Abs( i ), GameUtility.MoveDir.T, false, option, (option == 0) ? false : true );
            }

			if( for_window_r > GamePlayManager.F_COL - 1 )
			{
				zeroPlus = true;
			}
			else
			{
				PreparePushQueue( for_window_r, row, Mathf.Abs( i ), GameUtility.MoveDir.B, false, option, (option == 0) ? false : true );
            }

			if( zeroMinus && zeroPlus )
			{
				break;
			}
		}
	}
	/// <summary>横</summary>
	protected override void Derivation_HAction(int col, int row, int option = 0)
	{
		// Horizontal walk along row indices: for_window_row goes left and for_window_col goes
		// right.
		bool		zeroMinus = false;
		bool		zeroPlus = false;
		for( int i=1; ; ++i )
		{
            int for_window_row = row - i;
            int for_window_col = row + i;

            if ( for_window_row  < 0 )
            {
                zeroMinus = true;
            }
            else
            {
                PreparePushQueue( col, for_window_row, Mathf.Abs(i), GameUtility.MoveDir.L, false, option, (option == 0) ? false : true );
            }

            if (for_window_col > GamePlayManager.F_ROW - 1 )
            {
                zeroPlus = true;
            }
			else
			{
				PreparePushQueue( col, for_window_col, Mathf.Abs( i ), GameUtility.MoveDir.R, false, option, (option == 0) ? false : true );
            }

			if( zeroMinus && zeroPlus )
			{
				break;
			}
		}
	}

	/// <summary>左上／右下</summary>
	protected override void Derivation_CLAction(int col, int row, int option = 0)
	{
		// The diagonals start next to the single origin: (col − 1, row − 1) going up and (col + 1,
		// row + 1) going down.
		for( int i=1; ; ++i )
		{
			int	wc = col - i;
			int	wr = row - i;

			if( wc < 0 || wr < 0 )
			{
				break;
			}

			PreparePushQueue(wc, wr, i, GameUtility.MoveDir.TL, false, option, (option == 0) ? false : true );
		}
		for( int i=1; ; ++i )
		{
			int	wc = col + i;
			int	wr = row + i;

			if( wc >= GamePlayManager.F_COL || wr >= GamePlayManager.F_ROW )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.BR, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>右上／左下</summary>
	protected override void Derivation_CRAction(int col, int row, int option = 0)
	{
		for( int i=1; ; ++i )
		{
			int	wc = col - i;
			int	wr = row + i;

			if( wc < 0 || wr >= GamePlayManager.F_ROW )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.TR, false, option, (option == 0) ? false : true );
		}
		for( int i=1; ; ++i )
		{
			int	wc = col + i;
			int	wr = row - i;

			if( wc >= GamePlayManager.F_COL || wr < 0 )
			{
				break;
			}

			PreparePushQueue( wc, wr, i, GameUtility.MoveDir.BL, false, option, (option == 0) ? false : true );
		}
	}
	/// <summary>全体</summary>
	protected override void Derivation_AllAction(int col, int row, int option = 0)
	{
		base.AllAction(col, row, 0);

		for( int c=0; c<GamePlayManager.F_COL; ++c )
		{
			for( int r=0; r<GamePlayManager.F_ROW; ++r )
			{
				// The layer is the smaller of the two distances from the origin. Origin (2, 3) and
				// cell (5, 4) give min(3, 1) = 1, and cells on the origin's row or column get
				// layer 0.
				int	cLen = Mathf.Abs( col - c );
				int	rLen = Mathf.Abs( row - r );

				int saveC = c;
				int saveR = r;
				CheckRangeMask( saveC, saveR, () => {
					PreparePushQueue( saveC, saveR, Mathf.Min(cLen,rLen), GameUtility.MoveDir.None, false, option, (option == 0) ? false : true );
				});
			}
		}
	}
}
