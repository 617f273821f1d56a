/*
 * Polls map status, sending the map path, netmode and Me's messages, stamps and tickers; isMpRT
 * returns true.
 */
using UnityEngine;

public class WWWMpRTMenuOperation : WWWOperationMp
{
	public WWWMpRTMenuResponse jsonData;

	public override bool isMpRT() { return true; }

	public override void Routine()
	{
		WWWForm w = GetFormWithCUS();
		w.AddField("map_path_id", GameManager.Instance.MapPathId);
		// netmode is 1 when MpRate is set and 2 otherwise; Me must be non-null here, because its
		// fields are read directly.
		w.AddField("netmode", GameManager.Instance.MpRate ? 1 : 2);
		w.AddField("messages", MpManager.Instance.Me.msgJson);
		w.AddField("stamp", MpManager.Instance.Me.stampJson);
		w.AddField("tickers", MpManager.Instance.Me.tickerJson);
		StartRequest("mpMapStatus", w);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWMpRTMenuResponse>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
