/*
 * Shows the code of a newly created co-op room with fixed texts and lets the player copy the code.
 * Setup stores and displays the code, Start fills the static labels, and ReceivedMessage handles
 * the copy button itself.
 */
using UnityEngine;

public class CoopRoomCreatedDialogController : UIDialogViewController
{

    [SerializeField]
    private tk2dTextMesh titleLabel;

    [SerializeField]
    private tk2dTextMesh bodyLabel;

    [SerializeField]
    private tk2dTextMesh roomCodeLabel;

    [SerializeField]
    private tk2dTextMesh cautionLabel;

    [SerializeField]
    private tk2dTextMesh copyButtonLabel;

    [SerializeField]
    private tk2dTextMesh yesButtonLabel;





    private string roomCode;



    public override void ReceivedMessage(int index)
    {
        // Index 1 copies the code without reaching the base handling, so the dialog stays open. A
        // null or empty code copies nothing, and every other index goes to the base dialog.
        if (1 == index)
        {
            if (!string.IsNullOrEmpty(roomCode))
            {
                GameUtility.CopyToClipBoard(roomCode);
            }
        }
        else
        {
            base.ReceivedMessage(index);
        }
    }

    public void Setup(string roomCode_)
    {
        roomCode = roomCode_;
        UnityUtility.SetText(roomCodeLabel, roomCode);
    }

    protected override void Start()
    {
        base.Start();

        UnityUtility.SetText(titleLabel, StringUtility.Dialogs.CoopRoomCreateDialog.SuccessTitle);
        UnityUtility.SetText(bodyLabel, StringUtility.Dialogs.CoopRoomCreateDialog.SuccessBody);
        UnityUtility.SetText(cautionLabel, StringUtility.Dialogs.CoopRoomCreateDialog.SuccessCaution);
        UnityUtility.SetText(copyButtonLabel, StringUtility.Dialogs.CoopRoomCreateDialog.Copy);
        UnityUtility.SetText(yesButtonLabel, StringUtility.Dialogs.CoopRoomCreateDialog.Enter);
    }
}
