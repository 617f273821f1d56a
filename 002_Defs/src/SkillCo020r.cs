/*
 * Draws a two-part ball-and-chain skill effect on tk2d sprites. SetupEffect loads the skill asset,
 * then AddTarget is called once per target to build three orbit paths per target and return that
 * target's hit time. StartEffect1 waits the base delay and swings the ball along a Catmull-Rom
 * spline once per target. StartEffect2 then reuses the transparent ball for a fixed timeline of
 * ball, crack sprites and camera shake. Update runs Effect1 while isEffect1End is false and
 * Effect2 otherwise, and Dispose tears everything down and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class SkillCo020r : MonoBehaviour {
	const int POINT_NUM = 5;	// スプライン曲線用のポイント数
	const int TARGET_NUM = 3;	// エフェクト1で追加するターゲット数

	/// <summary>
	/// Asset id passed back to UnitFactory in Dispose when the skill object is returned.
	/// </summary>
	int assetId = 0;
	tk2dSpriteCollectionData spriteCollectionData = null;
	/// <summary>
	/// Skill object from UnitFactory. It is kept inactive and is read only for its sprite
	/// collection and audio clips.
	/// </summary>
	GameObject skillObj = null;
	/// <summary>
	/// Prefab cloned by CreateSprite. It must carry a tk2dSprite component, or every sprite
	/// creation fails and both effects stop.
	/// </summary>
	[SerializeField]
	GameObject spritePrb = null;
	
	// [Effect2]
	tk2dSprite ballSprite = null;
	/// <summary>
	/// Transform caches for the Effect2 sprites. They are set in StartEffect2WithDelay and nulled
	/// in Dispose.
	/// </summary>
	Transform ballTransform = null;
	tk2dSprite crack01Sprite1 = null;
	Transform crack01Transform1 = null;
	tk2dSprite crack01Sprite2 = null;
	Transform crack01Transform2 = null;
	tk2dSprite crack02Sprite1 = null;
	Transform crack02Transform1 = null;
	tk2dSprite crack02Sprite2 = null;
	Transform crack02Transform2 = null;
	tk2dSprite crack03Sprite1 = null;
	Transform crack03Transform1 = null;
	tk2dSprite crack03Sprite2 = null;
	Transform crack03Transform2 = null;
	const float basePosZ = -62f;		// スプライト位置(Z)
	const float ballPosZ = -63f;		// スプライト位置(Z)
	const float crack01PosZ = -65f;			// スプライト位置(Z)
	const float crack02PosZ = -64f;		// スプライト位置(Z)
	float ballPos1X = DEF_BALL_POS1_X;		// スプライト位置(X)
	float ballPos2X = DEF_BALL_POS2_X;		// スプライト位置(X)
	float crack02_1PosX = DEF_CRACK02_1_POS_X;	// スプライト位置(X)
	float crack03_1PosX = DEF_CRACK03_1_POS_X;		// スプライト位置(X)
	float crack02_2PosX = DEF_CRACK02_2_POS_X;	// スプライト位置(X)
	float crack03_2PosX = DEF_CRACK03_2_POS_X;		// スプライト位置(X)
	/// <summary>
	/// Y rotation applied to every Effect2 sprite: 180 for an enemy unit, which mirrors the
	/// sprites, and 0 otherwise.
	/// </summary>
	float degreeY = 0f;
	/// <summary>
	/// Ball X for the rest and fade-out phase of Effect2. It is mirrored with the other X values in
	/// InitEffect2Params.
	/// </summary>
	float ballPos3X = 0f;

	const float swingStartDegree = 180f;	// スイングの開始角度
	const float swingTime = 0.68f;	// スイングにかかる時間
	const float damageTimeRatio = 0.65f;	// ダメージのタイミング
	const float fadeinStartTime = 0f;	// スプライトのフェードインが開始する時間
	const float fadeinEndTime = 0.15f;	// スプライトのフェードインが終了する時間
	const float fadeoutStartTime = 0.53f;	// スプライトのフェードアウトが開始する時間
	const float fadeoutEndTime = 0.68f;	// スプライトのフェードアウトが終了する時間
	const float chainLengthOffset = 30f;	// 鎖の半分の長さ
	const float gripLength = 78f;	// 持ち手の部分の長さ
	const float ballScale = 0.6f;	// 鉄球の拡大率
	const float distTolerance = 1f;	// 許容誤差
	const float checkTimeDiff = 0.05f;	// 距離測定時の補間時間のインクリメント

	/// <summary>
	/// One MoveInfo per spline control point: [0] drives point 1 on the grip circle, [1] drives
	/// point 2 on the middle circle, [2] drives point 3 where the ball is. Each holds one PointInfo
	/// per target, in AddTarget order.
	/// </summary>
	SkillCo020r.MoveInfo[] moveInfos = new SkillCo020r.MoveInfo[TARGET_NUM];	// 移動情報
	/// <summary>
	/// Targets in AddTarget order. targetIndex indexes both this list and every
	/// moveInfos[i].pointInfos, so they must stay the same length.
	/// </summary>
	readonly System.Collections.Generic.List<TargetInfo> targetInfos = new System.Collections.Generic.List<TargetInfo>(TARGET_NUM) ;	// ターゲット情報

	/// <summary>
	/// Unit position captured in SetupEffect. It is the centre of all three orbits and spline point
	/// 0.
	/// </summary>
	Vector3 unitPos = Vector3.zero;
	/// <summary>
	/// Spacing between consecutive chain links along the spline. CreateWeapon sets it to 30 times
	/// globalScale.
	/// </summary>
	float chainLength = chainLengthOffset;

	tk2dSprite gripSprite = null;	// 持ち手用のsprite
	System.Collections.Generic.List<tk2dSprite> chainSprites = null;	// 鎖用のsprite
	/// <summary>
	/// Spline points: [0] unit, [1] grip end, [2] middle, [3] ball, [4] a point one unit beyond [3]
	/// along the [2]→[3] direction. The extra point gives the curve a tangent at the ball.
	/// </summary>
	Vector2[] splinePoints = new Vector2[POINT_NUM];	// スプラインを形成するポイントの配列

	/// <summary>
	/// Last alpha pushed to the Effect1 sprites, so SetAlpha runs only when the value changes.
	/// </summary>
	float spriteAlpha = 0f;

	UnitController unit = null;

	float globalScale = 1f;	// シーンごとの拡大率

	const int defaultChainNum = 20;	// 表示されるデフォルトの鎖の本数
	const int maxChainNum = 40;	// 表示されうる最大の鎖の本数

	AudioClip seChain = null;
	AudioClip seHitGlass = null;

	/// <summary>
	/// Index of the target currently being swung at in Effect1.
	/// </summary>
	int targetIndex = 0;
	Vector3 mainCameraOrgPos = Vector3.zero;
	/// <summary>
	/// Effect2 timeline in seconds, all measured against effectTime from the moment Effect2 starts.
	/// </summary>
	const float TIME_BALL_FADEIN_START = 0f;
	const float TIME_BALL_FADEIN_END = 0.200000003f;
	const float TIME_BALL_SCALE1 = 0.333333343f;
	const float TIME_BALL_FADEOUT_START = 0.9166667f;
	const float TIME_BALL_FADEOUT_END = 1.33333337f;
	const float TIME_BALL_POS1 = 0.283333331f;
	const float TIME_BALL_POS2 = 0.333333343f;
	const float TIME_BALL_POS3 = 0.9166667f;
	const float TIME_CRACK01_SCALE1 = 0.316666663f;
	const float TIME_CRACK01_SCALE2 = 0.350000024f;
	const float TIME_CRACK01_SCALE3 = 0.366666675f;
	const float TIME_CRACK01_FADEOUT_START = 1.16666663f;
	const float TIME_CRACK01_FADEOUT_END = 1.5f;
	const float TIME_CRACK02_1_1 = 1f;
	const float TIME_CRACK02_1_2 = 1.05f;
	const float TIME_CRACK02_1_3 = 1.33333337f;
	const float TIME_CRACK02_2_1 = 1.08333337f;
	const float TIME_CRACK02_2_2 = 1.13333333f;
	const float TIME_CRACK02_2_3 = 1.41666663f;
	const float TIME_CRACK03_1_1 = 1.16666663f;
	const float TIME_CRACK03_1_2 = 1.21666670f;
	const float TIME_CRACK03_1_3 = 1.5f;
	const float TIME_CAMERA_POS_START = 0.333333343f;
	const float TIME_CAMERA_POS_END = 0.45f;
	const float TIME_CAMERA_POS_INTERVAL = 0.0166666675f;
	/// <summary>
	/// Effect2 ends when the crack01 fade-out finishes, at 1.5 s.
	/// </summary>
	const float TIME_EFFECT2_MAX = TIME_CRACK01_FADEOUT_END;

	const float DEF_BALL_DEGREE = -80f;
	const float DEF_BALL_POS1_X = 133;
	const float DEF_BALL_POS2_X = 328;
	const float DEF_BALL_POS3_X = 0;
	const float DEF_BALL_POS1_Y = 259;
	const float DEF_BALL_POS2_Y = -262;
	const float DEF_BALL_POS3_Y = 0;
	const float DEF_BALL_POS4_Y = -311;
	const float DEF_CRACK02_1_POS_X = -111;
	const float DEF_CRACK02_1_POS1_Y = -208;
	const float DEF_CRACK02_1_POS2_Y = -285;
	const float DEF_CRACK02_1_DEGREE1 = 13.8f;
	const float DEF_CRACK02_1_DEGREE2 = -90f;
	const float DEF_CRACK03_1_POS_X = -146;
	const float DEF_CRACK03_1_POS1_Y = -97;
	const float DEF_CRACK03_1_POS2_Y = -179;
	const float DEF_CRACK03_1_DEGREE1 = 75.6f;
	const float DEF_CRACK03_1_DEGREE2 = 319.5f;
	const float DEF_CRACK02_2_POS_X = 26;
	const float DEF_CRACK02_2_POS1_Y = 164;
	const float DEF_CRACK02_2_POS2_Y = 78;
	const float DEF_CRACK02_2_DEGREE1 = 36.9f;
	const float DEF_CRACK02_2_DEGREE2 = 100f;
	const float DEF_CRACK03_2_POS_X = 190;
	const float DEF_CRACK03_2_POS1_Y = 114;
	const float DEF_CRACK03_2_POS2_Y = -55;
	const float DEF_CRACK03_2_DEGREE1 = 40.8f;
	const float DEF_CRACK03_2_DEGREE2 = 100;
	const float DEF_CAMERA_POS1_X = 15f;
	const float DEF_CAMERA_POS2_X = -15f;
	const float DEF_CAMERA_POS3_X = 10f;
	const float DEF_CAMERA_POS4_X = -10f;
	const float DEF_CAMERA_POS5_X = 5f;
	const float DEF_CAMERA_POS6_X = -5f;
	const float DEF_CAMERA_POS1_Y = -30f;
	const float DEF_CAMERA_POS2_Y = 30f;
	const float DEF_CAMERA_POS3_Y = -15f;
	const float DEF_CAMERA_POS4_Y = 15f;
	const float DEF_CAMERA_POS5_Y = -10f;
	const float DEF_CAMERA_POS6_Y = 10f;
	/// <summary>
	/// Camera shake X offsets, which InitEffect2Params negates for an enemy unit. The Y offsets use
	/// the DEF constants directly and are never mirrored.
	/// </summary>
	float cameraPos1X = DEF_CAMERA_POS1_X;
	float cameraPos2X = DEF_CAMERA_POS2_X;
	float cameraPos3X = DEF_CAMERA_POS3_X;
	float cameraPos4X = DEF_CAMERA_POS4_X;
	float cameraPos5X = DEF_CAMERA_POS5_X;
	float cameraPos6X = DEF_CAMERA_POS6_X;
	
	/// <summary>
	/// Camera shaken by Effect2. Dispose restores its position to mainCameraOrgPos.
	/// </summary>
	Camera mainCamera = null;

	/// <summary>
	/// Delay from SetupEffect that StartEffect1 waits before the first swing.
	/// </summary>
	float baseDelayTime = 0f;

	/// <summary>
	/// Both flags start true, so Update does nothing until a start coroutine clears one of them.
	/// </summary>
	bool isEffect1End = true;
	bool isEffect2End = true;

	/// <summary>
	/// Shared clock. Within a swing, Effect1 uses it as the elapsed swing time, and Effect2 uses it
	/// as time since its own start. Each start coroutine resets it to 0.
	/// </summary>
	float effectTime;
	float alphaTime;

	/// <summary>
	/// Effect1 has priority: Effect2 advances only in frames where Effect1 has ended.
	/// StartEffect2WithDelay stops Effect1 before clearing isEffect2End.
	/// </summary>
	void Update() {
        if (!isEffect1End) {
			this.UpdateEffect1();
		} else if (!isEffect2End) {
			this.UpdateEffect2();
		}
	}

	/// <summary>
	/// Converts a polar offset to a point. Both terms are negated, so 0° points toward -X. Example:
	/// degree 90, distance 10 from (0,0) gives (0,-10). AddTarget measures angles from target to
	/// unit, so DegreeToPos(unitPos, targetDegree, targetDist) lands back on the target.
	/// </summary>
	private Vector2 DegreeToPos(Vector3 basePos, float degree, float distance) {
		float rad = degree * Mathf.Deg2Rad;
		float x = -Mathf.Cos(rad) * distance;
		float y = -Mathf.Sin(rad) * distance;

		return new Vector2(basePos.x + x, basePos.y + y);
	}

	/// <summary>
	/// Sprite placement and alpha run only in frames where UpdateSprines reports that a swing is
	/// still in progress.
	/// </summary>
	private void UpdateEffect1() {
		if (isEffect1End) {
			return;
		}

		if (this.UpdateSprines()) {
			this.UpdateWeapon();
			this.UpdateAlpha();
		}
	}

	/// <summary>
	/// Advances the swing clock and places spline points 1 to 3 for the current target. It returns
	/// false once the last target's swing is done and Effect1 has been stopped.
	/// </summary>
	private bool UpdateSprines() {
		TargetInfo targetInfo = targetInfos[targetIndex];
		effectTime += Time.deltaTime;
		// On overshoot, up to POINT_NUM swing lengths are subtracted so a long frame keeps its
		// remainder. Example: effectTime 0.75 becomes 0.07 and the next target starts 0.07 s in.
		if (effectTime > swingTime) {
			for (int i = 0; i < POINT_NUM; i++) {
				if (effectTime > swingTime) {
					effectTime -= swingTime;
				} else {
					break;
				}
			}
			// Every overshoot moves to the next target. Past the last one, StopEffect1 hides the
			// weapon but keeps the ball for Effect2.
			targetIndex++;
			if (targetIndex >= targetInfos.Count) {
				this.StopEffect1();
				return false;
			}
			targetInfo = targetInfos[targetIndex];
			// The fade clock restarts with the same leftover time, so each target's swing fades in
			// and out on its own.
			alphaTime = effectTime;
			if (seChain != null) {
				SoundManager.Instance.PlayOneShot(seChain);
			}
		}
		// lerpTime runs from 0 to 1 over swingTime and is capped at 1 below. SmoothStep then eases
		// the start and end of each orbit.
		float lerpTime = effectTime / swingTime;

		// Each of the three control points moves along its own PointInfo arc with the same eased
		// time, so all three points sweep together around the unit.
		MoveInfo moveInfo = moveInfos[0];
		PointInfo pointInfo = moveInfo.pointInfos[targetIndex];

		if (lerpTime > 1f) {
			lerpTime = 1f;
		}
		float time = Mathfx.SmoothStep(lerpTime, 0f, 1f);
		float degree = Mathf.Lerp(pointInfo.startDegree, pointInfo.endDegree, time);
		float dist = Mathf.Lerp(pointInfo.startDist, pointInfo.endDist, time);
		this.splinePoints[1] = this.DegreeToPos(this.unitPos, degree, dist);

		// The grip turns with the grip-circle angle, so it points from the unit toward spline
		// point 1.
		float gripRotDegree = Mathf.Lerp(pointInfo.startDegree, pointInfo.endDegree, time);
		gripSprite.transform.localRotation = Quaternion.Euler(0, 0, gripRotDegree);

		moveInfo = moveInfos[1];
		pointInfo = moveInfo.pointInfos[targetIndex];

		if (lerpTime > 1f) {
			lerpTime = 1f;
		}
		time = Mathfx.SmoothStep(lerpTime, 0f, 1f);
		degree = Mathf.Lerp(pointInfo.startDegree, pointInfo.endDegree, time);
		dist = Mathf.Lerp(pointInfo.startDist, pointInfo.endDist, time);
		this.splinePoints[2] = this.DegreeToPos(this.unitPos, degree, dist);

		moveInfo = moveInfos[2];
		pointInfo = moveInfo.pointInfos[targetIndex];

		if (lerpTime > 1f) {
			lerpTime = 1f;
		}
		time = Mathfx.SmoothStep(lerpTime, 0f, 1f);
		degree = Mathf.Lerp(pointInfo.startDegree, pointInfo.endDegree, time);
		dist = Mathf.Lerp(pointInfo.startDist, pointInfo.endDist, time);
		this.splinePoints[3] = this.DegreeToPos(this.unitPos, degree, dist);

		// The extra end point lies one unit beyond point 3. If points 2 and 3 coincide, Normalize
		// yields zero and point 4 equals point 3.
		Vector2 vec = this.splinePoints[3] - this.splinePoints[2];
		vec.Normalize();
		this.splinePoints[4] = this.splinePoints[3] + vec;

		return true;
	}

	/// <summary>
	/// Lays chain links along the spline from point 1 toward the ball, chainLength apart, and then
	/// puts the ball on spline point 3.
	/// </summary>
	private void UpdateWeapon() {
		// splinePoints has 5 entries, so this is point 3, the ball position.
		Vector2 targetPos = this.splinePoints[this.splinePoints.Length - 2];
		
		float time = 0.0f;
		Vector2 prevPoint = this.splinePoints[1];
		Vector2 point = prevPoint;
		float zPos = ballPosZ;
		float degree = 0.0f;

		bool hideSprite = false;
		// Walks up to maxChainNum links. When the existing links run out before the ball is
		// reached, new ones are created on demand. Once the ball is reached, any remaining links
		// are hidden instead.
		for (int i = 0; i < maxChainNum; i++) {
			if (i == this.chainSprites.Count) {
				if (hideSprite) {
					break;
				} else {
					bool ret = this.AddChainSprite();
					if (ret == false) {
						break;
					}
				}
			}

			tk2dSprite chainSprite = this.chainSprites[i];
			if (hideSprite) {
				chainSprite.gameObject.SetActive(false);
			} else {
				// Moves time and point forward along the spline to the next point about
				// chainLength away. The current link is drawn from prevPoint, turned toward that
				// new point.
				this.GetSplinePointByDistance(this.splinePoints, this.chainLength, ref time, ref point);

				float dy = prevPoint.y - point.y;
				float dx = prevPoint.x - point.x;
				degree = GameUtility.ValidateDegree(Mathf.Atan2(dy, dx) * Mathf.Rad2Deg);

				chainSprite.transform.localPosition = new Vector3(prevPoint.x, prevPoint.y, zPos);
				chainSprite.transform.localRotation = Quaternion.Euler(0, 0, degree);
				chainSprite.gameObject.SetActive(true);
				
				prevPoint = point;
				// Each following link gets a Z one lower than the previous, starting at the ball's
				// Z, so link sprites never share a depth.
				zPos--;

				// The chain ends once the walk is past the spline midpoint and within 50 units of
				// the ball. The time check stops links near the start of the spline from ending
				// the chain early.
				if (time > 0.5f) {
					if ((targetPos - prevPoint).magnitude < distTolerance * 50) {
						hideSprite = true;
					}
				}
			}
		}
		
		// The ball takes the Z after the last drawn link and that link's angle.
		ballSprite.transform.localPosition = new Vector3(targetPos.x, targetPos.y, zPos);
		ballSprite.transform.localRotation = Quaternion.Euler(0, 0, degree);
	}

	/// <summary>
	/// Fade for grip, ball and links within one swing: in over 0 to 0.15 s, full to 0.53 s, out by
	/// 0.68 s. Example: alphaTime 0.6 gives 1 - 0.07/0.15 ≈ 0.53. Times at 0 or beyond 0.68 give
	/// alpha 0.
	/// </summary>
	private void UpdateAlpha() {
		alphaTime += Time.deltaTime;
		float alpha = 0f;
		if (fadeinStartTime < alphaTime && alphaTime <= fadeinEndTime) {
			alpha = alphaTime / fadeinEndTime;
		} else if (fadeinEndTime < alphaTime && alphaTime <= fadeoutStartTime) {
			alpha = 1f;
		} else if (fadeoutStartTime < alphaTime && alphaTime <= swingTime) {
			alpha = 1f - (alphaTime - fadeoutStartTime) / (fadeoutEndTime - fadeoutStartTime);
		}

		if (spriteAlpha != alpha) {
			spriteAlpha = alpha;
			this.SetAlpha(spriteAlpha);
		}
	}

	/// <summary>
	/// Applies a white tint with the given alpha, so only the transparency changes.
	/// </summary>
	private void SetAlpha(float alpha) {
		Color color = new Color(1f, 1f, 1f, alpha);
		gripSprite.color = color;
		ballSprite.color = color;
		for (int i = 0; i < chainSprites.Count; i++) {
			chainSprites[i].color = color;
		}
	}

	/// <summary>
	/// Mirrors Effect2 for an enemy unit: degreeY 180 flips every sprite about Y, and every stored
	/// X offset is negated. Example: ballPos2X 328 becomes -328.
	/// </summary>
	private void InitEffect2Params() {
		degreeY = UnityUtility.isEnemy(unit.Stand) ? swingStartDegree : 0f;
		float posMul = UnityUtility.isEnemy(unit.Stand) ? -1f : 1f;
		ballPos1X = DEF_BALL_POS1_X * posMul;
		ballPos2X = DEF_BALL_POS2_X * posMul;
		ballPos3X = DEF_BALL_POS3_X * posMul;
		crack02_1PosX = DEF_CRACK02_1_POS_X * posMul;
		crack03_1PosX = DEF_CRACK03_1_POS_X * posMul;
		crack02_2PosX = DEF_CRACK02_2_POS_X * posMul;
		crack03_2PosX = DEF_CRACK03_2_POS_X * posMul;

		cameraPos1X = DEF_CAMERA_POS1_X * posMul;
		cameraPos2X = DEF_CAMERA_POS2_X * posMul;
		cameraPos3X = DEF_CAMERA_POS3_X * posMul;
		cameraPos4X = DEF_CAMERA_POS4_X * posMul;
		cameraPos5X = DEF_CAMERA_POS5_X * posMul;
		cameraPos6X = DEF_CAMERA_POS6_X * posMul;
	}

	/// <summary>
	/// Effect2 timeline. Each sprite's scale, alpha, position and rotation depend only on
	/// effectTime, and every range also has a branch that snaps to the final value after the range
	/// ends. At 1.5 s it disposes everything.
	/// </summary>
	private void UpdateEffect2() {
		if (isEffect2End) {
			return;
		}

		effectTime += Time.deltaTime;
		
		//ball
		if (effectTime < TIME_BALL_SCALE1) {
			// Ball grows from ballScale 0.6 to 2 over the first third of a second, while fading in
			// over 0 to 0.2 s.
			float time = effectTime / TIME_BALL_SCALE1;
			float scale = Mathf.Lerp(ballScale, 2f, time);
			ballTransform.localScale = new Vector3(scale, scale, 1f);
		} else if (ballTransform.localScale.x != 2f) {
			ballTransform.localScale = new Vector3(2f, 2f, 1f);
		}
		if (TIME_BALL_FADEIN_START <= effectTime && effectTime < TIME_BALL_FADEIN_END) {
			float time = (effectTime - TIME_BALL_FADEIN_START) / TIME_BALL_FADEIN_END;
			float alpha = time;
			ballSprite.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_BALL_FADEOUT_START <= effectTime && effectTime < TIME_BALL_FADEOUT_END) {
			float time = (effectTime - TIME_BALL_FADEOUT_START) / (TIME_BALL_FADEOUT_END - TIME_BALL_FADEOUT_START);
			float alpha = 1.0f - time;
			ballSprite.color = new Color(1f, 1f, 1f, alpha);
			// During its fade-out, the ball also tilts to -80° and drops to Y -311 at the rest X.
			float rot = Mathf.Lerp(0f, DEF_BALL_DEGREE, time);
			ballTransform.localRotation = Quaternion.Euler(0, degreeY, rot);
			float posY = Mathf.Lerp(0f, DEF_BALL_POS4_Y, time);
			ballTransform.localPosition = new Vector3(ballPos3X, posY, ballPosZ);
		} else if (TIME_BALL_FADEOUT_END <= effectTime) {
			if (ballSprite.color.a != 0f) {
				ballSprite.color = new Color(1f, 1f, 1f, 0f);
			}
			if (ballTransform.localRotation.z != DEF_BALL_DEGREE) {
				ballTransform.localRotation = Quaternion.Euler(0, degreeY, DEF_BALL_DEGREE);
			}
			if (ballTransform.localPosition.y != DEF_BALL_POS4_Y) {
				ballTransform.localPosition = new Vector3(ballPos3X, DEF_BALL_POS4_Y, ballPosZ);
			}
		}
		// Ball path: from (pos1X, 259) to (pos2X, -262) by 0.283 s, then to (pos3X, 0) by 0.333 s,
		// where it holds. This block comes after the fade block, but at 0.917 s and later neither
		// of its ranges applies, so the fade-out position is kept.
		if (effectTime < TIME_BALL_POS1) {
			float time = effectTime / TIME_BALL_POS1;
			float posX = Mathf.Lerp(ballPos1X, ballPos2X, time);
			float posY = Mathf.Lerp(DEF_BALL_POS1_Y, DEF_BALL_POS2_Y, time);
			ballTransform.localPosition = new Vector3(posX, posY, ballPosZ);
		} else if (TIME_BALL_POS1 <= effectTime && effectTime < TIME_BALL_POS2) {
			float time = (effectTime - TIME_BALL_POS1) / (TIME_BALL_POS2 - TIME_BALL_POS1);
			float posX = Mathf.Lerp(ballPos2X, ballPos3X, time);
			float posY = Mathf.Lerp(DEF_BALL_POS2_Y, DEF_BALL_POS3_Y, time);
			ballTransform.localPosition = new Vector3(posX, posY, ballPosZ);
		} else if (TIME_BALL_POS2 <= effectTime && effectTime < TIME_BALL_POS3) {
			if (ballTransform.localPosition.x != ballPos3X) {
				ballTransform.localPosition = new Vector3(ballPos3X, DEF_BALL_POS3_Y, ballPosZ);
			}
		}

		//crack01
		if (TIME_CRACK01_SCALE1 <= effectTime && effectTime < TIME_CRACK01_SCALE2) {
			// crack01 pops from scale 0 to 2 over 0.317 to 0.35 s, then settles to 1.7 by 0.367 s.
			// Both copies share each value.
			float time = (effectTime - TIME_CRACK01_SCALE1) / (TIME_CRACK01_SCALE2 - TIME_CRACK01_SCALE1);
			float scale = Mathf.Lerp(0f, 2f, time);
			crack01Transform1.localScale = crack01Transform2.localScale = new Vector3(scale, scale, 1f);
		} else if (TIME_CRACK01_SCALE2 <= effectTime && effectTime < TIME_CRACK01_SCALE3) {
			float time = (effectTime - TIME_CRACK01_SCALE2) / (TIME_CRACK01_SCALE3 - TIME_CRACK01_SCALE2);
			float scale = Mathf.Lerp(2f, 1.7f, time);
			crack01Transform1.localScale = crack01Transform2.localScale = new Vector3(scale, scale, 1f);
		} else if (TIME_CRACK01_SCALE3 <= effectTime) {
			if (crack01Transform1.localScale.x != 1.7f) {
				crack01Transform1.localScale = crack01Transform2.localScale = new Vector3(1.7f, 1.7f, 1f);
			}
		}

		if (TIME_CRACK01_FADEOUT_START <= effectTime && effectTime < TIME_CRACK01_FADEOUT_END) {
			float time = (effectTime - TIME_CRACK01_FADEOUT_START) / (TIME_CRACK01_FADEOUT_END - TIME_CRACK01_FADEOUT_START);
			float alpha = 1.0f - time;
			crack01Sprite1.color = crack01Sprite2.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK01_FADEOUT_END <= effectTime) {
			if (crack01Sprite1.color.a != 0f) {
				crack01Sprite1.color = crack01Sprite2.color = new Color(1f, 1f, 1f, 0f);
			}
		}
		// The end check sits after crack01's last update. The return skips the remaining updates
		// in the frame where Dispose has destroyed the sprites.
		if (effectTime >= TIME_CRACK01_FADEOUT_END) {
			this.isEffect2End = true;
			this.Dispose();
			return;
		}

		// crack02_1 fades in over 1.0 to 1.05 s, then fades out and shrinks from 1 to 0 by 1.333
		// s, while sliding from Y -208 to -285 and turning from 13.8° to -90°.
		if (TIME_CRACK02_1_1 <= effectTime && effectTime < TIME_CRACK02_1_2) {
			float time = (effectTime - TIME_CRACK02_1_1) / (TIME_CRACK02_1_2 - TIME_CRACK02_1_1);
			float alpha = time;
			crack02Sprite1.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK02_1_2 <= effectTime && effectTime < TIME_CRACK02_1_3) {
			float time = (effectTime - TIME_CRACK02_1_2) / (TIME_CRACK02_1_3 - TIME_CRACK02_1_2);
			float alpha = 1.0f - time;
			crack02Sprite1.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK02_1_3 <= effectTime) {
			if (crack02Sprite1.color.a != 0f) {
				crack02Sprite1.color = new Color(1f, 1f, 1f, 0f);
			}
		}
		if (TIME_CRACK02_1_2 <= effectTime && effectTime < TIME_CRACK02_1_3) {
			float time = (effectTime - TIME_CRACK02_1_2) / (TIME_CRACK02_1_3 - TIME_CRACK02_1_2);
			float scale = Mathf.Lerp(1f, 0f, time);
			crack02Transform1.localScale = new Vector3(scale, scale, 1f);
		} else if (TIME_CRACK02_1_3 <= effectTime) {
			if (crack02Transform1.localScale.x != 0f) {
				crack02Transform1.localScale = new Vector3(0f, 0f, 1f);
			}
		}
		if (TIME_CRACK02_1_1 <= effectTime && effectTime < TIME_CRACK02_1_3) {
			float time = (effectTime - TIME_CRACK02_1_1) / (TIME_CRACK02_1_3 - TIME_CRACK02_1_1);
			float posY = Mathf.Lerp(DEF_CRACK02_1_POS1_Y, DEF_CRACK02_1_POS2_Y, time);
			crack02Transform1.localPosition = new Vector3(crack02_1PosX, posY, crack02PosZ);
			float degree = Mathf.Lerp(DEF_CRACK02_1_DEGREE1, DEF_CRACK02_1_DEGREE2, time);
			crack02Transform1.localRotation = Quaternion.Euler(0, degreeY, degree);
		} else if (TIME_CRACK02_1_3 <= effectTime) {
			if (crack02Transform1.localScale.y != DEF_CRACK02_1_POS2_Y) {
				crack02Transform1.localPosition = new Vector3(crack02_1PosX, DEF_CRACK02_1_POS2_Y, crack02PosZ);
			}
			if (crack02Transform1.localRotation.z != DEF_CRACK02_1_DEGREE2) {
				crack02Transform1.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK02_1_DEGREE2);
			}
		}

		// crack03_1 runs the same pattern as crack02_1 on a window 1/6 s later (1.167 to 1.5 s),
		// with its own positions and angles, at crack02's Z.
		if (TIME_CRACK03_1_1 <= effectTime && effectTime < TIME_CRACK03_1_2) {
			float time = (effectTime - TIME_CRACK03_1_1) / (TIME_CRACK03_1_2 - TIME_CRACK03_1_1);
			float alpha = time;
			crack03Sprite1.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK03_1_2 <= effectTime && effectTime < TIME_CRACK03_1_3) {
			float time = (effectTime - TIME_CRACK03_1_2) / (TIME_CRACK03_1_3 - TIME_CRACK03_1_2);
			float alpha = 1.0f - time;
			crack03Sprite1.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK03_1_3 <= effectTime) {
			if (crack03Sprite1.color.a != 0f) {
				crack03Sprite1.color = new Color(1f, 1f, 1f, 0f);
			}
		}
		if (TIME_CRACK03_1_2 <= effectTime && effectTime < TIME_CRACK03_1_3) {
			float time = (effectTime - TIME_CRACK03_1_2) / (TIME_CRACK03_1_3 - TIME_CRACK03_1_2);
			float scale = Mathf.Lerp(1f, 0f, time);
			crack03Transform1.localScale = new Vector3(scale, scale, 1f);
		} else if (TIME_CRACK03_1_3 <= effectTime) {
			if (crack03Transform1.localScale.x != 0f) {
				crack03Transform1.localScale = new Vector3(0f, 0f, 1f);
			}
		}
		if (TIME_CRACK03_1_1 <= effectTime && effectTime < TIME_CRACK03_1_3) {
			float time = (effectTime - TIME_CRACK03_1_1) / (TIME_CRACK03_1_3 - TIME_CRACK03_1_1);
			float posY = Mathf.Lerp(DEF_CRACK03_1_POS1_Y, DEF_CRACK03_1_POS2_Y, time);
			crack03Transform1.localPosition = new Vector3(crack03_1PosX, posY, crack02PosZ);
			float degree = Mathf.Lerp(DEF_CRACK03_1_DEGREE1, DEF_CRACK03_1_DEGREE2, time);
			crack03Transform1.localRotation = Quaternion.Euler(0, degreeY, degree);
		} else if (TIME_CRACK03_1_3 <= effectTime) {
			if (crack03Transform1.localScale.y != DEF_CRACK03_1_POS2_Y) {
				crack03Transform1.localPosition = new Vector3(crack03_1PosX, DEF_CRACK03_1_POS2_Y, crack02PosZ);
			}
			if (crack03Transform1.localRotation.z != DEF_CRACK03_1_DEGREE2) {
				crack03Transform1.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK03_1_DEGREE2);
			}
		}

		// crack02_2 and crack03_2 share one window (1.083 to 1.417 s), so they fade and shrink
		// together, while each keeps its own positions and angles.
		if (TIME_CRACK02_2_1 <= effectTime && effectTime < TIME_CRACK02_2_2) {
			float time = (effectTime - TIME_CRACK02_2_1) / (TIME_CRACK02_2_2 - TIME_CRACK02_2_1);
			float alpha = time;
			crack02Sprite2.color = crack03Sprite2.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK02_2_2 <= effectTime && effectTime < TIME_CRACK02_2_3) {
			float time = (effectTime - TIME_CRACK02_2_2) / (TIME_CRACK02_2_3 - TIME_CRACK02_2_2);
			float alpha = 1.0f - time;
			crack02Sprite2.color = crack03Sprite2.color = new Color(1f, 1f, 1f, alpha);
		} else if (TIME_CRACK02_2_3 <= effectTime) {
			if (crack02Sprite2.color.a != 0f) {
				crack02Sprite2.color = crack03Sprite2.color = new Color(1f, 1f, 1f, 0f);
			}
		}
		if (TIME_CRACK02_2_2 <= effectTime && effectTime < TIME_CRACK02_2_3) {
			float time = (effectTime - TIME_CRACK02_2_2) / (TIME_CRACK02_2_3 - TIME_CRACK02_2_2);
			float scale = Mathf.Lerp(1f, 0f, time);
			crack02Transform2.localScale = crack03Transform2.localScale = new Vector3(scale, scale, 1f);
		} else if (TIME_CRACK02_2_3 <= effectTime) {
			if (crack02Transform2.localScale.x != 0f) {
				crack02Transform2.localScale = crack03Transform2.localScale = new Vector3(0f, 0f, 1f);
			}
		}
		if (TIME_CRACK02_2_1 <= effectTime && effectTime < TIME_CRACK02_2_3) {
			float time = (effectTime - TIME_CRACK02_2_1) / (TIME_CRACK02_2_3 - TIME_CRACK02_2_1);
			float posY = Mathf.Lerp(DEF_CRACK02_2_POS1_Y, DEF_CRACK02_2_POS2_Y, time);
			crack02Transform2.localPosition = new Vector3(crack02_2PosX, posY, crack02PosZ);
			posY = Mathf.Lerp(DEF_CRACK03_2_POS1_Y, DEF_CRACK03_2_POS2_Y, time);
			crack03Transform2.localPosition = new Vector3(crack03_2PosX, posY, crack02PosZ);
			float degree = Mathf.Lerp(DEF_CRACK02_2_DEGREE1, DEF_CRACK02_2_DEGREE2, time);
			crack02Transform2.localRotation = Quaternion.Euler(0, degreeY, degree);
			degree = Mathf.Lerp(DEF_CRACK03_2_DEGREE1, DEF_CRACK03_2_DEGREE2, time);
			crack03Transform2.localRotation = Quaternion.Euler(0, degreeY, degree);
		} else if (TIME_CRACK02_2_3 <= effectTime) {
			if (crack02Transform2.localScale.y != DEF_CRACK02_2_POS2_Y) {
				crack02Transform2.localPosition = new Vector3(crack02_2PosX, DEF_CRACK02_2_POS2_Y, crack02PosZ);
			}
			if (crack03Transform2.localScale.y != DEF_CRACK03_2_POS2_Y) {
				crack03Transform2.localPosition = new Vector3(crack03_2PosX, DEF_CRACK03_2_POS2_Y, crack02PosZ);
			}
			if (crack02Transform2.localRotation.z != DEF_CRACK02_2_DEGREE2) {
				crack02Transform2.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK02_2_DEGREE2);
			}
			if (crack03Transform2.localRotation.z != DEF_CRACK02_2_DEGREE2) {
				crack03Transform2.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK02_2_DEGREE2);
			}
		}

		// カメラが揺れるで
		if (mainCamera != null) {
			// Shakes only inside the 0.333 to 0.45 s window. Outside it, the camera is put back at
			// its original local position every frame.
			if (effectTime <= TIME_CAMERA_POS_START || effectTime >= TIME_CAMERA_POS_END) {
				mainCamera.transform.localPosition = mainCameraOrgPos;
			} else {
				float time = effectTime - TIME_CAMERA_POS_START;

				// The window is split into 1/60 s steps, and each step eases from one keyframe
				// offset to the next: 0, then (15,-30), (-15,30), (10,-15), (-10,15), (5,-10),
				// (-5,10), then back to 0. Example: 0.025 s in gives step 1, ratio 0.5, so the
				// offset is halfway from (15,-30) to (-15,30), which is (0,0).
				int intervalIndex = Mathf.FloorToInt(time / TIME_CAMERA_POS_INTERVAL);
				float intervalRatio = (time % TIME_CAMERA_POS_INTERVAL) / TIME_CAMERA_POS_INTERVAL;
				float beforeX = 0f;
				float afterX = 0f;
				float beforeY = 0f;
				float afterY = 0f;
				// Any step index not listed leaves all four values at 0, so the camera sits at its
				// original position for that frame.
				switch (intervalIndex) {
					case 0:
						beforeX = 0f;
						afterX = cameraPos1X;
						beforeY = 0f;
						afterY = DEF_CAMERA_POS1_Y;
						break;
					case 1:
						beforeX = cameraPos1X;
						afterX = cameraPos2X;
						beforeY = DEF_CAMERA_POS1_Y;
						afterY = DEF_CAMERA_POS2_Y;
						break;
					case 2:
						beforeX = cameraPos2X;
						afterX = cameraPos3X;
						beforeY = DEF_CAMERA_POS2_Y;
						afterY = DEF_CAMERA_POS3_Y;
						break;
					case 3:
						beforeX = cameraPos3X;
						afterX = cameraPos4X;
						beforeY = DEF_CAMERA_POS3_Y;
						afterY = DEF_CAMERA_POS4_Y;
						break;
					case 4:
						beforeX = cameraPos4X;
						afterX = cameraPos5X;
						beforeY = DEF_CAMERA_POS4_Y;
						afterY = DEF_CAMERA_POS5_Y;
						break;
					case 5:
						beforeX = cameraPos5X;
						afterX = cameraPos6X;
						beforeY = DEF_CAMERA_POS5_Y;
						afterY = DEF_CAMERA_POS6_Y;
						break;
					case 6:
						beforeX = cameraPos6X;
						afterX = 0f;
						beforeY = DEF_CAMERA_POS6_Y;
						afterY = 0f;
						break;
				}
				
				float moveX = Mathf.Lerp(beforeX, afterX, intervalRatio);
				float moveY = Mathf.Lerp(beforeY, afterY, intervalRatio);
				mainCamera.transform.localPosition = mainCameraOrgPos + new Vector3(moveX, moveY, 0f);
			}
		}
	}
	
	/// <summary>
	/// Reuses skillObj when it is already set, and otherwise fetches it from UnitFactory. It is
	/// parented under this object and kept inactive, and its audio clips are picked by name.
	/// </summary>
	private void SetupSkillObject(int _assetId) {
		this.assetId = _assetId;
		if (skillObj == null) {
			skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(assetId);
		}
		if (skillObj != null) {
			skillObj.transform.parent = gameObject.transform;
			skillObj.transform.localPosition = Vector3.zero;
			skillObj.SetActive(false);
			// The first tk2dSpriteCollectionData in the skill object's children supplies every
			// sprite made by CreateSprite.
			spriteCollectionData = skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();

			AudioSource[] audioSources = skillObj.GetComponents<AudioSource>();
			if (audioSources != null) {
				for (int i = 0; i < audioSources.Length; i++) {
					AudioSource audioSource = audioSources[i];
					if (audioSource == null || audioSource.clip == null) {
						continue;
					}
					// The chain clip is taken regardless of speed setting. For the hit clip, the
					// normal or fast version is taken depending on GamePlayManager's battle-speed
					// flag. Clips with other names are ignored.
					string clipName = audioSource.clip.name;
					// 両期とも共通
					if (clipName == "se_rezero_skill_01") {
						seChain = audioSource.clip;
					} else if (GamePlayManager.Instance.EnableBtlSpeed == false && clipName == "se_rezero_skill_02") {	//	通常速度用
						seHitGlass = audioSource.clip;
					} else if (GamePlayManager.Instance.EnableBtlSpeed == true && clipName == "se_rezero_skill_02_fast") {	//	倍速用
						seHitGlass = audioSource.clip;
					}
				}
			}
		}
	}

	/// <summary>
	/// エフェクトの発動に必要な物設定を行う
	/// 初期化の約束のため、外部からは定義データを持たない
	/// SetupSkillObject内のskillObjのみここで行う
	/// </summary>
	public void SetupEffect(FieldRootController _fieldRoot, int _assetId, UnitController _unit, int _maxAttackNum, float _delayTime) {
		// StopEffect first disposes any previous run, which also clears skillObj and deactivates
		// this object, so the asset is fetched anew each time.
		this.StopEffect();
		this.gameObject.SetActive(true);

		// globalScale scales grip length, chain spacing and Effect1 sprite sizes. It is 4 divided
		// by GamePlayManager.F_COL.
		this.globalScale = 4f / GamePlayManager.F_COL;

		this.SetupSkillObject(_assetId);

		this.unit = _unit;
		// unitPos is read once here. AddTarget and CreateWeapon rely on it, so SetupEffect must
		// run before them.
		this.unitPos = unit.GetLocalPosition(0);
		this.baseDelayTime = _delayTime;
	}
	
	/// <summary>
	/// Clones the prefab, requires a tk2dSprite on it, names it, sets the layer, parents it here at
	/// basePosZ and assigns the named sprite. It returns the sprite, or null after destroying a
	/// clone without one. Callers test the result as a bool through Unity's object conversion.
	/// </summary>
	private tk2dSprite CreateSprite(string spriteName, out tk2dSprite sprite) {
		GameObject spriteObject = Instantiate<GameObject>(spritePrb);

		if (spriteObject != null) {
			sprite = spriteObject.GetComponent<tk2dSprite>();
			if (sprite != null) {
				spriteObject.name = spriteName;
				GameUtility.ChangeLayersRecursively(spriteObject, "Game");
				spriteObject.transform.SetParent(this.gameObject.transform);
				spriteObject.transform.localPosition = new Vector3(0f, 0f, basePosZ);
				sprite.SetSprite(spriteCollectionData, spriteName);
				
				return sprite;
			} else {
				Destroy(spriteObject);
			}
		}
		sprite = null;
		return sprite;
	}
	
	#region [Effect2]
	/// <summary>
	/// Effect2 is normally started after Effect1. The ball left transparent by StopEffect1 is
	/// reused instead of recreated.
	/// </summary>
	public void StartEffect2(float delayTime, Camera _mainCamera) {
		this.StartCoroutine(this.StartEffect2WithDelay(delayTime, _mainCamera));
	}
	
	IEnumerator StartEffect2WithDelay(float delayTime, Camera _mainCamera) {
		yield return new WaitForSeconds(delayTime);

		// Ends any running Effect1. Its grip and chain are destroyed, but the ball stays,
		// transparent, for reuse below.
		this.StopEffect1();

		// Without the sprite collection or the prefab, nothing can be drawn, so everything is
		// disposed.
		if (spriteCollectionData != null && spritePrb != null) {
			bool allSuccess = true;

			// 共通部分として未生成のものがあったら作成
			if (ballSprite == null) {
				// allSuccess turns false on any failed creation and never back to true. All
				// sprites are still attempted, and a single failure disposes the whole effect.
				allSuccess = this.CreateSprite("co020_Ironball01", out ballSprite) ? allSuccess : false;
			}

			allSuccess = this.CreateSprite("co020_crack01", out crack01Sprite1) ? allSuccess : false;
			allSuccess = this.CreateSprite("co020_crack01", out crack01Sprite2) ? allSuccess : false;
			allSuccess = this.CreateSprite("co020_crack02", out crack02Sprite1) ? allSuccess : false;
			allSuccess = this.CreateSprite("co020_crack02", out crack02Sprite2) ? allSuccess : false;
			allSuccess = this.CreateSprite("co020_crack03", out crack03Sprite1) ? allSuccess : false;
			allSuccess = this.CreateSprite("co020_crack03", out crack03Sprite2) ? allSuccess : false;
			// Mirror values must be set before the transforms below use degreeY. The ball's first
			// position uses the unmirrored X, but the first UpdateEffect2 frame overwrites it.
			if (allSuccess) {
				this.InitEffect2Params();
				
				// ball
				ballTransform = ballSprite.transform;
				ballTransform.localPosition = new Vector3(DEF_BALL_POS1_X, DEF_BALL_POS1_Y, ballPosZ);
				ballTransform.localScale = new Vector3(ballScale, ballScale, 1f);
				ballTransform.localRotation = Quaternion.Euler(0, degreeY, 0f);
				ballSprite.color = new Color(1f, 1f, 1f, 0f);
				// crack01
				crack01Transform1 = crack01Sprite1.transform;
				crack01Transform1.localRotation = Quaternion.Euler(0, degreeY, 0f);
				crack01Transform2 = crack01Sprite2.transform;
				// The second crack01 copy is turned 180° about Z. Both start at scale 0 at
				// crack01's Z, so nothing shows until 0.317 s.
				crack01Transform2.localRotation = Quaternion.Euler(0, degreeY, swingStartDegree);
				crack01Transform1.localScale = crack01Transform2.localScale = new Vector3(0f, 0f, 1f);
				crack01Transform1.localPosition = crack01Transform2.localPosition = new Vector3(0f, 0f, crack01PosZ);
				crack01Sprite1.color = crack01Sprite2.color = Color.white;
				// crack02
				crack02Transform1 = crack02Sprite1.transform;
				crack02Transform2 = crack02Sprite2.transform;
				crack02Transform1.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK02_1_DEGREE1);
				crack02Transform2.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK02_2_DEGREE1);
				crack02Transform1.localScale = crack02Transform2.localScale = Vector3.one;
				crack02Transform1.localPosition = new Vector3(DEF_CRACK02_1_POS_X, DEF_CRACK02_1_POS1_Y, crack02PosZ);
				crack02Transform2.localPosition = new Vector3(DEF_CRACK02_2_POS_X, DEF_CRACK02_2_POS1_Y, crack02PosZ);
				crack02Sprite1.color = crack02Sprite2.color = new Color(1f, 1f, 1f, 0f);
				// crack03
				crack03Transform1 = crack03Sprite1.transform;
				crack03Transform2 = crack03Sprite2.transform;
				crack03Transform1.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK03_1_DEGREE1);
				crack03Transform2.localRotation = Quaternion.Euler(0, degreeY, DEF_CRACK03_2_DEGREE1);
				crack03Transform1.localScale = crack03Transform2.localScale = Vector3.one;
				crack03Transform1.localPosition = new Vector3(DEF_CRACK03_1_POS_X, DEF_CRACK03_1_POS1_Y, crack02PosZ);
				crack03Transform2.localPosition = new Vector3(DEF_CRACK03_2_POS_X, DEF_CRACK03_2_POS1_Y, crack02PosZ);
				crack03Sprite1.color = crack03Sprite2.color = new Color(1f, 1f, 1f, 0f);
				// se
				if (seHitGlass != null) {
					SoundManager.Instance.PlayOneShot(seHitGlass);
				}

				// _mainCamera is dereferenced here, so it must not be null. Its current local
				// position becomes the rest position for the shake.
				mainCamera = _mainCamera;
				mainCameraOrgPos = mainCamera.transform.localPosition;

				effectTime = 0f;

				this.isEffect2End = false;
				yield break;
			} else {
				// Sprites already created in this attempt are destroyed by Dispose.
				this.StopEffect();
				yield break;
			}
		}
		this.StopEffect();
		yield break;
	}
	#endregion

	#region [Effect1]

	/// <summary>
	/// エフェクト1用の移動情報
	/// </summary>
	private sealed class MoveInfo {
		/// <summary>
		/// PointInfos in target order, indexed by targetIndex.
		/// </summary>
		public System.Collections.Generic.List<PointInfo> pointInfos = new System.Collections.Generic.List<PointInfo>(TARGET_NUM);	// PointInfoの配列
		public int index = 0;	// 移動情報の添字
	}

	/// <summary>
	/// エフェクト1用の移動情報構造体
	/// </summary>
	private struct PointInfo {
		public float startDegree;	// 開始角度
		public float endDegree;		// 終了角度
		public float startDist;		// 開始距離
		public float endDist;		// 終了距離
	}

	/// <summary>
	/// エフェクト1用のターゲット情報
	/// </summary>
	private sealed class TargetInfo {
		public Vector3 targetPos;	// ターゲットのローカル座標
		public float targetDegree;	// ユニットから見たターゲットの角度
		public float targetDist;	// ユニットからターゲットまでの距離
	}

	/// <summary>
	/// Records one target and adds the arcs for its swing to each of the three MoveInfos. It
	/// returns the time from the start of Effect1 until this target's hit.
	/// </summary>
	public float AddTarget(SkillController.StDefData defData, int attackNum, float baseDelayTime) {
		// A missing defender or zero attack count adds nothing and returns 0.
		if (defData.defender == null || attackNum == 0) {
			return 0f;
		}

		TargetInfo targetInfo = new TargetInfo();

		targetInfo.targetPos = defData.defender.GetLocalPosition(0);
		// The angle is taken from the target toward the unit. With DegreeToPos's negation, that
		// angle and the distance map back to the target's position.
		float dy = (this.unitPos.y - targetInfo.targetPos.y);
		float dx = (this.unitPos.x - targetInfo.targetPos.x);
		targetInfo.targetDegree = GameUtility.ValidateDegree(Mathf.Atan2(dy, dx) * Mathf.Rad2Deg);
		targetInfo.targetDist = Mathf.Sqrt(dx * dx + dy * dy);

		// The swing direction alternates per target: the first target gets false, the second true,
		// and so on. An enemy unit inverts the pattern.
		bool degreeFrg = targetInfos.Count % 2 != 0;
		// 敵の場合鉄球が戻ってきた方から攻撃が始まるように設定
		if (UnityUtility.isEnemy(this.unit.Stand)) {
			degreeFrg = !degreeFrg;
		}

		// Radius of the grip circle. The middle circle uses twice this.
		float dist = gripLength * this.globalScale;

		// 鉄球が出ていくときの円
		PointInfo pointInfo1 = new PointInfo();
		// Each orbit is a full 360° turn that starts 180° from the target angle. With degreeFrg
		// false, it starts at targetDegree - 180 and sweeps forward. Example: targetDegree 30
		// gives -150 to 210.
		pointInfo1.startDegree = targetInfo.targetDegree + swingStartDegree * (degreeFrg ? 1f : -1f);
		pointInfo1.endDegree = pointInfo1.startDegree + 360f * (degreeFrg ? -1f : 1f);
		pointInfo1.startDist = dist;
		pointInfo1.endDist = dist;
		if (this.moveInfos[0] == null) {
			this.moveInfos[0] = new MoveInfo();
		}
		this.moveInfos[0].pointInfos.Add(pointInfo1);

		// 鉄球が戻ってくるときの楕円
		PointInfo pointInfo3 = new PointInfo();
		// The ball's circle is offset 90° along the swing and has the target's distance as its
		// radius. Example: -150 to 210 becomes -240 to 120.
		pointInfo3.startDegree = pointInfo1.startDegree + 90f * (degreeFrg ? 1f : -1f);
		pointInfo3.endDegree = pointInfo1.endDegree + 90f * (degreeFrg ? 1f : -1f);
		pointInfo3.startDist = targetInfo.targetDist;
		pointInfo3.endDist = targetInfo.targetDist;
		if (this.moveInfos[2] == null) {
			this.moveInfos[2] = new MoveInfo();
		}
		this.moveInfos[2].pointInfos.Add(pointInfo3);

		// 鉄球が行き来する円
		PointInfo pointInfo2 = new PointInfo();
		// The middle point runs 10° ahead on a radius twice the grip length, which bends the chain
		// between grip and ball.
		pointInfo2.startDegree = pointInfo1.startDegree + 10f * (degreeFrg ? 1f : -1f);
		pointInfo2.endDegree = pointInfo1.endDegree + 10f * (degreeFrg ? 1f : -1f);
		pointInfo2.startDist = dist * 2f;
		pointInfo2.endDist = dist * 2f;
		if (this.moveInfos[1] == null) {
			this.moveInfos[1] = new MoveInfo();
		}
		this.moveInfos[1].pointInfos.Add(pointInfo2);

		targetInfos.Add(targetInfo);

		// Hit time is 65% into this target's swing, after the earlier swings. Example: second
		// target, 0.68 × (2 - 1 + 0.65) ≈ 1.12 s, plus the given baseDelayTime parameter.
		return swingTime * (targetInfos.Count - 1f + damageTimeRatio) + baseDelayTime;
	}

	//NOTE: AddTargetから1フレーム開けて呼んだ場合、1フレーム後にエフェクトが表示される
	public void StartEffect1() {
		// Uses the delay stored by SetupEffect, so targets must be added before that delay has
		// elapsed.
		this.StartCoroutine(this.StartEffect1WithDelay(this.baseDelayTime));
	}

	/// <summary>
	/// With no targets, the effect is disposed. Otherwise it rebuilds the weapon, aims the grip at
	/// the first target and resets both clocks. Clearing isEffect1End last lets Update start
	/// swinging on the next frame.
	/// </summary>
	public IEnumerator StartEffect1WithDelay(float delayTime) {
		yield return new WaitForSeconds(delayTime);

		if (targetInfos.Count == 0) {
			this.StopEffect();
			yield break;
		}
		
		this.targetIndex = 0;
		
		this.DestroyWeapon();

		{
			bool ret = this.CreateWeapon();
			if (ret == false) {
				this.StopEffect();
				yield break;
			}
		}

		this.InitWeapon(targetIndex);

		if (seChain != null) {
			SoundManager.Instance.PlayOneShot(seChain);
		}

		this.effectTime = 0f;
		this.alphaTime = 0f;

		this.isEffect1End = false;
	}

	/// <summary>
	/// The ball is kept transparent rather than destroyed, so StartEffect2WithDelay can reuse it.
	/// </summary>
	private void StopEffect1() {
		this.isEffect1End = true;
		DestroyWeapon(false);
	}
	#endregion

	/// <summary>
	/// Public entry for full teardown.
	/// </summary>
	public void StopEffect() {
		this.Dispose();
	}

	/// <summary>
	/// Releases everything either effect created, returns the skill object to UnitFactory, restores
	/// the camera, resets all state and deactivates this object.
	/// </summary>
	private void Dispose() {
		#region [Effect2]
		if (ballSprite != null) {
			GameObject.Destroy(ballSprite.gameObject);
			ballSprite = null;
		}
		ballTransform = null;
		if (crack01Sprite1 != null) {
			GameObject.Destroy(crack01Sprite1.gameObject);
			crack01Sprite1 = null;
		}
		crack01Transform1 = null;
		if (crack01Sprite2 != null) {
			GameObject.Destroy(crack01Sprite2.gameObject);
			crack01Sprite2 = null;
		}
		crack01Transform2 = null;
		if (crack02Sprite1 != null) {
			GameObject.Destroy(crack02Sprite1.gameObject);
			crack02Sprite1 = null;
		}
		crack02Transform1 = null;
		if (crack02Sprite2 != null) {
			GameObject.Destroy(crack02Sprite2.gameObject);
			crack02Sprite2 = null;
		}
		crack02Transform2 = null;
		if (crack03Sprite1 != null) {
			GameObject.Destroy(crack03Sprite1.gameObject);
			crack03Sprite1 = null;
		}
		crack03Transform1 = null;
		if (crack03Sprite2 != null) {
			GameObject.Destroy(crack03Sprite2.gameObject);
			crack03Sprite2 = null;
		}
		crack03Transform2 = null;

		#endregion
		
		#region [Effect1]

		// Target and path data are cleared, but the MoveInfo objects are kept for the next
		// AddTarget calls.
		if (targetInfos != null) {
			targetInfos.Clear();
		}
		if (moveInfos != null) {
			for (int i = 0; i < moveInfos.Length; i++) {
				if (moveInfos[i] != null) {
					moveInfos[i].index = 0;
					moveInfos[i].pointInfos.Clear();
				}
			}
		}

		// A full DestroyWeapon also removes the Effect1 ball, if it is still alive.
		this.DestroyWeapon();
		#endregion

		spriteCollectionData = null;
		if (skillObj != null) {
			UnitFactory.Instance.DestroySkillObject(assetId, skillObj);
			skillObj = null;
		}

		this.unit = null;
		this.unitPos = Vector3.zero;
		this.assetId = 0;

		seChain = null;
		seHitGlass = null;

		// The camera is restored only if Effect2 had taken it, since mainCamera is set only there.
		if (mainCamera != null) {
			mainCamera.transform.localPosition = mainCameraOrgPos;
			mainCamera = null;
			mainCameraOrgPos = Vector3.zero;
		}
		targetIndex = 0;
		spriteAlpha = 0f;
		effectTime = 0f;
		alphaTime = 0f;
		isEffect1End = true;
		isEffect2End = true;
		this.gameObject.SetActive(false);
	}

	#region [Effect1]

	/// <summary>
	/// Builds the grip, the ball and defaultChainNum links, all starting at the unit. It succeeds
	/// if grip and ball exist and at least one link was made; otherwise whatever was built is
	/// destroyed.
	/// </summary>
	private bool CreateWeapon() {
		if (targetInfos == null) {
			return false;
		}

		if (spriteCollectionData == null || spritePrb == null) {
			return false;
		}

		// If the grip fails, the && skips creating the ball.
		bool result = this.CreateSprite("co020_chain02", out gripSprite);
		result = result && this.CreateSprite("co020_Ironball01", out ballSprite);
		if (result) {
			// 鉄球が登場時は透明で
			ballSprite.color = gripSprite.color = new Color(1f, 1f, 1f, 0f);
			// The grip and ball start transparent at the unit. The grip uses globalScale, and the
			// ball uses 0.6 times globalScale.
			gripSprite.transform.localScale = new Vector3(globalScale, globalScale, 1f);
			gripSprite.transform.localPosition = new Vector3(unitPos.x, unitPos.y, basePosZ);
			float ballScaleVal = ballScale * globalScale;
			ballSprite.transform.localScale = new Vector3(ballScaleVal, ballScaleVal, 1f);
			ballSprite.transform.localPosition = new Vector3(unitPos.x, unitPos.y, ballPosZ);

			if (chainSprites == null) {
				chainSprites = new System.Collections.Generic.List<tk2dSprite>();
			}
			if (chainSprites != null) {
				// Link creation stops at the first failure. UpdateWeapon adds more later, up to
				// maxChainNum.
				for (int i = 0; i < defaultChainNum; i++) {
					bool ret = this.AddChainSprite();
					if (ret == false) {
						break;
					}
				}
				if (chainSprites.Count > 0) {
					// Spline point 0 stays fixed at the unit for every swing. UpdateSprines fills
					// points 1 to 4.
					splinePoints[0] = this.unitPos;
					this.chainLength = chainLengthOffset * this.globalScale;
					return true;
				}
			}
		}
		this.DestroyWeapon();
		return false;
	}

	/// <summary>
	/// Sets the grip angle before the first frame. From then on, UpdateSprines drives it from the
	/// grip circle.
	/// </summary>
	private void InitWeapon(int _targetIndex) {
		TargetInfo targetInfo = targetInfos[_targetIndex];
		float gripRotDegree = targetInfo.targetDegree;
		gripSprite.transform.localRotation = Quaternion.Euler(0f, 0f, gripRotDegree);
	}

	/// <summary>
	/// Links are created inactive. UpdateWeapon activates those on the visible part of the chain.
	/// </summary>
	private bool AddChainSprite() {
		tk2dSprite tempSprite = null;
		if (this.CreateSprite("co020_chain01", out tempSprite)) {
			tempSprite.color = Color.white;
			tempSprite.transform.localScale = new Vector3(this.globalScale, this.globalScale, 1f);
			tempSprite.gameObject.SetActive(false);
			chainSprites.Add(tempSprite);
			return true;
		}
		return false;
	}

	// ユニットTipsの「鉄球付きチェーンの仕様」の「移動ルート補足説明」参照
	private void GetSplinePointByDistance(Vector2[] points, float dist, ref float time, ref Vector2 point) {
		// 二分法で距離が近い時点を探す
		int count = 0;
		// Finds the spline point about dist away from point, searching forward from spline
		// parameter time, and writes both back for the next link. It first scans forward in 0.05
		// steps until the distance is exceeded, then bisects. A single counter caps both phases at
		// about 10 evaluations, and the search accepts a result within 1 unit.
		float timeDiff = checkTimeDiff;

		// If the coarse scan never passes dist, after stays at 1 and the bisection searches up to
		// the spline end.
		float before = time;
		float after = 1f;

		float beforeDistance = 0f;

		// x1
		float scanTime = time + timeDiff;
		// The scan never goes past the spline end at parameter 1.
		if (scanTime > 1f) {
			scanTime = 1f;
		}
		float scanDist = 0f;
		Vector2 scanPoint;
		// 0.05のタイム間隔でのスプライン上の点
		while (true) {
			// Example: dist 30 from time 0.2; distances of 12 at 0.25, 25 at 0.30 and 36 at 0.35
			// leave before 0.30 and after 0.35 for the bisection.
			count++;
			scanPoint = SplineUtil.CatmullRomSplinesGetVec2(points, scanTime);
			scanDist = (scanPoint - point).magnitude;
			if (Mathf.Abs(scanDist - dist) < distTolerance) {
				point = scanPoint;
				time = scanTime;
				return;
			}
			// Still short of dist at the spline end returns the end point, so the chain stops at
			// the last control point.
			if (scanDist < dist) {
				if (scanTime >= 1f) {
					point = scanPoint;
					time = scanTime;
					return;
				}
				before = scanTime;
				beforeDistance = scanDist;
				scanTime += timeDiff;
				if (scanTime > 1f) {
					scanTime = 1f;
				}
			} else {
				after = scanTime;

				break;
			}
			// Stopping here at 10 still runs at least one bisection step, since the counter is
			// checked only after each step.
			if (count >= 10) {
				break;
			}
		}
		// x2
		// x1で見つけた二つのポイント間を二分法で探索
		while (true) {
			// Halves the interval toward the point where the distance crosses dist.
			scanTime = (before + after) * 0.5f;
			count++;
			scanPoint = SplineUtil.CatmullRomSplinesGetVec2(points, scanTime);
			scanDist = (scanPoint - point).magnitude;
			if (Mathf.Abs(scanDist - dist) < distTolerance) {
				point = scanPoint;
				time = scanTime;
				return;
			}
			if (scanDist < dist) {
				before = scanTime;
				beforeDistance = scanDist;
			} else {
				after = scanTime;
			}
			if (count >= 10) {
				break;
			}
		}
		// When the evaluation cap is reached, the last evaluated point is used even if it is more
		// than 1 unit off.
		point = scanPoint;
		time = scanTime;
	}

	/// <summary>
	/// Destroys the grip and all links. With destroyBallSprite false, the ball is only made
	/// transparent and kept.
	/// </summary>
	private void DestroyWeapon(bool destroyBallSprite = true) {
		if (gripSprite != null) {
			GameObject.Destroy(gripSprite.gameObject);
			gripSprite = null;
		}
		if (ballSprite != null) {
			// Effect1 ends with false here, so the ball survives for Effect2.
			if (destroyBallSprite) {
				GameObject.Destroy(ballSprite.gameObject);
				ballSprite = null;
			} else {
				ballSprite.color = new Color(1f, 1f, 1f, 0f);
			}
		}
		if (chainSprites != null) {
			for (int i = 0; i < chainSprites.Count; i++) {
				if (chainSprites[i] != null) {
					GameObject.Destroy(chainSprites[i].gameObject);
					chainSprites[i] = null;
				}
			}
			// The list is dropped, so CreateWeapon builds a new one.
			chainSprites = null;
		}
	}
	#endregion
}
