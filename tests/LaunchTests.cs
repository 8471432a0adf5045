/*
 * Drives start-up through the main menu scene and checks what it leaves behind: the active scene,
 * the lines of pref.txt in the test's data folder, analytics hits and per-level statistics. Most
 * tests load a scene, adjust components found in it, then run one frame so the start-up code sees
 * those changes before buttons are pressed.
 */
using System.IO;
using System.Linq;
using TalbeNex.Localization;
using ThePrincess.Core;
using ThePrincess.Example;
using ThePrincess.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace ThePrincess.Tests
{
    public class LaunchTests : GameTest
    {
        [Fact]
        public void FirstLaunchSavesSettingsUnlocksFirstLevelsAndOpensComics()
        {
            // Set before the menu loads; the first-launch path writes Language=RU to pref.txt from
            // it.
            Host.SystemLanguage = SystemLanguage.Russian;
            var chapter2 = DemoGame.MakeLevel("chapter-2", 0);
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            // Assigned between LoadScene and the first frame, so the start-up code run in that
            // frame already sees the chapter-two level it must unlock.
            Find<OnApplicationLoaded>().FirstLevelCh2 = chapter2;
            Host.RunFrame();

            // A first launch leaves the main menu for the comics scene.
            Assert.Equal(DemoGame.ComicsScene, SceneManager.GetActiveScene().name);
            Assert.Contains("Language=RU", File.ReadAllLines(Path.Combine(DataPath, "pref.txt")));
            Assert.Contains(GoogleAnalyticsV3.instance.Hits, hit => hit.StartsWith("Event Workflow/FirstLoad/" + ApplicationSettings.AppID));
            Assert.Equal("level-1", ApplicationSettings.LastLevelID);
            // A fresh Level with the same id reports the unlock, so the statistics follow the id
            // rather than the Level object.
            Assert.True(DemoGame.MakeLevel("level-1", 0).Statistics.IsAvailable);
            Assert.True(DemoGame.MakeLevel("chapter-2", 0).Statistics.IsAvailable);

            // This menu load is no longer a first launch; Continue picks level-1 because the first
            // launch stored it as the last level.
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            Host.RunFrame();
            AssertContinueLoads(DemoGame.FirstLevel);
        }

        [Fact]
        public void EmptySettingsFileCountsAsFirstLaunch()
        {
            // An empty file counts as no file; with no system language set here, the rewritten
            // file holds EN.
            File.WriteAllText(Path.Combine(DataPath, "pref.txt"), string.Empty);
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            Host.RunFrame();

            Assert.Equal(DemoGame.ComicsScene, SceneManager.GetActiveScene().name);
            Assert.Contains("Language=EN", File.ReadAllLines(Path.Combine(DataPath, "pref.txt")));
        }

        [Fact]
        public void ReturningLaunchAppliesSettingsAndStartsOneSession()
        {
            // Saved at .25 and then changed in memory to 1, so the .25 asserted below can only
            // come from the file read at launch.
            ApplicationSettings.MusicVolume = .25f;
            ApplicationSettings.Save();
            ApplicationSettings.MusicVolume = 1f;
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            Host.RunFrame();

            var music = Find<AudioSource>("Music");
            Assert.Equal(DemoGame.MainMenuScene, SceneManager.GetActiveScene().name);
            Assert.True(music.isPlaying);
            Assert.Equal(.25f, music.volume);
            Assert.False(Find<OnApplicationLoaded>().SceneFader.activeSelf);
            Assert.True(DemoGame.FirstLevel.Statistics.IsAvailable);
            // The first level counts as open even though no statistics file exists for it.
            Assert.False(File.Exists(Path.Combine(DataPath, "level_level-1.txt")));

            // A second menu load in the same run still gives exactly one Session start hit.
            OpenMainMenu();
            Assert.Single(GoogleAnalyticsV3.instance.Hits, "Session start");
        }

        [Fact]
        public void EverySceneStartAppliesSavedSettings()
        {
            // Changed in memory only; WinSfx keeps volume 1 right after LoadScene and takes .5
            // once a frame has run.
            ApplicationSettings.SfxVolume = .5f;
            SceneManager.LoadScene(DemoGame.LevelScene);
            Assert.Equal(1f, Find<AudioSource>("WinSfx").volume);

            Host.RunFrame();
            Assert.Equal(.5f, Find<AudioSource>("WinSfx").volume);
        }

        [Fact]
        public void LevelButtonsShowStatisticsAndLoadOnlyOpenLevels()
        {
            // These reach the buttons through the settings save in OpenMainMenu; 1 / 1 is
            // collected chests over the level's chest count.
            DemoGame.FirstLevel.Statistics.IsAvailable = true;
            DemoGame.FirstLevel.Statistics.MovesSpent = 12;
            DemoGame.FirstLevel.Statistics.ChestCollected = 1;
            OpenMainMenu();

            var first = Find<MainMenuLevelButton>("level-1");
            var second = Find<MainMenuLevelButton>("level-2");
            Assert.Equal("12", first.MovesSpentText.text);
            Assert.Equal("1 / 1", first.ChestsCollectedText.text);
            Assert.False(first.LevelLockedImage.gameObject.activeSelf);
            Assert.True(first.GetComponent<Button>().interactable);
            Assert.Equal("-", second.MovesSpentText.text);
            Assert.True(second.LevelLockedImage.gameObject.activeSelf);
            Assert.False(second.GetComponent<Button>().interactable);

            // Load turns the fader on at once, the scene switches on the next frame and the board
            // builds over later frames.
            first.Load();
            Assert.True(first.SceneFader.activeSelf);
            Host.RunFrame();
            Assert.Equal(DemoGame.LevelScene, SceneManager.GetActiveScene().name);
            Assert.True(Host.RunUntil(() => GameField.Instance.IsBuilt));
            Assert.Equal(DemoGame.FirstLevel, Level.CurrentLevel);
        }

        [Fact]
        public void ContinueLoadsTheLastLevel()
        {
            // Both the last level id and level-2's availability are set before the menu opens, so
            // Continue targets level-2.
            ApplicationSettings.LastLevelID = "level-2";
            DemoGame.SecondLevel.Statistics.IsAvailable = true;
            OpenMainMenu();
            AssertContinueLoads(DemoGame.SecondLevel);
        }

        /// <summary>
        /// Presses Continue on the open main menu and checks that it picks and builds the level.
        /// </summary>
        private static void AssertContinueLoads(Level level)
        {
            // LevelToLoad is already chosen while the menu is open; after Load, one frame switches
            // scenes and further frames build the level until IsReady.
            var button = Find<ContinueButton>();
            Assert.Equal(level, button.LevelToLoad);
            button.Load();
            Host.RunFrame();
            Assert.True(Host.RunUntil(() => GameField.Instance.IsReady));
            Assert.Equal(level, Level.CurrentLevel);
        }

        [Fact]
        public void EndComicsOpenOnlyAfterTheLastLevel()
        {
            OpenMainMenu();
            // Added and then deactivated so its fields can be filled before it is enabled;
            // toggling it off and on below makes it recheck the last level.
            var button = new GameObject("EndComics").AddComponent<EndComicsButton>();
            button.gameObject.SetActive(false);
            button.LastLevel = DemoGame.SecondLevel;
            button.NameOrPath = DemoGame.ComicsScene;
            button.LevelLockedImage = new GameObject("Lock").AddComponent<Image>();
            button.gameObject.SetActive(true);

            Assert.False(button.GetComponent<Button>().interactable);
            Assert.True(button.LevelLockedImage.gameObject.activeSelf);
            button.Load();
            Host.RunFrame();
            Assert.Equal(DemoGame.MainMenuScene, SceneManager.GetActiveScene().name);

            DemoGame.SecondLevel.Statistics.IsComplited = true;
            button.gameObject.SetActive(false);
            button.gameObject.SetActive(true);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.False(button.LevelLockedImage.gameObject.activeSelf);
            button.Load();
            Host.RunFrame();
            Assert.Equal(DemoGame.ComicsScene, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ExitButtonSavesSettingsAndQuits()
        {
            // Changed without an explicit Save, so Exit itself must write it.
            ApplicationSettings.Language = Languages.RU;
            new GameObject("Exit").AddComponent<ExitButton>().Exit();

            Assert.True(Host.HasQuit);
            Assert.Contains("Language=RU", File.ReadAllLines(Path.Combine(DataPath, "pref.txt")));
        }
    }
}
