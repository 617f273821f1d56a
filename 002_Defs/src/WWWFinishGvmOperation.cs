/*
 * Reports the end of a Gvm run to finishGvm. Routine gathers the hash, guild id, turn count,
 * battle result, encoded damage, stun, awakening string and a speed flag from the game managers
 * into one form. Decode stores the reply.
 */
using System.Collections.Generic;

public class WWWFinishGvmOperation : WWWOperation
{
	public WWWGvmResultModel jsonData;

	public WWWFinishGvmOperation()
	{
	}

	public override void Routine()
	{
		UnityEngine.WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("hash", GamePlayManager.Instance.Hash);
		_form.AddField ("gid", GuildManager.Instance.GuildId.ToString());
		_form.AddField ("turn", this.GetTurn());
		_form.AddField ("rslt", (int)GamePlayManager.Instance.BattleResult);
		_form.AddField ("atk", GamePlayManager.Instance.GvmEncodeDamage.ToString());
		_form.AddField ("stun", GamePlayManager.Instance.GvmStun);
		// Any exception from SEND_ToString is swallowed, so the request still goes out, just
		// without the awakening field.
		try {
			string ss = GamePlayManager.Instance.SEND_ToString ();
			_form.AddField ("awakening", ss);
		} catch (System.Exception) {
		}
		_form.AddField ("x2", GamePlayManager.Instance.ResumeIsOptBtlSpeed ? 1 : 0);

		this.StartRequest("finishGvm", _form);
	}

	private int GetTurn()
	{
		List<int> playerBatonList = GamePlayManager.Instance.TurnCounts;

		// Only the first entry of TurnCounts is sent. An empty list throws here.
		int playerTurn = playerBatonList[0];

		return playerTurn;
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGvmResultModel>(json,false);

		return this.jsonData.code;
	}
	
	public override T GetVals<T>()
	{
		// Returns null instead of throwing when jsonData was never set.
		return (jsonData == null) ? null : jsonData.vals as T;
	}
}
