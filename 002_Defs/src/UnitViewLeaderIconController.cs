/*
 * Plays a short pulse on a leader skill icon and picks which icon sprite it shows. Awake caches
 * the icon sprite, the mask sprite and every tk2dSprite on this object and its children. Play arms
 * the pulse and a one-shot callback, and Update drives the pulse through DoAnimation. When the 0.3
 * s run ends, scales and the mask are reset and the callback fires. SetSprite chooses the sprite
 * name from IsFriend and the static flag.
 */
using System;
using UnityEngine;

public class UnitViewLeaderIconController : MonoBehaviour
{
	public GameObject IconObj;
	private tk2dSprite iconSprite;

	public GameObject MaskObj;
	private tk2dSprite maskSprite;

	private tk2dSprite[] sprites;

	public bool IsFriend;

	public bool IsMpPlayer;

	private bool isAnimation;

	private readonly float animationTime = 0.3f;

	private float animationTimer;

	private Action whenEnd;

	public bool Playing
	{
		get
		{
			return this.isAnimation;
		}
	}

	private void Awake()
	{
		this.iconSprite = this.IconObj.GetComponent<tk2dSprite>();
		this.maskSprite = this.MaskObj.GetComponent<tk2dSprite>();
		this.sprites = base.gameObject.GetComponentsInChildren<tk2dSprite>();
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.DoAnimation(Time.deltaTime);
	}

	private void DoAnimation(float delaTime)
	{
		if (!this.isAnimation)
		{
			return;
		}
		this.animationTimer += delaTime;
		if (this.animationTimer < this.animationTime)
		{
			// Half a sine period over the animation time, so t rises 0 to 1 at 0.15 s and falls
			// back to 0.
			float t = Mathf.Sin(180f * this.animationTimer / this.animationTime * Mathf.Deg2Rad);
			// Scale peaks at 1.4 and mask alpha at 1 midway; at 0.075 s, t is sin 45° ≈ 0.71,
			// which gives a scale of about 1.28.
			float scale = Mathf.Lerp(1f, 1.4f, t);
			this.maskSprite.color = new Color(1f, 1f, 1f, t);
			foreach (tk2dSprite sprite in this.sprites)
			{
				sprite.scale = Vector3.one * scale;
			}
		}
		else
		{
			this.maskSprite.color = new Color(1f, 1f, 1f, 0f);
			foreach (tk2dSprite tk2dSprite2 in this.sprites)
			{
				tk2dSprite2.scale = Vector3.one;
			}
			// The callback runs before isAnimation is cleared, so Playing still reports true
			// inside it; it is then dropped, so it fires once.
			if (this.whenEnd != null)
			{
				this.whenEnd();
				this.whenEnd = null;
			}
			this.animationTimer = 0f;
			this.isAnimation = false;
		}
	}

	public void Play(Action _whenEnd)
	{
		// Calling Play again mid-pulse replaces the pending callback without running it and
		// restarts the timer from zero.
		this.whenEnd = _whenEnd;
		this.animationTimer = 0f;
		this.isAnimation = true;
	}

	public void OffMask()
	{
		this.maskSprite.color = new Color(1f, 1f, 1f, 0f);
	}

	public void SetSprite(bool isStatic)
	{
		// An inactive object keeps its current sprite.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		string spriteName = string.Empty;
		base.gameObject.SetActive(true);
		// Friend icons use one pair of names and all others use a second pair; the static flag
		// picks within each pair.
		if (this.IsFriend)
		{
			if (isStatic)
			{
				spriteName = "ico_lskill05";
			}
			else
			{
				spriteName = "ico_lskill04";
			}
		}
		else if (isStatic)
		{
			spriteName = "ico_lskill03";
		}
		else
		{
			spriteName = "ico_lskill01";
		}
		if (!string.IsNullOrEmpty(spriteName))
		{
			this.iconSprite.spriteId = this.iconSprite.GetSpriteIdByName(spriteName);
		}
	}
}
