/*
 * Caches sprite, animation and font prefabs that it loads from downloaded asset bundles, keyed by
 * id and version, and keeps pools of badge objects for reuse. A caller usually asks a Cached
 * method whether a usable entry exists. If none does, it starts a download through one of the
 * AssetBundle...Download methods and then reads the result through a Get method once its callback
 * fires. Downloads are queued on WWWManager with this object as the delegate. WWWSuccess hands the
 * bundle to AssetBundleLoad, which picks the asset name by bundle type, loads the asset
 * asynchronously, stores it in that type's cache, unloads the bundle and then runs the caller's
 * callback. Failed and canceled downloads run the same callback without storing anything, so a
 * callback alone does not show that an asset is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonFactory : AbstractFactory, WWWOperationDelegate
{
	/// <summary>
	/// Pairs a loaded prefab with the bundle version it came from. The Cached checks compare this
	/// version against the requested one to reject older entries.
	/// </summary>
	public struct AssetData
	{
		public GameObject asset;

		public int version;

		/// <summary>
		/// Has a null asset and version -1. IsEmpty tests only the asset, so the lookups below pass
		/// Empty as the default that means "not found".
		/// </summary>
		public static AssetData Empty
		{
			get
			{
				return new AssetData(null, -1);
			}
		}

		public bool IsEmpty
		{
			get
			{
				return asset == null;
			}
		}

		public AssetData(GameObject _asset, int _version)
		{
			asset = _asset;
			version = _version;
		}
	}

	/// <summary>
	/// Tag used for assert messages and SaveManager error log entries.
	/// </summary>
	private static string TAG = "CommonFactory";

	/// <summary>
	/// Assigned in GetFontData to fonts that use texture gradients but have no gradient texture of
	/// their own.
	/// </summary>
	public Texture2D gradientTexture;

	/// <summary>
	/// Parent that pooled badge and cell objects are moved under while they are inactive.
	/// </summary>
	public GameObject pool;

	private static CommonFactory instance;

	/// <summary>
	/// Stage icon animation prefabs keyed by stage icon id, with one version held per id.
	/// </summary>
	private Dictionary<int, AssetData> stageIconAnimDictionary = new Dictionary<int, AssetData>(1, UnityUtility.IntComparer);

	/// <summary>
	/// A single slot rather than a map, so only one collabo prefab is held at a time.
	/// </summary>
	private AssetData collaboData = AssetData.Empty;

	private Dictionary<int, AssetData> emblemDictionary = new Dictionary<int, AssetData>(1, UnityUtility.IntComparer);

	private Dictionary<int, AssetData> soulDic = new Dictionary<int, AssetData>(1, UnityUtility.IntComparer);

	/// <summary>
	/// The outer key is the gacha id cast to int and the inner key is the version. Unlike the
	/// AssetData caches, several versions of one id can be held side by side.
	/// </summary>
	private Dictionary<int, Dictionary<int, GameObject>> gachaAssetData = new Dictionary<int, Dictionary<int, GameObject>>(3);

	/// <summary>
	/// Font prefabs keyed by font type and then by version, in the same two-level layout as the
	/// gacha cache.
	/// </summary>
	private Dictionary<GameUtility.FontDataType, Dictionary<int, GameObject>> fontAssetData = new Dictionary<GameUtility.FontDataType, Dictionary<int, GameObject>>();

	private Dictionary<int, AssetData> dialogDictionary = new Dictionary<int, AssetData>(1, UnityUtility.IntComparer);

	/// <summary>
	/// Keyed by version rather than id, because package downloads always use id 1.
	/// </summary>
	private Dictionary<int, AssetData> pkgAssetDictionary = new Dictionary<int, AssetData>();

	/// <summary>
	/// Keyed by version as well, because login bonus downloads always use id 1.
	/// </summary>
	private Dictionary<int, AssetData> loginBonusDic = new Dictionary<int, AssetData>(32, UnityUtility.IntComparer);

	/// <summary>
	/// Keyed by version, because gacha mission downloads always use id 1.
	/// </summary>
	private Dictionary<int, AssetData> gachaMissionDic = new Dictionary<int, AssetData>(32, UnityUtility.IntComparer);

	public GameObject budgeObj;

	public GameObject budgeCellObj;

	public GameObject stageAssetObj;

	/// <summary>
	/// Inactive badges returned by DestroyBudge. CreateBudge reuses these before it instantiates
	/// new ones.
	/// </summary>
	private Stack<GameObject> budgeStack = new Stack<GameObject>();

	/// <summary>
	/// Inactive badge cells returned by DestroyBudgeCell, reused by CreateBudgeCell.
	/// </summary>
	private Stack<GameObject> budgeCellStack = new Stack<GameObject>();

	/// <summary>
	/// Looks the factory up through SingletonMonoBehaviour.GetFactory on first access, and again
	/// after OnDestroy or Dispose has cleared the reference.
	/// </summary>
	public static CommonFactory Instance
	{
		get
		{
			if (instance == null)
			{
				instance = SingletonMonoBehaviour.GetFactory<CommonFactory>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Lets callers test for the factory without triggering the lookup that Instance performs.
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
	/// Returns true when an entry exists and its stored version is at least the requested one. For
	/// example, with version 3 stored, asking for 3 gives true and asking for 4 gives false, so a
	/// newer version sends the caller back to downloading.
	/// </summary>
	public bool CachedStageIcon(int stageIconId, int stageIconVersion)
	{
		AssetData assetData = UnityUtility.GetValue(stageIconAnimDictionary, stageIconId, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (stageIconVersion > assetData.version)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Tries the library cached under stageIconId first. If that id is not cached, or its library
	/// has no clip named stageIconName, it scans every cached library and uses the first one that
	/// has the clip. If no library has the clip, the animator is left unchanged.
	/// </summary>
	public void SetStageIconAnimation(tk2dSpriteAnimator stage, int stageIconId, string stageIconName)
	{
		if (!stageIconAnimDictionary.ContainsKey(stageIconId) || !SetStageIconAnimationSub(stage, stageIconName, stageIconAnimDictionary[stageIconId]))
		{
			foreach (AssetData assetData in stageIconAnimDictionary.Values)
			{
				if (SetStageIconAnimationSub(stage, stageIconName, assetData))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets the animator's library and default clip only when the prefab carries a
	/// tk2dSpriteAnimation and GetClipIdByName finds the clip, where -1 means not found. Returns
	/// whether it set them.
	/// </summary>
	private bool SetStageIconAnimationSub(tk2dSpriteAnimator stage, string stageIconName, AssetData data)
	{
		tk2dSpriteAnimation library = data.asset.GetComponent<tk2dSpriteAnimation>();
		if (library != null)
		{
			int clipIdByName = library.GetClipIdByName(stageIconName);
			if (clipIdByName != -1)
			{
				stage.Library = library;
				stage.DefaultClipId = clipIdByName;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Here the caller supplies the version, whereas the emblem, soul and font downloads read
	/// theirs from MasterManager.
	/// </summary>
	public void AssetBundleStageIconDownload(int stageIconId, int stageIconVersion, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		AssetBundleDownload(stageIconId, stageIconVersion, GameUtility.AssetBundleType.StageIcon, mgrTarget, callback);
	}

	/// <summary>
	/// The required version comes from MasterManager's asset bundle version for this emblem id. The
	/// cache therefore counts as stale whenever master data lists a higher version than the one
	/// stored.
	/// </summary>
	public bool CachedEmblem(int _id)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Emblem, _id);
		AssetData assetData = UnityUtility.GetValue(emblemDictionary, _id, AssetData.Empty);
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
	/// The sprites of the collabo bundle last loaded; null until one is loaded.
	/// </summary>
	public tk2dSpriteCollectionData GetCollaboData()
	{
		if (collaboData.IsEmpty)
		{
			return null;
		}
		return collaboData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// Returns the cached sprite collection whatever its version. Call CachedEmblem first when
	/// freshness matters.
	/// </summary>
	public tk2dSpriteCollectionData GetEmblemIcon(int _id)
	{
		AssetData assetData = UnityUtility.GetValue(emblemDictionary, _id, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// Uses the same MasterManager version that CachedEmblem checks, so a successful load makes
	/// CachedEmblem return true.
	/// </summary>
	public void AssetBundleEmblemIconDownload(int _id, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Emblem, _id);
		AssetBundleDownload(_id, assetBundleVersion, GameUtility.AssetBundleType.Emblem, mgrTarget, callback);
	}

	/// <summary>
	/// Applies the same rule as CachedEmblem, reading the soul version from MasterManager.
	/// </summary>
	public bool CachedSoul(int _id)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Soul, _id);
		AssetData assetData = UnityUtility.GetValue(soulDic, _id, AssetData.Empty);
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
	/// Ignores the version, like GetEmblemIcon.
	/// </summary>
	public tk2dSpriteCollectionData GetSoul(int _id)
	{
		AssetData assetData = UnityUtility.GetValue(soulDic, _id, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// Uses the same MasterManager version as CachedSoul, so a completed load satisfies that check.
	/// </summary>
	public void AssetBundleSoulDownload(int _id, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.Soul, _id);
		AssetBundleDownload(_id, assetBundleVersion, GameUtility.AssetBundleType.Soul, mgrTarget, callback);
	}

	/// <summary>
	/// Requires an exact version match rather than "at least". With versions 2 and 3 held, asking
	/// for 2 gives true and asking for 4 gives false. It also asserts that the id is one of the
	/// four Android gacha ids.
	/// </summary>
	public bool CachedGachaData(GameUtility.GachaId gId, int version)
	{
		GameUtility.Assert(gId == GameUtility.GachaId.NormalAndroid || gId == GameUtility.GachaId.RareAndroid || gId == GameUtility.GachaId.SpecialAndroid || gId == GameUtility.GachaId.ExtraAndroid, TAG, "GachaId Error!!");
		if (gachaAssetData == null)
		{
			return false;
		}
		Dictionary<int, GameObject> versions = UnityUtility.GetValue(gachaAssetData, (int)gId, null);
		if (versions == null)
		{
			return false;
		}
		return versions.ContainsKey(version);
	}

	/// <summary>
	/// Walks from gacha id to version to prefab, returning null at the first level that is missing.
	/// </summary>
	public tk2dSpriteCollectionData GetGachaData(GameUtility.GachaId gId, int version)
	{
		GameUtility.Assert(gId == GameUtility.GachaId.NormalAndroid || gId == GameUtility.GachaId.RareAndroid || gId == GameUtility.GachaId.SpecialAndroid || gId == GameUtility.GachaId.ExtraAndroid, TAG, "GachaId Error!!");
		if (gachaAssetData == null)
		{
			return null;
		}
		Dictionary<int, GameObject> versions = UnityUtility.GetValue(gachaAssetData, (int)gId, null);
		if (versions == null)
		{
			return null;
		}
		GameObject prefab = UnityUtility.GetValue(versions, version, null);
		if (prefab == null)
		{
			return null;
		}
		return prefab.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// The gacha id itself, cast to int, becomes the download id, and AssetBundleLoad casts it back
	/// to build the asset name.
	/// </summary>
	public void AssetBundleGachaDownload(GameUtility.GachaId gId, int version, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		GameUtility.Assert(gId == GameUtility.GachaId.NormalAndroid || gId == GameUtility.GachaId.RareAndroid || gId == GameUtility.GachaId.SpecialAndroid || gId == GameUtility.GachaId.ExtraAndroid, TAG, "GachaId Error!!");
		AssetBundleDownload((int)gId, version, GameUtility.AssetBundleType.Gacha, mgrTarget, callback);
	}

	/// <summary>
	/// Requires an exact match between a held version and the current MasterManager version for
	/// this font type.
	/// </summary>
	public bool CachedFontData(GameUtility.FontDataType aid)
	{
		if (fontAssetData == null)
		{
			return false;
		}
		Dictionary<int, GameObject> versions = UnityUtility.GetValue(fontAssetData, aid, null);
		if (versions == null)
		{
			return false;
		}
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.FontData, (int)aid);
		return versions.ContainsKey(assetBundleVersion);
	}

	/// <summary>
	/// Looks up the prefab for the current MasterManager version. If the font uses texture
	/// gradients but has no gradient texture, it assigns gradientTexture and binds it to the
	/// material's "_GradientTex" property before returning. The prefab is shared, so that
	/// assignment is seen by later callers too. Any exception along the way is caught and reported
	/// as a null result.
	/// </summary>
	public tk2dFontData GetFontData(GameUtility.FontDataType aid)
	{
		try
		{
			if (fontAssetData == null)
			{
				return null;
			}
			int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.FontData, (int)aid);
			Dictionary<int, GameObject> versions = UnityUtility.GetValue(fontAssetData, aid, null);
			if (versions == null)
			{
				return null;
			}
			GameObject prefab = UnityUtility.GetValue(versions, assetBundleVersion, null);
			if (prefab == null)
			{
				return null;
			}
			tk2dFontData fontData = prefab.GetComponent<tk2dFontData>();
			if (fontData.textureGradients && fontData.gradientTexture == null)
			{
				fontData.gradientTexture = gradientTexture;
				fontData.material.SetTexture("_GradientTex", gradientTexture);
			}
			return fontData;
		}
		catch (Exception)
		{
			return null;
		}
	}

	public void AssetBundleFontDownload(GameUtility.FontDataType aid, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		int assetBundleVersion = MasterManager.Instance.GetAssetBundleVersion(GameUtility.AssetBundleType.FontData, (int)aid);
		AssetBundleDownload((int)aid, assetBundleVersion, GameUtility.AssetBundleType.FontData, mgrTarget, callback);
	}

	/// <summary>
	/// Applies the same "stored version at least the requested one" rule as CachedStageIcon, with
	/// the version supplied by the caller.
	/// </summary>
	public bool CachedDialog(int _id, int _version)
	{
		AssetData assetData = UnityUtility.GetValue(dialogDictionary, _id, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (_version > assetData.version)
		{
			return false;
		}
		return true;
	}

	public tk2dSpriteCollectionData GetDialogImage(int _id)
	{
		AssetData assetData = UnityUtility.GetValue(dialogDictionary, _id, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	public void AssetBundleDialogDownload(int id, int version, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		AssetBundleDownload(id, version, GameUtility.AssetBundleType.Dialog, mgrTarget, callback);
	}

	/// <summary>
	/// Checks presence only. Entries are keyed by their own version, so any entry found under _ver
	/// is that exact version.
	/// </summary>
	public bool CachedPackageAssetData(int _ver)
	{
		AssetData assetData = UnityUtility.GetValue(pkgAssetDictionary, _ver, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		return true;
	}

	public tk2dSpriteCollectionData GetPackageAssetData(int _ver)
	{
		AssetData assetData = UnityUtility.GetValue(pkgAssetDictionary, _ver, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// Always uses id 1, so the version alone selects the bundle and keys the cache.
	/// </summary>
	public void AssetBundlePackageDownload(int _ver, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		AssetBundleDownload(1, _ver, GameUtility.AssetBundleType.Package, mgrTarget, callback);
	}

	public bool CachedLoginBonusItem(int _version)
	{
		// The lookup key is the version, matching how loading stores entries.
		AssetData assetData = UnityUtility.GetValue(loginBonusDic, _version, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (_version > assetData.version)
		{
			return false;
		}
		return true;
	}

	public tk2dSpriteCollectionData GetLoginBonusAssetData(int _ver)
	{
		AssetData assetData = UnityUtility.GetValue(loginBonusDic, _ver, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// Uses id 1 like the package download, and the version becomes the cache key.
	/// </summary>
	public void AssetBundleLoginBonusItemDownload(int _version, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		AssetBundleDownload(1, _version, GameUtility.AssetBundleType.LoginBonusItem, mgrTarget, callback);
	}

	/// <summary>
	/// Works like CachedLoginBonusItem, looking up by version.
	/// </summary>
	public bool CachedGachaMissionItem(int _version)
	{
		AssetData assetData = UnityUtility.GetValue(gachaMissionDic, _version, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return false;
		}
		if (_version > assetData.version)
		{
			return false;
		}
		return true;
	}

	public tk2dSpriteCollectionData GetGachaMissionAssetData(int _ver)
	{
		AssetData assetData = UnityUtility.GetValue(gachaMissionDic, _ver, AssetData.Empty);
		if (assetData.IsEmpty)
		{
			return null;
		}
		return assetData.asset.GetComponent<tk2dSpriteCollectionData>();
	}

	/// <summary>
	/// Uses id 1, and the version becomes the cache key.
	/// </summary>
	public void AssetBundleGachaMissionItemDownload(int _version, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		AssetBundleDownload(1, _version, GameUtility.AssetBundleType.GachaMission, mgrTarget, callback);
	}

	/// <summary>
	/// Pops a pooled badge if one is available and otherwise instantiates budgeObj. Either way the
	/// badge is activated before it is returned.
	/// </summary>
	public GameObject CreateBudge()
	{
		GameObject badge = null;
		if (budgeStack.Count > 0)
		{
			badge = budgeStack.Pop();
		}
		else
		{
			badge = (GameObject)UnityEngine.Object.Instantiate(budgeObj);
		}
		if (badge != null)
		{
			badge.Active();
		}
		return badge;
	}

	/// <summary>
	/// Disposes the badge's UnitBadgeItemController, moves the object under pool, deactivates it
	/// and pushes it for reuse. Null is ignored. Any other object passed here must carry that
	/// controller, because Dispose is called on it without a check.
	/// </summary>
	public void DestroyBudge(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		UnitBadgeItemController badge = obj.GetComponent<UnitBadgeItemController>();
		badge.Dispose();
		obj.transform.parent = pool.transform;
		obj.Deactive();
		budgeStack.Push(obj);
	}

	/// <summary>
	/// Follows the same pooling path as CreateBudge, using budgeCellObj and budgeCellStack.
	/// </summary>
	public GameObject CreateBudgeCell()
	{
		GameObject cell = null;
		if (budgeCellStack.Count > 0)
		{
			cell = budgeCellStack.Pop();
		}
		else
		{
			cell = (GameObject)UnityEngine.Object.Instantiate(budgeCellObj);
		}
		if (cell != null)
		{
			cell.Active();
		}
		return cell;
	}

	/// <summary>
	/// Unlike DestroyBudge, this tolerates an object without a UnitBadgeCellController and still
	/// pools it.
	/// </summary>
	public void DestroyBudgeCell(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		UnitBadgeCellController cell = obj.GetComponent<UnitBadgeCellController>();
		if (cell != null)
		{
			cell.Dispose();
		}
		obj.transform.parent = pool.transform;
		obj.Deactive();
		budgeCellStack.Push(obj);
	}

	/// <summary>
	/// Gets an operation bound to this factory as its delegate and to the caller's mgrTarget, fills
	/// in id, type, version and callback, and queues it. The result arrives later through
	/// WWWSuccess, WWWFailed or WWWCancel.
	/// </summary>
	private void AssetBundleDownload(int id, int version, GameUtility.AssetBundleType type, WWWManagerDelegate mgrTarget, AssetBundleLoadCallBack callback = null)
	{
		WWWManager instance = WWWManager.Instance;
		WWWAssetBundleOperation operation = WWWManager.GetOperation<WWWAssetBundleOperation>(this, mgrTarget);
		operation.Id = id;
		operation.Initialize(id, type, version, callback);
		instance.SetOperation(operation);
	}

	/// <summary>
	/// Passes the downloaded bundle and the operation's id, version and type to AssetBundleLoad.
	/// The wrapper runs the caller's callback first and whenEnd second, so whenEnd fires only after
	/// the load has finished, whether it stored a prefab or logged an error.
	/// </summary>
	public void WWWSuccess(WWWOperation op, Action whenEnd)
	{
		WWWAssetBundleOperation assetOp = op as WWWAssetBundleOperation;
		AssetBundle vals = op.GetVals<AssetBundle>();
		AssetBundleLoad(vals, assetOp.AssetId, assetOp.Version, assetOp.Type, delegate(int id, GameUtility.AssetBundleType type)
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
	/// Each branch builds the expected asset name for its type, checks that the bundle contains
	/// that name, loads the asset asynchronously through AssetLoadHelper and stores the prefab in
	/// that type's cache. A missing name, or a result that is not a GameObject, records an asset
	/// error in SaveManager. When the name is missing, onLoadEnd is called directly, so the
	/// callback still runs. A type that matches no branch returns without unloading the bundle or
	/// calling callBack.
	/// </summary>
	private void AssetBundleLoad(AssetBundle asset, int id, int version, GameUtility.AssetBundleType type, AssetBundleLoadCallBack callBack)
	{
		// Creates the helper component on this object the first time and reuses it afterwards.
		AssetLoadHelper assetLoadHelper = base.gameObject.GetComponent<AssetLoadHelper>();
		if (assetLoadHelper == null)
		{
			assetLoadHelper = AssetLoadHelper.Create(base.gameObject);
		}
		// Unload(false) releases the bundle but keeps objects already loaded from it, so the
		// cached prefab stays usable. The callback runs afterwards with the original id and type.
		Action onLoadEnd = delegate
		{
			asset.Unload(false);
			if (callBack != null)
			{
				callBack(id, type);
			}
		};
		if (type == GameUtility.AssetBundleType.StageIcon)
		{
			// For example, id 5 gives "st05i_anim", and ids of 100 or more print every digit, so
			// 123 gives "st123i_anim".
			string name = $"st{id:D2}i_anim";
			if (!asset.Contains(name))
			{
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			// onLoadEnd is handed to the load operation before the request is added to it, and the
			// per-request handler below stores the prefab.
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Overwrites any earlier entry for this id, even one with a higher version.
					stageIconAnimDictionary[id] = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.Gacha)
		{
			string name = GameUtility.GachaAssetName((GameUtility.GachaId)id);
			if (!asset.Contains(name))
			{
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Adds this version to the id's existing map, so earlier versions stay cached
					// next to it.
					Dictionary<int, GameObject> versions = UnityUtility.GetValue(gachaAssetData, id, null);
					if (versions == null)
					{
						versions = new Dictionary<int, GameObject>(UnityUtility.IntComparer);
					}
					versions[version] = prefab;
					gachaAssetData[id] = versions;
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.FontData)
		{
			string name = GameUtility.FontAssetName((GameUtility.FontDataType)id);
			if (!asset.Contains(name))
			{
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Like the gacha cache, this keeps earlier versions of the font and adds or
					// replaces only this one.
					Dictionary<int, GameObject> versions = UnityUtility.GetValue(fontAssetData, (GameUtility.FontDataType)id, null);
					if (versions == null)
					{
						versions = new Dictionary<int, GameObject>();
					}
					versions[version] = prefab;
					fontAssetData[(GameUtility.FontDataType)id] = versions;
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.Emblem)
		{
			// For example, id 7 gives "em07".
			string name = $"em{id:D2}";
			if (!asset.Contains(name))
			{
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Overwrites any earlier emblem entry for this id, regardless of version.
					emblemDictionary[id] = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.Collabo)
		{
			// One collabo bundle at a time; a newer download replaces the held one.
			string name = GameUtility.CollaboAssetName();
			if (!asset.Contains(name))
			{
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Replaces the previous collabo prefab whatever its version. GetCollaboData
					// does not check the stored version.
					collaboData = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.Dialog)
		{
			// Only the last four digits take part in the name, so id 12345 gives "dlg2345" and id
			// 7 gives "dlg0007". The cache is still keyed by the full id.
			string name = $"dlg{id % 10000:D4}";
			if (!asset.Contains(name))
			{
				asset.Unload(false);
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					dialogDictionary[id] = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.Package)
		{
			// Every package bundle holds an asset of this same fixed name, and only the version
			// tells them apart.
			string name = $"pkg01";
			if (!asset.Contains(name))
			{
				asset.Unload(false);
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Keyed by version, matching CachedPackageAssetData and GetPackageAssetData.
					pkgAssetDictionary[version] = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.LoginBonusItem)
		{
			// Uses a fixed asset name like the package branch, with the version distinguishing
			// bundles.
			string name = $"lb00001";
			if (!asset.Contains(name))
			{
				asset.Unload(false);
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Keyed by version, matching the login bonus lookups.
					loginBonusDic[version] = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.GachaMission)
		{
			// Uses a fixed name, and the version distinguishes bundles.
			string name = $"gm00001";
			if (!asset.Contains(name))
			{
				asset.Unload(false);
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Keyed by version, matching the gacha mission lookups.
					gachaMissionDic[version] = new AssetData(prefab, version);
				}
			});
		}
		else if (type == GameUtility.AssetBundleType.Soul)
		{
			// Only the last two digits take part in the name, so id 107 gives 107 % 100 = 7 and
			// the name "soul07". The cache entry is still stored under the full id 107.
			string name = $"soul{id % 100:D2}";
			if (!asset.Contains(name))
			{
				asset.Unload(false);
				SaveManager.Instance.SaveAssetError(true);
				SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_01 + name, WWW_ERROR_CODE.AssetBundleNoContents);
				onLoadEnd();
				return;
			}
			AssetLoadHelper.AssetLoadOperaion loadOperation = assetLoadHelper.GetLoadOperation(onLoadEnd);
			AssetBundleRequest request = asset.LoadAssetAsync<GameObject>(name);
			loadOperation.AddOperation(request, delegate
			{
				GameObject prefab = request.asset as GameObject;
				if (prefab == null)
				{
					SaveManager.Instance.SaveAssetError(true);
					SaveManager.Instance.SaveErrorLog(TAG, StringUtility.ASSET_ERROR_03 + name, WWW_ERROR_CODE.AssetBundleNoPrefabs);
				}
				else
				{
					// Overwrites any earlier soul entry for this id.
					soulDic[id] = new AssetData(prefab, version);
				}
			});
		}
	}

	/// <summary>
	/// Reports the id and type through the caller's callback without touching any cache, so the
	/// caller has to re-check with a Cached method. Unlike WWWSuccess, there is no whenEnd here.
	/// </summary>
	public void WWWCancel(WWWOperation op)
	{
		WWWAssetBundleOperation assetBundleOp = op as WWWAssetBundleOperation;
		if (assetBundleOp.CallBack != null)
		{
			assetBundleOp.CallBack(assetBundleOp.AssetId, assetBundleOp.Type);
		}
	}

	/// <summary>
	/// Behaves the same as WWWCancel: the callback runs and nothing is stored.
	/// </summary>
	public void WWWFailed(WWWOperation op)
	{
		WWWAssetBundleOperation assetBundleOp = op as WWWAssetBundleOperation;
		if (assetBundleOp.CallBack != null)
		{
			assetBundleOp.CallBack(assetBundleOp.AssetId, assetBundleOp.Type);
		}
	}

	/// <summary>
	/// Returns the object assigned to the public field, without any caching or pooling.
	/// </summary>
	public GameObject GetStageAssetObj()
	{
		return stageAssetObj;
	}

	/// <summary>
	/// Clears only the stage icon cache and drops the singleton reference. The other caches and
	/// both badge pools stay as they are, and the next access to Instance looks the factory up
	/// again.
	/// </summary>
	public override void Dispose()
	{
		stageIconAnimDictionary.Clear();
		instance = null;
	}
}
