public static partial class StringUtility
{
	public static partial class Dialogs
	{

		public static class CoopRoomInputDialog
		{
			public static readonly string Title = "ルームコード入力";
			/// <summary>
			/// The int 10 is concatenated in when the type is initialized, and C# turns it into the
			/// text "10", so Body reads "教えてもらった10桁のルームコードを" plus a line break and the rest.
			/// RoomNotExistsError on the next line builds in the same digit count the same way.
			/// </summary>
			public static readonly string Body = "教えてもらった" + 10 + "桁のルームコードを\n入力してください";
			/// <summary>
			/// Same number-to-text concatenation as Body; the \n splits the message into a "room
			/// not found" line and a line asking for the 10 digits again.
			/// </summary>
			public static readonly string RoomNotExistsError = "該当のルームは存在しません\n" + 10 + "桁の数字を入れ直してください";
			public static readonly string RoomClosedError = "現在そのルームに参加することはできません";
			public static readonly string RoomFullError = "そのルームは満員のため\n参加することはできません";
			/// <summary>
			/// {0} receives the room's entry restriction text. The \n\n leaves a blank line before
			/// the "入室制限:" label, so string.Format(RoomConditionError, x) puts x at the end of the
			/// last line.
			/// </summary>
			public static readonly string RoomConditionError = "そのルームに参加することはできません\n\n入室制限:{0}";
			public static readonly string RoomAlreadyJoined = "既にルームに参加済みです\n\nタイトルへ戻ります";
			public static readonly string Search = "検索";
		}
		/// <summary>
		/// Confirmation texts for joining a room: Body for a single adventurer's room, PublicBody
		/// and PublicBody2 for the member list of a public room.
		/// </summary>
		public static class CoopRoomJoinDialog
		{
			public static readonly string Title = "ルーム参加確認";
			public static readonly string Body = "この冒険者のルームに参加しますか?";
			public static readonly string PublicBody = "ルームメンバーの一覧です";
			public static readonly string PublicBody2 = "このルームに参加しますか?";
			public static readonly string NoMember = "ルーム参加者はいません";
			public static readonly string RoomMember = "ルームメンバー";
			/// <summary>
			/// Two-slot format: string.Format(RoomMemberCount, 3, 4) yields "3/4". Giving fewer
			/// than two arguments throws FormatException.
			/// </summary>
			public static readonly string RoomMemberCount = "{0}/{1}";
			public static readonly string RoomTimeLimit = "ルーム期限";
			public static readonly string Join = "参加";
		}
		/// <summary>
		/// BodyTreasureNotice is the same leave prompt as Body with an extra paragraph saying
		/// openable treasure chests remain.
		/// </summary>
		public static class CoopRoomQuitDialog
		{
			public static readonly string Title = "ルームを出る";
			public static readonly string Body = "現在のルームから退室します\n\nよろしいですか?";
			public static readonly string BodyTreasureNotice = "現在のルームから退室します\n\n開封できる宝箱が残っていますが\nよろしいですか?";
			public static readonly string Quit = "退室";
		}
		public static class CoopRoomKickDialog
		{
			public static readonly string Title = "メンバーを外す";
			public static readonly string Body = "このメンバーをマッチングから外しますか?";
			public static readonly string ErrorMemberNotFound = "そのメンバーは既におりません";
		}
		/// <summary>
		/// Both texts have no slots; they are one-line notices for reopening and stopping member
		/// recruitment.
		/// </summary>
		public static class CoopRoomStatusDialog
		{
			public static readonly string BodyRoomOpen = "メンバー募集を再開しました";
			public static readonly string BodyRoomClose = "メンバー募集を停止しました";
		}
		public static class CoopRewardDialog
		{
			public static readonly string Body = "CP報酬を受け取りました\n※報酬はお知らせBOXに配布済みです※";
		}
		public static class CoopMessageListDialog
		{
			public static readonly string Title = "メッセージ選択";
		}
		public static class CoopYellListDialog
		{
			public static readonly string Title = "エール選択";
		}
		public static class CoopStampListDialog
		{
			public static readonly string Title = "スタンプ選択";
		}
		public static class CoopMessageDialog
		{
			public static readonly string Title = "メッセージ";
			public static readonly string OverWriteConfirmTitle = "メッセージ上書確認";
			public static readonly string OverWriteConfirmBody = "古いメッセージを新しいメッセージで\n上書きします。\n\nよろしいですか?";
			public static readonly string CompletedBody = "メッセージを書き込みました";
			public static readonly string EmptyMessage = "タップで入力";
			/// <summary>
			/// EmptyPos and PosFormat share the "座標" label: EmptyPos shows a dash where no
			/// coordinate exists, and PosFormat puts the coordinate text into {0}, so passing "12"
			/// gives "座標 12".
			/// </summary>
			public static readonly string EmptyPos = "座標  -";
			public static readonly string PosFormat = "座標 {0}";
		}
		public static class CoopMessageRemoveDialog
		{
			public static readonly string Title = "メッセージ削除確認";
			public static readonly string ConfirmBody = "このメッセージを削除しますか?";
			public static readonly string CompletedBody = "メッセージを削除しました";
			/// <summary>
			/// The button label sits one level below the dialog texts, so its full path is
			/// Dialogs.CoopMessageRemoveDialog.Button.Remove.
			/// </summary>
			public static class Button
			{
				public static readonly string Remove = "削除";
			}
		}
		public static class CoopBreakDungeonDialog
		{
			public static readonly string Header = "- マス情報 -";
			public static readonly string Completed = "このマスは完全に攻略されました";
			public static readonly string Caption = "このマスに潜入しますか？";
		}
		public static class CoopTreasureDialog
		{
			public static readonly string Title = "宝箱報酬";
			public static readonly string ConfrimBody = "開封すればGET!";
			/// <summary>
			/// {0} takes the required CP and {1} the CP still lacking, each between ^02 and ^15
			/// codes that stay in the string as written. For example,
			/// string.Format(ConfrimBodyWithCP, 500, 120) gives "開封すればGET!\n\n必要CP:^02500CP^15\n-
			/// あと^02120CP^15 -".
			/// </summary>
			public static readonly string ConfrimBodyWithCP = "開封すればGET!\n\n必要CP:^02{0}CP^15\n- あと^02{1}CP^15 -";
			public static readonly string Body = "宝箱報酬をGET!";
			/// <summary>
			/// BodyCaution2 starts with \n, so appending it to Body puts the caution on its own
			/// line.
			/// </summary>
			public static readonly string BodyCaution2 = "\n^02※お知らせBOXから受け取れます※";
			public static readonly string ErrorTreasureAlreadyReceivedBody = "宝箱はすでに開封済みです";
		}
		/// <summary>
		/// Each Body* text states an unlock condition and ends with a slot placed after a blank
		/// line, which takes a whole line of text. Unlocked and the Progress* strings are single
		/// lines.
		/// </summary>
		public static class CoopLockDialog
		{
			public static readonly string TitleLocked = "ロックされています";
			public static readonly string TitleUnlocked = "開錠されました";
			public static readonly string BodyDefeatMonster = "開錠条件:\nルームメンバーみんなで\n累計^02{0}体^15モンスター撃破\n\n{1}";
			public static readonly string BodyDefeatAnyBoss = "開錠条件:\nルームメンバーみんなで\n累計^02{0}体^15砦ボス撃破\n\n{1}";
			/// <summary>
			/// This has three slots where its siblings have two: {0} is the square's name, {1} the
			/// defeat count and {2} the trailing line. Passing only two arguments, as for
			/// BodyDefeatMonster, throws FormatException.
			/// </summary>
			public static readonly string BodyDefeatBoss = "開錠条件:\nルームメンバーみんなで\n^02{0}^15のマスを\n累計^02{1}体^15撃破\n\n{2}";
			public static readonly string BodyCp = "開錠条件:\nルームメンバーみんなで\n累計^02{0}CP^15獲得\n\n{1}";
			public static readonly string Unlocked = "- ^16達成済み！^15 -";
			/// <summary>
			/// The Progress* strings each take one number: ProgressMonster a monster count,
			/// ProgressCount a count of times and ProgressCp an amount of CP.
			/// </summary>
			public static readonly string ProgressMonster = "- あと ^02{0}体^15 -";
			public static readonly string ProgressCount = "- あと ^02{0}回^15 -";
			public static readonly string ProgressCp = "- あと ^02{0}CP^15 -";
		}

		public static class CoopLastBossClearDialog
		{
			public static readonly string Title = "マップクリア！";
			public static readonly string Body = "ルーム退室後、新たなルームで\n協力マップをプレイすることができるぞ！\n\nマップ上に開けていない宝箱がある場合は\n取り残しに注意しよう！";

		}

		public static class CoopConfirmQuitDialog
		{
			public static readonly string Title = "すべての宝箱を開封！";
			public static readonly string Body = "宝箱の中身をすべてGETしました！\nこのルームから退室しますか?\n\n※退室するとこのルームには戻れません※";
			/// <summary>
			/// Quit reuses CoopRoomQuitDialog.Quit. Reading that field runs CoopRoomQuitDialog's
			/// type initializer first, so this alias gets the text and not null, and both dialogs
			/// show the same leave label.
			/// </summary>
			public static readonly string Quit = CoopRoomQuitDialog.Quit;
			public static readonly string Stay = "残る";
		}

		public static class CoopWeatherDialog
		{
			public static readonly string Title = "天候効果";
			/// <summary>
			/// Four slots in two pairs: attribute name {0} with multiplier {1}, then {2} with {3}.
			/// The multipliers have no format specifier here, so a double 1.5 prints as "1.5" and
			/// 1.0 as "1".
			/// </summary>
			public static readonly string Body = "{0}属性のダメージ{1}倍\n{2}属性のダメージ{3}倍";
			public static readonly string ExplainTitle = "-今の天候-";
			public static readonly string ExplainTitle2 = "-次の天候-";
			public static readonly string NoEffect = "天候効果なし";
		}

		public static class CoopErrorDialog
		{
			public static readonly string BodyKickedOnTitle = "協力マップで入室していたルームの\nメンバーから外されました";
			public static readonly string BodyKicked = "メンバーから外されました\nマッチング画面に戻ります";
			public static readonly string BodyMemberNotFound = "そのメンバーは既におりません";
			public static readonly string BodyCoopExpired = "協力マップ開催期間が終了しています";
			public static readonly string TitleRoomLeaveNotAllowTime = "退室できません";
			/// <summary>
			/// {0} takes the remaining time as already-formatted text; the body says leaving is
			/// blocked until 24 hours after the room was created or until the map is cleared.
			/// </summary>
			public static readonly string BodyRoomLeaveNotAllowTime = "ルームの生成から24時間経過するか\nマップをクリアするまで退室できません\n\n退室可能まで ^02{0}";
		}

		/// <summary>
		/// In UnitUnrecievableBody, {0} is the number of monsters not received because the monster
		/// box was full. In CancelBody, {0} is the number of rewards received before the error.
		/// </summary>
		public static class MissionRetrieveAllDialog
		{
			public static readonly string Title = "達成報酬一括受取";
			public static readonly string Body = "ページ内の達成報酬を一括で受け取ります。\n\n本当によろしいですか?";
			public static readonly string UnitUnrecievableBody = "達成報酬の一括受取が完了しました。\nモンスターBOXがいっぱいのため、\n{0}体のモンスターは受け取れませんでした。";
			public static readonly string CancelBody = "{0}件の達成報酬を受け取りました。\n一括受け取り中にエラーが発生しました。";
		}
	}
	public static class Game
	{
		public static class Explain
		{
			public static class EnemySkill
			{
				/// <summary>
				/// This holds the same text as Views.UnitViews.REST_COUNT_LABEL, but the two are
				/// separate fields, so changing one leaves the other as it was.
				/// </summary>
				public static readonly string REST_COUNT_FORMAT = "あと{0}回使用可能";
			}

			public static class Soul
			{
				public static readonly string LVMAX_STUNGUARD = "受けるスタンダメージを完全に防ぐ";
			}
		}

		public static class Menu
		{
			public static class BattleGiveUpView
			{
				public static readonly string COMMENT = "このバトルに勝利することで獲得できるBPや\n勝敗にかかわらず入手できるGPを\n^2獲得することができなくなってしまいます。";
			}

			public static class ExplainView
			{
				public static readonly string TITLE = "アイコン・障害物説明";
				public static readonly string OBSTACLE_TITLE = "[障害物]";
			}

			public static class GetItemView
			{
				public static readonly string TITLE = "獲得情報";
			}

			public static class GiveUpView
			{
				public static readonly string TITLE = "ギブアップ？";
				public static readonly string COMMENT = "このフロアで獲得したEXP、コイン、\nVSチケット、ポーン、石版のかけらは\n^2すべて入手できなくなります。";
				public static readonly string CONFIRM = "本当にギブアップしますか？";
			}

			/// <summary>
			/// Labels for the option screen, one field for each setting row.
			/// </summary>
			public static class OptionView
			{
				public static readonly string TITLE = "オプション";
				public static readonly string SOUND = "音楽";
				public static readonly string SE = "効果音";
				public static readonly string TYPE = "タイプ表示";
				public static readonly string ABILITY = "特殊能力表示";
				public static readonly string FLASH = "フラッシュ演出";
				public static readonly string COMBO_SKIP = "コンボ演出スキップ";
				public static readonly string CUTIN = "スキルカットイン";
				public static readonly string SIMPLE_EFFECT = "簡易エフェクト";
				public static readonly string ARROW = "矢印表示";
				public static readonly string BTLSPEED = "倍速モード";
				public static readonly string AUTO_PLAY = "Autoプレイ";
				public static readonly string AUTO_SKILL = "スキルの使用";
				public static readonly string BOSS_STOP = "ボス戦停止";
				public static readonly string AWAKEN_SKIP = "覚醒カットイン";
				public static readonly string HP_PERCENT = "HPパーセント表示";
			}

			public static class GetItems
			{
				public static readonly string COIN_TITLE = "獲得コイン";
				public static readonly string EXP_TITLE = "獲得EXP";
				public static readonly string VS_TITLE = "獲得VSチケット";
				public static readonly string SLATE_TITLE = "獲得石版";
				public static readonly string GET_ITEMS_TITLE = "獲得ポーン";
			}

			public static class AttrView
			{
				public static readonly string TITLE = "属性説明";
				public static readonly string DUNGEON_ATTR = "ー地形効果ー";
				public static readonly string WEATHER_ATTR = "ー天候効果ー";

				/// <summary>
				/// ATTR is read by position and has five entries, indexes 0 to 4; an index of 5 or
				/// more throws IndexOutOfRangeException. The field is not readonly and array
				/// elements can be assigned, so a write to it changes the text for every later
				/// reader.
				/// </summary>
				public static string[] ATTR = new string[] {
					"火",
					"水",
					"木",
					"光",
					"闇",
				};

				/// <summary>
				/// {1:0.#} shows at most one decimal and drops a trailing zero: 1.5 gives "1.5",
				/// 2.0 gives "2" and 1.44 gives "1.4". {0} takes the attribute name.
				/// </summary>
				public static string ATTR_EXPLAIN_FORMAT = "{0}属性のダメージ{1:0.#}倍";
				public static string ATTR_NONE = "なし";
			}
		}

		public static class OverlayView
		{
			public static class BuyMStoneView
			{
				public static readonly string TITLE = "光結晶購入";
			}

			public static class GameBattleMenu
			{
				public static readonly string TOP = "ランキングバトル";
			}

			public static class GameGvmMenu
			{
				public static readonly string TOP = "モンスター討伐";
			}

			public static class MpGameMenu
			{
				public static readonly string TOP = "協力マップ";
			}


			/// <summary>
			/// Menu item labels for the in-game overlay menu.
			/// </summary>
			public static class GameMenu
			{
				public static readonly string EXPLAIN = "アイコン説明";
				public static readonly string OPTION = "オプション";
				public static readonly string GIVE_UP = "ギブアップ";
				public static readonly string GET_ITEMS = "獲得情報";
				public static readonly string ATTR = "属性説明";
			}
		}

		public static class Views
		{
			public static class UnitViews
			{
				public static readonly string REUSE_COUNT_LABEL = "発動ターン:{0}";
				public static readonly string REST_COUNT_LABEL = "あと{0}回使用可能";
			}
		}

		public static class FieldItem
		{
			public static readonly string ATKUP = "攻撃力UP";
			public static readonly string DEFUP = "防御力UP";
			public static readonly string MOVUP = "移動量UP";
			public static readonly string CRIUP = "CriticalUP";
			public static readonly string DODUP = "回避率UP";
			public static readonly string RECOVERY = "HP回復";
			public static readonly string SKILL = "スキル";
			/// <summary>
			/// AWK_ATKUP holds the same text as ATKUP, but the fields are separate and can change
			/// independently.
			/// </summary>
			public static readonly string AWK_ATKUP = "攻撃力UP";
			public static readonly string AWK_SHIELD = "ダメージ軽減";
		}

		public static class Result
		{
			public static readonly string REWARD_MUL_TITLE = "クリアー報酬";
			/// <summary>
			/// The \n breaks the message into two lines: the first says the reward was gained, the
			/// second where to collect it.
			/// </summary>
			public static readonly string REWARD_MUL_MESSAGE = "クリアー報酬を獲得しました。\nメールボックスよりお受け取りください";
		}

		/// <summary>
		/// Each HINT_nn array holds exactly two strings: index 0 is a short heading and index 1 the
		/// body, with \n marking line breaks. The field references are readonly, but their elements
		/// can still be assigned. The numbering runs from HINT_01 to HINT_29 with no gaps.
		/// </summary>
		public static class hints
		{

			public static readonly string[] HINT_01 = new string[] {
				"ダンジョンで拾える宝箱",
				"モンスターを倒すと時々宝箱をドロップ！\nコインやVSチケットが手に入るぞ"
			};

			public static readonly string[] HINT_02 = new string[] {
				"コンボ",
				"敵を囲んだらコンボのチャンス！\n同じ「やじるし」のモンスターの数だけ\n連続攻撃だ！"
			};

			public static readonly string[] HINT_03 = new string[] {
				"同時攻撃",
				"モンスターは「やじるし」の方向を\n全部一度に攻撃できるぞ\n一騎当千も夢じゃないぞ！?"
			};

			public static readonly string[] HINT_04 = new string[] {
				"モンスター育成",
				"育成でモンスターのレベルアップ！\n一度の育成で一気にレベルを上げるのが\nコイン節約のコツだぞ"
			};

			public static readonly string[] HINT_05 = new string[] {
				"モンスター進化",
				"進化素材を集めるには素材ダンジョンが\nオススメだ！\n時々もっとレアな素材が出てくる事も?"
			};

			public static readonly string[] HINT_06 = new string[] {
				"スキルレベルアップ",
				"同じスキルを持ったモンスターを素材にして\n育成するとスキルレベルが上がることが\nあるぞ！"
			};

			public static readonly string[] HINT_07 = new string[] {
				"探索",
				"編成に入れてないモンスターは\nどんどん探索に行かせよう！\n経験値やアイテムを持ち帰ってくるぞ！"
			};

			public static readonly string[] HINT_08 = new string[] {
				"探索時間",
				"長時間の探索ほどたくさんのアイテムを\n持ち帰ってくるぞ！"
			};

			public static readonly string[] HINT_09 = new string[] {
				"ランバトでBPゲット！",
				"ランバト開催中はBPゲットのチャンス！\n期間中に獲得したBPのランクに応じて\n豪華報酬も手に入るぞ！"
			};

			public static readonly string[] HINT_10 = new string[] {
				"ランバト報酬",
				"ランバト報酬には  参加した人全員が\n貰えるものもあるぞ\nランバト開催中を見逃すな！"
			};

			public static readonly string[] HINT_11 = new string[] {
				"BP",
				"集めたBPでギルドを強化しよう！\nギルドが強くなるとモンスターの\nステータスをアップできるぞ！"
			};

			public static readonly string[] HINT_12 = new string[] {
				"ギルドランキング報酬",
				"ランキングバトルには\nギルドのランキングもあるぞ！\n力を合わせて上位報酬を目指そう！"
			};

			public static readonly string[] HINT_13 = new string[] {
				"ギルド",
				"ギルドを作ったら仲間を集めてみよう\nランキングもギルド強化も\n力を合わせた方が断然オトクだぞ！"
			};

			public static readonly string[] HINT_14 = new string[] {
				"ギルド強化",
				"ギルドを強化し\nモンスターのステータスをアップ！\nギルドメンバー全員に効果があるぞ"
			};

			public static readonly string[] HINT_15 = new string[] {
				"レアモンスター",
				"ダンジョンでは、まれにレアモンスターが\n一匹でいることがあるぞ\nチャンスを逃さずゲット！"
			};

			public static readonly string[] HINT_16 = new string[] {
				"能力：飛行",
				"飛行を持っているモンスターは\n空を飛んで敵や障害物を飛び越えられるんだ\nフェアリーが進化すると飛行能力を得るぞ！"
			};

			public static readonly string[] HINT_17 = new string[] {
				"能力：全体化",
				"全体化を持っているモンスターがハートを\n取ると仲間のモンスター全員が回復するぞ\nカーバンクルが全体化能力を持ってるぞ！"
			};

			public static readonly string[] HINT_18 = new string[] {
				"探索ボーナス",
				"探索から帰ってきたモンスターを\nすぐに迎えてあげると  得られる経験値が\n3倍になるぞ！"
			};

			public static readonly string[] HINT_19 = new string[] {
				"ボスモンスターの行動",
				"ボスモンスターはターンごとに\n矢印が変化する場合があるんだ\n相手の動きをよく見て戦おう！"
			};

			public static readonly string[] HINT_20 = new string[] {
				"障害物",
				"ダンジョンにはモンスターの移動を妨げる\n障害物が出現することがあるぞ！\n障害物を利用して上手に敵と戦おう！"
			};

			public static readonly string[] HINT_21 = new string[] {
				"回復アイテム",
				"ダンジョンにはたまにハートクリスタルが\n出現するぞ！\n取得したモンスターのHPが回復するんだ！"
			};

			public static readonly string[] HINT_22 = new string[] {
				"能力",
				"特殊な能力をもったモンスターがいるんだ！\n能力はモンスター詳細で確認できるぞ"
			};

			public static readonly string[] HINT_23 = new string[] {
				"敵モンスター情報",
				"敵モンスターをタップすると\n敵モンスターの移動方向や\nボスモンスターのスキル範囲がわかるぞ！"
			};

			public static readonly string[] HINT_24 = new string[] {
				"ダンジョン登場モンスター",
				"ダンジョンに挑戦する前にそのダンジョンに\n一部登場するモンスターが確認できるぞ\nアイコンを長押しでモンスター情報も確認！"
			};

			public static readonly string[] HINT_25 = new string[] {
				"勝てなくなってきたら",
				"モンスターを育成して強化！\n障害物が増えてきたら\n飛行能力をもったモンスターがおすすめだぞ"
			};

			public static readonly string[] HINT_26 = new string[] {
				"★7モンスター",
				"★7モンスターは一定確率で4回攻撃するぞ\nさらに4回攻撃の発生確率は\nモンスターの矢印が少ないほど高くなるよ！"
			};

			public static readonly string[] HINT_27 = new string[] {
				"スタン値",
				"スタンの攻撃力/耐久力は\nモンスターの矢印が少ないほど高くなるよ！"
			};

			public static readonly string[] HINT_28 = new string[] {
				"石版のかけら",
				"石版のかけらを集めると\n特別なアイテムやモンスターを貰えるんだ\n積極的に集めよう"
			};

			public static readonly string[] HINT_29 = new string[] {
				"追撃",
				"黄龍のリーダースキル【追撃】があれば\n経験値モンスター「ホーク」も\nさくさく倒せるよ！"
			};
		}

		public static class Awaken
		{
			/// <summary>
			/// PointDisplayFormat and the Skill formats are const, so their values are compiled
			/// into every assembly that uses them, unlike the static readonly fields; after
			/// changing one, those assemblies must be rebuilt. string.Format(PointDisplayFormat, 3)
			/// gives "×3".
			/// </summary>
			public const string PointDisplayFormat = "×{0}";

			public static class Skill
			{
				/// <summary>
				/// Two slots: string.Format(AWAKEN_CONSUME_PT_SKILL_LABEL_FORMAT, 20, 50) gives "SP
				/// 20 / 50". The _550 variant below takes only one value.
				/// </summary>
				public const string AWAKEN_CONSUME_PT_SKILL_LABEL_FORMAT = "SP {0} / {1}";
				public const string AWAKEN_CONSUME_PT_SKILL_LABEL_FORMAT_550 = "消費TP:{0}";
			}
		}
	}

	/// <summary>
	/// Maps an integer mail type to display texts. GetTitle falls back on GetHeader, while
	/// GetSummary and GetBody return the caller's own text for types they don't list.
	/// </summary>
	public static class Mail
	{
		/// <summary>
		/// Every int gets a result: types not listed, such as 0, 1, 17, negatives and 24 or above,
		/// reach default. Several types share a text: 2, 4 and 9 give the same heading, and 5, 11,
		/// 19 and default give the same. Case order has no effect on lookup, so 23 placed before 18
		/// changes nothing.
		/// </summary>
		public static string GetHeader(int type)
		{
			switch (type)
			{
				case 2:                                           return "ランキングバトル";
				case 3:                                           return "ギルド";
				case 4:                                           return "ランキングバトル";
				case 5:
				case 11:                                          return "運営より";
				case 6:                                           return "ボーナス";
				case 7:
				case 13:                                          return "ボーナス";
				case 8:                                           return "機種変コード発行";
				case 9:                                           return "ランキングバトル";
				// Type 10 returns whatever StringUtility.GVM_NAME holds at the moment of the call.
				case 10:                                          return StringUtility.GVM_NAME;
				case 12:                                          return "師範代道場";
				case 14:                                          return "クリア報酬";
				case 15:
				case 16:                                          return "キャンペーン";
				case 23:                                          return "特典";
				case 18:                                          return "パッケージ販売";
				case 19:                                          return "運営より";
				case 20:
				case 21:
				case 22:                                          return "協力マップ";
				default:                                          return "運営より";
			}
		}

		/// <summary>
		/// Types 2, 3, 4, 6, 7, 8, 9, 10, 12 and 14 get fixed summaries; every other type returns
		/// title unchanged, null included. For example, type 5 with title "X" returns "X", while
		/// type 4 and type 9 both return the same battle reward text.
		/// </summary>
		public static string GetSummary(int type, string title)
		{
			switch (type)
			{
				case 2:                                           return "ランキングバトルクラスアップ報酬";
				case 3:                                           return "ギルドランキング報酬";
				case 4:
				case 9:                                           return "ランキングバトル報酬";
				// The stone name is concatenated on each call, so its current value is used.
				case 6:                                           return StringUtility.STONE_NAME + "購入ボーナス";
				case 7:                                           return "ログインボーナス";
				case 8:                                           return "機種変コード発行";
				case 10:                                          return StringUtility.GVM_NAME + "報酬";
				case 12:
				case 14:                                          return "クリア報酬";
				default:                                          return title;
			}
		}

		/// <summary>
		/// Six types (5, 9, 11, 13, 18, 19) pass title through and all others go to GetHeader. So
		/// type 9 returns the caller's title even though GetHeader(9) has a fixed text, while type
		/// 2 returns GetHeader(2). The checks are independent, so their order does not matter.
		/// </summary>
		public static string GetTitle(int type, string title)
		{
			if (type == 5) return title;
			if (type == 9) return title;
			if (type == 11) return title;
			if (type == 18) return title;
			if (type == 13) return title;
			if (type == 19) return title;
			
			return GetHeader(type);
		}
		
		/// <summary>
		/// Types 2, 3, 4, 6, 10, 12 and 14 get a fixed body; any other type returns body as given.
		/// Types 7, 8 and 9 have fixed summaries in GetSummary but pass body through here, so mail
		/// of those types keeps its own body.
		/// </summary>
		public static string GetBody(int type, string body)
		{
			switch (type)
			{
				case 2:                                           return "クラスアップ報酬を受け取ります。";
				case 3:                                           return "ギルドランキング報酬を受け取ります。";
				case 4:                                           return "ランキングバトル報酬を受け取ります。";
				case 6:                                           return StringUtility.STONE_NAME + "購入ボーナスを受け取ります。";
				case 10:                                          return StringUtility.GVM_NAME + "報酬を受け取ります。";
				case 12:
				case 14:                                          return "クリア報酬を受け取ります。";
				default:                                          return body;
			}
		}
		
		public static readonly string GachaNotAvailableTitle = "ガチャ停止中";
		public static readonly string GachaNotAvailableExplain = "現在ガチャは停止中です。\nしばらく待ってから再度お試しください。";
		public static readonly string ReceiveNothingExplain = "受け取れるお知らせはありませんでした。";
		/// <summary>
		/// Starts with two line breaks, so appending it to another message leaves a blank line
		/// before this note.
		/// </summary>
		public static readonly string GachaContains = "\n\n^02ガチャは一括受取できません。";
		public static readonly string ReceiveErrorTitle = "受け取りエラー";
		/// <summary>
		/// {0} takes a name, which is shown inside 「」 quotes.
		/// </summary>
		public static readonly string DungeonAlreadyReceived = "「{0}」は既に受け取り済みです";
		public static readonly string RewardAlreadyReceived = "^02受け取り済みです";
		public static readonly string ReceiveCoopCpBonus = "CP報酬を受け取ります。";
		public static readonly string ReceiveCoopTreasureBonus = "宝箱報酬を受け取ります。";
		public static readonly string ReceiveCoopClearBonus = "マップクリア報酬を受け取ります。";
		public static readonly string PromoPointReward = "Google Play Points 特典アイテムの\nお知らせが届きました。\nお知らせBOXからお受け取りください。";
	}
	public static partial class Menu
	{
		public static readonly string DefaultDungeonName = "ダンジョン";

		#region Promo
		public static class Promo
		{
			public static readonly string RECEIVE_CODE = "キャンペーンのお知らせが届きました。\nお知らせBOXからお受け取りください。";
		}
		#endregion

		#region Parts
		public static class Parts
		{
			#region BattleMatchingListItem
			public static class BattleMatchingListItem
			{
				public static readonly string REWARD_BP_TITLE = "獲得可能BP";
				public static readonly string REWARD_GP_TITLE = "獲得GP";
			}
			#endregion

			#region GuildListItemWithBuff
			public static class GuildListItemWithBuff
			{
				public static readonly string ATK_TITLE = "攻撃力";
				public static readonly string CRIT_TITLE = "クリティカル";
			}
			#endregion

			#region GuildTopView
			public static class GuildTopView
			{
				public static readonly string GUILD_LEVEL = "ギルドLv";
			}
			#endregion

			#region UnitDetailView
			public static class UnitDetailView
			{
				public static readonly string NEXT_LEVEL_TITLE = "次のLvまで";
                public static readonly string SKILL_EFF_INFO = "-スキル効果範囲-";
            }
            #endregion

            #region FloorCell
            public static class FloorCell
			{
				public static readonly string MISSION_TEXT_1 = "全ミッションクリアで";
				public static readonly string MISSION_TEXT_2 = "GET!";
				public static readonly string EXTRA_TEXT_1 = "このフロアをクリアで";
				public static readonly string EXTRA_TEXT_2 = "GET!";
				public static readonly string NORMAL_MISSION_TEXT_1 = "ミッションクリアで";
			}
			#endregion

			#region Market
			public static class Market
			{
				/// <summary>
				/// Each Market text takes one value: a remaining count, a remaining time as text,
				/// or a number of days.
				/// </summary>
				public static readonly string ItemLimitedCount = "残り{0}個";
				public static readonly string ItemLimitedTime = "あと{0}";
				public static readonly string ItemDetailButton = "詳細はコチラ！";
				public static readonly string ItemRemainDays = "あと{0}日";
			}
			#endregion

			#region AutoButton
			public static class AutoButton
			{
				public static readonly string Title = "オートプレイ";
				/// <summary>
				/// On and Off carry different caret prefixes before the visible label; the prefixes
				/// are part of the string and are not slots.
				/// </summary>
				public static readonly string On = "^01ON";
				public static readonly string Off = "^00OFF";
			}
			#endregion

			#region LimitedCondition
			public static class LimitedCondition
			{
				/// <summary>
				/// Two slots: {0} is the limit and {1} the remaining amount. For example,
				/// string.Format(LimitedDailyCount, 3, 2) gives "1日3回 / 残り2".
				/// </summary>
				public static readonly string LimitedPeriodCount = "期間中{0}回 / 残り{1}";
				public static readonly string LimitedDailyCount = "1日{0}回 / 残り{1}";
				public static readonly string Unlimited = "制限なし";
			}
			#endregion
		}
		#endregion

		#region Home
		public static class Home
		{
			/// <summary>
			/// {0} takes the target rank number.
			/// </summary>
			public static readonly string HeaderSubTitle1 = "ランク{0}まで";
			public static readonly string HeaderSubTitle2Rank50 = "^14経験値3倍!";
			public static readonly string HeaderSubTitle3Rank50 = "^41スタミナ1/2!";
			/// <summary>
			/// This holds the same text as HeaderSubTitle2Rank50, but the fields are separate;
			/// HeaderSubTitle2Rank150 differs only in the multiplier.
			/// </summary>
			public static readonly string HeaderSubTitle2Rank100 = "^14経験値3倍!";
			public static readonly string HeaderSubTitle2Rank150 = "^14経験値2倍!";
			public static readonly string CoopInfoNone = "イベント期間外です";
			/// <summary>
			/// Eight slots in two groups of month, day, hour and minute. {3:D2} and {7:D2} pad the
			/// minute to two digits, so hour 9 and minute 5 give "9:05", while the hour is not
			/// padded. D2 only accepts integer types; a double argument throws FormatException.
			/// </summary>
			public static readonly string CoopInfoMapPeriod = "{0}月{1}日{2}:{3:D2}〜{4}月{5}日{6}:{7:D2}";
			/// <summary>
			/// Same month, day, hour and minute layout as CoopInfoMapPeriod with one group; the
			/// minute is again padded by D2.
			/// </summary>
			public static readonly string CoopInfoRoomLimit = "ルーム期限{0}月{1}日{2}:{3:D2}";
		}
		#endregion

		#region Tops
		public static class Tops
		{
			#region Unit
			public static class Unit
			{
				#region Button
				public static class Button
				{
					public static readonly string Organize = "モンスター編成";
					public static readonly string Composition = "モンスター育成";
					public static readonly string Evolution = "モンスター進化";
					public static readonly string Awaken = "覚醒解放";
					public static readonly string Explore = "モンスター探索";
					public static readonly string Box = "モンスターBOX";
					public static readonly string Sell = "モンスター売却";
					public static readonly string Jewelize = "モンスター宝玉化";
					public static readonly string JewelBox = "宝玉BOX";
				}
				#endregion
			}
			#endregion

			#region Shop
			public static class Shop
			{
				#region Button
				public static class Button
				{
					public static readonly string Stone = "光結晶購入";
					public static readonly string Stamina = "スタミナ回復";
					public static readonly string AP = "AP回復";
					public static readonly string Box = "モンスターBOX拡張";
					public static readonly string Trade = "サモンクリスタル交換所";
					public static readonly string DungeonRelease = "ダンジョン入坑許可所";
					public static readonly string Market = "パッケージ販売";
				}
				#endregion
			}
			#endregion

			#region Trade
			public static class Trade
			{
                public static readonly string NODATA = "交換可能なアイテムがありません。";
                public static readonly string REMAIN = "残り";

				#region Dialog

				public static class Dialog
				{
                    public static readonly string DIALOG_TRADE = "交換";
                    /// <summary>
                    /// This copies NODATA from the enclosing Trade class. Reading it runs Trade's
                    /// type initializer first, so the copy gets the text and not null.
                    /// </summary>
                    public static readonly string DIALOG_NO_ITEMS = NODATA;
					public static readonly string DIALOG_LIST_EXPIRED = "データが更新されたため\nリストを更新します。";
					public static readonly string DIALOG_LIST_EXPIRED2 = "情報が更新されたため\n交換できません。";
					public static readonly string DIALOG_TRADE_ACCEPT_TITLE = "交換確認";
					public static readonly string DIALOG_DONE_EXPLAIN = "交換しました。";
					/// <summary>
					/// {0} takes the name of the item received in the exchange, placed before
					/// "と交換しますか？".
					/// </summary>
					public static readonly string DIALOG_CHECK_ACCEPT_TRADE = "{0}と交換しますか？";
					/// <summary>
					/// {0} takes the name of what is paid and {1} the amount, which is wrapped
					/// after a ^02 code.
					/// </summary>
					public static readonly string DIALOG_NEED_PRICE = "^15必要{0}:^02{1}";
					/// <summary>
					/// Four slots around the arrow: {0}{1} are joined directly before it and {2}{3}
					/// after it, with {2} between ^16 and ^15 codes.
					/// </summary>
					public static readonly string DIALOG_BRING_COUNTS = "^15所持数:{0}{1}→^16{2}^15{3}";
					public static readonly string DIALOG_COUNTER_STOP = "所持数をオーバーするため\n交換できません。";
					public static readonly string DIALOG_UNKNOWN_ERROR = "予期しないエラーが発生しました。\nタイトルに戻ります。";
					public static readonly string DungeonProcessing = "開放処理中...";
					public static readonly string TradeProcessing = "交換処理中...";
				}
				#endregion
			}
			#endregion

			#region DungeonTrade
			public static class DungeonTrade
			{
				/// <summary>
				/// DUNGEON_NAME_FORMAT wraps a name in 「」; DUNGEON_IS_RELEASED has no slot and
				/// reads as a suffix.
				/// </summary>
				public static readonly string DUNGEON_NAME_FORMAT = "「{0}」";
				public static readonly string DUNGEON_IS_RELEASED = "を開放中";

				#region Dialog

				public static class Dialog
				{
					public static readonly string DIALOG_TRADE = "開放";
					/// <summary>
					/// This takes the same value as Trade.Dialog.DIALOG_NO_ITEMS, reached by its
					/// full path; reading it runs Trade's initializer first.
					/// </summary>
					public static readonly string DIALOG_NO_ITEMS = Menu.Tops.Trade.NODATA;
					public static readonly string DIALOG_LIST_EXPIRED2 = "情報が更新されたため\nダンジョンを開放できません。";
					public static readonly string DIALOG_TRADE_ACCEPT_TITLE = "開放確認";
					/// <summary>
					/// {0} is the dungeon name inside 「」 and {1} is text placed directly before
					/// "開放".
					/// </summary>
					public static readonly string DIALOG_CHECK_ACCEPT_TRADE = "「{0}」を{1}開放しますか？";
					public static readonly string DIALOG_CHECK_ACCEPT_CAUTION = "^02※同じダンジョンが{0}以内に開催されます※";
					/// <summary>
					/// The same two slots as DIALOG_CHECK_ACCEPT_TRADE, with a line break after the
					/// name.
					/// </summary>
					public static readonly string DIALOG_DONE_EXPLAIN = "「{0}」を\n{1}開放しました。";
					public static readonly string DIALOG_CHECK_STA_CAUTION1 = "スタミナの最大値が、ダンジョン潜入に必要\nなスタミナ量を下回っているので\n開放できません。";
					public static readonly string DIALOG_CHECK_STA_CAUTION2 = "^02※現在のスタミナの最大値では潜入できない\nフロアがあります※";
					public static readonly string DIALOG_ALREADY_RELEASED = "同じダンジョンが既に開放されてます。\nタイトルへ戻ります。";
					public static readonly string DIALOG_ALREADY_AVAILABLE = "同じダンジョンが開催されているので\n開放できません。";
					/// <summary>
					/// This is a question, not an error: it asks whether to release the dungeon
					/// anyway while the monster box is full.
					/// </summary>
					public static readonly string DIALOG_MONSTER_BOX_FULL = "モンスターBOXが一杯の状態では\nダンジョン潜入できませんが、\nこのまま開放しますか？";
				}
				#endregion
			}
			#endregion
			#region Battle
			public static class Battle
			{
				#region Title
				public static class Title
				{
					public static readonly string SoloRank = "個人順位";
				}
				#endregion
				#region Button
				public static class Button
				{
					public static readonly string SoloRanking = "個人\nランキング";
					public static readonly string GuildRanking = "ギルド\nランキング";
					public static readonly string SoloReward = "個人報酬";
					public static readonly string GuildReward = "ギルド報酬";
				}
				#endregion
			}
			#endregion
			#region Etc
			public static class Etc
			{
				#region Button
				public static class Button
				{
					public static readonly string NewInfo = "最新情報";
					public static readonly string HintInfo = "攻略情報";
					public static readonly string Mail = "お知らせBOX";
					public static readonly string Album = "モンスター図鑑";
					public static readonly string Option = "オプション";
					public static readonly string HowTo = "遊びかた";
					public static readonly string Help = "ヘルプ";
					public static readonly string UserInfo = "ユーザー情報";
					public static readonly string Support = "サポート";
					public static readonly string Rule = "利用規約";
					public static readonly string Money = "資金決済法に基づく表示";
					public static readonly string Policy = "プライバシーポリシー";
					public static readonly string Credit = "クレジット / コピーライト";
					public static readonly string Title = "タイトルへ戻る";
					/// <summary>
					/// Slate and Mission copy StringUtility.SLATE_NAME and MISSION_NAME as they are
					/// when Button is first initialized; later reads of these fields keep that
					/// copy.
					/// </summary>
					public static readonly string Slate = StringUtility.SLATE_NAME;
					public static readonly string Mission = StringUtility.MISSION_NAME;
				}
				#endregion
			}
			#endregion
		}
		#endregion

		#region Units
		public static partial class Units
		{
			#region UnitBadgeView
			public static class UnitBadgeView
			{
				public static readonly string SELECT_LABEL = "ソウルを選んでください";
			}
			#endregion

			#region UnitCompositionView
			public static class UnitCompositionView
			{
				public static readonly string EXPLAIN_TEXT = "素材モンスターを選択してください";
				public static readonly string LACK_OF_MONEY = "必要なコインが足りません";
				public static readonly string COST_NUM_TITLE_LABEL = "コイン";
				public static readonly string EARNED_EXP_TITLE_LABEL = "獲得EXP";
				public static readonly string SELECT_NUM_TITLE_LABEL = "選択数";
			}
			#endregion

			#region UnitDeckEditView
			public static class UnitDeckEditView
			{
				public static readonly string OWNED_TITLE_LABEL = "総数";
				public static readonly string COST_TITLE_LABEL = "コスト";
				public static readonly string TutorialBody = "編成が終わったら『決定』をタップしよう！";
			}
			#endregion

			#region UnitPartsView
			public static class UnitPartsView
			{
				public static readonly string HAVE_TITLE_LABEL = "所持数";
			}
			#endregion

			#region UnitDeckListView
			public static class UnitDeckListView
			{
				/// <summary>
				/// string.Format(DeckNameTemplate, 3) gives "編成3".
				/// </summary>
				public static readonly string DeckNameTemplate = "編成{0}";
				#region Title
				public static class Title
				{
					public static readonly string TotalCost = "総コスト";
				}
				#endregion
			}
			#endregion

			#region UnitEvolutionView
			public static class UnitEvolutionView
			{
				/// <summary>
				/// LevelRewind is the evolution note (level returns to 1), and LevelTakeOver is the
				/// awakening note (level is kept).
				/// </summary>
				public static readonly string LevelRewind = "※進化するとLvは1に戻ります";
				public static readonly string LevelTakeOver = "※解放前のLvは引き継がれます";
				public static readonly string CantEvolution = "進化できません";
				public static readonly string CantAwaken = "覚醒解放できません";
				public static readonly string LackOfEvolutionMaterial = "進化素材が足りません";
				public static readonly string LackOfAwakenMaterial = "覚醒解放素材が足りません";
				public static readonly string LackOfAwakenLevel = "モンスターのレベルが足りません";
				public static readonly string EvolutionCostOver = "進化させるとコストオーバーします";
				public static readonly string AwakenCostOver = "解放させるとコストオーバーします";
				public static readonly string DialogAwakenComplete = "解放成功";
				/// <summary>
				/// {0} takes the new form's name, followed by "に" and a line break.
				/// </summary>
				public static readonly string DialogAwakenResult = "{0}に\n覚醒解放しました。";
			}
			#endregion

			#region UnitJewelizeView
			public static class UnitJewelizeView
			{
				public static readonly string Body = "宝玉化したいモンスターを選択してください";
			}
			#endregion
		}
		#endregion
	}
}
