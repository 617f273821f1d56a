/*
 * Shows a caller-supplied confirmation about a guild, with a guild summary item and yes/no
 * buttons. Setup fills every text from its arguments. On the first call it creates the summary
 * item under guildItemAnchor and reuses it afterwards, then fills it from the model. Start sets
 * the fixed column titles, and the right button runs the stored callback once the dialog hides.
 */
using UnityEngine;

public class GuildJoinCancelDialogController : UIDialogViewController {
	const string TAG = "GuildJoinCancelDialogController";

	[SerializeField]
	tk2dTextMesh titleLabel;	
	[SerializeField]
	tk2dTextMesh explainLabel;
	[SerializeField]
	tk2dTextMesh explainLabel2;
	[SerializeField]
	tk2dTextMesh explainLabel3;
	[SerializeField]
	tk2dTextMesh yesLabel;
	[SerializeField]
	tk2dTextMesh noLabel;
	[SerializeField]
	GameObject guildItemAnchor;
	GuildListItemController guildListItem;
	[SerializeField]
	TextLabel textLabel;

	/// <summary>
	/// A serialized group of title labels; each title is a main mesh plus a shadow mesh given the
	/// same text.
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

		public void Setup()
		{
			guildMasterTitle.SetText(StringUtility.GUILD_MASTER_TITLE);
			guildMemberTitle.SetText(StringUtility.GUILD_MEMBER_TITLE);
			createdAtTitle.SetText(StringUtility.GUILD_CREATE_AT_TITLE);
		}
	}

	System.Action whenJoined;

	void Awake() {
	}

	protected override void Start() {
		base.Start();
		textLabel.Setup();
	}
	
	public void Setup(GuildListModel model, string title, string explain, string explain2, string explain3, string buttonYes, string buttonNo, System.Action _whenJoined) {
		titleLabel.text = title;
		titleLabel.Commit();
		explainLabel.text = explain;
		explainLabel.Commit();
		explainLabel2.text = explain2;
		explainLabel2.Commit();
		explainLabel3.text = explain3;
		explainLabel3.Commit();
		yesLabel.text = buttonYes;
		yesLabel.Commit();
		noLabel.text = buttonNo;
		noLabel.Commit();
		whenJoined = _whenJoined;

		// The item is created only once, and its layers are switched to the dialog's layer so it
		// renders together with the dialog.
		if(guildListItem == null) {
			var item = MenuFactory.Instance.CreateGuildListItem(false);
			item.transform.parent = guildItemAnchor.transform;
			item.transform.localPosition = Vector3.zero;
			GameUtility.ChangeLayersRecursively(item, gameObject.layer);
			guildListItem = item.GetComponent<GuildListItemController>();
		}

		guildListItem.Setup(model);
	}

	public override void ReceivedMessage(int index) {
		if (index == (int)CommonDialogButtonController.Index.RIGHT) {
			HidEvent += delegate {
				// There is no null check here, so Setup must have been given a callback before the
				// right button is pressed.
				whenJoined();
			};
			base.ReceivedMessage((int)CommonDialogButtonController.Index.RIGHT);
		}
		else {
			base.ReceivedMessage(index);
		}
	}
}
