// The game server's stand-in: title, account, device move, tutorial and user calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Account
	{
		public static void Add(Dictionary<string, Func<Call, object>> apis)
		{
			apis["register"] = Register;
			apis["login"] = Login;
			apis["getReturnTitleVersion"] = c => { c.Int("otype"); return null; };
			apis["setUserInfo"] = SetUserInfo;
			apis["recErrLog"] = c => { c.Player.ErrorLogs.Add(c.Str("errMsg")); return null; };
			apis["changeName"] = ChangeName;
			apis["getMdCode"] = GetMdCode;
			apis["certifyMdCode"] = CertifyMdCode;
			apis["moveDevice"] = MoveDevice;
			apis["getSecretCode"] = c => new { sCode = c.Player.Uid.ToString("D8") + c.State.NewToken().Substring(0, 4) };
			apis["saveTutorialHistory"] = SaveTutorialHistory;
			apis["saveDialogHistory"] = SaveDialogHistory;
			apis["getUserData"] = c => { c.SegInt(0); return Shop.LoginBonusToday(c); };
			apis["getUserRTData"] = UserRTData;
			apis["getUserAchievement"] = c => new { acvs = c.Player.Own["acvs"] };
			apis["changeCognomen"] = c => Show(c, "vCogs", "cogs");
			apis["changeEmblem"] = c => Show(c, "vEmbs", "embs");
			apis["recoverSta"] = RecoverStamina;
			apis["recoverAp"] = RecoverAp;
			apis["recoverData"] = RecoverData;
			apis["extMonsterBox"] = ExtMonsterBox;
		}

		/// <summary>A device registers once; again it gets AddedUserData, and the client goes on to log in.</summary>
		private static object Register(Call c)
		{
			string duid = c.Str("duid");
			c.Int("otype");
			c.Cc = (int)c.State.World["cc"];
			if (c.State.FindDevice(duid) != null)
			{
				throw new Fail(Code.AddedUserData);
			}
			c.State.Register(duid);
			return null;
		}

		private static object Login(Call c)
		{
			Player player = c.State.FindDevice(c.Str("duid"));
			if (player == null)
			{
				throw new Fail(Code.NotUserData);
			}
			player.Sid = c.State.NewToken();
			return new { uid = player.Uid, sid = player.Sid, time = c.State.NowText, stg2 = 0, tutorial = player.Tutorial };
		}

		/// <summary>
		/// The first user info: name, attribute, and whether the tutorial is played (tutorial 1000: it begins) or
		/// skipped (9999). The attribute brings the first unit the client's SelectFirstUnitViewController offers
		/// for it, into the box and at the head of the deck; another attribute is refused. Once set, later calls get
		/// AddedUserData.
		/// </summary>
		private static object SetUserInfo(Call c)
		{
			Player player = c.State.FindDevice(c.Str("duid"));
			if (player == null)
			{
				throw new Fail(Code.NotUserData);
			}
			string name = c.Str("name");
			int attr = c.Int("attr");
			int tutorial = c.Int("tutorial");
			int[] firstUnits = { 3000003, 3000006, 3000009 };
			if (player.InfoSet)
			{
				throw new Fail(Code.AddedUserData);
			}
			if (attr < 0 || attr >= firstUnits.Length)
			{
				throw c.Missing();
			}
			player.InfoSet = true;
			player.User["name"] = name;
			player.User["attr"] = attr;
			((JArray)player.User["bDeck"]).Insert(0, player.AddUnit(firstUnits[attr])["muid"]);
			player.Tutorial = tutorial == Code.TutorialBegin ? Code.TutorialBegin : Code.TutorialSkip;
			return null;
		}

		private static object ChangeName(Call c)
		{
			string name = c.Str("name");
			if (string.IsNullOrWhiteSpace(name) || name.Length > (int)c.State.World["nameMax"])
			{
				throw new Fail(Code.NameChangeFailed);
			}
			c.Player.User["name"] = name;
			// Naming is the tutorial's last step, played or skipped (tutorial -1 comes with it).
			if (c.Has("tutorial"))
			{
				c.Player.Tutorial = Code.TutorialFinish;
			}
			return null;
		}

		/// <summary>Issues a device-move code for this user; it carries the data the old device sends along.</summary>
		private static object GetMdCode(Call c)
		{
			c.Player.MoveCode = c.State.NewToken().Substring(0, 10);
			c.Player.MoveData = c.Has("mData") ? c.Str("mData") : "";
			return new { mCode = c.Player.MoveCode };
		}

		private static Player MoveTarget(Call c)
		{
			c.Int("cv");
			Player player = c.State.FindUser(c.Int("uid"));
			string code = c.Str("mCode");
			if (player == null || player.MoveCode == null || player.MoveCode != code)
			{
				throw new Fail(Code.MdCodeNotFound);
			}
			return player;
		}

		/// <summary>Checks the code against the user it was issued to and answers who that is, with a hash for moveDevice.</summary>
		private static object CertifyMdCode(Call c)
		{
			Player player = MoveTarget(c);
			player.MoveHash = c.State.NewToken();
			return new { hash = player.MoveHash, name = player.User["name"], lv = player.User["lv"], mstone = player.Stone };
		}

		/// <summary>Binds the user to the new device; the old session and the code end.</summary>
		private static object MoveDevice(Call c)
		{
			Player player = MoveTarget(c);
			if (player.MoveHash != c.Str("hash"))
			{
				throw new Fail(Code.MdCodeHashExpired);
			}
			string duid = c.Str("duid");
			Player old = c.State.FindDevice(duid);
			if (old != null && old != player)
			{
				old.Duid = null;
			}
			player.Duid = duid;
			player.Sid = null;
			player.MoveCode = null;
			player.MoveHash = null;
			return new { mCv = c.Int("cv"), mData = player.MoveData };
		}

		/// <summary>Dialogs the player has seen ([{"id":..,"version":..}]) are not sent again.</summary>
		private static object SaveDialogHistory(Call c)
		{
			JArray seen = c.Json("histories", JArray.Parse);
			JArray dialogs = (JArray)c.Player.User["dialogs"];
			foreach (JToken history in seen)
			{
				foreach (JToken dialog in dialogs.Where(d => (int)d["id"] == (int)history["id"]).ToList())
				{
					dialog.Remove();
				}
			}
			return null;
		}

		/// <summary>Titles or emblems to show: ones the user holds (0: an empty place).</summary>
		private static object Show(Call c, string shown, string held)
		{
			List<int> ids = c.Ints(held);
			if (ids.Any(id => id != 0 && !c.Player.Own[held].Any(h => (int)h == id)))
			{
				throw c.Missing();
			}
			c.Player.User[shown] = new JArray(ids);
			return null;
		}

		/// <summary>In-menu tutorials seen ("[..]" of ids) are kept in the user's tutorials.</summary>
		private static object SaveTutorialHistory(Call c)
		{
			JArray ids = (JArray)c.Player.User["tutorials"];
			foreach (int id in c.Ints("id"))
			{
				if (!ids.Any(t => (int)t == id))
				{
					ids.Add(id);
				}
			}
			return null;
		}

		/// <summary>Mails since the date in the path, the titles and emblems held, and the stones.</summary>
		private static object UserRTData(Call c)
		{
			JArray mails = new JArray(Shop.MailsSince(c, c.Path.Length));
			return new
			{
				mails, cogs = c.Player.Own["cogs"], embs = c.Player.Own["embs"], pgachas = new JArray(), pckgachas = new JArray(),
				pgachaFlg = 0, lbgachas = new JArray(), gmgachas = new JArray(), dailyPackageHistories = new JArray(),
				dailyPackageReceived = 0, mstone = c.Player.Stone,
			};
		}

		/// <summary>rType 1 spends a stamina drug, 0 stones; stamina is then full.</summary>
		private static object RecoverStamina(Call c)
		{
			JObject user = c.Player.User;
			int rType = c.Int("rType");
			if (Dungeons.Stamina(c) >= (int)user["staMax"])
			{
				throw new Fail(Code.RecoverStaminaFull);
			}
			if (rType == 1)
			{
				Spend(user, "staDrug", 1, Code.RecoverStaminaLackOfDrug);
			}
			else
			{
				Spend(user, "mstone", (int)c.State.World["costs"]["recoverSta"], Code.RecoverStaminaLackOfMstone);
			}
			Dungeons.SetStamina(c, Math.Max((int)user["sta"], (int)user["staMax"]));
			return new { sta = user["sta"] };
		}

		/// <summary>rType 1 spends an AP drug, 0 stones (which also refills the bought AP, apPur); the guild AP is then full.</summary>
		private static object RecoverAp(Call c)
		{
			JObject user = c.Player.User;
			JObject guildUser = (JObject)c.Player.Own["guildUser"];
			if (c.Int("rType") == 1)
			{
				Spend(user, "apDrug", 1, Code.RecoverApLackOfDrug);
			}
			else
			{
				Spend(user, "mstone", (int)c.State.World["costs"]["recoverAp"], Code.RecoverStaminaLackOfMstone);
				guildUser["apPur"] = guildUser["apMax"];
			}
			guildUser["apRecTime"] = "";
			return null;
		}

		/// <summary>
		/// Resuming an interrupted battle: each hash the client sends must be the one the server issued for that
		/// kind of battle.
		/// </summary>
		private static object RecoverData(Call c)
		{
			JObject user = c.Player.User;
			string[] kinds = { "dHash", "bHash", "gHash", "mpDHash", "mpFHash" };
			int[] codes = { Code.ResumeNotDungeonData, Code.ResumeNotBattleData, Code.GvmBreakFailed, Code.MpDungeonRecoverFailure, Code.MpDungeonRecoverFailure };
			for (int i = 0; i < kinds.Length; i++)
			{
				string sent = c.Str(kinds[i]);
				if (sent != "" && sent != (string)user[kinds[i]])
				{
					throw new Fail(codes[i]);
				}
			}
			return null;
		}

		private static object ExtMonsterBox(Call c)
		{
			JObject user = c.Player.User;
			Spend(user, "mstone", (int)c.State.World["costs"]["extMonsterBox"], Code.ExtendBoxLackOfMstone);
			user["monMax"] = (int)user["monMax"] + (int)c.State.World["costs"]["extMonsterBoxAdd"];
			return new { monMax = user["monMax"] };
		}

		/// <summary>Takes an amount from a count of the user, or fails with the given code when it is short.</summary>
		public static void Spend(JObject user, string field, long amount, int code)
		{
			long have = (long)user[field];
			if (have < amount)
			{
				throw new Fail(code);
			}
			user[field] = have - amount;
		}
	}
}
