/*
 * Base for session web operations that supplies a device identifier. GetUUID caches the value in a
 * static field shared by every instance, so it is computed at most once per run unless empty. On
 * Android and iPhone the value is loaded through SaveManager, or created and saved if absent;
 * other platforms take WWWManager's EditorUUID.
 */
using UnityEngine;
using UnityEngine.Networking;


public abstract class WWWSessionOperation : WWWOperation
{
	private static string uuid;
	static readonly string TAG = "WWWSessionOperation";

	protected WWWSessionOperation(): base()
	{
	}

	protected string GetUUID()
	{
		// An empty result is not cached, so the lookup runs again on the next call.
		if (string.IsNullOrEmpty (uuid)) {
			uuid = GetUUIDExec ();
		}
		return uuid;
	}

	private string GetUUIDExec()
	{
		if (Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer) {
			string uuid = SaveManager.Instance.LoadUUID ();
			if (string.IsNullOrEmpty (uuid)) {
				uuid = CreateUUID ();
				SaveManager.Instance.SaveUUID (uuid);
				return uuid;
			} else {
				return uuid;
			}
		} else {
			return CreateUUID ();	
		}
	}

	private string CreateUUID()
	{		
		string id = BriterenUUID.CreateNewUUID ();
		GameUtility.Assert (false == string.IsNullOrEmpty (id), TAG, "CreateUUID Error!!");
		// Device identifiers are the MD5 of a fresh UUID, prefixed with "a" on Android or "i" on
		// iPhone.
		if (Application.platform == RuntimePlatform.Android) {
			return "a" + GameUtility.MD5(id);
		} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			return "i" + GameUtility.MD5(id);
		} else {			
			return WWWManager.Instance.EditorUUID;
		}
	}
}
