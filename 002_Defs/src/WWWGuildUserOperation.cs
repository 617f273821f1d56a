/*
 * Fetches getUserGuild with the GetCUS() string alone as the path, and keeps the reply in jsonData
 * for GetVals.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGuildUserOperation : WWWOperation
{
	public WWWGuildUserResultModel jsonData;

	public WWWGuildUserOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getUserGuild", this.GetCUS());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildUserResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
