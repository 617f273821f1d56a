/// <summary>
/// 文字列を処理するユーティリティ
/// </summary>
public static partial class StringUtility
{
    /// <summary>
    /// タイトル文字列
    /// </summary>
    public static class Title
    {
        /// <summary>
        /// アセットバンドル
        /// </summary>
        public static class AssetBundle
        {
			/// <summary>
			/// アセットバンドルのタイトル
			/// </summary>
			public static readonly string DOWNLOAD_TITLE = "データダウンロード/キャッシュ削除";
            /// <summary>
            /// ダウンロード
            /// </summary>
            public static readonly string DOWNLOAD = "ダウンロード";
            /// <summary>
            /// キャッシュ削除
            /// </summary>
            public static readonly string CACHE_CLEAR = "キャッシュ削除";

            /// <summary>
            /// ダウンロードを行うか
            /// </summary>
            public static readonly string DO_DOWNLOAD_MESSAGE = "ダウンロードを行いますか?\n^02※Wi-Fi環境にて、約{0}分かかります";
            /// <summary>
            /// ダウンロードを行うか　ダウンロードするものがない
            /// </summary>
            public static readonly string DO_DOWNLOAD_NO_MESSAGE = "未取得のデータが存在しません";
            /// <summary>
            /// キャッシュ削除を行うか
            /// </summary>
            public static readonly string CACHE_CLEAR_MESSAGE = "端末内のゲームデータを削除しますか？";
            /// <summary>
            /// 正常に削除時のメッセージ
            /// </summary>
            public static readonly string SUCCESS_CACHE_CLEAR = "正常に削除しました。";
			/// <summary>
			/// 説明
			/// </summary>
			public static readonly string DOWNLOAD_EXPLAIN = "データダウンロード\n"
															+ "ゲーム内に登場するモンスターや\n"
                                                            + "ダンジョンなど、最新の各種ゲームデータを\n"
                                                            + "一括でダウンロードします。\n"
                                                            + "^2"
                                                            + "※あらかじめダウンロードすることで、\n"
                                                            + "ゲーム内の処理を速くできる場合があります。\n"
                                                            + "※端末の空き容量を可能な限り空けてから実行してください(推奨2GB以上の空き容量)。\n"
                                                            + "※通信容量が非常に大きいため、Wi-Fiなど通信の安定した環境で実行してください。\n"
			                                                + "^15\n"
			                                                + "キャッシュ削除\n"
			                                                + "端末内のゲームデータを削除します。\n"
			                                                + "^2"
			                                                + "※別途、削除されたゲームデータを再度ダウンロードする場合がございます。\n";
		
		}
        /// <summary>
        /// 利用規約
        /// </summary>
        public static class Agreement
        {
            /// <summary>
            /// 利用規約の同意を求める
            /// </summary>
            public static readonly string AGREEMENT_01 = "サモンズボードをプレイするには、利用規約の同意が必要です。";
            /// <summary>
            /// 確認されましたか
            /// </summary>
            public static readonly string AGREEMENT_02 = "利用規約を確認されましたか？";
        }
        /// <summary>
        /// プライバシー・ポリシー
        /// </summary>
        public static class Policy
        {
            /// <summary>
            /// プライバシー・ポリシーの同意を求める
            /// </summary>
            public static readonly string POLICY_01 = "サモンズボードをプレイするには、プライバシー・ポリシーの同意が必要です。";
            /// <summary>
            /// 確認されましたか
            /// </summary>
            public static readonly string POLICY_02 = "プライバシー・ポリシーを確認されましたか？";
        }
    }
}
