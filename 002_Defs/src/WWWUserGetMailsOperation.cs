/*
 * Fetches a user's mails. SetParams must run before Routine, which adds "/", the time from
 * GameUtility.ParseDate, "/" and the limit to the GetCUS() text and sends it as getUserMails.
 * Decode parses the reply into jsonData and returns its code, and GetVals exposes its vals.
 */
using System.Text;

/// <summary>
/// WWWUser get mails operation.
/// </summary>
public class WWWUserGetMailsOperation : WWWOperation
{
	public WWWUserGetMailsResultModel jsonData;
	private UserGetMailsRequestParams parameters;

	#region WWWOperation

	public override void Routine() {
		StringBuilder request = new StringBuilder(GetCUS());
		request.Append("/");
		request.Append(GameUtility.ParseDate(parameters.time));
		request.Append("/");
		request.Append(parameters.limit);
		StartRequest("getUserMails", request.ToString());
	}
	
	protected override WWW_ERROR_CODE Decode(string json) {
		jsonData = JSONSerializer.Deserialize<WWWUserGetMailsResultModel>(json);
		return jsonData.code;
	}
	
	public override object GetVals() {
		return jsonData.vals;
	}

	#endregion
	#region Public

	public void SetParams(UserGetMailsRequestParams parameters_) {
		parameters = parameters_;
	}

	#endregion
}
