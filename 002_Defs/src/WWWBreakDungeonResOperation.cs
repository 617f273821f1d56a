/*
 * Resumes a dungeon floor. Build copies the dungeon id, floor id and resume hash from
 * GamePlayManager, and Routine posts them as breakDungeonRes. The reply is read into the same
 * WWWBreakDungeonModel that breakDungeon uses, and GetVals returns its vals.
 */
using UnityEngine;

public class WWWBreakDungeonResOperation : WWWOperation
{
	public WWWBreakDungeonResOperation()
	{
	}

	public WWWOperation Build()
	{
		this.dung = GamePlayManager.Instance.DungeonId;
		this.floor = GamePlayManager.Instance.FloorId;
		this.hash = GamePlayManager.Instance.ResumeHash;
		return this;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("dung", this.dung);
		formWithCUS.AddField("floor", this.floor);
		formWithCUS.AddField("hash", this.hash);
		this.StartRequest("breakDungeonRes", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBreakDungeonModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBreakDungeonModel jsonData;

	private int dung;

	private int floor;

	private string hash;
}
