// Stands in for SmoothMoves' UserTriggerEvent (bone animation for Unity): the event a clip fires, by its tag.
namespace SmoothMoves
{
	public class UserTriggerEvent
	{
		public string tag;
	}
}
