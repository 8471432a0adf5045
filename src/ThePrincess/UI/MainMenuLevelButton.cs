/*
 * A main menu level button. It logs an analytics event when its level is loaded, and each time it
 * is enabled it fills its labels and lock image from the level's statistics.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    public class MainMenuLevelButton : LoadLevelButton      
    {
        public Text MovesSpentText;
        public Text ChestsCollectedText;
        public Image LevelLockedImage;

        public override void Load()
        {
            base.Load();

            // The analytics event is skipped outside play mode.
            if (Application.isPlaying == true)
            {
                GoogleAnalyticsV3.instance.LogEvent("Workflow", "LoadLevelFromMainMenu", LevelToLoad.LevelName, 1);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Without a level or its statistics, the labels and the lock image keep whatever state
            // they already had.
            if (LevelToLoad != null && LevelToLoad.Statistics != null)
            {
                if (MovesSpentText != null)
                {
                    // An empty MovesSpent shows a dash instead of a number.
                    MovesSpentText.text = LevelToLoad.Statistics.MovesSpent.HasValue ? LevelToLoad.Statistics.MovesSpent.Value.ToString() : "-";
                }


                if (ChestsCollectedText != null)
                {
                    // For example, 2 collected out of 3 chests renders as "2 / 3".
                    ChestsCollectedText.text = string.Format("{0} / {1}", LevelToLoad.Statistics.ChestCollected, LevelToLoad.ChestCount);
                }

                if (LevelLockedImage != null)
                {
                    // The lock image is shown exactly when the level is not available.
                    LevelLockedImage.gameObject.SetActive(!LevelToLoad.Statistics.IsAvailable);
                }
            }
        }       
    }
}
