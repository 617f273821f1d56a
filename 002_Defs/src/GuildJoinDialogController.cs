/*
 * Asks the user to confirm joining a guild, with a guild summary item beneath caller-supplied
 * title and explanation text. Setup sets those texts and the yes caption, creates the summary item
 * under guildItemAnchor only on first use, and fills it from the model. Start sets the fixed
 * titles, including the back caption and the attack and critical buff titles. Pressing the right
 * button runs the join callback when the dialog hides.
 */
using UnityEngine;

public class GuildJoinDialogController : UIDialogViewController {
	const string TAG = "GuildJoinDialogController";

	[SerializeField]
	tk2dTextMesh titleLabel;	
	[SerializeField]
	tk2dTextMesh explainLabel;
	[SerializeField]
	tk2dTextMesh yesButtonLabel;
	[SerializeField]
	GameObject guildItemAnchor;
	GuildListItemController guildListItem;
	System.Action whenJoined;

	[SerializeField]
	TextLabel textLabel;

	void Awake() {
	}

	protected override void Start() {
		base.Start();
		textLabel.Setup();
	}

	public void Setup(GuildListModel _model, string title, string explain, string yesButton, System.Action _whenJoined) {
		titleLabel.text = title;
		titleLabel.Commit();
		explainLabel.text = explain;
		explainLabel.Commit();
		yesButtonLabel.text = yesButton;
		yesButtonLabel.Commit();
		whenJoined = _whenJoined;

		// Later Setup calls reuse the item; moving it to the dialog's layer keeps it drawn with
		// the dialog.
		if(guildListItem == null) {
			var item = MenuFactory.Instance.CreateGuildListItem(false);
			item.transform.parent = guildItemAnchor.transform;
			item.transform.localPosition = Vector3.zero;
			GameUtility.ChangeLayersRecursively(item, gameObject.layer);
			guildListItem = item.GetComponent<GuildListItemController>();
		}

		guildListItem.Setup(_model);
	}

	public override void ReceivedMessage(int index) {
		if (index == (int)CommonDialogButtonController.Index.RIGHT) {
			HidEvent += delegate {
				// Called without a null check, so a join callback must be supplied.
				whenJoined();
			};
			base.ReceivedMessage((int)CommonDialogButtonController.Index.RIGHT);
		}
		else {
			base.ReceivedMessage(index);
		}
	}

	/// <summary>
	/// Title labels are set once in Start; TextWithShadow writes the same text to a main mesh and a
	/// shadow mesh.
	/// </summary>
	[System.Serializable]
	class TextLabel
	{
		[System.Serializable]
		public class TextWithShadow
		{
			[SerializeField]
			public tk2dTextMesh main;
			[SerializeField]
			public tk2dTextMesh shadow;

			public void SetText(string text)
			{
				UnityUtility.SetText(main, text);
				UnityUtility.SetText(shadow, text);
			}
		}

		[SerializeField]
		public TextWithShadow guildMasterTitle;
		[SerializeField]
		public TextWithShadow guildMemberTitle;
		[SerializeField]
		public TextWithShadow createdAtTitle;
		[SerializeField]
		public tk2dTextMesh buttonNo;
		[SerializeField]
		public TextWithShadow atkTitle;
		[SerializeField]
		public TextWithShadow critTitle;

		public void Setup()
		{
			guildMasterTitle.SetText(StringUtility.GUILD_MASTER_TITLE);
			guildMemberTitle.SetText(StringUtility.GUILD_MEMBER_TITLE);
			createdAtTitle.SetText(StringUtility.GUILD_CREATE_AT_TITLE);
			UnityUtility.SetText(buttonNo, StringUtility.BACK);
			atkTitle.SetText(StringUtility.Dialogs.GuildJoinWithBuffDialog.ATK_TITLE);
			critTitle.SetText(StringUtility.Dialogs.GuildJoinWithBuffDialog.CRIT_TITLE);
		}
	}
}
