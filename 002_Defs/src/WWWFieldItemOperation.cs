/// <summary>
/// Requests the field item data with only the CUS path, reads the reply into WWWFieldItemModel, and
/// GetVals returns its vals.
/// </summary>
public class WWWFieldItemOperation : WWWOperation
{
	public WWWFieldItemOperation()
	{
	}

	public override void Routine()
	{
		this.StartRequest("getFieldItemData", base.GetCUS());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWFieldItemModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWFieldItemModel jsonData;
}
