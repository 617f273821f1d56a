using UnityEngine;

/// <summary>
/// Shows a floor's remaining limit text. Daily limits and all other limitation types use different
/// formats, both filled with the total and the remaining count. SetupNone shows the unlimited text
/// instead.
/// </summary>
public class LimitedConditionController : MonoBehaviour
{
	[SerializeField]
	private tk2dSprite limitTitleSprite;

	[SerializeField]
	private tk2dTextMesh limitCountLabel;

	public void Setup(Defs.FloorLimitationType limitationType, int limitTotal, int limitLeft)
	{
		UnityUtility.SetText(limitCountLabel, (limitationType != Defs.FloorLimitationType.Daily) ? string.Format(StringUtility.Menu.Parts.LimitedCondition.LimitedPeriodCount, limitTotal, limitLeft) : string.Format(StringUtility.Menu.Parts.LimitedCondition.LimitedDailyCount, limitTotal, limitLeft));
	}

	public void SetupNone()
	{
		UnityUtility.SetText(limitCountLabel, StringUtility.Menu.Parts.LimitedCondition.Unlimited);
	}
}
