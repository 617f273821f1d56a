/*
 * Requests getShopList for one shop kind: type is 0 when SetParams received true and 1 otherwise,
 * matching exchangeShopItem's stype. Decode stores the typed list result, and GetVals returns its
 * vals.
 */
using UnityEngine;

public class WWWGetTradeListOperation : WWWOperation
{
	public WWWTradeGetListResultModel jsonData;

	private bool isDungeonList;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("type", isDungeonList ? 0 : 1);
		base.StartRequest("getShopList", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWTradeGetListResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(bool _isDungeonList)
	{
		isDungeonList = _isDungeonList;
	}
}
