/*
 * Lets the player choose how many sub-attribute jewels to spend. The count is capped by the jewels
 * owned and so the base unit's sub-attribute experience cannot go past what level 3 needs. Awake
 * caches components; Setup must then fill the labels, the cap, the three level buttons and the
 * default count before Start, which aligns the number rows and grows the dialog for the stored
 * body text. The count changes through the level buttons (TriggerSelect) or typed input
 * (OnSubmit), and both keep resultCount and the highlighted button in step.
 */
using System;
using UnityEngine;

public class JewelAttrInputDialogController : UIDialogViewController
{
	[SerializeField]
	private tk2dTextMesh titleLabel;

	[SerializeField]
	private tk2dTextMesh ownedTitle;

	[SerializeField]
	private tk2dTextMesh ownedBody;

	[SerializeField]
	private tk2dTextMesh ownedUnit;

	[SerializeField]
	private tk2dTextMesh countTitle;

	[SerializeField]
	private tk2dTextMesh countBody;

	[SerializeField]
	private tk2dTextMesh countUnit;

	[SerializeField]
	private UIShadowTextController[] arrowLabels;

	[SerializeField]
	private GameObject[] attrButtonObjs;
	/// <summary>
	/// Filled in Awake in the same order as attrButtonObjs; Setup indexes 0 to 2, so at least three
	/// are needed.
	/// </summary>
	private CommonDialogButtonController[] attrButtons;

	[SerializeField]
	private tk2dTextMesh bodyLabel;

	[SerializeField]
	private tk2dTextMesh bodyLabel2;

	[SerializeField]
	private GameObject yesButtonObj;
	tk2dUIButton yesButton;
	tk2dTextMesh yesLabel;

	[SerializeField]
	private GameObject noButtonObj;
	tk2dTextMesh noLabel;

	[SerializeField]
	private GameObject inputLabelObj;
	UITextLabel inputLabel;

	JewelModel jewelModel;
	string bodyText;
	Action<int> whenSubmit;
	Action whenCanceled;
	UIElasticController elasticCtr;

	/// <summary>
	/// maxCount is the input cap, subAttrExp is the base unit's current sub-attribute experience,
	/// and resultCount is the value passed to whenSubmit.
	/// </summary>
	int maxCount;
	int subAttrExp;
	int resultCount;

	/// <summary>
	/// Index of the highlighted level button, or -1 when none is highlighted.
	/// </summary>
	int selectedButtonIndex = -1;

	public override void ReceivedMessage(int index)
	{
		// Index 0 cancels and also closes the text input, and index 1 submits; each adds a
		// HidEvent handler that reads resultCount when the handler runs, not when the message
		// arrives.
		if (index == 0)
		{
			HidEvent += delegate (UIDialogViewController source)
			{
				if (whenCanceled != null)
				{
					whenCanceled();
				}
			};
			inputLabel.Close();
		}
		else if (index == 1)
		{
			HidEvent += delegate (UIDialogViewController source)
			{
				if (whenSubmit != null)
				{
					whenSubmit(resultCount);
				}
			};
		}
		base.ReceivedMessage(index);
	}

	public void Setup(JewelModel jewelModel_, UnitModel baseUnit, int selectedCount, Camera viewCamera,
		Action<int> whenSubmit_, Action whenCanceled_)
	{
		GameUtility.Assert(jewelModel_.JewelType == JewelType.SubAttr, "JewelAttrInputDialogController","invalid type:" + jewelModel_.JewelType);

		jewelModel = jewelModel_;
		whenSubmit = whenSubmit_;
		whenCanceled = whenCanceled_;

		UnityUtility.SetText(ownedTitle, StringUtility.Dialogs.JewelConsumeInputDialog.OwnedJewelTitle);
		UnityUtility.SetText(ownedUnit, StringUtility.Menu.Jewels.JewelUnit);
		UnityUtility.SetText(countUnit, StringUtility.Dialogs.JewelConsumeInputDialog.ExpInputRemainedExpUnit);

		// 経験値計算
		UnitMasterModel unitMastermodel = MasterManager.Instance.GetUnit(jewelModel.id);
		GameUtility.Attr attr = jewelModel.Attr;
		subAttrExp = baseUnit.GetSubAttrExp(attr);
		int subAttrLv = MenuUtility.GetSubAttrLevel(subAttrExp);
		// サブ属性最大値3まで
		int remainingExp = MenuUtility.GetSubAttrExp(3) - subAttrExp;
		// Example: if level 3 needs 30 and the unit has 10, remainingExp is 20, and with 15 jewels
		// owned maxCount is 15. A selectedCount of 0 means there is no earlier choice, so the
		// count defaults to maxCount.
		maxCount = remainingExp;
		maxCount = Math.Min(maxCount, jewelModel.cnt);
		if (selectedCount == 0)
		{
			resultCount = maxCount;
		}
		else
		{
			resultCount = selectedCount;
		}

		string titleStr = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.InputTitle, jewelModel.Name);
		UnityUtility.SetText(titleLabel, titleStr);
		UnityUtility.SetText(ownedBody, MenuUtility.Commalize(Math.Min(jewelModel.cnt, JewelModel.CountMaxInView)));
		UnityUtility.SetText(countBody, MenuUtility.Commalize(remainingExp));
		string unitStr = string.Format(StringUtility.Menu.Jewels.ExpUnitFormat, 1);
		bodyText = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.InputBody, unitStr);

		// サブ属性
		string attrStr = StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline((int)attr, 3);
		string attrArrowStr = StringUtility.Dialogs.JewelConsumeInputDialog.AttrInputArrowInlines[(int)attr];

		string remainStr = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.AttrInputRemainedExpTitle, 
			attrStr, UnitUtility.GetSubAttrString((int)attr, 3));
		UnityUtility.SetText(this.countTitle, remainStr);

		for (int i = 0; i < 3; i++)
		{
			string ss = UnitUtility.GetSubAttrString((int)attr, i+1);

			string arrowStr = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.AttrInputArrowBody, attrArrowStr, ss);
			UnityUtility.SetText(this.arrowLabels[i], arrowStr);
			attrButtons[i].SetLabel(ss);
			// Levels already reached are disabled. A higher level is disabled when even maxCount
			// cannot reach it, and highlighted when the count lands on it exactly. In the example
			// at level 1, button 0 is disabled; if level 2 needs 20 and resultCount is 10, then
			// 10+10 = 20 selects button 1; level 3 needs 30 but 10+15 = 25, so button 2 is
			// disabled.
			if (i <= subAttrLv-1)
			{
				attrButtons[i].Disable = true;
			}
			else
			{
				int needexp = MenuUtility.GetSubAttrExp(i + 1);
				if (subAttrExp + maxCount < needexp)
				{
					attrButtons[i].Disable = true;
				}
				else if (needexp == subAttrExp + resultCount)
				{
					SetSelectedButtonIndex(i);
				}
			}
		}

		this.inputLabel.viewCamera = viewCamera;

		this.inputLabel.Text = UnityUtility.NumString(resultCount);
		// The decision button is turned off whenever the text input opens, and OnSubmit turns it
		// back on after the typed text has been validated.
		inputLabel.onOpen = DisableYesButton;
	}
	
	protected override void Start()
	{
		UnityUtility.SetText(yesLabel, StringUtility.DECISION);
		UnityUtility.SetText(noLabel, StringUtility.CLEAR);

		// Shifts both number/unit rows left by the wider unit text's width so the rows stay
		// aligned; body text is shown only if Setup stored it, and then the dialog grows by its
		// height while the input moves down by the same amount.
		float leftLen = ownedUnit.GetCustomMeshDimensionsForString(ownedUnit.text).x;
		float rightLen = countUnit.GetCustomMeshDimensionsForString(countUnit.text).x;
		float maxMoveLen = Mathf.Max(leftLen, rightLen);
		ownedBody.transform.AddLocalPositionX(-maxMoveLen);
		ownedUnit.transform.AddLocalPositionX(-maxMoveLen);
		countBody.transform.AddLocalPositionX(-maxMoveLen);
		countUnit.transform.AddLocalPositionX(-maxMoveLen);

		if (!string.IsNullOrEmpty(bodyText))
		{
			UnityUtility.SetText(bodyLabel, bodyText);
			float height = Mathf.Abs(bodyLabel.GetCustomMeshDimensionsForString(bodyLabel.text).y);
			elasticCtr.AddY(height);
			inputLabelObj.transform.AddLocalPositionY(-height);
		}
		base.Start();
	}
	
	void Awake()
	{
		attrButtons = new CommonDialogButtonController[attrButtonObjs.Length];
		for (int i = 0; i < attrButtonObjs.Length; i++)
		{
			attrButtons[i] = attrButtonObjs[i].GetComponent<CommonDialogButtonController>();
		}

		inputLabel = inputLabelObj.GetComponent<UITextLabel>();

		yesLabel = yesButtonObj.GetComponentInChildren<tk2dTextMesh>();
		yesButton = yesButtonObj.GetComponent<tk2dUIButton>();

		noLabel = noButtonObj.GetComponentInChildren<tk2dTextMesh>();

		elasticCtr = GetComponent<UIElasticController>();
	}


	void TriggerSelect(int index)
	{
		// Sets the count to exactly the experience that reaches level index+1; Setup leaves
		// enabled only the buttons whose gap is at most maxCount. Example: needing 20 with 10
		// experience gives 10.
		resultCount = MenuUtility.GetSubAttrExp(index + 1) - this.subAttrExp;
		inputLabel.Text = UnityUtility.NumString(resultCount);
		SetSelectedButtonIndex(index);
	}

	void OnSubmit(string text)
	{
		// Validates the typed text, shows the clamped value, re-enables the decision button, and
		// highlights the level button the new count reaches exactly, or none.
		var input = GameUtility.TrimString(text);
		resultCount = ValidateCount(input);
		inputLabel.Text = UnityUtility.NumString(resultCount);
		yesButton.Disable = false;

		SetSelectedButtonIndex(-1);
		for (int i = 0; i < 3; i++)
		{
			int needexp = MenuUtility.GetSubAttrExp(i + 1);
			if (needexp == subAttrExp + resultCount)
			{
				SetSelectedButtonIndex(i);
			}
		}
	}

	void DisableYesButton()
	{
		yesButton.Disable = true;
	}
	
	int ValidateCount(string text)
	{
		// Numbers are clamped to the range 0 to maxCount, and text that does not parse keeps the
		// previous resultCount. With maxCount 15, "-5" gives 0, "99" gives 15, and "abc" leaves
		// the count unchanged.
		int count = 0;
		if (int.TryParse(text, out count))
		{
			count = Math.Min(Math.Max(count, 0), maxCount);
		}
		else
		{
			count = resultCount;
		}
		return count;
	}

	void SetSelectedButtonIndex(int index)
	{
		// Gives the previous button the dialog_b03 sprite before giving the new one dialog_b01; an
		// index of -1 only removes the highlight.
		if (0 <= selectedButtonIndex)
		{
			attrButtons[selectedButtonIndex].SetSprite("dialog_b03");
		}

		selectedButtonIndex = index;

		if (0 <= selectedButtonIndex)
		{
			attrButtons[selectedButtonIndex].SetSprite("dialog_b01");
		}
	}
}
