/*
 * Spawns a volley of thrown sprites for a skill, paces a repeating throw sound, then hides itself.
 * SetupPos lays out nGroup groups of nShootInGroup shots. Each shot starts on an arc around the
 * emitter and flies a long way in one shared direction, and each later group is delayed a further
 * 0.1 s. CreateObjectFixed picks each shot's flight time, drops some slots in the last group and
 * attaches the hit and cleanup callbacks. PlayThrowSe re-arms itself until iSound passes 8, and
 * Update then deactivates the object once the field is not shaking.
 */
using System;

using UnityEngine;

public class SkillThrowObjEmitter : MonoBehaviour {
	/// <summary>
	/// Number of shot groups; CreateObjectFixed treats group nGroup - 1 as the last one, where only
	/// some slots fire.
	/// </summary>
	public const int nGroup = 6;
	[SerializeField] private float Z = -10.0f;
	[SerializeField] private int nShootInGroup = 10;
	[SerializeField] private AudioClip throwSe;

	private FieldRootController fieldRoot = null;
	/// <summary>
	/// Counts throw-sound plays; PlayThrowSe stops re-arming once it reaches 8, and Update waits
	/// for it to pass 8.
	/// </summary>
	private int iSound = 0;

	/// <summary>
	/// Stores the field used for screen shake; with none set, hits still show but nothing shakes,
	/// and Update deactivates without waiting.
	/// </summary>
	public void Init(FieldRootController froot) {
		fieldRoot = froot;
	}

	public void SetupPos(int assetId, GameUtility.UnitStand userStand, bool typeA, bool withHitEff) {
		gameObject.SetActive(true);

		float iMAXDISTSHOOT = 1250.0f;

		// Player-side shots start on an arc from 0 to 105 degrees and head toward 225; the other
		// side uses 75 to 180 and heads toward 315.
		float BASE_ANGLE = UnityUtility.isPlayer(userStand) ? 0 : 75;
		float END_ANGLE   = UnityUtility.isPlayer(userStand) ? 105 : 180;

		float ANGLE_SPAN = END_ANGLE - BASE_ANGLE;

		float BASE_ANGLE2 = UnityUtility.isPlayer(userStand) ? 225 : 315;

		float SHOOT_DIST = iMAXDISTSHOOT*2.5f;

		float MIN_TIME =0.02f;
		float MAX_TIME = 0.14f;
		float SHOOT_TIME_SPAN = 0.1f;

		float SHOOT_ANGLE_SPACE = 12.5f;

		//外側のグループ
		for(int i = 0; i < nGroup; i++) {


			for(int j = 0; j < nShootInGroup; j++ ) {
				
				// Slot j is spread evenly over the arc, plus up to 12.5 degrees of jitter; with 10
				// slots on the player side, slot 4 sits at 42 degrees, so anywhere from 29.5 to
				// 54.5.
				float targetAngle = (BASE_ANGLE + ANGLE_SPAN * j / nShootInGroup + UnityEngine.Random.Range(-SHOOT_ANGLE_SPACE,SHOOT_ANGLE_SPACE)) * Mathf.Deg2Rad;

				
				Vector2 vecDist = new Vector2(Mathf.Cos(targetAngle) * (iMAXDISTSHOOT), Mathf.Sin(targetAngle) * (iMAXDISTSHOOT));

				//弾ごとにターゲットを散らす
				targetAngle = (BASE_ANGLE2 + UnityEngine.Random.Range(-SHOOT_ANGLE_SPACE, SHOOT_ANGLE_SPACE)) * Mathf.Deg2Rad;
				// The target is the start point pushed 3125 units (2.5 × 1250) along BASE_ANGLE2
				// with its own jitter, so all shots fly roughly parallel.
				Vector2 vecTarget = new Vector2(vecDist.x+Mathf.Cos(targetAngle) * SHOOT_DIST, vecDist.y + Mathf.Sin(targetAngle) * SHOOT_DIST);

				//発射時間
				float time =  UnityEngine.Random.Range(MIN_TIME, MAX_TIME)+SHOOT_TIME_SPAN*i ;

				// The delay is 0.02 to 0.14 s plus 0.1 s per group, so group 5 fires between 0.52
				// and 0.64 s.
				CreateObjectFixed(assetId, i, j,vecDist, vecTarget, time, typeA, withHitEff);

			}
		}

		// Resetting first gives nine plays: calls at iSound 0 to 7 re-arm, and the call at 8 plays
		// once more and leaves it at 9, which Update treats as done.
		iSound = 0;
		PlayThrowSe();
	}

	private void ReservePlaySe() {
		// Invoke finds PlayThrowSe by name 0.18 to 0.225 s later, so renaming that method breaks
		// the chain.
		Invoke("PlayThrowSe", UnityEngine.Random.Range(0.18f, 0.225f));
	}

	private void PlayThrowSe() {
		if(throwSe != null) {
			SoundManager.Instance.PlayOneShot(throwSe);
		}
		if(iSound++ < 8) {
			ReservePlaySe();
		}
	}

	private void CreateObject(int assetId, int groupid, int id, Vector2 emitPos, Vector2 targetPos, float delay, bool typeA, bool withHitEff) {
		GameObject gobj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.Co011SkillThrow);
		if(gobj != null) {
			SkillThrowerPartsFlyingController ctrl = gobj.GetComponent<SkillThrowerPartsFlyingController>();
			if(ctrl != null) {
				Action reachCallback = delegate () {
				};
				Action reachCallback2 = delegate () {
					//hit effect
					if(withHitEff) {
						GameObject effect = GameFactory.Instance.CreateEffect(GameEffect.Co011SkillHit);
						if(effect) {
							if(fieldRoot != null && !fieldRoot.IsShaking()) {
								fieldRoot.StartShake(0.5f, 2.0f);
							}
							effect.transform.parent = transform;
							effect.transform.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-280, 280), Z);
						}
					}
				};

				Action finishcallback = delegate () {
					GameFactory.Instance.DestroySpriteEffect(gobj, SpriteEffectType.Co011SkillThrow);
				};
				ctrl.Setup(assetId,id ,emitPos, targetPos, delay, UnityEngine.Random.Range(SkillThrowerPartsFlyingController.minSpeed, SkillThrowerPartsFlyingController.maxSpeed), 
					id % 3 == 0 && groupid < nGroup ? reachCallback2 : reachCallback, finishcallback, typeA);
					gobj.transform.parent = transform;
			} else {
				GameFactory.Instance.DestroySpriteEffect(gobj, SpriteEffectType.Co011SkillThrow);
			}
		}
	}

	/// <summary>
	/// The key is id × (groupid + 1) % nShootInGroup: 4 gives minSpeed (0.08 s), 0, 2 and 3 give
	/// middleSpeed (0.18 s), and the rest keep maxSpeed (0.6 s). In the last group the rest are
	/// skipped; e.g. group 5 slot 1 gives 6 and creates nothing.
	/// </summary>
	private void CreateObjectFixed(int assetId, int groupid, int id, Vector2 emitPos, Vector2 targetPos, float delay, bool typeA, bool withHitEff) {
		float speed = SkillThrowerPartsFlyingController.maxSpeed;

		switch((groupid * id + id) % nShootInGroup) {
			case 4:
				speed = SkillThrowerPartsFlyingController.minSpeed;
				break;
			case 0:
			case 2:
			case 3:
				speed = SkillThrowerPartsFlyingController.middleSpeed;
				break;
			default:
				if(groupid >= nGroup - 1) {
					return;
				}
				break;
		}
		GameObject gobj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.Co011SkillThrow);
		if(gobj != null) {
			SkillThrowerPartsFlyingController ctrl = gobj.GetComponent<SkillThrowerPartsFlyingController>();
			if(ctrl != null) {
				Action reachCallback = delegate () {
				};
				// Runs on arrival for slots with id % 3 == 0. If withHitEff is set, it spawns the
				// A or B hit effect and shakes the field only when it is not already shaking. The
				// effect is placed under the emitter at a random offset of about ±300 by ±280.
				Action reachCallback2 = delegate () {
					//hit effect
					if(withHitEff) {
						GameObject effect = GameFactory.Instance.CreateEffect(typeA ? GameEffect.Co011SkillHit : GameEffect.Co011SkillHitB);
						if(effect) {
							if(fieldRoot != null && !fieldRoot.IsShaking()) {
								fieldRoot.StartShake(0.5f, 2.0f);
							}
							EffectController eCtrl = effect.GetComponent<EffectController>();
							if(eCtrl != null) {
								effect.transform.parent = transform;
								effect.transform.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-280, 280), -Z);
								eCtrl.Play();
							} else {
								GameFactory.Instance.DestroyEffect(effect);
							}
						}
					}
				};

				// The flying controller calls this right after the arrival callback, and it
				// returns the sprite to the factory.
				Action finishcallback = delegate () {
					GameFactory.Instance.DestroySpriteEffect(gobj, SpriteEffectType.Co011SkillThrow);
				};
				ctrl.Setup(assetId, id, emitPos, targetPos, delay, speed, id % 3 == 0 && groupid < nGroup ? reachCallback2 : reachCallback, finishcallback, typeA);
				// ShootAnimation writes localPosition every frame, so once the sprite is parented
				// the flight path is relative to the emitter.
				gobj.transform.parent = transform;
			} else {
				GameFactory.Instance.DestroySpriteEffect(gobj, SpriteEffectType.Co011SkillThrow);
			}
		}
	}

	/// <summary>
	/// Hides the emitter once the sound chain has ended and any shake has stopped; SetupPos
	/// reactivates it.
	/// </summary>
	void Update(){
		if(iSound > 8) {
			if(fieldRoot == null || !fieldRoot.IsShaking()) {
				gameObject.SetActive(false);
			}
		}
	}
}
