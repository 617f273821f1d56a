// Stand-in for the Unity engine (UnityEngine.EventSystems): the code has a `using` line for it and uses none of its types.
namespace UnityEngine.EventSystems
{
    internal sealed class EventSystem
    {
    }
}
