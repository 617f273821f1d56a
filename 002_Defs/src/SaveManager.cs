using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class SaveManager : SingletonMonoBehaviour
{
	private ES2Settings _settings;

	private ES2Settings oldSettings;

	private bool isLoadingPcolCache;

	private ES2Writer cacheWriter;

	private ES2Writer dungWriter;

	private ES2Reader dungReader;

	private string pwd;

	private static Func<MasterCache.Type, IntPtr, object> dig;

	[DllImport("bm", EntryPoint = "_savepwd")]
	private static extern void _savepwd(ref IntPtr ptrData, ref int len);

	[DllImport("bm", EntryPoint = "_freePtr")]
	private static extern void _freePtr(ref IntPtr ptrData);

	private readonly string PermanentSaveFilePath = "PermanentSaveFile.txt";

	private readonly string RegisterFilePath = "RegisterFile.txt";

	private readonly string SaveFilePath = "SaveFile.txt";

	private readonly string MenuFilePath = "MenuFile.txt";

	private readonly string CoopFilePath = "CoopFile.txt";

	private readonly string SortFilePath = "SortFile.txt";

	private readonly string SaveDeckPath = "DeckFile";

	private readonly string FavoriteFilePath = "FavoriteFile.txt";

	private readonly string ExtTutorialFilePath = "ExtTutorialFile.txt";

	private readonly string ResumeFilePath = "ResumeFile.txt";

	private readonly string ErrorLogFilePath = "ErrorLogFile.txt";

	private readonly string MailSaveFilePath = "MailSaveFile.txt";

	private readonly string UserRTDataFilePath = "UserRTDataFilePath.txt";

	private readonly string DebugFilePath = "Debug.txt";

	private readonly string DebugLogFilePath = "DebugLog.txt";

	private readonly string PcolSaveFilePath = "PcolCache.txt";

	/// <summary>
	/// Native buffers filled by the models' Save during a cache write. They are freed with
	/// Marshal.FreeHGlobal in ClearPtrs.
	/// </summary>
	private List<IntPtr> bytePtrs = new List<IntPtr>(25);

	/// <summary>
	/// Maps each cache type to the model that decodes one packed record. Keep this list in step
	/// with GetStabSize: a type present in one and not the other breaks reading or writing of that
	/// cache. Unknown types yield null.
	/// </summary>
	private Func<MasterCache.Type, IntPtr, object> LoadCacheAction = delegate (MasterCache.Type _t, IntPtr _p)
	{
		MasterCache.Type type = _t;
		if (type == MasterCache.Type.Unit)
		{
			return UnitMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.Skill)
		{
			return SkillMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.LeaderSkill)
		{
			return LeaderSkillMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.Slate)
		{
			return SlateRewardMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.FieldItem)
		{
			return FieldItemMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.FieldGimmick)
		{
			return FieldGimmickMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.Badge)
		{
			return BadgeMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.FriendBuff)
		{
			return FriendBuffModel.Load(_p);
		}
		if (type == MasterCache.Type.mission)
		{
			return MissionMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.Ability)
		{
			return AbilityMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.UserCognomen)
		{
			return UserCognomenMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.UserEmblem)
		{
			return UserEmblemMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.Purchase)
		{
			return PurchaseMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.AwakenPower)
		{
			return AwakenPowerMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpStamp)
		{
			return MpStampMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpTicker)
		{
			return MpTickerMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpMsg)
		{
			return MpMsgMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpPlayerColor)
		{
			return MpPlayerColorMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpDmy)
		{
			return MpDmyMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpYell)
		{
			return MpYellMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpLock)
		{
			return MpLockMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.MpWeather)
		{
			return MpWeatherMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.SkillEffect)
		{
			return SkillEffectMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.CollaboPeriod)
		{
			return CollaboPeriodMasterModel.Load(_p);
		}
		if (type == MasterCache.Type.GooglePointReward)
		{
			return PointRewardMasterModel.Load(_p);
		}
		return null;
	};

	private List<DungeonStab> dungBytePtrs = new List<DungeonStab>(1024);

	/// <summary>
	/// Version written after Migration finishes. Migration steps compare against this scale.
	/// </summary>
	private readonly int migrationVersion = 660;

	/// <summary>
	/// Created on first use with the key from Pwd. All encrypted file saves in this class share
	/// this one instance.
	/// </summary>
	private ES2Settings settings
	{
		get
		{
			if (_settings == null)
			{
				ES2Settings eS2Settings = new ES2Settings();
				eS2Settings.encrypt = true;
				eS2Settings.encryptionPassword = Pwd;
				eS2Settings.saveLocation = ES2Settings.SaveLocation.File;
				_settings = eS2Settings;
			}
			return _settings;
		}
	}

	/// <summary>
	/// Settings with the older key. They are used only as a fallback when reading or deleting with
	/// the current key fails.
	/// </summary>
	private ES2Settings OldSettings
	{
		get
		{
			if (oldSettings == null)
			{
				ES2Settings eS2Settings = new ES2Settings();
				eS2Settings.encrypt = true;
				eS2Settings.encryptionPassword = password;
				eS2Settings.saveLocation = ES2Settings.SaveLocation.File;
				oldSettings = eS2Settings;
			}
			return oldSettings;
		}
	}

	/// <summary>
	/// Any exception is logged and reported as "not there", so a corrupt file looks the same as a
	/// missing one to the Load methods.
	/// </summary>
	private bool Exists(string path)
	{
		try
		{
			return ES2.Exists(path, settings);
		}
		catch (Exception ex)
		{
			if (!path.StartsWith(CreateUniqueFilePath(ErrorLogFilePath), StringComparison.Ordinal))
			{
				try
				{
					Instance.SaveErrorLog(TAG, $"ExistsError Path:{path}\nStackTrace: {ex.StackTrace}", WWW_ERROR_CODE.ExistsException);
				}
				catch (Exception)
				{
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Falls back to the old key when deleting with the current settings throws.
	/// </summary>
	private void Delete(string path)
	{
		try
		{
			ES2.Delete(path, settings);
		}
		catch (Exception)
		{
			ES2.Delete(path, OldSettings);
		}
	}

	/// <summary>
	/// Every load first tries the current key. On any exception it retries with OldSettings, so
	/// files written under the old key stay readable; if that also fails, the second exception
	/// reaches the caller. The typed Load helpers below follow the same pattern.
	/// </summary>
	private T Load<T>(string path)
	{
		try
		{
			return ES2.Load<T>(path, settings);
		}
		catch (Exception)
		{
			return ES2.Load<T>(path, OldSettings);
		}
	}

	private T[] LoadArray<T>(string path)
	{
		try
		{
			return ES2.LoadArray<T>(path, settings);
		}
		catch (Exception)
		{
			return ES2.LoadArray<T>(path, OldSettings);
		}
	}

	private T[,] Load2DArray<T>(string path)
	{
		try
		{
			return ES2.Load2DArray<T>(path, settings);
		}
		catch (Exception)
		{
			return ES2.Load2DArray<T>(path, OldSettings);
		}
	}

	private Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path)
	{
		try
		{
			return ES2.LoadDictionary<TKey, TValue>(path, settings);
		}
		catch (Exception)
		{
			return ES2.LoadDictionary<TKey, TValue>(path, OldSettings);
		}
	}

	private List<T> LoadList<T>(string path)
	{
		try
		{
			return ES2.LoadList<T>(path, settings);
		}
		catch (Exception)
		{
			return ES2.LoadList<T>(path, OldSettings);
		}
	}

	private HashSet<T> LoadHashSet<T>(string path)
	{
		try
		{
			return ES2.LoadHashSet<T>(path, settings);
		}
		catch (Exception)
		{
			return ES2.LoadHashSet<T>(path, OldSettings);
		}
	}

	/// <summary>
	/// Looked up on first access and cached. OnDestroy resets it so a later access finds the new
	/// instance.
	/// </summary>
	public static SaveManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GetManager<SaveManager>(false);
			}
			return instance;
		}
	}

	public static bool IsNull => instance == null;

	protected override void OnDestroy()
	{
		instance = null;
	}

	public void SaveUUID(string uuid)
	{
		ES2.Save(uuid, PermanentSaveFilePath + "?tag=uuid", settings);
		BackupUUID(uuid);
	}

	private void BackupUUID(string uuid)
	{
		ES2.Save(uuid, "uuid", BackupSetting(isNew: true));
	}

	private bool ExistsBackupUUID => ES2.Exists("uuid", BackupSetting(isNew: true));

	/// <summary>
	/// The UUID backup lives in PlayerPrefs, not in a file, so it survives the save files being
	/// deleted. isNew chooses between the current and the old key.
	/// </summary>
	private ES2Settings BackupSetting(bool isNew = true)
	{
		return new ES2Settings
		{
			encrypt = true,
			encryptionPassword = (isNew ? Pwd : password),
			saveLocation = ES2Settings.SaveLocation.PlayerPrefs
		};
	}

	/// <summary>
	/// Writes only when the value differs from what is stored. A missing uid counts as 0, so saving
	/// 0 never writes.
	/// </summary>
	public void SaveUid(int uid)
	{
		int num = LoadUid();
		if (uid != num)
		{
			ES2.Save(uid, PermanentSaveFilePath + "?tag=uid", settings);
		}
	}

	public void SaveFavoriteUnit(int[] uids)
	{
		ES2.Save(uids, CreateUniqueFilePath(FavoriteFilePath) + "?tag=favorite", settings);
	}

	public void SaveNewUnit(int[] uids)
	{
		ES2.Save(uids, CreateUniqueFilePath(SaveFilePath) + "?tag=new", settings);
	}

	public void SaveEco(int eco)
	{
		ES2.Save(eco, CreateUniqueFilePath(SaveFilePath) + "?tag=eco", settings);
	}

	public void SaveSkip(bool onSkip)
	{
		ES2.Save(onSkip, CreateUniqueFilePath(SaveFilePath) + "?tag=skip", settings);
	}

	public void SaveWebSkip(bool onSkipWeb)
	{
		ES2.Save(onSkipWeb, CreateUniqueFilePath(SaveFilePath) + "?tag=webskip", settings);
	}

	public void SaveWeather(bool weather)
	{
		ES2.Save(weather, CreateUniqueFilePath(SaveFilePath) + "?tag=weather", settings);
	}

	public void SaveComm(bool comm)
	{
		ES2.Save(comm, CreateUniqueFilePath(SaveFilePath) + "?tag=comm", settings);
	}

	public void SaveAgreement(bool agree)
	{
		ES2.Save(agree, PermanentSaveFilePath + "?tag=agreement1", settings);
	}

	public void SavePolicy(bool policy)
	{
		ES2.Save(policy, PermanentSaveFilePath + "?tag=policy1", settings);
	}

	public void SaveAssetError(bool error)
	{
		ES2.Save(error, CreateUniqueFilePath(SaveFilePath) + "?tag=assetError", settings);
	}

	public void SaveTypeIcon(int showFlg)
	{
		ES2.Save(showFlg, CreateUniqueFilePath(SaveFilePath) + "?tag=typeIcon", settings);
	}

	public void SaveAbilityIcon(int showFlg)
	{
		ES2.Save(showFlg, CreateUniqueFilePath(SaveFilePath) + "?tag=abilityIcon", settings);
	}

	public void SaveFlashEffect(bool onShow)
	{
		ES2.Save(onShow, CreateUniqueFilePath(SaveFilePath) + "?tag=flashEffect", settings);
	}

	public void SaveComboSkip(bool onSkip)
	{
		ES2.Save(onSkip, CreateUniqueFilePath(SaveFilePath) + "?tag=comboSkip", settings);
	}

	public void SaveSimpleEffect(bool onSimple)
	{
		ES2.Save(onSimple, CreateUniqueFilePath(SaveFilePath) + "?tag=simpleEffect", settings);
	}

	public void SaveCutIn(bool onShow)
	{
		ES2.Save(onShow, CreateUniqueFilePath(SaveFilePath) + "?tag=cutIn", settings);
	}

	public void SaveAwakenCutIn(bool onShow)
	{
		ES2.Save(onShow, CreateUniqueFilePath(SaveFilePath) + "?tag=awkcutIn", settings);
	}

	/// <summary>
	/// Ignored while LoadPcolCache is reading, so anything triggered during that load cannot
	/// overwrite the file being read.
	/// </summary>
	public void SavePcolCache(string strTsv)
	{
		if (!isLoadingPcolCache)
		{
			ES2.Save(strTsv, CreateUniqueFilePath(PcolSaveFilePath), settings);
		}
	}

	public void SaveArrowAlpha(int alpha)
	{
		ES2.Save(alpha, CreateUniqueFilePath(SaveFilePath) + "?tag=arrowAlpha", settings);
	}

	public void SaveAutoSkill(int flg)
	{
		ES2.Save(flg, CreateUniqueFilePath(SaveFilePath) + "?tag=autoSkill", settings);
	}

	public void SaveAutoBossStop(bool enable)
	{
		ES2.Save(enable, CreateUniqueFilePath(SaveFilePath) + "?tag=autoBossStop", settings);
	}

	public void SaveAutoPlay(bool enable)
	{
		ES2.Save(enable, CreateUniqueFilePath(SaveFilePath) + "?tag=autoPlay", settings);
	}

	public bool LoadAutoPlay()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=autoPlay"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=autoPlay");
		}
		return false;
	}

	public void SaveBtlSpeed(bool onSpeed)
	{
		ES2.Save(onSpeed, CreateUniqueFilePath(SaveFilePath) + "?tag=btlSpeed", settings);
	}

	public void SaveJsonCache(string fileName, string jsonData)
	{
		ES2.Save(jsonData, CreateUniqueFilePath(fileName), settings);
	}

	/// <summary>
	/// The UUID is kept in two places. If the file has it, a missing backup is recreated; if only
	/// the backup has it, the file is restored from it. Null is returned when neither exists.
	/// </summary>
	public string LoadUUID()
	{
		if (Exists(PermanentSaveFilePath + "?tag=uuid"))
		{
			string text = Load<string>(PermanentSaveFilePath + "?tag=uuid");
			if (!ExistsBackupUUID)
			{
				BackupUUID(text);
			}
			return text;
		}
		string text2 = LoadBackupUUID();
		if (!string.IsNullOrEmpty(text2))
		{
			SaveUUID(text2);
		}
		return text2;
	}

	/// <summary>
	/// Tries the current key first, then the old one.
	/// </summary>
	private string LoadBackupUUID()
	{
		if (ExistsBackupUUID)
		{
			try
			{
				return ES2.Load<string>("uuid", BackupSetting());
			}
			catch (Exception)
			{
				return ES2.Load<string>("uuid", BackupSetting(isNew: false));
			}
		}
		return null;
	}

	public int LoadUid()
	{
		if (Exists(PermanentSaveFilePath + "?tag=uid"))
		{
			return Load<int>(PermanentSaveFilePath + "?tag=uid");
		}
		return 0;
	}

	/// <summary>
	/// Favorites used to live in SaveFile. Found there, they are copied to FavoriteFile and the old
	/// tag deleted, so the move happens once.
	/// </summary>
	public int[] LoadFavoriteUnit()
	{
		string text = CreateUniqueFilePath(FavoriteFilePath) + "?tag=favorite";
		if (Exists(text))
		{
			return LoadArray<int>(text);
		}
		string text2 = CreateUniqueFilePath(SaveFilePath) + "?tag=favorite";
		if (Exists(text2))
		{
			int[] array = LoadArray<int>(text2);
			SaveFavoriteUnit(array);
			Delete(text2);
			return array;
		}
		return new int[0];
	}

	public int[] LoadNewUnit()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=new"))
		{
			return LoadArray<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=new");
		}
		return new int[0];
	}

	public int LoadEco()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=eco"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=eco");
		}
		return 0;
	}

	public bool LoadSkip()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=skip"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=skip");
		}
		return false;
	}

	public bool LoadWebSkip()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=webskip"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=webskip");
		}
		return false;
	}

	public bool LoadWeather()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=weather";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return true;
	}

	public bool LoadComm()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=comm";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public bool LoadAgreement()
	{
		if (Exists(PermanentSaveFilePath + "?tag=agreement1"))
		{
			return Load<bool>(PermanentSaveFilePath + "?tag=agreement1");
		}
		return false;
	}

	public bool LoadPolicy()
	{
		if (Exists(PermanentSaveFilePath + "?tag=policy1"))
		{
			return Load<bool>(PermanentSaveFilePath + "?tag=policy1");
		}
		return false;
	}

	public bool LoadAssetError()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=assetError";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public int LoadTypeIcon()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=typeIcon"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=typeIcon");
		}
		return 0;
	}

	public int LoadAbilityIcon()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=abilityIcon"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=abilityIcon");
		}
		return 0;
	}

	public bool LoadFlashEffect()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=flashEffect"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=flashEffect");
		}
		return true;
	}

	public bool LoadComboSkip()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=comboSkip"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=comboSkip");
		}
		return false;
	}

	public bool LoadSimpleEffect()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=simpleEffect"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=simpleEffect");
		}
		return false;
	}

	public bool LoadCutIn()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=cutIn"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=cutIn");
		}
		return true;
	}

	public bool LoadAwakenCutIn()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=awkcutIn"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=awkcutIn");
		}
		return true;
	}

	/// <summary>
	/// Returns an empty string when no cache file exists. Existence is checked with default ES2
	/// settings, not the encrypted ones.
	/// </summary>
	public string LoadPcolCache()
	{
		string text = CreateUniqueFilePath(PcolSaveFilePath);
		if (ES2.Exists(text))
		{
			isLoadingPcolCache = true;
			string result = Load<string>(text);
			isLoadingPcolCache = false;
			return result;
		}
		return string.Empty;
	}

	public int LoadArrowAlpha()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=arrowAlpha"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=arrowAlpha");
		}
		return 0;
	}

	public int LoadAutoSkill()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=autoSkill"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=autoSkill");
		}
		return 1;
	}

	public bool LoadAutoBossStop()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=autoBossStop"))
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=autoBossStop");
		}
		return false;
	}

	public bool ExistsBtlSpeed()
	{
		return Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=btlSpeed");
	}

	public bool LoadBtlSpeed()
	{
		if (ExistsBtlSpeed())
		{
			return Load<bool>(CreateUniqueFilePath(SaveFilePath) + "?tag=btlSpeed");
		}
		return false;
	}

	private string LoadJsonCacheFile(string fileName)
	{
		string text = CreateUniqueFilePath(fileName);
		if (ES2.Exists(text))
		{
			return ES2.Load<string>(text, settings);
		}
		return null;
	}

	/// <summary>
	/// Returns null when there is no file, when the text is empty, or when the JSON cannot be
	/// parsed.
	/// </summary>
	public T LoadJsonCache<T>(string fileName) where T : JsonCacheModel
	{
		string text = Instance.LoadJsonCacheFile(fileName);
		T result = (T)null;
		if (!UnityUtility.IsNullOrEmpty(text))
		{
			try
			{
				return JsonUtility.FromJson<T>(text);
			}
			catch (Exception)
			{
				return result;
			}
		}
		return result;
	}

	public void SaveClearCache(int cc)
	{
		ES2.Save(cc, CreateUniqueFilePath(RegisterFilePath) + "?tag=clearCache", settings);
	}

	public int LoadClearCache()
	{
		if (Exists(CreateUniqueFilePath(RegisterFilePath) + "?tag=clearCache"))
		{
			return Load<int>(CreateUniqueFilePath(RegisterFilePath) + "?tag=clearCache");
		}
		return 0;
	}

	/// <summary>
	/// One entry per error code; a later error with the same code replaces the earlier text. A
	/// timestamp is appended to each entry.
	/// </summary>
	public void SaveErrorLog(string errorLog, WWW_ERROR_CODE errorCode)
	{
		Dictionary<int, string> dictionary = LoadErrorLog();
		if (dictionary == null)
		{
			dictionary = new Dictionary<int, string>(UnityUtility.IntComparer);
		}
		dictionary[(int)errorCode] = $"{errorLog} {DateTime.Now:yy/MM/dd hh:mm:ss}";
		string path = CreateUniqueFilePath(ErrorLogFilePath) + "?tag=log";
		ES2.Save(dictionary, path, settings);
	}

	public void SaveErrorLog(string className, string errorLog, WWW_ERROR_CODE errorCode)
	{
		SaveErrorLog(className + " " + errorLog, errorCode);
	}

	public Dictionary<int, string> LoadErrorLog()
	{
		string text = CreateUniqueFilePath(ErrorLogFilePath) + "?tag=log";
		if (!Exists(text))
		{
			return null;
		}
		return LoadDictionary<int, string>(text);
	}

	/// <summary>
	/// Records the send time and clears the log. IsRecErrorLog then waits recErrorLogInterval hours
	/// from this time.
	/// </summary>
	public void RecErrorLog()
	{
		string value = DateTime.Now.ToString();
		string text = CreateUniqueFilePath(ErrorLogFilePath);
		ES2.Save(value, text + "?tag=rectime", settings);
		Delete(text + "?tag=log");
	}

	/// <summary>
	/// True when there is something worth sending and the interval has passed. Code -99000000 or a
	/// disk-full message count at once. Otherwise, if the last send was at 10:00, this is true only
	/// after 10:00 the next day, and also true when no send time was ever stored. An empty or
	/// missing log gives false.
	/// </summary>
	public bool IsRecErrorLog()
	{
		Dictionary<int, string> dictionary = LoadErrorLog();
		if (dictionary == null || dictionary.Keys.Count < 1)
		{
			return false;
		}
		if (dictionary.ContainsKey(-99000000))
		{
			return true;
		}
		foreach (string value in dictionary.Values)
		{
			if (value.IndexOf(GameUtility.DISK_FULL_SEARCH) > 0)
			{
				return true;
			}
		}
		string text = CreateUniqueFilePath(ErrorLogFilePath) + "?tag=rectime";
		if (!Exists(text))
		{
			return true;
		}
		string data = Load<string>(text);
		// Parsed with the current culture, matching how RecErrorLog wrote it with
		// DateTime.Now.ToString().
		DateTime dateTime = DateTime.Parse(data);
		TimeSpan timeSpan = new TimeSpan(recErrorLogInterval, 0, 0);
		return dateTime + timeSpan < DateTime.Now;
	}

	public void SaveLastReceivableSlateReward(int count)
	{
		ES2.Save(count, CreateUniqueFilePath(SaveFilePath) + "?tag=slate", settings);
	}

	public int LoadLastReceivableSlateReward()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=slate";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SaveSlateRewardCheckLater(bool check)
	{
		ES2.Save(check, CreateUniqueFilePath(SaveFilePath) + "?tag=slate_check", settings);
	}

	public bool LoadSlateRewardCheckLater()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=slate_check";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public void SaveLastGachaEventAt(long tick)
	{
		ES2.Save(tick, CreateUniqueFilePath(SaveFilePath) + "?tag=last_gacha", settings);
	}

	public long LoadLastGachaEventAt()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=last_gacha";
		if (Exists(text))
		{
			return Load<long>(text);
		}
		return GameUtility.VERY_OLD_DATE_TIME.Ticks;
	}

	public void SaveLastTradeEventAt(int index, long tick)
	{
		ES2.Save(tick, $"{CreateUniqueFilePath(SaveFilePath)}?tag=last_trade{index}", settings);
	}

	public long LoadLastTradeEventAt(int index)
	{
		string text = $"{CreateUniqueFilePath(SaveFilePath)}?tag=last_trade{index}";
		if (Exists(text))
		{
			return Load<long>(text);
		}
		return GameUtility.VERY_OLD_DATE_TIME.Ticks;
	}

	public void SaveLastPackageUpdateAt(int index, long tick)
	{
		ES2.Save(tick, CreateUniqueFilePath(SaveFilePath) + "?tag=last_package" + index, settings);
	}

	public long LoadLastPackageUpdateAt(int index)
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=last_package" + index;
		if (Exists(text))
		{
			return Load<long>(text);
		}
		return GameUtility.VERY_OLD_DATE_TIME.Ticks;
	}

	public void SaveUserLvWhenCheckReleaseDungeon(bool isForTab, int lv)
	{
		string str = (!isForTab) ? "last_lv_trade_button" : "last_lv_trade_tab";
		ES2.Save(lv, $"{CreateUniqueFilePath(SaveFilePath)}?tag={str}", settings);
	}

	public int LoadUserLvWhenCheckReleaseDungeon(bool isForTab)
	{
		string str = (!isForTab) ? "last_lv_trade_button" : "last_lv_trade_tab";
		string text = $"{CreateUniqueFilePath(SaveFilePath)}?tag={str}";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 1;
	}

	/// <summary>
	/// Place 0 uses the bare tag and other places append the place value. Changing this scheme
	/// would orphan saved values. The other sort and filter methods with the same ternary follow
	/// this rule.
	/// </summary>
	public SortUtility.SortType LoadSortType(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=sort" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=sort");
		if (Exists(text))
		{
			return Load<SortUtility.SortType>(text);
		}
		return SortUtility.GetDefaultSortType(place);
	}

	public SortUtility.SortType[] LoadCustomSortTypes(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=customSorts" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=customSorts");
		if (Exists(text))
		{
			return LoadArray<SortUtility.SortType>(text);
		}
		// Default custom sort: the place's default type first, None for the remaining depths.
		SortUtility.SortType[] array = new SortUtility.SortType[SortUtility.SORT_DEPTH_MAX];
		for (int i = 0; i < SortUtility.SORT_DEPTH_MAX; i++)
		{
			if (i == 0)
			{
				array[0] = SortUtility.GetDefaultSortType(place);
			}
			else
			{
				array[i] = SortUtility.SortType.None;
			}
		}
		return array;
	}

	public bool[] LoadSortOrders(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=sortOrders" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=sortOrders");
		if (Exists(text))
		{
			return LoadArray<bool>(text);
		}
		bool[] array = new bool[SortUtility.SORT_DEPTH_MAX];
		for (int i = 0; i < SortUtility.SORT_DEPTH_MAX; i++)
		{
			array[i] = false;
		}
		return array;
	}

	public bool LoadNoUsedPriority(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=noUsedPriority" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=noUsedPriority");
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return true;
	}

	public int LoadFilter(SortUtility.FilterType type, SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=" + type + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=" + type);
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	/// <summary>
	/// Unlike most sort keys, this one always appends the place, even for place 0. LoadDisk reports
	/// whether data was found, and only then is the filter applied.
	/// </summary>
	public bool LoadNewFormatFilter(SortUtility.FilterType type, UnitAbilityHelper filter, SortUtility.SortPlace place)
	{
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=new" + type + place;
		bool flag = filter.LoadDisk(path);
		if (flag)
		{
			filter.Load();
		}
		return flag;
	}

	public HashSet<int> LoadBadgeFilter(SortUtility.SortPlace place)
	{
		// Badge and preference keys also always append the place.
		string text = CreateUniqueFilePath(SortFilePath) + "?tag=badge" + place;
		if (Exists(text))
		{
			return LoadHashSet<int>(text);
		}
		return new HashSet<int>();
	}

	public bool LoadIsTypeFilterAnd(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isTypeFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isTypeFilterAnd");
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return true;
	}

	public bool LoadIsAbilityFilterAnd(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isAbilityFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isAbilityFilterAnd");
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return true;
	}

	public bool LoadIsBadgeFilterAnd(SortUtility.SortPlace place)
	{
		string text = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isBadgeFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isBadgeFilterAnd");
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return true;
	}

	public int LoadSortPreferenceFlag(SortUtility.SortPlace place)
	{
		string text = CreateUniqueFilePath(SortFilePath) + "?tag=preference" + place;
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SaveSortType(SortUtility.SortType sortType, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=sort" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=sort");
		ES2.Save(sortType, path, settings);
	}

	public void SaveCustomSortTypes(SortUtility.SortType[] sortTypes, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=customSorts" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=customSorts");
		ES2.Save(sortTypes, path, settings);
	}

	public void SaveSortOrders(bool[] sortOrders, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=sortOrders" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=sortOrders");
		ES2.Save(sortOrders, path, settings);
	}

	public void SaveNoUsedPriority(bool flag, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=noUsedPriority" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=noUsedPriority");
		ES2.Save(flag, path, settings);
	}

	public void SaveFilter(SortUtility.FilterType type, int filter, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=" + type + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=" + type);
		ES2.Save(filter, path, settings);
	}

	/// <summary>
	/// The helper prepares its state with Save before writing it to disk at this path.
	/// </summary>
	public void SaveNewFormatFilter(SortUtility.FilterType type, UnitAbilityHelper filter, SortUtility.SortPlace place)
	{
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=new" + type + place;
		filter.Save();
		filter.SaveDisk(path);
	}

	public void SaveBadgeFilter(HashSet<int> badges, SortUtility.SortPlace place)
	{
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=badge" + place;
		ES2.Save(badges, path, settings);
	}

	public void SaveIsTypeFilterAnd(bool flag, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isTypeFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isTypeFilterAnd");
		ES2.Save(flag, path, settings);
	}

	public void SaveIsAbilityFilterAnd(bool flag, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isAbilityFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isAbilityFilterAnd");
		ES2.Save(flag, path, settings);
	}

	public void SaveIsBadgeFilterAnd(bool flag, SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isBadgeFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isBadgeFilterAnd");
		ES2.Save(flag, path, settings);
	}

	public void SaveSortPreferenceFlag(int preferenceFlag, SortUtility.SortPlace place)
	{
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=preference" + place;
		ES2.Save(preferenceFlag, path, settings);
	}

	/// <summary>
	/// These settings use SaveFilePath directly. Today this is the same key, because
	/// CreateUniqueFilePath returns its input unchanged.
	/// </summary>
	public void SaveSound(bool on)
	{
		ES2.Save(on, SaveFilePath + "?tag=sound", settings);
	}

	public void SaveSE(bool on)
	{
		ES2.Save(on, SaveFilePath + "?tag=se", settings);
	}

	public void SaveLeftHand(bool on)
	{
		ES2.Save(on, SaveFilePath + "?tag=leftHand", settings);
	}

	public void SavePushNotification(bool on)
	{
		ES2.Save(on, SaveFilePath + "?tag=push", settings);
	}

	public void SaveHowToVersion(int howToVersion)
	{
		ES2.Save(howToVersion, SaveFilePath + "?tag=howto", settings);
	}

	public bool LoadSound()
	{
		if (Exists(SaveFilePath + "?tag=sound"))
		{
			return Load<bool>(SaveFilePath + "?tag=sound");
		}
		return true;
	}

	public bool LoadSE()
	{
		if (Exists(SaveFilePath + "?tag=se"))
		{
			return Load<bool>(SaveFilePath + "?tag=se");
		}
		return true;
	}

	public bool LoadLeftHand()
	{
		if (Exists(SaveFilePath + "?tag=leftHand"))
		{
			return Load<bool>(SaveFilePath + "?tag=leftHand");
		}
		return false;
	}

	public bool LoadPush()
	{
		if (Exists(SaveFilePath + "?tag=push"))
		{
			return Load<bool>(SaveFilePath + "?tag=push");
		}
		return true;
	}

	public int LoadHowToVersion()
	{
		string text = SaveFilePath + "?tag=howto";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SaveDecks(int[] uids)
	{
		ES2.Save(uids, CreateUniqueFilePath(SaveDeckPath) + "?tag=decks", settings);
	}

	/// <summary>
	/// The index is clamped to 0..DECK_NUM_MAX-1. With a maximum of 10, saving 12 stores 9 and
	/// saving -1 stores 0. LoadActiveDeckIndex clamps again on read.
	/// </summary>
	public void SaveActiveDeckIndex(int index)
	{
		if (index < 0)
		{
			index = 0;
		}
		if (index > DeckModel.DECK_NUM_MAX - 1)
		{
			index = DeckModel.DECK_NUM_MAX - 1;
		}
		ES2.Save(index, CreateUniqueFilePath(SaveDeckPath) + "?tag=active", settings);
	}

	/// <summary>
	/// A read failure gives an empty array, not an exception. The other deck loaders below do the
	/// same.
	/// </summary>
	public int[] LoadDecks()
	{
		try
		{
			if (Exists(CreateUniqueFilePath(SaveDeckPath) + "?tag=decks"))
			{
				return LoadArray<int>(CreateUniqueFilePath(SaveDeckPath) + "?tag=decks");
			}
			return new int[0];
		}
		catch (Exception)
		{
			return new int[0];
		}
	}

	/// <summary>
	/// Clamped on read as well, in case a stored value lies outside the deck range.
	/// </summary>
	public int LoadActiveDeckIndex()
	{
		string text = CreateUniqueFilePath(SaveDeckPath) + "?tag=active";
		if (Exists(text))
		{
			int num = Load<int>(text);
			if (num < 0)
			{
				num = 0;
			}
			if (num > DeckModel.DECK_NUM_MAX - 1)
			{
				num = DeckModel.DECK_NUM_MAX - 1;
			}
			return num;
		}
		return 0;
	}

	public void DeleteDecks()
	{
		Delete(CreateUniqueFilePath(SaveDeckPath));
	}

	public void SaveDeckNames(string[] deckNames)
	{
		ES2.Save(deckNames, CreateUniqueFilePath(SaveDeckPath) + "?tag=deckNames", settings);
	}

	public string[] LoadDeckNames()
	{
		try
		{
			string text = CreateUniqueFilePath(SaveDeckPath) + "?tag=deckNames";
			if (Exists(text))
			{
				return LoadArray<string>(text);
			}
			return new string[0];
		}
		catch (Exception)
		{
			return new string[0];
		}
	}

	public void SaveGvmDeck(int[] uids)
	{
		ES2.Save(uids, CreateUniqueFilePath(SaveDeckPath) + "?tag=gvm_deck", settings);
	}

	public int[] LoadGvmDeck()
	{
		try
		{
			if (Exists(CreateUniqueFilePath(SaveDeckPath) + "?tag=gvm_deck"))
			{
				return LoadArray<int>(CreateUniqueFilePath(SaveDeckPath) + "?tag=gvm_deck");
			}
			return new int[0];
		}
		catch (Exception)
		{
			return new int[0];
		}
	}

	public void SaveFormations(int[] formations)
	{
		ES2.Save(formations, CreateUniqueFilePath(SaveDeckPath) + "?tag=formations", settings);
	}

	public int[] LoadFormations()
	{
		try
		{
			string text = CreateUniqueFilePath(SaveDeckPath) + "?tag=formations";
			if (Exists(text))
			{
				return LoadArray<int>(text);
			}
			return new int[0];
		}
		catch (Exception)
		{
			return new int[0];
		}
	}

	public void SaveGvmFormation(int formation)
	{
		ES2.Save(formation, CreateUniqueFilePath(SaveDeckPath) + "?tag=gvm_formation", settings);
	}

	/// <summary>
	/// The same default is returned when the value is missing and when reading fails.
	/// </summary>
	public int LoadGvmFormation()
	{
		try
		{
			string text = CreateUniqueFilePath(SaveDeckPath) + "?tag=gvm_formation";
			if (Exists(text))
			{
				return Load<int>(text);
			}
			return 12816;
		}
		catch (Exception)
		{
			return 12816;
		}
	}

	public void SaveDeckView(bool deckViewSimple)
	{
		ES2.Save(deckViewSimple, CreateUniqueFilePath(SaveDeckPath) + "?tag=view", settings);
	}

	public bool LoadDeckView()
	{
		try
		{
			string text = CreateUniqueFilePath(SaveDeckPath) + "?tag=view";
			if (Exists(text))
			{
				return Load<bool>(text);
			}
			return false;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public void SaveExploreIndex(int index)
	{
		ES2.Save(index, CreateUniqueFilePath(SaveFilePath) + "?tag=explore", settings);
	}

	public int LoadExploreIndex()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=explore"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=explore");
		}
		return 0;
	}

	/// <summary>
	/// Each field goes to its own tag derived from the sequence number. LoadExplore needs all six
	/// to be present.
	/// </summary>
	public void SaveExplore(ExploreStateModel explore)
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=explore" + explore.seq;
		ES2.Save(explore.hour, text + "hour", settings);
		ES2.Save(explore.muid, text + "muid", settings);
		ES2.Save(explore.hash, text + "hash", settings);
		ES2.Save(explore.beginAt, text + "beginAt", settings);
		ES2.Save(explore.endAt, text + "endAt", settings);
		ES2.Save(explore.gFlg, text + "gFlg", settings);
	}

	public ExploreStateModel LoadExplore(int seq)
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=explore" + seq;
		if (Exists(text + "hour") && Exists(text + "muid") && Exists(text + "hash") && Exists(text + "beginAt") && Exists(text + "endAt") && Exists(text + "gFlg"))
		{
			return new ExploreStateModel
			{
				seq = seq,
				hour = Load<int>(text + "hour"),
				muid = Load<int>(text + "muid"),
				hash = Load<string>(text + "hash"),
				beginAt = Load<string>(text + "beginAt"),
				endAt = Load<string>(text + "endAt"),
				gFlg = Load<int>(text + "gFlg")
			};
		}
		// With any field missing, an empty state is returned that still carries the requested
		// sequence number.
		ExploreStateModel empty = ExploreStateModel.Empty;
		empty.seq = seq;
		return empty;
	}

	public void SaveRestoreExplore(bool restore)
	{
		ES2.Save(restore, CreateUniqueFilePath(SaveFilePath) + "?tag=explore_r", settings);
	}

	public bool LoadRestoreExplore()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=explore_r";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public void SaveNewsViewedAt(long time)
	{
		ES2.Save(time, CreateUniqueFilePath(SaveFilePath) + "?tag=news", settings);
	}

	public long LoadNewsViewedAt()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=news"))
		{
			return Load<long>(CreateUniqueFilePath(SaveFilePath) + "?tag=news");
		}
		return 0L;
	}

	public void SaveNewsMessageHash(int hash)
	{
		ES2.Save(hash, CreateUniqueFilePath(SaveFilePath) + "?tag=news_hash", settings);
	}

	public int LoadNewsMessageHash()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=news_hash"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=news_hash");
		}
		return 0;
	}

	public void DeleteAllExtTutorial()
	{
		string text = string.Empty;
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial";
		Delete(text);
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialStun";
		Delete(text);
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBoss";
		Delete(text);
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialAddAttack0";
		Delete(text);
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBadge0";
		Delete(text);
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBadge1";
		Delete(text);
		text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialChallenge";
		Delete(text);
	}

	/// <summary>
	/// Also counts the old SaveFile location, so data not yet moved still registers.
	/// </summary>
	public bool IsExtTutorialFlagExist()
	{
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial";
		if (!Exists(text))
		{
			text = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorial";
			if (!Exists(text))
			{
				return false;
			}
		}
		return true;
	}

	public void SaveExtTutorialFlag(int flag)
	{
		ES2.Save(flag, CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial", settings);
	}

	/// <summary>
	/// Old data kept this flag in SaveFile. It is read from there once and the old tag then
	/// deleted. The stun, boss, badge and add-attack loaders below follow the same pattern.
	/// </summary>
	public int LoadExtTutorialFlag()
	{
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		string text2 = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorial";
		if (Exists(text2))
		{
			int result = Load<int>(text2);
			Delete(text2);
			return result;
		}
		return 0;
	}

	public bool LoadStunTutorialFlag()
	{
		int num = -1;
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialStun";
		if (Exists(text))
		{
			num = (Load<bool>(text) ? 1 : 0);
		}
		else
		{
			string text2 = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialStun";
			if (Exists(text2))
			{
				bool flag = Load<bool>(text2);
				Delete(text2);
				num = (flag ? 1 : 0);
			}
		}
		return num > 0;
	}

	public bool LoadBossTutorialFlag()
	{
		bool result = false;
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBoss";
		if (Exists(text))
		{
			result = Load<bool>(text);
		}
		else
		{
			string text2 = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialBoss";
			if (Exists(text2))
			{
				result = Load<bool>(text2);
				Delete(text2);
			}
		}
		return result;
	}

	public bool LoadBadgeTutorialFlag(int index)
	{
		bool result = false;
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBadge" + UnityUtility.NumString(index);
		if (Exists(text))
		{
			result = Load<bool>(text);
		}
		else
		{
			string text2 = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialBadge" + UnityUtility.NumString(index);
			if (Exists(text2))
			{
				result = Load<bool>(text2);
				Delete(text2);
			}
		}
		return result;
	}

	public bool LoadAddAttackTutorialFlag(int index)
	{
		bool result = false;
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialAddAttack" + UnityUtility.NumString(index);
		if (Exists(text))
		{
			result = Load<bool>(text);
		}
		else
		{
			string text2 = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialAddAttack" + UnityUtility.NumString(index);
			if (Exists(text2))
			{
				result = Load<bool>(text2);
				Delete(text2);
			}
		}
		return result;
	}

	public bool LoadChallengeTutorialFlag()
	{
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialChallenge";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	/// <summary>
	/// A bet equal to GameUtility.BetStoneTicketNum is not written, and the stored value stays as
	/// it was.
	/// </summary>
	public void SaveVsTicketBet(int bet)
	{
		if (bet != GameUtility.BetStoneTicketNum)
		{
			ES2.Save(bet, CreateUniqueFilePath(SaveFilePath) + "?tag=bet", settings);
		}
	}

	public int LoadVsTicketBet()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=bet";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 1;
	}

	public void SaveLastBpFeverFlag(bool flg)
	{
		ES2.Save(flg, CreateUniqueFilePath(SaveFilePath) + "?tag=lastbpfvr", settings);
	}

	public bool LoadLastBpFeverFlag()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=lastbpfvr";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public void SaveLoginDays(int loginDays)
	{
		ES2.Save(loginDays, CreateUniqueFilePath(SaveFilePath) + "?tag=login", settings);
	}

	public int LoadLoginDays()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=login"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=login");
		}
		return 0;
	}

	public void SaveLastInvitationCheckDay(int day)
	{
		ES2.Save(day, CreateUniqueFilePath(SaveFilePath) + "?tag=inv", settings);
	}

	public int LoadLastInvitationCheckDay()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=inv";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SaveLastGuildRole(Defs.GuildRole guildRole)
	{
		ES2.Save((int)guildRole, CreateUniqueFilePath(SaveFilePath) + "?tag=guildRole", settings);
	}

	public Defs.GuildRole LoadLastGuildRole()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=guildRole";
		if (Exists(text))
		{
			return (Defs.GuildRole)Load<int>(text);
		}
		return Defs.GuildRole.None;
	}

	/// <summary>
	/// Stored with ToBinary so the DateTime kind survives the round trip.
	/// </summary>
	public void SaveLastUserRtDataRequestTime(DateTime lastTime)
	{
		ES2.Save(lastTime.ToBinary(), CreateUniqueFilePath(UserRTDataFilePath) + "?tag=lastRequestTime", settings);
	}

	public DateTime LoadLastUserRtDataRequestTime()
	{
		string text = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=lastRequestTime";
		if (Exists(text))
		{
			long dateData = Load<long>(text);
			return DateTime.FromBinary(dateData);
		}
		return GameUtility.VERY_OLD_DATE_TIME;
	}

	public void SaveUserCognomen(Dictionary<int, bool> cogs)
	{
		ES2.Save(cogs, CreateUniqueFilePath(UserRTDataFilePath) + "?tag=cognomen", settings);
	}

	public Dictionary<int, bool> LoadUserCognomen()
	{
		string text = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=cognomen";
		if (Exists(text))
		{
			return LoadDictionary<int, bool>(text);
		}
		return null;
	}

	public void SaveUserEmblem(Dictionary<int, bool> embs)
	{
		ES2.Save(embs, CreateUniqueFilePath(UserRTDataFilePath) + "?tag=emblem", settings);
	}

	public Dictionary<int, bool> LoadUserEmblem()
	{
		string text = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=emblem";
		if (Exists(text))
		{
			return LoadDictionary<int, bool>(text);
		}
		return null;
	}

	public void SaveIgnoreNewUserInfo(bool ignoreNew)
	{
		ES2.Save(ignoreNew, CreateUniqueFilePath(UserRTDataFilePath) + "?tag=ignoreNew", settings);
	}

	public bool LoadIgnoreNewUserInfo()
	{
		string text = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=ignoreNew";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public void SaveReadMail(List<int> readMails)
	{
		ES2.Save(readMails, CreateUniqueFilePath(SaveFilePath) + "?tag=read_mails", settings);
	}

	public List<int> LoadReadMails()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=read_mails"))
		{
			return LoadList<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=read_mails");
		}
		return new List<int>();
	}

	public bool MailsExist()
	{
		return Exists(CreateUniqueFilePath(MailSaveFilePath) + "?tag=mails");
	}

	/// <summary>
	/// Null date strings on the caller's models are replaced with empty strings in place before
	/// serializing. Each mail is stored as its own JSON string keyed by id.
	/// </summary>
	public void SaveMails(Dictionary<int, MailModel> mails)
	{
		Dictionary<int, string> dictionary = new Dictionary<int, string>(UnityUtility.IntComparer);
		if (mails != null)
		{
			foreach (KeyValuePair<int, MailModel> mail in mails)
			{
				MailModel value = mail.Value;
				if (value.mail.recBeginAt == null)
				{
					value.mail.recBeginAt = string.Empty;
				}
				if (value.mail.recEndAt == null)
				{
					value.mail.recEndAt = string.Empty;
				}
				if (value.mail.distFinish == null)
				{
					value.mail.distFinish = string.Empty;
				}
				dictionary.Add(mail.Key, JSONSerializer.Serialize(mail.Value));
			}
		}
		ES2.Save(dictionary, CreateUniqueFilePath(MailSaveFilePath) + "?tag=mails", settings);
	}

	/// <summary>
	/// Any failure reading or parsing deletes the whole mail file and returns an empty dictionary,
	/// so a corrupt file is dropped rather than retried.
	/// </summary>
	public Dictionary<int, MailModel> LoadMails()
	{
		try
		{
			Dictionary<int, MailModel> dictionary = new Dictionary<int, MailModel>(UnityUtility.IntComparer);
			string text = CreateUniqueFilePath(MailSaveFilePath) + "?tag=mails";
			if (Exists(text))
			{
				Dictionary<int, string> dictionary2 = LoadDictionary<int, string>(text);
				if (dictionary2 != null)
				{
					foreach (KeyValuePair<int, string> item in dictionary2)
					{
						dictionary.Add(item.Key, JSONSerializer.Deserialize<MailModel>(item.Value, false));
					}
				}
			}
			return dictionary;
		}
		catch (Exception ex)
		{
			Delete(CreateUniqueFilePath(MailSaveFilePath));
			Instance.SaveErrorLog(TAG, $"LoadMailsError StackTrace: {ex.StackTrace}", WWW_ERROR_CODE.FileException);
			return new Dictionary<int, MailModel>(UnityUtility.IntComparer);
		}
	}

	public void SaveLoginBonusStamina(string time)
	{
		ES2.Save(time, CreateUniqueFilePath(MenuFilePath) + "?tag=login_bonus", settings);
	}

	public string LoadLoginBonusStamina()
	{
		string text = CreateUniqueFilePath(MenuFilePath) + "?tag=login_bonus";
		if (Exists(text))
		{
			return Load<string>(text);
		}
		return string.Empty;
	}

	public void SaveDungeonFilterFlag(int dungeonFilterFlag)
	{
		ES2.Save(dungeonFilterFlag, CreateUniqueFilePath(MenuFilePath) + "?tag=dung_filter", settings);
	}

	public int LoadDungeonFilterFlag()
	{
		string text = CreateUniqueFilePath(MenuFilePath) + "?tag=dung_filter";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SavePtAssist(Defs.PtAssistType ptAssist)
	{
		ES2.Save((int)ptAssist, CreateUniqueFilePath(MenuFilePath) + "?tag=pt_assist", settings);
	}

	public Defs.PtAssistType LoadPtAssist()
	{
		string text = CreateUniqueFilePath(MenuFilePath) + "?tag=pt_assist";
		if (Exists(text))
		{
			return (Defs.PtAssistType)Load<int>(text);
		}
		return Defs.PtAssistType.Detail;
	}

	public void SaveNotificationCount(int notificationCount)
	{
		ES2.Save(notificationCount, CreateUniqueFilePath(SaveFilePath) + "?tag=notify", settings);
	}

	public int LoadNotificationCount()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=notify"))
		{
			return Load<int>(CreateUniqueFilePath(SaveFilePath) + "?tag=notify");
		}
		return 0;
	}

	public void SaveLastNotificationId(long id)
	{
		ES2.Save(id, CreateUniqueFilePath(SaveFilePath) + "?tag=last_id", settings);
	}

	public long LoadLastNotificationId()
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=last_id"))
		{
			return Load<long>(CreateUniqueFilePath(SaveFilePath) + "?tag=last_id");
		}
		return 0L;
	}

	public void SaveHasBecomeMaster(bool isMaster)
	{
		ES2.Save(isMaster, CreateUniqueFilePath(SaveFilePath) + "?tag=master_change", settings);
	}

	public bool LoadHasBecomeMaster()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=master_change";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public void SaveApRecoverTime(long recoverTime)
	{
		ES2.Save(recoverTime, CreateUniqueFilePath(SaveFilePath) + "?tag=ap_recover_time", settings);
	}

	public long LoadApRecoverTime()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=ap_recover_time";
		if (Exists(text))
		{
			return Load<long>(text);
		}
		return 0L;
	}

	public void SaveCheckMissionLater(bool checkLater)
	{
		ES2.Save(checkLater, CreateUniqueFilePath(SaveFilePath) + "?tag=check_mission", settings);
	}

	public bool LoadCheckMissionLater()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=check_mission";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public void SaveLastMissionCount(int count)
	{
		ES2.Save(count, CreateUniqueFilePath(SaveFilePath) + "?tag=mission_count", settings);
	}

	public int LoadLastMissionCount()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=mission_count";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SaveConfirmedMissions(HashSet<int> missionIds)
	{
		ES2.Save(missionIds, CreateUniqueFilePath(SaveFilePath) + "?tag=conf_missions", settings);
	}

	public HashSet<int> LoadConfirmedMissions()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=conf_missions";
		if (Exists(text))
		{
			return LoadHashSet<int>(text);
		}
		return new HashSet<int>();
	}

	public void SaveMyJoinedEventId(int my_joined_event_id)
	{
		ES2.Save(my_joined_event_id, CreateUniqueFilePath(CoopFilePath) + "?tag=myJoinedEventId", settings);
	}

	public int LoadMyJoinedEventId()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=myJoinedEventId";
		int result = 0;
		if (Exists(text))
		{
			result = Load<int>(text);
		}
		return result;
	}

	public void SaveLastRewardCp(int lastRewardCp)
	{
		ES2.Save(lastRewardCp, CreateUniqueFilePath(CoopFilePath) + "?tag=lastRewardCp", settings);
	}

	public int LoadLastRewardCp()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=lastRewardCp";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void SaveMatchingEntered(bool matchingEntered)
	{
		ES2.Save(matchingEntered, CreateUniqueFilePath(CoopFilePath) + "?tag=matchingEntered", settings);
	}

	public bool LoadMatchingEntered()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=matchingEntered";
		if (Exists(text))
		{
			return Load<bool>(text);
		}
		return false;
	}

	public bool IsMatchingEnteredExists()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=matchingEntered";
		return Exists(text);
	}

	/// <summary>
	/// A null array saves nothing and keeps the previous value.
	/// </summary>
	public void SaveUserMsgs(MpMsgSettings[] userMsgs)
	{
		if (userMsgs != null)
		{
			MpMsgSettings.SaveClass saveClass = new MpMsgSettings.SaveClass();
			saveClass.msgs = userMsgs;
			string value = JsonUtility.ToJson(saveClass);
			ES2.Save(value, CreateUniqueFilePath(CoopFilePath) + "?tag=msgs", settings);
		}
	}

	/// <summary>
	/// Returns null when missing, empty, unparsable, or when the stored object has no messages.
	/// </summary>
	public MpMsgSettings[] LoadUserMsgs()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=msgs";
		if (Exists(text))
		{
			string text2 = Load<string>(text);
			if (!string.IsNullOrEmpty(text2))
			{
				MpMsgSettings[] result = null;
				try
				{
					MpMsgSettings.SaveClass saveClass = JsonUtility.FromJson<MpMsgSettings.SaveClass>(text2);
					if (saveClass != null)
					{
						result = saveClass.msgs;
					}
				}
				catch (Exception)
				{
				}
				return result;
			}
		}
		return null;
	}

	public void SaveCoopMap(List<MpRtMapPointModel> mapPoints)
	{
		if (mapPoints != null)
		{
			MpRtMapPointModel[] points = mapPoints.ToArray();
			MpRtMapPointModel.SaveClass saveClass = new MpRtMapPointModel.SaveClass();
			saveClass.points = points;
			string value = JsonUtility.ToJson(saveClass);
			ES2.Save(value, CreateUniqueFilePath(CoopFilePath) + "?tag=map", settings);
		}
	}

	/// <summary>
	/// A parse failure gives an empty list. Missing data, empty text or a "{}" left by
	/// DeleteCoopMapSaves also end in an empty list.
	/// </summary>
	public List<MpRtMapPointModel> LoadCoopMap()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=map";
		if (Exists(text))
		{
			string text2 = Load<string>(text);
			if (!string.IsNullOrEmpty(text2))
			{
				List<MpRtMapPointModel> list = null;
				try
				{
					MpRtMapPointModel.SaveClass saveClass = JsonUtility.FromJson<MpRtMapPointModel.SaveClass>(text2);
					if (saveClass != null && saveClass.points != null)
					{
						list = new List<MpRtMapPointModel>(saveClass.points);
					}
				}
				catch (Exception)
				{
					list = new List<MpRtMapPointModel>();
				}
				if (list != null)
				{
					return list;
				}
			}
		}
		return new List<MpRtMapPointModel>();
	}

	public void SaveUserStamps(MpUserStampModel[] userStamps)
	{
		if (userStamps != null)
		{
			MpUserStampModel.SaveClass saveClass = new MpUserStampModel.SaveClass();
			saveClass.stamps = userStamps;
			string value = JsonUtility.ToJson(saveClass);
			ES2.Save(value, CreateUniqueFilePath(CoopFilePath) + "?tag=stamps", settings);
		}
	}

	public MpUserStampModel[] LoadUserStamps()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=stamps";
		if (Exists(text))
		{
			string text2 = Load<string>(text);
			if (!string.IsNullOrEmpty(text2))
			{
				MpUserStampModel[] result = null;
				try
				{
					MpUserStampModel.SaveClass saveClass = JsonUtility.FromJson<MpUserStampModel.SaveClass>(text2);
					if (saveClass != null)
					{
						result = saveClass.stamps;
					}
				}
				catch (Exception)
				{
				}
				return result;
			}
		}
		return null;
	}

	public void SaveLastCoopEvent(int coopEventId)
	{
		ES2.Save(coopEventId, CreateUniqueFilePath(CoopFilePath) + "?tag=lastCoopEvent", settings);
	}

	public int LoadLastCoopEvent()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=lastCoopEvent";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	/// <summary>
	/// Writes "{}" instead of deleting. The loaders then parse an object with no arrays and take
	/// their empty-result paths.
	/// </summary>
	public void DeleteCoopMapSaves()
	{
		ES2.Save("{}", CreateUniqueFilePath(CoopFilePath) + "?tag=msgs", settings);
		ES2.Save("{}", CreateUniqueFilePath(CoopFilePath) + "?tag=map", settings);
		ES2.Save("{}", CreateUniqueFilePath(CoopFilePath) + "?tag=stamps", settings);
	}

	public void SaveCoopMapPathId(int map_path_id)
	{
		ES2.Save(map_path_id, CreateUniqueFilePath(CoopFilePath) + "?tag=mappathid", settings);
	}

	public int LoadCoopMapPathId()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=mappathid";
		int result = 0;
		if (Exists(text))
		{
			result = Load<int>(text);
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void SaveLastReadTickerId(ulong tickerId)
	{
		ES2.Save(tickerId, CreateUniqueFilePath(CoopFilePath) + "?tag=lasttickerid", settings);
	}

	public ulong LoadLastReadTickerId()
	{
		string text = CreateUniqueFilePath(CoopFilePath) + "?tag=lasttickerid";
		ulong result = 0uL;
		if (Exists(text))
		{
			result = Load<ulong>(text);
		}
		else
		{
			result = 0uL;
		}
		return result;
	}

	public void SaveRs(int[] rsds)
	{
		ES2.Save(rsds, CreateUniqueFilePath(SaveFilePath) + "?tag=rsds", settings);
	}

	public int[] LoadRs()
	{
		string text = CreateUniqueFilePath(SaveFilePath) + "?tag=rsds";
		if (Exists(text))
		{
			return LoadArray<int>(text);
		}
		return new int[0];
	}

	public void SaveResume(int param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(uint param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(long param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(ulong param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(string param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(bool param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(short param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(ushort param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(float param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(double param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(byte param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(sbyte param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveResume(char param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
	}

	public void SaveListResume<Type>(List<Type> param, string tag)
	{
		if (param != null)
		{
			ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
		}
	}

	public void SaveResume(Array param, string tag)
	{
		if (param != null)
		{
			ES2.Save(param, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
		}
	}

	public void SaveDictionaryResume<Key, Value>(Dictionary<Key, Value> dic, string tag)
	{
		if (dic != null)
		{
			ES2.Save(dic, CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag, settings);
		}
	}

	public void SaveContinueHash(string hash)
	{
		ES2.Save(hash, CreateUniqueFilePath(ResumeFilePath) + "?tag=continue_hash", settings);
	}

	public void SaveResumeVersion(int version)
	{
		ES2.Save(version, CreateUniqueFilePath(ResumeFilePath) + "?tag=version", settings);
	}

	/// <summary>
	/// Checks the whole resume file, not any one tag.
	/// </summary>
	public bool ExistResume()
	{
		return Exists(CreateUniqueFilePath(ResumeFilePath));
	}

	public Dictionary<Key, Value> LoadDictionaryResume<Key, Value>(string tag)
	{
		if (Exists(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag))
		{
			return LoadDictionary<Key, Value>(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag);
		}
		return null;
	}

	/// <summary>
	/// Returns default(Type) when the tag is missing, which cannot be told apart from a stored
	/// default.
	/// </summary>
	public Type LoadResume<Type>(string tag)
	{
		if (Exists(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag))
		{
			return Load<Type>(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag);
		}
		return default(Type);
	}

	public List<Type> LoadListResume<Type>(string tag)
	{
		if (Exists(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag))
		{
			return LoadList<Type>(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag);
		}
		return null;
	}

	public Type[,] Load2DArrayResume<Type>(string tag)
	{
		if (Exists(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag))
		{
			return Load2DArray<Type>(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag);
		}
		return null;
	}

	public string LoadContinueHash()
	{
		string text = CreateUniqueFilePath(ResumeFilePath) + "?tag=continue_hash";
		if (Exists(text))
		{
			return Load<string>(text);
		}
		return null;
	}

	public int LoadResumeVersion()
	{
		string text = CreateUniqueFilePath(ResumeFilePath) + "?tag=version";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	public void DeleteResume()
	{
		if (ExistResume())
		{
			Delete(CreateUniqueFilePath(ResumeFilePath));
		}
	}

	/// <summary>
	/// Writes an empty string, so LoadContinueHash then returns "" rather than null.
	/// </summary>
	public void DeleteContinueHash()
	{
		ES2.Save(string.Empty, CreateUniqueFilePath(ResumeFilePath) + "?tag=continue_hash", settings);
	}

	/// <summary>
	/// Returns the path unchanged. Every per-save key goes through here, so changing it moves all
	/// those files at once.
	/// </summary>
	private string CreateUniqueFilePath(string path)
	{
		return path;
	}

	/// <summary>
	/// Calls are dropped from builds without DEBUG. One file is used per day, and each message is
	/// tagged with a millisecond timestamp. The encrypted settings are not passed here.
	/// </summary>
	[Conditional("DEBUG")]
	public void SaveDebugLog(string msg)
	{
		DateTime now = DateTime.Now;
		string arg = now.ToString("yyyyMMdd");
		string arg2 = now.ToString("yyyyMMddHHmmssfff");
		string str = DebugLogFilePath + "_" + arg;
		ES2.Save(msg + "\n", str + "?tag=" + arg2);
	}

	public void SaveDebug(object param, string tag)
	{
		ES2.Save(param, CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag, settings);
	}

	public void SaveDebug(Array param, string tag)
	{
		if (param != null)
		{
			ES2.Save(param, CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag, settings);
		}
	}

	public void SaveDebug(int[] param, string tag)
	{
		if (param != null)
		{
			ES2.Save(param, CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag, settings);
		}
	}

	public Type LoadDebug<Type>(string tag, Type defaultValue)
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag))
		{
			return Load<Type>(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag);
		}
		return defaultValue;
	}

	public Type LoadDebug<Type>(string tag)
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag))
		{
			return Load<Type>(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag);
		}
		return default(Type);
	}

	public Type[] LoadArrayDebug<Type>(string tag)
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag))
		{
			return LoadArray<Type>(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag);
		}
		return null;
	}

	/// <summary>
	/// Each pointer must come from Marshal.AllocHGlobal. The list is emptied so no pointer is freed
	/// twice.
	/// </summary>
	private void ClearPtrs(List<IntPtr> ptrs)
	{
		if (ptrs != null)
		{
			for (int i = 0; i < ptrs.Count; i++)
			{
				IntPtr ptr = ptrs[i];
				Marshal.FreeHGlobal(ptr);
			}
			ptrs.Clear();
		}
	}

	/// <summary>
	/// Gives the fixed byte size of one packed record per cache type. Any type not listed gets 0,
	/// which makes CloseCache write an empty array and LoadCache read nothing useful.
	/// </summary>
	private int GetStabSize(MasterCache.Type _type)
	{
		MasterCache.Type type = _type;
		if (type == MasterCache.Type.Unit)
		{
			return UnitMasterModel.StabSize;
		}
		if (type == MasterCache.Type.Skill)
		{
			return SkillMasterModel.StabSize;
		}
		if (type == MasterCache.Type.LeaderSkill)
		{
			return LeaderSkillMasterModel.StabSize;
		}
		if (type == MasterCache.Type.Slate)
		{
			return SlateRewardMasterModel.StabSize;
		}
		if (type == MasterCache.Type.FieldItem)
		{
			return FieldItemMasterModel.StabSize;
		}
		if (type == MasterCache.Type.FieldGimmick)
		{
			return FieldGimmickMasterModel.StabSize;
		}
		if (type == MasterCache.Type.Badge)
		{
			return BadgeMasterModel.StabSize;
		}
		if (type == MasterCache.Type.FriendBuff)
		{
			return FriendBuffModel.StabSize;
		}
		if (type == MasterCache.Type.mission)
		{
			return MissionMasterModel.StabSize;
		}
		if (type == MasterCache.Type.Ability)
		{
			return AbilityMasterModel.StabSize;
		}
		if (type == MasterCache.Type.UserCognomen)
		{
			return UserCognomenMasterModel.StabSize;
		}
		if (type == MasterCache.Type.UserEmblem)
		{
			return UserEmblemMasterModel.StabSize;
		}
		if (type == MasterCache.Type.Purchase)
		{
			return PurchaseMasterModel.StabSize;
		}
		if (type == MasterCache.Type.AwakenPower)
		{
			return AwakenPowerMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpStamp)
		{
			return MpStampMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpTicker)
		{
			return MpTickerMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpMsg)
		{
			return MpMsgMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpPlayerColor)
		{
			return MpPlayerColorMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpDmy)
		{
			return MpDmyMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpYell)
		{
			return MpYellMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpLock)
		{
			return MpLockMasterModel.StabSize;
		}
		if (type == MasterCache.Type.MpWeather)
		{
			return MpWeatherMasterModel.StabSize;
		}
		if (type == MasterCache.Type.SkillEffect)
		{
			return SkillEffectMasterModel.StabSize;
		}
		if (type == MasterCache.Type.CollaboPeriod)
		{
			return CollaboPeriodMasterModel.StabSize;
		}
		if (type == MasterCache.Type.GooglePointReward)
		{
			return PointRewardMasterModel.StabSize;
		}
		return 0;
	}

	/// <summary>
	/// The open writer is disposed before the delete, so a pending cache write cannot save the file
	/// again afterwards.
	/// </summary>
	public void DeleteCache(MasterCache.Type _type)
	{
		int num = (int)_type;
		if (cacheWriter != null)
		{
			cacheWriter.Dispose();
			cacheWriter = null;
		}
		Delete(CreateUniqueFilePath(cacheFileNames[num]));
	}

	public void DeleteJsonCache(MasterCache.JsonType _jsonType)
	{
		int num = (int)_jsonType;
		DeleteJsonCache(cacheJsonFileNames[num]);
	}

	public void DeleteJsonCache(string fileName)
	{
		string text = CreateUniqueFilePath(fileName);
		if (Exists(text))
		{
			Delete(text);
		}
	}

	/// <summary>
	/// Returns 0 when the file, the version tag or the read is missing or fails. Callers can treat
	/// 0 as "no usable cache".
	/// </summary>
	public int GetCacheVersion(MasterCache.Type _type)
	{
		try
		{
			int num = (int)_type;
			if (!ES2.Exists(CreateUniqueFilePath(cacheFileNames[num])))
			{
				return 0;
			}
			string text = CreateUniqueFilePath(cacheFileNames[num]) + "?tag=version";
			if (!ES2.Exists(text, settings))
			{
				return 0;
			}
			ES2Reader eS2Reader = ES2Reader.Create(CreateUniqueFilePath(cacheFileNames[num]), settings);
			int result = eS2Reader.TagExists("version") ? eS2Reader.Read<int>("version") : 0;
			eS2Reader.Dispose();
			eS2Reader = null;
			return result;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	public void SetCacheVersion(int version, MasterCache.Type _type)
	{
		try
		{
			int num = (int)_type;
			ES2Writer eS2Writer = ES2Writer.Create(CreateUniqueFilePath(cacheFileNames[num]), settings);
			eS2Writer.Write(version, "version");
			eS2Writer.Save();
			eS2Writer.Dispose();
			eS2Writer = null;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Starts a fresh cache file for one type. Any earlier writer is disposed and its unflushed
	/// native buffers freed, so records from an unfinished write never leak into this one.
	/// </summary>
	public void OpenWriteCache(MasterCache.Type _type)
	{
		try
		{
			int num = (int)_type;
			if (cacheWriter != null)
			{
				cacheWriter.Dispose();
				cacheWriter = null;
			}
			cacheWriter = ES2Writer.Create(CreateUniqueFilePath(cacheFileNames[num]), settings);
			ClearPtrs(bytePtrs);
		}
		catch (Exception)
		{
			cacheWriter = null;
		}
	}

	/// <summary>
	/// Models passed while no writer is open are dropped without error. The writer only marks that
	/// a write is in progress; the bytes go to bytePtrs.
	/// </summary>
	public void SaveCache<T>(T model, MasterCache.Type _type) where T : ICacheModel
	{
		try
		{
			if (cacheWriter != null)
			{
				model.Save(bytePtrs);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Copies every collected record into one array, writes it with its count, and saves. The
	/// native buffers stay in bytePtrs until the next OpenWriteCache frees them.
	/// </summary>
	public void CloseCache(MasterCache.Type _type)
	{
		try
		{
			if (cacheWriter != null)
			{
				// The record size here must match the size each model wrote into its buffer. The
				// copy reads exactly this many bytes from every pointer, whatever was allocated.
				int stabSize = GetStabSize(_type);
				int count = bytePtrs.Count;
				byte[] array = new byte[stabSize * count];
				for (int i = 0; i < count; i++)
				{
					IntPtr ptr = bytePtrs[i];
					Marshal.Copy(ptr, array, stabSize * i, stabSize);
				}
				// "byteDic" and "len" are written together. LoadCache treats the cache as empty
				// unless both are present and the count is nonzero.
				cacheWriter.Write(array, "byteDic");
				cacheWriter.Write(count, "len");
				cacheWriter.Save();
				cacheWriter.Dispose();
				cacheWriter = null;
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Records are packed back to back at a fixed size per type: with a size of 40 and 3 records,
	/// "byteDic" is 120 bytes and record i starts at 40 * i. Null comes back when either tag is
	/// missing, when the count is zero, or when anything throws.
	/// </summary>
	public T[] LoadCache<T>(MasterCache.Type _type)
	{
		int num = (int)_type;
		try
		{
			ES2Reader eS2Reader = ES2Reader.Create(CreateUniqueFilePath(cacheFileNames[num]), settings);
			int num2 = eS2Reader.TagExists("len") ? eS2Reader.Read<int>("len") : 0;
			byte[] array = eS2Reader.TagExists("byteDic") ? eS2Reader.ReadArray<byte>("byteDic") : null;
			if (num2 == 0 || array == null)
			{
				return null;
			}
			int stabSize = GetStabSize(_type);
			T[] array2 = new T[num2];
			// One native buffer is reused for every record. A model's Load must read everything it
			// needs from the pointer before returning, because the next iteration overwrites it.
			IntPtr intPtr = Marshal.AllocHGlobal(stabSize);
			for (int i = 0; i < num2; i++)
			{
				Marshal.Copy(array, stabSize * i, intPtr, stabSize);
				// The type passed here must map, in LoadCacheAction, to the same model that wrote
				// the records. Otherwise the bytes are read with another layout.
				array2[i] = (T)LoadCacheAction(_type, intPtr);
			}
			Marshal.FreeHGlobal(intPtr);
			eS2Reader.Dispose();
			eS2Reader = null;
			return array2;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Each record frees its own memory. The list is then emptied so it can be reused for the next
	/// dungeon type.
	/// </summary>
	private void ClearPtrs(List<DungeonStab> ptrs)
	{
		if (ptrs != null)
		{
			for (int i = 0; i < ptrs.Count; i++)
			{
				DungeonStab dungeonStab = ptrs[i];
				dungeonStab.Free();
			}
			ptrs.Clear();
		}
	}

	public void OpenDungWriter()
	{
		if (dungWriter == null)
		{
			dungWriter = ES2Writer.Create(CreateUniqueFilePath(dungMasterFileName), settings);
		}
	}

	public void CloseDungWriter()
	{
		if (dungWriter != null)
		{
			dungWriter.Save();
			dungWriter.Dispose();
			dungWriter = null;
		}
	}

	public void OpenDungReader()
	{
		if (dungReader == null)
		{
			string text = CreateUniqueFilePath(dungMasterFileName);
			if (Exists(text))
			{
				dungReader = ES2Reader.Create(text, settings);
			}
		}
	}

	public void CloseDungReader()
	{
		if (dungReader != null)
		{
			dungReader.Dispose();
			dungReader = null;
		}
	}

	/// <summary>
	/// Writer and reader are closed first so neither holds the file while it is deleted.
	/// </summary>
	public void DeleteDungMasterData()
	{
		CloseDungWriter();
		CloseDungReader();
		Delete(CreateUniqueFilePath(dungMasterFileName));
	}

	/// <summary>
	/// The reader is closed in finally, so every version query reopens the file. A missing file, a
	/// missing tag or an error all give 0.
	/// </summary>
	public int GetDungMasterVersion(GameUtility.DungeonType _type)
	{
		try
		{
			OpenDungReader();
			if (dungReader == null)
			{
				return 0;
			}
			if (!dungReader.TagExists(_type.ToString()))
			{
				return 0;
			}
			return dungReader.Read<int>(_type.ToString());
		}
		catch (Exception)
		{
			return 0;
		}
		finally
		{
			CloseDungReader();
		}
	}

	/// <summary>
	/// Written into the shared writer only. The version is not on disk until CloseDungWriter runs.
	/// </summary>
	public void SetDungMasterVersion(GameUtility.DungeonType _type, int version)
	{
		OpenDungWriter();
		dungWriter.Write(version, _type.ToString());
	}

	public void SaveDungMaster(DungeonMasterModel model)
	{
		model.Save(dungBytePtrs);
	}

	/// <summary>
	/// Concatenates all collected dungeon records for one type into a single array. Example:
	/// records of 10 and 20 bytes give a 30-byte array, with the second starting at offset 10.
	/// </summary>
	public void FlushDungMaster(GameUtility.DungeonType _type)
	{
		string text = _type.ToString();
		try
		{
			OpenDungWriter();
			int num = 0;
			int count = dungBytePtrs.Count;
			for (int i = 0; i < count; i++)
			{
				DungeonStab dungeonStab = dungBytePtrs[i];
				num += dungeonStab.Size;
			}
			byte[] array = new byte[num];
			int offset = 0;
			for (int j = 0; j < count; j++)
			{
				DungeonStab dungeonStab2 = dungBytePtrs[j];
				dungeonStab2.Copy(array, ref offset);
			}
			// The three tags are prefixed with the type name so several dungeon types share one
			// file. The writer is left open; nothing reaches disk until CloseDungWriter saves it.
			dungWriter.Write(array, text + "_byteDic");
			dungWriter.Write(count, text + "_len");
			dungWriter.Write(num, text + "_size");
		}
		finally
		{
			// Records are freed even when copying or writing throws, so a failed flush does not
			// carry its data into the next type.
			ClearPtrs(dungBytePtrs);
		}
	}

	/// <summary>
	/// Records have variable length, so each Load advances the shared offset. They must be read in
	/// the order FlushDungMaster wrote them. error is true only when an exception occurred; a
	/// missing file or empty data return null with error false.
	/// </summary>
	public DungeonMasterModel[] LoadDungMasterModel(GameUtility.DungeonType _type, ref bool error)
	{
		error = false;
		try
		{
			OpenDungReader();
			if (dungReader == null)
			{
				return null;
			}
			string key = _type.ToString();
			int num = dungReader.TagExists(key + "_len") ? dungReader.Read<int>(key + "_len") : 0;
			int num2 = dungReader.TagExists(key + "_size") ? dungReader.Read<int>(key + "_size") : 0;
			// Both the count and the total size must be nonzero before the byte array is read.
			if (num == 0 || num2 == 0)
			{
				return null;
			}
			byte[] data = dungReader.ReadArray<byte>(key + "_byteDic");
			DungeonMasterModel[] array = new DungeonMasterModel[num];
			int num3 = 0;
			for (int i = 0; i < num; i++)
			{
				array[i] = DungeonMasterModel.Load(data, ref num3);
			}
			dungReader.Dispose();
			dungReader = null;
			return array;
		}
		catch (Exception)
		{
			error = true;
			return null;
		}
		finally
		{
			ClearPtrs(dungBytePtrs);
		}
	}

	/// <summary>
	/// Clears the dungeon file and every cache in cacheFileNames, then asks MasterManager to clear
	/// its own map and reward caches.
	/// </summary>
	private void RemoveMasterCache()
	{
		Delete(CreateUniqueFilePath(dungMasterFileName));
		for (int i = 0; i < cacheFileNames.Length; i++)
		{
			Delete(CreateUniqueFilePath(cacheFileNames[i]));
		}
		MasterManager.Instance.DeleteMpEventMapCache();
		MasterManager.Instance.DeleteCachedMpRewardMasterData();
	}

	/// <summary>
	/// Leaves the permanent file (UUID, agreement, policy), the favorites and the
	/// tutorial/migration file in place, so account identity and migration level survive.
	/// </summary>
	public void DeleteAllData()
	{
		Delete(CreateUniqueFilePath(SortFilePath));
		Delete(CreateUniqueFilePath(SaveDeckPath));
		Delete(CreateUniqueFilePath(SaveFilePath));
		Delete(CreateUniqueFilePath(MenuFilePath));
		Delete(CreateUniqueFilePath(CoopFilePath));
		Delete(CreateUniqueFilePath(MailSaveFilePath));
		Delete(CreateUniqueFilePath(ErrorLogFilePath));
		Delete(CreateUniqueFilePath(UserRTDataFilePath));
		Delete(CreateUniqueFilePath(DebugFilePath));
		Delete(CreateUniqueFilePath(PcolSaveFilePath));
		RemoveMasterCache();
		DeleteResume();
	}

	public void DeleteOldTutorialData()
	{
		Delete(CreateUniqueFilePath(SortFilePath));
		DeleteResume();
	}

	/// <summary>
	/// Returns false if any deletion or the cache clear throws.
	/// </summary>
	public bool RecoveryData()
	{
		try
		{
			int[] array = LoadFavoriteUnit();
			DeleteAllData();
			Caching.ClearCache();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Upgrades saved data from the version recorded by LoadMigration. Every step with a threshold
	/// above the stored version runs, in order. Example: data at 500 runs the 520, 530, 540, 550,
	/// 600, 610, 620, 630 and 660 steps. A new step needs a threshold no higher than
	/// migrationVersion, and migrationVersion must be raised, or the step runs on every start.
	/// </summary>
	public void Migration()
	{
		int num = LoadMigration();
		// Version 0 also means "never migrated", so a fresh install runs every step. This works
		// because each step only sets defaults or deletes caches.
		if (num < 1)
		{
			int num2 = LoadExtTutorialFlag();
			// When bit 2048 of the tutorial flag is set, bit 0x20000 is set as well.
			if ((num2 & 2048) > 0)
			{
				num2 |= 0x20000;
				SaveExtTutorialFlag(num2);
			}
		}
		if (num < 2)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (num < 3)
		{
			RemoveMasterCache();
		}
		if (num < 4)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("leaderSkillMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (num < 5)
		{
			// Arrow alpha value 2 becomes 3. Other values are left alone.
			int num3 = LoadArrowAlpha();
			if (num3 == 2)
			{
				num3 = 3;
				SaveArrowAlpha(num3);
			}
			// Icon settings used to be stored as bool. Here true or missing becomes 0 and false
			// becomes 2, written back as int under the same tag.
			string path = CreateUniqueFilePath(SaveFilePath) + "?tag=abilityIcon";
			bool flag = true;
			if (Exists(path))
			{
				flag = Load<bool>(path);
			}
			SaveAbilityIcon(flag ? 0 : 2);
			string path2 = CreateUniqueFilePath(SaveFilePath) + "?tag=typeIcon";
			bool flag2 = true;
			if (Exists(path2))
			{
				flag2 = Load<bool>(path2);
			}
			SaveTypeIcon(flag2 ? 0 : 2);
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("abilityMaster.txt"));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("leaderSkillMaster.txt"));
		}
		if (num < 6)
		{
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("abilityMaster.txt"));
		}
		if (num < 7)
		{
			SaveLastUserRtDataRequestTime(GameUtility.VERY_OLD_DATE_TIME);
			// Confirmed missions used to be an int array. They are rewritten as a HashSet under
			// the same tag, and the entry is deleted if it cannot be read.
			string text = CreateUniqueFilePath(SaveFilePath) + "?tag=conf_missions";
			if (Exists(text))
			{
				try
				{
					int[] array = LoadArray<int>(text);
					HashSet<int> missionIds = new HashSet<int>(array);
					SaveConfirmedMissions(missionIds);
				}
				catch (Exception)
				{
					Delete(text);
				}
			}
		}
		if (num < 8)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), SortUtility.SortPlace.Default);
			SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), SortUtility.SortPlace.SelectCompositMaterials);
			SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), SortUtility.SortPlace.SelectGvmMember);
			SavePolicy(policy: false);
		}
		if (num < 9)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		// Runs only when the stored version is exactly 9, unlike the other steps.
		if (num == 9)
		{
			Delete(CreateUniqueFilePath(UserRTDataFilePath));
		}
		if (num < 11)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath("PurchaseMaster.txt"));
			SavePolicy(policy: false);
		}
		if (num < 470)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			// For the first three sort places, a stored raw sort type of 12 is replaced with
			// Custom.
			for (int i = 0; i < 3; i++)
			{
				SortUtility.SortPlace sortPlace = (SortUtility.SortPlace)i;
				int num6 = (int)LoadSortType(sortPlace);
				if (num6 == 12)
				{
					SaveSortType(SortUtility.SortType.Custom, sortPlace);
				}
			}
		}
		if (num < 480)
		{
			Delete(CreateUniqueFilePath("skillMaster.txt"));
		}
		if (num < 500)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
			GamePlayManager.Instance.EnableAwakenCutIn = true;
			SaveAwakenCutIn(onShow: true);
		}
		if (num < 520)
		{
			Delete(CreateUniqueFilePath("abilityMaster.txt"));
		}
		if (num < 530)
		{
			for (int j = 0; j < 4; j++)
			{
				SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), (SortUtility.SortPlace)j);
			}
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (num < 540)
		{
			Delete(CreateUniqueFilePath("userEmblemMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (num < 550)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("missionMaster.txt"));
		}
		if (num < 600)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("missionMaster.txt"));
		}
		if (num < 610)
		{
			Instance.SaveAgreement(agree: false);
		}
		if (num < 620)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			DeleteCache(MasterCache.Type.Badge);
		}
		if (num < 630)
		{
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("mpCbns.txt"));
			DeleteCache(MasterCache.Type.MpYell);
			DeleteCache(MasterCache.Type.MpStamp);
		}
		if (num < 660)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("leaderSkillMaster.txt"));
		}
		// Recorded last, so an exception in any step leaves the old version and the whole sequence
		// runs again next start.
		SaveMigration(migrationVersion);
	}

	/// <summary>
	/// Stored in the tutorial file, which DeleteAllData does not remove, so the migration level
	/// survives a data wipe.
	/// </summary>
	private void SaveMigration(int version)
	{
		ES2.Save(version, CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=migration", settings);
	}

	private int LoadMigration()
	{
		string text = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=migration";
		if (Exists(text))
		{
			return Load<int>(text);
		}
		return 0;
	}

	/// <summary>
	/// The key comes from the native "bm" library. The bytes are copied into managed memory before
	/// the native buffer is freed, then decoded as UTF-8 and cached for the life of this object.
	/// </summary>
	private string Pwd
	{
		get
		{
			if (pwd == null)
			{
				IntPtr ptrData = IntPtr.Zero;
				int len = 0;
				byte[] array = null;
				_savepwd(ref ptrData, ref len);
				array = new byte[len];
				Marshal.Copy(ptrData, array, 0, len);
				_freePtr(ref ptrData);
				Encoding encoding = Encoding.GetEncoding("utf-8");
				pwd = encoding.GetString(array);
			}
			return pwd;
		}
	}

	private static readonly string TAG = "SaveManager";

	private static readonly string password = "myPassword";

	private static SaveManager instance = null;

	private static readonly int recErrorLogInterval = 24;

	/// <summary>
	/// Indexed by the integer value of MasterCache.Type, so the order must follow that enum
	/// exactly. Adding a type needs an entry at the matching position.
	/// </summary>
	private static readonly string[] cacheFileNames = new string[25]
	{
		"unitMaster.txt",
		"skillMaster.txt",
		"leaderSkillMaster.txt",
		"slateMaster.txt",
		"fieldItemMaster.txt",
		"fieldGimmickMaster.txt",
		"badgeMaster.txt",
		"friendBuffMaster.txt",
		"missionMaster.txt",
		"abilityMaster.txt",
		"userCognomenMaster.txt",
		"userEmblemMaster.txt",
		"PurchaseMaster.txt",
		"AwakenPowerMaster.txt",
		"mpStmp.txt",
		"mpTckr.txt",
		"mpMsg.txt",
		"mpPcol.txt",
		"mpDmy.txt",
		"mpYls.txt",
		"mpLck.txt",
		"mpWtr.txt",
		"skillEffect.txt",
		"collaboPeriod.txt",
		"gglPtReward.txt"
	};

	private static readonly string[] cacheJsonFileNames = new string[1]
	{
		MasterManager.MpEventMapMasterCache.FileName
	};

	private static readonly string dungMasterFileName = "dungMaster.txt";
}
