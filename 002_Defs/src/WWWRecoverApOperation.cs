/*
 * Posts a recoverAp request carrying the rType set through SetParams. The reply holds only a
 * result code, so GetVals returns null.
 */
using UnityEngine;
using System.Security.Cryptography;

public class WWWRecoverApOperation : WWWOperation
{
	public WWWModel jsonData;

	/// <summary>
	/// 0 until SetParams runs, and sent as is in the rType field.
	/// </summary>
	private int rType;
	public WWWRecoverApOperation()
	{
	}

	public override void Routine()
	{
		WWWForm _form = this.GetFormWithCUS ();
		_form.AddField("rType", rType);

		this.StartRequest("recoverAp", _form);
	}

	// オーバーライド
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json,true);

		return this.jsonData.code;
	}

	public override T GetVals<T>()
	{
		return null;
	}

	// **********************************************
	// Public SetParam
	// **********************************************
	public void SetParams(int _rType)
	{
		rType = _rType;
	}	
}
