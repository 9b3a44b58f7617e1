/*
 * Pairs a menu item type value with its display title.
 */
namespace MiviLio.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
