// Stands in for JSONOutStream of the "JSON Serializer" Unity asset: writes a JSON object step by step through Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// List(tag) opens an array under tag, Start() an object in it, Content(tag, value) adds a field, End() closes
/// the latest one opened; Serialize() gives the text of the whole object.
/// </summary>
public class JSONOutStream
{
	private readonly JObject root = new JObject();

	private readonly Stack<JContainer> open = new Stack<JContainer>();

	public JSONOutStream()
	{
		open.Push(root);
	}

	public JSONOutStream List(string tag)
	{
		var list = new JArray();
		Add(tag, list);
		open.Push(list);
		return this;
	}

	public JSONOutStream Start()
	{
		var obj = new JObject();
		Add(null, obj);
		open.Push(obj);
		return this;
	}

	public JSONOutStream Content(string tag, int value)
	{
		Add(tag, new JValue(value));
		return this;
	}

	public JSONOutStream Content(string tag, string value)
	{
		Add(tag, new JValue(value));
		return this;
	}

	public JSONOutStream End()
	{
		open.Pop();
		return this;
	}

	public string Serialize()
	{
		return root.ToString(Formatting.None);
	}

	private void Add(string tag, JToken token)
	{
		JContainer current = open.Peek();
		if (current is JObject obj)
		{
			obj[tag] = token;
		}
		else
		{
			current.Add(token);
		}
	}
}
