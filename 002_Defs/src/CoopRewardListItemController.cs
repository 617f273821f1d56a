/*
 * Fills one row of the co-op reward list from a reward master entry: the point threshold as title,
 * the reward's name and count, and a received or not-achieved marker based on the player's CP.
 * Setup stores a callback that RecievedCellLongMessage calls with a unit cell's model, and Receive
 * switches the row to the received state.
 */
using UnityEngine;
using System;
using Ext;

/// <summary>
/// コープの報酬アイテムのリストの要素
/// </summary>
public class CoopRewardListItemController : MonoBehaviour
{
	[SerializeField]
	private UIShadowTextController titleLabel;
	[SerializeField]
	private UIShadowTextController rewardTitle;
	[SerializeField]
	private UIShadowTextController rewardNum;
	[SerializeField]
	private RewardSlotItemController rewardItem;
	[SerializeField]
	private GameObject receivedObj;
	[SerializeField]
	private GameObject receivedIconObj;
	[SerializeField]
	private GameObject notAchievedObj;
	
	/// <summary>
	/// Null when no reward slot is assigned; otherwise the slot's reward unit.
	/// </summary>
	public UnitModel unitMasterModel {
		get {
			if (this.rewardItem == null) {
				return null;
			}
			return this.rewardItem.RewardUnit;
		}
	}
	
	private Action<UnitModel> whenUnitDetail;

	/// <summary>
	/// 報酬マスタのモデルで初期設定を行う
	/// </summary>
	public void Setup(MpEventMapMasterRewardModel model, int ownedCp, Action<UnitModel> _whenUnitDetail)
	{
		this.titleLabel.Text = string.Format(StringUtility.Menu.Coop.RewardListItemTitle, model.point);

		this.rewardItem.Setup(model.content);
		if (model.content.isMonster) {	// ユニットならマスターから名前を生成
			UnitMasterModel unitMasterModel = MasterManager.Instance.GetUnit(model.content.id);
			this.rewardTitle.Text = UnitUtility.GetName(unitMasterModel);
			this.rewardNum.Text = "";
		} else { 						// ユニット以外ならAPIから持ってきていた名前(レアリティ対応)
			this.rewardTitle.Text = GameUtility.GetRewardItemName(model.content.RewardType);
			this.rewardNum.Text = GameUtility.GetRewardItemNumber(model.content.RewardType, model.content.cnt);
		}
		
		// A row counts as reached when owned CP is at least the threshold. With point 500, an
		// owned CP of 499 is not achieved and 500 is.
		if (ownedCp < model.point) { // 未達成
			this.receivedObj.SetActive(false);
			this.receivedIconObj.SetActive(false);
			this.notAchievedObj.SetActive(true);
		} else { // 達成
			this.receivedObj.SetActive(true);
			this.receivedIconObj.SetActive(true);
			this.notAchievedObj.SetActive(false);
		}

		this.whenUnitDetail = _whenUnitDetail;
	}
	
	public void Receive()
	{
		this.receivedObj.SetActive(true);
		this.receivedIconObj.SetActive(true);
		this.notAchievedObj.SetActive (false);
	}
	//--------------------------------------------------------------------------------

	private void RecievedCellLongMessage(GameObject obj)
	{
		// Does nothing when Setup got no callback, or when the object has no UnitCellController or
		// that controller has no unit model.
		if (whenUnitDetail == null) {
			return;
		}
		UnitCellController ctrl = obj.GetComponent<UnitCellController>();
		if (ctrl != null && ctrl.unitModel != null) {
			whenUnitDetail.Invoke(ctrl.unitModel);
		}
	}
}
