/*
 * Asks the player to confirm joining a searched co-op room, showing its member count, remaining
 * time and member names. Setup fills the texts from the room model. Start lays out one name label
 * per member and grows the dialog to fit, so Setup has to run before Start. Awake caches the
 * button labels and the UIElasticController that Setup and Start use.
 */
using UnityEngine;

public class CoopRoomJoinConfirmDialogController : UIDialogViewController
{

    [SerializeField]
    private tk2dTextMesh titleLabel;

    [SerializeField]
    private tk2dTextMesh bodyLabel;

    [SerializeField]
    private tk2dTextMesh bodyLabel2;

    [SerializeField]
    private GameObject memberNameObj;

    [SerializeField]
    private UIShadowTextController roomMemberTitleLabel;

    [SerializeField]
    private UIShadowTextController roomMemberCountLabel;

    [SerializeField]
    private UIShadowTextController roomTimeLimitTitleLabel;

    [SerializeField]
    private UIShadowTextController roomTimeLimitLabel;

    [SerializeField]
    private GameObject yesButtonObj;
    private tk2dTextMesh yesLabel;

    [SerializeField]
    private GameObject noButtonObj;
    private tk2dTextMesh noLabel;




    private MpRoomSearchModel roomModel;
    private UIElasticController elasticCtr;



    public void Setup(MpRoomSearchModel roomModel_)
    {
        roomModel = roomModel_;
        UnityUtility.SetText(titleLabel, StringUtility.Dialogs.CoopRoomJoinDialog.Title);

        int memberCnt = roomModel.MemberCount;
        // An empty room gets a different body text, and Start hides the name labels for it.
        if (memberCnt == 0)
        {
            UnityUtility.SetText(bodyLabel, StringUtility.Dialogs.CoopRoomJoinDialog.NoMember);
        }
        else
        {
            UnityUtility.SetText(bodyLabel, StringUtility.Dialogs.CoopRoomJoinDialog.PublicBody);
        }

        UnityUtility.SetText(bodyLabel2, StringUtility.Dialogs.CoopRoomJoinDialog.PublicBody2);
        UnityUtility.SetText(roomMemberTitleLabel, StringUtility.Dialogs.CoopRoomJoinDialog.RoomMember);
        // RoomMemberMax is the member capacity shown in the "count / max" text.
        UnityUtility.SetText(roomMemberCountLabel, string.Format(StringUtility.Dialogs.CoopRoomJoinDialog.RoomMemberCount, memberCnt, Defs.Coop.RoomMemberMax));
        UnityUtility.SetText(roomTimeLimitTitleLabel, StringUtility.Dialogs.CoopRoomJoinDialog.RoomTimeLimit);
        var now = WWWManager.Instance.Now;
        // The remaining time is worked out from the room's creation time and the current time from
        // WWWManager.
        var limitTime = MenuUtility.GetCoopRoomTimeLimit(roomModel.room.CreatedAt, now);
        UnityUtility.SetText(roomTimeLimitLabel, MenuUtility.GetLimitedTimeString(limitTime, now));

        UnityUtility.SetText(yesLabel, StringUtility.Dialogs.CoopRoomJoinDialog.Join);
        UnityUtility.SetText(noLabel, StringUtility.BACK);
    }

    protected override void Start()
    {

        int memberCnt = roomModel.MemberCount;
        if (memberCnt == 0)
        {
            memberNameObj.SetActive(false);
        }
        else
        {
            // The template label stays as slot 0. Clones for members 1 onward alternate between
            // two columns and step down one row for every two members.
            Vector3 pos = memberNameObj.transform.localPosition;

            float memberNameObj_Height = 32f;
            RoomMemberNameController ctrl = null;
            for (int i = 1; i < memberCnt; i++)
            {
                GameObject obj = GameObject.Instantiate(memberNameObj) as GameObject;
                obj.transform.parent = memberNameObj.transform.parent;

                // Odd slots mirror x into the other column, and the row is i / 2: i = 1 gives (-x,
                // y), i = 2 gives (x, y - 32), i = 3 gives (-x, y - 32).
                float ax = i % 2 == 0 ? pos.x : (-pos.x);
                float ay = pos.y - memberNameObj_Height * (i / 2);
                obj.transform.localPosition = new Vector3(ax, ay, pos.z);
                obj.transform.localScale = Vector3.one;

                ctrl = obj.GetComponent<RoomMemberNameController>();
                // roomModel.members must hold at least MemberCount entries.
                ctrl.Setup(roomModel.members[i].name);
            }

            ctrl = memberNameObj.GetComponent<RoomMemberNameController>();
            ctrl.Setup(roomModel.members[0].name);

            // The row count is (memberCnt - 1) / 2 + 1 in integer division: 3 members give 2 rows
            // and 64 extra height, and 1 member gives 32.
            elasticCtr.AddY(memberNameObj_Height * ((memberCnt - 1) / 2 + 1));
        }

        base.Start();
    }

    private void Awake()
    {
        yesLabel = yesButtonObj.GetComponentInChildren<tk2dTextMesh>();
        noLabel = noButtonObj.GetComponentInChildren<tk2dTextMesh>();
        elasticCtr = GetComponent<UIElasticController>();
    }


}
