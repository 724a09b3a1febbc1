// Stand-in for the Unity engine: UnityEngine.SceneManagement. There are no scene files: loading a scene ends the
// current one (every root object not kept by DontDestroyOnLoad is destroyed) and starts an empty scene of that name.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal string m_Name;
        internal int m_BuildIndex;
    }

    public static class SceneManager
    {
        private static Scene s_Active = new Scene { m_Name = "Main", m_BuildIndex = 0 };

        static SceneManager()
        {
            Engine.Resetting += () => s_Active = new Scene { m_Name = "Main", m_BuildIndex = 0 };
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var old = s_Active;
            if (mode == LoadSceneMode.Single)
            {
                Engine.UnloadScene();
                sceneUnloaded?.Invoke(old);
                s_Active = new Scene { m_Name = sceneName, m_BuildIndex = old.m_BuildIndex + 1 };
            }
            sceneLoaded?.Invoke(new Scene { m_Name = sceneName, m_BuildIndex = s_Active.m_BuildIndex }, mode);
        }
    }
}
