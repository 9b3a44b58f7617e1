/*
 * A plain data holder for an item's id, text and description.
 */
namespace MiviLio.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
