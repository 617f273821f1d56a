/*
 * Top-level options dialog that only fills its title, system, battle and back button labels at
 * Start. Button messages go straight to the base class with no extra work.
 */
using System;
using UnityEngine;

public class OptionDialogViewController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;

		[SerializeField]
		public tk2dTextMesh buttonSystem;

		[SerializeField]
		public tk2dTextMesh buttonBattle;

		[SerializeField]
		public tk2dTextMesh buttonYes;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.OptionDialog.TITLE);
			UnityUtility.SetText(buttonSystem, StringUtility.Dialogs.OptionDialog.BUTTON_SYSTEM);
			UnityUtility.SetText(buttonBattle, StringUtility.Dialogs.OptionDialog.BUTTON_BATTLE);
			UnityUtility.SetText(buttonYes, StringUtility.BACK);
		}
	}

	[SerializeField]
	private TextLabel textLabel;

	private void Awake()
	{
	}

	protected override void Start()
	{
		base.Start();
		// Texts come from the OptionDialog strings, except the back button, which uses the shared
		// BACK string.
		textLabel.Setup();
	}

	public override void ReceivedMessage(int index)
	{
		// Unlike the battle and common option dialogs, nothing is saved before the base class
		// handles the index.
		base.ReceivedMessage(index);
	}
}
