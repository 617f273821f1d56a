namespace Defs
{
	public static class Button
	{
		/// <summary>
		/// Dialog button backgrounds; the number is the one in the sprite name dialog_b0N.
		/// </summary>
		public enum BgColors
		{
			Green = 1,
			Red = 2
		}
	}
}
