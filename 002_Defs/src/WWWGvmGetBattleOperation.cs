/*
 * Fetches getGvmBattle for one guild by appending the gid stored by SetParams to the GetCUS()
 * path. For example, gid 42 gives GetCUS() + "/42". The parsed reply stays in jsonData.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGvmGetBattleOperation : WWWOperation
{
	public WWWGvmGetBattleResultModel jsonData;

	private long gid;

	public WWWGvmGetBattleOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getGvmBattle", this.GetCUS() + "/" + gid.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGvmGetBattleResultModel>(json, false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(long _gid)
	{
		gid = _gid;
	}
}
