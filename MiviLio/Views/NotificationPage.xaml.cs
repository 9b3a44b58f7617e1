/*
 * Displays notifications: the page binds the given view model, attaches a UI exception service and
 * a prompt registration for its PromptData, and loads items when it appears with none.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MiviLio.Utilities;
using MiviLio.Services;
using MiviLio.ViewModels;

using Plugin.Permissions;
using Newtonsoft.Json;

using PeldaRen.Entities.Shared;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : ContentPage
    {
        public NotificationViewModel ViewModel { get; set; }
        public NotificationPage(NotificationViewModel notificationViewModel)
        {
            InitializeComponent();

            notificationViewModel.ExceptionService = this.GetUiExceptionService();

            // ViewModel and BindingContext refer to the same instance.
            BindingContext = ViewModel = notificationViewModel;
            
            this.RegisterPrompt<NotificationViewModel, NotificationPage>(nameof(NotificationViewModel.PromptData));
        }

        protected override void OnAppearing()
        {
            // Loads only when the list is null or empty, so reappearing keeps already loaded
            // items.
            if (ViewModel.Items == null || ViewModel.Items.Count == 0)
            {
                ViewModel.LoadItemsCommand.Execute(null);
            }
        }
    }
}
