/*
 * Posts signed_data and signature from PurchaseMstoneRequestParams to one of two endpoints and
 * decodes the result. GetParams returns the same parameter object, so callers can read it
 * afterwards.
 */
using UnityEngine;

public class WWWPurchaseMstoneOperation : WWWOperation
{
	public WWWPurchaseMstoneResultModel jsonData;

	private PurchaseMstoneRequestParams parameters;

	public override void Routine()
	{
		string apiName = null;
		// forPointExchange selects adrReceivePlayReward; otherwise the request goes to
		// adrPurchaseMstone. Both endpoints receive the same form fields.
		if (parameters.forPointExchange)
		{
			apiName = "adrReceivePlayReward";
		}
		else
		{
			apiName = "adrPurchaseMstone";
		}
		WWWForm form = base.GetFormWithCUS();
		form.AddField("signed_data", parameters.signed_data);
		form.AddField("signature", parameters.signature);
		base.StartRequest(apiName, form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWPurchaseMstoneResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public PurchaseMstoneRequestParams GetParams()
	{
		return parameters;
	}

	public void SetParams(PurchaseMstoneRequestParams _parameters)
	{
		parameters = _parameters;
	}
}
