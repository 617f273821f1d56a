// Stand-in for the Unity engine (UnityEngine.SceneManagement): the code has `using` lines for it but uses its own SceneManager; one scene, always loaded.
namespace UnityEngine.SceneManagement
{
    internal struct Scene
    {
        public bool isLoaded { get { return true; } }
    }
}
