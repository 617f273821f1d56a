/*
 * Claims a login bonus of one type. Routine posts the enum as an int "type" to receiveLoginBonus.
 */
using UnityEngine;

public class WWWReceiveLoginBonusOperation : WWWOperation
{
	public WWWModel jsonData;

	private LoginBonusType type;

	public void SetParam(LoginBonusType type_)
	{
		this.type = type_;
	}

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		// SetParam must run first; otherwise the enum's default value is sent.
		formWithCUS.AddField("type", (int)this.type);
		base.StartRequest("receiveLoginBonus", formWithCUS);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}
}
