using System;

/// <summary>
/// User get mails request parameters.
/// </summary>
public class UserGetMailsRequestParams {
	/// <summary>
	/// Both fields go into the mail request path; time is formatted with GameUtility.ParseDate.
	/// </summary>
	public DateTime time;
	public int limit;

	public string GetTime() {
		return GameUtility.ParseDate(time);
	}
}
