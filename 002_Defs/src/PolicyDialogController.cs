/*
 * Policy consent dialog. Start fills the title, the explanation, the policy button and the
 * agree/decline button labels, and ShowWebView opens the policy page through DialogManager.
 */
using System;
using UnityEngine;

public class PolicyDialogController : UIDialogViewController
{
	[Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;

		[SerializeField]
		public tk2dTextMesh explain;

		[SerializeField]
		public tk2dTextMesh buttonPolicy;

		[SerializeField]
		public tk2dTextMesh buttonYes;

		[SerializeField]
		public tk2dTextMesh buttonNo;

		public void Setup()
		{
			UnityUtility.SetText(title, StringUtility.Dialogs.PolicyDialog.TITLE);
			UnityUtility.SetText(explain, StringUtility.Dialogs.PolicyDialog.EXPLAIN);
			UnityUtility.SetText(buttonPolicy, StringUtility.Dialogs.PolicyDialog.BUTTON_POLICY);
			UnityUtility.SetText(buttonYes, StringUtility.AGREE);
			UnityUtility.SetText(buttonNo, StringUtility.DISSEND);
		}
	}

	[SerializeField]
	private TextLabel textLabel;

	protected override void Start()
	{
		base.Start();
		textLabel.Setup();
	}

	/// <summary>
	/// Takes a button index, but it always opens GameUtility.URL_POLICY whatever index is passed.
	/// </summary>
	private void ShowWebView(int index)
	{
		DialogManager.Instance.ShowWebView(GameUtility.URL_POLICY);
	}
}
