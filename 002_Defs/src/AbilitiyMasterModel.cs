/// <summary>
/// Abilitiy master model.
/// </summary>
public class AbilitiyMasterModel
{
	public string name;
	public string description;
}
