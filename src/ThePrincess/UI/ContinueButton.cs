/*
 * Finds the level to continue by searching the scene's main menu level buttons for the one whose
 * level matches the last saved level ID.
 */
using System.Linq;
using UnityEngine;
using TalbeNex;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    public class ContinueButton : LoadLevelButton
    {
        protected void Update()
        {
            // The search is retried every frame until a match sets LevelToLoad.
            if (LevelToLoad == null)
            {
                var buttons = ExtensionMethods.FindObjectsOfTypeAtSceneAll<MainMenuLevelButton>().ToArray();
                for (int i = 0; i < buttons.Length; i++)
                {
                    if (buttons[i].LevelToLoad != null && buttons[i].LevelToLoad.LevelID == ApplicationSettings.LastLevelID)
                    {
                        LevelToLoad = buttons[i].LevelToLoad;
                        break;
                    }
                }
            }
        }
    }
}
