/*
 * Runs a badge-equip editor for one unit: equipped badges sit in a row of slots, unequipped ones
 * are cells in a scroll list, and taps on slots or cells move badges between the two. Initialize
 * loads the unit and starts the slide-in, and every handler ignores input until that animation
 * finishes and sets hasShown. DetachSlot returns a removed badge to the list as a new cell, while
 * SetSelectedItemToSlot consumes the chosen cell; a badge may span several adjacent slots, so both
 * also touch sibling slots. Each edit refreshes the joints and the commit button, and committing
 * sends the slot ids to the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BadgeEditWindowController : MonoBehaviour
{
	private const string TAG = "UnitBadgeEditViewController";

	[SerializeField]
	private GameObject[] slotsObj;

	/// <summary>
	/// Filled in Awake from slotsObj, index for index; handlers look slots up here by slot.Index
	/// and selectSlotIndex.
	/// </summary>
	private UnitBadgeSlotController[] slots;

	[SerializeField]
	private BadgeJointController joint;

	[SerializeField]
	private GameObject explainObj;

	private UnitBadgeExplainController explain;

	[SerializeField]
	private GameObject commitButton;

	private tk2dUIButton commit;

	[SerializeField]
	private TextLabel textLabel;

	private UIScrollViewController mScrollController;

	private UISlideAnimController mSlideAnimController;

	//
	// private attributes

	private bool hasShown;

	/// <summary>
	/// List cell picked by the user and still waiting for a slot tap; null when nothing in the list
	/// is selected, which is what IsListSelected tests.
	/// </summary>
	private UnitBadgeCellController selectedItem;

	private UnitModel unit;

	private Action onFinished;

	/// <summary>
	/// Equipped ids as read in Init; UpdateCommitButton compares the current slots against it to
	/// decide whether there is anything to commit.
	/// </summary>
	private int[] initialEquipBadges;

	/// <summary>
	/// -1 means no slot is selected; otherwise an index into slots.
	/// </summary>
	private int selectSlotIndex = -1;

	private bool IsListSelected { get { return selectedItem != null; } }

	private bool IsSlotSelected { get { return selectSlotIndex != -1; } }

	// Use this for initialization
	public void Initialize(int uid, Action onFinished_)
	{
		this.onFinished = onFinished_;

		this.hasShown = false;
		this.selectSlotIndex = -1;

		// The scroll view stays locked from here until the slide-in completes, so the list can't
		// be scrolled while Init fills it.
		this.mScrollController.Initialize(true, DestroyItem);
		this.mScrollController.OnLock();

		this.Init(uid);

		ClearSelectItem();
		// Nothing has changed yet, so commit starts disabled; UpdateCommitButton turns it back on
		// after an edit that differs from the initial equipment.
		this.commit.Disable = true;
		this.commit.enabled = false;

		this.explain.Clear();

		// hasShown becomes true only in this completion callback; until then all tap and button
		// handlers return immediately.
		this.mSlideAnimController.Show(false, () => {

			this.hasShown = true;

			this.mScrollController.OffLock();
		});

	}

	/// <summary>
	/// Stops and locks the list, disposes every slot, then slides the window out; the list cells
	/// are destroyed through DestroyItem only once the hide animation has finished.
	/// </summary>
	public void BeforeHide()
	{
		this.mScrollController.Stop();
		this.mScrollController.OnLock();

		foreach (var x in this.slots) {

			x.Dispose();

		}

		this.mSlideAnimController.Hide(false, () => {

			this.mScrollController.Dispose(DestroyItem);
			this.mScrollController.OffLock();

		});
	}

	/// <summary>
	/// Clears hasShown so later taps are ignored until the next Initialize completes its slide-in.
	/// </summary>
	public void Finish()
	{
		this.hasShown = false;
	}

	/// <summary>
	/// Caches the components behind the serialized objects; Initialize relies on the scroll
	/// controller, slots and commit button found here.
	/// </summary>
	protected void Awake()
	{
		this.explain = this.explainObj.GetComponent<UnitBadgeExplainController>();
		this.commit = this.commitButton.GetComponent<tk2dUIButton>();
		this.slots = new UnitBadgeSlotController[this.slotsObj.Length];

		for (int i = 0; i < this.slotsObj.Length; i++)
		{
			this.slots[i] = this.slotsObj[i].GetComponent<UnitBadgeSlotController>();
		}

		this.mScrollController = this.GetComponentInChildren<UIScrollViewController>();
		this.mSlideAnimController = this.GetComponent<UISlideAnimController>();
	}

	protected void Start()
	{
		this.textLabel.Setup();
	}

	private UnitBadgeSlotController GetSlot(int index)
	{
		return slots[index];
	}

	/// <summary>
	/// Walks enabled, empty slots in index order, counting them down against requiredSlot and
	/// stopping once enough are found; the empties need not be adjacent. It returns the first empty
	/// slot found, or null when too few exist or, for a unique badge, when none of the counted
	/// empties is a unique slot. Example: requiredSlot 2 with slots [filled, empty, filled, empty]
	/// counts slots 1 and 3 and returns slot 1.
	/// </summary>
	private UnitBadgeSlotController GetEmptySlot(int requiredSlot, bool isUnique)
	{
		UnitBadgeSlotController emptySlot = null;
		bool include = false;

		for (int i = 0; i < slots.Length; i++)
		{
			UnitBadgeSlotController slot = slots[i];
			if (slot.Enable && !slot.HasBadge)
			{
				include |= slot.IsUniqueSlot;
				if (emptySlot == null)
				{
					emptySlot = slot;
				}
				if (--requiredSlot <= 0)
				{
					break;
				}
			}
		}

		if (isUnique && !include)
		{
			return null;
		}

		if (0 < requiredSlot)
		{
			return null;
		}

		return emptySlot;
	}

	/// <summary>
	/// Counts enabled slots without a badge; disabled slots never count as free.
	/// </summary>
	private int GetEmptySlotCount()
	{
		int count = 0;

		for (int i = 0; i < slots.Length; i++)
		{
			UnitBadgeSlotController slot = slots[i];
			if (slot.Enable && !slot.HasBadge)
			{
				count += 1;
			}
		}

		return count;
	}

	/// <summary>
	/// Destroy callback handed to the scroll controller, so cells are destroyed by the same factory
	/// that AddList creates them with.
	/// </summary>
	private void DestroyItem(GameObject obj)
	{
		CommonFactory.Instance.DestroyBudgeCell(obj);
	}

	/// <summary>
	/// Creates a list cell for a badge and appends it to the scroll view; id 0 means no badge and
	/// adds nothing. The cell takes the window's layer and its targetObject points back at this
	/// window.
	/// </summary>
	private void AddList(int id, int lv)
	{
		if (id == 0)
		{
			return;
		}

		GameObject obj = CommonFactory.Instance.CreateBudgeCell();
		GameUtility.ChangeLayersRecursively(obj, this.gameObject.layer);

		UnitBadgeCellController cell = obj.GetComponent<UnitBadgeCellController>();
		cell.SetBadge(id, lv, true);

		obj.transform.parent = this.gameObject.transform;

		UIScrollCellController cellController = obj.GetComponent<UIScrollCellController>();
		cellController.targetObject = this.gameObject;
		cellController.layer = 2;

		mScrollController.AddCell(cellController);
	}

	/// <summary>
	/// Counterpart of AddList for one cell: it is removed from the scroll view's CellArray before
	/// being destroyed, so the list keeps no reference to the destroyed object.
	/// </summary>
	private void DeleteCell(UnitBadgeCellController cell)
	{
		if (cell == null)
		{
			return;
		}

		mScrollController.CellArray.Remove(cell.gameObject);
		UIScrollCellController cellController = cell.GetComponent<UIScrollCellController>();
		cellController.layer = 0;

		CommonFactory.Instance.DestroyBudgeCell(cell.gameObject);
	}

	/// <summary>
	/// Loads the unit, puts each equipped badge into the slots, and adds every other owned badge to
	/// the list.
	/// </summary>
	private void Init(int uid)
	{
		this.unit = UserManager.Instance.User.GetUnit(uid);

		this.initialEquipBadges = this.unit.EquipBadges;
		{
			// Copies are handed to SetupBadges in the order of EquipBadges rather than the order
			// of Badges; an equipped id with no matching owned badge is skipped.
			List<BadgeModel> equipBadges = new List<BadgeModel>(Defs.Badge.MAX_SOUL_SLOT);

			foreach (int eb in this.unit.EquipBadges)
			{
				foreach (BadgeModel bm in this.unit.Badges)
				{
					if (bm.id == eb)
					{
						equipBadges.Add(bm.Copy());
						break;
					}
				}
			}

			// A badge whose id appears in EquipBadges is not listed, so an owned badge goes either
			// to the slots or to the list, not both.
			foreach (BadgeModel bm in this.unit.Badges)
			{
				bool isEquiped = false;
				foreach (int eb in this.unit.EquipBadges)
				{
					if (bm.id == eb)
					{
						isEquiped = true;
						break;
					}
				}

				if (!isEquiped)
				{
					this.AddList(bm.id, bm.lv);
				}
			}

			BadgeUtility.SetupBadges(this.slots,
				equipBadges,
				this.unit.BadgeSlot,
				this.unit.ExtSlot,
				0,
				this.unit.EvoBadgeSlot,
				true,
				false,
				false);
		}
		// Runs once every slot has been filled; joints and list order are refreshed after it.
		BadgeUtility.AdjustSlotAll(this.slots);
		this.UpdateJoints();

		this.Sort();
	}

	// TOP and TopPage for different animation
	private void TopMessage(GameObject obj)
	{
		if (!hasShown)
		{
			return;
		}

		mScrollController.Top(false, true);
	}

	private void BottomMessage(GameObject obj)
	{
		if (!hasShown)
		{
			return;
		}

		mScrollController.Bottom(false, true);
	}

	private void TopPageMessage(GameObject obj)
	{
		if (!hasShown)
		{
			return;
		}

		mScrollController.Top(true, true);
	}

	private void BottomPageMessage(GameObject obj)
	{
		if (!hasShown)
		{
			return;
		}

		mScrollController.Bottom(true, true);
	}

	// like RecievedCellMessage
	private void SlotMessage(GameObject slotObj)
	{
		if (!hasShown)
		{
			return;
		}

		UnitBadgeSlotController slot = slotObj.GetComponent<UnitBadgeSlotController>();
		// Disabled slots ignore taps entirely, with no sound and no refresh.
		if (!slot.Enable)
		{
			return;
		}

		// With a list cell selected the tapped slot is the target; a unique badge is always placed
		// into slots[0], after the tapped slot has been emptied back into the list.
		if (IsListSelected)
		{
			if (ItemSettableToSlot(slot, selectedItem))
			{
				if (selectedItem.IsUnique)
				{
					DetachSlot(slot);	// need explicit off-adjust
					slot = slots[0];
				}
				SetSelectedItemToSlot(slot);
				SoundManager.Instance.PlayOK();
			}
			else
			{
				// selected slot is the default target
				ClearSelectItem();
				SelectSlot(slot.Index);
				SoundManager.Instance.PlayOK();
			}
		}
		else if (IsSlotSelected)
		{
			// Tapping the selected slot again cancels the selection and its explanation.
			if (selectSlotIndex == slot.Index)
			{
				SoundManager.Instance.PlayCancel();
				ClearSelectSlots();
				this.explain.Clear();
			}
			else if (slot.Id == GetSlot(selectSlotIndex).Id)
			{
				// The tapped slot carries the same id as the selected one, so no swap happens and
				// the selection just moves to it.
				ClearSelectSlots();
				SelectSlot(slot.Index);
				SoundManager.Instance.PlayOK();
			}
			else
			{
				//
				// swap
				//

				UnitBadgeSlotController s1 = GetSlot(selectSlotIndex);
				// Only a real, non-default badge is swapped; an empty or default slot contributes
				// id 0 and level 0.
				int b1 = 0;
				int bl1 = 0;
				if (s1.HasBadge && !s1.IsDefault)
				{
					b1 = s1.Id;
					bl1 = s1.Lv;
				}

				UnitBadgeSlotController s2 = GetSlot(slot.Index);
				int b2 = 0;
				int bl2 = 0;
				if (s2.HasBadge && !s2.IsDefault)
				{
					b2 = s2.Id;
					bl2 = s2.Lv;
				}
				// Unique badges are not swapped between slots; the tap only moves the selection.
				if (s1.IsUnique || s2.IsUnique)
				{
					ClearSelectSlots();
					SelectSlot(slot.Index);
					SoundManager.Instance.PlayOK();
				}
				else
				{
					// Both slots are emptied without returning their badges to the list, because
					// the badges are only moving between slots; DetachSlot also clears the other
					// slots of a multi-slot badge.
					DetachSlot(s1, true);
					DetachSlot(s2, true);

					// skipAdjust on swap to keep default of both side badges
					this.SetSlot(s2, b1, bl1, true, true);
					this.SetSlot(s1, b2, bl2, true, true);

					// With adjustment skipped in SetSlot, the two moved badges are adjusted here:
					// s2 directly, and whichever slot now carries b2 by its id.
					BadgeUtility.AdjustSlot(s2, this.slots);
					this.AdjustSlotById(b2);

					SoundManager.Instance.PlayOK();

					ClearSelectSlots();
					this.explain.Clear();
				}
			}
		}
		else
		{
			SelectSlot( slot.Index );
			SoundManager.Instance.PlayOK();
		}

		// Runs after every branch, including cancel, so joints and commit state match the slots
		// after each tap.
		UpdateJoints();
		UpdateCommitButton();
	}
	
	/// <summary>
	/// Handles a tap on a list cell. With a slot selected, the cell is placed there when it fits,
	/// otherwise the selection switches to the cell; with no slot selected SelectListItem decides,
	/// and its true result picks the cancel sound.
	/// </summary>
	private void RecievedCellMessage(GameObject obj)
	{
		if (!hasShown)
		{
			return;
		}

		bool cancel = false;

		UnitBadgeCellController item = obj.GetComponent<UnitBadgeCellController>();

		if (IsSlotSelected)
		{
			// setting item to the selected slot
			UnitBadgeSlotController slot = GetSlot(selectSlotIndex);
			if (ItemSettableToSlot(slot, item))
			{
				// swap selected item and gained one
				DetachSlot(slot);
				// selectedItem must be set before SetSelectedItemToSlot, which reads its id and
				// level and deletes its cell.
				selectedItem = item;

				if (item.IsUnique)
				{
					slot = slots[0];
				}

				SetSelectedItemToSlot(slot);

				Sort();

				ClearSelectSlots();
			}
			else
			{
				// clear select and select to item
				ClearSelectSlots();
				SelectListItem(item);
			}
		}
		else
		{
			cancel = SelectListItem(item);
		}
				
		UpdateJoints();
		UpdateCommitButton();

		if (cancel)
		{
			SoundManager.Instance.PlayCancel();
		}
		else
		{
			SoundManager.Instance.PlayOK();
		}
	}

	private void RecievedCellLongMessage(GameObject obj)
	{
	}
	
	/// <summary>
	/// Auto-equips from scratch: every non-default badge is returned to the list, then the whole
	/// list is treated as candidates ordered by AdviceSorter and placed one by one.
	/// </summary>
	private void AdviceMessage(int index)
	{
		if (!hasShown)
		{
			return;
		}

		// return badges
		foreach (UnitBadgeSlotController slot in this.slots) {
			if (slot.HasBadge && !slot.IsDefault) {
				DetachSlot(slot);
			}
		}

		List<GameObject> cells = mScrollController.CellArray;
		List<BadgeModel> badges = new List<BadgeModel>(cells.Count);

		foreach (GameObject cell in cells)
		{
			UnitBadgeCellController badge = cell.GetComponent<UnitBadgeCellController>();
			badges.Add(new BadgeModel(badge.Id, badge.Lv, false));
		}

		// Highest AutoPri first, so when slots run short the lowest-ranked badges are the ones
		// left in the list.
		badges.Sort(GetAdviceSorter());

		// The scroll view is re-initialized before the loop; each candidate then either lands in a
		// slot or is re-added to the list through AddList.
		mScrollController.Initialize(true, DestroyItem);

		for (int i = 0; i < badges.Count; i += 1)
		{
			BadgeModel badge = badges[i];
			// Once no slot is free, each remaining badge goes straight back to the list.
			if (GetEmptySlotCount() == 0)
			{
				this.AddList(badge.id, badge.lv);
			}
			else
			{
				UnitBadgeSlotController slot = GetEmptySlot(badge.Slot, badge.IsUnique);

				if (slot != null)
				{
					SetBadgeToSlot(slot, badge);
				}
				else
				{
					// A unique badge that found no span can still fit if a unique slot is empty or
					// holds a non-unique badge; MakeUniqueBadgeSpace shifts the equipped badges
					// before the search is repeated.
					if (badge.IsUnique && NewUniqueBadgeEquipable(badge.Slot))
					{
						MakeUniqueBadgeSpace(badge.Slot);
						slot = GetEmptySlot(badge.Slot, badge.IsUnique);
						SetBadgeToSlot(slot, badge);
					}
					else
					{
						this.AddList(badge.id, badge.lv);
					}
				}
			}
		}

		ClearSelectItem();
		ClearSelectSlots();
		explain.Clear();

		this.Sort();

		UpdateJoints();
		UpdateCommitButton();
	}

	/// <summary>
	/// Replaces whatever the slot held, returning it to the list, with the given badge; only badges
	/// spanning two or more slots need AdjustSlot.
	/// </summary>
	private void SetBadgeToSlot(UnitBadgeSlotController slot, BadgeModel badge) {

		DetachSlot(slot);
		slot.SetBadge(badge.id, badge.lv);

		if (2 <= badge.Slot)
		{
			BadgeUtility.AdjustSlot(slot, this.slots);
		}
	}

	/// <summary>
	/// Finds top, the index of the requiredSlot-th enabled empty slot, then walks down from top to
	/// index requiredSlot, filling each enabled slot with the nearest filled slot below it, so
	/// badges shift toward higher indices and the low slots empty out. Example, requiredSlot 2 and
	/// four enabled slots [A, B, empty, empty]: top is 3, B moves to slot 3 and A to slot 2,
	/// leaving [empty, empty, A, B].
	/// </summary>
	private void MakeUniqueBadgeSpace(int requiredSlot)
	{
		int s1 = requiredSlot;
		int top = 0;
		for (int i = 0; i < slots.Length; i += 1)
		{
			UnitBadgeSlotController slot = slots[i];
			if (!slot.Enable)
			{
				continue;
			}
			if (!slot.HasBadge)
			{
				s1 -= 1;
				if (s1 == 0)
				{
					top = i;
					break;
				}
			}
		}

		int blank = 1;
		for (int i = top; requiredSlot <= i; i -= 1)
		{
			UnitBadgeSlotController to = slots[i];
			if (!to.Enable)
			{
				continue;
			}
			for (int j = i - blank; 0 <= j; j -= 1)
			{
				UnitBadgeSlotController from = slots[j];
				if (!from.HasBadge)
				{
					blank += 1;
				}
				else
				{
					to.SetBadge(from.Id, from.Lv);
					from.Clear();
					break;
				}
			}
		}
	}

	/// <summary>
	/// True when at least requiredSlot slots are empty and some enabled unique slot is either empty
	/// or holds a badge that is not unique.
	/// </summary>
	private bool NewUniqueBadgeEquipable(int requiredSlot)
	{
		if (GetEmptySlotCount() < requiredSlot)
		{
			return false;
		}

		for (int i = 0; i < slots.Length; i += 1)
		{
			UnitBadgeSlotController slot = slots[i];
			if (!slot.Enable)
			{
				continue;
			}
			if (!slot.IsUniqueSlot)
			{
				continue;
			}
			if (!slot.HasBadge)
			{
				return true;
			}
			if (!slot.IsUnique)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Unequips everything: each slot is detached, so non-default badges return to the list, then
	/// selection and explanation are reset and the list scrolls to the top. Ignored while the
	/// scroll view is animating.
	/// </summary>
	private void ClearMessage(int index)
	{
		if (!hasShown)
		{
			return;
		}

		if (mScrollController.AnimationPlaying)
		{
			return;
		}

		for (int i = 0; i < this.slots.Length; i++)
		{
			UnitBadgeSlotController slot = this.slots[i];
			DetachSlot(slot);
		}

		ClearSelectItem();
		ClearSelectSlots();
		explain.Clear();

		Sort();

		mScrollController.Top(false, true);

		UpdateJoints();
		UpdateCommitButton();
	}

	/// <summary>
	/// Builds the new equip list from the slots in order, adding a filled slot's id only when it
	/// differs from the previous filled slot, so a badge spanning adjacent slots is sent once.
	/// Example: slots with ids 5, 5, 7 and one empty give [5, 7].
	/// </summary>
	private void CommitMessage(int index)
	{
		if (!hasShown)
		{
			return;
		}
		
		List<int> newEquipIds = new List<int>(Defs.Badge.MAX_SOUL_SLOT);
		int prevId = 0;
		for (int i = 0; i < this.slots.Length; i += 1)
		{
			UnitBadgeSlotController slot = this.slots[i];
			if (slot.HasBadge)
			{
				if (slot.Id != prevId)
				{
					newEquipIds.Add(slot.Id);
					prevId = slot.Id;
				}
			}
		}

		RequestChangeEquipBadges(newEquipIds, false);
	}

	/// <summary>
	/// Shows a loading dialog while the request runs. On success the dialog is hidden and
	/// onFinished is invoked; on error a retry dialog with its cancel button disabled appears,
	/// whose retry re-sends the same ids with retry set to true and whose second callback clears
	/// WWWManager.
	/// </summary>
	private void RequestChangeEquipBadges(IList<int> newEquipIds, bool retry)
	{
		DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false);

		MenuManager.Instance.RequestChangeEquipBadges(unit.Uid, newEquipIds, () => {

			DialogManager.Instance.Hide(onFinished);

		}, (errorCode) => {

			DialogManager.Instance.Hide(() => {

				DialogManager.Instance.ShowRetryDialog(
					StringUtility.ERROR_COMMUNICATION_TITLE,
					StringUtility.COMMUNICATION_RETRY,
					errorCode,
					() => {

						this.RequestChangeEquipBadges(newEquipIds, true);

					}, () => {

						WWWManager.Instance.Clear();

					}, true // disableCancelButton
				);

			});
		}, retry);
	}

	//
	// inner

	private void UpdateCommitButton()
	{
		// Walks filled slots in order against initialEquipBadges: a mismatched id, a filled slot
		// beyond the initial count, or initial ids left over at the end each count as a change. A
		// badge spanning n slots is compared once, with i skipping its other n - 1 slots. Example:
		// initial [5, 7] with 5 across slots 0-1 and 7 in slot 2 compares 5 at i 0, jumps to 2,
		// compares 7, and leaves commit disabled.
		bool isChanged = false;
		int j = 0;
		for (int i = 0; i < slots.Length; i++)
		{
			if (!slots[i].HasBadge)
			{
				continue;
			}
			if (j < initialEquipBadges.Length)
			{
				int id = this.initialEquipBadges[j++];
				if (!slots[i].HasBadge || id != slots[i].Id)
				{
					isChanged = true;
					break;
				}
			}
			else if (slots[i].HasBadge)
			{
				isChanged = true;
				break;
			}

			if (2 <= slots[i].Slot)
			{
				i += slots[i].Slot - 1;
			}
		}

		if (j < initialEquipBadges.Length)
		{
			isChanged = true;
		}

		commit.Disable = !isChanged;
		commit.enabled = isChanged;
	}

	//
	// lowest level methods for listitems

	private bool SelectListItem(UnitBadgeCellController item)
	{
		// Returns true only when the tap cancels the current selection. A cell that fits somewhere
		// is placed at once; tapping the already selected cell deselects it; a unique cell gets
		// room made for it when possible; otherwise the cell is only highlighted.
		UnitBadgeSlotController emptySlot = GetEmptySlot(item.Slot, item.IsUnique);
		if (emptySlot != null)
		{
			// first select
			ClearSelectItem();
			selectedItem = item;

			SetSelectedItemToSlot(emptySlot);
			return false;
		}

		if (IsListSelected && item.Id == selectedItem.Id)
		{
			ClearSelectItem();
			this.explain.Clear();
			return true;
		}

		if (item.IsUnique && NewUniqueBadgeEquipable(item.Slot))
		{
			this.MakeUniqueBadgeSpace(item.Slot);
			emptySlot = GetEmptySlot(item.Slot, item.IsUnique);
			ClearSelectItem();
			selectedItem = item;
			SetSelectedItemToSlot(emptySlot);
			return false;
		}

		// swap selected item to new one
		ClearSelectItem();

		selectedItem = item;
		// Here the badge does not fit anywhere yet, so it is highlighted and explained, and a
		// later SlotMessage can place it.
		selectedItem.Selected = true;

		explain.Setup(item.Id, item.Lv);
		return false;
	}

	private void ClearSelectItem()
	{
		if (selectedItem != null)
		{
			if (selectedItem.Selected)
			{
				selectedItem.Selected = false;
			}

			selectedItem = null;
		}
	}

	/// <summary>
	/// Requires selectedItem to be set. Empties the slot, returning its old badge to the list,
	/// writes the selected badge and spreads it if it spans several slots, then deletes the cell
	/// and clears the selection so the badge ends up only in the slot.
	/// </summary>
	private void SetSelectedItemToSlot(UnitBadgeSlotController slot)
	{
		DetachSlot(slot);
		slot.SetBadge(selectedItem.Id, selectedItem.Lv);

		if (2 <= selectedItem.Slot)
		{
			BadgeUtility.AdjustSlot(slot, this.slots);
		}

		explain.Setup(selectedItem.Id, selectedItem.Lv);
		DeleteCell(selectedItem);
		ClearSelectItem();
		Sort();
	}

	/// <summary>
	/// Like SetBadgeToSlot but with id and level given directly; skipAdjust leaves multi-slot
	/// adjustment to the caller and skipReturn keeps the old badge out of the list.
	/// </summary>
	private void SetSlot(UnitBadgeSlotController slot, int id, int lv, bool skipAdjust = false, bool skipReturn = false)
	{
		DetachSlot(slot, skipReturn);
		slot.SetBadge(id, lv);

		if (!skipAdjust && 2 <= slot.Slot)
		{
			BadgeUtility.AdjustSlot(slot, this.slots);
		}
	}

	/// <summary>
	/// Empties a slot. A non-default badge is first returned to the list unless skipReturn is set,
	/// and if it spans two or more slots every other slot with the same id is cleared too; default
	/// badges are cleared without going to the list.
	/// </summary>
	private void DetachSlot(UnitBadgeSlotController slot, bool skipReturn = false)
	{
		if (slot.HasBadge && !slot.IsDefault)
		{
			if (!skipReturn)
			{
				AddList(slot.Id, slot.Lv);
			}

			if (2 <= slot.Slot)
			{
				for (int i = 0; i < this.slots.Length; i += 1)
				{
					if (i == slot.Index)
					{
						continue;
					}
					if (this.slots[i].Id == slot.Id)
					{
						this.slots[i].Clear();
					}
				}
			}
		}

		slot.Clear();
	}

	/// <summary>
	/// Counts how many empty slots the cell would need, crediting the span of the badge it would
	/// replace. Example: a 3-slot cell on a slot holding a 2-slot badge needs 1 empty slot. A
	/// unique cell is accepted only on a unique slot or on a slot belonging to the badge in
	/// slots[0].
	/// </summary>
	private bool ItemSettableToSlot(UnitBadgeSlotController slot, UnitBadgeCellController cell)
	{
		int s1 = cell.Slot;
		if (slot.HasBadge)
		{
			s1 -= slot.Slot;
		}

		if (!cell.IsUnique)
		{
			return s1 <= GetEmptySlotCount();
		}
		else
		{
			if (slot.IsUniqueSlot)
			{
				return s1 <= GetEmptySlotCount();
			}

			if (slots[0].HasBadge && slot.Id == slots[0].Id)
			{
				return s1 <= GetEmptySlotCount();
			}
			// invalid
			return false;
		}
	}

	private void ClearSlot(UnitBadgeSlotController slot)
	{
		slot.Clear();
	}

	/// <summary>
	/// Highlights the slot and shows its badge's explanation; other highlighted slots are left as
	/// they are.
	/// </summary>
	private void SelectSlot(int index)
	{
		selectSlotIndex = index;

		UnitBadgeSlotController slot = GetSlot(index);
		slot.Selected = true;

		explain.Setup(slot.Id, slot.Lv);
	}

	private void ClearSelectSlot(int index)
	{
		selectSlotIndex = -1;

		if (slots == null)
		{
			return;
		}

		UnitBadgeSlotController slot = GetSlot(index);
		slot.Selected = false;
	}

	private void ClearSelectSlots()
	{
		selectSlotIndex = -1;

		if (slots == null)
		{
			return;
		}

		foreach (UnitBadgeSlotController slot in slots)
		{
			slot.Selected = false;
		}
	}

	/// <summary>
	/// Adjusts the first slot holding badgeId; id 0, which a swap passes for an empty or default
	/// side, is ignored.
	/// </summary>
	private void AdjustSlotById(int badgeId)
	{
		if (badgeId == 0)
		{
			return;
		}

		for (int i = 0; i < this.slots.Length; i++)
		{
			if (this.slots[i].Id == badgeId)
			{
				BadgeUtility.AdjustSlot(this.slots[i], this.slots);
				break;
			}
		}
	}

	private void UpdateJoints()
	{
		joint.Setup(slots);
	}

	//
	// cell

	private void Sort()
	{
		// Orders list cells with one cached Sorter instance.
		mScrollController.Sort(GetSorter());
	}

	private Sorter sorter;

	private Sorter GetSorter()
	{
		if (sorter == null)
		{
			sorter = new Sorter();
		}

		return sorter;
	}

	/// <summary>
	/// Null cells sort first; otherwise ascending Seq, then ascending Id.
	/// </summary>
	private class Sorter : IComparer<GameObject>
	{
		public Sorter()
		{
		}

		public int Compare(GameObject x, GameObject y)
		{
			if (x == null && y == null)
			{
				return 0;
			}
			if (x == null)
			{
				return -1;
			}
			if (y == null)
			{
				return 1;
			}

			GameObject cell1 = x;
			GameObject cell2 = y;
			UnitBadgeCellController itemController1 = cell1.GetComponent<UnitBadgeCellController>();
			UnitBadgeCellController itemController2 = cell2.GetComponent<UnitBadgeCellController>();

			if (itemController1.Seq != itemController2.Seq)
			{
				return itemController1.Seq - itemController2.Seq;
			}

			return itemController1.Id - itemController2.Id;
		}
	}

	private AdviceSorter adviceSorter;

	private AdviceSorter GetAdviceSorter()
	{
		if (adviceSorter == null)
		{
			adviceSorter = new AdviceSorter();
		}

		return adviceSorter;
	}

	/// <summary>
	/// Nulls first; then higher AutoPri, higher lv, lower Seq, lower id. Example: (AutoPri 2, lv 1)
	/// comes before (AutoPri 1, lv 50).
	/// </summary>
	private class AdviceSorter : IComparer<BadgeModel>
	{
		public AdviceSorter()
		{
		}

		public int Compare(BadgeModel x, BadgeModel y)
		{
			if (x == null && y == null)
			{
				return 0;
			}
			if (x == null)
			{
				return -1;
			}
			if (y == null)
			{
				return 1;
			}

			int c = y.AutoPri - x.AutoPri;
			if (c != 0)
			{
				return c;
			}

			c = y.lv - x.lv;
			if (c != 0)
			{
				return c;
			}

			c = x.Seq - y.Seq;
			if (c != 0)
			{
				return c;
			}

			return x.id - y.id;
		}
	}

	//
	//

	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public UIShadowTextController selectLabel;

		/// <summary>
		/// Called from Start to fill in the select label's text.
		/// </summary>
		public void Setup()
		{
			UnityUtility.SetText(this.selectLabel, StringUtility.Menu.Units.UnitBadgeView.SELECT_LABEL);
		}
	}
}
