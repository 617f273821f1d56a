/*
 * Fills one unit row of a probability table with a pickup icon, the name, bonus lines and the
 * probability text, all centered vertically on the row. The row height depends on how many bonus
 * lines the unit has, so Setup builds the bonuses first and then positions the other elements from
 * that height. Parent tables read the height through GetHeight to stack rows.
 */
using UnityEngine;

public class GachaRatioItemController : MonoBehaviour
{
	
	private const float ItemMinHeight = 27f;
	private const float ItemHeight = 21f;
	private const float ItemMargineHeight = 3f;

	[SerializeField]
	private tk2dSprite pickupIcon;
	[SerializeField]
	private UIShadowTextController nameLabel;
	[SerializeField]
	private GachaRatioBonusController bonus;
	[SerializeField]
	private tk2dTextMesh ratioLabel;
	
	/// <summary>
	/// Set only by SetupBonus; it stays zero until Setup runs.
	/// </summary>
	private float height;
	
	public void Setup(GachaProbUnitModel unit)
	{
		SetupBonus(unit);
		
		// Row center minus one line width: a row 27 high gives -16.5, and a row with two bonuses
		// (51) gives -28.5.
		float posY = -height / 2f - Defs.Gacha.TableLineWidth;
		pickupIcon.gameObject.SetActive(unit.IsPickup);
		pickupIcon.gameObject.transform.SetLocalPositionY(posY);

		UnityUtility.SetText(nameLabel, unit.Master.name);
		nameLabel.gameObject.transform.SetLocalPositionY(posY);

		UnityUtility.SetText(ratioLabel, unit.prob);
		ratioLabel.gameObject.transform.SetLocalPositionY(posY);
	}
	
	public float GetHeight()
	{
		return height;
	}
	
	void SetupBonus(GachaProbUnitModel unit)
	{
		// With no bonus the row keeps its minimum height, and the template's label and icon are
		// hidden.
		int bonusCount = GetBonusCount(unit);
		if (bonusCount == 0)
		{
			bonus.SetupNone();
			height = ItemMinHeight;
			return;
		}
		
		// controller
		GachaRatioBonusController[] insts = new GachaRatioBonusController[bonusCount];
		
		// Duplicate
		for (int i = 0; i < bonusCount; i++)
		{
			if (i == 0)
			{
				// existingものをUse
				insts[i] = bonus;
			}
			else
			{
				// Copies start at the template's position, so the offsets below are measured from
				// it.
				insts[i] = GameObjectUtility.Duplicate<GachaRatioBonusController>(bonus.gameObject);
				insts[i].transform.localPosition = bonus.transform.localPosition;
			}
		}
		
		// Lines are filled in a fixed order: limited, then level, then skill level. index counts
		// only the bonuses present, so the first one takes the template and is not marked
		// additive.
		int index = 0;
		// setting
		if (unit.IsLimited)
		{
			insts[index++].SetupLimited();
		}

		if (unit.IsLevelBonus)
		{
			insts[index].SetupLevel(unit.minLv, unit.minLv == unit.Master.lvMax, 0 < index);
			// Each line after the first moves down 24, one line height plus one margin.
			insts[index].gameObject.transform.AddLocalPositionY(-24f * index);
			index++;
		}
		
		if (unit.IsSkillLevelBonus)
		{
			SkillMasterModel skill = MasterManager.Instance.GetSkill(unit.Master.skill);
			// The skill's max level comes from the master record of the unit's skill.
			insts[index].SetupSkillLevel(unit.minSLv, unit.minSLv == skill.maxLv, 0 < index);
			insts[index].gameObject.transform.AddLocalPositionY(-24f * index);
			index++;
		}

		// n lines plus n + 1 margins: one line gives 27, two give 51 and three give 75.
		height = ItemHeight * bonusCount + ItemMargineHeight * (bonusCount + 1);
	}
	
	int GetBonusCount(GachaProbUnitModel unit)
	{
		int count = 0;
		if (unit.IsLimited)
		{
			count++;
		}
		if (unit.IsLevelBonus)
		{
			count++;
		}
		if (unit.IsSkillLevelBonus)
		{
			count++;
		}
		return count;
	}
}
