using UnityEngine;

namespace WelroRo
{
public class TdUtility {
	public delegate void CloseDialogDelegate(bool yes);
	/// <summary>
	/// Show Dialog Contains YES/NO.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="ptr">Ptr.</param>
	public static void Dialog(string title, string message, CloseDialogDelegate ptr){
		Debug.Log("Open Dialog" + title +"\n" + message);
		ptr(true);
	}

	/// <summary>
	/// Log the specified text.
	/// </summary>
	/// <param name="text">Text.</param>
	public static void Log(string text){
		Debug.Log(text);
	}
}
}
