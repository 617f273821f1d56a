/*
 * Sends a muid and its badge id list to changeEquipBadges. SetParams stores both, Routine posts
 * them on the CUS form, and Decode keeps only the server code.
 */
using System.Collections.Generic;
using UnityEngine;

public class WWWChangeEquipBadgesOperation : WWWOperation
{
	public WWWModel jsonData;

	private int muid;

	private IList<int> equipBadgeIds;

	public override void Routine()
	{
		// A null badge list is sent as "[]", so callers can clear every badge by passing null.
		string badges = (this.equipBadgeIds != null) ? UnityUtility.MkString<int>(this.equipBadgeIds, "[", ",", "]") : "[]";
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("muid", this.muid);
		formWithCUS.AddField("badges", badges);
		base.StartRequest("changeEquipBadges", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}

	/// <summary>
	/// Returns null cast to T and never reads jsonData.
	/// </summary>
	public override T GetVals<T>()
	{
		return (T)((object)null);
	}
	
	public void SetParams(int _muid, IList<int> _equipBadgeIds)
	{
		this.muid = _muid;
		this.equipBadgeIds = _equipBadgeIds;
	}
}
