/*
 * Static class holding one read-only value, the login bonus gacha asset id.
 */
namespace Defs
{
	[System.Serializable]
	public static class LoginBonus
	{
		public static readonly int GachaAssetId = 1;
	}
}
