namespace Defs
{
	/// <summary>
	/// How the party-assist marks are shown on the deck; the deck edit button steps through the
	/// values in this order and wraps, and the choice is saved as its number.
	/// </summary>
	public enum PtAssistType
	{
		None = 0,
		Simple = 1,
		Detail = 2
	}
}
