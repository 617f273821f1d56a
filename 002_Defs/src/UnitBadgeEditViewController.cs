/**
 *  @file   UnitBadgeEditViewController.cs
 *  @brief  魂強化コントローラー（スクリプト）
 *  @date   2013/08/07
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SmoothMoves;

/**
 *  @brief  class UnitBadgeEditViewController
 *  @date   2013/08/07
 *  @note   魂強化コントローラー（スクリプト）
 */
public class UnitBadgeEditViewController
    : UnitDoCompositionViewController
{
    #region Variable

    private const string TAG = "UnitBadgeEditViewController";

    /// <summary>
    /// slots runs parallel to slotsObj; Awake fills it by index.
    /// </summary>
    public GameObject[] slotsObj;
    private UnitBadgeSlotController[] slots;

    public GameObject explainObj;
    private UnitBadgeExplainController explain;

	public GameObject commitButton;
	private tk2dUIButton commit;

    private AlphaAnimationController alphaAnimation;

    private UIScrollViewController mScrollController;
    private UISlideAnimController mSlideAnimController;
    private bool isShowed;

    /// <summary>
    /// -1 means no slot is selected; IsSelectedSlot tests for this, and the clear methods reset to
    /// it.
    /// </summary>
    private int selectSlotIndex = -1;	// < 選択スロット

    /** テキストラベル*/
    [SerializeField]
    private TextLabel textLabel;

    [Serializable]
    private class TextLabel
    {
        public UIShadowTextController selectLabel;

        public void Setup()
        {
            UnityUtility.SetText(selectLabel, StringUtility.Menu.Units.UnitBadgeView.SELECT_LABEL);
        }
    }

    #endregion


    #region selection
    private UnitBadgeSlotController GetSlot(int index)
    {
        return slots[index];
    }

    /// <summary>
    /// Returns the first enabled slot without a badge, in slot order, or null when every enabled
    /// slot is filled.
    /// </summary>
    private UnitBadgeSlotController GetEmptySlot()
    {
        for (int cnt = 0; cnt < slots.Length; ++cnt)
        {
            UnitBadgeSlotController slot = slots[cnt];
            if (slot.Enable && !slot.HasBadge) return slot;
        }
        return null;
    }
    
    private int soulSlotOpenUnitCount;

    /// <summary>
    /// Write-only from outside. Init passes it to BadgeUtility.SetupBadges and CommitMessage passes
    /// it to ShowDoDialog, so it should be set before Initialize; if it is never set it stays 0.
    /// </summary>
    public int SoulSlotOpenUnitCount
    {
        set
        {
            this.soulSlotOpenUnitCount = value;
        }
    }

    /// <summary>
    /// A tapped cell is handled in one of three ways: placed straight into a slot, selected, or
    /// deselected.
    /// </summary>
    private void SelectItem(UnitBadgeCellController item)
    {
        UnitBadgeSlotController emptySlot = GetEmptySlot();

        // With nothing selected and a free slot available, the tap skips selection and puts the
        // cell's badge into the first free slot.
        if (this.selectedItem == null && emptySlot != null)	
		{
            this.selectedItem = item;
            this.SetBadgeToSlot(emptySlot);
        }
        else if (this.selectedItem == null || item.Id != this.selectedItem.Id)
        {
            if (this.selectedItem != null) this.selectedItem.Selected = false;
            this.selectedItem = item;
            this.selectedItem.Selected = true;

            this.explain.Setup(item.Id, item.Lv);
        }
        else
        {
            this.selectedItem.Selected = false;
            this.selectedItem = null;

            this.explain.Clear();
        }
    }

    private void ClearSelectItem()
    {
        if (this.selectedItem != null && this.selectedItem.Selected) this.selectedItem.Selected = false;
        this.selectedItem = null;
    }

    private bool IsSelectdCell
    {
        get
        {
            return (this.selectedItem != null);
        }
    }

    private bool IsSelectedSlot
    {
        get
        {
            return (this.selectSlotIndex != -1);
        }
    }

    /// <summary>
    /// Does not unselect any other slot; SlotMessage calls this only when no slot is selected.
    /// </summary>
    private void SelectSlot(int index)
    {
        this.selectSlotIndex = index;
        UnitBadgeSlotController slot = this.GetSlot(index);
        slot.Selected = true;
        this.explain.Setup(slot.Id, slot.Lv);
    }

    private void ClearSelectSlot(int index)
    {
        this.selectSlotIndex = -1;
		if (this.slots == null) return;
        UnitBadgeSlotController slot = this.GetSlot(index);
        slot.Selected = false;
    }

    private void ClearSelectSlots()
    {
        this.selectSlotIndex = -1;
		if (this.slots == null) return;
        foreach (UnitBadgeSlotController slot in this.slots)
        {
            slot.Selected = false;
        }
    }
    #endregion

    #region implements  Awake/Start
    //! MonoBehaviourコールバック関数(初回処理
    protected override void Awake()
    {
        base.Awake();
        this.explain = this.explainObj.GetComponent<UnitBadgeExplainController>();
        this.commit = this.commitButton.GetComponent<tk2dUIButton>();

        this.slots = new UnitBadgeSlotController[this.slotsObj.Length];
        for (int cnt = 0; cnt < this.slotsObj.Length; ++cnt)
        {
            this.slots[cnt] = this.slotsObj[cnt].GetComponent<UnitBadgeSlotController>();
        }

        this.mScrollController = this.gameObject.GetComponentInChildren<UIScrollViewController>();
        this.mSlideAnimController = this.gameObject.GetComponent<UISlideAnimController>();
        
        this.alphaAnimation = this.gameObject.GetComponent<AlphaAnimationController>();
    }

    //! MonoBehaviourコールバック関数(初回動作)
    protected override void Start()
    {
        // The view starts hidden and fully transparent. OnUpdate then drives the slots, the
        // explanation and the commit button to the same alpha as the alpha animation runs.
        this.mSlideAnimController.Hide(false, null);
        this.alphaAnimation.SetAlpha(0.0f);
		this.commit.Alpha = 0.0f;

        this.alphaAnimation.OnUpdate = delegate(float alpha) {
            foreach (UnitBadgeSlotController slot in this.slots)
            {
                slot.SetAlpha(alpha);
            }
            this.explain.SetAlpha(alpha);
			this.commit.Alpha = alpha;
        };

        base.Start();
        this.textLabel.Setup();
    }

    /// <summary>
    /// Passed to the scroll controller as the destroyer for badge cells when the list is disposed
    /// or reinitialized.
    /// </summary>
    private void DestroyItem(GameObject obj)
    {
        CommonFactory.Instance.DestroyBudgeCell(obj);
    }

    private void AddList(int id, int lv)
    {
        // Id 0 means no badge, so no cell is created for it.
        if (id == 0) return;
        GameObject obj = CommonFactory.Instance.CreateBudgeCell();
        UnitBadgeCellController cc = obj.GetComponent<UnitBadgeCellController>();
        cc.SetBadge(id, lv);
        obj.transform.parent = this.gameObject.transform;
        UIScrollCellController controller = obj.GetComponent<UIScrollCellController>();
        // Points the cell's target at this view before it joins the scroll list.
        controller.targetObject = this.gameObject;
        this.mScrollController.AddCell(controller);
    }

    private void DeleteCell(UnitBadgeCellController cell)
    {
        if (cell == null) return;
        // The cell leaves CellArray before it is destroyed, so the list never holds a destroyed
        // object.
        this.mScrollController.CellArray.Remove(cell.gameObject);
        CommonFactory.Instance.DestroyBudgeCell(cell.gameObject);
    }
    #endregion

    #region virtual methods implemention

    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        // While isShowed is false every message handler returns early; it becomes true only after
        // the slide-in.
        this.isShowed = false;
        
        this.mScrollController.OnLock();

        this.Init();

        ClearSelectItem();

        this.alphaAnimation.StartAppear(null);

        this.mSlideAnimController.Show(animated, delegate()
        {
            // The tutorial hint images show until that extended tutorial is cleared, and it is
            // marked clear only when the dialog returns true.
            if (!TutorialManager.Instance.IsExtTutorialClear(1051))
            {
                List<int> hintImageIds = TutorialManager.GetExtTutorialAssetIds(1051);
                DialogManager.Instance.ShowTutorialImages(hintImageIds, false, GameUtility.DialogPosition.Middle, delegate(bool result)
                {
                    if (result)
                    {
                        int tutorialId = 1051;
                        TutorialManager.Instance.SetExtTutorialClear(tutorialId, null);
                    }
                });
            }

            this.isShowed = true;

            // Scrolling is unlocked only here, after the slide-in ends.
            this.mScrollController.OffLock();
            this.FinishShowAnimation();
        });
    }

    private void Init()
    {
        UnitModel unit = UserManager.Instance.User.GetUnit(MenuManager.Instance.compositionSelectedUserUnitId);
        IList<UnitModel> materials = MenuManager.Instance.CompositionSelectedMaterials;

        /** アイテムリスト取得 */
        Dictionary<int, BadgeModel> baseBadges = new Dictionary<int, BadgeModel>(UnityUtility.IntComparer);
        // The unit's own badges must have distinct ids, because Dictionary.Add throws on a
        // repeated key.
        foreach (BadgeModel badge in unit.Badges)
        {
            baseBadges.Add(badge.id, badge.Copy());
        }

        Dictionary<int, BadgeModel> badges = new Dictionary<int, BadgeModel>(UnityUtility.IntComparer);
        foreach (UnitModel m in materials)
        {
            foreach (BadgeModel badge in m.Badges)
            {
                // A material badge whose id the unit already has is merged into that slot badge
                // with AddValidLv instead of becoming a list cell.
                if (baseBadges.ContainsKey(badge.id))
                {
                    baseBadges[badge.id].AddValidLv(badge.lv);
                    continue;
                }

                // Repeated ids among the materials merge into one list entry. Example: two
                // materials that each carry id 7 produce one cell for 7, whose entry received
                // AddValidLv with the second badge's lv.
                if (badges.ContainsKey(badge.id))
                {
                    badges[badge.id].AddValidLv(badge.lv);
                    continue;
                }
                badges.Add(badge.id, badge.Copy());
            }
        }

        // Slots are filled only from the merged base badges; the material-only badges go to the
        // scroll list below.
        BadgeUtility.SetupBadges(this.slots, UnityUtility.ToValueArray(baseBadges), unit.BadgeSlot, unit.ExtSlot, soulSlotOpenUnitCount, unit.EvoBadgeSlot, true, false);
        foreach (BadgeModel badge in badges.Values)
        {
            this.AddList(badge.id, badge.lv);
        }

        Sort();
    }

    /// <summary>
    /// Slots are disposed right away, but the list cells are destroyed only after the slide-out.
    /// The scroll stays locked in between.
    /// </summary>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);
        this.isShowed = false;

        this.mScrollController.Stop();
        this.mScrollController.OnLock();
        foreach (UnitBadgeSlotController slot in this.slots)
        {
            slot.Dispose();
        }
        
        this.alphaAnimation.StartDisappear(null);

        this.mSlideAnimController.Hide(animated, delegate()
        {
            this.mScrollController.Dispose(this.DestroyItem);
            
            this.mScrollController.OffLock();
            this.FinishHideAnimation();
        });
    }
    #endregion

    #region state methods
    private UnitBadgeCellController selectedItem;
    
    //! trigger methods
    public void TopMessage(GameObject obj)
    {
        if (!this.isShowed) return;
        this.mScrollController.Top(false, true);
    }

    public void BottomMessage(GameObject obj)
    {
        if (!this.isShowed) return;
        this.mScrollController.Bottom(false, true);
    }

    public void TopPageMessage(GameObject obj)
    {
        if (!this.isShowed) return;
        this.mScrollController.Top(true, true);
    }

    public void BottomPageMessage(GameObject obj)
    {
        if (!this.isShowed) return;
        this.mScrollController.Bottom(true, true);
    }

    /// <summary>
    /// Tapping a slot does one of three things. With a cell selected, the cell's badge goes into
    /// the slot. With a slot already selected, the two slots swap badges. Otherwise the tapped slot
    /// becomes selected. Disabled slots ignore taps.
    /// </summary>
    public void SlotMessage(GameObject slotObj)
    {
        if (!this.isShowed) return;
        UnitBadgeSlotController slot = slotObj.GetComponent<UnitBadgeSlotController>();
        if (!slot.Enable) return;
        if (this.IsSelectdCell)
        {
            this.SetBadgeToSlot(slot);
            SoundManager.Instance.PlayOK();
        }
        else if (this.IsSelectedSlot)
        {
            if (this.selectSlotIndex != slot.Index)
            {
                UnitBadgeSlotController ss = this.GetSlot(this.selectSlotIndex);
                int ss_id = 0;
                int ss_lv = 0; 
                // A default badge counts as id 0 and lv 0 in the swap, so it is never carried to
                // the other slot.
                if (ss.HasBadge && !ss.IsDefault) 
                {
                    ss_id = ss.Id; ss_lv = ss.Lv;
                }

                UnitBadgeSlotController sss = this.GetSlot(slot.Index);
                int sss_id = 0;
                int sss_lv = 0; 
                if (sss.HasBadge && !sss.IsDefault) 
                {
                    sss_id = sss.Id; sss_lv = sss.Lv;
                }

                // Example: slot 0 holds A at lv 3 and slot 2 holds B at lv 1; tapping slot 0 and
                // then slot 2 leaves B lv 1 in slot 0 and A lv 3 in slot 2. Tapping the same slot
                // twice just cancels.
                ss.SetBadge(sss_id, sss_lv);
                sss.SetBadge(ss_id, ss_lv);
                SoundManager.Instance.PlayOK();
            }
            else
            {
                SoundManager.Instance.PlayCancel();
            }

            // The slot selection is always cleared after the second tap, whether or not a swap
            // happened.
            this.ClearSelectSlots();
            this.explain.Clear();
        }
        else
        {
            this.SelectSlot(slot.Index);
            SoundManager.Instance.PlayOK();
        }
    }

    /// <summary>
    /// Requires a selected cell. A non-default badge already in the slot goes back to the list as a
    /// new cell, the selected cell is deleted, and the list is re-sorted by Seq.
    /// </summary>
    private void SetBadgeToSlot(UnitBadgeSlotController slot)
    {
        /** バッジリストにスロット内のバッジを戻す*/
        if (slot.HasBadge && !slot.IsDefault)
        {
            this.AddList(slot.Id, slot.Lv);
        }

        slot.SetBadge(this.selectedItem.Id, this.selectedItem.Lv);
        this.explain.Setup(this.selectedItem.Id, this.selectedItem.Lv);
        this.DeleteCell(this.selectedItem);
        this.ClearSelectItem();
        this.Sort();
    }

    //! trigger methods
    public void RecievedCellMessage(GameObject obj)
    {
        if (!this.isShowed) return;
        UnitBadgeCellController cell = obj.GetComponent<UnitBadgeCellController>();

        //バッジセルをタップしたのでスロットにはまているバッジとセルをスワップする
        if (this.IsSelectedSlot)
        {
            UnitBadgeSlotController slot = this.GetSlot(this.selectSlotIndex);
            /** バッジリストにスロット内のバッジを戻す*/
            if (slot.HasBadge && !slot.IsDefault)
            {
                this.AddList(slot.Id, slot.Lv);
            }

            slot.SetBadge(cell.Id, cell.Lv);
            this.explain.Setup(cell.Id, cell.Lv);
            this.DeleteCell(cell);

            this.Sort();
            this.ClearSelectSlots();
		}
        else
        {
            this.SelectItem(cell);
        }
        
        SoundManager.Instance.PlayOK();
    }

    public void RecievedCellLongMessage(GameObject obj)
    {
        if (!this.isShowed) return;
    }

    /// <summary>
    /// Auto-arrange. Every non-default slot badge returns to the list, the list is ranked by
    /// AdviceSorter into a queue, the cells are destroyed, and the slots are refilled from the
    /// front of the queue. Whatever is left goes back into the list.
    /// </summary>
    public void AdviceMessage(int index)
    {
        if (!this.isShowed) return;

        foreach (UnitBadgeSlotController slot in this.slots)
        {
            /** バッジリストにスロット内のバッジを戻す*/
            if (slot.HasBadge && !slot.IsDefault)
            {
                this.AddList(slot.Id, slot.Lv);
            }
            slot.Clear();
        }

        List<GameObject> cellArray = mScrollController.CellArray;
        cellArray.Sort(new AdviceSorter());

        Queue<BadgeModel> baseBadges = new Queue<BadgeModel>(cellArray.Count);
        foreach(GameObject cellObj in cellArray)
        {
            UnitBadgeCellController cell = cellObj.GetComponent<UnitBadgeCellController>();
            baseBadges.Enqueue(new BadgeModel(cell.Id, cell.Lv));
        }

        // The ranking has already been copied into the queue, so the cells can be destroyed here;
        // the leftovers are recreated from the queue afterwards.
        this.mScrollController.Initialize(true, DestroyItem);

        Action<UnitBadgeSlotController> Assign = delegate(UnitBadgeSlotController slot)
        {
            BadgeModel badge = baseBadges.Dequeue();
            slot.SetBadge(badge.id, badge.lv);
        };

        // First pass: enabled slots that are still empty take badges in ranking order. Example: a
        // queue of X then Y and two empty enabled slots leaves X in slot 0 and Y in slot 1.
        foreach(UnitBadgeSlotController slot in this.slots)
        {
            // Stops at the first disabled slot, so enabled slots after a disabled one are not
            // filled.
            if (!slot.Enable) break;
            if (slot.HasBadge) continue;
            if (baseBadges.Count == 0) break;

            Assign(slot);
        }

        // Second pass: the queue head replaces a slot's badge when it ranks higher, judged by a
        // higher autoPri, then a higher lv, then a lower seq. If it does not rank higher, the same
        // head is tried against the next slot.
        foreach(UnitBadgeSlotController slot in this.slots)
        {
            if (!slot.Enable) break;
            if (baseBadges.Count == 0) break;

            BadgeModel badge = baseBadges.Peek();
            BadgeMasterModel badgeMaster = MasterManager.Instance.GetBadge(badge.id);

            // Example: slot AutoPri 1 against badge autoPri 2 assigns. With equal autoPri, slot Lv
            // 3 against badge lv 4 assigns. With equal autoPri and lv, slot Seq 10 against badge
            // seq 5 assigns.
            if (slot.AutoPri < badgeMaster.autoPri) {
                Assign(slot);
            } else if (slot.AutoPri == badgeMaster.autoPri) {
                if (slot.Lv < badge.lv) {
                    Assign(slot);
                } else if (slot.Lv == badge.lv && slot.Seq > badgeMaster.seq) {
                    Assign(slot);
                }
            }
        }

        foreach (BadgeModel badge in baseBadges)
        {
            AddList(badge.id, badge.lv);
        }

        this.ClearSelectItem();
        this.ClearSelectSlots();
        this.explain.Clear();
        this.Sort();
    }

    public void ClearMessage(int index)
    {
        if (!this.isShowed) return;

        // Every non-default slot badge goes back to the list and every slot is cleared, which
        // resets the layout.
        foreach (UnitBadgeSlotController slot in this.slots)
        {
            /** バッジリストにスロット内のバッジを戻す*/
            if (slot.HasBadge && !slot.IsDefault)
            {
                this.AddList(slot.Id, slot.Lv);
            }
            slot.Clear();
        }

        ClearSelectItem();
        ClearSelectSlots();
        this.explain.Clear();
        this.Sort();
    }

    public void CommitMessage(int index)
    {
        if (!this.isShowed) return;

        bool emptySlot = false;
        List<BadgeModel> badges = new List<BadgeModel>();
        // Every slot holding a badge is sent, default badges included. emptySlot becomes true only
        // for an enabled slot with no badge.
        foreach (UnitBadgeSlotController slot in this.slots)
        {
            if (slot.HasBadge)
            {
                badges.Add(new BadgeModel(slot.Id, slot.Lv));
            }
            else if (slot.Enable)
            {
                emptySlot = true;
            }
        }

        Action action = delegate()
        {
            this.ShowDoDialog(
                UserManager.Instance.User.GetUnit(MenuManager.Instance.compositionSelectedUserUnitId), 
                MenuManager.Instance.CompositionSelectedMaterials,
                soulSlotOpenUnitCount,
                badges.ToArray(),
                delegate()
                {
                    this.CreateResultView();
                }
            );
        };

        // A confirmation is asked only when an enabled slot is empty while badges remain in the
        // list; otherwise the composition dialog opens directly.
        if (emptySlot && mScrollController.Count > 0)
        {
            DialogManager.Instance.ShowYesNoDialog(StringUtility.DIALOG_TITLE_EMPTY_SLOT, StringUtility.DIALOG_EXPLAIN_EMPTY_SLOT, StringUtility.CONTINUE, StringUtility.BACK, delegate()
                {
                    action();
                }, null);
        }
        else
        {
            action();
        }
    }

    public void CreateResultView()
    {
        // When the result overlay closes, one view controller is popped without animation.
        OverlayManager.Instance.ShowCompositionResult(delegate()
        {
            // 魂画面の再表示
            Navigation.PopViewController(1, false);
        }, null);
    }
    #endregion

    private void Sort()
    {
        this.mScrollController.Sort(new Sorter());
    }

    /// <summary>
    /// Ranks cells with nulls first, then higher AutoPri, then higher Lv, then lower Seq. Example:
    /// A (pri 2, lv 1) against B (pri 1, lv 5) gives 1 - 2 = -1, so A comes first.
    /// </summary>
    private class AdviceSorter : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null)
            {
                return -1;
            }
            else if (y == null)
            {
                return 1;
            }

            GameObject obj = x;
            GameObject other = y;
            
            UnitBadgeCellController controller = obj.GetComponent<UnitBadgeCellController>();
            UnitBadgeCellController otherController = other.GetComponent<UnitBadgeCellController>();

            int diffAu = otherController.AutoPri - controller.AutoPri;
            if (diffAu != 0) return diffAu;

            int diffLv = otherController.Lv - controller.Lv;
            if (diffLv != 0) return diffLv;

            return controller.Seq - otherController.Seq;
        }
    }

    /// <summary>
    /// Orders cells by ascending Seq, with nulls first; every list change ends by sorting with
    /// this.
    /// </summary>
    private class Sorter : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            if (x == null && y == null)
            {
                return 0;
            }
            else if (x == null)
            {
                return -1;
            }
            else if (y == null)
            {
                return 1;
            }

            GameObject obj = x;
            GameObject other = y;
            
            UnitBadgeCellController controller = obj.GetComponent<UnitBadgeCellController>();
            UnitBadgeCellController otherController = other.GetComponent<UnitBadgeCellController>();

            return controller.Seq - otherController.Seq;
        }
    }
}
