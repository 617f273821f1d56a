/*
 * Reports save, load and delete file errors to TdConsole as Error logs tagged with the operation
 * kind; each public method forwards to one sender that first checks the FileAccess bit.
 */
namespace WelroRo
{
public class TdFileAccess {

	private static void SendOfAccess(string _kind, string _path, string _tag, System.Exception e)
	{
		if (!TreasureDataManager.CanSendLog(TreasureDataManager.TdLog.FileAccess)){
			return;
		}
		// The trace is sent only when an exception is given; otherwise it stays null.
		string stacktrace = null;
		if(e != null) {
			stacktrace = e.StackTrace.ToString ();
		}

		TdConsole.Instance.SendLog ("Error"
			, true 
			, true
			, stacktrace
			, "FileError:" + _kind
			, _tag
			, _path
		);
	}
	static public void SendOfSave(string _path, string _tag, System.Exception e) {
		SendOfAccess ("save", _path, _tag, e);
	}
	static public void SendOfLoad(string _path, string _tag, System.Exception e) {
		SendOfAccess ("load", _path, _tag, e);
	}
	static public void SendOfDelete(string _path, string _tag, System.Exception e) {
		SendOfAccess ("delete", _path, _tag, e);
	}
}
}
