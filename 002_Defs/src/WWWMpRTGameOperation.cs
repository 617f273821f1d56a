/*
 * Polls battle status with the player's stamp and ticker data, yell string, HP percentage and
 * unshifted area index; isMpRT returns true.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class WWWMpRTGameOperation : WWWOperationMp
{
	public WWWMpRTGameResponse jsonData;

	public override bool isMpRT() { return true; }

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();
		// With no Me entry, stamp and tickers are sent as empty JSON arrays, so both fields are
		// present either way.
		if (MpManager.Instance.Me == null)
		{
			w.AddField("stamp", "[]");
			w.AddField("tickers", "[]");
		}
		else
		{
			w.AddField("stamp", MpManager.Instance.Me.stampJson);
			w.AddField("tickers", MpManager.Instance.Me.tickerJson);
		}
		w.AddField("yell", GamePlayManager.Instance.yellString);
		w.AddField("hp_per", GamePlayManager.Instance.MpPlayersHpPer);
		w.AddField("area", GamePlayManager.Instance.AreaIndex);
		StartRequest("mpBattleStatus", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRTGameResponse>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
