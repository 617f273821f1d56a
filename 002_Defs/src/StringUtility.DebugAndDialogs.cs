/*
 * Supplies the game's fixed Japanese text as static readonly fields inside nested static classes
 * of StringUtility, grouped by screen or dialog. This covers debug menu labels, damage-log
 * templates, purchase-debug options and dialog wording. Most fields are plain literals. Some are
 * assembled once during type initialization by concatenation or string.Format over other fields,
 * so inside a class a field that reads another must stay below it. Many values are
 * composite-format templates whose {n} placeholders callers fill through string.Format, many embed
 * "^NN" markers inside the text, and the single method, GetSubAttrInline, reads a flat marker
 * table by attribute and level.
 */
using UnityEngine;

/// <summary>
/// 文字列
/// </summary>
public static partial class StringUtility
{
    /// <summary>
    /// Menuデバッグ文字列
    /// </summary>
    public static class Debug
    {
        /// <summary>
        /// GameDebug設定
        /// </summary>
        public static class Game
        {
            /// <summary>
            /// スキルタイトル
            /// </summary>
            public static readonly string EnemySkillTitle = "スキル";

            /// <summary>
            /// スキルアクティブメッセージ
            /// </summary>
            public static readonly string EnemySkillMessage = "スキルを使用しますか?\n(覚醒スキル使用時は「いいえ」)";

            /// <summary>
            /// 覚醒スキルアクティブメッセージ
            /// </summary>
            public static readonly string EnemyAwakenSkillMessage = "覚醒スキルを使用しますか?";

            // キャンセルメッセージ
            public static readonly string EnemySkillCancelMessage = "スキルをキャンセルしますか?";
        }

        /// <summary>
        /// Labels for debug menu entries. The three mission entries and the explore-return entry
        /// are built by prefixing StringUtility.MISSION_NAME or StringUtility.EXPLORE_TITLE. That
        /// concatenation is evaluated once when Menu is initialized and not recomputed afterwards.
        /// The remaining entries are literals.
        /// </summary>
        public static class Menu
        {
            /// <summary>
            /// ユーザーLvアップ
            /// </summary>
            public static readonly string UP_USER_LV = "ユーザーLvアップ";

            /// <summary>
            /// ユーザー石板Lvアップ
            /// </summary>
            public static readonly string UP_USER_SLATE = "ユーザー石版アップ";

            /// <summary>
            /// ユーザー石板履歴リセット
            /// </summary>
            public static readonly string RESET_USER_SLATE_HIS = "ユーザー石版リセット";

            /// <summary>
            /// ミッションセーブデータ削除
            /// </summary>
            public static readonly string REMOVE_MISSION_SAVEDATA = StringUtility.MISSION_NAME + "セーブデータ削除";

            /// <summary>
            /// ミッション経過報酬受け取り履歴リセット
            /// </summary>
            public static readonly string RESET_RECEIVED_MISSION = StringUtility.MISSION_NAME + "取得報酬リセット";

            /// <summary>
            /// ミッションリセット
            /// </summary>
            public static readonly string RESET_MISSION = StringUtility.MISSION_NAME + "リセット";


            /// <summary>
            /// 探索帰還
            /// </summary>
            public static readonly string ACQUIRE = StringUtility.EXPLORE_TITLE + "帰還";


            /// <summary>
            /// モンスターBOXクリア
            /// </summary>
            public static readonly string BOX_CLEAR = "モンスターBOXクリア";

            /// <summary>
            /// ユーザー情報初期化
            /// </summary>
            public static readonly string DELETE_ALL = "ユーザー情報初期化";

            /// <summary>
            /// ダンジョン
            /// </summary>
            public static readonly string DUNGEON = "ダンジョン";

            /// <summary>
            /// テクニカルダンジョン
            /// </summary>
            public static readonly string TECHNICAL_DUNGEON = "テクニカルダンジョン";

            /// <summary>
            /// 全てお気に入り
            /// </summary>
            public static readonly string ALL_FAVORITE = "全てお気に入り";
        }


        /// <summary>
        /// Composite-format templates for damage logging. Each string only prints a formula as
        /// text; the numbers come from the caller's string.Format arguments and no arithmetic
        /// happens here. Every placeholder uses the custom format 0.##, which prints at most two
        /// decimals and drops trailing zeros, so 2.0 prints as "2", 1.5 as "1.5" and 3.14159 as
        /// "3.14".
        /// </summary>
        public static class Log
        {
            /// <summary>
            /// Takes six arguments: {0} is the base attack result, then the attack, guild, soul, AP
            /// and combo factors in that order. Passing fewer than six values makes string.Format
            /// throw FormatException because {5} has nothing to bind to.
            /// </summary>
            public static readonly string BASE_ATK = "基礎攻撃力({0:0.##}) = (攻撃力({1:0.##}) + ギルド({2:0.##}) + ソウル({3:0.##})) x AP({4:0.##}) x COMBO({5:0.##})";
            /// <summary>
            /// Six arguments: the buffed attack result, then base attack, drain, buff, item and
            /// friend factors. Its {1} carries the same label, base attack, that BASE_ATK prints
            /// for its own {0} result.
            /// </summary>
            public static readonly string BUFF_ATK = "攻撃力({0:0.##}) = (基礎攻撃力({1:0.##}) + ドレイン({2:0.##})) x バフ({3:0.##}) x アイテム({4:0.##}) x フレンド({5:0.##})";
            /// <summary>
            /// Six arguments: attack after leader skill and combo, then attack, combo, and the
            /// three LS factors labelled ATK, COMBO and ATTR, printed exactly as written.
            /// </summary>
            public static readonly string LS_ATK = "攻撃力(LS+コンボ)({0:0.##}) = 攻撃力({1:0.##}) x コンボ({2:0.##}) x LS_ATK({3:0.##}) x LS_COMBO({4:0.##}) x LS_ATTR({5:0.##})";
            /// <summary>
            /// Five arguments, {0} through {4}: the result, then attack, LS, LSFS and buff. The
            /// result value is printed directly after the parenthesised label, for example
            /// "攻撃力(LS+カウンター)12 = 攻撃力(10) x ...".
            /// </summary>
            public static readonly string LS_COUNTER_ATK = "攻撃力(LS+カウンター){0:0.##} = 攻撃力({1:0.##}) x LS({2:0.##}) x LSFS({3:0.##}) x バフ({4:0.##})";
            /// <summary>
            /// Four arguments: damage with stun and critical applied, then the attack, stun and
            /// critical multipliers.
            /// </summary>
            public static readonly string STUN_CRITICAL_DMG = "ダメージ(スタン+クリティカル)({0:0.##}) = 攻撃力({1:0.##}) x スタン({2:0.##}) x クリティカル({3:0.##})";
            /// <summary>
            /// The widest template, with seven arguments {0} to {6}. They are the pre-subtraction
            /// final damage, the damage, then five attribute-matchup multipliers pairing the
            /// attacker's main or sub attributes with the defender's. A call with only six values
            /// throws FormatException.
            /// </summary>
            public static readonly string BEFORE_DEC_FINAL_DMG = "減算前最終ダメージ({0:0.##}) = ダメージ({1:0.##}) x 攻主属防主属({2:0.##}) x 攻主属防副属1({3:0.##}) x 攻主属防副属2({4:0.##}) x 攻副属1防主属({5:0.##}) x 攻副属2防主属({6:0.##})";
            /// <summary>
            /// Four arguments: final damage, damage, defense and friend buff, printed with defense
            /// subtracted inside the parentheses. Arguments 105, 100, 30 and 1.5 print "最終ダメージ(105)
            /// = (ダメージ(100) - 防御力(30)) x フレンドバフ(1.5)".
            /// </summary>
            public static readonly string FINAL_DMG = "最終ダメージ({0:0.##}) = (ダメージ({1:0.##}) - 防御力({2:0.##})) x フレンドバフ({3:0.##})";
        }


        /// <summary>
        /// アプリ内課金デバッグ文言
        /// </summary>
        public static class Purchase
        {
            /// <summary>
            /// Option text meaning no debugging. Each remaining field's text names a purchase stage
            /// before the underscore and an outcome after it, with the field name prefix mirroring
            /// that stage.
            /// </summary>
            public static readonly string None = "デバッグしない";

            /// <summary>
            /// Initialization stage, step 1: an error while checking for incomplete purchases. The
            /// Setup1 and Setup2 prefixes number the steps the same way the text orders them.
            /// </summary>
            public static readonly string Setup1_CheckIncompletePurchaseError = "初期化_未完了購入チェックエラー";
            /// <summary>
            /// Initialization step 2: an error refreshing the purchase list.
            /// </summary>
            public static readonly string Setup2_RefreshListError = "初期化_購入リスト更新エラー";
            /// <summary>
            /// Initialization step 2: the purchase list holds no items.
            /// </summary>
            public static readonly string Setup2_NoPurchaseItemError = "初期化_購入アイテム無しエラー";

            /// <summary>
            /// Expired-list stage: the list refresh succeeds; the only entry in the expired-list
            /// group whose text reports success.
            /// </summary>
            public static readonly string ListExpire_RefreshListOk = "期限切れ_購入リスト更新成功";
            /// <summary>
            /// Expired-list stage: the list refresh fails.
            /// </summary>
            public static readonly string ListExpire_RefreshListError = "期限切れ_購入リスト更新エラー";
            /// <summary>
            /// Expired-list stage: no purchase item is found.
            /// </summary>
            public static readonly string ListExpire_NoPurchaseItemError = "期限切れ_購入アイテム無しエラー";

            /// <summary>
            /// At-purchase stage: an error checking incomplete purchases, the same check the Setup1
            /// entry names for initialization.
            /// </summary>
            public static readonly string Purchase_CheckIncompletePurchaseError = "購入時_未完了購入チェックエラー";
            /// <summary>
            /// At-purchase stage: an error checking the purchased item.
            /// </summary>
            public static readonly string Purchase_VerifyItemError = "購入時_購入アイテムチェックエラー";
            /// <summary>
            /// At-purchase stage: the purchase API call returns an error.
            /// </summary>
            public static readonly string Purchase_ApiPurchaseError = "購入時_API購入エラー";
            /// <summary>
            /// At-purchase stage: any other API error.
            /// </summary>
            public static readonly string Purchase_ApiOtherError = "購入時_APIその他エラー";
            /// <summary>
            /// At-purchase stage: an error from the native side.
            /// </summary>
            public static readonly string Purchase_NativeError = "購入時_ネイティブエラー";
            /// <summary>
            /// Native cancel error; its own text marks it as iOS-only.
            /// </summary>
            public static readonly string Purchase_NativeCancelError = "購入時_ネイティブキャンセルエラー(iOS専用)";
            /// <summary>
            /// Not an error: its text says to leave the purchase incomplete.
            /// </summary>
            public static readonly string Purchase_IncompletePurchase = "購入時_購入を未完了にする";

            /// <summary>
            /// After a successful purchase, refreshing the list fails.
            /// </summary>
            public static readonly string PurchaseSuccess_RefreshListError = "購入成功_購入リスト更新エラー";
            /// <summary>
            /// After a successful purchase, no purchase item is found.
            /// </summary>
            public static readonly string PurchaseSuccess_NoPurchaseItemError = "購入成功_購入アイテム無しエラー";
        }


    }

    /// <summary>
    /// ダイアログ文字列
    /// </summary>
    public static partial class Dialogs
    {
        /// <summary>
        /// パーミッション
        /// </summary>
        public static class Permission
        {
            /// <summary>
            /// ストレージアクセス
            /// </summary>
            public static class ExtStorage
            {
                /// <summary>
                /// タイトル
                /// </summary>
                public static readonly string TITLE = " ";
                /// <summary>
                /// メッセージ
                /// </summary>
                public static readonly string MSG = "ファイルアクセスが許可されていない為、\n" +
                    "これ以上アプリケーションを実行できません。\n" +
                    "システムの「設定」からサモンズボードのファイルアクセスを許可した上でアプリケーションを再起動してください。";
            }
        }

        /// <summary>
        /// 利用規約ダイアログ
        /// </summary>
        public static class AgreementDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "サモンズボード利用規約";

            /// <summary>
            /// サブタイトル
            /// </summary>
            public static readonly string SUB_TITLE = "(エンド・ユーザー使用許諾契約書)";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "サモンズボードをご利用いただくには、\n「利用規約」に同意していただく必要があります。\n\n「利用規約」をご確認のうえ、「同意する」\nボタンを押して、ゲームをお楽しみください。";

            /// <summary>
            /// Label for the terms button. It is the same word that EXPLAIN wraps in 「」 when asking
            /// the user to check the terms before pressing agree.
            /// </summary>
            public static readonly string BUTTON_AGREEMENT = "利用規約";
        }

        /// <summary>
        /// バトル Apボタンダイアログ
        /// </summary>
        public static class ApConfirmDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "AP消費選択";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "APを消費して攻撃します。";

            /// <summary>
            /// 【通常】ボタン
            /// </summary>
            public static readonly string BUTTON_NORMAL = "通常";

            /// <summary>
            /// 【全力】ボタン
            /// </summary>
            public static readonly string BUTTON_ALL = "全力";

            /// <summary>
            /// 矢印1本用説明
            /// </summary>
            public static class Arrow1
            {
                /// <summary>
                /// Arrow1 holds its description as four separate fields rather than one sentence.
                /// Joined in order EXPLAIN1 to EXPLAIN4 they read "APを1個消費通常の攻撃力".
                /// </summary>
                public static readonly string EXPLAIN1 = "APを";
                /// <summary>
                /// The count piece. Between Arrow1, Arrow2 and Arrow3 only this piece and EXPLAIN4
                /// differ (1, 2 and 3 AP).
                /// </summary>
                public static readonly string EXPLAIN2 = "1個";
                /// <summary>
                /// Same literal in all three Arrow classes.
                /// </summary>
                public static readonly string EXPLAIN3 = "消費";
                /// <summary>
                /// One AP shows normal attack power. These are display strings only; no multiplier
                /// is read from them.
                /// </summary>
                public static readonly string EXPLAIN4 = "通常の攻撃力";
            }

            /// <summary>
            /// 矢印2本用説明
            /// </summary>
            public static class Arrow2
            {
                /// <summary>
                /// Same text as Arrow1.EXPLAIN1. Each Arrow class keeps its own copy, so editing
                /// one leaves the others unchanged.
                /// </summary>
                public static readonly string EXPLAIN1 = "APを";
                /// <summary>
                /// Two AP consumed.
                /// </summary>
                public static readonly string EXPLAIN2 = "2個";
                /// <summary>
                /// Same literal as the other Arrow classes' EXPLAIN3.
                /// </summary>
                public static readonly string EXPLAIN3 = "消費";
                /// <summary>
                /// Two AP show 2.5x attack; the figure exists here only as text.
                /// </summary>
                public static readonly string EXPLAIN4 = "2.5倍の攻撃力";
            }

            /// <summary>
            /// 矢印3本用説明
            /// </summary>
            public static class Arrow3
            {
                /// <summary>
                /// Same opening piece as the other two Arrow classes.
                /// </summary>
                public static readonly string EXPLAIN1 = "APを";
                /// <summary>
                /// Three AP consumed.
                /// </summary>
                public static readonly string EXPLAIN2 = "3個";
                /// <summary>
                /// Same literal as the other Arrow classes' EXPLAIN3.
                /// </summary>
                public static readonly string EXPLAIN3 = "消費";
                /// <summary>
                /// Three AP show 4x attack. Across the three classes the shown strength goes
                /// normal, 2.5x, 4x.
                /// </summary>
                public static readonly string EXPLAIN4 = "4倍の攻撃力";
            }
        }

        /// <summary>
        /// アセットダウンロードダイアログ
        /// </summary>
        public static class AssetDownloadDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "ゲームデータ取得中";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "最新のデータを読み込んでいます。";

            /// <summary>
            /// 注意書き
            /// </summary>
            public static readonly string ATTENTION = "※ 3G回線ではしばらく時間が\n掛かることがあります ※";
        }

        /// <summary>
        /// チュートリアル:実行禁止ダイアログ
        /// </summary>
        public static class TutorialNoticeDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string Title = "注意事項";

            /// <summary>
            /// 本文
            /// </summary>
            public static readonly string Body = "なんらかの理由によりガチャが停止している場合、" +
                                                    "ガチャをまわさずにチュートリアルが進行します。\n" +
                                                    "その場合、チュートリアル終了後、" +
                                                    "ガチャの停止が解除されていればまわすことができます。\n" +
                                                    "ただし、まわし直すことはできません。\n\n" +
                                                    "新しいデータの取得があった場合、\n" +
                                                    "「確定」ができない場合があります。";
        }

        /// <summary>
        /// バトル 乱入者ボーナスダイアログ
        /// </summary>
        public static class BattleIntruderRewardDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "乱入者ボーナス";

            /// <summary>
            /// 報酬テキスト
            /// </summary>
            public static readonly string REWARD_TITLE = "乱入者ボーナスを入手しました!";
        }

        /// <summary>
        /// バトル設定ダイアログ
        /// </summary>
        public static class BattleOptionDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "バトル";

            /// <summary>
            /// コンテンツ タイプ表示
            /// </summary>
            public static readonly string CONTENTS_TYPE = "タイプ表示";

            /// <summary>
            /// コンテンツ 特殊能力表示
            /// </summary>
            public static readonly string CONTENTS_ABILITY = "特殊能力表示";

            /// <summary>
            /// コンテンツ フラッシュ演出
            /// </summary>
            public static readonly string CONTENTS_FLASH = "フラッシュ演出";

            /// <summary>
            /// コンテンツ コンボ演出スキップ
            /// </summary>
            public static readonly string CONTENTS_COMBO = "コンボ演出スキップ";

            /// <summary>
            /// コンテンツ 簡易エフェクト
            /// </summary>
            public static readonly string CONTENTS_SIMPLE = "簡易エフェクト";

            /// <summary>
            /// コンテンツ スキルカットイン
            /// </summary>
            public static readonly string CONTENTS_CUTIN = "スキルカットイン";

            /// <summary>
            /// コンテンツ 矢印表示
            /// </summary>
            public static readonly string CONTENTS_ARROW = "矢印表示";

            /// <summary>
            /// コンテンツ バトル加速状態
            /// </summary>
            public static readonly string CONTENTS_BTLSPEED = "倍速モード";

            /// <summary>
            /// コンテンツ スキル制御
            /// </summary>
            public static readonly string CONTENTS_AUTO_SKILL = "スキルの使用";

            /// <summary>
            /// コンテンツ ボス戦停止
            /// </summary>
            public static readonly string CONTENTS_BOSS_STOP = "ボス戦停止";

            /// <summary>
            /// コンテンツ Auto
            /// </summary>
            public static readonly string BUTTON_AUTO_PLAY = "Autoプレイ";

            /// <summary>
            /// コンテンツ 覚醒カットイン
            /// </summary>
            public static readonly string CONTENTS_AWAKEN_CUTIN = "覚醒カットイン";
        }

        /// <summary>
        /// バトル 異系ダイアログ
        /// </summary>
        public static class BattleUserDialog
        {
            /// <summary>
            /// BETラベル
            /// </summary>
            public static readonly string BET_LABEL = "VSチケットを何枚BETしますか?";

            /// <summary>
            /// 報酬BPラベル
            /// </summary>
            public static readonly string REWARD_BP_TITLE = "獲得可能BP";
            /// <summary>
            /// Label for obtainable gacha points, alongside REWARD_BP_TITLE for BP.
            /// </summary>
            public static readonly string REWARD_GP_TITLE = "獲得ガチャポイント";
        }

        /// <summary>
        /// チャレンジダンジョン配置状況ダイアログ
        /// </summary>
        public static class BreakChallengeDungeonDialog
        {
            /// <summary>
            /// 配置モンスターラベル
            /// </summary>
            public static readonly string DECK_ROOT_TITLE = "▼モンスター編成▼";

            /// <summary>
            /// 勝利条件ラベル
            /// </summary>
            public static readonly string WIN_RULE_TITLE = "▼勝利条件▼";
        }

        /// <summary>
        /// ダンジョン潜入ダイアログ
        /// </summary>
        public static class BreakDungeonDialog
        {
            /// <summary>
            /// 出現モンスター一覧
            /// </summary>
            public static readonly string APPEARANCE_UNIT = "▼一部登場モンスター▼";

            /// <summary>
            /// 潜入文言
            /// </summary>
            public static readonly string CAPTION = "このダンジョンに潜入しますか？";

            /// <summary>
            /// 回数消費説明
            /// </summary>
            public static readonly string ConsumeOnClear = "\n^02※潜入回数はクリア時に消費します※";

            /// <summary>
            /// 回数回復説明
            /// </summary>
            public static readonly string RecoverInOneDay = "\n※このダンジョンの潜入回数は1日で回復します※";

            /// <summary>
            /// 期間終了説明
            /// </summary>
            public static readonly string LimitedPeriodCaption = CAPTION + ConsumeOnClear + "\n※このダンジョンの潜入回数は回復しません※";

            /// <summary>
            /// 回数制限（1日限定）説明
            /// </summary>
            public static readonly string LimitedDailyCaption = CAPTION + ConsumeOnClear + RecoverInOneDay;

            /// <summary>
            /// 期間終了無効ラベル
            /// </summary>            
            public static readonly string LimitedNgPeriod = "^02" + "※潜入回数が残り0のため潜入できません※";

            /// <summary>
            /// 回数制限（1日内）無効ラベル
            /// </summary>
            public static readonly string LimitedNgDaily = LimitedNgPeriod + RecoverInOneDay;

        }

        /// <summary>
        /// テクニカルダンジョン潜入ダイアログ
        /// </summary>
        public static class BreakTechnicalDungeonDialog
        {
            /// <summary>
            /// 潜入文言
            /// </summary>
            public static readonly string EXPLAIN = "^15" + "このダンジョンに潜入しますか?";

            /// <summary>
            /// 期間終了説明
            /// </summary>
            public static readonly string LimitedPeriodExplain = EXPLAIN + BreakDungeonDialog.ConsumeOnClear + "\n※このダンジョンの潜入回数は回復しません※";

            /// <summary>
            /// 回数制限（1日限定）説明
            /// </summary>
            public static readonly string LimitedDailyExplain = EXPLAIN + BreakDungeonDialog.ConsumeOnClear + BreakDungeonDialog.RecoverInOneDay;
            
            /// <summary>
            /// 禁止能力所持説明
            /// </summary>
            public static readonly string NG_INHIBITED_ABILITY_TITLE = "^02" + "▼禁止能力モンスターが含まれています▼";

            /// <summary>
            /// 禁止能力所持説明
            /// </summary>
            public static readonly string NG_INHIBITED_ABILITY_EXPLAIN = "^02" + "この能力を持つモンスターは潜入できません。";

            /// <summary>
            /// 禁止能力所持説明 ※覚醒時
            /// </summary>
            public static readonly string NG_INHIBITED_ABILITY_EXPLAIN_AWAKEN = "\n※覚醒モンスターの能力も含まれます※";

            /// <summary>
            /// 禁止能力補足
            /// </summary>
            public static readonly string NG_INHIBITED_ABILITY = "▼禁止能力▼";

            /// <summary>
            /// 指定能力未所持説明
            /// </summary>
            public static readonly string NG_NECESSARY_ABILITY_TITLE = "^02" + "▼指定能力を持たないモンスターが含まれています▼";

            /// <summary>
            /// 指定能力未所持説明
            /// </summary>
            public static readonly string NG_NECESSARY_ABILITY_EXPLAIN = "^02" + "指定能力を持たないモンスターは潜入できません。";

            /// <summary>
            /// 指定能力未所持補足
            /// </summary>
            public static readonly string NG_NECESSARY_ABILITY = "▼必要能力▼";

            /// <summary>
            /// 許可外能力所持説明
            /// </summary>
            public static readonly string NG_LIMITED_ABILITY_TITLE = "^02" + "▼能力を持つモンスターが多すぎます▼";

            /// <summary>
            /// 許可外能力所持説明
            /// </summary>
            public static readonly string NG_LIMITED_ABILITY_EXPLAIN = "^02" + "許可能力モンスターの数がオーバーしています。";

            /// <summary>
            /// 許可外能力所持補足
            /// </summary>
            public static readonly string NG_LIMITED_ABILITY = "▼許可能力▼";

            /// <summary>
            /// 禁止タイプ所持説明
            /// </summary>
            public static readonly string NG_INHIBITED_TYPE_TITLE = "^02" + "▼禁止タイプモンスターが含まれています▼";

            /// <summary>
            /// 禁止タイプ所持説明
            /// </summary>
            public static readonly string NG_INHIBITED_TYPE_EXPLAIN = "^02" + "このタイプを持つモンスターは潜入できません。";

            /// <summary>
            /// 指定タイプ未所持説明
            /// </summary>
            public static readonly string NG_NECESSARY_TYPE_TITLE = "^02" + "▼指定タイプを持たないモンスターが含まれています▼";

            /// <summary>
            /// 指定タイプ未所持説明
            /// </summary>
            public static readonly string NG_NECESSARY_TYPE_EXPLAIN = "^02" + "指定タイプを持たないモンスターは潜入できません。";

            /// <summary>
            /// 許可外タイプ所持説明
            /// </summary>
            public static readonly string NG_LIMITED_TYPE_TITLE = "^02" + "▼指定タイプを持つモンスターが多すぎます▼";
            
            /// <summary>
            /// 許可外タイプ所持説明
            /// </summary>
            public static readonly string NG_LIMITED_TYPE_EXPLAIN = "^02" + "指定タイプモンスターの数がオーバーしています。";

            /// <summary>
            /// 禁止属性所持説明
            /// </summary>
            public static readonly string NG_INHIBITED_ATTR_TITLE = "^02" + "▼禁止属性モンスターが含まれています▼";

            /// <summary>
            /// 禁止属性所持説明
            /// </summary>
            public static readonly string NG_INHIBITED_ATTR_EXPLAIN = "^02" + "この属性を持つモンスターは潜入できません。";

            /// <summary>
            /// 指定属性未所持説明
            /// </summary>
            public static readonly string NG_NECESSARY_ATTR_TITLE = "^02" + "▼指定属性以外のモンスターが含まれています▼";

            /// <summary>
            /// 指定属性未所持無効説明
            /// </summary>
            public static readonly string NG_NECESSARY_ATTR_EXPLAIN = "^02" + "指定属性以外のモンスターは潜入できません。";

            /// <summary>
            /// レアリティ過多説明
            /// </summary>
            public static readonly string NG_LIMITED_RARITY_TITLE = "^02" + "▼指定レアリティのモンスターが多すぎます▼";

            /// <summary>
            /// レアリティ過多説明
            /// </summary>
            public static readonly string NG_LIMITED_RARITY_EXPLAIN = "^02" + "指定レアリティのモンスターの数が\nオーバーしています。";

            /// <summary>
            /// 上限レアリティ超過説明
            /// </summary>
            public static readonly string NG_RARITY_HIGH_TITLE = "^02" + "▼指定レアリティ以外のモンスターが含まれています▼";

            /// <summary>
            /// 上限レアリティ超過説明
            /// </summary>
            public static readonly string NG_RARITY_HIGH_EXPLAIN = "^02" + "指定レアリティ以外のモンスターは潜入できません。";

            /// <summary>
            /// 下限レアリティ不足説明
            /// </summary>
            public static readonly string NG_RARITY_LOW_TITLE = "^02" + "▼指定レアリティ以外のモンスターが含まれています▼";

            /// <summary>
            /// 下限レアリティ不足説明
            /// </summary>
            public static readonly string NG_RARITY_LOW_EXPLAIN = "^02" + "指定レアリティ以外のモンスターは潜入できません。";

            /// <summary>
            /// コスト過多説明
            /// </summary>
            public static readonly string NG_LIMITED_COST_TITLE = "^02" + "▼指定コストモンスターが多すぎます▼";
            
            /// <summary>
            /// コスト過多説明
            /// </summary>
            public static readonly string NG_LIMITED_COST_EXPLAIN = "^02" + "指定コストモンスターの数がオーバーしています。";
        }


        /// <summary>
        /// クリアボーナスダイアログ
        /// </summary>
        public static class ClearBonusDialog
        {
            /// <summary>
            /// ボックスラベル
            /// </summary>
            public static readonly string BOX_LABEL = "※お知らせBOXから受け取れます※";
        }

        /// <summary>
        /// 属性相性ダイアログ
        /// </summary>
        public static class ExplainAttrDialog
        {
            /// <summary>
            /// タイトル欄
            /// </summary>
            public static readonly string TITLE_LABEL = "属性相性";
        }

        /// <summary>
        /// 陣形変更ダイアログ
        /// </summary>
        public static class FormationDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "配置変更";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "モンスターを移動させて配置を変えよう！";
        }

        /// <summary>
        /// ギルド加入申請ダイアログ
        /// </summary>
        public static class GuildJoinGameDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "ギルド加入申請";

            /// <summary>
            /// 表示ラベル2
            /// </summary>
            public static readonly string LABEL2 = "このギルドに加入申請しますか?";
        }

        /// <summary>
        /// ギルド加入時の強化表示
        /// </summary>
        public static class GuildJoinWithBuffDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string ATK_TITLE = "攻撃力";

            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string CRIT_TITLE = "クリティカル";
        }

        /// <summary>
        /// ギルドメンバーダイアログ
        /// </summary>
        public static class GuildMemberDialog
        {
            /// <summary>
            /// ラストログインラベル
            /// </summary>
            public static readonly string LAST_LOGIN_TITLE = "ラストログイン";
        }

        /// <summary>
        /// ギルド方針ダイアログ
        /// </summary>
        public static class GuildMessageDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "方針を選択";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "単語は合計16文字まで組み合わせ可能です";
        }

        /// <summary>
        /// ギルド就任文言
        /// </summary>
        public static class GuildBecomeMasterDialog
        {
            /// <summary>
            /// Message that the user has been appointed guild master; a single line with no
            /// placeholders.
            /// </summary>
            public static readonly string EXPLAIN = "ギルドマスターに任命されました！";
        }


        /// <summary>
        /// オプション設定ダイアログ
        /// </summary>
        public static class OptionDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "オプション";

            /// <summary>
            /// システムボタン
            /// </summary>
            public static readonly string BUTTON_SYSTEM = "システム";

            /// <summary>
            /// バトルボタン
            /// </summary>
            public static readonly string BUTTON_BATTLE = "バトル";
        }

        /// <summary>
        /// プライバシー・ポリシー
        /// </summary>
        public static class PolicyDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "プライバシー・ポリシー";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "サモンズボードをお楽しみいただくにあたり、\nお客様にご提供いただく情報と\n情報の取り扱いについて、\nプライバシー・ポリシーを定めております。\n\nまた、情報の取り扱いについて、\n一部情報が更新されておりますので、\nプライバシー・ポリシーをご確認いただき、\n情報の取り扱いに同意いただける方は、\n「同意する」からお進みください。";

            /// <summary>
            /// プライバシー・ポリシーボタンラベル
            /// </summary>
            public static readonly string BUTTON_POLICY = "プライバシー・ポリシー";
        }

        /// <summary>
        /// アプリ内課金ダイアログ
        /// </summary>
        public static class PurchaseDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "年齢を選択してください";

            /// <summary>
            /// 選択ボタン ～15歳
            /// </summary>
            public static readonly string BUTTON_UNDER16 = "〜15歳";

            /// <summary>
            /// 選択ボタン 16歳~19歳
            /// </summary>
            public static readonly string BUTTON_UNDER20 = "16歳〜19歳";

            /// <summary>
            /// 選択ボタン 20歳～
            /// </summary>
            public static readonly string BUTTON_OVER20 = "20歳以上";

            /// <summary>
            /// 説明文 ～15歳
            /// </summary>
            public static readonly string EXPLAIN_UNDER16 = "(1ヶ月 5,000円まで)";

            /// <summary>
            /// 説明文 16歳~19歳
            /// </summary>
            public static readonly string EXPLAIN_UNDER20 = "(1ヶ月 20,000円まで)";

            /// <summary>
            /// 説明文 20歳～
            /// </summary>
            public static readonly string EXPLAIN_OVER20 = "(制限なし)";
        }

        /// <summary>
        /// データリカバリダイアログ
        /// </summary>
        public static class RecoveryDataDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "データ修復";

            /// <summary>
            /// 注意事項
            /// </summary>
            public static readonly string EXPLAIN = "保存されたデータを一旦削除して再取得します。\n" +
                "プレイ中に強制終了が頻発するなど\n" +
                "保存データの破損が考えられる場合に限り、\n" +
                "行ってください。\n\n\n\n\n\n\n\n\n\n\n\n" +
                "データの修復を行いますか？";

            /// <summary>
            /// サブタイトル
            /// </summary>
            public static readonly string SUB_TITLE = "※ランクや光結晶、所有モンスター等の\n　プレイデータは削除されません。\n" +
                                                        "※ダンジョンに潜入中の場合、強制的に退出させられます\n" +
                                                        "※保存された以下の情報は初期化されます。\n" +
                                                        "^2・ソート情報\n" +
                                                        "・モンスター編成情報\n" +
                                                        "・探索情報\n" +
                                                        "・メール既読情報\n" +
                                                        "・オプション設定情報\n" +
                                                        "・システム情報";
        }

        /// <summary>
        /// 新規登録停止中ダイアログ
        /// </summary>
        public static class RegisterTempStopDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "新規利用停止中";

            /// <summary>
            /// 内容
            /// </summary>
            public static readonly string LABEL = "現在、新規利用を停止しております\n時間をあけてから再度お試しください";
        }

        /// <summary>
        /// ルーレット
        /// </summary>
        public static class RouletteResultDialog
        {
            /// <summary>
            /// Same literal as ClearBonusDialog.BOX_LABEL but a separate field, so either dialog's
            /// text can be changed without touching the other.
            /// </summary>
            public static readonly string BOX_LABEL = "※お知らせBOXから受け取れます※";
        }

        /// <summary>
        /// ソートカスタムダイアログ
        /// </summary>
        public static class SortCustomDialog
        {
            /// <summary>
            /// タイトルダイアログ
            /// </summary>
            public static readonly string TITLE = "表示順を選んでください";
        }

        /// <summary>
        /// ソートカスタム選択ダイアログ
        /// </summary>
        public static class SortSelectCustomDialog
        {
            /// <summary>
            /// 順番ボタン
            /// </summary>
            public static readonly string ORDER_1 = "第1優先";
            /// <summary>
            /// Second to fifth priority labels continuing ORDER_1; five priority levels in all,
            /// each numbered in its own text.
            /// </summary>
            public static readonly string ORDER_2 = "第2優先";
            /// <summary>
            /// Third priority label.
            /// </summary>
            public static readonly string ORDER_3 = "第3優先";
            /// <summary>
            /// Fourth priority label.
            /// </summary>
            public static readonly string ORDER_4 = "第4優先";
            /// <summary>
            /// Fifth priority label, the last of the series.
            /// </summary>
            public static readonly string ORDER_5 = "第5優先";

            /// <summary>
            /// 優先順位ラベル
            /// </summary>
            public static readonly string PRIORITY = "編成中を優先";

        }

        /// <summary>
        /// 表示フィルターダイアログ
        /// </summary>
        public static class FilterDialog
        {
            /// <summary>
            /// 登録ボタン
            /// </summary>
            public static readonly string BUTTON_OPTION = "登録";

            /// <summary>
            /// 非表示ボタン
            /// </summary>
            public static readonly string Invisible = "非表示";

            /// <summary>
            /// 表示ボタン
            /// </summary>
            public static readonly string Visible = "表示";

            /// <summary>
            /// ソウルタグ
            /// </summary>
            public static readonly string Badge = "ソウル";

            /// <summary>
            /// ソウルタグ注釈
            /// </summary>
            public static readonly string BadgeExplain = "※モンスターが所持するソウルのみ表示されます";

            /// <summary>
            /// ソウル 非表示
            /// </summary>
            public static readonly string BadgeNoList = "ソウルを持つモンスターがいません";
        }

        /// <summary>
        /// ソートプライオリティダイアログ
        /// </summary>
        public static class SortPriorityDialog
        {
            /// <summary>
            /// ボタン 解放
            /// </summary>
            public static readonly string AwakenDash = "解放";

            /// <summary>
            /// ボタン 覚醒
            /// </summary>
            public static readonly string Awaken = "覚醒";
        }
        /// <summary>
        /// ダンジョンフィルターダイアログ
        /// </summary>
        public static class DungeonFilterDialog
        {
            /// <summary>
            /// ラベル 難易度
            /// </summary>
            public static readonly string DifficultyTitle = "難易度";

            /// <summary>
            /// 難易度 選択
            /// </summary>
            public static readonly string[] Difficulties = { "易", "普", "難", "極", "冥", "神" };

            /// <summary>
            /// 優先度 選択
            /// </summary>
            public static readonly string[] Priorities = {
                "クリア済みダンジョン", "開催中ダンジョン", "開放済みダンジョン", "入坑終了ダンジョン"
            };

            /// <summary>
            /// ボタン 難易度非表示
            /// </summary>
            public static readonly string Invisible = "OFF";

            /// <summary>
            /// ボタン 難易度表示
            /// </summary>
            public static readonly string Visible = "ON";
        }

        /// <summary>
        /// システムオプションダイアログ
        /// </summary>
        public static class SystemOptionDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "システム";

            /// <summary>
            /// 音楽 ボタン
            /// </summary>
            public static readonly string SOUND = "音楽";

            /// <summary>
            /// 効果音 ボタン
            /// </summary>
            public static readonly string SE = "効果音";

            /// <summary>
            /// プッシュ通知
            /// </summary>
            public static readonly string PUSH = "Push通知";

            /// <summary>
            /// 左持ち
            /// </summary>
            public static readonly string LEFT_HAND = "左持ち";

            /// <summary>
            /// 省電力
            /// </summary>
            public static readonly string ECO = "省電力";

            /// <summary>
            /// 演出スキップ
            /// </summary>
            public static readonly string SKIP = "演出スキップ";

            /// <summary>
            /// WEB表示スキップ
            /// </summary>
            public static readonly string WEBSKIP = "WEB表示スキップ";

        }

        /// <summary>
        /// 協力マップオプションダイアログ
        /// </summary>
        public static class CoopOptionDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "協力マップ";
            /// <summary>
            /// 天候
            /// </summary>
            public static readonly string WEATHER = "天候アニメーション";
            /// <summary>
            /// 通信頻度
            /// </summary>
            public static readonly string COMM = "通信頻度";
            /// <summary>
            /// マップの拡大縮小
            /// </summary>
            public static readonly string MapZoom = "マップの拡大縮小";
        }

        /// <summary>
        /// 時間選択ダイアログ
        /// </summary>
        public static class TimeSelectDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "探索時間選択";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN = "探索時間を選択してください。";

            /// <summary>
            /// 【１時間】ボタン
            /// </summary>
            public static readonly string BUTTON_1 = "1時間";
            /// <summary>
            /// 【３時間】ボタン
            /// </summary>
            public static readonly string BUTTON_2 = "3時間";
            /// <summary>
            /// 【５時間】ボタン
            /// </summary>
            public static readonly string BUTTON_3 = "5時間";
            /// <summary>
            /// 【１０時間】ボタン
            /// </summary>
            public static readonly string BUTTON_4 = "10時間";
            /// <summary>
            /// 【２０時間】ボタン
            /// </summary>
            public static readonly string BUTTON_5 = "20時間";
        }

        /// <summary>
        /// モンスターBOX上限ダイアログ
        /// </summary>
        public static class UnitBoxLimitDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "モンスターBOXが一杯です";

            /// <summary>
            /// 説明
            /// </summary>
            public static readonly string EXPLAIN_C = "BOXを拡張するか、モンスター育成、宝玉化、\n売却を行ってBOXを空けてください。";

            /// <summary>
            /// 【BOX拡張】ボタン
            /// </summary>
            public static readonly string BUTTON_01 = "BOX拡張";

            /// <summary>
            /// 【モンスター】ボタン 1行目
            /// </summary>
            public static readonly string BUTTON_02_1 = "モンスタ";
            /// <summary>
            /// 【モンスター】ボタン 2行目
            /// </summary>
            public static readonly string BUTTON_02_2 = "ー";
        }

        /// <summary>
        /// モンスター確認ダイアログ
        /// </summary>
        public static class UnitConfirmDialog
        {
            // 属性インライン
            public static readonly string[] SubAttrInline =
            {
                "^15", "^15",
                "^02", "^02",
                "^15", "^15",
                "^20", "^20",
                "^15", "^15",
                "^16", "^16",
                "^15", "^15",
                "^46", "^46",
                "^15", "^15",
                "^19", "^19"
            };

            /// <summary>
            /// Returns the inline marker for a sub-attribute at a level. The table is flat with
            /// GameUtility.SUB_ATTR_LV_MAX slots per attribute, and levels count from 1 within each
            /// block. Level 0 yields string.Empty without reading the table. Callers must keep attr
            /// and lv within the 20 entries of SubAttrInline.
            /// </summary>
            public static string GetSubAttrInline(int attr, int lv)
            {
                // This early return keeps lv - 1 from reaching -1 in the index below. Without it,
                // lv 0 with attr 0 would index -1 and throw IndexOutOfRangeException.
                if (lv == 0) return string.Empty;
                // Row-major lookup: attr selects a block of SUB_ATTR_LV_MAX entries and lv - 1
                // selects within it. For instance, if SUB_ATTR_LV_MAX were 2, attr 3 with lv 2
                // reads index 3 * 2 + 2 - 1 = 7. An index of 20 or more throws
                // IndexOutOfRangeException.
                return SubAttrInline[attr * GameUtility.SUB_ATTR_LV_MAX + lv - 1];
            }


            /// <summary>
            /// バッジ補足ラベル
            /// </summary>
            public static readonly string BADGE_EXPLAIN = "モンスターに引き継がれるソウル";

            /// <summary>
            /// バッジ補足注意
            /// </summary>
            public static readonly string BADGE_OPEN_EXPLAIN = "※カクチョウでソウルスロットが開放されます※";

            /// <summary>
            /// 副属性Lv上昇注釈
            /// </summary>
            public static readonly string SubAttrLevelUp = "※副属性がLEVEL UPします※";
            /// <summary>
            /// Four-argument template: {0}{1} before the arrow and {2}{3} after it, each pair
            /// closed by "^15". For example, Format(SubAttrLevelUpFormat, "a", "b", "c", "d")
            /// yields "[ab^15→cd^15]".
            /// </summary>
            public static readonly string SubAttrLevelUpFormat = "[{0}{1}^15→{2}{3}^15]";
            /// <summary>
            /// Two-argument form without the arrow: Format(SubAttrLevelUpNewFormat, "a", "b")
            /// yields "[ab^15]".
            /// </summary>
            public static readonly string SubAttrLevelUpNewFormat = "[{0}{1}^15]";

            /// <summary>
            /// 宝玉育成素材確認
            /// </summary>
            public static readonly string JewelCompositionConfirmBody = "選択した宝玉を育成素材に使います。";
        }

        /// <summary>
        /// 宝玉化ダイアログ
        /// </summary>
        public static class JewelizeConfirmDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string Title = "モンスター宝玉化確認";

            /// <summary>
            /// 本文
            /// </summary>
            public static readonly string Body = "本当によろしいですか?";

            /// <summary>
            /// 宝玉化完了
            /// </summary>
            public static readonly string Done = "モンスターを宝玉化しました";

            /// <summary>
            /// 宝玉化ラベル
            /// </summary>
            public static readonly string Jewelize = "宝玉化";

            /// <summary>
            /// ソウル持ち入り合成
            /// </summary>
            public static readonly string CautionSoulUnit = "※ソウルを所有しているモンスターはソウルを宝玉化して消えます※";

            /// <summary>
            /// 売却用Unit入り合成
            /// </summary>
            public static readonly string CautionSellUnit = "※売却用モンスターが含まれています※";

            /// <summary>
            /// レベル2以上Unit入り合成
            /// </summary>
            public static readonly string CautionLeveledUnit = "※レベル2以上のモンスターが含まれています※";

            /// <summary>
            /// スキル合成
            /// </summary>
            public static readonly string CautionSkillUnit = "※スキルは宝玉化しません※";

            /// <summary>
            /// タマペン合成
            /// </summary>
            public static readonly string CautionSkillEggUnit = "※タマペンは宝玉化しません※";
        }

        /// <summary>
        /// Texts for the dialog where the user enters how many jewels to consume. Several are
        /// templates, and some count-style bodies share identical literals while remaining separate
        /// fields.
        /// </summary>
        public static class JewelConsumeInputDialog
        {
            /// <summary>
            /// One argument placed after the 【宝玉】 prefix and before "消費個数".
            /// </summary>
            public static readonly string InputTitle = "【宝玉】{0} 消費個数";
            /// <summary>
            /// One argument, shown inside the parenthesis "(宝玉1個→{0})" on the second line.
            /// </summary>
            public static readonly string InputBody = "消費する宝玉の数を入力してください。\n(宝玉1個→{0})";

            /// <summary>
            /// Label for the number of jewels owned.
            /// </summary>
            public static readonly string OwnedJewelTitle = "宝玉所持数";
            /// <summary>
            /// Label for what remains until Lv.MAX, paired with the EXP unit below.
            /// </summary>
            public static readonly string ExpInputRemainedExpTitle = "Lv.MAXまで";
            /// <summary>
            /// Unit text shown with the remaining-experience value.
            /// </summary>
            public static readonly string ExpInputRemainedExpUnit = "EXP";
            /// <summary>
            /// Title for the soul-level count.
            /// </summary>
            public static readonly string BadgeInputCountTitle = "ソウルLv.";
            /// <summary>
            /// Two arguments printed as "{0}/{1}", so 3 and 5 give "3/5". The literal is identical
            /// to SkillUpInputCountBody but kept as a separate field.
            /// </summary>
            public static readonly string BadgeInputCountBody = "{0}/{1}";
            /// <summary>
            /// Unit text for the soul count.
            /// </summary>
            public static readonly string BadgeCountUnit = "1Lv";
            /// <summary>
            /// States a maximum of 10 in its text only; this string enforces no limit.
            /// </summary>
            public static readonly string SkillUpInputBody = "消費する宝玉の数を入力してください。\n(最大10個)";
            /// <summary>
            /// Title for the skill-level count.
            /// </summary>
            public static readonly string SkillUpInputCountTitle = "スキルLv.";
            /// <summary>
            /// Two arguments printed as "{0}/{1}", the same shape as BadgeInputCountBody.
            /// </summary>
            public static readonly string SkillUpInputCountBody = "{0}/{1}";
            /// <summary>
            /// Concatenated once at initialization into "{0}【{1}】^15まで". It takes two arguments,
            /// with the second shown inside 【】.
            /// </summary>
            public static readonly string AttrInputRemainedExpTitle = "{0}【{1}】" + "^15" + "まで";
            /// <summary>
            /// Same argument shape as the title above, but it uses "^00" and ends "までに\n必要な数", so
            /// the output spans two lines.
            /// </summary>
            public static readonly string AttrInputArrowBody = "{0}【{1}】" + "^00" + "までに\n必要な数";
            /// <summary>
            /// Five markers; valid indices are 0 to 4, and any other index throws
            /// IndexOutOfRangeException.
            /// </summary>
            public static readonly string[] AttrInputArrowInlines =
                {
                    "^39", "^35", "^29", "^01", "^43"
                };

        }

        /// <summary>
        /// 探索結果ダイアログ
        /// </summary>
        public static class UnitExploreDialog
        {
            /// <summary>
            /// タイトル
            /// </summary>
            public static readonly string TITLE = "探索結果";
        }

        /// <summary>
        /// ユーザーID表示
        /// </summary>
        public static class UserIdDialog
        {
            /// <summary>
            /// 【ユーザーID確認】
            /// </summary>
            public static readonly string TITLE = "ユーザーID確認";

            /// <summary>
            /// 【あなたのユーザーID】
            /// </summary>
            public static readonly string EXPLAIN = "あなたのユーザーIDです";

            /// <summary>
            /// 【コピー】ボタン
            /// </summary>
            public static readonly string BUTTON_COPY = "コピー";
        }

        /// <summary>
        /// ギルド勧誘会
        /// </summary>
        public static class GuildJoinPromotion
        {
            /// <summary>
            /// ギルドに入ると、
            /// </summary>
            public static readonly string LABEL1 = "ギルドに入ると、ギルド強化によって";

            /// <summary>
            /// モンスターのステータスの強化
            /// </summary>
            public static readonly string LABEL2 = "モンスターのステータスの強化";

            /// <summary>
            /// ができるよ！
            /// </summary>
            public static readonly string LABEL3 = "ができるよ！";

        }

        /// <summary>
        /// 編成名ダイアログ
        /// </summary>
        public static class DeckNameDialog
        {
            /// <summary>
            /// 編成名を変える
            /// </summary>
            public static readonly string Title = "編成名を変える";

            /// <summary>
            /// 文字列見出し
            /// </summary>
            public static readonly string Explain = "編成名は10文字まで入力できます";

            /// <summary>
            /// 無効な名前
            /// </summary>
            public static readonly string InvalidName = "無効な名前です。\n別の名前を入力してください。";
        }


        /// <summary>
        /// Templates shared by several gacha dialogs. Error1 and Error2 are formatted by
        /// PremiumGachaDialog, LoginBonusGachaDialog and GachaMissionGachaDialog during their own
        /// static initialization. Changing these two templates therefore alters those classes'
        /// Error arrays.
        /// </summary>
        public static class CommonGachaDialog
        {
            /// <summary>
            /// {0} appears twice, and a single argument fills both. With "プレミアムガチャ" the result
            /// reads "プレミアムガチャを回す条件を\n満たしましたが、\n現在プレミアムガチャは停止中です。".
            /// </summary>
            public static readonly string Error1 = "{0}を回す条件を\n満たしましたが、\n現在{0}は停止中です。";
            /// <summary>
            /// Second message of the pair, also repeating {0}. It tells the user that logging in
            /// again after the gacha resumes brings up the guide.
            /// </summary>
            public static readonly string Error2 = "{0}が再開された後に\n再ログインすることで\n{0}への案内が出ます。";

            /// <summary>
            /// Same literal as TutorialNoticeDialog.Title but a separate field.
            /// </summary>
            public static readonly string NoticeTitle = "注意事項";
            /// <summary>
            /// The "^15" marker held as a named value; the same literal also appears inside several
            /// templates in this file.
            /// </summary>
            public static readonly string NoticeDefaultInline = "^15";

            /// <summary>
            /// A newline, the "^12" marker, a row of dashes and a newline. When concatenated
            /// between two texts it therefore sits on its own line.
            /// </summary>
            public static readonly string NoticeSeparator = "\n^12------------------------------------------------\n";

            /// <summary>
            /// Message shown when data could not be obtained.
            /// </summary>
            public static readonly string DataNotFoundError = "データが取得できませんでした";

            /// <summary>
            /// Message that the gacha has been updated.
            /// </summary>
            public static readonly string GachaUpdatedBody = "ガチャが更新されました";

            /// <summary>
            /// The total-limit and daily-limit errors share this same title text; only their bodies
            /// differ.
            /// </summary>
            public static readonly string ExtraGachaTotalLimitErrorTitle = "ガチャ回数オーバー";
            /// <summary>
            /// Body for exceeding the count allowed over the whole period.
            /// </summary>
            public static readonly string ExtraGachaTotalLimitErrorBody = "期間中に回せるガチャ回数をオーバーしています";

            /// <summary>
            /// Same title literal as ExtraGachaTotalLimitErrorTitle, kept separate.
            /// </summary>
            public static readonly string ExtraGachaDailyLimitErrorTitle = "ガチャ回数オーバー";
            /// <summary>
            /// Daily-limit body, which adds a note after a blank line that the count limit recovers
            /// in one day.
            /// </summary>
            public static readonly string ExtraGachaDailyLimitErrorBody = "1日に回せるガチャ回数をオーバーしています。\n\n※ガチャ回数制限は1日で回復します。";

            /// <summary>
            /// Three arguments: {0} is what gets consumed, {1} is the amount between "^02" and
            /// "^15", and {2} is the gacha name. Format(ExtraGachaConfirmBody, "X", 3, "Y") gives
            /// "Xを^023^15消費してYを回しますか?", with marker and amount adjacent.
            /// </summary>
            public static readonly string ExtraGachaConfirmBody = "{0}を" +
                    "^02" + "{1}" + "^15" + "消費して{2}を回しますか?";
            /// <summary>
            /// Free variant with one argument, the gacha name: "無料で{0}を回しますか?".
            /// </summary>
            public static readonly string ExtraGachaConfirmBodyForFree = "無料で{0}を回しますか?";
        }

        /// <summary>
        /// プレミアムガチャダイアログ
        /// </summary>
        public static class PremiumGachaDialog
        {
            /// <summary>
            /// Two halves meant to surround a value. Joining index 0, a rank such as "50" and index
            /// 1 reads "プレイヤーランクが50になりました!".
            /// </summary>
            public static readonly string[] RankExplain = { "プレイヤーランクが", "になりました!" };
            /// <summary>
            /// Same two-part split, used around a play-day count.
            /// </summary>
            public static readonly string[] DayExplain = { "サモンズボードのプレイ日数が", "になりました!" };
            /// <summary>
            /// Fixed explanation text spread over three lines by embedded newlines.
            /// </summary>
            public static readonly string Explain   = "1度もGETしていないレアモンスターが\n的中するプレミアムガチャを\n1度だけ回せます!!";
            /// <summary>
            /// Button label for spinning.
            /// </summary>
            public static readonly string Button    = "まわす";
            /// <summary>
            /// Caution text made of two starred notes across three lines.
            /// </summary>
            public static readonly string Caution   = "※すべてGETしたことがある場合は重複します※\n※プレミアムガチャは本ダイアログから\n1度だけ回せます※";

            /// <summary>
            /// Must stay above Error, because static field initializers run in textual order. If
            /// Error came first, GachaName would still be null there and string.Format would insert
            /// an empty string.
            /// </summary>
            public static readonly string GachaName = "プレミアムガチャ";
            /// <summary>
            /// Two-element array built once from CommonGachaDialog.Error1 and Error2, giving both
            /// messages with this class's GachaName substituted.
            /// </summary>
            public static readonly string[] Error = { string.Format(CommonGachaDialog.Error1, GachaName),
                                                      string.Format(CommonGachaDialog.Error2, GachaName) };
        }

        /// <summary>
        /// ガチャ画面ダイアログ
        /// </summary>
        public static class MarketDialog
        {
            /// <summary>
            /// Asset fetch failure message, suggesting the user retry somewhere with better
            /// reception.
            /// </summary>
            public static readonly string AssetBundleError = "データ取得に失敗しました。\n電波状況の良いところで再度お試しください。";
            /// <summary>
            /// Title used when the gacha is stopped.
            /// </summary>
            public static readonly string GachaErrorTitle  = "ガチャ停止中";
            /// <summary>
            /// Body for the stopped gacha, saying tickets will be sent via the notice mail.
            /// </summary>
            public static readonly string GachaErrorExplain = "現在ガチャは停止中です。\nお知らせメールにてガチャチケットを\n送付させていただきます。";
        }

        /// <summary>
        /// パック回しダイアログ
        /// </summary>
        public static class PackageGachaDialog
        {
            /// <summary>
            /// Title of the package gacha dialog.
            /// </summary>
            public static readonly string Title    = "パッケージガチャ";
            /// <summary>
            /// Explanation split over two lines.
            /// </summary>
            public static readonly string Explain  = "パッケージアイテムのガチャを\n回します。";
        }

        /// <summary>
        /// ログインボーナスガチャダイアログ
        /// </summary>
        public static class LoginBonusGachaDialog
        {
            /// <summary>
            /// Title and GachaName hold the same literal in separate fields.
            /// </summary>
            public static readonly string Title    = "ログインボーナスガチャ";
            /// <summary>
            /// Explanation split over two lines.
            /// </summary>
            public static readonly string Explain  = "ログインボーナスのガチャを\n回します。";
            /// <summary>
            /// Must precede Error for the same initialization-order reason as
            /// PremiumGachaDialog.GachaName.
            /// </summary>
            public static readonly string GachaName = "ログインボーナスガチャ";
            /// <summary>
            /// Same construction as PremiumGachaDialog.Error, with this class's GachaName filling
            /// both templates.
            /// </summary>
            public static readonly string[] Error = { string.Format(CommonGachaDialog.Error1, GachaName),
                                                      string.Format(CommonGachaDialog.Error2, GachaName) };
        }

        /// <summary>
        /// ミッション報酬ガチャダイアログ
        /// </summary>
        public static class GachaMissionGachaDialog
        {
            /// <summary>
            /// Title of the reward gacha dialog; its text differs from GachaName below.
            /// </summary>
            public static readonly string Title    = "ガチャ報酬";
            /// <summary>
            /// Single-line explanation.
            /// </summary>
            public static readonly string Explain  = "報酬のガチャを回します。";
            /// <summary>
            /// Name substituted into the shared templates; must stay above Error.
            /// </summary>
            public static readonly string GachaName = "報酬のガチャ";
            /// <summary>
            /// Built once from CommonGachaDialog.Error1 and Error2 with GachaName.
            /// </summary>
            public static readonly string[] Error = { string.Format(CommonGachaDialog.Error1, GachaName),
                                                      string.Format(CommonGachaDialog.Error2, GachaName) };
            /// <summary>
            /// Written out directly rather than from the shared templates, so edits to
            /// CommonGachaDialog do not reach it. Its first element matches Error[0] for this
            /// GachaName. The second instead directs the user to the gacha ticket sent to the
            /// notice box.
            /// </summary>
            public static readonly string[] ErrorMail = {"報酬のガチャを回す条件を\n満たしましたが、\n現在報酬のガチャは停止中です。",
                                                         "報酬のガチャが再開された後に\nお知らせBOXに送付されている\nガチャチケットを使用してください。" };
        }

        /// <summary>
        /// ログインボーナス受け取り確認ダイアログ
        /// </summary>
        public static class LoginStampDialog
        {
            /// <summary>
            /// Message that the bonus has already been delivered to the notice box.
            /// </summary>
            public static readonly string BonusAlreadyReceived = "ボーナスはお知らせBOXに配布済みです";
            /// <summary>
            /// Message for missing bonus data, stating that the game returns to the title.
            /// </summary>
            public static readonly string BonusInfoNotFound = "ボーナスデータが存在しません。\nタイトルに戻ります。";
        }

        /// <summary>
        /// 次回ログインボーナスダイアログ
        /// </summary>
        public static class NextLoginBonusDialog
        {
            /// <summary>
            /// Title of the next login bonus dialog.
            /// </summary>
            public static readonly string Title    = "次回ログインボーナス";
            /// <summary>
            /// Short caption announcing what is received next time.
            /// </summary>
            public static readonly string Explain  = "次回はこれをGET!";
        }

        /// <summary>
        /// 時間帯ログインボーナスダイアログ
        /// </summary>
        public static class LoginBonusStaminaRecoverDialog
        {
            /// <summary>
            /// Title for the time-slot login-bonus stamina recovery.
            /// </summary>
            public static readonly string Title               = "時間帯ログボスタミナ全回復!";
            /// <summary>
            /// One argument, {0}, placed where the text gives the time after which the next
            /// recovery is possible. It is followed by a "^02"-prefixed note, after a blank line,
            /// saying this recovery cannot be carried over and stocked.
            /// </summary>
            public static readonly string ExplainTemplate     = "スタミナを回復しますか?\n\n次回は{0}以降に回復できます。\n\n" +
                                                                             "^02"  + "※ログボ回復は持越して複数をストック\nできません※";
            /// <summary>
            /// Button label for recovering.
            /// </summary>
            public static readonly string Recover             = "回復する";
            /// <summary>
            /// Success template whose {0} sits in the same "次回は{0}以降" position as in
            /// ExplainTemplate.
            /// </summary>
            public static readonly string SuccessTemplate     = "スタミナが回復しました。\n\n次回は{0}以降に回復できます。";
            /// <summary>
            /// Message when stamina is already full; no placeholders.
            /// </summary>
            public static readonly string StaminaMax          = "スタミナはすでに回復しています。";
            /// <summary>
            /// Template for when the recovery has already been used, again with {0} in the
            /// "次回は{0}以降" position.
            /// </summary>
            public static readonly string NeedWaitTemplate    = "すでにログボ回復済みです。\n\n次回は{0}以降に回復できます。";
            /// <summary>
            /// Fixed question offering a login-bonus recovery up to the stamina limit; no
            /// placeholders.
            /// </summary>
            public static readonly string DungeonRecover      = "ログボ回復を使用してスタミナを上限まで回復させることができます。\nスタミナを回復させますか?";
            /// <summary>
            /// Begins with a newline, so appending it to another message puts the "^02"-marked note
            /// on a line of its own.
            /// </summary>
            public static readonly string Recoverable         = "\n" + "^02" + "※ログボ回復が使用可能です※";
        }

        /// <summary>
        /// ダンジョンダイアログ
        /// </summary>
        public static class DungeonDialog
        {
            /// <summary>
            /// Starts with a newline and places {0} inside 「」. For example, "X" gives
            /// "\n「X」を開放します。".
            /// </summary>
            public static readonly string AdditionalMissionExplain = "\n「{0}」を開放します。";
        }

        /// <summary>
        /// 光結晶照会ダイアログ
        /// </summary>
        public static class StoneRecoverDialog
        {
            /// <summary>
            /// Title of the confirmation.
            /// </summary>
            public static readonly string ConsumeStoneConfirmTitle = "確認";
            /// <summary>
            /// Concatenated once from StringUtility.STONE_NAME followed by "^02{0}個^15" and the
            /// question. It takes one argument, the count: formatting with 5 gives STONE_NAME then
            /// "^025個^15を使用します。". STONE_NAME becomes part of the format string, so any braces in it
            /// would be parsed as placeholders.
            /// </summary>
            public static readonly string ConsumeStoneConfirmBody = StringUtility.STONE_NAME + "^02" + "{0}個" + "^15" + "を使用します。\n\n本当によろしいですか?";
        }

        /// <summary>
        /// プレミアムログインボーナスダイアログ
        /// </summary>
        public static class PremiumLoginBonusDialog
        {
            /// <summary>
            /// Title of the premium login bonus dialog.
            /// </summary>
            public static readonly string Title = "プレミアムログインボーナス";
            /// <summary>
            /// Four arguments: the day number, then progress as {1}/{2}, then {3} on its own line.
            /// For example, 3, 3, 7 and "note" give "3日目プレミアムログインボーナスを受け取ります。(3/7日)\nnote".
            /// </summary>
            public static readonly string ReceivedExplain = "{0}日目プレミアムログインボーナスを受け取ります。({1}/{2}日)\n{3}";
            /// <summary>
            /// Note, prefixed with "^02", that items were delivered to the notice box.
            /// </summary>
            public static readonly string MailBox = "^02" + "※お知らせBOXに配布済みです※";
            /// <summary>
            /// Note, prefixed with "^02", that light crystals were already delivered.
            /// </summary>
            public static readonly string Stone = "^02" + "※光結晶は配布済みです※";
        }

        /// <summary>
        /// 協力マップ選択ロビー参加確認ダイアログ
        /// </summary>
        public static class CoopLobbyJoinConfirmDialog
        {
            /// <summary>
            /// Title for confirming the chosen lobby.
            /// </summary>
            public static readonly string Title = "選択ロビー確認";
            /// <summary>
            /// One argument, the lobby name, shown inside 【】.
            /// </summary>
            public static readonly string Body = "【{0}】に参加しますか?";
            /// <summary>
            /// Button label for joining.
            /// </summary>
            public static readonly string Join = "参加";
        }

        /// <summary>
        /// 協力マップマッチング完了ダイアログ
        /// </summary>
        public static class CoopMatchingCompletedDialog
        {
            /// <summary>
            /// Title shown once matching completes.
            /// </summary>
            public static readonly string Title = "マッチング完了！";
            /// <summary>
            /// Concatenated body: two lines about being able to play the co-op map, a blank line,
            /// then a question about playing now.
            /// </summary>
            public static readonly string Body = "協力マップを\nプレイできるようになりました！\n\n" +
                                                    "協力マップを今すぐプレイしますか?";
        }

        /// <summary>
        /// 協力マップルーム作成ダイアログ
        /// </summary>
        public static class CoopRoomCreateDialog
        {
            /// <summary>
            /// Title asking for confirmation before creating a room.
            /// </summary>
            public static readonly string ConfirmTitle = "ルーム作成確認";
            /// <summary>
            /// Confirmation question; no placeholders.
            /// </summary>
            public static readonly string ConfirmBody = "ルームを作成しますか?";
            /// <summary>
            /// Title after the room has been created.
            /// </summary>
            public static readonly string SuccessTitle = "ルーム作成完了";
            /// <summary>
            /// Concatenated two-line body telling the user to share the room code with friends.
            /// </summary>
            public static readonly string SuccessBody = "ルームコードを友達に教えて、\n" +
                                                        "一緒にマップを攻略しよう!";
            /// <summary>
            /// Note that the room code can also be checked after entering.
            /// </summary>
            public static readonly string SuccessCaution = "※ルームコードは入室後にも確認可能です※";
            /// <summary>
            /// Copy button label, the same literal as UserIdDialog.BUTTON_COPY but a separate
            /// field.
            /// </summary>
            public static readonly string Copy = "コピー";
            /// <summary>
            /// Button label for creating.
            /// </summary>
            public static readonly string Create = "作成";
            /// <summary>
            /// Button label for entering the room.
            /// </summary>
            public static readonly string Enter = "入室";
        }
    }
}
