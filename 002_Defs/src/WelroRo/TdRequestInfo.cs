/*
 * Logs a request summary into TdConsole's buffer and sends that buffer tagged "RequestInfo", when
 * Request_Info sending is enabled.
 */
using System;
using UnityEngine;

namespace WelroRo
{
	public class TdRequestInfo {

		public TdRequestInfo ()
		{
		}

		/// <summary>
		/// Log runs before SendLog so the summary is part of the sent log. The send uses type
		/// "Log", so LogInfo must also be enabled.
		/// </summary>
		public static void Send (string end_point, int error_code)
		{
			if (!TreasureDataManager.CanSendLog (TreasureDataManager.TdLog.Request_Info)) 
			{
				return;
			}

			string text = String.Format ("TdRequestInfo\nend_point={0}\nerror_code={1}\n", end_point, error_code);
			TdConsole.Instance.Log (text);
			TdConsole.Instance.SendLog ("Log", false, true, null, "RequestInfo", end_point, null);

		}
	} // end class TdRequestInfo
}
