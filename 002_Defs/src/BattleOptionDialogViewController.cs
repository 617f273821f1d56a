/*
 * Labels a battle-settings dialog and saves the OptionController found under it whenever the
 * dialog receives a message. Awake caches the controller and Start fills every label from the
 * BattleOptionDialog strings. ReceivedMessage saves the options before the base class handles the
 * button index, so every button that sends a message stores the current settings, back included.
 */
using System;
using UnityEngine;

public class BattleOptionDialogViewController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;

		[SerializeField]
		public tk2dTextMesh buttonYes;

		[SerializeField]
		public tk2dTextMesh autoPlay;

		[SerializeField]
		public UIShadowTextController contentsType;

		[SerializeField]
		public UIShadowTextController contentsAbility;

		[SerializeField]
		public UIShadowTextController contentsFlash;

		[SerializeField]
		public UIShadowTextController contentsCombo;

		[SerializeField]
		public UIShadowTextController contentsSimple;

		[SerializeField]
		public UIShadowTextController contentsCutIn;

		[SerializeField]
		public UIShadowTextController contentsArrow;

		[SerializeField]
		public UIShadowTextController contentsBtlSpeed;

		[SerializeField]
		public UIShadowTextController contentsAutoSkill;

		[SerializeField]
		public UIShadowTextController contentsBossStop;

		[SerializeField]
		public UIShadowTextController contentsAwakenCutin;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.BattleOptionDialog.TITLE);
			// The confirm button shows the shared BACK text rather than a dialog-specific string.
			UnityUtility.SetText(buttonYes, StringUtility.BACK);
			UnityUtility.SetText(autoPlay, StringUtility.Dialogs.BattleOptionDialog.BUTTON_AUTO_PLAY);
			UnityUtility.SetText(contentsType, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_TYPE);
			UnityUtility.SetText(contentsAbility, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_ABILITY);
			UnityUtility.SetText(contentsFlash, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_FLASH);
			UnityUtility.SetText(contentsCombo, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_COMBO);
			UnityUtility.SetText(contentsSimple, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_SIMPLE);
			UnityUtility.SetText(contentsCutIn, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_CUTIN);
			UnityUtility.SetText(contentsArrow, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_ARROW);
			UnityUtility.SetText(contentsBtlSpeed, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_BTLSPEED);
			UnityUtility.SetText(contentsAutoSkill, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_AUTO_SKILL);
			UnityUtility.SetText(contentsBossStop, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_BOSS_STOP);
			UnityUtility.SetText(contentsAwakenCutin, StringUtility.Dialogs.BattleOptionDialog.CONTENTS_AWAKEN_CUTIN);
		}
	}

	private OptionController option;

	[SerializeField]
	private TextLabel textLabel;

	private void Awake()
	{
		// GetComponentInChildren also checks this GameObject itself, and the first
		// OptionController it finds is the one saved. One must exist here or below for
		// ReceivedMessage to work.
		option = base.gameObject.GetComponentInChildren<OptionController>();
	}

	protected override void Start()
	{
		base.Start();
		// Runs after base.Start, so the labels are written once per dialog instance, after the
		// base start-up.
		textLabel.Setup();
	}

	public override void ReceivedMessage(int index)
	{
		// Saving before base.ReceivedMessage means the options are written before the base class
		// acts on the index.
		option.Save();
		base.ReceivedMessage(index);
	}
}
