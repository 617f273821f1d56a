/*
 * Loads unit asset bundles through UnitFactory, queuing downloads on the shared WWWManager and
 * taking its results as WWWManagerDelegate. Every public load first runs CheckCache. For each id
 * it then reports at once if UnitFactory already holds it, or queues a download, and the manager
 * is started only when work is queued. Complete stores the result and runs the one-shot success or
 * error callback. LoadUnitAssetBundleComplite instead polls the stored values from the CheckLoop
 * coroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Class AssetBundleHelper.
/// </summary>
public class AssetBundleHelper : UnityEngine.MonoBehaviour, WWWManagerDelegate
{
	#region FIELD
	/// <summary>
	/// Set by Complete. CheckLoop waits while the error code is still Doing.
	/// </summary>
	WWW_RESULT loadAssetBundleResult;

	Action<WWW_RESULT, WWW_ERROR_CODE> whenEnd;

    WWW_ERROR_CODE loadAssetBundleErrorCode = WWW_ERROR_CODE.Doing;

	WWWManager wwwManager;

	/// <summary>
	/// One-shot callbacks set before a batch starts and consumed by Complete.
	/// </summary>
	Action onDownloadCompleted;

	Action<WWW_ERROR_CODE> onDownloadError;

	/// <summary>
	/// Asset ids already queued in the current LoadUnitAssetBundleComplite call.
	/// </summary>
	List<int> list_LoadUnitAssetBundleComplite = new List<int>(64);
	#endregion: FIELD

	#region CREATE

	public static AssetBundleHelper Create(UnityEngine.GameObject obj)
	{
		return obj.AddComponent<AssetBundleHelper>();
	}

	#endregion: CREATE

	#region MONO_BEHAVIOUR

	private void OnEnable()
	{
		// Kept so OnDisable and Stop can cancel the manager's queue.
		this.wwwManager = WWWManager.Instance;
	}

	private void OnDisable()
	{
		if (this.wwwManager == null)
		{
			return;
		}

		this.wwwManager.CancelOperations();
	}
	#endregion: MONO_BEHAVIOUR

	#region Checks the cache.

	private bool isCachedAssetBundle;

	private void CheckCache(Action whenEnd)
	{
		UnitFactory uFact = UnitFactory.Instance;

		// Once the factory cache holds at least DECK_SLOT_NUM_MAX * DECK_NUM_MAX entries, it is
		// cleared first, and whenEnd runs from CacheClear.
		if (uFact.CacheCount >= DeckModel.DECK_SLOT_NUM_MAX * DeckModel.DECK_NUM_MAX)
		{
			uFact.CacheClear(whenEnd);
		}
		else if (whenEnd != null)
		{
			whenEnd();
		}
	}

	/// <summary>
	/// Stops this instance.
	/// </summary>
	public void Stop()
	{
		if (this.wwwManager == null)
		{
			return;
		}

		this.wwwManager.CancelOperations();
	}

	public void LoadUnitAssetBundle(int uid, Action<int> _whenEnd, bool isMpBattle = false)
	{
		CheckCache(() => {
			if (UnitFactory.Instance.CachedKey(uid) == false)
			{
				UnitFactory.Instance.AssetBundleDownload(uid, GameUtility.AssetBundleType.Unit, this, (int id, GameUtility.AssetBundleType type) => {
					if (_whenEnd != null)
					{
						_whenEnd(id);
					}
				}, isMpBattle);

				WWWManager wManager = WWWManager.Instance;
				wManager.StartOperations(this);
			}
			else
			{
				if (_whenEnd != null)
				{
					_whenEnd(uid);
				}
			}
		});
	}

	/// <summary>
	/// Looks up and stores under cacheKey. A cache hit reports cacheKey, while a download reports
	/// the id the factory passes back.
	/// </summary>
	public void LoadUnitAssetBundleByAssetId(int assetId, int cacheKey, Action<int> _whenEnd, bool isMpBattle = false)
	{
		CheckCache(() => {
			if (UnitFactory.Instance.CachedKey(cacheKey) == false)
			{
				UnitFactory.Instance.AssetBundleDownload(assetId, cacheKey, GameUtility.AssetBundleType.Unit, this, (int id, GameUtility.AssetBundleType type) => {
					if (_whenEnd != null)
					{
						_whenEnd(id);
					}
				}, isMpBattle);

				WWWManager wManager = WWWManager.Instance;
				wManager.StartOperations(this);
			}
			else
			{
				if (_whenEnd != null)
				{
					_whenEnd(cacheKey);
				}
			}
		});
	}

	public void LoadUnitAssetBundle(List<int> uids, Action<int> _whenEnd, Action onCompleted = null)
	{
		CheckCache(() => {
			HashSet<int> keys = new HashSet<int>();
			foreach (int uid in uids)
			{
				if (UnitFactory.Instance.CachedKey(uid))
				{
					if (_whenEnd != null)
					{
						_whenEnd(uid);
					}
				}
				else
				{
					int assetId = UnitUtility.GetAssetId(uid);
					// Only the first uid per asset id is queued, so units sharing a bundle
					// download it once. Later uids with that asset id get no call of their own.
					if (keys.Contains(assetId))
					{
						continue;
					}

					keys.Add(assetId);
					UnitFactory.Instance.AssetBundleDownload(uid, GameUtility.AssetBundleType.Unit, this, (int id, GameUtility.AssetBundleType type) => {
						if (_whenEnd != null)
						{
							_whenEnd(id);
						}
					});
				}
			}

			// onCompleted is kept for Complete only when the manager has queued work; otherwise it
			// runs now.
			if (0 < WWWManager.Instance.Count)
			{
				onDownloadCompleted = onCompleted;

				WWWManager.Instance.StartOperations(this);
			}
			else
			{
				Ext.ActionUtility.SafeInvoke(onCompleted);
			}
		});
	}

	public void LoadUnitAssetBundleByAssetId(List<int> assetIds, Action<int> _whenEnd)
	{
		CheckCache(() => {
			for (int i = 0; i < assetIds.Count; i++)
			{
				int assetId = assetIds[i];
				int key = assetId;

				if (UnitFactory.Instance.CachedKey(key))
				{
					if (_whenEnd != null)
					{
						_whenEnd(assetId);
					}
				}
				else
				{
					UnityEngine.Debug.Log("AssetBundleDownload:id=" + assetId);
					UnitFactory.Instance.AssetBundleDownload(assetId, key, GameUtility.AssetBundleType.Unit, this, (int id, GameUtility.AssetBundleType type) => {
					UnityEngine.Debug.Log("Download:id=" + id);
                    Ext.ActionUtility.SafeInvoke(_whenEnd, id);
					});
				}
			}

			if (0 < WWWManager.Instance.Count)
			{
				WWWManager.Instance.StartOperations(this);
			}
		});
	}

	public void LoadUnitAssetBundleComplite(List<int> uids, Action<WWW_RESULT, WWW_ERROR_CODE> _whenEnd)
	{
		CheckCache(() => {
			// Resets shared state and cancels anything already queued, so only this batch is
			// awaited.
			isCachedAssetBundle = false;
		    loadAssetBundleErrorCode = WWW_ERROR_CODE.Doing;
            whenEnd = _whenEnd;

			WWWManager wwwManager = WWWManager.Instance;
			wwwManager.CancelOperations();

			UnitFactory uFact = UnitFactory.Instance;

			// Counts queued downloads. Each download callback decrements it, and the last one sets
			// isCachedAssetBundle; for example, three new asset ids need three callbacks to reach
			// 0.
			int countingSemaphore = 0;
			this.list_LoadUnitAssetBundleComplite.Clear();
			for (int i = 0; i < uids.Count; i++)
			{
				int uid = uids[i];

				if (uFact.CachedKey(uid))
				{
					continue;
				}

				UnitMasterModel unitMasterModel = MasterManager.Instance.GetUnit(uid);

				if (this.list_LoadUnitAssetBundleComplite.Contains(unitMasterModel.AssetId))
				{
					continue;
				}

				this.list_LoadUnitAssetBundleComplite.Add(unitMasterModel.AssetId);

				countingSemaphore++;

				UnitFactory.Instance.AssetBundleDownload(uid, GameUtility.AssetBundleType.Unit, this, (int id, GameUtility.AssetBundleType type) => {

					if ((--countingSemaphore) == 0)
					{
						isCachedAssetBundle = true;
					}
				});
			}


			// With work queued, CheckLoop reports later. With none, success is reported
			// immediately.
			if (0 < wwwManager.Count)
			{
				wwwManager.StartOperations(this);
				StartCoroutine("CheckLoop");
			}
			else
			{
                if (this.whenEnd != null)
                {
                    this.whenEnd(WWW_RESULT.Success, WWW_ERROR_CODE.Normal);
                    this.whenEnd = null;
                }
            }
		});

	}

    private IEnumerator CheckLoop()
    {
        // Waits a frame at a time until every download callback has run and Complete has replaced
        // Doing.
        while (isCachedAssetBundle == false || loadAssetBundleErrorCode == WWW_ERROR_CODE.Doing)
        {
            yield return 0;
        }

        isCachedAssetBundle = false;

        if (this.whenEnd != null)
        {
            whenEnd(loadAssetBundleResult, loadAssetBundleErrorCode);
            this.whenEnd = null;
        }
    }

    public void LoadUnitAssetBundleWithRetry(List<int> uids, Action<int> _whenEnd,
        Action onCompleted = null, Action beforeRetry = null)
	{
		CheckCache(()=>{
			LoadUnitAssetBundleWithRetryInternal(uids, _whenEnd, onCompleted, beforeRetry);
		} );
	}

	public void LoadUnitAssetBundleWithRetry(int uid, Action<int> _whenEnd,
		Action onCompleted = null, Action beforeRetry = null)
	{
		LoadUnitAssetBundleWithRetry(new List<int>() {uid}, _whenEnd, onCompleted, beforeRetry);
	}

	/// <summary>
	/// Edits the caller's uids in place. Cached and duplicate-asset entries are removed without
	/// advancing i, and callbacks remove ids once cached, so after an error the list holds only
	/// what is still missing. For example, [5, 7, 9] with 5 cached becomes [7, 9] and index 0 is
	/// checked again.
	/// </summary>
	void LoadUnitAssetBundleWithRetryInternal(List<int> uids, Action<int> _whenEnd,
		Action onCompleted, Action beforeRetry)
	{
		HashSet<int> keys = new HashSet<int>();
		int i = 0;
		int c = uids.Count;
		while (i < c)
		{
			int uid = uids[i];
			if (UnitFactory.Instance.CachedKey(uid))
			{
				uids.Remove( uid );
				c = uids.Count;

				if (_whenEnd != null)
				{
					_whenEnd(uid);
				}
			}
			else
			{
				UnitMasterModel unitMasterModel = MasterManager.Instance.GetUnit(uid);

	            if (keys.Contains(unitMasterModel.AssetId))
	            {
	            	uids.Remove( uid );
	            	c = uids.Count;

	                continue;
	            }

	            keys.Add(unitMasterModel.AssetId);

	            UnitFactory.Instance.AssetBundleDownload(uid, GameUtility.AssetBundleType.Unit, this, (int id, GameUtility.AssetBundleType type) => {
					if (UnitFactory.Instance.CachedKey(id))
					{
						uids.Remove( id );

						if (_whenEnd != null)
						{
							_whenEnd(id);
						}
					}
				});
				i++;
			}
		}

		if (0 < WWWManager.Instance.Count)
		{
			onDownloadCompleted = onCompleted;

			// On error, hides open dialogs and shows a retry dialog. Retry hides it, runs
			// beforeRetry and reruns this method on the remaining uids without another cache
			// check.
			onDownloadError = (errorCode) =>
			{
				DialogManager.Instance.Hide(() => DialogManager.Instance.ShowRetryDialog(StringUtility.ERROR_COMMUNICATION_TITLE, StringUtility.COMMUNICATION_GO_RETRY, errorCode, () =>
				{
					DialogManager.Instance.Hide(() =>
					{
						if (beforeRetry != null)
						{
							beforeRetry();
						}

						LoadUnitAssetBundleWithRetryInternal(uids, _whenEnd, onCompleted, beforeRetry);
					});
				}));
			};

			WWWManager.Instance.StartOperations(this);
		}
		else
		{
			if (onCompleted != null)
			{
				onCompleted();
			}
		}
	}

	/// <summary>
	/// Callbacks are copied and cleared before being called, so a callback that starts a new batch,
	/// as the retry path does, keeps the callbacks it installs.
	/// </summary>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
	    this.loadAssetBundleResult = rCode;
	    this.loadAssetBundleErrorCode = errorCode;

		if (rCode == WWW_RESULT.Success)
		{
			Action tempAction = onDownloadCompleted;

			ClearCallback();

			if (tempAction != null)
			{
				tempAction();
			}
		}
		else
		{
			Action<WWW_ERROR_CODE> tempAction = onDownloadError;

			ClearCallback();

			if (tempAction != null)
			{
				tempAction(errorCode);
			}
		}
	}

	private void ClearCallback()
	{
		onDownloadCompleted = null;
		onDownloadError = null;
	}
	#endregion: Checks the cache.
}
