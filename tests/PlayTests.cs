/*
 * Builds boards from the example levels or from small text pictures given to DemoGame.MakeLevel,
 * plays them with arrow keys, touches and undo, and checks positions, counters, menus, analytics
 * hits and stored statistics. In a picture each character becomes one entry of the cell array, so
 * a picture w characters wide and h lines high gives w*h entries; odd characters of odd lines are
 * cells, the rest are wall slots and intersections. PositionX counts cells from the left,
 * PositionY from the bottom line, and the princess stands at world (PositionX+.5, PositionY+.5). A
 * move slides her until something stops her.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeNex.UI;
using ThePrincess.Core;
using ThePrincess.Example;
using ThePrincess.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace ThePrincess.Tests
{
    public class PlayTests : GameTest
    {
        /// <summary>
        /// Five lines seven characters wide: a 3 by 2 cell room with no inner walls, the princess
        /// in the top left cell (0,1).
        /// </summary>
        private static readonly string[] Corridor = { "+-+-+-+", "|S . .|", "+ + + +", "|. . .|", "+-+-+-+" };

        /// <summary>
        /// Flat index i maps to column i % ArraySizeX and row i / ArraySizeX; with a width of 13,
        /// index 27 is (1,2). Every entry on the outer frame must be active.
        /// </summary>
        private static void AssertBorderOn(GameField field)
        {
            for (int i = 0; i < field.Cells.Length; i++)
            {
                int x = i % field.ArraySizeX, y = i / field.ArraySizeX;
                if (x == 0 || y == 0 || x == field.ArraySizeX - 1 || y == field.ArraySizeY - 1)
                {
                    Assert.True(field.Cells[i].gameObject.activeSelf);
                }
            }
        }

        [Fact]
        public void BuildPlacesCellsAndPrincessThenPansTheCameraAndNameIn()
        {
            SceneManager.LoadScene(DemoGame.LevelScene);
            var field = GameField.Instance;
            var levelName = (RectTransform)field.LevelVisibleNameInfo.transform;
            field.BuildAsync(DemoGame.FirstLevel);
            Assert.True(Host.RunUntil(() => field.IsBuilt));
            Host.RunFrame();
            // While the build is still running the level name panel sits off to the right; it
            // reaches 0 only once the board is ready.
            Assert.True(levelName.anchoredPosition.x > 100);

            Assert.True(Host.RunUntil(() => field.IsReady));
            // The first level's array is 11 by 7, that is 5 by 3 cells. Indexes below are y*11+x:
            // (5,5) and (1,3) are cell slots holding a chest and a portal, (9,4) and (1,4) are
            // wall slots between two cell rows, the first holding an active fire wall, the second
            // empty and inactive.
            Assert.Equal(11 * 7, field.Cells.Length);
            Assert.IsType<Chest>(field.Cells[5 * 11 + 5].InteractableObject);
            Assert.IsType<Portal>(field.Cells[3 * 11 + 1].InteractableObject);
            Assert.IsType<TwoSideFireWall>(field.Cells[4 * 11 + 9].InteractableObject);
            Assert.True(field.Cells[4 * 11 + 9].gameObject.activeSelf);
            Assert.False(field.Cells[4 * 11 + 1].gameObject.activeSelf);
            Assert.Equal(WallOrientations.Intersection, field.Cells[0].WallOrientation);
            // The princess in cell (0,2) stands at (.5,2.5).
            Assert.Equal(new Vector3(.5f, 2.5f, 0f), field.Princess.transform.position);
            Assert.Equal(new Vector3(2.5f, 1.8f, -10f), Camera.main.transform.position);
            Assert.Equal(0f, levelName.anchoredPosition.x);
            Assert.Equal("Level level-1", field.LevelVisibleNameInfo.GetComponentInChildren<Text>().text);

            // The synchronous Build rebuilds the same level over the existing board; frames are
            // still run until IsReady before input is taken.
            field.Build(DemoGame.FirstLevel);
            Assert.True(Host.RunUntil(() => field.IsReady));
            DemoGame.Move(field, KeyCode.RightArrow);
            Assert.Equal(4, field.Princess.PositionX);
        }

        [Fact]
        public void CorruptLevelIsRefusedAndTheBoardStays()
        {
            var field = Play(DemoGame.FirstLevel);
            var cells = field.Cells;
            var corrupt = DemoGame.MakeLevel("bad", 0, DemoGame.FirstLevelPicture);
            // With Content cleared the level is refused.
            corrupt.Content = null;

            field.Build(corrupt);
            // Build also refuses SecondLevel, which has no structure; the same cell array and
            // CurrentLevel remain from the first level.
            field.Build(DemoGame.SecondLevel);
            Assert.Same(cells, field.Cells);
            Assert.Equal(DemoGame.FirstLevel, Level.CurrentLevel);

            // A valid picture is built at once by Build, with no frames run: 7 by 5 entries.
            field.Build(DemoGame.MakeLevel("good", 0, Corridor));
            Assert.True(field.IsBuilt);
            Assert.Equal(7 * 5, field.Cells.Length);
        }

        [Fact]
        public void LevelWithoutStructureGetsThePlayableDefaultBox()
        {
            // Loaded through the menu button, a level without structure gets the default box: a 19
            // by 17 array, 9 by 8 cells. The walls lit on its frame number 2*19 + 2*17 - 4 = 68,
            // the four corners counted once, and sliding right ends in the last column, 8.
            DemoGame.SecondLevel.Statistics.IsAvailable = true;
            OpenMainMenu();
            Find<MainMenuLevelButton>("level-2").Load();
            Host.RunFrame();
            var field = GameField.Instance;
            Assert.True(Host.RunUntil(() => field.IsReady));

            Assert.Equal(DemoGame.SecondLevel, Level.CurrentLevel);
            Assert.Equal(GameField.DefaultSizeX, field.SizeX);
            Assert.Equal(2 * 19 + 2 * 17 - 4, field.Cells.Count(cell => cell.IsWall && cell.gameObject.activeSelf));
            DemoGame.Move(field, KeyCode.RightArrow);
            Assert.Equal(8, field.Princess.PositionX);
        }

        [Fact]
        public void RandomBoardsKeepTheirBorder()
        {
            // A default or random board can be built before any level is played.
            SceneManager.LoadScene(DemoGame.LevelScene);
            // No current level is set, so BuildDefault has to work without one.
            Level.CurrentLevel = null;
            var field = GameField.Instance;
            field.BuildDefault(DemoGame.Content, 6, 5);
            Assert.True(Host.RunUntil(() => field.IsReady));

            field = Play(DemoGame.FirstLevel);
            // Sizes in cells give arrays of 2n+1: 6 by 5 cells become 13 by 11 entries. The frame
            // is checked right after the call, before IsReady.
            field.BuildRandom(DemoGame.Content, 6, 5);
            Assert.Equal(13 * 11, field.Cells.Length);
            AssertBorderOn(field);

            Assert.True(Host.RunUntil(() => field.IsReady));
            // Without sizes the random board takes the default 19 by 17 array.
            field.BuildRandomAsync(DemoGame.Content);
            Assert.True(Host.RunUntil(() => field.IsReady));
            Assert.Equal(19 * 17, field.Cells.Length);
            AssertBorderOn(field);
        }

        [Fact]
        public void ArrowKeysAndSwipesSlideThePrincessAndCountMovesAndTime()
        {
            var level = DemoGame.MakeLevel("test", 5, Corridor);
            level.MaxTime = 100;
            var field = Play(level);

            DemoGame.Move(field, KeyCode.RightArrow);
            Assert.Equal(2, field.Princess.PositionX);
            Assert.Equal(1, field.MoveCount);
            // Five moves allowed and one spent leaves four.
            Assert.Equal("4", field.MovesLeftInfo.GetComponentInChildren<Text>().text);
            Assert.True(float.Parse(field.TimeLeftInfo.GetComponentInChildren<Text>().text) < 100);

            // While paused, LevelCurrentTime does not advance over ten frames.
            field.IsPaused = true;
            var time = field.LevelCurrentTime;
            Host.RunFrames(10);
            Assert.Equal(time, field.LevelCurrentTime);
            field.IsPaused = false;

            // The mobile flag is turned on before the touches are fed. From (500,600) to (520,300)
            // the vertical change of -300 outweighs the horizontal 20, so this is a swipe down,
            // from row 1 to row 0.
            Host.IsMobilePlatform = true;
            Host.RunFrame(new Touch { phase = TouchPhase.Began, position = new Vector2(500, 600) });
            Host.RunFrame(new Touch { phase = TouchPhase.Ended, position = new Vector2(520, 300) });
            Host.RunFrames(2);
            Host.RunUntil(() => field.Princess.IsReady);
            Assert.Equal(0, field.Princess.PositionY);
            Assert.Equal(2, field.MoveCount);
        }

        [Fact]
        public void BlockedMovesAndTapsLeaveThePrincessAndInputStillWorks()
        {
            var field = Play(0, Corridor);
            // The top line is closed, so up does not move her, yet the blocked move still counts.
            DemoGame.Move(field, KeyCode.UpArrow);
            Assert.Equal(1, field.Princess.PositionY);
            Assert.Equal(1, field.MoveCount);

            // Space and a tap that drifts only 10 pixels each way leave the move count at 1.
            Host.RunFrame(KeyCode.Space);
            Host.IsMobilePlatform = true;
            Host.RunFrame(new Touch { phase = TouchPhase.Began, position = new Vector2(500, 600) });
            Host.RunFrame(new Touch { phase = TouchPhase.Ended, position = new Vector2(510, 610) });
            Host.RunFrames(3);
            Assert.Equal(1, field.MoveCount);

            // Back on keyboard input the arrows still move her, so the ignored input left no stuck
            // state.
            Host.IsMobilePlatform = false;
            DemoGame.Move(field, KeyCode.RightArrow);
            Assert.Equal(2, field.Princess.PositionX);
        }

        [Fact]
        public void PortalsWarpThePrincessToTheirPartner()
        {
            // Sliding right from (0,1) enters the top portal at (1,1); its partner is at (2,0),
            // under the gap in the middle line. While warping, the princess sprite is hidden.
            var field = Play(0, "+-+-+-+", "|S P .|", "+-+-+ +", "|. . P|", "+-+-+-+");
            Host.RunFrame(KeyCode.RightArrow);
            Assert.True(Host.RunUntil(() => !field.Princess.GetComponent<SpriteRenderer>().enabled));

            // She ends in the partner cell at world (2.5,.5), visible again.
            Host.RunUntil(() => field.Princess.IsReady);
            Assert.Equal(2, field.Princess.PositionX);
            Assert.Equal(0, field.Princess.PositionY);
            Assert.Equal(new Vector3(2.5f, .5f, 0f), field.Princess.transform.position);
            Assert.True(field.Princess.GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void ActiveFireWallKillsWithEffectAndSoundAndInactiveOneLetsPass()
        {
            // The lowercase f sits between cells 0 and 1 and the capital F between cells 1 and 2;
            // she passes f and dies at F, staying in cell 1.
            var field = Play(0, "+-+-+-+-+", "|Sf.F. .|", "+-+-+-+-+");
            DemoGame.Move(field, KeyCode.RightArrow);

            Assert.True(field.Princess.IsDied);
            Assert.Equal(1, field.Princess.PositionX);
            Assert.NotNull(Find<Transform>("FireEffect(Clone)"));
            Assert.True(Find<AudioSource>("FireSfx(Clone)").isPlaying);
            Assert.True(field.DefeatMenu.IsOpened);
            // Defeat hits take the form Defeat:<level id>/<reason>/1.
            Assert.Contains("Event Workflow/Defeat:test/IsDied/1", GoogleAnalyticsV3.instance.Hits);
        }

        [Fact]
        public void RunningOutOfMovesEndsInDefeat()
        {
            // One move allowed: the first move uses it up and ends the level paused in defeat.
            var field = Play(1, Corridor);
            DemoGame.Move(field, KeyCode.RightArrow);

            Assert.True(field.DefeatMenu.IsOpened);
            Assert.True(field.DefeatCaption.activeSelf);
            Assert.True(field.DefeatSfx.isPlaying);
            Assert.True(field.IsPaused);
            Assert.Contains("Event Workflow/Defeat:test/MovesEnd/1", GoogleAnalyticsV3.instance.Hits);
        }

        [Fact]
        public void RunningOutOfTimeEndsInDefeatWithoutMovesEnd()
        {
            // A move limit of 0 puts no cap on moves, as the later tests that win after several
            // moves at 0 show; here the one-second limit alone ends the level.
            var level = DemoGame.MakeLevel("test", 0, Corridor);
            level.MaxTime = 1;
            var field = Play(level);

            Assert.True(Host.RunUntil(() => field.IsPaused, 40));
            Assert.True(field.DefeatMenu.IsOpened);
            Assert.DoesNotContain(GoogleAnalyticsV3.instance.Hits, hit => hit.Contains("MovesEnd"));
        }

        [Fact]
        public void WinningOnTheLastMoveStoresTheResultAndOpensTheNextLevel()
        {
            // One move allowed and it reaches the exit E, so the win is taken rather than a defeat
            // for running out of moves.
            var level = DemoGame.MakeLevel("test", 1, "+-+-+-+", "|S . E|", "+-+-+-+");
            level.NextLevel = DemoGame.SecondLevel;
            var field = Play(level);
            DemoGame.Move(field, KeyCode.RightArrow);

            Assert.True(field.WinMenu.IsOpened);
            Assert.False(field.DefeatMenu.IsOpened);
            Assert.True(field.WinCaption.activeSelf);
            Assert.True(field.WinSfx.isPlaying);
            // Read back through a fresh Level with the same id.
            var saved = DemoGame.MakeLevel("test", 0).Statistics;
            Assert.True(saved.IsComplited);
            Assert.Equal(1, saved.MovesSpent);
            Assert.True(saved.TimeSpent > 0);
            Assert.True(DemoGame.MakeLevel("level-2", 0).Statistics.IsAvailable);
            Assert.Equal("level-2", ApplicationSettings.LastLevelID);
            // The Next button of the win menu targets level-2 and is the event system's current
            // selection.
            var next = ((WinMenu)field.WinMenu).NextLevelButton;
            Assert.Equal(DemoGame.SecondLevel, next.LevelToLoad);
            Assert.Equal(next.gameObject, EventSystem.current.currentSelectedGameObject);
        }

        [Fact]
        public void ReloadRebuildsTheLevelAndAReplayKeepsTheFirstWin()
        {
            // The middle line is open under columns 0 and 2, so the exit can be reached by one
            // move right or by three moves down, right and up.
            var field = Play(0, "+-+-+-+", "|S . E|", "+ +-+ +", "|. . .|", "+-+-+-+");
            DemoGame.Move(field, KeyCode.RightArrow);
            // The win menu is hidden before Reload; Reload resets position and move count and logs
            // a Restart hit from Reload.
            field.WinMenu.Hide();
            Find<ReloadButton>().Load();

            Assert.True(Host.RunUntil(() => field.IsReady));
            Assert.Equal(0, field.Princess.PositionX);
            Assert.Equal(0, field.MoveCount);
            Assert.Contains("Event Workflow/Restart:test/From:Reload/1", GoogleAnalyticsV3.instance.Hits);

            foreach (var key in new[] { KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.UpArrow })
            {
                DemoGame.Move(field, key);
            }

            Assert.True(field.Princess.IsWin);
            // The stored MovesSpent stays 1 from the first win, not the replay's 3.
            Assert.Equal(1, DemoGame.MakeLevel("test", 0).Statistics.MovesSpent);
        }

        [Fact]
        public void UndoPutsBackPrincessAndChestAndResumesAfterDefeat()
        {
            // She slides right, takes the chest in cell 1 on the way and dies at the fire wall
            // after cell 2.
            var field = Play(0, "+-+-+-+-+", "|S C .F.|", "+-+-+-+-+");
            var chest = Find<Chest>();
            DemoGame.Move(field, KeyCode.RightArrow);
            Assert.True(field.Princess.IsDied);
            Assert.False(chest.gameObject.activeSelf);

            field.DefeatMenu.Hide();
            // Undo after a defeat puts her back in cell 0, re-shows the chest, takes back the
            // move, unpauses and hides the defeat caption.
            field.UndoLastMove(true);
            Assert.False(field.Princess.IsDied);
            Assert.Equal(0, field.Princess.PositionX);
            Assert.True(chest.gameObject.activeSelf);
            Assert.Equal(0, field.MoveCount);
            Assert.False(field.IsPaused);
            Assert.False(field.DefeatCaption.activeSelf);
            Assert.True(Host.RunUntil(() => field.IsReady));
        }

        [Fact]
        public void UndoKeepsAtMostSevenMovesAndNothingBeyond()
        {
            // With no history, undo keeps the same princess object and the undo store returns
            // null.
            var field = Play(0, Corridor);
            var princess = field.Princess;
            field.UndoLastMove(true);
            Assert.Same(princess, field.Princess);
            Assert.Null(field.Undo.Undo(true));

            // Nine moves alternate right and left between columns 0 and 2. Only MaxUndoCount of
            // them are kept, each with its own Hero object besides the live princess; the nine
            // undos take back that many and the rest do nothing, leaving the first right and left,
            // so MoveCount is 2 and she is in column 0, which makes the cap seven.
            for (int i = 0; i < 9; i++)
            {
                DemoGame.Move(field, i % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
            }

            Assert.Equal(GameField.MaxUndoCount, field.UndoCounter);
            Assert.Equal(1 + GameField.MaxUndoCount, TalbeNex.ExtensionMethods.FindObjectsOfTypeAtSceneAll<Hero>().Count());
            for (int i = 0; i < 9; i++)
            {
                field.UndoLastMove(true);
            }

            Assert.Equal(2, field.MoveCount);
            Assert.Equal(0, field.UndoCounter);
            Assert.Equal(0, field.Princess.PositionX);
        }

        [Fact]
        public void ThePrincessCollectsChestsIntoTheLevelStatistics()
        {
            // One slide passes both chests and each is counted.
            var field = Play(0, "+-+-+-+", "|S C C|", "+-+-+-+");
            DemoGame.Move(field, KeyCode.RightArrow);

            Assert.All(TalbeNex.ExtensionMethods.FindObjectsOfTypeAtSceneAll<Chest>(), chest => Assert.False(chest.gameObject.activeSelf));
            Assert.Equal(2, DemoGame.MakeLevel("test", 0).Statistics.ChestCollected);
        }

        /// <summary>
        /// A level intro holding a frozen enemy at (0,0) that walks right and left for good.
        /// </summary>
        private static GameObject MakeWalkingEnemyIntro()
        {
            // Placed at (0,0) and frozen so it does not act until released; with Repeatedly set it
            // loops through right and left.
            var intro = new GameObject("Intro");
            var enemy = new GameObject("Enemy").AddComponent<Enemy>();
            enemy.transform.SetParent(intro.transform);
            enemy.WarpTo(0, 0, false);
            enemy.IsFrozen = true;
            enemy.Repeatedly = true;
            enemy.InitialActions = new List<Hero.ActionType> { Hero.ActionType.MoveRight, Hero.ActionType.MoveLeft };
            return intro;
        }

        [Fact]
        public void IntroEnemyWaitsForTheCameraThenFollowsItsActionsWithoutTakingChests()
        {
            // The enemy walks the bottom row over the chest in cell 1, while the closed middle
            // line keeps it apart from the princess above.
            var level = DemoGame.MakeLevel("test", 0, "+-+-+-+", "|S . .|", "+-+-+-+", "|. C .|", "+-+-+-+");
            var intro = MakeWalkingEnemyIntro();
            var menu = new GameObject("IntroMenu").AddComponent<SlideInOutMenu>();
            menu.transform.SetParent(intro.transform);
            // The intro menu is inactive when the prefab is made.
            menu.gameObject.SetActive(false);
            level.LevelIntro = Host.MakePrefab(intro);

            SceneManager.LoadScene(DemoGame.LevelScene);
            var field = GameField.Instance;
            field.BuildAsync(level);
            Assert.True(Host.RunUntil(() => field.IsBuilt));
            var enemy = field.LevelIntro.GetComponentInChildren<Enemy>(true);
            // Twenty frames after the build the enemy is still frozen in column 0.
            Host.RunFrames(20);
            Assert.True(enemy.IsFrozen);
            Assert.Equal(0, enemy.PositionX);

            // By the time it is released the intro menu is open; it then slides to column 2, back
            // to 0 and again to 2, and the chest it crosses stays active.
            Assert.True(Host.RunUntil(() => !enemy.IsFrozen));
            Assert.True(field.LevelIntro.GetComponentInChildren<MenuBase>(true).IsOpened);
            Assert.True(Host.RunUntil(() => enemy.PositionX == 2));
            Assert.True(Host.RunUntil(() => enemy.PositionX == 0));
            Assert.True(Host.RunUntil(() => enemy.PositionX == 2));
            Assert.True(Find<Chest>().gameObject.activeSelf);
        }

        [Fact]
        public void AWalkingEnemyLeavesThePrincessLastMoveToTheExitAWin()
        {
            var level = DemoGame.MakeLevel("test", 1, "+-+-+-+", "|S . E|", "+-+-+-+", "|. . .|", "+-+-+-+");
            level.LevelIntro = Host.MakePrefab(MakeWalkingEnemyIntro());

            // The same level is replayed with 0 to 3 frames of delay before the move, so the
            // single move reaches the exit at different points of the enemy's walk; each replay
            // must end in a win.
            for (int offset = 0; offset < 4; offset++)
            {
                var field = Play(level);
                Host.RunFrames(offset);
                DemoGame.Move(field, KeyCode.RightArrow);

                Assert.True(field.WinMenu.IsOpened);
                Assert.False(field.DefeatMenu.IsOpened);
            }
        }
    }
}
