/*
 * Posts a runGacha request whose form mirrors GachaRunRequestParams field by field. Coin amounts
 * are formatted by UnityUtility.NumString, and two fields are added only under conditions. GetVals
 * returns the decoded result's vals.
 */
using UnityEngine;

public class WWWGachaRunOperation : WWWOperation
{
	public WWWGachaRunResultModel jsonData;

	private GachaRunRequestParams parameters;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("oType", parameters.osType);
		form.AddField("gType", parameters.gachaType);
		form.AddField("bonusType", parameters.bonusType);
		form.AddField("gCnt", parameters.gCnt);
		form.AddField("mstone", parameters.mstone);
		form.AddField("point", parameters.point);
		form.AddField("spCnt", parameters.spCnt);
		form.AddField("coin", UnityUtility.NumString(parameters.coin));
		form.AddField("scoin", UnityUtility.NumString(parameters.scoin));
		form.AddField("bTicket", parameters.bTicket);
		// mid is sent only when it differs from GameUtility.INVALID_MAIL_ID, so the invalid marker
		// never reaches the server.
		if (parameters.mid != GameUtility.INVALID_MAIL_ID)
		{
			form.AddField("mid", parameters.mid);
		}
		// While GameManager reports the tutorial running, a fixed tutorial value of 1100 is added
		// to the form.
		if (GameManager.Instance.IsPlayTutorial)
		{
			form.AddField("tutorial", 1100);
		}
		StartRequest("runGacha", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWGachaRunResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(GachaRunRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
