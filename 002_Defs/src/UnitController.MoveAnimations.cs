/*
 * Runs the frame-by-frame visual and follow-up-attack behaviour of a battle unit. Most animation
 * methods check their own bit in the shared isAnimation mask, advance a private timer, and move,
 * fade or scale the sprite. When done, each clears its bit with XOR, resets its timer and usually
 * restarts the sprite animation and fires a completion callback. AddAttackAnimation waits for part
 * of the attack animation, deals leader-skill extra hits and chained pursuit hits to each attack
 * target, then starts a delayed trample coroutine that repeats those hits on trample targets. The
 * file also builds the 3×3 attack-arrow grid, spawns drops and pauses or resumes every attached
 * effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class UnitController : FactoryProductController, IFriendBuff, ISkillHandler, IAnimationReceiver
{

	/// <summary>
	/// 追加攻撃アニメーション
	/// </summary>
	void AddAttackAnimation( float deltaTime ) {

		// The wait is 80% of the attack animation; with AttackAnimationTime 1.0 the hits land once
		// 0.8 s of deltaTime has accumulated across calls, and each earlier call returns without
		// effect.
		float targetTime = AttackAnimationTime * 0.8f;

		addAttackAnimationTimer += deltaTime;
		if( addAttackAnimationTimer < targetTime ) {
			return;
		}

		// Entries with no targets are skipped entirely, including their trample list, since the
		// trample start sits inside the same check.
		for( int i = 0; i < attackDatas.Count; i++ ) {

			StAttackData d = attackDatas[ i ];
			if( d.targets.Count > 0 ) {

				// Either the leader's or the friend's AddAtk skill enables the extra hit, and each
				// one marks its own flag on the model, so both flags can end up set.
				bool isAddAttackActive = false;
				int addAttack2Count = 0;
				if( leaderSkillHelper.IsEnable( BuffType.AddAtk, UnitLeaderSkillHelper.Order.Leader ) ) {
					isAddAttackActive = true;
					model.IsLeaderSkillOn = true;
				}
				if( leaderSkillHelper.IsEnable( BuffType.AddAtk, UnitLeaderSkillHelper.Order.Friend ) ) {
					isAddAttackActive = true;
					model.IsFriendLeaderSkillOn = true;
				}

				// PursuitBarrier needs a positive AbilityBarrier, while AddAttackGroup triggers without one;
				// a unit with both rolls the pursuit chain twice, and each hit adds to
				// addAttack2Count.
				if( HasAbility( Ability.PursuitBarrier ) && model.AbilityBarrier > 0 ) {
					pursuitAttackAnimation( d, ref addAttack2Count );
				}

				if( HasAbility( Ability.AddAttackGroup ) ) {
					pursuitAttackAnimation( d, ref addAttack2Count );
				}

				// Unlike the pursuit chain, this loop does not skip dead or grave targets.
				if( isAddAttackActive ) {

					for( int j = 0; j < d.targets.Count; j++ ) {

						StDefender def = d.targets[ j ];
						// Base damage is model.Atk times the add-attack rate, doubled on an
						// awakened arrow; with Atk 1000 and a rate of 0.5 that is 500, or 1000
						// when awakened.
						Dmg dmg = new Dmg(model.Atk) * leaderSkillHelper.GetAddAtkRate() * (def.isAwakenArrow ? 2.0 : 1.0);

						if( GamePlayManager.Instance.IsMpMode ) {
							// In multiplayer, player-side units use battler bonus 0 and every
							// other unit uses the enemy attack boost.
							dmg *= UnityUtility.isPlayer( Stand ) ? GamePlayManager.Instance.GetBattlerBonus( 0 ) : GamePlayManager.Instance.EnemyBoostAtk;
						}

						// 空中(F-キラー持ち):威力上昇が有効
						if( IsFKillerDmgUpEnemy && def.unit.HasAbility( Ability.Flying ) && this.HasAbility( Ability.FlyingKiller ) ) {
							dmg *= Ability.Config.AntiAir.DmgRate;
						}

						def.unit.ReceiveAddAttack( dmg, GameUtility.DamageType.Val, GameUtility.AttackType.AddAttack, d.dir, this );
					}
				}

				// The trample coroutine receives the pursuit hit count accumulated above, so
				// trample targets get one extra hit per pursuit hit landed on any main target.
				List<TrampleTarget> trample1 = d.trample1s;
				if( trample1.Count > 0 ) {
					StartCoroutine( AddAttackTrample( trample1, d.dir, isAddAttackActive, addAttack2Count ) );
				}
			}
		}

		// Resetting the timer makes the next call wait the full 80% again.
		addAttackAnimationTimer = 0;
		// The flag is cleared a hundredth of a second after the trample delay, so it stays set
		// until the coroutine's wait has ended.
		Invoke( "clearAddAtackAnimFlag", trampleDelayTime + 0.01f );
	}

	void clearAddAtackAnimFlag() {
		isAddAttackAnimation = false;
	}

	/// <summary>
	/// For each living, non-grave target, each entry of countRate_pursuitAttackAnimation is a
	/// percent threshold tried in order. A roll below it lands one hit and moves to the next entry,
	/// and the first miss ends that target's chain. With thresholds 80 and 50 and rolls 30 then 60,
	/// one hit lands. addAttack2Count is shared by reference, so it totals hits over all targets
	/// and over repeated calls.
	/// </summary>
	void pursuitAttackAnimation( StAttackData attackData, ref int addAttack2Count ) {

		for( int i = 0; i < attackData.targets.Count; i++ ) {

			StDefender def = attackData.targets[ i ];
			if( def.unit.Dead || def.unit.Grave ) {
				continue;
			}

			var atkByBadStatus = leaderSkillHelper.GetBadStatusTargetRate(def.unit, this, false);
			// The bad-status value is a percentage, so 150 becomes a 1.5 multiplier and 100 leaves
			// damage unchanged.
			var rate = atkByBadStatus / 100.0;
			// Pursuit damage is 1.5 times AtkWithLSkill, or 3.0 times on an awakened arrow, before
			// the bad-status rate.
			var awakenRate = 1.5 * (def.isAwakenArrow ? 2 : 1);

			for( int j = 0; j < countRate_pursuitAttackAnimation.Length; j++ ) {

				if( Mathfx.Range( Mathfx.Rkey.Attacks, 0, 100 ) < countRate_pursuitAttackAnimation[ j ] ) {
					Dmg dmg = this.AtkWithLSkill * awakenRate * rate;
					if( IsFKillerDmgUpEnemy && def.unit.HasAbility( Ability.Flying ) && this.HasAbility( Ability.FlyingKiller ) ) {
						dmg *= Ability.Config.AntiAir.DmgRate;
					}
					def.unit.ReceiveAttackAddAttack2( dmg, GameUtility.DamageType.Val, GameUtility.AttackType.AddAttack2, attackData.dir, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv, this );
					addAttack2Count++;
				} else {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Waits trampleDelayTime, then for each living trample target deals addAttack2Count
	/// pursuit-type hits and, if the leader add-attack was active, one more add-attack hit. Every
	/// hit uses the same amount: Atk × add-attack rate × awaken double × anti-air rate ×
	/// TrampleRate.
	/// </summary>
	IEnumerator AddAttackTrample( List<TrampleTarget> targets, GameUtility.MoveDir attackDir, bool isAddAttack, int addAttack2Count ) {

		yield return new WaitForSeconds( trampleDelayTime );

		for( int i = 0; i < targets.Count; i++ ) {

			TrampleTarget target = targets[ i ];
			if( target.unit.Dead || target.unit.Grave ) {
				continue;
			}

			// This depends only on the unit and the attack direction, so it has the same value for
			// every target in the loop.
			bool isAwakenTrample = isAwaken && IsAwakenArrow( attackDir );
			Dmg trampleDmg = new Dmg(model.Atk) * leaderSkillHelper.GetAddAtkRate() * (isAwakenTrample ? 2.0f : 1.0f);

			// 空中(F-キラー持ち):威力上昇が有効
			if( IsFKillerDmgUpEnemy && target.unit.HasAbility( Ability.Flying ) && this.HasAbility( Ability.FlyingKiller ) ) {
				trampleDmg *= Ability.Config.AntiAir.DmgRate;
			}

			trampleDmg *= TrampleRate;

			for( int j = 0; j < addAttack2Count; j++ ) {
				target.unit.ReceiveAttackAddAttack2( trampleDmg, GameUtility.DamageType.Val, GameUtility.AttackType.AddAttack2, attackDir, Attr, Sub1Attr, Sub1AttrLv, Sub2Attr, Sub2AttrLv, this );
			}

			if( isAddAttack ) {
				// Normal-size targets pass 0; larger targets pass their trample index plus one.
				target.unit.ReceiveAttack( trampleDmg, GameUtility.DamageType.Val, GameUtility.AttackType.AddAttack, attackDir, true, UnityUtility.isNormal( target.unit.Size ) ? 0 : target.index+1, this );
			}
		}
	}

	/// <summary>
	/// コンボ数に応じたダメージを返す
	/// </summary>
	Dmg GetComboDmg(int comboCnt, bool isCombo)
	{
		// コンボ攻撃フラグが立っていない場合は通常攻撃力
		if( !isCombo ) {
			return Atk;
		} else {
			// ComboPow scales attack by the combo count; when isCombo is false the count is
			// ignored.
			return Atk * GameUtility.ComboPow( comboCnt );
		}
	}

	/// <summary>
	/// Coroutine that closes an attack: it waits for waitFinishAttack, then polls once per frame
	/// until trample attacks stop, so combo state is not reset while trample hits are still
	/// landing.
	/// </summary>
	IEnumerator FinishAttack() {

		yield return waitFinishAttack;

		while( doTrampleAttack ) {
			yield return new WaitForEndOfFrame();
		}

		DecCountFieldItem();

		// Only one counter text and one combo counter text are popped and hidden per finished
		// attack.
		if( counterTextStack.Count > 0 ) {
			CounterTextController ct = (CounterTextController)counterTextStack.Pop();
			ct.Hide();
		}

		if( comboCounterTextStack.Count > 0 ) {
			ComboCounterTextController cct = (ComboCounterTextController)comboCounterTextStack.Pop();
			cct.Hide();
		}

		giveToAddAtkData.Clear();
		// The combo total restarts from the unit's attack count rather than zero.
		totalComboNum = AtkCnt;
		totalPlusComboNum = 0;
		isComboAttack = false;
		attrCombo = 0;

		//追加攻撃から呼び出すと消しすぎる可能性があるので
		isStartAddAttackAnimation = false;
		unitSpriteAnimation.Play();

		SetAttackArrow();

		// The callback runs before attacking is cleared, so handlers still see the unit as
		// attacking.
		if( attacked != null ) {
			attacked( this, handlerKey );
		}

		attacking = false;
	}

	void DodgeAnimation(float deltaTime)
	{
		// The sprite moves along dodgeVector by sin(π·t/T)·dodgeMoveLength, so it goes out and
		// back, reaching full length at the halfway point and zero at both ends.
		if( ( isAnimation & isDodgeAnimation ) < 1 ) {
			return;
		}
		dodgeAnimationTimer += deltaTime;
		if( dodgeAnimationTimer < dodgeAnimationTime ) {

			float rad = 180 * dodgeAnimationTimer / dodgeAnimationTime * Mathf.Deg2Rad;
			Vector3 v = Mathf.Sin( rad ) * dodgeMoveLength * dodgeVector;
			SpriteRoot.transform.localPosition = unitSpritePosition + v;

		} else {

			SpriteRoot.transform.localPosition = unitSpritePosition;
			unitSpriteAnimation.Play();
			dodgeAnimationTimer = 0;
			// XOR clears the bit here only because the guard above proved it was set.
			isAnimation ^= isDodgeAnimation;
		}
	}

	void ReceiveAnimation(float deltaTime)
	{
		if( ( isAnimation & isReceiveAnimation ) < 1 ) {
			return;
		}
		receiveAnimationTimer += deltaTime;
		if( receiveAnimationTimer < receiveAnimationTime ) {

			// The angle grows by one full turn over receiveAnimationTime, so the sprite circles
			// once around startReceiveOffset at radius receiveMoveLength, starting from
			// startReceiveRad and keeping the base sprite's z.
			receiveAnimationRad += 360 * deltaTime / receiveAnimationTime * Mathf.Deg2Rad;
			float x = startReceiveOffset.x + receiveMoveLength * Mathf.Cos( startReceiveRad + receiveAnimationRad );
			float y = startReceiveOffset.y + receiveMoveLength * Mathf.Sin( startReceiveRad + receiveAnimationRad );
			SpriteRoot.transform.localPosition = new Vector3( x, y, unitSpritePosition.z );

		} else {

			SpriteRoot.transform.localPosition = unitSpritePosition;
			unitSpriteAnimation.Play();
			isAnimation ^= isReceiveAnimation;
		}
	}

	void DeadAnimation(float deltaTime)
	{
		// XOR with the dead bit is zero when the dead bit is the only one set; any positive result
		// means other animation bits are active, so death waits until they clear.
		if( ( isAnimation ^ isDeadAnimation ) > 0 ) {
			return;
		}
		if( ( isAnimation & isDeadAnimation ) < 1 ) {
			return;
		}

		// A transform effect applies to a dead unit with a dead-transform id or a living unit with
		// a living transform.
		bool hasDeadTransform = Dead && model.HasDeadTransformUid || !Dead && Model.HasLivingTransform;
		float animTime = DeadAnimationTime;
		if( hasDeadTransform && UnityUtility.isFlashChange( transformHideVisualType ) ) {
			// Flash-change transforms use a fixed 0.775 s instead of DeadAnimationTime.
			animTime = 0.775f;
		}

		deadAnimationTimer += deltaTime;
		if( deadAnimationTimer < animTime ) {

			if( hasDeadTransform ) {
				if( UnityUtility.isWave( transformHideVisualType ) ) {
					// The sine eases from 0 to 1 with a fast start, driving shader distance 0→40,
					// amplitude 0→0.1 and alpha 1→0 together.
					float angle = Mathf.Sin( 90 * deadAnimationTimer / animTime * Mathf.Deg2Rad );
					float distance = Mathf.Lerp( 0.0f, 40f, angle );
					float amplitude = Mathf.Lerp( 0.0f, 0.1f, angle );
					float alpha = 1f - angle;
					unitSprite.GetComponent<Renderer>().material.SetFloat( "_Distance", distance );
					unitSprite.GetComponent<Renderer>().material.SetFloat( "_Amplitude", amplitude );
					unitSprite.GetComponent<Renderer>().material.SetFloat( "_Alpha", alpha );
					hpGauge.SetAlpha( alpha );
				} else if ( UnityUtility.isFlashChange( transformHideVisualType ) ) {
					// The flash variant freezes the sprite, ramps _FillColor linearly from 0 to 1
					// and hides the HP gauge at once.
					unitSpriteAnimation.Stop();
					float t = ( deadAnimationTimer / animTime );
					unitSprite.GetComponent<Renderer>().material.SetFloat( "_FillColor", Mathf.Lerp( 0.0f, 1f, t ) );
					hpGauge.SetAlpha( 0f );
				}
			} else {
				float alpha = 1.0f - deadAnimationTimer/animTime;
				SetColor( new Color( 1f, 1f, 1f, alpha ) );
				hpGauge.SetAlpha( alpha );
				// Large units also shake horizontally by up to 10 units, using cos(timer × 30).
				if( UnityUtility.isLarge( Size ) ) {
					float freq = 30f;
					float x = ( Mathf.Cos( deadAnimationTimer * freq ) ) * 10;
					SpriteRoot.transform.localPosition = new Vector3( unitSpritePosition.x + x, unitSpritePosition.y, unitSpritePosition.z );
				}
			}

		} else {

			// Grave handling runs before the aura is removed.
			if( Grave ) {
				OnGrave(false);
			}
			RemoveAura();

			// The condition reduces to "not a flash-change transform": a flash-change unit is left
			// as the fill ramp ended instead of being hidden by DeadAnimationFinished.
			if( !hasDeadTransform || hasDeadTransform && !UnityUtility.isFlashChange( transformHideVisualType ) ) {
				DeadAnimationFinished();
			}
			isAnimation ^= isDeadAnimation;
			deadAnimationTimer = 0;
		}
	}

	/// <summary>
	/// Hides the unit completely, both sprite and gauge, and deactivates the sprite object. Large
	/// units get their position and scale back, undoing the death shake. With withDestroy it also
	/// removes the unit, passing an empty callback.
	/// </summary>
	void DeadAnimationFinished( bool withDestroy=false )
	{
		SetColor( new Color( 1f, 1f, 1f, 0f ) );
		hpGauge.SetAlpha( 0f );
		RemoveAura();
		UnityUtility.Deactive( unitSpriteAnimation.gameObject );
		if( UnityUtility.isLarge( Size ) ) {
			SpriteRoot.transform.localPosition = unitSpritePosition;
			SpriteRoot.transform.localScale = Vector3.one;
		}
		if( withDestroy ) {
			Remove( ( dummy) => {} );
		}
	}

	void ReviveAnimation(float deltaTime)
	{
		// Uses the same two-step guard as DeadAnimation, so revival waits until no other animation
		// bit is set.
		if( ( isAnimation ^ isReviveAnimation ) > 0 ) {
			return;
		}
		if( ( isAnimation & isReviveAnimation ) < 1 ) {
			return;
		}
		reviveAnimationTimer += deltaTime;
		if( reviveAnimationTimer < ReviveAnimationTime ) {
			// Alpha rises linearly from 0 to 1, the reverse of the plain death fade, with the same
			// shake for large units.
			float d = ( reviveAnimationTimer / ReviveAnimationTime );
			SetColor( new Color( 1f, 1f, 1f, d ) );
			hpGauge.SetAlpha( d );
			if( UnityUtility.isLarge( Size ) ) {
				float freq = 30f;
				float x = ( Mathf.Cos( reviveAnimationTimer * freq ) ) * 10;
				SpriteRoot.transform.localPosition = new Vector3( unitSpritePosition.x + x, unitSpritePosition.y, unitSpritePosition.z );
			}
		} else {

			SetColor( new Color( 1f, 1f, 1f, 1f ) );
			hpGauge.SetAlpha( 1f );
			if( UnityUtility.isLarge( Size ) ) {
				SpriteRoot.transform.localPosition = unitSpritePosition;
			}
			isAnimation ^= isReviveAnimation;
			reviveAnimationTimer = 0;
		}
	}

	void DropItemAction()
	{
		// No drop is spawned when there is no award, when a revive buff is pending, or when the
		// unit is in the grave.
		if( !model.HasAward() || HasBuff(BuffType.Revive) || Grave ) {
			return;
		}

		// Units that are not normal size are offset half a field cell right and down, from their
		// anchor toward their centre. This uses local position, while the awaken-point drop below
		// uses world position.
		float x = UnityUtility.isNormal( Size ) ? gameObject.transform.localPosition.x : gameObject.transform.localPosition.x + ( GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET ) * 0.5f;
		float y = UnityUtility.isNormal( Size ) ? gameObject.transform.localPosition.y : gameObject.transform.localPosition.y - ( GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET ) * 0.5f;
		unitRoot.AddDropItem( GetDropItem(), new Vector2( x, y ), model.ANum, model.ABadges );
	}

	void DropAwakenPtAction( GameUtility.UnitStand gotPtStand, int addPt )
	{
		float x = UnityUtility.isNormal( Size ) ? gameObject.transform.position.x : gameObject.transform.position.x + ( GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET ) * 0.5f;
		float y = UnityUtility.isNormal( Size ) ? gameObject.transform.position.y : gameObject.transform.position.y - ( GamePlayManager.F_SIZE + GamePlayManager.F_OFFSET ) * 0.5f;
		unitRoot.DropAwakenPtAction( gotPtStand, addPt, x, y );
	}

	GameUtility.DropItem GetDropItem()
	{
		int unit_id = model.Award;

		// Coin and ticket awards map directly, and award types not listed fall back to Coin.
		switch( model.AType ) {
			case AwardType.Coin:
				return GameUtility.DropItem.Coin;

			case AwardType.Ticket:
				return GameUtility.DropItem.Ticket;

			case AwardType.Pawn: {
					UnitMasterModel unit = MasterManager.Instance.GetUnit( unit_id );
					int rarity = (int)unit.RarityRank;
					GameUtility.DropItem[] dis = new GameUtility.DropItem[]
				{
						GameUtility.DropItem.Pawn01,
						GameUtility.DropItem.Pawn02,
						GameUtility.DropItem.Pawn03,
						GameUtility.DropItem.Pawn04,
				};

					// Rarity rank is used as a one-based index, so ranks 1 to 4 give Pawn01 to
					// Pawn04.
					return dis[ rarity - 1 ];
				}
		}

		return GameUtility.DropItem.Coin;
	}

	/// <summary>
	/// 突進移動アニメーション
	/// </summary>
	void MovingAttackAnimation(float deltaTime)
	{
		if( ( isAnimation & isMovingAttackAnimation ) < 1 ) {
			return;
		}
		movingAttackAnimationTimer += deltaTime;
		if( movingAttackAnimationTimer < movingAttackAnimationTime ) {

			// Sin(90°·t/T) eases out: movement is fastest at the start and slows toward
			// endMovingAttackPos.
			float angle = Mathf.Sin( 90 * movingAttackAnimationTimer / movingAttackAnimationTime * Mathf.Deg2Rad );
			Vector3 pos = Vector3.Lerp( startMovingAttackPos, endMovingAttackPos, angle );
			DefaultPosition = pos;

		} else {

			DefaultPosition = endMovePos;
			movingAttackAnimationTimer = 0;
			isAnimation ^= isMovingAttackAnimation;
			unitSpriteAnimation.Play();
		}
	}

	/// <summary>
	/// 移動Animation
	/// </summary>
	void MoveAnimation(float deltaTime)
	{
		if( ( isAnimation & isMoveAnimation ) < 1 ) {
			return;
		}
		moveAnimationTimer += deltaTime;
		if( moveAnimationTimer < moveAnimationTime ) {

			float angleJump = Mathf.Sin( 180 * moveAnimationTimer / moveAnimationTime * Mathf.Deg2Rad );
			float angle = Mathf.Sin( 90 * moveAnimationTimer / moveAnimationTime * Mathf.Deg2Rad );
			// Ground travel eases out while the jump term sin(180°·t/T) peaks mid-way. At t = T/2
			// the unit is about 71% of the way along and at the full moveJumpingPower height.
			Vector3 pos = Vector3.Lerp( startMovePos, endMovePos, angle ) + new Vector3(0, angleJump*moveJumpingPower, 0 );
			DefaultPosition = pos;
			if( skillMovingAtkObject != null )
			{
				// A fresh random vertical stretch between 0.85 and 1.15 is applied every frame,
				// making the effect flicker.
				float scaleRandom = Random.Range(0.85f, 1.15f);
				skillMovingAtkObject.transform.localScale = new Vector3(1f, scaleRandom, 1f);
			}
		} else {

			DefaultPosition = endMovePos;
			moveAnimationTimer = 0;
			isAnimation ^= isMoveAnimation;
			unitSpriteAnimation.Play();

			if( finishMove != null ) {
				finishMove( this );
			}
		}
	}

	/// <summary>
	/// 帰還Animation
	/// </summary>
	void MoveReturnAnimation(float deltaTime)
	{
		if( ( isAnimation & isMoveReturnAnimation ) < 1 ) {
			return;
		}
		moveReturnAnimationTimer += deltaTime;
		if( moveReturnAnimationTimer < moveReturnAnimationTime ) {

			// 1 − cos(90°·t/T) eases in, so the return starts slowly and speeds up; at t = T/2 it
			// has covered about 29% of the distance.
			float angle = Mathf.Cos( 90 * moveReturnAnimationTimer / moveReturnAnimationTime * Mathf.Deg2Rad );
			Vector3 pos = Vector3.Lerp( endMovePos, moveReturnPos, 1f - angle );
			DefaultPosition = pos;


		} else {

			DefaultPosition = moveReturnPos;
			moveReturnAnimationTimer = 0;
			isAnimation ^= isMoveReturnAnimation;
			unitSpriteAnimation.Play();

			if( finishMoveReturn != null ) {
				finishMoveReturn( this );
			}
		}
	}

	void MoveFadeOutEnd( bool force=false )
	{
		// With force the callback fires even if no fade-out is running. The bit is toggled only
		// when set, because XOR on a clear bit would turn it on.
		if( force || ( isAnimation & isMoveFadeOutAnimation ) != 0 ) {
			moveFadeOutTimer = 0;
			if( ( isAnimation & isMoveFadeOutAnimation ) != 0 ) {
				isAnimation ^= isMoveFadeOutAnimation;
			}
			if( finishMoveFadeOut != null ) {
				finishMoveFadeOut( this );
			}
		}
	}

	/// <summary>
	/// 移動Fadeout Animationg
	/// </summary>
	void MoveFadeOutAnimation(float deltaTime)
	{
		if( ( isAnimation & isMoveFadeOutAnimation ) < 1 ) {
			return;
		}

		AreaMasterModel area = GamePlayManager.Instance.Area;
		AreaMasterModel beforeArea = GamePlayManager.Instance.BeforeArea;

		if( isMoveFadeOuting ) {
			moveFadeOutTimer += deltaTime;
			if( moveFadeOutTimer < moveFadeOutTime ) {
				float angle = Mathf.Sin( 90 * moveFadeOutTimer / moveFadeOutTime * Mathf.Deg2Rad );
				SetColor( new Color( 1f, 1f, 1f, 1.0f - angle ) );
			} else {
				MoveFadeOutEnd();
				return;
			}
		}

		Vector3 v = DefaultPosition;
		// The previous area's exit direction is used when one exists; otherwise the current area's
		// is used.
		int direc = beforeArea != null ? beforeArea.nextDirec : area.nextDirec;
		switch( direc ) {
			case (int)GameUtility.MoveDir.L:
			// An unlisted direction value is treated as left.
			default:
				DefaultPosition = new Vector3( v.x -= moveFadeOutSpeed, v.y, v.z );
				break;

			case (int)GameUtility.MoveDir.R:
				DefaultPosition = new Vector3( v.x += moveFadeOutSpeed, v.y, v.z );
				break;

			case (int)GameUtility.MoveDir.T:
				DefaultPosition = new Vector3( v.x, v.y += moveFadeOutSpeed, v.z );
				break;

			case (int)GameUtility.MoveDir.B:
				DefaultPosition = new Vector3( v.x, v.y -= moveFadeOutSpeed, v.z );
				break;
		}

		if( !isMoveFadeOuting ) {
			// Each edge is read from a corner cell of the field grid: column 0 for left, the last
			// row index for right, the first cell's y for top and the last column index for
			// bottom.
			float w = unitRoot.FiledDefaultPos[ 0, 0 ].x;
			switch( direc ) {
				case (int)GameUtility.MoveDir.L:
				default:
					if( DefaultPosition.x < w ) {
						isMoveFadeOuting = true;
					}
					break;

				case (int)GameUtility.MoveDir.R:
					w = unitRoot.FiledDefaultPos[ 0, GamePlayManager.F_ROW - 1 ].x;
					if( DefaultPosition.x > w ) {
						isMoveFadeOuting = true;
					}
					break;

				case (int)GameUtility.MoveDir.T:
					w = unitRoot.FiledDefaultPos[ 0, 0 ].y;
					if( DefaultPosition.y > w ) {
						isMoveFadeOuting = true;
					}
					break;

				case (int)GameUtility.MoveDir.B:
					w = unitRoot.FiledDefaultPos[ GamePlayManager.F_COL - 1, 0 ].y;
					if( DefaultPosition.y < w ) {
						isMoveFadeOuting = true;
					}
					break;
			}
		}
	}

	public LinerMoveController BitMoveHelper { get { return bitMoveHelper; } }
	/// <summary>
	/// ビットを動かす
	/// </summary>
	public void BitMove( Vector3 movetoPos, System.Action<UnitController> m )
	{
		// Starts the move from the unit's current local position.
		BitMove( gameObject.transform.localPosition, movetoPos, m );
	}
	/// <summary>
	/// ビットを動かす
	/// </summary>
	public void BitMove( Vector3 _startMovePos, Vector3 _endMovePos, System.Action<UnitController> m )
	{
		startMovePos = _startMovePos;
		endMovePos = _endMovePos;
		// The unit is snapped to the start and its parts and HP are hidden right away, but the
		// move itself begins 0.65 s later through DoBitMove.
		DefaultPosition = startMovePos;
		finishBitMove = m;
		HideParts();
		HideHp();
		Invoke( "DoBitMove", 0.65f );
	}

	void DoBitMove() {
		bitMoveHelper.StartMove( startMovePos, endMovePos );
		SetStompChkFlg(true);
		moveAnimationTimer = 0;
		// Setting the bit hands per-frame control to BitMoveAnimation, which takes its position
		// from the linear move helper.
		isAnimation |= isBitMoveAnimation;
		readyMoveTo = false;
	}

	/// <summary>
	/// ビットアニメーション
	/// </summary>
	void BitMoveAnimation( float deltaTime )
	{
		if( (isAnimation & isBitMoveAnimation) < 1 ) {
			return;
		}
		DefaultPosition = bitMoveHelper.UpdateMove( deltaTime );
		// Parts and HP come back only when the helper reports the end, and only then does the
		// callback run.
		if( bitMoveHelper.isEnd ) {
			isAnimation ^= isBitMoveAnimation;
			ShowParts();
			ShowHp();
			if( finishBitMove != null ) {
				finishBitMove( this );
			}
		}
	}

	/// <summary>
	/// 再配置移動アニメーション
	/// </summary>
	void RepositionAnimation(float deltaTime)
	{
		if( ( isAnimation & isRepositionAnimation ) < 1 ) {
			return;
		}

		float maxScale = 5f;
		float rotate = 3;

		System.Action action1 = () => {

			if( moveAnimationTimer < repositionTime[ repositionState ] ) {

				// The sine arc lifts z to repositionZ and scales up to 5× at the midpoint, then
				// returns, while x and y move linearly.
				float angle = Mathf.Sin( 180 * moveAnimationTimer / repositionTime[ repositionState ] * Mathf.Deg2Rad );
				Vector3 pos = Vector3.Lerp( startMovePos, endMovePos, moveAnimationTimer/repositionTime[repositionState] );
				DefaultPosition = new Vector3( pos.x, pos.y, Mathf.Lerp( 0, repositionZ, angle ) );

				float scale = Mathf.Lerp( 1, maxScale, angle );
				// Spin rises to +3 turns by the midpoint and then switches to −3 turns unwinding
				// to 0. Both values are whole turns, so the switch shows no jump.
				float rot = moveAnimationTimer < repositionTime[ repositionState ] * 0.5f ? Mathf.Lerp( 0, 360.0f*rotate, angle ) : Mathf.Lerp( 0, -360.0f*rotate, angle );
				Root.transform.localScale = Vector3.one * scale;
				Root.transform.localRotation = Quaternion.AngleAxis( rot, Vector3.forward );

			} else {

				Root.transform.localScale = Vector3.one;
				Root.transform.localRotation = Quaternion.identity;
				DefaultPosition = endMovePos;
				moveAnimationTimer = 0;
				repositionState++;
			}
		};

		System.Action action2 = () => {

			if( moveAnimationTimer < repositionTime[ repositionState ] ) {

				// The sideways offset grows linearly to repositionBounceLength, and the height
				// comes from Mathfx.Bounce over the 0.6–1.0 part of its input, scaled by 60.
				float t = moveAnimationTimer / repositionTime[ repositionState ];
				float distance = t * repositionBounceLength;
				float n = Mathf.Lerp( 0.6f, 1.0f, t );
				float y = Mathfx.Bounce( n ) * 60f;
				Root.transform.localPosition = new Vector3( distance, y, 0 );

			} else {

				Root.transform.localPosition = new Vector3( repositionBounceLength, 0, 0 );
				moveAnimationTimer = 0;
				repositionState++;
			}
		};

		System.Action action3 = () => {

			if( moveAnimationTimer < repositionTime[ repositionState ] ) {

				float t = moveAnimationTimer / repositionTime[ repositionState ];
				// The offset returns linearly from repositionBounceLength to 0 under a single sine
				// hop 30 units high.
				float distance = Mathf.Lerp( repositionBounceLength, 0, t );
				float y = ( Mathf.Sin( 180 * t * Mathf.Deg2Rad ) ) * 30;

				Root.transform.localPosition = new Vector3( distance, y, 0 );

			} else {

				Root.transform.localPosition = Vector3.zero;
				moveAnimationTimer = 0;
				repositionState = 0;
				isAnimation ^= isRepositionAnimation;
				unitSpriteAnimation.Play();
				ShowParts();
				ShowHp();
				if( finishReposition != null ) {
					finishReposition( this );
				}
			}
		};

		moveAnimationTimer += deltaTime;
		// The three closures are rebuilt and stored every frame, and repositionState also indexes
		// repositionTime, so both must have at least three slots.
		RepositionActions[ 0 ] = action1;
		RepositionActions[ 1 ] = action2;
		RepositionActions[ 2 ] = action3;

		if( RepositionActions[ repositionState ] != null ) {
			RepositionActions[ repositionState ]();
		}
	}

	void SkillReadyIconAnimation(float deltaTime)
	{
		if( !isSkillReadyIconAnimation ) {
			return;
		}
		skillReadyIconAnimationTimer += deltaTime;
		if( skillReadyIconAnimationTimer < skillReadyIconAnimationTime ) {

			// Scale pulses from 1 up to 1.4 at the midpoint and back to 1.
			float d = Mathf.Sin( 180 * skillReadyIconAnimationTimer / skillReadyIconAnimationTime * Mathf.Deg2Rad );
			float s = Mathf.Lerp( 1f, 1.4f, d );
			skillReadySprite.scale = new Vector3( s, s, 1 );

		} else {

			skillReadySprite.scale = Vector3.one;
			isSkillReadyIconAnimation = false;
		}
	}

	public void ShowTextObject()
	{
		ShowHp();
		// The skill-ready marker returns only while SkillReady is positive.
		skillReadyObject.SetActive( SkillReady > 0 );
	}

	public void HideTextObject()
	{
		HideHp();
		skillReadyObject.SetActive( false );
	}

	public void ShowHp()
	{
		if( !HpObject.activeSelf ) {
			HpObject.SetActive( true );
		}
	}

	public void HideHp()
	{
		if( HpObject.activeSelf ) {
			HpObject.SetActive( false );
		}
	}

	public virtual bool ChangeForm() {
		return false;
	}


	public void AttachCharge(int chargeSkillId, int chargeSkillId2 = 0)
	{
		// Returns without changing anything if BootHyperRegist returns true or a charge or effect
		// seal is present. The check short-circuits, so seals are not tested when BootHyperRegist
		// is true.
		if(BootHyperRegist(hpRecoveryAtkUpEffectTime) || HasSeal(BuffType.ChargeSeal) || HasSeal(BuffType.EffectSeal))
		{
			return;
		}

		// チャージスキルセット
		model.ChargeSkill = chargeSkillId;
		model.ChargeSkill2 = chargeSkillId2;
		// Attaching a charge restarts its level, turn count and skill points from zero.
		model.ChargeLv = 0;
		model.ChargeTurn = 0;
		SkillPoint = 0;

		// チャージスキルが付与されたフラグセット変更したらCopyBuffにも反映すること
		attachedChargeSkill = true;

		// Buff icons, attack arrows and the charging effect are refreshed so the new charge state
		// shows at once.
		RefreshBuffIcon();
		SetAttackArrow();
		ShowChargingEffect();
	}
	public void SetAttackArrow( bool animated=true ) {

		showAttackArrow = true;

		// attackArrows is a flat array read in row order, so slot i is y·3 + x; i advances even
		// for null slots to keep that alignment.
		int i = 0;
		for( int y = 0; y < 3; y++ ) {
			for( int x = 0; x < 3; x++ ) {

				GameObject o = attackArrows[ i ];

				if( o != null ) {
					// With DopeRge every present arrow is set to maximum range regardless of
					// MvRge; otherwise only cells with positive range get an arrow, and the rest
					// are deactivated and cleared.
					if( DopeRge ) {

						AttackArrowController arrow = o.GetComponent<AttackArrowController>();
						arrow.SetUp( Stand, GamePlayManager.MOVE_RANGE_MAX, Model.RgeType[ y, x ], GetArrowBind( x, y ) );
						attackArrow[ y, x ] = arrow;

						// Grave units still get arrows set up, but they stay hidden.
						if( Grave ) {
							o.SetActive( false );
						} else {
							arrow.Show( animated );
						}

					} else {

						if( model.MvRge[ y, x ] > 0 ) {

							AttackArrowController arrow = o.GetComponent<AttackArrowController>();
							arrow.SetUp( Stand, model.MvRge[ y, x ], Model.RgeType[ y, x ], GetArrowBind( x, y ) );
							attackArrow[ y, x ] = arrow;

							if( Grave ) {
								o.SetActive( false );
							} else {
								arrow.Show( animated );
							}

						} else {
							o.SetActive( false );
							attackArrow[ y, x ] = null;
						}
					}
				}
				i++;
			}
		}
	}

	public void PauseAttackArrow(bool flag)
	{
		for(int i = 0; i < attackArrows.Length; ++i)
		{
			GameObject attackArrow = attackArrows[i];
			// Only active arrows are paused or resumed.
			if(attackArrow != null && attackArrow.activeSelf)
			{
				AttackArrowController attackArrowController = attackArrow.GetComponent<AttackArrowController>();
				attackArrowController.IsPause = flag;
			}
		}
	}

	int GetArrowBind( int x, int y ) {

		// Grave units report no bind.
		if( Grave ) {
			return 0;
		}

		int bind = 0;
		if( !DopeRge ) {
			// Range-1 cells read BindRge and longer ranges read LongBindRge, and the value is
			// halved rounding up: 3 gives 2 and 4 gives 2.
			int bindRge = model.MvRge[ y, x ] == 1 ? BindRge[ y, x ] : LongBindRge[ y, x ];
			bind = bindRge / 2;
			if( bindRge % 2 > 0 ) {
				bind++;
			}
		}
		// A zero bind becomes −1 while the unit is stunned, charging or asleep; with DopeRge the
		// bind always starts at zero, so only these states change it.
		if( bind == 0 ) {
			if( IsStun || SkillCharging || IsSleep ) {
				bind = -1;
			}
		}

		return bind;
	}

	public void RemoveAttackArrow(bool animated=true) {

		showAttackArrow = false;

		// Only arrows currently stored in the grid are hidden, and clearing them means
		// SetAttackArrowScale and later removals skip them.
		for( int y = 0; y < 3; y++ ) {
			for( int x = 0; x < 3; x++ ) {
				if( attackArrow[ y, x ] == null ) {
					continue;
				}
				attackArrow[ y, x ].Hide( animated );
				attackArrow[ y, x ] = null;
			}
		}
	}

	void SetAttackArrowScale( float pow ) {

		for( int y = 0; y < 3; y++ ) {
			for( int x = 0; x < 3; x++ ) {
				if( attackArrow[ y, x ] == null ) {
					continue;
				}
				AttackArrowController arrow = attackArrow[ y, x ];
				arrow.SetScale( pow );
			}
		}
	}


	public void SetColor( Color color ) {
		unitSpriteAnimation.SetColor( color );
	}

	public void SetAlpha( float alpha ) {
		unitSpriteAnimation.SetAlpha( alpha );
	}

	/// <summary>
	/// Every effect paused here is resumed by PlayAnimation, so the two lists must stay in step.
	/// </summary>
	public void PauseAnimation() {
		UnityUtility.PauseAnimation( unitSpriteAnimation );
		UnityUtility.PauseParticles( effCharging );
		UnityUtility.PauseParticles( sleepEffect );
		if( spriteHaveEffect != null ) {UnityUtility.PauseParticles( spriteHaveEffect.gameObject );}
		PauseAttackArrow(true);
		fiuShowCtrl.Pause( true );
		UnityUtility.PauseParticles( stunEffect );
		UnityUtility.PauseAnimation( strongIcon );
		if( friendBuff != null) {UnityUtility.PauseParticles( friendBuff.gameObject );}
		if( abilityIcons != null ) { abilityIcons.Pause( true ); }
		if( hpGauge != null ) { hpGauge.Pause( true ); }
	}

	public void PlayAnimation() {
		UnityUtility.PauseAnimation( unitSpriteAnimation, false );
		UnityUtility.PlayParticles( effCharging );
		UnityUtility.PlayParticles( sleepEffect );
		if( spriteHaveEffect != null ) {UnityUtility.PlayParticles( spriteHaveEffect.gameObject );}
		PauseAttackArrow( false );
		fiuShowCtrl.Pause( false );
		UnityUtility.PlayParticles( stunEffect );
		UnityUtility.PauseAnimation( strongIcon, false );
		if( friendBuff != null ) {UnityUtility.PlayParticles( friendBuff.gameObject );}
		if( abilityIcons != null ) { abilityIcons.Pause( false ); }
		if( hpGauge != null ) { hpGauge.Pause( false ); }
	}

	public void OnMove() {

        // Runs once; isOnMove is not cleared anywhere in this file.
        if( isOnMove ) {
            return;
        }
        isOnMove = true;

		Vector3 v = Root.transform.localPosition;
		// Root is moved to depth layer1 and the sprite is raised 10 units above its base position.
		Root.transform.localPosition = new Vector3( v.x, v.y, layer1 );
		SpriteRoot.transform.localPosition = new Vector3( unitSpritePosition.x, unitSpritePosition.y+10, unitSpritePosition.z );
	}
}
