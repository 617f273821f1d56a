// Stands in for the field rules of Unity's serializer, shared by the JSON stand-in JSONSerializer and Easy Save 2.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// Public instance fields and non-public ones marked [SerializeField] take part, except readonly and
/// [NonSerialized] ones; properties do not. A field the text lacks keeps its default.
/// </summary>
internal sealed class UnityFieldContractResolver : DefaultContractResolver
{
	public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
	{
		ContractResolver = new UnityFieldContractResolver(),
		NullValueHandling = NullValueHandling.Ignore,
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
	};

	protected override List<MemberInfo> GetSerializableMembers(Type objectType)
	{
		var members = new List<MemberInfo>();
		var names = new HashSet<string>();
		for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsInitOnly || field.IsNotSerialized || !names.Add(field.Name))
				{
					continue;
				}
				if (field.IsPublic || field.IsDefined(typeof(UnityEngine.SerializeField), false))
				{
					members.Add(field);
				}
			}
		}
		return members;
	}

	protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
	{
		JsonProperty property = base.CreateProperty(member, memberSerialization);
		property.Readable = true;
		property.Writable = true;
		return property;
	}
}
