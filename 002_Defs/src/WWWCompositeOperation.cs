/*
 * Builds and posts a synthesisUnit request from the CompositeRequestParams set by SetParams. It
 * sends the base id, one material list and badgeIds, each list as a bracketed comma-separated
 * string. GetVals returns the decoded result's vals.
 */
using UnityEngine;

public class WWWCompositeOperation : WWWOperation
{
	public WWWCompositeResultModel jsonData;

	private CompositeRequestParams parameters;

	public override void Routine()
	{
		int baseUid = parameters.baseUid;
		string badgeIds = UnityUtility.MkString(parameters.badgeIds, "[", ",", "]");
		WWWForm form = base.GetFormWithCUS();
		form.AddField("base", baseUid);
		// Jewels and muids are exclusive: a non-empty materialJewels sends only jewels, and
		// otherwise only muids is sent.
		if (parameters.materialJewels != null && 0 < parameters.materialJewels.Length)
		{
			string jewels = UnityUtility.MkString(parameters.materialJewels, "[", ",", "]");
			form.AddField("jewels", jewels);
		}
		else
		{
			string muids = UnityUtility.MkString(parameters.materialUids, "[", ",", "]");
			form.AddField("muids", muids);
		}
		form.AddField("badgeIds", badgeIds);
		base.StartRequest("synthesisUnit", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWCompositeResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(CompositeRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
