/*
 * Posts an evolveUnit request whose single units field is the text produced by the parameters'
 * ToString, so that method defines the wire format. SetParams must come before Routine, and
 * GetVals returns the decoded vals.
 */
using UnityEngine;

public class WWWEvolutionOperation : WWWOperation
{
	public WWWEvolutionResultModel jsonData;

	private EvolutionRequestParams parameters;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("units", parameters.ToString());
		base.StartRequest("evolveUnit", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWEvolutionResultModel>(json, false);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}

	public void SetParams(EvolutionRequestParams parameters_)
	{
		parameters = parameters_;
	}
}
