/*
 * Lays out the whole probability list. Units are split by rarity 1 to 7, each group is sorted, and
 * one rarity table is made per non-empty group. Tables are placed from rarity 7 downward, each
 * below the last by its height, one line width and a margin. The root is then moved up by half of
 * GetHeight to center the list vertically, and units with any other rarity are left out.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaRatioTablesController : MonoBehaviour
{

	private const float TableMargine = 12f;

	[SerializeField]
	private GameObject tableRoot;
	[SerializeField]
	private GameObject gachaRatioTableObj;

	/// <summary>
	/// Cleared on each Setup, so GetHeight counts only the tables from the latest call.
	/// </summary>
	private List<GachaRatioTableController> tables = new List<GachaRatioTableController>();
	
	public void Setup(IList<GachaProbUnitModel> units)
	{
		// categorized
		Dictionary<int, List<GachaProbUnitModel>> groups = ClassifyUnits(units);
		
		tables.Clear();
		
		// table準備
		for (int i = 0; i < groups.Count; i++)
		{
			GachaRatioTableController table = null;
			if (i == 0)
			{
				// existingものをUse
				table = gachaRatioTableObj.GetComponent<GachaRatioTableController>();
			}
			else
			{
				// Duplicate
				table = GameObjectUtility.Duplicate<GachaRatioTableController>(gachaRatioTableObj);
			}
			tables.Add(table);
		}
		
		// rarity高い順にsetting
		int index = 0;
		float currPosY = 0;
		// The descending loop puts the highest rarity at the top. Tables were collected in
		// creation order, so the k-th non-empty rarity from the top takes the k-th table.
		for (int i = 7; 0 < i; i--)
		{
			List<GachaProbUnitModel> groupedUnits = null;
			if (groups.TryGetValue(i, out groupedUnits))
			{
				// Example: tables of 176 and 122 place the second one at -(176 + 3 + 12) = -191.
				GachaRatioTableController table = tables[index++];
				// position
				table.transform.SetLocalPositionY(currPosY);
				// set
				table.Setup(i, groupedUnits);
				// nextposition
				currPosY -= table.GetHeight() + Defs.Gacha.TableLineWidth + TableMargine;
			}
		}
		// For tables of 176 and 122, GetHeight is 310, so the root moves up by 155.
		tableRoot.transform.SetLocalPositionY(GetHeight() / 2f);
	}
	
	/// <summary>
	/// Adds the table heights plus one margin for each adjacent pair; with no tables it is 0.
	/// </summary>
	public float GetHeight()
	{
		float height = 0;
		for (int i = 0; i < tables.Count; i++)
		{
			height += tables[i].GetHeight();
		}
		// margine
		if (2 <= tables.Count)
		{
			height += (tables.Count - 1) * TableMargine;
		}
		return height;
	}
	
	Dictionary<int, List<GachaProbUnitModel>> ClassifyUnits(IList<GachaProbUnitModel> units)
	{
		Dictionary<int, List<GachaProbUnitModel>> groups = new Dictionary<int, List<GachaProbUnitModel>>();
		
		// rarityでgroup化
		for (int rarity = 1; rarity <= 7; rarity++)
		{
			List<GachaProbUnitModel> group = FilterAndSortUnits(units, rarity);
			if (0 < group.Count)
			{
				groups.Add(rarity, group);
			}
		}
		
		return groups;
	}
	
	/// <summary>
	/// Scans the whole input once for each rarity, so Setup makes seven passes.
	/// </summary>
	List<GachaProbUnitModel> FilterAndSortUnits(IList<GachaProbUnitModel> units, int rarity)
	{
		List<GachaProbUnitModel> filtered = new List<GachaProbUnitModel>();
		// rarityで絞り込み
		for (int i = 0; i < units.Count; i++)
		{
			GachaProbUnitModel unit = units[i];
			if (unit.Master.rarity == rarity)
			{
				filtered.Add(unit);
			}
		}
		// order
		filtered.Sort(ProbUnitComparer);
		return filtered;
	}
	
	// orderingcomparison
	int ProbUnitComparer(GachaProbUnitModel x, GachaProbUnitModel y)
	{
		// 属性
		if (x.Master.attr != y.Master.attr)
		{
			// Sorts by attribute ascending, then by seq descending: for seq 10 and 12 the result
			// is 2, so 12 comes first.
			return (int)x.Master.attr - (int)y.Master.attr;
		}
		// ID
		return y.Master.seq - x.Master.seq;
	}
}
