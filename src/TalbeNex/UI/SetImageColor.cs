using UnityEngine;
using UnityEngine.UI;

namespace TalbeNex.UI
{
    /// <summary>
    /// Helper class for Image color.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    public class SetImageColor : MonoBehaviour
    {
        private Image _image;
        /// <summary>
        /// Set Image color. The string is parsing via Html notation.
        /// <para>Example of Html notation "#13ABD9".</para>
        /// </summary>
        public void SetColor(string color)
        {
            Color col;
            // Null, empty or unparseable strings leave the color as it was. Calls made before
            // Awake has cached the Image are ignored too.
            if (_image != null && !string.IsNullOrEmpty(color) && ColorUtility.TryParseHtmlString(color, out col))
                _image.color = col;
        }
        protected void Awake()
        {
            _image = GetComponent<Image>();
        }
    }
}
