/*
 * Fills the agreement dialog's title, subtitle, explanation and three button captions from
 * StringUtility strings once the base Start has run. ShowWebView opens the rules page through
 * DialogManager.
 */
using System;
using UnityEngine;

public class AgreementDialogController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		public tk2dTextMesh title;
		public tk2dTextMesh subTitle;
		public tk2dTextMesh explain;
		public tk2dTextMesh buttonYes;
		public tk2dTextMesh buttonNo;
		public tk2dTextMesh buttonAgreement;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.AgreementDialog.TITLE);
			UnityUtility.SetText(subTitle, StringUtility.Dialogs.AgreementDialog.SUB_TITLE);
			UnityUtility.SetText(explain, StringUtility.Dialogs.AgreementDialog.EXPLAIN);
			UnityUtility.SetText(buttonYes, StringUtility.AGREE);
			UnityUtility.SetText(buttonNo, StringUtility.DISSEND);
			UnityUtility.SetText(buttonAgreement, StringUtility.Dialogs.AgreementDialog.BUTTON_AGREEMENT);
		}
	}

    /// <summary>
    /// Text meshes assigned in the Inspector. Start calls Setup on this group to write the
    /// captions.
    /// </summary>
    [SerializeField] private TextLabel textLabel;

	protected override void Start()
	{
		base.Start();

		textLabel.Setup ();
	}

	private void ShowWebView(int index)
	{
	    DialogManager.Instance.ShowWebView(GameUtility.URL_RULES);
	}
}
