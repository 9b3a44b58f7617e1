/*
 * Edits a new Item whose ID is a fresh GUID. Saving sends the item through MessagingCenter and
 * closes the modal page; cancelling only closes it.
 */
using System;
using MiviLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewItemPage : ContentPage
    {
        public Item Item { get; set; }

        public NewItemPage()
        {
            InitializeComponent();

            BindingContext = Item = new Item { Id = Guid.NewGuid().ToString() };
        }

        async void OnSave(object sender, EventArgs e)
        {
            // ItemsViewModel listens for "AddItem" from this page type.
            MessagingCenter.Send(this, "AddItem", Item);
            await Navigation.PopModalAsync();
        }

        async void OnCancel(object sender, EventArgs e)
        {
            // The item is dropped and nothing is sent.
            await Navigation.PopModalAsync();
        }
    }
}
