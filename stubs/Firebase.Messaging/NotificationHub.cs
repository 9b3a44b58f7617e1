// Stand-in for WindowsAzure.Messaging.NotificationHub: the hub keeps the device's registration
// (its token and tags) in a list tests read, and the device's screen shows each one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace WindowsAzure.Messaging
{
    public class Registration
    {
        public string HubName { get; set; }

        public string PnsHandle { get; set; }

        public IList<string> Tags { get; set; }

        public string RegistrationId { get; set; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        /// <summary>Registrations in the order they were made (a later one for a token replaces it at the hub).</summary>
        public static List<Registration> Registrations { get; } = new List<Registration>();

        private readonly string _hubName;

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
            if (string.IsNullOrEmpty(notificationHubPath)) throw new ArgumentException("notificationHubPath");
            if (string.IsNullOrEmpty(connectionString) || !connectionString.Contains("Endpoint=")) throw new ArgumentException("connectionString");
            _hubName = notificationHubPath;
        }

        /// <summary>The hub's current registration for a token; null when none.</summary>
        public static Registration Current(string pnsHandle)
        {
            lock (Registrations) return Registrations.LastOrDefault(r => r.PnsHandle == pnsHandle);
        }

        /// <summary>Blocking network call, as the real one; needs a token and the network.</summary>
        public Registration Register(string pnsHandle, params string[] tags)
        {
            if (string.IsNullOrEmpty(pnsHandle)) throw new ArgumentException("pnsHandle");
            if (!Phone.Online) throw new InvalidOperationException("The hub cannot be reached.");
            var registration = new Registration
            {
                HubName = _hubName,
                PnsHandle = pnsHandle,
                Tags = (tags ?? new string[0]).ToList(),
                RegistrationId = Current(pnsHandle)?.RegistrationId ?? Guid.NewGuid().ToString(),
            };
            lock (Registrations) Registrations.Add(registration);
            Phone.Record("hub: registered " + pnsHandle + " with tags " + string.Join(", ", registration.Tags));
            return registration;
        }

        /// <summary>Drops the device's registrations (those of its token) from the hub.</summary>
        public void Unregister()
        {
            var token = Phone.FirebaseToken;
            lock (Registrations) Registrations.RemoveAll(r => r.PnsHandle == token && r.HubName == _hubName);
            Phone.Record("hub: unregistered " + token);
        }
    }
}
