/*
 * Forwards calls to a static Android Java plugin class, created lazily together with the current
 * Unity player activity. Every member runs CreatePluginClass first and returns false, zero or an
 * empty string while the class is null.
 */
using UnityEngine;

public static class AIDManager
{
	private static AndroidJavaClass pluginClass;

	private static AndroidJavaObject playerActivityContext = null;

	public static bool Ready
	{
		get
		{
			CreatePluginClass();
			if (pluginClass != null)
			{
				return pluginClass.CallStatic<bool>("Ready", new object[0]);
			}
			return false;
		}
	}

	public static void Start()
	{
		CreatePluginClass();
		if (pluginClass != null)
		{
			// The activity context was captured by the first CreatePluginClass call, together with
			// pluginClass.
			pluginClass.CallStatic("CreateAAID", playerActivityContext);
		}
	}

	public static int EnableLimit
	{
		get
		{
			int limit = 0;
			CreatePluginClass();
			if (pluginClass != null)
			{
				limit = pluginClass.CallStatic<int>("EnableLimit");
			}
			return limit;
		}
	}

	public static string AID
	{
		get
		{
			string aaid = null;
			CreatePluginClass();
			if (pluginClass != null)
			{
				aaid = pluginClass.CallStatic<string>("GetAAID");
			}
			// Null and empty results both become string.Empty, so callers never get null.
			return string.IsNullOrEmpty(aaid) ? string.Empty : aaid;
		}
	}

	private static void CreatePluginClass()
	{
		// Creation happens once; later calls reuse the cached class and activity.
		if (pluginClass == null)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			playerActivityContext = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			pluginClass = new AndroidJavaClass("jp.zenvitia.aaid.AAIDManager");
		}
	}
}
