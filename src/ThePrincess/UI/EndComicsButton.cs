/*
 * Gates a scene-loading button on whether LastLevel's statistics report it completed. Each enable
 * sets interactability and the lock image from that flag, and Load repeats the check before
 * loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using ThePrincess.Core;

namespace ThePrincess.UI
{
    [RequireComponent(typeof(Button))]
    [DisallowMultipleComponent]
    public class EndComicsButton : MonoBehaviour
    {
        public Level LastLevel;

        public string NameOrPath;

        public Image LevelLockedImage;

        public GameObject SceneFader;

        private Button _button;

        public virtual void Load()
        {
            if (LastLevel != null && LastLevel.Statistics.IsComplited)
            {
                if (!string.IsNullOrEmpty(NameOrPath))
                {
                    // Activated before the asynchronous load starts; with no fader assigned the
                    // scene still loads.
                    if (SceneFader != null)
                    {
                        SceneFader.SetActive(true);
                    }

                    SceneManager.LoadSceneAsync(NameOrPath);
                }
            }
        }

        #region MonoBehaviour implementation

        protected void Awake()
        {
            _button = GetComponent<Button>();
        }

        protected virtual void OnEnable()
        {
            // Recomputed on every enable, so a level completed elsewhere unlocks the button the
            // next time this object is enabled.
            _button.interactable = LastLevel != null && LastLevel.Statistics.IsComplited;

            if (LevelLockedImage != null)
                LevelLockedImage.gameObject.SetActive(!_button.interactable);
        }

        #endregion

    }
}
