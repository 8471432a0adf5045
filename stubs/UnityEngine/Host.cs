// Stand-in for the Unity player: the host's part. It runs frames with the input of each frame,
// makes scenes from the code registered under their names, turns objects into prefab assets and
// chooses what the player machine would tell (data folder, language, screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();

        /// <summary>
        /// Game seconds of one frame.
        /// </summary>
        public static float FrameTime = 1f / 30f;

        public static bool IsPlaying = true;
        public static bool IsMobilePlatform;
        public static string PersistentDataPath = Path.GetTempPath();
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static NetworkReachability InternetReachability = NetworkReachability.NotReachable;
        public static int ScreenWidth = 1920;
        public static int ScreenHeight = 1080;

        /// <summary>
        /// Whether the pointer of this frame's touch is over UI.
        /// </summary>
        public static bool PointerOverUI;

        /// <summary>
        /// Set when the game asks to quit.
        /// </summary>
        public static bool HasQuit;

        /// <summary>
        /// Destroys every object, forgets the scenes and starts again with the player's defaults
        /// and the given data folder.
        /// </summary>
        public static void Reset(string persistentDataPath)
        {
            foreach (var root in Engine.Roots)
            {
                Engine.DestroyNow(root);
            }

            Engine.Objects.Clear();
            Engine.Coroutines.Clear();
            Engine.Invokes.Clear();
            Engine.Destroys.Clear();
            _scenes.Clear();
            SceneManager.Reset();
            // The new start never shares a frame number with what ran before.
            Time.frameCount++;
            Time.time = 0f;
            FrameTime = 1f / 30f;
            IsPlaying = true;
            IsMobilePlatform = false;
            PersistentDataPath = Directory.CreateDirectory(persistentDataPath).FullName;
            SystemLanguage = SystemLanguage.English;
            InternetReachability = NetworkReachability.NotReachable;
            ScreenWidth = 1920;
            ScreenHeight = 1080;
            PointerOverUI = false;
            HasQuit = false;
        }

        /// <summary>
        /// Registers a scene: loading it runs createObjects, which makes the scene's objects.
        /// </summary>
        public static void RegisterScene(string name, Action createObjects)
        {
            _scenes[name] = createObjects;
        }

        /// <summary>
        /// Makes the object a prefab asset, as when it is saved from the scene into the project: it
        /// leaves the scene, keeps what its components hold, and Instantiate of it gives a scene
        /// object.
        /// </summary>
        public static T MakePrefab<T>(T prefab) where T : Object
        {
            var root = prefab as GameObject ?? ((Component)(Object)prefab).gameObject;

            foreach (var go in Engine.Hierarchy(root))
            {
                go.IsAsset = true;
                Engine.Objects.Remove(go);
                go.Components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => behaviour.StopAllCoroutines());
            }

            return prefab;
        }

        /// <summary>
        /// Runs one frame in which the given keys are pressed.
        /// </summary>
        public static void RunFrame(params KeyCode[] keys)
        {
            Input.Keys = keys;
            Frame();
        }

        /// <summary>
        /// Runs one frame with one finger on the screen.
        /// </summary>
        public static void RunFrame(Touch touch)
        {
            Input.Touches = new[] { touch };
            Frame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; false when it still fails after maxFrames.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Frame();
            }

            return condition();
        }

        internal static Action SceneBuilder(string name)
        {
            Action build;
            return _scenes.TryGetValue(name, out build) ? build : null;
        }

        /// <summary>
        /// A pending scene load, Starts, Updates, due Invokes, coroutines, then the end of the
        /// frame: WaitForEndOfFrame and due Destroys.
        /// </summary>
        private static void Frame()
        {
            Time.frameCount++;
            Time.time += FrameTime;
            SceneManager.LoadPendingScene();

            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(behaviour => behaviour.EnableCalled && !behaviour.Started).ToList()).Count > 0)
            {
                foreach (var behaviour in starting.Where(behaviour => behaviour.EnableCalled && !behaviour.Started))
                {
                    behaviour.Started = true;
                    Engine.Call(behaviour, "Start");
                }
            }

            foreach (var behaviour in Behaviours().Where(behaviour => behaviour.Started && behaviour.EnableCalled))
            {
                Engine.Call(behaviour, "Update");
            }

            foreach (var invocation in Engine.Invokes.Where(invocation => invocation.Time <= Time.time).ToList())
            {
                Engine.Invokes.Remove(invocation);
                if (!invocation.Target.IsDestroyed)
                {
                    Engine.Call(invocation.Target, invocation.Method);
                }
            }

            foreach (var coroutine in Engine.Coroutines.ToList().Where(coroutine => coroutine.IsDue))
            {
                coroutine.Step();
            }

            foreach (var coroutine in Engine.Coroutines.Where(coroutine => coroutine.WaitsForEndOfFrame).ToList()
                .Where(coroutine => coroutine.WaitsForEndOfFrame))
            {
                coroutine.Step();
            }

            foreach (var destroy in Engine.Destroys.Where(destroy => destroy.Value <= Time.time).ToList())
            {
                Engine.Destroys.Remove(destroy);
                Engine.DestroyNow(destroy.Key);
            }

            Engine.Coroutines.RemoveAll(coroutine => coroutine.Stopped);
            Input.Keys = new KeyCode[0];
            Input.Touches = new Touch[0];
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Engine.Objects.ToList().SelectMany(go => go.Components.OfType<MonoBehaviour>()).ToList();
        }
    }
}
