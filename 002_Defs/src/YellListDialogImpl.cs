/*
 * Fills a cooperative list dialog with one item per yell from the master data and keeps a single
 * selection. The item whose id matches the preselected id is highlighted as it is created. Tapping
 * plays a sound only when it changes the selection, and any selection enables the decision button.
 * On message index 1 the chosen model is delivered through whenSelected after the dialog hides,
 * and every message hides the dialog.
 */
using System;
using UnityEngine;
using Ext;

public class YellListDialogImpl : CoopCommonListDialogImpl
{
  private int selectedYellId;
  private Action<MpYellMasterModel> whenSelected;
  private YellListItemController selectedItem;
  private MpYellMasterModel resultModel;

  public YellListDialogImpl(int selectedYellId_, Action<MpYellMasterModel> whenSelected_)
  {
    this.selectedYellId = selectedYellId_;
    this.whenSelected = whenSelected_;
  }

  public override void OnSetup()
  {
    var decision = UIButtonDescription.decisionButton;
    // Decision stays disabled until an item is selected; if no item matches selectedYellId, it
    // stays off until the player taps one.
    decision.disabled = true;
    dialog.Setup(StringUtility.Dialogs.CoopYellListDialog.Title, new Vector2(500f, 133f), 1, decision, UIButtonDescription.backButton);
  }

  public override void OnCreateItem()
  {
    var list = MasterManager.Instance.GetYellAll();
    for(var i=0;i<list.Count;i++)
    {
      var m = list[i];
      var item = MenuFactory.Instance.CreateYellListItem();
      var picker = item.GetComponent<YellListItemController>();
      picker.Setup(m);

      // If several entries share the id, the last one created ends up selected.
      var isSelected = m.id == selectedYellId;
      if (isSelected)
      {
        // 選択中ならカーソルを移動
        OnItemSelected(picker);
      }

      dialog.AddList(item);
    }
  }

  public override void OnReceivedCellMessage(GameObject obj)
  {
    var item = obj.GetComponent<YellListItemController>();
    if (this.selectedItem == null || this.selectedItem != item)
    {
      SoundManager.Instance.PlayOK();
    }
    OnItemSelected(item);
  }

  public override void OnReceivedMessage(int index)
  {
    if (index == 1)
    {
      // このダイアログが閉じたら選択結果を通知する
      dialog.HidEvent += source => {
        // resultModel is read when the hide finishes, so it reflects the final selection.
        this.whenSelected.SafeInvoke(this.resultModel);
      };
    }

    // The dialog is hidden for every index, with or without a result.
    dialog.Hide(true);
  }

  private void OnItemSelected(YellListItemController item)
  {
    if (selectedItem != null)
    {
      selectedItem.Selected = false;
    }
    selectedItem = item;
    // The previous item is cleared first, so only one item is ever marked as selected.
    selectedItem.Selected = true;
    this.resultModel = selectedItem.Model;
    dialog.YesButton.Disable = false;
  }
}
