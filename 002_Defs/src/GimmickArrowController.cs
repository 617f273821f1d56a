/*
 * Animates one arrow falling on a field cell and reports it through two callbacks. Setup places
 * the arrow off to one side of a jittered target and schedules StartAnimation. Update then runs
 * whichever step MyUpdateCall holds: ShootAnimation flies to the target and lands, AfterGlow
 * wobbles the stuck arrow, and ToDestroyFade fades it, calls the finish callback and destroys the
 * object. When the cell blocks meteo for the target unit's side, the action callback is skipped
 * and the arrow fades at once; on the first shot a delayed skill boost also holds back destruction
 * until SkillBoostWait.
 */
using System;
using UnityEngine;

public class GimmickArrowController : GimmickBehaviour
{
	private Action MyUpdateCall;

	private static readonly float DistEmit = 1250f;

	private static readonly float HideAnimTime = 0.32f;

	public GameObject objArrow;

	private tk2dSprite spArrow;

	private float shootTime;

	private bool isAnimation;

	private float animationTimer;

	private float afterglowTimer;

	private float afterglowTime;

	private static readonly float ArrowZ = -17f;

	private Vector3 emitPos = Vector3.zero;

	private Vector3 targetPos = Vector3.zero;

	private float bounds;

	private float rot;

	private GimmickPartsInfo data;

	private UnitController pTgtUnit;

	public AudioClip sndGuardMeteo;

	private static readonly float BossEfcWait = 0.5f;

	private bool bSkillBoostWait;

	private GimmickAreaInfo pGmkAreaInfo;

	private float fHideAnimTimeWork = GimmickArrowController.HideAnimTime;

	private void Awake()
	{
		this.spArrow = this.objArrow.GetComponent<tk2dSprite>();
	}

	public void Setup(GimmickPartsInfo info, float delayTime, Action<GimmickPartsInfo> action, Action<GimmickPartsInfo> finishedAction, UnitController unit, GimmickAreaInfo gmkAreaInfo)
	{
		int angle = 0;
		this.data = info;
		this.pTgtUnit = unit;
		this.pGmkAreaInfo = gmkAreaInfo;
		UnityUtility.Active(this.objArrow);
		this.spArrow.color = new Color(1f, 1f, 1f, 1f);
		this.spArrow.spriteId = this.spArrow.GetSpriteIdByName("arrow01");
		// The direction is 45 or 135 degrees with equal chance, shifted by an integer from -20 to
		// 19. The emit point lies 1250 units from the target along it, and the sprite turns by
		// angle + 180 to face the target; angle 45 puts it about 884 units right of and above the
		// target.
		angle = ((UnityEngine.Random.Range(0, 100) % 2 != 0) ? 135 : 45);
		angle += UnityEngine.Random.Range(-20, 20);
		float fieldPosX = GamePlayManager.GetFieldPosX(this.data.row);
		float fieldPosY = GamePlayManager.GetFieldPosY(this.data.col);
		this.targetPos = new Vector3(fieldPosX + UnityEngine.Random.Range(-20, 20), fieldPosY + UnityEngine.Random.Range(-20, 20), GimmickArrowController.ArrowZ);
		this.emitPos = new Vector3(this.targetPos.x + Mathf.Cos(0.017453292f * angle) * GimmickArrowController.DistEmit, this.targetPos.y + Mathf.Sin(0.017453292f * angle) * GimmickArrowController.DistEmit, GimmickArrowController.ArrowZ);
		base.transform.localPosition = this.emitPos;
		this.rot = angle + 180;
		base.transform.localRotation = Quaternion.Euler(0f, 0f, this.rot);
		this.shootTime = UnityEngine.Random.Range(0.185f, 0.25f);
		this.afterglowTime = UnityEngine.Random.Range(0.8f, 1f);
		this.finishCallback = finishedAction;
		this.actionCallback = action;
		// Nothing moves until StartAnimation runs after delayTime, because MyUpdateCall is still
		// null.
		base.Invoke("StartAnimation", delayTime);
	}

	private void StartAnimation()
	{
		this.isAnimation = true;
		this.animationTimer = 0f;
		this.MyUpdateCall = new Action(this.ShootAnimation);
	}

	private void Update()
	{
		if (this.MyUpdateCall != null)
		{
			this.MyUpdateCall();
		}
	}

	private void ShootAnimation()
	{
		if (!this.isAnimation)
		{
			return;
		}
		this.animationTimer += Time.deltaTime;
		if (this.animationTimer < this.shootTime)
		{
			float t = this.animationTimer / this.shootTime;
			base.transform.localPosition = Vector3.Lerp(this.emitPos, this.targetPos, t);
		}
		else
		{
			// On landing, the action callback fires only where the cell does not block meteo for
			// the target's side.
			if (this.actionCallback != null && !this.IsMeteoInvalid())
			{
				this.actionCallback(this.data);
			}
			this.spArrow.color = new Color(1f, 1f, 1f, 1f);
			this.spArrow.spriteId = this.spArrow.GetSpriteIdByName("arrow02");
			base.transform.localPosition = this.targetPos;
			// The landing tilt is 7 to 10 degrees either way, and AfterGlow decays it.
			if (UnityEngine.Random.Range(0, 100) > 50)
			{
				this.bounds = UnityEngine.Random.Range(-11, -7);
				base.transform.localRotation = Quaternion.Euler(0f, 0f, this.rot + this.bounds);
			}
			else
			{
				this.bounds = UnityEngine.Random.Range(7, 11);
				base.transform.localRotation = Quaternion.Euler(0f, 0f, this.rot + this.bounds);
			}
			this.animationTimer = 0f;
			this.isAnimation = false;
			this.afterglowTimer = 0f;
			this.MyUpdateCall = new Action(this.AfterGlow);
			// On a blocked cell the afterglow is replaced by a 0.1 s fade.
			if (null != this.pTgtUnit && this.IsMeteoInvalid())
			{
				// Only the first shot shows the block effect, clears sleep and schedules the skill
				// boost. A large unit gets its effect once per area, tracked by hit unit ids;
				// later shots restart it only when its effect timer is 0.
				if (this.data.shootIndex == 0)
				{
					if (UnityUtility.isLarge(this.pTgtUnit.Size))
					{
						if (!this.pGmkAreaInfo.IsHitUnitId(this.pTgtUnit.Id))
						{
							this.pTgtUnit.StartAbilityMeteoInvalidEffect();
							this.pTgtUnit.abilityMeteoInvalidEfcTimer = GimmickArrowController.BossEfcWait;
						}
					}
					else
					{
						GameObject effectObj = GameFactory.Instance.CreateEffect(GameEffect.AbilityBarrier);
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
					base.Invoke("StartSkillBoost", 0.6f);
				}
				else if (UnityUtility.isLarge(this.pTgtUnit.Size) && this.pTgtUnit.abilityMeteoInvalidEfcTimer == 0f)
				{
					this.pTgtUnit.StartAbilityMeteoInvalidEffect();
					this.pTgtUnit.abilityMeteoInvalidEfcTimer = GimmickArrowController.BossEfcWait;
				}
				this.MyUpdateCall = new Action(this.ToDestroyFade);
				this.fHideAnimTimeWork = 0.1f;
			}
			// The unit is recorded after the checks above, so the first shot on a large unit still
			// finds it unhit.
			if (null != this.pTgtUnit)
			{
				this.pGmkAreaInfo.AddHitUnitId(this.pTgtUnit.Id);
			}
		}
	}

	private void AfterGlow()
	{
		this.afterglowTimer += Time.deltaTime;
		if (this.afterglowTimer >= this.afterglowTime)
		{
			this.MyUpdateCall = new Action(this.ToDestroyFade);
			this.animationTimer = 0f;
		}
		// Each frame flips the tilt's sign and shrinks it by 1, e.g. -9, 8, -7, 6 and so on down
		// to 0, where it stays.
		if (this.bounds < 0f)
		{
			this.bounds = -(this.bounds + 1f);
		}
		else if (this.bounds > 0f)
		{
			this.bounds = -(this.bounds - 1f);
		}
		base.transform.localRotation = Quaternion.Euler(0f, 0f, this.rot + this.bounds);
	}

	private void ToDestroyFade()
	{
		this.animationTimer += Time.deltaTime;
		if (this.animationTimer < this.fHideAnimTimeWork)
		{
			float fade = this.animationTimer / this.fHideAnimTimeWork;
			this.spArrow.color = new Color(1f, 1f, 1f, 1f - fade);
		}
		else
		{
			// Waits while a skill boost is pending, so the object outlives the 0.6 s and 0.9 s
			// delays before the finish callback fires.
			if (this.bSkillBoostWait)
			{
				return;
			}
			if (this.finishCallback != null)
			{
				this.finishCallback(this.data);
			}
			this.MyUpdateCall = null;
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void StartSkillBoost()
	{
		if (null != this.pTgtUnit)
		{
			// Applies AddSkillTurn(-1, true) to the target; only units that are not large get a
			// visible effect at the cell.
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

	private bool IsMeteoInvalid()
	{
		GimmickAreaInfo.tCell tCell = default(GimmickAreaInfo.tCell);
		// A cell outside the area, or a missing target unit, never blocks; otherwise the flag for
		// the unit's side decides.
		bool inArea = this.pGmkAreaInfo.GetCell(this.data.col, this.data.row, ref tCell);
		if (inArea && null != this.pTgtUnit)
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
}
