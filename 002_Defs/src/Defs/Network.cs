/*
 * Holds the interval between offline checks, fixed at 5.0.
 */
namespace Defs
{
	public static class Network
	{
		public static readonly float OfflineCheckInterval = 5.0f;
	}
}
