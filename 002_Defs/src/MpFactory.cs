/*
 * Pools reusable multiplayer member and settings objects in four stacks. It also caches weather,
 * stamp and map asset-bundle contents per id, together with the bundle version each came from.
 * Callers ask a Cached* method whether the cached version still meets the required version, start
 * the matching *Download method when it does not, and then read assets with the Get* methods.
 * Downloads go through WWWManager with this factory as the operation delegate: WWWSuccess receives
 * the bundle, AssetBundleLoad copies its contents into the dictionary for its type, and the
 * caller's callback runs after that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MpFactory : AbstractFactory, WWWOperationDelegate
{
	/// <summary>
	/// Getting takes a pooled member and calls Recycle on it, or creates a new one when the pool is
	/// empty. Setting calls Dispose on the value before pushing it back, so assigning here is how a
	/// caller returns a member, and the caller must stop using it afterwards.
	/// </summary>
	public MpRtMemberModel rt_member
	{
		get
		{
			if (0 < m_mprt_member_stack.Count)
			{
				return m_mprt_member_stack.Pop().Recycle() as MpRtMemberModel;
			}
			return new MpRtMemberModel();
		}
		set
		{
			value.Dispose();
			m_mprt_member_stack.Push(value);
		}
	}

	/// <summary>
	/// Drops pooled members without disposing them again; they were already disposed when they were
	/// pooled.
	/// </summary>
	public void ClearRtMemberPool()
	{
		m_mprt_member_stack.Clear();
	}

	/// <summary>
	/// Resolved on first use through SingletonMonoBehaviour.GetFactory and kept in the static field
	/// until OnDestroy or Dispose clears it.
	/// </summary>
	public static MpFactory Instance
	{
		get
		{
			if (instance == null)
			{
				instance = SingletonMonoBehaviour.GetFactory<MpFactory>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Reads the static field without calling GetFactory, so it can be checked during teardown
	/// without resolving a factory.
	/// </summary>
	public static bool IsNullInstance
	{
		get
		{
			return instance == null;
		}
	}

	protected override void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Empties the four object pools and forgets the static instance; the asset dictionaries are
	/// left filled and are cleared only by AllClearAssetCache.
	/// </summary>
	public override void Dispose()
	{
		ClearRtMemberPool();
		ClearStampSettingPool();
		ClearMsgSettingPool();
		ClearTickerSettingPool();

		instance = null;
	}

	/// <summary>
	/// Same pooling as rt_member, except that the setter pushes the value without calling Dispose
	/// on it.
	/// </summary>
	public MpStampSettings stamp_setting
	{
		get
		{
			if (0 < m_mp_stamp_setting.Count)
			{
				return m_mp_stamp_setting.Pop().Recycle() as MpStampSettings;
			}
			return new MpStampSettings();
		}
		set
		{
			m_mp_stamp_setting.Push(value);
		}
	}

	public void ClearStampSettingPool()
	{
		m_mp_stamp_setting.Clear();
	}

	[SerializeField]
	private GameObject stampListItemPrefab;

	/// <summary>
	/// Creates a new copy of the serialized prefab on every call; these items are not pooled.
	/// </summary>
	public GameObject CreateStampListItem()
	{
		return UnityEngine.Object.Instantiate(stampListItemPrefab);
	}


	/// <summary>
	/// Pooled like stamp_setting: Recycle on reuse, no Dispose on return.
	/// </summary>
	public MpMsgSettings msg_setting
	{
		get
		{
			if (0 < m_mp_msg_setting.Count)
			{
				return m_mp_msg_setting.Pop().Recycle() as MpMsgSettings;
			}
			return new MpMsgSettings();
		}
		set
		{
			m_mp_msg_setting.Push(value);
		}
	}

	public void ClearMsgSettingPool()
	{
		m_mp_msg_setting.Clear();
	}

	public MpTickerSettings ticker_setting
	{
		get
		{
			if (0 < m_mp_ticker_setting.Count)
			{
				return m_mp_ticker_setting.Pop().Recycle() as MpTickerSettings;
			}
			return new MpTickerSettings();
		}
		set
		{
			m_mp_ticker_setting.Push(value);
		}
	}

	[SerializeField]
	private GameObject pool;

	public void ClearTickerSettingPool()
	{
		m_mp_ticker_setting.Clear();
	}

	/// <summary>
	/// After this, every Cached* check returns false until the assets are downloaded again; the
	/// object pools are untouched.
	/// </summary>
	public void AllClearAssetCache()
	{
		if (weatherBgDic != null)
		{
			weatherBgDic.Clear();
		}
		if (weatherMapEffDic != null)
		{
			weatherMapEffDic.Clear();
		}
		if (weatherSeDic != null)
		{
			weatherSeDic.Clear();
		}
		if (weatherIconDictionary != null)
		{
			weatherIconDictionary.Clear();
		}
		if (stampIconDictionary != null)
		{
			stampIconDictionary.Clear();
		}
		if (mapTextureDictionary != null)
		{
			mapTextureDictionary.Clear();
		}
	}

	/// <summary>
	/// True only when an entry exists for the id and its stored version is at least _ver. For
	/// example, a cached version 3 with _ver 4 returns false, so a new download is needed, while
	/// _ver 3 or 2 returns true.
	/// </summary>
	public bool CachedWeatherBgSet(int _id, int _ver)
	{
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(weatherBgDic, _id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (_ver > assetData.version)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns whatever is cached for the id without comparing versions, or null when nothing was
	/// loaded.
	/// </summary>
	public GameObject GetWeatherBgSet(int _id)
	{
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(weatherBgDic, _id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset;
	}

	public GameObject GetWeatherMapEffect(int _id)
	{
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(weatherMapEffDic, _id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset;
	}

	/// <summary>
	/// Same version rule as CachedWeatherBgSet, applied to the map effect cache.
	/// </summary>
	public bool CachedWeatherMapEff(int _id, int _ver)
	{
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(weatherMapEffDic, _id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (_ver > assetData.version)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Null when no clip was stored for the id, which also happens when the weather bundle had no
	/// sound entry.
	/// </summary>
	public AudioClip GetWeatherSeAudioClip(int _id)
	{
		return (!weatherSeDic.ContainsKey(_id)) ? null : weatherSeDic[_id];
	}

	/// <summary>
	/// Background, effect and sound are all loaded from this one bundle, keyed by the same id.
	/// </summary>
	public void AssetBundleWeatherSetDownload(int _id, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpWeather, _id);
		AssetBundleDownload(_id, assetBundleVersion, GameUtility.AssetBundleType.MpWeather, mgrTarget, callback);
	}

	/// <summary>
	/// Unlike the weather checks, the required version comes from MasterManager instead of a
	/// parameter.
	/// </summary>
	public bool CachedWeatherIcon(int _id)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpWeatherIcon, _id);
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(weatherIconDictionary, _id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (assetBundleVersion > assetData.version)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Always reads key 1, whichever id was passed to AssetBundleWeatherIconDownload.
	/// </summary>
	public tk2dSpriteCollectionData GetWeatherIcon()
	{
		int key = 1;
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(weatherIconDictionary, key, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	public void AssetBundleWeatherIconDownload(int _id, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpWeatherIcon, _id);
		AssetBundleDownload(_id, assetBundleVersion, GameUtility.AssetBundleType.MpWeatherIcon, mgrTarget, callback);
	}

	/// <summary>
	/// The stamp bundle is looked up under package id 1, the same key that
	/// AssetBundleStampIconDownload and GetStampSpriteCollection use.
	/// </summary>
	public bool CachedStampIcon()
	{
		int stampPackageId = 1;
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpStamp, stampPackageId);
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(stampIconDictionary, stampPackageId, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (assetBundleVersion > assetData.version)
		{
			return false;
		}
		return true;
	}

	public tk2dSpriteCollectionData GetStampSpriteCollection()
	{
		int key = 1;
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(stampIconDictionary, key, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	public void AssetBundleStampIconDownload(WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int stampPackageId = 1;
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpStamp, stampPackageId);
		AssetBundleDownload(stampPackageId, assetBundleVersion, GameUtility.AssetBundleType.MpStamp, mgrTarget, callback);
	}

	public bool CachedMapTexture(int _event_id)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpMapTexture, _event_id);
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(mapTextureDictionary, _event_id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (assetBundleVersion > assetData.version)
		{
			return false;
		}
		return true;
	}

	public void AssetBundleMapTextureDownload(int _id, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.MpMapTexture, _id);
		AssetBundleDownload(_id, assetBundleVersion, GameUtility.AssetBundleType.MpMapTexture, mgrTarget, callback);
	}

	/// <summary>
	/// Returns every sprite collection on the cached prefab and its children, or null when nothing
	/// is cached for the event.
	/// </summary>
	public tk2dSpriteCollectionData[] GetMapTextureObject(int _event_id)
	{
		CommonFactory.AssetData assetData = UnityUtility.GetValue<int, CommonFactory.AssetData>(mapTextureDictionary, _event_id, CommonFactory.AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponentsInChildren<tk2dSpriteCollectionData>();
	}




	/// <summary>
	/// This factory becomes the operation delegate and mgrTarget the manager delegate. The id,
	/// type, version and callback travel with the operation and come back in WWWSuccess, WWWCancel
	/// or WWWFailed.
	/// </summary>
	private void AssetBundleDownload(int id, int version, GameUtility.AssetBundleType type, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		WWWManager wwwManager = WWWManager.Instance;
		WWWAssetBundleOperation operation = WWWManager.GetOperation<WWWAssetBundleOperation>(this, mgrTarget);
		operation.Id = id;
		operation.Initialize(id, type, version, callback);
		wwwManager.SetOperation(operation);
	}



	/// <summary>
	/// Order on success: AssetBundleLoad's end action unloads the bundle, then the caller's
	/// CallBack runs, then the manager's whenEnd.
	/// </summary>
	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
		this.AssetBundleLoad(op.GetVals<AssetBundle>(), assetOp, delegate(int id, GameUtility.AssetBundleType type)
		{
			if (assetOp.CallBack != null)
			{
				assetOp.CallBack(id, type);
			}
			if (whenEnd != null)
			{
				whenEnd();
			}
		});
	}


	/// <summary>
	/// Chooses asset names and target dictionaries by the operation's type. The shared end action
	/// calls Unload(false), which frees the bundle but keeps the assets already loaded from it, and
	/// then reports the id and type. A type that no branch handles starts no load and never runs
	/// the end action.
	/// </summary>
	private void AssetBundleLoad(AssetBundle asset, WWWAssetBundleOperation assetOp, AssetBundleLoadCallBack callBack)
	{
		int id = assetOp.AssetId;
		int version = assetOp.Version;
		GameUtility.AssetBundleType type = assetOp.Type;
		// Reuses the AssetLoadHelper on this GameObject and adds one only the first time.
		AssetLoadHelper assetLoadHelper = base.gameObject.GetComponent<AssetLoadHelper>();
		if (assetLoadHelper == null)
		{
			assetLoadHelper = AssetLoadHelper.Create(base.gameObject);
		}
		Action whenEnd = delegate ()
		{
			asset.Unload(false);
			if (callBack != null)
			{
				callBack(id, type);
			}
		};
		if (type == GameUtility.AssetBundleType.MpStamp)
		{
			string name = string.Format("stamp", new object[0]);
			this.LoadAndSetDicAssetBundle(asset, name, id, version, assetLoadHelper, whenEnd, this.stampIconDictionary, false);
		}
		if (type == GameUtility.AssetBundleType.MpWeatherIcon)
		{
			string name2 = string.Format("wi", new object[0]);
			this.LoadAndSetDicAssetBundle(asset, name2, id, version, assetLoadHelper, whenEnd, this.weatherIconDictionary, false);
		}
		else if (type == GameUtility.AssetBundleType.MpWeather)
		{
			string weatherBgPrefabName = GetWeatherBgPrefabName(id);
			string weatherMapEffPrefabName = GetWeatherMapEffPrefabName(id);
			string weatherMapSeName = GetWeatherMapSeName(id);
			// The sound gets its own load operation with an empty end action, so it takes no part
			// in the end action that unloads the bundle. A missing sound is allowed.
			LoadWeatherSoundWithoutUnloadAsset (asset, weatherMapSeName, id, version, assetLoadHelper, weatherSeDic, true);
			// Background and effect share one load operation and so one end action. Both must be
			// in the bundle; index 0 goes to weatherBgDic and index 1 goes to weatherMapEffDic.
			LoadAndSetDicAssetBundleMultipleContents(asset,
			                                         new string[] {
				weatherBgPrefabName, 
				weatherMapEffPrefabName
			}, id, version, assetLoadHelper, whenEnd, new Dictionary<int, CommonFactory.AssetData>[] {
				this.weatherBgDic, 
				this.weatherMapEffDic
			}, new bool[] {
				false, 
				false
			});
		}
		else if (type == GameUtility.AssetBundleType.MpMapTexture)
		{
			// The name comes from the shared file name format table, filled with the id through
			// NumString.
			string name3 = string.Format(WWWAssetBundleOperation.FileName_formats[16], UnityUtility.NumString(id));
			this.LoadAndSetDicAssetBundle(asset, name3, id, version, assetLoadHelper, whenEnd, this.mapTextureDictionary, false);
		}
	}

	/// <summary>
	/// The name is built from the id through NumString. These three names must match the entries
	/// inside the weather bundle, or AssetBundleLoad logs missing content (or, for the sound, skips
	/// it).
	/// </summary>
	public string GetWeatherBgPrefabName(int id)
	{
		return string.Format("map_bw{0:D4}", UnityUtility.NumString(id));
	}

	public string GetWeatherMapEffPrefabName(int id)
	{
		return string.Format("map_eff{0:D4}", UnityUtility.NumString(id));
	}

	public string GetWeatherMapSeName(int id)
	{
		return string.Format("se{0:D4}", UnityUtility.NumString(id));
	}

	/// <summary>
	/// Wraps the single name, dictionary and flag in one-element arrays.
	/// </summary>
	private void LoadAndSetDicAssetBundle(AssetBundle asset, string name, int id, int version, AssetLoadHelper assetLoadHelper, Action whenEnd, Dictionary<int, CommonFactory.AssetData> endSetDic, bool allowNotFound)
	{
		this.LoadAndSetDicAssetBundleMultipleContents(asset, new string[]
		                                              {
			name
		}, id, version, assetLoadHelper, whenEnd, new Dictionary<int, CommonFactory.AssetData>[]
		                                              {
			endSetDic
		}, new bool[]
		                                              {
			allowNotFound
		});
	}

	/// <summary>
	/// names, endSetDic and allowNotFounds are read at the same index, so they must all have the
	/// same length. Each name found gets an async load whose result is stored under id with the
	/// version. A missing name is skipped when its flag allows it; otherwise it is logged, whenEnd
	/// is called at once and the remaining names are not loaded.
	/// </summary>
	private void LoadAndSetDicAssetBundleMultipleContents(AssetBundle asset, string[] names, int id, int version, AssetLoadHelper assetLoadHelper, Action whenEnd, Dictionary<int, CommonFactory.AssetData>[] endSetDic, bool[] allowNotFounds)
	{
		AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(whenEnd);
		for (int i = 0; i < names.Length; i++)
		{
			if (!asset.Contains(names[i]))
			{
				if (allowNotFounds[i])
				{
					continue;
				}
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + names[i], WWW_ERROR_CODE.AssetBundleNoContents);
				whenEnd();
				return;
			}
			else
			{
				AssetBundleRequest abr = asset.LoadAssetAsync<GameObject>(names[i]);
				// Copied into locals so that each closure keeps the dictionary and name of its own
				// iteration.
				Dictionary<int, CommonFactory.AssetData> dic = endSetDic[i];
				string assetName = names[i];
				loadOperation.AddOperation(abr, delegate ()
				                           {
					GameObject prefab = abr.asset as GameObject;
					// A result that is not a GameObject is logged and leaves the dictionary
					// unchanged, so the matching Cached* check keeps returning false.
					if (prefab == null)
					{
						SaveManager.Instance.SaveAssetError(true);
						SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + assetName, WWW_ERROR_CODE.AssetBundleNoPrefabs);
						return;
					}
					// Overwrites any older entry for the id, so a reload replaces an outdated
					// version.
					dic[id] = new CommonFactory.AssetData(prefab, version);
				});
			}
		}
	}

	/// <summary>
	/// Same flow as the multiple-contents loader for a single AudioClip, with two differences: the
	/// end action is empty, and a missing entry returns without any end action. This method
	/// therefore never unloads the bundle or reports completion. The clip is stored without a
	/// version.
	/// </summary>
	private void LoadWeatherSoundWithoutUnloadAsset(AssetBundle asset, string name, int id, int version, AssetLoadHelper assetLoadHelper, Dictionary<int, AudioClip> endSetDic, bool allowNotFounds)
	{
		AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(delegate()
		    {
			return;
		});

		if (!asset.Contains(name))
		{
			if(allowNotFounds)
			{
				return;
			}
			SaveManager.Instance.SaveAssetError(true);
			SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
			return;
		}
		else
		{
			AssetBundleRequest abr = asset.LoadAssetAsync<AudioClip>(name);
			Dictionary<int, AudioClip> dic = endSetDic;
			loadOperation.AddOperation(abr, delegate ()
			                           {
				AudioClip audioClip = null;
				audioClip = abr.asset as AudioClip;
				if (audioClip == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
					return;
				}
				dic[id] = audioClip;
			});
		}
	} 



	/// <summary>
	/// Reports the same id and type that a success would. Nothing is cached, so a later Cached*
	/// check still returns false.
	/// </summary>
	public void WWWCancel(WWWOperation op)
	{
		WWWAssetBundleOperation wwwassetBundleOperation = op as WWWAssetBundleOperation;
		if (wwwassetBundleOperation.CallBack != null)
		{
			wwwassetBundleOperation.CallBack(wwwassetBundleOperation.AssetId, wwwassetBundleOperation.Type);
		}
	}

	/// <summary>
	/// Same reporting as WWWCancel.
	/// </summary>
	public void WWWFailed(WWWOperation op)
	{
		WWWAssetBundleOperation wwwassetBundleOperation = op as WWWAssetBundleOperation;
		if (wwwassetBundleOperation.CallBack != null)
		{
			wwwassetBundleOperation.CallBack(wwwassetBundleOperation.AssetId, wwwassetBundleOperation.Type);
		}
	}

	/// <summary>
	/// The capacity of 20 is only initial; the stacks grow without a limit.
	/// </summary>
	private Stack<MpRtMemberModel> m_mprt_member_stack = new Stack<MpRtMemberModel>(20);

	private Stack<MpStampSettings> m_mp_stamp_setting = new Stack<MpStampSettings>(20);
	private Stack<MpMsgSettings> m_mp_msg_setting = new Stack<MpMsgSettings>(20);
	private Stack<MpTickerSettings> m_mp_ticker_setting = new Stack<MpTickerSettings>(20);

	private static MpFactory instance;

	private static string TAG = "MpFactory";

	/// <summary>
	/// Each value pairs the loaded prefab with the bundle version it came from; the Cached* methods
	/// compare that version.
	/// </summary>
	private Dictionary<int, CommonFactory.AssetData> weatherBgDic = new Dictionary<int, CommonFactory.AssetData>(32, UnityUtility.IntComparer);

	private Dictionary<int, CommonFactory.AssetData> weatherMapEffDic = new Dictionary<int, CommonFactory.AssetData>(32, UnityUtility.IntComparer);

	/// <summary>
	/// Holds only clips, with no version, so sounds have no version check.
	/// </summary>
	private Dictionary<int, AudioClip> weatherSeDic = new Dictionary<int, AudioClip>(32, UnityUtility.IntComparer);

	private Dictionary<int, CommonFactory.AssetData> weatherIconDictionary = new Dictionary<int, CommonFactory.AssetData>(1, UnityUtility.IntComparer);

	private Dictionary<int, CommonFactory.AssetData> stampIconDictionary = new Dictionary<int, CommonFactory.AssetData>(1, UnityUtility.IntComparer);

	private Dictionary<int, CommonFactory.AssetData> mapTextureDictionary = new Dictionary<int, CommonFactory.AssetData>(2, UnityUtility.IntComparer);
}
