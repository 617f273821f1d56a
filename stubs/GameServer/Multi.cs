// The game server's stand-in: co-op multiplayer (lobby, rooms, the event map, map dungeons and the fortress), polled over HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Multi
	{
		// MpPlayStat: Disconnected, Default, Waiting, InRoom, Kicked.
		private const int StatDefault = 1;
		private const int StatWaiting = 2;
		private const int StatInRoom = 3;

		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["mpLobbyGet"] = c => Event(c)["lobbies"];
			apis["mpLobbyIn"] = LobbyIn;
			apis["mpLobbyOut"] = c => { Event(c); c.Player.Mp["lobby"] = null; c.Player.Mp["stat"] = StatDefault; return null; };
			apis["mpLobbyStatus"] = c => new { status = 0, waitings = Waitings(c, (int?)c.Player.Mp["lobby"] ?? -1), room_id = 0 };
			apis["mpRoomCreate"] = RoomCreate;
			apis["mpRoomSearch"] = RoomSearch;
			apis["mpRoomIn"] = RoomIn;
			apis["mpRoomOut"] = c => { Leave(c, c.Player, Room(c)); return null; };
			apis["mpRoomStatus"] = c => RoomStatus(c, Room(c));
			apis["mpRoomStatusChange"] = c => { JObject room = Room(c); room["deny_joining"] = c.Int("mode"); return RoomStatus(c, room); };
			apis["mpRoomMemberGet"] = MemberGet;
			apis["mpRoomMemberKick"] = Kick;
			apis["mpStatus"] = Status;
			apis["mpMapStatus"] = MapStatus;
			apis["mpBattleStatus"] = BattleStatus;
			apis["mpYellSet"] = c => { Event(c); c.Player.Mp["yell"] = c.Int("yell_id"); return null; };
			apis["mpTreasureOpen"] = TreasureOpen;
			apis["mpRecoverData"] = c => { Event(c); return null; };
			apis["mpDungeonBreak"] = DungeonBreak;
			apis["mpDungeonRestart"] = c => Restart(c, "mpDHash");
			apis["mpDungeonFinish"] = c => Finish(c, "mpDHash");
			apis["mpDungeonQuit"] = Quit;
			apis["mpDungeonContinue"] = Continue;
			apis["mpFortressBreak"] = FortressBreak;
			apis["mpFortressRestart"] = c => Restart(c, "mpFHash");
			apis["mpFortressFinish"] = c => Finish(c, "mpFHash");
			apis["mpFortressHpDamageGet"] = c => { Hashed(c, "mpFHash"); return new { hp_damage = Fortress(c)["damage"] }; };
		}

		/// <summary>The event the call names (event_id), when it is being held.</summary>
		private static JObject Event(Call c)
		{
			int id = c.Int("event_id");
			JObject held = c.State.Master["mpEvents"].Children<JObject>().FirstOrDefault(e => (int)e["id"] == id && c.State.Open(e));
			if (held == null)
			{
				throw new Fail(Code.MpEventNotBeingHeld);
			}
			return (JObject)c.State.World["mp"];
		}

		private static int Waitings(Call c, int lobby)
		{
			return c.State.Players.Count(p => (int?)p.Mp["lobby"] == lobby);
		}

		private static object LobbyIn(Call c)
		{
			int type = c.Int("type");
			if (!Event(c)["lobbies"].Any(l => (int)l["type"] == type))
			{
				throw c.Missing();
			}
			c.Player.Mp["lobby"] = type;
			c.Player.Mp["stat"] = StatWaiting;
			return new { waitings = Waitings(c, type) };
		}

		private static JObject Rooms(Call c)
		{
			return (JObject)c.State.World["mp"]["rooms"];
		}

		/// <summary>The room the player is in.</summary>
		private static JObject Room(Call c)
		{
			Event(c);
			string code = (string)c.Player.Mp["room"];
			JObject room = code == null ? null : (JObject)Rooms(c)[code];
			if (room == null)
			{
				throw new Fail(Code.MpMatchingStatusIsNotJoinedRoom);
			}
			return room;
		}

		/// <summary>A room made by its creator, whom the others join by its code (create_type 1; 0 would be auto-matching).</summary>
		private static object RoomCreate(Call c)
		{
			Event(c);
			c.Int("netmode");
			string code = c.State.NewToken().Substring(0, 6);
			Rooms(c)[code] = new JObject
			{
				["created_by"] = c.Player.Uid, ["code"] = code, ["points"] = 0, ["deny_joining"] = 0, ["createdAt"] = c.State.NowText,
				["create_type"] = 1, ["members"] = new JArray(), ["treasures"] = new JArray(),
			};
			Join(c, code);
			return new { code };
		}

		private static JObject Found(Call c)
		{
			Event(c);
			JObject room = (JObject)Rooms(c)[c.Str("room_code")];
			if (room == null)
			{
				throw new Fail(Code.MpRoomNotFound);
			}
			return room;
		}

		private static object RoomSearch(Call c)
		{
			JObject room = Found(c);
			return new
			{
				room = new { createdAt = room["createdAt"], create_type = room["create_type"] },
				members = Members(c, room).Select(m => new { uid = m["uid"], name = m["name"], lv = m["lv"], attr = m["attr"], master = (int)m["uid"] == (int)room["created_by"] ? 1 : 0, lMid = m["lMid"] }),
				complete = 0,
			};
		}

		private static object RoomIn(Call c)
		{
			JObject room = Found(c);
			c.Int("netmode");
			if ((int)room["deny_joining"] != 0)
			{
				throw new Fail(Code.MpRoomStatusDenyingJoining);
			}
			if (room["members"].Count() >= (int)c.State.World["mp"]["roomMax"])
			{
				throw new Fail(Code.MpRoomMemberMaxSize);
			}
			Join(c, (string)room["code"]);
			return new { limit_type = 0, limit_number = 0 };
		}

		private static void Join(Call c, string code)
		{
			((JArray)Rooms(c)[code]["members"]).Add(c.Player.Uid);
			c.Player.Mp["room"] = code;
			c.Player.Mp["stat"] = StatInRoom;
			c.Player.Mp["lobby"] = null;
		}

		private static void Leave(Call c, Player player, JObject room)
		{
			room["members"].First(u => (int)u == player.Uid).Remove();
			player.Mp["room"] = null;
			player.Mp["stat"] = StatDefault;
			if (!room["members"].Any())
			{
				room.Parent.Remove();
			}
		}

		/// <summary>A member as the room answers show it: the player and the leader of their deck.</summary>
		private static JObject Member(Player player)
		{
			JObject user = player.User;
			JToken leader = player.Leader;
			return new JObject
			{
				["uid"] = player.Uid, ["name"] = user["name"], ["lv"] = user["lv"], ["attr"] = user["attr"],
				["lMid"] = leader?["mid"] ?? 0, ["lMonLv"] = leader?["monLv"] ?? 0, ["lMonSlv"] = leader?["monSlv"] ?? 0,
				["sub1Mid"] = 0, ["sub1Lv"] = 0, ["sub1Slv"] = 0, ["sub2Mid"] = 0, ["sub2Lv"] = 0, ["sub2Slv"] = 0, ["sub3Mid"] = 0, ["sub3Lv"] = 0, ["sub3Slv"] = 0,
				["vCogs"] = user["vCogs"], ["vEmbs"] = user["vEmbs"], ["complete"] = 0, ["yell"] = player.Mp["yell"] ?? 0, ["cp"] = player.Mp["point"] ?? 0,
			};
		}

		private static IEnumerable<JObject> Members(Call c, JObject room)
		{
			return room["members"].Select(u => Member(c.State.FindUser((int)u)));
		}

		/// <summary>The room as its answers show it: a copy without its members and treasures.</summary>
		private static JObject Info(JObject room)
		{
			JObject info = (JObject)room.DeepClone();
			info.Remove("members");
			info.Remove("treasures");
			return info;
		}

		private static object RoomStatus(Call c, JObject room)
		{
			return new { room = Info(room), members = new JArray(Members(c, room)), treasures = room["treasures"] };
		}

		private static object MemberGet(Call c)
		{
			JObject room = Room(c);
			List<int> ids = c.Ints("ids");
			return new { room = Info(room), members = new JArray(Members(c, room).Where(m => ids.Contains((int)m["uid"]))) };
		}

		/// <summary>The room's creator may send a member out.</summary>
		private static object Kick(Call c)
		{
			JObject room = Room(c);
			int target = c.Int("target");
			Player player = c.State.FindUser(target);
			if ((int)room["created_by"] != c.Player.Uid || player == null || !room["members"].Any(u => (int)u == target) || player == c.Player)
			{
				throw new Fail(Code.MpRoomMemberNotFound);
			}
			Leave(c, player, room);
			player.Mp["stat"] = 4;
			return null;
		}

		private static object Status(Call c)
		{
			Event(c);
			return new
			{
				event_id = c.Int("event_id"), status = (int?)c.Player.Mp["stat"] ?? StatDefault, complete = 0, point = (int?)c.Player.Mp["point"] ?? 0,
				messages = new JArray(), lbyname = "",
			};
		}

		/// <summary>The player's place on the event map; answers the room's members and the map's paths.</summary>
		private static object MapStatus(Call c)
		{
			JObject room = Room(c);
			int path = c.Int("map_path_id");
			c.Int("netmode");
			c.Str("messages");
			c.Str("stamp");
			c.Str("tickers");
			c.Player.Mp["path"] = path;
			JObject map = c.State.Master["mpMaps"].Children<JObject>().First(m => (int)m["event_id"] == c.Int("event_id"));
			JArray paths = new JArray(map["map_path"].Select(p => new JObject
			{
				["map_path_id"] = p["id"], ["messages"] = new JArray(), ["progress"] = 0, ["name"] = "", ["succeeded"] = 0, ["failed"] = 0,
				["is_challenging"] = 0, ["unlocked"] = 1, ["unlocked_by"] = 0, ["unlocked_at"] = "", ["statusFlag"] = 0,
			}));
			return new { tickers = new JArray(), members = RtMembers(c, room), points = room["points"], paths };
		}

		private static JArray RtMembers(Call c, JObject room)
		{
			return new JArray(room["members"].Select(u => c.State.FindUser((int)u)).Select(p => new JObject
			{
				["uid"] = p.Uid, ["name"] = p.User["name"], ["pcol_id"] = 0, ["map_path_id"] = p.Mp["path"] ?? 0, ["netmode"] = 1,
				["stamp"] = new JObject { ["id"] = 0, ["time"] = "" }, ["updatedat"] = c.State.NowText, ["battle_time"] = "",
				["yell"] = new JObject { ["id"] = p.Mp["yell"] ?? 0, ["map_path_id"] = p.Mp["path"] ?? 0, ["time"] = "" },
				["area"] = p.Mp["area"] ?? 0, ["hp_per"] = p.Mp["hp"] ?? 100,
			}));
		}

		private static object BattleStatus(Call c)
		{
			JObject room = Room(c);
			c.Str("stamp");
			c.Str("tickers");
			c.Player.Mp["hp"] = c.Int("hp_per");
			c.Player.Mp["area"] = c.Int("area");
			return new { tickers = new JArray(), members = RtMembers(c, room), battlers = new JArray() };
		}

		/// <summary>A treasure of the map opens once a room.</summary>
		private static object TreasureOpen(Call c)
		{
			JObject room = Room(c);
			int path = c.Int("map_path_id");
			JArray opened = (JArray)room["treasures"];
			if (opened.Any(t => (int)t == path))
			{
				throw new Fail(Code.MpRoomTreasureAlreadyReceived);
			}
			opened.Add(path);
			return null;
		}

		/// <summary>A multiplayer dungeon of the map: takes stamina and issues its hash.</summary>
		private static object DungeonBreak(Call c)
		{
			Room(c);
			c.Player.Mp["path"] = c.Int("map_path_id");
			int floorId = c.Int("floor");
			JObject floor = c.State.Floor(floorId);
			JObject dungeon = c.State.DungeonOfFloor(floorId);
			if (floor == null || (int)dungeon["id"] != c.Int("dung") || !c.State.Master["dungeons"]["mp_dungeon"].Contains(dungeon))
			{
				throw c.Missing();
			}
			Dungeons.TakeStamina(c, (int)dungeon["id"], (int)floor["sta"], Code.MpUserInsufficientStamina);
			string hash = c.State.NewToken();
			c.Player.User["mpDHash"] = hash;
			c.Player.User["mpEventId"] = c.Int("event_id");
			c.Player.Mp["floor"] = floorId;
			return Stage(c, dungeon, hash, null);
		}

		/// <summary>A dungeon's stage, then the fortress boss (null in a map dungeon) and the paths.</summary>
		private static JObject Stage(Call c, JObject dungeon, string hash, JObject boss)
		{
			JObject stage = Dungeons.DungeonStage(c, dungeon, hash);
			stage["boss"] = boss;
			stage["paths"] = new JObject { ["succeeded"] = 0, ["failed"] = 0 };
			return stage;
		}

		private static void Hashed(Call c, string kind)
		{
			Event(c);
			c.Player.CheckHash(kind, c.Str("hash"), Code.MpDungeonFinishNotMatchedHash);
		}

		private static object Restart(Call c, string kind)
		{
			Hashed(c, kind);
			JObject mp = (JObject)c.State.World["mp"];
			if (kind == "mpFHash")
			{
				return Stage(c, c.State.Dungeon((int)mp["fortress"]["dungeon"]), c.Str("hash"), Boss(c));
			}
			return Stage(c, c.State.DungeonOfFloor((int)c.Player.Mp["floor"]), c.Str("hash"), null);
		}

		/// <summary>Ends the map dungeon or the fortress battle the hash names; the room gains event points.</summary>
		private static object Finish(Call c, string kind)
		{
			Hashed(c, kind);
			JObject user = c.Player.User;
			JObject room = Room(c);
			c.Str("deck");
			c.Int("turn");
			if (kind == "mpFHash")
			{
				long damage;
				long.TryParse(c.Str("matk"), out damage);
				JObject fortress = Fortress(c);
				fortress["damage"] = (long)fortress["damage"] + Math.Max(damage, 0);
			}
			c.Player.EndHash(kind);
			int points = (int)c.State.World["mp"]["clearPoints"];
			room["points"] = (int)room["points"] + points;
			c.Player.Mp["point"] = ((int?)c.Player.Mp["point"] ?? 0) + points;
			user["mpPoint"] = (int)user["mpPoint"] + points;
			return new
			{
				lv = user["lv"], exp = user["exp"], gainLv = 0, gainExp = 0, upExp = new JArray(user["nowLvExp"], user["nextLvExp"]),
				staMax = user["staMax"], costMax = user["costMax"], coin = user["coin"], gainCoin = 0, mstone = user["mstone"], gainMstone = 0,
				bTicket = user["bTicket"], gainBTicket = 0, slate = user["slate"], gainSlate = 0, units = new JArray(), bonuses = (object)null,
				misClear = new JArray(), emblems = new JArray(), reward = 0, nDungId = 0, nFid = 0, floorLimitation = (object)null,
				bpBonusFlg = 0, bpBonusEnd = "", points,
			};
		}

		private static object Quit(Call c)
		{
			Hashed(c, "mpDHash");
			c.Int("dung");
			c.Int("floor");
			c.Player.EndHash("mpDHash");
			return new { misClear = new JArray() };
		}

		private static object Continue(Call c)
		{
			Event(c);
			if (c.Str("dHash") != (string)c.Player.User["mpDHash"] || c.Str("hash") == "")
			{
				throw new Fail(Code.MpDungeonFinishNotMatchedHash);
			}
			Account.Spend(c.Player.User, "mstone", (int)c.State.World["costs"]["continue"], Code.BattleCantContinue);
			return null;
		}

		/// <summary>The event's fortress: its boss and the damage dealt to it so far.</summary>
		private static JObject Fortress(Call c)
		{
			return (JObject)c.State.World["mp"]["fortress"];
		}

		private static JObject Boss(Call c)
		{
			JObject fortress = Fortress(c);
			JObject boss = (JObject)fortress["boss"].DeepClone();
			boss["hp"] = Math.Max(0, (long)boss["hpmax"] - (long)fortress["damage"]);
			return boss;
		}

		private static object FortressBreak(Call c)
		{
			Room(c);
			c.Player.Mp["path"] = c.Int("map_path_id");
			c.Str("deck");
			JObject fortress = Fortress(c);
			JObject boss = Boss(c);
			if ((long)boss["hp"] <= 0)
			{
				throw new Fail(Code.MpFortressMonstersCompleted);
			}
			Dungeons.TakeStamina(c, (int)fortress["dungeon"], (int)fortress["sta"], Code.MpUserInsufficientStamina);
			string hash = c.State.NewToken();
			c.Player.User["mpFHash"] = hash;
			return Stage(c, c.State.Dungeon((int)fortress["dungeon"]), hash, boss);
		}
	}
}
