/*
 * Holds one item for a detail page and uses the item's text as the title; both are null when no
 * item is passed.
 */
using MiviLio.Models;

namespace MiviLio.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public Item Item { get; set; }
        public ItemDetailViewModel(Item item = null)
        {
            Title = item?.Text;
            Item = item;
        }
    }
}
