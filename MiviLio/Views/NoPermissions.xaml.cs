/*
 * Content view that fills its Header and Message elements from localized app resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiviLio.Resx;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoPermissions : ContentView
    {
        public NoPermissions()
        {
            // Must run before the assignments below, which need Header and Message created.
            InitializeComponent();
            Header.Text = AppResources.NoPermission;
            Message.Text = AppResources.NoPermissionDescription;
        }
    }
}
