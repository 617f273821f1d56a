/*
 * Posts a goExplore request carrying seq, hour and muid from ExploreGoRequestParams; SetParams
 * must run first because Routine reads those fields directly. Decode stores the typed result and
 * returns its code, and GetVals casts its vals to the requested type.
 */
using UnityEngine;

public class WWWExploreGoOperation : WWWOperation
{
	public WWWExploreGoResultModel jsonData;

	private ExploreGoRequestParams parameters;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("seq", parameters.seq);
		form.AddField("hour", parameters.hour);
		form.AddField("muid", parameters.muid);
		StartRequest("goExplore", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExploreGoResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(ExploreGoRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
