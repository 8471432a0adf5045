/*
 * Drives the demo from the host's side. It builds the game in a fresh temporary data folder, loads
 * the main menu once to see where a first launch leads and again to find the first level's button,
 * then starts that level. It plays a fixed key sequence with one undo in the middle, printing the
 * board and the princess's state after each step, and ends by printing the saved results and
 * removing the folder.
 */
using System;
using System.IO;
using System.Linq;
using ThePrincess.Core;
using ThePrincess.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ThePrincess.Example
{
    /// <summary>
    /// Plays the host's part: starts the game on a fresh data folder, opens the first level from
    /// its main-menu button and plays it through with the arrow keys.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // A folder named by a new GUID holds no pref.txt and no level files, so the run starts
            // as a first launch with no saved results.
            var dataPath = Path.Combine(Path.GetTempPath(), "ThePrincess-" + Guid.NewGuid().ToString("N"));
            DemoGame.Setup(dataPath);

            // OnApplicationLoaded treats a missing settings file as a new player, so this frame
            // shows where a first launch goes on to.
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            Host.RunFrame();
            Console.WriteLine("First launch went on to the scene: " + SceneManager.GetActiveScene().name);

            // The main menu is loaded again so that its level buttons can be found.
            SceneManager.LoadScene(DemoGame.MainMenuScene);
            Host.RunFrame();
            // First throws if no button holds the first level.
            var button = UnityEngine.Object.FindObjectsOfType<MainMenuLevelButton>().First(item => item.LevelToLoad == DemoGame.FirstLevel);
            Console.WriteLine("Level button '" + button.name + "': moves " + button.MovesSpentText.text + ", chests " + button.ChestsCollectedText.text);
            button.Load();

            // Frames run until the level scene has built its GameField and the field reports
            // ready.
            Host.RunUntil(() => GameField.Instance != null && GameField.Instance.IsReady);
            var field = GameField.Instance;
            Console.WriteLine("Scene " + SceneManager.GetActiveScene().name + ", level " + Level.CurrentLevel.LevelVisibleName + ":");
            Console.Write(DemoGame.DrawBoard(field));

            foreach (var key in new[] { KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Escape, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.RightArrow })
            {
                // Escape stands for undo here: the defeat menu is hidden, the last move is undone,
                // and frames run until the field is ready again.
                if (key == KeyCode.Escape)
                {
                    Console.WriteLine("Undo");
                    field.DefeatMenu.Hide();
                    field.UndoLastMove(true);
                    Host.RunUntil(() => field.IsReady);
                }
                else
                {
                    Console.WriteLine(key);
                    DemoGame.Move(field, key);
                }

                Console.Write(DemoGame.DrawBoard(field));
                Console.WriteLine("Princess at ({0}, {1}), moves {2}, moves left {3}, died {4}, won {5}",
                    field.Princess.PositionX, field.Princess.PositionY, field.MoveCount,
                    field.MovesLeftInfo.GetComponentInChildren<UnityEngine.UI.Text>().text, field.Princess.IsDied, field.Princess.IsWin);
            }

            Console.WriteLine("Win menu shown: " + field.WinMenu.IsOpened);
            Console.WriteLine("Statistics saved:");
            // The file name follows Level's statistics path, so here it is level_level-1.txt in
            // the data folder.
            Console.WriteLine(File.ReadAllText(Path.Combine(dataPath, "level_" + DemoGame.FirstLevel.LevelID + ".txt")));
            Console.WriteLine("Next level unlocked: " + DemoGame.SecondLevel.Statistics.IsAvailable + ", last level id: " + ApplicationSettings.LastLevelID);
            Directory.Delete(dataPath, true);
        }
    }
}
