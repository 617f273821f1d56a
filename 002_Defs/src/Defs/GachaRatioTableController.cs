/*
 * Builds one rarity's probability table: a header with the rarity number and stars, then one
 * attribute sub-table for each attribute found among the given units, stacked downward. Setup
 * groups the units by attribute and gets one sub-table per group, reusing the scene's template for
 * the first and duplicating it for the rest. It then fills the sub-tables in attribute order 0 to
 * 4 while adding up their heights. That total drives GetHeight, which stretches the vertical
 * separator lines and moves the bottom line, so the sub-tables must be set up before those two
 * adjustments.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class GachaRatioTableController : MonoBehaviour
{

	/// <summary>
	/// Height of the header row; the first sub-table starts this far below the table's origin.
	/// </summary>
	private const float BaseHeight = 92f;

	[SerializeField]
	private tk2dTextMesh rarityTitle;
	[SerializeField]
	private tk2dTextMesh attrTitle;
	[SerializeField]
	private tk2dTextMesh pickupTitle;
	[SerializeField]
	private tk2dTextMesh nameTitle;
	[SerializeField]
	private tk2dTextMesh bonusTitle;
	[SerializeField]
	private tk2dTextMesh ratioTitle;
	[SerializeField]
	private tk2dSlicedSprite[] vlines;
	[SerializeField]
	private GameObject bottomLine;
	[SerializeField]
	private GameObject attrTableObj;

	/// <summary>
	/// Filled in Setup; GetHeight sums the heights of its entries.
	/// </summary>
	private List<GachaRatioAttrTableController> attrTables = new List<GachaRatioAttrTableController>();
	
	public void Setup(int rarity, IList<GachaProbUnitModel> units)
	{
		// rarity表示
		SetRarityTitle(rarity);
		
		// 属性ごとに分類
		Dictionary<GameUtility.Attr, List<GachaProbUnitModel>> groups = ClassifyUnits(units);
		
		// 属性table準備
		for (int i = 0; i < groups.Count; i++)
		{
			// This loop only gets the sub-tables; the ordered loop below decides which attribute
			// each one shows, so index i has no link to dictionary order.
			GachaRatioAttrTableController table = null;
			if (i == 0)
			{
				// existingものをUse
				table = attrTableObj.GetComponent<GachaRatioAttrTableController>();
			}
			else
			{
				// Duplicate
				table = GameObjectUtility.Duplicate<GachaRatioAttrTableController>(attrTableObj);
			}
			attrTables.Add(table);
		}
		
		// 属性順にsetting
		int index = 0;
		float currPosY = -BaseHeight;
		// Walking attribute values 0 to 4, rather than the dictionary, fixes the on-screen order.
		// Example: groups for attributes 3 and 0, with heights 54 and 27, put attribute 0 at -92
		// and attribute 3 at -119.
		for (int i = 0; i < 5; i++)
		{
			GameUtility.Attr attr = (GameUtility.Attr)i;
			List<GachaProbUnitModel> groupedUnits = null;
			if (groups.TryGetValue(attr, out groupedUnits))
			{
				GachaRatioAttrTableController table = attrTables[index++];
				// position
				table.transform.SetLocalPositionY(currPosY);
				// set
				table.Setup(attr, groupedUnits);
				// nextposition
				currPosY -= table.GetHeight();
			}
		}
		
		// separator lines
		float addVLineHeight = GetHeight() - BaseHeight;
		// The extra height beyond the header is one line width plus all sub-table heights. With
		// sub-tables of 27 and 54, GetHeight is 176, so the lines grow by 84 and the bottom line
		// moves down by 84 - 3 = 81.
		AdjustVLines(addVLineHeight);
		// bottom line
		bottomLine.transform.AddLocalPositionY(-addVLineHeight + Defs.Gacha.TableLineWidth);
	}
	
	public float GetHeight()
	{
		// Header height plus one line width plus each sub-table's height; with no sub-tables this
		// is 95.
		float height = BaseHeight + Defs.Gacha.TableLineWidth;
		for (int i = 0; i < attrTables.Count; i++)
		{
			height += attrTables[i].GetHeight();
		}
		return height;
	}
	
	/// <summary>
	/// Fills the fixed column headings; the rarity heading is set in Setup because it depends on
	/// the data.
	/// </summary>
	void Start()
	{
		UnityUtility.SetText(attrTitle, StringUtility.Menu.Gacha.RatioTableAttrTitle);
		UnityUtility.SetText(pickupTitle, StringUtility.Menu.Gacha.RatioTablePickupTitle);
		UnityUtility.SetText(nameTitle, StringUtility.Menu.Gacha.RatioTableNameTitle);
		UnityUtility.SetText(bonusTitle, StringUtility.Menu.Gacha.RatioTableBonusTitle);
		UnityUtility.SetText(ratioTitle, StringUtility.Menu.Gacha.RatioTableRatioTitle);
	}
	
	void SetRarityTitle(int rarity)
	{
		StringBuilder sb = new StringBuilder();
		// The formatted rarity number goes on the first line and one star glyph per rarity level
		// on the second, so rarity 3 gives three stars; a rarity of zero or less leaves the second
		// line empty.
		sb.AppendFormat(StringUtility.Menu.Gacha.RatioTableRarityFormat, rarity);
		sb.Append("\n");
		for (int i = 0; i < rarity; i++)
		{
			sb.Append(StringUtility.RARITY_STAR);
		}
		UnityUtility.SetText(rarityTitle, sb.ToString());
	}
	
	void AdjustVLines(float tableHeight)
	{
		// Adds the amount to each line's current height rather than setting it, so the authored
		// height, which covers the header, is the base.
		for (int i = 0; i < vlines.Length; i++)
		{
			Vector2 dim = vlines[i].dimensions;
			dim.y += tableHeight;
			vlines[i].dimensions = dim;
		}
	}
	
	/// <summary>
	/// Groups units by their master attribute and keeps input order within each group; an empty
	/// input gives an empty dictionary, and Setup then creates no sub-tables.
	/// </summary>
	Dictionary<GameUtility.Attr, List<GachaProbUnitModel>> ClassifyUnits(IList<GachaProbUnitModel> units)
	{
		Dictionary<GameUtility.Attr, List<GachaProbUnitModel>> groups = new Dictionary<GameUtility.Attr, List<GachaProbUnitModel>>();
		
		for (int i = 0; i < units.Count; i++)
		{
			GachaProbUnitModel unit = units[i];
			
			List<GachaProbUnitModel> group = null;
			if (!groups.TryGetValue(unit.Master.attr, out group))
			{
				group = new List<GachaProbUnitModel>();
				groups.Add(unit.Master.attr, group);
			}
			
			group.Add(unit);
		}
		
		return groups;
	}
}

namespace Defs
{
	public static class Gacha
	{
		public static readonly float TableLineWidth = 3f;
	}
}
