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
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getResources", new object[0]))
		{
			int val = androidJavaObject2.Call<int>("getIdentifier", new object[]
			{
				"status_bar_height",
				"dimen",
				"android"
			});
			if (val <= 0)
			{
				return 0;
			}
			return androidJavaObject2.Call<int>("getDimensionPixelSize", new object[]
			{
				val
			});
		}
	}

	public static Rect GetAndroidWindowRect()
	{
		Rect result;
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getWindow", new object[0]))
		using (AndroidJavaObject androidJavaObject3 = androidJavaObject2.Call<AndroidJavaObject>("getDecorView", new object[0]))
		using (AndroidJavaObject androidJavaObject4 = new AndroidJavaObject("android.graphics.Rect", new object[0]))
		{
			androidJavaObject3.Call("getWindowVisibleDisplayFrame", new object[]
			{
				androidJavaObject4
			});
			result = new Rect((float)androidJavaObject4.Get<int>("left"), (float)androidJavaObject4.Get<int>("top"), (float)androidJavaObject4.Call<int>("width", new object[0]), (float)androidJavaObject4.Call<int>("height", new object[0]));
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
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				if( DebugLogEnable )
				{
					Debug.Log( "runOnUiThread" );
				}
				androidJavaObject.Call("runOnUiThread", new object[]{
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
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getWindow", new object[0]))
		{
			androidJavaObject2.Call("clearFlags", new object[]
			{
				1024
			});
			using (AndroidJavaObject androidJavaObject3 = androidJavaObject2.Call<AndroidJavaObject>("getDecorView", new object[0]))
			{
				int num = androidJavaObject3.Call<int>("getSystemUiVisibility", new object[0]);
				num &= -3;
				num &= -5;
				num &= -257;
				num &= -513;
				num &= -1025;
				num &= -4097;
				if( DebugLogEnable )
				{
					Debug.Log( "systemUiVisibilityValue:" + num );
				}
				if (onStatusBarChanged != null)
				{
					onStatusBarChanged();
				}
				androidJavaObject3.Call("setSystemUiVisibility", new object[]
				{
					num
				});
			}
		}
	}
}
