// The game server's stand-in: guild and guild battle (GvM) calls. Guilds and the people in them (other than
// registered players) come from world.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Guilds
	{
		/// <summary>GameUtility.GuildStatusJoining: a join request is waiting.</summary>
		private const int Joining = 1;

		/// <summary>The nurture types by GameUtility.NurtureType (None, HP, Atk, Crit), by the GuildModel arrays that hold them.</summary>
		private static readonly string[] Nurtures = { null, "hp", "atk", "critical" };

		// The places in a GuildModel nurture array.
		private const int Exp = 0;
		private const int Lv = 1;
		private const int ExpOfLv = 2;
		private const int ExpOfNextLv = 3;
		private const int Buff = 4;
		private const int LimitBreak = 5;

		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["getUserGuild"] = c => new { user = c.Player.Own["guildUser"], guild = View(c, Mine(c) ?? Requested(c)) };
			apis["createGuild"] = Create;
			apis["searchGuild"] = Search;
			apis["requestGuild"] = Request;
			apis["autoGuildRequest"] = c => { JObject g = Mastered(c); g["auto"] = c.Int("auto"); return new { gid = g["id"] }; };
			apis["cancelGuildRequest"] = CancelRequest;
			apis["acceptGuildRequest"] = Accept;
			apis["getGuildRequests"] = c => new { users = Mastered(c, (long)c.SegInt(0))["requests"].Select(r => Asking(c, r)) };
			apis["inviteGuildMember"] = Invite;
			apis["searchInviteMember"] = SearchMember;
			apis["cancelUserInvite"] = c => { Take(Mastered(c)["invites"], c.Int("ruid"), Code.GuildMasterInviteCancelFailed); c.Str("mid"); return null; };
			apis["getGuildInvitations"] = c => new { guilds = All(c).Where(g => g["invites"].Any(i => (int)i["uid"] == c.Player.Uid)).Select(g => ListItem(c, g)) };
			apis["getUserInvitations"] = c => new { users = Mastered(c, (long)c.SegInt(0))["invites"].Select(r => Asking(c, r)) };
			apis["acceptGuildInvitation"] = AcceptInvitation;
			apis["getGuildMembers"] = Members;
			apis["changeGuildName"] = c => { string name = c.Str("name"); Named(c, name, Code.GuildNameChangeFailed); Mastered(c)["name"] = name; return null; };
			apis["changeGuildPolicy"] = c => { Mastered(c)["policy"] = new JArray(c.Ints("policy")); return null; };
			apis["changeGuildDismissSt"] = DismissSt;
			apis["changeGuildMaster"] = ChangeMaster;
			apis["dismissGuildMember"] = Dismiss;
			apis["leaveGuild"] = Leave;
			apis["dissolveGuild"] = Dissolve;
			apis["nurtureGuild"] = Nurture;
			apis["getGuildRanking"] = c => Ranking(c, c.SegInt(1));
			apis["getGuildRewardData"] = c => new { rewards = c.State.World["guildRewards"] };
			apis["getGvmBattle"] = c => GvmBattle(c, Joined(c, c.SegInt(0)));
			apis["getGvmCont"] = GvmCont;
			apis["getGvmLog"] = GvmLog;
			apis["getGvmMembers"] = c => new { users = Joined(c, c.SegInt(0))["members"].Where(u => (int)u != c.Player.Uid).Select(u => GvmMember(c, (int)u)) };
			apis["getGvmRewardData"] = c => { Joined(c, c.SegInt(0)); return new { rewards = c.State.World["gvmRewards"] }; };
			apis["battleGvm"] = BattleGvm;
			apis["battleGvmRes"] = c => { Hashed(c); return GvmStage(c, Mine(c), c.Str("hash")); };
			apis["finishGvm"] = FinishGvm;
		}

		private static IEnumerable<JObject> All(Call c)
		{
			return c.State.World["guilds"].Children<JObject>();
		}

		private static JObject Find(Call c, long gid)
		{
			JObject guild = All(c).FirstOrDefault(g => (long)g["id"] == gid);
			if (guild == null)
			{
				throw new Fail(Code.GuildNotFound);
			}
			return guild;
		}

		/// <summary>The guild the player is in, or null.</summary>
		private static JObject Mine(Call c)
		{
			return All(c).FirstOrDefault(g => g["members"].Any(u => (int)u == c.Player.Uid));
		}

		private static JObject Requested(Call c)
		{
			return All(c).FirstOrDefault(g => g["requests"].Any(r => (int)r["uid"] == c.Player.Uid));
		}

		/// <summary>The player's guild, which must be the one the call names (gid when no id is given).</summary>
		private static JObject Joined(Call c, long gid = -1)
		{
			JObject guild = Mine(c);
			if (guild == null || (long)guild["id"] != (gid < 0 ? c.Long("gid") : gid))
			{
				throw new Fail(Code.GuildHasGone);
			}
			return guild;
		}

		/// <summary>The player's guild, when the player is its master.</summary>
		private static JObject Mastered(Call c, long gid = -1)
		{
			JObject guild = Joined(c, gid);
			if ((int)guild["mUid"] != c.Player.Uid)
			{
				throw new Fail(Code.RequestAuthErr);
			}
			return guild;
		}

		/// <summary>A person by uid: a registered player, or one of world.json's people.</summary>
		private static JObject Person(Call c, int uid)
		{
			Player player = c.State.FindUser(uid);
			if (player == null)
			{
				return c.State.World["people"].Children<JObject>().FirstOrDefault(p => (int)p["uid"] == uid);
			}
			JObject user = player.User;
			JObject guildUser = (JObject)player.Own["guildUser"];
			JToken leader = player.Leader;
			return new JObject
			{
				["uid"] = uid, ["name"] = user["name"], ["lv"] = user["lv"], ["attr"] = user["attr"], ["lMid"] = leader?["mid"] ?? 0,
				["lMonLv"] = leader?["monLv"] ?? 0, ["lMonSlv"] = leader?["monSlv"] ?? 0, ["rgeBPoint"] = guildUser["rgeBPoint"],
				["dailyBPoint"] = 0, ["accessedAt"] = c.State.NowText, ["vCogs"] = user["vCogs"], ["vEmbs"] = user["vEmbs"],
			};
		}

		private static long Epoch(Call c, string date)
		{
			return new DateTimeOffset(State.Time(date)).ToUnixTimeSeconds();
		}

		/// <summary>A guild as getUserGuild answers it (GuildModel), with what this player may do in it.</summary>
		private static JObject View(Call c, JObject guild)
		{
			JObject view = (JObject)c.State.World["guildDefaults"].DeepClone();
			if (guild == null)
			{
				return view;
			}
			foreach (JProperty field in view.Properties().ToList())
			{
				if (guild[field.Name] != null)
				{
					field.Value = guild[field.Name].DeepClone();
				}
			}
			JObject master = Person(c, (int)guild["mUid"]);
			bool isMaster = (int)guild["mUid"] == c.Player.Uid;
			bool member = guild["members"].Any(u => (int)u == c.Player.Uid);
			view["mName"] = master["name"];
			view["mLMid"] = master["lMid"];
			view["mCnt"] = guild["members"].Count();
			view["kickFlg"] = isMaster ? 1 : 0;
			view["leaveFlg"] = member && !isMaster ? 1 : 0;
			view["nurtureFlg"] = member ? 1 : 0;
			view["cm"] = isMaster && (int?)c.Player.Own["guildUser"]["becameMaster"] == 1 ? 1 : 0;
			return view;
		}

		/// <summary>A guild as the search and invitation lists show it (GuildListModel).</summary>
		private static JObject ListItem(Call c, JObject guild)
		{
			JObject master = Person(c, (int)guild["mUid"]);
			return new JObject
			{
				["gid"] = guild["id"], ["gName"] = guild["name"], ["gLv"] = guild["lv"], ["uName"] = master["name"], ["uLMid"] = master["lMid"],
				["gCnt"] = guild["members"].Count(), ["gMaxCnt"] = guild["maxMCnt"], ["gCreatedAt"] = guild["createdAt"], ["gPolicy"] = guild["policy"],
				["gDismissSt"] = guild["dismissSt"], ["gAutoFlg"] = guild["auto"], ["hp"] = guild["hp"], ["atk"] = guild["atk"], ["critical"] = guild["critical"],
			};
		}

		/// <summary>A person as the request, recruit and invitation lists show them (GuildRequestMemberModel).</summary>
		private static JObject Asking(Call c, JToken entry)
		{
			JObject person = Person(c, (int)entry["uid"]);
			return new JObject
			{
				["uid"] = person["uid"], ["mailId"] = entry["mailId"], ["name"] = person["name"], ["lv"] = person["lv"], ["attr"] = person["attr"],
				["lMid"] = person["lMid"], ["rgeBPoint"] = person["rgeBPoint"], ["dailyBPoint"] = person["dailyBPoint"],
				["accessedAt"] = Epoch(c, (string)person["accessedAt"]), ["vCogs"] = person["vCogs"], ["vEmbs"] = person["vEmbs"],
			};
		}

		/// <summary>A person as the member searches show them (GuildSimpleMemberListModel).</summary>
		private static JObject Simple(Call c, int uid)
		{
			JObject person = Person(c, uid);
			return new JObject
			{
				["id"] = uid, ["name"] = person["name"], ["lv"] = person["lv"], ["attr"] = person["attr"], ["lMid"] = person["lMid"],
				["rgeBPoint"] = person["rgeBPoint"], ["dailyBPoint"] = person["dailyBPoint"], ["accessedAt"] = Epoch(c, (string)person["accessedAt"]),
				["vCogs"] = person["vCogs"], ["vEmbs"] = person["vEmbs"],
			};
		}

		/// <summary>A member as getGuildMembers shows them (GuildMemberModel).</summary>
		private static JObject Member(Call c, int uid)
		{
			JObject person = (JObject)Person(c, uid).DeepClone();
			foreach (string field in new[] { "sub1Mid", "sub1Lv", "sub1Slv", "sub2Mid", "sub2Lv", "sub2Slv", "sub3Mid", "sub3Lv", "sub3Slv" })
			{
				person[field] = person[field] ?? 0;
			}
			return person;
		}

		private static void Named(Call c, string name, int code)
		{
			if (string.IsNullOrWhiteSpace(name) || name.Length > (int)c.State.World["nameMax"] || All(c).Any(g => (string)g["name"] == name))
			{
				throw new Fail(code);
			}
		}

		/// <summary>Whether the uid is a member of some guild.</summary>
		private static bool InGuild(Call c, int uid)
		{
			return All(c).Any(g => g["members"].Any(u => (int)u == uid));
		}

		private static void NotInGuild(Call c, Player player)
		{
			if (InGuild(c, player.Uid))
			{
				throw new Fail(Code.GuildAlreadyJoined);
			}
		}

		/// <summary>Someone joins: their requests and invitations elsewhere end.</summary>
		private static void Join(Call c, JObject guild, int uid)
		{
			if (guild["members"].Count() >= (int)guild["maxMCnt"])
			{
				throw new Fail(Code.GuildMemberFull);
			}
			foreach (JObject other in All(c))
			{
				foreach (JToken entry in other["requests"].Concat(other["invites"]).Where(r => (int)r["uid"] == uid).ToList())
				{
					entry.Remove();
				}
			}
			((JArray)guild["members"]).Add(uid);
			SetStatus(c, uid, 0);
		}

		private static void SetStatus(Call c, int uid, int status)
		{
			Player player = c.State.FindUser(uid);
			if (player != null)
			{
				player.Own["guildUser"]["guildSt"] = status;
			}
		}

		/// <summary>Takes the entry of a uid out of a request or invitation list, or fails.</summary>
		private static void Take(JToken list, int uid, int code)
		{
			JToken entry = list.FirstOrDefault(r => (int)r["uid"] == uid);
			if (entry == null)
			{
				throw new Fail(code);
			}
			entry.Remove();
		}

		private static object Create(Call c)
		{
			string name = c.Str("name");
			int dismissSt = c.Int("dismissSt");
			List<int> policy = c.Ints("policy");
			NotInGuild(c, c.Player);
			Named(c, name, Code.GuildCreateFailed);
			long id = All(c).Max(g => (long)g["id"]) + 1;
			JObject guild = (JObject)c.State.World["guildDefaults"].DeepClone();
			guild["id"] = id;
			guild["name"] = name;
			guild["lv"] = 1;
			guild["mUid"] = c.Player.Uid;
			guild["maxMCnt"] = c.State.World["guildMax"];
			guild["createdAt"] = Epoch(c, c.State.NowText);
			guild["policy"] = new JArray(policy);
			guild["dismissSt"] = dismissSt;
			guild["members"] = new JArray();
			guild["requests"] = new JArray();
			guild["invites"] = new JArray();
			guild["gvm"] = c.State.World["gvmDefaults"].DeepClone();
			((JArray)c.State.World["guilds"]).Add(guild);
			Join(c, guild, c.Player.Uid);
			return new { gid = id };
		}

		/// <summary>Guilds by id or name (type 3 sends no prm: every guild with room).</summary>
		private static object Search(Call c)
		{
			int type = c.Int("type");
			string prm = type == 3 ? null : c.Str("prm");
			IEnumerable<JObject> found = All(c).Where(g => g["members"].Count() < (int)g["maxMCnt"]);
			if (type == 2)
			{
				found = All(c).Where(g => g["members"].Any(u => ((string)u) == prm));
			}
			else if (prm != null)
			{
				found = All(c).Where(g => ((string)g["id"]) == prm || ((string)g["name"]).Contains(prm));
			}
			return new { guilds = found.Select(g => ListItem(c, g)) };
		}

		/// <summary>A join request; a guild set to accept automatically takes the player at once.</summary>
		private static object Request(Call c)
		{
			JObject guild = Find(c, c.Long("gid"));
			NotInGuild(c, c.Player);
			if (Requested(c) != null)
			{
				throw new Fail(Code.GuildUserAlreadyRequested);
			}
			if ((int)guild["auto"] != 0)
			{
				Join(c, guild, c.Player.Uid);
			}
			else
			{
				if (guild["members"].Count() >= (int)guild["maxMCnt"])
				{
					throw new Fail(Code.GuildMemberFull);
				}
				((JArray)guild["requests"]).Add(new JObject { ["uid"] = c.Player.Uid, ["mailId"] = NextMail(c) });
				SetStatus(c, c.Player.Uid, Joining);
			}
			return new { members = guild["members"].Select(u => Simple(c, (int)u)) };
		}

		private static long NextMail(Call c)
		{
			long id = (long)c.State.World["nextMailId"];
			c.State.World["nextMailId"] = id + 1;
			return id;
		}

		/// <summary>The player withdraws their own request (ruid = themselves), or a master turns one down.</summary>
		private static object CancelRequest(Call c)
		{
			int ruid = c.Int("ruid");
			JObject guild = ruid == c.Player.Uid ? Requested(c) : Mine(c);
			if (guild == null || (ruid != c.Player.Uid && (int)guild["mUid"] != c.Player.Uid))
			{
				throw new Fail(Code.GuildJoinCancelFailed);
			}
			Take(guild["requests"], ruid, Code.GuildJoinCancelFailed);
			SetStatus(c, ruid, 0);
			return null;
		}

		private static object Accept(Call c)
		{
			JObject guild = Mastered(c);
			int ruid = c.Int("ruid");
			c.Str("mailId");
			if (!guild["requests"].Any(r => (int)r["uid"] == ruid))
			{
				throw new Fail(Code.GuildAcceptFailed);
			}
			Join(c, guild, ruid);
			return new { members = guild["members"].Select(u => Simple(c, (int)u)) };
		}

		private static object Invite(Call c)
		{
			JObject guild = Mastered(c);
			int iuid = c.Int("iuid");
			if (Person(c, iuid) == null || InGuild(c, iuid) || guild["invites"].Any(i => (int)i["uid"] == iuid))
			{
				throw new Fail(Code.GuildMasterInviteFailed);
			}
			((JArray)guild["invites"]).Add(new JObject { ["uid"] = iuid, ["mailId"] = NextMail(c) });
			return null;
		}

		/// <summary>People in no guild: the one with the given id (type 1), or all.</summary>
		private static object SearchMember(Call c)
		{
			Mastered(c);
			int type = c.Int("type");
			IEnumerable<int> uids = c.State.Players.Select(p => p.Uid).Concat(c.State.World["people"].Select(p => (int)p["uid"]))
				.Where(u => !InGuild(c, u));
			if (type == 1)
			{
				int prm = c.Int("prm");
				uids = uids.Where(u => u == prm);
			}
			return new { users = uids.Select(u => Simple(c, u)) };
		}

		private static object AcceptInvitation(Call c)
		{
			JObject guild = Find(c, c.Long("gid"));
			NotInGuild(c, c.Player);
			if (!guild["invites"].Any(i => (int)i["uid"] == c.Player.Uid))
			{
				throw new Fail(Code.GuildNotFound);
			}
			Join(c, guild, c.Player.Uid);
			return null;
		}

		/// <summary>The members of the player's guild, from start, count of them.</summary>
		private static object Members(Call c)
		{
			JObject guild = Mine(c);
			if (guild == null)
			{
				throw new Fail(Code.GuildHasGone);
			}
			return new { users = guild["members"].Skip(c.SegInt(0)).Take(c.SegInt(1)).Select(u => Member(c, (int)u)) };
		}

		private static object DismissSt(Call c)
		{
			JObject guild = Mastered(c);
			int stance = c.Int("stance");
			if (stance == (int)guild["dismissSt"])
			{
				throw new Fail(Code.GuildDismissStAlreadySet);
			}
			guild["dismissSt"] = stance;
			guild["policy"] = new JArray(c.Ints("policy"));
			return null;
		}

		private static object ChangeMaster(Call c)
		{
			JObject guild = Mastered(c);
			int cuid = c.Int("cuid");
			if (cuid == c.Player.Uid || !guild["members"].Any(u => (int)u == cuid))
			{
				throw new Fail(Code.GuildChangeMasterFailed);
			}
			guild["mUid"] = cuid;
			Player next = c.State.FindUser(cuid);
			if (next != null)
			{
				next.Own["guildUser"]["becameMaster"] = 1;
			}
			return null;
		}

		private static object Dismiss(Call c)
		{
			JObject guild = Mastered(c);
			int duid = c.Int("duid");
			JToken member = guild["members"].FirstOrDefault(u => (int)u == duid);
			if (member == null || duid == c.Player.Uid)
			{
				throw new Fail(Code.GuildMasterKickFailed);
			}
			member.Remove();
			return null;
		}

		/// <summary>A member leaves; the master must hand the guild over or dissolve it instead.</summary>
		private static object Leave(Call c)
		{
			JObject guild = Joined(c);
			if ((int)guild["mUid"] == c.Player.Uid)
			{
				throw new Fail(Code.GuildUserLeaveFailed);
			}
			guild["members"].First(u => (int)u == c.Player.Uid).Remove();
			return null;
		}

		private static object Dissolve(Call c)
		{
			JObject guild = Mastered(c);
			if (guild["members"].Count() > 1)
			{
				throw new Fail(Code.GuildMasterDissolveFailed);
			}
			guild.Remove();
			return null;
		}

		/// <summary>
		/// Puts battle points into one of the guild's strengths (type: GameUtility.NurtureType): its experience
		/// grows, its level rises by world.json's nurture table, and the guild's level is 1 and the sum of them.
		/// </summary>
		private static object Nurture(Call c)
		{
			JObject guild = Joined(c);
			int type = c.Int("type");
			int point = c.Int("point");
			if (type < 1 || type >= Nurtures.Length || point <= 0)
			{
				throw c.Missing();
			}
			JObject guildUser = (JObject)c.Player.Own["guildUser"];
			Account.Spend(guildUser, "avblBPoint", point, Code.GuildNurturePointFailed);
			JArray nurture = (JArray)guild[Nurtures[type]];
			JArray steps = (JArray)c.State.World["nurtureExp"];
			nurture[Exp] = (int)nurture[Exp] + point;
			while ((int)nurture[Lv] < steps.Count && (int)nurture[Exp] >= (int)steps[(int)nurture[Lv]])
			{
				nurture[Lv] = (int)nurture[Lv] + 1;
			}
			int lv = (int)nurture[Lv];
			nurture[ExpOfLv] = lv > 0 ? steps[lv - 1] : 0;
			nurture[ExpOfNextLv] = lv < steps.Count ? steps[lv] : steps.Last;
			nurture[Buff] = lv;
			guild["lv"] = 1 + Nurtures.Skip(1).Sum(n => (int)guild[n][Lv]);
			guild["bPoint"] = (int)guild["bPoint"] + point;
			return new
			{
				lv, buff = nurture[Buff], nLv = guild["lv"], exp = nurture[Exp], nowExp = nurture[ExpOfLv], nextExp = nurture[ExpOfNextLv],
				lbFlg = nurture[LimitBreak], avblBPoint = guildUser["avblBPoint"],
			};
		}

		/// <summary>Guilds by battle points, 20 a page.</summary>
		private static object Ranking(Call c, int page)
		{
			const int per = 20;
			List<JObject> sorted = All(c).OrderByDescending(g => (int)g["bPoint"]).ToList();
			JArray ranking = new JArray();
			for (int i = Math.Max(page - 1, 0) * per; i < sorted.Count && ranking.Count < per; i++)
			{
				JObject guild = sorted[i];
				ranking.Add(new JObject
				{
					["id"] = guild["id"], ["lv"] = guild["lv"], ["rank"] = i + 1, ["uLMid"] = Person(c, (int)guild["mUid"])["lMid"],
					["name"] = guild["name"], ["point"] = guild["bPoint"], ["dPoint"] = 0,
				});
			}
			return new { totFlg = 1, ranking, per, total = sorted.Count, sPage = Math.Max(page, 1) };
		}

		/// <summary>Guild AP now: counted back from the time it is full, one a world.json apRecoverMin minutes.</summary>
		private static int Ap(Call c)
		{
			JObject guildUser = (JObject)c.Player.Own["guildUser"];
			string recTime = (string)guildUser["apRecTime"];
			int max = (int)guildUser["apMax"];
			if (string.IsNullOrEmpty(recTime) || State.Time(recTime) <= c.State.Now)
			{
				return max;
			}
			return max - (int)Math.Ceiling((State.Time(recTime) - c.State.Now).TotalMinutes / (int)c.State.World["apRecoverMin"]);
		}

		private static object GvmBattle(Call c, JObject guild)
		{
			JObject gvm = (JObject)guild["gvm"];
			JObject boss = (JObject)gvm["gMonster"];
			return new
			{
				ap3PurUp = gvm["apPurUp"], ap2PurUp = gvm["apPurUp"], ap1PurUp = gvm["apPurUp"], gunInfo = gvm["gunInfo"], gvmFlg = 1,
				gvmRge = c.Player.User["gvmRge"], gMonster = boss, mid = boss["id"], monLv = boss["lv"], monHp = gvm["hp"], monCnt = boss["cnt"],
				totalMonCnt = gvm["totalMonCnt"], comboCnt = gvm["comboCnt"], comboAt = gvm["comboAt"], usedApCnt = gvm["usedAp"], rewardAPCnt = 0,
				okCnt = gvm["okCnt"],
			};
		}

		private static JObject GvmUser(Call c, int uid, string field, long value)
		{
			JObject person = (JObject)Person(c, uid).DeepClone();
			person[field] = value;
			return person;
		}

		/// <summary>Who did most in this guild's battle: the biggest hit, the most damage, the most challenges, the most help.</summary>
		private static object GvmCont(Call c)
		{
			JObject guild = Joined(c, c.SegInt(0));
			c.SegInt(1);
			JObject gvm = (JObject)guild["gvm"];
			JObject[] records = gvm["records"].Children<JObject>().ToArray();
			Func<string, string, JObject> top = (key, field) =>
			{
				JObject best = records.OrderByDescending(r => (long)r[key]).FirstOrDefault();
				return best == null ? null : GvmUser(c, (int)best["uid"], field, (long)best[key]);
			};
			return new
			{
				beginAt = c.Player.User["gvmRge"]["beginAt"], endAt = c.Player.User["gvmRge"]["endAt"], mDamageUser = top("max", "maxDamage"),
				tDamageUser = top("total", "totDamage"), mChallengeUser = top("count", "mChallenge"), mUsedUser = top("used", "mUsed"),
			};
		}

		private static object GvmLog(Call c)
		{
			JObject guild = Joined(c, c.SegInt(0));
			int page = Math.Max(c.SegInt(1), 1);
			const int per = 20;
			JArray logs = (JArray)guild["gvm"]["logs"];
			return new { logFlg = 1, logs = logs.Reverse().Skip((page - 1) * per).Take(per), per, total = logs.Count, sPage = page };
		}

		private static JObject GvmMember(Call c, int uid)
		{
			JObject person = Person(c, uid);
			return new JObject
			{
				["gid"] = Mine(c)["id"], ["uid"] = uid, ["mflg"] = 1, ["name"] = person["name"], ["lv"] = person["lv"], ["attr"] = person["attr"],
				["lMid"] = person["lMid"], ["lMonLv"] = person["lMonLv"] ?? 1, ["lMonSlv"] = person["lMonSlv"] ?? 1, ["lMonAttr"] = new JArray(0, 0),
				["lMonBadges"] = new JArray(), ["lMonEquipBadges"] = new JArray(), ["vCogs"] = person["vCogs"], ["vEmbs"] = person["vEmbs"],
				["displayAt"] = person["accessedAt"], ["gvmAt"] = "", ["accessedAt"] = Epoch(c, (string)person["accessedAt"]),
			};
		}

		private static JObject GvmStage(Call c, JObject guild, string hash)
		{
			JObject gvm = (JObject)guild["gvm"];
			JObject boss = (JObject)gvm["gMonster"];
			JArray purUp = (JArray)gvm["apPurUp"];
			return new JObject
			{
				["sId"] = gvm["sId"], ["abCnt"] = 1, ["bgm"] = 0, ["bgm2"] = 0, ["hash"] = hash, ["apPur"] = c.Player.Own["guildUser"]["apPur"],
				["ap3PurUp"] = purUp, ["ap2PurUp"] = purUp, ["ap1PurUp"] = purUp, ["gunUp"] = gvm["gunInfo"], ["comboMinUp"] = 0, ["comboMaxUp"] = 0,
				["gMonster"] = new JObject
				{
					["id"] = boss["id"], ["hp"] = gvm["hp"], ["lv"] = boss["lv"], ["stun"] = 0, ["badges"] = boss["badges"],
					["subMonsters"] = new JArray(), ["turn"] = boss["turn"],
				},
				["apRecTime"] = c.Player.Own["guildUser"]["apRecTime"], ["bChgeName"] = "", ["bChgeMid"] = 0, ["comboCnt"] = gvm["comboCnt"],
				["comboBuff"] = new JArray(), ["okFlg"] = 1,
			};
		}

		/// <summary>A guild battle: spends AP (ap) and issues the battle hash.</summary>
		private static object BattleGvm(Call c)
		{
			JObject guild = Joined(c);
			int ap = c.Int("ap");
			c.Str("deck");
			c.Str("battleAt");
			int now = Ap(c);
			if (ap <= 0 || now < ap)
			{
				throw new Fail(Code.GvmLackOfAp);
			}
			JObject guildUser = (JObject)c.Player.Own["guildUser"];
			int missing = (int)guildUser["apMax"] - (now - ap);
			guildUser["apRecTime"] = State.Date(c.State.Now.AddMinutes(missing * (int)c.State.World["apRecoverMin"]));
			guildUser["apPur"] = Math.Max((int)guildUser["apPur"] - ap, 0);
			guild["gvm"]["usedAp"] = (int)guild["gvm"]["usedAp"] + ap;
			string hash = c.State.NewToken();
			c.Player.User["gHash"] = hash;
			return GvmStage(c, guild, hash);
		}

		private static void Hashed(Call c)
		{
			c.Player.CheckHash("gHash", c.Str("hash"), Code.GvmRebreakFailed);
			if (Mine(c) == null)
			{
				throw new Fail(Code.GvmRebreakFailed);
			}
		}

		/// <summary>
		/// Ends the guild battle the hash names: the damage dealt (sent encoded as the bm library encodes it) comes off
		/// the boss, and the battle is logged.
		/// </summary>
		private static object FinishGvm(Call c)
		{
			c.Player.CheckHash("gHash", c.Str("hash"), Code.GvmClearFailed);
			JObject guild = Joined(c);
			c.Int("turn");
			c.Int("rslt");
			long damage = Math.Max(0, c.Long("atk") ^ Code.DamageMask);
			JObject gvm = (JObject)guild["gvm"];
			gvm["hp"] = Math.Max(0, (long)gvm["hp"] - damage);
			JObject record = gvm["records"].Children<JObject>().FirstOrDefault(r => (int)r["uid"] == c.Player.Uid);
			if (record == null)
			{
				record = new JObject { ["uid"] = c.Player.Uid, ["max"] = 0L, ["total"] = 0L, ["count"] = 0L, ["used"] = 0L };
				((JArray)gvm["records"]).Add(record);
			}
			record["max"] = Math.Max((long)record["max"], damage);
			record["total"] = (long)record["total"] + damage;
			record["count"] = (long)record["count"] + 1;
			((JArray)gvm["logs"]).Add(new JObject
			{
				["type"] = 0, ["prm1"] = c.Player.User["name"], ["prm2"] = damage, ["prm3"] = gvm["hp"], ["prm4"] = 0, ["createdAt"] = c.State.NowText,
			});
			c.Player.EndHash("gHash");
			JObject guildUser = (JObject)c.Player.Own["guildUser"];
			return new { ap = Ap(c), apPur = guildUser["apPur"], apRecTime = guildUser["apRecTime"], hp = gvm["hp"], misClear = new JArray() };
		}
	}
}
