/*
 * Hosts the app's master-detail shell: the constructor records the startup menu choice, sets split
 * view in landscape, loads the XAML, then shows the given page as the detail. Later detail pages
 * either replace the detail and close the menu or are pushed onto its navigation stack.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MiviLio.Models;

namespace MiviLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MenuItemType StartUpScreen { get; set; }
        
        public MainPage(MenuItemType startUpScreen, ContentPage contentPage)
        {
            // Set Start Up Screen
            StartUpScreen = startUpScreen;

            // Set SplitOnLandscape for Tablets
            MasterBehavior = MasterBehavior.SplitOnLandscape;

            InitializeComponent();

            // Set Detail Page
            SetDetailPage(contentPage);
        }

        public async Task SetDetailPage(ContentPage contentPage)
        {
            // Each call wraps the page in a new NavigationPage, so the previous navigation stack
            // is discarded.
            this.Detail = new NavigationPage(contentPage);

            if (Device.RuntimePlatform == "Android")
            {
                await Task.Delay(100);
            }

            IsPresented = false;
        }

        public async Task PushAsync(ContentPage contentPage)
        {
            // Pushes onto the current detail's stack, which is the NavigationPage set by
            // SetDetailPage.
            await Detail.Navigation.PushAsync(contentPage);
        }
    }
}
