/*
 * Plays one melee skill effect in which the caster slides under a target, slashes it and either
 * launches it into the air and drops it, or, on a dodge, just returns. The caller must first call
 * SetupEffect, which stores the caster, field metrics and pooled skill assets, then AddTarget,
 * which uses those metrics to set the move path, and then StartEffect. StartEffect waits for the
 * caster's idle animation before switching to the Move phase. From then on, Update runs a phase
 * machine in which each phase times itself with effectTime and then hands off to the next. Dispose
 * returns every borrowed object, restores both units, resets all state to End and deactivates the
 * component, which is what IsEnd reports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SkillCo021k : MonoBehaviour {

	/// <summary>
	/// Current phase of the machine in UpdateEffect. Its default is End, the first enum member, so
	/// Update does nothing until StartEffectWithDelay sets Move.
	/// </summary>
	private EffectPhaseType effectPhase;
	private int assetId;
	/// <summary>
	/// Taken from the pooled skill object; CreateSprite uses it to pick the slash and cross sprite
	/// frames.
	/// </summary>
	private tk2dSpriteCollectionData spriteCollectionData;
	/// <summary>
	/// Instantiated by CreateSprite. If it is unset, no slash or cross sprite exists, and the null
	/// checks in UpdateEffect skip their animation.
	/// </summary>
	public GameObject spritePfb;
	private GameObject slashRoot;
	private tk2dSprite slashSprite;
	private Transform slashTransform;
	private tk2dSprite crossSprite;
	private Transform crossTransform;
	/// <summary>
	/// These two effects are detached from skillObj so they can be placed in world space, and
	/// Dispose puts them back under skillObj.
	/// </summary>
	private EffectController effCloth;
	private EffectController effFallHit;

	/// <summary>
	/// Borrowed from UnitFactory by asset id and handed back in Dispose.
	/// </summary>
	private GameObject skillObj;

	/// <summary>
	/// -1 when the target is player-side and +1 otherwise; it sets the sign of all three target
	/// rotation angles.
	/// </summary>
	private float dirCoef = 1.0f;

	private FieldRootController fieldRoot;
	private UnitRootController unitRoot;
	private SkillAttackController skillCtrl;
	private UnitController unit;
	private Vector3 unitPos;

	private SkillController.StDefData defData;
	private UnitController targetUnit;
	/// <summary>
	/// Divided by the target's local z scale to get fixedTargetUnitPosZ; a z scale of 2 gives
	/// -612.5.
	/// </summary>
	private const float targetUnitPosZ		= -1225f;
	private float fixedTargetUnitPosZ;
	private const float effClothPosZ		= -1250f;
	private const float unitPosZ			= -1275.0f;
	private const float effCutPosZ1			= -1300.0f;
	private const float effCutPosZ2			= -1301.0f;
	private const float effFallHitPosZ		= -1300.0f;
	private const float fadeTime			= 0.2f;
	private const float fadeAlpha			= 0.5f;
	private const float moveTime			= 0.3f;
	private const float debuffTime			= 1.0f;
	/// <summary>
	/// The flight lasts 1 s. Its rotation lerps over 0–0.6 s, then over 0.6–0.8 s, and holds after
	/// that.
	/// </summary>
	private const float flyTime				= 1.0f;
	private const float flyRotate1StartTime = 0f;
	private const float flyRotate1EndTime	= 0.6f;
	private const float flyRotate2StartTime = 0.6f;
	private const float flyRotate2EndTime	= 0.8f;
	private const float returnTime			= 0.3f;
	private const float fallRotateStartTime = 0.5f;
	private const float fallRotateEndTime	= 0.6f;
	private const float flyHeight			= 640f;
	private const float flyRatioPow			= 3f;
	private const float targetRotateDegree1 = 50f;
	private const float targetRotateDegree2 = 180f;
	private const float targetRotateDegree3 = 360f;
	private const float shakeTime			= 0.4f;	// 画面のシェイクの継続時間
	private const float shakePowerMin		= 4f;	// 画面のシェイクの揺れ幅の最小
	private const float shakePowerMax		= 8f;	// 画面のシェイクの揺れ幅の最大
	private const float TIME_CUT_SLASH_1 = 0f;
	private const float TIME_CUT_SLASH_2 = 0.25f; // 50 / 200		// α値0.5で斬撃エフェクトが出現
	private const float TIME_CUT_SLASH_3 = 0.333333343f;			// 斬撃終了
	private const float TIME_CUT_CROSS_1 = 0.083333336f;			// 斬のシェイプが出現
	private const float TIME_CUT_CROSS_2 = 0.2f;					// 斬のシェイプアウト開始
	private const float TIME_CUT_CROSS_3 = 0.283333331f;			// 斬のシェイプのアウト終了
	/// <summary>
	/// Every slash and cross key time lies inside this 1/3 s. TIME_CUT_SLASH_3 is the same float as
	/// 1f/3f, so the slash fade-out runs to the end of the phase.
	/// </summary>
	private const float cutTime = 1f / 3f;	// 斬りのモーションタイムを1/3秒にする
	/// <summary>
	/// Offset and angle of the slash root for a player-side caster; SetupSprite negates x and adds
	/// 180° for an enemy caster.
	/// </summary>
	private const float SLASH_ROOT_POSX		= -328.1249f;
	private const float SLASH_ROOT_POSY		= -321.8749f;
	private const float SLASH_ROOT_DEGREE	= 45f;
	/// <summary>
	/// The slash sprite travels along the root's local x axis from the first value to the second
	/// during the cut.
	/// </summary>
	private const float SLASH_POSX_1		= -90.69411f;
	private const float SLASH_POSX_2		= 1264.193f;
	private const float SLASH_SCALEX_1		= 0f;
	private const float SLASH_SCALEX_2		= 6f;
	private const float SLASH_SCALEX_3		= 0f;
	private const float SLASH_ALPHA_1		= 0.5f;
	private const float SLASH_ALPHA_2		= 1.0f;
	private const float CROSS_SCALE_1		= 0f;
	private const float CROSS_SCALE_2		= 5.5f;
	private const float CROSS_SCALE_3		= 0f;
	private const float CROSS_DEGREE_1		= 0f;
	private const float CROSS_DEGREE_2		= -230;
	private const float CROSS_ALPHA_1		= 1f;
	private const float CROSS_ALPHA_2		= 0f;
	/// <summary>
	/// Set in SetupSprite and negated for an enemy caster, so the cross spins the other way.
	/// </summary>
	private float crossDegree1;
	private float crossDegree2 = CROSS_DEGREE_2;
	private float targetDegree1;
	private float targetDegree2;
	private float targetDegree3;
	private Vector3 moveStartPos;
	private Vector3 moveEndPos;

	/// <summary>
	/// Distance between two adjacent field cells. Half of it, or all of it for a large unit, is the
	/// drop from a unit's centre to its bottom edge.
	/// </summary>
	private float cellDist;
	/// <summary>
	/// World y of the cloth effect; it only ever moves upward, so the cloth stays at the highest
	/// point the target reached.
	/// </summary>
	private float effClothStartY;

	/// <summary>
	/// Set to 4 / F_COL in SetupEffect and halved for a normal-size target. The cloth uses it as
	/// its scale, the fall hit uses its square root, and Dispose resets it to 1.
	/// </summary>
	private float globalScale = 1.0f;

	private AudioClip seDrawSword;
	private AudioClip seDamage;
	private AudioClip seFallHit;

	/// <summary>
	/// Seconds since the current phase began; every phase change sets it back to 0.
	/// </summary>
	private float effectTime;
	private bool isDebuff;
	private bool isDodged;
	/// <summary>
	/// True while idle. StartEffect clears it, and it becomes true again when the Finish phase is
	/// reached.
	/// </summary>
	private bool isDamaged = true;
	/// <summary>
	/// Keeps FadeOut and FadeIn paired, so the field is darkened and restored at most once each.
	/// </summary>
	private bool isFadeOut;

	public bool IsDodged {
		get { return isDodged; }
	}

	public bool IsDamaged {
		get { return isDamaged; }
	}	

	public bool IsEnd {
		get { return (effectPhase == EffectPhaseType.End); }
	}

	/// <summary>
	/// A fixed 10 s ceiling that callers can read.
	/// </summary>
	public float DagameMaxWaitTime {
		get { return 10.0f; }
	}

	/// <summary>
	/// Runs only while the object is active; Dispose deactivates it, which halts this.
	/// </summary>
	void Update () {
		UpdateEffect();
	}

	/// <summary>
	/// Phases run Move, then optionally Debuff, then Cut, then Fly or straight to Return on a
	/// dodge, then Return and Finish. Finish is handled by the final else, which tears everything
	/// down.
	/// </summary>
	void UpdateEffect() {

		if( IsEnd ) {
			return;
		}


		effectTime += Time.deltaTime;
		
		if(effectPhase == EffectPhaseType.Move) {
			// 移動

			if(effectTime < moveTime) {
				// SmoothStep eases the slide, so the caster starts and stops gently instead of
				// moving at constant speed.
				float ratio = effectTime /moveTime;
				float smooth = Mathf.SmoothStep(0.0f, 1.0f, ratio);
				unit.DefaultPosition = Vector3.Lerp(moveStartPos, moveEndPos, smooth);
			} else {
				// 移動終了
				unit.DefaultPosition = moveEndPos;
				// Cleared so the next phase measures its own time from zero.
				effectTime = 0f;
				// The debuff is applied once on arrival, then the Debuff phase holds for
				// debuffTime (1 s) before cutting.
				if( isDebuff ) {
					Debuff();
					effectPhase = EffectPhaseType.Debuff;
				} else {
					StartCutPhase();
				}
				
			}
		} else if(effectPhase == EffectPhaseType.Debuff) {
			// 斬り前硬直
			if(effectTime >= debuffTime) {
				effectTime = 0f;
				StartCutPhase();
			}
		} else if(effectPhase == EffectPhaseType.Cut) {
			// 斬り
			if(effectTime < cutTime) {
				
				// 斬りエフェクト
				if(TIME_CUT_SLASH_1 <= effectTime && effectTime < TIME_CUT_SLASH_2) {
					// 徐々に表示
					float ratio = effectTime / (TIME_CUT_SLASH_2);
					// During the first 0.25 s, alpha goes from 0.5 to 1 and x scale from 0 to 6;
					// at t = 0.125 the ratio is 0.5, giving alpha 0.75 and scale 3.
					float smooth = Mathf.SmoothStep(0.0f, 1.0f, ratio);
					float alpha = Mathf.Lerp(SLASH_ALPHA_1, SLASH_ALPHA_2, smooth);
					if(slashSprite != null) {
						slashSprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
					}
					float scaleX = Mathf.Lerp(SLASH_SCALEX_1, SLASH_SCALEX_2, smooth);
					if(slashTransform != null) {
						slashTransform.localScale = new Vector3(scaleX, 1.5f, 1.0f);
					}
				} else if(TIME_CUT_SLASH_2 <= effectTime && effectTime < TIME_CUT_SLASH_3) {
					// 徐々に消す
					float ratio = (effectTime - (TIME_CUT_SLASH_2)) / (cutTime - (TIME_CUT_SLASH_2));
					// From 0.25 s to 1/3 s the x scale shrinks from 6 back to 0. Alpha is forced
					// to full in case no frame landed in the grow window.
					float smooth = Mathf.SmoothStep(0.0f, 1.0f, ratio);
					if(slashSprite != null) {
						// 表示
						if(slashSprite.color.a < SLASH_ALPHA_2) {
							slashSprite.color = new Color(1.0f, 1.0f, 1.0f, SLASH_ALPHA_2);
						}
					}
					float scaleX = Mathf.Lerp(SLASH_SCALEX_2, SLASH_SCALEX_3, smooth);
					if(slashTransform != null) {
						slashTransform.localScale = new Vector3(scaleX, 1.5f, 1.0f);
					}
				}
				
				// 斬りエフェクトの位置
				if(TIME_CUT_SLASH_1 <= effectTime && effectTime < cutTime) {
					// Eased twice, first on the ratio and then by SmoothStep between the
					// positions. At t = 1/6 both steps give 0.5, so posX is about 586.75, the
					// midpoint.
					float ratio = effectTime / cutTime;
					float smooth = Mathf.SmoothStep(0.0f, 1.0f, ratio);
					float posX = Mathf.SmoothStep(SLASH_POSX_1, SLASH_POSX_2, smooth);
					if(slashTransform != null) {
						slashTransform.localPosition = new Vector3(posX, 0f, effCutPosZ1); 
					}
				}
				
				// 十字エフェクトの大きさ
				if(TIME_CUT_CROSS_1 <= effectTime && effectTime < TIME_CUT_CROSS_2) {
					// The cross stays at the zero scale set in SetupSprite until 0.0833 s, then
					// grows to 5.5 by 0.2 s.
					float ratio = (effectTime - (TIME_CUT_CROSS_1)) / (TIME_CUT_CROSS_2 - (TIME_CUT_CROSS_1));
					float smooth = Mathf.SmoothStep(0f, CROSS_SCALE_2, ratio);
					if(crossTransform != null) {
						crossTransform.localScale = new Vector3(smooth, smooth, 1.0f);
					}
				} else if(TIME_CUT_CROSS_2 <= effectTime && effectTime < TIME_CUT_CROSS_3) {
					// From 0.2 s to 0.2833 s the cross shrinks from 5.5 to 0 and fades from alpha
					// 1 to 0 with the same ratio.
					float ratio = (effectTime - (TIME_CUT_CROSS_2)) / (TIME_CUT_CROSS_3 - (TIME_CUT_CROSS_2));
					float smooth = Mathf.SmoothStep(CROSS_SCALE_2, CROSS_SCALE_3, ratio);
					if(crossTransform != null) {
						crossTransform.localScale = new Vector3(smooth, smooth, 1.0f);
					}
					
					// 透明度
					float smoothAlpha = Mathf.SmoothStep(CROSS_ALPHA_1, CROSS_ALPHA_2, ratio);
					if(crossSprite != null) {
						crossSprite.color = new Color(1f, 1f, 1f, smoothAlpha);
					}
				}
				
				// 十字エフェクトの角度
				if(TIME_CUT_CROSS_1 <= effectTime && effectTime < TIME_CUT_CROSS_3) {
					// Over 0.0833–0.2833 s the cross turns from crossDegree1 to crossDegree2,
					// which is 0° to -230°, or 0° to 230° for an enemy caster.
					float ratio = (effectTime - (TIME_CUT_CROSS_1)) / (TIME_CUT_CROSS_3 - (TIME_CUT_CROSS_1));
					float smooth = Mathf.SmoothStep(crossDegree1, crossDegree2, ratio);
					if(crossTransform != null) {
						crossTransform.localRotation = Quaternion.Euler(0f, 0f, smooth);
					}
				}
				
				
				
			} else {
				
				// 全てのExitを完了したらClothを開始する
				if(slashSprite != null) {
					// Frames rarely land exactly on the last key, so the final slash state is set
					// here: collapsed at the end position.
					if(slashSprite.color.a < SLASH_ALPHA_2) {
						slashSprite.color = new Color(1.0f, 1.0f, 1.0f, SLASH_ALPHA_2);
					}
				}
				if(slashTransform != null) {
					slashTransform.localScale = new Vector3(0f, 1.5f, 1.0f);
					slashTransform.localPosition = new Vector3(SLASH_POSX_2, 0f, effCutPosZ1); 
				}
				if(crossSprite != null) {
					if(crossSprite.color.a < CROSS_ALPHA_2) {
						crossSprite.color = new Color(1.0f, 1.0f, 1.0f, CROSS_ALPHA_2);
					}
				} 
				// Likewise, the cross is left at zero scale and at its final angle.
				if(crossTransform != null) {
					crossTransform.localScale = new Vector3(0f, 0f, 1.0f);
					crossTransform.localRotation = Quaternion.Euler(0f, 0f, crossDegree2); 
				}
				
				effectTime = 0f;
				
				// The dodge is decided only once, at the end of the cut. A dodged target skips the
				// flight, and the fade is undone at once.
				isDodged = IsDodge();
				if(isDodged) {
					FadeIn();
					effectPhase = EffectPhaseType.Return;
				} else {
					effectPhase = EffectPhaseType.Fly;
					
					// 床拭きエフェクト開始
					if(effCloth != null) {
						effCloth.gameObject.SetActive(true);

						// Puts the cloth at the target's bottom edge, 25 units lower in z than the
						// sprite root, and records that y for the follow logic below.
						float halfCellDist = UnityUtility.isLarge(targetUnit.Size) ? cellDist : cellDist * 0.5f;
						Vector3 pos = targetUnit.SpriteRoot.transform.position;
						effCloth.transform.position		= new Vector3(pos.x, pos.y-halfCellDist, pos.z) - new Vector3(0f, 0f, 25f);
						effClothStartY					= effCloth.transform.position.y;
						effCloth.transform.localScale	= new Vector3(globalScale, globalScale, globalScale);
						effCloth.Play();
					}
					
					// 斬り音
					if(seDamage != null) {
						// The hit sound plays only when the target is not dodging.
						SoundManager.Instance.PlayOneShot(seDamage);
					}
				}
			}
		} else if(effectPhase == EffectPhaseType.Fly) {
			// 敵の吹き飛び
			float posY = 0f;
			
			if(effectTime < flyTime) {
				
				float ratio = effectTime / flyTime;
				// A cubic arc: posY = 640·(1 − |(2(r − 0.5))³|). At r = 0 it is 0, at r = 0.25 it
				// is 560, at r = 0.5 it is 640 and at r = 1 it is 0, so the target shoots up and
				// hangs near the top.
				posY = flyHeight *(1 - Mathf.Abs(Mathf.Pow(2 * (ratio - 0.5f), flyRatioPow)));
				
				// The arc is applied to the sprite root only, so the unit's own transform stays in
				// its cell.
				targetUnit.SpriteRoot.transform.localPosition = new Vector3(0f, posY, fixedTargetUnitPosZ);

				// The first leg turns from 0 to targetDegree1 (±50°) over 0–0.6 s.
				if( (flyRotate1StartTime <= effectTime) && (effectTime < flyRotate1EndTime) ) {
					float rotRatio = effectTime / (flyRotate1EndTime);
					float rot = Mathf.Lerp(0f, targetDegree1, rotRatio);
					targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, rot);
				} else if( (flyRotate1EndTime <= effectTime) && (effectTime < flyRotate1EndTime) ) {
					if(targetUnit.SpriteRoot.transform.localRotation.z != targetDegree1) {
						targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, targetDegree1);
					}
				} else if( (flyRotate2StartTime <= effectTime) && (effectTime < flyRotate2EndTime) ) {
					// Second leg: at t = 0.7 the ratio is 0.5, so rotation is lerp(50, 180, 0.5) =
					// 115° for a non-player target.
					float rotRatio = (effectTime - flyRotate2StartTime) / (flyRotate2EndTime - flyRotate2StartTime);
					float rot = Mathf.Lerp(targetDegree1, targetDegree2, rotRatio);
					targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, rot);
				} else if(flyRotate2EndTime <= effectTime) {
					if(targetUnit.SpriteRoot.transform.localRotation.z != targetDegree2) {
						targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, targetDegree2);
					}
				}
			} else {
				
				// Landing puts the sprite root back at ground level and leaves it upside down at
				// targetDegree2 until the Return phase turns it upright.
				targetUnit.SpriteRoot.transform.localPosition = new Vector3(0f, 0f, fixedTargetUnitPosZ);
				targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, targetDegree2);
				
				// 床ヒットエフェクト開始
				if(effFallHit != null) {
					
					effFallHit.gameObject.SetActive(true);

					// The fall hit sits at the target's bottom edge, 75 units lower in z, scaled
					// by the square root of globalScale; 0.5 gives about 0.707.
					float halfCellDist = UnityUtility.isLarge(targetUnit.Size) ? cellDist : cellDist * 0.5f;
					Vector3 pos = targetUnit.SpriteRoot.transform.position;
					effFallHit.transform.position		= new Vector3(pos.x, pos.y-halfCellDist, pos.z) - new Vector3(0f, 0f, 75f);
					float scale = Mathf.Sqrt(globalScale);
					effFallHit.transform.localScale	= new Vector3(scale, scale, scale);
					effFallHit.Play();
				}
				
				// Skipped if the field is already shaking (see PlayFieldShake).
				PlayFieldShake(shakeTime);
				
				
				// 床打ち音
				if(seFallHit != null) {
					SoundManager.Instance.PlayOneShot(seFallHit);
				}
				
				// Undoes the darkening started by FadeOut in StartCutPhase.
				FadeIn();
				
				effectTime = 0f;
				effectPhase = EffectPhaseType.Return;
			}
			
			
			// 床拭きの移動
			if(effCloth != null) {
				// This also runs on the landing frame. It only ever raises the cloth, so after
				// landing the cloth keeps the peak height.
				float halfCellDist = UnityUtility.isLarge(targetUnit.Size) ? cellDist : cellDist * 0.5f;
				if(targetUnit.SpriteRoot.transform.position.y - halfCellDist > effClothStartY) {
					Vector3 pos = targetUnit.SpriteRoot.transform.position;
					effCloth.transform.position		= new Vector3(pos.x, pos.y-halfCellDist, pos.z) - new Vector3(0f, 0f, 25f);
					effClothStartY					= effCloth.transform.position.y;
				}
			}
			
		} else if(effectPhase == EffectPhaseType.Return) {
			
			// 戻り
			if(effectTime < returnTime) {
				// Eases the caster back along the reverse of its move path over 0.3 s, then snaps
				// it to the unitPos saved in SetupEffect.
				float ratio = effectTime / (returnTime);
				float smooth = Mathf.SmoothStep(0f, 1f, ratio);
				unit.DefaultPosition = Vector3.Lerp(moveEndPos, moveStartPos, smooth);
			} else {
				// 完了
				unit.DefaultPosition = unitPos;
				// A dodge ends as soon as the caster is home. Otherwise the rotation block below
				// decides when Return ends.
				if(isDodged) {
					isDamaged = true;
					effectTime = 0f;
					effectPhase = EffectPhaseType.Finish;
				}
			}
			
			// Not dodged: returnTime (0.3 s) is shorter than fallRotateStartTime (0.5 s), so the
			// caster is already home while the target finishes turning.
			if(!isDodged) {
				if( (fallRotateStartTime <= effectTime) && (effectTime < fallRotateEndTime) ) {
					// 回転
					float rotRatio = (effectTime - fallRotateStartTime) / (fallRotateEndTime - fallRotateStartTime);
					// Over 0.5–0.6 s the target turns from ±180° to ±360°; at 0.55 s that is 270°
					// for a non-player target. After that it is reset to 0° and the phase goes to
					// Finish.
					float rot = Mathf.Lerp(targetDegree2, targetDegree3, rotRatio);

					targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, rot);
				} else if(fallRotateEndTime <= effectTime) {
					
					targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
					isDamaged = true;
					effectTime = 0f;
					effectPhase = EffectPhaseType.Finish;
				}
			}
			
		} else {
			// 終了

			if(!isDamaged) {
			          targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			}
			
			// Reached on the frame after Finish is set. StopEffect disposes everything and sets
			// End, so IsEnd turns true for the caller.
			StopEffect();
		}

	}



// 相手を弱体化
	void Debuff() {
		if( (unitRoot != null) && (unit != null) ) {
			int buffType = 4; // CO021 BuffTypeコード
			
			// The debuff hits every unit on the side opposite the caster: enemies for a
			// player-side caster, players otherwise.
			List<UnitController> targetList = UnityUtility.isPlayer(unit.Stand) ?
				unitRoot.GetEnemyUnits(false, false) :
					unitRoot.GetPlayerUnits(false, false);

			for(int i = 0; i < targetList.Count; i++) {
				targetList[i].ReceiveDetachBuff(buffType, 
				                                0, 
				                                0, 
				                                false, 
				                                true);
			}
		}
	}
	
	/// <summary>
	/// Entered either straight from Move or after the debuff hold. It darkens the field, hides the
	/// target's parts, plays the attack animation with idle queued after it, and plays the
	/// draw-sword sound.
	/// </summary>
	void StartCutPhase() {
		FadeOut();
		
		effectPhase = EffectPhaseType.Cut;
		
		HideUnitParts(targetUnit);
		unit.UnitSpriteAnimation.Play(unit.Model.AttackAnimName);
		unit.UnitSpriteAnimation.PushAnim(unit.Model.IdleAnimName);
		
		// 斬る前の剣の音
		if(seDrawSword != null) {
			SoundManager.Instance.PlayOneShot(seDrawSword);
		}
	}

	/// <summary>
	/// Fades the field to half-black over 0.2 s. It also resets the target's sprite root to ground
	/// level at the fixed z, even when fieldRoot is null.
	/// </summary>
	void FadeOut() {
		if(fieldRoot != null) {
			if(!isFadeOut) {
		    	fieldRoot.GameMain.FadeOut(null, new Color(0f, 0f, 0f, fadeAlpha), fadeTime, false);
		    	isFadeOut = true;
			}
		}
		
		targetUnit.SpriteRoot.transform.localPosition = new Vector3(0f, 0f, fixedTargetUnitPosZ);
	}
	
	/// <summary>
	/// Runs only after a matching FadeOut, so repeated calls on the dodge and landing paths do
	/// nothing.
	/// </summary>
	void FadeIn() {
		if(fieldRoot != null) {
			if(isFadeOut) {
				fieldRoot.GameMain.FadeIn(null, new Color(0f, 0f, 0f, fadeAlpha), fadeTime);
				isFadeOut = false;
			}
		}
	}
	
	
	/// <summary>
	/// Replaces the mesh and/or material of particle systems in the skill object, matched by node
	/// name, with shared assets from GameFactory. Systems with other names are left as they are.
	/// </summary>
	protected void SetMaterials(GameObject skillObj) {
		ParticleSystem[] particles = skillObj.GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in particles)
		{
			switch (particle.name)
			{
				case "co021_dust":
				case "Particle_04_02":
					ParticleSystemRenderer renderer = particle.GetComponent<ParticleSystemRenderer>();
					renderer.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.EffHitLtDust1);
					renderer.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffLightIm01);
					break;
				case "co021_dust02":
					ParticleSystemRenderer renderer02 = particle.GetComponent<ParticleSystemRenderer>();
					renderer02.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillHit04Mat03);
					break;
				case "Particle_01_02":
					ParticleSystemRenderer renderer_01_02 = particle.GetComponent<ParticleSystemRenderer>();
					renderer_01_02.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.Plane001);
					renderer_01_02.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillHit04Mat03);
					break;
				case "Particle_02_02":
					ParticleSystemRenderer renderer_02_02 = particle.GetComponent<ParticleSystemRenderer>();
					renderer_02_02.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillReady03);
					break;
				case "Particle_03_02":
					ParticleSystemRenderer renderer_03_02 = particle.GetComponent<ParticleSystemRenderer>();
					renderer_03_02.mesh = GameFactory.Instance.GetCommonMesh(CommonMesh.Plane001);
					renderer_03_02.material = GameFactory.Instance.GetCommonMaterial(CommonMaterial.EffSkillHit01Mat07);
					break;
			}
		}
	}

	/// <summary>
	/// Reuses or adds the controller, then disables auto play, auto removal and factory handling,
	/// so this class alone starts, stops and returns it.
	/// </summary>
	private EffectController GetEffectController(GameObject obj) {
		EffectController ret = obj.GetComponent<EffectController>();
		if(ret == null) {
			ret = obj.AddComponent<EffectController>();
		}

		ret.autoRemove = false;
		ret.playAutomatically = false;
		ret.useFactory = false;
		return ret;
	}
	
	/// <summary>
	/// Transform.Find with a plain name looks only at direct children; it returns null if the node
	/// is absent.
	/// </summary>
	private EffectController GetEffectControllerByNodeName(GameObject obj, string nodeName) {
		var trans = obj.transform.Find(nodeName);
		if(trans != null) {
			return GetEffectController(trans.gameObject);
		}
		return null;
	}
	
	/// <summary>
	/// Borrows the skill object only if none is held, parks it inactive under this object, and
	/// takes its sprite collection, two detachable effects and three sound clips.
	/// </summary>
	private void SetupSkillObject(int _assetId) {
		assetId = _assetId;
		
		if(skillObj == null) {
			skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
		}
		
		if(skillObj != null) {
			skillObj.transform.parent = gameObject.transform;
			skillObj.transform.localPosition = Vector3.zero;
			skillObj.SetActive(false);
			
			SetMaterials(skillObj);
			
			spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();

			effCloth = GetEffectControllerByNodeName(skillObj, "co021_eff_cloth");
			if(effCloth != null) {
				effCloth.transform.SetParent(gameObject.transform);
				effCloth.transform.localPosition = Vector3.zero;
			}
			
			effFallHit = GetEffectControllerByNodeName(skillObj, "co021_eff_fall");
			if(effFallHit != null) {
				effFallHit.transform.SetParent(gameObject.transform);
				effFallHit.transform.localPosition = Vector3.zero;
			}
			
			// Only AudioSources on the root object itself are searched; clips are matched by exact
			// name, and unmatched ones are ignored.
			AudioSource[] audioSouces = skillObj.GetComponents<AudioSource>();
			if(audioSouces != null) {
				for(int i = 0; i < audioSouces.Length; i++) {
					AudioSource audioSource = audioSouces[i];
					if(audioSource == null || audioSource.clip == null) {
						continue;
					}
					
					string clipName = audioSource.clip.name;
					if(clipName == "co021_skill_se1") {
						seDrawSword = audioSource.clip;
					} else if(clipName == "co021_skill_se2") {
						seDamage = audioSource.clip;
					} else if(clipName == "co021_skill_se3") {
						seFallHit = audioSource.clip;
					}
				}
				
			}
			
		}
	}
	
	/// <summary>
	/// Calls StopEffect first, which deactivates the object, so it is reactivated here. With a null
	/// unit, fieldRoot, unit and unitPos stay cleared, and StartEffect later ends at once.
	/// </summary>
	public void SetupEffect(FieldRootController _fieldRoot, UnitRootController _unitRoot, int _assetId, UnitController _unit, bool _isDebuff, SkillAttackController _skillCtrl) {
		StopEffect();
		
		gameObject.SetActive(true);
		
		unitRoot = _unitRoot;
		isDebuff = _isDebuff;
		skillCtrl = _skillCtrl;
		
		if(_unit != null) {
			// Scale shrinks as the field gets wider; an F_COL of 8 gives 0.5.
			globalScale = 4f / GamePlayManager.F_COL;
			
        	// Measured between the first two entries of the first row of FiledDefaultPos.
        	cellDist = Mathf.Abs(Vector3.Distance((Vector3)_fieldRoot.FiledDefaultPos[0, 1], (Vector3)_fieldRoot.FiledDefaultPos[0, 0]));
			
			SetupSkillObject(_assetId);
			
			fieldRoot = _fieldRoot;
			unit = _unit;
	        unitPos = unit.DefaultPosition;
		}
	}
	
	/// <summary>
	/// Returns null if the prefab is unset or lacks a tk2dSprite; in the second case the instance
	/// is destroyed again.
	/// </summary>
	tk2dSprite CreateSprite(string spriteName) {
		tk2dSprite ret = null;
		if(spritePfb != null) {
			GameObject spriteObj = GameObject.Instantiate(spritePfb);
			if(spriteObj != null) {
				ret = spriteObj.GetComponent<tk2dSprite>();
				if(ret != null) {
					spriteObj.name = spriteName;
					GameUtility.ChangeLayersRecursively(spriteObj, "Game");
					
					ret.SetSprite(spriteCollectionData, spriteName);
					
       			 	spriteObj.SetActive(true);
				} else {
					GameObject.DestroyObject(spriteObj);
					spriteObj = null;
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// The slash root sits at a fixed offset at 45° for a player-side caster. For an enemy caster
	/// only x is negated and the angle becomes 225°. The slash starts invisible; the cross starts
	/// at zero scale and full alpha.
	/// </summary>
	void SetupSprite() {
		bool isEnemy = UnityUtility.isEnemy(unit.Stand);
		
		slashRoot = new GameObject("slashRoot");
		if(slashRoot != null) {
			Transform trans = slashRoot.transform;
			trans.SetParent(gameObject.transform);
			
			if(isEnemy) {
				trans.localPosition = new Vector3(-SLASH_ROOT_POSX,+SLASH_ROOT_POSY, 0f);
				trans.localRotation = Quaternion.Euler(0f, 0f, 180+SLASH_ROOT_DEGREE);
			} else {
				trans.localPosition = new Vector3(SLASH_ROOT_POSX,SLASH_ROOT_POSY, 0f);
				trans.localRotation = Quaternion.Euler(0f, 0f, SLASH_ROOT_DEGREE);
			}
			
			GameUtility.ChangeLayersRecursively(slashRoot, "Game");
			
			slashSprite = CreateSprite("co021_skill_pt01");
			if(slashSprite != null) {
				slashTransform = slashSprite.transform;
				slashTransform.SetParent(trans);
				slashTransform.localPosition = new Vector3(SLASH_POSX_1, 0f, effCutPosZ1); 
				slashTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
				slashSprite.color = new Color(1.0f, 1.0f, 1.0f, 0f);
			}
		}

		crossSprite = CreateSprite("co021_skill_pt02");
		if(crossSprite != null) {
			crossTransform = crossSprite.transform;
			crossTransform.SetParent(gameObject.transform);
			crossTransform.localPosition = new Vector3(0f, 0f, effCutPosZ2); 
			crossTransform.localScale = Vector3.zero;
			crossSprite.color = new Color(1.0f, 1.0f, 1.0f, CROSS_ALPHA_1);
			
			crossDegree1 = CROSS_DEGREE_1;
			crossDegree2 = CROSS_DEGREE_2;
			if(isEnemy){
				crossDegree1 *= -1.0f;
				crossDegree2 *= -1.0f;
			}
		}
	}
	
	/// <summary>
	/// Clears the result flags. If the caster or target is missing, it still applies a requested
	/// debuff, then stops at once, so IsEnd is true immediately.
	/// </summary>
	public void StartEffect() {
		isDamaged = false;
		isDodged = false;
		
		if( (unit == null) || (targetUnit == null) ) {
			if(isDebuff) {
				Debuff();
			}
			
			StopEffect();
			return;
		}
		
		SetupSprite();
		HideUnitParts(unit);
		
		// Waits for the caster's idle animation, with 1.7 passed to WaitUntilIdleAnimation, before
		// the Move phase starts.
		base.StartCoroutine(unit.WaitUntilIdleAnimation(1.7f, StartEffectWithDelay));
	}
	
	/// <summary>
	/// Starts the Move phase and spawns a field effect at the caster's original spot; the effect is
	/// handed back to GameFactory if it has no EffectController.
	/// </summary>
	void StartEffectWithDelay() {
		effectPhase = EffectPhaseType.Move;
		effectTime = 0f;
		
		GameObject endObj = GameFactory.Instance.CreateEffect(GameEffect.FieldObj);
        if ((endObj != null) && (endObj != null)) {
            EffectController ctrlr = endObj.GetComponent<EffectController>();
            if (ctrlr != null) {
                endObj.transform.SetParent(gameObject.transform);
				endObj.transform.localPosition = new Vector3(unitPos.x, unitPos.y, effFallHitPosZ);
                ctrlr.Play();
            } else {
                GameFactory.Instance.DestroyEffect(endObj);
            }
        }
		
		// With a target z scale of 1 this is -1225.
		fixedTargetUnitPosZ = targetUnitPosZ / targetUnit.transform.localScale.z;
		isFadeOut = false;
		
	}
	
	/// <summary>
	/// Needs SetupEffect first, because it reads cellDist and unitPos. A null defender is ignored,
	/// and a later call replaces the stored target. The caster will slide to the point under the
	/// target's bottom edge. It always returns 0.
	/// </summary>
	public float AddTarget(SkillController.StDefData _defData) {
		if( _defData.defender != null ) {
			defData = _defData;
			targetUnit = defData.defender;
			Vector3 targetUnitPos = targetUnit.GetLocalPosition(0);
			float targetUnitBottomY = targetUnitPos.y - ((UnityUtility.isLarge(targetUnit.Size)) ? cellDist : cellDist * 0.5f);
			
			moveStartPos = new Vector3(unitPos.x, unitPos.y, unitPosZ);
			moveEndPos = new Vector3(targetUnitPos.x, targetUnitBottomY, unitPosZ);

			// A player-side target gives -1, so its angles become -50°, -180° and -360°.
			dirCoef = (UnityUtility.isPlayer(targetUnit.Stand)) ? -1.0f : 1.0f;
			
			targetDegree1 = targetRotateDegree1 * dirCoef;
			targetDegree2 = targetRotateDegree2 * dirCoef;
			targetDegree3 = targetRotateDegree3 * dirCoef;
			
			
			if(UnityUtility.isNormal(targetUnit.Size)) {
				globalScale *= 0.5f;
			}
		}
		
		return 0f;
	}
	
	public void StopEffect() {
		Dispose();
	}


	/// <summary>
	/// The detached effects are put back under skillObj before skillObj goes back to UnitFactory,
	/// so they return with it. Created sprites are destroyed, both units are restored, and every
	/// field returns to its idle value.
	/// </summary>
	void Dispose() {
		
		// エフェクトの破棄
		if(effCloth != null) {
			effCloth.Stop();
			effCloth.transform.SetParent(skillObj.transform);
			effCloth.transform.localPosition = Vector3.zero;
			effCloth.transform.localScale = Vector3.one;
			effCloth.gameObject.SetActive(false);
			effCloth = null;
		}
		
		if(effFallHit != null) {
			effFallHit.Stop();
			effFallHit.transform.SetParent(skillObj.transform);
			effFallHit.transform.localPosition = Vector3.zero;
			effFallHit.transform.localScale = Vector3.one;
			effFallHit.gameObject.SetActive(false);
			effFallHit = null;
		}
		
		if(slashSprite != null) {
			GameObject.Destroy(slashSprite.gameObject);
			slashSprite = null;
		}
		slashTransform = null;
		
		if(crossSprite != null) {
			GameObject.Destroy(crossSprite.gameObject);
			crossSprite = null;
		}
		crossTransform = null;
		
		if(slashRoot != null) {
			GameObject.Destroy(slashRoot);
			slashRoot = null;
		}
		
		spriteCollectionData = null;
		
		if(skillObj != null) {
			UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
			skillObj = null;
		}

		globalScale = 1f;
		
        // Puts the caster back at the position saved in SetupEffect and shows its parts again.
        if(unit != null) {
			unit.DefaultPosition = unitPos;
			ShowUnitParts(unit);

			if(unit.NeedDetachCharge) {
				unit.UnsetCharge();
			}
			
			unit = null;
		}
		
		unitPos = Vector3.zero;
		moveStartPos = Vector3.zero;
		moveEndPos = Vector3.zero;
		
		if(targetUnit != null) {
			// Undoes the flight offset, rotation and hidden parts on the target.
			targetUnit.SpriteRoot.transform.localPosition = Vector3.zero;
			targetUnit.SpriteRoot.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			ShowUnitParts(targetUnit);
			targetUnit = null;
		}
		defData = new SkillController.StDefData();
		
		assetId = 0;
		
		dirCoef = 1f;
		targetDegree1 = 0f;
		targetDegree2 = 0f;
		targetDegree3 = 0f;
		cellDist = 0f;
		effClothStartY = 0f;
		
		seFallHit = null;
		seDrawSword = null;
		seDamage = null;

		// End makes IsEnd true and turns UpdateEffect into a no-op.
		effectPhase = EffectPhaseType.End;
		effectTime = 0f;
		isDebuff = false;
		isDamaged = true;
		
		isFadeOut = false;
		
		skillCtrl = null;
		
		if(fieldRoot != null) {
			fieldRoot.StopShake();
			fieldRoot = null;	
		}
		
		unitRoot = null;
		
		// Deactivating stops Update until SetupEffect turns the object back on.
		gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// The shake starts only if none is running; the power is random between 4 and 8.
	/// </summary>
	private void PlayFieldShake(float shakeTime) {
		if(fieldRoot != null) {
			if(!fieldRoot.IsShaking()) {
				float power = UnityEngine.Random.Range(shakePowerMin, shakePowerMax);
				fieldRoot.StartShake(shakeTime, power);
			}
		}
	}
	
	/// <summary>
	/// Without a skill controller the attack never counts as dodged.
	/// </summary>
	bool IsDodge() {
		if(skillCtrl != null) {
			return skillCtrl.IsMeleeSkillDodged(defData);
		}
		return false;
	}
	
	/// <summary>
	/// Besides the unit's parts, toggles the parent object of its bottom effect root.
	/// </summary>
	void ShowUnitParts(UnitController _unit) {
		_unit.ShowParts();
		_unit.GetBottomEffectRoot().transform.parent.gameObject.SetActive(true);
	}
	
	void HideUnitParts(UnitController _unit) {
		_unit.HideParts();
		_unit.GetBottomEffectRoot().transform.parent.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// End is first so a fresh component starts idle. Finish lasts one frame before the teardown in
	/// UpdateEffect.
	/// </summary>
	enum EffectPhaseType {
		End,
		Move,
		Debuff,
		Cut,
		Fly,
		Return,
		Finish,
	}
}
