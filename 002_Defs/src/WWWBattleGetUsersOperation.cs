/*
 * Requests the battle user list with only the CUS path, reads the reply into
 * WWWBattleGetUsersResultModel, and GetVals returns its vals.
 */
using UnityEngine;

public class WWWBattleGetUsersOperation : WWWOperation
{
	public WWWBattleGetUsersOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getBattleUsers", base.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleGetUsersResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleGetUsersResultModel jsonData;
}
