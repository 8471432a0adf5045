// Stand-in for the TextPic component of the Unity UI Extensions: a text whose links, written as
// <a href=name>shown text</a>, raise onHrefClick with their name when clicked.
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class TextPic : Text
    {
        public HrefClickEvent onHrefClick = new HrefClickEvent();

        [Serializable]
        public class HrefClickEvent : UnityEvent<string>
        {
        }

        /// <summary>
        /// A click on the character at that index of the text: a link there raises onHrefClick.
        /// </summary>
        public void OnPointerClick(int characterIndex)
        {
            foreach (Match link in Regex.Matches(text, "<a href=([^>\\n\\s]+)>(.*?)</a>"))
            {
                if (characterIndex >= link.Index && characterIndex < link.Index + link.Length)
                {
                    onHrefClick.Invoke(link.Groups[1].Value);
                }
            }
        }
    }
}
