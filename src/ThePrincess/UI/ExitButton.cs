/*
 * Saves the application settings before quitting so they are not lost on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public class ExitButton : MonoBehaviour
    {
        public void Exit()
        {
            ApplicationSettings.Save();
            Application.Quit();
        }
    }
}
