/*
 * Requests getLeaderSkillData with only the session's CUS text, decodes the leader skill model,
 * and returns its vals from GetVals.
 */
using UnityEngine;

public class WWWLeaderSkillOperation : WWWOperation
{
	public WWWLeaderSkillModel jsonData;

	public override void Routine()
	{
		StartRequest("getLeaderSkillData", GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWLeaderSkillModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
