/*
 * Loads timeline entries for the language stored in settings, replacing the list on every load,
 * and logs a view event once the list is filled.
 */
using System.Threading.Tasks;
using MiviLio.Resx;
using MiviLio.Services;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{
    public class TimelineViewModel : BaseListViewModel<TimelineEntry>
    {
        public TimelineViewModel(IExceptionService exceptionService) : base(exceptionService)
        {
            Title = AppResources.Timeline;
        }

        public override async Task LoadItems()
        {
            var _settings = DependencyService.Get<ISettings>();
            Items.Clear();
            var threads = await DataService.GetTimeline(_settings.Language);
            foreach (var thread in threads)
            {
                Items.Add(thread);
            }

            // Logged only after a successful fetch, because an exception from the data service
            // skips this line.
            AnalyticsCommon.TrackEvent("Timeline View");
        }
    }
}
