/*
 * Message record with begin and end strings, text, and an optional url that HasUrl checks.
 */
using System;

[Serializable]
public class ScrollInfoModel {
	public string beginAt;
	public string endAt;
	public string msg;
	public string url;

	public bool HasUrl {
		get { return !string.IsNullOrEmpty(url); }
	}
}
