/*
 * Base for full-screen views of a single gallery item. Derived classes supply Url and may override
 * the load command. The title falls back to the Fullscreen text when the caption is missing or
 * blank.
 */
using PeldaRen.Entities.Shared.Endpoint;
using MiviLio.Resx;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    public abstract class GalleryContentItemBaseViewModel : BaseViewModel
    {
        private GalleryContent _item;

        public abstract string Url { get; }
        public GalleryContent Item
        {
            get => _item;
            set { SetProperty(ref _item, value); }
        }
        
        public ICommand LoadItemCommand { get; set; }

        protected GalleryContentItemBaseViewModel(GalleryContent galleryContent) : base(null)
        {
            Item = galleryContent;
            LoadItemCommand = new Command(ExecuteLoadItemCommand);
            Title = !string.IsNullOrWhiteSpace(galleryContent?.Caption)
                ? galleryContent.Caption
                : AppResources.Fullscreen;
        }

        /// <summary>
        /// The base version only sets IsBusy and clears it again; overrides supply the loading.
        /// </summary>
        protected virtual void ExecuteLoadItemCommand()
        {
            IsBusy = true; 
            try
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
