// Stand-in for the Unity engine (UnityEngine.SceneManagement): the code has `using` lines for it but uses its own SceneManager.
namespace UnityEngine.SceneManagement
{
    internal struct Scene { }
}
