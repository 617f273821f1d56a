/*
 * Fetches one page of getGuildRanking by appending the guild id and page to the GetCUS() path.
 * Decode then normalizes the reply so that vals and its ranking array are never null afterwards.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class WWWGuildGetRankingOperation : WWWOperation
{
	public WWWGuildGetRankingResultModel jsonData;

	private GuildGetRankingRequestParams parameters;

	public WWWGuildGetRankingOperation()
	{
	}

	public override void Routine()
	{
		// For example, guildId 12 and page 3 give GetCUS() + "/12/3".
		StringBuilder _sb = new StringBuilder(this.GetCUS());
		_sb.Append ("/");
		_sb.Append (parameters.guildId);
		_sb.Append ("/");
		_sb.Append (parameters.page);

		this.StartRequest("getGuildRanking", _sb.ToString());
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGuildGetRankingResultModel>(json, false);

		if(this.jsonData.vals == null)
		{
			this.jsonData.vals = new GuildGetRankingResultModel();
		}
		
		// A missing ranking array is replaced by an empty one along with fixed per, total and
		// sPage values. These overwrite whatever paging numbers the reply carried.
		if(this.jsonData.vals.ranking == null)
		{
			this.jsonData.vals.ranking = new GuildRankingListModel[0];
			this.jsonData.vals.per     = 1;
			this.jsonData.vals.total   = 2;
			this.jsonData.vals.sPage   = 1;
		}

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(GuildGetRankingRequestParams _parameters)
	{
		parameters = _parameters;
	}
}
