// Stand-in for UnityEngine.SceneManagement: one active scene whose name is StandIn.World.sceneName;
// loading a scene renames it and raises the scene events.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => default;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scene old = default;
            sceneUnloaded?.Invoke(old);
            StandIn.World.sceneName = sceneName;
            activeSceneChanged?.Invoke(old, default);
            sceneLoaded?.Invoke(default, mode);
        }
    }
}
