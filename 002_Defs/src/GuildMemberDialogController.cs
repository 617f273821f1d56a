/*
 * Fills a confirmation dialog that pairs a user info panel with title, explanation and yes/no
 * labels. Awake creates the panel from MenuFactory, moves it onto this dialog's layer and parents
 * it at the anchor's origin, then caches the text components. Each Setup variant hands its model
 * to the panel and then sets the four texts. The Setup methods rely on those cached references, so
 * they must run after Awake.
 */
using UnityEngine;

public class GuildMemberDialogController : UIDialogViewController
{
    const string TAG = "GuildMemberDialogController";

    #region properties

    [SerializeField]
    private GameObject userInfoPanelAnchor;
    private UserInfoPanelController userInfoPanel;
	public GameObject titleTextObj;
	private UIShadowTextController titleText;
	public GameObject explainTextObj;
	private tk2dTextMesh explainText;
	public GameObject yesLabelObj;
	private tk2dTextMesh yesLabel;
	public GameObject noLabelObj;
	private tk2dTextMesh noLabel;

    #endregion

    #region methods

    void Awake()
    {
        GameObject userInfoPanelRoot = MenuFactory.Instance.CreateUserInfoPanel(false);
        // The created panel and its children are moved to this object's layer, so it sits on the
        // same render layer as the dialog.
        GameUtility.ChangeLayersRecursively(userInfoPanelRoot, this.gameObject.layer);
        userInfoPanelRoot.transform.parent = this.userInfoPanelAnchor.transform;
        // Zero local position places the panel exactly at the anchor.
        userInfoPanelRoot.transform.localPosition = Vector3.zero;
        this.userInfoPanel = userInfoPanelRoot.GetComponent<UserInfoPanelController>();
		titleText = titleTextObj.GetComponent<UIShadowTextController>();
		explainText = explainTextObj.GetComponent<tk2dTextMesh>();
        yesLabel = yesLabelObj.GetComponent<tk2dTextMesh>();
        noLabel = noLabelObj.GetComponent<tk2dTextMesh>();
    }

    protected override void Start()
    {
        base.Start();
    }

    public void Setup(GuildMemberModel model, string title, string explain, string yesLabel, string noLabel)
    {
        userInfoPanel.Setup(model);

        SetTitle(title);
        SetExplain(explain);
        SetYesLabel(yesLabel);
        SetNoLabel(noLabel);
    }

    public void SetupRequest(GuildRequestMemberModel model, string title, string explain, string yesLabel, string noLabel)
    {
        userInfoPanel.Setup(model);

        SetTitle(title);
        SetExplain(explain);
        SetYesLabel(yesLabel);
        SetNoLabel(noLabel);
    }

    public void SetupSimple(GuildSimpleMemberListModel model, string title, string explain, string yesLabel, string noLabel)
    {
        userInfoPanel.Setup(model);

        SetTitle(title);
        SetExplain(explain);
        SetYesLabel(yesLabel);
        SetNoLabel(noLabel);
    }

    #region Co-op
    public void SetupCoopRoom(MpRoomSearchModel model, string title, string explain, string yesLabel, string noLabel)
    {
        // The remaining room time comes from the room's creation time measured against the server
        // clock held by WWWManager. It is passed on with the room master, the completion flag and
        // the member count.
        var now = WWWManager.Instance.Now;
        var timeLimit = MenuUtility.GetCoopRoomTimeLimit(model.room.CreatedAt, now);
        userInfoPanel.SetupCoopRoom(model.GetRoomMaster(), model.complete, model.MemberCount, timeLimit);

        SetTitle(title);
        SetExplain(explain);
        SetYesLabel(yesLabel);
        SetNoLabel(noLabel);
    }

    public void SetupCoopMember(MpRoomStatusMemberInfo member, string title, string explain, string yesLabel, string noLabel)
    {
        // A fixed 0 is passed as the panel's second argument for co-op members.
        const int noData = 0;
        userInfoPanel.SetupCoopMember(member, noData);

        SetTitle(title);
        SetExplain(explain);
        SetYesLabel(yesLabel);
        SetNoLabel(noLabel);
    }
    #endregion Co-op

    public void SetTitle(string title)
    {
		titleText.Text = title;
    }

    public void SetExplain(string explain)
    {
		// tk2dTextMesh changes only show after Commit rebuilds the mesh, so each text setter
		// commits right after assigning.
		explainText.text = explain;
		explainText.Commit();
    }

    public void SetYesLabel(string label)
    {
        yesLabel.text = label;
        yesLabel.Commit();
    }

    public void SetNoLabel(string label)
    {
        noLabel.text = label;
        noLabel.Commit();
    }

    #endregion
}
