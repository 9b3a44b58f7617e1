// Stand-in for Microsoft.AppCenter.Analytics.Analytics: events are recorded in memory
// (TrackedEvents) once App Center was started with this service.
using System.Collections.Generic;
using Android.StandIn;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        /// <summary>Events tracked in this run, in order (the stand-in's record of what would be sent).</summary>
        public static List<TrackedEvent> TrackedEvents { get; } = new List<TrackedEvent>();

        static Analytics()
        {
            Phone.Booted += (sender, e) => { lock (TrackedEvents) TrackedEvents.Clear(); };
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // Like the SDK, an event before Start(..., typeof(Analytics)) is dropped.
            if (!AppCenter.IsStarted(typeof(Analytics)))
            {
                return;
            }
            var copy = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            lock (TrackedEvents) TrackedEvents.Add(new TrackedEvent(name, copy, AppCenter.UserId));
        }
    }
}
