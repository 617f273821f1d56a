/*
 * Serves as the guild hub menu: each button handler pushes a newly instantiated sub-view, such as
 * members, growth, management, contributors, ranking or rewards, onto the navigation stack. Awake
 * caches components and connects the notification badge to GuildManager's count; the first
 * Initialize builds the header, slide cells and labels, and every Initialize shows them and
 * refreshes whether the nurture button is enabled. Finish reverses the header and slide
 * animations.
 */
using UnityEngine;

public class GuildListViewController : UIViewController {

	private const string TAG = "GuildListViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	public GameObject[] slideObjs;

	public GameObject[] buttonObjs;
	private tk2dUIButton[] buttons;

	public GameObject nurtureButtonObj;
	private tk2dUIButton nurtureButton;

	public GameObject guildGrowRoot;

	public GameObject notificationObj;

	/// <summary>
	/// Each prefab is instantiated anew every time its button is pressed; none of the created views
	/// are cached here.
	/// </summary>
	public GameObject guildMemberPrefab;
	public GameObject guildGrowPrefab;
	public GameObject guildManagePrefab;
	public GameObject guildLeavePrefab;
	public GameObject guildContributorPrefab;
	public GameObject guildRankingPrefab;
	public GameObject guildRewardPrefab;

	private delegate void MenuUnitTopViewHandler();

	private UISlideAnimController mSlideAnimController = null;

	private bool isInitialized = false;

	[SerializeField]
	private TextLabel textLabel;

	protected override void Awake() {
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		NotificationController notificationCon = notificationObj.GetComponent<NotificationController>();
		// Passes the GuildManager method itself, not its current result, so the badge can read an
		// up-to-date count whenever NotificationController calls it.
		notificationCon.SetUpdater(GuildManager.Instance.GetNotificationCount);
		buttons = new tk2dUIButton[buttonObjs.Length];
		for(int i = 0; i < buttonObjs.Length; i++) {
			buttons[i] = buttonObjs[i].GetComponent<tk2dUIButton>();
		}
		nurtureButton = nurtureButtonObj.GetComponent<tk2dUIButton>();
	}

	private void Init() {
		// The flag is set before building, so Initialize runs Init only the first time this view
		// appears.
		isInitialized = true;
		CreateHeader();
		SetButtons();
		textLabel.Setup();
		// The slide cells are hidden instantly so the Show in Initialize can slide them in.
		mSlideAnimController.Hide(0, false, null);
	}

	private void CreateHeader() {
		var headerObject = Instantiate(headerPrefab) as GameObject;
		headerObject.transform.parent = this.gameObject.transform;
		headerObject.transform.localPosition = Vector3.zero;
		headerView = headerObject.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null,
			ContentsHeaderViewController.ChangeType.None,
			ContentsHeaderViewController.ChangeType.None);
		headerView.SetOffset(
			Defs.Menu.ContentsHeaderCameraOffsetX,
			Defs.Menu.ContentsHeaderCameraOffsetY);
		headerView.SetTilte("mbg_f_gic");
	}

	private void SetButtons() {
		mSlideAnimController.SetCell(slideObjs);
	}

	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		if(!isInitialized) {
			Init();
		}

		headerView.Show(animated);
		// Read from the current guild on each appearance, so a change in nurture eligibility shows
		// up when returning from a sub-view.
		nurtureButton.Disable = !GuildManager.Instance.Guild.Nurturable;
		mSlideAnimController.Show(0,
			animated,()=> { FinishShowAnimation(); });
	}

	/// <summary>
	/// Hides from index 0, the same index Show starts from, and completes the hide in the slide
	/// callback.
	/// </summary>
	protected override void Finish(bool animated) {
		base.Finish(animated);
		if(headerView != null) {
			headerView.Hide(animated);
		}
		mSlideAnimController.Hide(0, animated, () => { FinishHideAnimation(); });
	}

	private void GuildMemberMessage(int index) {
		// Every handler returns early during a show or hide animation, so a press during a
		// transition pushes nothing.
		if(IsAnimation()) {
			return;
		}
		CreateGuildMemberView();
	}

	private void GuildEnhanceMessage(int index) {
		if(IsAnimation()) {
			return;
		}
		CreateGuildGrowView();
	}

	private void GuildManageMessage(int index) {
		if(IsAnimation()) {
			return;
		}
		CreateGuildManageView();
	}

	private void ContributionMessage(int index) {
		if(IsAnimation()) {
			return;
		}
		CreateGuildContributorView();
	}

	private void RankingMessage(int index) {
		if(IsAnimation()) {
			return;
		}
		CreateGuildRankingView();
	}

	private void RewardListMessage(int index) {
		if(IsAnimation()) {
			return;
		}
		CreateGuildRewardView();
	}

	private void CreateGuildMemberView() {
		GameObject viewObject = Instantiate(guildMemberPrefab) as GameObject;
		UIViewController ctrl = viewObject.GetComponent<UIViewController>();
		// Pushes with a zero offset and animation on, as every sub-view push here does.
		navigation.PushViewController(ctrl, Vector3.zero, true);
	}

	private void CreateGuildGrowView() {
		GameObject viewObject = Instantiate(guildGrowPrefab) as GameObject;
		UIViewController ctrl = viewObject.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero, true);
	}

	/// <summary>
	/// The same manage button leads masters to the manage view and every other member to the leave
	/// view.
	/// </summary>
	private void CreateGuildManageView() {
		bool isMaster = GuildManager.Instance.IsMaster;
		if(isMaster) {
			GameObject viewObject = Instantiate(guildManagePrefab) as GameObject;
			UIViewController ctrl = viewObject.GetComponent<UIViewController>();
			navigation.PushViewController(ctrl, Vector3.zero, true);
		} else {
			GameObject viewObject = Instantiate(guildLeavePrefab) as GameObject;
			UIViewController ctrl = viewObject.GetComponent<UIViewController>();
			navigation.PushViewController(ctrl, Vector3.zero, true);
		}
	}

	private void CreateGuildContributorView() {
		GameObject viewObject = Instantiate(guildContributorPrefab) as GameObject;
		UIViewController ctrl = viewObject.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero, true);
	}

	private void CreateGuildRankingView() {
		GameObject viewObject = Instantiate(guildRankingPrefab) as GameObject;
		UIViewController ctrl = viewObject.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero, true);
	}

	private void CreateGuildRewardView() {
		GameObject viewObject = Instantiate(guildRewardPrefab) as GameObject;
		UIViewController ctrl = viewObject.GetComponent<UIViewController>();
		navigation.PushViewController(ctrl, Vector3.zero, true);
	}

	/// <summary>
	/// Serialized holder for the button captions, filled from StringUtility strings once during
	/// Init.
	/// </summary>
	[System.Serializable]
	private class TextLabel {
		[SerializeField]
		public tk2dTextMesh buttonMember;
		[SerializeField]
		public tk2dTextMesh buttonGrowth;
		[SerializeField]
		public tk2dTextMesh buttonManage;
		[SerializeField]
		public tk2dTextMesh buttonContribution;

		public void Setup() {
			UnityUtility.SetText(buttonMember, StringUtility.Menu.Guild.GuildListView.BUTTON_MEMBER);
			UnityUtility.SetText(buttonGrowth, StringUtility.Menu.Guild.GuildListView.BUTTON_GROWTH);
			UnityUtility.SetText(buttonManage, StringUtility.Menu.Guild.GuildListView.BUTTON_MANAGE);
			UnityUtility.SetText(buttonContribution, StringUtility.Menu.Guild.GuildListView.BUTTON_CONTRIBUTION);
		}
	}

}
