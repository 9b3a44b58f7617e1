// Stand-in for Android.App.Service: a component without a screen that the device creates.
namespace Android.App
{
    public class Service : Android.Content.Context
    {
        public Application Application => (Application)Application.Context;

        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
            => StartCommandResult.Sticky;
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [System.Flags]
    public enum StartCommandFlags
    {
        None = 0,
        Redelivery = 1,
        Retry = 2,
    }
}
