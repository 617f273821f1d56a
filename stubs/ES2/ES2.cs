// Stands in for ES2 of Easy Save 2: saves, loads, checks and deletes tagged values ("file?tag=x") through ES2Store.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public static class ES2
{
	public static void Save<T>(T data, string identifier, ES2Settings settings = null)
	{
		settings = ES2Store.Default(settings);
		string file = ES2Store.Split(identifier, out string tag);
		// A path without a tag is a file of one value: it is written anew.
		JObject tags = (tag.Length == 0 ? null : ES2Store.Read(file, settings)) ?? new JObject();
		tags[tag] = ES2Store.Entry(data, settings);
		ES2Store.Write(file, tags, settings);
	}

	public static bool Exists(string identifier, ES2Settings settings = null)
	{
		settings = ES2Store.Default(settings);
		string file = ES2Store.Split(identifier, out string tag);
		if (tag.Length == 0)
		{
			return ES2Store.FileExists(file, settings);
		}
		JObject tags = ES2Store.Read(file, settings);
		return tags != null && tags.ContainsKey(tag);
	}

	/// <summary>Deletes the tag named in the path, or the whole file when no tag is named.</summary>
	public static void Delete(string identifier, ES2Settings settings = null)
	{
		settings = ES2Store.Default(settings);
		string file = ES2Store.Split(identifier, out string tag);
		if (tag.Length == 0)
		{
			ES2Store.DeleteFile(file, settings);
			return;
		}
		JObject tags = ES2Store.Read(file, settings);
		if (tags != null && tags.Remove(tag))
		{
			ES2Store.Write(file, tags, settings);
		}
	}

	public static T Load<T>(string identifier, ES2Settings settings = null)
	{
		settings = ES2Store.Default(settings);
		string file = ES2Store.Split(identifier, out string tag);
		return ES2Store.Value<T>(ES2Store.Read(file, settings), tag, settings);
	}

	public static T[] LoadArray<T>(string identifier, ES2Settings settings = null)
	{
		return Load<T[]>(identifier, settings);
	}

	public static T[,] Load2DArray<T>(string identifier, ES2Settings settings = null)
	{
		return Load<T[,]>(identifier, settings);
	}

	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier, ES2Settings settings = null)
	{
		return Load<Dictionary<TKey, TValue>>(identifier, settings);
	}

	public static List<T> LoadList<T>(string identifier, ES2Settings settings = null)
	{
		return Load<List<T>>(identifier, settings);
	}

	public static HashSet<T> LoadHashSet<T>(string identifier, ES2Settings settings = null)
	{
		return Load<HashSet<T>>(identifier, settings);
	}
}
