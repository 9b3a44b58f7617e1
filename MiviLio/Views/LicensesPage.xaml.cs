/*
 * Shows the licenses through a LicensesViewModel that receives the page's UI exception service at
 * construction.
 */
using MiviLio.Utilities;
using MiviLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensesPage : ContentPage
    {
        public LicensesPage()
        {
            InitializeComponent();

            BindingContext = new LicensesViewModel(this.GetUiExceptionService());
        }
    }
}
