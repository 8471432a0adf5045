/*
 * A button that reloads the current level and logs a restart event. The event is tagged with the
 * caller's source, or with this object's root name when no source is given.
 */
using UnityEngine;


using Text = UnityEngine.UI.Text;
using TalbeNex.Localization;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    public class ReloadButton : LoadLevelButton
    {
        public override void Load()
        {
            // Passing an empty source makes the analytics label use the root transform's name.
            Load(string.Empty);
        }

        public void Load(string source)
        {
            LevelToLoad = null;
            // LevelToLoad is set to null before the base load runs.
            base.Load();

            // The current level is read after base.Load. If there is none, no event is logged.
            var level = Level.CurrentLevel;

            if (level != null)
            {
                if (!string.IsNullOrEmpty(source))
                {
                    GoogleAnalyticsV3.instance.LogEvent("Workflow", "Restart:" + level.LevelName, "From:" + source, 1);
                }
                else
                {
                    GoogleAnalyticsV3.instance.LogEvent("Workflow", "Restart:" + level.LevelName, "From:" + transform.root.name, 1);
                }
            }                       
        }
    }
}
