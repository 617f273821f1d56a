/*
 * Posts verifyPackageItem with the OS type, the item id iid and the product id pid from SetParams;
 * pid stays empty until it is set. The reply is a bare status model, so GetVals returns default.
 */
using UnityEngine;

public class WWWPackageVerifyItemOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	private int iid;

	private string pid = string.Empty;

	public override void Routine()
	{
		WWWForm form = base.GetFormWithCUS();
		form.AddField("os", GetOtype());
		form.AddField("iid", iid);
		form.AddField("pid", pid);
		base.StartRequest("verifyPackageItem", form);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return jsonData.code;
	}

	public override T GetVals<T>()
	{
		return default(T);
	}

	public void SetParams(int itemId, string productId)
	{
		iid = itemId;
		pid = productId;
	}
}
