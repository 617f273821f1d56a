using System;
using UnityEngine;

public static class UIDeviceStatusBarHelper
{
	private const int WindowManagerLayoutParamsFLAG_FULLSCREEN = 1024;

	private const int VIEW_SYSTEM_UI_FLAG_VISIBLE = 0;

	private const int VIEW_SYSTEM_UI_FLAG_LOW_PROFILE = 1;

	private const int VIEW_SYSTEM_UI_FLAG_HIDE_NAVIGATION = 2;

	private const int VIEW_SYSTEM_UI_FLAG_FULLSCREEN = 4;

	private const int VIEW_SYSTEM_UI_FLAG_LAYOUT_STABLE = 256;

	private const int VIEW_SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 512;

	private const int VIEW_SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 1024;

	private const int VIEW_SYSTEM_UI_FLAG_IMMERSIVE = 2048;

	private const int VIEW_SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 4096;

	private static bool DebugLogEnable = false;

	private static Action onStatusBarChanged;

#if UNITY_IOS
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _UIDeviceStatusBar_UpdateOffset();

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _UIDeviceStatusBar_UpdateOffset_Bottom();

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void _UIDeviceStatusBar_UpdateHiddenGpsBarHeight();

    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern void _ShowNativeIndicator();

#endif

	[System.Diagnostics.Conditional("UNITY_IOS")]
	public static void ShowStatusBar()
	{
#if UNITY_IOS
		_ShowNativeIndicator();
#endif
	}

	public static float Offset
	{
		get
		{
#if UNITY_EDITOR || UNITY_ANDROID
            return 0.0f;
#elif UNITY_IOS
			_UIDeviceStatusBar_UpdateOffset();
            return 0.0f;
#else
            return 0.0f;
#endif
		}
	}

    public static float OffsetBottom
    {
        get
        {
#if UNITY_EDITOR
            return 0;
#elif UNITY_IOS
			_UIDeviceStatusBar_UpdateOffset_Bottom();
            return Screen.safeArea.y;
#else
			return Screen.safeArea.y;
#endif
        }
    }

	public static float HiddenGpsBarHeight
	{
		get
		{
#if UNITY_IOS
			_UIDeviceStatusBar_UpdateHiddenGpsBarHeight();
#endif
            return 0.0f;
		}
	}

	public static int GetAndroidStatusBarHeight()
	{
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getResources", new object[0]))
		{
			int resourceId = resources.Call<int>("getIdentifier", new object[]
			{
				"status_bar_height",
				"dimen",
				"android"
			});
			if (resourceId <= 0)
			{
				return 0;
			}
			return resources.Call<int>("getDimensionPixelSize", new object[]
			{
				resourceId
			});
		}
	}

	public static Rect GetAndroidWindowRect()
	{
		Rect result;
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow", new object[0]))
		using (AndroidJavaObject decorView = window.Call<AndroidJavaObject>("getDecorView", new object[0]))
		using (AndroidJavaObject visibleFrame = new AndroidJavaObject("android.graphics.Rect", new object[0]))
		{
			decorView.Call("getWindowVisibleDisplayFrame", new object[]
			{
				visibleFrame
			});
			result = new Rect(visibleFrame.Get<int>("left"), visibleFrame.Get<int>("top"), visibleFrame.Call<int>("width", new object[0]), visibleFrame.Call<int>("height", new object[0]));
		}
		return result;
	}

	public static void ShowAndroidStatusBar(Action onChanged = null)
	{
#if UNITY_ANDROID
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		onStatusBarChanged = onChanged;
		AndroidJNI.AttachCurrentThread();
		AndroidJNI.PushLocalFrame(0);
		try
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				if( DebugLogEnable )
				{
					Debug.Log( "runOnUiThread" );
				}
				activity.Call("runOnUiThread", new object[]{
					new AndroidJavaRunnable(RunOnUiThread)
				});
			}
		}
		catch (Exception ex)
		{
			if( DebugLogEnable )
			{
				Debug.LogError( ex.Message );
			}
		}
		finally
		{
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
#endif
	}

	private static void RunOnUiThread()
	{
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject window = activity.Call<AndroidJavaObject>("getWindow", new object[0]))
		{
			window.Call("clearFlags", new object[]
			{
				WindowManagerLayoutParamsFLAG_FULLSCREEN
			});
			using (AndroidJavaObject decorView = window.Call<AndroidJavaObject>("getDecorView", new object[0]))
			{
				int uiVisibility = decorView.Call<int>("getSystemUiVisibility", new object[0]);
				uiVisibility &= ~VIEW_SYSTEM_UI_FLAG_HIDE_NAVIGATION;
				uiVisibility &= ~VIEW_SYSTEM_UI_FLAG_FULLSCREEN;
				uiVisibility &= ~VIEW_SYSTEM_UI_FLAG_LAYOUT_STABLE;
				uiVisibility &= ~VIEW_SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION;
				uiVisibility &= ~VIEW_SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN;
				uiVisibility &= ~VIEW_SYSTEM_UI_FLAG_IMMERSIVE_STICKY;
				if( DebugLogEnable )
				{
					Debug.Log( "systemUiVisibilityValue:" + uiVisibility );
				}
				if (onStatusBarChanged != null)
				{
					onStatusBarChanged();
				}
				decorView.Call("setSystemUiVisibility", new object[]
				{
					uiVisibility
				});
			}
		}
	}
}
