/*
 * Keeps Item records in an in-memory list registered with the Xamarin.Forms DependencyService,
 * seeded with six sample items that get fresh GUID ids each time an instance is constructed. Every
 * operation works on that single list and finishes synchronously behind a Task. The add, update
 * and delete methods report true whatever happens. Nothing is persisted, so changes last only as
 * long as this instance.
 */
using MiviLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Services.MockDataStore))]

namespace MiviLio.Services
{
    public class MockDataStore : IDataStore<Item>
    {
        List<Item> items;

        public MockDataStore()
        {
            items = new List<Item>();
            var mockItems = new List<Item>
            {
                new Item { Id = Guid.NewGuid().ToString(), Text = "First item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Second item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Third item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Fourth item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Fifth item", Description="This is an item description." },
                new Item { Id = Guid.NewGuid().ToString(), Text = "Sixth item", Description="This is an item description." }
            };

            foreach (var item in mockItems)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Appends without checking the Id, so adding an existing Id leaves two entries and later
        /// lookups, which use FirstOrDefault, return the earlier one.
        /// </summary>
        public async Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Replaces by remove-then-add, so the updated item moves to the end of the list; if no Id
        /// matches, Remove(null) removes nothing and the item is simply appended.
        /// </summary>
        public async Task<bool> UpdateItemAsync(Item item)
        {
            var _item = items.Where((Item arg) => arg.Id == item.Id).FirstOrDefault();
            items.Remove(_item);
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            var _item = items.Where((Item arg) => arg.Id == id).FirstOrDefault();
            items.Remove(_item);

            return await Task.FromResult(true);
        }

        public async Task<Item> GetItemAsync(string id)
        {
            return await Task.FromResult(items.FirstOrDefault(s => s.Id == id));
        }

        /// <summary>
        /// forceRefresh is ignored and the live list itself is returned, so callers see later
        /// additions and removals through it.
        /// </summary>
        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            return await Task.FromResult(items);
        }
    }
}
