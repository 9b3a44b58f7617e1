// Stand-in for Xamarin.Auth.Presenters.OAuthLoginPresenter: opens the authorize URL in the
// device's browser (as the native UI's Custom Tabs do).
using Android.StandIn;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        public void Login(OAuth2Authenticator authenticator)
        {
            var url = authenticator.GetInitialUrlAsync().Result;
            Phone.OpenUrl(url.AbsoluteUri);
        }
    }
}
