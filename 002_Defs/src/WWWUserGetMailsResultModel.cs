/// <summary>
/// Ww w user get mails result model.
/// </summary>
public class WWWUserGetMailsResultModel : WWWModel {
	/// <summary>
	/// The mail list payload; its code comes from the WWWModel base.
	/// </summary>
	public UserGetMailsResultModel vals;
}
