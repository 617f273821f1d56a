/*
 * Changes a monster's two sub-attributes through changeMonsterAttribute, posting muid, sub1Attr
 * and sub2Attr from SubAttrSettingRequestParams.
 */
using UnityEngine;

public class WWWSubAttrSettingOperation : WWWOperation
{
	public WWWUserModel jsonData;

	private SubAttrSettingRequestParams requestParams;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("muid", this.requestParams.muid);
		formWithCUS.AddField("sub1Attr", this.requestParams.sub1AttrValue);
		formWithCUS.AddField("sub2Attr", this.requestParams.sub2AttrValue);
		base.StartRequest("changeMonsterAttribute", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWUserModel>(json, false);
		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return this.jsonData.vals as T;
	}
	
	public void SetParams(SubAttrSettingRequestParams _requestParams)
	{
		this.requestParams = _requestParams;
	}
}

/// <summary>
/// Holds the request values for the sub-attribute change. muid starts at -1, so a muid left unset
/// is sent as -1.
/// </summary>
public class SubAttrSettingRequestParams
{
	public int muid = -1;
	public int sub1AttrValue;
	public int sub2AttrValue;
}
