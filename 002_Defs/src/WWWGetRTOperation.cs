/*
 * Posts otype and cv to getReturnTitleVersion and stores the reply's rt on WWWManager.
 */
using UnityEngine;

public class WWWGetRTOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	public override void Routine()
	{
		int otype = this.GetOtype();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("otype", otype);
		wwwform.AddField("cv", BuildManager.Instance.ClientVersion);
		base.StartRequest("getReturnTitleVersion", wwwform);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		// The reply's rt is written to WWWManager.Instance.Rt before the code is returned,
		// whatever that code is.
		WWWManager.Instance.Rt = this.jsonData.rt;
		return this.jsonData.code;
	}
}
