/*
 * Holds the Japanese display text for menu screens and for the cooperative map mode as static
 * fields grouped in nested static classes. Most values are composite format strings that callers
 * fill with string.Format, and several embed ^NN renderer markup or \n line breaks. A few fields
 * copy or concatenate other fields when the type initializes, so their values depend on those
 * fields already being set. Four helpers format or look up text: GetDateTime fills a date pattern
 * from a DateTime, GetCondition indexes lobby conditions by an enum, and GetTerrainInfo and
 * GetTerrainEffect map a terrain enum onto parallel tables with an out-of-range fallback.
 */
using System;
using UnityEngine;

public static partial class StringUtility
{
	public static partial class Menu
	{
		public static partial class Units
		{
			public static class UnitSellListView
			{
				public static class Title
				{
					public static readonly string Notice = "売却したいモンスターを選択してください";
					public static readonly string OwnedTotal = "総数";
					public static readonly string SelectedTotal = "選択数";
					public static readonly string SellPriceTotal = "売価";
				}
			}

			public static class UnitDetailView
			{
				public static readonly string SPCostTitle = "消費TP";
			}

			public static class UnitBadgeSelectView
			{
				/// <summary>
				/// The \n splits the prompt into two displayed lines. The second line warns that
				/// souls not chosen are lost.
				/// </summary>
				public static readonly string SelectLabel = "所持するソウルを選んでください\n選ばれなかったソウルは消失します";
				public static readonly string HoldLabel = "所持ソウル";
			}

			public static class PtAssist
			{
				public static readonly string AddMoreUnit           = "他のモンスターも加えてみましょう!";
				public static readonly string NoLeaderSkill         = "LSKILLがないですが、大丈夫でしょうか・・・";
				public static readonly string ChangeLeader          = "リーダーを変えるのもいいかもしれません・・・";
				public static readonly string LeaderSkillUnmatch    = "うーん・・・LSKILLが合ってません・・・";
				public static readonly string BonusUpLeaderSkill    = "ダンジョンの経験値やコインがアップします！";
				public static readonly string LeaderSkillMatch25    = "リーダーの相性があっていないようです・・・";
				public static readonly string LeaderSkillMatch50    = "他にも試してリーダーを活用してみましょう";
				public static readonly string LeaderSkillMatch75    = "悪くないですが、もうひとがんばりです!";
				public static readonly string LeaderSkillMatch99    = "リーダーとの相性はいい感じです♪";
				public static readonly string LeaderSkillMatch100   = "カンペキな相性!100点です!!!";
			}
		}

		public static class Jewels
		{
			/// <summary>
			/// {0} receives the jewel's own name, which is shown inside the 【】 brackets.
			/// </summary>
			public static readonly string NameTemplate = "【宝玉】{0}";
			public static readonly string OwnedCountTitle = "所持数";
			/// <summary>
			/// The #,##0 pattern groups thousands and always shows at least one digit, so 12345
			/// becomes "12,345個" under a culture that uses commas, and 0 becomes "0個". The
			/// separator follows the formatting culture.
			/// </summary>
			public static readonly string OwnedCountBody = "{0:#,##0}個";

			/// <summary>
			/// Unlike OwnedCountBody, this pattern applies no grouping, so 12345 becomes
			/// "12345個所持".
			/// </summary>
			public static readonly string JewelOwnedCount = "{0}個所持";
			public static readonly string JewelUnit = "個";
			public static readonly string ExpUnit = "EXP";
			/// <summary>
			/// Static field initializers run in textual order, so ExpUnit is already set when this
			/// concatenation runs and the result is "{0}EXP". If this line were placed above
			/// ExpUnit, the null would concatenate as empty and the result would be just "{0}".
			/// </summary>
			public static readonly string ExpUnitFormat = "{0}" + ExpUnit;
			/// <summary>
			/// The suffix 万 means ten thousand and the format does no scaling, so showing 30000 as
			/// "3万" requires the caller to pass 3.
			/// </summary>
			public static readonly string LargeNumberFormat = "{0}万";

			/// <summary>
			/// The five entries follow the attribute order fire, water, wood, light, dark.
			/// SubAttrNames and the terrain tables below use the same order, so an index into one
			/// lines up with the others.
			/// </summary>
			public static readonly string[] ExpNames = {
				"火の経験値",
				"水の経験値",
				"木の経験値",
				"光の経験値",
				"闇の経験値",
			};

			public static readonly string[] SubAttrNames = {
				"火の副属性経験値",
				"水の副属性経験値",
				"木の副属性経験値",
				"光の副属性経験値",
				"闇の副属性経験値",
			};
		}

		public static class Shop
		{
			/// <summary>
			/// {0} is the daily multiplier shown before "GET!". BonusRemain takes the number of
			/// remaining days.
			/// </summary>
			public static readonly string BonusExplain = "毎日×{0}GET!";
			public static readonly string BonusRemain = "あと{0}日";

			public static readonly string DailyBonusCount = "毎日×{0}";
			/// <summary>
			/// This is the same text as DailyBonusCount with a line break after 毎日, for layouts
			/// that need two lines.
			/// </summary>
			public static readonly string DailyBonusCount2 = "毎日\n×{0}";
			public static readonly string DailyBonusDays = "×{0}日";
		}

		public static class Gacha
		{
			/// <summary>
			/// Takes five arguments: year, month, day, hour and minute. Only hour and minute carry
			/// D2, so an hour of 9 and a minute of 5 become "09:05", while month and day stay
			/// unpadded. D2 needs integral arguments.
			/// </summary>
			public static readonly string MissionTimeFormat = "{0}/{1}/{2} {3:D2}:{4:D2}";
			public static readonly string MissionEndTimeFormat = "{0}まで";
			public static readonly string MissionBannerTitle = "{0}〜{1}まで";
			public static readonly string MissionTitleFormat = "{0}ガチャ{1}回でGET!";
			public static readonly string MissionBonusTitle = "おまけ付きガチャ報酬";
			public static readonly string MissionBonusExplain = "おまけ付きガチャの報酬が\nお知らせBOXに届きました。\n\n報酬を今すぐ受け取りますか？";
			public static readonly string MissionCount = "{0}/{1}回";

			/// <summary>
			/// Passes the DateTime components straight into MissionTimeFormat with no time-zone
			/// conversion, so the text shows whatever clock the value already holds, for example a
			/// time of 9:05 becomes "09:05".
			/// </summary>
			public static string GetDateTime(DateTime dateTime)
			{
				return string.Format(MissionTimeFormat, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
			}
			/// <summary>
			/// Uses the same five-argument layout as MissionTimeFormat with a prefix and suffix
			/// added around it. GetDateTime does not apply this pattern, so callers format it
			/// themselves with the same components.
			/// </summary>
			public static readonly string RatioTimeFormat = "期間:{0}/{1}/{2} {3:D2}:{4:D2}まで";
			public static readonly string RatioTableRarityFormat = "レアリティ{0}";
			public static readonly string RatioTableAttrTitle = "属";
			public static readonly string RatioTablePickupTitle = "注目";
			public static readonly string RatioTableNameTitle = "名前";
			public static readonly string RatioTableBonusTitle = "ボーナス";
			/// <summary>
			/// This is a column header, and the (%) inside it is literal text, not a format
			/// specifier.
			/// </summary>
			public static readonly string RatioTableRatioTitle = "確率(%)";
			/// <summary>
			/// The separator placed between bonus entries when more than one applies to a row.
			/// </summary>
			public static readonly string RatioTableBonusAnd = "&";
			public static readonly string RatioTableBonusLimited = "期間限定出現";
			/// <summary>
			/// {0} is the level number, so passing 5 gives "Lv5確定". RatioTableBonusSkillLevel uses
			/// the same pattern for skill level.
			/// </summary>
			public static readonly string RatioTableBonusLevel = "Lv{0}確定";
			public static readonly string RatioTableBonusSkillLevel = "スキルLv{0}確定";

			public static readonly string InvalidGachaIdErrorBody = "ガチャデータを取得できませんでした。\nタイトルに戻ります。";
			/// <summary>
			/// Each of these eight strings is built at type initialization by appending 不足
			/// ("shortage") or が足りません ("not enough") to a currency-name field. Renaming a currency
			/// therefore changes both its title and its body.
			/// </summary>
			public static readonly string LackOfVsTicketTitle = BTICKET_NAME + "不足";
			public static readonly string LackOfVsTicketBody = BTICKET_NAME + "が足りません";
			public static readonly string LackOfGpTitle = GP_NAME + "不足";
			public static readonly string LackOfGpBody = GP_NAME + "が足りません";
			public static readonly string LackOfCoinTitle = COIN_NAME + "不足";
			public static readonly string LackOfCoinBody = COIN_NAME + "が足りません";
			public static readonly string LackOfScoinTitle = SCOIN_NAME + "不足";
			public static readonly string LackOfScoinBody = SCOIN_NAME + "が足りません";
			/// <summary>
			/// Argument {0} is the currency name, {1} is the count and {2} is the gacha name. The ^NN
			/// sequences are inline markup read by the text renderer, not literal characters.
			/// </summary>
			public static readonly string RunConfirmBody = "{0}を^02{1}個^15消費して{2}を回しますか?";
			/// <summary>
			/// Only {2} is referenced, so callers can pass the same argument list as
			/// RunConfirmBody.
			/// </summary>
			public static readonly string RunConfirmBodyFree = "無料で{2}を回しますか?";

			/// <summary>
			/// These are word fragments that callers join with counts and currency names. None of
			/// them contains a placeholder.
			/// </summary>
			public static readonly string ExtraPlayCount = "回";
			public static readonly string ExtraPayNone = "無料";
			public static readonly string ExtraPayPostfix = "で";
			public static readonly string ExtraLimitationDailyPrefix = "あと";
			public static readonly string ExtraLimitationTotalPrefix = "期間中残り";
		}

		public static class Guild
		{
			public static class GuildBattleReadyView
			{
				public static readonly string REWARD_BUTTON = "前回討伐報酬";
				public static readonly string LOG_BUTTON = "前回討伐ログ";
			}

			public static class GuildGrowView
			{
				public static readonly string AVAILABLE_BP_TITLE = "利用可能BP";
				public static readonly string ToNextLv = "次のLvまで";
				public static readonly string ToLimitBreak = "強化上限解放まで";
				public static readonly string All = "全部";
				public static readonly string ProgressTitle = "強化度";
			}

			public static class GuildLeaveView
			{
				public static readonly string BUTTON_1 = "ギルドを脱退する";
			}

			public static class GuildListView
			{
				public static readonly string BUTTON_MEMBER = "ギルドメンバー";
				public static readonly string BUTTON_GROWTH = "ギルド強化";
				public static readonly string BUTTON_MANAGE = "ギルド管理";
				public static readonly string BUTTON_CONTRIBUTION = "ギルド貢献度";
			}

			public static class GuildMemberListView
			{
				public static readonly string TEXT_BOX_TITLE = "メンバー";
			}

			public static class GuildSearchView
			{
				public static readonly string BUTTON_1 = "おすすめ検索";
				public static readonly string BUTTON_2 = "IDで検索";
			}
		}

		public static class Etc
		{
			/*
			 * シーン: MenuUserInfoScene
			 */
			public static class UserInfoView
			{
				public static readonly string USER_ID = "ユーザーID確認";
				public static readonly string BUY_LIST = "購入履歴";
				public static readonly string DATA_MOVE = "データ引き継ぎ";
				public static readonly string CHANGE_NAME = "名前を変える";
				public static readonly string ACHIVEMENT = "実績一覧";
				public static readonly string COGNOMEN = "称号選択";
				public static readonly string EMBLEM = "勲章選択";
			}

			/*
			 * シーン: MenuTutorialScene
			 */
			public static class TutorialView
			{
				public static readonly string MONSTER_ATTACK = "モンスターの移動と攻撃";
				public static readonly string ATTACK_COMBO = "攻撃とコンボ";
				public static readonly string HP = "HPについて";
				public static readonly string DUNGEON = "ダンジョンの流れ";
				public static readonly string ATTR = "属性";
				public static readonly string SUB_ATTR = "副属性";
				public static readonly string STUN_GAUGE = "スタンゲージ";
				public static readonly string BOSS_AOE = "ボス攻撃範囲";
				public static readonly string ADDITIONAL_ATTACK = "追撃";
				public static readonly string DECK_EDIT = "編成";
				public static readonly string LEADER_SKILL = "リーダースキル";
				public static readonly string PT_ASSIST = "パーティ編成サポート";
				public static readonly string COMPOSITION = "育成";
				public static readonly string EVOLUTION = "進化";
				public static readonly string SOUL = "ソウル";
				public static readonly string SOUL2 = "ソウル選択";
				public static readonly string JEWEL_BOX = "宝玉BOX";
				public static readonly string EXPLORE = "モンスター探索";
				public static readonly string TECH_DUNGEON = "テクニカルダンジョン";
				public static readonly string TRADE = "サモンクリスタル交換所";
				public static readonly string COIN_DUNGEON = "ダンジョン入坑許可所";
				public static readonly string GP_GACHA = "GPガチャ";
				public static readonly string RARE_GACHA = "レアガチャ";
				public static readonly string PREMIUM_GACHA = "プレミアムガチャ";
				public static readonly string RANKING = "ランキングバトル";
				public static readonly string RANKING_REWARD = "ランキングバトル報酬";
				public static readonly string VS_TICKET = "VSチケット";
				public static readonly string BP_FEVER = "BPフィーバー";
				public static readonly string GUILD = "ギルド";
				public static readonly string GUILD_REWARD = "ギルド報酬";
				public static readonly string GUILD_GROW = "ギルド強化";
				public static readonly string GUILD_LEVEL = "ギルドレベル";
				public static readonly string GUILD_BP = "ギルドBP";
				public static readonly string RAID = "モンスター討伐";
				public static readonly string MAIL = "お知らせBOX";
				public static readonly string MISSION = "ミッション";
				public static readonly string SLATE = "石版のかけら";
				public static readonly string NOVICE_BONUS = "初心者ボーナス";
				/// <summary>
				/// Reuses the tutorial title field instead of a literal, so the menu label and the
				/// tutorial title stay identical.
				/// </summary>
				public static readonly string AWAKEN = Tutorial.TUTORIAL_AWAKEN_TITLE;
				public static readonly string COOP = "協力マップ";
				public static readonly string COOP_MATCHING = "協力マップのマッチング";
				public static readonly string COOP_HOWTO = "協力マップの攻略";
				public static readonly string COOP_BOSS = "協力マップの砦ボス";
				public static readonly string COOP_TREASURE = "協力マップの宝箱";
				public static readonly string COOP_LOCK = "協力マップのロック";
				public static readonly string COOP_ATTR = "協力マップの地形効果";
				public static readonly string COOP_WEATHER = "協力マップの天候";
				public static readonly string COOP_YELL = "協力マップのエール";
				public static readonly string COOP_CP = "協力マップのCP";
				public static readonly string COOP_MESSAGE = "協力マップのメッセージ";
				public static readonly string COOP_COMM = "協力マップの通信";
			}

			/*
			 * シーン: MenuTopScene→MissionView, MenuTopScene→DailyMissionView
			 */
			public static class Mission
			{
				public static readonly string RewardDungeon = "報酬ダンジョン";
				public static readonly string ReceiveRewardDungeon = "開放";
				/// <summary>
				/// Copies the value from Mail when this class initializes. Reading it can therefore
				/// trigger Mail's own type initialization first.
				/// </summary>
				public static readonly string DungeonAlreadyReceived = Mail.DungeonAlreadyReceived;
				/// <summary>
				/// Takes the already-expired text from a shared field rather than a literal, so
				/// mission and mail screens show the same message.
				/// </summary>
				public static readonly string DungeonAlreadyExpired = MAIL_BONUS_ALREADY_EXPIRED;
				public static readonly string Expired = "期限切れ";
			}
		}

		public static class LoginStamp
		{
			/// <summary>
			/// {0} is the start and {1} is the end of the term. TermMessageEndTemplate is the
			/// variant used when only an end is shown.
			/// </summary>
			public static readonly string TermMessageBeginEndTemplate = "{0}〜{1}";
			public static readonly string TermMessageEndTemplate      = "{0}まで";
			/// <summary>
			/// This string contains markup and fixed text but no placeholder, so it is shown as is
			/// without string.Format.
			/// </summary>
			public static readonly string LoginBonusMessage           = "^034・12・20時以降ログインで^14スタミナ全回復!";
		}

		public static class Mission
		{
			/// <summary>
			/// The strings in this group switch style with ^NN markup around their placeholders.
			/// This one takes one argument, the cumulative number of floor kinds, while the others
			/// take three or four.
			/// </summary>
			public static readonly string NormalDungeonMultiClear            = "^28ノーマルダンジョン^00の\nいずれかのフロアを\n累計^14{0}種類^00クリア";
			public static readonly string NormalDungeonClear                 = "^28{0}^00の\n{1}\n^14{2}回^00クリア";
			/// <summary>
			/// Its text is identical to NormalDungeonAttrClear. Both take four arguments: dungeon,
			/// floor text, minimum monster count and clear count.
			/// </summary>
			public static readonly string NormalDungeonTypeClear             = "^28{0}^00の\n{1}\n×^29{2}体^00以上で^14{3}回^00クリア";
			public static readonly string NormalDungeonAttrClear             = "^28{0}^00の\n{1}\n×^29{2}体^00以上で^14{3}回^00クリア";
			public static readonly string NormalDungeonUnitKill              = "^28{0}^00の\n{1}\n^14{2}体^00撃破";
			public static readonly string TechnicalDungeonMultiClear         = "^28テクニカルダンジョン^00の\nいずれかのフロアを\n累計^14{0}種類^00クリア";
		}
		
		public static class Coop
		{
			public static readonly string EventNameFormat    = "▶▶▶\uFE0E{0}";
			/// <summary>
			/// Takes eight arguments, month, day, hour and minute for the start and then the same
			/// four for the end. Only the minutes use D2, so an hour of 9 with a minute of 5 shows
			/// as "9:05".
			/// </summary>
			public static readonly string EventPeriodFormat  = "開催期間▶{0}/{1} {2}:{3:D2}〜{4}/{5} {6}:{7:D2}まで";
			public static readonly string EventOutOfPeriod   = "開催期間▶現在イベント期間外です";
			public static readonly string NoEvent            = "情報なし";

			// ロビー
			public static readonly string AutoMatchingButton  = "オート\nマッチング";
			public static readonly string RoomCodeButton      = "ルームコード\nマッチング";
			public static readonly string RoomCreateButton    = "ルーム作成";
			public static readonly string RoomCreateButton2   = "【ルームコード発行】";
			public static readonly string RoomInputButton     = "ルームコード入力";
			public static readonly string RoomHelpButton      = "ヘルプ";
			/// <summary>
			/// {0} is the number of waiting players, so passing 12 gives "12人待機中".
			/// </summary>
			public static readonly string LobbyCount          = "{0}人待機中";
			public static readonly string LobbyInfo           = "準備が整い次第、\n協力マップがスタートします。";
			public static readonly string LobbyInfo2          = "※ロビー待機中も、イベントダンジョン等はプレイすることができます。";
			public static readonly string LobbyExitButton     = "退室";
			/// <summary>
			/// The second line opens with ^NN markup so that the 24-hour leave restriction is
			/// styled differently from the first line.
			/// </summary>
			public static readonly string LobbyListInfo       = "・各ロビーで20人集まるごとに自動的にルームが作成され、協力マップがスタートします。\n^01※協力マップがスタートすると、24時間経過するまで、ルームを退室できません。";
			/// <summary>
			/// This is an alias of LobbyCount. It works only because LobbyCount is declared above
			/// it and so is initialized first.
			/// </summary>
			public static readonly string LobbyListItemWaiting = LobbyCount;
			public static readonly string LobbyInSuccessTitle = "ロビーに入りました!";
			public static readonly string LobbyInSuccessBody  = "準備が整い次第、\n協力マップがスタートします!\n\n※ロビー待機中も、イベントダンジョン等はプレイすることができます。";
			public static readonly string LobbyInFailed       = "ロビーに入れませんでした";
			public static readonly string LobbyOutConfirmTitle = "ロビー退室確認";
			public static readonly string LobbyOutConfirmBody = "ロビーから退室しますか?";
			public static readonly string LobbyOut            = "退室";
			public static readonly string LobbyMatchedTitle   = "マッチング完了!";
			public static readonly string LobbyMatchedBody    = "協力マップを\nプレイできるようになりました!";

			public static readonly string EventFinished              = "協力マップの\nイベント期間が終了しました";
			public static readonly string MemberCountTitle           = "メンバー";
			public static readonly string RoomCode                   = "ルームコード";
			public static readonly string OwnedCP                    = "所持CP";
			/// <summary>
			/// {0} is the CP threshold needed for the reward, so passing 500 gives "500CP獲得でGET！".
			/// </summary>
			public static readonly string RewardListItemTitle        = "{0}CP獲得でGET！";
			public static readonly string Laps                       = "周目";

			/// <summary>
			/// Contains markup and a label but no placeholder.
			/// </summary>
			public static readonly string RoomLeaveTitle                   = "^15退室可能まで";

			public static class Button
			{
				public static readonly string MemberList = "メンバーリスト";
				public static readonly string Reward     = "CP報酬";
				/// <summary>
				/// Option and HowTo copy their labels from the top-menu button texts at
				/// initialization, so those buttons read the same in both places.
				/// </summary>
				public static readonly string Option     = Menu.Tops.Etc.Button.Option;
				public static readonly string HowTo      = Menu.Tops.Etc.Button.HowTo;
				public static readonly string Quit       = "ルームを出る";
				public static readonly string Manage     = "ルーム管理";
				public static readonly string Kick       = "メンバーを外す";
				public static readonly string RoomClose  = "募集を停止する";
				public static readonly string RoomOpen   = "募集を再開する";
			}

			public static class Lobby
			{
				/// <summary>
				/// GetCondition indexes this array by the integer value of LobbyConditionType, so
				/// the order here must match that enum. Entries with {0} show the parameter, and
				/// the others ignore it because string.Format allows extra arguments.
				/// </summary>
				public static readonly string[] Conditions = new string[] {
					"ランク制限なし",
					"ランク{0}以上限定",
					"ランク{0}以下限定",
					"{0}周目以上限定",
					"{0}周目以下限定",
					"未クリア限定",
				};

				/// <summary>
				/// Returns the lobby restriction text for a condition type and its parameter, for
				/// example a type whose value is 1 with prm 50 gives "ランク50以上限定". There is no range
				/// check, so an enum value outside 0–5 throws IndexOutOfRangeException.
				/// </summary>
				public static string GetCondition(Defs.Coop.LobbyConditionType type, int prm) {
					// A MaximumClear condition with prm 1 does not use the lap-count wording. The
					// entry indexed by Num is shown instead.
					if (type == Defs.Coop.LobbyConditionType.MaximumClear && prm == 1) {
						type = Defs.Coop.LobbyConditionType.Num;
					}
					return string.Format(Conditions[(int)type], prm);
				}
			}

			public static class Info
			{
				/// <summary>
				/// Holds 19 entries: index 0 is none, indices 1–15 are three levels each for fire,
				/// water, wood, light and dark, and 16–18 are none again. The order matches
				/// Mp.Common.TerrainEffects entry for entry.
				/// </summary>
				public static string[] TerrainInfos = new string[]{
					"なし", "火属性Lv1", "火属性Lv2", "火属性Lv3", "水属性Lv1", "水属性Lv2", "水属性Lv3", "木属性Lv1", "木属性Lv2", "木属性Lv3", "光属性Lv1", "光属性Lv2", "光属性Lv3", "闇属性Lv1", "闇属性Lv2", "闇属性Lv3", "なし", "なし", "なし",
				};

				/// <summary>
				/// {0} is the terrain text from GetTerrainInfo and {1} is the clear information.
				/// The two are placed on separate lines.
				/// </summary>
				public static readonly string InfoFormat = "地形効果:{0}\nCLEAR:{1}";
				public static readonly string NobodyUser = "なし";
				public static readonly string LeftUser   = "退室した冒険者";

				/// <summary>
				/// Uses the integer value of the terrain enum as an index into TerrainInfos. For
				/// example, a value of 4 returns "水属性Lv1".
				/// </summary>
				public static string GetTerrainInfo(FmNodeInfo.eTerrain eTerrain) {
					var typeIndex = (int)eTerrain;
					// Any value below zero or at 19 or above falls back to index 0, so unexpected
					// terrain values show "なし" instead of throwing.
					if (typeIndex < 0 || TerrainInfos.Length <= typeIndex) {
						typeIndex = 0;
					}
					return TerrainInfos[typeIndex];
				}
			}
		}

		public static class Time
		{
			/// <summary>
			/// {0} is the hour and {1} the minute padded to two digits, so (1, 5) gives "1:05". D2
			/// is valid only for integral types, and a double argument throws FormatException.
			/// </summary>
			public static readonly string HourMinuteFormat    = "{0}:{1:D2}";
			/// <summary>
			/// This fixed text has no placeholder and is shown in place of HourMinuteFormat.
			/// </summary>
			public static readonly string WithinMinute        = "1分以内";
		}

		public static class Badge
		{
			/// <summary>
			/// The square brackets are literal, since only braces are special in format strings.
			/// {0} is the slot count.
			/// </summary>
			public static readonly string RequiredSlot = "[必要スロット:{0}]";
			public static readonly string LvMaxFooter  = "(LvMAX時)";


			/// <summary>
			/// These strings hold only a markup sequence and no text. They are joined in front of
			/// other text to change its style.
			/// </summary>
			public static readonly string RequiredSlotInline = "^28";
			public static readonly string RequiredSlotInlineJewel = "^20";

			public static readonly string DefaultExplainInline = "^00";
			public static readonly string DefaultExplainInlineAwaken = "^37";
			public static readonly string DefaultExplainInlineJewel = "^15";
		}
	}

	public static class Mp
	{
		/// <summary>
		/// As a const, this value is compiled into every place that reads it. Mp.Dialog.Error uses
		/// it in its own const initializer.
		/// </summary>
		public const string CoopModeName = "協力マップ";

		public static class Common
		{
			// 表示名称など
			public const string UNKNOWN_BATTLER_NAME = "ルームメンバー";
			/// <summary>
			/// This table is parallel to Menu.Coop.Info.TerrainInfos and has the same 19 entries.
			/// Levels 1, 2 and 3 of each attribute read as 2×, 4× and 6× damage.
			/// </summary>
			public static string[] TerrainEffects = new string[]{
				"なし", "火属性のダメージ2倍", "火属性のダメージ4倍", "火属性のダメージ6倍", "水属性のダメージ2倍", "水属性のダメージ4倍", "水属性のダメージ6倍", "木属性のダメージ2倍", "木属性のダメージ4倍", "木属性のダメージ6倍", "光属性のダメージ2倍", "光属性のダメージ4倍", "光属性のダメージ6倍", "闇属性のダメージ2倍", "闇属性のダメージ4倍", "闇属性のダメージ6倍", "なし", "なし", "なし"
			};

			/// <summary>
			/// Maps a terrain enum to its effect text the same way GetTerrainInfo does. For
			/// example, a value of 3 gives "火属性のダメージ6倍".
			/// </summary>
			public static string GetTerrainEffect(FmNodeInfo.eTerrain eTerrain) {
				var typeIndex = (int)eTerrain;
				// Out-of-range values fall back to index 0, "なし", so the array access cannot
				// throw.
				if (typeIndex < 0 || TerrainEffects.Length <= typeIndex) {
					typeIndex = 0;
				}
				return TerrainEffects[typeIndex];
			}
		}

		/// <summary>
		/// Pairs a tip heading with its body text. The body uses \n for line breaks.
		/// </summary>
		public struct TipsData
		{
			public string title;
			public string body;
		}

		/// <summary>
		/// Every hint is a static readonly struct, so code outside this class cannot assign
		/// HINT_xx.title directly, and reading a hint yields a copy. The limits described in the
		/// bodies are display text only, and nothing in this class enforces them.
		/// </summary>
		public static class Tips
		{
			public static readonly TipsData HINT_01 = new TipsData()
			{
				title = "【協力マップ】ルームコード",
				body  = "ルームコードは\n協力マップメニューの\nメンバーリストで確認できるよ"
			};
			public static readonly TipsData HINT_02 = new TipsData()
			{
				title = "【協力マップ】ルームの期限",
				body  = "ルームの有効期限は7日間！\n期限が過ぎるとそのルームでは\nプレイできなくなるよ"
			};
			public static readonly TipsData HINT_03 = new TipsData()
			{
				title = "【協力マップ】ルーム期限の確認",
				body  = "ルームの期限は\nマップ画面下部を右から左に流れる\nメッセージで確認することができるよ"
			};
			public static readonly TipsData HINT_04 = new TipsData()
			{
				title = "【協力マップ】ルームの退室制限",
				body  = "ルーム生成後24時間経過するまで\n退室することはできないよ\n(マップをクリアした場合を除く)"
			};
			public static readonly TipsData HINT_05 = new TipsData()
			{
				title = "【協力マップ】ルームマスター",
				body  = "オートマッチングで\n作成されたルームには\nルームマスターがいないよ"
			};
			public static readonly TipsData HINT_06 = new TipsData()
			{
				title = "【協力マップ】通信頻度",
				body  = "通信頻度は「オプション」から設定できるよ\n「多い」に設定すると\nマップ画面で定期的に通信を行うよ"
			};
			public static readonly TipsData HINT_07 = new TipsData()
			{
				title = "【協力マップ】通信頻度",
				body  = "通信頻度は「オプション」から設定できるよ\n「少ない」に設定すると\nマップ画面での通信が少なくなるよ"
			};
			public static readonly TipsData HINT_08 = new TipsData()
			{
				title = "【協力マップ】メッセージ",
				body  = "攻略に役立つメッセージを共有しよう！\n1人3件まで書き残すことができるよ"
			};
			public static readonly TipsData HINT_09 = new TipsData()
			{
				title = "【協力マップ】メッセージ",
				body  = "1つのマスに同じメッセージが\n3件以上書き込まれると\nメッセージが強調されて表示されるよ！"
			};
			public static readonly TipsData HINT_11 = new TipsData()
			{
				title = "【協力マップ】隠しマス",
				body  = "特定の天候の時だけ現れる幻のマスが\nマップ上のどこかにあるかもしれないよ\n見つけたらみんなに教えてあげよう！"
			};
			public static readonly TipsData HINT_12 = new TipsData()
			{
				title = "【協力マップ】地形効果",
				body  = "属性が設定されているマスでは\nその属性のダメージが増加するよ！"
			};
			public static readonly TipsData HINT_13 = new TipsData()
			{
				title = "【協力マップ】天候効果",
				body  = "天候は時間で変化するよ\n天候によって強くなる属性や\n弱くなる属性があるよ！"
			};
			public static readonly TipsData HINT_14 = new TipsData()
			{
				title = "【協力マップ】マスの旗",
				body  = "最初にクリアした人の旗が\nマスの上に立つよ！"
			};
			public static readonly TipsData HINT_15 = new TipsData()
			{
				title = "【協力マップ】マスの座標",
				body  = "マップ上のマスは左からABC…\n上から123…となるように\n座標がふられているよ！"
			};
			public static readonly TipsData HINT_16 = new TipsData()
			{
				title = "【協力マップ】デイリーミッション",
				body  = "1日1回報酬ゲット！\nデイリーミッションは毎日4時に\n再挑戦できるようになるよ"
			};
			public static readonly TipsData HINT_17 = new TipsData()
			{
				title = "【協力マップ】マップクリア後",
				body  = "クリアしたマップから退室すると\n再入室はできないよ！\n宝箱マスの取り忘れがないか確認しよう！"
			};
			public static readonly TipsData HINT_18 = new TipsData()
			{
				title = "【協力マップ】周回プレイ",
				body  = "マップをクリアした後にルームを退室し、\n新しいルームに入室すると、\n敵がより強くなった状態で楽しめるよ！"
			};
			public static readonly TipsData HINT_19 = new TipsData()
			{
				title = "【協力マップ】共闘メンバー",
				body  = "汗をかいているメンバーは\nHPが減ってピンチの状態だよ！\n「エール」で応援しよう！"
			};
			public static readonly TipsData HINT_20 = new TipsData()
			{
				title = "【協力マップ】ランクとエール",
				body  = "ランク100までは\nエールゲージが上昇しやすいよ！\n「エール」でみんなを応援しよう！"
			};
			public static readonly TipsData HINT_21 = new TipsData()
			{
				title = "【協力マップ】エール受信",
				body  = "共闘メンバーからエールを受けると、\nエールゲージがMAXになるまで\nエールゲージが上昇しやすくなるよ！"
			};
			public static readonly TipsData HINT_22 = new TipsData()
			{
				title = "【協力マップ】エールゲージ",
				body  = "エール「回復」を選択していると\nターン開始時のエールゲージ上昇が\n通常より多くなるよ！"
			};
			public static readonly TipsData HINT_23 = new TipsData()
			{
				title = "【協力マップ】エールゲージ",
				body  = "エール「攻撃力アップ」を選択していると\n敵を攻撃した時のエールゲージ上昇が\n通常より多くなるよ！"
			};
			public static readonly TipsData HINT_24 = new TipsData()
			{
				title = "【協力マップ】エールゲージ",
				body  = "エール「スキルブースト」を選択していると\nスキルを使った時のエールゲージ上昇が\n通常より多くなるよ！"
			};
			public static readonly TipsData HINT_25 = new TipsData()
			{
				title = "【協力マップ】エールボタン",
				body  = "自分の攻撃ターンの時に\nエールゲージが溜まっていると、\nエールボタンを押すことができるよ"
			};
			public static readonly TipsData HINT_26 = new TipsData()
			{
				title = "【協力マップ】エールゲージ",
				body  = "エリア数が少ないマスほど、\nエールゲージが上昇しやすいよ"
			};
			public static readonly TipsData HINT_27 = new TipsData()
			{
				title = "【協力マップ】エールゲージ",
				body  = "エールゲージは攻撃やターン経過、\nエリア移動などで上昇するよ！"
			};
			public static readonly TipsData HINT_28 = new TipsData()
			{
				title = "【協力マップ】エールゲージ",
				body  = "モンスター編成の総コストが低いほど、\nエールゲージが上昇しやすいよ"
			};
			public static readonly TipsData HINT_29 = new TipsData()
			{
				title = "【協力マップ】協力者ボーナス",
				body  = "同じマスにルームメンバーが集まるほど\nバトルで有利になるボーナスが発生するよ"
			};
			public static readonly TipsData HINT_33 = new TipsData()
			{
				title = "【協力マップ】協力者ボーナス",
				body  = "バトル中に共闘メンバーを長押しすると、\n協力者ボーナスを確認することができるよ"
			};
			public static readonly TipsData HINT_34 = new TipsData()
			{
				title = "【協力マップ】敵の強さ",
				body  = "バトル画面左上の敵を長押しすると、\n敵の強化状態を確認することができるよ！"
			};
			public static readonly TipsData HINT_35 = new TipsData()
			{
				title = "【協力マップ】完全撃破",
				body  = "砦ボスを8回撃破すると\nそれ以上は復活しなくなるよ！"
			};
			public static readonly TipsData HINT_36 = new TipsData()
			{
				title = "【協力マップ】属性効果",
				body  = "バトル中はメニューの「属性説明」から\n地形効果と天候効果を確認できるよ！"
			};

			public static readonly TipsData HINT_37 = new TipsData()
			{
				title = "【協力マップ】マスの難易度",
				body  = "マップの奥に進むほど、\n敵モンスターは強くなるよ！\n注意して進もう！"
			};

			public static readonly TipsData HINT_38 = new TipsData()
			{
				title = "【協力マップ】エリアの難易度",
				body  = "同じマスでもエリアを進むほど、\n敵モンスターは強くなるよ！\n注意して進もう！"
			};

			public static readonly TipsData HINT_39 = new TipsData()
			{
				title = "【協力マップ】クリア失敗補正",
				body  = "空きマスのクリアに失敗すると、\n敵が少しずつ弱くなっていくよ！\n負けてもあきらめずに挑戦しよう！"
			};

			public static readonly TipsData HINT_40 = new TipsData()
			{
				title = "【協力マップ】マスの難易度",
				body  = "同じマスをクリアし続けると\nそのマスの敵がどんどん強くなるよ"
			};

			public static readonly TipsData HINT_41 = new TipsData()
			{
				title = "【協力マップ】バトルの報酬",
				body  = "同じマスをクリアし続けると\nそのマスで獲得できる\n経験値やコインが減少していくよ"
			};

			public static readonly TipsData HINT_42 = new TipsData()
			{
				title = "【協力マップ】砦ボスバトルの報酬",
				body  = "砦ボスに与えるダメージが大きくなるほど\n獲得できる経験値やコインが多くなるよ！\n砦ボスを倒すとさらに獲得量アップ！"
			};

			public static readonly TipsData HINT_43 = new TipsData()
			{
				title = "【協力マップ】CP報酬",
				body  = "CPを集めて報酬をゲットしよう！\nCP報酬は協力マップメニューから\n確認できるよ"
			};
			
			public static readonly TipsData HINT_45 = new TipsData()
			{
				title = "【協力マップ】救援要請スタンプ",
				body  = "バトル中にスタンプの「HELP!」で\nルームメンバーに救援要請を\n送ることができるよ"
			};
			
			public static readonly TipsData HINT_46 = new TipsData()
			{
				title = "【協力マップ】遊びかた",
				body  = "協力マップの詳しい遊びかたは\nサモンズボードの運営サイトで確認しよう"
			};

		}
		
		public static class Bonus
		{
			public const string ENEMY_BOOST_TITLE    = "エネミーブースト";
			public const string BATTLER_BONUS_TITLE  = "協力者ボーナス";
			public const string ENEMY                = "敵";
			public const string PLAYER               = "味方";
			public const string MONSTER              = "モンスター";
			/// <summary>
			/// Takes four arguments, and {3} is a multiplier formatted with 0.###. With that
			/// pattern 1.5 prints as "1.5", 2 as "2", and 1.23456 rounds to "1.235". HP and DMG use
			/// the same argument layout.
			/// </summary>
			public const string ATK                  = "^15{0}{1}の攻撃力が{2}{3:0.###}倍";
			public const string HP                   = "^15{0}{1}のHPが{2}{3:0.###}倍";
			public const string DMG                  = "^15{0}{1}が受けるダメージ{2}{3:0.###}倍";
			/// <summary>
			/// BUFF_COLOR and DEBUFF_COLOR hold only a markup sequence and are meant to be
			/// concatenated with text.
			/// </summary>
			public const string BUFF_COLOR           = "^39";
			public const string DEBUFF_COLOR         = "^20";
			/// <summary>
			/// {0} is followed by a literal % sign, so passing 25 gives "25%". The value is not
			/// scaled.
			/// </summary>
			public const string SKILL_BOOST          = "^15ターン開始時、^39{0}%^15の確率でスキルターン短縮";
			public const string NO_BONUS             = "現在協力者ボーナスはありません。";
		}
		
		public static class Dialog
		{
			public const string MPSTAT_RECEIVING     = "ユーザデータ取得中";

			public static class Error
			{
				/// <summary>
				/// The text matches Menu.Coop.EventFinished but is repeated as a literal. A const
				/// can only be initialized from a literal or another const, not from a static
				/// readonly field.
				/// </summary>
				public const string NotBeingHeld               = "協力マップの\nイベント期間が終了しました";
				public const string RoomNotFound               = "該当のルームは存在しません";
				public const string RoomExpired                = "ルームの有効期間が終了しました";
				public const string MpStatRecoverDataFailure   = "再開処理の例外が発生しました";
				/// <summary>
				/// Referencing Mp.CoopModeName is allowed here because that field is also a const.
				/// </summary>
				public const string FortressAlreadyCompletedCaption = Mp.CoopModeName;
				public const string FortressAlreadyCompleted   = "完全撃破済み！\n他のメンバーが撃破しました！";
				/// <summary>
				/// This text is identical to DungeonAlreadyBreaking, so the two errors cannot be
				/// told apart on screen.
				/// </summary>
				public const string DungeonAlreadyFinished     = "ダンジョンの潜入情報に不整合が生じました\nタイトルに戻ります";
				public const string DungeonAlreadyBreaking     = "ダンジョンの潜入情報に不整合が生じました\nタイトルに戻ります";
				public const string DungeonSecretBreakingFailed = "ダンジョンの開放期間が終了しました";
				/// <summary>
				/// {0} is the error code, which is shown on its own line after the message.
				/// </summary>
				public const string GenericFormat              = "エラーが発生しました\nCode:{0}";

				public const string GenericMpFatalErrorFormat  = "協力マップ処理の例外が発生しました\nCode:{0}";
			}
			public static class Stamp
			{
				public const string DIALOG_TITLE = "スタンプ選択";
			}
		}


	}
}
