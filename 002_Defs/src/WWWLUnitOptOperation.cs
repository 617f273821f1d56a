/*
 * Sends a list of unit ids to getLUnitOptData and keeps the parsed reply for GetVals.
 */
using System.Collections.Generic;
using UnityEngine;

public class WWWLUnitOptOperation : WWWOperation
{
	public WWWLUnitOptModel jsonData;

	private List<int> units;

	public override void Routine()
	{
		string mids = UnityUtility.MkString<int>(this.units, "[", ",", "]");
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("mids", mids);
		base.StartRequest("getLUnitOptData", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWLUnitOptModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}

	/// <summary>
	/// Stores the list by reference and returns this, so a call can chain Build(ids) straight into
	/// running the operation.
	/// </summary>
	public WWWLUnitOptOperation Build(List<int> _units)
	{
		this.units = _units;
		return this;
	}
}
