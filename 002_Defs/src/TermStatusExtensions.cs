/// <summary>
/// Counts InTerm and Termless as valid and every other status as invalid.
/// </summary>
public static class TermStatusExtensions
{
	public static bool IsValid(this TermStatus self)
	{
		return self == TermStatus.InTerm || self == TermStatus.Termless;
	}
}
