/*
 * A settings panel that saves ApplicationSettings each time it is hidden, before the base
 * slide-out hide runs.
 */
using UnityEngine;
using TalbeNex.UI;
using TalbeNex.Localization;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    public class SettingsMenu : SlideInOutMenu
    {
        public override void Hide()
        {
            ApplicationSettings.Save();
            base.Hide();
        }
    }
}
