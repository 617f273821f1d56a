/*
 * Fetches getTutorialGacha through a session operation, passing its arguments as path segments
 * instead of form fields.
 */
using System.Text;

public class WWWGetTutorialGachaOperation : WWWSessionOperation
{
	private WWWGetTutorialGachaResponseModel jsonData;

	private int gachaId;

	private int bonusType;

	public override void Routine()
	{
		// Uses the same layout as the line-up request, CUS/otype/gachaId/bonusType, so SetParams
		// must set both values before Routine.
		StringBuilder sb = new StringBuilder(GetCUS());
		sb.Append("/");
		sb.Append(GetOtype());
		sb.Append("/");
		sb.Append(gachaId);
		sb.Append("/");
		sb.Append(bonusType);
		StartRequest("getTutorialGacha", sb.ToString());
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(int gachaId_, int bonusType_)
	{
		gachaId = gachaId_;
		bonusType = bonusType_;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWGetTutorialGachaResponseModel>(json, false);
		return jsonData.code;
	}
}
