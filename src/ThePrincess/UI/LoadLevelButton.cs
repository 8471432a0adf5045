/*
 * Loads the scene of a chosen level, if it isn't already active, and then builds the game field
 * for that level. Load falls back to the current level and compares its scene name or path with
 * the active scene: a match builds at once, otherwise it shows the fader, subscribes to
 * sceneLoaded and starts an asynchronous load. The handler hides the fader, unsubscribes and
 * builds only when the loaded scene matches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TalbeNex;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    [RequireComponent(typeof(Button))]
    [DisallowMultipleComponent]
    public class LoadLevelButton : MonoBehaviour
    {
        /// <summary>
        /// When left null, Load replaces it with Level.CurrentLevel, and that assignment stays for
        /// later calls.
        /// </summary>
        public Level LevelToLoad;

        public GameObject SceneFader;

        private Button _button;

        public virtual void Load()
        {
            if (LevelToLoad == null)
                LevelToLoad = Level.CurrentLevel;
            // Nothing happens for a missing level, missing Content or an empty scene name.
            if (LevelToLoad != null && LevelToLoad.Content != null && !string.IsNullOrEmpty(LevelToLoad.SceneNameOrPath))
            {
                var scene = SceneManager.GetActiveScene();
                if (LevelToLoad.SceneNameOrPath == scene.name || LevelToLoad.SceneNameOrPath == scene.path)
                {
                    BuildGameField();
                }
                else
                {
                    if (SceneFader != null)
                        SceneFader.SetActive(true);
                    // The handler is added before the load starts so it sees that load's event,
                    // and it removes itself on the first one it receives.
                    SceneManager.sceneLoaded += SceneManager_sceneLoaded;
                    SceneManager.LoadSceneAsync(LevelToLoad.SceneNameOrPath);
                }
            }
        }

        protected void Awake()
        {
            _button = GetComponent<Button>();
        }

        protected virtual void OnEnable()
        {
            // Clickable when no level is set; otherwise it follows the level's availability.
            _button.interactable = LevelToLoad == null || LevelToLoad != null && LevelToLoad.Statistics.IsAvailable;
        }

        private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if (SceneFader != null)
                SceneFader.SetActive(false);
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            // Any scene load reaches this handler, so a different scene builds nothing.
            if (scene.name == LevelToLoad.SceneNameOrPath || scene.path == LevelToLoad.SceneNameOrPath)
            {
                BuildGameField();
            }
        }

        private void BuildGameField(bool async = true)
        {
            var gameField = UniqueComponentAtScene<Core.GameField>.Instance;
            if (gameField == null)
                throw new System.Exception("GameField script not found at loaded scene!");
            // A level with structure data builds from it; otherwise a default board of
            // DefaultSizeX by DefaultSizeY is built from Content.
            if (!string.IsNullOrEmpty(LevelToLoad.LevelStructure))
            {
                if (async)
                    gameField.BuildAsync(LevelToLoad);
                else
                    gameField.Build(LevelToLoad);
            }
            else
            {
                // The default board has no level data of its own, so the level is made current here.
                Level.CurrentLevel = LevelToLoad;
                if (async)
                    gameField.BuildDefaultAsync(LevelToLoad.Content, Core.GameField.DefaultSizeX, Core.GameField.DefaultSizeY);
                else
                    gameField.BuildDefault(LevelToLoad.Content, Core.GameField.DefaultSizeX, Core.GameField.DefaultSizeY);
            }
        }
    }
}
