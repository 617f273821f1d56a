/*
 * Posts the yell id stored by Setup to mpYellSet and decodes the reply as a bare WWWModel,
 * returning only its status code.
 */
using UnityEngine;

public class WWWMpSetYellOperation : WWWOperationMp
{
	public WWWModel jsonData;

	private int yellId;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("yell_id", yellId);
		base.StartRequest("mpYellSet", form);
	}

	public void Setup(int yellId_)
	{
		yellId = yellId_;
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}
}
