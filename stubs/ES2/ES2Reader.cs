// Stands in for ES2Reader of Easy Save 2: reads the tagged values of one file.
using System.IO;
using Newtonsoft.Json.Linq;

public class ES2Reader
{
	private readonly ES2Settings settings;

	private JObject tags;

	private ES2Reader(JObject tags, ES2Settings settings)
	{
		this.tags = tags;
		this.settings = settings;
	}

	/// <summary>Throws FileNotFoundException when there is no such file.</summary>
	public static ES2Reader Create(string path, ES2Settings settings)
	{
		settings = ES2Store.Default(settings);
		string file = ES2Store.Split(path, out string _);
		JObject tags = ES2Store.Read(file, settings);
		if (tags == null)
		{
			throw new FileNotFoundException("Easy Save: no file " + file, file);
		}
		return new ES2Reader(tags, settings);
	}

	public bool TagExists(string tag)
	{
		return tags.ContainsKey(tag);
	}

	public T Read<T>(string tag)
	{
		return ES2Store.Value<T>(tags, tag, settings);
	}

	public T[] ReadArray<T>(string tag)
	{
		return ES2Store.Value<T[]>(tags, tag, settings);
	}

	public void Dispose()
	{
		tags = null;
	}
}
