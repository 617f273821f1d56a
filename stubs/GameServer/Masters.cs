// The game server's stand-in: master data calls. A versioned table goes out whole when the client's version is older
// than the server's, else empty ("unchanged": the client loads its disk cache); versions always go out.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Masters
	{
		/// <summary>getAllMaster's versioned tables: the table and the key of its version.</summary>
		private static readonly string[,] AllTables =
		{
			{ "skills", "skills" }, { "leaderSkills", "leaderSkills" }, { "slateRewards", "slateRewards" }, { "badges", "badges" },
			{ "buffs", "buffs" }, { "abilities", "ability" }, { "cogs", "cogs" }, { "embs", "embs" }, { "purches", "purches" },
			{ "awakenAbility", "awakenAbility" }, { "skillEffects", "skillEffects" }, { "collabo", "collabo" },
			{ "googlePointReward", "googlePointReward" },
		};

		/// <summary>getAllMaster's tables that carry no version and always go out.</summary>
		private static readonly string[] AllAlways =
		{
			"attr_lv", "bonuses", "asset", "mp_asset", "skillTurnStopCntr", "skillTurnStopAtk", "sleepCntr", "sleepAtk",
			"hpRcvLimitDownCntr", "hpRcvLimitDownAtk", "recover_min", "maxExtSlot",
		};

		/// <summary>The dungeon lists by the type code getDungeonData sends.</summary>
		private static readonly Dictionary<string, string> DungeonCodes = new Dictionary<string, string>
		{
			{ "0", "n_dungeon" }, { "1", "s_dungeon" }, { "2", "g_dungeon" }, { "3", "tech_dungeon" }, { "4", "c_dungeon" },
			{ "5", "ex_dungeon" }, { "6", "p_dungeon" }, { "9", "t_dungeon" },
		};

		/// <summary>The dungeon types the client keeps versions of (DungeonMasterVersion).</summary>
		private static readonly string[] DungeonVersions = { "t_dungeon", "n_dungeon", "tech_dungeon", "c_dungeon", "ex_dungeon", "mp_dungeon" };

		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["getAllMaster"] = AllMaster;
			apis["getDungeonMaster"] = DungeonMaster;
			apis["getUnitMaster"] = c => Versioned(c, "units");
			apis["getMissionMaster"] = c => Versioned(c, "missions");
			apis["getDungeonInfoMaster"] = c => Versioned(c, "fieldItems", "fieldGimmicks");
			apis["mpMaster"] = c => Versioned(c, "stamps", "tickers", "messages", "pcolors", "dmy", "yells", "locks", "weather");
			apis["getSkillData"] = c => new { skills = c.State.Master["skills"] };
			apis["getLeaderSkillData"] = c => new { skills = c.State.Master["leaderSkills"] };
			apis["getFieldItemData"] = c => new { fieldItems = c.State.Master["fieldItems"] };
			apis["getSlateReward"] = c => new { slateRewards = c.State.Master["slateRewards"] };
			apis["getUnitData"] = c => new { versions = Versions(c, "units"), units = c.State.Master["units"] };
			apis["getLUnitData"] = c => new { versions = Versions(c, "units"), units = Pick(c, c.Ints("mids"), "bossUnits", "units") };
			apis["getLUnitOptData"] = c => new { units = Pick(c, c.Ints("mids"), "bossOpts") };
			apis["getLargeSkillData"] = c => new { skills = Pick(c, c.Ints("skills"), "bossSkills", "skills") };
			apis["getGvmBuff"] = c => new { buffs = c.State.Master["buffs"] };
			apis["getLimitedBonusData"] = c => new { bonuses = c.State.Master["bonuses"] };
			apis["getDungeonData"] = DungeonData;
			apis["getAssetBundleMaster"] = AssetBundleMaster;
			apis["mpEventGet"] = c => new JArray(c.State.Master["mpEvents"].Where(c.State.Open));
			apis["mpEventRewardMaster"] = MpEventRewardMaster;
			apis["mpEventMaster"] = MpEventMaster;
		}

		/// <summary>The versions the client sent (a JSON object), by key; 0 where it sent none.</summary>
		private static JObject ClientVersions(Call c)
		{
			return c.Json("versions", JObject.Parse);
		}

		private static bool Stale(Call c, JObject client, string key)
		{
			return client[key] == null || (int)client[key] < (int)c.State.Master["versions"][key];
		}

		private static JObject Versions(Call c, params string[] keys)
		{
			JObject versions = new JObject();
			foreach (string key in keys)
			{
				versions[key] = c.State.Master["versions"][key];
			}
			return versions;
		}

		/// <summary>The named tables, each whole when stale, with their versions (the table name is the version key).</summary>
		private static JObject Versioned(Call c, params string[] tables)
		{
			JObject client = ClientVersions(c);
			JObject vals = new JObject { ["versions"] = Versions(c, tables) };
			foreach (string table in tables)
			{
				vals[table] = Stale(c, client, table) ? c.State.Master[table] : new JArray();
			}
			return vals;
		}

		private static object AllMaster(Call c)
		{
			JObject client = ClientVersions(c);
			JObject master = c.State.Master;
			JObject vals = new JObject();
			JObject versions = new JObject();
			for (int i = 0; i < AllTables.GetLength(0); i++)
			{
				string table = AllTables[i, 0];
				string key = AllTables[i, 1];
				versions[key] = master["versions"][key];
				if (Stale(c, client, key))
				{
					vals[table] = master[table];
				}
				else if (master[table] is JObject lists)
				{
					// purches and googlePointReward are objects of lists: empty lists say "unchanged".
					vals[table] = new JObject(lists.Properties().Select(p => new JProperty(p.Name, new JArray())));
				}
				else
				{
					vals[table] = new JArray();
				}
			}
			vals["versions"] = versions;
			foreach (string table in AllAlways)
			{
				vals[table] = master[table];
			}
			return vals;
		}

		/// <summary>The six dungeon types the client keeps versions of go out when stale; special, guerrilla and reward dungeons always.</summary>
		private static object DungeonMaster(Call c)
		{
			JObject client = ClientVersions(c);
			JObject dungeons = (JObject)c.State.Master["dungeons"];
			JObject vals = new JObject { ["versions"] = Versions(c, DungeonVersions) };
			foreach (string list in DungeonVersions)
			{
				vals[list] = Stale(c, client, list) ? dungeons[list] : new JArray();
			}
			foreach (string list in new[] { "s_dungeon", "g_dungeon", "r_dungeon" })
			{
				vals[list] = dungeons[list];
			}
			vals["floor_limitations"] = c.State.Master["floor_limitations"];
			return vals;
		}

		/// <summary>The dungeons of one type, only the ids asked for when a "[..]" list follows.</summary>
		private static object DungeonData(Call c)
		{
			string list;
			if (!DungeonCodes.TryGetValue(c.Seg(0), out list))
			{
				throw c.Missing();
			}
			IEnumerable<JToken> dungeons = c.State.Master["dungeons"][list];
			if (c.Path.Length > 1)
			{
				List<int> ids = c.ParseInts(c.Seg(1));
				dungeons = dungeons.Where(d => ids.Contains((int)d["id"]));
			}
			JObject vals = new JObject { ["versions"] = Versions(c, DungeonVersions) };
			vals[list] = new JArray(dungeons);
			return vals;
		}

		/// <summary>The rows of the first table that holds each id.</summary>
		private static JArray Pick(Call c, List<int> ids, params string[] tables)
		{
			JArray rows = new JArray();
			foreach (int id in ids)
			{
				JObject row = tables.Select(t => c.State.Row(t, id)).FirstOrDefault(r => r != null);
				if (row != null)
				{
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>The version lists of the asset bundles: the regular and the multiplayer lists in one answer.</summary>
		private static object AssetBundleMaster(Call c)
		{
			JObject vals = (JObject)c.State.Master["asset"].DeepClone();
			vals.Merge(c.State.Master["mp_asset"]);
			return vals;
		}

		private static object MpEventRewardMaster(Call c)
		{
			JObject rewards = (JObject)c.State.Master["mpRewards"];
			if (c.Int("version") < (int)rewards["version"])
			{
				return rewards;
			}
			return new { version = rewards["version"], rewards = new JArray() };
		}

		/// <summary>The map of the event the client is in; without map_path when its cached version is current.</summary>
		private static object MpEventMaster(Call c)
		{
			int eventId = c.Int("event_id");
			JObject map = c.State.Master["mpMaps"].Children<JObject>().FirstOrDefault(m => (int)m["event_id"] == eventId);
			if (map == null)
			{
				throw new Fail(Code.MpEventNotBeingHeld);
			}
			if (c.Int("version") < (int)map["version"])
			{
				return map;
			}
			return new { version = map["version"], event_id = eventId };
		}
	}
}
