// Stand-in for the Unity engine's UnityEngine.SceneManagement: scenes the host registered by name,
// the active scene and the sceneLoaded event.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal string nameValue;

        public string name => nameValue ?? string.Empty;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// The returned Scene carries only a name, unlike Unity's, which also has a build index, a
        /// path and a load state.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { nameValue = Engine.ActiveScene };

        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        internal static void RaiseLoaded(string name)
        {
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded?.GetInvocationList() ?? new System.Delegate[0])
                Engine.Guard(() => handler(new Scene { nameValue = name }, LoadSceneMode.Single));
        }

        internal static void Reset() => sceneLoaded = null;
    }
}
