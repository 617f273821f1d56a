/*
 * Posts the seq and hash from ExploreAcquireRequestParams to the acquireExplore endpoint and
 * decodes the result, whose vals GetVals returns. SetParams must be called before Routine, since
 * Routine reads parameters directly.
 */
using UnityEngine;

public class WWWExploreAcquireOperation : WWWOperation
{
	public WWWExploreAcquireResultModel jsonData;

	private ExploreAcquireRequestParams parameters;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("seq", parameters.seq);
		form.AddField("hash", parameters.hash);
		StartRequest("acquireExplore", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWExploreAcquireResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(ExploreAcquireRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
