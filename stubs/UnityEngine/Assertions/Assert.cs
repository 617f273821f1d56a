// Stand-in for the Unity engine (UnityEngine.Assertions): the code has `using` lines for it and uses none of its types.
namespace UnityEngine.Assertions
{
    internal static class Assert
    {
    }
}
