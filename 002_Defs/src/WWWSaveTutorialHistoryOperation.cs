/*
 * Saves tutorial history by posting the id list as a JSON array in the "id" field to
 * saveTutorialHistory.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WWWSaveTutorialHistoryOperation : WWWOperation
{
	public WWWModel jsonData;

	private List<int> paramList = new List<int>();

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		string paramString = this.GetParamString();
		formWithCUS.AddField("id", paramString);
		base.StartRequest("saveTutorialHistory", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return (T)((object)null);
	}
	
	/// <summary>
	/// This replaces the default empty list with the caller's list reference. Changes the caller
	/// makes before Routine are included in what is sent.
	/// </summary>
	public void SetParam(List<int> _paramList)
	{
		this.paramList = _paramList;
	}

	/// <summary>
	/// Joins the ids with commas inside brackets. For example, [1,2,3] is sent as "[1,2,3]" and an
	/// empty list as "[]".
	/// </summary>
	private string GetParamString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("[");
		for (int i = 0; i < this.paramList.Count; i++)
		{
			if (i != 0)
			{
				stringBuilder.Append(",");
			}
			stringBuilder.Append(this.paramList[i].ToString());
		}
		stringBuilder.Append("]");
		return stringBuilder.ToString();
	}
}
