/*
 * Sends an awakening request to preAwakeningEvolveUnit. It posts baseUid as base_muid, plus the
 * materialUids and materialJewels lists, each rendered as bracketed comma-separated text such as
 * [1,2]. SetParams must run before Routine, and GetVals returns the decoded result's vals.
 */
using UnityEngine;

public class WWWAwakenOperation : WWWOperation
{
	public WWWAwakenResultModel jsonData;

	private AwakenRequestParam parameters;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("base_muid", parameters.baseUid);
		form.AddField("material_muids", UnityUtility.MkString(parameters.materialUids, "[", ",", "]"));
		form.AddField("material_jewels", UnityUtility.MkString(parameters.materialJewels, "[", ",", "]"));
		base.StartRequest("preAwakeningEvolveUnit", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWAwakenResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(AwakenRequestParam parameters_)
	{
		parameters = parameters_;
	}
}
