/*
 * Runs start-up when the first scene loads. Awake caps the frame rate at 30 on mobile and leaves
 * it unlimited (-1) elsewhere. If a settings file exists and is not marked as a first load, Start
 * applies it, plays the music, unlocks both first levels and hides the fader. Otherwise it picks
 * the language, unlocks and saves the first levels and the settings, then loads the preview comics
 * scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalbeNex;
using ThePrincess.Core;

namespace ThePrincess
{
    [DisallowMultipleComponent]
    public class OnApplicationLoaded : UniqueComponentAtScene<OnApplicationLoaded>
    {
        public GameObject SceneFader;
        public AudioSource MainMusic;

        public string PreviewComicsSceneNameOrPath;
        public Level FirstLevel;
        public Level FirstLevelCh2;

        protected override void Awake()
        {
            base.Awake();
            Application.targetFrameRate = Application.isMobilePlatform ? 30 : -1;
        }
        protected void Start()
        {
            // This is skipped outside play mode, so no settings or scenes change there.
            if (!Application.isPlaying) return;
            if (Application.internetReachability != NetworkReachability.NotReachable)
                Debug.Log("internet connection - yes");
            else
                Debug.LogWarning("internet connection - no");

            if (!ApplicationSettings.IsLoaded)
                GoogleAnalyticsV3.instance.StartSession();

            // The fader stays on and the music stays stopped until the saved settings decide the
            // path; the returning path reverses both.
            if (SceneFader != null)
                SceneFader.SetActive(true);
            if (MainMusic != null)
                MainMusic.Stop();
            var pref = ApplicationSettings.FilePath;
            if (File.Exists(pref))
            {
                ApplicationSettings.Load();
                GoogleAnalyticsV3.instance.LogScreen(SceneManager.GetActiveScene().name);
                // A missing file and a set FirstLoad flag both fall through to the first-run setup
                // below.
                if (!ApplicationSettings.FirstLoad)
                {
                    ApplicationSettings.Apply();
                    if (MainMusic != null)
                        MainMusic.Play();
                    if (FirstLevel != null)
                        FirstLevel.Statistics.IsAvailable = true;
                    if (FirstLevelCh2 != null)
                        FirstLevelCh2.Statistics.IsAvailable = true;
                    if (SceneFader != null)
                        SceneFader.SetActive(false);
                    return;
                }
            }
            // Only Russian maps to RU; every other system language gets EN.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    ApplicationSettings.Language = TalbeNex.Localization.Languages.RU;
                    break;
                default:
                    ApplicationSettings.Language = TalbeNex.Localization.Languages.EN;
                    break;
            }
            GoogleAnalyticsV3.instance.LogEvent("Workflow", "FirstLoad", ApplicationSettings.AppID, 1);
            if (FirstLevel != null)
            {
                // Starting LastLevelID at the first level gives the continue button a level to
                // match.
                ApplicationSettings.LastLevelID = FirstLevel.LevelID;
                FirstLevel.Statistics.IsAvailable = true;
                FirstLevel.SaveStatistics();
            }
            if (FirstLevelCh2 != null)
            {
                FirstLevelCh2.Statistics.IsAvailable = true;
                FirstLevelCh2.SaveStatistics();
            }
            ApplicationSettings.Save();
            // After the settings are saved, the first run leaves this scene for the preview
            // comics.
            SceneManager.LoadScene(PreviewComicsSceneNameOrPath);
        }
    }
}
