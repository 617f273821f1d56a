// Stands in for the JSON form of CodeStage Anti-Cheat Toolkit's obscured types: each is written and read as its plain number or bool.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Writes each obscured struct as a plain JSON number or bool, reading it back likewise; null
	/// reads as the existing value or default.
	/// </summary>
	internal sealed class ObscuredJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong) || objectType == typeof(ObscuredBool);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is ObscuredInt i)
			{
				writer.WriteValue((int)i);
			}
			else if (value is ObscuredLong l)
			{
				writer.WriteValue((long)l);
			}
			else
			{
				writer.WriteValue((bool)(ObscuredBool)value);
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			object raw = reader.Value;
			if (raw == null)
			{
				return existingValue ?? Activator.CreateInstance(objectType);
			}
			if (objectType == typeof(ObscuredInt))
			{
				return (ObscuredInt)Convert.ToInt32(raw, CultureInfo.InvariantCulture);
			}
			if (objectType == typeof(ObscuredLong))
			{
				return (ObscuredLong)Convert.ToInt64(raw, CultureInfo.InvariantCulture);
			}
			return (ObscuredBool)(raw is string s ? bool.Parse(s) : Convert.ToBoolean(raw, CultureInfo.InvariantCulture));
		}
	}
}
