// Stand-in's record of one Analytics.TrackEvent call (what App Center would send).
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class TrackedEvent
    {
        public TrackedEvent(string name, IDictionary<string, string> properties, string userId)
        {
            Name = name;
            Properties = properties;
            UserId = userId;
        }

        public string Name { get; }

        public IDictionary<string, string> Properties { get; }

        public string UserId { get; }
    }
}
