/*
 * Requests getPurchaseList by path: CUS, then the OS type, then a number chosen from the age type
 * stored by SetParams.
 */
using System.Text;

public class WWWPurchaseGetListOperation : WWWSessionOperation
{
	public WWWPurchaseGetListResultModel jsonData;

	private GameUtility.AgeType ageType;

	public override void Routine()
	{
		StringBuilder sb = new StringBuilder(GetCUS());
		sb.Append("/");
		sb.Append(GetOtype());
		sb.Append("/");
		// Uses the same mapping as the package list request: Over20 gives 0, Under20 gives 20000,
		// and any other age type gives 5000.
		if (ageType == GameUtility.AgeType.Over20)
		{
			sb.Append(0);
		}
		else if (ageType == GameUtility.AgeType.Under20)
		{
			sb.Append(20000);
		}
		else
		{
			sb.Append(5000);
		}
		StartRequest("getPurchaseList", sb.ToString());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWPurchaseGetListResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(GameUtility.AgeType _ageType)
	{
		ageType = _ageType;
	}
}
