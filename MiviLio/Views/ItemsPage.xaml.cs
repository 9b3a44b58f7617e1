/*
 * Lists items through ItemsViewModel, loads them when the page appears with an empty list, and
 * opens NewItemPage modally to add an item.
 */
using System;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsPage : ContentPage
    {
        public ItemsViewModel ViewModel { get; set; }

        public ItemsPage()
        {
            InitializeComponent();

            BindingContext = ViewModel = new ItemsViewModel();
            ViewModel.ExceptionService = this.GetUiExceptionService();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only while the list is empty, so coming back from NewItemPage does not reload;
            // Execute starts the load without awaiting it.
            if (ViewModel.Items.Count == 0)
                ViewModel.LoadItemsCommand.Execute(null);
        }

        async void OnAddItem(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NewItemPage());
        }
    }
}
