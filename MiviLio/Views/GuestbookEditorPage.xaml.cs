/*
 * An editor page for a guestbook that binds to the given view model, hands it a UI-backed
 * exception service and links its PromptData property to prompts shown on this page.
 */
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestbookEditorPage : ContentPage
    {
        public GuestbookEditorViewModel ViewModel { get; set; }

        public GuestbookEditorPage(GuestbookEditorViewModel guestbookEditorViewModel)
        {
            InitializeComponent();

            BindingContext = ViewModel = guestbookEditorViewModel;
            ViewModel.ExceptionService = this.GetUiExceptionService();
            this.RegisterPrompt<GuestbookEditorViewModel, GuestbookEditorPage>(nameof(ViewModel.PromptData));
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.CancelCommand.Execute(null);
            // Returning true suppresses default back navigation, leaving any page exit to
            // CancelCommand.
            return true;
        }

        protected override void OnAppearing()
        {
            // If no IKeyboardService implementation is registered, Get returns null and the call
            // is skipped.
            DependencyService.Get<IKeyboardService>()?.SetResize();
        }
    }
}
