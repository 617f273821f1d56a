// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction (listeners are taken; nothing here invokes them).
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        public void AddListener(UnityAction call) { }
    }
}
