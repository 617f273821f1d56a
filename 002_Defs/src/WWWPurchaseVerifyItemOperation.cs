/*
 * Posts verifyPurchaseItem with the product id stored as key and the OS type; key stays empty
 * until SetParams runs. Only the status code is decoded, and GetVals returns default.
 */
using UnityEngine;

public class WWWPurchaseVerifyItemOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	private string key = string.Empty;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("key", key);
		form.AddField("os", GetOtype());
		base.StartRequest("verifyPurchaseItem", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return default(T);
	}

	public void SetParams(string productId)
	{
		key = productId;
	}
}
