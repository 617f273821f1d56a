// The game server's stand-in: unit box calls (power-up, evolution, awakening, sale, jewels, badges, sub-attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Units
	{
		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["synthesisUnit"] = Composite;
			apis["evolveUnit"] = Evolve;
			apis["preAwakeningEvolveUnit"] = Awaken;
			apis["sellUnit"] = Sell;
			apis["makeJewelItem"] = MakeJewel;
			apis["changeEquipBadges"] = ChangeEquipBadges;
			apis["changeMonsterAttribute"] = ChangeSubAttr;
		}

		/// <summary>A unit of the player, or the given error.</summary>
		private static JObject Own(Call c, int muid, int code)
		{
			JObject unit = c.Player.OwnUnit(muid);
			if (unit == null)
			{
				throw new Fail(code);
			}
			return unit;
		}

		private static JObject Master(Call c, JObject unit)
		{
			return c.State.Unit((int)unit["mid"]);
		}

		/// <summary>The experience a unit gives as material: mexp times its level, 1.2 times (rounded) for the same attribute.</summary>
		private static int MaterialExp(Call c, JObject material, int baseAttr)
		{
			JObject master = Master(c, material);
			int exp = (int)master["mexp"] * (int)material["monLv"];
			return (int)master["attr"] == baseAttr ? (int)(exp * 1.2f + 0.5f) : exp;
		}

		/// <summary>Sets a jewel count of the player; returns the jewel as the answers list it (id, cnt).</summary>
		private static JObject SetJewel(Call c, int id, int cnt)
		{
			JArray jewels = (JArray)c.Player.User["jewels"];
			JObject jewel = jewels.Children<JObject>().FirstOrDefault(j => (int)j["id"] == id);
			if (jewel == null)
			{
				jewel = new JObject { ["id"] = id, ["cnt"] = 0 };
				jewels.Add(jewel);
			}
			jewel["cnt"] = cnt;
			JObject answer = (JObject)jewel.DeepClone();
			if (cnt == 0)
			{
				jewel.Remove();
			}
			return answer;
		}

		private static int JewelCount(Call c, int id)
		{
			JToken jewel = c.Player.User["jewels"].FirstOrDefault(j => (int)j["id"] == id);
			return jewel == null ? 0 : (int)jewel["cnt"];
		}

		/// <summary>Takes jewels; each id used once costs one.</summary>
		private static List<JObject> UseJewels(Call c, IEnumerable<int> ids, int code)
		{
			List<IGrouping<int, int>> groups = ids.GroupBy(id => id).ToList();
			if (groups.Any(g => JewelCount(c, g.Key) < g.Count()))
			{
				throw new Fail(code);
			}
			return groups.Select(g => SetJewel(c, g.Key, JewelCount(c, g.Key) - g.Count())).ToList();
		}

		/// <summary>Raises the level while the experience reaches the next level's total: floor((lv+1)^3 * cexp / 100).</summary>
		public static int LevelUps(JObject master, JObject unit)
		{
			int lv = (int)unit["monLv"];
			int start = lv;
			while (lv < (int)master["lvMax"] && (int)unit["monExp"] >= Math.Floor(Math.Pow(lv + 2, 3) * (int)master["cexp"] / 100.0))
			{
				lv++;
			}
			unit["monLv"] = lv;
			return lv - start;
		}

		/// <summary>
		/// Power-up: the materials (units or jewels) are used up for experience, at base level x 100 coins each. Jewels
		/// are of the kind the client's JewelModel.IdToJewelType tells by id: experience up to 104, sub-attribute
		/// experience up to 204, a badge up to 99999.
		/// </summary>
		private static object Composite(Call c)
		{
			JObject baseUnit = Own(c, c.Int("base"), Code.CompositeFailed);
			JObject master = Master(c, baseUnit);
			int baseAttr = (int)master["attr"];
			List<int> badgeIds = c.Ints("badgeIds");
			int exp = 0;
			int count = 0;
			JArray attrExps = (JArray)baseUnit["attrExps"];
			int[] before = attrExps.Select(t => (int)t).ToArray();
			List<JObject> materials = new List<JObject>();
			List<JToken> sent = new List<JToken>();
			if (c.Has("jewels"))
			{
				sent = c.Json("jewels", JArray.Parse).ToList();
				foreach (JToken jewel in sent)
				{
					int id = (int)jewel["id"];
					int cnt = (int)jewel["cnt"];
					if (cnt <= 0 || JewelCount(c, id) < cnt)
					{
						throw new Fail(Code.CompositeFailed);
					}
					if (id <= 104)
					{
						exp += id % 5 == baseAttr ? (int)(cnt * 1.2f + 0.5f) : cnt;
					}
				}
				count = sent.Count;
			}
			else
			{
				foreach (int muid in c.Ints("muids"))
				{
					JObject material = Own(c, muid, Code.CompositeFailed);
					if (material == baseUnit)
					{
						throw new Fail(Code.CompositeFailed);
					}
					exp += MaterialExp(c, material, baseAttr);
					materials.Add(material);
				}
				count = materials.Count;
			}
			long cost = (long)(int)baseUnit["monLv"] * 100 * count;
			if (count == 0 || c.Player.Coin < cost)
			{
				throw new Fail(Code.CompositeFailed);
			}
			List<JObject> jewels = new List<JObject>();
			JArray badges = (JArray)baseUnit["badges"];
			foreach (JToken jewel in sent)
			{
				int id = (int)jewel["id"];
				int cnt = (int)jewel["cnt"];
				jewels.Add(SetJewel(c, id, JewelCount(c, id) - cnt));
				if (id > 104 && id <= 204)
				{
					attrExps[id % 5] = (int)attrExps[id % 5] + cnt;
				}
				else if (id > 204 && id <= 99999 && badgeIds.Contains(id))
				{
					// A badge jewel kept (in badgeIds) adds its count to the badge's level, up to its maxLv, as the
					// client's composition foretells it (CheckBadge, BadgeModel.AddValidLv).
					JObject badge = badges.Children<JObject>().FirstOrDefault(b => (int)b["id"] == id);
					if (badge == null)
					{
						badge = new JObject { ["id"] = id, ["lv"] = 0 };
						badges.Add(badge);
					}
					badge["lv"] = Math.Min((int)badge["lv"] + cnt, (int)c.State.Row("badges", id)["maxLv"]);
				}
			}
			foreach (JObject material in materials)
			{
				// Badges the player chose to carry over come from the materials.
				foreach (JObject badge in material["badges"].Children<JObject>().Where(b => badgeIds.Contains((int)b["id"])))
				{
					if (!badges.Any(b => (int)b["id"] == (int)badge["id"]))
					{
						badges.Add(badge.DeepClone());
					}
				}
				material.Remove();
			}
			c.Player.Coin -= cost;
			baseUnit["monExp"] = (int)baseUnit["monExp"] + exp;
			int upLv = LevelUps(master, baseUnit);
			return new
			{
				upExp = exp, upLv, upSlv = 0, bAttrExp = before, aAttrExp = attrExps, badges, equipBadges = baseUnit["equipBadges"],
				jewels, extSlot = baseUnit["extSlot"], coin = c.Player.Coin, bonus = 0,
			};
		}

		/// <summary>Evolution: each base and its materials go, and a unit of the result id comes, at the rarity's coin cost.</summary>
		private static object Evolve(Call c)
		{
			JArray requests = c.Json("units", JArray.Parse);
			JArray costs = (JArray)c.State.World["costs"]["evolveByRarity"];
			JArray units = new JArray();
			List<int> jewelIds = new List<int>();
			long cost = 0;
			List<JObject> gone = new List<JObject>();
			foreach (JToken request in requests)
			{
				JObject baseUnit = Own(c, (int)request["base"], Code.EvolutionFailed);
				JObject result = c.State.Unit((int)request["evo"]);
				if (result == null)
				{
					throw new Fail(Code.EvolutionFailed);
				}
				gone.Add(baseUnit);
				foreach (JToken muid in request["muids"] ?? new JArray())
				{
					gone.Add(Own(c, (int)muid, Code.EvolutionFailed));
				}
				jewelIds.AddRange((request["jewels"] ?? new JArray()).Select(t => (int)t));
				cost += (int)costs[Math.Min((int)result["rarity"], costs.Count - 1)];
			}
			if (requests.Count == 0 || c.Player.Coin < cost || gone.Distinct().Count() != gone.Count)
			{
				throw new Fail(Code.EvolutionFailed);
			}
			List<JObject> jewels = UseJewels(c, jewelIds, Code.EvolutionFailed);
			foreach (JToken request in requests)
			{
				JObject baseUnit = c.Player.OwnUnit((int)request["base"]);
				JObject unit = c.Player.AddUnit((int)request["evo"]);
				unit["badges"] = baseUnit["badges"].DeepClone();
				unit["equipBadges"] = baseUnit["equipBadges"].DeepClone();
				units.Add(unit);
			}
			foreach (JObject unit in gone)
			{
				unit.Remove();
			}
			c.Player.Coin -= cost;
			return new { coin = c.Player.Coin, units, jewels };
		}

		/// <summary>
		/// Awakening: the base becomes its awaken-dash unit, as the client finds it (MasterManager.GetAwakenDashUnit:
		/// the unit with awakening 1 whose gupm is the base's id); the materials go.
		/// </summary>
		private static object Awaken(Call c)
		{
			JObject baseUnit = Own(c, c.Int("base_muid"), Code.EvolutionFailed);
			int awakenId = c.State.Master["units"].Where(u => (int)u["gupm"] == (int)baseUnit["mid"] && (int)u["awakening"] == 1)
				.Select(u => (int)u["id"]).FirstOrDefault();
			List<JObject> materials = c.Ints("material_muids").Select(m => Own(c, m, Code.EvolutionFailed)).ToList();
			long cost = (long)c.State.World["costs"]["awaken"];
			if (c.State.Unit(awakenId) == null || c.Player.Coin < cost || materials.Contains(baseUnit))
			{
				throw new Fail(Code.EvolutionFailed);
			}
			List<JObject> jewels = UseJewels(c, c.Ints("material_jewels"), Code.EvolutionFailed);
			JObject unit = c.Player.AddUnit(awakenId, (int)baseUnit["monLv"], (int)baseUnit["monSlv"]);
			unit["badges"] = baseUnit["badges"].DeepClone();
			unit["equipBadges"] = baseUnit["equipBadges"].DeepClone();
			baseUnit.Remove();
			foreach (JObject material in materials)
			{
				material.Remove();
			}
			c.Player.Coin -= cost;
			return new { coin = c.Player.Coin, units = unit, jewels };
		}

		/// <summary>The sold units go; coins grow by each one's sellk x level, and scoin by its sellsc.</summary>
		private static object Sell(Call c)
		{
			List<JObject> units = c.Ints("muids").Select(m => Own(c, m, Code.SellFailed)).ToList();
			if (units.Count == 0 || units.Distinct().Count() != units.Count)
			{
				throw new Fail(Code.SellFailed);
			}
			foreach (JObject unit in units)
			{
				JObject master = Master(c, unit);
				c.Player.Coin += (long)(int)master["sellk"] * (int)unit["monLv"];
				c.Player.User["scoin"] = (long)c.Player.User["scoin"] + (int)master["sellsc"];
				unit.Remove();
			}
			return new { coin = c.Player.Coin, scoin = c.Player.User["scoin"] };
		}

		/// <summary>
		/// The units become jewels: attribute experience (100 + attribute), sub-attribute experience (200 + attribute),
		/// and one jewel per badge (its id, its level), as the client's UnitUtility.JewelizeUnit foretells them.
		/// </summary>
		private static object MakeJewel(Call c)
		{
			List<JObject> units = c.Ints("muids").Select(m => Own(c, m, Code.MakeJewelItemFailed)).ToList();
			if (units.Count == 0 || units.Distinct().Count() != units.Count)
			{
				throw new Fail(Code.MakeJewelItemFailed);
			}
			Dictionary<int, int> made = new Dictionary<int, int>();
			foreach (JObject unit in units)
			{
				JObject master = Master(c, unit);
				int attr = (int)master["attr"];
				made[100 + attr] = made.GetValueOrDefault(100 + attr) + (int)master["mexp"] * (int)unit["monLv"];
				if ((int)master["attrExp"] > 0)
				{
					made[200 + attr] = made.GetValueOrDefault(200 + attr) + (int)master["attrExp"];
				}
				foreach (JToken badge in unit["badges"])
				{
					made[(int)badge["id"]] = made.GetValueOrDefault((int)badge["id"]) + (int)badge["lv"];
				}
				unit.Remove();
			}
			return new { jewels = made.Select(m => SetJewel(c, m.Key, JewelCount(c, m.Key) + m.Value)).ToList() };
		}

		/// <summary>Equips badges the unit holds.</summary>
		private static object ChangeEquipBadges(Call c)
		{
			JObject unit = Own(c, c.Int("muid"), Code.RequestParamErr);
			List<int> equip = c.Ints("badges");
			if (equip.Any(id => id != 0 && !unit["badges"].Any(b => (int)b["id"] == id)))
			{
				throw c.Missing();
			}
			unit["equipBadges"] = new JArray(equip);
			return null;
		}

		/// <summary>Sets a unit's two sub-attributes; answers the whole user.</summary>
		private static object ChangeSubAttr(Call c)
		{
			JObject unit = Own(c, c.Int("muid"), Code.RequestParamErr);
			unit["sub1Attr"] = c.Int("sub1Attr");
			unit["sub2Attr"] = c.Int("sub2Attr");
			return c.Player.User;
		}
	}
}
