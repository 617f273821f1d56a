/*
 * Sends a fixed cheat log line and log event through TdConsole, only when the CheatInfo bit is
 * enabled.
 */
namespace WelroRo
{
public class TdCheatInfo {
	public static void Send(string info) {
		if (!WelroRo.TreasureDataManager.CanSendLog(WelroRo.TreasureDataManager.TdLog.CheatInfo)) {
			return;
		}
		WelroRo.TdConsole.Instance.Log("cheet log=XXX", null, null);
		WelroRo.TdConsole.Instance.SendLog ("Log", false, true, null, "CheetInfo", null, null);
	}
}
}
