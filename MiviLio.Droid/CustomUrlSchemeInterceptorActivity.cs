/*
 * Receives the OAuth redirect that the browser sends to the app's custom scheme on path
 * /oauth2redirect. It hands the full URI to the shared authentication service and then returns to
 * the main activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MiviLio.Services;
using Xamarin.Forms;

namespace MiviLio.Droid
{
    [Activity(Label = "CustomUrlSchemeInterceptorActivity", NoHistory = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { Utilities.Constants.Authentication.AndroidDataScheme },
        DataPath = "/oauth2redirect")]
    public class CustomUrlSchemeInterceptorActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var uri = new Uri(Intent.Data.ToString());
            var authenticationService = DependencyService.Get<IAuthenticationService>();
            authenticationService.OnPageLoading(uri);

            var mainActivityIntent = new Intent(this, typeof(MainActivity));
            // ClearTop with SingleTop brings the existing MainActivity back to the front instead
            // of stacking a new one. NoHistory and Finish keep this interceptor out of the back
            // stack.
            mainActivityIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            StartActivity(mainActivityIntent);
            Finish();
        }
    }
}
