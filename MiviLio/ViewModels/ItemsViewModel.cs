/*
 * Keeps an observable list of items from the data store. The load command clears and refills the
 * list. Items that the new-item page sends through the messaging center under "AddItem" are added
 * both to the list and to the store.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MiviLio.Models;
using MiviLio.Services;
using MiviLio.Views;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<Item> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = "Browse";
            Items = new ObservableCollection<Item>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());

            MessagingCenter.Subscribe<NewItemPage, Item>(this, "AddItem", async (obj, item) =>
            {
                // The item appears in the list before the store write finishes.
                Items.Add(item);
                await DataStore.AddItemAsync(item);
            });
        }

        async Task ExecuteLoadItemsCommand()
        {
            // Skips a load while another is running, so a clear and its adds are never mixed with
            // those of another load.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
