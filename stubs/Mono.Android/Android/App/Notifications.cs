// Stand-in for Android.App.NotificationManager and NotificationChannel: the device keeps the
// channels the app creates.
using System.Collections.Generic;

namespace Android.App
{
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public NotificationImportance Importance { get; set; }

        public string Description { get; set; }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>The device's notification channels by id.</summary>
        public static Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();

        /// <summary>Creating an existing channel only updates its name and description.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Channels)
            {
                if (Channels.TryGetValue(channel.Id, out var existing))
                {
                    // Android also lowers an existing channel's importance when the new one is
                    // lower and the user has not changed the channel; this stub never does.
                    existing.Name = channel.Name;
                    existing.Description = channel.Description;
                }
                else
                {
                    Channels[channel.Id] = channel;
                }
            }
        }
    }
}
