/*
 * Lists three saved message slots and reports whether the player selected a slot, removed one or
 * backed out. Setup clones the template button until there are ButtonNumMax slots stacked
 * downwards, and wires each slot to OnSelect or OnRemove with its index. Every choice hides the
 * dialog and runs the caller's callback only after the hide finishes.
 */
using System;
using UnityEngine;
using Ext;

public class CoopMessageDialogController : UIDialogViewController
{
    private const float ButtonMargineY = 98f;
    private static readonly int ButtonNumMax = 3;

    [SerializeField]
    private DialogHeadLineController headline;

    [SerializeField]
    private CoopMessageButtonController messageButton;

    [SerializeField]
    private tk2dTextMesh backButtonLabel;

    private CoopMessageButtonController[] messageButtons;
    private Action<int> onSelect;
    private Action<int> onRemove;
    private Action onCanceled;

    public void Setup(MpMsgSettings[] msgs, Action<int> onSelect_, Action<int> onRemove_, Action onCanceled_)
    {
        this.onSelect = onSelect_;
        this.onRemove = onRemove_;
        this.onCanceled = onCanceled_;

        var original = this.messageButton.gameObject;

        // msgs must hold at least ButtonNumMax entries, since slot i reads msgs[i].
        this.messageButtons = new CoopMessageButtonController[ButtonNumMax];
        this.messageButtons[0] = this.messageButton;
        for (int i = 1; i < messageButtons.Length; ++i)
        {
            var clone = UnityEngine.GameObject.Instantiate(original);
            clone.transform.parent = original.transform.parent;
            clone.transform.localPosition = original.transform.localPosition;
            // Each clone sits ButtonMargineY lower than the one before it: slot 1 at -98 and slot
            // 2 at -196 from the template.
            clone.transform.AddLocalPositionY(-i * ButtonMargineY);

            this.messageButtons[i] = clone.GetComponent<CoopMessageButtonController>();
        }

        for (int i = 0; i < this.messageButtons.Length; ++i)
        {
            // Copied to a local so each lambda captures its own slot index instead of the loop
            // variable.
            int idx = i;
            this.messageButtons[i].Setup(idx, msgs[idx], ()=> { this.OnSelect(idx); }, ()=> { this.OnRemove(idx); });
        }
    }

    public override void ReceivedMessage(int index)
    {
        // Any index sent to this dialog counts as cancel. The callback is attached to HidEvent so
        // it runs once the dialog has hidden.
        this.HidEvent += (UIDialogViewController source) => {
            this.onCanceled.SafeInvoke();
        };
        
        this.Hide();
    }

    protected override void Start()
    {
        base.Start();

        this.headline.SetText(StringUtility.Dialogs.CoopMessageDialog.Title);
        UnityUtility.SetText(backButtonLabel, StringUtility.BACK);
    }

    private void OnSelect(int idx)
    {
        this.HidEvent += (UIDialogViewController source) => {
            this.onSelect.SafeInvoke(idx);
        };

        this.Hide();
    }

    private void OnRemove(int idx)
    {
        this.HidEvent += (UIDialogViewController source) => {
            this.onRemove.SafeInvoke(idx);
        };

        this.Hide();
    }
}
