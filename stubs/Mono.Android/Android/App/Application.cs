// Stand-in for Android.App.Application: the app's process-wide context.
using Android.StandIn;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        /// <summary>The application context of the running app.</summary>
        public static Android.Content.Context Context => Phone.ApplicationContext;
    }
}
