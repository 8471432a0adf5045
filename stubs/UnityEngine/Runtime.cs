// Stand-in for the Unity engine (UnityEngine): time, application, screen, input, logging and the
// script attributes. What the player machine would tell is chosen by the Host.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Frames run so far; it never goes back, not even when the host is reset.
        /// </summary>
        public static int frameCount { get; internal set; }

        /// <summary>
        /// Game seconds since the host was reset.
        /// </summary>
        public static float time { get; internal set; }

        public static float deltaTime
        {
            get { return Host.FrameTime; }
        }
    }

    public enum SystemLanguage
    {
        English,
        Russian,
        Unknown,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised for every message that Debug logs.
        /// </summary>
        public static event LogCallback logMessageReceived;

        public static bool isPlaying
        {
            get { return Host.IsPlaying; }
        }

        public static bool isMobilePlatform
        {
            get { return Host.IsMobilePlatform; }
        }

        public static string persistentDataPath
        {
            get { return Host.PersistentDataPath; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Host.SystemLanguage; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Host.InternetReachability; }
        }

        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Asks the host to end the player.
        /// </summary>
        public static void Quit()
        {
            Host.HasQuit = true;
        }

        internal static void Log(object message, LogType type)
        {
            var text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type + ": " + text);
            logMessageReceived?.Invoke(text, string.Empty, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(message, LogType.Error);
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return Host.ScreenWidth; }
        }

        public static int height
        {
            get { return Host.ScreenHeight; }
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        Escape,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// The input of the current frame, as the host pressed it.
    /// </summary>
    public static class Input
    {
        internal static KeyCode[] Keys = new KeyCode[0];
        internal static Touch[] Touches = new Touch[0];

        public static int touchCount
        {
            get { return Touches.Length; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Keys.Contains(key);
        }

        /// <summary>
        /// Virtual buttons of the default input settings: "Cancel" is the Escape key.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            if (buttonName != "Cancel")
            {
                throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            }

            return GetKeyDown(KeyCode.Escape);
        }

        public static Touch GetTouch(int index)
        {
            return Touches[index];
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    /// <summary>
    /// AddComponent adds the named components first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;

        public RequireComponent(params Type[] requiredComponents)
        {
            Types = requiredComponents;
        }
    }

    /// <summary>
    /// AddComponent refuses a second component of this kind on one object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public int order { get; set; }
    }
}
