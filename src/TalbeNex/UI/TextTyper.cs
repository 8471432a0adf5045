/*
 * Types a Text component's authored content one character at a time. Start stores the text, clears
 * it and starts a coroutine that appends each character after a LetterPause wait, then fires
 * OnTextTyped; empty text fires the event without waiting.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TalbeNex.UI
{
    [RequireComponent(typeof(Text))]
    [DisallowMultipleComponent]
    public class TextTyper : MonoBehaviour
    {
        public const float LetterPause = 0.0133f;

        [SerializeField]
        public UnityEvent OnTextTyped = new UnityEvent();

        private string _message = null;

        private Text _text = null;

        #region MonoBehaviour implementation

        protected void Awake()
        {
            _text = GetComponent<Text>();
        }

        protected void Start()
        {
            _message = _text.text;
            _text.text = string.Empty;

            StartCoroutine(TypeText());
        }

        #endregion

        private IEnumerator TypeText()
        {
            foreach (char letter in _message.ToCharArray())
            {
                _text.text += letter;
                // A wait shorter than a frame still lasts at least one frame, so at 60 fps this
                // adds about one character per frame.
                yield return new WaitForSeconds(LetterPause);
            }

            OnTextTyped.Invoke();
        }
    }
}
