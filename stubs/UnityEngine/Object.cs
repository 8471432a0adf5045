// Stand-in for the Unity engine (UnityEngine): the object model that the scripts run on, with
// game objects, components and the lifecycle calls. It does the engine's work for the members
// that the scripts call; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool IsDestroyed;

        private string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, null, true, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Engine.Clone(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Engine.Clone(original, parent, instantiateInWorldSpace, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, null, true, position);
        }

        /// <summary>
        /// Destroys the object at the end of the frame in which t seconds have passed.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// Every component of type T on an active object of the open scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponents(typeof(T))).Cast<T>().ToArray();
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.IsDestroyed;
        }
    }

    /// <summary>
    /// A data asset. Instances are plain objects that Instantiate never copies.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T { name = typeof(T).Name };
        }
    }

    /// <summary>
    /// An object of the scene: a transform and the components added to it.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsAsset;
        private bool _activeSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.Attach(this);
            Components.Add(transform);
            Engine.Objects.Add(this);

            foreach (var type in components.Where(type => !typeof(Transform).IsAssignableFrom(type)))
            {
                AddComponent(type);
            }
        }

        public GameObject() : this("New Game Object")
        {
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !IsAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Runs Awake (the first time), OnEnable or OnDisable down the hierarchy as its state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }

            _activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds what RequireComponent names first; Awake and OnEnable run at once on an active object.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.Types.Where(required => GetComponent(required) == null))
                {
                    AddComponent(required);
                }
            }

            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because it already has one");
                return null;
            }

            var component = (Component)Activator.CreateInstance(type);
            component.Attach(this);
            Components.Add(component);
            (component as MonoBehaviour)?.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(component => type.IsInstanceOfType(component));
        }

        public Component[] GetComponents(Type type)
        {
            return Components.Where(type.IsInstanceOfType).ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Engine.Hierarchy(this).Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.GetComponents(type)).ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }
    }

    /// <summary>
    /// A part of a game object.
    /// </summary>
    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal void Attach(GameObject owner)
        {
            _gameObject = owner;
        }
    }

    /// <summary>
    /// Position in the hierarchy. There is no rotation or scale: a position adds up its parents'.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var world = position;
            Link(parent);

            if (worldPositionStays)
            {
                position = world;
            }

            Engine.Refresh(gameObject);
        }

        /// <summary>
        /// Moves this transform under the parent without any lifecycle call.
        /// </summary>
        internal void Link(Transform parent)
        {
            _parent?.Children.Remove(this);
            _parent = parent;
            _parent?.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }

    /// <summary>
    /// A script. Its lifecycle methods (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are
    /// found by name, private ones included.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }

            var coroutine = new Coroutine(this, routine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in Engine.Coroutines.Where(coroutine => coroutine.Owner == this))
            {
                coroutine.Stopped = true;
            }
        }

        /// <summary>
        /// Calls the method of this name after time seconds.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            Engine.Invokes.Add(new Engine.Invocation { Target = this, Method = methodName, Time = Time.time + time });
        }

        /// <summary>
        /// Brings the lifecycle up to the object's state: Awake once it is first active, then
        /// OnEnable or OnDisable as it is enabled and active or not.
        /// </summary>
        internal void Refresh()
        {
            if (Engine.Loading || IsDestroyed || gameObject.IsAsset)
            {
                return;
            }

            bool active = gameObject.activeInHierarchy;

            if (active && !Awoken)
            {
                Awoken = true;
                Engine.Call(this, "Awake");
            }

            bool enable = active && enabled && !IsDestroyed;

            if (enable && !EnableCalled)
            {
                EnableCalled = true;
                Engine.Call(this, "OnEnable");
            }
            else if (!enable && EnableCalled)
            {
                EnableCalled = false;
                Engine.Call(this, "OnDisable");
            }

            if (!active)
            {
                StopAllCoroutines();
            }
        }
    }
}
