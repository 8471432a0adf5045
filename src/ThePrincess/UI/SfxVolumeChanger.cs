/*
 * Binds a Slider to ApplicationSettings.SfxVolume. Start loads the stored value into the slider
 * and Change writes edits back. Both show DisableImage while the volume is not above zero.
 */
using UnityEngine;
using Text = UnityEngine.UI.Text;
using Slider = UnityEngine.UI.Slider;
using Image = UnityEngine.UI.Image;
 

using ThePrincess.Core;

namespace ThePrincess.UI
{
    [RequireComponent(typeof(Slider))]
    public class SfxVolumeChanger : MonoBehaviour
    {
        public Image DisableImage;

        Slider _slider;

        public void Change()
        {
            ApplicationSettings.SfxVolume = _slider.value;

            if (DisableImage != null)
            {
                // For example, a value of 0 enables the image and 0.5 disables it.
                DisableImage.enabled = !(_slider.value > 0);
            }            
        }

        protected void Awake()
        {
            _slider = GetComponent<Slider>();            
        }

        protected void Start()
        {
            _slider.value = ApplicationSettings.SfxVolume;

            if (DisableImage != null)
            {
                DisableImage.enabled = !(_slider.value > 0);
            }
        }
    }
}
