// Stand-in for Xamarin.Auth.Presenters.XamarinAndroid.AuthenticationConfiguration: makes the
// device's browser reach Google's sign-in page (the GoogleSignIn stand-in).
using Android.App;
using Android.OS;
using Android.StandIn;

namespace Xamarin.Auth.Presenters.XamarinAndroid
{
    public static class AuthenticationConfiguration
    {
        private static bool registered;

        public static void Init(Activity activity, Bundle bundle)
        {
            lock (Phone.Sites)
            {
                if (registered) return;
                Phone.Sites.Add(GoogleSignIn.Open);
                registered = true;
            }
        }
    }
}
