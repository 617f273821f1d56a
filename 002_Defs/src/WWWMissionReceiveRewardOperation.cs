/*
 * Claims the reward for one mission through receiveMissionReward. SetParams stores the id,
 * timestamp and continuous flag, which the two read-only properties expose after the call.
 */
using UnityEngine;

public class WWWMissionReceiveRewardOperation : WWWOperation
{
	public WWWMissionReceiveRewardResultModel jsonData;

	private int misId;

	private string achievedAt;

	private bool isContinuous;

	/// <summary>
	/// These properties return exactly what SetParams stored, so a caller can match a finished
	/// request back to its mission.
	/// </summary>
	public int MissionId
	{
		get
		{
			return this.misId;
		}
	}

	public string AchievedAt
	{
		get
		{
			return this.achievedAt;
		}
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("misId", this.misId);
		// "achieved" is sent only for continuous missions. For other missions achievedAt is kept
		// but not posted.
		if (this.isContinuous)
		{
			formWithCUS.AddField("achieved", this.achievedAt);
		}
		base.StartRequest("receiveMissionReward", formWithCUS);
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(int _misId, string achievedAt_, bool isContinuous_)
	{
		this.misId = _misId;
		this.achievedAt = achievedAt_;
		this.isContinuous = isContinuous_;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWMissionReceiveRewardResultModel>(json, false);
		return this.jsonData.code;
	}
}
