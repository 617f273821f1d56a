/// <summary>
/// Requests getExploreState with only the session's CUS text and decodes the returned state.
/// </summary>
public class WWWExploreGetStateOperation : WWWOperation
{
	public WWWExploreGetStateResultModel jsonData;

	public override void Routine()
	{
		StartRequest("getExploreState", GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExploreGetStateResultModel>(json, false);
		// A response without vals gets an empty model, so callers reading vals after Decode find
		// an empty model rather than null.
		if (jsonData.vals == null)
		{
			jsonData.vals = new ExploreGetStateResultModel();
		}
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
