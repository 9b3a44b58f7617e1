// Stand-in for Android's service start and for Firebase's part of the device: the instance-ID
// token issued once per app folder at the app's first start, and push messages delivered as
// intents to the app's services (found by their [Service]/[IntentFilter] attributes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Android.StandIn
{
    public static partial class Phone
    {
        public const string InstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        private static bool _processStarted;

        private static string TokenFile => Path.Combine(AppFolder, "firebase-instance-id");

        /// <summary>The Firebase token of this install; null until the app first started.</summary>
        public static string FirebaseToken => File.Exists(TokenFile) ? File.ReadAllText(TokenFile) : null;

        /// <summary>A push message arrives: the app's messaging service gets it (data, and a notification body if given).</summary>
        public static void DeliverPush(IDictionary<string, string> data, string body = null)
        {
            var intent = new Intent(MessagingEvent);
            foreach (var pair in data ?? new Dictionary<string, string>()) intent.PutExtra(pair.Key, pair.Value);
            if (body != null) intent.PutExtra("gcm.notification.body", body);
            StartService(Application.Context, intent);
        }

        /// <summary>Creates the service that takes the intent and hands it the intent on the main looper.</summary>
        internal static ComponentName StartService(Context from, Intent intent, bool now = false)
        {
            var type = intent.Component?.Type ?? AppTypes().FirstOrDefault(t => typeof(Service).IsAssignableFrom(t)
                && t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions?.Contains(intent.Action) == true));
            if (type == null) return null;
            void start()
            {
                var service = (Service)Activator.CreateInstance(type);
                service.OnCreate();
                service.OnStartCommand(intent, StartCommandFlags.None, 1);
            }
            if (now) start();
            else Main.Post(start);
            return new ComponentName(from, type);
        }

        // Firebase starts with the app's process, before its first activity: a new install gets its
        // token, and the app's instance-ID service hears of it.
        private static void OnProcessStart()
        {
            if (_processStarted) return;
            _processStarted = true;
            if (FirebaseToken != null) return;
            File.WriteAllText(TokenFile, Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"));
            StartService(Application.Context, new Intent(InstanceIdEvent), now: true);
        }
    }
}
