/// <summary>
/// User get mails result model.
/// </summary>
public class UserGetMailsResultModel {
	/// <summary>
	/// Mails in the order the server returns them.
	/// </summary>
	public UserMailModel[] mails;
}
