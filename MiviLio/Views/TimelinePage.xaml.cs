/*
 * Shows a timeline whose view model, built with the page's UI exception service, is both ViewModel
 * and BindingContext. Items load on appearance and on each refresh; adding an entry navigates via
 * a service from DependencyService.
 */
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelinePage : ContentPage
    {
        public TimelineViewModel ViewModel { get; set; }

        public TimelinePage()
        {
            InitializeComponent();

            BindingContext = ViewModel = new TimelineViewModel(this.GetUiExceptionService());
        }

        protected override void OnAppearing()
        {
            // Loading only when the list is empty keeps already fetched items when the page
            // reappears.
            if (ViewModel.Items.Count == 0)
                ViewModel.LoadItemsCommand.Execute(null);
        }

        void OnRefresh(object sender, EventArgs e)
        {
            ViewModel.LoadItemsCommand.Execute(null);
        }

        public void OnAddNew(object sender, EventArgs e)
        {
            var navigationService = DependencyService.Get<INavigationService>();
            navigationService.NavigateToPage(Utilities.Constants.Website.TimelineCreateSsoLink, true);
        }
    }
}
