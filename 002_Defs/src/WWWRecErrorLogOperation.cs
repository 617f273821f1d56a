/*
 * Uploads the saved error logs to recErrLog along with device details. Once the server accepts
 * them, it notifies SaveManager through RecErrorLog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WWWRecErrorLogOperation : WWWSessionOperation
{
	public WWWModel jsonData;

	public override void Routine()
	{
		string deviceModel = SystemInfo.deviceModel;
		string operatingSystem = SystemInfo.operatingSystem;
		string uuid = this.GetUUID().Trim();
		string jsonLogs = this.CreateJsonLogs();
		WWWForm formWithCUS = base.GetFormWithCUS();
		formWithCUS.AddField("osv", operatingSystem);
		formWithCUS.AddField("osn", deviceModel);
		formWithCUS.AddField("duid", uuid);
		formWithCUS.AddField("errMsg", jsonLogs);
		base.StartRequest("recErrLog", formWithCUS);
	}

	/// <summary>
	/// Builds {"logs":[{"code":..,"msg":..},...]} from SaveManager's stored logs. It returns an
	/// empty string when no logs were loaded or when serialising throws.
	/// </summary>
	private string CreateJsonLogs()
	{
		Dictionary<int, string> errorLogs = SaveManager.Instance.LoadErrorLog();
		if (errorLogs == null)
		{
			return string.Empty;
		}
		try
		{
			JSONOutStream jsonoutStream = new JSONOutStream();
			jsonoutStream.List("logs");
			// There is one object per dictionary key, and its code comes from the key. For
			// example, {5:"x"} yields a single entry with code 5 and msg "x".
			foreach (int code in errorLogs.Keys)
			{
				jsonoutStream.Start().Content("code", code).Content("msg", errorLogs[code]).End();
			}
			jsonoutStream.End();
			return jsonoutStream.Serialize();
		}
		catch (Exception)
		{
		}
		return string.Empty;
	}

	/// <summary>
	/// The result is always Normal, whatever code the server sends. SaveManager.RecErrorLog is
	/// called only when that code is Normal.
	/// </summary>
	protected override WWW_ERROR_CODE Decode(string json)
	{
		this.jsonData = JSONSerializer.Deserialize<WWWModel>(json, true);
		if (this.jsonData.code == WWW_ERROR_CODE.Normal)
		{
			SaveManager.Instance.RecErrorLog();
		}
		return WWW_ERROR_CODE.Normal;
	}
}
