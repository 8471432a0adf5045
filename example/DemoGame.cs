/*
 * Builds the example game entirely in code. Setup puts the host and every static setting back to a
 * first launch, makes the cell and interactable prefabs, fills one content pack, builds two levels
 * and registers a creator for each scene. MakeLevel turns a text picture into the level XML, where
 * even rows and columns hold walls and crossings and odd ones hold floors. DrawBoard turns a live
 * GameField back into text of the same shape. Setup must run before any scene loads, because the
 * scene creators read the levels and content it leaves in static fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using TalbeNex.UI;
using ThePrincess.Core;
using ThePrincess.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ThePrincess.Example
{
    /// <summary>
    /// What the editor would hold for the game: the prefab assets (blank placeholder art), a
    /// content pack, two levels and the scenes, made in code for the host.
    /// </summary>
    public static class DemoGame
    {
        /// <summary>
        /// These are the names under which Setup registers each scene's creator. Program and the
        /// level assets load scenes by these names.
        /// </summary>
        public const string MainMenuScene = "MainMenu";
        public const string ComicsScene = "Comics";
        public const string LevelScene = "Level";

        /// <summary>
        /// The first level: a chest, a fire wall, a pair of portals and the exit.
        /// </summary>
        public static readonly string[] FirstLevelPicture =
        {
            "+-+-+-+-+-+",
            "|S . C . .|",
            "+ + + + +F+",
            "|P . . . .|",
            "+ + + + + +",
            "|. . . P E|",
            "+-+-+-+-+-+",
        };

        /// <summary>
        /// Maps a picture symbol to the identifier of the interactable placed on that cell. 'F' and
        /// 'f' both give a fire wall and differ only in whether MakeLevel marks the wall cell
        /// active. Symbols without an entry, such as 'S', '.', '+', '-' and '|', put no
        /// interactable.
        /// </summary>
        private static readonly Dictionary<char, string> _interactables = new Dictionary<char, string>
        {
            { 'P', "portal" }, { 'E', "exit" }, { 'C', "chest" }, { 'F', "fire" }, { 'f', "fire" },
        };

        /// <summary>
        /// MakeLevel copies Content into each level, so Setup fills it before any level is made.
        /// </summary>
        public static ContentPack Content;
        public static Level FirstLevel;
        public static Level SecondLevel;

        /// <summary>
        /// A fresh start of the game: the host reset to the data folder, the game's static state
        /// cleared, the prefabs, levels and scenes made.
        /// </summary>
        public static void Setup(string persistentDataPath)
        {
            // FirstLoad true and IsLoaded false make the settings look as if they were never
            // loaded. The other values go back to their first-launch defaults.
            Host.Reset(persistentDataPath);
            Level.CurrentLevel = null;
            ApplicationSettings.FirstLoad = true;
            ApplicationSettings.IsLoaded = false;
            ApplicationSettings.LastLevelID = null;
            ApplicationSettings.Language = TalbeNex.Localization.Languages.EN;
            ApplicationSettings.MusicVolume = 1f;
            ApplicationSettings.SfxVolume = 1f;
            ApplicationSettings.ShowFps = false;
            GoogleAnalyticsV3.instance.Hits.Clear();

            // These identifiers are the same strings MakeLevel writes into the level XML and that
            // _interactables maps symbols to.
            var portal = Cell<Portal>("Portal", "portal");
            var fire = Cell<TwoSideFireWall>("FireWall", "fire");
            fire.ForWallType = WallOrientations.Vertical;
            fire.StopEffectV = Host.MakePrefab(new GameObject("FireEffect"));
            fire.StopSfx = Host.MakePrefab(Sound("FireSfx", false));

            Content = ScriptableObject.CreateInstance<ContentPack>();
            Content.Heroes = Host.MakePrefab(new GameObject("Princess").AddComponent<Hero>());
            Content.Floor = new CellBase[] { Cell<SimpleFloor>("Floor", "floor") };
            Content.HorizontalWalls = new CellBase[] { Cell<SimpleWall>("HorizontalWall", "wall-h") };
            Content.VerticalWalls = new CellBase[] { Cell<SimpleWall>("VerticalWall", "wall-v") };
            Content.WallsIntersections = new CellBase[] { Cell<SimpleWall>("Intersection", "cross") };
            Content.Interactables = new InteractableBase[] { portal, fire, Cell<Exit>("Exit", "exit"), Cell<Chest>("Chest", "chest") };

            // The second level is made first so that it already exists when the first level's
            // NextLevel is set. With no picture and MaxMove 0, it has no structure and no move
            // limit.
            SecondLevel = MakeLevel("level-2", 0);
            FirstLevel = MakeLevel("level-1", 10, FirstLevelPicture);
            FirstLevel.NextLevel = SecondLevel;
            // This count matches the single 'C' in FirstLevelPicture.
            FirstLevel.ChestCount = 1;

            Host.RegisterScene(MainMenuScene, CreateMainMenu);
            Host.RegisterScene(ComicsScene, CreateComics);
            Host.RegisterScene(LevelScene, CreateLevelScene);
        }

        /// <summary>
        /// A level asset. The picture, top row first, shows walls as + - | (a space where a wall
        /// is off), floors as '.', the start as S, a portal P, the exit E, a chest C and a fire
        /// wall F (f when its wall is off). Without a picture the level has no structure.
        /// </summary>
        public static Level MakeLevel(string id, int maxMove, params string[] picture)
        {
            var level = ScriptableObject.CreateInstance<Level>();
            level.LevelID = id;
            level.LevelName = id;
            level.LevelVisibleName = "Level " + id;
            level.SceneNameOrPath = LevelScene;
            level.Content = Content;
            level.MaxMove = maxMove;

            if (picture.Length == 0)
            {
                return level;
            }

            // Every row must be at least as long as the first, or the indexing below throws
            // IndexOutOfRangeException. For FirstLevelPicture this gives an 11 by 7 array.
            level.ArraySizeX = picture[0].Length;
            level.ArraySizeY = picture.Length;
            var root = new XElement("level");

            // XML row 0 is the bottom of the board, so row y is read from picture line ArraySizeY
            // - 1 - y. For example, y = 0 reads the bottom border and y = 5 reads the line holding
            // S.
            for (int y = 0; y < level.ArraySizeY; y++)
            {
                var row = new XElement("row", new XAttribute("index", y));
                root.Add(row);

                for (int x = 0; x < level.ArraySizeX; x++)
                {
                    char symbol = picture[level.ArraySizeY - 1 - y][x];
                    string interactable;
                    // For a symbol without an entry, interactable stays null and is written below
                    // as an empty identifier.
                    _interactables.TryGetValue(symbol, out interactable);
                    // Parity picks the cell kind: odd x with odd y is a floor, both even is a
                    // crossing, even x with odd y is a vertical wall, and odd x with even y is a
                    // horizontal wall. The 'C' at x = 5, y = 5 is therefore on a floor.
                    bool floor = x % 2 == 1 && y % 2 == 1;
                    string identifier = floor ? "floor" : x % 2 == 0 && y % 2 == 0 ? "cross" : x % 2 == 0 ? "wall-v" : "wall-h";

                    // Floor coordinates are array coordinates halved: S at x = 1, y = 5 gives
                    // StartX 0 and StartY 2.
                    if (symbol == 'S')
                    {
                        level.StartX = x / 2;
                        level.StartY = y / 2;
                    }

                    // Floors are always active. Any other cell is off only for a space or 'f', so
                    // an 'f' fire wall stands on an inactive wall.
                    row.Add(new XElement("column", new XAttribute("index", x),
                        new XElement("cell", new XAttribute("identifier", identifier),
                            new XAttribute("isActive", floor || (symbol != ' ' && symbol != 'f')),
                            new XElement("interactable", new XAttribute("identifier", interactable ?? string.Empty)))));
                }
            }

            level.LevelStructure = root.ToString();
            return level;
        }

        /// <summary>
        /// Presses the key and runs frames until the move is over: the princess has walked her
        /// path and the level has ended if it was to.
        /// </summary>
        public static void Move(GameField field, KeyCode key)
        {
            // Two extra frames run before the wait, because Hero.IsReady is already true while its
            // path queue is empty and could end the wait before any path point is queued.
            Host.RunFrame(key);
            Host.RunFrames(2);
            Host.RunUntil(() => field.Princess.IsReady);
            Host.RunFrames(2);
        }

        /// <summary>
        /// The board as text, top row first, with the princess as @.
        /// </summary>
        public static string DrawBoard(GameField field)
        {
            var board = new StringBuilder();

            // Rows run from the top down so the text reads like MakeLevel's picture. Cells is
            // stored row by row from the bottom, hence the index y * ArraySizeX + x.
            for (int y = field.ArraySizeY - 1; y >= 0; y--)
            {
                for (int x = 0; x < field.ArraySizeX; x++)
                {
                    var cell = field.Cells[y * field.ArraySizeX + x];
                    var interactable = cell.InteractableObject;
                    // The princess's floor position goes through GameField.ArraySizeFromSize
                    // before it is compared with the array coordinates x and y.
                    bool princess = x == GameField.ArraySizeFromSize(field.Princess.PositionX) && y == GameField.ArraySizeFromSize(field.Princess.PositionY);
                    // The first match wins: the princess, then an active fire wall as 'F', then
                    // any other active interactable as the first letter of its type name (Portal
                    // P, Exit E, Chest C), then a hidden cell as a space, otherwise the character
                    // for the cell's WallOrientation. The fire wall needs its own case because
                    // TwoSideFireWall begins with T. A collected chest is inactive, so its cell
                    // falls through to the cell's own character.
                    board.Append(princess ? '@'
                        : interactable is TwoSideFireWall && interactable.gameObject.activeInHierarchy ? 'F'
                        : interactable != null && interactable.gameObject.activeInHierarchy ? interactable.GetType().Name[0]
                        : !cell.gameObject.activeSelf ? ' '
                        : ".-|+"[(int)cell.WallOrientation]);
                }

                board.AppendLine();
            }

            return board.ToString();
        }

        /// <summary>
        /// Returns what Host.MakePrefab makes of the new object, and Setup keeps only those
        /// returned objects.
        /// </summary>
        private static T Cell<T>(string name, string identifier) where T : CellBase
        {
            var cell = new GameObject(name).AddComponent<T>();
            cell.Identifier = identifier;
            return Host.MakePrefab(cell);
        }

        /// <summary>
        /// The active state is set before the component is added. Under Unity's rules, a component
        /// added to an inactive object gets no Awake until the object is activated. A null parent
        /// leaves the object at the scene root.
        /// </summary>
        private static T Make<T>(string name, Component parent = null, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent == null ? null : parent.transform, false);
            go.SetActive(active);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The clip is one second of mono audio: 44100 samples at 44100 Hz. The loop flag also
        /// sorts the source for ApplicationSettings.Apply, which gives looping sources the music
        /// volume and the others the effect volume.
        /// </summary>
        private static AudioSource Sound(string name, bool loop)
        {
            var source = Make<AudioSource>(name);
            source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            source.loop = loop;
            return source;
        }

        /// <summary>
        /// The Text sits on a child object, which is why Program reads it through
        /// GetComponentInChildren.
        /// </summary>
        private static GameObject Info(string name)
        {
            var info = new GameObject(name, typeof(RectTransform));
            Make<Text>("Text", info.transform);
            return info;
        }

        /// <summary>
        /// The fader starts inactive and is shared by the application, every level button and the
        /// continue button.
        /// </summary>
        private static void CreateMainMenu()
        {
            Make<EventSystem>("EventSystem");
            Make<OnSceneLoaded>("SceneSettings");
            var fader = new GameObject("Fader");
            fader.SetActive(false);

            var application = Make<OnApplicationLoaded>("Application");
            application.SceneFader = fader;
            application.MainMusic = Sound("Music", true);
            application.PreviewComicsSceneNameOrPath = ComicsScene;
            application.FirstLevel = FirstLevel;

            // One button is made per level, named by LevelName, with its texts and lock image as
            // child objects.
            foreach (var level in new[] { FirstLevel, SecondLevel })
            {
                var button = Make<MainMenuLevelButton>(level.LevelName);
                button.LevelToLoad = level;
                button.SceneFader = fader;
                button.MovesSpentText = Make<Text>("MovesSpent", button);
                button.ChestsCollectedText = Make<Text>("Chests", button);
                button.LevelLockedImage = Make<Image>("Lock", button);
            }

            Make<ContinueButton>("Continue").SceneFader = fader;

            // Settings starts hidden. SubmenuShower gets it as the menu to show, and the volume,
            // FPS and language controls are its children.
            var settings = Make<SettingsMenu>("Settings", null, false);
            Make<SubmenuShower>("SettingsButton").Menu = settings;
            Make<MusicVolumeChanger>("Music", settings).DisableImage = Make<Image>("MusicOff", settings);
            Make<SfxVolumeChanger>("Sfx", settings).DisableImage = Make<Image>("SfxOff", settings);
            Make<FPSCounterToggle>("ShowFps", settings);
            var languages = Make<LanguagesDropdown>("Language", settings);
            languages.EnSprite = new Sprite { name = "EN" };
            languages.RuSprite = new Sprite { name = "RU" };
            // This counter is among the objects ApplicationSettings.Apply shows or hides according
            // to ShowFps.
            Make<FPSCounter>("Fps");
        }

        private static void CreateComics()
        {
            Make<OnSceneLoaded>("SceneSettings");
            Make<TextTyper>("Story").GetComponent<Text>().text = "Once upon a time a princess was locked in a maze.";
        }

        private static void CreateLevelScene()
        {
            Make<Camera>("Main Camera").transform.position = new Vector3(0f, 0f, -10f);
            Make<EventSystem>("EventSystem");
            Make<OnSceneLoaded>("SceneSettings");

            var field = Make<GameField>("GameField");
            field.MovesLeftInfo = Info("MovesLeft");
            field.TimeLeftInfo = Info("TimeLeft");
            field.LevelVisibleNameInfo = Info("LevelName");
            field.UndoCounterText = Make<Text>("UndoCounter");

            // Both menus and both captions start inactive, and the next-level button is a child of
            // the win menu.
            var winMenu = Make<WinMenu>("WinMenu", null, false);
            winMenu.NextLevelButton = Make<LoadLevelButton>("NextLevel", winMenu);
            field.WinMenu = winMenu;
            field.DefeatMenu = Make<SlideInOutMenu>("DefeatMenu", null, false);
            field.WinCaption = Make<Text>("WinCaption", null, false).gameObject;
            field.DefeatCaption = Make<Text>("DefeatCaption", null, false).gameObject;
            field.WinSfx = Sound("WinSfx", false);
            field.DefeatSfx = Sound("DefeatSfx", false);
            Make<ReloadButton>("Reload");
        }
    }
}
