/*
 * Shows the guestbook list by binding the page to a view model that loads the entries, and opens a
 * modal editor for adding a new one. Entries load when the page first appears with an empty list,
 * and again on pull-to-refresh when the load command allows it.
 */
using MiviLio.Models;
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestbookPage : ContentPage
    {
        readonly GuestbookViewModel viewModel;

        public GuestbookPage()
        {
            // The binding context is set before InitializeComponent, so the bindings created from
            // the XAML resolve against this view model from the start.
            BindingContext = viewModel = new GuestbookViewModel(PageUtility.GetUiExceptionService(this));
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            IsBusy = true;

            // Loading only when the list is empty keeps the current entries when the page
            // reappears, such as after the editor closes.
            if (viewModel.Items.Count == 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }

            // The list's own refresh indicator shows the load from here.
            IsBusy = false;
        }

        void OnRefresh(object sender, EventArgs e)
        {
            if (viewModel.LoadItemsCommand.CanExecute(null))
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
        }

        async void OnAddNew(object sender, EventArgs e)
        {
            // This local hides the page's field, and each tap builds a fresh editor view model.
            var viewModel = new GuestbookEditorViewModel();

            var navigationService = DependencyService.Get<INavigationService>();
            await navigationService.PushModalTo(MenuItemType.GuestbookEditor, viewModel);
        }
    }
}
