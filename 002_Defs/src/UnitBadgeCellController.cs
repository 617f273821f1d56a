/*
 * A badge cell that holds one badge item under badgeAnchor. It tracks the badge id, level and
 * joint flag, and forwards model queries to the item, returning 0 or false when the cell is empty.
 * SetBadge, SetEmptyBadge and SetRemove create the item on demand. Dispose hands a normal item
 * back to CommonFactory but destroys a remove marker outright. While the selection marker is
 * active, its alpha pulses in Update.
 */
using System;
using UnityEngine;

public class UnitBadgeCellController : MonoBehaviour
{
	public int Id
	{
		get
		{
			return this.id;
		}
	}

	public int Lv
	{
		get
		{
			return this.lv;
		}
	}

	public bool JointVisible
	{
		get
		{
			return this.jointVisible;
		}
	}

	public int AutoPri
	{
		get
		{
			if (this.badge == null)
			{
				return 0;
			}
			return this.badge.AutoPri;
		}
	}

	public int Seq
	{
		get
		{
			if (this.badge == null)
			{
				return 0;
			}
			return this.badge.Seq;
		}
	}

	public int Slot
	{
		get
		{
			if (this.badge == null)
			{
				return 0;
			}
			return this.badge.Slot;
		}
	}

	public bool IsUnique
	{
		get
		{
			if (this.badge == null)
			{
				return false;
			}
			return this.badge.IsUnique;
		}
	}

	public bool Selected
	{
		get
		{
			// Reports false when no selectObj is assigned.
			return !(this.selectObj == null) && this.selectObj.activeSelf;
		}
		set
		{
			if (this.selectObj == null)
			{
				return;
			}
			this.selectObj.Active(value);
			// Resetting rad restarts the pulse at full brightness, since cos 0 gives 1.
			this.rad = 0f;
		}
	}

	public bool IsRemove
	{
		get
		{
			return this.isRemove;
		}
	}

	public virtual void Dispose()
	{
		this.Selected = false;
		this.id = 0;
		this.lv = 0;
		if (this.badge != null)
		{
			// Remove markers come from MenuFactory, so they are destroyed rather than passed to
			// CommonFactory.DestroyBudge.
			if (this.isRemove)
			{
				global::UnityEngine.Object.Destroy(this.badge.gameObject);
			}
			else
			{
				CommonFactory.Instance.DestroyBudge(this.badge.gameObject);
			}
			this.badge = null;
		}
		this.isRemove = false;
	}

	public virtual void SetBadge(int _id, int _lv, bool jointVisible_ = true)
	{
		this.id = _id;
		this.lv = _lv;
		this.jointVisible = jointVisible_;
		// An id of 0 records the empty state but leaves any existing item as it is.
		if (_id == 0)
		{
			return;
		}
		this.CreateBadge();
		this.badge.Setup(this.id, this.lv, this.jointVisible);
	}

	public void SetRemove()
	{
		// CreateBadgeRemove does nothing when an item already exists, so the remove marker appears
		// only on a cell with no item.
		this.id = 0;
		this.lv = 0;
		this.isRemove = true;
		this.CreateBadgeRemove();
	}

	public void SetTutorialArrow()
	{
		// No arrow is created for an empty cell.
		if (this.id == 0)
		{
			return;
		}
		GameManager.Instance.CreateTutorialArrow(GameUtility.Dir.Bottom, this.badgeAnchor.transform, 50f, false);
		GameUtility.ChangeLayersRecursively(this.badgeAnchor, base.gameObject.layer);
	}

	protected virtual void Awake()
	{
		if (this.selectObj != null)
		{
			this.selectMark = this.selectObj.GetComponent<tk2dSlicedSprite>();
			this.selectObj.Deactive();
		}
	}

	protected virtual void Update()
	{
		if (this.selectObj != null && this.selectObj.activeSelf)
		{
			// The pulse ranges from 0.5 to 1.0 and is scaled by alpha. rad grows by 2π per second,
			// so the marker completes one cycle each second.
			float pulse = Mathf.Cos(this.rad) * 0.25f + 0.75f;
			this.rad += 6.28318548f * Time.deltaTime;
			Color color = this.selectMark.color;
			color.a = pulse * this.alpha;
			this.selectMark.color = color;
		}
	}

	protected void SetEmptyBadge()
	{
		this.id = 0;
		this.lv = 0;
		this.CreateBadge();
		this.badge.SetupEmptyBadge(false);
	}

	protected void CreateBadge()
	{
		// An existing item is reused; creation is skipped whenever any item, including a remove
		// marker, is present.
		if (this.badge == null)
		{
			GameObject badgeObj = CommonFactory.Instance.CreateBudge();
			badgeObj.transform.parent = this.badgeAnchor.transform;
			badgeObj.transform.localPosition = Vector3.zero;
			badgeObj.transform.localScale = Vector3.one;
			// The new item takes this cell's layer, so it renders with the cell.
			GameUtility.ChangeLayersRecursively(badgeObj, base.gameObject.layer);
			this.badge = badgeObj.GetComponent<UnitBadgeItemController>();
		}
	}

	private void CreateBadgeRemove()
	{
		if (this.badge == null)
		{
			GameObject badgeObj = MenuFactory.Instance.CreateBadgeRemove();
			badgeObj.transform.parent = this.badgeAnchor.transform;
			badgeObj.transform.localPosition = Vector3.zero;
			badgeObj.transform.localScale = Vector3.one;
			GameUtility.ChangeLayersRecursively(badgeObj, base.gameObject.layer);
			this.badge = badgeObj.GetComponent<UnitBadgeItemController>();
		}
	}

	[SerializeField]
	protected bool isAwaken;

	[SerializeField]
	protected GameObject badgeAnchor;

	[SerializeField]
	protected GameObject selectObj;

	private tk2dSlicedSprite selectMark;

	protected int id;

	protected int lv;

	protected UnitBadgeItemController badge;

	private bool isRemove;

	protected bool jointVisible = true;

	protected float alpha = 1f;

	private float rad;
}
