using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the requests to the game server and keeps the session.
/// </summary>
/// <remarks>
/// SetOperation queues an operation, StartOperations runs the queue as one batch, one operation
/// after the other: WWWSuccess(op, whenEnd) for each, the next one once whenEnd is called, and
/// Complete once when the batch ends. A failed operation stops the batch with WWWFailed and
/// Complete; it stays in the pool with the ones after it, so that Retry sends them again, until
/// Clear or the next StartOperations drops them.
/// </remarks>
public class WWWManager : SingletonMonoBehaviour, WWWOperationDelegate
{
	private const string TAG = "WWWManager";

	/// <summary>
	/// Seconds an operation waits for its answer unless it sets its own Timeout.
	/// </summary>
	public const float TIMEOUT = 30f;

	public enum Environment
	{
		Distribution0,
		Development,
	}

	/// <summary>
	/// Values of MpManager.ConnectStatus.
	/// </summary>
	public static class ConnectStatus
	{
		/// <summary>
		/// Polling is not held: no error or dungeon end has stopped it.
		/// </summary>
		public const int Disconnected = 0;
	}

	private static WWWManager instance = null;

	public static WWWManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = SingletonMonoBehaviour.GetManager<WWWManager>(false);
			}
			return instance;
		}
	}

	public static bool IsNull()
	{
		return instance == null;
	}

	protected override void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Address of the game server, ending in "/", set with the scene.
	/// </summary>
	public string serverURL;

	public Environment environment;

	public string URL_CREDIT;

	public string URL_STONE_HIS;

	public string URL_MOVE_DEVICE_GUIDE;

	/// <summary>
	/// Device id sent off device, where no id is made.
	/// </summary>
	public string EditorUUID;

	private List<WWWOperation> operations = new List<WWWOperation>();

	private List<WWWOperation> pool = new List<WWWOperation>();

	/// <summary>
	/// Operations of the running batch that succeeded.
	/// </summary>
	private List<WWWOperation> finished = new List<WWWOperation>();

	/// <summary>
	/// Delegates of the batch that get Complete when it ends.
	/// </summary>
	private List<WWWManagerDelegate> managers = new List<WWWManagerDelegate>();

	private bool isLoading = false;

	/// <summary>
	/// Counts the batches started and cancelled, so a routine that outlived its batch stops.
	/// </summary>
	private int generation = 0;

	private int uid = 0;

	private string sid = string.Empty;

	private DateTime serverTime;

	private float serverTimeAt = -1f;

	private DateTime unfreezedAt;

	public string ApiVersion
	{
		get
		{
			if (this.environment == Environment.Distribution0)
			{
				return BuildManager.Instance.distAndApiVersion;
			}
			return BuildManager.Instance.devApiVersion;
		}
	}

	public string AssetDomain
	{
		get { return this.serverURL; }
	}

	public string BannerURL
	{
		get { return this.serverURL + "banner"; }
	}

	public string RalnebexURL
	{
		get { return this.serverURL + "ralnebex"; }
	}

	public int Uid
	{
		get { return this.uid; }
	}

	public string Sid
	{
		get { return this.sid; }
	}

	/// <summary>
	/// Return-title version sent by register and getReturnTitleVersion.
	/// </summary>
	public int Rt { get; set; }

	/// <summary>
	/// Clear-cache count of the last register, kept on disk.
	/// </summary>
	public int Cc
	{
		get { return SaveManager.Instance.LoadClearCache(); }
		set { SaveManager.Instance.SaveClearCache(value); }
	}

	/// <summary>
	/// End of the freeze the server last reported.
	/// </summary>
	public DateTime UnfreezedAt
	{
		get { return this.unfreezedAt; }
	}

	/// <summary>
	/// The server's clock: the time login returned, advanced by the real time since; the device's
	/// clock before login.
	/// </summary>
	public DateTime Now
	{
		get
		{
			if (this.serverTimeAt < 0f)
			{
				return DateTime.Now;
			}
			return this.serverTime.AddSeconds(Time.realtimeSinceStartup - this.serverTimeAt);
		}
	}

	/// <summary>
	/// Operations queued and not started.
	/// </summary>
	public int Count
	{
		get { return this.operations.Count; }
	}

	/// <summary>
	/// Operations of the running batch, or of a failed one waiting for Retry.
	/// </summary>
	public int PoolCount
	{
		get { return this.pool.Count; }
	}

	public int AssetBundleCount
	{
		get { return this.operations.FindAll(op => op is WWWAssetBundleOperation).Count; }
	}

	public bool IsLoading
	{
		get { return this.isLoading; }
	}

	/// <summary>
	/// True when every operation queued or running is a multiplayer poll.
	/// </summary>
	public bool AreAllCancelableOperations()
	{
		return this.operations.TrueForAll(op => op.isMpRT()) && this.pool.TrueForAll(op => op.isMpRT());
	}

	public static T GetOperation<T>(WWWOperationDelegate target, WWWManagerDelegate mgr) where T : WWWOperation
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = Instance.transform;
		T op = go.AddComponent<T>();
		op.target = target;
		op.manager = mgr;
		return op;
	}

	public void SetOperation(WWWOperation op)
	{
		this.operations.Add(op);
	}

	/// <summary>
	/// Joins the running batch; queues the operation when none runs.
	/// </summary>
	public void AddOperation(WWWOperation op)
	{
		if (this.isLoading)
		{
			this.pool.Add(op);
		}
		else
		{
			this.operations.Add(op);
		}
	}

	/// <summary>
	/// Starts the queued operations as a new batch, dropping what a failed batch left; while a batch
	/// runs, they join it instead.
	/// </summary>
	public void StartOperations(WWWManagerDelegate mgr)
	{
		if (!this.isLoading)
		{
			this.DropAll(this.pool);
		}
		this.Run(mgr);
	}

	/// <summary>
	/// Returns false when the operation joined a batch already running.
	/// </summary>
	public bool SetAndStartOperation(WWWOperation op, WWWManagerDelegate mgr)
	{
		bool start = !this.isLoading;
		this.SetOperation(op);
		this.StartOperations(mgr);
		return start;
	}

	/// <summary>
	/// Sends again the operation that failed and the ones after it.
	/// </summary>
	public void Retry(WWWManagerDelegate mgr)
	{
		this.Run(mgr);
	}

	/// <summary>
	/// Gets the return-title version, then logs in and takes the session.
	/// </summary>
	public void StartLogin(WWWManagerDelegate mgr)
	{
		this.SetOperation(GetOperation<WWWGetRTOperation>(this, mgr));
		this.SetOperation(GetOperation<WWWLoginOperation>(this, mgr));
		this.StartOperations(mgr);
	}

	/// <summary>
	/// Drops every operation, queued, running or failed, without telling anyone.
	/// </summary>
	public void Clear()
	{
		this.generation++;
		this.isLoading = false;
		this.managers.Clear();
		this.DropAll(this.finished);
		this.DropAll(this.pool);
		this.DropAll(this.operations);
	}

	/// <summary>
	/// Cancels the operations queued or running, or with onlyMpRT only the multiplayer polls among
	/// them: WWWCancel goes to each, and Complete(Cancel) to the delegates left with nothing to
	/// wait for. What a failed batch left is dropped without a word, as it was reported already.
	/// </summary>
	public void CancelOperations(bool onlyMpRT = false)
	{
		bool running = this.isLoading;
		WWWOperation current = (running && 0 < this.pool.Count) ? this.pool[0] : null;
		List<WWWOperation> cancelled = this.operations.FindAll(op => !onlyMpRT || op.isMpRT());
		this.operations.RemoveAll(op => cancelled.Contains(op));
		List<WWWOperation> fromPool = this.pool.FindAll(op => !onlyMpRT || op.isMpRT());
		this.pool.RemoveAll(op => fromPool.Contains(op));
		List<WWWManagerDelegate> mgrs = new List<WWWManagerDelegate>();
		if (running)
		{
			cancelled.AddRange(fromPool);
			if (this.pool.Count == 0)
			{
				// Nothing is left of the batch: it ends here.
				List<WWWOperation> ops = new List<WWWOperation>(this.finished);
				ops.AddRange(fromPool);
				mgrs = this.Managers(ops, true);
				this.generation++;
				this.isLoading = false;
				this.managers.Clear();
				this.DropAll(this.finished);
			}
			else
			{
				mgrs = this.Managers(fromPool, false);
				mgrs.RemoveAll(mgr => this.pool.Exists(op => op.manager == mgr));
				this.managers.RemoveAll(mgr => mgrs.Contains(mgr));
				if (cancelled.Contains(current))
				{
					// The batch goes on with the operation after the cancelled one.
					this.generation++;
					StartCoroutine(this.RunOperations(this.generation));
				}
			}
		}
		else
		{
			this.DropAll(fromPool);
		}
		foreach (WWWOperation op in cancelled)
		{
			op.Abort();
			if (op.target != null)
			{
				op.target.WWWCancel(op);
			}
			Destroy(op.gameObject);
		}
		foreach (WWWManagerDelegate mgr in mgrs)
		{
			mgr.Complete(WWW_RESULT.Cancel, WWW_ERROR_CODE.Normal);
		}
	}

	private void DropAll(List<WWWOperation> ops)
	{
		foreach (WWWOperation op in ops)
		{
			op.Abort();
			Destroy(op.gameObject);
		}
		ops.Clear();
	}

	private void Run(WWWManagerDelegate mgr)
	{
		if (mgr != null && !this.managers.Contains(mgr))
		{
			this.managers.Add(mgr);
		}
		this.pool.AddRange(this.operations);
		this.operations.Clear();
		if (!this.isLoading)
		{
			this.isLoading = true;
			this.generation++;
			StartCoroutine(this.RunOperations(this.generation));
		}
	}

	/// <summary>
	/// The delegates of the operations, after those that started the batch when withStarters.
	/// </summary>
	private List<WWWManagerDelegate> Managers(List<WWWOperation> ops, bool withStarters)
	{
		List<WWWManagerDelegate> mgrs = withStarters ? new List<WWWManagerDelegate>(this.managers) : new List<WWWManagerDelegate>();
		foreach (WWWOperation op in ops)
		{
			if (op.manager != null && !mgrs.Contains(op.manager))
			{
				mgrs.Add(op.manager);
			}
		}
		return mgrs;
	}

	/// <summary>
	/// Ends the batch and tells its delegates how.
	/// </summary>
	private void Finish(WWW_RESULT result, WWW_ERROR_CODE code, WWWOperation failed)
	{
		List<WWWOperation> ops = new List<WWWOperation>(this.finished);
		ops.AddRange(this.pool);
		List<WWWManagerDelegate> mgrs = this.Managers(ops, true);
		this.isLoading = false;
		this.managers.Clear();
		this.DropAll(this.finished);
		if (failed != null && failed.target != null)
		{
			failed.target.WWWFailed(failed);
		}
		foreach (WWWManagerDelegate mgr in mgrs)
		{
			mgr.Complete(result, code);
		}
	}

	private IEnumerator RunOperations(int gen)
	{
		while (0 < this.pool.Count)
		{
			WWWOperation op = this.pool[0];
			op.ErrorCode = WWW_ERROR_CODE.Doing;
			op.Abort();
			op.Routine();
			float begin = Time.realtimeSinceStartup;
			WWW_RESULT result = WWW_RESULT.Success;
			while (!op.www.isDone)
			{
				if (0f < op.Timeout && op.Timeout <= Time.realtimeSinceStartup - begin)
				{
					op.Abort();
					result = WWW_RESULT.Timeout;
					op.ErrorCode = WWW_ERROR_CODE.Timeout;
					break;
				}
				yield return null;
				if (gen != this.generation)
				{
					yield break;
				}
			}
			if (result == WWW_RESULT.Success)
			{
				if (!string.IsNullOrEmpty(op.www.error))
				{
					// No answer from the server: nothing to tell but the failure.
					Debug.LogWarning(TAG + ": " + op.Url + " " + op.www.error);
					result = WWW_RESULT.Failed;
					op.ErrorCode = WWW_ERROR_CODE.Normal;
				}
				else
				{
					this.Receive(op);
					if (op.ErrorCode != WWW_ERROR_CODE.Normal)
					{
						result = WWW_RESULT.Failed;
					}
				}
			}
			if (result != WWW_RESULT.Success)
			{
				this.Finish(result, op.ErrorCode, op);
				yield break;
			}
			bool ended = (op.target == null);
			if (!ended)
			{
				op.target.WWWSuccess(op, () => { ended = true; });
			}
			while (!ended && gen == this.generation)
			{
				yield return null;
			}
			if (gen != this.generation)
			{
				yield break;
			}
			this.pool.Remove(op);
			this.finished.Add(op);
		}
		this.Finish(WWW_RESULT.Success, WWW_ERROR_CODE.Normal, null);
	}

	/// <summary>
	/// Decodes the answer; an answer that cannot be read counts as an error of this class.
	/// </summary>
	private void Receive(WWWOperation op)
	{
		string text = op.www.text;
		try
		{
			op.ErrorCode = op.DecodeAnswer(text);
		}
		catch (Exception e)
		{
			Debug.LogWarning(TAG + ": " + op.Url + " " + e.Message);
			op.ErrorCode = WWW_ERROR_CODE.WWWClassErr;
			return;
		}
		if (op.ErrorCode != WWW_ERROR_CODE.Normal && op.ErrorCode != WWW_ERROR_CODE.csumErr)
		{
			WWWModel model = JSONSerializer.Deserialize<WWWModel>(text, true);
			if (!string.IsNullOrEmpty(model.unfreezedAt))
			{
				this.unfreezedAt = GameUtility.ParseDate(model.unfreezedAt);
			}
		}
	}

	public static bool IsFatalError(WWW_ERROR_CODE code)
	{
		switch (code)
		{
		case WWW_ERROR_CODE.ClientVersionFailed:
		case WWW_ERROR_CODE.Maintenance:
		case WWW_ERROR_CODE.VersionUpdated:
		case WWW_ERROR_CODE.ReloadData:
		case WWW_ERROR_CODE.CheatUserData:
		case WWW_ERROR_CODE.LimitFreezeUserData:
		case WWW_ERROR_CODE.FreezeUserData:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Every multiplayer code sends the player back, to the title or to the co-op top.
	/// </summary>
	public static bool IsNeedBackToTitleOrCoopTop(WWW_ERROR_CODE code)
	{
		return WWW_ERROR_CODE.MpErrorIdMin <= code && code < WWW_ERROR_CODE.MpErrorIdMax;
	}

	/// <summary>
	/// Failures of the multiplayer server, request or event (7000xxxx to 7002xxxx) leave nothing to
	/// go back to but the title.
	/// </summary>
	public static bool isMpNeedReturnToTitle(WWW_ERROR_CODE code)
	{
		return WWW_ERROR_CODE.MpErrorIdMin <= code && code < WWW_ERROR_CODE.MpMatchingStatusNotFound;
	}

	/// <summary>
	/// The fortress was already beaten by the other members.
	/// </summary>
	public static bool IsMpAlreadyDefeated(WWW_ERROR_CODE code)
	{
		return code == WWW_ERROR_CODE.MpRoomFortressCompleted || code == WWW_ERROR_CODE.MpFortressMonstersCompleted;
	}

	/// <summary>
	/// Takes the session and the server's clock from login.
	/// </summary>
	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		WWWLoginOperation login = op as WWWLoginOperation;
		if (login != null)
		{
			LoginModel vals = login.GetVals<LoginModel>();
			this.uid = vals.uid;
			this.sid = vals.sid;
			this.serverTime = GameUtility.ParseDate(vals.time);
			this.serverTimeAt = Time.realtimeSinceStartup;
			GameManager.Instance.TutorialStateNew = vals.tutorial;
			SaveManager.Instance.SaveUid(vals.uid);
		}
		whenEnd();
	}

	public void WWWFailed(WWWOperation op)
	{
	}

	public void WWWCancel(WWWOperation op)
	{
	}
}
