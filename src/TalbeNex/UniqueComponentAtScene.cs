using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalbeNex
{
    /// <summary>
    /// Class for 1 unique instance of MonoBehaviour at Scene.
    /// <para>On Awake checked the same instances and delete this is they are more 1.</para>
    /// </summary>
    /// <typeparam name="T">Useage type. For example: class UniqueBehaviorSample : UniqueComponentAtScene&lt;UniqueBehaviorSample&gt;</typeparam>
    [ExecuteInEditMode]
    public abstract class UniqueComponentAtScene<T> : MonoBehaviour where T : UniqueComponentAtScene<T>
    {
        #region Static Fields
        /// <summary>
        /// Being static in a generic class, each closed type T has its own list.
        /// </summary>
        private static readonly List<T> _instances = new List<T>();
        #endregion
        #region Backing Fields
        [SerializeField, HideInInspector]
        private bool m_isFirstInstance;
        #endregion
        /// <summary>
        /// Common way to access to instance.
        /// </summary>
        public static T Instance
        {
            get
            {
                var result = new List<T>();
                for (int i = 0; i < _instances.Count; i++)
                {
                    var type = _instances[i].GetType();
                    // Matches types assignable in either direction, so a base and a derived
                    // instance both count for the same T.
                    if (type.IsAssignableFrom(typeof(T)) || typeof(T).IsAssignableFrom(type))
                        result.Add(_instances[i]);
                }
                // Returns null when no instance or more than one instance matches, so callers must
                // handle null.
                return result.Count == 1 ? result[0] : default(T);
            }
        }
        /// <summary>
        /// Check component to Uniqueness at scene hierarchy.
        /// </summary>
        /// <param name="component">Component to checking</param>
        /// <returns></returns>
        internal static bool CheckUniqueness(Behaviour component)
        {
            // Counts only objects of this exact runtime type.
            return ExtensionMethods.FindObjectsOfTypeAtSceneAll(component.GetType()).Length == 1;
        }

        /// <summary>
        /// On Awake checked the same instances and delete this is they are more 1.
        /// </summary>
        protected virtual void Awake()
        {
            // Registers only when no registered instance shares this type hierarchy in either
            // direction. It must then be the sole object of its type in the scene, or already
            // marked first.
            if (!_instances.Any(x => x.GetType().IsInstanceOfType(this) || GetType().IsInstanceOfType(x)))
            {
                if (CheckUniqueness(this))
                    m_isFirstInstance = true;
                if (m_isFirstInstance)
                {
                    _instances.Add((T)this);
                    return;
                }
            }
            else
            {
                // A copy of the registered instance brings its serialized flag along; it is not
                // the first.
                m_isFirstInstance = false;
            }
            // Any instance not marked first is deleted, including one that found a matching
            // registered instance.
            if (!m_isFirstInstance)
                Invoke("Delete", 0);
        }
        /// <summary>
        /// On Destroy removed own instance from common list.
        /// </summary>
        protected virtual void OnDestroy()
        {
            var value = (T)this;
            // Removing the entry lets a later instance of the same type register.
            if (_instances.Contains(value))
                _instances.Remove(value);
        }
        private void Delete()
        {
            DestroyImmediate(this);
        }
    }
}
