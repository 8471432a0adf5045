using System;
using System.IO;
using System.Linq;
using ThePrincess.Core;
using ThePrincess.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThePrincess.Tests
{
    /// <summary>
    /// Each test starts the game afresh, with the example's assets and scenes, on its own data
    /// folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "ThePrincessTests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            DemoGame.Setup(DataPath);
        }

        public void Dispose()
        {
            Directory.Delete(DataPath, true);
        }

        protected static T Find<T>(string name = null) where T : Component
        {
            return TalbeNex.ExtensionMethods.FindObjectsOfTypeAtSceneAll<T>().First(item => name == null || item.name == name);
        }

        /// <summary>
        /// Opens the level scene, builds the level as LoadLevelButton does and waits for the board.
        /// </summary>
        protected static GameField Play(Level level)
        {
            SceneManager.LoadScene(DemoGame.LevelScene);
            GameField.Instance.BuildAsync(level);
            Assert.True(Host.RunUntil(() => GameField.Instance.IsReady));
            return GameField.Instance;
        }

        protected static GameField Play(int maxMove, params string[] picture)
        {
            return Play(DemoGame.MakeLevel("test", maxMove, picture));
        }

        /// <summary>
        /// Opens the main menu of a returning player.
        /// </summary>
        protected static void OpenMainMenu()
        {
            ApplicationSettings.Save();
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            Host.RunFrame();
        }
    }
}
