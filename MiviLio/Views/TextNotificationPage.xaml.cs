/*
 * Page that shows text notifications through a view model it creates and binds, loading items when
 * the list is empty on appearing or on a refresh, and passing a create-message link to the
 * navigation service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiviLio.Views;
using MiviLio.ViewModels;
using MiviLio.Utilities;
using MiviLio.Services;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextNotificationPage : ContentPage
    {
        public TextNotificationViewModel ViewModel { get; set; }

        public TextNotificationPage()
        {
            InitializeComponent();
            // One instance serves both the XAML bindings and the code-behind handlers below.
            BindingContext = ViewModel = new TextNotificationViewModel(this.GetUiExceptionService());
        }

        protected override void OnAppearing()
        {
            // Loading only when empty keeps a return to the page from reloading the list.
            if (ViewModel.Items.Count == 0)
            {
                ViewModel.LoadItemsCommand.Execute(null);
            }
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            ViewModel.LoadItemsCommand.Execute(null);
        }

        public void OnAddNew(object sender, EventArgs e)
        {
            var navigationService = DependencyService.Get<INavigationService>();
            navigationService.NavigateToPage(Utilities.Constants.Website.TextMessageCreateSsoLink, true);
        }
    }
}
