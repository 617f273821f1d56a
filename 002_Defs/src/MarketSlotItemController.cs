using UnityEngine;


/// <summary>
/// Wraps a reward slot on the same object for a shop item. A plain item shows its count in the
/// slot. A continuous item shows a daily bonus amount and a day count in a separate panel instead,
/// on a different background. Awake caches the labels, background sprite and sibling slot, so it
/// must run before Setup.
/// </summary>
[RequireComponent(typeof(RewardSlotItemController))]
public class MarketSlotItemController : MonoBehaviour
{
	[SerializeField]
	private GameObject itemBgObj;

	private tk2dSprite itemBgSprite;

	[SerializeField]
	private GameObject continuousRoot;

	[SerializeField]
	private GameObject dailyCountLabelObj;

	private tk2dTextMesh dailyCountLabel;

	[SerializeField]
	private GameObject daysLabelObj;

	private tk2dTextMesh daysLabel;

	private RewardSlotItemController rewardSlot;

	private void Awake()
	{
		itemBgSprite = itemBgObj.GetComponent<tk2dSprite>();
		dailyCountLabel = dailyCountLabelObj.GetComponent<tk2dTextMesh>();
		daysLabel = daysLabelObj.GetComponent<tk2dTextMesh>();
		rewardSlot = GetComponent<RewardSlotItemController>();
	}

	public void Setup(MarketItemContentModel contentModel, bool continuous, int bonusDays)
	{
		AddUnitModel unit = contentModel.unit;
		int shownCount = contentModel.cnt;
		if (continuous)
		{
			continuousRoot.SetActive(true);
			// The daily amount comes from the content's type and count through
			// GameUtility.GetRewardCount. Amounts of 100 or more use the second format string.
			int rewardCount = GameUtility.GetRewardCount(contentModel.type, shownCount);
			UnityUtility.SetText(dailyCountLabel, string.Format((rewardCount >= 100) ? StringUtility.Menu.Shop.DailyBonusCount2 : StringUtility.Menu.Shop.DailyBonusCount, rewardCount));
			UnityUtility.SetText(daysLabel, string.Format(StringUtility.Menu.Shop.DailyBonusDays, bonusDays));
			itemBgSprite.SetSprite("msp_base02");
			// A continuous item already shows its amount in the panel, so the slot gets a count of
			// 0.
			shownCount = 0;
		}
		else
		{
			continuousRoot.SetActive(false);
			itemBgSprite.SetSprite("mbh_base02");
		}
		if (unit != null)
		{
			// Unit rewards also pass the unit's id, level values, badges and sub attributes so the
			// slot can draw the unit. Other rewards pass only type and count.
			rewardSlot.Setup(contentModel.RewardType, unit.mid, shownCount, unit.monSlv, unit.badges, unit.monLv, unit.sub1Attr, unit.sub2Attr);
		}
		else
		{
			rewardSlot.Setup(contentModel.RewardType, 0, shownCount, 0, null);
		}
	}
}
