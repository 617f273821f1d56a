/*
 * Represents one trap placed on a field cell and lets battle code treat it through ISkillHandler,
 * where most unit-only queries return zero or false, or do nothing. Build loads a saved trap
 * record into the model, attaches a skill controller component chosen by the skill's cid and picks
 * the trap sprite, leaving the object inactive. Show then activates it and starts a grow-in scale
 * and an alpha fade. Update runs the scale and alpha animation every frame, and a finished
 * animated Hide calls Break, which resets the model and deactivates the object. Whether the trap
 * is live and stompable for a side comes from IsShowingTurn, which IsHit and SyncStand reuse.
 */
using System;
using UnityEngine;

public class FieldSkillController : MonoBehaviour, ISkillHandler
{
	public FieldSkillModel model = new FieldSkillModel();

	public GameObject partsL;

	public GameObject partsR;

	/// <summary>
	/// Alpha chosen by SyncStand: TARGET_ALPHA when the trap is live for the current turn,
	/// NOTARGET_ALPHA otherwise.
	/// </summary>
	private float alphaMax = 1f;

	/// <summary>
	/// Durations in seconds; Show, Hide, InitAlpha and SyncStand overwrite them before each
	/// animation they start.
	/// </summary>
	private float animTime = 0.2f;

	private float alphaTime = 0.2f;

	public tk2dSpriteCollectionData defaultSpriteCollectionData;

	public tk2dCustomSprite[] sprites;

	private EffectController awakenPowerUpEffect;

	private ParticleSystem awakenPowerUpEffectPs;

	/// <summary>
	/// Seconds since the scale animation started; Update divides it by animTime to get progress.
	/// </summary>
	private float animTimer;

	private float alphaTimer;

	/// <summary>
	/// While false, Update treats progress as 1, so the trap sits at its settled scale.
	/// </summary>
	private bool startAnim;

	private float fromAlpha;

	private float toAlpha;

	/// <summary>
	/// Alpha that Update moves from fromAlpha toward toAlpha; it may exceed 1 and is clamped only
	/// when it is applied to the sprites.
	/// </summary>
	private float current_a;

	private SkillController skillCtl;

	private FieldSkillController.AnimMode mode;

	public GameObject trapRangeObj;

	private TrapSkillRangeController trapRange;

	public GameObject trapRangeBlinkObj;

	private TrapSkillRangeController trapRangeBlink;

	private readonly float TARGET_ALPHA = 1f;

	private readonly float NOTARGET_ALPHA = 0.7f;

	/// <summary>
	/// Percent applied to Prm1 in AtkWithLSkill; Build resets it to 100, which leaves Prm1
	/// unchanged.
	/// </summary>
	private int awakenAtkRate = 100;

	/// <summary>
	/// Uid of the unit that set the trap, captured in Build and kept apart from the model, which
	/// Break replaces; the ability checks use it to find that unit.
	/// </summary>
	private int trapSetUid = -1;

	public int Id
	{
		get
		{
			return this.model.Sid;
		}
		set
		{
			this.model.Sid = value;
		}
	}

	public int Uid
	{
		get
		{
			return this.model.Uid;
		}
		set
		{
			this.model.Uid = value;
		}
	}

	public int LivingTurn
	{
		get
		{
			return this.model.LivingTurn;
		}
		set
		{
			this.model.LivingTurn = value;
		}
	}

	public GameUtility.UnitStand UserStand
	{
		get
		{
			return this.model.UserStand;
		}
		set
		{
			this.model.UserStand = value;
		}
	}

	public bool IsActive
	{
		get
		{
			return base.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// Traps never boost skill damage, so both flags come back false and the rate is 0;
	/// GetPartyHpSkillDmgUpRate below behaves the same.
	/// </summary>
	public int GetSkillDmgUpRate(out bool isLSboot, out bool isFSboot)
	{
		isLSboot = false;
		isFSboot = false;
		return 0;
	}

	public int GetPartyHpSkillDmgUpRate(out bool isLSboot, out bool isFSboot)
	{
		isLSboot = false;
		isFSboot = false;
		return 0;
	}

	public bool IsAwakenPowerUp
	{
		get
		{
			return this.model.IsAwakenPowerUp;
		}
		set
		{
			// Acts only on a change of value. Switching on spawns the power-up effect and plays
			// the set-trap sound, while switching off does not touch the effect here; Hide and
			// Build destroy it.
			if (this.model.IsAwakenPowerUp != value)
			{
				this.model.IsAwakenPowerUp = value;
				if (value)
				{
					this.CreateAwakenPowerUpEffect();
					FieldRootController.PlaySeSetTrap();
				}
			}
		}
	}

	public int AwakenAtkRate
	{
		get
		{
			return this.awakenAtkRate;
		}
		set
		{
			this.awakenAtkRate = value;
		}
	}

	public bool IsUnit
	{
		get
		{
			return false;
		}
	}

	public SkillKind SKind
	{
		get
		{
			return this.model.Kind;
		}
	}

	public SkillKind SKind2
	{
		get
		{
			return this.model.Kind;
		}
	}

	public GameUtility.UnitStand Stand
	{
		get
		{
			return this.UserStand;
		}
	}

	public FieldSkillModel.TrapType TrapTarget
	{
		get
		{
			return this.model.TrapTarget;
		}
		set
		{
			this.model.TrapTarget = value;
		}
	}

	public Dmg AtkWithLSkill
	{
		get
		{
			// Damage is Prm1 scaled by awakenAtkRate percent, e.g. Prm1 1000 at rate 150 gives
			// 1500. With the awaken power-up a second percentage multiplies in: the self-boot rate
			// for skills whose rge is 1, and the range-trap rate for any other rge.
			double atkRate = this.awakenAtkRate / 100.0;
			if (this.IsAwakenPowerUp)
			{
				SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Id);
				int powerUpRate = AwakenTrapBootSelf.POWERUP_DMG_RATE;
				if (skill.rge != 1)
				{
					powerUpRate = AwakenTrapSetAssist.RANGE_TRAP_RATE;
				}
				atkRate *= powerUpRate / 100.0;
			}
			return new Dmg(this.model.Prm1 * atkRate);
		}
	}

	public int StunAtkWithoutAbility
	{
		get
		{
			return 0;
		}
	}

	public int StunAtk
	{
		get
		{
			return 0;
		}
	}

	public bool IsHandlerType(SkillHandlerType type)
	{
		return SkillHandlerType.Field == type;
	}

	public int GetSoulValue(UnitSoulHelper.SoulType stype)
	{
		return 0;
	}

	public void FlashSoul(UnitSoulHelper.SoulType stype, bool onlyFlash = false)
	{
	}

	public long GetPartyTotalHp(GameUtility.PartySkillType skillType, GameUtility.UnitStand stand, int targetAttr, int targetType, int pairCond, int typeCond)
	{
		return 0L;
	}

	public GameUtility.Attr Attr
	{
		get
		{
			return this.model.Attr;
		}
	}

	public GameUtility.Attr Sub1Attr
	{
		get
		{
			return this.model.SubAttr;
		}
	}

	public int Sub1AttrLv
	{
		get
		{
			return this.model.SubAttrLv;
		}
	}

	public GameUtility.Attr Sub2Attr
	{
		get
		{
			return this.model.SubAttr2;
		}
	}

	public int Sub2AttrLv
	{
		get
		{
			return this.model.SubAttrLv2;
		}
	}

	public int Col
	{
		get
		{
			return this.model.Col;
		}
	}

	public int Row
	{
		get
		{
			return this.model.Row;
		}
	}

	public int AssetId
	{
		get
		{
			return 0;
		}
	}

	public GameUtility.Size Size
	{
		get
		{
			return GameUtility.Size.Normal;
		}
	}

	public void PlaySkillPreAnimation(bool onEffect, int targetAttr, int targetType, int pairCond, int typeCond, bool withAnimation, bool isMovingAttack, int colId)
	{
	}

	public void PlaySkillAnimation(bool onEffect)
	{
	}

	public void PlayLargeSkillAnimation(bool onEffect)
	{
	}

	public void PlayHomingAnimation(int nShot, int assetId, GameUtility.Attr attr, int targetCol, int targetRow, UnitController targetUnit, bool isMeleeSkill, HomingController.AddInfo addInfo = null)
	{
	}

	public void ShowHp()
	{
	}

	public void HideHp()
	{
	}

	public bool HasForceSetTrapLSFS
	{
		get
		{
			return false;
		}
	}

	public void Start()
	{
		// Caches the child sprites; Build and Update fetch them again, so sprites added later are
		// tinted as well.
		this.sprites = base.gameObject.GetComponentsInChildren<tk2dCustomSprite>();
	}

	public void FlashLsFsIcon(bool isLSboot, bool isFSboot)
	{
	}

	public bool HasBadStatDmgUp
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Has no effect until Build has found the blink range controller.
	/// </summary>
	public void SetShowBlink(bool flag)
	{
		if (this.trapRangeBlink != null)
		{
			this.trapRangeBlink.ShowBlink = flag;
		}
	}

	public bool IsSkillCtl()
	{
		return null != this.skillCtl;
	}

	/// <summary>
	/// The next Update recomputes current_a by lerping from fFromAlpha at fAlphaTimer, unless
	/// current_a already equals ftoAlpha, in which case nothing moves.
	/// </summary>
	public void SetTrapAlpahParam(float fAlphaTimer, float fAlphaTime, float fFromAlpha, float ftoAlpha)
	{
		this.alphaTimer = fAlphaTimer;
		this.alphaTime = fAlphaTime;
		this.fromAlpha = fFromAlpha;
		this.toAlpha = ftoAlpha;
	}

	public void Awake()
	{
	}

	/// <summary>
	/// The rest runs only when the skill id resolves in master data; otherwise the model keeps its
	/// previous values and only the sprite list is refreshed.
	/// </summary>
	public void Build(FieldSkillResumeModel m, GameUtility.UnitStand currentTurn, bool isResume, GameUtility.Attr unitAttr, FieldRootController fieldRoot, tk2dSpriteCollectionData spData = null)
	{
		this.sprites = base.gameObject.GetComponentsInChildren<tk2dCustomSprite>();
		SkillMasterModel skillMasterModel = this.SetSkill(m.Sid, fieldRoot);
		if (skillMasterModel != null)
		{
			// Both range controllers are read from the serialized objects, so trapRangeObj and
			// trapRangeBlinkObj must carry a TrapSkillRangeController.
			this.trapRange = this.trapRangeObj.GetComponent<TrapSkillRangeController>();
			this.trapRangeBlink = this.trapRangeBlinkObj.GetComponent<TrapSkillRangeController>();
			this.trapRange.Setup(fieldRoot, (GameUtility.UnitStand)m.UserStand, m.Sid);
			this.trapRangeBlink.Setup(fieldRoot, (GameUtility.UnitStand)m.UserStand, m.Sid);
			this.model.Sid = m.Sid;
			this.model.LivingTurn = m.LivingTurn;
			this.model.UserStand = (GameUtility.UnitStand)m.UserStand;
			this.model.TrapTarget = SkillController.GetTrapSkillTargetType(skillMasterModel);
			this.model.Uid = m.UserId;
			this.model.Attr = m.Attr;
			this.model.SubAttr = m.SubAttr;
			this.model.SubAttr2 = m.SubAttr2;
			this.model.SubAttrLv = m.SubAttrLv;
			this.model.SubAttrLv2 = m.SubAttrLv2;
			this.model.Col = m.Col;
			this.model.Row = m.Row;
			// The trap stays hidden until Show is called.
			base.gameObject.SetActive(false);
			this.model.Kind = skillMasterModel.kind;
			// Replaces the attribute stored above: on resume the saved attribute is kept,
			// otherwise the skill's own attribute is used or, if it has none, the placing unit's.
			this.model.Attr = FieldSkillController.GetInitAttr(skillMasterModel, m.Attr, unitAttr, isResume);
			this.model.Prm1 = m.Prm1;
			this.model.Prm2 = m.Prm2;
			this.model.Prm3 = m.Prm3;
			this.model.Prm4 = m.Prm4;
			this.model.Prm5 = m.Prm5;
			this.model.Prm6 = m.Prm6;
			// The saved flag is written directly, bypassing the IsAwakenPowerUp setter, so no
			// effect or sound starts here; Show creates the effect if the flag is set.
			this.model.IsAwakenPowerUp = m.IsAwakenPowerUp;
			this.DestroyAwakenPowerUpEffect();
			this.awakenAtkRate = 100;
			this.model.SkillObjAssetId = m.SkillObjAssetId;
			this.mode = FieldSkillController.AnimMode.BORN;
			this.trapSetUid = this.model.Uid;
			this.SetupSprite(skillMasterModel, spData);
		}
	}

	private void SetupSprite(SkillMasterModel smodel, tk2dSpriteCollectionData spData)
	{
		tk2dCustomSprite spriteL = this.partsL.GetComponent<tk2dCustomSprite>();
		tk2dCustomSprite spriteR = this.partsR.GetComponent<tk2dCustomSprite>();
		bool customSpriteSet = false;
		// A custom sprite is used only when the trap has an object asset id and the given
		// collection holds the named sprite; then only the left part changes, and Show hides the
		// right part.
		if (this.model.SkillObjAssetId > 0 && spData != null)
		{
			int spriteIdByName = spData.GetSpriteIdByName("lsp", -1);
			if (spriteIdByName != -1)
			{
				if (spriteL != null)
				{
					spriteL.SetSprite(spData, spriteIdByName);
				}
				customSpriteSet = true;
			}
		}
		if (!customSpriteSet)
		{
			// Falling back clears the asset id, so Show keeps the right part visible; both parts
			// get the default trap sprite named from GetFid.
			this.model.SkillObjAssetId = 0;
			int fid = FieldSkillController.GetFid(smodel, this.model.Attr);
			int trapSpriteId = this.defaultSpriteCollectionData.GetSpriteIdByName("trapskill0" + UnityUtility.NumString(fid));
			if (spriteL != null)
			{
				spriteL.SetSprite(this.defaultSpriteCollectionData, trapSpriteId);
			}
			if (spriteR != null)
			{
				spriteR.SetSprite(this.defaultSpriteCollectionData, trapSpriteId);
			}
		}
	}

	public static GameUtility.Attr GetInitAttr(SkillMasterModel smodel, GameUtility.Attr resumeAttr, GameUtility.Attr unitAttr, bool isResume)
	{
		// Example: when not resuming, for a skill without its own attribute and a fire unit, fire
		// is returned; when resuming, resumeAttr wins regardless.
		return (!isResume) ? ((!SkillController.HasSkillAttribute(smodel)) ? unitAttr : SkillController.GetSkillAttribute(smodel)) : resumeAttr;
	}

	public static bool EnableTrapEnhanceIconFlash(int fsid)
	{
		// True for fids 1, 2, 3, 4, 5 and 7, which are the attribute-based ids plus 5, and false
		// for 6, 8 and 9.
		return fsid == 2 || fsid == 3 || fsid == 4 || fsid == 7 || fsid == 1 || fsid == 5;
	}

	public static int GetFid(SkillMasterModel smodel, GameUtility.Attr _attr)
	{
		// Starts from the attribute: fire 2, dark 3, holy 4, wood 7, anything else 1. The skill's
		// kind or cid and prm1 then override it, checked in order, so a wood Recovery skill yields
		// 5 and a BindArrow yields 9 whatever its attribute.
		int fid = UnityUtility.isFire(_attr) ? 2 : ((!UnityUtility.isDark(_attr)) ? ((!UnityUtility.isHoly(_attr)) ? ((!UnityUtility.isWood(_attr)) ? 1 : 7) : 4) : 3);
		if (smodel != null)
		{
			if (smodel.kind == SkillKind.BindArrow)
			{
				fid = 9;
			}
			else if (smodel.kind == SkillKind.Recovery)
			{
				fid = 5;
			}
			else if (smodel.cid == 2 && smodel.prm1 == 9)
			{
				fid = 6;
			}
			else if (smodel.cid == 2 && smodel.prm1 == 8)
			{
				fid = 8;
			}
		}
		return fid;
	}

	/// <summary>
	/// These predicates split GetFid's results: 1, 2, 3, 4 and 7 are damage traps, and each other
	/// id matches exactly one predicate.
	/// </summary>
	public bool IsDmgTrap(int fid)
	{
		return fid == 1 || fid == 2 || fid == 3 || fid == 4 || fid == 7;
	}

	public bool IsRecoveryTrap(int fid)
	{
		return fid == 5;
	}

	public bool IsParalyzeTrap(int fid)
	{
		return fid == 6;
	}

	public bool IsPoisonTrap(int fid)
	{
		return fid == 8;
	}

	public bool IsBindTrap(int fid)
	{
		return fid == 9;
	}

	private void InitAlpha(GameUtility.UnitStand currentTurn)
	{
		// The fade starts at 2.5, above the clamp of 1, so the trap first shows fully opaque.
		// Fading toward 0.7 over 1.18 s, the applied alpha drops below 1 only after about 0.98 s,
		// when t passes (2.5 - 1) / (2.5 - 0.7) ≈ 0.83; toward 1 it stays opaque throughout.
		bool showing = this.IsShowingTurn(currentTurn);
		float targetAlpha = (!showing) ? this.NOTARGET_ALPHA : this.TARGET_ALPHA;
		this.fromAlpha = 2.5f;
		this.toAlpha = targetAlpha;
		this.alphaTimer = 0f;
		this.alphaTime = 1.18f;
		this.current_a = this.fromAlpha;
		if (this.trapRangeBlink != null)
		{
			if (showing)
			{
				this.trapRangeBlink.Stompable();
			}
			else
			{
				this.trapRangeBlink.NoStompable();
			}
		}
	}

	public void Break()
	{
		// Replaces the model instead of clearing its fields; setting Id to 0 is what
		// IsShowingTurn, IsHit and SyncStand test to treat the trap as gone.
		this.model = new FieldSkillModel();
		this.Id = 0;
		if (base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(false);
		}
	}

	public virtual void OnSkill(Action<int[]> m)
	{
		// Without a skill controller the callback runs at once with null; otherwise the controller
		// plays at the trap's column and row, in that order.
		if (this.skillCtl == null)
		{
			m.Invoke(null);
			return;
		}
		this.skillCtl.Play(m, new int[]
		{
			this.model.Col,
			this.model.Row
		});
	}

	private SkillMasterModel SetSkill(int skillid, FieldRootController fieldRoot)
	{
		SkillMasterModel skill = MasterManager.Instance.GetSkill(skillid);
		if (skill == null)
		{
			return null;
		}
		// Removes any previous skill component, then adds the one whose type master data maps to
		// the skill's cid; if that type is not a SkillController, skillCtl stays null and OnSkill
		// takes the null path.
		if (null != this.skillCtl)
		{
			UnityEngine.Object.Destroy(this.skillCtl);
		}
		this.skillCtl = (base.gameObject.AddComponent(MasterManager.Instance.GetSkillComponentType(skill.cid)) as SkillController);
		if (null != this.skillCtl)
		{
			this.skillCtl.Build(skill, fieldRoot, false, false, null, false, GameUtility.AttackType.Skill);
		}
		return skill;
	}

	public void SetPos(int c, int r)
	{
		this.model.Col = c;
		this.model.Row = r;
	}

	public void DecreaseTurn()
	{
		// Only positive lifetimes count down: a trap at 1 hides with animation on reaching 0,
		// while one already at 0 or below is never hidden here.
		if (this.LivingTurn > 0)
		{
			this.LivingTurn--;
			if (this.LivingTurn == 0)
			{
				this.Hide(true);
			}
		}
	}

	public virtual void Show(bool animation, GameUtility.UnitStand currentTurn)
	{
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		this.startAnim = true;
		this.mode = FieldSkillController.AnimMode.BORN;
		// With animation the scale grows from 0 over 0.1 s; without it, animTimer 1 against
		// animTime 0.2 gives progress 5, so the first Update ends the BORN phase and the trap
		// appears at full size.
		if (animation)
		{
			this.animTimer = 0f;
			this.animTime = 0.1f;
		}
		else
		{
			this.animTimer = 1f;
			this.animTime = 0.2f;
		}
		this.InitAlpha(currentTurn);
		// Recreates the effect, because Build and Hide destroy it.
		if (this.IsAwakenPowerUp)
		{
			this.CreateAwakenPowerUpEffect();
		}
		// A trap with a custom object sprite shows only its left part and no range display.
		if (this.model.SkillObjAssetId == 0)
		{
			this.partsR.SetActive(true);
		}
		else
		{
			this.partsR.SetActive(false);
			if (this.trapRange != null)
			{
				this.trapRange.Hide();
			}
		}
	}

	public virtual void Hide(bool animated)
	{
		if (animated)
		{
			// Shrinks over 0.175 s and Update calls Break when the shrink ends; until then the
			// object stays active but IsCountable is false.
			this.mode = FieldSkillController.AnimMode.HIDE;
			this.animTimer = 0f;
			this.animTime = 0.175f;
			this.startAnim = true;
		}
		else
		{
			// An immediate hide breaks the trap now and deactivates it.
			this.mode = FieldSkillController.AnimMode.NONE;
			this.animTimer = 1f;
			this.animTime = 0.4f;
			this.Id = 0;
			this.Break();
			if (base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(false);
			}
		}
		if (this.trapRange != null)
		{
			this.trapRange.Hide();
		}
		if (this.trapRangeBlink != null)
		{
			this.trapRangeBlink.Hide();
		}
		this.DestroyAwakenPowerUpEffect();
	}

	public bool IsCountable
	{
		get
		{
			return base.gameObject.activeSelf && FieldSkillController.AnimMode.HIDE != this.mode;
		}
	}

	public void Update()
	{
		// Progress is animTimer / animTime, and Mathf.Lerp clamps it, so values above 1 hold the
		// end scale. BORN overshoots to 1.25 and then snaps to 1 once the phase ends; HIDE shrinks
		// from 1 to 0.
		this.animTimer += Time.deltaTime;
		float progress = (!this.startAnim) ? 1f : (this.animTimer / this.animTime);
		float scale = 0f;
		switch (this.mode)
		{
		case FieldSkillController.AnimMode.BORN:
			scale = Mathf.Lerp(0f, 1.25f, progress);
			break;
		case FieldSkillController.AnimMode.HIDE:
			scale = Mathf.Lerp(1f, 0f, progress);
			break;
		default:
			scale = 1f;
			break;
		}
		this.partsL.transform.localScale = new Vector3(scale, scale, scale);
		this.partsR.transform.localScale = new Vector3(scale, scale, scale);
		// The fade stops once current_a equals toAlpha, which the clamped lerp reaches exactly at
		// t ≥ 1.
		if (this.current_a != this.toAlpha)
		{
			this.alphaTimer += Time.deltaTime;
			float t = this.alphaTimer / this.alphaTime;
			this.current_a = Mathf.Lerp(this.fromAlpha, this.toAlpha, t);
		}
		// Alpha above 1 is held at 1 and is also written to each colour channel, so the sprites
		// darken as they fade.
		float alpha = (this.current_a <= 1f) ? this.current_a : 1f;
		Color color = new Color(alpha, alpha, alpha, alpha);
		this.sprites = base.gameObject.GetComponentsInChildren<tk2dCustomSprite>();
		foreach (tk2dCustomSprite tk2dCustomSprite in this.sprites)
		{
			tk2dCustomSprite.color = color;
		}
		if (this.awakenPowerUpEffectPs != null)
		{
			this.awakenPowerUpEffectPs.startColor = color;
		}
		// When the scale animation ends, a finished HIDE breaks the trap; every mode then settles
		// to NONE at full scale.
		if (progress >= 1f)
		{
			if (this.mode == FieldSkillController.AnimMode.HIDE)
			{
				this.Break();
			}
			this.mode = FieldSkillController.AnimMode.NONE;
			this.startAnim = false;
		}
	}

	public void Destroy()
	{
	}

	public bool IsShowingTurn(GameUtility.UnitStand currentTurn)
	{
		bool result = false;
		// A hiding, inactive or cleared trap is never live.
		if (this.mode == FieldSkillController.AnimMode.HIDE || !this.IsActive || this.Id == 0)
		{
			return false;
		}
		SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Id);
		if (skill == null)
		{
			return false;
		}
		// When the turn side matches the placer's side, the trap is live unless it only hits
		// opponents; when they differ, it is live unless it only hits its own side. A turn or
		// placer that is neither player nor enemy gives false.
		if (UnityUtility.isPlayer(currentTurn))
		{
			if (UnityUtility.isPlayer(this.UserStand))
			{
				result = (FieldSkillModel.TrapType.OpponentHitTrap != this.TrapTarget);
			}
			else if (UnityUtility.isEnemy(this.UserStand))
			{
				result = (FieldSkillModel.TrapType.SelfHitTrap != this.TrapTarget);
			}
		}
		else if (UnityUtility.isEnemy(currentTurn))
		{
			if (UnityUtility.isPlayer(this.UserStand))
			{
				result = (FieldSkillModel.TrapType.SelfHitTrap != this.TrapTarget);
			}
			else if (UnityUtility.isEnemy(this.UserStand))
			{
				result = (FieldSkillModel.TrapType.OpponentHitTrap != this.TrapTarget);
			}
		}
		return result;
	}

	public bool IsHit(GameUtility.UnitStand stomperStand, bool isAwaken = false)
	{
		// For an awaken stomp, AwakenTrapBootSelf decides the result when it targets this trap;
		// otherwise, and for normal stomps, the trap hits if it is live for the stomper's side.
		if (isAwaken)
		{
			if (this.mode == FieldSkillController.AnimMode.HIDE || !this.IsActive || this.Id == 0)
			{
				return false;
			}
			SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Id);
			if (skill != null && AwakenTrapBootSelf.IsTargetTrap(stomperStand, this))
			{
				return AwakenTrapBootSelf.StompAction(this, skill);
			}
		}
		return this.IsShowingTurn(stomperStand);
	}

	public void SyncStand(GameUtility.UnitStand turnStand)
	{
		if (this.Id == 0)
		{
			return;
		}
		SkillMasterModel skill = MasterManager.Instance.GetSkill(this.Id);
		if (skill == null)
		{
			return;
		}
		// Fades from the current alpha to full or dimmed over 0.33 s and switches the blink range
		// between stompable and not.
		if (this.IsShowingTurn(turnStand))
		{
			this.alphaMax = this.TARGET_ALPHA;
			if (this.trapRangeBlink != null)
			{
				this.trapRangeBlink.Stompable();
			}
		}
		else
		{
			this.alphaMax = this.NOTARGET_ALPHA;
			if (this.trapRangeBlink != null)
			{
				this.trapRangeBlink.NoStompable();
			}
		}
		this.fromAlpha = this.current_a;
		this.toAlpha = this.alphaMax;
		this.alphaTimer = 0f;
		this.alphaTime = 0.33f;
	}

	public int GetTargetAtkRefLSFS(SkillController.StDefData defData, SkillMasterModel skillmodel)
	{
		return 0;
	}

	public int GetTargetAtkRefLSFS(UnitController target)
	{
		return 0;
	}

	public bool HasUnitAbilityWithoutDeadCheck(int abid, UnitRootController unitRoot = null)
	{
		// Finds the placer by trapSetUid through GetUnitWithDead and checks its three ability
		// slots; without a unit root or a found unit the answer is false.
		if (unitRoot != null)
		{
			GameUnitModel unitWithDead = unitRoot.GetUnitWithDead(this.trapSetUid);
			if (unitWithDead != null)
			{
				return unitWithDead.Ability1 == abid || unitWithDead.Ability2 == abid || unitWithDead.Ability3 == abid;
			}
		}
		return false;
	}

	public bool HasUnitAbilityWithoutDeadCheck(global::System.Collections.Generic.ICollection<int> abids, UnitRootController unitRoot = null)
	{
		// A null or empty id set gives false before any lookup.
		if (abids == null || abids.Count == 0 || unitRoot == null)
		{
			return false;
		}
		GameUnitModel unitWithDead = unitRoot.GetUnitWithDead(this.trapSetUid);
		if (unitWithDead != null)
		{
			foreach (int abid in abids)
			{
				if (unitWithDead.Ability1 == abid || unitWithDead.Ability2 == abid || unitWithDead.Ability3 == abid)
				{
					return true;
				}
			}
		}
		return false;
	}

	private void CreateAwakenPowerUpEffect()
	{
		// Any previous effect is destroyed first, so a trap owns at most one.
		this.DestroyAwakenPowerUpEffect();
		GameObject powerUpEffect = GameFactory.Instance.CreateEffect(GameEffect.PowerUpTrap);
		if (null != powerUpEffect)
		{
			powerUpEffect.transform.SetParent(base.gameObject.transform);
			powerUpEffect.transform.localPosition = new Vector3(0f, 0f, this.partsL.transform.localPosition.z - 1f);
			float scale = 4f / GamePlayManager.F_COL;
			powerUpEffect.transform.localScale = new Vector3(scale, scale, scale);
			this.awakenPowerUpEffect = powerUpEffect.GetComponent<EffectController>();
			if (null != this.awakenPowerUpEffect)
			{
				this.awakenPowerUpEffectPs = powerUpEffect.GetComponent<ParticleSystem>();
				if (null != this.awakenPowerUpEffectPs)
				{
					// Fast-forwards the particles by the fractional part of Time.time, e.g. 0.3 s
					// at time 12.3, so effects created at different moments run in the same phase.
					float t = Time.time - Mathf.FloorToInt(Time.time);
					this.awakenPowerUpEffectPs.Simulate(t);
				}
				this.awakenPowerUpEffect.Play();
			}
			else
			{
				GameFactory.Instance.DestroyEffect(powerUpEffect);
			}
		}
	}

	private void DestroyAwakenPowerUpEffect()
	{
		if (null != this.awakenPowerUpEffect)
		{
			GameFactory.Instance.DestroyEffect(this.awakenPowerUpEffect.gameObject);
			this.awakenPowerUpEffect = null;
			this.awakenPowerUpEffectPs = null;
		}
	}

	/// <summary>
	/// Scale phase driven by Update: BORN grows, HIDE shrinks and then breaks the trap, NONE holds
	/// full size.
	/// </summary>
	private enum AnimMode
	{
		NONE,
		BORN,
		HIDE,
		Length
	}

	public delegate void FinishHandler();
}
