/*
 * Stores the game's local state through the Easy Save 2 (ES2) library as encrypted tagged entries,
 * each addressed as "file?tag=name", so many values share one file and deleting a file drops all
 * of its tags. Settings, decks, sort filters, tutorials, coop, mail and resume data go through
 * small Save/Load pairs, and a loader returns a fixed default when its tag is missing. The private
 * load helpers retry with a second key when the first one throws. Master caches are packed as
 * fixed-size native records by calling OpenWriteCache, then SaveCache for each model, then
 * CloseCache for one type, and LoadCache reads them back. Dungeon data follows a similar open,
 * append, flush and close pattern on one shared file. Migration upgrades stored data whenever the
 * stored migration version is below migrationVersion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

/// <summary>
/// A single scene instance is reached through Instance; unless noted, members read and write
/// through the encrypted settings property.
/// </summary>
public class SaveManager : SingletonMonoBehaviour
{
	/// <summary>
	/// Backing field for settings; built on first use, so the native key is fetched only then.
	/// </summary>
	private ES2Settings _settings;

	/// <summary>
	/// Backing field for OldSettings, the fallback settings keyed by the static password field.
	/// </summary>
	private ES2Settings oldSettings;

	/// <summary>
	/// True only while LoadPcolCache is inside its Load call; SavePcolCache ignores writes while it
	/// is set.
	/// </summary>
	private bool isLoadingPcolCache;

	/// <summary>
	/// Writer for the master cache file opened by OpenWriteCache, or null when none is open. Only
	/// one cache type can be open at a time, since opening or deleting any cache disposes the
	/// current writer.
	/// </summary>
	private ES2Writer cacheWriter;

	/// <summary>
	/// Writer on the dungeon file that stays open across SetDungMasterVersion and FlushDungMaster
	/// calls until CloseDungWriter saves it.
	/// </summary>
	private ES2Writer dungWriter;

	/// <summary>
	/// Reader on the dungeon file, opened lazily by OpenDungReader and left null when the file does
	/// not exist.
	/// </summary>
	private ES2Reader dungReader;

	/// <summary>
	/// Cached encryption key decoded by Pwd; null until it is first read.
	/// </summary>
	private string pwd;

	private static Func<MasterCache.Type, IntPtr, object> dig;

	/// <summary>
	/// Native export that hands back a pointer and a byte length for the encryption key; the buffer
	/// belongs to native code and is released with _freePtr after copying.
	/// </summary>
	[DllImport("bm", EntryPoint = "_savepwd")]
	private static extern void _savepwd(ref IntPtr ptrData, ref int len);

	[DllImport("bm", EntryPoint = "_freePtr")]
	private static extern void _freePtr(ref IntPtr ptrData);

	/// <summary>
	/// Holds the uuid, uid, agreement and policy tags; DeleteAllData does not remove this file, so
	/// these values survive a data reset.
	/// </summary>
	private readonly string PermanentSaveFilePath = "PermanentSaveFile.txt";

	/// <summary>
	/// Holds only the clear-cache counter; DeleteAllData does not remove this file either.
	/// </summary>
	private readonly string RegisterFilePath = "RegisterFile.txt";

	private readonly string SaveFilePath = "SaveFile.txt";

	private readonly string MenuFilePath = "MenuFile.txt";

	private readonly string CoopFilePath = "CoopFile.txt";

	private readonly string SortFilePath = "SortFile.txt";

	/// <summary>
	/// Deck file with no extension. Every deck tag lives here, so DeleteDecks removing the file
	/// also clears names, formations, the GvM deck and the view mode.
	/// </summary>
	private readonly string SaveDeckPath = "DeckFile";

	/// <summary>
	/// Favorites live here after LoadFavoriteUnit moves them from SaveFilePath; DeleteAllData does
	/// not remove this file.
	/// </summary>
	private readonly string FavoriteFilePath = "FavoriteFile.txt";

	/// <summary>
	/// Tutorial flags and the migration version share this file; DeleteAllExtTutorial removes tags
	/// one by one, so the migration tag stays.
	/// </summary>
	private readonly string ExtTutorialFilePath = "ExtTutorialFile.txt";

	/// <summary>
	/// Resume data; ExistResume and DeleteResume act on the whole file rather than on single tags.
	/// </summary>
	private readonly string ResumeFilePath = "ResumeFile.txt";

	/// <summary>
	/// Error log file; Exists skips logging for paths inside this file.
	/// </summary>
	private readonly string ErrorLogFilePath = "ErrorLogFile.txt";

	private readonly string MailSaveFilePath = "MailSaveFile.txt";

	private readonly string UserRTDataFilePath = "UserRTDataFilePath.txt";

	private readonly string DebugFilePath = "Debug.txt";

	private readonly string DebugLogFilePath = "DebugLog.txt";

	/// <summary>
	/// The pcol cache text is stored without a tag, so the whole file holds one string.
	/// </summary>
	private readonly string PcolSaveFilePath = "PcolCache.txt";

	/// <summary>
	/// Native records that ICacheModel.Save adds between OpenWriteCache and CloseCache. Each entry
	/// is an HGlobal pointer to one record of GetStabSize bytes, and the next OpenWriteCache frees
	/// them through ClearPtrs.
	/// </summary>
	private List<IntPtr> bytePtrs = new List<IntPtr>(25);

	/// <summary>
	/// Maps a cache type to its model's static Load, which builds one model from one native record.
	/// Unlisted types give null. GetStabSize must list the same types, because LoadCache passes in
	/// records of the size it reports.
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

	/// <summary>
	/// Dungeon records queued by SaveDungMaster. Each DungeonStab reports its own Size, so records
	/// can differ in length. FlushDungMaster and LoadDungMasterModel free and empty the list.
	/// </summary>
	private List<DungeonStab> dungBytePtrs = new List<DungeonStab>(1024);

	/// <summary>
	/// Value stored when Migration finishes; each threshold step in Migration runs only while the
	/// stored value is below its threshold.
	/// </summary>
	private readonly int migrationVersion = 670;

	/// <summary>
	/// Primary settings: file storage encrypted with Pwd. Most saves use these, so a value read
	/// through the fallback key is re-encrypted with this key when it is written back.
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
	/// Fallback settings with the same file location but keyed by the static password field; the
	/// load helpers and Delete retry with them when the primary key throws.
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
	/// Wraps ES2.Exists so that a failure reads as a missing entry (false) instead of throwing.
	/// </summary>
	private bool Exists(string path)
	{
		try
		{
			return ES2.Exists(path, settings);
		}
		catch (Exception ex)
		{
			// Failures on the error-log file are not logged, because SaveErrorLog calls
			// LoadErrorLog, which calls Exists on that same file; logging there could recurse.
			if (!path.StartsWith(CreateUniqueFilePath(ErrorLogFilePath), StringComparison.Ordinal))
			{
				try
				{
					// Any failure while logging is swallowed, so Exists still returns false.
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
	/// Deletes with the primary key and retries with the fallback key if that throws; a failure on
	/// the retry reaches the caller.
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
	/// Reads with the primary key and, on any exception, tries the fallback key; a second failure
	/// propagates. The array, 2D array, dictionary, list and set helpers below follow the same
	/// two-step pattern.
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
	/// Resolves the manager once through GetManager and caches it in the static field until
	/// OnDestroy clears it.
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

	/// <summary>
	/// Reads the static field directly, so it does not trigger the lookup that Instance performs.
	/// </summary>
	public static bool IsNull => instance == null;

	protected override void OnDestroy()
	{
		// Clearing the static reference lets Instance look up a live manager again after this
		// object is destroyed.
		instance = null;
	}

	/// <summary>
	/// Writes the UUID to the permanent file and mirrors it into PlayerPrefs, so LoadUUID can
	/// restore it if the file copy is gone.
	/// </summary>
	public void SaveUUID(string uuid)
	{
		ES2.Save(uuid, PermanentSaveFilePath + "?tag=uuid", settings);
		BackupUUID(uuid);
	}

	private void BackupUUID(string uuid)
	{
		ES2.Save(uuid, "uuid", BackupSetting(isNew: true));
	}

	/// <summary>
	/// Checks the PlayerPrefs copy with the native-key settings; ES2 checks presence, so the key
	/// does not change the answer.
	/// </summary>
	private bool ExistsBackupUUID => ES2.Exists("uuid", BackupSetting(isNew: true));

	/// <summary>
	/// PlayerPrefs settings for the UUID backup; isNew selects the native key (Pwd) or the static
	/// password field.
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
	/// Skips the write when the value already matches. LoadUid returns 0 for a missing tag, so
	/// saving 0 when no uid is stored writes nothing.
	/// </summary>
	public void SaveUid(int uid)
	{
		int savedUid = LoadUid();
		if (uid != savedUid)
		{
			ES2.Save(uid, PermanentSaveFilePath + "?tag=uid", settings);
		}
	}

	/// <summary>
	/// Favorites go to their own file; LoadFavoriteUnit still reads the older SaveFilePath tag once
	/// and moves it here.
	/// </summary>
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
	/// Ignored while isLoadingPcolCache is true, which happens only inside LoadPcolCache's read.
	/// The text is written untagged, replacing the whole file.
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

	/// <summary>
	/// A missing tag reads as false. The other simple loaders below also return a fixed default
	/// when their tag is absent, for example true for weather, flash effect and both cut-ins, and 1
	/// for auto skill.
	/// </summary>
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

	/// <summary>
	/// Stores the JSON text untagged under its own file name; LoadJsonCache reads it back and
	/// DeleteJsonCache removes it.
	/// </summary>
	public void SaveJsonCache(string fileName, string jsonData)
	{
		ES2.Save(jsonData, CreateUniqueFilePath(fileName), settings);
	}

	/// <summary>
	/// Looks in the permanent file first and, when the UUID is found there, recreates a missing
	/// PlayerPrefs backup. Otherwise it reads the backup and writes it back to both places through
	/// SaveUUID. Returns null when neither copy exists.
	/// </summary>
	public string LoadUUID()
	{
		if (Exists(PermanentSaveFilePath + "?tag=uuid"))
		{
			string uuid = Load<string>(PermanentSaveFilePath + "?tag=uuid");
			if (!ExistsBackupUUID)
			{
				BackupUUID(uuid);
			}
			return uuid;
		}
		string backupUuid = LoadBackupUUID();
		// A null or empty backup is not written back, so this path returns it without saving
		// anything.
		if (!string.IsNullOrEmpty(backupUuid))
		{
			SaveUUID(backupUuid);
		}
		return backupUuid;
	}

	/// <summary>
	/// Reads the PlayerPrefs copy with the native key first and with the static password key on
	/// failure; a failure of the second read propagates.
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
	/// The new favorite file wins when present. Otherwise the old SaveFilePath tag is copied into
	/// the new file and then deleted, so the move happens only once. An empty array is returned
	/// when neither location exists.
	/// </summary>
	public int[] LoadFavoriteUnit()
	{
		string path = CreateUniqueFilePath(FavoriteFilePath) + "?tag=favorite";
		if (Exists(path))
		{
			return LoadArray<int>(path);
		}
		string oldPath = CreateUniqueFilePath(SaveFilePath) + "?tag=favorite";
		if (Exists(oldPath))
		{
			int[] favorites = LoadArray<int>(oldPath);
			SaveFavoriteUnit(favorites);
			Delete(oldPath);
			return favorites;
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=weather";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		// Weather defaults to on when nothing has been saved.
		return true;
	}

	public bool LoadComm()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=comm";
		if (Exists(path))
		{
			return Load<bool>(path);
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=assetError";
		if (Exists(path))
		{
			return Load<bool>(path);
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
	/// Checks existence with ES2's default settings and reads with the encrypted ones; returns an
	/// empty string when the file is missing. The flag brackets the read, so SavePcolCache does
	/// nothing during it.
	/// </summary>
	public string LoadPcolCache()
	{
		string path = CreateUniqueFilePath(PcolSaveFilePath);
		if (ES2.Exists(path))
		{
			isLoadingPcolCache = true;
			string result = Load<string>(path);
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

	/// <summary>
	/// Returns null when the file is absent. A read failure is not caught here, and it propagates
	/// through LoadJsonCache to its caller.
	/// </summary>
	private string LoadJsonCacheFile(string fileName)
	{
		string path = CreateUniqueFilePath(fileName);
		if (ES2.Exists(path))
		{
			return ES2.Load<string>(path, settings);
		}
		return null;
	}

	/// <summary>
	/// Deserializes with Unity's JsonUtility and returns null for a missing file, for empty text,
	/// or for text that fails to parse.
	/// </summary>
	public T LoadJsonCache<T>(string fileName) where T : JsonCacheModel
	{
		string json = Instance.LoadJsonCacheFile(fileName);
		T result = null;
		if (!UnityUtility.IsNullOrEmpty(json))
		{
			try
			{
				return JsonUtility.FromJson<T>(json);
			}
			catch (Exception)
			{
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Kept in RegisterFilePath, which DeleteAllData leaves in place, so the counter survives a
	/// reset.
	/// </summary>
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
	/// Keeps at most one entry per error code, so a newer error with the same code replaces the
	/// older text. Each entry is the message followed by the local time, and the whole dictionary
	/// is rewritten on every call.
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

	/// <summary>
	/// Joins the class name and the message with one space, e.g. "SaveManager ExistsError
	/// Path:...".
	/// </summary>
	public void SaveErrorLog(string className, string errorLog, WWW_ERROR_CODE errorCode)
	{
		SaveErrorLog(className + " " + errorLog, errorCode);
	}

	/// <summary>
	/// Returns null rather than an empty dictionary when no log exists; SaveErrorLog and
	/// IsRecErrorLog both handle null.
	/// </summary>
	public Dictionary<int, string> LoadErrorLog()
	{
		string path = CreateUniqueFilePath(ErrorLogFilePath) + "?tag=log";
		if (!Exists(path))
		{
			return null;
		}
		return LoadDictionary<int, string>(path);
	}

	/// <summary>
	/// Marks the log as recorded: it stores the current time as rectime and deletes the entries.
	/// IsRecErrorLog then waits for new entries and for the interval to pass.
	/// </summary>
	public void RecErrorLog()
	{
		string recTime = DateTime.Now.ToString();
		string path = CreateUniqueFilePath(ErrorLogFilePath);
		ES2.Save(recTime, path + "?tag=rectime", settings);
		Delete(path + "?tag=log");
	}

	/// <summary>
	/// Decides whether the stored log should be recorded now. A missing or empty log gives false.
	/// Key -99000000 or a disk-full message gives true at once. Otherwise the result is true when
	/// no rectime exists or when recErrorLogInterval hours have passed since it.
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
		foreach (string message in dictionary.Values)
		{
			// A message counts only when GameUtility.DISK_FULL_SEARCH is found at an index above
			// 0.
			if (message.IndexOf(GameUtility.DISK_FULL_SEARCH) > 0)
			{
				return true;
			}
		}
		string path = CreateUniqueFilePath(ErrorLogFilePath) + "?tag=rectime";
		if (!Exists(path))
		{
			return true;
		}
		string data = Load<string>(path);
		// rectime is written with DateTime.ToString and read with DateTime.Parse, both in the
		// current culture. Example: recorded at 09:00 with a 24-hour interval, the check becomes
		// true after 09:00 the next day.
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=slate";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	public void SaveSlateRewardCheckLater(bool check)
	{
		ES2.Save(check, CreateUniqueFilePath(SaveFilePath) + "?tag=slate_check", settings);
	}

	public bool LoadSlateRewardCheckLater()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=slate_check";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return false;
	}

	public void SaveLastGachaEventAt(long tick)
	{
		ES2.Save(tick, CreateUniqueFilePath(SaveFilePath) + "?tag=last_gacha", settings);
	}

	public long LoadLastGachaEventAt()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=last_gacha";
		if (Exists(path))
		{
			return Load<long>(path);
		}
		// A missing tag reads as GameUtility.VERY_OLD_DATE_TIME ticks, so any real time compares
		// as newer. The trade and package loaders below use the same default.
		return GameUtility.VERY_OLD_DATE_TIME.Ticks;
	}

	/// <summary>
	/// Each index gets its own tag; index 3, for example, is stored under "last_trade3".
	/// </summary>
	public void SaveLastTradeEventAt(int index, long tick)
	{
		ES2.Save(tick, $"{CreateUniqueFilePath(SaveFilePath)}?tag=last_trade{index}", settings);
	}

	public long LoadLastTradeEventAt(int index)
	{
		string path = $"{CreateUniqueFilePath(SaveFilePath)}?tag=last_trade{index}";
		if (Exists(path))
		{
			return Load<long>(path);
		}
		return GameUtility.VERY_OLD_DATE_TIME.Ticks;
	}

	public void SaveLastPackageUpdateAt(int index, long tick)
	{
		ES2.Save(tick, CreateUniqueFilePath(SaveFilePath) + "?tag=last_package" + index, settings);
	}

	public long LoadLastPackageUpdateAt(int index)
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=last_package" + index;
		if (Exists(path))
		{
			return Load<long>(path);
		}
		return GameUtility.VERY_OLD_DATE_TIME.Ticks;
	}

	/// <summary>
	/// isForTab selects one of two tags, so the tab and the button track levels separately; loading
	/// defaults to level 1.
	/// </summary>
	public void SaveUserLvWhenCheckReleaseDungeon(bool isForTab, int lv)
	{
		string str = (!isForTab) ? "last_lv_trade_button" : "last_lv_trade_tab";
		ES2.Save(lv, $"{CreateUniqueFilePath(SaveFilePath)}?tag={str}", settings);
	}

	public int LoadUserLvWhenCheckReleaseDungeon(bool isForTab)
	{
		string str = (!isForTab) ? "last_lv_trade_button" : "last_lv_trade_tab";
		string path = $"{CreateUniqueFilePath(SaveFilePath)}?tag={str}";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 1;
	}

	/// <summary>
	/// For the place whose enum value is 0 the tag has no suffix; any other place appends the
	/// enum's name to "sort". The save and load methods for sort settings build the same paths, so
	/// both sides must change together.
	/// </summary>
	public SortUtility.SortType LoadSortType(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=sort" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=sort");
		if (Exists(path))
		{
			return Load<SortUtility.SortType>(path);
		}
		return SortUtility.GetDefaultSortType(place);
	}

	/// <summary>
	/// When nothing is saved, returns SORT_DEPTH_MAX entries with the place's default sort type
	/// first and None in every later slot.
	/// </summary>
	public SortUtility.SortType[] LoadCustomSortTypes(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=customSorts" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=customSorts");
		if (Exists(path))
		{
			return LoadArray<SortUtility.SortType>(path);
		}
		SortUtility.SortType[] sortTypes = new SortUtility.SortType[SortUtility.SORT_DEPTH_MAX];
		for (int i = 0; i < SortUtility.SORT_DEPTH_MAX; i++)
		{
			if (i == 0)
			{
				sortTypes[0] = SortUtility.GetDefaultSortType(place);
			}
			else
			{
				sortTypes[i] = SortUtility.SortType.None;
			}
		}
		return sortTypes;
	}

	public bool[] LoadSortOrders(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=sortOrders" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=sortOrders");
		if (Exists(path))
		{
			return LoadArray<bool>(path);
		}
		// Default orders are all false, one per sort depth.
		bool[] sortOrders = new bool[SortUtility.SORT_DEPTH_MAX];
		for (int i = 0; i < SortUtility.SORT_DEPTH_MAX; i++)
		{
			sortOrders[i] = false;
		}
		return sortOrders;
	}

	public bool LoadNoUsedPriority(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=noUsedPriority" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=noUsedPriority");
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		// An unset no-used priority defaults to true, as do the three AND-filter flags below.
		return true;
	}

	public int LoadFilter(SortUtility.FilterType type, SortUtility.SortPlace place)
	{
		// The tag is the filter type's enum name, with the place name appended for nonzero places.
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=" + type + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=" + type);
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	/// <summary>
	/// Unlike the other sort tags, this path always appends the place, even for value 0, and the
	/// helper's LoadDisk does the file access. Load runs only when LoadDisk reports success, and
	/// that result is returned.
	/// </summary>
	public bool LoadNewFormatFilter(SortUtility.FilterType type, UnitAbilityHelper filter, SortUtility.SortPlace place)
	{
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=new" + type + place;
		bool found = filter.LoadDisk(path);
		if (found)
		{
			filter.Load();
		}
		return found;
	}

	public HashSet<int> LoadBadgeFilter(SortUtility.SortPlace place)
	{
		// The badge and preference tags always append the place name, even for value 0.
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=badge" + place;
		if (Exists(path))
		{
			return LoadHashSet<int>(path);
		}
		return new HashSet<int>();
	}

	public bool LoadIsTypeFilterAnd(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isTypeFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isTypeFilterAnd");
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return true;
	}

	public bool LoadIsAbilityFilterAnd(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isAbilityFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isAbilityFilterAnd");
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return true;
	}

	public bool LoadIsBadgeFilterAnd(SortUtility.SortPlace place)
	{
		string path = (place != 0) ? (CreateUniqueFilePath(SortFilePath) + "?tag=isBadgeFilterAnd" + place) : (CreateUniqueFilePath(SortFilePath) + "?tag=isBadgeFilterAnd");
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return true;
	}

	public int LoadSortPreferenceFlag(SortUtility.SortPlace place)
	{
		string path = CreateUniqueFilePath(SortFilePath) + "?tag=preference" + place;
		if (Exists(path))
		{
			return Load<int>(path);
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
	/// Calls filter.Save before SaveDisk; LoadNewFormatFilter calls LoadDisk first and then Load.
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
	/// Sound, SE, left-hand, push and how-to tags live in SaveFilePath like the other settings, so
	/// DeleteAllData resets them.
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

	/// <summary>
	/// Sound defaults to on when never saved; SE and push also default to true and left hand to
	/// false.
	/// </summary>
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
		string path = SaveFilePath + "?tag=howto";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	public void SaveDecks(int[] uids)
	{
		ES2.Save(uids, CreateUniqueFilePath(SaveDeckPath) + "?tag=decks", settings);
	}

	/// <summary>
	/// Clamps the index into 0..DECK_NUM_MAX-1 before saving, so -2 becomes 0; LoadActiveDeckIndex
	/// clamps the stored value the same way.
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
	/// Any exception, including one thrown by both keys inside LoadArray, yields an empty array
	/// instead of propagating; the other deck loaders in this file do the same.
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

	public int LoadActiveDeckIndex()
	{
		string path = CreateUniqueFilePath(SaveDeckPath) + "?tag=active";
		if (Exists(path))
		{
			int index = Load<int>(path);
			if (index < 0)
			{
				index = 0;
			}
			if (index > DeckModel.DECK_NUM_MAX - 1)
			{
				index = DeckModel.DECK_NUM_MAX - 1;
			}
			return index;
		}
		return 0;
	}

	/// <summary>
	/// Removes the whole deck file, so every tag in it is cleared together.
	/// </summary>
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
			string path = CreateUniqueFilePath(SaveDeckPath) + "?tag=deckNames";
			if (Exists(path))
			{
				return LoadArray<string>(path);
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
			string path = CreateUniqueFilePath(SaveDeckPath) + "?tag=formations";
			if (Exists(path))
			{
				return LoadArray<int>(path);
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

	public int LoadGvmFormation()
	{
		try
		{
			string path = CreateUniqueFilePath(SaveDeckPath) + "?tag=gvm_formation";
			if (Exists(path))
			{
				return Load<int>(path);
			}
			// Fixed default formation returned when nothing is saved or reading fails.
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
			string path = CreateUniqueFilePath(SaveDeckPath) + "?tag=view";
			if (Exists(path))
			{
				return Load<bool>(path);
			}
			return false;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// The "explore" tag holds the index alone; per-slot state uses "explore" followed by a
	/// sequence number and a field name.
	/// </summary>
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
	/// Stores six fields as separate tags built from "explore", the sequence number and the field
	/// name; seq 2, for example, gives "explore2hour" through "explore2gFlg".
	/// </summary>
	public void SaveExplore(ExploreStateModel explore)
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=explore" + explore.seq;
		ES2.Save(explore.hour, path + "hour", settings);
		ES2.Save(explore.muid, path + "muid", settings);
		ES2.Save(explore.hash, path + "hash", settings);
		ES2.Save(explore.beginAt, path + "beginAt", settings);
		ES2.Save(explore.endAt, path + "endAt", settings);
		ES2.Save(explore.gFlg, path + "gFlg", settings);
	}

	public ExploreStateModel LoadExplore(int seq)
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=explore" + seq;
		// All six tags must exist, so a partly written state is treated as absent.
		if (Exists(path + "hour") && Exists(path + "muid") && Exists(path + "hash") && Exists(path + "beginAt") && Exists(path + "endAt") && Exists(path + "gFlg"))
		{
			return new ExploreStateModel
			{
				seq = seq,
				hour = Load<int>(path + "hour"),
				muid = Load<int>(path + "muid"),
				hash = Load<string>(path + "hash"),
				beginAt = Load<string>(path + "beginAt"),
				endAt = Load<string>(path + "endAt"),
				gFlg = Load<int>(path + "gFlg")
			};
		}
		// The Empty model is returned with its seq set to the requested slot.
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=explore_r";
		if (Exists(path))
		{
			return Load<bool>(path);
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

	/// <summary>
	/// Removes each tutorial tag on its own rather than the whole file, so the migration tag in the
	/// same file survives. Only badge 0 and 1 and add-attack 0 are cleared.
	/// </summary>
	public void DeleteAllExtTutorial()
	{
		string path = string.Empty;
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial";
		Delete(path);
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialStun";
		Delete(path);
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBoss";
		Delete(path);
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialAddAttack0";
		Delete(path);
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBadge0";
		Delete(path);
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBadge1";
		Delete(path);
		path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialChallenge";
		Delete(path);
	}

	/// <summary>
	/// True when the tutorial flag exists in either the tutorial file or the older SaveFilePath
	/// location.
	/// </summary>
	public bool IsExtTutorialFlagExist()
	{
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial";
		if (!Exists(path))
		{
			path = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorial";
			if (!Exists(path))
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
	/// Reads the tutorial file first; otherwise it reads the older SaveFilePath tag, deletes that
	/// tag and returns its value; 0 when neither exists.
	/// </summary>
	public int LoadExtTutorialFlag()
	{
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorial";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		string oldPath = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorial";
		if (Exists(oldPath))
		{
			int result = Load<int>(oldPath);
			Delete(oldPath);
			return result;
		}
		return 0;
	}

	/// <summary>
	/// -1 marks not found; only a stored true makes num 1, so a missing tag and a stored false both
	/// give false.
	/// </summary>
	public bool LoadStunTutorialFlag()
	{
		int num = -1;
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialStun";
		if (Exists(path))
		{
			num = (Load<bool>(path) ? 1 : 0);
		}
		else
		{
			string oldPath = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialStun";
			if (Exists(oldPath))
			{
				bool flag = Load<bool>(oldPath);
				Delete(oldPath);
				num = (flag ? 1 : 0);
			}
		}
		return num > 0;
	}

	public bool LoadBossTutorialFlag()
	{
		bool result = false;
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBoss";
		if (Exists(path))
		{
			result = Load<bool>(path);
		}
		else
		{
			string oldPath = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialBoss";
			if (Exists(oldPath))
			{
				result = Load<bool>(oldPath);
				Delete(oldPath);
			}
		}
		return result;
	}

	/// <summary>
	/// The index is formatted by UnityUtility.NumString into the tag name; the old-location copy is
	/// deleted after reading, as in the other tutorial loaders.
	/// </summary>
	public bool LoadBadgeTutorialFlag(int index)
	{
		bool result = false;
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialBadge" + UnityUtility.NumString(index);
		if (Exists(path))
		{
			result = Load<bool>(path);
		}
		else
		{
			string oldPath = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialBadge" + UnityUtility.NumString(index);
			if (Exists(oldPath))
			{
				result = Load<bool>(oldPath);
				Delete(oldPath);
			}
		}
		return result;
	}

	public bool LoadAddAttackTutorialFlag(int index)
	{
		bool result = false;
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialAddAttack" + UnityUtility.NumString(index);
		if (Exists(path))
		{
			result = Load<bool>(path);
		}
		else
		{
			string oldPath = CreateUniqueFilePath(SaveFilePath) + "?tag=tutorialAddAttack" + UnityUtility.NumString(index);
			if (Exists(oldPath))
			{
				result = Load<bool>(oldPath);
				Delete(oldPath);
			}
		}
		return result;
	}

	public bool LoadChallengeTutorialFlag()
	{
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=tutorialChallenge";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return false;
	}

	/// <summary>
	/// A bet equal to GameUtility.BetStoneTicketNum is not written, so whatever was stored before
	/// stays; a missing tag loads as 1.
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=bet";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 1;
	}

	public void SaveLastBpFeverFlag(bool flg)
	{
		ES2.Save(flg, CreateUniqueFilePath(SaveFilePath) + "?tag=lastbpfvr", settings);
	}

	public bool LoadLastBpFeverFlag()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=lastbpfvr";
		if (Exists(path))
		{
			return Load<bool>(path);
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=inv";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	/// <summary>
	/// Stored as an int, so the tag holds a plain number; loading casts it back and defaults to
	/// None.
	/// </summary>
	public void SaveLastGuildRole(Defs.GuildRole guildRole)
	{
		ES2.Save((int)guildRole, CreateUniqueFilePath(SaveFilePath) + "?tag=guildRole", settings);
	}

	public Defs.GuildRole LoadLastGuildRole()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=guildRole";
		if (Exists(path))
		{
			return (Defs.GuildRole)Load<int>(path);
		}
		return Defs.GuildRole.None;
	}

	/// <summary>
	/// Stored with ToBinary so that FromBinary restores both the ticks and the DateTimeKind.
	/// </summary>
	public void SaveLastUserRtDataRequestTime(DateTime lastTime)
	{
		ES2.Save(lastTime.ToBinary(), CreateUniqueFilePath(UserRTDataFilePath) + "?tag=lastRequestTime", settings);
	}

	public DateTime LoadLastUserRtDataRequestTime()
	{
		string path = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=lastRequestTime";
		if (Exists(path))
		{
			long dateData = Load<long>(path);
			return DateTime.FromBinary(dateData);
		}
		return GameUtility.VERY_OLD_DATE_TIME;
	}

	public void SaveUserCognomen(Dictionary<int, bool> cogs)
	{
		ES2.Save(cogs, CreateUniqueFilePath(UserRTDataFilePath) + "?tag=cognomen", settings);
	}

	/// <summary>
	/// Returns null rather than an empty dictionary when nothing is saved; the emblem loader
	/// behaves the same way.
	/// </summary>
	public Dictionary<int, bool> LoadUserCognomen()
	{
		string path = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=cognomen";
		if (Exists(path))
		{
			return LoadDictionary<int, bool>(path);
		}
		return null;
	}

	public void SaveUserEmblem(Dictionary<int, bool> embs)
	{
		ES2.Save(embs, CreateUniqueFilePath(UserRTDataFilePath) + "?tag=emblem", settings);
	}

	public Dictionary<int, bool> LoadUserEmblem()
	{
		string path = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=emblem";
		if (Exists(path))
		{
			return LoadDictionary<int, bool>(path);
		}
		return null;
	}

	public void SaveIgnoreNewUserInfo(bool ignoreNew)
	{
		ES2.Save(ignoreNew, CreateUniqueFilePath(UserRTDataFilePath) + "?tag=ignoreNew", settings);
	}

	public bool LoadIgnoreNewUserInfo()
	{
		string path = CreateUniqueFilePath(UserRTDataFilePath) + "?tag=ignoreNew";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return false;
	}

	public void SaveReadMail(List<int> readMails)
	{
		ES2.Save(readMails, CreateUniqueFilePath(SaveFilePath) + "?tag=read_mails", settings);
	}

	/// <summary>
	/// Returns a new empty list when no read-mail tag exists.
	/// </summary>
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
	/// Each mail is stored as a JSON string keyed by its id. Null date fields on the caller's
	/// models are replaced with empty strings before serialization, so the passed models are
	/// changed. A null argument saves an empty dictionary, clearing the stored mails.
	/// </summary>
	public void SaveMails(Dictionary<int, MailModel> mails)
	{
		Dictionary<int, string> dictionary = new Dictionary<int, string>(UnityUtility.IntComparer);
		if (mails != null)
		{
			foreach (KeyValuePair<int, MailModel> mail in mails)
			{
				MailModel mailModel = mail.Value;
				if (mailModel.mail.recBeginAt == null)
				{
					mailModel.mail.recBeginAt = string.Empty;
				}
				if (mailModel.mail.recEndAt == null)
				{
					mailModel.mail.recEndAt = string.Empty;
				}
				if (mailModel.mail.distFinish == null)
				{
					mailModel.mail.distFinish = string.Empty;
				}
				dictionary.Add(mail.Key, JSONSerializer.Serialize(mail.Value));
			}
		}
		ES2.Save(dictionary, CreateUniqueFilePath(MailSaveFilePath) + "?tag=mails", settings);
	}

	/// <summary>
	/// Deserializes each stored string back into a MailModel. Any failure deletes the whole mail
	/// file, logs the stack trace and returns an empty dictionary, so unreadable mail data is
	/// dropped instead of being retried.
	/// </summary>
	public Dictionary<int, MailModel> LoadMails()
	{
		try
		{
			Dictionary<int, MailModel> dictionary = new Dictionary<int, MailModel>(UnityUtility.IntComparer);
			string path = CreateUniqueFilePath(MailSaveFilePath) + "?tag=mails";
			if (Exists(path))
			{
				Dictionary<int, string> serializedMails = LoadDictionary<int, string>(path);
				if (serializedMails != null)
				{
					foreach (KeyValuePair<int, string> item in serializedMails)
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
		string path = CreateUniqueFilePath(MenuFilePath) + "?tag=login_bonus";
		if (Exists(path))
		{
			return Load<string>(path);
		}
		return string.Empty;
	}

	public void SaveDungeonFilterFlag(int dungeonFilterFlag)
	{
		ES2.Save(dungeonFilterFlag, CreateUniqueFilePath(MenuFilePath) + "?tag=dung_filter", settings);
	}

	public int LoadDungeonFilterFlag()
	{
		string path = CreateUniqueFilePath(MenuFilePath) + "?tag=dung_filter";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	public void SavePtAssist(Defs.PtAssistType ptAssist)
	{
		ES2.Save((int)ptAssist, CreateUniqueFilePath(MenuFilePath) + "?tag=pt_assist", settings);
	}

	public Defs.PtAssistType LoadPtAssist()
	{
		string path = CreateUniqueFilePath(MenuFilePath) + "?tag=pt_assist";
		if (Exists(path))
		{
			return (Defs.PtAssistType)Load<int>(path);
		}
		// Missing assist setting reads as Detail.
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=master_change";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return false;
	}

	public void SaveApRecoverTime(long recoverTime)
	{
		ES2.Save(recoverTime, CreateUniqueFilePath(SaveFilePath) + "?tag=ap_recover_time", settings);
	}

	public long LoadApRecoverTime()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=ap_recover_time";
		if (Exists(path))
		{
			return Load<long>(path);
		}
		return 0L;
	}

	public void SaveCheckMissionLater(bool checkLater)
	{
		ES2.Save(checkLater, CreateUniqueFilePath(SaveFilePath) + "?tag=check_mission", settings);
	}

	public bool LoadCheckMissionLater()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=check_mission";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return false;
	}

	public void SaveLastMissionCount(int count)
	{
		ES2.Save(count, CreateUniqueFilePath(SaveFilePath) + "?tag=mission_count", settings);
	}

	public int LoadLastMissionCount()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=mission_count";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	public void SaveConfirmedMissions(HashSet<int> missionIds)
	{
		ES2.Save(missionIds, CreateUniqueFilePath(SaveFilePath) + "?tag=conf_missions", settings);
	}

	public HashSet<int> LoadConfirmedMissions()
	{
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=conf_missions";
		if (Exists(path))
		{
			return LoadHashSet<int>(path);
		}
		return new HashSet<int>();
	}

	public void SaveMyJoinedEventId(int my_joined_event_id)
	{
		ES2.Save(my_joined_event_id, CreateUniqueFilePath(CoopFilePath) + "?tag=myJoinedEventId", settings);
	}

	/// <summary>
	/// A missing tag leaves the result at 0; the map path id and ticker loaders below follow the
	/// same shape.
	/// </summary>
	public int LoadMyJoinedEventId()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=myJoinedEventId";
		int result = 0;
		if (Exists(path))
		{
			result = Load<int>(path);
		}
		return result;
	}

	public void SaveLastRewardCp(int lastRewardCp)
	{
		ES2.Save(lastRewardCp, CreateUniqueFilePath(CoopFilePath) + "?tag=lastRewardCp", settings);
	}

	public int LoadLastRewardCp()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=lastRewardCp";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	public void SaveMatchingEntered(bool matchingEntered)
	{
		ES2.Save(matchingEntered, CreateUniqueFilePath(CoopFilePath) + "?tag=matchingEntered", settings);
	}

	public bool LoadMatchingEntered()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=matchingEntered";
		if (Exists(path))
		{
			return Load<bool>(path);
		}
		return false;
	}

	/// <summary>
	/// Reports only whether the tag exists, so callers can tell an unset flag from a stored false.
	/// </summary>
	public bool IsMatchingEnteredExists()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=matchingEntered";
		return Exists(path);
	}

	/// <summary>
	/// Wraps the array in a SaveClass because Unity's JsonUtility cannot serialize a top-level
	/// array; a null array leaves the stored value unchanged.
	/// </summary>
	public void SaveUserMsgs(MpMsgSettings[] userMsgs)
	{
		if (userMsgs != null)
		{
			MpMsgSettings.SaveClass saveClass = new MpMsgSettings.SaveClass();
			saveClass.msgs = userMsgs;
			string json = JsonUtility.ToJson(saveClass);
			ES2.Save(json, CreateUniqueFilePath(CoopFilePath) + "?tag=msgs", settings);
		}
	}

	/// <summary>
	/// Returns null when the tag is missing, holds empty text or fails to parse; a parsed object
	/// with no array also yields null.
	/// </summary>
	public MpMsgSettings[] LoadUserMsgs()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=msgs";
		if (Exists(path))
		{
			string json = Load<string>(path);
			if (!string.IsNullOrEmpty(json))
			{
				MpMsgSettings[] result = null;
				try
				{
					MpMsgSettings.SaveClass saveClass = JsonUtility.FromJson<MpMsgSettings.SaveClass>(json);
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

	/// <summary>
	/// The list is copied to an array inside a SaveClass so that JsonUtility can serialize it.
	/// </summary>
	public void SaveCoopMap(List<MpRtMapPointModel> mapPoints)
	{
		if (mapPoints != null)
		{
			MpRtMapPointModel[] points = mapPoints.ToArray();
			MpRtMapPointModel.SaveClass saveClass = new MpRtMapPointModel.SaveClass();
			saveClass.points = points;
			string json = JsonUtility.ToJson(saveClass);
			ES2.Save(json, CreateUniqueFilePath(CoopFilePath) + "?tag=map", settings);
		}
	}

	/// <summary>
	/// Never returns null: missing, empty or unreadable data all give an empty list.
	/// </summary>
	public List<MpRtMapPointModel> LoadCoopMap()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=map";
		if (Exists(path))
		{
			string json = Load<string>(path);
			if (!string.IsNullOrEmpty(json))
			{
				List<MpRtMapPointModel> points = null;
				try
				{
					MpRtMapPointModel.SaveClass saveClass = JsonUtility.FromJson<MpRtMapPointModel.SaveClass>(json);
					if (saveClass != null && saveClass.points != null)
					{
						points = new List<MpRtMapPointModel>(saveClass.points);
					}
				}
				catch (Exception)
				{
					points = new List<MpRtMapPointModel>();
				}
				if (points != null)
				{
					return points;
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
			string json = JsonUtility.ToJson(saveClass);
			ES2.Save(json, CreateUniqueFilePath(CoopFilePath) + "?tag=stamps", settings);
		}
	}

	/// <summary>
	/// Same contract as LoadUserMsgs: null for missing, empty or unparsable data.
	/// </summary>
	public MpUserStampModel[] LoadUserStamps()
	{
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=stamps";
		if (Exists(path))
		{
			string json = Load<string>(path);
			if (!string.IsNullOrEmpty(json))
			{
				MpUserStampModel[] result = null;
				try
				{
					MpUserStampModel.SaveClass saveClass = JsonUtility.FromJson<MpUserStampModel.SaveClass>(json);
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
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=lastCoopEvent";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	/// <summary>
	/// Overwrites the three coop tags with "{}" instead of deleting them, so the tags still exist
	/// and the loaders parse that text.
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
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=mappathid";
		int result = 0;
		if (Exists(path))
		{
			result = Load<int>(path);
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
		string path = CreateUniqueFilePath(CoopFilePath) + "?tag=lasttickerid";
		ulong result = 0uL;
		if (Exists(path))
		{
			result = Load<ulong>(path);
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
		string path = CreateUniqueFilePath(SaveFilePath) + "?tag=rsds";
		if (Exists(path))
		{
			return LoadArray<int>(path);
		}
		return new int[0];
	}

	/// <summary>
	/// Each resume overload stores one typed value under a caller-chosen tag in the resume file;
	/// that tag must be read back with the same type through LoadResume.
	/// </summary>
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

	/// <summary>
	/// Collections are skipped when null, so a value saved earlier under the same tag stays.
	/// </summary>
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
	/// Checks the file itself, so any tag in it counts as a saved resume.
	/// </summary>
	public bool ExistResume()
	{
		return Exists(CreateUniqueFilePath(ResumeFilePath));
	}

	/// <summary>
	/// Returns null for a missing tag; the list and 2D array loaders below do the same.
	/// </summary>
	public Dictionary<Key, Value> LoadDictionaryResume<Key, Value>(string tag)
	{
		if (Exists(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag))
		{
			return LoadDictionary<Key, Value>(CreateUniqueFilePath(ResumeFilePath) + "?tag=" + tag);
		}
		return null;
	}

	/// <summary>
	/// Returns default(Type) for a missing tag, which is 0 for int and null for reference types.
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
		string path = CreateUniqueFilePath(ResumeFilePath) + "?tag=continue_hash";
		if (Exists(path))
		{
			return Load<string>(path);
		}
		return null;
	}

	/// <summary>
	/// A missing version reads as 0.
	/// </summary>
	public int LoadResumeVersion()
	{
		string path = CreateUniqueFilePath(ResumeFilePath) + "?tag=version";
		if (Exists(path))
		{
			return Load<int>(path);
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
	/// Overwrites the hash with an empty string instead of deleting it, so LoadContinueHash
	/// afterwards returns "" rather than null.
	/// </summary>
	public void DeleteContinueHash()
	{
		ES2.Save(string.Empty, CreateUniqueFilePath(ResumeFilePath) + "?tag=continue_hash", settings);
	}

	/// <summary>
	/// Returns the path unchanged; per-file paths are routed through here, so this one method
	/// decides the final file names.
	/// </summary>
	private string CreateUniqueFilePath(string path)
	{
		return path;
	}

	/// <summary>
	/// Calls compile only where DEBUG is defined. Writes through ES2's default settings, not the
	/// encrypted ones, into one file per day with one tag per millisecond timestamp; two messages
	/// in the same millisecond share a tag, and the later one replaces the earlier.
	/// </summary>
	[Conditional("DEBUG")]
	public void SaveDebugLog(string msg)
	{
		DateTime now = DateTime.Now;
		string day = now.ToString("yyyyMMdd");
		string stamp = now.ToString("yyyyMMddHHmmssfff");
		string path = DebugLogFilePath + "_" + day;
		ES2.Save(msg + "\n", path + "?tag=" + stamp);
	}

	/// <summary>
	/// Debug values share SaveFilePath with the game settings, so a debug tag equal to a settings
	/// tag overwrites that setting.
	/// </summary>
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

	/// <summary>
	/// Returns the supplied default when the tag is missing; the overload below returns
	/// default(Type) instead.
	/// </summary>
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

	/// <summary>
	/// Returns null rather than an empty array for a missing tag.
	/// </summary>
	public Type[] LoadArrayDebug<Type>(string tag)
	{
		if (Exists(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag))
		{
			return LoadArray<Type>(CreateUniqueFilePath(SaveFilePath) + "?tag=" + tag);
		}
		return null;
	}

	/// <summary>
	/// Frees each pointer with Marshal.FreeHGlobal, so the list must hold only HGlobal allocations,
	/// and then empties the list so that no pointer is freed twice.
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
	/// Fixed byte size of one native record for each cache type, and 0 for unlisted types.
	/// CloseCache and LoadCache both slice the packed array by this size, so it must match what
	/// each model's Save and Load use.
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
	/// Disposes any open cache writer first, whatever type it was opened for, and then deletes the
	/// file found by the enum's index into cacheFileNames.
	/// </summary>
	public void DeleteCache(MasterCache.Type _type)
	{
		int typeIndex = (int)_type;
		if (cacheWriter != null)
		{
			cacheWriter.Dispose();
			cacheWriter = null;
		}
		Delete(CreateUniqueFilePath(cacheFileNames[typeIndex]));
	}

	/// <summary>
	/// Maps the JSON cache enum to a file name through cacheJsonFileNames and deletes that file if
	/// it exists.
	/// </summary>
	public void DeleteJsonCache(MasterCache.JsonType _jsonType)
	{
		int typeIndex = (int)_jsonType;
		DeleteJsonCache(cacheJsonFileNames[typeIndex]);
	}

	public void DeleteJsonCache(string fileName)
	{
		string path = CreateUniqueFilePath(fileName);
		if (Exists(path))
		{
			Delete(path);
		}
	}

	/// <summary>
	/// Returns 0 when the file or its version tag is missing or anything throws. The file check
	/// uses ES2's default settings and the tag check uses the encrypted ones before a reader is
	/// opened.
	/// </summary>
	public int GetCacheVersion(MasterCache.Type _type)
	{
		try
		{
			int typeIndex = (int)_type;
			if (!ES2.Exists(CreateUniqueFilePath(cacheFileNames[typeIndex])))
			{
				return 0;
			}
			string path = CreateUniqueFilePath(cacheFileNames[typeIndex]) + "?tag=version";
			if (!ES2.Exists(path, settings))
			{
				return 0;
			}
			ES2Reader reader = ES2Reader.Create(CreateUniqueFilePath(cacheFileNames[typeIndex]), settings);
			int result = reader.TagExists("version") ? reader.Read<int>("version") : 0;
			reader.Dispose();
			reader = null;
			return result;
		}
		catch (Exception)
		{
			return 0;
		}
	}

	/// <summary>
	/// Writes only the version tag. Errors are swallowed, so after a failed write GetCacheVersion
	/// returns the previous value or 0.
	/// </summary>
	public void SetCacheVersion(int version, MasterCache.Type _type)
	{
		try
		{
			int typeIndex = (int)_type;
			ES2Writer writer = ES2Writer.Create(CreateUniqueFilePath(cacheFileNames[typeIndex]), settings);
			writer.Write(version, "version");
			writer.Save();
			writer.Dispose();
			writer = null;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Starts a cache write: disposes any previous writer without saving it, creates a writer for
	/// this type's file, and frees the records left from the previous write. On failure cacheWriter
	/// stays null, and later SaveCache and CloseCache calls do nothing.
	/// </summary>
	public void OpenWriteCache(MasterCache.Type _type)
	{
		try
		{
			int typeIndex = (int)_type;
			if (cacheWriter != null)
			{
				cacheWriter.Dispose();
				cacheWriter = null;
			}
			cacheWriter = ES2Writer.Create(CreateUniqueFilePath(cacheFileNames[typeIndex]), settings);
			ClearPtrs(bytePtrs);
		}
		catch (Exception)
		{
			cacheWriter = null;
		}
	}

	/// <summary>
	/// Appends the model's native record to bytePtrs and does nothing when no writer is open.
	/// Errors are swallowed, so a model that fails is simply missing from the cache. The type
	/// argument is not used here.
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
	/// Packs every queued record into one array, record i at offset stabSize*i, writes it as
	/// byteDic and the count as len, then saves. Example: a stab size of 40 with 3 records gives
	/// 120 bytes, the third record starting at 80. The type must be the one that was opened, since
	/// it sets the stab size.
	/// </summary>
	public void CloseCache(MasterCache.Type _type)
	{
		try
		{
			if (cacheWriter != null)
			{
				int stabSize = GetStabSize(_type);
				int count = bytePtrs.Count;
				byte[] records = new byte[stabSize * count];
				for (int i = 0; i < count; i++)
				{
					IntPtr ptr = bytePtrs[i];
					Marshal.Copy(ptr, records, stabSize * i, stabSize);
				}
				cacheWriter.Write(records, "byteDic");
				cacheWriter.Write(count, "len");
				cacheWriter.Save();
				cacheWriter.Dispose();
				// The records themselves stay allocated until the next OpenWriteCache clears
				// bytePtrs.
				cacheWriter = null;
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Reverses CloseCache: it reads len and byteDic, copies each stabSize slice into one reused
	/// native buffer, and builds a model from it through LoadCacheAction. Because the buffer is
	/// reused, each model's Load must take what it needs before the next copy. Returns null when a
	/// tag is missing, the count is 0, or anything throws.
	/// </summary>
	public T[] LoadCache<T>(MasterCache.Type _type)
	{
		int typeIndex = (int)_type;
		try
		{
			ES2Reader reader = ES2Reader.Create(CreateUniqueFilePath(cacheFileNames[typeIndex]), settings);
			int count = reader.TagExists("len") ? reader.Read<int>("len") : 0;
			byte[] records = reader.TagExists("byteDic") ? reader.ReadArray<byte>("byteDic") : null;
			if (count == 0 || records == null)
			{
				return null;
			}
			int stabSize = GetStabSize(_type);
			T[] models = new T[count];
			IntPtr buffer = Marshal.AllocHGlobal(stabSize);
			for (int i = 0; i < count; i++)
			{
				Marshal.Copy(records, stabSize * i, buffer, stabSize);
				// The cast requires T to match the model type that LoadCacheAction returns for
				// this cache type.
				models[i] = (T)LoadCacheAction(_type, buffer);
			}
			Marshal.FreeHGlobal(buffer);
			reader.Dispose();
			reader = null;
			return models;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Releases each DungeonStab through its own Free and then empties the list.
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

	/// <summary>
	/// Opens the writer only if none is open, so repeated calls keep adding to the same pending
	/// write.
	/// </summary>
	public void OpenDungWriter()
	{
		if (dungWriter == null)
		{
			dungWriter = ES2Writer.Create(CreateUniqueFilePath(dungMasterFileName), settings);
		}
	}

	/// <summary>
	/// Save persists the writes made since OpenDungWriter, and the writer is then disposed.
	/// </summary>
	public void CloseDungWriter()
	{
		if (dungWriter != null)
		{
			dungWriter.Save();
			dungWriter.Dispose();
			dungWriter = null;
		}
	}

	/// <summary>
	/// Leaves dungReader null when the file does not exist; callers treat null as no data.
	/// </summary>
	public void OpenDungReader()
	{
		if (dungReader == null)
		{
			string path = CreateUniqueFilePath(dungMasterFileName);
			if (Exists(path))
			{
				dungReader = ES2Reader.Create(path, settings);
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
	/// Closes both handles before deleting the file, so no open writer saves it again later.
	/// </summary>
	public void DeleteDungMasterData()
	{
		CloseDungWriter();
		CloseDungReader();
		Delete(CreateUniqueFilePath(dungMasterFileName));
	}

	/// <summary>
	/// Opens a reader, reads the version stored under the dungeon type's name, and closes the
	/// reader in finally every time; a missing file, a missing tag or an error gives 0.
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
	/// Writes into the open writer only; the version reaches disk when CloseDungWriter saves.
	/// </summary>
	public void SetDungMasterVersion(GameUtility.DungeonType _type, int version)
	{
		OpenDungWriter();
		dungWriter.Write(version, _type.ToString());
	}

	/// <summary>
	/// Queues the model's records in dungBytePtrs; FlushDungMaster packs and writes them for one
	/// dungeon type.
	/// </summary>
	public void SaveDungMaster(DungeonMasterModel model)
	{
		model.Save(dungBytePtrs);
	}

	/// <summary>
	/// Packs the queued records end to end into one array and writes it with the record count and
	/// total byte size, under tags named after the dungeon type. Example: stabs of 30 and 50 bytes
	/// give 80 bytes, the second starting at offset 30. The records are freed in finally even if
	/// writing fails, and CloseDungWriter must still be called to save.
	/// </summary>
	public void FlushDungMaster(GameUtility.DungeonType _type)
	{
		string key = _type.ToString();
		try
		{
			OpenDungWriter();
			int totalSize = 0;
			int count = dungBytePtrs.Count;
			for (int i = 0; i < count; i++)
			{
				DungeonStab stab = dungBytePtrs[i];
				totalSize += stab.Size;
			}
			byte[] records = new byte[totalSize];
			int offset = 0;
			for (int j = 0; j < count; j++)
			{
				DungeonStab stab = dungBytePtrs[j];
				// Copy writes the stab at offset and advances offset by its size, which lays the
				// records end to end.
				stab.Copy(records, ref offset);
			}
			dungWriter.Write(records, key + "_byteDic");
			dungWriter.Write(count, key + "_len");
			dungWriter.Write(totalSize, key + "_size");
		}
		finally
		{
			ClearPtrs(dungBytePtrs);
		}
	}

	/// <summary>
	/// Reads the count, the total size and the byte array for one dungeon type, then parses the
	/// records in sequence with each Load advancing offset. Returns null with error false when the
	/// file or data is missing, and null with error true on an exception.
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
			int count = dungReader.TagExists(key + "_len") ? dungReader.Read<int>(key + "_len") : 0;
			int totalSize = dungReader.TagExists(key + "_size") ? dungReader.Read<int>(key + "_size") : 0;
			// Both the count and the total size must be nonzero before the byte dungeons is read.
			if (count == 0 || totalSize == 0)
			{
				return null;
			}
			byte[] data = dungReader.ReadArray<byte>(key + "_byteDic");
			DungeonMasterModel[] dungeons = new DungeonMasterModel[count];
			int offset = 0;
			for (int i = 0; i < count; i++)
			{
				dungeons[i] = DungeonMasterModel.Load(data, ref offset);
			}
			// The reader is closed here on success; after an exception it stays open for the next
			// OpenDungReader call.
			dungReader.Dispose();
			dungReader = null;
			return dungeons;
		}
		catch (Exception)
		{
			error = true;
			return null;
		}
		finally
		{
			// Records queued by SaveDungMaster but not yet flushed are freed here as well.
			ClearPtrs(dungBytePtrs);
		}
	}

	/// <summary>
	/// Deletes the dungeon file, every file listed in cacheFileNames, and the two caches that
	/// MasterManager handles.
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
	/// Resets local data but keeps the permanent, register, favorite and tutorial files and the
	/// PlayerPrefs UUID copy, so identity, agreements, favorites, tutorial flags and the migration
	/// version survive.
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

	/// <summary>
	/// Clears only the sort settings and any resume file.
	/// </summary>
	public void DeleteOldTutorialData()
	{
		Delete(CreateUniqueFilePath(SortFilePath));
		DeleteResume();
	}

	/// <summary>
	/// Deletes local data and clears Unity's Caching store; returns true only when every step
	/// completes and false if any step throws.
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
	/// 600, 610, 620, 630, 660 and 670 steps. A new step needs a threshold no higher than
	/// migrationVersion, and migrationVersion must be raised, or the step runs on every start.
	/// </summary>
	public void Migration()
	{
		// A missing migration tag reads as 0, so data with no recorded version runs every
		// threshold step.
		int savedVersion = LoadMigration();
		if (savedVersion < 1)
		{
			int tutorialFlag = LoadExtTutorialFlag();
			// If bit 2048 of the tutorial flag is set, bit 0x20000 is set too; all other bits stay
			// as they were.
			if ((tutorialFlag & 2048) > 0)
			{
				tutorialFlag |= 0x20000;
				SaveExtTutorialFlag(tutorialFlag);
			}
		}
		if (savedVersion < 2)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (savedVersion < 3)
		{
			RemoveMasterCache();
		}
		if (savedVersion < 4)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("leaderSkillMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		// Converts two icon settings from bool to int: true becomes 0 and false becomes 2, and a
		// missing tag counts as true. An arrow alpha of 2 becomes 3, and other values stay.
		if (savedVersion < 5)
		{
			int arrowAlpha = LoadArrowAlpha();
			if (arrowAlpha == 2)
			{
				arrowAlpha = 3;
				SaveArrowAlpha(arrowAlpha);
			}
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
		if (savedVersion < 6)
		{
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("abilityMaster.txt"));
		}
		// Resets the real-time data timestamp and rewrites the confirmed missions from an int
		// array into a HashSet; if the old value cannot be read, it is deleted.
		if (savedVersion < 7)
		{
			SaveLastUserRtDataRequestTime(GameUtility.VERY_OLD_DATE_TIME);
			string confPath = CreateUniqueFilePath(SaveFilePath) + "?tag=conf_missions";
			if (Exists(confPath))
			{
				try
				{
					int[] savedIds = LoadArray<int>(confPath);
					HashSet<int> missionIds = new HashSet<int>(savedIds);
					SaveConfirmedMissions(missionIds);
				}
				catch (Exception)
				{
					Delete(confPath);
				}
			}
		}
		if (savedVersion < 8)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			// Writes a fresh UnitAbilityHelper(105) filter for three places and clears the stored
			// policy flag.
			SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), SortUtility.SortPlace.Default);
			SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), SortUtility.SortPlace.SelectCompositMaterials);
			SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), SortUtility.SortPlace.SelectGvmMember);
			SavePolicy(policy: false);
		}
		if (savedVersion < 9)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		// Runs only for data stored at exactly version 9, unlike the threshold steps around it.
		if (savedVersion == 9)
		{
			Delete(CreateUniqueFilePath(UserRTDataFilePath));
		}
		if (savedVersion < 11)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath("PurchaseMaster.txt"));
			SavePolicy(policy: false);
		}
		// For sort places 0 to 2, a stored raw sort type of 12 is rewritten as Custom.
		if (savedVersion < 470)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			for (int i = 0; i < 3; i++)
			{
				SortUtility.SortPlace sortPlace = (SortUtility.SortPlace)i;
				int rawSortType = (int)LoadSortType(sortPlace);
				if (rawSortType == 12)
				{
					SaveSortType(SortUtility.SortType.Custom, sortPlace);
				}
			}
		}
		if (savedVersion < 480)
		{
			Delete(CreateUniqueFilePath("skillMaster.txt"));
		}
		// Also sets the live GamePlayManager flag, so the awaken cut-in is on in this session as
		// well as on disk.
		if (savedVersion < 500)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
			GamePlayManager.Instance.EnableAwakenCutIn = true;
			SaveAwakenCutIn(onShow: true);
		}
		if (savedVersion < 520)
		{
			Delete(CreateUniqueFilePath("abilityMaster.txt"));
		}
		// Resets the ability filter for places 0 to 3 with a fresh UnitAbilityHelper(105).
		if (savedVersion < 530)
		{
			for (int j = 0; j < 4; j++)
			{
				SaveNewFormatFilter(SortUtility.FilterType.Ability, new UnitAbilityHelper(105), (SortUtility.SortPlace)j);
			}
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (savedVersion < 540)
		{
			Delete(CreateUniqueFilePath("userEmblemMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
		}
		if (savedVersion < 550)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("missionMaster.txt"));
		}
		if (savedVersion < 600)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("missionMaster.txt"));
		}
		// Clears the stored agreement; the policy flag is cleared by the steps below 8 and below
		// 11.
		if (savedVersion < 610)
		{
			Instance.SaveAgreement(agree: false);
		}
		if (savedVersion < 620)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			// DeleteCache also disposes any open cache writer before removing the badge file.
			DeleteCache(MasterCache.Type.Badge);
		}
		if (savedVersion < 630)
		{
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("mpCbns.txt"));
			DeleteCache(MasterCache.Type.MpYell);
			DeleteCache(MasterCache.Type.MpStamp);
		}
		if (savedVersion < 660)
		{
			Delete(CreateUniqueFilePath("unitMaster.txt"));
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("skillMaster.txt"));
			Delete(CreateUniqueFilePath("leaderSkillMaster.txt"));
		}
		if (savedVersion < 670)
		{
			Delete(CreateUniqueFilePath(dungMasterFileName));
			Delete(CreateUniqueFilePath("leaderSkillMaster.txt"));
		}
		// Records the current version, so the threshold steps do not run again on the next start.
		SaveMigration(migrationVersion);
	}

	/// <summary>
	/// Stored in the tutorial file, which DeleteAllData keeps, so a data reset does not rerun
	/// migration.
	/// </summary>
	private void SaveMigration(int version)
	{
		ES2.Save(version, CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=migration", settings);
	}

	/// <summary>
	/// Returns 0 when no version has been recorded.
	/// </summary>
	private int LoadMigration()
	{
		string path = CreateUniqueFilePath(ExtTutorialFilePath) + "?tag=migration";
		if (Exists(path))
		{
			return Load<int>(path);
		}
		return 0;
	}

	/// <summary>
	/// Fetches the key bytes from native code once, copies them into managed memory, frees the
	/// native buffer and decodes the bytes as UTF-8; the result is cached in pwd.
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
				// The copy must happen before _freePtr, because the native buffer is released by
				// that call.
				Marshal.Copy(ptrData, array, 0, len);
				_freePtr(ref ptrData);
				Encoding encoding = Encoding.GetEncoding("utf-8");
				pwd = encoding.GetString(array);
			}
			return pwd;
		}
	}

	/// <summary>
	/// Class name placed before error log entries written by Exists and LoadMails.
	/// </summary>
	private static readonly string TAG = "SaveManager";

	/// <summary>
	/// Key for OldSettings and for the older PlayerPrefs UUID backup.
	/// </summary>
	private static readonly string password = "myPassword";

	private static SaveManager instance = null;

	/// <summary>
	/// Number of hours IsRecErrorLog waits after the last RecErrorLog.
	/// </summary>
	private static readonly int recErrorLogInterval = 24;

	/// <summary>
	/// Indexed by (int)MasterCache.Type, so the order must follow the enum values; the 25 names
	/// match the 25 types handled by GetStabSize and LoadCacheAction.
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

	/// <summary>
	/// Indexed by (int)MasterCache.JsonType for DeleteJsonCache.
	/// </summary>
	private static readonly string[] cacheJsonFileNames = new string[1]
	{
		MasterManager.MpEventMapMasterCache.FileName
	};

	/// <summary>
	/// One file holds the records and versions of every dungeon type, with tags keyed by the type's
	/// name.
	/// </summary>
	private static readonly string dungMasterFileName = "dungMaster.txt";
}
