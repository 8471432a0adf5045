/*
 * Fills the attached Text with the Key's entry for the language in ApplicationSettings each time
 * it is enabled. The last applied language is remembered so a repeated request skips the lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using TalbeNex;
using ThePrincess.Core;

namespace ThePrincess.UI
{
    [RequireComponent(typeof(Text))]
    [DisallowMultipleComponent]
    public class UILocalizator : MonoBehaviour
    {
        public Localization LocalizationPack;

        public string Key;

        private TalbeNex.Localization.Languages? _currentLanguage = null;

        private Text _text;

        public void Translate()
        {
            Translate(ApplicationSettings.Language);
        }

        public void Translate(TalbeNex.Localization.Languages language)
        {
            // _currentLanguage starts null, so the first call with a pack, a key and a Text always
            // applies; after that, only a change of language does.
            if (_currentLanguage == language || LocalizationPack == null || string.IsNullOrEmpty(Key) || _text == null)
                return;
            _text.text = LocalizationPack.GetValue(Key, language);
            _currentLanguage = language;
        }

        protected void Awake()
        {
            _text = GetComponent<Text>();
        }

        protected void OnEnable()
        {
            Translate();
        }
    }
}
