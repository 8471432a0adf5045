/*
 * Drives a menu's show and hide through an Animator. Each request sets the animation direction,
 * waits the optional delay, and then takes one of two paths. Without animation it jumps to the end
 * of the slide clip and reports completion at once. With animation it starts a coroutine that
 * polls layer 0 until the current state finishes, then reports. Both paths set the "SlideIn"
 * animator bool last, and the animator's transitions choose the clip from that bool.
 */
using System.Collections;

using UnityEngine;

namespace TalbeNex.UI
{
    [RequireComponent(typeof(Animator))]
    public class SlideInOutMenu : MenuBase
    {
        /// <seealso cref="SlideOutAnimName"/>
        public string SlideInAnimName = "SlideIn";

        /// <seealso cref="SlideInAnimName"/>
        public string SlideOutAnimName = "SlideOut";

        private Animator _animator = null;

        private Coroutine _showRoutine = null;

        private Coroutine _hideRoutine = null;

        /// <summary>
        /// Determines if the menu should animate slide-in animation when showing
        /// </summary>
        private bool _slideInNow = false;

        #region MonoBehaviour implementation

        protected virtual void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        #endregion

        #region Overriden methods

        protected override IEnumerator InnerShow(bool animate, float delay)
        {
            this.AnimationDirection = AnimationDirections.In;
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            // Added only after the delay, so a delayed menu is not counted as open while it waits,
            // and only once when a shown menu is shown again.
            if (!OpenedMenus.Contains(this))
                OpenedMenus.Add(this);

            if (!animate || !NeedOpenAnimation)
            {
                // Layer -1 with normalized time 1.0 plays the named state from its final frame, so
                // the menu appears fully open with no visible motion.
                _animator.Play(SlideInAnimName, -1, 1.0f);
                OnShowed();
            }
            else
            {
                // The coroutine runs up to its first yield immediately, so the "SlideIn" bool set
                // below is already in place before it reads any state time.
                _showRoutine = StartCoroutine(Showing());
            }

            _slideInNow = true;
            _animator.SetBool("SlideIn", _slideInNow);
        }

        protected override IEnumerator InnerHide(bool animate, float delay)
        {
            this.AnimationDirection = AnimationDirections.Out;
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            if (!animate || !NeedCloseAnimation)
            {
                _animator.Play(SlideOutAnimName, -1, 1.0f);
                OnHided();
            }
            else
            {
                _hideRoutine = StartCoroutine(Hiding());
            }

            _slideInNow = false;
            _animator.SetBool("SlideIn", _slideInNow);
        }

        #endregion

        #region Private functionality

        private IEnumerator Showing()
        {
            // Waiting until frame end lets the animator enter the state chosen by the new
            // "SlideIn" value. Reading sooner could see the previous clip, already at 1.0, and
            // report completion early.
            yield return new WaitForEndOfFrame();
            while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                yield return null;

            StopCoroutine(_showRoutine);
            OnShowed();
        }

        private IEnumerator Hiding()
        {
            yield return new WaitForEndOfFrame();
            while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                yield return null;

            StopCoroutine(_hideRoutine);
            OnHided();
        }

        #endregion

    }
}
