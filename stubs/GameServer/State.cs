// The game server's stand-in: the state it keeps in memory, seeded from the data files beside it (data/*.json).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// The master tables (master.json), the shared world (world.json: gacha, guild, shop, other players) and the
	/// players, each made from user.json when its device registers.
	/// </summary>
	public class State
	{
		private readonly JObject seedUser;
		private readonly Random random = new Random();
		private int nextUid;

		public State()
		{
			seedUser = Load("user.json");
			Master = Load("master.json");
			World = Load("world.json");
			nextUid = (int)World["firstUid"];
			// Rows of the tables with defaults hold only what differs from them.
			foreach (JProperty table in ((JObject)Master["defaults"]).Properties())
			{
				foreach (JObject row in Master[table.Name].Children<JObject>().ToList())
				{
					JObject full = (JObject)table.Value.DeepClone();
					full.Merge(row);
					row.Replace(full);
				}
			}
		}

		public JObject Master { get; }

		public JObject World { get; }

		public List<Player> Players { get; } = new List<Player>();

		public DateTime Now
		{
			get { return DateTime.Now; }
		}

		/// <summary>
		/// The client's date format (GameUtility.ParseDate): digits only, so that a cache that keeps 12 characters
		/// (CollaboPeriodMasterModel, UserAchievedMisModel) still holds a date to the minute.
		/// </summary>
		public const string DateFormat = "yyyyMMddHHmmss";

		/// <summary>A time in the client's date format.</summary>
		public static string Date(DateTime time)
		{
			return time.ToString(DateFormat, CultureInfo.InvariantCulture);
		}

		public static DateTime Time(string date)
		{
			return DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
		}

		public string NowText
		{
			get { return Date(Now); }
		}

		public Player Register(string duid)
		{
			Player player = new Player(nextUid++, duid, (JObject)seedUser.DeepClone());
			Players.Add(player);
			return player;
		}

		public Player FindDevice(string duid)
		{
			return Players.FirstOrDefault(p => p.Duid == duid);
		}

		public Player FindUser(int uid)
		{
			return Players.FirstOrDefault(p => p.Uid == uid);
		}

		public Player FindSession(int uid, string sid)
		{
			Player player = FindUser(uid);
			return (player != null && player.Sid != null && player.Sid == sid) ? player : null;
		}

		/// <summary>Whether something with a period (beginAt, endAt; empty: no limit) is open now.</summary>
		public bool Open(JToken period)
		{
			string begin = (string)period["beginAt"];
			string end = (string)period["endAt"];
			return (string.IsNullOrEmpty(begin) || Time(begin) <= Now) && (string.IsNullOrEmpty(end) || Now < Time(end));
		}

		/// <summary>A value that is there and not JSON null.</summary>
		public static bool Given(JToken token)
		{
			return token != null && token.Type != JTokenType.Null;
		}

		/// <summary>A fresh token: a session id, a battle hash or a code.</summary>
		public string NewToken()
		{
			byte[] bytes = new byte[16];
			random.NextBytes(bytes);
			return Convert.ToHexStringLower(bytes);
		}

		public int Roll(int max)
		{
			return random.Next(max);
		}

		/// <summary>A row of a master table by its id.</summary>
		public JObject Row(string table, int id)
		{
			return Master[table].Children<JObject>().FirstOrDefault(r => (int)r["id"] == id);
		}

		public JObject Unit(int mid)
		{
			return Row("units", mid);
		}

		/// <summary>A dungeon of any type.</summary>
		public JObject Dungeon(int dungeonId)
		{
			return AllDungeons().FirstOrDefault(d => (int)d["id"] == dungeonId);
		}

		public JObject Floor(int floorId)
		{
			return AllDungeons().SelectMany(d => d["floors"].Children<JObject>()).FirstOrDefault(f => (int)f["id"] == floorId);
		}

		public JObject DungeonOfFloor(int floorId)
		{
			return AllDungeons().FirstOrDefault(d => d["floors"].Children<JObject>().Any(f => (int)f["id"] == floorId));
		}

		/// <summary>The dungeons of every type, type by type.</summary>
		private IEnumerable<JObject> AllDungeons()
		{
			return Master["dungeons"].Children<JProperty>().SelectMany(p => p.Value.Children<JObject>());
		}

		private static JObject Load(string name)
		{
			using (Stream stream = typeof(State).Assembly.GetManifestResourceStream(name))
			using (StreamReader reader = new StreamReader(stream))
			{
				return JObject.Parse(reader.ReadToEnd());
			}
		}
	}

	/// <summary>One player: the user in the shape getUserData answers (LoadUserModel), and what else the server holds.</summary>
	public class Player
	{
		public Player(int uid, string duid, JObject seed)
		{
			Uid = uid;
			Duid = duid;
			Own = seed;
			User = (JObject)seed["user"];
			NextMuid = User["units"].Max(u => (int)u["muid"]) + 1;
		}

		public int Uid { get; }

		public string Duid { get; set; }

		public string Sid { get; set; }

		/// <summary>The tutorial state login tells the client (GameUtility.TutorialStateNew); None for a new user.</summary>
		public int Tutorial { get; set; } = Code.TutorialNone;

		/// <summary>True once setUserInfo has set the name and attribute.</summary>
		public bool InfoSet { get; set; }

		public JObject User { get; }

		/// <summary>What the server holds beside the user: the guild user, mails, titles, emblems, achievements, histories.</summary>
		public JObject Own { get; }

		public int NextMuid { get; set; }

		public List<string> ErrorLogs { get; } = new List<string>();

		/// <summary>The code getMdCode issued for a device move, the data it carries, and the hash certifyMdCode gave for it.</summary>
		public string MoveCode { get; set; }

		public string MoveData { get; set; }

		public string MoveHash { get; set; }

		/// <summary>Timed expeditions: seq, hour, muid, hash, beginAt, endAt.</summary>
		public List<JObject> Explores { get; } = new List<JObject>();

		/// <summary>Trade items exchanged: "eid/iid" to count.</summary>
		public Dictionary<string, int> Exchanged { get; } = new Dictionary<string, int>();

		/// <summary>Dungeons released by trade.</summary>
		public List<JObject> Released { get; } = new List<JObject>();

		/// <summary>The multiplayer state: lobby, room, map point and battle hash.</summary>
		public JObject Mp { get; } = new JObject();

		public long Coin
		{
			get { return (long)User["coin"]; }
			set { User["coin"] = value; }
		}

		public int Stone
		{
			get { return (int)User["mstone"]; }
			set { User["mstone"] = value; }
		}

		public JArray Units
		{
			get { return (JArray)User["units"]; }
		}

		public JObject OwnUnit(int muid)
		{
			return Units.Children<JObject>().FirstOrDefault(u => (int)u["muid"] == muid);
		}

		/// <summary>The leader of the deck (the first unit of bDeck), or null.</summary>
		public JObject Leader
		{
			get { return OwnUnit((int)(User["bDeck"].FirstOrDefault() ?? 0)); }
		}

		/// <summary>Fails with the code unless the hash is the one the server issued for this kind of battle (dHash, bHash, ...).</summary>
		public void CheckHash(string kind, string hash, int code)
		{
			if (string.IsNullOrEmpty(hash) || hash != (string)User[kind])
			{
				throw new Fail(code);
			}
		}

		/// <summary>The battle of this kind is over: its hash is no longer good.</summary>
		public void EndHash(string kind)
		{
			User[kind] = "";
		}

		/// <summary>A new unit of the given master id, added to the box and the book.</summary>
		public JObject AddUnit(int mid, int lv = 1, int slv = 1)
		{
			JObject unit = new JObject
			{
				["mid"] = mid, ["muid"] = NextMuid++, ["monExp"] = 0, ["monLv"] = lv, ["monSlv"] = slv,
				["sub1Attr"] = 0, ["sub2Attr"] = 0, ["attrExps"] = new JArray(0, 0, 0, 0, 0),
				["badges"] = new JArray(), ["equipBadges"] = new JArray(), ["extSlot"] = 0,
			};
			Units.Add(unit);
			JArray books = (JArray)User["books"];
			JObject book = books.Children<JObject>().FirstOrDefault(b => (int)b["mid"] == mid);
			if (book == null)
			{
				books.Add(new JObject { ["mid"] = mid, ["status"] = Code.BookGot });
			}
			else
			{
				book["status"] = Code.BookGot;
			}
			return unit;
		}
	}
}
