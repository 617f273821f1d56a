/*
 * Builds one attribute block inside a rarity table: a colored attribute label cell beside a
 * vertical list of unit rows. Setup colors and labels the block, then gets one row per unit,
 * reusing the template for the first and duplicating it for the rest. It stacks the rows downward
 * by each row's own height, then sizes both backgrounds and centers the label on the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaRatioAttrTableController : MonoBehaviour
{
	
	[SerializeField]
	private tk2dSlicedSprite attrBg;
	[SerializeField]
	private tk2dSlicedSprite bg;
	[SerializeField]
	private tk2dTextMesh attrLabel;
	[SerializeField]
	private GameObject ratioItemObj;
	
	private List<GachaRatioItemController> items = new List<GachaRatioItemController>();
	
	/// <summary>
	/// Indexed by attribute value; SetAttr reads it only for values 0 to 4, matching these five
	/// entries.
	/// </summary>
	private static readonly Color[] AttrBgColors =
	{
		new Color32(255, 126,  58, 255),
		new Color32( 58, 216, 255, 255),
		new Color32( 81, 214,  35, 255),
		new Color32(255, 253,  57, 255),
		new Color32(196, 113, 255, 255),
	};
	
	public void Setup(GameUtility.Attr attr, IList<GachaProbUnitModel> units)
	{
		SetAttr(attr);
		
		// items
		items.Clear();
		// The list was cleared just above, so GetHeight sums only the rows from this call.
		for (int i = 0; i < units.Count; i++)
		{
			GachaRatioItemController item = null;
			if (i == 0)
			{
				// existingものをUse
				item = ratioItemObj.GetComponent<GachaRatioItemController>();
			}
			else
			{
				// Duplicate
				item = GameObjectUtility.Duplicate<GachaRatioItemController>(ratioItemObj);
			}
			items.Add(item);
		}
		
		// 出現率itemsetting
		float currPosY = 0f;
		// A row's height is known only after its Setup, and the next row's position depends on it:
		// rows of 27 and 51 sit at 0 and -27.
		for (int i = 0; i < units.Count; i++)
		{
			GachaProbUnitModel unit = units[i];
			GachaRatioItemController item = items[i];
			// position
			item.transform.SetLocalPositionY(currPosY);
			// set
			item.Setup(unit);
			// 次itemposition
			currPosY -= item.GetHeight();
		}
		
		// 背景setting
		float height = GetHeight() + Defs.Gacha.TableLineWidth;
		// Backgrounds span the rows plus one line width; for rows of 27 and 51 this is 81, and the
		// label sits at -40.5 - 3 = -43.5.
		AdjustBg(height);
		// 属性labelposition
		attrLabel.transform.SetLocalPositionY(-height / 2f - Defs.Gacha.TableLineWidth);
	}
	
	public float GetHeight()
	{
		float height = 0f;
		for (int i = 0; i < items.Count; i++)
		{
			height += items[i].GetHeight();
		}
		return height;
	}
	
	void SetAttr(GameUtility.Attr attr)
	{
		int index = (int)attr;
		// An out-of-range attribute leaves the label text and background color as authored.
		if (index < 0 || 5 <= index)
		{
			return;
		}
		
		UnityUtility.SetText(attrLabel, GameUtility.GetAttrString(index));
		attrBg.color = AttrBgColors[index];
	}
	
	void AdjustBg(float height)
	{
		// Only the heights change; the widths keep their authored values.
		Vector2 dim = attrBg.dimensions;
		dim.y = height;
		attrBg.dimensions = dim;

		dim = bg.dimensions;
		dim.y = height;
		bg.dimensions = dim;
	}
}
