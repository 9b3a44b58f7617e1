/*
 * Fills a guestbook row with the entry's name, long-format date and message whenever a
 * GuestbookEntry is bound, then asks the list to re-measure the row.
 */
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;

using Microsoft.Extensions.Options;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestbookEntryCell : ViewCell
    {
        public GuestbookEntryCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            var guestbookEntry = this.BindingContext as GuestbookEntry;

            if (guestbookEntry == null)
            {
                return;
            }

            this.Name.Text = guestbookEntry.Name;
            this.Date.Text = guestbookEntry.Date.ToLongString();
            this.Message.Text = guestbookEntry.Message;
            // Messages vary in length, so the row height must be recalculated after the text
            // changes, or the text could be clipped.
            this.ForceUpdateSize();

            base.OnBindingContextChanged();
        }
    }
}
