using System;
using System.Collections.Generic;
using TalbeNex.Localization;
using UnityEngine;

namespace ThePrincess.Core
{
    /// <summary>
    /// A pack of texts: for each key, its text in each language.
    /// </summary>
    [CreateAssetMenu(menuName = "ThePrincess/Add localization", order = 3)]
    public class Localization : ScriptableObject
    {
        public List<Entry> Entries = new List<Entry>();

        [Serializable]
        public class Entry
        {
            public string Key;
            public Languages Language;
            public string Value;
        }

        /// <summary>
        /// The key's text in that language; the key itself when the pack has none.
        /// </summary>
        public string GetValue(string key, Languages language)
        {
            var entry = Entries.Find(item => item.Key == key && item.Language == language);
            return entry != null ? entry.Value : key;
        }
    }
}
