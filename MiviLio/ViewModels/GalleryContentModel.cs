/*
 * Lists one gallery's contents in the user's language and lets the user pick a file to share into
 * that gallery. Picking opens the device picker for the gallery's type, then navigates to a
 * FileSharingViewModel with this gallery preselected.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiviLio.Models;
using MiviLio.Services;
using PeldaRen.Entities.Shared.Endpoint;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    public class GalleryContentModel : BaseListViewModel<GalleryContent>
    {
        private Gallery _item;
        public Gallery Item
        {
            get => _item;
            set { SetProperty(ref _item, value); }
        }

        public ICommand SelectImageCommand { get; set; }
        /// <summary>
        /// Reads gallery.Name at once, so gallery must not be null.
        /// </summary>
        public GalleryContentModel(Gallery gallery) : base(null)
        {
            Item = gallery;
            Title = gallery.Name;
            IsBusy = false;

            SelectImageCommand = new Command(async () => 
                await ExcuteSelectImageCommand());
        }

        /// <summary>
        /// Overriden methode for loading gallery list items 
        /// </summary>
        /// <returns></returns>
        public override async Task LoadItems()
        {
            var settings = DependencyService.Get<ISettings>();
            // Clears before the await, so the list stays empty while fetching; analytics records
            // the gallery ID after the list is filled.
            Items.Clear();
            var galleryContents = await DataService.GetGalleryContents(Item.ID, settings.Language);
            foreach (var galleryContent in galleryContents)
            {
                Items.Add(galleryContent);
            }
            
            Analytics.TrackEvent("Gallery View", new System.Collections.Generic.Dictionary<string, string>
            {
                {"GalleryID", Item.ID.ToString()}
            });
        }

        private async Task ExcuteSelectImageCommand()
        {
            try
            {
                // The gallery's GalleryType is cast directly to ContentType for the picker.
                var file = await DependencyService.Get<IPicturePicker>().OpenGallery(
                    Resx.AppResources.SelectImage, (PeldaRen.Entities.Shared.ContentType)Item.GalleryType
                );
                // The picker answers null when nothing was picked (denied or cancelled).
                if (file == null)
                {
                    return;
                }
                // This gallery becomes the preselected target in the share page's chooser.
                var viewModel = new FileSharingViewModel(file, new System.Collections.Generic.List<Gallery>{Item});
                
                await DependencyService.Get<INavigationService>().PushTo(MenuItemType.ShareFiles, viewModel);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }
    }
}
