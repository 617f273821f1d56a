/*
 * Serializable cache base that stamps its version and format number, serializes itself with
 * Unity's JsonUtility, and passes the JSON to SaveManager to write or delete.
 */
using UnityEngine;

[System.Serializable]
public abstract class JsonCacheModel : IJSONCache
{
	public int version;

	[SerializeField]
	private int ffver;

	public virtual int FileFormatVer => 0;

	public virtual void SaveDisk(string fileName, int ver)
	{
		// Both fields are set before ToJson so the saved JSON carries them.
		version = ver;
		ffver = FileFormatVer;
		string json = ToJson();
		SaveManager.Instance.SaveJsonCache(fileName, json);
	}

	public virtual void DeleteCacheFile(string fileName)
	{
		SaveManager.Instance.DeleteJsonCache(fileName);
	}

	public virtual string ToJson()
	{
		return JsonUtility.ToJson(this);
	}
}
