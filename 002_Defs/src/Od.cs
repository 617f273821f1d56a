/// <summary>
/// 運営ログ送信フラグ
/// The telemetry flag: a mask of WelroRo.TreasureDataManager.TdLog bits that says which logs may
/// be sent. The title downloads it; until then, and after a return to the title, nothing is sent.
/// </summary>
public static class Od
{
	/// <summary>
	/// 送信してよいログの種類 (TdLog のビット)
	/// </summary>
	public static int sendFlag;

	/// <summary>
	/// 起動時の初期化
	/// </summary>
	public static void Init()
	{
		sendFlag = 0;
	}

	/// <summary>
	/// タイトルに戻った時のリセット。フラグはタイトルで取り直す
	/// </summary>
	public static void Reset()
	{
		sendFlag = 0;
	}
}
