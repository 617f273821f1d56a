/*
 * Drives a unit deck-editing screen where the player fills deck slots from a scrollable list of
 * owned units, which can be filtered by tab and sorted. Awake caches components and wires each
 * slot's fill and unlink callbacks, Start sets the initial visuals, and Initialize builds the
 * header, the list and the deck before sliding the view in; Finish disposes the list and slides it
 * out. Taps go through DeckMessage and RecievedCellMessage, which rely on two pieces of shared
 * selection state, the active slot index and the selected list cell. Each placement or removal is
 * written straight into the user's deck model, either the normal deck at the chosen index or the
 * GVM deck, and is also passed to PtAssistUtility. The running cost total and the disabled state
 * of list cells are recomputed from that selection.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitDeckEditViewController : UIViewController , IContentsHeaderView
{
    private static readonly string TAG = "UnitDeckEditViewController";

    /// <summary>
    /// Each serialized object below is paired with a component cached from it in Awake, so every
    /// serialized object must be assigned in the scene.
    /// </summary>
    [SerializeField]
    private GameObject sortButtonObj = null;
    private tk2dSprite sortButton;

    [SerializeField]
    private GameObject ptAssistButtonObj = null;
    private tk2dSprite ptAssistButton;

    [SerializeField]
    private GameObject ownedNumObj = null;
    private UIShadowTextController ownedNum;

    [SerializeField]
    private GameObject costObj = null;
    private UIShadowTextController costLabel;

    [SerializeField]
    private GameObject[] deckSlotsObj = null;
    private UnitDeckSlotController[] deckSlots;

    [SerializeField]
    public GameObject alphaAnimationObj;
    private AlphaAnimationController alphaAnimation;

    [SerializeField]
    private GameObject costFrameObj;
    [SerializeField]
    private GameObject sub3MemberFrameObj;

    [SerializeField]
    private GameObject listTabRoot;
    private CommonUnitListTabController listTab;

    /// <summary>
    /// Created once by CreateHeader and kept across later Initialize calls.
    /// </summary>
    private ContentsHeaderViewController headerView;
    private UnitDetailViewDelegate unitDetailView;

    /// <summary>
    /// The first cell in the list, used to empty a slot; it is disabled while the leader slot is
    /// active.
    /// </summary>
    private UnitRemoveCellModel removeItem;
    /// <summary>
    /// A list cell picked before any slot is chosen; the next slot tapped receives its unit. Null
    /// when nothing is picked.
    /// </summary>
    private CommonUnitCellController selectedItem;
    /// <summary>
    /// Set at the end of Initialize; tap handlers ignore input until then.
    /// </summary>
    private bool isInitialized = false;
    private UIScrollViewController mScrollController;
    private UISlideAnimController mSlideAnimController;

    [Serializable]
    private class TextLabel
    {
        [SerializeField]
        public UIShadowTextController ownedTitleLabel;
        [SerializeField]
        public UIShadowTextController haveTitleLabel;
        [SerializeField]
        public UIShadowTextController costTitleLabel;

        public void Setup()
        {
            UnityUtility.SetText(ownedTitleLabel, StringUtility.Menu.Units.UnitDeckEditView.OWNED_TITLE_LABEL);
            UnityUtility.SetText(costTitleLabel, StringUtility.Menu.Units.UnitDeckEditView.COST_TITLE_LABEL);
            UnityUtility.SetText(haveTitleLabel, StringUtility.Menu.Units.UnitPartsView.HAVE_TITLE_LABEL);
        }
    }
    [SerializeField]
    private TextLabel textLabel;

    /// <summary>
    /// Index of the deck slot currently selected, or INVALID_SLOT (-1) when none is. Static fields
    /// are initialized before instance fields, so INVALID_SLOT already holds -1 here.
    /// </summary>
    private int activeSlotIndex = INVALID_SLOT;
    private static readonly int INVALID_SLOT = -1;
    private static readonly int LEADER_SLOT = 0;
    /// <summary>
    /// Maps a unit Uid to its list cell model so saved deck Uids can be matched to cells. Only
    /// units that pass the current tab filter are entered, and CreateUnits clears the table before
    /// refilling it, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<int, UnitDeckCellModel> referenceTable
        = new Dictionary<int, UnitDeckCellModel>(UnityUtility.IntComparer);

    /// <summary>
    /// Stored even before Start so that Start can write the label once the components are ready.
    /// </summary>
    private int ownedCount = 0;
    /// <summary>
    /// Sum of the costs of the units in the slots, changed only through OnFill, OnUnlink and
    /// SetCost.
    /// </summary>
    private int cost = 0;
    /// <summary>
    /// Label writes in SetOwnedCount and SetCost are skipped until Start sets this flag.
    /// </summary>
    private bool isStarted = false;

    /// <summary>
    /// Read from MenuManager on every access, so a change made in the sort dialog shows up without
    /// any local copy to refresh.
    /// </summary>
    private SortUtility.SortType sortType
    {
        get
        {
            var sortInfo = MenuManager.Instance.GetSort(sortPlace);
            return sortInfo.SortType;
        }
    }
    private bool IsGvm
    {
        get { return MenuManager.Instance.IsGvmDeckEdit;}
    }

    private int selectedDeckIndex;

    private SortUtility.FilterTab filterTab;
    private bool unitSelected = false;

    ///<summary>ソートを行う画面</summary>
    private static readonly SortUtility.SortPlace sortPlace = SortUtility.SortPlace.Default;

    /// <summary>
    /// Stored on MenuManager, so the chosen assist mode carries over between visits to the screen.
    /// </summary>
    private Defs.PtAssistType PtAssist
    {
        get { return MenuManager.Instance.PtAssist; }
        set { MenuManager.Instance.PtAssist = value; }
    }
    private bool PtAssistActive
    {
        get { return PtAssist != Defs.PtAssistType.None; }
    }

    /// <summary>
    /// Caches components and prepares every slot as empty and unselected, routing its fill and
    /// unlink events to OnFill and OnUnlink so that the cost stays in step.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        mScrollController = GetComponentInChildren<UIScrollViewController>();
        mSlideAnimController = GetComponent<UISlideAnimController>();

        sortButton = sortButtonObj.GetComponent<tk2dSprite>();
        ptAssistButton = ptAssistButtonObj.GetComponent<tk2dSprite>();
        ownedNum = ownedNumObj.GetComponent<UIShadowTextController>();
        costLabel = costObj.GetComponent<UIShadowTextController>();
        deckSlots = new UnitDeckSlotController[deckSlotsObj.Length];

        for (int i=0; i < deckSlotsObj.Length; i++) {
            deckSlots[i] = deckSlotsObj[i].GetComponent<UnitDeckSlotController>();
            deckSlots[i].Unit = false;
            deckSlots[i].SelectedMark = false;
            deckSlots[i].OnFill = OnFill;
            deckSlots[i].OnUnlink = OnUnlink;
        }

        unitDetailView = new UnitDetailViewDelegate(gameObject.transform);
        listTab = MenuFactory.Instance.CreateCommonUnitListTab(listTabRoot.transform);
		alphaAnimation = alphaAnimationObj.GetComponent<AlphaAnimationController>();
    }

    protected override void Start()
    {
        // Set before SetCost and SetOwnedCount so both actually write their labels; SetOwnedCount
        // shows any count stored before Start.
        isStarted = true;
        mSlideAnimController.Hide(false, null);

        SetCost(0);
        SetOwnedCount(ownedCount);

        alphaAnimation.SetAlpha(0);

        // The fade drives every deck slot's alpha, so slots appear and disappear together with the
        // screen.
        alphaAnimation.OnUpdate = delegate (float alpha)
        {
            foreach (var item in deckSlots)
            {
                item.SetAlpha(alpha);
            }
        };

        listTab.SetupTab(SortUtility.FilterTabSetNormal);
        listTab.OnTabSelected += OnTabSelected;

        // base.Start runs only after the slot, tab and animation setup above is complete.
        base.Start();
        textLabel.Setup();
    }

    /// <summary>
    /// Rebuilds the list contents: the remove cell first, then one cell per owned unit that passes
    /// the current tab filter, then a sort. If the user has no unit list, it returns before adding
    /// unit cells or sorting.
    /// </summary>
    private void CreateUnits()
    {
        AddRemoveItem();

        referenceTable.Clear();

        SetOwnedCount(UserManager.Instance.UnitCount);

        List <UnitModel> units = UserManager.Instance.Units;
        if (units == null) {
            return;
        }

        var filter = SortUtility.GetUnitListTabFilter(filterTab);
        for (int i = 0; i < units.Count; i++) {
            UnitModel model = units[i];

            // A null filter means the tab shows every unit.
            if (filter != null && !filter(model)) {
                continue;
            }

            AddList(model);
        }

        Sort();
    }

    /// <summary>
    /// Passed to the scroll controller's Dispose for each cell object. The remove cell and unit
    /// cells are returned through different factory methods, and a unit cell's Disabled flag is
    /// reset before it is handed back.
    /// </summary>
    private void DestroyUnits(GameObject obj)
    {
        CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
        if (ctrl.IsRemoveItem) {
            MenuFactory.Instance.DestroyUnitDeckRemoveItem(obj);
        } else {
            ctrl.Disabled = false;
            MenuFactory.Instance.DestroyCommonUnitCell(obj);
        }
    }

    /// <summary>
    /// Added ahead of every unit cell, so it comes first in the list that Sort reorders with
    /// SortWithoutFirst.
    /// </summary>
    private void AddRemoveItem()
    {
        var model = new UnitRemoveCellModel();
        model.Setup(gameObject.transform, gameObject);

        mScrollController.AddCell(model);
        removeItem = model;
    }

    /// <summary>
    /// Registers the cell by Uid before adding it to the list so InitializeDeck can find it.
    /// </summary>
    private UnitDeckCellModel AddList(UnitModel model)
    {
        var cellModel = new UnitDeckCellModel();
        cellModel.Setup(gameObject.transform, gameObject, model, sortPlace);
        referenceTable.Add(model.Uid, cellModel);

        mScrollController.AddCell(cellModel);
        return cellModel;
    }

    /// <summary>
    /// Order matters here: the list must exist before InitializeDeck looks up deck Uids in
    /// referenceTable, and the scroll stays locked and the decked blinker disabled until
    /// showedCallback releases them once the show animation has finished.
    /// </summary>
    protected override void Initialize(int arg, bool animated)
    {
        base.Initialize(arg, animated);
        PtAssistUtility.Initialize(IsGvm);

        CreateHeader();
        CreateUnits();
        mScrollController.OnLock();

        DeckedBlinker.Disabled = true;

        // Read before InitializeDeck, because that call resets SelectedDeckSlot to -1. A
        // preselected leader slot (0) suppresses the assist advice and marks for this opening.
        bool isTutorialDeckedReminderBlock = MenuManager.Instance.SelectedDeckSlot == 0;

        unitSelected = 0 <= MenuManager.Instance.SelectedDeckSlot;
        InitializeDeck();
        ClearSelectedCell();

		alphaAnimation.StartAppear(null);

        SetPtAssistButton(PtAssist);

        isInitialized = true;
        GameManager.Instance.SetBackType(GameManager.BackType.Decision);
        mSlideAnimController.Show(animated, showedCallback);

        UpdateDeckSlotPtAssist();
        MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!isTutorialDeckedReminderBlock && PtAssistActive);
        PtAssistMarkController.SetGlobalEnable(!isTutorialDeckedReminderBlock);
        DeckedBlinker.ResetCounter();
        PtAssistMarkBlinker.ResetCounter();

        if (!isTutorialDeckedReminderBlock && unitSelected && PtAssistActive) {
            MenuManager.Instance.GetTab().UpdatePtAssistAdvice();
        }
    }

    protected override void Finish(bool animated) {
        base.Finish(animated);

        unitDetailView.Close();

        mScrollController.Dispose(DestroyUnits);
        mScrollController.Stop();
        mScrollController.OnLock();

		GameManager.Instance.SetBackType(GameManager.BackType.Return);
		alphaAnimation.StartDisappear(null);
		MenuManager.Instance.IsGvmDeckEdit = false;
        mSlideAnimController.Hide(animated, hidedCallBack);

        MenuManager.Instance.GetTab().SetPtAssistAdviceActive(false);
        PtAssistMarkController.SetGlobalEnable(false);

        SetTutorialFrameVisible(false);
    }

    /// <summary>
    /// Runs after the slide-in, then waits for the leader-skill tutorial check before it re-enables
    /// blinking and unlocks scrolling. In the deck-edit tutorial step it marks the step done,
    /// releases the back lock, and only after the dialog's OK shows the tutorial frames and
    /// finishes the show animation.
    /// </summary>
    private void showedCallback()
    {
        MenuManager.Instance.CheckLeaderSkillTutorial(delegate ()
        {
            DeckedBlinker.Disabled = false;
            mScrollController.OffLock();

            var gameMgr = GameManager.Instance;
            if (gameMgr.IsPlayTutorial && gameMgr.IsTutorialState(GameUtility.TutorialStateNew.DeckEdit))
            {
                gameMgr.FinishTutorial(GameUtility.TutorialStateNew.DeckEditDone);
                gameMgr.OffBackLock();

                DialogManager.Instance.ShowSimpleDialog(StringUtility.Menu.Units.UnitDeckEditView.TutorialBody
					, StringUtility.OK
                    , delegate() {
                        SetTutorialFrameVisible(true);
                        AdjustTutorialFrameHeight();
                        FinishShowAnimation();
                    } , false, true);
                return;
            }

            FinishShowAnimation();
        });
    }

    private void hidedCallBack()
    {
        mScrollController.OffLock();
        FinishHideAnimation();
    }

    /// <summary>
    /// Loads the saved deck into the slots. GVM mode hides the cost frame and the friend slot and
    /// reads GvmDeck; normal mode reads Decks at the deck index chosen in MenuManager. A saved Uid
    /// with no cell in referenceTable, for example a unit filtered out by the current tab, leaves
    /// that slot as it is. A slot preselected through MenuManager becomes active, and that request
    /// is consumed so it applies only once.
    /// </summary>
    private void InitializeDeck()
    {
        UserManager userManager = UserManager.Instance;
        DeckModel deck = userManager.User.Deck;

        bool isGvm = IsGvm;
        if (isGvm) {
            costFrameObj.SetActive(false);
            sub3MemberFrameObj.SetActive(true);
            // In GVM mode the friend slot is hidden here and cleared in the loop below, and
            // RecievedCellMessage never fills it automatically.
            deckSlotsObj[DeckModel.GVM_FRIEND_SLOT_INDEX].SetActive(false);
        } else {
            selectedDeckIndex = MenuManager.Instance.selectedDeckIndex;
            costFrameObj.SetActive(true);
            sub3MemberFrameObj.SetActive(false);
            deckSlotsObj[DeckModel.GVM_FRIEND_SLOT_INDEX].SetActive(true);
        }

        int currentSlotIndex = MenuManager.Instance.SelectedDeckSlot;
        MenuManager.Instance.SelectedDeckSlot = -1;

        SortModel sort = MenuManager.Instance.GetSort(sortPlace);

        for (int i=0; i < DeckModel.DECK_SLOT_NUM_MAX; i++) {
            if(isGvm) {
                if (i == DeckModel.GVM_FRIEND_SLOT_INDEX) {
                    deckSlots[i].Clear();
                    continue;
                } else {
                    int unitUid = deck.GvmDeck[i];
                    if (unitUid != GameUtility.INVALID_UID) {
                        if (referenceTable.ContainsKey(unitUid)) {
                            UnitDeckCellModel cellModel = referenceTable[unitUid];
                            if (cellModel == null) {
                                Debug.LogError("CommonUnitCellController not found: " + unitUid);
                            }

                            // Filling the slot also writes the same Uid back to the deck model and
                            // PtAssistUtility through SetDeckUnit.
                            SetDeckUnit(deckSlots[i], cellModel);
                            GameUtility.SetUnitLabel(deckSlots[i].Label, sort.SortTypes, cellModel.UnitModel);
                        }
                    } else {
                        deckSlots[i].Clear();
                    }
                }
            } else {
                int unitUid = deck.Decks[selectedDeckIndex, i];
                if (unitUid != GameUtility.INVALID_UID) {
                    if (referenceTable.ContainsKey(unitUid)) {
                        UnitDeckCellModel cellModel = referenceTable[unitUid];
                        if (cellModel == null) {
                            Debug.LogError("CommonUnitCellController not found: " + unitUid);
                        }

                        SetDeckUnit(deckSlots[i], cellModel);
                        GameUtility.SetUnitLabel(deckSlots[i].Label, sort.SortTypes, cellModel.UnitModel);
                    }
                } else {
                    deckSlots[i].Clear();
                }
            }

            if (currentSlotIndex == i) {
                SetActiveSlot(i);
            }
        }

        // Disabled cells depend on the cost and active slot just restored, so they are refreshed
        // after the loop.
        UpdateDisabledUnits();

        unitSelected = currentSlotIndex != INVALID_SLOT;

        PtAssistUtility.SetFocusUnit(GetFocusUnit());
        MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!removeItem.Disable && PtAssistActive);
        PtAssistMarkController.SetGlobalEnable(!removeItem.Disable);
        if (!unitSelected && PtAssistActive) {
            MenuManager.Instance.GetTab().UpdatePtAssistAdvice();
        }

        UpdateDeckSlotPtAssist();
    }

    public void ChangeMessage(int index)
    {
    }

    public void TopMessage(bool page)
    {
    }

    /// <summary>
    /// Scroll commands are ignored while a view animation is playing or the unit detail view is
    /// open. The first argument to Top and Bottom is the page flag.
    /// </summary>
    public void BottomMessage(bool page)
    {
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        mScrollController.Bottom(page, true);
    }

    public void TopMessage(GameObject obj)
    {
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        mScrollController.Top(false, true);
    }

    public void BottomMessage(GameObject obj)
    {
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        mScrollController.Bottom(false, true);
    }

    public void TopPageMessage(GameObject obj)
    {
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        mScrollController.Top(true, true);
    }

    public void BottomPageMessage(GameObject obj)
    {
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        mScrollController.Bottom(true, true);
    }

    private bool deckSelected()
    {
        return activeSlotIndex != INVALID_SLOT;
    }

    /// <summary>
    /// Handles a tap on deck slot index. Tapping the active slot deselects it. With another slot
    /// active, the two slots swap units, or the selection simply moves if both are empty. A move
    /// that would leave the leader slot empty while the other slot holds a unit is refused. With a
    /// list cell picked, that unit replaces the tapped slot's contents. Otherwise the tapped slot
    /// becomes active.
    /// </summary>
    public void DeckMessage(int index)
    {
        if (!isInitialized) {
            return;
        }
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        // During the tutorial the leader slot cannot be tapped.
        if (GameManager.Instance.IsPlayTutorial) {
            if( index == 0 ) {
                return; 
            }
        }

        if (index == activeSlotIndex) {
            if (deckSelected()) {
                SetActiveSlot(INVALID_SLOT);
            }
        } else {
            if (deckSelected()) {
                UnitDeckSlotController tmp = GetSlot(index);
                UnitDeckSlotController act = GetSlot(activeSlotIndex);

                // Leader is active and filled while the target is empty: swapping would empty the
                // leader, so the tap is ignored.
                if (activeSlotIndex == LEADER_SLOT) {
                    if (act.Filled && !tmp.Filled) {
                        return;
                    }
                } else if (index == LEADER_SLOT) {
                    if (tmp.Filled) {
                        if (!act.Filled) {
                            return;
                        }
                    }
                }

                if (!tmp.Filled && !act.Filled) {
                    SetActiveSlot(index);
                } else {
                    // The active slot's reference is kept before it is overwritten. Example: slot
                    // 2 active with unit A, tap slot 1 holding B, and slot 2 ends up with B while
                    // slot 1 ends up with A.
                    UnitDeckCellModel targetUnit = act.Reference;

                    SetDeckUnit(act, tmp.Reference);
                    SetDeckUnit(tmp, targetUnit);

                    SetActiveSlot(INVALID_SLOT);
                    SoundManager.Instance.PlayOK();
                }
            } else if (selectedItem != null) {
                UnitDeckSlotController tmp = GetSlot(index);
                // The slot's current unit is cleared from the deck model before the picked unit is
                // placed.
                UnrefSlot(tmp);

                UIScrollCellController cell = selectedItem.gameObject.GetComponent
                    <UIScrollCellController>();
                if (cell != null) {
                    UnitDeckCellModel model = cell.Model as UnitDeckCellModel;
                    if (model != null) {
                        SetDeckUnit(tmp, model);
                    }
                }

                SetActiveSlot(INVALID_SLOT);
                ClearSelectedCell();
                SoundManager.Instance.PlayOK();
            } else {
                SetActiveSlot(index);
            }
        }

        // Every branch ends here so the assist focus, advice and slot marks follow the new
        // selection.
        UnitModel focusUnit = GetFocusUnit();
        unitSelected = !(focusUnit == null);
        PtAssistUtility.SetFocusUnit(focusUnit);
        MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!removeItem.Disable && PtAssistActive);
        PtAssistMarkController.SetGlobalEnable(!removeItem.Disable);
        if (!unitSelected && PtAssistActive) {
            MenuManager.Instance.GetTab().UpdatePtAssistAdvice();
        }

        UpdateDeckSlotPtAssist();
    }

    /// <summary>
    /// Fixed-index entry points, one per slot, for callers that cannot pass an argument.
    /// </summary>
    public void DeckMessage0() { DeckMessage(0); }
    public void DeckMessage1() { DeckMessage(1); }
    public void DeckMessage2() { DeckMessage(2); }
    public void DeckMessage3() { DeckMessage(3); }

    /// <summary>
    /// Handles a tap on a list cell. The target slot is the active slot, or, when none is active
    /// and the cell is a unit, the first empty slot (the friend slot is skipped in GVM). If a
    /// target exists, the remove cell empties it unless it is the leader, and a deckable unit is
    /// placed in it. Without a target, the remove cell clears the picked cell or empties the last
    /// filled non-leader slot. A unit cell is picked or unpicked. Any tap that changes nothing
    /// makes the cell shake.
    /// </summary>
    public void RecievedCellMessage(GameObject obj)
    {
        if (!isInitialized) {
            return;
        }
        if (IsAnimation()) {
            return;
        }
        if (unitDetailView.isOpen) {
            return;
        }

        CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
        if (ctrl == null) {
            return;
        }

        bool selectAnyDeck = false;

        UnitDeckSlotController deckSlot = null;

        if (deckSelected()) {
            deckSlot = deckSlots[activeSlotIndex];
        } else if (!ctrl.IsRemoveItem) {
            foreach (UnitDeckSlotController slot in deckSlots) {
                if(IsGvm) {
                    if (slot.slot == DeckModel.GVM_FRIEND_SLOT_INDEX) {
                        continue;
                    }
                }

                if (!slot.Unit) {
                    deckSlot = slot;
                    break;
                }
            }
        }

        if (deckSlot != null) {
            if (ctrl.IsRemoveItem) {
                // The leader slot is never emptied here, so the remove tap falls through to the
                // shake.
                if (deckSlot.slot != LEADER_SLOT) {
                    // The cancel sound plays only if the slot actually held a unit.
                    if (deckSlot.Reference != null) {
                        SoundManager.Instance.PlayCancel();
                    }

                    UnlinkSlot(deckSlot);
                    SetActiveSlot(INVALID_SLOT);
                    selectAnyDeck = true;
                }
            } else {
                // A unit that is already decked, exploring or too expensive does nothing and
                // shakes.
                if (IsDeckable(ctrl)) {
                    UnrefSlot(deckSlot);
                    UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
                    if (cell != null) {
                        UnitDeckCellModel model = cell.Model as UnitDeckCellModel;
                        if (model != null) {
                            SetDeckUnit(deckSlot, model);
                        }
                    }

                    SetActiveSlot(INVALID_SLOT);
                    selectAnyDeck = true;

                    SoundManager.Instance.PlayOK();
                }
            }
        } else {
            if (ctrl.IsRemoveItem) {
                if(selectedItem != null) {
                    ClearSelectedCell();
                    selectAnyDeck = true;
                } else {
                    // Scans from the last slot down and stops before index 0, so the leader is
                    // never removed this way.
                    for (int i = deckSlots.Length-1; 0 < i; i--) {
                        UnitDeckSlotController slot = deckSlots[i];
                        if (slot.Unit) {
                            UnlinkSlot(slot);
                            SetActiveSlot(INVALID_SLOT);
                            SoundManager.Instance.PlayCancel();
                            selectAnyDeck = true;
                            break;
                        }
                    }
                }
            } else if (ctrl.SelectedMark) {
                ClearSelectedCell();
                selectAnyDeck = true;
            } else if (IsDeckable(ctrl)) {
                SetSelectedCell(ctrl);
                selectAnyDeck = true;
            } else {
                ClearSelectedCell();
            }
        }

		if (selectAnyDeck) {
			UnitModel focusUnit = GetFocusUnit();
			unitSelected = !(focusUnit == null);
			PtAssistUtility.SetFocusUnit(focusUnit);
			MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!removeItem.Disable && PtAssistActive);
			PtAssistMarkController.SetGlobalEnable(!removeItem.Disable);
			if (!unitSelected && PtAssistActive) {
				MenuManager.Instance.GetTab().UpdatePtAssistAdvice();
			}

			UpdateDeckSlotPtAssist();
		} else {
			ctrl.Shake();
		}
    }

    /// <summary>
    /// Opens the unit detail view for a list cell, except during the tutorial. When the view
    /// closes, the cell's favorite flag, label and badges are refreshed, as is the label of any
    /// deck slot holding the same Uid, and the list is re-sorted if the sort model asks for it.
    /// </summary>
    public void RecievedCellLongMessage(GameObject obj)
    {
        if (IsAnimation()) {
            return;
        }

        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        CommonUnitCellController ctrl = obj.GetComponent<CommonUnitCellController>();
        if (ctrl != null) {

            // 愛着ユニットが切り替わらないようにここで保持を戻しておく
            GameManager.Instance.SetBackType(GameManager.BackType.Return);

            // The assist advice is hidden while the detail view is up and restored when it closes.
            MenuManager.Instance.GetTab().SetPtAssistAdviceActive(false);
            unitDetailView.Open(ctrl.unitModel, delegate () {
                ctrl.Favorite = MenuManager.Instance.FavoriteUnitContains(ctrl.unitModel.Uid);
                SortModel sort = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(ctrl.Label, sort.SortTypes, ctrl.unitModel);

				ctrl.UpdateBadges();

                for (int i = 0; i < DeckModel.DECK_SLOT_NUM_MAX; i++) {
                    UnitDeckSlotController slot = GetSlot(i);
                    if (slot.Reference != null) {
                        UIScrollCellController cell = obj.GetComponent<UIScrollCellController>();
                        if (cell != null) {
                            UnitDeckCellModel model = cell.Model as UnitDeckCellModel;
                            if (model != null && model.Uid == slot.Reference.Uid) {
                                GameUtility.SetUnitLabel(slot.Label, sort.SortTypes, ctrl.unitModel);

								slot.UpdateBadges();
                                break;
                            }
                        }
                    }
                }

                if (sort.NeedsReSortOnModify()) {
                    Sort();
                }

                // Restores the back type that was switched to Return before the view opened.
                GameManager.Instance.SetBackType(GameManager.BackType.Decision);
                MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!removeItem.Disable && PtAssistActive);
            }, true, false );
        }
    }

    /// <summary>
    /// Same as RecievedCellLongMessage but for a filled deck slot; the slot's own label and badges
    /// and its cell model's label are refreshed when the view closes.
    /// </summary>
    public void RecievedDeckLongMessage(GameObject obj)
    {
        if (IsAnimation()) {
            return;
        }

        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        UnitDeckSlotController ctrl = obj.GetComponent<UnitDeckSlotController>();
        if (ctrl != null && ctrl.Reference != null) {

            // 愛着ユニットが切り替わらないようにここで保持を戻しておく
            GameManager.Instance.SetBackType(GameManager.BackType.Return);

            MenuManager.Instance.GetTab().SetPtAssistAdviceActive(false);
            unitDetailView.Open(ctrl.Reference.UnitModel, delegate () {
                UnitDeckCellModel model = ctrl.Reference;

                SortModel sortInfo = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(ctrl.Label, sortInfo.SortTypes, model.UnitModel);

				ctrl.UpdateBadges();
				model.SetLabel();

                if (sortInfo.NeedsReSortOnModify()) {
                    Sort();
                }

                GameManager.Instance.SetBackType(GameManager.BackType.Decision);
                MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!removeItem.Disable && PtAssistActive);
            } , true, false);
        }
    }

    /// <summary>
    /// Moves the selection mark from the old active slot to index, or clears it when index is
    /// INVALID_SLOT, then recomputes which list cells are disabled, since that depends on the cost
    /// of the active slot's unit.
    /// </summary>
    private void SetActiveSlot(int index)
    {
        if (activeSlotIndex != INVALID_SLOT) {
            deckSlots[activeSlotIndex].SelectedMark = false;
        }

        if (index != INVALID_SLOT) {
            deckSlots[index].SelectedMark = true;
        }

        activeSlotIndex = index;

        // リーダーを外して保存しようとするとサーバ側でエラーになるので、先に解除しておく
        removeItem.Disable = activeSlotIndex == LEADER_SLOT;

        UpdateDisabledUnits();
    }

    private UnitDeckSlotController GetSlot(int index)
    {
        return deckSlots[index];
    }

    /// <summary>
    /// Back goes to the detail view, which decides whether it consumed the press.
    /// </summary>
    public override bool BackMessage(bool goToTop = false)
    {
        return unitDetailView.BackMessage();
    }

    /// <summary>
    /// Ignored during animation, while the detail view is open, and in the tutorial; Sort runs only
    /// after the sort dialog is confirmed.
    /// </summary>
    private void SortMessage()
    {
        if (IsAnimation()) {
            return;
        }

        if (unitDetailView.isOpen) {
            return;
        }

        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        MenuManager.Instance.ShowSortDialog(sortPlace, delegate() {
            Sort();
        }, null);
    }

    /// <summary>
    /// Updates the sort button icon, reorders the list cells, then refreshes every cell label and
    /// every filled slot label so each shows the value for the current sort, and finally recomputes
    /// disabled cells.
    /// </summary>
    private void Sort()
    {
        sortButton.spriteId = sortButton.GetSpriteIdByName(SortUtility.GetSortSpriteName(sortType));
        mScrollController.SortWithoutFirst(MenuManager.Instance.GetUnitCellModelSorter(sortPlace));

        foreach (UIScrollCellModel model in mScrollController.ModelArray)
        {
            UnitCellModel cellModel = model as UnitCellModel;
            if (cellModel != null)
            {
                cellModel.SetLabel();
            }
        }

        foreach (UnitDeckSlotController slot in deckSlots) {
            if (slot.Reference != null) {
                SortModel sort = MenuManager.Instance.GetSort(sortPlace);
                GameUtility.SetUnitLabel(slot.Label, sort.SortTypes, slot.Reference.UnitModel);
            }
        }

        UpdateDisabledUnits();
    }

    /// <summary>
    /// Pairs a sort type with a comparer and derives the button sprite name from the type.
    /// </summary>
    private class _SortInfo
    {
        public SortUtility.SortType type;
        public System.Collections.IComparer sorter;

        public _SortInfo(SortUtility.SortType _type, System.Collections.IComparer _sorter) {
            type = _type;
            sorter = _sorter;
        }

        public string SpriteName
        {
            get {
                return SortUtility.GetSortSpriteName(type);
            }
        }
    }

    /// <summary>
    /// Adds the placed unit's cost and labels the slot for the current sort. It relies on Reference
    /// already being set when the slot calls it.
    /// </summary>
    private void OnFill(UnitDeckSlotController ctrl) {
        cost += ctrl.Reference.UnitModel.Cost;
        SetCost(cost);

        SortModel sort = MenuManager.Instance.GetSort(sortPlace);
        GameUtility.SetUnitLabel(ctrl.Label, sort.SortTypes, ctrl.Reference.UnitModel);
    }

    /// <summary>
    /// Subtracts the removed unit's cost, so Reference must still be set when the slot calls this.
    /// </summary>
    private void OnUnlink(UnitDeckSlotController ctrl) {
        cost -= ctrl.Reference.UnitModel.Cost;
        SetCost(cost);
    }

    /// <summary>
    /// Shows owned and maximum unit counts, e.g. "87/100".
    /// </summary>
    private void SetOwnedCount(int ownedCount_)
    {
        ownedCount = ownedCount_;
        if (isStarted) {
            ownedNum.Text = string.Format("{0}/{1}", ownedCount, UserManager.Instance.GetMonMax());
        }
    }

    /// <summary>
    /// In GVM mode neither the stored cost nor the label changes, because the cost frame is hidden
    /// there. Otherwise the label reads cost over CostMax, e.g. "12/40".
    /// </summary>
    private void SetCost(int cost_) {
        if (IsGvm) {
            return;
        }

        cost = cost_;
        if (isStarted) {
            costLabel.Text = string.Format("{0}/{1}", cost_, UserManager.Instance.User.CostMax);
        }
    }

    /// <summary>
    /// Puts model in the slot and records its Uid in the active deck model (GVM or the selected
    /// normal deck) and in PtAssistUtility. A null model writes Uid 0.
    /// </summary>
    private void SetDeckUnit(UnitDeckSlotController slot, UnitDeckCellModel model)
    {
        slot.SetUnit(model);

        DeckModel deck = UserManager.Instance.User.Deck;
        int uid = 0;
        if (model != null) {
            uid = model.Uid;
        }

        if(IsGvm) {
            deck.SetGvmDeck(slot.slot, uid);
        } else {
            deck.SetDeck(selectedDeckIndex, slot.slot, uid);
        }

        PtAssistUtility.SetSlot(slot.slot, uid);
    }

    /// <summary>
    /// Empties a slot through Unlink, used by the remove cell, and clears the slot in the deck
    /// model and PtAssistUtility.
    /// </summary>
    private void UnlinkSlot(UnitDeckSlotController slot)
    {
        slot.Unlink();

        DeckModel deck = UserManager.Instance.User.Deck;

        if (IsGvm) {
            deck.SetGvmDeck(slot.slot, GameUtility.INVALID_UID);
        } else {
            deck.SetDeck(selectedDeckIndex, slot.slot, GameUtility.INVALID_UID);
        }

        PtAssistUtility.SetSlot(slot.slot, GameUtility.INVALID_UID);
    }

    /// <summary>
    /// Empties a slot through Unreference just before another unit is placed in it, with the same
    /// deck model and PtAssistUtility updates as UnlinkSlot.
    /// </summary>
    private void UnrefSlot(UnitDeckSlotController slot)
    {
        slot.Unreference();

        DeckModel deck = UserManager.Instance.User.Deck;

        if (IsGvm) {
            deck.SetGvmDeck(slot.slot, GameUtility.INVALID_UID);
        } else {
            deck.SetDeck(selectedDeckIndex, slot.slot, GameUtility.INVALID_UID);
        }

        PtAssistUtility.SetSlot(slot.slot, GameUtility.INVALID_UID);
    }

    /// <summary>
    /// Only one list cell is marked at a time; the previous one is unmarked first.
    /// </summary>
    private void SetSelectedCell(CommonUnitCellController item)
    {
        if (selectedItem != null) {
            selectedItem.SelectedMark = false;
        }

        selectedItem = item;
        item.SelectedMark = true;
    }

    private void ClearSelectedCell()
    {
        if (selectedItem != null && selectedItem.SelectedMark) {
            selectedItem.SelectedMark = false;
        }
        selectedItem = null;
    }

    /// <summary>
    /// Passes each unit cell the current deck cost and the cost of the unit in the active slot,
    /// since that unit would be swapped out and its cost freed. In GVM mode the freed cost stays 0.
    /// </summary>
    private void UpdateDisabledUnits()
    {
        int pickCost = 0;

        if(!IsGvm) {
            if (activeSlotIndex != INVALID_SLOT) {
                UnitDeckCellModel reference = deckSlots[activeSlotIndex].Reference;
                if (reference != null) {
                    pickCost = reference.UnitModel.Cost;
                }
            }
        }

        foreach (UIScrollCellModel model in mScrollController.ModelArray)
        {
            UnitDeckCellModel cellModel = model as UnitDeckCellModel;
            if (cellModel != null)
            {
                cellModel.Disable(cost, pickCost);
            }
        }
    }

    /// <summary>
    /// A unit can be placed unless it is already decked or exploring, or, outside GVM, the new
    /// total would exceed CostMax. Example: CostMax 50, cost 45, active slot unit cost 10,
    /// candidate cost 14 gives 45 - 10 + 14 = 49, which is allowed; with no active slot it gives
    /// 59, which is refused.
    /// </summary>
    private bool IsDeckable(CommonUnitCellController ctrl)
    {
        if (ctrl.DeckedMark || ctrl.ExploreMark) {
            return false;
        }

        int pickCost = 0;
        if (activeSlotIndex != INVALID_SLOT) {
            UnitDeckCellModel reference = deckSlots[activeSlotIndex].Reference;
            if (reference != null) {
                pickCost = reference.UnitModel.Cost;
            }
        }

        if(IsGvm) {
            return true;
        }

        int costMax = UserManager.Instance.User.CostMax;
        if (costMax < cost - pickCost + ctrl.unitModel.Cost) {
            return false;
        }

        return true;
    }

    private void OnTabSelected(int tab)
    {
        if (IsAnimation()) {
            return;
        }

        if (unitDetailView.isOpen) {
            return;
        }

        // アニメーション中なら再生中のシーケンスがキャンセルされて、
        // 予期せぬアニメーションになってしまった為の対応
        if (mSlideAnimController.Playing) {
            return;
        }

        // filterTab must be set before CreateUnits, which reads it to filter the list.
        filterTab = listTab.SetActiveTab(tab);

        // Selection is cleared and every unit cell removed before the list and deck are rebuilt
        // for the new tab.
        SetActiveSlot(INVALID_SLOT);
        ClearSelectedCell();
        mScrollController.Initialize(true, delegate (UIScrollCellModel cell) {
			UnitCellModel model = cell as UnitCellModel;
			if (model != null) {
				model.Remove();
			}
        });
        CreateUnits();
        InitializeDeck();
    }

    /// <summary>
    /// Advances the assist mode to the next integer value, wrapping after 2 back to 0. The advice
    /// is refreshed only when switching from off to on, and the list is re-sorted so labels and
    /// disabled states are redrawn.
    /// </summary>
    private void TriggerAssist()
    {
        if(IsAnimation()) return;
        if(unitDetailView.isOpen) return;

        if (GameManager.Instance.IsPlayTutorial) {
            return;
        }

        bool fromOn = PtAssistActive;
        PtAssist = (Defs.PtAssistType)(((int)PtAssist + 1) % 3);
        PlayPtAssistButtonSe(PtAssist);
        SetPtAssistButton(PtAssist);
        MenuManager.Instance.GetTab().SetPtAssistAdviceActive(!removeItem.Disable && PtAssistActive);
        UpdateDeckSlotPtAssist();
        if (!fromOn && PtAssistActive) {
            MenuManager.Instance.GetTab().UpdatePtAssistAdvice();
        }
        if (PtAssist == Defs.PtAssistType.Simple) {
            DeckedBlinker.ResetCounter();
        }
        PtAssistMarkBlinker.ResetCounter();

		Sort();
	}
    /// <summary>
    /// Maps each of the three assist modes to its button sprite.
    /// </summary>
    private void SetPtAssistButton(Defs.PtAssistType ptAssistType)
    {
        switch (ptAssistType) {
        case Defs.PtAssistType.None:
            ptAssistButton.SetSprite("mme_b_assist_a");
            break;
        case Defs.PtAssistType.Detail:
            ptAssistButton.SetSprite("mme_b_assist_c");
            break;
        case Defs.PtAssistType.Simple:
            ptAssistButton.SetSprite("mme_b_assist_b");
            break;
        }
    }

    /// <summary>
    /// Turning assist off plays the cancel sound; either on mode plays OK.
    /// </summary>
    private void PlayPtAssistButtonSe(Defs.PtAssistType ptAssistType)
    {
        switch (ptAssistType) {
        case Defs.PtAssistType.None:
            SoundManager.Instance.PlayCancel();
            break;
        case Defs.PtAssistType.Detail:
        case Defs.PtAssistType.Simple:
            SoundManager.Instance.PlayOK();
            break;
        }
    }

    /// <summary>
    /// Only filled slots get assist marks updated.
    /// </summary>
    private void UpdateDeckSlotPtAssist()
    {
        foreach (UnitDeckSlotController slot in deckSlots) {
            if (slot.Reference != null) {
                PtAssistUtility.UpdateDeckSlot(slot);
            }
        }
    }

    /// <summary>
    /// Returns the unit the assist should focus on. With a slot active this is that slot's unit, or
    /// null if the slot is empty (the picked cell is not consulted). With no slot active it is the
    /// picked cell's unit, if any.
    /// </summary>
    private UnitModel GetFocusUnit()
    {
        if (deckSelected()) {
            UnitDeckSlotController slot = GetSlot(activeSlotIndex);
            if (slot.Filled) {
                return slot.Reference.UnitModel;
            }
        } else {
            if (selectedItem != null) {
                UIScrollCellController cellController = selectedItem.GetComponent<UIScrollCellController>();
                if (cellController != null) {
                    UnitDeckCellModel model = cellController.Model as UnitDeckCellModel;
                    if (model != null) {
                        return model.UnitModel;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the header only once, from headerPrefab under this object at the local origin, and
    /// registers this controller as its view.
    /// </summary>
    private void CreateHeader()
    {
        if (headerView != null) {
            return;
        }

        GameObject linkTextViewObject = (GameObject)GameObject.Instantiate(headerPrefab);
        linkTextViewObject.transform.parent = gameObject.transform;
        linkTextViewObject.transform.localPosition = Vector3.zero;

        headerView = linkTextViewObject.GetComponent<ContentsHeaderViewController>();
        headerView.Build(this, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
        headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
        headerView.TopButtonEnable = false;
    }

    [SerializeField]
    private GameObject[] tutorialFrames;

    private void SetTutorialFrameVisible(bool visible)
    {
        if (tutorialFrames != null) {
            for (int i = 0; i < tutorialFrames.Length; ++i) {
                tutorialFrames[i].SetActive(visible);
            }
        }
    }

    /// <summary>
    /// Sizes the second tutorial frame to cover the list rows. The row count (owned + cellNum) /
    /// cellNum equals the rows needed for the owned units plus the remove cell. Example: 10 units
    /// and 5 cells per row give 15 / 5 = 3 rows, so the height is 36 + 3 × cellSize.y.
    /// </summary>
    private void AdjustTutorialFrameHeight()
    {
        if (tutorialFrames == null) {
            return;
        }
        if (tutorialFrames.Length < 2) {
            return;
        }

        int ownedUnits = UserManager.Instance.UnitCount;
        int rowNum = (ownedUnits + mScrollController.cellNum) / mScrollController.cellNum;
        tk2dSlicedSprite sprite = tutorialFrames[1].GetComponent<tk2dSlicedSprite>();
        Vector2 dim = sprite.dimensions;
        dim.y = 36f + mScrollController.cellSize.y * rowNum;
        sprite.dimensions = dim;
    }

	[SerializeField]
	private GameObject headerPrefab;
}
