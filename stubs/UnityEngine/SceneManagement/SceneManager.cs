// Stand-in for the Unity engine: UnityEngine.SceneManagement.SceneManager. There are no scene files: loading a scene
// ends the current one (every root object not kept by DontDestroyOnLoad is destroyed) and starts an empty one.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.UnloadScene();
    }
}
