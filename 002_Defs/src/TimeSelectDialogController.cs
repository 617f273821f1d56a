/*
 * Fills the time selection dialog's title, explanation and five button labels with fixed strings
 * when it starts. Setup does nothing, and TextLabel only groups the Inspector-assigned text meshes
 * and writes each one its string.
 */
using UnityEngine;

public class TimeSelectDialogController : UIDialogViewController
{
	/// <summary>
	/// Serialized so the nested text meshes can be assigned on the prefab.
	/// </summary>
	[SerializeField]
	private TimeSelectDialogController.TextLabel textLabel;

	protected override void Start()
	{
		base.Start();
		// Labels are written once, after the base dialog start.
		this.textLabel.Setup();
	}

	public void Setup()
	{
	}

	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;

		[SerializeField]
		public tk2dTextMesh explain;

		[SerializeField]
		public tk2dTextMesh button1;

		[SerializeField]
		public tk2dTextMesh button2;

		[SerializeField]
		public tk2dTextMesh button3;

		[SerializeField]
		public tk2dTextMesh button4;

		[SerializeField]
		public tk2dTextMesh button5;

		public void Setup()
		{
			UnityUtility.SetText(this.title, StringUtility.Dialogs.TimeSelectDialog.TITLE);
			UnityUtility.SetText(this.explain, StringUtility.Dialogs.TimeSelectDialog.EXPLAIN);
			UnityUtility.SetText(this.button1, StringUtility.Dialogs.TimeSelectDialog.BUTTON_1);
			UnityUtility.SetText(this.button2, StringUtility.Dialogs.TimeSelectDialog.BUTTON_2);
			UnityUtility.SetText(this.button3, StringUtility.Dialogs.TimeSelectDialog.BUTTON_3);
			UnityUtility.SetText(this.button4, StringUtility.Dialogs.TimeSelectDialog.BUTTON_4);
			UnityUtility.SetText(this.button5, StringUtility.Dialogs.TimeSelectDialog.BUTTON_5);
		}
	}
}
