//***********************************************************
// 文字列ユーティリティ
//***********************************************************
//-----------------------------------------------------------
// Created:2015/10/8
//-----------------------------------------------------------
using UnityEngine;

public static partial class StringUtility
{
    #region ユーザー情報関連
    /// <summary>
    /// Nested static classes group the user-information strings by screen section, and every member
    /// is static readonly, so each value is set once when its class is first used and cannot be
    /// reassigned afterwards.
    /// </summary>
    public static class UserInfo
    {
        // ナビボタン
        public static readonly string GoToUserInfo = "ユーザー情報";

        /// <summary>実績</summary>
        public static class Achievement
        {
            /// <summary>
            /// The title and message below form one pair. The NAMES table that follows is a
            /// two-dimensional array: column 0 holds the achievement label and column 1 its unit,
            /// so NAMES[0,0] is 通算プレイ日数 and NAMES[0,1] is 日. Its row count comes from GetLength(0),
            /// not Length, because Length counts both columns.
            /// </summary>
            public static readonly string LOAD_ERROR_TITLE = "ユーザー実績";
            public static readonly string LOAD_ERROR_MESSAGE = "実績の取得に失敗しました。";

            // タイトル、単位
            public static readonly string[,] NAMES =
            {
                { "通算プレイ日数", "日" },
                { "獲得したモンスターの種類", "種" },
                { "獲得した石版のかけら", "個" },
                { "累計獲得コイン", "枚" },
                { "累計獲得GP", "GP" },
                { "累計獲得VSチケット", "枚" },
                { "累計消費スタミナ", "スタミナ" },
                { "ダンジョンの累計撃破モンスター", "体" },
                { "モンスター探索回数", "回" },
                { "モンスター進化回数", "回" },
                { "ダンジョンクリア回数", "回" },
                { "ダンジョンフロアのクリア種類", "フロア" },
                { "ダンジョンノーコンクリア回数", "回" },
                { "神級クリア回数", "回" },
                { "神級フロアのノーコンクリア種類", "フロア" },
                { "滅級クリア回数", "回" },
                { "滅級フロアのノーコンクリア種類", "フロア" },
                { "ランバト 最高個人順位", "位" },
                { "ランバト 最高ギルド順位", "位" },
                { "ランバト 対戦数", "回" },
                { "ランバト 勝利数", "回" },
                { "ランバト 獲得最高クラス", "クラス" },
                { "ランバト 累計獲得BP", "BP" },
                { "モンスター討伐 最大ダメージ", "ダメージ" },
                { "モンスター討伐 最大累計ダメージ", "ダメージ" },
                { "モンスター討伐 累計チャレンジ回数", "回" },
                { "モンスター討伐 累計同行メンバー回数", "回" },
                { "モンスター討伐 とどめ回数", "回" },
                { "協力マップ 累計マップクリア退室回数", "回" },
                { "協力マップ 累計マップクリア退室種類", "種" },
                { "協力マップ 累計エール送信回数", "回" },
                { "協力マップ 累計エール受信回数", "回" },
                { "協力マップ 累計獲得CP", "CP" },
                { "協力マップ 1マップ内での最大獲得CP", "CP" },
                { "協力マップ 空きマスクリア回数", "回" },
                { "協力マップ 砦ボス累計チャレンジ回数", "回" },
                { "協力マップ 砦ボスとどめ回数", "回" },
                { "協力マップ 累計バトル回数", "回" },
                { "協力マップ 累計マッチング人数", "人" },
            };
        }

        /// <summary>称号</summary>
        public static class Cognomen
        {
            /// <summary>
            /// This title and message form one pair, in the same shape as the Achievement
            /// load-error pair, but they are tied to saving a title change.
            /// </summary>
            public static readonly string SAVE_ERROR_TITLE = "ユーザー称号";
            public static readonly string SAVE_ERROR_MESSAGE = "称号変更に失敗しました。";

            public static readonly string GET_NEW = "新しい称号を入手しました！";
            public static readonly string SELECT_LABEL = "付けたい称号を選んでください";
            public static readonly string NAME = "称号";
            /// <summary>
            /// Static field initializers run in textual order, so NAME must stay above this line;
            /// moved below it, NAME would still be null here and the result would be ":" instead of
            /// 称号:. In the CONJUNCTIONS array that follows, the integer given to each entry does
            /// not match its array position (7 comes first, 1 second), so an array index must not
            /// be used in place of that number.
            /// </summary>
            public static readonly string NAME_TITLE = NAME + ":";
            // 接続詞
            public static readonly UserCognomenMasterModel[] CONJUNCTIONS =
            {
              new UserCognomenMasterModel(7,"と"), new UserCognomenMasterModel(1, "な"), new UserCognomenMasterModel(2,"に"),
              new UserCognomenMasterModel(3,"の"), new UserCognomenMasterModel(4, "は"), new UserCognomenMasterModel(5, "も"),
              new UserCognomenMasterModel(13,"を"), new UserCognomenMasterModel(12,"が"), new UserCognomenMasterModel(6, "で"),
              new UserCognomenMasterModel(9,"から"), new UserCognomenMasterModel(8,"ぽい"),
              new UserCognomenMasterModel(10,"的"), new UserCognomenMasterModel(11,"・"),
            };
        }
        /// <summary>勲章</summary>
        public static class Emblem
        {
            /// <summary>
            /// This error pair mirrors the one in Cognomen, with the emblem wording.
            /// </summary>
            public static readonly string SAVE_ERROR_TITLE = "ユーザー勲章";
            public static readonly string SAVE_ERROR_MESSAGE = "勲章変更に失敗しました。";

            public static readonly string GET_NEW = "新しい勲章を入手しました！";
            public static readonly string SELECT_LABEL = "付けたい勲章を選んでください";
            public static readonly string NAME = "勲章";
            /// <summary>
            /// Built from NAME in the same way as in Cognomen, so NAME must be declared first; the
            /// result is 勲章:.
            /// </summary>
            public static readonly string NAME_TITLE = NAME + ":";
        }
    }
    #endregion ユーザー情報関連
}
