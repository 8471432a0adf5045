using System;
using System.IO;
using UnityEngine;

namespace ThePrincess.Core
{
    /// <summary>
    /// A level: its board as XML, where the princess starts, its limits and what comes next.
    /// </summary>
    [CreateAssetMenu(menuName = "ThePrincess/Add level", order = 2)]
    public class Level : ScriptableObject
    {
        /// <summary>
        /// The level being played.
        /// </summary>
        public static Level CurrentLevel;

        public string LevelID;
        public string LevelName;
        public string LevelVisibleName;
        public string SceneNameOrPath;

        /// <summary>
        /// Rows of columns of cells, read by GameField.Build:
        /// &lt;row index="y"&gt;&lt;column index="x"&gt;&lt;cell identifier="" isActive=""&gt;
        /// &lt;interactable identifier="" /&gt;&lt;/cell&gt;&lt;/column&gt;&lt;/row&gt;.
        /// </summary>
        public string LevelStructure;

        public int ArraySizeX;
        public int ArraySizeY;
        public int StartX;
        public int StartY;
        public ContentPack Content;

        /// <summary>
        /// Moves allowed; 0 means no limit.
        /// </summary>
        public int MaxMove;

        /// <summary>
        /// Seconds allowed; 0 means no limit.
        /// </summary>
        public float MaxTime;

        public int ChestCount;
        public Level NextLevel;
        public GameObject LevelIntro;

        [NonSerialized] private LevelStatistics _statistics;

        /// <summary>
        /// The player's results on this level, read from its file in persistentDataPath on first
        /// use.
        /// </summary>
        public LevelStatistics Statistics
        {
            get
            {
                if (_statistics == null)
                {
                    _statistics = LevelStatistics.Load(StatisticsPath);
                }

                return _statistics;
            }
        }

        private string StatisticsPath
        {
            get { return Path.Combine(Application.persistentDataPath, "level_" + LevelID + ".txt"); }
        }

        public void SaveStatistics()
        {
            Statistics.Save(StatisticsPath);
        }
    }
}
