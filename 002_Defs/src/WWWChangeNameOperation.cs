/*
 * Sends a new user name to changeName, with an extra tutorial flag in some tutorial states.
 */
using UnityEngine;

public class WWWChangeNameOperation : WWWOperation
{
	public WWWModel jsonData;

	private string userName = string.Empty;

	public override void Routine()
	{
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("name", this.userName);
		GameManager gameManager = GameManager.Instance;
		// "tutorial" is set to -1 only while the tutorial is playing or when the SkipTutorial
		// state is set. Otherwise the field is left out.
		if (gameManager.IsPlayTutorial || gameManager.IsTutorialState(GameUtility.TutorialStateNew.SkipTutorial))
		{
			formWithCUS.AddField("tutorial", -1);
		}
		base.StartRequest("changeName", formWithCUS);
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
	
	public void SetParams(string _name)
	{
		this.userName = _name;
	}
}
