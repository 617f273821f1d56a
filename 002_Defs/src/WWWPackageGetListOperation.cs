/*
 * Requests getPackageList through a path built from CUS, the OS type, an age-dependent number and
 * the ids of the daily package histories held by MenuManager.
 */
using System.Collections.Generic;
using System.Text;

public class WWWPackageGetListOperation : WWWSessionOperation
{
	private GameUtility.AgeType ageType;

	private WWWPackageGetListResultModel jsonData;

	public override void Routine()
	{
		StringBuilder sb = new StringBuilder(GetCUS());
		sb.Append("/");
		sb.Append(GetOtype());
		sb.Append("/");
		// Over20 appends 0, Under20 appends 20000, and any other age type appends 5000.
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
		sb.Append("/");
		List<DailyPackageHistoriesModel> dailyPackageHistories = MenuManager.Instance.DailyPackageHistories;
		sb.Append("[");
		// Each id is followed by a comma, and the last comma is then removed, so ids 4 and 7 give
		// [4,7]. A null or empty history list gives [].
		if (dailyPackageHistories != null && 0 < dailyPackageHistories.Count)
		{
			for (int i = 0; i < dailyPackageHistories.Count; i++)
			{
				sb.Append(dailyPackageHistories[i].id);
				sb.Append(",");
			}
			sb.Remove(sb.Length - 1, 1);
		}
		sb.Append("]");
		StartRequest("getPackageList", sb.ToString());
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWPackageGetListResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(GameUtility.AgeType ageType_)
	{
		ageType = ageType_;
	}
}
