using MiviLio.Utilities;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileSharingPage : ContentPage
    {
        public FileSharingViewModel ViewModel { get; set; }

        public FileSharingPage(FileSharingViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = ViewModel = viewModel;
            // The view model receives this page's navigation and UI exception service.
            viewModel.SetPageContext(Navigation, PageUtility.GetUiExceptionService(this));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Marks the view model busy before the load command runs; the XAML binds the progress
            // frame and bars to its IsBusy, so they show during the fetch, which clears it.
            ViewModel.IsBusy = true;
            ViewModel.LoadItemsCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            // Clearing runs only when the command allows it, and before base.OnDisappearing, so
            // loaded items are dropped on leaving.
            if (ViewModel.ClearFileSharingsCommand.CanExecute(null))
            {
                ViewModel.ClearFileSharingsCommand.Execute(null);
            }

            base.OnDisappearing();
        }
    }
}
