using System;
using System.Globalization;
using System.IO;
using TalbeNex;
using TalbeNex.Localization;
using ThePrincess.UI;
using UnityEngine;

namespace ThePrincess.Core
{
    /// <summary>
    /// The player's settings, kept in pref.txt in persistentDataPath as name=value lines. A change
    /// of a volume or of ShowFps takes effect at once.
    /// </summary>
    public static class ApplicationSettings
    {
        private static float _musicVolume = 1f;
        private static float _sfxVolume = 1f;
        private static bool _showFps;
        private static string _appID;

        public static Languages Language = Languages.EN;
        public static string LastLevelID;

        /// <summary>
        /// True until settings saved earlier have been loaded.
        /// </summary>
        public static bool FirstLoad = true;

        public static bool IsLoaded;

        public static float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                Apply();
            }
        }

        public static float SfxVolume
        {
            get { return _sfxVolume; }
            set
            {
                _sfxVolume = value;
                Apply();
            }
        }

        public static bool ShowFps
        {
            get { return _showFps; }
            set
            {
                _showFps = value;
                Apply();
            }
        }

        /// <summary>
        /// The id of this install, made once and kept with the settings.
        /// </summary>
        public static string AppID
        {
            get
            {
                if (string.IsNullOrEmpty(_appID))
                {
                    _appID = Guid.NewGuid().ToString("N");
                }

                return _appID;
            }
        }

        /// <summary>
        /// The settings file; OnApplicationLoaded takes its presence as a returning player.
        /// </summary>
        public static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "pref.txt"); }
        }

        public static void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }

            var values = ValuesFile.Read(FilePath);

            string value;
            Languages language;
            float volume;

            if (values.TryGetValue("Language", out value) && Enum.TryParse(value, out language))
            {
                Language = language;
            }

            if (values.TryGetValue("MusicVolume", out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
            {
                _musicVolume = volume;
            }

            if (values.TryGetValue("SfxVolume", out value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
            {
                _sfxVolume = volume;
            }

            _showFps = values.TryGetValue("ShowFps", out value) && value == bool.TrueString;
            values.TryGetValue("LastLevelID", out LastLevelID);
            values.TryGetValue("AppID", out _appID);

            FirstLoad = values.Count == 0;
            IsLoaded = true;
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, new[]
            {
                "Language=" + Language,
                "MusicVolume=" + _musicVolume.ToString(CultureInfo.InvariantCulture),
                "SfxVolume=" + _sfxVolume.ToString(CultureInfo.InvariantCulture),
                "ShowFps=" + _showFps,
                "LastLevelID=" + LastLevelID,
                "AppID=" + AppID,
            });
        }

        /// <summary>
        /// Puts the volumes on the open scene's audio sources (looping ones play music, the others
        /// sound effects) and shows or hides the FPS counters.
        /// </summary>
        public static void Apply()
        {
            foreach (var source in ExtensionMethods.FindObjectsOfTypeAtSceneAll<AudioSource>())
            {
                source.volume = source.loop ? _musicVolume : _sfxVolume;
            }

            foreach (var counter in ExtensionMethods.FindObjectsOfTypeAtSceneAll<FPSCounter>())
            {
                counter.gameObject.SetActive(_showFps);
            }
        }
    }
}
