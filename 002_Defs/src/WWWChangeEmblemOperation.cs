/*
 * Sends six emblem values to changeEmblem. Setup packs them in order into a six-slot array,
 * Routine sends them as one list field, and Decode reports the server code.
 */
using UnityEngine;

public class WWWChangeEmblemOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	private int[] embs;

	public void Setup(int emb1, int emb2, int emb3, int emb4, int emb5, int emb6)
	{
		this.embs = new int[6];
		this.embs[0] = emb1;
		this.embs[1] = emb2;
		this.embs[2] = emb3;
		this.embs[3] = emb4;
		this.embs[4] = emb5;
		this.embs[5] = emb6;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// Slot order follows the Setup arguments: emb1 is first in the list and emb6 is last.
		formWithCUS.AddField("embs", UnityUtility.MkString<int>(this.embs, "[", ",", "]"));
		base.StartRequest("changeEmblem", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}
}
