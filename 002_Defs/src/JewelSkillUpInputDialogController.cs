/*
 * Shows a dialog for choosing how many skill tickets to spend on raising a unit's skill level.
 * Awake caches the count buttons, their labels and the elastic layout component. Setup reads the
 * owned ticket count and the unit's current and maximum skill level, fills the labels and disables
 * count buttons that are out of reach. Start sets the fixed captions, aligns the number columns
 * and grows the dialog by the height of the body text stored by Setup. Setup therefore has to run
 * after Awake and before Start for the body text to appear.
 */
using UnityEngine;

// スキルチケット強化時の使用数を入力するダイアログ
public class JewelSkillUpInputDialogController : UIDialogViewController
{
	[SerializeField] private tk2dTextMesh titleLabel;
	[SerializeField] private tk2dTextMesh ownedTitle;
	[SerializeField] private tk2dTextMesh ownedBody;
	[SerializeField] private tk2dTextMesh ownedUnit;
	[SerializeField] private tk2dTextMesh countTitle;
	[SerializeField] private tk2dTextMesh countBody;
	[SerializeField] private tk2dTextMesh countUnit;
	[SerializeField] private tk2dTextMesh bodyLabel;
	[SerializeField] private tk2dTextMesh bodyLabel2;

	[SerializeField] private GameObject[] buttonObjs;
	private tk2dUIButton[] buttons;
	private tk2dTextMesh[] buttonLabels;

	[SerializeField] private GameObject noButtonObj;
	private tk2dTextMesh noLabel;

	private JewelModel jewelModel;	// スキルチケットのModel

	private string bodyText;

	private UIElasticController elasticCtr;

	public void Setup(JewelModel jewelModel_, UnitModel baseUnit, int selectedCount, Camera viewCamera)
	{
		// Only skill-type tickets are valid here, and the assert reports any other jewel type.
		GameUtility.Assert(jewelModel_.JewelType == JewelType.Skill, "JewelSkillUpInputDialogController", "invalid type:" + jewelModel_.JewelType);
		this.jewelModel = jewelModel_;

		var unitMaster = baseUnit.Master;
		// 現在のスキルレベル
		int currentSkillID = baseUnit.Skill;
		SkillMasterModel currentSkill = MasterManager.Instance.GetSkill(currentSkillID);
		var currentSLv = baseUnit.SLv;
		// 最大へのあとランク。
		var maxRank = currentSkill.maxLv;
		// Number of levels still available, for example maxLv 5 and SLv 2 leave 3.
		var restRank = maxRank - currentSLv;

		// スキル購入上限
		var itemCount = this.jewelModel.cnt;

		string title = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.InputTitle, this.jewelModel.Name);
		UnityUtility.SetText(this.titleLabel, title);


		// The owned count is capped at CountMaxInView for display only, while the button checks
		// below use the raw cnt.
		UnityUtility.SetText(ownedBody, MenuUtility.Commalize(System.Math.Min(this.jewelModel.cnt, JewelModel.CountMaxInView)));
		// 0/2   の記載に変更。
		UnityUtility.SetText(
			countBody,
			string.Format(
			StringUtility.Dialogs.JewelConsumeInputDialog.BadgeInputCountBody,
			currentSLv,
			maxRank
			));

		// The body text is only stored here, because Start sets it and measures its height to
		// stretch the dialog.
		this.bodyText = string.Format(StringUtility.Dialogs.JewelConsumeInputDialog.SkillUpInputBody,
						StringUtility.Dialogs.JewelConsumeInputDialog.BadgeCountUnit);

		var unitMasterModel = MasterManager.Instance.GetUnit(this.jewelModel.id);
		// The ticket's id is looked up as a unit master, and only a rarity of 7 turns on the
		// remaining-level limit.
		bool isFinalSkill = unitMasterModel.rarity == 7;

		for (int i = 0; i < this.buttonObjs.Length; i++)
		{
			UnityUtility.SetText(this.buttonLabels[i], UnityUtility.NumString(i + 1));

			// Button i stands for using i + 1 tickets. For example, with 2 tickets, a final skill
			// and 1 level left, only button 0 stays enabled: button 1 fails restRank and button 2
			// fails itemCount. Buttons are never re-enabled here.
			if (itemCount <= i || (isFinalSkill && restRank <= i))
			{
				// 素材が足りない場合はボタンを押せないようにする
				this.buttons[i].Disable = true;
			}
		}
	}

	protected override void Start()
	{
		UnityUtility.SetText(this.ownedTitle, StringUtility.Dialogs.JewelConsumeInputDialog.OwnedJewelTitle);
		UnityUtility.SetText(this.ownedUnit, StringUtility.Menu.Jewels.JewelUnit);
		UnityUtility.SetText(this.countTitle, StringUtility.Dialogs.JewelConsumeInputDialog.SkillUpInputCountTitle);
		UnityUtility.SetText(this.noLabel, StringUtility.CLEAR);

		// Measures the width of both unit captions so that both rows can be shifted left by the
		// wider one and their numbers line up.
		float unitPosX = this.ownedUnit.GetCustomMeshDimensionsForString(this.ownedUnit.text).x;
		float countPosX = this.countUnit.GetCustomMeshDimensionsForString(this.countUnit.text).x;
		float maxUnitPosX = Mathf.Max(unitPosX, countPosX);

		this.ownedBody.transform.AddLocalPositionX(-maxUnitPosX);
		this.ownedUnit.transform.AddLocalPositionX(-maxUnitPosX);
		this.countBody.transform.AddLocalPositionX(-maxUnitPosX);
		this.countUnit.transform.AddLocalPositionX(-maxUnitPosX);

		if (!string.IsNullOrEmpty(this.bodyText))
		{
			UnityUtility.SetText(this.bodyLabel, this.bodyText);
			// The y dimension is taken as an absolute value, and that height is added to the
			// elastic layout so the frame fits the body text.
			float height = Mathf.Abs(this.bodyLabel.GetCustomMeshDimensionsForString(this.bodyLabel.text).y);

			this.elasticCtr.AddY(height);
		}

		base.Start();
	}

	void Awake()
	{
		// The arrays are sized to buttonObjs, and Setup indexes buttons and buttonLabels by the
		// same index.
		this.buttons = new tk2dUIButton[this.buttonObjs.Length];
		this.buttonLabels = new tk2dTextMesh[this.buttonObjs.Length];
		for (int i = 0; i < this.buttonObjs.Length; i++)
		{
			this.buttons[i] = this.buttonObjs[i].GetComponent<tk2dUIButton>();
			this.buttonLabels[i] = this.buttonObjs[i].GetComponentInChildren<tk2dTextMesh>();
		}

		this.noLabel = this.noButtonObj.GetComponentInChildren<tk2dTextMesh>();

		this.elasticCtr = this.GetComponent<UIElasticController>();
	}
}
