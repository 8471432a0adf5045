using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalbeNex
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Every T in the open scene, inactive ones included. Assets are never found.
        /// </summary>
        public static IEnumerable<T> FindObjectsOfTypeAtSceneAll<T>()
        {
            return FindObjectsOfTypeAtSceneAll(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Every component of the type in the open scene, inactive ones included.
        /// </summary>
        public static Component[] FindObjectsOfTypeAtSceneAll(Type type)
        {
            return SceneManager.GetActiveScene().GetRootGameObjects()
                .SelectMany(root => root.GetComponentsInChildren(type, true)).ToArray();
        }

        /// <summary>
        /// Destroys the component's GameObject. Accepts null and returns null, so
        /// x = x.DestroyGameObject() also clears x.
        /// </summary>
        public static T DestroyGameObject<T>(this T component) where T : Component
        {
            if (component != null)
            {
                component.gameObject.DestroyGameObject();
            }

            return null;
        }

        /// <summary>
        /// Destroys the GameObject: in play at the end of the frame, outside play at once. Accepts
        /// null and returns null.
        /// </summary>
        public static GameObject DestroyGameObject(this GameObject gameObject)
        {
            if (gameObject != null)
            {
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(gameObject);
                }
            }

            return null;
        }
    }
}
