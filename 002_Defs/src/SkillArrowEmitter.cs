/*
 * Runs a timed arrow-volley effect driven by effectTime, which Update advances each frame once
 * StartEffect has reset the state and CreateObjects has loaded the skill's sprite collection,
 * sound clips and magic-circle objects. The magic circle fades in and grows, flashes under an
 * additive overlay, then rises and fades out. At 1.1 seconds a light effect and sounds start, and
 * from 1.1 to 2.1 seconds arrows spawn above the screen: some are aimed at target units in
 * shuffled order and the rest scatter. At 2.5 seconds, or on StopEffect, the objects go back to
 * their factories and IsEnd turns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillArrowEmitter : MonoBehaviour
{
	public bool IsEnd
	{
		get
		{
			return this.isEnd;
		}
	}

	private void Awake()
	{
		if (this.additiveMagicCircleObj != null)
		{
			this.additiveMagicCircleSprite = this.additiveMagicCircleObj.GetComponent<tk2dSprite>();
		}
	}

	private void Update()
	{
		if (this.isEnd)
		{
			return;
		}
		this.effectTime += Time.deltaTime;
		// Past the end time everything is torn down once; isEnd then makes later frames return at
		// the top.
		if (this.effectTime >= effectEndTime)
		{
			this.isEnd = true;
			this.DestroyObjects();
			return;
		}
		if (this.effectTime < magicCircleFadeinEndTime)
		{
			// Fade-in phase: alpha climbs from 0 to 1 and scale grows from 1.23 to 1.3 over the
			// first third of a second. At t = 0.1667 both are halfway, with alpha 0.5 and scale
			// 1.265.
			this.magicCircleCtrl.SetAlpha(magicCircleFadeinAlpha * this.effectTime / magicCircleFadeinEndTime);
			float rate = this.effectTime / magicCircleFadeinEndTime;
			float scale = Mathf.Lerp(magicCircleScaleStart, magicCircleScaleFadein, rate);
			this.magicCircleObj.transform.localScale = new Vector3(scale, scale, 1f);
		}
		else if (this.effectTime >= magicCircleFadeinEndTime && this.effectTime < magicCircleAdditiveEndTime)
		{
			this.magicCircleObj.transform.localScale = new Vector3(magicCircleScaleFadein, magicCircleScaleFadein, 1f);
			this.magicCircleCtrl.SetAlpha(1f);
			// 0.4333333 is the span 0.76666665 - 0.33333334, so rate runs from 0 to 1 across this
			// phase.
			float rate = (this.effectTime - magicCircleFadeinEndTime) / 0.4333333f;
			this.additiveMagicCircleObj.SetActive(true);
			// A cubic ease keeps the overlay bright early, then it drops fast. At rate = 0.5,
			// alpha is 0.875.
			float alpha = 1f - Mathf.Pow(rate, 3f);
			this.additiveMagicCircleSprite.color = new Color(1f, 1f, 1f, alpha);
		}
		else if (this.effectTime >= magicCircleAdditiveEndTime && this.effectTime < magicCircleRiseEndTime)
		{
			// Rise phase: the overlay is removed, and the circle fades out while scaling from 1.3
			// to 5 and moving toward (100, 800). 0.33333337 is the span 1.1 - 0.76666665. At rate
			// 0.5 the circle is at (50, 400) with scale 3.15 and alpha 0.5.
			this.DestroyAdditiveMagicCircle();
			float rate = (this.effectTime - magicCircleAdditiveEndTime) / 0.33333337f;
			float alpha = 1f - rate;
			this.magicCircleCtrl.SetAlpha(alpha);
			float scale = Mathf.Lerp(magicCircleScaleFadein, magicCircleScaleFadeout, rate);
			this.magicCircleObj.transform.localScale = new Vector3(scale, scale, 1f);
			this.magicCircleObj.transform.localPosition = new Vector3(magicCircleRisePosX * rate, magicCircleRisePosY * rate, basePosZ);
		}
		else if (this.effectTime >= 1.1f && !this.isLightEffectCreated)
		{
			// Runs only on the first frame at or after 1.1 seconds, guarded by
			// isLightEffectCreated. It removes both circles, places the light 50 units below
			// screenTopY and starts the arrow sounds.
			this.DestroyMagicCircle();
			this.DestroyAdditiveMagicCircle();
			GameObject lightObj = GameFactory.Instance.CreateEffect(GameEffect.Co013Light);
			float offsetY = this.screenTopY - 50f;
			lightObj.transform.position = base.gameObject.transform.position + new Vector3(0f, offsetY, basePosZ);
			EffectController effectCtrl = lightObj.GetComponent<EffectController>();
			if (effectCtrl != null)
			{
				effectCtrl.Play();
			}
			this.isLightEffectCreated = true;
			if (this.arrowStartSe != null)
			{
				SoundManager.Instance.PlayOneShot(this.arrowStartSe, 1f);
			}
			// Starts a chain that replays the move sound every 0.05 to 0.1 seconds.
			this.PlayArrowMoveSe();
		}
		// This check is outside the else-if chain, so arrows can spawn on the same frame as the
		// light.
		if (this.effectTime >= arrowStartTime)
		{
			// progress runs from 0 to 1 across the 1.1 to 2.1 second window, 0.9999999 being that
			// span, and is clamped to 1 after it. At about t = 1.6 with 4 targets, 60 arrows and 2
			// hits are due, and each batch spends its due hits first. hitsDue never exceeds the
			// target count, so hitIndex stays a valid index.
			float progress = (this.effectTime >= arrowEndTime) ? 1f : ((this.effectTime - arrowStartTime) / 0.9999999f);
			int arrowsDue = Mathf.FloorToInt(arrowNumMax * progress);
			int hitsDue = Mathf.FloorToInt(this.hitUnitIndices.Count * progress);
			// CreateArrow always increments arrowCount, even when it makes no arrow, so this loop
			// ends.
			while (this.arrowCount < arrowsDue)
			{
				if (this.hitIndex < hitsDue)
				{
					this.CreateArrow(true);
					this.hitIndex++;
				}
				else
				{
					this.CreateArrow(false);
				}
			}
		}
	}

	/// <summary>
	/// Spawns one arrow at arrowStartPos. The arrow is either aimed at the unit at
	/// hitUnitIndices[hitIndex] or flung in a random direction. arrowCount rises on every path,
	/// even when no arrow object could be made.
	/// </summary>
	private void CreateArrow(bool hitUnit)
	{
		GameObject arrowObj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.Co013SkillArrow);
		if (arrowObj == null)
		{
			this.arrowCount++;
			return;
		}
		// The callback captures this arrow's object, so calling it returns exactly this arrow to
		// GameFactory; it is also called at once below when the object has no ArrowController.
		Action destroyAction = delegate()
		{
			GameFactory.Instance.DestroySpriteEffect(arrowObj, SpriteEffectType.Co013SkillArrow);
		};
		ArrowController arrowCtrl = arrowObj.GetComponent<ArrowController>();
		if (arrowCtrl != null)
		{
			Transform transform = arrowObj.transform;
			transform.SetParent(base.gameObject.transform);
			transform.localPosition = this.arrowStartPos;
			Vector3 localPosition = transform.localPosition;
			float angle = 0f;
			float distTimeScale = 1f;
			float hitTime = 0.2f;
			Vector3 endPos = Vector3.zero;
			if (hitUnit)
			{
				UnitController unitController = this.targetUnits[this.hitUnitIndices[this.hitIndex]];
				Vector3 unitPos = unitController.GetLocalPosition(0);
				endPos = new Vector3(unitPos.x, unitPos.y, localPosition.z);
				// dy is taken downward, so the angle is measured from straight down. A unit
				// directly below gives 0 degrees, and one to the right gives a positive angle.
				// 57.29578 converts radians to degrees.
				float dx = endPos.x - localPosition.x;
				float dy = localPosition.y - endPos.y;
				float angleRad = Mathf.Atan2(dx, dy);
				angle = angleRad * 57.29578f;
			}
			else
			{
				// Misses get an angle within 45 degrees of straight down, a distance of 1600 to
				// 2400, a hit time of 0.2 to 0.4 and a time scale of 0.5 to 3. At angle 0 and
				// distance 2000 the end point lies 2000 straight below the start.
				angle = UnityEngine.Random.Range(-arrowDegreeRange, arrowDegreeRange);
				distTimeScale = UnityEngine.Random.Range(0.5f, 3f);
				hitTime = UnityEngine.Random.Range(arrowHitTimeMin, arrowHitTimeMax);
				float angleRad = angle * 0.017453292f;
				float distance = UnityEngine.Random.Range(arrowDistMin, arrowDistMax);
				float x = localPosition.x + Mathf.Sin(angleRad) * distance;
				float y = localPosition.y - Mathf.Cos(angleRad) * distance;
				endPos = new Vector3(x, y, localPosition.z);
			}
			Quaternion endRot = Quaternion.Euler(0f, 0f, 270f + angle);
			arrowCtrl.StartAnimation(localPosition, endPos, endRot, hitTime, distTimeScale, hitUnit, 0.1f, 0.2f, arrowFadeoutTime, destroyAction);
			this.SetupSprite(arrowObj, SkillArrowEmitter.ObjType.Arrow, Color.white);
		}
		else
		{
			destroyAction();
		}
		this.arrowCount++;
	}

	/// <summary>
	/// Builds the circle from the same sprite-effect type as the arrows. It stops that object's
	/// ArrowController animation so the circle stays at the emitter's centre, then SetupSprite
	/// switches it to the MagicCircle sprite with magicCircleColor. spriteCollectionData must
	/// already be loaded, which is why CreateObjects calls this after reading the skill object.
	/// </summary>
	private GameObject CreateMagicCircle()
	{
		GameObject circleObj = GameFactory.Instance.CreateSpriteEffect(SpriteEffectType.Co013SkillArrow);
		if (circleObj != null)
		{
			ArrowController arrowCtrl = circleObj.GetComponent<ArrowController>();
			if (arrowCtrl != null)
			{
				arrowCtrl.StopAnimation();
			}
			Transform transform = circleObj.transform;
			transform.SetParent(base.gameObject.transform);
			transform.localPosition = new Vector3(0f, 0f, basePosZ);
			transform.localRotation = Quaternion.identity;
			transform.localScale = new Vector3(magicCircleScaleStart, magicCircleScaleStart, 1f);
			AdditiveController additiveController = this.SetupSprite(circleObj, SkillArrowEmitter.ObjType.MagicCircle, this.magicCircleColor);
			additiveController.SetAlpha(1f);
		}
		return circleObj;
	}

	/// <summary>
	/// Loads the skill object for assetId and picks its sound clips by clip name: se01 is the
	/// circle start sound, se02 the arrow start sound and se03 the arrow move sound. Other clips
	/// are ignored, and a clip that is not found stays null, which silences that sound.
	/// </summary>
	public void CreateObjects()
	{
		this.skillObj = UnitFactory.Instance.GetUnitSkillObject<GameObject>(this.assetId);
		if (this.skillObj != null)
		{
			this.spriteCollectionData = this.skillObj.GetComponentInChildren<tk2dSpriteCollectionData>();
			AudioSource[] components = this.skillObj.GetComponents<AudioSource>();
			if (components != null)
			{
				for (int i = 0; i < components.Length; i++)
				{
					AudioSource audioSource = components[i];
					if (!(audioSource == null) && !(audioSource.clip == null))
					{
						string name = audioSource.clip.name;
						if (name != null)
						{
							if (!(name == "co013_m_eff_se01"))
							{
								if (!(name == "co013_m_eff_se02"))
								{
									if (name == "co013_m_eff_se03")
									{
										this.arrowMoveSe = audioSource.clip;
									}
								}
								else
								{
									this.arrowStartSe = audioSource.clip;
								}
							}
							else
							{
								this.magicCircleStartSe = audioSource.clip;
							}
						}
					}
				}
			}
		}
		this.magicCircleObj = this.CreateMagicCircle();
		if (this.magicCircleObj != null)
		{
			this.magicCircleCtrl = this.magicCircleObj.GetComponent<AdditiveController>();
			// Starts invisible; the fade-in phase in Update raises the alpha.
			this.magicCircleCtrl.SetAlpha(0f);
		}
		if (this.additiveMagicCirclePfb != null)
		{
			this.additiveMagicCircleObj = UnityEngine.Object.Instantiate<GameObject>(this.additiveMagicCirclePfb);
			if (this.additiveMagicCircleObj != null)
			{
				GameUtility.ChangeLayersRecursively(this.additiveMagicCircleObj, "Game");
				Transform transform = this.additiveMagicCircleObj.transform;
				transform.SetParent(base.gameObject.transform);
				transform.localPosition = new Vector3(0f, 0f, basePosZ);
				transform.localRotation = Quaternion.identity;
				transform.localScale = new Vector3(magicCircleScaleFadein, magicCircleScaleFadein, 1f);
				this.additiveMagicCircleSprite = this.additiveMagicCircleObj.GetComponent<tk2dSprite>();
				if (this.additiveMagicCircleSprite != null)
				{
					this.additiveMagicCircleSprite.SetSprite(this.spriteCollectionData, "MagicCircle_Additive");
					this.additiveMagicCircleSprite.color = Color.white;
				}
				// Kept hidden until the additive phase in Update activates it.
				this.additiveMagicCircleObj.SetActive(false);
			}
		}
	}

	private void DestroyMagicCircle()
	{
		if (this.magicCircleObj != null)
		{
			GameFactory.Instance.DestroySpriteEffect(this.magicCircleObj, SpriteEffectType.Co013SkillArrow);
			this.magicCircleObj = null;
		}
		this.magicCircleCtrl = null;
	}

	private void DestroyAdditiveMagicCircle()
	{
		if (this.additiveMagicCircleObj != null)
		{
			UnityEngine.Object.Destroy(this.additiveMagicCircleObj);
			this.additiveMagicCircleObj = null;
		}
	}

	/// <summary>
	/// Each step checks for null first, so a second call does nothing more than reset arrowCount.
	/// </summary>
	private void DestroyObjects()
	{
		this.DestroyMagicCircle();
		this.DestroyAdditiveMagicCircle();
		this.arrowCount = 0;
		if (this.skillObj != null)
		{
			this.spriteCollectionData = null;
			UnitFactory.Instance.DestroySkillObject(this.assetId, this.skillObj);
			this.skillObj = null;
		}
	}

	private AdditiveController SetupSprite(GameObject obj, SkillArrowEmitter.ObjType type, Color color)
	{
		string name = string.Empty;
		if (type == SkillArrowEmitter.ObjType.MagicCircle)
		{
			name = "MagicCircle";
		}
		else
		{
			name = "Arrow";
		}
		AdditiveController additiveController = obj.GetComponent<AdditiveController>();
		additiveController.Setup(this.spriteCollectionData, name, color, 0.5f, 1f);
		return additiveController;
	}

	/// <summary>
	/// Resets the per-run state and starts the timeline; _targetUnits must not be null, since its
	/// Count is read. screenTopY is half the scaled height minus the top margin: height 1136 with
	/// margin 40 gives 528, so arrows start 200 above it at 728. Without a camera, 750 is used.
	/// </summary>
	public void StartEffect(int _assetId, List<UnitController> _targetUnits, tk2dCustomCamera _camera)
	{
		base.gameObject.SetActive(true);
		this.targetUnits = _targetUnits;
		this.hitUnitIndices.Clear();
		for (int i = 0; i < this.targetUnits.Count; i++)
		{
			this.hitUnitIndices.Add(i);
		}
		this.hitUnitIndices.Shuffle<int>();
		this.hitIndex = 0;
		if (_camera != null)
		{
			Vector2 scaledResolution = _camera.ScaledResolution;
			float scaledMarginTop = GameManager.Instance.GetScaledMarginTop();
			this.screenTopY = scaledResolution.y * 0.5f - scaledMarginTop;
		}
		else
		{
			this.screenTopY = MAX_SCREEN_TOP_Y;
		}
		this.arrowCount = 0;
		this.arrowStartPos = new Vector3(0f, this.screenTopY + 200f, basePosZ);
		this.assetId = _assetId;
		this.CreateObjects();
		this.effectTime = 0f;
		this.isLightEffectCreated = false;
		this.isEnd = false;
		if (this.magicCircleStartSe != null)
		{
			SoundManager.Instance.PlayOneShot(this.magicCircleStartSe, 1f);
		}
	}

	/// <summary>
	/// Ends the run at once. Clearing the clips means a move sound already scheduled through Invoke
	/// plays nothing, and isEnd stops it from scheduling another.
	/// </summary>
	public void StopEffect()
	{
		this.isEnd = true;
		this.magicCircleStartSe = null;
		this.arrowStartSe = null;
		this.arrowMoveSe = null;
		this.DestroyObjects();
		this.hitUnitIndices.Clear();
		this.targetUnits = null;
		base.gameObject.SetActive(false);
	}

	private void ReservePlayArrowMoveSe()
	{
		base.Invoke("PlayArrowMoveSe", UnityEngine.Random.Range(arrowMoveSeIntervalMin, arrowMoveSeIntervalMax));
	}

	private void PlayArrowMoveSe()
	{
		if (this.arrowMoveSe != null)
		{
			SoundManager.Instance.PlayOneShot(this.arrowMoveSe, 1f);
		}
		// Reschedules itself until all 120 arrows exist or the effect has ended.
		if (this.arrowCount < arrowNumMax && !this.isEnd)
		{
			this.ReservePlayArrowMoveSe();
		}
	}

	private const float MAX_SCREEN_TOP_Y = 750f;

	private int assetId;

	private GameObject skillObj;

	private tk2dSpriteCollectionData spriteCollectionData;

	private AudioClip magicCircleStartSe;

	private AudioClip arrowStartSe;

	private AudioClip arrowMoveSe;

	private GameObject magicCircleObj;

	private AdditiveController magicCircleCtrl;

	[SerializeField]
	private GameObject additiveMagicCirclePfb;

	private GameObject additiveMagicCircleObj;

	private tk2dSprite additiveMagicCircleSprite;

	private readonly Color magicCircleColor = new Color(1f, 0.30980393f, 1f, 1f);

	private int arrowCount;

	private Vector3 arrowStartPos = Vector3.zero;

	private float screenTopY = 750f;

	private const float arrowMoveSeIntervalMin = 0.05f;

	private const float arrowMoveSeIntervalMax = 0.1f;

	private const float magicCircleFadeinAlpha = 1f;

	private const float magicCircleFadeinEndTime = 0.33333334f;

	private const float magicCircleAdditiveEndTime = 0.76666665f;

	private const float magicCircleRiseEndTime = 1.1f;

	private const float magicCircleRisePosX = 100f;

	private const float magicCircleRisePosY = 800f;

	private const float magicCircleScaleStart = 1.23f;

	private const float magicCircleScaleFadein = 1.3f;

	private const float magicCircleScaleFadeout = 5f;

	private const float arrowStartTime = 1.1f;

	private const float arrowEndTime = 2.1f;

	private const int arrowNumMax = 120;

	private const float arrowDegreeRange = 45f;

	private const float arrowDistMin = 1600f;

	private const float arrowDistMax = 2400f;

	private const float arrowScaleMin = 0.5f;

	private const float arrowScaleMax = 3f;

	private const float arrowHitTimeMin = 0.2f;

	private const float arrowHitTimeMax = 0.4f;

	private const float arrowScaleTime1 = 0.1f;

	private const float arrowScaleTime2 = 0.2f;

	private const float arrowFadeoutTime = 0.3f;

	private const float effectEndTime = 2.5f;

	private const float basePosZ = -62f;

	private List<UnitController> targetUnits;

	/// <summary>
	/// Indices into targetUnits in shuffled order; hitIndex is the next one to aim at.
	/// </summary>
	private List<int> hitUnitIndices = new List<int>(4);

	private int hitIndex;

	private float effectTime;

	private bool isLightEffectCreated;

	/// <summary>
	/// Starts true, so Update does nothing until StartEffect runs.
	/// </summary>
	private bool isEnd = true;

	public enum ObjType
	{
		MagicCircle,
		Arrow
	}
}
