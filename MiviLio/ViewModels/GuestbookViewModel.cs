/*
 * Loads guestbook entries into a list kept newest first. New results are merged into what is
 * already shown rather than replacing it, so a repeated load adds only entries whose ID is not yet
 * in the list.
 */
using System.Linq;
using System.Threading.Tasks;
using MiviLio.Resx;
using MiviLio.Services;
using PeldaRen.Entities.Shared.Endpoint;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{
    public class GuestbookViewModel : BaseListViewModel<GuestbookEntry>
    {
        public GuestbookViewModel(IExceptionService exceptionService) : base(exceptionService)
        {
            Title = AppResources.Guestbook;
        }

        public override async Task LoadItems()
        {
            var entries = await DataService.GetGuestbookEntries();

            foreach (var entry in entries)
            {
                if (Items.All(b => b.ID != entry.ID))
                {
                    Items.Insert(FindPosition(entry), entry);
                }
            }

            AnalyticsCommon.TrackEvent("Guestbook View");
        }

        /// <summary>
        /// Scans from the end for the last item dated later than the new entry and returns the
        /// index just after it. With dates 10, 8, 5, a new 7 gets index 2 and a new 12 gets 0. A
        /// new 8 gets index 1, so it lands before the existing 8.
        /// </summary>
        private int FindPosition(GuestbookEntry guestbookEntry)
        {
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].Date > guestbookEntry.Date)
                {
                    return i + 1;
                }
            }

            return 0;
        }
    }
}
