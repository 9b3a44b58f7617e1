/*
 * Common base of the view models. It raises PropertyChanged through SetProperty, holds the busy
 * state and the title, resolves data services through DependencyService, and passes exceptions to
 * an optional IExceptionService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MiviLio.Entities;
using MiviLio.Models;
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    /// <summary>
    /// Change notification, busy state, title and the services every view model uses.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public BaseViewModel()
        {
        }

        public BaseViewModel(IExceptionService exceptionService)
        {
            ExceptionService = exceptionService;
        }

        /// <summary>
        /// Settable after construction, as the pages do once they exist; while it is null,
        /// HandleException does nothing.
        /// </summary>
        public IExceptionService ExceptionService { get; set; }

        /// <summary>
        /// Resolved from DependencyService on every read, not cached.
        /// </summary>
        public IService DataService => DependencyService.Get<IService>();

        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();

        /// <summary>
        /// Read anew on each get; no change notification is raised when the role changes.
        /// </summary>
        public bool AdminRole => AuthenticationUtility.IsInAdminRole();

        /// <summary>
        /// Its name is the message under which prompts go to the page.
        /// </summary>
        public PromptData PromptData { get; set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        protected void HandleException(Exception ex)
        {
            ExceptionService?.HandleException(ex);
        }

        /// <summary>
        /// Returns false and raises nothing when the value is equal by the type's default comparer.
        /// CallerMemberName fills in the name, so the Title setter raises "Title".
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null, and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
