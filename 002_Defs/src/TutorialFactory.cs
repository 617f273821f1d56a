/*
 * Downloads tutorial asset bundles and keeps each bundle's prefab in a small in-memory cache keyed
 * by asset id. LoadTutorialAssetBundles first lets CheckCache empty the whole cache and wait for
 * Resources.UnloadUnusedAssets when the new ids would push it past two entries. It then queues a
 * WWWManager operation for each uncached id and starts them. WWWSuccess hands each bundle to
 * AssetBundleLoad, which stores the prefab, and Complete reports the overall result to the
 * callbacks saved by the latest load made without a manager delegate.
 */
using Ext;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialFactory : AbstractFactory, WWWOperationDelegate, WWWManagerDelegate
{
	/// <summary>
	/// False when the id is not cached or the cached object has no tk2dSpriteCollectionData.
	/// </summary>
	public bool TryGetTutorial(int assetId, out tk2dSpriteCollectionData data)
	{
		GameObject tutorialObj;
		if (!this.tutorialDictionary.TryGetValue(assetId, out tutorialObj))
		{
			data = null;
			return false;
		}
		data = tutorialObj.GetComponent<tk2dSpriteCollectionData>();
		return data != null;
	}

	/// <summary>
	/// Builds and initializes the operation but does not queue it; the caller passes it to
	/// WWWManager.
	/// </summary>
	public WWWAssetBundleOperation GetAssetBundleDownloadOperation(int assetId, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		GameUtility.AssetBundleType tutorial = GameUtility.AssetBundleType.Tutorial;
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(tutorial, assetId);
		WWWAssetBundleOperation operation = WWWManager.GetOperation<WWWAssetBundleOperation>(this, mgrTarget);
		operation.Initialize(assetId, tutorial, assetBundleVersion, callback);
		return operation;
	}

	private void AssetBundleLoad(AssetBundle asset, int assetId, AssetBundleLoadCallBack callBack)
	{
		GameUtility.AssetBundleType type = GameUtility.AssetBundleType.Tutorial;
		AssetLoadHelper assetLoadHelper = base.gameObject.GetComponent<AssetLoadHelper>();
		if (assetLoadHelper == null)
		{
			assetLoadHelper = AssetLoadHelper.Create(base.gameObject);
		}
		Action whenEnd = delegate
		{
			asset.Unload(false);
			if (callBack != null)
			{
				callBack(assetId, type);
			}
		};
		string name = string.Format("ttr{0}", assetId);
		// When the prefab is missing, a fatal error is reported and whenEnd is not called here, so
		// the bundle is not unloaded and the callback does not run.
		if (asset.Contains(name))
		{
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(whenEnd);
			AssetBundleRequest abr = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(abr, delegate
			{
				GameObject tutorialObj = abr.asset as GameObject;
				if (tutorialObj == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TutorialFactory.Tag, StringUtility.ASSET_ERROR_03, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Overwrites any earlier prefab for the same id.
					this.tutorialDictionary[assetId] = tutorialObj;
				}
			});
		}
		else
		{
			GameUtility.FatalError(TutorialFactory.Tag, "Asset not found:" + name);
		}
	}

	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
		// The caller's callback receives the operation's Id and Type, not the id passed to this
		// inner delegate.
		this.AssetBundleLoad(op.GetVals<AssetBundle>(), assetOp.AssetId, delegate(int id, GameUtility.AssetBundleType type)
		{
			if (assetOp.CallBack != null)
			{
				assetOp.CallBack(assetOp.Id, assetOp.Type);
			}
			if (whenEnd != null)
			{
				whenEnd();
			}
		});
	}


	public void WWWCancel(WWWOperation op)
	{
		WWWAssetBundleOperation wwwassetBundleOperation = op as WWWAssetBundleOperation;
		if (wwwassetBundleOperation.CallBack != null)
		{
			wwwassetBundleOperation.CallBack(wwwassetBundleOperation.Id, wwwassetBundleOperation.Type);
		}
	}

	public void WWWFailed(WWWOperation op)
	{
		WWWAssetBundleOperation wwwassetBundleOperation = op as WWWAssetBundleOperation;
		if (wwwassetBundleOperation.CallBack != null)
		{
			wwwassetBundleOperation.CallBack(wwwassetBundleOperation.Id, wwwassetBundleOperation.Type);
		}
	}

	public bool CachedKey(int id)
	{
		return this.tutorialDictionary.ContainsKey(id);
	}

	public int CacheCount
	{
		get
		{
			return this.tutorialDictionary.Count;
		}
	}

	public static TutorialFactory Instance
	{
		get
		{
			if (TutorialFactory.instance == null)
			{
				TutorialFactory.instance = SingletonMonoBehaviour.GetFactory<TutorialFactory>();
			}
			return TutorialFactory.instance;
		}
	}

	/// <summary>
	/// Restarting the coroutine by name means a second call during an unload replaces the stored
	/// callback, and the earlier callback never runs.
	/// </summary>
	public void CacheClear(Action whenEnd)
	{
		this.tutorialDictionary.Clear();
		this.whenUnloadUnusedAssetsEnd = whenEnd;
		base.StopCoroutine("UnloadUnusedAssets");
		base.StartCoroutine("UnloadUnusedAssets");
	}

	/// <summary>
	/// Waits one fixed update, starts the unload, then polls every frame until it is done before
	/// calling the stored callback.
	/// </summary>
	private IEnumerator UnloadUnusedAssets()
	{
		yield return new WaitForFixedUpdate();
		AsyncOperation async = Resources.UnloadUnusedAssets();
		while (!async.isDone)
		{
			yield return null;
		}
		if (this.whenUnloadUnusedAssetsEnd != null)
		{
			this.whenUnloadUnusedAssetsEnd();
		}
		yield break;
	}

	/// <summary>
	/// Clears everything when the cache would exceed CacheCountMax after adding the uncached ids.
	/// With 2 cached and ids {5, 6}, where 5 is cached: 2 + 2 - 1 = 3 &gt; 2, so it clears. With 1
	/// cached and one new id: 1 + 1 - 0 = 2, so whenEnd runs at once.
	/// </summary>
	private void CheckCache(int[] tutorialIds, Action whenEnd)
	{
		int cachedCount = 0;
		foreach (int key in tutorialIds)
		{
			if (this.tutorialDictionary.ContainsKey(key))
			{
				cachedCount++;
			}
		}
		if (CacheCountMax < this.CacheCount + tutorialIds.Length - cachedCount)
		{
			this.CacheClear(whenEnd);
		}
		else if (whenEnd != null)
		{
			whenEnd();
		}
	}

	public void LoadTutorialAssetBundle(int tutorialId, Action _whenEnd, Action<WWW_ERROR_CODE> _whenFail, WWWManagerDelegate mgrTarget = null, AssetBundleLoadCallBack _callback = null, bool isStartOperation = true, bool checkCache = true)
	{
		this.LoadTutorialAssetBundles(new int[]
		{
			tutorialId
		}, _whenEnd, _whenFail, mgrTarget, _callback, isStartOperation, checkCache);
	}

	public void LoadTutorialAssetBundles(int[] tutorialIds, Action _whenEnd, Action<WWW_ERROR_CODE> _whenFail, WWWManagerDelegate mgrTarget = null, AssetBundleLoadCallBack _callback = null, bool isStartOperation = true, bool checkCache = true)
	{
		// Deferred so that it runs only after any cache clear and asset unload triggered by
		// CheckCache have finished.
		Action loadAction = null;
		loadAction = delegate
		{
			WWWManager instance = WWWManager.Instance;
			foreach (int tutorialId in tutorialIds)
			{
				if (!this.CachedKey(tutorialId))
				{
					// Cached ids are skipped; without a manager delegate, this factory receives
					// Complete.
					WWWAssetBundleOperation assetBundleDownloadOperation = this.GetAssetBundleDownloadOperation(tutorialId, (mgrTarget != null) ? mgrTarget : this, _callback);
					if (instance.IsLoading)
					{
						instance.AddOperation(assetBundleDownloadOperation);
					}
					else
					{
						instance.SetOperation(assetBundleDownloadOperation);
					}
				}
			}
			// The callbacks are kept only for loads that use this factory as manager delegate, and
			// they are shared, so a later such call replaces them.
			if (mgrTarget == null)
			{
				this.onWwwCompleted = _whenEnd;
				this.onWwwFail = _whenFail;
			}
			// When nothing is queued, or isStartOperation is false, _whenEnd runs at once without
			// waiting for any download.
			if (0 < instance.Count && isStartOperation)
			{
				instance.StartOperations(this);
			}
			else if (_whenEnd != null)
			{
				_whenEnd();
			}
		};
		if (checkCache)
		{
			this.CheckCache(tutorialIds, delegate
			{
				loadAction();
			});
		}
		else
		{
			loadAction();
		}
	}

	/// <summary>
	/// Receives the overall result of operations started with this factory as manager delegate, and
	/// dispatches it to the stored callbacks.
	/// </summary>
	public void Complete(WWW_RESULT rCode, WWW_ERROR_CODE errorCode)
	{
		if (rCode == WWW_RESULT.SUCCESS)
		{
			ActionUtility.SafeInvoke(this.onWwwCompleted);
		}
		else if (this.onWwwFail != null)
		{
			ActionUtility.SafeInvoke<WWW_ERROR_CODE>(this.onWwwFail, errorCode);
		}
	}

	/// <summary>
	/// Only forgets the static instance; the cached prefabs stay in the dictionary.
	/// </summary>
	public override void Dispose()
	{
		TutorialFactory.instance = null;
	}

	protected override void OnDestroy()
	{
		TutorialFactory.instance = null;
	}

	private const string Tag = "TutorialFactory";

	/// <summary>
	/// CheckCache compares the projected entry count against this limit; loads with checkCache
	/// false bypass it.
	/// </summary>
	private const int CacheCountMax = 2;

	private Action whenUnloadUnusedAssetsEnd;

	private Action onWwwCompleted;

	private Action<WWW_ERROR_CODE> onWwwFail;

	private Dictionary<int, GameObject> tutorialDictionary = new Dictionary<int, GameObject>(UnityUtility.IntComparer);

	private static TutorialFactory instance = null;
}
