/*
 * Reward notice with a title, an explanation, a submit label and one or more reward slots. Each
 * Setup overload sets the title and button text at once but only stores the explanation. Start
 * writes that explanation and grows the UIElasticController by its height, so Setup has to run
 * after Awake and before Start. The single-item overload fills the slot on rewardObject. The
 * market and purchase-bonus overloads reuse that slot for the first entry and clone it for the
 * rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardDialogController : UIDialogViewController
{
	[SerializeField]
	private GameObject titleLabelObj;

	private UIShadowTextController titleLabel;

	[SerializeField]
	private GameObject explainLabelObj;

	private tk2dTextMesh explainLabel;

	[SerializeField]
	private GameObject submitLabelObject;

	private tk2dTextMesh submitLabel;

	[SerializeField]
	private GameObject rewardObject;

	private RewardSlotItemController rewardItem;

	private UIElasticController elasticCtr;

	/// <summary>
	/// Stored by Setup and applied in Start, where its measured height also resizes the dialog.
	/// </summary>
	private string explain;

	public void Setup(GameUtility.RewardType type, int id, string gachaAssetId, int count, int slv, List<BadgeModel> badges, string title, string explain_, string button)
	{
		SetTitleText(title);
		explain = explain_;
		SetButtonText(button);
		rewardItem.SetupWithGachaAssetId(type, id, gachaAssetId, count, slv, badges);
	}

	public void Setup(MarketItemModel model, string title, string explain_, string button)
	{
		SetTitleText(title);
		explain = explain_;
		SetButtonText(button);
		// An empty contents array adds no slots and leaves the rewardObject slot unchanged.
		int itemCount = model.daily.contents.Length;
		float width = 135f;
		float height = 135f;
		Vector3 localPosition = rewardObject.transform.localPosition;
		for (int i = 0; i < itemCount; i++)
		{
			GameObject slotObject = null;
			if (i == 0)
			{
				slotObject = rewardObject;
			}
			else
			{
				// Entries after the first are clones of rewardObject placed under the same parent.
				// localScale is reset to one after reparenting.
				slotObject = UnityEngine.Object.Instantiate(rewardObject);
				slotObject.transform.parent = rewardObject.transform.parent;
				slotObject.transform.localScale = Vector3.one;
			}
			// Every slot is placed from rewardObject's original position, the index, the total
			// count and a 135 by 135 cell.
			slotObject.transform.localPosition = MenuUtility.GetUpperCenterLayoutPosition(i, itemCount, localPosition, itemCount, width, height);
			RewardSlotItemController rewardSlot = slotObject.GetComponent<RewardSlotItemController>();
			MarketItemContentModel marketItemContentModel = model.daily.contents[i];
			// Content with no unit passes id 0, skill level 0 and no badges.
			if (marketItemContentModel.unit != null)
			{
				rewardSlot.Setup(marketItemContentModel.RewardType, marketItemContentModel.unit.mid, marketItemContentModel.cnt, marketItemContentModel.unit.monSlv, marketItemContentModel.unit.badges);
			}
			else
			{
				rewardSlot.Setup(marketItemContentModel.RewardType, 0, marketItemContentModel.cnt, 0, null);
			}
		}
	}

	public void Setup(PurchaseBonusData[] model, string title, string explain_, string button)
	{
		SetTitleText(title);
		explain = explain_;
		SetButtonText(button);
		int itemCount = model.Length;
		float width = 135f;
		float height = 135f;
		Vector3 localPosition = rewardObject.transform.localPosition;
		for (int i = 0; i < itemCount; i++)
		{
			GameObject slotObject = null;
			if (i == 0)
			{
				slotObject = rewardObject;
			}
			else
			{
				slotObject = UnityEngine.Object.Instantiate(rewardObject);
				slotObject.transform.parent = rewardObject.transform.parent;
				slotObject.transform.localScale = Vector3.one;
			}
			slotObject.transform.localPosition = MenuUtility.GetUpperCenterLayoutPosition(i, itemCount, localPosition, itemCount, width, height);
			RewardSlotItemController rewardSlot = slotObject.GetComponent<RewardSlotItemController>();
			PurchaseBonusData purchaseBonusData = model[i];
			// Only monster bonuses pass an id, skill level and badges; other bonuses pass 0, 0 and
			// null.
			if (purchaseBonusData.isMonster)
			{
				rewardSlot.Setup(purchaseBonusData.RewardType, purchaseBonusData.id, purchaseBonusData.cnt, purchaseBonusData.monSlv, purchaseBonusData.badges);
			}
			else
			{
				rewardSlot.Setup(purchaseBonusData.RewardType, 0, purchaseBonusData.cnt, 0, null);
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		SetExplainText(explain);
		// Abs keeps the added height non-negative whatever the sign of the y extent. The height is
		// measured after SetExplainText, so it reflects the new text.
		elasticCtr.AddY(Mathf.Abs(explainLabel.GetCustomMeshDimensionsForString(explainLabel.text).y));
	}

	private void Awake()
	{
		titleLabel = titleLabelObj.GetComponent<UIShadowTextController>();
		explainLabel = explainLabelObj.GetComponent<tk2dTextMesh>();
		submitLabel = submitLabelObject.GetComponent<tk2dTextMesh>();
		rewardItem = rewardObject.GetComponent<RewardSlotItemController>();
		elasticCtr = GetComponent<UIElasticController>();
	}

	private void SetTitleText(string title)
	{
		titleLabel.Text = title;
	}

	private void SetExplainText(string explain)
	{
		explainLabel.text = explain;
		explainLabel.Commit();
	}

	private void SetButtonText(string button)
	{
		submitLabel.text = button;
		submitLabel.Commit();
	}
}
