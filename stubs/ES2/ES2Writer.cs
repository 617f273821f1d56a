// Stands in for ES2Writer of Easy Save 2: collects tagged values for one file and writes them in on Save, keeping the file's other tags.
using Newtonsoft.Json.Linq;

public class ES2Writer
{
	private readonly string file;

	private readonly ES2Settings settings;

	private JObject pending = new JObject();

	private ES2Writer(string file, ES2Settings settings)
	{
		this.file = file;
		this.settings = settings;
	}

	public static ES2Writer Create(string path, ES2Settings settings)
	{
		settings = ES2Store.Default(settings);
		return new ES2Writer(ES2Store.Split(path, out string _), settings);
	}

	public void Write<T>(T data, string tag)
	{
		pending[tag] = ES2Store.Entry(data, settings);
	}

	public void Save()
	{
		JObject tags = ES2Store.Read(file, settings) ?? new JObject();
		foreach (var tag in pending)
		{
			tags[tag.Key] = tag.Value.DeepClone();
		}
		ES2Store.Write(file, tags, settings);
		pending = new JObject();
	}

	public void Dispose()
	{
		pending = new JObject();
	}
}
