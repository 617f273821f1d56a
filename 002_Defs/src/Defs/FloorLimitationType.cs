namespace Defs
{
	/// <summary>
	/// FloorLimitation.type: how a limited floor counts its plays. Any other type counts them over
	/// the whole period of the limitation.
	/// </summary>
	public enum FloorLimitationType
	{
		Daily = 1
	}
}
