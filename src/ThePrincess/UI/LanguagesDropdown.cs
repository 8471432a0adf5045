/*
 * Keeps a sprite-only dropdown and the stored application language in step. Start fills two flag
 * options and selects the saved language, and Change writes the chosen option back to
 * ApplicationSettings. Awake caches the Dropdown first, because Start uses it.
 */
using System.Collections.Generic;
using UnityEngine;

using TalbeNex.Localization;
using TalbeNex.UI;
using ThePrincess.Core;
using UnityEngine.UI;

namespace ThePrincess.UI
{
    [RequireComponent(typeof(Dropdown))]
    public class LanguagesDropdown : MonoBehaviour
    {
        public Sprite EnSprite;
        public Sprite RuSprite;
        
        
        Dropdown _dropdown;

        public void Change()
        {
            var index = _dropdown.value;

            // Start fixes the option order, so index 1 is the Russian sprite. Any other index,
            // including 0, falls back to English.
            switch (index)
            {
                case 1:
                    ApplicationSettings.Language = Languages.RU;
                    break;
                default:
                    ApplicationSettings.Language = Languages.EN;
                    break;
            }
        }

        protected void Awake()
        {
            _dropdown = GetComponent<Dropdown>();
            
            
        }

        protected void Start()
        {
            // This list order defines the index mapping that both switch statements use. Inserting
            // a sprite before RuSprite moves Russian off index 1.
            var items = new List<Sprite>();
            items.Add(EnSprite);
            items.Add(RuSprite);

            _dropdown.AddOptions(items);


            var language = ApplicationSettings.Language;
            // Any language other than RU selects option 0, the English sprite.
            switch (language)
            {
                case Languages.RU:
                    _dropdown.value = 1;
                    break;
                default:
                    _dropdown.value = 0;
                    break;
            }
        }
    }
}
