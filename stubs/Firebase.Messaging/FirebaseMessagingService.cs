// Stand-in for Firebase.Messaging (FirebaseMessagingService, RemoteMessage): a push message arrives
// as the MESSAGING_EVENT intent, its extras the data and "gcm.notification.*" the notification.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.StandIn;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        private const string NotificationPrefix = "gcm.notification.";

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>Hands the message to OnMessageReceived on a worker thread, as Firebase does.</summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent?.Action == Phone.MessagingEvent)
            {
                var data = new Dictionary<string, string>();
                string title = null, body = null;
                if (intent.Extras != null)
                {
                    foreach (var key in intent.Extras.KeySet())
                    {
                        var value = intent.Extras.GetString(key);
                        if (key == NotificationPrefix + "body") body = value;
                        else if (key == NotificationPrefix + "title") title = value;
                        else if (!key.StartsWith("gcm.") && !key.StartsWith("google.")) data[key] = value;
                    }
                }
                // Only the title and body make up the notification in this stub, while Firebase's
                // RemoteMessage.Notification also carries fields such as the icon, tag and click
                // action.
                var message = new RemoteMessage(data, title == null && body == null ? null : new RemoteMessage.Notification(title, body));
                Task.Run(() =>
                {
                    try { OnMessageReceived(message); }
                    catch (Exception exception) { Phone.ReportCrash(exception); }
                });
            }
            return StartCommandResult.NotSticky;
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification _notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification)
        {
            Data = data;
            _notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        /// <summary>Null for a data-only message.</summary>
        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
