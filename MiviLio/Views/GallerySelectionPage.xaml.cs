/*
 * Shows a list bound directly to the caller's collection of gallery selector models and broadcasts
 * a MessagingCenter message whenever the page disappears. Because the collection is a reference
 * type, choices made through the bindings land in the caller's own instance.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GallerySelectionPage : ContentPage
    {
        /// <summary>
        /// The message key is the constant's own name; subscribers must use this sender type and
        /// key.
        /// </summary>
        internal const string SelectionFinishedMessage = nameof(SelectionFinishedMessage);

        public GallerySelectionPage(ObservableCollection<GallerySelectorModel> gallerySelectorModels)
        {
            InitializeComponent();

            GallerySelectorModels = gallerySelectorModels;
            BindingContext = gallerySelectorModels;

            Title = Resx.AppResources.SelectGalleries;
        }

        private ObservableCollection<GallerySelectorModel> GallerySelectorModels { get; }

        protected override void OnDisappearing()
        {
            // Any way of leaving the page raises the finish message, so no separate confirm step
            // is needed.
            SelectionFinished();
        }

        internal void SelectionFinished()
        {
            MessagingCenter.Send(this, SelectionFinishedMessage);
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            // A tapped row keeps its highlight for half a second before the selection is cleared.
            await Task.Delay(500);
            if (sender is ListView lv)
            {
                lv.SelectedItem = null;
            }
        }
    }
}
