/*
 * Reports the end of a battle. Routine reads the game hash, battle id and battle result from
 * GamePlayManager at send time and posts them as finishFight with the awakening data when
 * available and the double-speed flag. The reply is read into WWWBattleResultModel.
 */
using System;
using UnityEngine;

public class WWWFinishFightOperation : WWWOperation
{
	public WWWFinishFightOperation()
	{
	}

	public override void Routine()
	{
		string hash = GamePlayManager.Instance.Hash;
		int buid = GamePlayManager.Instance.Buid;
		int rslt = (int)GamePlayManager.Instance.BattleResult;
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("hash", hash);
		formWithCUS.AddField("buid", buid);
		formWithCUS.AddField("rslt", rslt);
		// If SEND_ToString throws, the awakening field is left out and the request is still sent.
		try
		{
			string awakening = GamePlayManager.Instance.SEND_ToString();
			formWithCUS.AddField("awakening", awakening);
		}
		catch (Exception)
		{
		}
		formWithCUS.AddField("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);
		this.StartRequest("finishFight", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBattleResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBattleResultModel jsonData;
}
