/*
 * Requests one page of the battle ranking. SetParams stores the page, Routine appends it to the
 * CUS path, and Decode makes sure vals and its ranking array exist before returning the reply
 * code.
 */
using UnityEngine;

public class WWWBattleGetRankingOperation : WWWOperation
{
	public WWWBattleGetRankingOperation()
	{
	}

	public override void Routine()
	{
		// SetParams must run first; otherwise page stays 0.
		this.StartRequest("getBattleRanking", base.GetCUS() + "/" + UnityUtility.NumString(this.page));
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleGetRankingResultModel>(json, false);
		if (this.jsonData.vals == null)
		{
			this.jsonData.vals = new BattleGetRankingResultModel();
		}
		// When the reply has no ranking, an empty array with fixed paging values is put in its
		// place, so readers of vals never see a null ranking.
		if (this.jsonData.vals.ranking == null)
		{
			this.jsonData.vals.ranking = new RankingUserModel[0];
			this.jsonData.vals.per = 1;
			this.jsonData.vals.total = 2;
			this.jsonData.vals.sPage = 1;
		}
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void SetParams(int _page)
	{
		this.page = _page;
	}

	public WWWBattleGetRankingResultModel jsonData;

	private int page;
}
