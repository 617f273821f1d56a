/*
 * Fetches getGvmCont for a guild with a two-segment path of gid and type after GetCUS(). Both
 * default to 0, so without SetParams the path ends in /0/0.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class WWWGvmGetContOperation : WWWOperation
{
	public WWWGvmGetContResultModel jsonData;

	private long gid;
	private int type = 0;

	public WWWGvmGetContOperation()
	{
	}

	public override void Routine()
	{
		StringBuilder _sb = new StringBuilder();
		_sb.Append(this.GetCUS());
		_sb.Append("/");
		// For example, guildId 7 and type 2 give GetCUS() + "/7/2".
		_sb.Append(gid);
		_sb.Append("/");
		_sb.Append(type);


		this.StartRequest("getGvmCont", _sb.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGvmGetContResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(long guildId, int _type)
	{
		gid = guildId;
		type = _type;
	}
}
