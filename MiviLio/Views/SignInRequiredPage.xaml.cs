/*
 * Shows the sign-in-required page, bound to a view model that is given a SignedIn callback; once
 * sign-in completes, that callback rebuilds the menu's navigation and moves to the start page.
 */
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInRequiredPage : ContentPage
    {
        public SignInRequiredViewModel ViewModel { get; set; }

        public SignInRequiredPage()
        {
            InitializeComponent();
            BindingContext = ViewModel = new SignInRequiredViewModel(this.GetUiExceptionService(), SignedIn);
            this.RegisterPrompt<SignInRequiredViewModel, SignInRequiredPage>("PromptData");
        }

        private void SignedIn()
        {
            MenuPage.Instance.SetupNavigation();
            DependencyService.Get<INavigationService>().NavigateToStart();
        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, not only the first, so the view model's data loads
            // again whenever the page returns to view.
            ViewModel.LoadCommand.Execute(null);
        }
    }
}
