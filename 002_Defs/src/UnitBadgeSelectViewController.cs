/*
 * Shows a badge-selection screen for the unit chosen for composition: a grid of badge slots, plus
 * a scroll list of badge cells the player can place into those slots. Init merges the unit's own
 * badges with badges from the selected material units, or from badge-type jewels. It fills the
 * slots with the unit's badges and lists the rest as cells after one "remove" cell. Taps on cells
 * and slots run through SlotMessage, RecievedCellMessage and SelectItem, which move badges between
 * slots and list. The selection is either one cell (selectedItem) or one slot (selectSlotIndex).
 * Input is ignored until the show animation ends, and CommitMessage sends the slot contents to a
 * confirmation dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitBadgeSelectViewController : UnitDoCompositionViewController
{
	private const string TAG = "UnitBadgeSelectViewController";

	#region Fields

	[SerializeField] GameObject slotObj;
    /// <summary>
    /// One controller per slot object laid out in Awake; the array length is
    /// Defs.Badge.OwnableSoulNumMax.
    /// </summary>
    UnitBadgeSlotController[] slots;
	[SerializeField] GameObject explainObj;
    UnitBadgeExplainController explain;
	[SerializeField] GameObject commitButton;
	tk2dUIButton commit;

    AlphaAnimationController alphaAnimation;

    [SerializeField]
    TextLabel textLabel;

    /// <summary>
    /// Passed unchanged to the composition dialogs in ShowConfirmDialog; it is only set from
    /// outside through the property below.
    /// </summary>
    int soulSlotOpenUnitCount;
    public int SoulSlotOpenUnitCount { set { soulSlotOpenUnitCount = value; } }

    UIScrollViewController mScrollController;
    UISlideAnimController mSlideAnimController;
    /// <summary>
    /// False from Initialize until the slide-in finishes and again from Finish on; every message
    /// handler returns early while it is false.
    /// </summary>
    bool isShowed;

    /// <summary>
    /// Badge ids whose merged level reported LevelOverflow in Init; CommitMessage uses it to flag
    /// those badges in the committed list.
    /// </summary>
    HashSet<int> levelOverflowBadgeIds = new HashSet<int>();

    /// <summary>
    /// Index of the slot picked as a swap source, or -1 when none; SlotMessage and
    /// RecievedCellMessage branch on it.
    /// </summary>
    int selectSlotIndex = -1;
    /// <summary>
    /// The badge cell currently picked in the list, possibly the remove cell; null when no cell is
    /// selected.
    /// </summary>
    UnitBadgeCellController selectedItem;
    bool IsSelectdCell { get { return selectedItem != null; } }
    bool IsSelectedSlot { get { return selectSlotIndex != -1; } }

    #endregion


    #region Monobehavior

	/// <summary>
	/// Scroll commands are ignored until the show animation has completed; Top/Bottom get paging
	/// true in the page variants.
	/// </summary>
	public void TopMessage(GameObject obj)
	{
		if (isShowed == false) return;
		mScrollController.Top(false, true);
	}
	public void BottomMessage(GameObject obj)
	{
		if (isShowed == false) return;
		mScrollController.Bottom(false, true);
	}
	public void TopPageMessage(GameObject obj)
	{
		if (isShowed == false) return;
		mScrollController.Top(true, true);
	}
	public void BottomPageMessage(GameObject obj)
	{
		if (isShowed == false) return;
		mScrollController.Bottom(true, true);
	}

    protected override void Awake()
    {
        base.Awake();

        // Component lookups are cached once here; explain and commit are used by every selection
        // handler and by the alpha callback.
        explain = explainObj.GetComponent<UnitBadgeExplainController>();
		commit = commitButton.GetComponent<tk2dUIButton>();
        const float TILE_SPAN_LEFT_RIGHT = 60f;
        const float TILE_SPAN_UP_DOWN = 61f;
        const int X_NUM = 7;
        Vector3 centerPos = slotObj.transform.localPosition;

        // Slot 0 reuses the template object from the scene and the rest are clones, so the
        // template itself becomes the first slot.
        slots = new UnitBadgeSlotController[Defs.Badge.OwnableSoulNumMax];

        for(int i = 0; i<slots.Length; ++i){
            GameObject obj = null;

            if(i == 0){
                obj = slotObj;
            }else{
	        	obj = UnityEngine.Object.Instantiate(slotObj) as GameObject;
                // Clones are parented beside the template and get their touch index here;
                // UnitBadgeSlotController.Index reads that value lazily, so it must be set before
                // first use. Slot 0 keeps the template's own index.
                obj.transform.parent = slotObj.transform.parent;
                UITouchCellController cell = obj.GetComponent<UITouchCellController>();
                cell.Index = i;
			}

            // The position is computed from the template's original position with 7 slots per row
            // and 60/61 spacing, so every slot, including slot 0, is repositioned.
            obj.transform.localPosition = MenuUtility.GetUpperCenterLayoutPosition(
                                i, 
                                slots.Length, 
                                centerPos, 
                                X_NUM, 
                                TILE_SPAN_LEFT_RIGHT, 
                                TILE_SPAN_UP_DOWN);

			slots[i] = obj.GetComponent<UnitBadgeSlotController>();
        }

        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();

        alphaAnimation = GetComponent<AlphaAnimationController>();
    }

    protected override void Start()
    {
        // The view starts hidden and fully transparent, so Initialize can fade and slide it in.
        mSlideAnimController.Hide(false, null);
        alphaAnimation.SetAlpha(0f);
        commit.Alpha = 0f;

        // One alpha value drives the slots, the explanation panel and the commit button, so all
        // fade together during StartAppear and StartDisappear.
        alphaAnimation.OnUpdate = (alpha) => {
            foreach(var i in slots){
                i.SetAlpha(alpha);
            }
            explain.SetAlpha(alpha);
			commit.Alpha = alpha;
        };

        base.Start();

        textLabel.Setup();
    }

    #endregion


    #region Override

    /// <summary>
    /// The scroll list is locked and isShowed stays false while the list is rebuilt and the
    /// slide-in plays; both are released only in the completion callback.
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);

        isShowed = false;
        
		mScrollController.OnLock();        
        Init();

        ClearSelectItem();

        alphaAnimation.StartAppear(null);

        mSlideAnimController.Show(animated, delegate {
            isShowed = true;
            mScrollController.OffLock();  
            FinishShowAnimation();
        });
    }
    /// <summary>
    /// Slots are disposed right away, but the scroll cells are torn down through DestroyItem only
    /// after the hide animation completes.
    /// </summary>
    protected override void Finish(bool animated)
    {
        base.Finish(animated);

        isShowed = false;
        mScrollController.Stop();
        mScrollController.OnLock();  

        foreach(var i in slots){
            i.Dispose();
        }

        alphaAnimation.StartDisappear(null);
        mSlideAnimController.Hide(animated, delegate {
            mScrollController.Dispose(DestroyItem);
            mScrollController.OffLock();
            FinishHideAnimation();
        });
    }

    #endregion

    #region Private Method
    /// <summary>
    /// Handles a tap on a list cell when no slot is selected and returns true when the tap cancels
    /// the selection, which picks the cancel sound. Tapping the remove cell twice clears it and
    /// returns true. With nothing or only the remove cell selected, a badge goes straight into the
    /// first enabled empty slot. Otherwise tapping a different badge id selects it and shows its
    /// explanation, and tapping the same id deselects it and returns true.
    /// </summary>
    bool SelectItem(UnitBadgeCellController item)
    {
        if(item.IsRemove)
        {
            if(selectedItem != null)
            {
                selectedItem.Selected = false;

                // Tapping the remove cell while it is already selected counts as cancelling it.
                if(selectedItem.IsRemove)
                {
                    selectedItem = null;

                    return true;
                }
                else
                {
                    selectedItem = item;
                    selectedItem.Selected = true;
                    explain.Clear();
                }
            }
            else
            {
                selectedItem = item;
                selectedItem.Selected = true;
            }
			return false;
        }

        // First enabled slot without a badge, or null when every enabled slot is filled; this
        // decides whether a tap places the badge directly.
        UnitBadgeSlotController slot = GetEmptySlot();

        if(selectedItem == null && slot != null)
        {
            selectedItem = item;
            SetBadgeToSlot(slot);

			return false;
        }
        else if(selectedItem != null && selectedItem.IsRemove && slot != null)
        {
            selectedItem.Selected = false;
            selectedItem = item;
            SetBadgeToSlot(slot);
            explain.Clear();

            return false;
        }
        else if(selectedItem == null || item.Id != selectedItem.Id)
        {
            if(selectedItem != null)
            {
                selectedItem.Selected = false;
            }
            selectedItem = item;
            selectedItem.Selected = true;
            explain.Setup(item.Id, item.Lv);
        }
        else
        {
            selectedItem.Selected = false;
            selectedItem = null;
            explain.Clear();

            return true;
        }
		return false;
    }

	/// <summary>
	/// Clears only the list-cell selection; the slot selection is kept in selectSlotIndex.
	/// </summary>
	void ClearSelectItem()
	{
		if (selectedItem != null && selectedItem.Selected)
		{
			selectedItem.Selected = false;
		}
		
		selectedItem = null;
	}

    void SelectSlot(int index)
    {
        selectSlotIndex = index;
        var slot = GetSlot(index);
        slot.Selected = true;
        explain.Setup(slot.Id, slot.Lv);
    }

    void ClearSelectSlot(int index)
    {
        selectSlotIndex = -1;

        if(slots == null)
            return;

        var slot = GetSlot(index);

        slot.Selected = false;
    }

    void ClearSelectSlots()
    {
        selectSlotIndex = -1;

        if(slots == null)
            return;
        
        foreach(var i in slots)
        {
            i.Selected = false;
        }
    }

	/// <summary>
	/// Passed to the scroll controller's Dispose: the remove cell is destroyed outright and badge
	/// cells go back through the factory.
	/// </summary>
	void DestroyItem(GameObject obj)
	{
        var budge = obj.GetComponent<UnitBadgeCellController>();
        if(budge.IsRemove == true)
        {
            GameObject.Destroy(obj);
        }else{
		    CommonFactory.Instance.DestroyBudgeCell(obj);
        }
	}

	/// <summary>
	/// Creates a list cell for a badge and adds it to the scroll list. Id 0 means no badge, so
	/// callers can pass an emptied slot's values without a check.
	/// </summary>
	void AddList(int id, int lv)
	{
        if(id == 0) return;

		var obj = CommonFactory.Instance.CreateBudgeCell();
        GameUtility.ChangeLayersRecursively(obj, gameObject.layer);
        var budge = obj.GetComponent<UnitBadgeCellController>();
        budge.SetBadge(id, lv);

        obj.transform.parent = gameObject.transform;
        var cell = obj.GetComponent<UIScrollCellController>();
        // The cell's messages are directed at this view, which is how RecievedCellMessage receives
        // taps.
        cell.targetObject = gameObject;
		mScrollController.AddCell(cell);	
	}

    void AddRemoveItem()
    {
        var obj = CommonFactory.Instance.CreateBudgeCell();
        GameUtility.ChangeLayersRecursively(obj, gameObject.layer);
        var budge = obj.GetComponent<UnitBadgeCellController>();
        budge.SetRemove();

        obj.transform.parent = gameObject.transform;
        var cell = obj.GetComponent<UIScrollCellController>();
        cell.targetObject = gameObject;
        mScrollController.AddCell(cell);	
    }

    /// <summary>
    /// Takes the cell out of the scroll list's array before handing its object back to the factory;
    /// null is ignored.
    /// </summary>
    void DeleteCell(UnitBadgeCellController cell)
    {
        if(cell == null)
            return;

        mScrollController.CellArray.Remove(cell.gameObject);
		CommonFactory.Instance.DestroyBudgeCell(cell.gameObject);
    }

	/// <summary>
	/// Builds the merged badge data. The unit's badges are keyed by id in one dictionary;
	/// Dictionary.Add throws if the unit holds two badges with the same id. Each material or jewel
	/// badge either raises the level of an existing entry through AddValidLv or adds a new unowned
	/// entry. For example, if the unit owns id 5 at lv 2 and a material carries id 5 at lv 3, the
	/// owned entry gets AddValidLv(3), and id 5 is recorded if it then reports LevelOverflow.
	/// </summary>
	void Init()
	{
		UnitModel unit = UserManager.Instance.User.GetUnit(MenuManager.Instance.compositionSelectedUserUnitId);

		Dictionary<int, BadgeModel> ownedBadgeDictionary = new Dictionary<int, BadgeModel>(UnityUtility.IntComparer);
        var ownedBadges = unit.Badges;
        foreach (var badge in ownedBadges)
        {
			ownedBadgeDictionary.Add(badge.id, badge.Copy());
        }

        Dictionary<int, BadgeModel> noOwnedBadgeDictionary = new Dictionary<int, BadgeModel>(UnityUtility.IntComparer);
        // Material units are used when that list is set; otherwise the selected jewels are used,
        // and only those of JewelType.Badge count.
        if (MenuManager.Instance.CompositionSelectedMaterials != null)
        {
			var materials = MenuManager.Instance.CompositionSelectedMaterials;
			foreach(UnitModel material in materials)
			{
				var mBadges = material.Badges;
				foreach(BadgeModel mBadge in mBadges)
				{
					int mBadgeId = mBadge.id;
					int mBadgeLv = mBadge.lv;

					if (ownedBadgeDictionary.ContainsKey(mBadgeId))
					{
						ownedBadgeDictionary[mBadgeId].AddValidLv(mBadgeLv);

                        if(ownedBadgeDictionary[mBadgeId].LevelOverflow){
                            levelOverflowBadgeIds.Add(mBadgeId);
                        }
					}
					else if(noOwnedBadgeDictionary.ContainsKey(mBadgeId))
					{
						noOwnedBadgeDictionary[mBadgeId].AddValidLv(mBadgeLv);

                        if(noOwnedBadgeDictionary[mBadgeId].LevelOverflow){
                            levelOverflowBadgeIds.Add(mBadgeId);
                        }
					}
					else
					{
						// The first time an unowned id is seen it is stored as a new model without
						// an overflow check; only later merges for the same id can record an
						// overflow.
						noOwnedBadgeDictionary.Add(mBadgeId, new BadgeModel(mBadgeId, mBadgeLv, false));
					}
				}
			}
		}
        else
        {
			var jewels = MenuManager.Instance.CompositionSelectedJewels;
			foreach(JewelModel jewel in jewels)
			{
				if (jewel.JewelType != JewelType.Badge	)
					continue;

				int mBadgeId = jewel.id;
				// For jewels, the jewel count is used as the badge level.
				int mBadgeLv = jewel.cnt;

				if (ownedBadgeDictionary.ContainsKey(mBadgeId))
				{
					ownedBadgeDictionary[mBadgeId].AddValidLv(mBadgeLv);

					if(ownedBadgeDictionary[mBadgeId].LevelOverflow){
						levelOverflowBadgeIds.Add(mBadgeId);
					}
				}
				else if(noOwnedBadgeDictionary.ContainsKey(mBadgeId))
				{
					noOwnedBadgeDictionary[mBadgeId].AddValidLv(mBadgeLv);

					if(noOwnedBadgeDictionary[mBadgeId].LevelOverflow){
						levelOverflowBadgeIds.Add(mBadgeId);
					}
				}
				else
				{
					noOwnedBadgeDictionary.Add(mBadgeId, new BadgeModel(mBadgeId, mBadgeLv, false));
				}
			}
		}

        // Owned badges go into slots, while only unowned badges become list cells. The remove cell
        // is added before them, so it is the first cell in the scroll list.
        SetupBadges(UnityUtility.ToValueArray(ownedBadgeDictionary));
        
        AddRemoveItem();

        foreach(var noOwnedBadgeValue in noOwnedBadgeDictionary.Values)
        {
            AddList(noOwnedBadgeValue.id, noOwnedBadgeValue.lv);
        }

        Sort();
        UpdateOwnedCount();
	}

    /// <summary>
    /// Slot i gets owned badge i when one exists, and every other slot is built as empty; slot 0 is
    /// always the unique slot. Build resets each slot's default badge and badges are set with
    /// SetBadge, not Setup, so these badges are not defaults and go back to the list when replaced.
    /// </summary>
    void SetupBadges(BadgeModel[] ownedBadges)
    {
        bool badgeEnableParent = true;
        for(int i = 0; i < Defs.Badge.OwnableSoulNumMax; ++i)
        {     
            var slot = slots[i];       

            if(ownedBadges != null && i < ownedBadges.Length)
            {
                bool isUniqueSlot = (i == 0);

                slot.Build(
                    true, 
                    badgeEnableParent, 
                    isUniqueSlot,
                    Defs.Badge.BadgeSlotType.Normal,
                    true);

                BadgeModel badge = ownedBadges[i];
        
                slot.SetBadge(badge.id, badge.lv);
            }
            else
            {
                slot.Build(
                    true,
                    badgeEnableParent,
                    isUniqueSlot: (i == 0),
                    type: Defs.Badge.BadgeSlotType.Empty,
                    isEmpty: true);
            }
        }
    }

    /// <summary>
    /// Handles a tap on a slot; disabled slots do nothing. With a cell selected, the remove cell
    /// empties the slot and a badge cell is placed into it. With a slot already selected, a
    /// different slot swaps badges with it, while the same slot cancels. With nothing selected, the
    /// tapped slot becomes the selection.
    /// </summary>
    void SlotMessage(GameObject slotObj)
    {
        if(isShowed == false)
            return;

        UnitBadgeSlotController slot = slotObj.GetComponent<UnitBadgeSlotController>();

        if(slot.Enable == false)
            return;

        if(IsSelectdCell)
        {
            if(selectedItem.IsRemove)
            {
                // Only a non-default badge goes back to the list, because Clear restores the
                // default badge into the slot anyway.
                if(slot.HasBadge && slot.IsDefault == false)
                {
                    AddList(slot.Id, slot.Lv);
                }
                ClearSelectSlots();
                slot.Clear();
                explain.Clear();
                Sort();

                selectedItem.Selected = false;
                selectedItem = null;

                SoundManager.Instance.PlayCancel();
            }
            else
            {
                SetBadgeToSlot(slot);
                SoundManager.Instance.PlayOK();
            }
        }
        else if(IsSelectedSlot)
        {
            // Default and empty slots count as id 0, and SetBadge(0) calls Clear, so a swap moves
            // only non-default badges. Each slot keeps or regains its own default.
            if(selectSlotIndex != slot.Index)
            {
                var selectSlot = GetSlot(selectSlotIndex);
                int selectBadgeId = 0;
                int selectBadgeLv = 0;
                if(selectSlot.HasBadge && selectSlot.IsDefault == false)
                {
                    selectBadgeId = selectSlot.Id;
                    selectBadgeLv = selectSlot.Lv;
                }

                int slotBadgeId = 0;
                int slotBadgeLv = 0;
                var targetSlot = GetSlot(slot.Index);
                if(targetSlot.HasBadge && targetSlot.IsDefault == false)
                {
                    slotBadgeId = targetSlot.Id;
                    slotBadgeLv = targetSlot.Lv;
                }

                selectSlot.SetBadge(slotBadgeId, slotBadgeLv);
                targetSlot.SetBadge(selectBadgeId, selectBadgeLv);

                SoundManager.Instance.PlayOK();
            }
            else
            {
                SoundManager.Instance.PlayCancel();
            }
            ClearSelectSlots();
            explain.Clear();
        }
        else
        {
            SelectSlot(slot.Index);
    
            SoundManager.Instance.PlayOK();
        }

        // Runs after every branch, since each may have filled or emptied a slot.
        UpdateOwnedCount();
    }

    /// <summary>
    /// Places the selected cell's badge into the slot. The slot's previous non-default badge is
    /// returned to the list first, because SetBadge overwrites the slot's Id and Lv. DeleteCell
    /// must run before ClearSelectItem, which sets selectedItem to null.
    /// </summary>
    void SetBadgeToSlot(UnitBadgeSlotController slot)
    {
        if(slot.HasBadge && slot.IsDefault == false)
        {
            AddList(slot.Id, slot.Lv);
        }

        slot.SetBadge(selectedItem.Id, selectedItem.Lv);
        explain.Setup(selectedItem.Id, selectedItem.Lv);

        DeleteCell(selectedItem);
        ClearSelectItem();
        Sort();
    }

    /// <summary>
    /// Handles a tap on a list cell. When a slot is selected, the cell's badge replaces that slot's
    /// contents, or the remove cell clears the slot. Otherwise the tap goes to SelectItem.
    /// </summary>
    void RecievedCellMessage(GameObject obj)
    {
        if(isShowed == false)
            return;

        bool isCancel = false;

        var budge = obj.GetComponent<UnitBadgeCellController>();

        if(IsSelectedSlot)
        {
            var slot = GetSlot(selectSlotIndex);

            // The slot's old badge returns to the list whether it is being replaced or cleared.
            if(slot.HasBadge && slot.IsDefault == false)
            {
                AddList(slot.Id, slot.Lv);
            }

            if(budge.IsRemove)
            {
                slot.Clear();
                isCancel = true;
            }
            else
            {
                slot.SetBadge(budge.Id, budge.Lv);
                DeleteCell(budge);
            }

            explain.Setup(budge.Id, budge.Lv);
            Sort();
            ClearSelectSlots();   
        }
        else
		{
            isCancel = SelectItem(budge);
		}

        if(isCancel)
        {
            SoundManager.Instance.PlayCancel();
        }
        else
        {
            SoundManager.Instance.PlayOK();
        }

        UpdateOwnedCount();
    }

    void RecievedCellLongMessage(GameObject obj)
	{
	}

    /// <summary>
    /// Collects every slot holding a badge, default badges included, and flags ids found in
    /// levelOverflowBadgeIds. An enabled empty slot triggers a warning only when the scroll list
    /// holds more than the remove cell, which always stays in the list. Continue proceeds to the
    /// same confirmation dialog.
    /// </summary>
    void CommitMessage(int index)
    {
        if(isShowed == false)
            return;

        bool isExistEmptySlot = false;
        List<BadgeModel> badgeList = new List<BadgeModel>();

        foreach(var slot in slots)
        {
            if(slot.HasBadge)
            {
                badgeList.Add(new BadgeModel(
                    slot.Id, slot.Lv,
                    levelOverflowBadgeIds.Contains(slot.Id)
                ));
            }
            else if(slot.Enable)
            {
                isExistEmptySlot = true;
            }
        }

        if(isExistEmptySlot && 1 < mScrollController.Count)
        {
            DialogManager.Instance.ShowYesNoDialog(
                StringUtility.DIALOG_TITLE_EMPTY_SLOT,
                StringUtility.DIALOG_EXPLAIN_EMPTY_SLOT,
                StringUtility.CONTINUE,
                StringUtility.BACK,
                () => {
                    ShowConfirmDialog(badgeList);
                });
        }
        else
        {
            ShowConfirmDialog(badgeList);
        }     
    }

    void CreateResultView()
    {
        // After the composition result closes, this view is popped from the navigation stack.
        OverlayManager.Instance.ShowCompositionResult(() => {
			Navigation.PopViewController(true, 1);
        }, null);
    }

    void Sort() {
		// Orders the list with Sorter through SortWithoutFirst; it is called after every change to
		// the cells.
		mScrollController.SortWithoutFirst(new Sorter());
	}    
    /// <summary>
    /// Orders cells by AutoPri descending, then level descending, then Seq ascending; null objects
    /// sort first.
    /// </summary>
    class AdviceSorter : IComparer<GameObject> {
		public int Compare(GameObject x, GameObject y)
		{
			if(x == null && y == null)
            {
                return 0;
            }

            if(x == null)
            {
                return -1;
            }

            if(y == null)
            {
                return 1;
            }

            var gameObjectA = x;
			var gameObjectB = y;
			var valueA = gameObjectA.GetComponent<UnitBadgeCellController>();
			var valueB = gameObjectB.GetComponent<UnitBadgeCellController>();

            int d0 = valueB.AutoPri - valueA.AutoPri;
            if(d0 != 0)
            {
                return d0;
            }

            int d1 = valueB.Lv - valueA.Lv;
            if(d1 != 0)
            {
                return d1;
            }

            return valueA.Seq - valueB.Seq;
		}
	}

    /// <summary>
    /// Orders cells by Seq ascending, then by Id ascending; null objects sort first.
    /// </summary>
    class Sorter : IComparer<GameObject>
	{
		public int Compare(GameObject x, GameObject y)
		{
			if(x == null && y == null)
            {
                return 0;
            }

            if(x == null)
            {
                return -1;
            }

            if(y == null)
            {
                return 1;
            }

			var gameObjectA = x;
			var gameObjectB = y;
			var valueA = gameObjectA.GetComponent<UnitBadgeCellController>();
			var valueB = gameObjectB.GetComponent<UnitBadgeCellController>();

            if (valueA.Seq != valueB.Seq)
            {
                return valueA.Seq - valueB.Seq;
            }

            return valueA.Id - valueB.Id;
		}
	}

    /// <summary>
    /// Serialized holder for the screen's three labels; Setup fills the fixed captions and
    /// SetupCount rewrites the counter.
    /// </summary>
    [Serializable]
    class TextLabel
    {
        [SerializeField] UIShadowTextController selectLabel;
        [SerializeField] UIShadowTextController holdLabel;
        [SerializeField] UIShadowTextController countLabel;
        
        public void Setup()
        {
            UnityUtility.SetText(selectLabel, StringUtility.Menu.Units.UnitBadgeSelectView.SelectLabel);
            UnityUtility.SetText(holdLabel, StringUtility.Menu.Units.UnitBadgeSelectView.HoldLabel);
        }

        public void SetupCount(int count, int max)
        {
            // Shows "filled/max", for example "3/10" when three slots hold a badge and the maximum
            // is 10.
            UnityUtility.SetText(countLabel, string.Format("{0}/{1}", count, max));
        }
    }

    UnitBadgeSlotController GetSlot(int index)
    {
        return slots[index];
    }

    UnitBadgeSlotController GetEmptySlot()
    {
        for(int i = 0; i < slots.Length; ++i)
        {
            var slot = slots[i];
            if(slot.Enable && !slot.HasBadge)
            {
                return slot;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts slots holding any badge, defaults included, against Defs.Badge.OwnableSoulNumMax.
    /// </summary>
    void UpdateOwnedCount()
    {
        var count = 0;
        for(int i = 0; i < slots.Length; ++i)
        {
            var slot = slots[i];
            if(slot.HasBadge)
            {
                ++count;
            }
        }
        textLabel.SetupCount(count, Defs.Badge.OwnableSoulNumMax);
    }

    /// <summary>
    /// The material-based or jewel-based composition dialog is chosen by the same null test Init
    /// uses, so the dialog matches the badge source.
    /// </summary>
    void ShowConfirmDialog(IList<BadgeModel> badgeList)
    {
        // 確定ダイアログの表示
        if (MenuManager.Instance.CompositionSelectedMaterials != null)
        {
            ShowDoDialog(
                UserManager.Instance.User.GetUnit(MenuManager.Instance.compositionSelectedUserUnitId),
                MenuManager.Instance.CompositionSelectedMaterials,
                soulSlotOpenUnitCount,
                badgeList,
                () => {
                    CreateResultView();
                }
            );
        }
        else
        {
            ShowDoByJewelsDialog(
                UserManager.Instance.User.GetUnit(MenuManager.Instance.compositionSelectedUserUnitId),
                MenuManager.Instance.CompositionSelectedJewels,
                soulSlotOpenUnitCount,
                badgeList,
                () => {
                    CreateResultView();
                }
            );
        }
    }
    #endregion //Private Method
}
