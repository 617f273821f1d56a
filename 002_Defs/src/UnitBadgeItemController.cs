/*
 * Draws one badge. Setup loads its master model, sets the icon, background and joint sprites, and
 * clips the background to the level fraction. SetupEmptyBadge shows a frame sprite instead. A
 * max-level flash pulses on a clock held in static fields, so all instances share one timer. The
 * first Update after a LateUpdate advances it once per frame, and every flashing badge fades
 * together: after each 2 s wait comes a 0.6 s sine pulse.
 */
using UnityEngine;

public sealed class UnitBadgeItemController : MonoBehaviour
{
	public int Id
	{
		get
		{
			return this.id;
		}
	}

	/// <summary>
	/// The setter also refreshes the max-level flash; the slot's level-up animation sets the level
	/// this way.
	/// </summary>
	public int Lv
	{
		get
		{
			return this.lv;
		}
		set
		{
			this.lv = value;
			this.UpdateFlashObj();
		}
	}

	public int AutoPri
	{
		get
		{
			// The model queries return 0 or false before Setup has loaded a model.
			if (this.model == null)
			{
				return 0;
			}
			return this.model.autoPri;
		}
	}

	public int Seq
	{
		get
		{
			if (this.model == null)
			{
				return 0;
			}
			return this.model.seq;
		}
	}

	public int MaxLv
	{
		get
		{
			if (this.model == null)
			{
				return 0;
			}
			return this.model.maxLv;
		}
	}

	public int Slot
	{
		get
		{
			if (this.model == null)
			{
				return 0;
			}
			return this.model.slot;
		}
	}

	public bool IsUnique
	{
		get
		{
			if (this.model == null)
			{
				return false;
			}
			return this.model.IsUnique;
		}
	}

	public void Dispose()
	{
		// The flash is made transparent but left active.
		if (this.flashObj.activeSelf)
		{
			this.flash.color = new Color(1f, 1f, 1f, 0f);
		}
	}

	public void Setup(int _id, int _lv, bool jointVisible = true)
	{
		// Levels below 1 are raised to 1, so a real badge never shows an empty fill.
		if (_lv < 1)
		{
			_lv = 1;
		}
		this.id = _id;
		this.lv = _lv;
		this.model = MasterManager.Instance.GetBadge(_id);
		// A master entry must exist for _id, because the model is used without a check. For
		// example, lv 1 with maxLv 4 gives p = 0.25.
		float p = (float)this.lv / (float)this.model.maxLv;
		this.SetBgRect(p);
		BadgeUtility.SetAssetBundleSprite(this.icon, this.model.GetIconSpriteName());
		this.icon.color = Color.white;
		this.bg.color = Color.white;
		this.jointSprite.color = Color.white;
		BadgeUtility.SetAssetBundleSprite(this.bg, this.model.GetBgSpriteName());
		this.UpdateFlashObj();
		// The joint is shown only for multi-slot badges when requested. Unique badges place it at
		// (23, -32), others at (18, -25).
		if (jointVisible && this.model.MultiSlots)
		{
			this.jointSprite.gameObject.SetActive(true);
			BadgeUtility.SetAssetBundleSprite(this.jointSprite, SpriteNameHelper.Badge.GetJoint(this.model.kind));
			if (this.model.IsUnique)
			{
				this.jointSprite.gameObject.transform.SetLocalPositionXY(23f, -32f);
			}
			else
			{
				this.jointSprite.gameObject.transform.SetLocalPositionXY(18f, -25f);
			}
		}
		else
		{
			this.jointSprite.gameObject.SetActive(false);
		}
	}

	public void SetupEmptyBadge(bool isAwaken)
	{
		this.id = 0;
		this.lv = 0;
		this.SetBgRect(0f);
		// isAwaken chooses which of two frame sprites the icon shows.
		this.icon.SetSprite((!isAwaken) ? "mmk_frame05" : "mms_slot_awk");
		this.icon.color = Color.white;
		this.bg.color = Color.white;
		// The flash is turned off, so an empty badge never flashes.
		this.flashObj.Deactive();
		this.jointSprite.gameObject.SetActive(false);
	}

	public void SetBgRect(float p)
	{
		// Only the clip uses p, at full scale, so the fill grows from the bottom, e.g. Lv 3 of 5 shows 60%.
		this.bg.scale = new Vector3(1f, 1f, 1f);
		this.bg.ClipRect = new Rect(0f, 0f, 1f, p);
		this.bg.Commit();
	}

	public void SetAlpha(float _alpha)
	{
		// Only alpha changes; RGB is kept, and the flash sprite is not affected.
		Color color = this.bg.color;
		this.bg.color = new Color(color.r, color.g, color.b, _alpha);
		Color color2 = this.icon.color;
		this.icon.color = new Color(color2.r, color2.g, color2.b, _alpha);
		Color color3 = this.jointSprite.color;
		color3.a = _alpha;
		this.jointSprite.color = color3;
	}

	public void UpdateFlashObj()
	{
		// The flash is active exactly when the level equals the model's maxLv.
		this.flashObj.SetActive(this.lv == this.model.maxLv);
	}

	private void Awake()
	{
		this.icon = this.iconObj.GetComponent<tk2dSprite>();
		this.bg = this.bgObj.GetComponent<tk2dCustomSprite>();
		this.flash = this.flashObj.GetComponent<tk2dSprite>();
		this.flashObj.Deactive();
	}

	private void Update()
	{
		// updated lets only the first instance to update each frame advance the shared timers, so
		// they advance once per frame however many badges exist.
		if (UnitBadgeItemController.updated)
		{
			if (!UnitBadgeItemController.onAnim)
			{
				UnitBadgeItemController.interval += Time.deltaTime;
			}
			if (UnitBadgeItemController.onAnim)
			{
				UnitBadgeItemController.animationTimer += Time.deltaTime;
			}
			UnitBadgeItemController.updated = false;
		}
		if (this.flashObj.activeSelf && UnitBadgeItemController.onAnim)
		{
			if (UnitBadgeItemController.animationTimer < UnitBadgeItemController.AnimationTime)
			{
				// The sine over 0 to 180 degrees is 0 at both ends and peaks at 1 at 0.3 s.
				float alpha = Mathf.Sin((180f * UnitBadgeItemController.animationTimer / UnitBadgeItemController.AnimationTime) * Mathf.Deg2Rad);
				this.flash.color = new Color(1f, 1f, 1f, alpha);
			}
			else
			{
				// Between passing 0.6 s and the reset in LateUpdate, the flash stays fully
				// transparent.
				this.flash.color = new Color(1f, 1f, 1f, 0f);
			}
		}
	}

	private void LateUpdate()
	{
		UnitBadgeItemController.updated = true;
		// interval stops growing while a pulse runs and starts again from 0, so each pulse is
		// followed by just over 2 s of waiting.
		if (UnitBadgeItemController.onAnim && UnitBadgeItemController.animationTimer > UnitBadgeItemController.AnimationTime)
		{
			UnitBadgeItemController.animationTimer = 0f;
			UnitBadgeItemController.onAnim = false;
		}
		if (UnitBadgeItemController.interval > 2f)
		{
			UnitBadgeItemController.interval = 0f;
			UnitBadgeItemController.onAnim = true;
		}
	}

	[SerializeField]
	private GameObject iconObj;

	private tk2dSprite icon;

	[SerializeField]
	private GameObject bgObj;

	private tk2dCustomSprite bg;

	[SerializeField]
	private GameObject flashObj;

	private tk2dSprite flash;

	[SerializeField]
	private tk2dSprite jointSprite;

	private int id;

	private int lv;

	private BadgeMasterModel model;

	private static readonly float AnimationTime = 0.6f;

	private static bool updated = false;

	private static bool onAnim = false;

	private static float interval = 0f;

	private static float animationTimer = 0f;
}
