using MiviLio.Resx;
using MiviLio.Services;
using PeldaRen.Entities.Shared.Endpoint;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace MiviLio.ViewModels
{
    /// <summary>
    /// ViewModel for the gallery browse view (list of galleries)
    /// </summary>
    public class GalleryBrowseModel : BaseListViewModel<Gallery>
    {
        public GalleryBrowseModel(IExceptionService exceptionService) : base(exceptionService)
        {
            Title = AppResources.Galleries;
        }

        /// <summary>
        /// Overriden methode for loading gallery list items 
        /// </summary>
        /// <returns></returns>
        public override async Task LoadItems()
        {
            // Clears the list first so that a reload replaces the entries instead of appending to
            // them.
            var settings = DependencyService.Get<ISettings>();
            Items.Clear();
            var galleries = await DataService.GetGalleries(settings.Language);
            
            galleries.ForEach(item =>
            {
                Items.Add(item);
            });
            Analytics.TrackEvent("Gallery Browse");
        }
    }
}
