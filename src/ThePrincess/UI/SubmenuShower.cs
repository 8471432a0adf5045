/*
 * Closes its menu on the Cancel button, but only when that menu is the last entry among the opened
 * menus. One press therefore closes just the most recently opened menu.
 */
using UnityEngine;

using TalbeNex.UI;
namespace ThePrincess.UI
{
    public class SubmenuShower : MenuShowerBase<SlideInOutMenu>
    {
        protected void Update()
        {
            if (this.Menu.IsOpened && Input.GetButtonDown("Cancel"))
            {
                var opened = MenuBase.GetOpenedMenus;
                if (opened[opened.Count-1] == this.Menu)
                {
                    this.Menu.Hide();
                }
            }
        }
    }
}
