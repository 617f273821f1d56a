/// <summary>
/// Requests getSlateReward using the CUS path string. Decode keeps the parsed reply, whose vals
/// GetVals returns.
/// </summary>
public class WWWSlateRewardOperation : WWWOperation
{
	public WWWSlateRewardModel jsonData;

	public override void Routine()
	{
		base.StartRequest("getSlateReward", this.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWSlateRewardModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
}
