/*
 * One side menu entry with its menu item, selection flag and title; the second constructor sets
 * only MenuItem.
 */
namespace LanlaZa.Mobile.Apps.Shared.Models
{
    public class SideMenuModel
    {
        public MenuEnum MenuItem { get; set; }

        public bool Selected { get; set; }

        public string Title { get; set; }

        public SideMenuModel()
        {
        }

        public SideMenuModel(MenuEnum menu)
        {
            MenuItem = menu;
        }
    }
}
