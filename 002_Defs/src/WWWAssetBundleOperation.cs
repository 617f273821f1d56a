/*
 * Builds the download address for one asset bundle and hands back the loaded bundle. Initialize
 * stores the id, type, version and callback, then SetURL composes Url from the domain, a platform
 * folder, a per-type directory, an optional version folder, the file name, a platform suffix and
 * the bundle extension. FileName picks the name through the static tables, which are indexed by
 * the AssetBundleType value, so each table position must match that enum's order. Cached asks
 * Unity's cache about the Url and version pair once and keeps the answer. Routine starts the
 * bundle request, and GetVals returns the downloaded AssetBundle or null.
 */
using System;
using System.Text;
using UnityEngine;

public class WWWAssetBundleOperation : WWWOperation
{
	public WWWAssetBundleOperation()
	{
	}

	public int Version
	{
		get { return this.version; }
	}

	public int AssetId
	{
		get { return this.assetId; }
	}

	public GameUtility.AssetBundleType Type
	{
		get { return this.type; }
	}

	public AssetBundleLoadCallBack CallBack
	{
		get { return this.callback; }
	}

	/// <summary>
	/// Call this before Routine or Cached, because Url is only set here through SetURL.
	/// </summary>
	public void Initialize(int _assetId, GameUtility.AssetBundleType type, int version, AssetBundleLoadCallBack m = null)
	{
		this.assetId = _assetId;
		this.version = version;
		this.type = type;
		this.callback = m;
		this.SetURL();
	}

	private void SetURL()
	{
		base.Timeout = -1f;
		// Resetting the length reuses the builder, so a second Initialize replaces the address
		// instead of appending to the old one.
		this.url_sb.Length = 0;
		string platformDir = "pc";
		string platformSuffix = "_p";
		// Every platform other than IPhonePlayer, including editor and desktop players, falls into
		// the android folder with the _a suffix.
		switch (UnityEngine.Application.platform)
		{
		case RuntimePlatform.Android:
		default:
			platformDir = "android";
			platformSuffix = "_a";
			break;
		case RuntimePlatform.IPhonePlayer:
			platformDir = "ios";
			platformSuffix = "_i";
			break;
		}
		// Dummy, dialog and login bonus types are tested before version 0, so they always use the
		// remote address even when version is 0. Only dialog omits the version folder. For
		// example, on iOS with the first table entry, assetId 123 and version 5, the address is
		// domain + res/ios/unit/ + the version string + /u00123_i + the extension.
		if (UnityUtility.isDummy(this.type))
		{
			this.url_sb.AppendFormat("{0}res/{1}/{2}/{3}/{4}{5}{6}", new object[]
			{
				WWWManager.Instance.AssetDomain,
				platformDir,
				WWWAssetBundleOperation.SetURL_dir[(int)this.type],
				UnityUtility.NumString(this.version),
				this.FileName,
				platformSuffix,
				GameUtility.AssetBundleExt
			});
		}
		else if (UnityUtility.isDialog(this.type))
		{
			this.url_sb.AppendFormat("{0}res/{1}/{2}/{3}{4}{5}", new object[]
			{
				WWWManager.Instance.AssetDomain,
				platformDir,
				WWWAssetBundleOperation.SetURL_dir[(int)this.type],
				this.FileName,
				platformSuffix,
				GameUtility.AssetBundleExt
			});
		}
		else if (UnityUtility.isLoginBonusItem(this.type))
		{
			this.url_sb.AppendFormat("{0}res/{1}/{2}/{3}/{4}{5}{6}", new object[]
			{
				WWWManager.Instance.AssetDomain,
				platformDir,
				WWWAssetBundleOperation.SetURL_dir[(int)this.type],
				UnityUtility.NumString(this.version),
				this.FileName,
				platformSuffix,
				GameUtility.AssetBundleExt
			});
		}
		else if (this.version == 0)
		{
			// Version 0 reads from GameUtility.LocalAssetBundlePath with no domain and no platform
			// folder, only the type directory, file name, suffix and extension.
			this.url_sb.AppendFormat("{0}/{1}/{2}{3}{4}", new object[]
			{
				GameUtility.LocalAssetBundlePath,
				WWWAssetBundleOperation.SetURL_dir[(int)this.type],
				this.FileName,
				platformSuffix,
				GameUtility.AssetBundleExt
			});
		}
		else
		{
			this.url_sb.AppendFormat("{0}res/{1}/{2}/{3}/{4}{5}{6}", new object[]
			{
				WWWManager.Instance.AssetDomain,
				platformDir,
				WWWAssetBundleOperation.SetURL_dir[(int)this.type],
				UnityUtility.NumString(this.version),
				this.FileName,
				platformSuffix,
				GameUtility.AssetBundleExt
			});
		}
		this.Url = this.url_sb.ToString();
	}

	/// <summary>
	/// Version 0 counts as cached because that bundle comes from the local path. Otherwise the
	/// cache is queried once and the result is kept in cached, so later cache changes are not seen
	/// by this instance.
	/// </summary>
	public bool Cached
	{
		get
		{
			if (this.Version == 0)
			{
				return true;
			}
			if (this.cached < 0)
			{
				this.cached = ((!Caching.IsVersionCached(this.Url, this.Version)) ? 0 : 1);
			}
			return this.cached > 0;
		}
	}

	public override void Routine()
	{
		this.StartAssetBundleRequest();
	}

	/// <summary>
	/// The checks run in order and a later match overwrites an earlier one. For instance,
	/// MpMapTexture matches both of the first two tests and ends up formatted with assetId. If no
	/// check sets a name, the fallback formats assetId modulo the type's FileName_parses entry:
	/// with format u{0:D5} and divisor 3000000, assetId 123 gives u00123.
	/// </summary>
	private string FileName
	{
		get
		{
			string fileName = string.Empty;
			if (UnityUtility.isPackage(this.type) || UnityUtility.isLoginBonusItem(this.type) || UnityUtility.isGachaMission(this.type) || UnityUtility.isMpWeatherIcon(this.type) || UnityUtility.isMpStamp(this.type) || UnityUtility.isMpMapTexture(this.type))
			{
				fileName = WWWAssetBundleOperation.FileName_formats[(int)this.type];
			}
			if (UnityUtility.isTutorial(this.type) || UnityUtility.isSound(this.type) || UnityUtility.isMpWeatherBgSet(this.type) || UnityUtility.isMpMapTexture(this.type))
			{
				fileName = string.Format(WWWAssetBundleOperation.FileName_formats[(int)this.type], this.assetId);
			}
			if (UnityUtility.isDummy(this.type))
			{
				fileName = WWWAssetBundleOperation.FileName_formats[(int)this.type];
			}
			if (UnityUtility.isGacha(this.type))
			{
				// With version 0 the gacha name comes from the table; otherwise GameUtility
				// derives it from assetId as a GachaId.
				fileName = ((this.version != 0) ? GameUtility.GachaAssetName((GameUtility.GachaId)this.assetId) : WWWAssetBundleOperation.FileName_formats[(int)this.type]);
			}
			if (UnityUtility.isFontData(this.type))
			{
				fileName = GameUtility.FontAssetName((GameUtility.FontDataType)this.assetId);
			}
			if (UnityUtility.isCollabo(this.type))
			{
				fileName = GameUtility.CollaboAssetName();
			}
			if (UnityUtility.isStage(this.type))
			{
				// Ids of at most four digits are first reduced by the divisor, and longer ids are
				// used whole. With st{0:D4} and divisor 10000, 1234 gives st1234 and 12345 gives
				// st12345, because D4 only sets a minimum width.
				if (UnityUtility.GetDigitLength(this.assetId) <= 4)
				{
					fileName = string.Format(WWWAssetBundleOperation.FileName_formats[(int)this.type], this.assetId % WWWAssetBundleOperation.FileName_parses[(int)this.type]);
				}
				else
				{
					fileName = string.Format(WWWAssetBundleOperation.FileName_formats[(int)this.type], this.assetId);
				}
			}
			if (string.IsNullOrEmpty(fileName))
			{
				fileName = string.Format(WWWAssetBundleOperation.FileName_formats[(int)this.type], this.assetId % WWWAssetBundleOperation.FileName_parses[(int)this.type]);
			}
			// Lowercasing applies to every branch, so both remote and local addresses carry
			// lowercase file names.
			return fileName.ToLower();
		}
	}

	/// <summary>
	/// A bundle download has no JSON envelope to check, so the reply is always reported as Normal.
	/// </summary>
	protected override WWW_ERROR_CODE Decode(string json)
	{
		return WWW_ERROR_CODE.Normal;
	}

	/// <summary>
	/// Returns null until the request exists, has finished and produced a bundle. Any exception
	/// raised while reading it is swallowed and also yields null. The as cast gives null when T is
	/// not compatible with AssetBundle.
	/// </summary>
	public override T GetVals<T>()
	{
		try
		{
			if (this.www == null)
			{
				return (T)((object)null);
			}
			if (!this.www.isDone)
			{
				return (T)((object)null);
			}
			if (this.www.assetBundle == null)
			{
				return (T)((object)null);
			}
			return this.www.assetBundle as T;
		}
		catch (Exception)
		{
		}
		return (T)((object)null);
	}

	public const string LoginBonusStampAssetName = "lb00001";

	public const string GachaMissionAssetName = "gm00001";

	/// <summary>
	/// Directory per AssetBundleType, indexed by (int)type; the third and fourth entries share the
	/// stage directory.
	/// </summary>
	public static readonly string[] SetURL_dir = new string[]
	{
		"unit",
		"unitIcon",
		"stage",
		"stage",
		"gacha",
		"sound",
		"font",
		"collabo",
		"se",
		"emblem",
		"intruder",
		"dialog",
		"package",
		"tutorial",
		"loginbonus",
		"gachamission",
		"mp_map",
		"mp_stamp",
		"mp_weather",
		"mp_weatherIcon",
		"soul",
		"dummy"
	};

	/// <summary>
	/// Name format per AssetBundleType, indexed by (int)type. An entry containing {0} receives the
	/// asset id, sometimes reduced by FileName_parses.
	/// </summary>
	public static readonly string[] FileName_formats = new string[]
	{
		"u{0:D5}",
		"ui{0:D2}",
		"st{0:D4}",
		"st{0:D2}i_anim",
		"ga01",
		"so{0:D2}",
		string.Empty,
		string.Empty,
		"se{0:D4}",
		"em{0:D2}",
		"ic{0:D3}",
		"dlg{0:D4}",
		"pkg01",
		"ttr{0}",
		"lb00001",
		"gm00001",
		"map{0}",
		"stamp",
		"w{0:D4}",
		"wi",
		"soul{0:D2}",
		"dummy"
	};

	/// <summary>
	/// Divisor per AssetBundleType, indexed like FileName_formats; FileName applies assetId modulo
	/// this value before formatting.
	/// </summary>
	public static readonly int[] FileName_parses = new int[]
	{
		3000000,
		100,
		10000,
		100,
		0,
		0,
		0,
		0,
		10000,
		100,
		1000,
		10000,
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		100,
		0
	};

	private int assetId;

	private GameUtility.AssetBundleType type;

	private AssetBundleLoadCallBack callback;

	/// <summary>
	/// Sized for 512 characters and reused by every SetURL call on this instance.
	/// </summary>
	private StringBuilder url_sb = new StringBuilder(0x200);

	/// <summary>
	/// -1 means the cache has not been asked yet, 0 means the bundle is not cached and 1 means it
	/// is.
	/// </summary>
	private int cached = -1;
}
