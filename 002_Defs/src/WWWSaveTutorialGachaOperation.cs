/*
 * Posts saveTutorialGacha with nine values from SaveTutorialGachaRequestParams copied into the
 * form: OS type, gacha id, bonus type, tutorial value, mid, mLv, mSLv, badge id and badge level.
 * GetVals returns the decoded response's vals.
 */
using UnityEngine;

public class WWWSaveTutorialGachaOperation : WWWOperation
{
	public WWWSaveTutorialGachaResponseModel jsonData;

	private SaveTutorialGachaRequestParams parameters;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("oType", parameters.osType);
		form.AddField("gachaId", parameters.gachaId);
		form.AddField("bonusType", parameters.bonusType);
		form.AddField("tutorial", parameters.tutorial);
		// Unlike runGacha, this request always sends mid, with no check against the invalid mail
		// id.
		form.AddField("mid", parameters.mid);
		form.AddField("mLv", parameters.mLv);
		form.AddField("mSLv", parameters.mSLv);
		form.AddField("badgeId", parameters.badgeId);
		form.AddField("badgeLv", parameters.badgeLv);
		StartRequest("saveTutorialGacha", form);
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(SaveTutorialGachaRequestParams parameters_)
	{
		parameters = parameters_;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWSaveTutorialGachaResponseModel>(json, false);
		return jsonData.code;
	}
}
