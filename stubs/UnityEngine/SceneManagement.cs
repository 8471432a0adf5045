// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are made by the code that
// the Host registered under their names.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public string path
        {
            get { return "Assets/Scenes/" + name + ".unity"; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return name == SceneManager.GetActiveScene().name ? Engine.Roots.ToArray() : new GameObject[0];
        }
    }

    public static class SceneManager
    {
        private static Scene _activeScene = new Scene(string.Empty);
        private static string _pendingScene;
        private static AsyncOperation _pendingOperation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        /// <summary>
        /// Destroys the objects of the open scene, makes the new scene's objects (Awake and
        /// OnEnable once all exist), then raises sceneLoaded. Start comes with the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            var build = Host.SceneBuilder(sceneName);
            if (build == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }

            foreach (var root in Engine.Roots)
            {
                Engine.DestroyNow(root);
            }

            _activeScene = new Scene(sceneName);
            Engine.Loading = true;
            try
            {
                build();
            }
            finally
            {
                Engine.Loading = false;
            }

            foreach (var root in Engine.Roots)
            {
                Engine.Refresh(root);
            }

            sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
        }

        /// <summary>
        /// The scene loads at the start of the next frame.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            _pendingScene = sceneName;
            _pendingOperation = new AsyncOperation();
            return _pendingOperation;
        }

        internal static void LoadPendingScene()
        {
            if (_pendingScene != null)
            {
                var sceneName = _pendingScene;
                var operation = _pendingOperation;
                _pendingScene = null;
                LoadScene(sceneName);
                operation.isDone = true;
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            _pendingScene = null;
            _activeScene = new Scene(string.Empty);
        }
    }
}
