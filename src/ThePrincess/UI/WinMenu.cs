/*
 * A win screen. When enabled, it points the next-level button at the level after the current one
 * and gives that button focus. SendAnalytics logs loading that next level.
 */
using UnityEngine;
using TalbeNex.UI;
using ThePrincess.Core;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace ThePrincess.UI
{
    public class WinMenu : SlideInOutMenu
    {
        public LoadLevelButton NextLevelButton;

        public void SendAnalytics()
        {
            if (Application.isPlaying == true)
            {
                GoogleAnalyticsV3.instance.LogEvent("Workflow", "LoadNextLevel", NextLevelButton.LevelToLoad.LevelName, 1);
            }
        }

        protected void OnEnable()
        {
            if (NextLevelButton != null)
            {
                var level = Level.CurrentLevel;
                // With no current or next level, the button keeps its previous target and the
                // selection is not moved.
                if (level != null && level.NextLevel != null)
                {
                    NextLevelButton.LevelToLoad = level.NextLevel;

                    // Selecting the button lets a keyboard or gamepad submit press go straight to
                    // it.
                    EventSystem.current.SetSelectedGameObject(NextLevelButton.gameObject);                    
                }
            }
        }
    }
}
