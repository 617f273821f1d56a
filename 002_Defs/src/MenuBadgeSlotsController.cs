/*
 * Ties a fixed set of badge slot objects to badge data and reports which badge was touched. Awake
 * builds the slot and collider arrays from slotObjs, using the same index for both. Setup fills
 * the slots through BadgeUtility and then hands them to the joint. OnUpdate maps a hit collider to
 * its slot. It calls the callback only for a slot that holds a badge, but reports the touch as
 * handled for any slot that is hit.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BadgeJointController))]
public class MenuBadgeSlotsController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] slotObjs;
    private UnitBadgeSlotController[] slots;
    private BadgeJointController joint;
    private BoxCollider[] colliders;

    public void Setup(BadgeModel[] badges, int slotNum, int extSlotNum, int evoSlotNum)
    {
        // The slots get their badges and adjusted state before joint.Setup receives them.
        BadgeUtility.SetupBadges(slots, badges, slotNum, extSlotNum, 0, evoSlotNum, false, false, false);
        BadgeUtility.AdjustSlotAll(slots);
        joint.Setup(slots);
    }

    public bool OnUpdate(Camera viewCamera, Action<int, int> selectAction)
    {
        if (!this.gameObject.activeSelf) return false;

        if (TouchUtility.IsTouching())
        {
            // A camera whose culling mask lacks this object's layer ends the check with no hit.
            if (0 == (1 << this.gameObject.layer & viewCamera.cullingMask)) return false;

            var ray = viewCamera.ScreenPointToRay(TouchUtility.GetPosition());
            RaycastHit hit;
            int idx = 0;
            foreach (var collider in colliders)
            {
                if (collider.Raycast(ray, out hit, 1e+08f))
                {

                    var slot = slots[idx];
                    // An empty slot still returns true below, so the touch is taken but nothing is
                    // selected.
                    if (slot.HasBadge)
                    {
                        selectAction(slot.Id, slot.Lv);
                    }

                    return true;
                }
                idx++;
            }
        }

        return false;
    }

    public void SetAlpha(float alpha)
    {
        foreach (var slot in slots)
        {
            slot.SetAlpha(alpha);
        }
    }

    private void Awake()
    {
        slots = new UnitBadgeSlotController[slotObjs.Length];
        colliders = new BoxCollider[slotObjs.Length];
        for (int i = 0; i < slotObjs.Length; i++)
        {
            slots[i] = slotObjs[i].GetComponent<UnitBadgeSlotController>();
            colliders[i] = slotObjs[i].GetComponent<BoxCollider>();
        }
        // RequireComponent on the class keeps a BadgeJointController on this object for this
        // lookup.
        joint = GetComponent<BadgeJointController>();
    }
}
