// Stand-in for the Unity engine (UnityEngine): the engine's own bookkeeping behind the object
// model (the objects of the open scene, copies, destruction, coroutines and Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// The live objects of the open scene; prefab assets are not among them.
        /// </summary>
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> Destroys = new List<KeyValuePair<Object, float>>();

        /// <summary>
        /// True while a scene's objects are made: their Awake and OnEnable wait until all exist.
        /// </summary>
        internal static bool Loading;

        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        internal class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
        }

        internal static IEnumerable<GameObject> Roots
        {
            get { return Objects.Where(go => go.transform.parent == null).ToList(); }
        }

        internal static List<GameObject> Hierarchy(GameObject root)
        {
            var result = new List<GameObject> { root };
            for (int i = 0; i < result.Count; i++)
            {
                result.AddRange(result[i].transform.Children.Select(child => child.gameObject));
            }

            return result;
        }

        internal static void Refresh(GameObject root)
        {
            foreach (var behaviour in Hierarchy(root).SelectMany(go => go.Components.OfType<MonoBehaviour>().ToList()))
            {
                behaviour.Refresh();
            }
        }

        /// <summary>
        /// Calls the parameterless method of that name that the most derived class declares.
        /// </summary>
        internal static void Call(MonoBehaviour target, string name)
        {
            var key = target.GetType().FullName + "." + name;
            MethodInfo method;

            if (!_methods.TryGetValue(key, out method))
            {
                for (var type = target.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }

                _methods[key] = method;
            }

            try
            {
                method?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // The script's exception is thrown on to the caller, whereas Unity logs an
                // exception from a script's message method and goes on calling the other scripts.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Copies the whole hierarchy of the original. Serialized fields (public or SerializeField)
        /// are copied, and references into the copied hierarchy point at the copies.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            var copy = CloneObject(source, copies);

            foreach (var pair in copies.Where(pair => pair.Key is Component))
            {
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(field => (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly))
                    {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies));
                    }
                }
            }

            copy.name = source.name + "(Clone)";
            var world = position ?? source.transform.position;
            copy.transform.Link(parent);
            // A world position is turned into a local one by subtracting only the parent's
            // position, so the parent's rotation and scale, which Unity takes into account, play
            // no part here.
            copy.transform.localPosition = worldPositionStays || position.HasValue
                ? world - (parent == null ? Vector3.zero : parent.position)
                : source.transform.localPosition;
            Refresh(copy);

            return (T)copies[original];
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.SetActive(source.activeSelf);
            copies[source] = copy;
            copies[source.transform] = copy.transform;

            foreach (var component in source.Components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                clone.Attach(copy);
                copy.Components.Add(clone);
                copies[component] = clone;
            }

            foreach (var child in source.transform.Children)
            {
                CloneObject(child.gameObject, copies).transform.Link(copy.transform);
            }

            return copy;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            var obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object copy;
                return copies.TryGetValue(obj, out copy) ? copy : obj;
            }

            var array = value as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                }

                return arrayCopy;
            }

            var list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                var listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    listCopy.Add(CopyValue(item, copies));
                }

                return listCopy;
            }

            // Any other reference value, such as an instance of a [Serializable] class, ends up
            // shared by the original and the copy, whereas Unity gives the copy its own instance.
            return value;
        }

        /// <summary>
        /// OnDisable and OnDestroy for each script, then the object counts as null.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }

            var go = obj as GameObject;
            if (go == null)
            {
                var component = (Component)obj;
                if (component is Transform)
                {
                    DestroyNow(component.gameObject);
                    return;
                }

                Kill(component);
                component.gameObject.Components.Remove(component);
                return;
            }

            var hierarchy = Hierarchy(go);
            foreach (var component in hierarchy.SelectMany(item => item.Components.ToList()))
            {
                Kill(component);
            }

            go.transform.parent?.Children.Remove(go.transform);
            foreach (var item in hierarchy)
            {
                item.IsDestroyed = true;
                Objects.Remove(item);
            }
        }

        private static void Kill(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && !behaviour.IsDestroyed)
            {
                if (behaviour.EnableCalled)
                {
                    behaviour.EnableCalled = false;
                    Call(behaviour, "OnDisable");
                }

                behaviour.StopAllCoroutines();

                if (behaviour.Awoken)
                {
                    Call(behaviour, "OnDestroy");
                }
            }

            component.IsDestroyed = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// A running routine: it resumes as its last yielded value says.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal bool Stopped;
        private readonly IEnumerator _routine;
        private object _waitFor;
        private float _resumeTime;
        private int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _routine = routine;
        }

        internal bool WaitsForEndOfFrame
        {
            get { return !Stopped && _waitFor is WaitForEndOfFrame; }
        }

        /// <summary>
        /// True when the routine may go on in this frame's coroutine pass.
        /// </summary>
        internal bool IsDue
        {
            get
            {
                if (Stopped || _frame == Time.frameCount || _waitFor is WaitForEndOfFrame)
                {
                    return false;
                }

                var wait = _waitFor as Coroutine;
                var operation = _waitFor as AsyncOperation;
                return _waitFor is WaitForSeconds ? Time.time >= _resumeTime : wait != null ? wait.Stopped : operation == null || operation.isDone;
            }
        }

        internal void Step()
        {
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch
            {
                Stopped = true;
                // The routine is marked stopped and the exception goes on to the caller, where
                // Unity logs it and ends only that routine.
                throw;
            }

            if (!more)
            {
                Stopped = true;
                return;
            }

            _waitFor = _routine.Current;
            _frame = Time.frameCount;
            var seconds = _waitFor as WaitForSeconds;
            _resumeTime = seconds != null ? Time.time + seconds.Seconds : 0f;
        }
    }
}
