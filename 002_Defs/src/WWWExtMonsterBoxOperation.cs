/*
 * Posts extMonsterBox with only the common CUS form fields and no extra parameters, and exposes
 * the decoded result's vals through GetVals.
 */
using UnityEngine;

public class WWWExtMonsterBoxOperation : WWWOperation
{
	public WWWExtMonsterBoxResultModel jsonData;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		StartRequest("extMonsterBox", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExtMonsterBoxResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
