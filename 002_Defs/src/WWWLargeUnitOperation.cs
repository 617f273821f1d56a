/*
 * Fetches data for a chosen list of units from getLUnitData. On a Normal reply, Decode also checks
 * the checksum before accepting it.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class WWWLargeUnitOperation : WWWOperation
{
	public WWWUnitModel jsonData;

	private List<int> units;

	public override void Routine()
	{
		string mids = UnityUtility.MkString<int>(this.units, "[", ",", "]");
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("mids", mids);
		base.StartRequest("getLUnitData", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWUnitModel>(json, false);
		if (this.jsonData.code == WWW_ERROR_CODE.Normal)
		{
			// The greedy pattern takes the span from the first "[{" to the last "}]" in the raw
			// JSON. ValidCsum checks that span against the reply's c, and a mismatch turns a
			// Normal reply into csumErr.
			Match match = new Regex("\\[{.*}\\]", RegexOptions.IgnoreCase).Match(json);
			if (!WWWOperation.ValidCsum(match.Value, this.jsonData.c))
			{
				return WWW_ERROR_CODE.csumErr;
			}
		}
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	public WWWLargeUnitOperation Build(List<int> _units)
	{
		this.units = _units;
		return this;
	}
}
