/*
 * Requests getSkillData with only the session's CUS text and decodes the whole skill model, unlike
 * getLargeSkillData, which sends an id list.
 */
using UnityEngine;

public class WWWSkillOperation : WWWOperation
{
	public WWWSkillModel jsonData;

	public override void Routine()
	{
		StartRequest("getSkillData", GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWSkillModel>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
