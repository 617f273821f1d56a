/*
 * Fetches the user's missions for one list type from getUserMission. Decode keeps the reply for
 * GetVals.
 */
using UnityEngine;

public class WWWMissionUserOperation : WWWOperation
{
	private int displayType;

	private WWWMissionUserResultModel jsonData;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("displayType", this.displayType);
		base.StartRequest("getUserMission", formWithCUS);
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void Setup(MissionListType listType)
	{
		// The MissionListType enum is sent as its underlying int, stored as "displayType".
		this.displayType = (int)listType;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWMissionUserResultModel>(json, false);
		return this.jsonData.code;
	}
}
