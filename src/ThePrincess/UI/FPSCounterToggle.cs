/*
 * Keeps a toggle and the ApplicationSettings.ShowFps flag in step: Start copies the setting into
 * the toggle, and Change writes the toggle's state back.
 */
using UnityEngine;
using UnityEngine.UI;

using ThePrincess.Core;

namespace ThePrincess.UI
{
    [RequireComponent(typeof(Toggle))]
    public class FPSCounterToggle : MonoBehaviour
    {
        private Toggle _toggle = null;
        public void Change()
        {
            ApplicationSettings.ShowFps = _toggle.isOn;
        }

        #region MonoBehaviour implementation

        protected void Awake()
        {
            _toggle = GetComponent<Toggle>();
        }

        protected void Start()
        {
            _toggle.isOn = ApplicationSettings.ShowFps;
        }

        #endregion

    }
}
