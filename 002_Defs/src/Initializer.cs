/*
 * Starts the app from a scene object. Awake runs Od.Init unless UnityUtility reports invalid
 * permission. Start sets up the status bar, windowed screen and multi-touch, then migrates save
 * data, starts push setup and loads the saved settings. It finally polls until Unity's cache is
 * ready and then sets the cache size and expiry. The static DToken and TokenSend properties hold
 * the push device token and a send flag, and FcmManager fills DToken. Pause and quit events are
 * forwarded to UnityUtility.
 */
using System.Collections;
using UnityEngine;

public class Initializer : MonoBehaviour
{
    private static readonly string TAG = "Initializer";
    [SerializeField]
    private bool cleanCacheRuntime = false;
    [SerializeField]
    private GameObject eventSystem;

    private static System.Action sWhenReady;

    void Awake()
    {
        // With invalid permission only Od.Init is skipped, because Unity still calls Start on this
        // component.
        if (UnityUtility.IsInvalidPermission())
        {
            return;
        }

        Od.Init();
    }

    // Use this for initialization
    void Start()
    {
        UIDeviceStatusBarHelper.ShowStatusBar();
        if (Screen.fullScreen)
        {
            Screen.fullScreen = false;
        }
        // After the Android bar is shown, the screen size is recalculated and listeners are told
        // that the status bar changed.
        UIDeviceStatusBarHelper.ShowAndroidStatusBar(delegate ()
        {
            GameManager.RequestRecalcScreenSize();
            DeviceUtility.TriggerStatusBarChanged();
        });
        Input.multiTouchEnabled = true;

        Init();

        // The cache settings are applied only after Caching.ready becomes true, by the polling
        // coroutine below.
        StartCoroutine("CacheReadyProc");
    }

    private void Init()
    {
        // Migration runs first, so the setting loads below read data that is already migrated.
        SaveManager _saveManager = SaveManager.Instance;

        // セーブデータマイグレーション
        _saveManager.Migration();

        // Fcmトピックに加入 
        InitPushNotification();

        try
        {
            // Sound and SE are saved as enabled flags, so they are negated into mute flags, and
            // MpRate likewise takes the negation of LoadComm. If any load throws, the loads after
            // it are skipped and only an error log is attempted.
            SoundManager.Instance.MuteSound(!_saveManager.LoadSound());
            SoundManager.Instance.MuteSE(!_saveManager.LoadSE());
            GameManager.Instance.isLeftHand = _saveManager.LoadLeftHand ();
            GameManager.Instance.EcoMode = _saveManager.LoadEco();
            GameManager.Instance.MpRate = !_saveManager.LoadComm ();
            GameManager.Instance.MapPathId = _saveManager.LoadCoopMapPathId();

			AttackArrowController.SetAlphaIndex( _saveManager.LoadArrowAlpha() );
		}
		catch (System.Exception e)
		{
			// A failure while writing the log is swallowed, so startup still goes on to the next
			// step.
			try
			{
				SaveManager.Instance.SaveErrorLog(TAG, string.Format("InitializerError:{0}\nStackTrace: {1}", e.ToString(), e.StackTrace), WWW_ERROR_CODE.TitleInitializerException);
			}
			catch (System.Exception)
			{
			}
		}

		/* port Partytrack */
		try
        {
            // A failure here is logged the same way and does not stop startup.
            Partytrack.start(GameUtility.APP_ID, GameUtility.APP_KEY);
        }
        catch (System.Exception e)
        {
            try
            {
                SaveManager.Instance.SaveErrorLog(TAG, string.Format("InitializerError:{0}\nStackTrace: {1}", e.ToString(), e.StackTrace), WWW_ERROR_CODE.TitleInitializerException);
            }
            catch (System.Exception)
            {
            }
        }
    }

    private void AfterCacheReady()
    {
        // キャッシュの容量と有効期限を設定する
        Cache cache = Caching.currentCacheForWriting;
        // Unity measures maximumAvailableStorageSpace in bytes and expirationDelay in seconds.
        // Both apply to the cache currently used for writing.
        cache.maximumAvailableStorageSpace = 3500000000;
        cache.expirationDelay = 5616000;
    }

    /// <summary>
    /// Push通知の初期化 Fcmトピックに加入
    /// </summary>
    public static void InitPushNotification()
    {
        try
        {
            // Initialize FCM.
            FcmManager.Instance.Init();
        }
        catch (System.Exception e)
        {
            try
            {
                SaveManager.Instance.SaveErrorLog(TAG, string.Format("aPushInitializerError:{0}\nStackTrace: {1}", e.ToString(), e.StackTrace), WWW_ERROR_CODE.PushInitializerException);
            }
            catch (System.Exception)
            {
            }
        }
    }

	//ネイティヴからtoken取得
	static string dtoken = string.Empty;
	//! デバイストークンを保有する
	public static string DToken
	{
		get { return( dtoken ); }
		set { dtoken = value; }
	}

	//! 端末転送フラグを保有する
	public static bool TokenSend { get; set; }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
			UnityUtility.TriggerApplicationPause();
        }
        else
        {
        }
		if (UnityUtility.IsInvalidPermission())
		{
			return;
		}
	}

	void OnApplicationQuit()
	{
		// IsQuitting is set before the quit event is raised, so listeners can already see it.
		UnityUtility.IsQuitting = true;
		UnityUtility.TriggerApplicationQuit();
	}

	private IEnumerator CacheReadyProc()
	{
		while (!Caching.ready)
		{
			// Yields one frame per check until Unity's caching system reports ready.
			yield return null;
		}

		AfterCacheReady();
	}

	/// <summary>
	/// The message text is not used; any call just raises the status-bar-changed event.
	/// </summary>
	private void DidChangeStatusBarFrame(string msg)
	{
		DeviceUtility.TriggerStatusBarChanged();
	}
}
