/*
 * Runs a coop message picker inside a shared list dialog. OnSetup builds the dialog with a
 * disabled decision button and a back button, and OnCreateItem adds one item per message master
 * model. Selecting a cell highlights it and enables the decision button. OnReceivedMessage hides
 * the dialog and, once it is hidden, hands the chosen model to whenSelected or calls onCanceled.
 */
using System;
using System.Collections.Generic;
using Ext;
using UnityEngine;

public class MessageListDialogImpl : CoopCommonListDialogImpl
{
	private Action<MpMsgMasterModel> whenSelected;

	private Action onCanceled;

	private MessageListItemController selectedItem;

	private MpMsgMasterModel resultModel;

	private AudioClip okSe;

	public MessageListDialogImpl(Action<MpMsgMasterModel> whenSelected_, Action onCanceled_, AudioClip okSe_)
	{
		this.whenSelected = whenSelected_;
		this.onCanceled = onCanceled_;
		this.okSe = okSe_;
	}

	public override void OnSetup()
	{
		UIButtonDescription decisionButton = UIButtonDescription.decisionButton;
		decisionButton.disabled = true;
		this.dialog.Setup(StringUtility.Dialogs.CoopMessageListDialog.Title, new Vector2(252f, 75f), 2, decisionButton, UIButtonDescription.backButton);
		if (this.okSe != null)
		{
			// With a custom okSe, the yes button's built-in sound is turned off, so only okSe
			// plays on decision.
			this.dialog.YesButton.typeSe = UITouchController.TypeSE.None;
		}
	}

	public override void OnCreateItem()
	{
		List<MpMsgMasterModel> mpMsgModelAll = MasterManager.Instance.GetMpMsgModelAll();
		for (int i = 0; i < mpMsgModelAll.Count; i++)
		{
			GameObject itemObject = MenuFactory.Instance.CreateMessageListItem();
			MessageListItemController item = itemObject.GetComponent<MessageListItemController>();
			item.Setup(mpMsgModelAll[i]);
			this.dialog.AddList(itemObject);
		}
	}

	public override void OnReceivedCellMessage(GameObject obj)
	{
		// The OK sound plays for the first pick or a different cell; tapping the current selection
		// again stays silent.
		if (this.selectedItem == null || this.selectedItem.gameObject != obj)
		{
			SoundManager.Instance.PlayOK();
		}
		if (this.selectedItem != null)
		{
			this.selectedItem.Selected = false;
		}
		this.selectedItem = obj.GetComponent<MessageListItemController>();
		this.selectedItem.Selected = true;
		this.resultModel = this.selectedItem.Model;
		this.dialog.YesButton.Disable = false;
	}

	public override void OnReceivedMessage(int index)
	{
		// Index 1 is the decision button; any other index is handled as cancel.
		if (index == 1)
		{
			if (this.okSe != null)
			{
				SoundManager.Instance.PlayOneShot(this.okSe);
			}
			// Callbacks are attached to HidEvent before Hide, so they run after the dialog
			// finishes hiding, and resultModel is read at that moment.
			this.dialog.HidEvent += delegate(UIDialogViewController source)
			{
				ActionUtility.SafeInvoke<MpMsgMasterModel>(this.whenSelected, this.resultModel);
			};
		}
		else
		{
			this.dialog.HidEvent += delegate(UIDialogViewController source)
			{
				ActionUtility.SafeInvoke(this.onCanceled);
			};
		}
		this.dialog.Hide(true);
	}
}
