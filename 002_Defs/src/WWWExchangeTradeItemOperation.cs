/*
 * Posts an exchangeShopItem request for item iid under eid, with the shop kind chosen through
 * SetParams. GetVals returns the decoded vals.
 */
using UnityEngine;

public class WWWExchangeTradeItemOperation : WWWOperation
{
	public WWWExchangeTradeItemResultModel jsonData;

	private bool isDungeon;

	private int eid;

	private int iid;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		// stype is 0 when isDungeon is true and 1 otherwise; getShopList uses the same mapping for
		// its type field.
		form.AddField("stype", isDungeon ? 0 : 1);
		form.AddField("eid", eid);
		form.AddField("iid", iid);
		base.StartRequest("exchangeShopItem", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExchangeTradeItemResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(bool _isDungeon, int _eid, int _iid)
	{
		isDungeon = _isDungeon;
		eid = _eid;
		iid = _iid;
	}
}
