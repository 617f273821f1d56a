/*
 * Posts getLargeSkillData for a chosen list of skill ids, sent as one bracketed comma-separated
 * string, and decodes the skill model.
 */
using System.Collections.Generic;
using UnityEngine;

public class WWWLargeSkillOperation : WWWOperation
{
	public WWWSkillModel jsonData;

	private List<int> skills;

	/// <summary>
	/// Stores the list reference and returns this for chaining; the list is read when Routine runs.
	/// </summary>
	public WWWLargeSkillOperation Build(List<int> _skills)
	{
		skills = _skills;
		return this;
	}

	public override void Routine()
	{
		string skills = UnityUtility.MkString(this.skills, "[", ",", "]");
		WWWForm form = GetFormWithCUS();
		form.AddField("skills", skills);
		StartRequest("getLargeSkillData", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWSkillModel>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return jsonData.vals as T;
	}
}
