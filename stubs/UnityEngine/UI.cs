// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems): the UI components
// that the scripts use. They keep their state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn = true;
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float _value;

        /// <summary>
        /// Kept between minValue and maxValue.
        /// </summary>
        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    public class Dropdown : Selectable
    {
        public int value;
        public List<OptionData> options = new List<OptionData>();

        public class OptionData
        {
            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public Sprite image { get; }
        }

        public void AddOptions(List<Sprite> images)
        {
            images.ForEach(image => options.Add(new OptionData(image)));
        }
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
    }

    public class ContentSizeFitter : MonoBehaviour
    {
    }

    public class ToggleGroup : MonoBehaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The enabled event system is the current one; it keeps the selected object.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        /// <summary>
        /// Whether the pointer is over UI, as the host's input says.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return Host.PointerOverUI;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
