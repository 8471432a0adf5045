using System;
using UnityEngine;


namespace TalbeNex
{
    /// <summary>
    /// Class for 1 unique MonoBehaviour at same Object.
    /// <para>On Awake checked the same components and delete this is they are more 1.</para>
    /// </summary>
    [ExecuteInEditMode]
    public abstract class UniqueComponentAtObject : MonoBehaviour
    {
        #region Backing Fields
        [SerializeField, HideInInspector]
        private bool m_isFirstInstance;
        #endregion
        /// <summary>
        /// Check component to Uniqueness at this hierarchy.
        /// </summary>
        /// <param name="component">Component to checking</param>
        /// <param name="includeChild">If True the en child Game Objects will be checking.</param>
        /// <returns></returns>
        internal static bool CheckUniqueness(Behaviour component, bool includeChild = true)
        {
            var type = component.GetType();
            var go = component.gameObject;
            // With includeChild, components of the same type on child objects count too, inactive
            // ones included. A count of exactly 1 means this is the only one.
            return (includeChild ? go.GetComponentsInChildren(type, true) : go.GetComponents(type)).Length == 1;
        }
        /// <summary>
        /// On Awake checked the same components and delete this is they are more 1.
        /// </summary>
        protected virtual void Awake()
        {
            if (CheckUniqueness(this))
            {
                m_isFirstInstance = true;
                return;
            }
            // m_isFirstInstance is serialized, so the instance marked first keeps the flag after a
            // save and reload. It survives even once duplicates exist.
            if (m_isFirstInstance)
                return;
            // Removal is deferred through Invoke with zero delay rather than destroying inside
            // Awake.
            Invoke("Delete", 0);
        }
        private void Delete()
        {
            DestroyImmediate(this);
        }
    }
}
