/*
 * Runs the system options dialog. Start fills every label from the option strings, and each button
 * message saves the options through the child OptionController before the base dialog handles it.
 */
using UnityEngine;

/// <summary> システムオプション取得ViewController </summary>
public class SystemOptionDialogViewController : UIDialogViewController
{
	#region Variables member

	/// <summary>
	/// オプションクラス
	/// </summary>
	private OptionController	option;

	/// <summary> テキストをまとめて管理 </summary>
	[SerializeField]
	TextLabel textLabel = null;
	#endregion
	
	#region Class definition
	/// <summary> テキストをまとめてるだけ </summary>
	[System.Serializable]
	class TextLabel
	{
		public tk2dTextMesh title;
		public TextWithShadow sound;
		public TextWithShadow se;
		public TextWithShadow	push;
		public TextWithShadow	leftHand;
		public TextWithShadow	eco;
		public TextWithShadow	skip;
		public tk2dTextMesh buttonYes;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.SystemOptionDialog.TITLE);
			sound.SetText(StringUtility.Dialogs.SystemOptionDialog.SOUND);
			se.SetText(StringUtility.Dialogs.SystemOptionDialog.SE);
			push.SetText(StringUtility.Dialogs.SystemOptionDialog.PUSH);
			leftHand.SetText(StringUtility.Dialogs.SystemOptionDialog.LEFT_HAND);
			eco.SetText(StringUtility.Dialogs.SystemOptionDialog.ECO);
			skip.SetText(StringUtility.Dialogs.SystemOptionDialog.SKIP);
			UnityUtility.SetText(buttonYes, StringUtility.BACK);
		}
		
		[System.Serializable]
		public class TextWithShadow
		{
			public tk2dTextMesh main;
			public tk2dTextMesh shadow;
			public void SetText(string text)
			{
				UnityUtility.SetText(main, text);
				// The main and shadow meshes get the same text so the shadow always matches.
				UnityUtility.SetText(shadow, text);
			}
		}
	}
	#endregion
	#region MonoBehaviour methods
	
	void Awake()
	{
		// ReceivedMessage depends on this child OptionController to save the settings.
		this.option = this.gameObject.GetComponentInChildren<OptionController>();
	}
	
	/// <summary> start </summary>
	protected override void Start()
	{
		base.Start();
		this.textLabel.Setup();
	}
	#endregion

	#region UIDialogViewController implements

	/// <summary> OK ボタンが押されたときの処理 </summary>
	public override void ReceivedMessage(int index)
	{
		// option の中で 設定保存
		this.option.Save();
		
		// Save runs for every message index, not only OK, and then the base dialog handles the
		// message.
		base.ReceivedMessage(index);
	}
	#endregion
}
