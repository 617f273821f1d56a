/*
 * Lets a guild member leave the guild after a confirmation. Start builds the header, sets the
 * button label and hides the slide cells before base.Start; Initialize slides them in and disables
 * the leave button when GuildManager reports leaving is not allowed. Confirming sends the leave
 * request through a self-referencing retry closure; success replaces the navigation root with the
 * new-guild view, while a gone guild or a rejected leave returns to the root.
 */
using UnityEngine;

public class GuildLeaveViewController : UIViewController {

	private const string TAG = "GuildLeaveViewController";

	public GameObject headerPrefab;
	private ContentsHeaderViewController headerView;

	/// <summary>
	/// Fixed slide cells handed to the slide animator in Start; Show and Hide here always start
	/// from index 0.
	/// </summary>
	public GameObject[] slidePrefabs;

	public GameObject leaveButtonObj;
	private tk2dUIButton leaveButton;

	private UISlideAnimController mSlideAnimController = null;

	[SerializeField]
	private TextLabel textLabel;

	protected override void Awake() {
		base.Awake();
		mSlideAnimController = GetComponent<UISlideAnimController>();
		leaveButton = leaveButtonObj.GetComponent<tk2dUIButton>();
	}

	protected override void Start() {
		CreateHeader();
		textLabel.Setup();
		mSlideAnimController.SetCell(slidePrefabs);
		// Cells start hidden without animation so Initialize can slide them in.
		mSlideAnimController.Hide(0, false, null);
		base.Start();
	}

	private void CreateHeader() {
		var obj = Instantiate(headerPrefab) as GameObject;
		obj.transform.parent = this.gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		headerView = obj.GetComponent<ContentsHeaderViewController>();
		headerView.Build(null,
			ContentsHeaderViewController.ChangeType.None,
			ContentsHeaderViewController.ChangeType.None);
		headerView.SetTilte("mbg_f_gkr");
		headerView.SetOffset(
			Defs.Menu.ContentsHeaderCameraOffsetX,
			Defs.Menu.ContentsHeaderCameraOffsetY);
	}

	protected override void Initialize(int arg, bool animated) {
		base.Initialize(arg, animated);
		headerView.Show(animated);
		mSlideAnimController.Show(0, animated,()=> { FinishShowAnimation(); });
		// Re-evaluated on every Initialize, so returning to this view reflects the current leave
		// eligibility.
		leaveButton.Disable = !GuildManager.Instance.IsLeavable();
	}

	protected override void Finish(bool animated) {
		base.Finish(animated);
		if(headerView != null) {
			headerView.Hide(animated);
		}
		mSlideAnimController.Hide(0, animated,()=> { FinishHideAnimation(); });
	}

	private void ButtonMessage(int index) {
		if(IsAnimation()) {
			return;
		}
		DialogManager.Instance.ShowMenuDialog(StringUtility.GUILD_LEAVE_DIALOG_TITLE,
			StringUtility.GUILD_LEAVE_DIALOG_EXPLAIN,
			StringUtility.GUILD_LEAVE_DIALOG_YES,
			StringUtility.BACK,
			()=> {
			System.Action<bool> attempt = null;
			// The closure calls itself from the retry dialog to resend the leave request, passing
			// true on retries and false on the first send.
			attempt = (bool retry)=> {
				DialogManager.Instance.ShowLoadingDialog(
					StringUtility.COMMUNICATING,false,false,false);
				GuildManager.Instance.RequestGuildLeave(()=> {
					DialogManager.Instance.Hide(()=> {
						DialogManager.Instance.ShowSimpleDialog(
							StringUtility.GUILD_LEAVE_SUCCESS,
							StringUtility.YES,
							()=> {
							GameObject obj = MenuFactory.Instance.CreateGuildNewView();
							GuildNewViewController ctrl
								= obj.GetComponent<GuildNewViewController>();
							// After leaving, the new-guild view becomes the navigation root
							// instead of being pushed onto the current stack.
							navigation.ChangeRootViewController(ctrl, Vector3.zero, true);
						}, true, true);
					});
				},(WWW_ERROR_CODE errorCode)=> {
					DialogManager.Instance.Hide(()=> {
						// GuildHasGone and GuildUserLeaveFailed clear WWWManager state and show a
						// message, then pop to the root view with no retry.
						if(errorCode == WWW_ERROR_CODE.GuildHasGone) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_HAS_GONE,
								StringUtility.YES,
								()=> {
								navigation.PopToRootViewController(true);
							}, true, true);
						} else if(errorCode == WWW_ERROR_CODE.GuildUserLeaveFailed) {
							WWWManager.Instance.Clear();
							DialogManager.Instance.ShowSimpleDialog(
								StringUtility.GUILD_LEAVE_FAILURE,
								StringUtility.YES,
								()=> {
								navigation.PopToRootViewController(true);
							}, true, true);
						} else {
							// Other errors offer a retry with a null cancel action.
							DialogManager.Instance.ShowRetryDialog(
								StringUtility.ERROR_COMMUNICATION_TITLE,
								StringUtility.COMMUNICATION_RETRY, errorCode,
								()=> { attempt(true); }, null,
								true);
						}
					});
				},retry);
			};
			attempt(false);
		}, true);
	}

	[System.Serializable]
	private class TextLabel {
		[SerializeField]
		public tk2dTextMesh button1;

		public void Setup() {
			UnityUtility.SetText(button1, StringUtility.Menu.Guild.GuildLeaveView.BUTTON_1);
		}
	}

}
