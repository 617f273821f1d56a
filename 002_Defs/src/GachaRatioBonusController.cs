/*
 * Fills one bonus line in a probability row with one of four contents: nothing, a limited tag, a
 * level bonus or a skill-level bonus. Every variant hides the icon. The level variants put a
 * joining phrase in front when additive is true, and show the max-level text instead of the number
 * when lvMax is set.
 */
using UnityEngine;
using System.Text;

public class GachaRatioBonusController : MonoBehaviour
{
	
	[SerializeField]
	private UIShadowTextController label;
	[SerializeField]
	private tk2dSprite icon;
	
	public void SetupNone()
	{
		// Also hides the label; the other variants leave the label's active state as it is.
		label.gameObject.SetActive(false);
		icon.gameObject.SetActive(false);
	}
	
	public void SetupLimited()
	{
		UnityUtility.SetText(label, StringUtility.Menu.Gacha.RatioTableBonusLimited);
		icon.gameObject.SetActive(false);
	}
	
	public void SetupLevel(int lv, bool lvMax, bool additive)
	{
		// The joining phrase goes first, so the level text follows it in the same label.
		StringBuilder sb = new StringBuilder();
		if (additive)
		{
			sb.Append(StringUtility.Menu.Gacha.RatioTableBonusAnd);
		}
		if (lvMax)
		{
			sb.AppendFormat(StringUtility.Menu.Gacha.RatioTableBonusLevel, StringUtility.NUMBER_MAX);
		}
		else
		{
			sb.AppendFormat(StringUtility.Menu.Gacha.RatioTableBonusLevel, lv);
		}
		UnityUtility.SetText(label, sb.ToString());
		icon.gameObject.SetActive(false);
	}
	
	public void SetupSkillLevel(int lv, bool lvMax, bool additive)
	{
		StringBuilder sb = new StringBuilder();
		if (additive)
		{
			sb.Append(StringUtility.Menu.Gacha.RatioTableBonusAnd);
		}
		if (lvMax)
		{
			sb.AppendFormat(StringUtility.Menu.Gacha.RatioTableBonusSkillLevel, StringUtility.NUMBER_MAX);
		}
		else
		{
			sb.AppendFormat(StringUtility.Menu.Gacha.RatioTableBonusSkillLevel, lv);
		}
		UnityUtility.SetText(label, sb.ToString());
		icon.gameObject.SetActive(false);
	}
}
