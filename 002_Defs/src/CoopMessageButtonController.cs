/*
 * Fills one slot of the message list with a stored message and its map position, or with
 * placeholder text when the slot is empty. It also keeps the select and remove callbacks that its
 * trigger handlers invoke.
 */
using UnityEngine;
using Ext;

public class CoopMessageButtonController : MonoBehaviour
{
    [SerializeField]
    private UIShadowTextController messageLabel;

    [SerializeField]
    private UIShadowTextController posLabel;

    [SerializeField]
    private tk2dUIButton button;

    [SerializeField]
    private tk2dUIButton delButton;

    [SerializeField]
    private tk2dBaseSprite bgSprite;

    private System.Action onSelect = null;
    private System.Action onRemove = null;

    public void Setup(int idx, MpMsgSettings model, System.Action onSelect_, System.Action onRemove_)
    {

        // A null or empty model shows placeholder texts, disables the delete button and swaps the
        // background frame sprite.
        if (model == null || model.IsEmpty())
        {
            UnityUtility.SetText(messageLabel, StringUtility.Dialogs.CoopMessageDialog.EmptyMessage);
            UnityUtility.SetText(posLabel, StringUtility.Dialogs.CoopMessageDialog.EmptyPos);
            delButton.Disable = true;
            bgSprite.SetSprite("meu_frame08");

        }
        else
        {
            string message = MasterManager.Instance.GetMpMsgModel(model.m_id).content;
            UnityUtility.SetText(messageLabel, message);

            // The stored map path id is turned into a node index before it is formatted as a
            // position string.
            int pos = MpManager.Instance.GetIndexFromMapPathId(model.m_map_pos);
            string posStr = MpUtility.GetMapPosStr(pos);
            UnityUtility.SetText(posLabel, string.Format(StringUtility.Dialogs.CoopMessageDialog.PosFormat, posStr));
        }

        // Both buttons carry the slot index. The trigger handlers ignore their argument and run
        // the stored callbacks.
        button.Index = idx;
        delButton.Index = idx;
        this.onSelect = onSelect_;
        this.onRemove = onRemove_;
    }

    private void TriggerMessage(int idx)
    {
        this.onSelect.SafeInvoke();
    }

    private void TriggerRemove(int idx)
    {
        this.onRemove.SafeInvoke();
    }
}
