// Stands in for MiniJSON (the public-domain Unity JSON script): Json.Serialize through Newtonsoft.Json.
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
