/*
 * Controls one badge slot and extends the list cell with a default badge (defId/defLv) that Clear
 * restores, an enable flag, and a lazily read index. Build sets the slot's frame and decoration
 * sprites from its type, enable and frame flags. Build first calls Dispose through
 * ClearWithDefault, which drops the default and any opening effect, so Setup has to run after
 * Build to give the slot a default badge. SetBadge with id 0 falls through to Clear.
 */
using System;
using UnityEngine;

public class UnitBadgeSlotController : UnitBadgeCellController {

	protected int defId;
	protected int defLv;

	[SerializeField] protected GameObject slotImageObj;
	tk2dSprite slotImage;
    [SerializeField] protected GameObject decoImageObj;
    tk2dSprite decoImage;

    GameObject badgeOpenBgEff;
    float openingOffsetZ;

    bool enable;
    /// <summary>
    /// -1 means not yet read; the Index getter then takes the value from UITouchCellController once
    /// and caches it.
    /// </summary>
    int index = -1;

    public int Index
    {
        get 
		{
            if(index == -1)
            {
                var cell = gameObject.GetComponent<UITouchCellController>();
                index = cell.Index;
            }
            return index;
        }
        set
        {
            index = value;
        }
    }

	/// <summary>
	/// True only when a positive id equals the stored default, so an empty slot (id 0) is never
	/// default.
	/// </summary>
	public bool IsDefault { get { return id>0 && id == defId; } }
	public bool Enable { get { return enable; } }
	public bool HasBadge { get { return badge != null; } }
    public bool IsUniqueSlot{ get{ return Index == 0; } }
    protected bool EnableDefault { get { return defId > 0; } }

    public override void Dispose()
	{
		defId = 0;
		defLv = 0;

        ClearBadgeOpenEffect();
		base.Dispose ();
	}

    public void Build(bool _enable, bool isFrame, bool isUniqueSlot, Defs.Badge.BadgeSlotType type = Defs.Badge.BadgeSlotType.Normal, bool isEmpty = false)
    {
        UnityUtility.Active(slotImageObj);

		if (decoImageObj != null) UnityUtility.Deactive(decoImageObj);

        // Resets defId/defLv and removes any open effect before the sprites are set again.
        ClearWithDefault();
		
		enable = _enable;
        // An empty slot uses only the decoration object, shown with the empty sprite at z 0 and
        // scaled by about 4/3.
        if (isEmpty) {
			if (decoImageObj != null) {
				UnityUtility.Deactive(slotImageObj);
                UnityUtility.Active(decoImageObj);

				decoImage.SetSprite("mmk_slot_emp");
				TransformExtension.SetLocalPositionZ(decoImageObj.transform, 0f);
                decoImageObj.transform.localScale = new Vector3(1.33333f, 1.33333f);

            }
        }else if(isFrame)
		{
			slotImage.SetSprite(enable ? isUniqueSlot ? "mmk_frame_u_soul01" : "mmk_frame04" : "mmk_frame05");
		}
		else
		{
			if(enable)
			{
                UnityUtility.Deactive(slotImageObj);

            }
			else
            {
                // 超限か？
                slotImage.SetSprite(isAwaken ? "mms_slot_awk" : "mms_slot");
			}
		}

		if (type == Defs.Badge.BadgeSlotType.Open || type == Defs.Badge.BadgeSlotType.Opening)
		{
			if(decoImageObj != null)
			{
				if(enable)
				{
					decoImage.SetSprite("mmk_icon_key");
			        decoImageObj.transform.localPosition = 
			            new Vector3(23, 23, decoImageObj.transform.localPosition.z);

					if(type == Defs.Badge.BadgeSlotType.Opening && isFrame)
						slotImage.SetSprite("mmk_frame04");
				}
				else
				{
					decoImage.SetSprite("mmk_icon_lock");
			        decoImageObj.transform.localPosition = 
			            new Vector3(0, -5, decoImageObj.transform.localPosition.z);
			    }

				UnityUtility.Active(decoImageObj);
            }

            // The opening effect is attached at the slot's origin. The slot's z moves by the new
            // offset minus the previous one, so repeated Builds don't add up: with slot z 10 and
            // decoration z 2, the offset is 1.5 and z becomes 11.5, and a second Build keeps it at
            // 11.5.
            if (type == Defs.Badge.BadgeSlotType.Opening)
            {
                badgeOpenBgEff = MenuFactory.Instance.CreateBadgeOpenBgEff();
                badgeOpenBgEff.transform.parent = gameObject.transform;
                badgeOpenBgEff.transform.localPosition = Vector3.zero;
                GameUtility.ChangeLayersRecursively(badgeOpenBgEff, gameObject.layer);

                var pos = gameObject.transform.localPosition;
                var offsetZ = decoImageObj.transform.localPosition.z-0.5f;
                gameObject.transform.localPosition = new Vector3(
                    pos.x, pos.y, pos.z - openingOffsetZ + offsetZ);
                openingOffsetZ = offsetZ;
            }
        }
        else if (type == Defs.Badge.BadgeSlotType.Close)
		{
			if(decoImageObj != null)
			{
        		if(!isFrame) UnityUtility.Deactive(slotImageObj);
        
                if(isAwaken)
                {
                    slotImage.SetSprite("mms_fslot_awk");
                    UnityUtility.Active(slotImageObj);
                    UnityUtility.Deactive(decoImageObj);
                }
                else
                {
                    decoImage.SetSprite("mmk_frame07");
                    decoImageObj.transform.localPosition = 
                        new Vector3(0, 0, decoImageObj.transform.localPosition.z);
                    UnityUtility.Active(decoImageObj);
                }
            }
		}
        
		Selected = false;
	}

	/// <summary>
	/// With isCheckEnable, a disabled slot ignores the call; otherwise the badge becomes this
	/// slot's default.
	/// </summary>
	public void Setup(int id, int lv, bool isCheckEnable = true)
	{
        if(isCheckEnable && !Enable)
            return;
            
		defId = id;
		defLv = lv;
		SetBadge(id, lv, true);
	}

    public override void SetBadge(int _id, int _lv, bool jointVisible = true)
    {
        if(_id == 0)
        {
            Clear();
        }
        else
        {
            base.SetBadge(_id, _lv, jointVisible);
        }
    }

    /// <summary>
    /// Restores the default badge when there is one; otherwise it zeroes id and lv and returns the
    /// badge object to the factory.
    /// </summary>
    public void Clear()
    {
        if(EnableDefault)
        {
            id = defId;
            lv = defLv;
			badge.Setup(id, lv, true);   
        }
        else
        {
            id = 0;
            lv = 0;

            if(HasBadge)
            {
                CommonFactory.Instance.DestroyBudge(badge.gameObject);
                badge = null;
            }
        }
    }

	public void SetAlpha(float _alpha)
    {
		alpha = _alpha;

        // Only sprites whose objects are active are recolored, and their RGB is kept.
        if(slotImage != null && slotImageObj.activeSelf)
        {
			var c = slotImage.color;
            slotImage.color = new Color(c.r, c.g, c.b, _alpha);
        }
        if(decoImage != null && decoImageObj.activeSelf)
        {
			var c = decoImage.color;
            decoImage.color = new Color(c.r, c.g, c.b, _alpha);
        }
        if(badge != null)
        {
            badge.SetAlpha(_alpha);
        }
    }

    public void ClearBadgeOpenEffect()
    {
        if(badgeOpenBgEff != null)
        {
            MenuFactory.Instance.DestroyBadgeOpenBgEff(badgeOpenBgEff);
            badgeOpenBgEff = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        slotImage = slotImageObj == null ? null : slotImageObj.GetComponent<tk2dSprite>();
        decoImage =decoImageObj == null ? null : decoImageObj.GetComponent<tk2dSprite>();
    }

    void ClearWithDefault()
    {
        Dispose();
    }
}
