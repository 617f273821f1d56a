/*
 * Holds the game's fixed Japanese display text as static fields: screen labels, dialog titles and
 * bodies, error messages, reward wording, guild and ranking text, mission descriptions and battle
 * skill captions. It also holds a few lookup tables and one shared StringBuilder. Callers read the
 * fields directly. Many values are composite format strings whose {n} placeholders string.Format
 * fills; others are sentence fragments that must be joined to a name or number; several arrays are
 * read by position, so their order matters. Every value is set by a static field initializer, and
 * none of these initializers reads another field, so the order they run in does not change any
 * value.
 */
using System.Collections.Generic;
using System.Text;

public static partial class StringUtility
{
    /// <summary>
    /// STONE_NAME through SLATE_UNIT pair item names with the counter words placed after their
    /// amounts. They are static readonly rather than const, so callers read each value from this
    /// class at run time instead of having it copied into their own compiled code.
    /// </summary>
    public static readonly string STONE_NAME = "錬成石";

    public static readonly string POINT_NAME = "ユニットポイント";

    public static readonly string GP_NAME = "ガチャポイント";

    public static readonly string DRUG_NAME = "回復薬";

    /// <summary>
    /// Unit text placed straight after a point amount with no space, so concatenating 300 and
    /// POINT_UNIT gives "300pt".
    /// </summary>
    public static readonly string POINT_UNIT = "pt";

    public static readonly string COIN_NAME = "お金";

    public static readonly string SCOIN_NAME = "共通お金";

    public static readonly string BTICKET_NAME = "チャレンジチケット";

    public static readonly string SLATE_NAME = "メダル";

    /// <summary>
    /// Japanese counter word for flat objects; it follows the number directly, as in "3枚".
    /// </summary>
    public static readonly string SLATE_UNIT = "枚";

    public static readonly string MISSION_NAME = "ミッション";

    public static readonly string BP_NAME = "ボーナスプラン";

    /// <summary>
    /// Ordinal day suffix: appending it to 3 gives "3日目" (third day), which pairs with BP_NAME as a
    /// day-numbered label.
    /// </summary>
    public static readonly string BP_UNIT = "日目";

    public static readonly string DEFAULT_USER_NAME = "ユーザ名";

    /// <summary>
    /// EXP_NAME reads "until the next Lv". EXP_REMAIN starts with a comma and ends with a space, so
    /// it fits between that label and the remaining amount; dropping either character changes the
    /// spacing of the joined text.
    /// </summary>
    public static readonly string EXP_NAME = "次のLvまで";

    public static readonly string EXP_REMAIN = ",残り ";

    public static readonly string RANK_MAX = "MAX";

    public static readonly string DROP_NAME = "ミッションフラッグ";

    public static readonly string SOULDROP_NAME = "ソウルフラッグ";

    public static readonly string COIN_BOX_NAME = "コンパレコインボックス";

    public static readonly string TICKET_NAME = "ボーナスチケット";

    public static readonly string STAMINA_NAME = "スタミナ";

    public static readonly string MONSTER_NAME = "モンスター";

    /// <summary>
    /// Counter word for monsters, appended after a count such as "5体".
    /// </summary>
    public static readonly string MONSTER_UNIT = "体";

    public static readonly string ALL_NUM = "全";

    public static readonly string EMPTY = "空き";

    public static readonly string NONE = "なし";

    /// <summary>
    /// ON and OFF are single-kanji switch labels (on / off), short enough for a toggle button.
    /// </summary>
    public static readonly string ON = "入";

    public static readonly string OFF = "切";

    /// <summary>
    /// Heading text in full-width brackets for the sub-attribute section, separate from the
    /// bracketed per-element labels in the arrays below.
    /// </summary>
    public static readonly string SUB_ATTR = "【サブ属性】";

    /// <summary>
    /// Exactly five bracketed element labels at indices 0 to 4. An index of 5 or more throws
    /// IndexOutOfRangeException, so values valid for the longer SUB_ATTR_INLINE arrays cannot be
    /// used here unchecked.
    /// </summary>
    public static readonly string[] SUB_ATTR_NAMES = new string[5] { "[地]", "[水]", "[火]", "[風]", "[月]" };

    /// <summary>
    /// Repeats SUB_ATTR_NAMES at indices 0 to 4 in the same order, so index 2 gives "[火]" in both.
    /// It adds three two-element pairs at 5 to 7, written with a plus sign and without brackets,
    /// giving eight entries in all.
    /// </summary>
    public static readonly string[] SUB_ATTR_INLINE = new string[8] { "[地]", "[水]", "[火]", "[風]", "[月]", "火+風", "月+地", "水+地" };

    /// <summary>
    /// Parallel to SUB_ATTR_INLINE entry for entry, with an awakening marker added. Index 5 gives
    /// "火+風-覚" here and "火+風" there. Adding an entry to one array without the other breaks that
    /// index match.
    /// </summary>
    public static readonly string[] SUB_ATTR_INLINE_AWAKENING = new string[8] { "[地-覚]", "[水-覚]", "[火-覚]", "[風-覚]", "[月-覚]", "火+風-覚", "月+地-覚", "水+地-覚" };

    /// <summary>
    /// Holds the same text as NONE but is its own field, so changing the wording for a missing
    /// sub-attribute leaves the general NONE label as it is.
    /// </summary>
    public static readonly string SUB_ATTR_NONE = "なし";

    /// <summary>
    /// Five short effect descriptions, the same count as SUB_ATTR_NAMES; valid indices are 0 to 4.
    /// </summary>
    public static readonly string[] SUB_ATTR_UPS = new string[5] { "３Tランクアップ", "召喚時使用コスト低下", "「地」そのもの", "ダメージ変化なし(地耐性)", "単体・味方のダメージアップ" };

    /// <summary>
    /// ATTR, CHEMISTRY, AND and OR are single words meant to be inserted into longer condition
    /// text; AND reads "and also", OR reads "or also".
    /// </summary>
    public static readonly string ATTR = "属性";

    public static readonly string CHEMISTRY = "アーク";

    public static readonly string AND = "かつ";

    public static readonly string OR = "また";

    /// <summary>
    /// The three BONUS_FORMAT strings number their placeholders as one run: {0}–{5}, {6}–{10} and
    /// {11}. string.Format throws FormatException when an index is not below the argument count but
    /// accepts unused lower indices. So joined, they need twelve arguments; formatted alone, _02
    /// still needs eleven and _03 needs twelve. _01 opens a full-width parenthesis and lists the
    /// base value and two multipliers.
    /// </summary>
    public static readonly string BONUS_FORMAT_01 = "（基本{0}×{1}{2}想いの強さ×{3}{4}アークボーナス×{5}";

    /// <summary>
    /// Continues the formula from _01 with the attribute and boost multipliers. {10} sits inside a
    /// parenthesis labelled as the whole-team multiplier.
    /// </summary>
    public static readonly string BONUS_FORMAT_02 = "{6}属性ボーナス×{7}{8}ブーストボーナス×{9}(全体×{10})";

    /// <summary>
    /// Closes the full-width parenthesis opened in _01 with the result in {11}: a twelfth argument
    /// of 480 gives "＝480）".
    /// </summary>
    public static readonly string BONUS_FORMAT_03 = "＝{11}）";

    public static readonly string GVM_NAME = "巨大ボスモンスター";

    /// <summary>
    /// Ends in a full-width colon, so a field or stage name is appended directly after it.
    /// </summary>
    public static readonly string COOP1x1_NAME = "V.S.ボス：";

    public static readonly string COOP_FORTRESS_NAME = "決戦";

    /// <summary>
    /// Prompt titles for a status-selection menu. The _NO_OBJ_ variant adds a parenthesised note
    /// for when no object is present.
    /// </summary>
    public static readonly string GAME_MENU_EXPLAIN_TITLE = "状態を選択してください";

    public static readonly string GAME_MENU_EXPLAIN_NO_OBJ_TITLE = "状態を選択してください。（オブジェクトなし）";

    /// <summary>
    /// Label for the normal, no-status state in the same menu.
    /// </summary>
    public static readonly string GAME_MENU_EXPLAIN_NO_STATUS = "正常";

    /// <summary>
    /// Eight bracketed single-kanji type labels at indices 0 to 7, in the order attack, defence,
    /// body, magic, curse, recovery, strike and the last kind.
    /// </summary>
    public static readonly string[] UNIT_TYPE_NAMES = new string[8] { "[攻]", "[防]", "[体]", "[魔]", "[呪]", "[回]", "[打]", "[検]" };

    /// <summary>
    /// Ten resource paths without file extensions. The first eight end in ATK, DEF, HP, MGC, CRS,
    /// RCV, BLW and BAL under LeaderSkill_, following the same order of kinds as UNIT_TYPE_NAMES.
    /// Indices 8 and 9 point to overkill-bonus sprites and have no matching entry in the
    /// eight-element name array.
    /// </summary>
    public static readonly string[] UNIT_TYPE_ICON_NAMES = new string[10] { "Sprite/Battle/Player/LeaderSkill_ATK", "Sprite/Battle/Player/LeaderSkill_DEF", "Sprite/Battle/Player/LeaderSkill_HP", "Sprite/Battle/Player/LeaderSkill_MGC", "Sprite/Battle/Player/LeaderSkill_CRS", "Sprite/Battle/Player/LeaderSkill_RCV", "Sprite/Battle/Player/LeaderSkill_BLW", "Sprite/Battle/Player/LeaderSkill_BAL", "Sprite/Battle/Player/overkillbonus_ATK", "Sprite/Battle/Player/overkillbonus_DEF" };

    /// <summary>
    /// Each DIALOG_CAUTION_*_CONTAINS string starts with {0} followed by "には", so its single
    /// argument names the selection being warned about. For example,
    /// string.Format(DIALOG_CAUTION_RARE_CONTAINS, "素材") gives "素材には★5以上が含まれています。" (the materials
    /// include a ★5 or higher).
    /// </summary>
    public static readonly string DIALOG_CAUTION_RARE_CONTAINS = "{0}には★5以上が含まれています。";

    public static readonly string DIALOG_CAUTION_SELL_CONTAINS = "{0}には、他のユニットがセットされているユニットも含まれています。";

    public static readonly string DIALOG_CAUTION_EVOLUTION_CONTAINS = "{0}には、合成により強くなったユニットが含まれています。";

    public static readonly string DIALOG_CAUTION_AWAKEN_CONTAINS = "{0}には、覚醒済みのユニットが含まれています。";

    public static readonly string DIALOG_CAUTION_COMPOSITION_CONTAINS = "{0}には、想いの強さが増えているユニットが含まれています。";

    /// <summary>
    /// DIALOG_CAUTION_SKILL_UP_CONTAINS and DIALOG_CAUTION_INVALID_SKILL_UP_CONTAINS hold identical
    /// text, so choosing between them changes nothing on screen until one is edited.
    /// </summary>
    public static readonly string DIALOG_CAUTION_SKILL_UP_CONTAINS = "{0}には、スキルレベルが増えるユニットが含まれています。";

    public static readonly string DIALOG_CAUTION_INVALID_SKILL_UP_CONTAINS = "{0}には、スキルレベルが増えるユニットが含まれています。";

    public static readonly string DIALOG_CAUTION_SUB_ATTR_CONTAINS = "{0}には、サブ属性があるユニットが含まれています。";

    public static readonly string DIALOG_CAUTION_SOUL_CONTAINS = "{0}には、ソウルがセットされているユニットが含まれています。";

    /// <summary>
    /// The full-width brackets around "open, increase" are literal text; they contain no
    /// placeholder, so {0} at the start is still the only argument.
    /// </summary>
    public static readonly string DIALOG_CAUTION_SOUL_SLOT_OPEN_CONTAINS = "{0}には、ソウルスロットが【開く、増える】ユニットが含まれています。";

    /// <summary>
    /// Title, body, confirm label and back label for one prompt: a slot is empty, proceed with
    /// synthesis anyway? DIALOG_NO_EMPTY_SLOT holds the same word as BACK.
    /// </summary>
    public static readonly string DIALOG_TITLE_EMPTY_SLOT = "空きの枠があります。";

    public static readonly string DIALOG_EXPLAIN_EMPTY_SLOT = "このまま合成しますか？";

    public static readonly string DIALOG_YES_EMPTY_SLOT = "合成する";

    public static readonly string DIALOG_NO_EMPTY_SLOT = "戻る";

    /// <summary>
    /// Category headings for unit filtering (ability, attribute, rarity and value), followed by the
    /// filter navigation and empty-result texts.
    /// </summary>
    public static readonly string ABILITY = "特性系";

    public static readonly string ATTRIBUTE = "属性系";

    public static readonly string RARITY = "レアリティ／価値";

    public static readonly string FILTER_TO_TOPPAGE = "絞り込み条件変更";

    public static readonly string FILTER_ABI_EXPLAIN = "持つ特性すべてに";

    public static readonly string FILTER_ABI_NOLIST = "該当する特性はありません。";

    /// <summary>
    /// The CHALLENGE_RULE_*_OK and _NG strings come in pairs that differ only in the final OK or
    /// NG. They say whether defensive skills may trigger on unit attacks, on dodges, or on chains
    /// during all-target attacks.
    /// </summary>
    public static readonly string CHALLENGE_RULE_CRITICAL_OK = "ユニットの攻撃で防御系スキル発動OK！";

    public static readonly string CHALLENGE_RULE_CRITICAL_NG = "ユニットの攻撃で防御系スキル発動NG！";

    public static readonly string CHALLENGE_RULE_DODGE_OK = "回避行動よる防御系スキル発動OK！";

    public static readonly string CHALLENGE_RULE_DODGE_NG = "回避行動よる防御系スキル発動NG！";

    public static readonly string CHALLENGE_RULE_4ATK_OK = "全体攻撃時にチェイン発動OK！";

    public static readonly string CHALLENGE_RULE_4ATK_NG = "全体攻撃時にチェイン発動NG！";

    /// <summary>
    /// Plain labels for the two boost kinds shown with challenge rules.
    /// </summary>
    public static readonly string CHALLENGE_RULE_SKILL_BOOST = "スキルブースト";

    public static readonly string CHALLENGE_RULE_AWAKE_BOOST = "覚醒ブースト";

    /// <summary>
    /// {0} is a rarity threshold and {1} the extra effect text: (5, "2倍") gives "注目★5以上が、さらに2倍".
    /// </summary>
    public static readonly string GACHA_HYPER_UP_FORMAT = "注目★{0}以上が、さらに{1}";

    /// <summary>
    /// Each fixed-value gacha string ends in "が" right before {0}, so the value reads as the
    /// subject's new setting: (3) gives "出現★レベルが3".
    /// </summary>
    public static readonly string GACHA_LEVEL_FIX_FORMAT = "出現★レベルが{0}";

    public static readonly string GACHA_SKILL_LEVEL_FIX_FORMAT = "スキルレベルが{0}";

    public static readonly string GACHA_BADGE_FIX_FORMAT = "ブーストレベルが{0}";

    /// <summary>
    /// The separator is a wave dash, not an ASCII tilde: (5) gives "1〜5", a range starting at one.
    /// </summary>
    public static readonly string GACHA_BADGE_UP_FORMAT = "1〜{0}";

    /// <summary>
    /// POW and MULTIPLE are verb phrases that follow a value: "to the power of" and "multiply by".
    /// </summary>
    public static readonly string POW = "に乗数";

    public static readonly string MULTIPLE = "を掛ける";

    /// <summary>
    /// E_DOT is the Japanese middle dot used as a list separator; D_DOT is the Japanese full stop.
    /// </summary>
    public static readonly string E_DOT = "・";

    public static readonly string D_DOT = "。";

    public static readonly string GAME_ZANTURN = "残りターン";

    /// <summary>
    /// {0} is the combo count and {1} the attack percentage. (10, 25) gives "10Combo以上のみ 攻撃力25%↑",
    /// with an ASCII space after のみ. The _SHADOW variants use 以下 (at most) where these use 以上のみ
    /// (only at or above).
    /// </summary>
    public static readonly string COMBO_BONUS_FORMAT = "{0}Combo以上のみ 攻撃力{1}%↑";

    public static readonly string COMBO_BONUS_SHADOW_FORMAT = "{0}Combo以下 攻撃力{1}%↑";

    /// <summary>
    /// The buff variants put arbitrary effect text in {1} instead of a percentage, so {1} may hold
    /// a whole phrase.
    /// </summary>
    public static readonly string COMBO_BONUS_BUFF_FORMAT = "{0}Combo以上のみ {1}";

    public static readonly string COMBO_BONUS_BUFF_SHADOW_FORMAT = "{0}Combo以下 {1}";

    /// <summary>
    /// {0} is a kill count, {1} a multiplier and {2} a cap: (3, 1.5, 10) gives "キル3×1.5倍↑10まで".
    /// string.Format uses the current culture, so in a culture with a comma decimal separator the
    /// 1.5 prints as "1,5".
    /// </summary>
    public static readonly string OVER_KILL_BONUS_FORMAT = "キル{0}×{1}倍↑{2}まで";

    /// <summary>
    /// The shadow overkill text drops the kill count and cap and keeps only the multiplier, so it
    /// takes one argument where the non-shadow form takes three.
    /// </summary>
    public static readonly string OVER_KILL_BONUS_SHADOW_FORMAT = "オーバーキル時ダメージ{0}倍↑";

    public static readonly string OVER_KILL_BONUS_BUFF_FORMAT = "キル{0}×{1}倍↑";

    public static readonly string OVER_KILL_BONUS_BUFF_SHADOW_FORMAT = "オーバーキル時{0}";

    /// <summary>
    /// Push-notification title and the body sent when exploration returns.
    /// </summary>
    public static readonly string PUSH_TITLE = "モンスタートリニティ";

    public static readonly string EXPLORE_PUSH_MESSAGE = "モンスターたちが強くなって帰ってきました";

    public static readonly string BETWEEN_TITLE = "リーダーレベル";

    /// <summary>
    /// Eight stat-combination names joined with "&amp;". Indices 0 to 6 match
    /// FRIEND_BUFF_SHADOW_NAMES exactly; only index 7 differs. The "\n" inside index 7 forces a
    /// line break when the label is shown.
    /// </summary>
    public static readonly string[] FRIEND_BUFF_NAMES = new string[8] { "攻撃力", "防御力", "HP", "攻撃力&HP", "攻撃力&防御力", "防御力&HP", "攻撃力&防御力&HP&攻撃力", "HP&ブースト中の相方と\n同期して成長" };

    /// <summary>
    /// Shadow counterpart of FRIEND_BUFF_NAMES, with the same length, so any index valid in one is
    /// valid in the other.
    /// </summary>
    public static readonly string[] FRIEND_BUFF_SHADOW_NAMES = new string[8] { "攻撃力", "防御力", "HP", "攻撃力&HP", "攻撃力&防御力", "防御力&HP", "攻撃力&防御力&HP&攻撃力", "ブースト\nしていると" };

    /// <summary>
    /// Asks the player not to operate the device while communicating.
    /// </summary>
    public static readonly string INSTRUCTION_TEXT = "通信中に端末操作はお控えください";

    public static readonly string EXCEPTION_TITLE = "メッセージ";

    /// <summary>
    /// Asks the player to wait a while and retry.
    /// </summary>
    public static readonly string DISTRIBUTION_ACCESS_EXCEPTION = "少し時間を置いて再度お試し下さい。";

    /// <summary>
    /// Title and body for an error about an AssetBundle-based extension not matching.
    /// </summary>
    public static readonly string EXCEPTION_ASSETBUNDLE_TITLE = "AssetBundle拡張エラー";

    public static readonly string EXCEPTION_ASSETBUNDLE_MESSAGE = "AssetBundleを使用した拡張方法が、相違しています。";

    public static readonly string REBOOT_URL_MESSAGE = "アプリケーションを再起動後、表示されているURLにアクセスしてください。";

    /// <summary>
    /// Title and body for the storage-full error; the body asks the player to free space on the
    /// device.
    /// </summary>
    public static readonly string EXCEPTION_DISK_FULL_TITLE = "容量不足";

    public static readonly string EXCEPTION_DISK_FULL_MESSAGE = "容量が足りません。端末の容量を確保してください。";

    /// <summary>
    /// The RECOVERY_DATA_* strings form one flow: a title, a question offering data recovery after
    /// a failed download, then a success or failure message. Each body uses "\n" to break lines.
    /// </summary>
    public static readonly string RECOVERY_DATA_CONFIRM_TITLE = "ゲームデータの復旧";

    public static readonly string RECOVERY_DATA_CONFIRM_MESSAGE = "データのダウンロード中に問題が発生しました。\nデータ通信状況が良好な場所で、アプリケーションの再起動をお願いします。\nそれでも解決しない場合、データを復旧させますか？";

    public static readonly string RECOVERY_DATA_RESULT_SUCCESS = "ゲームデータの復旧に成功しました。\nデータ通信状況が良好な場所で、アプリケーションの再起動をお願いします。";

    public static readonly string RECOVERY_DATA_RESULT_FAILED = "ゲームデータの復旧に失敗しました。\nデータ通信状況が良好な場所、端末の容量、空き時間などを確認し、\n再度復旧手順をお願いします。";

    /// <summary>
    /// RESUME_*_MESSAGE has one question per mode, each asking whether to stop the running
    /// challenge. RESUME_CONFIRM_MESSAGE, RESUME_YES and RESUME_NO are the shared follow-up and its
    /// two buttons.
    /// </summary>
    public static readonly string RESUME_TITLE = "続きから始める";

    public static readonly string RESUME_DUNGEON_MESSAGE = "初めてのダンジョンチャレンジ中です。ダンジョンチャレンジを中止しますか？";

    public static readonly string RESUME_BATTLE_MESSAGE = "初めてのブトルチャレンジ中です。ブトルチャレンジを中止しますか？";

    public static readonly string RESUME_GVM_MESSAGE = "巨大ボスモンスターチャレンジ中です。巨大ボスモンスターチャレンジを中止しますか？";

    /// <summary>
    /// Contains the literal marker （フィールド名） instead of a {n} placeholder, so string.Format returns
    /// it unchanged; only a plain text replacement swaps in a field name.
    /// </summary>
    public static readonly string RESUME_COOP1x1_MESSAGE = "1:V.S.ボス:（フィールド名）チャレンジ中です。1:V.S.ボスチャレンジを中止しますか？";

    public static readonly string RESUME_COOP_FORTRESS_MESSAGE = "援：討伐決戦チャレンジ中です。決戦1対nチャレンジを中止しますか？";

    /// <summary>
    /// Warns that stopping may revive units or change turns, then asks whether to continue; the \n
    /// breaks set its four display lines.
    /// </summary>
    public static readonly string RESUME_CONFIRM_MESSAGE = "中止することで、ユニットの復活、\nターンの変化など、ゲーム進行が\n変化する場合があります。\nこのまま続けますか？";

    public static readonly string RESUME_YES = "続けて進行する";

    public static readonly string RESUME_NO = "中止する";

    /// <summary>
    /// Says the save data is damaged and points the player to in-game reporting.
    /// </summary>
    public static readonly string SAVE_FILE_DAMAGE_MESSAGE = "ゲームデータが破損しました。恐れ入りますが、\nゲーム内報告からお問い合わせください...";

    /// <summary>
    /// ASSET_ERROR_01 to _03 cover a load error, a load timeout and a failed game-info update. The
    /// FILE_ACCESS_ and ASSET_SERVER_ pairs below each provide a title and a body.
    /// </summary>
    public static readonly string ASSET_NULL_ERROR = "不正な通信が発生しました。";

    public static readonly string ASSET_ERROR_01 = "アセットのロード時にエラーが発生しました";

    public static readonly string ASSET_ERROR_02 = "アセットのロード時にタイムアウトのエラーが発生しました";

    public static readonly string ASSET_ERROR_03 = "ゲーム情報のアップデートに失敗しました";

    public static readonly string FILE_ACCESS_ERROR_TITLE = "アセットダウンロードエラー";

    public static readonly string FILE_ACCESS_ERROR_MESSAGE = "アセットのダウンロード時にエラーが発生しました";

    public static readonly string ASSET_SERVER_ERROR_TITLE = "サーバーエラー";

    public static readonly string ASSET_SERVER_ERROR_MESSAGE = "サーバー状態が不正です。時間をおいて試してください。";

    public static readonly string MEMORY_CHEAT_TITLE = "不正利用が見つかりました。";

    public static readonly string MEMORY_CHEAT_MESSAGE = "解析ツールなどを使用して、\nゲームを試すことはお控えください。\n\nそれでもゲームを試される場合は、\n運営チームより、\nsupport@game-office.example\nお問い合わせください。";

    /// <summary>
    /// REAZON_CHEAT_GO_TO_MESSAGE takes {0} as the number of tickets used and {1} as the number of
    /// battles: (3, 3) gives "チケットを3枚使用して3戦を挑みます。" followed by a line asking for confirmation.
    /// </summary>
    public static readonly string REAZON_CHEAT_GO_TO_TITLE = "チケットを使用します";

    public static readonly string REAZON_CHEAT_GO_TO_MESSAGE = "チケットを{0}枚使用して{1}戦を挑みます。\nよろしいですか？";

    /// <summary>
    /// The GVM_ and BATTLE_ term-over pairs hold identical title and body text in separate fields,
    /// so either mode's wording can change alone.
    /// </summary>
    public static readonly string GVM_TERM_OVER_TITLE = "挑戦期間が終了しました。";

    public static readonly string GVM_TERM_OVER_MESSAGE = "ゲームを再起動し、新しい期間で再度挑戦して下さい。";

    public static readonly string BATTLE_TERM_OVER_TITLE = "挑戦期間が終了しました。";

    public static readonly string BATTLE_TERM_OVER_MESSAGE = "ゲームを再起動し、新しい期間で再度挑戦して下さい。";

    /// <summary>
    /// Says the game data is invalid and asks for a restart.
    /// </summary>
    public static readonly string GAME_DATA_NOTHING_MESSAGE = "不正なゲーム情報があります。ゲームを再起動してください。";

    public static readonly string CHEAT_USER_ERROR_MESSAGE = "現在はゲームの進行に関わる機能をご利用できません。";

    /// <summary>
    /// Notice about gacha images not showing; its body lists workarounds as "・" bullet lines
    /// separated by \n.
    /// </summary>
    public static readonly string KPS_COL01_GO_TITLE = "ガチャ画像表示のお知らせ";

    public static readonly string KPS_COL01_GO_MESSAGE = "現在ガチャ対象モンスター画像が表示されない\n状態になっております。その他モンスターの\n画像は、以下のボタン操作で見ることが\nできます。\n\n・一番下にある「お問い合わせ」ボタンの上部 3回タップ\n\n・または、念の為、ダウンロードしてプレイされることを\n推奨いたします。";

    public static readonly string LOGIN_LIMIT_BONUS = "ログインボーナス";

    /// <summary>
    /// GAMEOVER_DIALOG1_* texts: _1_1 and _1_2 differ only in dungeon versus battle and add a note
    /// about the experience and flags earned so far. _1_3 and _1_4 are the same questions without
    /// that note.
    /// </summary>
    public static readonly string GAMEOVER_DIALOG1_TITLE = "初めてのダンジョンチャレンジ";

    public static readonly string GAMEOVER_DIALOG1_2_TITLE = "初めてのバトルチャレンジ";

    public static readonly string GAMEOVER_DIALOG1_1_MESSAGE = "初めてのダンジョンチャレンジを\n終了しますか？\n※チャレンジを終了すると、今まで倒した敵の数に応じた\n経験値とミッションフラッグを獲得できます。";

    public static readonly string GAMEOVER_DIALOG1_2_MESSAGE = "初めてのバトルチャレンジを\n終了しますか？\n※チャレンジを終了すると、今まで倒した敵の数に応じた\n経験値とミッションフラッグを獲得できます。";

    public static readonly string GAMEOVER_DIALOG1_3_MESSAGE = "初めてのダンジョンチャレンジを\n終了しますか？";

    public static readonly string GAMEOVER_DIALOG1_4_MESSAGE = "初めてのバトルチャレンジを\n終了しますか？";

    /// <summary>
    /// Title and body congratulating the first dungeon clear and the reward received.
    /// </summary>
    public static readonly string GAMEOVER_DIALOG2_TITLE = "ダンジョン初回クリア報酬";

    public static readonly string GAMEOVER_DIALOG2_MESSAGE = "おめでとうございます。\n初めてのダンジョンチャレンジを\n達成しました。\n達成報酬を獲得しました。";

    /// <summary>
    /// Welcome title and body; the body mentions that experience and mission flags can be earned.
    /// </summary>
    public static readonly string GAMEOVER_DIALOG3_TITLE = "ようこそ！";

    public static readonly string GAMEOVER_DIALOG3_MESSAGE = "ようこそ\nゲームを理解する上での、参考にして下さい。\n※経験値とミッションフラッグを獲得できます。";

    public static readonly string CONTINUE_CONFIRM_DIALOG_TITLE = "一時中断データ";

    /// <summary>
    /// Ends with a trailing "\n" after the resume question, so an empty last line is part of the
    /// text.
    /// </summary>
    public static readonly string CONTINUE_CONFIRM_DIALOG_MESSAGE = "一時中断データが見つかりました。\n再開しますか？\n";

    public static readonly string RESULT_RANK_UP_TITLE = "リーダーレベルアップ";

    /// <summary>
    /// Each rank-up line shows an old and a new limit: (100, 105) gives "スタミナ上限：100 → 105".
    /// </summary>
    public static readonly string RESULT_RANK_UP_STAMINA_MESSAGE = "スタミナ上限：{0} → {1}";

    public static readonly string RESULT_RANK_UP_COST_MESSAGE = "デッキコスト上限：{0} → {1}";

    public static readonly string RESULT_RANK_UP_SEARCH_DECK_MESSAGE = "一緒にNPC探せるデッキ数：{0} → {1}";

    /// <summary>
    /// BREAKDUNGEON_DIALOG and GIVEUP_DIALOG_MESSAGE open with the same question but end
    /// differently: "not recorded" versus "not sent to the office".
    /// </summary>
    public static readonly string BREAKDUNGEON_DIALOG = "ダンジョンを中断しますか？\n中断したダンジョンは再入場できません。\nまた、途中経過の\n統計情報は記録されません。";

    /// <summary>
    /// Says the dungeon has ended and tells the player to move on to the reward area.
    /// </summary>
    public static readonly string BREAKDUNGEON_EXPIRED = "ダンジョンを終了しました。\n報酬エリアに進み、次のターンへと進んでください。";

    public static readonly string GIVEUP_DIALOG_TITLE = "ダンジョン中断";

    public static readonly string GIVEUP_DIALOG_MESSAGE = "ダンジョンを中断しますか？\n中断したダンジョンは再入場できません。\nまた、途中経過の\n統計情報は事務局に送信しません。";

    public static readonly string BATTLE_GIVEUP_DIALOG_MESSAGE = "ブトルチャレンジを中断しますか？\n中断したブトルチャレンジは再入場できません。\nまた、途中経過の\n統計情報は記録されません。";

    /// <summary>
    /// Both first-attack texts carry the literal marker （名前） rather than {0}, so string.Format does
    /// not fill it; a name must be put in by text replacement.
    /// </summary>
    public static readonly string FIRST_ATTACK_MESSAGE = "（名前）が付近にいることを\n察知した！";

    public static readonly string HADES_FIRST_ATTACK_MESSAGE = "（名前）が\n姿を現した！";

    /// <summary>
    /// Short operation names (register, user settings, login, data load, data save, asset update).
    /// </summary>
    public static readonly string REGISTER = "登録";

    public static readonly string SET_USER = "ユーザ設定";

    public static readonly string LOGIN = "ログイン";

    public static readonly string LOAD = "データ読込";

    public static readonly string SAVE = "データ保存";

    public static readonly string ASSET_LOAD = "アセットデータ更新";

    /// <summary>
    /// Progress texts for communication and for exploration.
    /// </summary>
    public static readonly string DATA_TRANSFERING = "通信中です";

    public static readonly string EXPLORE_DATA_TRANSFERING = "探索中です";

    /// <summary>
    /// YES through CLOSE are button and action labels. Several repeat words used elsewhere, such as
    /// BACK matching DIALOG_NO_EMPTY_SLOT, yet each stays a separate field.
    /// </summary>
    public static readonly string YES = "はい";

    public static readonly string NO = "いいえ";

    public static readonly string BACK = "戻る";

    public static readonly string OK = "OK";

    public static readonly string CONFIRM = "確認";

    /// <summary>
    /// RETRY reads "resume" rather than "try again".
    /// </summary>
    public static readonly string RETRY = "再開する";

    public static readonly string CANCEL = "キャンセル";

    /// <summary>
    /// Label for ending without completing, distinct from the plain CANCEL label.
    /// </summary>
    public static readonly string CANCELLATION = "完了せずに終了";

    public static readonly string NEXT = "次へ";

    public static readonly string INPUT = "入力";

    public static readonly string CHANGE = "変更";

    public static readonly string ARE_YOU_SURE = "よろしいですか？";

    public static readonly string COPY = "コピー";

    public static readonly string BUY_OK = "買えます";

    public static readonly string SEARCH = "探す";

    public static readonly string DECISION = "決定";

    public static readonly string CLEAR = "クリア";

    public static readonly string LATER = "後にする";

    public static readonly string APPLY = "申請";

    public static readonly string JOIN = "申請する";

    public static readonly string RECOVER = "回復";

    public static readonly string OPEN = "開く";

    public static readonly string CONTINUE = "続ける";

    public static readonly string RECEIVE = "受け取る";

    public static readonly string UNIT_EDIT = "ユニット編成";

    /// <summary>
    /// NORMAL and ALTER are a pair: "no selection" and "revert to with selection".
    /// </summary>
    public static readonly string NORMAL = "選択なし";

    public static readonly string ALTER = "選択ありに戻す";

    public static readonly string SUCCESS_ACTION = "育成成功";

    /// <summary>
    /// AGREE, DISSEND and ACCESS are accept, reject and recruit labels.
    /// </summary>
    public static readonly string AGREE = "承諾";

    public static readonly string DISSEND = "却下";

    public static readonly string ACCESS = "勧誘";

    public static readonly string CLOSE = "閉じる";

    /// <summary>
    /// NUMBER_EMPTY asks for input. NUMBER_MAX begins with 以下 ("or below"), so the limit goes in
    /// front of it: "99" joined before it gives "99以下の数字で入力して下さい".
    /// </summary>
    public static readonly string NUMBER_EMPTY = "入力して下さい";

    public static readonly string NUMBER_MAX = "以下の数字で入力して下さい";

    /// <summary>
    /// _01 shows one count and _02 shows a count times hits per target: (2, 3) gives "2×3ヒット/１体".
    /// The _BUFF forms drop the wording and add a leading plus, so (2, 3) gives "+2×3".
    /// </summary>
    public static readonly string ATK_CNT_FORMAT01 = "{0}";

    public static readonly string ATK_CNT_FORMAT02 = "{0}×{1}ヒット/１体";

    public static readonly string ATK_CNT_FORMAT01_BUFF = "+{0}";

    public static readonly string ATK_CNT_FORMAT02_BUFF = "+{0}×{1}";

    /// <summary>
    /// TIME_REMAIN carries "%s", which string.Format does not treat as a placeholder: formatting it
    /// with "5分" still returns "あと%s". TIME_REMAIN_FORMAT uses {0}, so the same call returns "あと5分"
    /// (5 minutes left).
    /// </summary>
    public static readonly string TIME_REMAIN = "あと%s";

    public static readonly string TIME_REMAIN_FORMAT = "あと{0}";

    /// <summary>
    /// Date and duration suffixes appended after a number. The TIME_BETWEEN_* fields repeat the
    /// day, hour, minute and second text in their own fields.
    /// </summary>
    public static readonly string TIME_YEAR = "年";

    public static readonly string TIME_MONTH = "月";

    public static readonly string TIME_DAY = "日";

    public static readonly string TIME_HOUR = "時間";

    public static readonly string TIME_MINUTE = "分";

    public static readonly string TIME_SEC = "秒";

    public static readonly string TIME_BETWEEN_DAY = "日";

    public static readonly string TIME_BETWEEN_HOUR = "時間";

    public static readonly string TIME_BETWEEN_MINUTE = "分";

    public static readonly string TIME_BETWEEN_SECOND = "秒";

    /// <summary>
    /// TIME_NOW means "just now" and TIME_AGO is the "ago" suffix. The TIME_WITHIN_* strings read
    /// "within a day", "within an hour", "within a minute" and "within a second".
    /// </summary>
    public static readonly string TIME_NOW = "ただいま";

    public static readonly string TIME_AGO = "前";

    public static readonly string TIME_WITHIN_DAY = "一日以内";

    public static readonly string TIME_WITHIN_HOUR = "一時間以内";

    public static readonly string TIME_WITHIN_MINUTE = "一分以内";

    public static readonly string TIME_WITHIN_SECOND = "一秒以内";

    /// <summary>
    /// States that the item cannot be selected or cannot be challenged in its current state.
    /// </summary>
    public static readonly string DUNGEON_TECH_DISABLE = "選択不可能な状態です";

    public static readonly string DUNGEON_CHALLENGE_DISABLE = "挑戦不可能な状態です";

    /// <summary>
    /// General error title, followed by specific error bodies.
    /// </summary>
    public static readonly string ERROR_TITLE = "エラー";

    public static readonly string ERROR_MONSTER_BOX_LIMIT = "モンスターボックスがいっぱいです。";

    /// <summary>
    /// Both lack-of texts take the resource name in {0}: string.Format(ERROR_LACK_OF_POINT,
    /// POINT_NAME) gives "ユニットポイントが足りません。". The _MSTONE form has no closing full stop.
    /// </summary>
    public static readonly string ERROR_LACK_OF_MSTONE = "{0}が足りません";

    public static readonly string ERROR_LACK_OF_POINT = "{0}が足りません。";

    public static readonly string ERROR_INVALID_USER_ID = "ユーザIDが不正です。";

    /// <summary>
    /// Fixed errors for running out of or hitting the limit of the recovery item and money, and for
    /// too little stamina.
    /// </summary>
    public static readonly string ERROR_LACK_OF_DRUG = "回復薬が足りません。";

    public static readonly string ERROR_DRUG_LIMIT = "回復薬の上限に達しています。";

    public static readonly string ERROR_COIN_LIMIT = "お金の上限に達しています。";

    public static readonly string ERROR_LACK_OF_STAMINA = "スタミナが足りません。";

    /// <summary>
    /// Fatal error body that asks for an app restart; the \n splits it into two lines.
    /// </summary>
    public static readonly string ERROR_FATAL_ERROR = "予期せぬエラーが発生しました。\nアプリケーションを再起動してください。";

    public static readonly string ERROR_EXPLORE_ALREADY_DONE = "もう探索には出発しております。";

    /// <summary>
    /// Purchase-limit, mail-gacha and purchase-check errors; the _CAPTION field is the short title
    /// for the long _CHECK body.
    /// </summary>
    public static readonly string ERROR_PURCHASE_LIMIT_OVER = "購入限度に達しました。";

    public static readonly string ERROR_MAIL_GACHA_ALREADY_RECIEVED = "ガチャガイドの取得条件を満たしていません。";

    public static readonly string ERROR_PURCHASE_INVALID_CHECK = "購入処理エラー。期限が切れたか、序盤に課金された可能性があるため、アプリケーションを再起動後、サポートにお問い合わせ下さい。";

    public static readonly string ERROR_PURCHASE_INVALID_CHECK_CAPTION = "購入処理エラー";

    /// <summary>
    /// Text shown while communicating, then the connection error title and the two retry prompts.
    /// </summary>
    public static readonly string COMMUNICATING = "通信中...";

    public static readonly string ERROR_COMMUNICATION_TITLE = "接続エラー";

    public static readonly string COMMUNICATION_RETRY = "通信を再試行しますか？";

    public static readonly string COMMUNICATION_GO_RETRY = "一時停止中の場合は、ゲーム内からチャレンジを再試行して下さい。";

    /// <summary>
    /// Maintenance body. The _GOTO_TITLE variant adds a line saying the game returns to the title
    /// screen.
    /// </summary>
    public static readonly string MAINTENANCE_MESSAGE = "ただいまメンテナンス中です。しばらくしてから再度お試しください。";

    public static readonly string MAINTENANCE_MESSAGE_GOTO_TITLE = "ただいまメンテナンス中です。\nタイトル画面に戻ります。";

    /// <summary>
    /// Says a newer version is available from the store; CLIENTVERSIONUP_OK is its button.
    /// </summary>
    public static readonly string CLIENTVERSIONUP_MESSAGE = "最新バージョンが公開されています。ストアからダウンロードしてください。";

    public static readonly string CLIENTVERSIONUP_OK = "OK";

    /// <summary>
    /// Says the user data changed and the game will restart.
    /// </summary>
    public static readonly string RELOAD_DATA_MESSAGE = "ユーザーデータが変更されました。再起動します。";

    /// <summary>
    /// Contains a literal "%s", which string.Format passes through unchanged; any substitution
    /// there must be done by text replacement.
    /// </summary>
    public static readonly string BP_FEVER_START = "ボーナスプランフィーバー開始！(1.5倍) %s ボーナス Extra！";

    public static readonly string RETURN_TITLE_MESSAGE = "タイトルに戻ります。";

    /// <summary>
    /// LIMIT_FREEZE_* and FREEZE_* are two maintenance-block dialogs with the same title text and
    /// different bodies.
    /// </summary>
    public static readonly string LIMIT_FREEZE_TITLE = "サーバーメンテナンス";

    public static readonly string LIMIT_FREEZE_MESSAGE = "ただいま予期せぬエラーが発生しているため、一時的にログインができません。\n\n具体的な開始時間に付きましては、ゲームメモページのお知らせをご確認ください。";

    public static readonly string FREEZE_TITLE = "サーバーメンテナンス";

    public static readonly string FREEZE_MESSAGE = "ただいまメンテナンス中です。\nしばらく時間をおいてから  ユーザー情報をロードしますを押して下い。";

    /// <summary>
    /// Title and the two ending reasons for the practice challenge: time ran out, or conditions
    /// were not met.
    /// </summary>
    public static readonly string FAILED_DUNGEON_TITLE = "演習チャレンジ終了";

    public static readonly string FAILED_DUNGEON_EXPIRED_MESSAGE = "制限時間切れのため終了しました。";

    public static readonly string FAILED_DUNGEON_CONDITION_MESSAGE = "条件を満たさなかったため、演習チャレンジが終了しました。";

    /// <summary>
    /// Says breaking off does not use AP.
    /// </summary>
    public static readonly string FAILED_BREAK_DUNGEON_MESSAGE = "中断にはAPを使用しません。";

    /// <summary>
    /// Title and body for failing to get the connection endpoint information.
    /// </summary>
    public static readonly string ERROR_ACCESS_URI_TITLE = "接続先情報の取得に失敗しました。";

    public static readonly string ERROR_ACCESS_URI_OS_MESSAGE = "アプリケーションを再起動後、もう一度、ご利用ください。";

    public static readonly string TURN = "ターン";

    /// <summary>
    /// Sort-key labels for unit lists, followed by the ascending and descending order labels.
    /// </summary>
    public static readonly string SORT_UID = "召喚時間";

    public static readonly string SORT_ATTR = "属性";

    public static readonly string SORT_ATK = "攻撃力";

    public static readonly string SORT_HP = "HP";

    public static readonly string SORT_COS = "コスト";

    public static readonly string SORT_LV = "Lv";

    public static readonly string SORT_RAR = "★";

    public static readonly string SORT_FAV = "注目";

    public static readonly string SORT_BADGE = "ブースト";

    public static readonly string SORT_TYPE = "種族";

    public static readonly string SORT_SKILL = "スキル";

    public static readonly string SORT_CRYSTAL = "クリスタル";

    public static readonly string SORT_SEQ = "登録";

    public static readonly string SORT_NONE = "なし";

    public static readonly string SORT_CUSTOM = "カスタム";

    public static readonly string SORT_ORDER_UP = "昇順";

    public static readonly string SORT_ORDER_DOWN = "降順";

    /// <summary>
    /// The DIALOG_LACK_OF_MSTONE_* texts form a database-damage prompt: a title, a question
    /// offering restore from backup, and the restore button.
    /// </summary>
    public static readonly string DIALOG_LACK_OF_MSTONE_TITLE = "データベース破損";

    public static readonly string DIALOG_LACK_OF_MSTONE_EXPLAIN = "バックアップデータで復旧しますか？";

    public static readonly string DIALOG_LACK_OF_MSTONE_YES = "復旧する";

    /// <summary>
    /// Purchase confirmation dialogs: done, error, cancelled, bonus received, and checks for
    /// incomplete purchases and the product list.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_DONE_TITLE = "購入確認";

    public static readonly string DIALOG_PURCHASE_DONE_EXPLAIN = "購入しました。";

    public static readonly string DIALOG_PURCHASE_ERROR_TITLE = "購入確認";

    public static readonly string DIALOG_PURCHASE_ERROR_EXPLAIN = "購入エラーが発生しました。";

    public static readonly string DIALOG_PURCHASE_CANCELED = "購入処理が\nキャンセルされました。";

    public static readonly string DIALOG_PURCHASE_BONUS_RECEIVED = "購入済みのためボーナスを受け取りました。";

    public static readonly string DIALOG_PURCHASE_CHECK_INCOMPLETE = "未購入のアイテムがあります。";

    public static readonly string DIALOG_PURCHASE_CHECK_INCOMPLETE_FAILED = "未処理のアイテムを確認出来なかったため、決済を開始することができません。";

    public static readonly string DIALOG_PURCHASE_CHECK_RECEIPT = "最終購入情報を確認しています。";

    public static readonly string DIALOG_PURCHASE_GET_LIST = "購入商品情報を取得しています。";

    public static readonly string DIALOG_PURCHASE_GET_LIST_FAILED = "購入商品情報の取得に失敗しました。再度購入をしたい場合は、アプリの再起動をお願いいたします。";

    /// <summary>
    /// Tells the player the item cannot be processed and to contact support.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_NO_ITEMS = "指定の情報は解除済み、または権利放棄しているため加工できません。サポートへ連絡してください。";

    public static readonly string DIALOG_PURCHASE_PROCESSING = "他の処理が多いため、しばらく待機して再度実行してください。";

    public static readonly string DIALOG_PURCHASE_FAILED = "不明なエラー。サポートへ連絡してください。";

    public static readonly string DIALOG_PURCHASE_HAS_INCOMPLETE_TITLE = "未処理のアイテムがあります。";

    public static readonly string DIALOG_PURCHASE_HAS_INCOMPLETE_EXPLAIN = "完了処理をしてから、購入してください。";

    public static readonly string DIALOG_PURCHASE_CANT_MAKE_PURCHASE = "購入することが出来ません。環境設定を見直してください。";

    public static readonly string DIALOG_RETRY_PURCHASE_INVALID_ID = "再試行リストに未入力の商品コードがあります。";

    /// <summary>
    /// {0} is the daily purchase limit: (3) gives "購入は1日3回までです。" (up to 3 purchases a day).
    /// </summary>
    public static readonly string DIALOG_PURCHASE_LIMIT_OVER = "購入は1日{0}回までです。";

    public static readonly string DIALOG_PURCHASE_NOT_INITIALIZED = "レシートは見られません。アプリの再起動をお願いいたします。";

    public static readonly string DIALOG_PURCHASE_LIST_EXPIRED = "再購入するアイテムはありません。";

    /// <summary>
    /// {0} is the unfinished item's name, placed after a line break that follows the "found"
    /// sentence.
    /// </summary>
    public static readonly string DIALOG_PURCHASE_COMPLETE_PURCHASE = "未処理のアイテムを見つけました。\n{0}の購入手順を完了しますか？";

    public static readonly string DIALOG_PURCHASE_COMPLETION_TITLE = "未処理のアイテムがあります。";

    public static readonly string DIALOG_PURCHASE_COMPLETION_EXPLAIN = "未処理のアイテムがあります。\nゲーム上で加工してから、支払いに戻ってください。";

    /// <summary>
    /// The market confirm title holds "\n", so the shop name and "purchase confirmation" show on
    /// separate lines.
    /// </summary>
    public static readonly string DIALOG_MARKET_CONFIRM_TITLE = "こだわりの道具屋\n購入確認";

    public static readonly string DIALOG_MARKET_CONFIRM_NOTICE_GACHA = "ガチャ開始時にガチャ対象モンスターの画像が表示されない状態（全て灰色のモンスター）まれに発生いたします。\nガチャ結果画面表示（ガチャモンスターの入手後）には機能が回復しているケースもございますので、ガチャ終了後或いはアプリの再起動後にお問合わせから「ガチャ」を選択してご報告下さいますよう、よろしくお願い申し上げます。";

    /// <summary>
    /// Consists only of "%s", which string.Format leaves as is; any text must be put in by
    /// replacement.
    /// </summary>
    public static readonly string DIALOG_MARKET_CONFIRM_NOTICE_FORMAT = "%s";

    public static readonly string DIALOG_MARKET_DONE_TITLE = "購入完了";

    public static readonly string DIALOG_MARKET_DONE_EXPLAIN = "購入を完了しました。";

    /// <summary>
    /// {0} is the currency name and {1} its held count: (STONE_NAME, 50) gives a done line, a
    /// break, then "所持している錬成石の数：50".
    /// </summary>
    public static readonly string DIALOG_MARKET_DONE_EXPLAIN_WITH_STONE = "購入を完了しました。\n所持している{0}の数：{1}";

    /// <summary>
    /// Gacha confirm dialog: title, body, lack-of-points error, the count suffix, held points ({0}
    /// followed by GP) and the confirm label.
    /// </summary>
    public static readonly string DIALOG_GACHA_TITLE = "モンスターガチャ確認";

    public static readonly string DIALOG_GACHA_EXPLAIN = "錬成石を使って\nガチャを行います。\n";

    public static readonly string DIALOG_LACK_OF_GACHA_POINT = "ガチャポイントが足りません。";

    public static readonly string DIALOG_GACHA_ONCE = "回";

    public static readonly string DIALOG_GACHA_OWNED_GP = "所持ポイント：{0}GP";

    public static readonly string DIALOG_GACHA_YES = "ガチャする";

    /// <summary>
    /// Title and outcomes for changing the user name.
    /// </summary>
    public static readonly string DIALOG_NAME_CHANGED_TITLE = "ユーザー名変更";

    public static readonly string DIALOG_NAME_CHANGED_DONE = "ユーザー名の変更が完了しました。";

    public static readonly string DIALOG_NAME_CHANGED_FAILED = "ユーザー名の変更に失敗しました。";

    /// <summary>
    /// The DIALOG_TRANSFER_* texts cover the device-transfer flow: issuing and confirming a
    /// transfer code, errors such as expired or already used, and the final confirmation and done
    /// messages.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_TRANS_CODE_ISSUED = "旧端末で引き継ぎコードを取得しています。";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_CONFIRM = "現在使用している引き継ぎコードがこちらです。";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_ISSUED2 = "このコードで引き継ぎますか？";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_NOT_REGISTERD = "この端末で引き継ぎコードを発行していません。または情報が消えています。";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_ALREADY_ISSUED = "この端末では、すでに引き継ぎコードを発行しています。";

    public static readonly string DIALOG_TRANSFER_ID_TITLE = "引き継ぎID確認";

    public static readonly string DIALOG_TRANSFER_ID_EXPLAIN = "下記内容で引き継ぎを行います。\n新端末を起動してください。";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_TITLE = "引き継ぎコード確認";

    public static readonly string DIALOG_TRANSFER_TRANS_CODE_EXPLAIN = "下記の引き継ぎコードを\n新端末で入力してください。";

    public static readonly string DIALOG_TRANSFER_FAILURE = "取得に失敗しました。";

    /// <summary>
    /// States a 37-day window in its text; no code here enforces that number.
    /// </summary>
    public static readonly string DIALOG_TRANSFER_EXPIRED = "37日以上間があくか、引き継ぎに成功したため、決済の復元はできない取引です。";

    public static readonly string DIALOG_TRANSFER_ALREADY_USED = "この引き継ぎコードは使用済みです。";

    public static readonly string DIALOG_TRANSFER_HASH_EXPIRED = "有効期限が切れました。";

    public static readonly string DIALOG_TRANSFER_UIID_ALREADY_REGISTERED = "すでに引き継ぎ済みです。引き継ぎ先が正しいことをご確認してください。";

    public static readonly string DIALOG_TRANSFER_CONFIRM_TITLE = "引き継ぎの確認をお願いします。";

    public static readonly string DIALOG_TRANSFER_CONFIRM = "以下のユーザーデータに対して引継ぎを実行します。\n新端末で間違いがないかご確認ください。";

    public static readonly string DIALOG_TRANSFER_CONFIRM_YES = "引き継ぎ実行";

    public static readonly string DIALOG_TRANSFER_DONE = "引き継ぎを完了しました。";

    public static readonly string DIALOG_TRANSFER_NOTICE = "新しい端末にデータを引き継ぎます。";

    /// <summary>
    /// Default texts for the information bar when there is no message, and a waiting label shown
    /// where its link would go.
    /// </summary>
    public static readonly string INFOMATION_BAR_DEFAULT_MSG = "現在このゲームで使用できるインフォメーションはありません。";

    public static readonly string INFOMATION_BAR_DEFAULT_URL = "待機中...";

    /// <summary>
    /// Each reward kind has a name, a unit and format strings. Most formats are "{0}{1}", joining a
    /// number and the unit with no space: (5, "体") gives "5体".
    /// </summary>
    public static readonly string REWARD_TYPE_MONSTER = "モンスター";

    public static readonly string REWARD_TYPE_MONSTER_NUM_UNIT = "体";

    /// <summary>
    /// Takes three arguments with nothing between them, so {0}{1}{2} with (MONSTER_NAME, 5, "体")
    /// gives "モンスター5体".
    /// </summary>
    public static readonly string REWARD_TYPE_MONSTER_NUM_FORMAT = "{0}{1}{2}";

    public static readonly string REWARD_TYPE_COIN = "お金";

    public static readonly string REWARD_TYPE_COIN_NUM_UNIT = "素";

    /// <summary>
    /// The _COMMA variants carry no numeric format specifier. A thousands separator appears only if
    /// the argument already contains one: "1,200" gives "1,200素" and the integer 1200 gives
    /// "1200素".
    /// </summary>
    public static readonly string REWARD_TYPE_COIN_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_COIN_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_POINT = "ユニットポイント";

    public static readonly string REWARD_TYPE_POINT_NUM_UNIT = "pt";

    public static readonly string REWARD_TYPE_POINT_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_POINT_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_BTICKET = "ボーナスチケット";

    public static readonly string REWARD_TYPE_BTICKET_NUM_UNIT = "枚";

    public static readonly string REWARD_TYPE_BTICKET_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_BTICKET_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_BSTONE = "錬成石";

    public static readonly string REWARD_TYPE_BSTONE_TICKET = "ガチャチケット";

    /// <summary>
    /// Places a count and the 個 suffix after {1}; (REWARD_TYPE_BSTONE_TICKET, 2) gives "ガチャチケット2個".
    /// </summary>
    public static readonly string REWARD_TYPE_BSTONE_TICKET_NUM_FORMAT = "{0}{1}個";

    public static readonly string REWARD_TYPE_STONE = "錬成石";

    public static readonly string REWARD_TYPE_STONE_NUM_UNIT = "個";

    public static readonly string REWARD_TYPE_STONE_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_STONE_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_AP_DRUG = "ミラクルエーテル";

    public static readonly string REWARD_TYPE_AP_DRUG_NUM_UNIT = "個";

    public static readonly string REWARD_TYPE_AP_DRUG_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_AP_DRUG_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_STA_DRUG = "ミラクルエリクサー";

    public static readonly string REWARD_TYPE_STA_DRUG_NUM_UNIT = "個";

    public static readonly string REWARD_TYPE_STA_DRUG_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_STA_DRUG_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_BP = "ボーナスポイント";

    public static readonly string REWARD_TYPE_BP_NUM_UNIT = "pt";

    /// <summary>
    /// {0} and {1} form a current/limit pair and {2} the unit: (30, 100, "pt") gives "30/100pt".
    /// </summary>
    public static readonly string REWARD_TYPE_BP_NUM_FORMAT = "{0}/{1}{2}";

    public static readonly string REWARD_TYPE_BOX_EXPANDER = "モンスターボックス増設枠";

    public static readonly string REWARD_TYPE_BOX_EXPANDER_NUM_UNIT = "枠";

    public static readonly string REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_BOX_EXPANDER_NUM_FORMAT_COMMA = "{0}{1}";

    public static readonly string REWARD_TYPE_GACHA = "ガチャ";

    public static readonly string REWARD_TYPE_GACHA_NUM_UNIT = "個";

    /// <summary>
    /// Formats only {0}; the unit field beside it is not part of this format.
    /// </summary>
    public static readonly string REWARD_TYPE_GACHA_NUM_FORMAT = "{0}";

    public static readonly string REWARD_TYPE_PREMIUM_GACHA = "プレミアムガチャ";

    public static readonly string REWARD_TYPE_CRYSTAL = "クリスタル";

    public static readonly string REWARD_TYPE_CRYSTAL_NUM_UNIT = "サ";

    public static readonly string REWARD_TYPE_CRYSTAL_NUM_FORMAT = "{0}{1}";

    public static readonly string REWARD_TYPE_CRYSTAL_NUM_FORMAT_COMMA = "{0}{1}.0";

    /// <summary>
    /// Label for dungeon rewards and the "obtained" suffix.
    /// </summary>
    public static readonly string REWARD_TYPE_DUNGEON = "ダンジョン";

    public static readonly string REWARD_TYPE_DUNGEON_GET = "獲得";

    /// <summary>
    /// Current and maximum AP: (2, 5) gives "2/5".
    /// </summary>
    public static readonly string AP_NUM_FORMAT = "{0}/{1}";

    public static readonly string FLOOR_APPEARANCE_UNIT = "FP";

    /// <summary>
    /// The TECHNICAL_DUNGEON_COND_* labels start with a "・" bullet (except _INHIBIT) and end with a
    /// colon so the condition value follows. _RARITY1 and _RARITY2 differ only in using a
    /// full-width versus an ASCII colon.
    /// </summary>
    public static readonly string TECHNICAL_DUNGEON_COND_ONLY = "・攻撃属性固定:";

    public static readonly string TECHNICAL_DUNGEON_COND_INC_ONLY = "・攻撃属性固定(不利属性無し):";

    public static readonly string TECHNICAL_DUNGEON_COND_INHIBIT = "攻撃属性禁止:";

    public static readonly string TECHNICAL_DUNGEON_COND_RARITY1 = "・★{0}以上：";

    public static readonly string TECHNICAL_DUNGEON_COND_RARITY2 = "・★{0}以上:";

    public static readonly string TECHNICAL_DUNGEON_COND_RARITY3 = "・";

    public static readonly string TECHNICAL_DUNGEON_COND_COST = "・デッキコスト{0}以下:";

    public static readonly string TECHNICAL_DUNGEON_COND_MON_CNT = "・モンスター数{0}体以下:";

    public static readonly string TECHNICAL_DUNGEON_COND_MON_CNT_RARITY = "・";

    public static readonly string TECHNICAL_DUNGEON_COND_MON_CNT_COST = "・デッキコスト{0}以下:";

    /// <summary>
    /// The TECHNICAL_NG_REASON_* lines start with a full-width space, so each reason is indented
    /// under TECHNICAL_NG_TITLE. _ATTR1 and _ATTR2, and _ABILITY1 and _ABILITY2, are the two halves
    /// of one sentence each.
    /// </summary>
    public static readonly string TECHNICAL_NG_TITLE = "選択不可能です:";

    public static readonly string TECHNICAL_NG_REASON_ATTR1 = "　攻撃属性[{0}]は、ダンジョン開始時に";

    public static readonly string TECHNICAL_NG_REASON_ATTR2 = "　攻撃属性で指定されたものへ変更の対応ができません。";

    /// <summary>
    /// {0} is a rarity bound: (4) gives "★4以下しか選択できません。" after the indent.
    /// </summary>
    public static readonly string TECHNICAL_NG_REASON_RARITY_LOW = "　★{0}以下しか選択できません。";

    public static readonly string TECHNICAL_NG_REASON_RARITY_HIGH = "　★{0}以上しか選択できません。";

    public static readonly string TECHNICAL_NG_REASON_COST = "　デッキコスト{0}以下しか選択できません。";

    public static readonly string TECHNICAL_NG_REASON_TYPE1 = "　モンスター数{0}体以下しか選択できません。";

    public static readonly string TECHNICAL_NG_REASON_TYPE2 = "　{0}以外は選択できません。";

    public static readonly string TECHNICAL_NG_REASON_ABILITY1 = "　現在選択可能なモンスター数({0}体)が";

    public static readonly string TECHNICAL_NG_REASON_ABILITY2 = "　指定された数より少ないため実行できません。";

    public static readonly string TECHNICAL_NG_REASON_MON_CNT = "　モンスター数{0}体以下しか選択できません。";

    public static readonly string TECHNICAL_NG_REASON_MON_CNT_RARITY = "　{0}以外を選択しているユニットがあります。";

    public static readonly string TECHNICAL_NG_REASON_MON_CNT_COST = "　デッキコスト{0}を超えるユニットがあります。";

    public static readonly string TECHNICAL_NG_REASON_MON_CNT_TYPE = "　種族「{0}」以外を選択しているユニットがあります。";

    public static readonly string TECHNICAL_NG_REASON_MON_CNT_ABILITY = "　現在持っているモンスター数では挑戦かできません。";

    /// <summary>
    /// Confirm question for stopping practice, and the note that practice does not support the
    /// continue feature.
    /// </summary>
    public static readonly string BREAK_TECHNICAL_DUNGEON_CONFIRM = "演習を中断しますか？";

    public static readonly string TECHNICAL_DUNGEON_NO_CONTINUE = "演習は「続ける」機能には対応しておりません";

    public static readonly string NEWS_TITLE = "お知らせ";

    public static readonly string NEWS_NO_MESSAGE = "お知らせはありません。";

    /// <summary>
    /// Labels followed directly by a value: owned count and attack range.
    /// </summary>
    public static readonly string UNIT_OWNED_COUNT = "所持数：";

    public static readonly string UNIT_SKILL_RANGE = "攻撃範囲：";

    /// <summary>
    /// Composition dialog. EXPLAIN1 is the leading fragment ("materials") and EXPLAIN3 the trailing
    /// one, so a count or list goes between them.
    /// </summary>
    public static readonly string UNIT_COMPOSITION_DIALOG_TITLE = "想いの強さ合成";

    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN1 = "素材を";

    public static readonly string UNIT_COMPOSITION_DIALOG_EXPLAIN3 = "使い、想いの強さを決定します。";

    public static readonly string UNIT_COMPOSITION_DIALOG_NO_SOUL_SLOT_TO_OPEN = "これ以上開かないので止めておきます。";

    /// <summary>
    /// {0} is how many more units are needed and {1} how many slots would open: (2, 1) gives
    /// "あと2体使うと1枠開放されます。".
    /// </summary>
    public static readonly string UNIT_COMPOSITION_DIALOG_NOT_ENOUGH_SOUL_SLOT_TO_OPEN = "あと{0}体使うと{1}枠開放されます。";

    public static readonly string UNIT_COMPOSITION_DIALOG_YES = "合成する";

    /// <summary>
    /// Each bonus prefix ends mid-sentence at "想いの強さが". SEPARATOR ("と", meaning "and") joins two
    /// amounts, and SURFIX closes the sentence with "became stronger".
    /// </summary>
    public static readonly string UNIT_COMPOSITION_BONUS_SKILL_UP = "想いのランクアップボーナス！！想いの強さが";

    public static readonly string UNIT_COMPOSITION_BONUS_BIG_BONUS = "ビッグボーナス！！想いの強さが";

    public static readonly string UNIT_COMPOSITION_BONUS_SUPER_BONUS = "スーパーボーナス！！想いの強さが";

    public static readonly string UNIT_COMPOSITION_BONUS_BIG_SUPER_BONUS = "ビッグスーパーボーナス！！想いの強さが";

    public static readonly string UNIT_COMPOSITION_BONUS_SEPARATOR = "と";

    public static readonly string UNIT_COMPOSITION_BONUS_SURFIX = "強くなった！";

    /// <summary>
    /// Evolution dialog texts; the _FAVORITE_ body warns that a selected favourite is among the
    /// materials.
    /// </summary>
    public static readonly string UNIT_EVOLUTION_DIALOG_TITLE = "合成";

    public static readonly string UNIT_EVOLUTION_DIALOG_EXPLAIN = "素材を";

    public static readonly string UNIT_EVOLUTION_DIALOG_FAVORITE_EXPLAIN = "素材に選択されているモンスターが含まれています。\n合成をすすめますか？";

    public static readonly string UNIT_EVOLUTION_DIALOG_YES = "合成する";

    public static readonly string UNIT_EVOLUTION_DIALOG_PACK_YES = "ｼ、ｼﾝｶﾝﾁｮ";

    public static readonly string UNIT_EVOLUTION_DIALOG_COMPLITE = "合成";

    public static readonly string UNIT_EVOLUTION_DIALOG_PACK_RESULT = "ユニットを作り出した。";

    /// <summary>
    /// Awakening dialog texts, built like the evolution set.
    /// </summary>
    public static readonly string UNIT_AWAKEN_DIALOG_TITLE = "覚醒";

    public static readonly string UNIT_AWAKEN_DIALOG_EXPLAIN = "素材を";

    public static readonly string UNIT_AWAKEN_DIALOG_FAVORITE_EXPLAIN = "素材に選択されているモンスターが含まれています。\n覚醒をすすめますか？";

    public static readonly string UNIT_AWAKEN_DIALOG_YES = "覚醒する";

    /// <summary>
    /// Sell dialog: the title, a price label followed by the amount, the confirm button and the
    /// done message.
    /// </summary>
    public static readonly string UNIT_SELL_DIALOG_TITLE = "売却";

    public static readonly string UNIT_SELL_DIALOG_EXPLAIN = "売却金額：";

    public static readonly string UNIT_SELL_DIALOG_YES = "売る";

    public static readonly string UNIT_SELL_SUCCESS = "売却完了";

    /// <summary>
    /// Asks for confirmation when materials carry a boost type enhancement.
    /// </summary>
    public static readonly string UNIT_DIALOG_HAS_BADGE = "ブーストの種族強化がついている素材が含まれています。\n合成実行しますか？";

    /// <summary>
    /// Exploration screen prompts, the favourite-locked notice and the progress texts.
    /// </summary>
    public static readonly string EXPLORE_TITLE = "モンスター探索";

    public static readonly string EXPLORE_SELECT_MONSTER = "モンスターを選択してください";

    public static readonly string EXPLORE_RESELECT_MONSTER = "モンスターを再選択してください";

    public static readonly string EXPLORE_SELECT_TIME = "探索時間を選択してください";

    public static readonly string EXPLORE_LOCKED = "選択中のモンスターは「お気に入り」に登録されているため、探索から外れました。";

    /// <summary>
    /// Three flavour lines at indices 0 to 2 ("not yet", "exploring", "found this!"); an index of 3
    /// or more throws IndexOutOfRangeException.
    /// </summary>
    public static readonly string[] EXPLORE_FLAVOR = new string[3] { "まだ", "探索中....", "こんなものを見つけました！" };

    public static readonly string EXPLORE_EXPLORING = "探索しています...";

    public static readonly string EXPLORE_EXPLORING2 = "合成しています...";

    public static readonly string EXPLORE_EXP_BONUS = "探索ボーナス!!";

    public static readonly string EXPLORE_START = "探索開始";

    public static readonly string EXPLORE_EXP_GET = "モンスターが強くなって戻ってきました。";

    public static readonly string EXPLORE_EXP_GET_LEVEL_UP = "モンスターが強くなって戻ってきました。レベルアップ!!";

    public static readonly string EXPLORE_TIME_UNIT = "分";

    /// <summary>
    /// Stamina recovery dialog. The _WITH_NUM variant adds the held count {0} in parentheses.
    /// </summary>
    public static readonly string STAMINA_RECOVER_TITLE = "スタミナ回復確認";

    public static readonly string STAMINA_RECOVER_EXPLAIN = "所持している回復薬";

    public static readonly string STAMINA_RECOVER_SUCCESS = "スタミナが回復しました。";

    public static readonly string STAMINA_RECOVER_ERROR_FULL = "スタミナは満タンです。";

    public static readonly string STAMINA_RECOVER_ERROR_FULL_WITH_NUM = "スタミナは満タンです。（所持{0}）";

    public static readonly string PURCHASE_MSTONE_YES = "ガチャを買う";

    public static readonly string PURCHASE_ITEM_LABEL_NONLIMIT_COUNTS = "本日：{0}個同時にクリア可";

    /// <summary>
    /// Box expansion title, explanation and success text.
    /// </summary>
    public static readonly string BOX_EXTEND_TITLE = "ボックス増設枠";

    public static readonly string BOX_EXTEND_EXPLAIN = "一度に可能な最大容量を拡張します。";

    public static readonly string BOX_EXTEND_SUCCESS = "ボックス増設を行いました。";

    public static readonly string STONE_PURCHASE_SUCCESS = "錬成石の購入が完了しました。";

    /// <summary>
    /// AP recovery dialog. _ALREADY_3AP refuses when 3 or more AP remain; _OUT_OF_TERM takes an id
    /// in {0}.
    /// </summary>
    public static readonly string AP_RECOVER_TITLE = "ミラクル確認";

    public static readonly string AP_RECOVER_EXPLAIN = "現在保有しているミラクルエーテルの数：";

    public static readonly string AP_RECOVER_EXPLAIN_ALREADY_3AP = "すでに残りAPが3以上あります";

    public static readonly string AP_RECOVER_SUCCESS = "APが回復しました。";

    public static readonly string AP_RECOVER_ERROR_FULL = "APは満タンです。";

    public static readonly string AP_RECOVER_ERROR_FULL_WITH_NUM = "APは満タンです。（所持{0}）";

    public static readonly string AP_RECOVER_ERROR_OUT_OF_TERM = "現在開催している討伐者VSボスの通信ID({0})では回復することはできません。ログアウト操作を行い(ページ最下部にあります)問題を解決してください。\n※ログアウト操作でセーブされることはありませんので、大丈夫です。";

    public static readonly string AP_RECOVER_ERROR_DONT_JOIN_GUILD = "ギルドに所属していない場合回復することはできません。";

    /// <summary>
    /// Names of the gacha kinds, followed by the stone-ticket confirm text.
    /// </summary>
    public static readonly string GACHA_RARE_NAME = "ワールドガチャ";

    public static readonly string GACHA_RARE11_NAME = "スペシャルクラシックガチャ";

    public static readonly string GACHA_COLLABO_NAME = "コラボガチャ";

    public static readonly string GACHA_SP_NAME = "モンストシートガチャ";

    public static readonly string GACHA_STONE_CONFIRM = "ガチャチケットを1枚使い、\nワールドガチャの前事務局と呼ばれし者の称号を手に入れよう！";

    public static readonly string GACHA_POINT_TITLE = "プレミアムガチャ";

    public static readonly string GACHA_POINT_CONFIRM = "獲得したGPを使いガチャを回すことが出来ます。";

    /// <summary>
    /// {0} is the GP amount spent, placed right after the letters GP: (300) gives "GP300使用し、".
    /// </summary>
    public static readonly string GACHA_POINT_CONFIRM2 = "GP{0}使用し、\n次回のプレミアムガチャ獲得権を手に入れよう！";

    public static readonly string GACHA_SUBMIT = "ガチャする";

    public static readonly string GACHA_MONSTER_BOX_FULL_ERROR = "回せない";

    public static readonly string GACHA_NO_MESSAGE = "メッセージはありません。";

    public static readonly string GACHA_NOT_AVAILABLE = "現在ガチャは利用できません。";

    public static readonly string GACHA_NOT_FOUND = "ガチャが見つかりませんでした。";

    /// <summary>
    /// Contains the markers %Y and %m, which string.Format does not replace, so the year and month
    /// appear as written unless replaced as text.
    /// </summary>
    public static readonly string GACHA_LINEUP_NOTICE = "※最新の排出対象ユニットを\n%Y年%m月1日を目処に記載いたします。\n\n■基本報酬確変ガチャ\n\n※状態・動画確認は「メッセージ」ボタンから確認可能";

    public static readonly string GACHA_LINEUP_NOT_FOUND = "ガチャの対象がありません";

    public static readonly string CONTINUOUS = "+連続";

    public static readonly string RARITY_STAR = "★";

    public static readonly string RANK = "Lv";

    public static readonly string RANK_UNIT = "";

    /// <summary>
    /// Puts a number, a dot and a space before an item: (3, "テキスト") gives "3. テキスト".
    /// </summary>
    public static readonly string NUMBERING_FORMAT = "{0}. {1}";

    /// <summary>
    /// Appends GP after the price: (500) gives "500GP".
    /// </summary>
    public static readonly string PRICE_FORMAT = "{0}GP";

    public static readonly string UNIT_SKILL_LEVEL = "Lv";

    /// <summary>
    /// Headings for earned, today's and remaining BP.
    /// </summary>
    public static readonly string EARNED_BP_TITLE = "獲得済みBP";

    public static readonly string TODAY_BP_TITLE = "本日の獲得BP";

    public static readonly string AVAILABLE_BP_TITLE = "BP残量";

    /// <summary>
    /// Empty-list messages for medals, missions, mail, rewards and ranking.
    /// </summary>
    public static readonly string SLATE_LIST_EMPTY = "所持しているメダルはありません。";

    public static readonly string ACHIEVE_MISSION_LIST_EMPTY = "達成済みのミッションはありません。";

    public static readonly string MISSION_LIST_EMPTY = "現在挑戦可能なミッションの数は0個です。";

    public static readonly string RECEIVED_MISSION_LIST_EMPTY = "達成済みのミッションはありません。";

    public static readonly string MAIL_LIST_EMPTY = "メッセージはありません。";

    public static readonly string REWARD_LIST_EMPTY = "報酬を獲得しました。";

    public static readonly string RANKING_LIST_EMPTY = "ランキングがありません。";

    /// <summary>
    /// Ranking notes covering the explanation, no data, totalling in progress, finalised and error.
    /// </summary>
    public static readonly string RANKING_NOTE = "「討伐決戦」の戦闘状況をギルドごとに\nランキング化し、ギルド戦の結果発表を行います。";

    public static readonly string RANKING_NOTE_NO_DATA = "ギルドランキングが存在しません";

    public static readonly string RANKING_NOTE_TOTALING = "集計中";

    public static readonly string RANKING_NOTE_FINISHED = "現在、ギルド戦のランキングが\n確定しました。ご確認下さい";

    public static readonly string RANKING_NOTE_ERROR = "集計処理でエラーが発生しました";

    public static readonly string LAST_LOGIN_TITLE = "最終ログイン";

    /// <summary>
    /// {0} is the maximum count kept; the _MAX variants say the limit has been reached and use {0}
    /// for the current count.
    /// </summary>
    public static readonly string MAIL_COUNT_CAUTION_FORMAT = "保持出来る受取前メッセージの数には上限があります。\n最大{0}件まで保持できます。古いメッセージから\n順次消失していきます。";

    public static readonly string MAIL_COUNT_CAUTION_FORMAT_MAX = "メッセージの上限に達しました。\n受け取り前のメッセージが{0}件になっているので\n次の受け取り前のメッセージはありません。";

    public static readonly string MISSION_COUNT_CAUTION_FORMAT = "保持出来る未発生ミッションの数には上限があります。\n最大{0}件まで保持できます。";

    public static readonly string MISSION_COUNT_CAUTION_FORMAT_MAX = "ミッションの上限に達しました。\n未発生ミッションが{0}件になるため\n次の未発生ミッションはありません。";

    /// <summary>
    /// Reward-condition headings with a count in parentheses; RANK2 reads "this time".
    /// </summary>
    public static readonly string REWARD_CONDITION_TITLE_BP = "ボーナスポイント（{0}回について）";

    public static readonly string REWARD_CONDITION_TITLE_RANK = "リーダーレベル（{0}回について）";

    public static readonly string REWARD_CONDITION_TITLE_RANK2 = "今回獲得";

    /// <summary>
    /// Login-bonus progress lines, each taking a day count in {0}: (5) gives "連続到達報酬：現在5日目".
    /// </summary>
    public static readonly string LOGIN_BONUS_CONTINUOUS_CURRENT = "連続到達報酬：現在{0}日目";

    public static readonly string LOGIN_BONUS_CONTINUOUS_NEXT = "連続到達報酬：次の報酬まで{0}日";

    public static readonly string LOGIN_BONUS_TOTAL_CURRENT = "到達報酬：{0}日目";

    public static readonly string LOGIN_BONUS_TOTAL_NEXT = "到達報酬：次の報酬まで{0}日";

    /// <summary>
    /// Return-login bonus: the title, days until end, days until the next reward, and the
    /// monster-get line.
    /// </summary>
    public static readonly string WELCOME_BONUS_TITLE = "お帰りログインボーナス";

    public static readonly string WELCOME_BONUS_END = "終了まで{0}日";

    public static readonly string WELCOME_BONUS_NEXT = "次の報酬まで{0}日";

    public static readonly string WELCOME_BONUS_MOSTER_GET = "モンスター獲得！";

    public static readonly string ROULETTE_RESULT_NEXT = "獲得報酬は、\n獲得報酬リストをご確認ください。";

    /// <summary>
    /// Three arguments: {0} a prefix, {1} the item name inside Japanese quote brackets and {2} the
    /// count before 個.
    /// </summary>
    public static readonly string ROULETTE_RESULT_NEXT2 = "{0}「{1}」を{2}個獲得しました。";

    public static readonly string ROULETTE_RESULT_NEXT3 = "次に進む。";

    /// <summary>
    /// Roulette errors for rewards already received and for failing to get bonus info.
    /// </summary>
    public static readonly string ROULETTE_ERR_RouletteAlreadyGotRewards = "本日のお帰りルーレット報酬は既に獲得しています！";

    public static readonly string ROULETTE_ERR_RouletteNotFoundBonusInfo = "ログインボーナス情報の取得に失敗しました";

    /// <summary>
    /// {0} is a number of minutes; BATTLE_TERM_EMPTY reads "outside the period".
    /// </summary>
    public static readonly string BATTLE_TERM_FORMAT = "{0}分間";

    public static readonly string BATTLE_TERM_EMPTY = "期間外";

    /// <summary>
    /// Ranking status, the title and the not-found messages for the player and their guild.
    /// </summary>
    public static readonly string RANKING_NOT_YET = "ランキングは準備中です";

    public static readonly string RANKING_TITLE = "討伐ランキング";

    public static readonly string RANKING_NO_DATA = "ランキングがありません。";

    public static readonly string RANKING_MYRANK_NOT_FOUND = "自分のランキングが見つかりませんでした。";

    public static readonly string RANKING_GUILD_NOT_FOUND = "自分のギルドがランキングに見つかりませんでした。";

    public static readonly string REWARD_LIST = "☆単位";

    public static readonly string RANKING_BATTLE_START_TITLE = "バトルチャレンジ";

    /// <summary>
    /// Battle start explanation and stone-bet rules, with \n line breaks.
    /// </summary>
    public static readonly string RANKING_BATTLE_START_EXPLAIN = "使用中のユニットで対戦をします。\nステージ終了後、結果に応じて約束された勝利フラッグを獲得できます。";

    public static readonly string RANKING_BATTLE_STONE_BET_RULES = "使用中のユニットに錬成石を賭けて遊ぶ事ができる。\nスキルの使用回数、クリティカルの回数、回避の回数によって報酬を希望することが出来る";

    /// <summary>
    /// {0} is the battle name and {1} the running state: it reads "{0} is currently in {1}".
    /// </summary>
    public static readonly string RANKING_BATTLE_START_EXPLAIN_FEVER_TMPL = "{0}は現在{1}中です。";

    public static readonly string RANKING_BATTLE_START_YES = "突撃";

    public static readonly string RANKING_BATTLE_REWARD_GET = "選択した報酬を獲得しました。";

    public static readonly string RANKING_BATTLE_WIN_STONE = "報酬を獲得しました。";

    /// <summary>
    /// Result texts for winning and losing staked stones; _CLOSED_STONE takes the expired count in
    /// {0}.
    /// </summary>
    public static readonly string RANKING_BATTLE_LOSE_STONE = "賭けた錬成石をすべて失いました。";

    public static readonly string RANKING_BATTLE_CLOSED_STONE = "期限切れの錬成石が{0}個あります";

    public static readonly string TICKET_SELECT_DIALOG_TITLE = "チケット使用";

    /// <summary>
    /// Ticket dialog. _BP_FEVER_EXPLAIN takes the fever name in {0}.
    /// </summary>
    public static readonly string TICKET_SELECT_DIALOG_EXPLAIN = "保有しているチケットをすべて使用し、\nチケットの使用権利が無くなるまでチャレンジを行います。";

    public static readonly string TICKET_SELECT_DIALOG_BP_FEVER_EXPLAIN = "{0}中は全種類保有枚数は使用できません。";

    public static readonly string RANKING_BATTLE_BET_TITLE = "一緒に賭ける人を募集中";

    /// <summary>
    /// Guild level prefix "Lv." with its unit field beside it.
    /// </summary>
    public static readonly string GUILD_LEVEL = "Lv.";

    public static readonly string GUILD_LEVEL_UNIT = "";

    public static readonly string GUILD_MEMBER = "メンバー";

    public static readonly string GUILD_RANKING = "ギルドランキング";

    public static readonly string GUILD_NURTURE = "ギルド育成";

    public static readonly string GUILD_MANAGE = "ギルド管理";

    public static readonly string GUILD_MEMBER_LIST_EMPTY = "該当するユーザーが存在しません。";

    public static readonly string GUILD_MEMBER_FULL = "ギルドメンバーが一杯です。";

    /// <summary>
    /// The guild creation labels end in a full-width "＝" so the chosen value follows on the same
    /// line.
    /// </summary>
    public static readonly string GUILD_CREATE_TITLE = "ギルドを作成する";

    public static readonly string GUILD_CREATE_EXPLAIN = "\n";

    public static readonly string GUILD_CREATE_SUBMIT = "作る";

    public static readonly string GUILD_CREATE_SUCCESS = "ギルドの作成が完了しました。";

    public static readonly string GUILD_CREATE_INVALID_NAME = "その名前のギルドは作成できません。";

    public static readonly string GUILD_CREATION_NAME = "ギルド名＝";

    public static readonly string GUILD_CREATION_STANCE = "ギルドスタンス＝";

    public static readonly string GUILD_CREATION_STANCE_SELECT = "ギルドスタンスを選択してください。";

    public static readonly string GUILD_CREATION_STANCE_CAUTION = "「ギルドスタンス」はギルド作成時にしか設定できません。";

    public static readonly string GUILD_CREATION_POLICY = "入会申請許可＝";

    public static readonly string GUILD_CREATION_POLICY_SELECT = "入会申請許可を選択してください。";

    public static readonly string GUILD_CHANGE_DETAIL_TITLE = "編集する";

    public static readonly string GUILD_ACCEPT_POLICY = "承認方法";

    public static readonly string GUILD_ACCEPT_POLICY_CHANGED = "承認方法を変更しました。";

    /// <summary>
    /// GUILD_ACCEPT_AUTO and _MANUAL hold the same two words as GUILD_ACCEPT_MODE_AUTO and
    /// _INDIVIDUAL further down.
    /// </summary>
    public static readonly string GUILD_ACCEPT_AUTO = "かんたん";

    public static readonly string GUILD_ACCEPT_MANUAL = "こだわり";

    public static readonly string GUILD_INVITE_TITLE = "勧誘する";

    /// <summary>
    /// Begins with さん, so it follows a user name: "ユーザー" joined before it gives "ユーザーさんを勧誘しますか？".
    /// </summary>
    public static readonly string GUILD_INVITE_EXPLAIN = "さんを勧誘しますか？";

    public static readonly string GUILD_INVITE_SUCCESS = "ギルドに勧誘しました。";

    public static readonly string GUILD_INVITE_LIST_EMPTY = "現在交友関係にあるユーザーがいません。";

    public static readonly string GUILD_JOIN = "ギルド申請";

    public static readonly string GUILD_JOIN_CANCEL_TITLE = "取り止める";

    /// <summary>
    /// _EXPLAIN starts with さんへの and _EXPLAIN2 finishes the question, so the full text is name +
    /// _EXPLAIN + request name + _EXPLAIN2.
    /// </summary>
    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN = "さんへの";

    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN2 = "申請がキャンセルされます。\nよろしいでしょうか？";

    public static readonly string GUILD_JOIN_CANCEL_EXPLAIN3 = "申請を承認しました。";

    public static readonly string GUILD_JOIN_CANCEL_YES = "取り止める";

    public static readonly string GUILD_JOIN_REQUESTED = "ギルドに参加する申請をしました。";

    public static readonly string GUILD_ALREADY_JOINED = "既に他のギルドに入っています。";

    public static readonly string GUILD_ALREADY_REQUESTED = "他のギルドに申請済みです。";

    public static readonly string GUILD_NOT_JOINNING = "ギルドに未所属です。";

    public static readonly string GUILD_JOIN_SUCCESS = "ギルドに入会しました。";

    public static readonly string GUILD_INVITATION_LIST_EMPTY = "ギルドからの招待がありません。";

    public static readonly string GUILD_HAS_GONE = "このギルドは存在していません。";

    public static readonly string GUILD_JOIN_SEARCH_TITLE = "ギルドを探す";

    public static readonly string GUILD_JOIN_SEARCH_EXPLAIN = "参加したいギルド名を入力してください。";

    public static readonly string GUILD_JOIN_TITLE = "ギルドに参加する";

    /// <summary>
    /// Begins with に, so the guild name goes directly before it; the parenthetical note is part of
    /// the same string.
    /// </summary>
    public static readonly string GUILD_JOIN_EXPLAIN = "に参加を希望しますか？（高難易度ダンジョンを攻略すると、ギルド申請が早く承認されます。）";

    public static readonly string GUILD_JOIN_MASTER_ACCEPT_FAILED = "申請はすでに「承認」または「却下」されています。";

    public static readonly string GUILD_JOIN_DIALOG_TITLE = "ギルドに申請する";

    public static readonly string GUILD_JOIN_DIALOG_EXPLAIN = "このギルドに申請しますか？";

    public static readonly string GUILD_INVITATION_JUMP_TITLE = "ギルドって、何？";

    public static readonly string GUILD_INVITATION_JUMP_EXPLAIN = "招待を見る";

    public static readonly string GUILD_MASTER_TITLE = "グランド・マスター";

    public static readonly string GUILD_MEMBER_TITLE = "メンバー";

    public static readonly string GUILD_CREATE_AT_TITLE = "ギルド発足";

    public static readonly string GUILD_ACCEPT_DIALOG_TITLE = "申請を承認する";

    /// <summary>
    /// Like the invite text, starts with さん and follows the applicant's name.
    /// </summary>
    public static readonly string GUILD_ACCEPT_DIALOG_EXPLAIN = "さんの申請を承認しますか？";

    public static readonly string GUILD_ACCEPT_DIALOG_YES = "承認";

    public static readonly string GUILD_ACCEPT_SUCCESS = "申請を承認しました。";

    public static readonly string GUILD_ACCEPT_LIMIT_OVER = "ギルドメンバー数がいっぱいのため、申請を承認できません。";

    public static readonly string GUILD_ACCEPT_FAILED = "入会申請承認エラー";

    public static readonly string GUILD_ACCEPT_LIST_EMPTY = "入会申請がありません。";

    public static readonly string GUILD_ACCEPT_MODE = "ギルド入会の申請　承認方法";

    public static readonly string GUILD_ACCEPT_MODE_AUTO = "かんたん";

    public static readonly string GUILD_ACCEPT_MODE_INDIVIDUAL = "こだわり";

    public static readonly string GUILD_AUTO_REQUEST_FAILED = "入会申請許可設定が「こだわり」のため、ギルドに参加できませんでした";

    public static readonly string GUILD_NURTURE_TITLE = "貢献ポイント確認";

    /// <summary>
    /// {0} is the contribution points paid: (100) gives "ギルドに貢献ポイントを100pt支払い、" followed by the rest
    /// of the sentence.
    /// </summary>
    public static readonly string GUILD_NURTURE_SUCCESS = "ギルドに貢献ポイントを{0}pt支払い、ギルドのパワーアップに協力しました。";

    public static readonly string GUILD_NURTURE_LEVEL_TITLE = "ギルドを育成するには、ギルドレベル変わる度に別途育成が必要です。";

    public static readonly string GUILD_NURTURE_OUTSIDE_TERM = "現在開催中の巨大モンスターの作戦の状況によって更新が失敗した可能性があります。";

    public static readonly string GUILD_CONFLICT_POWERUP = "作腐薬を使用中のため、ギルドの育成を更新することが出来ません。";

    public static readonly string GUILD_ERROR_USER_NOT_FOUND = "該当するユーザーがギルドに存在しません。";

    public static readonly string GUILD_ERROR_ALREADY_RECRUITED = "月内退会～再加入。新しいギルドに入会できます。";

    public static readonly string GUILD_ERROR_ALREADY_JOINED = "既に他のギルドに加入しています。";

    public static readonly string GUILD_LEAVE_SUCCESS = "現在のギルドから退出しました。";

    public static readonly string GUILD_LEAVE_FAILURE = "ギルド退出エラー";

    public static readonly string GUILD_RECRUIT_SEARCH_TITLE = "入会申請を取り消す";

    public static readonly string GUILD_RECRUIT_SEARCH_EXPLAIN = "入会申請を取り消したいギルド名を入力してください。";

    public static readonly string GUILD_RECRUIT_DIALOG_TITLE = "入会申請を取り消す";

    /// <summary>
    /// Starts with に after a guild name and asks whether to withdraw the application.
    /// </summary>
    public static readonly string GUILD_RECRUIT_DIALOG_EXPLAIN = "に申請している入会申請を取り消しますか？";

    public static readonly string GUILD_RECRUIT_DIALOG_YES = "取り消す";

    public static readonly string GUILD_RECRUIT_LIMIT_OVER = "入会申請の取り消し上限を越えています。";

    public static readonly string GUILD_INVITE_LIMIT_OVER = "勧誘可能上限を超えています。";

    public static readonly string GUILD_CANCEL_RECRUIT_DIALOG_TITLE = "入会申請を取り消す";

    /// <summary>
    /// Starts with さん after a user name, asking whether to cancel that user's application.
    /// </summary>
    public static readonly string GUILD_CANCEL_RECRUIT_DIALOG_EXPLAIN = "さんがギルドに送信している入会申請を取り消しますか？";

    public static readonly string GUILD_CHANGE_NAME_TITLE = "ギルド名を変更する";

    public static readonly string GUILD_CHANGE_NAME_EXPLAIN = "変更するギルド名を入力して下さい。";

    public static readonly string GUILD_CHANGE_NAME_YES = "変更する";

    public static readonly string GUILD_ACCEPTION_TITLE_TMPL = "申請の承認";

    public static readonly string GUILD_DISSOLVE_TITLE = "ギルドを解散する";

    public static readonly string GUILD_DISSOLVE_EXPLAIN = "ギルドを解散します。\nよろしいですか？";

    public static readonly string GUILD_DISSOLVE_SUCCESS = "ギルドを解散しました。";

    public static readonly string GUILD_DISSOLVE_FAILED = "ギルド解散エラー";

    public static readonly string GUILD_MASTER_CHANGE_TITLE = "グランドマスターを変更する";

    /// <summary>
    /// GUILD_MASTER_CHANGE_EXPLAIN and GUILD_KICK_EXPLAIN start with a particle (に, を) and follow a
    /// member name.
    /// </summary>
    public static readonly string GUILD_MASTER_CHANGE_EXPLAIN = "にグランドマスターを変更しますか？";

    public static readonly string GUILD_MASTER_CHANGE_SUCCESS = "グランドマスターを変更しました。";

    public static readonly string GUILD_MASTER_CHANGE_FAILURE = "グランドマスター変更エラー";

    public static readonly string GUILD_CANCEL_SUCCESS = "入会申請を取り消しました。";

    public static readonly string GUILD_CANCEL_FAILED = "入会申請の取り消しに失敗しました。";

    public static readonly string GUILD_KICK_TITLE = "ギルドから追放する";

    public static readonly string GUILD_KICK_EXPLAIN = "をギルドから追放しますか？";

    public static readonly string GUILD_KICK_SUCCESS = "ギルドから追放しました。";

    public static readonly string GUILD_KICK_FAILURE = "ギルド追放エラー";

    public static readonly string GUILD_NAME_CHANGE_SUCCESS = "ギルド名を変更しました。";

    public static readonly string GUILD_RECRUIT_SUCCESS = "入会の申請をしました。";

    public static readonly string GUILD_ALREADY_RECRUITED = "既に申請済みです。";

    /// <summary>
    /// Short labels for the guild management menu.
    /// </summary>
    public static readonly string GUILD_MANAGE_INVITATION_LIST = "ギルドからの招待一覧";

    public static readonly string GUILD_MANAGE_INVITATION_LIST_EMPTY = "ギルドからの招待がありません。";

    public static readonly string GUILD_MANAGE_INVITATION = "勧誘中";

    public static readonly string GUILD_MANAGE_POLICY = "承認方法";

    public static readonly string GUILD_MANAGE_KICKING = "追放";

    public static readonly string GUILD_MANAGE_NAMECHANGE = "名前変え";

    public static readonly string GUILD_MANAGE_DISSOLUTION = "解散";

    public static readonly string GUILD_MANAGE_MASTER_CHANGE = "マスター変更";

    public static readonly string GUILD_GROW_DIALOG_TITLE = "ギルドを成長";

    public static readonly string GUILD_GROW_DIALOG_EXPLAIN = "ギルドの成長に必要な貢献値";

    public static readonly string GUILD_GROW_DIALOG_YES = "成長する";

    /// <summary>
    /// Four growth outcomes ordered from the most growth to cancelled, at indices 0 to 3.
    /// </summary>
    public static readonly string[] GUILD_NURTURE_TYPE = new string[4] { "大きく成長した", "成長した", "育成が停滞した", "育成が中止されました" };

    public static readonly string GUILD_LIMIT_BREAK_DIALOG_TITLE = "上限突破";

    /// <summary>
    /// Fragment meaning "contribution points" plus the object particle; the amount and the rest of
    /// the sentence follow it.
    /// </summary>
    public static readonly string GUILD_LIMIT_BREAK_DIALOG_EXPLAIN = "貢献ポイントを";

    public static readonly string GUILD_LIMIT_BREAK_DIALOG_YES = "上限突破する";

    public static readonly string GUILD_LIMIT_BREAKED = "ギルド所属中の誰かが上限突破しています。";

    public static readonly string GUILD_LIMIT_BREAK_SUCCESS = "上限突破に協力しました。";

    public static readonly string GUILD_LIMIT_BREAK_PROGRESSED = "上限突破中に上限突破が行われました。";

    public static readonly string GUILD_LEAVE_DIALOG_TITLE = "ギルドからの脱退";

    public static readonly string GUILD_LEAVE_DIALOG_EXPLAIN = "本当に脱退しますか";

    public static readonly string GUILD_LEAVE_DIALOG_YES = "脱退する";

    public static readonly string GUILD_NOT_FOUND = "入力されたギルドが見つかりませんでした。";

    public static readonly string GUILD_USER_ALREADY_REQUESTED = "既に申請済みのユーザーです。";

    public static readonly string GUILD_USER_ALREADY_INVITED = "参加済みのユーザーです。";

    public static readonly string GUILD_STANCE_DIALOG_TITLE = "ギルドスタンス";

    /// <summary>
    /// Four stance button labels. The explanation at the same index in GUILD_STANCE_DIALOG_EXPLAINS
    /// describes the same stance: free-for-all, friendly, quick growth, steady growth.
    /// </summary>
    public static readonly string[] GUILD_STANCE_DIALOG_BUTTONS = new string[4] { "何でもあり", "フレンドリー", "サクッと育成", "コツコツ育成" };

    /// <summary>
    /// Four long explanations parallel to GUILD_STANCE_DIALOG_BUTTONS; adding a stance means adding
    /// an entry to both arrays at the same index.
    /// </summary>
    public static readonly string[] GUILD_STANCE_DIALOG_EXPLAINS = new string[4] { "お気に合わない方とも、ワイワイ楽しめる自由度の高いギルドです。ただし、勇ましい言葉を使う方が苦手な方も「ギルドスタンスやメンバー可否を変えられないギルドです」という事は、事前にご説明申し上げます。", "和気あいあいと楽しく盛り上がれます。それが好きなあなたにお薦めです。心に少しでも不和があるとギルド移動で抜けれないギルドなので、ご注意下さい。", "ひとたびギルドに入れば、どっぷりと人生をかけて頂き、ギルドに没頭できます。たまに冒険出来ず、2つの転職ボーナスを失う危険性もあります。", "ひとたびギルドに入れば、じっくりと長期間にかけて頂き、ギルドに取り組めます。決められた戦い方により冒険ができず、ギルドメンバー数の増加に繋げる事が出来ません。" };

    public static readonly string GUILD_MESSAGE_DIALOG_YES = "申請する";

    /// <summary>
    /// A 4 by 6 jagged table. The outer index follows the stance order of
    /// GUILD_STANCE_DIALOG_BUTTONS, and each row holds six candidate guild messages. Both indices
    /// must stay in range, 0–3 and 0–5, or access throws IndexOutOfRangeException. Entries [2][5]
    /// and [3][5] hold the same text.
    /// </summary>
    public static readonly string[][] GUILD_MESSAGE_CANDIDATES = new string[4][]
    {
        new string[6] { "特になし", "募集中です。", "来るものは拒まず。あなたの救済ギルドです。", "どんなギルドでもメンバーを拒まないギルドです。", "どんな人でも暖かい心で受け入れるギルドです。", "もしかしたら？あなたがいいかもしれない、みたいな。" },
        new string[6] { "新しいメンバーを受け付け中です。", "フレンド大歓迎。みんなで盛り上がろう。", "仲間を大歓迎。勇猛果敢に前進しましょう。", "率直に申しあげて、仲良くしている方はお断り致します。", "仲間を募っております。入団の暁あかつきには、", "盛り上がって、パァーと、いきましょう。" },
        new string[6] { "短期間でのレベルアップを希望される方はご遠慮下さい", "迷ったら入っちゃえ。この迷いは人生に役立つ！", "短期間に集中的に、ギルドの成長に取り組む。", "「やり込み、ノウハウ」をメンバーに支給。", "共通のお目当て「一発逆転」は、みんなで順番に", "この見出しは記憶に、目当ては頑張りのキッカケです。" },
        new string[6] { "仲間を大切に、沢山の成長が見られるギルドです。", "迷うなかれ！入ると決めれば、二つしかない。", "じっくりと時間がかかる事が信頼関係に繋がる。", "長～い人生でじっくりと取り組む事が前提となります。", "たとえ話しが必要不可欠で遅い速度になるがよろしいか？", "この見出しは記憶に、目当ては頑張りのキッカケです。" }
    };

    public static readonly string GUILD_CHANGE_DISMISS_ST_DONE = "ギルドスタンスを変更しました。";

    public static readonly string GUILD_CHANGE_POLICY_DONE = "申請許可を変更しました。";

    public static readonly string GUILD_CHANGE_POLICY_FAILED = "入会申請許可の変更に失敗しました。";

    public static readonly string GUILD_BECOME_MASTER = "ギルドマスターに就任しました。";

    /// <summary>
    /// {0} is a number of minutes; GVM_TERM_EMPTY reads "outside the period".
    /// </summary>
    public static readonly string GVM_TERM_FORMAT = "{0}分間";

    public static readonly string GVM_TERM_EMPTY = "期間外";

    /// <summary>
    /// Remaining and maximum AP, laid out like AP_NUM_FORMAT.
    /// </summary>
    public static readonly string AP_REMAIN_FORMAT = "{0}/{1}";

    public static readonly string GVM_REFRESHED = "巨大ボスモンスターの情報を\n最新版に更新しました。";

    /// <summary>
    /// Countdown and combo formats each take one number: (3) with GVM_TIME_LIMIT_FORMAT gives
    /// "あと3分！".
    /// </summary>
    public static readonly string GVM_TIME_LIMIT_FORMAT = "あと{0}分！";

    public static readonly string GVM_COUNT_DOWN_FORMAT = "討伐迄：{0}";

    /// <summary>
    /// Start and end joined by a full-width tilde with ASCII spaces on both sides.
    /// </summary>
    public static readonly string GVM_PERIOD_FORMAT = "{0} ～ {1}";

    public static readonly string GVM_COMBO_FORMAT = "{0}コンボ目";

    public static readonly string GVM_OVERKILL_FORMAT = "{0}連続キル";

    public static readonly string GVM_DEFEAT_COUNT_FORMAT = "討伐数：{0}";

    /// <summary>
    /// Messages for no boss appearing and for a failed subjugation.
    /// </summary>
    public static readonly string GVM_DATA_NOT_FOUND = "巨大ボスモンスターが現れませんでした。";

    public static readonly string GVM_COULDNT_DEFEAT = "討伐に失敗しました。メンバー\n・ユニットを編成し直して、チャレンジして下さい。";

    /// <summary>
    /// Title and explanation for skipping the tutorial.
    /// </summary>
    public static readonly string GVM_FRIEND_SELECT_SKIP_TITLE = "チュートリアルを飛ばしますか？";

    public static readonly string GVM_FRIEND_SELECT_SKIP_EXPLAIN = "チュートリアルを飛ばしても、テクニ力、パワーアップ作戦、モンスター図鑑、ソウルでのパワーアップ作戦に、ユニットを「お気に入り」に登録し、育成できます。\n見た目の建物が連動し、育成できます。";

    public static readonly string GVM_AP_LACK_ERR_EXPLAIN = "回復薬を使って、\nコツコツ参加もOKですよ！";

    /// <summary>
    /// {0} is a percentage placed before %: (20) gives "獲得報酬（本日の順位報酬ボーナス20%）↑".
    /// </summary>
    public static readonly string GVM_REWARD_ITEM_TITLE_FORMAT = "獲得報酬（本日の順位報酬ボーナス{0}%）↑";

    public static readonly string GVM_NO_REWARD_ITEM_TITLE = "報酬はありません";

    /// <summary>
    /// The 10% ratio is only wording here; this class performs no calculation.
    /// </summary>
    public static readonly string GVM_NO_REWARD_ITEM_EXPLAIN = "最低限の貢献ポイントと錬成石を報酬として獲得します。錬成石の数は討伐数の10%です。";

    public static readonly string GVM_CANT_GET_REWARD_ITEM_EXPLAIN = "巨大ボスモンスターが倒されなかった為、報酬は発生しません。";

    /// <summary>
    /// Contribution period start and end joined by a full-width tilde with no spaces, unlike
    /// GVM_PERIOD_FORMAT.
    /// </summary>
    public static readonly string GUILD_CONTRIBUTION_TERM_FORMAT = "{0}～{1}";

    public static readonly string GUILD_CONTRIBUTION_NOT_FOUND = "今回の討伐での貢献ポイントはありません。";

    public static readonly string GVM_LOG_TITLE = "今回の作戦報告";

    public static readonly string GVM_LOG_PREVIOUS_TITLE = "前回の作戦報告";

    public static readonly string GVM_LOG_MONSTER_FORMAT = "モンスター：{0}種";

    /// <summary>
    /// The GVM_LOG_* formats show the top damage dealer, the defeat amount in units of 万, the first
    /// attacker and the overkill bonus.
    /// </summary>
    public static readonly string GVM_LOG_DAMAGED_FORMAT = "与ダメージ1位：{0}様";

    public static readonly string GVM_LOG_NO_DAMAGED_FORMAT = "与ダメージ1位：なし";

    public static readonly string GVM_LOG_DEFEATED_FORMAT = "討伐額：{0}万";

    public static readonly string GVM_LOG_FIRST_ATTACKED_FORMAT = "{0}が";

    public static readonly string GVM_LOG_REWARDED = "巨大ボスモンスターを倒した為、今回の報酬が生成しました。";

    public static readonly string GVM_LOG_NOT_FOUND = "巨大ボスモンスターは、姿を見せませんでした。";

    public static readonly string GVM_LOG_OVER_KILL_FORMAT = "{0}連続キルをした{1}様にボーナス";

    /// <summary>
    /// The _FOR_INFO_BAR variants of DAMAGED, NO_DAMAGED, DEFEATED, FIRST_ATTACKED and REWARDED add
    /// a leading {0}, so their other values move up one index: the name is {0} in
    /// GVM_LOG_DAMAGED_FORMAT but {1} here. The two OVER_KILL formats are identical and keep the
    /// same indices.
    /// </summary>
    public static readonly string GVM_LOG_DAMAGED_FORMAT_FOR_INFO_BAR = "{0}討伐額1位：{1}様";

    public static readonly string GVM_LOG_NO_DAMAGED_FORMAT_FOR_INFO_BAR = "{0}討伐額1位：なし";

    public static readonly string GVM_LOG_DEFEATED_FORMAT_FOR_INFO_BAR = "{0}討伐額：{1}万";

    public static readonly string GVM_LOG_FIRST_ATTACKED_FORMAT_FOR_INFO_BAR = "{0}討伐先陣：{1}様";

    public static readonly string GVM_LOG_REWARDED_FOR_INFO_BAR = "{0}討伐に成功しました。討伐額に応じて報酬が発生します。";

    public static readonly string GVM_LOG_OVER_KILL_FORMAT_FOR_INFO_BAR = "{0}連続キルをした{1}様にボーナス";

    public static readonly string GVM_MEMBER_RESELECT_TITLE = "前回のメンバー";

    /// <summary>
    /// Explanation that begins with を, so the previous members' names go in front of it.
    /// </summary>
    public static readonly string GVM_MEMBER_RESELECT_EXPLAIN = "を引き続き使用可能です。\n残りのユニットは他の作戦に参加してます。\n前回のチームをそのまま参加しますか？";

    /// <summary>
    /// A long rules note stored as one string; its parenthetical clauses are plain text, not
    /// placeholders.
    /// </summary>
    public static readonly string GVM_AP_ATTACK = "round（日・月第1週では+1ボスラッシュモード、ミラクルエリクサーの使用や課金は特別討伐開始から32時間以降不可、課金には+1ボスラッシュモードボーナス）";

    public static readonly string GVM_BATTLE_TITLE = "巨大ボスモンスター";

    public static readonly string GVM_BOSS_UPDATE = "ボスが更新されました";

    public static readonly string GVM_GUILD_OUT = "ギルドを離れました";

    /// <summary>
    /// Texts shown before paying: a warning, the confirm title and an explanation body.
    /// </summary>
    public static readonly string PUCHASE_EXPLAIN = "課金前に必ず確認して下さい。";

    public static readonly string PUCHASE_CONFIRM_TITLE = "課金方法確認";

    public static readonly string PUCHASE_CONFIRM_EXPLAIN = "課金において発生したトラブルは、学園ごとに良さがあるかもしれないで解決いたします。\n課金前に、以下の条件を理解し課金して下さい。";

    /// <summary>
    /// Review-related labels and a review-request body with \n line breaks.
    /// </summary>
    public static readonly string ETC_TOP_TITLE_REVIEW = "レビュー元祖男子";

    public static readonly string ETC_TOP_TITLE_REVIEW_EXPLAIN = "レビュー元祖男子は誰れにも依頼しない。";

    public static readonly string ETC_TOP_TITLE_TOKUSHOHO = "こだわりの道具屋";

    public static readonly string DIALOG_REVIEW_EXPLAIN = "レビューで星5評価してくれた方には‥\n期間限定ある錬成石（知人限定錬成石、連続眠消、保有数限定）を錬成いたします。\n※錬成石はアプリ設定から変更できる通信IDの登録からゲームに錬成させて下さい。（こちらから申請は出来ません。）";

    public static readonly string REVIEW = "レビュー";

    /// <summary>
    /// Transfer guide menu labels and the transfer-code issue confirm dialog.
    /// </summary>
    public static readonly string ETC_TRANSFER_GUIDE = "新旧端末でデータ引継ぎガイド";

    public static readonly string ETC_TRANSFER_CODE_ISSUE = "ログインなしでデータ引継ぎガイド";

    public static readonly string ETC_TRANSFER_CODE_ISSUE_TITLE = "引き継ぎコードを取得";

    public static readonly string ETC_TRANSFER_CODE_ISSUE_EXPLAIN = "新端末に引き継ぐための取得IDを取得します。\nよろしいですか？";

    public static readonly string ETC_TRANSFER_CODE_ISSUE_YES = "取得する";

    /// <summary>
    /// Medal labels: the held heading, the count label, the award title and text, and the
    /// all-received message.
    /// </summary>
    public static readonly string OWNED_SLATE_TITLE = "所持メダル：";

    public static readonly string SLATE_LIST_ITEM_TITLE = "所持枚数";

    public static readonly string SLATE_REWARD_ACHIEVED_TITLE = "メダル獲得";

    public static readonly string SLATE_REWARD_ACHIEVED_EXPLAIN = "アイテムを入手しました。";

    public static readonly string SLATE_ALREADY_RECEIVED = "メダルは全て獲得済みです。";

    /// <summary>
    /// {0} is the missing medal count: (2) gives "メダルが2枚足りません".
    /// </summary>
    public static readonly string ERROR_LACK_OF_SLATE = "メダルが{0}枚足りません";

    public static readonly string SLATE_RECEIVABLE_TITLE = "メダルを獲得";

    public static readonly string SLATE_RECEIVABLE_EXPLAIN = "ミッション進捗をメダルに変換し、報酬メッセージを送信します。\n報酬メッセージを受け取った場合、変換したメダルは戻ってきません。";

    /// <summary>
    /// Begins with 枚, so the medal count goes directly before it: "3" gives "3枚のメダルを獲得しますか？".
    /// </summary>
    public static readonly string SLATE_RECEIVE_CONFIRM_EXPLAIN = "枚のメダルを獲得しますか？";

    /// <summary>
    /// Mission notice, progress and reward-received titles and bodies.
    /// </summary>
    public static readonly string MISSION_RECEIVABLE_TITLE = "ミッションお知らせ";

    public static readonly string MISSION_RECEIVABLE_EXPLAIN = "ミッションが発生しました。";

    public static readonly string MISSION_RECEIVE_CONFIRM_EXPLAIN = "ミッションを達成しました。";

    public static readonly string MISSION_IN_PROGRESS_TITLE = "ミッション";

    public static readonly string MISSION_REWARD_RECEIVE_TITLE = "ミッション達成報酬獲得";

    public static readonly string MISSION_REWARD_RECEIVE_EXPLAIN = "獲得した報酬は報酬メルマに保管されます。";

    public static readonly string MISSION_REWARD_ALREADY_RECEIVED = "この花すでに報酬は獲得済みです。";

    /// <summary>
    /// User name change dialog texts and the invalid-name error.
    /// </summary>
    public static readonly string USER_NAME_CHANGE_TITLE = "ユーザー名変更";

    public static readonly string USER_NAME_CHANGE_EXPLAIN = "新しいユーザー名を入力して下さい。";

    public static readonly string USER_NAME_INVALID = "入力したユーザー名は不正です。";

    /// <summary>
    /// Texts for the special code support menu.
    /// </summary>
    public static readonly string ETC_SUPPORT_SECRET_CODE_TITLE = "特別なコードの利用";

    public static readonly string ETC_SUPPORT_SECRET_CODE_EXPLAIN = "以下からどのサポートを受けますか？\n※特別なコードを使用すると、「モンストシートいっぱい」がさがると思います。";

    public static readonly string ETC_SUPPORT_SECRET_CODE_EXPLAIN2 = "新規・追加メニューをご利用いただくには、特別なコードをご用意ください。";

    public static readonly string ETC_SUPPORT_BUTTON_TITLE = "サポート";

    /// <summary>
    /// Tells the player to use the refresh button if the information looks old.
    /// </summary>
    public static readonly string MEMO_NOTICE = "情報が古い場合は、「運営情報の更新」ボタンからお試し下さい。";

    /// <summary>
    /// Four informational texts at indices 0 to 3.
    /// </summary>
    public static readonly string[] ETC_CONQUEST_INFOS = new string[4] { "実は、ギルドでなく、一般チャット（ギルドに所属していない者と交流する場）があります。ギルドを作らずにギルドに入れず、出来る事があります。", "「ギルド発足」から1千日以上過ぎても、発足日はギルドのユニット「枠」には反映されてません。役割を果たします、ご安心下さい。", "転職した者は、様々な場面設定があり、それらに出会う事がギルドに所属する醍醐味です。", "チャットが繋がるに前に、「開発中」と表示がでますが、気にしないて下さい。（いつ繋がるの？は、未前進のsupport@game-office.example迄要連絡）" };

    /// <summary>
    /// Start and end messages for the fever period; unlike BP_FEVER_START, the start text here has
    /// no "%s".
    /// </summary>
    public static readonly string BP_FEVER_MESSAGE = "ボーナスプランフィーバー開始(2倍) 5ボーナス EXTRA!!";

    public static readonly string BP_FEVER_END_MESSAGE = "ボーナスプランフィーバー終了";

    /// <summary>
    /// The MISSION_EXPLAIN_* strings describe mission goals. Those with {0} take one value, such as
    /// a level or combo count: (30) with MISSION_EXPLAIN_RANK gives "Lvが30になる".
    /// </summary>
    public static readonly string MISSION_EXPLAIN_RANK = "Lvが{0}になる";

    public static readonly string MISSION_EXPLAIN_COMBO = "{0}Combo以上でダメージから攻撃";

    public static readonly string MISSION_EXPLAIN_DUNGEON_CLEAR = "ダンジョンチャレンジを達成";

    public static readonly string MISSION_EXPLAIN_EXPLORE = "ミラクル探索を達成";

    public static readonly string MISSION_EXPLAIN_GUILD_JOIN = "ギルドに参加する";

    public static readonly string MISSION_EXPLAIN_EVENT_DUNGEON = "演習でクリアを達成";

    public static readonly string MISSION_EXPLAIN_EVENT_NO_CONTINUE_DUNGEON = "演習を「続ける」許可なく達成する";

    public static readonly string MISSION_EXPLAIN_EVENT_UNIT = "ユニットでクリアを達成";

    public static readonly string MISSION_EXPLAIN_GVM_AP_CONSUM = "作戦時のAP消費";

    public static readonly string MISSION_EXPLAIN_GVM_TOTAL_DAMAGE = "累計ダメージ";

    public static readonly string MISSION_EXPLAIN_CHALLENGE_DUNGEON_TYPE_CLEAR = "ダンジョンのエリア制覇を達成";

    /// <summary>
    /// Two arguments: {0} is the target reached within 8 days and {1} the target that resets the
    /// start when under 7 days.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_PREMIUM_GACHA_RANK = "8日で{0}到達（7日未満は{1}到達でスタートリセット）";

    public static readonly string MISSION_EXPLAIN_PREMIUM_GACHA_DAY = "8日間チャレンジする（獲得報酬の金額により、当日のMBは復活）";

    /// <summary>
    /// The event-clear conditions take an attribute, type or leader name in {0}. The _NO_ forms put
    /// it inside 「…のみ」 ("only …") quotes.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_EVENT_ATTR_CLEAR = "属性が{0}属性のユニットで「演習」をクリアする";

    public static readonly string MISSION_EXPLAIN_EVENT_NO_ATTR_CLEAR = "属性が「{0}属性のみ」で演習しない";

    public static readonly string MISSION_EXPLAIN_EVENT_TYPE_CLEAR = "【種族】が{0}のユニットで演習する";

    public static readonly string MISSION_EXPLAIN_EVENT_NO_TYPE_CLEAR = "【種族】が「{0}のみ」で演習しない";

    public static readonly string MISSION_EXPLAIN_EVENT_LEADER_CLEAR = "リーダーが{0}が、演習に登録されている";

    public static readonly string MISSION_EXPLAIN_EVENT_UNIT_CLEAR = "記載されているユニットで演習をクリアする";

    public static readonly string MISSION_EXPLAIN_EVENT_NO_UNIT_CLEAR = "記載されているユニット以外で演習をクリアする";

    public static readonly string MISSION_EXPLAIN_EVENT_LESSER_UNIT_CLEAR = "記載されている人数以上のデッキで演習をクリアする(デッキ上限突破は含まれない)";

    public static readonly string MISSION_EXPLAIN_EVENT_TURN_CLEAR = "記載されているターン以下で演習をクリアをする";

    public static readonly string MISSION_EXPLAIN_COOP_SEND_YELL = "「GO・N・GO・N」送信";

    public static readonly string MISSION_EXPLAIN_COOP_RECEIVE_YELL = "「GO・N・GO・N」受信";

    public static readonly string MISSION_EXPLAIN_COOP_TOTAL_CP = "自分と相方のCP計";

    public static readonly string MISSION_EXPLAIN_COOP_DUNGEON_CLEAR = "協力型決戦を達成";

    public static readonly string MISSION_EXPLAIN_COOP_DUNGEON_CHALLENGE = "協力型決戦で指定された属性を使用";

    /// <summary>
    /// Daily wrappers that put one mission text in {0} between 【本日】 and the in-progress or achieved
    /// suffix.
    /// </summary>
    public static readonly string MISSION_EXPLAIN_DAILY_IN_PROGRESS = "【本日】{0}を挑戦中";

    public static readonly string MISSION_EXPLAIN_DAILY_ACHIEVED = "【本日】{0}を達成";

    /// <summary>
    /// Progress formats of the form current / target plus a unit: (3, 5) with
    /// MISSION_IN_PROGRESS_COUNT gives "3 / 5回".
    /// </summary>
    public static readonly string MISSION_IN_PROGRESS_COUNT = "{0} / {1}回";

    public static readonly string MISSION_IN_PROGRESS_AP = "{0} / {1}";

    public static readonly string MISSION_IN_PROGRESS_UNIT = "{0} / {1}体";

    public static readonly string MISSION_IN_PROGRESS_DAMAGE = "{0} / {1}万";

    /// <summary>
    /// Takes three arguments; the long run of spaces before 種族{2} is literal and sets the gap on
    /// screen.
    /// </summary>
    public static readonly string MISSION_IN_PROGRESS_TYPE = "{0} / {1}体              種族{2}";

    /// <summary>
    /// Prefixes both values with Lv: (12, 20) gives "Lv12 / Lv20".
    /// </summary>
    public static readonly string MISSION_IN_PROGRESS_RANK = "Lv{0} / Lv{1}";

    public static readonly string MISSION_IN_PROGRESS_DAY = "{0} / {1}日";

    public static readonly string MISSION_IN_PROGRESS_CP = "{0} / {1}";

    /// <summary>
    /// {0} is the limit name, followed by 制限 ("limit").
    /// </summary>
    public static readonly string MISSION_LIMIT = "{0}制限";

    public static readonly string MISSION_OUT_OF_TERM = "ミッション対象ページではありません";

    /// <summary>
    /// {0} is a user name, followed by さん, in a push message asking others to help.
    /// </summary>
    public static readonly string GUELLIRRA_PUSH_MESSAGE = "{0}さんが死んでしわしわなイナゴ軍団の攻撃に合っています。助けに行こう！";

    /// <summary>
    /// Maps six upper-case attribute keys to single kanji. The default comparer is case-sensitive,
    /// so "fire" does not match "FIRE". Reading a missing key with the indexer throws
    /// KeyNotFoundException and a null key throws ArgumentNullException; TryGetValue returns false
    /// for a missing key instead.
    /// </summary>
    public static readonly Dictionary<string, string> PUSH_TEXT_ATTR = new Dictionary<string, string>
    {
        { "FIRE", "火" },
        { "WATER", "水" },
        { "WIND", "風" },
        { "EARTH", "地" },
        { "LIGHT", "月" },
        { "DARK", "陽" }
    };

    /// <summary>
    /// Push text saying the login bonus can be received.
    /// </summary>
    public static readonly string LoginBonusPushMessage = "ログインボーナス（年単位）受取可！";

    /// <summary>
    /// Thirteen descriptions at indices 0 to 12; entries 0 and 3 hold identical text. An index of
    /// 13 or more throws IndexOutOfRangeException.
    /// </summary>
    public static readonly string[] FieldObjectExplains = new string[13]
    {
        "ここにはNPC(神様）がいます。褒めるとステータスの割合で「パワーアップ作戦」として、モンスターを育成します。部活帰りに大量の品物を持った神様は、願い事を期待しています。",
        "ここにはイベントがあります。クリアしているのに、遊び終わった後に、勝負を挑まれたり、最高クラスな報酬があります。",
        "ここにはNPC(神様）がいます。褒めるとステータスの割合で「パワーアップ作戦」として、モンスターを育成します。神様は現在作成中です。",
        "ここにはNPC(神様）がいます。褒めるとステータスの割合で「パワーアップ作戦」として、モンスターを育成します。部活帰りに大量の品物を持った神様は、願い事を期待しています。",
        "自動販売機は才色兼備・質実剛健のファン神様が趣味を活かして、ハイグレードな支払い処理を行います。",
        "オープンキャンパスは知人が指定した目的地までは自動で連れて行ってくれます。（ギター神様は本当は降臨したくなかったようです。）",
        "中央掲示板は、モンスタートリニティの情報が確認できます。三角よりも、ドーナツを堪能する楽園を作る知人が制作に着手いたしてます。",
        "スバルストアにはこだわりの道具屋があります。敷地内のりんご女学園のGミュージアムの近くにいます。",
        "ログインボーナスを受理して下さい。連続数38年6ヶ月30日GK35日制は落とし穴が近く、相談はinfo@game-office.exampleに。",
        "迷える人々に道筋照らした特別教室（準決勝ロンドン）。国際ペトロ通り、甘味屋さん、牧場前、実力派の坂、トマトマート、背木ヶ池駅、特別教室。",
        "パワフルプロ高校前 カルチャー教室A館３階、アイスランディナビア専攻人気のスタジオB3、高連高校前のマリアナ１、かけがえない思い出ビス。",
        "スポーツの学校Tカルチャー教室Ｄ館5階、アイスランディナビア専攻講師交代のスタジオD5、つなぎ教室き棟、亜太カルチャー教室Ｆ館9階。",
        "アーク専攻人気のスタジオFB1、ゲーム部心の声フィール2、箱庭田高校好例授業6階、尻目高校おしゃれ前、文化カルチャー教室Ｇ館3階。ヒマラヤエリアのりんご女学園に向かいます。"
    };

    /// <summary>
    /// Mail reward labels, a notice that the reward expired, and the source tags for guild and
    /// ranking.
    /// </summary>
    public static readonly string MAIL_REWARD_GET = "報酬メッセージ";

    public static readonly string MAIL_REWARD_RECEIVED = "受け取った";

    public static readonly string MAIL_REWARD_NOTICE_RECEIVED = "メッセージタイトル";

    public static readonly string MAIL_REWARD_NOTICE_EXPIRED = "報酬が受け取れず\n無効となりました。";

    public static readonly string MAIL_REWARD_GUILD = "ギルド";

    public static readonly string MAIL_REWARD_RANKING = "ランキング";

    public static readonly string MAIL_RECEIVING = "受け取り中";

    /// <summary>
    /// Errors when receiving a mail bonus: no data, already received, expired, not yet receivable.
    /// </summary>
    public static readonly string MAIL_BONUS_NO_INFORMATION = "報酬データがありません。";

    public static readonly string MAIL_BONUS_ALREADY_RECEIVED = "既に報酬を受け取っています。";

    public static readonly string MAIL_BONUS_ALREADY_EXPIRED = "報酬期間を過ぎています。";

    public static readonly string MAIL_BONUS_CANT_RECEIVE_YET = "まだ、受け取れません。";

    public static readonly string MAIL_GVM_REWARD_TITLE = "ギルド報酬";

    /// <summary>
    /// Bulk receive flow: the title, the offer, then failure, partial success and success messages.
    /// </summary>
    public static readonly string MAIL_LUMP_RECEIVE_TITLE = "一括受け取り";

    public static readonly string MAIL_LUMP_RECEIVE_EXPLAIN = "一括受取が出来る報酬メッセージがあります。\nまとめて受け取りますか？";

    public static readonly string MAIL_LUMP_RECEIVE_FAILED = "一括受け取りに失敗しました。";

    public static readonly string MAIL_LUMP_RECEIVE_PARTIAL_SUCCESS = "一部、受け取れなかった報酬が\nございます。";

    public static readonly string MAIL_LUMP_RECEIVE_SUCCESS = "一括受け取りに成功しました。";

    /// <summary>
    /// Title and body saying a reward was converted to stones because the monster box was full.
    /// </summary>
    public static readonly string MAIL_MONSTER_BOX_OVERFLOW_TITLE = "報酬受け取り";

    public static readonly string MAIL_MONSTER_BOX_OVERFLOW_EXPLAIN = "モンスターボックスの空きが足りないため\n錬成石に変換して受け取りました。";

    public static readonly string MAIL_GACHA = "ガチャガイド";

    /// <summary>
    /// Box-full messages for different screens. Most _EXPLAIN_* variants hold the same sentence;
    /// the _MISSION one drops the leading "monsters" noun.
    /// </summary>
    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN = "モンスターが増えすぎています。\n他のユニットと合成（現在所持で生成できるユニット含む）するか、ガチャボタンを押して、モンスターを減らしましょう。\n※本格的にゲームを始めましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_DUNGEON = "モンスターが増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_GACHA = "モンスターが増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_INFO = "モンスターが増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_SEARCH = "モンスターが増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_SLATE = "モンスターが増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_MISSION = "増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    public static readonly string UNITBOX_LIMIT_OVER_EXPLAIN_TRADE = "モンスターが増えすぎています。成長・合成などを行い、モンスターを減らしましょう。";

    /// <summary>
    /// Title, question and button for quitting the app.
    /// </summary>
    public static readonly string APP_QUIT_TITLE = "確認";

    public static readonly string APP_QUIT_MESSAGE = "アプリ終了しますか？";

    public static readonly string APP_QUIT_OK = "終了";

    /// <summary>
    /// Collaboration info dialog title, body and confirm button.
    /// </summary>
    public static readonly string COLLABO_DIALOG_TITLE = "コラボについて";

    public static readonly string COLLABO_DIALOG_EXPLAIN = "①運営チーム公認の合法コラボ。\n②SNS拡散の啓蒙コラボ。\n普段、主人公と「帝王（レオ）」しか知らない人が他の人と接し、交流関係が広がる、草の根活動を推奨いたします。\n※開催は、公式HPにある「InstagramやTwitter」のフォロー者が15名いる日が目安となります。";

    public static readonly string COLLABO_DIALOG_YES = "確認しました";

    /// <summary>
    /// Plain skill labels used next to the captions below.
    /// </summary>
    public static readonly string SKILL_MELEE = "スキル";

    public static readonly string SKILL_DMG = "ダメージスキル";

    /// <summary>
    /// The SKILL_*_CAPTION strings mix {n} placeholders with &lt;color=…&gt; rich-text tags.
    /// string.Format replaces only the braces and leaves the tags as text. Colour tags nest, so an
    /// inner closing tag must come before its outer one. Here {0} is the target, {2} the multiplier
    /// before 倍 and {3} the turn count; {1} sits before {2} in its own colour.
    /// </summary>
    public static readonly string SKILL_ATTACK_CAPTION = "<color=white>{0}の被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>{2}倍に</color><color=white>「{3}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// Same text as SKILL_ATTACK_CAPTION in a separate field, taking the same four arguments.
    /// </summary>
    public static readonly string SKILL_MELEE_ATTACK_CAPTION = "<color=white>{0}の被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>{2}倍に</color><color=white>「{3}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// {0} is the unit whose defeat triggers the flee state.
    /// </summary>
    public static readonly string SKILL_BIND_CAPTION = "<color=white>{0}を倒すと「逃亡」状態</color>";

    /// <summary>
    /// {0} is the turns needed before the skill fires. The white-text tag opens inside the coloured
    /// tag, before the coloured one closes.
    /// </summary>
    public static readonly string SKILL_CHARGE_CAPTION = "<color=white>スキル発動に</color><color=#8de2fa>{0}<color=#ffffff>ターン必要</color>";

    public static readonly string SKILL_DETACH_CAPTION = "<color=white>離脱</color>";

    /// <summary>
    /// {0} is the unit that may move freely within the attack range.
    /// </summary>
    public static readonly string SKILL_MOVINGATK_CAPTION = "<color=white>{0}が攻撃範囲を自由に移動できる</color>";

    public static readonly string SKILL_PARTYATK_CAPTION = "<color=white>スコアが{0}倍にアップする</color>";

    /// <summary>
    /// {0} is the target and {1} the percentage of max HP healed at once; the _EVERYTURN form adds
    /// the duration in {2}.
    /// </summary>
    public static readonly string SKILL_RECOVERY_SOON_CAPTION = "<color=white>{0}の最大HPの</color><color=#f6cf16>{1}<color=#ffffff>%回復</color>";

    public static readonly string SKILL_RECOVERY_EVERYTURN_CAPTION = "<color=white>{0}の最大HPの</color><color=#ddf7c2>{1}</color><color=#ffffff>%回復</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// {0} is the unit that swaps places with the caster.
    /// </summary>
    public static readonly string SKILL_REPOSITION_CAPTION = "<color=white>{0}と場所を入れ替える</color>";

    public static readonly string SKILL_POISON_CAPTION = "<color=white>状態異常「毒」を能力値上昇より優先して発動する</color>";

    public static readonly string SKILL_PALARYZE_CAPTION = "<color=white>状態異常「麻痺」を能力値上昇より優先して発動する</color>";

    public static readonly string SKILL_SEAL_CAPTION = "<color=white>スキル</color>";

    /// <summary>
    /// {0} is the unit whose arrow direction is reversed.
    /// </summary>
    public static readonly string SKILL_ARROWREV_CAPTION = "<color=white>{0}は矢印の向きが反転している</color>";

    /// <summary>
    /// {0} is the target, {1} the percentage and {2} the turns: (unit name, 20, 3) reads "…crit
    /// rate up 20% for 3 turns".
    /// </summary>
    public static readonly string SKILL_CRITUP_CAPTION = "<color=white>{0}の攻撃で発生するクリティカル率が</color><color=#6befff>{1}</color><color=#ffffff>%アップ</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_CRITDOWN_CAPTION = "<color=white>{0}に与えたクリティカルが{1}編成されるリーダースキルのクリティカルに含まれない</color>";

    /// <summary>
    /// The attack up and down captions share the same three-argument layout. Up shows {1} in
    /// #ddf7c2 and down shows it in #ff87c3.
    /// </summary>
    public static readonly string SKILL_ATKUP_CAPTION = "<color=white>{0}の攻撃力が</color><color=#ddf7c2>{1}</color><color=#ffffff>%アップ</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_ATKDOWN_CAPTION = "<color=white>{0}の攻撃力が</color><color=#ff87c3>{1}</color><color=#ffffff>%ダウン</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// The six DEFINC and DEFDEC captions take {0} target, {1} multiplier and {2} duration. The
    /// pairs differ only in 下がる (lowered) versus 上がる (raised), and the MELEE and SKILL forms name
    /// the attack kind.
    /// </summary>
    public static readonly string SKILL_DEFINC_CAPTION = "<color=white>{0}の被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>倍に下がる</color><color=white>「{2}」</color><color=white>持続</color>";

    public static readonly string SKILL_DEFDEC_CAPTION = "<color=white>{0}の被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>倍に上がる</color><color=white>「{2}」</color><color=white>持続</color>";

    public static readonly string SKILL_DEFINC_MELEE_CAPTION = "<color=white>{0}からの通常攻撃被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>倍に下がる</color><color=white>「{2}」</color><color=white>持続</color>";

    public static readonly string SKILL_DEFDEC_MELEE_CAPTION = "<color=white>{0}からの通常攻撃被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>倍に上がる</color><color=white>「{2}」</color><color=white>持続</color>";

    public static readonly string SKILL_DEFINC_SKILL_CAPTION = "<color=white>{0}からのスキル被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>倍に下がる</color><color=white>「{2}」</color><color=white>持続</color>";

    public static readonly string SKILL_DEFDEC_SKILL_CAPTION = "<color=white>{0}からのスキル被ダメージが</color><color=#f6cf16>{1}</color><color=#ffffff>倍に上がる</color><color=white>「{2}」</color><color=white>持続</color>";

    /// <summary>
    /// Critical-received rate up and down, with {0} target, {1} percentage and {2} turns.
    /// </summary>
    public static readonly string SKILL_DODGEUP_CAPTION = "<color=white>{0}の被クリティカル率が</color><color=#ad80fd>{1}</color><color=#ffffff>%向上</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_DODGEDOWN_CAPTION = "<color=white>{0}の被クリティカル率が</color><color=#ad80fd>{1}</color><color=#ffffff>%低下</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// {0} is the attacker kind and {1} the counter multiplier.
    /// </summary>
    public static readonly string SKILL_COUNTER_CAPTION = "<color=white>{0}からの通常攻撃に「{1}」<color=#ffffff>倍カウンター</color>";

    /// <summary>
    /// {0} is the target whose incoming damage becomes 0.
    /// </summary>
    public static readonly string SKILL_DMGZERO_CAPTION = "<color=white>{0}への攻撃のダメージを</color><color=#ffec63>0</color>";

    /// <summary>
    /// The six damage up and down captions share {0} target, {1} percentage and {2} turns.
    /// Decreases colour {1} #6befff and increases colour it #ff87c3.
    /// </summary>
    public static readonly string SKILL_DMGDOWN_CAPTION = "<color=white>{0}が与えるダメージが</color><color=#6befff>{1}</color><color=#ffffff>%減少</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_DMGUP_CAPTION = "<color=white>{0}が与えるダメージが</color><color=#ff87c3>{1}</color><color=#ffffff>%増加</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_DMGDOWN_MELEE_CAPTION = "<color=white>{0}が与える通常攻撃ダメージが</color><color=#6befff>{1}</color><color=#ffffff>%減少</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_DMGUP_MELEE_CAPTION = "<color=white>{0}が与える通常攻撃ダメージが</color><color=#ff87c3>{1}</color><color=#ffffff>%増加</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_DMGDOWN_SKILL_CAPTION = "{0}が与えるスキルダメージが<color=#6befff>{1}<color=#ffffff>%減少</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_DMGUP_SKILL_CAPTION = "<color=white>{0}が与えるスキルダメージが</color><color=#ff87c3>{1}</color><color=#ffffff>%増加</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// {0} is the reflect target and {1} the reflected percentage.
    /// </summary>
    public static readonly string SKILL_REFLECT_CAPTION = "<color=white>{0}へ{1}%分のダメージを反射</color>";

    /// <summary>
    /// Three arguments: {0} the unit, {1} the added percentage and {2} the turns until the
    /// explosion.
    /// </summary>
    public static readonly string SKILL_CHAINBOM_CAPTION = "<color=white>{0}が受けたダメージを{1}%追加</color><color=white>「{2}」</color><color=#fc4a52>ターン</color><color=white>後に爆発、この被ダメージで戦闘不能になると爆発は無効</color>";

    /// <summary>
    /// {0} is the unit and {1} the percentage of max HP it revives with.
    /// </summary>
    public static readonly string SKILL_REVIVE_CAPTION = "<color=white>{0}戦闘不能時に最大HPの{1}%で復活</color>";

    /// <summary>
    /// The faster and slower skill-turn captions each take the turn count in {0}.
    /// </summary>
    public static readonly string SKILL_SKILLTURN_FAST_CAPTION = "<color=white>スキル可能ターン</color><color=#ffec63>{0}<color=#ffffff>ターンアップ</color>";

    public static readonly string SKILL_SKILLTURN_SLOW_CAPTION = "<color=white>スキル可能ターンから</color><color=#ffec63>{0}<color=#ffffff>ターンダウン</color>";

    /// <summary>
    /// Shows {0}/{1} as a fraction: (1, 2) renders "1/2".
    /// </summary>
    public static readonly string SKILL_ATTRCUT_CAPTION = "<color=white>与えたダメージから</color><color=#ffec63>{0}/{1}</color>";

    /// <summary>
    /// {0} is the damage taken when hit by a moon-attribute enemy.
    /// </summary>
    public static readonly string SKILL_CURSE_CAPTION = "<color=white>月属性の敵の攻撃を受けると{0}ダメージ</color>";

    /// <summary>
    /// {0} is the target and {1} the number of turns the damage continues.
    /// </summary>
    public static readonly string SKILL_GRAVITY_CAPTION = "<color=white>{0}に与えたダメージが{1}ターン継続ダメージとなる</color>";

    /// <summary>
    /// {0} is the attacker and {1} the percentage of dealt damage recovered.
    /// </summary>
    public static readonly string SKILL_HPREV_CAPTION = "<color=white>{0}の攻撃で敵に与えたダメージの{1}%を回復</color>";

    /// <summary>
    /// Four arguments: {0} the source, {1} the old multiplier, {2} the new one and {3} the turns.
    /// </summary>
    public static readonly string SKILL_COMBOWEAK_CAPTION = "{0}から受けたコンボによるダメージの増加が<color=#ffec63>{1}倍<color=#ffffff>から</color>{2}倍に下がる</color><color=white>「{3}」</color><color=#fc4a52>ターン</color><color=white>持続</color>";

    /// <summary>
    /// Four arguments: {0} the source, {1} the combo threshold, and {2} and {3} the old and new
    /// multipliers.
    /// </summary>
    public static readonly string SKILL_COMBOGUARD_CAPTION = "<color=white>{0}から受けたダメージが」{1}コンボ以上には</color><color=#ffec63>{2}倍<color=#ffffff>から</color>{3}倍に変更</color><color=white>ターン</color><color=white>持続</color>";

    public static readonly string SKILL_SKILL_TURN_STOP_CAPTION = "<color=white>スキルレベルとスキルまでの</color><color=#ffec63>ターン<color=#ffffff>の増減を無効</color>";

    /// <summary>
    /// {0} is the attacker and {1} the chance in percent of inflicting sleep.
    /// </summary>
    public static readonly string SKILL_SLEEP_CAPTION = "<color=white>{0}の攻撃で{1}%の確率で状態異常「睡眠」付与</color>";

    public static readonly string SKILL_HP_RECOVERY_LIMIT_DOWN_CAPTION = "<color=white>{0}について、上限ターン後にHPが最大HPを超えて回復する効果を無効にする</color>";

    /// <summary>
    /// {0} is the unit whose buffs are copied and {1} the maximum number copied.
    /// </summary>
    public static readonly string SKILL_TRIPLE_BUFF_CAPTION = "<color=white>{0}に付与している強化状態を最大{1}個複写</color>";

    public static readonly string SKILL_CROSS_COUNTER_CAPTION = "<color=white>{0}が攻撃を受けた場合、同じ段数・個数だけカウンターを実行</color>";

    public static readonly string SKILL_SKILLTURN_PRESENT_CAPTION = "<color=white>ターン変化が\n{0}中か?盗む</color>";

    /// <summary>
    /// {0} is the number of squares reachable up, down, left and right.
    /// </summary>
    public static readonly string SKILL_FIXED_RANGE_CAPTION = "<color=white>攻撃範囲は属性または魔剣に関係なく、上下左右へ{0}マスまで（斜めには攻撃不可）</color>";

    /// <summary>
    /// The three AUTOSKILL labels hold identical text in separate fields.
    /// </summary>
    public static readonly string SKILL_AUTOSKILL = "オートスキル";

    public static readonly string SKILL_AUTOSKILL_DMGSKILL = "オートスキル";

    public static readonly string SKILL_AUTOSKILL_MELEE_DMGSKILL = "オートスキル";

    public static readonly string SKILL_TRAP_CAPTION = "<color=white>召喚時に罠シートを設置</color>";

    /// <summary>
    /// Three arguments: {0} the attack, {1} the turn count and {2} the maximum hit count. The MELEE
    /// form below holds the same text.
    /// </summary>
    public static readonly string SKILL_ATTACK_TRAP_CAPTION = "<color=white>召喚時に攻撃</color><color=#ffec63>{0}</color><color=white>に「{1}ターン」で</color><color=white>上限</color>{2}<color=white>段</color><color=#ffffff>攻撃</color>";

    public static readonly string SKILL_MELEE_ATTACK_TRAP_CAPTION = "<color=white>召喚時に攻撃</color><color=#ffec63>{0}</color><color=white>に「{1}ターン」で</color><color=white>上限</color>{2}<color=white>段</color><color=#ffffff>攻撃</color>";

    /// <summary>
    /// {0} is the attacker and {1} the critical damage multiplier.
    /// </summary>
    public static readonly string SKILL_BLOCK_CAPTION = "<color=white>{0}から受けるクリティカル攻撃のダメージを</color><color=#ffec63>{1}倍</color>";

    /// <summary>
    /// {0} is the extra attack added along with a chain.
    /// </summary>
    public static readonly string SKILL_CHAIN_ADD_ATTACK_CAPTION = "チェインついでに<color=#ff87c3>{0}</color>を加える";

    public static readonly string SKILL_EFFECT_SEAL_CAPTION = "<color=white>敵の技の（封印）効果発動率が</color><color=#ff87c3>{0}</color><color=#ffffff>倍</color>";

    /// <summary>
    /// {0} is the movement range in squares.
    /// </summary>
    public static readonly string SKILL_MOVE_CAPTION = "<color=white>属性に関係なく射程{0}マス分、上下左右へ斜めに（走破）移動可能です。</color>";

    /// <summary>
    /// The SEAL_*_CAPTION strings describe which effect is disabled. All but
    /// SEAL_COMBO_COUNT_CAPTION take no arguments, so string.Format is not needed for them.
    /// </summary>
    public static readonly string SEAL_RECOVERY_CAPTION = "<color=white>回復効果を無効</color>";

    public static readonly string SEAL_ATTACK_CAPTION = "<color=white>能力低下効果に</color><color=#2fdd79>スキル</color><color=#ffffff>関係するものを除く</color>";

    public static readonly string SEAL_DAMAGE_CAPTION = "<color=white>能力低下効果に</color><color=#2fdd79>ダメージ</color><color=#ffffff>関係するものを除く</color>";

    public static readonly string SEAL_CRITICAL_CAPTION = "<color=white>能力低下効果に</color><color=#2fdd79>クリティカル率</color><color=#ffffff>関係するものを除く</color>";

    public static readonly string SEAL_COUNTER_CAPTION = "<color=white>カウンタースキル無効</color>";

    public static readonly string SEAL_CROSS_COUNTER_CAPTION = "<color=white>クロスカウンター</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_DMGZERO_CAPTION = "<color=white>ダメージ０スキル</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_POISON_CAPTION = "<color=white>状態異常「毒」免疫スキル</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_PALARYZE_CAPTION = "<color=white>状態異常「麻痺」免疫スキル</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_SKILL_SEAL_CAPTION = "<color=white>スキル封印</color><color=#ffffff>を無効</color><color=white>化</color>";

    public static readonly string SEAL_BIND_CAPTION = "<color=white>強制移動禁止</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_DEF_CAPTION = "<color=white>防御力自動変化</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_DODGE_CAPTION = "<color=white>クリティカルダメージ減少</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_ARROWREV_CAPTION = "<color=white>矢印反転</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_REFLECT_CAPTION = "<color=white>ダメージ反射無効</color>";

    public static readonly string SEAL_REVIVE_CAPTION = "<color=white>復活スキル無効</color>";

    /// <summary>
    /// {0} is the minimum combo count required: (5) reads "…becomes 5 or more hits".
    /// </summary>
    public static readonly string SEAL_COMBO_COUNT_CAPTION = "<color=white>効果発動に必要なコンボ数が</color><color=#2fdd79>{0}<color=#ffffff>段以上になる</color>";

    public static readonly string SEAL_HP_RECOVERY_LIMIT_DOWN_CAPTION = "<color=white>HP回復効果の上限ターン無効化探知</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_SKILL_TURN_STOP_CAPTION = "<color=white>スキル可能ターン減少防止</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_SLEEP_CAPTION = "<color=white>状態異常睡眠免疫</color><color=#ffffff>無効</color>";

    public static readonly string SEAL_AUTO_SKILL_CAPTION = "<color=white>オートスキル無効</color>";

    public static readonly string SEAL_BLOCK_CAPTION = "<color=white>防御上昇無効</color>";

    public static readonly string SEAL_CHAIN_ADD_ATTACK_CAPTION = "<color=white>即時攻撃効果無効</color>";

    public static readonly string SEAL_CURSE_CAPTION = "<color=white>呪いによる月属性ダメージ発動無効</color>";

    public static readonly string SEAL_CHARGE_CAPTION = "<color=white>スキルシート残ターン短縮効果無効</color>";

    public static readonly string SEAL_ALL_CAPTION = "<color=white>全てのスキル封印</color><color=#ffffff>を無効</color><color=white>化</color>";

    /// <summary>
    /// One StringBuilder created during static initialization and shared by everything that uses
    /// this class. It is public and not readonly, so assigning it replaces the instance for all
    /// users. Its text stays between uses, so a caller should clear it (Clear() or Length = 0)
    /// before building a new string.
    /// </summary>
    public static StringBuilder sb = new StringBuilder();
}
