/*
 * Applies the stored application settings when a scene starts in play mode.
 */
using UnityEngine;
using TalbeNex;
using ThePrincess.Core;

namespace ThePrincess
{
    [DisallowMultipleComponent]
    public class OnSceneLoaded : UniqueComponentAtScene<OnSceneLoaded>
    {
        protected void Start()
        {
            if (!Application.isPlaying) return;
            ApplicationSettings.Apply();
        }
    }
}
