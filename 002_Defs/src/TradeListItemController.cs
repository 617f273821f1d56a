/*
 * Fills one trade-list row from a TradeItemModel and keeps a callback for opening unit details.
 * Setup draws the reward icon, title, description and capped price. It then decides from the
 * remaining count whether the trade button is live, and masks the row when it is not tradeable. A
 * long press passes the icon's reward unit to that callback. Whenever a model is set, only type 2
 * rewards yield a unit.
 */
using System;
using UnityEngine;

public class TradeListItemController : CommonTradeListItemController
{
	private static readonly string TAG = "TradeListItemController";

	private static readonly Color COLOR_TRADE_ENABLE	= new Color(35f  / 255f, 144f / 255f, 29f  / 255f);
	private static readonly Color COLOR_TRADE_DISABLE	= new Color(179f / 255f, 159f / 255f, 120f / 255f);

	UIShadowTextController itemTitle = null;

	[SerializeField]
	private GameObject				itemExplainObj;
	private UIShadowTextController	itemExplain		= null;

	RewardSlotItemController itemIcon				= null;

	private Action<UnitModel> whenUnitDetail		= null;

	private UnitModel unitModel	{
		get
		{
			// A set model of any type other than 2 gives null. With no model set, the icon's
			// reward unit is still returned.
			if((model != null ) && (model.type != 2)) { return null; }
			if(itemIcon == null) return null;
			return itemIcon.RewardUnit;
		}
	}

	public override void Awake()
	{
		base.Awake();

		itemTitle		= itemTitleObj.GetComponent<UIShadowTextController>();
		itemExplain		= itemExplainObj.GetComponent<UIShadowTextController>();

		itemIcon = itemIconObj.GetComponent<RewardSlotItemController>();
	}

	public void Setup(TradeItemModel _model, Action<UnitModel> _whenUnitDetail)
	{
		model = _model;
		whenUnitDetail = _whenUnitDetail;

		if(model.type == 2)
		{
			AddUnitModel unitModel = model.unit;
			// Type 2 entries are monsters built from the unit data. Every other type casts item.id
			// directly to a RewardType and passes zero or null for the unit fields.
			itemIcon.Setup(GameUtility.RewardType.Monster, unitModel.mid, model.number, unitModel.monSlv, unitModel.badges, unitModel.monLv, unitModel.sub1Attr, unitModel.sub2Attr);
		}
		else
		{
			itemIcon.Setup((GameUtility.RewardType)model.item.id, 0, model.number, 0, null, 0, 0, 0);
		}

		UnityUtility.SetText(itemTitle, model.name);
		UnityUtility.SetText(itemExplain, model.comment);

		UnityUtility.SetText(price, MenuUtility.Commalize(Math.Min(model.resource, GameUtility.SCOIN_COUNT_MAX)));
		// The scale is chosen from the uncapped resource: 99,999,999 gets 1.2, while 100,000,000
		// and above gets 1.1.
		if (model.resource < 100000000)
		{
			price.scale = new Vector3(1.2f, 1.2f, 1f);
		}
		else
		{
			price.scale = new Vector3(1.1f, 1.1f, 1f);
		}
		price.Commit();

		bool isInfinity = !model.IsLimited;
		int remainCount = model.RemainCount;

		if (isInfinity || 0 < remainCount)
		{ // 交換可能の場合
			this.buttonBg.color = COLOR_TRADE_ENABLE;

			UnityUtility.Active(buttonObj);
			// The model's own flag still decides, so a row with uses left can remain untradeable.
			IsTradeable = model.IsTradeable;
			UnityUtility.Deactive(statusIconObj);

			if (isInfinity)
			{
				UnityUtility.Deactive(remainObj);
			}
			else
			{
				UnityUtility.Active(remainObj);
				UnityUtility.SetText(remain, string.Format("{0}{1}", StringUtility.Menu.Tops.Trade.REMAIN, remainCount));

			}
		}
		else
		{ // 回数超過の場合
			this.buttonBg.color = COLOR_TRADE_DISABLE;

			UnityUtility.Deactive(buttonObj);
			UnityUtility.Active(statusIconObj);
			UnityUtility.Deactive(remainObj);

			//ロック
			this.IsTradeable = false;
		}

		// Comes after both branches so the mask matches the final IsTradeable, including the
		// forced false when no uses remain.
		if(maskObj != null)
		{
			UnityUtility.Active(maskObj, !IsTradeable);
		}

	}

	private void RecievedCellLongMessage(GameObject obj)
	{
		// A long press does nothing while the icon object is hidden or when no callback was passed
		// to Setup.
		if (itemIconObj == null || !itemIconObj.activeSelf) return;
		if (whenUnitDetail == null) return;
		if(unitModel != null) { whenUnitDetail(unitModel); }
	}
}
