/*
 * Fetches user data from getUserData, with a path that ends in 1 or 0 depending on whether a
 * continue hash is saved.
 */
using System.Text;
using UnityEngine;

public class WWWUserOperation : WWWOperation
{
	public WWWUserModel jsonData;

	private StringBuilder url = new StringBuilder(512);

	public override void Routine()
	{
		string continueHash = SaveManager.Instance.LoadContinueHash();
		int hasContinueHash = (!string.IsNullOrEmpty(continueHash)) ? 1 : 0;
		// The shared builder is emptied first, so repeated Routine calls do not build on an
		// earlier path. With a saved hash the path is CUS/1, otherwise CUS/0.
		this.url.Length = 0;
		this.url.Append(this.GetCUS());
		this.url.Append("/");
		this.url.Append(hasContinueHash);
		base.StartRequest("getUserData", this.url.ToString());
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
}
