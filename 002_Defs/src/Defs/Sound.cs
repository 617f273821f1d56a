/*
 * Groups BGM ids for the menu and coop menu screens.
 */
namespace Defs
{
	public static class Sound
	{
		public static class Bgm
		{
			public static readonly int Menu = 94;
			public static readonly int MenuCoop = 100;
		}
	}
}
