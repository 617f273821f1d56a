/*
 * Shows a search menu with two buttons. One pushes a member result list onto the navigation stack.
 * The other opens an ID input dialog that looks up a single user and offers to invite them. Awake
 * caches the slide controller, and the first Initialize builds the header, button texts and hidden
 * slide cells once. After that, each Initialize shows them and Finish hides them, reporting
 * FinishShowAnimation and FinishHideAnimation from the slide callbacks. The ID flow chains dialogs
 * through callbacks (parse, check, search request, then a recruit dialog whose confirm sends the
 * invite), and unhandled error codes open a retry dialog that re-runs the same request with retry
 * set to true.
 */
using System;
using UnityEngine;


//-----------------------------------------
//
// ޥѲ VC
//
//-----------------------------------------
public class GuildRecruitSearchViewController : UIViewController
{
	// Log Tag
	private const string TAG = "GuildRecruitSearchViewController";

	// Header Prefab
	public GameObject headerPrefab;
	// Header VC
	private ContentsHeaderViewController headerView;

	// Slide Prefab
	public GameObject[] slidePrefabs;

    /// <summary>
    /// Instantiated afresh on every press of button 0 and pushed onto the navigation stack, so the
    /// prefab's root must carry a UIViewController component.
    /// </summary>
    public GameObject guildSearchMemberResultPrefab;

	// Slide VC
	private UISlideAnimController mSlideAnimController;

	// ¢
	private bool isInitialized = false;


	//-----------------------------------------
	// Text Label
	//-----------------------------------------
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh button1;

		[SerializeField]
		public tk2dTextMesh button2;

		/// <summary>
		/// Fills both button labels from StringUtility; Init calls it only once.
		/// </summary>
		public void Setup()
		{
            UnityUtility.SetText(button1, StringUtility.Menu.Guild.GuildSearchView.BUTTON_1);
            UnityUtility.SetText(button2, StringUtility.Menu.Guild.GuildSearchView.BUTTON_2);
		}
	}

	[SerializeField]
	private TextLabel textLabel;

	public GuildRecruitSearchViewController() : base()
	{
	}

	//-----------------------------------------
	// UIViewController
	//-----------------------------------------

	protected override void Awake()
	{
		base.Awake();
		// Cached here because Init, Initialize and Finish all drive the slide animation through
		// it, so this same GameObject must carry a UISlideAnimController.
		mSlideAnimController = this.GetComponent<UISlideAnimController>();
	}

	/// <summary>
	/// One-time setup, run from the first Initialize only. The slides are registered and then
	/// hidden at once without animation (index 0, not animated), so the Show in Initialize animates
	/// them in from a hidden state.
	/// </summary>
	private void Init()
	{
		// Header Creation
		CreateHeader();

		// Text Setup
		textLabel.Setup();

		// Slide Initialize
		mSlideAnimController.SetCell(slidePrefabs);
		mSlideAnimController.Hide(0, false, null);
	}

	private void CreateHeader()
	{
		GameObject obj = GameObject.Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;

		headerView = obj.GetComponent<ContentsHeaderViewController>();
		// Build is given null rather than this view, unlike the search result list, which passes
		// itself.
		headerView.Build(null, ContentsHeaderViewController.ChangeType.None, ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_mky");
		headerView.SetOffset(Defs.Menu.ContentsHeaderCameraOffsetX, Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	protected override void Initialize(int arg, bool animated)
	{
		base.Initialize(arg, animated);

		// isInitialized keeps setup to one run; without it, every re-show would instantiate
		// another header object under this view.
		if (!this.isInitialized)
		{
			this.Init();
			this.isInitialized = true;
		}

		// ȡ
		this.headerView.Show(animated);

		// 㥭Ƥό¹Ի
		this.mSlideAnimController.Show(0, animated, () => 
		{
			// The show is reported finished only when the slide animation's callback fires, not
			// when the header's Show returns.
			FinishShowAnimation();
		});
	}

	protected override void Finish(bool animated)
	{
		base.Finish(animated);

		// The null check covers Finish running before any Initialize has created the header.
		if (this.headerView != null) 
		{
			this.headerView.Hide(animated, null);
		}

		// 㥭Ƥό¹Ի
		mSlideAnimController.Hide(0, animated, () => 
		{
			// FinishHideAnimation is deferred to the slide Hide callback, in the same way as on
			// the show side.
			FinishHideAnimation();
		});
	}

    //-----------------------------------------
    // ϥɥ
    //-----------------------------------------

    private void ButtonMessage(int index)
    {
        // ޥԤȤ̵
        if (this.IsAnimation())
        {
            // Presses that arrive during an animation are dropped; IsAnimation comes from the base
            // controller.
            return;
        }

        // Index 0 pushes a new result list view, index 1 opens the ID input dialog, and any other
        // index does nothing.
        switch (index)
        {
            case 0:     // 襫Υ󥯼¹
                {
                    GameObject obj = GameObject.Instantiate(guildSearchMemberResultPrefab) as GameObject;
                    UIViewController controller = obj.GetComponent<UIViewController>();
                    navigation.PushViewController(controller, Vector3.zero, true);
                }
                break;

            case 1:     // ֳԾ
                {
                    ShowInputIdDialog();
                }
                break;

            default:
                break;
        }
    }
    public void TabMessage(int index)
    {
    }

	private void ChangeNewView()
	{
		GameObject obj = MenuFactory.Instance.CreateGuildNewView();
		UIViewController controller = obj.GetComponent<UIViewController>();
		navigation.ChangeRootViewController(controller, Vector3.zero, true);
	}

    private void ShowInputIdDialog()
    {
        // Each error branch below passes ShowInputIdDialog as the dialog callback, so dismissing
        // the message reopens this input and the user can try another ID.
        DialogManager.Instance.ShowInputIdDialog(
            StringUtility.GUILD_RECRUIT_SEARCH_TITLE,
            StringUtility.GUILD_RECRUIT_SEARCH_EXPLAIN,
            StringUtility.SEARCH,
            StringUtility.BACK,
            (string str) =>
            {
                int id = 0;
                // Non-numeric text, including an empty string, fails TryParse and is rejected
                // before any request is sent.
                if (!int.TryParse(str, out id))
                {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_INVALID_USER_ID, StringUtility.YES, ShowInputIdDialog);
                    return;
                }

                // The typed number goes through GameUtility.UserIdDecode before the self-check and
                // the search, so the request carries the decoded value, not the raw input.
                id = GameUtility.UserIdDecode(id);

                // A search for the player's own decoded id is refused with the same invalid-ID
                // message.
                if (id == WWWManager.Instance.Uid)
                {
                    DialogManager.Instance.ShowSimpleDialog(StringUtility.ERROR_INVALID_USER_ID, StringUtility.YES, ShowInputIdDialog);
                    return;
                }

                // attempt is declared null first so the lambda can refer to itself; the first call
                // passes false, and the retry dialog re-invokes it with true.
                Action<bool> attempt = null;
                attempt = (bool retry) =>
                {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

                    // This flow passes 1 and the decoded id, whereas the result list view passes 2
                    // and 0.
                    GuildManager.Instance.RequestGuildSearchMember(
                        1,
                        id,
                        (GuildSearchMemberResultModel res)=>
                        {
                            DialogManager.Instance.Hide(() =>
                            {
                                // An empty users array means no match and sends the user back to
                                // the input; otherwise only the first entry is offered for
                                // recruiting.
                                if (res.users.Length == 0)
                                {
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_USER_NOT_FOUND, StringUtility.YES, ShowInputIdDialog);
                                }
                                else
                                {
                                    ShowGuildRecruitDialog(res.users[0]);
                                }
                            });
                        },
                        (WWW_ERROR_CODE errorCode) =>
                        {
                            // Error handling runs inside the Hide callback, after the loading
                            // dialog is gone.
                            DialogManager.Instance.Hide(() =>
                            {
                                // GuildUserAlreadyRecruited
                                // ԤǤˤʤݤ
                                if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRecruited)
                                {
                                    // The three guild errors handled here each show their own
                                    // message and return to the input; WWWManager.Instance.Clear()
                                    // is called only in these branches, never before a retry.
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_RECRUITED, StringUtility.YES, ShowInputIdDialog);
                                }
                                else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_JOINED, StringUtility.YES, ShowInputIdDialog);
                                }
                                else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES, ShowInputIdDialog);
                                }
                                else
                                {
                                    // Any other code offers a retry that repeats the same search
                                    // with retry set to true.
                                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                    {
                                        attempt(true);
                                    });
                                }
                            });
                        },
                        retry);
                };

                attempt(false);
            },
            null, true);
    }
    /// <summary>
    /// Opens the recruit dialog for one searched member; its confirm callback sends an invite for
    /// member.id. Unlike the search errors, these messages are shown without a callback, so
    /// dismissing them does not reopen the ID input.
    /// </summary>
    private void ShowGuildRecruitDialog(GuildSimpleMemberListModel member)
    {
        DialogManager.Instance.ShowGuildRecruitDialog(
            member,
            () =>
            {
                Action<bool> attempt = null;
                attempt = (retry) =>
                {
                    DialogManager.Instance.ShowLoadingDialog(StringUtility.COMMUNICATING, false, false);

                    GuildManager.Instance.RequestGuildInviteMember(
                        member.id,
                        () =>
                        {
                            DialogManager.Instance.Hide(() =>
                            {
                                // On success only a confirmation is shown; nothing in this view is
                                // refreshed.
                                DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_SUCCESS, StringUtility.YES);
                            });
                        },
                        (WWW_ERROR_CODE errorCode) => 
                        {
                            DialogManager.Instance.Hide(() =>
                            {
                                // GuildUserAlreadyRequested
                                // ԤǤˤʤݤ
                                if (errorCode == WWW_ERROR_CODE.GuildUserAlreadyRequested)
                                {
                                    // Five invite error codes get their own message; any other
                                    // code reaches the retry branch below.
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_USER_ALREADY_REQUESTED, StringUtility.YES);
                                }
                                else if (errorCode == WWW_ERROR_CODE.GuildAlreadyJoined)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_ERROR_ALREADY_JOINED, StringUtility.YES);
                                }
                                else if (errorCode == WWW_ERROR_CODE.GuildMemberFull)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_MEMBER_FULL, StringUtility.YES);
                                }
                                else if (errorCode == WWW_ERROR_CODE.GuildRecruiteLimitOver)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_RECRUIT_LIMIT_OVER, StringUtility.YES);
                                }
                                else if (errorCode == WWW_ERROR_CODE.GuildInviteLimitOver)
                                {
                                    WWWManager.Instance.Clear();
                                    DialogManager.Instance.ShowSimpleDialog(StringUtility.GUILD_INVITE_LIMIT_OVER, StringUtility.YES);
                                }
                                else
                                {
                                    // Retry resends the invite for the same member, with retry set
                                    // to true.
                                    DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_RETRY, errorCode, () =>
                                        {
                                            attempt(true);
                                        });
                                }
                            });
                        },
                        retry);
                };

                attempt(false);
            }, true);
    }
}
