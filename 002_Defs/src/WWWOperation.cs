using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One request to the game server. WWWManager.GetOperation makes it on its own GameObject, the
/// subclass's Routine sends it with StartRequest, and WWWManager waits for the answer, hands it to
/// Decode and reports the result to the operation's delegates.
/// </summary>
public abstract class WWWOperation : MonoBehaviour
{
	/// <summary>
	/// Receives WWWSuccess, WWWFailed and WWWCancel for this operation; may be null.
	/// </summary>
	internal WWWOperationDelegate target;

	/// <summary>
	/// Receives Complete for the batch this operation runs in.
	/// </summary>
	internal WWWManagerDelegate manager;

	/// <summary>
	/// The request in flight; kept after the answer, because asset bundles are read from it.
	/// </summary>
	protected internal WWW www;

	/// <summary>
	/// Version of the asset bundle an asset bundle request loads.
	/// </summary>
	protected int version;

	private float timeout = WWWManager.TIMEOUT;

	/// <summary>
	/// Seconds to wait for the answer; 0 or less waits without end.
	/// </summary>
	public float Timeout
	{
		get { return this.timeout; }
		set { this.timeout = value; }
	}

	public string Url { get; protected set; }

	/// <summary>
	/// Doing while the request is in flight, then the code of the answer.
	/// </summary>
	public WWW_ERROR_CODE ErrorCode { get; internal set; }

	private List<int> ids = new List<int>();

	/// <summary>
	/// The id last set; every id set is kept in Ids.
	/// </summary>
	public int Id
	{
		get { return (0 < this.ids.Count) ? this.ids[this.ids.Count - 1] : 0; }
		set { this.ids.Add(value); }
	}

	public List<int> Ids
	{
		get { return this.ids; }
	}

	public abstract void Routine();

	/// <summary>
	/// Reads the server's answer and returns its code.
	/// </summary>
	protected abstract WWW_ERROR_CODE Decode(string json);

	internal WWW_ERROR_CODE DecodeAnswer(string json)
	{
		return this.Decode(json);
	}

	public virtual T GetVals<T>() where T : class
	{
		return null;
	}

	public virtual object GetVals()
	{
		return null;
	}

	/// <summary>
	/// True for the multiplayer polls, which may be cancelled whenever the player moves on.
	/// </summary>
	public virtual bool isMpRT()
	{
		return false;
	}

	/// <summary>
	/// Posts the form to {serverURL}{api}.
	/// </summary>
	protected void StartRequest(string api, WWWForm form)
	{
		this.Url = WWWManager.Instance.serverURL + api;
		this.www = new WWW(this.Url, form);
	}

	/// <summary>
	/// Gets {serverURL}{api}/{path}, where path starts with GetCUS().
	/// </summary>
	protected void StartRequest(string api, string path)
	{
		this.Url = WWWManager.Instance.serverURL + api + "/" + path;
		this.www = new WWW(this.Url);
	}

	/// <summary>
	/// Loads the bundle at Url.
	/// </summary>
	protected void StartAssetBundleRequest()
	{
		this.www = new WWW(this.Url);
	}

	/// <summary>
	/// Gets the version lists of every asset bundle; the same answer serves the regular and the
	/// multiplayer lists.
	/// </summary>
	protected void StartAssetBundleVersionRequest()
	{
		this.StartRequest("getAssetBundleMaster", this.GetCUS());
	}

	/// <summary>
	/// A form holding the client version, user id and session id.
	/// </summary>
	protected WWWForm GetFormWithCUS()
	{
		WWWForm form = new WWWForm();
		form.AddField("cv", BuildManager.Instance.ClientVersion);
		form.AddField("uid", WWWManager.Instance.Uid);
		form.AddField("sid", WWWManager.Instance.Sid);
		return form;
	}

	/// <summary>
	/// The path prefix "{cv}/{uid}/{sid}".
	/// </summary>
	protected string GetCUS()
	{
		return BuildManager.Instance.ClientVersion + "/" + WWWManager.Instance.Uid + "/" + WWWManager.Instance.Sid;
	}

	protected int GetOtype()
	{
		return (int)GameUtility.GetOSType();
	}

	/// <summary>
	/// Whether c is the check code of a reply: the MD5 (GameUtility.MD5) of the reply's text from
	/// the first "[{" to the last "}]" on one line (the whole of the empty string when there is none).
	/// </summary>
	public static bool ValidCsum(string text, string c)
	{
		return GameUtility.MD5(text) == c;
	}

	/// <summary>
	/// Stops the request in flight.
	/// </summary>
	internal void Abort()
	{
		if (this.www != null)
		{
			this.www.Dispose();
			this.www = null;
		}
	}

	private void OnDestroy()
	{
		this.Abort();
	}
}
