/*
 * Resumes a guild battle. Build copies the resume hash, Routine posts it as battleGvmRes, and the
 * reply is read into the same WWWBattleGvmModel that battleGvm uses.
 */
using UnityEngine;

public class WWWBattleGvmResOperation : WWWOperation
{
	public WWWBattleGvmResOperation()
	{
	}

	public WWWOperation Build()
	{
		this.hash = GamePlayManager.Instance.ResumeHash;
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("hash", this.hash);
		this.StartRequest("battleGvmRes", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleGvmModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleGvmModel jsonData;

	private string hash;
}
