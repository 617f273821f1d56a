/*
 * Posts the bare CUS form to receiveLoginBonusStaminaRecover. Decode keeps the parsed reply, whose
 * vals GetVals returns.
 */
using UnityEngine;

public class WWWReceiveLoginBonusStaminaRecoverOperation : WWWOperation
{
	public WWWLoginBonusStaminaRecoverModel jsonData;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		base.StartRequest("receiveLoginBonusStaminaRecover", formWithCUS);
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWLoginBonusStaminaRecoverModel>(json, false);
		return this.jsonData.code;
	}
}
