/*
 * Invokes the assigned actions on each frame the Cancel input button is pressed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ThePrincess
{
    public class OnCancelButtonDown : MonoBehaviour
    {
        public UnityEvent Actions = new UnityEvent();

        protected void Update()
        {
            if (Input.GetButtonDown("Cancel"))
                Actions.Invoke();
        }
    }
}
