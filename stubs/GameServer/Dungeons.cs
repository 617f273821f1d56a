// The game server's stand-in: dungeons (stamina, the battle hash, clears), slates, explore, and the ranking battle.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Dungeons
	{
		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["breakDungeon"] = Break;
			apis["breakDungeonRes"] = c => Stage(c, Started(c, c.Str("hash"), Code.ResumeBreakDungeonFailed), c.Str("hash"));
			apis["clearDungeon"] = Clear;
			apis["quitDungeon"] = c => { Started(c, c.Str("hash"), Code.DungeonEscapeFailure); c.Player.EndHash("dHash"); return null; };
			apis["doContinue"] = Continue;
			apis["receiveSlateReward"] = SlateReward;
			apis["goExplore"] = GoExplore;
			apis["getExploreState"] = c => new { eTab = new JArray(c.Player.Explores) };
			apis["acquireExplore"] = AcquireExplore;
			apis["getBattleUsers"] = c => new
			{
				users = c.State.World["battleUsers"].Select(u => new
				{
					id = u["id"], name = u["name"], lv = u["lv"], attr = u["attr"], lMid = u["lMid"], point = u["point"], bPoint = u["rgeBPoint"],
					vCogs = u["vCogs"], vEmbs = u["vEmbs"],
				}),
			};
			apis["battleFight"] = Fight;
			apis["battleFightRes"] = c => { c.Player.CheckHash("bHash", c.Str("hash"), Code.ResumeBreakBattleFailed); return FightStage(c, Foe(c), c.Str("hash")); };
			apis["finishFight"] = FinishFight;
			apis["getBattleRanking"] = Ranking;
			apis["getBattleRewardData"] = c => new { rewards = c.State.World["battleRewards"] };
			apis["getClassRewardData"] = c => new { rewards = c.State.World["classRewards"] };
		}

		/// <summary>Stamina now: counted back from the time it is full, one point a recover_min minutes.</summary>
		public static int Stamina(Call c)
		{
			JObject user = c.Player.User;
			int max = (int)user["staMax"];
			DateTime full = State.Time((string)user["staRecTime"]);
			if (full <= c.State.Now)
			{
				return Math.Max((int)user["sta"], max);
			}
			return max - (int)Math.Ceiling((full - c.State.Now).TotalMinutes / (int)c.State.Master["recover_min"]);
		}

		/// <summary>Sets stamina now; it is full again after one recover_min a missing point.</summary>
		public static void SetStamina(Call c, int sta)
		{
			JObject user = c.Player.User;
			int missing = Math.Max(0, (int)user["staMax"] - sta);
			user["sta"] = sta;
			user["staRecTime"] = State.Date(c.State.Now.AddMinutes(missing * (int)c.State.Master["recover_min"]));
		}

		/// <summary>Takes the stamina a battle of the dungeon costs (Cost), or fails with the code when there is not enough.</summary>
		public static void TakeStamina(Call c, int dungeonId, int sta, int code)
		{
			sta = Stamina(c) - Cost(c, dungeonId, sta);
			if (sta < 0)
			{
				throw new Fail(code);
			}
			SetStamina(c, sta);
		}

		/// <summary>
		/// A floor's stamina as the client shows it (MenuUtility.GetStaminaCost): a stamina bonus of the dungeon open now
		/// takes its arg percent, then a player past the tutorial up to rank 30 (NOVICE_BOOST_LV) pays half; each at least 1.
		/// </summary>
		private static int Cost(Call c, int dungeonId, int sta)
		{
			JToken bonus = c.State.Master["bonuses"].FirstOrDefault(b => (int)b["dungId"] == dungeonId && (int)b["type"] == Code.BonusStamina && c.State.Open(b));
			if (sta > 0 && bonus != null)
			{
				sta = Math.Max((int)(sta * ((int)bonus["arg"] / 100f)), 1);
			}
			bool tutorial = c.Player.Tutorial != Code.TutorialFinish && c.Player.Tutorial != Code.TutorialSkip;
			if (sta > 0 && !tutorial && (int)c.Player.User["lv"] <= Code.NoviceBoostLv)
			{
				sta = Math.Max(sta / 2, 1);
			}
			return sta;
		}

		/// <summary>The floor the hash names, when it is the dungeon battle hash (dHash) the server issued.</summary>
		private static JObject Started(Call c, string hash, int code)
		{
			c.Player.CheckHash("dHash", hash, code);
			return c.State.Floor((int)c.Player.User["dFid"]);
		}

		/// <summary>The open floor of the dungeon asked for, or FailedBreakDungeon.</summary>
		private static JObject OpenFloor(Call c, int dungeonId, int floorId)
		{
			JObject dungeon = c.State.DungeonOfFloor(floorId);
			if (dungeon == null || (int)dungeon["id"] != dungeonId)
			{
				throw new Fail(Code.FailedBreakDungeon);
			}
			bool released = c.Player.Released.Any(d => (int)d["id"] == dungeonId && State.Time((string)d["endAt"]) > c.State.Now);
			if (!released && !c.State.Open(dungeon))
			{
				throw new Fail(Code.FailedDungeonExpired);
			}
			return c.State.Floor(floorId);
		}

		/// <summary>Starts a floor: takes its stamina and issues the battle hash the clear must bring back.</summary>
		private static object Break(Call c)
		{
			JObject floor = OpenFloor(c, c.Int("dung"), c.Int("floor"));
			c.Str("time");
			c.Ints("deck");
			c.Ints("pos");
			TakeStamina(c, c.Int("dung"), (int)floor["sta"], Code.FailedDecStamina);
			JObject user = c.Player.User;
			string hash = c.State.NewToken();
			user["dHash"] = hash;
			user["dDungId"] = c.Int("dung");
			user["dFid"] = (int)floor["id"];
			JArray history = (JArray)user["dHis"];
			JToken his = history.FirstOrDefault(h => (int)h["fid"] == (int)floor["id"]);
			if (his == null)
			{
				history.Add(new JObject { ["fid"] = floor["id"], ["breaked"] = 1, ["cleared"] = 0 });
			}
			else
			{
				his["breaked"] = (int)his["breaked"] + 1;
			}
			return Stage(c, floor, hash);
		}

		/// <summary>The stage of a floor: its dungeon's stage.</summary>
		private static JObject Stage(Call c, JObject floor, string hash)
		{
			return DungeonStage(c, c.State.DungeonOfFloor((int)floor["id"]), hash);
		}

		/// <summary>The stage of a dungeon (also the start of a multiplayer one): the dungeon with its floors and areas, the hash, and the stamina left.</summary>
		public static JObject DungeonStage(Call c, JObject dungeon, string hash)
		{
			return new JObject
			{
				["sId"] = dungeon["sId"], ["abCnt"] = dungeon["abCnt"], ["bgm"] = dungeon["bgm"], ["bgm2"] = dungeon["bgm2"], ["hash"] = hash,
				["bType"] = 0, ["bArgs"] = 0, ["staRecTime"] = c.Player.User["staRecTime"], ["sta"] = c.Player.User["sta"],
				["misClear"] = new JArray(), ["memoryLS"] = new JArray(), ["dungeon"] = dungeon, ["weather"] = 0,
			};
		}

		/// <summary>
		/// Clears the floor the hash was issued for: marks it cleared, gives its rewards and the slates found (up to the
		/// floor's slateMax), and names the next floor.
		/// </summary>
		private static object Clear(Call c)
		{
			JObject user = c.Player.User;
			JObject floor = Started(c, c.Str("hash"), Code.FailedClearDungeon);
			if (c.Int("dung") != (int)user["dDungId"] || c.Int("floor") != (int)floor["id"])
			{
				throw new Fail(Code.FailedClearDungeon);
			}
			int slate = Math.Min(Math.Max(c.Int("slate"), 0), (int)floor["slateMax"]);
			// The turn counts of each area, as lists "[0,0]" (GamePlayManager.GetTurns, GetDisplayTurns).
			c.Ints("turn");
			c.Ints("turnRemained");
			c.Player.EndHash("dHash");
			JToken his = user["dHis"].First(h => (int)h["fid"] == (int)floor["id"]);
			his["cleared"] = 1;
			bool rewarded = false;
			long coin = (long)user["coin"];
			int mstone = (int)user["mstone"];
			int bTicket = (int)user["bTicket"];
			List<JObject> units = new List<JObject>();
			foreach (JToken reward in floor["rewards"])
			{
				if (c.State.Roll(100) < (int)reward["prob"])
				{
					JObject given = new JObject { ["type"] = reward["type"], ["cnt"] = reward["cnt"] };
					if (State.Given(reward["unit"]))
					{
						given["id"] = reward["unit"]["mid"];
						given["monLv"] = reward["unit"]["monLv"];
					}
					units.AddRange(Shop.Give(c, given));
					rewarded = true;
				}
			}
			user["slate"] = (int)user["slate"] + slate;
			JObject next = c.State.Floor((int)floor["nFid"]);
			return new JObject
			{
				["lv"] = user["lv"], ["exp"] = user["exp"], ["gainLv"] = 0, ["gainExp"] = 0, ["upExp"] = new JArray(user["nowLvExp"], user["nextLvExp"]),
				["staMax"] = user["staMax"], ["costMax"] = user["costMax"],
				["coin"] = user["coin"], ["gainCoin"] = (long)user["coin"] - coin, ["mstone"] = user["mstone"], ["gainMstone"] = (int)user["mstone"] - mstone,
				["bTicket"] = user["bTicket"], ["gainBTicket"] = (int)user["bTicket"] - bTicket, ["slate"] = user["slate"], ["gainSlate"] = slate,
				["units"] = new JArray(units), ["bonuses"] = null, ["misClear"] = new JArray(), ["emblems"] = new JArray(),
				["reward"] = rewarded ? 1 : 0,
				["nDungId"] = next == null ? 0 : (int)c.State.DungeonOfFloor((int)next["id"])["id"], ["nFid"] = next == null ? 0 : (int)next["id"],
				["floorLimitation"] = null, ["bpBonusFlg"] = 0, ["bpBonusEnd"] = "",
			};
		}

		/// <summary>Continuing a lost battle of the floor the hash names costs stones.</summary>
		private static object Continue(Call c)
		{
			Started(c, c.Str("dHash"), Code.NoContinueError);
			c.Str("hash");
			Account.Spend(c.Player.User, "mstone", (int)c.State.World["costs"]["continue"], Code.BattleCantContinue);
			return null;
		}

		/// <summary>A slate-sheet reward: needs sCnt slates, once per reward.</summary>
		private static object SlateReward(Call c)
		{
			JObject user = c.Player.User;
			int id = c.Int("reId");
			JObject master = c.State.Row("slateRewards", id);
			if (master == null)
			{
				throw c.Missing();
			}
			JArray history = (JArray)user["slateReHis"];
			if (history.Any(h => (int)h == id))
			{
				throw new Fail(Code.SlateRewardAlreadyReceived);
			}
			if ((int)user["slate"] < (int)master["sCnt"])
			{
				throw new Fail(Code.SlateLackError);
			}
			history.Add(id);
			List<JObject> units = Shop.Give(c, new JObject { ["type"] = master["reType"], ["cnt"] = master["reCnt"] });
			return new
			{
				slate = user["slate"], coin = user["coin"], point = user["point"], mstone = user["mstone"], bTicket = user["bTicket"],
				staDrug = user["staDrug"], apDrug = user["apDrug"], monMax = user["monMax"], unit = units.FirstOrDefault(),
			};
		}

		/// <summary>Sends a unit on an expedition of the given hours in a free slot (seq 1 to slots, as the client counts them).</summary>
		private static object GoExplore(Call c)
		{
			int seq = c.Int("seq");
			int hour = c.Int("hour");
			int muid = c.Int("muid");
			if (c.Player.OwnUnit(muid) == null || hour <= 0 || seq < 1 || seq > (int)c.State.World["explore"]["slots"]
				|| c.Player.Explores.Any(e => (int)e["seq"] == seq || (int)e["muid"] == muid))
			{
				throw new Fail(Code.ExploreFailed);
			}
			JObject explore = new JObject
			{
				["seq"] = seq, ["hour"] = hour, ["muid"] = muid, ["hash"] = c.State.NewToken(), ["beginAt"] = c.State.NowText,
				["endAt"] = State.Date(c.State.Now.AddHours(hour)), ["gFlg"] = 0,
			};
			c.Player.Explores.Add(explore);
			return new { hash = explore["hash"], endAt = explore["endAt"] };
		}

		/// <summary>Ends a finished expedition: coins and points by the hour, and experience for the unit; a reward with no unit has muid 0.</summary>
		private static object AcquireExplore(Call c)
		{
			int seq = c.Int("seq");
			string hash = c.Str("hash");
			JObject explore = c.Player.Explores.FirstOrDefault(e => (int)e["seq"] == seq && (string)e["hash"] == hash);
			if (explore == null)
			{
				throw new Fail(Code.ExploreDataNotFound);
			}
			if (State.Time((string)explore["endAt"]) > c.State.Now)
			{
				throw new Fail(Code.ExploreNowProcessing);
			}
			c.Player.Explores.Remove(explore);
			JObject user = c.Player.User;
			JToken perHour = c.State.World["explore"];
			int hour = (int)explore["hour"];
			int coin = (int)perHour["coin"] * hour;
			int point = (int)perHour["point"] * hour;
			user["coin"] = (long)user["coin"] + coin;
			user["point"] = (int)user["point"] + point;
			JObject unit = c.Player.OwnUnit((int)explore["muid"]);
			if (unit != null)
			{
				unit["monExp"] = (int)unit["monExp"] + (int)perHour["exp"] * hour;
				Units.LevelUps(c.State.Unit((int)unit["mid"]), unit);
			}
			return new
			{
				coin = user["coin"], point = user["point"], bTicket = user["bTicket"], muid = explore["muid"],
				lv = unit?["monLv"] ?? 0, exp = unit?["monExp"] ?? 0, explore = new[] { new { coin, point, ticket = 0, unit = new { mid = 0, muid = 0 } } },
				misClear = new JArray(),
			};
		}

		private static JToken Foe(Call c)
		{
			int buid = c.Int("buid");
			JToken foe = c.State.World["battleUsers"].FirstOrDefault(u => (int)u["id"] == buid);
			if (foe == null)
			{
				throw new Fail(Code.BattleCantStart);
			}
			return foe;
		}

		/// <summary>A ranking battle against another player's deck, paid with a battle ticket or stones.</summary>
		private static object Fight(Call c)
		{
			JObject user = c.Player.User;
			JToken foe = Foe(c);
			c.Str("time");
			int tickets = c.Int("bTicket");
			if (c.Int("useStone") == 1)
			{
				Account.Spend(user, "mstone", (int)c.State.World["costs"]["rankingBattle"], Code.BattleCantStart);
			}
			else
			{
				Account.Spend(user, "bTicket", Math.Max(tickets, 1), Code.BattleLackOfVsTicket);
			}
			string hash = c.State.NewToken();
			user["bHash"] = hash;
			c.Player.Own["battle"] = new JObject { ["buid"] = foe["id"], ["useStone"] = c.Int("useStone"), ["bet"] = tickets };
			return FightStage(c, foe, hash);
		}

		private static object FightStage(Call c, JToken foe, string hash)
		{
			return new JObject
			{
				["sId"] = c.State.World["battleStage"], ["abCnt"] = 1, ["bgm"] = 0, ["bgm2"] = 0, ["hash"] = hash,
				["target"] = foe["deck"], ["onFieldItems"] = new JArray(), ["offFieldItems"] = new JArray(), ["intruder"] = null,
			};
		}

		/// <summary>Ends the ranking battle the hash names; a win gives battle points.</summary>
		private static object FinishFight(Call c)
		{
			JObject user = c.Player.User;
			c.Player.CheckHash("bHash", c.Str("hash"), Code.BattleCantClear);
			JObject battle = (JObject)c.Player.Own["battle"];
			if (c.Int("buid") != (int)battle["buid"])
			{
				throw new Fail(Code.BattleCantClear);
			}
			bool win = c.Int("rslt") == Code.BattleWin;
			c.Player.EndHash("bHash");
			JObject guildUser = (JObject)c.Player.Own["guildUser"];
			int up = win ? (int)c.State.World["battleWinPoint"] : 0;
			guildUser["avblBPoint"] = (int)guildUser["avblBPoint"] + up;
			guildUser["rgeBPoint"] = (int)guildUser["rgeBPoint"] + up;
			return new
			{
				bGid = 0, bonusFlg = 0, upPoint = 0, upBPoint = up, upClv = 0, upBP = new JArray(), point = user["point"],
				avblBPoint = guildUser["avblBPoint"], rgeBPoint = guildUser["rgeBPoint"], bClass = guildUser["bClass"], coin = user["coin"],
				bTicket = user["bTicket"], staDrug = user["staDrug"], inBonuses = new JArray(), units = new JArray(), apDrug = user["apDrug"],
				useStone = battle["useStone"],
			};
		}

		/// <summary>One page (20 a page, from 1) of the battle ranking: the other players and this one, by battle points.</summary>
		private static object Ranking(Call c)
		{
			const int per = 20;
			int page = Math.Max(c.SegInt(0), 1);
			JObject user = c.Player.User;
			JObject me = new JObject
			{
				["id"] = c.Player.Uid, ["name"] = user["name"], ["lv"] = user["lv"], ["attr"] = user["attr"],
				["lMid"] = c.Player.Leader?["mid"] ?? 0,
				["rgeBPoint"] = c.Player.Own["guildUser"]["rgeBPoint"], ["dPoint"] = 0, ["vCogs"] = user["vCogs"], ["vEmbs"] = user["vEmbs"],
			};
			List<JToken> sorted = c.State.World["battleUsers"].Append(me).OrderByDescending(e => (int)e["rgeBPoint"]).ToList();
			JArray ranking = new JArray();
			for (int i = (page - 1) * per; i < sorted.Count && ranking.Count < per; i++)
			{
				JToken e = sorted[i];
				ranking.Add(new JObject
				{
					["id"] = e["id"], ["name"] = e["name"], ["lv"] = e["lv"], ["attr"] = e["attr"], ["rank"] = i + 1, ["lMid"] = e["lMid"],
					["rgeBPoint"] = e["rgeBPoint"], ["dPoint"] = e["dPoint"], ["vCogs"] = e["vCogs"], ["vEmbs"] = e["vEmbs"],
				});
			}
			return new { totFlg = 1, ranking, per, total = sorted.Count, sPage = page };
		}
	}
}
