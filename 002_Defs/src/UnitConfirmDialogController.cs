/*
 * Builds a confirmation dialog for spending material units or jewels on a base unit: it lays the
 * materials out in a grid, stacks an optional badge window, the explanation and a caution line
 * above them, and predicts the base unit's sub-attribute experience afterwards. Setup handles
 * units and SetupJewel handles jewels; each hides the other mode's template, places its blocks top
 * to bottom while summing their heights, and hands the total to the UIElasticController. Start
 * then reads baseUnitModel and resultAttrExps to list sub-attribute level changes, so those lines
 * appear only when a Setup method ran before Start.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UnitConfirmDialogController : UIDialogViewController
{
	[SerializeField]
	private GameObject titleLabelObj;
	private UIShadowTextController titleLabel;

	[SerializeField]
	private GameObject explainLabel1Obj;
	private tk2dTextMesh explainLabel1;

	[SerializeField]
	private GameObject cautionLabelObj;
	private tk2dTextMesh cautionLabel;

	[SerializeField]
	private GameObject explainLabel2Obj;

	[SerializeField]
	private GameObject yesButtonObj;
	private tk2dTextMesh yesButton;

	[SerializeField]
	private GameObject noButtonObj;
	private tk2dTextMesh noButton;

	[SerializeField]
	private GameObject unitRoot;
	[SerializeField]
	private GameObject unitObj;
	private UnitCellController[] units;

	[SerializeField]
	private GameObject jewelObj;
	private JewelCellController[] jewels;

	private tk2dTextMesh[] jewelSelectedCounts;

	[SerializeField]
	private tk2dSlicedSprite jewelBg;

	[SerializeField]
	private GameObject badgeWindowObj;
	private BadgesWindowController badgeWindow;

	[System.Serializable]
	private class TextLabel
	{
		public tk2dTextMesh badgeExplain;
		public void Setup(string text)
		{
			UnityUtility.SetText(this.badgeExplain, text);
			this.badgeExplain.Commit();
		}
	}
	[SerializeField]
	private TextLabel textLabel;

	/// <summary>
	/// Layout values in local units: 3 of spacing under each text block, 36 for the badge caption,
	/// grids of four cells per row on a 120 by 120 pitch, and 5 of padding around the jewel grid.
	/// </summary>
	private readonly float TextMarginY = 3; 

	private readonly float BadgeExplainHeight = 36;

	private readonly int UnitMaxNumInLine = 4;
	private readonly float UnitDistanceIntervalX = 120;
	private readonly float UnitDistanceIntervalY = 120;

	private readonly float JewelMarginY = 5;

	private UIElasticController elasticCtr;

	/// <summary>
	/// Sell and Composition each run their own caution checks in Setup; Normal sets no caution
	/// flags, so only the badge-open note can appear.
	/// </summary>
	public enum DialogType
	{
		Normal,
		Sell,
		Composition
	}
	private UnitModel baseUnitModel;
	/// <summary>
	/// Predicted experience per marking index; Setup fills it only for Composition and SetupJewel
	/// always fills it, so for Sell and Normal it stays null and Start skips the level-up list.
	/// </summary>
	private int[] resultAttrExps;

	/// <summary>
	/// Caches components from the inspector objects; Setup and SetupJewel use them, so they must be
	/// called after Awake.
	/// </summary>
	void Awake()
	{
		this.badgeWindow = this.badgeWindowObj.GetComponent<BadgesWindowController>();

		this.titleLabel = this.titleLabelObj.GetComponent<UIShadowTextController>();
		this.explainLabel1 = this.explainLabel1Obj.GetComponent<tk2dTextMesh>();
		this.cautionLabel = this.cautionLabelObj.GetComponent<tk2dTextMesh>();
		this.yesButton = this.yesButtonObj.GetComponent<tk2dTextMesh>();
		this.noButton = this.noButtonObj.GetComponent<tk2dTextMesh>();
		this.elasticCtr = this.GetComponent<UIElasticController>();
	}

	protected override void Start()
	{
		tk2dTextMesh explainLabel2 = this.explainLabel2Obj.GetComponent<tk2dTextMesh>();

		StringBuilder str = new StringBuilder();
		str.Append(StringUtility.UNIT_COMPOSITION_DIALOG_EXPLAIN3);

		// Compares the level before and after for each marking; the first change adds a line
		// break, a header and another break, and later changes are joined by a space on the same
		// line.
		if (this.resultAttrExps != null)
		{
			int count = 0;
			for (int i = 0; i < GameUtility.Markings.Num; i++)
			{
				int itemExp = this.baseUnitModel.SubAttrExp[i];
				int itemLevel = MenuUtility.GetSubAttrLevel(itemExp);
				int resultExp = this.resultAttrExps[i];
				int resultLevel = MenuUtility.GetSubAttrLevel(resultExp);
				if (itemLevel != resultLevel)
				{
					if (count == 0)
					{
						str.Append("\n");
						str.Append(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUp);
						str.Append("\n");
					}
					else
					{
						str.Append(" ");
					}
					// A sub-attribute the base unit does not have yet (level 0) uses the format
					// showing only the new level; otherwise both old and new levels are shown.
					if (itemLevel == 0)
					{
						str.AppendFormat(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUpNewFormat,
							StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, resultLevel),
							UnitUtility.GetSubAttrString(i, resultLevel));
					}
					else
					{
						str.AppendFormat(StringUtility.Dialogs.UnitConfirmDialog.SubAttrLevelUpFormat,
							StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, itemLevel),
							UnitUtility.GetSubAttrString(i, itemLevel),
							StringUtility.Dialogs.UnitConfirmDialog.GetSubAttrInline(i, resultLevel),
							UnitUtility.GetSubAttrString(i, resultLevel)
							);
					}
					count++;
				}
			}
		}

		UnityUtility.SetText(explainLabel2, str.ToString());

		// The height of the finished text is added to the elastic controller before base.Start
		// runs; Abs keeps the measured height positive whatever its sign.
		float explainLine2Y = Mathf.Abs(explainLabel2.GetCustomMeshDimensionsForString(explainLabel2.text).y);
		this.elasticCtr.AddY(explainLine2Y);

		base.Start();
	}

	/// <summary>
	/// Null or empty unitModels returns before anything is set. The first cell reuses unitObj
	/// itself and each further cell is a clone under the same parent, all placed by
	/// GetUpperCenterLayoutPosition around unitObj's original position.
	/// </summary>
	public void Setup(
		string title, string explain, string yesLabel,
		UnitModel baseUnitModel_,
		IList<UnitModel> unitModels,
		int soulSlotOpenUnitCount,
		IList<BadgeModel> badges,
		DialogType type)
	{
		if (unitModels == null || unitModels.Count == 0)
		{
			return;
		}
		this.baseUnitModel = baseUnitModel_;
		this.DisableJewelObj();

		int unitCount = unitModels.Count;

		// 注意事項データ
		bool evolveCautionActive = false;
		bool awakeCautionActive = false;
		bool compositionActive = false;
		bool subAttrActive = false;
		bool skillUpActive = false;
		bool sellActive = false;
		bool soulActive = false;
		bool soulOpenActive = false;
		bool rareActive = false;
		bool invalidSkillUpActive = false;

		this.titleLabel.Text = title;
		this.explainLabel1.text = explain;
		this.explainLabel1.Commit();

		this.yesButton.text = yesLabel;
		this.yesButton.Commit();
		this.noButton.text = StringUtility.BACK;
		this.noButton.Commit();

		var unitPosition = this.unitObj.transform.localPosition;
		this.units = new UnitCellController[unitCount];
		this.units[0] = this.unitObj.GetComponent<UnitCellController>();
		for (int i = 1; i < this.units.Length; ++i)
		{
			var obj = GameObject.Instantiate(this.unitObj) as GameObject;
			obj.transform.parent = this.unitObj.transform.parent;
			this.units[i] = obj.GetComponent<UnitCellController>();
		}

		// ユニットを並べる
		for (int i = 0; i < this.units.Length; ++i)
		{
			this.units[i].Setup(unitModels[i], true);
			var pos = MenuUtility.GetUpperCenterLayoutPosition(i, unitCount,
				unitPosition,
				UnitMaxNumInLine,
				UnitDistanceIntervalX,
				UnitDistanceIntervalY);
			this.units[i].gameObject.transform.localPosition = pos;

			// In Sell mode each unit raises at most one flag, the first test it matches in this
			// order; flags from different units accumulate.
			if (type == DialogType.Sell)
			{
				if (unitModels[i].IsMtype(GameUtility.UnitType.SoulSlotOpen))
				{
					soulOpenActive = true;
				}
				else if (unitModels[i].HasBadge)
				{
					soulActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.Attributes))
				{
					subAttrActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.SkillUp))
				{
					skillUpActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.Composition))
				{
					compositionActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.Evolution))
				{
					evolveCautionActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.Awaken))
				{
					awakeCautionActive = true;
				}
				else if ((int)GameUtility.UnitRarity.PlatinumRare <= unitModels[i].Rarity)
				{
					rareActive = true;
				}
            }
			else if (type == DialogType.Composition)
			{
				// A skill-up material that IsInvalidSkillUp rejects raises its own flag and skips
				// the remaining checks for that unit.
				if (IsInvalidSkillUp(baseUnitModel, unitModels[i]))
				{
					invalidSkillUpActive = true;
					continue;
				}

				if (unitModels[i].IsMtype(GameUtility.UnitType.Awaken | GameUtility.UnitType.Realization))
				{
					continue;
				}
				
                if (unitModels[i].IsMtype(GameUtility.UnitType.Evolution))
				{
					evolveCautionActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.Awaken))
				{
					awakeCautionActive = true;
				}
				else if (unitModels[i].IsMtype(GameUtility.UnitType.Realization))
				{
					sellActive = true;
				}
				else if ((int)GameUtility.UnitRarity.PlatinumRare <= unitModels[i].Rarity)
				{
					rareActive = true;
				}
			}
		}

		// height tracks how far down the next block starts; each block is shifted by -height and
		// then adds its own height. A badge window, when present, sits on top and takes 36 plus
		// its own height.
		float height = 0;

		// 適正相性表示
		if (badges == null || badges.Count == 0)
		{
			UnityUtility.Deactive(this.badgeWindowObj);
		}
		else
		{
			textLabel.Setup(StringUtility.Dialogs.UnitConfirmDialog.BADGE_EXPLAIN);
			UnityUtility.Active(this.badgeWindowObj);
			this.badgeWindow.Setup(badges);
			height += BadgeExplainHeight + this.badgeWindow.Height;
		}

		// Explain Label
		this.explainLabel1Obj.transform.AddLocalPositionY(-height);
		// Explanation height plus 3; a 60-tall text under a 100-tall badge window brings height to
		// 136 + 63 = 199.
		height += Mathf.Abs(this.explainLabel1.GetCustomMeshDimensionsForString(this.explainLabel1.text).y) + TextMarginY;

		// Caution Label
		StringBuilder cautionStr = new StringBuilder();
		// Only one caution is shown, the first set flag in this priority order, even if units
		// raised several different flags.
		if (invalidSkillUpActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_INVALID_SKILL_UP_CONTAINS);
		}
		else if (soulOpenActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_SOUL_SLOT_OPEN_CONTAINS);
		}
		else if (soulActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_SOUL_CONTAINS);
		}
		else if (evolveCautionActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_EVOLUTION_CONTAINS);
		}
		else if (awakeCautionActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_AWAKEN_CONTAINS);
		}
		else if (compositionActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_COMPOSITION_CONTAINS);
		}
		else if(subAttrActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_SUB_ATTR_CONTAINS);
		}
		else if (skillUpActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_SKILL_UP_CONTAINS);
		}
		else if(sellActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_SELL_CONTAINS);
		}
		else if (rareActive)
		{
			cautionStr.Append(StringUtility.DIALOG_CAUTION_RARE_CONTAINS);
		}
		// The badge-open note is added on top of the chosen caution, on its own line when a
		// caution is already there.
		if (0 < soulSlotOpenUnitCount)
		{
            if (cautionStr.Length > 0)
			{
				cautionStr.Append("\n");
			}
			cautionStr.Append(StringUtility.Dialogs.UnitConfirmDialog.BADGE_OPEN_EXPLAIN);
		}

		if (cautionStr.Length == 0)
		{
			this.cautionLabelObj.SetActive(false);
		}
		else
		{
			this.cautionLabel.text = cautionStr.ToString();
			this.cautionLabel.Commit();
		}
		// The label takes vertical space only while it stays active, so an empty caution leaves no
		// gap above the grid.
		if (this.cautionLabelObj.activeSelf)
		{
			this.cautionLabelObj.transform.AddLocalPositionY(-height);
			height += Mathf.Abs(this.cautionLabel.GetCustomMeshDimensionsForString(this.cautionLabel.text).y) + TextMarginY;
		}

		// unit objects
		this.unitRoot.transform.AddLocalPositionY(-height);
		// Ceiling division of the cell count by four; only rows after the first add to height, so
		// 5 units give 2 rows and 120 more, while 1 to 4 units add nothing.
		int lineCount = (unitCount + UnitMaxNumInLine - 1) / UnitMaxNumInLine;
		height += (lineCount - 1) * UnitDistanceIntervalY;

		if (type == DialogType.Composition)
		{
			// The prediction starts from a copy of the base unit's experience and adds each
			// material's share; Array.Copy throws if SubAttrExp is longer than
			// GameUtility.Markings.Num.
			this.resultAttrExps = new int[GameUtility.Markings.Num];
			System.Array.Copy(baseUnitModel.SubAttrExp, this.resultAttrExps, baseUnitModel.SubAttrExp.Length);
			for (int i = 0; i < unitModels.Count; ++i)
			{
				var unitModel = unitModels[i];
				AppendAttrExp(this.resultAttrExps, unitModel.Master);
			}
		}
		// Hands the summed height of all stacked blocks to the elastic controller as its Y offset.
		elasticCtr.SetOffsetY(height);
	}

	/// <summary>
	/// Jewel counterpart of Setup: returns on null or empty jewelModels, hides the unit template
	/// and raises no material cautions, only the badge-open note. Jewel cells are anchored at
	/// unitObj's position and each shows its selected count.
	/// </summary>
	public void SetupJewel(
		string title, string explain, string yesLabel,
		UnitModel baseUnitModel_,
		IList<JewelModel> jewelModels,
		int soulSlotOpenUnitCount,
		IList<BadgeModel> badges)
	{
		if (jewelModels == null || jewelModels.Count == 0)
		{
			return;
		}
		this.baseUnitModel = baseUnitModel_;
		this.DisableUnitObj();

		int unitCount = jewelModels.Count;

		this.titleLabel.Text = title;
		this.explainLabel1.text = explain;
		this.explainLabel1.Commit();

		this.yesButton.text = yesLabel;
		this.yesButton.Commit();
		this.noButton.text = StringUtility.BACK;
		this.noButton.Commit();

		var unitPosition = this.unitObj.transform.localPosition;
		this.jewels = new JewelCellController[unitCount];
		this.jewelSelectedCounts = new tk2dTextMesh[unitCount];

		this.jewels[0] = this.jewelObj.GetComponent<JewelCellController>();
		// Every cell, template or clone, needs a child named selectedCount with a tk2dTextMesh;
		// Transform.Find returns null without one.
		this.jewelSelectedCounts[0] = jewelObj.transform.Find("selectedCount").GetComponent<tk2dTextMesh>();
		for (int i = 1; i < this.jewels.Length; ++i)
		{
			var obj = GameObject.Instantiate(this.jewelObj) as GameObject;
			obj.transform.parent = this.jewelObj.transform.parent;
			this.jewels[i] = obj.GetComponent<JewelCellController>();
			this.jewelSelectedCounts[i] = obj.transform.Find("selectedCount").GetComponent<tk2dTextMesh>();
		}

		// ジュエル名や場所等並べる
		for (int i = 0; i < this.jewels.Length; ++i)
		{
			this.jewels[i].Setup(jewelModels[i]);
			var pos = MenuUtility.GetUpperCenterLayoutPosition(
				i, unitCount,
				unitPosition,
				UnitMaxNumInLine,
				UnitDistanceIntervalX,
				UnitDistanceIntervalY);
			this.jewels[i].gameObject.transform.localPosition = pos;

			//個数(どの素材が何個選択されているか)を反映
			UnityUtility.SetText(this.jewelSelectedCounts[i], UnityUtility.NumString(jewelModels[i].cnt));
		}


		float height = 0;

		// 適正相性表示
		if (badges == null || badges.Count == 0)
		{
			UnityUtility.Deactive(this.badgeWindowObj);
		}
		else
		{
			textLabel.Setup(StringUtility.Dialogs.UnitConfirmDialog.BADGE_EXPLAIN);
			UnityUtility.Active(this.badgeWindowObj);
			this.badgeWindow.Setup(badges);
			height += BadgeExplainHeight + this.badgeWindow.Height;
		}

		// Explain Label
		this.explainLabel1Obj.transform.AddLocalPositionY(-height);
		height += Mathf.Abs(this.explainLabel1.GetCustomMeshDimensionsForString(this.explainLabel1.text).y) + TextMarginY;

		// Caution Label
		StringBuilder cautionStr = new StringBuilder();
		if (0 < soulSlotOpenUnitCount)
		{
			if (0 < cautionStr.Length)
			{
				cautionStr.Append("\n");
			}
			cautionStr.Append(StringUtility.Dialogs.UnitConfirmDialog.BADGE_OPEN_EXPLAIN);
		}

		if (cautionStr.Length == 0)
		{
			this.cautionLabelObj.SetActive(false);
		}
		else
		{
			this.cautionLabel.text = cautionStr.ToString();
			this.cautionLabel.Commit();
		}
		if (cautionLabelObj.activeSelf)
		{
			this.cautionLabelObj.transform.AddLocalPositionY(-height);
			height += Mathf.Abs(this.cautionLabel.GetCustomMeshDimensionsForString(this.cautionLabel.text).y) + TextMarginY;
		}

		// unit objects
		height += JewelMarginY;
		// The grid gets 5 of padding above it here and 5 more below it before the offset is set.
		this.unitRoot.transform.AddLocalPositionY(-height);
		int lineCount = (unitCount + UnitMaxNumInLine - 1) / UnitMaxNumInLine;
		height += (lineCount - 1) * UnitDistanceIntervalY;

        // 背景の高さ調整
        Vector2 jewelBgSize = this.jewelBg.dimensions;
		// The background spans every row, the first included: 5 jewels make 2 rows and a 240-tall
		// background.
		jewelBgSize.y = lineCount * this.UnitDistanceIntervalY;
		this.jewelBg.dimensions = jewelBgSize;

		// 強化後のサブ属性値を使って加算後のサブ属性値を求める
		this.resultAttrExps = new int[GameUtility.Markings.Num];
		System.Array.Copy(baseUnitModel.SubAttrExp, this.resultAttrExps, baseUnitModel.SubAttrExp.Length);
		// Only SubAttr jewels change the prediction, each adding its count at its Attr index; a
		// cnt of 3 at index 2 raises resultAttrExps[2] by 3.
		for (int i = 0; i < jewelModels.Count; ++i)
		{
			var jewelM = jewelModels[i];
			if (jewelM.JewelType != JewelType.SubAttr)
			{
				continue;
			}
			this.resultAttrExps[(int)jewelM.Attr] += jewelM.cnt;
		}

        // 素材の枠の下部の余白を設ける
        height += JewelMarginY;

		elasticCtr.SetOffsetY(height);
	}

	/// <summary>
	/// A material that is not a skill-up is never invalid; a skill-up is invalid when the base unit
	/// has no skill, its skill level is already at maximum, or its Attr differs from the
	/// material's.
	/// </summary>
	private bool IsInvalidSkillUp(UnitModel baseUnit, UnitModel materialUnit)
	{
		if (!materialUnit.IsMtype(GameUtility.UnitType.SkillUp))
		{
			return false;
		}
		if (!baseUnit.HasSkill())
		{
			return true;
		}
		if (baseUnit.IsSLvMax)
		{
			return true;
		}
		return (baseUnit.Attr != materialUnit.Attr);
	}

	/// <summary>
	/// Adds the material master's attrExp to the affected markings: SubAttr1 types feed Weak1,
	/// Strong1 and Resist1, SubAttr2 types feed Weak2 and Strong2, and any other type feeds the
	/// index given by its attr. An attrExp of 10 on a SubAttr1 material raises three entries by 10
	/// each.
	/// </summary>
	private void AppendAttrExp(int[] exps, UnitMasterModel unitMaster)
	{
		if (unitMaster.IsMtype(GameUtility.UnitType.SubAttr1))
		{
			exps[GameUtility.Markings.Weak1] += unitMaster.attrExp;
			exps[GameUtility.Markings.Strong1] += unitMaster.attrExp;
			exps[GameUtility.Markings.Resist1] += unitMaster.attrExp;
		}
		else if (unitMaster.IsMtype(GameUtility.UnitType.SubAttr2))
		{
			exps[GameUtility.Markings.Weak2] += unitMaster.attrExp;
			exps[GameUtility.Markings.Strong2] += unitMaster.attrExp;
		}
		else
		{
			exps[(int)unitMaster.attr] += unitMaster.attrExp;
		}
	}

	/// <summary>
	/// Called by jewel mode; jewel cells are still positioned from this hidden template's
	/// localPosition.
	/// </summary>
	private void DisableUnitObj()
	{
		unitObj.SetActive(false);
	}

	/// <summary>
	/// Called by unit mode so the jewel template and its background stay hidden.
	/// </summary>
	private void DisableJewelObj()
	{
		this.jewelObj.SetActive(false);
		this.jewelBg.gameObject.SetActive(false);
	}
}
