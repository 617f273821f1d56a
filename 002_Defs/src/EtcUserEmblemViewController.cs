/*
 * Runs the screen for arranging emblems into deck slots. A scrolling list holds a leading Clear
 * cell followed by one panel per editable master emblem. The slots are filled from the user's
 * stored emblem ids. Tap messages move ids between slots and panels while keeping each panel's
 * Decked flag in line with what the slots hold. On back, the slots are compared with the stored
 * ids, and a change operation is sent if they differ; Complete stores the new ids only on success.
 * isShowed blocks all input until the slide-in ends and again once Finish starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EtcUserEmblemViewController : UIViewController, WWWManagerDelegate
{
  [SerializeField]
  private EtcUserEmblemSlotController[] slots;
  [SerializeField]
  private EtcUserEmblemPanelController expIcon;
  [SerializeField]
  private UIShadowTextController expName;
  [SerializeField]
  private UIShadowTextController expCom;
  [SerializeField]
  private GameObject headerPrefab;
  [SerializeField]
  private EtcUserEmblemViewController.TextLabel textLabel;
  [SerializeField]
  private AlphaAnimationController alphaAnimation;
  [SerializeField]
  private UIScrollViewController mScrollController;
  [SerializeField]
  private UISlideAnimController mSlideAnimController;
  private ContentsHeaderViewController headerView;
  /// <summary>
  /// True only between the end of the slide-in and the start of Finish; every message handler
  /// returns early otherwise.
  /// </summary>
  private bool isShowed;
  private EtcUserEmblemPanelController selectedPanel;
  /// <summary>
  /// Set when any new mark is cleared, so Finish saves the emblem flags once.
  /// </summary>
  private bool updateEmblem;

  /// <summary>
  /// Index of the first selected slot, or -1 when none is selected.
  /// </summary>
  private int SelectSlotIndex
  {
    get
    {
      for (int index = 0; index < this.slots.Length; ++index)
      {
        if (this.slots[index].Selected)
          return index;
      }
      return -1;
    }
  }

  private void SetSlot(int _id, int slotIndex)
  {
    if (slotIndex < 0 || slotIndex >= this.slots.Length)
      return;
    this.slots[slotIndex].SetIcon(_id);
    this.slots[slotIndex].Selected = false;
  }

  private bool HasSlot(int _id)
  {
    // Id 0 never counts as decked, so the Clear cell and empty slots never match.
    if (_id == 0)
      return false;
    for (int index = 0; index < this.slots.Length; ++index)
    {
      if (this.slots[index].Id == _id)
        return true;
    }
    return false;
  }

  private int EmptySlotIndex
  {
    get
    {
      // First slot with Id 0, or -1 when every slot is filled.
      for (int index = 0; index < this.slots.Length; ++index)
      {
        if (this.slots[index].Id == 0)
          return index;
      }
      return -1;
    }
  }

  private void OnLock(bool resetSelectPanel = false)
  {
    if (this.mScrollController == null)
      return;
    this.mScrollController.OnLock();
    // With resetSelectPanel, also drops the panel selection and refreshes the explanation from
    // whichever slot is still selected.
    if (!resetSelectPanel)
      return;
    this.SelectedPanel = null;
    this.ClearExplain();
  }

  protected override void Awake()
  {
    base.Awake();
  }

  private void CreateHeader()
  {
    if (this.headerView != null)
      return;
    GameObject header = UnityEngine.Object.Instantiate<GameObject>(this.headerPrefab);
    header.transform.parent = this.gameObject.transform;
    header.transform.localPosition = Vector3.zero;
    this.headerView = header.GetComponent<ContentsHeaderViewController>();
    this.headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
    this.headerView.SetTilte("meu_f_kss", false, null, null, null);
    this.headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
  }

  protected override void Start()
  {
    base.Start();
    this.textLabel.Setup();
    this.alphaAnimation.SetAlpha(0.0f);
  }

  private void AddList(UserEmblemMasterModel _model, bool acquired, bool isNew, bool isDecked)
  {
    GameObject panelObj = MenuFactory.Instance.CreateUserEmblemPanel();
    EtcUserEmblemPanelController panel = panelObj.GetComponent<EtcUserEmblemPanelController>();
    panel.Setup(_model, acquired);
    panel.IsNew = isNew;
    panel.Decked = isDecked;
    this.mScrollController.AddCell(panelObj, this.gameObject);
  }

  protected override void Initialize(int arg, bool animated)
  {
    // The slots are filled before the panels because CreatePanels uses HasSlot to set each panel's
    // Decked flag; input opens only in the slide-in callback.
    base.Initialize(arg, animated);
    this.isShowed = false;
    this.OnLock(true);
    GameManager.Instance.SetBackType(GameManager.BackType.Decision);
    this.CreateHeader();
    this.headerView.Show(true, null);
    this.InitSlots();
    this.CreatePanels(true);
    this.alphaAnimation.StartAppear(null);
    this.mSlideAnimController.Show(animated, () =>
    {
      this.mScrollController.OffLock();
      this.isShowed = true;
      this.FinishShowAnimation();
    });
  }

  private void InitSlots()
  {
    int[] vembs = UserManager.Instance.GetVEmbs();
    // Extra ids beyond the slot count are ignored by SetSlot's range check.
    for (int index = 0; index < vembs.Length; ++index)
      this.SetSlot(vembs[index], index);
  }

  private EtcUserEmblemPanelController SelectedPanel
  {
    get
    {
      return this.selectedPanel;
    }
    set
    {
      // A null value deselects the old panel, but assigning a panel does not deselect the previous
      // one, so callers here clear the selection first.
      if (value == null)
      {
        if (this.selectedPanel == null)
          return;
        this.selectedPanel.Selected = false;
        this.selectedPanel = null;
      }
      else
      {
        this.selectedPanel = value;
        this.selectedPanel.Selected = true;
      }
    }
  }

  private void CreatePanels(bool goToTop)
  {
    this.mScrollController.Initialize(goToTop);
    // The first cell is the Clear panel, with a null model and Id 0.
    this.AddList(null, false, false, false);
    foreach (UserEmblemMasterModel emblemMasterModel in (IEnumerable<UserEmblemMasterModel>) MasterManager.Instance.UserEmblemDictionary.Values)
    {
      if (MenuUtility.IsEmblemEditable(emblemMasterModel))
      {
        bool acquired = MenuManager.Instance.HasEmblem(emblemMasterModel.id);
        bool isNew = false;
        bool isDecked = this.HasSlot(emblemMasterModel.id);
        // The new mark is only looked up for acquired emblems.
        if (acquired)
          isNew = MenuManager.Instance.IsNewEmblem(emblemMasterModel.id);
        this.AddList(emblemMasterModel, acquired, isNew, isDecked);
      }
    }
  }

  protected override void Finish(bool animated)
  {
    base.Finish(animated);
    // Input stops, and slots are deselected, before any saving happens.
    this.isShowed = false;
    this.mScrollController.Stop();
    this.OnLock(true);
    for (int index = 0; index < this.slots.Length; ++index)
      this.slots[index].Selected = false;
    if (this.updateEmblem)
      MenuManager.Instance.SaveEmblem();
    this.StartCoroutine(this.WaitFinish(animated));
  }

  private IEnumerator WaitFinish(bool animated)
  {
    // Waits for open dialogs, such as the save dialog opened by BackMessage, before starting the
    // hide.
    while (DialogManager.Instance.IsShowDialog)
      yield return null;
    GameManager.Instance.SetBackType(GameManager.BackType.Return);
    if (this.headerView != null)
      this.headerView.Hide(animated, null);
    this.alphaAnimation.StartDisappear(null);
    this.mSlideAnimController.Hide(animated, () =>
    {
      // Cells are disposed only after the hide animation ends.
      this.mScrollController.Dispose();
      this.mScrollController.OffLock();
      this.FinishHideAnimation();
    });
  }

  private void SetExplain(UserEmblemMasterModel _model, bool unacquired = false)
  {
    if (_model == null)
    {
      UnityUtility.Deactive(this.expIcon.gameObject);
      this.expName.Text = string.Empty;
      this.expCom.Text = string.Empty;
    }
    else
    {
      UnityUtility.Active(this.expIcon.gameObject);
      // Setup takes "acquired", so the flag is inverted; an unacquired emblem gets the frame
      // sprite with its name and text still shown.
      this.expIcon.Setup(_model, !unacquired);
      this.expName.Text = _model.name;
      this.expCom.Text = _model.com;
    }
  }

  private void ClearExplain()
  {
    // Falls back to the selected slot's emblem, or clears the explanation when no slot is
    // selected.
    UserEmblemMasterModel _model = null;
    if (this.SelectSlotIndex > -1)
      _model = this.slots[this.SelectSlotIndex].Model;
    this.SetExplain(_model, false);
  }

  public void TopMessage(GameObject obj)
  {
    if (!this.isShowed)
      return;
    this.mScrollController.Top(false, true);
  }

  public void BottomMessage(GameObject obj)
  {
    if (!this.isShowed)
      return;
    this.mScrollController.Bottom(false, true);
  }

  public void TopPageMessage(GameObject obj)
  {
    if (!this.isShowed)
      return;
    this.mScrollController.Top(true, true);
  }

  public void BottomPageMessage(GameObject obj)
  {
    if (!this.isShowed)
      return;
    this.mScrollController.Bottom(true, true);
  }

  /// <summary>
  /// Linear search over the cells; id 0 matches the Clear cell first, so clearing from an empty
  /// slot only resets that cell's flags.
  /// </summary>
  private EtcUserEmblemPanelController GetPanel(int _id)
  {
    foreach (GameObject cell in this.mScrollController.CellList)
    {
      EtcUserEmblemPanelController panel = cell.GetComponent<EtcUserEmblemPanelController>();
      if (panel.Id == _id)
        return panel;
    }
    return null;
  }

  public void SlotMessage(GameObject slotObj)
  {
    if (!this.isShowed)
      return;
    EtcUserEmblemSlotController slot = slotObj.GetComponent<EtcUserEmblemSlotController>();
    int selectSlotIndex = this.SelectSlotIndex;
    if (selectSlotIndex > -1)
    {
      // Tapping the selected slot again deselects it.
      if (selectSlotIndex == slot.Index)
      {
        slot.Selected = false;
        this.ClearExplain();
        SoundManager.Instance.PlayCancel();
      }
      else
      {
        int id = slot.Id;
        int _id = this.slots[selectSlotIndex].Id;
        // Example: slot 0 is selected and holds 12, and slot 3 holding 0 is tapped, so slot 3 gets
        // 12, slot 0 gets 0 and both are deselected. If both slots are empty, the selection moves
        // to the tapped slot instead.
        if (id > 0 || _id > 0)
        {
          this.SetSlot(_id, slot.Index);
          this.SetSlot(id, selectSlotIndex);
          this.slots[selectSlotIndex].Selected = false;
          slot.Selected = false;
        }
        else
        {
          this.slots[selectSlotIndex].Selected = false;
          slot.Selected = true;
        }
        SoundManager.Instance.PlayOK();
        this.ClearExplain();
      }
    }
    else
    {
      // With no slot selected, a waiting acquired panel that is not decked replaces the tapped
      // slot's emblem, and the panel that emblem came from loses its Decked flag.
      if (this.SelectedPanel != null && !this.SelectedPanel.Decked && this.SelectedPanel.GetKind() == EtcUserEmblemPanelController.Kind.Acquired)
      {
        this.ClearPanelFromSlotIndex(slot.Index);
        slot.SetIcon(this.SelectedPanel.Id);
        this.SelectedPanel.Decked = true;
        this.ClearExplain();
      }
      else
      {
        slot.Selected = true;
        this.SetExplain(slot.Model, false);
      }
      SoundManager.Instance.PlayOK();
    }
    // Any slot tap drops the panel selection.
    this.SelectedPanel = null;
  }

  private void ClearPanelFromSlotIndex(int index)
  {
    EtcUserEmblemPanelController panel = this.GetPanel(this.slots[index].Id);
    if (panel == null)
      return;
    panel.Selected = false;
    panel.Decked = false;
  }

  public void ReceiveMessage(GameObject panelObj)
  {
    if (!this.isShowed)
      return;
    int selectSlotIndex = this.SelectSlotIndex;
    EtcUserEmblemPanelController panel = panelObj.GetComponent<EtcUserEmblemPanelController>();
    // Tapping a panel clears its new mark first, whatever else happens.
    if (panel.IsNew)
    {
      panel.IsNew = false;
      MenuManager.Instance.NotNewEmblem(panel.Id);
      this.updateEmblem = true;
    }
    if (panel.GetKind() == EtcUserEmblemPanelController.Kind.Clear)
    {
      // The Clear cell empties the selected slot. With nothing selected, it empties the last
      // filled slot. With a decked panel selected, it empties the slot holding that emblem.
      if (selectSlotIndex > -1)
      {
        this.ClearPanelFromSlotIndex(selectSlotIndex);
        this.SetSlot(0, selectSlotIndex);
      }
      else if (this.SelectedPanel == null)
      {
        // Scans from the end. Example: ids [5, 8, 0, 0, 0, 0] give slotIndex 1, so 8 is removed.
        for (int index = this.slots.Length; index > 0; --index)
        {
          int slotIndex = index - 1;
          if (this.slots[slotIndex].Id > 0)
          {
            this.ClearPanelFromSlotIndex(slotIndex);
            this.SetSlot(0, slotIndex);
            break;
          }
        }
      }
      else if (this.SelectedPanel.Decked)
      {
        for (int index = 0; index < this.slots.Length; ++index)
        {
          if (this.slots[index].Id == this.SelectedPanel.Id)
          {
            this.ClearPanelFromSlotIndex(index);
            this.SetSlot(0, index);
            break;
          }
        }
      }
      SoundManager.Instance.PlayCancel();
      this.ClearExplain();
      this.SelectedPanel = null;
    }
    else
    {
      // Tapping the selected panel again deselects it.
      if (this.SelectedPanel != null && this.SelectedPanel.Id == panel.Id)
      {
        this.SelectedPanel = null;
        this.ClearExplain();
        SoundManager.Instance.PlayCancel();
        return;
      }
      this.SelectedPanel = null;
      UserEmblemMasterModel model = panel.Model;
      this.SetExplain(model, panel.GetKind() == EtcUserEmblemPanelController.Kind.Unacquired);
      // An acquired panel that is not decked goes into the selected slot, replacing that slot's
      // emblem, or else into the first empty slot. If all slots are full, it stays selected and
      // waits for a slot tap. Decked and unacquired panels are only selected.
      if (panel.GetKind() == EtcUserEmblemPanelController.Kind.Acquired && !panel.Decked)
      {
        if (selectSlotIndex > -1)
        {
          this.ClearPanelFromSlotIndex(selectSlotIndex);
          this.SetSlot(model.id, selectSlotIndex);
          panel.Decked = true;
          panel.Selected = false;
        }
        else if (this.EmptySlotIndex > -1)
        {
          this.SetSlot(model.id, this.EmptySlotIndex);
          panel.Decked = true;
          panel.Selected = false;
        }
        else
          this.SelectedPanel = panel;
      }
      else
        this.SelectedPanel = panel;
      SoundManager.Instance.PlayOK();
    }
  }

  public void CommitMessage(int index)
  {
    if (!this.isShowed)
      return;
  }

  public override bool BackMessage(bool goToTop = false)
  {
    bool changed = false;
    int[] vembs = UserManager.Instance.GetVEmbs();
    // Any slot differing from the stored id counts as a change.
    for (int index = 0; index < this.slots.Length; ++index)
    {
      if (this.slots[index].Id != vembs[index])
      {
        changed = true;
        break;
      }
    }
    if (changed)
    {
      DialogManager.Instance.ShowLoadingDialog(StringUtility.SAVE, false, false, false);
      WWWManager instance = WWWManager.Instance;
      WWWChangeEmblemOperation operation = WWWManager.GetOperation<WWWChangeEmblemOperation>(null, this);
      // Sends the six slot ids in slot order; this view is the delegate, so the result arrives in
      // Complete.
      operation.Setup(this.slots[0].Id, this.slots[1].Id, this.slots[2].Id, this.slots[3].Id, this.slots[4].Id, this.slots[5].Id);
      instance.SetOperation(operation);
      instance.StartOperations(this);
    }
    // Only cells currently shown count as seen, so only their new marks are cleared on leaving.
    foreach (GameObject cell in this.mScrollController.CellList)
    {
      UIScrollCellController scrollCell = cell.GetComponent<UIScrollCellController>();
      if (scrollCell != null && scrollCell.Showed)
      {
        EtcUserEmblemPanelController panel = cell.GetComponent<EtcUserEmblemPanelController>();
        if (panel.IsNew)
        {
          MenuManager.Instance.NotNewEmblem(panel.Id);
          this.updateEmblem = true;
        }
      }
    }
    // Returns true whether or not a save was started.
    return true;
  }

  public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
  {
    DialogManager.Instance.Hide(() =>
    {
      // On success, the slot ids become the stored values. On failure, the stored values stay as
      // they were, so the next BackMessage detects the difference again.
      if (rCode == WWW_RESULT.SUCCESS)
      {
        UserManager.Instance.SetVEmbs(this.slots[0].Id, this.slots[1].Id, this.slots[2].Id, this.slots[3].Id, this.slots[4].Id, this.slots[5].Id);
      }
      else
      {
        DialogManager.Instance.ShowWWWDialog(StringUtility.UserInfo.Emblem.SAVE_ERROR_TITLE, StringUtility.UserInfo.Emblem.SAVE_ERROR_MESSAGE, StringUtility.OK, () => DialogManager.Instance.Hide(null), false, errorCode);
      }
    });
  }

  [Serializable]
  private class TextLabel
  {
    [SerializeField]
    private UIShadowTextController selectLabel;

    public void Setup()
    {
      UnityUtility.SetText(this.selectLabel, StringUtility.UserInfo.Emblem.SELECT_LABEL);
    }
  }
}
