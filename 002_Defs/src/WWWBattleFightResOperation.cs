/*
 * Resumes a battle. Build copies the battle id and resume hash from GamePlayManager, Routine posts
 * them as battleFightRes, and the reply is read into the same WWWBattleFightModel that battleFight
 * uses.
 */
using UnityEngine;

public class WWWBattleFightResOperation : WWWOperation
{
	public WWWBattleFightResOperation()
	{
	}

	public WWWOperation Build()
	{
		this.buid = GamePlayManager.Instance.Buid;
		this.hash = GamePlayManager.Instance.ResumeHash;
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("buid", this.buid);
		formWithCUS.AddField("hash", this.hash);
		this.StartRequest("battleFightRes", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleFightModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleFightModel jsonData;

	private int buid;

	private string hash;
}
