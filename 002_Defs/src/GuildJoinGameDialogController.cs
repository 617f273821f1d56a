/*
 * Shows a unit's guild join application with apply and back buttons. Setup stores both callbacks
 * and passes the unit, name, level, stance and policy to GuildJoinUnitController for display, and
 * Start sets the fixed captions. The right button runs whenYes after the dialog hides, and any
 * other index runs whenNo.
 */
using UnityEngine;

public class GuildJoinGameDialogController : UIDialogViewController {
	const string TAG = "GuildJoinGameDialogController";

	public GameObject guildJoinUnitControllerObj;
	GuildJoinUnitController guildJoinController;
	System.Action whenYes;
	System.Action whenNo;
	
	[SerializeField]
	TextLabel textLabel;
	[System.Serializable]
	class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;
		[SerializeField]
		public tk2dTextMesh label2;
		[SerializeField]
		public tk2dTextMesh buttonYes;
		[SerializeField]
		public tk2dTextMesh buttonNo;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.GuildJoinGameDialog.TITLE);
			UnityUtility.SetText(label2, StringUtility.Dialogs.GuildJoinGameDialog.LABEL2);
			UnityUtility.SetText(buttonYes, StringUtility.APPLY);
			UnityUtility.SetText(buttonNo, StringUtility.BACK);
		}
	}

	void Awake() {
		guildJoinController = guildJoinUnitControllerObj.GetComponent<GuildJoinUnitController>();
	}

	protected override void Start() {
		base.Start();
		textLabel.Setup();
	}
	
	public void Setup(UnitModel _model, string name, string level, int stance, int[] policy, System.Action _whenYes, System.Action _whenNo) {
		whenYes              = _whenYes;
		whenNo               = _whenNo;
		// Awake must have run first, since guildJoinController is fetched there.
		guildJoinController.Build(_model, name, level, stance, policy);
	}

	public override void ReceivedMessage(int index) {
		if (index == (int)CommonDialogButtonController.Index.RIGHT) {
			HidEvent += delegate {
				whenYes();
			};
			base.ReceivedMessage((int)CommonDialogButtonController.Index.RIGHT);
		}
		else {
			// Every index other than right ends in whenNo, not only the back button, and neither
			// callback is null-checked.
			HidEvent += delegate {
				whenNo();
			};
			base.ReceivedMessage(index);
		}
	}
}
