// Stand-in for Xamarin.Essentials.Connectivity: the device's network state
// (Android.StandIn.Phone.Online), changes raised on the main thread.
using System;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        static Connectivity()
        {
            Phone.NetworkChanged += (sender, e) =>
            {
                var args = new ConnectivityChangedEventArgs(NetworkAccess);
                if (Phone.Main == null)
                {
                    ConnectivityChanged?.Invoke(null, args);
                }
                else
                {
                    Phone.Main.Post(() => ConnectivityChanged?.Invoke(null, args));
                }
            };
            // A boot starts a new process: the last run's handlers are gone.
            Phone.Booted += (sender, e) => ConnectivityChanged = null;
        }

        public static NetworkAccess NetworkAccess => Phone.Online ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
