/*
 * Picks one of four cell templates for each list item by testing the item's runtime type. The
 * templates are built once in the constructor and reused, and any item of another type raises an
 * exception.
 */
using MiviLio.Entities;
using MiviLio.ViewCells;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;

namespace MiviLio
{
    /// <summary>
    /// Selects a template for a data type in a <see cref="ListView"/> to display an item in different styles.
    /// </summary>
    public class ViewCellSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is created once and the same instance is returned for every item of its
        /// type.
        /// </summary>
        private readonly DataTemplate guestbookEntry;
        private readonly DataTemplate galleryContent;
        private readonly DataTemplate textNotifcation;
        private readonly DataTemplate timelineEntry;
        
        public ViewCellSelector()
        {
            guestbookEntry = new DataTemplate(typeof(GuestbookEntryCell));
            galleryContent = new DataTemplate(typeof(GalleryContentCell));
            textNotifcation = new DataTemplate(typeof(TextNotificationCell));
            timelineEntry = new DataTemplate(typeof(TimelineEntryViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Type tests run in this order, so an item matching more than one type gets the first
            // matching template.
            if (item is GuestbookEntry)
            {
                return guestbookEntry;
            }
            else if (item is GalleryContent)
            {
                return galleryContent;
            }
            else if (item is TextNotification)
            {
                return textNotifcation;
            }
            else if (item is TimelineEntry)
            {
                return timelineEntry;
            }
            // A null item fails every test, so the GetType call throws before this exception is
            // made; a string item would give "Unknown device object: String".
            throw new UnknownDisplayItemException("Unknown device object: " + item.GetType().Name);
        }
    }
}
