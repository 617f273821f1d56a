/*
 * Shows a guild's name, stance and policy messages, either for creating a guild or for editing its
 * details. SetupCreation and SetupChange store the stance and policy callbacks, fill the shared
 * fields through Setup, then set the title and buttons for their mode; the change mode keeps a
 * single centred OK button. The confirm button stays disabled until a stance and at least one
 * policy message are chosen. The stance and policy buttons close the dialog and run their callback
 * from HidEvent, and the left and right buttons run the cancel or submit callbacks on hide.
 */
using System;

using UnityEngine;

public class GuildCreationDialogController : UIDialogViewController {
	const string TAG = "GuildCreationDialogController";

	public GameObject titleLabelObj;
	tk2dTextMesh titleLabel;
	public GameObject guildNameTitleObj;
	tk2dTextMesh guildNameTitle;
	public GameObject guildNameLabelObj;
	tk2dTextMesh guildNameLabel;
	public GameObject stanceLabelObj;
	tk2dTextMesh stanceLabel;
	public GameObject stanceButtonObj;
	public GameObject stanceButtonLabelObj;
	tk2dTextMesh stanceButtonLabel;
	public GameObject stanceCautionLabelObj;
	tk2dTextMesh stanceCautionLabel;
	public GameObject policyTitleObj;
	tk2dTextMesh policyTitle;
	public GameObject policyLabelObj;
	tk2dTextMesh policyLabel;
	public GameObject policyButtonLabelObj;
	tk2dTextMesh policyButtonLabel;
	public GameObject yesLabelObj;
	tk2dTextMesh yesLabel;
	public GameObject yesButtonObj;
	tk2dUIButton yesButton;
	public GameObject noLabelObj;
	tk2dTextMesh noLabel;
	public GameObject noButtonObj;
	public GameObject inputLabelObj;

	Action<string> whenSubmit;
	Action whenCanceled;
	Action whenStance;
	Action whenPolicy;
	/// <summary>
	/// Passed to the submit callback; it starts empty and is exposed through InputText.
	/// </summary>
	string inputText = string.Empty;

	public string InputText {
		get { return inputText; }
	}

	void OnDisable() {
	}

	void OnEnable() {
	}

	void OnDestroy() {
	}

	void Awake() {
		titleLabel       = titleLabelObj.GetComponent<tk2dTextMesh>();
		guildNameTitle   = guildNameTitleObj.GetComponent<tk2dTextMesh>();
		guildNameLabel   = guildNameLabelObj.GetComponent<tk2dTextMesh>();
		stanceLabel      = stanceLabelObj.GetComponent<tk2dTextMesh>();
		stanceButtonLabel = stanceButtonLabelObj.GetComponent<tk2dTextMesh>();
		stanceCautionLabel = stanceCautionLabelObj.GetComponent<tk2dTextMesh>();
		policyTitle      = policyTitleObj.GetComponent<tk2dTextMesh>();
		policyLabel      = policyLabelObj.GetComponent<tk2dTextMesh>();
		policyButtonLabel = policyButtonLabelObj.GetComponent<tk2dTextMesh>();
		yesLabel         = yesLabelObj.GetComponent<tk2dTextMesh>();
		yesButton        = yesButtonObj.GetComponent<tk2dUIButton>();
		noLabel          = noLabelObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start() {
		base.Start();
	}

	/// <summary>
	/// Awake must have run first, since Setup writes through the components that Awake fetches.
	/// </summary>
	public void SetupCreation(string guildName, GameUtility.GuildStance stance, int[] message, Action _whenStance, Action _whenPolicy) {
		whenStance = _whenStance;
		whenPolicy = _whenPolicy;

		Setup(guildName, stance, message);

		titleLabel.text = StringUtility.GUILD_CREATE_TITLE;
		titleLabel.Commit();
		yesLabel.text = StringUtility.GUILD_CREATE_SUBMIT;
		yesLabel.Commit();
		noLabel.text = StringUtility.BACK;
		noLabel.Commit();
	}

	public void SetupChange(string guildName, GameUtility.GuildStance stance, int[] message, Action _whenStance, Action _whenPolicy) {
		whenStance = _whenStance;
		whenPolicy = _whenPolicy;

		Setup(guildName, stance, message);

		titleLabel.text = StringUtility.GUILD_CHANGE_DETAIL_TITLE;
		titleLabel.Commit();
		
		// With the back button hidden, the confirm button is moved to x = 0 so it is centred.
		var pos = yesButtonObj.transform.localPosition;
		pos.x = 0.0f;
		yesButtonObj.transform.localPosition = pos;
		yesLabel.text = StringUtility.OK;
		yesLabel.Commit();
		noButtonObj.SetActive(false);
	}

	void Setup(string guildName, GameUtility.GuildStance stance, int[] message) {
		guildNameTitle.text = StringUtility.GUILD_CREATION_NAME;
		guildNameTitle.Commit();
		guildNameLabel.text = guildName;
		guildNameLabel.Commit();
		stanceLabel.text = StringUtility.GUILD_CREATION_STANCE;
		stanceLabel.Commit();
		// None shows a prompt to pick a stance. Any other stance indexes the button captions by
		// its value minus one, so a stance whose value is 2 reads index 1.
		stanceButtonLabel.text = stance == GameUtility.GuildStance.None ? StringUtility.GUILD_CREATION_STANCE_SELECT : StringUtility.GUILD_STANCE_DIALOG_BUTTONS[(int)(stance - 1)];
		stanceButtonLabel.Commit();
		stanceCautionLabel.text = StringUtility.GUILD_CREATION_STANCE_CAUTION;
		stanceCautionLabel.Commit();
		policyTitle.text = StringUtility.GUILD_CREATION_POLICY;
		policyTitle.Commit();
		// The policy text is built by GameUtility.MakeGuildMessage from the message array.
		policyLabel.text = GameUtility.MakeGuildMessage(message);
		policyLabel.Commit();
		policyButtonLabel.text = StringUtility.GUILD_CREATION_POLICY_SELECT;
		policyButtonLabel.Commit();
		// A stance and a non-empty message array are both required before the confirm button can
		// be pressed.
		yesButton.Disable = stance == GameUtility.GuildStance.None || message == null || message.Length == 0;
	}

	public override void ReceivedMessage(int index) {
		// The callbacks are queued on HidEvent before the base handler runs, and each one is
		// skipped when null.
		if(index == (int)CommonDialogButtonController.Index.LEFT) {
			HidEvent += delegate {
				if(whenCanceled != null) {
					whenCanceled();
				}
			};
		}
		else if(index == (int)CommonDialogButtonController.Index.RIGHT) {
			HidEvent += delegate {
				if(whenSubmit != null) {
					whenSubmit(inputText);
				}
			};
		}
		base.ReceivedMessage(index);
	}

	bool IsValidName(string name) {
		// Only null or empty names fail; any other string, including whitespace, passes.
		if (string.IsNullOrEmpty(name)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The index argument is not read; the dialog is hidden and whenStance runs from HidEvent.
	/// </summary>
	void StanceMessage(int index) {
		Hide();
		HidEvent += delegate {
			if(whenStance != null) {
				whenStance();
			}
		};
	}

	/// <summary>
	/// Follows the same pattern as StanceMessage, running whenPolicy once the dialog is hidden.
	/// </summary>
	void PolicyMessage(int index) {
		Hide();
		HidEvent += delegate {
			if(whenPolicy != null) {
				whenPolicy();
			}
		};
	}

}
