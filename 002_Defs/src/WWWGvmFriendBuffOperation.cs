/*
 * Fetches getGvmBuff with the GetCUS() string as the path, and reads the reply as a friend buff
 * model.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWGvmFriendBuffOperation : WWWOperation
{
	public WWWFriendBuffModel jsonData;

	public WWWGvmFriendBuffOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getGvmBuff", this.GetCUS());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWFriendBuffModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
