/*
 * Fetches getGachaLineUp with its arguments encoded in the request path rather than in a form.
 */
using System.Text;

public class WWWGachaProbLineUpOperation : WWWSessionOperation
{
	private WWWGachaProbResponseModel jsonData;

	private int gachaId;

	private int bonusType;

	public override void Routine()
	{
		// Builds CUS/otype/gachaId/bonusType; for example, gacha 12 with bonus type 0 appends
		// /12/0 after the CUS and OS type segments.
		StringBuilder sb = new StringBuilder(GetCUS());
		sb.Append("/");
		sb.Append(GetOtype());
		sb.Append("/");
		sb.Append(gachaId);
		sb.Append("/");
		sb.Append(bonusType);
		StartRequest("getGachaLineUp", sb.ToString());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWGachaProbResponseModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(int gachaID, int bonusType)
	{
		gachaId = gachaID;
		this.bonusType = bonusType;
	}
}
