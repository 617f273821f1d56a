/// <summary>
/// Requests the limited bonus data with only the CUS path, reads the reply into WWWBonusModel, and
/// GetVals returns its vals.
/// </summary>
public class WWWBonusDataOperation : WWWOperation
{
	public WWWBonusDataOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getLimitedBonusData", base.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWBonusModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWBonusModel jsonData;
}
