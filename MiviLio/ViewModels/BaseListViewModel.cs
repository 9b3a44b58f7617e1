/*
 * Base for list view models. Subclasses fill Items in LoadItems, and LoadItemsCommand wraps each
 * run in IsBusy and routes failures to the exception service. IsEmpty is recomputed on every
 * collection change.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MiviLio.Services;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    /// <summary>
    /// A view model over a list: LoadItemsCommand runs LoadItems while busy, and IsEmpty follows
    /// Items.
    /// </summary>
    public abstract class BaseListViewModel<T> : BaseViewModel
    {
        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        private bool _isEmpty = true;
        public bool IsEmpty
        {
            get { return _isEmpty; }
            set { SetProperty(ref _isEmpty, value); }
        }

        public Command LoadItemsCommand { get; }

        protected BaseListViewModel() : this(null)
        {
        }

        protected BaseListViewModel(IExceptionService exceptionService) : base(exceptionService)
        {
            // Any change, including Clear, recomputes IsEmpty from Count; it starts true to match
            // the empty collection.
            Items.CollectionChanged += (sender, e) => IsEmpty = Items.Count == 0;
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        public abstract Task LoadItems();

        private async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                await LoadItems();
            }
            catch (Exception ex)
            {
                // An exception from LoadItems goes to HandleException, which drops it when no
                // exception service is set; IsBusy is cleared in either case.
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
