/*
 * Fetches one page of getGvmLog by appending gid and page to the GetCUS() path. page starts at 1,
 * so an operation built without SetParams asks for page 1 of guild 0.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class WWWGvmGetLogOperation : WWWOperation
{
	public WWWGvmGetLogResultModel jsonData;

	private long gid;
	private int  page = 1;

	public WWWGvmGetLogOperation()
	{
	}

	public override void Routine()
	{
		StringBuilder _sb = new StringBuilder();
		_sb.Append(this.GetCUS());
		_sb.Append("/");
		_sb.Append(gid);
		_sb.Append("/");
		_sb.Append(page);

		this.StartRequest("getGvmLog", _sb.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGvmGetLogResultModel>(json,false);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(long guildId, int _page)
	{
		// Both values go straight into the path with no checking.
		gid = guildId;
		page = _page;
	}
}
