/*
 * Extends the unit badge slot with two reveal animations. PlayBadgeAnimation stores the completion
 * callback, then chooses a path. An id of 0, or a badge different from the default, plays a light
 * effect and a coroutine that rebuilds the slot. The same badge at a new level runs a three-stage
 * animation in Update: the level-up sprite fades in while rising, the fill grows from the old
 * level to the new, then the sprite fades out while moving up. The same id at the same level
 * finishes immediately. FinishAnimation resets the state and runs the callback once.
 */
using System;
using System.Collections;
using UnityEngine;

public class CompositUnitBadgeSlotController : UnitBadgeSlotController
{
	protected override void Awake()
	{
		// The sprite is cached and the object hidden before base.Awake runs.
		if (this.levelupObj != null)
		{
			this.levelupSprite = this.levelupObj.GetComponent<tk2dSprite>();
			this.levelupObj.Deactive();
		}
		base.Awake();
	}

	protected override void Update()
	{
		base.Update();
		// base.Update has already run the selection pulse, even when no level-up is playing.
		if (!this.isAnim)
		{
			return;
		}
		this.animTimer += Time.deltaTime;
		// animState indexes animTimes (0.2, 0.3 and 0.2 s), so a full level-up lasts about 0.7 s.
		float stateDuration = CompositUnitBadgeSlotController.animTimes[this.animState];
		if (this.animTimer < stateDuration)
		{
			// progress runs from 0 to 1 within the current stage.
			float progress = this.animTimer / stateDuration;
			float alpha = 1f;
			if (this.animState == 0)
			{
				alpha = Mathf.Lerp(0f, 1f, progress);
				this.levelupObj.transform.localPosition = new Vector3(0f, Mathf.Lerp(-CompositUnitBadgeSlotController.levelMoveLen, 0f, progress), 0f);
			}
			if (this.animState == 1)
			{
				this.levelupObj.transform.localPosition = Vector3.zero;
				// For example, with defLv 2, lv 4 and MaxLv 5, the fill grows from 0.4 to 0.8 over
				// 0.3 s.
				float p = Mathf.Lerp((float)this.defLv / (float)this.badge.MaxLv, (float)this.lv / (float)this.badge.MaxLv, progress);
				this.badge.SetBgRect(p);
			}
			if (this.animState == 2)
			{
				alpha = Mathf.Lerp(1f, 0f, progress);
				this.levelupObj.transform.localPosition = new Vector3(0f, Mathf.Lerp(0f, CompositUnitBadgeSlotController.levelMoveLen, progress), 0f);
			}
			this.levelupSprite.color = new Color(1f, 1f, 1f, alpha);
		}
		else
		{
			// When a stage's time is used up, the timer restarts and the next stage begins drawing
			// on the following frame. Entering stage 2 snaps the fill to its final value and sets
			// the badge level, which also updates its max-level flash. Passing stage 2 hides the
			// sprite and fires the callback.
			this.animTimer = 0f;
			this.animState++;
			if (this.animState == 2)
			{
				float p2 = (float)this.lv / (float)this.badge.MaxLv;
				this.badge.SetBgRect(p2);
				this.badge.Lv = this.lv;
			}
			else if (this.animState > 2)
			{
				this.levelupObj.Deactive();
				this.FinishAnimation();
			}
		}
	}

	public override void Dispose()
	{
		// The default badge is forgotten before base cleanup.
		this.defId = 0;
		this.defLv = 0;
		base.Dispose();
	}

	public void ResetDefault()
	{
		// CompositBadgesController calls this on its template slot before disposing it; each image
		// is hidden only if assigned.
		if (this.slotImageObj != null)
		{
			this.slotImageObj.Deactive();
		}
		if (this.decoImageObj != null)
		{
			this.decoImageObj.Deactive();
		}
	}

	private void FinishAnimation()
	{
		this.animTimer = 0f;
		this.animState = 0;
		this.isAnim = false;
		if (this.whenAnimationCompleted != null)
		{
			// The field is cleared before invoking, so the callback can start another animation on
			// this slot and register a new callback without having it wiped. The same callback
			// never runs twice.
			Action action = this.whenAnimationCompleted;
			this.whenAnimationCompleted = null;
			action();
		}
	}

	public void PlayBadgeAnimation(int _id, int _lv, Action _whenEnd, Defs.Badge.BadgeSlotType type)
	{
		this.whenAnimationCompleted = _whenEnd;
		// An id of 0 always takes the new-badge path with level 0, which rebuilds the slot without
		// setting a badge.
		if (_id == 0)
		{
			this.PlayNewBadgeAnimation(0, 0, type);
		}
		else if (this.EnableDefault)
		{
			// The level-up path needs a default badge with the same id; any other id is treated as
			// a new badge.
			if (this.defId == _id)
			{
				if (this.defLv != _lv)
				{
					this.PlayLevelUpAnimation(_lv);
				}
				else
				{
					this.FinishAnimation();
				}
			}
			else
			{
				this.PlayNewBadgeAnimation(_id, _lv, type);
			}
		}
		else
		{
			this.PlayNewBadgeAnimation(_id, _lv, type);
		}
	}

	private void PlayLevelUpAnimation(int _lv)
	{
		// Only the target level is stored; the starting fill comes from defLv.
		this.lv = _lv;
		this.levelupObj.Active();
		this.levelupSprite.color = new Color(1f, 1f, 1f, 0f);
		this.levelupObj.transform.localPosition = new Vector3(0f, -CompositUnitBadgeSlotController.levelMoveLen, 0f);
		SoundManager.Instance.PlayOneShot(this.levelUpSe);
		this.animTimer = 0f;
		this.animState = 0;
		this.isAnim = true;
	}

	private void PlayNewBadgeAnimation(int _id, int _lv, Defs.Badge.BadgeSlotType type)
	{
		// The effect is parented to this slot, placed at z -10 and moved to the slot's layer, so
		// it renders with the slot.
		GameObject effect = MenuFactory.Instance.CreateEffect(MenuEffect.NewLight);
		effect.transform.parent = base.gameObject.transform;
		effect.transform.localPosition = new Vector3(0f, 0f, -10f);
		effect.transform.localScale = Vector3.one;
		GameUtility.ChangeLayersRecursively(effect, base.gameObject.layer);
		effect.GetComponent<EffectController>().Play();
		base.StartCoroutine(this.DoSetBadge(_id, _lv, type));
	}

	private IEnumerator DoSetBadge(int id, int lv, Defs.Badge.BadgeSlotType type)
	{
		// The rebuild happens 0.6 s after the effect starts, and completion 0.6 s after that, for
		// 1.2 s in total.
		yield return new WaitForSeconds(0.6f);
		this.Build(true, true, false, type, false);
		if (id != 0)
		{
			// With id 0 the slot stays as Build left it, without a badge.
			base.SetBadge(id, lv, true);
		}
		yield return new WaitForSeconds(0.6f);
		this.FinishAnimation();
		yield break;
	}

	[SerializeField]
	private GameObject levelupObj;

	private tk2dSprite levelupSprite;

	[SerializeField]
	private AudioClip levelUpSe;

	private bool isAnim;

	private float animTimer;

	private int animState;

	private static readonly float[] animTimes = new float[]
	{
		0.2f,
		0.3f,
		0.2f
	};

	/// <summary>
	/// The sprite moves from -10 to 0 in stage 0, and from 0 to 10 in stage 2.
	/// </summary>
	private static readonly float levelMoveLen = 10f;

	private Action whenAnimationCompleted;
}
