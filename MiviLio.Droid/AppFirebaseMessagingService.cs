/*
 * Shows each incoming Firebase message as a long toast. The text is the notification body when the
 * message carries a notification, and otherwise the first value of its data payload.
 */
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Firebase.Messaging;

namespace MiviLio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AppFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            if (message.GetNotification() != null)
            {
                SendNotification(message.GetNotification().Body);
            }
            else
            {
                SendNotification(message.Data.Values.First());
            }
        }

        private void SendNotification(string messageBody)
        {
            // Firebase delivers messages off the UI thread, and a toast must be shown from the
            // main looper, so the toast is posted there through a Handler.
            var notificationHandler = new Handler(Looper.MainLooper);
            void notification() 
            {
                var toast = Toast.MakeText(this, messageBody, ToastLength.Long);
                toast.Show();
            }

            notificationHandler.Post(new Java.Lang.Runnable(notification));
        }
    }
}
