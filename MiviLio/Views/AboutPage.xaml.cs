/*
 * About page: fills the name, version and licenses labels from the resources and IAppVersion, and
 * opens the licenses page through the navigation service.
 */
using System;
using MiviLio.Models;
using MiviLio.Resx;
using MiviLio.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();

            Title = AppResources.About;
            Name.Text = AppResources.ApplicationName;
            // The version text comes from the platform service, resolved each time the page is
            // built.
            Version.Text = DependencyService.Get<IAppVersion>().GetVersion();
            Licenses.Text = AppResources.Licenses;
        }

        async void OnLicenses(object sender, EventArgs e)
        {
            await DependencyService.Get<INavigationService>().PushTo(MenuItemType.Licenses);
        }
    }
}
