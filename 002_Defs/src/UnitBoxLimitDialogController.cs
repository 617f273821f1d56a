/*
 * Tells the player the unit box is over its limit. Setup formats the first text with the overflow
 * count and picks the second text by UnitBoxLimitType. It enables the expand button only when
 * UserManager reports the box can still be expanded. The fixed title, extra explanation and button
 * captions are written once in Start through TextLabel, whose meshes are assigned in the
 * Inspector.
 */
using UnityEngine;

public class UnitBoxLimitDialogController : UIDialogViewController
{
	public GameObject boxExpandButtonObj;

	private tk2dUIButton boxExpandButton;

	public GameObject explainAObj;

	private tk2dTextMesh explainAText;

	public GameObject explainBObj;

	private tk2dTextMesh explainBText;

	[SerializeField]
	private UnitBoxLimitDialogController.TextLabel textLabel;

	protected virtual void Awake()
	{
		// Setup uses these cached components, so it must be called after Awake.
		this.boxExpandButton = this.boxExpandButtonObj.GetComponent<tk2dUIButton>();
		this.explainAText = this.explainAObj.GetComponent<tk2dTextMesh>();
		this.explainBText = this.explainBObj.GetComponent<tk2dTextMesh>();
	}

	protected override void Start()
	{
		base.Start();
		this.textLabel.Setup();
	}

	public void Setup(int over, UnitBoxLimitType type)
	{
		this.explainAText.text = string.Format(StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN, over);
		this.explainAText.Commit();
		string[] explainTexts = new string[]
		{
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_DUNGEON,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_GACHA,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_INFO,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_SEARCH,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_SLATE,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_MISSION,
			StringUtility.UNITBOX_LIMIT_OVER_EXPLAIN_TRADE
		};
		// The enum value is used directly as the array index, so UnitBoxLimitType must run 0 to 6
		// in the order of these strings. A value outside that range throws
		// IndexOutOfRangeException.
		this.explainBText.text = explainTexts[(int)type];
		this.explainBText.Commit();
		this.boxExpandButton.Disable = !UserManager.Instance.IsMonBoxExpandable;
	}

	[System.Serializable]
	private class TextLabel
	{
		[SerializeField]
		public tk2dTextMesh title;

		[SerializeField]
		public tk2dTextMesh explainC;

		[SerializeField]
		public tk2dTextMesh button01;

		[SerializeField]
		public tk2dTextMesh button02_1;

		[SerializeField]
		public tk2dTextMesh button02_2;

		public void Setup()
		{
			UnityUtility.SetText(this.title, StringUtility.Dialogs.UnitBoxLimitDialog.TITLE);
			UnityUtility.SetText(this.explainC, StringUtility.Dialogs.UnitBoxLimitDialog.EXPLAIN_C);
			UnityUtility.SetText(this.button01, StringUtility.Dialogs.UnitBoxLimitDialog.BUTTON_01);
			UnityUtility.SetText(this.button02_1, StringUtility.Dialogs.UnitBoxLimitDialog.BUTTON_02_1);
			UnityUtility.SetText(this.button02_2, StringUtility.Dialogs.UnitBoxLimitDialog.BUTTON_02_2);
		}
	}
}
