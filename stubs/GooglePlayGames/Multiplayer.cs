// Stands in for the namespace GooglePlayGames.BasicApi.Multiplayer of the Google Play Games plugin: the game names it in a using line and uses none of its types.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>Only here so that the namespace exists in the stand-in assembly.</summary>
	internal static class NamespaceMarker
	{
	}
}
