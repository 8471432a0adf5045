using System;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TalbeNex;

namespace TalbeNex.UI
{
    /// <summary>
    /// Base class for game menu controller.
    /// Use it to create new menu.
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class MenuBase : MonoBehaviour
    {
        /// <summary>
        /// Frame of last applied command
        /// </summary>
        protected static int LastFrameCommandAccepted;
        /// <summary>
        /// Delay before Show animation.
        /// </summary>
        public float StartOpenDelay;
        /// <summary>
        /// Delay before Hide animation.
        /// </summary>
        public float StartCloseDelay;
        /// <summary>
        /// Using open animation
        /// </summary>
        public bool NeedOpenAnimation = true;
        /// <summary>
        /// Using close animation
        /// </summary>
        public bool NeedCloseAnimation = true;
        public UnityEvent OnShowStarted = new UnityEvent();

        /// <summary>
        /// List of all openaed menus
        /// </summary>
        protected static List<MenuBase> OpenedMenus = new List<MenuBase>();
        /// <summary>
        /// Count of opened menus
        /// </summary>
        public static int OpenedMenusCount { get { return OpenedMenus.Count; } }
        /// <summary>
        /// Get opened menus
        /// </summary>
        public static ReadOnlyCollection<MenuBase> GetOpenedMenus { get { return OpenedMenus.AsReadOnly(); } }
        /// <summary>
        /// Direction animation for menu
        /// </summary>
        public AnimationDirections AnimationDirection { get; protected set; }
        /// <summary>
        /// Editor helper. Returns true if this menu is opened.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                // Compares with Unity's == on UnityEngine.Object, so a destroyed menu still in the
                // list does not match a live one.
                for (int i = 0; i < OpenedMenus.Count; i++)
                {
                    if (OpenedMenus[i] == this)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Close all opened menu.
        /// </summary>
        public static void HideAll()
        {
            // Each menu closes through Hide. The shared per-frame check is cleared before each
            // one so every menu is accepted, and a copy is walked since hiding leaves the list.
            foreach (var menu in OpenedMenus.ToArray())
            {
                LastFrameCommandAccepted = -1;
                menu.Hide();
            }
        }
        /// <summary>
        /// Start animation and run activate process for menu.
        /// </summary>
        public virtual void Show()
        {
            Show(NeedOpenAnimation);
        }
        /// <summary>
        /// Start animation and run deactivate process for menu.
        /// </summary>
        public virtual void Hide()
        {
            Hide(NeedCloseAnimation);
        }
        /// <summary>
        /// Immediate stop all coroutines and simple hide the menu.
        /// </summary>
        /// <param name="animate"></param>
        public virtual void ForceHide(bool animate)
        {
            // Skips the direction and per-frame checks of Hide and always hides with zero delay.
            StopAllCoroutines();
            StartCoroutine(InnerHide(animate, 0));
        }
        /// <summary>
        /// Callback when Show process or animation ends.
        /// </summary>
        public virtual void OnShowed()
        {
            // Resetting to Stopped lets the next Show or Hide pass the direction check.
            AnimationDirection = AnimationDirections.Stopped;
        }
        /// <summary>
        /// Callback when Hide process or animation ends.
        /// </summary>
        public virtual void OnHided()
        {
            AnimationDirection = AnimationDirections.Stopped;
            // Deactivating runs OnDisable at once, which already removes this menu from
            // OpenedMenus. The Remove below then finds nothing.
            gameObject.SetActive(false);
            OpenedMenus.Remove(this);
        }
        /// <summary>
        /// Show method with animation control.
        /// </summary>
        /// <param name="animate">If true then full play the animation.</param>
        /// <returns>True - changing started, False in other case.</returns>
        protected virtual bool Show(bool animate)
        {
            // LastFrameCommandAccepted is static, so only one Show or Hide is accepted per frame
            // across all menus. A menu already animating in also ignores repeated Show calls.
            if (AnimationDirection == AnimationDirections.In || LastFrameCommandAccepted == Time.frameCount)
                return false;
            LastFrameCommandAccepted = Time.frameCount;
            // The object must be active before StartCoroutine, because Unity cannot start a
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(InnerShow(animate, StartOpenDelay));
            OnShowStarted.Invoke();
            // Returns true only when StartOpenDelay is 0 or less. With a positive delay it returns
            // false even though the coroutine has started.
            return !(StartOpenDelay > 0);
        }
        /// <summary>
        /// Hide method with animation control.
        /// </summary>
        /// <param name="animate">If true then full play the animation.</param>
        /// <returns>True - changing started, False in other case.</returns>
        protected virtual bool Hide(bool animate)
        {
            // Same per-frame rule as Show, shared with every other menu. A menu already animating
            // out ignores repeated Hide calls.
            if (AnimationDirection == AnimationDirections.Out || LastFrameCommandAccepted == Time.frameCount)
                return false;
            LastFrameCommandAccepted = Time.frameCount;
            StopAllCoroutines();
            StartCoroutine(InnerHide(animate, StartCloseDelay));
            // Returns true only when StartCloseDelay is 0 or less.
            return !(StartCloseDelay > 0);
        }
        /// <summary>
        /// Removes this menu from the opened menus list.
        /// </summary>
        protected void OnDisable()
        {
            // Runs whenever the object is disabled, so a menu deactivated outside Hide also leaves
            // the list without OnHided.
            if (OpenedMenus.Contains(this))
                OpenedMenus.Remove(this);
        }
        /// <summary>
        /// Show process.
        /// Mast be use onShowed when show animation ends.
        /// </summary>
        /// <param name="animate">If true then full play the animation.</param>
        /// <param name="delay">Delay befor change menu state.</param>
        /// <returns>Need for coroutine.</returns>
        protected abstract IEnumerator InnerShow(bool animate, float delay);

        /// <summary>
        /// Hide process.
        /// Mast be use onHided when hide animation ends.
        /// </summary>
        /// <param name="animate">If true then full play the animation.</param>
        /// <param name="delay">Delay befor change menu state.</param>
        /// <returns>Need for coroutine.</returns>
        protected abstract IEnumerator InnerHide(bool animate, float delay);
    }
    /// <summary>
    /// Basic MenuShower
    /// </summary>
    public abstract class MenuShowerBase<T> : UniqueComponentAtObject where T : MenuBase
    {
        /// <summary>
        /// Link to MenuBase component
        /// </summary>
        public T Menu;

        /// <summary>
        /// Callback for Editor.
        /// </summary>
        protected void Reset()
        {
            if (Menu == null)
            {
                // Links automatically only when exactly one T exists in the scene. With none or
                // several, Menu stays null and must be set by hand.
                var menus = ExtensionMethods.FindObjectsOfTypeAtSceneAll<T>().ToArray();
                if (menus.Length == 1)
                    Menu = menus[0];
            }
        }
        /// <summary>
        /// Show link to MenuBase.
        /// </summary>
        public virtual void ShowMenu()
        {
            // With no Menu linked, ShowMenu and HideMenu do nothing.
            if (Menu != null)
                Menu.Show();
        }
        /// <summary>
        /// Hide link to MenuBase.
        /// </summary>
        public virtual void HideMenu()
        {
            if (Menu != null)
                Menu.Hide();
        }
    }
}
