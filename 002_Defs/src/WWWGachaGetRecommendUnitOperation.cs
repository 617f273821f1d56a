/// <summary>
/// Asks getGachaRecommendUnit for one gacha through a path string instead of a form. Routine builds
/// CUS/otype/gachaId, with the enum cast to its int value. For example, a gachaId whose value is 12
/// ends the path with "/12". SetParams must run first.
/// </summary>
public class WWWGachaGetRecommendUnitOperation : WWWSessionOperation
{
	public WWWGachaGetRecommendUnitResultModel jsonData;

	private GameUtility.GachaId gachaId;

	public override void Routine()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(this.GetCUS());
		stringBuilder.Append("/");
		stringBuilder.Append(this.GetOtype());
		stringBuilder.Append("/");
		stringBuilder.Append((int)this.gachaId);
		base.StartRequest("getGachaRecommendUnit", stringBuilder.ToString());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWGachaGetRecommendUnitResultModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public void SetParams(GameUtility.GachaId _gachaId)
	{
		this.gachaId = _gachaId;
	}
}
