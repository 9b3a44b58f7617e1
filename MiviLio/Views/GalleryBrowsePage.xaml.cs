/*
 * Shows a list of galleries and lets the user open one or start creating a new one. The
 * constructor makes one view model and uses it as both the page's binding context and `ViewModel`.
 * The view model loads the list the first time the page appears. Tapping a gallery pushes a
 * content page that gets its own UI exception service.
 */
using System;
using MiviLio.ViewModels;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryBrowsePage : ContentPage
    {
        public GalleryBrowseModel ViewModel { get; set; } = null!;

        public GalleryBrowsePage()
        {
            InitializeComponent();

            BindingContext = ViewModel = new GalleryBrowseModel(MiviLio.Utilities.PageUtility.GetUiExceptionService(this));
        }

        protected override void OnAppearing()
        {
            // Loading only when the list is empty means that returning from a pushed content page
            // doesn't reload the list.
            if (ViewModel.Items.Count == 0)
                ViewModel.LoadItemsCommand.Execute(null);
        }
        async void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is not Gallery item)
                return;

            var newPage = new GalleryContentPage(new GalleryContentModel(item));
            newPage.ViewModel.ExceptionService = MiviLio.Utilities.PageUtility.GetUiExceptionService(newPage);
            await Navigation.PushAsync(newPage);

            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        public void OnAddNew(object sender, EventArgs e)
        {
            Xamarin.Forms.DependencyService.Get<MiviLio.Services.INavigationService>().NavigateToPage(MiviLio.Utilities.Constants.Website.GalleryCreateSsoLink, true);
        }
    }
}
