/*
 * Shows a gacha mission banner with the draws remaining, the first reward, a count of extra
 * rewards and an end time, and forwards taps to its owner. Setup stores the callbacks before the
 * null check, so taps still reach the owner when gachaMission is null, and the labels are then
 * left unchanged.
 */
using System;
using UnityEngine;

public class GachaMissionBannerController : MonoBehaviour
{
	[SerializeField] tk2dUIButton		button			= null;
	[SerializeField] RewardSlotItemController	bonusItem		= null;
	[SerializeField] GameObject			plusItemRoot	= null;
	[SerializeField] tk2dTextMesh		plusItemLabel	= null;
    [SerializeField] UIShadowTextController remainCountLabel = null;
	[SerializeField] tk2dTextMesh		timeLimitLabel	= null;

	CutinController cutin						= null;
	System.Action<UnitModel> whenUnitDetail		= null;
	System.Action onButtonDown					= null;

	public CutinController Cutin						{ get { return this.cutin; } }

	public void Setup(GachaMission gachaMission, int gachaCount, DateTime endAt,
							System.Action<UnitModel> _whenUnitDetail, System.Action _onButtonDown)
	{
		whenUnitDetail = _whenUnitDetail;
		onButtonDown = _onButtonDown;
        if ( gachaMission == null ) {
            return;
        }
        // Remaining draws are times minus gachaCount; for example, 10 and 3 give 7.
        UnityUtility.SetText(this.remainCountLabel, (gachaMission.times - gachaCount).ToString());
		// Requires at least one reward entry.
		AdminDetailPresentData reward = gachaMission.reward[0];

		this.bonusItem.SetupWithPresent(reward);
		int rewardCount = gachaMission.GetRewardCount();
		// With 3 rewards, the plus label shows 2, counting the rewards after the first.
		if (1 < rewardCount) {
			this.plusItemRoot.SetActive(true);
			UnityUtility.SetText(this.plusItemLabel, (rewardCount - 1).ToString());
		} else {
			this.plusItemRoot.SetActive(false);
		}

		UnityUtility.SetText(this.timeLimitLabel, string.Format(StringUtility.Menu.Gacha.MissionEndTimeFormat, StringUtility.Menu.Gacha.GetDateTime(endAt)));
	}

	private void Awake()
	{
		this.cutin = this.GetComponent<CutinController>();
	}

	// ボタン押下
	private void RecievedCellMessage(GameObject obj)
	{
        Ext.ActionUtility.SafeInvoke(this.onButtonDown);
	}

	// ロングボタン押下
	private void RecievedCellLongMessage(GameObject obj)
	{
		UnitCellController cell = obj.GetComponent<UnitCellController>();
		// A long press opens details only when the pressed object carries a UnitCellController
		// with a unit and a detail callback has been set.
		if (cell == null || cell.unitModel == null || this.whenUnitDetail == null) { return; }

		this.whenUnitDetail(cell.unitModel);
	}

	private void TriggerGachaMission(int arg)
	{
        Ext.ActionUtility.SafeInvoke(this.onButtonDown);
	}
}
