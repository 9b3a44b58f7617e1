/*
 * Settings page that builds its view model with an exception service for this page, reloads it
 * through its load command whenever it appears, then registers prompting for the model's
 * PromptData.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {

        public ViewModels.SettingsViewModel ViewModel { get; set; }


        public SettingsPage()
        {
            InitializeComponent();

            // One instance serves as both BindingContext and ViewModel, so the XAML bindings and
            // the code share the same state.
            BindingContext = ViewModel = new ViewModels.SettingsViewModel(Utilities.PageUtility.GetUiExceptionService(this));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.LoadCommand.Execute(null);

            Utilities.PageUtility.RegisterPrompt<ViewModels.SettingsViewModel, SettingsPage>(this, nameof(ViewModel.PromptData));
        }
    }
}
