/*
 * Supplies the stamp-picking list for a shared list dialog. OnCreateItem adds one item per stamp
 * in the master data, sorted by seq then id and filtered by whether the dialog opens from the menu
 * or in battle. Picking a cell or pressing a button hides the dialog. The matching callback runs
 * from a HidEvent handler, so callers are notified after the hide.
 */
using Ext;

public class StampListDialogImpl : CoopCommonListDialogImpl
{
	private bool isMenu;
	private System.Action<MpStampMasterModel> whenSelected;
	private System.Action onCanceled;

	public StampListDialogImpl(bool isMenu_, System.Action<MpStampMasterModel> whenSelected_, System.Action onCanceled_)
	{
		isMenu = isMenu_;
		whenSelected = whenSelected_;
		onCanceled = onCanceled_;
	}

	public override void OnSetup()
	{
		dialog.Setup(StringUtility.Dialogs.CoopStampListDialog.Title, new UnityEngine.Vector2(126f, 126f), 4, null, UIButtonDescription.backButton);
	}

	public override void OnCreateItem()
	{
		var spriteCollection = MpFactory.Instance.GetStampSpriteCollection();
		var list = MasterManager.Instance.GetMpStampModelAll();
		list.Sort(StampSorter);
		for (int i = 0; i < list.Count; ++i)
		{
			var model = list[i];

			// Stamps with send type CantSend are never listed; MenuAndBattle stamps always are.
			if (model.send_type == StampSendType.CantSend)
				continue;

			if (model.send_type != StampSendType.MenuAndBattle)
			{
				// In the menu, BattleOnly stamps are skipped; in battle, MenuOnly stamps are
				// skipped. Any other send type is kept.
				if (isMenu && model.send_type == StampSendType.BattleOnly)
					continue;
				if (!isMenu && model.send_type == StampSendType.MenuOnly)
					continue;
			}

			var item = MpFactory.Instance.CreateStampListItem();
			var itemController = item.GetComponent<StampListItemController>();
			itemController.Setup(model, spriteCollection);
			dialog.AddList(item);
		}
	}

	public override void OnReceivedCellMessage(UnityEngine.GameObject obj)
	{
		var itemController = obj.GetComponent<StampListItemController>();

		// The model is copied into a local so that the handler, which runs after the hide, sees
		// this cell's stamp.
		var captured = itemController.Model;

		dialog.HidEvent += (source) =>
		{
			whenSelected.SafeInvoke(captured);
		};
		dialog.Hide(true);
		dialog.PlayStampSe();
	}

	public override void OnReceivedMessage(int index)
	{
		// Every button index is treated as cancel.
		dialog.HidEvent += (source) =>
		{
			onCanceled.SafeInvoke();
		};
		dialog.Hide(true);
	}

	#region private functions

	private int StampSorter(MpStampMasterModel x, MpStampMasterModel y)
	{
		// Orders by ascending seq, then by ascending id: seq 2 id 5 comes before seq 2 id 7, and
		// both come after seq 1 id 9.
		if (x.seq != y.seq)
			return x.seq - y.seq;

		return x.id - y.id;
	}

	#endregion
}
