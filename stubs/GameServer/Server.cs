// The game server's stand-in: the HTTP listener on 127.0.0.1 and the one dispatcher that answers each API name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// Answers the client's calls in the layout its WWWManager uses: <c>POST {base}{api}</c> with a urlencoded form,
	/// <c>GET {base}{api}/{cv}/{uid}/{sid}/...</c> for path operations, plus <c>{base}banner</c>, <c>{base}ralnebex</c>,
	/// the asset bundle files under <c>{base}res/</c> and the game's web pages under <c>{base}pages/</c>.
	/// </summary>
	public class Server
	{
		/// <summary>Calls made before a session exists: they name the device (duid) or the user and a code instead.</summary>
		private static readonly HashSet<string> PreSession = new HashSet<string>
		{
			"register", "login", "getReturnTitleVersion", "setUserInfo", "moveDevice", "certifyMdCode",
		};

		/// <summary>The span of an answer's JSON that the checksum covers: from the first "[{" to the last "}]".</summary>
		private static readonly Regex ChecksumSpan = new Regex("\\[{.*}\\]", RegexOptions.IgnoreCase);

		private readonly Dictionary<string, Func<Call, object>> apis = new Dictionary<string, Func<Call, object>>();
		private HttpListener listener;

		public Server()
		{
			State = new State();
			Account.Add(apis);
			Masters.Add(apis);
			Units.Add(apis);
			Dungeons.Add(apis);
			Shop.Add(apis);
			Guilds.Add(apis);
			Multi.Add(apis);
		}

		public State State { get; }

		public int Port { get; private set; }

		public string BaseUrl
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		/// <summary>Starts listening on 127.0.0.1 at the given port; 0 takes a free one.</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			Thread thread = new Thread(Listen);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			if (listener != null)
			{
				listener.Close();
				listener = null;
			}
		}

		private void Listen()
		{
			HttpListener own = listener;
			while (own.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = own.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		private void Serve(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string body = "";
			if (context.Request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
			}
			byte[] answer;
			string type;
			try
			{
				lock (State)
				{
					answer = Answer(path, ParseForm(body), out type);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + path + ": " + e);
				answer = Encoding.UTF8.GetBytes(Envelope(Code.SystemErr, null, null));
				type = "application/json";
			}
			try
			{
				context.Response.ContentType = type;
				context.Response.ContentLength64 = answer.Length;
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// The client went away.
			}
		}

		/// <summary>The answer to one request: path without the leading slash, and its form (empty for GET).</summary>
		public byte[] Answer(string path, Dictionary<string, string> form, out string type)
		{
			type = "application/json";
			if (path == "banner")
			{
				// A bare array with its quotes escaped, as the title reads it.
				JArray banners = (JArray)State.World["banners"].DeepClone();
				foreach (JToken banner in banners)
				{
					banner["img"] = BaseUrl + (string)banner["img"];
				}
				return Encoding.UTF8.GetBytes(banners.ToString(Formatting.None).Replace("\"", "\\\""));
			}
			if (path == "ralnebex")
			{
				type = "text/plain";
				return Encoding.UTF8.GetBytes(((int)State.World["ralnebex"]).ToString());
			}
			if (path.StartsWith("res/"))
			{
				// Asset bundles and banner images: empty placeholders.
				type = "application/octet-stream";
				return new byte[0];
			}
			if (path.StartsWith("pages/"))
			{
				// The game's web pages (help, rules, policy, credit, ...) as the start points them here: a plain page naming each.
				type = "text/html";
				string page = WebUtility.HtmlEncode(Uri.UnescapeDataString(path.Substring("pages/".Length)));
				return Encoding.UTF8.GetBytes("<!DOCTYPE html><title>" + page + "</title><p>" + page + "</p>");
			}

			string[] parts = path.Split('/');
			string api = parts[0];
			Call call = new Call(State, api, form);
			int code = Code.Normal;
			object vals = null;
			try
			{
				Func<Call, object> handler;
				if (!apis.TryGetValue(api, out handler))
				{
					throw new Fail(Code.RootSelectErr);
				}
				if (parts.Length > 1)
				{
					// A path operation: {cv}/{uid}/{sid} first, then its own segments.
					if (parts.Length < 4)
					{
						throw call.Missing();
					}
					form["cv"] = Uri.UnescapeDataString(parts[1]);
					form["uid"] = Uri.UnescapeDataString(parts[2]);
					form["sid"] = Uri.UnescapeDataString(parts[3]);
					call.Path = Array.ConvertAll(parts[4..], Uri.UnescapeDataString);
				}
				if (!PreSession.Contains(api))
				{
					call.Player = State.FindSession(call.Int("uid"), call.Str("sid"));
					if (call.Player == null)
					{
						throw new Fail(Code.SessionTimeOut);
					}
				}
				vals = handler(call);
			}
			catch (Fail fail)
			{
				code = fail.Code;
				vals = null;
			}
			return Encoding.UTF8.GetBytes(Envelope(code, vals, call.Cc));
		}

		/// <summary>
		/// The answer JSON: code, the checksum c of the span from the first "[{" to the last "}]" (the span the client
		/// checks), the freeze dates, rt, cc where register sends it, and vals when the call has any.
		/// </summary>
		private string Envelope(int code, object vals, int? cc)
		{
			string json = vals == null ? "" : (vals as JToken ?? JToken.FromObject(vals)).ToString(Formatting.None);
			string span = ChecksumSpan.Match(json).Value;
			StringBuilder sb = new StringBuilder(json.Length + 128);
			sb.Append("{\"code\":").Append(code);
			sb.Append(",\"c\":\"").Append(Checksum(span)).Append('"');
			sb.Append(",\"frozeAt\":\"\",\"unfreezedAt\":\"\"");
			sb.Append(",\"rt\":").Append((int)State.World["rt"]);
			if (cc.HasValue)
			{
				sb.Append(",\"cc\":").Append(cc.Value);
			}
			if (vals != null)
			{
				sb.Append(",\"vals\":").Append(json);
			}
			return sb.Append('}').ToString();
		}

		/// <summary>The response checksum, computed as WWWOperation.ValidCsum checks it.</summary>
		public static string Checksum(string span)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(span)));
		}

		private static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}
	}

	/// <summary>One call: its API name, form fields (path operations put cv/uid/sid there too), path segments and player.</summary>
	public class Call
	{
		public Call(State state, string api, Dictionary<string, string> form)
		{
			State = state;
			Api = api;
			Form = form;
			Path = new string[0];
		}

		public State State { get; }

		public string Api { get; }

		public Dictionary<string, string> Form { get; }

		/// <summary>The path segments after {cv}/{uid}/{sid}.</summary>
		public string[] Path { get; set; }

		public Player Player { get; set; }

		/// <summary>The clear-cache version register sends beside vals.</summary>
		public int? Cc { get; set; }

		/// <summary>The error for a missing or unreadable parameter, in the family the calling operation handles.</summary>
		public Fail Missing()
		{
			return new Fail(Api.StartsWith("mp") ? Code.MpRequestParamError : Code.RequestParamErr);
		}

		public bool Has(string name)
		{
			return Form.ContainsKey(name);
		}

		public string Str(string name)
		{
			string value;
			if (!Form.TryGetValue(name, out value))
			{
				throw Missing();
			}
			return value;
		}

		public long Long(string name)
		{
			long value;
			if (!long.TryParse(Str(name), out value))
			{
				throw Missing();
			}
			return value;
		}

		public int Int(string name)
		{
			return (int)Long(name);
		}

		/// <summary>A list sent as "[1,2,3]".</summary>
		public List<int> Ints(string name)
		{
			return ParseInts(Str(name));
		}

		/// <summary>A parameter sent as JSON, read by parse (JArray.Parse, JObject.Parse); unreadable JSON is a missing parameter.</summary>
		public T Json<T>(string name, Func<string, T> parse)
		{
			try
			{
				return parse(Str(name));
			}
			catch (JsonException)
			{
				throw Missing();
			}
		}

		public string Seg(int index)
		{
			if (index >= Path.Length)
			{
				throw Missing();
			}
			return Path[index];
		}

		public int SegInt(int index)
		{
			int value;
			if (!int.TryParse(Seg(index), out value))
			{
				throw Missing();
			}
			return value;
		}

		public List<int> ParseInts(string text)
		{
			List<int> list = new List<int>();
			foreach (string item in text.Trim('[', ']', ' ').Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				int value;
				if (!int.TryParse(item.Trim(), out value))
				{
					throw Missing();
				}
				list.Add(value);
			}
			return list;
		}
	}

	/// <summary>An answer with an error code instead of vals.</summary>
	public class Fail : Exception
	{
		public Fail(int code)
		{
			Code = code;
		}

		public int Code { get; }
	}
}
