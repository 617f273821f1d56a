/*
 * Animates one meteor gimmick from launch to removal. Setup picks a sprite and effect scale, sets
 * a jittered target near a field cell, places the meteor DistEmit away along roughly 45 or 135
 * degrees, and schedules StartAnimation after the given delay. From then on Update runs whichever
 * step updateAction holds, in the order ShootAnimation, AfterGlow, ToDestroyFade, and the object
 * then destroys itself. On impact the action callback fires unless the target cell blocks meteors
 * for the unit's side; in that case barrier, sleep-removal and skill-turn effects run instead. The
 * shared GimmickAreaInfo records which units have been hit.
 */
using System;
using UnityEngine;

public class GimmickMeteoController : GimmickBehaviour
{
	/// <summary>
	/// Distance from the impact point back to the spawn point, in the same units as the field
	/// positions.
	/// </summary>
	private static readonly float DistEmit = 1250f;

	private static readonly float HideAnimTime = 0.1f;

	private static readonly float ArrowZ = -17f;

	/// <summary>
	/// Written to a large unit's abilityMeteoInvalidEfcTimer; shots after the first replay the
	/// invalid effect on that unit only when the timer reads zero.
	/// </summary>
	private static readonly float BossEfcWait = 0.5f;

	public GameObject objMeteo;

	private tk2dSprite spMeteo;

	public GameObject objEfc;

	private tk2dSprite spEfc;

	private static readonly string[] sprNameMeteo = new string[]
	{
		"meteo01",
		"meteo02",
		"meteo03"
	};

	private static readonly float[] scaleMeteo = new float[]
	{
		1f,
		0.85f,
		0.72f
	};

	/// <summary>
	/// Each row is a sequence of meteor types indexed by shootIndex (0 to 4), so consecutive shots
	/// cycle through the three looks; row 1 with shootIndex 1 gives type 2, which is "meteo03" at
	/// scale 0.72.
	/// </summary>
	private static readonly int[,] meteoTbl = new int[,]
	{
		{
			0,
			1,
			2,
			0,
			1
		},
		{
			1,
			2,
			0,
			1,
			2
		},
		{
			2,
			0,
			1,
			2,
			0
		}
	};

	/// <summary>
	/// Per-frame step run by Update; null stops all per-frame work.
	/// </summary>
	private Action updateAction;

	private float shootTime;

	private bool isAnimation;

	private float animationTimer;

	private float afterglowTimer;

	private float afterglowTime;

	private float bounds;

	private float rot;

	private GimmickPartsInfo data;

	private Vector3 emitPos = Vector3.zero;

	private Vector3 targetPos = Vector3.zero;

	private UnitController pTgtUnit;

	public AudioClip sndGuardMeteo;

	public AudioClip sndFlyingMeteo;

	public AudioClip sndHitMeteo;

	/// <summary>
	/// Set while a skill-boost sequence is pending; ToDestroyFade will not finish until
	/// SkillBoostWait clears it.
	/// </summary>
	private bool bSkillBoostWait;

	private GimmickAreaInfo pGmkAreaInfo;

	/// <summary>
	/// Setup uses spMeteo and spEfc, so it must run after Awake has fetched them.
	/// </summary>
	private void Awake()
	{
		this.spMeteo = this.objMeteo.GetComponent<tk2dSprite>();
		this.spEfc = this.objEfc.GetComponent<tk2dSprite>();
	}

	public void Setup(GimmickPartsInfo info, float delayTime, Action<GimmickPartsInfo> action, Action<GimmickPartsInfo> finishedAction, UnitController unit, GimmickAreaInfo gmkAreaInfo)
	{
		int angle = 0;
		this.data = info;
		this.pTgtUnit = unit;
		this.pGmkAreaInfo = gmkAreaInfo;
		UnityUtility.Active(this.objMeteo);
		this.spMeteo.color = new Color(1f, 1f, 1f, 1f);
		this.spEfc.color = new Color(1f, 1f, 1f, 1f);
		int tblRow = global::UnityEngine.Random.Range(0, 2);
		int meteoType = GimmickMeteoController.meteoTbl[tblRow, info.shootIndex];
		string spriteName = GimmickMeteoController.sprNameMeteo[meteoType];
		float scale = GimmickMeteoController.scaleMeteo[meteoType];
		this.spMeteo.spriteId = this.spMeteo.GetSpriteIdByName(spriteName);
		// Only the effect sprite is scaled; the meteor sprite changes only its sprite id.
		this.spEfc.scale = Vector3.one * scale;
		// Rows above the field midline launch from 45 degrees and rows below from 135; on the
		// midline odd columns use 45 and even columns 135.
		if (this.data.row < GamePlayManager.F_ROW / 2)
		{
			angle = 45;
		}
		else if (this.data.row > GamePlayManager.F_ROW / 2)
		{
			angle = 135;
		}
		else if (this.data.col % 2 == 1)
		{
			angle = 45;
		}
		else
		{
			angle = 135;
		}
		// Sprite rotation uses the unjittered angle; only the flight direction gets the extra -20
		// to 19 degrees.
		base.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		angle += global::UnityEngine.Random.Range(-20, 20);
		float posX = GamePlayManager.GetFieldPosX(this.data.row);
		float posY = GamePlayManager.GetFieldPosY(this.data.col);
		posX += global::UnityEngine.Random.Range(-40f, 40f);
		posY += global::UnityEngine.Random.Range(-40f, 40f);
		this.targetPos = new Vector3(posX + global::UnityEngine.Random.Range(-20, 20), posY + global::UnityEngine.Random.Range(-20, 20), GimmickMeteoController.ArrowZ);
		// The spawn point is the target pushed DistEmit along the angle; at exactly 45 degrees
		// that is about +884 in both x and y, and at 135 about -884 in x and +884 in y.
		this.emitPos = new Vector3(this.targetPos.x + Mathf.Cos(0.0174532924f * angle) * GimmickMeteoController.DistEmit, this.targetPos.y + Mathf.Sin(0.0174532924f * angle) * GimmickMeteoController.DistEmit, GimmickMeteoController.ArrowZ);
		base.transform.localPosition = this.emitPos;
		// Flight lasts 0.5 to 0.565 seconds, so meteors launched together land at slightly
		// different times.
		this.shootTime = global::UnityEngine.Random.Range(0.5f, 0.565f);
		this.afterglowTime = global::UnityEngine.Random.Range(0.1f, 0.1f);
		this.finishCallback = finishedAction;
		this.actionCallback = action;
		// The meteor waits at emitPos until StartAnimation runs after delayTime.
		base.Invoke("StartAnimation", delayTime);
	}

	private void StartAnimation()
	{
		this.isAnimation = true;
		this.animationTimer = 0f;
		this.updateAction = new Action(this.ShootAnimation);
		base.Invoke("playFlyingMeteoSE", 0.3f);
	}

	private void Update()
	{
		if (this.updateAction != null)
		{
			this.updateAction();
		}
	}

	private void ShootAnimation()
	{
		if (!this.isAnimation)
		{
			return;
		}
		this.animationTimer += global::UnityEngine.Time.deltaTime;
		if (this.animationTimer < this.shootTime)
		{
			// t runs from 0 toward 1; 0.25 s into a 0.5 s flight puts the meteor halfway along the
			// line.
			float t = this.animationTimer / this.shootTime;
			base.transform.localPosition = Vector3.Lerp(this.emitPos, this.targetPos, t);
		}
		else
		{
			if (this.actionCallback != null && !this.IsMeteoInvalid())
			{
				this.actionCallback(this.data);
			}
			this.spMeteo.color = new Color(1f, 1f, 1f, 1f);
			// Snaps to the exact target, because the last interpolated frame usually stops short
			// of it.
			base.transform.localPosition = this.targetPos;
			this.animationTimer = 0f;
			this.isAnimation = false;
			this.afterglowTimer = 0f;
			this.updateAction = new Action(this.AfterGlow);
			if (this.pTgtUnit != null && this.IsMeteoInvalid())
			{
				// Only the first shot shows the barrier or large-unit effect, clears sleep and
				// schedules the skill boost; later shots only refresh the large-unit effect.
				if (this.data.shootIndex == 0)
				{
					if (UnityUtility.isLarge(this.pTgtUnit.Size))
					{
						// AddHitUnitId runs after this check, so a large unit skips the effect
						// here only if an earlier meteor already hit it.
						if (!this.pGmkAreaInfo.IsHitUnitId(this.pTgtUnit.Id))
						{
							this.pTgtUnit.StartAbilityMeteoInvalidEffect();
							this.pTgtUnit.abilityMeteoInvalidEfcTimer = GimmickMeteoController.BossEfcWait;
						}
					}
					else
					{
						GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.AbilityBarrier);
						// The barrier is placed at the cell position instead of the jittered
						// target, and targetPos is overwritten with that position.
						this.targetPos = UnitRootController.PosToVec3(this.data.col, this.data.row);
						effectObj.transform.localPosition = new Vector3(this.targetPos.x, this.targetPos.y, UnitController.layer1);
						EffectController effect = effectObj.GetComponent<EffectController>();
						effect.Play();
					}
					if (this.pTgtUnit.IsSleep)
					{
						this.pTgtUnit.SetSleepRemoveFlag(true);
					}
					this.bSkillBoostWait = true;
					// StartSkillBoost runs 0.6 s later and clears the wait 0.9 s after that,
					// holding destruction about 1.5 s after impact.
					base.Invoke("StartSkillBoost", 0.6f);
				}
				else if (UnityUtility.isLarge(this.pTgtUnit.Size) && this.pTgtUnit.abilityMeteoInvalidEfcTimer == 0f)
				{
					this.pTgtUnit.StartAbilityMeteoInvalidEffect();
					this.pTgtUnit.abilityMeteoInvalidEfcTimer = GimmickMeteoController.BossEfcWait;
				}
			}
			else
			{
				GameObject hitEffectObj = GameFactory.Instance.CreateEffect(GameEffect.GimmikHit);
				hitEffectObj.transform.localPosition = new Vector3(this.targetPos.x, this.targetPos.y, UnitController.layer1);
				EffectController hitEffect = hitEffectObj.GetComponent<EffectController>();
				hitEffect.Play();
				this.playHitMeteoSE();
			}
			if (this.pTgtUnit != null)
			{
				this.pGmkAreaInfo.AddHitUnitId(this.pTgtUnit.Id);
			}
		}
	}

	private void AfterGlow()
	{
		this.afterglowTimer += global::UnityEngine.Time.deltaTime;
		if (this.afterglowTimer >= this.afterglowTime)
		{
			this.updateAction = new Action(this.ToDestroyFade);
			this.animationTimer = 0f;
		}
	}

	private void ToDestroyFade()
	{
		this.animationTimer += global::UnityEngine.Time.deltaTime;
		if (this.animationTimer < GimmickMeteoController.HideAnimTime)
		{
			float alpha = this.animationTimer / GimmickMeteoController.HideAnimTime;
			this.spMeteo.color = new Color(1f, 1f, 1f, 1f - alpha);
			this.spEfc.color = new Color(1f, 1f, 1f, 1f - alpha);
		}
		else
		{
			// The fade is done, but a pending skill boost keeps the object alive; this branch is
			// retried each frame until the flag clears.
			if (this.bSkillBoostWait)
			{
				return;
			}
			if (this.finishCallback != null)
			{
				this.finishCallback(this.data);
			}
			this.updateAction = null;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void StartSkillBoost()
	{
		if (this.pTgtUnit != null)
		{
			// Every target unit gets AddSkillTurn(-1, true), but the SkillTurnInc2 effect appears
			// only on units that are not large.
			this.pTgtUnit.AddSkillTurn(-1, true);
			if (!UnityUtility.isLarge(this.pTgtUnit.Size))
			{
				GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.SkillTurnInc2);
				this.targetPos = UnitRootController.PosToVec3(this.data.col, this.data.row);
				effectObj.transform.localPosition = new Vector3(this.targetPos.x, this.targetPos.y, UnitController.layer1);
				EffectController effect = effectObj.GetComponent<EffectController>();
				effect.Play();
			}
		}
		base.Invoke("SkillBoostWait", 0.9f);
	}

	private void SkillBoostWait()
	{
		this.bSkillBoostWait = false;
	}

	/// <summary>
	/// This returns false when the cell is not found or there is no target unit.
	/// </summary>
	private bool IsMeteoInvalid()
	{
		// Player units check MeteoInvalid_PL and enemy units check MeteoInvalid_EN on the target
		// cell; a unit with any other stand is never invalid.
		GimmickAreaInfo.tCell tCell = new GimmickAreaInfo.tCell();
		bool inArea = this.pGmkAreaInfo.GetCell(this.data.col, this.data.row, ref tCell);
		if (inArea && this.pTgtUnit != null)
		{
			if (this.pTgtUnit.Stand == GameUtility.UnitStand.Player && tCell.IsFlag(GimmickAreaInfo.eFLAG.MeteoInvalid_PL))
			{
				return true;
			}
			if (this.pTgtUnit.Stand == GameUtility.UnitStand.Enemy && tCell.IsFlag(GimmickAreaInfo.eFLAG.MeteoInvalid_EN))
			{
				return true;
			}
		}
		return false;
	}

	private void playFlyingMeteoSE()
	{
		// Skipped once the area holds METEO_SND_SWITCH_NUM or more gimmicks.
		if (this.sndFlyingMeteo != null && this.pGmkAreaInfo != null && this.pGmkAreaInfo.GetGimmickNum() < GimmickController.METEO_SND_SWITCH_NUM)
		{
			SoundManager.Instance.PlayOneShot(this.sndFlyingMeteo);
		}
	}

	private void playHitMeteoSE()
	{
		if (this.sndHitMeteo != null && this.pGmkAreaInfo != null && this.pGmkAreaInfo.GetGimmickNum() < GimmickController.METEO_SND_SWITCH_NUM)
		{
			SoundManager.Instance.PlayOneShot(this.sndHitMeteo);
		}
	}
}
