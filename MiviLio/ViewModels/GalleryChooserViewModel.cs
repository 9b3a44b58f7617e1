/*
 * Holds the gallery choices for one content type and opens a modal selection page over them. The
 * page is built once around this same Galleries collection, so selections made there are what
 * FileSharingViewModel reads. Any GallerySelectionPage that finishes triggers updateButton with
 * this chooser, so both choosers recount after every finish.
 */
using MiviLio.Resx;
using PeldaRen.Entities.Shared;
using MiviLio.Views;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    public class GalleryChooserViewModel : BaseViewModel
    {
        private bool _isVisible;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        private ContentType _contentType;

        public ContentType ContentType
        {
            get { return _contentType; }
            set { SetProperty(ref _contentType, value); }
        }

        private string _selectGalleryCommandText;

        public string SelectGalleryCommandText
        {
            get { return _selectGalleryCommandText; }
            set { SetProperty(ref _selectGalleryCommandText, value); }
        }

        private bool _dialogOpen;
        public bool DialogOpen
        {
            get { return _dialogOpen; }
        }

        /// <summary>
        /// Handed to the selection page in the constructor.
        /// </summary>
        private ObservableCollection<GallerySelectorModel> _galleries = new ObservableCollection<GallerySelectorModel>();

        public ObservableCollection<GallerySelectorModel> Galleries
        {
            get { return _galleries; }
            set { SetProperty(ref _galleries, value); }
        }

        public ICommand SelectGalleryCommand { get; }

        public GalleryChooserViewModel(INavigation navigation, Action<GalleryChooserViewModel> updateButton)
            : base(null)
        {
            NavigationPage page = new NavigationPage(new GallerySelectionPage(_galleries));

            MessagingCenter.Subscribe<GallerySelectionPage>
                (this, "SelectionFinishedMessage",
                (obj) =>
                {
                    updateButton(this);
                });

            // DialogOpen is true only while the awaited modal push runs; the clear command's
            // CanExecute checks this flag.
            SelectGalleryCommand = new Command(async () =>
            {
                _dialogOpen = true;
                await navigation.PushModalAsync(page);
                _dialogOpen = false;
            });
        }
    }
}
