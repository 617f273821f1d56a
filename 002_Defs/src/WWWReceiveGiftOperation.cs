/*
 * Posts receiveGift with the integer type stored by SetParams, then decodes the gift result, whose
 * vals GetVals returns. type is 0 if SetParams was never called.
 */
using UnityEngine;

public class WWWReceiveGiftOperation : WWWSessionOperation
{
	private int type;

	public WWWReceiveGiftResultModel jsonData;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("type", type);
		base.StartRequest("receiveGift", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWReceiveGiftResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(int _type)
	{
		type = _type;
	}
}
