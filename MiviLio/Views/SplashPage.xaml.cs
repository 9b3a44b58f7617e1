using System;
using Xamarin.Forms;

namespace MiviLio.Views
{
    /// <summary>
    /// A page intended to be consumed as the app's first screen to use while loading the data required to view initially
    /// Based on technique marked as answer: https://stackoverflow.com/a/48663208/9693170
    /// </summary>
    public class SplashPage : ContentPage
    {
        private readonly Action _loadAction;

        public SplashPage(Action loadAction)
        {
            // Set up our loading action
            _loadAction = loadAction;

            // Hide the nav bar because we won't want this page anyway and it would sit over our content
            NavigationPage.SetHasNavigationBar(this, false);

            var logo = new Image
            {
                Source = "BratadorLogo.png",
                WidthRequest = 176,
                HeightRequest = 41
            };
            AbsoluteLayout.SetLayoutFlags(logo, AbsoluteLayoutFlags.PositionProportional);
            // Proportional position 0.5,0.5 puts the logo's centre in the middle of the page, and
            // AutoSize keeps its requested 176 by 41 size.
            AbsoluteLayout.SetLayoutBounds(logo, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // Absolute Layout centers the logo on the page
            var layout = new AbsoluteLayout
            {
                Children =
                {
                    logo
                }
            };

            //https://docs.microsoft.com/en-us/xamarin/xamarin-forms/user-interface/splashscreen
            BackgroundColor = Color.FromHex("#fdd491");
            Content = layout;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Run our loading action
            await System.Threading.Tasks.Task.Run(_loadAction);
        }
    }
}
