/*
 * Sets up the initial user record through setUserInfo. It sends the UUID, the default name, the
 * attr chosen by Build, cv, otype and a tutorial value.
 */
using UnityEngine;

public class WWWSetUserInfoOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	private GameUtility.Attr attr;

	public void Build(GameUtility.Attr _attr)
	{
		this.attr = _attr;
	}

	public override void Routine()
	{
		string uuid = this.GetUUID();
		// The name is always StringUtility.DEFAULT_USER_NAME. This operation never sends a name
		// supplied by the caller.
		string userName = StringUtility.DEFAULT_USER_NAME;
		int otype = this.GetOtype();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("duid", uuid);
		wwwform.AddField("name", userName);
		wwwform.AddField("attr", (int)this.attr);
		wwwform.AddField("cv", BuildManager.Instance.ClientVersion);
		wwwform.AddField("otype", otype);
		// The tutorial field is 1000 while the tutorial is playing and 9999 otherwise.
		if (GameManager.Instance.IsPlayTutorial)
		{
			wwwform.AddField("tutorial", 1000);
		}
		else
		{
			wwwform.AddField("tutorial", 9999);
		}
		base.StartRequest("setUserInfo", wwwform);
	}

	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		return this.jsonData.code;
	}
}
