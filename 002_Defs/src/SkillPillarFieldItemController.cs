/*
 * Runs a field crystal with a shadow and up to five orbiting bits through a small state machine
 * driven from Update. Show either plays a creation effect and enters Create, or goes straight to
 * Idle. Idle and Act make the crystal bob, SetColor enters Act after a delay to flash an attribute
 * tint, and Hide either enters Destroy or hides at once. The current effect object is held in
 * effObj, and several phases wait for it to finish. StartIdle activates bits from a start-time
 * table, and most phases copy the crystal color to the active bits.
 */
using System.Collections;
using UnityEngine;

public class SkillPillarFieldItemController : AwakenFieldItemController
{
	public GameObject shadowObj;

	private static int[] st_spriteIds = new int[] {
		-1,
		-1,
		-1,
	};

	private static readonly float st_crystalPosZ                = -1f;
	private static readonly float st_effectPosZ                 = -17f;
	private static readonly float st_crystalPosY                = 40f;
	private static readonly float st_crystalCreateStartPosY     = 30f;
	private static readonly float st_crystalCreateMiddlePosY    = 50f;
	private static readonly float st_crystalCreateStartScale    = 0.7f;
	private static readonly float st_crystalCreateMiddleScale   = 1f;
	private static readonly float st_shadowSmallScale           = 0.5f;
	private static readonly float st_createTimeMiddle           = 0.4f;
	private static readonly float st_createTimeEnd              = 0.8f;
	private static readonly float st_actChangeColorTimeStart    = 0.1f;
	private static readonly float st_actChangeColorTimeEnd      = 0.4f;
	public  static readonly float st_actDelayTime               = 0.6f;
	private static readonly float st_destroyTimeFadeout         = 0.2f;
	private static readonly float st_destroyTimeEnd             = 0.5f;
	private static readonly float st_destroyEffectPosZ          = -30f;

	private enum SpriteType : int
	{
		Player,
		Enemy,
		Gray,

		Num,
	}
	/// <summary>
	/// Built on first use by GetBitStartTime and shared by all instances.
	/// </summary>
	private static float[,] bitStartTimes = null;

	private float           overallScale = 1f;
	private float           overallAlpha = 1f;

	private tk2dSprite      shadow;
	private Color           colorAbs;

	private enum AnimationType : int
	{
		Idle,
		Create,
		Act,
		StartSkill,
		Destroy,
		End,
	}
	private AnimationType   animationType;
	private float           animationTimer;
	private float           flyingRate;
	private float           flyingDir = 1f;
	private float           flyingLength = 8f;

	private bool            isCreateDestroyEffect = true;

	private System.Action   whenEnd;

	private GameObject      effObj;

	[SerializeField]
	private SkillPillarBitController[] bitCtrls;

	public bool IsCreateDestroyEffect
	{
		set { isCreateDestroyEffect = value; }
	}

	private bool IsEffectEnd
	{
		get
		{
			if (effObj == null)
			{
				return true;
			}
			// A deactivated effect counts as finished and its reference is dropped, so later
			// checks return true without touching it.
			if (!effObj.activeSelf)
			{
				effObj = null;
				return true;
			}
			return false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (this.shadowObj != null)
		{
			this.shadow = this.shadowObj.GetComponent<tk2dSprite>();
		}
		// Bits left active in the scene are reset and hidden until StartIdle sets them up.
		this.ResetBits();
	}

	protected override void Update()
	{
		base.Update();
		// The timer holds while paused, so each phase resumes where it stopped.
		this.animationTimer += (this.isPause ? 0.0f : Time.deltaTime);
		switch (this.animationType)
		{
		case AnimationType.Create:
			// During the first 0.4 s the crystal rises from y 30 to 50, grows from 0.7 to 1 and
			// fades in. At 0.2 s it is at y 40, scale 0.85, half alpha.
			if (this.animationTimer < SkillPillarFieldItemController.st_createTimeMiddle)
			{
				float rate = this.animationTimer / SkillPillarFieldItemController.st_createTimeMiddle;

				float pos = Mathf.Lerp(
					SkillPillarFieldItemController.st_crystalCreateStartPosY,
					SkillPillarFieldItemController.st_crystalCreateMiddlePosY,
					rate);
				this.iconObj.transform.localPosition = new Vector3(0f, pos, SkillPillarFieldItemController.st_crystalPosZ);

				float scale = Mathf.Lerp(
					SkillPillarFieldItemController.st_crystalCreateStartScale,
					SkillPillarFieldItemController.st_crystalCreateMiddleScale,
					rate);
				this.iconObj.transform.localScale = new Vector3(scale, scale, 1f);

				this.icon.color = new Color(1f, 1f, 1f, rate * this.overallAlpha);
			}
			else if (this.animationTimer < SkillPillarFieldItemController.st_createTimeEnd)
			{
				// From 0.4 to 0.8 s it settles back to y 40 while the shadow grows from 0.5 to 1
				// and fades in. At 0.6 s the rate is 0.5, which gives y 45 and shadow scale 0.75.
				float rate = (this.animationTimer - SkillPillarFieldItemController.st_createTimeMiddle) / (SkillPillarFieldItemController.st_createTimeEnd - SkillPillarFieldItemController.st_createTimeMiddle);

				float pos = Mathf.Lerp(
					SkillPillarFieldItemController.st_crystalCreateMiddlePosY,
					SkillPillarFieldItemController.st_crystalPosY,
					rate);
				this.iconObj.transform.localPosition = new Vector3(0f, pos, SkillPillarFieldItemController.st_crystalPosZ);

				this.iconObj.transform.localScale = new Vector3(
					SkillPillarFieldItemController.st_crystalCreateMiddleScale,
					SkillPillarFieldItemController.st_crystalCreateMiddleScale,
					1f);

				this.icon.color = new Color(1f, 1f, 1f, this.overallAlpha);

				float scaleY = Mathf.Lerp(
					SkillPillarFieldItemController.st_shadowSmallScale,
					1f,
					rate);
				this.shadowObj.transform.localScale = new Vector3(scaleY, scaleY, 1f);

				this.shadow.color = new Color(1f, 1f, 1f, rate * this.overallAlpha);
			}
			else
			{
				this.iconObj.transform.localPosition = new Vector3(0f, SkillPillarFieldItemController.st_crystalPosY, SkillPillarFieldItemController.st_crystalPosZ);

				this.iconObj.transform.localScale = new Vector3(
					SkillPillarFieldItemController.st_crystalCreateMiddleScale,
					SkillPillarFieldItemController.st_crystalCreateMiddleScale,
					1f);

				this.icon.color = new Color(1f, 1f, 1f, this.overallAlpha);

				this.shadowObj.transform.localScale = Vector3.one;
				this.shadow.color = new Color(1f, 1f, 1f, this.overallAlpha);

				// The final pose is held each frame until the creation effect ends, and only then
				// do the bits start.
				if (this.IsEffectEnd)
				{
					this.StartIdle();
				}
			}
			break;
		case AnimationType.Act:
			if (!this.IsEffectEnd)
			{
				// While the hit effect lives, the gray sprite tinted with the attribute color
				// shows from 0.1 to 0.4 s, and the normal white sprite shows before and after.
				if (this.animationTimer >= SkillPillarFieldItemController.st_actChangeColorTimeStart &&
					this.animationTimer < SkillPillarFieldItemController.st_actChangeColorTimeEnd)
				{
					this.SetSprite(SpriteType.Gray);
					this.icon.color = new Color(this.colorAbs.r, this.colorAbs.g, this.colorAbs.b, this.overallAlpha);
				}
				else
				{
					this.SetSprite((this.Stand == 0) ? SpriteType.Player : SpriteType.Enemy);
					this.icon.color = new Color(1, 1, 1, this.overallAlpha);
				}
			}
			else
			{
				this.SetSprite((this.Stand == 0) ? SpriteType.Player : SpriteType.Enemy);
				this.icon.color = new Color(1, 1, 1, this.overallAlpha);
				this.animationType = AnimationType.Idle;
			}
			this.SetColorBits(icon.color);
			break;
		case AnimationType.Destroy:
			if (this.animationTimer < SkillPillarFieldItemController.st_destroyTimeFadeout)
			{
				// Called every frame, but its flag lets it spawn the destroy effect only once per
				// Show.
				this.CreateDestroyEffect();

				// Fades over 0.2 s; at 0.1 s alpha is half of overallAlpha.
				float alpha = 1f - this.animationTimer / SkillPillarFieldItemController.st_destroyTimeFadeout;

				var color = new Color(1f, 1f, 1f, alpha * this.overallAlpha);
				this.icon.color = color;
				this.shadow.color = color;
				this.SetColorBits(color);
			}
			else
			{
				this.CreateDestroyEffect();

				// Alpha is zeroed once after the fade. The phase then waits for the effect to end
				// or for 0.5 s, whichever comes first.
				if (this.icon.color.a > 0f)
				{
					var color = new Color(1f, 1f, 1f, 0f);
					this.icon.color = color;
					this.shadow.color = color;
					this.SetColorBits(color);
				}
				if (this.IsEffectEnd || this.animationTimer > SkillPillarFieldItemController.st_destroyTimeEnd)
				{
					// End has no case, so Update leaves the crystal alone after this.
					this.animationType = AnimationType.End;
					this.HideExec();
				}
			}
			break;
		// Idle rewrites the color every frame, which is how a new overallAlpha takes effect.
		case AnimationType.Idle:
		{
			var color = new Color(1f, 1f, 1f, this.overallAlpha);
			this.icon.color = color;
			this.shadow.color = color;
			this.SetColorBits(color);
			break;
		}
		}
		// Flying animation.
		if (!this.isPause)
		{
			if (this.animationType == AnimationType.Idle || this.animationType == AnimationType.Act)
			{
				float speed = 0.25f;
				// The bob has a 4 s period, at 90 degrees per second of flyingRate. At 1 s the
				// sine is 1, putting the crystal at y 48 and the shadow at 0.8 width, so y stays
				// between 32 and 48.
				float value = Mathf.Sin(this.flyingRate * 360.0f * speed * Mathf.Deg2Rad * this.flyingDir);
				float posY = SkillPillarFieldItemController.st_crystalPosY + value * this.flyingLength;
				this.iconObj.transform.localPosition = new Vector3(0f, posY, SkillPillarFieldItemController.st_crystalPosZ);
				if (!this.IsEffectEnd)
				{
					this.effObj.transform.localPosition = new Vector3(0f, posY, SkillPillarFieldItemController.st_effectPosZ);
				}
				this.shadowObj.transform.localScale = new Vector3(1f - value * 0.2f, 1f, 1f);
				this.flyingRate += Time.deltaTime;
			}
		}
	}

	public override void SetSprite(FieldItemAim aim, int stand)
	{
		// Aim is ignored and nothing happens without an icon. Stand 0 picks the player sprite and
		// any other value picks the enemy sprite.
		if (this.icon == null)
		{
			return;
		}
		this.SetSprite((stand == 0) ? SpriteType.Player : SpriteType.Enemy);
	}

	private void SetSprite(SpriteType type)
	{
		int typeIndex = (int)type;
		// Shared cache of three ids indexed by sprite type, filled on the first lookup of
		// crystal01 to crystal03.
		int spriteId = SkillPillarFieldItemController.st_spriteIds[typeIndex];
		if (spriteId == -1)
		{
			string name = string.Format("crystal0{0}", typeIndex + 1);
			SkillPillarFieldItemController.st_spriteIds[typeIndex] = spriteId = this.icon.GetSpriteIdByName(name);
		}
		this.icon.SetSprite(spriteId);
	}

	public override void Show(bool animated = false)
	{
		// The base always shows without animation; this class runs its own creation sequence.
		base.Show(false);

		// Scale is 4 divided by GamePlayManager.F_COL, so it is 1 when that value is 4.
		this.overallScale = 4f / GamePlayManager.F_COL;
		this.gameObject.transform.localScale = new Vector3(this.overallScale, this.overallScale, this.overallScale);
		this.overallAlpha = 1f;

		if (animated)
		{
			GameEffect type = (this.Stand == 0) ? GameEffect.SkillPillarCreatePlayer : GameEffect.SkillPillarCreateEnemy;
			this.CreateEffect(type, new Vector3(0f, -40f, SkillPillarFieldItemController.st_effectPosZ));

			// Create then fades in the icon and shadow, which start transparent here.
			animationType = AnimationType.Create;
			animationTimer = 0f;

			var color = new Color(1f, 1f, 1f, 0f);
			this.icon.color = color;
			this.shadow.color = color;
		}
		else
		{
			var color = new Color(1f, 1f, 1f, this.overallAlpha);
			this.icon.color = color;
			this.shadow.color = color;

			StartIdle();
		}
	
		this.SetColorBits(this.icon.color);
		// Rearms the destroy effect so the next animated Hide spawns one.
		this.isCreateDestroyEffect = true;
	}

	public override void Hide(bool animated, System.Action _whenEnd = null)
	{
		// The callback runs from HideExec, either right away or at the end of Destroy.
		this.whenEnd = _whenEnd;

		if (animated)
		{
			animationType = AnimationType.Destroy;
			animationTimer = 0f;
		}
		else
		{
			this.ResetBits();
			this.HideExec();
		}
	}

	private void HideExec()
	{
		// The scale set by Show is undone before the base hides the object, and the callback runs
		// last.
		this.gameObject.transform.localScale = Vector3.one;
		this.ResetBits();
		base.Hide(false, null);
		if (this.whenEnd != null)
		{
			this.whenEnd();
		}
	}

	private void StartIdle()
	{
		// Resetting flyingRate starts the bob at the rest height, y 40.
		this.flyingRate = 0f;
		this.animationType = AnimationType.Idle;

		for (int i = 0; i < bitCtrls.Length; i++)
		{
			var bit = bitCtrls[i];
			// Val selects the table row, and a negative start time hides this bit for that count.
			float startTime = GetBitStartTime(this.Val, i);
			if (startTime < 0f)
			{
				bit.gameObject.SetActive(false);
				continue;
			}
			bit.gameObject.SetActive(true);
			bit.Setup(this.Stand, startTime);
		}
	}

	private void SetColorExec(GameUtility.Attr attr)
	{
		// A delayed SetColor that lands during Destroy does nothing.
		if (this.animationType == AnimationType.Destroy)
		{
			return;
		}
		// Act starts before the attribute check. An attribute outside the five still enters Act,
		// but colorAbs keeps its previous value and no hit effect is spawned.
		this.animationType = AnimationType.Act;
		this.animationTimer = 0f;

		switch (attr)
		{
		case GameUtility.Attr.Fire:
			this.colorAbs = new Color(1.0f, 0f, 54f / 255f);
			break;
		case GameUtility.Attr.Water:
			this.colorAbs = new Color(0f, 126f / 255f, 1f);
			break;
		case GameUtility.Attr.Wood:
			this.colorAbs = new Color(11f / 255f, 237f / 255f, 0f);
			break;
		case GameUtility.Attr.Holy:
			this.colorAbs = new Color(252f / 255f, 1f, 0f);
			break;
		case GameUtility.Attr.Dark:
			this.colorAbs = new Color(138f / 255f, 0f, 1f);
			break;
		default:
			return;
		}

		this.CreateEffect(GameEffect.SkillPillarHit, new Vector3(0f, this.iconObj.transform.localPosition.y, st_effectPosZ));
	}

	public void SetColor(GameUtility.Attr attr, float delayTime)
	{
		// The delay runs as a coroutine on this component, so deactivating the object before it
		// elapses drops the color change.
		StartCoroutine(SetColorAfterDelay(attr, delayTime));
	}

	private IEnumerator SetColorAfterDelay(GameUtility.Attr attr, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		this.SetColorExec(attr);
	}

	private void CreateEffect(GameEffect type, Vector3 pos)
	{
		// Each new effect replaces effObj. An effect without an EffectController is destroyed at
		// once and leaves effObj null.
		this.effObj = GameFactory.Instance.CreateEffect(type);
		if (this.effObj != null)
		{
			EffectController eff = this.effObj.GetComponent<EffectController>();
			if (eff != null)
			{
				this.effObj.transform.parent = this.gameObject.transform;
				this.effObj.transform.localPosition = pos;
				this.effObj.transform.localScale = Vector3.one;
				eff.Play();
			}
			else
			{
				GameFactory.Instance.DestroyEffect(this.effObj);
				this.effObj = null;
			}
		}
	}

	private void SetColorBits(Color color)
	{
		for (int i = 0; i < bitCtrls.Length; i++)
		{
			var bit = bitCtrls[i];
			// Inactive bits are skipped, so hidden slots keep whatever color they had.
			if (bit.gameObject.activeSelf)
			{
				bit.SetColor(color);
			}
		}
	}

	private void ResetBits()
	{
		// Each active bit's color is restored to white at the current alpha before it is hidden.
		Color color = new Color(1f, 1f, 1f, this.overallAlpha);
		for (int i = 0; i < bitCtrls.Length; i++) {
			var bit = bitCtrls[i];
			if (bit.gameObject.activeSelf) {
				bit.SetColor(color);
				bit.gameObject.SetActive(false);
			}
		}
	}

	private float GetBitStartTime(int totalNum, int index)
	{
		if (bitStartTimes == null) {
			float t = SkillPillarBitController.STANDBY_INTERVAL;
			// The row is the bit count from 0 to 5 and the column is the bit slot; -1 hides the
			// slot. With 3, slots 1 to 3 start after 0, 1/3 and 2/3 s of standby, which staggers
			// them.
			bitStartTimes = new float[,] {
				{ -1f, -1f, -1f, -1f, -1f },
				{ -1f, -1f,  0f, -1f, -1f },
				{ -1f, -1f,  0f, t, -1f },
				{ -1f,  0f, t, t * 2, -1f },
				{ -1f,  0f, t, t * 2, t * 3 },
				{  0f, t, t * 2, t * 3, t * 4 },
			};
		}

		float time = 0f;
		// A count or slot outside the table gives 0, which shows the bit with no standby delay.
		if (bitStartTimes != null && totalNum < bitStartTimes.GetLength(0) && index < bitStartTimes.GetLength(1)) {
			time = bitStartTimes[totalNum, index];
		}
		return time;
	}

	private void CreateDestroyEffect()
	{
		if (this.isCreateDestroyEffect)
		{
			this.isCreateDestroyEffect = false;

			this.CreateEffect((this.Stand == 0) ? GameEffect.SkillPillarDestroyPlayer : GameEffect.SkillPillarDestroyEnemy,
							  new Vector3(0f, this.iconObj.transform.localPosition.y, st_destroyEffectPosZ));
			if (this.effObj != null)
			{
				// The destroy effect moves to this object's parent, so it no longer follows this
				// object's position or scale, while effObj still tracks it for IsEffectEnd.
				effObj.transform.SetParent(this.gameObject.transform.parent);
			}
		}
	}

	public override void Pause(bool flag)
	{
		base.Pause(flag);
		// Only active bits get the flag; Setup clears it when a bit is reused.
		for (int i = 0; i < bitCtrls.Length; i++) {
			var bit = bitCtrls[i];
			if (bit.gameObject.activeSelf) {
				bit.IsPause = flag;
			}
		}
	}

	protected override void SetAlpha(float _alpha)
	{
		// Only stores the alpha; the per-frame color writes in Update apply it.
		if (this.overallAlpha == _alpha)
		{
			return;
		}
		this.overallAlpha = _alpha;
	}
}
