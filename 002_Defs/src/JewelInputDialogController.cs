/*
 * Lets the player choose how many experience or badge jewels to spend. SetupExp caps the count by
 * the experience the base unit still needs to reach max level, less otherExp, and divides by 1.2
 * when the attributes match; SetupBadge caps it by the badge's remaining levels. Both also cap by
 * the jewels owned and default to the cap when selectedCount is 0. Either Setup must run after
 * Awake and before Start, which aligns the number rows and grows the dialog for the body text.
 */
using System;
using UnityEngine;

public class JewelInputDialogController : UIDialogViewController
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
	/// attrMatching is true when the base unit and the jewel share an attribute; maxCount caps the
	/// input, and resultCount is what whenSubmit receives.
	/// </summary>
	bool attrMatching;
	int maxCount;
	int resultCount;

	public override void ReceivedMessage(int index)
	{
		// Index 0 cancels and closes the text input, and index 1 submits; each adds a HidEvent
		// handler that reads resultCount when it runs.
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
	
	public void SetupExp(JewelModel jewelModel_, UnitModel baseUnit, int selectedCount, int otherExp, Camera viewCamera,
		Action<int> whenSubmit_, Action whenCanceled_)
	{
		GameUtility.Assert(jewelModel_.JewelType == JewelType.Exp, "JewelInputDialogController", "invalid type:" + jewelModel_.JewelType);

		jewelModel = jewelModel_;
		whenSubmit = whenSubmit_;
		whenCanceled = whenCanceled_;

		UnityUtility.SetText(ownedTitle, StringUtility.Dialogs.JewelConsumeInputDialog.OwnedJewelTitle);
		UnityUtility.SetText(ownedUnit, StringUtility.Menu.Jewels.JewelUnit);
		UnityUtility.SetText(countTitle, StringUtility.Dialogs.JewelConsumeInputDialog.ExpInputRemainedExpTitle);
		UnityUtility.SetText(countUnit, StringUtility.Dialogs.JewelConsumeInputDialog.ExpInputRemainedExpUnit);
		
		// 経験値計算
		int remainingExp = baseUnit.GetExpToLvMax() - otherExp;
		// With matching attributes the body shows a unit of 1.2 instead of 1, and the cap divides
		// by 1.2 rounded to nearest: a remaining 100 gives 100/1.2 = 83.33, plus 0.5, truncated to
		// 83.
		attrMatching = baseUnit.Attr == jewelModel.Attr;
		if (attrMatching)
		{
			maxCount = (int)((double)remainingExp / 1.2 + 0.5);
		}
		else
		{
			maxCount = remainingExp;
		}
		// The jewels owned then cap it further: 83 with 50 owned gives a maxCount of 50.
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
		string unitStr = string.Format(StringUtility.Menu.Jewels.ExpUnitFormat, attrMatching ? "1.2" : "1");
		bodyText = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.InputBody, unitStr);

		this.inputLabel.viewCamera = viewCamera;

		this.inputLabel.Text = UnityUtility.NumString(resultCount);
		inputLabel.onOpen = DisableYesButton;
	}

	public void SetupBadge(JewelModel jewelModel_, BadgeModel badgeModel, int selectedCount, Camera viewCamera,
		Action<int> whenSubmit_, Action whenCanceled_)
	{
		GameUtility.Assert(jewelModel_.JewelType == JewelType.Badge, "JewelInputDialogController", "invalid type:" + jewelModel_.JewelType);

		jewelModel = jewelModel_;
		whenSubmit = whenSubmit_;
		whenCanceled = whenCanceled_;

		UnityUtility.SetText(ownedTitle, StringUtility.Dialogs.JewelConsumeInputDialog.OwnedJewelTitle);
		UnityUtility.SetText(ownedUnit, StringUtility.Menu.Jewels.JewelUnit);
		UnityUtility.SetText(countTitle, StringUtility.Dialogs.JewelConsumeInputDialog.BadgeInputCountTitle);
		
		// レベル計算
		BadgeMasterModel masterModel = MasterManager.Instance.GetBadge(jewelModel.id);
		// A missing badge counts as level 0. For example, maxLv 10, level 3 and 20 jewels owned
		// give a maxCount of 7.
		int currLv = badgeModel != null ? badgeModel.lv : 0;
		int maxLv = masterModel.maxLv;
		int remainingLv = maxLv - currLv;
		
		maxCount = Math.Min(remainingLv, jewelModel.cnt);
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
		UnityUtility.SetText(countBody, string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.BadgeInputCountBody, currLv, maxLv));
		bodyText = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.InputBody, StringUtility.Dialogs.JewelConsumeInputDialog.BadgeCountUnit);

		this.inputLabel.viewCamera = viewCamera;

		this.inputLabel.Text = UnityUtility.NumString(resultCount);
		inputLabel.onOpen = DisableYesButton;
	}

	protected override void Start()
	{
		UnityUtility.SetText(yesLabel, StringUtility.DECISION);
		UnityUtility.SetText(noLabel, StringUtility.CLEAR);

		// Shifts both number/unit rows left by the wider unit text's width; in badge mode Setup
		// never sets countUnit, so its width comes from whatever text it already holds.
		float leftLen = ownedUnit.GetCustomMeshDimensionsForString(ownedUnit.text).x;
		float rightLen = countUnit.GetCustomMeshDimensionsForString(countUnit.text).x;
		float maxMoveLen = Mathf.Max(leftLen, rightLen);
		ownedBody.transform.AddLocalPositionX(-maxMoveLen);
		ownedUnit.transform.AddLocalPositionX(-maxMoveLen);
		countBody.transform.AddLocalPositionX(-maxMoveLen);
		countUnit.transform.AddLocalPositionX(-maxMoveLen);

		// bodyText comes from the Setup call; the dialog grows by its height and the input field
		// moves down to make room.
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
		inputLabel = inputLabelObj.GetComponent<UITextLabel>();

		yesLabel = yesButtonObj.GetComponentInChildren<tk2dTextMesh>();
		yesButton = yesButtonObj.GetComponent<tk2dUIButton>();

		noLabel = noButtonObj.GetComponentInChildren<tk2dTextMesh>();

		elasticCtr = GetComponent<UIElasticController>();
	}
	
	/// <summary>
	/// Replaces the count with the validated input and re-enables the decision button that
	/// DisableYesButton turned off when the input opened.
	/// </summary>
	void OnSubmit(string text)
	{
		var input = GameUtility.TrimString(text);
		resultCount = ValidateCount(input);
		inputLabel.Text = UnityUtility.NumString(resultCount);
		yesButton.Disable = false;
	}

	void DisableYesButton()
	{
		yesButton.Disable = true;
	}
	
	int ValidateCount(string text)
	{
		// Out-of-range numbers are clamped to the range 0 to maxCount, and text that does not
		// parse keeps the last resultCount; with maxCount 7, "12" gives 7 and "x" keeps the
		// previous value.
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
}
