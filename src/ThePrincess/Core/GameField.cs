/*
 * Builds and runs a grid puzzle board in which a hero slides in one direction until something
 * stops her. The board is a flat array of (2·size+1) slots per axis. Odd-odd slots are floors and
 * the rest are wall slots between and around them. A board is built from level XML, at random or
 * as an open default, either at once or one row per frame. Each build ends with a camera pan and a
 * scene setup that creates the princess. After that, Update turns key presses or swipes into
 * moves, records undo data and starts CalculatePath, which walks a hidden copy of the hero to
 * build her path. Running out of moves or time, or the princess winning or dying, calls EndLevel.
 */
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using TalbeNex;
using TalbeNex.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ThePrincess.Core
{
    /// <summary>
    /// Scene-wide board controller. Cells, the princess, the move, undo and time counters and the
    /// three coroutine handles are shared by building, input, path finding and end-of-level code. A
    /// null handle means that routine is not running.
    /// </summary>
    [AddComponentMenu("Unique/GameField")]
    [RequireComponent(typeof(UndoController))]
    public class GameField : UniqueComponentAtScene<GameField>
    {
        /// <summary>
        /// Default board width in floor cells, giving a 19-slot array row.
        /// </summary>
        public const int DefaultSizeX = 9;
        /// <summary>
        /// Default board height in floor cells, giving a 17-slot array column.
        /// </summary>
        public const int DefaultSizeY = 8;
        /// <summary>
        /// Added to the camera's target y so the board sits slightly low in view. It is also the
        /// gap below the board in the camera's off-screen start position.
        /// </summary>
        public const float CameraVisualOffset = .3f;
        /// <summary>
        /// Cap on UndoCounter, so at most seven moves in a row can be undone.
        /// </summary>
        public const int MaxUndoCount = 7;

        /// <summary>
        /// Content pack the current cells were instantiated from. Builds read their wall and floor
        /// prefabs from it.
        /// </summary>
        [HideInInspector] [SerializeField] private ContentPack _content;
        /// <summary>
        /// Board width and height in floor cells, not array slots. Level builds derive them as
        /// (ArraySizeX - 1) / 2, so 19 gives 9.
        /// </summary>
        [HideInInspector] [SerializeField] private int _sizeX;
        [HideInInspector] [SerializeField] private int _sizeY;

        /// <summary>
        /// Princess start position in floor coordinates, turned into world space by WarpTo when the
        /// scene is set up.
        /// </summary>
        public int StartX;
        public int StartY;

        public Hero Princess;
        /// <summary>
        /// Flattened board: slot (x, y) lives at y * ArraySizeX + x. Null whenever no board exists,
        /// which SizeX, SizeY and IsBuilt all check.
        /// </summary>
        public CellBase[] Cells;

        public MenuBase WinMenu;
        public GameObject WinCaption;
        public AudioSource WinSfx;
        public MenuBase DefeatMenu;
        public GameObject DefeatCaption;
        public AudioSource DefeatSfx;

        /// <summary>
        /// Filled from the required UndoController component in Awake.
        /// </summary>
        [HideInInspector] [SerializeField] public UndoController Undo;

        public GameObject MovesLeftInfo;
        public GameObject TimeLeftInfo;
        public GameObject LevelVisibleNameInfo;

        public GameObject LevelIntro;

        public Text UndoCounterText;

        /// <summary>
        /// Set true only at the very end of scene setup, so an async build reports not built until
        /// its last row is done.
        /// </summary>
        [HideInInspectorIfNotDebug] [SerializeField]
        private bool _isBuilt;

        /// <summary>
        /// Set by EndLevel to stop further defeat checks and input. Cleared by undo and by a new
        /// scene setup.
        /// </summary>
        public bool IsPaused;


        private Text _movesLeftText;
        private Text _timeLeftText;
        private Text _levelVisibleNameText;
        /// <summary>
        /// Mirrors OnApplicationPause so IsReady turns false while the app is in the background.
        /// </summary>
        private bool _applicationPause;

        /// <summary>
        /// Used both as the per-frame Lerp fraction of the camera pan and as the distance at which
        /// the pan snaps to its target.
        /// </summary>
        public float CameraMoveStep = .05f;

        /// <summary>
        /// Swipe threshold as a fraction of Screen.height. For example, .06 on a 1920-pixel-high
        /// screen needs more than 115.2 pixels on one axis.
        /// </summary>
        [Tooltip("Minimum distance (in percent of screen height) for a swipe to be registered")]
        public float MinDragDistance = .06f;

        /// <summary>
        /// Swipe tracking state. _touched is true only for a touch that did not begin over UI, and
        /// the two positions give the swipe vector when it ends.
        /// </summary>
        private bool _touched;
        private Vector3 _firstTouchPos;
        private Vector3 _lastTouchPos;

        /// <summary>
        /// Lets the level intro be shown once after a camera pan. It is reset on win and when a new
        /// intro is created.
        /// </summary>
        private bool _showIntro = true;

        /// <summary>
        /// BuildingRoutine blocks a second build while set. PathCalculationRoutine blocks new input
        /// and defeat checks while the princess's path is worked out. MoveCameraRoutine marks a
        /// running pan.
        /// </summary>
        protected Coroutine BuildingRoutine;
        protected Coroutine PathCalculationRoutine;
        protected Coroutine MoveCameraRoutine;

        /// <summary>
        /// Turns a floor count or floor coordinate into array terms. A size of 9 gives 19 slots,
        /// and floor coordinate p maps to slot 2p+1, with wall slots at 2p and 2p+2 on either side.
        /// </summary>
        public static int ArraySizeFromSize(int size)
        {
            return size * 2 + 1;
        }


        #region Parameters

        public ContentPack Content
        {
            get { return _content; }
            protected set { _content = value; }
        }

        /// <summary>
        /// Reports 0 when no board exists, even if _sizeX still holds a value. The camera setup
        /// divides by these values.
        /// </summary>
        public int SizeX
        {
            get { return Cells != null ? _sizeX : 0; }
            protected set { _sizeX = value; }
        }

        public int SizeY
        {
            get { return Cells != null ? _sizeY : 0; }
            protected set { _sizeY = value; }
        }

        /// <summary>
        /// Reads _sizeX directly, so it gives 1 rather than 0 when no size is set.
        /// </summary>
        public int ArraySizeX
        {
            get { return ArraySizeFromSize(_sizeX); }
        }

        public int ArraySizeY
        {
            get { return ArraySizeFromSize(_sizeY); }
        }

        /// <summary>
        /// MoveCount counts moves started since the build and drives the moves-left check.
        /// LevelCurrentTime only grows while IsReady. UndoCounter is the number of undos still
        /// allowed.
        /// </summary>
        public int MoveCount { get; protected set; }
        public float LevelCurrentTime { get; protected set; }
        public int UndoCounter { get; protected set; }

        /// <summary>
        /// True only once Cells exist and scene setup has finished.
        /// </summary>
        public bool IsBuilt
        {
            get { return Cells != null && _isBuilt; }
        }

        /// <summary>
        /// Gate for the timer and for input: the board is built, no camera pan is running, a
        /// princess exists, the game is not paused, no menu is open and the app is in the
        /// foreground.
        /// </summary>
        public virtual bool IsReady
        {
            get
            {
                return IsBuilt && !IsAnyAnimationPlayed && Princess != null && !IsPaused && MenuBase.OpenedMenusCount == 0 && !_applicationPause;
            }
        }

        /// <summary>
        /// Only the camera pan counts as an animation here, so input waits until the board has slid
        /// into view.
        /// </summary>
        public virtual bool IsAnyAnimationPlayed
        {
            get { return MoveCameraRoutine != null; }
        }

        #endregion


        /// <summary>
        /// Clears the board and its per-level counters. Any running path calculation is stopped
        /// first, because it indexes into Cells. The animate flag is not read here.
        /// </summary>
        public virtual void DestroyCells(bool animate)
        {
            _isBuilt = false;

            if (PathCalculationRoutine != null)
            {
                StopCoroutine(PathCalculationRoutine);
                PathCalculationRoutine = null;
            }

            if (Cells != null)
            {
                for (int i = 0; i < Cells.Length; i++)
                {
                    Cells[i].DestroyGameObject();
                }

                Cells = null;
            }

            _sizeX = 0;
            _sizeY = 0;

            MoveCount = 0;
            UndoCounter = 0;

            if (_levelVisibleNameText != null)
            {
                _levelVisibleNameText.text = string.Empty;
            }
        }

        /// <summary>
        /// Builds a level from its XML LevelStructure in one frame. The level becomes current and
        /// is saved as the last level before any cells exist. A missing row or column index makes
        /// LINQ First throw, leaving Cells partly filled.
        /// </summary>
        public void Build(Level level)
        {
            XDocument xDoc;

            if (!ValidateDataForLevelBuilding(level, out xDoc))
            {
                return;
            }

            if (Application.isPlaying)
            {
                GoogleAnalyticsV3.instance.LogEvent("Technical", "StartBuild", level.LevelName, 1);
            }

            Level.CurrentLevel = level;
            ApplicationSettings.LastLevelID = level.LevelID;
            ApplicationSettings.Save();

            DestroyCells(false);

            StartX = level.StartX;
            StartY = level.StartY;

            _content = level.Content;
            // Level dimensions are stored as array slots, so a 19-slot row becomes 9 floor cells.
            _sizeX = (level.ArraySizeX - 1) / 2;
            _sizeY = (level.ArraySizeY - 1) / 2;

            // The array is sized from the level's slot counts, not from the default sizes.
            Cells = new CellBase[level.ArraySizeX * level.ArraySizeY];

            for (int y = 0; y < level.ArraySizeY; y++)
            {
                // Rows are looked up by their index attribute rather than by document order, so
                // XML rows may appear in any order.
                var rowEl = xDoc.Root.Elements("row").First(row => row.Attribute("index").Value == y.ToString());

                for (int x = 0; x < level.ArraySizeX; x++)
                {
                    var cell = rowEl.Elements("column").First(column => column.Attribute("index").Value == x.ToString())
                        .Element("cell");

                    Cells[y * level.ArraySizeX + x] = BuildCell(cell, x, y);
                }
            }

            SetupCameraAfterLevelBuilding(Camera.main);
            SetupSceneAfterLevelBuilding();
        }

        /// <summary>
        /// Same set-up as Build, but the cells are created by the Building coroutine one row per
        /// frame. The camera is first moved below the board so the rows appear off-screen and then
        /// the camera pans in.
        /// </summary>
        public void BuildAsync(Level level)
        {
            XDocument xDoc;

            if (!ValidateDataForLevelBuilding(level, out xDoc))
            {
                return;
            }

            if (Application.isPlaying)
            {
                GoogleAnalyticsV3.instance.LogEvent("Technical", "StartBuildAsync", level.LevelName, 1);
            }

            Level.CurrentLevel = level;
            ApplicationSettings.LastLevelID = level.LevelID;
            ApplicationSettings.Save();

            DestroyCells(false);

            StartX = level.StartX;
            StartY = level.StartY;

            _content = level.Content;
            _sizeX = (level.ArraySizeX - 1) / 2;
            _sizeY = (level.ArraySizeY - 1) / 2;

            Cells = new CellBase[level.ArraySizeX * level.ArraySizeY];

            var cam = Camera.main;
            // Uses the camera's current orthographic size. The camera setup at the end of building
            // recomputes that size.
            cam.transform.position = CameraOutOfViewPosition(cam);

            // Stays set until SetupSceneAfterLevelBuilding clears it, so any Build call in between
            // is rejected by validation.
            BuildingRoutine = StartCoroutine(Building(ArraySizeX, ArraySizeY, xDoc.Root));
        }

        /// <summary>
        /// Builds a board of the given floor size with random wall layout and no level data.
        /// Level.CurrentLevel and the saved last level are left unchanged.
        /// </summary>
        public void BuildRandom(ContentPack contentPack, int sizeX = DefaultSizeX, int sizeY = DefaultSizeY)
        {
            if (!ValidateDataForLevelBuilding(contentPack, sizeX, sizeY))
            {
                return;
            }

            DestroyCells(false);

            _content = contentPack;
            _sizeX = sizeX;
            _sizeY = sizeY;

            Cells = new CellBase[ArraySizeX * ArraySizeY];

            // Filled column by column, unlike the row order of the other builders. Storage is
            // still y * ArraySizeX + x.
            for (int x = 0; x < ArraySizeX; x++)
            {
                for (int y = 0; y < ArraySizeY; y++)
                {
                    Cells[y * ArraySizeX + x] = BuildCellRandom(x, y);
                }
            }

            SetupCameraAfterLevelBuilding(Camera.main);
            SetupSceneAfterLevelBuilding();
        }

        public void BuildRandomAsync(ContentPack contentPack, int sizeX = DefaultSizeX, int sizeY = DefaultSizeY)
        {
            if (!ValidateDataForLevelBuilding(contentPack, sizeX, sizeY))
            {
                return;
            }

            DestroyCells(false);

            _content = contentPack;
            _sizeX = sizeX;
            _sizeY = sizeY;

            Cells = new CellBase[ArraySizeX * ArraySizeY];

            var cam = Camera.main;
            cam.transform.position = CameraOutOfViewPosition(cam);

            BuildingRoutine = StartCoroutine(BuildingRandom(ArraySizeX, ArraySizeY));
        }

        /// <summary>
        /// Builds an open board: every inner wall slot inactive and only the outer border active,
        /// using the first prefab of each kind.
        /// </summary>
        public void BuildDefault(ContentPack contentPack, int sizeX = DefaultSizeX, int sizeY = DefaultSizeY)
        {
            if (!ValidateDataForLevelBuilding(contentPack, sizeX, sizeY))
            {
                return;
            }

            DestroyCells(false);

            _content = contentPack;
            _sizeX = sizeX;
            _sizeY = sizeY;

            Cells = new CellBase[ArraySizeX * ArraySizeY];

            for (int y = 0; y < ArraySizeY; y++)
            {
                for (int x = 0; x < ArraySizeX; x++)
                {
                    Cells[y * ArraySizeX + x] = BuildCellDefault(x, y);
                }
            }

            SetupCameraAfterLevelBuilding(Camera.main);
            SetupSceneAfterLevelBuilding();
        }

        public void BuildDefaultAsync(ContentPack contentPack, int sizeX = DefaultSizeX, int sizeY = DefaultSizeY)
        {
            if (!ValidateDataForLevelBuilding(contentPack, sizeX, sizeY))
            {
                return;
            }

            DestroyCells(false);

            _content = contentPack;
            _sizeX = sizeX;
            _sizeY = sizeY;

            Cells = new CellBase[ArraySizeX * ArraySizeY];

            var cam = Camera.main;
            cam.transform.position = CameraOutOfViewPosition(cam);

            BuildingRoutine = StartCoroutine(BuildingDefault(ArraySizeX, ArraySizeY));
        }


        /// <summary>
        /// Rolls back one move. UndoController returns the saved princess object, or null when it
        /// has nothing to restore. The saved copy replaces the live princess and the move and undo
        /// counts each drop by one.
        /// </summary>
        public virtual void UndoLastMove(bool animate)
        {
            if (UndoCounter > 0)
            {
                // UndoController holds the princess copies added in Update and the interactable
                // states added in CalculatePath, all tagged with move numbers.
                var hero = Undo.Undo(animate);

                if (hero != null)
                {
                    if (Application.isPlaying)
                    {
                        GoogleAnalyticsV3.instance.LogEvent("Workflow", "Undo:" + Level.CurrentLevel.LevelName,
                            string.Format("Position:{0},{1}", Princess.PositionX, Princess.PositionY), MoveCount);
                    }

                    // The logged position is the one before undo, read from the princess being
                    // thrown away.
                    Princess.DestroyGameObject();
                    Princess = hero;
                    Princess.gameObject.SetActive(true);

                    MoveCount--;
                    UndoCounter--;

                    // Clears the pause set by EndLevel, so a level ended by defeat can be played
                    // on after an undo.
                    IsPaused = false;

                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Picks the outcome from the princess's flags. If both IsDied and IsWin are set, neither
        /// branch runs and nothing ends.
        /// </summary>
        public virtual void EndLevel()
        {
            if (Princess != null && Princess.IsDied && !Princess.IsWin)
            {
                EndLevel(false);
            }

            if (Princess != null && Princess.IsWin && !Princess.IsDied)
            {
                EndLevel(true);
            }
        }

        /// <summary>
        /// Win path: saves statistics, unlocks the next level, shows win feedback and drops the
        /// intro. Defeat path: logs the reason and shows defeat feedback. Both end by pausing,
        /// which stops the end checks in Update from firing again.
        /// </summary>
        protected virtual void EndLevel(bool result)
        {
            if (result)
            {
                var currentLevel = Level.CurrentLevel;

                if (currentLevel != null)
                {
                    // Moves and time are only written when absent, so replaying a finished level
                    // keeps its first recorded result.
                    if (!currentLevel.Statistics.MovesSpent.HasValue)
                    {
                        currentLevel.Statistics.MovesSpent = MoveCount;
                    }

                    if (!currentLevel.Statistics.TimeSpent.HasValue)
                    {
                        currentLevel.Statistics.TimeSpent = LevelCurrentTime;
                    }

                    currentLevel.Statistics.IsComplited = true;
                    currentLevel.SaveStatistics();

                    if (currentLevel.NextLevel != null)
                    {
                        currentLevel.NextLevel.Statistics.IsAvailable = true;
                        currentLevel.NextLevel.SaveStatistics();
                        ApplicationSettings.LastLevelID = currentLevel.NextLevel.LevelID;
                        ApplicationSettings.Save();
                    }

                    if (Application.isPlaying)
                    {
                        GoogleAnalyticsV3.instance.LogEvent("Workflow", "Win:" + currentLevel.LevelName, "MovesSpent", MoveCount);
                        // Time is logged in whole milliseconds, so 12.5 seconds is sent as 12500.
                        GoogleAnalyticsV3.instance.LogEvent("Workflow", "Win:" + currentLevel.LevelName, "TimeSpent",
                            (long) (LevelCurrentTime*1000f));
                    }
                }

                if (WinMenu != null)
                {
                    WinMenu.Show();
                }

                if (WinCaption != null)
                {
                    WinCaption.SetActive(true);
                }

                if (WinSfx != null)
                {
                    WinSfx.Play();
                }

                // The intro is removed and _showIntro is set, so the next scene setup can create
                // and show a fresh intro.
                LevelIntro = LevelIntro.DestroyGameObject();
                _showIntro = true;
            }
            else
            {
                var currentLevel = Level.CurrentLevel;

                if (currentLevel != null && Application.isPlaying)
                {
                    if (Princess != null && Princess.IsDied)
                    {
                        GoogleAnalyticsV3.instance.LogEvent("Workflow", "Defeat:" + currentLevel.LevelName, "IsDied", 1);
                    }

                    // Reported only when a move limit exists and is used up. For example, MaxMove
                    // 10 with MoveCount 10 gives 0 left.
                    if (Level.CurrentLevel.MaxMove > 0 && Level.CurrentLevel.MaxMove - MoveCount <= 0)
                    {
                        GoogleAnalyticsV3.instance.LogEvent("Workflow", "Defeat:" + currentLevel.LevelName, "MovesEnd", 1);
                    }
                }

                if (DefeatMenu != null)
                {
                    DefeatMenu.Show();
                }

                if (DefeatCaption != null)
                {
                    DefeatCaption.SetActive(true);
                }

                if (DefeatSfx != null)
                {
                    DefeatSfx.Play();
                }
            }

            // Blocks input and the end checks in Update until undo or a new build clears it.
            IsPaused = true;
        }

        /// <summary>
        /// Shows the moves and time panels only for levels that set a limit. Win and defeat
        /// captions are hidden unless the princess is still in that state. Princess must be
        /// assigned when those captions are set, because its flags are read.
        /// </summary>
        public virtual void UpdateUI()
        {
            if (MovesLeftInfo != null)
            {
                MovesLeftInfo.SetActive(Level.CurrentLevel != null && Level.CurrentLevel.MaxMove > 0);                
            }

            if (TimeLeftInfo != null)
            {
                TimeLeftInfo.SetActive(Level.CurrentLevel != null && Level.CurrentLevel.MaxTime > 0);
            }

            if (WinCaption != null && !Princess.IsWin)
            {
                WinCaption.SetActive(false);
            }

            if (DefeatCaption != null && !Princess.IsDied)
            {
                DefeatCaption.SetActive(false);
            }
        }

        /// <summary>
        /// Works out where a move in one direction ends by stepping a hidden copy of the hero
        /// across the board. Each step adds a wall point and a floor point to the real hero's path.
        /// Interactables on the way act on the copy with their last argument false, and any of them
        /// can stop the slide. The princess's path is worked out one step per frame. With isEnemy
        /// the routine never yields, so the whole slide is worked out in its first step.
        /// </summary>
        public virtual IEnumerator CalculatePath(Hero hero, Hero.ActionType actionType, bool isEnemy = false)
        {
            // A player path starts on the next frame, so StartCoroutine has handed back
            // PathCalculationRoutine before the routine clears it at its end.
            if (!isEnemy)
            {
                yield return null;
            }

            // The copy keeps the hero's world placement and is deactivated, so trial moves and
            // interactions never touch the visible hero.
            GameObject copyGO = Instantiate(hero.gameObject, null, true);
            copyGO.SetActive(false);

            Hero heroCopy = copyGO.GetComponent<Hero>();

            // Starting values only. Each direction case recomputes both indexes at the top of
            // every step.
            var wallIndex = ArraySizeFromSize(heroCopy.PositionY)*ArraySizeX + ArraySizeFromSize(heroCopy.PositionX);
            var floorIndex = ArraySizeFromSize(heroCopy.PositionY)*ArraySizeX + ArraySizeFromSize(heroCopy.PositionX);

            // The four cases differ only in the slot offsets and in which coordinate changes. Any
            // other action ends the routine at once.
            switch (actionType)
            {
                case Hero.ActionType.MoveRight:
                    do
                    {
                        // With ArraySizeX 19 and the copy at (0, 0), the hero's slot is 1*19+1 =
                        // 20, so the wall to the right is 21 and the next floor is 19+3 = 22.
                        wallIndex = ArraySizeFromSize(heroCopy.PositionY)*ArraySizeX + ArraySizeFromSize(heroCopy.PositionX) + 1;
                        floorIndex = ArraySizeFromSize(heroCopy.PositionY)*ArraySizeX +
                                     ArraySizeFromSize(heroCopy.PositionX + 1);

                        var wallInteract = Cells[wallIndex].InteractableObject;

                        if (wallInteract != null)
                        {
                            // Interactable state is saved before Interact can change it and tagged
                            // with the current move, so undo can restore it. Enemy paths and
                            // inactive objects are not recorded.
                            if (!isEnemy && wallInteract is InteractableWithUndo && wallInteract.isActiveAndEnabled)
                            {
                                Undo.Add(wallInteract as InteractableWithUndo, MoveCount);
                            }

                            // A wall interactable that refuses the hero ends the slide in front of
                            // it. Its slot is still added to the path so the hero can react to it.
                            if (!wallInteract.Interact(heroCopy, actionType, false))
                            {
                                hero.AddToPath(new PathPoint
                                {
                                    Cell = Cells[wallIndex],
                                    Direction = actionType,
                                    X = heroCopy.PositionX,
                                    Y = heroCopy.PositionY,
                                });

                                break;
                            }
                        }

                        // A wall that cannot be walked ends the slide with no further path point.
                        if (!Cells[wallIndex].Walkable(heroCopy))
                        {
                            break;
                        }

                        // The wall point carries the old floor coordinates, because the hero is
                        // still on her own floor cell while passing the wall.
                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[wallIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        // The copy moves before the floor point is added, so that point carries
                        // the new coordinates.
                        heroCopy.PositionX++;

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[floorIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        var floorInteract = Cells[floorIndex].InteractableObject;

                        if (floorInteract != null)
                        {
                            if (!isEnemy && floorInteract is InteractableWithUndo && floorInteract.isActiveAndEnabled)
                            {
                                Undo.Add(floorInteract as InteractableWithUndo, MoveCount);
                            }

                            // A floor interactable that refuses ends the slide on that floor cell.
                            // Its point has already been added.
                            if (!floorInteract.Interact(heroCopy, actionType, false))
                            {
                                break;
                            }
                        }

                        // One frame per floor step for the player, so each step's interactions run
                        // on separate frames.
                        if (!isEnemy)
                        {
                            yield return null;
                        }
                    } while (true);

                    break;
                case Hero.ActionType.MoveUp:
                    do
                    {
                        // Moving up: the wall is one slot above the hero's slot and the floor two
                        // slots above. From (0, 0) with ArraySizeX 19 that is 2*19+1 = 39 and
                        // 3*19+1 = 58.
                        wallIndex = (ArraySizeFromSize(heroCopy.PositionY) + 1)*ArraySizeX +
                                    ArraySizeFromSize(heroCopy.PositionX);
                        // Same as (2·PositionY + 3)·ArraySizeX + 2·PositionX + 1, two rows up from
                        // the hero's slot.
                        floorIndex = ArraySizeFromSize(heroCopy.PositionY + 1)*ArraySizeX +
                                     ArraySizeFromSize(heroCopy.PositionX);

                        var wallInteract = Cells[wallIndex].InteractableObject;

                        if (wallInteract != null)
                        {
                            if (!isEnemy && wallInteract is InteractableWithUndo && wallInteract.isActiveAndEnabled)
                            {
                                Undo.Add(wallInteract as InteractableWithUndo, MoveCount);
                            }

                            if (!wallInteract.Interact(heroCopy, actionType, false))
                            {
                                hero.AddToPath(new PathPoint
                                {
                                    Cell = Cells[wallIndex],
                                    Direction = actionType,
                                    X = heroCopy.PositionX,
                                    Y = heroCopy.PositionY,
                                });

                                break;
                            }
                        }

                        if (!Cells[wallIndex].Walkable(heroCopy))
                        {
                            break;
                        }

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[wallIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        heroCopy.PositionY++;

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[floorIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        var floorInteract = Cells[floorIndex].InteractableObject;

                        if (floorInteract != null)
                        {
                            if (!isEnemy && floorInteract is InteractableWithUndo && floorInteract.isActiveAndEnabled)
                            {
                                Undo.Add(floorInteract as InteractableWithUndo, MoveCount);
                            }

                            if (!floorInteract.Interact(heroCopy, actionType, false))
                            {
                                break;
                            }
                        }

                        if (!isEnemy)
                        {
                            yield return null;
                        }
                    } while (true);

                    break;
                case Hero.ActionType.MoveLeft:
                    do
                    {
                        // Mirror of the MoveRight case: the wall is one slot to the left and the
                        // floor two slots to the left.
                        wallIndex = ArraySizeFromSize(heroCopy.PositionY)*ArraySizeX +
                                    ArraySizeFromSize(heroCopy.PositionX) - 1;
                        floorIndex = ArraySizeFromSize(heroCopy.PositionY)*ArraySizeX +
                                     ArraySizeFromSize(heroCopy.PositionX - 1);

                        var wallInteract = Cells[wallIndex].InteractableObject;

                        if (wallInteract != null)
                        {
                            if (!isEnemy && wallInteract is InteractableWithUndo && wallInteract.isActiveAndEnabled)
                            {
                                Undo.Add(wallInteract as InteractableWithUndo, MoveCount);
                            }

                            if (!wallInteract.Interact(heroCopy, actionType, false))
                            {
                                hero.AddToPath(new PathPoint
                                {
                                    Cell = Cells[wallIndex],
                                    Direction = actionType,
                                    X = heroCopy.PositionX,
                                    Y = heroCopy.PositionY,
                                });

                                break;
                            }
                        }

                        if (!Cells[wallIndex].Walkable(heroCopy))
                        {
                            break;
                        }

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[wallIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        heroCopy.PositionX--;

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[floorIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        var floorInteract = Cells[floorIndex].InteractableObject;

                        if (floorInteract != null)
                        {
                            if (!isEnemy && floorInteract is InteractableWithUndo && floorInteract.isActiveAndEnabled)
                            {
                                Undo.Add(floorInteract as InteractableWithUndo, MoveCount);
                            }

                            if (!floorInteract.Interact(heroCopy, actionType, false))
                            {
                                break;
                            }
                        }

                        if (!isEnemy)
                        {
                            yield return null;
                        }
                    } while (true);

                    break;
                case Hero.ActionType.MoveDown:
                    do
                    {
                        // Mirror of the MoveUp case: the wall is one row below and the floor two
                        // rows below.
                        wallIndex = (ArraySizeFromSize(heroCopy.PositionY) - 1)*ArraySizeX +
                                    ArraySizeFromSize(heroCopy.PositionX);
                        floorIndex = ArraySizeFromSize(heroCopy.PositionY - 1)*ArraySizeX +
                                     ArraySizeFromSize(heroCopy.PositionX);

                        var wallInteract = Cells[wallIndex].InteractableObject;

                        if (wallInteract != null)
                        {
                            if (!isEnemy && wallInteract is InteractableWithUndo && wallInteract.isActiveAndEnabled)
                            {
                                Undo.Add(wallInteract as InteractableWithUndo, MoveCount);
                            }

                            if (!wallInteract.Interact(heroCopy, actionType, false))
                            {
                                hero.AddToPath(new PathPoint
                                {
                                    Cell = Cells[wallIndex],
                                    Direction = actionType,
                                    X = heroCopy.PositionX,
                                    Y = heroCopy.PositionY,
                                });

                                break;
                            }
                        }

                        if (!Cells[wallIndex].Walkable(heroCopy))
                        {
                            break;
                        }

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[wallIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        heroCopy.PositionY--;

                        hero.AddToPath(new PathPoint
                        {
                            Cell = Cells[floorIndex],
                            Direction = actionType,
                            X = heroCopy.PositionX,
                            Y = heroCopy.PositionY,
                        });

                        var floorInteract = Cells[floorIndex].InteractableObject;

                        if (floorInteract != null)
                        {
                            if (!isEnemy && floorInteract is InteractableWithUndo && floorInteract.isActiveAndEnabled)
                            {
                                Undo.Add(floorInteract as InteractableWithUndo, MoveCount);
                            }

                            if (!floorInteract.Interact(heroCopy, actionType, false))
                            {
                                break;
                            }
                        }

                        if (!isEnemy)
                        {
                            yield return null;
                        }
                    } while (true);

                    break;
                default:
                    yield break;
            }

            // Only the princess's path runs as PathCalculationRoutine. Clearing it before the copy
            // is destroyed lets Update check for defeat again.
            if (!isEnemy)
            {
                PathCalculationRoutine = null;
            }

            // The copy is removed only after a slide has ended, so every step above used the same
            // object.
            copyGO.DestroyGameObject();
        }


        #region MonoBehaviour functions

        /// <summary>
        /// The base class keeps this as the single instance in the scene. Undo is filled here so
        /// that it is ready before any Start or Update runs.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Undo = GetComponent<UndoController>();
        }

        /// <summary>
        /// Caches the Text components under the info panels. Each stays null when its panel is not
        /// assigned.
        /// </summary>
        protected virtual void Start()
        {
            if (MovesLeftInfo != null)
            {
                _movesLeftText = MovesLeftInfo.GetComponentInChildren<Text>();
            }

            if (TimeLeftInfo != null)
            {
                _timeLeftText = TimeLeftInfo.GetComponentInChildren<Text>();
            }

            if (LevelVisibleNameInfo != null)
            {
                _levelVisibleNameText = LevelVisibleNameInfo.GetComponentInChildren<Text>();
            }
        }


        /// <summary>
        /// Per frame: refreshes the counters, checks for defeat by moves or time and for win or
        /// death, then reads input. Input starts a new move only when the board and princess are
        /// idle and no path is being worked out.
        /// </summary>
        protected virtual void Update()
        {
            // Runs before the level check, so the undo count stays current even with no level
            // loaded.
            if (UndoCounterText != null)
            {
                UndoCounterText.text = UndoCounter.ToString();
            }

            if (Level.CurrentLevel == null)
            {
                return;
            }

            // The level clock only runs while IsReady, so it stops during pans, menus, pauses and
            // app pauses.
            if (IsReady)
            {
                LevelCurrentTime += Time.deltaTime;
            }

            if (Level.CurrentLevel.MaxMove > 0)
            {
                // For example, MaxMove 20 and MoveCount 18 show 2.
                var movesLeft = Level.CurrentLevel.MaxMove - MoveCount;

                if (_movesLeftText != null)
                {
                    _movesLeftText.text = movesLeft.ToString();
                }

                // Defeat waits until the last move has fully played out. A path still being worked
                // out or a princess still moving can still win.
                if (movesLeft <= 0 && PathCalculationRoutine == null && Princess.IsReady && !Princess.IsWin && !IsPaused)
                {
                    EndLevel(false);
                }
            }

            if (Level.CurrentLevel.MaxTime > 0)
            {
                var timeLeft = Level.CurrentLevel.MaxTime - LevelCurrentTime;

                if (_timeLeftText != null)
                {
                    _timeLeftText.text = timeLeft.ToString();
                }

                // Same timing rule as for moves. Time is only ever counted up while IsReady, and
                // this check also needs the princess idle.
                if (timeLeft <= 0 && PathCalculationRoutine == null && Princess.IsReady && !Princess.IsWin && !IsPaused)
                {
                    EndLevel(false);
                }
            }

            // Win or death seen here goes through EndLevel, which pauses. The !IsPaused check
            // keeps this from running again on later frames.
            if (Princess != null)
            {
                if (Princess.IsWin || Princess.IsDied)
                {
                    if (!IsPaused)
                    {
                        EndLevel();
                    }
                }
            }

            // A move starts only on a ready board with an idle princess. She is saved for undo and
            // the move is counted before the path is worked out.
            var action = IsReady && Princess.IsReady && PathCalculationRoutine == null ? ReadInput() : Hero.ActionType.None;

            // ResetStatuses and no input start no move and are not counted.
            if (action != Hero.ActionType.None && action != Hero.ActionType.ResetStatuses)
            {
                MoveCount++;
                // Capped at MaxUndoCount. After ten moves the counter still reads 7.
                UndoCounter = Mathf.Min(UndoCounter + 1, MaxUndoCount);
                // The princess is stored under the new move number before the path routine begins.
                Undo.Add(Princess, MoveCount);
                PathCalculationRoutine = StartCoroutine(CalculatePath(Princess, action));
            }
        }

        /// <summary>
        /// Unity calls this when the app loses or regains focus on mobile. The stored flag feeds
        /// IsReady.
        /// </summary>
        protected void OnApplicationPause(bool pauseStatus)
        {
            _applicationPause = pauseStatus;
        }

        #endregion

        /// <summary>
        /// Arrow keys map to moves and Space to ResetStatuses, except on mobile. On mobile, a
        /// single-finger swipe gives a move and a short tap gives ResetStatuses. Only one result is
        /// returned per frame, and it is checked in a fixed order.
        /// </summary>
        protected virtual Hero.ActionType ReadInput()
        {
            if (Princess != null)
            {
                // On mobile, only touch is read and keys are ignored.
                if (!Application.isMobilePlatform)
                {
                    if (Input.GetKeyDown(KeyCode.RightArrow))
                    {
                        return Hero.ActionType.MoveRight;
                    }

                    if (Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        return Hero.ActionType.MoveDown;
                    }

                    if (Input.GetKeyDown(KeyCode.LeftArrow))
                    {
                        return Hero.ActionType.MoveLeft;
                    }

                    if (Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        return Hero.ActionType.MoveUp;
                    }

                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        return Hero.ActionType.ResetStatuses;
                    }
                }
                else
                {
                    // Gestures with two or more fingers are ignored, and tracking state is left as
                    // is.
                    if (Input.touchCount == 1)
                    {
                        Touch t = Input.GetTouch(0);

                        switch (t.phase)
                        {
                            case TouchPhase.Began:
                            {
                                // A touch that starts on a UI element is not treated as a gesture,
                                // so buttons do not also move the princess.
                                if (EventSystem.current.IsPointerOverGameObject(t.fingerId))
                                {
                                    _touched = false;
                                    break;
                                }

                                _touched = true;
                                _firstTouchPos = t.position;
                                _lastTouchPos = t.position;
                                break;
                            }
                            case TouchPhase.Moved:
                            {
                                if (_touched)
                                {
                                    _lastTouchPos = t.position;
                                }
                                break;
                            }
                            case TouchPhase.Ended:
                            {
                                if (_touched)
                                {
                                    _touched = false;
                                    _lastTouchPos = t.position;

                                    // Absolute offsets on each axis, in screen pixels.
                                    float dx = Mathf.Abs(_lastTouchPos.x - _firstTouchPos.x);
                                    float dy = Mathf.Abs(_lastTouchPos.y - _firstTouchPos.y);
                                    // Scales the threshold to screen height, so the same physical
                                    // swipe counts on any resolution.
                                    float minDragDist = MinDragDistance*Screen.height;

                                    // The larger axis decides the direction. For example, dx 200
                                    // and dy 50 gives a move right, or a move left if x went down.
                                    if (dx > minDragDist || dy > minDragDist)
                                    {
                                        if (dx > dy)
                                        {
                                            return _lastTouchPos.x > _firstTouchPos.x ? Hero.ActionType.MoveRight : Hero.ActionType.MoveLeft;
                                        }

                                        return _lastTouchPos.y > _firstTouchPos.y ? Hero.ActionType.MoveUp : Hero.ActionType.MoveDown;
                                    }

                                    // A touch that ends without moving far enough is a tap.
                                    return Hero.ActionType.ResetStatuses;
                                }

                                break;
                            }
                        }
                    }
                }
            }

            return Hero.ActionType.None;
        }

        /// <summary>
        /// Final step of every build. It places the field at the origin, marks the board built,
        /// releases BuildingRoutine, creates the princess and intro, and clears undo history. Play
        /// can start once the camera pan also ends.
        /// </summary>
        protected virtual void SetupSceneAfterLevelBuilding()
        {
            transform.position = new Vector3(0, 0, transform.position.z);
            _isBuilt = true;
            BuildingRoutine = null;
            // Any previous princess is removed before the content pack's hero prefab is
            // instantiated. If the pack has no hero, Princess is left as the value the destroy
            // call returned.
            Princess = Princess.DestroyGameObject();

            if (_content.Heroes != null)
            {
                Princess = Instantiate(_content.Heroes);
            }

            if (Princess != null)
            {
                // Start coordinates are floor cells. Sorting uses the array row 2·StartY+1,
                // matching the row order the cells were sorted with.
                Princess.WarpTo(StartX, StartY, false);
                Princess.SetupRendererSorting(ArraySizeFromSize(StartY));
            }

            // An intro already in the scene is kept. A new one comes only from the current level's
            // intro prefab.
            if (LevelIntro == null && Level.CurrentLevel != null && Level.CurrentLevel.LevelIntro != null)
            {
                LevelIntro = Instantiate(Level.CurrentLevel.LevelIntro);
                _showIntro = true;
            }

            // Undo steps from the previous board no longer apply to the new cells.
            Undo.ClearHistory();
            UpdateUI();

            if (Level.CurrentLevel != null && Application.isPlaying)
            {
                GoogleAnalyticsV3.instance.LogEvent("Technical", "EndBuild", Level.CurrentLevel.LevelName, 1);
                GoogleAnalyticsV3.instance.LogScreen(Level.CurrentLevel.LevelName);
            }

            IsPaused = false;
        }

        /// <summary>
        /// Points the camera at the board centre and fits its orthographic size to the screen.
        /// Outside play mode the camera jumps straight there and the post-pan setup runs at once.
        /// In play mode it pans.
        /// </summary>
        protected virtual void SetupCameraAfterLevelBuilding(Camera cam)
        {
            // The pan starts from wherever the camera is, which async builds set below the board.
            if (Application.isPlaying)
            {
                MoveCameraRoutine = StartCoroutine(MoveCameraTo(cam, SizeX/2f, SizeY/2f + CameraVisualOffset));
            }
            else
            {
                // Board slots are half a unit apart, so a 9-wide board spans 0..9 in x and is
                // centred at 4.5.
                cam.transform.position = new Vector3(SizeX/2f, SizeY/2f + CameraVisualOffset, cam.transform.position.z);

                if (_levelVisibleNameText != null && Level.CurrentLevel != null)
                {
                    _levelVisibleNameText.text = Level.CurrentLevel.LevelVisibleName;
                }

                SetupSceneAfterCameraStopMoving();
            }

            // If the board is wider than the screen, its width decides the size. A 9×8 board in a
            // 9:16 portrait view gives 9/(2·0.5625)+0.5 = 8.5. In 16:9 landscape the height rule
            // gives 8/2+0.5 = 4.5. The .5 adds a margin.
            var camAspect = (float)Screen.width/Screen.height;
            if ((float)SizeX/SizeY > camAspect)
            {
                cam.orthographicSize = SizeX/(2*camAspect) + .5f;
            }
            else
            {
                cam.orthographicSize = SizeY/2f + .5f;
            }
        }

        /// <summary>
        /// Runs when the camera comes to rest. It shows the level intro once, with its menu and any
        /// enemy, and restarts the level clock so the time before the pan ends is not counted.
        /// </summary>
        protected virtual void SetupSceneAfterCameraStopMoving()
        {
            if (LevelIntro != null && _showIntro)
            {
                _showIntro = false;
              
                var menu = LevelIntro.GetComponentInChildren<MenuBase>(true);

                if (menu != null)
                {
                    menu.Show();
                }

                // The intro enemy is sorted by its array row and unfrozen only now, so it cannot
                // act before the board is in view.
                var enemy = LevelIntro.GetComponentInChildren<Enemy>(true);

                if (enemy != null)
                {
                    enemy.SetupRendererSorting(ArraySizeFromSize(enemy.PositionY));
                    enemy.IsFrozen = false;
                }
            }

            LevelCurrentTime = 0;
        }

        #region Building

        /// <summary>
        /// Rejects a build while an async build runs. Otherwise it needs level XML that parses to a
        /// root, positive slot counts and a content pack with at least one prefab of each wall and
        /// floor kind. XDocument.Parse throws on malformed XML rather than returning false.
        /// </summary>
        private bool ValidateDataForLevelBuilding(Level level, out XDocument xDoc)
        {
            xDoc = null;

            if (BuildingRoutine != null)
            {
                Debug.LogError("Another build subprogram is running");
                return false;
            }

            if (level != null && !string.IsNullOrEmpty(level.LevelStructure))
            {
                // xDoc is handed back to the caller, so the XML is parsed only once per build.
                xDoc = XDocument.Parse(level.LevelStructure);

                if (xDoc.Root != null && level.ArraySizeX > 0 && level.ArraySizeY > 0 && level.Content != null &&
                    level.Content.WallsIntersections != null && level.Content.WallsIntersections.Length > 0 &&
                    level.Content.VerticalWalls != null && level.Content.VerticalWalls.Length > 0 &&
                    level.Content.HorizontalWalls != null && level.Content.HorizontalWalls.Length > 0 &&
                    level.Content.Floor != null && level.Content.Floor.Length > 0)
                {
                    return true;
                }
            }

            Debug.LogError("Can not build a level. Input data corrupted!");
            return false;
        }

        /// <summary>
        /// Same rules as the level overload, for builds with no XML. The interactables list is not
        /// checked because those builds place none.
        /// </summary>
        private bool ValidateDataForLevelBuilding(ContentPack contentPack, int sizeX, int sizeY)
        {
            if (BuildingRoutine != null)
            {
                Debug.LogError("Another build subprogram is running");
                return false;
            }

            if (sizeX > 0 && sizeY > 0 && contentPack != null && contentPack.WallsIntersections != null &&
                contentPack.WallsIntersections.Length > 0 && contentPack.VerticalWalls != null &&
                contentPack.VerticalWalls.Length > 0 && contentPack.HorizontalWalls != null &&
                contentPack.HorizontalWalls.Length > 0 && contentPack.Floor != null &&
                contentPack.Floor.Length > 0)
            {
                return true;
            }

            Debug.LogError("Can not build a level. Input data corrupted!");
            return false;
        }

        /// <summary>
        /// Async form of Build's loop: one full row of slots per frame, then camera and scene setup
        /// once the last row exists.
        /// </summary>
        private IEnumerator Building(int arraySizeX, int arraySizeY, XElement xRoot)
        {
            for (int y = 0; y < arraySizeY; y++)
            {
                var rowEl = xRoot.Elements("row").First(row => row.Attribute("index").Value == y.ToString());

                for (int x = 0; x < arraySizeX; x++)
                {
                    var cell = rowEl.Elements("column").First(column => column.Attribute("index").Value == x.ToString())
                        .Element("cell");

                    Cells[y * arraySizeX + x] = BuildCell(cell, x, y);
                }

                // One row per frame. A 17-row board takes 17 frames before setup runs.
                yield return null;
            }

            SetupCameraAfterLevelBuilding(Camera.main);
            SetupSceneAfterLevelBuilding();
        }

        /// <summary>
        /// Async form of BuildRandom: one column per frame, in the same column-first order.
        /// </summary>
        private IEnumerator BuildingRandom(int arraySizeX, int arraySizeY)
        {
            for (int x = 0; x < arraySizeX; x++)
            {
                for (int y = 0; y < arraySizeY; y++)
                {
                    Cells[y * arraySizeX + x] = BuildCellRandom(x, y);
                }

                yield return null;
            }

            SetupCameraAfterLevelBuilding(Camera.main);
            SetupSceneAfterLevelBuilding();
        }

        /// <summary>
        /// Async form of BuildDefault: one row per frame.
        /// </summary>
        private IEnumerator BuildingDefault(int arraySizeX, int arraySizeY)
        {
            for (int y = 0; y < arraySizeY; y++)
            {
                for (int x = 0; x < arraySizeX; x++)
                {
                    Cells[y * ArraySizeX + x] = BuildCellDefault(x, y);
                }

                yield return null;
            }

            SetupCameraAfterLevelBuilding(Camera.main);
            SetupSceneAfterLevelBuilding();
        }

        /// <summary>
        /// Creates one slot from XML. The slot's parity picks the prefab list: even-even is an
        /// intersection, even x a vertical wall, even y a horizontal wall and odd-odd a floor. The
        /// identifier selects the prefab. An empty interactable identifier means no object. An
        /// unknown identifier makes First throw.
        /// </summary>
        private CellBase BuildCell(XElement xData, int x, int y)
        {
            string cellIdentifier = xData.Attribute("identifier").Value;
            string cellInteractableIdentifier = xData.Element("interactable").Attribute("identifier").Value;

            CellBase cell;

            // For example, slot (0,0) is an intersection, (0,1) a vertical wall, (1,0) a
            // horizontal wall and (1,1) a floor.
            bool evenX = x % 2 == 0, evenY = y % 2 == 0;

            if (evenX && evenY)
            {
                cell = Instantiate(
                    Content.WallsIntersections.First(wallCell => wallCell.Identifier == cellIdentifier),
                    transform);
                cell.WallOrientation = WallOrientations.Intersection;
            }
            else if (evenX)
            {
                cell = Instantiate(Content.VerticalWalls.First(wallCell => wallCell.Identifier == cellIdentifier),
                    transform);
                cell.WallOrientation = WallOrientations.Vertical;
            }
            else if (evenY)
            {
                cell = Instantiate(Content.HorizontalWalls.First(wallCell => wallCell.Identifier == cellIdentifier),
                    transform);
                cell.WallOrientation = WallOrientations.Horizontal;
            }
            else
            {
                cell = Instantiate(Content.Floor.First(floorCell => floorCell.Identifier == cellIdentifier), transform);
                cell.WallOrientation = WallOrientations.NotAWall;
            }

            // The interactable is a child of its cell, so it shares the cell's position and active
            // state.
            if (!string.IsNullOrEmpty(cellInteractableIdentifier))
            {
                cell.InteractableObject =
                    Instantiate(Content.Interactables.First(interact => interact.Identifier == cellInteractableIdentifier),
                        cell.transform);
                cell.InteractableObject.SetupRendererSorting(y);
            }

            // Sorting is by array row, so higher rows are ordered consistently with the princess
            // sorted at 2·StartY+1.
            cell.SetupRendererSorting(y);
            // bool.Parse accepts only true or false, in any letter case. Any other value throws.
            cell.gameObject.SetActive(bool.Parse(xData.Attribute("isActive").Value));
            // Each slot is half a unit from the next, on top of the prefab's own offset, so floor
            // p sits at p+0.5 between walls at p and p+1.
            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x + x/2f,
                cell.transform.localPosition.y + y/2f, 0);

            return cell;
        }

        /// <summary>
        /// Random layout: intersections use a random prefab, other slots use the first prefab of
        /// their kind. Only the visibility of inner wall slots is random.
        /// </summary>
        private CellBase BuildCellRandom(int x, int y)
        {
            CellBase cell;
            bool evenX = x % 2 == 0, evenY = y % 2 == 0;
            bool wall = evenX || evenY;

            if (evenX && evenY)
            {
                // Random.Range with int bounds excludes the upper bound, so every index is valid.
                int rnd = Random.Range(0, Content.WallsIntersections.Length);
                cell = Instantiate(Content.WallsIntersections[rnd], transform);
                cell.WallOrientation = WallOrientations.Intersection;
            }
            else if (evenX)
            {
                cell = Instantiate(Content.VerticalWalls[0], transform);
                cell.WallOrientation = WallOrientations.Vertical;
            }
            else if (evenY)
            {
                cell = Instantiate(Content.HorizontalWalls[0], transform);
                cell.WallOrientation = WallOrientations.Horizontal;
            }
            else
            {
                cell = Instantiate(Content.Floor[0], transform);
                cell.WallOrientation = WallOrientations.NotAWall;
            }

            cell.SetupRendererSorting(y);
            // Floor cells and the outer border are always active. Each inner wall slot is shown
            // with a chance of one half.
            cell.gameObject.SetActive(!wall || x == 0 || y == 0 || x == ArraySizeX - 1 || y == ArraySizeY - 1 || Random.value < .5f);
            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x + x/2f,
                cell.transform.localPosition.y + y/2f, 0);

            return cell;
        }

        /// <summary>
        /// Open layout: first prefab of each kind, all floors active and only the border ring of
        /// wall slots active.
        /// </summary>
        private CellBase BuildCellDefault(int x, int y)
        {
            CellBase cell;
            bool evenX = x % 2 == 0, evenY = y % 2 == 0;
            bool wall = evenX || evenY;

            if (evenX && evenY)
            {
                cell = Instantiate(Content.WallsIntersections[0], transform);
                cell.WallOrientation = WallOrientations.Intersection;
            }
            else if (evenX)
            {
                cell = Instantiate(Content.VerticalWalls[0], transform);
                cell.WallOrientation = WallOrientations.Vertical;
            }
            else if (evenY)
            {
                cell = Instantiate(Content.HorizontalWalls[0], transform);
                cell.WallOrientation = WallOrientations.Horizontal;
            }
            else
            {
                cell = Instantiate(Content.Floor[0], transform);
                cell.WallOrientation = WallOrientations.NotAWall;
            }

            cell.SetupRendererSorting(y);
            // With ArraySizeX 19 and ArraySizeY 17, only slots with x 0 or 18, or y 0 or 16, are
            // active among the walls.
            cell.gameObject.SetActive(!wall || x == 0 || y == 0 || x == ArraySizeX - 1 || y == ArraySizeY - 1);
            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x + x/2f,
                cell.transform.localPosition.y + y/2f, 0);

            return cell;
        }

        #endregion

        #region CameraControl

        /// <summary>
        /// Centres the camera horizontally on the board and low enough that the top of its view
        /// sits CameraVisualOffset below y = 0, where the board starts.
        /// </summary>
        private Vector3 CameraOutOfViewPosition(Camera cam)
        {
            return new Vector3(_sizeX/2f, -cam.orthographicSize - CameraVisualOffset, cam.transform.position.z);
        }

        /// <summary>
        /// Pans the camera toward (x, y) by a fixed fraction each frame while sliding the
        /// level-name panel in from the right edge. On arrival it snaps both into place, clears
        /// MoveCameraRoutine and runs the post-pan setup.
        /// </summary>
        private IEnumerator MoveCameraTo(Camera cam, float x, float y)
        {
            // The pan starts on the next frame, so StartCoroutine has handed back
            // MoveCameraRoutine before the routine clears it at its end.
            yield return null;

            // Fallback resting x for the name panel when it has no RectTransform.
            float startX = 5f;
            if (LevelVisibleNameInfo != null)
            {
                var t = LevelVisibleNameInfo.transform as RectTransform;
                if (t != null)
                {
                    startX = t.anchoredPosition.x;
                    // The panel is parked one screen width to the right and eased back to its
                    // original x during the pan.
                    t.anchoredPosition = new Vector2(Screen.width, t.anchoredPosition.y);
                }

                if (_levelVisibleNameText != null && Level.CurrentLevel != null)
                {
                    _levelVisibleNameText.text = Level.CurrentLevel.LevelVisibleName;
                }
            }

            while (true)
            {
                // Each axis is checked on its own, so one that is already close stops moving while
                // the other continues.
                bool needMoveByX = Mathf.Abs(x - cam.transform.position.x) > CameraMoveStep;
                bool needMoveByY = Mathf.Abs(y - cam.transform.position.y) > CameraMoveStep;

                // Both axes within CameraMoveStep ends the pan with an exact snap, so the easing
                // never has to reach the target.
                if (needMoveByX == false && needMoveByY == false)
                {
                    cam.transform.position = new Vector3(x, y, cam.transform.position.z);

                    if (LevelVisibleNameInfo != null)
                    {
                        var t = LevelVisibleNameInfo.transform as RectTransform;
                        if (t != null)
                        {
                            t.anchoredPosition = new Vector2(startX, t.anchoredPosition.y);
                        }
                    }

                    break;
                }

                float newX = cam.transform.position.x;
                if (needMoveByX)
                {
                    // Moves 5% of the remaining gap each frame. From y = -4.8 toward 4.3, the
                    // first frame moves 0.455.
                    newX = Mathf.Lerp(newX, x, CameraMoveStep);
                }

                float newY = cam.transform.position.y;
                if (needMoveByY)
                {
                    newY = Mathf.Lerp(newY, y, CameraMoveStep);
                }

                cam.transform.position = new Vector3(newX, newY, cam.transform.position.z);

                if (LevelVisibleNameInfo != null)
                {
                    var t = LevelVisibleNameInfo.transform as RectTransform;
                    if (t != null)
                    {
                        // The panel uses the same fraction, so it settles over about the same
                        // number of frames as the camera.
                        t.anchoredPosition = new Vector2(Mathf.Lerp(t.anchoredPosition.x, startX, CameraMoveStep), t.anchoredPosition.y);
                    }
                }

                yield return null;
            }

            StopCoroutine(MoveCameraRoutine);
            MoveCameraRoutine = null;

            // Runs after MoveCameraRoutine is cleared, so IsReady can turn true as soon as the
            // intro and level clock are set up.
            SetupSceneAfterCameraStopMoving();
        }

        #endregion
    }
}
