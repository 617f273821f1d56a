/// <summary>
/// Ww w abilitiy model.
/// </summary>
public class WWWAbilitiyModel : WWWModel
{
	/// <summary>
	/// Response payload: an ability's name and description.
	/// </summary>
	public AbilitiyMasterModel vals;
}
