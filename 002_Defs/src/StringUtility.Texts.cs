/*
 * Holds the game's fixed player-facing text as static readonly fields of StringUtility: labels,
 * button captions, dialog titles and bodies, composite format templates with numbered {n} slots,
 * and parallel arrays read by index. Several fields are built from earlier ones by concatenation
 * or string.Format while the type initializes. Static initializers run in the order written, so a
 * source field must stay above the fields built from it. Many strings embed caret markup tags such
 * as ^00, and a caller formatting a template must pass an argument for every slot index it uses.
 * One shared StringBuilder is the only field not marked readonly.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// StringUtility
/// </summary>
public static partial class StringUtility
{
    // 表題、ボタン文字列等
    public static readonly string STONE_NAME = "光結晶";
    /// <summary>
    /// ERROR_LACK_OF_POINT further down is built by concatenating this value when the type
    /// initializes, so an edit here also changes that error message.
    /// </summary>
    public static readonly string POINT_NAME = "ガチャポイント";
    /// <summary>
    /// Root of a chain: POINT_UNIT copies this reference, and REWARD_TYPE_POINT,
    /// REWARD_TYPE_POINT_NUM_UNIT and DIALOG_GACHA_OWNED_GP copy or append POINT_UNIT. With 500,
    /// REWARD_TYPE_POINT_NUM_FORMAT therefore renders "500GP". Dialog texts such as
    /// DIALOG_GACHA_EXPLAIN and GACHA_POINT_CONFIRM spell GP as a literal instead, so they do not
    /// follow an edit here.
    /// </summary>
    public static readonly string GP_NAME = "GP";
    /// <summary>
    /// ERROR_LACK_OF_DRUG and ERROR_DRUG_LIMIT prepend this name at initialization. The AP and
    /// stamina recovery item names further down are separate literals and are not derived from it,
    /// even though they end in the same word.
    /// </summary>
    public static readonly string DRUG_NAME = "回復薬";
    /// <summary>
    /// Must stay below GP_NAME, because static readonly initializers run top to bottom. If this
    /// line ran first it would read null, and REWARD_TYPE_POINT_NUM_FORMAT would become just "{0}",
    /// since concatenating null adds nothing. A count of 500 would then render as "500" with no
    /// unit.
    /// </summary>
    public static readonly string POINT_UNIT = GP_NAME;
    /// <summary>
    /// Copied into REWARD_TYPE_COIN and prefixed onto ERROR_COIN_LIMIT at initialization. The
    /// counter word for coins is a separate literal in REWARD_TYPE_COIN_NUM_UNIT, so changing this
    /// name leaves the count templates untouched.
    /// </summary>
    public static readonly string COIN_NAME = "コイン";
    /// <summary>
    /// Holds the same text as REWARD_TYPE_CRYSTAL, but the two are independent literals; changing
    /// one leaves the other as it was.
    /// </summary>
    public static readonly string SCOIN_NAME = "サモンクリスタル";
    /// <summary>
    /// Reused by REWARD_TYPE_BTICKET, REWARD_TYPE_BSTONE_TICKET and RANKING_BATTLE_BET_TITLE. Each
    /// of them reads this value when the type initializes, so it has to stay declared above them.
    /// </summary>
    public static readonly string BTICKET_NAME = "VSチケット";
    /// <summary>
    /// Copy or prefix source for the slate texts further down, including SLATE_LIST_EMPTY, the
    /// three slate dialog titles, SLATE_ALREADY_RECEIVED, ERROR_LACK_OF_SLATE and
    /// UNITBOX_LIMIT_OVER_EXPLAIN_SLATE. All of them capture its value once, at type
    /// initialization.
    /// </summary>
    public static readonly string SLATE_NAME = "石版のかけら";
    public static readonly string SLATE_UNIT = "個";
    /// <summary>
    /// Concatenated into the three mission list empty messages, the mission reward messages and
    /// UNITBOX_LIMIT_OVER_EXPLAIN_MISSION. MISSION_RECEIVABLE_TITLE and the other mission dialog
    /// texts spell the word out literally and do not follow an edit here.
    /// </summary>
    public static readonly string MISSION_NAME = "ミッション";
    public static readonly string BP_NAME = "BP";
    /// <summary>
    /// Copies BP_NAME, and REWARD_TYPE_BP_NUM_UNIT copies this in turn, so a count of 30 passed to
    /// REWARD_TYPE_BP_NUM_FORMAT renders "30BP". This chain only holds while the three declarations
    /// keep their top-to-bottom order.
    /// </summary>
    public static readonly string BP_UNIT = BP_NAME;
    public static readonly string DEFAULT_USER_NAME = "冒険者";

    public static readonly string EXP_NAME = "EXP";
    /// <summary>
    /// Same text as TIME_REMAIN further down, held in a separate field, so the two can be edited
    /// independently.
    /// </summary>
    public static readonly string EXP_REMAIN = "あと";
    public static readonly string RANK_MAX = "RANK MAX";

    public static readonly string DROP_NAME = "ドロップ";
    /// <summary>
    /// Holds the same text as DROP_NAME. The fields are separate, so either can change without
    /// affecting the other.
    /// </summary>
    public static readonly string SOULDROP_NAME = "ドロップ";
    public static readonly string COIN_BOX_NAME = "コイン箱";

    public static readonly string TICKET_NAME = "バトチケ";
    public static readonly string STAMINA_NAME = "スタミナ";

    public static readonly string MONSTER_NAME = "モンスター";
    public static readonly string MONSTER_UNIT = "体";

    public static readonly string ALL_NUM = "総数";

    public static readonly string EMPTY = string.Empty; // 空、空っぽ

    /// <summary>
    /// Unlike EMPTY above, this holds visible text, so a label assigned NONE is not blank and
    /// string.IsNullOrEmpty returns false for it.
    /// </summary>
    public static readonly string NONE = "なし"; // 空、空っぽ
    public static readonly string ON = "ON"; // ON
    public static readonly string OFF = "OFF"; // OFF

	// 副属性用の接尾辞
    public static readonly string SUB_ATTR = "副属性";

	// 副属性名
	public static readonly string[] SUB_ATTR_NAMES = new string[]{
		"火",
		"烈",
		"緋",
		string.Empty, // 無しは空文字
		"水",
		"渦",
		"蒼",
		string.Empty, // 無しは空文字
		"木",
		"樹",
		"翠",
		string.Empty, // 無しは空文字
		"光",
		"閃",
		"煌",
		string.Empty, // 無しは空文字
		"闇",
		"漆",
		"冥",
		string.Empty, // 無しは空文字
	};

	// 副属性その属性の色を表すインライン
	public static readonly string[] SUB_ATTR_INLINE = new string[]{
		"^00",
		"^00",
		"^04",
		"^04",

		"^00",
		"^00",
		"^09",
		"^09",

		"^00",
		"^00",
		"^08",
		"^08",

		"^00",
		"^00",
		"^11",
		"^11",

		"^00",
		"^00",
		"^10",
		"^10",
	};


	// 副属性その属性の色を表すインライン、アビリティ
	public static readonly string[] SUB_ATTR_INLINE_AWAKENING = new string[]{
		"^37",
		"^37",
		"^04",
		"^04",

		"^37",
		"^37",
		"^09",
		"^09",

		"^37",
		"^37",
		"^08",
		"^08",

		"^37",
		"^37",
		"^11",
		"^11",

		"^37",
		"^37",
		"^10",
		"^10",
	};

	// 副属性名なし
	public static readonly string SUB_ATTR_NONE = "無";

	// 副属性アップ表記
	public static readonly string[] SUB_ATTR_UPS = new string[]{
		"小アップ",
		"中アップ",
		"大アップ",
		"特大アップ",
	};

    // 属性などで使う文言
    public static readonly string ATTR = "属性";
    public static readonly string CHEMISTRY = "相性";

    // AND/OR
    public static readonly string AND = "AND";
    public static readonly string OR = "OR";

    // ボーナス倍率
    public static readonly string BONUS_FORMAT_01 = "{0}倍";
    /// <summary>
    /// Builds a decimal from two separate arguments placed around a literal dot: arguments 1 and 5
    /// give "1.5倍". Neither slot has a format specifier, so a fraction argument of 5 cannot express
    /// 1.05. The caller must already supply the digits it wants shown, leading zeros included.
    /// </summary>
    public static readonly string BONUS_FORMAT_02 = "{0}.{1}倍";
    /// <summary>
    /// Renders a fraction with a fixed numerator of one: an argument of 4 gives "1/4".
    /// </summary>
    public static readonly string BONUS_FORMAT_03 = "1/{0}";

    // ギルド砲撃/イベントダンジョン
    public static readonly string GVM_NAME = "モンスター討伐";
    /// <summary>
    /// Holds the same text as COOP_FORTRESS_NAME on the next line. RESUME_COOP1x1_MESSAGE and
    /// RESUME_COOP_FORTRESS_MESSAGE each read their own field, so the two resume messages stay
    /// identical only while these two texts do.
    /// </summary>
    public static readonly string COOP1x1_NAME = "協力マップ";
    public static readonly string COOP_FORTRESS_NAME = "協力マップ";

    // ゲーム画面の表示説明
    public static readonly string GAME_MENU_EXPLAIN_TITLE = "アイコン・障害物説明";
    public static readonly string GAME_MENU_EXPLAIN_NO_OBJ_TITLE = "アイコン説明";
    public static readonly string GAME_MENU_EXPLAIN_NO_STATUS = "かかっている効果はありません";

    /// <summary>
    /// UNIT TYPE
    /// </summary>
	public static readonly string[] UNIT_TYPE_NAMES = new string[]{
		"育成用",
		"進化用",
		"副属性用",
		"売却用",
		"ソウルスロット開放用",
		"攻撃タイプ",
		"HPタイプ",
		"バランスタイプ",
        "アタックタイプ",
        "スキルアタックタイプ",
        "カウンタータイプ",
        "アシストタイプ",
        "ディフェンスタイプ",
        "スキル育成用", //SkillUP
        "副属性用：火水木",
        "副属性用：光闇",
        "覚醒解放用",
	};
	
	/// <summary>
	/// Runs parallel to UNIT_TYPE_NAMES above: both hold 17 entries, and the icon for a type sits
	/// at the same index as its name. The number in an icon name does not follow the index; index 5
	/// maps to ico_type01, and indexes 2, 14 and 15 all map to ico_type08. A new type has to be
	/// added to both arrays at the same position, or names and icons drift apart.
	/// </summary>
	public static readonly string[] UNIT_TYPE_ICON_NAMES = new string[]{
		"ico_type05",
		"ico_type06",
		"ico_type08",
		"ico_type09",
		"ico_type15",
		"ico_type01",
		"ico_type02",
		"ico_type03",
        "ico_type11",
        "ico_type14",
        "ico_type13",
        "ico_type12",
        "ico_type10",
        "ico_type07",
        "ico_type08",
        "ico_type08",
        "ico_type16"
	};

    // 成分判定（ダイアログ）
    public static readonly string DIALOG_CAUTION_RARE_CONTAINS = "※レアモンスターが含まれています※";
    /// <summary>
    /// The DIALOG_CAUTION_* lines from here on share one shape: a single warning line framed by
    /// reference marks, with no {n} slot. They can be shown or joined without string.Format.
    /// </summary>
    public static readonly string DIALOG_CAUTION_SELL_CONTAINS = "※売却用モンスターが含まれています※";
    public static readonly string DIALOG_CAUTION_EVOLUTION_CONTAINS = "※進化用モンスターが含まれています※";
    public static readonly string DIALOG_CAUTION_AWAKEN_CONTAINS = "※覚醒解放用モンスターが含まれています※";

    public static readonly string DIALOG_CAUTION_COMPOSITION_CONTAINS = "※育成用モンスターが含まれています※";

    public static readonly string DIALOG_CAUTION_SKILL_UP_CONTAINS = "※スキル育成用モンスターが含まれています※"; //SkillUP
    
    public static readonly string DIALOG_CAUTION_INVALID_SKILL_UP_CONTAINS = "※無効なスキル育成用モンスターが含まれています※"; //SkillUP 無効なスキル育成

    public static readonly string DIALOG_CAUTION_SUB_ATTR_CONTAINS = "※副属性用モンスターが含まれています※";

    public static readonly string DIALOG_CAUTION_SOUL_CONTAINS = "※ソウル所持モンスターが含まれています※";

    public static readonly string DIALOG_CAUTION_SOUL_SLOT_OPEN_CONTAINS = "※ソウルスロット開放モンスターが含まれています※";

    // ダイアログ（育成吸収あり、空きスロットあり）
    // [ART-241]10 ソウルの空きスロットが存在する状態で潜入する場合、表示が変更に
    public static readonly string DIALOG_TITLE_EMPTY_SLOT = "ソウル選択";
    /// <summary>
    /// Three literals joined with +, which the compiler folds into one constant string. Each
    /// segment opens with its own caret tag, and the double line break leaves an empty line before
    /// the closing question.
    /// </summary>
    public static readonly string DIALOG_EXPLAIN_EMPTY_SLOT = "^15引き継がないソウルが存在します\n" +
		"^02※スロットが空いています※\n\n" +
		"^15このまま続けますか?";
    public static readonly string DIALOG_YES_EMPTY_SLOT = "育成する";
    /// <summary>
    /// Same text as CANCEL further down but declared separately, so this dialog's button can be
    /// relabeled on its own.
    /// </summary>
    public static readonly string DIALOG_NO_EMPTY_SLOT = "キャンセル";

    public static readonly string ABILITY = "能力";
    /// <summary>
    /// Same text as ATTR above and SORT_ATTR further down; each is its own field.
    /// </summary>
    public static readonly string ATTRIBUTE = "属性";
    public static readonly string RARITY = "レアリティ";
    // フィルター
    public static readonly string FILTER_TO_TOPPAGE = "属/タイプ/★"; // @モンスターの絞り込み
    public static readonly string FILTER_ABI_EXPLAIN = "※モンスターが所持する能力のみ表示されます";

    public static readonly string FILTER_ABI_NOLIST = "能力を持つモンスターがいません";

    // チャレンジダンジョンの制約条件の表記
    public static readonly string CHALLENGE_RULE_CRITICAL_OK = "クリティカル発生確定";
    /// <summary>
    /// The CHALLENGE_RULE_* fields come in _OK and _NG pairs for critical hits, dodges and four-hit
    /// attacks, followed by two single boost labels. None of them has a {n} slot.
    /// </summary>
    public static readonly string CHALLENGE_RULE_CRITICAL_NG = "クリティカル発生なし";

    public static readonly string CHALLENGE_RULE_DODGE_OK = "回避発生確定";
    public static readonly string CHALLENGE_RULE_DODGE_NG = "回避発生なし";

    public static readonly string CHALLENGE_RULE_4ATK_OK = "4回攻撃発生確定";
    public static readonly string CHALLENGE_RULE_4ATK_NG = "4回攻撃発生なし";

    public static readonly string CHALLENGE_RULE_SKILL_BOOST = "スキルMAX";
    public static readonly string CHALLENGE_RULE_AWAKE_BOOST = "TPMAX";

    // ガチャで使う文言
    public static readonly string GACHA_HYPER_UP_FORMAT = "^04超絶UP!{0}";

    /// <summary>
    /// Passing 3 yields "^22Lv3確定!". The leading caret tag is part of the template, so the
    /// formatted result already starts with it.
    /// </summary>
    public static readonly string GACHA_LEVEL_FIX_FORMAT = "^22Lv{0}確定!";

    /// <summary>
    /// Same shape as GACHA_LEVEL_FIX_FORMAT with the skill wording: an argument of 2 gives
    /// "^22スキルLv2確定!".
    /// </summary>
    public static readonly string GACHA_SKILL_LEVEL_FIX_FORMAT = "^22スキルLv{0}確定!";

    /// <summary>
    /// Named as a format but contains no {n} slot. string.Format ignores extra arguments, so
    /// formatting it returns the text unchanged.
    /// </summary>
    public static readonly string GACHA_BADGE_FIX_FORMAT = "^22ソウル確定!";

    public static readonly string GACHA_BADGE_UP_FORMAT = "^04ソウル超絶UP!{0}";

    // 「x」ボタン表記などに
    public static readonly string POW = "×";

    // ボーナスポイント的なやつで使う文字
    public static readonly string MULTIPLE = "倍";

    // ダメージ関数で使う●や○とか
    public static readonly string E_DOT = "●";
    /// <summary>
    /// E_DOT and D_DOT are the filled and hollow circle marks, one character each.
    /// </summary>
    public static readonly string D_DOT = "○";

    // ゲーム中
    public static readonly string GAME_ZANTURN = "残り {0}ターン";

    // combo系
    public static readonly string COMBO_BONUS_FORMAT = "^22{0}combo^14ボーナス";
    /// <summary>
    /// Same words as COMBO_BONUS_FORMAT with the caret tags removed; with 5 this gives
    /// "5comboボーナス". When the wording changes, both fields need the same edit or the two renderings
    /// disagree.
    /// </summary>
    public static readonly string COMBO_BONUS_SHADOW_FORMAT = "{0}comboボーナス";
    /// <summary>
    /// The {0:0.0} slot prints exactly one fractional digit: 1.5 gives 1.5 and 2 gives 2.0. The
    /// decimal separator comes from the culture in effect when string.Format runs, unless the
    /// caller passes a format provider.
    /// </summary>
    public static readonly string COMBO_BONUS_BUFF_FORMAT = "^25攻撃力^22{0:0.0}^25倍!!";
    /// <summary>
    /// Tag-free twin of COMBO_BONUS_BUFF_FORMAT using the same {0:0.0} slot, so the number reads
    /// the same in both.
    /// </summary>
    public static readonly string COMBO_BONUS_BUFF_SHADOW_FORMAT = "攻撃力{0:0.0}倍!!";


    // OVERKILL系
    public static readonly string OVER_KILL_BONUS_FORMAT = "^08OVER KILL^14ボーナス";
    /// <summary>
    /// Shares its wording with OVER_KILL_BONUS_FORMAT on the line above. Only the tagged one
    /// carries caret markup, and neither has a slot.
    /// </summary>
    public static readonly string OVER_KILL_BONUS_SHADOW_FORMAT = "OVER KILLボーナス";
    /// <summary>
    /// The multiplier slot has no format specifier. A double such as 2.5 prints in its default
    /// form, and an integer 3 prints as "3".
    /// </summary>
    public static readonly string OVER_KILL_BONUS_BUFF_FORMAT = "^00ギルド砲撃の弾数^08{0}倍^00!!";
    public static readonly string OVER_KILL_BONUS_BUFF_SHADOW_FORMAT = "ギルド砲撃の弾数{0}倍!!";

    // プッシュ通知タイトル
    public static readonly string PUSH_TITLE = "サモンズボード";
    // プッシュ用テキスト
    public static readonly string EXPLORE_PUSH_MESSAGE = "探索モンスター{0}が帰ってきた!!";

    // 残り時間表記
    public static readonly string BETWEEN_TITLE = "開催期間";

    // ガーディアン、スターターで使うバフテキスト
    public static readonly string[] FRIEND_BUFF_NAMES = new string[] { "なし", "^14攻撃力 ^22アップ!!", "^14ダメージ ^22減少!!", "^14クリティカル ^22アップ!!", "^14回避率 ^22アップ!!", "^14スキルブースト!!", "^14クリティカル攻撃力\n^22アップ!!", "^14HP ^22アップ!!" };
    /// <summary>
    /// Parallel to FRIEND_BUFF_NAMES above: both hold 8 entries in the same order, with index 0 as
    /// the no-buff text, and this copy drops the caret tags. Index 6 contains an embedded line
    /// break in both arrays, so that entry spans two lines wherever it is drawn.
    /// </summary>
    public static readonly string[] FRIEND_BUFF_SHADOW_NAMES = new string[] { "なし", "攻撃力 アップ!!", "ダメージ 減少!!", "クリティカル アップ!!", "回避率 アップ!!", "スキルブースト!!", "クリティカル攻撃力\nアップ!!", "HP アップ!!" };

    // 注意事項テキスト
    public static readonly string INSTRUCTION_TEXT = "※ご注意※\n\n" +
                                                     "このアプリは最後まで無料で\n遊ぶことができますが、\n一部有料でアイテムを買うこともできます。\n\n\n\n" +
                                                     "未成年(20歳未満)の方へ\n\n" +
                                                     "有料のアイテムを買う時は、\n必ずお父さんやお母さんに\n" +
                                                     "許可(おゆるし)をもらうか、\n一緒に買うようにしてください。\n";


    // 警告
    public static readonly string EXCEPTION_TITLE = "警告!!";
    public static readonly string DISTRIBUTION_ACCESS_EXCEPTION = "本番環境にアクセスしようとしています。\nよろしいですか?"; // 例外ページ 本番環境検証時

	// エラー処理(アセットバンドル)注意
	public static readonly string EXCEPTION_ASSETBUNDLE_TITLE = "データ更新";	// [ART-192]2.11 アセットバンドル通信エラー表示の整理
    public static readonly string EXCEPTION_ASSETBUNDLE_MESSAGE = "最新のデータが存在します。\nアプリの再起動を行なってください。"; // [ART-192]2.11 アセットバンドル通信エラー表示の整理

    //再起動のヘルプメッセージとURL
    public static readonly string REBOOT_URL_MESSAGE = "再起動の方法"; // [ART-192]2.11 アセットバンドル通信エラー表示の整理

    //ディスク空き容量不足
    public static readonly string EXCEPTION_DISK_FULL_TITLE = "空き容量不足"; // [ART-501]3.4 ダウンロード中未解凍チャンクの解凍を試みて失敗した場合
    /// <summary>
    /// The size hint is literal text inside the message, not a slot; changing the figure means
    /// editing the string itself.
    /// </summary>
    public static readonly string EXCEPTION_DISK_FULL_MESSAGE = "端末の空き容量が不足しています。\n空き容量をご確認の上、\nアプリの再起動を行なってください。\n\n（空き容量の目安は100MBです）"; // [ART-501]3.4 ダウンロード中未解凍チャンクの解凍を試みて失敗した場合

    //データ修復
    public static readonly string RECOVERY_DATA_CONFIRM_TITLE = "データ修復"; // [ART-355]1.4 データ修復
    public static readonly string RECOVERY_DATA_CONFIRM_MESSAGE = "データ修復を本当に行いますか?"; // [ART-355]1.4 データ修復
    /// <summary>
    /// Every piece of this message is a literal, so the compiler folds the + chain into one
    /// constant. The trailing // notes on each source line sit outside the quotes and add nothing
    /// to the text.
    /// </summary>
    public static readonly string RECOVERY_DATA_RESULT_SUCCESS = "データ修復を正常に行いました。\n" + // [ART-355]1.4 データ修復
                                                                 "※必ずアプリの再起動をおこなってから\n" + // [ART-355]1.4 データ修復
                                                                 "ゲームをプレイしてください。"; // [ART-355]1.4 データ修復
    public static readonly string RECOVERY_DATA_RESULT_FAILED = "データ修復に失敗しました。\n" + // [ART-355]1.4 データ修復
                                                                "アプリを再起動後、再度データ修復を行ってください。"; // [ART-355]1.4 データ修復


    // 再開処理（ゲーム毎に違うメッセージを使用）
    public static readonly string RESUME_TITLE = "再開確認";
    public static readonly string RESUME_DUNGEON_MESSAGE = "ダンジョン潜入中のデータが存在します。\n再開しますか?";
    public static readonly string RESUME_BATTLE_MESSAGE = "ランバト中のデータが存在します。\n再開しますか?";
    /// <summary>
    /// Unlike the literal chains above, this concatenation reads GVM_NAME, which is static readonly
    /// rather than const. It is therefore evaluated at run time while the type initializes, and it
    /// depends on GVM_NAME being declared earlier. If that order were reversed, the name would be
    /// missing and the text would begin with the words that follow it.
    /// </summary>
    public static readonly string RESUME_GVM_MESSAGE = GVM_NAME + "中のデータが存在します。\n再開しますか?";
    /// <summary>
    /// Reads COOP1x1_NAME, while the next field reads COOP_FORTRESS_NAME, so each resume message
    /// follows its own name field.
    /// </summary>
    public static readonly string RESUME_COOP1x1_MESSAGE = COOP1x1_NAME + "でバトル中のデータが存在します。\n再開しますか?";
    public static readonly string RESUME_COOP_FORTRESS_MESSAGE = COOP_FORTRESS_NAME + "でバトル中のデータが存在します。\n再開しますか?";

    public static readonly string RESUME_CONFIRM_MESSAGE = "再開を本当に諦めますか?";
    /// <summary>
    /// RESUME_YES and RESUME_NO are the two button captions for the resume prompt.
    /// RESUME_CONFIRM_MESSAGE above asks a second time about giving up.
    /// </summary>
    public static readonly string RESUME_YES = "再開する";
    public static readonly string RESUME_NO = "諦める";

    public static readonly string SAVE_FILE_DAMAGE_MESSAGE = "正常な終了が行われなかったため\n再開できません。";

    // Assetbundle処理エラー
    public static readonly string ASSET_NULL_ERROR = "AssetBundle is NULL.";
    /// <summary>
    /// ASSET_ERROR_01 to _03 end with a label and colon but have no {n} slot, so the detail has to
    /// be appended rather than formatted in. ASSET_NULL_ERROR is complete on its own.
    /// </summary>
    public static readonly string ASSET_ERROR_01 = "AssetBundle Contents Not Found. name:";
    public static readonly string ASSET_ERROR_02 = "AsetBundle Load Error. err:";
    public static readonly string ASSET_ERROR_03 = "AssetBundle Prefab Not Found. name:";

    // ファイルアクセスエラー
    public static readonly string FILE_ACCESS_ERROR_TITLE = "予期しないエラー";
    /// <summary>
    /// FILE_ACCESS_ERROR_*, ASSET_SERVER_ERROR_*, MEMORY_CHEAT_* and REAZON_CHEAT_GO_TO_* hold
    /// identical title and message text in separate fields. Each screen can be reworded without
    /// touching the others.
    /// </summary>
    public static readonly string FILE_ACCESS_ERROR_MESSAGE = "予期しないエラーが発生しました。\nタイトルに戻ります。";

    // AssetBundleのサーバ通信エラー
    public static readonly string ASSET_SERVER_ERROR_TITLE = "予期しないエラー";
    public static readonly string ASSET_SERVER_ERROR_MESSAGE = "予期しないエラーが発生しました。\nタイトルに戻ります。";

    // メモリ改ざん
    public static readonly string MEMORY_CHEAT_TITLE = "予期しないエラー";
    public static readonly string MEMORY_CHEAT_MESSAGE = "予期しないエラーが発生しました。\nタイトルに戻ります。";

	// reazonチートboot認識
	public static readonly string REAZON_CHEAT_GO_TO_TITLE = "予期しないエラー";
    public static readonly string REAZON_CHEAT_GO_TO_MESSAGE = "予期しないエラーが発生しました。\nタイトルに戻ります。";

    // ギルド砲撃期間終了
    public static readonly string GVM_TERM_OVER_TITLE = GVM_NAME + "期間終了";
    /// <summary>
    /// GVM_TERM_OVER_TITLE and this message both read GVM_NAME at initialization, so renaming
    /// GVM_NAME rewords both.
    /// </summary>
    public static readonly string GVM_TERM_OVER_MESSAGE = GVM_NAME + "の期間が終了しました。\nタイトルに戻ります。";

    // [ART-372]その他 ランバト期間終了時
    // ランバト期間終了
    public static readonly string BATTLE_TERM_OVER_TITLE = "ランバト期間終了";
    /// <summary>
    /// Four literals folded into one constant. The last two lines are framed by reference marks,
    /// and the message ends without a trailing line break.
    /// </summary>
    public static readonly string BATTLE_TERM_OVER_MESSAGE = "ランバトの期間が終了しました。\n" +
                                                             "タイトルに戻ります。\n" +
                                                             "※BP、GPは入手できません※\n" +
                                                             "※BETした内容は返却されます※";

    // データ無し
    public static readonly string GAME_DATA_NOTHING_MESSAGE = "ゲーム情報が存在しません。\nタイトルに戻ります。";

    // チート疑惑ユーザー
    public static readonly string CHEAT_USER_ERROR_MESSAGE = "不正行為をおこなっていたことを\n" +
                                                             "確認したため、アカウントを停止しました。\n" +
                                                             "このゲームデータでは遊べません。";

    public static readonly string KPS_COL01_GO_TITLE = "ケリ姫スイーツ";
    /// <summary>
    /// KPS_COL01_GO_TITLE and this message carry no slot; both are shown as written.
    /// </summary>
    public static readonly string KPS_COL01_GO_MESSAGE = "ケリ姫スイーツを開きます";

    // ログインボーナス期間
    public static readonly string LOGIN_LIMIT_BONUS = "期間：{0:yyyy/MM/dd} まで";

    // 「ゲームオーバー」ダイアログ
    public static readonly string GAMEOVER_DIALOG1_TITLE = "ゲームオーバー";
    public static readonly string GAMEOVER_DIALOG1_2_TITLE = "ターンオーバー";
    /// <summary>
    /// The four GAMEOVER_DIALOG1_*_MESSAGE texts differ only in the parenthesized note about turns.
    /// Each inserts STONE_NAME twice at initialization and takes one slot, the owned stone count;
    /// with 12 the last line ends "数 12個". The caret-tagged cost is fixed text, not a slot.
    /// </summary>
    public static readonly string GAMEOVER_DIALOG1_1_MESSAGE = STONE_NAME + "^021個^15を使用して\nコンティニューしますか?\n\n所有" + STONE_NAME + "数 {0}個";
    public static readonly string GAMEOVER_DIALOG1_2_MESSAGE = STONE_NAME + "^021個^15を使用して\nコンティニューしますか?\n(ターン数は半分回復します)\n\n所有" + STONE_NAME + "数 {0}個";
    public static readonly string GAMEOVER_DIALOG1_3_MESSAGE = STONE_NAME + "^021個^15を使用して\nコンティニューしますか?\n(ターン数は全回復します)\n\n所有" + STONE_NAME + "数 {0}個";
    public static readonly string GAMEOVER_DIALOG1_4_MESSAGE = STONE_NAME + "^021個^15を使用して\nコンティニューしますか?\n(ターン数は継続します)\n\n所有" + STONE_NAME + "数 {0}個";

    // 「リタイア」系ダイアログ
    public static readonly string GAMEOVER_DIALOG2_TITLE = "リタイア";
    public static readonly string GAMEOVER_DIALOG2_MESSAGE = "取得したアイテムはすべて失ってしまいます。\nよろしいですか?";


    public static readonly string GAMEOVER_DIALOG3_TITLE = "コンティニュー";
    /// <summary>
    /// No slot: the required cost is written into the text. A different continue cost needs a text
    /// change here and in CONTINUE_CONFIRM_DIALOG_MESSAGE.
    /// </summary>
    public static readonly string GAMEOVER_DIALOG3_MESSAGE = "コンティニューには" + STONE_NAME + "が^021個^15必要です。\n" + STONE_NAME + "を購入しますか?";

    // 「コンティニュー」ダイアログ
    public static readonly string CONTINUE_CONFIRM_DIALOG_TITLE = "コンティニュー";
    public static readonly string CONTINUE_CONFIRM_DIALOG_MESSAGE = "コンティニューには" + STONE_NAME + "が^021個^15必要です。\nコンティニューしますか?";

    // 「ランクアップ!!」のFORMAT
    public static readonly string RESULT_RANK_UP_TITLE = "ランクアップ!!";
    /// <summary>
    /// D1 is an integer-only format: an int 5 gives "5", while a float or double argument raises
    /// FormatException. The one-digit minimum does not truncate, so 12 still prints as "12".
    /// </summary>
    public static readonly string RESULT_RANK_UP_STAMINA_MESSAGE = "最大スタミナが{0:D1}上がった!\n";
    /// <summary>
    /// Same D1 rule as the stamina line: the argument must be an integral type.
    /// </summary>
    public static readonly string RESULT_RANK_UP_COST_MESSAGE = "チームコストが{0:D1}上がった!\n";
    /// <summary>
    /// A plain {0} with no specifier, so any argument type is accepted and printed through its
    /// ToString form.
    /// </summary>
    public static readonly string RESULT_RANK_UP_SEARCH_DECK_MESSAGE = "モンスター探索枠{0}を解放!!\n";

    // ダンジョン情報取得ダイアログ
    public static readonly string BREAKDUNGEON_DIALOG = "ダンジョン情報取得中";
    public static readonly string BREAKDUNGEON_EXPIRED = "ダンジョン期間が過ぎています。";

    // ダンジョン途中ギブアップ
    public static readonly string GIVEUP_DIALOG_TITLE = "ギブアップ？";
    /// <summary>
    /// Three literal segments folded together. Each segment opens with its own caret tag, so the
    /// middle list takes different markup from the lines around it.
    /// </summary>
    public static readonly string GIVEUP_DIALOG_MESSAGE = "^00取得した\n" +
                                                         "^02経験値、コイン、ポーン\nはすべて入手できなくなります。\n\n" +
                                                         "^00本当にギブアップしますか？";

    public static readonly string BATTLE_GIVEUP_DIALOG_MESSAGE = "ギブアップした場合は負けとなります。\n\n" +
                                                                 "本当にギブアップしますか？";

    // ダメージ演出文言
    public static readonly string FIRST_ATTACK_MESSAGE = "先制攻撃"; //通常
    public static readonly string HADES_FIRST_ATTACK_MESSAGE = "死霊の宣告"; //ハーデス

    // 汎用的に使用するローディング、ボタン文言
    public static readonly string REGISTER = "ユーザー情報確認中...";
    /// <summary>
    /// The loading captions in this group end with an ellipsis and have no slot.
    /// </summary>
    public static readonly string SET_USER = "ユーザー情報登録中...";
    public static readonly string LOGIN = "ログイン中...";
    public static readonly string LOAD = "ロード中...";
    public static readonly string SAVE = "保存中...";
    public static readonly string ASSET_LOAD = "データ取得中...";
    public static readonly string DATA_TRANSFERING = "データ移行中...";
    public static readonly string EXPLORE_DATA_TRANSFERING = "探索データ取得中...";

    /// <summary>
    /// YES and NO are generic captions. Dialogs with their own button fields, such as
    /// DIALOG_YES_EMPTY_SLOT, do not read these.
    /// </summary>
    public static readonly string YES = "はい";
    public static readonly string NO = "いいえ";
    public static readonly string BACK = "戻る";
    public static readonly string OK = "OK";
    public static readonly string CONFIRM = "確認";
    public static readonly string RETRY = "リトライ";
    /// <summary>
    /// CANCEL and CANCELLATION are different words held in separate fields. DIALOG_NO_EMPTY_SLOT
    /// repeats CANCEL's text as its own literal.
    /// </summary>
    public static readonly string CANCEL = "キャンセル";
    public static readonly string CANCELLATION = "取り消し";
    public static readonly string NEXT = "次へ";
    public static readonly string INPUT = "入力";
    public static readonly string CHANGE = "変える";
    public static readonly string ARE_YOU_SURE = "本当によろしいですか?";
    public static readonly string COPY = "コピーする";
    public static readonly string BUY_OK = "購入する";
    public static readonly string SEARCH = "検索";
    public static readonly string DECISION = "決定";
    public static readonly string CLEAR = "クリア";
    public static readonly string LATER = "あとで";
    public static readonly string APPLY = "申請";
    public static readonly string JOIN = "加入";
    public static readonly string RECOVER = "回復";
    public static readonly string OPEN = "開く";
    public static readonly string CONTINUE = "続ける";
    public static readonly string RECEIVE = "受取";
    public static readonly string UNIT_EDIT = "編成";
    public static readonly string NORMAL = "通常";
    public static readonly string ALTER = "変更";

    public static readonly string SUCCESS_ACTION = "正常に終了しました。";


    public static readonly string AGREE = "同意する";
    public static readonly string DISSEND = "同意しない";

    public static readonly string ACCESS = "アクセス";

    public static readonly string CLOSE = "閉じる";

    // 値が存在しないとき
    public static readonly string NUMBER_EMPTY = "ー";
    /// <summary>
    /// NUMBER_EMPTY above and RANKING_NOT_YET further down hold the same dash character in separate
    /// fields.
    /// </summary>
    public static readonly string NUMBER_MAX = "MAX";

    // 攻撃予告の表示 A×Bの表記
    public static readonly string ATK_CNT_FORMAT01 = "{0}×{1}回";   // 1×5回
    /// <summary>
    /// Takes three arguments. A call with only two throws FormatException because slot {2} has
    /// nothing to read.
    /// </summary>
    public static readonly string ATK_CNT_FORMAT02 = "{0}×{1}({2})回";   // 1×5(4)回
    /// <summary>
    /// The _BUFF variants wrap only the first number in a caret tag and switch back with ^00 before
    /// the multiplication sign. This sets the per-hit value apart from the count.
    /// </summary>
    public static readonly string ATK_CNT_FORMAT01_BUFF = "^14{0}^00×{1}回";   // 1×5回
    public static readonly string ATK_CNT_FORMAT02_BUFF = "^14{0}^00×{1}({2})回";   // 1×5(4)回



    // 時間表記
    public static readonly string TIME_REMAIN = "あと";

    /// <summary>
    /// Puts the same prefix as TIME_REMAIN before a single slot, so the caller passes the whole
    /// duration text.
    /// </summary>
    public static readonly string TIME_REMAIN_FORMAT = "あと{0}";
    /// <summary>
    /// TIME_YEAR to TIME_SEC are bare unit characters with no slot, for appending after a number.
    /// </summary>
    public static readonly string TIME_YEAR = "年";
    public static readonly string TIME_MONTH = "月";
    public static readonly string TIME_DAY = "日";
    public static readonly string TIME_HOUR = "時";
    public static readonly string TIME_MINUTE = "分";
    public static readonly string TIME_SEC = "秒";
    /// <summary>
    /// The TIME_BETWEEN_* group renders a bare duration, with 3 giving "3日". The TIME_WITHIN_*
    /// group below appends the word for ago, giving "3日前" for the same 3.
    /// </summary>
    public static readonly string TIME_BETWEEN_DAY = "{0}日";
    public static readonly string TIME_BETWEEN_HOUR = "{0}時間";
    public static readonly string TIME_BETWEEN_MINUTE = "{0}分";
    public static readonly string TIME_BETWEEN_SECOND = "{0}秒";
    public static readonly string TIME_NOW = "今";
    public static readonly string TIME_AGO = "前";
    public static readonly string TIME_WITHIN_DAY = "{0}日前";
    public static readonly string TIME_WITHIN_HOUR = "{0}時間前";
    public static readonly string TIME_WITHIN_MINUTE = "{0}分前";
    public static readonly string TIME_WITHIN_SECOND = "{0}秒前";

    // タイトル「技巧派ダンジョン」
    public static readonly string DUNGEON_TECH_DISABLE = "≪旅立ちの山脈≫クリアで開放!";
    public static readonly string DUNGEON_CHALLENGE_DISABLE = "≪ランク10≫到達で開放!";

    // 各種エラー
    public static readonly string ERROR_TITLE = "エラー";
    public static readonly string ERROR_MONSTER_BOX_LIMIT = "モンスターBOXはこれ以上拡張できません";
    /// <summary>
    /// Prefixes STONE_NAME at initialization. ERROR_LACK_OF_POINT and the drug and coin errors
    /// below follow the same pattern with their own name fields.
    /// </summary>
    public static readonly string ERROR_LACK_OF_MSTONE = STONE_NAME + "が足りません";
    public static readonly string ERROR_LACK_OF_POINT = POINT_NAME + "が足りません";
    public static readonly string ERROR_INVALID_USER_ID = "無効なユーザーIDです。";
    public static readonly string ERROR_LACK_OF_DRUG = DRUG_NAME + "が足りません";
    public static readonly string ERROR_DRUG_LIMIT = DRUG_NAME + "がいっぱいでこれ以上持てません";
    public static readonly string ERROR_COIN_LIMIT = COIN_NAME + "がいっぱいでこれ以上持てません";
    /// <summary>
    /// Written out literally rather than built from STAMINA_NAME, so it does not follow an edit to
    /// that field.
    /// </summary>
    public static readonly string ERROR_LACK_OF_STAMINA = "スタミナが足りません";

    public static readonly string ERROR_FATAL_ERROR = "通信エラーが発生しました。\nタイトルに戻ります。";
    public static readonly string ERROR_EXPLORE_ALREADY_DONE = "すでに探索は終了しています。\nタイトルに戻ります。";


    /// <summary>
    /// The error code is part of the literal text, not a slot.
    /// </summary>
    public static readonly string ERROR_PURCHASE_LIMIT_OVER = "エラーが発生しました。\nタイトルに戻ります。\nエラーコード:AP-2064"; // フロントのエラーのため、コードを付ける
    public static readonly string ERROR_MAIL_GACHA_ALREADY_RECIEVED = "すでにガチャを回しています。";
    /// <summary>
    /// Only the number after the code prefix is a slot: passing 2064 renders "AP-2064", the same
    /// code that ERROR_PURCHASE_LIMIT_OVER writes as fixed text.
    /// </summary>
    public static readonly string ERROR_PURCHASE_INVALID_CHECK = "お時間をおいてから\nアプリの再起動をお試しください。\nエラーコード:AP-{0}";
    public static readonly string ERROR_PURCHASE_INVALID_CHECK_CAPTION = "特典交換エラー";

    // 通信エラー画面
    public static readonly string COMMUNICATING = "通信中...";
    public static readonly string ERROR_COMMUNICATION_TITLE = "通信エラー";
    public static readonly string COMMUNICATION_RETRY = "リトライしますか?";
    public static readonly string COMMUNICATION_GO_RETRY = "通信環境の良い場所で再度試してください";
    /// <summary>
    /// Two literals folded into one constant. MAINTENANCE_MESSAGE_GOTO_TITLE shares the first line
    /// and differs in the second.
    /// </summary>
    public static readonly string MAINTENANCE_MESSAGE = "現在メンテナンス中です。\n" +
                                                        "しばらくしてから、再度お試しください。";
    public static readonly string MAINTENANCE_MESSAGE_GOTO_TITLE = "現在メンテナンス中です。\n" +
                                                        "タイトルへ戻ります。";
    public static readonly string CLIENTVERSIONUP_MESSAGE = "最新のバージョンが存在します。";
    public static readonly string CLIENTVERSIONUP_OK = "更新する";

    public static readonly string RELOAD_DATA_MESSAGE = "日付が変わりました。\nタイトルへ戻ります。";
    public static readonly string BP_FEVER_START = "BPフィーバーがスタートしました！";

    public static readonly string RETURN_TITLE_MESSAGE = "最新のデータが存在します。\nタイトルへ戻ります。";

    public static readonly string LIMIT_FREEZE_TITLE = "アカウント凍結";
    /// <summary>
    /// Takes two numeric slots for the end of the restriction, written as month then day in the
    /// text. Both are plain {n}, so single digits are not padded.
    /// </summary>
    public static readonly string LIMIT_FREEZE_MESSAGE = "このアカウントで問題行為を確認したため、\nゲームプレイに関する制限を行っております。\n" +
                                                                "{0}月{1}日まで、遊ぶことができません。";

	public static readonly string FREEZE_TITLE = "アカウント凍結";
    /// <summary>
    /// FREEZE_TITLE holds the same text as LIMIT_FREEZE_TITLE, but this message has no slot, unlike
    /// LIMIT_FREEZE_MESSAGE.
    /// </summary>
    public static readonly string FREEZE_MESSAGE = "このアカウントで違反行為の\n可能性を確認しました。\n" +
                                                           "調査のため、現在遊ぶことができません。";

	// ロード中ダイアログ及び潜入失敗時ダイアログ用
	public static readonly string FAILED_DUNGEON_TITLE = "ダンジョン潜入失敗";
    public static readonly string FAILED_DUNGEON_EXPIRED_MESSAGE = "開催期間もしくは開放期間が終了しました。";
	public static readonly string FAILED_DUNGEON_CONDITION_MESSAGE = "潜入条件を満たしていません。";
    public static readonly string FAILED_BREAK_DUNGEON_MESSAGE = "潜入中にエラーが発生しました。";

	// アプリ遷移ボタンでの外部ブラウザが開けない場合
	public static readonly string ERROR_ACCESS_URI_TITLE = "アクセスエラー";
	public static readonly string ERROR_ACCESS_URI_OS_MESSAGE = "選択されたアクセスボタンは\nこのOSには対応していません。";

    // モンスターのソートで使う文言
    public static readonly string TURN = "ターン:";

    /// <summary>
    /// The SORT_* captions are short labels with no slots. SORT_ORDER_UP and SORT_ORDER_DOWN below
    /// give ascending and descending.
    /// </summary>
    public static readonly string SORT_UID = "入手";
    public static readonly string SORT_ATTR = "属性";
    public static readonly string SORT_ATK = "攻撃";
    public static readonly string SORT_HP = "HP";
    public static readonly string SORT_COS = "コスト";
    public static readonly string SORT_LV = "レベル";
    public static readonly string SORT_RAR = "レア";
    public static readonly string SORT_FAV = "お気に";
    public static readonly string SORT_BADGE = "ソウル";
    public static readonly string SORT_TYPE = "タイプ";
    public static readonly string SORT_SKILL = "スキル";
    public static readonly string SORT_CRYSTAL = "サモクリ";
    public static readonly string SORT_SEQ = "図鑑No.";
    public static readonly string SORT_NONE = "未設定";
    public static readonly string SORT_CUSTOM = "お好み";

    public static readonly string SORT_ORDER_UP = "昇順";
    public static readonly string SORT_ORDER_DOWN = "降順";

    // 光結晶不足で使う文言
    public static readonly string DIALOG_LACK_OF_MSTONE_TITLE = STONE_NAME + "不足";
    /// <summary>
    /// Inserts STONE_NAME twice while the type initializes. DIALOG_LACK_OF_MSTONE_TITLE above is
    /// built from it the same way.
    /// </summary>
    public static readonly string DIALOG_LACK_OF_MSTONE_EXPLAIN = STONE_NAME + "が足りません。\nショップで" + STONE_NAME + "を今すぐ購入しますか?";
    public static readonly string DIALOG_LACK_OF_MSTONE_YES = "ショップ";

    // 光ストーン購入で使う文言
    public static readonly string DIALOG_PURCHASE_DONE_TITLE = STONE_NAME + "購入完了";
    /// <summary>
    /// One slot for the number of stones added; 60 gives that count followed by the counter word.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_DONE_EXPLAIN = STONE_NAME + "が{0}個追加されました。";
    public static readonly string DIALOG_PURCHASE_ERROR_TITLE = "購入失敗";
    /// <summary>
    /// {0} receives the error detail and prints whatever the caller passes.
    /// DIALOG_PURCHASE_CANCELED below uses its slot the same way for the reason.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_ERROR_EXPLAIN = "アイテムの購入中にエラーが発生しました。\n電波状況の良いところで再度お試しください。\nエラー: {0}";
    public static readonly string DIALOG_PURCHASE_CANCELED = "アイテムの購入がキャンセルされました。\n理由: {0}";
    public static readonly string DIALOG_PURCHASE_BONUS_RECEIVED = STONE_NAME + "購入ボーナスは、その他＞お知らせBOXで受け取れます。";
    public static readonly string DIALOG_PURCHASE_CHECK_INCOMPLETE = "未完了購入確認中...";
    public static readonly string DIALOG_PURCHASE_CHECK_INCOMPLETE_FAILED = "購入に失敗しました。";
    public static readonly string DIALOG_PURCHASE_CHECK_RECEIPT = "未完了レシート処理中...";
    public static readonly string DIALOG_PURCHASE_GET_LIST = "購入リスト取得中...";
    public static readonly string DIALOG_PURCHASE_GET_LIST_FAILED = "購入リスト取得に失敗しました。";
    public static readonly string DIALOG_PURCHASE_NO_ITEMS = "購入可能なアイテムはありません。";
    public static readonly string DIALOG_PURCHASE_PROCESSING = "購入処理中...";
    public static readonly string DIALOG_PURCHASE_FAILED = "購入できませんでした。";
    public static readonly string DIALOG_PURCHASE_HAS_INCOMPLETE_TITLE = "購入処理再開確認";
    public static readonly string DIALOG_PURCHASE_HAS_INCOMPLETE_EXPLAIN = "未処理のレシートが存在します。\n購入処理を再開しますか?";
    public static readonly string DIALOG_PURCHASE_CANT_MAKE_PURCHASE = "App内での購入は許可されていません。\n設定の機能制限でApp内での購入をオンにしてください。";

    public static readonly string DIALOG_RETRY_PURCHASE_INVALID_ID = "現在購入可能な" + STONE_NAME + "がありません。";

    public static readonly string DIALOG_PURCHASE_LIMIT_OVER = "一ヶ月に購入可能な" + STONE_NAME + "の上限に達しました。";

    public static readonly string DIALOG_PURCHASE_NOT_INITIALIZED = "課金の初期化がされていません。";
    public static readonly string DIALOG_PURCHASE_LIST_EXPIRED = "購入リスト情報が更新されています。";
    /// <summary>
    /// One slot for the count of completed purchases, in a two-line message.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_COMPLETE_PURCHASE = "{0}件の購入処理が完了しました。\n購入品は配布済みです。";

    public static readonly string DIALOG_PURCHASE_COMPLETION_TITLE = "購入完了";
    /// <summary>
    /// Places a caret tag before the note line, so the note takes different markup from the
    /// sentence above it.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_COMPLETION_EXPLAIN = "アイテムの購入が完了しました。\n\n^02※パッケージアイテム購入の場合は\nお知らせBOXに届きます。";

    // マーケット商品購入用ダイアログ
    public static readonly string DIALOG_MARKET_CONFIRM_TITLE = "購入確認";
    public static readonly string DIALOG_MARKET_CONFIRM_NOTICE_GACHA = "※購入後にガチャを開始します※\n";
    /// <summary>
    /// Its single slot is the mail count limit. DIALOG_MARKET_CONFIRM_NOTICE_GACHA above ends with
    /// a line break, so it can sit above another line.
    /// </summary>
    public static readonly string DIALOG_MARKET_CONFIRM_NOTICE_FORMAT = "※メールで送付された商品は受け取らずに\nメール数が{0}件を超えると消えます※";
    public static readonly string DIALOG_MARKET_DONE_TITLE = "購入完了";
    public static readonly string DIALOG_MARKET_DONE_EXPLAIN = "購入が完了しました。\n\n^02※購入品はお知らせBOXに配布済みです※";
    /// <summary>
    /// Starts with a line break, so appending it to another message puts the stone note on a new
    /// line. The stone word here is literal and does not follow STONE_NAME.
    /// </summary>
    public static readonly string DIALOG_MARKET_DONE_EXPLAIN_WITH_STONE = "\n※光結晶は配布済みです※";

    // GPガチャ
    public static readonly string DIALOG_GACHA_TITLE = "GPガチャ";
    public static readonly string DIALOG_GACHA_EXPLAIN = "GPを使用してGPガチャを回します。";
    public static readonly string DIALOG_LACK_OF_GACHA_POINT = "^02GPが足りません。";
    public static readonly string DIALOG_GACHA_ONCE = "1回";
    /// <summary>
    /// A prefix plus POINT_UNIT at initialization, and POINT_UNIT in turn copies GP_NAME, so both
    /// must stay declared above.
    /// </summary>
    public static readonly string DIALOG_GACHA_OWNED_GP = "所持" + POINT_UNIT;
    /// <summary>
    /// Same caption as GACHA_SUBMIT further down, held separately.
    /// </summary>
    public static readonly string DIALOG_GACHA_YES = "まわす";

    // 名前変更ダイアログ
    public static readonly string DIALOG_NAME_CHANGED_TITLE = "名前変更";
    public static readonly string DIALOG_NAME_CHANGED_DONE = "名前が変更されました。";
    public static readonly string DIALOG_NAME_CHANGED_FAILED = "名前の変更に失敗しました。";

    // 機種変更ダイアログ
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_ISSUED = "機種変コードが発行されました。" +
                                                                      "\nお知らせBOXをご確認ください。";
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_CONFIRM = "機種変コードを発行しますか?";
	// [ART-605]2.23 ユーザー情報登録がない場合の機種変コード発行
	public static readonly string DIALOG_TRANSFER_TRANS_CODE_ISSUED2 = "機種変コードが発行されました。" +
																	   "\n{0}";
	/// <summary>
	/// DIALOG_TRANSFER_TRANS_CODE_ISSUED2 and this message end with a line break followed by one
	/// slot, so whatever text is passed lands on its own line.
	/// </summary>
	public static readonly string DIALOG_TRANSFER_TRANS_CODE_NOT_REGISTERD = "ユーザー登録していないため機種変コードを発行できません。" +
																			 "\n{0}";
	public static readonly string DIALOG_TRANSFER_TRANS_CODE_ALREADY_ISSUED = "機種変コードは一定期間再発行できません。\n" +
	                                                                          "しばらく待ってから再度実行してください。";
    public static readonly string DIALOG_TRANSFER_ID_TITLE = "あなたのID";
    public static readonly string DIALOG_TRANSFER_ID_EXPLAIN = "この端末へ移行したいゲームデータの\nあなたのIDを入力してください。";
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_TITLE = "機種変コードの入力";
    /// <summary>
    /// The digit count in this prompt is fixed text, not a slot.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_EXPLAIN = "10桁の機種変コードを入力してください。";
    public static readonly string DIALOG_TRANSFER_FAILURE = "入力したあなたのIDまたは機種変コードが間違っています。";
    public static readonly string DIALOG_TRANSFER_EXPIRED = "機種変コードの有効期限が切れています。";
    public static readonly string DIALOG_TRANSFER_ALREADY_USED = "機種変コードはすでに使用済です。";
    public static readonly string DIALOG_TRANSFER_HASH_EXPIRED = "タイムアウトしました。\nリトライしてください。";
    public static readonly string DIALOG_TRANSFER_UIID_ALREADY_REGISTERED = "このアプリはすでにユーザー登録済です。\nアプリ削除後再ダウンロードしてください。";
    public static readonly string DIALOG_TRANSFER_CONFIRM_TITLE = "ゲームデータ移行";
    /// <summary>
    /// Three slots, {0} name, {1} rank and {2} owned stone count, each on its own line after a
    /// label. Passing fewer than three arguments makes string.Format throw FormatException. The
    /// stone word is literal and does not follow STONE_NAME.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_CONFIRM = "下記のゲームデータを、この端末に移行します。\n" +
                                                            "間違いはありませんか？\n" +
                                                            "あなたの名前: {0}\n" +
                                                            "ランク: {1}\n" +
                                                            "所持光結晶: {2}";
    public static readonly string DIALOG_TRANSFER_CONFIRM_YES = "OK";
    public static readonly string DIALOG_TRANSFER_DONE = "ゲームデータの移行が完了いたしました。\n" + 
                                                         "※必ずアプリの再起動をおこなってから\n" +
                                                         "ゲームをプレイしてください。";
	/// <summary>
	/// The thirty-day wait is written into the text, not read from a slot.
	/// </summary>
	public static readonly string DIALOG_TRANSFER_NOTICE = "引き継ぎコードを発行し、そのデータの引き継ぎを完了すると、それから30日間はそのアカウントで新しいコードを発行することができませんのでご注意ください。";

    // インフォメーションバー
    public static readonly string INFOMATION_BAR_DEFAULT_MSG = "サモンズボード配信開始！";
    public static readonly string INFOMATION_BAR_DEFAULT_URL = string.Empty;

    // 特典等の報酬取得表記
    public static readonly string REWARD_TYPE_MONSTER = MONSTER_NAME;
	/// <summary>
	/// REWARD_TYPE_* fields come in families: a name, a unit, a "{0}"-plus-unit count template, and
	/// for most a _COMMA template with #,##0 grouping. Each is assembled at initialization from
	/// fields above it, so a unit must precede the format that appends it.
	/// </summary>
	public static readonly string REWARD_TYPE_MONSTER_NUM_UNIT = MONSTER_UNIT;
	/// <summary>
	/// With 3 this gives "3体". The monster family has no _COMMA template.
	/// </summary>
	public static readonly string REWARD_TYPE_MONSTER_NUM_FORMAT = "{0}" + REWARD_TYPE_MONSTER_NUM_UNIT;
    public static readonly string REWARD_TYPE_COIN = COIN_NAME;
    public static readonly string REWARD_TYPE_COIN_NUM_UNIT = "枚";
    public static readonly string REWARD_TYPE_COIN_NUM_FORMAT = "{0}" + REWARD_TYPE_COIN_NUM_UNIT;
    /// <summary>
    /// #,##0 groups thousands and keeps at least one digit: 12000 gives "12,000枚" and 0 gives "0枚".
    /// The group separator comes from the culture string.Format uses.
    /// </summary>
    public static readonly string REWARD_TYPE_COIN_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_COIN_NUM_UNIT;
    public static readonly string REWARD_TYPE_POINT = POINT_UNIT;
    /// <summary>
    /// Both this unit and REWARD_TYPE_POINT resolve to GP_NAME through POINT_UNIT.
    /// REWARD_TYPE_POINT_NUM_FORMAT_COMMA with 1500 gives "1,500GP".
    /// </summary>
    public static readonly string REWARD_TYPE_POINT_NUM_UNIT = POINT_UNIT;
    public static readonly string REWARD_TYPE_POINT_NUM_FORMAT = "{0}" + REWARD_TYPE_POINT_NUM_UNIT;
    public static readonly string REWARD_TYPE_POINT_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_POINT_NUM_UNIT;
    public static readonly string REWARD_TYPE_BTICKET = BTICKET_NAME;
    public static readonly string REWARD_TYPE_BTICKET_NUM_UNIT = "枚";
    public static readonly string REWARD_TYPE_BTICKET_NUM_FORMAT = "{0}" + REWARD_TYPE_BTICKET_NUM_UNIT;
    public static readonly string REWARD_TYPE_BTICKET_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_BTICKET_NUM_UNIT;
    /// <summary>
    /// REWARD_TYPE_BSTONE copies STONE_NAME and its ticket field copies BTICKET_NAME. Unlike the
    /// other families, the ticket count template is a single literal with its own counter and
    /// suffix instead of "{0}" plus a unit field.
    /// </summary>
    public static readonly string REWARD_TYPE_BSTONE = STONE_NAME;
    public static readonly string REWARD_TYPE_BSTONE_TICKET = BTICKET_NAME;
    public static readonly string REWARD_TYPE_BSTONE_TICKET_NUM_FORMAT = "{0}枚分";
    public static readonly string REWARD_TYPE_STONE = STONE_NAME;
    public static readonly string REWARD_TYPE_STONE_NUM_UNIT = "個";
    public static readonly string REWARD_TYPE_STONE_NUM_FORMAT = "{0}" + REWARD_TYPE_STONE_NUM_UNIT;
    public static readonly string REWARD_TYPE_STONE_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_STONE_NUM_UNIT;
    /// <summary>
    /// The AP and stamina drug names are literals and do not read DRUG_NAME.
    /// </summary>
    public static readonly string REWARD_TYPE_AP_DRUG = "AP回復薬";
    public static readonly string REWARD_TYPE_AP_DRUG_NUM_UNIT = "個";
    public static readonly string REWARD_TYPE_AP_DRUG_NUM_FORMAT = "{0}" + REWARD_TYPE_AP_DRUG_NUM_UNIT;
    public static readonly string REWARD_TYPE_AP_DRUG_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_AP_DRUG_NUM_UNIT;
    public static readonly string REWARD_TYPE_STA_DRUG = "スタミナ回復薬";
    public static readonly string REWARD_TYPE_STA_DRUG_NUM_UNIT = "個";
    public static readonly string REWARD_TYPE_STA_DRUG_NUM_FORMAT = "{0}" + REWARD_TYPE_STA_DRUG_NUM_UNIT;
    public static readonly string REWARD_TYPE_STA_DRUG_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_STA_DRUG_NUM_UNIT;
    /// <summary>
    /// BP has no _COMMA template, so a large BP count formatted with REWARD_TYPE_BP_NUM_FORMAT
    /// prints without grouping: 12000 gives "12000BP".
    /// </summary>
    public static readonly string REWARD_TYPE_BP = BP_NAME;
    public static readonly string REWARD_TYPE_BP_NUM_UNIT = BP_UNIT;
    public static readonly string REWARD_TYPE_BP_NUM_FORMAT = "{0}" + REWARD_TYPE_BP_NUM_UNIT;
    public static readonly string REWARD_TYPE_BOX_EXPANDER = "モンスターBOX拡張";
    public static readonly string REWARD_TYPE_BOX_EXPANDER_NUM_UNIT = "枠";
    public static readonly string REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT = "{0}" + REWARD_TYPE_BOX_EXPANDER_NUM_UNIT;
    public static readonly string REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_BOX_EXPANDER_NUM_UNIT;
    /// <summary>
    /// The gacha family also lacks a _COMMA template, and REWARD_TYPE_PREMIUM_GACHA below has a
    /// name only.
    /// </summary>
    public static readonly string REWARD_TYPE_GACHA = "ガチャ";
    public static readonly string REWARD_TYPE_GACHA_NUM_UNIT = "回";
    public static readonly string REWARD_TYPE_GACHA_NUM_FORMAT = "{0}" + REWARD_TYPE_GACHA_NUM_UNIT;
    public static readonly string REWARD_TYPE_PREMIUM_GACHA = "プレミアムガチャ";
    /// <summary>
    /// Same text as SCOIN_NAME but not derived from it.
    /// </summary>
    public static readonly string REWARD_TYPE_CRYSTAL = "サモンクリスタル";
    public static readonly string REWARD_TYPE_CRYSTAL_NUM_UNIT = "個";
    public static readonly string REWARD_TYPE_CRYSTAL_NUM_FORMAT = "{0}" + REWARD_TYPE_CRYSTAL_NUM_UNIT;
    public static readonly string REWARD_TYPE_CRYSTAL_NUM_FORMAT_COMMA = "{0:#,##0}" + REWARD_TYPE_CRYSTAL_NUM_UNIT;

    public static readonly string REWARD_TYPE_DUNGEON = "ダンジョン";
    public static readonly string REWARD_TYPE_DUNGEON_GET = "開放しました";

    // AP、スタミナの表記
    public static readonly string AP_NUM_FORMAT = "{0}個";

    // ダンジョン開始前の出現モンスターのタイトルテキスト
    public static readonly string FLOOR_APPEARANCE_UNIT = "▼一部登場モンスター▼";

    // 技巧派ダンジョンの潜入条件テキスト
    public static readonly string TECHNICAL_DUNGEON_COND_ONLY = "^00のみ"; // ^で文字色指定
	/// <summary>
	/// The _ONLY, _INC_ONLY and _INHIBIT suffixes have no slot and start with ^00, so they can
	/// follow other text directly.
	/// </summary>
	public static readonly string TECHNICAL_DUNGEON_COND_INC_ONLY = "^00持ちのみ"; // ^で文字色指定
    public static readonly string TECHNICAL_DUNGEON_COND_INHIBIT = "^00禁止"; // ^で文字色指定
    /// <summary>
    /// Takes a lower and an upper rarity, in that order. Each number is preceded by ^01 and each
    /// bound word by ^00. RARITY2 and RARITY3 below keep only one of the two bounds.
    /// </summary>
    public static readonly string TECHNICAL_DUNGEON_COND_RARITY1 = "^01★{0}^00以上^01★{1}^00以下"; // ^で文字色指定
    public static readonly string TECHNICAL_DUNGEON_COND_RARITY2 = "^01★{0}^00以上"; // ^で文字色指定
    public static readonly string TECHNICAL_DUNGEON_COND_RARITY3 = "^01★{0}^00以下"; // ^で文字色指定
    public static readonly string TECHNICAL_DUNGEON_COND_COST = "^01総コスト{0}^00以下"; // ^で文字色指定
    public static readonly string TECHNICAL_DUNGEON_COND_MON_CNT = "^01{0}体^00まで"; // ^で文字色指定
    /// <summary>
    /// Two slots: {0} is the rarity threshold and {1} the member cap. Arguments 5 and 2 limit
    /// monsters of star 5 or higher to two.
    /// </summary>
    public static readonly string TECHNICAL_DUNGEON_COND_MON_CNT_RARITY = "^01★{0}^00以上^01{1}体^00まで"; // ^で文字色指定
    /// <summary>
    /// Same shape with a cost threshold in {0}: arguments 20 and 3 cap monsters of cost 20 or more
    /// at three.
    /// </summary>
    public static readonly string TECHNICAL_DUNGEON_COND_MON_CNT_COST = "^01コスト{0}^00以上^01{1}体^00まで"; // ^で文字色指定

    // 技巧派ダンジョンの潜入条件文言
    public static readonly string TECHNICAL_NG_TITLE = "ダンジョンに潜入できません";
    /// <summary>
    /// The _1 and _2 TECHNICAL_NG_REASON_* pairs split the forbidden-list case from the
    /// allowed-list case for attributes, types and abilities. Only the two rarity reasons and the
    /// count-by-rarity, count-by-cost and count-by-type reasons take a slot.
    /// </summary>
    public static readonly string TECHNICAL_NG_REASON_ATTR1 = "禁止属性モンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_ATTR2 = "許可属性以外のモンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_RARITY_LOW = "★{0}以下のモンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_RARITY_HIGH = "★{0}以上のモンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_COST = "総コストがオーバーしています。";
    public static readonly string TECHNICAL_NG_REASON_TYPE1 = "禁止タイプモンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_TYPE2 = "許可タイプ以外のモンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_ABILITY1 = "禁止能力モンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_ABILITY2 = "許可能力以外のモンスターが含まれています。";
    public static readonly string TECHNICAL_NG_REASON_MON_CNT = "総モンスター数がオーバーしています。";
    public static readonly string TECHNICAL_NG_REASON_MON_CNT_RARITY = "★{0}以上のモンスター数がオーバーしています。";
    public static readonly string TECHNICAL_NG_REASON_MON_CNT_COST = "コスト{0}以上のモンスター数がオーバーしています。";
    /// <summary>
    /// {0} takes a label rather than a number; the text reads as the count of that label being
    /// over.
    /// </summary>
    public static readonly string TECHNICAL_NG_REASON_MON_CNT_TYPE = "{0}の数がオーバーしています。";
    public static readonly string TECHNICAL_NG_REASON_MON_CNT_ABILITY = "許可能力モンスターの数がオーバーしています。";
    public static readonly string BREAK_TECHNICAL_DUNGEON_CONFIRM = "^15このダンジョンに潜入しますか?";
    public static readonly string TECHNICAL_DUNGEON_NO_CONTINUE = "コンティニュー不可";

	// 最新情報
	public static readonly string NEWS_TITLE = "★最新情報★";
    public static readonly string NEWS_NO_MESSAGE = "最新情報はありません。";

    // ボックス類で使う文言
    public static readonly string UNIT_OWNED_COUNT = "{0}体所持";

    // スキル効果範囲
    public static readonly string UNIT_SKILL_RANGE = "スキル効果範囲";

    // 育成ダイアログで使う文言
    public static readonly string UNIT_COMPOSITION_DIALOG_TITLE = "モンスター育成確認";
    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN1 = "選択したモンスターを育成素材に使います。";
    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN3 = "本当によろしいですか?";
    /// <summary>
    /// Neither soul-slot prompt has a slot, and both end with the same continue question.
    /// </summary>
    public static readonly string UNIT_COMPOSITION_DIALOG_NO_SOUL_SLOT_TO_OPEN = "開放できるスロットがありませんが、\nこのまま育成しますか？";
    public static readonly string UNIT_COMPOSITION_DIALOG_NOT_ENOUGH_SOUL_SLOT_TO_OPEN = "開放できるスロット数よりも多くの\nスロット開放モンスターを選択しています。\nこのまま育成しますか？";

    public static readonly string UNIT_COMPOSITION_DIALOG_YES = "育成";

    // 育成ボーナス、演出などで使う文言
    public static readonly string UNIT_COMPOSITION_BONUS_SKILL_UP = "スキルLvUP";
    /// <summary>
    /// These labels carry no punctuation. UNIT_COMPOSITION_BONUS_SEPARATOR and
    /// UNIT_COMPOSITION_BONUS_SURFIX hold the list comma and the ending as separate fields.
    /// </summary>
    public static readonly string UNIT_COMPOSITION_BONUS_BIG_BONUS = "大成功";
    public static readonly string UNIT_COMPOSITION_BONUS_SUPER_BONUS = "超大成功";
    public static readonly string UNIT_COMPOSITION_BONUS_BIG_SUPER_BONUS = "大/超成功";
    public static readonly string UNIT_COMPOSITION_BONUS_SEPARATOR = "、";
    public static readonly string UNIT_COMPOSITION_BONUS_SURFIX = "中！";

    // 進化ダイアログで使う文言
    public static readonly string UNIT_EVOLUTION_DIALOG_TITLE = "モンスター進化確認";
    public static readonly string UNIT_EVOLUTION_DIALOG_EXPLAIN = "選択した素材を使って\nモンスターを進化させます。\n\n本当によろしいですか?";
    /// <summary>
    /// Differs from UNIT_EVOLUTION_DIALOG_EXPLAIN by dropping the blank line before the question
    /// and adding a ^02 note line at the end.
    /// </summary>
    public static readonly string UNIT_EVOLUTION_DIALOG_FAVORITE_EXPLAIN = "選択した素材を使って\nモンスターを進化させます。\n本当によろしいですか?\n^02※お気に入りモンスターを進化させます。";
    public static readonly string UNIT_EVOLUTION_DIALOG_YES = "進化";
    public static readonly string UNIT_EVOLUTION_DIALOG_PACK_YES = "{0}体進化";
    public static readonly string UNIT_EVOLUTION_DIALOG_COMPLITE = "進化成功";
    /// <summary>
    /// {0} is a name and {1} a count; the message spans two lines with the name first.
    /// </summary>
    public static readonly string UNIT_EVOLUTION_DIALOG_PACK_RESULT = "{0}に\n{1}体進化しました。";

    // 覚醒ダイアログで使う文言
    public static readonly string UNIT_AWAKEN_DIALOG_TITLE = "モンスター覚醒解放確認";
    public static readonly string UNIT_AWAKEN_DIALOG_EXPLAIN = "選択した素材を使って\nモンスターを覚醒解放させます。\n\n本当によろしいですか?";
    /// <summary>
    /// Built from UNIT_AWAKEN_DIALOG_EXPLAIN on the line above when the type initializes, so it
    /// picks up any edit to that text. It must stay below that field, or the concatenation would
    /// read null and the note would stand alone.
    /// </summary>
    public static readonly string UNIT_AWAKEN_DIALOG_FAVORITE_EXPLAIN = UNIT_AWAKEN_DIALOG_EXPLAIN + "\n^02※お気に入りモンスターを覚醒解放させます。";
    public static readonly string UNIT_AWAKEN_DIALOG_YES = "覚醒解放";

    // ユニット売却
    public static readonly string UNIT_SELL_DIALOG_TITLE = "モンスター売却";
    /// <summary>
    /// Four slots, two pairs of value and unit text. A call with three arguments throws
    /// FormatException.
    /// </summary>
    public static readonly string UNIT_SELL_DIALOG_EXPLAIN = "モンスターを{0}{1}と\n{2}{3}で売却します。";
    public static readonly string UNIT_SELL_DIALOG_YES = "売却";
    public static readonly string UNIT_SELL_SUCCESS = "モンスターを売却しました。";

    // ソウル所持モンスターの表示
    public static readonly string UNIT_DIALOG_HAS_BADGE = "\n^02※ソウル所持モンスターが含まれています。\n" +
		"※素材のソウルは引き継がれません。";

    // モンスター探索
    public static readonly string EXPLORE_TITLE = "モンスター探索";

    public static readonly string EXPLORE_SELECT_MONSTER = "モンスターを選んでください";
    public static readonly string EXPLORE_RESELECT_MONSTER = "モンスター変更";

    public static readonly string EXPLORE_SELECT_TIME = "探索時間を選んでください";

    /// <summary>
    /// With 10, this gives the unlock rank 10 inside the sentence.
    /// </summary>
    public static readonly string EXPLORE_LOCKED = "ランク{0}で解放！";

    /// <summary>
    /// Five entries, the first three holding the same text. Reading an index of 5 or more throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static readonly string[] EXPLORE_FLAVOR = {"何か探索してくれそうだ",
                                                      "何か探索してくれそうだ",
                                                      "何か探索してくれそうだ",
                                                      "いっぱい探索してくれそうだ",
                                                      "大量に探索してくれそうだ"};

    /// <summary>
    /// D2 pads each integer to at least two digits: 5 and 7 give "05:07". Larger values are not
    /// cut, so 125 prints as "125". Both arguments must be integral, or FormatException is raised.
    /// </summary>
    public static readonly string EXPLORE_EXPLORING = "{0:D2}:{1:D2}後に探索が終了します。";
    /// <summary>
    /// Same two D2 slots as EXPLORE_EXPLORING, with the time wrapped in ^01 and ^00.
    /// </summary>
    public static readonly string EXPLORE_EXPLORING2 = "^01{0:D2}:{1:D2}^00後に探索が終了します。";
    /// <summary>
    /// The bonus multiplier is fixed text inside the sentence; only the two D2 time parts are
    /// slots.
    /// </summary>
    public static readonly string EXPLORE_EXP_BONUS = "あと{0:D2}:{1:D2}後までに受け取ると入手EXP3倍！";

    public static readonly string EXPLORE_START = "モンスターが探索し始めた！";
    public static readonly string EXPLORE_EXP_GET = "モンスターのEXPが{0}あがった！";
    /// <summary>
    /// {0} is the EXP gained and {1} the number of levels gained.
    /// </summary>
    public static readonly string EXPLORE_EXP_GET_LEVEL_UP = "EXPを{0}ゲット！レベルが{1}あがった！";

    public static readonly string EXPLORE_TIME_UNIT = "時間";

    // スタミナ回復ダイアログ
    public static readonly string STAMINA_RECOVER_TITLE = "スタミナ回復";
    /// <summary>
    /// Three slots: {0} the stone cost, {1} the owned drug count and {2} text placed right after
    /// the word for owned. STONE_NAME is concatenated at initialization.
    /// </summary>
    public static readonly string STAMINA_RECOVER_EXPLAIN = STONE_NAME + "^02{0}個^15かスタミナ回復薬1個を使用してスタミナを全回復させることができます。\n" +
    													   "スタミナを回復させますか？\n\n" +
    													   "スタミナ回復薬 {1}個 所持{2}";
    public static readonly string STAMINA_RECOVER_SUCCESS = "スタミナが全回復しました。";
    public static readonly string STAMINA_RECOVER_ERROR_FULL = "スタミナはすでに回復しています。";
    /// <summary>
    /// Same sentence as STAMINA_RECOVER_ERROR_FULL, plus a line showing the owned drug count in
    /// {0}.
    /// </summary>
    public static readonly string STAMINA_RECOVER_ERROR_FULL_WITH_NUM = "スタミナはすでに回復しています。\n\nスタミナ回復薬 {0}個 所持";
    public static readonly string PURCHASE_MSTONE_YES = "購入";

    // 割引商品購入の注意書き
    public static readonly string PURCHASE_ITEM_LABEL_NONLIMIT_COUNTS = "期間限定";

    // ボックス拡張ダイアログ
    public static readonly string BOX_EXTEND_TITLE = "モンスターBOX拡張";
    /// <summary>
    /// Three slots: {0} the stone cost, {1} the slots added and {2} the current maximum. Arguments
    /// 1, 5 and 100 appear in that order across the lines.
    /// </summary>
    public static readonly string BOX_EXTEND_EXPLAIN = STONE_NAME + "^02{0}個^15を使用して\nモンスターBOXの最大数を\n" +
                                                          "^16{1}個^15拡張させることができます。\n" +
                                                          "^16現在最大{2}\n" +
                                                          "^15モンスターBOXを拡張しますか?";

    /// <summary>
    /// Reuses the ^16 maximum line of BOX_EXTEND_EXPLAIN with one slot for the new maximum.
    /// </summary>
    public static readonly string BOX_EXTEND_SUCCESS = "モンスターBOXを拡張しました。\n^16現在最大{0}";
    public static readonly string STONE_PURCHASE_SUCCESS = STONE_NAME + "を購入しました。";

    // AP回復ダイアログ
    public static readonly string AP_RECOVER_TITLE = "AP回復";
    /// <summary>
    /// Two slots: {0} the stone cost and {1} the owned AP drug count.
    /// </summary>
    public static readonly string AP_RECOVER_EXPLAIN = STONE_NAME + "^02{0}個^15かAP回復薬を使用してAPを全回復させることができます。\n" +
                                                       "APを回復させますか?\n\n" +
                                                       "AP回復薬 {1}個 所持";

    /// <summary>
    /// A single slot for the stone cost, with no drug line, unlike AP_RECOVER_EXPLAIN.
    /// </summary>
    public static readonly string AP_RECOVER_EXPLAIN_ALREADY_3AP = STONE_NAME + "^02{0}個^15を使用してAPを強化させることができます。\n" +
                                                                   "APを強化させますか?";

    public static readonly string AP_RECOVER_SUCCESS = "APが全回復しました。";
    public static readonly string AP_RECOVER_ERROR_FULL = "APはすでに回復しています。";
    public static readonly string AP_RECOVER_ERROR_FULL_WITH_NUM = "APはすでに回復しています。\n\nAP回復薬 {0}個 所持";
    /// <summary>
    /// Reads GVM_NAME at initialization, so it must stay below that field.
    /// </summary>
    public static readonly string AP_RECOVER_ERROR_OUT_OF_TERM = GVM_NAME + "期間外はAPを回復することができません。";
    /// <summary>
    /// Slot {0} is the owned AP drug count.
    /// </summary>
    public static readonly string AP_RECOVER_ERROR_DONT_JOIN_GUILD = "ギルドに所属していないので\nAPを回復することができません。\n\nAP回復薬 {0}個 所持";

    // ガチャで使う文言
    public static readonly string GACHA_RARE_NAME = "レアガチャ";
    public static readonly string GACHA_RARE11_NAME = "11連ガチャ";
    public static readonly string GACHA_COLLABO_NAME = "コラボガチャ";
    public static readonly string GACHA_SP_NAME = "SPガチャ";
    /// <summary>
    /// {0} is the stone count, wrapped in ^02 and ^15, and {1} the text placed before the verb.
    /// STONE_NAME is read at initialization.
    /// </summary>
    public static readonly string GACHA_STONE_CONFIRM = STONE_NAME + "を^02{0}個^15消費して{1}を回しますか?";
    // ガチャ
    public static readonly string GACHA_POINT_TITLE = "ガチャ";
    /// <summary>
    /// The per-pull cost of 300 is fixed text, not a slot. {0} sits directly before the owned-GP
    /// label on the same line, and {1} is the owned amount. Because GACHA_POINT_CONFIRM2 ends with
    /// a line break, text formatted from it can fill {0} and push the label down a line.
    /// </summary>
    public static readonly string GACHA_POINT_CONFIRM = "GPを使用してガチャを回します。" +
                                                        "\n一回 300GP" +
                                                        "\n{0}現在の所持GP {1}" +
                                                        "\n本当によろしいですか?";
    /// <summary>
    /// The two literals joined here fold into one constant. Arguments 10 and 3000 give "10連続
    /// 3000GP" followed by a line break.
    /// </summary>
    public static readonly string GACHA_POINT_CONFIRM2 = "{0}連続 {1}GP" + "\n";

    public static readonly string GACHA_SUBMIT = "まわす";
    public static readonly string GACHA_MONSTER_BOX_FULL_ERROR = "モンスターBOXがいっぱいです。\n1体以上空きを作ってください。";

    // ガチャのお知らせが無いときの文字
    public static readonly string GACHA_NO_MESSAGE = "お知らせはありません。";

    // ガチャがストップ中のときの文言
    public static readonly string GACHA_NOT_AVAILABLE = "ガチャは現在停止中です。\nしばらく待ってから再度お試しください。";
    public static readonly string GACHA_NOT_FOUND = "期間外なのでガチャをまわすことができません。";

    // モンスターBOXからガチャラインナップへ戻ったときに出る注釈
    public static readonly string GACHA_LINEUP_NOTICE = "※このステータスはLvMAX時のものとなります※";
    public static readonly string GACHA_LINEUP_NOT_FOUND = "ガチャラインナップが見つかりませんでした。";

    // 「連続」文字
    public static readonly string CONTINUOUS = "連続";

    // ★
    public static readonly string RARITY_STAR = "★";
    // 順位
    public static readonly string RANK = "ランク";
    public static readonly string RANK_UNIT = "位";
    /// <summary>
    /// RANK_UNIT is appended to a bare slot, so 3 gives "3位".
    /// </summary>
    public static readonly string NUMBERING_FORMAT = "{0}" + RANK_UNIT;
    // 価格
    public static readonly string PRICE_FORMAT = "￥{0}";
    public static readonly string UNIT_SKILL_LEVEL = "さ";

    // プロフィールで使う文言
    public static readonly string EARNED_BP_TITLE = "期間獲得BP";
    public static readonly string TODAY_BP_TITLE = "本日獲得BP";
    public static readonly string AVAILABLE_BP_TITLE = "利用可能BP";


    // 石版リストが空の時
    public static readonly string SLATE_LIST_EMPTY = SLATE_NAME + "はありません。";

    // ミッションが空の時
    public static readonly string ACHIEVE_MISSION_LIST_EMPTY = "達成した" + MISSION_NAME + "はありません。";
    /// <summary>
    /// ACHIEVE_MISSION_LIST_EMPTY, this field and RECEIVED_MISSION_LIST_EMPTY each insert
    /// MISSION_NAME at initialization.
    /// </summary>
    public static readonly string MISSION_LIST_EMPTY = "挑戦してる" + MISSION_NAME + "はありません。";
    public static readonly string RECEIVED_MISSION_LIST_EMPTY = "受取済みの" + MISSION_NAME + "はありません。";

    // メールが空の時
    public static readonly string MAIL_LIST_EMPTY = "お知らせはありません。";

    // ランキングが空の時
    public static readonly string REWARD_LIST_EMPTY = "報酬リストはありません。";
    public static readonly string RANKING_LIST_EMPTY = "ランキングデータがみつかりませんでした。";

    // ランキングの注釈
    public static readonly string RANKING_NOTE = "ランキングは1時間に1回更新されます";
    public static readonly string RANKING_NOTE_NO_DATA = "ランキング準備中です";
    public static readonly string RANKING_NOTE_TOTALING = "ランキング集計中です";
    public static readonly string RANKING_NOTE_FINISHED = "確定ランキングです";
    public static readonly string RANKING_NOTE_ERROR = "ランキングの反映には時間がかかる場合があります";

    // ログインボーナスのタイトル
    public static readonly string LAST_LOGIN_TITLE = "ラストログイン";

    // お知らせBOXカウント警告文言
    public static readonly string MAIL_COUNT_CAUTION_FORMAT = "※あと{0}件で古いメールから削除されます※";
    /// <summary>
    /// The _MAX text states the limit in its slot, while MAIL_COUNT_CAUTION_FORMAT takes the count
    /// still remaining. MISSION_COUNT_CAUTION_FORMAT_MAX below holds identical text in its own
    /// field.
    /// </summary>
    public static readonly string MAIL_COUNT_CAUTION_FORMAT_MAX = "※{0}件を超えたため古いものは削除されます※";

	// ミッションカウント警告文言
	public static readonly string MISSION_COUNT_CAUTION_FORMAT = "※あと{0}件で古いミッションから削除されます※";
	public static readonly string MISSION_COUNT_CAUTION_FORMAT_MAX = "※{0}件を超えたため古いものは削除されます※";

    // ランキング報酬説明テキスト
    public static readonly string REWARD_CONDITION_TITLE_BP = "{0}BP獲得でGET！";
    public static readonly string REWARD_CONDITION_TITLE_RANK = "{0}位獲得でGET！";
    /// <summary>
    /// Two slots for a rank range: 4 and 10 give the range from 4 to 10.
    /// </summary>
    public static readonly string REWARD_CONDITION_TITLE_RANK2 = "{0}〜{1}位獲得でGET！";

    // 連続ログインボーナスの文言
    public static readonly string LOGIN_BONUS_CONTINUOUS_CURRENT = "連続ログイン{0}日目！"; // お知らせのタイトル
    public static readonly string LOGIN_BONUS_CONTINUOUS_NEXT = "明日はコレ！";

    // 通算ログインボーナスの文言
    public static readonly string LOGIN_BONUS_TOTAL_CURRENT = "通算ログイン{0}日目！"; // お知らせのタイトル
    public static readonly string LOGIN_BONUS_TOTAL_NEXT = "次は{0}日目！";

    // ウェルカムボーナスの文言
    public static readonly string WELCOME_BONUS_TITLE = "ウェルカムボーナス {0}回目！";
    public static readonly string WELCOME_BONUS_END = "次からは連続ログインボーナスをGET！";
    public static readonly string WELCOME_BONUS_NEXT = "次はコレ！";
    public static readonly string WELCOME_BONUS_MOSTER_GET = "※モンスターはお知らせBOXに配布済みです※";

    // ルーレットの文言
    public static readonly string ROULETTE_RESULT_NEXT = "明日は{0}をGET!";
    public static readonly string ROULETTE_RESULT_NEXT2 = "明日は2つのうちどちらかをGET!";
    public static readonly string ROULETTE_RESULT_NEXT3 = "明日は3つのうちどれかをGET!";

    // その他
    public static readonly string ROULETTE_ERR_RouletteAlreadyGotRewards = "ボーナスはお知らせBOXに配布済みです"; // ルーレット取得済みエラー
    public static readonly string ROULETTE_ERR_RouletteNotFoundBonusInfo = "ボーナスデータが存在しません"; // ルーレット取得時の商品無しエラー

    // ランバト開催期間
    public static readonly string BATTLE_TERM_FORMAT = "{0}〜{1}";
    /// <summary>
    /// BATTLE_TERM_FORMAT above and GVM_TERM_FORMAT further down are identical two-slot range
    /// templates held in separate fields.
    /// </summary>
    public static readonly string BATTLE_TERM_EMPTY = "現在ランキングバトル期間外です。";

    // 個人ランキングで使う記号
    public static readonly string RANKING_NOT_YET = "ー";
    public static readonly string RANKING_TITLE = "ランキング";
    public static readonly string RANKING_NO_DATA = "ランキングデータが存在しません。";
    public static readonly string RANKING_MYRANK_NOT_FOUND = "ランキング外または集計中のため個人データが存在しません。";
    public static readonly string RANKING_GUILD_NOT_FOUND = "ランキング外または集計中のためギルドデータが存在しません。";
    public static readonly string REWARD_LIST = "報酬リスト";

    // バトル確認
    public static readonly string RANKING_BATTLE_START_TITLE = "バトル確認";
    /// <summary>
    /// Three slots: {0} BP and {1} GP, each wrapped in ^02 and ^15, and {2}, text inserted as-is
    /// before the final line.
    /// </summary>
    public static readonly string RANKING_BATTLE_START_EXPLAIN = "獲得できるBPは^02{0}BP^15、GPは^02{1}GP^15です。{2}\nこの冒険者とバトルしますか?";
    public static readonly string RANKING_BATTLE_STONE_BET_RULES = "\n^02※BETした光結晶は、バトルで勝利したときに消費します※^15";
    /// <summary>
    /// Ends with an open ^02 tag and no slot, so text appended after it follows that tag.
    /// </summary>
    public static readonly string RANKING_BATTLE_START_EXPLAIN_FEVER_TMPL =  "BPフィーバー終了まであと^02";

    public static readonly string RANKING_BATTLE_START_YES = "GO！";
    public static readonly string RANKING_BATTLE_REWARD_GET = "バトル報酬を受け取りました。\n※報酬はお知らせBOXに配布済みです※"; // 共通

    // バトル結果
    public static readonly string RANKING_BATTLE_WIN_STONE = "バトルに勝利しました。\n^02※BETした光結晶を消費しました※^15";
    /// <summary>
    /// The win and lose messages spell the stone word literally rather than reading STONE_NAME.
    /// </summary>
    public static readonly string RANKING_BATTLE_LOSE_STONE = "バトルに敗北しました。\n※BP、GPは入手できません※";
    public static readonly string RANKING_BATTLE_CLOSED_STONE = "エラーが発生しました。\n" +
                                                                "※BETした光結晶は消費されません※\n" +
                                                                "※BP、GPは入手できません※";

    // チケット選択ダイアログ
    public static readonly string TICKET_SELECT_DIALOG_TITLE = "チケットBET";
    public static readonly string TICKET_SELECT_DIALOG_EXPLAIN = "BETする枚数を選択してください。";
    /// <summary>
    /// Two literals folded together. The cap of ten in the note is fixed text, not a slot.
    /// </summary>
    public static readonly string TICKET_SELECT_DIALOG_BP_FEVER_EXPLAIN = "BETする枚数を選択してください。\n" +
                                                                          "^02※BP FEVER中は10枚までのBETとなります※";

    /// <summary>
    /// The prefix is built from BTICKET_NAME at initialization.
    /// </summary>
    public static readonly string RANKING_BATTLE_BET_TITLE = BTICKET_NAME + "を何枚BETしますか?";

    // ギルド関連

    // ボタン
    public static readonly string GUILD_LEVEL = "ギルドレベル";
    public static readonly string GUILD_LEVEL_UNIT = "レベル";
    public static readonly string GUILD_MEMBER = "メンバー";
    public static readonly string GUILD_RANKING = "ギルド順位";
    public static readonly string GUILD_NURTURE = "ギルド強化";
    public static readonly string GUILD_MANAGE = "ギルド管理";


    // 各種エラー
    public static readonly string GUILD_MEMBER_LIST_EMPTY = "ギルドメンバーは居ません。";
    public static readonly string GUILD_MEMBER_FULL = "ギルドはすでに満員です。";


    // 結成系
    public static readonly string GUILD_CREATE_TITLE = "ギルド結成";
    /// <summary>
    /// The ten-character limit is text only. GUILD_CHANGE_NAME_EXPLAIN repeats it without the final
    /// period, and USER_NAME_CHANGE_EXPLAIN states the same number for user names.
    /// </summary>
    public static readonly string GUILD_CREATE_EXPLAIN = "ギルド名は10文字まで入力できます。";
    public static readonly string GUILD_CREATE_SUBMIT = "結成";
    public static readonly string GUILD_CREATE_SUCCESS = "ギルドを結成しました。";

    public static readonly string GUILD_CREATE_INVALID_NAME = "無効なギルド名です。\n別の名前を入力してください。";

    // ギルド情報
    public static readonly string GUILD_CREATION_NAME = "■ギルド名";
    public static readonly string GUILD_CREATION_STANCE = "■スタンス";
    public static readonly string GUILD_CREATION_STANCE_SELECT = "スタンスを選択";
    /// <summary>
    /// Begins with a caret tag, so the warning line carries markup while the other GUILD_CREATION_*
    /// labels do not.
    /// </summary>
    public static readonly string GUILD_CREATION_STANCE_CAUTION = "^02※スタンスは後で変更できません";
    public static readonly string GUILD_CREATION_POLICY = "■方針";
    public static readonly string GUILD_CREATION_POLICY_SELECT = "方針を選択";

    // ギルド設定
    // タイトル
    public static readonly string GUILD_CHANGE_DETAIL_TITLE = "ギルド詳細設定";
    /// <summary>
    /// Same text as GUILD_ACCEPT_MODE further down; the single slot sits inside the brackets, as in
    /// GUILD_ACCEPT_POLICY_CHANGED.
    /// </summary>
    public static readonly string GUILD_ACCEPT_POLICY = "現在の加入申請承認方法【{0}】";

    // 加入申請承認方法
    public static readonly string GUILD_ACCEPT_POLICY_CHANGED = "加入申請承認方法を【{0}】に変更しました。";
    /// <summary>
    /// GUILD_ACCEPT_AUTO and GUILD_ACCEPT_MANUAL hold the same words as GUILD_ACCEPT_MODE_AUTO and
    /// GUILD_ACCEPT_MODE_INDIVIDUAL, each pair in separate fields.
    /// </summary>
    public static readonly string GUILD_ACCEPT_AUTO = "自動";
    public static readonly string GUILD_ACCEPT_MANUAL = "個別";

    // ギルド勧誘ダイアログ
    public static readonly string GUILD_INVITE_TITLE = "冒険者勧誘確認";
    /// <summary>
    /// Same text as GUILD_RECRUIT_DIALOG_EXPLAIN, and GUILD_INVITE_TITLE matches
    /// GUILD_RECRUIT_DIALOG_TITLE; changing one screen's wording leaves the other.
    /// </summary>
    public static readonly string GUILD_INVITE_EXPLAIN = "この冒険者を勧誘しますか？";

    /// <summary>
    /// 通信した結果
    /// </summary>
    public static readonly string GUILD_INVITE_SUCCESS = "勧誘しました。";
    public static readonly string GUILD_INVITE_LIST_EMPTY = "冒険者がみつかりませんでした。";

    // ギルド加入系
    public static readonly string GUILD_JOIN = "ギルドに加入する";
    public static readonly string GUILD_JOIN_CANCEL_TITLE = "加入申請を取り下げる";
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN = "現在申請中のギルド";
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN2 = string.Empty;
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN3 = "加入申請を取り下げますか?";
    public static readonly string GUILD_JOIN_CANCEL_YES = "取り下げ";

    // [ART-602]3.12 ギルド加入申請引き継ぎエラーのバグ
    public static readonly string GUILD_JOIN_REQUESTED = "加入申請しました。";
    public static readonly string GUILD_ALREADY_JOINED = "既にギルドに加入済みです。";
    public static readonly string GUILD_ALREADY_REQUESTED = "既にギルド加入申請済みです。";


    public static readonly string GUILD_NOT_JOINNING = "加入申請中のギルドはありません。";

    public static readonly string GUILD_JOIN_SUCCESS = "ギルドに加入しました。";


    // [ART-470]2.30 お知らせからギルドに加入出来ない不具合
    public static readonly string GUILD_INVITATION_LIST_EMPTY = "ギルドからの勧誘はありません。";
    public static readonly string GUILD_HAS_GONE = "ギルドが存在しません。";

    public static readonly string GUILD_JOIN_SEARCH_TITLE = "ユーザーID検索";
    /// <summary>
    /// The nine-digit length is fixed text. GUILD_RECRUIT_SEARCH_EXPLAIN repeats it separately.
    /// </summary>
    public static readonly string GUILD_JOIN_SEARCH_EXPLAIN = "9桁のユーザーIDを入力してください。";

    // 参加確認ダイアログ
    public static readonly string GUILD_JOIN_TITLE = "ギルド加入確認";
    public static readonly string GUILD_JOIN_EXPLAIN = "このギルドに加入しますか?";

    // 警告メッセージ
    public static readonly string GUILD_JOIN_MASTER_ACCEPT_FAILED = "ギルドに加入できませんでした。"; // ギルドマスターには未承認として返ってくるため

	// 参加申請確認ダイアログ
    public static readonly string GUILD_JOIN_DIALOG_TITLE = "ギルド加入申請";
    public static readonly string GUILD_JOIN_DIALOG_EXPLAIN = "このギルドに加入申請しますか?";

    // お知らせからギルド加入ダイアログ
    public static readonly string GUILD_INVITATION_JUMP_TITLE = "ギルド勧誘";
    public static readonly string GUILD_INVITATION_JUMP_EXPLAIN = "ギルドからの勧誘がありました。\n勧誘リストを確認しますか?";

    // ギルド詳細
    public static readonly string GUILD_MASTER_TITLE = "マスター";
    public static readonly string GUILD_MEMBER_TITLE = "メンバー";
    public static readonly string GUILD_CREATE_AT_TITLE = "結成日";

    //ギルド管理
    public static readonly string GUILD_ACCEPT_DIALOG_TITLE = "ギルド加入申請承認";
    public static readonly string GUILD_ACCEPT_DIALOG_EXPLAIN = "このユーザーの加入申請を承認しますか?";
    public static readonly string GUILD_ACCEPT_DIALOG_YES = "承認";

    /// <summary>
    /// 通信した結果
    /// </summary>
    public static readonly string GUILD_ACCEPT_SUCCESS = "申請承認しました。";
    public static readonly string GUILD_ACCEPT_LIMIT_OVER = "メンバー数上限に達しています。";
    public static readonly string GUILD_ACCEPT_FAILED = "申請承認に失敗しました。";

    /// <summary>
    /// 通信した結果
    /// </summary>
    public static readonly string GUILD_ACCEPT_LIST_EMPTY = "加入申請はありません。"; // ボタン、通信結果

    /// <summary>
    /// The same template as GUILD_ACCEPT_POLICY, declared again here.
    /// </summary>
    public static readonly string GUILD_ACCEPT_MODE = "現在の加入申請承認方法【{0}】";
    public static readonly string GUILD_ACCEPT_MODE_AUTO = "自動";
    public static readonly string GUILD_ACCEPT_MODE_INDIVIDUAL = "個別";

    /// <summary>
    /// Two sentences split by a line break, with no slot.
    /// </summary>
    public static readonly string GUILD_AUTO_REQUEST_FAILED = "加入申請があるため、加入申請承認方法を変更できません。\n申請承認をしてください。";

    // ギルド強化
    public static readonly string GUILD_NURTURE_TITLE = "ギルド強化"; // タイトル
    public static readonly string GUILD_NURTURE_SUCCESS = "ギルド強化に成功しました！";

    // 強化Lvx
    public static readonly string GUILD_NURTURE_LEVEL_TITLE = "強化Lv{0}";

    public static readonly string GUILD_NURTURE_OUTSIDE_TERM = "ギルド育成期間外です。";
    public static readonly string GUILD_CONFLICT_POWERUP = "同時にギルド強化をしているメンバーがいますので、少し時間をおいて試してください。";

    public static readonly string GUILD_ERROR_USER_NOT_FOUND = "該当の冒険者は存在しません。";
    public static readonly string GUILD_ERROR_ALREADY_RECRUITED = "該当の冒険者は勧誘中です。";
    public static readonly string GUILD_ERROR_ALREADY_JOINED = "該当の冒険者はギルド加入済みです。";

    public static readonly string GUILD_LEAVE_SUCCESS = "ギルドを脱退しました。";
    public static readonly string GUILD_LEAVE_FAILURE = "ギルドを脱退できませんでした。";

    /// <summary>
    /// GUILD_RECRUIT_SEARCH_TITLE and _EXPLAIN match GUILD_JOIN_SEARCH_TITLE and _EXPLAIN text for
    /// text.
    /// </summary>
    public static readonly string GUILD_RECRUIT_SEARCH_TITLE = "ユーザーID検索";
    public static readonly string GUILD_RECRUIT_SEARCH_EXPLAIN = "9桁のユーザーIDを入力してください。";
    public static readonly string GUILD_RECRUIT_DIALOG_TITLE = "冒険者勧誘確認";
    public static readonly string GUILD_RECRUIT_DIALOG_EXPLAIN = "この冒険者を勧誘しますか？";
    public static readonly string GUILD_RECRUIT_DIALOG_YES = "勧誘";
    public static readonly string GUILD_RECRUIT_LIMIT_OVER = "ギルド勧誘の上限に達したためこれ以上勧誘できません。";
    public static readonly string GUILD_INVITE_LIMIT_OVER = "該当の冒険者は既に多くのギルドから勧誘されているのでこれ以上勧誘できません。";

    public static readonly string GUILD_CANCEL_RECRUIT_DIALOG_TITLE = "勧誘取り消し";
    public static readonly string GUILD_CANCEL_RECRUIT_DIALOG_EXPLAIN = "冒険者の勧誘を取り消します。\n本当によろしいですか？";

    public static readonly string GUILD_CHANGE_NAME_TITLE = "ギルド名変更";
    public static readonly string GUILD_CHANGE_NAME_EXPLAIN = "ギルド名は10文字まで入力できます";
    public static readonly string GUILD_CHANGE_NAME_YES = "変更";

    /// <summary>
    /// {0} is a head count inside parentheses: 3 gives three people.
    /// </summary>
    public static readonly string GUILD_ACCEPTION_TITLE_TMPL = "申請承認({0}人)";
    public static readonly string GUILD_DISSOLVE_TITLE = "ギルド解散確認";
    public static readonly string GUILD_DISSOLVE_EXPLAIN = "ギルドを解散します。\n本当によろしいですか？";
    public static readonly string GUILD_DISSOLVE_SUCCESS = "ギルドを解散しました。";
    public static readonly string GUILD_DISSOLVE_FAILED = "ギルドメンバーが存在するためギルドを解散できません。";

    public static readonly string GUILD_MASTER_CHANGE_TITLE = "ギルドマスター変更確認";
    /// <summary>
    /// {0} sits inside corner quotes and takes a member name.
    /// </summary>
    public static readonly string GUILD_MASTER_CHANGE_EXPLAIN = "「{0}」にギルドマスターを変更します。本当によろしいですか？";
    public static readonly string GUILD_MASTER_CHANGE_SUCCESS = "ギルドマスターを変更しました。";
    public static readonly string GUILD_MASTER_CHANGE_FAILURE = "ギルドマスターの変更に失敗しました。";

    public static readonly string GUILD_CANCEL_SUCCESS = "ギルドの加入申請を取り消しました。";
    public static readonly string GUILD_CANCEL_FAILED = "ギルドの加入申請の取り消しに失敗しました。";

    // ギルドメンバー除名
    public static readonly string GUILD_KICK_TITLE = "ギルドメンバー除名確認";
    public static readonly string GUILD_KICK_EXPLAIN = "このメンバーを除名しますか？";
    public static readonly string GUILD_KICK_SUCCESS = "メンバーを除名しました。";
    public static readonly string GUILD_KICK_FAILURE = "メンバーの除名に失敗しました。";

    public static readonly string GUILD_NAME_CHANGE_SUCCESS = "ギルド名を変更しました。";

    public static readonly string GUILD_RECRUIT_SUCCESS = "冒険者を勧誘しました。";
    public static readonly string GUILD_ALREADY_RECRUITED = "すでに勧誘済みです。";

    // 管理メニュー
    public static readonly string GUILD_MANAGE_INVITATION_LIST = "勧誘中の冒険者";
    public static readonly string GUILD_MANAGE_INVITATION_LIST_EMPTY = "勧誘中の冒険者は居ません。";
    public static readonly string GUILD_MANAGE_INVITATION = "冒険者を勧誘する";
    public static readonly string GUILD_MANAGE_POLICY = "方針を変更する";
    public static readonly string GUILD_MANAGE_KICKING = "メンバーを除名する";
    public static readonly string GUILD_MANAGE_NAMECHANGE = "ギルド名を変更する";
    public static readonly string GUILD_MANAGE_DISSOLUTION = "ギルド解散";
    public static readonly string GUILD_MANAGE_MASTER_CHANGE = "ギルドマスターの変更";



    // ギルド強化系ダイアログ
    public static readonly string GUILD_GROW_DIALOG_TITLE = "強化確認";
    /// <summary>
    /// {0} is a label placed before the word for strengthening, and {1} the BP cost: 500 as {1}
    /// gives 500BP.
    /// </summary>
    public static readonly string GUILD_GROW_DIALOG_EXPLAIN = "{0}強化に\n{1}BPを使います。\n\n本当によろしいですか?";
    public static readonly string GUILD_GROW_DIALOG_YES = "強化";

	// ギルド強化のタイプ名(HP,攻撃力,クリティカル)
	public static readonly string[] GUILD_NURTURE_TYPE = new string[] {
		"HP",
		"攻撃力",
		"クリティカル"
	};


    public static readonly string GUILD_LIMIT_BREAK_DIALOG_TITLE = "封印解放確認";
    /// <summary>
    /// Same two slots as GUILD_GROW_DIALOG_EXPLAIN, in the same order, with a longer explanation
    /// over five lines.
    /// </summary>
    public static readonly string GUILD_LIMIT_BREAK_DIALOG_EXPLAIN = "{0}強化のレベルを更に上げるためには\nクリスタルの封印を解く必要があります。\nクリスタルの封印を解くために\n{1}BPを使います。\n本当によろしいですか?";
    public static readonly string GUILD_LIMIT_BREAK_DIALOG_YES = "解放";

    /// <summary>
    /// The + at the start of the continuation line joins two literals, which the compiler folds.
    /// {0} is the same label slot as in the grow dialog.
    /// </summary>
    public static readonly string GUILD_LIMIT_BREAKED = "{0}強化のクリスタルが封印されました。\n"
                                                      + "さらに強化をするにはクリスタルの封印を解く必要があります。";

    public static readonly string GUILD_LIMIT_BREAK_SUCCESS = "{0}強化クリスタルの封印が解放されたぞ！\n"
                                                            + "さらなる力を手に入れるにはクリスタルを強化するんだ！";

    /// <summary>
    /// GUILD_LIMIT_BREAKED, GUILD_LIMIT_BREAK_SUCCESS and this field each take only the label in
    /// {0}.
    /// </summary>
    public static readonly string GUILD_LIMIT_BREAK_PROGRESSED = "{0}強化クリスタルの封印解放に成功しました！";

    // ギルド脱退確認
    public static readonly string GUILD_LEAVE_DIALOG_TITLE = "ギルド脱退確認";
    /// <summary>
    /// Four literals folded into one constant, with a blank line before the question.
    /// </summary>
    public static readonly string GUILD_LEAVE_DIALOG_EXPLAIN = "ギルドを脱退すると、\n" +
                                                              "今までギルド強化に使った\n" +
                                                              "BPは戻ってきません。\n\n" +
                                                              "本当によろしいですか?";
    public static readonly string GUILD_LEAVE_DIALOG_YES = "脱退";

    public static readonly string GUILD_NOT_FOUND = "該当のギルドは存在しません。";
    public static readonly string GUILD_USER_ALREADY_REQUESTED = "冒険者はすでにギルド申請中です。";
    public static readonly string GUILD_USER_ALREADY_INVITED = "すでにギルドから勧誘されています。";

    public static readonly string GUILD_STANCE_DIALOG_TITLE = "スタンスを選択";

    /// <summary>
    /// Three stance captions. GUILD_STANCE_DIALOG_EXPLAINS on the next lines holds the matching
    /// note at the same index.
    /// </summary>
    public static readonly string[] GUILD_STANCE_DIALOG_BUTTONS = {"アクティブ",
                                                                   "ノーマル",
                                                                   "マイペース"};

    /// <summary>
    /// Parallel to GUILD_STANCE_DIALOG_BUTTONS, with three notes in the same order. Each note
    /// states its day count as literal text inside caret tags. Reordering one array without the
    /// other pairs a stance with the wrong note.
    /// </summary>
    public static readonly string[] GUILD_STANCE_DIALOG_EXPLAINS = {"※^023日間^15ログインしていない\nメンバーを除名できます",
                                                                    "※^0214日間^15ログインしていない\nメンバーを除名できます",
                                                                    "※^0230日間^15ログインしていない\nメンバーを除名できます"};


    /// <summary>
    /// A jagged array of 7 rows with 8 strings each, 56 in all. A flat position k maps to row k / 8
    /// and column k % 8, so k = 19 gives row 2, column 3, "80". The entries that look numeric are
    /// strings and compare as text. The trailing comma after the last row is allowed.
    /// </summary>
    public static readonly string[][] GUILD_MESSAGE_CANDIDATES = {

       new string[]{"HP", "攻撃", "クリティカル", "強化", "優先", "がんばろう！", "ランバト", "ランク"},

        new string[]{"以上", "歓迎！","だれでも", "BP","10", "20", "30","40"},
            
        new string[]{"50","60","70","80","90","100","1000","2000"},
            
        new string[]{"3000","モンスター","朝中心", "昼中心","夜中心","深夜中心","討伐中","0時〜8時"},
            
        new string[]{"8時〜9時", "9時〜12時", "12時〜13時", "13時〜17時", "17時〜20時", "20時〜22時", "22時〜24時", "討伐"},

        new string[]{"バランス", "アタック", "スキル", "カウンター", "アシスト", "ディフェンス", "タイプ", "予定"},

        new string[]{"火属性", "水属性", "木属性", "光属性", "闇属性", "リーダー", "ブースト", "体"},


    };

    /// <summary>
    /// Same caption as GUILD_CREATE_SUBMIT, held separately.
    /// </summary>
    public static readonly string GUILD_MESSAGE_DIALOG_YES = "結成";

    /// <summary>
    /// 通信した結果
    /// </summary>
    public static readonly string GUILD_CHANGE_DISMISS_ST_DONE = "ギルドスタンスを変更しました。";
    public static readonly string GUILD_CHANGE_POLICY_DONE = "ギルド方針を変更しました。";
    public static readonly string GUILD_CHANGE_POLICY_FAILED = "ギルド方針変更に失敗しました。";

    // [ART-494]2.30 ギルドマスターが一定期間未ログインの場合、ほかのメンバーがマスターになる機能
    public static readonly string GUILD_BECOME_MASTER = "一定期間ギルドマスターが不在だったため、あなたがギルドマスターになりました。";

    // ギルド砲撃ダンジョン中に用いる文言
    public static readonly string GVM_TERM_FORMAT = "{0}〜{1}";
    /// <summary>
    /// Built around GVM_NAME at initialization.
    /// </summary>
    public static readonly string GVM_TERM_EMPTY = "現在" + GVM_NAME + "期間外です。";
    /// <summary>
    /// {0} is the remaining time text, placed between ^21 and ^00. The recovery amount after it is
    /// fixed text.
    /// </summary>
    public static readonly string AP_REMAIN_FORMAT = "^00※APはあと^21{0}^00で^211個^00回復します※";
    public static readonly string GVM_REFRESHED = GVM_NAME + "が更新されました。\nギルドトップに戻ります。";
    public static readonly string GVM_TIME_LIMIT_FORMAT = "終了まであと {0}";
    public static readonly string GVM_COUNT_DOWN_FORMAT = "開始まであと {0}";
    /// <summary>
    /// Four slots, two for each end of the period, joined by a range mark. All are plain {n}, so
    /// single digits are not padded; GUILD_CONTRIBUTION_TERM_FORMAT further down pads its minute
    /// slots instead.
    /// </summary>
    public static readonly string GVM_PERIOD_FORMAT = "{0}/{1}〜{2}/{3}まで";
    /// <summary>
    /// {0} is the current combo and {1} the remaining text. The literal word combo follows {0}
    /// inside the same ^14 tag.
    /// </summary>
    public static readonly string GVM_COMBO_FORMAT = "現在^04{0}^14combo!^00継続ボーナスあと^14{1}";
    public static readonly string GVM_OVERKILL_FORMAT = "^07OVER KILL BONUS ^14x{0}";
    public static readonly string GVM_DEFEAT_COUNT_FORMAT = "^22{0}体討伐！";
    public static readonly string GVM_DATA_NOT_FOUND = "まだモンスターを討伐していません";
	public static readonly string GVM_COULDNT_DEFEAT = "討伐できませんでした";

    public static readonly string GVM_FRIEND_SELECT_SKIP_TITLE = "メンバー選択";
    public static readonly string GVM_FRIEND_SELECT_SKIP_EXPLAIN = "選択できるメンバーはいません\nこのまま" + GVM_NAME + "を続けますか?";
    /// <summary>
    /// Two slots, {0} the stone cost and {1} the owned AP drug count, in the same order as
    /// AP_RECOVER_EXPLAIN. STONE_NAME is read at initialization.
    /// </summary>
    public static readonly string GVM_AP_LACK_ERR_EXPLAIN = "APが足りません。\n" + STONE_NAME + "^02{0}個^15かAP回復薬を使用してAPを全回復させますか?\nAP回復薬 {1}個 所持";
    /// <summary>
    /// Close to MAIL_GVM_REWARD_TITLE but with a different ending; the two are separate fields.
    /// </summary>
    public static readonly string GVM_REWARD_ITEM_TITLE_FORMAT = "{0}体討伐でGET！";
    public static readonly string GVM_NO_REWARD_ITEM_TITLE = "未獲得";
    public static readonly string GVM_NO_REWARD_ITEM_EXPLAIN = "モンスターを討伐して\n報酬をGETするんだ！";
	// [ART-549]2.34 討伐未達成(non)の報酬アイコンでも受取状況を確認できる要望
	public static readonly string GVM_CANT_GET_REWARD_ITEM_EXPLAIN = "討伐報酬を受け取るにはあと{0}AP消費が必要だぞ！";

    /// <summary>
    /// Eight slots. {3} and {7} use D2, so minute 5 renders "05", and those two arguments must be
    /// integral. Each end reads slot, slash, slot, space, slot, colon, padded slot. A call with
    /// fewer than eight arguments throws FormatException.
    /// </summary>
    public static readonly string GUILD_CONTRIBUTION_TERM_FORMAT = "集計期間▶{0}/{1} {2}:{3:D2}〜{4}/{5} {6}:{7:D2}まで"; // [ART-490]3.5 個人貢献度集計期間とギルド貢献度集計期間を分けて考える
    public static readonly string GUILD_CONTRIBUTION_NOT_FOUND = "ギルド貢献度はありません。";

    public static readonly string GVM_LOG_TITLE = "討伐ログ";
    public static readonly string GVM_LOG_PREVIOUS_TITLE = "前回討伐ログ";
    /// <summary>
    /// Two slots, a name in {0} and a level in {1}, inside corner quotes.
    /// </summary>
    public static readonly string GVM_LOG_MONSTER_FORMAT = "「{0}Lv{1}」";
    /// <summary>
    /// The GVM_LOG_* templates each take the acting member's name in {0}. The damage form adds the
    /// amount in {1}, and the defeat and first-attack forms add the target in {1}.
    /// GVM_LOG_OVER_KILL_FORMAT takes three slots: actor, target, damage.
    /// </summary>
    public static readonly string GVM_LOG_DAMAGED_FORMAT = "^16{0}^15さんが^02{1}^15のダメージを与えた！";
    public static readonly string GVM_LOG_NO_DAMAGED_FORMAT = "^16{0}^15さんは攻撃したが、ダメージを与えられなかった。";
    public static readonly string GVM_LOG_DEFEATED_FORMAT = "^16{0}^15さんが^19{1}^15を討伐した！";
    public static readonly string GVM_LOG_FIRST_ATTACKED_FORMAT = "^16{0}^15さんが^19{1}^15に最初の攻撃を仕掛けた！";
    public static readonly string GVM_LOG_REWARDED = "^15ギルドメンバーに討伐報酬が配布されました。";
    public static readonly string GVM_LOG_NOT_FOUND = "^15討伐ログはありません。";
    public static readonly string GVM_LOG_OVER_KILL_FORMAT = "^25[OVER KILL!!] ^16{0}^15さんが^19{1}^15に^02{2}^15のダメージを与えた！";

	// ゲーム内のインフォメーションバーで使う文字列
	public static readonly string GVM_LOG_DAMAGED_FORMAT_FOR_INFO_BAR = "^08{0}^14さんが^04{1}^14のダメージを与えた！";
	/// <summary>
	/// The *_FOR_INFO_BAR templates repeat the GVM_LOG_* wording and slot order with different
	/// caret tag numbers, so a wording change has to be made in both sets.
	/// </summary>
	public static readonly string GVM_LOG_NO_DAMAGED_FORMAT_FOR_INFO_BAR = "^08{0}^14さんは攻撃したが、ダメージを与えられなかった。";
	public static readonly string GVM_LOG_DEFEATED_FORMAT_FOR_INFO_BAR = "^08{0}^14さんが^10{1}^14を討伐した！";
	public static readonly string GVM_LOG_FIRST_ATTACKED_FORMAT_FOR_INFO_BAR = "^08{0}^14さんが^10{1}^14に最初の攻撃を仕掛けた！";
	public static readonly string GVM_LOG_REWARDED_FOR_INFO_BAR = "^04ギルドメンバーに討伐報酬が配布されました。";
	/// <summary>
	/// Keeps the same three-slot order as GVM_LOG_OVER_KILL_FORMAT: actor, target, damage.
	/// </summary>
	public static readonly string GVM_LOG_OVER_KILL_FORMAT_FOR_INFO_BAR = "^25[OVER KILL!!] ^08{0}^14さんが^10{1}^14に^04{2}^14のダメージを与えた！";

	// ギルド砲撃ダンジョン中に用いる文言
	public static readonly string GVM_MEMBER_RESELECT_TITLE = "メンバー再選択";
    public static readonly string GVM_MEMBER_RESELECT_EXPLAIN = "AP回復によりメンバーが選択可能になりました。\nメンバー選択に戻りますか?";
    /// <summary>
    /// {0} is a label placed before the attack power word.
    /// </summary>
    public static readonly string GVM_AP_ATTACK = "{0}の攻撃力";

    /// <summary>
    /// Copies GVM_NAME at initialization.
    /// </summary>
    public static readonly string GVM_BATTLE_TITLE = GVM_NAME;
    /// <summary>
    /// GVM_BOSS_UPDATE and GVM_GUILD_OUT both end by stating that AP is not consumed; neither has a
    /// slot.
    /// </summary>
    public static readonly string GVM_BOSS_UPDATE = "既に他のユーザーが討伐しました。\nAPは消費されません。";
    public static readonly string GVM_GUILD_OUT = "ギルドから除名されています。\nAPは消費されません。";

    // 課金説明文章
    public static readonly string PUCHASE_EXPLAIN = "あそんでいるあなたの年齢(ねんれい)によって\n" +
                                                   "有料のアイテムを買(か)える金額(きんがく)が\n" +
                                                   "決まっています。\n" +
                                                   "かならず毎回正しい年齢を選んでください。";

    public static readonly string PUCHASE_CONFIRM_TITLE = "未成年の方へ";
    public static readonly string PUCHASE_CONFIRM_EXPLAIN = "かならずお父さんやお母さんのおゆるしをもらってから買ってください。\n\n" +
                                                   "おゆるしはもらいましたか？";

    // タイトル設定シーン
    public static readonly string ETC_TOP_TITLE_REVIEW = "レビューする";
    /// <summary>
    /// The stone word here is literal and does not follow STONE_NAME. The count is fixed text
    /// between caret tags, not a slot.
    /// </summary>
    public static readonly string ETC_TOP_TITLE_REVIEW_EXPLAIN = "レビューをすると光結晶^021個^15ゲット！\n\nレビューしますか?";
    public static readonly string ETC_TOP_TITLE_TOKUSHOHO = "特定商取引法に基づく表示";

    // レビューするボタンの説明
    public static readonly string DIALOG_REVIEW_EXPLAIN = "サモンズボードを楽しんでいただいて\nありがとうございます♪\n" +
                                                         "よかったらレビューしていただけると\n嬉しいです！";
    public static readonly string REVIEW = "レビュー";

    // データ引き継ぎのための機種変コード発行ボタン説明
    public static readonly string ETC_TRANSFER_GUIDE = "データ引き継ぎガイド";
    public static readonly string ETC_TRANSFER_CODE_ISSUE = "機種変コード発行";
    public static readonly string ETC_TRANSFER_CODE_ISSUE_TITLE = "ガイドに同意して機種変コード発行";
    public static readonly string ETC_TRANSFER_CODE_ISSUE_EXPLAIN = "データ引き継ぎガイドに同意の上、\n機種変コードを発行しますか?";
    public static readonly string ETC_TRANSFER_CODE_ISSUE_YES = "発行";

    // 石版画面
    public static readonly string OWNED_SLATE_TITLE = "所持石版数";
    /// <summary>
    /// SLATE_LIST_ITEM_TITLE, SLATE_REWARD_ACHIEVED_TITLE and SLATE_RECEIVABLE_TITLE all copy
    /// SLATE_NAME unchanged at initialization.
    /// </summary>
    public static readonly string SLATE_LIST_ITEM_TITLE = SLATE_NAME;

    // 石版説明ダイアログ
    public static readonly string SLATE_REWARD_ACHIEVED_TITLE = SLATE_NAME;
    public static readonly string SLATE_REWARD_ACHIEVED_EXPLAIN = "受け取りました。";
    public static readonly string SLATE_ALREADY_RECEIVED = SLATE_NAME + "報酬はすでに受け取り済みです。";
    public static readonly string ERROR_LACK_OF_SLATE = SLATE_NAME + "が足りません。";

    // 石版受取ダイアログ
    public static readonly string SLATE_RECEIVABLE_TITLE = SLATE_NAME;
    public static readonly string SLATE_RECEIVABLE_EXPLAIN = SLATE_NAME + "アイテムを受け取れます。\n受け取りにいきますか?";
    public static readonly string SLATE_RECEIVE_CONFIRM_EXPLAIN = "モンスターを受け取ります。\n本当によろしいですか?";

    // ミッション受取ダイアログ
    public static readonly string MISSION_RECEIVABLE_TITLE = "ミッション達成";
    public static readonly string MISSION_RECEIVABLE_EXPLAIN = "ミッションを達成しました。\n報酬を今すぐ受け取りますか?";
    public static readonly string MISSION_RECEIVE_CONFIRM_EXPLAIN = "ミッション達成報酬を受け取ります。\n本当によろしいですか?";

    // ミッション進行中ダイアログ
    public static readonly string MISSION_IN_PROGRESS_TITLE = "挑戦中ミッション";
    public static readonly string MISSION_REWARD_RECEIVE_TITLE = "報酬受け取り";
    /// <summary>
    /// MISSION_REWARD_RECEIVE_EXPLAIN and MISSION_REWARD_ALREADY_RECEIVED prepend MISSION_NAME at
    /// initialization.
    /// </summary>
    public static readonly string MISSION_REWARD_RECEIVE_EXPLAIN = MISSION_NAME + "報酬を受け取りました。";
    public static readonly string MISSION_REWARD_ALREADY_RECEIVED = MISSION_NAME + "報酬はすでに受け取り済みです。";

    // ユーザー名入力ダイアログ
    public static readonly string USER_NAME_CHANGE_TITLE = "名前を変える";
    public static readonly string USER_NAME_CHANGE_EXPLAIN = "10文字まで入力できます";

    // ユーザー名が正しくないとき
    public static readonly string USER_NAME_INVALID = "無効な名前です。\n別の名前を入力してください。";

    // 秘密のコードダイアログ
    public static readonly string ETC_SUPPORT_SECRET_CODE_TITLE = "あなたの秘密のコード";
    public static readonly string ETC_SUPPORT_SECRET_CODE_EXPLAIN = "秘密のコードは、本ゲームデータの持ち主であることの証となり、サポート等で必要となります。忘れないように必ず控えてください。";
    public static readonly string ETC_SUPPORT_SECRET_CODE_EXPLAIN2 = "※あなただけの秘密のコードです※\n誰にも教えないでください。";

    // お問い合わせボタン
    public static readonly string ETC_SUPPORT_BUTTON_TITLE = "お問い合わせはコチラ";

    // メモの注釈
    public static readonly string MEMO_NOTICE = "メモは大切に保管してください。";

    // ガイドへのリンクボタンなど
    public static readonly string[] ETC_CONQUEST_INFOS = {"初心者必見！サモンズ入門",
                                                          "4Gamer",
                                                          "公式Twitter"};

    // BPフィーバー
    public static readonly string BP_FEVER_MESSAGE = "BPフィーバー発生中！あと^01{0}";
    public static readonly string BP_FEVER_END_MESSAGE = "BPフィーバー終了。";

    // ミッションの条件を説明するときに用いる
    public static readonly string MISSION_EXPLAIN_RANK = "ランク{0}到達";
    public static readonly string MISSION_EXPLAIN_COMBO = "{0}コンボ以上で攻撃";
    public static readonly string MISSION_EXPLAIN_DUNGEON_CLEAR = "{0}回ダンジョンをクリア";
    public static readonly string MISSION_EXPLAIN_EXPLORE = "{0}回探索をする";
    public static readonly string MISSION_EXPLAIN_GUILD_JOIN = "ギルドに加入する";
    /// <summary>
    /// Three slots: {0} a name wrapped in ^28 and ^00, {1} a second line of text, and {2} the clear
    /// count inside ^14. The NO_CONTINUE and UNIT variants below keep the same order and change
    /// only the ending.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_EVENT_DUNGEON = "^28{0}^00の\n{1}\n累計^14{2}回^00クリア";
    public static readonly string MISSION_EXPLAIN_EVENT_NO_CONTINUE_DUNGEON = "^28{0}^00の\n{1}\n累計^14{2}回^00ノーコンクリア";
    public static readonly string MISSION_EXPLAIN_EVENT_UNIT = "^28{0}^00の\n{1}\n累計^14{2}体^00撃破";
    /// <summary>
    /// Two slots: the name and the AP count. The GVM mission texts do not read GVM_NAME.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_GVM_AP_CONSUM = "^28{0}^00討伐で\n累計^14{1}個^00の\nAPを使用する";
    public static readonly string MISSION_EXPLAIN_GVM_TOTAL_DAMAGE = "^28{0}^00討伐で\n累計^14{1}ダメージ^00を\n敵に与える";
    /// <summary>
    /// One slot, the number of floor kinds; the location name is literal text.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_CHALLENGE_DUNGEON_TYPE_CLEAR = "^28師範代★道場^00の\nいずれかのフロアを\n累計^14{0}種類^00クリア";
    /// <summary>
    /// Same text as MISSION_EXPLAIN_RANK above, held separately.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_PREMIUM_GACHA_RANK = "ランク{0}到達";
    public static readonly string MISSION_EXPLAIN_PREMIUM_GACHA_DAY = "プレイ後{0}日経過";
	// [ART-1109]固有属性のみのクリア(属性指定なし) ミッション説明文実装
	public static readonly string MISSION_EXPLAIN_EVENT_ATTR_CLEAR = "^28{0}^00の\n{1}\n×^29{2}体^00以上で累計^14{3}回^00クリア";
	/// <summary>
	/// This field and MISSION_EXPLAIN_EVENT_ATTR_CLEAR above take four slots: name, second line,
	/// minimum head count in {2} and clear count in {3}. The NO_ variant adds only the word for
	/// other than before the multiplier. The TYPE pair below holds identical text, so the pairs
	/// differ only by field name.
	/// </summary>
	public static readonly string MISSION_EXPLAIN_EVENT_NO_ATTR_CLEAR = "^28{0}^00の\n{1}\n以外×^29{2}体^00以上で累計^14{3}回^00クリア";
	// 固有種族のみのクリア(種族指定なし)ミッション説明文実装
	public static readonly string MISSION_EXPLAIN_EVENT_TYPE_CLEAR = "^28{0}^00の\n{1}\n×^29{2}体^00以上で累計^14{3}回^00クリア";
	public static readonly string MISSION_EXPLAIN_EVENT_NO_TYPE_CLEAR = "^28{0}^00の\n{1}\n以外×^29{2}体^00以上で累計^14{3}回^00クリア";
	// 固有リーダーのみのクリア(リーダー指定なし)ミッション説明文実装
	public static readonly string MISSION_EXPLAIN_EVENT_LEADER_CLEAR = "^28{0}^00の\n{1}\n(進化前含む)リーダーで累計^14{2}回^00クリア";
	// 固有モンスター指定あり・なしクリアミッション説明文実装
	public static readonly string MISSION_EXPLAIN_EVENT_UNIT_CLEAR = "^28{0}^00の\n{1}\n(進化前含む)を加えて累計^14{2}回^00クリア";
	/// <summary>
	/// The UNIT_CLEAR pair takes three slots and differs only in the verb phrase after the
	/// parenthesized note.
	/// </summary>
	public static readonly string MISSION_EXPLAIN_EVENT_NO_UNIT_CLEAR = "^28{0}^00の\n{1}\n(進化前含む)を加えず累計^14{2}回^00クリア";
	// [ART-1149]固有ダンジョン×モンスター{n}体以内でクリアミッション説明文実装
	public static readonly string MISSION_EXPLAIN_EVENT_LESSER_UNIT_CLEAR = "^28{0}^00の\n{1}\n^29編成{2}体^00以内で累計^14{3}回^00クリア";
	// [ART-1129]1.5 ターン数条件クリアミッション説明文追加
	public static readonly string MISSION_EXPLAIN_EVENT_TURN_CLEAR = "^28{0}^00の\n{1}\n残り^29{2}ターン^00以上で累計^14{3}回^00クリア";
	//[ART-1738][SELF-1828]11. コミュニティの実装
	//エールを送るミッション
	public static readonly string MISSION_EXPLAIN_COOP_SEND_YELL = "協力マップで\n他の冒険者にエールを^14{0}回^00送る\n{1}";
	//エールを受けるミッション
	public static readonly string MISSION_EXPLAIN_COOP_RECEIVE_YELL = "協力マップで\n他の冒険者からエールを^14{0}回^00受ける\n{1}";
	//CP獲得ミッション
	public static readonly string MISSION_EXPLAIN_COOP_TOTAL_CP = "協力マップで\n^14{0}CP^00を獲得する\n{1}";
	//[ART-1815][SELF-1868]7. 砦ダンジョンミッションの実装
	public static readonly string MISSION_EXPLAIN_COOP_DUNGEON_CLEAR = "^28{0}^00を\n^14{1}回^00クリア";
	/// <summary>
	/// Two slots: the boss name and the challenge count.
	/// </summary>
	public static readonly string MISSION_EXPLAIN_COOP_DUNGEON_CHALLENGE = "砦ボス^28{0}^00に\n^14{1}回^00挑戦する";
	// 毎日系
	public static readonly string MISSION_EXPLAIN_DAILY_IN_PROGRESS = "※毎日4:00更新";
	/// <summary>
	/// {1:D2} and {2:D2} pad to two digits and require integral arguments; {0} prints as given.
	/// </summary>
	public static readonly string MISSION_EXPLAIN_DAILY_ACHIEVED = "※{0}/{1:D2}/{2:D2}達成分";

    // 進行中ミッションの表記
    public static readonly string MISSION_IN_PROGRESS_COUNT = "あと{0}回!";
    public static readonly string MISSION_IN_PROGRESS_AP = "あと{0}個!";
    public static readonly string MISSION_IN_PROGRESS_UNIT = "あと{0}体!";
    public static readonly string MISSION_IN_PROGRESS_DAMAGE = "あと{0}!";
	public static readonly string MISSION_IN_PROGRESS_TYPE = "あと{0}種類!";
    public static readonly string MISSION_IN_PROGRESS_RANK = "あと{0}ランク!";
    public static readonly string MISSION_IN_PROGRESS_DAY = "あと{0}日!";
	public static readonly string MISSION_IN_PROGRESS_CP = "あと{0}CP!";
    /// <summary>
    /// Shares the prefix of the MISSION_IN_PROGRESS_* forms but has no unit or exclamation after
    /// the slot.
    /// </summary>
    public static readonly string MISSION_LIMIT = "あと{0}";
    public static readonly string MISSION_OUT_OF_TERM = "期間外";

    // ゲレラプッシュ通知テキスト
    public static readonly string GUELLIRRA_PUSH_MESSAGE = "{1}まで{2}属性の経験値モンスターが出現する[{0}]発生中!!";

    // 発動中ゲレラの属性
    public static readonly Dictionary<string, string> PUSH_TEXT_ATTR = new Dictionary<string, string>()
    {
        {"レッドユートピア", "火"},
        {"ブルーユートピア", "水"},
        {"グリーンユートピア", "木"},
        {"イエローユートピア", "光"},
        {"パープルユートピア", "闇"},
    };

    // ログインボーナスのプッシュ通知テキスト
    public static readonly string LoginBonusPushMessage = "今ログインして、スタミナ全回復しよう！";

    // フィールドオブジェクトの説明テキスト
    public static readonly string[] FieldObjectExplains = {string.Empty,          // なし
                                                           "歩行禁止",            // CantWalk
                                                           "毒沼",               // Poison
                                                           "飛行禁止",            // CantFly
                                                           "歩行/飛行禁止",        // CantForce
                                                           "周囲攻撃",            // AroundAttackOnTheEnterance
                                                           "溶岩"};              // Lava

    /// <summary>
    /// メールボーナスに使用する文言（個別のサーバーエラーは、サーバーのMailColumnTypeと同じ文言のため、定義しない）
    /// </summary>
    // ボタン
    public static readonly string MAIL_REWARD_GET = "受け取り";
    public static readonly string MAIL_REWARD_RECEIVED = "受け取りました。";
    public static readonly string MAIL_REWARD_NOTICE_RECEIVED = "受け取り済みです。";
    /// <summary>
    /// Same text as MAIL_BONUS_ALREADY_EXPIRED below, held separately.
    /// </summary>
    public static readonly string MAIL_REWARD_NOTICE_EXPIRED = "受け取り期限切れです。";

    // ギルドランキング報酬
    public static readonly string MAIL_REWARD_GUILD = "ギルドランキング:{0}位";

    // バトルランキング報酬
    public static readonly string MAIL_REWARD_RANKING = "バトルランキング:{0}位";

    // メール受取系
    public static readonly string MAIL_RECEIVING = "お知らせBOX確認中...";
    public static readonly string MAIL_BONUS_NO_INFORMATION = "報酬が存在しません。";
    public static readonly string MAIL_BONUS_ALREADY_RECEIVED = "報酬は受け取り済みです。";
    public static readonly string MAIL_BONUS_ALREADY_EXPIRED = "受け取り期限切れです。";
    /// <summary>
    /// {0} takes the text for the moment until which the reward stays locked.
    /// </summary>
    public static readonly string MAIL_BONUS_CANT_RECEIVE_YET = "この報酬は{0}まで受け取れません。";

	public static readonly string MAIL_GVM_REWARD_TITLE = "{0}体討伐！";

	public static readonly string MAIL_LUMP_RECEIVE_TITLE = "お知らせ一括受取";
	public static readonly string MAIL_LUMP_RECEIVE_EXPLAIN = "お知らせを一括で受け取ります。\n本当によろしいですか?";
	public static readonly string MAIL_LUMP_RECEIVE_FAILED = "一括受け取りに失敗しました。";
	/// <summary>
	/// Two literals folded together; {0} is the count of items received. MAIL_LUMP_RECEIVE_SUCCESS
	/// uses the same first line on its own.
	/// </summary>
	public static readonly string MAIL_LUMP_RECEIVE_PARTIAL_SUCCESS = "{0}件のお知らせを受け取りました。" +
	                                                                  "\n一括受け取り中にエラーが発生しました。";
	public static readonly string MAIL_LUMP_RECEIVE_SUCCESS = "{0}件のお知らせを受け取りました。";

	public static readonly string MAIL_MONSTER_BOX_OVERFLOW_TITLE = "モンスター受取確認";
	/// <summary>
	/// {0} is how many monsters the box would go over by.
	/// </summary>
	public static readonly string MAIL_MONSTER_BOX_OVERFLOW_EXPLAIN = "モンスターを受け取るとモンスターBOXが\n{0}体オーバーします。\n本当によろしいですか?";

	public static readonly string MAIL_GACHA = "ガチャ";

	// モンスターBOXオーバー時
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN = "^2 {0}体^15オーバーしています。";
	/// <summary>
	/// The suffixed UNITBOX_LIMIT_OVER_EXPLAIN_* messages share one opening clause and differ in
	/// what is blocked. _SLATE and _MISSION build their middle from SLATE_NAME and MISSION_NAME at
	/// initialization; the rest are literals.
	/// </summary>
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_DUNGEON = "モンスターBOXが一杯でダンジョン\nに進むことが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_GACHA = "モンスターBOXが一杯でガチャ\nをまわすことが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_INFO = "モンスターBOXが一杯でお知らせBOXより\nモンスターを受け取ることが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_SEARCH = "モンスターBOXが一杯でモンスター探索\nを行うことが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_SLATE = "モンスターBOXが一杯で" + SLATE_NAME + "より\nモンスターを受け取ることが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_MISSION = "モンスターBOXが一杯で" + MISSION_NAME + "より\nモンスターを受け取ることが出来ません。";
	public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_TRADE = "モンスターBOXが一杯で\nモンスターを交換することが出来ません。";

	// アプリケーション終了ダイアログ
	public static readonly string APP_QUIT_TITLE = "アプリケーションの終了";
	public static readonly string APP_QUIT_MESSAGE = "アプリケーションを終了します。\nよろしいですか？";
	public static readonly string APP_QUIT_OK = "終了する";
    /// <summary>
    /// COLLABO_DIALOG_* are three fixed strings with no slot. The body is three literals folded
    /// together, with the highlighted name tagged ^20.
    /// </summary>
    public static readonly string COLLABO_DIALOG_TITLE = "[創在の水姫]ベルダンディをGETしよう！";
    public static readonly string COLLABO_DIALOG_EXPLAIN = "メルクストーリアをプレイして\n" +
                                                          "^20「[創在の水姫]ベルダンディ」^15\n" +
                                                          "をGETしよう！";
    public static readonly string COLLABO_DIALOG_YES = "GET!";

    public static readonly string SKILL_MELEE = "物理";
    /// <summary>
    /// SKILL_MELEE and SKILL_DMG are the building blocks for the composed captions below. Both must
    /// stay above their users, since those fields read them while the type initializes.
    /// </summary>
    public static readonly string SKILL_DMG = "ダメージ";

    public static readonly string SKILL_ATTACK_CAPTION = SKILL_DMG;
    /// <summary>
    /// The melee word followed by the damage word, with no separator.
    /// </summary>
    public static readonly string SKILL_MELEE_ATTACK_CAPTION = SKILL_MELEE + SKILL_DMG;
    /// <summary>
    /// The SKILL_*_CAPTION literals that follow are plain labels. Only the attack, auto-skill and
    /// trap captions are composed from other fields.
    /// </summary>
    public static readonly string SKILL_BIND_CAPTION = "バインド";
    public static readonly string SKILL_CHARGE_CAPTION = "チャージ";
    public static readonly string SKILL_DETACH_CAPTION = "打ち消し";
    public static readonly string SKILL_MOVINGATK_CAPTION = "突撃";
    public static readonly string SKILL_PARTYATK_CAPTION = "HP依存ダメージ";
    public static readonly string SKILL_RECOVERY_SOON_CAPTION = "回復";
    public static readonly string SKILL_RECOVERY_EVERYTURN_CAPTION = "ターン毎回復";
    public static readonly string SKILL_REPOSITION_CAPTION = "配置変更";
    public static readonly string SKILL_POISON_CAPTION = "毒";
    public static readonly string SKILL_PALARYZE_CAPTION = "攻撃・スキル使用不可";
    public static readonly string SKILL_SEAL_CAPTION = "スキル使用不可";
    public static readonly string SKILL_ARROWREV_CAPTION = "矢印回転";
    public static readonly string SKILL_CRITUP_CAPTION = "クリティカル率アップ";
    public static readonly string SKILL_CRITDOWN_CAPTION = "クリティカル率ダウン";
    public static readonly string SKILL_ATKUP_CAPTION = "攻撃力アップ";
    public static readonly string SKILL_ATKDOWN_CAPTION = "攻撃力ダウン";
    public static readonly string SKILL_DEFINC_CAPTION = "防御力アップ";
    public static readonly string SKILL_DEFDEC_CAPTION = "防御力ダウン";
    public static readonly string SKILL_DEFINC_MELEE_CAPTION = "物理防御力アップ";
    public static readonly string SKILL_DEFDEC_MELEE_CAPTION = "物理防御力ダウン";
    public static readonly string SKILL_DEFINC_SKILL_CAPTION = "スキル防御力アップ";
    public static readonly string SKILL_DEFDEC_SKILL_CAPTION = "スキル防御力ダウン";
    public static readonly string SKILL_DODGEUP_CAPTION = "回避率アップ";
    public static readonly string SKILL_DODGEDOWN_CAPTION = "回避率ダウン";
    public static readonly string SKILL_COUNTER_CAPTION = "反撃";
    public static readonly string SKILL_DMGZERO_CAPTION = "ダメージ無効";
    public static readonly string SKILL_DMGDOWN_CAPTION = "ダメージ％減少";
    public static readonly string SKILL_DMGUP_CAPTION = "ダメージ％増加";
    public static readonly string SKILL_DMGDOWN_MELEE_CAPTION = "物理ダメージ％減少";
    public static readonly string SKILL_DMGUP_MELEE_CAPTION = "物理ダメージ％増加";
    public static readonly string SKILL_DMGDOWN_SKILL_CAPTION = "スキルダメージ％減少";
    public static readonly string SKILL_DMGUP_SKILL_CAPTION = "スキルダメージ％増加";
    public static readonly string SKILL_REFLECT_CAPTION = "ダメージスキル反射";
    public static readonly string SKILL_CHAINBOM_CAPTION = "ダメージ・誘爆";
    public static readonly string SKILL_REVIVE_CAPTION = "復活";
    public static readonly string SKILL_SKILLTURN_FAST_CAPTION = "スキルターン減少";
    public static readonly string SKILL_SKILLTURN_SLOW_CAPTION = "スキルターン増加";
    public static readonly string SKILL_ATTRCUT_CAPTION = "属性ダメージ％軽減";
    public static readonly string SKILL_CURSE_CAPTION = "呪い";
    public static readonly string SKILL_GRAVITY_CAPTION = "HP割合ダメージ";
    public static readonly string SKILL_HPREV_CAPTION = "被ダメージとHPを反転";
    public static readonly string SKILL_COMBOWEAK_CAPTION = "被コンボ数増加";
    public static readonly string SKILL_COMBOGUARD_CAPTION = "被コンボ数軽減";
    public static readonly string SKILL_SKILL_TURN_STOP_CAPTION = "スキルターン停止";
    public static readonly string SKILL_SLEEP_CAPTION = "スリープ";
    // [ART-1847][SELF-1902] 回復上限低下を追加する
    public static readonly string SKILL_HP_RECOVERY_LIMIT_DOWN_CAPTION = "HP回復上限低下";
    // [ART-1982][SELF-1901] サモンズボード[モンスターアビリティ]
    public static readonly string SKILL_TRIPLE_BUFF_CAPTION = "複数状態変化";
    // [ART-1983][SELF-2007] サモンズボード[モンスターアビリティ]
    public static readonly string SKILL_CROSS_COUNTER_CAPTION = "クロスカウンター";
    // [ART-1974][SELF-2007] サモンズボード[モンスターアビリティ]
    public static readonly string SKILL_SKILLTURN_PRESENT_CAPTION = string.Empty;
    // [ART-1984][SELF-2007] サモンズボード[モンスターアビリティ]
    public static readonly string SKILL_FIXED_RANGE_CAPTION = "(範囲固定)";
    public static readonly string SKILL_AUTOSKILL = "オートスキル";
    /// <summary>
    /// string.Format runs once at type initialization and wraps SKILL_DMG in parentheses. The
    /// stored result is plain text with no slot left in it.
    /// </summary>
    public static readonly string SKILL_AUTOSKILL_DMGSKILL = string.Format("({0})", SKILL_DMG);
    /// <summary>
    /// Reads SKILL_MELEE_ATTACK_CAPTION, which is itself built from two fields, so all three must
    /// initialize first. The result is the combined melee damage word in parentheses.
    /// </summary>
    public static readonly string SKILL_AUTOSKILL_MELEE_DMGSKILL = string.Format("({0})", SKILL_MELEE_ATTACK_CAPTION);
    public static readonly string SKILL_TRAP_CAPTION = "トラップ";
    /// <summary>
    /// Joins SKILL_DMG and SKILL_TRAP_CAPTION with a plus sign. SKILL_TRAP_CAPTION is declared just
    /// above; if it moved below, string.Format would receive null, render it as empty, and the
    /// caption would end at the plus sign.
    /// </summary>
    public static readonly string SKILL_ATTACK_TRAP_CAPTION = string.Format("{0}+{1}", SKILL_DMG, SKILL_TRAP_CAPTION);
    /// <summary>
    /// Same join as the line above, with the combined melee damage caption on the left.
    /// </summary>
    public static readonly string SKILL_MELEE_ATTACK_TRAP_CAPTION = string.Format("{0}+{1}", SKILL_MELEE_ATTACK_CAPTION, SKILL_TRAP_CAPTION);
    public static readonly string SKILL_BLOCK_CAPTION = "ブロック";
    public static readonly string SKILL_CHAIN_ADD_ATTACK_CAPTION = "連鎖追撃";
    public static readonly string SKILL_EFFECT_SEAL_CAPTION = "シール";
    public static readonly string SKILL_MOVE_CAPTION = "ムーブ";
    /// <summary>
    /// The SEAL_* captions mostly mirror a SKILL_* caption with the seal word appended. Each is a
    /// separate literal, so renaming a skill caption does not rename its seal.
    /// </summary>
    public static readonly string SEAL_RECOVERY_CAPTION = "回復シール";
    public static readonly string SEAL_ATTACK_CAPTION = "攻撃力シール";
    public static readonly string SEAL_DAMAGE_CAPTION = "ダメージ%シール";
    public static readonly string SEAL_CRITICAL_CAPTION = "クリティカルシール";
    public static readonly string SEAL_COUNTER_CAPTION = "反撃シール";
    //クロスカウンターシール
    public static readonly string SEAL_CROSS_COUNTER_CAPTION = "クロスカウンターシール";
    public static readonly string SEAL_DMGZERO_CAPTION = "ダメージ無効シール";
    public static readonly string SEAL_POISON_CAPTION = "毒シール";
    public static readonly string SEAL_PALARYZE_CAPTION = "攻撃・スキル使用不可シール";
    public static readonly string SEAL_SKILL_SEAL_CAPTION = "スキル使用不可シール";
    public static readonly string SEAL_BIND_CAPTION = "バインドシール";
    public static readonly string SEAL_DEF_CAPTION = "防御力シール";
    public static readonly string SEAL_DODGE_CAPTION = "回避シール";
    public static readonly string SEAL_ARROWREV_CAPTION = "矢印回転シール";
    public static readonly string SEAL_REFLECT_CAPTION = "ダメージスキル反射シール";
    public static readonly string SEAL_REVIVE_CAPTION = "復活シール";
    public static readonly string SEAL_COMBO_COUNT_CAPTION = "被コンボ数シール";
    //回復上限低下シール
    public static readonly string SEAL_HP_RECOVERY_LIMIT_DOWN_CAPTION = "HP回復上限低下シール";
    public static readonly string SEAL_SKILL_TURN_STOP_CAPTION = "スキルターン停止シール";
    public static readonly string SEAL_SLEEP_CAPTION = "スリープシール";
    public static readonly string SEAL_AUTO_SKILL_CAPTION = "オートスキルシール";
    public static readonly string SEAL_BLOCK_CAPTION = "ブロックシール";
    public static readonly string SEAL_CHAIN_ADD_ATTACK_CAPTION = "連鎖追撃シール";
    public static readonly string SEAL_CURSE_CAPTION = "呪いシール";
    public static readonly string SEAL_CHARGE_CAPTION = "チャージシール";
    public static readonly string SEAL_ALL_CAPTION = "オールシール";

	/// <summary>
	/// A shared builder with an initial capacity of 10 * 1024 = 10240 characters, which grows past
	/// that when needed. Being public, static and not readonly, it is one instance for all callers
	/// and can be replaced by assignment. Text left by a previous user stays until cleared, so set
	/// Length to 0 before building. StringBuilder members are not synchronized, so two threads must
	/// not write to it at once.
	/// </summary>
	public static System.Text.StringBuilder sb = new System.Text.StringBuilder(10 * 1024);
}
