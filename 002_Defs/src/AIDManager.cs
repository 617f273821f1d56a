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
			// playerActivityContext is only set inside CreatePluginClass, so that call must come
			// first or a null activity is passed.
			pluginClass.CallStatic("CreateAAID", playerActivityContext);
		}
	}

	public static int EnableLimit
	{
		get
		{
			int num = 0;
			CreatePluginClass();
			if (pluginClass != null)
			{
				num = pluginClass.CallStatic<int>("EnableLimit");
			}
			return num;
		}
	}

	public static string AID
	{
		get
		{
			string text = null;
			CreatePluginClass();
			if (pluginClass != null)
			{
				text = pluginClass.CallStatic<string>("GetAAID");
			}
			// Callers always get an empty string, never null, when there is no identifier.
			return string.IsNullOrEmpty(text) ? string.Empty : text;
		}
	}

	private static void CreatePluginClass()
	{
		// Runs once; the activity is captured here and never refreshed afterwards.
		if (pluginClass == null)
		{
			AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			playerActivityContext = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
			pluginClass = new AndroidJavaClass("jp.zenvitia.aaid.AAIDManager");
		}
	}
}
