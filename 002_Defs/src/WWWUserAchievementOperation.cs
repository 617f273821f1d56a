/*
 * Requests the user's achievements for one moment in time. Setup formats the DateTime with
 * GameUtility.ParseDate.
 */
using System;
using UnityEngine;

public class WWWUserAchievementOperation : WWWOperation
{
	public WWWUserAchievementModel jsonData;

	private string time;

	public void Setup(DateTime datetime)
	{
		this.time = GameUtility.ParseDate(datetime);
	}

	public override void Routine()
	{
		// The path is CUS + "/" + time. If Setup never ran, time is null and the path ends in a
		// bare "/".
		base.StartRequest("getUserAchievement", this.GetCUS() + "/" + this.time);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWUserAchievementModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}
