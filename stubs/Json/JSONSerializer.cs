// Stands in for JSONSerializer of the "JSON Serializer" Unity asset: the work is done by Newtonsoft.Json with Unity's field rules.
using Newtonsoft.Json;

public static class JSONSerializer
{
	/// <summary>Reads json into a new T. The flag that some callers pass does not change how the fields are read.</summary>
	public static T Deserialize<T>(string json, bool flag = false)
	{
		return JsonConvert.DeserializeObject<T>(json, UnityFieldContractResolver.Settings);
	}

	public static string Serialize(object obj)
	{
		return JsonConvert.SerializeObject(obj, UnityFieldContractResolver.Settings);
	}
}
