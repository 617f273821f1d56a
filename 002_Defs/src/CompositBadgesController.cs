/*
 * Keeps a row of badge slots built from one template object. Setup and SetupNormal first tear down
 * the previous row. They then clone the template into the requested number of slots, laid out
 * around its original position, and fill the slots from the badge list. PlayBadgeAnimation and
 * SetupEmptyBadge load the shared queue and animate slots in sequence: each slot's completion
 * callback starts the next index, and whenEnd runs once the queue is empty. Awake must run before
 * any slots are created, because it records the template position and the joint component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompositBadgesController : MonoBehaviour
{
    /// <summary>
    /// Returns 0 before the first setup and after DestoryBadges, since both leave badges null.
    /// </summary>
    public int BadgeCount
    {
        get
        {
            if (this.badges == null)
            {
                return 0;
            }
            return this.badges.Length;
        }
    }

    public void Setup(List<BadgeModel> badgeModels, int num, UnitModel prevUnit = null)
    {
        this.DestoryBadges();
        // The old slots are destroyed even on this early return, so a null list or a num of 0
        // leaves no slots and BadgeCount at 0.
        if (badgeModels == null || num == 0)
        {
            return;
        }
        this.CreateBadges(num);
        // With a previous unit, BadgeUtility places the models using that unit's BadgeSlot,
        // ExtSlot and EvoBadgeSlot, and the joint controller is rebuilt over the new slots.
        // Otherwise each model goes into the slot with the same list index.
        if (prevUnit != null)
        {
            BadgeUtility.SetupBadges(this.badges, badgeModels.ToArray(), prevUnit.BadgeSlot, prevUnit.ExtSlot, 0, prevUnit.EvoBadgeSlot, true, false, false);
            BadgeUtility.AdjustSlotAll(this.badges);
            this.joint.Setup(this.badges);
        }
        else
        {
            // The loop runs over badgeModels.Count, not num, so the list must not be longer than
            // num. Null entries leave their slot untouched.
            for (int i = 0; i < badgeModels.Count; i++)
            {
                if (badgeModels[i] != null)
                {
                    this.badges[i].Setup(badgeModels[i].id, badgeModels[i].lv, false);
                }
            }
        }
    }

    public void SetupNormal(List<BadgeModel> badgeModels, int num, bool isFrame)
    {
        this.DestoryBadges();
        // Joint links from an earlier Setup are cleared before the plain layout is built.
        if (this.joint != null)
        {
            this.joint.Clear();
        }
        if (badgeModels == null || num == 0)
        {
            return;
        }
        this.CreateBadges(num);
        for (int i = 0; i < badgeModels.Count; i++)
        {
            if (badgeModels[i] != null)
            {
                // Each slot is rebuilt as a Normal slot before its badge is set. The third Build
                // argument is true only for index 0.
                this.badges[i].Build(true, isFrame, i == 0, Defs.Badge.BadgeSlotType.Normal, false);
                this.badges[i].Setup(badgeModels[i].id, badgeModels[i].lv, false);
            }
        }
    }

    public void PlayBadgeAnimation(List<BadgeModel> newBadgeModels, Action whenEnd)
    {
        // A null list completes at once, so whenEnd must be non-null on this path.
        if (newBadgeModels == null)
        {
            whenEnd();
            return;
        }
        // The queue is a copy, so later changes to the caller's list do not affect the running
        // sequence. Playback starts at slot 0, and the queue must not hold more entries than there
        // are slots.
        this.que = new Queue<BadgeModel>(newBadgeModels);
        this.PlayBadgeAnimationInternal(0, whenEnd, false);
    }

    public void SetupEmptyBadge(int index, Action whenEnd, bool isOpenSlot)
    {
        this.que = new Queue<BadgeModel>();
        // A single model with id 0 sends the slot down its new-badge path, which rebuilds the slot
        // without a badge.
        this.que.Enqueue(new BadgeModel(0, 0, false));
        this.PlayBadgeAnimationInternal(index, whenEnd, isOpenSlot);
    }

    private void Awake()
    {
        this.joint = base.gameObject.GetComponent<BadgeJointController>();
        // basePos is taken before any layout; CreateBadges positions every slot relative to it, so
        // moving the template during layout does not shift later layouts.
        this.basePos = this.badgeObj.transform.localPosition;
    }

    private void CreateBadges(int num)
    {
        // Slot 0 is the template itself; only slots 1 to num-1 are clones, parented beside it. num
        // must be at least 1.
        this.badges = new CompositUnitBadgeSlotController[num];
        this.badges[0] = this.badgeObj.GetComponent<CompositUnitBadgeSlotController>();
        for (int i = 1; i < this.badges.Length; i++)
        {
            GameObject copy = UnityEngine.Object.Instantiate<GameObject>(this.badgeObj);
            copy.transform.parent = this.badgeObj.transform.parent;
            this.badges[i] = copy.GetComponent<CompositUnitBadgeSlotController>();
        }
        for (int j = 0; j < this.badges.Length; j++)
        {
            // Each position comes from the slot's index and the total count around basePos, with
            // Offset passed for both of the last two arguments. Index records each slot's place in
            // the row.
            this.badges[j].transform.localPosition = MenuUtility.GetUpperCenterLayoutPosition(j, this.badges.Length, this.basePos, 5, Offset, Offset);
            this.badges[j].Index = j;
        }
    }

    private void DestoryBadges()
    {
        if (this.badges == null)
        {
            return;
        }
        // The template slot is reset and disposed but kept; only the clones are destroyed.
        this.badges[0].ResetDefault();
        this.badges[0].Dispose();
        for (int i = 1; i < this.badges.Length; i++)
        {
            this.badges[i].Dispose();
            UnityEngine.Object.Destroy(this.badges[i].gameObject);
        }
        this.badges = null;
    }

    private void PlayBadgeAnimationInternal(int index, Action whenEnd, bool isOpenSlot = false)
    {
        // The callback captures i, so when slot i finishes, the next call uses i + 1. For example,
        // a queue of three models plays slots 0, 1 and 2, and then the empty queue triggers
        // whenEnd.
        int i = index;
        if (this.que.Count > 0)
        {
            Defs.Badge.BadgeSlotType type = Defs.Badge.BadgeSlotType.Normal;
            // Only the first step uses isOpenSlot; the chained calls always pass false.
            if (isOpenSlot)
            {
                type = Defs.Badge.BadgeSlotType.Open;
            }
            BadgeModel badgeModel = this.que.Dequeue();
            this.badges[i].PlayBadgeAnimation(badgeModel.id, badgeModel.lv, delegate ()
            {
                this.PlayBadgeAnimationInternal(i + 1, whenEnd, false);
                return;
            }, type);
        }
        else if (whenEnd != null)
        {
            whenEnd();
        }
    }

    [SerializeField]
    private GameObject badgeObj;

    private static readonly float Offset = 80f;

    private CompositUnitBadgeSlotController[] badges;

    private BadgeJointController joint;

    /// <summary>
    /// Shared by both animation entry points; starting either one replaces any queue already in
    /// progress.
    /// </summary>
    private Queue<BadgeModel> que;

    private Vector3 basePos;
}
