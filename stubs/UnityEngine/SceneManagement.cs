// Stand-in for the engine's scene management (UnityEngine.SceneManagement): a scene loads at the
// start of the next frame through the builder the host registered under its name.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;
        readonly string sceneName;

        internal Scene(int handle, string name)
        {
            this.handle = handle;
            sceneName = name;
        }

        public string name => sceneName;

        public GameObject[] GetRootGameObjects()
        {
            var handle = this.handle;
            return Engine.live.OfType<GameObject>()
                .Where(go => !go.destroyed && go.transform.parent == null && go.sceneHandle == handle)
                .ToArray();
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => Engine.activeScene;

        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next) => activeSceneChanged?.Invoke(previous, next);

        internal static void Reset() => activeSceneChanged = null;
    }
}
