// The game server's stand-in: gacha, purchases, trade, mails and bonuses, missions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Shop
	{
		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["runGacha"] = RunGacha;
			apis["getGachaLineUp"] = LineUp;
			apis["getGachaRecommendUnit"] = c => new { gachaId = c.SegInt(1), units = Gacha(c, c.SegInt(1))["units"].Take(3) };
			apis["getTutorialGacha"] = TutorialGacha;
			apis["saveTutorialGacha"] = SaveTutorialGacha;
			apis["getPurchaseList"] = c => new { purchases = Cap(c, c.State.World["purchases"]) };
			apis["getPackageList"] = c => new { aVer = 1, items = Cap(c, c.State.World["packages"]) };
			apis["verifyPurchaseItem"] = c => Product(c, "purchases", "key", c.Str("key"));
			apis["verifyPackageItem"] = c => { c.Int("os"); c.Int("iid"); return Product(c, "packages", "productId", c.Str("pid")); };
			apis["adrPurchaseMstone"] = c => Purchase(c, false);
			apis["adrReceivePlayReward"] = c => Purchase(c, true);
			apis["getShopList"] = TradeList;
			apis["exchangeShopItem"] = Exchange;
			apis["getUserLimitedDungeons"] = c => new JArray(c.Player.Released.Where(d => State.Time((string)d["endAt"]) > c.State.Now));
			apis["getUserMails"] = c => new { mails = MailsSince(c, c.Path.Length - 1).Take(c.SegInt(c.Path.Length - 1)) };
			apis["receiveNoticeBonus"] = ReceiveMail;
			apis["receiveGift"] = ReceiveGift;
			apis["receiveLoginBonus"] = ReceiveLoginBonus;
			apis["receiveLoginBonusStaminaRecover"] = LoginStaminaRecover;
			apis["receiveRouletteBonus"] = c => { Once(c, "roulette", Code.LoginBonusAlreadyReceived); Give(c, c.State.World["roulette"]); return null; };
			apis["appendCollaboReward"] = c => { Once(c, "collabo" + c.Int("clb") + "/" + c.Int("sub"), Code.CollaborationAlreadyReceived); return null; };
			apis["getUserMission"] = UserMission;
			apis["receiveMissionReward"] = ReceiveMission;
		}

		/// <summary>
		/// A reward of the client's GameUtility.RewardType: coins, stones, points, tickets, drugs, box space or a unit
		/// (id = unit master id). Returns the units it added.
		/// </summary>
		public static List<JObject> Give(Call c, JToken reward)
		{
			JObject user = c.Player.User;
			int type = (int)reward["type"];
			int cnt = (int?)reward["cnt"] ?? 1;
			List<JObject> units = new List<JObject>();
			string field = type switch
			{
				Code.RewardCoin => "coin",
				Code.RewardCrystal => "scoin",
				Code.RewardStone => "mstone",
				Code.RewardPoint => "point",
				Code.RewardBTicket => "bTicket",
				Code.RewardStaDrug => "staDrug",
				Code.RewardApDrug => "apDrug",
				Code.RewardBoxExpander => "monMax",
				_ => null,
			};
			if (field != null)
			{
				user[field] = (long)user[field] + cnt;
			}
			else if (type == Code.RewardMonster)
			{
				for (int i = 0; i < cnt; i++)
				{
					units.Add(c.Player.AddUnit((int)reward["id"], (int?)reward["monLv"] ?? 1, (int?)reward["monSlv"] ?? 1));
				}
			}
			return units;
		}

		/// <summary>The user's counts as the reward answers carry them.</summary>
		private static JObject Counts(Call c, List<JObject> units)
		{
			JObject user = c.Player.User;
			JObject counts = new JObject();
			foreach (string field in new[] { "coin", "scoin", "point", "mstone", "bTicket", "staDrug", "apDrug", "monMax" })
			{
				counts[field] = user[field];
			}
			counts["avblBPoint"] = c.Player.Own["guildUser"]["avblBPoint"];
			counts["units"] = new JArray(units);
			return counts;
		}

		/// <summary>A thing that can be had once; again gives the code.</summary>
		private static void Once(Call c, string key, int code)
		{
			JArray had = (JArray)c.Player.Own["had"];
			if (had.Any(t => (string)t == key))
			{
				throw new Fail(code);
			}
			had.Add(key);
		}

		private static JObject Gacha(Call c, int id)
		{
			JObject gacha = c.State.World["gachas"].Children<JObject>().FirstOrDefault(g => (int)g["id"] == id);
			if (gacha == null)
			{
				throw new Fail(Code.GachaNotFound);
			}
			return gacha;
		}

		/// <summary>A unit drawn by the rates of the gacha's line-up, at a level in its range.</summary>
		private static JObject Draw(Call c, JObject gacha)
		{
			JArray lineUp = (JArray)gacha["units"];
			int roll = c.State.Roll(lineUp.Sum(u => (int)u["rate"]));
			foreach (JToken entry in lineUp)
			{
				roll -= (int)entry["rate"];
				if (roll < 0)
				{
					int lv = (int)entry["minLv"] + c.State.Roll((int)entry["maxLv"] - (int)entry["minLv"] + 1);
					int slv = (int)entry["minSLv"] + c.State.Roll((int)entry["maxSLv"] - (int)entry["minSLv"] + 1);
					return c.Player.AddUnit((int)entry["mid"], lv, slv);
				}
			}
			throw new Fail(Code.GachaFailed);
		}

		/// <summary>
		/// gCnt draws from the gacha gType (none sent, as the Rare tab's GachaTopController.TryStoneGacha sends: the
		/// gacha's own count, cnt), paid in the gacha's currency; the counts the client sends must be the server's,
		/// and the box must have room.
		/// </summary>
		private static object RunGacha(Call c)
		{
			JObject user = c.Player.User;
			JObject gacha = Gacha(c, c.Int("gType"));
			int count = c.Int("gCnt") == 0 ? (int)gacha["cnt"] : c.Int("gCnt");
			string pay = (string)gacha["pay"];
			if (c.Long("mstone") != (long)user["mstone"] || c.Long("point") != (long)user["point"] || c.Long("coin") != (long)user["coin"])
			{
				throw new Fail(Code.GachaInconsistence);
			}
			c.Int("oType");
			if (count <= 0 || c.Player.Units.Count + count > (int)user["monMax"])
			{
				throw new Fail(Code.GachaMonsterBoxFull);
			}
			Account.Spend(user, pay, (long)gacha["price"] * count, pay == "point" ? Code.GachaPointFailed : Code.GachaFailed);
			JArray units = new JArray();
			for (int i = 0; i < count; i++)
			{
				units.Add(Draw(c, gacha));
			}
			gacha["doneCnt"] = ((int?)gacha["doneCnt"] ?? 0) + count;
			return new
			{
				point = user["point"], mstone = user["mstone"], bTicket = user["bTicket"], coin = user["coin"], scoin = user["scoin"],
				doneCnt = gacha["doneCnt"], units, noSilver = 0, noRare5 = 0, gachaMission = (object)null,
			};
		}

		/// <summary>The line-up of a gacha with each unit's rate as a percentage.</summary>
		private static object LineUp(Call c)
		{
			JObject gacha = Gacha(c, c.SegInt(1));
			int total = gacha["units"].Sum(u => (int)u["rate"]);
			JArray units = new JArray();
			foreach (JObject entry in gacha["units"].Children<JObject>())
			{
				JObject unit = (JObject)entry.DeepClone();
				unit["prob"] = ((int)entry["rate"] * 100.0 / total).ToString("0.00", CultureInfo.InvariantCulture);
				unit["limited"] = 0;
				units.Add(unit);
			}
			return new { gachaId = gacha["id"], units, notes = gacha["notes"] };
		}

		/// <summary>The tutorial gacha's line-up (prob = rate).</summary>
		private static object TutorialGacha(Call c)
		{
			JObject gacha = Gacha(c, c.SegInt(1));
			JArray units = new JArray(gacha["units"].Select(u => new JObject
			{
				["mid"] = u["mid"], ["minLv"] = u["minLv"], ["maxLv"] = u["maxLv"], ["minSLv"] = u["minSLv"], ["maxSLv"] = u["maxSLv"], ["prob"] = u["rate"],
			}));
			return new { units, badgesOfGacha = new JArray(), badgesOfMonster = new JArray() };
		}

		/// <summary>The tutorial gacha's unit, chosen on the client from its line-up, joins the box once.</summary>
		private static object SaveTutorialGacha(Call c)
		{
			JObject gacha = Gacha(c, c.Int("gachaId"));
			int mid = c.Int("mid");
			int lv = c.Int("mLv");
			int slv = c.Int("mSLv");
			if (!gacha["units"].Any(u => (int)u["mid"] == mid))
			{
				throw new Fail(Code.GachaFailed);
			}
			Once(c, "tutorialGacha", Code.GachaFailed);
			JObject unit = c.Player.AddUnit(mid, lv, slv);
			return new { mstone = c.Player.Stone, units = new[] { unit }, gachaMission = (object)null };
		}

		/// <summary>The products for the age band in the path (0: no cap; else the monthly cap in yen).</summary>
		private static JArray Cap(Call c, JToken products)
		{
			c.SegInt(0);
			int cap = c.SegInt(1);
			return new JArray(products.Where(p => cap == 0 || (int)p["price"] <= cap));
		}

		/// <summary>A product may be bought when it is on sale.</summary>
		private static object Product(Call c, string list, string key, string id)
		{
			if (!c.State.World[list].Any(p => (string)p[key] == id))
			{
				throw new Fail(Code.PurchaseAlreadyExpiredItem);
			}
			return null;
		}

		/// <summary>
		/// A store receipt (signed_data, the store's purchase JSON, and its signature): only a purchased receipt
		/// (purchaseState 0) of a product on sale, not yet used, credits its stones. Point rewards are products whose
		/// id ends in ".rew".
		/// </summary>
		private static object Purchase(Call c, bool point)
		{
			JObject receipt;
			try
			{
				receipt = JObject.Parse(c.Str("signed_data"));
			}
			catch (JsonException)
			{
				throw new Fail(point ? Code.PurchasePointEmptyEncodedSignedData : Code.PurchaseInvalidReceipt);
			}
			string productId = (string)receipt["productId"] ?? "";
			string orderId = (string)receipt["orderId"] ?? "";
			if (c.Str("signature") == "")
			{
				throw new Fail(Code.PurchaseInvalidReceipt);
			}
			if (point && !productId.EndsWith(".rew"))
			{
				throw new Fail(Code.PurchasePointWithoutRewSuffix);
			}
			if ((int?)receipt["purchaseState"] != 0)
			{
				throw new Fail(point ? Code.PurchasePointInvalidState : Code.PurchaseInvalidReceipt);
			}
			JToken product = c.State.World["purchases"].FirstOrDefault(p => (string)p["key"] == productId);
			if (product == null)
			{
				throw new Fail(point ? Code.PurchasePointNotFoundMasterData : Code.PurchaseInvalidReceipt);
			}
			Once(c, "order/" + orderId, Code.PurchaseAlreadyDone);
			c.Player.Stone += (int)product["mstone"];
			return new { mstone = c.Player.Stone, bmstone = (int)product["mstone"], bFlg = 0, pDungId = 0, packageGachaMail = 0, dailyPackageReceived = 0, pPoints = 0 };
		}

		/// <summary>The trade lists open now (type 0: dungeon releases, 1: items), with what this player has exchanged.</summary>
		private static object TradeList(Call c)
		{
			JObject lists = (JObject)c.State.World["trades"][c.Int("type") == 0 ? "dungeon" : "item"].DeepClone();
			foreach (JToken list in lists.Properties().SelectMany(p => p.Value))
			{
				foreach (JToken item in list["items"])
				{
					item["exchanged"] = c.Player.Exchanged.GetValueOrDefault(list["eid"] + "/" + item["id"]);
				}
			}
			return lists;
		}

		/// <summary>Pays the item's price (coins or scoin) and gives what it holds: an item reward, a unit, or a dungeon opened for a time.</summary>
		private static object Exchange(Call c)
		{
			JObject user = c.Player.User;
			int eid = c.Int("eid");
			int iid = c.Int("iid");
			JToken list = c.State.World["trades"][c.Int("stype") == 0 ? "dungeon" : "item"].Children<JProperty>()
				.SelectMany(p => p.Value).FirstOrDefault(l => (int)l["eid"] == eid);
			JToken item = list?["items"].FirstOrDefault(i => (int)i["id"] == iid);
			if (item == null || !c.State.Open(list))
			{
				throw new Fail(Code.TradeItemExpired);
			}
			string key = eid + "/" + iid;
			if ((int)item["limit"] > 0 && c.Player.Exchanged.GetValueOrDefault(key) >= (int)item["limit"])
			{
				throw new Fail(Code.TradeItemSoldOut);
			}
			Account.Spend(user, (int)item["resource_type"] == 0 ? "coin" : "scoin", (int)item["resource"], Code.TradeNotEnoughResource);
			c.Player.Exchanged[key] = c.Player.Exchanged.GetValueOrDefault(key) + 1;
			JObject dungeon = null;
			List<JObject> units = new List<JObject>();
			// type: GameUtility.TradeItemType (1 item, 2 monster, 3 dungeon).
			if ((int)item["type"] == 3)
			{
				dungeon = new JObject
				{
					["id"] = item["dungeon"]["dungeon_id"], ["beginAt"] = c.State.NowText,
					["endAt"] = State.Date(c.State.Now.AddMinutes((int)item["dungeon"]["time"])),
				};
				c.Player.Released.RemoveAll(d => (int)d["id"] == (int)dungeon["id"]);
				c.Player.Released.Add(dungeon);
			}
			else if ((int)item["type"] == 2)
			{
				units.Add(c.Player.AddUnit((int)item["unit"]["mid"], (int)item["unit"]["monLv"], (int)item["unit"]["monSlv"]));
			}
			else
			{
				Give(c, new JObject { ["type"] = item["item"]["id"], ["cnt"] = item["item"]["amount"] });
			}
			return new { coin = user["coin"], scoin = user["scoin"], item = item["item"], unit = units, dungeon };
		}

		/// <summary>Mails created after the date the path holds (its segments before the given index).</summary>
		public static IEnumerable<JToken> MailsSince(Call c, int end)
		{
			DateTime since;
			if (!DateTime.TryParseExact(string.Join("/", c.Path.Take(end)), State.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out since))
			{
				since = DateTime.MinValue;
			}
			return c.Player.Own["mails"].Where(m => State.Time((string)m["createdAt"]) > since);
		}

		/// <summary>
		/// The bonus a mail carries, once, while it may be received: cnt of what bonusId names, as the client reads a gift
		/// mail (UserMailModel.HasBonus, GameUtility.BonusTypeToRewardType): a reward type, or above 10000 a unit's id.
		/// </summary>
		private static object ReceiveMail(Call c)
		{
			int id = c.Int("mid");
			JToken mail = c.Player.Own["mails"].FirstOrDefault(m => (int)m["id"] == id);
			if (mail == null)
			{
				throw new Fail(Code.MailBonusNoInformation);
			}
			if ((int)mail["offered"] != 0)
			{
				throw new Fail(Code.MailBonusAlreadyReceived);
			}
			if (State.Time((string)mail["recEndAt"]) <= c.State.Now)
			{
				throw new Fail(Code.MailBonusAlreadyExpired);
			}
			mail["offered"] = 1;
			int bonusId = (int)mail["bonusId"];
			List<JObject> units = Give(c, new JObject { ["type"] = bonusId > 10000 ? Code.RewardMonster : bonusId, ["id"] = bonusId, ["cnt"] = mail["cnt"] });
			JObject vals = Counts(c, units);
			vals["pDungId"] = 0;
			vals["rDungId"] = 0;
			return vals;
		}

		/// <summary>The review gift: stones once.</summary>
		private static object ReceiveGift(Call c)
		{
			c.Int("type");
			Once(c, "review", Code.ReviewBonusAlreadyReceived);
			c.Player.Stone += (int)c.State.World["reviewStones"];
			c.Player.User["reviews"] = (int)c.Player.User["reviews"] | 1;
			return new { mstone = c.Player.Stone };
		}

		/// <summary>Today's login bonus of the given kind (LoginBonusType: 1 normal, 2 start dash, 3 events): the next sheet's item.</summary>
		private static object ReceiveLoginBonus(Call c)
		{
			string[] kinds = { null, "normal", "startDash", "events" };
			int type = c.Int("type");
			if (type < 1 || type >= kinds.Length)
			{
				throw c.Missing();
			}
			JToken master = c.Player.User["loginBonus"]["master"][kinds[type]];
			JToken user = c.Player.User["loginBonus"]["user"][kinds[type]];
			if (!State.Given(master) || !State.Given(user))
			{
				throw new Fail(Code.LoginBonusNotExists);
			}
			if ((int)user["isReceivedToday"] != 0)
			{
				throw new Fail(Code.LoginBonusAlreadyReceived);
			}
			// The sheet's items come round in turn; each full round also gives the round's complete item.
			JToken latest = user["latest"];
			int count = master["items"].Count();
			int no = (int)latest["received_no"] + 1;
			Give(c, master["items"].First(i => (int)i["no"] == (no - 1) % count + 1)["content"]);
			latest["received_no"] = no;
			latest["received_at"] = c.State.NowText;
			if (no % count == 0)
			{
				int round = (int)latest["complete_received_no"] + 1;
				JToken complete = master["complete"].FirstOrDefault(i => (int)i["no"] == round);
				if (complete != null)
				{
					Give(c, complete["content"]);
				}
				latest["complete_received_no"] = round;
				latest["complete_received_at"] = c.State.NowText;
			}
			user["isReceivedToday"] = 1;
			return null;
		}

		/// <summary>The user, with each login bonus marked received today or not by the day it was last received.</summary>
		public static JObject LoginBonusToday(Call c)
		{
			foreach (JProperty kind in ((JObject)c.Player.User["loginBonus"]["user"]).Properties().Where(p => State.Given(p.Value)))
			{
				string at = (string)kind.Value["latest"]["received_at"];
				kind.Value["isReceivedToday"] = !string.IsNullOrEmpty(at) && State.Time(at).Date == c.State.Now.Date ? 1 : 0;
			}
			return c.Player.User;
		}

		/// <summary>
		/// The login bonus stamina refill: stamina to full once a window, the windows opening at 04:00, 12:00 and 20:00
		/// (MenuManager.GetPrevLoginBonusStaminaRecoverTime). A refusal (status 1, Done) answers no amount: the client
		/// takes sta as stamina recovered.
		/// </summary>
		private static object LoginStaminaRecover(Call c)
		{
			JObject user = c.Player.User;
			DateTime shifted = c.State.Now.AddHours(-4);
			string window = State.Date(shifted.Date.AddHours(4 + shifted.Hour / 8 * 8));
			if ((string)c.Player.Own["staminaRecoverWindow"] == window)
			{
				return new { status = 1, sta = 0, time = c.State.NowText };
			}
			c.Player.Own["staminaRecoverWindow"] = window;
			Dungeons.SetStamina(c, Math.Max((int)user["sta"], (int)user["staMax"]));
			return new { status = 0, sta = user["sta"], time = c.State.NowText };
		}

		/// <summary>Mission progress: those achieved and those received.</summary>
		private static object UserMission(Call c)
		{
			c.Int("displayType");
			return new { inProgress = new JArray(), mission = c.Player.Own["mission"] };
		}

		/// <summary>A mission's reward, once it is achieved and not yet received.</summary>
		private static object ReceiveMission(Call c)
		{
			int id = c.Int("misId");
			JObject master = c.State.Row("missions", id);
			JObject mission = (JObject)c.Player.Own["mission"];
			if (master == null)
			{
				throw new Fail(Code.MissionNotFound);
			}
			JToken achieved = mission["achieved"].FirstOrDefault(a => (int)a["id"] == id);
			if (achieved == null)
			{
				throw new Fail(Code.MissionNotAchieved);
			}
			if (mission["received"].Any(r => (int)r["id"] == id))
			{
				throw new Fail(Code.MissionAlreadyReceived);
			}
			((JArray)mission["received"]).Add(new JObject { ["id"] = id, ["received"] = c.State.NowText, ["achieved"] = achieved["achieved"] });
			JArray finished = (JArray)c.Player.User["mission"]["finished"];
			finished.Add(id);
			List<JObject> units = Give(c, new JObject { ["type"] = master["reType"], ["id"] = master["reId"], ["cnt"] = master["reCnt"] });
			JObject vals = Counts(c, units);
			vals.Remove("scoin");
			vals.Remove("avblBPoint");
			vals.Remove("units");
			vals["unit"] = new JArray(units);
			vals["rDungId"] = 0;
			vals["received"] = c.State.NowText;
			return vals;
		}
	}
}
