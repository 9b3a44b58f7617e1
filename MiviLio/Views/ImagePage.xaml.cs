/*
 * Shows one image from an ImageViewModel, gives the view model this page's UI exception service
 * and registers the page for its prompts.
 */
using MiviLio.Utilities;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPage
    {
        public ImageViewModel ViewModel { get; set; }

        public ImagePage(ImageViewModel imageViewModel)
        {
            InitializeComponent();

            // The page supplies the exception service, replacing whatever the view model held
            // before.
            imageViewModel.ExceptionService = this.GetUiExceptionService();
            BindingContext = ViewModel = imageViewModel;
            Image.Source = imageViewModel.Url;

            // Registers under the PromptData property name, taken with nameof.
            this.RegisterPrompt<ImageViewModel, ImagePage>(nameof(ViewModel.PromptData));
        }
    }
}
