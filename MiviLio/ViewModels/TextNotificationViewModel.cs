/*
 * Loads message threads for the language stored in settings, replacing the list's contents on each
 * load.
 */
using System.Threading.Tasks;
using MiviLio.Resx;
using MiviLio.Services;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    public class TextNotificationViewModel : BaseListViewModel<TextNotification>
    {
        public TextNotificationViewModel(IExceptionService exceptionService) : base(exceptionService)
        {
            Title = AppResources.Messages;
        }

        public override async Task LoadItems()
        {
            var _settings = DependencyService.Get<ISettings>();
            // The list is cleared before the fetch, so it is empty while the request runs and
            // stays empty if the fetch throws.
            Items.Clear();
            var threads = await DataService.GetTextNotifications(_settings.Language);
            foreach (var thread in threads)
            {
                Items.Add(thread);
            }
        }
    }
}
