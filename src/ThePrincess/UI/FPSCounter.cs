using UnityEngine;
using UnityEngine.UI;

namespace ThePrincess.UI
{
    /// <summary>
    /// Shows frames per second, measured over half a second. ApplicationSettings.ShowFps shows or
    /// hides it.
    /// </summary>
    [RequireComponent(typeof(Text))]
    [DisallowMultipleComponent]
    public class FPSCounter : MonoBehaviour
    {
        public const float MeasureTime = .5f;

        private Text _text;
        private int _frames;
        private float _time;

        protected void Awake()
        {
            _text = GetComponent<Text>();
        }

        protected void Update()
        {
            _frames++;
            _time += Time.deltaTime;

            if (_time >= MeasureTime)
            {
                _text.text = Mathf.RoundToInt(_frames / _time).ToString();
                _frames = 0;
                _time = 0;
            }
        }
    }
}
